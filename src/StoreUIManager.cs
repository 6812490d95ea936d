using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// UI Handler For Storefront Scene
/// </summary>
public class StoreUIManager : MonoBehaviour
{

    public static StoreUIManager Instance { get; private set; }
    public float dialogSpeed = 1f;

    public List<Sprite> shootingWoundSprites = new List<Sprite>();
    public List<Sprite> shootingBodySprites = new List<Sprite>();

    [Header("Shooting animation timing")]
    public float woundFrameDuration = 0.06f;
    public float bodyFrameDuration  = 0.06f;
    public Color shotDarkenColor = new Color(57f/255f, 46f/255f, 60f/255f, 1f);

    // magnify: zoom factor applied on top the symmetric +-0.5 FOV margin
    public float magnifyZoomFactor = 2.0f;
    // y lifted to center the zoom on the papers rather than the vents
    public float magnifyZoomCameraY = 1.6f;
    [Header("Magnifying mode look/feel")]
    public float magnifyPanFactor = 0.08f;
    public float magnifyPanSmoothing = 8f;
    public float magnifyBreathAmplitudeX = 0.02f;
    public float magnifyBreathAmplitudeY = 0.035f;
    public float magnifyBreathFrequency = 0.22f;
    Vector3 magnifyPanCurrent = Vector3.zero;

    public GameObject darknessPanel;
    public StoreGlass StoreGlass;
    public StoreClientMono clientGameObject;
    public GameObject clientGameObjectParent;
    public GenericClientMono secGameObject;
    public GenericClientMono secGameObject2;
    public Vector2 defaultClientPosition;
    public GameObject backgroundBlocking;
    public Image blackscreen;
    public GameObject tutorialGroup;
    public GameObject closeShutterConfirmationPanel;
    public Sprite spriteGroup;

    int mouseLockFlag = 0;

    public GameObject controlHintOverlay;
    public Sprite pinkBubble;
    public Febucci.UI.TypewriterByCharacter clientTypewriter;
    public Febucci.UI.TypewriterByCharacter playerTypewriter;

    public DialogBubbleList dialogBubbleList;
    public GameOptionUIManager gameOptionUIManager;
    public EscapeUIManager escapeUIManager;

    public Canvas primaryCanvas;
    public Canvas secondaryCanvas;
    public Canvas additionalCanvas;

    public bool hoveringStoreUI = false;

    public GameObject paperUICanvasObject;

    public SpriteRenderer showcaseRenderer;

    public Sprite showcaseMedium;
    public Sprite showcaseLarge;

    public GameObject debugPanel;
    public TMPro.TextMeshProUGUI savingTMP;
    public StoreCreditDisplay storeCreditDisplay;
    public StoreCalendar storeCalendar;
    public GameObject clientCounter;
    public GameObject pcScreenObject;
    public TMPro.TextMeshProUGUI versionTMP;

    public GameObject mainCamera;
    public GameObject shootingCamera;
    public bool isShootingMode = false;
    int shootingModeSequence = 0;

    public GameObject arm;
    public SpriteRenderer muzzleFlash;

    public GameObject inventoryCanvas;
    public GameObject worldInteractCanvas;

    public GameObject body;
    public bool isShot = false;
    public StoreClientInstance shotClientInstance;

    public GameObject shootingUI;
    public SpriteRenderer shootingWoundRenderer;
    public SpriteRenderer shootingBodyRenderer;
    public GameObject shotgun;

    bool isTyping = false;
    public bool isReportedAug = false;

    public ConfirmPanelUIManager confirmPanelUIManager;
    public bool isAboutToStartMainDialog = false;
    public Sprite wall1;
    public Sprite wall2;
    public SpriteRenderer wallRenderer;

    public Sprite wire1;
    public Sprite wire2;
    public SpriteRenderer wireRenderer;

    public GameObject magnifyingScreen;
    // mirrors magnifyingScreen so binder labels stay matched (toggles with magnifyingScreen)
    public GameObject magnifyingScreenCollapsed;

    // Magnifying mode is a zoom, not a real camera cover, so isShootingMode stays false
    // (shooting UI already checks both flags).
    public bool isMagnifyingMode = false;
    float magnifyBaseOrthoSize;
    // original shootingCamera position, restored by ExitMagnifyingMode
    float magnifyBaseCameraX;
    float magnifyBaseCameraY;
    float magnifyBaseCameraZ;
    bool isMagnifyZoomedIn = false;
    public GameObject zoomUI;

    System.Action pendingSurvivedShot;
    public const int SURVIVED_SHOT_WOUND_FRAMES = 3;
    public const float SURVIVED_SHOT_HOLD = 0.6f;

    void Awake()
    {

        // Only this component is destroyed, not its GameObject, so other components on a duplicate
        // object stay alive and the first instance keeps the static slot.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        // a leaked pin-mode would hijack input with no visible cursor
        ItemPinHelper.ExitPinMode();

    }

    void Start()
    {
        // The scene's placement of the client parent becomes the resting position, so it must be
        // set in the scene before Start runs.
        defaultClientPosition = clientGameObjectParent.transform.localPosition;
        // The speed is applied once here; a later locale or dialogSpeed change takes effect only
        // when SetTypewriterSpeed is called again.
        SetTypewriterSpeed();
        tutorialGroup.SetActive(PlayerStore.Instance.tutorialEnable);
        versionTMP.text = "Game: " + PlayerStore.VERSION + "\nSave: " + PlayerStore.Instance.saveVersion;


        // Stamp every paper canvas panel with its focus stamp exactly once
        foreach (Transform child in paperUICanvasObject.transform)
        {
            if (child.GetComponent<PaperPanelFocusStamp>() == null)
            child.gameObject.AddComponent<PaperPanelFocusStamp>();
        }

    }

    void Update(){
        // pan the camera each frame while magnifying
        if (isMagnifyingMode)
        {
            // The magnify camera moves before input is read, so a zoom toggle pressed this frame
            // changes the camera on the next frame.
            UpdateMagnifyCamera();
        }

        if (gameOptionUIManager != null)
        {
            gameOptionUIManager.PollKeyCapture();
        }

        // These hotkeys and the block below are held back while typing so that letters typed into
        // a field don't fire actions; the back key further down is not gated this way.
        if (KeyBindHelper.GetKeyDown("control_hints") && !IsTyping())
        {
            ToggleControlHintOverlay();
        }

        if (KeyBindHelper.GetKeyDown("trash_item") && !IsTyping())
        {
            TryTrashHoveredItem();
        }

        // skip while typing a name, number, or console command
        if (!IsTyping())
        {
            ToolboxHelper.HandleHotkeys();
            MachineStorageCoordinator.HandleInput();
            HopperHelper.HandleInput();
            ItemPinHelper.HandleInput();
        }

        // These flags are read after the handlers above have run this frame, so an escape already
        // taken by a pin, machine storage, hopper or option key capture does not also close a
        // panel or open the escape menu.
        bool pinConsumedEscape = GameOptionUIManager.ConsumedEscapeThisFrame()
            || ItemPinHelper.ConsumedEscapeThisFrame();
        pinConsumedEscape = pinConsumedEscape || MachineStorageCoordinator.ConsumedEscapeThisFrame()
            || HopperHelper.ConsumedEscapeThisFrame();
        if (KeyBindHelper.GetBackDown() && !pinConsumedEscape)
        {
            ResolveEscape();
        }

        if (KeyBindHelper.GetKeyDown("advance_dialogue"))
        {
            // advancing is the first hint's completion condition
            if (TutorialUIManager.Instance != null)
            {
                TutorialUIManager.Instance.DismissAdvanceDialogHint();
            }
            // Both dialogue managers get the advance press; each is expected to ignore it when it
            // has nothing showing.
            DialogUIManager.Instance.OnAdvancePressed();
            DialoguePhoneUIManager.Instance.OnAdvancePressed();
        }

        // The dev-mode toggle exists only in non-production builds.
        if (Input.GetKeyDown("d") && !PlayerStore.Instance.isProduction && !IsTyping())
        {
            PlayerStore.Instance.devMode = !PlayerStore.Instance.devMode;
            Debug.Log("Dev Mode " + PlayerStore.Instance.devMode);
        }


        if (PlayerStore.Instance.devMode && !IsTyping())
        {
            if (Input.GetKeyDown("g")){
                WildNetworkUI.Open(true);
            }

            if (Input.GetKeyDown("h")){
                EmporiumEntry.Instance.DeselectDragItem(false);
            }
        }

        if (Input.GetKeyDown("f9") && DevTools.IsEnabled && !NewGameData.Instance.isShowcase)
        {
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                CustomUIDebugPanel.ToggleLegacyPanel();
            }
            else
            {
                CustomUIDebugPanel.Toggle();
            }
        }

