/*
 * Runs a scripted story arc around one recurring client and a Republic operative. All progress
 * lives as day stamps and flags in PlayerStore.Instance.storeClientData, where a day of -1 means
 * the event has not happened yet. The daily hooks OnMorning, OnNight and OnLeaveStore, together
 * with QueueVisits, read those stamps to hand over a locker, collect it, plant a bomb, give a
 * thank-you gift and queue the operative's visits. The transmitter item joins the branches: hidden
 * in a collected locker it records a capture, and dropped on a counter during one of her visits it
 * starts a reveal dialogue that runs a donation trap. Shooting her through the hooks from
 * SetupLouShootable starts both the locker path and the operative's shot-path introduction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Apart from isRevealScheduled, this class holds no state of its own; every decision is re-read
/// from storeClientData, so the methods can be called in any session order.
/// </summary>
public static class LouOperativeHelper
{
    public const string TRANSMITTER_ID = "republic_transmitter";
    public const string ETCHED_ROUND_ID = "lou_etched_round";
    public const string LOCKER_TAG = "LOU_LOCKER_TAG";
    public const string LOCKER_ID = "lou_locker";
    public const int LOCKER_WIDTH = 10;
    public const int LOCKER_HEIGHT = 7;
    public const string WANTED5_POSTER_ID = "wanted5";
    /// <summary>
    /// OPERATIVE_ADVANCE is paid only on the shot path, when the transmitter is handed over.
    /// OPERATIVE_REWARD is paid at most once, by PayReward.
    /// </summary>
    public const int OPERATIVE_ADVANCE = 750;
    public const int OPERATIVE_REWARD = 750;
    /// <summary>
    /// The trap compares the summed negotiated value of the items handed to her against this
    /// number. Any shortfall is asked for in Credits.
    /// </summary>
    public const int TRAP_VALUE = 500;
    /// <summary>
    /// LOCKER_DELAY passes through StoreClientData.LouDelay in two places: the wait after she is
    /// shot before the locker arrives, and the deadline after the locker is given. LOCKER_NIGHTS is
    /// only shown in the letter text.
    /// </summary>
    public const int LOCKER_DELAY = 3;
    public const int LOCKER_NIGHTS = 3;
    /// <summary>
    /// These two delays pass through StoreClientData.LouDelay. THANK_YOU_GRACE is added as a raw
    /// number of days.
    /// </summary>
    public const int QUESTIONING_DELAY = 2;
    public const int THANK_YOU_DELAY = 2;
    public const int THANK_YOU_GRACE = 3;
    /// <summary>
    /// This amount is subtracted from security reputation once, in the trap-failed visit, and is
    /// guarded by isLouOperativeSuspicionApplied.
    /// </summary>
    public const int SEC_SUSPICION_PENALTY = 12;
    public const string OPERATIVE_SPRITE = "maleMerc3";

    /// <summary>
    /// These are the client identifiers that CurrentLouVisit treats as one of her visits. A
    /// transmitter dropped while any other client is present triggers nothing.
    /// </summary>
    private static readonly HashSet<string> LOU_VISIT_IDS = new HashSet<string>()
    {"wanted5", "wanted5morning", "louBombVisit", "louBoxDrop", "louBoxCollect", "louDisguise", "louDemandCollect"};

    /// <summary>
    /// This is an in-memory guard and is not part of storeClientData. It is true only while the 0.3
    /// s reveal coroutine is pending, so several drops in quick succession schedule a single
    /// reveal.
    /// </summary>
    private static bool isRevealScheduled = false;

    /// <summary>
    /// Integer division truncates, so a demand value of 1501 gives 750.
    /// </summary>
    public static int GetLockerValue()
    {
        return StoreClientData.GetLouDemandValue()/2;
    }

    /// <summary>
    /// Returns true once any of the three endings (shot, captured, revealed) has a day stamp.
    /// </summary>
    public static bool IsLouGamesStopped()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        return (data.louShotDay >= 0 || data.louCapturedDay >= 0
            || data.louRevealDay >= 0);
    }

    public static bool IsOperativeMet()
    {
        return (PlayerStore.Instance.storeClientData.louOperativeMetDay >= 0);
    }

    /// <summary>
    /// The locker path counts as closed once she is captured, the locker is paid, or it was judged
    /// short. When it is closed, collection, the tooltip and the reissue all stop.
    /// </summary>
    private static bool IsLockerResolved(StoreClientData data)
    {
        return (data.louCapturedDay >= 0 || data.louLockerPaidDay >= 0
            || data.isLouLockerShort);
    }

    private static string LouName()
    {
        return LocHelper.GetLocalizedClientName("name_lou");
    }

    /// <summary>
    /// Falls back to a localized default when the player name is null or empty, so the etched-round
    /// text never formats an empty name.
    /// </summary>
    private static string PlayerName()
    {
        string name = PlayerStore.Instance.playerName;
        if (!string.IsNullOrEmpty(name))
        {
            return name;
        }
        return LocHelper.GetLocalizedUIOrDefault("ui_lou_player_name_fallback", "Shopkeeper");
    }

    /// <summary>
    /// Builds the transmitter as a zero-value item. The slot hook fires each time the item is added
    /// to a slot, and OnTransmitterMoved then filters for counters during her visit.
    /// </summary>
    public static GameItem CreateTransmitter()
    {
        GameItem item = ItemDirectory.CreateEmptyItem().SetSpriteAndShape("Items/items_misc", TRANSMITTER_ID);
        item.name = LocHelper.GetLocalizedOrDefault("Item", "item_republic_transmitter_name", "Republic Transmitter");
        item.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_republic_transmitter_desc", "A tiny transmitter given to you by the Republic Operative.");
        item.flavorText = LocHelper.GetLocalizedOrDefault("Item", "item_republic_transmitter_flavor", "Hide it in something Lou takes away with her.");
        item.unitValue = 0;
        item.EnableTag("IMPORTANT_TAG", false);
        item.EnableTag("NOT_FOR_RESALE", false);
        item.onSlotAddItemFunc += delegate (GameItem self, GameInventory inventory, SlotMarker _)
        {
            OnTransmitterMoved(inventory);
        };
        return item;
    }

    /// <summary>
    /// Mutates and returns the same round. Its flavor text formats the player name into {0} at the
    /// moment this runs.
    /// </summary>
    public static GameItem InitEtchedRound(GameItem round)
    {
        round.shortDescription = "";
        round.flavorText = LocHelper.GetLocalizedOrDefault("Item", "item_lou_etched_round_flavor", "A single round, left on your counter overnight. \"{0}\" is etched into the casing.", PlayerName());
        return round;
    }

    /// <summary>
    /// Unlocks the given box and tags it with LOCKER_TAG. That tag is the only way
    /// FindLockerOnFrontCounter, IsLockerAnywhereInStore, the tooltip and the bomb cleanup
    /// recognise a locker.
    /// </summary>
    public static GameItem CreateLocker(GameItem box)
    {
        LockHelper.UnlockContainer(box, true);
        box.name = LocHelper.GetLocalizedOrDefault("Item", "item_lou_locker_name", "Lou's Locker");
        box.shortDescription = "";
        box.flavorText = LocHelper.GetLocalizedOrDefault("Item", "item_lou_locker_flavor", "Empty, unlocked, waiting. Fill it and leave it on the front counter when you close.");
        box.EnableTag(LOCKER_TAG, false);
        box.EnableTag("IMPORTANT_TAG", false);
        return box;
    }

    /// <summary>
    /// The demand and night count are formatted into the text when the letter is created. A later
    /// change to the demand value does not update a letter that already exists.
    /// </summary>
    private static GameItem CreateLockerLetter()
    {
        return PreBuiltItemHelper.CreateHandnote(
            LocHelper.GetLocalizedMechanicOrDefault("note_lou_locker_body", "Nutrifruit. That stung. I'm not mad, I'm IMPRESSED. But a girl has expenses. Fill this locker with {0} Credits' worth of goods and leave it on your front counter when you close. You have {1} nights. The night after that, the whole store goes boom. Kisses.", GetLockerValue(), LOCKER_NIGHTS),
            "",
            LouName());
    }

    /// <summary>
    /// This is the wording for the replacement locker that GiveLocker(true) hands out.
    /// </summary>
    private static GameItem CreateLockerAgainLetter()
    {
        return PreBuiltItemHelper.CreateHandnote(
            LocHelper.GetLocalizedMechanicOrDefault("note_lou_locker_again_body", "Nutrifruit. Lost my locker already? Sloppy. Here's another one, same deal: {0} Credits' worth of goods, on your front counter when you close, {1} nights. There won't be a third. Kisses.", GetLockerValue(), LOCKER_NIGHTS),
            "",
            LouName());
    }

    /// <summary>
    /// This note is handed out together with the shabby expansion kit by OnMorning and
    /// DebugGiveThankYou.
    /// </summary>
    private static GameItem CreateThankYouNote()
    {
        return PreBuiltItemHelper.CreateHandnote(
            LocHelper.GetLocalizedMechanicOrDefault("note_lou_thank_you_body", "Nutrifruit! You came through. I knew you had it in you. A little something for the shop. Kisses."),
            "",
            LouName());
    }

    // --- ShootableBase hooks ---

    public static void SetupLouShootable(StoreClient storeClient)
    {
        // forceShootable and survivesShot let the player fire at her without ending her.
        // onShotSurvived stamps the day through OnLouShot, and the priority-7 shot line dismisses
        // her when it ends.
        storeClient.nonShootable = false;
        storeClient.forceShootable = true;
        storeClient.holsterResumesDialogue = true;
        storeClient.unholsterDialogue = delegate ()
        {
            return new Dialogue().SetText(LouName(), LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_gun_drawn", "Ooh. Careful with that, Nutrifruit. You only get one shot at me."));
        };

        storeClient.survivesShot = true;
        storeClient.onShotSurvived = new Action(OnLouShot);
        storeClient.shotSurvivedDialogue = delegate ()
        {
            Dialogue dialog = new Dialogue();
            dialog.SetPriority(7);
            dialog
                .SetText(LouName(), LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_shot_1", "AHH!"))
                .SetEndAction(delegate ()
                {
                    PlayerStore.Instance.DismissCurrentClient(false, true, true);
                });
            return dialog;
        };

        // When the visit starts, check whether a transmitter is already on a counter
        Action firstLineStart = storeClient.mainDialogue.startAction;
        // The existing start action is captured first so it still runs before the check.
        // OnTransmitterMoved ignores drops made while she is absent, so a transmitter left on a
        // counter before she arrives is only caught here.
        storeClient.mainDialogue.SetStartAction(delegate ()
        {
            if (firstLineStart != null)
            {
                firstLineStart();
            }
            if (IsTransmitterOnCounter())
            {
                ScheduleReveal();
            }
        });
    }

    /// <summary>
    /// This method is idempotent: a second shot keeps the first day stamp and does nothing else.
    /// </summary>
    public static void OnLouShot()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        if (data.louShotDay >= 0)
        {
            return;
        }
        data.louShotDay = StoreStation.Instance.dayCounter;
        // She's shot now, so cancel the pending bomb visit
        data.isLouBombVisitPending = false;
    }

    // --- Transmitter and reveal ---

    private static bool IsCounter(GameInventory inventory)
    {
        // Only the front counter and the two back inventories count as counters. A null inventory
        // never does.
        if (inventory == null)
        {
            return false;
        }
        EmporiumEntry entry = EmporiumEntry.Instance;
        return (inventory == entry.frontInvinvElement || inventory == entry.backInvinvElement
            || inventory == entry.backInvinvElementCounter);
    }

    /// <summary>
    /// Only direct children of each counter are scanned. A transmitter nested inside a box on the
    /// counter is not found here.
    /// </summary>
    private static bool IsTransmitterOnCounter()
    {
        EmporiumEntry entry = EmporiumEntry.Instance;
        foreach (GameGridInventory counter in new[] {
            entry.frontInvinvElement, entry.backInvinvElement, entry.backInvinvElementCounter})
        {
            if (counter == null)
            {
                continue;
            }
            foreach (GraphNodeStorage child in counter.children)
            {
                GameItem item = child as GameItem;
                if (item != null && item.identifier == TRANSMITTER_ID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the blueprint of the current client only when its identifier is in LOU_VISIT_IDS. In
    /// every other case, including when no client is present, it returns null.
    /// </summary>
    private static StoreClient CurrentLouVisit()
    {
        if (PlayerStore.Instance.currentClientInstance == null)
        {
            return null;
        }
        StoreClient visit = PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
        if (visit == null || !LOU_VISIT_IDS.Contains(visit.identifier))
        {
            return null;
        }
        return visit;
    }

    /// <summary>
    /// Both gates must pass: the transmitter has to land on a counter, and it has to happen while
    /// one of her visits is on screen.
    /// </summary>
    private static void OnTransmitterMoved(GameInventory inventory)
    {
        if (!IsCounter(inventory))
        {
            return;
        }
        if (CurrentLouVisit() == null)
        {
            return;
        }
        ScheduleReveal();
    }

    /// <summary>
    /// The persisted louRevealDay stops a reveal from happening twice across days.
    /// isRevealScheduled collapses drops made within the same short delay into one reveal.
    /// </summary>
    private static void ScheduleReveal()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        if (data.louRevealDay >= 0 || isRevealScheduled)
        {
            return;
        }
        isRevealScheduled = true;
        // Small delay so drop animations settle and multiple pickups coalesce
        StoreUIManager.Instance.StartCoroutine(MetaHelper.WaitAndDo(0.3f, new Action(delegate ()
        {
            // The flag is cleared before any check, so an early return still allows a later drop
            // to schedule a new attempt.
            isRevealScheduled = false;
            StoreClient visit = CurrentLouVisit();
            // All conditions are checked again because during the 0.3 s the visit may have ended
            // or the transmitter may have been picked back up.
            if (visit == null || data.louRevealDay >= 0 || !IsTransmitterOnCounter())
            {
                return;
            }
            DialogUIManager.Instance.HideChoiceBubble();
            Dialogue reveal = CreateRevealDialogue(visit);
            // If the dialogue manager refuses to start, nothing is recorded and the transmitter
            // stays in place, so the next drop or visit start can retry.
            if (!DialogUIManager.Instance.StartDialogue(reveal))
            {
                return;
            }
            // The day is stamped and the transmitters destroyed only after the dialogue has
            // actually started. RemoveTransmitters clears every transmitter in the store, not only
            // those on counters.
            data.louRevealDay = StoreStation.Instance.dayCounter;
            RemoveTransmitters();
        })));
    }

    private static void RemoveTransmitters()
    {
        List<GameItem> found = EmporiumEntry.Instance.GetAllItems().FindAll(
            delegate (GameItem i) { return (i != null && i.identifier == TRANSMITTER_ID); });
        foreach (GameItem one in found)
        {
            one.Destroy();
        }
    }

    /// <summary>
    /// Turns the live visit into a donation trap and returns the start of its dialogue. The locals
    /// given, remaining, isSettled, isPaid and isAsking are shared by every delegate below. The
    /// flow is: intro, then waiting opens BUY intent; onItemBought adds up what she receives;
    /// onDealAccepted moves to more or to outcome; outcome either wins or asks for the Credit
    /// shortfall; ask leads to pay or decline. Dismissing her is intercepted and routed back into
    /// the trap.
    /// </summary>
    private static Dialogue CreateRevealDialogue(StoreClient storeClient)
    {
        string name = LouName();
        // The handlers from the visit's earlier script are cleared so that none of them fires
        // during the trap.
        storeClient.displayName = name;
        storeClient.bubbleColor = "DEFAULT";
        storeClient.tryInterceptDismiss = null;
        storeClient.resumeAfterConfrontDialogue = null;
        storeClient.onItemBought = null;
        storeClient.onDealAccepted = null;
        storeClient.barterOffer = null;
        storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        storeClient.dismissable = false;

        // Lou wants the most dangerous things the shop has
        storeClient.clientBuyingTagList.Clear();
        storeClient.clientBuyingIdList.Clear();
        storeClient.clientBuyingTagList.Add("WEAPON");
        storeClient.clientBuyingTagList.Add("FIREARM");
        storeClient.clientBuyingTagList.Add("MELEE_WEAPON");
        storeClient.clientBuyingTagList.Add("AMMUNITION");
        storeClient.clientBuyingTagList.Add("MEDICAL");
        // The Contains check keeps the feature from being added twice if this runs on the same
        // blueprint again.
        if (!storeClient.clientItemFeatureBuying.Contains("bribeDonation"))
        {
            storeClient.clientItemFeatureBuying.Add("bribeDonation");
        }

        // A gift handed over directly must not confiscate, or leak as hers
        storeClient.isNoContributeToEvidence = true;
        // A multiplier of zero keeps these handovers from moving trade reputation. Bargaining and
        // retail markup are switched off as well.
        storeClient.tradeReputationMultiplier = 0.0;
        storeClient.isBargainAvailable = false;
        storeClient.acceptRetailMarkup = false;

        // The dismissal happens only if she is still the current client, so a late end action
        // cannot dismiss someone else.
        Action depart = delegate ()
        {
            if (PlayerStore.Instance.currentClientInstance != null
                && PlayerStore.Instance.currentClientInstance.GetClientBlueprint() == storeClient)
            {
                PlayerStore.Instance.DismissCurrentClient(false, true, true);
            }
        };

        // given accumulates item value. isSettled marks the trap as decided. isPaid means the
        // items alone reached TRAP_VALUE.
        int given = 0;
        bool isSettled = false;
        bool isPaid = false;

        // Records the trap's outcome and, if won, queues the warehouse shootout
        Action<bool> settle = delegate (bool isWon)
        {
            // Only the first call records an outcome; the decline line, the decline choice and the
            // pay path may each reach this method.
            if (isSettled)
            {
                return;
            }
            isSettled = true;
            // Clearing the intercept and locking dismissal keeps her from being sent away before
            // the closing line runs depart.
            storeClient.tryInterceptDismiss = null;
            storeClient.dismissable = false;
            storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            DialogUIManager.Instance.HideChoiceBubble();

            StoreClientData data = PlayerStore.Instance.storeClientData;
            // A won trap makes GetThankYouDay return the next day and queues the shootout event. A
            // lost trap makes QueueVisits send the trap-failed operative visit.
            data.louTrapDay = StoreStation.Instance.dayCounter;
            data.isLouTrapWon = isWon;
            if (isWon)
            {
                StoreStation.Instance.storeEventManager.QueueFuturEvent(
                    EventListUnique.CreateLouWarehouseShootout(), 1, false);
            }
        };

        // This shared final line of both winning routes runs depart.
        Dialogue wonTail = new Dialogue();
        wonTail.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_enough_2", "Thank you, Nutrifruit. You will hear from me."))
            .SetEndAction(depart);

        Dialogue wonKit = new Dialogue();
        wonKit.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_enough_1", "That will do. That will do nicely.")).SetNextDialogue(wonTail);

        // Settling on start means that reaching this line by any route, whether the decline choice
        // or an intercepted dismissal while asking, records a loss.
        Dialogue declined = new Dialogue();
        declined.SetPriority(7);
        declined.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_short_2", "It will have to do. Wish me luck, Nutrifruit."))
            .SetStartAction(delegate () { settle(false); })
            .SetEndAction(depart);

        // remaining stays 0 until outcome's start action sets it. The texts built below with 0 are
        // overwritten there before they are shown.
        int remaining = 0;
        bool isAsking = false;

        // This runs as the pay choice's action. The choice's predicate checks the same cash
        // condition, and the trap then settles as won.
        Action tryPayDebt = delegate ()
        {
            if (isSettled)
            {
                return;
            }
            if (PlayerStore.Instance.GetCash() >= remaining)
            {
                PlayerStore.Instance.ModCash(-remaining, true);
            }
            settle(true);
        };

        Dialogue payLine = new Dialogue();
        // This line leads to wonKit, whose closing tail runs depart.
        payLine.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_choice_pay", "[Give her {0} Credits]", remaining)).SetNextDialogue(wonKit);

        Dialogue declineLine = new Dialogue();
        // The decline wording comes from an existing localized dialogue key.
        declineLine.SetText("PLAYER", LocHelper.GetLocalizedDialogue("dialog_georgio_loan_choice_decline"))
            .SetNextDialogue(declined);

        // The two choices are pay and decline. The pay choice carries a predicate on current cash,
        // and the decline choice settles the trap as lost.
        Dialogue ask = new Dialogue();
        ask.SetPriority(7);
        ask.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_credits", "I know a weapons dealer around here. {0} Credits would cover the rest.", remaining))
            .AddChoice(DirectoryMaster.Item("$"), "no choice", "", payLine, tryPayDebt,
                delegate () { return (PlayerStore.Instance.GetCash() >= remaining); })
            .AddChoice(DirectoryMaster.Item("$"), "no choice", "", declineLine, delegate ()
            {
                settle(false);
            }, null);

        // The text and next line are decided when this line starts. For example, with given = 320
        // the shortfall is 500 − 320 = 180, and the ask and pay lines are rewritten to show 180.
        Dialogue outcome = new Dialogue();
        outcome.SetPriority(7);
        outcome.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_short_1", "It might not be enough. Not to sound ungrateful."))
            .SetStartAction(delegate ()
            {
                // Items worth 500 or more settle the trap as won immediately, with no Credit
                // request.
                if (given >= TRAP_VALUE)
                {
                    outcome.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_enough_1", "That will do. That will do nicely."));
                    outcome.SetNextDialogue(wonTail);
                    settle(true);
                    return;
                }
                remaining = TRAP_VALUE - given;
                outcome.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_short_1", "It might not be enough. Not to sound ungrateful."));
                ask.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_credits", "I know a weapons dealer around here. {0} Credits would cover the rest.", remaining));
                payLine.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_choice_pay", "[Give her {0} Credits]", remaining));
                outcome.SetNextDialogue(ask);
                // From here on, a dismissal is routed to declined instead of outcome, and she
                // cannot be dismissed.
                isAsking = true;
                storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
                storeClient.dismissable = false;
                DialogUIManager.Instance.HideChoiceBubble();
            });

        Dialogue linePaid = new Dialogue();
        linePaid.SetText("PLAYER", LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_choice_done", "[That's All I Have]")).SetNextDialogue(outcome);

        // Each time this line starts and nothing is decided yet, she switches to BUY and becomes
        // dismissable, so the player can hand over the next item. A dismissal at this point hits
        // the intercept.
        Dialogue waiting = new Dialogue();
        waiting.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_wait", "Put it on the counter. Whatever you can spare."))
            .SetStartAction(delegate ()
            {
                if (isSettled || isPaid)
                {
                    return;
                }
                // Allow the next item to be offered
                storeClient.clientIntent = StoreClient.ClientIntent.BUY;
                storeClient.dismissable = true;
            })
            .AddChoice(DirectoryMaster.Item("$"), "", "", linePaid, delegate ()
            {}, null);

        // This is the follow-up after each accepted deal that falls short, and it loops back to
        // waiting.
        Dialogue more = new Dialogue();
        more.SetPriority(6);
        more.SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_trap_more", "Good. More, if you have it.")).SetNextDialogue(waiting);

        // Dismissing her mid-trap means declining: re-open the dialog rather
        // than losing it, and hold the slot until she gets a straight answer
        Func<bool> intercept = null;
        // The delegate is declared first so that the lambda can refer to itself. It returns
        // whether a dialogue started; once the trap is settled it returns false and the dismissal
        // goes ahead.
        intercept = delegate ()
        {
            if (isSettled)
            {
                return false;
            }
            DialogUIManager.Instance.HideChoiceBubble();
            bool isStarted = DialogUIManager.Instance.StartDialogue(isAsking ? declined : outcome, false);
            if (!isStarted)
            {
                // When the dialogue fails to start, the hook is installed again so that the next
                // dismissal attempt is intercepted too.
                storeClient.tryInterceptDismiss = intercept;
            }
            return isStarted;
        };
        storeClient.tryInterceptDismiss = intercept;

        // The bribeDonation feature is stripped from each item she receives. Negative values count
        // as 0. For example, items worth 300 and then 250 give 550, which sets isPaid.
        storeClient.onItemBought = delegate (GameItem item, int value)
        {
            // Strip the donation feature from the item right away
            item.RemoveItemFeatureByID("bribeDonation");
            if (isSettled || isPaid)
            {
                return;
            }
            // Items with a negative value add nothing
            given += Mathf.Max(0, (int)item.GetNegociatedValue());
            if (given >= TRAP_VALUE)
            {
                isPaid = true;
                // Switching back to DIALOGUE stops further handovers once the threshold is
                // reached.
                storeClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
            }
        };

        // After each accepted deal the trap continues with more, or with outcome when the items
        // already cover TRAP_VALUE.
        storeClient.onDealAccepted = delegate ()
        {
            if (isSettled)
            {
                return;
            }
            DialogUIManager.Instance.HideChoiceBubble();
            DialogUIManager.Instance.StartDialogue(isPaid ? outcome : more, true);
        };

        // This is a six-line reveal at priority 7, and it ends in waiting.
        Dialogue intro = new Dialogue();
        intro.SetPriority(7);
        intro
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_1", "...Where did you get that?"))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_2", "I know that little toy. Republic issue."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_3", "You could have hidden it in my things. You showed it to me instead."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_4", "They will come for me now. Fine. Let them come."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_5", "I am sorry about before. Now I need to ask for your help."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_reveal_6", "I need weapons, ammo, meds. Everything you can spare. Please."))
            .SetNextDialogue(waiting);
        return intro;
    }

    // --- Capture ---

    public static bool TryCaptureThroughContainer(GameItem container)
    {
        // A null container is never a capture. Every transmitter that FindChildrenType finds under
        // the container is destroyed, and the capture is recorded. The method returns true only if
        // at least one was found.
        if (container == null)
        {
            return false;
        }
        List<GameItem> found = GraphUtils.FindChildrenType<GameItem>(container,
            delegate (GameItem item) { return (item.identifier == TRANSMITTER_ID); },
            delegate (GameItem item) { return true; });
        if (found.Count == 0)
        {
            return false;
        }
        foreach (GameItem one in found)
        {
            one.Destroy();
        }
        OnLouCaptured();
        return true;
    }

    private static void OnLouCaptured()
    {
        // This method is idempotent. It cancels the pending bomb visit and closes the wanted
        // poster.
        StoreClientData data = PlayerStore.Instance.storeClientData;
        if (data.louCapturedDay >= 0)
        {
            return;
        }
        data.louCapturedDay = StoreStation.Instance.dayCounter;
        data.isLouBombVisitPending = false;
        PlayerStore.Instance.CloseWantedPoster(WANTED5_POSTER_ID);
    }

    // --- Locker ---

    private static bool GiveLocker(bool again = false)
    {
        // The locker goes on the front counter and the letter is tried only if the locker landed.
        // If either one did not land, both are destroyed and louLockerDay stays as it was, so
        // OnMorning can try again later.
        GameGridInventory counter = EmporiumEntry.Instance.frontInvinvElement;
        GameItem locker = DirectoryMaster.Item(LOCKER_ID);
        GeneralHelper.SetItemOwned(locker);
        if (GraphUtils.TryAcceptAllMid(counter, locker) > 0)
        {
            GraphUtils.TryAcceptAll(counter, locker);
        }
        GameItem letter = (again ? CreateLockerAgainLetter() : CreateLockerLetter());
        GeneralHelper.SetItemOwned(letter);
        if (locker.parentInventory != null)
        {
            GraphUtils.TryAcceptAll(counter, letter);
        }
        if (locker.parentInventory == null || letter.parentInventory == null)
        {
            // Both must fit on the counter, or neither is given
            locker.Destroy();
            letter.Destroy();
            return false;
        }
        // The stamp is written only on success. A reissue overwrites it, which restarts the
        // deadline.
        PlayerStore.Instance.storeClientData.louLockerDay = StoreStation.Instance.dayCounter;
        return true;
    }

    private static bool IsLockerAnywhereInStore()
    {
        return (EmporiumEntry.Instance.GetAllItems().Exists(
            delegate (GameItem item) { return (item != null && item.IsTag(LOCKER_TAG)); }));
    }

    /// <summary>
    /// Only direct children of the front counter are checked. A locker left elsewhere, or inside
    /// another container, is not collected.
    /// </summary>
    private static GameItem FindLockerOnFrontCounter()
    {
        foreach (GraphNodeStorage child in EmporiumEntry.Instance.frontInvinvElement.children)
        {
            GameItem found = child as GameItem;
            if (found != null && found.IsTag(LOCKER_TAG))
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Transmitters are excluded and negative values count as 0. The sum is built in a long and
    /// clamped to int.MaxValue. For example, contents worth 400, −50 and 300 total 700.
    /// </summary>
    private static int GetContentValue(GameItem container)
    {
        long total = 0;
        List<GameItem> contents = GraphUtils.FindChildrenType<GameItem>(container,
            delegate (GameItem item) { return (item.identifier != TRANSMITTER_ID); },
            delegate (GameItem item) { return true; });
        foreach (GameItem one in contents)
        {
            total += Math.Max(0, one.GetNegociatedValue());
        }
        return (int)Math.Min(int.MaxValue, total);
    }

    /// <summary>
    /// Adds lines only while the locker path is open. For example, if LouDelay(3) returned 3, a
    /// locker given on day 10 and viewed on day 12 shows 1 night left; a negative result is shown
    /// as 0.
    /// </summary>
    public static void CreateLockerTooltip(RichTextBuilder builder, GameItem item)
    {
        if (item == null || !item.IsTag(LOCKER_TAG))
        {
            return;
        }
        // The null-conditional lets a tooltip be built even when there is no PlayerStore instance.
        StoreClientData data = PlayerStore.Instance?.storeClientData;
        if (data == null || data.louLockerDay < 0 || IsLockerResolved(data))
        {
            return;
        }
        int value = GetContentValue(item);
        int demand = GetLockerValue();
        int daysLeft = (data.louLockerDay + StoreClientData.LouDelay(LOCKER_DELAY))
            - StoreStation.Instance.dayCounter;
        builder.AddLine(" ");
        builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault("mech_lou_locker_value", "{0} / {1} Credits' worth Lou asked for.", value, demand), true,
            (value >= demand ? RenderHandler.ColorPalette.Green : RenderHandler.ColorPalette.Rust));
        builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault("mech_lou_locker_nights", "Nights left: {0}.", Mathf.Max(0, daysLeft)), true,
            RenderHandler.ColorPalette.LightCyan);
    }

    /// <summary>
    /// Collection is attempted both at night and on leaving the store. Once one attempt resolves
    /// the path, the other does nothing.
    /// </summary>
    public static void OnNight()
    {
        CollectLocker();
    }

    public static void OnLeaveStore()
    {
        CollectLocker();
    }

    /// <summary>
    /// The order matters here. The capture check runs first, the value is read while the locker
    /// still exists, and only then is it destroyed. A capture ends the path through louCapturedDay
    /// without it counting as paid or short.
    /// </summary>
    private static void CollectLocker()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        if (data.louLockerDay < 0 || IsLockerResolved(data))
        {
            return;
        }
        GameItem locker = FindLockerOnFrontCounter();
        if (locker == null)
        {
            return;
        }

        bool wasCaptured = TryCaptureThroughContainer(locker);
        int value = GetContentValue(locker);
        locker.Destroy();

        if (wasCaptured)
        {
            return;
        }
        // Meeting the demand stamps the paid day and queues the assassination event. Falling short
        // marks the locker as short, and the next morning's deadline check then plants the bomb.
        if (value >= GetLockerValue())
        {
            data.louLockerPaidDay = StoreStation.Instance.dayCounter;
            // Paying her off lets the Admiral's assassination go ahead
            StoreStation.Instance.storeEventManager.QueueFuturEvent(
            EventListUnique.CreateLouAdmiralAssassinated(), 1, false);
        }
        else
        {
            data.isLouLockerShort = true;
        }
    }

    /// <summary>
    /// Runs the morning steps in order: the etched round, the first locker, either a reissue or the
    /// deadline, and then the thank-you gift. Both the reissue and the deadline return early and
    /// skip the later steps for that day.
    /// </summary>
    public static void OnMorning()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        int today = StoreStation.Instance.dayCounter;

        // The morning after she's shot, the etched round is left at the counter, once
        if (data.louShotDay >= 0 && !data.isLouAmmoLeft && today >= data.louShotDay + 1)
        {
            data.isLouAmmoLeft = true;
            PlayerStore.Instance.AddDirectSellingItemToTable(ETCHED_ROUND_ID);
        }

        // Some days after she's shot, her locker arrives
        if (data.louShotDay >= 0 && data.louLockerDay < 0 && data.louCapturedDay < 0 && data.louTrapDay < 0 && today >= data.louShotDay + StoreClientData.LouDelay(LOCKER_DELAY))
        {
            GiveLocker();
        }

        // A locker you lose still earns a second one
        if (data.louLockerDay >= 0 && !IsLockerResolved(data) && !data.isLouLockerReissued && !IsLockerAnywhereInStore())
        {
            if (GiveLocker(true))
            {
                data.isLouLockerReissued = true;
            }
            return;
        }
        else if (data.louLockerDay >= 0 && data.louCapturedDay < 0 && data.louLockerPaidDay < 0)
        {
            // Being short, or reaching the deadline, sets the short flag, destroys every locker
            // and plants the real bomb.
            if (data.isLouLockerShort || today >= data.louLockerDay + StoreClientData.LouDelay(LOCKER_DELAY))
            {
                data.isLouLockerShort = true;
                List<GameItem> found = EmporiumEntry.Instance.GetAllItems().FindAll(
                    delegate (GameItem i) { return (i != null && i.IsTag(LOCKER_TAG)); });
                foreach (GameItem one in found)
                {
                    one.Destroy();
                }
                LouToyBoxHelper.PlantRealBomb("lou_bombed_debt");
                return;
            }
        }

        // The gift is given once. If it is first checked more than THANK_YOU_GRACE days late, the
        // flag is set but nothing is given. With a thank-you day of 20, any morning from 20 to 23
        // gives it.
        if (!data.isLouThankYouGiven)
        {
            int thankYouDay = GetThankYouDay(data);
            if (thankYouDay >= 0 && today >= thankYouDay)
            {
                data.isLouThankYouGiven = true;
                if (today <= thankYouDay + THANK_YOU_GRACE)
                {
                    PlayerStore.Instance.AddDirectSellingItemToTable(CreateThankYouNote());
                    PlayerStore.Instance.AddDirectSellingItemToTable(
                        ItemFeatureHelper.SetShabby(DirectoryMaster.Item("storage_bay_expansion_kit")));
                }
            }
        }
    }

    /// <summary>
    /// The trap takes precedence, then the paid locker, then the demand. A lost trap returns −1
    /// even if the later fields are set, and the demand path is skipped after a capture.
    /// </summary>
    private static int GetThankYouDay(StoreClientData data)
    {
        if (data.louTrapDay >= 0)
        {
            if (!data.isLouTrapWon)
            {
                return -1;
            }
            return data.louTrapDay + 1;
        }
        if (data.louLockerPaidDay >= 0)
        {
            return data.louLockerPaidDay + StoreClientData.LouDelay(THANK_YOU_DELAY);
        }
        if (data.louDemandDay >= 0 && data.louCapturedDay < 0)
        {
            return data.louDemandDay + StoreClientData.LouDelay(THANK_YOU_DELAY);
        }
        return -1;
    }

    /// <summary>
    /// Skips the story checks that OnMorning applies, but GiveLocker can still fail when the
    /// counter is full.
    /// </summary>
    public static void DebugGiveLocker()
    {
        GiveLocker();
    }

    /// <summary>
    /// Sets the flag and gives the same items as OnMorning, with no day or grace check.
    /// </summary>
    public static void DebugGiveThankYou()
    {
        PlayerStore.Instance.storeClientData.isLouThankYouGiven = true;
        PlayerStore.Instance.AddDirectSellingItemToTable(CreateThankYouNote());
        PlayerStore.Instance.AddDirectSellingItemToTable(
            ItemFeatureHelper.SetShabby(DirectoryMaster.Item("storage_bay_expansion_kit")));
    }

    /// <summary>
    /// The poster field shows the stored wantedStatus value, or "open" when there is no entry.
    /// </summary>
    public static string DebugDescribe()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        int poster;
        return ("day " + StoreStation.Instance.dayCounter
            + " | first visit " + data.louFirstVisitDay + " met " + data.louMetDay
            + " arrested " + data.louArrestedDay + " morning " + data.louMorningDay
            + " bomb " + data.louBombVisitDay + " box drop " + data.louBoxDropDay
            + " collect " + data.louBoxCollectDay + " disguise " + data.louDisguiseDay
            + " demand " + data.louDemandDay
            + " | shot " + data.louShotDay + " ammo " + data.isLouAmmoLeft
            + " locker " + data.louLockerDay + " short " + data.isLouLockerShort
            + " locker paid " + data.louLockerPaidDay + " reissued " + data.isLouLockerReissued
            + " | operative met " + data.louOperativeMetDay + " transmitter " + data.isLouTransmitterGiven
            + " captured " + data.louCapturedDay + " rewarded " + data.isLouOperativeRewardGiven
            + " questioned " + data.isLouOperativeQuestioned + " suspicion " + data.isLouOperativeSuspicionApplied
            + " | reveal " + data.louRevealDay + " trap " + data.louTrapDay + " won " + data.isLouTrapWon + " thank-you " + data.isLouThankYouGiven
            + " | games stopped " + IsLouGamesStopped()
            + " poster " + (PlayerStore.Instance.wantedStatus.TryGetValue(WANTED5_POSTER_ID, out poster) ? poster.ToString() : "open"));
    }

    /// <summary>
    /// Puts every story field back to its not-happened value, removes the poster entry, and
    /// destroys transmitters, lockers, toy boxes and bomb items.
    /// </summary>
    public static void DebugResetStory()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        data.louEligibleDay = -1;
        data.louFirstVisitDay = -1;
        data.louMetDay = -1;
        data.louArrestedDay = -1;
        data.louMorningDay = -1;
        data.louBoughtItemIds.Clear();
        data.louBombVisitDay = -1;
        data.isLouBombPlaced = false;
        data.isLouBombVisitPending = false;
        data.louBoxDropDay = -1;
        data.louBoxCollectDay = -1;
        data.isLouBoxNotPlaced = false;
        data.louDisguiseDay = -1;
        data.louDemandGiven = 0;
        data.louDemandDay = -1;
        data.louShotDay = -1;
        data.louOperativeMetDay = -1;
        data.louOperativeSprite = "";
        data.isLouTransmitterGiven = false;
        data.isLouAmmoLeft = false;
        data.louLockerDay = -1;
        data.isLouLockerShort = false;
        data.louLockerPaidDay = -1;
        data.louCapturedDay = -1;
        data.isLouLockerReissued = false;
        data.isLouOperativeRewardGiven = false;
        data.isLouOperativeSuspicionApplied = false;
        data.isLouOperativeQuestioned = false;
        data.louRevealDay = -1;
        data.louTrapDay = -1;
        data.isLouTrapWon = false;
        data.isLouThankYouGiven = false;
        PlayerStore.Instance.wantedStatus.Remove(WANTED5_POSTER_ID);
        List<GameItem> found = EmporiumEntry.Instance.GetAllItems().FindAll(
            delegate (GameItem i) { return (i != null && (i.identifier == TRANSMITTER_ID
                || i.IsTag(LOCKER_TAG) || i.IsTag("LOU_TOY_BOX_TAG")
                || i.identifier == "lou_bomb")); });
        foreach (GameItem one in found)
        {
            one.Destroy();
        }
    }

    /// <summary>
    /// Adds at most one operative per call, checked in priority order: the introduction, the
    /// reward, the trap-failed visit, and then the questioning.
    /// </summary>
    public static void QueueVisits(StoreClientManager manager)
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        int today = StoreStation.Instance.dayCounter;

        // Until the transmitter is handed over, only the operative's introduction can come
        if (!data.isLouTransmitterGiven)
        {
            // The intro is queued after she is shot, or after an arrest when her box was never
            // collected and no reveal happened. It is queued again on every call until
            // giveTransmitter sets the flag.
            bool isPending = (data.louShotDay >= 0);
            // Arrested by Security and the box not yet collected
            bool isBoxedIn = (data.louArrestedDay >= 0 && data.louBoxCollectDay < 0
                && data.louRevealDay < 0);
            if (isPending || isBoxedIn)
            {
                manager.AddNextClient(CreateOperativeIntro(isPending));
            }
            return;
        }

        // One visit after she's caught, to pay the reward
        if (data.louCapturedDay >= 0 && today > data.louCapturedDay
            && !data.isLouOperativeRewardGiven)
        {
            manager.AddNextClient(CreateOperativeReward());
            return;
        }

        // A lost trap also ends in a payout, and it shares the reward flag, so only one of the two
        // visits ever pays.
        if (data.louTrapDay >= 0 && !data.isLouTrapWon && today > data.louTrapDay
            && !data.isLouOperativeRewardGiven)
        {
            manager.AddNextClient(CreateOperativeTrapFailed());
            return;
        }

        // Soon after the Admiral's scene plays. One knock, never more
        int scene = (data.louLockerPaidDay >= 0 ? data.louLockerPaidDay : data.louDemandDay);
        if (scene >= 0 && data.louCapturedDay < 0 && data.louRevealDay < 0
            && !data.isLouOperativeQuestioned && today >= scene + StoreClientData.LouDelay(QUESTIONING_DELAY))
        {
            manager.AddNextClient(CreateOperativeQuestioning());
            return;
        }
    }

    private static string OperativeName()
    {
        return LocHelper.GetLocalizedOrDefault("ClientName", "name_republic_operative", "Republic Operative");
    }

    private static string OperativeSprite()
    {
        return OPERATIVE_SPRITE;
    }

    /// <summary>
    /// These are the settings shared by all operative visits: the operative cannot be dismissed,
    /// arrested or shot, and reporting them does not degrade the faction.
    /// </summary>
    private static StoreClient CreateOperativeClient(string identifier)
    {
        return new StoreClient
        {
            identifier = identifier,
            displayName = OperativeName(),
            spriteName = OperativeSprite(),
            clientFaction = "FACTION_SECURITY",
            reportDegradesFaction = false,
            clientIntent = StoreClient.ClientIntent.DIALOGUE,
            dismissable = false,
            arrestable = false,
            nonShootable = true,
            bubbleColor = "blue"
        };
    }

    /// <summary>
    /// Each call returns a new delegate that dismisses whoever is the current client when it runs.
    /// </summary>
    private static Action LeaveAction()
    {
        return delegate ()
        {
            PlayerStore.Instance.DismissCurrentClient(false, true, true);
        };
    }

    /// <summary>
    /// The two scripts use separate identifiers. markMet runs on the first line and giveTransmitter
    /// runs on the transmitter line, so a visit cut short before that line leaves
    /// isLouTransmitterGiven false and QueueVisits sends the intro again.
    /// </summary>
    public static StoreClient CreateOperativeIntro(bool isShotPath)
    {
        StoreClient storeClient = CreateOperativeClient(isShotPath ? "louOperativeIntroShot" : "louOperativeIntro");
        string name = storeClient.displayName;

        // This action is idempotent and keeps the first day the operative was met.
        Action markMet = delegate ()
        {
            StoreClientData data = PlayerStore.Instance.storeClientData;
            if (data.louOperativeMetDay >= 0)
            {
                return;
            }
            data.louOperativeMetDay = StoreStation.Instance.dayCounter;
        };

        // This action is idempotent. The transmitter is placed in the middle of the table, and the
        // cash advance is paid only on the shot path.
        Action giveTransmitter = delegate ()
        {
            StoreClientData data = PlayerStore.Instance.storeClientData;
            if (data.isLouTransmitterGiven)
            {
                return;
            }
            data.isLouTransmitterGiven = true;
            PlayerStore.Instance.AddDirectSellingItemToTableMiddle(DirectoryMaster.Item(TRANSMITTER_ID));
            if (isShotPath)
            {
                PlayerStore.Instance.ModCash(OPERATIVE_ADVANCE);
            }
        };

        if (isShotPath)
        {
            storeClient.mainDialogue
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_1", "Shopkeeper, my team and I have been tracking a woman by the name of Lou for a while now."))
                .SetStartAction(markMet)
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_shot_2", "The woman you shot yesterday. You are the first person in years to put a hole in her. Congratulations."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_shot_3", "She is a traitor to the Republic and a terrorist. And she does not forgive. She will haunt you."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_cooperate", "Your best chance is to cooperate with us."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_shot_4", "Take this transmitter. She will come for payback. Whatever she makes you hand over, hide it inside."))
                .SetStartAction(giveTransmitter)
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_5", "When it reaches her hideout, we move in. There is intel in there the Republic needs extracted."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_shot_6", "{0} Credits now, for your trouble. Another {1} when we have her. Not a word of this to anyone.", OPERATIVE_ADVANCE, OPERATIVE_REWARD))
                .SetEndAction(LeaveAction());
        }
        else
        {
            storeClient.mainDialogue
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_1", "Shopkeeper, my team and I have been tracking a woman by the name of Lou for a while now."))
                .SetStartAction(markMet)
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_2", "We believe you just met her. She is a traitor to the Republic and a terrorist."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_3", "Those regular Security officers will not hold her."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_3b", "She will come back here, and she will want to play."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_cooperate", "Your best chance is to cooperate with us."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_4", "She is a psychopath, but a predictable one. Be patient. Play along."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_5", "Take this transmitter. Hide it inside something she takes away with her. A box, a crate, anything that leaves with her."))
                .SetStartAction(giveTransmitter)
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_5", "When it reaches her hideout, we move in. There is intel in there the Republic needs extracted."))
                .NextDialogue()
                .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_rep_7", "Help us capture her and {0} Credits are yours. Not a word of this to anyone.", OPERATIVE_REWARD))
                .SetEndAction(LeaveAction());
        }

        // Every operative builder calls AddBasicDialog and then CompleteClientCreation, in this
        // order, after its main dialogue is set.
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// The payout runs when the second line starts, through PayReward, whose flag keeps a repeated
    /// visit from paying twice.
    /// </summary>
    public static StoreClient CreateOperativeReward()
    {
        StoreClient storeClient = CreateOperativeClient("louOperativeReward");
        string name = storeClient.displayName;
        storeClient.mainDialogue
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_reward_1", "It is done. We have her."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_reward_2", "The Republic is grateful. Here's your {0} Credits.", OPERATIVE_REWARD))
            .SetStartAction(new Action(PayReward))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_reward_3", "She is going to rot in a black site for the rest of her life."))
            .SetEndAction(LeaveAction());
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// This visit pays the same reward through PayReward. Its last line applies the security
    /// penalty, guarded by its own flag.
    /// </summary>
    public static StoreClient CreateOperativeTrapFailed()
    {
        StoreClient storeClient = CreateOperativeClient("louOperativeTrapFailed");
        string name = storeClient.displayName;
        storeClient.mainDialogue
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_fail_1", "It is done. We have her. It cost us two good people."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_fail_2", "Somehow she knew we were coming. Funny, that."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_fail_3", "Your {0} Credits, as agreed. The Republic keeps its word.", OPERATIVE_REWARD))
            .SetStartAction(new Action(PayReward))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_fail_4", "Security will be keeping a close eye on this store from now on. Just in case."))
            .SetStartAction(delegate ()
            {
                StoreClientData data = PlayerStore.Instance.storeClientData;
                if (data.isLouOperativeSuspicionApplied)
                {
                    return;
                }
                data.isLouOperativeSuspicionApplied = true;
                StoreReputation.ModSecReputation(-SEC_SUSPICION_PENALTY);
            })
            .SetEndAction(LeaveAction());
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }

    /// <summary>
    /// Setting the flag also stops QueueVisits from sending either paying visit again. The wanted
    /// poster is closed at the same time.
    /// </summary>
    private static void PayReward()
    {
        StoreClientData data = PlayerStore.Instance.storeClientData;
        if (data.isLouOperativeRewardGiven)
        {
            return;
        }
        data.isLouOperativeRewardGiven = true;
        PlayerStore.Instance.ModCash(OPERATIVE_REWARD);
        PlayerStore.Instance.CloseWantedPoster(WANTED5_POSTER_ID);
    }

    /// <summary>
    /// The questioned flag is set when the first line starts, so this visit is not queued again
    /// even if it ends early.
    /// </summary>
    public static StoreClient CreateOperativeQuestioning()
    {
        StoreClient storeClient = CreateOperativeClient("louOperativeQuestioning");
        string name = storeClient.displayName;
        storeClient.mainDialogue
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_ask_1", "You read the news, I take it. An admiral of the Republic, dead on this station."))
            .SetStartAction(delegate () { PlayerStore.Instance.storeClientData.isLouOperativeQuestioned = true; })
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_ask_2", "She did this, and we could have stopped her."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_ask_2b", "I thought we had a mutual understanding about her."))
            .NextDialogue()
            .SetText(name, LocHelper.GetLocalizedOrDefault("Dialogue", "dialog_lou_operative_ask_3", "You are lucky we have to leave soon to track her down, or we would have looked further into your involvement."))
            .SetEndAction(LeaveAction());
        storeClient.AddBasicDialog();
        storeClient.CompleteClientCreation(false);
        return storeClient;
    }
}
