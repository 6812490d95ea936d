/*
 * Builds the scripted StoreClient objects that run the game's tutorial and story visits. Each
 * static factory creates a client, sets its identity, sprite, intent and flags, then builds
 * Dialogue nodes with SetText and NextDialogue and attaches start or end actions to chosen nodes.
 * Those actions change shared state on singletons such as PlayerStore.Instance, StoreService,
 * TutorialUIManager and WildNetworkUI: they unlock features, place items on the table, or queue
 * later clients and events. Trading clients call AddBasicDialog and CompleteClientCreation after
 * their dialogue and hooks are set. Scenes marked not dismissable mostly end by calling
 * DismissCurrentClient from their last end action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static StoreClient;
/// <summary>
/// Holds no instance state. Its members are static factories, one helper that configures an
/// existing client, and one shared penalty constant. Each factory returns a newly created
/// StoreClient, so callers can change the result without affecting later calls.
/// </summary>
public class StoreClientListStory
{
    /// <summary>
    /// Reputation removed from black-market standing when a client set up by SetupSawyer is shot
    /// dead. onShotDead passes it negated, so with 50 the call becomes ModBMReputation(-50).
    /// </summary>
    public const int SAWYER_SHOT_BM_PENALTY = 50;
    /// <summary>
    /// Uses an object initializer with a prebuilt dialogue from StoreClientDialogList. No actions
    /// are defined here, so anything that ends this after-hours scene has to live inside
    /// MentorAfterhoursDialog.
    /// </summary>
    public static StoreClient CreateMentorAfterhours()
    {
        return new StoreClient()
        {
            identifier = "mentorAfterhours",
            displayName = LocHelper.GetLocalizedClientName("name_the_mentor"),
            spriteName = "mentor",
            clientIntent = ClientIntent.DIALOGUE,
            dismissable = false,
            mainDialogue = StoreClientDialogList.MentorAfterhoursDialog(),
        }; ;
    }
    /// <summary>
    /// Same shape as CreateMentorAfterhours, keyed "mentor" and given MentorIntroDialog. The
    /// initializer-based mentor factories differ from one another only in identifier and dialogue
    /// source.
    /// </summary>
    public static StoreClient CreateMentorClient()
    {
        return new StoreClient()
        {
            identifier = "mentor",
            displayName = LocHelper.GetLocalizedClientName("name_the_mentor"),
            spriteName = "mentor",
            clientIntent = ClientIntent.DIALOGUE,
            dismissable = false,
            mainDialogue = StoreClientDialogList.MentorIntroDialog(),
        }; ;
    }
    /// <summary>
    /// Shares name and sprite with the "mentor" intro but uses its own identifier,
    /// "mentor_event_tip", and MentorIntroDialog2. Code that looks clients up by identifier
    /// therefore treats the two as separate clients.
    /// </summary>
    public static StoreClient CreateMentorClientEventTip()
    {
        return new StoreClient()
        {
            identifier = "mentor_event_tip",
            displayName = LocHelper.GetLocalizedClientName("name_the_mentor"),
            spriteName = "mentor",
            clientIntent = ClientIntent.DIALOGUE,
            dismissable = false,
            mainDialogue = StoreClientDialogList.MentorIntroDialog2(),
        }; ;
    }
    /// <summary>
    /// Visual-inspection tutorial: eleven mentor lines, then one end action on the last line that
    /// hands out the inspection kit and sends the mentor away.
    /// </summary>
    public static StoreClient CreateMentorClientVisualInspection()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_visual_inspection";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        // SetText fills the current node and NextDialogue starts a new node after it, so each
        // ".NextDialogue().SetText" pair adds one line. SetEndAction binds to the node that was
        // just filled, here the eleventh line.
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_visual_11"))
            .SetEndAction(() =>
            {
                // The flag and the four items are set together in the same action. Every item is
                // added with isOwend true; the seller factories further down pass false for the
                // goods a client brings in.
                PlayerStore.Instance.isVisualInspectionIntroduced = true;
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteVisualInspection(), isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("cigarette_guide", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("cigarette_color", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("magnifier", isOwend: true);
                // Dismissal comes last, so every grant above runs while this mentor is still the
                // current client.
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    /// <summary>
    /// Outro: seven lines. The end action calls AchievementTracker.CheckTutorialComplete and then
    /// dismisses, so the check runs while the outro client is still present.
    /// </summary>
    public static StoreClient CreateMentorClientOutro()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_outro";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_outro_7"))
            .SetEndAction(() =>
            {
                AchievementTracker.Instance.CheckTutorialComplete();
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateMentorDisplayCase()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_display_case";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_3"))
            .SetEndAction(() =>
            {
                // Sign choice by startType: APPRENTICE gets sign_food and sign_household,
                // WATER_MERCHANT gets sign_water, SCAV gets sign_material. Any other start type
                // falls through to the same food and household pair as APPRENTICE, so a new
                // StartType value needs its own branch here or it receives the apprentice signs.
                if (PlayerStore.Instance.startType == NewGameData.StartType.APPRENTICE)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_food", isOwend: true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_household", isOwend: true);
                }
                else if (PlayerStore.Instance.startType == NewGameData.StartType.WATER_MERCHANT)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_water", isOwend: true);
                }
                else if (PlayerStore.Instance.startType == NewGameData.StartType.SCAV)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_material", isOwend: true);
                }
                else
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_food", isOwend: true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("sign_household", isOwend: true);
                }

                // Placed after the branch, so the note and the flag apply to every start type.
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteDisplayCase(), isOwend: true);
                PlayerStore.Instance.isDisplayCaseIntroduced = true;
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_7"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateMentorDisplayCaseReminder()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_display_case_reminder";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_display_case_reminder_7"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    /// <summary>
    /// Configures a client as the black-market janitor. It sets forceShootable and installs an
    /// onShotDead handler. Each of the three janitor factories calls it right after setting the
    /// identifier and before InitBlackMarket, so the handler is present from the start.
    /// </summary>
    public static void SetupSawyer(StoreClient storeClient)
    {
        storeClient.forceShootable = true;

        // Death handler. It records isSawyerDead in storeClientData, lowers black-market
        // reputation by SAWYER_SHOT_BM_PENALTY, relocks the exchange, and clears both unlocked and
        // isUsing on the janitorial service. These reverse the unlocks made by
        // CreateJanitorIntroduction and the exchange introductions. The service's introduced flag
        // is left as it was.
        storeClient.onShotDead = () =>
        {
            PlayerStore.Instance.storeClientData.isSawyerDead = true;
            StoreReputation.ModBMReputation(-SAWYER_SHOT_BM_PENALTY);
            PlayerStore.Instance.exchangeManager.isExchangeUnlocked = false;

            StoreService service = StoreService.GetJanitorialService();
            service.unlocked = false;
            service.isUsing = false;
        };
    }

    /// <summary>
    /// Janitor intro: ten lines, ending in an action that marks the janitorial service introduced
    /// and unlocked, then dismisses. The death handler from SetupSawyer can undo the unlock later.
    /// </summary>
    public static StoreClient CreateJanitorIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "janitorIntroduction";
        SetupSawyer(client);

        client.displayName = LocHelper.GetLocalizedClientName("name_sawyer");
        client.spriteName = "sawyer";

        StoreClientFactionSetup.InitBlackMarket(client);

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_intro_10"))
            .SetEndAction(() =>
            {
                StoreService.GetJanitorialService().introduced = true;
                StoreService.GetJanitorialService().unlocked = true;
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateJanitorUndergroundExchangeIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "janitorUEIntroduction";
        SetupSawyer(client);

        client.displayName = LocHelper.GetLocalizedClientName("name_sawyer");
        client.spriteName = "sawyer";
        StoreClientFactionSetup.InitBlackMarket(client);

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_8"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.exchangeManager.isExchangeUnlocked = true;
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("exchange_directive"), true);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_11"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateJanitorUndergroundExchangeIntroductionFence()
    {
        StoreClient client = new StoreClient();
        client.identifier = "janitorUEIntroductionFence";
        SetupSawyer(client);

        client.displayName = LocHelper.GetLocalizedClientName("name_sawyer");
        client.spriteName = "sawyer";
        StoreClientFactionSetup.InitBlackMarket(client);

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_3"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.exchangeManager.isExchangeUnlocked = true;
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("exchange_directive"), true);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_janitor_ue_fence_9"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    /// <summary>
    /// Insurance intro from the "joe" sprite with a pink bubble and nonShootable set. After eleven
    /// lines the end action marks the insurance service introduced and unlocked, then dismisses.
    /// </summary>
    public static StoreClient CreateInsuranceIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "insuranceIntroduction";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_insurance_11"))
            .SetEndAction(() =>
            {
                StoreService.GetInsuranceService().introduced = true;
                StoreService.GetInsuranceService().unlocked = true;

                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    /// <summary>
    /// Network intro, identifier "wild2". The end action adds favor, records isNetworkIntroduced
    /// and the current day as networkIntroducedDay, opens WildNetworkUI, and raises the tutorial
    /// flag isIntroBrowsingUpgrade. Unlike most not-dismissable scenes here, it does not call
    /// DismissCurrentClient.
    /// </summary>
    public static StoreClient CreateNetworkIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wild2";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_network_intro_8"))
            .SetEndAction(() =>
            {
                // The favor amount comes from Difficulty.Rules, not a constant. For example, with
                // networkIntroFavor at 100 a player at 20 wildFavor ends at 120.
                PlayerStore.Instance.wildFavor += Difficulty.Rules.networkIntroFavor;
                PlayerStore.Instance.isNetworkIntroduced = true;
                // The day is read from StoreStation.Instance.dayCounter when the action runs, not
                // when the client is built.
                PlayerStore.Instance.networkIntroducedDay = StoreStation.Instance.dayCounter;

                WildNetworkUI.Open();
                TutorialUIManager.Instance.isIntroBrowsingUpgrade = true;
            });

        return client;
    }

    /// <summary>
    /// Upgrade reminder, dismissable from the start. Its end action resets
    /// daySinceLastBrowseUpgrade to 0 and opens WildNetworkUI, so the counter restarts as the
    /// player is sent to browse. No dismissal call is made here.
    /// </summary>
    public static StoreClient CreateUpgradeReminder()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wild_upgrade_reminder";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = true;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_upgrade_reminder_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_upgrade_reminder_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_upgrade_reminder_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_upgrade_reminder_4"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;

                WildNetworkUI.Open();
            });

        return client;
    }

    /// <summary>
    /// Network reminder: five lines, then the end action gives joe_card under the ownership check
    /// below and dismisses the client.
    /// </summary>
    public static StoreClient CreateNetworkReminder()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wild_network_reminder";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_network_reminder_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_network_reminder_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_network_reminder_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_network_reminder_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_network_reminder_5"))
            .SetEndAction(() =>
            {
                // The card is only handed over if the player does not already hold one. Copies
                // the player does not own do not count as held.
                if (!EmporiumEntry.Instance.HaveItem("joe_card", ownedOnly: true))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("joe_card"), true);
                }

                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }


    public static StoreClient CreateWildBailout()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wild_bailout";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_bailout_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_bailout_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_bailout_3"))
            .SetEndAction(() =>
            {
                // Worked example: a player holding 40 favor has 290 after this line, whatever the
                // difficulty.
                PlayerStore.Instance.wildFavor += 250;
                EmporiumAudioPlayer.Instance.PlayRegister();
                // The lambda captures the local client, so this changes the same object the
                // factory returned, which was built with dismissable false.
                client.dismissable = true;
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_bailout_4"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;

                WildNetworkUI.Open();
            });



        return client;
    }

    /// <summary>
    /// Marketplace intro: dismissable from the start and arrestable set to false. After eight lines
    /// it opens WildNetworkUI and leaves the client in place.
    /// </summary>
    public static StoreClient CreateMarketplaceIntro()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wildMarketplaceIntro";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = true;
        client.arrestable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_marketplace_intro_8"))
            .SetEndAction(() =>
            {
                WildNetworkUI.Open();
            });

        return client;
    }


    /// <summary>
    /// Deed visit: nine lines, then the end action hands over joe_card under the same owned-copy
    /// check as CreateNetworkReminder, and dismisses.
    /// </summary>
    public static StoreClient CreateWildDeedVisit()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wild_deed_visit";
        client.displayName = LocHelper.GetLocalizedClientName("name_joe_wild");
        client.spriteName = "joe";
        client.bubbleColor = "pink";
        client.nonShootable = true;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wild_deed_9"))
            .SetEndAction(() =>
            {
                if (!EmporiumEntry.Instance.HaveItem("joe_card", ownedOnly: true))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("joe_card"), true);
                }

                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateFoodSellerStory()
    {
        StoreClient client = new StoreClient();
        client.identifier = "food_scav_story";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;
        // Assigned after InitScav, so this faction value stands whatever InitScav writes to
        // clientFaction. The other scav factories set it before InitScav.
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller_1"))
            .SetStartAction(() => { TutorialUIManager.Instance.CloseAllTutorial(); })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller_2"))
            .SetEndAction(() =>
            {
                // Quantity is expressed by repeating the call: five calls give two galaxy_blend,
                // one cat_bar and two soda_red, five separate items in all.
                PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("cat_bar", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("soda_red", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("soda_red", false, false, false, 0);

                TutorialUIManager.Instance.BuyCustomerArrived();
            });

        // On departure, BuyItemDrag runs before CloseAllTutorial.
        client.OnDismiss = () => { TutorialUIManager.Instance.BuyItemDrag(); TutorialUIManager.Instance.CloseAllTutorial(); };
        client.OnArrival = () => { TutorialUIManager.Instance.OnTutorialCustomerArrived(); };

        // Called last, after intent, dialogue and hooks are set, as in the other trading
        // factories.
        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }


    /// <summary>
    /// Bait buyer: a lower-level citizen with a FOOD buying tag and a budget drawn by
    /// RNG.GetRandomInt(50, 75), within the bounds that call defines. The end action is empty, so
    /// after its two lines the client acts only through its normal buying setup.
    /// </summary>
    public static StoreClient CreateWantedBait()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wantedBait";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        client.spriteName = "wanted_bait1";
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.clientIntent = ClientIntent.BUY;
        client.SetBudget(RNG.GetRandomInt(50, 75));
        client.clientBuyingTagList.Add("FOOD");

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted_bait_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted_bait_2"))
            .SetEndAction(() => { });


        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    public static StoreClient CreateSecWantedIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wanted_intro";
        client.displayName = LocHelper.GetLocalizedClientName("name_officer_lun");
        client.spriteName = "officer_lun";
        client.bubbleColor = "sec";
        client.dismissable = false;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_5"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("wanted_paper"), true);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_11"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro_12"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        client.OnArrival = () => { TutorialUIManager.Instance.OnLunArrived(); };

        client.CompleteClientCreation();

        return client;
    }


    /// <summary>
    /// Second security visit: eight lines, then dismissal, with no item grant and no arrival hook.
    /// </summary>
    public static StoreClient CreateSecWantedIntroduction2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "wanted_intro2";
        client.displayName = LocHelper.GetLocalizedClientName("name_officer_lun");
        client.spriteName = "officer_lun";
        client.bubbleColor = "sec";
        client.dismissable = false;

        client.clientIntent = ClientIntent.DIALOGUE;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_wanted_intro2_8"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Bargaining tutorial seller. The wholesale offer is set field by field with wholesaleDiscount
    /// -15. The end action opens the negotiation UI and then places six unowned processed_meat
    /// items, one per call.
    /// </summary>
    public static StoreClient CreateFoodSellerStory2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "food_scav_story2";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -15;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller2_2"))
            .SetEndAction(() =>
            {
                NegociationUIManager.Instance.OpenUI();
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Matches CreateFoodSellerStory2, including its dialogue keys and six processed_meat items.
    /// The differences are the identifier and a call to OnBargainTutorialCustomerArrived, which
    /// runs before the negotiation UI opens.
    /// </summary>
    public static StoreClient CreateFoodSellerStory3()
    {
        StoreClient client = new StoreClient();
        client.identifier = "food_scav_story3";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;
        client.isOfferWholesale = true;
        client.wholesaleDiscount = -15;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_seller2_2"))
            .SetEndAction(() =>
            {
                TutorialUIManager.Instance.OnBargainTutorialCustomerArrived();
                NegociationUIManager.Instance.OpenUI();
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, false, false, 0);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Scrap seller. Its wholesale is set through SetWholesale(-33) rather than the two fields
    /// CreateFoodSellerStory2 assigns. After six lines it places five unowned scrap_metal items.
    /// </summary>
    public static StoreClient CreateStoryScrapSeller()
    {
        StoreClient client = new StoreClient();
        client.identifier = "story_scrap_seller";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;
        client.SetWholesale(-33);

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_scrap_seller_6"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
                PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal", false, false, false, 0);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Cigarette vendor: three lines, then the end action puts the prebuilt FakeCigaretteStory item
    /// in the middle of the table with false as the second argument.
    /// </summary>
    public static StoreClient CreateStoryCigaretteVendor()
    {
        StoreClient client = new StoreClient();
        client.identifier = "story_cigarette_vendor";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_cig_vendor_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_cig_vendor_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_cig_vendor_3"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(PreBuiltItemHelper.FakeCigaretteStory(), false);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Builds the regular vendor and replaces only spriteName. The identifier stays
    /// "story_cigarette_vendor", so anything keyed by identifier treats this client and the regular
    /// vendor as the same.
    /// </summary>
    public static StoreClient CreateStoryCigaretteVendorTrailer()
    {
        var client = CreateStoryCigaretteVendor();
        client.spriteName = "trailer_scav1";
        return client;
    }

    /// <summary>
    /// After three lines the end action gives an unowned engineering loot crate and queues a meteor
    /// shower through storeEventManager.QueueFuturEvent with arguments 1 and false. AddBasicDialog
    /// is not called for this seller.
    /// </summary>
    public static StoreClient CreateLuckyScavStory()
    {
        StoreClient client = new StoreClient();
        client.identifier = "luckyScavStory";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lucky_scav_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lucky_scav_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_lucky_scav_3"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.LootCrateEngineering(), false, false, false, 0);

                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateMeteorShower(), 1, false);
            });

        client.CompleteClientCreation();

        return client;
    }

    public static StoreClient CreateStoryAppraisalBoard()
    {
        StoreClient client = new StoreClient();
        client.identifier = "appraisalBoardIntro";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_appraiser_board_member");
        client.spriteName = SpriteDict.GetClerkSpriteName();

        client.clientIntent = ClientIntent.DIALOGUE;

        // The option nodes are created empty so that lambdas and choices can refer to them before
        // their text is filled in.
        var option1 = new Dialogue();
        var option2 = new Dialogue();
        var option3 = new Dialogue();
        
        var lastDialogue = new Dialogue();

        // The cost is formatted into the fee line when the client is built. The deduction and the
        // affordability check read GetAppraisalJoinCost again when they run.
        lastDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_fee", PlayerStore.Instance.GetAppraisalJoinCost()));
        
        // Join path: a player line, then two client lines. The start action sits on the join_2
        // node and deducts the cost (cash 500 with cost 200 leaves 300). It also gives a mentor
        // note, hand_guide, magnifier and cert1, and records the introduced flag and day. Join_3
        // and join_4 follow, and the client leaves through CurrentClientLeave.
        option1
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_join", PlayerStore.Instance.GetAppraisalJoinCost()))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_2"))
            .SetStartAction(() =>
            {
                EmporiumAnalytics.TrackAppraisalGuildInteraction("join");
                PlayerStore.Instance.playerCash -= PlayerStore.Instance.GetAppraisalJoinCost();
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteAppraisal(), isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("hand_guide", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("magnifier", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("cert1", isOwend: true);
                PlayerStore.Instance.isAppraisalIntroduced = true;
                PlayerStore.Instance.appraisalIntroducedDay = StoreStation.Instance.dayCounter;
            })
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_3"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_4"))
            .SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave();
            });


        // Decline path: two client lines, then it logs "reject" and the client leaves. Nothing is
        // queued, so the board does not return by this path.
        option2
              .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_decline"))
              .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_decline_1"))
              .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_decline_2"))
              .SetEndAction(() =>
              {
                  EmporiumAnalytics.TrackAppraisalGuildInteraction("reject");
                  DialogUIManager.Instance.CurrentClientLeave();
              });

        // Later path: it logs the request, queues "appraisalBoardIntro2" with 7 as the second
        // argument, and makes the client leave. The follow-up is built by
        // CreateStoryAppraisalBoard2.
        option3
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_later"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_later_1"))
            .SetEndAction(() =>
            {
                EmporiumAnalytics.TrackAppraisalGuildInteraction("ask_to_come_back_later");
                PlayerStore.Instance.QueueFuturClient("appraisalBoardIntro2", 7);
                DialogUIManager.Instance.CurrentClientLeave();
            });

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board_intro_7"))
            .SetStartAction(() =>
            {
                if (lastDialogue.choices.Exists(c => c.Item2 == option1))
                {
                    return;
                }

                // The last lambda is the choice's condition. It is evaluated when checked, not
                // now, so it uses cash at that moment: with cash 150 and cost 200 it yields false.
                lastDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", option1,
                    () => { }, 
                    () => PlayerStore.Instance.playerCash >= PlayerStore.Instance.GetAppraisalJoinCost());

            }).nextDialogue = lastDialogue;

        // These two choices take no condition argument and exist from the moment the client is
        // built.
        lastDialogue
            .AddChoice(DirectoryMaster.Item("$"), "", "", option2, () => { })
            .AddChoice(DirectoryMaster.Item("$"), "", "", option3, () => { });

        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Return visit for the appraisal board. It has a two-line intro, a fee line without a cost
    /// argument, and the same three choices. Its join path sets isAppraisalIntroduced but not
    /// appraisalIntroducedDay. Its later path queues "appraisalBoardIntro2" again, so each
    /// postponement brings this same client back.
    /// </summary>
    public static StoreClient CreateStoryAppraisalBoard2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "appraisalBoardIntro2";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_appraiser_board_member");
        client.spriteName = SpriteDict.GetClerkSpriteName();

        client.clientIntent = ClientIntent.DIALOGUE;

        var option1 = new Dialogue();
        var option2 = new Dialogue();
        var option3 = new Dialogue();

        var lastDialogue = new Dialogue();

        lastDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board2_fee"));

        option1
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_join", PlayerStore.Instance.GetAppraisalJoinCost()))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_2"))
            .SetStartAction(() =>
            {
                EmporiumAnalytics.TrackAppraisalGuildInteraction("join");
                PlayerStore.Instance.playerCash -= PlayerStore.Instance.GetAppraisalJoinCost();
                PlayerStore.Instance.AddDirectSellingItemToTable(IntelHelper.CreateMentorNoteAppraisal(), isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("hand_guide", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("magnifier", isOwend: true);
                PlayerStore.Instance.AddDirectSellingItemToTable("cert1", isOwend: true);
                PlayerStore.Instance.isAppraisalIntroduced = true;
            })
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_join_3"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board2_join_4"))
            .SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave();
            });


        option2
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_decline"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_decline_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_decline_2"))
            .SetEndAction(() =>
            {
                EmporiumAnalytics.TrackAppraisalGuildInteraction("reject");
                DialogUIManager.Instance.CurrentClientLeave();
            });

        option3
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_choice_later"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_board_later_1"))
            .SetEndAction(() =>
            {
                EmporiumAnalytics.TrackAppraisalGuildInteraction("ask_to_come_back_later");
                PlayerStore.Instance.QueueFuturClient("appraisalBoardIntro2", 7);
                DialogUIManager.Instance.CurrentClientLeave();
            });


        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board2_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_appraisal_board2_intro_2"))
            .SetStartAction(() =>
            {
                if (lastDialogue.choices.Exists(c => c.Item2 == option1))
                {
                    return;
                }

                lastDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", option1,
                    () => { },
                    () => PlayerStore.Instance.playerCash >= PlayerStore.Instance.GetAppraisalJoinCost());

            }).nextDialogue = lastDialogue;

        lastDialogue
            .AddChoice(DirectoryMaster.Item("$"), "", "", option2, () => { })
            .AddChoice(DirectoryMaster.Item("$"), "", "", option3, () => { });

        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Second cigarette vendor: two lines, then the plain FakeCigarette prebuilt item (not the
    /// Story variant) goes to the middle of the table with false as the second argument.
    /// </summary>
    public static StoreClient CreateStoryCigaretteVendor2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "story_cigarette_vendor2";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_cig_vendor2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_cig_vendor2_2"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(PreBuiltItemHelper.FakeCigarette(), false);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }


    /// <summary>
    /// Water seller from the lower levels with no InitScav call and a SetWholesale(-12) offer. It
    /// places two unowned bottled_water items built by WaterPremadeHelper: one from
    /// AccurateBaseWater and one from GhostWaterAsBaseWater.
    /// </summary>
    public static StoreClient CreateStoryWaterVendor()
    {
        StoreClient client = new StoreClient();
        client.identifier = "storyWaterVendor";
        client.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.clientIntent = ClientIntent.SELL;
        client.SetWholesale(-12);

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_vendor_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_vendor_2"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.AccurateBaseWater("bottled_water"), isOwend: false);
                PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GhostWaterAsBaseWater("bottled_water"), isOwend: false);
            });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Water buyer with a fixed budget of 120. Two hooks work together: willAcceptItem decides
    /// which items count, and onItemAddedToWeighted reacts when an item is placed on the scale. The
    /// dialogue's end action is empty.
    /// </summary>
    public static StoreClient CreateStoryWaterBuyer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "story_water_buyer";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.BUY;
        client.SetBudget(120);

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_2"))
            .SetEndAction(() =>
            {

            });

        // Acceptance rule. Any item of game type WATER_RATION is accepted at once. Otherwise the
        // item needs the WATER tag, and its current water display must equal BASE_WATER_DISPLAY. A
        // WATER-tagged item whose display differs from the base is refused.
        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            if (!WaterFeatureHelper.GetCurrentWaterDisplay(targetItem).Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
            {
                return false;
            }

            return true;
        };

        // The scale hook reuses willAcceptItem, so the scale reaction and the acceptance rule
        // cannot drift apart. A refused item goes to OnWrongItemPlaceWaterClient with the "wrong"
        // line. An accepted one starts a new one-line success Dialogue with priority 1.
        client.onItemAddedToWeighted = (targetItem) =>
        {
            if (!client.willAcceptItem(targetItem))
            {
                string dialog = LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_wrong");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, dialog);
            }
            else
            {
                Dialogue success = new Dialogue();
                success.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_right"));
                success.priority = 1;
                DialogUIManager.Instance.StartDialogue(success);
            }
        };

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Copy of CreateStoryWaterBuyer with its own identifier and a canClientExposeFeature function.
    /// The acceptance and scale code are duplicated, so a rule change must be made in both
    /// factories.
    /// </summary>
    public static StoreClient CreateStoryWaterBuyer2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "story_water_buyer2";
        client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.BUY;
        client.SetBudget(120);

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_2"))
            .SetEndAction(() =>
            {

            });

        client.willAcceptItem = (targetItem) =>
        {
            if (targetItem.IsGameItemType("WATER_RATION"))
            {
                return true;
            }

            if (!targetItem.IsTag("WATER"))
            {
                return false;
            }

            if (!WaterFeatureHelper.GetCurrentWaterDisplay(targetItem).Equals(WaterFeatureHelper.BASE_WATER_DISPLAY))
            {
                return false;
            }

            return true;
        };

        client.onItemAddedToWeighted = (targetItem) =>
        {
            if (!client.willAcceptItem(targetItem))
            {
                string dialog = LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_wrong");
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem, dialog);
            }
            else
            {
                Dialogue success = new Dialogue();
                success.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_water_buyer_right"));
                success.priority = 1;
                DialogUIManager.Instance.StartDialogue(success);
            }
        };

        client.AddBasicDialog();
        client.CompleteClientCreation();

        // Assigned after CompleteClientCreation, so this value is the one the client keeps,
        // whatever that call did to the field.
        client.canClientExposeFeature = ClientCanExposeFunc.ClientCanExposeWaterTestingStrip;

        return client;
    }



    public static StoreClient CreateFoodBuyerStory()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerFoodStory";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        // SetBudget runs before AddBasicCheck and before the dialogue that quotes GetBudget, so
        // both see the drawn value.
        client.SetBudget(61 + RNG.GetRandomInt(0, 8));
        client.AddBasicCheck();

        client.clientIntent = ClientIntent.BUY;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer_2", client.GetBudget()))
            .SetEndAction(() =>
            {
                TutorialUIManager.Instance.OnSellArrived();
            });

        client.clientBuyingTagList.Add("FOOD");
        client.OnDismiss = () => { TutorialUIManager.Instance.CloseAllTutorial(); };
        client.OnArrival = () => { TutorialUIManager.Instance.OnTutorialCustomerArrived(); };

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    public static StoreClient CreateOffDutyOfficier()
    {
        StoreClient client = new StoreClient();
        client.identifier = "offDutyOfficerStoryTreat";
        client.displayName = LocHelper.GetLocalizedClientName("name_off_duty_officer");
        client.spriteName = SpriteDict.GetRandomOffDutySecSpriteName();
        client.clientFaction = "FACTION_SECURITY";

        client.SetBudget(100 + RNG.GetRandomInt(0, 15));
        client.AddBasicCheck();

        client.clientIntent = ClientIntent.BUY;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_4", client.GetBudget()))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("TREAT");
        client.clientBuyingTagList.Add("CIGARETTE_TAG");

        client.AddBasicDialog();
        client.CompleteClientCreation();
        client.CompleteSecClient();

        return client;
    }

    public static StoreClient CreateOffDutyOfficerBeer()
    {
        StoreClient client = new StoreClient();
        client.identifier = "offDutyOfficerStoryBeer";
        client.displayName = LocHelper.GetLocalizedClientName("name_off_duty_officer");

        client.SetBudget(75 + RNG.GetRandomInt(0, 25));
        client.AddBasicCheck();
        client.spriteName = SpriteDict.GetRandomOffDutySecSpriteName();

        client.clientIntent = ClientIntent.BUY;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_beer_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_off_duty_officer_beer_2", client.GetBudget()))
            .SetEndAction(() =>
            {
            });

        client.clientBuyingTagList.Add("ALCOHOL");
        client.CompleteClientCreation();
        client.CompleteSecClient();

        return client;
    }


    public static StoreClient CreateFoodBuyerStory2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "spacerFoodStory2";
        client.displayName = LocHelper.GetLocalizedClientName("name_spacer");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";
        client.SetBudget(75 + RNG.GetRandomInt(0, 25));
        client.AddBasicCheck();

        client.clientIntent = ClientIntent.BUY;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer2_2", client.GetBudget()))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer2_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer2_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_story_food_buyer2_5"))
            .SetEndAction(() =>
            {

            });

        client.clientBuyingTagList.Add("FOOD");
        client.clientBuyingTagList.Add("BREVAGE");
        // Called after both tags are added, so SetVariety sees the full tag list.
        client.SetVariety();

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Early loan clerk: nonShootable, lower-level sprite, eight lines. The end action is empty, so
    /// nothing in this factory dismisses the clerk.
    /// </summary>
    public static StoreClient CreateLoanClerkEarly()
    {
        StoreClient client = new StoreClient();
        client.identifier = "loanClerk0";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_loan_clerk");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();

        client.clientIntent = ClientIntent.DIALOGUE;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_early_8"))
            .SetEndAction(() => { });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Loan clerk under identifier "loanClerk1", built the same way as CreateLoanClerkEarly with a
    /// longer line list and an empty end action.
    /// </summary>
    public static StoreClient CreateLoanClerk()
    {
        StoreClient client = new StoreClient();
        client.identifier = "loanClerk1";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_loan_clerk");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();

        client.clientIntent = ClientIntent.DIALOGUE;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_11"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_12"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk_12"))
            .SetEndAction(() => { });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }


    /// <summary>
    /// Loan clerk follow-up, "loanClerk2": four lines and an empty end action.
    /// </summary>
    public static StoreClient CreateLoanClerk2()
    {
        StoreClient client = new StoreClient();
        client.identifier = "loanClerk2";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_loan_clerk");
        client.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();

        client.clientIntent = ClientIntent.DIALOGUE;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk2_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk2_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk2_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_clerk2_4"))
            .SetEndAction(() => { });

        client.AddBasicDialog();
        client.CompleteClientCreation();

        return client;
    }


    /// <summary>
    /// Inventor intro, a seller with multi-buy and bargaining disabled. It stays not dismissable
    /// until its intro end action sets isJacksonIntroduced, makes the client dismissable and places
    /// an unowned furnace. Item hooks attach the firstTimeDiscount feature to unowned items on the
    /// scale or counters. Accepting the deal clears unowned items, and acceptDealDialogue then
    /// hands out the rewards.
    /// </summary>
    public static StoreClient CreateInventorIntro()
    {
        StoreClient client = new StoreClient();
        client.identifier = "inventorIntro";
        client.displayName = LocHelper.GetLocalizedClientName("name_dr._jackson");
        client.spriteName = SpriteDict.GetInventorSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.nonShootable = true;
        client.isMultiBuyDisabled = true;
        client.isBargainAvailable = false;

        client.dismissable = false;
        client.clientIntent = ClientIntent.SELL;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_10"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_intro_11"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.storeClientData.isJacksonIntroduced = true;
                // The captured client is changed in place, as in CreateWildBailout, so the
                // returned object becomes dismissable at this point.
                client.dismissable = true;
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(PreBuiltItemHelper.CreateFurnace(), false);
            });

        client.onItemAddedToWeighted = (item) =>
        {
            // Copies the back inventory's children into a list first, so the loop walks a fixed
            // snapshot even if TryAcceptAll moves items out of childItems while it runs.
            var list = EmporiumEntry.Instance.backInvinvElement.childItems.ToList();
            foreach (var otherItem in list)
            {
                if (otherItem == item)
                {
                    continue;
                }

                if (GeneralHelper.IsItemOwned(item))
                {
                    continue;
                }

                // Each other item is offered to frontInvinvElement with -1 as the last argument.
                GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvinvElement, otherItem, -1);
            }

            if (!GeneralHelper.IsItemOwned(item))
            {
                // The discount goes only to unowned items. onItemRemovedToWeighted removes it by
                // the id "firstTimeDiscount" when the item comes off the scale.
                item.AddItemFeature(ItemFeatureList.FirstTimeDiscount());
            }
        };

        client.onItemRemovedToWeighted = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                // Removal looks the feature up by id and takes it out of itemFeatures, reversing
                // the add in onItemAddedToWeighted.
                item.itemFeatures.Remove(item.FindItemFeatureByID("firstTimeDiscount"));
            }
        };

        // The counters use the same add and remove pair as the scale, keyed on the same feature
        // id.
        client.onItemAddedToCounters = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.FirstTimeDiscount());
            }
        };

        client.onItemRemovedToCounters = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.itemFeatures.Remove(item.FindItemFeatureByID("firstTimeDiscount"));
            }
        };

        // Once a deal is accepted, items still not owned are cleared from the table.
        client.onDealAccepted = () =>
        {
            PlayerStore.Instance.RemoveNotOwnedItemFromTable();
        };


        client.acceptDealDialogue = new Dialogue();
        client.acceptDealDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_2"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.EnergyCredit(50), isOwend: true);


                // Checked when the action runs, after the deal, so ingot_book and two flux_agent
                // are given only if the player owns a furnace at that point.
                if (PlayerStore.Instance.IsPlayerOwnThisItem("furnace"))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("ingot_book", isOwend: true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", isOwend: true);
                    PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent", isOwend: true);
                }

            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_accept_6"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateInventorModuleIntro()
    {
        StoreClient client = new StoreClient();
        client.identifier = "inventorModuleIntro";
        client.displayName = LocHelper.GetLocalizedClientName("name_dr._jackson");
        client.spriteName = SpriteDict.GetInventorSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.nonShootable = true;


        client.clientIntent = ClientIntent.SELL;
        client.isBargainAvailable = false;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_1"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.storeClientData.isModuleIntroduced = true;

                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_performance"),
                    isOwend: false);
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_efficiancy"),
                    isOwend: false);
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("system_module_quality"), isOwend: false);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_4"))
            .SetEndAction(() =>
            {
            });

        client.onItemAddedToWeighted = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.FirstTimeDiscount());
            }
        };

        client.onItemRemovedToWeighted = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.itemFeatures.Remove(item.FindItemFeatureByID("firstTimeDiscount"));
            }
        };

        client.onItemAddedToCounters = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.AddItemFeature(ItemFeatureList.FirstTimeDiscount());
            }
        };

        client.onItemRemovedToCounters = (item) =>
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                item.itemFeatures.Remove(item.FindItemFeatureByID("firstTimeDiscount"));
            }
        };

        // allDoneDialogue is a fresh four-line chain whose last end action dismisses the client.
        // The main dialogue's final end action is empty.
        client.allDoneDialogue = new Dialogue();
        client.allDoneDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_accept_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_accept_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_accept_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_inventor_module_accept_4"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }

    public static StoreClient CreateMentorSecRecord()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_sec_record";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_1"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.isVisualInspectionIntroduced = true;
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("intel_sec"), true);
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_sec_8"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }


    public static StoreClient CreateMentorPermit()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_permit";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;
        
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_4", PlayerStore.GetBusinessPermitPrice()))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_permit_10"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }


    /// <summary>
    /// Scrapper seller, not dismissable, with scav faction setup. After four lines it sets
    /// isBrokenMachineIntroduced and places an unowned ruined_machine_small. Nothing in this
    /// factory makes the client dismissable or calls DismissCurrentClient, and AddBasicDialog is
    /// not called.
    /// </summary>
    public static StoreClient CreateBrokenMachineIntroduction()
    {
        StoreClient client = new StoreClient();
        client.identifier = "brokenMachineIntro";
        client.displayName = LocHelper.GetLocalizedClientName("name_scrapper");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.dismissable = false;
        StoreClientFactionSetup.InitScav(client);

        client.clientIntent = ClientIntent.SELL;
        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_broken_machine_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_broken_machine_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_broken_machine_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_broken_machine_intro_4"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.isBrokenMachineIntroduced = true;

                PlayerStore.Instance.AddDirectSellingItemToTable("ruined_machine_small", isOwend: false);
            });

        client.CompleteClientCreation();

        return client;
    }

    /// <summary>
    /// Initializer-based mentor scene keyed "mentor_shotgun". Its behavior comes entirely from
    /// StoreClientDialogList.MentorShotgunDialog.
    /// </summary>
    public static StoreClient CreateMentorShotgun()
    {
        return new StoreClient()
        {
            identifier = "mentor_shotgun",
            displayName = LocHelper.GetLocalizedClientName("name_the_mentor"),
            spriteName = "mentor",
            clientIntent = ClientIntent.DIALOGUE,
            dismissable = false,
            mainDialogue = StoreClientDialogList.MentorShotgunDialog(),
        }; ;
    }



    public static StoreClient CreateMentorBargainIntro()
    {
        StoreClient client = new StoreClient();
        client.identifier = "mentor_bargain";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_mentor");
        client.spriteName = "mentor";
        client.clientIntent = ClientIntent.DIALOGUE;
        client.dismissable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_1"))
            .SetEndAction(() =>
            {
                PlayerStore.Instance.isBargainIntroduced = true;
            })
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_mentor_bargain_8"))
            .SetEndAction(() => {          
                NegociationUIManager.Instance.CloseUI();
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            });

        return client;
    }
}
