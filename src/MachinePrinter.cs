/// <summary>
/// Builds the 3D printer item and holds the per-cycle printing rules. Output count and quality are
/// decided by the chip in the chip slot, the ingots consumed at start and the modules in the bay.
/// </summary>
public class MachinePrinter
{
  public const string PRINTER_CHIP_TAG = "PRINTER_CHIP_TAG";
  public const string PRINTER_MATERIAL_TAG = "PRINTER_MATERIAL_TAG";
  public const string PRINTER_METAL_PRINTING_TAG = "Metal Printing Module";
  public const string PRINTER_CNC_TAG = "CNC Module";

  public const string PRINTER_TAG = "PRINTER_TAG";

  /// <summary>
  /// Item object (item) tag indicating printed output as gun frame.
  /// </summary>
  public const string PRINTER_FRAME_CHIP_TAG = "PRINTER_FRAME_CHIP_TAG";

  /// <summary>
  /// Item object (item) tag indicating printed output as gun_part.
  /// </summary>
  public const string PRINTER_GUN_PART_CHIP_TAG = "PRINTER_GUN_PART_CHIP_TAG";

  /// <summary>Identifies a purity specific count of gun parts per output</summary>
  public const string PRINTER_GUN_PART_COUNT_INT = "PRINTER_GUN_PART_COUNT_INT";

  /// <summary>Default count of gun parts printed per cycle (used when no purity specific count is set).</summary>
  public const int GUN_PART_COUNT_DEFAULT = 3;

  /// <summary>Purity keys mapped to gun-part counts per cycle. Higher purity yields more parts.</summary>
  private static readonly System.Collections.Generic.Dictionary<string, int> GUN_PART_COUNT_BY_PURITY = new System.Collections.Generic.Dictionary<string, int>
  {
    { "INGOT_PURITY_VERY_LOW", 2 },
    { "INGOT_PURITY_LOW", 3 },
    { "INGOT_PURITY_FAIR", 3 },
    { "INGOT_PURITY_HIGH", 4 },
    { "INGOT_PURITY_VERY_HIGH", 4 },
    { "INGOT_PURITY_PERFECT", 5 }
  };

  /// <summary>Item object (item) tag indicating printed output as melee weapon.</summary>
  public const string PRINTER_MELEE_CHIP_TAG = "PRINTER_MELEE_CHIP_TAG";

  /// <summary>
  /// Item tagged on a melee printer module. Each module inserted into the module bay while printing melee weapons adds
  /// +1 output to the printer; no other melee printing behaviour is changed.
  /// </summary>
  public const string PRINTER_MELEE_BATCH_MODULE_TAG = "PRINTER_MELEE_BATCH_MODULE_TAG";
  public const int MELEE_BATCH_OUTPUT_BONUS = 1;

  /// <summary>Ingot-quality bonus to the printed condition roll.</summary>
  public const string PRINTER_INGOT_QUALITY_BONUS_INT = "PRINTER_INGOT_QUALITY_BONUS_INT";

  /// <summary>Min/max of the printed-roll's random component.</summary>
  public const int MELEE_ROLL_MIN = 20;
  public const int MELEE_ROLL_MAX = 30;

  /// <summary>Thresholds on roll + ajustedQuality + ingot bonus: Poor / Fair / Good / Excellent.</summary>
  public const int MELEE_CONDITION_FAIR_SCORE = 25;
  public const int MELEE_CONDITION_GOOD_SCORE = 60;
  public const int MELEE_CONDITION_EXCELLENT_SCORE = 90;

  public const int OUTPUT_WIDTH = 9;
  public const int OUTPUT_HEIGHT = 5;

  /// <summary>
  /// Written onto the printer at creation and written again at the start of every cycle.
  /// </summary>
  public const int QUALITY_RATIO = 4;

