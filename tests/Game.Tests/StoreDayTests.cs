using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The store day (jobs J4-J7), played from a new game the way the player reaches it: the menu's New Game, then Continue
// through specialization, perks and difficulty, into the store on day 1 with its story customers.
public class StoreDayTests
{
    static PlayerStore NewGameInStore()
    {
        GameRun.Start(Scenes.Menu);
        GameRun.Run("click WelcomeCloseButton\nclick New Game\nclick continueButton\nclick continueButton\nclick continueButton\nwait 100");
        Assert.Equal(Scenes.Store, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        return PlayerStore.Instance;
    }

    static string Current(PlayerStore ps) => ps.currentClientInstance?.GetClientBlueprint().identifier;

    /// <summary>Presses the advance-dialogue key until `id` is no longer at the counter, then lets the next one walk in.</summary>
    static void TalkUntilGone(PlayerStore ps, string id)
    {
        for (int i = 0; i < 20 && Current(ps) == id; i++) GameRun.Run("key Space\nwait 30");
        GameRun.Run("wait 120");
    }

    static List<GameItem> Counter() => EmporiumEntry.Instance.frontInvinvElement.childItems;

    /// <summary>
    /// Day 1 up to the second story customer: the mentor talks, the scavenger lays out food; the player drags it to the
    /// back counter and buys it on the tablet, then rings the scavenger off and the buyer walks in.
    /// </summary>
    static (int cashBefore, int price, List<GameItem> food) BuyTheScavengersFoodAndCallTheBuyer(PlayerStore ps)
    {
        GameRun.Run("click StoreShutterButton\nwait 180\nclick StoreBell\nwait 90");
        TalkUntilGone(ps, "mentor");
        GameRun.Run("click StoreBell\nwait 90");
        Assert.Equal("food_scav_story", Current(ps));
        for (int i = 0; i < 4 && !Counter().Any(x => !GeneralHelper.IsItemOwned(x)); i++) GameRun.Run("key Space\nwait 30");
        var food = Counter().Where(x => !GeneralHelper.IsItemOwned(x)).ToList();
        // Each dragged straight down onto the back counter, the rightmost first: the tablet opens when the first lands
        // there and covers the counters' right end.
        foreach (string from in food.Select(GameRun.At).OrderByDescending(p => int.Parse(p.Split(',')[0])))
            GameRun.Run($"drag {from} to {from.Split(',')[0]},524");
        Assert.All(food, x => Assert.Contains(x, EmporiumEntry.Instance.backInvinvElement.childItems));
        int cash = ps.playerCash, price = food.Sum(x => (int)x.GetNegociatedValue());
        // One row an item, one under another: a click on the top row expands that row, a second click folds it again.
        GameRun.Run("wait 5");
        RectTransform top = UnityEngine.Object.FindObjectsOfType<TabletListRow>().Select(r => (RectTransform)r.transform)
            .OrderByDescending(r => Commands.Centre(r).y).First();
        string name = top.Find("Visuals/Name").GetComponent<TMPro.TMP_Text>().text;
        Vector2 at = Commands.Centre(top);
        Commands.Click(at);
        Assert.Equal(name, NegociationUIManager.Instance.currentNegociatedItem.GetDisplayName());
        Commands.Click(at);
        // The tablet opened when the food reached the back counter; it covers the bell, so it is closed after buying.
        GameRun.Run("click ui_nego_buy_items");
        GameRun.Run("click closeButton\nwait 30\nclick StoreBell\nwait 200");
        return (cash, price, food);
    }

    [Fact]
    public void OpeningTheShutterQueuesTheDaysCustomersAndOpensTheStore()
    {
        PlayerStore ps = NewGameInStore();
        Assert.Equal(PlayerStore.StoreState.MORNING, ps.storeState);
        Assert.Empty(ps.storeClientManager.clientStack);
        // A prop's hover text follows the store's state; leaving the prop hides it.
        string Hover(string prop)
        {
            GameRun.Run("mouse " + GameRun.At(Commands.Find(prop)));
            return GameRun.Tooltip();
        }
        Assert.Contains("inte_bell_closed", Hover("StoreBell"));
        Assert.Contains("'door_day_not_over'", Hover("StoreDoor"));
        Assert.Contains("'inte_sleep_cant'", Hover("StoreBedroll"));
        GameRun.Run("mouse 960 540");
        Assert.Null(GameRun.Tooltip());
        TMPro.TMP_Text counter = Commands.Find("clientCounterTMP").GetComponent<TMPro.TMP_Text>();
        Assert.Equal("", counter.text);

        GameRun.Run("click StoreShutterButton\nwait 10");

        Assert.Equal(PlayerStore.StoreState.OPEN, ps.storeState);
        // StoreClientManager.HandleClientFromIntro, day 1 of the story.
        Assert.Equal(new[] { "mentor", "food_scav_story", "spacerFoodStory", "spacerFoodStory2", "wanted_intro" },
            ps.storeClientManager.clientStack.Select(c => c.identifier));
        Assert.Contains("inte_bell_next", Hover("StoreBell"));
        Assert.Contains("'inte_sleep_cant_open'", Hover("StoreBedroll"));
        // The client counter shows how many customers are left, and says so on hover.
        Assert.Equal("5", counter.text);
        Assert.Contains("inte_client_counter", Hover("StoreClientCounter"));
    }

    [Fact]
    public void ShutterIgnoresClicksWhileMovingAndStaysOpenWhileAnUndismissableCustomerWaits()
    {
        PlayerStore ps = NewGameInStore();
        GameRun.Run("click StoreShutterButton\nwait 10\nclick StoreShutterButton");
        // Locked for the 2.75 s travel: no second opening, no second day of customers.
        Assert.Equal(5, ps.storeClientManager.clientStack.Count);

        GameRun.Run("wait 200\nclick StoreShutterButton\nwait 10");
        // The mentor cannot be dismissed, so the day cannot end (CanEndDay) and nothing asks to close.
        Assert.Equal(PlayerStore.StoreState.OPEN, ps.storeState);
        Assert.False(StoreUIManager.Instance.closeShutterConfirmationPanel.activeSelf);
    }

    [Fact]
    public void BellCallsTheFirstCustomerWhoWalksInTalksAndLeavesAfterTheDialogue()
    {
        PlayerStore ps = NewGameInStore();
        GameRun.Run("click StoreShutterButton\nwait 180\nclick StoreBell");
        // First in, first out: index 0 is served and removed.
        Assert.Equal("mentor", Current(ps));
        Assert.Equal("food_scav_story", ps.storeClientManager.clientStack[0].identifier);

        GameRun.Run("wait 90");
        StoreClient mentor = ps.currentClientInstance.GetClientBlueprint();
        Assert.True(ps.isClientArrived);
        Assert.Same(mentor.mainDialogue, DialogUIManager.Instance.GetCurrentDialog());
        Assert.Contains(mentor.mainDialogue.plainText, GameRun.Run("screen"));

        // The mentor is not dismissable: the bell leaves him at the counter.
        GameRun.Run("click StoreBell\nwait 5");
        Assert.Equal("mentor", Current(ps));

        TalkUntilGone(ps, "mentor");
        // The dialogue's end actions hand over two notes (owned) and dismiss him.
        Assert.Null(ps.currentClientInstance);
        Assert.Equal(2, Counter().Count(x => x.identifier == "tutorial_page" && GeneralHelper.IsItemOwned(x)));
    }

    [Fact]
    public void BuyingFromASellerAndSellingToABuyerMovesCashOwnershipBudgetAndReputation()
    {
        PlayerStore ps = NewGameInStore();
        var (cashBefore, price, food) = BuyTheScavengersFoodAndCallTheBuyer(ps);
        Assert.Equal(5, food.Count);
        Assert.True(price > 0);
        Assert.Equal(cashBefore - price, ps.playerCash);
        Assert.All(food, x => Assert.True(GeneralHelper.IsItemOwned(x)));

        Assert.Equal("spacerFoodStory", Current(ps));
        StoreClient buyer = ps.currentClientInstance.GetClientBlueprint();
        GameItem bar = food.First(x => x.identifier == "cat_bar");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, bar);
        Assert.True(ps.CanSellThisItem(bar));
        int value = (int)bar.GetNegociatedValue(), cash = ps.playerCash, budget = buyer.GetBudget();
        double rep = StoreReputation.GetStoreReputation(StoreReputation.FACTION_LOWER_LEVEL).GetReputationExact();

        GameRun.Run("click ui_nego_sell_items");

        Assert.Equal(cash + value, ps.playerCash);
        Assert.Equal(budget - value, buyer.GetBudget());
        Assert.False(GeneralHelper.IsItemOwned(bar));
        Assert.True(StoreReputation.GetStoreReputation(StoreReputation.FACTION_LOWER_LEVEL).GetReputationExact() > rep);
    }

