/*
 * Machinery state lives entirely in tags on a GameItem. The Init methods write the starting tags
 * and hook turn-end callbacks, the callbacks and Update methods change those tags each turn, and
 * the tooltip builders read them back. Power arrives in two flags: IS_MACHINERY_POWERED is the
 * player's on/off switch, and IS_MACHINERY_RECEIVED_POWER says power was delivered this turn.
 * Within this class the received flag is only ever set to false, by InitMachinery and
 * ConsumePoweredTag. A machine therefore only advances on a turn where that flag was raised true
 * before its turn-end callback runs.
 */
using System;
using System.Collections.Generic;

public static class MachineryHelper
{
    /// <summary>
    /// Keys into the item's tag store. Lookups use the string values, not the constant names, so
    /// IS_MACHINERY_RECEIVED_POWER is stored under "machinery_received_power".
    /// </summary>
    public const string MACHINERY_TAG = "machinery";
    public const string MACHINERY_DRAWN_POWER = "machinery_drawn_power";
    public const string MACHINERY_DRAWN_POWER_BASE = "MACHINERY_DRAWN_POWER_BASE";    
    public const string IS_MACHINERY_POWERED = "is_machinery_powered";
    public const string IS_MACHINERY_RECEIVED_POWER = "machinery_received_power";
    /// <summary>
    /// Only read here, by the draw-type tooltip, to choose between the charging and
    /// insufficient-power messages; nothing in this class writes it.
    /// </summary>
    public const string WILL_MACHINERY_RECEIVED_POWER = "WILL_MACHINERY_RECEIVED_POWER";

    
    /// <summary>
    /// Draw-type machines fill an accumulator from DRAW_CURRENT_INT up to DRAW_TARGET_INT. The
    /// backup key keeps the configured draw so it can be restored after the drawn power has been
    /// zeroed on reaching the target.
    /// </summary>
    public const string IS_DRAW_TYPE_MACHINE = "IS_DRAW_TYPE_MACHINE";
    public const string DRAW_CURRENT_INT = "DRAW_CURRENT_INT";
    public const string DRAW_TARGET_INT = "DRAW_TARGET_INT";
    public const string DRAW_CONSUMPTION_BACKUP_INT = "DRAW_CONSUMPTION_BACKUP_INT";    
    




    /// <summary>
    /// Processing-type machines advance current progress by the speed each powered turn, up to the
    /// max. The base speed copy keeps the value passed at init.
    /// </summary>
    public const string IS_PROCESSING_TYPE_MACHINE = "IS_PROCESSING_TYPE_MACHINE";
    public const string IS_ACTIVE_PROCESSING_BOOL = "IS_ACTIVE_PROCESSING_BOOL";
    public const string PROCESSING_CURRENT_PROGRESS_INT = "PROCESSING_CURRENT_PROGRESS_INT";
    public const string PROCESSING_MAX_PROGRESS_INT = "PROCESSING_MAX_PROGRESS_INT";
    public const string PROCESSING_PROGRESS_SPEED_INT = "PROCESSING_PROGRESS_SPEED_INT";
    public const string PROCESSING_PROGRESS_SPEED_BASE_INT = "PROCESSING_PROGRESS_SPEED_BASE_INT";

    /// <summary>
    /// The battery tag is only enabled here, never read. LOW_POWER_MODE_BOOL makes
    /// CheckLowPowerMode set the drawn power to 0.
    /// </summary>
    public const string IS_BATTERY_POWERED_TAG = "IS_BATTERY_POWERED_TAG";
    public const string LOW_POWER_MODE_BOOL = "LOW_POWER_MODE_BOOL";

    /// <summary>
    /// Reports the switch state only, not whether power actually arrived; CanMachineOutput checks
    /// both. Items without the machinery tag give false.
    /// </summary>
    public static bool IsMachineryToggleOn(GameItem item)
    {
        if (item.IsTag(MACHINERY_TAG))
        {
            if (item.GetTagReadonly(IS_MACHINERY_POWERED).GetBool())
                return true;
        }
        return false;
    }


    


