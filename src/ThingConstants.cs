/*
 * Keeps three static per-MatterType tables (molar mass, molar heat capacity and molar volume). The
 * setters insert or overwrite entries, and the getters read them with a fallback of 1. The tables
 * are null until Awake creates them empty, so they must exist before any setter or getter runs.
 */
using System.Collections.Generic;
using UnityEngine;


public class ThingConstants : MonoBehaviour
{
    public static Dictionary<MatterType, double> thingMolarMass;
    public static Dictionary<MatterType, double> thingMolarHeatCapacity;
    public static Dictionary<MatterType, double> thingMolarVolume;

    public static void SetMolarMass(MatterType type, double molarMass)
    {
        // TryAdd fails only when the key exists, and then the indexer overwrites it, so the last
        // value set wins.
        if (!thingMolarMass.TryAdd(type, molarMass))
            thingMolarMass[type] = molarMass;
    }

    public static void SetMolarHeatCapacity(MatterType type, double molarHeatCapacity)
    {
        if (!thingMolarHeatCapacity.TryAdd(type, molarHeatCapacity))
            thingMolarHeatCapacity[type] = molarHeatCapacity;
    }

    public static void SetMolarVolume(MatterType type, double molarVolume)
    {
        if (!thingMolarVolume.TryAdd(type, molarVolume))
            thingMolarVolume[type] = molarVolume;
    }
    public static void SetWithMols(MatterType type, double molarMass, double molarHeatCapacity, double molarVolume = -1)
    {
        // Only positive arguments are stored, so the default -1 or a zero leaves that table's
        // entry unchanged.
        if (molarMass > 0) SetMolarMass(type, molarMass);
        if (molarHeatCapacity > 0) SetMolarHeatCapacity(type, molarHeatCapacity);
        if (molarVolume > 0) SetMolarVolume(type, molarVolume);
    }
    public static void SetWithMass(MatterType type, double molarMass, double joulesPerGramPerKelvin, double mLPerGram = -1)
    {
        // Without a positive molar mass nothing is stored. Per-gram values are converted by
        // multiplying by molar mass: 18 with 4.18 and 1.0 stores 18, 75.24 and 18.
        if (molarMass <= 0) return;

        SetMolarMass(type, molarMass);

        if (joulesPerGramPerKelvin > 0)
            SetMolarHeatCapacity(type, molarMass * joulesPerGramPerKelvin);

        if (mLPerGram > 0)
            SetMolarVolume(type, molarMass * mLPerGram);
    }

    /// <summary>
    /// A type that was never set reads as 1 instead of failing.
    /// </summary>
    public static double GetMolarMass(MatterType type) => thingMolarMass.GetValueOrDefault(type, 1);

    public static double GetMolarHeatCapacity(MatterType type) => thingMolarHeatCapacity.GetValueOrDefault(type, 1);

    public static double GetMolarVolume(MatterType type) => thingMolarVolume.GetValueOrDefault(type, 1);


    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        thingMolarMass = new Dictionary<MatterType, double>();
        thingMolarHeatCapacity = new Dictionary<MatterType, double>();
        thingMolarVolume = new Dictionary<MatterType, double>();
    }
}
