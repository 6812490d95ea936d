/*
 * Drives the game's modal overlay UI: the log, tooltip, confirmation dialog, item chooser, barter,
 * navigation and event windows, plus screen fades and mouse blocking. Every window is built once
 * in Start and then shown or hidden on demand. Each Show method raises a full-screen shade node
 * behind its window and stores a cancel closure; the matching Hide lowers the shade and clears
 * that closure. Barter and inventory refreshes are deferred through flags that Update runs on the
 * next frame. Navigation runs as a small state machine, and a long-running coroutine reveals the
 * scanned banners one at a time.
 */
using RNGNeeds;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using Febucci.UI.Core.Parsing;
using System.Collections;

/// <summary>
/// Singleton overlay controller. As a Cancelable it reports through Cancel() whether an open
/// overlay consumed a cancel request, and callers reach it through the static current field.
/// </summary>
public class OverlayHandler : MonoBehaviour, Cancelable
{

    /// <summary>
    /// Assigned in Awake, so a later instance replaces an earlier one. InitNav and the fade methods
    /// start their coroutines through this reference.
    /// </summary>
    public static OverlayHandler current;

    //Basic
    private PixelWindow tooltipWindow;
    /// <summary>
    /// Tooltip content. It is re-laid out only when ShowTooltip sees text that differs from
    /// previousRichTextCache, or on every call to ShowTooltip2.
    /// </summary>
    private RichTextElement tooltipElement;
    public PixelWindow logWindow { get; private set; }
    public ScrollableRichTextElement logElement { get; private set; }
    private TreeNodeRender fadeBackgroundNode;
    private TreeNodeRender blockBackgroundNode;

    //Confirmation
    private TreeNodeRender confirmBackgroundNode;
    private PixelWindow confirmWindow;
    private RichTextElement confirmTextElement;
    /// <summary>
    /// Two-column row holding the confirm and cancel buttons. It is re-validated after the Yes
    /// button is shown or hidden, so the row lays out again.
    /// </summary>
    private GridPixelElement confirmYesNoElement;
    private ButtonElement confirmYesButton;
    private ButtonElement confirmNoButton;

    //One Item Options
    public PixelWindow itemChooseWindow;
    /// <summary>
    /// Shared item picker that ShowChooseItem fills and ClearChooseItems empties on each use.
    /// </summary>
    public GameGridScrollableInventory itemChooseInventory;
    private ButtonElement chooseNoButton;

    //Barter
    public PixelWindow barterWindow;
    private GridPixelElement barterGridElementTopLeft;
    private GridPixelElement barterGridElementRight;
    private GridPixelElement barterGridElementBottomLeft;
    private TagElement barterNameTag;
    private TagElement barterScoreTag;
    /// <summary>
    /// Character whose barter is open. It is null when no barter is active or after PauseBarter,
    /// and that null halts score updates.
    /// </summary>
    public GameCharacterItem currentBarterCharacter { get; private set; }
    private GameGridScrollableInventory currentBarterBuyInventory;
    private GameGridScrollableInventory currentBarterSellInventory;
    /// <summary>
    /// Trader-side stock. The confirm and unload callbacks use a non-null value here as their sign
    /// that a barter is loaded.
    /// </summary>
    private GameGridScrollableInventory currentBarterInventory;

    //Navigation
    public PixelWindow navWindow;
    /// <summary>
    /// Fixed pool of MAX_NAV_NUM banners created in InitNav and reused by every scan. Only the
    /// first navSize entries are attached to the grid.
    /// </summary>
    private List<BannerLocationElement> navList = new List<BannerLocationElement>();
    private GridPixelElement navGridOuter;
    private GridPixelElement navGridInner;
    private RichTextElement navScreen;
    private ButtonElement navButton;
    public static int defaultBannerWidth = 128;
    public static int defaultBannerHeight = 256;
    public static int defaultButtonWidth = 100;
    public static int defaultButtonHeight = 30;
    /// <summary>
    /// Navigation lifecycle: CreateNav sets Created, ScanNav sets Scanning, ScanCoroutine sets Done
    /// once no disabled banner remains, and ResetNav returns the state to None.
    /// </summary>
    private enum NavScanStatus
    {
        None = 0,
        Created = 1,
        Scanning = 2,
        Done = 3
    }
    private NavScanStatus navStatus;
    public const int MAX_NAV_NUM = 5;
    /// <summary>
    /// Number of banners attached by the last CreateNav, equal to the smaller of the pool size and
    /// the encounter count.
    /// </summary>
    private int navSize;

    //Event
    public PixelWindow eventWindow;
    private SpritePixelElement eventSprite;
    private ScrollableRichTextElement eventLog;
    private ButtonElement eventButton;

    //Cancel
    private System.Action currentCancelAction = null;

    //Flags
    private bool hideNextAutoShowEvent = false;
    private bool doUpdateInventoryUINextFrame = false;
    private bool doUpdateBarterNextFrame = false;
    private bool isFadeBlock = false;
    /// <summary>
    /// Nesting counter for BlockMouse and UnblockMouse. The transparent block node stays on while
    /// the count is above zero.
    /// </summary>
    private int mouseBlockStacks = 0;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private void Awake()
    {
        current = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The log window is built here rather than in an Init method. The Init calls that follow
        // parent their windows under RenderHandler.current.overlayRoot, so that handler must
        // already exist.
        logWindow = new PixelWindow(true, "Log", WindowStyle.Classic);
        logElement = new ScrollableRichTextElement(true, false);
        logWindow.Attach(logElement);
        logWindow.ResizePixels(400, 300);
        logWindow.Validate();

        InitChoose();
        InitShade();
        InitBarter();
        InitNav();
        InitEvent();
    }

    private void Update()
    {
        // The barter refresh runs before the generic inventory refresh. Many UpdateBarter or
        // UpdateInventoryStateUI calls in one frame collapse into one refresh each on the next
        // frame.
        if (doUpdateBarterNextFrame)
        {
            UpdateBarterImmediately();
            doUpdateBarterNextFrame = false;
        }

        if (doUpdateInventoryUINextFrame)
        {
            UpdateInventoryStateUIImmediately();
            doUpdateInventoryUINextFrame = false;
        }
    }

    /// <summary>
    /// Last RichText passed to ShowTooltip, compared with QuickEquals so that hovering over the
    /// same text skips SetRichText and Validate.
    /// </summary>
    private RichText previousRichTextCache = null;

