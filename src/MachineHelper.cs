/*
 * Shared machinery plumbing: building panel windows, finding a machine's battery slot and module
 * bay, powering, locking and expanding the module bay, and setting up slot rules. A machine's
 * window content is either a MachineryPanelRow or a GridPixelElement, and GetBodyStorage resolves
 * body index 0 to the battery slot and 1 to the module bay for both layouts. Most other helpers go
 * through it. Module bay handlers from SetupModuleBay recompute module effects and power usage on
 * each insert or removal. OnMachineActioned reruns those effects after a use. The lock and upgrade
 * stage live in tags on the machine, and OnLoad and LoadUpgrade reapply them to the inventory
 * after loading.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MachineHelper
{
    /// <summary>
    /// Tag and int-tag keys read and written on machine items.
    /// </summary>
    public const string POWERED = "POWERED";

    public const string MACHINE_PERFORMANCE_RATIO_INT = "MACHINE_PERFORMANCE_RATIO_INT";
    public const string MACHINE_EFFICIENCY_RATIO_INT = "MACHINE_EFFICIENCY_RATIO_INT";
    public const string MACHINE_QUALITY_RATIO_INT = "MACHINE_QUALITY_RATIO_INT";
    public const string MACHINE_PERFORMANCE_REDUCES_POWER_TAG = "MACHINE_PERFORMANCE_REDUCES_POWER_TAG";

    public const string MACHINE_RECHARGABLE_TAG = "MACHINE_RECHARGABLE_TAG";

    public const string MODULE_UPGRADE_STAGE_INT = "MODULE_UPGRADE_STAGE_INT";

    public const string LOCKED_WORKING_TAG = "LOCKED_WORKING_TAG";

    public const string STANDARD_MACHINE_TAG = "STANDARD_MACHINE_TAG";

    // Default module bay config
    public const string DEFAULT_MODULE_BAY_CONFIG = "10000010001000001110000010001000001";
    public const int DEFAULT_MODULE_BAY_WIDTH = 7;

    // Module bay config (stage 1)
    public const string MODULE_BAY_1_CONFIG = "10000010000000000000000000001000001";
    public const int MODULE_BAY_1_WIDTH = 7;

    // Module bay config (stage 2)
    public const string MODULE_BAY_2_CONFIG = "00000000000000000000000000000000000";
    public const int MODULE_BAY_2_WIDTH = 7;

    public const string MANUAL_TAG = "MACHINE_MANUAL_TAG";
    public const float MANUAL_TOOLTIP_WIDTH_MULT = 2.0f;

    public static void SetupBatterySlot(GameSlotInventory itemInventoryBattery, GameItem machine)
    {
        machine.EnableTag(MACHINE_RECHARGABLE_TAG);

        // The slot accepts only items that are both owned and tagged as power sources.
        itemInventoryBattery.mayInventoryAddItemFunc = (item, _) => GeneralHelper.IsItemOwned(item) && item.IsTag("power_source_item");

        itemInventoryBattery.SetBackgroundFadeSprite("Items/items_tool", "battery100", 0.5f, 0.5f);

        // Sounds are added with +=, so other handlers on the slot keep running. Broken machines
        // replace them later with =.
        itemInventoryBattery.onSlotAddItemFunc += (_, _, _) =>
        {
            AudioManager.Instance.Play3("battery_insert");
        };
        itemInventoryBattery.onSlotRemoveItemFunc += (_, _, _) =>
        {
            AudioManager.Instance.Play3("battery_removed");
        };
    }

    public static PixelWindow CreateMachineryWindow(
        bool canMove,
        params MachineryPanel[] panels)
    {
        // The window is created with a null second argument and the Machinery style. The overload
        // below also sets the order the panels are shown in.
        var window = new PixelWindow(canMove, null, WindowStyle.Machinery);
        window.Attach(new MachineryPanelRow(panels));
        return window;
    }

    public static PixelWindow CreateMachineryWindow(
        bool canMove,
        int[] displayOrder,
        params MachineryPanel[] panels)
    {
        var window = new PixelWindow(canMove, null, WindowStyle.Machinery);
        window.Attach(new MachineryPanelRow(panels).SetDisplayOrder(displayOrder));
        return window;
    }

    public static MachineryPanel Panel(string label, PixelElement content, string role = null,
        bool styleInventories = true)
    {
        // Content is wrapped via WrapInIntake, so only inventories and grids get the intake frame.
        return new MachineryPanel(label, WrapInIntake(content, styleInventories), role);
    }

    /// <summary>
    /// Icon panels always style inventories, since WrapInIntake's default is used.
    /// </summary>
    public static MachineryPanel IconPanel(UnityEngine.Sprite icon, PixelElement content,
        string role = null)
    {
        return new MachineryPanel(icon, WrapInIntake(content), role);
    }

    public static MachineryPanel PowerPanel(GameSlotInventory batterySlot)
    {
        return IconPanel(MachineryStyle.IconPower, batterySlot, "power");
    }

    public static MachineryPanel NotePanel(GameSlotInventory noteSlot)
    {
        return IconPanel(MachineryStyle.IconNote, noteSlot, "note");
    }

    public static PixelElement WrapInIntake(PixelElement content, bool styleInventories = true)
    {
        // Inventories and grids are framed as an intake. Any other element is returned unchanged.
        if (content is GameInventory || content is GridPixelElement)
        {
            return new MachineryIntake(content, true, styleInventories);
        }

        return content;
    }

    public static bool CanPower(GameItem machine, GameSlotInventory batterySlot)
    {
        // The machine's current usage is tested against the battery, so modules that change usage
        // affect the answer.
        int powerUsage = MachineryHelper.GetMachinePowerUsage(machine);

        if (batterySlot.childItem == null || !PowerHelper.CanDrawPowerSource(batterySlot.childItem, powerUsage))
        {
            return false;
        }

        return true;

    }

    public static bool CanPower(GameItem machine)
    {
        var batterySlot = GetBatterySlot(machine);
        if (batterySlot == null)
        {
            return false;
        }
        return CanPower(machine, batterySlot);
    }

    // Returns the inventory for body node `index` (0=battery, 1=modules),
    // resolving through a MachineryPanelRow or a GridPixelElement.
    public static GraphNodeStorage GetBodyStorage(this GameItem machine, int index)
    {
        var content = machine?.contentWindow?.childElement;
        if (content is MachineryPanelRow row)
        {
            return row.GetStorage(index);
        }
        if (content is GridPixelElement grid)
        {
            // In the grid layout, the body index picks the element at position index with 1 as the
            // second coordinate.
            return grid.GetElement(index, 1) as GraphNodeStorage;
        }
        return null;
    }

    public static GameSlotInventory GetBatterySlot(GameItem machine)
    {
        return GetBodyStorage(machine, 0) as GameSlotInventory;
    }

    public static bool HasBattery(GameItem machine)
    {
        var battery = GetBatterySlot(machine);
        if (battery == null || battery.childItem == null)
        {
            return false;
        }
        return true;
    }

    public static GameInventory GetSlot(GameItem machine, int index)
    {
        // A hard cast: storage that is not a GameInventory throws, and a missing one gives null.
        return (GameInventory)GetBodyStorage(machine, index);
    }

    public static List<GameItem> GetModules(GameItem machine)
    {
        // Expects a module bay to exist. A machine without one fails at the cast or at childItems.
        // The returned list is a new list, so callers can change it without touching the bay.
        var moduleInventory = (GameGridInventory)GetBodyStorage(machine, 1);

        List<GameItem> modules = new List<GameItem>();
        moduleInventory.childItems.ForEach(item => modules.Add(item));

        return modules;
    }

    public static GameGridInventory GetModuleInv(GameItem machine)
    {
        return (GameGridInventory)GetBodyStorage(machine, 1);
    }

    // Is this inventory the machine's module bay?
    public static bool IsModuleBay(GameInventory inventory)
    {
        // True only when the inventory has a parent machine and is that machine's body index 1
        // storage, compared by reference.
        return inventory?.GetParentItem() is { } machine
            && GetBodyStorage(machine, 1) == inventory;
    }

    public static void LockModuleInv(GameItem machine)
    {
        machine.EnableTag(LOCKED_WORKING_TAG);
        // The tag is set even when no module grid is found, and the null-conditional skips the
        // lock call.
        GetModuleInv(machine)?.LockInv();
    }

    public static void UnlockModuleInv(GameItem machine)
    {
        machine.DisableTag(LOCKED_WORKING_TAG);
        GetModuleInv(machine)?.UnlockInv();
    }

    public static void OnLoad(GameItem machine)
    {
        // Re-locks the inventory from the saved tag, so a machine loaded while working stays
        // locked.
        if (machine.IsTag(LOCKED_WORKING_TAG))
        {
            LockModuleInv(machine);
        }
    }

    /// <summary>
    /// Returns the working machine whose locked module bay would otherwise accept the dragged item,
    /// so a tooltip can explain the refusal. In every other case it returns null.
    /// </summary>
    public static GameItem GetLockedModuleBayMachine(GameItem dragged, GameItem hoveredItem, 
        GameInventory hoveredInventory)
    {
        if (dragged == null)
        {
            return null;
        }

        GameItem lockedMachine = null;
        // The candidate is the hovered machine itself, the machine owning the hovered item's
        // locked container, or the machine owning a hovered empty locked inventory, in that order.
        if (hoveredItem != null && hoveredItem.IsTag(LOCKED_WORKING_TAG))
        {
            lockedMachine = hoveredItem;
        }
        else if (hoveredItem != null && hoveredItem.parentInventory != null 
                 && hoveredItem.parentInventory.IsInsertLocked())
        {
            lockedMachine = hoveredItem.parentInventory.GetParentItem();
        }
        else if (hoveredItem == null && hoveredInventory != null && hoveredInventory.IsInsertLocked())
        {
            lockedMachine = hoveredInventory.GetParentItem();
        }

        // The second case can pick any insert-locked container's parent, so the working tag is
        // checked again here.
        if (lockedMachine == null || !lockedMachine.IsTag(LOCKED_WORKING_TAG))
        {
            return null;
        }

        var moduleGrid = GetModuleGrid(lockedMachine);
        if (moduleGrid == null || moduleGrid.mayInventoryAddItemFunc == null)
        {
            return null;
        }
        // The bay's add checks are combined with OR, so one check accepting the item is enough.
        // Without this test, items the bay would refuse anyway would also show the locked message.
        if (!InvokeFuncExtensions.InvokeAllReduce(moduleGrid.mayInventoryAddItemFunc,
                dragged, moduleGrid, InvokeFuncExtensions.BoolReduceOR))
        {
            return null;
        }

        return lockedMachine;
    }

    public static RichText CreateLockedModuleBayDragTooltip(RichTextBuilder builder,
        GameItem module, GameItem machine)
    {
        // The builder is reused, so it is cleared first. The machine name is underlined and the
        // whole line is red.
        builder.Clear();
        builder.Add(LocHelper.GetLocalizedMechanic("mech_drag_module_bay_locked",
                module.GetDisplayName(true),
                "<u>" + machine.GetDisplayName(true) + "</u>"),
            RenderHandler.ColorPalette.Red);
        return builder.Build();
    }

    private static GameGridInventory GetModuleGrid(GameItem machine)
    {
        return GetBodyStorage(machine, 1) as GameGridInventory;
    }

    public static bool CanExpand(GameItem item)
    {
        // Stages 0 and 1 can expand; 2 is the last stage.
        if (item.GetTagReadonly(MODULE_UPGRADE_STAGE_INT).GetInt() < 2) return true;
        return false;
    }

    public static void ExpandModule(GameGridInventory moduleGrid, GameItem item)
    {
        int currentUpgradeStage = item.GetTagReadonly(MODULE_UPGRADE_STAGE_INT).GetInt();

        // Expects a stage below 2, as CanExpand reports. The stage still increments even when no
        // shape branch ran.
        if (currentUpgradeStage == 0)
        {
            Debug.Log("Expand to Module Bay Upgrade 1");
            moduleGrid.SetShape(MODULE_BAY_1_CONFIG, MODULE_BAY_1_WIDTH);
        }
        else if (currentUpgradeStage == 1)
        {
            Debug.Log("Expand to Module Bay Upgrade 2");
            moduleGrid.SetShape(MODULE_BAY_2_CONFIG, MODULE_BAY_2_WIDTH);
        }

        currentUpgradeStage++;
        // The item's stage tag is updated to match the new grid shape. The window is validated
        // afterwards, so it is rebuilt for the new shape.
        item.ModifyTag(MODULE_UPGRADE_STAGE_INT, state => state.SetInt(currentUpgradeStage));

        EmporiumAudioPlayer.Instance.ratchet.Play();

        item.contentWindow.Validate();
    }

    // for loading grid size at runtime
    public static void LoadUpgrade(GameItem item)
    {
        // Only standard machines carry upgrade stages. Stage 0 keeps the shape the bay was built
        // with and skips validation.
        if (!item.IsTag(STANDARD_MACHINE_TAG)) return;

        int currentUpgradeStage = item.GetTagReadonly(MODULE_UPGRADE_STAGE_INT).GetInt();
        Debug.Log("Loaded Module Bay Upgrade " + currentUpgradeStage);
        if (currentUpgradeStage == 0) return;
        else if (currentUpgradeStage == 1)
        {
            Debug.Log("Load upgrade stage 1");
            GetModuleInv(item).SetShape(MODULE_BAY_1_CONFIG, MODULE_BAY_1_WIDTH);
        }
        else if (currentUpgradeStage == 2)
        {
            GetModuleInv(item).SetShape(MODULE_BAY_2_CONFIG, MODULE_BAY_2_WIDTH);
        }

        item.contentWindow.Validate();
    }

    public static bool IsMachineRechargable(GameItem gameItem)
    {
        var machineWindow = gameItem.contentWindow;
        if (machineWindow == null)
        {
            return false;
        }
        return false;
    }

    public static void RechargeMachineBattery(GameItem gameItem, int amount = 1, bool ignoreBlackout = false)
    {
        var machineWindow = gameItem.contentWindow;
        if (machineWindow == null)
        {
            return;
        }
        // Does nothing without a window or with an empty battery slot. The amount and blackout
        // flag are passed on unchanged.
        var battery = GetBatterySlot(gameItem);
        if (battery == null || battery.childItem == null)
        {
            return;
        }
        PowerHelper.ChargeBattery(battery.childItem, amount, ignoreBlackout);
    }

    public static void SetupModuleBay(GameInventory moduleGrid,
        GameItem machine,
        System.Action onChanged = null,
        params string[] allowedModuleTypes)
    {
        // A null or empty list falls back to universal modules only.
        if (allowedModuleTypes == null || allowedModuleTypes.Length == 0) allowedModuleTypes = new string[] { "MODULE_TYPE_UNIVERSAL" };
        ContainerHelper.AllowOnlyTaggedItemsOr(moduleGrid, allowedModuleTypes);

        moduleGrid.onSlotAddItemEndFunc += (addedItem, parentInventory, slot) =>
        {
            // Order per insert: grid effect hook, then the tag-based effect recompute with the
            // added item, then power usage, then the caller's callback. Power usage therefore sees
            // the effects just applied.
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, moduleGrid.childItems);

            // tag
            if (addedItem.IsTag("MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(moduleGrid, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(moduleGrid, addedItem, machine);
            }

            // compute power usage for ussage change modules
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);

            onChanged?.Invoke();
        };

        moduleGrid.onSlotRemoveItemEndFunc += (removedItem, parentInventory, slot) =>
        {
            // The remove path mirrors the add path, passing the removed item and the bay's
            // remaining children.
            ModuleEffectHelper.OnRemovedModuleFromGrid(removedItem, machine, moduleGrid.childItems);

            // tag
            if (removedItem.IsTag("MODULE_TAG"))
            {
                ModuleHelper.ComputeModuleEffect(moduleGrid, removedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(moduleGrid, removedItem, machine);
            }

            // compute power usage for ussage change modules
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);

            onChanged?.Invoke();
        };
    }

    public static void SetupManualSlot(GameSlotInventory manualSlot)
    {
        // Only items with identifier "postit" fit. CreateManual produces such items.
        manualSlot.mayInventoryAddItemFunc = (item, _) => item.identifier.Equals("postit");
        manualSlot.SetBackgroundFadeSprite("Items/items_tool", "postit", 0.5f, 0.5f);
    }

    public static GameItem CreateManual(string nameLocKey, string flavorLocKey)
    {
        var item = DirectoryMaster.Item("postit");
        item.name = LocHelper.GetLocalizedItem(nameLocKey);
        item.flavorText = LocHelper.GetLocalizedItem(flavorLocKey);
        // Marked as an important, zero-value document with the manual tag.
        item.SetGameItemType("DOCUMENT");
        item.EnableTag("IMPORTANT_TAG");
        item.EnableTag(MANUAL_TAG);
        item.unitValue = 0;
        return item;
    }

    public static bool TryDrawCyclePower(GameItem machine, GameSlotInventory batterySlot)
    {
        // Without a battery there is no draw to take.
        if (batterySlot == null || batterySlot.childItem == null)
        {
            return false;
        }

        int powerUsage = MachineryHelper.GetMachinePowerUsage(machine);
        // The draw result decides the cycle, and DrawPowerSource reports whether the power was
        // taken.
        return PowerHelper.DrawPowerSource(batterySlot.childItem, powerUsage);
    }

    public static void OnMachineActioned(GameItem machine, GameInventory moduleGrid)
    {
        UnityEngine.Debug.Log("Machine actioned, activating module effects.");
        // Every module's on-use action runs first. Temp stats are then computed over the whole
        // bay, and the basic effects are reapplied with no single changed item.
        foreach (var m in moduleGrid.childItems)
        {
            ModuleEffectHelper.ActivateOnUseAction(m, moduleGrid, machine);
        }
        ModuleEffectHelper.ComputeAllModuleTempStat(moduleGrid.childItems);
        ModuleHelper.ComputeModuleEffect(moduleGrid, null, machine);
        ModuleHelper.ApplyBasicModuleEffect(moduleGrid, null, machine);
    }
}
