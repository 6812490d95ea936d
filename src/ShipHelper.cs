/*
 * Sets up ship system items and the slots that hold them by writing tags on GameItem objects and
 * attaching handlers to their inventories. Each Init method marks an item with SYSTEM_TAG plus a
 * category tag and seeds its numeric tags. It then wires module-inventory add/remove handlers that
 * recompute effects through ModuleHelper, and for several systems a turn-end handler that acts on
 * the ship, crew or its own inventories. The Create*Slot methods build slots that accept one
 * category, and InitSystemSlotOnSlotEvent keeps IN_SLOT_BOOL in step; IsSloted reads that flag and
 * most turn-end handlers check it before working. State shared between handlers sits in item tags
 * such as MachineryHelper.LOW_POWER_MODE_BOOL and the processing progress tags, and the Equip
 * methods fill a ship node with preset systems and contents.
 */
using System.Collections.Generic;
using System.Text;








/// <summary>
/// Static-style helper: every member is a const or a static method, and all per-system state is
/// kept on the GameItem passed in, not on the class.
/// </summary>
public class ShipHelper
{
    /// <summary>
    /// Marker carried by every item set up by an Init method below; its string value is also
    /// overwritten with the item's category tag. The wildcard slot filters on it, and the slot
    /// events set IN_SLOT_BOOL only for items that carry it.
    /// </summary>
    public const string SYSTEM_TAG = "SYSTEM_TAG";

    /// <summary>
    /// Category tags, each one matched by a single Create*Slot filter, so an item fits a category
    /// slot only if its Init method enabled that tag.
    /// </summary>
    public const string SYSTEM_TAG_SPECIAL = "SYSTEM_TAG_SPECIAL";
    public const string SYSTEM_TAG_NAVIGATION = "SYSTEM_TAG_NAVIGATION";
    public const string SYSTEM_TAG_POWER = "SYSTEM_TAG_POWER";

    public const string SYSTEM_TAG_PROPULSION = "SYSTEM_TAG_PROPULSION";
    public const string SYSTEM_TAG_PRODUCTION = "SYSTEM_TAG_PRODUCTION";
    public const string SYSTEM_TAG_INDUSTRIAL = "SYSTEM_TAG_INDUSTRIAL";
    public const string SYSTEM_TAG_SERVICE = "SYSTEM_TAG_SERVICE";
    public const string SYSTEM_TAG_UTILITY = "SYSTEM_TAG_UTILITY";
    public const string SYSTEM_TAG_HULL = "SYSTEM_TAG_HULL";
    public const string SYSTEM_TAG_EXTERNAL = "SYSTEM_TAG_EXTERNAL";
    public const string SYSTEM_TAG_WEAPON = "SYSTEM_TAG_WEAPON";

    public const string SYSTEM_POWER_CHANGE = "SYSTEM_POWER_CHANGE";
    public const string NAVIGATION_ALTERNATIF_INT = "NAVIGATION_ALTERNATIF_INT";
    /// <summary>
    /// Propulsion keeps two tag pairs: the BASE_ values hold the numbers given at setup, and the
    /// plain values are the ones module effects update.
    /// </summary>
    public const string PROPULSION_FUEL_DRAIN_INT = "PROPULSION_FUEL_DRAIN_INT";
    public const string BASE_PROPULSION_FUEL_DRAIN_INT = "BASE_PROPULSION_FUEL_DRAIN_INT";
    public const string PROPULSION_SPEED_INT = "PROPULSION_SPEED_INT";
    public const string BASE_PROPULSION_SPEED_INT = "BASE_PROPULSION_SPEED_INT";
    public const string PROPULSION_PROGRESS_CURRENT_INT = "PROPULSION_PROGRESS_CURRENT_INT";
    public const string PROPULSION_DISTANCE_INT = "PROPULSION_DISTANCE_INT";

    /// <summary>
    /// Water recycler tags; its efficiency is a percentage applied to the crew-based water amount
    /// in the turn-end handler.
    /// </summary>
    public const string WATER_RECYCLER_SYSTEM_TAG = "WATER_RECYCLER_SYSTEM_TAG";
    /// <summary>
    /// 50 means half of the crew-based amount is produced. The Equip presets also pass this
    /// constant as the exotic fuel unit count.
    /// </summary>
    public const int WATER_RECYCLER_BASE_EFFICIENCY = 50;
    public const string WATER_RECYCLER_CURRENT_EFFICIENCY_INT = "WATER_RECYCLER_CURRENT_EFFICIENCY_INT";

    /// <summary>
    /// Medical system tags and its starting heal rate of 5.
    /// </summary>
    public const string AUTONOMOUS_MEDICAL_SYSTEM_TAG = "AUTONOMOUS_MEDICAL_SYSTEM_TAG";
    public const int AUTONOMOUS_MEDICAL_HEAL_RATE = 5;
    public const string AUTONOMOUS_MEDICAL_HEAL_RATE_INT = "WATER_RECYCLER_CURRENT_EFFICIENCY_INT";

    /// <summary>
    /// Armor conditioner tags; the repair rate tag is the one the turn-end handler and tooltip
    /// read.
    /// </summary>
    public const string ARMOR_CONDITIONER_SYSTEM_TAG = "ARMOR_CONDITIONER_SYSTEM_TAG";
    public const int ARMOR_CONDITIONER_REPAIR_RATE = 5;
    public const string ARMOR_CONDITIONER_REPAIR_RATE_INT = "ARMOR_CONDITIONER_REPAIR_RATE_INT";

    /// <summary>
    /// Hull repair tags; HULL_REPAIR_RATE seeds HULL_REPAIR_RATE_INT, which the turn-end handler
    /// passes to HullHelper.RepairHull.
    /// </summary>
    public const string HULL_REPAIR_SYSTEM_TAG = "HULL_REPAIR_SYSTEM_TAG";
    public const int HULL_REPAIR_RATE = 2;
    public const string HULL_REPAIR_RATE_INT = "HULL_REPAIR_RATE_INT";

