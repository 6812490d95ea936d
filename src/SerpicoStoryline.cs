/*
 * Runs a multi-day story arc off the store's day counter. HandleDay compares the current day
 * against a chain of derived day properties and queues scripted clients or news events for that
 * day. All progress lives in the shared StoreClientData read through Data (letter delivered,
 * reported, food kcal, extra days, document choice), so each check re-reads the stored state.
 * Being reported stops the arc after the first five visits. After the letter, later steps run only
 * once it has been delivered and the kcal threshold is met, either through food the player leaves
 * on the Dumping Ground (counted on leaving) or through paying Georgio or calling in a favor. The
 * concluding client offers one of three item rewards and, unless the Security choice was made,
 * carries a bounty and can be reported or shot.
 */
using System.Linq;
using UnityEngine;

public static class SerpicoStoryline
{
    /// <summary>
    /// IsFed compares the stored kcal against this threshold, Georgio's delivery writes it
    /// directly, and the night log caps its progress figure at it.
    /// </summary>
    public const int FOOD_KCAL_NEEDED = 2000;
    /// <summary>
    /// The same amount is set as the bounty on a wanted conclusion client and quoted by the
    /// returning officer.
    /// </summary>
    public const int BOUNTY_RAISED = 600;
    /// <summary>
    /// Added to the chosen faction's reputation when the conclusion dialogue starts.
    /// </summary>
    public const int REPUTATION_REWARD = 12;
    public const int GEORGIO_FOOD_PRICE = 150;
    /// <summary>
    /// Lower Levels reputation needed to enable the favor choice in Georgio's offer; the favor does
    /// not spend it.
    /// </summary>
    public const int GEORGIO_FOOD_LL_REP_REQUIRED = 40;
    public const int CONCLUSION_BETRAYAL_NET = 15;

    /// <summary>
    /// Values held in serpicoDocumentChoice. Only REVOLUTION, BLACK_MARKET and SECURITY lead to a
    /// conclusion visit, and REPORTED overwrites the choice when the conclusion client is captured.
    /// </summary>
    public const int CHOICE_NONE = 0;
    public const int CHOICE_REVOLUTION = 1;
    public const int CHOICE_BLACK_MARKET = 2;
    public const int CHOICE_SECURITY = 3;
    public const int CHOICE_REPORTED = 4;

    /// <summary>
    /// Throttles TickDumpingGround so the ground is summed at most once every half second.
    /// </summary>
    private const float FOOD_CHECK_INTERVAL = 0.5f;
    /// <summary>
    /// Static and not saved; OnArriveDumpingGround resets it to 0 so the first tick after arriving
    /// checks at once.
    /// </summary>
    private static float nextFoodCheck;
    /// <summary>
    /// Once set, TickDumpingGround stops checking until the next arrival, so the notification shows
    /// once per visit.
    /// </summary>
    private static bool enoughFoodNotified;

    // Test mode: every gap between story days shrinks to one night.
    private static StoreClientData Data => PlayerStore.GetStoreClientData();

    /// <summary>
    /// Only a start day above zero enables test mode; TestMode("off") writes -1 to disable it.
    /// </summary>
    public static bool IsTestMode => Data.serpicoTestStartDay > 0;

    private static int StartDay => IsTestMode ? Data.serpicoTestStartDay : StorylineSchedule.StartDay("serpico");
    /// <summary>
    /// Normal gaps collapse to one day in test mode.
    /// </summary>
    private static int Gap(int normal) => IsTestMode ? 1 : normal;

