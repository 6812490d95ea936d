/*
 * Runs the store's trading, fermentation, aging, storage, machine and farming rules on a fresh run
 * per test, then checks the items, tags and counters they leave behind. Store boots the menu and
 * then the store scene, and records in the static bootErrors how many errors the boot logged.
 * NoNewErrors reads that count, so it only means something after a Store call in the same test.
 * Items are built by identifier and placed with Stock (the main inventory) or Put (into a
 * machine). Overnight machines move only when a test calls EndNight, often in a bounded loop that
 * stops once the product appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// Barter and exchange (J8), wine and food curing (J34), storage tools (J35), printer, recycling and keycards (J27/J28),
// and hydroponic yield with modules (J31), played in the store scene. Machines tick in PlayerStore.EndNight.
public class MoreJobsTests
{
    /// <summary>
    /// Errors logged while the run booted. Each Store call sets it and every test of the class
    /// shares it; NoNewErrors excuses exactly this many entries from the front of the error list.
    /// </summary>
    static int bootErrors;

    /// <summary>A new run: the menu (which holds NewGameData), then the store scene as StartNewGameClick loads it.</summary>
    static PlayerStore Store(bool skipIntro = false)
    {
        // The menu comes first so NewGameData.Instance exists; skipIntro is then set before the
        // store scene is loaded, so that scene starts with the flag already in place.
        GameRun.Start(Scenes.Menu);
        NewGameData.Instance.skipIntro = skipIntro;
        // With the intro skipped the store gets 300 frames to settle, otherwise 5; for skipIntro
        // true the script reads "load", the store scene, a line break, then "wait 300".
        GameRun.Run("load " + Scenes.Store + "\nwait " + (skipIntro ? 300 : 5));
        // Taken after the wait, so anything the boot itself logs is excused and only later errors
        // fail a test.
        bootErrors = GameRun.Errors().Count;
        return PlayerStore.Instance;
    }

    /// <summary>
    /// Relies on the error list growing only at its end, because Skip drops the first bootErrors
    /// entries by position. The failure message joins every remaining error with a separator line,
    /// so all of them show at once.
    /// </summary>
    static void NoNewErrors()
    {
        List<string> errors = GameRun.Errors().Skip(bootErrors).ToList();
        Assert.True(errors.Count == 0, string.Join("\n---\n", errors));
    }

    /// <summary>
    /// Adds the item to the main store inventory and returns the same item, so a test can create
    /// it, stock it and keep a reference in one expression.
    /// </summary>
    static GameItem Stock(GameItem item)
    {
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, item);
        return item;
    }

    /// <summary>
    /// Builds a new item from its identifier and lets TryAcceptAll find it a place inside the
    /// machine. The new item is returned so the test can check whether it is consumed, moved or
    /// destroyed.
    /// </summary>
    static GameItem Put(GameItem machine, string id) { GameItem i = DirectoryMaster.Item(id); GraphUtils.TryAcceptAll(machine, i); return i; }

    /// <summary>
    /// Searches every level below the machine by identifier, so items in its nested slots are
    /// counted too; the tests read Count or check emptiness on the result.
    /// </summary>
    static List<GameItem> Inside(GameItem machine, string id)
        => GraphUtils.FindAllChildrenType<GameItem>(machine, c => c.identifier == id);

    /// <summary>
    /// Presses advance up to 40 times, 20 frames apart, and stops as soon as no dialog is current.
    /// A dialog still open after that returns without failing, and the assertions that follow catch
    /// it.
    /// </summary>
    static void FinishDialogue()
    {
        for (int i = 0; i < 40 && DialogUIManager.Instance.currentDialog != null; i++)
        {
            DialogUIManager.Instance.OnAdvancePressed();
            GameRun.Run("wait 20");
        }
    }

    // ------------------------------------------------------------------ J8 barter and exchange

    [Fact]
    public void ABarterCustomerSwapsHisGoodsForTheItemHeAsksFor()
    {
        PlayerStore ps = Store(skipIntro: true);
        GameRun.Run("click StoreShutterButton\nwait 200");
        StoreClient addict = StoreClientListBarter.CreateAddict();   // wants a pink injector
        // Inserted at index 0 so the bell calls this customer rather than whoever was already
        // queued; the Assert.Same below confirms that the current client's blueprint is this one.
        ps.storeClientManager.clientStack.Insert(0, addict);
        GameRun.Run("click StoreBell\nwait 120");
        Assert.Same(addict, ps.currentClientInstance.GetClientBlueprint());
        FinishDialogue();
        // The end of his talk lays out the first offer set: four wires.
        List<GameItem> goods = EmporiumEntry.Instance.frontInvinvElement.childItems.ToList();
        // Unowned wires on the front counter are the customer's side of the deal, which keeps them
        // apart from anything the player owns. The offer can't be accepted yet because the
        // asked-for item is not there.
        Assert.Equal(4, goods.Count(g => g.identifier == "wire" && !GeneralHelper.IsItemOwned(g)));
        Assert.False(addict.barterOffer.IsBarterAcceptable());

        GameItem injector = Stock(DirectoryMaster.Item("pink_injector"));
        // The injector is stocked first and then moved to the back counter, and the offer only
        // becomes acceptable once it is there.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, injector);
        Assert.True(addict.barterOffer.IsBarterAcceptable());
        // Accepts through the negotiation manager directly, not by a click on screen.
        NegociationUIManager.Instance.OnOfferAcceptClick();

        Assert.True(addict.isBusinessComplete);
        // After the trade every offered wire counts as the player's, and none is left on the front
        // counter.
        Assert.All(goods, g => Assert.True(GeneralHelper.IsItemOwned(g)));
        Assert.All(goods, g => Assert.NotSame(EmporiumEntry.Instance.frontInvinvElement, g.parentInventory));
        // The injector is handed over: it goes to the day's sold bag, off the counter.
        Assert.Same(EmporiumEntry.Instance.soldElement, injector.parentInventory);
        // The sale is recorded by the injector's unique id together with the customer's
        // identifier.
        Assert.Contains(ps.soldItemsTracker, s => s.itemUniqueId == injector.uniqueId && s.clientId == addict.identifier);
        NoNewErrors();
    }

    [Fact]
    public void APettyThiefsTableGoodsAreRealItemsThatShowTooltipsAndSellWholesale()
    {
        PlayerStore ps = Store(skipIntro: true);
        GameRun.Run("click StoreShutterButton\nwait 200");
        ps.storeClientManager.clientStack.Insert(0, StoreClientList.CreatePettyThief()); // packed food, household and medical goods
        GameRun.Run("click StoreBell\nwait 120");
        FinishDialogue();
        // After the talk, the goods still unowned on the front counter are the thief's, and at
        // least one of them must come from the packed-food loot table.
        List<GameItem> goods = EmporiumEntry.Instance.frontInvinvElement.childItems.Where(g => !GeneralHelper.IsItemOwned(g)).ToList();
        Assert.Contains(goods, g => LootRegistry.GetTableEntries(TableMaster.packedFoodTable).Any(e => e.id == g.identifier));
        // Each good is hovered for 5 frames over the centre of its first image with a non-zero
        // width, which draws its tooltip. The tooltips are not read here, so any error they log is
        // caught by NoNewErrors.
        foreach (GameItemElement g in goods)
        {
            UnityEngine.UI.Image art = g.handler.GetComponentsInChildren<UnityEngine.UI.Image>().First(i => i.rectTransform.rect.width > 0);
            UnityEngine.Vector2 at = Commands.Centre(art.rectTransform);
            GameRun.Run($"mouse {at.x} {at.y}\nwait 5");
        }
        // The tablet's wholesale button buys the whole table at once, so every good must end up
        // owned.
        GameRun.Run("click StoreTablet\nwait 30\nclick ui_nego_accept_wholesale\nwait 30");
        Assert.All(goods, g => Assert.True(GeneralHelper.IsItemOwned(g)));
        NoNewErrors();
    }

    [Fact]
    public void BarterConditionsMatchOneItemEachAndSkipBlacklistedConditions()
    {
        Store();
        var offer = new BarterOffer();
        // Two conditions name the same identifier. With one wire on the back counter the offer
        // fails and with two it passes, because each placed item may answer for only one
        // condition.
        offer.conditions.Add(new BarterCondition { requiredItemId = "wire" });
        offer.conditions.Add(new BarterCondition { requiredItemId = "wire" });
        GameItem wire = DirectoryMaster.Item("wire");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, wire);
        // One item never satisfies two conditions.
        Assert.False(offer.IsConditionAcceptabled());
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wire"));
        Assert.True(offer.IsConditionAcceptabled());
        // Items the player does not own are not his to trade.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("pink_injector", false));
        // The only pink injector here was created unowned (second argument false), so the new
        // condition can't be met and the whole offer fails again.
        offer.conditions.Add(new BarterCondition { requiredItemId = "pink_injector" });
        Assert.False(offer.IsConditionAcceptabled());
        // A free reward is always acceptable and has no placed-item line.
        offer.isFreeReward = true;
        // With isFreeReward set, acceptance no longer depends on the unmet injector condition, and
        // the placed-item response is the empty string.
        Assert.True(offer.IsBarterAcceptable());
        Assert.Equal("", offer.GetItemPlacedResponse());

        // Tag and blacklisted condition: a counterfeit stamp is refused where a genuine one passes.
        GameItem real = PreBuiltItemHelper.CreateRealStamp();
        // Only the counterfeit stamp is stocked; IsItemValid is run on the items directly, and the
        // genuine stamp passes without being placed anywhere.
        GameItem fake = Stock(PreBuiltItemHelper.CreateFakeStamp());
        ItemFeature exposed = fake.itemFeatures.First(f => f.useCondition);
        exposed.SetExposed(true);                                        // known to be counterfeit
        var condition = new BarterCondition();
        // The blacklist holds the identifier of the exposed feature's real condition, so the fake
        // is refused while the genuine stamp, whose condition differs, passes.
        condition.blacklistedConditionId.Add(exposed.realCondition.identifier);
        Assert.True(condition.IsItemValid(real));
        Assert.False(condition.IsItemValid(fake));
        // A required tag that the item does not carry makes the item invalid, even with nothing
        // blacklisted.
        Assert.False(new BarterCondition { requiredItemTag = "NO_SUCH_TAG" }.IsItemValid(real));

        // Offer sets wrap around both ways: with 3 sets, 0 back one is 2; 1 on five is 0.
        var sets = new BarterOffer();
        // Three null sets are enough for the index arithmetic: the index moves by the offset and
        // wraps modulo the set count, so (0 - 1) mod 3 is 2 and (1 + 5) mod 3 is 0.
        for (int i = 0; i < 3; i++) sets.AddOfferSet(null);
        sets.ShowSetByOffset(-1);
        Assert.Equal(2, sets.currentSetIndex);
        sets.currentSetIndex = 1;
        sets.ShowSetByOffset(5);
        Assert.Equal(0, sets.currentSetIndex);
    }

    [Fact]
    public void TheExchangeTradesBinnedItemsOvernightOncePerOffer()
    {
        PlayerStore ps = Store();
        // The exchange is unlocked and the janitorial service switched on, so both take part in
        // the night below.
        ps.exchangeManager.isExchangeUnlocked = true;
        StoreService janitor = StoreService.GetJanitorialService();
        janitor.unlocked = true;
        janitor.isUsing = true;
        GameItem bin = EmporiumEntry.Instance.trashcan;
        // Six filters against an offer of three for one. One trade in the night uses three, the
        // janitor clears the other three, and the bin ends up holding only the delivered filter.
        var filters = Enumerable.Range(0, 6).Select(_ => DirectoryMaster.Item("water_filter")).ToList();
        foreach (GameItem f in filters) GraphUtils.TryAcceptAll(bin, f);
        ExchangeBarter filterBarter = ps.exchangeManager.activeBarter.First(b => b.identifier == "filter_barter");

        ps.EndNight();
        NoNewErrors();
        // Three filters buy one new one, once a night; the janitor empties the rest of the bin before the delivery.
        Assert.Equal(0, filterBarter.currentBarterCounter);
        // The filter offer's counter dropped to 0 after its single trade, which holds it to one
        // trade per offer; the module offer, with nothing binned for it, keeps a counter of 1.
        Assert.Equal(1, ps.exchangeManager.activeBarter.First(b => b.identifier == "module_barter").currentBarterCounter);
        GameItem delivered = Assert.Single(GraphUtils.FindAllChildrenType<GameItem>(bin));
        Assert.Equal("water_filter", delivered.identifier);
        // The delivered filter is a new item, not one of the six that were binned.
        Assert.DoesNotContain(delivered, filters);
        // The exchange's item buffer is left empty once the night is over.
        Assert.Empty(ps.exchangeManager.itemsBuffer);
    }

    [Fact]
    public void ExchangeOffersNeedEveryConditionAndAStandingCounter()
    {
        PlayerStore ps = Store();
        GameItem bin = EmporiumEntry.Instance.trashcan;
        // The offer is built on its own, outside the exchange manager, and reads the bin for its
        // conditions. After Reset it still refuses, because only two of the three required filters
        // are there.
        ExchangeBarter barter = ExchangeList.FilterBarter();
        GraphUtils.TryAcceptAll(bin, DirectoryMaster.Item("water_filter"));
        GraphUtils.TryAcceptAll(bin, DirectoryMaster.Item("water_filter"));
        barter.Reset();
        Assert.False(barter.CanAccept());                 // two of three
        GraphUtils.TryAcceptAll(bin, DirectoryMaster.Item("water_filter"));
        Assert.True(barter.IsRequiredItemPresent());
        // Every required filter is now present, but with the counter at 0 CanAccept still refuses:
        // it needs both the items and a standing counter.
        barter.currentBarterCounter = 0;
        Assert.False(barter.CanAccept());                 // a fresh offer accepts nothing until Reset
        // An offer with no conditions never counts as having its items present.
        Assert.False(new ExchangeBarter().IsRequiredItemPresent());   // no conditions never qualifies

        // Promotions: three distinct offers, or all of them when there are three or fewer.
        ps.exchangeManager.ResetPromotional();
        // With more than three promotional offers listed, a reset picks three different ones.
        Assert.Equal(3, ps.exchangeManager.activePromotionalBarterIds.Distinct().Count());
        // Trims the promotional list to its first two offers, so the next reset takes both of
        // them.
        ps.exchangeManager.promotionalBarter.RemoveRange(2, ps.exchangeManager.promotionalBarter.Count - 2);
        ps.exchangeManager.ResetPromotional();
        Assert.Equal(2, ps.exchangeManager.activePromotionalBarterIds.Count);

        // The exchange directive opens the panel.
        GameItem directive = Stock(DirectoryMaster.Item("exchange_directive"));
        // Two frames let the newly stocked directive settle before it is double-clicked, and the
        // double click opens the exchange panel.
        GameRun.Run("wait 2");
        GameRun.DoubleClick(directive);
        Assert.True(ExchangeUIManager.Instance.panel.activeSelf);
        NoNewErrors();
    }

    [Fact]
    public void VendorDiscountsAddUpByTagAndNeverGoNegative()
    {
        Store();
        GameItem item = DirectoryMaster.Item("wire");
        item.EnableTag("CHEAP");
        item.EnableTag("RARE");
        // Worked example: +20 and -50 both matching give 1 + 0.2 - 0.5 = 0.7.
        Assert.Equal(0.7, BarterHelper.GetDiscountMultipler(item, new List<string> { "CHEAP", "RARE", "NONE" }, new List<int> { 20, -50, 300 }), 6);
        // Percents add up for each listed tag the item carries, and tags it lacks count for
        // nothing. A -150 gives 1 - 1.5 = -0.5, which comes back as 0.01, while -100 gives exactly
        // 0, which stays 0.
        Assert.Equal(0.01, BarterHelper.GetDiscountMultipler(item, new List<string> { "CHEAP" }, new List<int> { -150 }), 6);
        Assert.Equal(0, BarterHelper.GetDiscountMultipler(item, new List<string> { "CHEAP" }, new List<int> { -100 }), 6);
        // A tag with no matching percent adds nothing, leaving the multiplier at 1.
        Assert.Equal(1, BarterHelper.GetDiscountMultipler(item, new List<string> { "CHEAP" }, new List<int>()), 6);
    }

    // ------------------------------------------------------------------ J34 wine and food

    [Fact]
    public void ABottleOfBerriesFermentsIntoWineAndAgesInTheRack()
    {
        Store();
        GameItem bottle = Stock(DirectoryMaster.Item("wine_bottle"));
        GameItem ration = Stock(DirectoryMaster.Item("water_ration"));
        // The bottle accepts the ration as a target, and targeting pours the ration's water in,
        // leaving 750 ml in the bottle.
        Assert.True(bottle.canItemTargetThisFunc(ration, bottle));
        bottle.onItemTargetThisFunc(ration, bottle);                     // pour the ration in (grade 2 water: +0)
        Assert.Equal(750, WaterHelper.GetCurrentCapacityML(bottle));
        GameItem berry1 = Put(bottle, "wine_berry"), berry2 = Put(bottle, "wine_berry");
        // The two berry conditions, 1 and 2, feed straight into the score traced below.
        WineHelper.SetBerryCondition(berry1, 1);
        WineHelper.SetBerryCondition(berry2, 2);
        Put(bottle, "wine_yeast");
        Assert.True(WineHelper.TryStartFermentation(bottle));           // the bottle's start button
        // Berries 1 + 2, two ingredients +1, yeast +1, water 0: score 5.
        Assert.Equal(5, bottle.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt());
        // Starting fermentation consumes the berries.
        Assert.Empty(Inside(bottle, "wine_berry"));

        // Three nights leave the wine unfinished, and the fourth finishes it.
        for (int night = 1; night <= 3; night++) PlayerStore.Instance.EndNight();
        Assert.False(WineHelper.IsFinishedWine(bottle));                 // power 1 takes 4 cycles
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        Assert.True(WineHelper.IsFinishedWine(bottle));
        // A score of 5 falls in tier 4, as the tier table further down shows. The finished wine is
        // typed as a luxury item and carries an alcohol value of 8.
        Assert.Equal(4, WineHelper.GetWineQualityTier(bottle));
        Assert.True(bottle.IsGameItemType("LUXURY_ITEM"));
        Assert.Equal(4 + 4, bottle.GetTagReadonly("ALCOHOL_VALUE").GetInt());
        // The value is read after fermentation, so the check below measures only what aging adds.
        long value = bottle.unitValue;

        GameItem rack = Stock(DirectoryMaster.Item("wine_rack"));
        // The energy credit powers the rack, and the finished bottle is then moved inside it.
        Put(rack, "energy_credit");
        GraphUtils.TryAcceptAll(rack, bottle);
        Assert.Same(rack, bottle.parentInventory.GetParentItem());
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        // Finished wine ages a day each night on its own; the rack adds its aging days on top.
        int days = 1 + MachineWineRack.GetAgingDays(rack);
        // For example, a rack worth 2 aging days gives an age of 3 after one night, and the value
        // grows by three times the per-day wine modifier.
        Assert.Equal(days, AgableHelper.GetAge(bottle));
        Assert.Equal(value + days * WineHelper.WINE_AGE_VALUE_MOD_PER_DAY, bottle.unitValue);
    }

    [Fact]
    public void FermentationNeedsWaterAndIngredientsAndCounterfeitsNeitherAgeNorRack()
    {
        Store();
        GameItem dry = Stock(DirectoryMaster.Item("wine_bottle"));
        GameItem berry = Put(dry, "wine_berry");
        // With no water the start fails. The berry stays in the bottle, liquid can still be added,
        // and a confirmation panel is shown.
        Assert.False(WineHelper.TryStartFermentation(dry));              // no water
        Assert.True(WineHelper.CanModifyLiquid(dry));
        Assert.Single(Inside(dry, "wine_berry"));
        Assert.True(GenericConfirmationUIManager.Instance.panel.activeSelf);

        // Illegal yeast alone starts it, and the wine comes out counterfeit at a fixed score of 3.
        GameItem red = Stock(DirectoryMaster.Item("wine_bottle"));
        // Water is poured from a freshly stocked ration, and the red yeast is then the only
        // ingredient.
        red.onItemTargetThisFunc(Stock(DirectoryMaster.Item("water_ration")), red);
        Put(red, "wine_yeast_red");
        Assert.True(WineHelper.TryStartFermentation(red));
        Assert.True(red.IsTag(WineHelper.WINE_COUNTERFEIT_TAG));
        // FinishFermentation is called straight away instead of waiting out nights.
        WineHelper.FinishFermentation(red);
        Assert.Equal(3, red.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt());
        Assert.False(MachineWineRack.CanAgeWine(red));
        long value = red.unitValue;
        // Aging a counterfeit changes neither its age nor its value.
        WineHelper.OnAgeWine(red);
        Assert.False(AgableHelper.HasAged(red));
        Assert.Equal(value, red.unitValue);
        Assert.False(MachineWineRack.CanAgeWine(dry));                   // not finished

        // Tiers: 6+ is 5, 5 is 4, 3-4 is 3, 2 is 2, 1 is 1, 0 or less is 0.
        int[] tiers = { 0, 1, 2, 3, 3, 4, 5, 5 };
        // Scores from -1 to 6 index the tier array directly, with a negative score mapped to 0;
        // score 4, for example, reads tiers[4], which is 3.
        for (int score = -1; score <= 6; score++)
            Assert.Equal(score < 0 ? 0 : tiers[score], WineHelper.GetWineQualityTier(WineHelper.CreateFinishedWineForDebug(score)));
        // Pouring a tier-5 wine: 150000 alcohol, 15000 extract, 585000 water.
        GameItem jug = DirectoryMaster.Item("water_jug");
        // A score of 6 is tier 5. The jug holds 750000 in all, split 20% alcohol (150000), 2% wine
        // extract (15000) and 78% water (585000).
        WineHelper.PourWineIntoContainer(WineHelper.CreateFinishedWineForDebug(6), jug);
        Assert.Equal(750000, WaterHelper.GetTotalVolume(jug));
        Assert.Equal(150000, jug.GetTagReadonly(Liquid.GetCurrentPartFromId("alcohol")).GetInt());
        Assert.Equal(15000, jug.GetTagReadonly(Liquid.GetCurrentPartFromId("wine_extract")).GetInt());
        // A rack draws power only when there is a bottle to age.
        GameItem rack = Stock(DirectoryMaster.Item("wine_rack"));
        // The rack holds no bottle, so after a night with a charged credit the credit's available
        // energy must be unchanged.
        GameItem cell = Put(rack, "energy_credit");
        int charge = PowerHelper.GetAvailableEnergyFromItem(cell, false);
        PlayerStore.Instance.EndNight();
        Assert.Equal(charge, PowerHelper.GetAvailableEnergyFromItem(cell, false));
        NoNewErrors();
    }

    [Fact]
    public void FreshnessBandsAgingValueAndMeatFood()
    {
        Store();
        GameItem food = DirectoryMaster.Item("cat_bar");
        // Band reinitialises the same food item with the given freshness and returns its band
        // text; the empty string is the band between stale and fresh.
        string Band(int f) { FoodItemHelper.InitFreshFood(food, f); return FoodItemHelper.GetFreshnessString(food); }
        // Expected bands: 0 rotten, 1 to 3 spoiling, 4 to 7 stale, 8 to 12 none, 13 fresh. Tuple
        // elements are evaluated left to right, so Band(13) runs last and leaves the food at 13.
        Assert.Equal(("rotten", "spoiling", "spoiling", "stale", "stale", "", "", "fresh"),
            (Band(0), Band(1), Band(3), Band(4), Band(7), Band(8), Band(12), Band(13)));
        GameItem other = DirectoryMaster.Item("wire");
        // The copied freshness therefore reads 13, the value set by that last call.
        FoodItemHelper.CloneFreshness(food, other);
        Assert.Equal(13, other.GetTagReadonly(FoodItemHelper.FRESHNESS_TAG).GetInt());

        // Worked example: modifier 3, value 20, two days: age 2, value 26. A reset keeps the value.
        GameItem item = DirectoryMaster.Item("wire");
        // Each OnAge adds the modifier of 3 to the value: 20 becomes 23, then 26. ResetAge clears
        // the age but keeps 26, so one more day gives age 1 and a value of 29.
        item.unitValue = 20;
        AgableHelper.InitAgable(item);
        AgableHelper.OnAge(item);
        AgableHelper.OnAge(item);
        Assert.Equal((2, 26L), (AgableHelper.GetAge(item), item.unitValue));
        AgableHelper.ResetAge(item);
        Assert.False(AgableHelper.HasAged(item));
        AgableHelper.OnAge(item);
        Assert.Equal((1, 29L), (AgableHelper.GetAge(item), item.unitValue));

        GameItem meat = DirectoryMaster.Item("wire");
        Assert.False(FoodItemHelper.IsMeatFood(meat));
        // Enabling the meat-type tag with a string value is enough for a plain wire to count as
        // meat food.
        meat.ModifyTag("MEAT_TYPE_TAG", s => s.Enable().SetString("rat"));
        Assert.True(FoodItemHelper.IsMeatFood(meat));
    }

    // ------------------------------------------------------------------ J35 storage tools

    [Fact]
    public void SortingPacksTheInventoryAroundPinnedItemsAndUndoPutsItBack()
    {
        Store();
        GameGridInventory inv = EmporiumEntry.Instance.invElement;
        foreach (string id in new[] { "water_jug", "wire", "scrap_metal", "common_ore", "energy_credit", "cat_bar" })
            Stock(DirectoryMaster.Item(id));
        // The last stocked item is pinned through the same call the context menu's Pin uses.
        GameItem pinned = inv.childItems.Last();
        Assert.True(ItemPinHelper.MayPin(pinned));
        Assert.True(ItemPinHelper.TogglePinned(pinned));                 // the context menu's Pin
        // Snapshot of every item's corner and orientation, keyed by item. It is used both to check
        // that the pinned item stays put and to check that undo restores every position.
        var before = inv.childItems.ToDictionary(i => i, i => (i.modifiedShape.minX, i.modifiedShape.minY, i.modifiedShape.orientation));

        Assert.True(InventorySortHelper.CanSort(inv));
        Assert.True(InventorySortHelper.Sort(inv, bigFirst: true, fromEnd: false));   // the "big first" sort button
        NoNewErrors();
        // Sorting keeps the same set of items; both sides are ordered by unique id before they are
        // compared.
        Assert.Equal(before.Keys.OrderBy(i => i.uniqueId), inv.childItems.OrderBy(i => i.uniqueId));
        Assert.Equal(before[pinned], (pinned.modifiedShape.minX, pinned.modifiedShape.minY, pinned.modifiedShape.orientation));
        // Packed from the start: the first shelf opens on the top row.
        Assert.Contains(inv.childItems.Where(i => i != pinned), i => i.modifiedShape.minY == 0);

        // Undo restores every item to its snapshot and can't be used a second time.
        Assert.True(InventorySortHelper.CanUndo(inv));
        Assert.True(InventorySortHelper.Undo(inv));
        Assert.All(inv.childItems, i => Assert.Equal(before[i], (i.modifiedShape.minX, i.modifiedShape.minY, i.modifiedShape.orientation)));
        Assert.False(InventorySortHelper.CanUndo(inv));                   // an undo is used up
    }

    [Fact]
    public void SortAndPinRefuseWhatThePlayerMayNotMove()
    {
        Store();
        GameItem box = Stock(DirectoryMaster.Item("satchel"));
        // The satchel's content window holds a grid inventory, which is cast so it can be sorted
        // directly.
        GameGridInventory inner = (GameGridInventory)box.contentWindow.child;
        Assert.False(InventorySortHelper.MaySort(inner));                // empty
        GameItem a = DirectoryMaster.Item("wire"), b = DirectoryMaster.Item("scrap_metal");
        GraphUtils.TryAcceptAll(inner, a);
        GraphUtils.TryAcceptAll(inner, b);
        ItemPinHelper.SetPinned(a, true);
        ItemPinHelper.SetPinned(b, true);
        Assert.False(InventorySortHelper.MaySort(inner));                // everything anchored
        // Unpinning one item leaves something to move, so sorting is allowed again.
        ItemPinHelper.SetPinned(b, false);
        Assert.True(InventorySortHelper.CanSort(inner));
        // Locking that item blocks the sort, and a refused sort leaves nothing to undo.
        GeneralHelper.LockItem(b);
        Assert.False(InventorySortHelper.CanSort(inner));                // a mover that cannot leave blocks it all
        Assert.False(InventorySortHelper.Sort(inner, true, false));
        Assert.False(InventorySortHelper.MayUndo(inner));

        Assert.False(ItemPinHelper.MayPin(DirectoryMaster.Item("wire")));           // in no inventory
        GameItem unowned = DirectoryMaster.Item("wire", false);
        // An unowned item on the front counter can't be pinned either.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvinvElement, unowned);
        Assert.False(ItemPinHelper.MayPin(unowned));
        // The first wire was pinned above, so toggling it returns false, its new unpinned state.
        Assert.False(ItemPinHelper.TogglePinned(a));                     // toggling returns the new state
        Assert.False(ItemPinHelper.IsPinned(null));
    }

    [Fact]
    public void TheRightKeycardOpensASealedCrateAndIsUsedUp()
    {
        Store();
        GameItem crate = Stock(PreBuiltItemHelper.LootCrateSecurity());
        // The contents are listed before unlocking so their lock tags can be checked both before
        // and after.
        List<GameItem> contents = ((GameInventory)crate.contentWindow.child).childItems.ToList();
        Assert.True(LockHelper.IsCurrentlyLocked(crate));
        Assert.All(contents, c => Assert.True(c.IsTag(LockHelper.ITEM_BEHIND_LOCK_TAG)));
        GameItem wrong = Stock(DirectoryMaster.Item("med_keycard"));
        GameItem key = Stock(DirectoryMaster.Item("sec_keycard"));

        // The wrong keycard may still target the crate, but using it leaves the crate locked and
        // the card intact.
        Assert.True(wrong.canItemTargetItemFunc(wrong, crate));
        wrong.onItemTargetItemFunc(wrong, crate);
        Assert.True(LockHelper.IsCurrentlyLocked(crate));
        Assert.False(((GameItemElement)wrong).IsDestroyed());             // a wrong key beeps and is kept

        // The security keycard opens the crate and is destroyed. The crate's window unlocks, it
        // stops being a supply crate, its value becomes 15 and its contents lose the behind-lock
        // tag.
        key.onItemTargetItemFunc(key, crate);
        NoNewErrors();
        Assert.False(LockHelper.IsCurrentlyLocked(crate));
        Assert.True(((GameItemElement)key).IsDestroyed());
        Assert.False(crate.contentWindow.isLocked);
        Assert.False(crate.IsGameItemType("SUPPLY_CRATE"));
        Assert.Equal(15, crate.unitValue);
        Assert.All(((GameInventory)crate.contentWindow.child).childItems, c => Assert.False(c.IsTag(LockHelper.ITEM_BEHIND_LOCK_TAG)));
        // An opened crate takes owned goods only, and no storage.
        GameInventory inv = (GameInventory)crate.contentWindow.child;
        // Once open, the crate's inventory refuses an unowned wire and takes an owned one.
        Assert.False(inv.mayInventoryAddItemFunc(DirectoryMaster.Item("wire", false), inv));
        Assert.True(inv.mayInventoryAddItemFunc(DirectoryMaster.Item("wire"), inv));
        // A crate that is not owned can't be targeted with the keycard.
        Assert.False(key.canItemTargetItemFunc(key, DirectoryMaster.Item("sec_box", false)));   // unowned crates are not locks

        // The command key opens every lock; others only their own.
        Assert.True(LockHelper.CanOpenLock(crate, LockHelper.LOCK_ID_COMMAND));
        Assert.False(LockHelper.CanOpenLock(crate, LockHelper.LOCK_ID_MED));
    }

    [Fact]
    public void TheLabelerRelabelsAnItemsConditionAndRepeatsItOnTheNext()
    {
        Store();
        GameItem labeler = Stock(DirectoryMaster.Item("labeler"));
        GameItem stamp = Stock(PreBuiltItemHelper.CreateRealStamp());
        GameItem other = Stock(PreBuiltItemHelper.CreateRealStamp());
        // The labeler targets an owned stamp, and two frames later the panel is open with one row,
        // for the stamp's editable feature.
        Assert.True(labeler.canThisTargetItemFunc(labeler, stamp));
        labeler.onThisTargetItemFunc(labeler, stamp);
        GameRun.Run("wait 2");
        LabelerUIManager ui = LabelerUIManager.Instance;
        Assert.True(ui.panel.activeSelf);
        LabelerElement row = Assert.Single(ui.verticalLayoutGroup.GetComponentsInChildren<LabelerElement>(true));
        ItemFeature feature = stamp.itemFeatures.First(LabelerHelper.IsEditableLabelFeature);
        List<ItemCondition> choices = ItemConditionList.conditionLookup[feature.category];
        ItemCondition real = feature.realCondition;
        // The first label in the feature's category whose identifier differs from the real
        // condition.
        int pick = choices.FindIndex(c => c.identifier != real.identifier);

        // Setting the dropdown's value fires its change handler, which sets the feature's fake
        // condition; the real condition is kept and the feature is not exposed.
        row.dropdown.value = pick;                                       // the player picks another label
        Assert.Same(choices[pick], feature.fakeCondition);
        Assert.Same(real, feature.realCondition);
        Assert.False(feature.IsExposed());
        ui.CloseUI();
        Assert.False(ui.panel.activeSelf);

        // After closing, targeting a second stamp shows the repeat button, and Repeat puts the
        // same chosen label on it.
        labeler.onThisTargetItemFunc(labeler, other);
        GameRun.Run("wait 2");
        Assert.True(ui.repeatButton.activeSelf);
        ui.Repeat();
        Assert.Equal(choices[pick].identifier, other.itemFeatures.First(LabelerHelper.IsEditableLabelFeature).fakeCondition.identifier);
        // Unowned items, and items with no editable label, cannot be labelled.
        Assert.False(labeler.canThisTargetItemFunc(labeler, DirectoryMaster.Item("wire")));
        NoNewErrors();
    }

    // ------------------------------------------------------------------ J27/J28 printer, recycling, keycards

    [Fact]
    public void ThePrinterTurnsAChipAndMaterialsIntoWeaponsOvernight()
    {
        Store();
        GameItem printer = Stock(DirectoryMaster.Item("printer"));
        Put(printer, "energy_credit");
        GameItem chip = Put(printer, "printer_chip_box_cutter");          // 3 box cutters from 2 scrap and 1 plastic
        Put(printer, "scrap_metal");
        Put(printer, "scrap_metal");
        Put(printer, "printer_plastic");
        Assert.Equal(2, Inside(printer, "scrap_metal").Count);

        // The first night consumes the two scrap and the plastic; the product comes on later
        // nights.
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        Assert.Empty(Inside(printer, "scrap_metal"));                     // consumed at the start
        Assert.Empty(Inside(printer, "printer_plastic"));
        // Up to five more nights, stopping as soon as any box cutter appears.
        for (int night = 0; night < 5 && Inside(printer, "box_cutter").Count == 0; night++)
            PlayerStore.Instance.EndNight();
        NoNewErrors();
        List<GameItem> cutters = Inside(printer, "box_cutter");
        Assert.Equal(3, cutters.Count);
        // Each melee print rolls its own condition.
        Assert.All(cutters, c => Assert.NotNull(c.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION")));
        Assert.Same(printer, chip.parentInventory.GetParentItem());       // the chip stays for the next job
        // The chip can still be taken out once the job is done.
        Assert.True(chip.MayRemove());
    }

    [Fact]
    public void PrinterWaitsForMaterialsAndGradesByIngotPurity()
    {
        Store();
        GameItem printer = Stock(DirectoryMaster.Item("printer"));
        Put(printer, "energy_credit");
        Put(printer, "printer_chip_box_cutter");
        // One scrap alone falls short of the recipe. After a night it is not destroyed, and the
        // printer stays in its ready state.
        GameItem scrap = Put(printer, "scrap_metal");                     // short of materials: nothing starts
        PlayerStore.Instance.EndNight();
        Assert.False(((GameItemElement)scrap).IsDestroyed());
        Assert.Equal("STATE_READY", MachineProgressHelper.GetMachineState(printer));

        // Metal-printing chips need the metal module.
        GameItem metal = Stock(DirectoryMaster.Item("printer"));
        Put(metal, "energy_credit");
        Put(metal, "printer_chip_combat_knife");
        Put(metal, "metal_ingot");
        Put(metal, "metal_ingot");
        // This second printer has no metal module, so both ingots are still there after a night.
        PlayerStore.Instance.EndNight();
        Assert.Equal(2, Inside(metal, "metal_ingot").Count);
        NoNewErrors();

        // Melee tiers: under 25 poor, under 60 fair, under 90 good, else excellent; the ingot bonus adds on.
        GameItem knife = DirectoryMaster.Item("kitchen_knife");
        // The ingot bonus is written straight onto the printer's tag before the condition is
        // applied.
        printer.ModifyTag(MachinePrinter.PRINTER_INGOT_QUALITY_BONUS_INT, s => s.Enable().SetInt(100));
        MachinePrinter.ApplyPrintedMeleeCondition(knife, printer);
        Assert.Single(knife.itemFeatures, f => f.category == "CATEGORY_EQUIPMENT_CONDITION");
        Assert.Equal(ItemFeatureList.EquipementConditionFeature(ItemFeatureList.EquipmentCondition.Excellent).realCondition.identifier,
            knife.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION").realCondition.identifier);
        // Applying again with a bonus of -30 replaces the earlier condition feature rather than
        // adding a second one, as the Single check shows.
        printer.ModifyTag(MachinePrinter.PRINTER_INGOT_QUALITY_BONUS_INT, s => s.Enable().SetInt(-30));
        MachinePrinter.ApplyPrintedMeleeCondition(knife, printer);
        Assert.Single(knife.itemFeatures, f => f.category == "CATEGORY_EQUIPMENT_CONDITION");
        Assert.Equal(ItemFeatureList.EquipementConditionFeature(ItemFeatureList.EquipmentCondition.Poor).realCondition.identifier,
            knife.FindItemFeatureByCategory("CATEGORY_EQUIPMENT_CONDITION").realCondition.identifier);
    }

    [Fact]
    public void TheDesequencerWritesACryptoChipOntoABlankCard()
    {
        Store();
        GameItem machine = Stock(DirectoryMaster.Item("desequencer"));
        Put(machine, "energy_credit");
        Put(machine, "crypto_module_sup");                                // progress 75, makes sup_keycard
        // The blank card goes into the machine beside the crypto module.
        GameItem card = Put(machine, "blank_keycard");
        Assert.Same(machine, card.parentInventory.GetParentItem());

        // After one night the machine is desequencing, and the card can't be removed.
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        Assert.Equal(MachineDesequencer.STATE_DESEQUENCING, machine.GetTagReadonly(MachineDesequencer.DESEQUENCER_STATE_TAG).GetString());
        Assert.False(card.MayRemove());                                   // locked in while it works
        // Up to ten more nights until the keycard appears. By then the blank card is destroyed,
        // the module is kept and the state is back to ready.
        for (int night = 0; night < 10 && Inside(machine, "sup_keycard").Count == 0; night++)
            PlayerStore.Instance.EndNight();
        NoNewErrors();
        Assert.Single(Inside(machine, "sup_keycard"));
        Assert.True(((GameItemElement)card).IsDestroyed());
        Assert.Single(Inside(machine, "crypto_module_sup"));              // the chip is kept
        Assert.Equal(MachineDesequencer.STATE_READY, machine.GetTagReadonly(MachineDesequencer.DESEQUENCER_STATE_TAG).GetString());
    }

    [Fact]
    public void DebrisPilesClearByRestToolsOrCrewAndSalvageLeavesItsRemains()
    {
        Store();
        GameItem rest = Stock(DirectoryMaster.Item(DebrisHelper.REST_PILE_ID));
        // Scrap on the back counter is counted before the night so the pile's output shows up
        // against it.
        int scrapBefore = EmporiumEntry.Instance.backInvinvElement.childItems.Count(i => i.identifier == "scrap_metal");
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        Assert.Equal(1, rest.GetTagReadonly(DebrisHelper.DEBRIS_PROGRESS_INT).GetInt());
        // At least the pile's scrap: a night's random deliveries may put more on the back counter.
        Assert.True(EmporiumEntry.Instance.backInvinvElement.childItems.Count(i => i.identifier == "scrap_metal") > scrapBefore);
        // A night out does not count as rest.
        PlayerStore.Instance.lastAfterhourOutingDay = StoreStation.Instance.dayCounter;
        // Marking today as an after-hours outing day keeps the next night from counting: progress
        // stays at 1, and the pile can't be removed while uncleared.
        PlayerStore.Instance.EndNight();
        Assert.Equal(1, rest.GetTagReadonly(DebrisHelper.DEBRIS_PROGRESS_INT).GetInt());
        Assert.False(rest.MayRemove());

        // The tool pile takes each listed tool once; the third one clears it.
        GameItem pile = Stock(DirectoryMaster.Item(DebrisHelper.TOOL_PILE_ID));
        GameItem crowbar = Stock(DirectoryMaster.Item("crowbar"));
        // Electronics in the main inventory are counted first; clearing with a listed tool
        // destroys the tool and adds TOOL_REWARD_COUNT of them there.
        int electronics = EmporiumEntry.Instance.invElement.childItems.Count(i => i.identifier == "common_electronic");
        DebrisHelper.ClearWithTool(crowbar, pile);
        Assert.True(((GameItemElement)crowbar).IsDestroyed());
        Assert.Equal(electronics + DebrisHelper.TOOL_REWARD_COUNT, EmporiumEntry.Instance.invElement.childItems.Count(i => i.identifier == "common_electronic"));
        // A second crowbar is refused because the pile already took one, and a kitchen knife is
        // refused because it is not a listed tool.
        Assert.False(DebrisHelper.CanClearWithTool(Stock(DirectoryMaster.Item("crowbar")), pile));   // used already
        Assert.False(DebrisHelper.CanClearWithTool(Stock(DirectoryMaster.Item("kitchen_knife")), pile));
        DebrisHelper.ClearWithTool(Stock(DirectoryMaster.Item("wire_cutter")), pile);
        Assert.False(((GameItemElement)pile).IsDestroyed());
        DebrisHelper.ClearWithTool(Stock(DirectoryMaster.Item("welder")), pile);
        Assert.True(((GameItemElement)pile).IsDestroyed());

        // Salvage: destroyed, or replaced in place by what is left of it.
        GameItem wreck = Stock(DirectoryMaster.Item("wire"));
        // The wire is made salvageable with scrap metal as its remains, and the torch below is
        // made a salvage tool.
        SalvageHelper.InitSalvagableItem(wreck, false, "scrap_metal");
        // Captured before salvaging because the wreck is destroyed by it, while its remains land
        // in this same inventory.
        GameInventory at = wreck.parentInventory;
        int scrap = at.childItems.Count(i => i.identifier == "scrap_metal");
        GameItem torch = DirectoryMaster.Item("welder");
        SalvageHelper.InitSalvageTool(torch, 1);
        Assert.True(torch.canThisTargetItemFunc(torch, wreck));
        torch.onThisTargetItemFunc(torch, wreck);
        Assert.True(((GameItemElement)wreck).IsDestroyed());
        Assert.Equal(scrap + 1, at.childItems.Count(i => i.identifier == "scrap_metal"));
        // A wire never made salvageable can't be salvaged.
        Assert.False(SalvageHelper.CanSalvage(torch, DirectoryMaster.Item("wire")));
        // A screwdriver from the inventory takes a ruined module on the back counter apart there.
        GameItem ruined = DirectoryMaster.Item("system_module_ruined");
        // The ruined module sits on the back counter; the screwdriver, used from the main
        // inventory, leaves one more junk item there.
        GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ruined);
        GameItem screwdriver = Stock(DirectoryMaster.Item("screwdriver"));
        int junk = EmporiumEntry.Instance.backInvinvElement.childItems.Count(i => i.identifier == "junk");
        screwdriver.onThisTargetItemFunc(screwdriver, ruined);
        Assert.Equal(junk + 1, EmporiumEntry.Instance.backInvinvElement.childItems.Count(i => i.identifier == "junk"));
        NoNewErrors();
    }

    // ------------------------------------------------------------------ J31 hydroponic yield with modules

    [Fact]
    public void TheFillerweedModuleAddsFourProduceAndNoSeedsToTheHarvest()
    {
        Store();
        GameItem bay = Stock(DirectoryMaster.Item("hydroponic"));
        Put(bay, "energy_credit");
        // Once put in, the module shows up in the bay's module list.
        GameItem module = Put(bay, "farm_module_fillerweed_production");
        Assert.Contains(module, MachineHelper.GetModules(bay));
        GameItem jug = DirectoryMaster.Item("water_jug");
        // The jug is filled with pure water and placed in the water slot, and the seed goes into
        // the input slot.
        WaterHelper.FillWithPureWater(jug);
        GraphUtils.TryAcceptAll(MachineHydroponic.GetWaterSlot(bay), jug);
        GameItem seed = DirectoryMaster.Item(PlantList.FILLERWEED_SEED);
        GraphUtils.TryAcceptAll(MachineHydroponic.GetInputSlot(bay), seed);
        PlayerStore.Instance.EndNight();
        NoNewErrors();
        // Read after the first night, with the seed growing in the bay; the module adds no
        // quality, so the count equals the base quantity.
        int harvestCount = HydroponicHelper.GetHarvestCount(seed);
        Assert.Equal(HydroponicHelper.GetBaseHarvestQuantity(seed), harvestCount);   // this module adds no quality
        // Up to ten more nights until the output slot has anything in it.
        for (int night = 0; night < 10 && MachineHydroponic.GetOutputSlot(bay).childItems.Count == 0; night++)
            PlayerStore.Instance.EndNight();
        NoNewErrors();
        // Every item under the output slot, at any depth.
        List<GameItem> output = GraphUtils.FindAllChildrenType<GameItem>(MachineHydroponic.GetOutputSlot(bay));
        // harvestCount + 4 produce: all but one full-size, one small; no seeds.
        Assert.Equal(harvestCount + 4, output.Count(i => i.identifier.StartsWith("fillerweed") && !i.IsTag("SEED_ITEM_TAG")));
        Assert.DoesNotContain(output, i => i.identifier == PlantList.FILLERWEED_SEED);
    }

    [Fact]
    public void HarvestCountGrowsWithTheBaysAdjustedQuality()
    {
        Store();
        GameItem bay = Stock(DirectoryMaster.Item("hydroponic"));
        // Two quality modules: 8% each, over the bay's quality ratio of 2, is 8% adjusted.
        Put(bay, "system_module_quality");
        Put(bay, "system_module_quality");
        Assert.Equal(8, ModuleHelper.GetAjustedQuality(bay));
        GameItem seed = DirectoryMaster.Item(PlantList.FILLERWEED_SEED);
        // The base quantity is read while the seed is not growing, so no bay bonus applies to it.
        int baseCount = HydroponicHelper.GetBaseHarvestQuantity(seed);
        Assert.Equal(baseCount, HydroponicHelper.GetHarvestCount(seed));          // not growing: no bay
        // Linking the seed to the bay makes its count follow the bay's adjusted quality.
        HydroponicHelper.StartGrowing(seed, bay);
        Assert.Same(bay, HydroponicHelper.GetAssociatedHydroponic(seed));
        // The count is base × (1 + adjusted quality / 100), with halves rounded away from zero: a
        // base of 4 gives 4.32, which rounds to 4.
        Assert.Equal((int)Math.Round(baseCount * 1.08, MidpointRounding.AwayFromZero), HydroponicHelper.GetHarvestCount(seed));
        // Quality ratio 2: a 50% module total is 25% adjusted; base 4 at 25 gives 5, base 3 at 50 gives 4.5 -> 5.
        bay.ModifyTag(ModuleHelper.TOTAL_PERCENTAGE_QUALITY_BONUS_INT, s => s.Enable().SetInt(50));
        Assert.Equal(25, ModuleHelper.GetAjustedQuality(bay));
        Assert.Equal((int)Math.Round(baseCount * 1.25, MidpointRounding.AwayFromZero), HydroponicHelper.GetHarvestCount(seed));
        // A 100% total is 50% adjusted, so a base of 4 gives 4 × 1.5 = 6.
        bay.ModifyTag(ModuleHelper.TOTAL_PERCENTAGE_QUALITY_BONUS_INT, s => s.Enable().SetInt(100));
        Assert.Equal((int)Math.Round(baseCount * 1.5, MidpointRounding.AwayFromZero), HydroponicHelper.GetHarvestCount(seed));
        // With the quality ratio at 0 the adjusted quality is 0, and the count falls back to the
        // base.
        bay.ModifyTag("MACHINE_QUALITY_RATIO_INT", s => s.Enable().SetInt(0));
        Assert.Equal(0, ModuleHelper.GetAjustedQuality(bay));                    // no ratio: no bonus
        Assert.Equal(baseCount, HydroponicHelper.GetHarvestCount(seed));
        NoNewErrors();
    }
}