    /// <summary>
    /// Mining and salvage each seed their current power tag from the BASE_ value of 100; the
    /// tooltip shows the current value.
    /// </summary>
    public const string MINING_DRILL_SYSTEM = "MINING_DRILL_SYSTEM";
    public const string CURRENT_MINING_POWER_INT = "CURRENT_MINING_POWER_INT";
    public const int BASE_MINING_POWER = 100;

    public const string SALVAGE_GANTRY_SYSTEM = "SALVAGE_GANTRY_SYSTEM";
    public const string CURRENT_SALVAGE_POWER_INT = "CURRENT_SALVAGE_POWER_INT";
    public const int BASE_SALVAGE_POWER = 100;

    /// <summary>
    /// Set true or false by the slot events in InitSystemSlotOnSlotEvent and read by IsSloted.
    /// </summary>
    public const string IN_SLOT_BOOL = "IN_SLOT_BOOL";

    public const string BIO_PRINTER_SYSTEM = "BIO_PRINTER_SYSTEM";
    /// <summary>
    /// Read from the bio printer's intake item to get the work needed for one print cycle.
    /// </summary>
    public const string BIO_PRINTING_REQUIRED_WORK_INT = "BIO_PRINTING_REQUIRED_WORK_INT";
    //๋===================================================================
    //๋         Power
    //๋===================================================================

    public static void InitPowerSystem(GameItem item)
    {
        // SYSTEM_TAG is enabled before the ModifyTag below writes the category name into it, so
        // the item counts as a system for slot filters and slot events.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_POWER); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_POWER), isEcho: false);
    }
    /// <summary>
    /// Same tagging as InitPowerSystem but with the industrial category. No machinery, module
    /// handlers or numeric tags are set up here.
    /// </summary>
    public static void InitIndustrialSystem(GameItem item)
    {
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_INDUSTRIAL); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_INDUSTRIAL), isEcho: false);
    }

    //๋===================================================================
    //๋         Navigation
    //๋===================================================================
    public static void InitNavigationSystem(GameItem item, GameInventory invModule, int navAlternatif)
    {
        // Navigation tags the item, sets up draw-type machinery, and recomputes power and
        // navigation performance whenever the module inventory changes.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_NAVIGATION); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_NAVIGATION), isEcho: false);

        // Current draw starts at 15, the same value given as the second argument to
        // InitDrawTypeMachinery.
        MachineryHelper.InitDrawTypeMachinery(item, 3, 15);
        item.ModifyTag(MachineryHelper.DRAW_CURRENT_INT, state => state.Enable().SetInt(15), isEcho: false);

        // Stores the caller's navAlternatif value unchanged.
        item.ModifyTag(NAVIGATION_ALTERNATIF_INT, state => state.Enable().SetInt(navAlternatif), isEcho: false);

        // Plain assignment replaces any add handler already on invModule, so this method owns that
        // inventory's add event. For a module item the steps run in order: compute the module
        // effect, apply modified power, then apply navigation performance. ApplyModifiedPower then
        // runs once more for every added item, module or not.
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceNavEffect(item);
            }
            ModuleHelper.ApplyModifiedPower(item);
        };
        // Mirrors the add handler; here addedItem is the item that was just removed, and power is
        // again recomputed whatever its type.
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceNavEffect(item);
            }
            ModuleHelper.ApplyModifiedPower(item);
        };
    }
    //๋===================================================================
    //๋         Propulsion
    //๋===================================================================
    public static void InitPropulsionSystem(GameItem item, GameInventory invModule, int fuelDrain, int speed)
    {
        // Propulsion has no turn-end handler here; it seeds speed and fuel drain and updates them
        // when modules change.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_PROPULSION); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_PROPULSION), isEcho: false);

        // Base and current tags start equal. For example fuelDrain 3 and speed 5 give BASE_ and
        // current values of 3 and 5 until a module handler runs.
        item.ModifyTag(BASE_PROPULSION_FUEL_DRAIN_INT, state => state.Enable().SetInt(fuelDrain), isEcho: false);
        item.ModifyTag(BASE_PROPULSION_SPEED_INT, state => state.Enable().SetInt(speed), isEcho: false);
        item.ModifyTag(PROPULSION_FUEL_DRAIN_INT, state => state.Enable().SetInt(fuelDrain), isEcho: false);
        item.ModifyTag(PROPULSION_SPEED_INT, state => state.Enable().SetInt(speed), isEcho: false);

        // The delegate ignores its arguments and returns false for every item and inventory it is
        // asked about.
        item.mayInventoryRemoveItemFunc = (GameItem _, GameInventory _) => false;

        // Only module items trigger work. Unlike navigation, power is not recomputed; performance
        // is applied before efficiency in both add and remove.
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyPerformancePropulsionEffect(item);
                ModuleHelper.ApplyEfficiencyPropulsionEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyPerformancePropulsionEffect(item);
                ModuleHelper.ApplyEfficiencyPropulsionEffect(item);
            }
        };
    }
    //๋===================================================================
    //๋         Service
    //๋===================================================================
    public static void InitWaterRecyclerSystem(GameItem item, GameInventory invModule, GameInventory internalTank, GameInventory bottleInv ,int drawnPower)
    {
        // The water recycler is tagged as a service system, its efficiency starts at
        // WATER_RECYCLER_BASE_EFFICIENCY, and it fills an internal tank each turn from the number
        // of living crew.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_SERVICE); 
        item.EnableTag(WATER_RECYCLER_SYSTEM_TAG); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_SERVICE), isEcho: false);

        item.ModifyTag(WATER_RECYCLER_CURRENT_EFFICIENCY_INT, state => state.Enable().SetInt(WATER_RECYCLER_BASE_EFFICIENCY), isEcho: false);

        // Machinery setup happens before the handlers are attached, so the power tags exist when
        // the first module event or turn runs.
        MachineryHelper.InitMachinery(item, drawnPower);
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceWaterRecyclerEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceWaterRecyclerEffect(item);
            }
        };
        // When a liquid container enters bottleInv, the first container found in bottleInv and the
        // first in internalTank are passed to TransferLiquid. If either inventory has none,
        // nothing happens.
        bottleInv.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(addedItem.IsTag("LIQUID_CONTAINER_TAG"))
            {
                List<GameItem> tankFound = internalTank.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag(LiquidContainerHelper.LIQUID_CONTAINER_TAG) );
                List<GameItem> bottleFound = bottleInv.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag(LiquidContainerHelper.LIQUID_CONTAINER_TAG) );
                if(tankFound.Count!=0 && bottleFound.Count!=0)
                {
                    LiquidContainerHelper.TransferLiquid(bottleFound[0], tankFound[0]);
                }
            }
        };
        // Added with += so it runs alongside any other turn-end handlers on the item. Inside the
        // lambda, item is the handler's own parameter.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            // Counts only non-null, non-dead characters anywhere under the current ship.
            List<GameCharacterItem> aliveCharacter = GameMaster.current.shipManager.ship.FindAllChildrenType<GameCharacterItem>((GameCharacterItem itemFound) => itemFound!=null && !itemFound.isDead );
            // Low-power mode is decided before the toggle check, so the flag is updated even when
            // the machine is switched off. With no living crew, or when unslotted, the handler
            // sets low power and stops.
            if(aliveCharacter.Count==0 || !IsSloted(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                return;
            }
            else
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
            }
            // Each living character adds Survival.THIRST_LOSS, and efficiency is then applied as a
            // percentage. If THIRST_LOSS were 10 with 3 living characters: 30 * 50 / 100 = 15.
            // Integer division truncates, so an amount of 7 at 50% gives 3, not 3.5.
            int waterProduced = 0;
            for(int i=0; i<aliveCharacter.Count; i++)
            {
                waterProduced += Survival.THIRST_LOSS;
            }
            int efficiency = item.GetTagReadonly(WATER_RECYCLER_CURRENT_EFFICIENCY_INT).GetInt();
            waterProduced = (waterProduced * efficiency)/100;
            // Water is added only while toggled on and only if the internal tank holds a liquid
            // container; the amount goes to the first one found.
            if(MachineryHelper.IsMachineryToggleOn(item))
            {
                List<GameItem> tankFound = internalTank.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag(LiquidContainerHelper.LIQUID_CONTAINER_TAG) );
                if(tankFound.Count!=0)
                {
                    LiquidContainerHelper.AddLiquid(tankFound[0], waterProduced);
                    // After filling the tank, the same bottle transfer as in the bottleInv handler
                    // is attempted, so a bottle already waiting in bottleInv is topped up each
                    // turn.
                    List<GameItem> bottleFound = bottleInv.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag(LiquidContainerHelper.LIQUID_CONTAINER_TAG) );
                    if(tankFound.Count!=0 && bottleFound.Count!=0)
                    {
                        LiquidContainerHelper.TransferLiquid(bottleFound[0], tankFound[0]);
                    }
                }
            }
        };
    }


