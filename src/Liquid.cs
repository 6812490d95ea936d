/*
 * Builds a fixed catalogue of liquid definitions once, when the class is first used, and exposes
 * it three ways: as a list, as a filtered list of ingestable entries and as a lookup keyed by
 * identifier. Each entry is a plain data object filled in by InitLiquid. The private setters in
 * InitLiquid also derive the part tag names and the evaporative flag. Static initializers run in
 * declaration order, so Liquids is filled before IngestableLiquids filters it and before
 * InitLiquidDict indexes it. Instance helpers scale the purifier numbers by a multiplier, and
 * GetColorBase sorts a hex colour into one of three coarse buckets.
 */
using Unity.Mathematics;
using UnityEngine;
using static UnityEngine.UI.GridLayoutGroup;

/// <summary>
/// One liquid definition. The static collections share the same instances, so changing a field on
/// an entry is seen through Liquids, IngestableLiquids and LiquidDict alike.
/// </summary>
public class Liquid
{
    /// <summary>
    /// Looked up through LocHelper when InitLiquid runs, so it holds the text returned at that
    /// moment.
    /// </summary>
    public string displayName;
    /// <summary>
    /// Key for LiquidDict and the value IsLiquid compares against. InitLiquid sets it through
    /// SetIdentifier so that part and currentPart stay in step with it.
    /// </summary>
    public string identifier;
    /// <summary>
    /// Derived from the identifier, e.g. heavy_metal gives PART_HEAVY_METAL.
    /// </summary>
    public string part;
    /// <summary>
    /// Derived from the identifier, e.g. heavy_metal gives CURRENT_PART_HEAVY_METAL.
    /// GetCurrentPartFromId returns this value.
    /// </summary>
    public string currentPart;
    /// <summary>
    /// Defaults to true, and water is the only entry InitLiquid sets to false.
    /// </summary>
    public bool canBeRemovedByPurifier = true;
    /// <summary>
    /// Unscaled input to GetMaxPurityFromMachine. Water and debris set it to 0, so their scaled
    /// result is 0 for any multiplier.
    /// </summary>
    public int baseMaxPurityFromMachine;
    /// <summary>
    /// Unscaled input to GetPurifierRemoveAmount. Most entries use 4000, while the contaminants
    /// range from 2000 to 6000.
    /// </summary>
    public int basePurifierRemoveAmount;

    /// <summary>
    /// Water and alcohol use the default of 10. The other entries range from 2 for the chemical
    /// contaminant up to 200 for the mushes, plant matter and debris.
    /// </summary>
    public int particleSize = 10;

    // Filter-specific properties
    public int filterDurabilityUsage = 2; // Base durability usage
    /// <summary>
    /// Default 0.002. Organic waste, physical contaminant and mineral lower it to 0.0016. The
    /// durability usage above defaults to 2 and drops to 1 for organic waste and mineral.
    /// </summary>
    public double filterMinimumPurity = 0.002; // Minimum purity to maintain in liquid
    /// <summary>
    /// Default 1000. Microplastic and physical contaminant raise it to 1500, and mineral raises it
    /// to 2000.
    /// </summary>
    public int filterVolumeRemoved = 1000; // Volume removed per purification cycle

    /// <summary>
    /// Only meaningful together with isEvaporative. SetBoilingPoint sets both, and InitLiquid calls
    /// it for water (100), alcohol (78.37) and the lipobond agent (55). Every other entry keeps 0
    /// and false.
    /// </summary>
    public double boilingPoint; // Temperature at which the liquid boils
    public bool isEvaporative = false; // Indicates if the liquid is evaporative

    // Health and addiction related properties
    public double lethality;
    /// <summary>
    /// Lethality above is set only on zyanide, nightmare extract, nightmare cap mush, fanta, acid
    /// and base. Addictiveness is left at 0 by every entry InitLiquid creates.
    /// </summary>
    public int addictiveness;
    /// <summary>
    /// Non-zero only for dream cap mush (0.04), dream cap extract (1), nightmare extract (0.25),
    /// nightmare cap mush (0.1) and fanta (10).
    /// </summary>
    public double euphoria;

    /// <summary>
    /// A value above zero is what places an entry in IngestableLiquids. Only the livestock steroid
    /// and livestock immunity entries set it, both to 5.
    /// </summary>
    public int metabolismRatePerDay; // Rate at which the liquid is metabolized

