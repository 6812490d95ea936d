/*
 * Creates scavenger clients who bring items to appraise, and a board member who sells the next
 * appraisal rank. The two scavenger factories differ in how their lines are chosen and how many
 * items reach the table. Both place items only in an end action, so the items appear after the
 * last line. CreatePromotionOffer computes the rank, cost and unlock flag once, builds the accept,
 * decline and never branches, and hangs all three on a fee line whose accept choice pays and
 * promotes.
 */
using UnityEngine;
using System;

public class StoreClientListAppraisal
{
    /// <summary>
    /// Five request keys. CreateAppraisalRandom picks one of them for its first line.
    /// </summary>
    private static readonly LocalizedLines scavengerRequestLines = LocalizedLines.Dialogue(
        "dialog_appraisal_request_1", "dialog_appraisal_request_2",
        "dialog_appraisal_request_3", "dialog_appraisal_request_4",
        "dialog_appraisal_request_5");

    /// <summary>
    /// The follow-up line is drawn independently of the request line, so any request can pair with
    /// any follow-up.
    /// </summary>
    private static readonly LocalizedLines scavengerAdditionalLines = LocalizedLines.Dialogue(
        "dialog_appraisal_additional_1", "dialog_appraisal_additional_2",
        "dialog_appraisal_additional_3", "dialog_appraisal_additional_4",
        "dialog_appraisal_additional_5");

