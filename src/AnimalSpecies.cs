/*
 * Defines animal species as static data records and registers them in a lookup keyed by species
 * ID. Each record bundles sprite naming, growth and weight stage tables, immunity thresholds,
 * sound keys, genetic trait IDs with their base values, and starting stats. Its only behaviour is
 * resolving the localized display name. Rat is the only species defined, and All is built from it.
 */
using System.Collections.Generic;

public class AnimalSpecies
{
    public string speciesID;
    public string displayNameKey;  // key localization, non affiché en dur
    public string spritePrefix;    // "rat" → "ratS" .. "ratXXL"
    public int[] growthStages;        // days per stage transitions (length = stages - 1)
    public int[] weightStages;        // raw weight per stage (e.g. {5,50,200,350,450,400})
    public List<string> geneticTraitIDs;
    public Dictionary<string, float> geneticBaseValues;
    public Dictionary<string, float> baseStats;
    public Dictionary<int, string> spriteByWeight;  // weight threshold → sprite suffix (ordre décroissant)
    public string killSoundEffect;  
    public string happySoundEffect; 
    public float immunityThreshold;
    public float immunityRegenThreshold;

    /// <summary>
    /// The display name is looked up through LocHelper on every call, so it follows the current
    /// language instead of being cached.
    /// </summary>
    public string GetDisplayName() => LocHelper.GetLocalizedItem(displayNameKey);

    /// <summary>
    /// In baseStats, the -1 entries are exactly the genetic trait tags for growth rate, hunger
    /// rate, immunity, max health and longevity. Fertility and litter size appear in both tables
    /// with matching values (50 and 3). Hunger and max hunger both start at 500.
    /// </summary>
    public static readonly AnimalSpecies Rat = new AnimalSpecies
    {
        speciesID = "ANIMAL_RAT",
        displayNameKey = "husbandry_rat_name",
        spritePrefix = "rat",
        immunityThreshold = 50f,
        immunityRegenThreshold = 25f,
        killSoundEffect    = "rat_kill",
        happySoundEffect   = "rat_happy",
        growthStages = new int[] { 0, 1, 3, 5, 11, 14 },
        weightStages = new int[] { 5, 50, 200, 350, 450, 400 },
        spriteByWeight = new Dictionary<int, string>
        {
            { 1000, "xxl" },
            { 600,  "xl" },
            { 400,  "l"  },
            { 180,  "m"  },
            { 0,    "s"  },
        },
        geneticTraitIDs = new List<string>
        {
            "ANIMAL_GROWTH_RATE_TAG",
            "ANIMAL_HUNGER_RATE_TAG",
            "ANIMAL_FERTILITY_TAG",
            "ANIMAL_LITTER_SIZE_TAG",
            "ANIMAL_IMMUNITY_TAG",
            "ANIMAL_MAX_HEALTH_TAG",
            "ANIMAL_LONGEVITY_TAG"
        },
        geneticBaseValues = new Dictionary<string, float>
        {
            { "ANIMAL_GROWTH_RATE_TAG",  1f  },
            { "ANIMAL_HUNGER_RATE_TAG",  65f },
            { "ANIMAL_FERTILITY_TAG",    50f },
            { "ANIMAL_LITTER_SIZE_TAG",  3f  },
            { "ANIMAL_IMMUNITY_TAG",     30f },
            { "ANIMAL_MAX_HEALTH_TAG",   100f },
            { "ANIMAL_LONGEVITY_TAG",   1f },
        },
        baseStats = new Dictionary<string, float>
        {
            { "ANIMAL_GESTATION_PERIOD_TAG",      3f   },
            { "ANIMAL_FERTILITY_TAG",              50f  },
            { "ANIMAL_LITTER_SIZE_TAG",            3f   },
            { "ANIMAL_LITTER_SIZE_VARIANCE_TAG",   1f   },
            { "ANIMAL_HUNGER_TAG",               500f   },
            { "ANIMAL_MAX_HUNGER_TAG",           500f   },
            { "ANIMAL_GROWTH_RATE_TAG",           -1f  },
            { "ANIMAL_HUNGER_RATE_TAG",           -1f   },
            { "ANIMAL_MAX_MATING_COUNT_TAG",      3f   },
            { "ANIMAL_IMMUNITY_TAG",              -1f },
            { "ANIMAL_MAX_HEALTH_TAG",            -1f },
            { "ANIMAL_LONGEVITY_TAG",              -1f },
            { "ANIMAL_HEALTH_TAG",                 0f   },
        },
    };

    /// <summary>
    /// C# runs static initializers in the order they are written, so Rat is already built when this
    /// dictionary reads Rat.speciesID. Declaring All above Rat would insert a null entry under a
    /// null key.
    /// </summary>
    public static readonly Dictionary<string, AnimalSpecies> All
        = new Dictionary<string, AnimalSpecies>
        {
            { Rat.speciesID, Rat },
        };
}