    /// <summary>
    /// Six hex digits without the leading '#', which GetColorBase adds before parsing. Reducing
    /// agent and base also set this default value explicitly.
    /// </summary>
    public string color = "67aaa5";
    /// <summary>
    /// Default 1. It is raised for heavy metal, microbe, chemical contaminant, organic waste and
    /// both nightmare entries, and up to 150 for wine extract.
    /// </summary>
    public int colorMultiplier = 1;

    /// <summary>
    /// Receives the affected item. Only the two livestock entries assign it, so for every other
    /// liquid it stays null and must be invoked with a null check.
    /// </summary>
    public System.Action<GameItem> OnEnterSystem;
    /// <summary>
    /// Counterpart of OnEnterSystem. Each assigned leave handler applies the exact negative of its
    /// entry bonuses, so one enter call followed by one leave call nets to no change.
    /// </summary>
    public System.Action<GameItem> OnLeftSystem;

    /// <summary>
    /// These strings are passed to SetIdentifier and become LiquidDict keys. They are all distinct,
    /// so no entry overwrites another in the dictionary.
    /// </summary>
    public const string LIQUID_WATER = "water";
    public const string LIQUID_HEAVY_METAL = "heavy_metal";
    public const string LIQUID_MICROBE = "microbe";
    public const string LIQUID_ORGANIC_WASTE = "organic_waste";
    public const string LIQUID_MINERAL = "mineral";
    public const string LIQUID_CHEMICAL_CONTAMINANT = "chemical_contaminant";
    public const string LIQUID_PHYSICAL_CONTAMINANT = "physical_contaminant";
    public const string LIQUID_MICROPLASTIC = "microplastic";
    public const string LIQUID_DREAM_CAP_MUSH = "dream_cap_mush";
    public const string LIQUID_DREAM_CAP_EXTRACT = "dream_cap_extract";
    public const string LIQUID_PLANT_MATTER = "plant_matter";
    public const string LIQUID_ALCOHOL = "alcohol";
    public const string LIQUID_CAFFEINE = "caffeine";
    public const string LIQUID_PROTEIN = "protein";
    public const string LIQUID_FAT = "fat";
    public const string LIQUID_STARCH = "starch";
    public const string LIQUID_SUGAR = "sugar";
    public const string LIQUID_COFFEE_MUSH = "coffee_mush";
    public const string LIQUID_CONTRACEPTIVE = "contraceptive";
    public const string LIQUID_ZYANIDE = "zyanide";
    public const string LIQUID_NIGHTMARE_EXTRACT = "nightmare_extract";
    public const string LIQUID_NIGHTMARE_CAP_MUSH = "nightmare_cap_mush";
    public const string LIQUID_CHLORINE = "chlorine";
    public const string LIQUID_SYNAPREST = "synaprest";
    public const string LIQUID_FANTA = "fanta";
    public const string LIQUID_METHYLOL = "methylol";
    public const string LIQUID_REDUCING_AGENT = "reducing_agent";
    public const string LIQUID_ACID = "acid";
    public const string LIQUID_BASE = "base";
    public const string LIQUID_STABILIZING_AGENT = "stabilizing_agent";
    public const string LIQUID_DEBRIS = "debris";
    public const string LIQUID_LIPOBOND_AGENT = "lipobond_agent";
    public const string LIQUID_LIVESTOCK_STEROID = "livestock_steroid";
    public const string LIQUID_LIVESTOCK_IMMUNITY = "livestock_immunity";
    public const string LIQUID_WINE_EXTRACT = "wine_extract";

    public const string LIQUID_NOMORE = "nomore";

    public const string FILTER_SIZE_TAG = "FILTER_SIZE_TAG";

    /// <summary>
    /// Must stay first among these three fields. IngestableLiquids and InitLiquidDict read Liquids
    /// while they initialize, so moving either above this line would leave Liquids null when they
    /// run.
    /// </summary>
    public static System.Collections.Generic.List<Liquid> Liquids = InitLiquid();
    /// <summary>
    /// Holds the same Liquid objects as Liquids, filtered once at load. With the data InitLiquid
    /// creates, it contains only the livestock steroid and livestock immunity entries.
    /// </summary>
    public static System.Collections.Generic.List<Liquid> IngestableLiquids = Liquids.FindAll(l => l.metabolismRatePerDay > 0);
    /// <summary>
    /// Built once from Liquids, so a Liquid added to that list afterwards cannot be found by
    /// GetLiquidFromId or GetCurrentPartFromId.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, Liquid> LiquidDict = InitLiquidDict();


