/*
 * Registers the stock traits and implements the harvest hooks they use. Register builds each trait
 * with chained setters and adds them in a fixed order, which becomes the order
 * PlantTraitRegistry.All lists them. Most traits come as a positive and negative pair that share
 * an exclusive group and use stat percents of opposite sign. Production traits are built by one
 * factory from a liquid id, an amount and a complexity. The hooks change tags on the produced
 * item, and the two public Load methods rebuild food type and taste from those persisted tags when
 * an item is loaded.
 */
using UnityEngine;

/// <summary>
/// The stock character traits.
/// </summary>
public static class PlantTraitList {
    public const string EDIBLE = "edible";
    public const string FAST_GROWER = "fast_grower";
    public const string SLOW_GROWER = "slow_grower";
    public const string BOUNTIFUL = "bountiful";
    public const string SPARSE = "sparse";
    public const string PERENNIAL = "perennial";
    public const string PURIFYING = "purifying";
    public const string POLLUTING = "polluting";
    public const string DENSE = "dense";
    public const string HARDY = "hardy";
    public const string FRAIL = "frail";
    public const string DROUGHT_RESISTANT = "drought_resistant";
    public const string THIRSTY = "thirsty";
    public const string DELICIOUS = "delicious";
    public const string UNAPPETIZING = "unappetizing";
    public const string NUTRITIOUS = "nutritious";
    public const string NUTRIENT_POOR = "nutrient_poor";
    public const string FERTILE = "fertile";
    public const string INFERTILE = "infertile";
    public const string POTENT = "potent";
    public const string WEAK = "weak";
    public const string SIMPLE_GENOME = "simple_genome";
    public const string COMPLEX_GENOME = "complex_genome";

    // Prefix a content pack can mint production traits under.
    public const string PRODUCTION_PREFIX = "production_";
    /// <summary>
    /// For example, caffeine becomes production_caffeine, the id the Production factory gives its
    /// trait.
    /// </summary>
    public static string ProductionId(string liquidId) { return PRODUCTION_PREFIX + liquidId; }
    /// <summary>
    /// When this module is present at harvest, the dream cap infusion is skipped entirely.
    /// </summary>
    public const string NEUTRALIZER_MODULE_ID = "farm_module_dream_cap";
    public const string NIGHTMARE_MODULE_ID = "farm_module_nightmare_cap";

    /// <summary>
    /// Per-rank genome surcharge: Complex Genome adds 4 per rank, and Simple Genome subtracts 4.
    /// </summary>
    public const int GENOME_COMPLEXITY_PER_RANK = 4;

    public const string TASTE_FEATURE_ID = "plant_taste";
    // Marks an item as edible produce.
    public const string EDIBLE_PRODUCE_TAG = "PLANT_EDIBLE_PRODUCE_TAG";
    public const string TASTE_PERCENT_INT = "PLANT_TASTE_PERCENT_INT";   // signed, percent to price
    public const string TASTE_DISPLAY_STRING = "PLANT_TASTE_DISPLAY_STRING"; // trait id

    public const float FAST_GROWER_PERCENT = 25f;
    public const float BOUNTIFUL_PERCENT = 20f;
    public const float DROUGHT_RESISTANT_PERCENT = -25f;
    public const float HARDY_PERCENT = -30f;
    public const float DELICIOUS_PRICE_PERCENT = 15f;
    public const float NUTRITIOUS_PERCENT = 25f;
    public const float PERENNIAL_HARVEST_PERCENT = -25f;
    public const float PERENNIAL_GROWTH_PERCENT = -20f;
    public const float PERENNIAL_SEED_PERCENT = -50f;
    public const float DENSE_PERCENT = 25f;              // harvested items last this much longer
    public const string GROUP_FIBRE = "fibre";
    public const float PRODUCTION_CAFFEINE_ML = 2f;      // per item at rank 1, times the rank scale
    public const float PRODUCTION_DREAM_CAP_MUSH_ML = 2f;
    public const float PRODUCTION_COFFEE_MUSH_ML = 10f;  // per item, at rank 1
    /// <summary>
    /// Passed to ContrabandHelper for dream cap produce; the other production traits use 0, which
    /// means no contraband marking.
    /// </summary>
    public const int DREAM_CAP_CONTRABAND_LEVEL = 2;

