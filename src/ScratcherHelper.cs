/*
 * Builds and scores three-slot lottery scratch cards whose data lives entirely in the item's tags.
 * On creation it stamps the card's spawn luck, then rolls three symbols, each biased by that luck
 * toward a favored symbol. While nothing is scratched, a later rise in luck can reroll the card.
 * Each scratch marks a slot, recomputes the prize from the revealed slots and shows a luck notice
 * for that slot; once all three slots are scratched, the value goes to LotteryHelper. Redemption
 * and the redeem tooltip are allowed only on a fully scratched card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScratcherHelper
{
    public const int SCRATCHER_PRICE = 20;

    public const string SCRATCHER_TAG = "SCRATCHER_TAG";

    public const int SYMBOL_COUNT = 5;

    public const string SCRATCHER_SYMBOL = "SCRATCHER_SYMBOL";
    public const string SCRATCHER_STATE = "SCRATCHER_STATE";

    public const string SCRATCHER_NEW_TAG = "SCRATCHER_NEW_TAG";

    public const int NUTRIFRUIT_SYMBOL = 1;
    public const string SCRATCHER_LUCK_INT = "SCRATCHER_LUCK_INT";

    /// <summary>
    /// Order matters here: spawn luck must be stamped before SetRandomSymbols runs, because it
    /// reads that luck to weight the rolls.
    /// </summary>
    public static void InitScratcherItem(GameItem gameItem)
    {
        gameItem.EnableTag(SCRATCHER_TAG, false);
        LotteryHelper.StampSpawnLuck(gameItem);
        SetRandomSymbols(gameItem);
        gameItem.EnableTag(SCRATCHER_NEW_TAG, false);
        gameItem.SetGameItemType("LOTTERY");
    }
    
    public static void SetRandomSymbols(GameItem gameItem)
    {
        // Spawn luck acts as a percentage bonus: luck 50 gives a multiplier of 1.5, and luck -50
        // gives 0.5.
        float luckMult = 1f + LotteryHelper.GetSpawnLuck(gameItem) / 100f;
        int s1 = RollSymbol(ScratcherHelper.NUTRIFRUIT_SYMBOL, luckMult, out int dir1);
        int s2 = RollSymbol(s1, luckMult, out int dir2);
        // The second slot favors whatever the first slot rolled. The third favors the nutrifruit
        // if either earlier slot holds it, otherwise the second slot's symbol, which steers cards
        // toward matches.
        int fav3 = (s1 == ScratcherHelper.NUTRIFRUIT_SYMBOL || s2 == ScratcherHelper.NUTRIFRUIT_SYMBOL) ? ScratcherHelper.NUTRIFRUIT_SYMBOL : s2;
        int s3 = RollSymbol(fav3, luckMult, out int dir3);
        ScratcherHelper.SetSymbol(gameItem, 1, s1, dir1);
        ScratcherHelper.SetSymbol(gameItem, 2, s2, dir2);
        ScratcherHelper.SetSymbol(gameItem, 3, s3, dir3);
    }

    /// <summary>
    /// Writes one slot: its symbol, a state of 0 (unscratched) and a luck direction tag. The tag is
    /// disabled when luck made no difference, so NotifyLuckOnSymbol stays silent for that slot.
    /// </summary>
    private static void SetSymbol(GameItem gameItem, int index, int symbol, int luckDirection)
    {
        gameItem.ModifyTag(ScratcherHelper.SCRATCHER_SYMBOL + index.ToString(), (TagState state) => state.Enable().SetInt(symbol));
        gameItem.ModifyTag(ScratcherHelper.SCRATCHER_STATE + index.ToString(), (TagState state) => state.Enable().SetInt(0));
        if (luckDirection == 0)
        {
            gameItem.DisableTag(ScratcherHelper.SCRATCHER_LUCK_INT + index.ToString(), false);
            return;
        }
        gameItem.ModifyTag(ScratcherHelper.SCRATCHER_LUCK_INT + index.ToString(), (TagState state) => state.Enable().SetInt(luckDirection));
    }

    // Rolls a symbol weighted by luck. Sets luckDirection: 1 = luck-boosted, -1 = luck-harmed, 0 = independent roll.
    private static int RollSymbol(int favored, float luckMult, out int luckDirection)
    {
        float roll = UnityEngine.Random.value;
        float otherV = UnityEngine.Random.value;
        const float baseChance = 0.2f;
        // Clamp01 caps the chance at 1 for very high luck and at 0 when luck is below -100.
        float boosted = Mathf.Clamp01(baseChance * luckMult);
        bool boostFired = roll < baseChance;
        bool luckFired = roll < boosted;
        // Both thresholds test the same roll, so the direction is nonzero only when luck changed
        // the outcome. With luckMult 1.5, boosted is 0.3, and a roll of 0.25 gives the favored
        // symbol with direction 1. With luckMult 0.5, boosted is 0.1, and a roll of 0.15 loses the
        // favored symbol with direction -1.
        luckDirection = boostFired == luckFired ? 0 : (luckFired ? 1 : -1);
        return luckFired ? favored : ScratcherHelper.OtherSymbol(favored, otherV);
    }

    /// <summary>
    /// Picks evenly among the four symbols other than favored, giving 1 to 5 when favored is in
    /// that range. Min covers v equal to 1, and results at or above favored shift up by one, so
    /// favored 3 with v 0.6 yields 4.
    /// </summary>
    private static int OtherSymbol(int favored, float v)
    {
        int result = Mathf.Min((int)(v * 4f), 3) + 1;
        if (result >= favored) result++;
        return result;
    }

    public static bool IsAnySymbolScratched(GameItem gameItem)
    {
        // A slot counts as scratched when its state is 1; SetSymbol resets every state to 0.
        for (int i = 1; i <= 3; i++)
        {
            if (gameItem.GetTagReadonly(ScratcherHelper.SCRATCHER_STATE + i.ToString()).GetInt() == 1) return true;
        }
        return false;
    }

    /// <summary>
    /// Rerolls only upward: the card is redrawn when the player's current luck beats the luck it
    /// was stamped with and no slot has been revealed. The new luck is stamped first so the reroll
    /// uses it.
    /// </summary>
    public static void TryRerollForBetterLuck(GameItem gameItem)
    {
        if (!gameItem.IsTag("SCRATCHER_TAG"))
        {
            return;
        }
        if (IsAnySymbolScratched(gameItem))
        {
            return;
        }
        int luck = HealthData.GetLuck();
        int spawnLuck = LotteryHelper.GetSpawnLuck(gameItem);
        if (luck <= spawnLuck)
        {
            return;
        }
        LotteryHelper.SetSpawnLuck(gameItem, luck);
        ScratcherHelper.SetRandomSymbols(gameItem);
    }

    public static void MarkSymbolScratched(GameItem gameItem, int symbolIndex)
    {
        // The state must be set before UpdateValue runs, because it counts only slots whose state
        // is 1.
        gameItem.ModifyTag(ScratcherHelper.SCRATCHER_STATE + symbolIndex.ToString(), (TagState state) => state.SetInt(1));
        int value = ScratcherHelper.UpdateValue(gameItem);
        NotifyLuckOnSymbol(gameItem, symbolIndex);
        if (ScratcherHelper.IsFullyScratched(gameItem))
        {
            LotteryHelper.OnScratcherFinished(gameItem, value);
        }
    }

    private static void NotifyLuckOnSymbol(GameItem gameItem, int symbolIndex)
    {
        if (!gameItem.IsTag(ScratcherHelper.SCRATCHER_LUCK_INT + symbolIndex.ToString())) return;
        int dir = gameItem.GetTagReadonly(ScratcherHelper.SCRATCHER_LUCK_INT + symbolIndex.ToString()).GetInt();
        if (dir > 0)
            StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_scratcher_luck_good"), "default");
        else if (dir < 0)
            StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_scratcher_luck_bad"), "sec");
    }

    /// <summary>
    /// Recomputes the prize from the scratched slots only. It runs after every scratch, so the
    /// item's value can grow as more slots are revealed.
    /// </summary>
    public static int UpdateValue(GameItem gameItem)
    {
        var scratchedSymbols = new List<int>();
        for (int i = 1; i <= 3; i++)
        {
            if (gameItem.GetTagReadonly(SCRATCHER_STATE + i).GetInt() == 1)
            {
                scratchedSymbols.Add(gameItem.GetTagReadonly(SCRATCHER_SYMBOL + i).GetInt());
            }
        }

        int value = 0;
        // With three slots there is at most one pair or one triple, and a triple ends the loop.
        // For example, two scratched nutrifruits give 30, three give 350, and three of symbol 4
        // give 75.
        if (scratchedSymbols.Count >= 2)
        {
            var counts = new Dictionary<int, int>();
            foreach (int sym in scratchedSymbols)
            {
                if (!counts.ContainsKey(sym)) counts[sym] = 0;
                counts[sym]++;
            }

            foreach (var kvp in counts)
            {
                int sym = kvp.Key;
                int occurrences = kvp.Value;
                if (occurrences >= 3)
                {
                    value = sym == NUTRIFRUIT_SYMBOL ? MATCH_3_SPECIAL_REWARD : MATCH_3_REWARD;
                    break;
                }
                else if (occurrences == 2)
                {
                    value = sym == NUTRIFRUIT_SYMBOL ? MATCH_2_SPECIAL_REWARD : MATCH_2_REWARD;
                }
            }
        }
        
        if (value > 0)
        {
            gameItem.EnableTag("LOTTERY_IS_WINNING_TAG", false);
        }
        gameItem.SetValue(value);
        // Only a nutrifruit triple reaches 350, so CheckLucky receives true for that result alone.
        AchievementTracker.Instance.CheckLucky(value >= MATCH_3_SPECIAL_REWARD);
        return value;
    }

    /// <summary>
    /// Pair and triple prizes; the special values apply when the matched symbol is the nutrifruit.
    /// </summary>
    public const int MATCH_2_REWARD = 10;
    public const int MATCH_3_REWARD = 75;
    public const int MATCH_2_SPECIAL_REWARD = 30;
    public const int MATCH_3_SPECIAL_REWARD = 350;

    /// <summary>
    /// True only when all three states are 1; this gates both finishing the card and redeeming it.
    /// </summary>
    public static bool IsFullyScratched(GameItem gameItem)
    {
        for (int i = 1; i <= 3; i++)
        {
            if (gameItem.GetTagReadonly(SCRATCHER_STATE + i).GetInt() != 1)
            {
                return false;
            }
        }
        return true;
    }

    public static bool CanRedeemPrize(GameItem gameItem)
    {
        return IsFullyScratched(gameItem) && LotteryHelper.CanRedeemPrize(gameItem);
    }

    public static bool TryRedeemPrize(GameItem gameItem)
    {
        // A partly scratched card is refused before LotteryHelper is consulted.
        if (!ScratcherHelper.IsFullyScratched(gameItem))
        {
            return false;
        }
        return LotteryHelper.TryRedeemPrize(gameItem);
    }

    public static void CreateScratcherTooltip(RichTextBuilder builder, GameItem item)
    {
        // Items without the scratcher tag get no line. A redeemable card gets the green redeem
        // hint, and any other scratcher gets the blue container hint.
        if (!item.IsTag(SCRATCHER_TAG)) return;
        if (CanRedeemPrize(item))
            builder.AddLine(" " + LocHelper.GetLocalizedMechanic("mech_tooltip_lottery_redeem"), true, RenderHandler.ColorPalette.LightGreen, true);
        else
            builder.AddLine(" " + LocHelper.GetLocalizedMechanic("mech_container_tooltip"), true, RenderHandler.ColorPalette.LightBlue);
    }
}
