/*
 * Builds the scripted one-off store clients of several storylines. Each public factory returns a
 * fresh StoreClient with an identifier, sprite, faction, intent (buy, sell or dialogue), a budget
 * or wholesale rate, chained Dialogue lines, and callbacks that run when lines start or end, items
 * land, deals close, or the client is arrested, captured or shot. Factories share only the
 * constants and PlayerStore's storeClientData, where choices, days and counters are written for
 * later visits and events to read. Per-visit state lives in locals captured by the delegates. The
 * case-opening scene is the one timed sequence: a coroutine on DialogUIManager that rechecks its
 * client after every wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only static members. Every factory call builds a new StoreClient, so the flags and
/// counters captured by its delegates belong to that one client object and are never seen by
/// another call.
/// </summary>
public class StoreClientUniqueList {
	//Unique events so they can have different behaviors

	public const int CASE_ENJOYER_ITEM_THRESHOLD = 2;
	public const int CASE_ENJOYER_RETURN_DAYS = 7;
	public const int CASE_ENJOYER_BUDGET = 1000;
	/// <summary>
	/// Item ids used by the case scene. The crate and card are put on show first and destroyed when
	/// the crate opens. The prize is created only at the end and offered to the front inventory.
	/// </summary>
	private const string CASE_ENJOYER_CRATE = "evidence_box";
	private const string CASE_ENJOYER_CARD = "sec_keycard";
	private const string CASE_ENJOYER_PRIZE = "glass_shard_shiv";
	/// <summary>
	/// Spin timing for CaseOpeningRoutine. Gaps start at 0.05 s and are multiplied by 1.075 while
	/// below 0.7 s. That yields 37 gaps, from 0.05 up to about 0.676 s, and a spin that lasts about
	/// 9 s in total. Raising the slowdown factor gives fewer, quicker-growing gaps. Setting it to 1
	/// or below would never reach the last gap, and the list would keep growing.
	/// </summary>
	private const float CASE_SPIN_FIRST_GAP = 0.05f;
	private const float CASE_SPIN_LAST_GAP = 0.7f;
	private const float CASE_SPIN_SLOWDOWN = 1.075f;
	/// <summary>
	/// Waits of CaseOpeningRoutine, in seconds. The opening line is waited on for at most 6 s,
	/// followed by a 1 s beat. The crate opens 0.3 s after its sound. The third line gets 1.5 s
	/// before the closing line, and the final-item line is waited on for at most 2 s.
	/// CASE_UNLOCK_BEAT is also the delay of the Eleanor crate trap.
	/// </summary>
	private const float CASE_LINE_WAIT_MAX = 6f;
	private const float CASE_LINE_READ_BEAT = 1f;
	private const float CASE_UNLOCK_BEAT = 0.3f;
	private const float CASE_CURSE_DELAY = 1.5f;
	private const float CASE_GOLD_WAIT_MAX = 2f;
	public const int ELEANOR4_CREDITS_GIFT = 50;
	public const string ELEANOR_SCAV_SPRITE = "eleanor_scav";
	/// <summary>
	/// Wholesale rate given by CreateEleanorSeller to both seller visits, Eleanor6 and EleanorScav.
	/// </summary>
	public const int ELEANOR_SCAV_WHOLESALE = 30;
	/// <summary>
	/// Weapon budget of the rebel branch of Eleanor9, used only when the drive choice was the leak.
	/// </summary>
	public const int ELEANOR_REV_WEAPON_BUDGET = 350;
	/// <summary>
	/// Identifier of the crate that the uncle places on the table. AddEleanorCrateTrap matches
	/// landed items against it, and ClearEleanorCrateHeat clears stolen status from every item
	/// carrying it.
	/// </summary>
	public const string ELEANOR_CRATE_ID = "luxury_supply_crate";
	/// <summary>
	/// Sprite shared by the uncle and by the thug in CreateEleanorThreat.
	/// </summary>
	public const string ELEANOR_UNCLE_SPRITE = "maleBM5";
	/// <summary>
	/// Gift values read by EleanorWarned: the durability set on the purifier and the use count set
	/// on the perfume.
	/// </summary>
	public const int ELEANOR_GIFT_PURIFIER_DURABILITY = 175;
	public const int ELEANOR_GIFT_PERFUME_USES = 5;
	/// <summary>
	/// Used as a wanted value by Serpico6, as the budget of EleanorIntro, as the number formatted
	/// into the threat line, and as the cash paid and notified in the return branch of Eleanor8.
	/// </summary>
	public const int SERPICO_BOUNTY = 300;
	public const int SERPICO7_SECURITY_REP_REQUIRED = 50;

	//Stock items shown during the case spin
	private static readonly string[] CASE_ENJOYER_SPIN_ITEMS = new string[] {
		"c4", "combat_knife", "combat_machete", "crowbar", "glock_receiver", "heavy_handmade_pistol", "pipe_weapon",
		"printed_gun", "revolver", "shotgun", "stun_gun", "stun_baton", "tazer", "system_uncapped_neural_core", "smg"
	};
	//The last items of the spin
	private static readonly string[] CASE_ENJOYER_SPIN_FINAL_ITEMS = new string[] { "smg", "shotgun" };

	/// <summary>
	/// First Georgio sale. All the Georgio factories follow the same outline: set identity and scav
	/// faction, fix the deal terms, chain the main lines, and put the goods on the table from the
	/// last line's end action. The accept line comes next, then a goodbye whose end action sends
	/// him away, then the two-speaker arrest scene, and finally CompleteClientCreation.
	/// </summary>
	public static StoreClient CreateGeorgioIntro() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio1";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		// InitScav runs after clientFaction is assigned, and the wholesale and intent lines come
		// after it. If InitScav writes any of those fields, the values set here win.
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.wholesaleDiscount = -15;
		storeClient.isOfferWholesale = true;
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_5"))
			.SetEndAction(delegate {
				// Runs when the fifth main line ends, so the goods appear only after the pitch.
				// The loop puts four scrap_metal items on the table. Each gets the relic name and
				// flavour text, and its short description is blanked.
				for (int j = 0; j < 4; j++) {
					GameItem gameItem = DirectoryMaster.Item("scrap_metal");
					gameItem.name = LocHelper.GetLocalizedItem("item_ancient_alien_relics_name");
					gameItem.flavorText = LocHelper.GetLocalizedItem("item_ancient_alien_relics_flavor");
					gameItem.shortDescription = "";
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				}
			})
			;
		// The accept line uses the same key as the other Georgio sales, so all of them react to a
		// closed deal with the same text.
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_done"))
			.SetEndAction(delegate {
				// The goodbye line's end action is where this client is sent away. Without it, the
				// done line would play and nothing would make the visit end.
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		// The arrest scene alternates the CLIENT and SEC speakers. Every arrest dialogue in this
		// class ends by calling OnArrestDialoguePlayed, which hands control back to the store UI.
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		// Called after the dialogues, deal terms and arrest scene are all in place, immediately
		// before the client is returned.
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Second Georgio sale. Same outline as CreateGeorgioIntro, with its own identifier, a
	/// wholesaleDiscount of -75, and four large_bottled_water items renamed with empty flavour and
	/// short descriptions. It reuses the intro's accept, done and arrest lines.
	/// </summary>
	public static StoreClient CreateGeorgioIntro2() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio1_1";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";	
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.wholesaleDiscount = -75;
		storeClient.isOfferWholesale = true;
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro2_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro2_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro2_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro2_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro2_5"))
			.SetEndAction(delegate {
				// Four items again, placed by the end action of the fifth main line. The flavour
				// text is set to an empty string here, whereas the first sale gives it localized
				// text.
				for (int j = 0; j < 4; j++) {
					GameItem gameItem = DirectoryMaster.Item("large_bottled_water");
					gameItem.name = LocHelper.GetLocalizedItem("item_dehydrated_water_name");
					gameItem.flavorText = "";
					gameItem.shortDescription = "";
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				}
			})
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Single-item Georgio sale: one kids_backpack_large, placed with
	/// AddDirectSellingItemToTableMiddle instead of the plain table call, at a wholesaleDiscount of
	/// -40.
	/// </summary>
	public static StoreClient CreateGeorgioBackpack() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio_backpack";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";	
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.wholesaleDiscount = -40;
		storeClient.isOfferWholesale = true;
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_backpack_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_backpack_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_backpack_3"))
			.SetEndAction(delegate {
				GameItem gameItem = DirectoryMaster.Item("kids_backpack_large");
				PlayerStore.Instance.AddDirectSellingItemToTableMiddle(gameItem);
			})
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Dialogue-only Georgio visit that offers an afterhour service for a fee. There is no accept
	/// or goodbye dialogue. Both branches of the final choice send him away themselves.
	/// </summary>
	public static StoreClient CreateGeorgioAssistance() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio_assistance";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

		//Variable/functions
		int price = 50;
		int nights = 3;

		// Built before the main dialogue so that SetNextDialogue can point the fourth main line at
		// it. Its choices are attached further down.
		Dialogue lastLine = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_5", price, nights))
		;

		// The two player replies are created up front with only their first line. Each choice's
		// action appends the client's answer when that choice is picked.
		Dialogue lineAccept = new Dialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_assist_choice_accept", price))
		;

		Dialogue lineDecline = new Dialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_decline"))
		;
			
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_4"))
			.SetNextDialogue(lastLine)
		;

		//Last dialogue
		lastLine
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", lineAccept, delegate {
				// Runs when the accept choice is picked and builds the rest of that branch. The
				// first appended line starts the afterhour event named "georgio_assistance" for
				// nights, and takes price from cash only when AfterhourEvents.Start returns true,
				// so a refused start costs nothing. The second line ends the visit.
				lineAccept
					.NextDialogue()
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_accept_1"))
					.SetEndAction(delegate {
						if (AfterhourEvents.Start("georgio_assistance", nights)) {
							PlayerStore.Instance.ModCash(-price);
						}
					})
					.NextDialogue()
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_accept_2"))
					.SetEndAction(delegate {
						DialogUIManager.Instance.CurrentClientLeave();
					})
				;

			}, delegate {
				// Second delegate given to the accept choice: it returns true only while cash is
				// at least price. At 49 cash it returns false.
				return PlayerStore.Instance.GetCash() >= price;
			})
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", lineDecline, delegate {
				// The decline branch appends one reply whose end action sends the client away. No
				// cash or event is touched.
				lineDecline
					.NextDialogue()
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_assist_decline_1"))
					.SetEndAction(delegate {
						DialogUIManager.Instance.CurrentClientLeave();
					})
				;
			})
		;
		
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			})
		;
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Georgio sale of two counterfeit cigarette packets at a wholesaleDiscount of -25. It has its
	/// own accept, done and arrest lines.
	/// </summary>
	public static StoreClient CreateGeorgio2() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio2";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.wholesaleDiscount = -25;
		storeClient.isOfferWholesale = true;
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_4"))
			.SetEndAction(delegate {
				//Add Georgio fake counterfeit cigarettes

				GameItem gameItem = DirectoryMaster.Item("packet_red_cigarette");
				// Each packet is made counterfeit by its own helper and given the
				// fake-authenticity feature. It is then placed on the table, and only after that
				// tagged with a unique id. The two ids differ, so the two packets stay
				// distinguishable.
				InsCigaretteHelper.SetConterfeitGeorgio1(gameItem);
				gameItem.AddItemFeature(ItemFeatureList.CigaretteFakeAuthenticity());
				PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				UniqueItemHelper.SetUniqueItemId(gameItem, "georgio2_cigarette1");

				GameItem gameItem2 = DirectoryMaster.Item("packet_red_cigarette");
				InsCigaretteHelper.SetConterfeitGeorgio2(gameItem2);
				gameItem2.AddItemFeature(ItemFeatureList.CigaretteFakeAuthenticity());
				PlayerStore.Instance.AddDirectSellingItemToTable(gameItem2);
				UniqueItemHelper.SetUniqueItemId(gameItem2, "georgio2_cigarette2");
			})
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio2_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio2_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio2_arrest_sec"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Georgio sale that sets wanted 100 and wholesale -25 through the setters, not through the
	/// fields the earlier Georgio visits assign. No clientFaction is assigned here.
	/// </summary>
	public static StoreClient CreateGeorgio3() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio3";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		StoreClientFactionSetup.InitScav(storeClient);
		// SetWanted runs after InitScav. If the scav setup writes the same value, this one
		// replaces it.
		storeClient.SetWanted(100);
		storeClient.SetWholesale(-25);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_3"))
			.SetEndAction(delegate {
				// The end action sits on the third line. The nine items (three pills, one box of
				// tampons, shampoo, three toilet paper, toothpaste) land owned before the player's
				// reply and the fifth line play. The pitch keeps going after the goods are out.
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("shampoo", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste", isOwend: true);
			})
			.NextDialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio3_player_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_5"))
			;
		// The goodbye has two lines. Only the second one ends the visit.
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_done_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio3_done_2"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio3_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio3_arrest_sec_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio3_arrest_sec_2"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Georgio sale of one evidence loot crate, built by PreBuiltItemHelper and placed as owned
	/// after the fourth line. Wanted 100 is set, and no wholesale value is set here.
	/// </summary>
	public static StoreClient CreateGeorgio4() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio4";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.SetWanted(100);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_4"))
			.SetEndAction(delegate {
				// The crate appears in the middle of the main dialogue. The player line and the
				// three closing lines still follow it.
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEvidence(), isOwend: true);
			})
			.NextDialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio4_player_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_8"))
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_done_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio4_done_2"))
			.SetEndAction(delegate {
				// Leaves with an explicit 0f, unlike the argument-less CurrentClientLeave calls of
				// most goodbye lines in this class.
				DialogUIManager.Instance.CurrentClientLeave(0f);
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio4_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio4_arrest_sec_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio4_arrest_sec_2"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Dialogue-only Georgio visit: he hands over one owned liquid_luck and leaves in the same end
	/// action. No accept or done dialogue is set, since no deal follows.
	/// </summary>
	public static StoreClient CreateGeorgioLuckIntro() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio_luck_intro";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";		
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_luck_intro_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_luck_intro_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_luck_intro_3"))
			.SetEndAction(delegate {
				// The item is placed before CurrentClientLeave in the same end action, so it is
				// already on the table when the leave starts.
				PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("liquid_luck"), isOwend: true);
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Georgio sale of three liquid_luck at a wholesaleDiscount of -20. Unlike the intro gift,
	/// these are added without the owned flag.
	/// </summary>
	public static StoreClient CreateGeorgioLuckSale() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio_luck_sale";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";	
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.wholesaleDiscount = -20;
		storeClient.isOfferWholesale = true;
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_luck_sale_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_luck_sale_2"))
			.SetEndAction(delegate {
				for (int i = 0; i < 3; i++) {
					PlayerStore.Instance.AddDirectSellingItemToTable(DirectoryMaster.Item("liquid_luck"));
				}
			})
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_intro_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Dialogue-only Georgio visit that brings back the nuclear waste counted in storeClientData.
	/// It then says one more line and leaves.
	/// </summary>
	public static StoreClient CreateGeorgioNuclearWaste() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgio_nuclear_waste";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		storeClient.clientFaction = "FACTION_LOWER_LEVEL";		
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_nuclear_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_nuclear_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_nuclear_3"))
			.SetEndAction(delegate {
				// Adds one nuclear_waste item per unit in nuclearWasteDumped, each with true as
				// the second argument. The counter is then set to 0 so the same waste is not
				// returned twice. A counter of 0 adds nothing, and 3 adds three items.
				for (int i = 0; i < PlayerStore.Instance.storeClientData.nuclearWasteDumped; i++) {
					GameItem gameItem = DirectoryMaster.Item("nuclear_waste");
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem, true);
				}
				// The reset goes through GetStoreClientData(), while the loop bound reads
				// PlayerStore.Instance.storeClientData. The reset runs only after the loop has
				// finished reading the count.
				PlayerStore.GetStoreClientData().nuclearWasteDumped = 0;
			})
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_nuclear_4"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_arrest_sec_1"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Builds the IOU note for a loan. The body is two localized lines joined by a newline, and
	/// only the first is formatted with amount. The title, signature and the final 2 are passed to
	/// CreateHandnote unchanged.
	/// </summary>
	private static GameItem CreateGeorgioIouNote(int amount) {
		return PreBuiltItemHelper.CreateHandnote(
			LocHelper.GetLocalizedMechanic("note_georgio_iou_body_1", amount) + "\n"
			+ LocHelper.GetLocalizedMechanic("note_georgio_iou_body_2")
			, LocHelper.GetLocalizedMechanic("note_georgio_iou_title")
			, LocHelper.GetLocalizedMechanic("note_georgio_iou_sign")
			, 2
		);
	}

	/// <summary>
	/// Georgio asks for a loan. The offered amounts and the three choices are built when the last
	/// line starts, so they follow the cash at that moment rather than at creation.
	/// </summary>
	public static StoreClient CreateGeorgioLoan() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgioLoan";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		//Variable/functions
		Dialogue lastLine = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_5"));

		// line25 and line50 are empty at creation. They get their text in the start action, once
		// the amounts are known.
		Dialogue line25 = new Dialogue();
		Dialogue line50 = new Dialogue();
		Dialogue lineNo = new Dialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_decline"));


		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_4"))
			.SetNextDialogue(lastLine)
		;

		//Last dialogue
		lastLine.SetStartAction(delegate {
			// Integer division rounds down. With 250 cash the offers are 62 and 125; with 3 cash
			// they are 0 and 1.
			int value25 = PlayerStore.Instance.GetCash() / 4;
			int value50 = PlayerStore.Instance.GetCash() / 2;
			line25.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_offer", value25)); ;
			line50.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_offer", value50)); ;

			// The choices are added inside the start action, after line25 and line50 get their
			// text, so the displayed amounts and the charged amounts come from the same locals
			// value25 and value50.
			lastLine.AddChoice(DirectoryMaster.Item("$"),
				"no choice",
				"",
				line25,
				delegate {
					line25
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_accept_small_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_accept_small_2"))
						.SetEndAction(delegate {
							// Accepting takes the amount from cash and stores it in
							// loanOfferedToGeorgio for CreateGeorgioLoanPayback to read. It
							// reports the loan to RunStats and records the current dayCounter. The
							// player gets an owned scav_token and an IOU note for the same amount.
							PlayerStore.Instance.ModCash(-value25);
							PlayerStore.Instance.loanOfferedToGeorgio = value25;
							RunStats.OnGeorgioLoan(value25);
							PlayerStore.Instance.dayWhenLoanOfferedGeorgio = StoreStation.Instance.dayCounter;
							PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("scav_token"), isOwend: true);
							PlayerStore.Instance.AddDirectSellingItemToTableMiddle(CreateGeorgioIouNote(value25), isOwend: true);
						})
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_promise_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_promise_2"))
						.SetEndAction(delegate {
							DialogUIManager.Instance.CurrentClientLeave();
						})
					;
				}
			);
			// The half-cash branch repeats the quarter branch step for step, with value50 and the
			// large-accept lines.
			lastLine.AddChoice(DirectoryMaster.Item("$"),
				"no choice",
				"",
				line50,
				delegate {
					line50
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_accept_large_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_accept_large_2"))
						.SetEndAction(delegate {
							PlayerStore.Instance.ModCash(-value50);
							PlayerStore.Instance.loanOfferedToGeorgio = value50;
							RunStats.OnGeorgioLoan(value50);
							PlayerStore.Instance.dayWhenLoanOfferedGeorgio = StoreStation.Instance.dayCounter;
							PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("scav_token"), isOwend: true);
							PlayerStore.Instance.AddDirectSellingItemToTableMiddle(CreateGeorgioIouNote(value50), isOwend: true);
						})
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_promise_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_promise_2"))
						.SetEndAction(delegate {
							DialogUIManager.Instance.CurrentClientLeave();
						})
					;
				}
			);
			// The decline branch only plays three lines and ends the visit. No loan fields are
			// written.
			lastLine.AddChoice(DirectoryMaster.Item("$"),
				"no choice",
				"",
				lineNo,
				delegate {
					lineNo
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_decline_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_decline_2"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_loan_decline_3"))
						.SetEndAction(delegate {
							DialogUIManager.Instance.CurrentClientLeave();
						})
					;
				}
			);
		});

		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_arrest_sec_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_arrest_sec_2"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Georgio repays the loan. dismissable is false, and shooting is left to the scav setup
	/// because nonShootable is not set here.
	/// </summary>
	public static StoreClient CreateGeorgioLoanPayback() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "georgioLoanPayback";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_georgio");
		storeClient.spriteName = "george";
		StoreClientFactionSetup.InitScav(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_payback_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_payback_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_payback_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_payback_4"))
			.SetEndAction(delegate {
				// Pays four times the stored loan: 62 lent returns 248. RunStats gets the same
				// sum. The field is zeroed last because both earlier lines read it. With nothing
				// stored, the payout is 0.
				PlayerStore.Instance.ModCash(PlayerStore.Instance.loanOfferedToGeorgio * 4);
				RunStats.OnGeorgioPayback(PlayerStore.Instance.loanOfferedToGeorgio * 4);
				PlayerStore.Instance.loanOfferedToGeorgio = 0;
			})
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_georgio_payback_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Dialogue-only first tourist visit. At the end of the fourth line it queues the client
	/// "foodieTouristReturning" with the argument 2 and leaves. That id matches the identifier set
	/// in CreateFoodieTouristReturning.
	/// </summary>
	public static StoreClient CreateFoodieTourist() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "foodieTourist";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_foodie_tourist");
		storeClient.spriteName = SpriteDict.GetFoodieSpriteName();
		storeClient.clientFaction = "FACTION_TOURIST";
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_4"))
			.SetEndAction(delegate {
				PlayerStore.Instance.QueueFuturClient("foodieTouristReturning", 2);
				DialogUIManager.Instance.CurrentClientLeave();
			});
		// Buying tags and the item-placed line are set even though this visit's intent is
		// DIALOGUE.
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.clientBuyingTagList.Add("BREVAGE");
		storeClient.placeRightItemWhenSellingToDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_item_placed"))
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		// targetA and targetB are only the speaker labels of the arrest scene, the same CLIENT and
		// SEC strings written inline elsewhere.
		string targetA = "CLIENT";
		string targetB = "SEC";
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText(targetA, LocHelper.GetLocalizedDialogue("dialog_foodie_arrest_client"))
			.NextDialogue()
			.SetText(targetB, LocHelper.GetLocalizedDialogue("dialog_foodie_arrest_sec"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Counts owned items, afterhour ones excluded, whose type is ACCESS_CARD or SUPPLY_CRATE. An
	/// item matching both types counts once, and an empty inventory returns 0.
	/// </summary>
	public static int CountCaseEnjoyerItems() {
		int count = 0;
		foreach (GameItem item in EmporiumEntry.Instance.GetAllOwnedItems(includeAfterhour: false)) {
			if (item.IsGameItemType("ACCESS_CARD") || item.IsGameItemType("SUPPLY_CRATE")) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Both case factories take the display name from here, so the first visit and the return visit
	/// always show the same name.
	/// </summary>
	private static string CaseEnjoyerName() {
		return LocHelper.GetLocalizedClientName("name_case_enjoyer");
	}

	/// <summary>
	/// Dialogue-only first case visit: three lines, then the client leaves at the end of the third.
	/// No buying is set up.
	/// </summary>
	public static StoreClient CreateCaseEnjoyer() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "caseEnjoyer";
		storeClient.displayName = CaseEnjoyerName();
		storeClient.spriteName = SpriteDict.GetCaseEnjoyerSpriteName();
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_case_enjoyer_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_case_enjoyer_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_case_enjoyer_3"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Returning case client. It buys ACCESS_CARD and SUPPLY_CRATE items, contraband allowed, up to
	/// CASE_ENJOYER_BUDGET (1000). When business is done or the player dismisses it, it runs the
	/// one-time opening scene instead of simply leaving.
	/// </summary>
	public static StoreClient CreateCaseEnjoyerReturning() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "caseEnjoyerReturning";
		storeClient.displayName = CaseEnjoyerName();
		storeClient.spriteName = SpriteDict.GetCaseEnjoyerSpriteName();
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);

        storeClient.AcceptingContrabandOverride = true;
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(CASE_ENJOYER_BUDGET);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_case_enjoyer_returning_1"));
		storeClient.clientBuyingTagList.Add("ACCESS_CARD");
		storeClient.clientBuyingTagList.Add("SUPPLY_CRATE");
		storeClient.AddBasicDialog();

		//The opening scene runs at most once: tryBegin guards it.
		bool sceneStarted = false;
		// sceneStarted is shared by the tryBegin delegate and the dismiss interceptor below. The
		// first call of tryBegin flips it and returns true; every later call returns false.
		Dialogue openingScene = CreateCaseOpeningScene(storeClient, delegate {
			if (sceneStarted) {
				return false;
			}
			sceneStarted = true;
			return true;
		});

		// The same scene object is used as the all-done dialogue and as the dialogue started on
		// dismissal. Whichever path starts it first runs the routine, and the shared flag stops
		// the other.
		storeClient.allDoneDialogue = openingScene;

		//Dismissing starts the opening scene instead, unless it already began or the client is shot or being arrested.
		storeClient.tryInterceptDismiss = delegate {
			// Returning false leaves the dismissal to its normal handling. That happens once the
			// scene has begun, or while the client is shot or being arrested. Otherwise the scene
			// is started with the forced flag and true reports the dismissal as handled.
			if (sceneStarted || StoreUIManager.Instance.isShot || PlayerStore.Instance.isClientBeingArrested) {
				return false;
			}
			DialogUIManager.Instance.StartDialogue(openingScene, true);
			return true;
		};

		storeClient.CompleteClientCreation();

		return storeClient;
	}

	//The opening scene: one line, priority 4, that starts the case opening routine.
	private static Dialogue CreateCaseOpeningScene(StoreClient storeClient, System.Func<bool> tryBegin) {
		string displayName = storeClient.displayName;
		Dialogue scene = new Dialogue();
		scene.priority = 4;
		// All the work is in the start action. When tryBegin refuses, the line still shows but
		// nothing else happens. Otherwise the client is locked down before the coroutine starts:
		// not shootable, not arrestable, buying lists emptied and budget 0, so no sale can happen
		// during the scene. Any open negotiation window is closed.
		scene.SetStartAction(delegate {
			if (!tryBegin()) {
				return;
			}
			//The client can no longer be shot, arrested or sold to.
			storeClient.nonShootable = true;
			storeClient.arrestable = false;
			storeClient.clientBuyingTagList.Clear();
			storeClient.clientBuyingIdList.Clear();
			storeClient.SetBudget(0);
			if (NegociationUIManager.Instance != null && NegociationUIManager.Instance.IsOpen) {
				NegociationUIManager.Instance.CloseUI();
			}
			// The coroutine runs on DialogUIManager's MonoBehaviour. It receives the current
			// client instance as owner, and IsAlive compares against that instance to detect the
			// client leaving mid-scene.
			DialogUIManager.Instance.StartCoroutine(CaseOpeningRoutine(PlayerStore.Instance.currentClientInstance, displayName, scene));
		});
		scene.SetText(displayName, LocHelper.GetLocalizedDialogue("dialog_case_enjoyer_open_1"));
		return scene;
	}

	//Builds one priority-4 line of the scene.
	private static Dialogue CaseSceneLine(string displayName, string key) {
		// Each scene line gets priority 4, the same as the opening scene line built above.
		Dialogue line = new Dialogue().SetText(displayName, LocHelper.GetLocalizedDialogue(key));
		line.priority = 4;
		return line;
	}

	//Destroys a shown item unless it is already destroyed.
	private static void DestroyShown(GameItem item) {
		if (item == null) {
			return;
		}
		// The cast to object lets the pattern test the runtime type. Only a GameItemElement can
		// report IsDestroyed; any other item is destroyed without that check.
		if ((object)item is GameItemElement itemElement && itemElement.IsDestroyed()) {
			return;
		}
		item.Destroy();
	}

	//Puts a display-only item in the middle of the table.
	private static GameItem ShowSpinItem(string id) {
		// The item is made display-only before it reaches the table middle. It is returned so the
		// routine can destroy it when the next item replaces it.
		GameItem item = DirectoryMaster.Item(id, false);
		GeneralHelper.SetDisplayOnly(item);
		PlayerStore.Instance.AddDirectSellingItemToTableMiddle(item);
		return item;
	}

	//Shows the crate and the card, opens the crate, spins through stock items that slow down,
	//then hands over the prize and lets the client leave after the closing line.
	private static IEnumerator CaseOpeningRoutine(StoreClientInstance owner, string displayName, Dialogue openingLine) {
		// IsAlive is the test repeated after every wait. The owner must be non-null and still the
		// current client, not shot and not being arrested. Each exit taken after a failed test
		// first destroys whatever is on show.
		bool IsAlive() { return owner != null && PlayerStore.Instance.currentClientInstance == owner && !StoreUIManager.Instance.isShot && !PlayerStore.Instance.isClientBeingArrested; }
		// The closing line's end action goes through this check, so a client who already left
		// during that line is not sent away again.
		void EarlySettle() { if (IsAlive()) { DialogUIManager.Instance.CurrentClientLeave(); } }
		GameItem box = ShowSpinItem(CASE_ENJOYER_CRATE);
		GameItem card = ShowSpinItem(CASE_ENJOYER_CARD);
		// One frame passes after the crate and card are placed, before the opening line's timing
		// begins.
		yield return null;

		//Wait out the opening line, then pause a beat.
		float totalWaitTime = 0f;
		// Polls once per frame until the opening line stops displaying or 6 s of frame time pass.
		// deltaTime is added after each yield, so the bound counts time actually waited.
		while (totalWaitTime < CASE_LINE_WAIT_MAX && DialogUIManager.Instance.IsLineStillDisplaying(openingLine)) {
			yield return null;
			totalWaitTime += Time.deltaTime;
		}
		yield return new WaitForSeconds(CASE_LINE_READ_BEAT);

		//Open the crate
		if (!IsAlive()) {
			DestroyShown(box);
			DestroyShown(card);
			yield break;
		}
		// The click and the crate's own open sound play before the 0.3 s beat. The crate and card
		// are destroyed after it whether or not the client stayed, and only then is presence
		// checked again.
		EmporiumAudioPlayer.Instance.audioClickClick.Play();
		AudioManager.Instance.TryPlayOne(new string[] { box.soundContainerOpen });
		yield return new WaitForSeconds(CASE_UNLOCK_BEAT);
		DestroyShown(box);
		DestroyShown(card);
		if (!IsAlive()) {
			yield break;
		}
		//Stock spin: the gaps grow so the spin slows down, ending on the final items.
		List<string> stockPool = new List<string>();
		foreach (string spinItemId in CASE_ENJOYER_SPIN_ITEMS) {
			if (DirectoryMaster.Has<GameItem>(spinItemId)) {
				stockPool.Add(spinItemId);
			}
		}
		// The final pool keeps the order of CASE_ENJOYER_SPIN_FINAL_ITEMS. With both present, the
		// spin ends on smg and then shotgun.
		List<string> finalSpinPool = new List<string>();
		foreach (string finalSpinItemId in CASE_ENJOYER_SPIN_FINAL_ITEMS) {
			if (DirectoryMaster.Has<GameItem>(finalSpinItemId)) {
				finalSpinPool.Add(finalSpinItemId);
			}
		}
		// One gap per spin, growing by 7.5 % each time. Their count, 37 with the current
		// constants, sets how many items flash by.
		List<float> spinGaps = new List<float>();
		for (float gap = CASE_SPIN_FIRST_GAP; gap < CASE_SPIN_LAST_GAP; gap *= CASE_SPIN_SLOWDOWN) {
			spinGaps.Add(gap);
		}
		GameItem shownItem = null;
		//Line started when the final items begin
		Dialogue openingDialogue = null;
		// The presence check sits at the top of each spin, so leaving during a gap is noticed
		// before the next item is placed, and the item on show is destroyed.
		for (int spinIndex = 0; spinIndex < spinGaps.Count; spinIndex++) {
			if (!IsAlive()) {
				DestroyShown(shownItem);
				yield break;
			}
			// The last finalSpinPool.Count spins use the final items in order. With 37 gaps and 2
			// finals: index 35 has 2 spins remaining and shows finalSpinPool[0]; index 36 has 1
			// remaining and shows finalSpinPool[1]. Earlier spins cycle the stock pool. An empty
			// stock pool gives null, so nothing is placed but the click still plays.
			int remainingSpins = spinGaps.Count - spinIndex;
			string itemId = remainingSpins <= finalSpinPool.Count
				? finalSpinPool[finalSpinPool.Count - remainingSpins]
				: (stockPool.Count > 0 ? stockPool[spinIndex % stockPool.Count] : null);
			DestroyShown(shownItem);
			shownItem = itemId != null ? ShowSpinItem(itemId) : null;
			AudioManager.Instance.Play3("click_vintage");
			// The second scene line starts once, on the spin where the final items begin (index 35
			// of 37 here). With an empty final pool it never starts, and openingDialogue stays
			// null.
			if (finalSpinPool.Count > 0 && remainingSpins == finalSpinPool.Count) {
				openingDialogue = CaseSceneLine(displayName, "dialog_case_enjoyer_open_2");
				DialogUIManager.Instance.StartDialogue(openingDialogue, true);
			}
			yield return new WaitForSeconds(spinGaps[spinIndex]);
		}
		//Let that line finish, for a short while at most.
		float openingWaitTime = 0f;
		// Gives that line at most 2 s of frame time to finish, then the last shown item is removed
		// before the prize appears.
		while (openingWaitTime < CASE_GOLD_WAIT_MAX && DialogUIManager.Instance.IsLineStillDisplaying(openingDialogue)) {
			yield return null;
			openingWaitTime += Time.deltaTime;
		}
		DestroyShown(shownItem);
		if (!IsAlive()) {
			yield break;
		}
		//The prize lands in the front inventory.
		GameItem prize = DirectoryMaster.Item(CASE_ENJOYER_PRIZE);
		if (GraphUtils.TryAcceptAllMid(EmporiumEntry.Instance.frontInvinvElement, prize) > 0) {
			GraphUtils.EmporiumTryAdd(prize);
		}
		// The click, the matched sound and the third line mark the prize landing. The line is
		// forced so it plays over whatever is displayed.
		AudioManager.Instance.Play3("click_vintage");
		EmporiumAudioPlayer.Instance.PlayMatched();
		DialogUIManager.Instance.StartDialogue(CaseSceneLine(displayName, "dialog_case_enjoyer_open_3"), true);
		// After 1.5 s the presence check runs once more. A client gone by then gets no closing
		// line.
		yield return new WaitForSeconds(CASE_CURSE_DELAY);
		if (!IsAlive()) {
			yield break;
		}
		//Closing line; the client leaves when it ends.
		Dialogue closingLine = CaseSceneLine(displayName, "dialog_case_enjoyer_open_4");
		// The closing line's end action is the only leave the routine itself triggers.
		closingLine.SetEndAction(EarlySettle);
		DialogUIManager.Instance.StartDialogue(closingLine, true);
	}

	/// <summary>
	/// Returning tourist: buys FOOD and BREVAGE with a budget of 750 and variety set. The main
	/// dialogue's end action is empty, so the visit continues into the deal. The done line ends it.
	/// </summary>
	public static StoreClient CreateFoodieTouristReturning() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "foodieTouristReturning";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_foodie_tourist");
		storeClient.spriteName = SpriteDict.GetFoodieSpriteName();
		storeClient.clientFaction = "FACTION_TOURIST";
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(750);
		storeClient.SetVariety();
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_returning_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_returning_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_returning_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_returning_4"))
			.SetEndAction(delegate {
			});
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.clientBuyingTagList.Add("BREVAGE");
		storeClient.placeRightItemWhenSellingToDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_item_placed"))
			;
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_accept"))
			;
		//Leave message at dismissal
		storeClient.allDoneDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_foodie_done"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		string targetA = "CLIENT";
		string targetB = "SEC";
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText(targetA, LocHelper.GetLocalizedDialogue("dialog_foodie_arrest_client"))
			.NextDialogue()
			.SetText(targetB, LocHelper.GetLocalizedDialogue("dialog_foodie_arrest_sec"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Black-market sell visit that places one owned evidence loot crate after its second line. No
	/// accept, done or arrest dialogue is set here.
	/// </summary>
	public static StoreClient UniqueEvidenceSeller() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "evidenceSeller";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_thief");
		storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
		storeClient.clientFaction = "FACTION_BLACK_MARKET";
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_evidence_seller_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_evidence_seller_2"))
			.SetEndAction(delegate {
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEvidence(), isOwend: true);
			})
			;
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Lun's visit as a buyer: FOOD only, budget 50, not arrestable, and flagged not to contribute
	/// to evidence. It is completed with CompleteSecClient instead of CompleteClientCreation.
	/// </summary>
	public static StoreClient CreateOfficerLunVisit() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "officerLunVisit";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lun");
		storeClient.spriteName = "officer_lun";
        storeClient.bubbleColor = "sec";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(50);
		storeClient.arrestable = false;

		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.isNoContributeToEvidence = true;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_3"))
			.SetEndAction(delegate {
			});
		// Reacts each time an item is added to the weighted spot. An item the client does not buy
		// gets the wrong-item line; any other gets the right-item line. Both are priority 4.
		storeClient.onItemAddedToWeighted = delegate (GameItem targetItem) {
			//Wrong item
			if (!storeClient.IsClientBuyingThisItem(targetItem)) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_wrong_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Right item
			{
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_right_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
		};
		storeClient.AddBasicDialog();
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_visit_accept"))
			;
		storeClient.CompleteSecClient();

		return storeClient;
	}

	//Lun buys medical supplies and narcotics; narcotics raise his addiction level.
	public static StoreClient CreateOfficerLunShot() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "officerLunShot";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lun");
		storeClient.spriteName = "officer_lun";
        storeClient.bubbleColor = "sec";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		// Lun here buys for others, so IsPersonalConsumption is false. Contraband is allowed, so
		// narcotics can be sold to him.
		storeClient.IsPersonalConsumption = false;
		storeClient.SetBudget(100);
		storeClient.arrestable = false;

		storeClient.AcceptingContrabandOverride = true;
		storeClient.clientBuyingTagList.Add("MEDICAL");
		storeClient.clientBuyingTagList.Add("NARCOTIC");
		storeClient.isNoContributeToEvidence = true;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_4"))
			.SetEndAction(delegate {
			});
		// Adds 1 to lunAddictionLevel per bought call for a NARCOTIC item, whatever amount is
		// passed, and logs the new level.
		storeClient.onItemBought = delegate (GameItem targetItem, int amount) {
			if (targetItem.IsGameItemType("NARCOTIC")) {
				PlayerStore.Instance.storeClientData.lunAddictionLevel += 1;
				Debug.Log("Lun addiction level: " + PlayerStore.Instance.storeClientData.lunAddictionLevel);
			}
		};
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_accept"))
			;
		// Checked in order: items he does not buy, then contraband, then the rest. A contraband
		// narcotic therefore gets the contraband line, not the right-item line.
		storeClient.onItemAddedToWeighted = delegate (GameItem targetItem) {
			//Wrong item
			if (!storeClient.IsClientBuyingThisItem(targetItem)) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_wrong_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Contraband
			if (ContrabandHelper.IsContraband(targetItem)) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_contraband"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Right item
			{
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_shot_right_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
		};
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Lower-level seller of security gear, with wanted 150 and wholesale 25. Its four-line arrest
	/// scene ends with the client speaking.
	/// </summary>
	public static StoreClient CreateLunCriminel() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "lunCriminel";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
		storeClient.spriteName = SpriteDict.GetRandomBMMaleSpriteName();
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWanted(150);
		storeClient.SetWholesale(25);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_crim_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_crim_2"))
			.SetEndAction(delegate {
				// Five items, each added with the flags false, false, true. The other factories
				// mostly use the one-argument or isOwend overloads.
				PlayerStore.Instance.AddDirectSellingItemToTable("stun_baton", false, false, true);
				PlayerStore.Instance.AddDirectSellingItemToTable("flashbang_grenade", false, false, true);
				PlayerStore.Instance.AddDirectSellingItemToTable("smoke_grenade", false, false, true);
				PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false, false, true);
				PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false, false, true);
			});
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_crim_accept"))
			;
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_crim_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_crim_arrest_sec_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_crim_arrest_sec_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_crim_arrest_client_2"))
			.SetEndAction(delegate {
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Lun back on duty: buys NARCOTIC items plus the black_injector id, budget 94, contraband
	/// allowed, not arrestable.
	/// </summary>
	public static StoreClient CreateOfficerLunBackOnDuty() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "officerLunBackOnDuty";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lun");
		storeClient.spriteName = "officer_lun";
        storeClient.bubbleColor = "sec";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.AcceptingContrabandOverride = true;
		storeClient.SetBudget(94);
		storeClient.arrestable = false;
		storeClient.clientBuyingTagList.Add("NARCOTIC");
		storeClient.clientBuyingIdList.Add("black_injector");
		storeClient.isNoContributeToEvidence = true;

		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_6"))
			.SetEndAction(delegate {
			});
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_accept"))
			;
		// Buying black_injector plays a priority-5 quick line and lowers lunAddictionLevel by 10,
		// then returns before the narcotic check. Any other NARCOTIC adds 2. With a level of 3,
		// one injector leaves -7, since no floor is applied.
		storeClient.onItemBought = delegate (GameItem targetItem, int amount) {
			if (targetItem.identifier.Equals("black_injector")) {
				DialogUIManager.PlayQuickDialogue(5, storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_black_injector_thanks"));
				PlayerStore.Instance.storeClientData.lunAddictionLevel -= 10;
				return;
			}
			if (targetItem.IsGameItemType("NARCOTIC")) {
				PlayerStore.Instance.storeClientData.lunAddictionLevel += 2;
			}
		};
		// Ignored until the main dialogue has started. After that the order matters: items he does
		// not buy come first, then black_injector gets its own refusal pair, then contraband, then
		// the right-item line.
		storeClient.onItemAddedToWeighted = delegate (GameItem targetItem) {
			if (!storeClient.isMainDialogueStarted) {
				return;
			}
			//Wrong item
			if (!storeClient.IsClientBuyingThisItem(targetItem)) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_wrong_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Special wrong item
			if (targetItem.identifier.Equals("black_injector")) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_blackinjector_no"))
					.NextDialogue()
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_blackinjector_no2"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Contraband
			if (ContrabandHelper.IsContraband(targetItem)) {
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_contraband"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
			//Right item
			{
				Dialogue dialogue = new Dialogue();
				dialogue
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_right_item"))
				;
				dialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(dialogue);
				return;
			}
		};
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Lun sells surplus police gear at wholesale 33 and wanted 100, with reputationPenalty 0.
	/// </summary>
	public static StoreClient CreateOfficerLunSurplus() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "officerLunSurplus";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lun");
		storeClient.spriteName = "officer_lun";
        storeClient.bubbleColor = "sec";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(33);
		storeClient.SetWanted(100);
		storeClient.reputationPenalty = 0;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_5"))
			.SetEndAction(delegate {
				// The handgun is built in Good condition by PreBuiltItemHelper. The other three
				// items are added by id without the owned flag.
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Good));
				PlayerStore.Instance.AddDirectSellingItemToTable("flashbang_grenade");
				PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p");
				PlayerStore.Instance.AddDirectSellingItemToTable("tazer");
			});
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_surplus_accept"))
			;
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_surplus_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_surplus_arrest_sec_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_surplus_arrest_sec_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_surplus_arrest_client_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_surplus_arrest_sec_3"))
			.SetEndAction(delegate {
				// officerLunArrested is written before OnArrestDialoguePlayed, so the flag is
				// already set when normal play resumes.
				PlayerStore.Instance.storeClientData.officerLunArrested = true;
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	/// <summary>
	/// Lun's inspection: after four lines he scans the main, front, back and showcase inventories
	/// and destroys every NARCOTIC-tagged item he finds.
	/// </summary>
	public static StoreClient CreateOfficerLunInspection() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "officerLunInspection";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lun");
		storeClient.spriteName = "officer_lun";
        storeClient.bubbleColor = "sec";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.SetWholesale(33);
		storeClient.SetWanted(200);
		storeClient.reputationPenalty = 0;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_inspect_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_inspect_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, "...")
			.NextDialogue()
			.SetText(storeClient.displayName, "...")
			.SetEndAction(delegate {
				//Find and destroy narcotic
				bool isAnyNarcotic = false;
				// Matches are collected into a list first and destroyed afterwards in one call, so
				// no child list is changed while it is being iterated.
				List<GameItem> gameItemList = new List<GameItem>();
				foreach (GameItem item in EmporiumEntry.Instance.invElement.childItems) {
					if (item.IsTag("NARCOTIC")) {
						gameItemList.Add(item);
						isAnyNarcotic = true;
					}
				}
				foreach (GameItem item in EmporiumEntry.Instance.frontInvinvElement.childItems) {
					if (item.IsTag("NARCOTIC")) {
						gameItemList.Add(item);
						isAnyNarcotic = true;
					}
				}
				foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems) {
					if (item.IsTag("NARCOTIC")) {
						gameItemList.Add(item);
						isAnyNarcotic = true;
					}
				}
				foreach (GameItem item in EmporiumEntry.Instance.showcaseElement.childItems) {
					if (item.IsTag("NARCOTIC")) {
						gameItemList.Add(item);
						isAnyNarcotic = true;
					}
				}
				// Items are destroyed right after the found line is started, not when it ends.
				// Both outcomes use priority 6, above the 4 of item reactions. The found branch
				// leaves with 0f, the clear branch with the default call.
				if (isAnyNarcotic) {
					Dialogue dialogue = new Dialogue();
					dialogue
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_inspect_drugs_1"))
						.NextDialogue()
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_inspect_drugs_2"))
						.SetEndAction(delegate {
							DialogUIManager.Instance.CurrentClientLeave(0f);
						})
					;
					dialogue.priority = 6;
					DialogUIManager.Instance.StartDialogue(dialogue);
					GeneralHelper.DestroyGameItems(gameItemList);
					return;
				}
				//No narcotics found
				{
					Dialogue dialogue = new Dialogue();
					dialogue
						.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_inspect_clear"))
						.SetEndAction(delegate {
							DialogUIManager.Instance.CurrentClientLeave();
						})
					;
					dialogue.priority = 6;
					DialogUIManager.Instance.StartDialogue(dialogue);
					return;
				}
			});
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lun_duty_accept"))
			;
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_sec_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_client_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_sec_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_sec_3"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_lun_inspect_arrest_sec_4"))
			.SetEndAction(delegate {
				PlayerStore.Instance.storeClientData.officerLunArrested = true;
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor can be shot; her death is recorded in the client data.
	private static void SetupEleanor(StoreClient storeClient) {
		// Each Eleanor factory calls this right after setting the identifier. It makes her
		// shootable, lets holstering resume the dialogue, and records her death in
		// storeClientData. unholsterDialogue is a factory, so each drawn gun gets a new Dialogue,
		// with an English fallback if the key is missing.
		storeClient.nonShootable = false;
		storeClient.forceShootable = true;
		storeClient.holsterResumesDialogue = true;
		//Line played when the gun is drawn
		storeClient.unholsterDialogue = delegate () {
			return new Dialogue().SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_gun_drawn", "Whoa, you are scaring me..."));
		};
		storeClient.onShotDead = delegate () {
			PlayerStore.GetStoreClientData().isEleanorDead = true;
		};
	}

	/// <summary>
	/// Eleanor's first visit: buys FOOD with variety, with the budget taken from SERPICO_BOUNTY
	/// (300). The empty end action lets the deal follow the seventh line.
	/// </summary>
	public static StoreClient EleanorIntro() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorIntro";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorNormal();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.SetBudget(SERPICO_BOUNTY);
		storeClient.SetVariety();
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_intro_7"))
			.SetEndAction(delegate {
			})
			;
			
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Second visit: buys HOUSEHOLD_GOOD with a budget of 200.
	/// </summary>
	public static StoreClient Eleanor2() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor2";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorNormal();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("HOUSEHOLD_GOOD");
		storeClient.SetBudget(200);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor2_9"))
			.SetEndAction(delegate {
			})
			;
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor sells three essentials at wholesale.
	public static StoreClient Eleanor3() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor3";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorNoJewel();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(50);
		// No bargaining here. The three spawned goods are sold at wholesale 50 only.
		storeClient.isBargainAvailable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor3_no_family", "I don't have any family left."))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor3_8"))
			.SetEndAction(delegate {
				// ItemSpawner.Spawn is used here instead of DirectoryMaster.Item. The three items
				// appear at the end of the ninth line.
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("bottled_water_premium"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("box_tampon"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("neuroactive_perfume"));
			})
			;
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor buys food and can be given credits.
	public static StoreClient Eleanor4() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor4";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorSad();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(0);
		storeClient.isBargainAvailable = false;
		// isCreditsGiven makes the gift a one-shot for this client. The gift also requires 50
		// cash, and it then takes 50 and adds 1 to eleanorHelpedTimes. At 40 cash nothing happens.
		bool isCreditsGiven = false;
		System.Action giveCredits = delegate () {
			if (isCreditsGiven || PlayerStore.Instance.GetCash() < 50) {
				return;
			}
			isCreditsGiven = true;
			PlayerStore.Instance.ModCash(-50);
			PlayerStore.Instance.storeClientData.eleanorHelpedTimes++;
		};
		// Target of the credits choice. The player's line names the amount, and her reply ends the
		// visit with 0f.
		Dialogue allDone = new Dialogue();
		allDone
			.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor4_choice_credits", "[Give her {0} Credits]", 50))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_accept"))
			.SetEndAction(delegate () {
				DialogUIManager.Instance.CurrentClientLeave(0f);
			});
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_9"))
			.SetEndAction(delegate {
			})
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", allDone, giveCredits, delegate {
				// The choice's condition uses the same 50 as giveCredits, so the choice and the
				// charge agree.
				return PlayerStore.Instance.GetCash() >= 50;
			})
			;

		// Trades with her count double for reputation, per the multiplier of 2.
		storeClient.tradeReputationMultiplier = 2d;
		//Accept dialogue
		storeClient.acceptDealDialogue = new Dialogue();
		// Priority 6 lets the accept line override the choice. Its start hides the choice bubble.
		// Its end adds 1 to eleanorHelpedTimes and leaves, so selling food and giving credits both
		// count as help.
		storeClient.acceptDealDialogue.SetPriority(6);
		storeClient.acceptDealDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor4_accept"))
			.SetStartAction(delegate {
				DialogUIManager.Instance.HideChoiceBubble();
			})
			.SetEndAction(delegate {
				PlayerStore.Instance.storeClientData.eleanorHelpedTimes++;
				DialogUIManager.Instance.CurrentClientLeave(0f);
			});

		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("BREVAGE");
		// The crate trap is armed for visit 4, so an arrest here records eleanorArrestVisit as 4.
		AddEleanorCrateTrap(storeClient, 4);
		storeClient.CompleteClientCreation();

		return storeClient;
	}

	//Eleanor sells junk and materials at wholesale.
	public static StoreClient Eleanor5() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor5";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = ELEANOR_SCAV_SPRITE;
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(33);
		storeClient.isBargainAvailable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_9"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_10"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor5_11"))
			.SetEndAction(delegate {
				// Four junk and three material items, each drawn from its spawn table, so the
				// goods differ per visit.
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("junkTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("junkTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("junkTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("junkTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("materialTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("materialTable"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("materialTable"));
			})
			;
		// The trap is armed for visit 5. Dismissal then clears stolen status from every crate of
		// that id, through ClearEleanorCrateHeat.
		AddEleanorCrateTrap(storeClient, 5);
		storeClient.OnDismiss = ClearEleanorCrateHeat;
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Removes stolen status from every item whose identifier is ELEANOR_CRATE_ID. It does nothing
	/// when EmporiumEntry has no instance, so calling it outside the shop is harmless.
	/// </summary>
	public static void ClearEleanorCrateHeat() {
		if (EmporiumEntry.Instance == null) {
			return;
		}
		foreach (GameItem item in EmporiumEntry.Instance.GetAllItems()) {
			if (item.identifier == ELEANOR_CRATE_ID) {
				StolenHelper.RemoveStolenStatus(item);
			}
		}
	}

	//Eleanor explains her savings plan and sells general stock.
	public static StoreClient Eleanor6() {
		StoreClient storeClient = CreateEleanorSeller("eleanor6");
		string name = storeClient.displayName;
		// eleanorPlanDay below 0 is treated as not yet recorded, so only the first start writes
		// the day. The 800 in the fourth line is the same savings target checked by
		// CreateEleanorSeller. The end action adds general stock.
		storeClient.mainDialogue
			.SetStartAction(delegate {
				StoreClientData data = PlayerStore.Instance.storeClientData;
				if (data.eleanorPlanDay < 0) {
					data.eleanorPlanDay = StoreStation.Instance.dayCounter;
				}
			})
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_4", 800))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor6_6"))
			.SetEndAction(StoreClientList.AddScavGeneralStock);
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor's later savings sales: general stock and the amount still missing.
	public static StoreClient EleanorScav() {
		// Unlike the plan day, eleanorScavLastDay is overwritten on every start. The remaining
		// amount in the second line is read when this factory runs, not when the line shows.
		StoreClient storeClient = CreateEleanorSeller("eleanorScav");
		string displayName = storeClient.displayName;
		storeClient.mainDialogue
			.SetStartAction(delegate {
				PlayerStore.Instance.storeClientData.eleanorScavLastDay = StoreStation.Instance.dayCounter;
			})
			.SetText(displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_scav_1"))
			.NextDialogue()
			.SetText(displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_scav_2", StoreClientData.GetEleanorSavingsRemaining()))
			.NextDialogue()
			.SetText(displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_scav_3"))
			.SetEndAction(StoreClientList.AddScavGeneralStock);
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor tells her story and leaves on her own.
	public static StoreClient Eleanor7() {
		// Story visit she ends herself: not dismissable. The thirteenth line's end calls
		// DismissCurrentClient with false, true, true.
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor7";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = ELEANOR_SCAV_SPRITE;
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		string name = storeClient.displayName;
		//Main dialogue: thirteen lines
		Dialogue line = storeClient.mainDialogue
			.SetStartAction(delegate {
				StoreClientData data = PlayerStore.Instance.storeClientData;
				if (data.eleanorDriveVisitDay < 0) {
					data.eleanorDriveVisitDay = StoreStation.Instance.dayCounter;
				}
			})
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor7_1"));
		// Keys 2 to 13 are built by concatenation and each line is chained onto the previous, so
		// line ends up as the thirteenth line that gets the end action.
		for (int i = 2; i <= 13; i++) {
			line = line
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor7_" + i));
		}
		line.SetEndAction(delegate {
			PlayerStore.Instance.DismissCurrentClient(false, true, true);
		});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//A thug passes on a threat about Eleanor and leaves.
	public static StoreClient CreateEleanorThreat() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorThreat";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_black_market_thug");
		storeClient.spriteName = ELEANOR_UNCLE_SPRITE;
		StoreClientFactionSetup.InitBlackMarket(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		storeClient.arrestable = false;
		storeClient.nonShootable = true;
		string name = storeClient.displayName;
		storeClient.mainDialogue
			.SetStartAction(delegate {
				StoreClientData data = PlayerStore.Instance.storeClientData;
				if (data.eleanorThreatVisitDay < 0) {
					data.eleanorThreatVisitDay = StoreStation.Instance.dayCounter;
				}
			})
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_4"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_5", SERPICO_BOUNTY))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_threat_6"))
			.SetEndAction(delegate {
				PlayerStore.Instance.DismissCurrentClient(false, true, true);
			});
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//The player chooses between returning Eleanor for the bounty or leaking the story.
	public static StoreClient Eleanor8() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanor8";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = ELEANOR_SCAV_SPRITE;
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		string name = storeClient.displayName;
		//Only the first choice is kept
		System.Action<int> choose = delegate (int choice) {
			StoreClientData data = PlayerStore.Instance.storeClientData;
			// 0 means no choice yet. Return writes 1, leak writes 2, and the day of the first pick
			// is kept with it.
			if (data.eleanorDriveChoice != 0) {
				return;
			}
			data.eleanorDriveChoice = choice;
			data.eleanorChoiceDay = StoreStation.Instance.dayCounter;
		};
		Dialogue returnLine = new Dialogue();
		returnLine
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_eleanor8_choice_return"))
			.NextDialogue()
			.SetStartAction(delegate {
				// The choice itself does nothing, because its delegate is empty. The pick is
				// recorded when her first reply starts. The branch's end dismisses her, then pays
				// SERPICO_BOUNTY (300) and shows the bounty notice.
				choose(1);
			})
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_return_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_return_2"))
			.SetEndAction(delegate {
				PlayerStore.Instance.DismissCurrentClient(false, true, true);
				PlayerStore.Instance.ModCash(SERPICO_BOUNTY);
				StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_notify_eleanor_drive_bounty", SERPICO_BOUNTY), "default");
			});
		Dialogue leakLine = new Dialogue();
		leakLine
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_eleanor8_choice_leak"))
			.NextDialogue()
			.SetStartAction(delegate {
				// Read before choose(2), because choose writes the field. The leak news is queued,
				// with 1 and false, only if no choice was stored earlier.
				bool isFirstChoice = PlayerStore.Instance.storeClientData.eleanorDriveChoice == 0;
				choose(2);
				if (isFirstChoice) {
					StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListUnique.CreateEleanorLeakNews(), 1, false);
				}
			})
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_leak_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_leak_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_leak_3"))
			.SetEndAction(delegate {
				PlayerStore.Instance.DismissCurrentClient(false, true, true);
			});
		Dialogue askLine = new Dialogue();
		askLine
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_4"))
			.AddChoice(DirectoryMaster.Item("yes"), "", "", returnLine, delegate { })
			.AddChoice(DirectoryMaster.Item("yes"), "", "", leakLine, delegate { });
		//Main dialogue
		storeClient.mainDialogue
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_eleanor8_player"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor8_3"))
			.SetNextDialogue(askLine);
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Conclusion: Eleanor says goodbye with a gift; after a leak she comes back as a rebel who buys weapons.
	public static StoreClient Eleanor9() {
		StoreClient storeClient = new StoreClient();
		// Read once when the factory runs. The drive choice at creation time fixes which of the
		// two visits is built.
		bool isLeaked = PlayerStore.Instance.storeClientData.eleanorDriveChoice == 2;
		storeClient.identifier = "eleanor9";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		string name = storeClient.displayName;
		// eleanorConclusionDay below 0 means not yet set. Both branches start their main line with
		// this, so only the first start records the day.
		System.Action markConclusion = delegate {
			StoreClientData data = PlayerStore.Instance.storeClientData;
			if (data.eleanorConclusionDay < 0) {
				data.eleanorConclusionDay = StoreStation.Instance.dayCounter;
			}
		};
		// isGiven keeps the gift to one per client. It is used as the start action of the gift
		// line in both branches, so replaying that line adds no second perfume.
		bool isGiven = false;
		System.Action giveGift = delegate {
			if (isGiven) {
				return;
			}
			isGiven = true;
			GameItem perfume = ItemFeatureHelper.SetSecondHand(DirectoryMaster.Item("self_refilling_neuroactive_perfume"));
			PlayerStore.Instance.AddDirectSellingItemToTableMiddle(perfume, isOwend: true);
		};
		// Without a leak, she gives the second-hand self-refilling perfume, says goodbye over ten
		// lines, and dismisses herself.
		if (!isLeaked) {
			storeClient.spriteName = ELEANOR_SCAV_SPRITE;
			StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
			storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
			storeClient.dismissable = false;
			storeClient.mainDialogue
				.SetStartAction(markConclusion)
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_1"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_2"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_3"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_thanks"))
				.NextDialogue()
				.SetStartAction(giveGift)
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_gift"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_gift_2"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_free_bye"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_1"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_2"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_3"))
				.SetEndAction(delegate {
					PlayerStore.Instance.DismissCurrentClient(false, true, true);
				});
			storeClient.AddBasicDialog();
			storeClient.CompleteClientCreation();
			return storeClient;
		}
		// After a leak, she comes back with the rebel faction, buys WEAPON items up to
		// ELEANOR_REV_WEAPON_BUDGET (350), and becomes dismissable only when the main line ends.
		storeClient.spriteName = "eleanor_rev";
		StoreClientFactionSetup.InitRev(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("WEAPON");
		storeClient.SetBudget(ELEANOR_REV_WEAPON_BUDGET);
		storeClient.dismissable = false;
		storeClient.mainDialogue
			.SetStartAction(markConclusion)
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_thanks"))
			.NextDialogue()
			.SetStartAction(giveGift)
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_gift"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_gun"))
			.SetEndAction(delegate {
				storeClient.dismissable = true;
			});
		//Farewell, played once when she is dismissed or done
		bool isFarewellStarted = false;
		// Returns a new farewell each call. The first farewell to start sets isFarewellStarted,
		// drops the interceptor and locks dismissal, so the other path cannot start a second
		// farewell.
		System.Func<Dialogue> createFarewell = delegate {
			Dialogue farewell = new Dialogue();
			farewell
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_rev_bye"))
				.SetStartAction(delegate {
					isFarewellStarted = true;
					storeClient.tryInterceptDismiss = null;
					storeClient.dismissable = false;
					DialogUIManager.Instance.HideChoiceBubble();
				})
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_1"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_2"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor9_farewell_3"))
				.SetEndAction(delegate {
					// The final dismissal runs only if the current client is still this blueprint,
					// so a farewell that outlives her visit does not dismiss another client.
					if (PlayerStore.Instance.currentClientInstance != null
						&& PlayerStore.Instance.currentClientInstance.GetClientBlueprint() == storeClient) {
						PlayerStore.Instance.DismissCurrentClient(false, true, true);
					}
				});
			return farewell;
		};
		// Dismissing her starts a priority-7 farewell, and the result of StartDialogue reports
		// whether the dismissal was handled. Once a farewell has started, it returns false.
		storeClient.tryInterceptDismiss = delegate {
			if (isFarewellStarted) {
				return false;
			}
			Dialogue farewell = createFarewell();
			farewell.SetPriority(7);
			return DialogUIManager.Instance.StartDialogue(farewell);
		};
		storeClient.AddBasicDialog();
		// The all-done path gets its own farewell instance, so it and the interceptor never share
		// one Dialogue object.
		storeClient.allDoneDialogue = createFarewell();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Shared setup of Eleanor's savings sales. It leaves the main dialogue and
	/// CompleteClientCreation to its two callers, Eleanor6 and EleanorScav. Sales add to
	/// eleanorSavings toward 800, and each accepted deal gets a reaction line.
	/// </summary>
	private static StoreClient CreateEleanorSeller(string identifier) {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = identifier;
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = ELEANOR_SCAV_SPRITE;
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(ELEANOR_SCAV_WHOLESALE);
		//She stays after a failed bargain.
		storeClient.staysAfterFailedBargain = true;
		// Per-client locals: whether this deal crossed the target, and how much this deal paid so
		// far. onItemSold writes them, and onDealAccepted reads and resets them.
		bool isEnoughThisDeal = false;
		int paidThisDeal = 0;
		storeClient.onItemSold = delegate (GameItem item, int paid) {
			StoreClientData data = PlayerStore.Instance.storeClientData;
			// Savings rise by each payment, negative payments counted as 0. Reaching the target is
			// flagged only on the sale that crosses 800: from 750, a payment of 80 reaches 830,
			// sets the flag and records the day; a later sale from 830 flags nothing.
			bool wasUnderTarget = data.eleanorSavings < 800;
			data.eleanorSavings += Mathf.Max(0, paid);
			paidThisDeal += Mathf.Max(0, paid);
			if (wasUnderTarget && data.eleanorSavings >= 800) {
				isEnoughThisDeal = true;
				data.eleanorSavingsDoneDay = StoreStation.Instance.dayCounter;
			}
		};
		storeClient.onDealAccepted = delegate () {
			// The per-deal total is reset first, so the next deal starts counting from 0 whatever
			// branch runs below.
			bool sold = paidThisDeal > 0;
			paidThisDeal = 0;
			//Savings target reached on this deal
			if (isEnoughThisDeal) {
				isEnoughThisDeal = false;
				Dialogue done = new Dialogue();
				done.SetPriority(7);
				done
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_scav_enough_1"))
					.NextDialogue()
					.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_scav_enough_2"));
				DialogUIManager.Instance.StartDialogue(done, true);
			} else if (sold) {
				// No remaining-amount line once the target is met, or once the current client's
				// business is done.
				if (PlayerStore.Instance.storeClientData.eleanorSavings >= 800) {
					return;
				}
				//No reaction once the client's business is done.
				StoreClientInstance current = PlayerStore.Instance.currentClientInstance;
				if (current != null && StoreClientInstance.IsClientBusinessDone(current)) {
					return;
				}
				Dialogue reactions = new Dialogue();
				reactions.SetPriority(7);
				reactions.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor6_to_go", StoreClientData.GetEleanorSavingsRemaining()));
				// forcedStart lets the remaining-amount line play again after every later deal.
				DialogUIManager.Instance.StartDialogue(reactions, forcedStart: true);
			}
		};
		storeClient.AddBasicDialog();
		// Priority 4. The text is set at creation and set again when the line starts, because
		// savings can change during the visit. Its end dismisses her with false, true, true.
		Dialogue allDone = new Dialogue();
		allDone.SetPriority(4);
		allDone.SetText(storeClient.displayName, EleanorAllDoneLine());
		allDone.SetStartAction(delegate {
			//Refresh the line when it starts.
			allDone.SetText(storeClient.displayName, EleanorAllDoneLine());
		});
		allDone.SetEndAction(delegate {
			PlayerStore.Instance.DismissCurrentClient(false, true, true);
		});
		storeClient.allDoneDialogue = allDone;
		return storeClient;
	}

	//Farewell line: a generic one once the savings are complete, otherwise the amount still missing.
	private static string EleanorAllDoneLine() {
		// Uses the same 800 target as onItemSold. At or above it a generic random done line is
		// returned; below it, the remaining-amount line with an English fallback.
		return PlayerStore.Instance.storeClientData.eleanorSavings >= 800
			? StoreClientDialogList.GetRandomDialogDoneString()
			: LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_scav_all_done", "That's all I have today. {0} more Credits and I can hire the investigator.", StoreClientData.GetEleanorSavingsRemaining());
	}

	//Her "uncle" leaves a free crate for her on the table. Taking the deal keeps it; reporting takes it back.
	public static StoreClient CreateEleanorUncle() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorUncle";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor_uncle");
		storeClient.spriteName = ELEANOR_UNCLE_SPRITE;
		StoreClientFactionSetup.InitBlackMarket(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.isBargainAvailable = false;
		storeClient.nonShootable = true;
		storeClient.dismissable = false;
		storeClient.arrestable = false;
		//Reporting him does not hurt faction standing.
		storeClient.reportDegradesFaction = false;
		// Null until the crate is placed. The report, deal and arrest handlers all test it, so
		// before the sale they do nothing.
		GameItem crate = null;
		//Puts the free crate on the table once; he can be arrested from then on.
		System.Action sale = delegate () {
			// sale is attached to the end of the second line and to the start of the third, so
			// whichever runs first places the crate. This check turns the other call into a no-op,
			// leaving one crate. He becomes arrestable only once the crate is out.
			if (crate != null) {
				return;
			}
			crate = DirectoryMaster.Item(ELEANOR_CRATE_ID);
			crate.AddItemFeature(ItemFeatureList.FreeFeature());
			PlayerStore.Instance.AddDirectSellingItemToTableMiddle(crate);
			storeClient.arrestable = true;
		};
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_2"))
			.SetEndAction(sale)
			.NextDialogue()
			.SetStartAction(sale)
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_7"))
			.SetEndAction(delegate {
				// He can be dismissed only after his last line or an accepted deal. Both set
				// dismissable true.
				storeClient.dismissable = true;
			});
		//Taking the deal removes the free feature.
		storeClient.onDealAccepted = delegate () {
			storeClient.dismissable = true;
			// The free feature is removed only while the crate is still in some inventory.
			if (crate != null && crate.parentInventory != null) {
				crate.RemoveItemFeatureByID("free");
			}
		};
		//Reporting takes the crate back.
		storeClient.onReportAction = delegate () {
			// Acts only on a placed, still-owned crate. In the front or back inventory it is just
			// marked unowned. Anywhere else it is put back in the table middle.
			if (crate == null || crate.parentInventory == null || !GeneralHelper.IsItemOwned(crate)) {
				return;
			}
			if ((EmporiumEntry.Instance.frontInvinvElement.childItems.Contains(crate))
				|| (EmporiumEntry.Instance.backInvinvElement.childItems.Contains(crate))) {
				GeneralHelper.SetItemOwned(crate, false);
				return;
			}
			//Otherwise put it back on the table.
			PlayerStore.Instance.AddDirectSellingItemToTableMiddle(crate);
		};
		// On capture his shown name becomes the thug's, and eleanorUncleReported is set.
		storeClient.onCaptureAction = delegate () {
			storeClient.displayName = LocHelper.GetLocalizedClientName("name_black_market_thug");
			PlayerStore.Instance.storeClientData.eleanorUncleReported = true;
		};
		storeClient.customOnArrestDialogue = new Dialogue();
		storeClient.customOnArrestDialogue
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_arrest_sec_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_arrest_sec_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_arrest_client_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_eleanor_uncle_arrest_sec_3"))
			.SetEndAction(delegate {
				//An unowned crate still on the table is removed.
				if (crate != null && crate.parentInventory != null && !GeneralHelper.IsItemOwned(crate)) {
					crate.Destroy();
				}
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		storeClient.AddBasicDialog();
		// Priority-4 done line with an English fallback. No end action is set on it here.
		storeClient.allDoneDialogue = new Dialogue();
		storeClient.allDoneDialogue.priority = 4;
		storeClient.allDoneDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_uncle_handed", "Good. Her hands, not yours. I'll know."));
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor thanks the player for the warning with a free reward.
	public static StoreClient EleanorWarned() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorWarned";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorNoJewel();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		string name = storeClient.displayName;
		//Free reward: a used water purifier or a perfume with a few uses left.
		BarterOffer offer = BarterOfferList.CreateFreeRewardChoice(
			LocHelper.GetLocalizedUI("ui_eleanor_reward_body"),
			new System.Action[]{
				delegate () {
					// The purifier's current durability is set to ELEANOR_GIFT_PURIFIER_DURABILITY
					// (175), and both limit arguments get its maximum durability.
					GameItem purifier = DirectoryMaster.Item("portable_water_purifier");
					DurabilityHelper.SetDurability(purifier, ELEANOR_GIFT_PURIFIER_DURABILITY, DurabilityHelper.GetMaxDurability(purifier), DurabilityHelper.GetMaxDurability(purifier));
					PlayerStore.Instance.AddDirectSellingItemToTableMiddle(purifier);
				},
				delegate () {
					GameItem spray = DirectoryMaster.Item("pheromone_perfume");
					// The perfume's use count is set to ELEANOR_GIFT_PERFUME_USES (5) before it
					// reaches the table middle.
					UseCountHelper.SetCurrentUseCount(spray, ELEANOR_GIFT_PERFUME_USES);
					PlayerStore.Instance.AddDirectSellingItemToTableMiddle(spray);
				}});
		storeClient.SetBarterOffer(offer);
		//Repeat line that reopens the offer
		Dialogue readback = new Dialogue();
		// eleanorWarnedDay below 0 means not yet recorded, so only the first start writes the day.
		storeClient.mainDialogue
			.SetStartAction(delegate () {
				StoreClientData data = PlayerStore.Instance.storeClientData;
				if (data.eleanorWarnedDay < 0) {
					data.eleanorWarnedDay = StoreStation.Instance.dayCounter;
				}
			})
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_player"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_1"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_4"))
			.SetNextDialogue(readback);
		// readback follows the main dialogue and is also the repeat dialogue. Each time it ends,
		// the barter offer is instanced again, so the reward can be reopened.
		readback
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_5"))
			.SetEndAction(delegate () {
				storeClient.barterOffer.InstanciateOffer();
			});
		storeClient.repeatDialogue = readback;
		storeClient.CompleteClientCreation();
		// Assigned after CompleteClientCreation has run. Its end action ends the visit with
		// CurrentClientLeave.
		storeClient.acceptDealDialogue = new Dialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_eleanor_warned_leave"))
			.SetEndAction(delegate () {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		return storeClient;
	}

	//When the owned crate lands on a counter, she is arrested a short beat later if she is still at the register with the crate in front of her.
	private static void AddEleanorCrateTrap(StoreClient eleanor, int visit) {
		// isSprung is per call, so visit 4 and visit 5 each have their own trap. The handler is
		// added with +=, so handlers already on onItemAddedToCounters are kept.
		bool isSprung = false;
		eleanor.onItemAddedToCounters += delegate (GameItem other) {
			// Only the first owned crate with the crate id sets the trap off. Null items, other
			// ids and unowned crates are ignored.
			if (isSprung || other == null || other.identifier != ELEANOR_CRATE_ID || !GeneralHelper.IsItemOwned(other)) {
				return;
			}
			isSprung = true;
			DialogUIManager.Instance.StartCoroutine(
				MetaHelper.WaitAndDo(CASE_UNLOCK_BEAT, delegate () {
					// Checked after the 0.3 s beat: she must still be the current client, and the
					// crate must be in the back or front inventory. If either fails, the trap
					// re-arms.
					bool isAtRegister = PlayerStore.Instance.currentClientInstance != null
						&& PlayerStore.Instance.currentClientInstance.GetClientBlueprint() == eleanor;
					bool isInFront = EmporiumEntry.Instance.backInvinvElement.childItems.Contains(other)
						|| EmporiumEntry.Instance.frontInvinvElement.childItems.Contains(other);
					if (!isAtRegister || !isInFront) {
						//She or the crate left in the meantime.
						isSprung = false;
						return;
					}
					// The crate is marked unowned, and her arrest dialogue is installed before the
					// arrest call. On success the arrest, its day and the visit number are stored.
					GeneralHelper.SetItemOwned(other, false);
					eleanor.customOnArrestDialogue = CreateEleanorArrest(other);
					if (PlayerStore.Instance.ArrestCurrentClientForStolenGoods()) {
						StoreClientData data = PlayerStore.Instance.storeClientData;
						data.eleanorArrested = true;
						data.eleanorArrestDay = StoreStation.Instance.dayCounter;
						data.eleanorArrestVisit = visit;
					} else {
						//Arrest not possible: undo.
						GeneralHelper.SetItemOwned(other, true);
						eleanor.customOnArrestDialogue = null;
						isSprung = false;
					}
				})
			);
		};
	}

	//Her arrest over the stolen crate; the crate is confiscated.
	private static Dialogue CreateEleanorArrest(GameItem crate) {
		// Four lines alternating SEC and CLIENT. At the end the crate is destroyed if it is still
		// in an inventory, then normal play resumes.
		Dialogue line = new Dialogue();
		line
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_eleanor_arrest_sec_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_eleanor_arrest_client_1"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_eleanor_arrest_sec_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_eleanor_arrest_client_2"))
			.SetEndAction(delegate () {
				if (crate != null && crate.parentInventory != null) {
					crate.Destroy();
				}
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		return line;
	}

	//A security officer offers three choices for Eleanor: pay her 500 bail, vouch for her with 40 security reputation, or decline.
	public static StoreClient CreateEleanorBailOfficer() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorBailOfficer";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
		storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		storeClient.arrestable = false;
		storeClient.nonShootable = true;
		string name = storeClient.displayName;
		// Every branch ends with this same leave.
		System.Action leave = delegate () {
			DialogUIManager.Instance.CurrentClientLeave();
		};
		// 0 means undecided. Pay writes 1, vouch 2, decline 3. Only the first call stores a choice
		// and its day.
		System.Action<int> choose = delegate (int choice) {
			StoreClientData data = PlayerStore.Instance.storeClientData;
			if (data.eleanorBailChoice != 0) {
				return;
			}
			data.eleanorBailChoice = choice;
			data.eleanorBailDay = StoreStation.Instance.dayCounter;
		};
		// Rechecks at pick time that no choice exists and cash is at least 500. Cash is taken only
		// when both hold, and only then is 1 recorded.
		System.Action payBail = delegate () {
			if (PlayerStore.Instance.storeClientData.eleanorBailChoice != 0) {
				return;
			}
			if (PlayerStore.Instance.GetCash() < 500) {
				return;
			}
			PlayerStore.Instance.ModCash(-500);
			choose(1);
		};
		Dialogue payDone = new Dialogue();
		payDone
			.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_choice_pay", "[Pay her bail ({0} Credits)]", 500))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_paid", "Paid in full. She'll be out by tomorrow."))
			.SetEndAction(leave);
		Dialogue vouchDone = new Dialogue();
		vouchDone
			.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_choice_vouch", "[Vouch for her ({0} Security rep+)]", 40))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_vouched", "Ok, you've done a few favors for us. We will let this slide."))
			.SetEndAction(leave);
		Dialogue leaveDone = new Dialogue();
		leaveDone
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_decline"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_declined", "Suit yourself. She stays where she is."))
			.SetEndAction(leave);
		storeClient.mainDialogue
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_1", "Shopkeeper. A word about the girl we picked up here, Eleanor."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_2", "She swears someone set her up. She says you might be willing to post her bail."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_bail_3", "Bail is set at {0} Credits.", 500))
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", payDone, payBail, delegate () {
				return PlayerStore.Instance.GetCash() >= 500;
			})
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", vouchDone, delegate () {
				choose(2);
			}, delegate () {
				// The vouch choice requires a security reputation of at least 40. Picking it
				// records 2 without taking cash.
				return StoreReputation.GetSecReputation() >= 40;
			})
			.AddChoice(DirectoryMaster.Item("$"), "no choice", "", leaveDone, delegate () {
				// Decline records 3. Its condition delegate is null.
				choose(3);
			}, null);
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	//Eleanor back after her release, thanking the player.
	public static StoreClient EleanorFreed() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "eleanorFreed";
		SetupEleanor(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_eleanor");
		storeClient.spriteName = SpriteDict.GetUniqueEleanorSad();
		StoreClientFactionSetup.InitUpperLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = false;
		storeClient.arrestable = false;
		string name = storeClient.displayName;
		storeClient.mainDialogue
			.SetStartAction(delegate () {
				//Only the first visit counts.
				StoreClientData data = PlayerStore.Instance.storeClientData;
				if (data.eleanorFreedVisitDay >= 0) {
					return;
				}
				// On the first freed visit the day is stored, eleanorArrested is cleared and
				// eleanorHelpedTimes rises by 1. Later visits skip all three.
				data.eleanorFreedVisitDay = StoreStation.Instance.dayCounter;
				data.eleanorArrested = false;
				data.eleanorHelpedTimes++;
			})
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_freed_1", "Security let me go. They said it was thanks to you."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_freed_2", "That crate wasn't mine and I don't have an uncle."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_freed_3", "Someone wanted me behind bars, just like my mother."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_eleanor_freed_4", "I won't forget this. Thank you."))
			.SetEndAction(delegate () {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Serpico's first visit: a security buyer of TREAT and FOOD, budget 100, not arrestable. The
	/// empty end action lets the deal follow.
	/// </summary>
	public static StoreClient Serpico1() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico1";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_serpico");
		storeClient.spriteName = "serpico";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.arrestable = false;
		storeClient.SetBudget(100);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico1_8"))
			.SetEndAction(delegate {
			})
			;
			
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Buys ALCOHOL only, budget 120.
	/// </summary>
	public static StoreClient Serpico3() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico3";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_serpico");
		storeClient.spriteName = "serpico";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.arrestable = false;
		storeClient.SetBudget(120);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico3_8"))
			.SetEndAction(delegate {
			})
			;
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Buys FOOD, BREVAGE and TREAT, budget 120. ALCOHOL is on the black tag list.
	/// </summary>
	public static StoreClient Serpico4() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico4";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_serpico");
		storeClient.spriteName = "serpico";
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.arrestable = false;
		storeClient.SetBudget(120);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico4_6"))
			.SetEndAction(delegate {
			})
			;
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.clientBuyingTagList.Add("BREVAGE");
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBlackTagList.Add("ALCOHOL");
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// A security officer with a random sprite delivers eight lines and leaves at the end of the
	/// last one.
	/// </summary>
	public static StoreClient Serpico5() {
		//Security
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico5";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
		storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
		StoreClientFactionSetup.InitSecurity(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.arrestable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico5_8"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Serpico as a wanted lower-level citizen, with SetWanted given SERPICO_BOUNTY, an empty
	/// string and false. Capture sets serpicoReported, and the arrest scene ends with the client
	/// hidden.
	/// </summary>
	public static StoreClient Serpico6() {
		//Serpico
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico6";
		SerpicoStoryline.SetupShootable(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_serpico");
		storeClient.spriteName = "serpico";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.SetWanted(SERPICO_BOUNTY, "", false);
		storeClient.onCaptureAction = delegate () {
			PlayerStore.GetStoreClientData().serpicoReported = true;
		};
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_5"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave(0f);
			})
			;
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		// The gunshot plays when the first SEC line starts, and the client object is hidden when
		// it ends. The remaining SEC lines play before normal play resumes.
		storeClient.customOnArrestDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_1"))
			.SetStartAction(delegate {
				AudioManager.Instance.Play2("pistol_burst");
			})
			.SetEndAction(delegate {
				StoreUIManager.Instance.clientGameObject.gameObject.SetActive(value: false);
			})
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_3"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_4"))
			.SetEndAction(delegate {
				//Back to normal play
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			})
			;
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.CompleteClientCreation();
		return storeClient;
	}
	
	/// <summary>
	/// Serpico as a wanted scav, with wanted 600, asks where his documents go. The choices store 1,
	/// 2 or 3 in serpicoDocumentChoice, and capture stores 4.
	/// </summary>
	public static StoreClient Serpico7() {
		//Serpico
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "serpico7";
		SerpicoStoryline.SetupShootable(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_serpico");
		storeClient.spriteName = "serpico_scav";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.SetWanted(600, "", false);
		storeClient.onCaptureAction = delegate () {
			//Reported to Security
			PlayerStore.GetStoreClientData().serpicoDocumentChoice = 4;
		};
		Dialogue optionRev = new Dialogue();
		Dialogue optionBmp = new Dialogue();
		Dialogue optionSec = new Dialogue();
		Dialogue direct = new Dialogue();
		optionRev
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_serpico7_choice_rev"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_rev_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_rev_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_rev_3"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		optionBmp
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_serpico7_choice_bm"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_bm_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_bm_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_bm_3"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		// The security option's text is formatted with 50. The same 50 is the reputation this
		// choice requires further down.
		optionSec.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_serpico7_choice_sec", 50))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_sec_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_sec_2"))
			.SetEndAction(delegate {
				DialogUIManager.Instance.CurrentClientLeave();
			})
			;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_5"))
			.SetNextDialogue(direct)
			;
		// direct follows the fifth main line. The third choice is offered only with a security
		// reputation of at least 50. Each choice writes its number when picked, before its branch
		// lines play.
		direct
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico7_ask"))
			.AddChoice(DirectoryMaster.Item("$"), "-", "", optionRev, delegate { PlayerStore.GetStoreClientData().serpicoDocumentChoice = 1; })
			.AddChoice(DirectoryMaster.Item("$"), "-", "", optionBmp, delegate { PlayerStore.GetStoreClientData().serpicoDocumentChoice = 2; })
			.AddChoice(DirectoryMaster.Item("$"), "-", "", optionSec, delegate { PlayerStore.GetStoreClientData().serpicoDocumentChoice = 3; }, delegate { return StoreReputation.GetSecReputation() >= 50; })
			;
		//On arrest dialogue
		storeClient.customOnArrestDialogue = new Dialogue();
		// Reuses Serpico6's arrest keys and order: shot sound at the start of the first SEC line,
		// client hidden at its end.
		storeClient.customOnArrestDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_client"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_1"))
			.SetStartAction(delegate {
				AudioManager.Instance.Play2("pistol_burst");
			})
			.SetEndAction(delegate {
				StoreUIManager.Instance.clientGameObject.gameObject.SetActive(value: false);
			})
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_2"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_3"))
			.NextDialogue()
			.SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_4"))
			.SetEndAction(delegate {
				//Back to normal play
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			})
			;
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Nellis buys TREAT and FOOD, budget 120. The empty end action lets the deal follow the
	/// twelfth line.
	/// </summary>
	public static StoreClient Nellis1() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "nellis1";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_nellis");
		storeClient.spriteName = "nellis";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(120);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_9"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_10"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_11"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis1_12"))
			.SetEndAction(delegate {
			})
			;
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Nellis buys TREAT and ALCOHOL, budget 140.
	/// </summary>
	public static StoreClient Nellis2() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "nellis2";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_nellis");
		storeClient.spriteName = "nellis";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(140);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_9"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_10"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_11"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis2_12"))
			.SetEndAction(delegate {
			})
			;
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Nellis sells three corrupt and two ruined system modules at wholesale 50. Buying tags are
	/// also set.
	/// </summary>
	public static StoreClient Nellis3() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "nellis3";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_nellis");
		storeClient.spriteName = "nellis";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.SetWholesale(50);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis3_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis3_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis3_3"))
			.SetEndAction(delegate {
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_corrupt"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_corrupt"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_corrupt"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_ruined"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_ruined"));
			})
			;
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Nellis buys TREAT and ALCOHOL, budget 160.
	/// </summary>
	public static StoreClient Nellis4() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "nellis4";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_nellis");
		storeClient.spriteName = "nellis";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.SetBudget(160);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_nellis4_7"))
			.SetEndAction(delegate {
			})
			;
		storeClient.clientBuyingTagList.Add("TREAT");
		storeClient.clientBuyingTagList.Add("ALCOHOL");
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// The landlord sells four spawned goods at wholesale -10. alwaysRejectBadBargain is set, and
	/// he is not arrestable.
	/// </summary>
	public static StoreClient LandlordWholesale() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "landlord_wholesale";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_landlord");
		storeClient.spriteName = "landlord";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.alwaysRejectBadBargain = true;
		storeClient.arrestable = false;
		storeClient.SetWholesale(-10);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_ws_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_ws_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_ws_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_ws_4"))
			.SetEndAction(delegate {
				GameItem gameItem = ItemSpawner.Spawn("neuroactive_perfume");
				PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("cat_bar"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("li_eat_snackbar"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("toilet_paper"));
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Grandpa Cheng's intro: buys FOOD, refuses LUXURY_ITEM, budget 200, not arrestable.
	/// </summary>
	public static StoreClient GrandpaChengIntro() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "grandpa_cheng_intro";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_grandpa_cheng");
		storeClient.spriteName = "grandpa_cheng";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("FOOD");
		storeClient.clientBlackTagList.Add("LUXURY_ITEM");
		storeClient.arrestable = false;
		storeClient.SetBudget(200);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_9"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_10"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_intro_11"))
			.SetEndAction(delegate {
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// A lower-level citizen sent by Cheng: random lower male sprite, buys MEDICAL, refuses
	/// LUXURY_ITEM, budget 150.
	/// </summary>
	public static StoreClient GrandpaChengReferral() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "grandpa_cheng_referral";
		storeClient.nonShootable = true;
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_level_citizen");
		storeClient.spriteName = SpriteDict.GetRandomLowerMaleSpriteName();
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("MEDICAL");
		storeClient.clientBlackTagList.Add("LUXURY_ITEM");
		storeClient.SetBudget(150);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ref_8"))
			.SetEndAction(delegate {
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Cheng buys MATERIAL, refuses LUXURY_ITEM, budget 200.
	/// </summary>
	public static StoreClient GrandpaCheng2() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "grandpa_cheng_2";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_grandpa_cheng");
		storeClient.spriteName = "grandpa_cheng";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.BUY;
		storeClient.clientBuyingTagList.Add("MATERIAL");
		storeClient.clientBlackTagList.Add("LUXURY_ITEM");
		storeClient.arrestable = false;
		storeClient.SetBudget(200);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_9"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng2_10"))
			.SetEndAction(delegate {
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Cheng sells three goods at wholesale -33 after six lines.
	/// </summary>
	public static StoreClient GrandpaCheng3() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "grandpa_cheng_3";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_grandpa_cheng");
		storeClient.spriteName = "grandpa_cheng";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.arrestable = false;
		storeClient.SetWholesale(-33);
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng3_6"))
			.SetEndAction(delegate {
				//Nudka, premium water and neuroactive perfume
				GameItem gameItem = ItemSpawner.Spawn("neuroactive_perfume");
				PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("nudka"));
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("bottled_water_premium"));
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// SetupSawyer runs before the name and sprite are set. After eight lines he dismisses himself
	/// with false, true, true.
	/// </summary>
	public static StoreClient SawyerGrandpaCheng() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "sawyer_grandpa_cheng";
		StoreClientListStory.SetupSawyer(storeClient);
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_sawyer");
		storeClient.spriteName = "sawyer";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.arrestable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_cheng_8"))
			.SetEndAction(delegate {
				PlayerStore.Instance.DismissCurrentClient(false, true, true);
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Sale with bargaining off. All twelve items (4 processed_meat, 5 nutrifruit, 3 galaxy_blend)
	/// carry the free feature.
	/// </summary>
	public static StoreClient GrandpaChengIll() {
		//Gives free meat, fruit and galaxy blend when he gets sick
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "grandpa_cheng_ill";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_grandpa_cheng");
		storeClient.spriteName = "grandpa_cheng";
		StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
		storeClient.clientIntent = StoreClient.ClientIntent.SELL;
		storeClient.arrestable = false;
		storeClient.isBargainAvailable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_6"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_7"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_8"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cheng_ill_9"))
			.SetEndAction(delegate {
				for (int i=0; i<4; i++) {
					GameItem gameItem = DirectoryMaster.Item("processed_meat");
					gameItem.AddItemFeature(ItemFeatureList.FreeFeature());
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				}
				for (int i = 0; i < 5; i++) {
					GameItem gameItem = DirectoryMaster.Item("nutrifruit");
					gameItem.AddItemFeature(ItemFeatureList.FreeFeature());
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				}
				for (int i = 0; i < 3; i++) {
					GameItem gameItem = DirectoryMaster.Item("galaxy_blend");
					gameItem.AddItemFeature(ItemFeatureList.FreeFeature());
					PlayerStore.Instance.AddDirectSellingItemToTable(gameItem);
				}
			})
			;
		storeClient.AddBasicDialog();
		storeClient.CompleteClientCreation();
		return storeClient;
	}

	/// <summary>
	/// Dialogue visit with a pink bubble, no faction setup, dismissable and not arrestable. After
	/// six lines it hands over a scav_token, with true as the second argument, and dismisses
	/// itself. It returns without calling CompleteClientCreation.
	/// </summary>
	public static StoreClient WildGrandpaCheng() {
		StoreClient storeClient = new StoreClient();
		storeClient.identifier = "wild_grandpa_cheng";
		storeClient.displayName = LocHelper.GetLocalizedClientName("name_joe");
		storeClient.spriteName = "joe";
        storeClient.bubbleColor = "pink";
		storeClient.nonShootable = true;
		storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
		storeClient.dismissable = true;
		storeClient.arrestable = false;
		//Main dialogue
		storeClient.mainDialogue
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_1"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_2"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_3"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_4"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_5"))
			.NextDialogue()
			.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_cheng_6"))
			.SetEndAction(delegate {
				PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("scav_token"), true);
				PlayerStore.Instance.DismissCurrentClient(false, true, true);
			})
			;
		return storeClient;
	}
}
