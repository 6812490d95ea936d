/*
 * Turns a finished plant into output items. SplitByHealth divides a harvest count into small,
 * normal, large and huge by health, OutputSplit creates that many items through factories the
 * caller supplies, and Output routes each item. Seeds of the same plant go through OutputOwnSeed,
 * which sets the number of copies from the parent's SEED_YIELD multiplier and copies traits onto
 * each one, while other produce first runs the parent seed's harvest hooks. Deliver tries the
 * output grid, then overflow routing, then the ship inventory.
 */
using System;
using UnityEngine;

public static class PlantHarvest
{
	/// <summary>
	/// Counts per size for one harvest. Callers that collapse the sizes into one item type use
	/// Total.
	/// </summary>
	public struct SizeSplit
	{
		public int small;

		public int normal;

		public int large;

		public int huge;

		public int Total => small + normal + large + huge;
	}

	public static bool isHarvesting = false;

	/// <summary>
	/// These are the upper bounds of the health bands, compared with &lt;=, so health 15 is still
	/// all small and 16 starts the mostly-small band.
	/// </summary>
	public const int HEALTH_ALL_SMALL = 15;

	public const int HEALTH_MOSTLY_SMALL = 30;

	public const int HEALTH_SOME_SMALL = 50;

	public const int HEALTH_ALL_NORMAL = 70;

	public const int HEALTH_SOME_LARGE = 80;

	public const int HEALTH_MOSTLY_LARGE = 90;

	public const int HEALTH_ALL_LARGE = 95;

	public const int HEALTH_SOME_HUGE = 99;

	/// <summary>
	/// A qualityBonus above this value skips the half-large, half-huge band, so health 96 to 99
	/// yields all huge.
	/// </summary>
	public const int HUGE_QUALITY_THRESHOLD = 50;

	/// <summary>
	/// Splits a harvest of count items into sizes by health band. Because the casts truncate,
	/// the rounding remainder goes to the larger size: count 3 at health 25 gives 2 small and 1
	/// normal. Count 10 at health 85 gives 3 normal and 7 large. The parts always add up to count
	/// after any reduction.
	/// </summary>
	public static SizeSplit SplitByHealth(int count, int health, bool reduceCount, bool allowHuge, int qualityBonus = 0)
	{
		SizeSplit result = default(SizeSplit);
		if (health <= HEALTH_ALL_SMALL)
		{
			if (reduceCount)
			{
				count = RNG.MultiplyAndRound(count, 0.5);
			}
			result.small = count;
		}
		else if (health <= HEALTH_MOSTLY_SMALL)
		{
			if (reduceCount)
			{
				count = RNG.MultiplyAndRound(count, 0.65);
			}
			result.small = (int)(count * 0.7);
			result.normal = count - result.small;
		}
		else if (health <= HEALTH_SOME_SMALL)
		{
			if (reduceCount)
			{
				count = RNG.MultiplyAndRound(count, 0.8);
			}
			result.small = (int)(count * 0.3);
			result.normal = count - result.small;
		}
		else if (health <= HEALTH_ALL_NORMAL)
		{
			if (reduceCount)
			{
				count = RNG.MultiplyAndRound(count, 0.9);
			}
			result.normal = count;
		}
		else if (health <= HEALTH_SOME_LARGE)
		{
			result.normal = (int)(count * 0.8);
			result.large = count - result.normal;
		}
		else if (health <= HEALTH_MOSTLY_LARGE)
		{
			result.normal = (int)(count * 0.3);
			result.large = count - result.normal;
		}
		else if (!allowHuge || health <= HEALTH_ALL_LARGE)
		{
			result.large = count;
		}
		else if (health <= HEALTH_SOME_HUGE && qualityBonus <= HUGE_QUALITY_THRESHOLD)
		{
			result.large = (int)(count * 0.5);
			result.huge = count - result.large;
		}
		else
		{
			result.huge = Math.Max(count, 0);
		}
		return result;
	}

