/*
 * Builds the black-market and lower-level seller clients that put goods on the player's table.
 * Each factory creates a StoreClient, sets its identity and trade fields, and chains a short
 * dialogue whose end action places the items it brings, so nothing is stocked until that final
 * dialogue step runs. The black-market thieves scale nearly every item roll by GetBMRepStockMult,
 * so a higher reputation raises all their chances together. Both supplier factories share
 * PlaceSupplierInventory, and the food thief ends by calling RemoveCommissaryStock, which may
 * start an after-hours event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
public partial class StoreClientList
{
	/// <summary>
	/// Starts from CreateScavGeneral and replaces only its sprite and main dialogue. The end action
	/// places a fixed set of eleven items, including two processed_meat, two wire and three
	/// nutrifruit_seed, and then calls OnIntroduced.
	/// </summary>
	public static StoreClient CreateTrailerScavGeneral()
	{
		var newClient = CreateScavGeneral();
		newClient.spriteName = "trailer_scav4";

		List<string> possibleGreetingLines = GetScavGreetingLines();

		List<string> possibleOfferLines = GetScavOfferLines();

		// The greeting and offer lines are each picked at random from the scav line lists, so the
		// wording changes between clients while the stock stays the same.
		newClient.mainDialogue
			.SetText(newClient.displayName, possibleGreetingLines[RNG.GetRandomInt(0, possibleGreetingLines.Count - 1)])
			.NextDialogue()
			.SetText(newClient.displayName, possibleOfferLines[RNG.GetRandomInt(0, possibleOfferLines.Count - 1)])
			.SetEndAction(() =>
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");
				PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat");

				PlayerStore.Instance.AddDirectSellingItemToTable("red_beer");

				PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
				PlayerStore.Instance.AddDirectSellingItemToTable("wire");
				PlayerStore.Instance.AddDirectSellingItemToTable("wire");
				PlayerStore.Instance.AddDirectSellingItemToTable("cassette5");
				PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_knife");

				PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit_seed");
				PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit_seed");
				PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit_seed");

				// OnIntroduced is the last step of the end action and runs after every item has
				// been placed.
				newClient.OnIntroduced();
			});

		return newClient;
	}

	/// <summary>
	/// Reuses the scav base but turns it into a buyer, with intent BUY, the aug flag set and a
	/// budget of 150 set through SetBudget. Its end action is empty, so finishing the dialogue
	/// places no items.
	/// </summary>
	public static StoreClient CreateTrailerAug()
	{
		var newClient = CreateScavGeneral();

		newClient.spriteName = "maleLower4";
		newClient.clientIntent = StoreClient.ClientIntent.BUY;
		newClient.isAug = true;
		newClient.SetBudget(150);

		newClient.mainDialogue.SetText(newClient.displayName, "Greetings, this unit requires surgical equipment.")
			.NextDialogue().SetText(newClient.displayName, "I mean, do you sell any surgical equipment, fellow human?")
			.SetEndAction(() =>
			{
			});

		return newClient;
	}

	/// <summary>
	/// Builds a scav seller from scratch rather than from CreateScavGeneral. It gets faction setup
	/// through InitScav, a wholesale offer with a random discount, and an end action that stocks
	/// items tied to the inspection features the store has already introduced.
	/// </summary>
	public static StoreClient CreateInsScav()
	{
		var newClient = new StoreClient();
		newClient.identifier = "scavInspectable";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
		newClient.cooldown = 3;
		newClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		newClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(newClient);

		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.isOfferWholesale = true;
		// The sign is flipped, so the stored discount is negative. A draw of 15 stores -15.
		newClient.wholesaleDiscount = -RNG.GetRandomInt(10, 20);
		
		List<string> possibleGreetingLines = GetScavGreetingLines();

		List<string> possibleOfferLines = GetScavOfferLines();

		newClient.mainDialogue
			.SetText(newClient.displayName, possibleGreetingLines[RNG.GetRandomInt(0, possibleGreetingLines.Count - 1)])
			.NextDialogue()
			.SetText(newClient.displayName, possibleOfferLines[RNG.GetRandomInt(0, possibleOfferLines.Count - 1)])
			.SetEndAction(delegate
			{
				// Collects one placement action for each introduced feature: stamps, visual
				// inspection (cigarettes) and injectors. A feature becomes a candidate only if its
				// flag on PlayerStore is set.
				List<Action> specialActions = new List<Action>();

				if (PlayerStore.Instance.isStampIntroduced)
				{
					specialActions.Add(delegate
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomStamp());
					});
				}

				if (PlayerStore.Instance.isVisualInspectionIntroduced)
				{
					specialActions.Add(delegate
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.RandomCigarette());
					});
				}

				if (PlayerStore.Instance.isInjectorIntroduced)
				{
					specialActions.Add(delegate
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomInjector());
					});
				}

				// One action is chosen at random from the collected list. The day checks below
				// reuse the same index, so every extra placement repeats the same kind of item,
				// although each call builds a fresh random stamp, cigarette or injector.
				var spAction = RNG.GetRandomIntExculsive(0, specialActions.Count);
				specialActions[spAction].Invoke();

				// The three day-counter checks are independent ifs, not else-ifs. Each threshold
				// the day counter has reached adds one more call of the chosen action, so a client
				// can place up to four items of that kind.
				if (StoreStation.Instance.dayCounter >= STORAGE_KIT_CHANCE_BASE)
				{
					specialActions[spAction].Invoke();
				}

				if (StoreStation.Instance.dayCounter >= STORAGE_COORDINATOR_CHANCE)
				{
					specialActions[spAction].Invoke();
				}

				if (StoreStation.Instance.dayCounter >= STORAGE_KIT_CHANCE_JACKSON2)
				{
					specialActions[spAction].Invoke();
				}

				// Five nutrifruit are added on top when EmporiumEntry's front-counter check
				// returns true.
				if (EmporiumEntry.Instance.IsFrontCounterEmptyNonOwned())
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
				}
				
				newClient.OnIntroduced();
			});
		
		// AddBasicDialog and CompleteClientCreation(false) run after the main dialogue is set up.
		// Every from-scratch factory in this file closes in this same order.
		newClient.AddBasicDialog();
		
		newClient.CompleteClientCreation(false);
		
		return newClient;
	}

	/// <summary>
	/// Maps black-market reputation to a stock multiplier in steps. The checks run from the highest
	/// tier down, so the first tier reached wins: 100 or more gives 2.5, 80 gives 1.75, 60 gives
	/// 1.5 and 40 gives 1.25. Anything below 40 returns 1. For example, reputation 65 fails the 100
	/// and 80 checks and returns 1.5.
	/// </summary>
	public static float GetBMRepStockMult()
	{
		var level = StoreReputation.GetBMFaction().GetReputation();
		
		if (level >= 100) return 2.5f;
		if (level >= 80) return 1.75f;
		if (level >=60) return 1.5f;
		if (level >= 40) return 1.25f;
		
		return 1f;
	}

	/// <summary>
	/// Black-market seller whose stock comes from a long list of independent rolls. Each roll's
	/// base chance is multiplied by GetBMRepStockMult, so how many items it places varies widely
	/// from visit to visit.
	/// </summary>
	public static StoreClient CreateThief()
	{
		var newClient = new StoreClient();
		newClient.identifier = "thief";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_thief");
		newClient.clientFaction = "FACTION_BLACK_MARKET";
		newClient.spriteName = SpriteDict.GetRandomShadySpriteName();
		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.cooldown = 2;
		
		newClient.mainDialogue
			.SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_thief_1"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_thief_2"))
			.SetEndAction(delegate
			{
				// The multiplier is read once per end action, so every roll in this visit uses the
				// same reputation tier. At reputation 80, a base of 5 becomes 8.75 and a base of
				// 20 becomes 35.
				var globrepmult = GetBMRepStockMult();

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("bottled_water_premium", false, true);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("skincare_cream", false, true);
				}

				if (RNG.Roll(6f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("neuroactive_perfume", false, true);
				}

				if (RNG.Roll(4f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("pheromone_perfume", false, true);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("turbo_booster_adv", false, true);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("cmd_keycard", false, true);
				}

				if (RNG.Roll(15f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("scratcher_stack", false, true);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("sec_keycard", false, true);
				}

				if (RNG.Roll(15f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("med_keycard", false, true);
				}

				if (RNG.Roll(15f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("eng_keycard", false, true);
				}

				if (RNG.Roll(20f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("ser_keycard", false, true);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					// Modules and water items are spawned by ItemSpawner.Spawn from an identifier
					// and passed to the table as item objects rather than as identifier strings.
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"), false, true);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"), false, true);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"), false, true);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"), false, true);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"), false, true);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"), false, true);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("portable_water_purifier"), false, true);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_filter_adv"), false, true);
				}

				if (RNG.Roll(20f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRealGenuineInjector(), false, true);
				}
				
				// With the BM_RELIABLE perk, one loot crate is always placed. Without it, a crate
				// appears only if a roll of 30 times the multiplier succeeds. Both branches pick
				// the crate type with the same thresholds.
				if (StoreReputation.IsPerkUnlocked("BM_RELIABLE"))
				{
					// The crate type follows cumulative thresholds on the draw: up to 20 gives
					// evidence, up to 40 medical, up to 60 engineering and up to 75 security, and
					// anything higher gives service. A draw of 50 lands on engineering, while 76
					// gives service.
					var rnum = RNG.GetRandomInt(0, 100);

					if (rnum <= 20)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEvidence(), false, true);
					}else if (rnum <= 40)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateMedical(), false, true);
					}
					else if (rnum <= 60)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEngineering(), false, true);
					}
					else if (rnum <= 75)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateSecurity(), false, true);
					}
					else
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateService(), false, true);
					}
				}else if (RNG.Roll(30f * globrepmult))
				{
					var rnum = RNG.GetRandomInt(0, 100);

					if (rnum <= 20)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEvidence(), false, true);
					}
					else if (rnum <= 40)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateMedical(), false, true);
					}
					else if (rnum <= 60)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEngineering(), false, true);
					}
					else if (rnum <= 75)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateSecurity(), false, true);
					}
					else
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateService(), false, true);
					}
				}

				// The crypto module rolls have some of the lowest base chances in the list; the
				// command module starts at 2.
				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_sec", false, true);
				}

				if (RNG.Roll(2f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_cmd", false, true);
				}

				if (RNG.Roll(7f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_med", false, true);
				}

				if (RNG.Roll(7f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_eng", false, true);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("crypto_module_ser", false, true);
				}
				
				// When the front-counter check is true, a flat roll of 50, not scaled by
				// reputation, picks either three common_chemical or three common_medical items.
				if (EmporiumEntry.Instance.IsFrontCounterEmptyNonOwned())
				{
					if (RNG.Roll(50))
					{
						PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", false, true);
						PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", false, true);
						PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", false, true);
					}
					else
					{
						PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true);
						PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true);
						PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true);
					}
				}
			});
		
		newClient.AddBasicDialog();

		newClient.CompleteClientCreation(false);

		return newClient;
	}
	
	/// <summary>
	/// Sells everyday goods drawn from spawn tables, with a fixed wholesale value of -10. Every
	/// roll is independent, so each table roll and each yeast roll can succeed on its own.
	/// </summary>
	public static StoreClient CreatePettyThief()
	{
		var newClient = new StoreClient();
		newClient.identifier = "pettyThief";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_petty_thief");
		newClient.clientFaction = "FACTION_BLACK_MARKET";
		newClient.spriteName = SpriteDict.GetRandomShadySpriteName();
		newClient.cooldown = 2;
		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.SetWholesale(-10);
		
		newClient.mainDialogue
			.SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_petty_thief_1"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_petty_thief_2"))
			.SetEndAction(delegate
			{
				var globrepmult = GetBMRepStockMult();
				
				// There are four packedFoodTable rolls, four householdTable rolls and two
				// medicalTable rolls, and each spawns a fresh item from its table. Each has a base
				// of 25, which rises to 62.5 at reputation 100.
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("householdTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("householdTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("householdTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("householdTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("medicalTable"), false, true);
				}
				
				if (RNG.Roll(25f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("medicalTable"), false, true);
				}

				// The roll is evaluated before the unlock check, so a roll is still made when the
				// winemaker upgrade is locked, but no yeast is placed.
				if (RNG.Roll(25f * globrepmult) && NetworkUpgrade.IsWinemakerUnlocked())
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_red", false, true);
				}

				if (RNG.Roll(25f * globrepmult) && NetworkUpgrade.IsWinemakerUnlocked())
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_red", false, true);
				}

				if (RNG.Roll(25f * globrepmult) && NetworkUpgrade.IsWinemakerUnlocked())
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_red", false, true);
				}
				
				// This packedFoodTable item is placed with no roll, so a petty thief always leaves
				// at least one item.
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"), false, true);

			});

		newClient.AddBasicDialog();

		newClient.CompleteClientCreation(false);

		return newClient;
	}
	
	/// <summary>
	/// Food seller whose wholesale discount is a negated random draw from STORAGE_KIT_CHANCE_BASE
	/// to 20. Its end action places food items and then takes stock from the commissary.
	/// </summary>
	public static StoreClient CreateFoodThief()
	{
		var newClient = new StoreClient();
		newClient.identifier = "foodThief";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_food_thief");
		newClient.clientFaction = "FACTION_BLACK_MARKET";
		newClient.spriteName = SpriteDict.GetRandomShadySpriteName();
		newClient.cooldown = 2;
		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.SetWholesale(-RNG.GetRandomInt(STORAGE_KIT_CHANCE_BASE, 20));
		
		newClient.mainDialogue
			.SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_food_thief_1"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_food_thief_2"))
			.SetEndAction(delegate
			{
				var globrepmult = GetBMRepStockMult();

				// Every food placement here passes the same trailing arguments, false and 25.
				// Because the rolls are independent, galaxy_blend can appear anywhere from zero to
				// three times.
				if (RNG.Roll(15f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true, false, 25);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true, false, 25);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true, false, 25);
				}

				if (RNG.Roll(8f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true, false, 25);
				}

				if (RNG.Roll(12f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);
				}

				if (RNG.Roll(20f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);
				}

				if (RNG.Roll(10f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true, false, 25);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true, false, 25);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true, false, 25);
				}

				if (RNG.Roll(5f * globrepmult))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true, false, 25);
				}
				
				// One nutrifruit is always placed, whatever the rolls above produced.
				PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, true, false, 25);


				// RemoveCommissaryStock runs last, after all of this client's items have been
				// placed.
				RemoveCommissaryStock();
			});

		newClient.AddBasicDialog();

		newClient.CompleteClientCreation(false);

		return newClient;
	}

	/// <summary>
	/// Walks the items on the front inventory element and reduces commissary stock by one for each
	/// item whose identifier matches an entry that still has stock above zero. It counts these
	/// reductions, logs the count, and starts the commissary_burglary after-hours event only when
	/// at least one reduction happened.
	/// </summary>
	public static void RemoveCommissaryStock()
	{
		var items = EmporiumEntry.Instance.frontInvinvElement.childItems;
		int num = 0;

		foreach (var item in items)
		{
			foreach (var commItem in PlayerStore.Instance.commissaryData.commissaryItemDatas)
			{
				// The stock check stops counts from going below zero, and the break stops at the
				// first matching entry, so one counter item removes at most one unit. For example,
				// three matching items against a single entry with stock 2 reduce the stock twice;
				// the third item finds stock 0, and num ends at 2.
				if (item.identifier == commItem.identifier && commItem.StockCount > 0)
				{
					commItem.StockCount--;
					num++;
					break;
				}
			}
		}

		// The log line runs even when num is 0; only the event below depends on the count.
		Debug.Log($"Removed {num} items from Commissary stock due to Thief.");

		if (num > 0)
		{
			AfterhourEvents.Start("commissary_burglary");
		}
	}

	/// <summary>
	/// Places the supplier's stock: fixed basics every time, extra groups when the water trader,
	/// winemaker, retired farmer or chemist network upgrades are unlocked, and cassettes whose
	/// chances depend on the day counter. Both CreateSupplier and CreateSupplierIntro call it from
	/// their end action, so any change here affects both.
	/// </summary>
	public static void PlaceSupplierInventory()
	{
		PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
		PlayerStore.Instance.AddDirectSellingItemToTable("bandage_item");
		// The energy credit is built through PreBuiltItemHelper with 100 as its argument rather
		// than placed by identifier.
		PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(100));
		PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor");

		if (NetworkUpgrade.IsWaterTraderUnlocked())
		{
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrientTabletBox());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrientTabletBox());
			PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher");
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter());
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter());
		}

		if (NetworkUpgrade.IsWinemakerUnlocked())
		{
			PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
			PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
			PlayerStore.Instance.AddDirectSellingItemToTable("wine_bottle");
			PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast");
			PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast");
		}

		if (NetworkUpgrade.IsRetiredFarmerUnlocked())
		{
			PlayerStore.Instance.AddDirectSellingItemToTable("fillerweed_seed");
			PlayerStore.Instance.AddDirectSellingItemToTable("fillerweed_seed");
			PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed");
			PlayerStore.Instance.AddDirectSellingItemToTable("kotton_seed");
			PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullNutrifruitSeedPacket());
		}

		PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
		PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
		PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
		PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");

		if (NetworkUpgrade.IsChemistUnlocked())
		{
			PlayerStore.Instance.AddDirectSellingItemToTable("50ml_cylinder");
			PlayerStore.Instance.AddDirectSellingItemToTable("mini_bottle");
		}

		PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");

		PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");

		// The large water bottle is created through DirectoryMaster and filled by
		// WaterHelper.FillWithBaseWater before it is placed, so it reaches the table already
		// filled.
		var item = DirectoryMaster.Item("large_bottled_water", true);
		WaterHelper.FillWithBaseWater(item);
		PlayerStore.Instance.AddDirectSellingItemToTable(item);

		// One cassette with a "d" suffix is always offered. Its number comes from a random draw
		// between 1 and STORAGE_COORDINATOR_AFTER_DAY, so a draw of 3 gives the identifier
		// "cassette3d".
		PlayerStore.Instance.AddDirectSellingItemToTable("cassette" + RNG.GetRandomInt(1, STORAGE_COORDINATOR_AFTER_DAY) + "d");

		// The roll value for the "l" cassette equals the day counter, so the chance grows each
		// day; on day 15 the roll value is 15.
		if (RNG.Roll(StoreStation.GetDayCounter()))
		{
			PlayerStore.Instance.AddDirectSellingItemToTable("cassette" + RNG.GetRandomInt(1, STORAGE_COORDINATOR_AFTER_DAY) + "l");
		}

		// The unsuffixed cassette uses the day counter minus 20, so its roll value stays at zero
		// or below through day 20 and reaches 10 on day 30.
		if (RNG.Roll(StoreStation.GetDayCounter() - 20))
		{
			PlayerStore.Instance.AddDirectSellingItemToTable("cassette" + RNG.GetRandomInt(1, STORAGE_COORDINATOR_AFTER_DAY));
		}
	}

	/// <summary>
	/// Lower-level merchant seller set up through InitLowerLevelCitizen, with a premiumBuy entry
	/// added to clientItemFeatureBuying. Its two-line dialogue ends by calling
	/// PlaceSupplierInventory.
	/// </summary>
	public static StoreClient CreateSupplier()
	{
		var newClient = new StoreClient();
		newClient.identifier = "supplier";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_supply_runner");
		newClient.spriteName = SpriteDict.GetRandomMerchantSpriteName();
		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitLowerLevelCitizen(newClient);
		newClient.clientItemFeatureBuying.Add("premiumBuy");
		
		newClient.mainDialogue.SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_supplier_1"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_supplier_2"))
			.SetEndAction(() =>
			{
				PlaceSupplierInventory();
			});

		newClient.AddBasicDialog();

		newClient.CompleteClientCreation(false);

		return newClient;
	}

	/// <summary>
	/// Same setup as CreateSupplier but with its own identifier and name and a three-line
	/// introduction, followed by the same inventory placement.
	/// </summary>
	public static StoreClient CreateSupplierIntro()
	{
		var newClient = new StoreClient();
		newClient.identifier = "supplierIntro";
		newClient.displayName = LocHelper.GetLocalizedClientName("name_supplier");
		newClient.spriteName = SpriteDict.GetRandomMerchantSpriteName();
		newClient.clientIntent = StoreClient.ClientIntent.SELL;
		newClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitLowerLevelCitizen(newClient);
		newClient.clientItemFeatureBuying.Add("premiumBuy");
		
		newClient.mainDialogue.SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_supplier_intro_1"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_supplier_intro_2"))
			.NextDialogue().SetText(newClient.displayName, LocHelper.GetLocalizedDialogue("dialog_supplier_intro_3"))
			.SetEndAction(() =>
			{
				PlaceSupplierInventory();
			});

		newClient.AddBasicDialog();

		newClient.CompleteClientCreation(false);

		return newClient;
	}
}