    public const string GROUP_GROWTH = "growth";
    public const string GROUP_YIELD = "yield";
    public const string GROUP_TASTE = "taste";
    public const string GROUP_WATER = "water";
    public const string GROUP_RESILIENCE = "resilience";
    public const string GROUP_NUTRITION = "nutrition";
    public const string GROUP_SEEDS = "seeds";
    public const string GROUP_GENOME = "genome";
    public const string GROUP_WATER_QUALITY = "water_quality";

    public const float FERTILE_PERCENT = 25f;
    public const string GROUP_POTENCY = "potency";
    public const float POTENT_PERCENT = 25f;              // both ways
    public const int EDIBLE_CALORIES = 100;

    public static void Register() {
        // Edible uses its own id as its exclusive group; its hook turns non-food produce into food
        // with 100 calories.
        PlantTraitRegistry.Add(new PlantTrait(EDIBLE, "Edible", 2, "Everything this plant produces can be eaten.")
            .Exclusive(EDIBLE)
            .OnHarvestItem(MakeEdible));
        PlantTraitRegistry.Add(new PlantTrait(NUTRITIOUS, "Nutritious", 3, "Produce carries more calories.")
            .Stat(PlantStat.CALORIES, NUTRITIOUS_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_NUTRITION)
            .OnHarvestItem(ScaleCalories));
        PlantTraitRegistry.Add(new PlantTrait(NUTRIENT_POOR, "Nutrient-Poor", -2, "Produce carries fewer calories.")
            .Stat(PlantStat.CALORIES, -NUTRITIOUS_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_NUTRITION)
            .OnHarvestItem(ScaleCalories));
        PlantTraitRegistry.Add(new PlantTrait(FAST_GROWER, "Fast Grower", 4, "Grows faster.")
            .Stat(PlantStat.GROWTH_SPEED, FAST_GROWER_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_GROWTH));
        PlantTraitRegistry.Add(new PlantTrait(SLOW_GROWER, "Slow Grower", -3, "Grows slower.")
            .Stat(PlantStat.GROWTH_SPEED, -FAST_GROWER_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_GROWTH));
        PlantTraitRegistry.Add(new PlantTrait(BOUNTIFUL, "Bountiful", 4, "Yields more produce.")
            .Stat(PlantStat.HARVEST_QUANTITY, BOUNTIFUL_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_YIELD));
        PlantTraitRegistry.Add(new PlantTrait(SPARSE, "Sparse", -3, "Yields less produce.")
            .Stat(PlantStat.HARVEST_QUANTITY, PERENNIAL_GROWTH_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_YIELD));
        // Delicious and Unappetizing have no stat entry. Their effect is the taste percent written
        // at harvest, and Describe shows that same ranked percent, rounded.
        PlantTraitRegistry.Add(new PlantTrait(DELICIOUS, "Delicious", 3, "Edible produce sells for more.")
            .Unlimited()
            .Exclusive(GROUP_TASTE)
            .Describe(rank => PlantGeneticsText.EffectSellPrice(SignedPercent(PlantGeneticsHelper.RankedPercent(DELICIOUS_PRICE_PERCENT, rank))))
            .OnHarvestItem(ctx => AddTasteFeature(ctx, DELICIOUS, DELICIOUS_PRICE_PERCENT)));
        PlantTraitRegistry.Add(new PlantTrait(UNAPPETIZING, "Unappetizing", -2, "Edible produce sells for less.")
            .Unlimited()
            .Exclusive(GROUP_TASTE)
            .Describe(rank => PlantGeneticsText.EffectSellPrice(SignedPercent(PlantGeneticsHelper.RankedPercent(-DELICIOUS_PRICE_PERCENT, rank))))
            .OnHarvestItem(ctx => AddTasteFeature(ctx, UNAPPETIZING, -DELICIOUS_PRICE_PERCENT)));
        PlantTraitRegistry.Add(new PlantTrait(DROUGHT_RESISTANT, "Drought Resistant", 2, "Drinks less water.")
            .Stat(PlantStat.WATER_USE, DROUGHT_RESISTANT_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_WATER));
        PlantTraitRegistry.Add(new PlantTrait(THIRSTY, "Thirsty", -1, "Drinks more water.")
            .Stat(PlantStat.WATER_USE, -DROUGHT_RESISTANT_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_WATER));
        PlantTraitRegistry.Add(new PlantTrait(HARDY, "Hardy", 3, "Less sensitive to contaminants in the water.")
            .Stat(PlantStat.CONTAMINANT_SENSITIVITY, HARDY_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_RESILIENCE));
        PlantTraitRegistry.Add(new PlantTrait(FRAIL, "Frail", -2, "More sensitive to contaminants in the water.")
            .Stat(PlantStat.CONTAMINANT_SENSITIVITY, -HARDY_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_RESILIENCE));
        // Offered only for crops that return seeds, as judged by the crop requirement.
        PlantTraitRegistry.Add(new PlantTrait(FERTILE, "Fertile", 2, "Gives back more seeds when harvested.")
            .Stat(PlantStat.SEED_YIELD, FERTILE_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_SEEDS)
            .RequiresCrop(plant => plant.returnsSeeds));
        PlantTraitRegistry.Add(new PlantTrait(INFERTILE, "Infertile", -1, "Gives back fewer seeds when harvested.")
            .Stat(PlantStat.SEED_YIELD, -FERTILE_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_SEEDS)
            .RequiresCrop(plant => plant.returnsSeeds));
        // Locked genome traits cost no complexity themselves; instead they shift the genome by 4
        // per rank through the offset.
        PlantTraitRegistry.Add(new PlantTrait(SIMPLE_GENOME, "Simple Genome", 0, "An uncomplicated genome: edits are easier.")
            .ComplexityOffset(-GENOME_COMPLEXITY_PER_RANK)
            .Unlimited()
            .Exclusive(GROUP_GENOME)
            .Locked());
        PlantTraitRegistry.Add(new PlantTrait(COMPLEX_GENOME, "Complex Genome", 0, "A tangled genome: edits are harder.")
            .ComplexityOffset(GENOME_COMPLEXITY_PER_RANK)
            .Unlimited()
            .Exclusive(GROUP_GENOME)
            .Locked());
        // Like Edible, Perennial never calls Unlimited, so it keeps maxRank 1; its three stat
        // entries give up harvest, growth and seeds in exchange for regrowth.
        PlantTraitRegistry.Add(new PlantTrait(PERENNIAL, "Perennial", 5, "Survives its harvest and fruits again.")
            .Perennial()
            .Stat(PlantStat.HARVEST_QUANTITY, PERENNIAL_HARVEST_PERCENT)
            .Stat(PlantStat.GROWTH_SPEED, PERENNIAL_GROWTH_PERCENT)
            .Stat(PlantStat.SEED_YIELD, PERENNIAL_SEED_PERCENT)
            .IncompatibleWith(INFERTILE));
        // On each grow tick, reads the machine's water slot item and passes it, with the rank, to
        // PlantWaterQuality.
        PlantTraitRegistry.Add(new PlantTrait(PURIFYING, "Purifying", 3, "Cleans the water it grows in.")
            .Unlimited()
            .Exclusive(GROUP_WATER_QUALITY)
            .OnGrowTick((seed, hydroponic, rank) =>
                PlantWaterQuality.Purify(MachineHydroponic.GetWaterSlotItem(hydroponic), rank))
            .Describe(PlantWaterQuality.DescribePurifying));
        PlantTraitRegistry.Add(new PlantTrait(POLLUTING, "Polluting", -2, "Fouls the water it grows in.")
            .Unlimited()
            .Exclusive(GROUP_WATER_QUALITY)
            .OnGrowTick((seed, hydroponic, rank) =>
                PlantWaterQuality.Pollute(MachineHydroponic.GetWaterSlotItem(hydroponic), rank))
            .Describe(PlantWaterQuality.DescribePolluting));
        // Dense rescales durability only on items that already carry a durability tag.
        PlantTraitRegistry.Add(new PlantTrait(DENSE, "Dense", 3, "Harvested items last longer.")
            .Stat(PlantStat.DURABILITY, DENSE_PERCENT)
            .Unlimited()
            .Exclusive(GROUP_FIBRE)
            .RequiresCrop(plant => plant.producesDurableGoods)
            .OnHarvestItem(ScaleDurability));
        // Each infuses its own liquid, so one of each stacks without fighting.
        PlantTraitRegistry.Add(Production("caffeine", PRODUCTION_CAFFEINE_ML, 3));
        PlantTraitRegistry.Add(Production("coffee_mush", PRODUCTION_COFFEE_MUSH_ML, 2));
        // Dream cap production carries a neutralizer module and a contraband level, and converts
        // to nightmare cap mush when the nightmare module is present.
        PlantTraitRegistry.Add(Production("dream_cap_mush", PRODUCTION_DREAM_CAP_MUSH_ML, 4, NEUTRALIZER_MODULE_ID, DREAM_CAP_CONTRABAND_LEVEL)
            .ConvertedBy(NIGHTMARE_MODULE_ID, "nightmare_cap_mush"));
        // Potent and Weak rescale liquids already on the produce, so they are offered only for
        // seeds that have an active liquid, and they also act on seed produce.
        PlantTraitRegistry.Add(new PlantTrait(POTENT, "Potent", 3, "More of every active ingredient.")
            .Unlimited()
            .Exclusive(GROUP_POTENCY)
            .AppliesToSeedProduce()
            .RequiresSeed(PlantGeneticsHelper.HasActiveLiquid)
            .OnHarvestItem(ctx => ScaleActives(ctx, POTENT_PERCENT))
            .Describe(rank => PlantGeneticsText.EffectActiveIngredients(SignedPercent(PlantGeneticsHelper.RankedPercent(POTENT_PERCENT, rank)))));
        PlantTraitRegistry.Add(new PlantTrait(WEAK, "Weak", -2, "Less of every active ingredient.")
            .Unlimited()
            .Exclusive(GROUP_POTENCY)
            .AppliesToSeedProduce()
            .RequiresSeed(PlantGeneticsHelper.HasActiveLiquid)
            .OnHarvestItem(ctx => ScaleActives(ctx, -POTENT_PERCENT))
            .Describe(rank => PlantGeneticsText.EffectActiveIngredients(SignedPercent(PlantGeneticsHelper.RankedPercent(-POTENT_PERCENT, rank)))));
    }

