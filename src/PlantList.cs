/*
 * Defines the built-in crops and their harvest behaviour. Register adds seven plant definitions to
 * PlantRegistry, each with innate traits and a harvest callback, and two of them also get a
 * grow-tick callback. The harvest callbacks size their produce through PlantHarvest.SplitByHealth
 * or their own health bands, then emit items through the context. The Nutrifruit helpers read a
 * freed flag from the player's store data and set each Nutrifruit seed's sprite and value from
 * that flag and the seed's infertile trait. FreeNutrifruit sets the flag and reapplies this to
 * every emporium item.
 */
using System;
using UnityEngine;

public static class PlantList
{
    public const string NUTRIFRUIT_SEED = "nutrifruit_seed";

    public const string KOTTON_SEED = "kotton_seed";

    public const string DREAM_CAP_SEED = "dream_cap_seed";

    public const string COFFEE_BEAN = "coffee_bean";

    public const string FILLERWEED_SEED = "fillerweed_seed";

    public const string HYDROREED_SEED = "hydroreed_seed";

    public const string BLOOMBERRY_SEED = "bloomberry_seed";

    public const int FILLERWEED_MODULE_BONUS = 4;

    public const int NUTRIFRUIT_SEED_RETURN = 3;

    /// <summary>
    /// This is the rank given to Nutrifruit's innate infertile trait in Register. Any rank above 0
    /// counts as infertile in RefreshNutrifruitStrain.
    /// </summary>
    public const int NUTRIFRUIT_INFERTILE_RANK = 10;

    public const string NUTRIFRUIT_SEED_ATLAS = "Items/items_hydroponic_plant";

    public const string NUTRIFRUIT_FREED_SEED_SPRITE = "nutrifruit_modified_seed";

    /// <summary>
    /// NUTRIFRUIT_SEED_VALUE also serves as the roll threshold in RollBloomberryCondition, so
    /// changing it shifts that band too.
    /// </summary>
    public const int NUTRIFRUIT_SEED_VALUE = 40;

    public const int NUTRIFRUIT_FREED_SEED_VALUE = 8;

    public const int NUTRIFRUIT_OLD_SEED_VALUE = 4;

    public const int KOTTON_SECOND_SEED_CHANCE = 50;

    /// <summary>
    /// Registers each crop through a fluent builder. Bloomberry uses Refruit rather than
    /// ReturnsSeeds.
    /// </summary>
    public static void Register()
    {
        PlantRegistry.Add(new PlantDefinition(NUTRIFRUIT_SEED, "Nutrifruit", "nutrifruit", 23, 5).Nutriment(150, 100, 50).Water(100).ReturnsSeeds().Innate("complex_genome", 2).Innate("fast_grower", 2).Innate("nutritious", 1).Innate("bountiful", 2).Innate("hardy", 1).Innate("infertile", NUTRIFRUIT_INFERTILE_RANK)
            .OnHarvest(HarvestNutrifruit));
        PlantRegistry.Add(new PlantDefinition(KOTTON_SEED, "Kotton", "kotton_fiber", 32, 9).Nutriment(350, 150, 75).Contaminant(1.26).Water(176).ReturnsSeeds().Innate("bountiful", 3).Innate("thirsty", 2).Innate("frail", 2).Innate("slow_grower", 1)
            .OnHarvest(HarvestKotton));
        PlantRegistry.Add(new PlantDefinition(DREAM_CAP_SEED, "Dream Cap", "dream_cap", 28, 8).Nutriment(250, 75, 30).Contaminant(1.01).ReturnsSeeds().Innate(PlantTraitList.ProductionId("dream_cap_mush")).Innate("weak")
            .Innate("fertile").OnGrowTick(TickDreamCap).OnHarvest(HarvestDreamCap));
        PlantRegistry.Add(new PlantDefinition(COFFEE_BEAN, "Coffee", "coffee_bean", 21, 8).Nutriment(250, 75, 30).Contaminant(1.01).Innate(PlantTraitList.ProductionId("caffeine")).Innate(PlantTraitList.ProductionId("coffee_mush"))
            .Innate("potent").OnHarvest(HarvestCoffeeBean));
        PlantRegistry.Add(new PlantDefinition(FILLERWEED_SEED, "Fillerweed", "fillerweed", 11, 4).Nutriment(100, 100, 75).Contaminant(0.0).Water(287).ReturnsSeeds().Innate("simple_genome", 2).Innate("edible")
            .Innate("unappetizing").Innate("hardy", 3).Innate("bountiful", 2).Innate("fast_grower", 2).Innate("thirsty", 3).Innate("nutrient_poor", 2).OnHarvest(HarvestFillerweed));
        PlantRegistry.Add(new PlantDefinition(HYDROREED_SEED, "Hydroreed", "hydroreed", 18, 0).Nutriment(100, 100, 25).Contaminant(0.0).Water(20).ReturnsSeeds().DurableProduce().Innate("purifying", 4).Innate("dense")
            .Innate("hardy").OnGrowTick(TickHydroreed).OnHarvest(HarvestHydroreed));
        PlantRegistry.Add(new PlantDefinition(BLOOMBERRY_SEED, "Bloomberry", "bloomberry", 18, 8).Nutriment(200, 75, 50).Contaminant(1.25).Refruit(10).Innate("perennial")
            .Innate("edible").OnHarvest(HarvestBloomberry));
    }