    private void InitChoose()
    {
        GridPixelElement grid = new GridPixelElement(1, 2);
        itemChooseWindow = new PixelWindow(false, null, WindowStyle.Classic);
        itemChooseWindow.Attach(grid);
        itemChooseWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        itemChooseWindow.SetTitle("Choose");
        itemChooseWindow.Validate();

        //Buttons
        chooseNoButton = new ButtonElement("Cancel", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.Red, onClickAudio: "interface_click");

        //InventoryElement
        itemChooseInventory = new GameGridScrollableInventory(30, 20, 400);
        // The add predicate refuses every item. ShowChooseItem fills this inventory through
        // AddFastUnchecked instead.
        itemChooseInventory.mayInventoryAddItemFunc = (item, inv) => false;
        
        grid.Attach(itemChooseInventory);
        grid.Attach(chooseNoButton);


        //Tooltip
        tooltipWindow = new PixelWindow(false, null, WindowStyle.Classic);
        tooltipWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        tooltipWindow.handler.name = "Tooltip Window";
        tooltipElement = new RichTextElement(false, -1, -1, false);
        tooltipElement.SetPadding(8,8,8,8);
        tooltipWindow.Attach(tooltipElement);

        //Confirm Window
        confirmWindow = new PixelWindow(false, "Confirmation", WindowStyle.Classic);
        confirmYesButton = new ButtonElement("Confirm", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.Green, onClickAudio: "interface_click");
        confirmNoButton = new ButtonElement("Cancel", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.Red, onClickAudio: "interface_click");
        GridPixelElement gridText = new GridPixelElement(1, 2, isHorCentered: false);
        GridPixelElement grid2 = new GridPixelElement(2, 1, isHorCentered: false);
        confirmYesNoElement = grid2;
        gridText.isCentered = true;
        grid2.isCentered = true;
        confirmTextElement = new RichTextElement(false, -1, -1, true);
        // Each confirm button gets a column 1.5 times the default button width, so with the
        // defaults each column is 100*3/2 = 150 pixels wide.
        grid2.Attach(confirmYesButton, defaultButtonWidth*3/2);
        grid2.Attach(confirmNoButton, defaultButtonWidth*3/2);
        gridText.Attach(confirmTextElement);
        gridText.Attach(grid2);
        confirmWindow.Attach(gridText);
        confirmWindow.handler.SetParent(RenderHandler.current.overlayRoot);
    }

    ///<summary>
    ///Shade register here
    ///</summary>
    private void InitShade()
    {
        //Shader node for confirm mode
        confirmBackgroundNode = TreeNodeRender.Instantiate().SetParent(RenderHandler.current.overlayRoot);
        // The oversized rect covers the whole screen at any practical resolution. Alpha 200 of 255
        // dims whatever lies behind the window that ShowX then raises above this node.
        confirmBackgroundNode.rectTransform.sizeDelta = new Vector2(100000, 100000);
        confirmBackgroundNode.rectTransform.position = new Vector3(0, 100000, confirmBackgroundNode.rectTransform.position.z);
        confirmBackgroundNode.image.color = new Color32(0, 0, 0, 200);
        confirmBackgroundNode.InitEventHandler();

        //Node for fading
        fadeBackgroundNode = TreeNodeRender.Instantiate().SetParent(RenderHandler.current.overlayRoot);
        fadeBackgroundNode.rectTransform.sizeDelta = new Vector2(100000, 100000);
        fadeBackgroundNode.rectTransform.position = new Vector3(0, 100000, fadeBackgroundNode.rectTransform.position.z);
        // This color is only an initial value: FadeCoroutine resets it to transparent and animates
        // the alpha.
        fadeBackgroundNode.image.color = new Color32(0, 0, 0, 200);
        fadeBackgroundNode.InitEventHandler();

        //Node for mouse blocking
        blockBackgroundNode = TreeNodeRender.Instantiate().SetParentWindowRoot();
        blockBackgroundNode.rectTransform.sizeDelta = new Vector2(100000, 100000);
        blockBackgroundNode.rectTransform.position = new Vector3(0, 100000, blockBackgroundNode.rectTransform.position.z);
        blockBackgroundNode.image.color = new Color32(0, 0, 0, 0);
        blockBackgroundNode.InitEventHandler();
    }

    /// <summary>
    /// Barter
    /// </summary>
    private void InitBarter()
    {
        //Inventory
        barterWindow = new PixelWindow(true, "Barter", WindowStyle.Classic);
        barterWindow.isImportant = true;
        // Any inventory change inside the barter window schedules a score refresh for the next
        // frame through UpdateBarter.
        barterWindow.AddInventoryStateChangeAction(() => UpdateBarter());

        GridPixelElement barterGridOut = new GridPixelElement(2,1);
        GridPixelElement barterGridInLeft = new GridPixelElement(1,2);
        barterGridElementRight = new GridPixelElement(1,2);
        barterGridOut.Attach(barterGridInLeft);
        barterGridOut.Attach(barterGridElementRight);
        

        barterGridElementTopLeft = new GridPixelElement(2, 2);
        barterGridElementBottomLeft = new GridPixelElement(1, 3);
        barterGridInLeft.Attach(barterGridElementTopLeft);
        barterGridInLeft.Attach(barterGridElementBottomLeft);


        //Confirm button
        ButtonElement confirmButton = new ButtonElement("<- Confirm ->", defaultButtonWidth + 48, defaultButtonHeight, null, ButtonElement.Color.Green, onClickAudio: "interface_click");
        ButtonElement loadButton = new ButtonElement("--- Unload ->", defaultButtonWidth + 48, defaultButtonHeight, null, ButtonElement.Color.Red, onClickAudio: "interface_click");

        // The trade goes through only when the running score is zero or positive. Example: sell
        // value 500, buy value 700 and stored score 100 give -100, so nothing happens. After the
        // swap, that score is kept on the character as barterStoredScore and is added to later
        // trades.
        confirmButton.SetCallback(() =>
        {
            if (currentBarterInventory != null)
            {
                int score = GetScore();
                
                if (score >= 0)
                {
                    SwapTrade(currentBarterSellInventory, currentBarterBuyInventory);
                    currentBarterCharacter.barterStoredScore = score;
                    UpdateBarterImmediately();
                }
            }
        });

        // Returns everything in the buy slot to the trader's stock. The items are copied out first
        // so they are still at hand once ExpelAll empties the buy inventory.
        loadButton.SetCallback(() =>
        {
            if (currentBarterInventory != null)
            {
                List<GameItem> buyItems = new List<GameItem>();
                buyItems.AddRange(currentBarterBuyInventory.childItems);
                currentBarterBuyInventory.ExpelAll();
                currentBarterInventory.AddFastUnchecked(buyItems);
                UpdateBarterImmediately();
            }
        });

        barterScoreTag = new TagElement();
        // The tag is created with a score of 0. UpdateBarterImmediately rewrites it each time a
        // barter is shown or changed.
        barterGridElementBottomLeft.AttachPos(barterScoreTag.SetText("Barter score: 0", 10000, RenderHandler.ColorPalette.VeryLightRed), 0, 0);
        barterGridElementBottomLeft.AttachPos(confirmButton, 0, 1);
        barterGridElementBottomLeft.AttachPos(loadButton, 0, 2);

        barterNameTag = new TagElement();

        barterGridElementTopLeft.AttachPos(new TagElement().SetText("Sell", 10000, RenderHandler.ColorPalette.VeryLightRed), 0, 0);
        barterGridElementTopLeft.AttachPos(new TagElement().SetText("Buy", 10000, RenderHandler.ColorPalette.VeryLightRed), 1, 0);
        barterGridElementRight.AttachPos(barterNameTag.SetText("Trader", 10000, RenderHandler.ColorPalette.VeryLightRed), 0, 0);

        // Closing the window only pauses the barter: the trader's inventories stay attached until
        // HideBarter detaches them.
        barterWindow.closeCallback = () => PauseBarter();

        barterWindow.Attach(barterGridOut);
        barterWindow.Validate();
    }

