/*
 * Builds loot for rooms, containers and raiders as Drops objects, each holding guaranteed tables
 * and weighted tables of item factories that GetDrops walks to produce GameItems. The static
 * Get*Drop methods assemble those tables, either inline with AddDrop weights or from
 * DropTableDirectory presets sized by DropTableSize. The Full* helpers build pre-filled containers
 * by pushing items through GraphUtils.TryAcceptAll. Building a Drops only sets up tables: AddDrop
 * lambdas create items at each GetDrops call, while AddAlways items are created once at build time
 * and that same object is returned by every call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps one lab loot setup as instance state, reached through Instance; the static members instead
/// build a new Drops on each call.
/// </summary>
public class DropDirectory : object
{
	/// <summary>
	/// Lab loot: the default empty guaranteed table plus LabDropTableProba, which the constructor
	/// fills with five rolls over cash and injector.
	/// </summary>
	public Drops LabDrops = new Drops();
	DropTable LabDropTableProba = new DropTable();
	/// <summary>
	/// Unlike entries added through AddDrop, these factories use their argument: the number from
	/// GetQuantity becomes the stack size through SetStack.
	/// </summary>
	DropTableItem cash = new DropTableItem();
	DropTableItem injector = new DropTableItem();

	public DropDirectory()
	{
		this.cash.dropFunction = (int num) => { return DirectoryMaster.Item("coin", true).SetStack(num); };
		// Equal weights 5 and 5 total 10, so each of the five rolls lands in 0 to 9: 0 to 4 gives
		// coin and 5 to 9 gives red_injector.
		this.cash.weight = 5;

		this.injector.dropFunction = (int num) => { return DirectoryMaster.Item("red_injector", true).SetStack(num); };
		this.injector.weight = 5;

		// The table is added before it is filled; the list holds the same reference, so the
		// settings below still apply.
		LabDrops.probaTable.Add(LabDropTableProba);
		LabDropTableProba.tableCount = 5;
		LabDropTableProba.dropTableItems.Add(cash);
		LabDropTableProba.dropTableItems.Add(injector);
	}

	private static DropDirectory instance = null;
	private static readonly object padlock = new object();

	public static DropDirectory Instance
	{
		get
		{
			// Locking on every read stops two threads from each building an instance on first
			// access; later reads return the stored one.
			lock (padlock)
			{
				if (instance == null)
					instance = new DropDirectory();

				return instance;
			}
		}
	}

	/// <summary>
	/// Size presets passed to the DropTableDirectory and DropTableFournitureDirectory builders,
	/// valued 1 to 6 in the order shown.
	/// </summary>
	public enum DropTableSize
	{
		DESTITUTE = 1,
		POOR   = 2,
		MEDIOCRE   = 3,
		ADEQUAT   = 4,
		RICH   = 5,
		OPULENCE   = 6
	}


	public static Drops GetInfirmaryDrop()
	{
		Drops drops = new Drops();

		DropTable table1 = new DropTable();
		// The weights below sum to 50, so each of the six rolls gives red_injector 5/50 = 10% of
		// the time and purple_injector 1/50 = 2%; one item can come up on several rolls.
		table1.tableCount = 6;
		drops.probaTable.Add(table1);

		// table2 keeps isAlways false, so it is rolled like any weighted table; with one item of
		// weight 1 the roll is always 0 and water_fountain drops every time.
		DropTable table2 = new DropTable();
		table2.AddDrop(1, () => { return DirectoryMaster.Item("water_fountain", true); });
		drops.alwaysTable.Add(table2);

		table1.AddDrop(5, () => { return DirectoryMaster.Item("red_injector", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("turquoise_injector", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("black_injector", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("white_injector", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("blue_injector", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("blood_red_injector", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("purple_injector", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("large_purple_injector", true); });
		table1.AddDrop(2, () => { return DirectoryMaster.Item("birth_control_pill", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("bicarsole_pill", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("ocutol_pill", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("blood_bag", true); });
		// Helper-built items are made inside the lambda, so each pick gets a newly filled bottle.
		table1.AddDrop(1, () => { return FullOcutolPillBottle(); });
		table1.AddDrop(1, () => { return FullBicarsolePillBottle(); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("bandage_item", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("hemostatic_bandage_item", true); });
		table1.AddDrop(2, () => { return DirectoryMaster.Item("pill_bottle", true); });
		table1.AddDrop(2, () => { return DirectoryMaster.Item("pouch_injector", true); });
		table1.AddDrop(1, () => { return FirstAidPouchWithInjector(); });

		return drops;
	}

	public static Drops GetHallwayDrop()
	{
		Drops drops = new Drops();

		DropTable table1 = new DropTable();
		table1.tableCount = 1;
		// tableProba 10 gates the whole table: its one roll yields water_fountain only when
		// Random.Range(0, 100) returns 0 to 9, about one call in ten.
		table1.tableProba = 10;
		drops.probaTable.Add(table1);
		
		table1.AddDrop(1, () => { return DirectoryMaster.Item("water_fountain", true); });

		return drops;
	}
	
	public static Drops GetMedicalStorageRoomDrop()
	{
		Drops drops = new Drops();

		// AddAlways items are created here, once, and the guaranteed table returns these exact
		// objects on every GetDrops call on this Drops.
		drops.AddAlways(DirectoryMaster.Item("bandage_item", true));
		drops.AddAlways(DirectoryMaster.Item("bandage_item", true));
		drops.AddAlways(FullBicarsolePillBottle());
		drops.AddAlways(DirectoryMaster.Item("green_injector", true));
		
		DropTable table1 = DropTableDirectory.DropTableMedical(DropTableSize.ADEQUAT);
		drops.probaTable.Add(table1);

		return drops;
	}

	public static GameItem FirstAidPouchWithInjector()
	{
		GameItem gameItem1 = DirectoryMaster.Item("pouch_medical", true);
    	// The ?. skips the injector when the pouch has no slot for it; the pouch is returned
    	// either way.
    	gameItem1.TryFindOneValidInventorySlot(DirectoryMaster.Item("green_injector", true))?.TryAcceptOnce(-1);
    	
    	SlotMarker sm2 = gameItem1.TryFindOneValidInventorySlot(DirectoryMaster.Item("hemostatic_bandage_item", true));
		// Without a slot for the bandage the pouch is returned holding whatever the first step
		// placed.
		if (sm2 == null)
		{
			return gameItem1;
		}
		sm2.TryAcceptOnce(-1);

		return gameItem1;
	}

	public static GameItem FullBicarsolePillBottle()
	{
		GameItem gameItem2 = DirectoryMaster.Item("bicarsole_pill_bottle", true);
		// The bottle is returned whether or not TryAcceptAll took all seven pills, since its
		// result is ignored.
		GraphUtils.TryAcceptAll(gameItem2, DirectoryMaster.Item("bicarsole_pill", true).SetAmount(7));

		return gameItem2;
	}

	public static GameItem FullLunchBox()
	{
		// Items go in one after another, each TryAcceptAll working on the box as the call before
		// left it.
		GameItem gameItem = DirectoryMaster.Item("lunch_box", true);
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("soda_red", true));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("cat_bar", true));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("processed_juice", true).SetAmount(1));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("li_eat_snackbar", true));
		
		return gameItem;
	}

	public static GameItem FullOcutolPillBottle()
	{
		GameItem gameItem2 = DirectoryMaster.Item("ocutol_pill_bottle", true);
		GraphUtils.TryAcceptAll(gameItem2, DirectoryMaster.Item("ocutol_pill", true).SetAmount(7));

		return gameItem2;
	}
	
	public static GameItem FullFixalinPillBottle()
	{
		GameItem gameItem2 = DirectoryMaster.Item("fixalin_pill_bottle", true);
		GraphUtils.TryAcceptAll(gameItem2, DirectoryMaster.Item("fixalin_pill", true).SetAmount(7));

		return gameItem2;
	}
	
	public static GameItem FullBearPawBox()
	{
		GameItem gameItem = DirectoryMaster.Item("bear_paw_box", true);
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("bear_paw_cookie", true).SetAmount(8));

		return gameItem;
	}

	public static GameItem FullFirstAidBox()
	{
		GameItem gameItem = DirectoryMaster.Item("firstaid_box", true);
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("hemostatic_bandage_item", true).SetAmount(2));
		// A filled bicarsole bottle is built first and placed into the box as a single item.
		GraphUtils.TryAcceptAll(gameItem, FullBicarsolePillBottle());
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("green_injector", true).SetAmount(1));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("black_injector", true).SetAmount(1));

		return gameItem;
	}

	public static GameItem FullIndustrialFridge()
	{
		GameItem gameItem = DirectoryMaster.Item("industrial_fridge", true);
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("energy_credit", true));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("small_raw_meat", true).SetAmount(3));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("fat_meat", true).SetAmount(2));
		GraphUtils.TryAcceptAll(gameItem, DirectoryMaster.Item("raw_meat", true).SetAmount(1));

		return gameItem;
	}

	public static Drops GetKitchenDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = new DropTable();
		// Three weapons of weight 1 each, so each of the five rolls picks any one of them with a
		// one-in-three chance, on top of the food preset table.
		dropTable1.tableCount = 5;
		drops.probaTable.Add(dropTable1);

		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("kitchen_knife", true); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("kitchen_cleaver", true); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("pipe_weapon", true); });

		DropTable dropTable2 = DropTableDirectory.DropTableFood(DropTableSize.ADEQUAT);
		drops.probaTable.Add(dropTable2);

		return drops;
	}

	public static Drops GetPantryDrop()
	{
		Drops drops = new Drops();

		DropTable foodDropTable = DropTableDirectory.DropTableFood(DropTableSize.ADEQUAT);
		drops.probaTable.Add(foodDropTable);

		return drops;
	}
	
	public static Drops GetHydroponicDrop()
	{
		Drops drops = new Drops();

		DropTable hydroponicDropTable = DropTableDirectory.DropTableHydroponicItem(DropTableSize.ADEQUAT);
		drops.probaTable.Add(hydroponicDropTable);

		return drops;
	}
	
	public static Drops GetCanningRoomDrop()
	{
		Drops drops = new Drops();
		
		drops.AddAlways(DirectoryMaster.Item("steel_sheet", true).SetAmount(3));
		// These four guaranteed items, the filled fridge among them, are built now and shared by
		// every GetDrops call on the result.
		drops.AddAlways(DirectoryMaster.Item("automatic_meat_processor", true));
		drops.AddAlways(DirectoryMaster.Item("processed_meat", true).SetAmount(5));
		drops.AddAlways(FullIndustrialFridge());

		DropTable dropTable1 = new DropTable();
		// Weights 5, 5 and 1 sum to 11, so each of the two rolls gives energy_credit with chance
		// 1/11.
		dropTable1.tableCount = 2;
		drops.probaTable.Add(dropTable1);

		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("nuts_metal", true).SetAmount(3); });
		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("steel_sheet", true).SetAmount(3); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("energy_credit", true); });

		return drops;
	}
	
	public static Drops GetCafeteriaDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable2 = DropTableDirectory.DropTableFood(DropTableSize.ADEQUAT);
		drops.probaTable.Add(dropTable2);

		DropTable dropTable1 = new DropTable();
		// This table is rolled, not drained: isAlways stays false and tableCount is 1, so one roll
		// of 0 or 1 gives exactly one item, water_fountain on 0 and nutrition_paste_dispencer on
		// 1.
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("water_fountain", true); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("nutrition_paste_dispencer", true); });
		drops.alwaysTable.Add(dropTable1);

		return drops;
	}

	public static Drops GetWorkshopDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = new DropTable();
		// Weights 5, 2 and 5 total 12; each of the four rolls gives wrench_orange with chance
		// 2/12.
		dropTable1.tableCount = 4;
		drops.probaTable.Add(dropTable1);

		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("nuts_metal", true).SetAmount(3); });
		dropTable1.AddDrop(2, () => { return DirectoryMaster.Item("wrench_orange", true).SetAmount(1); });
		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("steel_sheet", true).SetAmount(3); });
		
		return drops;
	}
	
	public static Drops GetSupplyDepotDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = new DropTable();
		// Same items as the workshop, with the wrench at weight 1 for a total of 11, over five
		// rolls.
		dropTable1.tableCount = 5;
		drops.probaTable.Add(dropTable1);

		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("nuts_metal", true).SetAmount(3); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("wrench_orange", true).SetAmount(1); });
		dropTable1.AddDrop(5, () => { return DirectoryMaster.Item("steel_sheet", true).SetAmount(3); });
		
		return drops;
	}

	public static Drops GetBarackDrop()
	{
		Drops drops = new Drops();

		DropTable dropTableAmenities = null;
		// Each preset table is rolled on its own by GetDrops, so the results of the three tables
		// add together.
		dropTableAmenities = DropTableDirectory.DropTableAmenities(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableAmenities);

		DropTable dropTableMilitary1 = null;
		dropTableMilitary1 = DropTableDirectory.DropTableMilitary(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableMilitary1);

		DropTable dropTableEquipment = null;
		dropTableEquipment = DropTableDirectory.DropTableEquipment(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableEquipment);

		return drops;
	}
	
	public static Drops GetCrewQuarterDrop()
	{
		Drops drops = new Drops();

		DropTable dropTableAmenities = null;
		dropTableAmenities = DropTableDirectory.DropTableAmenities(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableAmenities);

		DropTable dropTableEquipment = null;
		dropTableEquipment = DropTableDirectory.DropTableEquipment(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableEquipment);

		DropTable dropTableMedical1 = null;
		dropTableMedical1 = DropTableDirectory.DropTableBasicMedical(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableMedical1);

		DropTable dropTableFood1 = null;
		dropTableFood1 = DropTableDirectory.DropTableFood(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableFood1);

		DropTable dropTableFourniture1 = null;
		// The furniture preset comes from DropTableFournitureDirectory, not DropTableDirectory.
		dropTableFourniture1 = DropTableFournitureDirectory.FournitureDropTableLivingQuarter(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableFourniture1);
		
		return drops;
	}


	public static Drops GetSecurityCheckpointDrop()
	{
		Drops drops = new Drops();

		DropTable dropTableMilitary1 = null;
		dropTableMilitary1 = DropTableDirectory.DropTableMilitary(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableMilitary1);

		DropTable dropTableMedical1 = null;
		dropTableMedical1 = DropTableDirectory.DropTableMedical(DropTableSize.POOR);
		drops.probaTable.Add(dropTableMedical1);

		DropTable dropTableFood1 = null;
		dropTableFood1 = DropTableDirectory.DropTableFood(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableFood1);

		DropTable dropTableEquipment1 = null;
		dropTableEquipment1 = DropTableDirectory.DropTableEquipment(DropTableSize.DESTITUTE);
		drops.probaTable.Add(dropTableEquipment1);

		return drops;
	}

	public static Drops GetArmoryDrop()
	{
		Drops drops = new Drops();

		DropTable dropTableMilitary = null;
		dropTableMilitary = DropTableDirectory.DropTableMilitary(DropTableSize.RICH);
		drops.probaTable.Add(dropTableMilitary);

		DropTable dropTableMedical1 = null;
		dropTableMedical1 = DropTableDirectory.DropTableMedical(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(dropTableMedical1);

		return drops;
	}
	
	public static Drops GetEngineeringDrop()
	{
		Drops drops = new Drops();

		DropTable drop_t1 = null;
		drop_t1 = DropTableDirectory.DropTableEngineering(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(drop_t1);

		return drops;
	}

	public static Drops GetPowerBayDrop()
	{
		Drops drops = new Drops();

		DropTable drop_t1 = null;
		drop_t1 = DropTableDirectory.DropTableEngineering(DropTableSize.POOR);
		drops.probaTable.Add(drop_t1);

		// The hub is filled while the Drops is built, so its batteries are rolled once; through
		// AddAlways every GetDrops on this result returns the same hub with the same contents.
		GameItem gameItem2 = DirectoryMaster.Item("battery_hub", true);

		List<GameItem> batteries = GetBatteryForStationBatteryHub();
		foreach (GameItem bat in batteries)
		{
			GraphUtils.TryAcceptAll(gameItem2, bat);
		}
		drops.AddAlways(gameItem2);

		drops.AddAlways(DirectoryMaster.Item("power_analyser", true));

		return drops;
	}

	public static Drops GetEntranceDrop()
	{
		Drops drops = new Drops();

		// One guaranteed lunch box, filled once when this Drops is built.
		drops.AddAlways(FullLunchBox());

		return drops;
	}

	public static Drops GetMedbayDrop()
	{
		Drops drops = new Drops();

		DropTable foodDropTable = null;
		// The table comes from the medical preset; the water fountain table below drops every time
		// because its one weight-1 item always matches the roll of 0.
		foodDropTable = DropTableDirectory.DropTableMedical(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(foodDropTable);

		DropTable table2 = new DropTable();
		table2.AddDrop(1, () => { return DirectoryMaster.Item("water_fountain", true); });
		drops.alwaysTable.Add(table2);

		return drops;
	}

	public static Drops GetOperationTheaterDrop()
	{
		Drops drops = new Drops();

		DropTable foodDropTable = null;
		foodDropTable = DropTableDirectory.DropTableMedical(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(foodDropTable);

		return drops;
	}
	
	public static Drops GetBridgeDrop()
	{
		Drops drops = new Drops();

		DropTable drop_t1 = null;
		drop_t1 = DropTableDirectory.DropTableValuable(DropTableSize.DESTITUTE);
		drops.probaTable.Add(drop_t1);
		
		DropTable drop_t2 = null;
		drop_t2 = DropTableDirectory.DropTableFood(DropTableSize.DESTITUTE);
		drops.probaTable.Add(drop_t2);
		
		DropTable drop_t3 = null;
		drop_t3 = DropTableDirectory.DropTableMilitary(DropTableSize.DESTITUTE);
		drops.probaTable.Add(drop_t3);

		return drops;
	}

	public static Drops GetLabMedicalDrop()
	{
		Drops drops = new Drops();

		DropTable drop_t1 = null;
		drop_t1 = DropTableDirectory.DropTableMedicalRare(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(drop_t1);

		return drops;
	}
	public static Drops GetLabDefenseDrop()
	{
		Drops drops = new Drops();

		DropTable drop_t1 = null;
		drop_t1 = DropTableDirectory.DropTableMilitary(DropTableSize.MEDIOCRE);
		drops.probaTable.Add(drop_t1);

		return drops;
	}

	
	public static Drops GetLabDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = null;
		dropTable1 = DropTableDirectory.DropTableHydroponicItem(DropTableSize.POOR);
		drops.probaTable.Add(dropTable1);
		
		DropTable dropTable2 = null;
		dropTable2 = DropTableDirectory.DropTableModule(DropTableSize.POOR);
		drops.probaTable.Add(dropTable2);
		
		DropTable dropTable3 = null;
		dropTable3 = DropTableDirectory.DropTableValuable(DropTableSize.POOR);
		drops.probaTable.Add(dropTable3);

		return drops;
	}

	public static Drops GetFreezerRoomDrop()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = new DropTable();
		dropTable1.tableCount = 4;
		drops.probaTable.Add(dropTable1);
		
		// Weights 7, 7, 2 and 1 total 17, so kitchen_cleaver comes up 1 time in 17 on each of the
		// four rolls.
		dropTable1.AddDrop(7, () => { return DirectoryMaster.Item("small_raw_meat", true); });
		dropTable1.AddDrop(7, () => { return DirectoryMaster.Item("raw_meat", true); });
		dropTable1.AddDrop(2, () => { return DirectoryMaster.Item("beis_icecream", true); });
		dropTable1.AddDrop(1, () => { return DirectoryMaster.Item("kitchen_cleaver", true); });

		return drops;
	}

	public static List<GameItem> GetBatteryForStationBatteryHub()
	{
		Drops drops = new Drops();

		DropTable dropTable1 = new DropTable();
		// The number of rolls is itself random, taken from RNG.GetRandomInt(1, 4).
		dropTable1.tableCount = RNG.GetRandomInt(1, 4);
		drops.probaTable.Add(dropTable1);

		// Weights 49, 49 and 2 total 100, so each roll gives energy_credit_breeder 2% of the time.
		dropTable1.AddDrop(49, () => { return DirectoryMaster.Item("energy_credit", true); });
		dropTable1.AddDrop(49, () => { return DirectoryMaster.Item("energy_credit_counterfeit", true); });
		dropTable1.AddDrop(2, () => { return DirectoryMaster.Item("energy_credit_breeder", true); });

		// The Drops is used only to roll here: its default guaranteed table is empty, so the list
		// holds just the rolled credits.
		List<GameItem> gameItems = drops.GetDrops();

		foreach (GameItem gameItem in gameItems)
		{
			// Each credit goes through PowerHelper.RandomizedEnergyCredit before the list is
			// returned.
			PowerHelper.RandomizedEnergyCredit(gameItem);
		}

		return gameItems;
	}

	public static Drops GetRaiderDrop(int tableCount = 1)
   {
		Drops drops = new Drops();

		DropTable table1 = new DropTable();
		// tableCount sets the number of rolls; 0 or a negative value runs no rolls and the table
		// drops nothing.
		table1.tableCount = tableCount;
		drops.probaTable.Add(table1);

		// The weights total 65, so a weight-5 item comes up about 7.7% of the time per roll and a
		// weight-1 item about 1.5%.
		table1.AddDrop(5, () => { return DirectoryMaster.Item("soda_red", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("bottled_water", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("small_bottled_water", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("bottled_water_premium", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("processed_milk", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("processed_juice", true); });
		table1.AddDrop(3, () => { return DirectoryMaster.Item("pack_rib_sandwich", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("cat_bar", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("bear_paw_cookie", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("nutrifruit", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("cup_noodle", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("box_tampon", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("packet_red_cigarette", true); });
		table1.AddDrop(5, () => { return DirectoryMaster.Item("packet_black_cigarette", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("pack_condom", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("energy_credit", true); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("armor_lining", true); });
		table1.AddDrop(1, () => { return FullBearPawBox(); });
		table1.AddDrop(1, () => { return DirectoryMaster.Item("canteen", true); });

		return drops;
   }
}

/// <summary>
/// GetDrops reads alwaysTable first and probaTable second, so guaranteed results come first in the
/// returned list.
/// </summary>
public class Drops : object
{
	public List<DropTable> alwaysTable{get;set;}
	public List<DropTable> probaTable{get;set;}
	public List<int> neverTable{get;set;}


	public Drops()
	{
		this.probaTable = new List<DropTable>();
		this.alwaysTable = new List<DropTable>();

		// Index 0 is the only table here with isAlways set, and AddAlways writes into it; tables
		// added to alwaysTable later keep isAlways false and are rolled.
		DropTable dropTable1 = new DropTable();
		dropTable1.isAlways = true;
		this.alwaysTable.Add(dropTable1);
	}

	public void AddAlways(GameItem item)
	{
		// The lambda captures the item object, so this same instance is handed out on each
		// GetDrops call, and the quantity argument is ignored.
		this.alwaysTable[0].AddDrop(1, () => { return item; });
	}

	/// <summary>
	/// Each call rolls again, so two calls on one Drops can give different weighted results.
	/// </summary>
	public List<GameItem> GetDrops()
	{
		List<GameItem> gameItemList = new List<GameItem>();

		foreach (DropTable dropTable1 in alwaysTable)
		{
			List<GameItem> list1 = dropTable1.GetDropped();
			gameItemList.AddRange(list1);
		}

		foreach(DropTable dropTable1 in probaTable)
		{
			List<GameItem> list1 = dropTable1.GetDropped();
			gameItemList.AddRange(list1);
		}

		return gameItemList;
	}
}

/// <summary>
/// Weighted loot table: in rolled mode each of tableCount rolls picks one entry with chance weight
/// divided by total weight; in isAlways mode every entry drops once.
/// </summary>
public class DropTable : object
{
	/// <summary>
	/// How many time is the drops rolled
	/// </summary>
	public int tableCount{get;set;}
	/// <summary>
	/// The probability that this drop table is being dropped
	/// </summary>
	public int tableProba{get;set;}
	/// <summary>
	/// The list of rolled number this is rolled iff drop table weight is higher
	/// </summary>
	public List<int> rolls{get;set;}
	/// <summary>
	/// A list of Drop that maybe pull
	/// </summary>
	public List<DropTableItem> dropTableItems{get;set;}

	/// <summary>
	/// Holds the sum from the last GetSum call; -1 until GetSum first runs.
	/// </summary>
	public int totalWeight = -1;
	public bool isAlways = false;

	public DropTable()
	{
		this.tableCount = 1;
		this.tableProba = 100;
		this.rolls = new List<int>();
		this.dropTableItems = new List<DropTableItem>();
		this.isAlways = false;
	}

	/// <summary>
	/// Zero-weight entries add nothing here and are never picked by GetDroppedProba.
	/// </summary>
	public int GetSum()
	{
		int total = 0;
		foreach (DropTableItem drop in this.dropTableItems)
		{
			total += drop.weight;
		}

		this.totalWeight = total;
		return total;
	}

	protected List<GameItem> GetDroppedAlways()
	{
		List<GameItem> dropList = new List<GameItem>();

		foreach(DropTableItem dropTableItem1 in this.dropTableItems)
		{
			// Every entry drops exactly once, in list order, with GetQuantity passed to its
			// factory; weights are not read.
			dropList.Add(dropTableItem1.dropFunction(dropTableItem1.GetQuantity()));
		}
		return dropList;
	}

	public List<GameItem> GetDropped()
	{
		if(this.isAlways)
		{
			return GetDroppedAlways();
		}
		else
		{
			return GetDroppedProba();
		}
	}


	protected List<GameItem> GetDroppedProba()
	{
		List<GameItem> dropList = new List<GameItem>();

		// The sum is recomputed on each call, so entries added after earlier rolls take part.
		int totalWeight = this.GetSum();

		// rolls only holds this call's draws, and they are drawn before the tableProba gate, which
		// passes outright at 100, otherwise when Random.Range(0, 100) is below tableProba, and
		// never at 0 or less.
		this.rolls.Clear();
		// Get a list of how many drop is rolled
		for (int i = 0; i < tableCount; i++)
		{
			// Random.Range with int bounds excludes the upper bound, so each roll falls in 0 to
			// totalWeight - 1; with no entries nothing can match and nothing drops.
			this.rolls.Add(UnityEngine.Random.Range(0, totalWeight));
		}

		//Get Drops
		if(this.tableProba == 100 || UnityEngine.Random.Range(0, 100) < this.tableProba)
		{
			foreach(var roll in this.rolls)
			{
				int current = 0;
				foreach (DropTableItem drop in dropTableItems)
				{
					// Cumulative search: with weights 5 and 5, a roll of 7 fails 7 < 5, current
					// becomes 5, then 7 < 10 picks the second entry; break keeps it to one item
					// per roll.
					if(roll < drop.weight + current)
					{
						dropList.Add(drop.dropFunction(drop.GetQuantity()));
						break;
					}
					else
					{
						current+=drop.weight;
					}
				}
			}
		}
		
		return dropList;
	}

	public void AddDrop(int weigth, Func<GameItem> itemFunction)
	{
		DropTableItem dropTableItem = new DropTableItem();
		// The wrapper drops the quantity argument, so AddDrop entries give whatever itemFunction
		// returns, with itemFunction run on each pick.
		dropTableItem.dropFunction = (int num) => {return itemFunction();};
		dropTableItem.weight = weigth;
		this.dropTableItems.Add(dropTableItem);
	}
}
