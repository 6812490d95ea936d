/*
 * Registers string keys against factory methods that build gun-related game items: pistol frames,
 * firearms, a stun gun, pistol ammunition and a taser. Each factory starts from Empty(), chains
 * sprite setup, then sets localized text, manufacturer, item types and value before handing the
 * item to helpers for contraband, gun stats, audio and equipment condition. Most firearms first
 * get a gun mod window from GunModHelper, attach it as the item's content window, and enable every
 * slot it returned. Ammo factories instead tag the item with a caliber number and an ammo type
 * string. Each factory builds and returns its own item; none of them reads or writes fields of
 * this class.
 */
using QFSW.QC;
using UnityEngine;

/// <summary>
/// Item directory for firearms and their ammunition; the factories below are private, so outside
/// code reaches them only through the keys registered in InitDirectory.
/// </summary>
public class GunsItemDirectory : ItemDirectory
{
    /// <summary>
    /// Public so other classes can refer to this tag by constant; its string value is the same as
    /// the identifier.
    /// </summary>
    public const string ANTIQUE_FIREARM_TAG = "ANTIQUE_FIREARM_TAG";
    
    /// <summary>
    /// Method groups are passed as delegates rather than called, so no item is built while
    /// registering; each later call of a delegate runs the whole factory body again and returns a
    /// new result. The key strings matter elsewhere too: the frame factories refer back to
    /// "handmade_pistol" and "heavy_handmade_pistol" by key.
    /// </summary>
    protected override void InitDirectory()
    {
        Add("printed_gun", PrintedGun);
        Add("handmade_pistol", CreateHandmadePistol);
        Add("heavy_handmade_pistol", CreateHeavyHandmadePistol);
        Add("glock_receiver", CreateGlockReceiver);
        Add("smg", CreateSMG);
        Add("shotgun", CreateShotgun);
        Add("revolver", CreateRevolver);
        Add("stun_gun", CreateStunGun);
        // The "_p" keys map to the factories that set ARMOR_PIERCING_AMMO and the "_nl" keys to
        // those that set NON_LETHAL_AMMO, so the suffix and the AMMO_TYPE_TAG value agree.
        Add("small_pistol_ammo", SmallPistolRound);
        Add("small_pistol_ammo_p", SmallPistolRoundPenetration);
        Add("small_pistol_ammo_nl", SmallPistolRoundNonLethal);
        Add("heavy_pistol_ammo", HeavyPistolRound);
        Add("heavy_pistol_ammo_p", HeavyPistolRoundPenetration);
        Add("heavy_pistol_ammo_nl", HeavyPistolRoundNonLethal);
        // A lambda is needed because this key takes an extra step: it builds a normal heavy round
        // (caliber 10, NORMAL_AMMO) and registers whatever LouOperativeHelper.InitEtchedRound
        // returns for it.
        Add("lou_etched_round", () => LouOperativeHelper.InitEtchedRound(HeavyPistolRound()));
        Add("tazer", Tazer);
        Add("handmade_pistol_frame", CreateHandmadePistolFrame);
        Add("heavy_handmade_pistol_frame", CreateHeavyHandmadePistolFrame);
    }
    // Frames
    

    private GameItem CreateHandmadePistolFrame()
    {
        // Frames use GetLocalizedOrDefault, so the English name in the third argument is shown
        // when the lookup has no entry; the guns below call GetLocalizedItem with only a key.
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "handmade_pistol_frame");
        gameItem.name = LocHelper.GetLocalizedOrDefault("Item", "item_handmade_pistol_frame_name", "Nestfire Compact Frame");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(70);
        
