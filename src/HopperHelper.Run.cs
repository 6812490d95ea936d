using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The transfer itself: the filter, the surplus above the kept units, and
/// the routes that run an intake.
/// </summary>
public static partial class HopperHelper
{
    public static List<string> GetFilterList(GameItem intake)
    {
        string raw = intake.GetTagReadonly(FILTER_STRING).GetString();
        if (string.IsNullOrEmpty(raw))
        {
            return new List<string>();
        }
        // Empty entries are dropped, e.g. "a;;b;" gives a and b.
        return raw.Split(';').Where(s => s.Length > 0).ToList();
    }

    public static void SetFilterList(GameItem intake, List<string> identifiers)
    {
        // Duplicates are removed before joining, so each identifier is stored once.
        string joined = string.Join(";", identifiers.Distinct());
        intake.ModifyTag(FILTER_STRING, (TagState state) => state.Enable().SetString(joined), save: false);
    }

    static bool Passes(int mode, HashSet<string> list, GameItem item)
    {
        // With an empty list, allow moves nothing and block moves everything.
        if (mode == FILTER_ALL)
        {
            return true;
        }
        bool listed = list.Contains(item.identifier);
        return mode == FILTER_ALLOW ? listed : !listed;
    }

    /// <summary>Runs one intake and returns the number of units moved.</summary>
    public static int RunAndRecord(GameItem intake)
    {
        // Registers the intake on the grid it sits in now, so a run by hand or by window also
        // starts listening there.
        Watch(intake, intake.parentInventory);
        return Run(intake).moved;
    }

    static bool IsAway()
    {
        return MapUIManager.Instance != null && MapUIManager.Instance.IsOutside;
    }

    static (int moved, int refused) Run(GameItem intake)
    {
        // Nested runs started by items landing during a transfer, and runs while away, move
        // nothing.
        if (transferring || IsAway())
        {
            return (0, 0);
        }
        transferring = true;
        try
        {
            return RunUnguarded(intake);
        }
        finally
        {
            transferring = false;
        }
    }

    static (int moved, int refused) RunUnguarded(GameItem intake)
    {
        if (!IsIntake(intake) || !GeneralHelper.IsItemOwned(intake))
        {
            return (0, 0);
        }
        GameInventory source = intake.parentInventory;
        GameInventory target = FindOutlet(intake)?.parentInventory;
        // Nothing moves without a linked, owned outlet in another inventory.
        if (source == null || target == null || source == target)
        {
            return (0, 0);
        }

        int keep = GetKeep(intake);
        int mode = GetFilterMode(intake);
        var list = new HashSet<string>(GetFilterList(intake));
        int moved = 0;
        int refused = 0;

        // Hoppers are never moved. ToList snapshots the grid before items leave it.
        List<GameItem> candidates = source.childItems
            .Where(i => i != intake
                && !IsHopper(i)
                && GeneralHelper.IsItemOwned(i)
                && !string.IsNullOrEmpty(i.identifier)
                && i.MayRemove()
                && Passes(mode, list, i))
            .ToList();

        // The kept units are counted per identifier, across every stack of it.
        foreach (IGrouping<string, GameItem> group in candidates.GroupBy(i => i.identifier))
        {
            // Example: keep 5 with stacks of 3 and 4 gives a surplus of 2, taken from the first
            // stack, and 5 units stay behind.
            int surplus = group.Sum(Units) - keep;
            foreach (GameItem item in group)
            {
                if (surplus <= 0)
                {
                    break;
                }
                int units = Mathf.Min(Units(item), surplus);
                // A refused stack does not lower the surplus, so the next stack of the same item
                // is still offered.
                if (!GraphUtils.CanAccept(target, item))
                {
                    refused += units;
                    continue;
                }
                int left = GraphUtils.TryAcceptAll(target, item, units);
                // left is what the target did not take. A negative value counts as 0.
                int accepted = units - Mathf.Max(0, left);
                moved += accepted;
                refused += units - accepted;
                surplus -= accepted;
            }
        }
        return (moved, refused);
    }

    /// <summary>
    /// A stack with a unitCount of 0 or below still counts as one unit.
    /// </summary>
    static int Units(GameItem item) => Mathf.Max(1, item.unitCount);

    /// <summary>
    /// Runs every owned intake whose order falls in the given window, sorted
    /// by order with the item's own id as the tiebreak.
    /// </summary>
    public static void RunWindow(int window)
    {
        // The list is snapshotted before running. Ties in order fall back to uniqueId, so equal
        // orders always run in the same sequence.
        foreach (GameItem intake in PlayerStore.Instance.FindAllItem(true)
            .Where(i => IsIntake(i) && GeneralHelper.IsItemOwned(i) && WindowOf(GetOrder(i)) == window)
            .OrderBy(GetOrder)
            .ThenBy(i => i.uniqueId)
            .ToList())
        {
            RunAndRecord(intake);
        }
    }

    static void PlayClick()
    {
        AudioManager.Instance?.Play("interface_click");
    }

    static void PlayTransfer()
    {
        EmporiumAudioPlayer.Instance?.PlayUnMatched();
    }

    /// <summary>
    /// Offers an item that did not fit into a grid to the intakes sitting in
    /// that grid, in run order. True once one of their outlets took all of it.
    /// </summary>
    public static bool TryRouteOverflow(GameInventory grid, GameItem item)
    {
        if (grid == null || item == null || transferring || IsAway())
        {
            return false;
        }
        // Held for the whole routing, so runs and schedules set off by the item landing are
        // refused.
        transferring = true;
        try
        {
            foreach (GameItem intake in grid.childItems
                .Where(i => IsIntake(i) && GeneralHelper.IsItemOwned(i))
                .OrderBy(GetOrder)
                .ThenBy(i => i.uniqueId)
                .ToList())
            {
                if (!Passes(GetFilterMode(intake), new HashSet<string>(GetFilterList(intake)), item))
                {
                    continue;
                }
                GameInventory outlet = FindOutlet(intake)?.parentInventory;
                if (outlet == null || outlet == grid || !GraphUtils.CanAccept(outlet, item))
                {
                    continue;
                }
                // A positive result counts as not taken whole, and the next intake is tried.
                if (GraphUtils.TryAcceptAll(outlet, item, -1) > 0)
                {
                    continue; // full, try the next one
                }
                // Taken whole: an item left without an inventory goes.
                if (item.parentInventory == null)
                {
                    GraphUtils.DestroyIfUnplaced(item);
                }
                return true;
            }
            return false;
        }
        finally
        {
            transferring = false;
        }
    }
}
