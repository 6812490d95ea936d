/*
 * Builds the item conditions with static Create methods and groups them into static lists, mostly
 * one per category, with conditionLookup mapping category keys to those lists. Each Create method
 * returns a new ItemCondition with a category string, a localized display text, a modValue and an
 * identifier. Some also set hiddenAsPublic, customValue, or the transformative fields and an
 * action id. C# runs the static field initializers in textual order when the class is first used,
 * so the lists exist before conditionLookup reads them, and every listed display text is fetched
 * from LocHelper at that moment. Readers of the lists and the dictionary all get the same shared
 * instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemConditionList
{
    /// <summary>
    /// Used as -75 by rust water, module stuck, shabby, replica and junk grade as modValue, and by
    /// the counterfeit injector as modValueDisplay and compareValue.
    /// </summary>
    public const int SHABBY_VALUE_MOD = -75;
    /// <summary>
    /// Used as -50 by spoiled food and second hand as modValue, and by the counterfeit cigarette
    /// and expired injector as modValueDisplay and compareValue.
    /// </summary>
    public const int SECOND_HAND_VALUE_MOD = -50;
    /// <summary>
    /// Open box sits at modValue 0 and factory sealed at 10; unlike the graded lists further down,
    /// this list rises rather than falls.
    /// </summary>
    public static List<ItemCondition> conditionOpenBox = new List<ItemCondition>()
    {
        CreateOpenBox(),
        CreateFactorySealed()
    };
    /// <summary>
    /// Rust free is the hidden default at 0, and rusted subtracts 40.
    /// </summary>
    public static List<ItemCondition> conditionRusted = new List<ItemCondition>()
    {
        CreateRustFree(),
        CreateRusted()
    };
    /// <summary>
    /// Dented (-5) is listed before the hidden non-dented default (0).
    /// </summary>
    public static List<ItemCondition> conditionDented = new List<ItemCondition>()
    {
        CreateDented(),
        CreateNonDented()
    };
    /// <summary>
    /// Expired sits at -10 and non-expired at 0; neither is hidden.
    /// </summary>
    public static List<ItemCondition> conditionExpired = new List<ItemCondition>()
    {
        CreateExpired(),
        CreateNonExpired()
    };
    /// <summary>
    /// Six grades ordered from best to worst, with modValue 200, 50, 25, 0, -15 and -25.
    /// </summary>
    public static List<ItemCondition> conditionIngotPurity = new List<ItemCondition>()
    {
        CreatePerfectQualityIngot(),
        CreateVeryHighQualityIngot(),
        CreateHighQualityIngot(),
        CreateFairQualityIngot(),
        CreateLowQualityIngot(),
        CreateVeryLowQualityIngot()
    };
    /// <summary>
    /// Six grades from pure to gutterflow. In the same order, modValue falls 100, 50, 0, -33, -75,
    /// -90 and customValue falls 9990, 9900, 9800, 9600, 9000, 3500.
    /// </summary>
    public static List<ItemCondition> conditionWaterPurity = new List<ItemCondition>()
    {
        CreatePureWater(),
        CreateHighQualityWater(),
        CreateBaseWater(),
        CreateGhostWater(),
        CreateRustWater(),
        CreateGutterflow()
    };

    /// <summary>
    /// Four freshness grades at 15, 0, -15 and -50, all created with the category string
    /// CATEGORY_FRESHNESS.
    /// </summary>
    public static List<ItemCondition> conditionFoodFreshness = new List<ItemCondition>()
    {
        CreateFoodVeryFresh(),
        CreateFoodFresh(),
        CreateFoodStale(),
        CreateFoodSpoiled()
    };

    /// <summary>
    /// Both entries are transformative with modValue 0. The shown -50 and 0 come from
    /// modValueDisplay, and the price change comes from the action each one names.
    /// </summary>
    public static List<ItemCondition> conditionGenuineCigarette = new List<ItemCondition>()
    {
        CreateCounterfeitCigarette(),
        CreateGenuineCigarette()
    };

    /// <summary>
    /// The counterfeit stamp carries compareValue -90 and an action that blocks slot activation.
    /// The genuine stamp names no action, so ExecuteOnActivateAction does nothing for it.
    /// </summary>
    public static List<ItemCondition> conditionGenuineStamp = new List<ItemCondition>()
    {
        CreateCounterfeitStamp(),
        CreateGenuineStamp()
    };

    /// <summary>
    /// Four transformative injector grades, listed counterfeit, expired, unusable, genuine, with
    /// compareValue -75, -50, -90 and 0 in that order.
    /// </summary>
    public static List<ItemCondition> conditionGenuineInjector = new List<ItemCondition>()
    {
        CreateCounterfeitInjector(),
        CreateExpiredInjector(),
        CreateUnusableInjector(),
        CreateGenuineInjector()
    };
    /// <summary>
    /// Normal sits at 0 and stuck at -75; both are created with the category string
    /// CATEGORY_FRESHNESS.
    /// </summary>
    public static List<ItemCondition> conditionModuleStuck = new List<ItemCondition>()
    {
        CreateModuleNormal(),
        CreateModuleStuck()
    };
    /// <summary>
    /// Free carries modValue -999, far below -100, the lowest modValue of any other condition in
    /// this class; normal is 0.
    /// </summary>
    public static List<ItemCondition> conditionFree = new List<ItemCondition>()
    {
        CreateFreeFree(),
        CreateFreeNormal()
    };
    /// <summary>
    /// Five grades from new to poor, symmetric around good: 25, 12, 0, -12, -25.
    /// </summary>
    public static List<ItemCondition> conditionEquipmentCondition = new List<ItemCondition>()
    {
        CreateEquipementConditionNew(),
        CreateEquipementConditionExcellent(),
        CreateEquipementConditionGood(),
        CreateEquipementConditionFair(),
        CreateEquipementConditionPoor()
    };

    /// <summary>
    /// Replica sits at -75, with the hidden non-replica default at 0.
    /// </summary>
    public static List<ItemCondition> conditionReplica = new List<ItemCondition>()
    {
        CreateReplica(),
        CreateNonReplica()
    };

    /// <summary>
    /// Seven grades from lab pure to starch grade, with modValue 135, 85, 40, 0, -45, -75 and -95.
    /// </summary>
    public static List<ItemCondition> conditionChemicalPurity = new List<ItemCondition>()
    {
        CreateLabPure(),
        CreatePharmaGrade(),
        CreateNearPharma(),
        CreateStreetStandard(),
        CreateCutProduct(),
        CreateJunkGrade(),
        CreateStarchGrade()
    };

    /// <summary>
    /// Six grades from master vintage to undrinkable, with modValue 75, 50, 25, 0, -15 and -100.
    /// </summary>
    public static List<ItemCondition> conditionWineQuality = new List<ItemCondition>()
    {
        CreateMasterVintage(),
        CreateReserve(),
        CreateProductionWine(),
        CreateHomebrew(),
        CreateBucketBrew(),
        CreateUndrinkable()
    };

    /// <summary>
    /// Maps each of its 14 category keys to a shared list. For every key here,
    /// conditionLookup[c.category] returns the list that contains c, since the keys repeat the
    /// strings the Create methods assign. A missing key makes the indexer throw
    /// KeyNotFoundException, while TryGetValue returns false. This initializer reads the list
    /// fields, so it must stay below them; declared above them, every value would be null.
    /// </summary>
    public static Dictionary<string, List<ItemCondition>> conditionLookup = new Dictionary<string, List<ItemCondition>>()
    {
        { "CATEGORY_OPEN_BOX", conditionOpenBox },
        { "CATEGORY_RUSTED", conditionRusted },
        { "CATEGORY_DENTED", conditionDented },
        { "CATEGORY_EXPIRED", conditionExpired },
        { "CATEGORY_INGOT_PURITY", conditionIngotPurity },
        { "CATEGORY_WATER_PURITY", conditionWaterPurity },
        { "CATEGORY_GENUINE_CIGARETTE", conditionGenuineCigarette},
        { "CATEGORY_GENUINE_STAMP", conditionGenuineStamp},
        { "CATEGORY_GENUINE_INJECTOR", conditionGenuineInjector},
        { "CATEGORY_FREE", conditionFree},
        { "CATEGORY_EQUIPMENT_CONDITION", conditionEquipmentCondition},
        { "CATEGORY_REPLICA", conditionReplica},
        { "CATEGORY_CHEMICAL_PURITY", conditionChemicalPurity},
        { "CATEGORY_WINE_QUALITY", conditionWineQuality}
    };

    /// <summary>
    /// Each Create method builds a fresh instance, so a direct call gives an object not shared with
    /// the static lists, and the display text is looked up from LocHelper on each call.
    /// </summary>
    public static ItemCondition CreateFreeFree()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FREE";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_free");
        // -999 is the lowest modValue in this class; GetModValueFormated shows it as "-999".
        itemCondition.modValue = -999;
        itemCondition.identifier = "freeFree";
        return itemCondition;
    }
    /// <summary>
    /// Same category as CreateFreeFree, with modValue 0, so its label reads "0".
    /// </summary>
    public static ItemCondition CreateFreeNormal()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FREE";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_normal");
        itemCondition.modValue = 0;
        itemCondition.identifier = "freeNormal";
        return itemCondition;
    }
    /// <summary>
    /// Not transformative and with modValueDisplay left at 0, so the label comes from modValue and
    /// reads "-10".
    /// </summary>
    public static ItemCondition CreateExpired()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EXPIRED";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_expired");
        itemCondition.modValue = -10;
        itemCondition.identifier = "expired";
        return itemCondition;
    }
    /// <summary>
    /// The neutral member of the expired pair; unlike the hidden defaults below, it keeps
    /// hiddenAsPublic false.
    /// </summary>
    public static ItemCondition CreateNonExpired()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EXPIRED";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_non_expired");
        itemCondition.modValue = 0;
        itemCondition.identifier = "non_expired";
        return itemCondition;
    }
    /// <summary>
    /// Dented shows "-5"; its counterpart CreateNonDented shares the category but is hidden.
    /// </summary>
    public static ItemCondition CreateDented()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_DENTED";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_dented");
        itemCondition.modValue = -5;
        itemCondition.identifier = "dented";
        return itemCondition;
    }
    public static ItemCondition CreateNonDented()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_DENTED";
        // Non-dented uses the shared hidden display key and sets hiddenAsPublic; CreateRustFree
        // uses the same pair.
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_hidden");
        itemCondition.modValue = 0;
        itemCondition.identifier = "non_dented";
        itemCondition.hiddenAsPublic = true;
        return itemCondition;
    }
    /// <summary>
    /// Open box is the neutral member at 0, and factory sealed is the one that adds value.
    /// </summary>
    public static ItemCondition CreateOpenBox()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_OPEN_BOX";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_open_box");
        itemCondition.modValue = 0;
        itemCondition.identifier = "open_box";
        return itemCondition;
    }
    public static ItemCondition CreateFactorySealed()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_OPEN_BOX";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_factory_sealed");
        // 10 formats as "+10".
        itemCondition.modValue = 10;
        itemCondition.identifier = "factory_sealed";
        return itemCondition;
    }

    /// <summary>
    /// Rust free is the second condition built with the hidden display key and hiddenAsPublic true.
    /// </summary>
    public static ItemCondition CreateRustFree()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_RUSTED";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_hidden");
        itemCondition.modValue = 0;
        itemCondition.identifier = "rust_free";
        itemCondition.hiddenAsPublic = true;
        return itemCondition;
    }
    public static ItemCondition CreateRusted()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_RUSTED";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_rusted");
        // -40 formats as "-40".
        itemCondition.modValue = -40;
        itemCondition.identifier = "rusted";
        return itemCondition;
    }
    /// <summary>
    /// Ingot identifiers are upper-case strings prefixed INGOT_PURITY_, unlike the lower-case ids
    /// of most other categories.
    /// </summary>
    public static ItemCondition CreatePerfectQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_perfect_purity");
        // 200 is the largest modValue in this class, shown as "+200".
        itemCondition.modValue = 200;
        itemCondition.identifier = "INGOT_PURITY_PERFECT";
        return itemCondition;
    }
    public static ItemCondition CreateVeryHighQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_very_high_purity");
        itemCondition.modValue = 50;
        itemCondition.identifier = "INGOT_PURITY_VERY_HIGH";
        return itemCondition;
    }
    public static ItemCondition CreateHighQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_high_purity");
        itemCondition.modValue = 25;
        itemCondition.identifier = "INGOT_PURITY_HIGH";
        return itemCondition;
    }
    public static ItemCondition CreateFairQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_fair_purity");
        // Fair is the neutral grade of the ingot scale, so its label reads "0".
        itemCondition.modValue = 0;
        itemCondition.identifier = "INGOT_PURITY_FAIR";
        return itemCondition;
    }
    public static ItemCondition CreateLowQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_low_purity");
        itemCondition.modValue = -15;
        itemCondition.identifier = "INGOT_PURITY_LOW";
        return itemCondition;
    }
    public static ItemCondition CreateVeryLowQualityIngot()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_INGOT_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_very_low_purity");
        // The bottom ingot grade, at -25, is milder than the bottom grade of most other scales
        // here.
        itemCondition.modValue = -25;
        itemCondition.identifier = "INGOT_PURITY_VERY_LOW";
        return itemCondition;
    }

    /// <summary>
    /// Water conditions take their identifiers from WaterFeatureHelper constants instead of string
    /// literals, and are the only conditions here that set customValue.
    /// </summary>
    public static ItemCondition CreatePureWater()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_pure_water");
        itemCondition.modValue = 100;
        itemCondition.identifier = WaterFeatureHelper.PURE_WATER_DISPLAY;
        // 9990 is the highest customValue; each lower water grade sets a smaller one.
        itemCondition.customValue = 9990;
        return itemCondition;
    }

    public static ItemCondition CreateHighQualityWater()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_high_quality_water");
        itemCondition.modValue = 50;
        itemCondition.identifier = WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY;
        itemCondition.customValue = 9900;
        return itemCondition;
    }

    /// <summary>
    /// Base water is the 0 point of the water scale, yet it still sets customValue 9800.
    /// </summary>
    public static ItemCondition CreateBaseWater()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_basewater");
        itemCondition.modValue = 0;
        itemCondition.identifier = WaterFeatureHelper.BASE_WATER_DISPLAY;
        itemCondition.customValue = 9800;
        return itemCondition;
    }

    public static ItemCondition CreateGhostWater()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_ghostwater");
        // -33 formats as "-33".
        itemCondition.modValue = -33;
        itemCondition.identifier = WaterFeatureHelper.GHOSTWATER_DISPLAY;
        itemCondition.customValue = 9600;
        return itemCondition;
    }

    public static ItemCondition CreateRustWater()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_rustwater");
        // Rust water reuses SHABBY_VALUE_MOD, so its modValue is -75 and follows any change to
        // that constant.
        itemCondition.modValue = SHABBY_VALUE_MOD;
        itemCondition.identifier = WaterFeatureHelper.RUST_WATER_DISPLAY;
        itemCondition.customValue = 9000;
        return itemCondition;
    }

    public static ItemCondition CreateGutterflow()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WATER_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_gutterflow");
        itemCondition.modValue = -90;
        itemCondition.identifier = WaterFeatureHelper.GUTTERFLOW_WATER_DISPLAY;
        // 3500 is far below the other water customValues, which all stay at 9000 or above.
        itemCondition.customValue = 3500;
        return itemCondition;
    }

    /// <summary>
    /// Freshness conditions use the category string CATEGORY_FRESHNESS; very fresh adds 15, shown
    /// as "+15".
    /// </summary>
    public static ItemCondition CreateFoodVeryFresh()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_very_fresh");
        itemCondition.modValue = 15;
        itemCondition.identifier = "very_fresh";
        return itemCondition;
    }
    public static ItemCondition CreateFoodFresh()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_fresh");
        itemCondition.modValue = 0;
        itemCondition.identifier = "fresh";
        return itemCondition;
    }
    public static ItemCondition CreateFoodStale()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_stale");
        // Stale mirrors very fresh at -15.
        itemCondition.modValue = -15;
        itemCondition.identifier = "stale";
        return itemCondition;
    }
    public static ItemCondition CreateFoodSpoiled()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_spoiled");
        // Spoiled reuses SECOND_HAND_VALUE_MOD, so it sits at -50.
        itemCondition.modValue = SECOND_HAND_VALUE_MOD;
        itemCondition.identifier = "spoiled";
        return itemCondition;
    }
    /// <summary>
    /// Transformative, so modValue stays 0 and the -50 lives in modValueDisplay and compareValue.
    /// GetModValueFormated shows "-50", while CounterfeitCigaretteAction sets the item's unitValue
    /// to 50, against 100 set by the genuine action.
    /// </summary>
    public static ItemCondition CreateCounterfeitCigarette()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_CIGARETTE";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_counterfeit");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = SECOND_HAND_VALUE_MOD;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "counterfeitCigarette";
        itemCondition.compareValue = SECOND_HAND_VALUE_MOD;
        // Must match a key of ItemConditionActionDict exactly, or ExecuteOnActivateAction throws.
        itemCondition.onActivateActionId = "counterfeitCigarette";
        return itemCondition;
    }
    /// <summary>
    /// Every number is 0, so the label is "0"; its action restores the base name, unitValue 100 and
    /// the LUXURY_ITEM type.
    /// </summary>
    public static ItemCondition CreateGenuineCigarette()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_CIGARETTE";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_genuine");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = 0;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "genuineCigarette";
        itemCondition.compareValue = 0;
        itemCondition.onActivateActionId = "genuineCigarette";
        return itemCondition;
    }
    /// <summary>
    /// The label is "0" because modValueDisplay is 0, yet compareValue is -90. Its action renames
    /// the item, sets unitValue 8 and makes both slot activation callbacks return false.
    /// </summary>
    public static ItemCondition CreateCounterfeitStamp()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_STAMP";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_counterfeit");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = 0;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "counterfeitStamp";
        itemCondition.compareValue = -90;
        itemCondition.onActivateActionId = "counterfeitStamp";
        return itemCondition;
    }
    public static ItemCondition CreateGenuineStamp()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_STAMP";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_genuine");
        itemCondition.modValue = 0;
        // 100 formats as "+100". With onActivateActionId left null, HasOnActivateAction returns
        // false for this condition.
        itemCondition.modValueDisplay = 100;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "genuineStamp";
        itemCondition.compareValue = 0;
        return itemCondition;
    }
    /// <summary>
    /// Shows "-75" from SHABBY_VALUE_MOD; its action appends the counterfeit suffix and sets
    /// unitValue 40.
    /// </summary>
    public static ItemCondition CreateCounterfeitInjector()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_INJECTOR";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_counterfeit");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = SHABBY_VALUE_MOD;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "counterfeitInjector";
        itemCondition.compareValue = SHABBY_VALUE_MOD;
        itemCondition.onActivateActionId = "counterfeitInjector";
        return itemCondition;
    }
    /// <summary>
    /// Shows "-90"; its action appends the unusable suffix and sets unitValue 8.
    /// </summary>
    public static ItemCondition CreateUnusableInjector()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_INJECTOR";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_unusable");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = -90;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "unusableInjector";
        itemCondition.compareValue = -90;
        itemCondition.onActivateActionId = "unusableInjector";
        return itemCondition;
    }

    /// <summary>
    /// Shows "-50"; its action sets unitValue 80, half the 160 set by GenuineInjectorAction.
    /// </summary>
    public static ItemCondition CreateExpiredInjector()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_INJECTOR";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_expired");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = SECOND_HAND_VALUE_MOD;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "expiredInjector";
        itemCondition.compareValue = SECOND_HAND_VALUE_MOD;
        itemCondition.onActivateActionId = "expiredInjector";
        return itemCondition;
    }
    /// <summary>
    /// The label is "0"; its action resets the base name and sets unitValue 160.
    /// </summary>
    public static ItemCondition CreateGenuineInjector()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_GENUINE_INJECTOR";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_genuine");
        itemCondition.modValue = 0;
        itemCondition.modValueDisplay = 0;
        itemCondition.isTransformative = true;
        itemCondition.identifier = "genuineInjector";
        itemCondition.compareValue = 0;
        itemCondition.onActivateActionId = "genuineInjector";
        return itemCondition;
    }

    /// <summary>
    /// Uses the same mech_condition_normal display key as CreateFreeNormal, together with the
    /// category string CATEGORY_FRESHNESS.
    /// </summary>
    public static ItemCondition CreateModuleNormal()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_normal");
        itemCondition.modValue = 0;
        itemCondition.identifier = "module_normale";
        return itemCondition;
    }

    /// <summary>
    /// Shabby and second hand each get their own category string and carry the two shared
    /// constants, -75 and -50.
    /// </summary>
    public static ItemCondition CreateShabby()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_SHABBY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_shabby");
        itemCondition.modValue = SHABBY_VALUE_MOD;
        itemCondition.identifier = "shabby";
        return itemCondition;
    }

    public static ItemCondition CreateSecondHand()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_SECOND_HAND";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_second_hand");
        itemCondition.modValue = SECOND_HAND_VALUE_MOD;
        itemCondition.identifier = "second_hand";
        return itemCondition;
    }

    /// <summary>
    /// The stuck module takes SHABBY_VALUE_MOD, shown as "-75".
    /// </summary>
    public static ItemCondition CreateModuleStuck()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_FRESHNESS";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_stuck");
        itemCondition.modValue = SHABBY_VALUE_MOD;
        itemCondition.identifier = "module_stuck";
        return itemCondition;
    }

    /// <summary>
    /// New adds 25, shown as "+25", the top of the equipment scale.
    /// </summary>
    public static ItemCondition CreateEquipementConditionNew()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EQUIPMENT_CONDITION";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_equip_new");
        itemCondition.modValue = 25;
        itemCondition.identifier = "equipment_condition_new";
        return itemCondition;
    }

    public static ItemCondition CreateEquipementConditionExcellent()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EQUIPMENT_CONDITION";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_equip_excellent");
        itemCondition.modValue = 12;
        itemCondition.identifier = "equipment_condition_excellent";
        return itemCondition;
    }

    /// <summary>
    /// Good is the neutral equipment grade at 0.
    /// </summary>
    public static ItemCondition CreateEquipementConditionGood()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EQUIPMENT_CONDITION";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_equip_good");
        itemCondition.modValue = 0;
        itemCondition.identifier = "equipment_condition_good";
        return itemCondition;
    }

    public static ItemCondition CreateEquipementConditionFair()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EQUIPMENT_CONDITION";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_equip_fair");
        itemCondition.modValue = -12;
        itemCondition.identifier = "equipment_condition_fair";
        return itemCondition;
    }

    /// <summary>
    /// Poor mirrors new at -25.
    /// </summary>
    public static ItemCondition CreateEquipementConditionPoor()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_EQUIPMENT_CONDITION";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_equip_poor");
        itemCondition.modValue = -25;
        itemCondition.identifier = "equipment_condition_poor";
        return itemCondition;
    }

    /// <summary>
    /// Replica reuses SHABBY_VALUE_MOD, so it sits at -75.
    /// </summary>
    public static ItemCondition CreateReplica()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_REPLICA";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_replica");
        itemCondition.modValue = SHABBY_VALUE_MOD;
        itemCondition.identifier = "replica";
        return itemCondition;
    }

    /// <summary>
    /// Non-replica sets hiddenAsPublic but, unlike non-dented and rust free, shows its own display
    /// key.
    /// </summary>
    public static ItemCondition CreateNonReplica()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_REPLICA";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_functional");
        itemCondition.modValue = 0;
        itemCondition.identifier = "non_replica";
        itemCondition.hiddenAsPublic = true;
        return itemCondition;
    }

    /// <summary>
    /// Lab pure adds 135, the highest chemical grade and the second-highest modValue after the
    /// perfect ingot.
    /// </summary>
    public static ItemCondition CreateLabPure()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_lab_pure");
        itemCondition.modValue = 135;
        itemCondition.identifier = "lab_pure";
        return itemCondition;
    }

    public static ItemCondition CreatePharmaGrade()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_pharma_grade");
        itemCondition.modValue = 85;
        itemCondition.identifier = "pharma_grade";
        return itemCondition;
    }

    public static ItemCondition CreateNearPharma()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_near_pharma");
        itemCondition.modValue = 40;
        itemCondition.identifier = "near_pharma";
        return itemCondition;
    }

    /// <summary>
    /// Street standard is the neutral chemical grade, so its label reads "0".
    /// </summary>
    public static ItemCondition CreateStreetStandard()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_street_standard");
        itemCondition.modValue = 0;
        itemCondition.identifier = "street_standard";
        return itemCondition;
    }

    public static ItemCondition CreateCutProduct()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_cut_product");
        itemCondition.modValue = -45;
        itemCondition.identifier = "cut_product";
        return itemCondition;
    }

    public static ItemCondition CreateJunkGrade()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_junk_grade");
        // Junk grade reuses SHABBY_VALUE_MOD, so it sits at -75.
        itemCondition.modValue = SHABBY_VALUE_MOD;
        itemCondition.identifier = "junk_grade";
        return itemCondition;
    }

    public static ItemCondition CreateStarchGrade()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_CHEMICAL_PURITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_starch_grade");
        // -95 makes starch grade the lowest chemical grade.
        itemCondition.modValue = -95;
        itemCondition.identifier = "starch_grade";
        return itemCondition;
    }

    /// <summary>
    /// Master vintage adds 75, the top wine grade.
    /// </summary>
    public static ItemCondition CreateMasterVintage()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_master_vintage");
        itemCondition.modValue = 75;
        itemCondition.identifier = "wine_quality_master_vintage";
        return itemCondition;
    }

    public static ItemCondition CreateReserve()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_reserve");
        itemCondition.modValue = 50;
        itemCondition.identifier = "wine_quality_reserve";
        return itemCondition;
    }

    public static ItemCondition CreateProductionWine()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_production");
        itemCondition.modValue = 25;
        itemCondition.identifier = "wine_quality_production";
        return itemCondition;
    }

    public static ItemCondition CreateHomebrew()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_homebrew");
        // Homebrew is the neutral wine grade.
        itemCondition.modValue = 0;
        itemCondition.identifier = "wine_quality_homebrew";
        return itemCondition;
    }

    public static ItemCondition CreateBucketBrew()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_bucket_brew");
        itemCondition.modValue = -15;
        itemCondition.identifier = "wine_quality_bucket_brew";
        return itemCondition;
    }

    /// <summary>
    /// At -100, undrinkable has the lowest modValue here apart from the -999 of CreateFreeFree.
    /// </summary>
    public static ItemCondition CreateUndrinkable()
    {
        ItemCondition itemCondition = new ItemCondition();
        itemCondition.category = "CATEGORY_WINE_QUALITY";
        itemCondition.display = LocHelper.GetLocalizedMechanic("mech_condition_wine_undrinkable");
        itemCondition.modValue = -100;
        itemCondition.identifier = "wine_quality_undrinkable";
        return itemCondition;
    }
}
