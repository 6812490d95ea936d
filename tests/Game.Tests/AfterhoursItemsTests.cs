using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// After hours (travel, scavenging, commissary, expeditions), papers, lottery and item handling, run in the store scene.
public class AfterhoursItemsTests
{
    /// <summary>A new run with the intro skipped (the menu's skip toggle), in the store.</summary>
    internal static PlayerStore Store()
    {
        GameRun.Start(Scenes.Menu);
        NewGameData.Instance.skipIntro = true;
        GameRun.Run("load " + Scenes.Store + "\nwait 300");
        return PlayerStore.Instance;
    }

    /// <summary>Opens the shutter, then closes it and confirms with Yes, so the night begins.</summary>
    static void CloseForTheNight()
    {
        GameRun.Run("click StoreShutterButton\nwait 300\nclick StoreShutterButton\nclick closeShutterYesButton\nwait 400");
    }

    static void ClickCard(string locationId)
    {
        TransitCardView card = UnityEngine.Object.FindObjectsOfType<TransitCardView>().First(c => c.location.Id == locationId);
        Commands.Click(Commands.Centre((RectTransform)card.transform));
        GameRun.Run("wait 5");
    }

    /// <summary>Door, "no backpack" choice, the map's card for the location, Travel.</summary>
    static void GoOutTo(string locationId)
    {
        GameRun.Run("click StoreDoor\nwait 5");
        Assert.True(EmporiumEntry.Instance.responseWindowClosable.IsVisible());
        GameRun.Run("click " + GameRun.At(EmporiumEntry.Instance.choices[0].Item1)); // go out without a backpack
        GameRun.Run("wait 60");
        Assert.True(TransitUI.IsOpen);

        ClickCard(locationId);
        GameRun.Run("click travelButton\nwait 60");
    }

    [Fact]
    public void LeavingTheStoreByTheDoorTravelsToDrJacksonAndBack()
    {
        PlayerStore ps = Store();
        CloseForTheNight();
        GoOutTo(AfterhourLocation.DR_JACKSON);
        Assert.Equal(AfterhourLocation.DR_JACKSON, MapUIManager.Instance.Current?.Id);
        Assert.Equal(PlayerStore.PlayerLocation.INVENTOR, ps.playerLocation);
        Assert.Equal(1, ps.GetAfterhourState(AfterhourLocation.DR_JACKSON).visits);

        GameRun.Run("click UIUpgradeMerchantPanelReturnButton");
        GameRun.Run("wait 60");
        Assert.Null(MapUIManager.Instance.Current);
        Assert.Equal(PlayerStore.PlayerLocation.IN_STORE, ps.playerLocation);
        Assert.Equal(0, ps.visitLeftTonight);
    }

    [Fact]
    public void ItemsLeftOnTheBackCounterAskBeforeGoingOut()
    {
        Store();
        CloseForTheNight();
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wire"));
        GameRun.Run("click StoreDoor\nwait 5");
        Assert.True(MapUIManager.Instance.confirmationPanel.activeSelf);
        Assert.False(EmporiumEntry.Instance.responseWindowClosable.IsVisible());
        GameRun.Run("click goOutsideYesButton\nwait 5");
        Assert.False(MapUIManager.Instance.confirmationPanel.activeSelf);
        Assert.True(EmporiumEntry.Instance.responseWindowClosable.IsVisible());
        GameRun.Run("click " + GameRun.At(EmporiumEntry.Instance.choices[0].Item1)); // no backpack: the window closes, the map opens
        Assert.False(EmporiumEntry.Instance.responseWindowClosable.IsVisible());
    }

