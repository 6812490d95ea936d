/*
 * Builds the store's conversations as chains of Dialogue nodes: deal chatter, budget and shutter
 * lines, mentor tutorials, security inspections and fines, arrests and shootouts. Each factory
 * creates a fresh head Dialogue, links nodes with SetText and NextDialogue using localized keys
 * from LocHelper, and returns that head node. Start and end actions on chosen nodes change game
 * state through singletons such as PlayerStore, StoreUIManager, ContrabandHelper, AugHelper and
 * NetworkUpgrade. Several factories read PlayerStore.Instance.currentClientInstance or playerCash
 * while the chain is being built, so that state must be current at call time. The random line
 * pickers draw from fixed key pools held in static fields.
 */
using UnityEngine;

/// <summary>
/// All members are static; the state these dialogues read and change lives in the singletons they
/// call, not in this class.
/// </summary>
public class StoreClientDialogList
{
	/// <summary>
	/// Key pools for the random pickers below; each picker indexes with RNG.GetRandomInt(0, Count -
	/// 1), so the bound passed is the last index and keys can be added or removed here without
	/// touching the pickers. This pool holds 10 keys, the done pool 14.
	/// </summary>
	private static readonly LocalizedLines acceptedDealDialogues = LocalizedLines.Dialogue("dialog_deal_accepted_1", "dialog_deal_accepted_2", "dialog_deal_accepted_3", "dialog_deal_accepted_4", "dialog_deal_accepted_5", "dialog_deal_accepted_6", "dialog_deal_accepted_7", "dialog_deal_accepted_8", "dialog_deal_accepted_9", "dialog_deal_accepted_10");
	private static readonly LocalizedLines doneDealDialogues = LocalizedLines.Dialogue("dialog_deal_done_1", "dialog_deal_done_2", "dialog_deal_done_3", "dialog_deal_done_4", "dialog_deal_done_5", "dialog_deal_done_6", "dialog_deal_done_7", "dialog_deal_done_8", "dialog_deal_done_9", "dialog_deal_done_10", "dialog_deal_done_11", "dialog_deal_done_12", "dialog_deal_done_13", "dialog_deal_done_14");
	/// <summary>
	/// Arrest lines for any current client whose faction is not FACTION_BLACK_MARKET, including the
	/// case where there is no current client.
	/// </summary>
	private static readonly LocalizedLines arrestClient = LocalizedLines.Dialogue("dialog_arrest_client_1", "dialog_arrest_client_2", "dialog_arrest_client_3", "dialog_arrest_client_4", "dialog_arrest_client_5");

	/// <summary>
	/// Read only by GetRandomArrestClient, and only when the current client's blueprint faction is
	/// FACTION_BLACK_MARKET.
	/// </summary>
	private static readonly LocalizedLines arrestClientBlackMarket = LocalizedLines.Dialogue("dialog_arrest_blackmarket_1", "dialog_arrest_blackmarket_2", "dialog_arrest_blackmarket_3", "dialog_arrest_blackmarket_4", "dialog_arrest_blackmarket_5");

	/// <summary>
	/// Read only by GetRandomArrestClientCriminal, which feeds ClientArrestDialogCriminal.
	/// </summary>
	private static readonly LocalizedLines arrestClientCriminal = LocalizedLines.Dialogue("dialog_arrest_criminal_1", "dialog_arrest_criminal_2", "dialog_arrest_criminal_3", "dialog_arrest_criminal_4", "dialog_arrest_criminal_5", "dialog_arrest_criminal_6");

	/// <summary>
	/// Security officer replies; both arrest dialogues use a random one as their second node,
	/// spoken as "SEC".
	/// </summary>
	private static readonly LocalizedLines arrestSec = LocalizedLines.Dialogue("dialog_arrest_sec_1", "dialog_arrest_sec_2", "dialog_arrest_sec_3", "dialog_arrest_sec_4", "dialog_arrest_sec_5", "dialog_arrest_sec_6");

	public static string GetRandomDialogAcceptedString()
	{
		// With the 10 accepted keys the upper bound passed is 9; a fresh pick is made on each
		// call, so repeats are possible.
		return acceptedDealDialogues[RNG.GetRandomInt(0, acceptedDealDialogues.Count - 1)];
	}

	public static Dialogue GetRandomDialogAccepted()
	{
		// The speaker is the literal "CLIENT" rather than a client name, and priority 4 matches
		// the other client utility lines here.
		Dialogue obj = new Dialogue().SetText("CLIENT", GetRandomDialogAcceptedString());
		obj.priority = 4;
		return obj;
	}

