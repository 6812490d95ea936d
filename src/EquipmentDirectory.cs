/// <summary>
/// Registers the expedition box, a container whose window holds five separate inventories instead
/// of one grid. CreateExpeditionBoxWindow builds 4 by 4 slot inventories for primary, secondary and
/// backpack and two 2 by 4 grid pockets. It wraps each in a labeled panel and passes the panels to
/// MachineHelper.CreateMachineryWindow, and ExpeditionBox attaches the resulting window to a new
/// item worth 0.
/// </summary>
public class EquipmentDirectory : ItemDirectory {
    protected override void InitDirectory() {
		Add("expedition_box", () => this.ExpeditionBox());
	}

		public static (PixelWindow window, GameInventory primary, GameInventory secondary, GameInventory pocket1, GameInventory pocket2, GameInventory backpack) CreateExpeditionBoxWindow(
	    int width,
	    int height,
	    bool isDraggable = true,
	    bool isCentered = true,
	    int minWidth = 25)
	{
	    var primary = new GameSlotInventory(4, 4);
	    var secondary = new GameSlotInventory(4, 4);

	    primary.SetBackgroundFadeSprite("Items/items_weapons_melee", "crowbar");
	    secondary.SetBackgroundFadeSprite("Items/items_weapons_melee", "crowbar");
	    
	    var pocket1 = new GameGridInventory(2, 4);
	    var pocket2 = new GameGridInventory(2, 4);

	    // Only this slot is created with stealUI, so the equipped backpack's contents show in it.
	    var backpack = new GameSlotInventory(4, 4, stealUI: true);
	    backpack.SetBackgroundFadeSprite("Items/items_backpack2", "simple_backpack");

	    // Fixed priorities whatever the item or slot: the backpack reports 5 and both pockets 4,
	    // while primary and secondary keep their defaults.
	    backpack.slotPriorityFunc = (_, _, _) => 5;
	    pocket1.slotPriorityFunc = (_, _, _) => 4;
	    pocket2.slotPriorityFunc = (_, _, _) => 4;

	    var panels = new[]
	    {
	        MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_primary"), primary, "primary"),
	        MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_secondary"), secondary, "secondary"),
	        MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_pocket1"), pocket1, "pocket1"),
	        MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_pocket2"), pocket2, "pocket2"),
	        MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_backpack"), backpack, "backpack")
	    };

	    var window = MachineHelper.CreateMachineryWindow(isDraggable, panels);

	    // The five inventories come back alongside the window, but ExpeditionBox uses only the
	    // window.
	    return (window, primary, secondary, pocket1, pocket2, backpack);
	}
	
	GameItem ExpeditionBox() {
		var (window, primary, secondary, pocket1, pocket2, backpack) = CreateExpeditionBoxWindow(width: 8, height: 12, minWidth: 25);

		var item = Empty()
			.SetSpriteAndShape("Items/items_container", "expedition_box")
			.SetContentWindow(window);
		item.name = LocHelper.GetLocalizedItem("item_expedition_box_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_expedition_box_desc");
		item.unitValue = 0;
		
		return item;
	}
}
