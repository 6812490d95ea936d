/// <summary>
/// Builds the water-selling store clients and picks one of them at random. GetRandomWaterSupplier
/// tries three RNG.Roll checks in a fixed order and falls back to the plain scav seller. Each
/// factory creates a StoreClient and sets its identifier, localized name, sprite, faction and SELL
/// intent. It then sets a negative wholesale value and attaches a dialogue chain whose end action
/// puts water items on PlayerStore.Instance's direct-selling table. Only after the dialogue is in
/// place does each factory call AddBasicDialog and then CompleteClientCreation. Items are created
/// when the end action runs, not when the client is built.
/// </summary>
public class StoreClientListWater
{
	/// <summary>
	/// A later check is reached only when every earlier roll fails, so the honest seller is tried
	/// first and CreateWaterSellScav is returned when all three rolls miss.
	/// </summary>
	public static StoreClient GetRandomWaterSupplier()
	{
		if (RNG.Roll(20))
		{
			return CreateHonestWaterSeller();
		}
		if (RNG.Roll(12))
		{
			return CreateWaterCompany();
		}
		if (RNG.Roll(7))
		{
			return CreateDishonestWaterSellScav();
		}
		return CreateWaterSellScav();
	}

	public static StoreClient CreateWaterCompany()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "waterCompany";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
		storeClient.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		// The wholesale value is always negative, taken from GetRandomInt(20, 25) and negated; the
		// scav sellers use the ranges 15–20 and 30–40 instead.
		storeClient.SetWholesale(-RNG.GetRandomInt(20, 25));
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_water_company_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_water_company_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_water_company_3"))
			.SetEndAction(delegate
		{
			// Two separate GetRandomInt(1, 2) loops bracket the rolled extras. The table therefore
			// gets random bottles first, then an optional ghost-as-base bottle, an optional
			// accurate large bottle and an optional ghost-as-base large bottle, then more random
			// bottles.
			int randomInt = RNG.GetRandomInt(1, 2);
			for (int j = 0; j < randomInt; j++)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("bottled_water"));
			}
			if (RNG.Roll(15))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsBaseWater("bottled_water"));
			}
			if (RNG.Roll(50))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
			}
			if (RNG.Roll(10))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsBaseWater("large_bottled_water"));
			}
			int randomInt2 = RNG.GetRandomInt(1, 2);
			for (int k = 0; k < randomInt2; k++)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("bottled_water"));
			}
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	public static StoreClient CreateWaterSellScav()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "waterSellerScav";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_scav");
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(-RNG.GetRandomInt(15, 20));
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_water_scav_1")).SetEndAction(delegate
		{
			// This end action is the only one with no optional items. Its whole stock is a
			// GetRandomInt(3, 5) count of GetRandomWater bottles.
			int randomInt = RNG.GetRandomInt(3, 5);
			for (int i = 0; i < randomInt; i++)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("bottled_water"));
			}
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	public static StoreClient CreateDishonestWaterSellScav()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "waterHishonestSellerScav";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_scav");
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(-RNG.GetRandomInt(30, 40));
		// The two dialogue lines end in an end action that mixes accurate base bottles with ghost
		// bottles presented as base or pure water. Each roll is independent, so any combination of
		// the optional items can appear.
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_water_dishonest_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_water_dishonest_2"))
			.SetEndAction(delegate
		{
			// This bottle is added with no roll, so this client's table always gets at least one
			// accurate base bottle.
			PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("bottled_water"));
			if (RNG.Roll(75))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("bottled_water"));
			}
			if (RNG.Roll(75))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsBaseWater("bottled_water"));
			}
			if (RNG.Roll(50))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsBaseWater("bottled_water"));
			}
			if (RNG.Roll(25))
			{
				// This is the only place in this class that presents ghost water as pure water.
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsPureWater("bottled_water"));
			}
			if (RNG.Roll(50))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("bottled_water"));
			}
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	public static StoreClient CreateHonestWaterSeller()
	{
		StoreClient storeClient = new StoreClient
		{
			identifier = "honestBadWaterSeller",
			displayName = LocHelper.GetLocalizedClientName("name_scav"),
			spriteName = SpriteDict.GetRandomScavSpriteName()
		};
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(-RNG.GetRandomInt(15, 20));
		// The dialogue and stock are set in a separate method so that its branch choice happens
		// once, here at creation time.
		SetHonestWaterSellerDialog(storeClient);
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	public static void SetHonestWaterSellerDialog(StoreClient storeClient)
	{
		// The branch is chosen when the client is built. A successful roll gives the base-water
		// dialogue and stock, otherwise the ghost-water dialogue and stock, and the choice cannot
		// change afterwards.
		if (RNG.Roll(75))
		{
			storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_water_honest_base_1")).NextDialogue()
				.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_water_honest_base_2"))
				.SetEndAction(delegate
			{
				int randomInt;
				// The unlock is checked when the end action runs, not when the client is built. If
				// it is unlocked, the table gets accurate base bottles plus one large bottle; if
				// not, it gets water_ration items from ItemSpawner.
				if (NetworkUpgrade.IsWaterTraderUnlocked())
				{
					randomInt = RNG.GetRandomInt(1, 2);
					for (int j = 0; j < randomInt; j++)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("bottled_water"));
					}
					PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("large_bottled_water"));
				}
				else
				{
					randomInt = RNG.GetRandomInt(3, 5);
					for (int k = 0; k < randomInt; k++)
					{
						PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration"));
					}
				}
			});
			// The return skips the ghost-water setup below, so only one dialogue chain is
			// attached.
			return;
		}
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_water_honest_ghost_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_water_honest_ghost_2"))
			.SetEndAction(delegate
		{
			// In this branch the ghost water is made with AccurateGhostWater, unlike the disguised
			// ghost bottles the dishonest scav sells.
			int randomInt = RNG.GetRandomInt(2, 4);
			for (int i = 0; i < randomInt; i++)
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateGhostWater("bottled_water"));
			}
			// One accurate ghost large bottle is always added after the GetRandomInt(2, 4) smaller
			// bottles.
			PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateGhostWater("large_bottled_water"));
		});
	}
}
