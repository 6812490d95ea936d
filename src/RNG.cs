using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class RNG
{
    public static Random random = new System.Random();

    /// <summary>
    /// Chance is a percent. The integer draw is 0..99, so a chance of 0 or less never passes and
    /// 100 or more always passes.
    /// </summary>
    public static bool Roll(int chance)
    {
        if (UnityEngine.Random.Range(0, 100) < chance)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Float variant of the percent roll. The draw is continuous, so fractional chances such as 2.5
    /// work.
    /// </summary>
    public static bool Roll(float chance)
    {
        return UnityEngine.Random.Range(0f, 100f) < chance;
    }
    /// <summary>
    /// Same test against a custom scale. For example, chance 3 with topRange 20 passes 3 times in
    /// 20.
    /// </summary>
    public static bool Roll(int chance, int topRange)
    {
        if (UnityEngine.Random.Range(0, topRange) < chance)
        {
            return true;
        }
        return false;
    }
    public static float GetRandomFloat(float minInclusive, float maxInclusive)
    {
        return UnityEngine.Random.Range(minInclusive, maxInclusive);
    }

    public static double GetRandomDouble(double minInclusive, double maxInclusive)
    {
        double range = maxInclusive - minInclusive;
        return minInclusive + (random.NextDouble() * range);
    }

    public static int GetRandomInt(int minInclusive, int maxInclusive)
    {
        // Unity's integer Range excludes its max, so the +1 makes maxInclusive reachable.
        return UnityEngine.Random.Range(minInclusive, maxInclusive + 1);
    }

    public static int GetRandomIntExculsive(int minInclusive, int maxExclusive)
    {
        return UnityEngine.Random.Range(minInclusive, maxExclusive);
    }

    /// <summary>
    /// Both ends are inclusive, giving 101 possible results.
    /// </summary>
    public static int GetRandomInt() // 0-100
    {
        return UnityEngine.Random.Range(0, 101);
    }

    public static T GetRandomElement<T>(List<T> list)
    {
        if (list == null || list.Count == 0)
        {
            throw new ArgumentException("List cannot be null or empty.");
        }

        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    public static T GetRandomElement<T>(T[] array)
    {
        if (array == null || array.Length == 0)
        {
            throw new ArgumentException("Array cannot be null or empty.");
        }

        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    public static T GetRandomElement<T>(IReadOnlyList<T> list)
    {
        if (list == null || list.Count == 0)
        {
            throw new ArgumentException("List cannot be null or empty.");
        }

        // Random.Range is not thread-safe and is only allowed on the main thread
        return list[UnityEngine.Random.Range(0, list.Count)];
    }


    // == getOdd probability (100, 200, 400 -> x1 x2 x4)
    public static int GetOdd(int[] oddArray)
    {
        // Calculate the sum of the odds array
        int sumOdds = 0;
        foreach (int odd in oddArray)
        {
            sumOdds += odd;
        }

        // Get a random number within the range of the total sum of odds
        int randomChance = GetRandomIntExculsive(0, sumOdds);

        // Initialize the accumulatedOdds
        int accumulatedOdds = 0;

        // Iterate through the oddArray to find the index of the selected odd
        int index = 0;
        foreach (int odd in oddArray)
        {
            accumulatedOdds += odd;
            if (randomChance < accumulatedOdds)
            {
                return index; // Return the index of the selected odd
            }
            index++;
        }

        // Reached only when the weights sum to zero, including an empty array. Unity's Range(0, 0)
        // returns 0, so index 0 comes back.
        return 0;
    }
    /// <summary>
    /// Weighted pick over (item, weight) pairs. An entry with weight 0 is never chosen unless every
    /// weight is 0, in which case the first item is returned.
    /// </summary>
    public static T GetOdd<T>((T item, int weight)[] options)
    {
        int sumOdds = 0;
        foreach (var opt in options) sumOdds += opt.weight;
        int randomChance = UnityEngine.Random.Range(0, sumOdds);
        int acc = 0;
        foreach (var opt in options)
        {
            acc += opt.weight;
            if (randomChance < acc) return opt.item;
        }
        return options[0].item; // fallback
    }

    /// <summary>
    /// List version of the weighted index pick. It behaves the same as the array version, including
    /// returning 0 when the weights sum to zero.
    /// </summary>
    public static int GetOdd(List<int> oddArray)
    {
        // Calculate the sum of the odds array
        int sumOdds = 0;
        foreach (int odd in oddArray)
        {
            sumOdds += odd;
        }

        // Get a random number within the range of the total sum of odds
        int randomChance = GetRandomIntExculsive(0, sumOdds);

        // Initialize the accumulatedOdds
        int accumulatedOdds = 0;

        // Iterate through the oddArray to find the index of the selected odd
        int index = 0;
        foreach (int odd in oddArray)
        {
            accumulatedOdds += odd;
            if (randomChance < accumulatedOdds)
            {
                return index; // Return the index of the selected odd
            }
            index++;
        }

        return 0;
    }

    /// <summary>
    /// ids must line up with oddArray index for index; the weight at position i selects ids[i].
    /// </summary>
    public static string GetOddString(int[] oddArray, string[] ids)
    {
        return ids[GetOdd(oddArray)];
    }

    /// <summary>
    /// Divides a total value into counts based on a total value, the number of divisions, and an allowed deviation.
    /// </summary>
    /// <param name="total">The total value to be split.</param>
    /// <param name="count">The number of divisions.</param>
    /// <param name="deviationRange">The maximum allowed deviation (positive or negative) as a float (0 to 1).</param>
    /// <returns>A list of integers representing the counts for each division.</returns>
    public static List<int> DivideWithDeviation(int total, int count, float deviationRange)
    {
        // Example: total 100, count 3, deviation 0.2 gives base 33, and each of the first two
        // values falls in 26..40. If they come out 30 and 38, the last is 32.
        if (count <= 0)
        {
            throw new ArgumentException("Count must be greater than 0.");
        }

        if (deviationRange < 0f || deviationRange > 1f)
        {
            throw new ArgumentException("Deviation range must be between 0 and 1.");
        }

        // Calculate the base value per division
        int baseValue = total / count;
        List<int> result = new List<int>(count);

        // Track the total to ensure it remains equal to the input total
        int accumulated = 0;

        for (int i = 0; i < count; i++)
        {
            // Generate a random deviation within the allowed range
            float deviation = 1 + UnityEngine.Random.Range(-deviationRange, deviationRange);

            // Apply the deviation and make sure it rounds correctly
            int value = UnityEngine.Mathf.RoundToInt(baseValue * deviation);

            // Adjust the last value to ensure the total sums up exactly
            if (i == count - 1)
            {
                // The last slot takes whatever is left, so it is not bounded by the deviation
                // range. The sum always equals total.
                value = total - accumulated;
            }

            result.Add(value);
            accumulated += value;
        }

        return result;
    }

    public static int CalculatePercentage(int value, int percentage)
    {
        // Integer division truncates toward zero, so 7 at 15% gives 105 / 100 = 1. Large values
        // can overflow int before the division.
        return value * percentage / 100;
    }

    /// <summary>
    /// Adds the percentage onto the value: 200 with 10 gives 220. A negative percentage reduces it:
    /// 200 with -25 gives 150.
    /// </summary>
    public static int CalculatePercentageOff(int value, int percentage)
    {
        return CalculatePercentage(value, percentage) + value;
    }

    public static void RunTest()
    {
        int[] oddArray = { 1, 4, 4, 8, 16, 32 };
        UnityEngine.Debug.Log("Starting test for GetOdd function.");

        // Print the initial odd array
        UnityEngine.Debug.Log($"Input array: {String.Join(", ", oddArray)}");

        // Initialize a result array to count selections
        int[] result = new int[oddArray.Length];

        // Roll 1000000 times
        for (int i = 0; i < 1000000; i++)
        {
            int selectedIndex = RNG.GetOdd(oddArray);
            result[selectedIndex]++;
        }

        // Display the result array
        string resultString = "";
        for (int i = 0; i < oddArray.Length; i++)
        {
            resultString += $"{oddArray[i]}({result[i]})";
            if (i < oddArray.Length - 1)
                resultString += ", ";
        }

        UnityEngine.Debug.Log($"Result after 100 rolls: {resultString}");

        UnityEngine.Debug.Log("Test for GetOdd completed.");
    }

    public static (int moduloResult, int remainder) ModuloWithCount(int value, int modulo)
    {
        // A negative value or non-positive modulo returns (0, 0) rather than looping.
        if (value < 0 || modulo <= 0)
        {
            UnityEngine.Debug.Log("Error, Input may cause infinite loop");
            return (0,0);
        }

        int moduloResult = 0;

        // Manually perform the modulo operation and count how many times we subtract
        while (value >= modulo)
        {
            moduloResult++;
            value -= modulo; // Perform subtraction
        }

        return (moduloResult, value); // `value` is the remainder after subtraction
    }

    public static int MultiplyAndRound(int a, double b, bool roundUp = false)
    {
        double result = a * b;

        if (!roundUp)
        {
            // Math.Round defaults to banker's rounding, so 5 * 0.5 = 2.5 gives 2 while 7 * 0.5 =
            // 3.5 gives 4. With roundUp, 2.5 gives 3.
            return (int)Math.Round(result);
        }
        else
        {
            return (int)Math.Ceiling(result);
        }
    }

    public static string FormatPercentage(int value)
    {
        // Zero counts as non-negative and shows as "+0%".
        if (value >= 0)
        {
            return $"+{value}%";
        }
        else
        {
            return $"{value}%";
        }
    }

    public static string FormatIntDisplay(int value)
    {
        if (value >= 0)
        {
            return $"+{value}";
        }
        else
        {
            return $"{value}";
        }
    }
}
