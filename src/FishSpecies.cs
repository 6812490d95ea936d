/// <summary>
/// Describes each farmed fish species as a bundle of per-stage tables, husbandry rates and display
/// keys, with six preset instances registered by speciesID in All. Growth stages come from
/// stageStartDays: GetStage maps an age in days to a stage index. The other per-stage arrays
/// (weights, water needs, sprites, power) hold six entries, one per index, in every preset that
/// sets them. Display text prefers localization keys and falls back to the plain fields or to the
/// species name with a suffix. Eggs and breeding are separate: LaysEggs depends on eggGramsPerNight
/// and CanBreed on breedChancePercent plus a roe item, so Sturgeon lays eggs but cannot breed.
/// </summary>
public class FishSpecies
{
    public string speciesID;
    public string nameKey;
    public string flavorKey;
    public string roeNameKey;
    public string roeFertilizedNameKey;
    public string fryNameKey;
    public string displayName;      // Used only when nameKey is null
    public string flavorText;
    public string roeIdentifier;    // can be null
    public string fryIdentifier;
    public string fishIdentifier;
    /// <summary>
    /// Eels and Sturgeon set this to 0, while the three tilapia presets keep 6.
    /// </summary>
    public int groupCount = 6;

    /// <summary>
    /// Only Sturgeon sets eggGramsPerNight, so it is the only preset for which this is true.
    /// </summary>
    public bool LaysEggs => eggGramsPerNight > 0;
    /// <summary>
    /// Ascending day thresholds, one per stage index; a repeated value, as in the eels' 0, 0, 0
    /// start, makes GetStage skip the earlier indices.
    /// </summary>
    public int[] stageStartDays;

    public string GetDisplayName() {
        // With a nameKey the localized text wins and displayName is ignored.
        if (nameKey != null) {
            return LocHelper.GetLocalizedItem(nameKey);
        }
        return displayName;
    }
    public string GetFlavorText() {
        // The branch tests nameKey, not flavorKey, so a species with a nameKey but no flavorKey,
        // such as Eel, returns null here instead of flavorText.
        if (nameKey != null) {
            return flavorKey != null ? LocHelper.GetLocalizedItem(flavorKey) : null;
        }
        return flavorText;
    }
    public string GetRoeName(bool fertilized) {
        // Without a localization key, a fixed English suffix is appended to the display name; Eel,
        // which sets no roe keys, yields its localized name followed by Roe.
        string key = fertilized ? roeFertilizedNameKey : roeNameKey;
        return key != null
            ? LocHelper.GetLocalizedItem(key)
            : GetDisplayName() + (fertilized ? " Roe (fertilized)" : " Roe");
    }
    public string GetFryName() {
        // Same fallback pattern as the roe name, ending in Fry.
        return fryNameKey != null
            ? LocHelper.GetLocalizedItem(fryNameKey)
            : GetDisplayName() + " Fry";
    }
    // Sprite per growth stage (entries can be null)
    public string[] stageSprites;
    public string fertilizedRoeSprite; // Roe only
    public const string SPRITE_ATLAS = "Items/items_aquaculture";
    /// <summary>
    /// Defaults to SPRITE_ATLAS in every preset, since none of them assigns it.
    /// </summary>
    public string spriteAtlas = SPRITE_ATLAS;
    // HUSBANDRY - Base growth and health
    public int[] stageWeightGrams;
    public int[] stageWaterNeedMl;
    /// <summary>
    /// Only ElectricEel fills this; the other presets leave it null.
    /// </summary>
    public int[] stagePowerPerNight;
    public int oldAgeDays;
    public float maintenanceKcalPer100gPerNight;
    public float growthKcalPerGram;
    public float conversionEfficiency;
    public float maxHunger;
    public float maxHealth;
    public float wasteMlPer100gPerNight;
    public FishDiet diet;
    /// <summary>
    /// Shared by all three tilapia presets as their meatGrowthBoost.
    /// </summary>
    public const float TILAPIA_MEAT_GROWTH_BOOST = 0.25f;
    // HUSBANDRY - Increased health and growth
    public float meatGrowthBoost;
    public bool ignoresWaste;
    /// <summary>
    /// Defaults to 1, and GraftTilapia doubles it.
    /// </summary>
    public float wasteSensitivity = 1f;
    public bool pelletProof;
    public int skinGraftGrams;
    public bool roeIsMedical;
    public float remediationMlPer100gPerNight;
    // HUSBANDRY - Extracting products, breeding etc
    public int breedChancePercent;
    public float breedHungerRatio;
    /// <summary>
    /// Each entry pairs an item identifier with a count, and the presets take these arrays from
    /// AquacultureItems.
    /// </summary>
    public (string identifier, int count)[] meatItems;
    public FishStage GetStage(int age) {
        int stageResult = 0;
        // Scans from the last stage downward and stops at the first start day the age has reached.
        // For Tilapia's thresholds 0, 1, 3, 5, 8, 13, an age of 6 gives index 3 and an age of 20
        // gives index 5. For Eel, an age of 2 gives index 2, because index 2 is checked before
        // indices 0 and 1.
        for (int i = stageStartDays.Length - 1; i >= 0; i--) {
            if (age >= stageStartDays[i]) { stageResult = i; break; }
        }
        // If no threshold matches, as with a negative age, index 0 is returned. The index is cast
        // straight to FishStage, so the enum's order has to follow the array order.
        return (FishStage)stageResult;
    }

