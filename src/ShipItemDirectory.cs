/*
 * Builds ship items, each a game item whose content window lays out crew slots, system slots and a
 * cargo grid. Every registered factory follows the same order. It builds a window holding a
 * three-row vertical grid and fills the top row with passenger or special slots plus a stacked
 * navigation, power and hull column. It then creates the item on that window and adds a middle row
 * of passenger pairs around a grid inventory. Last comes a bottom row of module slots, mostly made
 * by ShipHelper, then the name, type tooltip, manufacturer and description.
 */
using System;
using UnityEngine;

public class ShipItemDirectory : ItemDirectory
{
	public const string EXOTIC_FUEL_TAG = "EXOTIC_FUEL_TAG";

	/// <summary>
	/// Only these four identifiers are registered, and each lambda defers building the whole window
	/// tree until its entry is invoked.
	/// </summary>
	protected override void InitDirectory()
	{
		Add("cargo_ship", () => CargoShip());
		Add("military_transport_ship", () => MilitaryTransportShip());
		Add("utility_ship", () => UtilityShip());
		Add("refugee_ship", () => RefugeeShip());
	}

	#region Individual directory item

	private GameItem Ship()
	{
		PixelWindow window = new PixelWindow(true, null, WindowStyle.Classic);
		GridPixelElement vertical = new GridPixelElement(1, 2);
		vertical.isCentered = true;
		vertical.justifyWidth = true;
		window.Attach(vertical);
		GridPixelElement first_line = new GridPixelElement(3, 1);
		first_line.isCentered = true;
		first_line.justifyWidth = true;
		vertical.Attach(first_line);
		GameSlotInventory slot_left = new GameSlotInventory("Items/characteratlas", "character_outline", false, false);
		slot_left.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory inv)
		{
			return item is GameCharacterItem;
		};
		slot_left.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _)
		{
			return 2;
		};
		first_line.Attach(slot_left, 0, 0);
		slot_left = new GameSlotInventory("Items/characteratlas", "character_outline", false, false);
		slot_left.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory inv)
		{
			return item is GameCharacterItem;
		};
		slot_left.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _)
		{
			return 1;
		};
		first_line.Attach(slot_left, 1, 0);

		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_ship", "light_dropship");
		GameGridInventory grid = new GameGridInventory(14, 8);
		vertical.Attach(grid, 0, 1);
		item.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _)
		{
			return false;
		};

		return item;
	}


	/// <summary>
	/// Cargo variant. Its top row carries a medical-box slot, a passenger slot and the system
	/// column. Its middle row pairs two passenger slots with the largest hold here, 14 by 14 cells,
	/// against 9 by 14 on the other ships.
	/// </summary>
	private GameItem CargoShip()
	{
		PixelWindow window = new PixelWindow(true, null, WindowStyle.Classic);
		GridPixelElement vertical = new GridPixelElement(1, 3);
		vertical.isCentered = true;
		vertical.justifyWidth = true;
		window.Attach(vertical);
		GridPixelElement first_line = new GridPixelElement(4, 1);
		first_line.isCentered = true;
		first_line.justifyWidth = true;
		vertical.Attach(first_line);
		// Slot meant for a first-aid box; its faded background sprite shows what belongs there.
		GameSlotInventory slot_left = new GameSlotInventory("Items/items_medical", "first_aid_box", false, false);
		slot_left.SetBackgroundFadeSprite("Items/items_medical", "first_aid_box", 0.5f, 0.5f);
		// Admission depends on the identifier alone, through an ordinal, case-sensitive comparison
		// with firstaid_box, so every other item is refused whatever its sprite.
		slot_left.mayInventoryAddItemFunc = delegate (GameItem item, GameInventory inv)
		{
			return item.identifier.Equals("firstaid_box");
		};
		// Returns a fixed priority of 2 whatever item, inventory or marker is passed in.
		slot_left.slotPriorityFunc = delegate (GameItem _, GameInventory _, SlotMarker _)
		{
			return 2;
		};
		first_line.Attach(slot_left, 0, 0);
		// The top-row passenger slot is created with both flags true, while the middle-row
		// passenger slots further down pass false as the second flag.
		first_line.Attach(DirectoryUtils.CreatePassengerSlot(true, true), 1, 0);
		GameSlotInventory navigation_slot = ShipHelper.CreateNavigationSlot();
		GameSlotInventory hull_slot = ShipHelper.CreateHullSlot();
		GameSlotInventory power_slot = ShipHelper.CreatePowerSlot();
		// Row order follows the y argument given to Attach, not the order of creation: navigation
		// at 0, power at 1, hull at 2.
		GridPixelElement vertical_medium = new GridPixelElement(1, 3);
		vertical_medium.isCentered = true;
		vertical_medium.justifyWidth = true;
		vertical_medium.Attach(navigation_slot, 0, 0);
		vertical_medium.Attach(power_slot, 0, 1);
		vertical_medium.Attach(hull_slot, 0, 2);
		first_line.Attach(vertical_medium, 2, 0);
		// The item is created after the top row but before the rest. The later rows still reach
		// its window because they go into vertical, which the window already holds.
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Ships/TransportMedical", "Background");
		new GridPixelElement(1, 2);
		GridPixelElement second_line = new GridPixelElement(2, 1);
		GridPixelElement passenger_1 = new GridPixelElement(1, 2);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_1, 0, 0);
		// Main cargo hold, a 14 by 14 grid inventory.
		GameGridInventory grid = new GameGridInventory(14, 14);
		second_line.Attach(grid, 0, 1);
		vertical.Attach(second_line, 0, 1);
		GridPixelElement third_line = new GridPixelElement(5, 1);
		third_line.isCentered = true;
		third_line.justifyWidth = true;
		vertical.Attach(third_line, 0, 2);
		GameSlotInventory service_slot = ShipHelper.CreateServiceSlot();
		third_line.Attach(service_slot, 0, 0);
		GameSlotInventory industrial_slot = ShipHelper.CreateIndustrialSlot();
		third_line.Attach(industrial_slot, 1, 0);
		// Built directly rather than through ShipHelper, and no add filter is set on it here.
		// Unlike the helper-made slots, it is marked only by its faded pouch sprite.
		GameSlotInventory utility_slot = new GameSlotInventory("Items/items_container", "pouch_general_large", false, false);
		utility_slot.SetBackgroundFadeSprite("Items/items_container", "pouch_general_large", 0.5f, 0.5f);
		third_line.Attach(utility_slot, 2, 0);
		GameSlotInventory propulsion_slot = ShipHelper.CreatePropulsionSlot();
		third_line.Attach(propulsion_slot, 3, 0);
		// Same unfiltered pouch construction as the slot before it, filling the fifth and last
		// column of the bottom row.
		GameSlotInventory wildcard_slot = new GameSlotInventory("Items/items_container", "pouch_general_large", false, false);
		wildcard_slot.SetBackgroundFadeSprite("Items/items_container", "pouch_general_large", 0.5f, 0.5f);
		third_line.Attach(wildcard_slot, 4, 0);
		// This delegate on the ship item returns false for every item and inventory it is asked
		// about.
		item.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _)
		{
			return false;
		};
		// Name, unique type tooltip and manufacturer are set last, once the window layout is
		// complete.
		item.name = "Sok-27C";
		CommonTooltipHelper.AddUniqueTypeTooltip(item, "Small Cargo Ship");
		item.EnableManufacturer("sokolov");
		item.shortDescription = "This ship is the cargo variant of the Sok-27. A popular ship for young entreprising captain.";
		return item;
	}


	/// <summary>
	/// Troop transport. Two passenger slots replace the medical slot in the top row, and the middle
	/// row adds two passenger pairs around a 9 by 14 hold, giving six passenger slots in all.
	/// </summary>
	private GameItem MilitaryTransportShip()
	{
		PixelWindow window = new PixelWindow(true, null, WindowStyle.Classic);
		GridPixelElement vertical = new GridPixelElement(1, 3);
		vertical.isCentered = true;
		vertical.justifyWidth = true;
		window.Attach(vertical);
		GridPixelElement first_line = new GridPixelElement(4, 1);
		first_line.isCentered = true;
		first_line.justifyWidth = true;
		vertical.Attach(first_line);
		first_line.Attach(DirectoryUtils.CreatePassengerSlot(true, true), 0, 0);
		first_line.Attach(DirectoryUtils.CreatePassengerSlot(true, true), 1, 0);

		GameSlotInventory navigation_slot = ShipHelper.CreateNavigationSlot();
		GameSlotInventory hull_slot = ShipHelper.CreateHullSlot();
		GameSlotInventory power_slot = ShipHelper.CreatePowerSlot();
		GridPixelElement vertical_medium = new GridPixelElement(1, 3);
		vertical_medium.isCentered = true;
		vertical_medium.justifyWidth = true;
		vertical_medium.Attach(navigation_slot, 0, 0);
		vertical_medium.Attach(power_slot, 0, 1);
		vertical_medium.Attach(hull_slot, 0, 2);
		first_line.Attach(vertical_medium, 2, 0);
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Ships/military_transport_ship", "Background");
		new GridPixelElement(1, 2);
		GridPixelElement second_line = new GridPixelElement(3, 1);
		GridPixelElement passenger_1 = new GridPixelElement(1, 2);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_1, 0, 0);
		GameGridInventory grid = new GameGridInventory(9, 14);
		second_line.Attach(grid, 0, 1);
		GridPixelElement passenger_2 = new GridPixelElement(1, 2);
		passenger_2.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_2.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_2, 0, 0);
		vertical.Attach(second_line, 0, 1);
		GridPixelElement third_line = new GridPixelElement(5, 1);
		third_line.isCentered = true;
		third_line.justifyWidth = true;
		vertical.Attach(third_line, 0, 2);
		// The bottom row fills columns 0 to 3 with ShipHelper slots, leaving the fifth column of
		// this 5-wide line empty.
		GameSlotInventory service_slot = ShipHelper.CreateServiceSlot();
		third_line.Attach(service_slot, 0, 0);
		GameSlotInventory industrial_slot = ShipHelper.CreateIndustrialSlot();
		third_line.Attach(industrial_slot, 1, 0);
		// Unlike the cargo ship, the utility slot here comes from ShipHelper.CreateUtilitySlot
		// rather than being a plain pouch slot.
		GameSlotInventory utility_slot = ShipHelper.CreateUtilitySlot();
		third_line.Attach(utility_slot, 2, 0);
		GameSlotInventory propulsion_slot = ShipHelper.CreatePropulsionSlot();
		third_line.Attach(propulsion_slot, 3, 0);
		item.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _)
		{
			return false;
		};
		item.name = "A-101 Albatross";
		CommonTooltipHelper.AddUniqueTypeTooltip(item, "Small Military Transport");
		item.EnableManufacturer("republic_navy");
		item.shortDescription = "An armored and armed troop transport used by the Republic Navy. Often loaded with marines and launched from larger carrier ship to conduct anti-piracy operation.";
		return item;
	}



	/// <summary>
	/// Utility hull. The 5-wide top row places two external slots at columns 0 and 3, around the
	/// passenger slot and the system column.
	/// </summary>
	private GameItem UtilityShip()
	{
		PixelWindow window = new PixelWindow(true, null, WindowStyle.Classic);
		GridPixelElement vertical = new GridPixelElement(1, 3);
		vertical.isCentered = true;
		vertical.justifyWidth = true;
		window.Attach(vertical);
		GridPixelElement first_line = new GridPixelElement(5, 1);
		first_line.isCentered = true;
		first_line.justifyWidth = true;
		vertical.Attach(first_line);
		GameSlotInventory external_1 = ShipHelper.CreateExternalSlot();
		first_line.Attach(external_1, 0, 0);
		first_line.Attach(DirectoryUtils.CreatePassengerSlot(true, true), 1, 0);

		GameSlotInventory navigation_slot = ShipHelper.CreateNavigationSlot();
		GameSlotInventory hull_slot = ShipHelper.CreateHullSlot();
		GameSlotInventory power_slot = ShipHelper.CreatePowerSlot();
		GridPixelElement vertical_medium = new GridPixelElement(1, 3);
		vertical_medium.isCentered = true;
		vertical_medium.justifyWidth = true;
		vertical_medium.Attach(navigation_slot, 0, 0);
		vertical_medium.Attach(power_slot, 0, 1);
		vertical_medium.Attach(hull_slot, 0, 2);
		first_line.Attach(vertical_medium, 2, 0);
		GameSlotInventory external_2 = ShipHelper.CreateExternalSlot();
		first_line.Attach(external_2, 3, 0);
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Ships/utility_ship", "Background");
		new GridPixelElement(1, 2);
		GridPixelElement second_line = new GridPixelElement(3, 1);
		GridPixelElement passenger_1 = new GridPixelElement(1, 2);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_1, 0, 0);
		GameGridInventory grid = new GameGridInventory(9, 14);
		second_line.Attach(grid, 0, 1);
		GridPixelElement passenger_2 = new GridPixelElement(1, 2);
		// In place of a second passenger pair, this column holds a service slot and an industrial
		// slot. Counting the bottom row, the ship has two of each.
		GameSlotInventory exotic_storage_left = ShipHelper.CreateServiceSlot();
		passenger_2.Attach(exotic_storage_left, 0, 0);
		GameSlotInventory exotic_storage_right = ShipHelper.CreateIndustrialSlot();
		passenger_2.Attach(exotic_storage_right, 0, 1);
		second_line.Attach(passenger_2, 0, 0);
		vertical.Attach(second_line, 0, 1);
		GridPixelElement third_line = new GridPixelElement(5, 1);
		third_line.isCentered = true;
		third_line.justifyWidth = true;
		vertical.Attach(third_line, 0, 2);
		GameSlotInventory service_slot = ShipHelper.CreateServiceSlot();
		third_line.Attach(service_slot, 0, 0);
		GameSlotInventory industrial_slot = ShipHelper.CreateIndustrialSlot();
		third_line.Attach(industrial_slot, 1, 0);
		GameSlotInventory utility_slot = ShipHelper.CreateUtilitySlot();
		third_line.Attach(utility_slot, 2, 0);
		GameSlotInventory propulsion_slot = ShipHelper.CreatePropulsionSlot();
		third_line.Attach(propulsion_slot, 3, 0);
		item.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _)
		{
			return false;
		};
		item.name = "Type-54 Bian Yuan";
		CommonTooltipHelper.AddUniqueTypeTooltip(item, "Small Utility Ship");
		item.EnableManufacturer("zhonghua");
		item.shortDescription = "An heavy duty utility ship made for mining and salvaging operation.";
		return item;
	}

	/// <summary>
	/// Makeshift transport. It has a 3-wide top row with a single passenger slot and the system
	/// column, five passenger slots in total, and a bottom row that fills all five of its columns.
	/// </summary>
	private GameItem RefugeeShip()
	{
		PixelWindow window = new PixelWindow(true, null, WindowStyle.Classic);
		GridPixelElement vertical = new GridPixelElement(1, 3);
		vertical.isCentered = true;
		vertical.justifyWidth = true;
		window.Attach(vertical);
		GridPixelElement first_line = new GridPixelElement(3, 1);
		first_line.isCentered = true;
		first_line.justifyWidth = true;
		vertical.Attach(first_line);
		first_line.Attach(DirectoryUtils.CreatePassengerSlot(true, true), 0, 0);

		GameSlotInventory navigation_slot = ShipHelper.CreateNavigationSlot();
		GameSlotInventory hull_slot = ShipHelper.CreateHullSlot();
		GameSlotInventory power_slot = ShipHelper.CreatePowerSlot();
		GridPixelElement vertical_medium = new GridPixelElement(1, 3);
		vertical_medium.isCentered = true;
		vertical_medium.justifyWidth = true;
		vertical_medium.Attach(navigation_slot, 0, 0);
		vertical_medium.Attach(power_slot, 0, 1);
		vertical_medium.Attach(hull_slot, 0, 2);
		first_line.Attach(vertical_medium, 1, 0);
		GameItem item = Empty().SetContentWindow(window).SetSpriteAndShape("Ships/refugee_ship", "Background");
		new GridPixelElement(1, 2);
		GridPixelElement second_line = new GridPixelElement(5, 1);
		GridPixelElement passenger_1 = new GridPixelElement(1, 2);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_1.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_1, 0, 0);
		// Same 9 by 14 hold as the military and utility ships.
		GameGridInventory grid = new GameGridInventory(9, 14);
		second_line.Attach(grid, 0, 1);
		GridPixelElement passenger_2 = new GridPixelElement(1, 2);
		passenger_2.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 0);
		passenger_2.Attach(DirectoryUtils.CreatePassengerSlot(true, false), 0, 1);
		second_line.Attach(passenger_2, 0, 3);
		vertical.Attach(second_line, 0, 1);
		GridPixelElement third_line = new GridPixelElement(5, 1);
		third_line.isCentered = true;
		third_line.justifyWidth = true;
		vertical.Attach(third_line, 0, 2);
		// The bottom row swaps the service slot for a wildcard slot and doubles the utility slot,
		// at columns 2 and 3.
		GameSlotInventory wildcard_slot = ShipHelper.CreateWildcardSlot();
		third_line.Attach(wildcard_slot, 0, 0);
		GameSlotInventory industrial_slot = ShipHelper.CreateIndustrialSlot();
		third_line.Attach(industrial_slot, 1, 0);
		GameSlotInventory utility_slot_left = ShipHelper.CreateUtilitySlot();
		third_line.Attach(utility_slot_left, 2, 0);
		GameSlotInventory utility_slot_right = ShipHelper.CreateUtilitySlot();
		third_line.Attach(utility_slot_right, 3, 0);
		GameSlotInventory propulsion_slot = ShipHelper.CreatePropulsionSlot();
		third_line.Attach(propulsion_slot, 4, 0);
		item.mayInventoryRemoveItemFunc = delegate (GameItem _, GameInventory _)
		{
			return false;
		};
		item.name = "The Bus";
		CommonTooltipHelper.AddUniqueTypeTooltip(item, "Makeshift Transport Ship");
		item.EnableManufacturer("spacer");
		item.shortDescription = "A barely spaceworthy ship, weld together from cargo containers, empty fuel tanks and anything else they got their hands on.";
		return item;
	}
	#endregion

}
