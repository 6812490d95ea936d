/*
 * Defines the features a trade station can have and how they are drawn at random. Each feature
 * carries an identifier, a display name, a weight in odd, a building flag, the identifiers it
 * can't be combined with, and two parallel lists pairing item tags with signed integers that
 * Station merges into merchants. TraderStationFeature is the pool for weighted draws. Blockade and
 * Free Port are outside the pool and come only from PickSpecialFeature. Shortages, Civil Unrest,
 * Civil War and Blockade are tagged as crises.
 */
using System.Collections.Generic;

public class StationFeature : TagSystem
{
    public string identifier;
    public string displayName;
    /// <summary>
    /// Parallel to discountedItemDiscountList: the tag at each index pairs with the value at the
    /// same index, so both lists must stay the same length.
    /// </summary>
    public List<string> discountedItemTagList;
    public List<int> discountedItemDiscountList;
    /// <summary>
    /// Weight of this feature in the odd tables passed to RNG.GetOdd.
    /// </summary>
    public int odd;

    /// <summary>
    /// True only for the farms and the foundry; Station splits its description on this flag, and
    /// NON_BUILDING_WILDCARD excludes every feature where it is false.
    /// </summary>
    public bool spawnBuilding;
    /// <summary>
    /// Identifiers that may not be drawn once this feature is in the list; a feature that lists its
    /// own identifier can't be picked twice.
    /// </summary>
    public List<string> incompatibleFeature;

    public StationFeature()
    {
        identifier = "";
        displayName = "";
        discountedItemTagList = new List<string>();
        discountedItemDiscountList = new List<int>();
        spawnBuilding = false;
        incompatibleFeature = new List<string>();
    }

    /// <summary>
    /// Marks the feature as a crisis, which Station.IsStationHaveCrisis looks for.
    /// </summary>
    public static void InitCrisisFeature(StationFeature feature)
    {
        feature.EnableTag(IS_CRISIS_TAG);
    }

    public const string IS_CRISIS_TAG = "IS_CRISIS_TAG";
    public const string ENERGY_FARM = "ENERGY_FARM";
    public const string NUTRIFRUIT_FARM = "NUTRIFRUIT_FARM";
    public const string FOUNDRY = "FOUNDRY";
    public const string CIVIL_UNREST = "CIVIL_UNREST";
    public const string CIVIL_WAR = "CIVIL_WAR";
    public const string FUEL_SHORTAGE = "FUEL_SHORTAGE";
    public const string FUEL_SURPLUS = "FUEL_SURPLUS";
    public const string FOOD_SHORTAGE = "FOOD_SHORTAGE";
    public const string FOOD_SURPLUS = "FOOD_SURPLUS";
    public const string MED_SHORTAGE = "MED_SHORTAGE";
    public const string MED_SURPLUS = "MED_SURPLUS";
    public const string BLOCKADE = "BLOCKADE";
    public const string FREE_PORT = "FREE_PORT";

    /// <summary>
    /// Shared pool of feature instances. Picks return these same objects, so changing a picked
    /// feature changes the pool entry for every station.
    /// </summary>
    public static List<StationFeature> TraderStationFeature = new List<StationFeature>()
    {
        StationFeature.CreateEnergyFarm(),
        StationFeature.CreateNutrifruitFarm(),
        StationFeature.CreateFoundry(),
        StationFeature.CreateCivilUnrest(),
        StationFeature.CreateCivilWar(),
        StationFeature.CreateFuelShortage(),
        StationFeature.CreateFuelSurplus(),
        StationFeature.CreateFoodShortage(),
        StationFeature.CreateFoodSurplus(),
        StationFeature.CreateMedShortage(),
        StationFeature.CreateMedSurplus(),
    };

    /// <summary>
    /// Listed in incompatibleFeature to rule out every non-building feature at once, instead of
    /// naming one identifier.
    /// </summary>
    public const string NON_BUILDING_WILDCARD = "NON_BUILDING_WILDCARD";
    /// <summary>
    /// Weights in the same order as TraderStationFeature, built on first use by PickRandomFeature
    /// and reused afterwards.
    /// </summary>
    public static List<int> FeatureOddTable = null;

    public static void GenerateOddTable()
    {
        FeatureOddTable = new List<int>();
        foreach (var element in TraderStationFeature)
        {
            FeatureOddTable.Add(element.odd);
        }
    }
    
    /// <summary>
    /// Blockade is tried first, and Free Port gets its own roll only if that fails; null means
    /// neither.
    /// </summary>
    public static StationFeature PickSpecialFeature()
    {
        if (RNG.Roll(20))
        {
            return CreateBlockade();
        }

        if (RNG.Roll(20))
        {
            return CreateFreePort();
        }

        return null;
    }

    /// <summary>
    /// The index from RNG.GetOdd goes straight into TraderStationFeature, which relies on the table
    /// and the pool having the same order and length.
    /// </summary>
    public static StationFeature PickRandomFeature()
    {
        if (FeatureOddTable == null)
        {
            GenerateOddTable();
        }
        int index = RNG.GetOdd(FeatureOddTable);
        return TraderStationFeature[index];
    }