    private void InitNav()
    {
        navWindow = new PixelWindow(false, "Navigation", WindowStyle.Classic);
        navWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        navWindow.isImportant = true;
        navWindow.closeCallback = () => HideNav();

        navGridInner = new GridPixelElement(MAX_NAV_NUM, 1);
        navGridOuter = new GridPixelElement(1, 3);

        for (int i = 0; i < MAX_NAV_NUM; i++)
        {
            BannerLocationElement banner = new BannerLocationElement("TEST", "?", defaultBannerWidth, defaultBannerHeight, null, BannerLocationElement.Color.None);
            navList.Add(banner);
        }

        // Text width is seventeen font-character widths taken from UISettings.current.
        navScreen = new RichTextElement(false, UISettings.current.fontWidth*17).SetText("Ready to scan.", 10000, RenderHandler.ColorPalette.LightGray);
        navButton = new ButtonElement("Begin Scan", defaultButtonWidth+48, defaultButtonHeight, null, ButtonElement.Color.Green, onClickAudio: "interface_click");

        // The button acts only in the Created state. Pressing it while scanning or after the scan
        // is done does nothing, even if it were enabled.
        navButton.SetCallback(() =>
        {
            switch (navStatus)
            {
                case NavScanStatus.Created:
                    ScanNav();
                    break;
            }
        });

        navGridOuter.Attach(navGridInner);
        navGridOuter.Attach(navScreen);
        navGridOuter.Attach(navButton);
        navGridOuter.Validate();
        navWindow.Attach(navGridOuter);
        navWindow.Validate();

        // The scan coroutine runs for the life of this component and stays idle until navStatus
        // becomes Scanning.
        current.StartCoroutine(ScanCoroutine());
    }

    private void InitEvent()
    {
        eventWindow = new PixelWindow(false, "Event", WindowStyle.Classic);
        eventWindow.handler.SetParent(RenderHandler.current.overlayRoot);
        eventWindow.isImportant = true;
        eventWindow.closeCallback = () => HideEvent();

        GridPixelElement eventGridOut = new GridPixelElement(2,1);
        GridPixelElement eventGridInRight = new GridPixelElement(1,2);

        eventSprite = new SpritePixelElement("EventCards/EmptyCard");
        eventLog = new ScrollableRichTextElement(true, true);
        eventLog.ResizePixels(384, 300);
        eventButton = new ButtonElement("Choose Action", defaultBannerWidth, defaultButtonHeight, null, ButtonElement.Color.None, onClickAudio: "interface_click");

        // The sprite is attached with an explicit size argument of 270, unlike the button below
        // it, which keeps the grid's default sizing.
        eventGridInRight.Attach(eventSprite, 0, 270);
        eventGridInRight.Attach(eventButton);
        eventGridInRight.Validate();

        eventGridOut.Attach(eventLog);
        eventGridOut.Attach(eventGridInRight);
        eventGridOut.Validate();

        eventWindow.Attach(eventGridOut);
        eventWindow.Validate();
    }

    public void HideEvent()
    {
        // The visibility check keeps a repeated hide from clearing a cancel action that some other
        // overlay has since installed.
        if (eventWindow.IsVisible())
        {
            confirmBackgroundNode.image.enabled = false;
            eventWindow.Hide();
            currentCancelAction = null;
        }
    }

    public void PushEvent()
    {
        var ev = GameMaster.current.shipManager.currentEvent;
        eventWindow.SetTitle(ev.title);
        eventLog.AppendRichText(ev.text);
        // An empty builder is appended after each entry, which separates successive event texts in
        // the log.
        eventLog.AppendRichText(new RichTextBuilder(100));
        // A scroll value of 1 jumps the log to its bottom, so the newest event text is in view.
        eventLog.SetScroll(1);
        if (ev.imagePath != null)
        {
            eventSprite.SetSprite(ev.imagePath);
            eventSprite.handler.enabled = true;
        }
        else
        {
            // Events without an image hide the card sprite instead of keeping the previous event's
            // picture.
            eventSprite.handler.enabled = false;
        }
    }

    public void PushEventRichText(RichTextBuilder text)
    {
        eventLog.AppendRichText(text);
        eventLog.AppendRichText(new RichTextBuilder(100));
        eventLog.SetScroll(1);
    }

