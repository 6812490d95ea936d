/*
 * Describes one weighted drop entry with a quantity rule, and GetQuantity picks the amount
 * according to the chosen distribution.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

public class DropTableItem
{
    public int id { get; set; }

    public Distribution distribution { get; set; }

    public int quantityLow { get; set; }
    public int quantityHigh { get; set; }
    public int quantityFixed { get; set; }

    public int weight { get; set; }

    public Func<int, GameItem> dropFunction { get; set; }

    public enum Distribution
    {
        Fixed = 0,
        Normal = 1,
        Uniform = 2,
        Beta = 3
    }

    /// <summary>
    /// Defaults to a fixed quantity of 1 with weight 1, so an entry with nothing else set yields
    /// one unit.
    /// </summary>
    public DropTableItem()
    {
        distribution = Distribution.Fixed;
        quantityFixed = 1;
        weight = 1;
    }

    public int GetQuantity()
    {
        switch (distribution)
        {
            case Distribution.Fixed:
                return quantityFixed;
            case Distribution.Uniform:
                // Random.Range with int arguments excludes the upper bound, so low 2 and high 5
                // gives 2, 3 or 4. Normal and Beta fall back to quantityFixed.
                return UnityEngine.Random.Range(quantityLow, quantityHigh);
            case Distribution.Normal:
                return quantityFixed; ;
            default:
                return quantityFixed;
        }
    }
}