    [Fact]
    public void ScavengingTheDumpingGroundPutsLootOnTheGroundUntilTheAttemptsRunOut()
    {
        PlayerStore ps = Store();
        CloseForTheNight();
        GoOutTo(AfterhourLocation.DUMPING_GROUND);
        Assert.Equal(AfterhourLocation.DUMPING_GROUND, MapUIManager.Instance.Current?.Id);

        // Immune to wounds and no bad luck: each search can only find loot, rolled from the scene's tables.
        ps.healthData.luck = 0;
        ps.dumpingGroundMinorWoundImmunitySearchesLeft = ps.dumpingGroundMajorWoundImmunitySearchesLeft = 6;
        int left = ScavHelper.GetScavTimeLeft(), logStart = EngineHost.Log.Count;
        GameRun.Run("click UIScavengingPanelScavengeButton");

        Assert.NotEmpty(EmporiumEntry.Instance.afterhourInventory.childItems);
        Assert.All(EmporiumEntry.Instance.afterhourInventory.childItems, i => Assert.False(string.IsNullOrEmpty(i.identifier)));
        Assert.Equal(1, ps.scavengingAttempts);
        Assert.Equal(left - 1, ScavHelper.GetScavTimeLeft());
        Assert.Equal(5, ps.dumpingGroundMinorWoundImmunitySearchesLeft);
        Assert.Equal(0, ps.healthData.woundState);

        // The budget (5 a night) refuses the sixth search.
        for (int i = 1; i < 6; i++) GameRun.Run("click UIScavengingPanelScavengeButton");
        Assert.Equal(left, ps.scavengingAttempts);
        Assert.Equal(0, ScavHelper.GetScavTimeLeft());
        Assert.DoesNotContain(EngineHost.Log.Skip(logStart), e => e.Message.StartsWith("[LootRegistry]") || e.Message.StartsWith("Could not find GameItem"));

        // Return with loot on the ground asks first (the items are lost): the prompt's two buttons show on top.
        // Cancel keeps the player here with the loot; confirm leaves (ConfirmButtonPressed runs the prompt's OK: ReturnNow).
        int loot = EmporiumEntry.Instance.afterhourInventory.childItems.Count;
        GameRun.Run("click UIScavengingPanelReturnButton\nwait 5");
        GenericConfirmationUIManager prompt = GenericConfirmationUIManager.Instance;
        Assert.True(prompt.panel.activeSelf);
        // Its message is drawn inside the prompt's box, above its buttons, and fits there.
        Rect box = GameRun.Drawn(prompt.panel.transform), body = GameRun.Drawn(prompt.bodyTMP.transform), button = GameRun.Drawn(prompt.confirmButton.transform);
        Assert.True(body.xMin >= box.xMin && body.xMax <= box.xMax && body.yMax <= box.yMax && body.yMin >= button.yMax);
        Assert.True(body.xMin < button.xMax && button.xMin < body.xMax);
        Assert.InRange(prompt.bodyTMP.preferredHeight, 1f, body.height);
        string cancel = GameRun.Run("click cancelButton\nwait 5");
        Assert.Matches("click panel/cancelButton at [0-9,]+\n", cancel);
        Assert.False(prompt.panel.activeSelf);
        Assert.Equal(AfterhourLocation.DUMPING_GROUND, MapUIManager.Instance.Current?.Id);
        Assert.Equal(loot, EmporiumEntry.Instance.afterhourInventory.childItems.Count);

        GameRun.Run("click UIScavengingPanelReturnButton\nwait 5");
        Assert.True(prompt.panel.activeSelf);
        string confirm = GameRun.Run("click confirmButton\nwait 120");
        Assert.Matches("click panel/confirmButton at [0-9,]+\n", confirm);
        Assert.False(prompt.panel.activeSelf);
        Assert.Null(MapUIManager.Instance.Current);
        Assert.Equal(PlayerStore.PlayerLocation.IN_STORE, ps.playerLocation);

        // A confirm that opens a follow-up notice on the shared prompt leaves that notice showing.
        prompt.OpenPanel("?", "yes", "no", () => prompt.OpenPanelSingleButton("!", "ok"));
        GameRun.Run("click confirmButton");
        Assert.True(prompt.panel.activeSelf);
    }

