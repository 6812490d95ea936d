/*
 * Builds a security alarm machine with a battery slot, a module grid and a note slot, and wires
 * callbacks so module changes recompute effects and power usage while each early cycle end tries
 * to draw battery power to keep the alarm active. Helpers find the first unbroken alarm among the
 * player's items, derive its theft-prevention rate from its performance bonus plus 50, and show
 * that rate in tooltips. Transmitter modules store a target faction in a tag that
 * ToggleTransmitter rotates through four factions. Operate then raises reputation once for each
 * faction that at least one transmitter targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MachineAlarm {
    /// <summary>
    /// Tag key holding a transmitter module's target faction string; ToggleTransmitter writes it
    /// and Operate reads it.
    /// </summary>
    public const string TRANSMITTER_TARGET_TAG = "TRANSMITTER_TARGET_TAG";

    public static GameItem Alarme() {
        (PixelWindow machineWindow, GameSlotInventory itemInventory, GameInventory itemInventoryModule, GameSlotInventory noteInventory) = CreateMachineInventoryWindow(true, true, 150);
        // The note slot accepts only items whose identifier is "postit", which is what CreateNote
        // produces.
        noteInventory.mayInventoryAddItemFunc = (item, inv) => {
            return item.identifier.Equals("postit");
        };
        noteInventory.SetBackgroundFadeSprite("Items/items_tool", "postit", 0.5f, 0.5f);

        GameItem machine = ItemDirectory.CreateEmptyItem(null).SetContentWindow(machineWindow).SetSpriteAndShape("Items/items_tool", "alarm_system");
        machine.name = LocHelper.GetLocalizedItem("item_security_alarm_name");
        machine.flavorText = LocHelper.GetLocalizedItem("item_security_alarm_flavor");
        machine.shortDescription = LocHelper.GetLocalizedItem("item_security_alarm_desc");
        machine.unitValue = 150L;
        
        MachineHelper.SetupBatterySlot(itemInventory, machine);        

        machine.EnableTag("CONTAINER_TAG", false);
        machine.EnableTag("manufacture", false);
        machine.EnableTag("STANDARD_MACHINE_TAG", false);
        machine.SetGameItemType("MACHINE");

        MachineryHelper.InitMachinery(machine, 4, false);
        
        string[] allowedIdentifiers = new string[] { "MODULE_TYPE_UNIVERSAL", "MODULE_TYPE_ALARM" };
        // The module grid admits only items carrying one of these two module-type tags.
        ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, allowedIdentifiers, true);

        // Adding and removing a module run the same sequence: notify the grid, compute then apply
        // the effect for MODULE_TAG items, and finally refresh power usage so it reflects the
        // changed module set.
        itemInventoryModule.onSlotAddItemEndFunc = delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {
            ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        itemInventoryModule.onSlotRemoveItemEndFunc = delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) {
            ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
            if (addedItem.IsTag("MODULE_TAG")) {
                ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
                ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
        };

        machine.onCycleEndEarlySlotItemFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) 
        {
            // POWERED is cleared first so it stays off whenever the slot is empty or the draw
            // fails; only a successful draw turns it back on.
            machine.DisableTag("POWERED", false);
            int workload = MachineryHelper.GetMachinePowerUsage(item);
            // The Count check short-circuits, so no power is drawn from an empty battery slot.
            if (itemInventory.childItems.Count > 0 && PowerHelper.DrawPowerSource(itemInventory.childItem, workload))
            {                
                // This flag is only ever set to true here, and only after a successful draw.
                PlayerStore.Instance.isSecurityAlarmActive = true;
                machine.EnableTag("POWERED", false);
                // After this cycle's draw, the active sprite is shown only if the source could
                // still cover the same workload again; a battery that had just enough for this
                // cycle keeps the plain sprite.
                if (PowerHelper.CanDrawPowerSource(itemInventory.childItem, workload))
                {
                    machine.SetSpriteAndShape("Items/items_tool", "alarm_system_r");
                } else
                {
                    machine.SetSpriteAndShape("Items/items_tool", "alarm_system");
                }
            }
            else 
            {
                machine.SetSpriteAndShape("Items/items_tool", "alarm_system");
                // A missing-power entry is logged only during the night cycle; in the daytime the
                // failure only resets the sprite.
                if (CurrentConverterHelper.isNightCycle)
                {                    
                    NightLog.AlarmNoPower(workload);                    
                }
            }

            // Runs after every early cycle end, whether or not power was drawn.
            MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        };

        // The regular cycle-end hook does nothing, because all per-cycle work happens in the early
        // hook.
        machine.onCycleEndSlotItemFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) 
        {            
        };

        // When a battery is inserted, the sprite immediately shows whether it can supply the power
        // usage computed from the inserted item, so the display does not wait for the next cycle.
        itemInventory.onSlotAddItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            int machinePower = MachineryHelper.GetMachinePowerUsage(item);
            if (PowerHelper.CanDrawPowerSource(itemInventory.childItem, machinePower))
            {
                machine.SetSpriteAndShape("Items/items_tool", "alarm_system_r");
                return;
            }
            machine.SetSpriteAndShape("Items/items_tool", "alarm_system");
        };

        // Removing the battery only resets the sprite; POWERED stays as it is until the next early
        // cycle end clears it.
        itemInventory.onSlotRemoveItemEndFunc = delegate (GameItem item, GameInventory parentInventory, SlotMarker slot) {
            machine.SetSpriteAndShape("Items/items_tool", "alarm_system");
        };

        return machine;
    }

    public static (PixelWindow, GameSlotInventory, GameInventory, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 150) {
        GameSlotInventory itemInventory = new GameSlotInventory();
        // The 35-character layout string is paired with width 7 and defines the shape of the
        // module grid.
        GameGridInventory itemInventoryModule = new GameGridInventory("10000010001000001110000010001000001", 7);
        GameSlotInventory noteInventory = new GameSlotInventory();
        // The panels are passed in the order power, modules, note.
        PixelWindow machineWindow = MachineHelper.CreateMachineryWindow(isDraggable, new MachineryPanel[] {
            MachineHelper.PowerPanel(itemInventory),
            MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_alarm_label_module"), itemInventoryModule, "module", true),
            MachineHelper.NotePanel(noteInventory)
        });
        return (machineWindow, itemInventory, itemInventoryModule, noteInventory);
    }

    /// <summary>
    /// Scans all of the player's items and returns the first unbroken security_alarm, or null if
    /// there is none.
    /// </summary>
    public static GameItem FindAlarmeItem() {
        PlayerStore player = PlayerStore.Instance;
        List<GameItem> list = player.FindAllItem(true);

        foreach (GameItem machine in list) {
            if (machine.identifier.Equals("security_alarm") && !machine.IsTag("BROKEN_MACHINE_TAG")) {
                return machine;
            }
        }
        return null;
    }

    public static int GetAlarmePerformance(GameItem gameItem = null) {
        // With no argument, the performance comes from the first alarm found, or 0 when the player
        // owns none.
        if (gameItem == null) {
            GameItem alarm = FindAlarmeItem();

            if (alarm == null) {
                return 0;
            }
            else {
                return MachineryHelper.GetCurrentPerformanceBonus(alarm);
            }
        }
        else {
            return MachineryHelper.GetCurrentPerformanceBonus(gameItem);
        }
    }

    /// <summary>
    /// The rate is the performance bonus plus 50, floored at 0. A bonus of -20 gives 30 and a bonus
    /// of -70 gives 0. With no alarm found the rate is 0.
    /// </summary>
    public static int GetAlarmeStopRate(GameItem gameItem = null) {
        if (gameItem == null) {
            GameItem alarm = FindAlarmeItem();

            if (alarm == null) {
                Debug.Log("<b>Alarm not found in inventory.</b>");
                return 0;
            }
            else {
                Debug.Log((GetAlarmePerformance(alarm) + 50).ToString());
                return Mathf.Max(0, GetAlarmePerformance(alarm) + 50);
            }
        }
        else {
            return Mathf.Max(0, GetAlarmePerformance(gameItem) + 50);
        }
    }

    /// <summary>
    /// Passes this item to GetAlarmeStopRate, so each tooltip shows the rate of that particular
    /// alarm instead of the first one found.
    /// </summary>
    public static void CreateAlarmTooltip(RichTextBuilder builder, GameItem item) {
        if (item.identifier.Equals("security_alarm") && !item.IsTag("BROKEN_MACHINE_TAG"))
        {
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_alarm_theft_prevention_rate", new object[]
            {
                GetAlarmeStopRate(item)
            }), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        }
    }

    /// <summary>
    /// Builds the instruction note with zero value and IMPORTANT_TAG. Its "postit" base item is
    /// what the alarm's note slot accepts.
    /// </summary>
    public static GameItem CreateNote() {
        GameItem e = DirectoryMaster.Item("postit", true);
        e.name = LocHelper.GetLocalizedItem("item_alarm_instruction_name");
        e.flavorText = LocHelper.GetLocalizedItem("item_alarm_instruction_flavor");
        e.SetGameItemType("DOCUMENT");                
        e.EnableTag("IMPORTANT_TAG", false);
        e.unitValue = 0;
        return e;
    }

    /// <summary>
    /// Rotates the target REVOLUTION → SECURITY → BLACK_MARKET → UPPER_LEVEL → REVOLUTION and sets
    /// the matching description. Any other stored value leaves the description unchanged and writes
    /// an empty target.
    /// </summary>
    public static void ToggleTransmitter(GameItem transmitterModule) {
        string oldTarget = transmitterModule.GetTagReadonly(TRANSMITTER_TARGET_TAG).GetString();
        string newTarget = "";
        string shortDesc = LocHelper.GetLocalizedMechanic("mech_transmitter_postfix");
        if (oldTarget.Equals("FACTION_REVOLUTION")) {
            newTarget = "FACTION_SECURITY";
            transmitterModule.shortDescription = LocHelper.GetLocalizedMechanic("mech_transmitter_desc_security") + shortDesc;
        }
        else if (oldTarget.Equals("FACTION_SECURITY")) {
            newTarget = "FACTION_BLACK_MARKET";
            transmitterModule.shortDescription = LocHelper.GetLocalizedMechanic("mech_transmitter_desc_blackmarket") + shortDesc;
        }
        else if (oldTarget.Equals("FACTION_BLACK_MARKET")) {
            newTarget = "FACTION_UPPER_LEVEL";
            transmitterModule.shortDescription = LocHelper.GetLocalizedMechanic("mech_transmitter_desc_upperlevel") + shortDesc;
        }
        else if (oldTarget.Equals("FACTION_UPPER_LEVEL")) {
            newTarget = "FACTION_REVOLUTION";
            transmitterModule.shortDescription = LocHelper.GetLocalizedMechanic("mech_transmitter_desc_revolution") + shortDesc;
        }

        // The tag is written after the description, using the target chosen above.
        transmitterModule.ModifyTag(TRANSMITTER_TARGET_TAG, (TagState state) => {
            state.SetString(newTarget);
        }, false);
    }

    /// <summary>
    /// Gives +1 reputation to each targeted faction. Boolean flags dedupe transmitters, so two
    /// transmitters aimed at the same faction still give only +1. Unrecognised targets and a null
    /// alarm have no effect.
    /// </summary>
    public static void Operate(GameItem alarm) {
        if (alarm == null) return;

        GameGridInventory inv = MachineHelper.GetModuleInv(alarm);

        bool securityTargeted = false;
        bool revolutionTargeted = false;
        bool upperLevelTargeted = false;
        bool blackMarketTargeted = false;

        foreach (GameItem module in inv.childItems) 
        {
            // Only transmitter modules count; the other modules in the grid are skipped.
            if (module.identifier.Equals("alarm_module_transmitter")) {
                string target = module.GetTagReadonly(TRANSMITTER_TARGET_TAG).GetString();
                if (target.Equals("FACTION_REVOLUTION")) {
                    revolutionTargeted = true;
                }
                else if (target.Equals("FACTION_SECURITY")) {
                    securityTargeted = true;
                }
                else if (target.Equals("FACTION_BLACK_MARKET")) {
                    blackMarketTargeted = true;
                }
                else if (target.Equals("FACTION_UPPER_LEVEL")) {
                    upperLevelTargeted = true;
                }
            }
        }

        if (revolutionTargeted) {
            StoreReputation.GetRevFaction().ModReputation(1d);
        }
        if (securityTargeted) {
            StoreReputation.GetSecFaction().ModReputation(1d);
        }
        if (blackMarketTargeted) {
            StoreReputation.GetBMFaction().ModReputation(1d);
        }
        if (upperLevelTargeted) {
            StoreReputation.GetULFaction().ModReputation(1d);
        }
    }
}