//๋===================================================================
//๋         Service
//๋===================================================================
    public static void InitAutonomousMedicalSystem(GameItem item, GameInventory invModule, GameInventory patientSlot, int drawnPower)
    {
        // The medical system is tagged as a service system and heals every living crew member each
        // turn until ModuleHelper reports healing is done.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_SERVICE); 
        item.EnableTag(AUTONOMOUS_MEDICAL_SYSTEM_TAG); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_SERVICE), isEcho: false);

        // The heal rate is kept under WATER_RECYCLER_CURRENT_EFFICIENCY_INT, the same key this
        // system's turn-end handler and the tooltip read back.
        item.ModifyTag(WATER_RECYCLER_CURRENT_EFFICIENCY_INT, state => state.Enable().SetInt(AUTONOMOUS_MEDICAL_HEAL_RATE), isEcho: false);

        MachineryHelper.InitMachinery(item, drawnPower);
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceAutonomousMedicalEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceAutonomousMedicalEffect(item);
            }
        };
        // Added with +=; item inside the lambda is the handler's parameter.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            List<GameCharacterItem> aliveCharacter = GameMaster.current.shipManager.ship.FindAllChildrenType<GameCharacterItem>((GameCharacterItem itemFound) => itemFound!=null && !itemFound.isDead );
            // When the machine is off or unslotted, nothing runs, not even the low-power update,
            // so the flag keeps its last value.
            if(MachineryHelper.IsMachineryToggleOn(item) && IsSloted(item))
            {
                int efficiency = item.GetTagReadonly(WATER_RECYCLER_CURRENT_EFFICIENCY_INT).GetInt();
                // With nobody alive, or once IsAutoMedicalDone returns true for the list, low
                // power is set and CheckLowPowerMode applies it, and the handler returns without
                // healing.
                if(aliveCharacter.Count == 0 || ModuleHelper.IsAutoMedicalDone(aliveCharacter))
                {
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                    MachineryHelper.CheckLowPowerMode(item);
                    return;
                }
                else
                {
                    // Clearing low power is also applied at once through CheckLowPowerMode, before
                    // any healing is done.
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                    MachineryHelper.CheckLowPowerMode(item);
                }
                // Every living character receives the same efficiency value, read once before the
                // loop.
                foreach(GameCharacterItem character in aliveCharacter)
                {
                    ModuleHelper.AutonomousMedicalHeal(character, efficiency);
                }
            }
        };
    }