    /// <summary>
    /// Worked schedule for a normal start day S with no extra days: Serpico1 S, Serpico3 S+2,
    /// Serpico4 S+3, Serpico5 S+5, Serpico6 S+6, letter S+8, outcome S+11, officer S+12, document
    /// S+14, news S+15, conclusion S+17. For a test start T: T, T+1, T+2, T+3, T+4, T+5, T+6, T+6,
    /// T+7, T+8, T+8.
    /// </summary>
    public static int Serpico1Day => StartDay;
    public static int Serpico3Day => Serpico1Day + Gap(2);
    public static int Serpico4Day => Serpico3Day + Gap(1);
    public static int Serpico5Day => Serpico4Day + Gap(2);
    public static int Serpico6Day => Serpico5Day + Gap(1);
    public static int LetterDay => Serpico6Day + Gap(2);
    /// <summary>
    /// Every extra day granted for partial food adds one night here, which pushes OutcomeFoodDay
    /// and all later days back by one.
    /// </summary>
    public static int FoodNights => (IsTestMode ? 1 : 3) + Data.serpicoFoodExtraDays;
    public static int OutcomeFoodDay => LetterDay + FoodNights;
    /// <summary>
    /// In test mode the officer comes on the outcome day itself instead of the day after.
    /// </summary>
    public static int OfficerDay => IsTestMode ? OutcomeFoodDay : OutcomeFoodDay + 1;
    public static int DocumentDay => OfficerDay + Gap(2);
    public static int DocumentNewsDay => DocumentDay + 1;
    /// <summary>
    /// In test mode this matches DocumentNewsDay, so the news and the conclusion share a day.
    /// </summary>
    public static int ConclusionDay => DocumentDay + Gap(3);

    /// <summary>
    /// Each step is a separate equality test against the given day, so several steps can fire on
    /// one call when days coincide, as they do in test mode.
    /// </summary>
    public static void HandleDay(StoreClientManager manager, int day)
    {
        if (day == Serpico1Day) manager.AddClient(StoreClientUniqueList.Serpico1());
        if (day == Serpico3Day) manager.AddClient(StoreClientUniqueList.Serpico3());
        if (day == Serpico4Day) manager.AddClient(StoreClientUniqueList.Serpico4());
        if (day == Serpico5Day) manager.AddClient(StoreClientUniqueList.Serpico5());
        if (day == Serpico6Day) manager.AddClient(StoreClientUniqueList.Serpico6());

        var data = Data;
        // The first five visits above are queued even after a report; everything below is not.
        if (IsReported()) return;

        // --- Georgio's letter, and whether Serpico was fed ---
        if (day == LetterDay) manager.AddClient(CreateGeorgioLetter());
        // serpicoLetterDelivered is set by the letter client's start action, so later steps wait
        // until that dialogue has actually begun.
        if (!data.serpicoLetterDelivered) return;
        // The death news is checked only on the outcome day. IsFoodWindowOpen closes on that same
        // day, so food can no longer change the result.
        if (day == OutcomeFoodDay && !IsFed()) StoreStation.Instance.storeEventManager.ActivateEvent(CreateDeathNews(), false, false);

        // An unfed arc ends here for good, because no food is counted after the window closes.
        if (!IsFed()) return;

        // --- the Officer comes back, then the document, then the news about it ---
        if (day == OfficerDay) manager.AddClient(CreateOfficerReturn());
        if (day == DocumentDay) manager.AddClient(StoreClientUniqueList.Serpico7());
        // Only the revolution and security choices publish news; the black market choice has none.
        if (day == DocumentNewsDay)
        {
            if (data.serpicoDocumentChoice == CHOICE_REVOLUTION) StoreStation.Instance.storeEventManager.ActivateEvent(CreateRevolutionNews(), false, false);
            if (data.serpicoDocumentChoice == CHOICE_SECURITY) StoreStation.Instance.storeEventManager.ActivateEvent(CreateSecurityNews(), false, false);
        }

        // --- the conclusion ---
        if (day == ConclusionDay && IsConcludingChoice(data.serpicoDocumentChoice))
            manager.AddClient(CreateConclusion(data.serpicoDocumentChoice));
    }

