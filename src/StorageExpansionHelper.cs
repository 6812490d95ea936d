/*
 * Adds extra storage tabs to storage bays with a consumable kit item. CreateKit builds the kit and
 * wires its targeting so that, when used on an owned bay that CanExpand accepts, Expand runs.
 * Expand records the running extra-tab count in STORAGE_EXPANSION_TABS_INT and calls AddTabs,
 * which on first use replaces the bay's plain grid with a tabbed panel. RestoreTabs rebuilds those
 * tabs from the saved count, and tab names persist as one separator-joined string in
 * STORAGE_TAB_NAMES_STRING. That string is applied by ApplyTabNames and edited through the labeler
 * UI via SetTabName.
 */
using System;
using System.Collections.Generic;

public static class StorageExpansionHelper
{
    public const string IDENTIFIER = "storage_bay_expansion_kit";
    public const string STORAGE_EXPANSION_KIT_TAG = "STORAGE_EXPANSION_KIT_TAG";
    public const string STORAGE_EXPANSION_TABS_INT = "STORAGE_EXPANSION_TABS_INT";
    public const string STORAGE_TAB_NAMES_STRING = "STORAGE_TAB_NAMES_STRING";
    /// <summary>
    /// SetTabName turns this character into a space inside names, so splitting the stored string
    /// keeps one entry per tab index.
    /// </summary>
    private const char TAB_NAME_SEPARATOR = '\n';
    public const int TAB_NAME_MAX_LENGTH = 12;
    /// <summary>
    /// The limit counts the default tab, so a bay holds at most 4 extra tabs.
    /// </summary>
    public const int MAX_TABS = 5;
    public const int STORAGE_BAY_KIT_TABS = 2;
    public const int STORAGE_BAY_LARGE_KIT_TABS = 1;
    public const int KIT_VALUE = 1063;

    public static GameItem CreateKit()
    {
        GameItem kit = ItemDirectory.CreateEmptyItem().SetSpriteAndShape("Items/items_tool2", IDENTIFIER);
        kit.name = LocHelper.GetLocalizedItem("item_storage_bay_expansion_kit_name");
        kit.shortDescription = LocHelper.GetLocalizedItem("item_storage_bay_expansion_kit_desc");
        // Expand adds this value to the bay's unitValue before destroying the kit.
        kit.unitValue = KIT_VALUE;
        kit.EnableTag(STORAGE_EXPANSION_KIT_TAG);
        kit.SetGameItemType("TOOL");
        AudioHelper.InitSolidMetal(kit);
        // Selection and targeting need the kit to be owned, and targeting also needs CanExpand on
        // the bay; the final action expands the target and consumes the kit.
        kit.maySelectSlotItemFunc = (GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s);
        kit.canSelectSlotItemFunc = (GameItem s, GameInventory _, SlotMarker _) => GeneralHelper.IsItemOwned(s);
        kit.mayThisTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s, t) && CanExpand(t);
        kit.canThisTargetItemFunc = (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(s, t) && CanExpand(t);
        kit.onThisTargetItemFunc = (GameItem s, GameItem t) => Expand(t, s);
        return kit;
    }

    // A kit expands a bay by 2 tabs or a large bay by 1 tab. Returns 0 when the item is not a storage bay.
    private static int GetKitTabs(GameItem bay)
    {
        if (bay == null) return 0;
        if (bay.identifier == "storage_bay") return STORAGE_BAY_KIT_TABS;
        if (bay.identifier == "storage_bay_gun") return STORAGE_BAY_KIT_TABS;
        if (bay.identifier == "storage_bay_chem") return STORAGE_BAY_KIT_TABS;
        if (bay.identifier == "storage_bay_large") return STORAGE_BAY_LARGE_KIT_TABS;
        return 0;
    }

    public static int GetExtraTabs(GameItem bay)
    {
        if (bay == null || !bay.IsTag(STORAGE_EXPANSION_TABS_INT)) return 0;
        return bay.GetTagReadonly(STORAGE_EXPANSION_TABS_INT).GetInt();
    }

