/*
 * Builds ready-filled chemistry bottles. Each factory method takes an item from DirectoryMaster,
 * adds its liquids and plastic-container audio, then calls SetImpurity. SetImpurity swaps a random
 * share of the contents for the four contaminant liquids. The mini alcohol bottle is the
 * exception: it gets a localized name and neither impurity nor audio setup.
 */
using UnityEngine;
using RNGNeeds;
using System;

public class PreBuildChemHelper
{
    /// <summary>
    /// Order matters here, because the last entry receives whatever amount the loop has left over.
    /// </summary>
    public static string[] impurityTypes = new string[] { "chemical_contaminant", "physical_contaminant", "microbe", "heavy_metal" };
    /// <summary>
    /// The impurity bounds are in hundredths of a percent of the contents, so 200 to 800 means 2%
    /// to 8%.
    /// </summary>
    public static void SetImpurity(GameItem gameItem, int minImpurity, int maxImpurity)
    {
        // Items without the liquid container tag are returned unchanged, with no liquid removed or
        // added.
        if (!gameItem.IsTag("LIQUID_CONTAINER_TAG"))
        {
            return;
        }

        int impurity = RNG.GetRandomInt(minImpurity, maxImpurity);
        // Multiplying as long keeps large contents from overflowing int before the division. For
        // example, 250000 at impurity 400 gives 250000 * 400 / 10000 = 10000 removed.
        int removeAmount = (int)(((long)WaterHelper.GetCurrentCapacityUL(gameItem) * impurity) / 10000L);
        WaterHelper.Remove(gameItem, removeAmount);
        // Every removed unit is added back as a contaminant, so the amounts passed to AddLiquid
        // sum to removeAmount.
        int totalImpurityAmount = removeAmount;
        for (int i = 0; i < impurityTypes.Length; i++)
        {
            // Lazy way to spread the impurity around, since so they don't all distribute the same way etc etc.
            if (i == impurityTypes.Length - 1)
            {
                WaterHelper.AddLiquid(gameItem, impurityTypes[i], totalImpurityAmount);
                continue;
            }
            // Each earlier type draws a random part of what is still unassigned, so the later
            // types tend to get less.
            int amount = RNG.GetRandomInt(0, totalImpurityAmount);
            WaterHelper.AddLiquid(gameItem, impurityTypes[i], amount);
            totalImpurityAmount -= amount;
        }
    }
    public static GameItem CreateFantaPrecusorBottle()
    {
        var fantaPrecursorBottle = DirectoryMaster.Item("med_bottle_violet", true);
        WaterHelper.AddLiquid(fantaPrecursorBottle, "methylol", 125000);
        WaterHelper.AddLiquid(fantaPrecursorBottle, "stabilizing_agent", 125000);
        SetImpurity(fantaPrecursorBottle, 200, 800);
        AudioHelper.InitPlasticContainer(fantaPrecursorBottle);
        return fantaPrecursorBottle;
    }
    public static GameItem CreateAcidBottle()
    {
        var acidBottle = DirectoryMaster.Item("med_bottle_red", true);
        WaterHelper.AddLiquid(acidBottle, "acid", 250000);
        AudioHelper.InitPlasticContainer(acidBottle);
        SetImpurity(acidBottle, 200, 800);
        return acidBottle;
    }
    public static GameItem CreateBaseBottle()
    {
        var baseBottle = DirectoryMaster.Item("med_bottle_blue", true);
        WaterHelper.AddLiquid(baseBottle, "base", 250000);
        AudioHelper.InitPlasticContainer(baseBottle);
        SetImpurity(baseBottle, 200, 800);
        return baseBottle;
    }
    public static GameItem CreateReducingAgentBottle()
    {
        var reducingAgentBottle = DirectoryMaster.Item("med_bottle_orange", true);
        WaterHelper.AddLiquid(reducingAgentBottle, "reducing_agent", 250000);
        SetImpurity(reducingAgentBottle, 200, 800);
        AudioHelper.InitPlasticContainer(reducingAgentBottle);
        return reducingAgentBottle;
    }
    public static GameItem CreateLipobondAgentBottle()
    {
        var lipobondAgentBottle = DirectoryMaster.Item("med_bottle_small_pink", true);
        WaterHelper.AddLiquid(lipobondAgentBottle, "lipobond_agent", 150000);
        AudioHelper.InitPlasticContainer(lipobondAgentBottle);
        SetImpurity(lipobondAgentBottle, 200, 800);
        return lipobondAgentBottle;
    }
    public static GameItem CreateMiniAlcoholBottle()
    {
        var item = DirectoryMaster.Item("mini_bottle", true);
        item.name = LocHelper.GetLocalizedOrDefault("Item", "item_mini_alcohol_bottle_name", "Mini Alcohol Bottle");
        WaterHelper.AddLiquid(item, "alcohol", 175000);
        WaterHelper.AddLiquid(item, "water", 75000);
        // This bottle skips SetImpurity, so its alcohol and water stay free of contaminants.
        return item;
    }
}