  /// <summary>
  /// Machine 3D printer.
  /// </summary>
  public static GameItem Printer()
  {
    (PixelWindow window, 
      GameSlotInventory itemInventoryBattery, 
      GameGridInventory itemInventoryModule, 
      GameGridInventory itemInventoryLeft, 
      GameSlotInventory chipInv, 
      GameGridInventory itemInventoryRight, 
      GameSlotInventory noteInventory) = CreateMachineInventoryWindow(
        width:8,
        height:8,
        isDraggable:true,
        isCentered:true,
        minWidth:5);
    noteInventory.mayInventoryAddItemFunc = (item, _) => item.identifier.Equals("postit");
    noteInventory.SetBackgroundFadeSprite("Items/items_tool", "postit");
    chipInv.SetBackgroundFadeSprite("Items/items_tool", "printer_chip_pistol");
    GameItem machine = ItemDirectory
      .CreateEmptyItem().SetContentWindow(window)
      .SetSpriteAndShape("Items/items_tool2", "printer_off");
    machine.name = LocHelper.GetLocalizedItem("item_3d_printer_name");
    machine.shortDescription = LocHelper.GetLocalizedItem("item_3d_printer_desc");
    machine.unitValue = 350;
    machine.EnableTag("CONTAINER_TAG", false);
    machine.EnableTag("manufacture", false);
    machine.EnableTag("STANDARD_MACHINE_TAG", false);
    
    machine.EnableTag(PRINTER_TAG, false);


    MachineryHelper.InitMachinery(machine, 8, false);
    MachineProgressHelper.InitProgressTypeMachine(machine, 24, true);
    // 3DPrinter hardware base quality ratio.
    machine.ModifyTag("MACHINE_QUALITY_RATIO_INT", state => state.Enable().SetInt(QUALITY_RATIO), false);
    MachineHelper.SetupBatterySlot(itemInventoryBattery, machine);

    ContainerHelper.AllowOnlyTaggedItem(chipInv, PRINTER_CHIP_TAG);
    // allow only craft accepting through left and right slots
    ContainerHelper.AllowOnlyOwnedItemsExcludeContainers(itemInventoryRight);
    // RefuseTurboBoosters wraps the rule installed here, so it must run after these calls.
    ContainerHelper.AllowOnlyOwnedItemsExcludeContainers(itemInventoryLeft);

    // refuse Turbo Boosters
    RefuseTurboBoosters(itemInventoryLeft);
    RefuseTurboBoosters(itemInventoryRight);

    // allow module inventory
    string[] tags = { "MODULE_TYPE_UNIVERSAL" , "MODULE_TYPE_PRINTER" };
    ContainerHelper.AllowOnlyTaggedItemsOr(itemInventoryModule, tags, true);
    // update the callback for modifying module quality
    itemInventoryModule.onSlotAddItemEndFunc = (addedItem, parentInventory, slot) =>
    {
      ModuleEffectHelper.OnAddedModuleToGrid(addedItem, machine, itemInventoryModule.childItems);
      if (addedItem.IsTag("MODULE_TAG"))
      {
        ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
        ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
      }

      MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
    };
    itemInventoryModule.onSlotRemoveItemEndFunc = (addedItem, parentInventory, slot) =>
    {
      ModuleEffectHelper.OnRemovedModuleFromGrid(addedItem, machine, itemInventoryModule.childItems);
      if (addedItem.IsTag("MODULE_TAG"))
      {
        ModuleHelper.ComputeModuleEffect(itemInventoryModule, addedItem, machine);
        ModuleHelper.ApplyBasicModuleEffect(itemInventoryModule, addedItem, machine);
      }

      MachineryHelper.UpdatePowerUsageProcessTypeMachine(machine);
    };

    // sound during insertion/removal of chip
    chipInv.onSlotAddItemFunc += (addedItem, parentInventory, slot) =>
    {
      AudioManager.Instance.Play3("module_insert");
    };
    chipInv.onSlotRemoveItemFunc += (removedItem, parentInventory, slot) =>
    {
      AudioManager.Instance.Play3("module_remove");
    };

    // action when cycle end
    machine.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
    {
      // Reset the printer's base quality ratio each cycle and sync module tags.
      item.ModifyTag("MACHINE_QUALITY_RATIO_INT", state => state.Enable().SetInt(QUALITY_RATIO), false);
      SyncModuleTags(item, itemInventoryModule);
      
      // power required per cycle
      int requiredPower = MachineryHelper.GetMachinePowerUsage(item);

      // power up
      if (!MachineHelper.CanPower(item, itemInventoryBattery)) return;

      // try to start work if ready and has battery
      if (MachineProgressHelper.GetMachineState(item).Equals("STATE_READY"))
      {
        // A job starts only when a chip is present, the input grid holds its required items and
        // the chip can start. Otherwise nothing is consumed and no power is drawn.
        if (chipInv.childItem != null && MachineProgressHelper.HasRequiredAdditionalItems(chipInv.childItem, itemInventoryLeft.childItems) &&
            MachineProgressHelper.CanStart(chipInv.childItem, item))
        {
          // Snapshot the purity of consumed ingots BEFORE the ingots are consumed. Sets
          // PRINTER_GUN_PART_COUNT_INT on gun-part chips and PRINTER_INGOT_QUALITY_BONUS_INT
          // for melee and frame chips.
          CaptureIngotQuality(item, chipInv.childItem, itemInventoryLeft.childItems);
          MachineProgressHelper.ConsumeRequiredAdditionalItems(chipInv.childItem, itemInventoryLeft.childItems);
          // locked
          GeneralHelper.LockItem(chipInv.childItem);
          // The starting cycle draws power and also advances progress once, so it counts as a
          // working cycle.
          PowerHelper.DrawPowerSource(itemInventoryBattery.childItem, requiredPower);
          // start progress
          MachineProgressHelper.StartProgressTypeMachine(item, chipInv.childItem);
          // lock module
          MachineHelper.LockModuleInv(item);

          // run the first cycle
          MachineProgressHelper.ContinueProgressTypeMachine(item);
          item.SetSpriteAndShape("Items/items_tool2", "printer_on");
          // A job short enough to complete in its first progress step finishes in the same cycle
          // it started.
          if (MachineProgressHelper.IsProgressTypeMachineFinished(item))
          {
            FinishPrinting(item, chipInv, itemInventoryRight, itemInventoryModule);
          }

          MachineHelper.OnMachineActioned(machine, itemInventoryModule);
        }
        // Returning keeps the STATE_WORKING branch from running in this cycle, so a starting cycle
        // advances progress only once.
        return;
      }

      // if working, continue progress
      if (MachineProgressHelper.GetMachineState(item).Equals("STATE_WORKING"))
      {
        PowerHelper.DrawPowerSource(itemInventoryBattery.childItem, requiredPower);
        item.SetSpriteAndShape("Items/items_tool2", "printer_on");
        MachineProgressHelper.ContinueProgressTypeMachine(item);

        if (MachineProgressHelper.IsProgressTypeMachineFinished(item))
        {
          FinishPrinting(item, chipInv, itemInventoryRight, itemInventoryModule);
        }

        MachineHelper.OnMachineActioned(machine, itemInventoryModule);
      }
    };

    return machine;
  }