    /// <summary>Console entry point: "on" restarts the storyline from tomorrow in test mode; "off" returns to the normal schedule.</summary>
    public static string TestMode(string mode = "on")
    {
        // Data and the day counter both need a loaded game.
        if (PlayerStore.Instance == null || StoreStation.Instance == null) return "Load a game first.";
        var data = Data;
        if (mode == "off")
        {
            // Turning test mode off leaves progress as it is; only turning it on resets it.
            data.serpicoTestStartDay = -1;
            return $"Serpico test mode off: normal days from day {StorylineSchedule.StartDay("serpico")}.";
        }
        // Starting tomorrow means the next HandleDay call meets Serpico1Day.
        data.serpicoTestStartDay = StoreStation.Instance.dayCounter + 1;
        // Clears earlier flags, such as a delivered letter or a report, that would otherwise gate
        // the new run.
        ResetProgress();
        // The properties are read after the new start day is stored, so the message lists the
        // compressed schedule.
        return $"Serpico test mode on, progress reset. Days: Serpico1 {Serpico1Day}, Serpico3 {Serpico3Day}, Serpico4 {Serpico4Day}, officer warning {Serpico5Day}, flees {Serpico6Day}, Georgio's letter {LetterDay} (food that night), dead or saved {OutcomeFoodDay}, officer back {OfficerDay}, document {DocumentDay}, article {DocumentNewsDay}, ending {ConclusionDay}.";
    }

    /// <summary>
    /// The kcal total accumulates across every counted visit, so partial amounts add up to the
    /// threshold.
    /// </summary>
    public static bool IsFed() => Data.serpicoFoodKcal >= FOOD_KCAL_NEEDED;

    public static bool IsReported()
    {
        if (Data.serpicoReported) return true;
        // A wantedStatus entry for "serpico6" equal to 1 counts as reported even when the flag is
        // false; a null dictionary or a missing key does not.
        return PlayerStore.Instance.wantedStatus != null &&
               PlayerStore.Instance.wantedStatus.TryGetValue("serpico6", out int status) && status == 1;
    }

    private static bool IsConcludingChoice(int choice) => choice == CHOICE_REVOLUTION || choice == CHOICE_BLACK_MARKET || choice == CHOICE_SECURITY;

    // --- The food: items left on the Dumping Ground, counted when the player leaves it. ---

    public static bool IsFoodWindowOpen()
    {
        var data = Data;
        // The window stays closed before the letter is delivered, after a report and once the
        // threshold is met.
        if (IsReported() || !data.serpicoLetterDelivered || IsFed()) return false;
        int day = StoreStation.Instance.dayCounter;
        // Example with letter day L and three food nights: open on L, L+1 and L+2, closed on L+3,
        // which is OutcomeFoodDay.
        return day >= LetterDay && day < LetterDay + FoodNights;
    }