    /// <summary>
    /// The received-power flag is cleared on both paths, so each turn needs fresh delivery.
    /// Example: current 8, max 10, speed 3 gives 11, clamped to 10. With max still 0, as
    /// InitProgressTypeMachinery leaves it, current 0 is not below 0 and nothing is written.
    /// </summary>
    public static void UpdateProcessingTypeMachine(GameItem item)
    {
        if (item.IsTag(IS_PROCESSING_TYPE_MACHINE))
        {
            if (!CanMachineOutput(item)) { ConsumePoweredTag(item); return; }
            ConsumePoweredTag(item);

            int currentProgress = item.GetTagReadonly(PROCESSING_CURRENT_PROGRESS_INT).GetInt();
            int maxProgress = item.GetTagReadonly(PROCESSING_MAX_PROGRESS_INT).GetInt();
            int progressSpeed = item.GetTagReadonly(PROCESSING_PROGRESS_SPEED_INT).GetInt();

            int newProgress = currentProgress + progressSpeed;
            if (newProgress > maxProgress) { newProgress = maxProgress; }
            // The write is skipped once progress already equals the max, so a full machine keeps
            // its value unchanged.
            if (currentProgress < maxProgress) { item.ModifyTag(PROCESSING_CURRENT_PROGRESS_INT, (TagState state) => state.SetInt(newProgress)); }
        }
    }

    /// <summary>
    /// Reads the active flag only for processing-type items; any other item gives false.
    /// </summary>
    public static bool IsProcessingActive(GameItem item)
    {
        if (item.IsTag(IS_PROCESSING_TYPE_MACHINE))
        {
            if (item.GetTagReadonly(IS_ACTIVE_PROCESSING_BOOL).GetBool())
            { return true; }
        }
        return false;

    }

    /// <summary>
    /// Collects every machinery-tagged GameItem under the ship's node. The loop runs backwards, so
    /// the result is in reverse of the order FindAllChildrenType returned.
    /// </summary>
    private static List<GameItem> GetAllMachineryInBase()
    {
        List<GameItem> allItems = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship);
        List<GameItem> powerMachinery = new List<GameItem>();
        for (int i = allItems.Count - 1; i >= 0; i--)
        {
            if (allItems[i].IsTag(MACHINERY_TAG))
            { 
                powerMachinery.Add(allItems[i]);
            }
        }