    /// <summary>
    /// Builds a production trait with id production_&lt;liquid&gt;. The English name used in
    /// display text is looked up from Liquid on every call, falling back to the raw liquid id when
    /// no liquid matches. The description uses the contraband variant whenever contrabandLevel is
    /// positive. Amounts are formatted with one optional decimal, so 4.0 shows as 4 and 3.14 as
    /// 3.1.
    /// </summary>
    private static PlantTrait Production(string liquidId, float mlAtRankOne, int complexity, string neutralizerModuleId = null, int contrabandLevel = 0) {
        string english() { Liquid liquid = Liquid.GetLiquidFromId(liquidId); return liquid == null ? liquidId : liquid.displayName; }
        return new PlantTrait(ProductionId(liquidId), liquidId + " Production", complexity)
            .Named(() => PlantGeneticsText.ProductionName(english()),
                   () => PlantGeneticsText.ProductionDescription(english()))
            .Infuses(liquidId)
            .Unlimited()
            .AppliesToSeedProduce()
            .OnHarvestItem(ctx => Infuse(ctx, liquidId, mlAtRankOne, neutralizerModuleId, contrabandLevel))
            .Describe(rank => contrabandLevel > 0
                ? PlantGeneticsText.EffectProductionContraband(ProducedMl(mlAtRankOne, rank).ToString("0.#"), english())
                : PlantGeneticsText.EffectProduction(ProducedMl(mlAtRankOne, rank).ToString("0.#"), english()));
    }

