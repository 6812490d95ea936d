/*
 * Builds the StoreClient records for the wanted-poster characters and their follow-up visits. Most
 * factories set identity, faction, trade intent and a bounty through SetWanted. They then wire
 * dialogue chains whose start and end actions put goods on the table, record days or dismiss the
 * client, plus hooks such as tryInterceptReport, tryInterceptDismiss, onItemBought,
 * onCaptureAction and OnDismiss that run later while the client is at the counter. Per-visit state
 * lives in locals captured by those closures, while anything that must outlast the visit
 * (first-met days, arrest days, one-time flags) is written to
 * PlayerStore.Instance.storeClientData. Private helpers share arrest dialogues, shot handling and
 * base records between related factories, and most factories end with AddBasicDialog followed by
 * CompleteClientCreation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only static members: the poster id set, the key-to-factory table, tuning constants, and
/// the factory methods with their private helpers.
/// </summary>
public class StoreClientListWanted
{
    /// <summary>
    /// The nine base poster identifiers, wanted1 to wanted9. Several follow-up records
    /// (wanted4Normal, the wanted1, wanted2 and Li returns, and the wanted8 variants) use other
    /// identifiers and point back to one of these through wantedPosterId instead.
    /// </summary>
    public static readonly HashSet<string> POSTER_IDS = new HashSet<string>
    {
        "wanted1",
        "wanted2",
        "wanted3",
        "wanted4",
        "wanted5",
        "wanted6",
        "wanted7",
        "wanted8",
        "wanted9",
    };

    /// <summary>
    /// Maps a client key to its factory, and each invocation of a value builds a new StoreClient.
    /// It has ten entries: the nine poster ids plus wanted4Normal. The return, Lou, Sawyer and Li
    /// follow-up factories are public but cannot be reached through these keys.
    /// </summary>
    public static Dictionary<string, Func<StoreClient>> wantedClientList = new Dictionary<string, Func<StoreClient>>
    {
        { "wanted1", CreateWanted1 },
        { "wanted2", CreateWanted2 },
        { "wanted3", CreateWanted3 },
        { "wanted4", CreateWanted4 },
        { "wanted4Normal", CreateWanted4Normal },
        { "wanted5", CreateWanted5 },
        { "wanted6", CreateWanted6 },
        { "wanted7", CreateWanted7 },
        { "wanted8", CreateWanted8 },
        { "wanted9", CreateWanted9 },
    };

    /// <summary>
    /// Wholesale rate passed to SetWholesale by both wanted1 visits. The other SetWholesale calls
    /// in this class pass -25 (wanted2), BUTCHER_RETURN_WHOLESALE, and 50 (wanted6).
    /// </summary>
    public const int BAILEY_WHOLESALE = -33;
    /// <summary>
    /// Base percentage for the optional items in wanted1_return. The day counter is added and the
    /// sum is capped at 100, so on day 10 each roll uses 45.
    /// </summary>
    public const int BAILEY_RETURN_ROLL = 35;
    /// <summary>
    /// Wholesale rate for wanted2_return; CreateWanted7 passes the same constant, so changing it
    /// affects both.
    /// </summary>
    public const int BUTCHER_RETURN_WHOLESALE = -20;
    /// <summary>
    /// Reputation added to FACTION_REVOLUTION when wanted3 is dismissed after a spared report.
    /// CreateWanted4Normal also compares purchase cost against this value, so changing it moves the
    /// top budget-increase threshold there too.
    /// </summary>
    public const int ARTHUR_SPARED_REVOLUTION_REP = 15;
    /// <summary>
    /// Number of injectors CreateWanted6Finale puts on the table after the formula note.
    /// </summary>
    public const int LI_FINALE_NOMORE_INJECTORS = 2;
    /// <summary>
    /// Unit value of the note from CreateLiFormulaNote. It is also the bounty passed to SetWanted
    /// by CreateWanted6 and CreateLiReturnClient, so all Li records and the note change together.
    /// </summary>
    public const int LI_FORMULA_NOTE_VALUE = 400;

    /// <summary>
    /// Builds wanted1's first visit: a lower-level seller with a 300 bounty who lays three items on
    /// the table when the three-line dialogue ends. A report attempt is answered with a plea, and
    /// an arrest uses the dialogue shared with wanted1_return.
    /// </summary>
    public static StoreClient CreateWanted1()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted1";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        storeClient.spriteName = "wanted1";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;           
        storeClient.SetWholesale(BAILEY_WHOLESALE);

        // Wanted setup
        storeClient.SetWanted(300, LocHelper.GetLocalizedClientName("name_james_bailey"));

        // Dialogue setup
        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_1")).SetStartAction(() =>
            {
                // A negative jamesBaileyMetDay means not yet met. Only the first start records the
                // day, so later starts of this line keep the original day.
                if (PlayerStore.Instance.storeClientData.jamesBaileyMetDay < 0)
                {
                    PlayerStore.Instance.storeClientData.jamesBaileyMetDay = StoreStation.Instance.dayCounter;
                }
            })
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_2"))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_3")).SetEndAction(() =>
            {
                // Goods appear only when the last line ends. The handgun is built here in Fair
                // condition, while the other two items are placed by id.
                PlayerStore.Instance.AddDirectSellingItemToTable("stun_baton");
                PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Fair));
                PlayerStore.Instance.AddDirectSellingItemToTable("sec_keycard");
            });

        // Plea interception
        storeClient.tryInterceptReport = () =>
        {
            // A new plea dialogue is built on each invocation, and the function returns true every
            // time, so each report attempt on this client starts the plea. No flag records that it
            // ran, unlike the wanted2 and wanted7 warnings.
            Dialogue pleaDialogue = new Dialogue();
            pleaDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_plea_1"))
                .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_plea_2"))
                .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_plea_3"));
            DialogUIManager.Instance.StartDialogue(pleaDialogue);
            return true;
        };

        // Sets customOnArrestDialogue. wanted1_return calls the same helper, so both visits play
        // the same arrest exchange.
        SetBaileyArrestDialogue(storeClient);

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // wanted1 returns later: Bailey again, with a luck-driven haul.
    public static StoreClient CreateWanted1Return()
    {
        // A second wanted1 record with its own identifier. It keeps the sprite, faction, wholesale
        // rate, bounty and arrest dialogue of the first visit; only the dialogue keys and the
        // randomised haul differ.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted1_return";
        storeClient.wantedPosterId = "wanted1"; // shares the James Bailey poster
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        storeClient.spriteName = "wanted1";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.SetWholesale(BAILEY_WHOLESALE);

        storeClient.SetWanted(300, LocHelper.GetLocalizedClientName("name_james_bailey"));

        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_return_1"))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_return_2"))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted1_return_3")).SetEndAction(() =>
            {
                // Worked example: on day 20 the chance is min(100, 35 + 20) = 55. From day 65 on
                // it stays at 100, so every optional item below is added.
                int chance = Math.Min(100, BAILEY_RETURN_ROLL + StoreStation.Instance.dayCounter);
                // The stun baton is the only guaranteed piece.
                PlayerStore.Instance.AddDirectSellingItemToTable("stun_baton");
                // Each optional item rolls separately against the same chance, so any subset of
                // them can appear.
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreatePoliceHandgun(ItemFeatureList.EquipmentCondition.Fair));
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("sec_keycard");
                // When the outer roll succeeds, a further RNG.Roll(50) picks which loot crate is
                // added.
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable(
                    RNG.Roll(50) ? PreBuiltItemHelper.LootCrateSecurity() : PreBuiltItemHelper.LootCrateEvidence());
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("stun_gun");
                // Counts down from the value drawn by RNG.GetRandomInt(3, 6) and adds one
                // heavy_pistol_ammo per step. No roll is made inside the loop.
                for (int i = RNG.GetRandomInt(3, 6); i > 0; i--) PlayerStore.Instance.AddDirectSellingItemToTable("heavy_pistol_ammo");
            });

        SetBaileyArrestDialogue(storeClient);

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Shared arrest dialogue for Bailey's two visits.
    private static void SetBaileyArrestDialogue(StoreClient storeClient)
    {
        // Assigns a fresh Dialogue on each call, replacing any arrest dialogue already set. The
        // lines use the CLIENT and SEC speaker keys instead of displayName, and the end action
        // tells StoreUIManager that the arrest dialogue has played.
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_wanted1_arrest_client"))
            .NextDialogue().SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_wanted1_arrest_sec_1"))
            .NextDialogue().SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_wanted1_arrest_sec_2"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());
    }

    /// <summary>
    /// Builds wanted2's first visit: a seller with a 450 bounty who has reportImprovesFaction set
    /// and survives being shot. His closing line fills the table with a packed satchel plus loose
    /// meat and a crowbar. While isButcherReportWarningDone is still false, a report attempt plays
    /// a warning instead.
    /// </summary>
    public static StoreClient CreateWanted2()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted2";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        storeClient.spriteName = "wanted2";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";             
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.SetWholesale(-25);

        // Wanted setup
        storeClient.SetWanted(450, LocHelper.GetLocalizedClientName("name_the_butcher"));
        // Set on both wanted2 records, together with the survive-shot setup on the next line.
        storeClient.reportImprovesFaction = true;
        SetupButcherSurvivesShot(storeClient);

        // Dialogue setup
        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_1")).SetStartAction(() =>
            {
                // A butcherMetDay below zero marks the first meeting; later visits leave the
                // stored day untouched.
                if (PlayerStore.Instance.storeClientData.butcherMetDay < 0)
                {
                    PlayerStore.Instance.storeClientData.butcherMetDay = StoreStation.Instance.dayCounter;
                }
            })
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_2"))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_3")).SetEndAction(() =>
            {
                // Builds a satchel and fills it before placing it. It holds a postit item renamed
                // as a journal, with an empty short description, custom flavour text and a base
                // value of 0, followed by four more items. The satchel goes on the table as one
                // item, and the crowbar and meats follow as separate items.
                GameItem satchel = DirectoryMaster.Item("satchel", true);
                GameItem journal = DirectoryMaster.Item("postit", true);
                journal.name = LocHelper.GetLocalizedItem("item_scav_journal_name");
                journal.shortDescription = string.Empty;
                journal.flavorText = LocHelper.GetLocalizedItem("item_scav_journal_flavor");
                journal.unitBaseValue = 0;
                GraphUtils.TryAcceptAll(satchel, journal);
                GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("processed_meat", true));
                GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("common_electronic", true));
                GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("scav_token", true));
                GraphUtils.TryAcceptAll(satchel, DirectoryMaster.Item("energy_drink", true));
                PlayerStore.Instance.AddDirectSellingItemToTable(satchel);
                PlayerStore.Instance.AddDirectSellingItemToTable("crowbar");
                PlayerStore.Instance.AddDirectSellingItemToTable("raw_meat");
                PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat");
                PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat");
                PlayerStore.Instance.AddDirectSellingItemToTable("fat_meat");
            });

        // First report attempt: he warns you off. Consumed on first use.
        if (!PlayerStore.Instance.storeClientData.isButcherReportWarningDone)
        {
            // The hook is installed only when the flag is still false at creation, and running it
            // sets the flag, so records built after a report attempt no longer get the warning.
            // Within this visit the hook stays assigned and returns true each time it runs.
            storeClient.tryInterceptReport = () =>
            {
                PlayerStore.Instance.storeClientData.isButcherReportWarningDone = true;
                Dialogue pleaDialogue = new Dialogue();
                pleaDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_warning_1"))
                    .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_warning_2"))
                    .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_warning_3"));
                DialogUIManager.Instance.StartDialogue(pleaDialogue);
                return true;
            };
        }

        // Installs both the capture hook that stores butcherArrestedDay and the arrest dialogue;
        // wanted2_return uses the same helper.
        SetButcherArrestDialogue(storeClient);

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // wanted2 returns later: the Butcher again, with a delivery that scales with the day.
    public static StoreClient CreateWanted2Return()
    {
        // A second wanted2 record. It shares the bounty, faction flag, shot handling and arrest
        // setup with the first, but has a lower wholesale rate and a single-line dialogue whose
        // end action delivers a random amount of meat.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted2_return";
        storeClient.wantedPosterId = "wanted2"; // shares the poster
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        storeClient.spriteName = "wanted2";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.SetWholesale(BUTCHER_RETURN_WHOLESALE);

        storeClient.SetWanted(450, LocHelper.GetLocalizedClientName("name_the_butcher"));
        storeClient.reportImprovesFaction = true;
        SetupButcherSurvivesShot(storeClient);

        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted2_return_1")).SetEndAction(() =>
            {
                // Chance for each extra portion grows with the day counter.
                int chance = Math.Min(100, (StoreStation.Instance.dayCounter * 5 + 1) / 2);
                // The chance uses integer division: day 4 gives (20 + 1) / 2 = 10, day 10 gives
                // 25, and from day 40 on it is 100. Each count below then gets one roll per step
                // between its min and max.
                int rawMeat = RollButcherCount(0, 3, chance);       // 0-3 items
                int smallRawMeat = RollButcherCount(1, 3, chance);  // 1-3 items
                int fatMeat = RollButcherCount(0, 2, chance);       // 0-2 items
                // Each loop adds one item per counted portion, so a count of 0 adds nothing of
                // that kind. small_raw_meat always gets at least one.
                for (int i = 0; i < rawMeat; i++) PlayerStore.Instance.AddDirectSellingItemToTable("raw_meat", false, true);
                for (int i = 0; i < smallRawMeat; i++) PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true);
                for (int i = 0; i < fatMeat; i++) PlayerStore.Instance.AddDirectSellingItemToTable("fat_meat", false, true);
            });

        SetButcherArrestDialogue(storeClient);

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Handwritten note signed by the Butcher.
    public static GameItem CreateButcherNote()
    {
        // Joins three localized body lines with newlines. CreateHandnote receives an empty second
        // argument, the localized name_the_butcher client name as third argument, and 1 as the
        // last argument.
        return PreBuiltItemHelper.CreateHandnote(
            LocHelper.GetLocalizedMechanic("note_butcher_cleaver_body_1") + "\n" +
            LocHelper.GetLocalizedMechanic("note_butcher_cleaver_body_2") + "\n" +
            LocHelper.GetLocalizedMechanic("note_butcher_cleaver_body_3"), string.Empty,
            LocHelper.GetLocalizedClientName("name_the_butcher"), 1);
    }

    // Sawyer's talk about the Butcher.
    public static StoreClient CreateSawyerButcherOffer()
    {
        // Builds a dialogue-only Sawyer visit. SetupSawyer from StoreClientListStory runs first,
        // and the name, sprite, black-market faction, intent and dismissable flag set afterwards
        // override whatever it set. isSawyerButcherOfferDone is raised when the first line starts,
        // and the visit dismisses itself after the fourth line.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "sawyerButcherOffer";

        StoreClientListStory.SetupSawyer(storeClient);

        storeClient.displayName = LocHelper.GetLocalizedClientName("name_sawyer");
        storeClient.spriteName = "sawyer";
        StoreClientFactionSetup.InitBlackMarket(storeClient);
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;

        // Looked up once and passed as a format argument into the first line. The third line is
        // formatted with the fixed amount 500.
        string butcherName = LocHelper.GetLocalizedClientName("name_the_butcher");
        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_butcher_1", butcherName)).SetStartAction(() =>
            {
                PlayerStore.Instance.storeClientData.isSawyerButcherOfferDone = true;
            })
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_butcher_2"))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_butcher_3", 500))
            .NextDialogue()
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_sawyer_butcher_4")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });
        return storeClient;
    }

    // Starts at min and adds one per successful roll, up to max.
    private static int RollButcherCount(int min, int max, int chance)
    {
        // Makes max - min rolls, so the result lies between min and max. Example:
        // RollButcherCount(1, 3, 25) starts at 1 and makes two 25% rolls, and two successes give
        // 3. If max <= min, no roll happens and min is returned.
        int count = min;
        for (int i = min; i < max; i++)
        {
            if (RNG.Roll(chance)) count++;
        }
        return count;
    }

    // The Butcher survives being shot: he shouts and leaves.
    private static void SetupButcherSurvivesShot(StoreClient storeClient)
    {
        // Marks the client as surviving a shot and supplies a factory for the follow-up dialogue.
        // Each call builds a new priority-7 dialogue. Its line falls back to the built-in English
        // text when the localization key is missing, and its end action dismisses the current
        // client.
        storeClient.survivesShot = true;
        storeClient.shotSurvivedDialogue = () =>
        {
            Dialogue shotDialogue = new Dialogue();
            shotDialogue.SetPriority(7);
            shotDialogue.SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted2_shot_1", "ARGH! You'll pay for that")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });
            return shotDialogue;
        };
    }

    // Records the capture day and sets the arrest dialogue shared by both Butcher visits.
    private static void SetButcherArrestDialogue(StoreClient storeClient)
    {
        // Overwrites onCaptureAction, so a factory needing another capture effect must set it
        // after this call. The stored value is the store's dayCounter at capture, and both wanted2
        // records write the same key.
        storeClient.onCaptureAction = () => PlayerStore.Instance.storeClientData.butcherArrestedDay = StoreStation.Instance.dayCounter;
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_wanted2_arrest_client"))
            .NextDialogue().SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_wanted2_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());
    }

    /// <summary>
    /// Builds wanted3: a revolution-faction buyer with a 100 bounty and a budget of 125 plus
    /// RNG.GetRandomInt(0, 25), buying food and material. A report attempt turns into a plea that
    /// changes how he leaves, and capture queues a future event.
    /// </summary>
    public static StoreClient CreateWanted3()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted3";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_citizen");
        storeClient.spriteName = "wanted3";
        storeClient.clientFaction = "FACTION_REVOLUTION";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        // Wanted setup
        storeClient.SetWanted(100, LocHelper.GetLocalizedClientName("name_arthur_lafleur"));

        // Customer Blueprint setup        
        storeClient.SetBudget(125 + RNG.GetRandomInt(0, 25));
        storeClient.clientBuyingTagList.Add("FOOD");
        storeClient.clientBuyingTagList.Add("MATERIAL");

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_2")).SetEndAction(() =>
        {
        });

        // Capture does not act at once; it queues Wanted3CapturedEvent with the store event
        // manager.
        storeClient.onCaptureAction = () =>
        {
            StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListUnique.Wanted3CapturedEvent());
        };

        // Report interception: pleads, then "leaves" if dismissed afterwards
        bool isSpared = false;
        storeClient.tryInterceptReport = () =>
        {
            // isSpared lives in this factory's closure, so it belongs to this client instance. It
            // becomes true on the first report attempt and is never reset.
            isSpared = true;
            Dialogue pleaDialogue = new Dialogue();
            pleaDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_plea_1"))
                .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_plea_2"))
                .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_plea_3"));
            DialogUIManager.Instance.StartDialogue(pleaDialogue);

            // Replaces the dismiss hook from inside the report hook. After a plea, dismissing him
            // plays a thank-you line, and he leaves through LeaveIfStillHere, which dismisses only
            // if this client is still the one at the counter.
            storeClient.tryInterceptDismiss = () =>
            {
                DialogUIManager.Instance.StartDialogue(new Dialogue()
                    .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted3_thanks")).SetEndAction(() =>
                    {
                        LeaveIfStillHere(storeClient);
                    }));
                return true;
            };
            return true;
        };
        storeClient.OnDismiss = () =>
        {
            // The reputation bonus is granted only when a report attempt was made (spared) and the
            // reported flag is still false at dismissal. A client who never faced a report
            // attempt, or who ended up reported, gets nothing here.
            if (isSpared && !storeClient.reported)
            {
                StoreReputation.ModReputation("FACTION_REVOLUTION", ARTHUR_SPARED_REVOLUTION_REP);
            }
        };

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds wanted4 as a dialogue-only visit with a 300 bounty. His eight-line talk ends by
    /// placing a card_rev item and switching the revolution merchant's phone to Regular. Capture or
    /// report set that phone to NotResponding instead.
    /// </summary>
    public static StoreClient CreateWanted4()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted4";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_odin");
        storeClient.spriteName = "wanted4";
        storeClient.clientFaction = "FACTION_REVOLUTION";
        storeClient.dismissable = false; // Not dismissable until he starts talking
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        // Wanted setup
        storeClient.SetWanted(300, LocHelper.GetLocalizedClientName("name_odin"));

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_1")).SetStartAction(() =>
        {
            // Dismissal is unlocked when the first line starts, so he cannot be sent away before
            // he speaks.
            storeClient.dismissable = true;
        })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_6"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_7"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4_8")).SetEndAction(() =>
            {
                // card_rev goes to the middle of the table through
                // AddDirectSellingItemToTableMiddle, called with true as the second argument.
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item("card_rev", true), true);
                StorePhoneClient.GetRevMerchantClient().phoneState = StorePhoneClient.PhoneState.Regular;
            });

        // Capture and report both set the same phone state, so either one silences the contact
        // whether or not the talk reached its end.
        storeClient.onCaptureAction = () =>
        {
            StorePhoneClient.GetRevMerchantClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
        };
        storeClient.onReportAction = () =>
        {
            StorePhoneClient.GetRevMerchantClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
        };

        // Custom on arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted4_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted4_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds wanted4Normal, the buying form of wanted4, with a 350 bounty. His budget is read from
    /// PlayerStore.Instance.odinBudget, which the onItemBought hook below raises after each sale,
    /// so the budget carries from one record to the next. Items passed to onItemAddedToWeighted get
    /// a contraband discount feature, and chem exposure goes through OdinExposeCapacity.
    /// </summary>
    public static StoreClient CreateWanted4Normal()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted4Normal";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_odin");
        storeClient.spriteName = "wanted4";
        storeClient.clientFaction = "FACTION_REVOLUTION";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        // Wanted setup
        storeClient.SetWanted(350, LocHelper.GetLocalizedClientName("name_odin"));
        storeClient.wantedPosterId = "wanted4"; // Reporting him targets the same poster as his extortion call
        // The budget is read once, at creation. Purchases during this visit raise the stored
        // odinBudget for the next record, but not this client's current budget.
        storeClient.SetBudget(PlayerStore.Instance.odinBudget);
        storeClient.CanExposeChem = true;
        storeClient.canClientExposeFeature = ClientCanExposeFunc.OdinExposeCapacity;

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4normal_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4normal_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted4normal_3")).SetEndAction(() =>
            {

            });

        // Maps contraband level to a discount feature: 1 gives low, 2 mid, 3 high, 4 critical. Any
        // other level, such as 0, adds no feature. The hook runs for each added item, so the
        // feature is applied per item.
        storeClient.onItemAddedToWeighted = (addedItem) =>
        {
            int contraband = ContrabandHelper.GetContrabandLevel(addedItem);
            if (contraband == 1)
            {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedLowContraband());
            }
            if (contraband == 2)
            {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedMidContraband());
            }
            if (contraband == 3)
            {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedHighContraband());
            }
            if (contraband == 4)
            {
                addedItem.AddItemFeature(ItemFeatureList.DiscountedCriticalContraband());
            }
        };

        storeClient.clientBuyingTagList.Add("AMMUNITION");
        storeClient.clientBuyingTagList.Add("WEAPON");
        storeClient.clientBuyingTagList.Add("MELEE_WEAPON");
        storeClient.clientBuyingTagList.Add("ACCESS_CARD");
        storeClient.clientBuyingTagList.Add("MUNITION");
        storeClient.clientBuyingTagList.Add("SUPPLY_CRATE");
        storeClient.clientBuyingTagList.Add("ARMOR");
        storeClient.clientBuyingTagList.Add("POISON");

        storeClient.onCaptureAction = () =>
        {
        };
        // Report silences the revolution merchant's phone for this record too, as it does for
        // wanted4.
        storeClient.onReportAction = () =>
        {
            StorePhoneClient.GetRevMerchantClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
        };

        // The increase is tiered by cost. Cost >= ARTHUR_SPARED_REVOLUTION_REP (15) adds 15%
        // truncated; 10 up to below 15 adds 2; 8 up to below 10 adds 1; below 8 adds 0. Example:
        // cost 40 adds (int)(40 * 0.15f) = 6, and cost 15 adds (int)2.25 = 2.
        storeClient.onItemBought = (item, cost) =>
        {
            int budgetIncrease = 0;
            if (cost >= ARTHUR_SPARED_REVOLUTION_REP)
            {
                budgetIncrease = (int)(cost * 0.15f);
            }
            else if (cost >= 10)
            {
                budgetIncrease = 2;
            }
            else if (cost >= 8)
            {
                budgetIncrease = 1;
            }

            // The shared budget is capped at 1500 after the increase, so a large sale near the cap
            // leaves it at exactly 1500.
            PlayerStore.Instance.odinBudget += budgetIncrease;
            if (PlayerStore.Instance.odinBudget > 1500)
            {
                PlayerStore.Instance.odinBudget = 1500;
            }

            Debug.Log("Odin Budget Increase: " + budgetIncrease);
        };

        // Custom on arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted4normal_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted4normal_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation(true);
        return storeClient;
    }

    /// <summary>
    /// Builds wanted5: a black-market buyer with a 1500 bounty and reportDegradesFaction turned
    /// off. He uses SetVariety and a budget of 250, and buys melee weapons plus the welder and
    /// screwdriver ids. Each purchase's identifier is added to louBoughtItemIds.
    /// </summary>
    public static StoreClient CreateWanted5()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted5";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lou");
        storeClient.spriteName = "wanted5";
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.reportDegradesFaction = false;
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        // Wanted setup
        storeClient.SetWanted(1500, LocHelper.GetLocalizedClientName("name_lou"));

        storeClient.SetVariety();
        storeClient.SetBudget(250);

        storeClient.clientBuyingTagList.Add("MELEE_WEAPON");
        storeClient.clientBuyingIdList.Add("welder");
        storeClient.clientBuyingIdList.Add("screwdriver");

        storeClient.onItemBought = (item, value) =>
        {
            PlayerStore.Instance.storeClientData.louBoughtItemIds.Add(item.identifier);
        };

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_1")).SetStartAction(() =>
        {
            // louMetDay is recorded only while it is still negative, so it keeps the day of the
            // first meeting.
            if (PlayerStore.Instance.storeClientData.louMetDay < 0)
            {
                PlayerStore.Instance.storeClientData.louMetDay = StoreStation.Instance.dayCounter;
            }
        })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_tools_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_tools_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_6"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_7"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5_8")).SetEndAction(() =>
            {

            });

        // Custom arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        // The arrest plays six lines alternating between CLIENT and SEC before notifying
        // StoreUIManager. louArrestedDay is recorded separately, by the capture hook below.
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_client_1"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_sec_1"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_sec_2"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_sec_3"))
            .NextDialogue().SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_client_2"))
            .NextDialogue().SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted5_arrest_client_3"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        storeClient.onCaptureAction = () =>
        {
            PlayerStore.Instance.storeClientData.louArrestedDay = StoreStation.Instance.dayCounter;
        };

        // Make Lou shootable
        LouOperativeHelper.SetupLouShootable(storeClient);

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds a talk-only Lou morning visit that cannot be dismissed or arrested and is flagged
    /// nonShootable. It records louMorningDay once and dismisses itself when the twelfth line ends.
    /// SetupLouShootable is still applied afterwards, as in the other Lou records.
    /// </summary>
    public static StoreClient CreateWanted5Morning()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted5morning";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lou");
        storeClient.spriteName = "wanted5";
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.reportDegradesFaction = false;
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;
        storeClient.arrestable = false;
        storeClient.nonShootable = true;

        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_1")).SetStartAction(() =>
        {
            if (PlayerStore.Instance.storeClientData.louMorningDay < 0)
            {
                PlayerStore.Instance.storeClientData.louMorningDay = StoreStation.Instance.dayCounter;
            }
        })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_6"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_7"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_8"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_9"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_10"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_11"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted5morning_12")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });

        LouOperativeHelper.SetupLouShootable(storeClient);

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds Lou's bomb-visit talk with the same locks as the morning visit. Starting the first
    /// line clears isLouBombVisitPending and records louBombVisitDay once. The visit dismisses
    /// itself after four lines.
    /// </summary>
    public static StoreClient CreateLouBombVisit()
    {
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "louBombVisit";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lou");
        storeClient.spriteName = "wanted5";
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.reportDegradesFaction = false;
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;
        storeClient.arrestable = false;
        storeClient.nonShootable = true;

        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_bomb_1")).SetStartAction(() =>
        {
            // The pending flag is cleared when the first line starts, not at creation, so it stays
            // set if this record is built but its dialogue never starts.
            PlayerStore.Instance.storeClientData.isLouBombVisitPending = false;
            if (PlayerStore.Instance.storeClientData.louBombVisitDay < 0)
            {
                PlayerStore.Instance.storeClientData.louBombVisitDay = StoreStation.Instance.dayCounter;
            }
        })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_bomb_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_bomb_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_bomb_4")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });

        LouOperativeHelper.SetupLouShootable(storeClient);

        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds the toy-box drop visit on the CreateLouTalkClient base. The box is handed over when
    /// the fourth line starts, and the visit dismisses itself after the sixth line.
    /// </summary>
    public static StoreClient CreateLouBoxDrop()
    {
        StoreClient storeClient = CreateLouTalkClient("louBoxDrop");
        bool isGiven = false;
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_4")).SetStartAction(() =>
            {
                // isGiven is captured per record, so the box is given only once even if this
                // line's start action runs again. louBoxDropDay likewise keeps its first value.
                if (isGiven)
                {
                    return;
                }
                isGiven = true;
                LouToyBoxHelper.GiveToyBox();
                if (PlayerStore.Instance.storeClientData.louBoxDropDay < 0)
                {
                    PlayerStore.Instance.storeClientData.louBoxDropDay = StoreStation.Instance.dayCounter;
                }
            })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_lou_box_drop_6")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });

        LouOperativeHelper.SetupLouShootable(storeClient);

        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds the box-collection visit. One opening line leads to takeBack, whose start action
    /// collects the box and attaches the matching ending through CreateLouBoxOutcome. The chain
    /// after takeBack does not exist until that start action runs.
    /// </summary>
    public static StoreClient CreateLouBoxCollect()
    {
        StoreClient storeClient = CreateLouTalkClient("louBoxCollect");
        string clientName = storeClient.displayName;
        Dialogue takeBack = new Dialogue();
        storeClient.mainDialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_collect_1"))
            .SetNextDialogue(takeBack);

        // The start action may run more than once: decide the box outcome only the first time.
        bool isDecided = false;
        takeBack.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_collect_2")).SetStartAction(() =>
        {
            if (isDecided)
            {
                return;
            }
            isDecided = true;
            PlayerStore.Instance.storeClientData.louBoxCollectDay = StoreStation.Instance.dayCounter;
            // CollectBox runs once, here, and its outcome picks the ending. A repeated start keeps
            // the ending chosen the first time.
            takeBack.SetNextDialogue(CreateLouBoxOutcome(storeClient, LouToyBoxHelper.CollectBox()));
        });

        LouOperativeHelper.SetupLouShootable(storeClient);

        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Ending of the collection visit, depending on what happened to the box. Taken: he plants a real bomb.
    // Otherwise he reacts and offers a gift.
    private static Dialogue CreateLouBoxOutcome(StoreClient storeClient, LouToyBoxHelper.Outcome outcome)
    {
        // Returns the head of the ending chain. The Taken branch returns early, and any outcome
        // other than Taken or Peeked gets the untouched wording. Both non-taken branches end in
        // the same gift line, barter offer and goodbye.
        string clientName = storeClient.displayName;
        Dialogue dialogue = new Dialogue();
        if (outcome == LouToyBoxHelper.Outcome.Taken)
        {
            dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_taken_1"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_taken_2"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_taken_3"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_taken_4")).SetEndAction(() =>
                {
                    // Dismisses the client first, then plants the bomb under the lou_bombed key.
                    PlayerStore.Instance.DismissCurrentClient();
                    LouToyBoxHelper.PlantRealBomb("lou_bombed");
                });
            return dialogue;
        }

        // Reaction, then the gift offer, then goodbye once a gift is picked.
        Dialogue giftAccepted = new Dialogue();
        Dialogue goodbye = new Dialogue();
        if (outcome == LouToyBoxHelper.Outcome.Peeked)
        {
            dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_peeked_1"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_peeked_2"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_peeked_3"))
                .SetNextDialogue(giftAccepted);
            // goodbye only gets its text here. Its end action is attached after the branch, so
            // both non-taken outcomes dismiss the same way.
            goodbye.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_peeked_4"));
        }
        else
        {
            dialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_untouched_1"))
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_untouched_2"))
                .SetNextDialogue(giftAccepted);
            goodbye.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_box_see_you"));
        }

        string offerLine = LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_box_gift", "And good Nutrifruits get a treat. Go on, pick one.");
        // The offer is attached when the outcome is built, but InstanciateOffer runs only when the
        // gift line ends.
        storeClient.SetBarterOffer(CreateLouGift());
        giftAccepted.SetText(clientName, offerLine).SetEndAction(() =>
        {
            storeClient.barterOffer.InstanciateOffer();
        });
        // Both repeatDialogue and acceptDealDialogue are set here. The first reuses the offer
        // line; the second confirms a pick and continues into goodbye, which dismisses him.
        storeClient.repeatDialogue = new Dialogue().SetText(clientName, offerLine);
        storeClient.acceptDealDialogue = new Dialogue()
            .SetText(clientName, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_box_gift_accept", "Ooh, good choice."))
            .SetNextDialogue(goodbye);
        goodbye.SetEndAction(() =>
        {
            PlayerStore.Instance.DismissCurrentClient();
        });
        return dialogue;
    }

    // Free choice of one reward, handed over in shabby condition.
    private static BarterOffer CreateLouGift()
    {
        // Offers four free choices through CreateFreeRewardChoice. Each callback places its items
        // through AddLouGift, and the module kit choice places two.
        return BarterOfferList.CreateFreeRewardChoice(
            LocHelper.GetLocalizedUIOrDefault("ui_lou_reward_body", "Lou's thank-you gift: pick one."),
            () => AddLouGift("turbo_booster_adv"), () => AddLouGift("smuggler_bay"),
            () => AddLouGift("backpack_small"),
            () => AddLouGift("module_bay_expansion_kit", 2));
    }

    /// <summary>
    /// Adds count separate items, each looked up fresh and passed through SetShabby before it goes
    /// to the table middle. A count of 0 or less adds nothing.
    /// </summary>
    private static void AddLouGift(string id, int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerStore.Instance.AddDirectSellingItemToTableMiddle(
                ItemFeatureHelper.SetShabby(DirectoryMaster.Item(id, false)), false);
        }
    }

    // Unwanted Lou for talk-only visits: not dismissable, not arrestable, not shootable.
    private static StoreClient CreateLouTalkClient(string identifier)
    {
        // Uses an object initializer and sets no bounty, dialogue or completion. Each caller adds
        // its own lines, then calls SetupLouShootable, AddBasicDialog and CompleteClientCreation
        // itself.
        return new StoreClient
        {
            identifier = identifier,
            displayName = LocHelper.GetLocalizedClientName("name_lou"),
            spriteName = "wanted5",
            clientFaction = "FACTION_BLACK_MARKET",
            reportDegradesFaction = false,
            clientIntent = StoreClient.ClientIntent.DIALOGUE,
            dismissable = false,
            arrestable = false,
            nonShootable = true
        };
    }

    // Lou disguised as a security inspector. He drops the act once the inspection is accepted or he is dismissed.
    public static StoreClient CreateLouDisguise()
    {
        // Builds Lou posing as an inspector, with INSPECTION intent, the sec bubble colour and the
        // inspector name. The routine opening leads to a single accept choice. Accepting, or
        // trying to dismiss him, runs breakCharacter and continues into the shared demand chain,
        // which ends by dismissing him.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "louDisguise";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_security_inspector");
        storeClient.spriteName = "lou_sec";
        storeClient.clientFaction = "FACTION_BLACK_MARKET";
        storeClient.reportDegradesFaction = false;
        storeClient.clientIntent = StoreClient.ClientIntent.INSPECTION;
        storeClient.bubbleColor = "sec";
        storeClient.dismissable = true;
        storeClient.arrestable = false;
        storeClient.nonShootable = true;

        // Lou's own lines use his real name from the start, while displayName keeps the inspector
        // name until breakCharacter swaps it.
        string clientName = LocHelper.GetLocalizedClientName("name_lou");
        Dialogue demand = new Dialogue();
        // The ninth line is formatted with GetLouDemandValue once, at creation. Its start action
        // records louDisguiseDay only the first time.
        demand.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_1"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_2"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_3"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_4"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_5"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_6"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_7"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_8"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_9", StoreClientData.GetLouDemandValue())).SetStartAction(() =>
            {
                StoreClientData data = PlayerStore.Instance.storeClientData;
                if (data.louDisguiseDay < 0)
                {
                    data.louDisguiseDay = StoreStation.Instance.dayCounter;
                }
            })
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_10")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
            });

        // Breaking character: no more dismissing him, and the SEC labels come off.
        bool isRevealed = false;
        // Made idempotent through isRevealed. It removes the dismiss hook, locks dismissal,
        // switches to DIALOGUE intent, and restores the real name and the default bubble, so after
        // the reveal the client behaves like a talk-only Lou.
        Action breakCharacter = () =>
        {
            if (isRevealed)
            {
                return;
            }
            isRevealed = true;
            storeClient.tryInterceptDismiss = null;
            storeClient.dismissable = false;
            storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            storeClient.displayName = clientName;
            storeClient.bubbleColor = "DEFAULT";
        };

        Dialogue accepted = new Dialogue();
        // Two CLIENT lines play before Lou speaks. breakCharacter runs at the start of his first
        // line, and then the chain joins demand.
        accepted.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_choice_accept"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("sec_shoot_ellipsis"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_accept_1")).SetStartAction(breakCharacter)
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_accept_2"))
            .SetNextDialogue(demand);

        Dialogue inspectionDialogue = new Dialogue();
        // The only choice uses the yes item and leads to accepted. Its callback does nothing, so
        // all effects come from the dialogue chain.
        inspectionDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_sec_inspect_last_open"))
            .AddChoice(DirectoryMaster.Item("yes", true), LocHelper.GetLocalizedDialogue("sec_inspection_accept_label"), "", accepted, () => { });

        storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_routine_1"))
            .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_inspection_routine_2"))
            .SetNextDialogue(inspectionDialogue);

        // Returns false once he has been revealed. Before that, it builds a priority-7 dismissal
        // dialogue that breaks character and joins demand, hides any open choice bubble, and
        // returns whether StartDialogue started it.
        storeClient.tryInterceptDismiss = () =>
        {
            if (isRevealed)
            {
                return false;
            }
            Dialogue dismissed = new Dialogue();
            dismissed.SetPriority(7);
            dismissed.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_dismiss_1")).SetStartAction(breakCharacter)
                .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_disguise_dismiss_2"))
                .SetNextDialogue(demand);
            DialogUIManager.Instance.HideChoiceBubble();
            return DialogUIManager.Instance.StartDialogue(dismissed);
        };

        LouOperativeHelper.SetupLouShootable(storeClient);
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Lou collects his demand: he takes goods and cash, and bombs you if you fall short.
    public static StoreClient CreateLouDemandCollect()
    {
        // Builds the visit where Lou collects his demand. He buys weapons, ammunition, medical
        // goods and bribeDonation items, with isNoContributeToEvidence set, a reputation
        // multiplier of 0, and bargaining and retail markup turned off. Each sale adds its
        // negotiated value to louDemandGiven. When the remainder reaches zero, or when the player
        // ends the trade, one of several closing chains settles the debt with goods, with cash, or
        // with a bomb.
        StoreClient storeClient = CreateLouTalkClient("louDemandCollect");
        string clientName = storeClient.displayName;
        // These repeat the values from CreateLouTalkClient. choiceDialogue later switches the
        // client to BUY and makes it dismissable while the debt is open.
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;
        storeClient.clientBuyingTagList.Add("WEAPON");
        storeClient.clientBuyingTagList.Add("FIREARM");
        storeClient.clientBuyingTagList.Add("MELEE_WEAPON");
        storeClient.clientBuyingTagList.Add("AMMUNITION");
        storeClient.clientBuyingTagList.Add("MEDICAL");
        storeClient.clientItemFeatureBuying.Add("bribeDonation");
        storeClient.isNoContributeToEvidence = true;
        storeClient.tradeReputationMultiplier = 0;
        storeClient.isBargainAvailable = false;
        storeClient.acceptRetailMarkup = false;
        storeClient.canClientExposeFeature = ClientCanExposeFunc.TradeBoardExposeCapacity;

        // Leave, unless another client has already taken his place.
        System.Action goodbye = () =>
        {
            // Dismisses only when the current client's blueprint is still this record, so a late
            // end action cannot dismiss a different client.
            if (PlayerStore.Instance.currentClientInstance != null
                && PlayerStore.Instance.currentClientInstance.GetClientBlueprint() == storeClient)
            {
                PlayerStore.Instance.DismissCurrentClient();
            }
        };

        // isSettled marks the debt as closed by any route: goods, cash or bomb. isPaid means the
        // sold goods alone covered the remainder. Both belong to this record and are never reset.
        bool isSettled = false;
        bool isPaid = false;
        // Closes the negotiation: removes the dismiss hook, locks dismissal, returns to DIALOGUE
        // intent, hides the choice bubble and stores louDemandDay. Every closing path calls it
        // before choosing what follows.
        System.Action settle = () =>
        {
            isSettled = true;
            storeClient.tryInterceptDismiss = null;
            storeClient.dismissable = false;
            storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            DialogUIManager.Instance.HideChoiceBubble();
            PlayerStore.Instance.storeClientData.louDemandDay = StoreStation.Instance.dayCounter;
        };
        // The assassination news is queued on both successful routes, but not on the bomb route.
        System.Action queueNews = () =>
        {
            StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListUnique.CreateLouAdmiralAssassinated());
        };
        string evenLine = LocHelper.GetLocalizedDialogue("dialog_lou_demand_even");
        Dialogue cashRest = new Dialogue();
        // cashRest follows when the cash taken covers the remainder; cashAll follows when the
        // player's cash ran out first. Both end with the same even line and the guarded goodbye.
        cashRest.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_cash")).NextDialogue().SetText(clientName, evenLine).SetEndAction(goodbye);
        Dialogue cashAll = new Dialogue();
        cashAll.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_cash_all")).NextDialogue().SetText(clientName, evenLine).SetEndAction(goodbye);
        Dialogue bombed = new Dialogue();
        // Dismisses the client first, then plants the bomb under the lou_bombed_debt key.
        bombed.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_bomb_1"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_bomb_2"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_bomb_3"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_bomb_4")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient();
                LouToyBoxHelper.PlantRealBomb("lou_bombed_debt");
            });
        // Settles with cash on hand; bombs if the total still falls short of the minimum.
        Dialogue shortLine = new Dialogue();
        shortLine.SetPriority(7);
        // The text set here uses the remainder at creation. The start action rewrites it with the
        // current value when the line starts.
        shortLine.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_short", StoreClientData.GetLouDemandRemaining())).SetStartAction(() =>
        {
            if (isSettled)
            {
                return;
            }
            int remaining = StoreClientData.GetLouDemandRemaining();
            shortLine.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_short", remaining));
            // Takes only as much cash as the remainder needs, and never less than 0, even when
            // playerCash is negative. Example with remainder 300: cash 120 takes 120. If
            // louDemandGiven + 120 reaches GetLouDemandMinimum, 120 is deducted, the news is
            // queued and cashAll follows, because 120 < 300. With cash 500, it takes 300 and
            // cashRest follows.
            int cash = Mathf.Min(remaining, Mathf.Max(0, PlayerStore.Instance.playerCash));
            // settle runs before the shortfall check. The bomb route therefore also closes the
            // negotiation and records louDemandDay, and deducts no cash.
            settle();
            if (PlayerStore.Instance.storeClientData.louDemandGiven + cash < StoreClientData.GetLouDemandMinimum())
            {
                shortLine.SetNextDialogue(bombed);
                return;
            }
            if (cash > 0)
            {
                PlayerStore.Instance.ModCash(-cash);
            }
            queueNews();
            shortLine.SetNextDialogue(cash < remaining ? cashAll : cashRest);
        });

        Dialogue doneChoice = new Dialogue();
        doneChoice.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_lou_demand_choice_done"))
            .SetNextDialogue(shortLine);
        Dialogue choiceDialogue = new Dialogue();
        // Each time this waiting line starts while neither flag is set, he becomes a dismissable
        // BUY client so goods can be handed over. The $ choice leads through doneChoice to
        // shortLine.
        choiceDialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_wait")).SetStartAction(() =>
        {
            if (isSettled | isPaid)
            {
                return;
            }
            storeClient.clientIntent = StoreClient.ClientIntent.BUY;
            storeClient.dismissable = true;
        }).AddChoice(DirectoryMaster.Item("$", true), "", "", doneChoice, () => { });

        // Assigned as resumeAfterConfrontDialogue, so that path returns to the same waiting line
        // and its start-action checks.
        storeClient.resumeAfterConfrontDialogue = choiceDialogue;
        // The second line is formatted with the remainder as it stands at creation.
        storeClient.mainDialogue.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_1"))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_2", StoreClientData.GetLouDemandRemaining()))
            .NextDialogue().SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_3"))
            .SetNextDialogue(choiceDialogue);

        Dialogue enough = new Dialogue();
        enough.SetPriority(7);
        // Priority 7, like shortLine. The start action settles and queues the news once; then the
        // even line and the guarded goodbye close the visit.
        enough.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_enough")).SetStartAction(() =>
        {
            if (isSettled)
            {
                return;
            }
            settle();
            queueNews();
        }).NextDialogue()
            .SetText(clientName, evenLine)
            .SetEndAction(goodbye);

        Dialogue remainingLine = new Dialogue();
        remainingLine.SetPriority(6);
        // Refreshes its text with the current remainder when it starts, then goes back to the
        // waiting line so more goods can be traded.
        remainingLine.SetText(clientName, GetLouRemainingLine()).SetStartAction(() =>
        {
            remainingLine.SetText(clientName, GetLouRemainingLine());
        }).SetNextDialogue(choiceDialogue);
        // Plays instead of remainingLine after a deal that contained a liked firearm, then
        // continues into remainingLine.
        Dialogue liked = new Dialogue();
        liked.SetPriority(6);
        liked.SetText(clientName, LocHelper.GetLocalizedDialogue("dialog_lou_demand_progress"))
            .SetNextDialogue(remainingLine);

        bool isLikedInDeal = false;
        System.Func<bool> intercept = null;
        // Declared as null first so the lambda can refer to itself. Once settled it returns false.
        // Otherwise it hides the choice bubble and starts enough if already paid, or shortLine if
        // not, so a dismiss attempt mid-trade leads to the cash settlement.
        intercept = () =>
        {
            if (isSettled)
            {
                return false;
            }
            DialogUIManager.Instance.HideChoiceBubble();
            bool started = DialogUIManager.Instance.StartDialogue(isPaid ? enough : shortLine);
            if (!started)
            {
                // Dialogue could not start: keep intercepting
                storeClient.tryInterceptDismiss = intercept;
            }
            return started;
        };
        storeClient.tryInterceptDismiss = intercept;

        storeClient.onItemBought = (item, value) =>
        {
            // The bribeDonation feature is removed from every bought item, even after settlement,
            // before any other check.
            item.RemoveItemFeatureByID("bribeDonation");
            if (isSettled | isPaid)
            {
                return;
            }
            // The negotiated value is truncated to int and floored at 0, so an item with a
            // negative value cannot reduce what was given.
            PlayerStore.Instance.storeClientData.louDemandGiven += Mathf.Max(0, (int)item.GetNegociatedValue());
            // A firearm that is neither MAKESHIFT nor LOWTECH marks the current deal as liked.
            // onDealAccepted resets the flag.
            if (item.IsGameItemType("FIREARM") && !item.IsGameItemType("MAKESHIFT") && !item.IsGameItemType("LOWTECH")) isLikedInDeal = true;
            // Once the remainder reaches zero or below, isPaid is set and intent returns to
            // DIALOGUE. Later items in this deal no longer count, and the next accept plays
            // enough.
            if (StoreClientData.GetLouDemandRemaining() <= 0)
            {
                isPaid = true;
                storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            }
        };

        storeClient.onDealAccepted = () =>
        {
            if (isSettled)
            {
                return;
            }
            // Picks enough if paid, otherwise liked when this deal held a liked firearm, otherwise
            // remainingLine. StartDialogue receives true as its second argument here.
            Dialogue dialogue = isPaid ? enough : isLikedInDeal ? liked : remainingLine;
            isLikedInDeal = false;
            DialogUIManager.Instance.HideChoiceBubble();
            DialogUIManager.Instance.StartDialogue(dialogue, true);
        };

        LouOperativeHelper.SetupLouShootable(storeClient);
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(true);
        return storeClient;
    }

    private static string GetLouRemainingLine()
    {
        // Formats the current remainder into the localized line, with an English fallback when the
        // key is missing.
        return LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_demand_remaining", "Still {0} Credits' worth to go.",
            StoreClientData.GetLouDemandRemaining());
    }

    /// <summary>
    /// Builds wanted6's first visit: a seller with the LI_FORMULA_NOTE_VALUE bounty, a positive
    /// wholesale rate of 50, and shots counted as capture. He places eight pink_alt_injector items
    /// when the eighth line ends. A report attempt plays a plea, leaving plays a thank-you line,
    /// and an unreported dismissal schedules his next visit.
    /// </summary>
    public static StoreClient CreateWanted6()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted6";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_li_bei_wen");
        storeClient.spriteName = "wanted6";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;

        // Wanted setup
        storeClient.SetWanted(LI_FORMULA_NOTE_VALUE, LocHelper.GetLocalizedClientName("name_li_bei_wen"));

        SetupLiShot(storeClient);

        storeClient.SetWholesale(50);

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_1")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_2")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_3")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_4")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_5")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_6")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_7")).NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_8")).SetEndAction(() =>
        {
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
            PlayerStore.Instance.AddDirectSellingItemToTable("pink_alt_injector");
        });

        // Custom on arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted6_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted6_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        // Completion runs before the report, thanks and dismissal hooks are attached.
        // AddLiThanksOnLeave therefore reads acceptDealDialogue as it stands after completion.
        storeClient.CompleteClientCreation();

        // Intercept report attempt with a plea
        storeClient.tryInterceptReport = () =>
        {
            // Builds a fresh two-line plea per attempt and returns true each time, without
            // recording a flag.
            Dialogue pleaDialogue = new Dialogue();
            pleaDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_plea_1"))
                .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_plea_2"));
            DialogUIManager.Instance.StartDialogue(pleaDialogue);
            return true;
        };

        AddLiThanksOnLeave(storeClient);
        // Checks reported at dismissal time. Only an unreported wanted6 schedules a visit, through
        // ScheduleLiVisit(1, 3).
        storeClient.OnDismiss = () =>
        {
            if (storeClient.reported) return;

            // Spared: schedule Li's next visit.
            StoreClientData.ScheduleLiVisit(1, 3);
        };

        return storeClient;
    }

    // Li says thanks when the deal is accepted or when he is dismissed.
    private static void AddLiThanksOnLeave(StoreClient storeClient)
    {
        // Rewrites acceptDealDialogue's text to the thanks line only when that dialogue already
        // exists. It also adds a start action that clears the dismiss hook, so after an accepted
        // deal the thanks are not played again on dismissal. Without a deal, dismissing him plays
        // the thanks and he leaves through LeaveIfStillHere.
        string thanks = LocHelper.GetLocalizedDialogue("dialog_wanted6_thanks");
        if (storeClient.acceptDealDialogue != null)
        {
            storeClient.acceptDealDialogue.SetText("CLIENT", thanks);
            storeClient.acceptDealDialogue.startAction += () => storeClient.tryInterceptDismiss = null;
        }
        storeClient.tryInterceptDismiss = () =>
        {
            DialogUIManager.Instance.StartDialogue(new Dialogue()
                .SetText(storeClient.displayName, thanks).SetEndAction(() =>
                {
                    LeaveIfStillHere(storeClient);
                }));
            return true;
        };
    }

    // Step away after the last spoken line, if the store has not already moved on.
    private static void LeaveIfStillHere(StoreClient storeClient)
    {
        // Compares the current instance's blueprint with this record, so a delayed end action does
        // nothing if the counter is empty or has moved on. The dismissal passes true.
        if (PlayerStore.Instance.currentClientInstance != null && PlayerStore.Instance.currentClientInstance.GetClientBlueprint() == storeClient)
        {
            PlayerStore.Instance.DismissCurrentClient(true);
        }
    }

    // wanted6_supply: Li comes back to buy chemicals. Enough deliveries bring his finale closer.
    public static StoreClient CreateWanted6Supply()
    {
        // Builds Li's supply visit on the CreateLiReturnClient base. He buys common and restricted
        // chemicals plus bribeDonation items, counts what he receives, and closes once
        // GetLiFinaleDelay for those counts drops to 2 or less. When he is dismissed unreported,
        // the counts decide when ScheduleLiVisit brings him back.
        StoreClient storeClient = CreateLiReturnClient("wanted6_supply");
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;
        storeClient.clientBuyingIdList.Add("common_chemical");
        storeClient.clientBuyingIdList.Add("restricted_chemical");
        storeClient.clientItemFeatureBuying.Add("bribeDonation");
        storeClient.isNoContributeToEvidence = true;
        int common = 0;
        int restricted = 0;
        bool hasEnough = false;
        string leaveLine = LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_leave");
        // The dialogue keys play in the order 1, 3, 4, 2, 5, 6.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_6"));

        // Dismissed before anything was sold: he promises to come back.
        string noneLine = LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted6_supply_none", "Okay, I'll come back in a week. Please have some chemical supplies ready by then.");
        // The default dismissal before any sale plays the none line, then LeaveIfStillHere. The
        // first sale replaces this hook.
        storeClient.tryInterceptDismiss = () =>
        {
            DialogUIManager.Instance.StartDialogue(new Dialogue()
                .SetText(storeClient.displayName, noneLine).SetEndAction(() =>
                {
                    LeaveIfStillHere(storeClient);
                }));
            return true;
        };

        // Counts the deliveries. Once enough is delivered he says so and leaves; before that, dismissing him plays his goodbye.
        storeClient.onItemBought = (item, value) =>
        {
            item.RemoveItemFeatureByID("bribeDonation");
            // Only restricted_chemical counts as restricted. Any other bought item, including
            // bribeDonation goods with other ids, counts as common.
            if (item.identifier == "restricted_chemical")
            {
                restricted++;
            }
            else
            {
                common++;
            }
            // Counting continues after hasEnough, so OnDismiss schedules from the full totals,
            // while the closing dialogue plays only once.
            if (hasEnough)
            {
                return;
            }
            // If GetLiFinaleDelay(common, restricted) returns 2 after a sale, hasEnough is set,
            // the dismiss hook is cleared and intent switches to DIALOGUE. The priority-7 enough
            // line then starts, followed by the leave line and LeaveIfStillHere.
            if (StoreClientData.GetLiFinaleDelay(common, restricted) <= 2)
            {
                hasEnough = true;
                storeClient.tryInterceptDismiss = null; // The goodbye dialogue below owns his exit
                DialogUIManager.Instance.HideChoiceBubble();
                storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

                Dialogue enoughDialogue = new Dialogue();
                enoughDialogue.SetPriority(7);
                enoughDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_wanted6_supply_enough"))
                    .NextDialogue().SetText("CLIENT", leaveLine).SetEndAction(() =>
                    {
                        LeaveIfStillHere(storeClient);
                    });
                DialogUIManager.Instance.StartDialogue(enoughDialogue);
                return;
            }

            // Until enough is reached, each sale reinstalls a dismiss hook that plays the leave
            // line instead of the none line.
            storeClient.tryInterceptDismiss = () =>
            {
                DialogUIManager.Instance.StartDialogue(new Dialogue()
                    .SetText(storeClient.displayName, leaveLine).SetEndAction(() =>
                    {
                        LeaveIfStillHere(storeClient);
                    }));
                return true;
            };
        };

        storeClient.OnDismiss = () =>
        {
            if (storeClient.reported) return;

            // Any delivery schedules ScheduleLiVisit(2, delay), where delay is GetLiFinaleDelay of
            // the final counts. No delivery falls back to ScheduleLiVisit(1, 7). A reported Li
            // schedules nothing.
            if (common + restricted > 0)
            {
                // Delivered something: the next visit depends on how much
                StoreClientData.ScheduleLiVisit(2, StoreClientData.GetLiFinaleDelay(common, restricted));
                return;
            }

            // Never delivered: try again later
            StoreClientData.ScheduleLiVisit(1, 7);
        };

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // wanted6_finale: Li hands over his formula and his last injectors.
    public static StoreClient CreateWanted6Finale()
    {
        // Builds the finale talk on the Li return base. When the fourth line starts, the formula
        // note and LI_FINALE_NOMORE_INJECTORS injectors are placed once, and the end of that line
        // sends him off through LeaveIfStillHere.
        StoreClient storeClient = CreateLiReturnClient("wanted6_finale");
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        bool isGiven = false;
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_finale_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_finale_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_finale_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted6_finale_4")).SetStartAction(() =>
            {
                if (isGiven)
                {
                    return;
                }
                isGiven = true;
                // The formula note first, then the injectors.
                PlayerStore.Instance.AddDirectSellingItemToTable(CreateLiFormulaNote(), true);
                for (int i = 0; i < LI_FINALE_NOMORE_INJECTORS; i++)
                {
                    GameItem item = DirectoryMaster.Item("pink_alt_injector", true);
                    // Each injector is a fresh lookup, and SetNomoreInjectorPurity(item, 99, 100)
                    // is applied before it is placed.
                    MedsItemDirectory.SetNomoreInjectorPurity(item, 99, 100);
                    PlayerStore.Instance.AddDirectSellingItemToTable(item, true);
                }
            }).SetEndAction(() =>
            {
                LeaveIfStillHere(storeClient);
            });
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // Handwritten note with Li's injector formula.
    public static GameItem CreateLiFormulaNote()
    {
        // Concatenates section titles and bodies with newline separators, mixing the UI and
        // mechanic localization tables. The localized pink_alt_injector item name, the
        // name_li_bei_wen client name and 2 fill the remaining CreateHandnote arguments.
        GameItem note = PreBuiltItemHelper.CreateHandnote(
            LocHelper.GetLocalizedUI("book_chem_p2_s1_title") + "\n" + LocHelper.GetLocalizedMechanic("note_li_formula_s1_body") + "\n" +
            LocHelper.GetLocalizedUI("book_chem_p2_s2_title") + "\n" + LocHelper.GetLocalizedMechanic("note_li_formula_s2_body") + "\n" +
            LocHelper.GetLocalizedUI("book_chem_p2_s3_title") + "\n" + LocHelper.GetLocalizedMechanic("note_li_formula_s3_body") + "\n" +
            LocHelper.GetLocalizedMechanic("note_li_formula_s4_title") + "\n" + LocHelper.GetLocalizedMechanic("note_li_formula_s4_body") + "\n" +
            LocHelper.GetLocalizedMechanic("note_li_formula_s4_note") + "\n" +
            LocHelper.GetLocalizedMechanic("note_li_formula_s5_title") + "\n" + LocHelper.GetLocalizedMechanic("note_li_formula_s5_body"),
            LocHelper.GetLocalizedItem("item_pink_alt_injector_name"), LocHelper.GetLocalizedClientName("name_li_bei_wen"), 2);
        // The name and unit value are set after CreateHandnote returns, replacing whatever it set
        // for them.
        note.name = LocHelper.GetLocalizedItem("item_li_formula_name");
        note.unitValue = LI_FORMULA_NOTE_VALUE;
        return note;
    }

    // Shooting Li counts as a capture; SEC comments on the body.
    private static void SetupLiShot(StoreClient storeClient)
    {
        // Shooting counts as capture. The returned function builds a new four-line SEC dialogue on
        // each call, with an English fallback for each line.
        storeClient.shotCountsAsCapture = true;
        storeClient.shotCaptureDialogue = () =>
        {
            string voice = "SEC";
            Dialogue shotDialogue = new Dialogue();
            shotDialogue.SetText(voice, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_li_1", "No augs on this one... hold on. Li Bei Wen? The chemist?"))
                .NextDialogue().SetText(voice, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_li_2", "Oh, you did good, Citizen. That man was dangerous. Very, VERY dangerous."))
                .NextDialogue().SetText(voice, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_li_3", "Hehe, I'll probably get a bonus from the corporate rep for closing this case."))
                .NextDialogue().SetText(voice, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_li_4", "The bounty's yours. We'll take the body."));
            return shotDialogue;
        };
    }

    // Base record for Li's return visits (supply and finale).
    private static StoreClient CreateLiReturnClient(string identifier)
    {
        // Shared base for wanted6_supply and wanted6_finale: the wanted6 poster, plus the same
        // bounty, shot handling and arrest lines as CreateWanted6, and AddBasicDialog. Callers set
        // intent and dialogue and call CompleteClientCreation themselves.
        StoreClient storeClient = new StoreClient
        {
            identifier = identifier,
            wantedPosterId = "wanted6", // Same poster as the main Li record
            displayName = LocHelper.GetLocalizedClientName("name_li_bei_wen"),
            spriteName = "wanted6",
            clientFaction = "FACTION_LOWER_LEVEL",
        };
        storeClient.SetWanted(LI_FORMULA_NOTE_VALUE, LocHelper.GetLocalizedClientName("name_li_bei_wen"));
        SetupLiShot(storeClient);
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText("CLIENT", LocHelper.GetLocalizedDialogue("dialog_wanted6_arrest_client"))
            .NextDialogue().SetText("SEC", LocHelper.GetLocalizedDialogue("dialog_wanted6_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());
        storeClient.AddBasicDialog();
        return storeClient;
    }

    /// <summary>
    /// Builds wanted7: a seller with a 125 bounty and the BUTCHER_RETURN_WHOLESALE rate, whose food
    /// delivery grows with the day. A one-time plea intercepts the first report, and his second
    /// line depends on whether isJuanMet was set before this record was built.
    /// </summary>
    public static StoreClient CreateWanted7()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted7";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_lower_levels_worker");
        storeClient.spriteName = "wanted7";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.SELL;
        storeClient.SetWanted(125, LocHelper.GetLocalizedClientName("name_juan"));
        storeClient.SetWholesale(BUTCHER_RETURN_WHOLESALE);

        // Plea interception for initial meeting
        if (!PlayerStore.Instance.storeClientData.isJuanReportPleaDone)
        {
            // Installed only while isJuanReportPleaDone is false at creation. Running it sets the
            // flag and plays the plea. It then rewrites acceptDealDialogue (when present) and the
            // dismiss hook to play the thanks line, the same pattern as AddLiThanksOnLeave.
            storeClient.tryInterceptReport = () =>
            {
                PlayerStore.Instance.storeClientData.isJuanReportPleaDone = true;
                Dialogue pleaDialogue = new Dialogue();
                pleaDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted7_plea_1"))
                    .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted7_plea_2"));
                DialogUIManager.Instance.StartDialogue(pleaDialogue);

                string thanks = LocHelper.GetLocalizedDialogue("dialog_wanted7_plea_thanks");
                if (storeClient.acceptDealDialogue != null)
                {
                    storeClient.acceptDealDialogue.SetText("CLIENT", thanks);
                    storeClient.acceptDealDialogue.startAction += () => storeClient.tryInterceptDismiss = null;
                }
                storeClient.tryInterceptDismiss = () =>
                {
                    DialogUIManager.Instance.StartDialogue(new Dialogue().SetText(storeClient.displayName, thanks).SetEndAction(() =>
                    {
                        LeaveIfStillHere(storeClient);
                    }));
                    return true;
                };
                return true;
            };
        }

        // Chosen at creation. isJuanMet is only set when the first line starts, so the first visit
        // uses dialog_wanted7_2 and any record built afterwards uses the return line.
        string repeatDialogue = PlayerStore.Instance.storeClientData.isJuanMet ? LocHelper.GetLocalizedDialogue("dialog_wanted7_return_2") : LocHelper.GetLocalizedDialogue("dialog_wanted7_2");
        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted7_1")).SetStartAction(() =>
        {
            PlayerStore.Instance.storeClientData.isJuanMet = true;
        })
            .NextDialogue().SetText(storeClient.displayName, repeatDialogue).SetEndAction(() =>
            {
                // chance = 25 + dayCounter * 2, with no cap; day 10 gives 45. Meat, milk and juice
                // each get one guaranteed item and four independent rolls, so each kind yields 1
                // to 5 items.
                int chance = 25 + (StoreStation.Instance.dayCounter * 2);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_meat", false, true);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_milk", false, true);
                PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true);
                if (RNG.Roll(chance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_juice", false, true);
            });

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds wanted8's first visit: a food buyer with a 125 bounty and a budget of 125 plus
    /// RNG.GetRandomInt(0, 50). The first line records johnSmithMetDay once, and capture stores
    /// johnSmithReportedDay.
    /// </summary>
    public static StoreClient CreateWanted8()
    {
        // Setup client
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted8";
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_john_smith");
        storeClient.spriteName = "wanted8";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        // Wanted setup
        storeClient.SetWanted(125, LocHelper.GetLocalizedClientName("name_john_smith"));

        // Customer Blueprint setup
        storeClient.SetBudget(125 + RNG.GetRandomInt(0, 50));
        storeClient.clientBuyingTagList.Add("FOOD");

        // Dialogue setup
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_1")).SetStartAction(() =>
        {
            if (PlayerStore.Instance.storeClientData.johnSmithMetDay < 0)
            {
                PlayerStore.Instance.storeClientData.johnSmithMetDay = StoreStation.Instance.dayCounter;
            }
        })
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_5"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_6")).SetEndAction(() =>
            {

            });

        // Custom on arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted8_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted8_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        storeClient.onCaptureAction = () =>
        {
            PlayerStore.Instance.storeClientData.johnSmithReportedDay = StoreStation.Instance.dayCounter;
        };

        // Add basic still client dialog
        storeClient.AddBasicDialog();

        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // John's weekly food run; his budget grows with the day counter.
    public static StoreClient CreateWanted8Weekly()
    {
        // Weekly food-run record on the wanted8 poster. It has the same bounty, arrest dialogue
        // and capture-day key as the first wanted8 visit, plus a day-scaled budget that is quoted
        // in the second line.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted8_weekly";
        storeClient.wantedPosterId = "wanted8"; // Shares the John Smith poster
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_john_smith");
        storeClient.spriteName = "wanted8";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        storeClient.SetWanted(125, LocHelper.GetLocalizedClientName("name_john_smith"));

        // Budget = 125 + RNG.GetRandomInt(0, 50) + day * 4, using StoreStation.GetDayCounter
        // rather than the instance counter used elsewhere. On day 10 it starts at 165 plus the
        // random part.
        storeClient.SetBudget(125 + RNG.GetRandomInt(0, 50) + StoreStation.GetDayCounter() * 4);
        storeClient.clientBuyingTagList.Add("FOOD");

        // The budget is formatted into the second line at creation, so the line quotes the value
        // just set.
        storeClient.mainDialogue.SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_spacer_food_2", storeClient.GetBudget()));

        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted8_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted8_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        // Writes the same johnSmithReportedDay key as CreateWanted8, whereas wanted8_return has
        // its own key.
        storeClient.onCaptureAction = () =>
        {
            PlayerStore.Instance.storeClientData.johnSmithReportedDay = StoreStation.Instance.dayCounter;
        };

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // John comes back later and buys food again.
    public static StoreClient CreateWanted8Return()
    {
        // Return food buyer on the wanted8 poster. It has a lower base budget of 100 plus
        // RNG.GetRandomInt(0, 50), its own arrest opening line and its own capture-day key.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted8_return";
        storeClient.wantedPosterId = "wanted8"; // Shares the John Smith poster
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_john_smith");
        storeClient.spriteName = "wanted8";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.BUY;

        storeClient.SetWanted(125, LocHelper.GetLocalizedClientName("name_john_smith"));
        storeClient.SetBudget(100 + RNG.GetRandomInt(0, 50));
        storeClient.clientBuyingTagList.Add("FOOD");

        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_3"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_4"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_5"));

        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted8_return_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted8_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        storeClient.onCaptureAction = () =>
        {
            PlayerStore.Instance.storeClientData.johnSmithReturnReportedDay = StoreStation.Instance.dayCounter;
        };

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    // John, wanted as a vandal: he only talks, then leaves.
    public static StoreClient CreateWanted8Vandal()
    {
        // Talk-only vandal record on the wanted8 poster. SetWanted receives true as a third
        // argument, the three lines end with DismissCurrentClient(true), and no capture hook is
        // set.
        StoreClient storeClient = new StoreClient();
        storeClient.identifier = "wanted8_vandal";
        storeClient.wantedPosterId = "wanted8"; // Shares the John Smith poster
        storeClient.displayName = LocHelper.GetLocalizedClientName("name_john_smith");
        storeClient.spriteName = "wanted8";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE; // Talk only
        storeClient.SetWanted(125, LocHelper.GetLocalizedClientName("name_john_smith"), true);

        storeClient.mainDialogue
            .SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_vandal_1"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_vandal_2"))
            .NextDialogue().SetText(storeClient.displayName, LocHelper.GetLocalizedDialogue("dialog_wanted8_vandal_3")).SetEndAction(() =>
            {
                PlayerStore.Instance.DismissCurrentClient(true);
            });

        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted8_vandal_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted8_vandal_arrest_sec"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation();
        return storeClient;
    }

    /// <summary>
    /// Builds wanted9 on top of an inspection client from CreateInspectionClient(0, false). It
    /// keeps that client's display name and dialogue, but replaces identity, faction and arrest
    /// dialogue and adds a 300 bounty.
    /// </summary>
    public static StoreClient CreateWanted9()
    {
        StoreClient storeClient = StoreClientList.CreateInspectionClient(0, false);

        // Wanted setup: an inspection client who is actually the wanted Leroy.
        storeClient.identifier = "wanted9";
        storeClient.spriteName = "wanted9";
        storeClient.clientFaction = "FACTION_LOWER_LEVEL";
        // Both flags are forced on here, overriding whatever the inspection base set.
        storeClient.dismissable = true;
        storeClient.arrestable = true;
        storeClient.SetWanted(300, LocHelper.GetLocalizedClientName("name_leroy"));
        // Sets reputationPenalty to 0 for this record, whatever value the inspection base used.
        storeClient.reputationPenalty = 0;

        // With the impostor tell and the SEC VIP perk, he opens the inspection nervously.
        if (Difficulty.Rules.impostorTell && StoreReputation.IsPerkUnlocked("SEC_VIP"))
        {
            // Runs only with the impostorTell difficulty rule and the SEC_VIP perk. The base
            // inspection's last line is rebuilt with the same arguments and its text swapped for a
            // nervous slip, and mainDialogue is replaced by three new lines leading into it.
            // Otherwise the inspection base's dialogue stays as built.
            Dialogue revealLine = StoreClientDialogList.SecurityDialogInspectionLastLine(0, false);
            revealLine.SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted9_vip_last_open", "So, uh. Open your cargo hold and step aside. Quickly, before my shift... I mean, before the end of my shift."));
            storeClient.mainDialogue = new Dialogue();
            storeClient.mainDialogue.SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted9_vip_1", "Remain calm. Please. Remain... calm."))
                .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted9_vip_2", "This is a routine security inspection. A routine one. Very routine."))
                .NextDialogue().SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_wanted9_vip_3", "This one is... special. Orders from the top."))
                .SetNextDialogue(revealLine);
        }

        // Custom on arrest dialogue
        string line1KeyClient = "CLIENT";
        string line2KeySEC = "SEC";
        storeClient.customOnArrestDialogue = new Dialogue();
        storeClient.customOnArrestDialogue.SetText(line1KeyClient, LocHelper.GetLocalizedDialogue("dialog_wanted9_arrest_client"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted9_arrest_sec_1"))
            .NextDialogue().SetText(line2KeySEC, LocHelper.GetLocalizedDialogue("dialog_wanted9_arrest_sec_2"))
            .SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());

        return storeClient;
    }
}