	/// <summary>
	/// Calls each factory once per item. When huge is null, the split's huge items are not output
	/// at all.
	/// </summary>
	public static void OutputSplit(PlantHarvestContext ctx, SizeSplit split, Func<GameItem> small, Func<GameItem> normal, Func<GameItem> large, Func<GameItem> huge = null)
	{
		for (int i = 0; i < split.small; i++)
		{
			ctx.Output(small());
		}
		for (int j = 0; j < split.normal; j++)
		{
			ctx.Output(normal());
		}
		for (int k = 0; k < split.large; k++)
		{
			ctx.Output(large());
		}
		if (huge != null)
		{
			for (int l = 0; l < split.huge; l++)
			{
				ctx.Output(huge());
			}
		}
	}

	public static void DefaultHarvest(PlantHarvestContext ctx)
	{
		// Outputs at least one item even when harvestCount is zero or negative.
		ctx.OutputById(ctx.plant.harvestItemId, Math.Max(1, ctx.harvestCount));
	}

	public static void Output(PlantHarvestContext ctx, GameItem item)
	{
		if (item == null)
		{
			return;
		}
		string plantId = HydroponicHelper.GetPlantId(ctx.seed);
		// A seed counts as the plant's own only when its plant id equals the parent seed's. Seeds
		// of other plants fall through and are delivered without hooks.
		if (item.IsTag("SEED_ITEM_TAG") && HydroponicHelper.GetPlantId(item).Equals(plantId))
		{
			OutputOwnSeed(ctx, item, plantId);
			return;
		}
		if (!item.IsTag("SEED_ITEM_TAG"))
		{
			PlantGeneticsHelper.RunHarvestHooks(ctx.seed, item, ctx);
		}
		Deliver(ctx, item);
	}

	private static void Deliver(PlantHarvestContext ctx, GameItem item)
	{
		// Only when the grid reports a positive result and overflow routing also fails does the
		// item go to EmporiumTryAdd, with a warning.
		if (GraphUtils.TryAcceptAll(ctx.output, item) > 0 && !HopperHelper.TryRouteOverflow(ctx.output, item))
		{
			Debug.LogWarning("PlantHarvest: output grid full, " + item.identifier + " spilled into the ship inventory");
			GraphUtils.EmporiumTryAdd(item);
		}
	}

	private static void OutputOwnSeed(PlantHarvestContext ctx, GameItem seed, string plantId)
	{
		int num = SeedCopies(ctx.seed);
		if (num <= 0)
		{
			seed.Destroy();
			return;
		}
		// Hooks run on the seed copies only for plants whose harvest is their own seed, and then
		// with seedProduceOnly set.
		bool flag = ctx.plant != null && ctx.plant.HarvestIsOwnSeed;
		for (int i = 0; i < num; i++)
		{
			// The first copy reuses the item passed in, and extra copies are created from the
			// plant id. A null creation is skipped.
			GameItem gameItem = ((i == 0) ? seed : DirectoryMaster.Item(plantId));
			if (!(gameItem == null))
			{
				PlantGeneticsHelper.InheritTraits(ctx.seed, gameItem);
				if (flag)
				{
					PlantGeneticsHelper.RunHarvestHooks(ctx.seed, gameItem, ctx, seedProduceOnly: true);
				}
				Deliver(ctx, gameItem);
			}
		}
	}

	private static int SeedCopies(GameItem parentSeed)
	{
		// The integer part is always given and the fraction is a percent chance of one more, so
		// 1.3 gives 1 copy plus a 30% roll for a second. A multiplier of 0.4 gives 0 or 1, and 0
		// destroys the seed in OutputOwnSeed.
		float statMultiplier = PlantGeneticsHelper.GetStatMultiplier(parentSeed, "SEED_YIELD");
		int num = (int)statMultiplier;
		float num2 = statMultiplier - (float)num;
		if (!RNG.Roll(num2 * 100f))
		{
			return num;
		}
		return num + 1;
	}
}
