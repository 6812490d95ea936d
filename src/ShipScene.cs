using System;
using UnityEngine;

/// <summary>
/// Handles the layout and behaviour for the main in-flight screen.
/// Splits the screen into 4 areas, the story space, the ship drawing, the ship's menu badges, and the top bar for system info.
/// (Note: the layout of this is pretty old, so it isn't that natural)
/// </summary>
public class ShipScene
{
    #region top bar
    public PixelWindow topBarWindow;
    /// <summary>
    /// TIME_WIDTH counts font characters and BAR_HEIGHT text lines, so the time element is 27 font
    /// widths wide and 3 font heights tall.
    /// </summary>
    private static int TIME_WIDTH = 27;
    private static int BAR_HEIGHT = 3;
    
    private RichTextElement timeElement { get; }
    #endregion

    #region ship area
    public PixelWindow shipWindow; // window
    public StealPixelElement stealShipElement; // sits in the window
    public GameItemElement shipElement;
    #endregion

    #region right bar
    public PixelWindow rightBarWindow;
    
    // i made these to make them have the same width
    public static int defaultButtonWidth = 100;
    public static int defaultButtonHeight = 30;
    private ButtonElement buttonEvent;
    private ButtonElement buttonDock;
    private ButtonElement buttonNav;
    private ButtonElement buttonJournal;
    private ButtonElement buttonLog;
    
    private ButtonElement buttonNext;
    private ButtonElement buttonFast;
    private ButtonElement buttonUntil;
    #endregion
    
    #region bg
    public SpritePixelElement spaceBackground;
    #endregion

