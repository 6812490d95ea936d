using System;
using System.Collections.Generic;

/// <summary>
/// A weighted draw of a faction's clients, written as data: weights per entry
/// and per tier instead of nested ifs.
///
///   var pool = new RandomClientPool("Crime")
///       .Add(Glitch, 6, weightFrom400: 0, weightFrom650: 2)
///       .Add(BGAgent, 4);
///
/// Per-tier weights exist for progressive mixes (one faction doing worse as the
/// station does better).
/// </summary>
public class RandomClientPool
{
    public class Entry
    {
        public Func<StoreClient> create;
        /// <summary>
        /// The index is the tier. Pick(tier) with a tier outside 0 to 2 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public int[] tierWeights; // [tier0, tier1, tier2]
    }

    public readonly string factionId;
    public readonly Func<int> getChance; // null: RollChance always fails
    public readonly List<Entry> entries = new List<Entry>();

    public RandomClientPool(string factionId, Func<int> getChance = null)
    {
        this.factionId = factionId;
        this.getChance = getChance;
    }

    public RandomClientPool Add(Func<StoreClient> create, int weight)
    {
        // The same weight is used in all three tiers.
        return Add(create, weight, weight, weight);
    }

    public RandomClientPool Add(Func<StoreClient> create, int weight, int weightFrom400, int weightFrom650)
    {
        // Tier 0 takes weight, tier 1 takes weightFrom400 and tier 2 takes weightFrom650. The
        // Glitch example in the summary gives 6, 0 and 2.
        entries.Add(new Entry { create = create, tierWeights = new[] { weight, weightFrom400, weightFrom650 } });
        return this;
    }

    public bool RollChance()
    {
        return getChance != null && RNG.Roll(getChance());
    }

    /// <summary>
    /// A weighted pick built fresh at the given tier. Null when the pool has no entries.
    /// </summary>
    public StoreClient Pick(int tier)
    {
        if (entries.Count == 0) return null;

        List<int> weights = new List<int>(entries.Count);
        foreach (Entry entry in entries)
        {
            // The weights are built in entry order, so the index RNG.GetOdd returns selects the
            // matching entry.
            weights.Add(entry.tierWeights[tier]);
        }
        // create runs on every pick, not once when the entry is added.
        return entries[RNG.GetOdd(weights)].create();
    }
}