    public static string GetStageDisplay(FishStage stage) {
        // Any value outside the six named stages maps to the unknown label.
        return stage switch {
            FishStage.Roe        => LocHelper.GetLocalizedMechanic("husbandry_stage_roe"),
            FishStage.Fry        => LocHelper.GetLocalizedMechanic("husbandry_stage_fry"),
            FishStage.Juvenile   => LocHelper.GetLocalizedMechanic("husbandry_stage_juvenile"),
            FishStage.Adolescent => LocHelper.GetLocalizedMechanic("husbandry_stage_adolescent"),
            FishStage.Adult      => LocHelper.GetLocalizedMechanic("husbandry_stage_adult"),
            FishStage.Elder      => LocHelper.GetLocalizedMechanic("husbandry_stage_elder"),
            _                    => LocHelper.GetLocalizedMechanic("husbandry_stage_unknown")
        };
    }
    /// <summary>
    /// True for the three tilapia presets; the eels and Sturgeon have a zero chance and no roe
    /// item.
    /// </summary>
    public bool CanBreed => breedChancePercent > 0 && !string.IsNullOrEmpty(roeIdentifier);
    /// <summary>
    /// Only Sturgeon sets this, to FEMALE; the other presets leave it null.
    /// </summary>
    public string fixedSex;
    public float eggGramsPerNight;
    public float eggLoadBodyRatio;
    public float eggKcalPerGram;
    public float surgeryHealthCostFull;
    public float surgeryHealthCostEarly;
    public float eggRegrowHealthRatio;
    public int surgeryCaviarJars;
    public int surgeryMixedJars;
    public FishSpecies() {}