    /// <summary>
    /// Collects the incompatibilities of all current features and drops any pool entry they name,
    /// plus every non-building entry when the wildcard is present, then draws from what's left by
    /// odd. Example: with Food Shortage already chosen, Food Shortage and Food Surplus drop out and
    /// nine candidates remain, weighted 50, 50, 50, 10, 5, 50, 50, 50, 50. With any single prior
    /// feature from this file, at least three candidates remain.
    /// </summary>
    public static StationFeature PickCompatibleFeature(List<StationFeature> currentFeatures)
    {
        var candidates = new List<StationFeature>();
        var incompatible = new List<string>();
        
        foreach (var element in currentFeatures)
        {
            incompatible.AddRange(element.incompatibleFeature);
        }
        
        foreach (var element in TraderStationFeature)
        {
            if (!incompatible.Contains(element.identifier)
                && !(incompatible.Contains(NON_BUILDING_WILDCARD) && !element.spawnBuilding))
            {
                candidates.Add(element);
            }
        }

        // Rebuilt on each call because the candidate set changes with the current features.
        var oddTable = new List<int>();
        foreach (var candidateFeature in candidates)
        {
            oddTable.Add(candidateFeature.odd);
        }

        int index = RNG.GetOdd(oddTable);
        return candidates[index];
    }

    /// <summary>
    /// Building feature with no incompatibilities, so it can be drawn alongside any feature, itself
    /// included.
    /// </summary>
    public static StationFeature CreateEnergyFarm()
    {
        return new StationFeature
        {
            identifier = ENERGY_FARM,
            displayName = "Energy Farm",
            odd = 50,
            spawnBuilding = true,
            discountedItemTagList = new List<string>()
            {
                "power_source_item"
            },
            discountedItemDiscountList = new List<int>()
            {
                -25
            }
        };

    }

    /// <summary>
    /// Four tag and value pairs in order: positive values go with ore and scrap metal, negative
    /// values with materials and construction materials.
    /// </summary>
    public static StationFeature CreateFoundry()
    {
        return new StationFeature
        {
            identifier = FOUNDRY,
            displayName = "Foundry",
            odd = 50,
            spawnBuilding = true,
            discountedItemTagList = new List<string>()
            {
                "ORE_TAG",
                "SCRAP_METAL",
                "MATERIAL_TAG",
                "CONSTRUCTION_MATERIAL_TAG",
            },
            discountedItemDiscountList = new List<int>()
            {
                25,
                25,
                -25,
                -25
            }
        };
    }

    public static StationFeature CreateNutrifruitFarm()
    {
        return new StationFeature
        {
            identifier = NUTRIFRUIT_FARM,
            displayName = "Nutrifruit Farm",
            odd = 50,
            spawnBuilding = true,
            discountedItemTagList = new List<string>()
            {
                "FOOD"
            },
            discountedItemDiscountList = new List<int>()
            {
                -25
            }
        };
    }

    /// <summary>
    /// Weight 10, lower than most of the pool; it rules out Civil War and a second Civil Unrest.
    /// </summary>
    public static StationFeature CreateCivilUnrest()
    {
        var feature = new StationFeature
        {
            identifier = CIVIL_UNREST,
            displayName = "Civil Unrest",
            odd = 10,
            spawnBuilding = false,
        };

        // The crisis tag is enabled on the instance; the lists assigned below replace the
        // constructor's empty ones.
        InitCrisisFeature(feature);

        feature.discountedItemTagList = new List<string>()
        {
            "FOOD",
            "LIQUID_CONTAINER_TAG",
            "ITEM_MEDICAL_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            33,
            33,
            33
        };
        feature.incompatibleFeature = new List<string>()
        {
            CIVIL_UNREST,
            CIVIL_WAR
        };

        return feature;
    }

    /// <summary>
    /// The lowest weight in the pool, 5, with twice Civil Unrest's values on the same three tags.
    /// </summary>
    public static StationFeature CreateCivilWar()
    {
        var feature = new StationFeature
        {
            identifier = CIVIL_WAR,
            displayName = "Civil War",
            odd = 5,
            spawnBuilding = false,
        };

        InitCrisisFeature(feature);

        feature.discountedItemTagList = new List<string>()
        {
            "FOOD",
            "LIQUID_CONTAINER_TAG",
            "ITEM_MEDICAL_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            66,
            66,
            66
        };
        feature.incompatibleFeature = new List<string>()
        {
            CIVIL_WAR,
            CIVIL_UNREST
        };

        return feature;
    }