  /// <summary>
  /// Translates installed printer modules into printer tags. Presence of a Metal Printing
  /// module enables PRINTER_METAL_PRINTING_TAG; presence of a CNC module enables PRINTER_CNC_TAG, both
  /// reverting when the module is removed.
  /// </summary>
  public static void SyncModuleTags(GameItem printer, GameGridInventory moduleBay)
  {
    bool hasMetal = false;
    bool hasCnc = false;
    // Modules are matched by identifier. Duplicates change nothing, and an empty bay disables both
    // tags.
    foreach (GameItem module in moduleBay.childItems)
    {
      if (module.IsID("printer_module_metal")) hasMetal = true;
      if (module.IsID("printer_module_cnc")) hasCnc = true;
    }
    if (hasMetal)
      printer.EnableTag(PRINTER_METAL_PRINTING_TAG, false);
    else
      printer.DisableTag(PRINTER_METAL_PRINTING_TAG, false);
    if (hasCnc)
      printer.EnableTag(PRINTER_CNC_TAG, false);
    else
      printer.DisableTag(PRINTER_CNC_TAG, false);
  }

  /// <summary>
  /// Wraps the inventory's mayInventoryAddItemFunc so it refuses Turbo Booster set items (regardless
  /// of any previously-installed rule, which still wins for non-booster items).
  /// </summary>
  private static void RefuseTurboBoosters(GameInventory inventory)
  {
    // Captures the rule installed at call time. A rule assigned afterwards replaces the whole
    // wrapper, which drops the booster check. With no earlier rule, only the booster check
    // applies.
    System.Func<GameItem, GameInventory, bool> previousRule = inventory.mayInventoryAddItemFunc;
    inventory.mayInventoryAddItemFunc = (item, inv) =>
      (!MachineTurboBoosterAdv.IsTurboBooster(item)) && (previousRule == null || previousRule(item, inv));
  }