    /// <summary>
    /// Creates each entry in a fixed order and sets only the fields that differ from the field
    /// defaults. The resulting order is the order of Liquids and IngestableLiquids.
    /// </summary>
    public static System.Collections.Generic.List<Liquid> InitLiquid()
    {
        System.Collections.Generic.List<Liquid> list = new System.Collections.Generic.List<Liquid>();

        Liquid water = new Liquid();
        water.displayName = LocHelper.GetLocalizedMechanic("liquid_water");
        // Each entry needs this call, since it is what gives identifier, part and currentPart
        // their values. Without it identifier stays null, and InitLiquidDict would throw because a
        // dictionary key cannot be null.
        water.SetIdentifier(LIQUID_WATER);
        water.baseMaxPurityFromMachine = 0;
        water.basePurifierRemoveAmount = 0;
        // Water's purity and remove values are both 0, and it is the one entry excluded from
        // purifier removal.
        water.canBeRemovedByPurifier = false;
        water.particleSize = 10;
        water.SetBoilingPoint(100);
        list.Add(water);

        Liquid heavyMetal = new Liquid();
        heavyMetal.displayName = LocHelper.GetLocalizedMechanic("liquid_heavy_metal");
        heavyMetal.SetIdentifier(LIQUID_HEAVY_METAL);
        heavyMetal.baseMaxPurityFromMachine = 25;
        heavyMetal.basePurifierRemoveAmount = 2000;
        heavyMetal.particleSize = 12;
        heavyMetal.color = "44464c";
        heavyMetal.colorMultiplier = 4;
        list.Add(heavyMetal);

        Liquid organicWaste = new Liquid();
        organicWaste.displayName = LocHelper.GetLocalizedMechanic("liquid_organic_waste");
        organicWaste.SetIdentifier(LIQUID_ORGANIC_WASTE);
        organicWaste.baseMaxPurityFromMachine = 10;
        organicWaste.basePurifierRemoveAmount = 5000;
        organicWaste.particleSize = 40;
        // Filter-specific
        organicWaste.filterMinimumPurity = 0.0016;
        organicWaste.filterDurabilityUsage = 1;
        organicWaste.color = "955c4b";
        organicWaste.colorMultiplier = 7;
        list.Add(organicWaste);

        Liquid microplastic = new Liquid();
        microplastic.displayName = LocHelper.GetLocalizedMechanic("liquid_microplastic");
        microplastic.SetIdentifier(LIQUID_MICROPLASTIC);
        microplastic.baseMaxPurityFromMachine = 18;
        microplastic.basePurifierRemoveAmount = 2500;
        microplastic.particleSize = 25;
        // Filter-specific
        microplastic.filterMinimumPurity = 0.002;
        microplastic.filterVolumeRemoved = 1500;
        microplastic.color = "44464c";
        list.Add(microplastic);

        Liquid microbe = new Liquid();
        microbe.displayName = LocHelper.GetLocalizedMechanic("liquid_microbes");
        microbe.SetIdentifier(LIQUID_MICROBE);
        microbe.baseMaxPurityFromMachine = 9;
        microbe.basePurifierRemoveAmount = 5000;
        microbe.particleSize = 50;
        microbe.color = "3d823f";
        microbe.colorMultiplier = 4;
        list.Add(microbe);

        Liquid chemicalContaminant = new Liquid();
        chemicalContaminant.displayName = LocHelper.GetLocalizedMechanic("liquid_chemical_contaminant");
        chemicalContaminant.SetIdentifier(LIQUID_CHEMICAL_CONTAMINANT);
        chemicalContaminant.baseMaxPurityFromMachine = 16;
        chemicalContaminant.basePurifierRemoveAmount = 3000;
        chemicalContaminant.particleSize = 2;
        chemicalContaminant.color = "7ab053";
        chemicalContaminant.colorMultiplier = 6;
        list.Add(chemicalContaminant);

        Liquid physicalContaminant = new Liquid();
        physicalContaminant.displayName = LocHelper.GetLocalizedMechanic("liquid_physical_contaminant");
        physicalContaminant.SetIdentifier(LIQUID_PHYSICAL_CONTAMINANT);
        physicalContaminant.baseMaxPurityFromMachine = 7;
        physicalContaminant.basePurifierRemoveAmount = 5000;
        physicalContaminant.particleSize = 100;
        // Filter-specific
        physicalContaminant.filterMinimumPurity = 0.0016;
        physicalContaminant.filterVolumeRemoved = 1500;
        physicalContaminant.color = "44464c";
        list.Add(physicalContaminant);

        Liquid mineral = new Liquid();
        mineral.displayName = LocHelper.GetLocalizedMechanic("liquid_mineral");
        mineral.SetIdentifier(LIQUID_MINERAL);
        mineral.baseMaxPurityFromMachine = 7;
        mineral.basePurifierRemoveAmount = 5000;
        mineral.particleSize = 30;
        // Filter-specific
        mineral.filterMinimumPurity = 0.0016;
        mineral.filterDurabilityUsage = 1;
        mineral.filterVolumeRemoved = 2000;
        mineral.color = "44464c";
        list.Add(mineral);

        Liquid dreamCapMush = new Liquid();
        dreamCapMush.displayName = LocHelper.GetLocalizedMechanic("liquid_dream_cap_mush");
        dreamCapMush.SetIdentifier(LIQUID_DREAM_CAP_MUSH);
        dreamCapMush.baseMaxPurityFromMachine = 12;
        dreamCapMush.basePurifierRemoveAmount = 4000;
        dreamCapMush.particleSize = 200;
        dreamCapMush.euphoria = 0.04;
        dreamCapMush.color = "955c4b";
        list.Add(dreamCapMush);

        Liquid dreamCapExtract = new Liquid();
        dreamCapExtract.displayName = LocHelper.GetLocalizedMechanic("liquid_dream_cap_extract");
        dreamCapExtract.SetIdentifier(LIQUID_DREAM_CAP_EXTRACT);
        dreamCapExtract.baseMaxPurityFromMachine = 12;
        dreamCapExtract.basePurifierRemoveAmount = 4000;
        dreamCapExtract.particleSize = 5;
        dreamCapExtract.euphoria = 1;
        dreamCapExtract.color = "bb8a65";
        list.Add(dreamCapExtract);

        Liquid plantMatter = new Liquid();
        plantMatter.displayName = LocHelper.GetLocalizedMechanic("liquid_plant_matter");
        plantMatter.SetIdentifier(LIQUID_PLANT_MATTER);
        plantMatter.baseMaxPurityFromMachine = 12;
        plantMatter.basePurifierRemoveAmount = 4000;
        plantMatter.particleSize = 200;
        plantMatter.color = "4d5438";
        list.Add(plantMatter);

        Liquid alcohol = new Liquid();
        alcohol.displayName = LocHelper.GetLocalizedMechanic("liquid_alcohol");
        alcohol.SetIdentifier(LIQUID_ALCOHOL);
        alcohol.baseMaxPurityFromMachine = 12;
        alcohol.basePurifierRemoveAmount = 4000;
        alcohol.particleSize = 10;
        alcohol.SetBoilingPoint(78.37);
        alcohol.color = "ffffff";
        list.Add(alcohol);

        Liquid caffeine = new Liquid();
        caffeine.displayName = LocHelper.GetLocalizedMechanic("liquid_caffeine");
        caffeine.SetIdentifier(LIQUID_CAFFEINE);
        caffeine.baseMaxPurityFromMachine = 12;
        caffeine.basePurifierRemoveAmount = 4000;
        caffeine.particleSize = 5;
        caffeine.color = "7d4f4a";
        list.Add(caffeine);

        Liquid protein = new Liquid();
        protein.displayName = LocHelper.GetLocalizedMechanic("liquid_protein");
        protein.SetIdentifier(LIQUID_PROTEIN);
        protein.baseMaxPurityFromMachine = 12;
        protein.basePurifierRemoveAmount = 4000;
        protein.particleSize = 5;
        list.Add(protein);

        Liquid fat = new Liquid();
        fat.displayName = LocHelper.GetLocalizedMechanic("liquid_fat_oil");
        fat.SetIdentifier(LIQUID_FAT);
        fat.baseMaxPurityFromMachine = 12;
        fat.basePurifierRemoveAmount = 4000;
        fat.particleSize = 5;
        list.Add(fat);

        Liquid starch = new Liquid();
        starch.displayName = LocHelper.GetLocalizedMechanic("liquid_starch");
        starch.SetIdentifier(LIQUID_STARCH);
        starch.baseMaxPurityFromMachine = 12;
        starch.basePurifierRemoveAmount = 4000;
        starch.particleSize = 5;
        list.Add(starch);

        Liquid sugar = new Liquid();
        sugar.displayName = LocHelper.GetLocalizedMechanic("liquid_sugar");
        sugar.SetIdentifier(LIQUID_SUGAR);
        sugar.baseMaxPurityFromMachine = 12;
        sugar.basePurifierRemoveAmount = 4000;
        sugar.particleSize = 5;
        list.Add(sugar);

        Liquid coffeeMush = new Liquid();
        coffeeMush.displayName = LocHelper.GetLocalizedMechanic("liquid_coffee_bean_mush");
        coffeeMush.SetIdentifier(LIQUID_COFFEE_MUSH);
        coffeeMush.baseMaxPurityFromMachine = 12;
        coffeeMush.basePurifierRemoveAmount = 4000;
        coffeeMush.particleSize = 200;
        coffeeMush.color = "4a2f38";
        list.Add(coffeeMush);

        Liquid contraceptive = new Liquid();
        contraceptive.displayName = LocHelper.GetLocalizedMechanic("liquid_contraceptive_hormones");
        contraceptive.SetIdentifier(LIQUID_CONTRACEPTIVE);
        contraceptive.baseMaxPurityFromMachine = 12;
        contraceptive.basePurifierRemoveAmount = 4000;
        contraceptive.particleSize = 5;
        list.Add(contraceptive);

        Liquid zyanide = new Liquid();
        zyanide.displayName = LocHelper.GetLocalizedMechanic("liquid_zyanide");
        zyanide.SetIdentifier(LIQUID_ZYANIDE);
        zyanide.baseMaxPurityFromMachine = 12;
        zyanide.basePurifierRemoveAmount = 4000;
        zyanide.particleSize = 5;
        zyanide.lethality = 1.66;
        zyanide.color = "275654";
        list.Add(zyanide);

        Liquid nightmareExtract = new Liquid();
        nightmareExtract.displayName = LocHelper.GetLocalizedMechanic("liquid_nightmare_extract");
        nightmareExtract.SetIdentifier(LIQUID_NIGHTMARE_EXTRACT);
        nightmareExtract.baseMaxPurityFromMachine = 12;
        nightmareExtract.basePurifierRemoveAmount = 4000;
        nightmareExtract.particleSize = 5;
        nightmareExtract.lethality = 4;
        nightmareExtract.euphoria = 0.25;
        nightmareExtract.color = "9c3738";
        nightmareExtract.colorMultiplier = 4;
        list.Add(nightmareExtract);

        Liquid nightmareCapMush = new Liquid();
        nightmareCapMush.displayName = LocHelper.GetLocalizedMechanic("liquid_nightmare_cap_mush");
        nightmareCapMush.SetIdentifier(LIQUID_NIGHTMARE_CAP_MUSH);
        nightmareCapMush.baseMaxPurityFromMachine = 12;
        nightmareCapMush.basePurifierRemoveAmount = 4000;
        nightmareCapMush.particleSize = 200;
        nightmareCapMush.lethality = 0.6;
        nightmareCapMush.euphoria = 0.1;
        nightmareCapMush.color = "74313b";
        nightmareCapMush.colorMultiplier = 4;
        list.Add(nightmareCapMush);

        Liquid chlorine = new Liquid();
        chlorine.displayName = LocHelper.GetLocalizedMechanic("liquid_chlorine");
        chlorine.SetIdentifier(LIQUID_CHLORINE);
        chlorine.baseMaxPurityFromMachine = 12;
        chlorine.basePurifierRemoveAmount = 4000;
        chlorine.particleSize = 5;
        chlorine.color = "84a251";
        list.Add(chlorine);

        Liquid synaprest = new Liquid();
        synaprest.displayName = LocHelper.GetLocalizedMechanic("liquid_synaprest");
        synaprest.SetIdentifier(LIQUID_SYNAPREST);
        synaprest.baseMaxPurityFromMachine = 12;
        synaprest.basePurifierRemoveAmount = 4000;
        synaprest.particleSize = 5;
        synaprest.color = "79746e";
        list.Add(synaprest);

        Liquid fanta = new Liquid();
        fanta.displayName = LocHelper.GetLocalizedMechanic("liquid_fanta");
        fanta.SetIdentifier(LIQUID_FANTA);
        fanta.baseMaxPurityFromMachine = 12;
        fanta.basePurifierRemoveAmount = 4000;
        fanta.particleSize = 5;
        fanta.euphoria = 10;
        fanta.lethality = 2;
        fanta.color = "a272ac";
        list.Add(fanta);

        Liquid methylol = new Liquid();
        methylol.displayName = LocHelper.GetLocalizedMechanic("liquid_n_methylol_base");
        methylol.SetIdentifier(LIQUID_METHYLOL);
        methylol.baseMaxPurityFromMachine = 12;
        methylol.basePurifierRemoveAmount = 4000;
        methylol.particleSize = 5;
        methylol.color = "355271";
        list.Add(methylol);

        Liquid reducingAgent = new Liquid();
        reducingAgent.displayName = LocHelper.GetLocalizedMechanic("liquid_reducing_agent");
        reducingAgent.SetIdentifier(LIQUID_REDUCING_AGENT);
        reducingAgent.baseMaxPurityFromMachine = 12;
        reducingAgent.basePurifierRemoveAmount = 4000;
        reducingAgent.particleSize = 5;
        reducingAgent.color = "67aaa5";
        list.Add(reducingAgent);

        Liquid acid = new Liquid();
        acid.displayName = LocHelper.GetLocalizedMechanic("liquid_acid");
        acid.SetIdentifier(LIQUID_ACID);
        acid.baseMaxPurityFromMachine = 12;
        acid.basePurifierRemoveAmount = 4000;
        acid.particleSize = 5;
        acid.lethality = 0.1;
        acid.color = "7ab053";
        list.Add(acid);

        Liquid basse = new Liquid();
        basse.displayName = LocHelper.GetLocalizedMechanic("liquid_base");
        basse.SetIdentifier(LIQUID_BASE);
        basse.baseMaxPurityFromMachine = 12;
        basse.basePurifierRemoveAmount = 4000;
        basse.particleSize = 5;
        basse.lethality = 0.1;
        basse.color = "67aaa5";
        list.Add(basse);

        Liquid stabilizingAgent = new Liquid();
        stabilizingAgent.displayName = LocHelper.GetLocalizedMechanic("liquid_stabilizing_agent");
        stabilizingAgent.SetIdentifier(LIQUID_STABILIZING_AGENT);
        stabilizingAgent.baseMaxPurityFromMachine = 12;
        stabilizingAgent.basePurifierRemoveAmount = 4000;
        stabilizingAgent.particleSize = 5;
        stabilizingAgent.color = "8abfbb";
        list.Add(stabilizingAgent);

        Liquid debris = new Liquid();
        debris.displayName = LocHelper.GetLocalizedMechanic("liquid_insoluble_debris");
        debris.SetIdentifier(LIQUID_DEBRIS);
        debris.baseMaxPurityFromMachine = 0;
        debris.basePurifierRemoveAmount = 6000;
        debris.particleSize = 200;
        debris.color = "44464c";
        list.Add(debris);

        Liquid lipobondAgent = new Liquid();
        lipobondAgent.displayName = LocHelper.GetLocalizedMechanic("liquid_lipobond_agent");
        lipobondAgent.SetIdentifier(LIQUID_LIPOBOND_AGENT);
        lipobondAgent.baseMaxPurityFromMachine = 12;
        lipobondAgent.basePurifierRemoveAmount = 4000;
        lipobondAgent.particleSize = 5;
        lipobondAgent.SetBoilingPoint(55);
        lipobondAgent.color = "cc7755";
        list.Add(lipobondAgent);

        Liquid livestockSteroid = new Liquid();
        livestockSteroid.displayName = LocHelper.GetLocalizedMechanic("liquid_livestock_steroid");
        livestockSteroid.SetIdentifier(LIQUID_LIVESTOCK_STEROID);
        livestockSteroid.baseMaxPurityFromMachine = 12;
        livestockSteroid.basePurifierRemoveAmount = 4000;
        // Setting a positive metabolism rate is what puts this entry into IngestableLiquids.
        livestockSteroid.metabolismRatePerDay = 5;
        livestockSteroid.particleSize = 5;
        livestockSteroid.color = "ffcc00";
        list.Add(livestockSteroid);
        // The callbacks are attached after list.Add. This still takes effect because the list
        // holds a reference to this same object.
        livestockSteroid.OnEnterSystem = (GameItem animal) =>
        {
            // Items without the animal tag are ignored, both on entering and on leaving.
            if (!animal.IsTag("ANIMAL_ITEM_TAG"))
            {
                return;
            }

            // Bonuses are fractions: growth rate +20%, immunity −40% and hunger rate +25%.
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_GROWTH_RATE_TAG", 0.20f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_IMMUNITY_TAG", -0.40f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_HUNGER_RATE_TAG", 0.25f);
        };

        livestockSteroid.OnLeftSystem = (GameItem animal) =>
        {
            if (!animal.IsTag("ANIMAL_ITEM_TAG"))
            {
                return;
            }

            // Exact negatives of the entry bonuses, so the animal's growth, immunity and hunger
            // values return to where they were before.
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_GROWTH_RATE_TAG", -0.20f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_IMMUNITY_TAG", 0.40f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_HUNGER_RATE_TAG", -0.25f);
        };

        Liquid livestockImmunityBoost = new Liquid();
        livestockImmunityBoost.displayName = LocHelper.GetLocalizedMechanic("liquid_livestock_immunity");
        livestockImmunityBoost.SetIdentifier(LIQUID_LIVESTOCK_IMMUNITY);
        livestockImmunityBoost.baseMaxPurityFromMachine = 12;
        livestockImmunityBoost.basePurifierRemoveAmount = 4000;
        livestockImmunityBoost.metabolismRatePerDay = 5;
        livestockImmunityBoost.particleSize = 5;
        livestockImmunityBoost.color = "00ccff";
        list.Add(livestockImmunityBoost);
        livestockImmunityBoost.OnEnterSystem = (GameItem animal) =>
        {
            if (!animal.IsTag("ANIMAL_ITEM_TAG"))
            {
                return;
            }

            // Immunity rises by 75% and hunger rate by 25%. Unlike the steroid, growth rate is
            // left unchanged.
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_IMMUNITY_TAG", 0.75f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_HUNGER_RATE_TAG", 0.25f);
        };