    /// <summary>
    /// Picks the action button's label and behavior from the current event, in priority order: a
    /// choice that can be taken, then ending, then locked choices, then waiting. A missing or
    /// finished event shows a disabled "Done". Each call re-evaluates this, so RefreshEvent brings
    /// the button up to date.
    /// </summary>
    public void ShowEvent()
    {
        hideNextAutoShowEvent = false;

        var ev = GameMaster.current.shipManager.currentEvent;
        if (ev != null && ev.IsRunning())
        {
            bool existChoices = ev.choices.Count() > 0;
            // A choice with no unlock function (its second element) counts as unlocked.
            bool existUnlockedChoices = ev.choices.FindAll(triplet => triplet.Item2?.Invoke() ?? true).Any();

            bool canEnd = ev.canEndFunc?.Invoke() ?? true;

            if (existChoices && existUnlockedChoices)
            {
                eventButton.Set("Choose Action").Enable();
                eventButton.SetCallback(() =>
                {
                    HideEvent();

                    // Returns true only if a matching choice's action ran and the chooser is still
                    // open. ShowChooseItem closes the chooser only on true. The event window reopens
                    // unless that action opened an inventory or barter, which set
                    // hideNextAutoShowEvent. Before reopening, the chooser is closed here.
                    System.Func<GameItem, bool> chooseFunc = item =>
                    {
                        bool chosed = false;
                        foreach (var (_item, unlockFunc, activateFunc, action) in ev.choices)
                        {
                            if (item == _item)
                            {
                                if ((activateFunc?.Invoke()??true) && item.MayActivateSlotItem() && item.CanActivateSlotItem())
                                {
                                    action?.Invoke();
                                    chosed = true;
                                }
                            }
                        }
                        if (chosed && !hideNextAutoShowEvent)
                        {
                            HideChooseItem();
                            ShowEvent();
                            return false;
                        }
                        return chosed;
                    };
                    System.Action noAction = () =>
                    {
                        ShowEvent();
                    };
                    // The chooser lists only choices whose activation function (the third element)
                    // is null or returns true. Its coloring below is based on the unlock function
                    // instead.
                    ShowChooseItem(ev.choices.Where(quadruplet => quadruplet.Item3?.Invoke() ?? true).Select(quadruplet => quadruplet.Item1).ToList(), "Choose Action",
                        chooseFunc, noAction);

                    //Apply color
                    ev.choices.ForEach(quadruplet =>
                    {
                        if (quadruplet.Item2?.Invoke() ?? true)
                        {
                            EventData.OnChoiceEnable(quadruplet.Item1);
                        }
                        else
                        {
                            EventData.OnChoiceDisable(quadruplet.Item1);
                        }
                    });
                });
            }
            else if (canEnd)
            {
                // With no endAction, "End" closes the window. Otherwise "Next" ends the event and
                // reopens the window through RefreshEvent, so the button is worked out again from
                // the event's new state.
                if (ev.endAction == null)
                {
                    eventButton.Set("End").Enable();
                    eventButton.SetCallback(() =>
                    {
                        ev.ForceEnd();
                        HideEvent();
                    });
                }
                else
                {
                    eventButton.Set("Next").Enable();
                    eventButton.SetCallback(() =>
                    {
                        ev.ForceEnd();
                        RefreshEvent();
                    });
                }
            }
            else if (existChoices && !existUnlockedChoices)
            {
                eventButton.Set("No Choices").Disable();
            }
            else
            {
                eventButton.Set("Waiting").Disable();
            }
        }
        else
        {
            eventButton.Set("Done").Disable();
        }

        // The shade is moved to the end of the sibling list before the window. The window
        // therefore ends up drawn above the shade, and the shade above everything else.
        confirmBackgroundNode.image.enabled = true;
        confirmBackgroundNode.image.rectTransform.SetAsLastSibling();
        eventWindow.Validate();
        eventWindow.Show();
        eventWindow.Center();
        eventWindow.rectTransform.SetAsLastSibling();
        eventLog.SetScroll(1f);
        currentCancelAction = HideEvent;
    }

    public void RefreshEvent()
    {
        HideEvent();
        ShowEvent();
    }

    public void ClearEventLog()
    {
        eventWindow.SetTitle("Event");
        eventLog.ClearRichText();
    }

    public void HideNav()
    {
        if (navWindow.IsVisible())
        {
            confirmBackgroundNode.image.enabled = false;
            navWindow.Hide();
            currentCancelAction = null;
        }
    }

    public void ShowNav()
    {
        // The None state (no scan results yet) leaves the window closed. Any other state falls
        // through to be shown.
        switch (navStatus)
        {
            default:
                return;
            case NavScanStatus.Created:
                break;
            case NavScanStatus.Done:
                break;
            case NavScanStatus.Scanning:
                break;
        }

        bool enoughPower = NavigationHelper.CanScan();

        // Power is checked on every open. Once scanned, the screen text only reports "Scanned." or
        // "Not enough power."; the button is enabled only before scanning.
        if (enoughPower && navStatus == NavScanStatus.Created)
        {
            navButton.Enable();
            navScreen.SetText("Ready to scan.", 10000, RenderHandler.ColorPalette.LightGray);
        }
        else if (enoughPower)
        {
            navButton.Disable();
            navScreen.SetText("Scanned.", 10000, RenderHandler.ColorPalette.LightGray);
        }
        else
        {
            navButton.Disable();
            navScreen.SetText("Not enough power.", 10000, RenderHandler.ColorPalette.LightGray);
        }

        confirmBackgroundNode.image.enabled = true;
        confirmBackgroundNode.image.rectTransform.SetAsLastSibling();
        navGridInner.Validate();
        navGridOuter.Validate();
        navWindow.Validate();
        navWindow.Show();
        navWindow.Center();
        navWindow.rectTransform.SetAsLastSibling();
        currentCancelAction = HideNav;
    }

