/*
 * Exercises the store's law, faction and story rules inside the running game. Every test but the
 * last boots a fresh data folder at the menu through OpenStore, loads the store scene and then
 * works on its live state: PlayerStore, StoreStation, the static reputation, contraband, permit
 * and storyline helpers, and player commands. Item builds catalogue items with a fixed unit value,
 * so value-based rules can be checked with round numbers. Deferred work such as foreclosure,
 * inspection, dialogue or dialling only lands after frames run, so tests step the engine or issue
 * wait commands before they assert. The layout test needs no scene and only builds upgrade
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Law, factions and story (J15-J22), run in the store the player reaches from the menu.
public class LawStoryTests
{
    // The menu holds what outlives it (NewGameData, CustomUIManager); the store is loaded from it, as the game
    // does, and given time for its opening fade.
    static PlayerStore OpenStore()
    {
        // GameRun.Start clears the previous test's singletons and static data and makes a new
        // temporary data folder, so reputation, cash and events never carry over from one test to
        // the next.
        GameRun.Start(Scenes.Menu);
        GameRun.Run("load " + Scenes.Store + "\nwait 300");
        return PlayerStore.Instance;
    }

    static GameItem Item(string id, long value)
    {
        GameItem item = DirectoryMaster.Item(id, true);
        // The catalogue value is overwritten so that the stolen-heat bands, fines and repossession
        // picks depend only on the number passed here.
        item.unitValue = value;
        return item;
    }

    // ---- J15 reputation and faction perks

    [Fact]
    public void FactionStandingUnlocksPerksAndStaysWithinBounds()
    {
        PlayerStore store = OpenStore();
        // Favor is read first because a new store may not start at zero; the later check expects
        // 60 LL reputation to add 60 * 40 = 2400 favor.
        int favor = store.wildFavor;
        StoreReputation.ModLLReputation(60);
        Assert.Equal(60, StoreReputation.GetLLReputation());
        Assert.True(StoreReputation.IsPerkUnlocked("LLTIPS"));
        Assert.Equal(favor + 60 * 40, store.wildFavor);
        // Asking for -300 and reading back -200 shows the standing is clamped at -200, and at that
        // floor SEC_IMMEDIATE_ARREST counts as unlocked.
        StoreReputation.ModSecReputation(-300);
        Assert.Equal(-200, StoreReputation.GetSecReputation());
        Assert.True(StoreReputation.IsPerkUnlocked("SEC_IMMEDIATE_ARREST"));
    }

    [Fact]
    public void ReputationModifiersEscalateAndPerksRelock()
    {
        OpenStore();
        StoreReputation.ModBMReputation(-4); // black market losses count double
        Assert.Equal(-8, StoreReputation.GetBMReputation());
        StoreReputation.ReportedClient(StoreReputation.FACTION_REVOLUTION);
        StoreReputation.ReportedClient(StoreReputation.FACTION_REVOLUTION); // -8, then -10
        Assert.Equal(-18, StoreReputation.GetRevReputation());
        StoreReputation.ModLLReputation(60);
        StoreReputation.ModLLReputation(-30); // back under LLTIPS (60), still over LLREFERAL (20)
        Assert.False(StoreReputation.IsPerkUnlocked("LLTIPS"));
        Assert.True(StoreReputation.IsPerkUnlocked("LLREFERAL"));
        StoreReputation.ModULReputation(-60); // UL_PETITION doubles security losses
        StoreReputation.ModSecReputation(-5);
        Assert.Equal(-10, StoreReputation.GetSecReputation());
        // A standing of -9.9 reads back as -9, so the getter truncates toward zero; rounding would
        // give -10.
        StoreReputation.GetRevFaction().SetReputation(-9.9);
        Assert.Equal(-9, StoreReputation.GetRevReputation());
    }

    // ---- J16 report, arrest or shoot customers

    [Fact]
    public void ReportingAWantedCustomerPaysTheBountyOnceSecurityLeaves()
    {
        PlayerStore store = OpenStore();
        StoreClient bailey = StoreClientListWanted.CreateWanted1();
        store.currentClientInstance = StoreClientInstance.CreateClientInstance(bailey);
        int cash = store.playerCash;
        GameRun.Run("hold StoreSecButton 30"); // he pleads the first time
        Assert.False(bailey.reported);
        GameRun.Run("hold StoreSecButton 30");
        Assert.True(bailey.reported);
        // Space is pressed in steps until the bounty arrives, with a cap of 100 rounds so that a
        // stalled dialogue fails the assertion below instead of hanging the test.
        for (int i = 0; i < 100 && store.playerCash == cash; i++)
            GameRun.Run("wait 20\nkey Space"); // advance_dialogue
        // Once security leaves, four things are expected together: a bounty of 300, security
        // standing +5, wanted1 marked 1 in wantedStatus, and the counter emptied.
        Assert.Equal(cash + 300, store.playerCash);
        Assert.Equal(5, StoreReputation.GetSecReputation());
        Assert.Equal(1, store.wantedStatus["wanted1"]);
        Assert.Null(store.currentClientInstance);
    }

    [Fact]
    public void ShotResultPrefersTheShotClientAndAugsOverWanted()
    {
        PlayerStore store = OpenStore();
        StoreClient wanted = StoreClientListWanted.CreateWanted1();
        store.currentClientInstance = StoreClientInstance.CreateClientInstance(wanted);
        // The expected results give the order of precedence: a wanted client without
        // shotCountsAsCapture is innocent, the flag makes it a capture, isAug outranks capture,
        // and a shotClientInstance on StoreUIManager is judged in place of the counter's client.
        Assert.Equal(AugHelper.SHOT_INNOCENT, AugHelper.GetShootResult()); // wanted, but a shot here is no capture
        wanted.shotCountsAsCapture = true;
        Assert.Equal(AugHelper.SHOT_WANTED_CAPTURE, AugHelper.GetShootResult());
        wanted.isAug = true;
        Assert.Equal(AugHelper.SHOT_AUG, AugHelper.GetShootResult());
        StoreUIManager.Instance.shotClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListWanted.CreateWanted3());
        Assert.Equal(AugHelper.SHOT_INNOCENT, AugHelper.GetShootResult());
    }

    [Fact]
    public void StolenHeatFollowsValueBandsAndArrestRunsOnce()
    {
        PlayerStore store = OpenStore();
        // Select is lazy, so the five items are only created and marked when Assert.Equal
        // enumerates heats; -1 marks an item InitStolenItem left unstolen.
        var heats = new[] { 17, 18, 50, 85, 140 }.Select(v =>
        {
            GameItem item = Item("glass_shard", v);
            StolenHelper.InitStolenItem(item);
            return StolenHelper.IsStolenItem(item) ? StolenHelper.GetFoundChance(item) : -1;
        });
        // Value 17 falls below the lowest band and is never stolen, 18 gives a 25 found chance, 50
        // gives 50, 85 gives 75 and 140 gives 100.
        Assert.Equal(new[] { -1, 25, 50, 75, 100 }, heats);

        Assert.False(store.ArrestCurrentClientForStolenGoods()); // nobody at the counter
        StoreClient seller = StoreClientListWanted.CreateWanted3();
        store.currentClientInstance = StoreClientInstance.CreateClientInstance(seller);
        // A successful arrest clears seller.arrestable, which is what makes the second call return
        // false.
        Assert.True(store.ArrestCurrentClientForStolenGoods());
        Assert.False(seller.arrestable);
        Assert.False(store.ArrestCurrentClientForStolenGoods()); // the arrest is already under way
    }

    // ---- J17 security inspection, contraband, permits, fines

    [Fact]
    public void AFineIsPaidInCashOrForeclosedFromStock()
    {
        PlayerStore store = OpenStore();
        store.playerCash = 400;
        // The cash covers the fine, so nothing is foreclosed: 400 - 250 = 150.
        store.PaidOrForeclose(250);
        Assert.Equal(150, store.playerCash);

        GameGridInventory stock = EmporiumEntry.Instance.invElement;
        GameItem cheap = Item("glass_shard", 50), mid = Item("wire", 100), dear = Item("kitchen_knife", 400);
        foreach (GameItem item in new[] { cheap, mid, dear }) GraphUtils.TryAcceptAll(stock, item);
        store.PaidOrForeclose(225); // 75 short: at 50% foreclosure, items worth up to 150 go
        Assert.Equal(0, store.playerCash);
        // The foreclosed items leave the grid only after frames run; cheap (50) and mid (100) make
        // the 150, so only dear (400) stays.
        EngineHost.Frames(2);
        Assert.Equal(new[] { dear }, stock.childItems.ToArray());
    }

    [Fact]
    public void ContrabandLevelsBribesAndFines()
    {
        OpenStore();
        // The names are only labels: these are ordinary catalogue items, and their contraband
        // level is attached by InitContrabandItem.
        GameItem gun = Item("glass_shard", 120);
        ContrabandHelper.InitContrabandItem(gun, 3);
        Assert.Equal(3, ContrabandHelper.GetContrabandLevel(gun));
        GameItem pills = Item("intel_sec", 80);
        ContrabandHelper.InitContrabandItem(pills, 2);
        // The expected 200 equals the two items' combined value, 120 + 80.
        Assert.Equal(200, ContrabandHelper.GetFineAmount(new List<GameItem> { gun, pills }));
        ContrabandHelper.RemoveContrabandStatus(pills);
        Assert.Equal(0, ContrabandHelper.GetContrabandLevel(pills));

        // 100 + day * 2 - security standing * 2, held within 40..400
        StoreStation.Instance.dayCounter = 10;
        StoreReputation.GetSecFaction().SetReputation(-20);
        // Traced: 100 + 10 * 2 - (-20) * 2 = 160, inside the bounds.
        Assert.Equal(160, ContrabandHelper.GetBribeAmount());
        StoreReputation.GetSecFaction().SetReputation(60);
        StoreStation.Instance.dayCounter = 5;
        // Traced: 100 + 5 * 2 - 60 * 2 = -10, raised to the floor of 40.
        Assert.Equal(40, ContrabandHelper.GetBribeAmount());
        StoreReputation.GetSecFaction().SetReputation(-200);
        StoreStation.Instance.dayCounter = 20;
        // Traced: 100 + 20 * 2 - (-200) * 2 = 540, cut to the ceiling of 400.
        Assert.Equal(400, ContrabandHelper.GetBribeAmount());

        // An inspection seizes the MID item only; the LOW one stays and its value is no loss.
        GameItem seized = Item("glass_shard", 90), kept = Item("intel_sec", 70);
        ContrabandHelper.InitContrabandItem(seized, 2);
        ContrabandHelper.InitContrabandItem(kept, 1);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, seized);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, kept);
        // The value is taken before the inspection, because the seized item is gone from the stock
        // afterwards.
        long seizedValue = seized.GetNegociatedValue();
        ContrabandHelper.StartInspection(0);
        EngineHost.Frames(2);
        Assert.Equal(seizedValue, PlayerStore.Instance.lastInspectionLossValue);
        Assert.Contains(kept, EmporiumEntry.Instance.invElement.childItems);
        Assert.DoesNotContain(seized, EmporiumEntry.Instance.invElement.childItems);
    }

    [Fact]
    public void APermitTurnsCoveredContrabandRestrictedAndRevokingRestoresIt()
    {
        OpenStore();
        GameItem gun = Item("glass_shard", 100), other = Item("intel_sec", 100);
        // Both items share the FIREARM type and differ only in level, so a level-2 permit must
        // tell them apart.
        gun.SetGameItemType("FIREARM");
        other.SetGameItemType("FIREARM");
        ContrabandHelper.InitContrabandItem(gun, 2);
        ContrabandHelper.InitContrabandItem(other, 3);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, gun);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, other);

        PermitHelper.OnPermitGranted(2, "FIREARM");
        Assert.True(PermitHelper.HavePermit("FIREARM", 2));
        Assert.False(ContrabandHelper.IsContraband(gun));
        Assert.Equal(2, ContrabandHelper.GetRestrictedLevel(gun));
        Assert.Equal(3, ContrabandHelper.GetContrabandLevel(other)); // another level is not covered

        // Revoking undoes the grant exactly: the item returns to contraband level 2 and its
        // restricted level drops to 0.
        PermitHelper.OnPermitRevoked(2, "FIREARM");
        Assert.False(PermitHelper.HavePermit("FIREARM", 2));
        Assert.Equal(2, ContrabandHelper.GetContrabandLevel(gun));
        Assert.Equal(0, ContrabandHelper.GetRestrictedLevel(gun));
    }

    // ---- J18 rent, mortgage, repossession, game over

    [Fact]
    public void GameOverShowsTheEndingScreen()
    {
        PlayerStore store = OpenStore();
        store.ExecuteGameOver("repo");
        // The ending panel is shown over several frames, so the check waits five; the reason text
        // carries the key built from "repo".
        EngineHost.Frames(5);
        Assert.True(GameOverUIManager.Instance.uiPanel.activeInHierarchy);
        Assert.Contains("mech_end_repo_reason", GameOverUIManager.Instance.reason.text);
    }

    [Fact]
    public void RepossessionAndForeclosurePickItemsByValue()
    {
        PlayerStore store = OpenStore();
        GameItem a = Item("glass_shard", 60), b = Item("intel_sec", 50), c = Item("shotgun_shell", 30);
        // Greedy from the dearest while the sum stays within the target: 60 and 30 make 90.
        Assert.Equal(new[] { a, c }, store.FindRepoItems(new List<GameItem> { c, b, a }, 100));
        // Too little within the target: the item landing nearest it is added anyway.
        GameItem big = Item("glass_shard", 150), small = Item("intel_sec", 40);
        // The expected order puts small before big, so added items follow the ones chosen within
        // the target.
        Assert.Equal(new[] { small, big }, store.FindRepoItems(new List<GameItem> { big, small }, 100));
        // Foreclosure walks from the cheapest: 240 takes 50 and 100.
        GameItem x = Item("glass_shard", 150), y = Item("intel_sec", 100), z = Item("shotgun_shell", 50);
        // Walking up from the cheapest, 50 + 100 = 150; adding x (150) would reach 300, over 240,
        // so the walk stops there.
        Assert.Equal(new[] { z, y }, store.SpendBudgetGreedy(new List<GameItem> { x, y, z }, 240));
    }

    [Fact]
    public void MortgageTermNeverDropsBelowOneWeek()
    {
        OpenStore();
        // Difficulty.Rules is static and shared by later tests, so the finally block restores the
        // term even when an assertion fails.
        int weeks = Difficulty.Rules.mortgageWeeks;
        try
        {
            Assert.Equal(Math.Max(1, weeks), PlayerStore.GetMortgageWeeks());
            Difficulty.Rules.mortgageWeeks = 0;
            Assert.Equal(1, PlayerStore.GetMortgageWeeks());
        }
        finally { Difficulty.Rules.mortgageWeeks = weeks; }
    }

    // ---- J19 world events

    [Fact]
    public void AQueuedEventStartsOnItsDayAndEndsWithItsDuration()
    {
        OpenStore();
        StoreEventManager events = StoreStation.Instance.storeEventManager;
        StoreEvent harvest = EventListNormal.CreateNutrifruitHarvest(2);
        // Queued with a delay of 2 and a duration of 2, the tracker holds 2 + 2 + cooldown days
        // for the event.
        events.QueueFuturEvent(harvest, 2);
        Assert.Equal(2 + 2 + harvest.cooldown, events.eventTracker["nutrifruitHarvest"]);
        // Each HandleFuturEvent counts one day off the delay: after the first call the event is
        // still pending, after the second it is active.
        events.HandleFuturEvent();
        Assert.False(events.IsEventActive("nutrifruitHarvest"));
        events.HandleFuturEvent();
        Assert.True(events.IsEventActive("nutrifruitHarvest"));
        // With a duration of 2 the event survives the first day end and is gone after the second.
        events.OnDayEnd();
        Assert.True(events.IsEventActive("nutrifruitHarvest"));
        events.OnDayEnd();
        Assert.False(events.IsEventActive("nutrifruitHarvest"));
    }

    [Fact]
    public void ARepeatedEventExtendsTheRunningOneByTheDifferenceOnly()
    {
        OpenStore();
        StoreEventManager events = StoreStation.Instance.storeEventManager;
        events.ActivateEvent(EventListNormal.CreateNutrifruitHarvest(2));
        events.ActivateEvent(EventListNormal.CreateNutrifruitHarvest(5));
        Assert.Single(events.GetActiveEvents(), e => e.identifier == "nutrifruitHarvest");
        Assert.Equal(5, events.GetActiveEvent("nutrifruitHarvest").duration);
        events.ActivateEvent(EventListNormal.CreateNutrifruitHarvest(1)); // never shortened
        Assert.Equal(5, events.GetActiveEvent("nutrifruitHarvest").duration);
    }

    // ---- J20 storylines

    [Fact]
    public void StorylinesAnchorOnNominalDaysOrCatchUpAwayFromOthers()
    {
        PlayerStore store = OpenStore();
        StoreClientData data = store.storeClientData;
        // Clearing both the anchors and the seeded flag makes Resolve treat the data as an older
        // save with no anchors yet.
        data.storylineAnchors = null;
        data.storylineAnchorsSeeded = false;
        StorylineSchedule.Resolve(30); // an older save: every storyline keeps its nominal day
        Assert.Equal(6, StorylineSchedule.StartDay(StorylineSchedule.GEORGIO));
        Assert.Equal(40, StorylineSchedule.StartDay(StorylineSchedule.SERPICO));
        // Visit 4 is expected 6 days after the storyline's start day of 23.
        Assert.Equal(23 + 6, StoreClientData.GetEleanorVisit4Day());

        // Georgio new to a save on day 37: the first day from 39 kept 4 days from every anchor.
        data.storylineAnchors.Remove(StorylineSchedule.GEORGIO);
        // The expected 44 means each day from 39 to 43 lies within 4 days of some anchor.
        StorylineSchedule.Resolve(37);
        Assert.Equal(44, StorylineSchedule.StartDay(StorylineSchedule.GEORGIO));
        data.storylineAnchors.Remove(StorylineSchedule.ELEANOR);
        // On day 20 the nominal day 23 has not yet passed, so no catch-up is applied.
        StorylineSchedule.Resolve(20); // not yet passed: the nominal day stays
        Assert.Equal(23, StorylineSchedule.StartDay(StorylineSchedule.ELEANOR));
    }

    // ---- J21 phone

    [Fact]
    public void DiallingAContactOpensItsCall()
    {
        PlayerStore store = OpenStore();
        StorePhoneClient wild = StorePhoneClient.GetWildPhoneClient();
        wild.phoneState = StorePhoneClient.PhoneState.Regular;
        PhoneUIManager phone = PhoneUIManager.Instance;
        phone.OpenUI();
        // Each digit character becomes its number by subtracting '0', so the contact is dialled
        // key by key as a player would.
        foreach (char d in StorePhoneClient.WILD_CLIENT_NUMBER.ToString()) phone.PressNumber(d - '0');
        EngineHost.Frames(60 * 10);
        Assert.Same(wild, phone.currentPhoneClient);
        Assert.True(wild.dialedBefore);

        // Clicking through to "end call" and past the goodbye closes the call and its bubbles.
        DialoguePhoneUIManager talk = DialoguePhoneUIManager.Instance;
        // The loop is capped at 40 steps; when the second choice bubble shows it is clicked,
        // otherwise the dialogue is advanced.
        for (int i = 0; i < 40 && talk.currentDialog != null; i++)
        {
            if (talk.dialogChoiceBubbles[1].gameObject.activeInHierarchy)
                GameRun.Run("click " + GameRun.At(talk.dialogChoiceBubbles[1].transform));
            else
                talk.OnAdvancePressed();
            GameRun.Run("wait 60");
        }
        Assert.Null(talk.currentDialog);
        Assert.False(talk.clientBubble.gameObject.activeSelf || talk.playerBubble.gameObject.activeSelf);
        GameRun.Run("wait 120");
        Assert.Null(phone.currentPhoneClient); // the goodbye's end action hangs up
    }

    [Fact]
    public void PhoneKeepsNineDigitsAndRefusesSilentOrUnknownNumbers()
    {
        PlayerStore store = OpenStore();
        PhoneUIManager phone = PhoneUIManager.Instance;
        phone.OpenUI();
        // Ten digits are pressed and the display keeps the last nine, so the leading 1 is dropped.
        foreach (int d in new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 0 }) phone.PressNumber(d);
        EngineHost.Frame();
        Assert.Equal("234567890", phone.numberDisplay.text);
        phone.PressNumber(-1); // hang up
        EngineHost.Frame();
        Assert.Equal("", phone.numberDisplay.text);

        // StopCall runs first so that each HandleCall starts from an idle phone, and the status
        // text reports how the call went.
        string Call(long number)
        {
            phone.StopCall();
            phone.HandleCall(number);
            return phone.statusDisplay.text;
        }
        Assert.Contains("ui_phone_no_answer", Call(1234)); // nobody has this number
        StorePhoneClient brewer = StorePhoneClient.GetBrewerPhoneClient();
        Assert.Contains("ui_phone_no_answer", Call(StorePhoneClient.RED_IMP_REP_NUMBER)); // not responding yet
        brewer.phoneState = StorePhoneClient.PhoneState.Regular;
        Assert.Contains("ui_phone_in_call", Call(StorePhoneClient.RED_IMP_REP_NUMBER));
        // A drop of 80 LL standing reaches LLAVOIDED, which silences the same supplier that
        // answered just before.
        StoreReputation.ModLLReputation(-80); // LLAVOIDED: suppliers stop answering
        Assert.Contains("ui_phone_no_answer", Call(StorePhoneClient.RED_IMP_REP_NUMBER));
    }

    // ---- J22 network upgrades

    [Fact]
    public void BuyingANetworkUpgradeSpendsFavorAndUnlocksIt()
    {
        PlayerStore store = OpenStore();
        store.wildFavor = 1000;
        // The cost is read before buying, because the favor check below compares against the
        // starting 1000.
        int cost = store.networkUpgrade["BUY_REFERAL"].GetCost();
        WildNetworkUI.Open(true);
        GameRun.Run("click slot_BUY_REFERAL\nclick useButton");
        Assert.True(NetworkUpgrade.IsUnlocked("BUY_REFERAL"));
        Assert.Equal(1000 - cost, store.wildFavor);

        // Cards below the first row: the second row's in view, the third's brought up by a click on the grid's
        // scrollbar under its handle; each bought by a click on its card where it is then drawn.
        cost += store.networkUpgrade["INSPECTION_INFORMANT"].GetCost() + store.networkUpgrade["DOSSIER_UPGRADE"].GetCost();
        GameRun.Run("click slot_INSPECTION_INFORMANT\nclick useButton");
        Rect bar = GameRun.Drawn(Commands.Find("scrollbar"));
        // Invariant formatting keeps '.' as the decimal mark, so the comma between x and y stays
        // the only comma in the point; the point sits 3 right and 4 up from the scrollbar's
        // bottom-left corner.
        GameRun.Run(FormattableString.Invariant($"click {bar.xMin + 3f},{bar.yMin + 4f}\nclick slot_DOSSIER_UPGRADE\nclick useButton"));
        Assert.True(NetworkUpgrade.IsUnlocked("INSPECTION_INFORMANT"));
        Assert.True(NetworkUpgrade.IsUnlocked("DOSSIER_UPGRADE"));
        Assert.Equal(1000 - cost, store.wildFavor);
    }

    [Fact]
    public void AnUpgradeWithACooldownComesBackAfterItsDays()
    {
        PlayerStore store = OpenStore();
        NetworkUpgrade removal = store.networkUpgrade["EVIDENCE_REMOVAL"];
        // Unlocking starts the cooldown, so the upgrade is not ready until OnDayStart has run
        // cooldownDuration times.
        removal.Unlock();
        Assert.False(removal.IsReady());
        for (int i = 0; i < removal.cooldownDuration; i++) removal.OnDayStart();
        Assert.True(removal.IsReady());
    }

    [Fact]
    public void NetworkLayoutFoldsChainsIntoRowsOfThree()
    {
        // Seven upgrades, u0 to u6, each requiring the one before, form one chain, which Build
        // turns into a single group holding a single card.
        var defs = new List<NetworkUpgrade>();
        for (int i = 0; i < 7; i++)
        {
            var def = new NetworkUpgrade("u" + i) { subtitle = "s" };
            if (i > 0) def.prerequisite.Add("u" + (i - 1));
            defs.Add(def);
        }
        NetworkUpgradeLayout.Card card = NetworkUpgradeLayout.Build(defs).Single().cards.Single();
        Assert.Equal(3, card.rows);
        // Seven cells fold into rows of three: indices 0 to 2 go in row 0, 3 to 5 in row 1, and 6
        // in row 2.
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2 }, card.cells.Select(c => c.row));
        // connectorToNext is false at the end of each row (cells 2 and 5) and on the last cell, so
        // no connector runs across a row break.
        Assert.Equal(new[] { true, true, false, true, true, false, false }, card.cells.Select(c => c.connectorToNext));
    }
}
