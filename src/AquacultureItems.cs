/*
 * Builds the fish-farming items (live fish, roe, fry, fish and eel meat, egg jars and a skin
 * graft) as GameItem instances through ItemDirectory.CreateEmptyItem and shared helpers, and holds
 * their calorie and value tables. Each public factory calls one private builder (Fish, Roe, Fry,
 * Meat or EggJar) and then adds species-specific types, texts or use handlers. BreakDownMeat
 * splits a calorie total into fillet identifiers. GetLeftoverScrapKcal sums those fillets through
 * GetMeatKcal and returns a remainder that SpawnFishScrap can turn into a scrap item priced by
 * GetFishScrapValue. The medical items read and change wound state on
 * PlayerStore.Instance.healthData.
 */
using UnityEngine;

public static class AquacultureItems
{
    public const string ATLAS = "Items/items_aquaculture";
    private const string FISH_MEAT_GRADE = "4";
    /// <summary>
    /// Portion sizes for BreakDownMeat, listed largest first. The greedy split depends on this
    /// order, since a smaller entry listed first would absorb calories meant for bigger cuts. This
    /// array is also the fallback when a species is null or has no meatItems.
    /// </summary>
    public static readonly (string identifier, int count)[] TILAPIA_MEAT = new (string, int)[]
    {
        (LARGE_FISH_FILLET, LARGE_FISH_FILLET_KCAL),
        (FISH_FILLET, FISH_FILLET_KCAL),
        (SMALL_FISH_FILLET, SMALL_FISH_FILLET_KCAL),
        (TINY_FISH_FILLET, TINY_FISH_FILLET_KCAL)
    };

    /// <summary>
    /// Eel portions are 500 and 250 kcal eel cuts, then 100 kcal tiny fish fillets. For 880 kcal
    /// the split is one eel fillet (380 left), one small eel fillet (130 left) and one tiny fillet,
    /// leaving 30.
    /// </summary>
    public static readonly (string identifier, int count)[] EEL_MEAT = new (string, int)[]
    {
        (EEL_FILLET, EEL_FILLET_KCAL), (SMALL_EEL_FILLET, SMALL_EEL_FILLET_KCAL), (TINY_FISH_FILLET, TINY_FISH_FILLET_KCAL)
    };
    public const string TINY_FISH_FILLET = "tiny_fish_fillet";
    public const string FISH_SCRAP = "fish_scrap";
    public const string SMALL_FISH_FILLET = "small_fish_fillet";
    public const string FISH_FILLET = "fish_fillet";
    public const string LARGE_FISH_FILLET = "large_fish_fillet";
    public const string SMALL_EEL_FILLET = "small_eel_fillet";
    public const string EEL_FILLET = "eel_fillet";
    public const string CAVIAR = "caviar";
    public const string SKIN_GRAFT = "tilapia_skin_graft";
    public const string STURGEON_ROE = "sturgeon_roe";
    /// <summary>
    /// Calories per piece; these are the portion sizes in the meat templates and the numbers
    /// GetMeatKcal returns.
    /// </summary>
    public const int TINY_FISH_FILLET_KCAL = 100;
    public const int FISH_SCRAP_KCAL = 100;
    public const int SMALL_FISH_FILLET_KCAL = 200;
    public const int FISH_FILLET_KCAL = 400;
    public const int LARGE_FISH_FILLET_KCAL = 900;
    public const int SMALL_EEL_FILLET_KCAL = 250;
    public const int EEL_FILLET_KCAL = 500;
    public const int SKIN_GRAFT_GRAMS = 200;
    public const int SKIN_GRAFT_VALUE = 24;
    public const int SKIN_GRAFT_HEAL_POINTS = 2;
    public const int MEDICAL_ROE_HEAL_POINTS = 3;
    public const int EGG_JAR_GRAMS = 100;
    public const int EGG_JAR_KCAL = 225;
    /// <summary>
    /// Unit values written to each meat item's unitValue; GetMeatValue returns the same numbers by
    /// identifier.
    /// </summary>
    public const int TINY_FISH_FILLET_VALUE = 13;
    public const int FISH_SCRAP_VALUE = 4;
    public const int SMALL_FISH_FILLET_VALUE = 26;
    public const int FISH_FILLET_VALUE = 57;
    public const int LARGE_FISH_FILLET_VALUE = 143;
    public const int SMALL_EEL_FILLET_VALUE = 68;
    public const int EEL_FILLET_VALUE = 136;
    public const int CAVIAR_VALUE = 240;
    public const int STURGEON_ROE_VALUE = 120;

