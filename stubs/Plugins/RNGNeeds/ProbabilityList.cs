// Stands in for RNGNeeds' ProbabilityList<T>: items with a base probability, enabled or not, and a weighted pick.
using System;
using System.Collections.Generic;

namespace RNGNeeds
{
    public enum PreventRepeatMethod { Off, Spread, Repick, Shuffle }

    [Serializable]
    public class ProbabilityItem<T>
    {
        public T Value;
        public float BaseProbability;
        public bool Enabled = true;
    }

    [Serializable]
    public class ProbabilityList<T>
    {
        private static readonly Random random = new Random();

        public List<ProbabilityItem<T>> items = new List<ProbabilityItem<T>>();
        public PreventRepeatMethod PreventRepeat;
        public bool IsDepletable;
        public int PickCountMin = 1;
        public int PickCountMax = 1;
        public bool IsListInfluenced;

        public int ItemCount { get { return items.Count; } }

        public ProbabilityItem<T> GetProbabilityItem(int index) { return items[index]; }

        /// <summary>One enabled item, chosen with chance proportional to its base probability; default when none can be.</summary>
        public T PickValue()
        {
            double total = 0;
            foreach (ProbabilityItem<T> item in items) if (item.Enabled && item.BaseProbability > 0) total += item.BaseProbability;
            if (total <= 0) return default;
            double roll;
            lock (random) roll = random.NextDouble() * total;
            ProbabilityItem<T> last = null;
            foreach (ProbabilityItem<T> item in items)
            {
                if (!item.Enabled || item.BaseProbability <= 0) continue;
                last = item;
                roll -= item.BaseProbability;
                if (roll < 0) return item.Value;
            }
            return last.Value;
        }
    }
}
