/*
 * Builds revolution-faction clients, each put through InitRev. Two sellers fill the player's table
 * in their end action: the raider makes a separate random roll per item, and the quartermaster
 * picks one bulk lot. Both derive a wholesale value from revolution reputation. Two buyers instead
 * get a budget and a list of tags they buy. Lines come from localization keys, except for the
 * trailer client, whose text is written inline.
 */
using System;
using UnityEngine;

public class StoreClientListRev
{
	public static StoreClient CreateRevRaider()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "revRaider";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_revolution_raider");
		storeClient.spriteName = SpriteDict.GetRandomRevSpriteName();
		StoreClientFactionSetup.InitRev(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		// Integer division truncates toward zero and the result is not clamped. Reputation 40
		// gives 20, 80 gives 20 + 40/4 = 30, 0 gives 20 + (-40)/4 = 10, and 37 gives 20 + (-3)/4 =
		// 20.
		int num = 20 + (StoreReputation.GetRevReputation() - 40) / 4;
		storeClient.SetWholesale(num);
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_raider_1", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_raider_2", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_raider_3", Array.Empty<object>())).SetEndAction(delegate
		{
			// Every item below has its own Roll call, so any mix can come up, including none of
			// them. The only certain item is the toilet paper added after the last roll.
			if (RNG.Roll(12))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_dis", false, true, false, 0);
			}
			if (RNG.Roll(6))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder", false, true, false, 0);
			}
			if (RNG.Roll(7.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("turbo_booster_adv", false, true, false, 0);
			}
			if (RNG.Roll(7.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("advanced_flux_agent", false, true, false, 0);
			}
			if (RNG.Roll(6))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor_advanced", false, true, false, 0);
			}
			if (RNG.Roll(9))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("module_bay_expansion_kit", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				// These entries pass an instance built by ItemSpawner.Spawn from a random-module
				// id, not a plain item id string. A fresh item is spawned for each roll that
				// succeeds.
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("blue_blood_bag", false, true, false, 0);
			}
			if (RNG.Roll(37.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true, false, 0);
			}
			// A repeated id gets a second, independent roll, so the table can hold zero, one or
			// two common_electronic; the same holds for the other repeated ids below.
			if (RNG.Roll(37.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				// These household goods pass false as the third flag, where most rolled items pass
				// true.
				PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic", false, false, false, 0);
			}
			if (RNG.Roll(15))
			{
				// Prebuilt police weapons, always created in Good condition.
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Good), false, true, false, 0);
			}
			if (RNG.Roll(10.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceSMG(ItemFeatureList.EquipmentCondition.Good), false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", false, false, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste", false, false, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("shampoo", false, false, false, 0);
			}
			if (RNG.Roll(7.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, false, false, 0);
			}
			if (RNG.Roll(7.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, false, false, 0);
			}
			if (RNG.Roll(7.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", false, false, false, 0);
			}
			if (RNG.Roll(45))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("restricted_chemical", false, true, false, 0);
			}
			if (RNG.Roll(22.5f))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor", false, true, false, 0);
			}
			// This add has no roll, so the raider always leaves at least one item on the table.
			PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", false, false, false, 0);
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	public static StoreClient CreateRevQuartermaster()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "revQuartermaster";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_revolution_quartermaster");
		storeClient.spriteName = SpriteDict.GetRandomRevSpriteName();
		StoreClientFactionSetup.InitRev(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		int num = 20 + (StoreReputation.GetRevReputation() - 40) / 4;
		storeClient.SetWholesale(num);
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_quartermaster_1", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_quartermaster_2", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_rev_quartermaster_3", Array.Empty<object>()))
			.SetEndAction(delegate
			{
				// One lot only: roughly a first roll for ore, then a second roll for scrap, else
				// fruit. The else branch is taken only when both rolls fail.
				if (RNG.Roll(25))
				{
					// Reputation 100 gives 5 + 5 = 10 ore. Reputation 200 gives 15, which is
					// clamped to 12. Reputation -60 gives 5 - 3 = 2, which is raised to 5.
					int num2 = 5 + StoreReputation.GetRevReputation() / 20;
					num2 = Math.Clamp(num2, 5, 12);
					for (int i = 0; i < num2; i++)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable("common_ore", false, false, false, 0);
					}
				}
				else if (RNG.Roll(25))
				{
					int num3 = 5 + StoreReputation.GetRevReputation() / 20;
					num3 = Math.Clamp(num3, 5, 12);
					for (int j = 0; j < num3; j++)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
					}
				}
				else
				{
					// The fruit lot starts one higher and has a higher cap of 15. Reputation 0
					// gives 6, and -40 gives 4, which is clamped up to 5.
					int num4 = 6 + StoreReputation.GetRevReputation() / 20;
					num4 = Math.Clamp(num4, 5, 15);
					for (int k = 0; k < num4; k++)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit", false, false, false, 0);
					}
				}
			});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	public static StoreClient CreateRevolutionaryBuyer()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "revolutionaryBuyer";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_revolutionary_fighter");
		storeClient.spriteName = SpriteDict.GetRandomRevSpriteName();
		StoreClientFactionSetup.InitRev(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		// The budget grows by 2 per day counted by StoreStation: on day 10 a roll of 170 becomes
		// 190.
		storeClient.SetBudget(RNG.GetRandomInt(150, 200) + StoreStation.Instance.dayCounter * 2);
		// GetLocalizedOrDefault supplies an English fallback when a key is missing. Unlike the
		// sellers, this chain has no end action.
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_rev_buyer_1", "Hey, I need some supplies.", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_rev_buyer_2", "We are making a move soon.", Array.Empty<object>())).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_rev_buyer_3", "You got weapons and meds?", Array.Empty<object>()));
		// Both MUNITION and AMMUNITION are listed; the trailer client below lists AMMUNITION only.
		storeClient.clientBuyingTagList.Add("WEAPON");
		storeClient.clientBuyingTagList.Add("MUNITION");
		storeClient.clientBuyingTagList.Add("AMMUNITION");
		storeClient.clientBuyingTagList.Add("MEDICAL");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
	public static StoreClient CreateRevSupplyBuyerTrailer()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "revSupplyBuyerTrailer";
		// The display name and all lines are plain English literals, not localization lookups.
		storeClient.displayName = "Revolution Quartermaster";
		storeClient.spriteName = SpriteDict.GetRandomRevSpriteName();
		StoreClientFactionSetup.InitRev(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(500);
		// Only this client in the class sets a cooldown. The budget is a fixed 500 with no daily
		// growth.
		storeClient.cooldown = 3;
		storeClient.clientBuyingTagList.Add("WEAPON");
		storeClient.clientBuyingTagList.Add("AMMUNITION");
		storeClient.clientBuyingTagList.Add("MEDICAL");
		storeClient.mainDialogue.SetText(storeClient.displayName, "The Revolution is bleeding, comrade.").NextDialogue().SetText(storeClient.displayName, "Our fighters need supplies before the next push.")
			.NextDialogue()
			.SetText(storeClient.displayName, "I'm here to buy whatever you can spare.")
			.NextDialogue()
			.SetText(storeClient.displayName, "Firearms, ammunition, medical supplies.")
			.NextDialogue()
			.SetText(storeClient.displayName, "Every round keeps the cause alive.")
			.NextDialogue()
			.SetText(storeClient.displayName, "Name your price.");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation(false);
		return storeClient;
	}
}
