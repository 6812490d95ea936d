/*
 * Holds amounts keyed by EnergyType flag combinations, with volume and heat fields beside them.
 * Add, GetValue and Remove match every stored key whose flags include the queried flag (HasFlag),
 * so one query can spread over several keys. Absorb moves another container's whole dictionary
 * into this one and leaves the other container empty.
 */
using QFSW.QC;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ThingContainer
{
    Dictionary<EnergyType, long> thingDict;
    public double volume;
    public long heat;
    

    public ThingContainer(double volume = 1)
    {
        this.volume = volume;
        thingDict = new Dictionary<EnergyType, long>();
    }

    public long GetTotalMatter()
    {
        return GetValue(EnergyType.Matter);
    }


    public long GetTotalMass()
    {
        return GetValue(EnergyType.Matter);
    }

    public void BalanceHeat()
    {

    }

    void Merge(Dictionary<EnergyType, long> source, Dictionary<EnergyType, long> target)
    {
        foreach (var gas in source)
        {
            if (target.ContainsKey(gas.Key))
                target[gas.Key] += gas.Value;
            else target.TryAdd(gas.Key, gas.Value);
                
        }
    }


    public void Absorb(ThingContainer container)
    {
        var source = container.thingDict;
        container.thingDict = new Dictionary<EnergyType, long>();
        // Merges the smaller dictionary into the larger. When this one is smaller, it merges into
        // the other's dictionary and then adopts it.
        if (thingDict.Count() >= source.Count())
        {
            Merge(source, thingDict);
        }
        else
        {
            Merge(thingDict, source);
            this.thingDict = source;
        }
    }

    public void Add(EnergyType thing, long value)
    {

        if (value < 0) return;
        if (thing == 0) return;

        var components = thingDict.Where(p => p.Key.HasFlag(thing)).ToList();

        // With no matching key, the amount becomes a new entry under thing itself, which cannot
        // already exist since every key matches itself.
        if (!components.Any())
        {
            thingDict.TryAdd(thing, value);
            return;
        }

        // Splits the amount evenly among matching keys, and the first ones in enumeration order
        // take the remainder: 10 over three keys gives 4, 3 and 3.
        long add = value / components.Count();
        long remainder = value % components.Count();

        for (int i = 0; i < components.Count(); i++)
        {
            long newValue = components[i].Value + add + (i < remainder ? 1 : 0);
            thingDict[components[i].Key] = newValue;
        }
    }

    public long GetValue(EnergyType thing)
    {
        if (thing == 0) return 0;

        var drawableComponents = thingDict.Where(p => p.Key.HasFlag(thing));
        return drawableComponents.Sum(p => p.Value);
    }
    public void Clear() {
        thingDict.Clear();
    }

    public long Remove(EnergyType thing, long value = long.MaxValue)
    {
        // Negative amounts and a zero flag remove nothing; the default amount removes everything
        // that matches.
        if (value < 0) return 0;
        if (thing == 0) return 0;

        
        var drawableComponents = thingDict.Where(p => p.Key.HasFlag(thing)).ToList();
        if (!drawableComponents.Any())
        {
            return 0;
        }

        long totalValue = drawableComponents.Sum(p => p.Value);
        

        long consumed = Math.Min(value, totalValue);
        
        var remainingAmount = totalValue - consumed;
        // Divide remainign amount proportionally to everything.
        if (remainingAmount == 0)
        {
            // Nothing is left, so every matching key is deleted.
            for (int i = 0; i < drawableComponents.Count(); i++)
            {
                thingDict.Remove(drawableComponents[i].Key);
            }
            return consumed;
        }

        // Each key keeps its share of what remains, truncated. For example, 50, 25 and 25 minus 1
        // leaves 99, which gives 49, 24 and 24.
        var remainingValues = drawableComponents.Select(p => (long)((double)p.Value / totalValue * remainingAmount)).ToList();
        var remainingTotal = remainingValues.Sum();
        // This is the rounding shortfall, 2 in that example, handed back one per key from the
        // first, giving 50, 25 and 24.
        long actuallyRemoved = remainingAmount - remainingTotal;

        long add = actuallyRemoved / drawableComponents.Count();
        long remainder = actuallyRemoved % drawableComponents.Count();

        for (int i = 0; i < drawableComponents.Count(); i++)
        {
            long newValue = remainingValues[i] + add + (i < remainder ? 1 : 0);
            // Keys that end at zero are deleted instead of being kept empty.
            if (newValue <= 0) thingDict.Remove(drawableComponents[i].Key);
            else thingDict[drawableComponents[i].Key] = newValue;
        }

        
        return consumed;
    }
}
