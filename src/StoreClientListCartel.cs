/*
 * Builds the scripted cartel clients and a few related shady buyers and sellers as StoreClient
 * objects whose effects run from dialogue start, end and choice actions rather than at creation.
 * The cartel contract lives in PlayerStore.Instance fields for required dust count, required
 * purity and exit stage. The intro and check-in show those fields, the weekly handler grades the
 * dust against them and then raises them, and the exit chains advance the stage. The weekly flow
 * goes from the count check through BuildPurityChain into BuildNextWeekChain, each appending nodes
 * to the last. Several nodes rewrite their own text in a start action so the numbers shown match
 * the state when the node appears.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Holds only static factories and helpers; every dialogue client built here sets dismissable to
/// false and leaves through an end action that calls DismissCurrentClient, while the buyer and
/// seller clients are dismissable.
/// </summary>
public class StoreClientListCartel
{
    public const string CARTEL_HANDLER_NAME = "Cartel Handler";
    
    // Weekly Contract Demand Scaling (+5 per week)
    private const int CARTEL_COUNT_STEP = 5;
    private const int CARTEL_PURITY_STEP = 5;
    /// <summary>
    /// Upper bound applied by GetNextWeekPurityTarget; the count target has no matching cap.
    /// </summary>
    private const int CARTEL_PURITY_CAP = 70;
    /// <summary>
    /// Exit stage at or above which the weekly chain skips the staged exit talks and goes straight
    /// to the exit-okay chain.
    /// </summary>
    private const int FINAL_EXIT_STAGE = 4;

    /// <summary>
    /// Reputation change for asking the handler for ingredients: -12 without the perk, -6 with it.
    /// The check-in choice compares the result to -6 exactly to pick its dialogue branch, so
    /// changing either value means changing that check too.
    /// </summary>
    internal static int GetIngredientRepCost()
    {
        if (!StoreReputation.IsPerkUnlocked("CARTEL_RELIABLE_CHEMIST"))
            return -12;
        else
            return -6;      
    }

    public static StoreClient CreateCartelIntro()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelIntro";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_handler");
        storeClient.spriteName = SpriteDict.GetCartelHandlerSpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;
        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_1")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_2")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_3")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_4")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_5", PlayerStore.Instance.cartelRequiredCount)).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_6", PlayerStore.Instance.cartelRequiredPurity)).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_7")).SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);

                if (PlayerStore.Instance.cartelRequiredCount >= 15)
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
                if (PlayerStore.Instance.cartelRequiredCount >= 25)
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
                if (PlayerStore.Instance.cartelRequiredCount >= 35)
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);

                // One common chemical is added regardless of the required count.
                PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", true);

            }).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_8")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_9")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_10")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_11")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_intro_12")).SetEndAction(() =>
            {
                // Runs as the last intro line ends, switching the insurance service off before the
                // handler leaves; BuildExitOkayChain switches it back on when the player leaves
                // the cartel.
                StoreService.GetInsuranceService().unlocked = false;
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Creates the security officer visit with a two-way choice; the reply for each option is
    /// appended to that option's dialogue only when the player picks it.
    /// </summary>
    public static StoreClient CreateCartelSec()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelSec";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
        storeClient.spriteName = SpriteDict.GetRandomSecSpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;

        // Both player replies are built as separate dialogues so each choice can lead into its own
        // continuation.
        Dialogue reportDialog = new Dialogue();
        Dialogue noReportDialog = new Dialogue();

        reportDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_sec_choice_report"));
        noReportDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_sec_choice_no_report"));

        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_sec_1")).NextDialogue().
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_sec_2")).AddChoice(DirectoryMaster.Item("$"), "-", "", reportDialog, () =>
            {
                // Reporting queues the snitched handler as the next client before dismissing, so
                // that visit follows straight after this one.
                reportDialog.NextDialogue().
                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_sec_report_response")).SetEndAction(() =>
                    {
                        PlayerStore.Instance.storeClientManager.AddNextClient(CreateCartelSecSnitched());
                        // The first DismissCurrentClient argument is true only on this path; every
                        // other dismissal built here passes false.
                        PlayerStore.Instance.DismissCurrentClient(true, true, true);
                    });
            }).AddChoice(DirectoryMaster.Item("$"), "-", "", noReportDialog, () =>
            {
                noReportDialog.NextDialogue().
                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_sec_no_report_response")).SetEndAction(() =>
                    {
                        // Declining to report just ends the visit, with no reputation change or
                        // follow-up client.
                        PlayerStore.Instance.DismissCurrentClient(false, true, true);
                    });
            });

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Opened by the security officer if the player reports
    public static StoreClient CreateCartelSecSnitched()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelSecSnitched";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_handler");
        storeClient.spriteName = SpriteDict.GetCartelHandlerSpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;
        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_1")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_2")).SetEndAction(() =>
            {
                // The -20 cartel reputation penalty is applied when the second line ends, not when
                // the client is created or dismissed.
                StoreReputation.ModCartelReputation(-20);
            }).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_3")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_4")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_5")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_6")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_7")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_8")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_snitched_9")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Creates a mid-week check-in that restates the contract terms and offers ingredients at a
    /// reputation cost or a plain farewell.
    /// </summary>
    public static StoreClient CreateCartelHandlerCheckin()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelHandlerCheckin";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_handler");
        storeClient.spriteName = SpriteDict.GetCartelHandlerSpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;

        Dialogue needIngredientDialog = new Dialogue();
        Dialogue allGoodDialog = new Dialogue();

        // The choice label embeds the ingredient cost as computed at creation; the ask node's
        // start action recomputes it later.
        needIngredientDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_choice_ingredient", StoreClientListCartel.GetIngredientRepCost()));
        allGoodDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_choice_ok"));

        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_1"));

        // The count line is set once at build time and again in its start action, so if the
        // required count changes between creation and display the player sees the newer value.
        Dialogue countNode = storeClient.mainDialogue.NextDialogue();
        countNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_2", PlayerStore.Instance.cartelRequiredCount));
        countNode.SetStartAction(() =>
        {
            countNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_2", PlayerStore.Instance.cartelRequiredCount));
        });

        // Same refresh pattern for the required purity.
        Dialogue purityNode = countNode.NextDialogue();
        purityNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_3", PlayerStore.Instance.cartelRequiredPurity));
        purityNode.SetStartAction(() =>
        {
            purityNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_3", PlayerStore.Instance.cartelRequiredPurity));
        });

        Dialogue askNode = purityNode.NextDialogue();
        askNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_4"));
        // Rebuilds the ingredient choice label when the question appears, so a perk unlocked after
        // the client was created shows the -6 cost instead of -12.
        askNode.SetStartAction(() =>
        {
            needIngredientDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_choice_ingredient", StoreClientListCartel.GetIngredientRepCost()));
        });


        askNode.AddChoice(DirectoryMaster.Item("$"), "-", "", needIngredientDialog, () =>
            {
                // The cost is read again at the moment of choosing, and the captured repCost is
                // what the end action applies. Both branches give the same materials and apply the
                // same cost; only the dialogue length and text differ.
                int repCost = StoreClientListCartel.GetIngredientRepCost();
                if (repCost == -6)
                {
                    needIngredientDialog.NextDialogue().
                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_reliable_1")).NextDialogue().

                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_reliable_2")).SetEndAction(() =>
                    {
                        // Materials are granted, then the negative reputation change is applied,
                        // then the client leaves, all when the last line ends.
                        StoreClientListCartel.AddCartelMaterial();
                        StoreReputation.ModCartelReputation(repCost);
                        PlayerStore.Instance.DismissCurrentClient(false, true, true);
                    });
                }
                else
                {
                    needIngredientDialog.NextDialogue().
                     SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_unreliable_1")).NextDialogue().

                     SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_unreliable_2")).NextDialogue().

                     SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_unreliable_3")).SetEndAction(() =>
                     {
                         // Unreliable path: same three steps as the reliable branch, after one
                         // extra line of dialogue.
                         StoreClientListCartel.AddCartelMaterial();
                         StoreReputation.ModCartelReputation(repCost);
                         PlayerStore.Instance.DismissCurrentClient(false, true, true);
                     });
                }
            }).AddChoice(DirectoryMaster.Item("$"), "-", "", allGoodDialog, () =>
            {
                // Choosing the all-good option changes nothing beyond ending the visit.
                allGoodDialog.NextDialogue().
                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_checkin_all_good")).SetEndAction(() =>
                    {
                        PlayerStore.Instance.DismissCurrentClient(false, true, true);
                    });
            });

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Creates the weekly handler who collects dream dust from the counter, grades the count and
    /// average purity, pays out and sets next week's terms.
    /// </summary>
    public static StoreClient CreateCartelHandlerWeekly()
    {

        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelHandlerWeekly";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_handler");
        storeClient.spriteName = SpriteDict.GetCartelHandlerSpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;

        Dialogue yesDialog = new Dialogue();
        yesDialog.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_choice_continue"));

        // The first node is mainDialogue itself, so its start action refreshes the text shown
        // first.
        Dialogue countAskNode = storeClient.mainDialogue;
        countAskNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_1", PlayerStore.Instance.cartelRequiredCount));
        countAskNode.SetStartAction(() =>
        {
            countAskNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_1", PlayerStore.Instance.cartelRequiredCount));
        });

        Dialogue purityAskNode = countAskNode.NextDialogue();
        purityAskNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_2", PlayerStore.Instance.cartelRequiredPurity));
        purityAskNode.SetStartAction(() =>
        {
            purityAskNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_2", PlayerStore.Instance.cartelRequiredPurity));
        });

        // The rest of the chain is built inside the choice callback, because what follows depends
        // on the counter contents at the moment the player agrees.
        purityAskNode.NextDialogue().
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_3")).AddChoice(DirectoryMaster.Item("$"), "-", "", yesDialog, () =>
            {
                // Collect all dust the player has in-store presently, and evaluate against contract
                List<GameItem> handedDust = new List<GameItem>();
                // Every dream_dust item on the counters is collected and marked unowned right
                // away, before any grading; the items are destroyed later by ConsumeDust in the
                // contract node's end action.
                EmporiumEntry.Instance.GetCountersItems().ForEach(item =>
                {
                    if (item.IsID("dream_dust"))
                    {
                        handedDust.Add(item);
                        GeneralHelper.SetItemOwned(item, false);
                    }
                });

                // Each collected item counts as one unit, so the count is the number of dust items
                // on the counter.
                int quantityHanded = handedDust.Count;

                // Handing over no dust at all ends the game once the third line ends; no purity
                // check follows.
                if (quantityHanded == 0)
                {
                    yesDialog.NextDialogue().
                        SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_no_dust_1")).NextDialogue().
                        SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_no_dust_2")).NextDialogue().
                        SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_no_dust_3")).SetEndAction(() =>
                        {
                            AudioManager.Instance.Play2("gunshot");
                            PlayerStore.Instance.ExecuteGameOver("cartel_retired");
                        });
                }
                else
                {
                    // Compute average purity of handed dust
                    double purityAggregate = 0;
                    foreach (GameItem item in handedDust)
                    {
                        // Sums each item's purity tag; three items at 40, 50 and 60 give an
                        // aggregate of 150 and an average of 50. The division cannot be by zero
                        // because the empty case was handled above.
                        purityAggregate += (double)item.GetTagReadonly("CHEMICAL_PRODUCT_PURITY_TAG").GetDouble();
                    }
                    double averagePurity = purityAggregate / quantityHanded;

                    // Only the short branch applies a reputation penalty and passes reward 0 into
                    // the purity chain; both the met and exceeded branches pass reward 1.
                    if (quantityHanded < PlayerStore.Instance.cartelRequiredCount)
                    {
                        // Under-delivery: player owes the shortfall in reputation. Dust is confiscated.

                        Dialogue contractNode = yesDialog.NextDialogue().
                                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_short_1")).NextDialogue().
                                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_short_2", PlayerStore.Instance.cartelRequiredCount)).NextDialogue().
                                    SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_short_3"));
                        contractNode.SetEndAction(() =>
                        {
                            // Penalty is 4 per missing unit: with 20 required and 14 handed the
                            // debt is 6 and reputation drops by 24.
                            int reputationDebt = PlayerStore.Instance.cartelRequiredCount - quantityHanded;
                            StoreReputation.ModCartelReputation(-4 * reputationDebt);
                            ConsumeDust(handedDust);
                        });
                        // The purity chain is still appended after a short delivery, so a
                        // shortfall can also end in game over or a purity penalty.
                        contractNode.SetNextDialogue(BuildPurityChain(storeClient, 0, averagePurity));
                    }
                    else if (quantityHanded == PlayerStore.Instance.cartelRequiredCount)
                    {
                        // Exact delivery: rep reward equals count handed.
                        Dialogue contractNode = yesDialog.NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_met"));

                        // Met and exceeded deliveries gain reputation equal to the number handed,
                        // so 25 handed against 20 required gives +25.
                        contractNode.SetEndAction(() =>
                        {
                            StoreReputation.ModCartelReputation(quantityHanded);
                            ConsumeDust(handedDust);
                        });
                        // Reward 1 here can become 2 in the purity chain, which is the level that
                        // earns the chem module next week.
                        contractNode.SetNextDialogue(BuildPurityChain(storeClient, 1, averagePurity));
                    }
                    else
                    {
                        // Over-delivery: reward equals the count that was actually moved (bigger payday).
                        Dialogue contractNode = yesDialog.NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_weekly_exceeded"));

                        contractNode.SetEndAction(() =>
                        {
                            // Same reward rule as an exact delivery: reputation equal to the count
                            // handed, then the dust is destroyed.
                            StoreReputation.ModCartelReputation(quantityHanded);
                            ConsumeDust(handedDust);
                        }); contractNode.SetNextDialogue(BuildPurityChain(storeClient, 1, averagePurity));
                    }
                }
            });

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Destroy the dust stack units that we collected
    private static void ConsumeDust(List<GameItem> handedDust)
    {
        foreach (GameItem item in handedDust)
        {
            if (item != null && item.parentInventory != null)
                item.Destroy();
        }
    }

    /// <summary>
    /// Builds the purity verdict that follows the count verdict: an intro and pause node, then one
    /// of four tiers chosen from the average purity at build time. Tiers other than scam raise or
    /// keep the reward passed on to BuildNextWeekChain.
    /// </summary>
    private static Dialogue BuildPurityChain(StoreClient storeClient, int reward, double averagePurity)
    {
        Dialogue head = new Dialogue();

        // tier is the pause node; every branch hangs its lines off it.
        Dialogue tier = head.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_intro")).NextDialogue().
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_pause"));

        // The required purity is an integer, so the quarter is integer division: with 50 required
        // the threshold is 12, and an average of 12.0 or below ends the game.
        if (averagePurity <= PlayerStore.Instance.cartelRequiredPurity / 4)
        {
            // <= 25% of the contract purity — outright scam.
            tier.NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_scam_1")).NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_scam_2")).NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_scam_3")).SetEndAction(() =>
                {
                    AudioManager.Instance.Play2("gunshot");
                    PlayerStore.Instance.ExecuteGameOver("cartel_retired");
                });
            // Returning here leaves no next-week chain, so the game-over action is the last thing
            // this visit does.
            return head;
        }
        else if (averagePurity <= PlayerStore.Instance.cartelRequiredPurity - 5)
        {
            // At least 5 points below the contract purity — major shortfall

            Dialogue farewell = tier.NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_low_1")).NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_low_2"));
            farewell.SetEndAction(() =>
            {
                StoreReputation.ModCartelReputation(-(int)(PlayerStore.Instance.cartelRequiredPurity - averagePurity));
            });
            farewell.SetNextDialogue(BuildNextWeekChain(storeClient, reward));
            return head;
        }
        else if (averagePurity <= PlayerStore.Instance.cartelRequiredPurity + 10)
        {
            // Within 10 points above contract purity — good work; reputation changes by the purity difference.
            Dialogue farewell = tier.NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_good"));
            farewell.SetEndAction(() =>
            {
                StoreReputation.ModCartelReputation(-(int)(PlayerStore.Instance.cartelRequiredPurity - averagePurity));
            });
            farewell.SetNextDialogue(BuildNextWeekChain(storeClient, reward + 1));
            return head;
        }
        else
        {
            // More than 10 points above the contract purity — reputation gain of (Avg Purity - contract purity) / 4
            Dialogue farewell = tier.NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_high_1")).NextDialogue().
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_purity_high_2"));

            farewell.SetEndAction(() =>
            {
                // Reputation changes once this tier's last line ends, before the next-week chain
                // starts.
                StoreReputation.ModCartelReputation((int)(averagePurity - PlayerStore.Instance.cartelRequiredPurity) / 4);
            });

            farewell.SetNextDialogue(BuildNextWeekChain(storeClient, reward + 1));
            return head;
        }
    }

    // Next Week Demands (+5)
    private static int GetNextWeekCountTarget()
    {
        return PlayerStore.Instance.cartelRequiredCount + StoreClientListCartel.CARTEL_COUNT_STEP;
    }

    private static int GetNextWeekPurityTarget()
    {
        int nextTarget = PlayerStore.Instance.cartelRequiredPurity + StoreClientListCartel.CARTEL_PURITY_STEP;
        // Caps the purity target at 70: 60 becomes 65, 65 becomes 70, and 68 also becomes 70
        // instead of 73.
        return nextTarget < CARTEL_PURITY_CAP ? nextTarget : CARTEL_PURITY_CAP;
    }


    /// <summary>
    /// Builds the close of the weekly visit: announce next week's count and purity, commit terms
    /// and pay, then say farewell, possibly leading into an exit chain. A reward of 2 or more adds
    /// a chem module to the payout.
    /// </summary>
    private static Dialogue BuildNextWeekChain(StoreClient storeClient, int reward)
    {
        Dialogue chain = new Dialogue();

        // Shared payout routine. commitTerms is false only on the final exit path, which still
        // pays the stipend and materials but leaves the required count and purity as they are.
        void CommitNextWeekTerms(bool commitTerms)
        {
            if (commitTerms)
            {
                PlayerStore.Instance.cartelRequiredCount = GetNextWeekCountTarget();
                PlayerStore.Instance.cartelRequiredPurity = GetNextWeekPurityTarget();
            }

            // The base stipend is 150; with the increased-stipend perk it adds 4 per cartel
            // reputation point, so reputation 30 pays 270.
            int stipend = 150;
            if (StoreReputation.IsPerkUnlocked("CARTEL_INCREASED_STIPEND"))
                stipend += StoreReputation.GetCartelReputation() * 4;
            PlayerStore.Instance.ModCash(stipend, true);

            // A reward of 2 needs a met or exceeded count plus a good or high purity tier; short
            // deliveries can reach at most 1.
            if (reward >= 2)
                PlayerStore.Instance.AddDirectSellingItemToTable("chem_module", true);

            StoreClientListCartel.AddCartelMaterial();
        }

        chain.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_1"));
        chain.SetStartAction(() =>
        {
            // The flush runs before the exit check, at the start of the first next-week node.
            DialogUIManager.Instance.FlushScheduledEndActions();

            // Once authorized and past the fourth exit stage, this node is retargeted: its text
            // changes, it pays without new terms and it jumps to the exit-okay chain, bypassing
            // the target, compensation and farewell nodes built below.
            if (StoreClientListCartel.IsExitAuthorized() && PlayerStore.Instance.cartelExitStage >= FINAL_EXIT_STAGE)
            {
                // Exit Authorized Player has passed exit dialog chain, and is glad the cartel lets them offboard.
                PlayerStore.Instance.cartelExitStage++;
                chain.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_4"));
                chain.SetEndAction(() => CommitNextWeekTerms(false));
                chain.SetNextDialogue(StoreClientListCartel.BuildExitOkayChain(storeClient));
            }
        });

        Dialogue targetCountNode = chain.NextDialogue();
        // The targets shown are computed from the current terms plus one step and refreshed at
        // display time. They are shown before the compensation node commits them, so they match
        // what gets committed.
        targetCountNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_2", GetNextWeekCountTarget()));
        targetCountNode.SetStartAction(() =>
        {
            targetCountNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_2", GetNextWeekCountTarget()));
        });

        Dialogue targetPurityNode = targetCountNode.NextDialogue();
        targetPurityNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_3", GetNextWeekPurityTarget()));
        targetPurityNode.SetStartAction(() =>
        {
            targetPurityNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_3", GetNextWeekPurityTarget()));
        });

        Dialogue compensationNode = targetPurityNode.NextDialogue();
        compensationNode.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_4"));
        // Terms, stipend, module and materials are all applied when this node ends, after both new
        // targets have been shown.
        compensationNode.SetEndAction(() => CommitNextWeekTerms(true));

        Dialogue farewell = compensationNode.NextDialogue();
        farewell.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_next_week_5"));
        farewell.SetStartAction(() =>
        {
            // Picks an exit chain by stage when the farewell starts: stages 0 to 3 each get their
            // own three lines, any later stage gets the exit-okay chain. The stage is bumped every
            // time, so each authorized week advances one step.
            if (StoreClientListCartel.IsExitAuthorized())
            {
                int stage = PlayerStore.Instance.cartelExitStage;
                Dialogue exitDialog;
                if (stage == 0)
                    exitDialog = StoreClientListCartel.BuildExitChain(storeClient, "dialog_cartel_exit1_1", "dialog_cartel_exit1_2", "dialog_cartel_exit1_3");
                else if (stage == 1)
                    exitDialog = StoreClientListCartel.BuildExitChain(storeClient, "dialog_cartel_exit2_1", "dialog_cartel_exit2_2", "dialog_cartel_exit2_3");
                else if (stage == 2)
                    exitDialog = StoreClientListCartel.BuildExitChain(storeClient, "dialog_cartel_exit3_1", "dialog_cartel_exit3_2", "dialog_cartel_exit3_3");
                else if (stage == 3)
                    exitDialog = StoreClientListCartel.BuildExitChain(storeClient, "dialog_cartel_exit4_1", "dialog_cartel_exit4_2", "dialog_cartel_exit4_3");
                else
                    exitDialog = StoreClientListCartel.BuildExitOkayChain(storeClient);

                PlayerStore.Instance.cartelExitStage++;
                // Attaching a next dialogue here also changes what the farewell's end action does,
                // because it checks whether a next dialogue is set.
                farewell.SetNextDialogue(exitDialog);
            }
        });
        farewell.SetEndAction(() =>
        {
            // Dismisses only when no exit chain was attached; an attached exit chain dismisses the
            // client from its own end action.
            if (farewell.nextDialogue == null)
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
        });

        return chain;
    }

    // Check if the player is authorized for exit 
    private static bool IsExitAuthorized()
    {
        // A missing perk counts as not authorized rather than throwing.
        return StoreReputation.GetPerkByID("CARTEL_AUTHORIZED_EXIT")?.isUnlocked ?? false;
    }

    /// <summary>
    /// Builds one three-line exit talk from the given localization keys. When it ends it raises the
    /// authorized-exit perk's threshold by 25, if the perk exists, and dismisses the client.
    /// </summary>
    private static Dialogue BuildExitChain(StoreClient storeClient, string key1, string key2, string key3)
    {
        Dialogue head = new Dialogue();
        head.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(key1)).NextDialogue().
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(key2)).NextDialogue().
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue(key3)).SetEndAction(() =>
            {
                StoreReputationPerk perk = StoreReputation.GetPerkByID("CARTEL_AUTHORIZED_EXIT");
                if (perk != null)
                    perk.perkThreshold += 25;
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });
        return head;
    }

    /// <summary>
    /// Builds the final cartel exit, which takes effect only when its sixth line ends.
    /// </summary>
    private static Dialogue BuildExitOkayChain(StoreClient storeClient)
    {
        Dialogue head = new Dialogue();
        head.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_1")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_2")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_3")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_4")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_5")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_exit_ok_6")).SetEndAction(() =>
            {
                // Marks the player as having left, removes the faction, dismisses the handler,
                // then turns off cartel protection and marks insurance as introduced and unlocked
                // again.
                PlayerStore.Instance.isCartelExited = true;
                StoreReputation.RemoveCartelFaction();
                PlayerStore.Instance.DismissCurrentClient(false, true, true);

                StoreService.GetCartelProtectionService().unlocked = false;
                StoreService.GetInsuranceService().introduced = true;
                StoreService.GetInsuranceService().unlocked = true;
            });
        return head;

    }

    /// <summary>
    /// One batch of three dream caps and one common chemical. The ingredient choice in the check-in
    /// and every weekly payout call this, while the intro gives its own scaled amount instead.
    /// </summary>
    public static void AddCartelMaterial()
    {
        PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
        PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
        PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap", true);
        PlayerStore.Instance.AddDirectSellingItemToTable("common_chemical", true);
    }

    // Wounded Soldier Medical Buyer
    public static StoreClient CreateCartelWoundedSoldier()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "cartelWoundedSoldier";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_cartel_soldier");
        storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
        StoreClientFactionSetup.InitCartel(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.dismissable = true;
        storeClient.SetBudget(150);
        storeClient.tradeReputationMultiplier = 3.0;

        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_soldier_1")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_soldier_2")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_soldier_3")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_cartel_soldier_4"));
        storeClient.clientBuyingTagList.Add("MEDICAL");


        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }
    // Street Dealer (Buy Narcotics)
    public static StoreClient CreateDealer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "street_dealer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_dealer");
        storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
        storeClient.IsPersonalConsumption = false;
        StoreClientFactionSetup.InitBlackMarket(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.dismissable = true;
        // Budget grows by 4 per day on the station counter: on day 10 it is 240.
        storeClient.SetBudget(200 + StoreStation.Instance.dayCounter * 4);

        // This buyer gets the discountedBuy feature, does not accept retail markup and is limited
        // to items tagged NARCOTIC.
        storeClient.clientItemFeatureBuying.Add("discountedBuy");
        storeClient.acceptRetailMarkup = false;
        storeClient.CanExposeChem = true;
        storeClient.clientBuyingTagList.Add("NARCOTIC");

        // The longer introduction plays only while no street_dealer visit has been recorded; later
        // visits use the shorter return lines.
        if (StoreClientManager.GetCustomerTotalVisitedCount("street_dealer") == 0)
        {
            storeClient.mainDialogue.
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_1")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_2")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_3")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_4")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_5")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_6")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_first_7"));
        }
        else
        {
            storeClient.mainDialogue.
                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_return_1")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_return_2")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_return_3")).NextDialogue().

                SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_dealer_return_4"));
        }

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Shady Farmer
    public static StoreClient CreateShadyFarmer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "shadyFarmer";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_shady_farmer");
        storeClient.spriteName = SpriteDict.GetRandomFarmerSpriteName();
        StoreClientFactionSetup.InitLowerLevelCitizen(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.dismissable = true;

        storeClient.mainDialogue.
            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_farmer_1")).NextDialogue().

            SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_shady_farmer_2")).SetEndAction(() =>
            {
                // Dream Dust Farm 
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateSmallDreamCap());
                // Five items always appear: two small dream caps, one dream cap and two normal
                // nutrifruits. Six more each depend on their own RNG.Roll(75) call: two dream
                // caps, two coffee beans, one fabric and one nightmare cap.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateSmallDreamCap());
                PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap");
                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap");
                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_cap");
                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("coffee_bean");
                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("coffee_bean");
                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");

                //nutri 
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitNormal());
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateNutrifruitNormal());

                if (RNG.Roll(75))
                    PlayerStore.Instance.AddDirectSellingItemToTable("nightmare_cap");
            }
        );

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }
}