//๋===================================================================
//๋         Hull
//๋===================================================================

    public static void InitHullRepairSystem(GameItem item, GameInventory invModule, int drawnPower)
    {
        // Hull repair is tagged as an external system and repairs the ship's hull each turn while
        // the hull is not intact.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_EXTERNAL); 
        item.EnableTag(HULL_REPAIR_SYSTEM_TAG); //๋Do it here only, EnableTag in initialization doesn't trigger tag event
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_EXTERNAL), isEcho: false);

        // Starts at HULL_REPAIR_RATE, 2; the turn-end handler reads the current tag value, not the
        // constant.
        item.ModifyTag(HULL_REPAIR_RATE_INT, state => state.Enable().SetInt(HULL_REPAIR_RATE), isEcho: false);

        MachineryHelper.InitMachinery(item, drawnPower);
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceHullRepairEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceHullRepairEffect(item);
            }
        };
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            // aliveCharacter here holds ship items tagged SYSTEM_TAG_HULL; only the item at index
            // 0 is checked and repaired.
            List<GameItem> aliveCharacter = GameMaster.current.shipManager.ship.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag(SYSTEM_TAG_HULL) );
            // With no hull item, the machine off, or the system unslotted, the low-power flag is
            // left as it was and no repair happens.
            if(aliveCharacter.Count!=0 && MachineryHelper.IsMachineryToggleOn(item) && IsSloted(item))
            {
                int hullRepairRate = item.GetTagReadonly(HULL_REPAIR_RATE_INT).GetInt();
                // An intact hull sets low power and skips repair. Otherwise low power is cleared
                // and RepairHull receives the current HULL_REPAIR_RATE_INT value, e.g. 2 with no
                // module changes.
                if(HullHelper.IsHullIntact(aliveCharacter[0]))
                {
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                    return;
                }
                else
                {
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                }
                HullHelper.RepairHull(aliveCharacter[0], hullRepairRate);
            }
        };
    }
    //๋===================================================================
    //๋         External
    //๋===================================================================

    public static void InitMiningDrillSystem(GameItem item, GameInventory invModule, int drawnPower)
    {
        // The mining drill has no turn-end handler here. It seeds CURRENT_MINING_POWER_INT at
        // BASE_MINING_POWER (100) and updates power and mining performance when modules change.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(MINING_DRILL_SYSTEM); 
        item.EnableTag(SYSTEM_TAG_EXTERNAL); 
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_EXTERNAL), isEcho: false);

        item.ModifyTag(CURRENT_MINING_POWER_INT, state => state.Enable().SetInt(BASE_MINING_POWER), isEcho: false);

        MachineryHelper.InitMachinery(item, drawnPower);
        // Both handlers skip non-module items entirely, so adding other items to invModule changes
        // nothing here.
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceMiningDrillEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceMiningDrillEffect(item);
            }
        };
    }

    //๋===================================================================
    //๋         External
    //๋===================================================================

    public static void InitSalvageGantrySystem(GameItem item, GameInventory invModule, int drawnPower)
    {
        // Same pattern as the mining drill, using the salvage tag and CURRENT_SALVAGE_POWER_INT
        // seeded at BASE_SALVAGE_POWER.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SALVAGE_GANTRY_SYSTEM); 
        item.EnableTag(SYSTEM_TAG_EXTERNAL); 
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_EXTERNAL), isEcho: false);

        item.ModifyTag(CURRENT_SALVAGE_POWER_INT, state => state.Enable().SetInt(BASE_SALVAGE_POWER), isEcho: false);

        MachineryHelper.InitMachinery(item, drawnPower);
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceSalvageGantryEffect(item);
            }
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyModifiedPower(item);
                ModuleHelper.ApplyPerformanceSalvageGantryEffect(item);
            }
        };
    }
    //๋===================================================================
    //๋         Industrial
    //๋===================================================================
    public static void InitArmorConditionerSystem(GameItem item, GameInventory invModule, GameInventory armorSlot, int drawnPower, int progressSpeed)
    {
        // The armor conditioner repairs one armor item per turn from armorSlot. As in the
        // hydroponic and bio printer setups, SetType is called in addition to the tags.
        item.EnableTag(SYSTEM_TAG);
        item.EnableTag(SYSTEM_TAG_INDUSTRIAL);
        item.SetType(SYSTEM_TAG_INDUSTRIAL);
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_INDUSTRIAL), isEcho: false);

        item.EnableTag(ARMOR_CONDITIONER_SYSTEM_TAG);
        // The repair rate comes from the progressSpeed argument; the tooltip and turn-end handler
        // both read this tag.
        item.ModifyTag(ARMOR_CONDITIONER_REPAIR_RATE_INT, state => state.Enable().SetInt(progressSpeed), isEcho: false);

        MachineryHelper.InitMachinery(item, drawnPower);
        // Module effects run only for module items, but power usage is recomputed after any item
        // is added or removed.
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyPerformanceArmorConditionerEffect(item);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyPerformanceArmorConditionerEffect(item);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            // When unslotted, the flag is set to false, CheckLowPowerMode applies it, and no
            // repair happens.
            if(!IsSloted(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                MachineryHelper.CheckLowPowerMode(item);
                return;
            }
            if(MachineryHelper.IsMachineryToggleOn(item))
            {
                // Only the first item tagged armor_item in armorSlot is repaired per turn, by the
                // current repair rate. With no armor the machine goes to low power, applied at
                // once through CheckLowPowerMode.
                List<GameItem> armorFound = armorSlot.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag("armor_item") );
                if(armorFound.Count!=0)
                {
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                    MachineryHelper.CheckLowPowerMode(item);
                    int repairRate = item.GetTagReadonly(ARMOR_CONDITIONER_REPAIR_RATE_INT).GetInt();
                    ArmorHelper.RepairArmorWithAmount(armorFound[0], repairRate);
                }
                else
                {
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                    MachineryHelper.CheckLowPowerMode(item);
                }
            }
        };
    }