        livestockImmunityBoost.OnLeftSystem = (GameItem animal) =>
        {
            if (!animal.IsTag("ANIMAL_ITEM_TAG"))
            {
                return;
            }

            GeneticHelper.ModBonusPercent(animal, "ANIMAL_IMMUNITY_TAG", -0.75f);
            GeneticHelper.ModBonusPercent(animal, "ANIMAL_HUNGER_RATE_TAG", -0.25f);
        };

        Liquid wineExtract = new Liquid();
        wineExtract.displayName = LocHelper.GetLocalizedMechanic("liquid_wine_extract");
        wineExtract.SetIdentifier(LIQUID_WINE_EXTRACT);
        wineExtract.baseMaxPurityFromMachine = 12;
        wineExtract.basePurifierRemoveAmount = 4000;
        wineExtract.particleSize = 5;
        wineExtract.color = "955699";
        wineExtract.colorMultiplier = 150;
        list.Add(wineExtract);

        Liquid nomoreDesires = new Liquid();
        nomoreDesires.displayName = LocHelper.GetLocalizedMechanic("liquid_nomore");
        nomoreDesires.SetIdentifier(LIQUID_NOMORE);
        nomoreDesires.baseMaxPurityFromMachine = 12;
        nomoreDesires.basePurifierRemoveAmount = 4000;
        nomoreDesires.particleSize = 5;
        nomoreDesires.color = "d98cb3";
        list.Add(nomoreDesires);

