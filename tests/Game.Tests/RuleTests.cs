/*
 * Calls rule methods directly with fixed inputs, with no GameRun setup, and checks exact results.
 */
using System;
using Xunit;

// The rules the store jobs rest on, called as the game calls them.
public class RuleTests
{
    [Fact]
    public void MortgageWeeklyPaymentTruncatesInterestAndRoundsThePaymentUp()
    {
        Assert.Equal(663, PlayerStore.CalculateWeeklyPayment(9000, 12, 14));
        // With zero interest, 1400 over 14 weeks is exactly 100, so no rounding up takes place.
        Assert.Equal(100, PlayerStore.CalculateWeeklyPayment(1400, 0, 14));
    }

    [Fact]
    public void WaterIsPricedPerLitreRoundingHalfAway()
    {
        Assert.Equal(100, WaterFeatureHelper.GetWaterPrice(2_500_000));
        // The first case gives one price unit per 25,000. 12,500 is exactly half of that, 0.5, and
        // rounding half away from zero makes it 1, where banker's rounding would give 0.
        Assert.Equal(1, WaterFeatureHelper.GetWaterPrice(12_500));
    }

    [Fact]
    public void WeightedPriceMultipliesBeforeDividing()
    {
        // 1250 * 15 = 18750, divided by 1000 is 18.75, truncated to 18. Dividing the weight first
        // would give 1 * 15 = 15.
        Assert.Equal(18, PriceHelper.GetWeightedPrice(1250, 15));
    }

    [Fact]
    public void SaveHistoryNamesRoundTripAndRejectOthers()
    {
        DateTime stamp = new DateTime(2024, 1, 1, 10, 10, 10);
        string name = SaveFiles.HistoryFile(3, 12, stamp);
        // The parser takes the name without its ".es3" extension, so the extension is cut off
        // before parsing.
        Assert.True(SaveFiles.TryParseHistoryName(name.Substring(0, name.Length - ".es3".Length), out int slot, out int day, out DateTime parsed));
        Assert.Equal((3, 12, stamp), (slot, day, parsed));
        Assert.False(SaveFiles.TryParseHistoryName("save_3", out _, out _, out _));
        Assert.Equal("save_3.es3", SaveFiles.Slot(3));
    }

    [Fact]
    public void ModIdsAllowOnlySafeCharacters()
    {
        Assert.True(ModLoader.IsValidModId("My.Mod-2"));
        Assert.False(ModLoader.IsValidModId(".hidden"));
        Assert.False(ModLoader.IsValidModId("my mod"));
        // A 65-character id is over the length limit.
        Assert.False(ModLoader.IsValidModId(new string('a', 65)));
    }

    [Fact]
    public void UnknownDifficultyFallsBackToTheLegacyFlag()
    {
        Assert.Equal(Difficulty.HARD, Difficulty.ResolveId("no_such_mode", true));
        Assert.Equal(Difficulty.NORMAL, Difficulty.ResolveId("", false));
    }

    [Fact]
    public void LotteryPaysFromTwoMatches()
    {
        // A single match pays nothing; two matches already pay, and six pay more than two.
        Assert.Equal(0, LotteryHelper.GetPrizeForMatches(1));
        Assert.True(LotteryHelper.GetPrizeForMatches(6) > LotteryHelper.GetPrizeForMatches(2));
        Assert.True(LotteryHelper.GetPrizeForMatches(2) > 0);
    }
}
