/*
 * Defines a coordinator machine item whose presets each name a group of owned storages by unique
 * id, the content tabs to restore for each, and a hotkey; all presets are stored as JSON in a tag
 * on the item. HandleInput polls input with GetKeyDown and frame counts, so it belongs in a
 * per-frame update: it serves key capture first, then storage picking, and otherwise checks
 * pressed hotkeys against the coordinator in reach and toggles the matching groups. The
 * configuration window keeps its state in static fields (open item, loaded presets, list
 * container, active mode), which OpenWindow sets and ResetWindowState clears on close. Every edit
 * saves the whole list back to the item and rebuilds the list UI from scratch. Starting one mode
 * stops the other, and while either runs the window's Escape-to-close is off, coming back a frame
 * after the mode ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small machine that toggles groups of storages by hotkey. Open it and add the
/// storages you want to a preset by clicking them. Pressing the preset's key while
/// the machine is in reach flips every storage in the group open or shut in one
/// go, each remembering its own tab.
/// </summary>
public class MachineStorageCoordinator
{
    /// <summary>
    /// Tag that marks an item as a coordinator; tooltips, reach searches and pick checks all test
    /// for it.
    /// </summary>
    public const string STORAGE_COORDINATOR_TAG = "STORAGE_COORDINATOR_TAG";
    /// <summary>
    /// Tag whose string value holds the serialized PresetList for one coordinator item.
    /// </summary>
    public const string STORAGE_COORDINATOR_PRESETS_STRING = "STORAGE_COORDINATOR_PRESETS_STRING";

    private const string WINDOW_ID = "storage_coordinator";
    private const string STATUS_LABEL_ID = "status";

    private const float WINDOW_WIDTH = 760f;
    private const float WINDOW_HEIGHT = 440f;
    private const float LIST_HEIGHT = 300f;

    private const float NAME_FIELD_WIDTH = 180f; // Preset name box, only its height is measured
    private const float ROW_BUTTON_WIDTH_FACTOR = 1.5f; // Buttons on each row, half again as wide
    private const string NEW_PRESET_BUTTON_ID = "new_preset"; // The header's new preset button
    private const float INPUT_FALLBACK_HEIGHT = 32f; // Used until a field has measured itself
    private const float STATUS_FALLBACK_HEIGHT = 24f;
    private const float PRESET_SPACING = 14f; // Gap between two presets in the scroll list

    // Keys that cannot be used as preset hotkeys
    private static readonly HashSet<KeyCode> refusedKeys = new HashSet<KeyCode>
    {
        KeyCode.Escape, KeyCode.Space, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Tab,
        KeyCode.Delete, KeyCode.O, KeyCode.Alpha0, KeyCode.Keypad0, KeyCode.D,
        KeyCode.G, KeyCode.H, KeyCode.F9
    };

    /// <summary>
    /// One hotkey group; itemIds and itemTabs are kept separately, and SetTabs keeps at most one
    /// ItemTabs entry per id.
    /// </summary>
    [Serializable]
    public class Preset
    {
        public string name = ""; // Player chooses it in the window
        public int keyCode;      // KeyCode stored as an int
        public List<int> itemIds = new List<int>();
        public List<ItemTabs> itemTabs = new List<ItemTabs>();

        // The tab selection to restore when this item gets toggled open
        public string GetTabs(int itemId)
        {
            // Returns null when the list is null or has no entry for the id, which the toggle
            // passes on as the tab selection.
            return itemTabs?.Find(t => t.itemId == itemId)?.tabs;
        }

        /// <summary>
        /// Replaces the entry for the id; a null or empty tabs string only removes it, which
        /// RemoveItem relies on to drop a storage's tabs.
        /// </summary>
        public void SetTabs(int itemId, string tabs)
        {
            if (itemTabs == null)
                itemTabs = new List<ItemTabs>();
            itemTabs.RemoveAll(t => t.itemId == itemId);
            if (!string.IsNullOrEmpty(tabs))
                itemTabs.Add(new ItemTabs { itemId = itemId, tabs = tabs });
        }
    }

    /// <summary>
    /// Serializable pair, since JsonUtility cannot write a dictionary from item id to tab
    /// selection.
    /// </summary>
    [Serializable]
    public class ItemTabs
    {
        public int itemId;
        public string tabs = "";
    }

    /// <summary>
    /// Wrapper so JsonUtility, which needs an object at the top level, can write and read the list.
    /// </summary>
    [Serializable]
    private class PresetList
    {
        public List<Preset> presets = new List<Preset>();
    }

    /// <summary>
    /// Filled lazily on the first key capture and reused after that.
    /// </summary>
    private static KeyCode[] keyboardKeys;

    // Preset being filled by clicking storages
    private static Preset pickingPreset;
    // Preset waiting for its key
    private static Preset capturingPreset;
    /// <summary>
    /// Frame in which Escape ended a mode, or -1; ConsumedEscapeThisFrame compares it with the
    /// current frame.
    /// </summary>
    private static int consumedEscapeFrame = -1;

    // The window's Escape-to-close is off while a mode runs and comes back on
    // this frame after it ended. -1 means nothing is pending.
    private static int restoreCloseOnEscapeFrame = -1;

    // Chip plate colors
    private static readonly Color CHIP_COLOR_NORMAL = new Color(1f, 1f, 1f, 0.1f);
    private static readonly Color CHIP_COLOR_HIGHLIGHTED = new Color(1f, 1f, 1f, 0.28f);
    private static readonly Color CHIP_COLOR_PRESSED = new Color(1f, 1f, 1f, 0.45f);

    /// <summary>
    /// Chip grid: four chips per row, each 170 by 124, with a 48 pixel icon and 4 pixel padding
    /// that also spaces rows and columns.
    /// </summary>
    public const int CHIP_COLUMNS = 4;
    public const float CHIP_WIDTH = 170f;
    public const float CHIP_HEIGHT = 124f;
    private const float ICON_SIZE = 48f;
    private const float CHIP_PADDING = 4f;

    /// <summary>
    /// Open window state, set by OpenWindow and cleared by ResetWindowState; with the window
    /// closed, presets is null and the edit methods return early.
    /// </summary>
    private static GameItem openItem;
    private static List<Preset> presets;
    private static RectTransform listHost;

    public static GameItem StorageCoordinator()
    {
        // Builds the coordinator item definition; each method below reads its presets from
        // whichever coordinator item it is handed.
        var item = ItemDirectory.CreateEmptyItem()
            .SetSpriteAndShape("Items/items_tool", "storage_coordinator");
        item.name = LocHelper.GetLocalizedItem("item_storage_coordinator_name");
        item.shortDescription = LocHelper.GetLocalizedItem("item_storage_coordinator_desc");
        item.unitValue = 400;
        item.EnableTag(STORAGE_COORDINATOR_TAG);
        item.EnableTag("IMPORTANT_TAG");
        item.SetGameItemType("MACHINE");

        item.mayInventoryAddItemFunc = (self, inv) =>
        {
            // Walks up from the target inventory through each parent item and refuses the move if
            // any ancestor is tagged as a backpack, so nesting deeper inside one is refused too.
            for (var cur = inv?.GetParentItem(); cur != null; cur = cur.parentInventory?.GetParentItem())
                if (cur.IsTag("BACKPACK_TAG")) return false;
            return true;
        };
        // Opening the window from the slot is allowed only for an owned coordinator.
        item.mayActivateSlotItemFunc = (self, _, _) => GeneralHelper.IsItemOwned(self);
        item.canActivateSlotItemFunc = (self, _, _) => GeneralHelper.IsItemOwned(self);
        item.onActivateSlotItemFunc = (self, _, _) => OpenWindow(self);

        AudioHelper.InitSmallMachine(item);
        return item;
    }

    // Shows the groups the player set up and which key flips each of them
    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        // Called for every item, so anything without the coordinator tag adds nothing.
        if (!item.IsTag(STORAGE_COORDINATOR_TAG)) return;

        var groups = LoadPresets(item);
        // The no-presets line is only added when the list is empty; the loop below then adds
        // nothing.
        if (groups.Count == 0)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_storage_coordinator_no_presets"),
                color: RenderHandler.ColorPalette.LightGray);
        }
        foreach (var group in groups)
        {
            // A group with exactly one storage uses the singular string without a count; every
            // other count, zero included, uses the plural one.
            var line = group.itemIds.Count == 1
                ? LocHelper.GetLocalizedMechanic("mech_storage_coordinator_preset_line_one",
                    group.name, KeyName(group.keyCode))
                : LocHelper.GetLocalizedMechanic("mech_storage_coordinator_preset_line",
                    group.name, KeyName(group.keyCode), group.itemIds.Count);
            builder.AddLine(line, color: RenderHandler.ColorPalette.LightCyan);
        }
        builder.AddEmptyLine(14);
    }

    public static List<Preset> LoadPresets(GameItem item)
    {
        // Each call parses the JSON again, so the list returned is a fresh copy and changes to it
        // are kept only through SavePresets.
        var json = item.GetTagReadonly(STORAGE_COORDINATOR_PRESETS_STRING).GetString();
        if (string.IsNullOrEmpty(json)) return new List<Preset>();
        try
        {
            // Parse errors end in the catch below; a missing or empty tag gives an empty list
            // instead of null.
            return JsonUtility.FromJson<PresetList>(json)?.presets ?? new List<Preset>();
        }
        catch (Exception e)
        {
            Debug.LogWarning("[StorageCoordinator] Could not read presets, starting empty: " + e.Message);
            return new List<Preset>();
        }
    }

    public static void SavePresets(GameItem item, List<Preset> presets)
    {
        // The whole list is written in one tag string, replacing what was stored before.
        var json = JsonUtility.ToJson(new PresetList { presets = presets });
        item.ModifyTag(STORAGE_COORDINATOR_PRESETS_STRING, state => state.Enable().SetString(json));
    }

    private static string KeyName(int keyCode)
    {
        // keyCode 0 is KeyCode.None, the value of a preset that has no key yet.
        var key = (KeyCode)keyCode;
        if (key == KeyCode.None)
            return LocHelper.GetLocalizedMechanic("mech_storage_coordinator_no_key");
        // Top-row digits show as the bare digit, for example Alpha5 gives "5"; every other key
        // uses its enum name.
        if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
            return (key - KeyCode.Alpha0).ToString();
        return key.ToString();
    }

    // First owned coordinator that is somewhere the player can reach: outside the
    // store, in the afterhour window, otherwise one of the visible windows
    public static GameItem FindCoordinatorInReach()
    {
        // Outside, only the afterhour window is searched and the visible windows are not.
        if (MapUIManager.Instance != null && MapUIManager.Instance.isOutside)
            return FindCoordinatorIn(EmporiumEntry.Instance.afterhourWindow);

        foreach (var window in WindowsHandler.current.visibleWindows)
        {
            var coordinator = FindCoordinatorIn(window);
            if (coordinator != null) return coordinator;
        }
        return null;
    }

    /// <summary>
    /// Returns the first owned coordinator in the graph's traversal order, or null.
    /// </summary>
    private static GameItem FindCoordinatorIn(GraphNodeStorage root) => GraphUtils
        .FindAllChildrenType<GameItem>(root, i => i.IsTag(STORAGE_COORDINATOR_TAG) && GeneralHelper.IsItemOwned(i))
        .FirstOrDefault();

    // Only owned storages with an unlocked content window can be opened
    private static bool CanOpenContent(GameItem item)
    {
        // The same rule as PickVerdict's refusal, checked again at toggle time since a storage can
        // be locked or lose its owner after it was added.
        return item != null
            && item.contentWindow != null
            && !item.contentWindow.isLocked
            && GeneralHelper.IsItemOwned(item);
    }

    /// <summary>
    /// Maps unique id to owned item, skipping items with id 0; if two items shared an id, the one
    /// found later would win.
    /// </summary>
    private static Dictionary<int, GameItem> OwnedItemsById()
    {
        var byId = new Dictionary<int, GameItem>();
        foreach (var owned in PlayerStore.Instance.FindAllItem(true))
        {
            if (owned.uniqueId != 0) byId[owned.uniqueId] = owned;
        }
        return byId;
    }

    // Any storage of the group closed means they all open; otherwise they all close
    public static void TogglePresets(List<Preset> presetGroup)
    {
        // Ids whose item is no longer owned are skipped silently here, while the window shows them
        // as missing chips.
        var byId = OwnedItemsById();
        var items = new List<GameItem>();
        var tabsByItem = new Dictionary<GameItem, string>();
        foreach (var preset in presetGroup)
        {
            foreach (var id in preset.itemIds)
            {
                // An item listed in two presets of the group is taken once, with the tabs of the
                // first preset that lists it.
                if (!byId.TryGetValue(id, out var item) || !CanOpenContent(item) || items.Contains(item))
                    continue;
                items.Add(item);
                tabsByItem[item] = preset.GetTabs(id);
            }
        }
        if (items.Count == 0) return;

        // Opening wins: if even one storage is closed, only the closed ones open and the open ones
        // stay; all are closed only when every one is already visible.
        if (items.Any(i => !i.contentWindow.IsVisible()))
        {
            // Each opened window is placed 24 pixels right and 24 down from the previous one,
            // starting at the cursor; with three closed storages they land at offsets 0, 24 and
            // 48. Storages already open do not advance the offset.
            var start = (Vector2)Input.mousePosition;
            var stagger = 0;
            foreach (var item in items)
            {
                if (item.contentWindow.IsVisible()) continue;
                // Same call as a double click
                ItemMouseDoubleClickHandler.current.OpenContentAction(item, start + new Vector2(STATUS_FALLBACK_HEIGHT, -24f) * stagger);
                // Tabs are applied after the window opens, from the selection saved when the
                // storage was picked.
                item.ApplyContentTabsSelection(tabsByItem[item]);
                stagger++;
            }
            return;
        }

        foreach (var item in items)
            item.CloseContentWindow();
        // One sound for the whole group, taken from the first storage rather than one per window.
        AudioManager.Instance.TryPlayOne(items[0].soundContainerClose, items[0].soundContainerOpen);
    }

    // Picking storages or waiting for a key
    public static bool IsBusy => pickingPreset != null || capturingPreset != null;

    // Escape was used this frame to leave a mode
    public static bool ConsumedEscapeThisFrame() => consumedEscapeFrame == Time.frameCount;

    /// <summary>
    /// Only one branch runs per frame, so no hotkey fires while a key is being captured or storages
    /// are being picked; the Escape restore check comes first so it runs every frame.
    /// </summary>
    public static void HandleInput()
    {
        RestoreCloseOnEscapeIfDue();
        if (capturingPreset != null)
        {
            HandleKeyCapture();
            return;
        }
        if (pickingPreset != null)
        {
            HandlePick();
            return;
        }
        HandleHotkeys();
    }

    private static void HandleHotkeys()
    {
        // Leaving early when no key went down keeps the JSON from being parsed every frame.
        if (!Input.anyKeyDown) return;

        // A dialog choice is open, the key belongs to it
        if (DialogUIManager.Instance != null && DialogUIManager.Instance.IsChoice()) return;

        var coordinator = FindCoordinatorInReach();
        if (coordinator == null) return;

        // Two presets sharing a hotkey are one group, not two competing ones
        foreach (var group in LoadPresets(coordinator)
                     .Where(p => p.keyCode != 0 && Input.GetKeyDown((KeyCode)p.keyCode))
                     .GroupBy(p => p.keyCode))
            TogglePresets(group.ToList());
    }

    // Clicking a storage adds it to the preset being filled; Back or a secondary
    // click ends the mode.
    private static void HandlePick()
    {
        // Only Back marks Escape as used this frame; a secondary click ends the mode without
        // marking anything.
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

        // No item tooltip competes for the cursor, the hint below is enough
        ItemTooltipHandler.current?.Disable();

        // The hint follows the cursor every frame, while clicks are acted on only on the frame the
        // left button goes down.
        var hit = HoveredStoreItem();
        var accept = PickVerdict(hit, out var message);

        ShowPickTooltip(message);

        if (!Input.GetMouseButtonDown(0)) return;
        if (hit == null) return;
        if (!accept)
        {
            SetStatus(message, StatusKind.Failure);
            PlayRefused();
            return;
        }
        // The tab selection is read from the storage now, at pick time, and restored each time the
        // group opens it.
        pickingPreset.itemIds.Add(hit.GetUniqueID());
        pickingPreset.SetTabs(hit.GetUniqueID(), hit.GetContentTabsSelection());
        SaveOpenPresets();
        SetStatus(LocHelper.GetLocalizedUI("ui_storage_coordinator_pick_start", pickingPreset.name), StatusKind.Success);
        PlayAccepted();
        // Rebuilt so the new chip shows at once; picking stays on, allowing several storages in a
        // row.
        RebuildList();
    }

    // Nothing is picked while the cursor is over the store UI
    private static GameItem HoveredStoreItem()
    {
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI)
            return null;
        return RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
    }

    // Tells apart storages for this preset and anything else under the cursor
    private static bool PickVerdict(GameItem hit, out string message)
    {
        // Checked in order: nothing under the cursor, a storage that can't be added (the open
        // coordinator itself, no content window, not owned, locked), then one already in this
        // preset.
        var presetName = pickingPreset.name;
        if (hit == null)
        {
            message = LocHelper.GetLocalizedUI("ui_storage_coordinator_hint_idle", presetName);
            return false;
        }
        var itemName = hit.GetDisplayName(true);
        if (hit == openItem || hit.contentWindow == null
            || !GeneralHelper.IsItemOwned(hit) || hit.contentWindow.isLocked)
        {
            message = LocHelper.GetLocalizedUI("ui_storage_coordinator_hint_cant_add", itemName, presetName);
            return false;
        }
        if (pickingPreset.itemIds.Contains(hit.uniqueId))
        {
            message = LocHelper.GetLocalizedUI("ui_storage_coordinator_hint_already", itemName, presetName);
            return false;
        }
        message = LocHelper.GetLocalizedUI("ui_storage_coordinator_hint_click_add", itemName, presetName);
        return true;
    }

    // Shows the pick hint in the shared tooltip
    private static void ShowPickTooltip(string message)
    {
        // A missing tooltip manager only hides the hint; picking still works.
        var tooltip = TooltipManager._instance;
        if (tooltip == null) return;
        tooltip.SetAndShowTooltip(message);
    }

    private static void HidePickTooltip() => TooltipManager._instance?.HideTooltip();

    private static void HandleKeyCapture()
    {
        if (!Input.anyKeyDown) return;

        // Escape is read directly here rather than through the Back binding used while picking.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            consumedEscapeFrame = Time.frameCount;
            StopCapture();
            return;
        }
        // A secondary click keeps the current key and ends the mode
        if (KeyBindHelper.GetKeyDown("secondary_click"))
        {
            StopCapture();
            return;
        }

        // Only the first pressed key in enum order counts; a refused key keeps the mode running so
        // another key can be tried.
        foreach (var key in KeyboardKeys())
        {
            if (!Input.GetKeyDown(key)) continue;
            if (refusedKeys.Contains(key))
            {
                SetStatus(LocHelper.GetLocalizedUI("ui_storage_coordinator_key_refused", KeyName((int)key)), StatusKind.Failure);
                PlayRefused();
                return;
            }
            // The key is saved at once, and the mode ends on the first accepted key.
            capturingPreset.keyCode = (int)key;
            SaveOpenPresets();
            PlayAccepted();
            StopCapture();
            return;
        }
    }

    private static KeyCode[] KeyboardKeys()
    {
        // Keyboard keys only, mouse and joystick buttons come after them
        return keyboardKeys ??= Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>()
            .Where(k => k != KeyCode.None && k < KeyCode.Mouse0)
            .Distinct().ToArray();
    }

    private static void StartPick(Preset preset)
    {
        // Only one mode at a time: starting picking ends any key capture first.
        StopCapture();
        pickingPreset = preset;
        GuardEscape(true);
        SetStatus(LocHelper.GetLocalizedUI("ui_storage_coordinator_pick_start", preset.name), StatusKind.Info);
        RebuildList();
    }

    private static void StopPick()
    {
        // Does nothing when not picking, so StartCapture and RemovePreset can call it without
        // checking.
        if (pickingPreset == null) return;
        LeavePickMode();
        GuardEscape(false);
        SetStatus("");
        RebuildList();
    }

    private static void LeavePickMode()
    {
        // The item tooltip stays off while the cursor is over the store UI.
        pickingPreset = null;
        HidePickTooltip();
        if (!(StoreUIManager.Instance != null && StoreUIManager.Instance.hoveringStoreUI))
            ItemTooltipHandler.current?.Enable();
    }

    private static void StartCapture(Preset preset)
    {
        // Ends any picking first, mirroring StartPick.
        StopPick();
        capturingPreset = preset;
        GuardEscape(true);
        SetStatus(LocHelper.GetLocalizedUI("ui_storage_coordinator_capture_start", preset.name), StatusKind.Info);
        RebuildList();
    }

    /// <summary>
    /// clearStatus false would leave the status text as it is; every call here uses the default.
    /// </summary>
    private static void StopCapture(bool clearStatus = true)
    {
        // Clearing the mode also tells GuardEscape to bring Escape-to-close back.
        if (capturingPreset == null) return;
        capturingPreset = null;
        GuardEscape(false);
        if (clearStatus) SetStatus("");
        RebuildList();
    }

    /// <summary>
    /// Turning the guard on disables Escape-to-close and cancels any pending restore. Turning it
    /// off only schedules the restore for the next frame, so the Escape that ended a mode does not
    /// also close the window on the same frame.
    /// </summary>
    private static void GuardEscape(bool active)
    {
        var window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (active)
        {
            if (window != null) window.closeOnEscape = false;
            restoreCloseOnEscapeFrame = -1;
        }
        else
        {
            restoreCloseOnEscapeFrame = Time.frameCount + 1;
        }
    }

    private static void RestoreCloseOnEscapeIfDue()
    {
        // Runs at the start of HandleInput; with the restore set to frame N+1, this passes on
        // frame N+1 or later, then clears the pending value.
        if (restoreCloseOnEscapeFrame < 0 || Time.frameCount < restoreCloseOnEscapeFrame) return;
        restoreCloseOnEscapeFrame = -1;
        if (pickingPreset != null || capturingPreset != null) return; // a new mode has taken over
        var window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        if (window != null) window.closeOnEscape = true;
    }

    private enum StatusKind { Info, Success, Failure }

    /// <summary>
    /// Acts as a toggle for the same item: activating the coordinator whose window is already open
    /// closes it.
    /// </summary>
    public static void OpenWindow(GameItem item)
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[StorageCoordinator] No CustomUIManager, cannot open the window");
            return;
        }

        var existing = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        var wasAlive = existing != null && existing.IsAlive;
        if (wasAlive && openItem == item)
        {
            existing.Close();
            return;
        }

        // When switching to another coordinator, the old window's position is kept so the new one
        // opens in the same place.
        Vector2? position = wasAlive ? existing.Rect.anchoredPosition : null;
        if (wasAlive) existing.Close();

        openItem = item;
        presets = LoadPresets(item);
        // Cleared before building so a RebuildList during construction returns early instead of
        // filling a stale container.
        listHost = null;
        pickingPreset = null;
        capturingPreset = null;
        var builder = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, LocHelper.GetLocalizedUI("ui_storage_coordinator_title"), layerId: "paper",
                style: CustomUIManager.Style.Auto)
            .SetSize(WINDOW_WIDTH, WINDOW_HEIGHT)
            .SetDraggable(true)
            .SetCloseOnEscape(true)
            .OnClose(ResetWindowState);

        // Header row: description and the new preset button
        builder.BeginRow(spacing: CHIP_PADDING, alignment: TextAnchor.MiddleLeft);
        builder.AddLabel(LocHelper.GetLocalizedItem("item_storage_coordinator_desc"));
        builder.AddFlexibleSpace();
        builder.AddButton(LocHelper.GetLocalizedUI("ui_storage_coordinator_new_preset"), AddPreset, NEW_PRESET_BUTTON_ID)
            .WithTooltip(LocHelper.GetLocalizedUI("ui_storage_coordinator_new_preset_tooltip"));
        WidenButton(builder.Last, 1.4f);
        builder.Last?.SetPreferredSize(-1, INPUT_FALLBACK_HEIGHT);
        builder.End();

        // The status label is measured with one character, then emptied, and its height is pinned
        // so the layout does not jump when text appears.
        builder.AddLabel("A", STATUS_LABEL_ID); // "A" measures a single line without wrapping it
        var statusChip = builder.Last;
        var statusHeight = NaturalHeight(statusChip, STATUS_FALLBACK_HEIGHT);
        statusChip?.SetText("");
        PinMinHeight(statusChip, statusHeight);

        // The scroll's container becomes listHost, the only part FillList clears and refills.
        builder.BeginScroll(LIST_HEIGHT);
        listHost = builder.CurrentContainer;
        builder.End();

        if (position != null) builder.SetPosition(position.Value);
        else builder.Center();
        builder.Show();

        if (AudioManager.Instance != null)
            AudioManager.Instance.TryPlayOne(item.soundContainerOpen);
        // Fills the list only after Show, since RebuildList needs a live window.
        RebuildList();
    }

    /// <summary>
    /// Registered as the window's close callback; it ends picking so the item tooltip comes back
    /// and the pick hint is hidden.
    /// </summary>
    private static void ResetWindowState()
    {
        if (openItem != null && AudioManager.Instance != null)
            AudioManager.Instance.TryPlayOne(openItem.soundContainerClose);
        if (pickingPreset != null)
            LeavePickMode();
        openItem = null;
        presets = null;
        listHost = null;
        pickingPreset = null;
        capturingPreset = null;
        // The window is gone, there is no Escape left to restore
        restoreCloseOnEscapeFrame = -1;
    }

    private static void SaveOpenPresets()
    {
        // Does nothing with no window open, so edits made through a stale closure cannot write to
        // another item.
        if (openItem == null || presets == null) return;
        SavePresets(openItem, presets);
    }

    private static void PlayRefused()
    {
        EmporiumAudioPlayer.Instance?.audioNegativeTwoBeep.Play();
    }

    private static void PlayAccepted()
    {
        EmporiumAudioPlayer.Instance?.PlayUnMatched();
    }

    /// <summary>
    /// Info text is left uncolored; success and failure are tinted green or red.
    /// </summary>
    private static void SetStatus(string text, StatusKind kind = StatusKind.Info)
    {
        var window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        switch (kind)
        {
            case StatusKind.Success:
                text = RichTextBuilder.Color(text, RenderHandler.ColorPalette.LightGreen);
                break;
            case StatusKind.Failure:
                text = RichTextBuilder.Color(text, RenderHandler.ColorPalette.LightRed);
                break;
        }
        // The text is colored before this check, but with no window it is dropped.
        if (window == null) return;
        window.Get(STATUS_LABEL_ID)?.SetText(text);
    }

    private static void AddPreset()
    {
        if (presets == null) return;
        // The default name is numbered from the current count, so with two presets the new one
        // gets number 3.
        presets.Add(new Preset { name = LocHelper.GetLocalizedUI("ui_storage_coordinator_default_name", presets.Count + 1) });
        SaveOpenPresets();
        RebuildList();
    }

    private static void RemovePreset(Preset preset)
    {
        if (presets == null) return;
        // Ends any mode tied to this preset first so no mode keeps pointing at a deleted preset.
        if (pickingPreset == preset) StopPick();
        if (capturingPreset == preset) StopCapture();
        presets.Remove(preset);
        SaveOpenPresets();
        RebuildList();
    }

    private static void RemoveItem(Preset preset, int itemId)
    {
        // Removes the id and its saved tabs together, keeping the two lists in step.
        preset.itemIds.Remove(itemId);
        preset.SetTabs(itemId, null);
        SaveOpenPresets();
        RebuildList();
    }

    // Each preset is one row: name, add, key, delete. The storage ids do not fit
    // on that row, so they come below it as small chips with the storage icon.
    private static void RebuildList()
    {
        var window = CustomUIManager.Instance != null ? CustomUIManager.Instance.GetWindow(WINDOW_ID) : null;
        // Quietly skipped with no live window, container or preset list, which lets mode changes
        // call it whether or not the window is open.
        if (window == null || !window.IsAlive || listHost == null || presets == null) return;
        FillList(window);
        // Forces a layout pass on the window so row and chip sizes take effect in the same frame.
        CustomUIBuilder.RebuildLayout(window.Rect);
    }

    // Rebuilds the whole list from scratch, nothing clever per element
    private static void FillList(CustomUIWindow window)
    {
        // Every element is recreated on each call, so button labels and chips always match the
        // current mode and presets.
        CustomUIBuilder.ClearContainer(listHost);
        var builder = new CustomUIBuilder(CustomUIManager.Instance, window, listHost);
        if (presets.Count == 0)
        {
            builder.AddLabel(LocHelper.GetLocalizedUI("ui_storage_coordinator_empty"));
            return;
        }

        // The owned lookup is built once per rebuild and shared by all chips.
        var byId = OwnedItemsById();

        var first = true;
        foreach (var preset in presets)
        {
            // Each iteration's own variable is captured, so every row's callbacks act on their own
            // preset.
            var current = preset;
            if (!first) builder.AddSpace(PRESET_SPACING);
            first = false;

            builder.BeginColumn(CHIP_PADDING, TextAnchor.UpperLeft);

            // One row: name, add, key, delete
            builder.BeginRow(6f, TextAnchor.MiddleLeft);
            // The name is saved on change but the list is not rebuilt, so the field keeps its
            // state while typing.
            builder.AddInput(LocHelper.GetLocalizedUI("ui_storage_coordinator_name_field"), current.name, value =>
            {
                // Empty input keeps the old name instead of blanking the preset
                current.name = string.IsNullOrWhiteSpace(value) ? current.name : value.Trim();
                SaveOpenPresets();
            });
            // Fixed width the rows share, height alone stays measured
            var nameInput = builder.Last;
            // The width is fixed before measuring so only the height comes from layout.
            PinWidth(nameInput, NAME_FIELD_WIDTH);

            // The name field's height sets the row height, also for the new preset button
            var rowHeight = NaturalHeight(nameInput, INPUT_FALLBACK_HEIGHT);
            // The header button is reset on every row to the measured input height; with equal
            // rows the last row's value is the one left.
            window.Get(NEW_PRESET_BUTTON_ID)?.SetPreferredSize(-1, rowHeight);

            // Add button: starts or stops picking storages for this preset
            var adding = pickingPreset == current;
            builder.AddButton(adding
                    ? LocHelper.GetLocalizedUI("ui_storage_coordinator_stop")
                    : LocHelper.GetLocalizedUI("ui_storage_coordinator_add"),
                    () => { if (pickingPreset == current) StopPick(); else StartPick(current); })
                .WithTooltip(LocHelper.GetLocalizedUI("ui_storage_coordinator_add_tooltip"));
            builder.Last?.SetPreferredSize(-1, rowHeight);
            WidenButton(builder.Last, ROW_BUTTON_WIDTH_FACTOR);

            // Its key; the group toggles with that key while the machine is in reach
            var capturing = capturingPreset == current;
            builder.AddButton(capturing
                        ? LocHelper.GetLocalizedUI("ui_storage_coordinator_press_key")
                        : KeyName(current.keyCode),
                    () => { if (capturingPreset == current) StopCapture(); else StartCapture(current); })
                .WithTooltip(LocHelper.GetLocalizedUI("ui_storage_coordinator_key_tooltip"));
            builder.Last?.SetPreferredSize(-1, rowHeight);
            WidenButton(builder.Last, ROW_BUTTON_WIDTH_FACTOR);

            builder.AddFlexibleSpace();
            builder.AddCloseButton(() => RemovePreset(current))
                .WithTooltip(LocHelper.GetLocalizedUI("ui_storage_coordinator_delete_tooltip"));
            // Keeps its aspect at the row height
            FitHeightKeepAspect(builder.Last, rowHeight);
            builder.End();

            // Chips below, one per stored item
            if (current.itemIds.Count > 0)
            {
                builder.BeginGrid(CHIP_COLUMNS, CHIP_WIDTH, CHIP_HEIGHT, CHIP_PADDING);
                // Iterates a copy of the ids, so the chips reflect the ids at rebuild time.
                foreach (var id in current.itemIds.ToList())
                {
                    // A failed lookup leaves item null, and the chip shows the missing label with
                    // no icon.
                    byId.TryGetValue(id, out var item);
                    Action remove = () => RemoveItem(current, id);

                    Sprite icon = null;
                    string name;
                    string tooltip;
                    if (item != null)
                    {
                        // The icon is resolved only when the item is a GameItemElement; otherwise
                        // icon stays null and the chip shows a faint empty image.
                        icon = ((object)item as GameItemElement)?.ResolveSpriteByName(item.spritePath);
                        name = item.GetDisplayName(true);
                        tooltip = LocHelper.GetLocalizedUI("ui_storage_coordinator_chip_tooltip", name);
                    }
                    else
                    {
                        name = LocHelper.GetLocalizedUI("ui_storage_coordinator_missing");
                        tooltip = LocHelper.GetLocalizedUI("ui_storage_coordinator_missing_tooltip");
                    }

                    AddChip(builder, icon, name, tooltip, remove);
                }
                builder.End(); // grid
            }

            builder.End(); // column
        }
    }

    // One chip: a button plate with the storage icon above its name
    public static void AddChip(CustomUIBuilder builder, Sprite sprite, string itemName, string tooltip, Action onClick)
    {
        // The plate, icon and label are added as siblings first, then the icon and label are moved
        // under the plate.
        builder.AddImage((Sprite)null, CHIP_WIDTH, CHIP_HEIGHT).WithTooltip(tooltip);
        var plate = builder.Last;

        builder.AddImage(sprite, ICON_SIZE, ICON_SIZE);
        var icon = builder.Last;
        if (sprite == null) icon?.SetImageColor(new Color(1f, 1f, 1f, 0.15f));

        builder.AddLabel(itemName);
        var label = builder.Last;

        // Without a plate root, the three elements stay side by side and the chip gets no click
        // handler.
        if (plate?.root == null) return;

        SetupChipPlate(plate, onClick);
        NestInPlate(icon, plate);
        NestInPlate(label, plate);
    }

    // A chip is a Button with nested children that are not allowed to catch clicks
    public static void SetupChipPlate(CustomUIElement plate, Action onClick)
    {
        // White with no sprite, so the Button's color tint sets the plate's visible color
        // directly.
        if (plate.image != null)
        {
            plate.image.sprite = null;
            plate.image.color = Color.white;
            // The plate is the only raycast target in a chip, so it takes the click and hover.
            plate.image.raycastTarget = true;
        }

        // The layout stacks the icon over the label, centered, at their own sizes, with 4 pixels
        // of padding.
        var layout = plate.root.GetComponent<VerticalLayoutGroup>();
        if (layout == null) layout = plate.root.AddComponent<VerticalLayoutGroup>();
        layout.padding = new RectOffset((int)CHIP_PADDING, (int)CHIP_PADDING, (int)CHIP_PADDING, (int)CHIP_PADDING);
        layout.spacing = 2f;
        layout.childAlignment = TextAnchor.MiddleCenter;
        layout.childControlWidth = true;
        layout.childControlHeight = true;
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;

        var button = plate.root.GetComponent<Button>();
        if (button == null) button = plate.root.AddComponent<Button>();
        button.targetGraphic = plate.image;
        button.transition = Selectable.Transition.ColorTint;
        var colors = button.colors;
        colors.normalColor = CHIP_COLOR_NORMAL;
        colors.highlightedColor = CHIP_COLOR_HIGHLIGHTED;
        // Selected uses the normal color, so a chip does not stay lit after being clicked.
        colors.selectedColor = CHIP_COLOR_NORMAL;
        colors.pressedColor = CHIP_COLOR_PRESSED;
        colors.disabledColor = CHIP_COLOR_NORMAL;
        colors.colorMultiplier = 1f;
        button.colors = colors;
        plate.button = button;
        // Every call adds a listener; chips are rebuilt fresh each time, so each plate gets one.
        button.onClick.AddListener(() => onClick());
    }

    // Tooltips get the hover from the plate they sit on, GraphicRaycaster only picks one graphic
    public static void NestInPlate(CustomUIElement element, CustomUIElement plate)
    {
        if (element?.Rect == null || plate?.root == null) return;
        // Reparents while keeping the local position, so the plate's vertical layout places the
        // element.
        element.Rect.SetParent(plate.root.transform, false);
        // Children stop catching rays, so the plate under them gets the hover tooltip and the
        // click.
        if (element.image != null) element.image.raycastTarget = false;
        if (element.text != null) element.text.raycastTarget = false;
    }

    // Keeps the status line from collapsing while it is empty
    private static void PinMinHeight(CustomUIElement element, float height)
    {
        // Zero or negative heights are ignored, so a failed measurement leaves the element as it
        // is.
        if (element?.root == null || height <= 0f) return;
        var layout = element.root.GetComponent<LayoutElement>();
        if (layout == null) layout = element.root.AddComponent<LayoutElement>();
        layout.minHeight = height;
    }

    // Fixed width that does not stretch with the row
    private static void PinWidth(CustomUIElement element, float width)
    {
        if (element?.root == null) return;
        var layout = element.root.GetComponent<LayoutElement>();
        if (layout == null) layout = element.root.AddComponent<LayoutElement>();
        layout.minWidth = width;
        // Min and preferred are both set and flexible is zero, so the row neither shrinks nor
        // stretches the field.
        layout.preferredWidth = width;
        layout.flexibleWidth = 0;
    }

    // Sizes the element to the given height, keeping its current aspect
    private static void FitHeightKeepAspect(CustomUIElement element, float height)
    {
        if (element?.Rect == null || height <= 0f) return;
        var size = element.Rect.sizeDelta;
        // The aspect comes from the current rect, falling back to 1 when either side is zero; a 20
        // by 10 button fitted to height 32 becomes 64 by 32.
        var aspect = size.y > 0 && size.x > 0 ? size.x / size.y : 1f;
        if (element.image != null) element.image.preserveAspect = true;
        element.SetPreferredSize(height * aspect, height);
    }

    // Preferred height after a forced layout pass, or the fallback
    private static float NaturalHeight(CustomUIElement element, float fallback)
    {
        // ForceRebuildLayoutImmediate makes the preferred height valid right after the element is
        // added, before the window has run its own layout.
        if (element?.Rect == null) return fallback;
        LayoutRebuilder.ForceRebuildLayoutImmediate(element.Rect);
        var height = UnityEngine.UI.LayoutUtility.GetPreferredHeight(element.Rect);
        // A zero result, as with an element that has no content yet, gives the fallback, for
        // example 32 for the name input.
        return height > 0f ? height : fallback;
    }

    // Scales the button's measured width by the factor
    private static void WidenButton(CustomUIElement element, float factor)
    {
        if (element?.Rect == null) return;
        LayoutRebuilder.ForceRebuildLayoutImmediate(element.Rect);
        var width = UnityEngine.UI.LayoutUtility.GetPreferredWidth(element.Rect);
        // Falls back to the min width, and gives up if both are zero; a preferred width of 80 with
        // factor 1.5 becomes 120.
        if (width <= 0) width = UnityEngine.UI.LayoutUtility.GetMinWidth(element.Rect);
        if (width <= 0) return;
        element.SetPreferredSize(width * factor, -1);
    }
}
