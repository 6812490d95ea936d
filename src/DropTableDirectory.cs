/*
 * Builds loot tables for food, military gear, medicine, currency, modules, amenities, equipment
 * and hydroponics, with one static factory per category. Each factory creates a new DropTable and
 * sets tableCount from the DropTableSize argument; for some sizes it also sets tableProba. It then
 * registers entries through AddDrop, each as a number paired with a lambda that produces the item.
 * The lambdas run DirectoryMaster.Item or a DropDirectory helper only when the table invokes them,
 * so nothing is looked up while the table is built. No state is shared between calls, and every
 * call returns a fresh table.
 */
using Unity.Mathematics;
using UnityEngine;

public class DropTableDirectory
{
	/// <summary>
	/// tableCount rises 1, 1, 2, 4, 6 from DESTITUTE to RICH, and only DESTITUTE also sets
	/// tableProba, to 50. A size outside these five values leaves both fields at whatever the
	/// DropTable constructor gives them.
	/// </summary>
	public static DropTable DropTableFood(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 6;
		}


		// The 24 entries' first arguments sum to 91. A 5 entry such as soda_red holds 5/91 of that
		// total, about 5.5%, while a 1 entry like bottled_water_premium holds about 1.1%.
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("processed_milk"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("processed_juice"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("soda_red"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("large_soda"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("energy_drink"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("burger"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("pack_rib_sandwich"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("processed_meat"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("bottled_water"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("small_bottled_water"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("bottled_water_premium"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("peanut_butter_homemade"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("peanut_butter_green"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("box_cereal"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("cat_bar"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("nutrifruit_packaged"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("nutrichips"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("galaxy_blend"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("cup_noodle"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("bear_paw_cookie"));
		// Unlike its neighbours, this entry calls DropDirectory.FullBearPawBox rather than looking
		// up an id with DirectoryMaster.Item, so what it returns is decided there.
		newDropTable.AddDrop(1, () => DropDirectory.FullBearPawBox());
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("box_tea_bag"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("bottle_hot_sauce"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("water_tank"));

		return newDropTable;
	}

	/// <summary>
	/// Keeps the food table's DESTITUTE and POOR settings but tops out lower, with tableCount 3 for
	/// ADEQUAT and 4 for RICH.
	/// </summary>
	public static DropTable DropTableMilitary(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 4;
		}


		// Blank lines group the entries into grenades, bags, blades, receivers, armor and two
		// single items. The first arguments total 317, so each grenade at 30 holds about 9.5% and
		// armor_titan10s at 1 about 0.3%.
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("frag_grenade"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("smoke_grenade"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("flashbang_grenade"));
		newDropTable.AddDrop(20, () => DirectoryMaster.Item("mirage_generator"));

		// These bag entries repeat items from DropTableEquipment, but here backpack_large and its
		// two variants get 12 rather than the 6 used there.
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_small"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_small_modular"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("satchel"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium_military"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium_modular"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_large"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_large_military"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_large_modular"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_hydration"));

		newDropTable.AddDrop(12, () => DirectoryMaster.Item("combat_knife"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("combat_machete"));

		newDropTable.AddDrop(5, () => DirectoryMaster.Item("glock_receiver"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("mp9_receiver"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("ump_receiver"));

		newDropTable.AddDrop(2, () => DirectoryMaster.Item("armor_titan9"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("armor_titan10"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("armor_titan10l"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("armor_titan10h"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("armor_titan10s"));

		newDropTable.AddDrop(12, () => DirectoryMaster.Item("tac_entry_device"));

		newDropTable.AddDrop(25, () => DirectoryMaster.Item("c4"));
        

		return newDropTable;
	}

	/// <summary>
	/// Never sets tableProba for any size. Its counts run 1, 2, 3, 5, 7, reaching 7 at RICH, a peak
	/// matched only by the hydroponic table.
	/// </summary>
	public static DropTable DropTableMedical(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 5;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 7;
		}


		// The first arguments total 79. The two bandage entries at 10 hold about 12.7% each, while
		// large_purple_injector and FirstAidPouchWithInjector at 1 hold about 1.3% each.
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("red_injector"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("turquoise_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("black_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("white_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("blue_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("blood_red_injector"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("purple_injector"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("large_purple_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("birth_control_pill"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("bicarsole_pill"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("ocutol_pill"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("fixalin_pill"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("smelling_salt"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("blood_bag"));
		// These three entries and the FirstAidPouchWithInjector entry go through DropDirectory
		// helpers instead of a direct id lookup.
		newDropTable.AddDrop(2, () => DropDirectory.FullOcutolPillBottle());
		newDropTable.AddDrop(2, () => DropDirectory.FullBicarsolePillBottle());
		newDropTable.AddDrop(2, () => DropDirectory.FullFixalinPillBottle());
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("pill_bottle"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("bandage_item"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("hemostatic_bandage_item"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("pouch_injector"));
		newDropTable.AddDrop(1, () => DropDirectory.FirstAidPouchWithInjector());

		return newDropTable;
	}


	/// <summary>
	/// Carries only the injectors, blood_bag and the three full pill bottle helpers from
	/// DropTableMedical, with the same numbers, and leaves out the loose pills, salts, bandages and
	/// pouches. Its counts run 1 to 5.
	/// </summary>
	public static DropTable DropTableMedicalRare(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 5;
		}


		// With the cheaper entries gone the first arguments total 31, so red_injector's 4 is about
		// 12.9% here against about 5.1% in the full medical table.
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("red_injector"));
		newDropTable.AddDrop(4, () => DirectoryMaster.Item("turquoise_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("black_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("white_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("blue_injector"));
		newDropTable.AddDrop(3, () => DirectoryMaster.Item("blood_red_injector"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("purple_injector"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("large_purple_injector"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("blood_bag"));
		newDropTable.AddDrop(2, () => DropDirectory.FullOcutolPillBottle());
		newDropTable.AddDrop(2, () => DropDirectory.FullBicarsolePillBottle());
		newDropTable.AddDrop(2, () => DropDirectory.FullFixalinPillBottle());

		return newDropTable;
	}

	/// <summary>
	/// Uses the same size settings as the military table: counts 1, 1, 2, 3, 4, with tableProba 50
	/// only for DESTITUTE.
	/// </summary>
	public static DropTable DropTableValuable(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 4;
		}



		// The three numbers sum to 181, so energy_credit_breeder's 1 is about 0.55% of the total
		// against about 55% for energy_credit.
		newDropTable.AddDrop(100, () => DirectoryMaster.Item("energy_credit"));
		newDropTable.AddDrop(80, () => DirectoryMaster.Item("energy_credit_counterfeit"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("energy_credit_breeder"));
		
		return newDropTable;
	}

	/// <summary>
	/// Shares the lowest size settings in this file with the equipment table. DESTITUTE sets
	/// tableProba 25 and POOR sets 50, both with a count of one, and RICH only reaches 3.
	/// </summary>
	public static DropTable DropTableModule(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 25;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 3;
		}


		// All four modules carry the same 30, so each is a quarter of the 120 total;
		// DropTableEngineering repeats these four entries unchanged.
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_performance"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_efficiancy"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_overclock"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_eco"));

		return newDropTable;
	}



	/// <summary>
	/// Uses the military size settings. It combines the valuable table's credit entries, with
	/// counterfeit raised from 80 to 100, with fuel, cigarettes and the four module entries.
	/// </summary>
	public static DropTable DropTableEngineering(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 4;
		}


		// The first arguments total 471, so energy_credit_breeder at 1 is about 0.2% and each
		// module at 30 about 6.4%.
		newDropTable.AddDrop(100, () => DirectoryMaster.Item("energy_credit"));
		newDropTable.AddDrop(100, () => DirectoryMaster.Item("energy_credit_counterfeit"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("energy_credit_breeder"));
		// SetUnitCount is called inside the lambda, so RNG.GetRandomInt(3, 13) is rolled anew each
		// time this entry's lambda runs rather than once when the table is built.
		newDropTable.AddDrop(50, () => DirectoryMaster.Item("exotic_fuel").SetUnitCount(RNG.GetRandomInt(3, 13)));
		newDropTable.AddDrop(50, () => DirectoryMaster.Item("packet_black_cigarette"));
		newDropTable.AddDrop(50, () => DirectoryMaster.Item("packet_red_cigarette"));

		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_performance"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_efficiancy"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_overclock"));
		newDropTable.AddDrop(30, () => DirectoryMaster.Item("equipement_module_eco"));

		return newDropTable;

	}

	/// <summary>
	/// Has no tableProba branch, and its counts go 1, 2, 3, 4, 6 from DESTITUTE to RICH.
	/// </summary>
	public static DropTable DropTableAmenities(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 6;
		}


		// Nine entries at 5, canteen and lockpicks at 1 and bedsheet at 6 total 53, so each
		// single-weight item is about 1.9% of it.
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("box_tampon"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("packet_red_cigarette"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("packet_black_cigarette"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("pack_condom"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("toothpaste"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("shampoo"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("soap"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("toilet_paper"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("paper_towel"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("canteen"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("lockpicks"));
		newDropTable.AddDrop(6, () => DirectoryMaster.Item("bedsheet"));
		

		return newDropTable;
	}

	/// <summary>
	/// Mirrors the module table's size settings, including tableProba 25 at DESTITUTE and 50 at
	/// POOR.
	/// </summary>
	public static DropTable DropTableEquipment(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 25;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 3;
		}


		// The total is 150: the three large backpacks at 6 hold 4% each and every other entry at
		// 12 holds 8%.
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_small"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_small_modular"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("satchel"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium_military"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("backpack_medium_modular"));
		newDropTable.AddDrop(6, () => DirectoryMaster.Item("backpack_large"));
		newDropTable.AddDrop(6, () => DirectoryMaster.Item("backpack_large_military"));
		newDropTable.AddDrop(6, () => DirectoryMaster.Item("backpack_large_modular"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_injector"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_medical"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_general"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_general_large"));
		newDropTable.AddDrop(12, () => DirectoryMaster.Item("pouch_hydration"));

		return newDropTable;
	}



	/// <summary>
	/// Uses the military size settings and a five-entry list whose first arguments sum to 21. Among
	/// these tables, green_injector appears only here.
	/// </summary>
	public static DropTable DropTableBasicMedical(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
			newDropTable.tableProba = 50;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 4;
		}


		newDropTable.AddDrop(4, () => DirectoryMaster.Item("green_injector"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("bicarsole_pill"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("bandage_item"));
		newDropTable.AddDrop(5, () => DirectoryMaster.Item("hemostatic_bandage_item"));
		newDropTable.AddDrop(2, () => DirectoryMaster.Item("smelling_salt"));

		return newDropTable;
	}

	/// <summary>
	/// Starts at tableCount 3 even for DESTITUTE, the highest floor in this file, and climbs by one
	/// per size to 7.
	/// </summary>
	public static DropTable DropTableHydroponicItem(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 5;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 6;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 7;
		}



		// The five plant and seed entries at 10 and water_tank at 1 total 51, so water_tank is
		// about 2% of it.
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("nutrifruit"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("nutrifruit_seed"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("kotton_plant"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("lifeweed"));
		newDropTable.AddDrop(10, () => DirectoryMaster.Item("lifeweed_seed"));
		newDropTable.AddDrop(1, () => DirectoryMaster.Item("water_tank"));

		return newDropTable;
	}


	/// <summary>
	/// Sets tableCount to 1 through 5 by size but registers no entries, so callers receive a table
	/// with nothing added.
	/// </summary>
	public static DropTable DropTableExemple(DropDirectory.DropTableSize size)
	{
		DropTable newDropTable = new DropTable();

		if (size == DropDirectory.DropTableSize.DESTITUTE)
		{
			newDropTable.tableCount = 1;
		}
		else if (size == DropDirectory.DropTableSize.POOR)
		{
			newDropTable.tableCount = 2;
		}
		else if (size == DropDirectory.DropTableSize.MEDIOCRE)
		{
			newDropTable.tableCount = 3;
		}
		else if (size == DropDirectory.DropTableSize.ADEQUAT)
		{
			newDropTable.tableCount = 4;
		}
		else if (size == DropDirectory.DropTableSize.RICH)
		{
			newDropTable.tableCount = 5;
		}




		return newDropTable;
	}
}