    /// <summary>
    /// The rank-1 amount in millilitres times PlantGeneticsHelper.RankScale for the rank.
    /// </summary>
    private static float ProducedMl(float mlAtRankOne, int rank) {
        return mlAtRankOne * PlantGeneticsHelper.RankScale(rank);
    }

    /// <summary>
    /// Rounds to a whole percent and prefixes + for zero and positive values: 15.4 gives +15%, -15
    /// gives -15%, and 0 gives +0%.
    /// </summary>
    private static string SignedPercent(float percent) {
        int rounded = Mathf.RoundToInt(percent);
        return (rounded >= 0 ? "+" : "") + rounded + "%";
    }

    /// <summary>
    /// Harvest hook for production traits; writes the ranked amount into the item in microlitres,
    /// so 2 ml becomes 2000.
    /// </summary>
    private static void Infuse(PlantTraitContext ctx, string liquidId, float mlAtRankOne, string neutralizerModuleId, int contrabandLevel) {
        GameItem item = ctx.item;

        // A present neutralizer cancels the whole infusion, including the contraband marking
        // further down.
        if (neutralizerModuleId != null && ctx.HasModule(neutralizerModuleId)) return;

        // A module swaps the infused liquid (nightmare instead of dream).
        foreach ((string, string) conversion in ctx.trait.conversions) {
            // The first conversion whose module is present wins, and later conversions are
            // ignored.
            if (!ctx.HasModule(conversion.Item1)) continue;

            liquidId = conversion.Item2;
            break;
        }

        // The chemical state is initialised only once, so a second production trait on the same
        // item adds to the existing contents instead of resetting them.
        if (!item.IsTag("CHEM_ITEM_TAG")) ChemicalHelper.InitChemItem(item, true, false);
        ChemicalHelper.AddChemContentUL(item, liquidId, Mathf.RoundToInt(ProducedMl(mlAtRankOne, ctx.rank) * 1000f));

        // The contraband level still applies after a conversion, so nightmare cap mush is marked
        // at the dream cap level.
        if (contrabandLevel > 0 && !item.IsTag("CONTRABAND_ITEM_TAG")) ContrabandHelper.InitContrabandItem(item, contrabandLevel);
    }