        return powerMachinery;
    }

    // mostly for radio power
    public static List<GameItem> GetAllPoweredOnMachinery(bool isFromShip = true)
    {
        List<GameItem> allItems;
        // true searches the ship's child graph; false takes the raid manager's items that are not
        // on the ship.
        if (isFromShip)
        {
            allItems = GraphUtils.FindAllChildrenType<GameItem>(GameMaster.current.shipManager.ship);
        } else {
            allItems = GameMaster.current.raidManager.GetAllGameItemExcludeOnShip();
        }

        List<GameItem> allMachines = new List<GameItem>();
        // Filters on the on/off switch only. A machine that is switched on but received no power
        // this turn is still included. Iterating backwards reverses the source order.
        for (int i = allItems.Count - 1; i >= 0; i--)
        {
            if (allItems[i].IsTag(MACHINERY_TAG))
            {
                if (allItems[i].GetTagReadonly(IS_MACHINERY_POWERED).GetBool())
                {
                    allMachines.Add(allItems[i]);
                }
            }
        }
        return allMachines;

    }

    /// <summary>
    /// Marks the item as a machine and sets drawn power and its base to the same value, so the
    /// tooltip shows no modifier until something changes the drawn power. The switch starts on and
    /// received power starts off. The toggle handler is installed in every case. isTogglable only
    /// adds the may/can predicates, which always allow toggling.
    /// </summary>
    public static void InitMachinery(this GameItem item, int drawnPower = 0, bool isTogglable = false)
    {

        item.SetGameItemType("MACHINE");
        item.EnableTag(MACHINERY_TAG);
        item.SetType(MACHINERY_TAG);
        item.ModifyTag(MACHINERY_DRAWN_POWER, (TagState state) => state.Enable().SetInt(drawnPower));
        item.ModifyTag(MACHINERY_DRAWN_POWER_BASE, (TagState state) => state.Enable().SetInt(drawnPower));
        item.ModifyTag(IS_MACHINERY_POWERED, (TagState state) => state.Enable().SetBool(true));
        item.ModifyTag(IS_MACHINERY_RECEIVED_POWER, (TagState state) => state.Enable().SetBool(false));
        item.EnableTag("IMPORTANT_TAG");

        AudioHelper.InitMetalMachine(item);
        if (isTogglable)
        {
            item.mayToggleSlotItemFunc = (_, _, _) => true;
            item.canToggleSlotItemFunc = (_, _, _) => true;
        }

        // Each toggle inverts the switch. For example, a powered machine becomes unpowered, which
        // stops CanMachineOutput and pauses charging in the tooltip.
        item.onToggleSlotItemFunc = (GameItem d, GameInventory inventory, SlotMarker _) =>
        {

            // Holds the new, inverted state, not the state before the toggle.
            bool currentState = !d.GetTagReadonly(MachineryHelper.IS_MACHINERY_POWERED).GetBool();
            d.ModifyTag(MachineryHelper.IS_MACHINERY_POWERED, (TagState state) => state.Enable().SetBool(currentState));
            return;

        };


    }






    /// <summary>
    /// InitMachinery is called first so the base machinery tags exist before the processing ones
    /// are added. Max progress starts at 0, so no progress is made until a max is set. The callback
    /// is attached with +=, so it runs alongside any existing turn-end handlers.
    /// </summary>
    public static void InitProgressTypeMachinery(GameItem item, int drawnPower = 0, int progressSpeed = 1, bool isBatteryPowered = false)
    {
        MachineryHelper.InitMachinery(item, drawnPower, false);

        if (isBatteryPowered)
        {
            item.EnableTag(IS_BATTERY_POWERED_TAG);
        }


        item.EnableTag(IS_PROCESSING_TYPE_MACHINE);
        item.ModifyTag(IS_ACTIVE_PROCESSING_BOOL, (TagState state) => state.Enable().SetBool(false));
        item.ModifyTag(PROCESSING_CURRENT_PROGRESS_INT, (TagState state) => state.Enable().SetInt(0));
        item.ModifyTag(PROCESSING_MAX_PROGRESS_INT, (TagState state) => state.Enable().SetInt(0));
        item.ModifyTag(PROCESSING_PROGRESS_SPEED_INT, (TagState state) => state.Enable().SetInt(progressSpeed));

        
        item.ModifyTag(PROCESSING_PROGRESS_SPEED_BASE_INT, (TagState state) => state.Enable().SetInt(progressSpeed));

        item.EnableTag(IS_PROCESSING_TYPE_MACHINE);
        // Low power mode starts on, so CheckLowPowerMode will set the drawn power to 0 until the
        // mode is turned off.
        item.ModifyTag(LOW_POWER_MODE_BOOL, (TagState state) => state.Enable().SetBool(true));
        item.onTurnEndSlotItemFunc += (GameItem a, GameInventory parentInventory, SlotMarker slot) => UpdateProcessingTypeMachine(a);
    }



    /// <summary>
    /// Returns the current draw, which can be 0 after the accumulator fills or in low power mode,
    /// rather than the base value.
    /// </summary>
    public static int GetMachinePowerUsage(GameItem gameItem)
    {
        return gameItem.GetTagReadonly(MACHINERY_DRAWN_POWER).GetInt();
    }



    // a system that consume x amount of power each day while idle to obtain measure of power
    // to activate, must have active power source
    public static void InitDrawTypeMachinery(GameItem item, int drawnPower = 0, int targetPower = 100, bool slotedCheck = false)
    {
        // Runs the shared machinery setup, then layers the accumulator tags and a turn-end
        // charging step on top.
        MachineryHelper.InitMachinery(item, drawnPower, false);
        item.EnableTag(IS_DRAW_TYPE_MACHINE);
        item.ModifyTag(DRAW_CURRENT_INT, (TagState state) => state.Enable().SetInt(0));
        item.ModifyTag(DRAW_TARGET_INT, (TagState state) => state.Enable().SetInt(targetPower));
        // Stores the requested draw so the turn-end step can restore MACHINERY_DRAWN_POWER after
        // it has been zeroed on reaching the target.
        item.ModifyTag(DRAW_CONSUMPTION_BACKUP_INT, (TagState state) => state.Enable().SetInt(drawnPower));
        item.onTurnEndSlotItemFunc += (GameItem a, GameInventory parentInventory, SlotMarker slot) =>
        {

            // When slotedCheck is set, an unslotted machine returns before ConsumePoweredTag runs,
            // so its received-power flag is left as it was.
            if (slotedCheck)
            {
                if (!ShipHelper.IsSloted(a)) {
                    return;
                }
            }


            // Same gate as the processing machine: without delivered power the flag is cleared and
            // the turn is skipped; with power the flag is still cleared before charging.
            if (!CanMachineOutput(a))
            {
                ConsumePoweredTag(a);
                return;
            }
            ConsumePoweredTag(a);

            int current = a.GetTagReadonly(DRAW_CURRENT_INT).GetInt();
            int target = a.GetTagReadonly(DRAW_TARGET_INT).GetInt();
            int powerUsage = a.GetTagReadonly(MACHINERY_DRAWN_POWER).GetInt();
            int backup_power_consumption = a.GetTagReadonly(DRAW_CONSUMPTION_BACKUP_INT).GetInt();


            // if full stop
            if (current >= target)
            {
                // A full accumulator stops drawing by setting the draw to 0. It stays full until
                // ResetProgress empties it.
                a.ModifyTag(MACHINERY_DRAWN_POWER, (TagState state) => state.SetInt(0));
                return;
            }
            // Restores the draw after a reset. The increment below uses powerUsage read before
            // this restore, so a turn that restores the draw from 0 adds nothing to the
            // accumulator.
            a.ModifyTag(MACHINERY_DRAWN_POWER, (TagState state) => state.SetInt(backup_power_consumption));
            // Example: current 90, target 100, usage 15 gives 105. That is clamped to 100 and the
            // draw is zeroed in the same turn.
            int newCurrent = current + powerUsage;
            if (newCurrent >= target)
            { 
                newCurrent = target;
                a.ModifyTag(MACHINERY_DRAWN_POWER, (TagState state) => state.SetInt(0));
            }
            a.ModifyTag(DRAW_CURRENT_INT, (TagState state) => state.SetInt(newCurrent));
        };
    }


    /// <summary>
    /// Non-draw items are never charged. Uses &gt;=, so a current above the target also counts as
    /// charged.
    /// </summary>
    public static bool IsDrawSystemCharged(GameItem item)
    {

        if (!item.IsTag(IS_DRAW_TYPE_MACHINE))
        {
            return false;
        }
        int current = item.GetTagReadonly(DRAW_CURRENT_INT).GetInt();
        int target = item.GetTagReadonly(DRAW_TARGET_INT).GetInt();

        if (current >= target)
        {
            return true;
        }
        return false;
    }




    /// <summary>
    /// Requires all three: the machinery tag, the switch on, and power received this turn.
    /// </summary>
    public static bool CanMachineOutput(this GameItem item)
    {
        if (item.IsTag(MACHINERY_TAG) && item.GetTagReadonly(IS_MACHINERY_POWERED).GetBool() && item.GetTagReadonly(IS_MACHINERY_RECEIVED_POWER).GetBool())
        { return true; }
        return false;
    }

    /// <summary>
    /// Clears this turn's delivery so the next turn must receive power again.
    /// </summary>
    public static void ConsumePoweredTag(this GameItem item)
    {
        item.ModifyTag(IS_MACHINERY_RECEIVED_POWER, (TagState state) => state.Enable().SetBool(false));
    }


    /// <summary>
    /// Empties the accumulator only and leaves the draw untouched. The next powered turn-end finds
    /// current below target and restores the draw from the backup.
    /// </summary>
    public static void ResetProgress(GameItem item)
    {
        if (!item.IsTag(IS_DRAW_TYPE_MACHINE))
        {
            return;
        }
        item.ModifyTag(DRAW_CURRENT_INT, (TagState state) => state.SetInt(0));
    }


    /// <summary>
    /// Adds a red warning only when the battery slot exists and is empty, or holds a power source
    /// that cannot supply the draw. A current converter counts as powering only if it is on, not
    /// blacked out, and the service is active. Other sources are checked with CanDrawPowerSource
    /// against the draw.
    /// </summary>
    private static void CreatePowerInsufficientTooltip(RichTextBuilder builder, GameItem machine, int draw)
    {
        GameSlotInventory slot = MachineHelper.GetBatterySlot(machine);
        if (slot == null)
        {
            return;
        }
        GameItem child = slot.childItem;
        if (child != null && !child.IsTag("power_source_item"))
        {
            return;
        }
        bool isPowered = child != null &&
            (CurrentConverterHelper.IsCurrentConverter(child) ?
            (CurrentConverterHelper.IsOn(child) && !CurrentConverterHelper.IsBlackedOut() && CurrentConverterHelper.IsServiceActive()) :
            PowerHelper.CanDrawPowerSource(child, draw));

        if (isPowered)
        {
            return;
        }
        builder.AddLine(
            LocHelper.GetLocalizedMechanicOrDefault("mech_machinery_power_insufficient", "INSUFFICIENT ENERGY"),
            ignoreEmpty: true, 
            color: RenderHandler.ColorPalette.LightRed);
    }


    /// <summary>
    /// Builds the machinery section for any machinery item that is not broken. Draw above base is
    /// shown red, below base green, and each of those adds a base line. Example: power 12 and base
    /// 10 shows 12 in red followed by the base of 10. A draw of 0 skips the energy lines and the
    /// insufficient-energy check.
    /// </summary>
    public static void CreateMachineryTooltip(RichTextBuilder builder, GameItem item)
    {


        if (item.IsTag(MACHINERY_TAG) || item.IsTag(MACHINERY_DRAWN_POWER))
        {
            if (!item.IsTag("BROKEN_MACHINE_TAG"))
            {
                builder.AddLine(" ", ignoreEmpty: true, color: RenderHandler.ColorPalette.None);
                int power = item.GetTagReadonly(MACHINERY_DRAWN_POWER).GetInt();
                int basePowerUsage = item.GetTagReadonly(MACHINERY_DRAWN_POWER_BASE).GetInt();
                if (power > 0)
                {
                    builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_required_energy"), RenderHandler.ColorPalette.LightCyan);
                    if (power > basePowerUsage)
                    {
                        builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", power), RenderHandler.ColorPalette.LightRed);
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day_base", basePowerUsage), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else if (power < basePowerUsage)
                    {
                        builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", power), RenderHandler.ColorPalette.LightGreen);
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day_base", basePowerUsage), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else
                    {
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", power), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    CreatePowerInsufficientTooltip(builder, item, power);
                }

                // Reads speeds from its own string keys rather than the PROCESSING_* constants.
                // Faster than base is green and slower is red.
                if (item.IsTag("PROGRESS_TYPE_MACHINE_TAG"))
                {
                    int baseSpeed = item.GetTagReadonly("BASE_PROCESSING_SPEED_TAG").GetInt();
                    int speed = item.GetTagReadonly("CURRENT_PROCESSING_SPEED_TAG").GetInt();
                    builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_progress_speed"), RenderHandler.ColorPalette.LightCyan);
                    if (baseSpeed < speed)
                    {
                        builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", speed), RenderHandler.ColorPalette.LightGreen);
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day_base", baseSpeed), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else if (baseSpeed > speed)
                    {
                        builder.Add(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", speed), RenderHandler.ColorPalette.LightRed);
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day_base", baseSpeed), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else
                    {
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_per_day", speed), ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
                    }
                }
                if (item.IsTag(IS_DRAW_TYPE_MACHINE))
                {

                    int currentPower = item.GetTagReadonly(DRAW_CURRENT_INT).GetInt();
                    int targetPower = item.GetTagReadonly(DRAW_TARGET_INT).GetInt();

                    bool isMachineryPowered = item.GetTagReadonly(IS_MACHINERY_POWERED).GetBool();
                    // Only used in the branch where the switch is on and the accumulator is not
                    // yet full.
                    bool isMachineryReceiveEnoughPower = item.GetTagReadonly(WILL_MACHINERY_RECEIVED_POWER).GetBool();


                    builder.AddLine(" ", ignoreEmpty: true, color: RenderHandler.ColorPalette.None);
                    builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_accumulator"),
                        ignoreEmpty: true, 
                        color: RenderHandler.ColorPalette.LightCyan);
                    // Example: 45 of 100 gives a bar at 0.45 and the text "(45/100)".
                    builder.AddProgressBar(currentPower / (float)targetPower, color: RenderHandler.ColorPalette.LightCyan, backgroundColor: RenderHandler.ColorPalette.VeryDarkCyan);
                    builder.AddLine("(" + currentPower.ToString() + "/" + (float)targetPower + ")", 
                        ignoreEmpty: true, 
                        color: RenderHandler.ColorPalette.LightCyan);
                    // Order matters: a switched-off machine shows paused even when full. "Ready"
                    // needs an exact match with the target, and only then is delivery checked.
                    if (!isMachineryPowered)
                    {
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_charging_paused"), 
                            ignoreEmpty: true, 
                            color: RenderHandler.ColorPalette.LightOrange);
                    }
                    else if (currentPower == targetPower)
                    {
                        builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_ready"), 
                            ignoreEmpty: true, 
                            color: RenderHandler.ColorPalette.LightCyan);
                    }
                    else
                    {
                        if (!isMachineryReceiveEnoughPower)
                        {
                            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_insufficient_power"), 
                                ignoreEmpty: true, 
                                color: RenderHandler.ColorPalette.LightRed);
                        }
                        else
                        {
                            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_charging"), 
                                ignoreEmpty: true, 
                                color: RenderHandler.ColorPalette.LightRed);
                        }

                    }


                }

                // The progress bar appears only while the active-processing flag is set, not
                // merely because the machine is processing-type.
                if (item.IsTag(IS_PROCESSING_TYPE_MACHINE) && item.GetTagReadonly(IS_ACTIVE_PROCESSING_BOOL).GetBool())
                {

                    int currentPower = item.GetTagReadonly(PROCESSING_CURRENT_PROGRESS_INT).GetInt();
                    int targetPower = item.GetTagReadonly(PROCESSING_MAX_PROGRESS_INT).GetInt();

                    builder.AddLine(" ", ignoreEmpty: true, color: RenderHandler.ColorPalette.None);
                    builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_progress"), 
                        ignoreEmpty: true, 
                        color: RenderHandler.ColorPalette.LightCyan);
                    builder.AddProgressBar(currentPower / (float)targetPower, color: RenderHandler.ColorPalette.LightCyan, backgroundColor: RenderHandler.ColorPalette.VeryDarkCyan);
                    builder.AddLine("(" + currentPower.ToString() + "/" + (float)targetPower + ")", 
                        ignoreEmpty: true, 
                        color: RenderHandler.ColorPalette.LightCyan);


                }

                // Shown for any machine with the flag set, regardless of type.
                if (item.GetTagReadonly(LOW_POWER_MODE_BOOL).GetBool()) {
                    builder.AddLine(LocHelper.GetLocalizedMechanic("mech_machinery_low_power"), 
                        ignoreEmpty: true, 
                        color: RenderHandler.ColorPalette.LightGreen);
                }

                AddTooltipModuleBonus(builder, item);




            }
        }


    }



    /// <summary>
    /// Labels default to localized text when null. The whole section appears only when the
    /// module-bonus flag is set. Negatives are printed as "-" plus the absolute value in orange;
    /// for example -5 becomes "-5%". Ratios are shown inverted, so a ratio of 4 displays 0.25. The
    /// header line is always added, but each stat line is omitted when its bonus is 0.
    /// </summary>
    public static void AddTooltipModuleBonus(RichTextBuilder builder, GameItem item, string performanceStr = null, string efficiencyStr = null, string qualityStr = null)
    {
        if (performanceStr == null)
        {
            performanceStr = LocHelper.GetLocalizedMechanic("mech_module_stat_performance");
        }
        if (efficiencyStr == null)
        {
            efficiencyStr = LocHelper.GetLocalizedMechanic("mech_module_stat_efficiency");
        }
        if (qualityStr == null)
        {
            qualityStr = LocHelper.GetLocalizedMechanic("mech_module_stat_quality");
        }
        if (item.GetTagReadonly("IS_RECEIVING_BONUS_FROM_MODULE_BOOL").GetBool())
        {
            int percentageBonus = item.GetTagReadonly("TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT").GetInt();
            int powerBonus = item.GetTagReadonly("TOTAL_PERCENTAGE_POWER_BONUS_INT").GetInt();
            int qualityBonus = item.GetTagReadonly("TOTAL_PERCENTAGE_QUALITY_BONUS_INT").GetInt();

            int machineRatio = item.GetTagReadonly("MACHINE_PERFORMANCE_RATIO_INT").GetInt();
            int machineQualityRatio = item.GetTagReadonly("MACHINE_QUALITY_RATIO_INT").GetInt();

            string moduleBonusStr = "";
            string modulePowerStr = "";
            string moduleQualityBonusStr = "";
            RenderHandler.ColorPalette moduleBonusPalette = RenderHandler.ColorPalette.LightCyan;
            RenderHandler.ColorPalette modulePowerPalette = RenderHandler.ColorPalette.LightCyan;
            RenderHandler.ColorPalette moduleQualityPalette = RenderHandler.ColorPalette.LightCyan;

            if (percentageBonus >= 0)
            {
                moduleBonusStr = "+" + percentageBonus.ToString();
            }
            else
            {
                moduleBonusPalette = RenderHandler.ColorPalette.LightOrange;
                moduleBonusStr = "-" + (-1 * percentageBonus).ToString();
            }
            if (powerBonus >= 0)
            {
                modulePowerStr = "+" + powerBonus.ToString();
            }
            else
            {
                modulePowerStr = "-" + (-1 * powerBonus).ToString();
                modulePowerPalette = RenderHandler.ColorPalette.LightOrange;
            }
            if (qualityBonus >= 0)
            {
                moduleQualityBonusStr = "+" + qualityBonus.ToString();
            }
            else
            {
                moduleQualityBonusStr = "-" + (-1 * qualityBonus).ToString();
                moduleQualityPalette = RenderHandler.ColorPalette.LightOrange;
            }

            string performanceRatio = "";
            if (item.IsTag("MACHINE_PERFORMANCE_RATIO_INT"))
            {
                performanceRatio = " (" + LocHelper.GetLocalizedMechanic("mech_ratio") + " " + (1 / (float)machineRatio).ToString() + ")";
            }
            string qualityRatio = "";
            if (item.IsTag("MACHINE_QUALITY_RATIO_INT"))
            {
                qualityRatio = " (" + LocHelper.GetLocalizedMechanic("mech_ratio") + " " + (1 / (float)machineQualityRatio).ToString() + ")";
            }

            builder.AddLine(" ", ignoreEmpty: true, color: RenderHandler.ColorPalette.LightCyan);
            builder.AddLine(LocHelper.GetLocalizedMechanic("mech_effect_from_module"), 
                ignoreEmpty: true, 
                color: RenderHandler.ColorPalette.Cyan);
            if (percentageBonus != 0)
                builder.AddLine(LocHelper.BulletLine(performanceStr + ": " + moduleBonusStr + "%" + performanceRatio), 
                    ignoreEmpty: true, 
                    color: moduleBonusPalette);
            if (powerBonus != 0)
                builder.AddLine(LocHelper.BulletLine(efficiencyStr + ": " + modulePowerStr + "%"), 
                    ignoreEmpty: true, 
                    color: modulePowerPalette);
            if (qualityBonus != 0)
                builder.AddLine(LocHelper.BulletLine(qualityStr + ": " + moduleQualityBonusStr + "%" + qualityRatio), 
                    ignoreEmpty: true, 
                    color: moduleQualityPalette);
        }
    }
    /// <summary>
    /// true as soon as the item has any one of the tags. An empty array gives false.
    /// </summary>
    public static bool IsStartingProcess(GameItem item, string[] tags)
    {

        foreach (string tag in tags)
        {
            if (item.IsTag(tag))
            {
                return true;
            }
        }
        return false;

    }



    /// <summary>
    /// Returns the stored flag as is.
    /// </summary>
    public static bool IsLowPowerMode(GameItem item)
    {
        if (item.GetTagReadonly(LOW_POWER_MODE_BOOL).GetBool())
        {
            return true;
        }
        return false;
    }




    /// <summary>
    /// Power usage of a process-type machine is decided entirely by the low-power check.
    /// </summary>
    public static void UpdatePowerUsageProcessTypeMachine(GameItem item)
    {
        CheckLowPowerMode(item);
    }


    /// <summary>
    /// Low power forces the draw to 0. Otherwise ModuleHelper.ApplyModifiedPower sets the draw, so
    /// leaving low power mode is where draw comes back.
    /// </summary>
    public static void CheckLowPowerMode(GameItem item)
    {
        
        if (IsLowPowerMode(item))
        {
            item.ModifyTag(MACHINERY_DRAWN_POWER, (TagState state) => state.SetInt(0));
        } else
        {
           ModuleHelper.ApplyModifiedPower(item);
        }
    }

    /// <summary>
    /// Applies only to items whose identifier is exactly "trash_pile". The message depends on
    /// whether the searched-today tag is present.
    /// </summary>
    public static void CreateTrashPileTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item.identifier.Equals("trash_pile"))
        {
            if (item.IsTag("PILE_SEARCHED_TODAY"))
            {
                builder.AddLine("I am too tired to search it again today", true, RenderHandler.ColorPalette.Red);
            } else
            {
                builder.AddLine("I have the energy to search it today.", true, RenderHandler.ColorPalette.Green);
            }
        }
    }

    /// <summary>
    /// Reads the same quality total that AddTooltipModuleBonus displays.
    /// </summary>
    public static int GetCurrentQualityBonus(GameItem gameItem)
    {
        return gameItem.GetTagReadonly("TOTAL_PERCENTAGE_QUALITY_BONUS_INT").GetInt();
    }

    /// <summary>
    /// Reads the same performance total that AddTooltipModuleBonus displays.
    /// </summary>
    public static int GetCurrentPerformanceBonus(GameItem gameItem)
    {
        return gameItem.GetTagReadonly("TOTAL_PERCENTAGE_PERFORMANCE_BONUS_INT").GetInt();
    }
}