    public static StoreClient CreateAppraisal1()
    {
        StoreClient buyingClient = new StoreClient();
        buyingClient.identifier = "scavAppraisal";
        buyingClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        buyingClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        // This factory sets the faction and runs InitScav; CreateAppraisalRandom does neither.
        buyingClient.clientFaction = "FACTION_LOWER_LEVEL";
        StoreClientFactionSetup.InitScav(buyingClient);
        buyingClient.clientIntent = StoreClient.ClientIntent.APPRAISAL_SERVICE;

        buyingClient.mainDialogue.SetText(buyingClient.displayName,
                                    LocHelper.GetLocalizedDialogue("dialog_appraisal_request_1"))
            .NextDialogue().SetText(buyingClient.displayName,
                                    LocHelper.GetLocalizedDialogue("dialog_appraisal_additional_1"))
            .SetEndAction(() =>
            {
                // Always exactly two random hands, unlike the random variant, which places 2 to 4
                // items based on rank.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandRandom());
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandRandom());
            });
        buyingClient.AddBasicDialog();
        buyingClient.CompleteClientCreation(false);
        return buyingClient;
    }

    public static StoreClient CreateAppraisalRandom()
    {
        StoreClient buyingClient = new StoreClient();
        buyingClient.identifier = "scavAppraisalRandom";
        buyingClient.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
        buyingClient.spriteName = SpriteDict.GetRandomScavSpriteName();
        buyingClient.clientIntent = StoreClient.ClientIntent.APPRAISAL_SERVICE;

        buyingClient.mainDialogue.SetText(buyingClient.displayName,
                                    scavengerRequestLines[RNG.GetRandomIntExculsive(0, scavengerRequestLines.Count)])

            .NextDialogue().SetText(buyingClient.displayName,
                                    scavengerAdditionalLines[RNG.GetRandomIntExculsive(0, scavengerAdditionalLines.Count)])
            .SetEndAction(() =>
            {

                    // Item types come from AppraisalItemRegistry, pooled by the current rank.
                    var pool = AppraisalItemRegistry.GetPool(AppraisalRankHelper.GetRank());
                    // The factory is chosen once per visit, so every item placed on that visit is
                    // the same type. With an empty pool the lowest-rank type is used, and if that
                    // is null, CreateHandRandom. Random.Range with int arguments excludes the
                    // upper bound, so the index runs from 0 to pool.Count - 1.
                    Func<GameItem> create = pool.Count > 0
                        ? pool[UnityEngine.Random.Range(0, pool.Count)].createRandom
                        : (AppraisalItemRegistry.GetLowestRankType()?.createRandom ?? PreBuiltItemHelper.CreateHandRandom);
                    // Because the upper bound is excluded, Range(2, 5) yields 2, 3 or 4.
                    int count = UnityEngine.Random.Range(2, 5); // keeps 2..4 desk items per visit
                    for (int i = 0; i < count; i++)
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(create());
                    }
            });

        buyingClient.AddBasicDialog();
        buyingClient.CompleteClientCreation(false);
        return buyingClient;
    }

    // Promotion offer: an appraiser board member offers the next appraisal
    // rank for a fee. The player can accept, decline for now, or decline for good.
    public static StoreClient CreatePromotionOffer()
    {
        StoreClient buyingClient = new StoreClient();
        buyingClient.identifier = "appraisalBoardPromotion";
        buyingClient.nonShootable = true;
        buyingClient.displayName = LocHelper.GetLocalizedClientName("name_appraiser_board_member");
        buyingClient.spriteName = SpriteDict.GetClerkSpriteName();
        buyingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        // The rank is capped at 3: at rank 1 the offer is rank 2, while at rank 3 the offer is
        // rank 3 again.
        int nextRank = UnityEngine.Mathf.Min(3, AppraisalRankHelper.GetRank() + 1);
        int cost = AppraisalRankHelper.GetPromotionCost(nextRank);
        bool unlocksItems = AppraisalRankHelper.PromotionUnlocksItems(nextRank);

        // ---- leaf dialogues ----
        Dialogue acceptResponse = new Dialogue();
        Dialogue declineResponse = new Dialogue();
        Dialogue neverResponse = new Dialogue();
        Dialogue payChoiceLine = new Dialogue();

        // Fee line that carries the choices.
        payChoiceLine.SetText(buyingClient.displayName,
            LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_fee", cost));

        // promoted is captured by payAndPromote and blocks a second payment if the action runs
        // again. The cash check inside returns without charging when cash is short, for example 90
        // against a cost of 100.
        bool promoted = false;
        Action payAndPromote = () =>
        {
            if (promoted) return;
            if (PlayerStore.Instance.playerCash < cost) return; // affordability check
            promoted = true;
            PlayerStore.Instance.ModCash(-cost);
            AppraisalRankHelper.Promote();
        };

        // acceptTail tracks the current last line, so the optional item-unlock line is inserted
        // before the closing line.
        Dialogue acceptTail = acceptResponse
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_chem_feedback_choice_accept", cost))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_accept_1"));
        if (unlocksItems)
        {
            acceptTail = acceptTail
                .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_accept_items"));
        }
        acceptTail.NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_accept_2"))
            .SetEndAction(() => DialogUIManager.Instance.CurrentClientLeave(1f));

        declineResponse
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_landlord_vending_player_decline"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_later"))
            .SetEndAction(() => DialogUIManager.Instance.CurrentClientLeave(1f));

        neverResponse
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_choice_never"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_never_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_never_2"))
            .SetEndAction(() => DialogUIManager.Instance.CurrentClientLeave(1f));

        // ---- main flow ----
        var introDialogue = buyingClient.mainDialogue
            .SetText(buyingClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_appraisal_board2_intro_1"))
            .NextDialogue().SetText(buyingClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_2"))
            .NextDialogue().SetText(buyingClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_3",
                    AppraisalRankHelper.GetRankName(nextRank)))
            .NextDialogue().SetText(buyingClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_4"));
        // Same optional extension for the intro. Afterwards the last intro line links to
        // payChoiceLine.
        if (unlocksItems)
        {
            introDialogue = introDialogue.NextDialogue().SetText(buyingClient.displayName,
                LocHelper.GetLocalizedDialogue("dialog_appraisal_promo_items"));
        }
        introDialogue.nextDialogue = payChoiceLine;

        // Accept is offered only while playerCash is at least cost, and it runs payAndPromote. The
        // two decline choices call AppraisalRankHelper to record the refusal before their
        // dialogues send the client away.
        payChoiceLine.AddChoice(DirectoryMaster.Item("$"), "", "", acceptResponse,
            payAndPromote, () => PlayerStore.Instance.playerCash >= cost)
            .AddChoice(DirectoryMaster.Item("$"), "", "", declineResponse, AppraisalRankHelper.DeclinePromotionForNow)
            .AddChoice(DirectoryMaster.Item("$"), "", "", neverResponse, AppraisalRankHelper.DeclinePromotionForGood);

        // There is no AddBasicDialog call here, and creation finishes with false, as in the
        // scavenger factories.
        buyingClient.CompleteClientCreation(false);
        return buyingClient;
    }
}
