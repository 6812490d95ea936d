/*
 * Builds and runs an upgradeable toolbox container whose windows hold nine equipment slots, three
 * of which start unlocked. CreateToolboxWindow makes the slots, labels and window, and InitToolbox
 * then binds them to a box item. The link between them is the box's unlocked-slot int tag. Scrap
 * metal dropped on the box raises that count by one. RefreshSlots redraws the labels, slot dimming
 * and box sprite from the tag, and add checks use it to reject locked slots. At runtime, hotkeys
 * find an owned toolbox in an open window and toggle-equip the item in the matching slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ToolboxHelper
{
    public const string TOOLBOX_TAG = "TOOLBOX_TAG";
    public const string TOOLBOX_ITEM_TAG = "TOOLBOX_ITEM_TAG";
    /// <summary>
    /// Tag whose int holds how many slots are open; always read through GetUnlockedSlots so
    /// out-of-range values are clamped.
    /// </summary>
    public const string TOOLBOX_UNLOCKED_SLOTS_INT = "TOOLBOX_UNLOCKED_SLOTS_INT";
    public const string TOOLBOX_SLOT_TAG = "TOOLBOX_SLOT_TAG";
    /// <summary>
    /// Each slot's identifier is this prefix plus its zero-based index; GetSlotIndex parses it back
    /// so GetToolboxSlots can return slots in index order.
    /// </summary>
    public const string TOOLBOX_SLOT_ID_PREFIX = "toolbox_slot_";

    public const int TOOLBOX_START_SLOTS = 3;
    public const int TOOLBOX_MAX_SLOTS = 9;

    private const string SLOT_BG_ATLAS = "Items/items_tool";
    private const string SLOT_BG_SPRITE = "screwdriver_s";

    public static (PixelWindow window,
        List<GameSlotInventory> slots,
        List<MachineryLabel> labels) CreateToolboxWindow()
    {
        List<GameSlotInventory> slots = new List<GameSlotInventory>();
        List<MachineryLabel> labels = new List<MachineryLabel>();
        List<MachineryPanel> headers = new List<MachineryPanel>();

        for (int i = 0; i < TOOLBOX_MAX_SLOTS; i++)
        {
            GameSlotInventory slot = new GameSlotInventory(2, 2, false, false);
            slot.SetBackgroundFadeSprite(SLOT_BG_ATLAS, SLOT_BG_SPRITE, 0.5f, 0.5f);

            MachineryPanel panel = MachineHelper.Panel(
                SlotLabel(i), slot, "slot" + i, true);

            slots.Add(slot);
            labels.Add(panel.label);
            headers.Add(panel);
        }

        PixelWindow window = MachineHelper.CreateMachineryWindow(true, headers.ToArray());
        MachineryPanelRow row = (MachineryPanelRow)window.childElement;
        // Nine panels in three columns lay the slots out as a 3x3 grid.
        row.SetColumns(3);
        window.SetTitle(LocHelper.GetLocalizedItem("item_toolbox_name"));
        window.Validate();

        // The two lists are index-aligned with the panels: slots[i] and labels[i] belong to slot
        // i, which InitToolbox and RefreshSlots depend on.
        return (window, slots, labels);
    }

    public static void InitToolbox(
        GameItem box,
        PixelWindow window,
        List<GameSlotInventory> slots,
        List<MachineryLabel> labels)
    {
        box.EnableTag(TOOLBOX_TAG, false);
        box.EnableTag("CONTAINER_TAG", false);
        box.EnableTag("NESTABLE_DEVICE_TAG", false);
        box.EnableTag("IMPORTANT_TAG", false);
        ContainerHelper.AddContainerTooltipTag(box);
        // New boxes start with the base count; the upgrade handler and GetUnlockedSlots take over
        // from here.
        box.ModifyTag(TOOLBOX_UNLOCKED_SLOTS_INT, (TagState s) => s.Enable().SetInt(TOOLBOX_START_SLOTS), false);

        for (int i = 0; i < slots.Count; i++)
        {
            // A local copy is needed because a for-loop variable is shared across iterations, so
            // lambdas capturing i would all see its final value of 9.
            int slotIndex = i;
            GameSlotInventory slot = slots[i];
            slot.EnableTag(TOOLBOX_SLOT_TAG);
            slot.identifier = TOOLBOX_SLOT_ID_PREFIX + slotIndex;
            slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) =>
            {
                // Earlier slots get higher values: slot 0 gives 5 + 8 = 13 and slot 8 gives 5.
                return 5 + (TOOLBOX_MAX_SLOTS - 1 - slotIndex);
            };
            slot.mayInventoryAddItemFunc += (GameItem item, GameInventory target) =>
            {
                // Checked on every add rather than set once, so a slot opens as soon as the tag
                // count rises past its index.
                if (slotIndex >= GetUnlockedSlots(box))
                    return false;
                return GeneralHelper.IsItemOwned(item) && IsToolboxCompatible(item);
            };
        }

        // Refreshing on load and on open makes the labels match the saved count and the current
        // key bindings.
        box.onLoaded += _ => RefreshSlots(box, slots, labels, window);
        window.openCallback += () => RefreshSlots(box, slots, labels, window);

        // Initial draw so a newly built window is correct before any load or open event.
        RefreshSlots(box, slots, labels, window);

        box.onItemTargetThisFunc += (GameItem source, GameItem target) =>
        {
            // Only owned scrap metal dropped onto an owned toolbox with fewer than nine open slots
            // counts as an upgrade.
            if (!MayUpgrade(source, box))
                return;
            // Builds on the clamped count, so a box at 5 goes to 6, and an unset tag reads as 3
            // and goes to 4.
            int unlocked = GetUnlockedSlots(box) + 1;
            box.ModifyTag(TOOLBOX_UNLOCKED_SLOTS_INT, (TagState s) => s.Enable().SetInt(unlocked), false);
            // The scrap's value is added to the box before the scrap is consumed.
            box.unitValue += source.unitValue;
            StartingPerkContent.ConsumeUpgradeMaterial(source);
            RefreshSlots(box, slots, labels, window);
            AudioManager.Instance.Play2("scrap_metal_drop");
        };
    }

    /// <summary>
    /// An item qualifies through any one of these: its tool or melee type, one of three tags, or
    /// one of four identifiers.
    /// </summary>
    public static bool IsToolboxCompatible(GameItem item)
    {
        return item.IsGameItemType(TypeHelper.TOOL)
            || item.IsGameItemType(TypeHelper.MELEE_WEAPON)
            || item.IsTag("CAN_USE_ON_NON_OWNED_TAG")
            || item.IsTag(TOOLBOX_ITEM_TAG)
            || item.IsTag("LIQUID_CONTAINER_DROPPER_TAG")
            || item.identifier.Equals("labeler")
            || item.identifier.Equals("labeler_blue")
            || item.identifier.Equals("surgery_tool")
            || item.identifier.Equals("uv_filter");
    }

    public static int GetUnlockedSlots(GameItem box)
    {
        int raw = box.GetTagReadonly(TOOLBOX_UNLOCKED_SLOTS_INT).GetInt();
        // Example: an unset tag reading 0 gives 3, and a stored 12 gives 9.
        return Math.Clamp(raw, TOOLBOX_START_SLOTS, TOOLBOX_MAX_SLOTS);
    }

    public static bool CanUpgradeToolbox(GameItem box)
    {
        return box.IsTag(TOOLBOX_TAG) && (GetUnlockedSlots(box) < TOOLBOX_MAX_SLOTS);
    }

    private static bool MayUpgrade(GameItem source, GameItem box)
    {
        if (!source.identifier.Equals("scrap_metal"))
            return false;
        if (!GeneralHelper.IsItemOwned(source) || !GeneralHelper.IsItemOwned(box))
            return false;
        return CanUpgradeToolbox(box);
    }

    /// Not fully upgraded gets the toolbox_old icon; fully upgraded gets toolbox_new.
    private static void UpdateToolboxSprite(GameItem box)
    {
        bool isMaxed = GetUnlockedSlots(box) >= TOOLBOX_MAX_SLOTS;
        box.SetSpriteAndShape("Items/items_tool2",
            isMaxed ? "toolbox_new" : "toolbox_old");
    }

    private static void RefreshSlots(
        GameItem box,
        List<GameSlotInventory> slots,
        List<MachineryLabel> labels,
        PixelWindow window)
    {
        int unlocked = GetUnlockedSlots(box);
        UpdateToolboxSprite(box);

        for (int i = 0; i < slots.Count; i++)
        {
            // With 4 unlocked, slots 0 to 3 are open and slots 4 to 8 show the locked label and
            // the dimmer fade values.
            bool isLocked = (i >= unlocked);

            labels[i].SetText(isLocked ? LocHelper.GetLocalizedMechanic("mech_toolbox_label_locked") : SlotLabel(i));
            labels[i].SetTextColor(isLocked ? MachineryStyle.BUTTON_TEXT_DISABLED : MachineryStyle.LABEL_TEXT);

            if (isLocked)
            {
                slots[i].SetBackgroundFadeSprite(SLOT_BG_ATLAS, SLOT_BG_SPRITE, 0.3f, 0.25f);
            }
            else
            {
                slots[i].SetBackgroundFadeSprite(SLOT_BG_ATLAS, SLOT_BG_SPRITE,0.5f, 0.5f);
            }
        }

        window.Validate();
    }

    public static void CreateToolboxTooltip(RichTextBuilder builder, GameItem item)
    {
        if (!item.IsTag(TOOLBOX_TAG))
            return;
        int unlocked = ToolboxHelper.GetUnlockedSlots(item);
        // Shows the open count against the maximum; the upgrade hint below appears only while the
        // box can still grow.
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_toolbox_tooltip_slots", unlocked, TOOLBOX_MAX_SLOTS),
            ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan,
            bold: false, italic: false, underline: false, strikethrough: false,
            backgroundColor: RenderHandler.ColorPalette.None, underlineColor: RenderHandler.ColorPalette.None, strikethroughColor: RenderHandler.ColorPalette.None);
        if (unlocked < TOOLBOX_MAX_SLOTS)
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_toolbox_tooltip_upgrade"),
                ignoreEmpty: true, color: RenderHandler.ColorPalette.LightGray,
                bold: false, italic: false, underline: false, strikethrough: false,
                backgroundColor: RenderHandler.ColorPalette.None, underlineColor: RenderHandler.ColorPalette.None, strikethroughColor: RenderHandler.ColorPalette.None);
        }
        builder.AddEmptyLine(14);
    }

    private static string SlotLabel(int slotIndex)
    {
        // Slot numbers shown to the player are one-based.
        string baseLabel = LocHelper.GetLocalizedMechanic("mech_toolbox_label_slot", slotIndex + 1);
        string hotkeyId = KeyBindHelper.ToolboxSlot(slotIndex);
        KeyCode current = KeyBindHelper.Get(hotkeyId);
        bool isCustom = current != KeyBindHelper.GetDefault(hotkeyId);
        // The key name is appended only when the player has rebound the key away from its default.
        return isCustom ? $"{baseLabel} ({KeyBindHelper.KeyName(current)})" : baseLabel;
    }

    // Slot hotkeys: equip/unequip the matching toolbox slot in reach
    public static void HandleHotkeys()
    {
        // Block input while a yes/no prompt is on screen
        if (DialogUIManager.Instance != null
            && DialogUIManager.Instance.IsChoice())
            return;
        // Slots are checked in index order, and only the first pressed key is acted on each call.
        for (int i = 0; i < TOOLBOX_MAX_SLOTS; i++)
        {
            if (KeyBindHelper.GetKeyDown(KeyBindHelper.ToolboxSlot(i)))
            {
                TryToggleEquipSlot(i);
                return;
            }
        }
    }

    public static void TryToggleEquipSlot(int slotIndex)
    {
        GameItem box = FindToolboxInReach();
        if (box == null)
            return;
        List<GameSlotInventory> slots = GetToolboxSlots(box);
        if (slotIndex < 0 || slotIndex >= slots.Count)
            return;
        GameItem item = slots[slotIndex].childItem;
        if (item == null)
            return;
        // Pressing the key again while that slot's item is equipped unequips it instead.
        if (ItemSelectHandler.current.GetEquippedItem() == item)
            ItemSelectHandler.current.EndSelect(false);
        else
            ItemSelectHandler.current.TryEquipItem(item);
    }

    public static GameItem FindToolboxInReach()
    {
        // When outside, only the after-hours window is searched; otherwise visible windows are
        // searched in order and the first one holding a toolbox wins.
        if (MapUIManager.Instance != null && MapUIManager.Instance.isOutside)
            return FindToolboxIn(EmporiumEntry.Instance.afterhourWindow);
        foreach (PixelWindow w in WindowsHandler.current.visibleWindows)
        {
            GameItem box = FindToolboxIn(w);
            if (box != null)
                return box;
        }
        return null;
    }

    private static GameItem FindToolboxIn(GraphNodeStorage root)
    {
        List<GameItem> found = GraphUtils.FindAllChildrenType<GameItem>(
            root, (i) => i.IsTag(TOOLBOX_TAG) && GeneralHelper.IsItemOwned(i));
        // Returns the first owned toolbox found in the graph, or null if there is none.
        return found.Count > 0 ? found[0] : null;
    }

    public static List<GameSlotInventory> GetToolboxSlots(GameItem box)
    {
        return GraphUtils
            .FindAllChildrenType<GameSlotInventory>(box, (s) => s.IsTag(TOOLBOX_SLOT_TAG))
            .OrderBy(GetSlotIndex)
            .ToList();
    }

    private static int GetSlotIndex(GameSlotInventory slot)
    {
        string id = slot.identifier;
        if (id != null && id.StartsWith(TOOLBOX_SLOT_ID_PREFIX)
            && int.TryParse(id.Substring(TOOLBOX_SLOT_ID_PREFIX.Length), out int n))
            return n;
        // Identifiers that lack the prefix or a numeric suffix sort after every real slot.
        return int.MaxValue;
    }
}