    /// <summary>
    /// Walks every descendant GameItem under the ground, so food in nested containers counts too.
    /// Each item adds its calorie tag times its unit count, with counts below 1 treated as 1: a 250
    /// kcal item with 3 units adds 750, and with 0 units it adds 250.
    /// </summary>
    private static int GetFoodKcalOn(GameInventory ground)
    {
        int total = 0;
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(ground))
        {
            if (item.IsGameItemType("FOOD") && item.IsTag("CALORIE_VALUE_TAG"))
                total += item.GetTagReadonly("CALORIE_VALUE_TAG").GetInt() * Mathf.Max(1, item.unitCount);
        }
        return total;
    }

    /// <summary>
    /// Resetting both fields lets the first tick check at once and allows the notification again on
    /// each visit.
    /// </summary>
    public static void OnArriveDumpingGround()
    {
        nextFoodCheck = 0f;
        enoughFoodNotified = false;
    }

    public static void TickDumpingGround(GameInventory ground)
    {
        // The cheap flag, null and time checks come first, so the food window and the ground scan
        // are skipped on most frames.
        if (enoughFoodNotified || ground == null || Time.time < nextFoodCheck || !IsFoodWindowOpen()) return;
        // The next check is scheduled only after the guards pass.
        nextFoodCheck = Time.time + FOOD_CHECK_INTERVAL;
        // Only notifies; nothing is stored until the player leaves. Example: 1200 kcal stored plus
        // 800 on the ground reaches 2000 and triggers it.
        if (Data.serpicoFoodKcal + GetFoodKcalOn(ground) < FOOD_KCAL_NEEDED) return;
        enoughFoodNotified = true;
        StoreUIManager.Instance.Notify(LocHelper.GetLocalizedMechanic("mech_notify_serpico_food_enough"), "default");
    }

    public static void OnLeaveDumpingGround(GameInventory ground)
    {
        if (ground == null || !IsFoodWindowOpen()) return;
        int kcal = GetFoodKcalOn(ground);
        // When nothing edible is left, no log entry is written and no extra day is granted.
        if (kcal <= 0) return;

        var data = Data;
        data.serpicoFoodKcal += kcal;
        // The log shows this visit's kcal and progress capped at the threshold. Example: 1500
        // stored plus 900 left logs 900 and 2000 of 2000.
        string entry = LocHelper.GetLocalizedMechanic("mech_nightlog_serpico_food", kcal, Mathf.Min(data.serpicoFoodKcal, FOOD_KCAL_NEEDED), FOOD_KCAL_NEEDED);
        // Reaching the threshold gives a colored log and ends the method without an extra day.
        if (IsFed())
        {
            PlayerStore.Instance.AddNightLog(entry, "5c6f46"); // sage
            return;
        }
        PlayerStore.Instance.AddNightLog(entry);
        // Partial food buys one extra day, at most once per day.
        int today = StoreStation.Instance.dayCounter;
        // serpicoFoodExtraDayLastDay limits the extra day to one per day. ResetProgress sets it to
        // -1 so that day 0 can still grant one.
        if (data.serpicoFoodExtraDayLastDay != today)
        {
            data.serpicoFoodExtraDayLastDay = today;
            data.serpicoFoodExtraDays++;
        }
        // Read after the increment. Example: letter day 10 with 3+1 food nights gives outcome day
        // 14; leaving on day 10 reports 14 - 11 = 3 nights.
        int nightsLeft = OutcomeFoodDay - (StoreStation.Instance.dayCounter + 1);
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault("mech_nightlog_serpico_food_extra_day", "The food buys Serpico one more day. Nights left to bring the rest: {0}", nightsLeft));
    }

    // --- Clients, text and rewards ---

    private static StoreClient CreateGeorgioLetter()
    {
        var client = new StoreClient();
        client.identifier = "georgioSerpicoLetter";
        client.nonShootable = true;
        client.displayName = LocHelper.GetLocalizedClientName("name_georgio");
        client.spriteName = "george";
        StoreClientFactionSetup.InitScav(client);
        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        string name = client.displayName;
        int price = GEORGIO_FOOD_PRICE;
        // Evaluated when the client is built, so the wording is fixed for that visit.
        bool cannotGo = CannotReachDumpingGround();
        var offer = client.mainDialogue
            .SetStartAction(() =>
            {
                var d = Data;
                // Guards against a second letter and a second flag write if the dialogue starts
                // again.
                if (d.serpicoLetterDelivered) return;
                d.serpicoLetterDelivered = true;
                PlayerStore.Instance.AddDirectSellingItemToTableMiddle(CreateLetter(), isOwend: true);
            })
            .SetText(name, LocHelper.GetLocalizedDialogue("dialog_georgio_serpico_letter_1"))
            .NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_georgio_serpico_letter_2"))
            .NextDialogue().SetText(name, LocHelper.GetLocalizedDialogue("dialog_georgio_serpico_letter_3"));
        // Both branches below link to this node, which carries the three choices.
        var offerDialogue = new Dialogue();
        if (cannotGo)
        {
            offerDialogue.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_unable_3", "For {0} Credits, Georgio drops them off for you. Otherwise, Georgio fears the young man will not make it.", price));
            offer.NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_unable_1", "Hmm... but Georgio hears you cannot go to the Dumping Ground these days.")).NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_unable_2", "No worries! Georgio happens to have a crate of Nutrifruits.")).SetNextDialogue(offerDialogue);
        }
        else
        {
            offerDialogue.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_offer_2", "For {0} Credits, Georgio drops them off for you. You do not have to bring a single bite!", price));
            offer.NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_offer_1", "The young man is very hungry, yes? Georgio happens to have a crate of Nutrifruits.")).SetNextDialogue(offerDialogue);
        }
        var lineAccept = new Dialogue().SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_assist_choice_accept", price));
        var lineDecline = new Dialogue().SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_decline"));
        // The pay choice is enabled only when cash covers the price. Payment happens in the end
        // action of Georgio's first reply, and the client leaves after the second.
        offerDialogue.AddChoice(DirectoryMaster.Item("$", true), "no choice", "", lineAccept,
            () => lineAccept.NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_accept_1", "Excellent! The young man will eat like a king tonight.")).SetEndAction(() =>
            {
                // Cash and fed state are checked again when the charge is made.
                PayGeorgioForFood(price);
            }).NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_accept_2", "A friend of yours is a friend of Georgio!")).SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave(1f);
            }),
            () => PlayerStore.Instance.GetCash() >= price);
        var lineFavor = new Dialogue().SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_favor_choice", "[Call in a favor ({0} Lower Levels rep+)]", GEORGIO_FOOD_LL_REP_REQUIRED));
        // The favor is enabled at or above the Lower Levels reputation requirement and costs
        // neither cash nor reputation.
        offerDialogue.AddChoice(DirectoryMaster.Item("$", true), "no choice", "", lineFavor,
            () => lineFavor.NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_favor_1", "For a friend of the Lower Levels? Say no more.")).SetEndAction(() =>
            {
                DeliverGeorgioFood();
                DialogUIManager.Instance.CurrentClientLeave(1f);
            }),
            () => StoreReputation.GetLLReputation() >= GEORGIO_FOOD_LL_REP_REQUIRED);
        // Declining leaves feeding to the player; the reply matches the cannotGo wording chosen
        // above.
        offerDialogue.AddChoice(DirectoryMaster.Item("$", true), "no choice", "", lineDecline,
            () => lineDecline.NextDialogue().SetText(name, cannotGo ? LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_unable_decline", "Georgio understands. Let us hope the young man finds food on his own.") : LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_georgio_serpico_food_decline", "No problem, my friend. Georgio trusts you to feed him yourself.")).SetEndAction(() =>
            {
                DialogUIManager.Instance.CurrentClientLeave(1f);
            }),
            null);
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>
    /// Either condition makes Georgio open with the "cannot go" lines.
    /// </summary>
    private static bool CannotReachDumpingGround() => StartingPerk.IsMaimed() || HealthData.IsSeriouslyWounded();

    private static void PayGeorgioForFood(int price)
    {
        // If Serpico is already fed or cash has fallen below the price, nothing is charged or
        // delivered.
        if (IsFed() || PlayerStore.Instance.GetCash() < price) return;
        PlayerStore.Instance.ModCash(-price, playSound: true);
        DeliverGeorgioFood();
    }

    private static void DeliverGeorgioFood()
    {
        // Checking here keeps the favor path from writing the log twice.
        if (IsFed()) return; // paid, but the player fed him in person meanwhile
        var data = Data;
        // Sets the total to the threshold instead of adding to it, so any earlier partial food
        // simply becomes enough.
        data.serpicoFoodKcal = FOOD_KCAL_NEEDED;
        PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault("mech_nightlog_serpico_food_georgio", "Georgio left a crate of Nutrifruits for Serpico at the Dumping Ground."), "5c6f46");
    }

    /// <summary>
    /// The letter quotes the threshold and FoodNights as they stand when the dialogue starts.
    /// </summary>
    private static GameItem CreateLetter() => PreBuiltItemHelper.CreateHandnote(
        LocHelper.GetLocalizedMechanic("note_serpico_letter_body_1") + "\n" + LocHelper.GetLocalizedMechanic("note_serpico_letter_body_2") + "\n" + LocHelper.GetLocalizedMechanic("note_serpico_letter_body_3", FOOD_KCAL_NEEDED) + "\n" + LocHelper.GetLocalizedMechanic("note_serpico_letter_body_4", FoodNights),
        "", LocHelper.GetLocalizedClientName("name_serpico"), 2);

    /// <summary>
    /// A one-off Security visit that quotes the raised bounty and then leaves; it cannot be
    /// arrested.
    /// </summary>
    private static StoreClient CreateOfficerReturn()
    {
        var client = new StoreClient();
        client.identifier = "serpicoOfficerReturn";
        client.displayName = LocHelper.GetLocalizedClientName("name_security_officer");
        client.spriteName = SpriteDict.GetRandomSecSpriteName();
        StoreClientFactionSetup.InitSecurity(client);
        client.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        client.arrestable = false;

        client.mainDialogue
            .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_officer_return_1"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_officer_return_2"))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_officer_return_3", BOUNTY_RAISED))
            .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_officer_return_4"))
            .SetEndAction(() => DialogUIManager.Instance.CurrentClientLeave(1f));
        client.CompleteClientCreation();
        return client;
    }

    // --- Serpico's conclusion day. Unless he sided with Security, he becomes a wanted man
    // who can be reported or shot. ---

    private static StoreClient CreateConclusion(int choice)
    {
        var client = new StoreClient();
        client.identifier = "serpicoConclusion";
        client.displayName = LocHelper.GetLocalizedClientName("name_serpico");
        // Only the Security ending is neither wanted nor shootable.
        bool wanted = choice != CHOICE_SECURITY;
        client.nonShootable = !wanted;
        client.arrestable = wanted;

        Dialogue offer;
        if (choice == CHOICE_REVOLUTION)
        {
            client.spriteName = "serpico_rev";
            StoreClientFactionSetup.InitRev(client);
            // The reputation reward is applied when the dialogue starts, before any reward is
            // picked.
            offer = client.mainDialogue.SetStartAction(() => { StoreReputation.ModRevReputation(REPUTATION_REWARD); })
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_rev_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_rev_2"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_rev_3"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_rev_4"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_rev_5"));
        }
        else if (choice == CHOICE_SECURITY)
        {
            client.spriteName = "serpico";
            StoreClientFactionSetup.InitSecurity(client);
            offer = client.mainDialogue.SetStartAction(() => { StoreReputation.ModSecReputation(REPUTATION_REWARD); })
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_sec_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_sec_2"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_sec_3"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_sec_4"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_sec_5"));
        }
        else
        {
            client.spriteName = "serpico_scav";
            StoreClientFactionSetup.InitLowerLevelCitizen(client);
            offer = client.mainDialogue.SetStartAction(() => { StoreReputation.ModBMReputation(REPUTATION_REWARD); })
                .SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_1"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_2"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_3"))
                .NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_4"));
        }

        // Free choice among three bundles: one large storage bay, four expansion kits or two
        // current converters.
        var reward = BarterOfferList.CreateFreeRewardChoice(LocHelper.GetLocalizedUI("ui_serpico_reward_body"), new System.Action[] { () => AddReward("storage_bay_large", 1), () => AddReward("module_bay_expansion_kit", 4), () => AddReward("current_converter", 2) });
        // Set before the dialogue runs, so client.barterOffer is filled when the end action below
        // fires.
        client.SetBarterOffer(reward);
        // Each branch's last node leads here, where the barter offer opens at the end of the line.
        offer.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_5")).SetEndAction(() => client.barterOffer.InstanciateOffer());
        client.acceptDealDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_accept"));
        client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_done")).SetEndAction(() => DialogUIManager.Instance.CurrentClientLeave(1f));
        client.repeatDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_serpico_end_bm_5"));

        if (wanted) SetupConclusionWanted(client, choice);
        client.CompleteClientCreation();
        return client;
    }

    /// <summary>Makes the client shootable; a shot counts as a capture.</summary>
    public static void SetupShootable(StoreClient storeClient)
    {
        storeClient.nonShootable = false;
        storeClient.holsterResumesDialogue = true;
        storeClient.unholsterDialogue = () => new Dialogue().SetText("CLIENT", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_gun_drawn", "Woah, what's going on? Put that thing away!"));
        storeClient.shotCountsAsCapture = true;
        // A method group, so each shot builds a fresh dialogue.
        storeClient.shotCaptureDialogue = CreateShotDialogue;
    }

    /// <summary>What Security says after Serpico has been shot.</summary>
    private static Dialogue CreateShotDialogue()
    {
        var sec = "SEC";
        var dialogue = new Dialogue();
        dialogue.SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_serpico_1", "<i>*turns the body over*</i> Hold on. Cadet Serpico."))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_serpico_2", "<i>*chuckles*</i> The kid who couldn't keep his mouth shut. The boys are going to love this."))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_serpico_3", "Now, strictly speaking, that gun of yours is for Augs only."))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_serpico_4", "But between us? You just saved the department a lot of paperwork."))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "sec_shoot_serpico_5", "We'll write it up as a capture. The bounty's yours."));
        return dialogue;
    }

    private static void SetupConclusionWanted(StoreClient storeClient, int choice)
    {
        storeClient.SetWanted(BOUNTY_RAISED, "", isStealthWanted: false);
        // The general report penalty is turned off; onCaptureAction applies its own penalty
        // instead.
        storeClient.reportDegradesFaction = false;
        storeClient.onCaptureAction = () =>
        {
            // Overwrites the stored choice with CHOICE_REPORTED, which IsConcludingChoice rejects.
            Data.serpicoDocumentChoice = CHOICE_REPORTED;
            // Betraying him costs standing with the faction he sided with.
            int shiftFactionReputation = -27;
            if (choice == CHOICE_REVOLUTION) StoreReputation.ModRevReputation(shiftFactionReputation);
            else StoreReputation.ModBMReputation(shiftFactionReputation);
        };
        // Built once here and reused as the custom arrest scene.
        storeClient.customOnArrestDialogue = CreateConclusionArrestDialogue(storeClient, choice);
        SetupShootable(storeClient);
    }

    /// <summary>The scene played when Serpico is reported on his conclusion day.</summary>
    private static Dialogue CreateConclusionArrestDialogue(StoreClient storeClient, int choice)
    {
        string name = storeClient.displayName;
        string sec = "SEC";
        var cl = new Dialogue();
        // Holds the last node of the branch lines, where the shared lines attach.
        Dialogue firstSecLine;
        string secKicker;
        if (choice == CHOICE_REVOLUTION)
        {
            firstSecLine = cl.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_rev_arrest_client_1", "Wait. You're reporting me? Now?"))
                .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_rev_arrest_sec_1", "Well, look who it is. The cadet turned Revolutionary."))
                .NextDialogue().SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_rev_arrest_client_2", "It's already out there. Every name. Arresting me changes nothing."))
                .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_rev_arrest_sec_2", "Who said anything about arresting?"));
            secKicker = LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_rev_arrest_sec_3", "Let's get him bagged.");
        }
        else
        {
            firstSecLine = cl.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_bm_arrest_client_1", "No... We were leaving tonight. My family is waiting at the docks."))
                .NextDialogue().SetText(sec, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_bm_arrest_sec_1", "Then they'll wait a long time."));
            secKicker = LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_serpico_end_bm_arrest_sec_2", "Good call, Citizen. One less loose end.");
        }
        firstSecLine.NextDialogue().SetText(sec, LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_1"))
            .SetStartAction(() => AudioManager.Instance.Play2("pistol_burst"))
            .SetEndAction(() => StoreUIManager.Instance.clientGameObject.gameObject.SetActive(false))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_2"))
            .NextDialogue().SetText(sec, LocHelper.GetLocalizedDialogue("dialog_serpico6_arrest_sec_3"))
            .NextDialogue().SetText(sec, secKicker).SetEndAction(() => StoreUIManager.Instance.OnArrestDialoguePlayed());
        return cl;
    }

    /// <summary>
    /// Adds count separate shabby items to the table middle, not owned.
    /// </summary>
    private static void AddReward(string id, int count)
    {
        for (int i = 0; i < count; i++) PlayerStore.Instance.AddDirectSellingItemToTableMiddle(ItemFeatureHelper.SetShabby(DirectoryMaster.Item(id)), isOwend: false);
    }

    /// <summary>
    /// Builds a one-day cosmetic news event across all areas, with the display name equal to the
    /// news name.
    /// </summary>
    private static StoreEvent CreateNews(string id, string newsName, string newsDescription)
    {
        var ev = new StoreEvent { identifier = id, newsName = newsName };
        ev.displayName = ev.newsName;
        ev.newsDescription = newsDescription;
        ev.duration = 1;
        ev.importance = 4;
        ev.eventArea = StoreEvent.EventArea.ALL;
        ev.eventType = StoreEvent.EventType.COSMETIC;
        return ev;
    }

    private static StoreEvent CreateDeathNews() => CreateNews("serpicoFoundDead", LocHelper.GetLocalizedMechanic("event_serpico_dead_news"), LocHelper.GetLocalizedMechanic("event_serpico_dead_desc"));

    private static StoreEvent CreateRevolutionNews() => CreateNews("serpicoEvidencePublished", LocHelper.GetLocalizedMechanic("event_serpico_rev_news"), LocHelper.GetLocalizedMechanic("event_serpico_rev_desc"));

    private static StoreEvent CreateSecurityNews() => CreateNews("serpicoEvidenceInvestigation", LocHelper.GetLocalizedMechanic("event_serpico_sec_news"), LocHelper.GetLocalizedMechanic("event_serpico_sec_desc"));

    /// <summary>
    /// These wrappers expose the private builders for testing without touching progress.
    /// </summary>
    public static StoreClient DebugGeorgioLetter() => CreateGeorgioLetter();
    public static StoreClient DebugOfficerReturn() => CreateOfficerReturn();
    public static StoreClient DebugConclusion(int choice) => CreateConclusion(choice);

    // --- Debug / test helpers ---

    public static void DebugDeathNews() => StoreStation.Instance.storeEventManager.ActivateEvent(CreateDeathNews(), false, false);

    public static void DebugRevolutionNews() => StoreStation.Instance.storeEventManager.ActivateEvent(CreateRevolutionNews(), false, false);

    public static void DebugSecurityNews() => StoreStation.Instance.storeEventManager.ActivateEvent(CreateSecurityNews(), false, false);

    /// <summary>
    /// Meets the threshold like Georgio's delivery, but without writing a night log.
    /// </summary>
    public static void DebugFeed()
    {
        var data = Data;
        data.serpicoFoodKcal = FOOD_KCAL_NEEDED;
    }

    /// <summary>
    /// Clears every saved field of the arc and removes the three wanted entries, so IsReported
    /// stops reading true through wantedStatus. serpicoTestStartDay stays as it is.
    /// </summary>
    public static void ResetProgress()
    {
        var data = Data;
        data.serpicoReported = false;
        data.serpicoLetterDelivered = false;
        data.serpicoFoodKcal = 0;
        data.serpicoFoodExtraDays = 0;
        // -1 matches no day, so the first partial delivery on any day, day 0 included, grants its
        // extra day.
        data.serpicoFoodExtraDayLastDay = -1;
        data.serpicoDocumentChoice = CHOICE_NONE;
        if (PlayerStore.Instance.wantedStatus != null)
        {
            PlayerStore.Instance.wantedStatus.Remove("serpico6");
            PlayerStore.Instance.wantedStatus.Remove("serpico7");
            PlayerStore.Instance.wantedStatus.Remove("serpicoConclusion");
        }
    }
}