    [Fact]
    public void WoundsStopScavengingAndHealByTheirRules()
    {
        PlayerStore ps = Store();
        HealthData health = ps.healthData;

        // A fresh wound forbids searching: nothing happens, no attempt is used.
        HealthData.ReceiveMinorWound();
        Assert.Equal(2, health.woundState);
        Assert.False(health.isWoundStable);
        Assert.False(ScavHelper.CanScavenge());
        ScavHelper.ScavengeDumpingGrounds();
        Assert.Equal(0, ps.scavengingAttempts);

        // A major wound alone (5) is not serious; a second reaches 10 (serious).
        health.woundState = 0;
        HealthData.ReceiveMajorWound();
        Assert.False(HealthData.IsSeriouslyWounded());
        HealthData.ReceiveMajorWound();
        Assert.True(HealthData.IsSeriouslyWounded());

        // Stable wounds heal 4 a night: 7 becomes 3 and the fresh flag clears.
        health.woundState = 7;
        health.isWoundStable = true;
        HealthData.HandleNightlyWound();
        Assert.Equal(3, health.woundState);
        Assert.False(health.isWoundedFresh);
        Assert.True(ScavHelper.CanScavenge());

        // An unstable wound above 10 is clamped, stabilised and dropped to 9 that night.
        health.woundState = 12;
        health.isWoundStable = false;
        HealthData.HandleNightlyWound();
        Assert.Equal(9, health.woundState);
        Assert.True(health.isWoundStable);

        // Attempts grow both wound chances: 4 attempts give a major chance of 2 (1 + 4 * 0.25).
        ps.scavengingAttempts = 4;
        Assert.Equal(2f, ScavHelper.GetMajorWoundChance());
        Assert.Equal(9f, ScavHelper.GetMinorWoundChance());
        Assert.Equal(ScavHelper.GetMaxScavAttempts() - 4, ScavHelper.GetScavTimeLeft());
    }

    [Fact]
    public void CommissarySpendsRedeemedStampsOnlyWhenCreditAndStockAllow()
    {
        PlayerStore ps = Store();
        CommissaryData shop = ps.commissaryData;

        // A genuine food stamp, owned and activated, adds its amount to the commissary credit.
        GameItem stamp = PreBuiltItemHelper.CreateRealStamp80();
        GeneralHelper.SetItemOwned(stamp, true);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, stamp);
        int credit = shop.redeemedCredit;
        GameRun.DoubleClick(stamp);
        Assert.Equal(credit + 80, shop.redeemedCredit);
        Assert.DoesNotContain(stamp, EmporiumEntry.Instance.invElement.childItems);

        // nutrifruit costs 12 and starts with 4 * 2 = 8 in stock.
        shop.redeemedCredit = 30;
        Assert.Equal(8, shop.GetStock("nutrifruit"));
        shop.BuyItem("nutrifruit");
        Assert.Equal(18, shop.redeemedCredit);
        Assert.Equal(7, shop.GetStock("nutrifruit"));
        Assert.Contains(EmporiumEntry.Instance.afterhourInventory.childItems, i => i.identifier == "nutrifruit");

