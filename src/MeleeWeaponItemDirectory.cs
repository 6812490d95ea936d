/*
 * Registers melee weapon item factories under string keys and defines how each weapon item is
 * built. InitDirectory pairs every key with a lambda, so no item is constructed at registration;
 * an item is built only when its lambda is invoked. Each builder follows the same steps: take
 * Empty(), set the sprite and shape from the shared melee atlas, fill the localized text and
 * unitValue, add type strings, then hand the item to helpers that attach blade, clearing,
 * plant-removal or contraband behaviour.
 */
using UnityEngine;

public class MeleeWeaponItemDirectory: ItemDirectory
{
    public static string MELEE_WEAPON_TAG = "MELEE_WEAPON_TAG";
    public static string MELEE_SHARP_WEAPON_TAG = "MELEE_SHARP_WEAPON_TAG";
    public static string MELEE_BLUNT_WEAPON_TAG = "MELEE_BLUNT_WEAPON_TAG";

    /// <summary>
    /// Keys need not match sprite names: "combat_knife" builds from sprite "combat_knife_2", and
    /// "pipe_weapon" builds from "pipe".
    /// </summary>
    protected override void InitDirectory()
    {
        Add("kitchen_knife", () => { return CreateKitchenKnife(); });
        Add("box_cutter", () => { return CreateBoxCutter(); });
        Add("combat_knife", () => { return CreateCombatKnife(); });
        Add("kitchen_cleaver", () => { return CreateKitchenCleaver(); });
        Add("combat_machete", () => { return CreateCombatMachete(); });
        Add("pipe_weapon", () => { return CreatePipeWeapon(); });
        Add("stun_baton", () => { return StunBaton(); });
        Add("crowbar", () => { return CreateCrowbarWeapon(); });
        Add("hatchet", () => { return CreateHatchetWeapon(); });
        Add("glass_shard_shiv", () => { return CreateGlassShiv(); });
        Add("skinning_knife", () => { return CreateSkinningKnife(); });
    }

