/*
 * Builds the business-permit official as a three-stage quest client, and declares the client pools
 * and lookup tables that other code draws from. CreateBusinessPermit reads
 * businessPermitOfficialState once, when the client is created, to pick a script. Start actions
 * inside that script move the state forward, so the next visit plays the next stage. The buy,
 * decline and leave branches are shared dialogue objects that each stage attaches as choices.
 * onItemBought counts down the bribe and, once the remainder reaches zero, plays a closing scene
 * that makes the client dismissable. The two augment factories take a forced tier or roll one,
 * then build a dialogue driven by the budget.
 */
using System.Collections.Generic;
using System;
using TMPro;
using DG.Tweening;

public partial class StoreClientList
{
    /// <summary>
    /// Business permit official. Quest client driven by
    /// PlayerStore.businessPermitOfficialState. Non-shootable; not dismissable
    /// until the bribe is complete.
    /// </summary>
    public static StoreClient CreateBusinessPermit()
    {
        StoreClient buyingClient = new StoreClient();
        buyingClient.identifier = "businessPermitOfficial";
        buyingClient.nonShootable = true;
        buyingClient.displayName = LocHelper.GetLocalizedClientName("name_trade_board_official");
        buyingClient.spriteName = SpriteDict.GetClerkSpriteName();
        buyingClient.tradeReputationMultiplier = 0;
        buyingClient.dismissable = false; // Locked until bribe completes
        buyingClient.isBargainAvailable = false;
        StoreClientFactionSetup.InitLowerLevelCitizen(buyingClient);

        buyingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        buyingClient.clientBuyingTagList.Add("ALL_TYPE");

        // lastDialogue ends the state-0 script and holds its choices. It is created before the
        // branches so the state-0 start action can refer to it.
        Dialogue lastDialogue = new Dialogue();
        lastDialogue.SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_last1"));

        // lastDialogue2 is the choice line for states 1 and 2. Bribe progress lines and
        // resumeAfterConfrontDialogue also lead back to it.
        Dialogue lastDialogue2 = new Dialogue();
        lastDialogue2.SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_last2"));

        buyingClient.canClientExposeFeature = ClientCanExposeFunc.TradeBoardExposeCapacity;

        buyingClient.resumeAfterConfrontDialogue = lastDialogue2;

        // Shared leaf dialogues (referenced from state-specific branches below)
        Dialogue buyOption = new Dialogue();
        // The three leaf dialogues are created before the branches because the branch lambdas
        // capture them. Their text is filled in after the branches, which works because the
        // lambdas only run during play.
        Dialogue declineOption = new Dialogue();
        Dialogue leaveOption = new Dialogue();

        // State 0
        if (PlayerStore.Instance.storeClientData.businessPermitOfficialState == 0)
        {
            // State 0 plays seven lines and shows the price in the fourth. Entering the seventh
            // line sets the state to 1, so the next visit runs the state-1 script even if the
            // player leaves now. It also attaches the pay choice to lastDialogue. The Exists check
            // compares each choice target with buyOption, so the choice is not added twice if the
            // start action fires again. Pay is offered only while playerCash is at least
            // GetBusinessPermitPrice(): with a price of 200 and cash of 150, pay is unavailable.
            buyingClient.mainDialogue
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_1"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_2"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_3"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_4", PlayerStore.GetBusinessPermitPrice()))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_5"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_6"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state0_7"))
                .SetStartAction(() =>
                {
                    PlayerStore.Instance.storeClientData.businessPermitOfficialState = 1;
                    if (!lastDialogue.choices.Exists((c) => { return c.Item2 == buyOption; }))
                    {
                        lastDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", buyOption, () => { }, 
                        () => {
                            return PlayerStore.Instance.playerCash >= PlayerStore.GetBusinessPermitPrice();
                        });
                    }
                })
                .nextDialogue = lastDialogue;
            // leaveOption is attached when the client is created, while the pay choice is attached
            // at runtime, so leave comes first in the choice list.
            lastDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", leaveOption, () => {});
        }
        // State 1
        else if (PlayerStore.Instance.storeClientData.businessPermitOfficialState == 1)
        {
            // State 1 names the price, then the bribe amount from businessPermitBribeAmount.
            // Entering the eighth line sets the state to 2 and switches intent to BUY, so items
            // can be handed over. It also adds the pay choice to lastDialogue2, with the same
            // duplicate guard as in state 0.
            buyingClient.mainDialogue
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_1"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_2"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_3", PlayerStore.GetBusinessPermitPrice()))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_4"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_5"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_6"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_7"))
                .SetStartAction(() =>
                {
                })
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state1_8", PlayerStore.Instance.storeClientData.businessPermitBribeAmount))
                .SetStartAction(() =>
                {
                    PlayerStore.Instance.storeClientData.businessPermitOfficialState = 2;
                    buyingClient.clientIntent = StoreClient.ClientIntent.BUY;
                    if (!lastDialogue2.choices.Exists((c) => { return c.Item2 == buyOption; }))
                    {
                        lastDialogue2.AddChoice(DirectoryMaster.Item("$"), "", "", buyOption, () => { }, 
                        () => {
                            return PlayerStore.Instance.playerCash >= PlayerStore.GetBusinessPermitPrice();
                        });
                    }
                })
                .nextDialogue = lastDialogue2;
            // Decline is attached right away and pay only when the last line starts, so decline
            // comes before pay in lastDialogue2.
            lastDialogue2.AddChoice(DirectoryMaster.Item("$"), "", "", declineOption, () => {});
        }
        // State 2
        else if (PlayerStore.Instance.storeClientData.businessPermitOfficialState == 2)
        {
            // State 2 repeats the bribe pitch on later visits without changing the state. Its last
            // line again sets intent to BUY and adds the pay choice if it is missing. The player
            // can then either pay the full price or keep handing over items toward the bribe.
            buyingClient.mainDialogue
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_1"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_2"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_3"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_4"))
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_5"))
                .SetStartAction(() =>
                {
                })
                .NextDialogue()
                .SetText(buyingClient.displayName, LocHelper.GetLocalizedDialogue("dialog_biz_permit_state2_6", PlayerStore.Instance.storeClientData.businessPermitBribeAmount))
                .SetStartAction(() =>
                {
                    buyingClient.clientIntent = StoreClient.ClientIntent.BUY;
                    if (!lastDialogue2.choices.Exists((c) => { return c.Item2 == buyOption; }))
                    {
                        lastDialogue2.AddChoice(DirectoryMaster.Item("$"), "", "", buyOption, () => { }, 
                        () => {
                            return PlayerStore.Instance.playerCash >= PlayerStore.GetBusinessPermitPrice();
                        });
                    }
                })
                .nextDialogue = lastDialogue2;
            lastDialogue2.AddChoice(DirectoryMaster.Item("$"), "", "", declineOption, () => {});
        }

        // Buy option: hand over the money
        buyOption
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt1_player", PlayerStore.GetBusinessPermitPrice()))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt1_1"))
            .SetStartAction(() =>
            {
                // Paying resets intent to DIALOGUE, so no more items are bought, then deducts the
                // price and sets hasBusinessPermit. It also places the permit item on the table
                // and updates stats, analytics and achievements. GetBusinessPermitPrice is called
                // separately for the deduction and for the stats.
                buyingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
                PlayerStore.Instance.ModCash(-PlayerStore.GetBusinessPermitPrice());
                RunStats.OnPermitBought(PlayerStore.GetBusinessPermitPrice());
                PlayerStore.Instance.hasBusinessPermit = true;
                StoreClientData.ScheduleLouFirstVisit();
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("business_permit"));
                EmporiumAnalytics.TrackBusinessPermitBought();
                AchievementTracker.Instance.CheckAuthorized();
            })
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt1_2"))
            .SetEndAction(() =>
            {
                // The client leaves only when the final line ends, after the permit item has been
                // placed during the previous line.
                DialogUIManager.Instance.CurrentClientLeave(1);
            });

        // Decline option: operating without a license is recorded as a crime
        declineOption
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt2_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt2_1"))
            .SetStartAction(() =>
            {
                // Declining also closes trading by resetting intent to DIALOGUE, two lines before
                // the crime is recorded.
                buyingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            })
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt2_2"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt2_3"))
            .SetStartAction(() =>
            {
                var (day, _) = RNG.ModuloWithCount(StoreStation.Instance.dayCounter, 7);
                // The amount passed to CommitCrime grows with the day value: 0 gives 50, and 3
                // gives 3 × 20 + 50 = 110.
                PlayerStore.Instance.secData.CommitCrime("OPERATING_WITHOUT_LICENSE", day * 20 + 50);
            })
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt2_4"))
            .SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave(1);
            });

        // Leave option: no crime, non-committal
        leaveOption
            .SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt4_player"))
            .NextDialogue()
            .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_opt4_1"))
            .SetEndAction(() =>
            {
                // Leaving records nothing and changes no state. It plays two lines and sends the
                // client away.
                DialogUIManager.Instance.CurrentClientLeave(1);
            });

        // Bribe item hookup
        buyingClient.clientItemFeatureBuying.Add("bribeDonation");
        // onItemBought works with the bribeDonation entry added to clientItemFeatureBuying. It
        // strips that feature from the bought item before counting its value toward the bribe.
        buyingClient.onItemBought = (GameItem item, int value) =>
        {
            item.RemoveItemFeatureByID("bribeDonation");
            // The negotiated value is truncated to int, so 30.9 counts as 30. With 55 remaining,
            // that leaves 25 and plays the progress line. A cut of 55 or more brings the remainder
            // to zero or below and completes the bribe, and the remaining amount can go negative.
            int bribeCut = (int)item.GetNegociatedValue();
            PlayerStore.Instance.storeClientData.businessPermitBribeAmount -= bribeCut;
            RunStats.OnPermitBribe(bribeCut);
            UnityEngine.Debug.Log("Bribe amount remaining: " + PlayerStore.Instance.storeClientData.businessPermitBribeAmount);
            if (PlayerStore.Instance.storeClientData.businessPermitBribeAmount <= 0)
            {
                // On completion the choice bubble is hidden and intent is reset, so no further
                // items are bought. The first success line ends by setting dismissable, and the
                // second sends the client away. This dialogue uses priority 7, against 6 for the
                // progress line.
                DialogUIManager.Instance.HideChoiceBubble();
                buyingClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
                Dialogue bribeComplete = new Dialogue();
                bribeComplete.SetPriority(7);
                bribeComplete
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_bribe_success_1"))
                    .SetEndAction(() =>
                    {
                        buyingClient.dismissable = true;
                    })
                    .NextDialogue()
                    .SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_biz_permit_bribe_success_2"))
                    .SetEndAction(() =>
                    {
                        DialogUIManager.Instance.CurrentClientLeave(1);
                    });
                DialogUIManager.Instance.StartDialogue(bribeComplete, false);
            }
            else
            {
                Dialogue bribeStatus = new Dialogue();
                bribeStatus.SetPriority(6);
                bribeStatus.SetText("CLIENT",
                    LocHelper.GetLocalizedDialogue("dialog_biz_permit_bribe_progress", PlayerStore.Instance.storeClientData.businessPermitBribeAmount));
                // Each progress line returns to lastDialogue2, so pay and decline stay available
                // after every partial bribe.
                bribeStatus.SetNextDialogue(lastDialogue2);
                DialogUIManager.Instance.StartDialogue(bribeStatus, false);
            }
        };

        // AddBasicDialog and CompleteClientCreation(true) run last, after every dialogue and
        // callback is wired.
        buyingClient.AddBasicDialog();
        buyingClient.CompleteClientCreation(true);
        return buyingClient;
    }

    /// <summary>
    /// Bribe threshold: grows with the day of the week (day counter modulo 7).
    /// </summary>
    public static int GetBribeAmount()
    {
        // With a first value of 0 this returns 25, with 3 it returns 55, and with 6 it returns 85.
        var (day, _) = RNG.ModuloWithCount(StoreStation.Instance.dayCounter, 7);
        return 25 + day * 10;
    }

    /// <summary>
    /// This pool takes no chance function. Each Add call gives a factory and a number, and some
    /// entries give two more numbers; RandomClientPool interprets them.
    /// </summary>
    public static readonly RandomClientPool generalPool = new RandomClientPool("FACTION_LOWER_LEVEL")
        .Add(CreateMerchant, 100)
        .Add(StoreClientListBarter.CreateAddictGeneral, 75, 30, 1)
        .Add(StoreClientListBarter.CreateNormalFoodBarter, 75, 30, 1)
        .Add(CreateMiner, 100)
        .Add(CreateShadyPharmacist, 50)
        .Add(CreateLowerLevelChemist, 150)
        .Add(CreateSpacerClientFood, 100)
        .Add(CreateSpacerClientFoodVariety, 100)
        .Add(CreateSpacerClientAmenityVariety, 100)
        .Add(CreateJunker, 100, 80, 60)
        .Add(CreateScavGeneral, 200)
        .Add(CreateScavCrate, 150)
        .Add(CreateWaterSeller, 100)
        .Add(CreateScavBlood, 100, 66, 33)
        .Add(CreateStampSeller, 70)
        .Add(CreateMercBuyer, 100)
        .Add(CreateFoodBankBuyer, 50)
        .Add(CreateInsScav, 100)
        ;

     /// <summary>
     /// Unlike generalPool, each faction pool takes a StoreClientManager method as its second
     /// constructor argument.
     /// </summary>
     public static readonly RandomClientPool blackMarketPool = new RandomClientPool("FACTION_BLACK_MARKET", StoreClientManager.GetBlackMarketClientChance)
        .Add(CreateThief, 50)
        .Add(CreateShadyMerchant, 50)
        .Add(CreatePettyThief, 75, 50, 25)
        .Add(CreateFoodThief, 75, 50, 25)
        ;

    public static readonly RandomClientPool upperLevelPool = new RandomClientPool("FACTION_UPPER_LEVEL", StoreClientManager.GetUpperLevelClientChance)
        .Add(CreateUpperLowerVisitor, 100)
        .Add(CreateUpperLowerVisitorLuxury, 50)
        .Add(CreateCluelessTouristBuyer, 50)
        .Add(CreateBrokeUpperLevel, 30)
        ;

    public static readonly RandomClientPool revolutionPool = new RandomClientPool("FACTION_REVOLUTION", StoreClientManager.GetRevolutionClientChance)
        .Add(StoreClientListRev.CreateRevolutionaryBuyer, 50)
        ;

    /// <summary>
    /// factionPools holds the three faction pools; generalPool is not in it.
    /// </summary>
    public static readonly List<RandomClientPool> factionPools = new List<RandomClientPool>
    {
        blackMarketPool,
        upperLevelPool,
        revolutionPool
    };

    /// <summary>
    /// buyClientList and buyClientListProba both start empty, and any entries added must keep the
    /// two lists aligned by index.
    /// </summary>
    public static List<Func<StoreClient>> buyClientList = new List<Func<StoreClient>> {
    };
    public static List<int> buyClientListProba = new List<int>{
    };

    /// <summary>
    /// sellClientList and sellClientListProba are parallel: index i of the number list belongs to
    /// the factory at index i. Each list has four entries, and every number is 100.
    /// </summary>
    public static List<Func<StoreClient>> sellClientList = new List<Func<StoreClient>> {
        CreateMiner,
        CreateShadyPharmacist,
        CreateLowerLevelChemist,
        CreateFarmerClientStandard
    };
    public static List<int> sellClientListProba = new List<int>{
        100,
        100,
        100,
        100
    };

    /// <summary>
    /// lockToCryptoModule and lockToKeycard use the same six lock IDs as keys. This one maps each
    /// ID to a crypto module item ID, the next one to a keycard item ID.
    /// </summary>
    private static readonly Dictionary<string, string> lockToCryptoModule = new Dictionary<string, string>
    {
        { "LOCK_ID_SEC", "crypto_module_sec" },
        { "LOCK_ID_COMMAND", "crypto_module_cmd" },
        { "LOCK_ID_MED", "crypto_module_med" },
        { "LOCK_ID_ENG", "crypto_module_eng" },
        { "LOCK_ID_SUP", "crypto_module_sup" },
        { "LOCK_ID_SER", "crypto_module_ser" }
    };

    private static readonly Dictionary<string, string> lockToKeycard = new Dictionary<string, string>
    {
        { "LOCK_ID_SEC", "sec_keycard" },
        { "LOCK_ID_COMMAND", "cmd_keycard" },
        { "LOCK_ID_MED", "med_keycard" },
        { "LOCK_ID_ENG", "eng_keycard" },
        { "LOCK_ID_SUP", "sup_keycard" },
        { "LOCK_ID_SER", "ser_keycard" }
    };

    // ============================================================
    // Augment clients
    // ------------------------------------------------------------
    // The tier is rolled through AugHelper.RollAugTier unless a
    // forced tier above zero is passed in.
    // ============================================================

    public static StoreClient CreateAugMed(int forcedTier = -1)
    {
        StoreClient augClient = new StoreClient();
        augClient.identifier = "aug_med";
        // A forcedTier of zero or below, including the default -1, falls back to RollAugTier;
        // passing 2 forces tier 2. The same tier is stored, passed to SetRandomAugFaction and
        // passed to the dialogue builder.
        int tier = forcedTier > 0 ? forcedTier : AugHelper.RollAugTier();
        augClient.augTier = tier;
        AugHelper.SetRandomAugFaction(augClient, tier);
        augClient.isAug = true;
        augClient.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget is set before the dialogue is built because the builder receives GetBudget()
        // as its input.
        augClient.SetBudget(RNG.GetRandomInt(150, 250));
        augClient.CanExposeChem = true;

        augClient.mainDialogue = AugHelper.CreateRandomMedAugDialogue(augClient.GetBudget(), tier);
        augClient.clientBuyingTagList.Add("MEDICAL");
        // Aug clients finish with CompleteClientCreation(false) and, unlike the permit official,
        // make no AddBasicDialog call.
        augClient.CompleteClientCreation(false);

        return augClient;
    }

    // ------------------------------------------------------------
    // MATERIAL AUGS (armor) — parallel to CreateAugMed with a
    // material-flavored dialogue pool. Same tier system, same
    // faction selection.
    // ------------------------------------------------------------

    public static StoreClient CreateAugMaterial(int forcedTier = -1)
    {
        StoreClient augClient = new StoreClient();
        augClient.identifier = "aug_material";
        int tier = forcedTier > 0 ? forcedTier : AugHelper.RollAugTier();
        augClient.augTier = tier;
        AugHelper.SetRandomAugFaction(augClient, tier);
        augClient.isAug = true;
        augClient.clientIntent = StoreClient.ClientIntent.BUY;
        augClient.SetBudget(RNG.GetRandomInt(150, 250));
        // Same steps as CreateAugMed, except that CanExposeChem is not set, the material dialogue
        // builder is used, and two buying tags are added instead of one.
        augClient.mainDialogue = AugHelper.CreateRandomMaterialAugDialogue(augClient.GetBudget(), tier);
        augClient.clientBuyingTagList.Add("MATERIAL");
        augClient.clientBuyingTagList.Add("ENERGY_CELL");
        augClient.CompleteClientCreation(false);

        return augClient;
    }
}