    public void CreateNav(List<OverworldPOI> scannedEncounters)
    {
        //Reset all invisible nav elements
        if (navStatus != NavScanStatus.None)
        {
            ResetNav();
        }

        //Create visible nav elements
        int encounterCount = scannedEncounters.Count;
        // At most MAX_NAV_NUM banners are used. Example: 8 encounters fill all 5 banners, while 3
        // encounters fill 3 and leave navSize at 3.
        navSize = Math.Min(navList.Count(), encounterCount);
        for (int i = 0; i < navSize; i++)
        {
            BannerLocationElement banner = navList[i];
            navGridInner.Attach(banner);

            if (GameMaster.current.isDebugMode)
            {
                banner.Set(scannedEncounters[i].displayName
                    +" (DEBUG:"+scannedEncounters[i].identifier+")",
                    scannedEncounters[i].distance.ToString(), scannedEncounters[i].customSpritePath)
                    .Disable();
            }
            else
            {
                // Banners start disabled, and ScanCoroutine enables them one by one to produce the
                // scan reveal.
                banner.Set(scannedEncounters[i].displayName, scannedEncounters[i].distance.ToString(), scannedEncounters[i].customSpritePath)
                    .Disable();
            }

            // A per-iteration copy, so each banner's callback captures its own encounter rather
            // than the shared loop variable.
            OverworldPOI currentEncounter = scannedEncounters[i];
            banner.SetCallback(() =>
            {
                //Hide nav
                HideNav();

                //Enter Confirmation
                OverlayHelper.CheckFuelConfirmation(() =>
                {
                    //Hide barter
                    HideBarter();

                    //Show Flying map (proceed)
                    GameItem propulsionSystem = PropulsionHelper.GetActivePropulsionSystem();
                    // Both tags are read as integers, and the cost and travel time below use
                    // integer division. For example, distance 250 with a drain of 100 removes 2
                    // fuel.
                    int fuelDrain = propulsionSystem.GetTagReadonly("PROPULSION_FUEL_DRAIN_INT").GetInt();
                    int shipSpeed = propulsionSystem.GetTagReadonly("PROPULSION_SPEED_INT").GetInt();

                    //Show going map, enter nav event, and then blackout

                    PropulsionHelper.RemoveFuel(currentEncounter.distance / fuelDrain);
                    // The transit start and the turn advance happen while the screen is fully
                    // dark, during the fade's middle stage.
                    current.FadeBlock(0.2f, 0.6f, () =>
                    {
                        //Row!
                        GameMaster.current.shipManager.StartTransit(currentEncounter.distance / shipSpeed, currentEncounter);

                        //Increase turn
                        GameMaster.current.turnManager.NextTurn();
                    }
                    );

                }, currentEncounter.distance);
            });
        }

        navGridInner.Validate();
        navGridOuter.Validate();

        navStatus = NavScanStatus.Created;
    }

    /// <summary>
    /// Polls at fps times a second, with fps clamped to 0.01..240. Each poll picks the first
    /// disabled banner in the pool, starts its timer if it is not yet scanning, and calls
    /// OnScanning. Once more than scanTime seconds have passed, the banner is enabled and a sonar
    /// ping plays, except for the pool's last banner. When no disabled banner remains, the scan is
    /// marked Done.
    /// </summary>
    IEnumerator ScanCoroutine(float scanTime = 1.5f, float fps = 30f)
    {
        if(fps < 0.01f) fps = 0.01f;
        if(fps > 240) fps = 240f;

        double previousTime = -1;
        while(true)
        {
            if(navStatus == NavScanStatus.Scanning)
            {
                BannerLocationElement scanningElement = null;

                foreach(var e in navList)
                {
                    if(e.isDisabled)
                    {
                        if (!e.isScanning)
                        {
                            // The start time is recorded only when a banner begins scanning, so
                            // the 1.5 s default applies to each banner separately.
                            previousTime = Time.timeAsDouble;
                            e.isScanning = true;
                        }
                        
                        if(e.isScanning)
                        {
                            scanningElement = e;
                            break;
                        }
                    }
                }
                
                if(scanningElement != null)
                {
                    scanningElement.OnScanning();
                    
                    if(previousTime >= 0 && (Time.timeAsDouble - previousTime) > scanTime)
                    {
                        scanningElement.Enable();
                        if(scanningElement != navList.Last()) AudioManager.Instance.Play("PING_SONAR2");
                    }
                }
                else
                {
                    navStatus = NavScanStatus.Done;
                    navScreen.SetText("Scan done.", 10000, RenderHandler.ColorPalette.LightGray);
                    navGridOuter.Validate();
                }
            }
            else
            {
                // Outside the Scanning state the timer is cleared, so a later scan cannot reuse a
                // stale start time.
                previousTime = -1;
            }

            yield return new WaitForSeconds(1f / fps);
        }
    }

    public void ScanNav()
    {
        // Scanning can start only from a freshly created list. Calls in any other state are
        // ignored.
        if (navStatus != NavScanStatus.Created) return;
        navButton.Disable();
        navScreen.SetText("Scanning...", 10000, RenderHandler.ColorPalette.LightGray);
        navGridOuter.Validate();
        navStatus = NavScanStatus.Scanning;
        NavigationHelper.ResetNavProgress();
    }

    public void ResetNav()
    {
        HideNav();
        navStatus = NavScanStatus.None;
        navList.ForEach(e => e.Disable());
        navGridInner.DetachAll();
        // Only the button's visibility is restored here. ShowNav decides whether it is enabled.
        navButton.Show();
    }

    /// <summary>
    /// Exchanges the whole contents of the two inventories. Both are read into lists and emptied
    /// before either one accepts the other's items.
    /// </summary>
    private void SwapTrade(GameInventory sellInventory, GameInventory buyInventory)
    {
        List<GameItem> sellItems = new List<GameItem>();
        List<GameItem> buyItems = new List<GameItem>();
        sellItems.AddRange(sellInventory.childItems);
        buyItems.AddRange(buyInventory.childItems);
        sellInventory.ExpelAll();
        buyInventory.ExpelAll();
        sellInventory.UncheckedAcceptAll(buyItems);
        buyInventory.UncheckedAcceptAll(sellItems);
    }

    public void ShowInventory(GameItem item)
    {
        // The flag tells the event chooser not to reopen the event window over the inventory just
        // opened.
        hideNextAutoShowEvent = true;

        ItemMouseDoubleClickHandler.current.OpenContentAction(item, Input.mousePosition);
        item.contentWindow?.Show();
        item.contentWindow?.Center();
    }

    public void ShowBarter(GameCharacterItem gci)
    {
        hideNextAutoShowEvent = true;

        // The previous barter is always torn down first. If the character has no barterInventory,
        // the window stays hidden.
        HideBarter();
        if (gci.barterInventory != null)
        {
            currentBarterCharacter = gci;
            currentBarterBuyInventory = gci.barterBuyInventory;
            currentBarterSellInventory = gci.barterSellInventory;
            currentBarterInventory = gci.barterInventory;
            barterGridElementTopLeft.AttachPos(gci.barterSellInventory, 0, 1);
            barterGridElementTopLeft.AttachPos(gci.barterBuyInventory, 1, 1);
            barterGridElementRight.AttachPos(gci.barterInventory, 0, 1);
            UpdateBarterImmediately();
            barterWindow.Show();
            barterWindow.Center();
        }
    }

