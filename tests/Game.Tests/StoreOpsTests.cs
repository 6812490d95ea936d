/*
 * Checks the store's daily operations by driving the game through GameRun script commands and
 * direct calls on the store singletons. It covers inspecting and confronting flawed goods, the
 * appraisal service, vending and display-case sales, requests and gun-order rules, the end of day
 * and paid services. Most tests begin with NewRun, which starts from the menu, loads the store
 * scene and asserts that a PlayerStore instance exists, so every later Instance read has a live
 * object. The shared helpers seat a client at the counter, snapshot the front counter, click
 * through dialogue and fail a test with the collected error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Store operations (J9-J14): inspection and flaws, appraisal, passive sales, requests, the night, services.
public class StoreOpsTests
{
    /// <summary>A new run in the store, as the player reaches it from the menu.</summary>
    static string NewRun()
    {
        // GameRun.Start returns the run's data directory; the sleeping test later combines it with
        // the save-slot file name to find the save on disk.
        string data = GameRun.Start(Scenes.Menu);
        // One script loads the store scene and then waits 10 script units, giving the load time
        // before the instance check below.
        GameRun.Run("load " + Scenes.Store + "\nwait 10");
        // Failing here stops the test early with a clear cause, rather than letting a later
        // PlayerStore.Instance read fail further on.
        Assert.True(PlayerStore.IsInstanceExist());
        return data;
    }

    /// <summary>Puts a client at the counter, as TryCallNextClient does.</summary>
    static StoreClient AtCounter(StoreClient client)
    {
        // Replaces whatever instance was at the counter, and returns the same StoreClient so a
        // test can read its state afterwards, as the appraisal test does with clientImpatience.
        PlayerStore.Instance.currentClientInstance = StoreClientInstance.CreateClientInstance(client);
        return client;
    }

    static void NoErrors()
    {
        // Collects the errors logged during the run.
        List<string> errors = GameRun.Errors();
        // On failure the errors are joined with separators into the assert message, so the whole
        // log appears in the test output.
        Assert.True(errors.Count == 0, string.Join("\n---\n", errors));
    }

    /// <summary>
    /// ToList takes a snapshot, so a list a test holds does not change when the counter's contents
    /// change later.
    /// </summary>
    static List<GameItem> Counter() => EmporiumEntry.Instance.frontInvinvElement.childItems.ToList();

    /// <summary>Advances the dialogue on screen with the advance-dialogue key until it closes. (The bubbles take a click,
    /// but in the built scene they sit under the dialogue settings' speed slider at the top left.)</summary>
    static void FinishDialogue()
    {
        // The loop is capped at 40 presses of Space, each followed by a wait of 20, so a dialogue
        // that never closes ends the loop instead of hanging the test; it stops as soon as
        // currentDialog is null.
        for (int i = 0; i < 40 && DialogUIManager.Instance.currentDialog != null; i++)
            GameRun.Run("key Space\nwait 20");
    }

    // ------------------------------------------------------------------ the full-screen panels of the store's props

    [Fact]
    public void TheClienteleBoardNotebookAndReputationPanelCloseFromTheirCloseButtons()
    {
        NewRun();
        GameRun.Run("wait 150"); // the morning fade-in
        // Each tuple holds a prop to click, its panel's close button and a getter; the getter
        // reads the panel each time it is called, after the click has taken effect.
        foreach (var (prop, close, panel) in new (string, string, Func<UnityEngine.GameObject>)[] {
                     ("StoreClienteleDisplay", "clienteleCloseButton", () => ClienteleUIManager.Instance.panel),
                     ("StoreNotebook", "notebookCloseButton", () => NotebookUIManager.Instance.panelObject),
                     ("FeedbackBox", "reputationCloseButton", () => ReputationUIManager.Instance.uiPanel) })
        {
            GameRun.Run("click " + prop);
            // The assert message is the prop's name, so a failure shows which panel did not open.
            Assert.True(panel().activeSelf, prop);
            GameRun.Run("click " + close);
            // The message names the close button that failed to hide its panel.
            Assert.False(panel().activeSelf, close);
        }
    }

    // ------------------------------------------------------------------ J9 inspect goods, expose flaws

    [Fact]
    public void ConfrontingACounterfeitCigaretteWithItsFlawExposesItAndAddsTheDiscount()
    {
        NewRun();
        AtCounter(new StoreClient { clientFaction = "FACTION_LOWER_LEVEL" });
        GameItem pack = PreBuiltItemHelper.FakeCigaretteStory(); // shown genuine, really counterfeit: seal and logo flaws
        PlayerStore.Instance.AddDirectSellingItemToTable(pack);
        // The value is taken before the confrontation, so the final assert can show that the
        // discount lowered it.
        long before = pack.GetCurrentValue();

        GameItem magnifier = DirectoryMaster.Item("magnifier");
        // canThisTargetItemFunc must accept the pack before onThisTargetItemFunc is called; the
        // second call opens the inspection UI, which is checked through its confront panel.
        Assert.True(magnifier.canThisTargetItemFunc(magnifier, pack));
        magnifier.onThisTargetItemFunc(magnifier, pack);
        InspectionUIManager ins = InspectionUIManager.Instance;
        Assert.True(ins.confrontPanel.activeSelf);
        // The pack carries a seal flaw (the next test checks this), so this claim is a correct
        // confrontation.
        ins.toggle3.isOn = true; // seal issue
        ins.OnConfront();
        // A short wait lets the confrontation start its dialogue, and FinishDialogue then advances
        // it until it closes before the checks run.
        GameRun.Run("wait 10");
        FinishDialogue();

        // After a correct confrontation, the authenticity feature is exposed, the pack is tagged
        // as confronted and it gains a discount feature that lowers its current value.
        ItemFeature authenticity = pack.FindItemFeatureByCategory("CATEGORY_GENUINE_CIGARETTE");
        Assert.True(authenticity.IsExposed());
        Assert.True(pack.IsTag(InspectableHelper.ALREADY_CONFRONTED_TAG));
        Assert.NotNull(pack.FindItemFeatureByID("confrontSucessDiscount"));
        Assert.True(pack.GetCurrentValue() < before);
        NoErrors();
    }

    [Fact]
    public void CigaretteConfrontIsRightOnlyForTheFlawsTheCounterfeitCarries()
    {
        NewRun();
        GameItem story = PreBuiltItemHelper.FakeCigaretteStory();
        // Of the flaws claimed here, only seal and logo are right for this pack; the lettering and
        // box claims are wrong.
        Assert.True(InsCigaretteHelper.IsConfrontCorrect(InsCigaretteHelper.CIGARETTE_SEAL_ISSUE, story));
        Assert.True(InsCigaretteHelper.IsConfrontCorrect(InsCigaretteHelper.CIGARETTE_LOGO_ISSUE, story));
        Assert.False(InsCigaretteHelper.IsConfrontCorrect(InsCigaretteHelper.CIGARETTE_LETTERING_ISSUE, story));
        Assert.False(InsCigaretteHelper.IsConfrontCorrect(InsCigaretteHelper.CIGARETTE_BOX_ISSUE, story));

        // A rolled counterfeit always carries at least one issue; a genuine pack none.
        string[] issues = { InsCigaretteHelper.CIGARETTE_SEAL_ISSUE, InsCigaretteHelper.CIGARETTE_LOGO_ISSUE,
            InsCigaretteHelper.CIGARETTE_LETTERING_ISSUE, InsCigaretteHelper.CIGARETTE_COLOR_ISSUE, InsCigaretteHelper.CIGARETTE_BOX_ISSUE };
        // Twenty random rolls make it likely that a counterfeit rolled with no flaw would be
        // caught.
        for (int i = 0; i < 20; i++)
        {
            GameItem counterfeit = PreBuiltItemHelper.CounterfeitCigarette();
            // Assert.Contains passes when at least one of the five issues is a correct claim for
            // this counterfeit.
            Assert.Contains(issues, r => InsCigaretteHelper.IsConfrontCorrect(r, counterfeit));
        }
        GameItem genuine = PreBuiltItemHelper.GenuineCigarette();
        // No issue is a correct claim against a genuine pack.
        Assert.DoesNotContain(issues, r => InsCigaretteHelper.IsConfrontCorrect(r, genuine));
    }

    [Fact]
    public void ClientsDisputeOnlyTheFlawsTheyCheckAndNotOnceExposed()
    {
        NewRun();
        GameItem item = DirectoryMaster.Item("li_eat_snackbar");
        ItemFeature rust = new ItemFeature(ItemFeatureList.CATEGORY_RUSTED);
        rust.SetConditions(ItemConditionList.CreateRustFree(), ItemConditionList.CreateRusted());
        // The rust feature is marked as not matching, which is the state in which clients may
        // dispute it.
        rust.isFeatureMatch = false;
        item.AddItemFeature(rust);

        var plain = new StoreClient();
        var checker = new StoreClient();
        // Only checker lists CHECK_RUST among its negotiation checks; plain lists none.
        checker.clientNegociationCheck.Add(NegociationHelper.CHECK_RUST);
        // CheckRustedFeature returns 1 only for a client who checks rust; the dent check on the
        // same feature gives 0 even for that client.
        Assert.Equal(0, NegociationHelper.CheckRustedFeature(item, rust, plain));
        Assert.Equal(0, NegociationHelper.CheckDentedFeature(item, rust, checker));
        Assert.Equal(1, NegociationHelper.CheckRustedFeature(item, rust, checker));
        Assert.False(NegociationHelper.IsClientNegociating(item, plain));
        Assert.True(NegociationHelper.IsClientNegociating(item, checker));
        // A rust-checking client facing an unexposed rust flaw produces a negotiation.
        Assert.NotNull(NegociationHelper.NegociateRustedFeature(item, rust, checker));

        // Once the flaw is exposed it is no longer disputed: the check drops to 0, no negotiation
        // is produced and the client stops negotiating.
        rust.ExposeFeature(true, false);
        Assert.Equal(0, NegociationHelper.CheckRustedFeature(item, rust, checker));
        Assert.Null(NegociationHelper.NegociateRustedFeature(item, rust, checker));
        Assert.False(NegociationHelper.IsClientNegociating(item, checker));
    }

    [Fact]
    public void DurabilityPricesByTheWorkedExamplesAndAFakeValueIsExposable()
    {
        NewRun();
        // Two worked values: arguments (50, 80, 100) give -29, while (100, 100, 100) give no
        // change.
        Assert.Equal(-29, DurabilityHelper.GetValueModifier(50, 80, 100));
        Assert.Equal(0, DurabilityHelper.GetValueModifier(100, 100, 100));

        GameItem tool = DirectoryMaster.Item("li_eat_snackbar");
        // With a unit value of 100, pricing mode 2 set up with 10 and 20 and the durability set to
        // 5, the feature's modifier is expected to be -40.
        tool.unitValue = 100;
        DurabilityHelper.InitItemWithDurabilityPricingMode2(tool, 10, 20);
        DurabilityHelper.SetCurrentDurability(tool, 5);
        Assert.Equal(-40, tool.FindItemFeatureByID(DurabilityHelper.DURABILITY_TAG).GetActualValueModifier());

        DurabilityHelper.InitItemWithDurability(tool, 100);
        // This sets a real durability of 40 and a fake one of 90, as the two getters read back, so
        // the feature does not match.
        DurabilityHelper.SetDurability(tool, 40, 90, 100, 100);
        ItemFeature dur = tool.FindItemFeatureByID(DurabilityHelper.DURABILITY_TAG);
        Assert.False(dur.isFeatureMatch);
        Assert.Equal((40, 90), (DurabilityHelper.GetRealDurability(tool), DurabilityHelper.GetFakeDurability(tool)));
        // Real and fake move together and clamp apart: at 0 the gap closes and the feature matches again.
        DurabilityHelper.ChangeDurability(tool, -95);
        // Subtracting 95 takes 40 to -55 and 90 to -5; both clamp to 0.
        Assert.Equal((0, 0), (DurabilityHelper.GetRealDurability(tool), DurabilityHelper.GetFakeDurability(tool)));
        Assert.True(dur.isFeatureMatch);
    }

    [Fact]
    public void InjectorSerialsAndRibwichCounterfeitsAreRecognised()
    {
        NewRun();
        for (int i = 0; i < 20; i++)
        {
            string good = InsInjectorHelper.GenerateCorrectSerial();
            string recalled = InsInjectorHelper.GenerateRecalledSerial();
            // RECALLED_PREFIX is a collection of prefixes: a correct serial starts with none of
            // them, and a recalled serial starts with at least one.
            Assert.DoesNotContain(InsInjectorHelper.RECALLED_PREFIX, p => good.StartsWith(p.ToString()));
            Assert.Contains(InsInjectorHelper.RECALLED_PREFIX, p => recalled.StartsWith(p.ToString()));
        }
        GameItem ribwich = DirectoryMaster.Item("ribwich");
        // Init runs once, and the loop below re-rolls the same item many times.
        RibwichHelper.Init(ribwich);
        for (int i = 0; i < 20; i++)
        {
            RibwichHelper.InitCorrectNormal(ribwich);
            Assert.False(RibwichHelper.IsCounterfeit(ribwich));
            RibwichHelper.InitCounterfeit(ribwich); // always one mistake
            Assert.True(RibwichHelper.IsCounterfeit(ribwich));
            // A counterfeit is valued at COUNTERFEIT_PRICE, whatever its other tags hold.
            Assert.Equal(RibwichHelper.COUNTERFEIT_PRICE, RibwichHelper.GetCorrectValue(ribwich));
        }
        // The worked example: double meat, January 425, facility 21 gives 150 + 800 + 50 + 80 + 50.
        RibwichHelper.InitCorrectDoubleMeat(ribwich);
        ribwich.ModifyTag(RibwichHelper.RIBWICH_PRODUCTION_MONTH_TAG, s => s.SetInt(1));
        ribwich.ModifyTag(RibwichHelper.RIBWICH_PRODUCTION_YEAR_TAG, s => s.SetInt(425));
        ribwich.ModifyTag(RibwichHelper.RIBWICH_RIBWICH_LOGO_TAG, s => s.SetInt(-1));
        ribwich.ModifyTag(RibwichHelper.RIBWICH_FACILITY_NUMBER_TAG, s => s.SetInt(21));
        // 150 + 800 + 50 + 80 + 50 = 1130.
        Assert.Equal(1130, RibwichHelper.GetCorrectValue(ribwich));
    }

    // ------------------------------------------------------------------ J10 appraisal service

    [Fact]
    public void AnAcceptedAppraisalPaysTheFeeAndLeavesAReceiptSlip()
    {
        NewRun();
        // The appraisal service is marked as introduced before the appraisal client is seated.
        PlayerStore.Instance.isAppraisalIntroduced = true;
        AtCounter(StoreClientListAppraisal.CreateAppraisalRandom());
        // This rolls the first entry of pool 0 at random; GetCorrectBaseValue gives the value that
        // a perfect estimate matches.
        GameItem item = AppraisalItemRegistry.GetPool(0)[0].createRandom();
        PlayerStore.Instance.AddDirectSellingItemToTable(item);
        int correct = AppraisalHelper.GetCorrectBaseValue(item);
        Assert.True(correct > 0);
        int cash = PlayerStore.Instance.playerCash;

        GameItem magnifier = DirectoryMaster.Item("magnifier");
        // With an appraisal client at the counter, the magnifier opens the appraisal panel, which
        // the assert below checks.
        magnifier.onThisTargetItemFunc(magnifier, item);
        GameRun.Run("wait 2");
        InspectionUIManager ins = InspectionUIManager.Instance;
        Assert.True(ins.appraisalPanel.activeSelf);
        // The exact value is typed as text and submitted, so the estimate gets the best grade.
        ins.apprisalServiceInputField.text = correct.ToString();
        ins.OnAppraisalServiceEstimated();
        GameRun.Run("wait 5");

        // Junior rank: base fee 20 plus 15% of the estimate for a perfect one.
        Assert.Equal(cash + 20 + correct * 15 / 100, PlayerStore.Instance.playerCash);
        // The appraised item leaves the counter, and an owned item, the receipt slip, is left in
        // its place.
        Assert.DoesNotContain(item, Counter());
        Assert.Contains(Counter(), i => GeneralHelper.IsItemOwned(i));
        NoErrors();
    }

    [Fact]
    public void AppraisalWindowFeesAndRefusalsFollowTheRank()
    {
        NewRun();
        GameItem item = AppraisalItemRegistry.GetPool(0)[0].createRandom();
        int correct = AppraisalHelper.GetCorrectBaseValue(item);
        // Both bounds of the 50..150% window are acceptable.
        Assert.Equal(0, AppraisalServiceHelper.IsAppraisalAcceptable(item, correct * 50 / 100));
        Assert.Equal(-1, AppraisalServiceHelper.IsAppraisalAcceptable(item, correct * 50 / 100 - 1));
        Assert.Equal(0, AppraisalServiceHelper.IsAppraisalAcceptable(item, correct * 150 / 100));
        Assert.Equal(1, AppraisalServiceHelper.IsAppraisalAcceptable(item, correct * 150 / 100 + 1));

        PlayerStore.Instance.appraiserLevel = 0;
        // At level 0, grade 1 pays 15% and grade 5 pays 5%.
        Assert.Equal((15, 5), (AppraisalRankHelper.GetFeePercent(1), AppraisalRankHelper.GetFeePercent(5)));
        Assert.True(AppraisalRankHelper.IsGradeAccepted(5));
        PlayerStore.Instance.appraiserLevel = 2; // mediocre is refused from rank 2
        Assert.False(AppraisalRankHelper.IsGradeAccepted(4));
        Assert.Equal(21, AppraisalRankHelper.GetFeePercent(0)); // out of range reads as perfect

        // Each refusal adds 49 impatience; the third one ends the visit.
        PlayerStore.Instance.appraiserLevel = 0;
        StoreClient client = AtCounter(StoreClientListAppraisal.CreateAppraisalRandom());
        int cash = PlayerStore.Instance.playerCash;
        // correct * 3 is 300% of the value, outside the window, so each estimate is refused: 3 ×
        // 49 = 147 impatience, and no fee reaches the player.
        for (int i = 0; i < 3; i++) AppraisalServiceHelper.OnEstimate(item, correct * 3);
        Assert.Equal(147, client.clientImpatience);
        Assert.Equal(cash, PlayerStore.Instance.playerCash);
    }

    // ------------------------------------------------------------------ J11 display case, vending

    [Fact]
    public void TheVendingMachineSellsOvernightAndHandsTheCashOver()
    {
        NewRun();
        VendingMachineHelper.UnlockVendingMachine(1000);
        // Unlocking places the machine item in the vending element; the test reads it from there.
        GameItem machine = EmporiumEntry.Instance.vendingMachineElement.childItem;
        Assert.NotNull(machine);

        // With both machines unlocked every prop of the row is on the screen, and each machine opens from its prop.
        VendingFountainHelper.UnlockVendingFountain();
        foreach (UnityEngine.Transform prop in EmporiumEntry.Instance.storeInteractables.transform)
            Assert.True(GameRun.OnScreen(GameRun.Drawn(prop)), prop.name);
        // The content window stays closed until the prop is clicked.
        Assert.False(machine.contentWindow.IsVisible());
        GameRun.Run("wait 150\nclick StoreVendingMachine"); // after the morning fade-in
        Assert.True(machine.contentWindow.IsVisible());
        GameItem fountain = EmporiumEntry.Instance.vendingFountainElement.childItem;
        Assert.False(fountain.contentWindow.IsVisible());
        GameRun.Run("click StoreVendingFountain");
        Assert.True(fountain.contentWindow.IsVisible());
        GameItem snack = DirectoryMaster.Item("li_eat_snackbar");
        int price = VendingMachineHelper.GetVendingPrice(snack);
        // The snack's price falls within the range that the overnight check below treats as a
        // guaranteed sale.
        Assert.InRange(price, 1, VendingMachineHelper.GUARANTEED_SALE_MAX_VALUE);
        GraphUtils.TryAcceptAll(VendingMachineHelper.GetVendingInventory(machine), snack);
        // A parentInventory equal to the machine's inventory confirms that TryAcceptAll accepted
        // the snack.
        Assert.Same(VendingMachineHelper.GetVendingInventory(machine), snack.parentInventory);

        // EndDay and EndNight are called directly, with no end-of-day UI, to run the overnight
        // sale.
        PlayerStore.Instance.EndDay();
        PlayerStore.Instance.EndNight();

        // At starting attractiveness one cheap item is a guaranteed sale.
        Assert.Empty(VendingMachineHelper.GetVendingInventory(machine).childItems);
        int stored = machine.GetTagReadonly(VendingMachineHelper.VENDING_CASH).GetInt();
        // The stored cash must be at least the price; more is allowed.
        Assert.True(stored >= price);
        int cash = PlayerStore.Instance.playerCash;
        VendingMachineHelper.TransferCashToPlayer(machine);
        // The transfer adds exactly the stored amount to the player and empties the machine's cash
        // tag.
        Assert.Equal(cash + stored, PlayerStore.Instance.playerCash);
        Assert.Equal(0, machine.GetTagReadonly(VendingMachineHelper.VENDING_CASH).GetInt());
    }

    [Fact]
    public void VendingSaleChanceFollowsTheWorkedExample()
    {
        NewRun();
        GameItem food = DirectoryMaster.Item("li_eat_snackbar");
        // The sale-chance example below depends on the item being food.
        Assert.True(food.IsGameItemType("FOOD") || food.IsGameItemType("PROCESSED_FOOD"));
        // 15 × 1.5 × 200 / 220 ≈ 20.45, compared to three decimal places.
        Assert.Equal(15f * 1.5f * 200f / 220f, VendingMachineHelper.GetSaleChance(15, food, 20), 3);
        // Guaranteed sale counts: 24 gives 1, 25 gives 2 and 50 gives 3.
        Assert.Equal((1, 2, 3), (VendingMachineHelper.GetGuaranteedSaleCount(24), VendingMachineHelper.GetGuaranteedSaleCount(25), VendingMachineHelper.GetGuaranteedSaleCount(50)));
    }

    [Fact]
    public void FoodInTheDisplayCaseDrawsAFoodCustomer()
    {
        NewRun();
        // An empty display case draws no clients.
        Assert.Empty(ShowcaseHelper.HandleDisplayCase());
        GameItem snack = DirectoryMaster.Item("li_eat_snackbar");
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.showcaseElement, snack);
        Assert.Contains(snack, EmporiumEntry.Instance.showcaseElement.childItems);
        Assert.Contains("FOOD", ShowcaseHelper.GetDisplayCaseType());
        List<StoreClient> drawn = ShowcaseHelper.HandleDisplayCase();
        // At least one drawn client is attracted by FOOD, matching the case's type.
        Assert.Contains(drawn, c => c.attractedType == "FOOD");

        // Plain goods are merchandise, not a special (sign) item.
        Assert.True(ShowcaseHelper.HasMerchandise());
        Assert.False(ShowcaseHelper.HasShowcaseSpecialItem());
    }

    // ------------------------------------------------------------------ J12 requests and orders

    [Fact]
    public void FillingARequestDeliversTheItemsForCreditAndReputation()
    {
        NewRun();
        // The requests upgrade is marked as unlocked before any request is activated.
        NetworkUpgrade.MarkUnlockedSilently(NetworkUpgrade.MARKETPLACE_REQUESTS);
        StoreRequest request = StoreRequestList.LunSnackBar();
        StoreRequest.ActivateRequest(request);
        Assert.Contains(request, PlayerStore.Instance.storeRequests);
        StoreRequest.ActivateRequest(StoreRequestList.LunSnackBar()); // same id: not offered twice
        // Assert.Single proves that the second activation did not add a duplicate with the same
        // id.
        Assert.Single(PlayerStore.Instance.storeRequests, r => r.id == request.id);

        // Three of the four snack bars: on the PC's card, neither the card nor its (disabled) accept button takes them.
        for (int i = 0; i < 3; i++)
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("li_eat_snackbar"));
        int cash = PlayerStore.Instance.playerCash;
        int rep = StoreReputation.GetLLReputation();
        GameRun.Run("wait 150\nclick StorePC"); // after the morning fade-in
        // Single finds the one card bound to this request, and fails if there are none or several.
        StoreRequestElement card = PCUIManager.Instance.gridLayout.GetComponentsInChildren<StoreRequestElement>().Single(e => e.storeRequest == request);
        Assert.False(card.acceptButton.interactable);
        // The title is clicked at its screen position, and then the disabled button; neither click
        // may deliver anything.
        GameRun.Run("click " + GameRun.At(card.title.transform));
        // The click log names the accept button, showing the click reached it; the request stays,
        // and the items and cash are unchanged.
        Assert.Matches(@"click prefab\(Clone\)/acceptButton at [0-9,]+\n", GameRun.Run("click " + GameRun.At(card.acceptButton.transform)));
        Assert.Contains(request, PlayerStore.Instance.storeRequests);
        Assert.Equal(3, EmporiumEntry.Instance.GetAllOwnedItems().Count(i => i.identifier == "li_eat_snackbar"));
        Assert.Equal(cash, PlayerStore.Instance.playerCash);

        // The fourth: reopened, the card's accept button fills the request.
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("li_eat_snackbar"));
        GameRun.Run("click pcCloseButton\nclick StorePC");
        // The card is looked up again after the PC is reopened, and its button is now enabled with
        // four bars owned.
        card = PCUIManager.Instance.gridLayout.GetComponentsInChildren<StoreRequestElement>().Single(e => e.storeRequest == request);
        Assert.True(card.acceptButton.interactable);
        Assert.Matches(@"click prefab\(Clone\)/acceptButton at [0-9,]+\n", GameRun.Run("click " + GameRun.At(card.acceptButton.transform)));

        // 17 × 2 × 4 = 136 credit for the four bars.
        Assert.Equal(cash + 17 * 2 * 4, PlayerStore.Instance.playerCash);
        Assert.Equal(rep + 1, StoreReputation.GetLLReputation());
        Assert.DoesNotContain(request, PlayerStore.Instance.storeRequests);
        // All four owned snack bars are taken by the delivery.
        Assert.DoesNotContain(EmporiumEntry.Instance.GetAllOwnedItems(), i => i.identifier == "li_eat_snackbar");
        // Unique: never offered again.
        StoreRequest.ActivateRequest(StoreRequestList.LunSnackBar());
        Assert.DoesNotContain(PlayerStore.Instance.storeRequests, r => r.id == request.id);

        // Scripted requests count days from the purchase (set as the upgrade's unlock does): the galaxy blend comes four days on.
        PlayerStore.Instance.marketplaceUnlockedDay = 10;
        // With the purchase on day 10 and the counter at 14, StartDay sees 14 - 10 = 4 days and
        // offers the galaxy blend.
        StoreStation.Instance.dayCounter = 14;
        StoreRequest.StartDay();
        Assert.Contains(PlayerStore.Instance.storeRequests, r => r.id == StoreRequestList.MotherGalaxyBlend().id);
    }

    [Fact]
    public void ARequestTakesOnlyTheRequiredItemAndNotOneBehindALock()
    {
        NewRun();
        StoreRequest request = StoreRequestList.LunSnackBar();
        GameItem snack = DirectoryMaster.Item("li_eat_snackbar");
        // A snack bar fits the request, and an unrelated item does not.
        Assert.True(request.CanThisItemFillRequest(snack));
        Assert.False(request.CanThisItemFillRequest(DirectoryMaster.Item("magnifier")));
        snack.EnableTag("ITEM_BEHIND_LOCK_TAG");
        // ITEM_BEHIND_LOCK_TAG disqualifies an item that otherwise fits.
        Assert.False(request.CanThisItemFillRequest(snack));
        // Three of four: not enough.
        for (int i = 0; i < 3; i++)
            GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("li_eat_snackbar"));
        // The request needs four; three owned bars leave CanFillRequest false.
        Assert.False(request.CanFillRequest());
    }

    [Fact]
    public void GunOrderRequirementsCompareStrictlyAndCalibersNeedAnAdvancedGun()
    {
        NewRun();
        GameItem gun = DirectoryMaster.Item("li_eat_snackbar");
        gun.ModifyTag("GUN_TEST_STAT", s => s.Enable().SetInt(50));
        var above = new GunOrderRequirement { id = "GUN_TEST_STAT", value = 49 };
        var equal = new GunOrderRequirement { id = "GUN_TEST_STAT", value = 50 };
        var below = new GunOrderRequirement { id = "GUN_TEST_STAT", value = 51, isMustBeLargerThan = false };
        // The comparison is strict both ways: 50 > 49 is met and 50 > 50 is not; with
        // isMustBeLargerThan false, 50 < 51 is met and 50 < 50 is not.
        Assert.True(above.IsMet(gun));
        Assert.False(equal.IsMet(gun));
        Assert.False(new GunOrderRequirement { id = "GUN_TEST_STAT", value = 50, isMustBeLargerThan = false }.IsMet(gun));
        Assert.True(below.IsMet(gun));

        // The caliber value matches the tag exactly but is not met until ADV_GUN_TAG is enabled.
        var caliber = new GunOrderRequirement { id = GunHelper.GUN_CALIBER_TAG, value = 2, isCaliber = true };
        gun.ModifyTag(GunHelper.GUN_CALIBER_TAG, s => s.Enable().SetInt(2));
        Assert.False(caliber.IsMet(gun));
        gun.EnableTag(GunHelper.ADV_GUN_TAG);
        Assert.True(caliber.IsMet(gun));
    }

    // ------------------------------------------------------------------ J13 end of day

    [Fact]
    public void SleepingEndsTheNightStartsTheNextDayAndSaves()
    {
        string data = NewRun();
        int day = StoreStation.Instance.dayCounter;
        int rentDays = PlayerStore.Instance.dayUntilRent;
        PlayerStore.Instance.EndDay();
        // EndDay alone leaves the store CLOSED; the night only runs through the end-of-day UI
        // button.
        Assert.Equal(PlayerStore.StoreState.CLOSED, PlayerStore.Instance.storeState);
        EndOfDayUIManager.Instance.OpenUI();
        EndOfDayUIManager.Instance.OnEndDayButtonClick();
        // The wait lets the night and the morning transition finish before the day is checked.
        GameRun.Run("wait 120");

        Assert.Equal(day + 1, StoreStation.Instance.dayCounter);
        // One night moves the day forward by 1 and counts rent down by 1.
        Assert.Equal(rentDays - 1, PlayerStore.Instance.dayUntilRent);
        Assert.Equal(PlayerStore.StoreState.MORNING, PlayerStore.Instance.storeState);
        string slot = Path.Combine(data, SaveFiles.Slot(PlayerStore.Instance.saveSlotId));
        Assert.True(File.Exists(slot), "no save " + slot + " in " + string.Join(",", Directory.GetFiles(data)));
        // The saved StoreStation is read back through ES3 from the slot file, to prove the new day
        // was written and not only held in memory.
        Assert.Equal(day + 1, ES3.Load<StoreStation>("storeStation", new ES3Settings(slot)).dayCounter);
        NoErrors();
    }

    // ------------------------------------------------------------------ J14 services

    [Fact]
    public void EachServiceRowTogglesOnItsOwnAndTheNightChargesWhatIsTicked()
    {
        GameRun.Start(Scenes.Menu);
        // After a new game skipping the intro, the script opens the shutter, waits, closes it and
        // confirms, then clicks the bedroll, whose screen holds the service rows and ui_end_day.
        GameRun.Run(NewGameTests.SkipIntroNewGame
            + "\nclick StoreShutterButton\nwait 180\nclick StoreShutterButton\nwait 30\nclick closeShutterYesButton\nwait 200\nclick StoreBedroll");
        StoreService power = StoreService.GetPowerService(), insurance = StoreService.GetInsuranceService(), janitor = StoreService.GetJanitorialService();
        // By default only power is in use.
        Assert.Equal((true, false, false), (power.isUsing, insurance.isUsing, janitor.isUsing));

        // Each row's checkbox is found by its service's display name and clicked once; the assert
        // shows each click flips only its own service.
        foreach (StoreService service in new[] { insurance, power, janitor }) SaveSlotTests.ClickOnPlate(service.displayName, "Checkbox");
        Assert.Equal((false, true, true), (power.isUsing, insurance.isUsing, janitor.isUsing));
        // The cost is taken before the night, as the sum of the two ticked services; power is off
        // and adds nothing.
        int cash = PlayerStore.Instance.playerCash, cost = insurance.cost + janitor.cost;
        Assert.True(insurance.cost > 0 && janitor.cost > 0);

        GameRun.Run("click ui_end_day\nwait 300");
        // Cash drops by exactly the ticked services' cost, and the insurance cooldown equals its
        // full total after being charged.
        Assert.Equal(cash - cost, PlayerStore.Instance.playerCash);
        Assert.Equal(insurance.totalCooldown, insurance.currentCooldown);
        NoErrors();
    }
}
