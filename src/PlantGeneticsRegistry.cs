/*
 * Holds the stat id constants and two static registries keyed by id, one for plant definitions and
 * one for traits. Each registry fills itself from its list class in a static constructor, so the
 * first touch of either class triggers registration. Those registration calls come back into Add
 * while the constructor is still running. Adding an id that already exists replaces the old entry,
 * and the trait registry also keeps insertion order for listing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every stat a plant carries; a trait moves it by a percent.
/// </summary>
public static class PlantStat {
    public const string GROWTH_SPEED = "GROWTH_SPEED";
    public const string HARVEST_QUANTITY = "HARVEST_QUANTITY";
    public const string WATER_USE = "WATER_USE";
    public const string NUTRIMENT_RANGE = "NUTRIMENT_RANGE";
    public const string CONTAMINANT_SENSITIVITY = "CONTAMINANT_SENSITIVITY";
    public const string PLANT_HEALTH = "PLANT_HEALTH";
    public const string CALORIES = "CALORIES";
    public const string SEED_YIELD = "SEED_YIELD";
    public const string DURABILITY = "DURABILITY";

    /// <summary>
    /// Nine stats in declaration order; a constant missing from this array is skipped by anything
    /// that iterates All.
    /// </summary>
    public static readonly string[] All = {
        GROWTH_SPEED, HARVEST_QUANTITY, WATER_USE, NUTRIMENT_RANGE, CONTAMINANT_SENSITIVITY, PLANT_HEALTH, CALORIES, SEED_YIELD, DURABILITY
    };

    // Lower is better for these ones.
    public static readonly HashSet<string> HigherIsWorse = new HashSet<string> { WATER_USE, CONTAMINANT_SENSITIVITY };

    /// <summary>
    /// An unknown id falls through and is returned as the raw id, untranslated.
    /// </summary>
    public static string DisplayName(string stat) {
        switch (stat) {
            case GROWTH_SPEED:              return Name(stat, "Growth speed");
            case HARVEST_QUANTITY:          return Name(stat, "Harvest quantity");
            case WATER_USE:                 return Name(stat, "Water use");
            case NUTRIMENT_RANGE:           return Name(stat, "Nutriment tolerance");
            case CONTAMINANT_SENSITIVITY:   return Name(stat, "Contaminant sensitivity");
            case PLANT_HEALTH:              return Name(stat, "Starting health");
            case CALORIES:                  return Name(stat, "Calories");
            case SEED_YIELD:                return Name(stat, "Seed yield");
            case DURABILITY:                return Name(stat, "Harvest durability");
            default:                        return stat;
        }
    }

    private static string Name(string stat, string english) {
        // The translation key is the lowercased id, so GROWTH_SPEED becomes growth_speed.
        return PlantGeneticsText.StatName(stat.ToLowerInvariant(), english);
    }
}

/// <summary>
/// Central place where every plant definition is assembled.
/// </summary>
public static class PlantRegistry {
    private static readonly Dictionary<string, PlantDefinition> plants = new Dictionary<string, PlantDefinition>();

    /// <summary>
    /// Runs before the first use of the class; the field initializer has already created the
    /// dictionary, so the registration calls can add to it.
    /// </summary>
    static PlantRegistry() {
        PlantList.Register();
    }

    public static PlantDefinition Add(PlantDefinition plant) {
        // A null or id-less plant is logged and returned unchanged without being stored.
        if (plant == null || string.IsNullOrEmpty(plant.id)) {
            Debug.LogError("PlantRegistry.Add: a plant needs an id");
            return plant;
        }

        // Indexer assignment, so a second plant with the same id silently replaces the first.
        plants[plant.id] = plant;
        return plant;
    }

    public static bool Remove(string id) {
        return plants.Remove(id);
    }

    public static bool Contains(string id) {
        return id != null && plants.ContainsKey(id);
    }

    public static PlantDefinition Get(string id) {
        if (id != null && plants.TryGetValue(id, out PlantDefinition plant)) return plant;

        return null;
    }

    /// <summary>
    /// A live view of the dictionary values, not a copy; adding or removing while enumerating it
    /// throws.
    /// </summary>
    public static IEnumerable<PlantDefinition> All { get { return plants.Values; } }
}

/// <summary>
/// Central place where every character trait is assembled.
/// </summary>
public static class PlantTraitRegistry {
    private static readonly Dictionary<string, PlantTrait> traits = new Dictionary<string, PlantTrait>();
    /// <summary>
    /// Mirrors the dictionary values in registration order, and is what All exposes.
    /// </summary>
    private static readonly List<PlantTrait> ordered = new List<PlantTrait>();

    static PlantTraitRegistry() {
        PlantTraitList.Register();
    }

    /// Returns the trait so a content pack can keep configuring it.
    public static PlantTrait Add(PlantTrait trait) {
        if (trait == null || string.IsNullOrEmpty(trait.id)) {
            Debug.LogError("PlantTraitRegistry.Add: a trait needs an id");
            return trait;
        }

        // Re-adding an id drops the old entry from the ordered list before appending, so a
        // replaced trait moves to the end instead of appearing twice.
        if (traits.ContainsKey(trait.id)) ordered.RemoveAll(t => t.id.Equals(trait.id));
        traits[trait.id] = trait;
        ordered.Add(trait);
        return trait;
    }

    public static bool Remove(string id) {
        // Removes from both collections so they stay in step; the return value reflects only the
        // dictionary.
        ordered.RemoveAll(t => t.id.Equals(id));
        return traits.Remove(id);
    }

    public static bool Contains(string id) {
        return id != null && traits.ContainsKey(id);
    }

    public static PlantTrait Get(string id) {
        if (id != null && traits.TryGetValue(id, out PlantTrait trait)) return trait;

        return null;
    }

    /// <summary>
    /// The live list itself, typed as read-only.
    /// </summary>
    public static IReadOnlyList<PlantTrait> All { get { return ordered; } }
}
