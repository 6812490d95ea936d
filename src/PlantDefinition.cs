/*
 * Describes one plant type as public fields with defaults. The constructor fills the identity,
 * harvest item, progress and quantity. Chained setters each assign one group of fields and return
 * the same instance, so a definition can be built in one expression. Innate trait ranks are kept
 * in a dictionary keyed by trait id. Two optional callbacks store per-plant harvest and grow-tick
 * behaviour.
 */
using System;
using System.Collections.Generic;

public class PlantDefinition
{
	public PlantDefinition(string id, string displayName, string harvestItemId, int requiredProgress, int harvestQuantity)
	{
		this.id = id;
		this.displayName = displayName;
		this.harvestItemId = harvestItemId;
		this.requiredProgress = requiredProgress;
		this.harvestQuantity = harvestQuantity;
	}

	/// <summary>
	/// Sets level, range and mineral use together; if this is never called, all three keep their
	/// default of 50.
	/// </summary>
	public PlantDefinition Nutriment(int level, int range, int useRate)
	{
		this.nutrimentLevel = level;
		this.nutrimentRange = range;
		this.mineralUseRate = useRate;
		return this;
	}

	public PlantDefinition Contaminant(double effectMultiplier)
	{
		this.contaminantEffect = effectMultiplier;
		return this;
	}

	public PlantDefinition Water(int mlPerCycle)
	{
		this.waterUseRate = mlPerCycle;
		return this;
	}

	public PlantDefinition Refruit(int refruitProgress)
	{
		this.refruitProgress = refruitProgress;
		return this;
	}

	public PlantDefinition ReturnsSeeds()
	{
		this.returnsSeeds = true;
		return this;
	}

	public PlantDefinition DurableProduce()
	{
		this.producesDurableGoods = true;
		return this;
	}

	/// <summary>
	/// Assigns through the indexer, so repeating a trait id replaces its rank instead of throwing.
	/// </summary>
	public PlantDefinition Innate(string traitId, int rank = 1)
	{
		this.innateTraits[traitId] = rank;
		return this;
	}

	public PlantDefinition OnHarvest(Action<PlantHarvestContext> harvest)
	{
		this.onHarvest = harvest;
		return this;
	}

	public PlantDefinition OnGrowTick(Action<GameItem, GameItem> tick)
	{
		this.onGrowTick = tick;
		return this;
	}

	/// <summary>
	/// A missing trait reads as rank 0, so callers can treat absence and rank zero alike.
	/// </summary>
	public int GetInnateRank(string traitId)
	{
		int result;
		if (!this.innateTraits.TryGetValue(traitId, out result))
		{
			return 0;
		}
		return result;
	}

	/// <summary>
	/// Uses ordinal string equality, so a harvest item id differing only in case counts as a
	/// different item.
	/// </summary>
	public bool HarvestIsOwnSeed
	{
		get
		{
			return this.harvestItemId == this.id;
		}
	}

	public string id;

	public string displayName;

	public string harvestItemId;

	public int requiredProgress = 10;

	public int refruitProgress;

	public int harvestQuantity = 1;

	public bool returnsSeeds;

	public bool producesDurableGoods;

	public int nutrimentLevel = 50;

	public int nutrimentRange = 50;

	public int mineralUseRate = 50;

	public double contaminantEffect = 1.0;

	public int waterUseRate = 100;

	/// <summary>
	/// No chained setter touches this field; only direct assignment changes it from 100.
	/// </summary>
	public int startingHealth = 100;

	public Dictionary<string, int> innateTraits = new Dictionary<string, int>();

	public Action<PlantHarvestContext> onHarvest;

	public Action<GameItem, GameItem> onGrowTick;
}