    public void HideBarter()
    {
        // Only inventory children are detached, so the Sell, Buy and trader tags stay in place.
        // ToList takes a copy because Detach changes children during the loop.
        barterGridElementTopLeft
            .children.Where(inv => inv is GameInventory)
            .ToList().ForEach(inv => barterGridElementTopLeft.Detach((PixelElement)inv));
        barterGridElementRight
            .children.Where(inv => inv is GameInventory)
            .ToList().ForEach(inv => barterGridElementRight.Detach((PixelElement)inv));
        currentBarterInventory = null;
        currentBarterSellInventory = null;
        currentBarterBuyInventory = null;
        currentBarterCharacter = null;
        barterWindow.Hide();
    }

    /// <summary>
    /// Clears only the character, which stops UpdateBarter and UpdateBarterImmediately from
    /// refreshing. The inventories stay attached to the grids.
    /// </summary>
    public void PauseBarter()
    {
        currentBarterCharacter = null;
    }

    /// <summary>
    /// +: sell has more, -: buy has more
    /// </summary>
    /// <returns></returns>
    private int GetScore()
    {
        // Adds the sell value and the stored score, subtracts the buy value, and sums in long. The
        // result is then clamped into int range so it cannot overflow.
        if(currentBarterCharacter == null) return 0;
        List<GameCharacterItem> playerGCIList = MetaHelper.GetCurrentPartyGCI();
        long score = currentBarterSellInventory.GetTotalValue(playerGCIList, currentBarterCharacter) 
            - currentBarterBuyInventory.GetTotalValue(playerGCIList, currentBarterCharacter)
            + currentBarterCharacter.barterStoredScore;

        if(score < int.MinValue) score = int.MinValue;
        else if(score > int.MaxValue) score = int.MaxValue;
        
        return (int)score;
    }

    public void UpdateInventoryStateUI()
    {
        // Deferred refresh: Update runs UpdateInventoryStateUIImmediately once on the next frame.
        doUpdateInventoryUINextFrame = true;
    }

    public void UpdateInventoryStateUIImmediately()
    {
        // Invokes the state-change function of each visible window, skipping null windows and
        // windows that have none.
        WindowsHandler.current.visibleWindows.ForEach(window =>
        {
            window?.stateChangeActionFunc?.Invoke();
        });
    }

    public void UpdateBarter()
    {
        // Requests are dropped while no barter character is set.
        if(currentBarterCharacter != null) doUpdateBarterNextFrame = true;
    }

    private void UpdateBarterImmediately()
    {
        if(currentBarterCharacter != null)
        {
            barterScoreTag.SetText("Barter score: " + GetScore(), 10000, RenderHandler.ColorPalette.VeryLightRed);
            barterNameTag.SetText(currentBarterCharacter.GetDisplayName(), 10000, RenderHandler.ColorPalette.VeryLightRed);
            barterGridElementRight.Validate();
            barterGridElementBottomLeft.Validate();
        }
    }

    /// <summary>
    /// Make fade(pause world thread in update) and force mouse click to act normal.
    /// </summary>
    /// <param name="fadeMiddleAction"></param>
    public void FadeBlock(float fadeSeconds = 0.2f, 
        float darkSeconds = 0.6f, 
        System.Action fadeMiddleAction = null,
        System.Action fadeMiddleEndAction = null,
        System.Action fadeBeginAction = null,
        System.Action fadeEndAction = null,
        float darkness = 1f,
        float offset = 0f)
    {
        // Only fadeSeconds is clamped, to 0.1..20. With the defaults, the screen is fully dark at
        // +0.2 s, fading out begins at +0.8 s, and the fade ends at +1.0 s. A positive offset
        // delays the whole fade by that many seconds; clicks are blocked meanwhile.
        fadeSeconds = Mathf.Clamp(fadeSeconds, 0.1f, 20);

        if (!isFadeBlock)
        {
            isFadeBlock = true;

            current.StartCoroutine(FadeCoroutine(fadeBeginTime: Time.timeAsDouble + offset, 
                fadeMiddleTime: Time.timeAsDouble + offset + fadeSeconds, 
                fadeEndTime: Time.timeAsDouble + offset + fadeSeconds + darkSeconds + fadeSeconds, 
                darkSecondsAdjustment: darkSeconds,
                fadeMiddleAction: fadeMiddleAction, 
                fadeMiddleEndAction: fadeMiddleEndAction,
                fadeBeginAction: fadeBeginAction,
                fadeEndAction: fadeEndAction,
                darkness: darkness));
        }
    }

    /// <summary>
    /// Uses the fade coroutine with darkness 0, so the overlay stays invisible but blocks clicks.
    /// blockSeconds is clamped to 0.1..60. Example: 2 s runs the middle action at +1 s and ends at
    /// +2 s. As with FadeBlock, a call made while another fade or block is running is ignored, and
    /// its actions never run.
    /// </summary>
    public void TimedBlock(float blockSeconds,
        System.Action blockMiddleAction = null,
        System.Action blockMiddleEndAction = null,
        System.Action blockBeginAction = null,
        System.Action blockEndAction = null)
    {
        blockSeconds = Mathf.Clamp(blockSeconds, 0.1f, 60);

        if(!isFadeBlock)
        {
            isFadeBlock = true;

            current.StartCoroutine(FadeCoroutine(fadeBeginTime: Time.timeAsDouble,
                fadeMiddleTime: Time.timeAsDouble+(blockSeconds/2f), 
                fadeEndTime: Time.timeAsDouble + blockSeconds, 
                darkSecondsAdjustment: 0,
                fadeMiddleAction: blockMiddleAction,
                fadeMiddleEndAction: blockMiddleEndAction,
                fadeBeginAction: blockBeginAction,
                fadeEndAction: blockEndAction,
                darkness: 0));
        }
    }

    public void BlockMouse()
    {
        // Calls nest. Two BlockMouse calls followed by one UnblockMouse leave the mouse blocked.
        mouseBlockStacks++;
        if (mouseBlockStacks > 0)
        {
            blockBackgroundNode.image.enabled = true;
        }
    }

