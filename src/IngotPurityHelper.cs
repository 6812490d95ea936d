/*
 * Models hidden metal purity on ingot items as one of six grades, each with a value modifier, an
 * ordinal level from 5 to 10 and an item condition. The grade is stored in two string tags, real
 * and fake, and mirrored into an item feature that carries the value modifier and display text.
 * InitIngotItem adds that feature and must run before SetPurity, which looks it up. Flashlight
 * checks reveal only the two low grades and otherwise add an inconclusive note, while the analyser
 * reveals any grade. Furnace output takes its grade from the share of common ore among the inputs
 * plus a flux level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class IngotPurityHelper
{
    public const string INGOT_PURITY_TAG = "INGOT_PURITY_TAG";
    public const string INGOT_PURITY_FAKE_TAG = "INGOT_PURITY_FAKE_TAG";
    public const string INGOT_PURITY_INCONCLUSIVE = "INGOT_PURITY_INCONCLUSIVE";
    public const string INGOT_PURITY_PERFECT = "INGOT_PURITY_PERFECT";
    public const string INGOT_PURITY_VERY_HIGH = "INGOT_PURITY_VERY_HIGH";
    public const string INGOT_PURITY_HIGH = "INGOT_PURITY_HIGH";
    public const string INGOT_PURITY_FAIR = "INGOT_PURITY_FAIR";
    public const string INGOT_PURITY_LOW = "INGOT_PURITY_LOW";
    public const string INGOT_PURITY_VERY_LOW = "INGOT_PURITY_VERY_LOW";
    /// <summary>
    /// Keyed by the grade constant; PurityLevel runs from 5 (very low) to 10 (perfect) without
    /// gaps, which GetPurityConst relies on when stepping between grades.
    /// </summary>
    public static Dictionary<string, IngotPurity> ingotPurities = new Dictionary<string, IngotPurity>()
    {
        {INGOT_PURITY_PERFECT,new IngotPurity(INGOT_PURITY_PERFECT,"Perfect Purity",200, 10,ItemConditionList.CreatePerfectQualityIngot())},
        {INGOT_PURITY_VERY_HIGH,new IngotPurity(INGOT_PURITY_VERY_HIGH,"Very High Purity",50 , 9,ItemConditionList.CreateVeryHighQualityIngot())},
        {INGOT_PURITY_HIGH,new IngotPurity(INGOT_PURITY_HIGH,"High Purity",25 , 8,ItemConditionList.CreateHighQualityIngot())},
        {INGOT_PURITY_FAIR,new IngotPurity(INGOT_PURITY_FAIR,"Fair Purity", 0 , 7,ItemConditionList.CreateFairQualityIngot())},
        {INGOT_PURITY_LOW,new IngotPurity(INGOT_PURITY_LOW,"Low Purity", -15 , 6,ItemConditionList.CreateLowQualityIngot())},
        {INGOT_PURITY_VERY_LOW,new IngotPurity(INGOT_PURITY_VERY_LOW,"Very Low Purity", -25, 5,ItemConditionList.CreateVeryLowQualityIngot())},
    };

    /// <summary>
    /// One grade entry: its tag constant, display label, value modifier, ordinal level and the item
    /// condition applied to the purity feature.
    /// </summary>
    public class IngotPurity
    {
        public IngotPurity(string purityTag, string purityDisplay, int valueMod, int level, ItemCondition itemCondition)
        {
            this.PurityTag = purityTag;
            this.PurityDisplay = purityDisplay;
            this.ValueMod = valueMod;
            this.PurityLevel = level;
            this.itemCondition = itemCondition;
        }
        public string PurityTag { get; private set; }
        public string PurityDisplay { get; private set; }
        public int ValueMod = 0;
        public int PurityLevel = 0;
        public ItemCondition itemCondition;

        public override string ToString()
        {
            return $"{this.PurityDisplay} ({this.PurityTag})";
        }
    }
    public static void InitIngotItem(GameItem gameItem)
    {
        gameItem.EnableTag(INGOT_PURITY_TAG);
        // The purity feature is added only when absent, so a second call does not duplicate it;
        // the grade is then reset to fair.
        if (!gameItem.IsAlreadyContainFeatureWithId(INGOT_PURITY_TAG)) gameItem.AddItemFeature(FeaturePurity());
        SetPurity(gameItem, INGOT_PURITY_FAIR);
    }

    public static void SetPurity(GameItem gameItem, string realPurity)
    {
        // Real and fake tags receive the same grade, so after this call GetFakePurity and
        // GetPurity return the same value.
        gameItem.ModifyTag(INGOT_PURITY_TAG, state => state.Enable().SetString(realPurity));
        gameItem.ModifyTag(INGOT_PURITY_FAKE_TAG, state => state.Enable().SetString(realPurity));
        ItemFeature itemFeature = gameItem.FindItemFeatureByID(IngotPurityHelper.INGOT_PURITY_TAG);
        itemFeature.isFeatureMatch = true;
        // realPurity must be a key of ingotPurities or the dictionary lookup throws
        // KeyNotFoundException, and the feature found above must already exist.
        itemFeature.SetPreExposedValueMod(ingotPurities[realPurity].ValueMod, true);
        itemFeature.SetValueModifier(ingotPurities[realPurity].ValueMod);
        itemFeature.useCondition = true;
        itemFeature.fakeCondition = ingotPurities[realPurity].itemCondition;
        itemFeature.realCondition = ingotPurities[realPurity].itemCondition;
        itemFeature.SetPublicDisplay("Metal Purity: " + ingotPurities[realPurity].PurityDisplay);
        itemFeature.SetActualDisplay("Metal Purity: " + ingotPurities[realPurity].PurityDisplay);
    }

    public static void FurnaceSmelt()
    {
    }

    public static string GetPurity(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(INGOT_PURITY_TAG).GetString();
    }

    public static string GetFakePurity(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(INGOT_PURITY_FAKE_TAG).GetString();
    }

    public static void HandleIngotCheckFlashlight(GameItem gameItem)
    {
        if (!gameItem.IsTag(INGOT_PURITY_TAG)) return;
        // Low and very low grades are revealed outright; any other grade gets the inconclusive
        // "Fair or Better" feature, added only once because of the null check.
        if (IsDiscovableByFlashlight(gameItem))
        {
            gameItem.FindItemFeatureByID(INGOT_PURITY_TAG).DiscoverFeature();
        }
        else if (gameItem.FindItemFeatureByID(INGOT_PURITY_INCONCLUSIVE) == null)
        {
            ItemFeature itemFeature = CreateFeaturePurityInconlusive();
            gameItem.AddItemFeature(itemFeature);
            itemFeature.DiscoverFeature();
        }
    }

    public static bool IsDiscovableByFlashlight(GameItem gameItem)
    {
        if (GetPurity(gameItem).Equals(INGOT_PURITY_VERY_LOW) || GetPurity(gameItem).Equals(INGOT_PURITY_LOW)) return true;
        return false;
    }

    public static bool IsDiscovableByDector(GameItem gameItem)
    {
        return true;
    }

    /// <summary>
    /// Created already discovered and hidden from the public display; its text only narrows the
    /// grade to fair or above.
    /// </summary>
    public static ItemFeature CreateFeaturePurityInconlusive()
    {
        ItemFeature itemFeature = new ItemFeature(ItemFeature.FeatureType.Special)
        {
            identifier = INGOT_PURITY_INCONCLUSIVE,
            category = INGOT_PURITY_INCONCLUSIVE
        };
        itemFeature.SetPublicHidden(true);
        itemFeature.SetFeatureDiscovered(true);
        itemFeature.SetPublicDisplay("Metal Purity: Fair or Better");
        itemFeature.SetActualDisplay("Metal Purity: Fair or Better");
        return itemFeature;
    }

    public static void HandleIngotCheckAnalyser(GameItem gameItem)
    {
        if (!gameItem.IsTag(INGOT_PURITY_TAG)) return;
        // Reveals the grade whatever it is and drops the inconclusive note a flashlight check may
        // have added.
        gameItem.FindItemFeatureByID(INGOT_PURITY_TAG).DiscoverFeature();
        gameItem.RemoveItemFeatureByID(INGOT_PURITY_INCONCLUSIVE);
    }

    /// <summary>
    /// Starts at fair purity with no pre-exposed value change; SetPurity later overwrites these
    /// fields with the chosen grade.
    /// </summary>
    public static ItemFeature FeaturePurity()
    {
        ItemFeature itemFeature = new ItemFeature(IngotPurityHelper.INGOT_PURITY_TAG)
        {
            identifier = IngotPurityHelper.INGOT_PURITY_TAG,
            category = "CATEGORY_INGOT_PURITY"
        };
        itemFeature.SetPublicDisplay("Metal Purity: " + ingotPurities[INGOT_PURITY_FAIR].PurityDisplay);
        itemFeature.SetActualDisplay("Metal Purity: " + ingotPurities[INGOT_PURITY_FAIR].PurityDisplay);
        itemFeature.isFeatureMatch = true;
        itemFeature.SetPreExposedValueMod(0, true);
        itemFeature.useCondition = true;
        itemFeature.fakeCondition = ingotPurities[INGOT_PURITY_FAIR].itemCondition;
        itemFeature.realCondition = ingotPurities[INGOT_PURITY_FAIR].itemCondition;
        return itemFeature;
    }

    public static void SetPurityFromInput(GameItem gameItem, List<GameItem> consumedInputs, int fluxLevel = 0)
    {
        // A null or empty input list leaves the grade untouched and keeps the division below from
        // dividing by zero.
        if (consumedInputs == null || consumedInputs.Count == 0)
        {
            return;
        }
        // Integer share of common_ore scaled to 0 to 2: 3 ore of 6 inputs gives 2*3/6 = 1, 6 of 6
        // gives 2, and 2 of 6 gives 0. That value plus fluxLevel steps up from LOW (level 6), so 1
        // gives FAIR and 2 gives HIGH; all ore with flux 3 reaches level 11 and clamps to PERFECT.
        int goodOreCount = consumedInputs.Count(item => item.identifier == "common_ore");
        int averagePurity = 2 * goodOreCount / consumedInputs.Count;
        SetPurity(gameItem, GetPurityConst(INGOT_PURITY_LOW, averagePurity + fluxLevel));
    }

    public static void SpawnFurnaceIngotTestingKit()
    {
        // Fills the entry inventory with the ingot book, a furnace loaded with an energy credit,
        // three scrap metal, three common ore, two ingots (one preset to low purity) and three
        // flux agents.
        GameGridInventory gameInventory1 = EmporiumEntry.Instance.invElement;

        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("ingot_book"));

        GameItem machine = PreBuiltItemHelper.CreateFurnace();
        GraphUtils.TryAcceptAll(machine, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(gameInventory1, machine);

        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("scrap_metal"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("common_ore"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("common_ore"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("common_ore"));

        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("metal_ingot"));
        GraphUtils.TryAcceptAll(gameInventory1, PreBuiltItemHelper.RealIngotPurity(INGOT_PURITY_LOW));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("flux_agent"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("flux_agent"));
        GraphUtils.TryAcceptAll(gameInventory1, DirectoryMaster.Item("flux_agent"));
    }

    public static void CreateIngotTooltip(RichTextBuilder builder, GameItem item)
    {
        // The grade line appears only once the purity feature is discovered, and its label comes
        // from the real grade tag.
        if (item.IsTag(INGOT_PURITY_TAG) && item.FindItemFeatureByID(INGOT_PURITY_TAG).IsFeatureDiscovered())
        {
            builder.AddLine("[Tested] Ingot Purity:" + ingotPurities[GetPurity(item)].PurityDisplay, true, RenderHandler.ColorPalette.LightCyan);
        }
    }

    /// <summary>
    /// Moves level steps from a starting grade: LOW (6) with level 1 finds FAIR (7). When no grade
    /// has the target level, a positive step clamps to the highest grade and a negative one to the
    /// lowest, so VERY_LOW with -3 stays VERY_LOW. A starting key missing from the table is
    /// returned unchanged.
    /// </summary>
    public static string GetPurityConst(string purityConst, int level)
    {
        if (ingotPurities.TryGetValue(purityConst, out IngotPurity currentPurity))
        {
            int targetLevel = currentPurity.PurityLevel + level;
            foreach (var kvp in ingotPurities)
            {
                if (kvp.Value.PurityLevel == targetLevel)
                {
                    return kvp.Key; // Return the corresponding const (e.g. INGOT_PURITY_FAIR)
                }
            }
            if (level > 0)
            {
                return ingotPurities.OrderByDescending(p => p.Value.PurityLevel).First().Key;
            }
            if (level < 0)
            {
                return ingotPurities.OrderBy(p => p.Value.PurityLevel).First().Key;
            }
        }
        return purityConst;
    }

}