    [Fact]
    public void SellingIsRefusedForItemsTheBuyerDoesNotWantOrCannotAfford()
    {
        PlayerStore ps = NewGameInStore();
        var (_, _, food) = BuyTheScavengersFoodAndCallTheBuyer(ps);
        StoreClient buyer = ps.currentClientInstance.GetClientBlueprint();
        GameItem bar = food.First(x => x.identifier == "cat_bar");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, bar);

        // The buyer takes FOOD only.
        GameItem notFood = Counter().First(x => x.identifier == "tutorial_page");
        Assert.False(ps.CanSellThisItem(notFood));
        // A budget below the price refuses the sale, unless the budget is ignored (the confirmed over-budget sale).
        buyer.OverrideBudget((int)bar.GetNegociatedValue() - 1);
        Assert.False(ps.CanSellThisItem(bar));
        Assert.True(ps.CanSellThisItem(bar, ignoreBudget: true));
    }

    [Fact]
    public void HaggledDiscountCutsThePriceRaisesTheBudgetAndUsesUpTheOffer()
    {
        PlayerStore ps = NewGameInStore();
        var (_, _, food) = BuyTheScavengersFoodAndCallTheBuyer(ps);
        StoreClient buyer = ps.currentClientInstance.GetClientBlueprint();
        GameItem drink = food.First(x => x.identifier == "galaxy_blend");
        PlayerStore.Instance.isBargainIntroduced = true; // the mentor's bargain lesson, a later day of the story
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, drink);
        BargainUIManager bargain = BargainUIManager.Instance;

        // Worked example in GetBargainLeaveChance: a 25% markup, no bonuses, accepts 50 and walks out 30.
        Assert.Equal(50, bargain.GetBargainSuccessChance(BargainType.Markup, 25));
        Assert.Equal(30, bargain.GetBargainLeaveChance(BargainType.Markup, 25));
        // A discount is never rolled.
        Assert.Equal(100, bargain.GetBargainSuccessChance(BargainType.Discount, 25));
        Assert.Equal(0, bargain.GetBargainLeaveChance(BargainType.Discount, 25));

        int value = (int)drink.GetNegociatedValue(), budget = buyer.GetBudget();
        // Bargaining waits for the buyer's lines; then the panel beside the tablet, its discount row.
        for (int i = 0; i < 10 && DialogUIManager.Instance.GetCurrentDialog() != null; i++) GameRun.Run("key Space\nwait 30");
        GameRun.Run("click bargainButton\nclick -10%");
        // Each info icon of the panel is on screen, and a click where the discount row's icon is drawn lands on it.
        List<RectTransform> icons = Commands.DrawOrder().Select(d => d.rect)
            .Where(r => r.name == "Info" && r.IsChildOf(bargain.uiObject.transform)).ToList();
        Assert.Equal(5, icons.Count); // the discount, markup and blackmail rows, the reputation header and its line
        foreach (RectTransform icon in icons)
        {
            Vector2 c = Commands.Centre(icon);
            Assert.True(c.x > 0f && c.x < 1920f && c.y > 0f && c.y < 1080f, "a bargain info icon is off screen at " + c);
        }
        Assert.Contains("click Group_Discount/Info at", GameRun.Run("click " + GameRun.At(icons[0])));

        int discounted = (int)drink.GetNegociatedValue();
        Assert.True(discounted < value);
        Assert.Equal(value, BargainUIManager.GetPreBargainValue(drink, discounted));
        // The budget grows by twice the discount: 10% gives +20%.
        Assert.Equal(budget + (int)Math.Round(budget * 0.2), buyer.GetBudget());
        // Discount and markup share one slot per customer.
        Assert.False(bargain.CanOfferDiscount());
        Assert.False(bargain.CanOfferMarkup());
    }
}