//๋===================================================================
//๋         Industrial
//๋===================================================================

    public static void InitHydroponicSystem(GameItem item, GameInventory invModule, GameInventory seedIntake, GameInventory outputInventory, int drawnPower, int progressSpeed)
    {
        // The hydroponic system runs a timed cycle: a seed in seedIntake starts processing,
        // progress is tracked in MachineryHelper tags, and on completion harvested items go to
        // outputInventory.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_INDUSTRIAL); 
        item.SetType(SYSTEM_TAG_INDUSTRIAL);
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_INDUSTRIAL), isEcho: false);

        // Captured by both seedIntake handlers and passed to MachineryHelper.IsStartingProcess.
        string[] triggerStartProcessItemTags = new string[]{"SEED_ITEM_TAG"};

        // Unlike the service systems, no performance effect is applied here; only the basic module
        // effect, followed by a power usage update for any item.
        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // A seed that starts a process clears low power. Power usage is recomputed after every
        // add, whether or not the item started anything.
        seedIntake.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(MachineryHelper.IsStartingProcess(addedItem, triggerStartProcessItemTags))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // On removal, an item that does not pass IsStartingProcess clears low power, and power
        // usage is recomputed either way.
        seedIntake.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(!MachineryHelper.IsStartingProcess(addedItem, triggerStartProcessItemTags))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // Start handler. It runs before the completion handler because C# multicast delegates call
        // their subscribers in subscription order, and this one is added first.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            // Unslotted machines go to low power and neither start nor keep processing from this
            // handler.
            if(!IsSloted(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                return;
            }
            // While a cycle is active this handler only keeps low power off and leaves progress
            // and completion to the later handlers.
            if(MachineryHelper.IsProcessingActive(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                return;
            }
            if(MachineryHelper.IsMachineryToggleOn(item))
            {
                // Only the first seed found is used per turn. Its required progress, yield and
                // output identifier are copied onto the machine, so the cycle continues after the
                // seed is expelled.
                List<GameItem> seedFound = seedIntake.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag("SEED_ITEM_TAG") );
                if(seedFound.Count!=0)
                {
                    item.ModifyTag(MachineryHelper.IS_ACTIVE_PROCESSING_BOOL, state => state.SetBool(true), isEcho: false);
                    int requiredProgressToHarvest = seedFound[0].GetTagReadonly(HydroponicHelper.REQUIRED_PROGRESS_INT).GetInt();
                    int harvestQuantity = seedFound[0].GetTagReadonly(HydroponicHelper.HARVEST_QUANTITY_INT).GetInt();
                    string harvestId = seedFound[0].GetTagReadonly(HydroponicHelper.HARVEST_ITEM_ID).GetString();
                    // Progress restarts at 0 and the maximum becomes the seed's required progress,
                    // so each seed defines its own cycle length.
                    item.ModifyTag(MachineryHelper.PROCESSING_CURRENT_PROGRESS_INT, state => state.Enable().SetInt(0), isEcho: false);
                    item.ModifyTag(MachineryHelper.PROCESSING_MAX_PROGRESS_INT, state => state.Enable().SetInt(requiredProgressToHarvest), isEcho: false);
                    item.ModifyTag(HydroponicHelper.HARVEST_QUANTITY_INT, state => state.Enable().SetInt(harvestQuantity), isEcho: false);
                    item.ModifyTag(HydroponicHelper.HARVEST_ITEM_ID, state => state.Enable().SetString(harvestId), isEcho: false);
                    // Expelled only after all three seed tags have been read; reading after this
                    // line would depend on the seed still being in seedIntake.
                    seedIntake.Expel(seedFound[0]);

                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                    MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
                }

            }
        };
        // Called between the two turn-end subscriptions: the start handler above is added before
        // this call and the completion handler below after it.
        MachineryHelper.InitProgressTypeMachinery(item, drawnPower, progressSpeed);
        // Completion handler. It has no slot or toggle check, so an active cycle can finish even
        // when the machine is unslotted.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            if(MachineryHelper.IsProcessingActive(item))
            {
                int progress = item.GetTagReadonly(MachineryHelper.PROCESSING_CURRENT_PROGRESS_INT).GetInt();
                int required = item.GetTagReadonly(MachineryHelper.PROCESSING_MAX_PROGRESS_INT).GetInt();
                // Uses >=, so progress that passes the maximum still finishes; e.g. progress 45
                // against a required 40 harvests.
                if(progress >= required)
                {
                    item.ModifyTag(MachineryHelper.IS_ACTIVE_PROCESSING_BOOL, state => state.SetBool(false), isEcho: false);
                    int harvestQuantity = item.GetTagReadonly(HydroponicHelper.HARVEST_QUANTITY_INT).GetInt();
                    string harvestId = item.GetTagReadonly(HydroponicHelper.HARVEST_ITEM_ID).GetString();
                    // Module bonuses adjust the yield at harvest time, using the modules present
                    // now, not those present when the seed started.
                    harvestQuantity = HydroponicHelper.ApplyBonusModuleYield(harvestQuantity, item, invModule);
                    // Each unit is created from harvestId and offered to outputInventory
                    // separately; with harvestQuantity 3, TryAcceptAllOrDestroy is called three
                    // times with the message "harvest output full".
                    for(int i=0; i<harvestQuantity; i++)
                    {
                        GraphUtils.TryAcceptAllOrDestroy(outputInventory, DirectoryMaster.Item(harvestId), "harvest output full");
                    }
                    // After harvesting, low power is set. The start handler has already run this
                    // turn, so a new seed cycle can begin at the earliest on the next turn.
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                }
            }
            // Power usage is recomputed every turn, active or not, after any tag changes above.
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // The machine starts in low-power mode, and power usage is computed once at setup before
        // any turn runs.
        item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
        MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
    }

    //๋===================================================================
    //๋         Special
    //๋===================================================================

    public static void InitBioPrinterSystem(GameItem item, GameInventory invModule, GameInventory intake, GameInventory outputInventory, int drawnPower, int progressSpeed)
    {
        // The bio printer follows the hydroponic cycle but prints one copy of the intake item; it
        // also tags organs held in its intake and output inventories.
        item.EnableTag(SYSTEM_TAG); 

        item.EnableTag(SYSTEM_TAG_INDUSTRIAL); 
        item.SetType(SYSTEM_TAG_INDUSTRIAL);
        item.ModifyTag(SYSTEM_TAG, state => state.Enable().SetString(SYSTEM_TAG_INDUSTRIAL), isEcho: false);

        // Captured by both intake handlers as the tags that count as starting a process.
        string[] triggerStartProcessItemTags = new string[]{"ORGAN_ITEM_TAG"};

        invModule.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        invModule.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(ModuleHelper.MODULE_TAG))
            {
                ModuleHelper.ComputeModuleEffect(invModule, addedItem, item);
                ModuleHelper.ApplyBasicModuleEffect(invModule, addedItem, item);
            }

            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // Besides the low-power and power-usage steps shared with hydroponics, organ items
        // entering the intake get IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER, and the remove handler
        // disables it again.
        intake.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(MachineryHelper.IsStartingProcess(addedItem, triggerStartProcessItemTags))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
            }
            if(addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.EnableTag(OrganHelper.IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        intake.onSlotRemoveItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(!MachineryHelper.IsStartingProcess(addedItem, triggerStartProcessItemTags))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
            }
            if(addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.DisableTag(OrganHelper.IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER);
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };

        // Added with +=, so any handlers already on outputInventory are kept. Organs placed in or
        // taken from the output get the same tag treatment as the intake.
        outputInventory.onSlotAddItemEndFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.EnableTag(OrganHelper.IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER);
            }
        };
        outputInventory.onSlotRemoveItemEndFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if(addedItem.IsTag("ORGAN_ITEM_TAG"))
            {
                addedItem.DisableTag(OrganHelper.IS_ORGAN_STORE_IN_TRANSPORT_CONTAINER);
            }
        };

        // Start handler, added before InitProgressTypeMachinery and the completion handler, so it
        // runs first each turn.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            if(!IsSloted(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                return;
            }
            if(MachineryHelper.IsProcessingActive(item))
            {
                item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                return;
            }
            if(MachineryHelper.IsMachineryToggleOn(item))
            {
                // The item that starts a cycle must carry ORGANIC_ORGAN_TAG or BIO_PRINTABLE_TAG;
                // the intake events check ORGAN_ITEM_TAG instead.
                List<GameItem> intakeFound = intake.FindAllChildrenType<GameItem>((GameItem itemFound) => itemFound.IsTag("ORGANIC_ORGAN_TAG") || itemFound.IsTag("BIO_PRINTABLE_TAG") );
                if(intakeFound.Count!=0)
                {
                    item.ModifyTag(MachineryHelper.IS_ACTIVE_PROCESSING_BOOL, state => state.SetBool(true), isEcho: false);
                    // Required work comes from the intake item's BIO_PRINTING_REQUIRED_WORK_INT.
                    // The HydroponicHelper harvest tags are reused so the completion handler works
                    // the same way as for hydroponics.
                    int requiredWork = intakeFound[0].GetTagReadonly(BIO_PRINTING_REQUIRED_WORK_INT).GetInt();
                    int harvestQuantity = 1;
                    // The output is a copy with the same identifier as the intake item. Unlike the
                    // hydroponic start handler, the intake item is not expelled here.
                    string harvestId = intakeFound[0].identifier;
                    item.ModifyTag(MachineryHelper.PROCESSING_CURRENT_PROGRESS_INT, state => state.Enable().SetInt(0), isEcho: false);
                    item.ModifyTag(MachineryHelper.PROCESSING_MAX_PROGRESS_INT, state => state.Enable().SetInt(requiredWork), isEcho: false);
                    item.ModifyTag(HydroponicHelper.HARVEST_QUANTITY_INT, state => state.Enable().SetInt(harvestQuantity), isEcho: false);
                    item.ModifyTag(HydroponicHelper.HARVEST_ITEM_ID, state => state.Enable().SetString(harvestId), isEcho: false);

                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(false), isEcho: false);
                    MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
                }

            }
        };
        MachineryHelper.InitProgressTypeMachinery(item, drawnPower, progressSpeed);
        // Completion handler, identical to the hydroponic one: at progress >= maximum it ends the
        // cycle, applies module yield bonuses to the quantity of 1, and offers each unit to
        // outputInventory.
        item.onTurnEndSlotItemFunc += (GameItem item, GameInventory parentInventory, SlotMarker slot) => {
            if(MachineryHelper.IsProcessingActive(item))
            {
                int progress = item.GetTagReadonly(MachineryHelper.PROCESSING_CURRENT_PROGRESS_INT).GetInt();
                int required = item.GetTagReadonly(MachineryHelper.PROCESSING_MAX_PROGRESS_INT).GetInt();
                if(progress >= required)
                {
                    item.ModifyTag(MachineryHelper.IS_ACTIVE_PROCESSING_BOOL, state => state.SetBool(false), isEcho: false);
                    int harvestQuantity = item.GetTagReadonly(HydroponicHelper.HARVEST_QUANTITY_INT).GetInt();
                    string harvestId = item.GetTagReadonly(HydroponicHelper.HARVEST_ITEM_ID).GetString();
                    harvestQuantity = HydroponicHelper.ApplyBonusModuleYield(harvestQuantity, item, invModule);
                    for(int i=0; i<harvestQuantity; i++)
                    {
                        GraphUtils.TryAcceptAllOrDestroy(outputInventory, DirectoryMaster.Item(harvestId), "harvest output full");
                    }
                    // Low power after a finished print; the next cycle can begin at the earliest
                    // on the following turn because the start handler has already run.
                    item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
                }
            }
            MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
        };
        // Starts in low-power mode, with power usage computed once before the first turn.
        item.ModifyTag(MachineryHelper.LOW_POWER_MODE_BOOL, state => state.SetBool(true), isEcho: false);
        MachineryHelper.UpdatePowerUsageProcessTypeMachine(item);
    }

    //๋===================================================================
    //๋         Utility
    //๋===================================================================

    public static GameSlotInventory CreatePropulsionSlot()
    {
        // All Create*Slot methods use the same sprite and constructor flags; only priority,
        // tooltip name and accepted tag differ.
        GameSlotInventory propSlot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        propSlot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        // Priority 3 is shared by most category slots; the hull slot uses 4 and the wildcard slot
        // 2.
        propSlot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        propSlot.SetTooltipName("[Propulsion System Slot]");

        // Only items carrying SYSTEM_TAG_PROPULSION are accepted.
        ContainerHelper.AllowOnlyTaggedItem(propSlot, SYSTEM_TAG_PROPULSION, false, false);

        // Plain assignment clears the add event before InitSystemSlotOnSlotEvent appends with +=.
        // Swapping these two steps would erase the IN_SLOT_BOOL handler.
        propSlot.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
        };
        InitSystemSlotOnSlotEvent(propSlot);
        return propSlot;
    }

    /// <summary>
    /// Same layout as the propulsion slot, accepting only SYSTEM_TAG_NAVIGATION items.
    /// </summary>
    public static GameSlotInventory CreateNavigationSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Navigation System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_NAVIGATION, false, false);

        // As with the propulsion slot, this empty handler must be assigned before the += in
        // InitSystemSlotOnSlotEvent.
        slot.onSlotAddItemEndFunc = (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {

        };
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Power slot, accepting only SYSTEM_TAG_POWER items; no add handler is assigned first, so
    /// InitSystemSlotOnSlotEvent appends to whatever the new slot has.
    /// </summary>
    public static GameSlotInventory CreatePowerSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Power System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_POWER, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Industrial slot; it fits the armor conditioner, hydroponic and bio printer, which all enable
    /// SYSTEM_TAG_INDUSTRIAL.
    /// </summary>
    public static GameSlotInventory CreateIndustrialSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Industrial System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_INDUSTRIAL, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Service slot; it fits the water recycler and the medical system.
    /// </summary>
    public static GameSlotInventory CreateServiceSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Service System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_SERVICE, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }
    /// <summary>
    /// Utility slot, accepting SYSTEM_TAG_UTILITY items.
    /// </summary>
    public static GameSlotInventory CreateUtilitySlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Utility System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_UTILITY, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Hull slot, with priority 4, the highest of the slots built here.
    /// </summary>
    public static GameSlotInventory CreateHullSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 4;
        slot.SetTooltipName("[Hull System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_HULL, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// External slot; it fits hull repair, mining drill and salvage gantry, which all enable
    /// SYSTEM_TAG_EXTERNAL.
    /// </summary>
    public static GameSlotInventory CreateExternalSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[External System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_EXTERNAL, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Armament slot, filtered on SYSTEM_TAG_WEAPON.
    /// </summary>
    public static GameSlotInventory CreateArmamentSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
        slot.SetTooltipName("[Armament System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG_WEAPON, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Filters on SYSTEM_TAG, which every Init method in this class enables, so any of those
    /// systems fits. Its priority 2 is the lowest of the slots here.
    /// </summary>
    public static GameSlotInventory CreateWildcardSlot()
    {
        GameSlotInventory slot = new GameSlotInventory("Items/items_construction", "steel_sheet_rough", false, false);
        slot.SetBackgroundFadeSprite("Items/items_construction", "steel_sheet_rough", 0.5f, 0.5f);

        slot.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
        slot.SetTooltipName("[Wildcard System Slot]");

        ContainerHelper.AllowOnlyTaggedItem(slot, SYSTEM_TAG, false, false);
        InitSystemSlotOnSlotEvent(slot);
        return slot;
    }

    /// <summary>
    /// Handlers are appended with +=, so they stack on existing ones. Enable() makes IN_SLOT_BOOL
    /// present before its value is set, and items without SYSTEM_TAG are ignored; calling this
    /// twice on one slot subscribes twice, each writing the same value.
    /// </summary>
    public static void InitSystemSlotOnSlotEvent(GameSlotInventory utilInv)
    {
        utilInv.onSlotAddItemEndFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(SYSTEM_TAG))
            {
                addedItem.ModifyTag(IN_SLOT_BOOL, state => state.Enable().SetBool(true), isEcho: false);
            }
        };
        utilInv.onSlotRemoveItemEndFunc += (GameItem addedItem, GameInventory parentInventory, SlotMarker slot) => {
            if (addedItem.IsTag(SYSTEM_TAG))
            {
                addedItem.ModifyTag(IN_SLOT_BOOL, state => state.Enable().SetBool(false), isEcho: false);
            }
        };
    }

    //๋===================================================================
    //๋         Others
    //๋===================================================================
    public static bool IsSloted(GameItem system)
    {
        // Reads IN_SLOT_BOOL, which the InitSystemSlotOnSlotEvent handlers set on slot add and
        // clear on slot remove.
        return system.GetTagReadonly(IN_SLOT_BOOL).GetBool();
    }

    /// <summary>
    /// Non-system items get no lines. Each check is a separate if, so an item with several tags
    /// gets one line per tag, in the order below, after the unslotted warning.
    /// </summary>
    public static void CreateShipSystemTooltip(RichTextBuilder builder, GameItem item)
    {
        if(item.IsTag(SYSTEM_TAG))
        {
            if(!IsSloted(item))
            {
                builder.AddLine("*UNSLOTED, Disabled*", true, RenderHandler.ColorPalette.LightRed);
            }
            if(item.IsTag(SYSTEM_TAG_NAVIGATION))
            {
                builder.AddLine("Once the Navigation System is fully charged, you may start a scan to find nearby Points of Interest.", true, RenderHandler.ColorPalette.None);
            }
            if(item.IsTag(SYSTEM_TAG_PROPULSION))
            {
                builder.AddLine("The Propulsion System move the ship between Points of Interest by consumming Exotic Fuel", true, RenderHandler.ColorPalette.None);
            }
            if(item.IsTag(WATER_RECYCLER_SYSTEM_TAG))
            {
                // The water recycler value is shown with a percent sign because it is applied as a
                // percentage each turn.
                int currentEfficiency = item.GetTagReadonly(WATER_RECYCLER_CURRENT_EFFICIENCY_INT).GetInt();
                builder.AddLine("Water Recyle Rate: " + currentEfficiency + "%", true, RenderHandler.ColorPalette.LightCyan);
            }
            if(item.IsTag(AUTONOMOUS_MEDICAL_SYSTEM_TAG))
            {
                // The medical heal rate is read from the same key that InitAutonomousMedicalSystem
                // wrote it to.
                int currentEfficiency = item.GetTagReadonly(WATER_RECYCLER_CURRENT_EFFICIENCY_INT).GetInt();
                builder.AddLine("Healing Rate: " + currentEfficiency, true, RenderHandler.ColorPalette.LightCyan);
            }
            if(item.IsTag(ARMOR_CONDITIONER_SYSTEM_TAG))
            {
                int currentEfficiency = item.GetTagReadonly(ARMOR_CONDITIONER_REPAIR_RATE_INT).GetInt();
                builder.AddLine("Repair Rate: " + currentEfficiency, true, RenderHandler.ColorPalette.LightCyan);
            }
            // Hull items build their own lines through HullHelper.
            if(item.IsTag(SYSTEM_TAG_HULL))
            {
                HullHelper.CreateHullSystemTooltip(builder, item);
            }
            if(item.IsTag(HULL_REPAIR_SYSTEM_TAG))
            {
                int currentEfficiency = item.GetTagReadonly(HULL_REPAIR_RATE_INT).GetInt();
                builder.AddLine("Repair Rate: " + currentEfficiency, true, RenderHandler.ColorPalette.LightCyan);
            }

            // Mining and salvage show their current power tag, which starts at 100 and may be
            // changed by module effects.
            if(item.IsTag(MINING_DRILL_SYSTEM))
            {
                int currentMining = item.GetTagReadonly(CURRENT_MINING_POWER_INT).GetInt();
                builder.AddLine("Mining Power: " + currentMining, true, RenderHandler.ColorPalette.LightCyan);
            }
            if(item.IsTag(SALVAGE_GANTRY_SYSTEM))
            {
                int currentSalvage = item.GetTagReadonly(CURRENT_SALVAGE_POWER_INT).GetInt();
                builder.AddLine("Salvage Power: " + currentSalvage, true, RenderHandler.ColorPalette.LightCyan);
            }
        }
    }
    //๋===================================================================
    //๋         Ship Preset
    //๋===================================================================
    public static void EquipCargoShip(GameItem shipNode)
    {
        // Each container is filled before it is placed into the ship node, so fuel, credits and
        // supplies go in with their system. The fuel count passed is
        // WATER_RECYCLER_BASE_EFFICIENCY, 50 units.
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("large_storage_bay"));
        GameItem propSys = DirectoryMaster.Item("propulsion_system");
        GraphUtils.TryAcceptAll(propSys, DirectoryMaster.Item("exotic_fuel").SetUnitCount(WATER_RECYCLER_BASE_EFFICIENCY));
        GraphUtils.TryAcceptAll(shipNode, propSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("storage_bay"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("nav_system"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("civilian_hull"));
        GameItem powerSys = DirectoryMaster.Item("battery_hub");
        // Four separate energy credits are added one call at a time; the military and utility
        // presets add two, and the refugee preset one.
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(shipNode, powerSys);
        // The water recycler is given a water tank before it goes into the ship.
        GameItem industrialSys = DirectoryMaster.Item("water_recycler_system");
        GraphUtils.TryAcceptAll(industrialSys, DirectoryMaster.Item("water_tank"));
        GraphUtils.TryAcceptAll(shipNode, industrialSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("hydroponic_system"));
        // aiUtility is a first-aid box loaded with two bandages and a full pill bottle before it
        // is added to the ship.
        GameItem aiUtility = DirectoryMaster.Item("firstaid_box");
        GraphUtils.TryAcceptAll(aiUtility, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(aiUtility, DirectoryMaster.Item("hemostatic_bandage_item"));
        GraphUtils.TryAcceptAll(aiUtility, DropDirectory.FullBicarsolePillBottle());
        GraphUtils.TryAcceptAll(shipNode, aiUtility);
    }
    /// <summary>
    /// Military preset: 50 fuel units, armored hull, two energy credits, plus the medical system
    /// and armor conditioner.
    /// </summary>
    public static void EquipMilitaryTransportShip(GameItem shipNode)
    {
        GameItem propSys = DirectoryMaster.Item("propulsion_system");
        GraphUtils.TryAcceptAll(propSys, DirectoryMaster.Item("exotic_fuel").SetUnitCount(WATER_RECYCLER_BASE_EFFICIENCY));
        GraphUtils.TryAcceptAll(shipNode, propSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("storage_bay"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("nav_system"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("armored_hull"));
        GameItem powerSys = DirectoryMaster.Item("battery_hub");
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(shipNode, powerSys);
        GameItem defSys = DirectoryMaster.Item("autonomous_medical_system");
        GraphUtils.TryAcceptAll(shipNode, defSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("armor_conditioner_system"));
    }

    /// <summary>
    /// Utility preset: salvage and mining systems are added first, then propulsion with 50 fuel
    /// units, a heavy-duty hull and two energy credits.
    /// </summary>
    public static void EquipUtilityShip(GameItem shipNode)
    {
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("salvage_system"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("mining_system"));
        GameItem propSys = DirectoryMaster.Item("propulsion_system");
        GraphUtils.TryAcceptAll(propSys, DirectoryMaster.Item("exotic_fuel").SetUnitCount(WATER_RECYCLER_BASE_EFFICIENCY));
        GraphUtils.TryAcceptAll(shipNode, propSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("storage_bay"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("nav_system"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("heavy_duty_hull"));
        GameItem powerSys = DirectoryMaster.Item("battery_hub");
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(shipNode, powerSys);
    }

    /// <summary>
    /// Refugee preset: only 25 fuel units, a passenger cabin, a makeshift hull and one energy
    /// credit.
    /// </summary>
    public static void EquipRefugeeShip(GameItem shipNode)
    {
        GameItem propSys = DirectoryMaster.Item("propulsion_system");
        GraphUtils.TryAcceptAll(propSys, DirectoryMaster.Item("exotic_fuel").SetUnitCount(25));
        GraphUtils.TryAcceptAll(shipNode, propSys);
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("passenger_cabin"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("storage_bay"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("nav_system"));
        GraphUtils.TryAcceptAll(shipNode, DirectoryMaster.Item("makeshift_hull"));
        GameItem powerSys = DirectoryMaster.Item("battery_hub");
        GraphUtils.TryAcceptAll(powerSys, DirectoryMaster.Item("energy_credit"));
        GraphUtils.TryAcceptAll(shipNode, powerSys);
    }

}