    public static bool IsNutrifruitFreed()
    {
        // Returns false when the store or its client data is absent, so seeds then keep the
        // unfreed sprite and value.
        return PlayerStore.Instance != null && PlayerStore.Instance.storeClientData != null && PlayerStore.Instance.storeClientData.nutrifruitSeedsFreed;
    }

    public static void RefreshNutrifruitStrain(GameItem seed)
    {
        if (seed == null)
        {
            return;
        }
        if (HydroponicHelper.GetPlantId(seed) != NUTRIFRUIT_SEED)
        {
            return;
        }
        // A seed is infertile at any infertile rank above 0, so removing that trait moves a seed
        // to the freed strain once freeing has happened.
        bool infertile = PlantGeneticsHelper.GetTraitRank(seed, "infertile") > 0;
        // The freed sprite applies only to fertile seeds after freeing. In every other case the
        // sprite name equals the seed id constant, and it is set only when it differs.
        string spritePath = IsNutrifruitFreed() && !infertile ? NUTRIFRUIT_FREED_SEED_SPRITE : NUTRIFRUIT_SEED;
        if (seed.spritePath != spritePath)
        {
            seed.SetSpriteAndShape(NUTRIFRUIT_SEED_ATLAS, spritePath);
        }
        // Not freed gives 40. Freed gives 8 for fertile seeds and 4 for infertile ones.
        if (!IsNutrifruitFreed())
        {
            seed.unitValue = NUTRIFRUIT_SEED_VALUE;
            return;
        }
        seed.unitValue = infertile ? NUTRIFRUIT_OLD_SEED_VALUE : NUTRIFRUIT_FREED_SEED_VALUE;
    }

    public static void FreeNutrifruit()
    {
        if (PlayerStore.Instance == null)
        {
            return;
        }
        // The flag is set before the loop because RefreshNutrifruitStrain reads it, and that call
        // leaves items that are not Nutrifruit seeds untouched.
        PlayerStore.Instance.storeClientData.nutrifruitSeedsFreed = true;
        foreach (GameItem item in EmporiumEntry.Instance.GetAllItems())
        {
            RefreshNutrifruitStrain(item);
        }
    }

