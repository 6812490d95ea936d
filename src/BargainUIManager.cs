/*
 * Builds and drives a bargaining panel that sits beside the negotiation tablet, and holds the
 * bargain state for the store's current client. While the panel is open, Update calls RefreshUI
 * every frame. RefreshUI calls UpdateGroupVisibility, which uses Refresh to detect a client
 * change. It rebuilds the rows of bargain buttons only when the set of shown bargain types or the
 * client changes, and then sets each button's enabled and selected state. A button press is routed
 * to one of the public Offer, Demand, Blackmail or Threaten methods. Each checks its Can* rule,
 * records the attempt, may roll against an accept chance, tags inventory items with bargain
 * features, recomputes the client's trade-reputation multiplier overrides and starts a client
 * dialogue. The tooltip, chance and preview helpers reuse the same formulas without changing any
 * state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-instance component. Start creates the window, and nothing is visible until OpenUI
/// activates uiObject.
/// </summary>
public class BargainUIManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake. A second copy destroys only its own component, so the first instance keeps
    /// serving.
    /// </summary>
    public static BargainUIManager Instance { get; private set; }

    /// <summary>
    /// Identifier passed to CustomUIManager.CreateWindow when the panel window is made.
    /// </summary>
    public const string WINDOW_ID = "bargain_panel";

    /// <summary>
    /// The prefab's root must carry a BargainPanelFrame; otherwise CreateWindow closes the new
    /// window and gives up.
    /// </summary>
    [Tooltip("UI3/Prefab/BargainPanel.prefab, from Build > Generate Tablet UI Prefabs.")]
    public GameObject panelPrefab;

    /// <summary>
    /// Overwritten with the window root by a successful CreateWindow. Its activeSelf is what
    /// IsOpen, OpenUI, CloseUI and ToggleUI test.
    /// </summary>
    public GameObject uiObject;

    /// <summary>
    /// Null after a failed CreateWindow.
    /// </summary>
    private CustomUIWindow window;
    /// <summary>
    /// Holds the prefab's text fields, hosts and icon sprites. RefreshUI does nothing while this is
    /// null.
    /// </summary>
    private BargainPanelFrame frame;
    private ZoomFollower follower;
    private BargainPanelDock dock;
    /// <summary>
    /// The last layout built by BuildGroups, in the form "types|client hash". OpenUI sets it to
    /// null so the next refresh always rebuilds.
    /// </summary>
    private string builtLayoutKey;

    /// <summary>
    /// One row of buttons for a single bargain type. buttons and percents are parallel lists: the
    /// percent at index i belongs to the button at index i.
    /// </summary>
    private class Group {
        public BargainType type;
        public GameObject root;
        public readonly System.Collections.Generic.List<TabletButton> buttons =
            new System.Collections.Generic.List<TabletButton>();
        public readonly System.Collections.Generic.List<int> percents = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// Emptied and refilled by BuildGroups and read each frame by RefreshUI.
    /// </summary>
    private readonly System.Collections.Generic.List<Group> groups = new System.Collections.Generic.List<Group>();

    private void Awake() {
        if (Instance != null && Instance != this) {
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start() {
        // The static dialogue line lists must be filled before any Create*Dialog call picks a line
        // from them.
        InitializeDialogueLines();
        CreateWindow();
    }

    private void CreateWindow() {
        // Without CustomUIManager there is no window, and the panel can never open because
        // uiObject stays as assigned.
        if (CustomUIManager.Instance == null) {
            Debug.LogError("[BargainUIManager] No CustomUIManager in the scene, the bargain panel cannot be created");
            return;
        }

        if (panelPrefab == null) {
            Debug.LogError("[BargainUIManager] panelPrefab is not assigned. Run Build > Generate Tablet UI Prefabs in the store scene.");
            return;
        }

        window = CustomUIManager.Instance.CreateWindow(WINDOW_ID, null, "paper", panelPrefab).GetWindow();
        // A missing root yields a null frame and takes the same failure path as a root without the
        // component.
        frame = window.root != null ? window.root.GetComponent<BargainPanelFrame>() : null;
        if (frame == null) {
            Debug.LogError("[BargainUIManager] panelPrefab has no BargainPanelFrame on its root; regenerate it");
            // The half-built window is closed and forgotten, so RefreshUI sees a null frame and
            // stays inert.
            window.Close();
            window = null;
            return;
        }

        uiObject = window.root;
        uiObject.name = "BargainPanel";

        // Both are added at runtime. DockToTablet later gives them the tablet to follow.
        follower = uiObject.AddComponent<ZoomFollower>();
        dock = uiObject.AddComponent<BargainPanelDock>();

        frame.header.text = LocHelper.GetLocalizedUI("bargain_ui_title");

        frame.repHeader.text = LocHelper.GetLocalizedUI("bargain_ui_rep_mult");
        // The header width is capped at the 314-unit footer width. The info icon goes 8 units past
        // the right edge of a centred line of that width. For example, a width of 200 gives
        // (314+200)/2+8 = 265.
        float repHeaderWidth = Mathf.Min(TabletUI.MeasureWidth(frame.repHeader, frame.repHeader.text), 314f);
        float repInfoX = (314f + repHeaderWidth) * 0.5f + 8f;
        TabletUI.InfoIcon(frame.footer, repInfoX, 7f, frame.infoCream,
            () => LocHelper.GetLocalizedUI("bargain_ui_rep_mult_info"));

        // The reputation line is 296x25 and can shrink its font down to 10 when the text is long.
        repLine = TabletUI.NewText(frame, frame.repLineHost, "Line", 0f, 0f, 296f, 25f,
            FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.BARGAIN_RED);
        TabletUI.AutoSize(repLine, 10f);

        // The x position of 0 is temporary; UpdateRepGainText moves the icon to the end of the
        // text on every refresh.
        repIcon = TabletUI.InfoIcon(frame.repLineHost, 0, 5.5f, frame.infoRed,
            () => LocHelper.GetLocalizedUI("bargain_ui_rep_mult_info2"));

        // The panel starts hidden and only OpenUI shows it.
        uiObject.SetActive(false);
    }

    public bool IsOpen => uiObject != null && uiObject.activeSelf;

    private void Update() {
        // No per-frame work happens while the panel is hidden.
        if (!IsOpen) return;
        RefreshUI();
    }

    public void RefreshUI() {
        // The frame is null when CreateWindow failed.
        if (frame == null) return;

        // Runs first so that trackedClient and the button rows match the current client before
        // their states are set.
        UpdateGroupVisibility();

        // If any of these holds (dialogue running, client walking, main dialog about to start,
        // trade locked), every button is disabled regardless of the Can* rules.
        bool locked = IsDialoguePlaying() || IsClientMoving() || StoreUIManager.Instance.isAboutToStartMainDialog || IsStoreDisrupted();

        foreach (Group group in groups) {
            // Each row is enabled by its own Can* rule, so a used slot greys out its whole row.
            bool enabled = !locked && CanOffer(group.type);
            for (int i = 0; i < group.buttons.Count; i++) {
                group.buttons[i].SetInteractable(enabled);
                // A button shows as selected only if its percent equals the offered percent.
                // Blackmail and Threaten rows ignore the percent.
                group.buttons[i].SetSelected(IsOffered(group.type, group.percents[i]));
            }
        }
    }

    /// <summary>
    /// For price bargains, both the offered flag and the matching percent must hold. For example, a
    /// 25% discount selects only the -25% button.
    /// </summary>
    private bool IsOffered(BargainType type, int percent) {
        switch (type) {
            case BargainType.Discount: return discountOffered && discountPercent == percent;
            case BargainType.Markup: return markupOffered && markupPercent == percent;
            case BargainType.BuyingMarkup: return buyingMarkupOffered && buyingMarkupPercent == percent;
            case BargainType.BuyingDiscount: return buyingDiscountOffered && buyingDiscountPercent == percent;
            case BargainType.Blackmail: return blackmailOffered;
            case BargainType.Threaten: return threatenOffered;
            default: return false;
        }
    }

    /// <summary>
    /// Any current dialog counts, not only bargain dialogues.
    /// </summary>
    private static bool IsDialoguePlaying() {
        if (DialogUIManager.Instance == null) return false;
        if (DialogUIManager.Instance.GetCurrentDialog() == null) return false;
        return true;
    }

    private static bool IsClientMoving() {
        // A missing client component counts as not moving.
        return StoreClientMono.Instance != null && StoreClientMono.Instance.IsMoving();
    }

    private static bool IsStoreDisrupted() {
        return NegociationUIManager.IsTradeLocked();
    }

    private void UpdateGroupVisibility() {
        // Refresh must run first; it may reset every flag for a new client before the row set is
        // chosen.
        Refresh();

        bool hasClient = trackedClient != null;
        bool isBuying = hasClient && trackedClient.IsClientBuying();
        bool isSelling = hasClient && trackedClient.IsClientSelling();
        // The Threaten row needs both a client and the store's aug-introduced flag.
        bool augUnlocked = hasClient && PlayerStore.Instance != null && PlayerStore.Instance.isAugIntroduced;

        // The fixed order is Discount, Markup, BuyingMarkup, BuyingDiscount, Blackmail, Threaten.
        // A client who both buys and sells gets all four price rows.
        var shown = new System.Collections.Generic.List<BargainType>();
        if (isBuying) {
            shown.Add(BargainType.Discount);
            shown.Add(BargainType.Markup);
        }
        if (isSelling) {
            shown.Add(BargainType.BuyingMarkup);
            shown.Add(BargainType.BuyingDiscount);
        }
        if (hasClient) shown.Add(BargainType.Blackmail);
        if (augUnlocked) shown.Add(BargainType.Threaten);

        // For example, a buying client with no aug unlock gives
        // "Discount,Markup,Blackmail|<hash>". A new client with the same types still changes the
        // hash and forces a rebuild.
        string key = string.Join(",", shown) + "|" + (hasClient ? trackedClient.GetHashCode() : 0);
        if (key != builtLayoutKey) {
            builtLayoutKey = key;
            BuildGroups(shown);
        }

        // The reputation footer exists only while a client is present, so UpdateRepGainText runs
        // only then.
        frame.footer.gameObject.SetActive(hasClient);
        if (hasClient) UpdateRepGainText();
    }

    private void BuildGroups(System.Collections.Generic.List<BargainType> shown) {
        // Old row objects are destroyed before groups is cleared, so no stale TabletButton stays
        // referenced.
        TabletUI.ClearChildren(frame.groupsHost);
        groups.Clear();

        float y = 0f;
        foreach (BargainType type in shown) {
            groups.Add(BuildGroup(type, y));
            // Rows are 74 tall with an 8-unit gap, which gives an 82-unit pitch.
            y += 82f;
        }

        // The trailing gap is dropped, and the height never falls below 399. Six rows give y = 492
        // and a height of 484. Four rows give 320, which is raised to 399.
        float hostHeight = Mathf.Max(399f, y - 8f);
        frame.groupsHost.sizeDelta = new Vector2(frame.groupsHost.sizeDelta.x, hostHeight);
        // A verticalNormalizedPosition of 1 scrolls a ScrollRect to the top after each rebuild.
        if (frame.groupsScroll != null) frame.groupsScroll.verticalNormalizedPosition = 1f;
    }

    private Group BuildGroup(BargainType type, float y) {
        var group = new Group();
        group.type = type;

        // Each block is 290x74 at x = 12, at the y offset that BuildGroups passes in.
        var block = TabletUI.NewRect(frame.groupsHost, "Group_" + type, 12f, y, 290f, 74f);
        group.root = block.gameObject;

        TabletUI.NewStretched(block, "Frame", frame.frame2, TabletStyle.INK);
        const float inset = 2f;
        const float plateWidth = 286f;
        // The dark header plate is inset 2 units on each side, hence 286 wide.
        TabletUI.NewFlat(block, "HeaderPlate", inset, 2f, plateWidth, 28f, TabletStyle.INK);
        string title = LocHelper.GetLocalizedUI(TitleKey(type));

        const float infoIconGap = 8f;
        const float headerLeftShift = 11f;

        var header = TabletUI.NewText(frame, block, "Header", inset, 2f, plateWidth, 28f,
            FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.SUB_HEADER_TEXT);
        header.text = title;
        // The title is measured before the left shift and the autosize, so the icon position uses
        // the unshrunk width, capped at the plate width.
        float titleWidth = Mathf.Min(TabletUI.MeasureWidth(header, title), plateWidth);
        header.rectTransform.anchoredPosition += new Vector2(-headerLeftShift, 0f);
        TabletUI.AutoSize(header, 10f);

        string infoKey = TitleKey(type) + "_info";
        // The icon goes to the right of the centred title, plus the gap, minus the same left
        // shift. With a title width of 150: 2 + (286+150)/2 + 8 - 11 = 217.
        TabletUI.InfoIcon(block, inset + (plateWidth + titleWidth) * 0.5f + infoIconGap - headerLeftShift, 9f, frame.infoCream,
            () => LocHelper.GetLocalizedUI(infoKey));

        // Coercion rows have one button; price rows have one button per PRICE_PERCENTS entry.
        bool singleButton = (type == BargainType.Blackmail || type == BargainType.Threaten);
        int buttonCount = singleButton ? 1 : PRICE_PERCENTS.Length;
        const float buttonsTop = 36f;
        // The width splits the 274 usable units minus 8-unit gaps. Four buttons get (286-12-24)/4
        // = 62.5 each; a single button gets 274.
        float buttonWidth = (plateWidth - 12f - (buttonCount - 1) * 8f) / buttonCount;

        for (int i = 0; i < buttonCount; i++) {
            // Coercion buttons carry their fixed 20; price buttons take 10, 25, 50 or 75 in order.
            int percent = singleButton
                ? (type == BargainType.Blackmail ? BLACKMAIL_PERCENT : THREATEN_PERCENT)
                : PRICE_PERCENTS[i];
            // Buttons start at x = 8 and step by width plus gap: 8, 78.5, 149, 219.5 for four
            // buttons.
            float x = inset + 6f + i * (buttonWidth + 8f);
            // The lambda captures this per-iteration copy and the loop-scoped percent, so every
            // button dispatches its own pair.
            var captured = type;
            TabletButton button = TabletUI.SmallButton(frame, block, x, buttonsTop, buttonWidth, 32f, ButtonLabel(type, percent),
                () => OnBargainButton(captured, percent));
            // The bargain component on the button receives the same type and percent pair that the
            // row records.
            button.gameObject.AddComponent<BargainButton>().Setup(type, percent);

            group.buttons.Add(button);
            group.percents.Add(percent);
        }

        return group;
    }

    /// <summary>
    /// The default branch covers Threaten. BuildGroup appends "_info" to the result to get the
    /// tooltip key.
    /// </summary>
    private static string TitleKey(BargainType type) {
        switch (type) {
            case BargainType.Discount: return "bargain_ui_offer_discount";
            case BargainType.Markup: return "bargain_ui_add_markup";
            case BargainType.BuyingMarkup: return "bargain_ui_offer_markup";
            case BargainType.BuyingDiscount: return "bargain_ui_demand_discount";
            case BargainType.Blackmail: return "bargain_ui_blackmail";
            default: return "bargain_ui_threathen";
        }
    }

    /// <summary>
    /// For example, Discount 25 gives "-25%", Markup 25 gives "+25%", and Blackmail 20 gives "20%".
    /// </summary>
    private static string ButtonLabel(BargainType type, int percent) {
        switch (type) {
            case BargainType.Discount:
            case BargainType.BuyingDiscount:
                return "-" + percent + "%";
            case BargainType.Markup:
            case BargainType.BuyingMarkup:
                return "+" + percent + "%";
            default:
                return percent + "%";
        }
    }

    private void OnBargainButton(BargainType type, int percent) {
        // The click sound plays even when the called method then returns early because its Can*
        // rule fails.
        EmporiumAudioPlayer.Instance.audioButton1.Play();

        // Each target method rechecks its own Can* rule, so a stale enabled button cannot make an
        // offer twice.
        switch (type) {
            case BargainType.Discount: OfferDiscount(percent); break;
            case BargainType.Markup: OfferMarkup(percent); break;
            case BargainType.BuyingMarkup: OfferBuyingMarkup(percent); break;
            case BargainType.BuyingDiscount: DemandBuyingDiscount(percent); break;
            case BargainType.Blackmail: Blackmail(); break;
            case BargainType.Threaten: ThreatenAug(); break;
        }

        // Refreshes right away so selection and enabled states reflect the offer without waiting
        // for the next frame.
        RefreshUI();
    }

    private void UpdateRepGainText() {
        if (repLine == null) return;
        if (trackedClient == null) return;

        // A preview is shown only while the previewed bargain is still allowed. Otherwise the
        // client's current multipliers are displayed.
        bool preview = repPreviewActive && CanOffer(repPreviewType);
        double currentDispatch;
        double currentPurchase;
        if (preview == false) {
            currentDispatch = trackedClient.GetTradeRepMultiplier(true);
            currentPurchase = trackedClient.GetTradeRepMultiplier(false);
        } else {
            (currentDispatch, currentPurchase) = ComputePreviewMultipliers(repPreviewType, repPreviewPercent);
        }
        // Both sides are converted with the client's faction, so faction scaling applies to each.
        double currentDispatchRepPer1000 = ComputeRepPer1000Credits(currentDispatch, trackedClient.clientFaction);
        double currentPurchaseRepPer1000 = ComputeRepPer1000Credits(currentPurchase, trackedClient.clientFaction);
        bool isBuying = trackedClient.IsClientBuying();
        bool isSelling = trackedClient.IsClientSelling();

        string text = "";
        // A buying client means the shop is selling, so the sell-side value shows. Highlighting
        // applies only if the previewed bargain touches that side.
        if (isBuying) {
            text += BuildRepGainLine(LocHelper.GetLocalizedUI("ui_nego_title_selling"), currentDispatch, currentDispatchRepPer1000, preview && BargainAffectsSellSide(repPreviewType));
        }

        if (isSelling) {
            // When the client both buys and sells, the two parts are joined with three spaces on
            // the single line.
            if (text.Length > 0) text += "   ";
            text += BuildRepGainLine(LocHelper.GetLocalizedUI("ui_nego_title_buying"), currentPurchase, currentPurchaseRepPer1000, preview && BargainAffectsBuySide(repPreviewType));
        }

        repLine.text = text;

        // The measured width is capped at the line's box width. The icon goes 4 units past the
        // right edge of the centred text.
        float lineWidth = Mathf.Min(TabletUI.MeasureWidth(repLine, text), repLine.rectTransform.sizeDelta.x);
        float iconX = (repLine.rectTransform.sizeDelta.x + lineWidth) * 0.5f + 4f;
        repIcon.rectTransform.anchoredPosition = new Vector2(iconX, repIcon.rectTransform.anchoredPosition.y);
    }

    private static string BuildRepGainLine(string label, double mult, double repPer1000, bool highlighted) {
        // Unhighlighted parts use the default colour. Highlighted parts are green-ish only when
        // repPer1000 > 0, so zero or negative uses the loss colour.
        string color = !highlighted ? REP_COLOR_DEFAULT
            : repPer1000 > 0 ? REP_COLOR_PREVIEW_GAIN : REP_COLOR_PREVIEW_LOSS;
        // For example, a multiplier of 1 and 2.5 points produce "<color=#CC7755>label: x1.00
        // [2.50]</color>" as TextMeshPro rich text.
        return string.Format("<color={0}>{1}: x{2:F2} [{3:F2}]</color>", color, label, mult, repPer1000);
    }

    // Converts a client's trade multiplier into reputation points per 1000 credits of trade
    private static double ComputeRepPer1000Credits(double tradeMult, string factionId) {
        // A multiplier of 1 gives 1000 before faction scaling. The lower faction makes that 660
        // (1.65 per 1000) and the upper faction 1200 (3.0 per 1000).
        double totalValue = 1000 * tradeMult;
        if (factionId != null) {
            if (factionId.Equals("FACTION_LOWER_LEVEL")) {
                totalValue *= 0.66;
            } else if (factionId.Equals("FACTION_UPPER_LEVEL")) {
                totalValue *= 1.2;
            }
        }

        // The diplomatic perk only amplifies gains; negative values are left as they are.
        if (StartingPerk.IsDiplomatic() && totalValue > 0) totalValue *= 1.33;
        return (totalValue / 400d);
    }

    /// <summary>
    /// Every getter calls Refresh first, so outside reads after a client change see cleared flags
    /// rather than the previous client's offers.
    /// </summary>
    public bool DiscountOffered { get { Refresh(); return discountOffered; } }
    public int DiscountPercent { get { Refresh(); return discountPercent; } }
    public bool MarkupOffered { get { Refresh(); return markupOffered; } }
    public int MarkupPercent { get { Refresh(); return markupPercent; } }
    public bool BlackmailOffered { get { Refresh(); return blackmailOffered; } }
    public bool BuyingMarkupOffered { get { Refresh(); return buyingMarkupOffered; } }
    public int BuyingMarkupPercent { get { Refresh(); return buyingMarkupPercent; } }
    public bool BuyingDiscountOffered { get { Refresh(); return buyingDiscountOffered; } }
    public int BuyingDiscountPercent { get { Refresh(); return buyingDiscountPercent; } }
    public bool ThreatenOffered { get { Refresh(); return threatenOffered; } }

    public bool IsCurrentClientCoerced() {
        Refresh();
        // True once either coercion was attempted, whether or not it succeeded.
        return blackmailOffered || threatenOffered;
    }

    public bool IsCriminal() {
        // Reads the live client directly instead of trackedClient.
        StoreClient client = GetClient();
        return client != null && client.IsWanted();
    }

    public bool IsEventCustomer() {
        StoreClient client = GetClient();
        return client != null && !string.IsNullOrEmpty(client.eventSourceId);
    }

    public bool CanOfferDiscount() {
        Refresh();
        if (trackedClient == null) return false;
        // Discount and markup share one slot per client visit; a discount is also refused after
        // any coercion attempt.
        if (discountOffered || markupOffered) return false;
        if (blackmailOffered || threatenOffered) return false;
        return trackedClient.IsClientBuying();
    }

    public bool CanOfferMarkup() {
        Refresh();
        if (trackedClient == null) return false;
        // Unlike the discount, a markup is still allowed after blackmail or a threat.
        if (discountOffered || markupOffered) return false;
        return trackedClient.IsClientBuying();
    }

    public bool CanBlackmail() {
        Refresh();
        if (trackedClient == null) return false;
        // Blackmail is allowed once per client, never against security, and only while the client
        // is trading.
        if (blackmailOffered) return false;
        if (trackedClient.isSecurity) return false;
        return trackedClient.IsClientBuying() || trackedClient.IsClientSelling();
    }

    public bool CanOfferBuyingMarkup() {
        Refresh();
        if (trackedClient == null) return false;
        // Buying markup and buying discount share one slot, and after coercion the markup is
        // barred.
        if (buyingMarkupOffered || buyingDiscountOffered) return false;
        if (blackmailOffered || threatenOffered) return false;
        return trackedClient.IsClientSelling();
    }

    public bool CanDemandBuyingDiscount() {
        Refresh();
        if (trackedClient == null) return false;
        if (buyingMarkupOffered || buyingDiscountOffered) return false;
        return trackedClient.IsClientSelling();
    }

    public bool CanThreatenAug() {
        Refresh();
        if (trackedClient == null) return false;
        // A threat is allowed once per client and never against security. The aug check comes
        // later, in ThreatenAug.
        if (threatenOffered) return false;
        if (trackedClient.isSecurity) return false;
        return trackedClient.IsClientBuying() || trackedClient.IsClientSelling();
    }

    /// <summary>
    /// Discounts are always accepted; there is no roll.
    /// </summary>
    public void OfferDiscount(int percent) {
        if (!CanOfferDiscount()) return;

        // Negative input is folded to its magnitude, so -25 and 25 act alike.
        percent = Mathf.Abs(percent);

        discountOffered = true;
        discountPercent = percent;

        // Tags owned items now and, through a client event, any owned item added later during this
        // visit.
        ApplyOwnedItemFeature(() => ItemFeatureList.BargainDiscount(percent), "bargainDiscount");

        if (trackedClient.useClientBudget) {
            int budget = trackedClient.GetBudget();
            // The budget rises by percent times DISCOUNT_BUDGET_FACTOR. A 1000 budget with a 25%
            // discount gets about 500 added.
            trackedClient.ModBudget(RNG.MultiplyAndRound(budget, (percent / 100f) * DISCOUNT_BUDGET_FACTOR, false));
        }

        // Runs after discountOffered is set so the nice-bargain bonus is included.
        RecomputeTradeRepMultiplier();

        PlayerStore.Instance.RefreshCounterItem();

        var d = CreateAcceptGratefulDialog(percent);
        // The budget line is chained after the grateful line, so it plays second.
        if (trackedClient.useClientBudget) AppendClientLine(d, budgetIncreaseLines);
        DialogUIManager.Instance.StartDialogue(d, false);
    }

    public void OfferMarkup(int percent) {
        if (!CanOfferMarkup()) return;

        percent = Mathf.Abs(percent);

        // The slot is marked used before the roll, so a refused or walked-out markup still blocks
        // further discount or markup offers.
        markupOffered = true;
        markupPercent = percent;

        int factionBonus = GetFactionRepBonus(trackedClient.clientFaction);
        int eventBonus = IsEventCustomer() ? MARKUP_EVENT_BONUS : 0;
        // Example at 25% with a faction bonus of 5 and no other bonus: accept = 100-50+5 = 55 and
        // leave threshold = 100-30+5 = 75.
        int acceptChance = Mathf.RoundToInt(100 - (percent * 2) + factionBonus + eventBonus + GetDealMakerBonus());
        int leaveChance = Mathf.RoundToInt(100 - (percent * 1.2f) + factionBonus + eventBonus);

        // Only acceptance is zeroed; the leave threshold is untouched, so such a client can still
        // just refuse.
        if (trackedClient.alwaysRejectBadBargain) acceptChance = 0;

        if (trackedClient.isAug) {
            // Aug clients always refuse without a roll or reputation change, but the slot stays
            // used.
            RefuseAugHaggle(percent);
            return;
        }

        // The roll is used as 0 to 99 inclusive. With the example above, rolls 0–54 accept, 55–74
        // refuse and stay, and 75–99 walk out.
        int roll = RNG.GetRandomInt(0, 99);

        if (roll < acceptChance) {
            // markupApplied is set only on acceptance, and only then does the sell side take a
            // bad-bargain penalty.
            markupApplied = true;
            ApplyOwnedItemFeature(() => ItemFeatureList.BargainMarkup(percent), "bargainMarkup");

            if (trackedClient.useClientBudget) {
                int budget = trackedClient.GetBudget();
                // The cut comes from the percent band. A 50% markup takes 20% off the budget.
                trackedClient.ModBudget(-RNG.MultiplyAndRound(budget, GetMarkupBudgetCutPercent(percent) / 100f, false));
            }

            RecomputeTradeRepMultiplier();

            PlayerStore.Instance.RefreshCounterItem();

            var d1 = CreateAcceptReluctantDialog(percent);
            if (trackedClient.useClientBudget) AppendClientLine(d1, budgetDecreaseLines);
            DialogUIManager.Instance.StartDialogue(d1, false);
            return;
        }

        // staysAfterFailedBargain turns every walk-out into a plain refusal.
        if (roll < leaveChance || trackedClient.staysAfterFailedBargain) {
            DialogUIManager.Instance.StartDialogue(CreateRejectDialog(percent), false);
            return;
        }

        // On a walk-out the client loses reputation, switches intent to DIALOGUE, says a leave
        // line and a bad-talk line, and is dismissed when the dialogue ends.
        StoreReputation.ModReputation(trackedClient.clientFaction, MARKUP_LEAVE_REP_PENALTY);
        trackedClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        Dialogue d2 = CreateLeaveDialog();
        AppendClientLine(d2, talkBadLines).SetEndAction(() => {
            PlayerStore.Instance.DismissCurrentClient(false, true);
        });
        DialogUIManager.Instance.StartDialogue(d2, false);
    }

    /// <summary>
    /// Returns the cut for the highest threshold reached: 10→10, 25→15, 50→20, 75→25. Anything
    /// below 10 still gets the first entry, 10.
    /// </summary>
    private static int GetMarkupBudgetCutPercent(int percent) {
        int cut = MARKUP_BUDGET_CUT_PERCENTS[0];
        for (int i = 0; i < PRICE_PERCENTS.Length && i < MARKUP_BUDGET_CUT_PERCENTS.Length; i++) {
            if (percent >= PRICE_PERCENTS[i]) cut = MARKUP_BUDGET_CUT_PERCENTS[i];
        }

        return cut;
    }

    private static int GetFactionRepBonus(string factionId) {
        StoreReputation storeRep = StoreReputation.GetStoreReputation(factionId);
        if (storeRep == null) return 0;

        // Integer division truncates toward zero: a reputation of 30 gives +5, 5 gives 0, and -30
        // gives -5, which is doubled to -10.
        int v = storeRep.GetReputation() / MARKUP_REP_DIVISOR;
        if (v < 0) v *= NEGATIVE_REP_PENALTY_MULTIPLIER;

        return v;
    }

    private static int GetDealMakerBonus() {
        if (PlayerStore.Instance == null) return 0;
        return PlayerStore.Instance.dealMakerBargainBonus;
    }

    public void Blackmail() {
        if (!CanBlackmail()) return;

        // Set before the criminal check, so blackmail is attempted at most once per client
        // whatever the outcome.
        blackmailOffered = true;

        // A client who is not wanted always reacts badly, and none of the acceptance formula
        // applies.
        if (!IsCriminal()) {
            HandleInnocentBlackmail();
            return;
        }

        // This divides by 4 rather than 6. A reputation of 20 adds 5, giving 60+5 = 65 before
        // event and deal-maker bonuses.
        var factionBonus = trackedClient.clientFaction != null ? GetFactionRepBonusBlackmail(trackedClient.clientFaction) : 0;
        var eventBonus = IsEventCustomer() ? BLACKMAIL_EVENT_BONUS : 0;
        int acceptChance = BLACKMAIL_BASE_ACCEPT_CHANCE + factionBonus + eventBonus + GetDealMakerBonus();

        if (trackedClient.alwaysRejectBadBargain) acceptChance = 0;

        int roll = RNG.GetRandomInt(0, 99);

        if (roll < acceptChance) {
            blackmailApplied = true;
            // A client who both buys and sells gets both features, a discount on their goods and a
            // markup on the shop's.
            if (trackedClient.IsClientSelling()) {
                ApplyNonOwnedItemFeature(() => ItemFeatureList.BlackmailDiscount(BLACKMAIL_PERCENT), "blackmailDiscount");
            }

            if (trackedClient.IsClientBuying()) {
                ApplyOwnedItemFeature(() => ItemFeatureList.BlackmailMarkup(BLACKMAIL_PERCENT), "blackmailMarkup");
            }

            RecomputeTradeRepMultiplier();

            PlayerStore.Instance.RefreshCounterItem();

            DialogUIManager.Instance.StartDialogue(CreateAcceptReluctantDialog(BLACKMAIL_PERCENT), false);
            return;
        }

        // A failed blackmail costs 5 reputation and the client stays, saying a refusal line
        // followed by a bad-talk line.
        StoreReputation.ModReputation(trackedClient.clientFaction, BLACKMAIL_REJECT_REP_PENALTY);
        Dialogue d = CreateRejectDialog(BLACKMAIL_PERCENT);
        AppendClientLine(d, talkBadLines);
        DialogUIManager.Instance.StartDialogue(d, false);
    }

    private void HandleInnocentBlackmail() {
        // Half the time the client walks out (penalty -10); otherwise they stay (penalty -7).
        // blackmailApplied stays false, so there is no trade-multiplier penalty.
        bool leaves = RNG.Roll(BLACKMAIL_INNOCENT_LEAVE_CHANCE);
        int repPenalty = leaves ? BLACKMAIL_INNOCENT_LEAVE_REP_PENALTY : BLACKMAIL_INNOCENT_REJECT_REP_PENALTY;
        StoreReputation.ModReputation(trackedClient.clientFaction, repPenalty);
        if (leaves) trackedClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        Dialogue d = CreateInnocentBlackmailDialog();
        // tail tracks the last node so the optional leave line and the bad-talk line chain in
        // order, and the dismissal sits on the final node.
        Dialogue tail = d;
        if (leaves) tail = AppendClientLine(tail, leaveLines);
        tail = AppendClientLine(tail, talkBadLines);
        if (leaves) tail.SetEndAction(() => PlayerStore.Instance.DismissCurrentClient(false, true));

        DialogUIManager.Instance.StartDialogue(d, false);
    }

    private static int GetFactionRepBonusBlackmail(string factionId) {
        StoreReputation storeRep = StoreReputation.GetStoreReputation(factionId);
        if (storeRep == null) return 0;

        int v = storeRep.GetReputation() / BLACKMAIL_REP_DIVISOR;
        if (v < 0) v *= NEGATIVE_REP_PENALTY_MULTIPLIER;

        return v;
    }

    /// <summary>
    /// Buying markups are always accepted and, unlike discounts, do not touch the client's budget.
    /// </summary>
    public void OfferBuyingMarkup(int percent) {
        if (!CanOfferBuyingMarkup()) return;

        percent = Mathf.Abs(percent);

        buyingMarkupOffered = true;
        buyingMarkupPercent = percent;

        // Tags the client's items on both inventories and any the client adds to the counters
        // later.
        ApplyNonOwnedItemFeature(
            () => ItemFeatureList.BargainBuyingMarkup(percent),
            "bargainBuyingMarkup"
        );

        RecomputeTradeRepMultiplier();

        PlayerStore.Instance.RefreshCounterItem();

        DialogUIManager.Instance.StartDialogue(CreateAcceptGratefulDialog(percent), false);
    }

    public void DemandBuyingDiscount(int percent) {
        if (!CanDemandBuyingDiscount()) return;

        percent = Mathf.Abs(percent);

        buyingDiscountOffered = true;
        buyingDiscountPercent = percent;

        // Uses the same chance formulas as OfferMarkup, including the markup event bonus.
        int factionBonus = GetFactionRepBonus(trackedClient.clientFaction);
        int eventBonus = IsEventCustomer() ? MARKUP_EVENT_BONUS : 0;
        int acceptChance = Mathf.RoundToInt(100 - percent * 2 + factionBonus + eventBonus + GetDealMakerBonus());
        int leaveChance = Mathf.RoundToInt(100 - (percent * 1.2f) + factionBonus + eventBonus);

        if (trackedClient.alwaysRejectBadBargain) acceptChance = 0;

        if (trackedClient.isAug) {
            RefuseAugHaggle(percent);
            return;
        }

        int roll = RNG.GetRandomInt(0, 99);

        if (roll < acceptChance) {
            buyingDiscountApplied = true;
            ApplyNonOwnedItemFeature(() => ItemFeatureList.BargainBuyingDiscount(percent), "bargainBuyingDiscount");

            RecomputeTradeRepMultiplier();

            PlayerStore.Instance.RefreshCounterItem();

            DialogUIManager.Instance.StartDialogue(CreateAcceptReluctantDialog(percent), false);
            return;
        }

        if (roll < leaveChance || trackedClient.staysAfterFailedBargain) {
            DialogUIManager.Instance.StartDialogue(CreateRejectDialog(percent), false);
            return;
        }

        // The walk-out penalty here is the literal -3, the same value as MARKUP_LEAVE_REP_PENALTY.
        StoreReputation.ModReputation(trackedClient.clientFaction, -3);
        trackedClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;
        Dialogue d = CreateLeaveDialog();
        AppendClientLine(d, talkBadLines).SetEndAction(() => {
            PlayerStore.Instance.DismissCurrentClient(false, true);
        });

        DialogUIManager.Instance.StartDialogue(d, false);
    }

    private void RefuseAugHaggle(int percent) {
        // Only the reject line plays, chosen by percent, with no reputation change.
        DialogUIManager.Instance.StartDialogue(CreateRejectDialog(percent), false);
    }

    public void ThreatenAug() {
        if (!CanThreatenAug()) return;

        threatenOffered = true;

        // A threat against a non-aug client takes the false-threat path; against an aug client it
        // always succeeds with no roll.
        if (!trackedClient.isAug) {
            HandleFalseThreaten();
            return;
        }

        // threatenApplied makes both trade multipliers 0 in ComputeDirectionalMultiplier.
        threatenApplied = true;
        if (trackedClient.IsClientSelling()) {
            ApplyNonOwnedItemFeature(() => ItemFeatureList.ThreatenDiscount(THREATEN_PERCENT), "threatenDiscount");
        }

        if (trackedClient.IsClientBuying()) {
            ApplyOwnedItemFeature(() => ItemFeatureList.ThreatenMarkup(THREATEN_PERCENT), "threatenMarkup");
        }

        RecomputeTradeRepMultiplier();

        PlayerStore.Instance.RefreshCounterItem();

        DialogUIManager.Instance.StartDialogue(CreateAcceptReluctantDialog(THREATEN_PERCENT), false);
    }

    private void HandleFalseThreaten() {
        // Mirrors HandleInnocentBlackmail, with its own constants of equal value.
        bool leaves = RNG.Roll(THREATEN_FALSE_LEAVE_CHANCE);
        int repPenalty = leaves ? THREATEN_FALSE_LEAVE_REP_PENALTY : THREATEN_FALSE_REJECT_REP_PENALTY;
        StoreReputation.ModReputation(trackedClient.clientFaction, repPenalty);
        if (leaves) trackedClient.clientIntent = StoreClient.ClientIntent.DIALOGUE;

        Dialogue d = CreateFalseThreatenDialog();
        Dialogue tail = d;
        if (leaves) tail = AppendClientLine(tail, leaveLines);
        tail = AppendClientLine(tail, talkBadLines);
        if (leaves) tail.SetEndAction(() => PlayerStore.Instance.DismissCurrentClient(false, true));

        DialogUIManager.Instance.StartDialogue(d, false);
    }

    /// <summary>
    /// Null when there is no store or no current client, and callers treat that as no bargaining
    /// possible.
    /// </summary>
    private StoreClient GetClient() {
        if (PlayerStore.Instance == null) return null;
        if (PlayerStore.Instance.currentClientInstance == null) return null;
        return PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
    }

    private void Refresh() {
        var client = GetClient();
        // Clients are compared by reference, so the reset runs once each time the blueprint object
        // changes.
        if (trackedClient != client) {
            trackedClient = client;
            // Bumping the generation makes every item-event handler registered for the previous
            // client stop acting.
            offerGeneration++;
            // The new client's own multiplier is the base for nice-bargain bonuses; with no client
            // it is 1.
            baseTradeRepMultiplier = client != null ? client.tradeReputationMultiplier : 1d;
            // Clears the new client's overrides so earlier bargain results do not carry into this
            // visit.
            client?.ClearTradeRepMultiplierOverrides();
            discountOffered = false;
            discountPercent = 0;
            markupOffered = false;
            markupPercent = 0;
            markupApplied = false;
            blackmailOffered = false;
            blackmailApplied = false;
            buyingMarkupOffered = false;
            buyingMarkupPercent = 0;
            buyingDiscountOffered = false;
            buyingDiscountPercent = 0;
            buyingDiscountApplied = false;
            threatenOffered = false;
            threatenApplied = false;
            // A preview set for the previous client is dropped with the rest.
            repPreviewActive = false;
        }
    }

    /// <summary>
    /// The client whose bargain state the fields below describe; Refresh keeps it in step with
    /// GetClient.
    /// </summary>
    private StoreClient trackedClient;

    // Handlers added for an earlier visit compare against this and stay inert once it changes.
    private int offerGeneration;

    /// <summary>
    /// Captured in Refresh and only used when no penalty applies.
    /// </summary>
    private double baseTradeRepMultiplier = 1;

    private void RecomputeTradeRepMultiplier() {
        // Results are written onto the client as sell and buy overrides.
        if (trackedClient == null) return;

        (double dispatchMult, double purchaseMult) = ComputeTradeRepMultipliers(
            threatenApplied, markupApplied, markupPercent, buyingDiscountApplied, buyingDiscountPercent,
            blackmailApplied, discountOffered, discountPercent, buyingMarkupOffered, buyingMarkupPercent);
        trackedClient.sellTradeRepMultiplierOverride = dispatchMult;
        trackedClient.buyTradeRepMultiplierOverride = purchaseMult;
    }

    // The arithmetic behind RecomputeTradeRepMultiplier, extracted so the grid can preview a
    // hypothetical bargain without applying it
    private (double, double) ComputeTradeRepMultipliers(bool threaten, bool markupApplied, int markupPercent,
            bool buyingDiscountApplied, int buyingDiscountPercent,
            bool blackmailApplied, bool discountOffered, int discountPercent,
            bool buyingMarkupOffered, int buyingMarkupPercent) {
        // The sell side pairs markup (bad) with discount (nice); the buy side pairs buying
        // discount (bad) with buying markup (nice). Blackmail and threaten affect both.
        double dispatchMult = ComputeDirectionalMultiplier(threaten, blackmailApplied,
            markupApplied, markupPercent, discountOffered, discountPercent);
        double purchaseMult = ComputeDirectionalMultiplier(threaten, blackmailApplied,
            buyingDiscountApplied, buyingDiscountPercent, buyingMarkupOffered, buyingMarkupPercent);
        return (dispatchMult, purchaseMult);
    }

    private double ComputeDirectionalMultiplier(bool threaten, bool blackmailApplied,
            bool badApplied, int badPercent, bool niceOffered, int nicePercent) {
        // A threat overrides everything, giving zero reputation on that side.
        if (threaten) return 0;

        float penalty = 0;
        if (badApplied) penalty += GetBadBargainPenalty(badPercent);
        if (blackmailApplied) penalty += BLACKMAIL_TRADE_REP_PENALTY;

        // Any penalty wins over bonuses and is returned as a negative multiplier. A 50% markup
        // plus blackmail gives -(3+6) = -9.
        if (penalty > 0) return -penalty;

        double mult = baseTradeRepMultiplier;
        // Bonuses apply only when the base is positive. A base of 1 with a 25% discount offered
        // gives 2.2; a base of 0 stays 0.
        if (niceOffered && baseTradeRepMultiplier > 0) mult += GetNiceBargainBonus(nicePercent);
        return mult;
    }

    private (double, double) ComputePreviewMultipliers(BargainType type, int percent) {
        // Working on local copies leaves the real offer state untouched, so a preview changes
        // nothing.
        bool threatenApplied = this.threatenApplied;
        bool markupApplied = this.markupApplied;
        int markupPercent = this.markupPercent;
        bool buyingDiscountApplied = this.buyingDiscountApplied;
        int buyingDiscountPercent = this.buyingDiscountPercent;
        bool blackmailApplied = this.blackmailApplied;
        bool discountOffered = this.discountOffered;
        int discountPercent = this.discountPercent;
        bool buyingMarkupOffered = this.buyingMarkupOffered;
        int buyingMarkupPercent = this.buyingMarkupPercent;

        int abs = Mathf.Abs(percent);
        // The preview assumes the bargain succeeds, so rolled types are treated as applied.
        switch (type) {
            case BargainType.Discount: discountOffered = true; discountPercent = abs; break;
            case BargainType.Markup: markupApplied = true; markupPercent = abs; break;
            case BargainType.BuyingMarkup: buyingMarkupOffered = true; buyingMarkupPercent = abs; break;
            case BargainType.BuyingDiscount: buyingDiscountApplied = true; buyingDiscountPercent = abs; break;
            case BargainType.Blackmail: blackmailApplied = true; break;
            case BargainType.Threaten: threatenApplied = true; break;
        }

        return ComputeTradeRepMultipliers(
            threatenApplied, markupApplied, markupPercent, buyingDiscountApplied, buyingDiscountPercent,
            blackmailApplied, discountOffered, discountPercent, buyingMarkupOffered, buyingMarkupPercent);
    }

    private static bool BargainAffectsSellSide(BargainType type) {
        // Coercions count for both sides, so a preview of either highlights every shown part.
        return type == BargainType.Discount || type == BargainType.Markup
            || type == BargainType.Blackmail || type == BargainType.Threaten;
    }

    private static bool BargainAffectsBuySide(BargainType type) {
        return type == BargainType.BuyingMarkup || type == BargainType.BuyingDiscount
            || type == BargainType.Blackmail || type == BargainType.Threaten;
    }

    private bool CanOffer(BargainType type) {
        // Routes to the per-type Can* rule; RefreshUI uses this to enable rows and
        // UpdateRepGainText uses it to validate previews.
        switch (type) {
            case BargainType.Discount: return CanOfferDiscount();
            case BargainType.Markup: return CanOfferMarkup();
            case BargainType.BuyingMarkup: return CanOfferBuyingMarkup();
            case BargainType.BuyingDiscount: return CanDemandBuyingDiscount();
            case BargainType.Blackmail: return CanBlackmail();
            case BargainType.Threaten: return CanThreatenAug();
            default: return false;
        }
    }

    /// <summary>
    /// Only stores the request; UpdateRepGainText shows it on the next refresh. It stays until
    /// ClearRepPreview or a client change.
    /// </summary>
    public void SetRepPreview(BargainType type, int percent) {
        repPreviewActive = true;
        repPreviewType = type;
        repPreviewPercent = percent;
    }

    public void ClearRepPreview() {
        repPreviewActive = false;
    }

    public int GetBargainSuccessChance(BargainType type, int percent) {
        Refresh();
        if (trackedClient == null) return 0;

        int absPercent = Mathf.Abs(percent);

        switch (type) {
            // Discount and buying markup have no roll, so they are reported as certain.
            case BargainType.Discount:
            case BargainType.BuyingMarkup:
                return 100;

            case BargainType.Markup:
            case BargainType.BuyingDiscount: {
                if (trackedClient.alwaysRejectBadBargain) return 0;
                int factionBonus = GetFactionRepBonus(trackedClient.clientFaction);
                int eventBonus = IsEventCustomer() ? MARKUP_EVENT_BONUS : 0;
                // Same formula as the real roll, clamped to 0–100. Clamping does not change
                // outcomes because the roll itself only spans 0–99.
                return Mathf.Clamp(Mathf.RoundToInt(100 - (absPercent * 2) + factionBonus + eventBonus + GetDealMakerBonus()), 0, 100);
            }

            case BargainType.Blackmail: {
                if (trackedClient.alwaysRejectBadBargain) return 0;
                int factionBonusB = trackedClient.clientFaction != null ? GetFactionRepBonusBlackmail(trackedClient.clientFaction) : 0;
                int eventBonusB = IsEventCustomer() ? BLACKMAIL_EVENT_BONUS : 0;
                return Mathf.Clamp(BLACKMAIL_BASE_ACCEPT_CHANCE + factionBonusB + eventBonusB + GetDealMakerBonus(), 0, 100);
            }

            // A threat is reported as certain because ThreatenAug does not roll.
            case BargainType.Threaten:
                return 100;

            default:
                return 0;
        }
    }

    public int GetBargainLeaveChance(BargainType type, int percent) {
        Refresh();
        if (trackedClient == null) return 0;
        // Only markup and buying discount can end with the client walking out.
        if (!BargainCanLeave(type)) return 0;
        if (trackedClient.staysAfterFailedBargain) return 0;

        int absPercent = Mathf.Abs(percent);
        int factionBonus = GetFactionRepBonus(trackedClient.clientFaction);
        int eventBonus = IsEventCustomer() ? MARKUP_EVENT_BONUS : 0;

        int acceptChance = trackedClient.alwaysRejectBadBargain
            ? 0
            : Mathf.RoundToInt(100 - (absPercent * 2) + factionBonus + eventBonus + GetDealMakerBonus());
        int leaveChance = Mathf.RoundToInt(100 - (absPercent * 1.2f) + factionBonus + eventBonus);

        // The client stays whenever roll < max(accept, leave), so the walk-out chance is 100 minus
        // that. With accept 55 and leave threshold 75, the result is 25.
        int stays = Mathf.Max(acceptChance, leaveChance);
        return Mathf.Clamp(100 - stays, 0, 100);
    }

    /// <summary>
    /// Decides which tooltip form to use; Discount and BuyingMarkup get the always-accepted text.
    /// </summary>
    private static bool BargainUsesRoll(BargainType type) {
        switch (type) {
            case BargainType.Markup:
            case BargainType.BuyingDiscount:
            case BargainType.Blackmail:
            case BargainType.Threaten:
                return true;
            default:
                return false;
        }
    }

    private static bool BargainCanLeave(BargainType type) {
        return type == BargainType.Markup || type == BargainType.BuyingDiscount;
    }

    public string GetBargainTooltip(BargainType type, int percent) {
        int successChance = GetBargainSuccessChance(type, percent);

        if (!BargainUsesRoll(type)) {
            return LocHelper.GetLocalizedMechanic("mech_bargain_always_accepted");
        }

        int leaveChance = GetBargainLeaveChance(type, percent);
        // Refusal is whatever remains, floored at 0. With success 55 and leave 25 it is 20; for
        // blackmail, leave is 0, so refusal is 100 minus success.
        int rejectChance = Mathf.Max(0, 100 - successChance - leaveChance);
        string result = LocHelper.GetLocalizedMechanic("mech_bargain_accepts", successChance);
        if (BargainCanLeave(type)) {
            result += "\n" + LocHelper.GetLocalizedMechanic("mech_bargain_refuses", rejectChance);
            result += "\n" + LocHelper.GetLocalizedMechanic("mech_bargain_walks_out", leaveChance);
        } else {
            result += "\n" + LocHelper.GetLocalizedMechanic("mech_bargain_refuses", rejectChance);
        }

        int dealMakerBonus = GetDealMakerBonus();
        // The deal-maker line is listed only when it actually raised the chance, which is never
        // for clients that always reject.
        if (dealMakerBonus > 0 && trackedClient != null && !trackedClient.alwaysRejectBadBargain) {
            result += "\n\n" + LocHelper.GetLocalizedMechanic("mech_bargain_deal_maker_bonus", dealMakerBonus);
        }
        return result;
    }

    /// <summary>
    /// Stepped penalty by percent: 10→0.5, 25→1.5, 50→3, 75→5.
    /// </summary>
    private static float GetBadBargainPenalty(int percent) {
        if (percent <= 10) return 0.5f;
        if (percent <= 25) return 1.5f;
        if (percent <= 50) return 3f;
        return 5f;
    }

    /// <summary>
    /// Stepped bonus by percent: 10→0.65, 25→1.2, 50→2, 75→2.9.
    /// </summary>
    private static float GetNiceBargainBonus(int percent) {
        if (percent <= 10) return 0.65f;
        if (percent <= 25) return 1.2f;
        if (percent <= 50) return 2f;
        return 2.9f;
    }

    // The item's value before any bargain's feature was applied.
    public static int GetPreBargainValue(GameItem item, int value) {
        // Treats each enabled bargain feature's value mod as a percent and divides out the product
        // of (1 + mod/100), each factor floored at 0. A +25 markup on a value of 125 gives 100.
        if (item == null) return value;
        double preTrade = 1;
        foreach (var id in BARGAIN_FEATURE_IDS) {
            var feature = item.FindItemFeatureByID(id);
            if (feature != null && !feature.isDisabled) preTrade *= Math.Max(0d, 1d + (feature.GetCurrentValueMod() / 100d));
        }

        // If some factor reached 0 the division is impossible, so the value is returned unchanged.
        if (preTrade <= 0) return value;
        return (int)Math.Round(value / preTrade);
    }

    private void ApplyOwnedItemFeature(Func<ItemFeature> creator, string featureId) {
        // Owned items in the back inventory are tagged unless they already carry this feature id,
        // which avoids duplicates. creator runs once per item, so each item gets its own feature.
        foreach (var item in EmporiumEntry.Instance.backInvinvElement.childItems) {
            if (GeneralHelper.IsItemOwned(item) && item.FindItemFeatureByID(featureId) == null) {
                item.AddItemFeature(creator());
            }
        }

        // The captured generation lets this handler check whether the client visit is still the
        // same, since it is added to the client's event and never removed here.
        int generation = offerGeneration;
        trackedClient.onItemAddedToWeighted += (item) => {
            if (generation == offerGeneration && GeneralHelper.IsItemOwned(item) && item.FindItemFeatureByID(featureId) == null) {
                item.AddItemFeature(creator());
            }
        };
    }

    private void ApplyNonOwnedItemFeature(Func<ItemFeature> creator, string featureId) {
        // Client-owned items are tagged on both the back and the front inventory.
        foreach (var item in EmporiumEntry.Instance.backInvinvElement.childItems) {
            if (!GeneralHelper.IsItemOwned(item) && item.FindItemFeatureByID(featureId) == null) {
                item.AddItemFeature(creator());
            }
        }

        foreach (var item in EmporiumEntry.Instance.frontInvinvElement.childItems) {
            if (!GeneralHelper.IsItemOwned(item) && item.FindItemFeatureByID(featureId) == null) {
                item.AddItemFeature(creator());
            }
        }

        int generation = offerGeneration;
        // Later items are caught by the counters event, unlike the owned-item path, which listens
        // to the weighted event.
        trackedClient.onItemAddedToCounters += (item) => {
            if (generation == offerGeneration && !GeneralHelper.IsItemOwned(item) && item.FindItemFeatureByID(featureId) == null) {
                item.AddItemFeature(creator());
            }
        };
    }

    /// <summary>
    /// The lists are static and rebuilt from localization every time Start runs.
    /// </summary>
    private static void InitializeDialogueLines() {
        acceptGratefulLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_grateful_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_grateful_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_grateful_3")
        };

        acceptVeryGratefulLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_grateful_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_grateful_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_grateful_3")
        };

        acceptReluctantLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_3")
        };

        acceptReluctantEventLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_event_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_event_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_event_3")
        };

        acceptReluctantAugLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_aug_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_aug_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_reluctant_aug_3")
        };

        acceptVeryReluctantLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_reluctant_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_reluctant_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_accept_very_reluctant_3")
        };

        rejectLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_reject_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_reject_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_reject_3")
        };

        hardRejectLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_hard_reject_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_hard_reject_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_hard_reject_3")
        };

        leaveLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_leave_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_leave_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_leave_3")
        };

        budgetIncreaseLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_increase_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_increase_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_increase_3")
        };

        budgetDecreaseLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_decrease_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_decrease_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_budget_decrease_3")
        };

        talkBadLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_talk_bad_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_talk_bad_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_talk_bad_3")
        };

        innocentBlackmailLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_innocent_blackmail_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_innocent_blackmail_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_innocent_blackmail_3")
        };

        falseThreatenLines = new System.Collections.Generic.List<string>() {
            LocHelper.GetLocalizedDialogue("dialog_bargain_false_threaten_1"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_false_threaten_2"),
            LocHelper.GetLocalizedDialogue("dialog_bargain_false_threaten_3")
        };
    }

    private Dialogue CreateAcceptGratefulDialog(int percent) {
        // VERY_THRESHOLD is 50, so the 50% and 75% buttons use the very-grateful lines.
        if (percent >= VERY_THRESHOLD) {
            return CreateClientDialog(acceptVeryGratefulLines);
        } else {
            return CreateClientDialog(acceptGratefulLines);
        }
    }

    private Dialogue CreateAcceptReluctantDialog(int percent) {
        // Checked in priority order: aug client, then event customer, then percent. Coercions pass
        // 20, so they never reach the very-reluctant lines.
        if (trackedClient != null && trackedClient.isAug) {
            return CreateClientDialog(acceptReluctantAugLines);
        }

        if (IsEventCustomer()) {
            return CreateClientDialog(acceptReluctantEventLines);
        }

        if (percent >= VERY_THRESHOLD) {
            return CreateClientDialog(acceptVeryReluctantLines);
        } else {
            return CreateClientDialog(acceptReluctantLines);
        }
    }

    private Dialogue CreateRejectDialog(int percent) {
        // The 50% and 75% refusals use the hard-reject lines.
        if (percent >= VERY_THRESHOLD) {
            return CreateClientDialog(hardRejectLines);
        } else {
            return CreateClientDialog(rejectLines);
        }
    }

    private Dialogue CreateLeaveDialog() {
        return CreateClientDialog(leaveLines);
    }

    private Dialogue CreateInnocentBlackmailDialog() {
        return CreateClientDialog(innocentBlackmailLines);
    }

    private Dialogue CreateFalseThreatenDialog() {
        return CreateClientDialog(falseThreatenLines);
    }

    private static Dialogue CreateClientDialog(System.Collections.Generic.List<string> lines) {
        // Each line list must be non-empty, because the random index spans 0 to Count-1 inclusive.
        var d = new Dialogue { priority = 6 };
        d.SetText("CLIENT", lines[RNG.GetRandomInt(0, lines.Count - 1)]);
        return d;
    }

    private static Dialogue AppendClientLine(Dialogue d, System.Collections.Generic.List<string> lines) {
        // Returns the new node rather than d, so callers can keep chaining and attach an end
        // action to the final line.
        return d.NextDialogue().SetText("CLIENT", lines[RNG.GetRandomInt(0, lines.Count - 1)]);
    }

    /// <summary>
    /// Shared cut-off for the grateful, reluctant and reject line sets.
    /// </summary>
    private const int VERY_THRESHOLD = 50;

    private static System.Collections.Generic.List<string> acceptGratefulLines,
        acceptVeryGratefulLines,
        acceptReluctantLines,
        acceptReluctantEventLines,
        acceptReluctantAugLines,
        acceptVeryReluctantLines,
        rejectLines,
        hardRejectLines,
        leaveLines,
        budgetIncreaseLines,
        budgetDecreaseLines,
        talkBadLines,
        innocentBlackmailLines,
        falseThreatenLines;

    public void OpenUI() {
        if (uiObject == null) return;
        // Docks before activation so the panel appears already in place beside the tablet.
        DockToTablet();
        uiObject.SetActive(true);
        // Clearing the key forces BuildGroups on the RefreshUI call that follows.
        builtLayoutKey = null;
        RefreshUI();
        EmporiumAudioPlayer.Instance.PlayMatched();
        TutorialUIManager.Instance.OnBargainUIOpened();
    }

    public void CloseUI() {
        if (uiObject == null) return;
        // The sound and tutorial callbacks fire only when the panel was actually open.
        if (uiObject.activeSelf) {
            uiObject.SetActive(false);
            EmporiumAudioPlayer.Instance.PlayUnMatched();
            TutorialUIManager.Instance.OnBargainUIClosed();
        }
    }

    public void ToggleUI() {
        if (uiObject == null) return;
        if (uiObject.activeSelf) CloseUI();
        else OpenUI();
    }

    // Sits to the right of the negotiation tablet and tracks it thereafter
    private void DockToTablet() {
        var tablet = NegociationUIManager.Instance != null ? NegociationUIManager.Instance.uiObject : null;
        // With no tablet the panel keeps its current placement, and the follower and dock are left
        // as they were.
        if (tablet == null) return;

        var tabletRect = tablet.transform as RectTransform;
        var rect = uiObject.transform as RectTransform;
        // Sharing the tablet's parent puts both anchored positions in the same space.
        if (rect.parent != tabletRect.parent) rect.SetParent(tabletRect.parent, false);

        float scale = tabletRect.localScale.x;
        // The offset scales with the tablet. At scale 0.8 the panel sits 380.8 units to the right.
        float gap = 476;
        rect.anchorMin = tabletRect.anchorMin;
        rect.anchorMax = tabletRect.anchorMax;
        rect.pivot = tabletRect.pivot;
        rect.anchoredPosition = tabletRect.anchoredPosition + new Vector2(gap * scale, 0f);
        rect.localScale = new Vector3(scale, scale, 1f);

        // Hands the tablet rect and scale to the follower and the dock components.
        follower.SetTarget(tabletRect, 1f, scale);
        dock.tablet = tabletRect;
    }

    /// <summary>
    /// The discount budget boost is percent times this factor, so 25% adds half the budget.
    /// </summary>
    private const float DISCOUNT_BUDGET_FACTOR = 2f;
    private const float MARKUP_ACCEPT_FACTOR = 2f;
    private const float MARKUP_LEAVE_FLOOR_FACTOR = 1.2f;
    private const int MARKUP_EVENT_BONUS = 15;
    private const int MARKUP_REP_DIVISOR = 6;
    /// <summary>
    /// Indexed in parallel with PRICE_PERCENTS by GetMarkupBudgetCutPercent.
    /// </summary>
    private static readonly int[] MARKUP_BUDGET_CUT_PERCENTS = new int[] { 10, 15, 20, 25 };
    /// <summary>
    /// Doubles negative reputation bonuses in both the markup and blackmail formulas.
    /// </summary>
    private const int NEGATIVE_REP_PENALTY_MULTIPLIER = 2;
    private const int MARKUP_LEAVE_REP_PENALTY = -3;

    /// <summary>
    /// The nominal coercion percent, used for labels, feature strength and dialogue choice.
    /// </summary>
    private const int BLACKMAIL_PERCENT = 20;
    private const int BLACKMAIL_BASE_ACCEPT_CHANCE = 60;
    private const int BLACKMAIL_EVENT_BONUS = 15;
    private const int BLACKMAIL_REP_DIVISOR = 4;
    private const int BLACKMAIL_REJECT_REP_PENALTY = -5;
    private const int BLACKMAIL_INNOCENT_REJECT_REP_PENALTY = -7;
    private const int BLACKMAIL_INNOCENT_LEAVE_CHANCE = 50;
    private const int BLACKMAIL_INNOCENT_LEAVE_REP_PENALTY = -10;

    /// <summary>
    /// Added to the penalty on both sides once blackmail is accepted.
    /// </summary>
    private const float BLACKMAIL_TRADE_REP_PENALTY = 6f;

    private const int THREATEN_PERCENT = 20;
    private const int THREATEN_FALSE_REJECT_REP_PENALTY = -7;
    private const int THREATEN_FALSE_LEAVE_CHANCE = 50;
    private const int THREATEN_FALSE_LEAVE_REP_PENALTY = -10;

    /// <summary>
    /// TextMeshPro colour tags for the reputation line: the default, a previewed gain, and a
    /// previewed loss or zero.
    /// </summary>
    private const string REP_COLOR_DEFAULT = "#CC7755";
    private const string REP_COLOR_PREVIEW_GAIN = "#7ab053";
    private const string REP_COLOR_PREVIEW_LOSS = "#853737";

    /// <summary>
    /// Sets both the price-button percents and the thresholds for markup budget cuts.
    /// </summary>
    private static readonly int[] PRICE_PERCENTS = new int[] { 10, 25, 50, 75 };

    /// <summary>
    /// Every feature id the Apply* calls attach; GetPreBargainValue walks this list to strip them.
    /// </summary>
    private static readonly string[] BARGAIN_FEATURE_IDS = new string[] {
        "bargainDiscount", "bargainMarkup",
        "bargainBuyingMarkup", "bargainBuyingDiscount",
        "blackmailDiscount", "blackmailMarkup",
        "threatenDiscount", "threatenMarkup"
    };

    /// <summary>
    /// The *Offered flags record any attempt and fill the slot. The *Applied flags record
    /// acceptance and drive penalties. Discount and buying markup have no roll, so their Offered
    /// flag also drives the bonus.
    /// </summary>
    private bool discountOffered;
    private int discountPercent;

    private bool markupOffered;
    private int markupPercent;
    private bool markupApplied;

    private bool blackmailOffered;
    private bool blackmailApplied;

    private bool buyingMarkupOffered;
    private int buyingMarkupPercent;

    private bool buyingDiscountOffered;
    private int buyingDiscountPercent;
    private bool buyingDiscountApplied;

    private bool threatenOffered;
    private bool threatenApplied;

    /// <summary>
    /// Set by SetRepPreview and cleared by ClearRepPreview or Refresh; only UpdateRepGainText reads
    /// these fields.
    /// </summary>
    private bool repPreviewActive;
    private BargainType repPreviewType;
    private int repPreviewPercent;

    /// <summary>
    /// Created in CreateWindow and rewritten by UpdateRepGainText each frame while a client is
    /// present.
    /// </summary>
    private TMPro.TextMeshProUGUI repLine;
    private Image repIcon;
}