    public void UnblockMouse()
    {
        // The counter never goes below zero, so extra unblock calls are harmless.
        if (mouseBlockStacks > 0)
        {
            mouseBlockStacks--;
        }

        if (mouseBlockStacks <= 0)
        {
            blockBackgroundNode.image.enabled = false;
        }
    }

    /// <summary>
    /// Drops every outstanding block at once, whatever the counter holds.
    /// </summary>
    public void ForceUnblockMouse()
    {
        mouseBlockStacks = 0;
        blockBackgroundNode.image.enabled = false;
    }

    /// <summary>
    /// Runs three phases on the fade node. In the fade-in, alpha is ((now - begin)/(middle -
    /// begin))^2 * darkness; halfway through a 0.2 s fade-in that is 0.25 * darkness. A dark hold
    /// lasts darkSecondsAdjustment. The fade-out mirrors the fade-in. The node blocks clicks from
    /// the start until the squared fade-out value drops below 0.8, about 10.6% into the fade-out.
    /// </summary>
    IEnumerator FadeCoroutine(
        double fadeBeginTime, 
        double fadeMiddleTime, 
        double fadeEndTime, 
        float darkSecondsAdjustment,
        System.Action fadeMiddleAction,
        System.Action fadeMiddleEndAction,
        System.Action fadeBeginAction,
        System.Action fadeEndAction,
        float darkness,
        float fps = 30, float exponent = 2f)
    {
        if(fps < 0.01f) fps = 0.01f;
        if(fps > 240) fps = 240f;

        fadeBackgroundNode.image.color = new Color32(0,0,0,0);
        fadeBackgroundNode.image.enabled = true;
        fadeBackgroundNode.image.raycastTarget = true;
        fadeBackgroundNode.rectTransform.SetAsLastSibling();
        // Each callback is wrapped so that an exception in it is logged instead of stopping the
        // coroutine, which would leave isFadeBlock set and the screen dark.
        SafeFadeInvoke(fadeBeginAction, "begin");
        int count = 0;

        bool isAction = false;
        bool isActionEnd = false;
        
        while(true)
        {
            if(Time.timeAsDouble < fadeMiddleTime)
            {
                double t = (Time.timeAsDouble - fadeBeginTime) / (fadeMiddleTime - fadeBeginTime);
                t = System.Math.Clamp(t, 0.0, 1);
                t = System.Math.Pow(t, exponent);
                fadeBackgroundNode.image.color = new Color(0, 0, 0, (float)(t * darkness));
            }
            else if(Time.timeAsDouble > (fadeMiddleTime+darkSecondsAdjustment))
            {
                // If the dark hold is skipped, as in TimedBlock, the middle action runs here on
                // the first fade-out frame. The middle-end action runs on that frame either way,
                // always after the middle action.
                if(!isAction)
                {
                    isAction = true;
                    SafeFadeInvoke(fadeMiddleAction, "middle");
                }
                if(isAction && !isActionEnd)
                {
                    isActionEnd = true;
                    SafeFadeInvoke(fadeMiddleEndAction, "middle end");
                }

                double t = (fadeEndTime - Time.timeAsDouble) / (fadeEndTime - (fadeMiddleTime+darkSecondsAdjustment));
                t = System.Math.Clamp(t, 0.0, 1);
                t = System.Math.Pow(t, exponent);
                if (t < 0.8) fadeBackgroundNode.image.raycastTarget = false;
                fadeBackgroundNode.image.color = new Color(0, 0, 0, (float)(t * darkness));
            }
            else
            {
                fadeBackgroundNode.image.color = new Color(0, 0, 0, darkness);

                // After one frame at full darkness the middle action runs. If it pushed time past
                // the end of the hold, both the middle and end times move forward by the overrun,
                // so the fade-out keeps its full length.
                yield return new WaitForSeconds(0);

                if(!isAction)
                {
                    isAction = true;
                    SafeFadeInvoke(fadeMiddleAction, "middle");
                }

                if(Time.timeAsDouble > (fadeMiddleTime+darkSecondsAdjustment))
                {
                    double d = Time.timeAsDouble - (fadeMiddleTime + darkSecondsAdjustment);
                    fadeMiddleTime += d;
                    fadeEndTime += d;
                }
            }

            // The iteration cap (1000*fps, about 1000 seconds of polling) ends the loop even if
            // the end time keeps moving.
            if(Time.timeAsDouble >= fadeEndTime || count > 1000*fps)
            {
                break;
            }

            count++;

            yield return new WaitForSeconds(1f/fps);
        }

        fadeBackgroundNode.image.color = new Color32(0,0,0,0);
        fadeBackgroundNode.image.enabled = false;
        // The flag is cleared before the end action runs, so that action may start a new fade or
        // block.
        isFadeBlock = false;
        SafeFadeInvoke(fadeEndAction, "end");
    }

    private static void SafeFadeInvoke(System.Action action, string stage)
    {
        if (action == null) return;
        try
        {
            action();
        }
        catch (System.Exception ex)
        {
            // Exceptions are logged with the name of the stage that threw them.
            Debug.LogError($"[OverlayHandler] fade {stage} action threw: {ex}");
        }
    }

    public void ShowConfirmation(string title = "Confirmation",  
        RichText richText = null,
        System.Action yesAction = null, System.Action noAction = null, 
        bool canYes = true, bool showYes = true,
        string yes = "Confirm", string no = "Cancel",
        ButtonElement.Color yesColor = ButtonElement.Color.Green, ButtonElement.Color noColor = ButtonElement.Color.Red,
        bool isCancelable = true)
    {
        if(richText is null)
        {
            // Used when no text is given, so the dialog always has a message.
            richText = new RichTextBuilder(100).Add("Do you want to confirm this action?").Build();
        }
        confirmYesButton.Set(yes);
        confirmNoButton.Set(no);

        confirmBackgroundNode.image.enabled = true;
        confirmBackgroundNode.image.rectTransform.SetAsLastSibling();
        confirmTextElement.SetRichText(richText);

        //buttons

        if(showYes) confirmYesButton.Show(); else confirmYesButton.Hide();

        confirmYesNoElement.Validate();
        confirmWindow.Validate();

        confirmWindow.Show();
        confirmWindow.Center();
        confirmWindow.rectTransform.SetAsLastSibling();
        confirmWindow.SetTitle(title);

        //Note: YES here is opt-out
        if (canYes) confirmYesButton.SetColor(yesColor).Enable();
        else confirmYesButton.SetColor(yesColor).Disable();
        if (isCancelable) confirmNoButton.SetColor(noColor).Enable();
        else confirmNoButton.SetColor(noColor).Disable();

        // Callbacks are rebound on every call, so only the last ShowConfirmation's actions are
        // live. Both paths hide the dialog before running the caller's action, which lets that
        // action open another overlay.
        confirmYesButton.SetCallback(() =>
        {
            HideConfirmation();
            yesAction?.Invoke();
        });

        // The same closure serves the No button and Cancel(), so pressing Escape behaves like
        // pressing No.
        currentCancelAction = () =>
        {
            HideConfirmation();
            noAction?.Invoke();
        };

        confirmNoButton.SetCallback(currentCancelAction);
    }

