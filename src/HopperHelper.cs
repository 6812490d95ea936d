/*
 * Defines the hopper items and the state they share. CreateIntake and CreateOutlet set up tags and
 * hooks for clicks, configuring, drag-to-link and placement. A link is the outlet's uniqueId
 * stored on the intake, and FindOutlet and FindIntakesOf resolve it by scanning the store.
 * Placement triggers work in stages: Watch adds one listener per intake and grid pair, and the
 * listener calls Schedule. Schedule collects intakes in pending and starts a coroutine that waits
 * a frame and runs up to 64 of them. Also here: a copy and paste clipboard of an intake's rules,
 * tooltip lines, and filter picking driven by HandleInput each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Hoppers move items from one grid into another.
///
///   - An intake sits in a grid and moves items out of that grid into the
///     inventory holding the outlet it is linked to.
///   - It can run whenever an item lands in its grid, whenever the intake
///     itself is placed, or on demand from either window.
///   - Order from 1 to 15, one window per five. 1-5 run before the machines,
///     6-10 after them, 11-15 after everything else.
///   - An intake is linked by dragging it onto an outlet, or the other way
///     round.
///   - A filter moves everything, only the listed items, or all but those,
///     and an intake can leave a number of units of each item behind.
/// </summary>
public static partial class HopperHelper
{
    public const string INTAKE_ID = "intake_hopper";
    public const string OUTLET_ID = "outlet_hopper";

    public const string INTAKE_TAG = "HOPPER_INTAKE_TAG";            // marker
    public const string OUTLET_TAG = "HOPPER_OUTLET_TAG";            // marker
    public const string LINK_INT = "HOPPER_LINK_INT";                // uniqueId of the outlet
    public const string ORDER_INT = "HOPPER_ORDER_INT";              // 1-15
    public const string FILTER_MODE_INT = "HOPPER_FILTER_MODE_INT";  // 0 everything / 1 allow / 2 block
    public const string FILTER_STRING = "HOPPER_FILTER_STRING";      // identifiers, ';' separated
    public const string KEEP_INT = "HOPPER_KEEP_INT";                // units to leave behind
    public const string ON_ADD_BOOL = "HOPPER_ON_ADD_BOOL";          // transfer as soon as something lands
    public const string ON_MOVE_BOOL = "HOPPER_ON_MOVE_BOOL";        // transfer whenever the intake itself is placed

    // Clipboard for copy & paste.
    static List<string> clipList = new List<string>();
    /// <summary>
    /// hasClipboard gates pasting; the clip fields hold a snapshot of one intake's rules.
    /// </summary>
    static bool hasClipboard;
    static int clipOrder;
    static int clipKeep;
    static int clipMode;
    static bool clipOnAdd;
    static bool clipOnMove;

    /// <summary>
    /// These values are stored in FILTER_MODE_INT and are also the toggle indexes in the intake
    /// window.
    /// </summary>
    public const int FILTER_ALL = 0;
    public const int FILTER_ALLOW = 1;
    public const int FILTER_BLOCK = 2;
    const int FILTER_MODE_COUNT = 3;

    public const int ORDER_MIN = 1;
    public const int ORDER_MAX = 15;
    /// <summary>
    /// New intakes start at 6, which WindowOf puts in window 2.
    /// </summary>
    public const int ORDER_DEFAULT = 6;
    public const int KEEP_MAX = 20;

    public const int VALUE = 300;

    public const string ATLAS = "Items/items_tool";
    public const string SPRITE_INTAKE = "hopper_in";
    public const string SPRITE_OUTLET = "hopper_out";

    public const string COLOR_INT = "HOPPER_COLOR_INT"; // 0 default, 1-8 recolour
    public const string ATLAS_COLORS = "Items/items_tool3";
    /// <summary>
    /// Valid colour indexes run from 0 to COLOR_COUNT, so there are nine in all.
    /// </summary>
    public const int COLOR_COUNT = 8;

    /// <summary>
    /// Indexed by colour index, so it holds COLOR_COUNT + 1 entries; entry 0 is the swatch for the
    /// default sprite.
    /// </summary>
    static readonly Color[] SWATCHES =
    {
        Swatch("767674"), // Rock
        Swatch("a55f44"), // Brick
        Swatch("96599b"), // Amethyst
        Swatch("748389"), // Silver
        Swatch("4c3f47"), // Obsidian
        Swatch("428d87"), // Turquoise
        Swatch("4f9993"), // Teal
        Swatch("777d4e"), // Olive
        Swatch("c37352")  // Clay
    };

    static readonly Color SWATCH_SELECTED = MachineryStyle.VALUE_TEXT;
    static readonly Color SWATCH_IDLE = new Color(1f, 1f, 1f, 0.12f);

    enum Pick { None, Items }

    const float SWATCH_SIZE = 28f;
    const float SWATCH_BORDER = 2f;
    const float SWATCH_GAP = 8f;

    static Color Swatch(string hex)
    {
        // An unparseable hex string falls back to white.
        return ColorUtility.TryParseHtmlString("#" + hex, out Color c) ? c : Color.white;
    }

    /// <summary>
    /// Element ids used to find swatches and filter toggles again after the window is built.
    /// </summary>
    static string ColorSwatchId(int index) => "color_" + index;
    static string FilterToggleId(int mode) => "filter_" + mode;

    public static int GetColor(GameItem hopper)
    {
        if (hopper == null || !hopper.IsTag(COLOR_INT))
        {
            return 0;
        }
        // An out-of-range stored value is clamped, so 12 reads as 8.
        return Mathf.Clamp(hopper.GetTagReadonly(COLOR_INT).GetInt(), 0, COLOR_COUNT);
    }

    public static void SetColor(GameItem hopper, int index)
    {
        if (!IsHopper(hopper))
        {
            return;
        }
        // Intake with index 3 gets sprite hopper_in_3 from ATLAS_COLORS, and index 0 goes back to
        // the base atlas.
        index = Mathf.Clamp(index, 0, COLOR_COUNT);
        hopper.ModifyTag(COLOR_INT, (TagState state) => state.Enable().SetInt(index), save: false);

        string baseSprite = IsIntake(hopper) ? SPRITE_INTAKE : SPRITE_OUTLET;
        if (index == 0)
        {
            hopper.SetSpriteQuick(ATLAS, baseSprite);
        }
        else
        {
            hopper.SetSpriteQuick(ATLAS_COLORS, baseSprite + "_" + index);
        }
    }

    // Defined once, used by both windows.
    static void AddColorRow(CustomUIBuilder builder, GameItem hopper, Func<CustomUIWindow> window)
    {
        builder.AddLabel(LocHelper.GetLocalizedMechanicOrDefault("mech_hopper_label_color", "Color"));
        builder.BeginRow(SWATCH_GAP, TextAnchor.MiddleLeft);
        int current = GetColor(hopper);
        // The loop includes COLOR_COUNT, which gives nine swatches with the default first.
        for (int i = 0; i <= COLOR_COUNT; i++)
        {
            int index = i;
            // Border first, the colour fill inside it.
            builder.AddImage((Sprite)null, SWATCH_SIZE, SWATCH_SIZE, ColorSwatchId(index));
            CustomUIElement border = builder.Last;
            builder.AddImage((Sprite)null, SWATCH_SIZE - SWATCH_BORDER * 2f, SWATCH_SIZE - SWATCH_BORDER * 2f);
            CustomUIElement icon = builder.Last;

            // If any element is missing, the swatch is left unwired.
            if (border == null || border.root == null || border.image == null || icon?.Rect == null)
            {
                continue;
            }

            icon.SetImageColor(SWATCHES[index]);
            // The fill is nested in the border and inset by the border width.
            MachineStorageCoordinator.NestInPlate(icon, border);
            icon.Rect.anchorMin = Vector2.zero;
            icon.Rect.anchorMax = Vector2.one;
            icon.Rect.offsetMin = new Vector2(SWATCH_BORDER, SWATCH_BORDER);
            icon.Rect.offsetMax = new Vector2(-SWATCH_BORDER, -SWATCH_BORDER);
            border.SetImageColor(index == current ? SWATCH_SELECTED : SWATCH_IDLE);
            // The border must be a raycast target for its Button to get clicks.
            border.image.raycastTarget = true;

            Button button = border.root.AddComponent<Button>();
            // No built-in transition; the selected border colour is set by hand below.
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(() =>
            {
                PlayClick();
                SetColor(hopper, index);
                // The window is looked up through the given function, so the same row works in
                // either window.
                CustomUIWindow w = window();
                for (int j = 0; j <= COLOR_COUNT; j++)
                {
                    w?.Get(ColorSwatchId(j))?.SetImageColor(j == index ? SWATCH_SELECTED : SWATCH_IDLE);
                }
            });
        }
        builder.End();
    }

    public static bool IsIntake(GameItem item) => item != null && item.IsTag(INTAKE_TAG);
    public static bool IsOutlet(GameItem item) => item != null && item.IsTag(OUTLET_TAG);
    public static bool IsHopper(GameItem item) => IsIntake(item) || IsOutlet(item);

    public static bool MayBypassGridRules(GameItem item, GameInventory inv)
    {
        // An owned hopper may ignore grid rules anywhere except in inventories tagged
        // NO_HOPPER_INVENTORY_TAG. A null inventory also allows it.
        return IsHopper(item) && GeneralHelper.IsItemOwned(item) && (inv == null || !inv.IsTag(NO_HOPPER_INVENTORY_TAG));
    }

    public const string NO_HOPPER_INVENTORY_TAG = "NO_HOPPER_INVENTORY_TAG"; // marker

    public static GameItem CreateIntake()
    {
        GameItem item = CreateCommon(SPRITE_INTAKE,
            LocHelper.GetLocalizedItem("item_intake_hopper_name"),
            LocHelper.GetLocalizedItem("item_intake_hopper_desc"));

        item.EnableTag(INTAKE_TAG, verbose: false);
        // Every tag is set at creation so later reads have values. A link of 0 means unlinked.
        item.ModifyTag(LINK_INT, (TagState state) => state.Enable().SetInt(0), save: false);
        item.ModifyTag(ORDER_INT, (TagState state) => state.Enable().SetInt(ORDER_DEFAULT), save: false);
        item.ModifyTag(FILTER_MODE_INT, (TagState state) => state.Enable().SetInt(FILTER_ALL), save: false);
        item.ModifyTag(FILTER_STRING, (TagState state) => state.Enable().SetString(""), save: false);
        item.ModifyTag(KEEP_INT, (TagState state) => state.Enable().SetInt(0), save: false);
        item.ModifyTag(ON_ADD_BOOL, (TagState state) => state.Enable().SetBool(false), save: false);
        item.ModifyTag(ON_MOVE_BOOL, (TagState state) => state.Enable().SetBool(false), save: false);

        // A click on an owned intake opens its window.
        item.mayActivateSlotItemFunc = (self, _, __) => GeneralHelper.IsItemOwned(self);
        item.canActivateSlotItemFunc = (self, _, __) => GeneralHelper.IsItemOwned(self);
        item.onActivateSlotItemFunc = (self, _, __) => OpenWindow(self);

        // Nothing is scheduled while a save is being decoded.
        item.onSlotAddItemFunc += (GameItem self, GameInventory inv, SlotMarker _) =>
        {
            // Each placement registers the new grid with Watch, so on-add triggers follow the
            // intake.
            Watch(self, inv);
            if (!SaveManager.IsDecoding && IsOnMove(self))
            {
                Schedule(self);
            }
        };

        return item;
    }

    public static bool IsOnAdd(GameItem intake) => intake.GetTagReadonly(ON_ADD_BOOL).GetBool();
    public static bool IsOnMove(GameItem intake) => intake.GetTagReadonly(ON_MOVE_BOOL).GetBool();

    // An intake listens on the grid it sits in. Chained rather than
    // overwritten, because two hoppers can share a grid.
    static readonly HashSet<(GameItem, GameInventory)> watched = new HashSet<(GameItem, GameInventory)>();

    static void Watch(GameItem intake, GameInventory inv)
    {
        // The pair set stops a second listener for the same intake and grid.
        if (intake == null || inv == null || watched.Contains((intake, inv)))
        {
            return;
        }
        watched.Add((intake, inv));

        inv.onSlotAddItemEndFunc += (added, addedTo, _) =>
        {
            // Hoppers added to the grid never trigger runs, nor does the intake itself.
            if (added == null || added == intake || IsHopper(added))
            {
                return;
            }
            if (intake.parentInventory != addedTo)
            {
                return; // the intake has since left this grid
            }
            if (SaveManager.IsDecoding || !IsOnAdd(intake))
            {
                return;
            }
            Schedule(intake);
        };
    }

    // Intakes that fire close together are collected and run in one pass.
    static readonly HashSet<GameItem> pending = new HashSet<GameItem>();
    static bool batchQueued;
    static bool batchRunning;
    const int MAX_PENDING_PER_BATCH = 64;

    /// <summary>
    /// Set during Run and TryRouteOverflow, so transfers started by their own item moves are
    /// refused.
    /// </summary>
    static bool transferring; // re-entrancy

    static void Schedule(GameItem intake)
    {
        // Items that land during a batch or a transfer fire listeners; this guard keeps those from
        // queueing more runs.
        if (batchRunning || transferring || intake == null || IsAway())
        {
            return;
        }
        pending.Add(intake);
        if (batchQueued || OverlayHandler.current == null)
        {
            return; // the pass already queued will find it
        }
        batchQueued = true;
        // Without OverlayHandler.current the intake stays in pending until a later Schedule can
        // start the pass.
        OverlayHandler.current.StartCoroutine(RunPending());
    }

    static IEnumerator RunPending()
    {
        // Wait a frame so that every intake firing in the same frame joins
        // this pass.
        yield return null;
        // Reset so a Schedule after this pass can queue a new one.
        batchQueued = false;
        batchRunning = true;
        try
        {
            int done = 0;
            // At most 64 intakes run per pass.
            var work = pending.Take(MAX_PENDING_PER_BATCH).ToList();
            foreach (var intake in work)
            {
                if ((object)intake is GameItemElement element && element.IsDestroyed())
                {
                    continue;
                }
                if (!GeneralHelper.IsItemOwned(intake))
                {
                    continue; // between scheduling and this pass running
                }
                // RunAndRecord also watches the intake's current grid.
                done += RunAndRecord(intake);
            }
            if (done > 0)
            {
                PlayTransfer();
            }
        }
        finally
        {
            batchRunning = false;
            // Clearing everything here, including any intake past the first 64, means the next
            // Schedule starts a new set.
            pending.Clear();
        }
    }

    public static GameItem CreateOutlet()
    {
        GameItem item = CreateCommon(SPRITE_OUTLET,
            LocHelper.GetLocalizedItem("item_outlet_hopper_name"),
            LocHelper.GetLocalizedItem("item_outlet_hopper_desc"));

        item.EnableTag(OUTLET_TAG, verbose: false);

        // A click on an outlet runs every intake linked to it.
        item.mayActivateSlotItemFunc = (self, _, __) => GeneralHelper.IsItemOwned(self);
        // Activation is offered when owned but allowed only with a linked intake.
        item.canActivateSlotItemFunc = (self, _, __) => GeneralHelper.IsItemOwned(self) && FindIntakesOf(self).Count > 0;
        item.onActivateSlotItemFunc = (self, _, __) => RunOutlet(self);

        // Configuring an outlet opens its own window.
        item.EnableTag("CONFIGURE_TAG", verbose: false);
        item.onConfigureSlotItemFunc = (self, _, __) => OpenOutletWindow(self);

        item.onSlotAddItemFunc += (self, _, __) => self.EnableTag("CONFIGURE_TAG", verbose: false);

        return item;
    }

    static void RunOutlet(GameItem outlet)
    {
        // Moved units are summed so one sound covers all intakes.
        int moved = 0;
        foreach (GameItem intake in FindIntakesOf(outlet))
        {
            moved += RunAndRecord(intake);
        }
        if (moved > 0)
        {
            PlayTransfer();
        }
    }

    static GameItem CreateCommon(string sprite, string name, string description)
    {
        GameItem item = ItemDirectory.CreateEmptyItem().SetSpriteAndShape(ATLAS, sprite);

        item.name = name;
        item.shortDescription = description;
        item.unitValue = VALUE;
        item.EnableTag("IMPORTANT_TAG", verbose: false);

        AudioHelper.InitSmallMachine(item);

        item.maySelectSlotItemFunc = (_, __, ___) => true;
        // Selection is always offered but allowed only for owned hoppers.
        item.canSelectSlotItemFunc = (self, _, __) => GeneralHelper.IsItemOwned(self);

        // Drag one onto the other to link them. Both kinds are wired the same
        // way, so either one can be the target.
        item.mayThisTargetItemFunc += (s, t) => CanLinkPair(s, t);
        item.canThisTargetItemFunc += (s, t) => CanLinkPair(s, t);
        item.onThisTargetItemFunc += (s, t) =>
        {
            if (!CanLinkPair(s, t))
            {
                return;
            }

            // CanLinkPair has confirmed one is an intake and the other an outlet, so each picks
            // the right one.
            GameItem intake = IsIntake(s) ? s : t;
            GameItem outlet = IsOutlet(s) ? s : t;

            Link(intake, outlet);
            AudioManager.Instance?.Play3("scanner_activate");

            // The open intake window's title is updated if it belongs to this intake.
            if (openItem == intake)
            {
                RefreshLink();
            }
        };

        item.onSlotAddItemFunc += (self, _, __) => EnsureLabel(self);

        return item;
    }

    // An owned hopper without a custom name gets a numbered one.
    static void EnsureLabel(GameItem hopper)
    {
        if (hopper == null || GeneralHelper.HasCustomName(hopper) || !GeneralHelper.IsItemOwned(hopper) || PlayerStore.Instance == null)
        {
            return;
        }
        // The counter lives on PlayerStore, so labels go #1, #2 and so on across all hoppers.
        PlayerStore.Instance.hopperLabelCounter++;
        GeneralHelper.SetCustomName(hopper, "#" + PlayerStore.Instance.hopperLabelCounter);
    }

    static string Label(GameItem hopper) => hopper.GetDisplayName(true);

    /// <summary>
    /// A named hopper shows its label followed by the item name in parentheses.
    /// </summary>
    static string WindowTitle(GameItem hopper) => GeneralHelper.HasCustomName(hopper)
        ? Label(hopper) + " (" + hopper.name + ")"
        : hopper.name;

    public static bool CanLink(GameItem intake, GameItem outlet)
    {
        return IsIntake(intake) && IsOutlet(outlet) && GeneralHelper.IsItemOwned(intake, outlet);
    }

    // Either arrangement, intake onto outlet or outlet onto intake.
    static bool CanLinkPair(GameItem a, GameItem b)
    {
        // Linking a hopper to itself is rejected.
        if (a == null || b == null || a == b)
        {
            return false;
        }
        if (!(IsIntake(a) && IsOutlet(b)) && !(IsOutlet(a) && IsIntake(b)))
        {
            return false;
        }
        return GeneralHelper.IsItemOwned(a, b);
    }

    public static void Link(GameItem intake, GameItem outlet)
    {
        if (!CanLink(intake, outlet))
        {
            return;
        }
        // FindOutlet and FindIntakesOf compare this against each item's uniqueId.
        int id = outlet.GetUniqueID();
        intake.ModifyTag(LINK_INT, (TagState state) => state.Enable().SetInt(id), save: false);
    }

    public static void Unlink(GameItem intake)
    {
        // Unlinking writes 0, the same value a new intake starts with.
        intake.ModifyTag(LINK_INT, (TagState state) => state.Enable().SetInt(0), save: false);
    }

    public static GameItem FindOutlet(GameItem intake)
    {
        // An outlet that no longer exists, or is not owned, resolves to null like an unlinked
        // intake.
        int id = intake.GetTagReadonly(LINK_INT).GetInt();
        if (id == 0)
        {
            return null;
        }
        foreach (GameItem item in PlayerStore.Instance.FindAllItem(true))
        {
            if (item.uniqueId == id && IsOutlet(item) && GeneralHelper.IsItemOwned(item))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Every owned intake linked to this outlet. Any number can point at one.
    /// </summary>
    public static List<GameItem> FindIntakesOf(GameItem outlet)
    {
        var found = new List<GameItem>();
        // A uniqueId of 0 would match every unlinked intake, so it returns none.
        if (outlet == null || outlet.uniqueId == 0)
        {
            return found;
        }
        foreach (GameItem item in PlayerStore.Instance.FindAllItem(true))
        {
            if (IsIntake(item) && GeneralHelper.IsItemOwned(item) && item.GetTagReadonly(LINK_INT).GetInt() == outlet.uniqueId)
            {
                found.Add(item);
            }
        }
        return found;
    }

    // The item holding the hopper's inventory, or the store itself.
    static string PlaceName(GameItem hopper)
    {
        GameItem parent = hopper?.parentInventory?.GetParentItem();
        return parent == null
            ? LocHelper.GetLocalizedMechanic("mech_hopper_place_store")
            : parent.GetDisplayName(true);
    }

    /// <summary>
    /// Stored values are clamped when read, so an order of 0 reads as 1.
    /// </summary>
    public static int GetOrder(GameItem intake) => Mathf.Clamp(intake.GetTagReadonly(ORDER_INT).GetInt(), ORDER_MIN, ORDER_MAX);
    public static int GetKeep(GameItem intake) => Mathf.Clamp(intake.GetTagReadonly(KEEP_INT).GetInt(), 0, KEEP_MAX);
    public static int GetFilterMode(GameItem intake) => Mathf.Clamp(intake.GetTagReadonly(FILTER_MODE_INT).GetInt(), FILTER_ALL, FILTER_BLOCK);

    /// <summary>
    /// Orders 1-5 give 1, 6-10 give 2 and 11-15 give 3; for example order 11 gives window 3.
    /// </summary>
    public static int WindowOf(int order) => order <= 5 ? 1 : (order <= 10 ? 2 : 3);

    static string WindowName(int order)
    {
        switch (WindowOf(order))
        {
            case 1: return LocHelper.GetLocalizedMechanic("mech_hopper_window_before_machines");
            case 2: return LocHelper.GetLocalizedMechanic("mech_hopper_window_after_machines");
            default: return LocHelper.GetLocalizedMechanic("mech_hopper_window_after_everything");
        }
    }

    static string Unlinked() => LocHelper.GetLocalizedMechanic("mech_hopper_unlinked");
    static string LinkedTo(string labels) => LocHelper.GetLocalizedMechanic("mech_hopper_linked_to", new object[] { labels });
    static string KeepLine(int keep) => LocHelper.GetLocalizedMechanic("mech_hopper_keep", new object[] { keep });

    static string OnAddCaption() => LocHelper.GetLocalizedMechanic("mech_hopper_toggle_on_add");
    static string OnMoveCaption() => LocHelper.GetLocalizedMechanic("mech_hopper_toggle_on_move");

    // Pasting only ever moves the rules, never the link.
    public static bool HasClipboard => hasClipboard;

    public static void CopySettings(GameItem intake)
    {
        clipOrder = GetOrder(intake);
        clipKeep = GetKeep(intake);
        clipMode = GetFilterMode(intake);
        // GetFilterList builds a new list, so later edits to the intake do not change the
        // clipboard.
        clipList = GetFilterList(intake);
        clipOnAdd = IsOnAdd(intake);
        clipOnMove = IsOnMove(intake);
        hasClipboard = true;
    }

    public static bool PasteSettings(GameItem intake)
    {
        if (!hasClipboard)
        {
            return false;
        }
        intake.ModifyTag(ORDER_INT, (TagState state) => state.Enable().SetInt(clipOrder), save: false);
        intake.ModifyTag(KEEP_INT, (TagState state) => state.Enable().SetInt(clipKeep), save: false);
        intake.ModifyTag(FILTER_MODE_INT, (TagState state) => state.Enable().SetInt(clipMode), save: false);
        // SetFilterList removes duplicates on write.
        SetFilterList(intake, clipList);
        intake.ModifyTag(ON_ADD_BOOL, (TagState state) => state.Enable().SetBool(clipOnAdd), save: false);
        intake.ModifyTag(ON_MOVE_BOOL, (TagState state) => state.Enable().SetBool(clipOnMove), save: false);
        return true;
    }

    static string FilterSummary(GameItem intake)
    {
        int mode = GetFilterMode(intake);
        int count = GetFilterList(intake).Count;
        switch (mode)
        {
            case FILTER_ALLOW: return LocHelper.GetLocalizedMechanic("mech_hopper_moves_only_listed", new object[] { count });
            case FILTER_BLOCK: return LocHelper.GetLocalizedMechanic("mech_hopper_moves_except_listed", new object[] { count });
            default: return LocHelper.GetLocalizedMechanic("mech_hopper_moves_everything");
        }
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (IsHopper(item))
        {
            // The label is set first so the outlet or intake lines can show it.
            EnsureLabel(item);
        }

        if (IsIntake(item))
        {
            builder.AddLine(" ");

            GameItem outlet = FindOutlet(item);
            if (outlet == null)
            {
                builder.AddLine(Unlinked(), true, RenderHandler.ColorPalette.LightGray);
            }
            else
            {
                builder.AddLine(LinkedTo(Label(outlet)), true, RenderHandler.ColorPalette.LightCyan);
            }

            builder.AddLine(OrderText(item), true, RenderHandler.ColorPalette.LightCyan);
            builder.AddLine(FilterSummary(item), true, RenderHandler.ColorPalette.LightCyan);

            int keep = GetKeep(item);
            if (keep > 0)
            {
                builder.AddLine(KeepLine(keep), true, RenderHandler.ColorPalette.LightCyan);
            }

            if (IsOnAdd(item))
            {
                builder.AddLine(OnAddCaption(), true, RenderHandler.ColorPalette.LightCyan);
            }
            if (IsOnMove(item))
            {
                builder.AddLine(OnMoveCaption(), true, RenderHandler.ColorPalette.LightCyan);
            }
        }
        else if (IsOutlet(item))
        {
            builder.AddLine(" ");

            List<GameItem> intakes = FindIntakesOf(item);
            if (intakes.Count == 0)
            {
                builder.AddLine(Unlinked(), true, RenderHandler.ColorPalette.LightGray);
            }
            else
            {
                // All linked intake labels, comma separated.
                string labels = string.Join(", ", intakes.Select(Label));
                builder.AddLine(LinkedTo(labels), true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }

    public static bool IsBusy => picking != Pick.None;

    static Pick picking = Pick.None;
    static GameItem pickingFor;

    // Escape is eaten while picking; the window's closeOnEscape is restored
    // a frame after the pick ends.
    static int consumedEscapeFrame = -1;
    static int restoreCloseOnEscapeFrame = -1;

    /// <summary>
    /// Lets other code check that Escape was already used to end a pick this frame.
    /// </summary>
    public static bool ConsumedEscapeThisFrame() => consumedEscapeFrame == Time.frameCount;

    static void RestoreCloseOnEscapeIfDue()
    {
        if (restoreCloseOnEscapeFrame < 0 || Time.frameCount < restoreCloseOnEscapeFrame)
        {
            return;
        }
        restoreCloseOnEscapeFrame = -1;
        // A new pick begun since then keeps closeOnEscape off.
        if (picking != Pick.None)
        {
            return;
        }
        CustomUIWindow window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow("intake_hopper") : null;
        if (window != null)
        {
            window.closeOnEscape = true;
        }
    }

    /// <summary>
    /// Called every frame. While picking, Escape and secondary-click cancel,
    /// and a primary-click on an item adds it to the filter list.
    /// </summary>
    public static void HandleInput()
    {
        // This runs before the picking check, so the restore happens even after the pick has
        // ended.
        RestoreCloseOnEscapeIfDue();
        if (picking == Pick.None)
        {
            return;
        }
        // A destroyed or missing intake ends the pick.
        if (pickingFor == null || ((object)pickingFor is GameItemElement e && e.IsDestroyed()))
        {
            StopPick();
            return;
        }

        if (KeyBindHelper.GetBackDown())
        {
            consumedEscapeFrame = Time.frameCount;
            StopPick();
            return;
        }
        if (KeyBindHelper.GetKeyDown("secondary_click"))
        {
            StopPick();
            return;
        }

        // While picking, the pick prompt replaces the item tooltip.
        ItemTooltipHandler.current?.Disable();

        // Null while the pointer is over the store UI, which shows the hint.
        GameItem hit = HoveredStoreItem();
        bool willAdd = PickVerdict(hit, out string message);
        TooltipManager._instance?.SetAndShowTooltip(message);

        if (!Input.GetMouseButtonDown(0) || hit == null)
        {
            return;
        }

        // A refused click plays a negative beep, and the list is left as it is.
        if (!willAdd)
        {
            EmporiumAudioPlayer.Instance?.audioNegativeTwoBeep.Play();
            return;
        }

        List<string> list = GetFilterList(pickingFor);
        list.Add(hit.identifier);
        SetFilterList(pickingFor, list);
        EmporiumAudioPlayer.Instance?.PlayUnMatched();
        RebuildList();
    }

    static GameItem HoveredStoreItem()
    {
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
        {
            return null;
        }
        return RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
    }

    /// <summary>
    /// Checks run in order: nothing hovered, then hoppers or unowned or unnamed items, then
    /// duplicates. message is set on every path.
    /// </summary>
    static bool PickVerdict(GameItem hit, out string message)
    {
        if (hit == null)
        {
            message = PickHint();
            return false;
        }
        if (IsHopper(hit) || !GeneralHelper.IsItemOwned(hit) || string.IsNullOrEmpty(hit.identifier))
        {
            message = LocHelper.GetLocalizedMechanic("mech_hopper_pick_cannot", new object[] { hit.GetDisplayName(true) });
            return false;
        }
        if (GetFilterList(pickingFor).Contains(hit.identifier))
        {
            message = LocHelper.GetLocalizedMechanic("mech_hopper_pick_already", new object[] { hit.GetDisplayName(true) });
            return false;
        }
        message = LocHelper.GetLocalizedMechanic("mech_hopper_pick_add", new object[] { hit.GetDisplayName(true) });
        return true;
    }

    static void StartPick(Pick what)
    {
        // Picking needs an open intake window to add to.
        if (openItem == null)
        {
            return;
        }
        picking = what;
        pickingFor = openItem;
        // Escape now ends the pick instead of closing the window.
        GuardEscape(true);
        RefreshLink();
        RebuildList();
    }

    static void StopPick()
    {
        if (picking == Pick.None)
        {
            return;
        }
        picking = Pick.None;
        pickingFor = null;

        // Take the pick prompt down and give the item tooltip back.
        TooltipManager._instance?.HideTooltip();

        // The item tooltip comes back only when the pointer is not over the store UI.
        if (!(StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI))
        {
            ItemTooltipHandler.current?.Enable();
        }

        GuardEscape(false);
        RefreshLink();
        RebuildList();
    }

    static void GuardEscape(bool active)
    {
        CustomUIWindow window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (active)
        {
            if (window != null)
            {
                window.closeOnEscape = false;
            }
            restoreCloseOnEscapeFrame = -1;
        }
        else
        {
            // Restored a frame later, so the Escape that ended the pick does not also close the
            // window.
            restoreCloseOnEscapeFrame = Time.frameCount + 1;
        }
    }

    // ------------------------------------------------------------------ UI ---

    const string WINDOW_ID = "intake_hopper";
    const float WINDOW_WIDTH = 700f;
    const float WINDOW_HEIGHT = 760f;
    const float LIST_PAD = 4f;
    const float LIST_HEIGHT = 196f;

    /// <summary>
    /// Three chips per grid row.
    /// </summary>
    const int CHIP_COLUMNS = 3;

    const float CHIP_WIDTH = 200f;
    const float CHIP_HEIGHT = 92f;
    const float CHIP_ICON = 40f;

    const string UNLINK_BUTTON_ID = "unlink";
    const string ORDER_LABEL_ID = "order";
    const string KEEP_LABEL_ID = "keep";
    const string ADD_BUTTON_ID = "add_items";
    const string PASTE_BUTTON_ID = "paste";

    /// <summary>
    /// The intake shown in the window and its chip container; both are null while closed.
    /// </summary>
    static GameItem openItem;
    static RectTransform listHost;
    static bool silentRebuild; // re-opening to refresh the layout must not re-play the close/open pair

    // Display name and sprite per identifier, staged once.
    static readonly Dictionary<string, (string name, Sprite sprite)> describeCache = new Dictionary<string, (string name, Sprite sprite)>();

    /// <summary>
    /// Stages a throwaway item for the identifier to read its name and sprite, then destroys it if
    /// it is unplaced. An unknown identifier falls back to the raw identifier and no sprite. Either
    /// result is cached, so the lookup is not repeated.
    /// </summary>
    static (string name, Sprite sprite) Describe(string identifier)
    {
        if (describeCache.TryGetValue(identifier, out (string, Sprite) cached))
        {
            return cached;
        }
        string name = identifier;
        Sprite sprite = null;
        GameItem staged = DirectoryMaster.Item(identifier, true);
        if (staged != null)
        {
            name = staged.GetDisplayName(false);
            sprite = ((object)staged as GameItemElement)?.ResolveSpriteByName(staged.spritePath);
            GraphUtils.DestroyIfUnplaced(staged);
        }
        describeCache[identifier] = (name, sprite);
        return (name, sprite);
    }

    /// <summary>
    /// OnClose of the intake window. It ends any pick as StopPick does, without GuardEscape, and
    /// cancels a pending closeOnEscape restore.
    /// </summary>
    static void ResetWindowState()
    {
        if (!silentRebuild && openItem != null)
        {
            AudioManager.Instance?.TryPlayOne(openItem.soundContainerClose);
        }
        if (picking != Pick.None)
        {
            picking = Pick.None;
            pickingFor = null;
            TooltipManager._instance?.HideTooltip();
            if (!(StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI))
            {
                ItemTooltipHandler.current?.Enable();
            }
        }
        openItem = null;
        listHost = null;
        restoreCloseOnEscapeFrame = -1;
    }

    static string OrderText(GameItem intake)
    {
        int order = GetOrder(intake);
        // Order 12 reads as window 3, the after-everything text.
        return LocHelper.GetLocalizedMechanic("mech_hopper_run_order", new object[] { order, WindowName(order) });
    }

    static string KeepText(GameItem intake)
    {
        int keep = GetKeep(intake);
        // A keep of zero has its own text.
        return keep == 0 ? LocHelper.GetLocalizedMechanic("mech_hopper_keep_none") : KeepLine(keep);
    }

    static string PickHint() => LocHelper.GetLocalizedMechanic("mech_hopper_pick_hint");
    static string AddItemsCaption() => LocHelper.GetLocalizedMechanic("mech_hopper_btn_add_items");

    static string FilterCaption(int mode)
    {
        switch (mode)
        {
            case 1: return LocHelper.GetLocalizedMechanic("mech_hopper_filter_allow");
            case 2: return LocHelper.GetLocalizedMechanic("mech_hopper_filter_block");
            default: return LocHelper.GetLocalizedMechanic("mech_hopper_filter_all");
        }
    }
}
