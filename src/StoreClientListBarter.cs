/// <summary>
/// Builds ready-made barter customers for the store: each static factory creates a StoreClient,
/// sets its identifier, name, sprite and faction data, attaches a BarterOffer and wires up its
/// dialogue chains. The end action of the main dialogue calls InstanciateOffer, so the offer is
/// only set up once the opening lines have played. Some factories take a prepared offer from
/// BarterOfferList. Others build the offer inline, with an onInstance delegate that puts items on
/// the table through PlayerStore and a getBarterResult delegate that checks EmporiumEntry's back
/// inventory. Each client is finished with CompleteClientCreation after all its fields are set.
/// </summary>
public class StoreClientListBarter
{
	/// <summary>
	/// Addict client with a two-line opening; its offer comes ready-made from
	/// BarterOfferList.CreateAddictBarter.
	/// </summary>
	public static StoreClient CreateAddict()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "addictBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_scav_addict");
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(storeClient);
		// The end action below reads storeClient.barterOffer when it runs, not when it is built,
		// so the offer set here is the one that gets instanced.
		storeClient.SetBarterOffer(BarterOfferList.CreateAddictBarter());
		// mainDialogue is used without being assigned, unlike the other three dialogues, which are
		// each created with new Dialogue(). SetEndAction is called on what the last SetText
		// returns, so it attaches to the end of the chain and fires only after the final line.
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_2"))
			.SetEndAction(delegate
			{
				// The lambda captures the local storeClient, so it instances this client's offer
				// even though it runs long after the factory has returned.
				storeClient.barterOffer.InstanciateOffer();
			});
		// Repeat lines have no end action, so playing them does not instance the offer a second
		// time.
		storeClient.repeatDialogue = new Dialogue();
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_repeat_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_repeat_2"));
		// Accepting only shows this line; it has no end action, so the client stays until
		// allDoneDialogue runs.
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_accept"));
		// Only the done dialogue sends the client away, through DialogUIManager's current-client
		// leave call.
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		// Called last, after every field and dialogue is in place.
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Same layout as CreateAddict, but with a four-line opening, its own offer from
	/// CreateAddictGeneralBarter and alwaysFeedback turned on.
	/// </summary>
	public static StoreClient CreateAddictGeneral()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "addictGeneralBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_scav_addict");
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		// Among these factories, only this one sets alwaysFeedback.
		storeClient.alwaysFeedback = true;
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.SetBarterOffer(BarterOfferList.CreateAddictGeneralBarter());
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_4"))
			.SetEndAction(delegate
			{
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = new Dialogue();
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_repeat_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_repeat_2"));
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_accept"));
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_gen_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Tutorial food barter. It shares CreateBarterFoodMultiOffer with CreateNormalFoodBarter, but
	/// both its accept and done dialogues close the barter tutorial UI.
	/// </summary>
	public static StoreClient CreateBasicFoodBarterTutorial()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "storyFoodBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_poor_scav");
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.SetBarterOffer(BarterOfferList.CreateBarterFoodMultiOffer());
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_4"))
			.SetEndAction(delegate
			{
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = new Dialogue();
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_repeat"));
		// Closing the tutorial on accept, and again on done, takes the tutorial UI down in either
		// of those dialogues.
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_accept")).SetEndAction(delegate
		{
			TutorialUIManager.Instance.CloseBarterTutorial();
		});
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_tutorial_done")).SetEndAction(delegate
		{
			// The tutorial is closed before the leave call, so the tutorial UI is gone before the
			// client departs.
			TutorialUIManager.Instance.CloseBarterTutorial();
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Addict whose offer is built inline: two blood bags go on the table, and the deal is accepted
	/// only when the player has a pink injector.
	/// </summary>
	public static StoreClient CreateAddictBlood()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "addictBarterBlood";
		// Here InitScav runs before displayName and clientFaction are set, while most other
		// factories call it after them.
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_addict");
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		// Intent is set explicitly only in the factories that build a new BarterOffer inline.
		storeClient.clientIntent = StoreClient.ClientIntent.BARTER;
		storeClient.SetBarterOffer(new BarterOffer());
		storeClient.barterOffer.barterTextBody = "Barter for a OxyMore Injector";
		storeClient.barterOffer.onInstance = delegate
		{
			// Each AddDirectSellingItemToTable call adds one item, so these two calls put two
			// "blood_bag" entries on the table.
			PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
			PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
		};
		// Builds a fresh BarterResult on each call. If the back inventory holds "pink_injector",
		// isAccepted is true with the "yes" text; otherwise isAccepted is false with the "no"
		// text.
		storeClient.barterOffer.getBarterResult = delegate
		{
			BarterResult barterResult = new BarterResult();
			if (EmporiumEntry.Instance.IsBackInvContainItem("pink_injector"))
			{
				barterResult.isAccepted = true;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_yes");
			}
			else
			{
				barterResult.isAccepted = false;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_no");
			}
			return barterResult;
		};
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_3"))
			.SetEndAction(delegate
			{
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = new Dialogue();
		// Reuses CreateAddict's repeat lines rather than blood-specific keys.
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_repeat_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_repeat_2"));
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_accept"));
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_addict_blood_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Scav who puts up a random pile of goods and accepts only moonshine in return.
	/// </summary>
	public static StoreClient CreateScavBarter()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "scavBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_scav");
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BARTER;
		storeClient.SetBarterOffer(new BarterOffer());
		storeClient.barterOffer.barterTextBody = "Barter for a Moonshine";
		storeClient.barterOffer.onInstance = delegate
		{
			// The first roll chooses between a metal pile and a household pile. The metal branch
			// always adds 1 wire, 1 nuts_metal, 2 scrap_metal and 1 common_electronic, and further
			// rolls can add 1 more wire and up to 2 more scrap_metal, for 5 to 8 items in total.
			if (RNG.Roll(50))
			{
				PlayerStore.Instance.AddDirectSellingItemToTable("wire");
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("wire");
				}
				PlayerStore.Instance.AddDirectSellingItemToTable("nuts_metal");
				PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
				PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
				}
				PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
			}
			else
			{
				// Six independent rolls, each adding at most one item. This gives 0 to 6 items,
				// with up to two each of paper_towel, shampoo and toilet_paper, so this branch can
				// leave the table empty.
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("paper_towel");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("paper_towel");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
				}
				if (RNG.Roll(50))
				{
					PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
				}
			}
		};
		storeClient.barterOffer.getBarterResult = delegate
		{
			BarterResult barterResult = new BarterResult();
			// Acceptance depends only on a "moonshine" being in the back inventory; the goods on
			// the table play no part.
			if (EmporiumEntry.Instance.IsBackInvContainItem("moonshine"))
			{
				barterResult.isAccepted = true;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_scav_yes");
			}
			else
			{
				barterResult.isAccepted = false;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_scav_no");
			}
			return barterResult;
		};
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_scav_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_scav_2"))
			.SetEndAction(delegate
			{
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = new Dialogue();
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_scav_repeat"));
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_scav_accept"));
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_scav_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// A call with no arguments binds to this overload under C# overload rules rather than to the
	/// optional-parameter one, and it passes true, the same as the default.
	/// </summary>
	public static StoreClient CreateLowerLevelChemistBarter()
	{
		return CreateLowerLevelChemistBarter(true);
	}

	/// <summary>
	/// This client is set up with InitLowerLevelCitizen instead of InitScav, never sets
	/// clientFaction here and has no repeatDialogue.
	/// </summary>
	public static StoreClient CreateLowerLevelChemistBarter(bool carryContraband = true)
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "lowerLevelChemistBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_level_chemist");
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BARTER;
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		storeClient.SetBarterOffer(new BarterOffer());
		storeClient.barterOffer.barterTextBody = "Barter: Everything on offer for 2 Food Items";
		storeClient.barterOffer.onInstance = delegate
		{
			// When carryContraband is true, the first draw is replaced by one with upper bound 2
			// instead of 1. The switch maps 0 to one salve, 1 to four caffeine_pill and 2 to two
			// dream_dust; any other value adds nothing.
			int randomInt = RNG.GetRandomInt(0, 1);
			if (carryContraband)
			{
				randomInt = RNG.GetRandomInt(0, 2);
			}
			switch (randomInt)
			{
			case 0:
				PlayerStore.Instance.AddDirectSellingItemToTable("salve");
				break;
			case 1:
				PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
				PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
				PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
				PlayerStore.Instance.AddDirectSellingItemToTable("caffeine_pill");
				break;
			case 2:
				PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
				PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
				break;
			}
		};
		storeClient.barterOffer.getBarterResult = delegate
		{
			BarterResult barterResult = new BarterResult();
			// Passes 2 as the count for the "FOOD" tag, matching the two food items named in
			// barterTextBody.
			if (EmporiumEntry.Instance.IsBackInvContainItemTag("FOOD", 2))
			{
				barterResult.isAccepted = true;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_chemist_yes");
			}
			else
			{
				barterResult.isAccepted = false;
				barterResult.response = LocHelper.GetLocalizedDialogue("dialog_barter_chemist_no");
			}
			return barterResult;
		};
		// A single-line opening with no NextDialogue, so the offer is instanced as soon as this
		// one line ends.
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_chemist_1")).SetEndAction(delegate
		{
			storeClient.barterOffer.InstanciateOffer();
		});
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_chemist_accept"));
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_chemist_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Regular food barter using the same multi-offer as the tutorial client, with its own dialogue
	/// keys and no tutorial calls.
	/// </summary>
	public static StoreClient CreateNormalFoodBarter()
	{
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "normalFoodBarter";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_poor_scav");
		storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.SetBarterOffer(BarterOfferList.CreateBarterFoodMultiOffer());
		storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_1")).NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_3"))
			.SetEndAction(delegate
			{
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = new Dialogue();
		storeClient.repeatDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_repeat"));
		// The accept end action is an empty delegate, so accepting shows only the text.
		storeClient.acceptDealDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_accept")).SetEndAction(delegate
		{
		});
		// As in the other factories, the client leaves only after the done line.
		storeClient.allDoneDialogue = new Dialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_barter_food_normal_done")).SetEndAction(delegate
		{
			DialogUIManager.Instance.CurrentClientLeave(1f);
		});
		storeClient.CompleteClientCreation();
		return storeClient;
	}
}