    /// <summary>
    /// Baseline tilapia. The other tilapia presets use the same weight, water, calorie and hunger
    /// values and differ in stage timing, efficiency, waste handling and sprites.
    /// </summary>
    public static readonly FishSpecies Tilapia = new FishSpecies {
        speciesID = "FISH_TILAPIA",
        nameKey = "item_tilapia_name",
        flavorKey = "item_tilapia_flavor",
        roeNameKey = "item_tilapia_roe_name",
        roeFertilizedNameKey = "item_tilapia_roe_fertilized_name",
        fryNameKey = "item_tilapia_fry_name",
        roeIdentifier = "tilapia_roe",
        fryIdentifier = "tilapia_fry",
        fishIdentifier = "tilapia",
        groupCount = 6,
        stageStartDays = new[] { 0, 1, 3, 5, 8, 13 },
        // HUSBANDRY
            stageWeightGrams = new[] { 0, 0, 50, 200, 450, 600 },
            stageWaterNeedMl = new[] { 100, 100, 100, 350, 750, 1000 },
            oldAgeDays = 27,
            maintenanceKcalPer100gPerNight = 2.0f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.9f,
            meatItems = AquacultureItems.TILAPIA_MEAT,
            maxHunger = 700f,
            maxHealth = 100f,
            wasteMlPer100gPerNight = 0.5f,
            diet = FishDiet.Omnivore,
            meatGrowthBoost = TILAPIA_MEAT_GROWTH_BOOST,
            breedChancePercent = 15,
            breedHungerRatio = 0.5f,
        // SPRITES
        stageSprites = new[] { "roe", "fries", "tilapia_small1", "tilapia1", "tilapia_large1", "tilapia_large1" },
        fertilizedRoeSprite = "roe_fertilized"
    };
    /// <summary>
    /// Compared with Tilapia, it has slower stage timing, a longer lifespan of 33 days and a lower
    /// conversion efficiency of 0.85.
    /// </summary>
    public static readonly FishSpecies GutterTilapia = new FishSpecies {
        speciesID = "FISH_GUTTER_TILAPIA",
        nameKey = "item_gutter_tilapia_name",
        flavorKey = "item_gutter_tilapia_flavor",
        roeNameKey = "item_gutter_tilapia_roe_name",
        roeFertilizedNameKey = "item_gutter_tilapia_roe_fertilized_name",
        fryNameKey = "item_gutter_tilapia_fry_name",
        roeIdentifier = "gutter_tilapia_roe",
        fryIdentifier = "gutter_tilapia_fry",
        fishIdentifier = "gutter_tilapia",
        groupCount = 6,
        stageStartDays = new[] { 0, 1, 3, 6, 10, 16 },
        // HUSBANDRY - Ignores waste, pellet proof and cleans the water
            stageWeightGrams = new[] { 0, 0, 50, 200, 450, 600 },
            stageWaterNeedMl = new[] { 100, 100, 100, 350, 750, 1000 },
            oldAgeDays = 33,
            maintenanceKcalPer100gPerNight = 2.0f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.85f,
            meatItems = AquacultureItems.TILAPIA_MEAT,
            maxHunger = 700f,
            maxHealth = 100f,
            wasteMlPer100gPerNight = 0.5f,
            diet = FishDiet.Omnivore,
            meatGrowthBoost = TILAPIA_MEAT_GROWTH_BOOST,
            ignoresWaste = true,
            pelletProof = true,
            remediationMlPer100gPerNight = 0.5f,
            breedChancePercent = 15,
            breedHungerRatio = 0.5f,
        // SPRITES
        stageSprites = new[] { "roe3", "fries", "tilapia_small3", "tilapia3", "tilapia_large3", "tilapia_large3" },
        fertilizedRoeSprite = "roe_fertilized3"
    };
    /// <summary>
    /// Same timing as Tilapia, but with efficiency down to 0.7 and twice the waste per 100 g.
    /// </summary>
    public static readonly FishSpecies GraftTilapia = new FishSpecies {
        speciesID = "FISH_GRAFT_TILAPIA",
        nameKey = "item_graft_tilapia_name",
        flavorKey = "item_graft_tilapia_flavor",
        roeNameKey = "item_graft_tilapia_roe_name",
        roeFertilizedNameKey = "item_graft_tilapia_roe_fertilized_name",
        fryNameKey = "item_graft_tilapia_fry_name",
        roeIdentifier = "graft_tilapia_roe",
        fryIdentifier = "graft_tilapia_fry",
        fishIdentifier = "graft_tilapia",
        groupCount = 6,
        stageStartDays = new[] { 0, 1, 3, 5, 8, 13 },
        // HUSBANDRY - Dirtier and more waste sensitive, produces Skin for Grafts
            stageWeightGrams = new[] { 0, 0, 50, 200, 450, 600 },
            stageWaterNeedMl = new[] { 100, 100, 100, 350, 750, 1000 },
            oldAgeDays = 27,
            maintenanceKcalPer100gPerNight = 2.0f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.7f,
            meatItems = AquacultureItems.TILAPIA_MEAT,
            maxHunger = 700f,
            maxHealth = 100f,
            wasteMlPer100gPerNight = 1.0f,
            diet = FishDiet.Omnivore,
            meatGrowthBoost = TILAPIA_MEAT_GROWTH_BOOST,
            wasteSensitivity = 2f,
            skinGraftGrams = 200,
            roeIsMedical = true,
            breedChancePercent = 15,
            breedHungerRatio = 0.5f,
        // SPRITES
        stageSprites = new[] { "roe2", "fries", "tilapia_small2", "tilapia2", "tilapia_large2", "tilapia_large2" },
        fertilizedRoeSprite = "roe_fertilized2"
    };
    /// <summary>
    /// The first three thresholds are all 0, so an eel starts at stage index 2 with no roe or fry
    /// stage, matching its null sprites and zero water needs at indices 0 and 1.
    /// </summary>
    public static readonly FishSpecies Eel = new FishSpecies {
        speciesID = "FISH_EEL",
        nameKey = "item_eel_name",
        roeIdentifier = null,
        fryIdentifier = null,
        fishIdentifier = "eel",
        groupCount = 0,
        stageStartDays = new[] { 0, 0, 0, 5, 10, 18 },
        // HUSBANDRY - Carnivore diet, higher maintenance costs, releases dirty pond water
            stageWeightGrams = new[] { 0, 0, 150, 600, 1400, 2400 },
            stageWaterNeedMl = new[] { 0, 0, 200, 600, 1200, 2000 },
            oldAgeDays = 36,
            maintenanceKcalPer100gPerNight = 3.0f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.9f,
            meatItems = AquacultureItems.EEL_MEAT,
            maxHunger = 800f,
            maxHealth = 120f,
            wasteMlPer100gPerNight = 2.0f,
            diet = FishDiet.Carnivore,
            breedChancePercent = 0,
            breedHungerRatio = 1f,
        // SPRITES
        stageSprites = new[] { null, null, "eel_small1", "eel1", "eel_large1", "eel_large1" }
    };
    /// <summary>
    /// Same stages and sizes as Eel, plus stagePowerPerNight, with a higher upkeep of 5.25 per 100
    /// g and a larger hunger cap.
    /// </summary>
    public static readonly FishSpecies ElectricEel = new FishSpecies {
        speciesID = "FISH_ELECTRIC_EEL",
        nameKey = "item_electric_eel_name",
        roeIdentifier = null,
        fryIdentifier = null,
        fishIdentifier = "electric_eel",
        groupCount = 0,
        stageStartDays = new[] { 0, 0, 0, 5, 10, 18 },
        // HUSBANDRY - Passive power per night, higher stage = more
            stageWeightGrams = new[] { 0, 0, 150, 600, 1400, 2400 },
            stageWaterNeedMl = new[] { 0, 0, 200, 600, 1200, 2000 },
            oldAgeDays = 36,
            stagePowerPerNight = new[] { 0, 0, 1, 2, 3, 3 },
            maintenanceKcalPer100gPerNight = 5.25f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.75f,
            meatItems = AquacultureItems.EEL_MEAT,
            maxHunger = 1200f,
            maxHealth = 120f,
            wasteMlPer100gPerNight = 2.0f,
            diet = FishDiet.Carnivore,
            breedChancePercent = 0,
            breedHungerRatio = 1f,
        // SPRITES
        stageSprites = new[] { null, null, "eel_small2", "eel2", "eel_large2", "eel_large2" },
    };