        return list;
    }

    /// <summary>
    /// Uses indexer assignment rather than Add, so a repeated identifier would keep the last entry
    /// instead of throwing.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, Liquid> InitLiquidDict()
    {
        System.Collections.Generic.Dictionary<string, Liquid> dict = new System.Collections.Generic.Dictionary<string, Liquid>();
        foreach (Liquid liquid in Liquids)
        {
            dict[liquid.identifier] = liquid;
        }

        return dict;
    }

    public static string GetCurrentPartFromId(string identifier)
    {
        // An unknown identifier logs an error and returns null instead of throwing, so callers
        // must handle null. A null identifier makes ContainsKey throw ArgumentNullException.
        if (LiquidDict.ContainsKey(identifier))
        {
            return LiquidDict[identifier].currentPart;
        }
        else
        {
            Debug.LogError("Liquid with identifier " + identifier + " not found.");
            return null;
        }
    }

    /// <summary>
    /// Same lookup rule as GetCurrentPartFromId: an unknown id logs an error and yields null, and a
    /// null id throws.
    /// </summary>
    public static Liquid GetLiquidFromId(string identifier)
    {
        if (LiquidDict.ContainsKey(identifier))
        {
            return LiquidDict[identifier];
        }
        else
        {
            Debug.LogError("Liquid with identifier " + identifier + " not found.");
            return null;
        }
    }

    /// <summary>
    /// The cast truncates toward zero. For example, base 25 with multiplier 1.5 gives 37.5,
    /// returned as 37. A base of 0 yields 0 whatever the multiplier.
    /// </summary>
    public int GetMaxPurityFromMachine(double purityMultiplier)
    {
        return (int)(baseMaxPurityFromMachine * purityMultiplier);
    }

    /// <summary>
    /// Same truncation. Base 2000 with multiplier 0.75 gives 1500, and with 0.3333 gives 666.6,
    /// returned as 666.
    /// </summary>
    public int GetPurifierRemoveAmount(double amountMultiplier)
    {
        return (int)(basePurifierRemoveAmount * amountMultiplier);
    }

    /// <summary>
    /// Private, so within this class the boiling point and the evaporative flag are only set
    /// together.
    /// </summary>
    private void SetBoilingPoint(double temp)
    {
        boilingPoint = temp;
        isEvaporative = true;
    }

    /// <summary>
    /// ToUpperInvariant keeps the derived tag names independent of the current culture, e.g.
    /// dream_cap_mush gives PART_DREAM_CAP_MUSH and CURRENT_PART_DREAM_CAP_MUSH.
    /// </summary>
    private void SetIdentifier(string id)
    {
        identifier = id;
        part = "PART_" + id.ToUpperInvariant();
        currentPart = "CURRENT_PART_" + id.ToUpperInvariant();
    }

    /// <summary>
    /// Case-sensitive ordinal comparison against the identifier. A null id returns false.
    /// </summary>
    public bool IsLiquid(string id)
    {
        if (identifier.Equals(id))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sorts a hex colour into dark, blue or red. Input that is empty, fails to parse, is too dark,
    /// too grey or outside the two hue bands falls back to dark.
    /// </summary>
    public static string GetColorBase(string hexColor)
    {
        if (string.IsNullOrWhiteSpace(hexColor))
            return "dark";

        // The stored colours lack the '#' that ColorUtility needs for hex input, so it is
        // prepended here. A string that still fails to parse returns dark.
        if (!ColorUtility.TryParseHtmlString("#" + hexColor, out Color color))
            return "dark";

        // Pure white has zero saturation and would be caught as grey below, so it is mapped to
        // blue first. Only the all-lowercase and all-uppercase spellings match.
        if (hexColor.Equals("ffffff") || hexColor.Equals("FFFFFF"))
            return "blue";

        // h, s and v all come back in the range 0 to 1.
        Color.RGBToHSV(color, out float h, out float s, out float v);

        // It's dark
        if (v < 0.25f)
        {
            // v is the brightest channel, so a colour whose channels are all below about 64 of 255
            // ends here.
            return "dark";
        }

        // It's gray
        if (s < 0.25f)
        {
            // Low-saturation greys such as 44464c, with saturation about 0.11, end here even
            // though their value is above 0.25.
            return "dark";
        }

        // Convert hue to degrees
        float hueDeg = h * 360f;

        // For example, 67aaa5 has hue about 175 degrees, saturation about 0.39 and value about
        // 0.67, so it returns blue.
        if (hueDeg >= 170f && hueDeg <= 260f)
            return "blue";

        // The red band wraps around 0: hues from 0 to 60 and from 330 to 360. For example, 955c4b
        // has hue about 14 degrees and returns red.
        if (hueDeg <= 60f || hueDeg >= 330f)
            return "red";

        // Greens, purples and the gaps between the two bands land here, e.g. 7ab053 at about 95
        // degrees.
        return "dark";
    }
}