        // Too little credit, an empty stock or an unknown id leave everything as it was.
        shop.BuyItem("water_ration"); // 30 > 18
        Assert.Equal(18, shop.redeemedCredit);
        shop.GetItemData("processed_meat").StockCount = 0;
        shop.BuyItem("processed_meat");
        shop.BuyItem("no_such_item");
        Assert.Equal(18, shop.redeemedCredit);
        Assert.Single(EmporiumEntry.Instance.afterhourInventory.childItems);
    }

    [Fact]
    public void TheCommissaryPanelSellsForRedeemedStampsAndRefusesABuyWithoutEnough()
    {
        PlayerStore ps = Store();
        ps.isStampIntroduced = true;
        CloseForTheNight();
        GoOutTo(AfterhourLocation.COMMISSARY);
        GameItem stamp = PreBuiltItemHelper.CreateRealStamp80();
        GeneralHelper.SetItemOwned(stamp, true);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, stamp);

        // 80 in stamps buys two water rations at 30; the third is refused with 20 left.
        GameRun.Run("click Trade\nclick redeemStampsButton\nclick buy_water_ration\nclick buy_water_ration\nclick buy_water_ration");
        Assert.Equal(20, ps.commissaryData.redeemedCredit);
        Assert.Equal(2, EmporiumEntry.Instance.afterhourInventory.childItems.Count(i => i.identifier == "water_ration"));
        GameRun.Run("click commissaryCloseButton");
        Assert.False(CommissaryUIManager.Instance.panel.activeSelf);
    }

    /// <summary>Rings the bell and sends away whoever comes before the client with that id.</summary>
    static void CallUntil(string id)
    {
        for (int i = 0; i < 20 && PlayerStore.Instance.currentClientInstance?.GetClientBlueprint().identifier != id; i++)
            GameRun.Run("click StoreDismissButton\nwait 60\nclick StoreBell\nwait 120");
        Assert.Equal(id, PlayerStore.Instance.currentClientInstance?.GetClientBlueprint().identifier);
        for (int i = 0; i < 20 && DialogUIManager.Instance.currentDialog != null; i++) GameRun.Run("key Space\nwait 20");
    }

    [Fact]
    public void TheOrganizerPerksHirelingSetsOutWhenDismissedAndReturnsWithALogAfterTheNight()
    {
        // A second run (the index counts one) offers the perks; the menu's skip toggle skips the intro day.
        File.WriteAllText(Path.Combine(GameRun.Start(Scenes.Menu), "saves_index.es3"), "{\"totalRunCount\":1}");
        NewGameData.Instance.skipIntro = true;
        GameRun.Run("click Close\nclick New Game\nclick continueButton\nclick nextButton\nclick perk_expedition_organizer\nclick continueButton\nclick continueButton\nwait 300");
        PlayerStore ps = PlayerStore.Instance;
        Hireling juan = Assert.Single(ps.expeditionData.hirelings);
        GameItem sign = EmporiumEntry.Instance.GetAllItems().Single(i => i.identifier == "sign_expedition");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.showcaseElement, sign);
        // Another hireling's equipment box lies in the store: setting out takes only Juan's.
        ExpeditionHelper.MintHirelingEquipment("hireling_other");
        GameItem otherBox = ExpeditionHelper.GetHirelingEquipment("hireling_other");
        GraphUtils.EmporiumTryAdd(otherBox);

        GameRun.Run("click StoreShutterButton\nwait 200\nclick StoreBell\nwait 120");
        CallUntil("hireling");
        Assert.NotNull(EmporiumEntry.Instance.GetAllItems().Find(i => i.identifier == "expedition_box"));
        GameRun.Run("click StoreDismissButton\nwait 60");
        Assert.Same(otherBox, Assert.Single(EmporiumEntry.Instance.GetAllItems(), i => i.identifier == "expedition_box"));
        Assert.Equal(Hireling.HirelingStatus.OnExpedition, juan.status);
        Assert.Same(juan, Assert.Single(ps.expeditionData.ongoingExpeditions).hireling);

        // The night runs the expedition; the next day the hireling reports at the counter.
        CloseForTheNight();
        GameRun.Run("click StoreBedroll\nwait 30\nclick ui_end_day\nwait 200");
        GameRun.Run("click StoreShutterButton\nwait 200\nclick StoreBell\nwait 120");
        CallUntil("hireling_return");
        Assert.Contains(EmporiumEntry.Instance.frontInvinvElement.childItems, i => i.identifier == "expedition_log");
        Assert.Contains(EmporiumEntry.Instance.frontInvinvElement.childItems, i => i.identifier == "expedition_box");
        Assert.Empty(ps.expeditionData.ongoingExpeditions);
        Assert.Equal(juan.IsInjured() ? Hireling.HirelingStatus.Injured : Hireling.HirelingStatus.Available, juan.status);
    }

    [Fact]
    public void HirelingHealthClampsAndDecidesInjury()
    {
        Hireling h = HirelingListUnique.Juan();
        h.Damage(49);
        h.UpdateInjuredStatus();
        Assert.Equal(Hireling.HirelingStatus.Available, h.status); // 51 is above half
        h.Damage(1);
        h.UpdateInjuredStatus();
        Assert.Equal(Hireling.HirelingStatus.Injured, h.status);  // 50 or below is injured
        h.Damage(500);
        Assert.Equal(0, h.health);
        h.Heal(500);
        Assert.Equal(h.maxHealth, h.health);
    }

    [Fact]
    public void LotteryTicketsGetSixDistinctNumbersAndAreCheckedAgainstTheDraw()
    {
        Store();
        GameItem ticket = DirectoryMaster.Item("lottery_ticket", true);
        string number = ticket.GetTagReadonly(LotteryHelper.LOTTERY_NUMBER_TAG).GetString();
        int[] n = number.Split(' ').Select(int.Parse).ToArray();
        Assert.Equal(6, n.Distinct().Count());
        Assert.Equal(n.OrderBy(x => x), n);
        Assert.All(n, x => Assert.InRange(x, 1, 49));
        Assert.All(number.Split(' '), p => Assert.Equal(2, p.Length)); // D2: "07"
        Assert.True(LotteryHelper.IsLotteryNumberTaken(LotteryHelper.GetCurrentEdition(), number));

        // Matching is numeric: unpadded winning numbers match too. Three matches win 300.
        string win = string.Join(" ", n.Take(3).Concat(Enumerable.Range(1, 49).Except(n).Take(3)));
        Assert.Equal(3, LotteryHelper.CountMatches(ticket, win));
        LotteryHelper.CheckTicket(ticket, win);
        Assert.Equal(LotteryHelper.MATCH_3_PRIZE, ticket.unitValue);
        Assert.True(LotteryHelper.CanRedeemPrize(ticket));

        // One match pays nothing: the ticket becomes an old ticket worth 1, no longer a LOTTERY item.
        GameItem loser = DirectoryMaster.Item("lottery_ticket", true);
        int[] m = loser.GetTagReadonly(LotteryHelper.LOTTERY_NUMBER_TAG).GetString().Split(' ').Select(int.Parse).ToArray();
        LotteryHelper.CheckTicket(loser, string.Join(" ", m.Take(1).Concat(Enumerable.Range(1, 49).Except(m).Take(5))));
        Assert.Equal(1, loser.unitValue);
        Assert.False(loser.IsTag(LotteryHelper.LOTTERY_IS_WINNING_TAG));
        Assert.False(LotteryHelper.CanRedeemPrize(loser));
    }

    [Fact]
    public void ScratchersPayOnlyForScratchedMatchesAndRedeemWhenFullyScratched()
    {
        Store();
        GameItem card = DirectoryMaster.Item("scratcher", true);
        // Force symbols 1 (nutrifruit), 1, 3.
        foreach (var (i, sym) in new[] { (1, 1), (2, 1), (3, 3) })
            card.ModifyTag(ScratcherHelper.SCRATCHER_SYMBOL + i, st => st.Enable().SetInt(sym));

        ScratcherHelper.MarkSymbolScratched(card, 1);
        Assert.Equal(0, card.unitValue); // a single scratch pays nothing
        ScratcherHelper.MarkSymbolScratched(card, 2);
        Assert.Equal(ScratcherHelper.MATCH_2_SPECIAL_REWARD, card.unitValue); // a nutrifruit pair
        Assert.False(ScratcherHelper.IsFullyScratched(card));
        Assert.False(ScratcherHelper.TryRedeemPrize(card));

        ScratcherHelper.MarkSymbolScratched(card, 3);
        Assert.True(ScratcherHelper.IsFullyScratched(card));
        long cash = PlayerStore.Instance.GetCash();
        Assert.True(ScratcherHelper.TryRedeemPrize(card));
        Assert.Equal(cash + ScratcherHelper.MATCH_2_SPECIAL_REWARD, PlayerStore.Instance.GetCash());
    }

    [Fact]
    public void DoubleClickingANoteOrTheDossiersTutorialPageOpensItsPaperPanel()
    {
        Store();
        GameItem note = DirectoryMaster.Item("handnote", true);
        note.ModifyTag("HANDNOTE_TITLE", st => st.Enable().SetString("Dear shopkeeper"));
        note.ModifyTag("HANDNOTE_SIGN", st => st.Enable().SetString("Lun"));
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, note);
        GameRun.Run("wait 2");
        GameRun.DoubleClick(note);
        Assert.True(HandnoteUIManager.Instance.panel.activeSelf);
        Assert.Equal("Dear shopkeeper", HandnoteUIManager.Instance.title.text);
        Assert.Equal("Lun", HandnoteUIManager.Instance.sign.text);
        GameRun.Run("click handnoteCloseButton");
        Assert.False(HandnoteUIManager.Instance.panel.activeSelf);

        // The dossier holds the mentor's book (a run without the intro), the book its tutorial pages.
        GameItem dossier = EmporiumEntry.Instance.dossier;
        GameRun.DoubleClick(dossier);
        GameItem book = GraphUtils.FindAllChildrenType<GameItem>(dossier, i => i.identifier == "tutorial_book").Single();
        GameRun.DoubleClick(book);
        GameItem page = GraphUtils.FindAllChildrenType<GameItem>(book, i => i.identifier == "tutorial_page")[0];
        GameRun.DoubleClick(page);
        Assert.True(PaperUIManager.Instance.panel.activeSelf);
        Assert.Equal(page.GetTagReadonly("TUTORIAL_PAGE_TITLE").GetString(), PaperUIManager.Instance.title.text);
        GameRun.Run("click paperCloseButton");
        Assert.False(PaperUIManager.Instance.panel.activeSelf);

        // Joe's business card, in the dossier from the start, shows on a double click and closes with its button.
        GameRun.DoubleClick(GraphUtils.FindAllChildrenType<GameItem>(dossier, i => i.identifier == "joe_card").Single());
        Assert.Contains("\"JoeWildBusinessCard\"", GameRun.Run("screen"));
        Assert.DoesNotContain("on top there", GameRun.Run("click JoeWildBusinessCardCloseButton"));
        Assert.False(PaperUIManager.Instance.JoeWildBusinessCard.activeSelf);
        Assert.DoesNotContain("\"JoeWildBusinessCard\"", GameRun.Run("screen"));
    }

    [Fact]
    public void AcceptingAnItemMovesItAndReturnsWhatDidNotFit()
    {
        Store();
        EmporiumEntry entry = EmporiumEntry.Instance;
        GameItem item = DirectoryMaster.Item("scrap_metal", true);
        Assert.Equal(0, GraphUtils.TryAcceptAll(entry.invElement, item));
        Assert.Contains(item, entry.invElement.childItems);

        // Accepting it elsewhere moves it: it leaves the first inventory.
        Assert.Equal(0, GraphUtils.TryAcceptAll(entry.backInvinvElement, item));
        Assert.Contains(item, entry.backInvinvElement.childItems);
        Assert.DoesNotContain(item, entry.invElement.childItems);

        // An inventory that refuses every item hands all units back; a null item or node moves nothing.
        var closed = new GameGridInventory(4, 4);
        closed.mayInventoryAddItemFunc = (_, _) => false;
        Assert.Equal(item.unitCount, GraphUtils.TryAcceptAll(closed, item));
        Assert.Contains(item, entry.backInvinvElement.childItems);
        Assert.Equal(0, GraphUtils.TryAcceptAll(entry.invElement, null));
        Assert.Equal(0, GraphUtils.TryAcceptAll(null, item));
    }
}