    /// <summary>
    /// Starts at stage index 2 like the eels but grows far more slowly, reaching its last stage at
    /// day 34 of an 80-day lifespan; it is the only preset with egg and surgery values set.
    /// </summary>
    public static readonly FishSpecies Sturgeon = new FishSpecies {
        speciesID = "FISH_STURGEON",
        nameKey = "item_sturgeon_name",
        roeIdentifier = null,
        fryIdentifier = null,
        fishIdentifier = "sturgeon",
        groupCount = 0,
        fixedSex = "FEMALE",
        stageStartDays = new[] { 0, 0, 0, 10, 18, 34 },
        // HUSBANDRY - Carnivore diet, female only and no breeding
            stageWeightGrams = new[] { 0, 0, 500, 1500, 3500, 5000 },
            stageWaterNeedMl = new[] { 0, 0, 500, 1500, 3000, 4000 },
            oldAgeDays = 80,
            maintenanceKcalPer100gPerNight = 2.0f,
            growthKcalPerGram = 1.2f,
            conversionEfficiency = 0.9f,
            meatItems = AquacultureItems.TILAPIA_MEAT,
            maxHunger = 800f,
            maxHealth = 150f,
            wasteMlPer100gPerNight = 1.0f,
            diet = FishDiet.Carnivore,
            breedChancePercent = 0,
            breedHungerRatio = 1f,
            eggGramsPerNight = 40f,
            eggLoadBodyRatio = 0.15f,
            eggKcalPerGram = 2.5f,
            surgeryHealthCostFull = 0.2f,
            surgeryHealthCostEarly = 0.3f,
            eggRegrowHealthRatio = 0.9f,
            surgeryCaviarJars = 10, 
            surgeryMixedJars = 6,
        // SPRITES
        stageSprites = new[] { null, null, "sturgeon", "sturgeon", "sturgeon", "sturgeon" }
    };

    /// <summary>
    /// Keyed by speciesID, so each preset needs a distinct ID or type initialization fails on a
    /// duplicate key. It must stay below the preset fields, because static initializers run in
    /// textual order and an earlier position would read the presets before they are assigned.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, FishSpecies> All
        = new System.Collections.Generic.Dictionary<string, FishSpecies> {
            { Tilapia.speciesID,    Tilapia },
            { GutterTilapia.speciesID, GutterTilapia },
            { GraftTilapia.speciesID,  GraftTilapia },
            { Eel.speciesID,        Eel },
            { ElectricEel.speciesID,   ElectricEel },
            { Sturgeon.speciesID,      Sturgeon }
        };
}