  /// <summary>
  /// Shared printing-completion routine. Outputs finished produce(s) into the right inventory, stamps
  /// printing quality (melee condition, gun frame and/or advanced gun), unlocks the chip and
  /// resets the machine.
  /// </summary>
  public static void FinishPrinting(GameItem item, GameSlotInventory chipInv, GameGridInventory itemInventoryRight, GameGridInventory itemInventoryModule)
  {
    // Read before UnlockItem and FinishProgressTypeMachine, while the chip still describes the
    // finished job.
    GameItem chipInventoryProduct = chipInv.childItem;
    // for melee, the ingot-quality bonus captured at the start of the cycle is added
    // to the condition roll via ApplyPrintedMeleeCondition.
    System.Collections.Generic.List<GameItem> produce = MachineProgressHelper.GetFinishedItem(chipInventoryProduct);
    // Melee keeps the items from GetFinishedItem and adds one more weapon per batch module.
    // Example: two batch modules with one finished item give three weapons.
    bool rollsCondition = chipInventoryProduct != null && chipInventoryProduct.IsTag(PRINTER_MELEE_CHIP_TAG);
    if (rollsCondition)
    {
      string weaponId = chipInventoryProduct.GetTagReadonly("PROGRESS_ITEM_TARGET_ITEM_ID_TAG").GetString();
      int batchCount = CountMeleeBatchModules(item);
      for (int i = 0; i < batchCount; i++)
        produce.Add(DirectoryMaster.Item(weaponId));
    }
    else if (chipInventoryProduct != null && chipInventoryProduct.IsTag(PRINTER_GUN_PART_CHIP_TAG))
    {
      // gun parts: count is set by CaptureIngotQuality from ingot purity
      string partWeaponId = chipInventoryProduct.GetTagReadonly("PROGRESS_ITEM_TARGET_ITEM_ID_TAG").GetString();
      // The tag stays on the printer between jobs. CaptureIngotQuality rewrites it at every
      // gun-part start, and the default of 3 applies only if it was never set.
      int partCount = item.IsTag(PRINTER_GUN_PART_COUNT_INT)
        ? item.GetTagReadonly(PRINTER_GUN_PART_COUNT_INT).GetInt()
        : GUN_PART_COUNT_DEFAULT;
      // For gun parts the finished items from the chip are discarded and replaced entirely by
      // partCount copies.
      produce.Clear();
      for (int i = 0; i < partCount; i++)
        produce.Add(DirectoryMaster.Item(partWeaponId));
    }
    foreach (GameItem producedItem in produce)
    {
      // produce
      GraphUtils.EmporiumTryAdd(itemInventoryRight, producedItem);
      // rollsCondition is true only for melee chips. Every item in a melee batch gets its own
      // independent roll.
      HandlePrintedItemQuality(producedItem, item, itemInventoryModule, rollsCondition);
    }
    MachineProgressHelper.FinishProgressTypeMachine(item);
    // unlock chip and module bay
    GeneralHelper.UnlockItem(chipInventoryProduct);
    MachineHelper.UnlockModuleInv(item);
    item.SetSpriteAndShape("Items/items_tool2", "printer_off");
  }

  /// <summary>
  /// Applies printing quality to the freshly produced item(s).
  /// </summary>
  public static void HandlePrintedItemQuality(GameItem printedItem, GameItem printer, GameGridInventory moduleInv, bool rollsCondition = false)
  {
    // A null produced item is skipped without error.
    if (printedItem == null) return;
    // melee weapons: roll a printed condition (no numeric quality)
    if (rollsCondition)
    {
      ApplyPrintedMeleeCondition(printedItem, printer);
      return;
    }
    // gun frames: printing quality from adjusted quality plus the ingot bonus.
    if (printedItem.IsTag("GUN_FRAME_TAG"))
    {
      // Example: adjusted quality 12 with an ingot bonus of -5 passes 7. For chips other than
      // melee and frame, the bonus tag was set to 0 at start.
      int frameBonus = ModuleHelper.GetAjustedQuality(printer) + printer.GetTagReadonly(PRINTER_INGOT_QUALITY_BONUS_INT).GetInt();
      GunFrameHelper.SetPrintQuality(printedItem, frameBonus);
      return;
    }
    // advanced guns: multiply base stats by the adjusted quality
    if (printedItem.IsTag("ADV_GUN_TAG"))
    {
      // Advanced guns use only the adjusted quality; ingot purity does not affect them.
      int multiplier = ModuleHelper.GetAjustedQuality(printer);
      GunHelper.MultiplyBaseStat(printedItem, multiplier);
    }
  }

