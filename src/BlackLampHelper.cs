using System;
using System.Collections.Generic;

public static class BlackLampHelper
{
    public const string BLACK_LAMP_ID = "black_lamp";
    public const string LAMP_TARGET_TAG = "LAMP_TARGET_TAG";

    /// <summary>
    /// Order sets the cycle order and indexes LAMP_SPRITE_ON, so both arrays must keep the same
    /// length and order.
    /// </summary>
    public static readonly string[] TARGETS = { "foodThief", "pettyThief", "thief" };

    private const string LAMP_ATLAS = "Items/items_sign";
    private const string LAMP_SPRITE_OFF = BLACK_LAMP_ID;

    // Lit sprites parallel TARGETS (foodThief -> alt_2, pettyThief -> alt_3, thief -> alt_1).
    private static readonly string[] LAMP_SPRITE_ON = { "black_lamp_on_alt_2", "black_lamp_on_alt_3", "black_lamp_on_alt_1" };

    // Baseline chance contributed by one lamp before the BM reputation bonus.
    private static readonly Dictionary<string, int> BASE_CHANCE_BY_TARGET = new Dictionary<string, int>
    {
        { "foodThief", 30 },
        { "pettyThief", 20 },
        { "thief", 10 }
    };

    /// <summary>
    /// Used for any target id absent from BASE_CHANCE_BY_TARGET.
    /// </summary>
    private const int DEFAULT_BASE_CHANCE = 15;
    private const int REP_CHANCE_DIVISOR = 2;
    private const int CHANCE_CAP = 95;

    /// <summary>
    /// Configured logic + target tag. One-time setup where the lamp item is defined.
    /// </summary>
    public static void InitBlackLamp(GameItem item)
    {
        // Lamps never stack, so each lamp in the showcase is a separate child and is counted on
        // its own.
        item.mayStackItemFunc = (GameItem self, GameItem other) => false;

        // A new lamp starts on the first target.
        item.ModifyTag(LAMP_TARGET_TAG, state => state.Enable().SetString(TARGETS[0]), false);

        // Only an owned lamp may be cycled.
        item.mayActivateSlotItemFunc = (GameItem lamp, GameInventory inv, SlotMarker slot) => GeneralHelper.IsItemOwned(lamp);
        item.canActivateSlotItemFunc = (GameItem lamp, GameInventory inv, SlotMarker slot) => true;
        item.onActivateSlotItemFunc = (GameItem lamp, GameInventory inv, SlotMarker slot) => CycleTarget(lamp);
    }

    public static string GetTarget(GameItem item)
    {
        string target = item.GetTagReadonly(LAMP_TARGET_TAG).GetString();
        // An empty or missing tag falls back to the first target, so callers never get an empty
        // id.
        return string.IsNullOrEmpty(target) ? TARGETS[0] : target;
    }

    public static void CycleTarget(GameItem item)
    {
        // A stored id not in TARGETS gives index -1, so next becomes 0 and the cycle restarts at
        // the first target.
        int index = Array.IndexOf(TARGETS, GetTarget(item));
        int next = (index + 1) % TARGETS.Length;
        item.ModifyTag(LAMP_TARGET_TAG, state => state.Enable().SetString(TARGETS[next]), false);
        RefreshLampSprite(item);
        AudioManager.Instance.Play2("click_vintage");
    }

    /// <summary>
    /// Swaps the lamp to its lit sprite (per target) while it sits in the display
    /// case, or back to the unlit sprite elsewhere. Call when the target cycles and
    /// whenever the lamp is added to or removed from a case.
    /// </summary>
    public static void RefreshLampSprite(GameItem item)
    {
        if (item == null || !item.identifier.Equals(BLACK_LAMP_ID))
        {
            return;
        }
        if (IsInDisplayCase(item))
        {
            int index = Array.IndexOf(TARGETS, GetTarget(item));
            // An unknown target falls back to the first lit sprite instead of indexing out of
            // range.
            if (index < 0)
            {
                index = 0;
            }
            item.SetSpriteQuick(LAMP_ATLAS, LAMP_SPRITE_ON[index]);
        }
        else
        {
            item.SetSpriteQuick(LAMP_ATLAS, LAMP_SPRITE_OFF);
        }
    }

    /// <summary>
    /// Number of planted black lamps whose target matches targetId.
    /// </summary>
    public static int GetLampCountForTarget(string targetId)
    {
        var inventory = EmporiumEntry.Instance.showcaseElement;
        int count = 0;
        foreach (GameItem child in inventory.childItems)
        {
            if (child.identifier.Equals(BLACK_LAMP_ID) && GetTarget(child).Equals(targetId))
            {
                count++;
            }
        }
        return count;
    }

    public static int GetBaseChance(string targetId)
    {
        int value;
        return BASE_CHANCE_BY_TARGET.TryGetValue(targetId, out value) ? value : DEFAULT_BASE_CHANCE;
    }

    /// <summary>
    /// Chance for one thief type: lamps * base contribution, plus half of
    /// the black market reputation, capped. Zero when no lamp targets it.
    /// </summary>
    public static int GetChanceForTarget(string targetId)
    {
        // Two pettyThief lamps with reputation 25 give 2 * 20 + 25 / 2 = 40 + 12 (integer
        // division) = 52. Three foodThief lamps with reputation 10 give 90 + 5 = 95, which is the
        // cap. A negative total clamps to 0.
        int lamps = GetLampCountForTarget(targetId);
        if (lamps <= 0)
        {
            return 0;
        }
        int rep = StoreReputation.GetBMReputation();
        return UnityEngine.Mathf.Clamp(lamps * GetBaseChance(targetId) + rep / REP_CHANCE_DIVISOR, 0, CHANCE_CAP);
    }

    /// <summary>
    /// Target types that currently have at least one planted lamp and the resulting chance.
    /// </summary>
    public static List<(string targetId, int chance)> GetActiveInvitations()
    {
        var invitations = new List<(string targetId, int chance)>();
        var inventory = EmporiumEntry.Instance.showcaseElement;
        // Yields one entry per target, ordered by the first matching lamp in the showcase.
        var seen = new HashSet<string>();
        foreach (GameItem child in inventory.childItems)
        {
            if (!child.identifier.Equals(BLACK_LAMP_ID))
            {
                continue;
            }
            string target = GetTarget(child);
            if (seen.Add(target))
            {
                invitations.Add((target, GetChanceForTarget(target)));
            }
        }
        return invitations;
    }

    public static void CreateBlackLampTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.identifier.Equals(BLACK_LAMP_ID))
        {
            return;
        }
        string clientName = StoreClientListDict.GetClientDisplayName(GetTarget(item));
        builder.Add(LocHelper.GetLocalizedMechanic("mech_black_lamp_signaling", clientName), RenderHandler.ColorPalette.LightRed, "");
        if (IsInDisplayCase(item))
        {
            builder.AddLine(" (" + GetChanceForTarget(GetTarget(item)) + "%)", true, RenderHandler.ColorPalette.LightRed, true);
        }
        else
        {
            builder.AddLine("");
        }
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_black_lamp_hint"), true, RenderHandler.ColorPalette.LightBlue, false, true);
    }

    /// <summary>
    /// Compares by reference, so another lamp with the same identifier in the case does not count
    /// for this one.
    /// </summary>
    private static bool IsInDisplayCase(GameItem item)
    {
        var inventory = EmporiumEntry.Instance.showcaseElement;
        foreach (GameItem child in inventory.childItems)
        {
            if (ReferenceEquals(child, item))
            {
                return true;
            }
        }
        return false;
    }
}