    public const string GENERIC_FISH_MEAT_TYPE = "FISH";
    public const int EEL_JUVENILE_PRICE = 100;
    public const int ELECTRIC_EEL_JUVENILE_PRICE = 100;
    public const int STURGEON_ADOLESCENT_PRICE = 500;

    /// <summary>
    /// Leftovers below this many kcal are dropped by GetLeftoverScrapKcal instead of being reported
    /// as scrap.
    /// </summary>
    public const int FISH_SCRAP_MIN_KCAL = 25;

    /// <summary>
    /// Splits kcal greedily: for each template entry in order, it takes as many pieces as fit
    /// before moving on. With the tilapia template and 1350 kcal it takes one large fillet (450
    /// left), then one fillet (50 left), then nothing more, so 50 kcal stay unassigned. Zero or
    /// negative kcal gives an empty list, and each piece adds its identifier again.
    /// </summary>
    public static System.Collections.Generic.List<string> BreakDownMeat(FishSpecies species, int kcal)
    {
        var result = new System.Collections.Generic.List<string>();
        var template = species?.meatItems ?? TILAPIA_MEAT;
        foreach (var entry in template)
        {
            var id = entry.identifier;
            var size = entry.count;
            while (kcal >= size)
            {
                result.Add(id);
                kcal -= size;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps a meat identifier back to its per-piece calories. Any other identifier, including null,
    /// roe or caviar, yields 0 and so adds nothing to the sum in GetLeftoverScrapKcal.
    /// </summary>
    public static int GetMeatKcal(string identifier)
    {
        return identifier switch
        {
            TINY_FISH_FILLET => TINY_FISH_FILLET_KCAL,
            FISH_SCRAP => FISH_SCRAP_KCAL,
            SMALL_FISH_FILLET => SMALL_FISH_FILLET_KCAL,
            FISH_FILLET => FISH_FILLET_KCAL,
            LARGE_FISH_FILLET => LARGE_FISH_FILLET_KCAL,
            SMALL_EEL_FILLET => SMALL_EEL_FILLET_KCAL,
            EEL_FILLET => EEL_FILLET_KCAL,
            _ => 0,
        };
    }

    /// <summary>
    /// Same lookup for unit value; unknown or null identifiers give 0.
    /// </summary>
    public static int GetMeatValue(string identifier)
    {
        return identifier switch
        {
            TINY_FISH_FILLET => TINY_FISH_FILLET_VALUE,
            FISH_SCRAP => FISH_SCRAP_VALUE,
            SMALL_FISH_FILLET => SMALL_FISH_FILLET_VALUE,
            FISH_FILLET => FISH_FILLET_VALUE,
            LARGE_FISH_FILLET => LARGE_FISH_FILLET_VALUE,
            SMALL_EEL_FILLET => SMALL_EEL_FILLET_VALUE,
            EEL_FILLET => EEL_FILLET_VALUE,
            _ => 0,
        };
    }

    /// <summary>
    /// Shared builder for live fish. The name defaults to the species display name, the sprite is
    /// stageSprites[2] and the value starts at 0. Flavor text is set only when the species provides
    /// a non-empty one.
    /// </summary>
    private static GameItem Fish(FishSpecies species, string name = null)
    {
        var item = ItemDirectory.CreateEmptyItem(null)
	        .SetName(name ?? species.GetDisplayName())
            .SetSpriteAndShape(species.spriteAtlas, species.stageSprites[2]);
        item.unitValue = 0L;
        var flavor = species.GetFlavorText();
        if (!string.IsNullOrEmpty(flavor)) item.flavorText = flavor;
        AquacultureHelper.InitFishItem(item, species, null);
        AudioHelper.InitMeaty(item);
        return item;
    }

    public static GameItem Tilapia() => Fish(FishSpecies.Tilapia);
    public static GameItem GutterTilapia() => Fish(FishSpecies.GutterTilapia);
    public static GameItem GraftTilapia() => Fish(FishSpecies.GraftTilapia);

    public static GameItem Eel()
    {
        var item = Fish(FishSpecies.Eel);
        item.shortDescription = LocHelper.GetLocalizedItem("item_eel_desc");
        return item;
    }

    public static GameItem ElectricEel()
    {
        var item = Fish(FishSpecies.ElectricEel);
        item.shortDescription = LocHelper.GetLocalizedItem("item_electric_eel_desc");
        return item;
    }

    public static GameItem Sturgeon()
    {
        var item = Fish(FishSpecies.Sturgeon);
        item.shortDescription = LocHelper.GetLocalizedItem("item_sturgeon_desc");
        return item;
    }

    /// <summary>
    /// Roe is built as food with 60 passed to InitFoodItem and uses stageSprites[0]. It takes its
    /// unit value from the caller: 30 for tilapia, 15 for gutter tilapia and 60 for graft tilapia.
    /// </summary>
    private static GameItem Roe(FishSpecies species, int value)
    {
        var item = ItemDirectory.CreateEmptyItem(null)
	        .SetName(species.GetRoeName(false))
            .SetSpriteAndShape(species.spriteAtlas, species.stageSprites[0]);
        item.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(item, 60, false, false);
        item.unitValue = value;
        AquacultureHelper.InitRoeItem(item, species);
        AudioHelper.InitProduce(item);
        return item;
    }

    public static GameItem TilapiaRoe() => Roe(FishSpecies.Tilapia, value: 30);
    public static GameItem GutterTilapiaRoe() => Roe(FishSpecies.GutterTilapia, value: 15);

    public static GameItem GraftTilapiaRoe()
    {
        var item = Roe(FishSpecies.GraftTilapia, value: 60);
        item.flavorText = LocHelper.GetLocalizedItem("item_graft_tilapia_roe_flavor");
        // Runs after Roe so it can rework the FOOD type that Roe already set.
        InitMedicalRoe(item);
        return item;
    }

    private static void InitMedicalRoe(GameItem item)
    {
        // FOOD is removed and set again after MEDICAL, so the two types are set in the order
        // MEDICAL then FOOD and the roe stays a food item.
        item.RemoveGameItemType("FOOD");
        item.SetGameItemType("MEDICAL");
        item.SetGameItemType("FOOD");
        item.EnableTag("ITEM_MEDICAL_TAG", false);
        // Both checks and the handler share IsMedicRoeUsable, so the roe does nothing when it is
        // fertilized, not owned, or used while the wound is already stable.
        item.canActivateSlotItemFunc = (s, _, _) => IsMedicRoeUsable(s);
        item.mayActivateSlotItemFunc = (s, _, _) => IsMedicRoeUsable(s);
        item.onActivateSlotItemFunc = (s, _, _) =>
        {
            if (!IsMedicRoeUsable(s))
                return;
            PlayerStore.Instance.healthData.isWoundStable = true;
            // Heals 3 points clamped at zero: woundState 5 becomes 2, and woundState 2 becomes 0.
            // The roe is destroyed before OnHealingItemUsed is raised.
            PlayerStore.Instance.healthData.woundState = Mathf.Max(0, PlayerStore.Instance.healthData.woundState - MEDICAL_ROE_HEAL_POINTS);
            s.Destroy();
            PlayerStore.Instance.healthData.OnHealingItemUsed();
        };
    }

    /// <summary>
    /// Fry use stageSprites[1] and start with zero value; AquacultureHelper.InitFryItem adds the
    /// fry setup.
    /// </summary>
    private static GameItem Fry(FishSpecies species)
    {
        var item = ItemDirectory.CreateEmptyItem(null)
	        .SetName(species.GetFryName())
            .SetSpriteAndShape(species.spriteAtlas, species.stageSprites[1]);
        item.unitValue = 0L;
        AquacultureHelper.InitFryItem(item, species);
        AudioHelper.InitProduce(item);
        return item;
    }

    public static GameItem TilapiaFry() => Fry(FishSpecies.Tilapia);
    public static GameItem GutterTilapiaFry() => Fry(FishSpecies.GutterTilapia);
    public static GameItem GraftTilapiaFry() => Fry(FishSpecies.GraftTilapia);

    public static GameItem TilapiaSkinGraft()
    {
        var item = ItemDirectory.CreateEmptyItem(null)
	        .SetName(LocHelper.GetLocalizedItem("item_tilapia_skin_graft_name"))
            .SetSpriteAndShape("Items/items_medical", "bandage_fish");
        item.shortDescription = LocHelper.GetLocalizedItem("item_tilapia_skin_graft_desc");
        // Usable only when owned and while the wound is not yet stable.
        item.canActivateSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && !PlayerStore.Instance.healthData.isWoundStable;
        item.mayActivateSlotItemFunc = (s, _, _) => GeneralHelper.IsItemOwned(s) && !PlayerStore.Instance.healthData.isWoundStable;
        item.onActivateSlotItemFunc = (s, _, _) =>
        {
            PlayerStore.Instance.healthData.isWoundStable = true;
            // Heals 2 points clamped at zero, so woundState 5 becomes 3. It also marks the wound
            // stable, which keeps further grafts unusable while it stays stable.
            PlayerStore.Instance.healthData.woundState = Mathf.Max(0, PlayerStore.Instance.healthData.woundState - SKIN_GRAFT_HEAL_POINTS);
            s.Destroy();
            PlayerStore.Instance.healthData.OnHealingItemUsed();
        };
        item.EnableProficiency("MEDICAL_PROFICIENCY");
        item.EnableTag("ITEM_MEDICAL_TAG", false);
        item.SetGameItemType("MEDICAL");
        item.unitValue = SKIN_GRAFT_VALUE;
        AudioHelper.InitTextile(item);
        return item;
    }

    /// <summary>
    /// Returns null when ItemSpawner cannot create the species' roe. Otherwise the spawned roe is
    /// marked fertilized, which also makes graft roe unusable as medicine.
    /// </summary>
    public static GameItem SpawnFertilizedRoe(FishSpecies species)
    {
        var item = ItemSpawner.Spawn(species.roeIdentifier);
        if (item != null)
            AquacultureHelper.SetFertilized(item);
        return item;
    }

    public static GameItem SpawnFish(FishSpecies species, string sex, int age)
    {
        // Returns null when the spawn fails, before any tag is touched.
        var item = ItemSpawner.Spawn(species.fishIdentifier);
        if (item == null)
            return null;
        // The sex and age tags are written before SeedKcalEatenForAge and UpdateNameAndSprite run,
        // so both calls get an item that already carries them.
        item.ModifyTag("FISH_SEX_TAG", state => state.Enable().SetString(sex));
        item.ModifyTag("FISH_AGE_TAG", state => state.Enable().SetInt(age));
        AquacultureHelper.SeedKcalEatenForAge(item, species);
        AquacultureHelper.UpdateNameAndSprite(item);
        return item;
    }

    /// <summary>
    /// Common builder for all fish and eel meat: a food item with the given kcal, tagged with the
    /// generic FISH meat type.
    /// </summary>
    private static GameItem Meat(string name, string atlas, string sprite, int value, int kcal)
    {
        var item = ItemDirectory.CreateEmptyItem(null)
                                .SetName(name)
                                .SetSpriteAndShape(atlas, sprite);
        AudioHelper.InitFoodAudio(item);
        item.unitValue = value;
        item.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(item, kcal, false, true);
        item.ModifyTag("MEAT_TYPE_TAG", state => state.Enable().SetString(GENERIC_FISH_MEAT_TYPE));
        // Each time the item is loaded, a tainted piece loses its food type.
        item.onLoaded += loaded =>
        {
            if (GutterflowPelletHelper.IsTainted(loaded))
                GutterflowPelletHelper.StripFoodType(loaded);
        };
        return item;
    }

    public static GameItem TinyFishFillet() =>
        Meat(LocHelper.GetLocalizedItem("item_tiny_fish_fillet_name"), ATLAS, "meat_fish_tiny4", TINY_FISH_FILLET_VALUE, TINY_FISH_FILLET_KCAL);

    public static GameItem FishScrap()
    {
        var item = Meat(LocHelper.GetLocalizedItem("item_fish_scrap_name"), ATLAS, "fishscrap", FISH_SCRAP_VALUE, FISH_SCRAP_KCAL);
        // Scrap is built like meat but loses its FOOD type, so it keeps the meat tag and the 100
        // kcal setup without being food.
        item.RemoveGameItemType("FOOD");
        return item;
    }

    /// <summary>
    /// Returns the calories left after BreakDownMeat. For 1350 kcal of tilapia the portions take
    /// 1300, and the remaining 50 is kept because it reaches FISH_SCRAP_MIN_KCAL, while a 20 kcal
    /// remainder returns 0.
    /// </summary>
    public static int GetLeftoverScrapKcal(FishSpecies species, int kcal)
    {
        var portioned = 0;
        foreach (var id in BreakDownMeat(species, kcal))
            portioned += GetMeatKcal(id);
        var leftover = kcal - portioned;
        return leftover < FISH_SCRAP_MIN_KCAL ? 0 : leftover;
    }

    /// <summary>
    /// Scales scrap value at 4 per 100 kcal with a floor of 1: 50 kcal gives 2, and 10 kcal gives
    /// 0.4, which rounds to 0 and is raised to 1. The multiplication is done in int before the
    /// float division.
    /// </summary>
    public static int GetFishScrapValue(int kcal) =>
        Mathf.Max(1, Mathf.RoundToInt(kcal * FISH_SCRAP_VALUE / (float)FISH_SCRAP_KCAL));

    public static GameItem SpawnFishScrap(int kcal)
    {
        // The spawned scrap has its calorie tag and value overwritten for the given kcal,
        // replacing the template's 100 kcal and value 4. Null is returned when spawning fails.
        var item = ItemSpawner.Spawn(FISH_SCRAP);
        if (item == null)
            return null;
        item.ModifyTag("CALORIE_VALUE_TAG", state => state.Enable().SetInt(kcal));
        item.unitValue = GetFishScrapValue(kcal);
        return item;
    }
    public static GameItem SmallFishFillet() =>
	    Meat(LocHelper.GetLocalizedItem("item_small_fish_fillet_name"), ATLAS, "meat_fish_small4", SMALL_FISH_FILLET_VALUE, SMALL_FISH_FILLET_KCAL);
    public static GameItem FishFillet() =>
	    Meat(LocHelper.GetLocalizedItem("item_fish_fillet_name"), ATLAS, "meat_fish4", FISH_FILLET_VALUE, FISH_FILLET_KCAL);
    public static GameItem LargeFishFillet()
    {
        var item = Meat(LocHelper.GetLocalizedItem("item_large_fish_fillet_name"), ATLAS, "meat_fish_large4", LARGE_FISH_FILLET_VALUE, LARGE_FISH_FILLET_KCAL);
        // The large fillet is the only fish fillet that is also a luxury item.
        item.SetGameItemType("LUXURY_ITEM");
        return item;
    }

    /// <summary>
    /// Egg jars are food and luxury at a fixed 225 kcal each, with the same taint check on load as
    /// meat. Only the name, sprite and value differ between them.
    /// </summary>
    private static GameItem EggJar(string name, string sprite, int value)
    {
        var item = ItemDirectory.CreateEmptyItem(null)
                                .SetName(name)
                                .SetSpriteAndShape(ATLAS, sprite);
        AudioHelper.InitFoodAudio(item);
        item.unitValue = value;
        item.SetGameItemType("FOOD");
        item.SetGameItemType("LUXURY_ITEM");
        FoodItemHelper.InitFoodItem(item, EGG_JAR_KCAL, false, true);
        item.onLoaded += loaded =>
        {
            if (GutterflowPelletHelper.IsTainted(loaded))
                GutterflowPelletHelper.StripFoodType(loaded);
        };
        return item;
    }

    public static GameItem Caviar() =>
	    EggJar(LocHelper.GetLocalizedItem("item_caviar_name"), CAVIAR, CAVIAR_VALUE);
    public static GameItem SturgeonRoe() =>
	    EggJar(LocHelper.GetLocalizedItem("item_sturgeon_roe_name"), "roe_sturgeon", STURGEON_ROE_VALUE);
    public static GameItem SmallEelFillet() =>
	    EelMeat(LocHelper.GetLocalizedItem("item_small_eel_fillet_name"), "meat_eel_tiny", SMALL_EEL_FILLET_VALUE, SMALL_EEL_FILLET_KCAL);

    public static GameItem EelFillet() =>
	    EelMeat(LocHelper.GetLocalizedItem("item_eel_fillet_name"), "meat_eel_small", EEL_FILLET_VALUE, EEL_FILLET_KCAL);

    /// <summary>
    /// Eel cuts add the luxury type and share one flavor text on top of the common meat setup.
    /// </summary>
    private static GameItem EelMeat(string name, string sprite, int value, int kcal)
    {
        var item = Meat(name, ATLAS, sprite, value, kcal);
        item.SetGameItemType("LUXURY_ITEM");
        item.flavorText = LocHelper.GetLocalizedItem("item_eel_fillet_flavor");
        return item;
    }

    /// <summary>
    /// Medical roe rules: the roe must be owned and not fertilized, and the wound must not yet be
    /// stable.
    /// </summary>
    internal static bool IsMedicRoeUsable(GameItem roe) =>
        GeneralHelper.IsItemOwned(roe)
        && !roe.IsTag("FISH_FERTILIZED_TAG")
        && !PlayerStore.Instance.healthData.isWoundStable;
}