  /// <summary>
  /// Counts installed Printer Module - Melee Batch modules; each grants +MELEE_BATCH_OUTPUT_BONUS output per cycle.
  /// </summary>
  public static int CountMeleeBatchModules(GameItem printer)
  {
    int count = 0;
    foreach (GameItem module in MachineHelper.GetModules(printer))
    {
      // Matched by tag, so each tagged module in the bay adds one weapon.
      if (module.IsTag(PRINTER_MELEE_BATCH_MODULE_TAG)) count++;
    }
    return count;
  }

  /// <summary>
  /// PRE-CONSUMPTION snapshot. Reads purity from the ingots in the machine tray
  /// before <see cref="MachineProgressHelper.ConsumeRequiredAdditionalItems"/> destroys them, and
  /// sets the matching tags on the printer so the finishing step can read them.
  /// </summary>
  private static void CaptureIngotQuality(GameItem printer, GameItem chip, System.Collections.Generic.List<GameItem> tray)
  {
    // Must run before ConsumeRequiredAdditionalItems, because the items are read from the tray,
    // not from a record kept afterwards.
    System.Collections.Generic.List<GameItem> consumed = chip != null
      ? MachineProgressHelper.GetItemsToConsume(chip, tray)
      : new System.Collections.Generic.List<GameItem>();
    // gun-part cycles: purity sets the count of parts produced per cycle
    if (chip != null && chip.IsTag(PRINTER_GUN_PART_CHIP_TAG))
    {
      // Only the first purity-tagged ingot decides the count. Examples: PERFECT gives 5 and
      // VERY_LOW gives 2. A null or unmapped purity keeps the default of 3.
      int partCount = GUN_PART_COUNT_DEFAULT;
      foreach (GameItem item in consumed)
      {
        if (item.IsTag("INGOT_PURITY_TAG"))
        {
          string purityId = IngotPurityHelper.GetPurity(item);
          int mapped;
          if (purityId != null && GUN_PART_COUNT_BY_PURITY.TryGetValue(purityId, out mapped))
            partCount = mapped;
          // The loop stops at the first purity-tagged ingot even if its purity was not mapped.
          break; // one tray snapshot
        }
      }
      printer.ModifyTag(PRINTER_GUN_PART_COUNT_INT, state => state.Enable().SetInt(partCount), false);
    }
    // INGOT_QUALITY_BONUS applies once, independent of batch size: melee
    // condition rolls and gun frames.
    bool applyIngotBonus = chip != null && (chip.IsTag(PRINTER_MELEE_CHIP_TAG) || chip.IsTag(PRINTER_FRAME_CHIP_TAG));
    // Other chip types store 0, and the tag is always written, so a bonus from an earlier job
    // never carries over.
    int quality = 0;
    if (applyIngotBonus)
    {
      // Integer average that truncates toward zero. Example: PERFECT, FAIR, FAIR gives 100 / 3 =
      // 33. LOW, FAIR, FAIR gives -20 / 3 = -6.
      int qualitySum = 0;
      int ingotCount = 0;
      foreach (GameItem item in consumed)
      {
        if (item.IsTag("INGOT_PURITY_TAG"))
        {
          string purityId = IngotPurityHelper.GetPurity(item);
          int qualityValue;
          // Purities missing from the map are skipped and do not count toward the divisor.
          if (purityId != null && INGOT_QUALITY_BONUS.TryGetValue(purityId, out qualityValue))
          {
            qualitySum += qualityValue;
            ingotCount++;
          }
        }
      }
      // 0 if none found
      quality = ingotCount > 0 ? qualitySum / ingotCount : 0;
    }
    printer.ModifyTag(PRINTER_INGOT_QUALITY_BONUS_INT, state => state.Enable().SetInt(quality), false);
  }

  /// <summary>INGOT_QUALITY_BONUS: Ingot purity keys map to value, used to add condition value to printer</summary>
  private static readonly System.Collections.Generic.Dictionary<string, int> INGOT_QUALITY_BONUS = new System.Collections.Generic.Dictionary<string, int>{ { "INGOT_PURITY_VERY_LOW", -30 }, { "INGOT_PURITY_LOW", -20 }, { "INGOT_PURITY_FAIR", 0 }, { "INGOT_PURITY_HIGH", 20 }, { "INGOT_PURITY_VERY_HIGH", 30 }, { "INGOT_PURITY_PERFECT", 100 } };