    public void HideConfirmation()
    {
        confirmBackgroundNode.image.enabled = false;
        confirmWindow.Hide();
        currentCancelAction = null;
    }

    public void ShowChooseItem(List<GameItem> items, string title = "Choose Item",
        System.Action<GameItem> chooseAction = null, System.Action noAction = null,
        string no = "Cancel", ButtonElement.Color noColor = ButtonElement.Color.Red,
        bool isNoDisabled = false)
    {
        // Adapts a plain action to the bool form by always returning true, so the chooser closes
        // after any pick.
        ShowChooseItem(items, title, i =>
        {
            chooseAction?.Invoke(i);
            return true;
        }, noAction, no, noColor, isNoDisabled: isNoDisabled);
    }

    public void ShowChooseItem(List<GameItem> items, string title = "Choose Item", System.Func<GameItem, bool> chooseFunc = null,
        System.Action noAction = null,
        string no = "Cancel", ButtonElement.Color noColor = ButtonElement.Color.Red,
        bool isNoDisabled = false)
    {
        // Leftovers from an earlier use are cleared first, so the chooser shows only the items
        // passed in.
        ClearChooseItems();

        itemChooseInventory.AddFastUnchecked(items);
        chooseNoButton.Set(no);

        if(isNoDisabled) chooseNoButton.SetColor(noColor).Disable();
        else chooseNoButton.SetColor(noColor).Enable();

        confirmBackgroundNode.image.enabled = true;
        confirmBackgroundNode.image.rectTransform.SetAsLastSibling();

        itemChooseWindow.Validate();
        itemChooseInventory.Validate(true);

        itemChooseWindow.Show();
        itemChooseWindow.Center();
        itemChooseWindow.rectTransform.SetAsLastSibling();
        itemChooseWindow.SetTitle(title);

        // Selections arrive through the shared callback on RecipeSelectHandler.current. The
        // chooser closes only when chooseFunc returns true; a null chooseFunc leaves it open.
        // HideChooseItem clears the callback.
        RecipeSelectHandler.current.callback = (item) =>
        {
            if(chooseFunc?.Invoke(item) ?? false) HideChooseItem();
        };

        currentCancelAction = () => {HideChooseItem(); noAction?.Invoke();};

        chooseNoButton.SetCallback(currentCancelAction);
    }
    
    private void ClearChooseItems()
    {
        // The loop runs over a copy, because Destroy and Expel change childItems. Items tagged
        // CHOICE_PREVIEW_TAG are destroyed; all others are only expelled.
        foreach(var item in itemChooseInventory.childItems.ToList())
        {
            if(item.IsTag("CHOICE_PREVIEW_TAG")) item.Destroy();
            else itemChooseInventory.Expel(item);
        }
    }

    public void HideChooseItem()
    {
        RecipeSelectHandler.current.callback = null;
        confirmBackgroundNode.image.enabled = false;
        itemChooseWindow.Hide();
        ClearChooseItems();
        currentCancelAction = null;
    }

    public void ShowTooltip(Vector2 position, RichText richText, int maxCharWidth = 60)
    {
        ShowTooltip(position, Vector2.zero, richText, maxCharWidth);
    }

    /// <summary>
    /// Bypass text equals check
    /// </summary>
    public void ShowTooltip2(Vector2 position, Vector2 localTranslation, RichText richText, int maxCharWidth = 60)
    {
        tooltipElement.SetRichText(richText, maxCharWidth);

        tooltipWindow.Validate();
        tooltipWindow.Show(position, localTranslation, true);
        tooltipWindow.handler.rectTransform.SetAsLastSibling();
    }

    //local translation is destroyed by the validation
    public void ShowTooltip(Vector2 position, Vector2 localTranslation, RichText richText, int maxCharWidth = 60)
    {
        // Null text is ignored, which leaves any tooltip already shown as it is.
        if (richText is null) return;

        if(!richText.QuickEquals(previousRichTextCache))
        {
            tooltipElement.SetRichText(richText, maxCharWidth);
            tooltipWindow.Validate();
        }
        // The cache is updated on every call, even when the text was judged equal, so later
        // comparisons are made against the latest reference.
        previousRichTextCache = richText;
        tooltipWindow.Show(position, localTranslation, true);
        tooltipWindow.ToFront(true);
    }

    public void HideTooltip()
    {
        tooltipWindow.Hide();
    }

    public void AppendLog(string text, bool scrollDown = true)
    {
        // Convenience overload that wraps plain text in a new RichTextBuilder.
        AppendLog(new RichTextBuilder(100).Add(text), scrollDown);
    }

    public void AppendLog(RichTextBuilder textBuilder, bool scrollDown = true)
    {
        logElement.AppendRichText(textBuilder);
        if(scrollDown)
        {
            logElement.SetScroll(1);
        }
    }

    public void ClearLog()
    {
        // The log is cleared by replacing its content with an empty builder.
        logElement.SetRichText(new RichTextBuilder(100));
    }

    //return true if an escape is acted.
    public bool Cancel()
    {
        // Returns true whenever an overlay's cancel closure exists and has run. That closure
        // usually also nulls currentCancelAction through its Hide method.
        if(currentCancelAction != null)
        {
            currentCancelAction?.Invoke();
            return true;
        }
        return false;
    }

    public PixelWindow GetTooltipWindow()
    {
        return tooltipWindow;
    }
}
