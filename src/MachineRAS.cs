/*
 * Builds and drives an aquaculture machine item whose window holds a battery slot, a water-tank
 * slot, four filter slots, a feed-dispenser slot with a blend button, a resizable tank grid and a
 * butcher slot. CreateRAS wires the inventories' admission rules and event hooks so that adding,
 * removing, loading and each machine cycle refresh the sprite, the blend button, the tank shape
 * and the drawn power. Upgrade counts live in three integer tags on the item; ApplyTankSize and
 * UpdatePowerUsage recompute grid shape and power from them on load and after every upgrade. The
 * static getters find the inventories again by panel index, so the panel order in CreateRAS must
 * match the COL_ constants.
 */
using System.Collections.Generic;

public class MachineRAS
{
	public static GameItem CreateRAS()
	{
		GameItem machine = null;

		GameSlotInventory dispenserSlot = new GameSlotInventory();
		MachineryButton blendButton = null;
		GameGridInventory tankGrid = new GameGridInventory(TANK_WIDTH, TANK_HEIGHT);
		List<GameSlotInventory> filterSlots = new List<GameSlotInventory>();
		for (int i = 0; i < 4; ++i)
		{
			filterSlots.Add(new GameSlotInventory());
		}
		GameSlotInventory batterySlot = new GameSlotInventory();
		GameSlotInventory waterSlot = new GameSlotInventory();

		// The fixed slots all get priority 2 and the tank grid gets 1, so the generic priority
		// lookup ranks every dedicated slot differently from the open tank.
		batterySlot.slotPriorityFunc = (curItem, curInv, curMarker) =>  2;
		waterSlot.slotPriorityFunc = (curItem, curInv, curMarker) =>  2;
		dispenserSlot.slotPriorityFunc = (curItem, curInv, curMarker) =>  2;
		foreach (GameSlotInventory slot in filterSlots) { slot.slotPriorityFunc = (curItem, curInv, curMarker) =>  2; }
		tankGrid.slotPriorityFunc = (curItem, curInv, curMarker) =>  1;

		// Four columns by one row; the i % 4, i / 4 placement puts slot i at cell (i, 0), the same
		// cells GetInstalledFilterCount reads back.
		GridPixelElement filterGrid = new(4, 1, false);
		for (int i = 0; i < 4; ++i)
		{
			filterGrid.Attach(filterSlots[i], i % 4, i / 4, 5, 5);
		}

		blendButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_ras_btn_blend"), null, -1, -1);
		// The dispenser slot and the blend button share one column grid, so GetDispenserSlot must
		// search this grid's children for the slot instead of taking the panel content directly.
		GridPixelElement dispenserGrid = new(1, 2, true);
		dispenserGrid.SetSpacing(0, 4);
		dispenserGrid.Attach(new MachineryIntake(dispenserSlot), 0, 0, 5, 5);
		dispenserGrid.Attach(blendButton, 0, 1, 5, 5);

		GameSlotInventory butcherSlot = new GameSlotInventory();
		butcherSlot.slotPriorityFunc = (curItem, curInv, curMarker) =>  2;
		MachineryButton butcherNowButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_auto_butcher_btn_butcher_now"), null, -1, -1);
		GridPixelElement butcherGrid = new(1, 2, true);
		butcherGrid.SetSpacing(0, 4);
		butcherGrid.Attach(new MachineryIntake(butcherSlot), 0, 0, 5, 5);
		butcherGrid.Attach(butcherNowButton, 0, 1, 5, 5);

		// Panels are listed in the same order as the COL_ constants (battery 0, water 1, filters
		// 2, dispenser 3, tank 4, butcher 5) that the Get helpers pass to
		// MachineHelper.GetBodyStorage; reordering one without the other makes those helpers
		// return the wrong inventory or null.
		PixelWindow content = MachineHelper.CreateMachineryWindow(true,
			MachineHelper.PowerPanel(batterySlot),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_hydroponic_label_water"), waterSlot, "water", true),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_ras_label_filters"), filterGrid, "filters", true),
			new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_ras_label_dispenser"), dispenserGrid, "dispenser"),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_ras_label_tank"), tankGrid, "tank", true),
			new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_auto_butcher_label_slot"), butcherGrid, "butcher"));

		machine = ItemDirectory.CreateEmptyItem().SetContentWindow(content).SetSpriteAndShape("Items/items_aquaculture", SPRITE_DRY);
		machine.name = LocHelper.GetLocalizedItem("item_ras_name");
		machine.shortDescription = LocHelper.GetLocalizedItem("item_ras_desc");
		machine.unitValue = 300;
		machine.EnableTag(RAS_TAG, false);
		// All three counts start enabled at 0, so CanUpgrade, ApplyTankSize, UpdatePowerUsage and
		// the tooltip always find an integer to read.
		machine.ModifyTag(RAS_WIDTH_UPGRADE_COUNT_TAG, state => { state.Enable().SetInt(0); });
		machine.ModifyTag(RAS_HEIGHT_UPGRADE_COUNT_TAG, state => { state.Enable().SetInt(0); });
		machine.ModifyTag(RAS_POWER_UPGRADE_COUNT_TAG, state => { state.Enable().SetInt(0); });

		MachineryHelper.InitMachinery(machine, POWER_USE);
		MachineHelper.SetupBatterySlot(batterySlot, machine);

		// The tank slot only admits items with the water tank tag that pass machine.IsItemOwned,
		// and removal is always refused, so a tank once placed stays in the machine.
		waterSlot.mayInventoryAddItemFunc = (item, _) => machine.IsItemOwned(item) && item.IsTag(RAS_WATER_TANK_TAG);
		waterSlot.mayInventoryRemoveItemFunc = (_, _) => false;
		waterSlot.SetBackgroundFadeSprite("Items/items_aquaculture", SPRITE_TANK);

		foreach (GameSlotInventory filterSlot in filterSlots)
		{
			filterSlot.EnableTag(RAS_FILTER_SLOT_TAG);
			filterSlot.mayInventoryAddItemFunc = (item, _) => machine.IsItemOwned(item) && item.IsTag("WATER_FILTER");
			filterSlot.SetBackgroundFadeSprite("Items/items_amenities", "water_filter");
		}

		dispenserSlot.mayInventoryAddItemFunc = (item, _) => machine.IsItemOwned(item) && item.IsTag("FEED_DISPENSER_TAG");
		dispenserSlot.SetBackgroundFadeSprite("Items/items_husbandry", "animal_feeder");

		// Re-reads the slot each call and re-checks the tag, so the button state and the callback
		// follow whatever is in the slot now rather than a captured item.
		GameItem GetCurDispenser() => dispenserSlot.childItem != null && dispenserSlot.childItem.IsTag("FEED_DISPENSER_TAG") ? dispenserSlot.childItem : null;
		void RefreshBlendButton() => blendButton.SetHidden(GetCurDispenser() == null);

		// Blending works on the dispenser's own storage grid; with an empty slot the click does
		// nothing.
		blendButton.SetCallback(() => {
			GameItem dispenser = GetCurDispenser();
			if (dispenser != null) MachineFeedDispenser.Blend(dispenser, MachineFeedDispenser.GetStorageGrid(dispenser));
		});
		// The button is refreshed after every add and remove, after loading, and once right away
		// so a fresh machine starts with it hidden.
		dispenserSlot.onSlotAddItemEndFunc = (_, _, _) => RefreshBlendButton();
		dispenserSlot.onSlotRemoveItemEndFunc = (_, _, _) => RefreshBlendButton();
		machine.onLoaded += _ => RefreshBlendButton();
		RefreshBlendButton();

		MachineAutoButcher.SetupHostSlot(machine, butcherSlot, butcherNowButton);

		tankGrid.EnableTag(RAS_TANK_GRID_TAG);

		// The sprite depends on both water and fish, so it is refreshed whenever the tank contents
		// change, when a tank is added, on load and at each cycle end; OnWaterTankLiquidChanged
		// covers volume changes inside the tank.
		tankGrid.onSlotAddItemEndFunc = (_, _, _) => UpdateSprite(machine);
		tankGrid.onSlotRemoveItemEndFunc = (_, _, _) => UpdateSprite(machine);
		waterSlot.onSlotAddItemEndFunc = (_, _, _) => UpdateSprite(machine);
		machine.onLoaded += loaded => UpdateSprite(loaded);

		// Only the counts are stored as state; grid shape and the drawn-power tag are rebuilt from
		// them on every load.
		machine.onLoaded += loaded => {
			ApplyTankSize(loaded);
			UpdatePowerUsage(loaded);
		};

		// Stock must be owned, must not be a container or machine, and must carry a fish, fish
		// group or calorie value tag.
		tankGrid.mayInventoryAddItemFunc = (item, _) => {
			return machine.IsItemOwned()
				&& item.IsItemOwned()
				&& !item.IsTag("CONTAINER_TAG")
				&& !item.IsGameItemType("MACHINE")
				&& (item.IsTag("FISH_ITEM_TAG") || item.IsTag("FISH_GROUP_TAG") || item.IsTag("CALORIE_VALUE_TAG"));
		};

		// The early hook lets the tank contents produce power before the main cycle draws it.
		machine.onCycleEndEarlySlotItemFunc = (curItem, _, _) => AquacultureHelper.GeneratePower(curItem, tankGrid);
		machine.onCycleEndSlotItemFunc = (curItem, curInv, marker) => {
			// Short-circuit order means battery power is only drawn when there is water and live
			// stock; otherwise the tank still ticks, with powered false.
			bool powered = IsWorthRunning(curItem) && MachineHelper.TryDrawCyclePower(curItem, batterySlot);
			AquacultureHelper.TickTank(curItem, tankGrid, waterSlot.childItem, filterSlots, dispenserSlot, powered);
			UpdateSprite(curItem);
		};

		return machine;
	}

	public static GameItem SpawnRASWithEmptyTank()
	{
		// Returns null if the machine cannot be spawned; if only the tank fails, the machine is
		// returned without a tank.
		GameItem machine = ItemSpawner.Spawn("ras");
		if (machine == null) return null;
		GameItem tank = ItemSpawner.Spawn("ras_water_tank");
		if (tank != null) GraphUtils.TryAcceptAllOrDestroy(machine, tank, "ras sold with tank");
		return machine;
	}

	public static GameItem CreateWaterTank()
	{
		GameItem tank = ItemDirectory.CreateEmptyItem()
			.SetName(LocHelper.GetLocalizedItem("item_ras_water_tank_name"))
			.SetSpriteAndShape("Items/items_aquaculture", SPRITE_TANK);
		tank.identifier = "ras_water_tank";
		tank.shortDescription = LocHelper.GetLocalizedItem("item_ras_water_tank_desc");
		// The tank starts empty at 0 ml with room for 12000 ml and adds nothing to a sale value.
		WaterHelper.InitLiquidContainerItem(tank, WATER_TANK_CAPACITY_ML, 0);
		tank.unitValue = 0;
		tank.EnableTag(RAS_WATER_TANK_TAG, false);
		tank.EnableTag("IMPORTANT_TAG", false);
		AudioHelper.InitPlasticContainer(tank);
		// Both tags are enabled again on every load, matching what a newly created tank gets.
		tank.onLoaded += loaded => {
			loaded.EnableTag(RAS_WATER_TANK_TAG, false);
			loaded.EnableTag("IMPORTANT_TAG", false);
		};
		return tank;
	}

	/// <summary>
	/// False for null or non-machine items; otherwise true while fewer than 4 width upgrades are
	/// installed, e.g. a count of 3 still allows one more, 4 does not.
	/// </summary>
	public static bool CanUpgradeWidth(GameItem ras)
	{
		if (ras == null || !ras.IsTag(RAS_TAG)) return false;
		return ras.GetTagReadonly(RAS_WIDTH_UPGRADE_COUNT_TAG).GetInt() < MAX_SIZE_UPGRADES;
	}

	public static bool CanUpgradeHeight(GameItem ras)
	{
		if (ras == null || !ras.IsTag(RAS_TAG)) return false;
		return ras.GetTagReadonly(RAS_HEIGHT_UPGRADE_COUNT_TAG).GetInt() < MAX_SIZE_UPGRADES;
	}

	public static bool CanUpgradePowerEfficiency(GameItem ras)
	{
		if (ras == null || !ras.IsTag(RAS_TAG)) return false;
		// Power efficiency allows up to 12 upgrades instead of 4.
		return ras.GetTagReadonly(RAS_POWER_UPGRADE_COUNT_TAG).GetInt() < MAX_POWER_UPGRADES;
	}

	/// <summary>
	/// Order matters: the count is raised first so ApplyTankSize and the power recompute inside
	/// ConsumeUpgradeItem both see the new value.
	/// </summary>
	public static void UpgradeWidth(GameItem ras, GameItem upgradeItem)
	{
		if (!CanUpgradeWidth(ras)) return;
		BumpCount(ras, RAS_WIDTH_UPGRADE_COUNT_TAG);
		ApplyTankSize(ras);
		ConsumeUpgradeItem(ras, upgradeItem);
	}

	public static void UpgradeHeight(GameItem ras, GameItem upgradeItem)
	{
		if (!CanUpgradeHeight(ras)) return;
		BumpCount(ras, RAS_HEIGHT_UPGRADE_COUNT_TAG);
		ApplyTankSize(ras);
		ConsumeUpgradeItem(ras, upgradeItem);
	}

	/// <summary>
	/// The tank shape does not depend on this count, so only power is recomputed, via
	/// ConsumeUpgradeItem.
	/// </summary>
	public static void UpgradePowerEfficiency(GameItem ras, GameItem upgradeItem)
	{
		if (!CanUpgradePowerEfficiency(ras)) return;
		BumpCount(ras, RAS_POWER_UPGRADE_COUNT_TAG);
		ConsumeUpgradeItem(ras, upgradeItem);
	}

	/// <summary>
	/// Reads the current value outside ModifyTag and writes value plus one inside it.
	/// </summary>
	private static void BumpCount(GameItem ras, string tag)
	{
		int count = ras.GetTagReadonly(tag).GetInt();
		ras.ModifyTag(tag, state => { state.SetInt(count + 1); });
	}

	/// <summary>
	/// Recomputes drawn power, then adds the upgrade item's value to the machine before the
	/// material is consumed and the ratchet sound plays.
	/// </summary>
	private static void ConsumeUpgradeItem(GameItem ras, GameItem upgradeItem)
	{
		UpdatePowerUsage(ras);
		ras.unitValue += upgradeItem.unitValue;
		StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
		EmporiumAudioPlayer.Instance.ratchet.Play();
	}

	/// <summary>
	/// Does nothing when no tank grid is found. Example: 2 width and 1 height upgrades give 8 + 2
	/// by 4 + 1, a 10 by 5 grid; the largest is 12 by 8. The grid, window and item are validated in
	/// that order after the reshape.
	/// </summary>
	public static void ApplyTankSize(GameItem ras)
	{
		GameGridInventory grid = GetTankGrid(ras);
		if (grid == null) return;
		int widthUpgrades = ras.GetTagReadonly(RAS_WIDTH_UPGRADE_COUNT_TAG).GetInt();
		int heightUpgrades = ras.GetTagReadonly(RAS_HEIGHT_UPGRADE_COUNT_TAG).GetInt();
		grid.SetShape(TANK_WIDTH + widthUpgrades, TANK_HEIGHT + heightUpgrades);
		grid.Validate();
		ras.contentWindow.Validate();
		ras.Validate();
	}

	/// <summary>
	/// Example: 2 width, 1 height and 3 power upgrades give 5 + 4 + 3 - 6 = 6. With no size
	/// upgrades and 12 power upgrades, 5 - 24 = -19 is raised to 1; the highest is 5 + 8 + 12 = 25.
	/// </summary>
	public static void UpdatePowerUsage(GameItem ras)
	{
		int widthUpgrades = ras.GetTagReadonly(RAS_WIDTH_UPGRADE_COUNT_TAG).GetInt();
		int heightUpgrades = ras.GetTagReadonly(RAS_HEIGHT_UPGRADE_COUNT_TAG).GetInt();
		int powerUpgrades = ras.GetTagReadonly(RAS_POWER_UPGRADE_COUNT_TAG).GetInt();
		int total = POWER_USE + widthUpgrades * WIDTH_UPGRADE_POWER_INCREASE
			+ heightUpgrades * HEIGHT_UPGRADE_POWER_INCREASE
			- powerUpgrades * POWER_UPGRADE_REDUCTION;
		if (total < MIN_POWER_USE) total = MIN_POWER_USE;
		ras.ModifyTag("machinery_drawn_power", state => { state.Enable().SetInt(total); });
	}

	public static GameGridInventory GetTankGrid(GameItem machine) => MachineHelper.GetBodyStorage(machine, COL_TANK) as GameGridInventory;

	public static GameSlotInventory GetWaterSlot(GameItem machine) => MachineHelper.GetBodyStorage(machine, COL_WATER) as GameSlotInventory;

	/// <summary>
	/// Finds the first slot inventory among the dispenser grid's children, skipping the blend
	/// button; null if the panel is not a grid.
	/// </summary>
	public static GameSlotInventory GetDispenserSlot(GameItem machine) => (MachineHelper.GetBodyStorage(machine, COL_DISPENSER) as GridPixelElement)?.children.Find(n => n is GameSlotInventory) as GameSlotInventory;

	public static GameSlotInventory GetButcherSlot(GameItem machine) => (MachineHelper.GetBodyStorage(machine, COL_BUTCHER) as GridPixelElement)?.children.Find(n => n is GameSlotInventory) as GameSlotInventory;

	public static GridPixelElement GetFilterGrid(GameItem machine) => MachineHelper.GetBodyStorage(machine, COL_FILTERS) as GridPixelElement;

	/// <summary>
	/// False when the slot is empty, missing, or its tank holds zero volume.
	/// </summary>
	public static bool HasWater(GameItem machine)
	{
		GameItem waterTank = GetWaterSlot(machine)?.childItem;
		return waterTank != null && WaterHelper.GetTotalVolume(waterTank) > 0;
	}

	public static bool HasLiveStock(GameItem machine)
	{
		GameGridInventory grid = GetTankGrid(machine);
		return grid != null && grid.childItems.Exists(AquacultureHelper.IsLiveStock);
	}

	/// <summary>
	/// Both conditions gate the cycle's power draw in CreateRAS.
	/// </summary>
	public static bool IsWorthRunning(GameItem machine) => HasWater(machine) && HasLiveStock(machine);

	/// <summary>
	/// Counts single fish or fish groups, which decide the full sprite; this is a separate check
	/// from HasLiveStock.
	/// </summary>
	public static bool HasFish(GameItem machine)
	{
		GameGridInventory grid = GetTankGrid(machine);
		return grid != null && grid.childItems.Exists(f => AquacultureHelper.IsFish(f) || AquacultureHelper.IsGroup(f));
	}

	/// <summary>
	/// Acts only when the tank sits directly in the water slot of a machine with the machine tag; a
	/// tank elsewhere is ignored.
	/// </summary>
	public static void OnWaterTankLiquidChanged(GameItem tank)
	{
		if (tank == null || !tank.IsTag(RAS_WATER_TANK_TAG)) return;
		GameItem machine = tank.parentInventory?.GetParentItem();
		if (machine == null || !machine.IsTag(RAS_TAG) || GetWaterSlot(machine)?.childItem != tank) return;
		UpdateSprite(machine);
	}

	public static void UpdateSprite(GameItem machine)
	{
		// No water gives the dry sprite whatever the stock; water with fish gives the full sprite,
		// water alone the plain water sprite.
		string sprite = !HasWater(machine) ? SPRITE_DRY : (HasFish(machine) ? SPRITE_FULL : SPRITE_WATER);
		// Returns early when sprite and atlas already match, so the frequent hooks do not reset
		// the sprite and shape needlessly.
		if (machine.spritePath == sprite && machine.spriteAtlasPath == "Items/items_aquaculture") return;
		machine.SetSpriteAndShape("Items/items_aquaculture", sprite);
	}

	/// <summary>
	/// Returns 0 when the filter grid is missing; otherwise counts occupied cells among the four
	/// positions laid out in CreateRAS.
	/// </summary>
	public static int GetInstalledFilterCount(GameItem machine)
	{
		GridPixelElement grid = GetFilterGrid(machine);
		if (grid == null) return 0;
		int count = 0;
		for (int i = 0; i < 4; ++i)
		{
			GameSlotInventory slot = grid.GetElement(i % 4, i / 4) as GameSlotInventory;
			if (slot != null && slot.childItem != null) count++;
		}
		return count;
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		// Non-machine items add nothing; without a tank, water and waste lines are replaced by one
		// red line.
		if (!item.IsTag(RAS_TAG)) return;

		GameGridInventory grid = GetTankGrid(item);
		GameSlotInventory waterSlot = GetWaterSlot(item);
		GameItem waterTank = waterSlot?.childItem;

		builder.AddLine(" ");

		if (waterTank == null)
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_ras_no_water_tank"), true, RenderHandler.ColorPalette.LightRed);
		}
		else
		{
			int curMl = AquacultureHelper.GetWaterMl(waterTank);
			int needMl = AquacultureHelper.GetTotalWaterNeedMl(grid);
			float wastePercent = AquacultureHelper.GetWastePercent(waterTank);
			// Green when nothing is needed or the need is met, yellow from half the need, red
			// below. Example: need 1000 ml, 600 ml is yellow, 400 ml red.
			RenderHandler.ColorPalette waterColor = (needMl == 0 || curMl >= needMl) ? RenderHandler.ColorPalette.LightGreen
				: (curMl >= needMl * 0.5f ? RenderHandler.ColorPalette.Yellow : RenderHandler.ColorPalette.LightRed);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_ras_water", curMl, needMl), true, waterColor);

			// Below 3 percent green, below 8 yellow, otherwise red; the value is shown with one
			// decimal.
			RenderHandler.ColorPalette wasteColor = wastePercent < 3f ? RenderHandler.ColorPalette.LightGreen
				: (wastePercent < 8f ? RenderHandler.ColorPalette.Yellow : RenderHandler.ColorPalette.LightRed);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_ras_waste", wastePercent.ToString("0.0")), true, wasteColor);
		}

		if (grid != null)
		{
			int liveCount = 0;
			int carcassCount = 0;
			// Items that are neither live stock nor carcasses count toward neither total.
			foreach (GameItem child in grid.childItems)
			{
				if (AquacultureHelper.IsLiveStock(child)) liveCount++;
				else if (AquacultureHelper.IsCarcass(child)) carcassCount++;
			}
			// The dead-stock wording and yellow are used only when at least one carcass is
			// present.
			builder.AddLine(carcassCount > 0
				? LocHelper.GetLocalizedMechanic("mech_ras_stock_dead", liveCount, carcassCount)
				: LocHelper.GetLocalizedMechanic("mech_ras_stock", liveCount),
				true, carcassCount > 0 ? RenderHandler.ColorPalette.Yellow : RenderHandler.ColorPalette.LightGreen);
			int powerOutput = AquacultureHelper.GetTankPowerOutput(grid);
			// The power line appears only when the tank's output is above zero.
			if (powerOutput > 0)
			{
				builder.AddLine(LocHelper.GetLocalizedMechanic("mech_ras_eel_power", powerOutput), true, RenderHandler.ColorPalette.LightBlue);
			}
		}

		MachineFeedDispenser.CreateSlottedTooltip(builder, GetDispenserSlot(item)?.childItem);

		int widthUpgrades = item.GetTagReadonly(RAS_WIDTH_UPGRADE_COUNT_TAG).GetInt();
		int heightUpgrades = item.GetTagReadonly(RAS_HEIGHT_UPGRADE_COUNT_TAG).GetInt();
		int powerUpgrades = item.GetTagReadonly(RAS_POWER_UPGRADE_COUNT_TAG).GetInt();

		builder.AddLine(" ");
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_header"), true, RenderHandler.ColorPalette.LightCyan);
		// Upgrade lines reuse the fridge strings, naming scrap metal for width, metal ingot for
		// height and electronic for efficiency, each with its installed count and cap.
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_storage",
			LocHelper.GetLocalizedItem("item_scrap_metal_name"), widthUpgrades, MAX_SIZE_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_storage",
			LocHelper.GetLocalizedItem("item_metal_ingot_name"), heightUpgrades, MAX_SIZE_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_efficiency",
			LocHelper.GetLocalizedItem("item_common_electronic_name"), powerUpgrades, MAX_POWER_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
	}

	private const string SPRITE_DRY = "ras_empty";
	private const string SPRITE_WATER = "ras";
	private const string SPRITE_FULL = "ras_full";
	private const string SPRITE_TANK = "ras_tank";

	public const string RAS_TAG = "RAS_TAG";
	public const string RAS_TANK_GRID_TAG = "RAS_TANK_GRID_TAG";
	public const string RAS_FILTER_SLOT_TAG = "RAS_FILTER_SLOT_TAG";
	public const string RAS_WATER_TANK_TAG = "RAS_WATER_TANK_TAG";
	public const int POWER_USE = 5;
	public const int FILTER_SLOT_COUNT = 4;
	public const int TANK_WIDTH = 8;
	public const int TANK_HEIGHT = 4;

	public const string RAS_WIDTH_UPGRADE_COUNT_TAG = "RAS_WIDTH_UPGRADE_COUNT_TAG";
	public const string RAS_HEIGHT_UPGRADE_COUNT_TAG = "RAS_HEIGHT_UPGRADE_COUNT_TAG";
	public const string RAS_POWER_UPGRADE_COUNT_TAG = "RAS_POWER_UPGRADE_COUNT_TAG";
	public const int MAX_SIZE_UPGRADES = 4;
	public const int MAX_POWER_UPGRADES = 12;
	public const int WIDTH_UPGRADE_POWER_INCREASE = 2;
	public const int HEIGHT_UPGRADE_POWER_INCREASE = 3;
	public const int POWER_UPGRADE_REDUCTION = 2;
	public const int MIN_POWER_USE = 1;

	public const int WATER_TANK_CAPACITY_ML = 12000;

	/// <summary>
	/// Panel indices passed to MachineHelper.GetBodyStorage; they follow the order of the panels
	/// given to CreateMachineryWindow.
	/// </summary>
	private const int COL_BATTERY = 0;
	private const int COL_WATER = 1;
	private const int COL_FILTERS = 2;
	private const int COL_DISPENSER = 3;
	private const int COL_TANK = 4;
	private const int COL_BUTCHER = 5;

	private const int FILTER_GRID_COLUMNS = 4;
}