    public static bool CanExpand(GameItem bay)
    {
        // A bay qualifies only with a known identifier and fewer than 4 extra tabs. Once it has
        // extra tabs its tab panel must exist; before that, its window must hold a bare grid for
        // AddTabs to wrap.
        if (GetKitTabs(bay) == 0 || 1 + GetExtraTabs(bay) >= MAX_TABS) return false;
        if (GetExtraTabs(bay) != 0) return GetTabs(bay) != null;
        return bay.contentWindow?.childElement is GameGridInventory;
    }

    public static void Expand(GameItem bay, GameItem kit)
    {
        if (!CanExpand(bay)) return;
        int extraTabs = GetExtraTabs(bay);
        // The gain is clamped to the room left: a storage_bay with 3 extra tabs gets min(2, 4 - 3)
        // = 1.
        int added = Math.Min(GetKitTabs(bay), (MAX_TABS - 1) - extraTabs);
        // The count is stored before the tabs are built, and RestoreTabs relies on this value on
        // reload.
        bay.ModifyTag(STORAGE_EXPANSION_TABS_INT, (state) => { state.Enable().SetInt(extraTabs + added); });
        AddTabs(bay, added);
        bay.unitValue += kit.unitValue;
        kit.Destroy();
        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    // Instantiating a bay from an item list only recreates its default tab, so re-add the extra
    // tabs the saved tag grew the bay by, and re-apply any tab names saved with them.
    public static void RestoreTabs(GameItem item)
    {
        // The saved count is clamped to 4 again, and tabs are re-added only while the content is
        // still a bare grid, so a window that already has tabs is not expanded twice.
        int extraTabs = Math.Min(GetExtraTabs(item), MAX_TABS - 1);
        if (extraTabs > 0 && GetKitTabs(item) != 0 && (item.contentWindow?.childElement is GameGridInventory))
        {
            AddTabs(item, extraTabs);
        }
        InitTabNames(item);
    }

    private static MachineryTabs GetTabs(GameItem bay)
    {
        // Returns null unless the window holds a MachineryPanelRow whose "storage" panel content
        // is a MachineryTabs.
        return ((bay?.contentWindow?.childElement as MachineryPanelRow)?.GetPanel("storage"))?.content as MachineryTabs;
    }

    private static void AddTabs(GameItem bay, int count)
    {
        PixelWindow window = bay.contentWindow;
        MachineryTabs tabs = GetTabs(bay);
        if (tabs == null)
        {
            // First expansion: the grid is detached, becomes tab 0, and the tabs are attached
            // inside a new storage panel row.
            GameGridInventory grid = window.childElement as GameGridInventory;
            if (grid == null) return;
            window.Detach(grid);
            tabs = new MachineryTabs();
            AddTab(tabs, grid);
            window.Attach(new MachineryPanelRow(new MachineryPanel[] { MachineHelper.Panel(LocHelper.GetLocalizedMechanic("type_storage"), tabs, "storage", true) }));
        }
        // New tabs copy the size and add-filter of tab 0's grid, so every tab accepts the same
        // items.
        GameGridInventory source = (tabs.GetPage(0) as MachineryIntake)?.content as GameGridInventory;
        if (source == null) return;
        int width = source.inventoryShape.width;
        int height = source.inventoryShape.height;
        for (int i = 0; i < count; i++)
        {
            GameGridInventory tabGrid = new GameGridInventory(width, height).SetMachineryStyle();
            tabGrid.mayInventoryAddItemFunc = source.mayInventoryAddItemFunc;
            AddTab(tabs, tabGrid);
        }
        // Names are re-applied to cover the new tabs, then the row and the window are validated so
        // the layout picks them up.
        InitTabNames(bay);
        (window.childElement as MachineryPanelRow)?.Validate();
        window.Validate();
    }

    private static void AddTab(MachineryTabs tabs, GameGridInventory grid)
    {
        // Tabs are captioned by their index at insertion, so the fourth tab gets the default name
        // for index 3, shown as 4.
        tabs.AddTab(DefaultTabName(tabs.count), MachineHelper.WrapInIntake(grid, true));
    }

    // Wires tab-name editing (labeler) and applies any names saved with the bay.
    public static void InitTabNames(GameItem bay)
    {
        MachineryTabs tabs = GetTabs(bay);
        if (tabs == null) return;
        // Re-wired on each call, since the lambda captures this bay.
        tabs.onRenameRequest = (index) => OpenRename(bay, index);
        ApplyTabNames(bay, tabs);
    }

    private static string DefaultTabName(int index)
    {
        return LocHelper.GetLocalizedMechanic("mech_storage_bay_tab", index + 1);
    }

    private static List<string> GetTabNames(GameItem bay)
    {
        List<string> names = new List<string>();
        if (bay != null && bay.IsTag(STORAGE_TAB_NAMES_STRING))
        {
            // A null stored string becomes a single empty entry; indexes past the stored entries
            // count as unnamed.
            names.AddRange((bay.GetTagReadonly(STORAGE_TAB_NAMES_STRING).GetString() ?? "").Split(TAB_NAME_SEPARATOR));
        }
        return names;
    }

    public static string GetTabName(GameItem bay, int index)
    {
        List<string> names = GetTabNames(bay);
        // Blank or whitespace names return null, so callers fall back to the default name.
        if (index < 0 || index >= names.Count || string.IsNullOrWhiteSpace(names[index])) return null;
        return names[index];
    }

    // Passing a null or empty name resets the tab to its default name. Passing a null bay just ignores the operation.
    public static void SetTabName(GameItem bay, int index, string name)
    {
        MachineryTabs tabs = GetTabs(bay);
        if (tabs == null || index < 0 || index >= tabs.count) return;
        // Example: "Ammo\nBox Long Name" becomes "Ammo Box Long Name" and is cut to 12 characters,
        // "Ammo Box Lon".
        name = (name ?? "").Replace(TAB_NAME_SEPARATOR, ' ').Trim();
        if (name.Length > TAB_NAME_MAX_LENGTH) name = name.Substring(0, TAB_NAME_MAX_LENGTH);
        List<string> names = GetTabNames(bay);
        while (names.Count < tabs.count) names.Add("");
        names[index] = name;
        // When every name is empty, the tag is disabled instead of storing bare separators.
        if (names.TrueForAll(string.IsNullOrEmpty))
        {
            bay.DisableTag(STORAGE_TAB_NAMES_STRING);
        }
        else
        {
            string joined = string.Join(TAB_NAME_SEPARATOR.ToString(), names);
            bay.ModifyTag(STORAGE_TAB_NAMES_STRING, (state) => { state.Enable().SetString(joined); });
        }
        ApplyTabNames(bay, tabs);
        (bay.contentWindow?.childElement as MachineryPanelRow)?.Validate();
        bay.contentWindow?.Validate();
    }

    private static void ApplyTabNames(GameItem bay, MachineryTabs tabs)
    {
        for (int i = 0; i < tabs.count; i++)
        {
            tabs.SetCaption(i, GetTabName(bay, i) ?? DefaultTabName(i));
        }
    }

    private static void OpenRename(GameItem bay, int index)
    {
        if (LabelerBlueUIManager.Instance == null) return;
        // The dialog opens with the current custom name, or empty; confirming stores the text, and
        // the other callback resets the tab to its default.
        LabelerBlueUIManager.Instance.OpenUI(GetTabName(bay, index) ?? "", (text) => SetTabName(bay, index, text), () => SetTabName(bay, index, null), TAB_NAME_MAX_LENGTH);
    }

    public static void CreateTooltip(RichTextBuilder builder, GameItem item)
    {
        if (GetKitTabs(item) == 0) return;
        // Shows the current tab count, 1 plus the extra tabs, against MAX_TABS, only for
        // identifiers a kit can expand.
        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_storage_bay_tabs", 1 + GetExtraTabs(item), MAX_TABS), color: RenderHandler.ColorPalette.LightCyan);
    }
}