    private static void HarvestNutrifruit(PlantHarvestContext ctx)
    {
        // Three seeds are returned at any health. The produce count adds one per nutrifruit module
        // and is never reduced, and huge fruit is allowed but gated by the hydroponic's adjusted
        // quality.
        ctx.OutputById(NUTRIFRUIT_SEED, NUTRIFRUIT_SEED_RETURN);
        int count = ctx.harvestCount + ctx.CountModule("farm_module_nutrifruit");
        int ajustedQuality = ModuleHelper.GetAjustedQuality(ctx.hydroponic);
        PlantHarvest.SizeSplit split = PlantHarvest.SplitByHealth(count, ctx.health, false, true, ajustedQuality);
        PlantHarvest.OutputSplit(ctx, split, () => PreBuiltItemHelper.CreateNutrifruitSmall(), () => PreBuiltItemHelper.CreateNutrifruitNormal(), () => PreBuiltItemHelper.CreateNutrifruitLarge(), delegate
        {
            AchievementTracker.Instance.CheckHugeNutrifruit();
            return PreBuiltItemHelper.CreateNutrifruitHuge();
        });
    }

    /// <summary>
    /// Health 50 or less gives 1 seed, 51 to 80 gives 1 or 2 on a 50% roll, and above 80 gives 2.
    /// </summary>
    public static int KottonSeedReturn(int health)
    {
        if (health <= 50)
        {
            return 1;
        }
        if (health <= 80 && !RNG.Roll(50))
        {
            return 1;
        }
        return 2;
    }

    private static void HarvestKotton(PlantHarvestContext ctx)
    {
        // The split is computed before the loom check, so with a loom its Total after health
        // reduction becomes the fabric count and the sizes are dropped.
        PlantHarvest.SizeSplit item = PlantHarvest.SplitByHealth(ctx.harvestCount, ctx.health, true, false);
        ctx.OutputById(KOTTON_SEED, KottonSeedReturn(ctx.health));
        if (ctx.HasModule("farm_module_kotton_loom"))
        {
            ctx.OutputById("kotton_fabric", item.Total);
            return;
        }
        PlantHarvest.OutputSplit(ctx, item, () => PreBuiltItemHelper.CreateSmallKotton(), () => PreBuiltItemHelper.CreateKotton(), () => PreBuiltItemHelper.CreateLargeKotton());
    }

    private static void TickDreamCap(GameItem seed, GameItem hydroponic)
    {
        // Runs on each grow tick, and every matching dream cap module triggers a
        // RemoveContrabandStatus call.
        foreach (GameItem item in MachineHelper.GetModules(hydroponic))
        {
            if (item.identifier.Equals("farm_module_dream_cap"))
            {
                ContrabandHelper.RemoveContrabandStatus(seed);
            }
        }
    }

    private static void HarvestDreamCap(PlantHarvestContext ctx)
    {
        int num = ctx.CountModule("farm_module_dream_cap");
        // Each dream cap module adds 2 before splitting, so harvestCount 6 with 2 modules splits
        // 10.
        PlantHarvest.SizeSplit item = PlantHarvest.SplitByHealth(ctx.harvestCount + num * 2, ctx.health, true, false);
        ctx.OutputById(DREAM_CAP_SEED, 1);
        bool isComestible = ctx.HasModule("farm_module_dream_cap");
        bool flag = ctx.HasModule("farm_module_nightmare_cap");
        // The nightmare module takes effect only when no dream cap module is present. With both,
        // ordinary caps are produced and marked comestible.
        if (!isComestible && flag)
        {
            ctx.OutputById("nightmare_cap", item.Total);
            return;
        }
        PlantHarvest.OutputSplit(ctx, item, () => PreBuiltItemHelper.CreateSmallDreamCap(isComestible), () => PreBuiltItemHelper.CreateDreamCap(isComestible), () => PreBuiltItemHelper.CreateLargeDreamCap(isComestible));
    }

