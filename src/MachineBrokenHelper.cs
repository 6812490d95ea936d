/*
 * Turns a machine into a broken wreck that gives up loot and parts when tools are used on it.
 * InitBrokenMachine sets the broken tag and part counts, swaps the cycle and battery-slot
 * callbacks for empty ones, and adds a remove handler that drops a trailing "_b" from the sprite.
 * LoadBrokenMachine reapplies the wreck sprite and the empty callbacks to a tagged machine after
 * loading. AddBrokenMachineItem stocks the wreck with random energy credits and stuck modules. The
 * screwdriver, wire cutter and welder handlers each pay out one part per stored count and then
 * zero it, and the welder also destroys the machine.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class MachineBrokenHelper
{
    public const string BROKEN_MACHINE_TAG = "BROKEN_MACHINE_TAG";
    public const string BROKEN_MACHINE_WIRE_COUNT = "BROKEN_MACHINE_WIRE_COUNT";
    public const string BROKEN_MACHINE_SCREW_COUNT = "BROKEN_MACHINE_SCREW_COUNT";
    public const string BROKEN_MACHINE_WELD_COUNT = "BROKEN_MACHINE_WELD_COUNT";

    public static void LoadBrokenMachine(GameItem gameItem)
    {
        // Untagged machines are left exactly as they are.
        if (!gameItem.IsTag(BROKEN_MACHINE_TAG))
            return;

        // Only these three identifiers get a wreck sprite. Any other broken machine keeps its
        // current sprite but still loses its callbacks.
        if (gameItem.identifier.Equals("security_alarm"))
        {
            gameItem.SetSpriteAndShape("Items/items_broken_machine", "broken_alarm");
        }
        else if (gameItem.identifier.Equals("furnace"))
        {
            gameItem.SetSpriteAndShape("Items/items_broken_machine", "broken_furnace");
        }
        else if (gameItem.identifier.Equals("moisture_farm"))
        {
            gameItem.SetSpriteAndShape("Items/items_broken_machine", "broken_moisture_farm");
        }

        // disables battery slot functionality
        MachineHelper.HasBattery(gameItem);
        // Assignment with = replaces every handler already attached, including the battery sounds
        // from SetupBatterySlot, so neither machine cycles nor battery insert and remove react.
        gameItem.onCycleEndSlotItemFunc = (_, _, _) => { };
        gameItem.onCycleEndEarlySlotItemFunc = (_, _, _) => { };

        // disable power source in
        MachineHelper.GetBatterySlot(gameItem).onSlotAddItemEndFunc = (_, _, _) => { };
        MachineHelper.GetBatterySlot(gameItem).onSlotAddItemFunc = (_, _, _) => { };

        // disable power source out
        MachineHelper.GetBatterySlot(gameItem).onSlotRemoveItemEndFunc = (_, _, _) => { };
        MachineHelper.GetBatterySlot(gameItem).onSlotRemoveItemFunc = (_, _, _) => { };
    }

    public static void InitBrokenMachine(GameItem gameItem)
    {
        // remove normal functionality cycle
        gameItem.onCycleEndSlotItemFunc = (_, _, _) => { };
        gameItem.onCycleEndEarlySlotItemFunc = (_, _, _) => { };

        // disable power source in
        MachineHelper.GetBatterySlot(gameItem).onSlotAddItemEndFunc = (_, _, _) => { };
        MachineHelper.GetBatterySlot(gameItem).onSlotAddItemFunc = (_, _, _) => { };

        // disable power source out
        MachineHelper.GetBatterySlot(gameItem).onSlotRemoveItemEndFunc = (_, _, _) => { };
        MachineHelper.GetBatterySlot(gameItem).onSlotRemoveItemFunc = (_, _, _) =>
            {
                // When a battery is taken out, a trailing "_b" is stripped from the sprite path,
                // for example "furnace_b" becomes "furnace". After LoadBrokenMachine this remove
                // handler is an empty one instead.
                gameItem.SetSpriteAndShape(
                    gameItem.spriteAtlasPath,
                    Regex.Replace(gameItem.spritePath, "_b$", "")
                );
            };

        gameItem.EnableTag(BROKEN_MACHINE_TAG);
        // Starting counts: 3 wires, 3 screws and 4 welds, each turned into that many parts by the
        // matching tool handler.
        gameItem.ModifyTag(BROKEN_MACHINE_WIRE_COUNT, state => state.Enable().SetInt(3), false);
        gameItem.ModifyTag(BROKEN_MACHINE_SCREW_COUNT, state => state.Enable().SetInt(3), false);
        gameItem.ModifyTag(BROKEN_MACHINE_WELD_COUNT, state => state.Enable().SetInt(4), false);
    }

    public static void AddBrokenMachineItem(GameItem gameItem)
    {
        // energy credit roll
        if (RNG.Roll(50))
        {
            // The second credit roll runs only when this first one fails, so a wreck gets at most
            // one credit item.
            GraphUtils.TryAcceptAll(gameItem, PreBuiltItemHelper.EnergyCredit(RNG.GetRandomInt(1, 25)));
        }
        else if (RNG.Roll(25))
        {
            GraphUtils.TryAcceptAll(gameItem, PreBuiltItemHelper.EnergyCredit(RNG.GetRandomInt(25, 50)));
        }

        // epic roll
        ModuleHelper.AddStuckCorruptedModule(gameItem);

        if (RNG.Roll(50))
        {
            ModuleHelper.AddStuckCorruptedModule(gameItem);
        }

        if (RNG.Roll(25))
        {
            ModuleHelper.AddStuckCorruptedModule(gameItem);
        }

        // normal rolls

        // add up to 3 normal
        if (RNG.Roll(75))
        {
            // stuck
            ModuleHelper.AddRandomStuckNormalModule(gameItem);
        }

        if (RNG.Roll(50))
        {
            // stuck
            ModuleHelper.AddRandomStuckNormalModule(gameItem);
        }

        if (RNG.Roll(25))
        {
            // stuck
            ModuleHelper.AddRandomStuckNormalModule(gameItem);
        }

        // add up to 2 ruined
        if (RNG.Roll(50))
        {
            // stuck
            ModuleHelper.AddStuckRuinedModule(gameItem);
        }

        if (RNG.Roll(50))
        {
            // stuck
            ModuleHelper.AddStuckRuinedModule(gameItem);
        }
    }

    public static void OnScrewdriverUsed(GameItem machine, GameItem tool)
    {
        if (!machine.IsTag(BROKEN_MACHINE_TAG)) return;

        int screwCount = machine.GetTagReadonly(BROKEN_MACHINE_SCREW_COUNT).GetInt();
        if (screwCount != 0)
        {
            // Each tool with parts still left takes a third of the backup value, rounded. For
            // example, backup 100 costs 33 per tool, so screwdriver and wire cutter together
            // remove 66.
            machine.unitValue -= RNG.MultiplyAndRound((int)machine.backupUnitValue, 0.33);
        }

        for (int i = 0; i < screwCount; i++)
        {
            // One nut per stored screw goes into the machine's own container, so three screws give
            // three nuts.
            GraphUtils.EmporiumTryAdd(machine.parentInventory, DirectoryMaster.Item("nuts_metal"));
        }

        // Zeroing the count makes a second use pay nothing and cost no value, though the sound
        // still plays.
        machine.ModifyTag(BROKEN_MACHINE_SCREW_COUNT, state => state.Enable().SetInt(0));

        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    public static void OnWireCutterUsed(GameItem machine, GameItem tool)
    {
        if (!machine.IsTag(BROKEN_MACHINE_TAG)) return;

        int wireCount = machine.GetTagReadonly(BROKEN_MACHINE_WIRE_COUNT).GetInt();
        if (wireCount != 0)
        {
            machine.unitValue -= RNG.MultiplyAndRound((int)machine.backupUnitValue, 0.33);
        }

        for (int i = 0; i < wireCount; i++)
        {
            GraphUtils.EmporiumTryAdd(machine.parentInventory, DirectoryMaster.Item("wire"));
        }

        machine.ModifyTag(BROKEN_MACHINE_WIRE_COUNT, state => state.Enable().SetInt(0));

        EmporiumAudioPlayer.Instance.wirecutter.Play();
    }

    public static void OnWelderUsed(GameItem machine, GameItem tool)
    {
        if (!machine.IsTag(BROKEN_MACHINE_TAG)) return;

        // The welder takes no value, since the machine is destroyed anyway.
        int welderCount = machine.GetTagReadonly(BROKEN_MACHINE_WELD_COUNT).GetInt();
        for (int i = 0; i < welderCount; i++)
        {
            // The scrap goes into machine.parentInventory before Destroy, while the machine still
            // has a container to read.
            GraphUtils.EmporiumTryAdd(machine.parentInventory, DirectoryMaster.Item("scrap_metal"));
        }

        machine.ModifyTag(BROKEN_MACHINE_WELD_COUNT, state => state.Enable().SetInt(0));

        EmporiumAudioPlayer.Instance.welder.Play();

        machine.Destroy();
    }
}