  /// <summary>
  /// Applies a printed condition tier to a melee item, based on a roll plus the printer's
  /// adjusted quality and the ingot-quality bonus.
  /// </summary>
  public static void ApplyPrintedMeleeCondition(GameItem weapon, GameItem printer)
  {
    // adjusted quality plus the ingot-quality bonus stored on the printer
    int grip = ModuleHelper.GetAjustedQuality(printer) + printer.GetTagReadonly(PRINTER_INGOT_QUALITY_BONUS_INT).GetInt();
    // The roll and the bonus are summed before the tier thresholds are checked.
    int total = RNG.GetRandomInt(MELEE_ROLL_MIN, MELEE_ROLL_MAX) + grip;
    ItemFeatureList.EquipmentCondition condition;
    if (total < MELEE_CONDITION_FAIR_SCORE) condition = ItemFeatureList.EquipmentCondition.Poor;
    else if (total < MELEE_CONDITION_GOOD_SCORE) condition = ItemFeatureList.EquipmentCondition.Fair;
    else if (total < MELEE_CONDITION_EXCELLENT_SCORE) condition = ItemFeatureList.EquipmentCondition.Good;
    else condition = ItemFeatureList.EquipmentCondition.Excellent;
    // The old condition is removed first so the weapon ends up with exactly one condition feature.
    weapon.RemoveFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION");
    weapon.AddItemFeature(ItemFeatureList.EquipementConditionFeature(condition));
  }

  /// <summary>
  /// Creates machine window.
  /// </summary>
  public static (PixelWindow window, 
    GameSlotInventory itemInventoryBattery, 
    GameGridInventory itemInventoryModule, 
    GameGridInventory itemInventoryLeft,  
    GameSlotInventory chipInv,
    GameGridInventory itemInventoryRight,
    GameSlotInventory noteInventory)
    CreateMachineInventoryWindow(
      int width, int height, bool isDraggable = true, bool isCentered = true, int minWidth = 5)
  {
    GameSlotInventory powerInventory = new();
    GameGridInventory panelModule = new("10000010001000001110000010001000001", 7);
    // The input grid shares its width with the output grid.
    GameGridInventory panelInput = new(OUTPUT_WIDTH, 6);
    GameSlotInventory chipInventory = new();
    GameGridInventory panelOutput = new(OUTPUT_WIDTH , OUTPUT_HEIGHT);
    GameSlotInventory noteInventory = new();

    PixelWindow window = MachineHelper.CreateMachineryWindow(isDraggable,
      MachineHelper.PowerPanel(powerInventory),
      MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_printer_label_module"), panelModule, "module"),
      MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_printer_label_input"), panelInput, "input"),
      MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_printer_label_chip"), chipInventory, "chip"),
      MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_printer_label_output"), panelOutput, "output"),
      MachineHelper.NotePanel(noteInventory)
      );
    powerInventory.slotPriorityFunc = (_, _, _) => 3;
    chipInventory.slotPriorityFunc = (_, _, _) => 3;
    panelModule.slotPriorityFunc = (_, _, _) => 3;
    // The input panel is given a lower priority (2) than the power, chip, module and note panels
    // (3). The output panel gets no priority function.
    panelInput.slotPriorityFunc = (_, _, _) => 2; // machine input (2)
    noteInventory.slotPriorityFunc = (_, _, _) => 3;
    return (window, powerInventory, panelModule, panelInput, chipInventory, panelOutput, noteInventory);
  }

  /// <summary>
  /// Creates a note item that provides instructions in the printer's UI.
  /// </summary>
  /// <returns>A note item with instructions for the printer</returns>
  public static GameItem CreateNote()
  {
    GameItem note = DirectoryMaster.Item("postit");
    note.name = LocHelper.GetLocalizedItem("item_3d_printer_instruction_name");
    note.flavorText = LocHelper.GetLocalizedItem("item_3d_printer_instruction_flavor");
    note.shortDescription = LocHelper.GetLocalizedItem("item_3d_printer_instruction_short");
    note.SetGameItemType("DOCUMENT");
    note.EnableTag("IMPORTANT_TAG", false);
    // An instruction note has no sale value and is tagged IMPORTANT_TAG.
    note.unitValue = 0;
    return note;
  }
}