    private static void ScaleActives(PlantTraitContext ctx, float percentAtRankOne) {
        // A ranked percent of 25 gives ×1.25, so an active tag of 400 becomes 500; -25 gives
        // ×0.75, so 400 becomes 300.
        float multiplier = 1 + ctx.RankedPercent(percentAtRankOne) / 100f;

        foreach (string tag in ctx.activeLiquids) {
            // Each tag is translated through Liquid.GetCurrentPartFromId, and only liquids the
            // item already carries are rescaled; none are added.
            string liquid = Liquid.GetCurrentPartFromId(tag);
            if (ctx.item.IsTag(liquid)) ctx.item.ModifyTag(liquid, state => state.Enable().SetInt(Mathf.RoundToInt(state.GetInt() * multiplier)));
        }
    }

    private static void ScaleDurability(PlantTraitContext ctx) {
        GameItem item = ctx.item;
        if (!item.IsTag("DURABILITY_TAG")) return;

        // With a durability stat percent of 25, a maximum of 80 becomes 100, and the result never
        // drops below 1.
        float multiplier = 1 + ctx.trait.GetStatPercent(PlantStat.DURABILITY, ctx.rank) / 100f;
        int durability = Mathf.Max(1, Mathf.RoundToInt(DurabilityHelper.GetMaxDurability(item) * multiplier));
        // All three durability values are set to the new figure, so the item comes out at full
        // durability.
        DurabilityHelper.SetDurability(item, durability, durability, durability);
    }