    /// <summary>
    /// The shortage and the surplus of one good exclude each other, as do the food and medical
    /// pairs below.
    /// </summary>
    public static StationFeature CreateFuelShortage()
    {
        var feature = new StationFeature
        {
            identifier = FUEL_SHORTAGE,
            displayName = "Fuel Shortage",
            odd = 50,
            spawnBuilding = false,
        };

        InitCrisisFeature(feature);

        feature.discountedItemTagList = new List<string>()
        {
            "EXOTIC_FUEL_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            33
        };
        feature.incompatibleFeature = new List<string>()
        {
            FUEL_SHORTAGE,
            FUEL_SURPLUS
        };

        return feature;
    }

    /// <summary>
    /// Mirrors Fuel Shortage with a negative value and no crisis tag.
    /// </summary>
    public static StationFeature CreateFuelSurplus()
    {
        var feature = new StationFeature
        {
            identifier = FUEL_SURPLUS,
            displayName = "Fuel Surplus",
            odd = 50,
            spawnBuilding = false,
            discountedItemTagList = new List<string>()
            {
                "EXOTIC_FUEL_TAG",
            },
            discountedItemDiscountList = new List<int>()
            {
                -33
            },
            incompatibleFeature = new List<string>()
            {
                FUEL_SURPLUS,
                FUEL_SHORTAGE
            }
        };

        return feature;
    }

    /// <summary>
    /// Crisis feature covering two tags, each paired with 33.
    /// </summary>
    public static StationFeature CreateFoodShortage()
    {
        var feature = new StationFeature
        {
            identifier = FOOD_SHORTAGE,
            displayName = "Food Shortage",
            odd = 50,
            spawnBuilding = false,
        };

        InitCrisisFeature(feature);

        feature.discountedItemTagList = new List<string>()
        {
            "FOOD",
            "LIQUID_CONTAINER_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            33,
            33
        };
        feature.incompatibleFeature = new List<string>()
        {
            FOOD_SHORTAGE,
            FOOD_SURPLUS
        };

        return feature;
    }

    public static StationFeature CreateFoodSurplus()
    {
        var feature = new StationFeature
        {
            identifier = FOOD_SURPLUS,
            displayName = "Food Surplus",
            odd = 50,
            spawnBuilding = false,
            discountedItemTagList = new List<string>()
            {
                "FOOD",
                "LIQUID_CONTAINER_TAG",
            },
            discountedItemDiscountList = new List<int>()
            {
                -33,
                -33
            },
            incompatibleFeature = new List<string>()
            {
                FOOD_SURPLUS,
                FOOD_SHORTAGE
            }
        };

        return feature;
    }

    /// <summary>
    /// Same shape as Fuel Shortage, but for medical items.
    /// </summary>
    public static StationFeature CreateMedShortage()
    {
        var feature = new StationFeature
        {
            identifier = MED_SHORTAGE,
            displayName = "Med Shortage",
            odd = 50,
            spawnBuilding = false,
        };

        InitCrisisFeature(feature);


        feature.discountedItemTagList = new List<string>()
        {
            "ITEM_MEDICAL_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            33
        };
        feature.incompatibleFeature = new List<string>()
        {
            MED_SHORTAGE,
            MED_SURPLUS
        };

        return feature;
    }

    public static StationFeature CreateMedSurplus()
    {
        var feature = new StationFeature
        {
            identifier = MED_SURPLUS,
            displayName = "Med Surplus",
            odd = 50,
            spawnBuilding = false,
            discountedItemTagList = new List<string>()
            {
                "ITEM_MEDICAL_TAG",
            },
            discountedItemDiscountList = new List<int>()
            {
                -33
            },
            incompatibleFeature = new List<string>()
            {
                MED_SURPLUS,
                MED_SHORTAGE
            }
        };

        return feature;
    }

    /// <summary>
    /// Never in the pool; it comes only from PickSpecialFeature. Its wildcard incompatibility
    /// limits the second feature to building features, and GetArrivalEvent gives it priority.
    /// </summary>
    public static StationFeature CreateBlockade()
    {
        var feature = new StationFeature
        {
            identifier = BLOCKADE,
            displayName = "Blockade",
            odd = 5,
            spawnBuilding = false,
        };

        InitCrisisFeature(feature);

        feature.discountedItemTagList = new List<string>()
        {
            "FOOD",
            "LIQUID_CONTAINER_TAG",
            "ITEM_MEDICAL_TAG",
        };
        feature.discountedItemDiscountList = new List<int>()
        {
            200,
            200,
            200
        };
        feature.incompatibleFeature = new List<string>()
        {
            NON_BUILDING_WILDCARD
        };

        return feature;
    }
    
    /// <summary>
    /// Empty lists and no incompatibilities, so the second feature can be any pool entry, and it
    /// adds no entries to merchant lists.
    /// </summary>
    public static StationFeature CreateFreePort()
    {
        var feature = new StationFeature
        {
            identifier = FREE_PORT,
            displayName = "Free Port",
            odd = 5,
            spawnBuilding = false,
            discountedItemTagList = new List<string>(),
            discountedItemDiscountList = new List<int>(),
            incompatibleFeature = new List<string>()
        };

        return feature;
    }
}
