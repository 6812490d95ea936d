/*
 * Applies plant-driven water effects to a liquid container: Purify strips a rank-scaled share of
 * each plant-filterable contaminant and adds the removed volume back as water, while Pollute turns
 * a small rank-scaled share of water into a fixed mix of three contaminants. Both read and write
 * amounts through container tags and refresh the water feature afterwards, and the Describe
 * methods format the same shares for display text.
 */
using UnityEngine;

/// <summary>
/// Species-innate water-quality transforms, shared by every reservoir.
/// </summary>
public static class PlantWaterQuality
{
    public const float PURIFYING_SHARE_PER_CYCLE = 0.10f;
    public const float PURIFYING_MAX_SHARE = 0.95f;
    public const int PURIFYING_MIN_REMOVAL_UL = 1000;
    public const float POLLUTING_SHARE_PER_CYCLE = 0.001f;

    /// <summary>
    /// The shares sum to 1.0, so the split spends the whole polluting budget apart from truncation.
    /// </summary>
    static readonly (string species, float share)[] POLLUTION =
    {
        ("organic_waste", 0.50f),
        ("microbe", 0.35f),
        ("physical_contaminant", 0.15f),
    };

    /// <summary>
    /// Capped at 95% however large RankScale gets.
    /// </summary>
    public static float PurifyingShare(int rank) =>
        Mathf.Min(PURIFYING_MAX_SHARE, PURIFYING_SHARE_PER_CYCLE * PlantGeneticsHelper.RankScale(rank));

    public static float PollutingShare(int rank) =>
        POLLUTING_SHARE_PER_CYCLE * PlantGeneticsHelper.RankScale(rank);

    /// <summary>
    /// Integer division, with ranks below 1 counted as 1; rank 4 lowers a floor of 2000 to 500.
    /// </summary>
    public static int PurifyingFloor(Liquid liquid, int rank) =>
        liquid.baseMaxPurityFromMachine / Mathf.Max(1, rank);

    /// <summary>
    /// Mineral is left out even when a purifier could remove it.
    /// </summary>
    static bool IsPlantFilterable(Liquid liquid) =>
        liquid.canBeRemovedByPurifier &&
        liquid.basePurifierRemoveAmount > 0 &&
        liquid.identifier != "mineral";

    static System.Collections.Generic.IEnumerable<Liquid> PlantFilterable()
    {
        foreach (var liquid in Liquid.Liquids)
        {
            if (IsPlantFilterable(liquid)) { yield return liquid; }
        }
    }

    public static void Purify(GameItem container, int rank)
    {
        if (container == null || rank <= 0 || !container.IsTag("LIQUID_CONTAINER_TAG")) { return; }
        int water = Part(container, "water");
        if (water <= 0) { return; }
        var share = PurifyingShare(rank);
        int removed = 0;
        foreach (var liquid in PlantFilterable())
        {
            int partial = Part(container, liquid.identifier);
            if (partial <= 0) { continue; }
            // At least 1000 is requested: a partial of 20000 at share 0.10 asks for 2000, while
            // 5000 rounds to 500 and is raised to 1000; the floor caps how far removal may go.
            int target = Mathf.Max(PURIFYING_MIN_REMOVAL_UL, Mathf.RoundToInt(partial * share));
            removed += WaterHelper.RemoveContaminantFromContainer(
                container, liquid.identifier, target, PurifyingFloor(liquid, rank));
        }
        if (removed <= 0) { return; }
        // Adding the removed amount back as water keeps the container's total volume unchanged.
        container.ModifyTag(Liquid.GetCurrentPartFromId("water"),
            state => state.Enable().SetInt(water + removed));
        WaterFeatureHelper.UpdateWaterFeature(container);
    }

    // 100% minus the sum of every filterable liquid's floor, in percent
    public static float PurifyingCeilingPercent(int rank)
    {
        int floors = 0;
        foreach (var liquid in PlantFilterable()) { floors += PurifyingFloor(liquid, rank); }
        // Floors summing to 500 give 100 - 5 = 95.
        return 100f - floors / 100f;
    }

    public static string DescribePurifying(int rank) =>
        PlantGeneticsText.EffectPurifying(
            Mathf.RoundToInt(PurifyingShare(rank) * 100f).ToString(), PurifyingCeilingPercent(rank).ToString("0.0#"));

    public static void Pollute(GameItem container, int rank)
    {
        if (container == null || rank <= 0 || !container.IsTag("LIQUID_CONTAINER_TAG")) { return; }
        int water = Part(container, "water");
        if (water <= 0) { return; }
        // With water at 100000 and a share of 0.001 the budget is 100, split as 50, 35 and 15;
        // truncation can lose some, as a budget of 3 moves only 1 + 1 + 0.
        int budget = Mathf.RoundToInt(water * PollutingShare(rank));
        if (budget <= 0) { return; }
        var actual = new System.Collections.Generic.List<(string species, int amount)>();
        int moved = 0;
        foreach (var (species, divisor) in POLLUTION)
        {
            // Capped at water - moved so the contaminants never take more than the water present.
            int amount = Mathf.Min((int)(budget * divisor), water - moved);
            if (amount <= 0) { continue; }
            actual.Add((species, amount));
            moved += amount;
        }
        if (moved <= 0) { return; }
        // Water drops by exactly the amount added as contaminants below, so the total volume is
        // unchanged.
        container.ModifyTag(Liquid.GetCurrentPartFromId("water"),
            state => state.Enable().SetInt(water - moved));
        foreach (var (species, amount) in actual)
        {
            WaterHelper.AddLiquid(container, species, amount);
        }
        WaterFeatureHelper.UpdateWaterFeature(container);
    }

    public static string DescribePolluting(int rank) =>
        PlantGeneticsText.EffectPolluting((PollutingShare(rank) * 100f).ToString("0.##"));

    static int Part(GameItem container, string liquidId) =>
        container.GetTagReadonly(Liquid.GetCurrentPartFromId(liquidId)).GetInt();
}
