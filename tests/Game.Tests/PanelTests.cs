/*
 * Drives the store's panels through GameRun's scripted commands (click, drag, type, key, mouse,
 * wait, screen) in a scene prepared by AfterhoursItemsTests.Store or the menu, then checks both
 * game state and the text dump that "screen" returns. Names in that dump appear in quotes, so the
 * tests match them with the quotes included. The helpers put items into the player's inventory,
 * open the inspection panel and advance dialogues. Every test ends with NoErrors, so any error the
 * game logged fails it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The store's panels as the player uses them: inspection and appraisal (J9, J10), the scale, reputation (J15), the
// newspaper and calendar (J19), the phone book (J21), the exchange (J8), the scratcher (J38), the tutorial (J41) and
// the guides (J37).
public class PanelTests
{
    /// <summary>An owned item in the player's inventory.</summary>
    static GameItem Own(string id) => Own(DirectoryMaster.Item(id));

    /// <summary>
    /// Marks the item owned and adds it to the inventory element, then waits so the addition has
    /// taken effect before the caller drags or clicks the item.
    /// </summary>
    static GameItem Own(GameItem item)
    {
        GeneralHelper.SetItemOwned(item, true);
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, item);
        GameRun.Run("wait 2");
        return item;
    }

    /// <summary>Drags the magnifier onto an item: the inspection panel opens on it.</summary>
    static void Inspect(GameItem magnifier, GameItem item) => GameRun.Run("drag " + GameRun.At(magnifier) + " " + GameRun.At(item) + "\nwait 5");

    /// <summary>
    /// Presses Space until no dialogue is current, at most 40 times; the cap lets a stuck dialogue
    /// fall through to the caller's assertions instead of looping forever.
    /// </summary>
    static void FinishDialogue()
    {
        for (int i = 0; i < 40 && DialogUIManager.Instance.currentDialog != null; i++) GameRun.Run("key Space\nwait 20");
    }

    /// <summary>
    /// The failure message joins every recorded error with a separator, so each one shows in the
    /// test output.
    /// </summary>
    static void NoErrors()
    {
        List<string> errors = GameRun.Errors();
        Assert.True(errors.Count == 0, string.Join("\n---\n", errors));
    }

    /// <summary>
    /// ToList takes a copy, so later moves on the counter do not change a list the caller is still
    /// reading.
    /// </summary>
    static List<GameItem> Counter() => EmporiumEntry.Instance.frontInvinvElement.childItems.ToList();

    [Fact]
    public void AnAppraisalEstimateTypedOnThePanelIsPaidAndAFarOffOneRefused()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        // Without the introduction flag the appraisal flow would not be on offer, so it is set
        // before the shutter opens.
        ps.isAppraisalIntroduced = true;
        GameRun.Run("click StoreShutterButton\nwait 200");
        StoreClient client = StoreClientListAppraisal.CreateAppraisalRandom();
        // Inserted at index 0 so the next bell calls this client ahead of the day's queue.
        ps.storeClientManager.clientStack.Insert(0, client);
        GameRun.Run("click StoreBell\nwait 120");
        FinishDialogue();
        GameItem item = Counter().First(i => i.IsTag("APPRAISAL_ITEM"));
        GameItem magnifier = Own("magnifier");
        int correct = AppraisalHelper.GetCorrectBaseValue(item), cash = ps.playerCash;

        // The 12 backspaces clear whatever an earlier estimate left in the field before the new
        // value is typed.
        void Estimate(int value)
        {
            Inspect(magnifier, item);
            GameRun.Run("click apprisalServiceInputField\ntype " + new string('\b', 12) + value + "\nclick Estimate\nwait 5");
        }
        // Three times the correct value is refused: cash stays the same and the client's
        // impatience is left at 49.
        Estimate(correct * 3);
        Assert.Equal(cash, ps.playerCash);
        Assert.Equal(49, client.clientImpatience);
        Estimate(correct);
        // Junior rank: base fee 20 plus 15% of a perfect estimate.
        Assert.Equal(cash + 20 + correct * 15 / 100, ps.playerCash);
        NoErrors();
    }

    [Fact]
    public void AConfrontChosenOnTheInspectionPanelPlaysItsDialogue()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        GameRun.Run("click StoreShutterButton\nwait 200");
        // The client is set directly as the current one, with a faction, so the confrontation has
        // someone to speak to.
        ps.currentClientInstance = StoreClientInstance.CreateClientInstance(new StoreClient { clientFaction = "FACTION_LOWER_LEVEL" });
        GameItem pack = PreBuiltItemHelper.FakeCigaretteStory(); // shown genuine, really counterfeit: seal and logo flaws
        ps.AddDirectSellingItemToTable(pack);
        Inspect(Own("magnifier"), pack);

        GameRun.Run("click toggle3\nclick Confront\nwait 10"); // the seal
        Assert.NotNull(DialogUIManager.Instance.currentDialog);
        FinishDialogue();
        // Exposure is read from the feature the confrontation targeted, after its dialogue has run
        // to the end.
        Assert.True(pack.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE").IsExposed());
        NoErrors();
    }

    [Fact]
    public void TheScaleShowsTheWeightOfTheItemOnTheBackCounter()
    {
        AfterhoursItemsTests.Store();
        GameItem item = DirectoryMaster.Item("wire");
        // A weight of 1250 is shown as "1.25 kg", so the stored weight is read as grams.
        GeneralHelper.SetItemWeight(item, 1250);
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, item);
        Assert.Contains("\"1.25 kg\"", GameRun.Run("click StoreScale\nscreen"));
        NoErrors();
    }

    [Fact]
    public void TheFeedbackBoxShowsEachFactionWithItsPerks()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        GameRun.Run("click FeedbackBox");
        GameObject layout = ReputationUIManager.Instance.layout;
        // One reputation element is expected for each store reputation, and one perk element for
        // each perk across all of them.
        Assert.Equal(ps.storeReputations.Count, layout.GetComponentsInChildren<ReputationElement>().Length);
        PerkElement[] perks = layout.GetComponentsInChildren<PerkElement>();
        Assert.Equal(ps.storeReputations.Sum(r => r.perks.Count), perks.Length);
        // Pointing at a perk shows its threshold in the tooltip.
        Vector2 perk = Commands.Centre((RectTransform)perks[0].transform);
        // Invariant culture keeps the decimal point a dot, whatever the machine's locale, so the
        // mouse command parses.
        GameRun.Run("mouse " + perk.x.ToString(CultureInfo.InvariantCulture) + " " + perk.y.ToString(CultureInfo.InvariantCulture));
        Assert.EndsWith("/200", ReputationUIManager.Instance.perkTitle.text);
        // The upper faction's top perk marker lies over the display case: the panel is drawn over the item windows,
        // so the pointer finds the marker there.
        int upper = ps.storeReputations.FindIndex(r => r.factionId == StoreReputation.FACTION_UPPER_LEVEL);
        // Takes the upper faction's perk marker with the largest centre y.
        Vector2 top = layout.GetComponentsInChildren<ReputationElement>()[upper].GetComponentsInChildren<PerkElement>()
            .Select(p => Commands.Centre((RectTransform)p.transform)).OrderBy(c => c.y).Last();
        GameRun.Run("mouse " + top.x.ToString(CultureInfo.InvariantCulture) + " " + top.y.ToString(CultureInfo.InvariantCulture));
        // The tooltip ends with the perk threshold over 200, here the largest threshold among the
        // upper faction's perks.
        Assert.EndsWith(" " + ps.storeReputations[upper].perks.Max(p => p.perkThreshold) + "/200", ReputationUIManager.Instance.perkTitle.text);
        NoErrors();
    }

    [Fact]
    public void TheNewspaperShowsTheDaysArticlesAndTheCalendarItsTwoWeeks()
    {
        AfterhoursItemsTests.Store();
        StoreEventManager events = StoreStation.Instance.storeEventManager;
        events.ActivateEvent(EventListNormal.CreateWaterTreatmentPlantBreakdown());
        string screen = GameRun.Run("click NewsPaper\nscreen");
        List<StoreEvent> shown = events.GetActiveEvents().Where(e => !e.isHiddenFromNewsPaper).ToList();
        // Without this check, Assert.All would pass on an empty list and prove nothing.
        Assert.NotEmpty(shown);
        Assert.All(shown, e => Assert.Contains("\"" + e.newsName + "\"", screen));
        GameRun.Run("click newsCloseButton");
        Assert.False(NewsUIManager.Instance.uiGameObject.activeSelf);

        // The calendar's last day (14) is on screen, and its rent row shows the event where it is drawn.
        GameRun.Run("click StoreCalendar");
        CalendarEventElement rent = AdvCalendarUIManager.Instance.gridLayoutGroup.GetComponentsInChildren<CalendarDayElement>()
            .Single(d => d.dayNumber == 14).eventElements.First(e => e.gameObject.activeSelf && e.storeEvent != null);
        Vector2 at = Commands.Centre((RectTransform)rent.transform);
        // The centre must lie inside the 1920x1080 screen before it is clicked; otherwise the
        // click would miss the row.
        Assert.True(at.x >= 0f && at.x < 1920f && at.y >= 0f && at.y < 1080f, "day 14's rent row at " + at);
        GameRun.Run(FormattableString.Invariant($"click {at.x},{at.y}"));
        Assert.Equal(rent.storeEvent.GetDisplayName(), AdvCalendarUIManager.Instance.detailNameTMP.text);
        NoErrors();
    }

    [Fact]
    public void ThePhoneBookListsADialledContactAndQuickDialsIt()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        var (number, contact) = ps.PhoneClientDict.First();
        // A contact is marked as dialled before and put in the Regular state so that the phone
        // book lists it.
        contact.dialedBefore = true;
        contact.phoneState = StorePhoneClient.PhoneState.Regular;
        GameRun.Run("click StorePhoneObject");
        Assert.Contains(contact.GetLocalizedDisplayName(), GameRun.Run("screen"));
        string click = GameRun.Run("click " + contact.GetLocalizedDisplayName() + "\nwait 5");
        // The output of the click command is the assertion's message, so a miss shows what the
        // click landed on.
        Assert.True(PhoneUIManager.Instance.currentPhoneClient == contact, click);
        GameRun.Run("click phoneCloseButton");
        NoErrors();
    }

    [Fact]
    public void APromotionalOfferListedOnTheExchangeDirectiveIsTradedOvernight()
    {
        PlayerStore ps = AfterhoursItemsTests.Store();
        ExchangeManager exchange = ps.exchangeManager;
        exchange.isExchangeUnlocked = true;
        StoreService janitor = StoreService.GetJanitorialService(); // the exchange trades on nights the bin is emptied
        janitor.unlocked = true;
        janitor.isUsing = true;
        // Only an active offer whose conditions all name an item will do, because each good is
        // built from its item id below.
        ExchangeBarter offer = exchange.promotionalBarter.First(b => exchange.activePromotionalBarterIds.Contains(b.identifier)
            && b.conditions.All(c => !string.IsNullOrEmpty(c.requiredItemId)));
        GameRun.DoubleClick(Own("exchange_directive"));
        Assert.Contains("\"" + offer.identifier + "\"", GameRun.Run("screen\nclick exchangeCloseButton"));

        List<GameItem> goods = offer.conditions.Select(c => DirectoryMaster.Item(c.requiredItemId)).ToList();
        foreach (GameItem item in goods) GraphUtils.TryAcceptAll(EmporiumEntry.Instance.trashcan, item);
        // Opens the shutter, lets the day run, then closes it through the confirmation. Sleeping
        // on the bedroll then ends the day, which is when the trade is checked.
        GameRun.Run("click StoreShutterButton\nwait 300\nclick StoreShutterButton\nclick closeShutterYesButton\nwait 400");
        GameRun.Run("click StoreBedroll\nwait 5\nclick ui_end_day\nwait 600");
        // One overnight trade leaves the counter one below the per-night count, and the traded
        // goods are gone from the bin.
        Assert.Equal(offer.barterCounterPerNight - 1, offer.currentBarterCounter);
        Assert.All(goods, g => Assert.DoesNotContain(g, GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.trashcan)));
        NoErrors();
    }

    [Fact]
    public void AScratcherOpensAndScratchingASlotSpendsTheTicket()
    {
        AfterhoursItemsTests.Store();
        GameItem ticket = Own("scratcher");
        GameRun.DoubleClick(ticket);
        Vector2 slot = Commands.Centre((RectTransform)ScratcherUIManager.Instance.scratchInputs[0].transform);
        // A 200-pixel horizontal drag across the first slot's centre scratches it.
        GameRun.Run(FormattableString.Invariant($"drag {slot.x - 100},{slot.y} {slot.x + 100},{slot.y}"));
        Assert.False(ticket.IsTag(ScratcherHelper.SCRATCHER_NEW_TAG));
        Assert.Equal(0, ticket.unitValue);
        GameRun.Run("click scratcherTurnButton\nclick scratcherCloseButton");
        Assert.False(ScratcherUIManager.Instance.ui.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheFirstTutorialHintShowsAndAdvancesOnTheShutter()
    {
        GameRun.Start(Scenes.Menu);
        // A new game from the menu, through the three continue screens, then a wait for the store
        // to load.
        GameRun.Run("click WelcomeCloseButton\nclick New Game\nclick continueButton\nclick continueButton\nclick continueButton\nwait 200");
        Assert.Contains("\"controlHintOverlay\"", GameRun.Run("screen"));
        Assert.Contains("\"tutorialOpenShutterDoor\"", GameRun.Run("key O\nscreen"));
        // Clicking the shutter moves the tutorial on: the tutorial2 hint shows and the
        // open-shutter hint is gone.
        string screen = GameRun.Run("click StoreShutterButton\nwait 10\nscreen");
        Assert.Contains("\"tutorial2\"", screen);
        Assert.DoesNotContain("\"tutorialOpenShutterDoor\"", screen);
        NoErrors();
    }

    [Fact]
    public void AGuidePageOpensAndClosesWithItsButton()
    {
        AfterhoursItemsTests.Store();
        GameRun.DoubleClick(Own("stamp_guide"));
        Assert.Contains("\"foodStampGuidePanel\"", GameRun.Run("screen"));
        GameRun.Run("click foodStampGuidePanelCloseButton");
        Assert.False(PaperUIManager.Instance.foodStampGuidePanel.activeSelf);
        NoErrors();
    }
}
