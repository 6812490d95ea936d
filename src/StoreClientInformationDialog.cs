/*
 * Builds the store clients who sell information, and the dialogue each one plays once a deal is
 * accepted. StoreClientListInformation makes a beggar client, whose tip is fixed, and a shady
 * client, whose tip is drawn by weight from the tips not on cooldown in the station's store event
 * manager. StoreClientListInformationDialog holds one setter per tip. Each setter writes its lines
 * into the client's acceptDealDialogue, links them to acceptDealDialogueLastLine, and gives that
 * last line an end action that queues a future event. Both dialogue objects must exist on the
 * client before a setter runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RNGNeeds;

/// <summary>
/// Three parallel static lists, matched by index, drive the random pick of a tip; they must be kept
/// the same length and in the same order.
/// </summary>
public class StoreClientListInformation
{
    /// <summary>
    /// Tip setters. Each one fills the accept dialogues of the StoreClient it is given, and
    /// HandleInformationDialog calls the one at the chosen index.
    /// </summary>
    public static List<Action<StoreClient>> informationList = new List<Action<StoreClient>> {
        StoreClientListInformationDialog.SetHarvestDialog,
        StoreClientListInformationDialog.SetBadHarvestDialog,
        StoreClientListInformationDialog.SetMedicalSuppliesShortageDialog,
        StoreClientListInformationDialog.SetStoreRoomExcavatedDialog,
        StoreClientListInformationDialog.SetMiningExpeditionReturnDialog,
        StoreClientListInformationDialog.SetWaterTreatmentBreakdownDialog,
        StoreClientListInformationDialog.SetMinerReturnIceAsteroidDialog
    };

    /// <summary>
    /// Relative weights for the setter at the same index in informationList. They are not
    /// percentages: the picker builds a sub-list of these values for the tips on offer and passes
    /// it to RNG.GetOdd.
    /// </summary>
    public static List<int> informationListProba = new List<int> {
        100,
        150,
        150,
        100,
        100,
        150,
        100,
    };

    /// <summary>
    /// Cooldown ids checked against the store event manager. Entry i must name the event queued by
    /// informationList[i], so a tip is not offered again while its event is on cooldown.
    /// </summary>
    public static readonly List<string> informationEventIds = new List<string> {
        "nutrifruitHarvest",
        "badNutrifruitHarvest",
        "medicalSuppliesShortage",
        "storeroom_excavated",
        "miningExpeditionReturn",
        "water_treatment_breakdown",
        "miner_return_ice_asteroid"
    };

    /// <summary>
    /// True when at least one tip's event is off cooldown. HandleInformationDialog does not need
    /// this check, because it falls back to the full list when nothing is free.
    /// </summary>
    public static bool HasAvailableInformation()
    {
        return GetAvailableInformationIndices().Count > 0;
    }

    /// <summary>
    /// Returns the positions in informationList whose matching event id is not on cooldown. The
    /// loop runs to informationList.Count and reads informationEventIds[i], so the id list must be
    /// at least as long as the setter list.
    /// </summary>
    static List<int> GetAvailableInformationIndices()
    {
        var availableInformation = new List<int>();

        for (int i = 0; i < informationList.Count; i++)
        {
            if (!StoreStation.Instance.storeEventManager.IsEventOnCooldown(informationEventIds[i]))
            {
                availableInformation.Add(i);
            }
        }

        return availableInformation;
    }

    /// <summary>
    /// Pools of opening lines for the shady client, one pool per line of its introduction. Each is
    /// built once when the class is first used, and CreateShadyCustomer picks one entry from each
    /// pool for every new client.
    /// </summary>
    private static readonly LocalizedLines line1 = LocalizedLines.Dialogue(
        "dialog_info_shady_line1_1",
        "dialog_info_shady_line1_2",
        "dialog_info_shady_line1_3"
    );

    private static readonly LocalizedLines line2 = LocalizedLines.Dialogue(
        "dialog_info_shady_line2_1",
        "dialog_info_shady_line2_2",
        "dialog_info_shady_line2_3",
        "dialog_info_shady_line2_4"
    );

    private static readonly LocalizedLines line3 = LocalizedLines.Dialogue(
        "dialog_info_shady_line3_1",
        "dialog_info_shady_line3_2",
        "dialog_info_shady_line3_3",
        "dialog_info_shady_line3_4"
    );

    /// <summary>
    /// Creates a beggar client that always gives the same tip: a nutrifruit harvest. It does not go
    /// through HandleInformationDialog, so it ignores cooldowns and weights.
    /// </summary>
    public static StoreClient CreateBeggerInformation()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "beggerInformation";

        storeClient.displayName = LocHelper.GetLocalizedClientName("name_begger");
        storeClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        storeClient.clientIntent = StoreClient.ClientIntent.INFORMATION_DEALER;

        // The price asked for the tip; it is the same as the shady client's.
        storeClient.serviceCost = 50;

        // Two intro lines. Their end action opens the negotiation UI, where the player accepts or
        // refuses the deal.
        storeClient.mainDialogue
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_1")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_2")
            ).SetEndAction(() =>
            {
                NegociationUIManager.Instance.OpenUI();
            });

        // Created empty here and filled further down, because the chain that fills it ends in a
        // link to acceptDealDialogueLastLine.
        storeClient.acceptDealDialogue = new Dialogue();

        // Built before the accept chain so that SetNextDialogue below has a finished object to
        // point at. Its end action is the deal's payoff.
        storeClient.acceptDealDialogueLastLine = new Dialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_accept_last")
            )
            .SetEndAction(() =>
            {
                // Queues a harvest event created with 3 and delayed by 3. Unlike the setters, it
                // adds no slip.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateNutrifruitHarvest(3), 3, true);
            });

        // Four accept lines, then a hand-off to the last line, whose end action queues the event.
        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_accept_1")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_accept_2")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_accept_3")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_accept_4")
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        // Shown once business is complete. Its end action makes the client leave after a 1f delay.
        storeClient.allDoneDialogue = new Dialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_begger_done")
            ).SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });

        // When the client is dismissed after the deal was completed, this runs the last accept
        // line's end action directly, so the harvest event is queued even if that line was never
        // played through.
        storeClient.OnDismiss = () => {
            if (storeClient.isBusinessComplete)
            {
                storeClient.acceptDealDialogueLastLine.ExecuteEndAction();
            }
        };

        storeClient.CompleteClientCreation(false);

        return storeClient;
    }

    /// <summary>
    /// Creates the black-market information client. Its intro is drawn from the line pools, and its
    /// tip comes from a weighted pick among the tips not on cooldown.
    /// </summary>
    public static StoreClient CreateShadyCustomer()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "shadyCustomerInformation";

        storeClient.displayName = LocHelper.GetLocalizedClientName("name_shady_customer");
        storeClient.spriteName = SpriteDict.GetRandomShadySpriteName();
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.clientIntent = StoreClient.ClientIntent.INFORMATION_DEALER;

        storeClient.serviceCost = 50;

        // Each intro line is an index drawn from 0 to Count - 1 of its pool. For example, line2
        // has 4 entries, so the index is drawn from 0 to 3.
        storeClient.mainDialogue
            .SetText(
                storeClient.displayName,
                line1[RNG.GetRandomInt(0, line1.Count - 1)]
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                line2[RNG.GetRandomInt(0, line2.Count - 1)]
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                line3[RNG.GetRandomInt(0, line3.Count - 1)]
            )
            .SetEndAction(() =>
            {
                // OnIntroduced is called before the negotiation UI opens; the beggar's intro does
                // not call it.
                storeClient.OnIntroduced();
                NegociationUIManager.Instance.OpenUI();
            });

        // Both accept dialogues must be fresh, empty objects before HandleInformationDialog runs.
        // The chosen setter writes into acceptDealDialogue and links it to
        // acceptDealDialogueLastLine, so a missing object would break the chain.
        storeClient.acceptDealDialogue = new Dialogue();
        storeClient.acceptDealDialogueLastLine = new Dialogue();

        // Picks the tip and fills both accept dialogues for this client. The pick is made at
        // creation time, not when the deal is accepted.
        HandleInformationDialog(storeClient);

        storeClient.allDoneDialogue = new Dialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_shady_done")
            ).SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave(1f);
            });

        // Same dismissal rule as the beggar: a completed deal still runs the chosen setter's
        // queued-event action on dismissal.
        storeClient.OnDismiss = () => {
            if (storeClient.isBusinessComplete)
            {
                storeClient.acceptDealDialogueLastLine.ExecuteEndAction();
            }
        };

        storeClient.CompleteClientCreation(false);

        return storeClient;
    }

    /// <summary>
    /// Chooses one tip by weight and applies its setter to the client. It needs acceptDealDialogue
    /// and acceptDealDialogueLastLine to be set on the client already.
    /// </summary>
    public static void HandleInformationDialog(StoreClient storeClient)
    {
        var availableInformation = GetAvailableInformationIndices();

        // If every tip is on cooldown, all indices become candidates, so a client is never left
        // without a tip.
        if (availableInformation.Count == 0)
        {
            for (int i = 0; i < informationList.Count; i++)
            {
                availableInformation.Add(i);
            }
        }

        // Gathers the weights of the candidates only, in the same order as availableInformation.
        // For example, if only indices 1 and 3 are free, probas is [150, 100].
        var probas = new List<int>();

        foreach (var index in availableInformation)
        {
            probas.Add(informationListProba[index]);
        }

        // The value RNG.GetOdd returns is used as a position in availableInformation and not as an
        // index into informationList. In the example above, a result of 0 maps to tip 1.
        var index_ = availableInformation[RNG.GetOdd(probas)];
    
        // Runs the chosen setter, which writes the dialogue lines and the end action that queues
        // the event.
        informationList[index_](storeClient);
    }
}

/// <summary>
/// One setter per tip. Each setter uses a duration and a timer, writes the accept lines with those
/// values filled in, and attaches an end action to acceptDealDialogueLastLine that queues the
/// matching event after the timer.
/// </summary>
public class StoreClientListInformationDialog
{
    /// <summary>
    /// Nutrifruit harvest tip. Its intro, mid, outcome and conclusion lines are each drawn from
    /// three variants.
    /// </summary>
    public static void SetHarvestDialog(StoreClient storeClient)
    {
        // Both values are rolled once, before any text is built, so the numbers quoted in the
        // lines match the numbers in the queued event.
        int duration = RNG.GetRandomInt(2, 4);
        int timer = RNG.GetRandomInt(1, 4);

        // All variants are localized up front and only one of each is used. The mid lines include
        // timer and the conclusions include duration.
        var intros = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_intro_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_intro_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_intro_3")
        };

        var mids = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_mid_1", timer),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_mid_2", timer),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_mid_3", timer)
        };

        var outcomes = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_outcome_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_outcome_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_outcome_3")
        };

        var conclusions = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_conclusion_1", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_conclusion_2", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_harvest_conclusion_3", duration)
        };

        // Each piece is drawn on its own, so the lines can mix variants. For example, intro 2 can
        // be followed by mid 1.
        var intro = intros[RNG.GetRandomInt(0, intros.Length - 1)];
        var mid = mids[RNG.GetRandomInt(0, mids.Length - 1)];
        var outcome = outcomes[RNG.GetRandomInt(0, outcomes.Length - 1)];
        var conclusion = conclusions[RNG.GetRandomInt(0, conclusions.Length - 1)];

        // Chain of four lines ending with a link to acceptDealDialogueLastLine. The lines play in
        // the order they are written here.
        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                intro
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_harvest_listen")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                mid
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                outcome
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        // The conclusion line carries the end action. That action runs when the line finishes, or
        // from OnDismiss after a completed deal.
        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                conclusion
            ).SetEndAction(() =>
            {
                // The harvest is created with duration, has a slip for timer added, and is queued
                // with a delay of timer. The closure captures the values already rolled.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateNutrifruitHarvest(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Bad harvest tip with fixed lines and fixed values, 3 and 3. The accept chain has three lines
    /// before the last one.
    /// </summary>
    public static void SetBadHarvestDialog(StoreClient storeClient)
    {
        // Fixed values, so the localized mid and last lines always show the same numbers.
        int duration = 3;
        int timer = 3;

        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_bad_harvest_1")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_bad_harvest_listen")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_bad_harvest_mid", timer)
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_bad_harvest_last", duration)
            ).SetEndAction(() =>
            {
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateBadNutrifruitHarvestDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Medical supplies tip. It draws intro, mid and conclusion lines, and has no outcome line, so
    /// its accept chain is three lines long.
    /// </summary>
    public static void SetMedicalSuppliesShortageDialog(StoreClient storeClient)
    {
        // Rolled the same way as the harvest tip, with the same arguments.
        int duration = RNG.GetRandomInt(2, 4);
        int timer = RNG.GetRandomInt(1, 4);

        var intros = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_med_intro_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_med_intro_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_med_intro_3")
        };

        var mids = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_med_mid_1", timer),
            LocHelper.GetLocalizedDialogue("dialog_info_med_mid_2", timer),
            LocHelper.GetLocalizedDialogue("dialog_info_med_mid_3", timer)
        };

        var conclusions = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_med_conclusion_1", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_med_conclusion_2", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_med_conclusion_3", duration)
        };

        var intro = intros[RNG.GetRandomInt(0, intros.Length - 1)];
        var mid = mids[RNG.GetRandomInt(0, mids.Length - 1)];
        var conclusion = conclusions[RNG.GetRandomInt(0, conclusions.Length - 1)];

        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                intro
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_med_scoop")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                mid
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                conclusion
            ).SetEndAction(() =>
            {
                // Queues the counterfeit medical supplies event, built with duration and a slip
                // for timer, and delayed by timer.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateCounterfeitMedicalSuppliesDiscoveredDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Storeroom tip with four variants for each drawn piece and one fixed line before the
    /// conclusion.
    /// </summary>
    public static void SetStoreRoomExcavatedDialog(StoreClient storeClient)
    {
        // Fixed values: only the conclusions show duration, and no line shows timer.
        int duration = 2;
        int timer = 1;

        var intros = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_intro_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_intro_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_intro_3"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_intro_4")
        };

        var mids = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_mid_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_mid_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_mid_3"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_mid_4")
        };

        var outcomes = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_outcome_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_outcome_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_outcome_3"),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_outcome_4")
        };

        var conclusions = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_conclusion_1", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_conclusion_2", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_conclusion_3", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_storeroom_conclusion_4", duration)
        };

        // Four independent draws; each index is drawn from 0 to 3.
        var intro = intros[RNG.GetRandomInt(0, intros.Length - 1)];
        var mid = mids[RNG.GetRandomInt(0, mids.Length - 1)];
        var outcome = outcomes[RNG.GetRandomInt(0, outcomes.Length - 1)];
        var conclusion = conclusions[RNG.GetRandomInt(0, conclusions.Length - 1)];

        // Intro, mid, outcome and the fixed line, then a hand-off to the conclusion that queues
        // the storeroom event.
        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                intro
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                mid
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                outcome
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_storeroom_tomorrow")
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                conclusion
            ).SetEndAction(() =>
            {
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateStoreRoomExcavatedDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Mining expedition tip. It has three intros and four of each other piece, and its fixed
    /// fourth line shows the timer.
    /// </summary>
    public static void SetMiningExpeditionReturnDialog(StoreClient storeClient)
    {
        // Rolled with different ranges from the harvest and medical tips.
        int duration = RNG.GetRandomInt(1, 2);
        int timer = RNG.GetRandomInt(1, 3);

        var intros = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_mining_intro_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_intro_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_intro_3")
        };

        var mids = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_mining_mid_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_mid_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_mid_3"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_mid_4")
        };

        var outcomes = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_mining_outcome_1"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_outcome_2"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_outcome_3"),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_outcome_4")
        };

        var conclusions = new string[] {
            LocHelper.GetLocalizedDialogue("dialog_info_mining_conclusion_1", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_conclusion_2", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_conclusion_3", duration),
            LocHelper.GetLocalizedDialogue("dialog_info_mining_conclusion_4", duration)
        };

        var intro = intros[RNG.GetRandomInt(0, intros.Length - 1)];
        var mid = mids[RNG.GetRandomInt(0, mids.Length - 1)];
        var outcome = outcomes[RNG.GetRandomInt(0, outcomes.Length - 1)];
        var conclusion = conclusions[RNG.GetRandomInt(0, conclusions.Length - 1)];

        // The fixed fourth line shows timer, and the conclusion shows duration.
        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                intro
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                mid
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                outcome
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_mining_timer", timer)
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                conclusion
            ).SetEndAction(() =>
            {
                // Queues the mining return event, created with duration and a slip for timer, and
                // delayed by timer.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateMiningExpeditionReturnDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Water treatment breakdown tip with fixed lines and fixed values, 3 and 3. Timer is shown in
    /// the second accept line.
    /// </summary>
    public static void SetWaterTreatmentBreakdownDialog(StoreClient storeClient)
    {
        // Fixed values shared by the lines and the queued event.
        int duration = 3;
        int timer = 3;

        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_water_breakdown_listen")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_water_breakdown_1", timer)
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_water_breakdown_2")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_water_breakdown_3")
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_water_breakdown_last", duration)
            ).SetEndAction(() =>
            {
                // Queues the water treatment breakdown event, built with duration and a slip for
                // timer, and delayed by timer.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateWaterTreatmentPlantBreakdownDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }

    /// <summary>
    /// Ice asteroid miner tip with fixed lines and fixed values, 2 and 2. Timer is shown in the
    /// second accept line and duration in the last.
    /// </summary>
    public static void SetMinerReturnIceAsteroidDialog(StoreClient storeClient)
    {
        // Fixed values, so the tip always names the same delay and length.
        int duration = 2;
        int timer = 2;

        storeClient.acceptDealDialogue
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_ice_miner_1")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_ice_miner_2", timer)
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_ice_miner_3")
            ).NextDialogue()
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_ice_miner_4")
            ).SetNextDialogue(storeClient.acceptDealDialogueLastLine);

        storeClient.acceptDealDialogueLastLine
            .SetText(
                storeClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_info_ice_miner_last", duration)
            ).SetEndAction(() =>
            {
                // Queues the miner return event with a delay of timer. It is the last entry in
                // informationList, so it matches the last weight and the last cooldown id.
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListNormal.CreateMinerReturnFromIceAsteroidDuration(duration).CreateAndAddSlip(timer), timer, true);
            });
    }
}
