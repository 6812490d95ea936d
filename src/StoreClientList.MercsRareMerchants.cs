/*
 * Builds a set of special store clients: a loan shark who collects mortgage payments, buyers,
 * sellers, and a chemist who both sells and buys. Each one is returned as a configured
 * StoreClient. Every factory creates the client, sets its identity, sprite, faction and intent,
 * chains its main dialogue with SetText and NextDialogue, and attaches start or end actions. It
 * then calls CompleteClientCreation, and the two security clients follow that with
 * CompleteSecClient. Seller stock is not made at creation: it is put on the table through
 * PlayerStore.Instance when the end action of the last main line runs, so every random roll
 * happens then. The loan shark's choices are also built late, when its second line starts, and
 * they read PlayerStore state at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class StoreClientList
{
    /// <summary>
    /// Creates the loan shark visit: two lines of speech, then a pay-or-refuse choice. The outcomes
    /// are a weekly payment, a final payment that ends the game with the buyout result, a
    /// repossession, or a game over through repo.
    /// </summary>
    public static StoreClient CreateLoanSharkCollect()
    {
        StoreClient loanSharkCollect = new StoreClient();

        loanSharkCollect.identifier = "loan_shark_collect";
        loanSharkCollect.displayName = LocHelper.GetLocalizedClientName("name_loan_shark");
        loanSharkCollect.spriteName = SpriteDict.GetLoanSharkSpriteName();
        // Faction fields come from the black market setup call, not from a clientFaction string as
        // in the other factories here.
        StoreClientFactionSetup.InitBlackMarket(loanSharkCollect);
        // This is the only client in this file that is marked not dismissable.
        loanSharkCollect.dismissable = false;
        loanSharkCollect.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        // Both player replies start out holding only the player's line, so the choice actions
        // below can append the loan shark's follow-up lines to them with NextDialogue.
        var yesDialogue = new Dialogue();

        var noDialogue = new Dialogue();

        // The payment amount is formatted into this text once, at creation. The cash check on the
        // yes choice reads mortgageWeeklyPayment again each time it is evaluated.
        yesDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_player_pay", PlayerStore.Instance.mortgageWeeklyPayment));
        noDialogue.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_player_no"));

        //mainDialogue
        Dialogue lastDialogue = new Dialogue()
            .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_2"));

        // The first line leads straight into lastDialogue, which is the line that carries the
        // choices.
        loanSharkCollect.mainDialogue.SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_1"))
            .SetNextDialogue(lastDialogue);

        // Choices are added when lastDialogue starts, not at creation, so IsEnoughForRepo below is
        // judged against the store's state at that moment.
        lastDialogue.SetStartAction(() =>
            {
                // If the line starts a second time, the choices already exist. Returning here
                // stops a second yes and no pair from being added.
                if (lastDialogue.choices.Count > 0)
                {
                    return;
                }

                // The yes action runs when the choice is picked and appends the reply chain to
                // yesDialogue, so mortgageWeekLeft is read at that point. The final argument
                // compares playerCash with mortgageWeeklyPayment. For example, cash 450 against a
                // payment of 500 gives false, and 500 against 500 gives true.
                lastDialogue.AddChoice(
                    DirectoryMaster.Item("$"),
                    "yes choice", "",
                    yesDialogue,
                    () =>
                    {
                        // With exactly one week left, this is the final payment: the chain pays,
                        // marks the mortgage paid off, puts the deed on the table and ends the
                        // game. Any other count, for example 3, takes the regular branch.
                        if (PlayerStore.Instance.mortgageWeekLeft == 1)
                        {
                            yesDialogue
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_last_1"))
                                .SetStartAction(() =>
                                {
                                    // Both calls run as soon as the first reply line starts, with
                                    // the payment first, so the mortgage is paid off before the
                                    // remaining four lines are shown.
                                    PlayerStore.Instance.PayWeeklyMortgage();
                                    PlayerStore.Instance.OnMortgagePaidOff();
                                })
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_last_2"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_last_3"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_last_4"))
                                .SetStartAction(() =>
                                {
                                    // The deed is placed in the middle of the table when the
                                    // fourth reply line starts, one line before the game ends.
                                    PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("deed"), true);
                                })
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_last_5"))
                                .SetEndAction(() =>
                                {
                                    // The game over is triggered first and the client leaves
                                    // second, both once the fifth line ends.
                                    PlayerStore.Instance.ExecuteGameOver("buyout_mortgage");
                                    DialogUIManager.Instance.CurrentClientLeave(1);
                                });
                        }
                        else
                        {
                            // Any weeks-left value other than 1 gives a plain payment with three
                            // reply lines, after which the client leaves.
                            yesDialogue
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_reg_1"))
                                .SetStartAction(() =>
                                    {
                                        // The payment is taken when the first reply line starts,
                                        // not at the moment the choice is picked.
                                        PlayerStore.Instance.PayWeeklyMortgage();
                                    })
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_reg_2"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_reg_3"))
                                .SetEndAction(() =>
                                {
                                    DialogUIManager.Instance.CurrentClientLeave(1);
                                });
                        }
                    },
                    () => PlayerStore.Instance.playerCash >= PlayerStore.Instance.mortgageWeeklyPayment);

                // IsEnoughForRepo decides which refusal is offered: repossession when it returns
                // true, a game over otherwise. Only one no choice is ever added.
                if (PlayerStore.Instance.IsEnoughForRepo())
                {
                    lastDialogue.AddChoice(
                        DirectoryMaster.Item("$"),
                        "no choice", "",
                        noDialogue,
                        () =>
                        {
                            // Repo runs at the end of the second reply line, before lines three
                            // and four are shown. The client leaves at the end of the fourth line.
                            noDialogue
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_repo_1"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_repo_2"))
                                .SetEndAction(() =>
                                {
                                    PlayerStore.Instance.Repo();
                                })
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_repo_3"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_repo_4"))
                                .SetEndAction(() =>
                                {
                                    DialogUIManager.Instance.CurrentClientLeave(1);
                                });
                        });
                }
                else
                {
                    lastDialogue.AddChoice(
                        DirectoryMaster.Item("$"),
                        "no choice", "",
                        noDialogue,
                        () =>
                        {
                            // A refusal without enough for repossession plays five lines and then
                            // calls ExecuteGameOver with the repo result. No CurrentClientLeave
                            // call follows in this branch.
                            noDialogue
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_gameover_1"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_gameover_2"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_gameover_3"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_gameover_4"))
                                .NextDialogue()
                                .SetText(loanSharkCollect.displayName, LocHelper.GetLocalizedDialogue("dialog_loan_shark_collect_gameover_5"))
                                .SetEndAction(() =>
                                {
                                    PlayerStore.Instance.ExecuteGameOver("repo");
                                });
                        });
                }
            });

        // The finishing calls come last, after every field and the whole dialogue tree are set.
        loanSharkCollect.AddBasicDialog();

        loanSharkCollect.CompleteClientCreation(false);

        return loanSharkCollect;
    }

    /// <summary>
    /// Builds a lower-level mercenary buyer whose budget grows with the store's day counter.
    /// </summary>
    public static StoreClient CreateMercBuyer()
    {
        StoreClient mercBuyer = new StoreClient();

        mercBuyer.identifier = "mercenaryBuyer";
        mercBuyer.displayName = LocHelper.GetLocalizedClientName("name_mercenary");
        mercBuyer.clientFaction = "FACTION_LOWER_LEVEL";
        mercBuyer.spriteName = SpriteDict.GetRandomMercSpriteName();
        mercBuyer.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget is 300 plus two per counted day. For example, day 0 gives 300 and day 45
        // gives 390.
        mercBuyer.SetBudget(300 + StoreStation.Instance.dayCounter * 2);

        mercBuyer.mainDialogue
            .SetText(mercBuyer.displayName, LocHelper.GetLocalizedDialogue("dialog_merc_buyer_1"))
            .NextDialogue()
            .SetText(mercBuyer.displayName, LocHelper.GetLocalizedDialogue("dialog_merc_buyer_2"))
            .NextDialogue()
            .SetText(mercBuyer.displayName, LocHelper.GetLocalizedDialogue("dialog_merc_buyer_3"))
            .SetEndAction(() =>
            {
                //empty
            });

        // WEAPON, ARMOR and AMMUNITION go on the buying list, and LUXURY_ITEM goes on the black
        // tag list.
        mercBuyer.clientBuyingTagList.Add("WEAPON");
        mercBuyer.clientBuyingTagList.Add("ARMOR");
        mercBuyer.clientBuyingTagList.Add("AMMUNITION");
        mercBuyer.clientBlackTagList.Add("LUXURY_ITEM");

        mercBuyer.AddBasicDialog();

        mercBuyer.CompleteClientCreation(false);

        return mercBuyer;
    }

    /// <summary>
    /// Builds a lower-level gunsmith who sells handmade guns, a revolver and pistol ammo, all
    /// placed on the table when the second line ends.
    /// </summary>
    public static StoreClient CreateGunsmith()
    {
        StoreClient gunsmith = new StoreClient();

        gunsmith.identifier = "lower_level_gunsmith";
        gunsmith.displayName = LocHelper.GetLocalizedClientName("name_lower_level_gunsmith");
        gunsmith.clientFaction = "FACTION_LOWER_LEVEL";
        gunsmith.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        gunsmith.clientIntent = StoreClient.ClientIntent.SELL;
        // Wholesale is set to -20 here. The chemist uses -25 and the surplus officer uses -15.
        gunsmith.SetWholesale(-20);

        gunsmith.mainDialogue
            .SetText(gunsmith.displayName, LocHelper.GetLocalizedDialogue("dialog_gunsmith_1"))
            .NextDialogue()
            .SetText(gunsmith.displayName, LocHelper.GetLocalizedDialogue("dialog_gunsmith_2"))
            .SetEndAction(() =>
            {
                // One Good handmade gun is always added. Every other item depends on its own roll.
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Good), false);

                // Each of these four checks is a separate RNG.Roll call, so any mix of the extra
                // guns can appear, from none to all four.
                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition.Good), false);
                }

                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHeavyHandmadeGun(ItemFeatureList.EquipmentCondition.Poor), false);
                }

                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Good), false);
                }

                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateHandmadeGun(ItemFeatureList.EquipmentCondition.Poor), false);
                }

                // The revolver uses the shared STORAGE_KIT_CHANCE_BASE constant, not a literal.
                // Changing that constant also changes the surplus officer's stun gun, tazer and
                // magazine box rolls.
                if (RNG.Roll(STORAGE_KIT_CHANCE_BASE))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRevolver(ItemFeatureList.EquipmentCondition.Good), false);
                }

                // These are eight separate rolls at 50. The first four can each add one
                // small_pistol_ammo and the last four one heavy_pistol_ammo, so each kind ends up
                // with zero to four. In total the table gets between 1 and 14 items.
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("small_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                }
                if (RNG.Roll(50))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                }
            });

        gunsmith.AddBasicDialog();

        gunsmith.CompleteClientCreation(false);

        return gunsmith;
    }

    /// <summary>
    /// Builds a lower-level merchant whose table always gets seven items, with up to four more
    /// added by roll.
    /// </summary>
    public static StoreClient CreateLowerLevelRareMerchant()
    {
        StoreClient rareMerchant = new StoreClient();

        rareMerchant.identifier = "lower_level_rare_merchant";
        rareMerchant.displayName = LocHelper.GetLocalizedClientName("name_rare_merchant");
        rareMerchant.clientFaction = "FACTION_LOWER_LEVEL";
        rareMerchant.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        rareMerchant.clientIntent = StoreClient.ClientIntent.SELL;

        rareMerchant.mainDialogue
            .SetText(rareMerchant.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_merchant_1"))
            .NextDialogue()
            .SetText(rareMerchant.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_merchant_2"))
            .NextDialogue()
            .SetText(rareMerchant.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_merchant_3"))
            .SetEndAction(() =>
            {
                // The breeder is added by id. The six modules are first made through
                // ItemSpawner.Spawn and the resulting items are passed in. None of these calls
                // passes the bool argument used elsewhere in the file.
                PlayerStore.Instance.AddDirectSellingItemToTable("energy_credit_breeder");
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_performance_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_efficiency_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_quality_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_overclock_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_eco_module"));
                PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.Spawn("random_fineness_module"));

                // Four separate rolls at 33 add the extra goods, so the table ends with 7 to 11
                // items.
                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("advanced_flux_agent");
                }
                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("neuroactive_perfume");
                }
                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("module_extractor_advanced");
                }
                if (RNG.Roll(33))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("turbo_booster_adv");
                }
            });


        rareMerchant.AddBasicDialog();

        rareMerchant.CompleteClientCreation(false);

        return rareMerchant;
    }

    /// <summary>
    /// Builds a lower-level pharmacist who both sells and buys. One product line is stocked when
    /// the third line ends, and the client buys CHEMICAL_SUPPLIES.
    /// </summary>
    public static StoreClient CreateRareLowerLevelChemist()
    {
        StoreClient chemist = new StoreClient();

        chemist.identifier = "rareLowerLevelChemist";
        chemist.displayName = LocHelper.GetLocalizedClientName("name_pharmacist");
        chemist.spriteName = SpriteDict.GetRandomScientistSpriteName();
        chemist.clientFaction = "FACTION_LOWER_LEVEL";
        chemist.clientIntent = StoreClient.ClientIntent.SELLNBUY;
        // The budget here takes two arguments, STORAGE_KIT_CHANCE_JACKSON2 and 125, unlike the
        // single value the buyer factories pass.
        chemist.SetBudget(STORAGE_KIT_CHANCE_JACKSON2, 125);
        chemist.SetWholesale(-25);

        chemist.mainDialogue
            .SetText(chemist.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_chemist_1"))
            .NextDialogue()
            .SetText(chemist.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_chemist_2"))
            .NextDialogue()
            .SetText(chemist.displayName, LocHelper.GetLocalizedDialogue("dialog_rare_chemist_3"))
            .SetEndAction(() =>
            {
                // The same storageChance feeds all three steps of the cascade below. Changing it
                // changes both how often each of the first three lines is chosen and how often the
                // fanta pill fallback is reached.
                int storageChance = 25;

                // Exactly one product line is stocked. Dream dust is chosen on the first roll,
                // otherwise pink injector on a second roll, otherwise black injector on a third,
                // otherwise fanta pill. A later branch is tried only when every earlier roll has
                // failed.
                if (RNG.Roll(storageChance))
                {
                    // Dream dust gets four guaranteed units, plus one on a
                    // STORAGE_KIT_CHANCE_JACKSON2 roll and one on a roll at 50, for 4 to 6 in
                    // total.
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);

                    if (RNG.Roll(STORAGE_KIT_CHANCE_JACKSON2))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", false);
                    }
                }
                else if (RNG.Roll(storageChance))
                {
                    // Pink injector gets two guaranteed units plus up to two by the same pair of
                    // rolls, for 2 to 4.
                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);

                    if (RNG.Roll(STORAGE_KIT_CHANCE_JACKSON2))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                    }
                }
                else if (RNG.Roll(storageChance))
                {
                    // Black injector gets one guaranteed unit plus one on a roll at 50, for 1 to
                    // 2.
                    PlayerStore.Instance.AddDirectSellingItemToTable("black_injector", false);

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("black_injector", false);
                    }
                }
                else
                {
                    // The fallback fanta pill follows the dream dust pattern: four guaranteed and
                    // up to two more, for 4 to 6.
                    PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);

                    if (RNG.Roll(STORAGE_KIT_CHANCE_JACKSON2))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("fanta_pill", false);
                    }
                }
            });

        chemist.AddBasicDialog();

        // The buying tag is in place before CompleteClientCreation runs.
        chemist.clientBuyingTagList.Add("CHEMICAL_SUPPLIES");

        chemist.CompleteClientCreation(false);

        return chemist;
    }

    /// <summary>
    /// Builds a security officer who sells police gear and ammo. The stock depends on which gun
    /// permit checks return true and on the SEC_RELIABLE_VENDOR perk.
    /// </summary>
    public static StoreClient CreateSecSurplusMerchant()
    {
        StoreClient surplus = new StoreClient();

        surplus.identifier = "secSurplusMerchant";
        surplus.displayName = LocHelper.GetLocalizedClientName("name_security_requisition_officer");
        surplus.spriteName = SpriteDict.GetRandomSecSpriteName();
        // Faction setup comes from InitSecurity. The 2.0 trade reputation multiplier is the same
        // value the requisition officer below uses.
        StoreClientFactionSetup.InitSecurity(surplus);
        surplus.tradeReputationMultiplier = 2.0;
        surplus.clientIntent = StoreClient.ClientIntent.SELL;
        surplus.SetWholesale(-15);

        surplus.mainDialogue
            .SetText(surplus.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_surplus_1"))
            .NextDialogue()
            .SetText(surplus.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_surplus_2"))
            .NextDialogue()
            .SetText(surplus.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_surplus_3"))
            .SetEndAction(() =>
            {
                // The permit blocks are separate if statements, not an else chain, so every permit
                // check that returns true adds its own stock on top of the others.
                if (PermitHelper.IsGunPermitIII())
                {
                    // Tier III stock is police SMGs, shotguns, attachments and SMG magazines, each
                    // on its own roll. The two SMGs and one magazine roll use
                    // STORAGE_COORDINATOR_CHANCE, and the magazine box uses
                    // STORAGE_KIT_CHANCE_BASE.
                    if (RNG.Roll(STORAGE_COORDINATOR_CHANCE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceSMG(ItemFeatureList.EquipmentCondition.Poor), false);
                    }

                    if (RNG.Roll(STORAGE_COORDINATOR_CHANCE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceSMG(ItemFeatureList.EquipmentCondition.Fair), false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceShotgun(ItemFeatureList.EquipmentCondition.Poor), false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceShotgun(ItemFeatureList.EquipmentCondition.Fair), false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("stock", false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("short_stock", false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("gl", false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("bipod", false);
                    }

                    // mag_10mm_smg gets two rolls, one at 50 and one at
                    // STORAGE_COORDINATOR_CHANCE, so zero to two can appear.
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg", false);
                    }

                    if (RNG.Roll(STORAGE_COORDINATOR_CHANCE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg", false);
                    }

                    if (RNG.Roll(30))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg_high", false);
                    }

                    if (RNG.Roll(STORAGE_KIT_CHANCE_BASE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_smg_box", false);
                    }
                }

                if (PermitHelper.IsGunPermitII())
                {
                    // Tier II stock is two police handguns, heavy_pistol_ammo and
                    // heavy_pistol_ammo_p, 10mm magazines and three attachments, each on its own
                    // roll.
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Poor), false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Fair), false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_p", false);
                    }

                    // mag_10mm gets two rolls, at 66 and at 50, so zero to two appear. The high
                    // and extended magazines roll at 33 and 18.
                    if (RNG.Roll(66))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm", false);
                    }

                    if (RNG.Roll(33))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_high", false);
                    }

                    if (RNG.Roll(18))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("mag_10mm_ext", false);
                    }


                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("grip", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("laser2", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("silencer2", false);
                    }

                }

                if (PermitHelper.IsGunPermitI())
                {
                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("rds", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("laser", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("compensator", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("silencer", false);
                    }
                }

                // With the perk unlocked, stun_gun, tazer and pink_injector are added with no
                // roll. Without it, each one is rolled: the first two at STORAGE_KIT_CHANCE_BASE
                // and the injector at 50.
                if (StoreReputation.IsPerkUnlocked("SEC_RELIABLE_VENDOR"))
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("stun_gun", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("tazer", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                }
                else
                {
                    if (RNG.Roll(STORAGE_KIT_CHANCE_BASE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("stun_gun", false);
                    }

                    if (RNG.Roll(STORAGE_KIT_CHANCE_BASE))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("tazer", false);
                    }

                    if (RNG.Roll(50))
                    {
                        PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                    }
                }

                // When IsNoGunPermit returns true, three heavy_pistol_ammo_nl and one
                // pink_injector are added with no roll, so in that case the table is never empty.
                if (PermitHelper.IsNoGunPermit())
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl", false);
                    PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo_nl", false);

                    PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false);
                }
            });

        surplus.AddBasicDialog();

        surplus.CompleteClientCreation(false);

        // CompleteSecClient runs after CompleteClientCreation here, the same order as in the
        // requisition officer factory.
        surplus.CompleteSecClient();

        return surplus;
    }

    /// <summary>
    /// Builds a security officer who buys food and medical goods with a fixed budget of 300. It
    /// uses the same display name key as the surplus seller.
    /// </summary>
    public static StoreClient CreateSecRequisitionOfficer()
    {
        StoreClient coordinator = new StoreClient();

        coordinator.identifier = "secRequisitionOfficer";
        coordinator.displayName = LocHelper.GetLocalizedClientName("name_security_requisition_officer");
        coordinator.spriteName = SpriteDict.GetRandomSecSpriteName();
        // The multiplier is set before InitSecurity here, the reverse of the order in the surplus
        // seller.
        coordinator.tradeReputationMultiplier = 2.0;
        StoreClientFactionSetup.InitSecurity(coordinator);
        coordinator.clientIntent = StoreClient.ClientIntent.BUY;
        coordinator.SetBudget(300);

        coordinator.mainDialogue
            .SetText(coordinator.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_req_officer_1"))
            .NextDialogue()
            .SetText(coordinator.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_req_officer_2"))
            .NextDialogue()
            .SetText(coordinator.displayName, LocHelper.GetLocalizedDialogue("dialog_sec_req_officer_3"))
            .SetEndAction(() =>
            {
                //empty
            });

        // FOOD and MEDICAL are the only buying tags, and no black tags are added.
        coordinator.clientBuyingTagList.Add("FOOD");
        coordinator.clientBuyingTagList.Add("MEDICAL");

        // This factory makes no AddBasicDialog call, unlike the other factories in this file.
        coordinator.CompleteClientCreation(false);
        // acceptDealDialogue is assigned after CompleteClientCreation, so this random accepted
        // line is the value left on the client, whatever that call set.
        coordinator.acceptDealDialogue = StoreClientDialogList.GetRandomDialogAccepted();

        coordinator.CompleteSecClient();

        return coordinator;
    }

    /// <summary>
    /// Builds a tourist buyer with a random budget and with greeting and deal lines each picked at
    /// random from a list of six.
    /// </summary>
    public static StoreClient CreateCluelessTouristBuyer()
    {
        StoreClient tourist = new StoreClient();

        tourist.identifier = "cluelessTouristBuyer";
        tourist.displayName = LocHelper.GetLocalizedClientName("name_tourist");
        tourist.spriteName = SpriteDict.GetRandomLowerLevelSpriteName();
        StoreClientFactionSetup.InitTourist(tourist);
        tourist.clientIntent = StoreClient.ClientIntent.BUY;
        // The budget comes from RNG.GetRandomInt(180, 250), drawn once when the client is built.
        tourist.SetBudget(RNG.GetRandomInt(180, 250));

        // Both lists are fully localized at creation, even though only one entry of each is used.
        List<string> greetDialogList = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_1"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_2"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_3"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_4"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_5"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_greet_6")
        };

        List<string> dealDialogList = new List<string>
        {
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_1"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_2"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_3"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_4"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_5"),
            LocHelper.GetLocalizedDialogue("dialog_tourist_deal_6")
        };

        // Each index comes from RNG.GetRandomInt(0, Count - 1), so the lines are fixed when the
        // client is built rather than drawn again each time the dialogue plays.
        tourist.mainDialogue
            .SetText(tourist.displayName, greetDialogList[RNG.GetRandomInt(0, greetDialogList.Count - 1)])
            .NextDialogue()
            .SetText(tourist.displayName, dealDialogList[RNG.GetRandomInt(0, dealDialogList.Count - 1)])
            .SetEndAction(() =>
            {
                //empty
            });

        // The four buying tags are FOOD, WATER, WATER_RATION and SUBSTANCE.
        tourist.clientBuyingTagList.Add("FOOD");
        tourist.clientBuyingTagList.Add("WATER");
        tourist.clientBuyingTagList.Add("WATER_RATION");
        tourist.clientBuyingTagList.Add("SUBSTANCE");

        // The tourist is the only client in this file that sets refusesHazardousWaterLabel.
        tourist.refusesHazardousWaterLabel = true;

        tourist.AddBasicDialog();

        tourist.CompleteClientCreation(false);

        return tourist;
    }
}
