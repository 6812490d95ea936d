/*
 * Builds the scripted visitors for the store's client queue: a water seller, the landlord in rent
 * and vending-offer forms, security inspectors, a blood-selling scavenger and two loan shark
 * visits. Each factory fills a new StoreClient and chains Dialogue lines with NextDialogue or
 * SetNextDialogue. Game effects are hung on start actions, end actions and choices, so stock,
 * rent, mortgage and game-over changes happen only when the player reaches that line or picks that
 * choice. The landlord rent visit and the second loan shark visit attach their choices inside a
 * start action, behind a guard that keeps them from being added twice. State is shared through
 * PlayerStore.Instance, StoreStation's day counter and the unique-client tracker, which lets the
 * second loan shark visit tell a first pitch from a repeat.
 */
using System.Collections.Generic;

public partial class StoreClientList {

    /// <summary>
    /// Creates a wholesale seller whose stock is not set up front. The end action of the second
    /// line pushes the items onto the selling table, and the kind of water depends on whether the
    /// water trader upgrade is unlocked at that moment.
    /// </summary>
    public static StoreClient CreateWaterSeller() {
        StoreClient client = new();
        client.identifier = "waterSeller";
        client.displayName = LocHelper.GetLocalizedClientName("name_water_trader");
        client.spriteName = SpriteDict.GetRandomMerchantSpriteName();
        client.clientIntent = StoreClient.ClientIntent.SELL;
        client.clientFaction = "FACTION_LOWER_LEVEL";

        client.isOfferWholesale = true;
        // The random int is negated, so a roll of 12 stores a wholesaleDiscount of -12.
        client.wholesaleDiscount = -RNG.GetRandomInt(STORAGE_KIT_CHANCE_BASE, 20);

        // The stock lambda runs when the second line ends, not at creation, so the unlock flag and
        // the day counter are read at that time.
        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_seller_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_water_seller_2"))
            .SetEndAction(
            () => {
                // In the unlocked branch there is always one large bottle, plus one more from day
                // 20 and another from day 50. Then three separate RNG.Roll(33) checks may each add
                // a bottle, and one more may add a jug. On day 30 that gives 2 guaranteed bottles
                // plus 0 to 4 rolled items.
                if (NetworkUpgrade.IsWaterTraderUnlocked()) {
                    PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    if (StoreStation.GetDayCounter() >= 20) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    }
                    if (StoreStation.GetDayCounter() >= 50) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    }

                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("large_bottled_water"));
                    }

                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(WaterPremadeHelper.GetRandomWater("water_jug"));
                    }
                } else {
                    // The locked branch spawns rations instead: one water_ration, plus one each
                    // from day 20 and day 50. Then five separate rolls may each add a
                    // water_ration_small, so day 55 gives 3 rations and 0 to 5 small ones.
                    PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration"));
                    if (StoreStation.GetDayCounter() >= 20) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration"));
                    }
                    if (StoreStation.GetDayCounter() >= 50) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration"));
                    }

                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration_small"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration_small"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration_small"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration_small"));
                    }
                    if (RNG.Roll(33)) {
                        PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("water_ration_small"));
                    }
                }
            }
            );

        // Both calls come after the dialogue chain and the wholesale fields are set.
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the rent visit, which cannot be dismissed. The pay, refuse and buyout choices are
    /// attached only when the first line starts, and each choice builds its own follow-up lines
    /// when it is picked.
    /// </summary>
    public static StoreClient CreateLandlordClient() {

        StoreClient client = new StoreClient();
        client.identifier = "landlord";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_landlord");
        client.spriteName = "landlord";
        client.clientIntent = StoreClient.ClientIntent.RENT;
        client.dismissable = false;

        Dialogue onRentPaidDialogue = new Dialogue();
        Dialogue onRentNoPaidDialogue = new Dialogue();

        // The rent figure in the player's reply is formatted now, at creation, from GetRentValue.
        onRentPaidDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_landlord_player_pay", PlayerStore.Instance.GetRentValue()));
        onRentNoPaidDialogue.SetText("PLAYER",  LocHelper.GetLocalizedDialogue("dialog_landlord_player_nopay"));

        Dialogue buyoutDialogue = new Dialogue();
        buyoutDialogue.SetText("PLAYER",  LocHelper.GetLocalizedDialogue("dialog_landlord_player_buyout", PlayerStore.Instance.GetStoreBuyPrice()));

        // The grace upgrade picks the opening line at creation; the refuse choice checks the same
        // flag again at pick time.
        string firstLine = NetworkUpgrade.IsLandlordGraceUnlocked() ? LocHelper.GetLocalizedDialogue("dialog_landlord_first_line_grace") : LocHelper.GetLocalizedDialogue("dialog_landlord_first_line_normal");

        // The start action below captures this flag, so the choices are attached once even if the
        // first line starts again.
        bool areChoicesAdded = false;

        client.mainDialogue.SetText(client.displayName, firstLine)
            .SetStartAction(
            () => {
                if (areChoicesAdded) {
                    return;
                }
                areChoicesAdded = true;
                // The pay choice's trailing bool lambda wraps CanPayRent. Its action calls
                // OnRentPaid before it builds the landlord's reply, so the amount shown in
                // rent_paid_1 is read after that call.
                client.mainDialogue.AddChoice(DirectoryMaster.Item("$"), "pay rent choice", "", onRentPaidDialogue,
                    () => {
                        PlayerStore.Instance.OnRentPaid();

                        onRentPaidDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_rent_paid_1", PlayerStore.Instance.GetRentValue()))
                            .SetStartAction(() => { })
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_rent_paid_2"))
                            .SetEndAction(
                            () => {
                                // After payment the visit just ends; OnRentPaid above is the only
                                // state change.
                                DialogUIManager.Instance.CurrentClientLeave(1f);
                            }
                            );
                    },
                    () => PlayerStore.Instance.CanPayRent()
                    );

                // Unlike the pay choice, the refuse choice is added without a predicate.
                client.mainDialogue.AddChoice(DirectoryMaster.Item("$"), "Don't pay the rent", "", onRentNoPaidDialogue,
                    () => {

                        // Without the grace upgrade, the two-line reply ends in
                        // ExecuteGameOver("rent"). With it, five lines play and the landlord
                        // leaves instead.
                        if (!NetworkUpgrade.IsLandlordGraceUnlocked()) {
                            onRentNoPaidDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_no_grace_1"))
                                .SetStartAction(() => { })
                                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_no_grace_2"))
                                .SetEndAction(
                                () => {

                                    PlayerStore.Instance.ExecuteGameOver("rent");
                                }
                                );
                        } else {
                            onRentNoPaidDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_grace_1"))
                                .SetStartAction(() => { })
                                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_grace_2"))
                                .SetStartAction(() => { })
                                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_grace_3"))
                                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_grace_4"))
                                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_grace_5"))
                                .SetEndAction(
                                () => {
                                    DialogUIManager.Instance.CurrentClientLeave(1f);
                                }
                                );
                        }

                        // OnRentNotPaid runs in both branches, right after the follow-up chain is
                        // built.
                        PlayerStore.Instance.OnRentNotPaid();
                    });

                // Buyout is offered only if CanBuyOutStore is true when the first line first
                // starts; because of the guard it is not checked again on later starts.
                if (PlayerStore.Instance.CanBuyOutStore()) {
                    client.mainDialogue.AddChoice(DirectoryMaster.Item("$"), "buyout choice", "", buyoutDialogue,
                    () => {
                        // The purchase happens when the choice is picked. The deed is placed in
                        // the middle of the table when buyout_3 starts, and the closing end action
                        // sends the landlord off and ends the run.
                        PlayerStore.Instance.BuyOutStore();

                        buyoutDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_buyout_1"))
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_buyout_2"))
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_buyout_3"))
                            .SetStartAction(
                            () => {
                                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("deed"), true);
                            }
                            )
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_buyout_4"))
                            .SetEndAction(
                            () => {
                                DialogUIManager.Instance.CurrentClientLeave(1f);
                                // The leave is requested first, then the game ends with the buyout
                                // outcome.
                                PlayerStore.Instance.ExecuteGameOver("buyout");
                            }
                            );
                    }
                    );
                }
            }
            );

        return client;
    }

    /// <summary>
    /// Builds a landlord visit offering the vending fountain and the vending machine. Taking either
    /// one unlocks it and adds 150 to rentValue, and a decline choice is always offered.
    /// </summary>
    public static StoreClient CreateLandlordVendingMachineClient() {

        StoreClient client = new StoreClient();
        client.identifier = "landlordVending";
        client.displayName = LocHelper.GetLocalizedClientName("name_the_landlord");
        client.spriteName = "landlord";
        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        client.dismissable = false;

        Dialogue vendingFountainDialogue = new Dialogue();
        Dialogue vendingMachineDialogue = new Dialogue();
        Dialogue noDialogue = new Dialogue();

        vendingFountainDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_landlord_vending_player_water"));
        vendingMachineDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_landlord_vending_player_machine"));
        noDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_landlord_vending_player_decline"));

        // Declared on its own so that its start action can refer to it and hang choices on it;
        // SetNextDialogue links it after the third line.
        Dialogue lastLineDialogue = new Dialogue();

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_3"))
            .SetNextDialogue(lastLineDialogue);

        lastLineDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_last"))
            .SetStartAction(
            () => {

                // Each offer appears only while its feature is still locked, so once both are
                // bought only the x choice remains.
                if (!PlayerStore.Instance.isVendingFountainUnlocked) {

                    lastLineDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", vendingFountainDialogue,
                    () => {

                        vendingFountainDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_yes_1"))
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_yes_2"))
                            .SetEndAction(
                            () => {
                                VendingFountainHelper.UnlockVendingFountain();
                                // The rent rises with the unlock: a rentValue of 300 becomes 450,
                                // and 600 if the machine is also taken on a later visit.
                                PlayerStore.Instance.rentValue += 150;

                                DialogUIManager.Instance.CurrentClientLeave(1f);
                            }
                            );
                    });
                }

                if (!PlayerStore.Instance.isVendingMachineUnlocked) {

                    lastLineDialogue.AddChoice(DirectoryMaster.Item("$"), "", "", vendingMachineDialogue,
                    () => {

                        vendingMachineDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_yes_1"))
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_yes_2"))
                            .SetEndAction(
                            () => {
                                // This has the same effect as the fountain choice: unlock, raise
                                // rentValue by 150, then leave.
                                VendingMachineHelper.UnlockVendingMachine();
                                PlayerStore.Instance.rentValue += 150;

                                DialogUIManager.Instance.CurrentClientLeave(1f);
                            }
                            );
                    });
                }

                // The decline choice only plays two lines and leaves; nothing is unlocked and rent
                // is unchanged.
                lastLineDialogue.AddChoice(DirectoryMaster.Item("x"), "", "", noDialogue,
                    () => {

                        noDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_no_1"))
                            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_landlord_vending_no_2"))
                            .SetEndAction(
                            () => {

                                DialogUIManager.Instance.CurrentClientLeave(1f);
                            }
                            );
                    });
            }
            );

        return client;
    }

    /// <summary>
    /// Personality 1 and 2 only rename the inspector, and 2 also sets isLazyInspector; any other
    /// value keeps the default name. The personality and fromShowcase arguments are also passed on
    /// to choose the shared closing line.
    /// </summary>
    public static StoreClient CreateInspectionClient(int personality = 0, bool fromShowcase = false) {
        StoreClient client = new StoreClient();
        client.identifier = "securityInspector";
        client.displayName = LocHelper.GetLocalizedClientName("name_security_inspector");
        client.spriteName = SpriteDict.GetRandomSecSpriteName();

        client.dismissable = false;

        if (personality == 1) {
            client.displayName = LocHelper.GetLocalizedClientName("name_shady_security_inspector");
        }

        if (personality == 2) {
            client.displayName = LocHelper.GetLocalizedClientName("name_lazy_security_inspector");
            client.isLazyInspector = true;
        }

        client.clientIntent = StoreClient.ClientIntent.INSPECTION;

        client.dismissable = false;
        client.arrestable = false;

        // The closing line is built by StoreClientDialogList from the same two arguments, and both
        // intro branches link to it.
        Dialogue lastLine = StoreClientDialogList.SecurityDialogInspectionLastLine(personality, fromShowcase);

        // Showcase and routine visits differ only in their two opening lines.
        if (fromShowcase) {
            client.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_showcase_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_showcase_2"))
            .SetNextDialogue(lastLine);

        } else {
            client.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_routine_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_routine_2"))
            .SetNextDialogue(lastLine);

        }

        // Security clients finish with CompleteSecClient rather than AddBasicDialog and
        // CompleteClientCreation.
        client.CompleteSecClient();
        return client;
    }

    /// <summary>
    /// Creates a routine inspection with the default personality 0 and no showcase, then replaces
    /// the sprite with a fixed one after creation.
    /// </summary>
    public static StoreClient CreateTrailerInspectionClient() {
        StoreClient client = CreateInspectionClient();
        client.spriteName = "officer_lun";
        return client;
    }

    /// <summary>
    /// Builds a scavenger who hands over blood bags and accepts food or water on the weighted
    /// table.
    /// </summary>
    public static StoreClient CreateScavBlood() {
        StoreClient client = new StoreClient();
        client.identifier = "scavBlood";
        client.displayName = LocHelper.GetLocalizedClientName("name_pale_scav");
        client.spriteName = SpriteDict.GetRandomScavSpriteName();
        StoreClientFactionSetup.InitScav(client);
        client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        client.clientFaction = "FACTION_LOWER_LEVEL";

        // The budget starts at 0, with budgetConversionRate set to 100.
        client.SetBudget(0);
        client.budgetConversionRate = 100;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_blood_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_blood_2"))
            .SetEndAction(
            () => {
                // Two bags are always placed. One more is added each from day 25, day 50 and day
                // STORAGE_KIT_CHANCE_JACKSON2, counted on the day the second line ends, so day 50
                // gives at least 4.
                PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                if (StoreStation.GetDayCounter() >= 25) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                }
                if (StoreStation.GetDayCounter() >= 50) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                }
                if (StoreStation.GetDayCounter() >= STORAGE_KIT_CHANCE_JACKSON2) {
                    PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag");
                }
            }
            )
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_blood_3"));

        // Accepts anything tagged FOOD and any WATER_RATION item. Anything else is left to
        // WaterHelper.WillAcceptWater with the pure, high-quality and base water features.
        client.willAcceptItem = (GameItem targetItem) => {
            if (targetItem.IsTag("FOOD")) {
                return true;
            }
            if (targetItem.IsGameItemType("WATER_RATION")) {
                return true;
            }
            return WaterHelper.WillAcceptWater(targetItem, new List<string>() {
                WaterFeatureHelper.PURE_WATER_DISPLAY, WaterFeatureHelper.HIGH_QUALITY_WATER_DISPLAY, WaterFeatureHelper.BASE_WATER_DISPLAY
            });
        };

        // This reuses willAcceptItem, so the reaction to a placed item follows the same rule as
        // acceptance. Wrong items go to the shared water-client handler.
        client.onItemAddedToWeighted = (GameItem targetItem) => {

            if (!client.willAcceptItem(targetItem)) {
                WaterFeatureHelper.OnWrongItemPlaceWaterClient(client, targetItem);
            } else {
                // A fresh one-line dialogue is built for each accepted placement, given priority 1
                // and started directly.
                Dialogue afterFoodPlaced = new Dialogue();
                afterFoodPlaced.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_scav_blood_looks_good"));
                afterFoodPlaced.priority = 1;
                DialogUIManager.Instance.StartDialogue(afterFoodPlaced);
            }
        };

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds a ten-line introduction by the loan shark. Its end action records the visit and
    /// dismisses the client.
    /// </summary>
    public static StoreClient CreateLoanSharkIntro() {

        StoreClient client = new StoreClient();
        client.identifier = "loan_shark";
        client.displayName = LocHelper.GetLocalizedClientName("name_loan_shark");
        client.spriteName = SpriteDict.GetLoanSharkSpriteName();
        StoreClientFactionSetup.InitBlackMarket(client);

        client.dismissable = false;

        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_3"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_4"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_5"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_6"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_7"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_8"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_9"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_intro_10"))
            .SetEndAction(
            () => {

                // The visit day is stored in uniqueClientTracker under this client's identifier,
                // "loan_shark", with the current dayCounter.
                PlayerStore.Instance.storeClientManager.uniqueClientTracker.Add(client.identifier, StoreStation.Instance.dayCounter);
                PlayerStore.Instance.DismissCurrentClient(false, true, true);

            }
            );

        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Builds the mortgage offer visit, with one of three openings chosen at creation. A paid
    /// property gets a short closing exchange. A tracker that already holds "loan_shark2" gets a
    /// two-line reminder. Otherwise the full pitch covers price, down payment, interest rate,
    /// weekly payment and weeks.
    /// </summary>
    public static StoreClient CreateLoanShark2() {

        StoreClient client = new StoreClient();
        client.identifier = "loan_shark2";
        client.displayName = LocHelper.GetLocalizedClientName("name_loan_shark");
        client.spriteName = SpriteDict.GetLoanSharkSpriteName();
        StoreClientFactionSetup.InitBlackMarket(client);

        client.dismissable = false;

        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        Dialogue yesDialogue = new Dialogue();
        Dialogue noDialogue = new Dialogue();
        Dialogue soonDialogue = new Dialogue();

        // The down payment in the player's agree line is formatted at creation; the yes choice's
        // predicate reads it again when evaluated.
        yesDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark2_player_agree", PlayerStore.Instance.GetMortgageDownPayment()));
        noDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark2_player_decline"));
        soonDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark2_player_soon"));

        // This closing line is shared by both unpaid openings. The paid branch never reaches it,
        // so that visit is never recorded and gets no choices.
        Dialogue lastLine = new Dialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_loan_shark2_last_line"));

        // With the property paid, the visit ends after four lines and no offer is made.
        if (PlayerStore.Instance.IsPropertyPaid) {
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_paid_1"))
                 .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_paid_2"))
                 .NextDialogue().SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark2_paid_player"))
                 .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_paid_4"))
                 .SetEndAction(
                    () => {
                        DialogUIManager.Instance.CurrentClientLeave(1f);
                    }
                 );
        } else if (PlayerStore.Instance.storeClientManager.uniqueClientTracker.ContainsKey(client.identifier)) {
            // On a repeat visit the tracker already has this identifier, so the pitch is skipped
            // and the choices follow two lines.
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_2"))
                .SetNextDialogue(lastLine);
        } else {
            // On a first visit the full pitch plays, using figures read now from PlayerStore,
            // Difficulty.Rules and GetMortgageWeeks.
            client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_2"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_3"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_4", PlayerStore.Instance.GetStoreBuyPrice()))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_5"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_6", PlayerStore.Instance.GetMortgageDownPayment()))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_7_rate", Difficulty.Rules.mortgageInterestRate))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_intro_8_weeks", PlayerStore.Instance.GetMortgageWeeklyPaymentPreview(), PlayerStore.GetMortgageWeeks()))
                .SetNextDialogue(lastLine);
        }

        lastLine.SetStartAction(
            () => {

                // Recording the day here, when the closing line starts, makes the next loan_shark2
                // client take the short repeat opening.
                PlayerStore.Instance.storeClientManager.uniqueClientTracker.TryAdd(client.identifier, StoreStation.Instance.dayCounter);
                // Choices are attached only on the first start; a non-empty list means they are
                // already there.
                if (lastLine.choices.Count > 0) {
                    return;
                }

                // The yes choice's predicate compares playerCash with the down payment. Cash of
                // 500 against a 600 down payment fails; 600 passes.
                lastLine.AddChoice(DirectoryMaster.Item("$"), "yes choice", "", yesDialogue,
                () => {

                    yesDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_yes_1"))
                        .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_yes_2"))
                        .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_yes_3"))
                        .SetStartAction(
                        () => {
                            // The mortgage is taken and ownership of the front and back
                            // inventories is transferred when yes_3 starts, before the final line.
                            PlayerStore.Instance.TakeMortgage();
                            EmporiumEntry.Instance.TransferOwnershipFrontInv();
                            EmporiumEntry.Instance.TransferOwnershipBackInv();
                        })
                        .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_yes_4"))
                        .SetEndAction(
                        () => {
                            DialogUIManager.Instance.CurrentClientLeave(1f);
                        }
                        );

                },
                () => PlayerStore.Instance.playerCash >= PlayerStore.Instance.GetMortgageDownPayment());

                lastLine.AddChoice(DirectoryMaster.Item("$"), "no choice", "", noDialogue,
                () => {

                    noDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_no_1"))
                        .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_no_2"))
                        .SetEndAction(() => {
                            // Declining sets IsMortgageOfferDeclined before the client leaves.
                            PlayerStore.Instance.IsMortgageOfferDeclined = true;
                            DialogUIManager.Instance.CurrentClientLeave(1f);
                        });

                });

                // The soon choice leaves without setting IsMortgageOfferDeclined, unlike the
                // decline choice.
                lastLine.AddChoice(DirectoryMaster.Item("$"), "soon choice", "", soonDialogue,
                () => {

                    soonDialogue.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark2_soon_1"))

                        .SetEndAction(
                        () => {
                            DialogUIManager.Instance.CurrentClientLeave(1f);
                        }
                        );

                });
            }
            );

        // As in the other factories here, basic dialog and completion come after all dialogue
        // wiring.
        client.AddBasicDialog();
        client.CompleteClientCreation();
        return client;
    }
}
