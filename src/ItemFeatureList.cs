/*
 * Builds ItemFeature objects that change an item's price or describe its condition, with one
 * static factory per variant and two static lookup tables. The price factories share one recipe:
 * construct with a FeatureType, set identifier, category and ValueStage, give the public and
 * actual displays the same localized text, set isFeatureMatch and store a signed percentage
 * through SetPreExposedValueMod. The condition factories instead construct from a category
 * constant and pair a fake and a real ItemCondition from ItemConditionList. Where they assign
 * isFeatureMatch, it is true only when both sides come from the same ItemConditionList factory.
 * Several factories read PlayerStore.Instance or Difficulty.Rules at the moment they run, so those
 * objects must be ready before calling them. SpecialFeature lets callers build a feature from a
 * stored string key, and RemovePerfumeFeatures strips the perfume features again by their category
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFSW.QC;
using UnityEngine;

/// <summary>
/// Central catalogue of factory methods for <see cref="ItemFeature"/>.
/// </summary>
public class ItemFeatureList
{
  #region Category Constants

  /// <summary>
  /// Each constant's value equals its own name, and the condition factories below pass these
  /// strings to the ItemFeature(string) constructor. CategoryNames, just below, is filled by a
  /// static field initializer, so every LocHelper lookup in it runs once during type initialization
  /// and the dictionary keeps those strings afterwards. It holds fifteen of these eighteen
  /// constants, with no entry for equipment condition, replica or wine quality, so indexing it with
  /// one of those keys throws KeyNotFoundException.
  /// </summary>
  public const string CATEGORY_FREE = "CATEGORY_FREE";
  public const string CATEGORY_OPEN_BOX = "CATEGORY_OPEN_BOX";
  public const string CATEGORY_RUSTED = "CATEGORY_RUSTED";
  public const string CATEGORY_EXPIRED = "CATEGORY_EXPIRED";
  public const string CATEGORY_DENTED = "CATEGORY_DENTED";
  public const string CATEGORY_INGOT_PURITY = "CATEGORY_INGOT_PURITY";
  public const string CATEGORY_WATER_PURITY = "CATEGORY_WATER_PURITY";
  public const string CATEGORY_FRESHNESS = "CATEGORY_FRESHNESS";
  public const string CATEGORY_GENUINE_CIGARETTE = "CATEGORY_GENUINE_CIGARETTE";
  public const string CATEGORY_GENUINE_STAMP = "CATEGORY_GENUINE_STAMP";
  public const string CATEGORY_GENUINE_INJECTOR = "CATEGORY_GENUINE_INJECTOR";
  public const string CATEGORY_MODULE_STUCK = "CATEGORY_MODULE_STUCK";
  public const string CATEGORY_EQUIPMENT_CONDITION = "CATEGORY_EQUIPMENT_CONDITION";
  public const string CATEGORY_REPLICA = "CATEGORY_REPLICA";
  public const string CATEGORY_CHEMICAL_PURITY = "CATEGORY_CHEMICAL_PURITY";
  public const string CATEGORY_WINE_QUALITY = "CATEGORY_WINE_QUALITY";
  public const string CATEGORY_SHABBY = "CATEGORY_SHABBY";
  public const string CATEGORY_SECOND_HAND = "CATEGORY_SECOND_HAND";

  /// <summary>
  /// Maps condition category constants to localized category names
  /// </summary>
  public static Dictionary<string, string> CategoryNames = new Dictionary<string, string>
  {
    {CATEGORY_OPEN_BOX, LocHelper.GetLocalizedMechanic("item_feature_category_open_box")},
    {CATEGORY_RUSTED, LocHelper.GetLocalizedMechanic("item_feature_category_rusted")},
    {CATEGORY_EXPIRED, LocHelper.GetLocalizedMechanic("item_feature_category_expired")},
    {CATEGORY_DENTED, LocHelper.GetLocalizedMechanic("item_feature_category_dented")},
    {CATEGORY_INGOT_PURITY, LocHelper.GetLocalizedMechanic("item_feature_category_ingot_purity")},
    {CATEGORY_WATER_PURITY, LocHelper.GetLocalizedMechanic("item_feature_category_water_purity")},
    {CATEGORY_FRESHNESS, LocHelper.GetLocalizedMechanic("item_feature_category_freshness")},
    {CATEGORY_GENUINE_CIGARETTE, LocHelper.GetLocalizedMechanic("item_feature_category_cigarette")},
    {CATEGORY_GENUINE_STAMP, LocHelper.GetLocalizedMechanic("item_feature_category_stamp")},
    {CATEGORY_GENUINE_INJECTOR, LocHelper.GetLocalizedMechanic("item_feature_category_injector")},
    {CATEGORY_MODULE_STUCK, LocHelper.GetLocalizedMechanic("item_feature_category_module_stuck")},
    {CATEGORY_FREE, LocHelper.GetLocalizedMechanic("item_feature_category_free")},
    {CATEGORY_CHEMICAL_PURITY, LocHelper.GetLocalizedMechanic("item_feature_category_chemical_purity")},
    {CATEGORY_SHABBY, LocHelper.GetLocalizedMechanic("item_feature_category_shabby")},
    {CATEGORY_SECOND_HAND, LocHelper.GetLocalizedMechanic("mech_condition_second_hand")}
  };

  /// <summary>
  /// Maps special feature identifiers to their factory methods
  /// </summary>
  public static Dictionary<string, Func<ItemFeature>> SpecialFeature = new Dictionary<string, Func<ItemFeature>>
  {
    {"discountedBuy", DiscountedBuy},
    {"merchantDiscountBuy", MerchantDiscountBuy},
    {"discountedBuy20", DiscountedBuy20},
    {"discountedBuy30", DiscountedBuy30},
    {"discountedBuy25", DiscountedBuy25},
    {"discountedBuy50", DiscountedBuy50},
    {"discountedBuy100", DiscountedBuy100},
    {"discountedBuy200", DiscountedBuy200},
    {"discountedBuy400", DiscountedBuy400},
    {"premiumBuy", PremiumBuy},
    {"premiumBuy15", PremiumBuy15},
    {"premiumBuyHypertech", PremiumBuyHypertech},
    {"retailMarkupBuy", RetailMarkupBuy},
    {"discountedLowContraband", DiscountedLowContraband},
    {"discountedMidContraband", DiscountedMidContraband},
    {"discountedHighContraband", DiscountedHighContraband},
    {"discountedCriticalContraband", DiscountedCriticalContraband},
    {"bribeDonation", Donation}
  };

  #endregion

  #region Numeric observation feature factories

  /// <summary>Client discount with a caller-supplied magnitude.</summary>
  public static ItemFeature Discount(int mod)
  {
    // The caller's mod is stored unchanged with its sign, so Discount(-10) stores -10 and
    // Discount(10) stores +10. Unlike the fixed-value factories, nothing here flips, clamps or
    // checks it.
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "discount",
      category = "discount",
      valueStage = ItemFeature.ValueStage.Market
    };
    // Public and actual displays receive the same text, so nothing differs between what is shown
    // and what is true, which agrees with isFeatureMatch being set to true just after.
    var name = LocHelper.GetLocalizedMechanic("item_feature_client_discount");
    e.SetPublicDisplay(name);
    e.SetActualDisplay(name);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(mod);
    return e;
  }

  /// <summary>"Free" item trait.</summary>
  public static ItemFeature FreeFeature()
  {
    // Built from a category constant, so category comes from CATEGORY_FREE without being assigned.
    // Both condition slots come from separate CreateFreeFree calls, and no display text is set
    // here, unlike the price factories.
    var e = new ItemFeature(CATEGORY_FREE);
    e.SetConditions(ItemConditionList.CreateFreeFree(), ItemConditionList.CreateFreeFree());
    e.identifier = "free";
    e.valueStage = ItemFeature.ValueStage.Market;
    e.isFeatureMatch = true;
    return e;
  }

  /// <summary>Retail markup taken from the player store.</summary>
  public static ItemFeature RetailMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "retailMarkUp",
      category = "retailMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var name = LocHelper.GetLocalizedMechanic("item_feature_retail_markup");
    e.SetPublicDisplay(name);
    e.SetActualDisplay(name);
    e.isFeatureMatch = true;
    // PlayerStore.Instance.retailMarkup is read when this factory runs, and PlayerStore.Instance
    // must already exist or the member access throws NullReferenceException.
    e.SetPreExposedValueMod(PlayerStore.Instance.retailMarkup);
    return e;
  }

  /// <summary>Vending machine selling bonus for player stock.</summary>
  public static ItemFeature VendingMachineBonus()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "vendingMachineBonus",
      category = "vendingMachineBonus",
      valueStage = ItemFeature.ValueStage.Market
    };
    var name = LocHelper.GetLocalizedMechanic("item_feature_vending_machine_bonus");
    e.SetPublicDisplay(name);
    e.SetActualDisplay(name);
    e.isFeatureMatch = true;
    // A fixed +10 that does not depend on store or difficulty settings.
    e.SetPreExposedValueMod(10);
    return e;
  }

  /// <summary>Voluntary donation.</summary>
  public static ItemFeature Donation()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "bribeDonation",
      category = "bribeDonation",
      valueStage = ItemFeature.ValueStage.Market
    };
    var name = LocHelper.GetLocalizedMechanic("item_feature_donation");
    e.SetPublicDisplay(name);
    e.SetActualDisplay(name);
    e.isFeatureMatch = true;
    // A fixed -999 on a TemporarySelling feature. SpecialFeature also reaches this factory through
    // the key "bribeDonation", which equals the identifier set here.
    e.SetPreExposedValueMod(-999);
    return e;
  }

  /// <summary>
  /// Paired with NeuroActivePerfumeBuying. Both use the same localized label, with +15 on the
  /// selling side and -15 on the buying side. Their categories differ, so RemovePerfumeFeatures
  /// lists each one separately.
  /// </summary>
  public static ItemFeature NeuroActivePerfumeSelling()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "neuroActivePerfumeSelling",
      category = "neuroActivePerfumeSelling",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_neuro_active_perfume");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(15);
    return e;
  }

  /// <summary>
  /// The buying half of the neuro-active pair. Its category string has to stay in step with the
  /// literal removed in RemovePerfumeFeatures.
  /// </summary>
  public static ItemFeature NeuroActivePerfumeBuying()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "neuroActivePerfumeBuying",
      category = "neuroActivePerfumeBuying",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_neuro_active_perfume");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-15);
    return e;
  }

  /// <summary>
  /// Same pairing as the neuro-active perfume, but at ±25, with +25 on this selling side.
  /// </summary>
  public static ItemFeature PheromonePerfumeSelling()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "pheromonePerfumeSelling",
      category = "pheromonePerfumeSelling",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_pheromone_perfume");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(25);
    return e;
  }

  /// <summary>
  /// -25 on the buying side. The category here must match the literal in RemovePerfumeFeatures.
  /// </summary>
  public static ItemFeature PheromonePerfumeBuying()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "pheromonePerfumeBuying",
      category = "pheromonePerfumeBuying",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_pheromone_perfume");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-25);
    return e;
  }
  #endregion

  #region Condition-backed feature factories
  /// <summary>Removes all perfume features from the item.</summary>
  public static void RemovePerfumeFeatures(GameItem gameItem)
  {
    // These four literals repeat the category values set by the four perfume factories above
    // instead of reading them from those factories, so renaming a perfume category means editing
    // both places.
    gameItem.RemoveFeatureByCategory("neuroActivePerfumeSelling");
    gameItem.RemoveFeatureByCategory("neuroActivePerfumeBuying");
    gameItem.RemoveFeatureByCategory("pheromonePerfumeSelling");
    gameItem.RemoveFeatureByCategory("pheromonePerfumeBuying");
  }

  /// <summary>
  /// The four stolen tiers follow the numeral at the end of their localization key: _iv gives -25,
  /// _iii -20, _ii -15 and _i -10. Each tier has its own identifier and category.
  /// </summary>
  public static ItemFeature StolenBonusBuying()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "stolenBonusBuying",
      category = "stolenBonusBuying",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_five_finger_iv");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-25);
    return e;
  }
  /// <summary>
  /// Tier iii: -20 on a TemporaryBuying feature.
  /// </summary>
  public static ItemFeature StolenBonusBuyingHigh()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "stolenBonusBuyingHigh",
      category = "stolenBonusBuyingHigh",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_five_finger_iii");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-20);
    return e;
  }
  /// <summary>
  /// Tier ii: -15.
  /// </summary>
  public static ItemFeature StolenBonusBuyingMid()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "stolenBonusBuyingMid",
      category = "stolenBonusBuyingMid",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_five_finger_ii");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-15);
    return e;
  }
  /// <summary>
  /// Tier i, the smallest stolen modifier at -10.
  /// </summary>
  public static ItemFeature StolenBonusBuyingLow()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "stolenBonusBuyingLow",
      category = "stolenBonusBuyingLow",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_five_finger_i");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-10);
    return e;
  }

  public static ItemFeature AddictionBuyPenalty()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "addictionBuyPenalty",
      category = "addictionBuyPenalty",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_negotiation_penalty_addiction");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // GetTotalAddictionPenalty is read once, when the feature is built, and stored as a positive
    // buy-side modifier. AddictionSellPenalty stores its negation, so a total of 12 gives +12 here
    // and -12 there.
    e.SetPreExposedValueMod(PlayerStore.Instance.healthData.GetTotalAddictionPenalty());
    return e;
  }

  public static ItemFeature AddictionSellPenalty()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "addictionSellPenalty",
      category = "addictionSellPenalty",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_negotiation_penalty_addiction");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Unary minus applies to the returned total, mirroring AddictionBuyPenalty with the opposite
    // sign.
    e.SetPreExposedValueMod(-PlayerStore.Instance.healthData.GetTotalAddictionPenalty());
    return e;
  }

  /// <summary>
  /// Buying side of the awful-negotiator pair, a fixed +5. The selling side stores -5 and uses the
  /// same label.
  /// </summary>
  public static ItemFeature AwfulNegotiatorBuyPenalty()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "awfulNegotiatorBuyPenalty",
      category = "awfulNegotiatorBuyPenalty",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_negotiation_penalty_awful_negotiator");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(5);
    return e;
  }

  /// <summary>
  /// Selling side of the pair at -5. Its category differs from the buying side's.
  /// </summary>
  public static ItemFeature AwfulNegotiatorSellPenalty()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "awfulNegotiatorSellPenalty",
      category = "awfulNegotiatorSellPenalty",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_negotiation_penalty_awful_negotiator");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-5);
    return e;
  }

  public static ItemFeature ConfrontSucessDiscount()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "confrontSucessDiscount",
      category = "confrontSucessDiscount",
      valueStage = ItemFeature.ValueStage.Market
    };
    // Both displays get the good-inspection label from two separate lookups of the same key. The
    // fixed -15 matches DiscountedBuy's value, but the identifier and category are separate.
    e.SetPublicDisplay(LocHelper.GetLocalizedMechanic("item_feature_good_inspection_discount"));
    e.SetActualDisplay(LocHelper.GetLocalizedMechanic("item_feature_good_inspection_discount"));
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-15);
    return e;
  }

  public static ItemFeature ContrabandLowMarkUp()
  {
    // The contraband tiers use FeatureType.Special rather than a temporary type. All four share
    // the category "contrabandMarkUp" while their identifiers differ, so code that works by
    // category sees one slot and code that works by identifier tells the tiers apart.
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "contrabandLowMarkUp",
      category = "contrabandMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_contraband_low");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Read from PlayerStore when the factory runs. RestrictedLowMarkUp and DiscountedLowContraband
    // below derive their values from this same field.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupLow);
    return e;
  }

  public static ItemFeature ContrabandMidMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "contrabandMidMarkUp",
      category = "contrabandMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_contraband_mid");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Mid tier, using contrabandMarkupMid, the field the restricted and discounted mid factories
    // also halve.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupMid);
    return e;
  }

  public static ItemFeature ContrabandHighMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "contrabandHighMarkUp",
      category = "contrabandMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_contraband_high");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // High tier, using contrabandMarkupHigh.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupHigh);
    return e;
  }

  public static ItemFeature ContrabandCriticalMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "contrabandCriticalMarkUp",
      category = "contrabandMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_contraband_critical");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Critical tier, reading the field contrabandMarkupCritial. DiscountedCriticalContraband reads
    // the same field.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupCritial);
    return e;
  }

  /// <summary>
  /// The restricted tiers share the category string "restritedMarkUp", which differs from the
  /// contraband tiers' category. Code that looks them up must use this exact spelling.
  /// </summary>
  public static ItemFeature RestrictedLowMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "restrictedLowMarkUp",
      category = "restritedMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_restricted_class_i");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Half of contrabandMarkupLow, so a low contraband markup of 30 gives 15 here.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupLow / 2);
    return e;
  }

  public static ItemFeature RestrictedMidMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "restrictedMidMarkUp",
      category = "restritedMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_restricted_class_ii");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Half of the mid contraband markup, for example 40 gives 20.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupMid / 2);
    return e;
  }

  public static ItemFeature RestrictedHighMarkUp()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "restrictedHighMarkUp",
      category = "restritedMarkUp",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_restricted_class_iii");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Half of the high contraband markup. The restricted tiers stop at high, with no critical
    // counterpart.
    e.SetPreExposedValueMod(PlayerStore.Instance.contrabandMarkupHigh / 2);
    return e;
  }

  public static ItemFeature SupplierDiscount()
  {
    // Uses the plain Temporary feature type rather than TemporaryBuying or ClientTemporary, with a
    // fixed -15.
    var e = new ItemFeature(ItemFeature.FeatureType.Temporary)
    {
      identifier = "supplierDiscount",
      category = "supplierDiscount",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_supplier_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-15);
    return e;
  }

  public static ItemFeature Pourboire()
  {
    // Identifier and category are both "tips", not the method's name, so lookups by string must
    // use "tips".
    var e = new ItemFeature(ItemFeature.FeatureType.TemporarySelling)
    {
      identifier = "tips",
      category = "tips",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_tips");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(15);
    return e;
  }

  /// <summary>
  /// This is the first factory registered in SpecialFeature, and every key there equals the
  /// identifier its factory assigns. SpecialFeature stores method groups, so values from
  /// PlayerStore or Difficulty used by entries such as merchantDiscountBuy or the contraband
  /// discounts are read when the Func is invoked, not when the dictionary is built.
  /// </summary>
  public static ItemFeature DiscountedBuy()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy",
      category = "discountedBuy",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_clearance_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A fixed -15, labelled with the clearance-discount text that MerchantDiscountBuy and
    // DiscountedBuy20 also use.
    e.SetPreExposedValueMod(-15);
    return e;
  }

  /// <summary>Difficulty-scaled supplier markdown on purchased goods.</summary>
  public static ItemFeature MerchantDiscountBuy()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "merchantDiscountBuy",
      category = "discountedBuy",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_clearance_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Negates Difficulty.Rules.merchantDiscount, read at creation, so a rule value of 10 stores
    // -10. The category "discountedBuy" is shared with DiscountedBuy while the identifier stays
    // distinct, which is why SpecialFeature keeps two keys.
    e.SetPreExposedValueMod(-Difficulty.Rules.merchantDiscount);
    return e;
  }

  /// <summary>
  /// The last sized discount that uses the clearance label. From DiscountedBuy30 on, the generic
  /// discount label is used.
  /// </summary>
  public static ItemFeature DiscountedBuy20()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy20",
      category = "discountedBuy20",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_clearance_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-20);
    return e;
  }

  public static ItemFeature DiscountedBuy30()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy30",
      category = "discountedBuy30",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-30);
    return e;
  }

  /// <summary>
  /// Each contraband discount mirrors a contraband value on the buying side. Unary minus binds
  /// before the division, so with contrabandMarkupLow at 30 the value is -30 / 2 = -15, the
  /// negation of RestrictedLowMarkUp's 15.
  /// </summary>
  public static ItemFeature DiscountedLowContraband()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedLowContraband",
      category = "discountedLowContraband",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-PlayerStore.Instance.contrabandMarkupLow / 2);
    return e;
  }

  /// <summary>
  /// Mid mirror: a contrabandMarkupMid of 40 gives -20.
  /// </summary>
  public static ItemFeature DiscountedMidContraband()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedMidContraband",
      category = "discountedMidContraband",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-PlayerStore.Instance.contrabandMarkupMid / 2);
    return e;
  }

  /// <summary>
  /// High mirror of RestrictedHighMarkUp, with the sign flipped.
  /// </summary>
  public static ItemFeature DiscountedHighContraband()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedHighContraband",
      category = "discountedHighContraband",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-PlayerStore.Instance.contrabandMarkupHigh / 2);
    return e;
  }

  /// <summary>
  /// A critical discount exists even though the restricted markups stop at high. It halves the same
  /// contrabandMarkupCritial field that ContrabandCriticalMarkUp uses in full.
  /// </summary>
  public static ItemFeature DiscountedCriticalContraband()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedCriticalContraband",
      category = "discountedCriticalContraband",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-PlayerStore.Instance.contrabandMarkupCritial / 2);
    return e;
  }

  /// <summary>
  /// A fixed -25 under the generic discount label, registered in SpecialFeature as
  /// "discountedBuy25".
  /// </summary>
  public static ItemFeature DiscountedBuy25()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy25",
      category = "discountedBuy25",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-25);
    return e;
  }

  public static ItemFeature DiscountedBuy50()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy50",
      category = "discountedBuy50",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-50);
    return e;
  }

  /// <summary>
  /// Magnitudes of 100, 200 and 400 from this and the next two factories are passed unchanged.
  /// Nothing in these factories caps a discount at 100.
  /// </summary>
  public static ItemFeature DiscountedBuy100()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy100",
      category = "discountedBuy100",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-100);
    return e;
  }

  public static ItemFeature DiscountedBuy200()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy200",
      category = "discountedBuy200",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-200);
    return e;
  }

  public static ItemFeature DiscountedBuy400()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountedBuy400",
      category = "discountedBuy400",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-400);
    return e;
  }

  public static ItemFeature PremiumBuy()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "premiumBuy",
      category = "premiumBuy",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_supplier_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // SupplierMarkup scales the base 50 by the difficulty multiplier, so a multiplier of 1.5
    // stores 75.
    e.SetPreExposedValueMod(SupplierMarkup(50));
    return e;
  }

  /// <summary>Difficulty-driven inventor markup (positive surcharge or negative discount).</summary>
  public static ItemFeature InventorMarkup()
  {
    var pct = Difficulty.Rules.inventorMarkup;
    // A zero rule returns null rather than a feature with no effect, so every caller has to handle
    // a null result.
    if (pct == 0)
      return null;

    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "inventorMarkup",
      category = "inventorMarkup",
      valueStage = ItemFeature.ValueStage.Market
    };
    // The sign picks only the label, and the value keeps its sign. A rule of -10 shows the
    // discount text and stores -10, while 20 shows the markup text and stores 20.
    var localized = LocHelper.GetLocalizedMechanic(pct > 0 ? "item_feature_supplier_markup" : "item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(pct);
    return e;
  }

  public static ItemFeature InventorEventPrice(int percent)
  {
    // Same null-on-zero and sign-picks-label rules as InventorMarkup, but the percent comes from
    // the caller and the feature has its own identifier and category.
    if (percent == 0) return null;
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "inventorEventPrice",
      category = "inventorEventPrice",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic(percent > 0 ? "item_feature_supplier_markup" : "item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(percent);
    return e;
  }

  public static ItemFeature ScalperMarkup(int percent)
  {
    // Returns null on zero. The label is always the markup text, and the percent is stored with
    // whatever sign it was given.
    if (percent == 0) return null;
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "scalperMarkup",
      category = "scalperMarkup",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_supplier_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(percent);
    return e;
  }

  /// <summary>
  /// Scales <paramref name="basePercent"/> by the difficulty's supplier markup multiplier.
  /// </summary>
  static int SupplierMarkup(int basePercent)
  {
    // Mathf.RoundToInt rounds the float product to an integer, so base 50 with a multiplier of 1.3
    // gives 65. A multiplier of 0 gives 0, which PremiumBuy and PremiumBuyHypertech still wrap in
    // a feature rather than returning null.
    return Mathf.RoundToInt(basePercent * Difficulty.Rules.supplierMarkupMultiplier);
  }

  public static ItemFeature PremiumBuy15()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "premiumBuy15",
      category = "premiumBuy15",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_supplier_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // The value comes straight from Difficulty.Rules.retiredSupplierMarkup rather than from
    // SupplierMarkup or a literal 15.
    e.SetPreExposedValueMod(Difficulty.Rules.retiredSupplierMarkup);
    return e;
  }

  public static ItemFeature PremiumBuyHypertech()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "premiumBuyHypertech",
      category = "premiumBuyHypertech",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_supplier_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Rounding happens inside SupplierMarkup before the halving, and the halving is integer
    // division. A multiplier of 1.25 gives 125, then 125 / 2 = 62.
    e.SetPreExposedValueMod(SupplierMarkup(100) / 2);
    return e;
  }

  public static ItemFeature RetailMarkupBuy()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "retailMarkupBuy",
      category = "retailMarkupBuy",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_retail_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A fixed +15 on a ClientTemporary feature, whereas RetailMarkUp reads
    // PlayerStore.Instance.retailMarkup on a TemporarySelling feature. The two share the localized
    // label but not their identifier or category.
    e.SetPreExposedValueMod(15);
    return e;
  }

  /// <summary>
  /// Not registered in SpecialFeature. It stores the same -15 as DiscountedBuy under a different
  /// identifier, category and label.
  /// </summary>
  public static ItemFeature DiscountBuy15()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountBuy15",
      category = "discountBuy15",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-15);
    return e;
  }

  /// <summary>
  /// Also unregistered in SpecialFeature. Despite its identifier, it is a ClientTemporary feature
  /// like the buy discounts.
  /// </summary>
  public static ItemFeature DiscountSell50()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "discountSell50",
      category = "discountSell50",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-50);
    return e;
  }

  /// <summary>First-time-customer discount.</summary>
  public static ItemFeature FirstTimeDiscount()
  {
    // The object initializer runs after the constructor, so featureType ends as TemporaryBuying
    // even though Special is passed in. Whatever the constructor does with Special happens before
    // that overwrite.
    var e = new ItemFeature(ItemFeature.FeatureType.Special)
    {
      identifier = "firstTimeDiscount",
      category = "customerDiscount",
      featureType = ItemFeature.FeatureType.TemporaryBuying,
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_new_customer_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Negates Difficulty.Rules.newCustomerDiscount, so a rule value of 5 stores -5. The category
    // "customerDiscount" differs from the identifier.
    e.SetPreExposedValueMod(-Difficulty.Rules.newCustomerDiscount);
    return e;
  }

  public static ItemFeature VarietyBuyerBonus()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "varietyBuyerBonus",
      category = "varietyBuyerBonus",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_variety_buyer_bonus");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A fixed +15 on a ClientTemporary feature.
    e.SetPreExposedValueMod(15);
    return e;
  }

  /// <summary>Purchase tax for tourists.</summary>
  public static ItemFeature TouristTax()
  {
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "touristTax",
      category = "touristTax",
      valueStage = ItemFeature.ValueStage.Market
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_tourist_tax");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A fixed +15, the same value and feature type as VarietyBuyerBonus, but with its own
    // category.
    e.SetPreExposedValueMod(15);
    return e;
  }

  /// <summary>
  /// The four cigarette factories cover every pairing of shown and real condition. SetConditions
  /// takes the fake side first and the real side second, as the argument names in InjectorFeature
  /// show, and isFeatureMatch is true only when both sides agree. Identifiers are reused by the
  /// stamp factories, so only the category separates a cigarette feature from a stamp one.
  /// </summary>
  public static ItemFeature CigaretteAuthenticity()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_CIGARETTE);
    e.SetConditions(ItemConditionList.CreateGenuineCigarette(), ItemConditionList.CreateGenuineCigarette());
    e.identifier = "realGenuine";
    e.isFeatureMatch = true;
    return e;
  }

  public static ItemFeature CigaretteFakeAuthenticity()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_CIGARETTE);
    // Shown as genuine but really counterfeit, so the two sides differ and the feature does not
    // match.
    e.SetConditions(ItemConditionList.CreateGenuineCigarette(), ItemConditionList.CreateCounterfeitCigarette());
    e.identifier = "fakeGenuine";
    e.isFeatureMatch = false;
    return e;
  }

  public static ItemFeature CigaretteCounterfeit()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_CIGARETTE);
    // Both sides are counterfeit, so the feature matches even though the item is counterfeit.
    e.SetConditions(ItemConditionList.CreateCounterfeitCigarette(), ItemConditionList.CreateCounterfeitCigarette());
    e.identifier = "realCounterfeit";
    e.isFeatureMatch = true;
    return e;
  }

  public static ItemFeature CigaretteFakeCounterfeit()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_CIGARETTE);
    // Shown as counterfeit but really genuine, which is also a mismatch.
    e.SetConditions(ItemConditionList.CreateCounterfeitCigarette(), ItemConditionList.CreateGenuineCigarette());
    e.identifier = "fakeCounterfeit";
    e.isFeatureMatch = false;
    return e;
  }

  /// <summary>
  /// Mirrors the cigarette set with stamp conditions and CATEGORY_GENUINE_STAMP. None of the eight
  /// authenticity factories set display text or valueStage.
  /// </summary>
  public static ItemFeature StampAuthenticity()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_STAMP);
    e.SetConditions(ItemConditionList.CreateGenuineStamp(), ItemConditionList.CreateGenuineStamp());
    e.identifier = "realGenuine";
    e.isFeatureMatch = true;
    return e;
  }

  public static ItemFeature StampFakeAuthenticity()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_STAMP);
    // Genuine shown, counterfeit real, so isFeatureMatch is false.
    e.SetConditions(ItemConditionList.CreateGenuineStamp(), ItemConditionList.CreateCounterfeitStamp());
    e.identifier = "fakeGenuine";
    e.isFeatureMatch = false;
    return e;
  }

  public static ItemFeature StampCounterfeit()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_STAMP);
    e.SetConditions(ItemConditionList.CreateCounterfeitStamp(), ItemConditionList.CreateCounterfeitStamp());
    e.identifier = "realCounterfeit";
    e.isFeatureMatch = true;
    return e;
  }

  public static ItemFeature StampFakeCounterfeit()
  {
    var e = new ItemFeature(CATEGORY_GENUINE_STAMP);
    // Counterfeit shown, genuine real, so isFeatureMatch is false.
    e.SetConditions(ItemConditionList.CreateCounterfeitStamp(), ItemConditionList.CreateGenuineStamp());
    e.identifier = "fakeCounterfeit";
    e.isFeatureMatch = false;
    return e;
  }

  public static ItemFeature InjectorFeature(InjectorConditionType fake, InjectorConditionType real)
  {
    // The identifier is the category constant itself, unlike the realGenuine-style identifiers of
    // the cigarette and stamp factories.
    var e = new ItemFeature(CATEGORY_GENUINE_INJECTOR) {identifier = CATEGORY_GENUINE_INJECTOR};

    ItemCondition cFake;
    // Both switches map the enum the same way. The default arm covers Unusable and also any value
    // outside the declared members, such as a cast integer, which becomes an unusable injector.
    switch (fake)
    {
      case InjectorConditionType.Genuine:
        cFake = ItemConditionList.CreateGenuineInjector();
        break;
      case InjectorConditionType.Counterfeit:
        cFake = ItemConditionList.CreateCounterfeitInjector();
        break;
      case InjectorConditionType.Expired:
        cFake = ItemConditionList.CreateExpiredInjector();
        break;
      default:
        cFake = ItemConditionList.CreateUnusableInjector();
        break;
    }

    ItemCondition cReal;
    switch (real)
    {
      case InjectorConditionType.Genuine:
        cReal = ItemConditionList.CreateGenuineInjector();
        break;
      case InjectorConditionType.Counterfeit:
        cReal = ItemConditionList.CreateCounterfeitInjector();
        break;
      case InjectorConditionType.Expired:
        cReal = ItemConditionList.CreateExpiredInjector();
        break;
      default:
        cReal = ItemConditionList.CreateUnusableInjector();
        break;
    }

    e.SetConditions(cFake, cReal);
    // Match is decided on the enum values, not on the built conditions: (Genuine, Genuine) matches
    // and (Genuine, Expired) does not.
    e.isFeatureMatch = fake == real;
    return e;
  }

  public static ItemFeature EquipementConditionFeature(EquipmentCondition equipementCondtion)
  {
    // Assigns the two condition fields directly rather than through SetConditions, and sets
    // useCondition itself.
    var e = new ItemFeature(CATEGORY_EQUIPMENT_CONDITION);
    e.identifier = CATEGORY_EQUIPMENT_CONDITION;
    e.isFeatureMatch = true;
    e.useCondition = true;

    // Every branch builds both sides from the same factory, so the feature always matches. The
    // final else takes Poor and any undefined value.
    if (equipementCondtion == EquipmentCondition.New)
    {
      e.fakeCondition = ItemConditionList.CreateEquipementConditionNew();
      e.realCondition = ItemConditionList.CreateEquipementConditionNew();
    }
    else if (equipementCondtion == EquipmentCondition.Excellent)
    {
      e.fakeCondition = ItemConditionList.CreateEquipementConditionExcellent();
      e.realCondition = ItemConditionList.CreateEquipementConditionExcellent();
    }
    else if (equipementCondtion == EquipmentCondition.Good)
    {
      e.fakeCondition = ItemConditionList.CreateEquipementConditionGood();
      e.realCondition = ItemConditionList.CreateEquipementConditionGood();
    }
    else if (equipementCondtion == EquipmentCondition.Fair)
    {
      e.fakeCondition = ItemConditionList.CreateEquipementConditionFair();
      e.realCondition = ItemConditionList.CreateEquipementConditionFair();
    }
    else
    {
      e.fakeCondition = ItemConditionList.CreateEquipementConditionPoor();
      e.realCondition = ItemConditionList.CreateEquipementConditionPoor();
    }

    return e;
  }

  /// <summary>
  /// Nested in ItemFeatureList, so outside code names it ItemFeatureList.EquipmentCondition. Only
  /// New, Excellent, Good and Fair have their own branches above.
  /// </summary>
  public enum EquipmentCondition { New, Excellent, Good, Fair, Poor };

  /// <summary>Feature for a module stuck in its slot.</summary>
  public static ItemFeature ModuleStuckFeature()
  {
    // Unlike ShabbyFeature and SecondHandFeature, this factory also sets localized display text.
    var e = new ItemFeature(CATEGORY_MODULE_STUCK)
    {
      identifier = "moduleStuck",
      fakeCondition = ItemConditionList.CreateModuleStuck(),
      realCondition = ItemConditionList.CreateModuleStuck(),
      useCondition = true
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_module_stuck");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    return e;
  }

  /// <summary>Shabby condition feature.</summary>
  public static ItemFeature ShabbyFeature()
  {
    // Sets no display text and no valueStage, leaving both as the constructor makes them.
    return new ItemFeature(CATEGORY_SHABBY)
    {
      identifier = "shabby",
      fakeCondition = ItemConditionList.CreateShabby(),
      realCondition = ItemConditionList.CreateShabby(),
      useCondition = true,
      isFeatureMatch = true
    };
  }

  public static ItemFeature SecondHandFeature()
  {
    // The identifier is "second_hand", while the category is CATEGORY_SECOND_HAND.
    return new ItemFeature(CATEGORY_SECOND_HAND)
    {
      identifier = "second_hand",
      fakeCondition = ItemConditionList.CreateSecondHand(),
      realCondition = ItemConditionList.CreateSecondHand(),
      useCondition = true,
      isFeatureMatch = true
    };
  }

  /// <summary>
  /// Replica feature: the displayed condition reads as a replica while the
  /// real condition is not a replica.
  /// </summary>
  public static ItemFeature ReplicaFeature()
  {
    // isFeatureMatch is not assigned, unlike the other condition factories, so it keeps whatever
    // value ItemFeature's constructor gives it.
    return new ItemFeature(CATEGORY_REPLICA)
    {
      identifier = "replica",
      fakeCondition = ItemConditionList.CreateReplica(),
      realCondition = ItemConditionList.CreateNonReplica(),
      useCondition = true
    };
  }

  /// <summary>
  /// Module feature for a given slot, shown under <paramref name="displayName"/>
  /// and carrying <paramref name="valueMod"/> as its value modifier.
  /// </summary>
  public static ItemFeature CreateModuleFeature(string displayName, int slot, int valueMod)
  {
    // Category and identifier are both built from the slot, so slot 2 gives "module_2" and each
    // slot gets its own category. displayName is shown as given, without a localization lookup,
    // and valueStage is not set.
    var e = new ItemFeature("module_" + slot)
    {
      identifier = "module_" + slot,
      useCondition = false
    };
    e.SetPublicDisplay(displayName);
    e.SetActualDisplay(displayName);
    e.isFeatureMatch = true;
    // valueMod is stored as passed, sign included.
    e.SetPreExposedValueMod(valueMod);
    return e;
  }

  /// <summary>
  /// Both bargain factories use ClientTemporary with separate categories. In the blackmail and
  /// threaten pairs, by contrast, the two sides share one category.
  /// </summary>
  public static ItemFeature BargainDiscount(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "bargainDiscount",
      category = "bargainDiscount",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_bargain_discount");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Math.Abs forces the sign, so BargainDiscount(10) and BargainDiscount(-10) both store -10.
    // Passing int.MinValue makes Math.Abs throw OverflowException.
    e.SetPreExposedValueMod(-Math.Abs(percent));
    return e;
  }

  public static ItemFeature BargainMarkup(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "bargainMarkup",
      category = "bargainMarkup",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_bargain_markup");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A positive magnitude whatever sign the caller passes, so -8 becomes +8.
    e.SetPreExposedValueMod(Math.Abs(percent));
    return e;
  }

  /// <summary>
  /// The blackmail pair shares the category "blackmail", but this discount side is TemporaryBuying
  /// while the markup side is ClientTemporary.
  /// </summary>
  public static ItemFeature BlackmailDiscount(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "blackmailDiscount",
      category = "blackmail",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_blackmail");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-Math.Abs(percent));
    return e;
  }

  public static ItemFeature BlackmailMarkup(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "blackmailMarkup",
      category = "blackmail",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_blackmail");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Stores the absolute value, so the markup is never negative.
    e.SetPreExposedValueMod(Math.Abs(percent));
    return e;
  }

  /// <summary>
  /// Both bargain-buying factories are TemporaryBuying, and each has its own category and label.
  /// </summary>
  public static ItemFeature BargainBuyingMarkup(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "bargainBuyingMarkup",
      category = "bargainBuyingMarkup",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_buying_markup_offer");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(Math.Abs(percent));
    return e;
  }

  public static ItemFeature BargainBuyingDiscount(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "bargainBuyingDiscount",
      category = "bargainBuyingDiscount",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_buying_discount_demand");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // A negative magnitude for any input sign, so a demand of 12 or -12 stores -12.
    e.SetPreExposedValueMod(-Math.Abs(percent));
    return e;
  }

  /// <summary>
  /// Same layout as the blackmail pair: shared category "threaten", TemporaryBuying on the discount
  /// side and ClientTemporary on the markup side.
  /// </summary>
  public static ItemFeature ThreatenDiscount(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.TemporaryBuying)
    {
      identifier = "threatenDiscount",
      category = "threaten",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_threaten");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    e.SetPreExposedValueMod(-Math.Abs(percent));
    return e;
  }

  public static ItemFeature ThreatenMarkup(int percent)
  {
    // Final stage: applied after the tier base modifier.
    var e = new ItemFeature(ItemFeature.FeatureType.ClientTemporary)
    {
      identifier = "threatenMarkup",
      category = "threaten",
      valueStage = ItemFeature.ValueStage.Final
    };
    var localized = LocHelper.GetLocalizedMechanic("item_feature_threaten");
    e.SetPublicDisplay(localized);
    e.SetActualDisplay(localized);
    e.isFeatureMatch = true;
    // Stores the absolute value on the ClientTemporary side of the threaten pair.
    e.SetPreExposedValueMod(Math.Abs(percent));
    return e;
  }

  /// <summary>
  /// Declared in the order Genuine, Counterfeit, Expired, Unusable. InjectorFeature switches on the
  /// first three by name and sends everything else to the unusable condition.
  /// </summary>
  public enum InjectorConditionType
  { Genuine, Counterfeit, Expired, Unusable }

  /// <summary>wineScore 0-6 roughly -> wine condition tier feature.</summary>
  public static ItemFeature CreateWineQualityFeature(int wineScore)
  {
    var f = new ItemFeature(CATEGORY_WINE_QUALITY)
    {
      identifier = CATEGORY_WINE_QUALITY,
      isFeatureMatch = true,
      useCondition = true
    };

    ItemCondition cond;
    // Score bands: 6 and up is master vintage, 5 reserve, 3 or 4 production wine, 2 homebrew, 1
    // bucket brew, and 0 or any negative undrinkable. A score of 9 is treated like 6.
    if (wineScore >= 6)
      cond = ItemConditionList.CreateMasterVintage();
    else if (wineScore == 5)
      cond = ItemConditionList.CreateReserve();
    else if (wineScore >= 3)
      cond = ItemConditionList.CreateProductionWine();
    else if (wineScore == 2)
      cond = ItemConditionList.CreateHomebrew();
    else if (wineScore == 1)
      cond = ItemConditionList.CreateBucketBrew();
    else
      cond = ItemConditionList.CreateUndrinkable();

    // The same cond is passed as both sides, so the wine feature's two sides never differ, which
    // is consistent with isFeatureMatch being set true above.
    f.SetConditions(cond, cond);
    return f;
  }
  #endregion
}
