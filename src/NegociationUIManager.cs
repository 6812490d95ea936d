using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Negotiation tablet: the Buy/Sell/Barter/information-dealer/gunsmith panel, shown as a paper window.
//
// Layout: a header with the client's name and what drew them in, an info block of restrictions and interests, the item
// rows or the offer in the scroll content, a footer with budget, funds and totals, and a button row.
//
// Clicking an item in the list expands its price breakdown in place, with its features, and clicking again collapses it
// back to the plain row. The frame itself is the NegotiationTabletFrame prefab built by "Build > Generate Tablet UI Prefabs".
public class NegociationUIManager : MonoBehaviour
{
    public static NegociationUIManager Instance { get; private set; }

    public const string WINDOW_ID = "negotiation_tablet";
    public const string STORE_UI_IDENTIFIER = "negociation_ui";

    [Tooltip("UI3/Prefab/NegotiationTablet.prefab, from Build > Generate Tablet UI Prefabs.")]
    public GameObject tabletPrefab;

    public GameObject uiObject;
    public AudioSource audioSourceCashRegister;

    public GameItem currentNegociatedItem;

    CustomUIWindow window;
    NegotiationTabletFrame frame;
    StoreUI storeUI;

    Mode mode = Mode.None;
    GameItem selectedItem;
    // The item the auto-select last chose, so it can be told apart from a manual selection it must not overwrite.
    GameItem autoSelectedItem;
    // The item whose selection was collapsed by hand, so auto-select does not reopen it.
    GameItem autoDeclinedItem;
    string builtSignature = "";

    TabletButton primaryButton;
    TabletButton secondaryButton;
    Button selectorPrev;
    Button selectorNext;

    readonly List<GameItem> listedItems = new List<GameItem>();
    // Built item rows by item, reused across rebuilds while unchanged and destroyed once no longer used.
    readonly Dictionary<GameItem, CachedRow> cachedRows = new Dictionary<GameItem, CachedRow>();

    private class CachedRow
    {
        public TabletListRow row;
        public string key;

        // Set for every row rebuilt this pass. Rows left unset are destroyed.
        public bool used;
    }

    float refreshTimer = 0f;
    const float RefreshInterval = 0.2f;

    void Awake()
    {
        // A second manager removes only its own component, not its GameObject, and the first one
        // stays registered.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        CreateWindow();
    }

    void Update()
    {
        if (uiObject == null || !uiObject.activeSelf) { return; }

        refreshTimer += Time.deltaTime;
        // Every 0.2 seconds a refresh is queued. LateUpdate still skips the rebuild while the
        // signature is unchanged.
        if (refreshTimer >= RefreshInterval)
        {
            refreshTimer = 0f;
            RefreshUI();
        }
    }

    // The one rebuild per pass: refreshes and the Update poll can each ask for one in the same frame, and each would
    // otherwise tear down and rebuild every row.
    bool refreshQueued = false;

    /// <summary>
    /// The queued build runs here, after the Update poll and the frame's click handlers. Any number
    /// of RefreshUI calls in one frame end in a single pass.
    /// </summary>
    void LateUpdate()
    {
        if (!refreshQueued) { return; }
        refreshQueued = false;
        RefreshNow();
    }

