/*
 * Builds the mirage projector machine item, with a window holding a battery slot, a module grid
 * and a note slot, and the per-cycle handler that runs it. At each cycle end the handler draws
 * power from the battery. On success it enables IS_PROJECTOR_ACTIVE and writes the result of
 * GetAttractivenessBoost to the PlayerStore singleton; otherwise it only disables that tag. The
 * module add and remove callbacks recompute module effects and power usage through helpers. The
 * tooltip reads the same tag and boost.
 */
using UnityEngine;

public class MachineProjector
{
  public const string IS_PROJECTOR_ACTIVE = "IS_PROJECTOR_ACTIVE";

  public static GameItem Projector()
  {
    (PixelWindow window, 
      GameSlotInventory itemInventory, 
      GameInventory itemInventoryModule, 
      GameSlotInventory noteInventory) = CreateMachineInventoryWindow(
        isDraggable:true,
        isCentered:true,
        minWidth:20);
    // The note slot accepts only items whose identifier is exactly "postit", the item CreateNote
    // builds.
    noteInventory.mayInventoryAddItemFunc = (item, _) => item.identifier.Equals("postit");
    noteInventory.SetBackgroundFadeSprite("Items/items_tool", "postit");
    GameItem machine = ItemDirectory
      .CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "projector");
    machine.name = LocHelper.GetLocalizedItem("item_mirage_projector_name");
    machine.flavorText = LocHelper.GetLocalizedItem("item_mirage_projector_flavor");
    machine.shortDescription = LocHelper.GetLocalizedItem("item_mirage_projector_desc");
    machine.unitValue = 400;

    MachineHelper.SetupBatterySlot(itemInventory, machine);
    machine.EnableTag("STANDARD_MACHINE_TAG", false);
    machine.SetGameItemType("MACHINE");
    // GetAttractivenessBoost divides the quality and performance bonuses by these two ratios, so
    // raising a ratio shrinks that bonus's effect on the boost.
    machine.ModifyTag("MACHINE_PERFORMANCE_RATIO_INT", state => state.Enable().SetInt(4), false);
    machine.ModifyTag("MACHINE_QUALITY_RATIO_INT", state => state.Enable().SetInt(2), false);
    MachineryHelper.InitMachinery(machine, 16, false);
    AudioHelper.InitPlasticMachinery(machine);

    string[] tags = { "MODULE_TYPE_UNIVERSAL" };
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
    // This mirrors the add callback, so removing a module recomputes the same effects and power
    // usage as adding one.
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

    machine.onCycleEndSlotItemFunc = (item, parentInventory, slot) =>
    {
      // power required per cycle
      int requiredPower = MachineryHelper.GetMachinePowerUsage(item);

      // there is no battery or insufficient
      if (itemInventory.childItems.Count == 0 || !PowerHelper.DrawPowerSource(itemInventory.childItem, requiredPower))
      {
        item.DisableTag(IS_PROJECTOR_ACTIVE, false);
      }
      else
      {
        item.EnableTag(IS_PROJECTOR_ACTIVE, false);
        // The bonus is a single value on the PlayerStore singleton, overwritten on each powered
        // cycle.
        PlayerStore.Instance.projectorAttractivenessBonus = GetAttractivenessBoost(item);
        MachineHelper.OnMachineActioned(item, itemInventoryModule);
      }
    };

    return machine;
  }

  /// <summary>
  /// Creates machine window.
  /// </summary>
  public static (PixelWindow window, 
    GameSlotInventory itemInventoryBattery, 
    GameInventory itemInventoryModule, 
    GameSlotInventory noteInventory)
    CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 20)
  {
    GameSlotInventory powerInventory = new();
    GameGridInventory panelModule = new("10000010001000001110000010001000001", 7);
    GameSlotInventory noteInventory = new();

    PixelWindow window = MachineHelper.CreateMachineryWindow(
      isDraggable,
      MachineHelper.PowerPanel(powerInventory),
      MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_projector_label_module"), panelModule, "module"),
      MachineHelper.NotePanel(noteInventory)
      );
    return (window, powerInventory, panelModule, noteInventory);
  }
  
  /// <summary>
  /// Creates a note item that provides instructions in the projector's UI.
  /// </summary>
  /// <returns>A note item with instructions</returns>
  public static GameItem CreateNote()
  {
    GameItem note = DirectoryMaster.Item("postit");
    note.name = LocHelper.GetLocalizedItem("item_projector_instruction_name");
    note.flavorText = LocHelper.GetLocalizedItem("item_projector_instruction_flavor");
    note.SetGameItemType("DOCUMENT");
    note.EnableTag("IMPORTANT_TAG", false);
    note.unitValue = 0;
    return note;
  }
  
  /// <summary>
  /// Gets the attractiveness boost from the projector based on module quality and performance.
  /// </summary>
  /// <param name="item">Projector item</param>
  /// <returns>Attractiveness boost value</returns>
  public static int GetAttractivenessBoost(GameItem item)
  {
    // Max(1, …) keeps each divisor at least 1, so a zero or negative ratio tag cannot cause
    // division by zero.
    int performance = Mathf.Max(1, item.GetTagReadonly("MACHINE_PERFORMANCE_RATIO_INT").GetInt());
    int quality = Mathf.Max(1, item.GetTagReadonly("MACHINE_QUALITY_RATIO_INT").GetInt());
    // Integer division truncates toward zero. With the ratios set in Projector (quality 2,
    // performance 4), a quality bonus of 10 and a performance bonus of 7 give 10/2 + 7/4 = 5 + 1 =
    // 6, so the boost is 106.
    int modifier = (MachineryHelper.GetCurrentQualityBonus(item) / quality) + (MachineryHelper.GetCurrentPerformanceBonus(item) / performance);
    int boost = 100 + modifier;
    // A modifier below -100 would make the boost negative, so it is floored at 0.
    if (boost < 0) boost = 0;
    return boost;
  }

  /// <summary>
  /// Creates tooltip for projector item, including attractiveness boost information.
  /// </summary>
  /// <param name="builder">Rich text builder for tooltip content</param>
  /// <param name="item">Projector item</param>
  public static void CreateProjectorTooltip(RichTextBuilder builder, GameItem item)
  {
    // Adds nothing for any item that is not an unbroken mirage projector, so callers can pass any
    // item.
    if (!item.identifier.Equals("mirage_projector") || item.IsTag("BROKEN_MACHINE_TAG")) return;
    
    // The boost is shown in both branches; only the text key and colour show whether the last
    // cycle powered the projector.
    if (item.IsTag(IS_PROJECTOR_ACTIVE))
    {
      builder.AddLine(LocHelper.GetLocalizedMechanic("mech_projector_attractiveness_active", GetAttractivenessBoost(item)), true, RenderHandler.ColorPalette.LightGreen);
    }
    else
    {
      builder.AddLine(LocHelper.GetLocalizedMechanic("mech_projector_attractiveness_inactive", GetAttractivenessBoost(item)), true, RenderHandler.ColorPalette.LightOrange);
    }
  }
}