        // Runs every frame, last, so hoveringStoreUI always reflects the pointer position of the
        // current frame.
        CheckRaycast();
    }

   

    // ctrl+Q on the store floor: trash the hovered free-standing item without grabbing it.
    void TryTrashHoveredItem()
    {
        if (PlayerStore.Instance.playerLocation != PlayerStore.PlayerLocation.IN_STORE)
        {
            return;
        }
        // ground-level Emporium only
        if (MapUIManager.Instance != null && MapUIManager.Instance.isOutside)
        {
            return;
        }
        var trashcan = EmporiumEntry.Instance != null ? EmporiumEntry.Instance.trashcan : null;
        if (trashcan == null)
        {
            return;
        }
        if (ItemMouseDragHandler.current != null && ItemMouseDragHandler.current.IsDraggingItem)
        {
            return;
        }
        // captured cross-canvas drag: root IsDraggingItem is false while one
        // is live, so gate on the static guard too
        if (UIDragHandler.isDraggingAnyUI)
        {
            return;
        }

        // Only a GameItem under the pointer counts; UI or empty space ends the attempt.
        var hovered = RenderHandler.RaycastElement<GameItem>(Input.mousePosition, null);
        if (hovered == null)
        {
            return;
        }
        // your own item only
        if (!GeneralHelper.IsItemOwned(hovered))
        {
            return;
        }
        // the can itself is not garbage; locked and consumable items must stay
        if (object.ReferenceEquals(hovered, trashcan))
        {
            return;
        }
        if (!hovered.MayRemove())
        {
            return;
        }
        if (hovered.MaxNumRemove() < 1)
        {
            return;
        }
        // The can only accepts items if its content window holds a GameInventory; otherwise
        // nothing happens.
        var trashInventory = trashcan.contentWindow?.child as GameInventory;
        if (trashInventory == null)
        {
            return;
        }

        // already sitting in the can: leave it be rather than pick it up
        if (object.ReferenceEquals(hovered.parentInventory, trashInventory))
        {
            return;
        }

        // Taken before the move because the transfer can change hovered.unitCount; comparing
        // against this snapshot tells whether any units went in.
        int unitsBefore = hovered.unitCount;

        // any absorption fires the trash-can sounds
        if (GraphUtils.TryAcceptAll(trashInventory, hovered, -1) < unitsBefore)
        {
            AudioManager.Instance.TryPlayOne(new string[] { hovered.soundDragEnd, hovered.soundDragStart });
        }
    }

    public void CheckRaycast()
    {
        Vector2 mousePosition = Input.mousePosition;
        PointerEventData pointerData = new PointerEventData(EventSystem.current) { position = mousePosition };

        // Order matters: the dock canvas gives the first verdict, then a tree node on the raised
        // window, and only then the three main canvases. The first positive match wins.
        int dockVerdict = DockCanvasVerdict(pointerData);
        if (dockVerdict != 0)
        {
            // +1 means hovering store UI and -1 means not; both end the check without testing the
            // canvases below.
            hoveringStoreUI = dockVerdict > 0;
        }
        else if (RaisedFloatingWindowHit(pointerData))
        {
            // A tree node on the raised window hides whatever store UI lies beneath it from this
            // check.
            hoveringStoreUI = false;
        }
        else if (PerformRaycastOnCanvas(primaryCanvas, pointerData)) hoveringStoreUI = true;
        else if (PerformRaycastOnCanvas(secondaryCanvas, pointerData)) hoveringStoreUI = true;
        else if (PerformRaycastOnCanvas(additionalCanvas, pointerData)) hoveringStoreUI = true;
        else hoveringStoreUI = false;
    }

    // Verdict on the dock canvas: +1 if the hit is a StoreUI window (station UI),
    // -1 if it is a tree node, 0 if neither, so a miss falls through to the
    // canvases beneath.
    int DockCanvasVerdict(PointerEventData pointerData)
    {
        // With no dock canvas or no raycaster the verdict is 0, which falls through to the other
        // canvases.
        Canvas dockCanvas = LetterboxManager.DockCanvas;
        if (dockCanvas == null)
        {
            return 0;
        }
        GraphicRaycaster raycaster = dockCanvas.GetComponent<GraphicRaycaster>();
        if (raycaster == null)
        {
            return 0;
        }
        List<RaycastResult> results = new List<RaycastResult>();
        raycaster.Raycast(pointerData, results);
        // Results are checked in raycast order and the first hit that is either kind decides.
        // Within one hit the StoreUI parent test comes first, so station content counts as store
        // UI even when it sits on a tree node.
        foreach (RaycastResult result in results)
        {
            // content inside a mounted station is a node child, but it is station UI.
            if (result.gameObject.GetComponentInParent<StoreUI>() != null)
            {
                return 1;
            }
            if (result.gameObject.GetComponent<TreeNodeRender>() != null)
            {
                return -1;
            }
        }
        return 0;
    }

    // a tree node on the raised floating window canvas under the pointer.
    bool RaisedFloatingWindowHit(PointerEventData pointerData)
    {
        Canvas raisedCanvas = UIFamilyLayer.RaisedCanvas;
        // An inactive raised canvas (shooting or magnifying mode turns it off) never blocks.
        if (raisedCanvas == null || !raisedCanvas.gameObject.activeInHierarchy)
        {
            return false;
        }
        GraphicRaycaster raycaster = raisedCanvas.GetComponent<GraphicRaycaster>();
        if (raycaster == null)
        {
            return false;
        }
        List<RaycastResult> results = new List<RaycastResult>();
        raycaster.Raycast(pointerData, results);
        foreach (RaycastResult result in results)
        {
            // a tree node over the raised window belongs to the tree
            if (result.gameObject.GetComponent<TreeNodeRender>() != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The canvas must be assigned; only a GraphicRaycaster missing from an assigned canvas is
    /// handled, and since this runs every frame, that case logs every frame.
    /// </summary>
    public bool PerformRaycastOnCanvas(Canvas canvas, PointerEventData pointerData)
    {
        // Get the GraphicRaycaster component attached to the Canvas
        GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
        if (raycaster == null)
        {
            Debug.LogError("No GraphicRaycaster found on the Canvas.");
            return false;
        }

        // Create a list to store hit results
        List<RaycastResult> results = new List<RaycastResult>();

        // Manually perform the raycast on this Canvas
        raycaster.Raycast(pointerData, results);

        // Check each result to see if it belongs to a StoreUI
        foreach (RaycastResult result in results)
        {
            // GetComponentInParent includes the hit object itself, so any element nested under a
            // StoreUI counts.
            if (result.gameObject.GetComponentInParent<StoreUI>() != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts at -1 so the very first escape is never mistaken for a repeat.
    /// </summary>
    int lastEscapeResolvedFrame = -1;

    // Returns true if it consumed the escape (closed or opened something).
    public bool ResolveEscape()
    {
        // Several escape handlers may run in the same frame; resolve at most once per frame
        // so stacked panels don't all close on a single press.
        if (lastEscapeResolvedFrame == Time.frameCount)
        {
            // A second call in the same frame still reports the escape as consumed, so a later
            // caller does not act on it too.
            return true;
        }
        lastEscapeResolvedFrame = Time.frameCount;

        // While the run summary is open, escape is swallowed and nothing closes.
        if (RunSummaryUI.IsOpen)
        {
            return true;
        }
        // Priority from here down: options, end of day, escape menu, wild network, map, then
        // overlay, item select, multi-select, drag, then the topmost panel or window. Only when
        // none of these applies does the escape menu open.
        if (gameOptionUIManager.IsOpen)
        {
            gameOptionUIManager.CloseUI();
            return true;
        }

        if (EndOfDayUIManager.Instance.IsOpen)
        {
            EndOfDayUIManager.Instance.CloseUI(true);
            return true;
        }

        if (escapeUIManager.menuPanel.activeSelf)
        {
            escapeUIManager.CloseEscapeMenu();
            return true;
        }

        if(WildNetworkUI.IsOpen){
            WildNetworkUI.Close();
            return true;
        }

        // the map has no close button of its own, so escape is how the player
        // leaves it: never while a transit is running, nor mid black-screen.
        if (TransitUI.IsOpen && MapUIManager.Instance != null)
        {
            bool inTransitBlackscreen = blackscreen != null && blackscreen.gameObject.activeSelf;
            if (!MapUIManager.Instance.IsInTransit && !inTransitBlackscreen)
            {
                // Escape is consumed even when the close is refused, so it never falls through to
                // open the escape menu over the map.
                MapUIManager.Instance.CloseUI(true);
            }
            return true;
        }

        if (OverlayHandler.current != null && OverlayHandler.current.Cancel())
        {
            return true;
        }

        if (ItemSelectHandler.current != null && ItemSelectHandler.current.Cancel())
        {
            return true;
        }

        if (ItemMultiSelectHandler.current != null && ItemMultiSelectHandler.current.Cancel())
        {
            return true;
        }

        if (ItemMouseDragHandler.current != null && ItemMouseDragHandler.current.Cancel())
        {
            return true;
        }

        // the topmost paper panel or movable window closes before the escape menu opens
        if (CloseTopmostEscapeTarget())
        {
            return true;
        }

        escapeUIManager.OpenEscapeMenu();

        // Always true, because opening the escape menu is the last fallback.
        return true;
    }

    // Closes the most recently focused paper panel, docked panel or movable world window.
    // Returns true if something was closed.
    bool CloseTopmostEscapeTarget()
    {
        // Only movable world windows are candidates; fixed ones are never closed by escape.
        PixelWindow topWorldWindow = null;
        foreach (PixelWindow window in WindowsHandler.current.visibleWindows)
        {
            if (!window.canMove)
            {
                continue;
            }
            // With >=, a later window in the list wins a tie in focusStamp.
            if (topWorldWindow == null || window.focusStamp >= topWorldWindow.focusStamp)
            {
                topWorldWindow = window;
            }
        }

        GameObject topPaperTarget = null;
        long topPaperStamp = -1;

        foreach (Transform child in paperUICanvasObject.transform)
        {
            if (!child.gameObject.activeSelf)
            {
                continue;
            }

            // Loose paper panels and docked panels are ranked together on the same stamp scale,
            // and the newest one wins.
            long stamp = PaperPanelFocusStamp.GetStamp(child.gameObject);
            if (topPaperTarget == null || stamp >= topPaperStamp)
            {
                topPaperTarget = child.gameObject;
                topPaperStamp = stamp;
            }
        }

        foreach (GameObject panel in UIDragHandler.GetActiveDockedPanels(paperUICanvasObject.transform))
        {
            long stamp = PaperPanelFocusStamp.GetStamp(panel);
            if (topPaperTarget == null || stamp >= topPaperStamp)
            {
                topPaperTarget = panel;
                topPaperStamp = stamp;
            }
        }

        if (topWorldWindow == null && topPaperTarget == null)
        {
            return false;
        }

        // A world window wins only with a strictly newer stamp, so on a tie the paper target
        // closes first.
        if (topPaperTarget == null || (topWorldWindow != null && topWorldWindow.focusStamp > topPaperStamp))
        {
            WindowsHandler.CloseWindow(topWorldWindow);
            return true;
        }

        // Negotiation and phone panels close through their managers so their own teardown runs;
        // any other target is simply deactivated.
        if (topPaperTarget == NegociationUIManager.Instance.uiObject)
        {
            NegociationUIManager.Instance.CloseUI();
        }
        else if (PhoneUIManager.Instance != null && topPaperTarget == PhoneUIManager.Instance.phonePanel)
        {
            PhoneUIManager.Instance.CloseUI();
        }
        else
        {
            topPaperTarget.SetActive(false);
        }
        return true;
    }

    /// <summary>
    /// Innate windows are the store's fixed windows plus the tooltip; they are left out of the
    /// count below. EmporiumEntry and the overlay handler must exist when this is called.
    /// </summary>
    public bool IsInnateWindow(PixelWindow window)
    {
        return window == EmporiumEntry.Instance.invWindow ||
                    window == EmporiumEntry.Instance.docInvWindow ||
                    window == EmporiumEntry.Instance.faucetWindow ||
                    window == EmporiumEntry.Instance.cassettePlayerWindow ||
                    window == EmporiumEntry.Instance.hiddenWindow ||
                    window == EmporiumEntry.Instance.backInvWindow ||
                    window == EmporiumEntry.Instance.drainInvWindow ||
                    window == EmporiumEntry.Instance.frontInvWindow ||
                    window == EmporiumEntry.Instance.showcaseWindow ||
                    window == EmporiumEntry.Instance.trashInvWindow ||
                    window == EmporiumEntry.Instance.responseWindow ||
                    window == EmporiumEntry.Instance.responseWindowClosable ||
                    window == EmporiumEntry.Instance.afterhourWindow ||
                    window == EmporiumEntry.Instance.hirelingWindow ||
                    window == EmporiumEntry.Instance.vendingMachineWindow ||
                    window == EmporiumEntry.Instance.vendingFountainWindow ||
                    window == OverlayHandler.current.GetTooltipWindow();
    }

    public int GetNonInnateWindowCount()
    {
        int count = 0;
        foreach (PixelWindow window in WindowsHandler.current.visibleWindows)
        {
            if(!IsInnateWindow(window)){
                count++;
            }
        }
        return count;
    }

    public void SetTypewriterSpeed()
    {
        // dialogSpeed 1 with a Korean locale gives 1 × 0.35 = 0.35.
        float speed = dialogSpeed * GetLocaleSpeedMultiplier();
        clientTypewriter.SetTypewriterSpeed(speed);
        playerTypewriter.SetTypewriterSpeed(speed);
    }

    // CJK languages carry more meaning per glyph than Latin text at the same reading pace,
    // so the dialogue typewriter runs slower there for a comfortable reveal rate.
    static float GetLocaleSpeedMultiplier()
    {
        // With no locale selected yet, this falls back to the non-CJK rate.
        string code = LocalizationSettings.SelectedLocale != null
            ? LocalizationSettings.SelectedLocale.Identifier.Code : "en";
        // Only these exact codes match; any other code, including other regional variants, runs at
        // the full rate.
        if (code == "ko" || code == "ja" || code == "zh" || code == "zh-Hans")
        {
            return 0.35f;
        }
        return 1f;
    }

    public void QueueClientArriveAnimation()
    {
        Debug.Log("Arriving");
        // Arrival starts from a clean state: the arrest and shootout flags from a previous
        // customer are cleared before the new flag goes up.
        PlayerStore.Instance.isClientArrived = false;
        PlayerStore.Instance.isClientBeingArrested = false;
        PlayerStore.Instance.isHandlingShootout = false;
        PlayerStore.Instance.ClientFlagUp();

        // The client object is activated before the approach starts, so the approach plays on a
        // visible object.
        DisplayClient();

        clientGameObject.StartApprochingStore();
    }

    public void QueueClientLeaveAnimation(bool right = false)
    {
        if (right)
        {
            clientGameObject.StartLeavingStoreRight();
        }
        else
        {
            clientGameObject.StartLeavingStore();
        }
    }

    public void OnClientStartLeaving(bool right = false, bool animate = true)
    {
        Debug.Log("Leaving");
        // the flag goes up only if the client actually arrived
        if (PlayerStore.Instance.isClientArrived)
        {
            PlayerStore.Instance.ClientFlagUp();
        }
        PlayerStore.Instance.isClientBeingArrested = false;
        // After a shot the shootout flag stays set, because the guard's shootout visit still has
        // to play out.
        if (!Instance.isShot)
        {
            PlayerStore.Instance.isHandlingShootout = false;
        }
        StoreSecButton.Instance.ResetLight();
        // A shot client leaves shooting mode through the body-fall path instead, so only an unshot
        // exit lowers the arm here.
        if (isShootingMode && !isShot)
        {
            ExitShootingMode();
        }
        // Without the animation (the player is away from the store) the client just goes.
        if (animate) QueueClientLeaveAnimation(right);
    }

    public void DisplayClient()
    {
        Debug.Log("Displaying Client");
        clientGameObject.gameObject.SetActive(true);
    }

    public void HideClient()
    {
        Debug.Log("Hiding Client");
        clientGameObject.gameObject.SetActive(false);
    }

    public void OpenDebtsUI()
    {
    }

    public void OpenServiceUI()
    {
    }

    public void OpenTabletUI()
    {
    }


    public void OnNextClientArrived()
    {
        StoreClientInstance client = PlayerStore.Instance.currentClientInstance;
        if (client == null)
        {
            // a queued bell can be overtaken: an event or an end of day sweeps the live
            // customer away while its bell coroutine is still waiting out the shot delay,
            // so the null check has to sit before anything below reads the client
            Debug.Log("OnNextClientArrived with no customer, ignoring");
            return;
        }

        // OnArrival runs before the criminal visit is recorded and before the delayed dialogue
        // starts.
        if (client.GetClientBlueprint().OnArrival != null)
        {
            client.GetClientBlueprint().OnArrival();
        }

        Debug.Log(client.GetClientBlueprint().identifier + " " + client.GetClientBlueprint().clientIntent);




        PlayerStore.Instance.OnCriminalVisit(client.GetClientBlueprint());
        PlayerStore.Instance.RefreshCounterItem();
        // Stays true for the 0.25 s gap until the delayed block ends, including the early exit
        // when the client is gone.
        isAboutToStartMainDialog = true;
        StartCoroutine(MetaHelper.WaitAndDo(0.25f, () => {

            // an event or the end of day sweep can clear the client while this wait ticks
            // down, which would leave the main dialogue playing over an empty store
            if (PlayerStore.Instance.currentClientInstance == null)
            {
                isAboutToStartMainDialog = false;
                return;
            }

            // The blueprint comes from the client captured at arrival, not from whoever is current
            // when the delay ends.
            var storeClient = client.GetClientBlueprint();
            if (storeClient.mainDialogue != null)
            {
                storeClient.mainDialogue.isMainDialog = true;
                RecorderUIManager.Instance.AddSeperator();
                ModSourceHelper.RecordClientSource(storeClient);
            }


            if (storeClient.mainDialogue != null)
            {

                if (storeClient.clientIntent == StoreClient.ClientIntent.DIALOGUE)
                {
                    storeClient.StartMainDialogue();
                }
                else if (client.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.SELL)
                {
                    storeClient.StartMainDialogue();
                }
                else if (storeClient.clientIntent == StoreClient.ClientIntent.BUY)
                {
                    storeClient.StartMainDialogue();
                }
                else if (storeClient.clientIntent == StoreClient.ClientIntent.INSPECTION)
                {
                    storeClient.StartMainDialogue();
                }
                else
                {
                    storeClient.StartMainDialogue();
                }

            }

            isAboutToStartMainDialog = false;
        }));



        // The back inventory gets the buying feature at once, not after the 0.25 s delay.
        foreach (var backInvItem in EmporiumEntry.Instance.backInvinvElement.childItems)
        {
            backInvItem.AddClientItemBuyingFeature();
        }
    }

    public void EnableBackingBlock()
    {
        backgroundBlocking.gameObject.SetActive(true);
    }

    public void DisableBackingBlock()
    {
        backgroundBlocking.gameObject.SetActive(false);
    }

    public void StartBlackscreenSequence(bool playFullSequence = true, Action actionDuringBlack = null, Action actionAfterBlack = null, float waitTime = 0.25f, float sequenceTime = 0.2f)
    {
        StartCoroutine(BlackScreenSequence(playFullSequence, actionDuringBlack, actionAfterBlack, waitTime, sequenceTime));
    }

    private IEnumerator BlackScreenSequence(bool playFullSequence = true, Action actionDuringBlack = null, Action actionAfterBlack = null, float waitTime = 0.25f, float sequenceTime = 0.2f)
    {
        // The screen is shown at alpha 0 and fades up over sequenceTime; at 60 fps a sequenceTime
        // of 0.2 is about 12 frames. A sequenceTime of zero or less skips the fade, so the
        // callback runs with the screen still transparent.
        blackscreen.gameObject.SetActive(true);
        // The fade uses this dark tint, not pure black; only game over forces true black.
        Color color = new Color(41f/255f, 34f/255f, 52f/255f, 0f);
        blackscreen.color = color;
        float counter = 0;
        while (counter < sequenceTime)
        {
            counter += Time.deltaTime;
            color.a = Mathf.Clamp01(counter / sequenceTime);
            blackscreen.color = color;

            yield return null;
        }

        // isolate the callback: a throw here would abort the sequence before the screen
        // fades back in, freezing the game on a permanent black screen

        try
        {
            // This callback runs while the screen is fully covered, which is why camera and canvas
            // swaps are made here.
            actionDuringBlack?.Invoke();
        }
        catch (System.Exception e)
        {
            Debug.LogError("[BlackScreenSequence] actionDuringBlack threw, continuing sequence: " + e);
        }
        // Without the full sequence the screen stays up at full cover and actionAfterBlack is
        // never invoked; FinishBlackscreenSequence is the call that fades it out.
        if (playFullSequence)
        {
            yield return new WaitForSeconds(waitTime);

            if (GameOverUIManager.Instance != null && GameOverUIManager.Instance.IsShowing)
            {
                // During game over the screen stays up and opaque, and it is never deactivated
                // here.
                blackscreen.color = Color.black;
            }
            else
            {
                counter = 0;
                while (counter < sequenceTime)
                {
                    counter += Time.deltaTime;
                    color.a = Mathf.Clamp01(1 - (counter / sequenceTime));
                    blackscreen.color = color;

                    yield return null;
                }

                blackscreen.gameObject.SetActive(false);
            }

            try
            {
                actionAfterBlack?.Invoke();
            }
            catch (System.Exception e)
            {
                Debug.LogError("[BlackScreenSequence] actionAfterBlack threw: " + e);
            }
        }
    }


    public void FinishBlackscreenSequence(bool fast = false)
    {
        StartCoroutine(PlayerFinishBlackScreenSequence(fast));
    }

    private IEnumerator PlayerFinishBlackScreenSequence(bool fast)
    {
        Debug.Log("Starting");
        // 100 steps of 0.01 take alpha from 1 to 0. Each wait of 0.002 s lasts at least one frame,
        // so the fade takes about 100 frames, roughly 1.7 s at 60 fps, plus the 0.5 s hold unless
        // fast.
        int counter = 100;
        Color color = new Color(0, 0, 0, 1);
        blackscreen.color = color;

        blackscreen.gameObject.SetActive(true);
        if (!fast)
        {
            yield return new WaitForSeconds(0.5f);
        }

        while (counter > 75)
        {
            color.a -= 0.01f;
            blackscreen.color = color;
            yield return new WaitForSeconds(0.002f);

            counter--;
        }

        while (counter > 0)
        {
            color.a -= 0.01f;
            blackscreen.color = color;
            yield return new WaitForSeconds(0.002f);

            counter--;
        }


        blackscreen.gameObject.SetActive(false);
    }

    public void CloseAllUI()
    {
        NotebookUIManager.Instance.CloseUI();
        NewsUIManager.Instance.CloseUI();
        NegociationUIManager.Instance.CloseUI();

    }

    public void IncrementMouseFlag()
    {
        // This is a counter, not a switch: nested callers each increment, and the cursor stays
        // locked until every one of them has decremented.
        mouseLockFlag++;
        OnMouseFlagChanged();
    }

    public void DecrementMouseFlag()
    {
        mouseLockFlag--;
        OnMouseFlagChanged();
    }

    public void OnMouseFlagChanged()
    {
        // A count of zero or less shows the cursor, so an extra decrement leaves it visible but
        // makes the next increment cancel out without locking.
        if (mouseLockFlag > 0)
        {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
    }
    public void ToggleControlHintOverlay()
    {
        if (controlHintOverlay.activeSelf)
        {
            controlHintOverlay.SetActive(false);
            // Only closing the overlay notifies the tutorial; opening it does not count as a hint
            // being handled.
            TutorialUIManager.Instance.OnHintClosed();
        }
        else
        {
            controlHintOverlay.SetActive(true);
        }
    }

    public void OnDisplayCaseUpgradeI()
    {
        showcaseRenderer.sprite = showcaseMedium;
    }

    public void OnDisplayCaseUpgradeII()
    {
        showcaseRenderer.sprite = showcaseLarge;
    }

    /// <summary>
    /// Start arrest sequence: sec arrives after successful zip
    /// </summary>
    public void StartArrestSequence(float delayBeforeSecArrive = 0f)
    {
        // OnGenericArrived reads this flag to choose the arrest dialogue over the shootout one.
        PlayerStore.Instance.isClientBeingArrested = true;

        // one flag for the customer being arrested, one for the sec visit;
        // OnGenericLeft puts both down when the sec leaves
        PlayerStore.Instance.ClientFlagUp();

        PlayerStore.Instance.ClientFlagUp();

        // A zero or negative delay sends both guards in the same frame.
        if (delayBeforeSecArrive <= 0f)
        {
            secGameObject.StartArrive();
            secGameObject2.StartArrive();
        }
        else
        {
            // there is some delay for sec ringing in some cases
            StartCoroutine(MetaHelper.WaitAndDo(delayBeforeSecArrive, () =>
            {
                secGameObject.StartArrive();
                secGameObject2.StartArrive();
            }));
        }
    }
    /// <summary>
    /// Start shootout sequence: sec arrives immediately
    /// </summary>
    public void StartShootoutSequence()
    {
        // Only the first guard comes in for a shootout, but two flags still go up, matching the
        // two that OnGenericLeft lowers.
        PlayerStore.Instance.isHandlingShootout = true;

        PlayerStore.Instance.ClientFlagUp();
        PlayerStore.Instance.ClientFlagUp();

        // Sec has to come in right away
        secGameObject.StartArrive();
    }


    public void OnArrestDialoguePlayed()
    {
        // The client is dismissed before the guards leave, so StartLeaveSec logs the state after
        // the dismissal.
        PlayerStore.Instance.DismissCurrentClient(false, false, true); //client will be destroyed while sec dialogue is playing. Sec will walk out dragging the client out of store.
        StartLeaveSec();
    }

    public void StartLeaveSec()
    {
        Debug.Log("[StoreUIManager] StartLeaveSec arrested=" + PlayerStore.Instance.isClientBeingArrested + " shootout=" + PlayerStore.Instance.isHandlingShootout + " client=" + (PlayerStore.Instance.currentClientInstance != null ? PlayerStore.Instance.currentClientInstance.GetClientBlueprint().identifier : "none"));
        // Shot state is cleared as the guards leave, which lets CanShoot allow a shot at the next
        // client.
        Instance.isShot = false;
        Instance.shotClientInstance = null;
        PlayerStore.Instance.isHandlingShootout = false;
        DialogUIManager.Instance.isSecMonologuePlaying = false;

        secGameObject.StartLeave();
        secGameObject2.StartLeave();
    }

    // clears an arrest state that was left behind (sec still on screen, shutter closed
    // or the arrest flag still set) and reopens the store
    public void ClearArrestState()
    {
        // Nothing leaked means nothing to do; any one of these signs triggers the full reset.
        if (!PlayerStore.Instance.isClientBeingArrested
            && !secGameObject.gameObject.activeSelf
            && !secGameObject2.gameObject.activeSelf
            && !StoreGlass.IsClosed)
        {
            return;
        }
        Debug.Log("<color=red>Arrest state leaked into the night, clearing it</color>");
        PlayerStore.Instance.isClientBeingArrested = false;
        PlayerStore.Instance.isHandlingShootout = false;
        PlayerStore.Instance.onSecAlarmLeftAction = null;
        DialogUIManager.Instance.isSecMonologuePlaying = false;
        isReportedAug = false;
        isShot = false;
        shotClientInstance = null;
        // A pending survivor answer is dropped too, so it cannot fire into the next day.
        pendingSurvivedShot = null;
        DialogUIManager.Instance.ClearPausedConversation();
        secGameObject.gameObject.SetActive(false);
        secGameObject2.gameObject.SetActive(false);
        StoreGlass.OpenGlassDoor();
        // The bell lock is zeroed outright, not decremented, because leaked holders can't be
        // matched up one by one.
        PlayerStore.Instance.lockNextBellFlag = 0;
    }

    public void OnGenericArrived(string id)
    {
        if (id.Equals("SEC"))
        {
            // Shootout takes precedence over an aug report and an arrest; the shoot result picks
            // the guard's line.
            if (PlayerStore.Instance.isHandlingShootout)
            {
                DialogUIManager.Instance.isSecMonologuePlaying = true;
                int shootResult = AugHelper.GetShootResult();
                DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecShootoutDialog(shootResult), false);
            }
            else
            {
                bool isWanted = false;
                if(isReportedAug)
                {
                    // Cleared before the dialogue starts, so a refused monologue is not retried at
                    // the next guard arrival.
                    isReportedAug = false;
                    DialogUIManager.Instance.isSecMonologuePlaying = true;
                    if (!DialogUIManager.Instance.StartDialogue(StoreClientDialogList.SecAugDialog(), true))
                    {
                        // the dialogue was refused, so the sec leaves right away
                        // instead of standing on screen with nothing to say
                        Debug.Log("Sec aug monologue refused, leaving immediately");
                        StartLeaveSec();
                        // The arrest flag is dropped after StartLeaveSec, which logs it while it
                        // is still set.
                        PlayerStore.Instance.isClientBeingArrested = false;
                    }
                }
                else
                {

                    if (PlayerStore.Instance.currentClientInstance != null)
                    {
                        isWanted = PlayerStore.Instance.currentClientInstance.GetClientBlueprint().IsWanted();
                    }
                    else
                    {
                        Debug.Log("No customer found during arrest!");
                        StartLeaveSec();

                        return;
                    }


                    // The customer's dialogue and choices are cleared first so the arrest lines
                    // don't queue behind them.
                    DialogUIManager.Instance.InterruptDialog();
                    DialogUIManager.Instance.HideChoiceBubble();

                    Debug.Log("Starting Arrest Dialogue");

                    // A blueprint's own arrest dialogue replaces both default lines, whether or
                    // not the client is wanted.
                    if(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().customOnArrestDialogue != null){
                        DialogUIManager.Instance.StartDialogue(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().customOnArrestDialogue);
                    }else{
                        if (isWanted)
                        {
                            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.ClientArrestDialogCriminal());
                        }
                        else
                        {
                            DialogUIManager.Instance.StartDialogue(StoreClientDialogList.ClientArrestDialog());
                        }
                    }
                }
            }
        }
    }

    public void OnGenericLeft(string id)
    {
        if (id.Equals("SEC"))
        {
            // both flags raised when the sec was called go down again
            PlayerStore.Instance.ClientFlagDown();
            PlayerStore.Instance.ClientFlagDown();
            // The shutter reopens on every guard exit, arrest or shootout.
            Instance.StoreGlass.OpenGlassDoor(); //sec Open Shutter
            if (PlayerStore.Instance.onSecAlarmLeftAction != null)
            {
                Debug.Log("Executing onSecAlarmLeftAction");
                // The action runs once and the slot is cleared afterwards, so an action stored
                // into the slot while it runs is cleared as well.
                PlayerStore.Instance.onSecAlarmLeftAction();
                PlayerStore.Instance.onSecAlarmLeftAction = null;
            }
        }
    }

    public void OnPowerOff()
    {
    }

    public void OnPowerOn()
    {
    }

    public void CloseUI(string identifier)
    {
        // A null or empty identifier is ignored silently; an unknown one logs an error and closes
        // nothing.
        if (identifier != null && !identifier.Equals(""))
        {
            if (identifier.Equals("network_upgrade"))
            {
                WildUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("aquascan"))
            {
                WaterScannerUIManager.Instance.Close();
            }
            else if (identifier.Equals("chem_scanner"))
            {
                ChemScannerUIManager.Instance.Close();
            }
            else if (identifier.Equals("reputation"))
            {
                ReputationUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("adv_calendar"))
            {
                AdvCalendarUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("labeler_blue"))
            {
                LabelerBlueUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("wanted_paper"))
            {
                PaperUIManager.Instance.CloseWantedPaper();
            }
            else if (identifier.Equals("security_record"))
            {
                RecorderUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("aug_guide"))
            {
                PaperUIManager.Instance.CloseAugIdGuide();
            }
            else if (identifier.Equals("multi_page"))
            {
                MultiPageUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("negociation_ui"))
            {
                NegociationUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("mentor_note"))
            {
                PaperUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("recorder_ui"))
            {
                RecorderUIManager.Instance.CloseUI();
            }
            else if (identifier.Equals("cig_guide"))
            {
                PaperUIManager.Instance.CloseCigaretteGuide();
            }
            else if (identifier.Equals("injector_guide"))
            {
                PaperUIManager.Instance.CloseInjectorGuide();
            }
            else if (identifier.Equals("stamp_guide"))
            {
                PaperUIManager.Instance.CloseStampGuide();
            }
            else if (identifier.Equals("exchange_ui"))
            {
                ExchangeUIManager.Instance.ClosePanel();

            }
            else if (identifier.Equals("newspaper_ui"))
            {
                NewsUIManager.Instance.CloseUI();

            }
            else if (identifier.Equals("joe_card"))
            {
                if (PaperUIManager.Instance != null)
                {
                    PaperUIManager.Instance.OnJoeCardClosed();
                }
            }
            else
            {
                Debug.LogError("StoreUIManager: CloseUI called with unknown identifier: " + identifier);
            }
        }
    }

    public void RunMorningDialogue()
    {
        StartCoroutine(MetaHelper.WaitAndDo(2f, () =>
        {
            // The client is read when the 2 s wait ends, not when this is called, so a client must
            // still be current then.
            DialogUIManager.Instance.StartDialogue(PlayerStore.Instance.currentClientInstance.GetClientBlueprint().mainDialogue);
        }));

    }

    public void Notify(string message, string color = "default"){
        ReputationUIManager.Instance.Notify(message, color);
    }

    public void TriggerBombing(string ending = "bombed")
    {
        // a queued customer must not win the bell race and dodge the bombing
        PlayerStore.Instance.callNextWhenPossible = false;
        // This flag and the shutter lock below are not released here; the game over after the
        // countdown ends the run.
        PlayerStore.Instance.ClientFlagUp();

        // Pause door opening and closing
        PlayerStore.Instance.lockShutterButtonFlag++;

        AudioManager.Instance.Play2("countdown");
        // 4.5 s is the wait between the countdown sound and the game over with the explosion.
        StartCoroutine(MetaHelper.WaitAndDo(4.5f, () =>
        {
            PlayerStore.Instance.ExecuteGameOver(ending);
            AudioManager.Instance.Play2("explosionDebris");
        }));
    }

    public void ResetClientPosition()
    {
    }

    public void SetClientPositionToDrJackson()
    {
    }

    public void EnterShootingMode()
    {
        // A player might call this multiple times in a quick burst
        if (PlayerStore.Instance.currentClientInstance == null)
        {
            return;
        }

        // Each entry gets a ticket; the after-fade reaction below runs only if no newer enter or
        // exit has bumped the counter since.
        int sequence = ++shootingModeSequence;

        //Moves camera quickly to the arm scene
        Instance.StartBlackscreenSequence(true, () =>
        {
            //Instantaneous
            Instance.clientGameObject.SetImmediatlyArrive(); //client will be idle animating

            mainCamera.SetActive(false);
            shootingCamera.SetActive(true);
            isShootingMode = true;

            arm.SetActive(true);


            // Inventory, raised, world and paper canvases go off under cover of black, and
            // ExitShootingMode restores all four.
            inventoryCanvas.SetActive(false);
            UIFamilyLayer.SetRaisedCanvasActive(false);
            worldInteractCanvas.SetActive(false);
            paperUICanvasObject.gameObject.SetActive(false);

            // Entering clears any shot state and wound visuals left from a previous shot and
            // restores the client's normal tint.
            isShot = false;
            shootingWoundRenderer.gameObject.SetActive(false);
            shootingBodyRenderer.gameObject.SetActive(false);
            body.gameObject.SetActive(false);
            clientGameObject.image.color = Color.white;

            DialogUIManager.Instance.SetShootingMode();

            // a holster clearance holds the customer's conversation until the arm drops,
            // so pause the conversation instead of interrupting it
            StoreClient holsterClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
            if (holsterClient != null && holsterClient.holsterResumesDialogue)
            {
                DialogUIManager.Instance.PauseConversation();
            }
            else
            {
                DialogUIManager.Instance.InterruptDialog(); //client talking shooting
                DialogUIManager.Instance.RemoveCustomerDialogue();
            }

            AudioManager.Instance.Play2("shotgun_pump");
        }, () =>
        {
            // react only if this is still the latest entry and the arm is still raised
            if (sequence != shootingModeSequence || !isShootingMode)
            {
                return;
            }
            shootingUI.SetActive(true);

            // The unholster reaction waits for the fade to finish, so it never plays behind the
            // black screen.
            DialogUIManager.Instance.StartDialogue(AugHelper.GetClientReactionUnholster());
        }, 0.25f, 0.1f);
    }

    public void ExitShootingMode()
    {
        // bumping the counter lets the newest press win; a pending entry
        // sequence bows out before reacting
        shootingModeSequence++;
        Instance.StartBlackscreenSequence(true, () =>
        {
            // Any open negotiation is closed as the arm lowers.
            NegociationUIManager.Instance.CloseUI();

            mainCamera.SetActive(true);
            shootingCamera.SetActive(false);
            isShootingMode = false;

            arm.SetActive(false);


            inventoryCanvas.SetActive(true);
            UIFamilyLayer.SetRaisedCanvasActive(true);
            worldInteractCanvas.SetActive(true);
            paperUICanvasObject.gameObject.SetActive(true);

            DialogUIManager.Instance.SetNormalMode();

            shootingUI.SetActive(false);
            shootingWoundRenderer.gameObject.SetActive(false);
            // A shot client keeps its darkened tint and is not dismissed here; the body-fall and
            // shootout path deals with it.
            if (!isShot)
            {
                clientGameObject.image.color = Color.white;
            }

            AudioManager.Instance.Play2("shotgun_cock");

            // a holster clearance paused its dialogue; resume it once the arm is down.
            // A survivor's follow-up is pending and must not be clobbered by the paused original
            if (!isShot)
            {
                StoreClient holsterClient = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
                bool holsterResumes = holsterClient != null && holsterClient.holsterResumesDialogue;
                // ResumeConversation is only attempted when no survivor answer is pending, because
                // && stops at the first false test. The client is dismissed only when nothing
                // resumed and the client isn't a holster-resume type.
                if (pendingSurvivedShot == null
                    && !DialogUIManager.Instance.ResumeConversation()
                    && !holsterResumes)
                {
                    PlayerStore.Instance.DismissCurrentClient(true, true, true); // client already leaving
                }
            }
        }, () =>
        {
            //Do nothing
        }, 0.25f, 0.1f);
    }

    // MAGNIFYING MODE: a zoom, not a real camera cover, so isShootingMode stays false.

    public void EnterMagnifyingMode()
    {
        // Magnify and shooting share shootingCamera, so neither may start while the other is
        // active.
        if (isMagnifyingMode || isShootingMode)
        {
            return;
        }

        if (PlayerStore.Instance.currentClientInstance == null)
        {
            return;
        }

        Instance.StartBlackscreenSequence(true, () =>
        {
            Instance.clientGameObject.SetImmediatlyArrive();

            mainCamera.SetActive(false);
            shootingCamera.SetActive(true);
            isMagnifyingMode = true;

            // Unlike shooting mode, the paper canvas stays up while magnifying.
            inventoryCanvas.SetActive(false);
            UIFamilyLayer.SetRaisedCanvasActive(false);
            worldInteractCanvas.SetActive(false);

            magnifyingScreen.SetActive(true);
            magnifyingScreenCollapsed.SetActive(false);

            // snapshot the base orthosize once; zooming toggles between this and a scaled copy
            magnifyBaseOrthoSize = LetterboxManager.GetIntendedOrthographicSize(shootingCamera.GetComponent<Camera>());
            // snapshot the base position too: the breath keeps moving the camera after the
            // blackscreen ends, so later zoom toggles would otherwise accumulate the offset
            magnifyBaseCameraX = shootingCamera.transform.position.x;
            magnifyBaseCameraY = shootingCamera.transform.position.y;
            magnifyBaseCameraZ = shootingCamera.transform.position.z;
            magnifyPanCurrent = Vector3.zero;
            isMagnifyZoomedIn = false;
            zoomUI.SetActive(true);

            AudioManager.Instance.Play2("click_vintage");

            DialogUIManager.Instance.SetShootingMode();
        }, () =>
        {
            //Do nothing
        }, 0.25f, 0.1f);
    }

    public void ExitMagnifyingMode()
    {
        if (!isMagnifyingMode)
        {
            return;
        }

        Instance.StartBlackscreenSequence(true, () =>
        {
            mainCamera.SetActive(true);
            shootingCamera.SetActive(false);
            isMagnifyingMode = false;

            inventoryCanvas.SetActive(true);
            UIFamilyLayer.SetRaisedCanvasActive(true);
            worldInteractCanvas.SetActive(true);

            magnifyingScreen.SetActive(false);
            magnifyingScreenCollapsed.SetActive(true);

            // Restores the snapshot even when zoomed in, so the next entry starts unzoomed.
            LetterboxManager.SetIntendedOrthographicSize(shootingCamera.GetComponent<Camera>(), magnifyBaseOrthoSize);
            // restore the center snapshotted at enter: the y zoom and the last frame
            // of the breath would otherwise linger
            shootingCamera.transform.position = new Vector3(magnifyBaseCameraX, magnifyBaseCameraY, magnifyBaseCameraZ);
            magnifyPanCurrent = Vector3.zero;
            isMagnifyZoomedIn = false;

            zoomUI.SetActive(false);

            // symmetric inverse of enter's click
            AudioManager.Instance.Play2("click_vintage");

            DialogUIManager.Instance.SetNormalMode();
        }, () =>
        {
            //Do nothing
        }, 0.25f, 0.1f);
    }

    // instant (no transition) depth change by the scale of the zoom factor
    public void ToggleMagnifyZoom()
    {
        if (!isMagnifyingMode)
        {
            return;
        }

        isMagnifyZoomedIn = !isMagnifyZoomedIn;
        // magnifyZoomFactor must be above zero; with a base size of 5 and a factor of 2, zoomed in
        // is 2.5.
        LetterboxManager.SetIntendedOrthographicSize(
            shootingCamera.GetComponent<Camera>(),
            isMagnifyZoomedIn ? magnifyBaseOrthoSize / magnifyZoomFactor : magnifyBaseOrthoSize);

        AudioManager.Instance.Play2("click_vintage");
    }

    // mouse parallax over the paper plus a slow breathing sway
    void UpdateMagnifyCamera()
    {
        Camera cam = shootingCamera.GetComponent<Camera>();

        // Zoomed in, y is the fixed magnifyZoomCameraY, not an offset from the entry position.
        float baseY = isMagnifyZoomedIn ? magnifyZoomCameraY : magnifyBaseCameraY;

        // normalized mouse inside the game area, clamped to -1..1
        float nx = Mathf.Clamp((Input.mousePosition.x - LetterboxManager.GameAreaX) / LetterboxManager.GameAreaWidth * 2f - 1f, -1f, 1f);
        float ny = Mathf.Clamp((Input.mousePosition.y - LetterboxManager.GameAreaY) / LetterboxManager.GameAreaHeight * 2f - 1f, -1f, 1f);

        // reread every frame so the pan range follows the current zoom
        float size = cam.orthographicSize;
        // With size 5 and a 16:9 aspect, halfWidth is about 8.89, so a pan factor of 0.08 allows
        // about ±0.71 in x and ±0.4 in y.
        float halfWidth = size * cam.aspect;

        Vector3 target = new Vector3(nx * halfWidth * magnifyPanFactor, ny * size * magnifyPanFactor, 0f);
        // 1 − e^(−k·dt) keeps the smoothing independent of frame rate; with k = 8 at 60 fps about
        // 12.5% of the remaining gap closes each frame.
        magnifyPanCurrent = Vector3.Lerp(magnifyPanCurrent, target, 1f - Mathf.Exp(-magnifyPanSmoothing * Time.deltaTime));

        // the pan smooths, the sine breath adds on top so it never freezes
        // when the mouse stops; sine-paired x/y for a slow Lissajous sway
        float phase = Time.time * magnifyBreathFrequency * Mathf.PI * 2f;
        float breathX = Mathf.Sin(phase * 0.7f) * magnifyBreathAmplitudeX;
        float breathY = Mathf.Sin(phase) * magnifyBreathAmplitudeY;

        // Z stays pinned to enter's snapshot
        shootingCamera.transform.position = new Vector3(
            magnifyBaseCameraX + magnifyPanCurrent.x + breathX,
            baseY + magnifyPanCurrent.y + breathY,
            magnifyBaseCameraZ
        );
    }


    public void Shoot()
    {
        Arm arm = this.arm.GetComponent<Arm>();
        arm.TriggerMuzzleFlash();
        arm.TriggerRecoil();


        // a client that survives the shot takes its own path
        StoreClient shootBlueprint = PlayerStore.Instance.currentClientInstance?.GetClientBlueprint();
        // The survivor path returns before isShot is set; CanShoot blocks a second shot through
        // pendingSurvivedShot instead.
        if (shootBlueprint != null && shootBlueprint.survivesShot)
        {
            ShootSurvivor(shootBlueprint);
            return;
        }

        // a mid dialogue shot must not let the conversation resume after the lower
        DialogUIManager.Instance.ClearPausedConversation();
        DialogUIManager.Instance.InterruptDialog();
        isShot = true;
        // Falls back to the last visited client when no client is current, so a shot at a client
        // already leaving still has an instance recorded.
        shotClientInstance = PlayerStore.Instance.currentClientInstance ?? PlayerStore.Instance.lastVisitedClient;
        // pending feedback for the shot client is cancelled
        if (shotClientInstance != null)
        {
            ChemicalFeedbackHelper.CancelFeedbackForShotClient(shotClientInstance.GetClientBlueprint().identifier);
        }
        // Items the player doesn't own are removed from the table once the client is shot.
        PlayerStore.Instance.RemoveNotOwnedItemFromTable();

        InspectionUIManager.Instance.CloseConfrontPanel();

        AudioManager.Instance.Play2("shotgun_fire");
        shootingUI.SetActive(false);

        AchievementTracker.Instance.CheckAugHunter();

        // The wound, then the body fall, then the arm lowering and the guard's shootout visit all
        // follow from this coroutine.
        StartCoroutine(WoundAnimationRoutine());
    }

    private IEnumerator WoundAnimationRoutine()
    {
        shootingWoundRenderer.gameObject.SetActive(true);

        bool bodyStarted = false;

        for (int i = 0; i < shootingWoundSprites.Count; i++)
        {
            // With woundFrameDuration 0.06 and five wound frames the sequence lasts 0.3 s; the
            // body fall starts at 0.12 s and overlaps it.
            shootingWoundRenderer.sprite = shootingWoundSprites[i];

            if (i == 0)
            {
                // muzzle frame: no darkening yet, shot reads as just happening
                clientGameObject.image.color = Color.white;
            }
            else if (i == 1)
            {
                // wound frame: darken the client, silhouette reads as 'hit'
                clientGameObject.image.color = shotDarkenColor;
            }
            else if (i == 2)
            {
                // third frame: hide the client and start the body fall
                bodyStarted = true;
                clientGameObject.gameObject.SetActive(false);
                StartCoroutine(BodyFallRoutine());
            }

            yield return new WaitForSeconds(woundFrameDuration);
        }

        shootingWoundRenderer.gameObject.SetActive(false);

        // fewer than three wound frames: the loop never reached index 2
        if (!bodyStarted)
        {
            clientGameObject.gameObject.SetActive(false);
            StartCoroutine(BodyFallRoutine());
        }
    }

    private IEnumerator BodyFallRoutine()
    {
        shootingBodyRenderer.gameObject.SetActive(true);

        // thud timed to the second-to-last frame (floor impact), not the last one
        int collapseSoundFrame = Mathf.Max(0, shootingBodySprites.Count - 2);

        for (int i = 0; i < shootingBodySprites.Count; i++)
        {
            shootingBodyRenderer.sprite = shootingBodySprites[i];
            if (i == collapseSoundFrame)
            {
                AudioManager.Instance.Play2("body_collapse_floor");
            }
            yield return new WaitForSeconds(bodyFrameDuration);
        }

        // The static body stays shown after the animation, until the next EnterShootingMode hides
        // it.
        body.gameObject.SetActive(true);
        shootingBodyRenderer.gameObject.SetActive(false);

        DialogUIManager.Instance.InterruptDialog();

        // isShot is still true here, so the exit keeps the dark tint and skips dismissal. The
        // shootout starts at once, and the guard walks in while the screen fades.
        Instance.ExitShootingMode();
        StartShootoutSequence();
    }

    public bool CanShoot()
    {
        // no second shot while a survivor's answer is pending
        if (isShot || pendingSurvivedShot != null)
        {
            return false;
        }
        return true;
    }

    // survives_shot path: wound shows, client lives, their own answer plays after the lower.
    void ShootSurvivor(StoreClient target)
    {
        // same guard as the kill path: a resumable conversation must not step
        // back in front of the survivor's answer
        DialogUIManager.Instance.ClearPausedConversation();
        DialogUIManager.Instance.InterruptDialog();
        // Marked before anything else so the survivor cannot be shot again.
        target.nonShootable = true;

        if (target.onShotSurvived != null)
        {
            target.onShotSurvived();
        }

        pendingSurvivedShot = () =>
        {
            // The answer plays only if the same client is still current when the arm is down;
            // otherwise it is dropped.
            if (PlayerStore.Instance.currentClientInstance == null
                || PlayerStore.Instance.currentClientInstance.GetClientBlueprint() != target)
            {
                return;
            }

            Dialogue answer = target.shotSurvivedDialogue != null ? target.shotSurvivedDialogue() : null;

            if (answer == null || !DialogUIManager.Instance.StartDialogue(answer, true))
            {
                // nothing to say or the dialogue was refused: the customer leaves
                PlayerStore.Instance.DismissCurrentClient(true, true, true);
            }
        };

        AudioManager.Instance.Play2("shotgun_fire");
        shootingUI.SetActive(false);

        StartCoroutine(SurvivedShotRoutine());
    }

    // plays the first wound frames over the client, holds, lowers the arm and then
    // runs the pending survivor answer
    private IEnumerator SurvivedShotRoutine()
    {
        clientGameObject.FreezeIdle();
        clientGameObject.image.color = Color.white;
        shootingWoundRenderer.gameObject.SetActive(true);

        // Capped by the sprite count, so fewer sprites are never read out of range. With three
        // frames at 0.06 s the wound shows 0.12 s, then holds 0.6 s.
        int frames = Mathf.Min(SURVIVED_SHOT_WOUND_FRAMES, shootingWoundSprites.Count);
        for (int i = 0; i < frames; i++)
        {
            shootingWoundRenderer.sprite = shootingWoundSprites[i];
            // No wait after the last frame; the hold below takes its place.
            if (i < frames - 1)
            {
                yield return new WaitForSeconds(woundFrameDuration);
            }
        }

        yield return new WaitForSeconds(SURVIVED_SHOT_HOLD);

        // If the player already lowered the arm, no second exit is started.
        if (isShootingMode)
        {
            ExitShootingMode();
        }

        // wait until the arm is lowered
        while (isShootingMode)
        {
            // isShootingMode turns false inside the exit's black callback, about 0.1 s into the
            // fade.
            yield return null;
        }

        // small beat before the answer lands
        yield return new WaitForSeconds(0.3f);

        // Cleared before invoking so CanShoot reopens and the answer cannot run twice.
        Action doAnswer = pendingSurvivedShot;
        pendingSurvivedShot = null;
        doAnswer?.Invoke();
    }

    public void StartTyping()
    {
        isTyping = true;
    }

    public void StopTyping()
    {
        isTyping = false;
    }

    public bool IsTyping()
    {
        // Set explicitly by StartTyping/StopTyping, or detected from field focus; either one
        // counts as typing.
        return isTyping || IsTextFieldFocused();
    }

    /// <summary>
    /// True while the console or an in game text field holds keyboard focus.
    /// </summary>
    public static bool IsTextFieldFocused()
    {
        if (QFSW.QC.QuantumConsole.Instance != null && QFSW.QC.QuantumConsole.Instance.IsFocused)
        {
            return true;
        }
        EventSystem es = EventSystem.current;
        if (es == null)
        {
            return false;
        }
        GameObject go = es.currentSelectedGameObject;
        if (go == null)
        {
            return false;
        }
        // A TMP field found on the selected object decides the result alone; the legacy InputField
        // is checked only when there is none.
        TMP_InputField tmp = go.GetComponent<TMP_InputField>();
        if (tmp != null)
        {
            return tmp.isFocused;
        }
        InputField legacy = go.GetComponent<InputField>();
        // A selected object that is neither kind of field, or a field that is selected but not
        // focused, does not count as typing.
        return legacy != null && legacy.isFocused;
    }

    public static bool IsAnyTyping()
    {
        // Static form for callers without the instance; with no instance only text focus is
        // checked.
        return (Instance != null && Instance.isTyping) || IsTextFieldFocused();
    }
}