    /// <summary>
    /// Builds the glass shard shiv, the lowest-valued item here at 8. It is marked MAKESHIFT and
    /// JUNK on top of the weapon types, and also set up as a blade.
    /// </summary>
    private GameItem CreateGlassShiv()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "glass_shard_shiv");

        item.name = LocHelper.GetLocalizedItem("item_glass_shard_shiv_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_glass_shard_shiv_flavor");
        item.unitValue = 8;

        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");
        item.SetGameItemType("MAKESHIFT");
        item.SetGameItemType("JUNK");

        HusbandryHelper.InitBladeItem(item);

        return item;
    }

    /// <summary>
    /// Builds the skinning knife as a blade with a unitValue of 100.
    /// </summary>
    private GameItem CreateSkinningKnife()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "skinning_knife");

        item.name = LocHelper.GetLocalizedItem("item_skinning_knife_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_skinning_knife_flavor");
        item.unitValue = 100;

        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        HusbandryHelper.InitBladeItem(item);
        // This runs after InitBladeItem, so nothing the helper does to BUTCHER_TALLY_TAG comes
        // after this call.
        item.EnableTag("BUTCHER_TALLY_TAG", false);

        return item;
    }

    /// <summary>
    /// Builds the combat knife from the "combat_knife_2" sprite rather than one named after its
    /// key.
    /// </summary>
    private GameItem CreateCombatKnife()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "combat_knife_2");

        item.name = LocHelper.GetLocalizedItem("item_combat_knife_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_combat_knife_flavor");
        item.unitValue = 75;

        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        HusbandryHelper.InitBladeItem(item);

        return item;
    }

    /// <summary>
    /// Builds the box cutter, which also carries the TOOL and HOUSEHOLD_GOOD types, as a blade.
    /// </summary>
    private GameItem CreateBoxCutter()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "box_cutter");

        item.name = LocHelper.GetLocalizedItem("item_box_cutter_name");
        item.flavorText= LocHelper.GetLocalizedItem("item_box_cutter_flavor");
        item.unitValue = 28;

        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");
        item.SetGameItemType("TOOL");
        item.SetGameItemType("HOUSEHOLD_GOOD");

        HusbandryHelper.InitBladeItem(item);

        return item;
    }

    /// <summary>
    /// Builds the cleaver with a name but no flavorText, as a household blade.
    /// </summary>
    private GameItem CreateKitchenCleaver()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "kitchen_cleaver");
        
        item.name = LocHelper.GetLocalizedItem("item_kitchen_cleaver_name");
        item.unitValue = 65;
        
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");
        item.SetGameItemType("HOUSEHOLD_GOOD");

        HusbandryHelper.InitBladeItem(item);

        return item;
    }

    /// <summary>
    /// Builds the kitchen knife with the same type set as the cleaver: weapon, melee weapon and
    /// household good.
    /// </summary>
    private GameItem CreateKitchenKnife()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "kitchen_knife");

        item.name = LocHelper.GetLocalizedItem("item_kitchen_knife_name");
        item.flavorText = LocHelper.GetLocalizedItem("item_kitchen_knife_flavor");
        item.unitValue = 45;
        
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");
        item.SetGameItemType("HOUSEHOLD_GOOD");

        HusbandryHelper.InitBladeItem(item);
        
        return item;
    }

    /// <summary>
    /// Builds the machete, the highest-valued item here at 185, as a blade.
    /// </summary>
    private GameItem CreateCombatMachete()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "combat_machete");

        item.name = LocHelper.GetLocalizedItem("item_combat_machete_name");
        item.unitValue = 185;
        item.flavorText = LocHelper.GetLocalizedItem("item_combat_machete_flavor");
        
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        HusbandryHelper.InitBladeItem(item);

        return item;
    }

    /// <summary>
    /// Builds the crowbar, the only item here set up through DebrisHelper as a clearing tool
    /// instead of through InitBladeItem.
    /// </summary>
    private GameItem CreateCrowbarWeapon()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "crowbar");

        item.name = LocHelper.GetLocalizedItem("item_crowbar_name");
        item.unitValue = 75;
        item.flavorText = LocHelper.GetLocalizedItem("item_crowbar_flavor");
        
        item.SetGameItemType("TOOL");
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        DebrisHelper.InitClearingTool(item);
        // Only the crowbar, hatchet and pipe set triggerOverwatch.
        item.triggerOverwatch = true;

        return item;
    }

    /// <summary>
    /// Builds the hatchet with a shortDescription in place of flavorText.
    /// </summary>
    private GameItem CreateHatchetWeapon()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "hatchet");

        item.name = LocHelper.GetLocalizedItem("item_hatchet_name");
        item.unitValue = 55;
        item.shortDescription = LocHelper.GetLocalizedItem("item_hatchet_desc");
        
        item.SetGameItemType("TOOL");
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        // Receives both the blade setup and the plant-removal setup, so a single hatchet serves
        // both helpers' uses.
        HusbandryHelper.InitBladeItem(item);
        HydroponicHelper.InitHatchetPlantRemoval(item);
        item.triggerOverwatch = true;

        return item;
    }

    /// <summary>
    /// Builds the pipe from the "pipe" sprite with no helper setup at all, so it gets only its type
    /// strings and the overwatch flag.
    /// </summary>
    private GameItem CreatePipeWeapon()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "pipe");

        item.name = LocHelper.GetLocalizedItem("item_pipe_weapon_name");
        item.unitValue = 15;
        item.shortDescription = LocHelper.GetLocalizedItem("item_pipe_weapon_desc");
        
        item.SetGameItemType("WEAPON");
        item.SetGameItemType("MELEE_WEAPON");

        item.SetGameItemType("MAKESHIFT");
        item.SetGameItemType("JUNK");

        item.triggerOverwatch = true;

        return item;
    }

    /// <summary>
    /// Builds the stun baton; unlike the other builders, it sets unitValue before name and adds the
    /// two weapon types in reverse order.
    /// </summary>
    private GameItem StunBaton()
    {
        GameItem item = Empty().SetSpriteAndShape("Items/items_weapons_melee", "stun_baton");

        item.unitValue = 165;
        item.name = LocHelper.GetLocalizedItem("item_stun_baton_name");

        item.SetGameItemType("MELEE_WEAPON");
        item.SetGameItemType("WEAPON");

        // Marks the baton as contraband through ContrabandHelper, passing 1.
        ContrabandHelper.InitContrabandItem(item, 1);

        // The shortDescription is assigned after the contraband setup, so it holds the last value
        // set for that field.
        item.shortDescription = LocHelper.GetLocalizedItem("item_stun_baton_desc");

        return item;
    }
}