    private static void HarvestCoffeeBean(PlantHarvestContext ctx)
    {
        int count = ctx.harvestCount;
        // The health bands match PlantHarvest's limits but use multipliers 0.5, 0.6, 0.7 and 0.8.
        // Above 70 the count is unchanged, and at least one bean is output.
        if (ctx.health <= 15)
        {
            count = RNG.MultiplyAndRound(count, 0.5);
        }
        else if (ctx.health <= 30)
        {
            count = RNG.MultiplyAndRound(count, 0.6);
        }
        else if (ctx.health <= 50)
        {
            count = RNG.MultiplyAndRound(count, 0.7);
        }
        else if (ctx.health <= 70)
        {
            count = RNG.MultiplyAndRound(count, 0.8);
        }
        ctx.OutputById(COFFEE_BEAN, Math.Max(1, count));
    }

    private static void HarvestFillerweed(PlantHarvestContext ctx)
    {
        bool flag = ctx.HasModule("farm_module_fillerweed_production");
        int num = ctx.harvestCount;
        if (flag)
        {
            // Adds 4, the same amount as FILLERWEED_MODULE_BONUS, written here as a literal.
            num += 4;
        }
        // Outputs max(1, num - 1) full weeds plus one small, so harvestCount 5 gives 4 plus 1, and
        // 0 or 1 gives 1 plus 1.
        for (int i = 0; i < Math.Max(1, num - 1); i++)
        {
            ctx.Output(PreBuiltItemHelper.CreateFillerweed());
        }
        ctx.Output(PreBuiltItemHelper.CreateFillerweedSmall());
        // Seeds are returned only without the production module: one, plus a second on a 50% roll.
        if (!flag)
        {
            ctx.OutputById(FILLERWEED_SEED, 1);
            if (RNG.Roll(50))
            {
                ctx.OutputById(FILLERWEED_SEED, 1);
            }
        }
    }

    private static void TickHydroreed(GameItem seed, GameItem hydroponic)
    {
        // Sets the sprite on every tick, using the same atlas as Nutrifruit seeds.
        seed.SetSpriteAndShape(NUTRIFRUIT_SEED_ATLAS, "hydroreed_p");
    }

    private static void HarvestHydroreed(PlantHarvestContext ctx)
    {
        // Outputs one filter per installed filter module. The seed return is then one, plus a
        // second on a 50% roll.
        ctx.OutputById("hydroreed_filter", ctx.CountModule("farm_module_hydroreed_filter"));
        ctx.OutputById(HYDROREED_SEED, 1);
        if (RNG.Roll(50))
        {
            ctx.OutputById(HYDROREED_SEED, 1);
        }
    }

    private static void HarvestBloomberry(PlantHarvestContext ctx)
    {
        for (int i = 0; i < Math.Max(1, ctx.harvestCount); i++)
        {
            // Each berry gets its own condition roll.
            GameItem item = DirectoryMaster.Item("wine_berry");
            int num = RollBloomberryCondition(ctx.health);
            // Grade tags are drawn only for condition -1, and all other conditions get 0.
            int gradeTags = ((num == -1) ? RNG.GetRandomInt(0, 2) : 0);
            WineHelper.SetBerryCondition(item, num, gradeTags);
            ctx.Output(item);
        }
    }

    private static int RollBloomberryCondition(int score)
    {
        // Maps the roll to a condition by health band. Up to 25 gives -2 below 55, else -1; 26 to
        // 55 gives -2 below 25, -1 up to 69 and 1 from 70; 56 to 85 gives -1 below 25, 1 up to 69
        // and 2 from 70; above 85 gives 1 below 40, else 2.
        int roll = RNG.GetRandomInt(0, 99);
        if (score <= 25)
        {
            return roll >= 55 ? -1 : -2;
        }
        if (score <= 55)
        {
            return roll >= 25 ? roll >= 70 ? 1 : -1 : -2;
        }
        if (score <= 85)
        {
            return roll >= 25 ? roll >= 70 ? 2 : 1 : -1;
        }
        return roll >= NUTRIFRUIT_SEED_VALUE ? 2 : 1;
    }
}