        // The second argument is the directory key of the matching gun, so renaming
        // "handmade_pistol" in InitDirectory needs the same change here; this frame passes 1 as
        // the last argument where the heavy frame passes 2.
        GunFrameHelper.InitFrame(gameItem, "handmade_pistol", 1);
        return gameItem;
    }
    
    private GameItem CreateHeavyHandmadePistolFrame()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "heavy_handmade_pistol_frame");
        gameItem.name = LocHelper.GetLocalizedOrDefault("Item", "item_heavy_handmade_pistol_frame_name", "Ironcraft 10 Frame");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(100);
        
        // Points at the "heavy_handmade_pistol" key registered above.
        GunFrameHelper.InitFrame(gameItem, "heavy_handmade_pistol", 2);
        return gameItem;
    }
    
    #region Guns
    
    /// <summary>
    /// Makeshift modular pistol; it is the only gun here whose condition is set to New instead of
    /// Good.
    /// </summary>
    private GameItem PrintedGun()
    {
        // --- Gun Mod Window ---
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) = 
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        // SetSpriteAndShape returns the item, which lets SetContentWindow chain onto it.
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "printed_gun").SetContentWindow(pw);
        gameItem.name = LocHelper.GetLocalizedItem("item_printed_gun_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_printed_gun_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_printed_gun_flavor");
        gameItem.EnableManufacturer("spacer");

        // SetGameItemType is called once per type, so the item collects WEAPON, FIREARM and a
        // third type: MAKESHIFT here, LOWTECH for the handmade pistols and MIDLINE for the
        // factory-made guns.
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("MAKESHIFT");
        gameItem.SetValue(40);
        // The second argument differs by item: 1 here, for the handmade pistol and for the normal
        // rounds; 2 for the heavy pistol, receiver, revolver and armor-piercing rounds; 3 for the
        // SMG and shotgun. Non-lethal rounds, the stun gun and the tazer never call it.
        ContrabandHelper.InitContrabandItem(gameItem, 1);
        
        // The seventh argument, 22, is the same number the small pistol rounds store in
        // GUN_CALIBER_TAG; the heavy pistol, receiver and SMG pass 10, the value on the heavy
        // rounds. The final true is passed by every gun that has a mod window.
        GunHelper.InitGun(gameItem, 15, 5, 15, 55, 40, 15, 22, 100, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        // The string varies per gun: "pistol_reload_light" for the printed and handmade pistols,
        // "pistol_reload" for the heavy pistol and receiver, "smg_reload" for the SMG and null for
        // the shotgun.
        GunModHelper.EnableMagazineSlot(magazine, "pistol_reload_light");
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);
        AudioHelper.InitPistol(gameItem);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.New);
        return gameItem;
    }

    /// <summary>
    /// Same slot layout as PrintedGun, with LOWTECH, a value of 120, different InitGun numbers and
    /// Good condition; here audio is set up before InitGun.
    /// </summary>
    private GameItem CreateHandmadePistol() {
        // --- Gun Mod Window ---
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) = 
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "handmade_pistol").SetContentWindow(pw);
        gameItem.name = LocHelper.GetLocalizedItem("item_handmade_pistol_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_handmade_pistol_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_handmade_pistol_flavor");
        gameItem.EnableManufacturer("spacer");

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("LOWTECH");
        gameItem.SetValue(120);
        ContrabandHelper.InitContrabandItem(gameItem, 1);
        
        AudioHelper.InitPistol(gameItem);
        GunHelper.InitGun(gameItem, 20, 15, 30, 65, 50, 30, 22, 100, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        GunModHelper.EnableMagazineSlot(magazine, "pistol_reload_light");
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }

    private GameItem CreateHeavyHandmadePistol()
    {
        // Same window arguments (true, true, 5) as every other modular gun in this class.
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) =
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        // The chain calls SetContentWindow before SetSpriteAndShape, the reverse of the light
        // pistols; the receiver uses the same order.
        var gameItem = Empty().SetContentWindow(pw).SetSpriteAndShape("Items/items_weapons_ranged_energy", "heavy_handmade_pistol");
        gameItem.name = LocHelper.GetLocalizedItem("item_heavy_handmade_pistol_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_heavy_handmade_pistol_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_heavy_handmade_pistol_flavor");
        gameItem.EnableManufacturer("spacer");

        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("LOWTECH");
        AudioHelper.InitGun(gameItem);

        // Seventh argument 10 matches the GUN_CALIBER_TAG value of the heavy pistol rounds.
        GunHelper.InitGun(gameItem, 30, 30, 34, 30, 40, 40, 10, 80, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        GunModHelper.EnableMagazineSlot(magazine, "pistol_reload");
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);
        // Value and contraband level are set after the slots here, unlike the other guns, which
        // set them before InitGun.
        gameItem.SetValue(160);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }
    
    /// <summary>
    /// Factory-made pistol from "meridian"; it has a short description but no flavor text.
    /// </summary>
    private GameItem CreateGlockReceiver()
    {
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) =
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        var gameItem = Empty().SetContentWindow(pw).SetSpriteAndShape("Items/items_weapons_ranged_energy", "glock_receiver");
        gameItem.name = LocHelper.GetLocalizedItem("item_glock_receiver_name");
        gameItem.EnableManufacturer("meridian");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_glock_receiver_desc");
        // Price is assigned through the unitValue field rather than SetValue, the same way
        // CreateSMG does it.
        gameItem.unitValue = 200;
        ContrabandHelper.InitContrabandItem(gameItem, 2);

        AudioHelper.InitGun(gameItem);
        GunHelper.InitGun(gameItem, 30, 40, 42, 35, 50, 45, 10, 65, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        GunModHelper.EnableMagazineSlot(magazine, "pistol_reload");
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);

        // Item types are added after all slots are enabled, but the result is the same three types
        // as the other midline guns.
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("MIDLINE");
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }
    
    private GameItem CreateSMG()
    {
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) =
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        // Uses the antique weapon sprite sheet and the "heavy_smg" sprite, though the key is
        // "smg".
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_antique", "heavy_smg").SetContentWindow(pw);
        gameItem.name = LocHelper.GetLocalizedItem("item_smg_name");
        gameItem.EnableManufacturer("meridian");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_smg_desc");
        gameItem.unitValue = 280;
        ContrabandHelper.InitContrabandItem(gameItem, 3);

        AudioHelper.InitHeavyGun(gameItem);
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("MIDLINE");
        // Also passes 10 as the seventh argument, the heavy round caliber.
        GunHelper.InitGun(gameItem, 65, 55, 65, 25, 60, 50, 10, 40, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        GunModHelper.EnableMagazineSlot(magazine, "smg_reload");
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }
    
    /// <summary>
    /// Pump-style gun with the highest value (310) and contraband level 3.
    /// </summary>
    private GameItem CreateShotgun()
    {
        var (pw, stock, rail, magazine, bayonet, barrel, other, calibration) =
            GunModHelper.CreateGunModWindow(true, true, 5);
        
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_antique", "shotgun").SetContentWindow(pw);
        gameItem.name = LocHelper.GetLocalizedItem("item_shotgun_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_shotgun_desc");
        gameItem.EnableManufacturer("meridian");
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("MIDLINE");
        gameItem.SetValue(310);
        ContrabandHelper.InitContrabandItem(gameItem, 3);
        // Two audio initializers run for this item: InitHeavyGun here and InitUMP near the end, so
        // InitUMP is applied last.
        AudioHelper.InitHeavyGun(gameItem);
        // Seventh argument is 12; neither ammo family in this class stores 12 in GUN_CALIBER_TAG.
        GunHelper.InitGun(gameItem, 85, 75, 75, 30, 45, 50, 12, 35, true);
        GunModHelper.EnableStockSlot(stock);
        GunModHelper.EnableRailSlot(rail);
        GunModHelper.EnableBarrelSlot(barrel);
        // Null is passed where the other guns give a reload key string.
        GunModHelper.EnableMagazineSlot(magazine, null);
        GunModHelper.EnableUnderbarrelSlot(bayonet);
        GunModHelper.EnableSpecialSlot(other);
        GunModHelper.EnableSpecialSlot(calibration.Item1);
        GunModHelper.EnableSpecialSlot(calibration.Item2);
        AudioHelper.InitUMP(gameItem);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }
    
    /// <summary>
    /// Has no mod window, no InitGun, no contraband call and no FIREARM type; it is typed only as
    /// WEAPON and MIDLINE.
    /// </summary>
    private GameItem CreateStunGun()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "stun_gun");
        gameItem.name = LocHelper.GetLocalizedItem("item_stun_gun_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_stun_gun_flavor");
        gameItem.EnableManufacturer("republic_navy");
        AudioHelper.InitGun(gameItem);
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("MIDLINE");
        gameItem.SetValue(250);
        return gameItem;
    }
    
    /// <summary>
    /// Fixed-build gun with no mod window, so no slots are enabled.
    /// </summary>
    private GameItem CreateRevolver()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_weapons_ranged_energy", "revolver");
        gameItem.name = LocHelper.GetLocalizedItem("item_revolver_name");
        gameItem.shortDescription = LocHelper.GetLocalizedItem("item_revolver_desc");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_revolver_flavor");
        gameItem.EnableManufacturer("frontier");
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("FIREARM");
        gameItem.SetGameItemType("MIDLINE");
        AudioHelper.InitGun(gameItem);
        gameItem.SetValue(240);
        ContrabandHelper.InitContrabandItem(gameItem, 2);

        // The only InitGun call that passes false as the last argument; its seventh argument is
        // 45.
        GunHelper.InitGun(gameItem, 36, 50, 50, 38, 55, 52, 45, 60, false);
        GunHelper.SetEquipmentCondition(gameItem, ItemFeatureList.EquipmentCondition.Good);
        return gameItem;
    }
    #endregion
    #region Ammo
    
    /// <summary>
    /// Each round carries two tags set through ModifyTag, where the lambda enables the tag state
    /// and stores a value on it: GUN_CALIBER_TAG holds 22 for small rounds and 10 for heavy ones,
    /// and AMMO_TYPE_TAG holds the ammo type string.
    /// </summary>
    private GameItem SmallPistolRound()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "light_pistol_ammo");
        gameItem.name = LocHelper.GetLocalizedItem("item_small_pistol_ammo_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_small_pistol_ammo_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(20);
        ContrabandHelper.InitContrabandItem(gameItem, 1);
        gameItem.SetGameItemType("AMMUNITION");
        // Every ModifyTag call in this class passes false as the third argument.
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(22),
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("NORMAL_AMMO"),
            false
        );
        return gameItem;
    }
    
    /// <summary>
    /// Armor-piercing small round: worth 26 instead of 20 and contraband level 2 instead of 1.
    /// </summary>
    private GameItem SmallPistolRoundPenetration()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "light_pistol_ammo_p");
        gameItem.name = LocHelper.GetLocalizedItem("item_small_pistol_ammo_p_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_small_pistol_ammo_p_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(26);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        gameItem.SetGameItemType("AMMUNITION");
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(22),
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("ARMOR_PIERCING_AMMO"),
            false
        );
        return gameItem;
    }
    
    /// <summary>
    /// Non-lethal small round: the cheapest ammo at 14, and it skips the contraband call.
    /// </summary>
    private GameItem SmallPistolRoundNonLethal()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "light_pistol_ammo_nl");
        gameItem.name = LocHelper.GetLocalizedItem("item_small_pistol_ammo_nl_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_small_pistol_ammo_nl_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(14);
        gameItem.SetGameItemType("AMMUNITION");
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(22),
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("NON_LETHAL_AMMO"),
            false
        );
        return gameItem;
    }
    
    /// <summary>
    /// Also used as the base item for the "lou_etched_round" key.
    /// </summary>
    private GameItem HeavyPistolRound()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "heavy_pistol_ammo");
        gameItem.name = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(30);
        ContrabandHelper.InitContrabandItem(gameItem, 1);
        gameItem.SetGameItemType("AMMUNITION");
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(10),
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("NORMAL_AMMO"),
            false
        );
        return gameItem;
    }
    
    /// <summary>
    /// Armor-piercing heavy round: worth 36 against 30 for the normal one, contraband level 2.
    /// </summary>
    private GameItem HeavyPistolRoundPenetration()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "heavy_pistol_ammo_p");
        gameItem.name = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_p_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_p_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(36);
        ContrabandHelper.InitContrabandItem(gameItem, 2);
        gameItem.SetGameItemType("AMMUNITION");
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(10),
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("ARMOR_PIERCING_AMMO"),
            false
        );
        return gameItem;
    }
    
    /// <summary>
    /// Non-lethal heavy round, worth 24, with no contraband call, like its small counterpart.
    /// </summary>
    private GameItem HeavyPistolRoundNonLethal()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "heavy_pistol_ammo_nl");
        gameItem.name = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_nl_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_heavy_pistol_ammo_nl_flavor");
        gameItem.EnableManufacturer("spacer");
        gameItem.SetValue(24);
        gameItem.SetGameItemType("AMMUNITION");
        gameItem.ModifyTag(
            "GUN_CALIBER_TAG",
            state => state.Enable().SetInt(10), 
            false
        );
        gameItem.ModifyTag(
            "AMMO_TYPE_TAG",
            state => state.Enable().SetString("NON_LETHAL_AMMO"),
            false
        );
        return gameItem;
    }
    #endregion
    #region Weapons
    
    

    /// <summary>
    /// Unlike the stun gun, the tazer uses the items_sec sprite sheet, is typed MELEE_WEAPON, comes
    /// from "blueshield" and gets no audio setup.
    /// </summary>
    private GameItem Tazer()
    {
        var gameItem = Empty().SetSpriteAndShape("Items/items_sec", "tazer");
        gameItem.name = LocHelper.GetLocalizedItem("item_tazer_name");
        gameItem.flavorText = LocHelper.GetLocalizedItem("item_tazer_flavor");
        gameItem.SetGameItemType("WEAPON");
        gameItem.SetGameItemType("MELEE_WEAPON");
        gameItem.SetValue(100);
        gameItem.EnableManufacturer("blueshield");
        return gameItem;
    }
    #endregion
}