    public ShipScene()
    {
        spaceBackground = new SpritePixelElement("Backgrounds/space_nebula");
        spaceBackground.handler.SetParentWindowRoot();
        spaceBackground.Hide();


        #region top bar
        topBarWindow = new PixelWindow(false, null, WindowStyle.Classic);
        timeElement = new RichTextElement(false, UISettings.current.fontWidth * TIME_WIDTH,
            UISettings.current.fontHeight * BAR_HEIGHT, true);
        topBarWindow.Attach(timeElement);
        #endregion

        #region ship
        shipWindow = new PixelWindow(false, "Ship", WindowStyle.Classic);
        stealShipElement = new StealPixelElement(true);
        shipWindow.Attach(stealShipElement);
        #endregion

        #region right menu
        // One column of seven rows: Event, Dock, Navigation, Journal, Log, Wait, then the
        // two-button row.
        GridPixelElement rightBarGrid = new GridPixelElement(1, 7, true);
        GridPixelElement navGrid = new GridPixelElement(2, 1, true);

        rightBarWindow = new PixelWindow(false, null, WindowStyle.Classic);

        // buttons
        buttonEvent = new ButtonElement("Event", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");
        buttonDock = new ButtonElement("Dock", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");
        buttonNav = new ButtonElement("Navigation", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click");
        buttonJournal = new ButtonElement("Journal", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click").SetColor(ButtonElement.Color.Purple);
        buttonLog = new ButtonElement("Log", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click").SetColor(ButtonElement.Color.Purple);

        buttonNext = new ButtonElement("Wait", defaultButtonWidth, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click").SetDescription("Wait for 20 minutes").SetColor(ButtonElement.Color.Blue);
        // Fast and Until share one button's width. With width 100, Fast gets 70 and Until gets 30
        // minus the window's x padding, so the pair and its gap match a full button.
        int wf = (int)(ShipScene.defaultButtonWidth * 0.7);
        int wu = defaultButtonWidth - wf - rightBarWindow.xPadding;
        buttonFast = new ButtonElement(">>", wf, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click").SetDescription("Wait for 2 hours").SetColor(ButtonElement.Color.Blue);
        buttonUntil = new ButtonElement("@", wu, defaultButtonHeight, null, ButtonElement.Color.None, "interface_click").SetDescription("Smart wait").SetColor(ButtonElement.Color.Blue);


        // action binds
        buttonLog.SetCallback(() => {
            // Each call is null-conditional, so the Log button does nothing when no log window
            // exists.
            OverlayHandler.current.logWindow?.Show();
            OverlayHandler.current.logWindow?.ToFront(false);
            OverlayHandler.current.logWindow?.Center();
        });
        buttonEvent.SetCallback(() => {
            OverlayHandler.current.ShowEvent();
        });
        buttonNav.SetCallback(() => {
            OverlayHandler.current.ShowNav();
        });
        Action departAction = () => {
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, () => {
                GameMaster.current.shipManager.Dock();
            }, null, () => { AudioManager.Instance.Play("SHIP_DOCK"); });
        };
        buttonDock.SetCallback(() => {
            // The party check gates the confirmation, and Dock only runs after both pass.
            OverlayHelper.CheckDockValidParty(() => {
                OverlayHelper.ConfirmDock(departAction);
            });
        });
        
        
        buttonNext.SetCallback(() => {
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, () => {
                GameMaster.current.turnManager.NextTurn();
            });
        });
        buttonFast.SetCallback(() => {
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, () => {
                GameMaster.current.turnManager.NextNTurns(10);
            });
        });
        buttonUntil.SetCallback(() => {
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, () => {
                // In transit, step exactly transitETA turns and return so the charge wait below is
                // skipped. An ETA of zero or less steps no turns.
                if(GameMaster.current.shipManager.isTransit) {
                    for (int _ = GameMaster.current.shipManager.transitETA; _ > 0; _--) {
                        GameMaster.current.turnManager.NextTurn();
                    }
                    return;
                }
                // Otherwise step until the active navigation system is charged. A count of zero or
                // less steps nothing.
                for (int _ = NavigationHelper.GetTurnUntilCharged(NavigationHelper.GetActiveNavSystem()); _ > 0; _--) {
                    GameMaster.current.turnManager.NextTurn();
                }
            });
        });
        
        // attach
        rightBarGrid.Attach(buttonEvent);
        rightBarGrid.Attach(buttonDock);
        rightBarGrid.Attach(buttonNav);
        rightBarGrid.Attach(buttonJournal);
        rightBarGrid.Attach(buttonLog);
        rightBarGrid.Attach(buttonNext);


        navGrid.Attach(buttonFast);
        navGrid.Attach(buttonUntil);
        // The inner grid is validated before the outer one so its row gets a size. Both are
        // validated again once the window is.
        navGrid.Validate();
        rightBarGrid.Attach(navGrid);
        rightBarGrid.Validate();

        rightBarWindow.Attach(rightBarGrid);
        rightBarWindow.handler.SetParentWindowRoot();
        rightBarWindow.Validate();
        rightBarGrid.Validate();
        navGrid.Validate();
        #endregion

        // The scene starts hidden and inactive, and only StartShip shows it.
        Reset();
    }

    /// <summary>
    /// Lock turn progression whenever a blocking event is running.
    /// Travel is also locked during a transit, and docking while in transit or without a station.
    /// </summary>
    public void UpdateBlockedButtons()
    {
        ShipManager ship = GameMaster.current.shipManager;
        RaidManager raid = GameMaster.current.raidManager;
        EventData evt = ship.currentEvent;
        // Every event block needs a running event, so with no current event all three event flags
        // are false. Transit alone blocks travel and docking, and a missing station blocks
        // docking.
        bool blockTurns = evt?.IsRunning() == true && (evt?.blockTurns ?? false);
        bool blockTravel = (evt?.IsRunning() == true && evt?.blockTravel == true) || ship.isTransit;
        bool blockStation = (evt?.IsRunning() == true && evt?.blockStation == true) || ship.isTransit || raid.station == null;
        bool eventRunning = evt?.IsRunning() ?? false;
        bool eventAvailable = ship.hasEventRun;

        // The Event button is red while an event runs, plain once one has run, and disabled
        // otherwise.
        if (eventRunning) {
            buttonEvent.SetColor(ButtonElement.Color.Red).Enable();
        } else if (eventAvailable) {
            buttonEvent.SetColor(ButtonElement.Color.None).Enable();
        } else {
            buttonEvent.SetColor(ButtonElement.Color.None).Disable();
        }
        
        if (blockStation) {
            // Enable and Disable are only called when the state actually changes.
            if (!buttonDock.isDisabled) buttonDock.Disable();
        } else {
            if (buttonDock.isDisabled) buttonDock.Enable();
        }
        
        if (blockTravel) {
            if (!buttonNav.isDisabled) buttonNav.Disable();
            // While blocked in transit, the Navigation button shows the remaining ETA instead of
            // its label.
            if(ship.isTransit) {
                buttonNav.Set("ETA: " + ship.transitETA, -1, -1);
            } else {
                buttonNav.Set("Navigation", -1, -1);
            }
        }
        else {
            // The label is restored only when the button goes from disabled back to enabled.
            if (buttonNav.isDisabled) buttonNav.Set("Navigation", -1, -1).Enable();
        }
        
        if (blockTurns) {
            if (!buttonNext.isDisabled) buttonNext.Disable();
        } else {
            if (buttonNext.isDisabled) buttonNext.Enable();
        }
    }

    private int canvasWidth = -1;
    private int canvasHeight = -1;
    private bool isActive = false;
    
    /// <summary> This is a catchall method that will reposition and rescale the entire scene. This should unanimously get called on screen resize. </summary>
    /// <param name="force"> Will it force a recalculation of canvas scale (could have unintended consequences if true and auto is also true)</param>
    public void Validate(bool force = true)
    {
        // Does nothing until StartShip sets isActive, and Reset clears it again.
        if (!isActive) return;
        Debug.Log("Validated From ShipScene");
        RectTransform canvasRect = RenderHandler.current.windowUICanvasObject.GetComponent<RectTransform>();
        int cw = (int)canvasRect.sizeDelta.x; // new width
        int ch = (int)canvasRect.sizeDelta.y; // new height
        
        // Buttons and the clock refresh on every call, even when the layout is skipped.
        UpdateBlockedButtons();
        
        OverlayHelper.UpdateTopRightElement(timeElement);
        
        // Layout only reruns on a canvas size change or when forced, and force defaults to true.
        if (cw != canvasWidth || ch != canvasHeight || force)
        {
            // 960 x 540
            // reconfigure screen scale
            while (ch > 540 || cw > 960) { // ensure basic size so we don't go too big when scaling down
                // A higher scale factor shrinks the canvas size in canvas units, so the size is
                // re-read after each step. A 2560x1440 screen gives 1280x720 at 2, then 853x480 at
                // 3, which the next loop steps back to 2.
                RenderHandler.current.windowUICanvas.scaleFactor += 1;
                
                cw = (int)canvasRect.sizeDelta.x;
                ch = (int)canvasRect.sizeDelta.y;
            }

            // Steps down while smaller than 900x500 but never below 1, so the final size can
            // exceed 960x540.
            while ((ch < 500 || cw < 900) && RenderHandler.current.windowUICanvas.scaleFactor > 1) { // ensure we don't go too small, but minimum of 1
                RenderHandler.current.windowUICanvas.scaleFactor -= 1;
                
                cw = (int)canvasRect.sizeDelta.x;
                ch = (int)canvasRect.sizeDelta.y;
            }
            
            
            // Read once more in case neither loop ran.
            cw = (int)canvasRect.sizeDelta.x;
            ch = (int)canvasRect.sizeDelta.y;   
            
            // configure top bar
            topBarWindow.Validate();
            // Positions are measured from the top-left with y going down, so the top bar sits
            // flush top-right.
            topBarWindow.rectTransform.anchoredPosition = new Vector2(cw - topBarWindow.widthPixels, 0);
            int topBarHeight = topBarWindow.heightPixels;

            // configure right menu
            rightBarWindow.Validate();
            // The right bar is flush with the right and bottom edges, with its top at -(ch -
            // height).
            rightBarWindow.rectTransform.anchoredPosition = new Vector2(cw - rightBarWindow.widthPixels, -ch + rightBarWindow.heightPixels);
                
            // configure ship
            shipElement.rectTransform.anchoredPosition = new Vector2(0, 0);
            shipElement.Validate();
            stealShipElement.Validate();
            shipWindow.Validate();

            // Width left after the right bar, ship element and ship window, with half of it
            // padding the window. For cw 960 and widths 110, 200 and 400, 250 is left, the pad is
            // 125 and the window x is 325.
            int targetWidthSpace = cw - rightBarWindow.widthPixels - shipElement.widthPixels - shipWindow.widthPixels;
            // Half the height left under the top bar, which centers the ship window below it.
            int targetHeightSpace = (ch - topBarWindow.heightPixels - shipWindow.heightPixels) / 2;
            int shipXPad = targetWidthSpace / 2;
            
            shipWindow.rectTransform.anchoredPosition = new Vector2(shipElement.widthPixels + shipXPad, -topBarHeight - targetHeightSpace);
            
            // configure background
            // let unity decide the size of the image. because i'm too stupid to figure out how to do it otherwise
            spaceBackground.rectTransform.anchoredPosition = Vector2.zero;
            // Native size takes the sprite's own pixel size, which is then centered on the canvas.
            spaceBackground.background.image.SetNativeSize(); // will take the size of the sprite
            spaceBackground.rectTransform.anchoredPosition = new Vector2((cw - spaceBackground.background.rectTransform.sizeDelta.x) / 2f, -(ch - spaceBackground.background.rectTransform.sizeDelta.y) / 2f);
            // Scale returns to 1 first so an earlier doubling is dropped when the canvas shrinks.
            spaceBackground.background.rectTransform.localScale = new Vector2(1, 1); 
            if(cw > spaceBackground.background.rectTransform.sizeDelta.x || ch > spaceBackground.background.rectTransform.sizeDelta.y) { // basically if the screen is bigger horizontally / vertically than the image, we need to scale it up 
                spaceBackground.background.rectTransform.localScale = new Vector2(2, 2);
                // Re-centered with the doubled size: an 800x450 image on a 960x540 canvas becomes
                // 1600x900 placed at -320, 180.
                spaceBackground.rectTransform.anchoredPosition = new Vector2((cw - spaceBackground.background.rectTransform.sizeDelta.x * 2) / 2f, -(ch - spaceBackground.background.rectTransform.sizeDelta.y * 2) / 2f);
            }
        }

        // Saved after any rescale so the next call compares against the final size.
        canvasWidth = cw;
        canvasHeight = ch;
    }
    
    /// <summary> Reset all aspects of screen to default state so it won't render. This does NOT stop threads, so various stuff could still end up being changed / updated </summary>
    public void Reset()
    {
        // Cleared first so Validate calls made during the reset return early.
        isActive = false;
        
        EndAllAnimations();
        
        if(shipElement != null){
            shipElement.handler.SetParentTempRoot();
            shipElement.rectTransform.anchoredPosition = Vector2.zero;
        }
        
        topBarWindow.Hide();
        rightBarWindow.Hide();
        shipWindow.Hide();

        stealShipElement.UnStealItem();
        
        // disable item handlers
        ItemDefaultActivateHandler.current.Disable();
        ItemMouseDoubleClickHandler.current.Disable();
        ItemMouseDragHandler.current.Disable();
        ItemMouseHandler.current.Disable();
        ItemQuickTransferHandler.current.Disable();
        ItemSelectHandler.current.Disable();
        ItemTooltipHandler.current.Disable();
        ItemContextHandler.current.Disable();
        
        
        spaceBackground.Hide();

        WindowsHandler.HideAllMovable();
    }
    
    /// <summary> This will activate the screen as usual, attaching the given ship and any editable ship inventories. Reverts any threads. </summary>
    /// <param name="ship"></param>
    public void StartShip(GameItem ship)
    {
        // Reset runs first so a new ship replaces any previous one. A null ship leaves the scene
        // hidden and inactive.
        Reset();

        if (ship == null) return;


        if (ship is GameItemElement shipElement)
        {
            this.shipElement = shipElement;
            // Expelled from its inventory before being reparented to the window root.
            shipElement.parentInventory?.Expel(shipElement);
            shipElement.handler.SetParentWindowRoot();
            shipElement.rectTransform.anchoredPosition = Vector2.zero;
        }

        topBarWindow.Show();
        rightBarWindow.Show();
        
        stealShipElement.StealItem(ship);
        
        shipWindow.SetTitle(ship.GetDisplayName(false));
        shipWindow.Validate();
        shipWindow.Show();
        
        // reenable item handlers
        ItemDefaultActivateHandler.current.Enable();
        ItemMouseDoubleClickHandler.current.Enable();
        ItemMouseDragHandler.current.Enable();
        ItemMouseHandler.current.Enable();
        ItemQuickTransferHandler.current.Enable();
        ItemSelectHandler.current.Enable();
        ItemSelectHandler.current.auto = false; // set false cuz first update
        ItemTooltipHandler.current.Enable();
        ItemContextHandler.current.Enable();
               
        // Sent to the back before showing so it draws behind the windows.
        spaceBackground.ToBack();
        spaceBackground.Show();
        
        // Must be set before Validate, which returns early while inactive.
        isActive = true;
        Validate();
    }

    public ShipScene SetShipWindowTransparency(float shipWindowTransparency)
    {
        shipWindow.SetTransparency(shipWindowTransparency);

        return this;
    }

    public float GetShipWindowTransparency()
    {
        return shipWindow.transparency;
    }

    public void EndAllAnimations()
    {
    }
}