    void CreateWindow()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[NegociationUIManager] No CustomUIManager in the scene, the negotiation tablet cannot be created");
            return;
        }

        if (tabletPrefab == null)
        {
            Debug.LogError("[NegociationUIManager] tabletPrefab is not assigned. Run Build > Generate Tablet UI Prefabs in the store scene.");
            return;
        }

        window = CustomUIManager.Instance.CreateWindow(WINDOW_ID, null, "paper", tabletPrefab, CustomUIManager.Style.Auto)
            .SetDraggable(true)
            .GetWindow();

        frame = window.root != null ? window.root.GetComponent<NegotiationTabletFrame>() : null;
        // Left over from a previous window when it was rebuilt. Their GameObjects were destroyed along with it.
        cachedRows.Clear();
        // uiObject and storeUI are only set after this check, so a failed build leaves the window
        // unset and the handlers return early.
        if (frame == null)
        {
            Debug.LogError("[NegociationUIManager] tabletPrefab has no NegotiationTabletFrame on its root; regenerate it");
            window.Close();
            window = null;
            return;
        }

        uiObject = window.root;
        uiObject.name = "NegotiationTablet";

        // StoreUI provides the zoom. The window is shown and hidden directly, with no animator.
        storeUI = uiObject.GetComponent<StoreUI>();
        if (storeUI == null) { storeUI = uiObject.AddComponent<StoreUI>(); }
        storeUI.isPaperUI = true;
        storeUI.identifier = STORE_UI_IDENTIFIER;
        storeUI.zoomable = true;
        storeUI.zoomRoot = uiObject.transform;
        storeUI.zoomScaleNormal = 1f;
        storeUI.zoomScaleAlt = 0.5f;
        storeUI.zoomScaleAlt2 = 0.75f;

        frame.closeButton.onClick.AddListener(CloseUI);
        frame.resizeButton.onClick.AddListener(OnResizeClick);
        frame.bargainButton.onClick.AddListener(OnBargainClick);
        // This window's buttons are clicked with the mouse and never take keyboard focus.
        TabletUI.NoKeyboardFocus(frame.closeButton, frame.resizeButton, frame.bargainButton);
        frame.confirmRoot.SetActive(false);
        // Starts hidden. OpenUI shows it and runs the first build.
        uiObject.SetActive(false);
    }

    public bool IsOpen { get { return uiObject != null && uiObject.activeSelf; } }

    void HideConfirmPanel()
    {
        if (frame != null && frame.confirmRoot != null) { frame.confirmRoot.SetActive(false); }
    }

    // ---------------------------------------------------------------------------------------------------- Open and close

    public void CloseUI()
    {
        if (uiObject == null) { return; }

        HideConfirmPanel();
        // The bargain panel and the unmatched sound follow only a window that was actually open.
        // The confirm panel is hidden either way.
        if (uiObject.activeSelf)
        {
            uiObject.SetActive(false);
            BargainUIManager.Instance.CloseUI();
            EmporiumAudioPlayer.Instance.PlayUnMatched();
        }
    }

    public void OpenUI()
    {
        if (uiObject == null) { return; }

        HideConfirmPanel();
        bool wasOpen = uiObject.activeSelf;
        uiObject.SetActive(true);
        // Bring the window to the front.
        PaperPanelFocusStamp.BumpPanel(uiObject);
        // A fresh opening builds at once; an already open window queues the rebuild.
        if (wasOpen) { RefreshUI(); } else { RefreshNow(); }
        // The matched sound plays only on a real opening, not when OpenUI is called on a window
        // already shown.
        if (!wasOpen) { EmporiumAudioPlayer.Instance.PlayMatched(); }
    }

    public void ToggleUI()
    {
        if (uiObject == null) { return; }

        if (uiObject.activeSelf) { CloseUI(); }
        else { OpenUI(); }
    }

    void OnResizeClick()
    {
        if (storeUI != null) { storeUI.ToggleZoom(); }
        EmporiumAudioPlayer.Instance.audioButton1.Play();
    }

    void OnBargainClick()
    {
        BargainUIManager.Instance.ToggleUI();
        RefreshBargainControl();
    }

    public float CurrentZoomScale
    {
        // The x scale is taken as the zoom factor. It is 1 while the window is not built.
        get { return uiObject != null ? uiObject.transform.localScale.x : 1f; }
    }

    // ---------------------------------------------------------------------------------------------------- Game state and helpers

    static StoreClient Client()
    {
        if (PlayerStore.Instance == null || PlayerStore.Instance.currentClientInstance == null) { return null; }
        return PlayerStore.Instance.currentClientInstance.GetClientBlueprint();
    }

    public bool IsNegociatingItemOwned()
    {
        // True only with something on the back counter and PlayerStore's negotiated item owned.
        // This reads PlayerStore's item, not this window's currentNegociatedItem.
        return EmporiumEntry.Instance.backInvinvElement.childItems.Count != 0 && GeneralHelper.IsItemOwned(PlayerStore.Instance.currentNegociatedItem);
    }

    // Whether the item lies on the back counter.
    static bool OnBackCounter(GameItem item)
    {
        return item != null && item.parentInventory == EmporiumEntry.Instance.backInvinvElement;
    }

    Mode ResolveMode(StoreClient storeClient)
    {
        // A missing client or one whose business is complete shows nothing.
        if (storeClient == null || storeClient.isBusinessComplete) { return Mode.None; }

        switch (storeClient.clientIntent)
        {
            case StoreClient.ClientIntent.BUY:
                return Mode.Buying;
            case StoreClient.ClientIntent.SELL:
                return Mode.Selling;
            case StoreClient.ClientIntent.SELLNBUY:
                {
                    // The client buys items the player owns and sells items the player does not. A mixed back counter is
                    // decided by the negotiated item first, then by what is on the counter.
                    bool wholesaleAvailable = storeClient.isOfferWholesale && EmporiumEntry.Instance.GetAllNonOwendItemCount() != 0;
                    // Example: the negotiated item is owned and wholesale is on, but the client
                    // does not want that item. The checks fall through to the whole counter. If no
                    // owned item there is wanted and a client item lies there, the mode is
                    // Selling.
                    if (OnBackCounter(currentNegociatedItem))
                    {
                        if (!GeneralHelper.IsItemOwned(currentNegociatedItem)) { return Mode.Selling; }
                        if (!wholesaleAvailable || storeClient.IsClientBuyingThisItem(currentNegociatedItem)) { return Mode.Buying; }
                    }

                    List<GameItem> ownedItems = GetOwnedBackInvItems();
                    if (ownedItems.Count > 0 && (!wholesaleAvailable || ownedItems.Any(storeClient.IsClientBuyingThisItem))) { return Mode.Buying; }
                    if (GetNonOwnedBackInvItems().Count > 0) { return Mode.Selling; }
                    // With an empty counter but wholesale stock left, the wholesale offer is
                    // shown. With neither, the window falls back to Buying.
                    if (wholesaleAvailable) { return Mode.Selling; }
                    return Mode.Buying;
                }
            case StoreClient.ClientIntent.BARTER:
                return Mode.Barter;
            case StoreClient.ClientIntent.INFORMATION_DEALER:
                return Mode.InfoDealer;
            case StoreClient.ClientIntent.GUNSMITH:
                return Mode.GunOrder;
            default:
                return Mode.None;
        }
    }

    static string SectionTitle(StoreClient storeClient)
    {
        if (storeClient == null) { return ""; }
        switch (storeClient.clientIntent)
        {
            case StoreClient.ClientIntent.BUY:
                return LocHelper.GetLocalizedUI("ui_nego_title_buying");
            case StoreClient.ClientIntent.SELL:
                return LocHelper.GetLocalizedUI("ui_nego_title_selling");
            case StoreClient.ClientIntent.SELLNBUY:
                return LocHelper.GetLocalizedUI("ui_nego_title_buy_sell");
            case StoreClient.ClientIntent.BARTER:
                return LocHelper.GetLocalizedUI("ui_nego_title_barter");
            case StoreClient.ClientIntent.INFORMATION_DEALER:
                return LocHelper.GetLocalizedUI("ui_nego_title_info_dealer");
            case StoreClient.ClientIntent.GUNSMITH:
                return LocHelper.GetLocalizedUI("ui_nego_title_gunsmith");
            default:
                return "";
        }
    }

    // ---------------------------------------------------------------------------------------------------- The two item lists

    // The back-counter items the client is currently buying.
    public List<GameItem> GetSellableItem()
    {
        StoreClient storeClient = Client();
        if (storeClient == null) { return new List<GameItem>(); }
        return GetSellableBackInvItems(storeClient);
    }

    // Every back-counter item the player owns, whether or not the client wants it, so refused items can be shown next to the ones on offer.
    static List<GameItem> GetOwnedBackInvItems()
    {
        return EmporiumEntry.Instance.GetBackInvItems().Where(item => GeneralHelper.IsItemOwned(item)).ToList();
    }

    static List<GameItem> GetNonOwnedBackInvItems()
    {
        return EmporiumEntry.Instance.GetBackInvItems().Where(item => !GeneralHelper.IsItemOwned(item)).ToList();
    }

    static List<GameItem> GetSellableBackInvItems(StoreClient storeClient)
    {
        return EmporiumEntry.Instance.GetBackInvItems().Where(item => GeneralHelper.IsItemOwned(item) && storeClient.IsClientBuyingThisItem(item)).ToList();
    }

    // Why the client will not take this item. An empty string means they will.
    public string GetNotBuyingReason(GameItem gameItem)
    {
        // No item on the back counter at all, so no need to explain anything.
        if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0) { return ""; }

        StoreClient storeClient = Client();
        if (storeClient == null) { return ""; }

        // The checks run in this order and the first one that fails gives the reason, so an
        // unwanted item over budget reads as not interested.
        if (!storeClient.IsClientBuyingThisItem(gameItem)) { return LocHelper.GetLocalizedUI("ui_nego_not_interested"); }
        if (storeClient.useClientBudget && !storeClient.HasBudgetLeftToBuy(gameItem)) { return LocHelper.GetLocalizedUI("ui_nego_no_budget"); }
        if (storeClient.isRequireVariety && storeClient.IsItemInVarietyList(gameItem)) { return LocHelper.GetLocalizedUI("ui_nego_no_variety"); }

        return "";
    }

    /// <summary>
    /// The row label covers only a client who does not want the item. Budget and variety reasons
    /// show in the row's tooltip in Buying mode.
    /// </summary>
    static string GetRefusalLabel(StoreClient storeClient, GameItem gameItem)
    {
        if (!storeClient.IsClientBuyingThisItem(gameItem)) { return LocHelper.GetLocalizedUI("ui_nego_row_not_interested"); }
        return "";
    }

    // The offer for an item, in whole credits.
    public int GetFinalOfferValue(GameItem gameItem)
    {
        // Cast to int like every total in this window, so a single offer and the totals agree.
        return (int)gameItem.GetNegociatedValue();
    }

    static int SumNegociatedValue(List<GameItem> items)
    {
        int sum = 0;
        // Each item is cast before adding, so the total is the sum of the per-item values that
        // GetFinalOfferValue gives.
        foreach (var item in items) { sum += (int)item.GetNegociatedValue(); }
        return sum;
    }

    // The total the client pays for every back-counter item they are buying.
    public int GetMultiSellValue()
    {
        StoreClient storeClient = Client();
        return storeClient == null ? 0 : SumNegociatedValue(GetSellableBackInvItems(storeClient));
    }

    public bool IsClientHaveEnoughToBuy()
    {
        StoreClient storeClient = Client();
        if (storeClient == null) { return false; }
        // A client without a budget can always pay.
        if (!storeClient.useClientBudget) { return true; }

        // Example: a total of 1200 against a budget of 1000 is not enough, so the sale goes
        // through the confirm panel.
        return GetMultiSellValue() <= storeClient.GetBudget();
    }

    public static bool IsTradeLocked()
    {
        if (PlayerStore.Instance != null)
        {
            // Arrests, shootouts and the shot state lock every trade. The click handlers check
            // this again because button states only reflect the last rebuild.
            if (PlayerStore.Instance.isClientBeingArrested || PlayerStore.Instance.isHandlingShootout) { return true; }
        }

        if (StoreUIManager.Instance != null && StoreUIManager.Instance.isShot) { return true; }

        return false;
    }

    // ---------------------------------------------------------------------------------------------------- Refresh

    // Records a back-counter item as the one being negotiated and queues a refresh.
    public void UpdateUI(GameItem gameItem)
    {
        // An item off the back counter is not recorded, but the refresh still runs.
        if (gameItem != null && OnBackCounter(gameItem))
        {
            currentNegociatedItem = gameItem;
        }
        RefreshUI();
    }

    public void UpdateUI() { RefreshUI(); }

    public void ClearUI()
    {
        selectedItem = null;
        RefreshUI();
    }

    // Queues the one rebuild for this pass rather than doing it now. A rebuild can destroy rows and their buttons, and
    // several refreshes can be asked for in one frame.
    public void RefreshUI()
    {
        // Nothing to refresh while the window is closed or not built.
        if (frame == null || uiObject == null || !uiObject.activeSelf) { return; }
        // A request while the window is closed is dropped. OpenUI builds straight away when it
        // shows the window.
        refreshQueued = true;
    }

    void RefreshNow()
    {
        // Cleared before the build starts. A refresh asked for during this build therefore stays
        // queued for the next LateUpdate instead of being lost.
        refreshQueued = false;
        if (frame == null || uiObject == null || !uiObject.activeSelf) { return; }

        // Items that have left the back counter are no longer negotiated or selected.
        if (currentNegociatedItem != null && !OnBackCounter(currentNegociatedItem)) { currentNegociatedItem = null; }
        if (selectedItem != null && !OnBackCounter(selectedItem)) { selectedItem = null; }

        StoreClient storeClient = Client();
        // The mode has to be set before AutoSelectLoneItem, which picks its list from it, and
        // before BuildSignature, which starts with it.
        mode = ResolveMode(storeClient);

        // One item on the list, so it is selected without asking.
        AutoSelectLoneItem();

        RefreshClientHeader(storeClient);
        frame.sectionHeader.text = SectionTitle(storeClient);
        RefreshBargainControl();

        string signature = BuildSignature(storeClient);

        // Only a changed signature rebuilds the info block, rows, footer and buttons. The header,
        // section title and bargain control above are refreshed on every pass.
        if (signature != builtSignature)
        {
            builtSignature = signature;
            Rebuild(storeClient);
        }
    }

    void RefreshClientHeader(StoreClient storeClient)
    {
        if (storeClient == null)
        {
            frame.clientName.text = "";
            frame.clientSubtitle.text = "";
            frame.clientSubtitle.gameObject.SetActive(false);
            return;
        }

        frame.clientName.text = storeClient.displayName;

        bool hasAttraction = !string.IsNullOrEmpty(storeClient.attractedItemId) || !string.IsNullOrEmpty(storeClient.attractedType);
        if (hasAttraction)
        {
            // A specific attracted item takes priority over an attracted type.
            string reason = !string.IsNullOrEmpty(storeClient.attractedItemId) ? GeneralHelper.GetDisplayNameFromID(storeClient.attractedItemId) : TypeHelper.GetTypeDisplayName(storeClient.attractedType);
            frame.clientSubtitle.text = LocHelper.GetLocalizedUI("nego_ui_attracted_by") + " " + LocHelper.GetLocalizedUI("nego_ui_attracted_reason", reason);
        }
        frame.clientSubtitle.gameObject.SetActive(hasAttraction);

        // Without a subtitle the name moves down into its place.
        WildNetworkUI.SetRect(frame.clientName.rectTransform, 48f, 70f + (hasAttraction ? 0f : 13f), 530f, 26f);
    }

    // The bargain button shows only when the client can be bargained with; the bargain panel closes when they cannot.
    void RefreshBargainControl()
    {
        StoreClient storeClient = Client();
        bool showButton = storeClient != null && storeClient.isBargainAvailable && !MapUIManager.Instance.isOutside && PlayerStore.Instance.isBargainIntroduced && !StartingPerk.IsAwfulNegotiator();
        if (!showButton) { BargainUIManager.Instance.CloseUI(); }
        frame.bargainButton.gameObject.SetActive(showButton);

        // The tablet art and the bargain button's sprites follow whether the bargain panel is open.
        bool open = BargainUIManager.Instance != null && BargainUIManager.Instance.IsOpen;
        if (frame.artBargainOpen != null && frame.artNormal != null) { frame.art.sprite = open ? frame.artBargainOpen : frame.artNormal; }
        frame.bargainImage.sprite = open ? frame.bargainActive : frame.bargainNormal;
        var states = frame.bargainButton.spriteState;
        states.highlightedSprite = open ? frame.bargainActive : frame.bargainHover;
        states.pressedSprite = open ? frame.bargainActive : frame.bargainPressed;
        frame.bargainButton.spriteState = states;
        // The override keeps the hover sprite while the mouse is over the button.
        var rect = frame.bargainButton.transform as RectTransform;
        var bargainCanvas = frame.bargainImage.canvas;
        // For a screen space overlay canvas the point test needs a null camera. Other render modes
        // use the canvas's world camera.
        var bargainCamera = bargainCanvas != null && bargainCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? bargainCanvas.worldCamera : null;
        bool bargainHovered = rect != null && RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, bargainCamera);
        // While the panel is open the active sprite wins, then the hover sprite while the pointer
        // is over the button. Null hands control back to the button's own sprite states.
        frame.bargainImage.overrideSprite = open ? frame.bargainActive : bargainHovered ? frame.bargainHover : null;
    }

    // Everything the build reads from outside the panel, so the listed rows are only rebuilt when one of these changes.
    // Hover is kept out of it on purpose.
    string BuildSignature(StoreClient storeClient)
    {
        StringBuilder sb = new StringBuilder();
        // The client goes in by hash code, so a different client object changes the signature even
        // when its settings are equal.
        sb.Append(mode).Append('|').Append(storeClient != null ? storeClient.GetHashCode() : 0).Append('|');
        // Locked or unlocked rebuilds the one primary button, so it has to be part of the signature.
        sb.Append(IsTradeLocked() ? 'L' : 'u').Append('|');
        // Player cash decides which buttons are enabled and which totals turn red.
        sb.Append(PlayerStore.Instance.playerCash).Append('|');
        // The selected item decides which row is expanded.
        sb.Append(selectedItem != null ? selectedItem.GetHashCode() : 0).Append('|');

        if (storeClient == null) { return sb.ToString(); }

        // -1 marks no budget or no wholesale offer, so turning either on or off changes the
        // signature.
        sb.Append(storeClient.isIntroduced ? 'i' : 'n').Append(storeClient.useClientBudget ? storeClient.GetBudget() : -1).Append('|');
        sb.Append(storeClient.isOfferWholesale ? PlayerStore.Instance.GetWholesalePrice() : -1).Append('|');
        sb.Append(storeClient.isRequireVariety).Append(storeClient.noAcceptingContraband).Append(storeClient.isSecurity).Append('|');
        if (storeClient.clientBuyingTagList != null) { sb.Append(string.Join(",", storeClient.clientBuyingTagList)).Append('|'); }
        if (storeClient.clientBlackTagList != null) { sb.Append(string.Join(",", storeClient.clientBlackTagList)).Append('|'); }
        sb.Append(storeClient.attractedItemId).Append(storeClient.attractedType).Append('|');
        // A main dialogue disables the barter controls.
        Dialogue currentDialog = DialogUIManager.Instance != null ? DialogUIManager.Instance.GetCurrentDialog() : null;
        sb.Append(currentDialog != null && currentDialog.isMainDialog ? 'M' : 'm').Append('|');

        switch (mode)
        {
            case Mode.Buying:
            case Mode.Selling:
                bool donationClient = IsDonationClient(storeClient);
                foreach (GameItem gameItem in EmporiumEntry.Instance.GetBackInvItems())
                {
                    // Each back-counter item adds its identity, price, ownership and refusal. A
                    // moved, repriced, bought or newly refused item rebuilds the list.
                    sb.Append(gameItem.GetHashCode()).Append(':').Append(gameItem.GetNegociatedValue()).Append(':');
                    sb.Append(GeneralHelper.IsItemOwned(gameItem) ? 'o' : 'c').Append(':');
                    sb.Append(GetRefusalLabel(storeClient, gameItem)).Append(';');
                    if (donationClient) { sb.Append(gameItem.GetDonationCreditValue()).Append(';'); }
                    // The expanded part hangs off the selected row only, so its features' own display state is watched for it alone.
                    if (gameItem == selectedItem)
                    {
                        foreach (ItemFeature itemFeature in gameItem.itemFeatures) { sb.Append(itemFeature.IsExposed() ? 'E' : 'h').Append(itemFeature.isDisabled ? 'd' : 'a'); }
                        sb.Append(';');
                    }
                }
                break;
            case Mode.Barter:
                if (storeClient.barterOffer != null)
                {
                    sb.Append(storeClient.barterOffer.currentSetIndex).Append('/').Append(storeClient.barterOffer.OfferSetCount()).Append('|');
                    sb.Append(storeClient.barterOffer.IsBarterAcceptable() ? 'A' : 'r').Append('|');
                }
                // Barter rows show only names, so only the identities of the offered items count
                // here.
                foreach (GameItem gameItem in EmporiumEntry.Instance.GetAllNonOwnedItem()) { sb.Append(gameItem.GetHashCode()).Append(';'); }
                break;
            case Mode.InfoDealer:
                // The service cost is the only changing value on the information dealer's page.
                sb.Append(storeClient.serviceCost);
                break;
            case Mode.GunOrder:
                // The gun can change outside this window.
                GameItem signatureGun = GunOrderData.ResolveOrderGun();
                sb.Append(signatureGun != null ? signatureGun.GetHashCode() : 0).Append(':');
                sb.Append(signatureGun != null ? signatureGun.GetCurrentValue(false, true, true, false, 0L) : 0L).Append('|');
                if (storeClient.gunOrderData != null)
                {
                    // Each requirement's current reading on the gun, so a changed reading rebuilds its row.
                    if (signatureGun != null)
                    {
                        foreach (GunOrderRequirement mandatoryRequirement in storeClient.gunOrderData.mandatoryRequirements) { sb.Append(signatureGun.GetTagReadonly(mandatoryRequirement.id).GetInt()).Append(','); }
                        foreach (GunOrderRequirement bonusRequirement in storeClient.gunOrderData.bonusRequirements) { sb.Append(signatureGun.GetTagReadonly(bonusRequirement.id).GetInt()).Append(','); }
                        sb.Append('|');
                    }
                    // The reward shown in the footer.
                    sb.Append(storeClient.gunOrderData.GetTotalRewardDisplay());
                }
                break;
        }

        return sb.ToString();
    }

    // ---------------------------------------------------------------------------------------------------- Build

    void Rebuild(StoreClient storeClient)
    {
        // The scroll position is kept across the rebuild.
        float scrollPosition = frame.scroll.verticalNormalizedPosition;

        // The info block, footer and buttons are rebuilt from scratch; unchanged item rows are kept.
        frame.infoHost.gameObject.SetActive(true);
        TabletUI.ClearChildren(frame.infoHost);
        // Cached item rows survive this clear. Everything else in the content, such as sub
        // headers, text rows and the expanded row, is removed and rebuilt.
        ClearContentKeepingRows();
        TabletUI.ClearChildren(frame.footer);
        TabletUI.ClearChildren(frame.buttonHost);
        // These fields pointed into the cleared hosts. Each build method sets only the ones it
        // uses, so the others stay null for this pass.
        primaryButton = null;
        secondaryButton = null;
        selectorPrev = null;
        selectorNext = null;
        listedItems.Clear();

        bool locked = IsTradeLocked();
        float rowsHeight = 0f;
        bool rowsAbove = true;

        switch (mode)
        {
            case Mode.Buying:
                // Selling returns no height: its wholesale notice is a sub header in the content,
                // and the info block stays empty.
                rowsHeight = BuildBuying(storeClient, locked);
                break;
            case Mode.Selling:
                BuildSelling(storeClient, locked);
                break;
            case Mode.Barter:
                rowsHeight = BuildBarter(storeClient, locked);
                break;
            case Mode.InfoDealer:
                BuildInfoDealer(storeClient, locked);
                rowsAbove = false;
                break;
            case Mode.GunOrder:
                BuildGunOrder(storeClient, locked);
                rowsAbove = false;
                break;
            default:
                if (storeClient != null && !storeClient.isBusinessComplete) { rowsHeight = BuildInfoBlock(storeClient); }
                break;
        }

        // Must run after the mode's build, so every row that pass reused or created has already
        // been marked used.
        DropUnusedRows();

        // Lays the info block, the rows, the footer and the buttons out from the measured heights.
        TabletUI.LayoutSection(frame, rowsHeight, rowsAbove, 432f);

        // The layout is forced first, so the restored scroll position is clamped to the final content size.
        Canvas.ForceUpdateCanvases();
        // A NaN position falls back to 1, the top of the scroll view.
        frame.scroll.verticalNormalizedPosition = float.IsNaN(scrollPosition) ? 1f : scrollPosition;
    }

    // The restriction and interest tags a client has. Returns the block's height, zero when there are none.
    float BuildInfoBlock(StoreClient storeClient)
    {
        float height = 0f;

        List<TabletUI.TagSpec> tags = new List<TabletUI.TagSpec>();
        if (storeClient.isRequireVariety)
        {
            tags.Add(new TabletUI.TagSpec(LocHelper.GetLocalizedUI("ui_nego_tag_variety"), TabletStyle.TAG_VARIETY_BG, TabletStyle.TAG_VARIETY_TEXT, frame.infoLight, () => LocHelper.GetLocalizedUI("ui_nego_no_variety")));
        }
        if (storeClient.noAcceptingContraband)
        {
            tags.Add(new TabletUI.TagSpec(LocHelper.GetLocalizedUI("ui_nego_tag_no_contraband"), TabletStyle.BARGAIN_RED, TabletStyle.TAG_RED_TEXT, frame.infoTan, () => LocHelper.GetLocalizedUI("ui_nego_tag_no_contraband_info")));
        }
        if (storeClient.isSecurity)
        {
            tags.Add(new TabletUI.TagSpec(LocHelper.GetLocalizedUI("ui_nego_tag_security"), TabletStyle.BARGAIN_RED, TabletStyle.TAG_RED_TEXT, frame.infoTan, () => LocHelper.GetLocalizedUI("ui_nego_tag_security_info")));
        }
        // Blacklisted item types, shown for a client who is buying.
        if (storeClient.IsClientBuying() && storeClient.clientBlackTagList != null)
        {
            foreach (string typeTag in storeClient.clientBlackTagList.Where(t => TypeHelper.ALL_TYPES_LIST.Contains(t)))
            {
                tags.Add(new TabletUI.TagSpec(TypeHelper.GetTypeDisplayName(typeTag), TabletStyle.BARGAIN_RED, TabletStyle.TAG_RED_TEXT, frame.infoTan, () => LocHelper.GetLocalizedUI("ui_nego_not_interested")));
            }
        }
        if (tags.Count > 0)
        {
            height += TabletUI.InfoRow(frame, frame.infoHost, height, LocHelper.GetLocalizedUI("ui_nego_restrictions"), tags) + 8f;
        }

        if (storeClient.IsClientBuying() && storeClient.clientBuyingTagList != null)
        {
            // clientBuyingTagList mixes item type ids in among other ids, so the types are filtered out here and shown by type name.
            List<TabletUI.TagSpec> wantedTags = new List<TabletUI.TagSpec>();
            foreach (string typeTag in storeClient.clientBuyingTagList.Where(t => TypeHelper.ALL_TYPES_LIST.Contains(t)))
            {
                // "All except contraband" is shown with the name of all types.
                string wantedType = typeTag == "ALL_TYPE_EXCEPT_CONTRABAND" ? "ALL_TYPE" : typeTag;
                wantedTags.Add(new TabletUI.TagSpec(TypeHelper.GetTypeDisplayName(wantedType), TabletStyle.TAG_INTEREST_BG, TabletStyle.TAG_INTEREST_TEXT, null, null));
            }
            if (wantedTags.Count > 0)
            {
                height += TabletUI.InfoRow(frame, frame.infoHost, height, LocHelper.GetLocalizedUI("ui_nego_interests"), wantedTags) + 8f;
            }
        }

        // Each info row adds its height plus an 8 gap, and the last gap is taken off. Rows of 40
        // and 30 give 40 + 8 + 30 + 8 - 8 = 78.
        return height > 0f ? height - 8f : 0f;
    }

    float BuildBuying(StoreClient storeClient, bool locked)
    {
        float infoBlock = BuildInfoBlock(storeClient);

        // Every owned item is listed; the ones the client refuses say so.
        List<GameItem> ownedItems = GetOwnedBackInvItems();
        List<GameItem> itemsToSell = GetSellableBackInvItems(storeClient);
        foreach (GameItem gameItem in ownedItems)
        {
            string refusal = GetRefusalLabel(storeClient, gameItem);
            BuildItemRow(gameItem, refusal, refusal.Length == 0 ? TabletUI.Credits(gameItem.GetNegociatedValue()) : refusal);
        }

        int sellTotal = SumNegociatedValue(itemsToSell);
        float footerLine = 0f;
        bool notEnough = storeClient.useClientBudget && sellTotal > storeClient.GetBudget();
        // The budget row only shows when the client has a budget.
        if (storeClient.useClientBudget)
        {
            TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_client_budget"), TabletUI.Credits(storeClient.GetBudget()));
            footerLine += 35f;
        }
        else
        {
            // Without the budget line, the total sits at 17.5, halfway down the 35 the two lines
            // would take. The other single-line footers use the same offset.
            footerLine += 17.5f;
        }
        // The total turns red when it runs over the client's budget.
        TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_total"), TabletUI.Credits(sellTotal), notEnough ? TabletStyle.RED : null);

        // Donation clients see the summed donation credit of the items they want. Other clients
        // see how many items are sold.
        string sellButtonLabel = IsDonationClient(storeClient) ? LocHelper.GetLocalizedUIOrDefault("ui_nego_donate_items", "Donate ({0})", TabletUI.Credits(SumDonationCreditValue(itemsToSell))) : LocHelper.GetLocalizedUI("ui_nego_sell_items", itemsToSell.Count);
        primaryButton = TabletUI.BigButton(frame, frame.buttonHost, 153f, 0f, sellButtonLabel, OnSellAllClick, 256f);
        // Disabled only when the client wants nothing or trade is locked. An over-budget total
        // stays clickable and goes through the confirm panel.
        primaryButton.SetInteractable(itemsToSell.Count > 0 && !locked);

        return infoBlock;
    }

    // A client who takes donations gets a Donate label on the sell button.
    static bool IsDonationClient(StoreClient storeClient)
    {
        return storeClient.clientItemFeatureBuying != null && storeClient.clientItemFeatureBuying.Contains("bribeDonation");
    }

    static long SumDonationCreditValue(List<GameItem> items)
    {
        long sum = 0L;
        foreach (var item in items) { sum += item.GetDonationCreditValue(); }
        return sum;
    }

    public void OnSellAllClick()
    {
        if (PlayerStore.Instance.currentClientInstance == null) { return; }
        if (IsTradeLocked()) { return; }
        TutorialUIManager.Instance.BuyDealed();

        StoreClient storeClient = Client();
        if (storeClient.isBusinessComplete) { return; }

        // Over budget, nothing is sold yet. The confirm panel asks first, and Yes sells with the
        // budget ignored.
        if (IsClientHaveEnoughToBuy()) { SellMultiple(GetSellableBackInvItems(storeClient)); }
        else { OpenConfirmPanel(); }
    }

    void BuildSelling(StoreClient storeClient, bool locked)
    {
        List<GameItem> itemsToBuy = GetNonOwnedBackInvItems();
        // The wholesale offer shows while the client makes it and there is stock to take.
        bool wholesaleAvailable = storeClient.isOfferWholesale && EmporiumEntry.Instance.GetAllNonOwendItemCount() != 0;
        if (wholesaleAvailable)
        {
            TabletUI.SubHeader(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_wholesale_offer", Mathf.Abs(storeClient.wholesaleDiscount)), 38f, frame.infoCream, () => LocHelper.GetLocalizedUI("intel_mentor_note_wholesale_body"), TabletStyle.SCREEN);
        }

        foreach (GameItem gameItem in itemsToBuy)
        {
            BuildItemRow(gameItem, "", TabletUI.Credits(gameItem.GetNegociatedValue()));
        }

        List<GameItem> buyingItems = itemsToBuy;
        if (storeClient.isMultiBuyDisabled && itemsToBuy.Count > 1)
        {
            // With multi buy disabled only one item is bought: the selected one when it is among
            // the client's items, else the first listed. OnBuyAllClick applies the same rule, and
            // the two must pick the same item.
            GameItem picked = selectedItem != null && itemsToBuy.Contains(selectedItem) ? selectedItem : itemsToBuy[0];
            buyingItems = new List<GameItem> { picked };
        }

        int buySum = SumNegociatedValue(buyingItems);
        int cash = PlayerStore.Instance.playerCash;
        int wholesalePrice = wholesaleAvailable ? PlayerStore.Instance.GetWholesalePrice() : 0;

        float footerLine = 0f;
        TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_your_funds"), TabletUI.Credits(cash));
        footerLine += 35f;
        // With the wholesale offer the total turns red only when the player can afford neither the items nor the lot.
        if (wholesaleAvailable)
        {
            string wholesaleText = TabletUI.Credits(buySum) + " / " + TabletUI.Credits(wholesalePrice) + " <color=#" + ColorUtility.ToHtmlStringRGB(TabletStyle.GREEN) + ">(" + storeClient.wholesaleDiscount + "%)</color>";
            // Example: with cash 500, items 600 and the lot 450, the total stays uncoloured
            // because the lot is affordable.
            TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_total_wholesale"), wholesaleText, buySum > cash && wholesalePrice > cash ? TabletStyle.RED : null);
        }
        else
        {
            TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_total"), TabletUI.Credits(buySum), buySum > cash ? TabletStyle.RED : null);
        }

        // Two buttons side by side with the wholesale offer, one centred without it.
        float sellButtonX = (wholesaleAvailable ? 51f : 185f) - 32f;
        primaryButton = TabletUI.BigButton(frame, frame.buttonHost, sellButtonX, 0f, LocHelper.GetLocalizedUI("ui_nego_buy_items", buyingItems.Count), OnBuyAllClick, 256f);
        // Regular buying can be switched off by the client while the wholesale button stays
        // available.
        primaryButton.SetInteractable(buyingItems.Count > 0 && !storeClient.isRegularSellDisable && buySum <= cash && !locked);

        if (wholesaleAvailable)
        {
            secondaryButton = TabletUI.BigButton(frame, frame.buttonHost, 287f, 0f, LocHelper.GetLocalizedUI("ui_nego_accept_wholesale"), OnWholesaleClick, 256f);
            // The lot needs only the cash for the wholesale price, whatever the items would cost
            // one by one.
            secondaryButton.SetInteractable(cash >= wholesalePrice && !locked);
        }
    }

    public void OnBuyAllClick()
    {
        if (PlayerStore.Instance.currentClientInstance == null) { return; }
        if (IsTradeLocked()) { return; }
        TutorialUIManager.Instance.BuyDealed();

        StoreClient storeClient = Client();
        // Nothing more to buy once the client has closed the sale.
        if (storeClient.isBusinessComplete) { return; }
        if (storeClient.isRegularSellDisable) { return; }

        List<GameItem> itemsToBuy = GetNonOwnedBackInvItems();
        if (storeClient.isMultiBuyDisabled && itemsToBuy.Count > 1)
        {
            GameItem picked = selectedItem != null && itemsToBuy.Contains(selectedItem) ? selectedItem : itemsToBuy[0];
            itemsToBuy = new List<GameItem> { picked };
        }

        // Cash is checked again at click time, because the button state dates from the last
        // rebuild.
        if (itemsToBuy.Count == 0 || SumNegociatedValue(itemsToBuy) > PlayerStore.Instance.playerCash) { return; }
        BuyMultipleItem(itemsToBuy);
    }

    // ---------------------------------------------------------------------------------------------------- Barter

    float BuildBarter(StoreClient storeClient, bool locked)
    {
        float offeringTextHeight = 0f;

        // The client's description of the offer, above the rows.
        if (storeClient.barterOffer != null && !string.IsNullOrEmpty(storeClient.barterOffer.barterTextBody))
        {
            offeringTextHeight = TabletUI.InfoLine(frame, frame.infoHost, 0f, "", storeClient.barterOffer.barterTextBody);
        }

        foreach (GameItem gameItem in EmporiumEntry.Instance.GetAllNonOwnedItem())
        {
            // The client's offered items, listed by name.
            TabletUI.TextRow(frame, frame.content, gameItem.GetDisplayName(), 18f, TabletStyle.INK, TextAlignmentOptions.MidlineLeft);
        }

        Dialogue currentDialog = DialogUIManager.Instance.GetCurrentDialog();
        bool inMainDialog = currentDialog != null && currentDialog.isMainDialog;
        bool hasBarterOffer = storeClient.barterOffer != null;

        // The selector shows only with more than one offer set, after the introduction and outside
        // a main dialogue.
        if (hasBarterOffer && storeClient.barterOffer.OfferSetCount() > 1 && storeClient.isIntroduced && !inMainDialog)
        {
            RectTransform selectorRect = TabletUI.NewRect(frame.footer, "Selector", 12f, 21f, 506f, 28f);
            selectorPrev = TabletUI.ArrowButton(selectorRect, "Prev", 16f, 0f, 28f, frame.prevNormal, frame.prevHover, OnLeftArrowButtonClick);
            selectorNext = TabletUI.ArrowButton(selectorRect, "Next", 462f, 0f, 28f, frame.nextNormal, frame.nextHover, OnRightArrowButtonClick);
            var label = TabletUI.NewText(frame, selectorRect, "Label", 44f, 0f, 418f, 28f, FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK, TextAlignmentOptions.Center);
            // currentSetIndex counts from zero, and the label counts from 1.
            label.text = LocHelper.GetLocalizedUI("ui_nego_choose_offer", storeClient.barterOffer.currentSetIndex + 1, storeClient.barterOffer.OfferSetCount());
            TabletUI.AutoSize(label);
        }

        primaryButton = TabletUI.BigButton(frame, frame.buttonHost, 153f, 0f, LocHelper.GetLocalizedUI("ui_nego_accept_offer"), OnOfferAcceptClick, 256f);
        // These conditions match the guard in OnOfferAcceptClick, so an enabled button is never
        // refused there for them.
        bool canAccept = hasBarterOffer && !inMainDialog && storeClient.barterOffer.IsBarterAcceptable() && storeClient.isIntroduced;
        primaryButton.SetInteractable(canAccept && !locked);

        return offeringTextHeight;
    }

    // ---------------------------------------------------------------------------------------------------- Service and gun order

    void BuildInfoDealer(StoreClient storeClient, bool locked)
    {
        TabletUI.ListRow(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_info_body"), TabletUI.Credits(storeClient.serviceCost), false, null, null);

        float footerLine = 17.5f;
        TabletUI.FooterLine(frame, frame.footer, footerLine, LocHelper.GetLocalizedUI("ui_nego_total"), TabletUI.Credits(storeClient.serviceCost), !PlayerStore.Instance.CanPay(storeClient.serviceCost) ? TabletStyle.RED : null);

        primaryButton = TabletUI.BigButton(frame, frame.buttonHost, 153f, 0f, LocHelper.GetLocalizedUI("ui_nego_purchase_info"), OnOfferAcceptClick, 256f);
        primaryButton.SetInteractable(PlayerStore.Instance.CanPay(storeClient.serviceCost) && storeClient.isIntroduced && !locked);
    }

    void BuildGunOrder(StoreClient storeClient, bool locked)
    {
        // A gunsmith client carries the order.
        GunOrderData orderData = storeClient.gunOrderData;
        if (orderData == null)
        {
            Debug.LogError("Gunsmith StoreClient gunOrderData is null, cannot show the gun order.");
            return;
        }
        GameItem orderGun = GunOrderData.ResolveOrderGun();

        TabletUI.SubHeader(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_gun_base_requirements"));
        foreach (GunOrderRequirement requirement in orderData.mandatoryRequirements)
        {
            bool met = orderGun != null && requirement.IsMet(orderGun);
            GunRequirementRow(requirement, met, "", orderGun);
        }

        // The deal counts as acceptable only with a resolved gun. Until then the bonus rows are
        // priced with no gun.
        bool dealAccepted = orderGun != null && orderData.IsAccepted();
        if (orderData.isBestOrder)
        {
            TabletUI.SubHeader(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_gun_bonus_requirements"));
            // The market price and the premium are priced on the gun only once the deal can be accepted.
            GameItem bestGun = dealAccepted ? orderGun : null;
            GunRequirementRow(LocHelper.GetLocalizedUIOrDefault("ui_nego_gun_market_price", "Market price"), dealAccepted, "+" + TabletUI.Credits(GunOrderData.GetMarketPrice(bestGun)));
            GunRequirementRow(LocHelper.GetLocalizedUIOrDefault("ui_nego_gun_best_premium", "Best of its kind, +{0}%", 50), dealAccepted, "+" + TabletUI.Credits(GunOrderData.GetBestPremium(bestGun)));
        }
        else if (orderData.bonusRequirements.Count > 0)
        {
            TabletUI.SubHeader(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_gun_bonus_requirements"));
            foreach (GunOrderRequirement requirement in orderData.bonusRequirements)
            {
                // Checked against the delivered gun when there is one.
                bool met = orderGun != null && requirement.IsMet(orderGun);
                GunRequirementRow(requirement, met, "+" + TabletUI.Credits(requirement.GetReward()), orderGun);
            }
        }

        if (orderData.isServiceOrder)
        {
            int partsValue = GunOrderData.GetPartsValue(orderGun);
            // The row reads green only when the player's parts on the gun are worth more than
            // zero.
            GunRequirementRow(LocHelper.GetLocalizedUIOrDefault("ui_nego_gun_service_parts", "Your parts on the gun"), partsValue > 0, "+" + TabletUI.Credits(partsValue));
        }

        // The market events that move gun prices.
        List<NegociationData> priceEvents = GunOrderData.GetPriceEventLines();
        if (priceEvents.Count > 0)
        {
            TabletUI.SubHeader(frame, frame.content, LocHelper.GetLocalizedUI("ui_nego_market"));
            foreach (NegociationData data in priceEvents)
            {
                TabletUI.TextRow(frame, frame.content, ItemFeature.CreateFeatureFromNegociationData(data).GetPublicDisplay(), 18f, TabletStyle.INK, TextAlignmentOptions.MidlineLeft);
            }
        }
        // The full reward once the deal can be accepted, the base reward before.
        string rewardLabel = dealAccepted ? orderData.GetTotalRewardDisplay() : TabletUI.Credits(orderData.GetBaseReward());
        TabletUI.FooterLine(frame, frame.footer, 17.5f, LocHelper.GetLocalizedUI("ui_request_reward"), rewardLabel);

        primaryButton = TabletUI.BigButton(frame, frame.buttonHost, 153f, 0f, LocHelper.GetLocalizedUI("ui_nego_accept_offer"), OnOfferAcceptClick, 256f);
        primaryButton.SetInteractable(dealAccepted && !locked);
    }

    void GunRequirementRow(GunOrderRequirement requirement, bool met, string reward, GameItem gun)
    {
        GunRequirementRow(requirement.GetDisplayName() + CurrentValueSuffix(requirement, met, gun), met, reward);
    }

    // The gun's current reading of a scale or value requirement, colored like the row. Empty when there is no gun, the gun
    // is not an advanced one, or the requirement is a flag, whose reading is what IsMet is.
    static string CurrentValueSuffix(GunOrderRequirement requirement, bool met, GameItem gun)
    {
        if (gun == null || !gun.IsTag("ADV_GUN_TAG") || requirement.IsFlag()) { return ""; }
        // A caliber requirement is read from the gun's caliber tag and shown by name. Any other
        // requirement is read from the tag with its own id.
        string current = requirement.isCaliber ? GunHelper.GetCaliberName(gun.GetTagReadonly("GUN_CALIBER_TAG").GetInt()) : gun.GetTagReadonly(requirement.id).GetInt().ToString();
        string colorHex = ColorUtility.ToHtmlStringRGB(met ? TabletStyle.GREEN : TabletStyle.RED);
        return " <color=#" + colorHex + ">(" + current + ")</color>";
    }

    // A label and its reward, the reward right-aligned as on an item row. Met requirements read green.
    void GunRequirementRow(string name, bool met, string reward)
    {
        RectTransform row = TabletUI.TextRow(frame, frame.content, name, 18f, met ? TabletStyle.GREEN : TabletStyle.INK, TextAlignmentOptions.MidlineLeft);
        if (reward.Length > 0)
        {
            var rewardText = TabletUI.NewText(frame, row, "Reward", 368f, 0f, 130f, 28f, FontLoader.FontRole.Noto_Sans, 20f, met ? TabletStyle.GREEN : TabletStyle.INK, TextAlignmentOptions.MidlineRight);
            rewardText.text = reward;
        }
    }

    // ---------------------------------------------------------------------------------------------------- Item rows

    // A back-counter item to sell or buy. refusal is the reason the client will not take it, empty when they will.
    void BuildItemRow(GameItem item, string refusal, string right)
    {
        listedItems.Add(item);
        bool refused = refusal.Length > 0;
        // The reason is only looked up in Buying mode. The lambda looks it up again when the
        // tooltip shows, so it follows the client's state at hover time.
        string notBuying = mode == Mode.Buying ? GetNotBuyingReason(item) : "";
        Func<string> tooltip = notBuying.Length > 0 ? () => GetNotBuyingReason(item) : null;

        // The selected item is never served from the cache. Its cached plain row is left unmarked,
        // so DropUnusedRows destroys it. Collapsing the item later builds a fresh plain row under
        // a new cache entry.
        if (item == selectedItem)
        {
            BuildExpandedRow(item, right, refused, tooltip);
            return;
        }

        // The name, the right column, the refusal and the tooltip make up the key. An unchanged row is reused rather
        // than destroyed and rebuilt.
        string collapsedKey = item.GetDisplayName() + "\n" + right + "\n" + (refused ? 'r' : '-') + (tooltip != null ? 't' : '-');
        if (cachedRows.TryGetValue(item, out CachedRow cached) && cached.row != null && cached.key == collapsedKey)
        {
            cached.used = true;
            // Moving a reused row to the end keeps the rows in the current list order. Sub headers
            // built earlier in the pass stay above them, and rows built after this one are
            // appended below.
            cached.row.transform.SetAsLastSibling();
            // A reused row is never the expanded one.
            cached.row.selected = false;
            return;
        }

        // A cached row whose key no longer matches is destroyed before its replacement is stored
        // under the same item.
        if (cached != null && cached.row != null) { RemoveRow(cached.row.gameObject); }

        TabletListRow row = TabletUI.ListRow(frame, frame.content, item.GetDisplayName(), right, refused, tooltip, () => OnRowClick(item));
        row.selected = false;
        cachedRows[item] = new CachedRow { row = row, key = collapsedKey, used = true };
    }

    // ---------------------------------------------------------------------------------------------------- Row reuse

    // Clears the content but keeps the cached item rows, so unchanged rows are reused rather than rebuilt.
    void ClearContentKeepingRows()
    {
        HashSet<Transform> keep = new HashSet<Transform>();
        foreach (CachedRow cached in cachedRows.Values)
        {
            // Every cached row starts the pass unused. BuildItemRow marks the ones it keeps, and
            // DropUnusedRows removes the rest.
            cached.used = false;
            if (cached.row != null) { keep.Add(cached.row.transform); }
        }

        for (int i = frame.content.childCount - 1; i >= 0; i--)
        {
            Transform child = frame.content.GetChild(i);
            if (!keep.Contains(child)) { RemoveRow(child.gameObject); }
        }
    }

    // Cached rows this rebuild did not use are destroyed.
    void DropUnusedRows()
    {
        List<GameItem> staleItems = null;
        foreach (KeyValuePair<GameItem, CachedRow> cached in cachedRows)
        {
            // A row destroyed elsewhere compares equal to null and is dropped too. Keys are
            // collected first because removing from a Dictionary while enumerating it throws.
            if (!cached.Value.used || cached.Value.row == null) { (staleItems ?? (staleItems = new List<GameItem>())).Add(cached.Key); }
        }
        if (staleItems == null) { return; }

        foreach (GameItem item in staleItems)
        {
            TabletListRow row = cachedRows[item].row;
            if (row != null) { RemoveRow(row.gameObject); }
            cachedRows.Remove(item);
        }
    }

    // A destroyed object stays in the hierarchy until the end of the frame, so it is deactivated first.
    private static void RemoveRow(GameObject row)
    {
        row.SetActive(false);
        Destroy(row);
    }

    // With a single item on the list it is selected automatically, unless the player collapsed it by hand.
    void AutoSelectLoneItem()
    {
        // Only the buying and selling lists take part. In other modes the selection is left as it
        // is.
        List<GameItem> itemList = mode == Mode.Buying ? GetOwnedBackInvItems() : mode == Mode.Selling ? GetNonOwnedBackInvItems() : null;
        if (itemList == null) { return; }

        if (itemList.Count == 1)
        {
            GameItem loneItem = itemList[0];
            // Keep the player's own pick when it is still in the list.
            if (selectedItem == null || !itemList.Contains(selectedItem))
            {
                // An item the player collapsed by hand stays collapsed.
                if (autoDeclinedItem != loneItem)
                {
                    selectedItem = loneItem;
                    autoSelectedItem = loneItem;
                }
            }
            return;
        }

        // Several items now: a selection made by hand stays, the automatic one goes.
        if (selectedItem != null && selectedItem == autoSelectedItem) { selectedItem = null; }
        // The decline is cleared as well. When the list shrinks back to a single item, that item
        // is selected again.
        autoSelectedItem = null;
        autoDeclinedItem = null;
    }

    void OnRowClick(GameItem item)
    {
        // Clicking the selected row again collapses it rather than doing nothing, and anything else selects the clicked one.
        bool wasSelected = selectedItem == item;
        // Any click on the selected row collapses it, and a click on any other row selects that
        // row.
        selectedItem = wasSelected ? null : item;
        // Collapsing by hand on the auto-selected item is a decline, not a selection to repeat.
        autoDeclinedItem = wasSelected && item == autoSelectedItem ? item : null;
        autoSelectedItem = null;

        // A collapse keeps the last negotiated item. Only a new selection changes it.
        if (selectedItem != null) { currentNegociatedItem = selectedItem; }

        EmporiumAudioPlayer.Instance.audioButton1.Play();
        RefreshUI();
    }

    // ---------------------------------------------------------------------------------------------------- Selected row panel

    // The selected item's name, price and features, in place of the plain row. A refused item is shown dimmed.
    void BuildExpandedRow(GameItem item, string right, bool refused, Func<string> tooltip)
    {
        // The item's shown features, grouped by value stage.
        List<(string Title, List<ItemFeature> Features)> sections = new List<(string, List<ItemFeature>)>();
        AddFeatureSection(item, ItemFeature.ValueStage.Innate, LocHelper.GetLocalizedUI("ui_nego_condition"), sections);
        AddFeatureSection(item, ItemFeature.ValueStage.Market, LocHelper.GetLocalizedUI("ui_nego_market"), sections);
        AddFeatureSection(item, ItemFeature.ValueStage.Final, LocHelper.GetLocalizedUI("bargain_ui_title"), sections);
        float featureHeight = 0f;
        if (sections.Count > 0)
        {
            // A gap above the first sub header and below the last feature.
            featureHeight = 8f;
            foreach ((string _, List<ItemFeature> features) in sections)
            {
                featureHeight += 36f;
                featureHeight += features.Count * 32f;
            }
            featureHeight += 2f;
        }

        // Example: two sections with 3 and 1 features plan 8 + 36 + 96 + 36 + 32 + 2 = 210, so the
        // panel starts 32 + 210 = 242 tall before any wrapping.
        float panelHeight = 32f + featureHeight;
        RectTransform panel = TabletUI.RowRoot(frame.content, "SelectedRow", panelHeight);
        // A clear Image makes the whole panel a raycast target, so it receives pointer events
        // across its full area, not only over the texts.
        Image clickShield = panel.gameObject.AddComponent<Image>();
        clickShield.color = Color.clear;
        clickShield.raycastTarget = true;
        TabletListRow rowScript = panel.gameObject.AddComponent<TabletListRow>();
        rowScript.selected = true;
        rowScript.onClick = () => OnRowClick(item);

        // A highlighted backing behind the name row and a frame around the whole expanded row.
        TabletUI.NewFlat(panel, "SelectedBg", 0f, 0f, 502f, 32f, TabletStyle.ROW_SELECTED_BG);
        GameObject frameBox = TabletUI.RowFrame(frame, panel, panelHeight, panelHeight);
        rowScript.hoverVisual = frameBox;

        // The same text layout as the collapsed row, dimmed where the client will not take the item.
        RectTransform texts = TabletUI.NewRect(panel, "Texts", 0f, 2f, 502f, 28f);
        if (refused)
        {
            var cover = texts.gameObject.AddComponent<CanvasGroup>();
            cover.alpha = 0.3f;
            cover.blocksRaycasts = false;
        }
        var name = TabletUI.NewText(frame, texts, "Name", 12f, 0f, 360f, 28f, FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK, TextAlignmentOptions.MidlineLeft);
        name.text = item.GetDisplayName();
        TabletUI.AutoSize(name);
        var price = TabletUI.NewText(frame, texts, "Right", 366f, 0f, 130f, 28f, FontLoader.FontRole.Noto_Sans, refused ? 16f : 20f, TabletStyle.INK, TextAlignmentOptions.MidlineRight);
        price.text = right;
        TabletUI.AutoSize(price);

        if (tooltip != null) { TabletUI.AddTooltip(texts.gameObject, tooltip); }

        // 40 is the 32 high name row plus an 8 gap, matching the 8 added to the planned height.
        float dy = 40f;
        float sectionX = 12f;
        float sectionWidth = 478f;
        foreach ((string title, List<ItemFeature> features) in sections)
        {
            TabletUI.NewFlat(panel, "SubHeaderPlate", sectionX, dy, sectionWidth, 28f, TabletStyle.INK);
            var subHeader = TabletUI.NewText(frame, panel, "SubHeader", sectionX, dy, sectionWidth, 28f, FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.SUB_HEADER_TEXT, TextAlignmentOptions.Center);
            subHeader.text = title;
            TabletUI.AutoSize(subHeader);
            // 36 per sub header is its 28 plate plus an 8 gap, as planned above.
            dy += 36f;
            foreach (ItemFeature itemFeature in features)
            {
                var feature = TabletUI.NewText(frame, panel, "Feature", sectionX, dy, sectionWidth, 24f, FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK, TextAlignmentOptions.MidlineLeft, true);
                feature.text = itemFeature.IsExposed() ? itemFeature.GetExposedString() : itemFeature.GetPublicDisplay();
                feature.raycastTarget = true;
                // Clicking a feature goes through the game's own feature UI.
                var featureToggle = feature.gameObject.AddComponent<ItemFeatureUI>();
                featureToggle.itemFeature = itemFeature;
                var button = feature.gameObject.AddComponent<Button>();
                button.transition = Selectable.Transition.None;
                TabletUI.NoKeyboardFocus(button);
                button.onClick.AddListener(featureToggle.OnFeatureUIClick);
                // A long description grows its row instead of running over the edge of the frame.
                feature.ForceMeshUpdate(true, true);
                // A feature that fits keeps 24, and 24 + 8 is the 32 planned per feature. Only the
                // height beyond 24 is added to panelHeight. Example: a 50 high description adds
                // 26.
                float featureHeightNeeded = Mathf.Max(24f, Mathf.Ceil(feature.preferredHeight));
                if (featureHeightNeeded > 24f)
                {
                    feature.rectTransform.sizeDelta = new Vector2(sectionWidth, featureHeightNeeded);
                    panelHeight += featureHeightNeeded - 24f;
                }
                dy += featureHeightNeeded + 8f;
            }
        }

        // Wrapped features need more room than planned: the row, its layout element and its frame grow to match.
        if (panelHeight > panel.sizeDelta.y)
        {
            panel.sizeDelta = new Vector2(panel.sizeDelta.x, panelHeight);
            var panelElement = panel.GetComponent<LayoutElement>();
            if (panelElement != null)
            {
                panelElement.preferredHeight = panelHeight;
                panelElement.minHeight = panelHeight;
            }
            var box = frameBox.transform as RectTransform;
            box.sizeDelta = new Vector2(box.sizeDelta.x, panelHeight);
        }
    }

    // Collects the shown features of one value stage as a section.
    static void AddFeatureSection(GameItem item, ItemFeature.ValueStage stage, string title, List<(string Title, List<ItemFeature> Features)> sections)
    {
        List<ItemFeature> features = new List<ItemFeature>();
        for (int i = 0; i < item.itemFeatures.Count; i++)
        {
            ItemFeature feature = item.itemFeatures[i];
            // Disabled features and features not initially shown are skipped even when exposed.
            if (feature.GetValueStage() != stage || feature.isDisabled || !feature.IsInitiallyShown()) { continue; }
            // A publicly hidden feature shows only once it is exposed.
            if (feature.GetPublicHidden() && !feature.IsExposed()) { continue; }
            features.Add(feature);
        }
        if (features.Count > 0) { sections.Add((title, features)); }
    }

    // ---------------------------------------------------------------------------------------------------- Buttons

    public void OnWholesaleClick()
    {
        if (PlayerStore.Instance.currentClientInstance == null) { return; }
        if (IsTradeLocked()) { return; }
        StoreClient storeClient = Client();
        // Only while the client still offers wholesale.
        if (!storeClient.isOfferWholesale) { return; }
        audioSourceCashRegister.Play();

        int discount = storeClient.wholesaleDiscount;

        // Swap the inv so items outside the back inventory are accessible
        EmporiumEntry.Instance.SwapInv();

        // The price is read while the inventories are swapped, and it is paid once for the whole
        // lot.
        int price = PlayerStore.Instance.GetWholesalePrice();
        PlayerStore.Instance.playerCash -= price;

        // The list is taken while swapped and used again after swapping back, to move these same
        // items into the player's inventory.
        List<GameItem> wholesaleItems = EmporiumEntry.Instance.GetAllNonOwnedItem();
        foreach (GameItem gameItem in wholesaleItems)
        {
            // Each item is recorded at its negotiated value less the client's wholesale discount.
            int discounted = RNG.CalculatePercentageOff((int)gameItem.GetNegociatedValue(), discount);
            PlayerStore.Instance.OnItemBought(gameItem, discounted);
        }

        // A selling client is done after the wholesale deal; a sell-and-buy client only plays the accept dialogue.
        StoreClient.ClientIntent intent = PlayerStore.Instance.GetCurrentClientIntent();
        if (intent == StoreClient.ClientIntent.SELL)
        {
            storeClient.CompleteBusiness();
            if (storeClient.acceptDealDialogue != null) { DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue); }
            else if (storeClient.allDoneDialogue != null) { DialogUIManager.Instance.StartDialogue(storeClient.allDoneDialogue); }
        }
        else if (intent == StoreClient.ClientIntent.SELLNBUY && storeClient.acceptDealDialogue != null)
        {
            DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue);
        }

        // The wholesale offer is a one time offer, once taken it is gone.
        storeClient.isOfferWholesale = false;

        // Swapped back before the items are moved, so the inventories stand as they did before the
        // deal.
        EmporiumEntry.Instance.SwapInv();
        foreach (GameItem gameItem in wholesaleItems)
        {
            PlayerStore.Instance.MoveDealItemToInventory(gameItem);
        }

        RefreshUI();
    }

    // Accepts the offer that goes with the client's intent.
    public void OnOfferAcceptClick()
    {
        if (PlayerStore.Instance.currentClientInstance == null) { return; }
        if (IsTradeLocked()) { return; }
        TutorialUIManager.Instance.BuyDealed();

        StoreClient storeClient = Client();
        StoreClient.ClientIntent intent = storeClient.clientIntent;
        if (intent == StoreClient.ClientIntent.UNDEFINED) { return; }
        // Nothing to accept once the business is complete.
        if (storeClient.isBusinessComplete) { return; }

        // Ownership comes from PlayerStore's negotiated item. A BUY or SELL click with the wrong
        // side on the counter matches no branch and only refreshes.
        bool ownedItem = IsNegociatingItemOwned();
        if (!ownedItem && intent == StoreClient.ClientIntent.SELL) { BuyItem(); audioSourceCashRegister.Play(); }
        else if (ownedItem && intent == StoreClient.ClientIntent.BUY) { TrySellItem(); }
        else if (intent == StoreClient.ClientIntent.SELLNBUY)
        {
            // The item on the back counter decides which side of the trade this is.
            if (ownedItem) { TrySellItem(); }
            else { BuyItem(); audioSourceCashRegister.Play(); }
        }
        else if (intent == StoreClient.ClientIntent.BARTER)
        {
            // The same conditions as the barter button's enabled state, checked again at click
            // time.
            if (storeClient.barterOffer == null || !storeClient.barterOffer.IsBarterAcceptable() || !storeClient.isIntroduced) { return; }
            PlayerStore.Instance.AcceptBarter();
            DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue);
            audioSourceCashRegister.Play();
        }
        else if (intent == StoreClient.ClientIntent.INFORMATION_DEALER)
        {
            // Paying and introduction are checked again here, matching the button's enabled state.
            if (!PlayerStore.Instance.CanPay(storeClient.serviceCost) || !storeClient.isIntroduced) { return; }
            PlayerStore.Instance.playerCash -= storeClient.serviceCost;
            // The information is paid for, so the business is complete.
            storeClient.CompleteBusiness();
            DialogUIManager.Instance.InterruptDialog();
            DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue);
            audioSourceCashRegister.Play();
        }
        else if (intent == StoreClient.ClientIntent.GUNSMITH)
        {
            if (storeClient.gunOrderData == null || !storeClient.gunOrderData.IsAccepted()) { return; }
            // Resolved before OnOrderAccepted and kept in a local, so the same gun is checked for
            // contraband, closed and destroyed afterwards.
            GameItem gunToRemove = GunOrderData.ResolveOrderGun();
            storeClient.gunOrderData.OnOrderAccepted();
            // For a service order only the player's parts on the gun are checked as sold contraband.
            if (storeClient.gunOrderData.isServiceOrder)
            {
                foreach (GameItem part in GunHelper.GetPlayerParts(gunToRemove)) { PlayerStore.Instance.secData.CheckSoldContraband(part, storeClient); }
            }
            else
            {
                PlayerStore.Instance.secData.CheckSoldContraband(gunToRemove, storeClient);
            }
            // The gun's content window is closed before the gun is destroyed.
            gunToRemove.CloseContentWindow(true);
            // The follow-up is built from the gun, so it is created before the gun is destroyed.
            Dialogue followUp = StoreClientListGun.CreateDeliveryFollowUp(storeClient, gunToRemove);
            gunToRemove.Destroy();
            // Without a follow-up the business ends on the accept dialogue.
            if (followUp != null) { DialogUIManager.Instance.StartDialogue(followUp); }
            else
            {
                storeClient.CompleteBusiness();
                DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue);
            }
            audioSourceCashRegister.Play();
        }

        RefreshUI();
    }

    // Buys the given items from the client.
    public void BuyMultipleItem(List<GameItem> items)
    {
        // The client is captured before the purchase.
        StoreClient storeClient = Client();
        for (int i = items.Count - 1; i >= 0; i--) { PlayerStore.Instance.BuyItem(items[i]); }
        audioSourceCashRegister.Play();
        RefreshUI();
        // The accept dialogue plays once; otherwise the client's own deal-accepted handling runs.
        if (!PlayAcceptDealDialogueOnce(storeClient)) { storeClient.OnDealAccepted(); }
    }

    // Buys the one item on the table.
    public void BuyItem()
    {
        // The client is captured before the purchase.
        StoreClient storeClient = Client();
        PlayerStore.Instance.BuyItemFromTable();
        RefreshUI();
        if (!PlayAcceptDealDialogueOnce(storeClient)) { storeClient.OnDealAccepted(); }
    }

    // ignoreBudget lets the sale through while the confirmed total runs past the budget.
    public void SellMultiple(List<GameItem> items, bool ignoreBudget = false)
    {
        // The client is captured before the sale.
        StoreClient storeClient = Client();
        int sold = 0;
        bool reinspected = false;
        for (int i = items.Count - 1; i >= 0; i--)
        {
            // An item due a re-inspection is not sold yet.
            if (PlayerStore.Instance.TryReinspectBeforeSale(items[i])) { reinspected = true; continue; }
            if (!PlayerStore.Instance.CanSellThisItem(items[i], ignoreBudget)) { continue; }

            PlayerStore.Instance.SellItem(items[i]);
            sold++;
        }

        // Nothing sold; a re-inspection may still have changed what is shown.
        if (sold == 0) { if (reinspected) { RefreshUI(); } return; }

        audioSourceCashRegister.Play();
        RefreshUI();

        // The accept dialogue plays once; otherwise the client's own deal-accepted handling runs.
        if (!PlayAcceptDealDialogueOnce(storeClient)) { storeClient.OnDealAccepted(); }
    }

    // Plays the client's accept deal dialogue once and flags it played. False while the dialogue is empty, already played,
    // or refused by the dialogue manager.
    static bool PlayAcceptDealDialogueOnce(StoreClient storeClient)
    {
        if (storeClient.acceptDealDialogue == null) { return false; }
        if (storeClient.acceptDealDialoguePlayed) { return false; }
        // The played flag is set only once the dialogue manager accepts the dialogue. A refused
        // start is tried again on the next deal.
        if (!DialogUIManager.Instance.StartDialogue(storeClient.acceptDealDialogue)) { return false; }
        storeClient.acceptDealDialoguePlayed = true;
        return true;
    }

    public void TrySellItem()
    {
        SellItem();
    }

    // Sells the one item on the table.
    public void SellItem()
    {
        PlayerStore.Instance.SellItemFromTable();
        RefreshUI();
    }

    // ---------------------------------------------------------------------------------------------------- Footer buttons

    public void OnInterogationButtonClick()
    {
        StoreClient storeClient = Client();
        if (storeClient != null && storeClient.interogationDialogue != null) { DialogUIManager.Instance.StartDialogue(storeClient.interogationDialogue); }
    }

    public void OnGlasseButtonClick()
    {
        StoreClient storeClient = Client();
        if (storeClient != null && storeClient.glasseDialogue != null) { DialogUIManager.Instance.StartDialogue(storeClient.glasseDialogue); }
    }

    // ---------------------------------------------------------------------------------------------------- Confirm panel

    public void OpenConfirmPanel()
    {
        if (frame == null) { return; }

        StoreClient storeClient = Client();
        if (storeClient == null) { return; }

        // Example: a total of 1200 against a budget of 1000 puts a difference of 200 in the
        // warning.
        int valueDifference = GetMultiSellValue() - storeClient.GetBudget();
        frame.confirmText.text = LocHelper.GetLocalizedUI("ui_nego_budget_warning", storeClient.GetBudget(), valueDifference);

        TabletUI.ClearChildren(frame.confirmButtonHost);
        // Two 200 wide buttons, centred.
        float confirmLeft = 57f;
        TabletUI.BigButton(frame, frame.confirmButtonHost, confirmLeft, 0f, LocHelper.GetLocalizedMainMenu("yes"), OnConfirmPanelYes, 200f);
        TabletUI.BigButton(frame, frame.confirmButtonHost, confirmLeft + 200f + 16f, 0f, LocHelper.GetLocalizedMainMenu("no"), OnConfirmPanelNo, 200f);

        frame.confirmRoot.SetActive(true);
        EmporiumAudioPlayer.Instance.audioButton1.Play();
    }

    public void OnConfirmPanelYes()
    {
        if (frame == null) { return; }

        // No client any more, so the panel just closes.
        if (PlayerStore.Instance.currentClientInstance == null) { frame.confirmRoot.SetActive(false); return; }
        // A client can start a shootout over this panel.
        if (IsTradeLocked()) { frame.confirmRoot.SetActive(false); return; }

        StoreClient storeClient = Client();
        // ignoreBudget lets this sale past the budget check the player has just confirmed.
        SellMultiple(GetSellableBackInvItems(storeClient), true);
        frame.confirmRoot.SetActive(false);
    }

    public void OnConfirmPanelNo()
    {
        if (frame == null) { return; }

        frame.confirmRoot.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton3.Play();
    }

    // ---------------------------------------------------------------------------------------------------- Barter arrows

    public void OnLeftArrowButtonClick()
    {
        CycleBarterOfferSet(-1);
    }

    public void OnRightArrowButtonClick()
    {
        CycleBarterOfferSet(1);
    }

    void CycleBarterOfferSet(int offset)
    {
        StoreClient storeClient = Client();
        if (storeClient == null) { return; }
        // Cycling needs offer sets and an introduced client, like the arrows shown in BuildBarter.
        if (storeClient.barterOffer == null || !storeClient.barterOffer.UseOfferSets()) { return; }
        if (!storeClient.isIntroduced) { return; }

        storeClient.barterOffer.ShowSetByOffset(offset);
        EmporiumAudioPlayer.Instance.audioButton1.Play();
        RefreshUI();
    }

    /// <summary>
    /// The page the window shows, resolved from the client's intent on every pass.
    /// </summary>
    private enum Mode
    {
        None,
        Buying,
        Selling,
        Barter,
        InfoDealer,
        GunOrder,
    }
}