    private static void MakeEdible(PlantTraitContext ctx) {
        GameItem item = ctx.item;
        // Produce already typed as food keeps its own setup.
        if (item.IsGameItemType("FOOD")) return;

        // This persistent tag is what LoadEdibleProduce looks for to restore the food type after
        // loading.
        item.EnableTag(EDIBLE_PRODUCE_TAG, false);
        item.SetGameItemType("FOOD");
        FoodItemHelper.InitFoodItem(item, EDIBLE_CALORIES, false, false);
    }

    private static void ScaleCalories(PlantTraitContext ctx) {
        GameItem item = ctx.item;
        // Items without a calorie tag, such as non-food produce, are left untouched.
        if (!item.IsTag("CALORIE_VALUE_TAG")) return;
        float multiplier = 1 + ctx.trait.GetStatPercent(PlantStat.CALORIES, ctx.rank) / 100f;
        // 100 calories at -25 percent become 75, and a large penalty is held at 1.
        item.ModifyTag("CALORIE_VALUE_TAG", (state) => state.Enable().SetInt(Mathf.Max(1, Mathf.RoundToInt(state.GetInt() * multiplier))));
    }

    /// <summary>
    /// Load-time counterpart of MakeEdible; it initialises calories only when the tag is missing,
    /// so a saved, already scaled calorie value survives.
    /// </summary>
    public static void LoadEdibleProduce(GameItem item) {
        if (!item.IsTag(EDIBLE_PRODUCE_TAG)) return;

        item.SetGameItemType("FOOD");
        if (!item.IsTag("CALORIE_VALUE_TAG")) FoodItemHelper.InitFoodItem(item, EDIBLE_CALORIES, false, false);
    }

    private static void AddTasteFeature(PlantTraitContext ctx, string traitId, float percentAtRankOne) {
        GameItem item = ctx.item;
        if (!item.IsGameItemType("FOOD")) return; // only edible produce carries a taste

        // Rounded to a whole percent; a result that rounds to 0 records no taste at all.
        int percent = Mathf.RoundToInt(ctx.RankedPercent(percentAtRankOne));
        if (percent == 0) return;

        // The percent and trait id are stored as tags so LoadTasteFeature can rebuild the feature
        // later.
        item.ModifyTag(TASTE_PERCENT_INT, state => state.Enable().SetInt(percent));
        item.ModifyTag(TASTE_DISPLAY_STRING, state => state.Enable().SetString(traitId));
        SetTasteFeature(item, TasteDisplay(traitId), percent);
    }

    /// <summary>
    /// Falls back to the stored id when that trait is no longer registered.
    /// </summary>
    private static string TasteDisplay(string stored) {
        PlantTrait trait = PlantTraitRegistry.Get(stored);
        return trait == null ? stored : trait.displayName;
    }

    /// <summary>
    /// Without a stored percent, any stale taste feature is removed; otherwise it reads the id tag
    /// that AddTasteFeature writes alongside the percent.
    /// </summary>
    public static void LoadTasteFeature(GameItem item) {
        if (!item.IsTag(TASTE_PERCENT_INT)) {
            item.RemoveItemFeatureByID(TASTE_FEATURE_ID);
            return;
        }

        SetTasteFeature(item, TasteDisplay(item.GetTagReadonly(TASTE_DISPLAY_STRING).GetString()), item.GetTagReadonly(TASTE_PERCENT_INT).GetInt());
    }

    private static void SetTasteFeature(GameItem item, string display, int percent) {
        // Removing by id first keeps a single taste feature on the item when this is called again.
        item.RemoveItemFeatureByID(TASTE_FEATURE_ID);
        ItemFeature feature = new ItemFeature(ItemFeature.FeatureType.Normale);
        feature.identifier = TASTE_FEATURE_ID;
        feature.category = TASTE_FEATURE_ID;
        feature.valueStage = ItemFeature.ValueStage.Innate;
        feature.SetPublicDisplay(display);
        feature.SetActualDisplay(display);
        feature.isFeatureMatch = true;
        // The taste percent doubles as the feature's value modifier, the signed percent-to-price
        // noted on TASTE_PERCENT_INT.
        feature.SetValueModifier(percent);
        feature.SetPreExposedValueMod(percent, true);
        item.AddItemFeature(feature);
    }
}