	public static string GetRandomDialogDoneString()
	{
		// With 14 done keys the upper bound passed is 13.
		return doneDealDialogues[RNG.GetRandomInt(0, doneDealDialogues.Count - 1)];
	}

	public static Dialogue GetRandomDialogDone()
	{
		Dialogue obj = new Dialogue().SetText("CLIENT", GetRandomDialogDoneString());
		obj.priority = 4;
		return obj;
	}

	public static Dialogue CreateOutOfBudgetDialogue(string clientName)
	{
		Dialogue dialogue = new Dialogue();
		dialogue.priority = 4;
		// Falls back to the generic line when there is no current client or its budget is 0. For
		// example, budget 0 gives dialog_util_out_of_budget; budget 35 gives the amount line with
		// 35.
		if (PlayerStore.Instance.currentClientInstance == null || PlayerStore.Instance.currentClientInstance.GetClientBlueprint().GetBudget() == 0)
		{
			dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_out_of_budget")).SetEndAction(delegate
			{
			});
		}
		else
		{
			// The budget is read again here and passed as the format argument of the amount line.
			dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_out_of_budget_amount", PlayerStore.Instance.currentClientInstance.GetClientBlueprint().GetBudget())).SetEndAction(delegate
			{
			});
		}
		return dialogue;
	}

	public static Dialogue CreateAlreadyBoughtDialog(string clientName)
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 4
		};
		// Single node with priority 4; its end action does nothing, so the conversation just ends.
		dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_already_bought")).SetEndAction(delegate
		{
		});
		return dialogue;
	}

	public static Dialogue CreateNoContrabandDialog(string clientName)
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 4
		};
		dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_no_contraband")).SetEndAction(delegate
		{
		});
		return dialogue;
	}

	public static Dialogue CreateDefaultAllDoneDialog(string clientName)
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 4
		};
		// Two nodes; the end action sits on the second, so the current client is told to leave,
		// with the argument 1f, only after both lines have played.
		dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_all_done_1")).NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_all_done_2"))
			.SetEndAction(delegate
			{
				DialogUIManager.Instance.CurrentClientLeave(1f);
			});
		return dialogue;
	}

	public static Dialogue CreateShutterDownClose(string clientName)
	{
		// Unlike most client lines here, no priority is set, so the node keeps the Dialogue
		// default.
		Dialogue result = new Dialogue();
		// The second roll is made only when the first fails, so shutter_4 is the case left when
		// both rolls fail; only the shutter_1 path has two nodes.
		if (RNG.Roll(10))
		{
			result.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_shutter_1")).NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_shutter_2"))
				.SetEndAction(delegate
				{
				});
		}
		else if (RNG.Roll(10))
		{
			result.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_shutter_3"));
		}
		else
		{
			result.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_shutter_4"));
		}
		return result;
	}

	public static Dialogue CreateAfterBuyingFromClientDialog(string clientName)
	{
		Dialogue obj = new Dialogue
		{
			priority = 4
		};
		// One node at priority 4 with no end action.
		obj.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_after_buy"));
		return obj;
	}

	public static Dialogue CreateAfterSellingToClientDialog(string clientName)
	{
		Dialogue dialogue = new Dialogue();
		dialogue.priority = 4;
		// The "done" line needs a current client that uses a budget and has less than 10 left. For
		// example, budget 9 with useClientBudget true gives after_sell_done; budget 10,
		// useClientBudget false, or no client gives after_sell.
		if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().useClientBudget && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().GetBudget() < 10)
		{
			dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_after_sell_done"));
		}
		else
		{
			dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_util_after_sell"));
		}
		return dialogue;
	}

	public static Dialogue MentorAfterhoursDialog()
	{
		Dialogue dialogue = new Dialogue();
		// The mentor's localized name is fetched once and used as the speaker on every node.
		string name = LocHelper.GetLocalizedClientName("name_mentor");
		// Seven mentor lines; the single end action is attached to the seventh node.
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_1")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_4"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_6"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_afterhours_7"))
			.SetEndAction(delegate
			{
				// The afterhours flag is set before the three items go on the table and before the
				// mentor is dismissed.
				PlayerStore.Instance.isAfterhoursIntroduced = true;
				// The note comes from IntelHelper, while the other two items are passed by id
				// string; all three are added as owned.
				PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteAfterhours(), isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("topical_bandage_item", isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("fanny_pack", isOwend: true);
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue MentorIntroDialog()
	{
		Dialogue dialogue = new Dialogue();
		string name = LocHelper.GetLocalizedClientName("name_mentor");
		// The first end action is attached to the intro_4 node, not the last one. It places the
		// two mentor notes and notifies the tutorial while the chain continues with intro_5
		// onward.
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_1")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_4"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteBasicTrading(), isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteFood(), isOwend: true);
				// Called after both notes are on the table.
				TutorialUIManager.Instance.OnMentorDone();
			})
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_6"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_7"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_8"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_9"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro_10"))
			.NextDialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_mentor_intro_player"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient(false, true);
				// The dialog settings UI opens right after the dismissal call.
				DialogSettingUIManager.Instance.OpenUI();
			});
		return dialogue;
	}

	public static Dialogue MentorIntroDialog2()
	{
		Dialogue dialogue = new Dialogue();
		string name = LocHelper.GetLocalizedClientName("name_mentor");
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_1")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_4"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_6"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_intro2_7"))
			.SetEndAction(delegate
			{
				// The note is placed first, so it is on the table before the event is queued and
				// the mentor is dismissed.
				PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNote2(), isOwend: true);
				// Queues the mining expedition return as a future event with a delay argument of 1,
				// listed in the calendar. This happens before the mentor leaves.
				StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateMiningExpeditionReturn(), 1, IsKnown: true);
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionCleared()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Security outcome dialogues use priority 7, above the client lines at 4 and the counter
		// detections at 6.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_cleared_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_cleared_2"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionWarning()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Same shape as the cleared case but with three nodes; the end action only dismisses and
		// charges nothing.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_warning_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_warning_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_warning_3"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionSeizure()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Seizure text only; no money or item change is made by this dialogue itself.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_3"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionSeizureStolen()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Only the first line differs from the plain seizure; the second and third nodes reuse the
		// seizure_2 and seizure_3 keys.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_stolen_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_seizure_3"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogOnContrabandOnCounter()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 6
		};
		// Priority 6. The last two nodes are the literal "...", not localized keys, and the end
		// action starts an inspection with personality 0 and fromShowcase true.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
			.NextDialogue()
			.SetText("CLIENT", "...")
			.NextDialogue()
			.SetText("CLIENT", "...")
			.SetEndAction(delegate
			{
				ContrabandHelper.StartInspection(0, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogOnStolenOnCounter()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 6
		};
		// Only the opening line differs from the contraband case; it reuses contraband_counter_2
		// and ends by starting the same inspection with personality 0 and fromShowcase true.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_stolen_counter_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_contraband_counter_2"))
			.NextDialogue()
			.SetText("CLIENT", "...")
			.NextDialogue()
			.SetText("CLIENT", "...")
			.SetEndAction(delegate
			{
				ContrabandHelper.StartInspection(0, true);
			});
		return dialogue;
	}

	/// <summary>
	/// Returns the question node (dialogue2), which always carries the accept choice. The accept
	/// branch (dialogue) plays the accept line and two ellipsis lines, then starts the inspection
	/// with the same personality and fromShowcase. Neither node sets a priority.
	/// </summary>
	public static Dialogue SecurityDialogInspectionLastLine(int personality = 0, bool fromShowcase = false)
	{
		Dialogue dialogue = new Dialogue();
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_choice_accept"));
		Dialogue dialogue2 = new Dialogue();
		// The start action runs when this node begins, so analytics are tracked and the bribe is
		// priced at that moment, not when the chain is built.
		dialogue2.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_last_open")).SetStartAction(delegate
		{
			EmporiumAnalytics.TrackInspectorArrived(personality, fromShowcase);
			// Only personality 1 can offer a bribe, and only if the player can pay the amount from
			// ContrabandHelper.GetBribeAmount at that moment; otherwise the accept choice is the
			// only one.
			if (personality == 1)
			{
				int bribeAmount = ContrabandHelper.GetBribeAmount();
				if (PlayerStore.Instance.CanPay(bribeAmount))
				{
					// Bribe branch: the offer line with the amount, then the accept line. Its end
					// action tracks the bribe, pays without the register sound, records it in
					// RunStats and secData, and dismisses the inspector, so no inspection starts.
					Dialogue dialogue3 = new Dialogue();
					dialogue3.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_choice_bribe", bribeAmount));
					dialogue3.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_bribe_accept")).SetEndAction(delegate
					{
						EmporiumAnalytics.TrackInspectionBribe(bribeAmount);
						PlayerStore.Instance.PayMoney(bribeAmount, playRegisterSound: false);
						RunStats.OnInspectorBribe(bribeAmount);
						PlayerStore.Instance.secData.CommitBribery(bribeAmount);
						PlayerStore.Instance.DismissCurrentClient(false, true);
					});
					// Added inside the start action, after the accept choice added when the chain
					// was built, so the bribe is listed second.
					dialogue2.AddChoice(DirectoryMaster.Item("yes", true), LocHelper.GetLocalizedDialogue("sec_inspection_bribe_label", bribeAmount), "", dialogue3, delegate
					{
					});
				}
			}
		}).SetEndAction(delegate
		{
		}).AddChoice(DirectoryMaster.Item("yes", true), LocHelper.GetLocalizedDialogue("sec_inspection_accept_label"), "", dialogue, delegate
		{
		});
		// Appended to the accept node after the AddChoice call, so choosing accept plays its line,
		// then two "sec_shoot_ellipsis" lines, then the inspection.
		dialogue.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("sec_shoot_ellipsis")).NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("sec_shoot_ellipsis"))
			.SetEndAction(delegate
			{
				ContrabandHelper.StartInspection(personality, fromShowcase);
			});
		return dialogue2;
	}

	public static Dialogue SecurityDialogInspectionFine(int fine)
	{
		Dialogue dialogue = new Dialogue();
		dialogue.priority = 7;
		// The strict comparison sends a player with exactly the fine down the paying path. For
		// example, fine 500 with cash 300 takes this short branch; cash 500 pays.
		if (PlayerStore.Instance.playerCash < fine)
		{
			Dialogue dialogue2 = new Dialogue();
			dialogue2.priority = 7;
			// dialogue3 is the tail after the player's no-money line; both branches below continue
			// from it.
			Dialogue dialogue3 = dialogue2.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_contraband")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_amount", fine))
				.NextDialogue()
				.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_no_money_player"));
			// With grace unlocked, the player is dismissed without paying. The SEC_GRACE upgrade
			// is then used up: back to state 1, ready to buy again.
			if (NetworkUpgrade.IsSecGraceUnlocked())
			{
				dialogue3.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_1")).NextDialogue()
					.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_2"))
					.NextDialogue()
					.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_3"))
					.SetEndAction(delegate
					{
						PlayerStore.Instance.DismissCurrentClient(false, true);
						NetworkUpgrade.GetUpgradeById("SEC_GRACE").state = 1;
					});
			}
			else
			{
				// Without grace the officer warns of arrest; the outcome is decided only when the
				// end action runs.
				dialogue3.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_arrest")).SetEndAction(delegate
				{
					// Cash is checked again when the chain ends, so money gained while the lines
					// played can still cover the fine; otherwise the game ends with reason
					// "arrest" before the dismissal.
					if (PlayerStore.Instance.playerCash >= fine)
					{
						PlayerStore.Instance.PayMoney(fine, playRegisterSound: false);
						PlayerStore.Instance.DismissCurrentClient(false, true);
					}
					else
					{
						PlayerStore.Instance.ExecuteGameOver("arrest");
						PlayerStore.Instance.DismissCurrentClient(false, true);
					}
				});
			}
			return dialogue2;
		}
		// Paying path: five nodes ending with a thanks line, after which the fine is paid without
		// the register sound and the inspector is dismissed.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_contraband")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_seized"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_pay_now", fine))
			.NextDialogue()
			.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_pay_player"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_fine_thanks"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.PayMoney(fine, playRegisterSound: false);
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionArrest()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Two lines, then game over with reason "arrest" followed by the dismissal call.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_arrest_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_arrest_2"))
			.SetEndAction(delegate
			{
				PlayerStore.Instance.ExecuteGameOver("arrest");
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecurityDialogInspectionGrace()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// Opens with the arrest line, then turns into grace. Like the grace branch of the fine
		// dialogue, it uses up SEC_GRACE (state 1) once the player is dismissed.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_arrest_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_1"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_2"))
			.NextDialogue()
			.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_grace_3"))
			.SetEndAction(delegate
			{
				// Dismissal comes before the upgrade state is changed, matching the grace branch
				// of the fine dialogue.
				PlayerStore.Instance.DismissCurrentClient(false, true);
				NetworkUpgrade.GetUpgradeById("SEC_GRACE").state = 1;
			});
		return dialogue;
	}

	public static Dialogue SecurityOnShowLowLevel()
	{
		Dialogue dialogue = new Dialogue();
		// No priority and an end action that does nothing; this only plays two lines.
		dialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_show_low_1")).NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_show_low_2"))
			.SetEndAction(delegate
			{
			});
		return dialogue;
	}

	public static Dialogue SecurityOnShowLowLevelBad()
	{
		// Single node built and returned in one expression, with no priority set.
		return new Dialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_show_low_bad")).SetEndAction(delegate
		{
		});
	}

	public static string GetRandomArrestClient()
	{
		// A null current client takes the generic pool instead of failing on the faction check.
		if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint().clientFaction == "FACTION_BLACK_MARKET")
		{
			return arrestClientBlackMarket[RNG.GetRandomInt(0, arrestClientBlackMarket.Count - 1)];
		}
		return arrestClient[RNG.GetRandomInt(0, arrestClient.Count - 1)];
	}

	public static string GetRandomArrestClientCriminal()
	{
		return arrestClientCriminal[RNG.GetRandomInt(0, arrestClientCriminal.Count - 1)];
	}

	public static string GetRandomArrestSec()
	{
		return arrestSec[RNG.GetRandomInt(0, arrestSec.Count - 1)];
	}

	public static Dialogue ClientArrestDialog()
	{
		Dialogue dialogue = new Dialogue
		{
			priority = 7
		};
		// The client's random line comes first, then a random security reply spoken as "SEC"; both
		// are picked when the chain is built, not when it plays.
		dialogue.SetText("CLIENT", GetRandomArrestClient()).NextDialogue().SetText("SEC", GetRandomArrestSec())
			.SetEndAction(delegate
			{
				// Fires after the security reply, so the store UI learns the arrest dialogue is
				// over only at the end of both nodes.
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		return dialogue;
	}

	public static Dialogue ClientAlarmInitialReactionDialog()
	{
		// Single node at priority 6, below the arrest dialogue's 7; it has no end action.
		return new Dialogue
		{
			priority = 6
		}.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_arrest_alarm_reaction"));
	}

	public static Dialogue ClientArrestDialogCriminal()
	{
		Dialogue dialogue = new Dialogue();
		// Same two-node shape as ClientArrestDialog but draws from the criminal pool and sets no
		// priority.
		dialogue.SetText("CLIENT", GetRandomArrestClientCriminal()).NextDialogue().SetText("SEC", GetRandomArrestSec())
			.SetEndAction(delegate
			{
				StoreUIManager.Instance.OnArrestDialoguePlayed();
			});
		return dialogue;
	}

	public static Dialogue WildNetworkContinue()
	{
		Dialogue dialogue = new Dialogue();
		string name = "CLIENT";
		// Eight client nodes with two end actions: one on the seventh node and one on the eighth.
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_1")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_4"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_6"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_7"))
			.SetEndAction(delegate
			{
				// Attached to the seventh node: the card goes to the middle of the table as owned
				// and the wild phone client returns to the Regular phone state before the final
				// line plays.
				PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("joe_card", true), true);
				StorePhoneClient.GetWildPhoneClient().phoneState = StorePhoneClient.PhoneState.Regular;
			})
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_wild_network_8"))
			.SetEndAction(delegate
			{
				// Only the eighth node dismisses the client.
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}

	public static Dialogue SecAugDialog()
	{
		Dialogue dialogue = new Dialogue();
		string name = "SEC";
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("sec_aug_gone")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_aug_if_you_see"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("sec_aug_shoot_on_sight"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("sec_aug_hacked_comms"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("sec_aug_stay_safe"))
			.SetEndAction(delegate
			{
				// The security leave starts first, then the arrest flag is cleared.
				StoreUIManager.Instance.StartLeaveSec();
				PlayerStore.Instance.isClientBeingArrested = false;
			});
		return dialogue;
	}

	public static Dialogue SecShootoutDialog(int situation)
	{
		Dialogue dialogue = new Dialogue();
		dialogue.priority = 7;
		string name = "SEC";
		// Opening shared by every situation; dialogue2 is its tail (the second ellipsis node), and
		// each branch below continues from it while the head, dialogue, is what gets returned.
		Dialogue dialogue2 = dialogue.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_got_call")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_check_aug"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_ellipsis"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_ellipsis"));
		// Situation 0 is the good kill, 2 is a wanted client shot, and any other value, 1 or
		// negative included, takes the final else path.
		if (situation == 0)
		{
			dialogue2.NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_good_0")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_good_1"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_good_2"))
				.SetEndAction(delegate
				{
					AugHelper.OnGoodKill();
					AugHelper.OnShootoutLeave();
				});
		}
		else if (situation == 2)
		{
			// The null-conditional means shot is null when AugHelper.GetShotClient returns null,
			// and that null is carried into the fallback name and the end action.
			StoreClient shot = AugHelper.GetShotClient()?.GetClientBlueprint();
			// A client blueprint may supply its own capture chain through shotCaptureDialogue; a
			// missing delegate or a null result both fall through to the generic chain.
			Dialogue dialogue3 = ((shot != null && shot.shotCaptureDialogue != null) ? shot.shotCaptureDialogue() : null);
			if (dialogue3 == null)
			{
				// With no shot client the generic chain gets an empty name for its wanted-list
				// line.
				dialogue3 = SecShotWantedGenericDialog(shot != null ? shot.realName : "");
			}
			Dialogue dialogue4 = dialogue3;
			// Walks the capture chain, giving every node the head's priority of 7, and stops with
			// dialogue4 on the last node; since dialogue3 is never null here, dialogue4 is never
			// null after the loop.
			while (dialogue4 != null)
			{
				dialogue4.priority = dialogue.priority;
				Dialogue nextDialogue = dialogue4.nextDialogue;
				if (nextDialogue == null)
				{
					break;
				}
				dialogue4 = nextDialogue;
			}
			// The capture chain is linked after the shared opening only after its priorities are
			// set.
			dialogue2.SetNextDialogue(dialogue3);
			Dialogue dialogue5 = dialogue4;
			// The end action goes on the last node of the capture chain, so the wanted-shot
			// handling and shootout leave run after every capture line has played.
			dialogue5.SetEndAction(delegate
			{
				if (shot != null)
				{
					PlayerStore.Instance.OnWantedClientShot(shot);
				}
				AugHelper.OnShootoutLeave();
			});
		}
		else
		{
			// Bad path: five more lines ending in arrest text, then AugHelper.CleanupKill; unlike
			// situation 0 it does not call OnShootoutLeave here.
			dialogue2.NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_bad_0")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_bad_1"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_arrest"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_arrest2"))
				.NextDialogue()
				.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_arrest3"))
				.SetEndAction(delegate
				{
					// This is the only action on the bad path; no game over is called from this
					// dialogue.
					AugHelper.CleanupKill();
				});
		}
		return dialogue;
	}

	public static Dialogue SecShotWantedGenericDialog(string wantedName)
	{
		string name = "SEC";
		Dialogue dialogue = new Dialogue();
		// Each line after the first uses GetLocalizedOrDefault with an English fallback; the
		// fallback for sec_shoot_wanted_1 has a {0} placeholder for wantedName. The chain has no
		// priority or end action; SecShootoutDialog sets both.
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("sec_shoot_bad_0")).NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_wanted_1", "Wait. I know this face. {0}, from the wanted list.", wantedName))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_wanted_2", "That gun is for Augs, Shopkeeper. Point it at a citizen again and we'll have a very different conversation."))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_wanted_3", "But nobody's going to lose sleep over a dangerous criminal. We'll log it as a capture. The bounty's yours."));
		return dialogue;
	}

	public static Dialogue MentorShotgunDialog()
	{
		Dialogue dialogue = new Dialogue();
		string name = LocHelper.GetLocalizedClientName("name_mentor");
		// Eleven mentor lines with two end actions, one on the sixth node and one on the eleventh.
		dialogue.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_1")).NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_2"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_3"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_4"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_5"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_6"))
			.SetEndAction(delegate
			{
				// The shotgun is unlocked partway through, when the sixth node ends, before the
				// mentor finishes explaining.
				Shotgun.Unlock();
			})
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_7"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_8"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_9"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_10"))
			.NextDialogue()
			.SetText(name, LocHelper.GetLocalizedDialogue("dialog_mentor_shotgun_11"))
			.SetEndAction(delegate
			{
				// After the last line the shotgun note and the aug id guide go on the table as
				// owned, and the mentor is dismissed.
				PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteShotgun(), isOwend: true);
				PlayerStore.Instance.AddDirectSellingItemToTable("aug_id_guide", isOwend: true);
				PlayerStore.Instance.DismissCurrentClient(false, true);
			});
		return dialogue;
	}
}
