/*
 * Matter kinds as long values, plus a struct of per-substance physical data with separate solid,
 * liquid and gas names.
 */
using static MatterData;

public enum MatterType : long
{
    None = 0,

    /// <summary>
    /// Ionizing through Flammable are single bits from 65536 to 2097152, so they can be combined
    /// with bitwise OR.
    /// </summary>
    Ionizing = 65536,
    Penetrating = 131072,
    Toxic = 262144,
    Carcinogenic = 524288,
    Poisonous = 1048576,
    Flammable = 2097152,

    N2 = 4194304,
    O2 = 4259840,
    CO2 = 4325376,
    H20 = 4390912,
    /// <summary>
    /// From Argon on, values count up by one from H20's 4390912, so they are sequential rather than
    /// separate bits.
    /// </summary>
    Argon = 4390913,
    Hydrogen = 4390914,
    Helium = 4390915,
    Methane = 4390916,
    CO = 4390917,
    NO2 = 4390918,
    Chlorine = 4390919,

    GoodSmell = 4390920,
    BadSmell = 4390921,
    Irritant = 4390922,
    Smoke = 4390923,
    /// <summary>
    /// Inert equals N2, so the two compare equal and ToString gives one name for both.
    /// </summary>
    Inert = 4194304,

    Dust = 4390924,
    Toxin = 4390925,
    RadioactiveDust = 4390926,
    Asbestos = 4390927,
}

public struct MatterData
{
    double molarMass;

    double molarVolumeSolid;
    double molarVolumeLiquid;

    double temperatureLiquid;
    double temperatureGas;
    double pressureTemperatureGas;

    double molarHeatCapacitySolid;

    double molarHeatTransitionLiquid;
    double molarHeatCapacityLiquid;

    double molarHeatTransitionGas;
    double molarHeatCapacityGas;

    string nameSolid;
    string nameLiquid;
    string nameGas;
}
