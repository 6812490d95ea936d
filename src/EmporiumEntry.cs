/*
 * Builds and lays out every store-screen inventory window as a single scene singleton, then routes
 * item events, ownership queries and store entry and exit through them. Start creates each
 * PixelWindow with its grid or slot inventory, wires add and remove callbacks into PlayerStore,
 * places the fixed fixtures, then either loads a save or starts a new game. Update re-runs the
 * canvas-driven layout when the canvas size changes, picks which item input handlers are active,
 * and drives a one-second tick over store items. OnLeaveStore snapshots open panels and movable
 * windows before hiding the store, and RestoreStoreUIAfterReturn reopens them once. The response
 * window pair shows choice items whose actions are looked up in the shared choices list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using EPOOutline;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using UnityEngine.SceneManagement;
using Unity.Mathematics;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Random = UnityEngine.Random;

/// <summary>
/// Most windows and inventories are created in Start rather than Awake, so members such as
/// invWindow stay null until Start has run; anything that can fire earlier has to check for that,
/// as OnLetterboxLayoutChanged does.
/// </summary>
public class EmporiumEntry : MonoBehaviour
{
    public PixelPerfectCamera pixelPerfectCamera;
    public Outliner outliner;
    /// <summary>
    /// There are two choice windows. The plain pair built by InitResponseWindow has no close button
    /// and the Closable pair has one; SetResponseWindow and ShowResponseWindow pick between them by
    /// the closable flag.
    /// </summary>
    public PixelWindow responseWindow;
    public GameGridInventory responseInventory;
    public PixelWindow responseWindowClosable;
    public GameGridInventory responseInventoryClosable;
    /// <summary>
    /// Choice items paired with the action run when the item is activated. SetResponseWindow stores
    /// the caller's list object itself, so when HideResponseWindow clears this list, the caller's
    /// list is emptied too.
    /// </summary>
    public List<(GameItem, Action)> choices;
    // New AfterhourLocation on for floor and 2 pocket
    public PixelWindow afterhourWindow;
    /// <summary>
    /// Built by SetupAfterhourInv: a 12x9 ground grid plus left, backpack and right pocket slots,
    /// all attached to afterhourWindow as one machinery panel row.
    /// </summary>
    public GameGridInventory afterhourInventory;
    public GameSlotInventory afterhourPocketSlotInvLeft;
    public GameSlotInventory afterhourPocketSlotInvBackpack;
    public GameSlotInventory afterhourPocketSlotInvRight;
    /// <summary>
    /// Square 10x10 grid (FIXTURE_UPGRADE_Y is used for both sides) that Start attaches to
    /// hirelingWindow; unlike most inventories here it is a public field, not a property.
    /// </summary>
    public GameGridInventory hirelingInv;

    public static EmporiumEntry Instance { get; private set; }

    /// <summary>
    /// Keeps the first instance as Instance. A later duplicate destroys only this component, not
    /// its GameObject, and returns before subscribing to LetterboxManager.LayoutChanged, so only
    /// the kept instance reacts to layout changes.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        else
        {
            Instance = this;
        }
        LetterboxManager.LayoutChanged += OnLetterboxLayoutChanged;
    }

    private void OnDestroy()
    {
        // LayoutChanged is a static event, so without this unsubscribe it would keep calling into
        // this destroyed component after a scene change.
        LetterboxManager.LayoutChanged -= OnLetterboxLayoutChanged;
    }

    // Re-layout the store windows whenever the letterbox layout changes.
    private void OnLetterboxLayoutChanged()
    {
        // Layout events that arrive before Start has built invWindow, or that reach a
        // non-singleton copy, are ignored; otherwise the layout is forced even when the canvas
        // size has not changed.
        if (Instance != this || invWindow == null) return;
        Validate(true);
    }

    // Public GameObjects for Locale
    public GameObject storeInteractables;
    public GameObject storePhysical;

    // Counter and items
    const int COUNTER_WIDTH = 18;
    /// <summary>
    /// Counter grid size in cells. COUNTER_WIDTH sizes the front, back and spare back counter
    /// grids; ResetFrontCounterGrid restores the front grid to 18 by COUNTER_HEIGHT.
    /// </summary>
    const int COUNTER_HEIGHT = 4;
    public PixelWindow invWindow { get; private set; }
    public GameGridInventory invElement { get; set; }
    public PixelWindow showcaseWindow { get; private set; }
    /// <summary>
    /// The display case starts as a 7x5 grid; the _I and _II pairs below (8x6 and 9x7) match the
    /// literal shapes set by UpgradeDisplayCaseI and UpgradeDisplayCaseII.
    /// </summary>
    public const int SHOWCASE_X = 7;
    public const int SHOWCASE_Y = 5;
    // Fixture upgrades (networkUpgrade)
    public const int FIXTURE_UPGRADE_X = 17;
    /// <summary>
    /// FIXTURE_UPGRADE_Y is also the row count of the player inventory at every width and both
    /// sides of the hireling grid, so changing it resizes those as well.
    /// </summary>
    public const int FIXTURE_UPGRADE_Y = 10;
    public const int SHOWCASE_X_I = 8;
    public const int SHOWCASE_Y_I = 6;
    public const int SHOWCASE_X_II = 9;
    public const int SHOWCASE_Y_II = 7;

    public GameGridInventory showcaseElement { get; private set; }
    // Added other three inventories
    public PixelWindow docInvWindow { get; private set; }
    public GameSlotInventory docInvElement { get; private set; }

    public PixelWindow trashInvWindow { get; private set; }
    public GameSlotInventory trashInvElement { get; private set; }
    /// <summary>
    /// Slot inventory with no window. Start deactivates its GameObject, and it accepts any item.
    /// </summary>
    public GameSlotInventory swapBufferElement { get; private set; }

    public PixelWindow drainInvWindow { get; private set; }
    public GameSlotInventory drainInvElement { get; private set; }

    public PixelWindow frontInvWindow { get; private set; }
    public GameGridInventory frontInvinvElement { get; private set; }
    public PixelWindow backInvWindow { get; private set; }
    public GameGridInventory backInvinvElement { get; private set; }
    /// <summary>
    /// An extra 18x4 grid that Start never attaches to a window. Among the methods here, only the
    /// ownership queries GetAllOwnedItems and GetAllOwnedItemsShallow read it.
    /// </summary>
    public GameGridInventory backInvinvElementCounter { get; private set; }
    public PixelWindow bazarLeftInvWindow { get; private set; }
    public GameGridInventory bazarLeftinvElement { get; private set; }
    public PixelWindow hiddenWindow { get; private set; }
    public GameGridInventory hiddenElement { get; private set; }
    public PixelWindow faucetWindow { get; private set; }
    public GameSlotInventory faucetElement { get; private set; }
    public PixelWindow cassettePlayerWindow { get; private set; }
    public GameSlotInventory cassettePlayerElement { get; private set; }
    public PixelWindow vendingMachineWindow { get; private set; }
    public GameSlotInventory vendingMachineElement { get; private set; }
    public PixelWindow vendingFountainWindow { get; private set; }
    public GameSlotInventory vendingFountainElement { get; private set; }
    /// <summary>
    /// 50x50 grid with no window; GetItemFromSoldElement searches its direct children by uniqueId.
    /// </summary>
    public GameGridInventory soldElement { get; private set; }
    /// <summary>
    /// Backpack chosen for an afterhour outing. TransferBackpackToInv moves it into the backpack
    /// pocket and always sets this back to null.
    /// </summary>
    public GameItem selectedBackpack { get; set; }

    public PixelWindow hirelingWindow { get; private set; }

    /// <summary>
    /// References to the fixture items placed by AddAlwayItems. They stay null until Start calls
    /// it, and ApplyFaucetState and the fixture grid upgrades read them.
    /// </summary>
    public GameItem dossier { get; set; }
    public GameItem trashcan { get; set; }
    public GameItem drain { get; set; }
    public GameItem faucet { get; set; }
    public GameItem cassettePlayer { get; set; }

    public GameGridInventory trashcanInvElement { get; set; }

    /// <summary>
    /// Overwritten with 5.63 and 24 by UpgradeDisplayCaseII.
    /// </summary>
    public float displayCaseX = 5.199f;
    public float displayCaseY = 27.9f;
    /// <summary>
    /// -1 never equals a real canvas size, so the first Validate call always runs the full layout,
    /// even with force false.
    /// </summary>
    public int canvasWidth = -1;
    public int canvasHeight = -1;

    /// <summary>
    /// Holds a Time.realtimeSinceStartup reading taken before the scene load. Any value at or below
    /// zero means no measurement is pending, and the logging coroutine resets it to -1 after use.
    /// </summary>
    public static float sceneLoadStartTime = -1f;

    /// <summary>
    /// Order matters here. Every window must exist before the first Validate, because Validate
    /// positions all of them, including the response and afterhour windows. The fixtures must be
    /// placed by AddAlwayItems before the upgrade and faucet loaders read dossier, trashcan and
    /// faucet.
    /// </summary>
    void Start()
    {
        // Measures the whole of Start for the total load-time log at the end.
        var totalSw = Stopwatch.StartNew();
        
        // Audio stays paused through window setup, save loading, layout and locale, and resumes
        // only after all of them are done.
        AudioManager.Instance.PauseAllSource();
        Debug.Log($"Starting EmporiumEntry...");

        TooltipContainer.isPaused = false;

        // Every window below follows the same pattern: create it, set transparency, attach its
        // inventory, then Validate, so widthPixels and heightPixels hold real values before any
        // position is computed from them.
        vendingFountainWindow = new PixelWindow(false, null, WindowStyle.Classic);
        vendingFountainWindow.SetTransparency(1);
        vendingFountainElement = new GameSlotInventory();
        vendingFountainElement.SetTransparency(1);
        vendingFountainWindow.Attach(vendingFountainElement);
        vendingFountainWindow.Validate(); // if not validate, it wont have proper width yet
        vendingFountainWindow.handler.gameObject.name = "Node VendingFountainWindow";

        vendingMachineWindow = new PixelWindow(false, null, WindowStyle.Classic);
        vendingMachineWindow.SetTransparency(1);
        vendingMachineElement = new GameSlotInventory();
        vendingMachineElement.SetTransparency(1);
        vendingMachineWindow.Attach(vendingMachineElement);
        vendingMachineWindow.Validate(); // if not validate, it wont have proper width yet
        vendingMachineWindow.handler.gameObject.name = "Node VendingMachineWindow";

        // The front counter is shown here while being built, then hidden again near the end of
        // Start; ShowFrontWindow later brings it back, placed above the back counter.
        frontInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        frontInvWindow.SetTransparency(0.99f);
        frontInvinvElement = new GameGridInventory(COUNTER_WIDTH, 4);
        frontInvinvElement.SetTransparency(0.99f);
        frontInvWindow.Attach(frontInvinvElement);
        frontInvWindow.Validate(); // if not validate, it wont have proper width yet
        frontInvWindow.Show();
        frontInvWindow.handler.gameObject.name = "Node FrontInvWindow";
        // The front counter's slot priority function returns 8, while the other store inventories
        // return 4.
        frontInvinvElement.slotPriorityFunc = (_, _, _) => 8;

        showcaseWindow = new PixelWindow(false, null, WindowStyle.Classic);
        showcaseWindow.SetTransparency(0.99f);
        showcaseElement = new GameGridInventory(SHOWCASE_X, SHOWCASE_Y);
        showcaseElement.SetTransparency(0.8f);
        showcaseWindow.Attach(showcaseElement);
        showcaseWindow.HideBorder();
        showcaseElement.HideBorder();
        showcaseWindow.Validate(); // if not validate, it wont have proper width yet
        showcaseWindow.Show();
        showcaseElement.slotPriorityFunc = (_, _, _) => 4;

        docInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        docInvWindow.SetTransparency(1);
        docInvElement = new GameSlotInventory();
        docInvElement.SetTransparency(1);
        docInvWindow.Attach(docInvElement);
        docInvWindow.Validate(); // if not validate, it wont have proper width yet
        docInvWindow.Show();
        showcaseElement.slotPriorityFunc = (_, _, _) => 4;

        trashInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        trashInvWindow.SetTransparency(1);
        trashInvElement = new GameSlotInventory();
        trashInvElement.SetTransparency(1);
        trashInvWindow.Attach(trashInvElement);
        trashInvWindow.Validate(); // if not validate, it wont have proper width yet
        trashInvWindow.Show();
        trashInvElement.slotPriorityFunc = (_, _, _) => 4;
        
        // Built without a window and kept inactive; its add check returns true for every item.
        swapBufferElement = new GameSlotInventory();
        swapBufferElement.mayInventoryAddItemFunc = (_, _) => true;
        swapBufferElement.handler.gameObject.name = "Node SwapBuffer";
        swapBufferElement.handler.gameObject.SetActive(false);

        drainInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        drainInvWindow.SetTransparency(1);
        drainInvElement = new GameSlotInventory();
        drainInvElement.SetTransparency(1);
        drainInvWindow.Attach(drainInvElement);
        drainInvWindow.Validate(); // if not validate, it wont have proper width yet
        drainInvWindow.Show();
        drainInvElement.slotPriorityFunc = (_, _, _) => 4;

        // Player side Default small inv
        invWindow = new PixelWindow(false, null, WindowStyle.Classic);
        // The player inventory starts 24 wide by FIXTURE_UPGRADE_Y (10) rows. SetBigInv and
        // SetSmallInv later change only the width.
        invElement = new GameGridInventory(24, FIXTURE_UPGRADE_Y);
        invWindow.Attach(invElement);
        invWindow.Validate(); // if not validate, it wont have proper width yet
        invWindow.Show();
        invElement.slotPriorityFunc = (_, _, _) => 4;

        backInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        backInvWindow.SetTransparency(0.85f);
        backInvinvElement = new GameGridInventory(COUNTER_WIDTH, 4);
        backInvinvElement.SetTransparency(0.85f);
        backInvWindow.Attach(backInvinvElement);
        backInvWindow.HideBorder();
        backInvinvElement.HideBorder();
        backInvWindow.Validate(); // if not validate, it wont have proper width yet
        backInvWindow.Show();
        backInvinvElement.slotPriorityFunc = (_, _, _) => 4;

        // Created only as an inventory. Start neither attaches it to a window nor shows it.
        backInvinvElementCounter = new GameGridInventory(COUNTER_WIDTH, 4);

        hiddenWindow = new PixelWindow(false, null, WindowStyle.Classic);
        hiddenWindow.SetTransparency(0.99f);
        hiddenElement = new GameGridInventory(2, 2);
        hiddenElement.SetTransparency(0.8f);
        hiddenWindow.Attach(hiddenElement);
        hiddenWindow.HideBorder();
        hiddenElement.HideBorder();
        hiddenWindow.Validate(); // if not validate, it wont have proper width yet
        hiddenWindow.Show();
        hiddenElement.slotPriorityFunc = (_, _, _) => 4;
        // The hidden compartment window is built, validated and shown so it has a size, then its
        // GameObject is deactivated.
        hiddenWindow.rectTransform.gameObject.SetActive(false);

        // Initialize faucet window
        faucetWindow = new PixelWindow(false, null, WindowStyle.Classic);
        faucetWindow.SetTransparency(1);
        faucetElement = new GameSlotInventory();
        faucetElement.SetTransparency(1);
        faucetWindow.Attach(faucetElement);
        faucetWindow.Validate();
        faucetWindow.Show();
        faucetElement.slotPriorityFunc = (_, _, _) => 4;

        // Initialize cassette player window
        cassettePlayerWindow = new PixelWindow(false, null, WindowStyle.Classic);
        cassettePlayerWindow.SetTransparency(1);
        cassettePlayerElement = new GameSlotInventory();
        cassettePlayerElement.SetTransparency(1);
        cassettePlayerWindow.Attach(cassettePlayerElement);
        cassettePlayerWindow.Validate();
        cassettePlayerWindow.Show();
        cassettePlayerElement.slotPriorityFunc = (_, _, _) => 4;

        // The hireling window is validated so it has a size, but Start never shows it.
        hirelingWindow = new PixelWindow(false, null, WindowStyle.Classic);
        hirelingWindow.SetTransparency(1);
        hirelingInv = new GameGridInventory(FIXTURE_UPGRADE_Y, FIXTURE_UPGRADE_Y);
        hirelingInv.SetTransparency(1);
        hirelingWindow.Attach(hirelingInv);
        hirelingWindow.Validate();

        // The bazar window is not shown here. Validate gives it the fixed position (42, -57)
        // instead of a canvas-relative one.
        bazarLeftInvWindow = new PixelWindow(false, null, WindowStyle.Classic);
        bazarLeftInvWindow.SetTransparency(0.5f);
        bazarLeftinvElement = new GameGridInventory(24, COUNTER_HEIGHT);
        bazarLeftinvElement.SetTransparency(0.8f);
        bazarLeftInvWindow.Attach(bazarLeftinvElement);
        bazarLeftInvWindow.Validate(); // if not validate, it wont have proper width yet
        bazarLeftinvElement.slotPriorityFunc = (_, _, _) => 4;

        // Must run before any Validate call, because Validate reads afterhourWindow's width and
        // height.
        SetupAfterhourInv();

        // Player side big inventory
        soldElement = new GameGridInventory(50, 50);

        // Turning every handler off and then on leaves all of them enabled, with
        // ItemSelectHandler.auto set to false, until the first Update picks the mode for each
        // frame.
        DisableAllHandlers();
        EnableAllHandlers();

        // Add and remove callbacks on the back counter, player inventory and front counter report
        // each item to the matching PlayerStore area method. This keeps the store's per-area
        // records in step with what the grids hold.
        backInvinvElement.onSlotAddItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.AddedItemToWeightedArea(addedItem);
        };

        backInvinvElement.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.RemovedItemToWeightedArea(addedItem);
        };

        invElement.onSlotAddItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.AddedItemToMainInvArea(addedItem);
        };

        invElement.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.RemovedItemToMainInvArea(addedItem);
        };

        frontInvinvElement.onSlotAddItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.AddedItemToClientArea(addedItem);
        };

        frontInvinvElement.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.RemovedItemToClientArea(addedItem);
        };

        // The display case reports additions through the Late add hook, while the other grids use
        // the End hook; removals use the End hook everywhere.
        showcaseElement.onSlotAddItemLateFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.AddedItemToDisplayCase(addedItem);
        };

        showcaseElement.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            PlayerStore.Instance.RemovedItemToDisplayCase(addedItem);
        };

        hiddenElement.onSlotRemoveItemEndFunc += delegate (GameItem addedItem, GameInventory parentInventory, SlotMarker slot)
        {
            // Contraband items stay hidden when removed from a hidden compartment;
            // only non-contraband items become visible again.
            if (!ContrabandHelper.IsSmugglerBay(addedItem))
            {
                addedItem.DisableTag("ITEM_HIDDEN_TAG", false);
            }
        };

        // The player inventory, display case and hidden compartment accept owned items only. The
        // two counters below accept everything except hazardous waste, which they refuse only
        // while the map reports the player outside.
        invElement.mayInventoryAddItemFunc = (item, _) => CanInsertIntoPlayerInventories(item);
        showcaseElement.mayInventoryAddItemFunc = (item, _) => CanInsertIntoPlayerInventories(item);
        hiddenElement.mayInventoryAddItemFunc = (item, _) => CanInsertIntoPlayerInventories(item);
        frontInvinvElement.mayInventoryAddItemFunc = (item, _) =>
        {
            if (GeneralHelper.IsHazardousWaste(item) && MapUIManager.Instance.IsOutside)
            {
                return false;
            }
            return true;
        };
        backInvinvElement.mayInventoryAddItemFunc = (item, _) =>
        {
            if (GeneralHelper.IsHazardousWaste(item) && MapUIManager.Instance.IsOutside)
            {
                return false;
            }
            return true;
        };

        
        // Response windows and fixtures are created before any save is loaded, so the fixture
        // upgrade loader below finds dossier and trashcan already in place.
        InitResponseWindow();
        AddAlwayItems();

        // PreLoadStore supplies a store read ahead of the full load. It feeds only the display
        // case and fixture upgrades, and both return early for a new game (saveSlot -1).
        PlayerStore preloadedStore = PlayerStore.PreLoadStore();
        LoadDisplayCaseUpgrade(preloadedStore);
        LoadFixtureUpgrades(preloadedStore);
        // saveSlot -1 marks a new game; any other slot loads that save, and the morning report
        // appears only when the loaded store has night logs.
        if (NewGameData.Instance != null && NewGameData.Instance.saveSlot != -1)
        {
            Debug.Log("Loaded save slot: " + NewGameData.Instance.saveSlot);
            PlayerStore.Instance.LoadGame();
            
            // Only show morning report if there are night logs
            if (PlayerStore.Instance.nightLogs.Count > 0)
            {
                StartOfDayUIManager.Instance.ShowMorningReport();
            }
        }
        else
        {
            // New-game order: start the store, apply the perks that act before items, add starting
            // items, handle the intro skip, then apply the remaining perks before the single save.
            PlayerStore.Instance.StartNewGame();
            StartingPerkContent.HandleNewGamePerkBeforeItems();
            AddStartingItem();
            PlayerStore.Instance.HandleSkipIntro();
            StartingPerkContent.HandleNewGamePerk();
            // persist the new game's monthly schedule + day-1 state into the
            // active slot before any loading screen can hydrate from it
            PlayerStore.Instance.InitialSave();
        }

        // Reads the live PlayerStore.Instance rather than preloadedStore, so it reflects the game
        // just loaded or just created. It also needs faucet, which AddAlwayItems has already set.
        LoadFaucetUpdate(PlayerStore.Instance);

        // SetAspectRatio only asks LetterboxManager to refresh. HandleLocale starts a locale
        // change that finishes in a coroutine after Start returns.
        SetAspectRatio();
        HandleLocale();
        
        AudioManager.Instance.ResumeAllSource();

        frontInvWindow.Hide();

        EmporiumOption.Instance.ApplySetting(false);
        EmporiumOption.Instance.ApplyPixelPerfectCamera();


        // Each SetAsFirstSibling moves its window to the start of its sibling list. After these
        // three calls the vending machine window comes first, then the fountain, then the front
        // counter, and in Unity UI all three draw beneath their later siblings.
        frontInvWindow.handler.gameObject.transform.SetAsFirstSibling();
        vendingFountainWindow.handler.gameObject.transform.SetAsFirstSibling();
        vendingMachineWindow.handler.gameObject.transform.SetAsFirstSibling();

        StoreSoundPlayer.Instance.PlayStoreAmbient();

        Debug.Log($"[EmporiumEntry.Start] TOTAL load time: {totalSw.ElapsedMilliseconds}ms");
        
        // Log scene transition time (from LoadScene call to Start())
        if (sceneLoadStartTime > 0)
        {
            StartCoroutine(LogSceneTransitionOnFirstFrame());
        }
    }
    
    /// <summary>
    /// Waits until the end of the first frame after Start, so the logged time also covers rendering
    /// that frame. Example: a start reading of 12.0 s and a frame-end reading of 12.85 s logs
    /// 850ms.
    /// </summary>
    private IEnumerator LogSceneTransitionOnFirstFrame()
    {
        yield return new WaitForEndOfFrame();
        float sceneTransitionMs = (Time.realtimeSinceStartup - sceneLoadStartTime) * 1000f;
        Debug.Log($"[EmporiumEntry.Start] Scene transition (LoadScene call -> first frame rendered): {sceneTransitionMs:F0}ms");
        sceneLoadStartTime = -1f; // Reset for next load
    }

    /// <summary>
    /// Restores the front counter grid to 18x4, while ExpandFrontCounterGrid switches it to 14x21.
    /// Both validate the grid but not its window.
    /// </summary>
    public void ResetFrontCounterGrid()
    {
        frontInvinvElement.SetShape(18, COUNTER_HEIGHT);
        frontInvinvElement.Validate();
    }

    public void ExpandFrontCounterGrid()
    {
        frontInvinvElement.SetShape(14, 21);
        frontInvinvElement.Validate();
    }

    /// <summary>
    /// The locale switch runs as a coroutine on this component, so it stops if the component is
    /// destroyed before it finishes.
    /// </summary>
    void ChangeLanguage(string localeCode)
    {
        StartCoroutine(LocHelper.SetLocale(localeCode));
    }

    /// <summary>
    /// Applies at most one display case upgrade, and only for a loaded save. SHOWCASE_II is checked
    /// first and wins over SHOWCASE_I.
    /// </summary>
    public void LoadDisplayCaseUpgrade(PlayerStore preloadedStore)
    {
        if (preloadedStore == null) return;
        if (NewGameData.Instance == null || NewGameData.Instance.saveSlot == -1) return;

        if (preloadedStore.networkUpgrade["SHOWCASE_II"].IsUnlocked())
        {
            UpgradeDisplayCaseII();
        }
        else if (preloadedStore.networkUpgrade["SHOWCASE_I"].IsUnlocked())
        {
            UpgradeDisplayCaseI();
        }
    }


    // Fixture grid expansion for network fixtures
    public void LoadFixtureUpgrades(PlayerStore preloadedStore)
    {
        // Unlike the display case loader, this one looks keys up with TryGetValue, so a missing
        // entry just skips that upgrade.
        if (preloadedStore == null || preloadedStore.networkUpgrade == null) return;
        if (NewGameData.Instance == null || NewGameData.Instance.saveSlot == -1) return;

        if (preloadedStore.networkUpgrade.TryGetValue("DOSSIER_UPGRADE", out NetworkUpgrade dossierUp)
            && dossierUp.IsUnlocked())
        {
            UpgradeDossier();
        }

        if (preloadedStore.networkUpgrade.TryGetValue("TRASHCAN_UPGRADE", out NetworkUpgrade trashcanUp)
            && trashcanUp.IsUnlocked())
        {
            UpgradeTrashcan();
        }
    }

    // Expand the dossier fixture grid to the upgraded size
    public void UpgradeDossier()
    {
        UpgradeFixtureGrid(dossier);
    }

    // Expand the trashcan fixture grid to the upgraded size
    public void UpgradeTrashcan()
    {
        UpgradeFixtureGrid(trashcan);
    }

    // Shared grid-expansion logic for the fixtures
    static void UpgradeFixtureGrid(GameItem fixture)
    {
        // Works only when the fixture has a content window whose child is a GameGridInventory. It
        // returns early when the grid is already 17x10, so a second call changes nothing. After
        // SetShape, the grid is validated first and then its window, so the window picks up the
        // new grid size.
        if (fixture == null || fixture.contentWindow == null) return;

        GameGridInventory grid = fixture.contentWindow.child as GameGridInventory;
        if (grid == null) return;

        if (grid.inventoryShape.width == FIXTURE_UPGRADE_X && grid.inventoryShape.height == FIXTURE_UPGRADE_Y)
            return;

        grid.SetShape(FIXTURE_UPGRADE_X, FIXTURE_UPGRADE_Y);
        grid.Validate();
        fixture.contentWindow.Validate();
    }

    /// <summary>
    /// Either tap upgrade counts as unlocked. This reads the passed store's networkUpgrade, while
    /// IsWaterTapUnlocked below asks NetworkUpgrade directly.
    /// </summary>
    public void LoadFaucetUpdate(PlayerStore preloadedStore)
    {
        if (preloadedStore == null) return;
        bool tapUnlocked = preloadedStore.networkUpgrade["RUSTWATER_TAP"].IsUnlocked()
                         || preloadedStore.networkUpgrade["GUTTERFLOW_TAP"].IsUnlocked();
        ApplyFaucetState(tapUnlocked);
    }

    /// <summary>
    /// Static check that needs no store instance. OnArriveStore uses it to decide whether the
    /// faucet window is active.
    /// </summary>
    public static bool IsWaterTapUnlocked()
    {
        return NetworkUpgrade.IsUnlocked("RUSTWATER_TAP") || NetworkUpgrade.IsUnlocked("GUTTERFLOW_TAP");
    }

    /// <summary>
    /// Swaps the faucet sprite and shape, then the wall and wire sprites (wall1 and wire1 when
    /// unlocked, wall2 and wire2 otherwise). The renderers are skipped when StoreUIManager or the
    /// renderer is missing. faucet must already be set by AddAlwayItems.
    /// </summary>
    public void ApplyFaucetState(bool tapUnlocked)
    {
        faucet.SetSpriteAndShape("Items/items_furniture", tapUnlocked ? "faucet1" : "faucet");
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.wallRenderer != null)
            StoreUIManager.Instance.wallRenderer.sprite = tapUnlocked ? StoreUIManager.Instance.wall1 : StoreUIManager.Instance.wall2;
        if (StoreUIManager.Instance != null && StoreUIManager.Instance.wireRenderer != null)
            StoreUIManager.Instance.wireRenderer.sprite = tapUnlocked ? StoreUIManager.Instance.wire1 : StoreUIManager.Instance.wire2;

        // Show or hide faucet window based on unlocked state
        if (faucetWindow != null && faucetWindow.rectTransform != null)
        {
            if (tapUnlocked)
            {
                // Show window and restore its position
                Vector2 savedPosition = faucetWindow.rectTransform.anchoredPosition;
                faucetWindow.Show();
                faucetWindow.rectTransform.anchoredPosition = savedPosition;
            }
            else
            {
                faucetWindow.Hide();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

        // On most frames this call is cheap: with force false it redoes the layout only when the
        // canvas size differs from the last recorded one.
        Validate(false);

        // The handler mode is chosen again every frame. While store UI is hovered, only dragging
        // stays on, plus selection while an item is equipped. The debug ownership toggle disables
        // every handler, and otherwise all handlers are enabled.
        if (StoreUIManager.Instance.hoveringStoreUI)
        {
            DisableAllHandlersExceptDrag();
        }
        else if (DebugOwnershipToggleMode.Instance != null)
        {
            DisableAllHandlers();
        }
        else
        {
            EnableAllHandlers();
        }

        // Subtracting 1 instead of resetting keeps the remainder, so ticks stay one second apart
        // on average. Example: 0.98 plus a 0.05 frame gives 1.03, one tick fires, and 0.03 carries
        // over. At most one tick fires per frame, so a 2.5 s frame is caught up over the following
        // frames.
        oneSecondTimer += Time.deltaTime;

        if (oneSecondTimer >= 1f)
        {
            oneSecondTimer = oneSecondTimer - 1f;

            // The prefix runs before any item tick, so the scanner flag is already false when the
            // item ticks start.
            OneSecPrefixFunction();

            foreach (var item in GetAllItems())
            {
                if (item != null && item.onOneSecondItemFunc != null)
                {
                    // Each item is ticked with its current parent inventory and no slot; only
                    // items in the inventories GetAllItems walks are ticked.
                    item.onOneSecondItemFunc(item, item.parentInventory, null);
                }
            }
        }
    }

    /// <summary>
    /// Seconds accumulated since the last one-second tick. A tick lowers it by exactly 1, so a very
    /// long frame can leave it at 1 or more.
    /// </summary>
    private float oneSecondTimer = 0f;

    public void OneSecPrefixFunction()
    {
        PlayerStore.Instance.isGeneScannerScanning = false;
    }

    /// <summary>
    /// Enables every item input handler, and sets ItemSelectHandler.auto to false each time it
    /// runs.
    /// </summary>
    public void EnableAllHandlers()
    {
        ItemDefaultActivateHandler.current.Enable();
        ItemMouseDoubleClickHandler.current.Enable();
        ItemMouseDragHandler.current.Enable();
        ItemMouseHandler.current.Enable();
        ItemQuickTransferHandler.current.Enable();
        ItemQuickTransferAltHandler.current.Enable();
        ItemQuickTransferAltHandler1.current.Enable();
        ItemSelectHandler.current.Enable();
        ItemSelectHandler.current.auto = false;
        ItemTooltipHandler.current.Enable();
        ItemContextHandler.current.Enable();
    }
    public void DisableAllHandlers()
    {
        ItemDefaultActivateHandler.current.Disable();
        ItemMouseDoubleClickHandler.current.Disable();
        ItemMouseDragHandler.current.Disable();
        ItemMouseHandler.current.Disable();
        ItemQuickTransferHandler.current.Disable();
        ItemQuickTransferAltHandler.current.Disable();
        ItemQuickTransferAltHandler1.current.Disable();
        ItemSelectHandler.current.Disable();
        ItemTooltipHandler.current.Disable();
        ItemContextHandler.current.Disable();
    }
    /// <summary>
    /// Leaves ItemMouseDragHandler untouched, and keeps ItemSelectHandler enabled while it has an
    /// equipped item. A drag or an equipped selection in progress therefore survives while the
    /// pointer is over store UI.
    /// </summary>
    public void DisableAllHandlersExceptDrag()
    {
        ItemDefaultActivateHandler.current.Disable();
        ItemMouseDoubleClickHandler.current.Disable();
        ItemMouseHandler.current.Disable();
        ItemQuickTransferHandler.current.Disable();
        ItemQuickTransferAltHandler.current.Disable();
        ItemQuickTransferAltHandler1.current.Disable();
        if (!ItemSelectHandler.current.IsEquipped)
        {
            ItemSelectHandler.current.Disable();
        }
        ItemTooltipHandler.current.Disable();
        ItemContextHandler.current.Disable();
    }

    /// <summary>
    /// Lays out every store window from the size of the window UI canvas. Most y values divide the
    /// int height by 100 before scaling, which truncates it to whole hundreds. On a 960x540 canvas,
    /// 540 / 100 = 5, so the player inventory gets y = -(5 * 73) = -365 and the display case y =
    /// -(5 * 25.9) = -129.5.
    /// </summary>
    public void Validate(bool force = true)
    {
        RectTransform canvasRect = RenderHandler.current.windowUICanvasObject.GetComponent<RectTransform>();
        int newCanvasWidth = (int)canvasRect.sizeDelta.x;
        int newCanvasHeight = (int)canvasRect.sizeDelta.y;
        if ((newCanvasWidth != canvasWidth
            || newCanvasHeight != canvasHeight)
            || force)
        {
            newCanvasWidth = (int)canvasRect.sizeDelta.x;
            newCanvasHeight = (int)canvasRect.sizeDelta.y;

            // Centres the player inventory horizontally: x = width / 2 - widthPixels / 2. On a
            // 960-wide canvas with a 400-pixel window, that is 480 - 200 = 280.
            invWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 2 - invWindow.widthPixels / 2, -(newCanvasHeight / 100 * 73));
            invWindow.Validate(); // if not validate, it wont have proper width yet

            backInvWindow.rectTransform.anchoredPosition = GetBackInvPosition(newCanvasWidth, newCanvasHeight);
            backInvWindow.Validate(); // if not validate, it wont have proper width yet
            backInvinvElement.identifier = "backInv";
            // Update the front inv window position dynamically
            frontInvWindow.rectTransform.anchoredPosition = GetFrontInvPosition(newCanvasWidth, newCanvasHeight);
            frontInvWindow.Validate(); // if not validate, it wont have proper width yet

            // The x divisors are floats, so x scales smoothly with canvas width. For example, 960
            // / 7.599 gives about 126.3 for the display case.
            showcaseWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 7.599f, -(newCanvasHeight / 100 * 25.9f));
            showcaseWindow.Validate(); // if not validate, it wont have proper width yet

            docInvWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 1.2435f, -(newCanvasHeight / 100 * 39));
            docInvWindow.Validate(); // if not validate, it wont have proper width yet

            hiddenWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 1.2195f, -(newCanvasHeight / 100 * 17.5f));
            hiddenWindow.Validate(); // if not validate, it wont have proper width yet

            trashInvWindow.rectTransform.anchoredPosition = new Vector2((newCanvasWidth / 5.2f), -(newCanvasHeight / 100 * 69));
            trashInvWindow.Validate(); // if not validate, it wont have proper width yet

            faucetWindow.rectTransform.anchoredPosition = new Vector2((newCanvasWidth / 12.4f), -(newCanvasHeight / 100 * 52f));
            faucetWindow.Validate(); // if not validate, it wont have proper width yet

            cassettePlayerWindow.rectTransform.anchoredPosition = new Vector2((newCanvasWidth / 1.0928f), -(newCanvasHeight / 100 * 49f));
            cassettePlayerWindow.Validate(); // if not validate, it wont have proper width yet

            responseWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 2 - responseWindow.widthPixels / 2, -(newCanvasHeight / 100 * 40f));
            responseWindow.Validate();
            responseWindowClosable.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 2 - responseWindowClosable.widthPixels / 2, -(newCanvasHeight / 100 * 40f));
            responseWindowClosable.Validate();
            // afterhourWindow is validated before it is positioned, because both its x and its y
            // are computed from its own size. For example, y = -(540 - 200) = -340 for a
            // 200-pixel-high window on a 540-high canvas.
            afterhourWindow.Validate(); // if not validate, it wont have proper width yet
            afterhourWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 2.1f - afterhourWindow.widthPixels / 2, -(newCanvasHeight - afterhourWindow.heightPixels));

            drainInvWindow.rectTransform.anchoredPosition = new Vector2((newCanvasWidth / 100 * 7), (-(newCanvasHeight / 100 * 91)));
            drainInvWindow.Validate(); // if not validate, it wont have proper width yet

            // The bazar window uses a constant position that does not follow the canvas size.
            bazarLeftInvWindow.rectTransform.anchoredPosition = new Vector2(42, -57f);
            bazarLeftInvWindow.Validate(); // if not validate, it wont have proper width yet

            vendingFountainWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 100 * 36.9f, -(newCanvasHeight / 100 * 14.9f));
            vendingFountainWindow.Validate(); // if not validate, it wont have proper width yet

            vendingMachineWindow.rectTransform.anchoredPosition = new Vector2(newCanvasWidth / 100f * 58.6f, (-(newCanvasHeight / 100 * 15)));
            vendingMachineWindow.Validate(); // if not validate, it wont have proper width yet
            // The canvas scale is recomputed on every relayout, before docked windows and panels
            // are clamped to the new bounds.
            UpdateScaleFactor();


            // Re-clamp docked windows and panels to the updated canvas.
            PixelWindow.ReclampDockedWindows();
            UIDragHandler.ReclampDockedPanels();
        }

        // The sizes are stored on every call, including calls that skip the layout, so the next
        // call compares against the latest canvas size.
        canvasWidth = newCanvasWidth;
        canvasHeight = newCanvasHeight;
    }

    /// <summary>
    /// Panels and movable windows, the windows with their anchored positions, recorded by
    /// OnLeaveStore and consumed by RestoreStoreUIAfterReturn.
    /// </summary>
    readonly HashSet<GameObject> leaveStorePanels = new HashSet<GameObject>();
    readonly List<(PixelWindow, Vector2)> leaveStoreWindows = new List<(PixelWindow, Vector2)>();

    /// <summary>
    /// Runs once per snapshot. It clears leaveStoreSnapshotTaken first, so a second call before the
    /// next OnLeaveStore does nothing.
    /// </summary>
    public void RestoreStoreUIAfterReturn()
    {
        if (!leaveStoreSnapshotTaken) return;
        leaveStoreSnapshotTaken = false;

        foreach (var panel in leaveStorePanels)
        {
            // Panels that no longer exist or are already active are skipped. So are the
            // negotiation, phone, end-of-day, background-blocking and blackscreen panels, even
            // when they were recorded.
            if (panel == null || panel.activeSelf) continue;
            if (NegociationUIManager.Instance != null && panel == NegociationUIManager.Instance.uiObject) continue;
            if (PhoneUIManager.Instance != null && panel == PhoneUIManager.Instance.phonePanel) continue;
            if (EndOfDayUIManager.Instance != null && panel == EndOfDayUIManager.Instance.UI) continue;
            if (StoreUIManager.Instance != null && panel == StoreUIManager.Instance.backgroundBlocking) continue;
            if (StoreUIManager.Instance != null && StoreUIManager.Instance.blackscreen != null
                && panel == StoreUIManager.Instance.blackscreen.gameObject) continue;
            // Afterhour panels are not reopened on re-entry.
            if (MapUIManager.Instance != null && MapUIManager.Instance.IsAfterhourPanel(panel)) continue;
            panel.SetActive(true);
        }
        leaveStorePanels.Clear();

        // A recorded window reopens only if it still exists, is not visible, and none of its
        // parent item elements has been destroyed. The saved position is applied after Show, and
        // then the window re-checks its bounds.
        foreach (var (w, pos) in leaveStoreWindows)
        {
            if (w == null || w.handler == null || w.IsVisible()) continue;

            bool destroyed = false;
            foreach (var parentItem in w.parentItems)
            {
                if (parentItem is GameItemElement itemElement && itemElement.IsDestroyed())
                {
                    destroyed = true;
                    break;
                }
            }
            if (destroyed) continue;

            w.Show();
            w.rectTransform.anchoredPosition = pos;
            w.FixBounds();
        }
        leaveStoreWindows.Clear();
    }

    /// <summary>
    /// True from the moment OnLeaveStore records a snapshot until the next
    /// RestoreStoreUIAfterReturn. While it is true, further OnLeaveStore calls still close
    /// everything but record nothing, so the first snapshot is the one that is kept.
    /// </summary>
    bool leaveStoreSnapshotTaken;

    /// <summary>
    /// Hides the store in this order: record what to restore (first call only), fire the early mod
    /// hook, deactivate the store windows, close tool panels, sweep the remaining store panels,
    /// hide item windows, clear the front counter, then fire the late mod hook.
    /// </summary>
    public void OnLeaveStore()
    {
        bool recording = !leaveStoreSnapshotTaken;

        // Closes a panel only when it exists and is active, and records it for the return while a
        // snapshot is being taken.
        void CloseIfOpen(GameObject panel, Action close)
        {
            if (panel != null && panel.activeSelf)
            {
                if (recording) leaveStorePanels.Add(panel);
                close();
            }
        }

        if (recording)
        {
            leaveStoreSnapshotTaken = true;
            leaveStorePanels.Clear();
            leaveStoreWindows.Clear();

            // Active paper-group children and visible movable windows are captured before anything
            // is closed, since closing would make them inactive.
            if (PaperUIManager.Instance != null && PaperUIManager.Instance.paperUIGroup != null)
            {
                foreach (Transform child in PaperUIManager.Instance.paperUIGroup.transform)
                {
                    if (child.gameObject.activeSelf) leaveStorePanels.Add(child.gameObject);
                }
            }

            if (WindowsHandler.current != null && WindowsHandler.current.visibleWindows != null)
            {
                foreach (var w in WindowsHandler.current.visibleWindows)
                {
                    if (w != null && w.canMove && w.handler != null)
                        leaveStoreWindows.Add((w, w.rectTransform.anchoredPosition));
                }
            }
        }

        ModHook.FireOnLeavingStoreEarly();

        if (TutorialUIManager.Instance != null)
        {
            TutorialUIManager.Instance.OnLeaveStore();
        }

        // Only the store windows' GameObjects are deactivated, and the windows keep their
        // contents. The bazar, hireling, response and afterhour windows are not touched here.
        trashInvWindow.rectTransform.gameObject.SetActive(false);
        faucetWindow.rectTransform.gameObject.SetActive(false);
        drainInvWindow.rectTransform.gameObject.SetActive(false);
        cassettePlayerWindow.rectTransform.gameObject.SetActive(false);
        showcaseWindow.rectTransform.gameObject.SetActive(false);
        docInvWindow.rectTransform.gameObject.SetActive(false);
        frontInvWindow.rectTransform.gameObject.SetActive(false);
        backInvWindow.rectTransform.gameObject.SetActive(false);
        invWindow.rectTransform.gameObject.SetActive(false);
        vendingFountainWindow.rectTransform.gameObject.SetActive(false);
        vendingMachineWindow.rectTransform.gameObject.SetActive(false);
        hiddenWindow.rectTransform.gameObject.SetActive(false);

        // The phone is closed directly rather than through CloseIfOpen, so it is never recorded;
        // RestoreStoreUIAfterReturn also skips it.
        if (PhoneUIManager.Instance != null)
        {
            if (PhoneUIManager.Instance.phonePanel.activeSelf)
                PhoneUIManager.Instance.CloseUI();
        }
        CloseIfOpen(ReputationUIManager.Instance?.uiPanel, () => ReputationUIManager.Instance.CloseUI());
        CloseIfOpen(ClienteleUIManager.Instance?.panel, () => ClienteleUIManager.Instance.CloseUI());
        CloseIfOpen(AdvCalendarUIManager.Instance?.UIPanel, () => AdvCalendarUIManager.Instance.CloseUI());
        CloseIfOpen(PaperUIManager.Instance?.panel, () => PaperUIManager.Instance.CloseUI());
        CloseIfOpen(HandnoteUIManager.Instance?.panel, () => HandnoteUIManager.Instance.ClosePanel());
        CloseIfOpen(MultiPageUIManager.Instance?.panel, () => MultiPageUIManager.Instance.CloseUI());
        CloseIfOpen(RecordUIManager.Instance?.UIPanel, () => RecordUIManager.Instance.CloseUI());
        CloseIfOpen(LogUIManager.Instance?.UIPanel, () => LogUIManager.Instance.CloseUI());
        CloseIfOpen(ChemScannerUIManager.Instance?.panel, () => ChemScannerUIManager.Instance.Close());
        CloseIfOpen(WaterScannerUIManager.Instance?.panel, () => WaterScannerUIManager.Instance.Close());
        CloseIfOpen(WaterStripUIManager.Instance?.panel, () => WaterStripUIManager.Instance.Close());
        CloseIfOpen(ChemFinisherUIManager.Instance?.UIPanel, () => ChemFinisherUIManager.Instance.HideUI());
        CloseIfOpen(PlantAnalyserUIManager.Instance?.UIPanel, () => PlantAnalyserUIManager.Instance.HideUI());
        CloseIfOpen(RecorderUIManager.Instance?.UIPanel, () => RecorderUIManager.Instance.CloseUI());
        CloseIfOpen(LabelerUIManager.Instance?.panel, () => LabelerUIManager.Instance.CloseUI());
        CloseIfOpen(LabelerBlueUIManager.Instance?.panel, () => LabelerBlueUIManager.Instance.CloseUI());
        CloseIfOpen(PCUIManager.Instance?.panel, () => PCUIManager.Instance.HideUI());
        CloseIfOpen(ExchangeUIManager.Instance?.panel, () => ExchangeUIManager.Instance.ClosePanel());
        CloseIfOpen(WildUIManager.Instance?.panel, () => WildUIManager.Instance.CloseUI());

        // Sweep the remaining open store panels; only those under the paper group
        // or the dock root are remembered for the return.
        bool UnderPlayerCanvas(Transform t)
        {
            if (PaperUIManager.Instance != null && PaperUIManager.Instance.paperUIGroup != null
                && t.IsChildOf(PaperUIManager.Instance.paperUIGroup.transform)) return true;
            if (LetterboxManager.DockRoot != null && t.IsChildOf(LetterboxManager.DockRoot)) return true;
            return false;
        }

        // Deactivates a still-open panel unless it is an afterhour panel, the darkness panel, the
        // blackscreen, or inside the escape menu. remember decides whether the panel is recorded.
        void SweepClose(GameObject panel, bool remember)
        {
            if (panel == null || !panel.activeSelf) return;
            if (MapUIManager.Instance != null && MapUIManager.Instance.IsAfterhourPanel(panel)) return;
            if (StoreUIManager.Instance != null && panel == StoreUIManager.Instance.darknessPanel) return;
            if (StoreUIManager.Instance != null && StoreUIManager.Instance.blackscreen != null
                && panel == StoreUIManager.Instance.blackscreen.gameObject) return;
            if (StoreUIManager.Instance != null && StoreUIManager.Instance.escapeUIManager != null
                && StoreUIManager.Instance.escapeUIManager.menuPanel != null
                && panel.transform.IsChildOf(StoreUIManager.Instance.escapeUIManager.menuPanel.transform)) return;
            if (NegociationUIManager.Instance != null && panel == NegociationUIManager.Instance.uiObject)
            {
                // The negotiation panel is closed but not remembered.
                NegociationUIManager.Instance.CloseUI();
                return;
            }
            if (recording && remember) leaveStorePanels.Add(panel);
            panel.SetActive(false);
        }

        if (WildNetworkUI.IsOpen) WildNetworkUI.Close();

        // StoreUI objects are remembered only when they sit under the paper group or the dock
        // root. UIDragHandler objects are swept only when their direct parent is a Canvas or the
        // dock root, and those are always remembered.
        foreach (var w in UnityEngine.Object.FindObjectsOfType<StoreUI>())
        {
            SweepClose(w.gameObject, UnderPlayerCanvas(w.transform));
        }
        foreach (var handler in UnityEngine.Object.FindObjectsOfType<UIDragHandler>())
        {
            Transform parent = handler.transform.parent;
            if (parent != null && (parent.GetComponent<Canvas>() != null
                || parent == LetterboxManager.DockRoot))
            {
                SweepClose(handler.gameObject, true);
            }
        }

        // Content and examine windows of every store item are hidden without being recorded,
        // although movable ones may already be in leaveStoreWindows from the snapshot.
        foreach (var item in GetAllItems())
        {
            if (item.contentWindow != null && item.contentWindow.IsVisible())
                item.contentWindow.Hide();
            if (item.examineWindow != null && item.examineWindow.IsVisible())
                item.examineWindow.Hide();
        }

        LouOperativeHelper.OnLeaveStore();

        // ClearFrontInv destroys every front counter item, owned or not, counting any
        // nuclear_waste first; then the store objects and the HUD day, credit and client counter
        // are hidden.
        ClearFrontInv();
        storeInteractables.SetActive(false);
        storePhysical.SetActive(false);
        StoreUIManager.Instance.storeCalendar.dayTMP.gameObject.SetActive(false);
        StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.gameObject.SetActive(false);
        StoreUIManager.Instance.clientCounter.SetActive(false);

        ModHook.FireOnLeavingStoreLate();
    }

    /// <summary>
    /// A return that is not from the map costs one visit, so visitLeftTonight drops by 1. The
    /// player location is set before the tutorial hook runs.
    /// </summary>
    public void OnArriveStore(bool fromMap = false)
    {
        if (!fromMap)
        {
            PlayerStore.Instance.visitLeftTonight -= 1;
        }

        ModHook.FireOnReturningStoreEarly();

        PlayerStore.Instance.playerLocation = PlayerStore.PlayerLocation.IN_STORE;

        if (TutorialUIManager.Instance != null)
        {
            TutorialUIManager.Instance.OnArriveStore();
        }

        trashInvWindow.rectTransform.gameObject.SetActive(true);
        // The faucet window is active only while a tap upgrade is unlocked. The front counter,
        // vending, hidden and bazar windows are not reactivated here.
        faucetWindow.rectTransform.gameObject.SetActive(IsWaterTapUnlocked());
        drainInvWindow.rectTransform.gameObject.SetActive(true);
        cassettePlayerWindow.rectTransform.gameObject.SetActive(true);
        showcaseWindow.rectTransform.gameObject.SetActive(true);
        docInvWindow.rectTransform.gameObject.SetActive(true);
        backInvWindow.rectTransform.gameObject.SetActive(true);
        invWindow.rectTransform.gameObject.SetActive(true);
        StorePoster.LoadStorePoster();

        StoreUIManager.Instance.storeCalendar.dayTMP.gameObject.SetActive(true);
        StoreUIManager.Instance.storeCreditDisplay.creditDisplayText.gameObject.SetActive(true);
        StoreUIManager.Instance.clientCounter.SetActive(true);
        
        storeInteractables.SetActive(true);
        storePhysical.SetActive(true);

        ModHook.FireOnReturningStoreLate();

        // The forced layout at the end places the reactivated windows for the current canvas and
        // map location.
        Validate(true);
    }

    /// <summary>
    /// Known 16:9 game areas map to fixed scale factors, with 960x540 at 1. Any other size uses
    /// height / 540, raised by 0.125% when that is not a whole number, and never below 1. Examples:
    /// 810 high gives 1.5 * 1.00125 = 1.501875; 1620 high gives exactly 3; 480 high gives 0.889,
    /// then 0.890, then is raised to 1.
    /// </summary>
    public void UpdateScaleFactor()
    {
        // Find the letterbox shape.
        int gameAreaWidth = LetterboxManager.GameAreaWidth;
        int gameAreaHeight = LetterboxManager.GameAreaHeight;

        float scaleFactor;
        if (gameAreaWidth == 960 && gameAreaHeight == 540) scaleFactor = 1f;
        else if (gameAreaWidth == 1280 && gameAreaHeight == 720) scaleFactor = 1.335f;
        else if (gameAreaWidth == 1366 && gameAreaHeight == 768) scaleFactor = 1.43f;
        else if (gameAreaWidth == 1600 && gameAreaHeight == 900) scaleFactor = 1.66667f;
        else if (gameAreaWidth == 1920 && gameAreaHeight == 1080) scaleFactor = 2f;
        else if (gameAreaWidth == 2560 && gameAreaHeight == 1440) scaleFactor = 2.67f;
        else if (gameAreaWidth == 3840 && gameAreaHeight == 2160) scaleFactor = 4f;
        else
        {
            // Derived from the game-area HEIGHT.
            float raw = gameAreaHeight / 540f;
            scaleFactor = raw;
            if (Mathf.Abs(scaleFactor - Mathf.Round(scaleFactor)) > 0.001f)
            {
                scaleFactor *= 1.00125f;
            }
            if (scaleFactor < 1f) scaleFactor = 1f;
        }
        Debug.Log("UI scale for game area " + gameAreaWidth + "x" + gameAreaHeight + ": " + scaleFactor);
        RenderHandler.current.windowUICanvas.scaleFactor = scaleFactor;
        UIFamilyLayer.SyncScale();

        // The overlay canvas (blackscreen / loading skip button) is independent, so it needs
        // the same scale as the game canvas.
        Canvas overlayCanvas = RenderHandler.current.OverlayCanvas;
        if (overlayCanvas != null)
        {
            overlayCanvas.scaleFactor = scaleFactor;
            // A CanvasScaler can rewrite its canvas's scaleFactor from its own setting, so the
            // scaler is given the same value as the canvas.
            CanvasScaler overlayScaler = overlayCanvas.GetComponent<CanvasScaler>();
            if (overlayScaler != null)
            {
                overlayScaler.scaleFactor = scaleFactor;
            }
        }
    }

    /// <summary>
    /// Puts the front counter directly above the back counter: same x, with y raised by the front
    /// window's height. Example: a back counter at (200, -280) and a 90-pixel front window give
    /// (200, -190).
    /// </summary>
    public void ShowFrontWindow()
    {
        frontInvWindow.Show();
        frontInvWindow.rectTransform.anchoredPosition = new Vector2(backInvWindow.rectTransform.anchoredPosition.x, backInvWindow.rectTransform.anchoredPosition.y + frontInvWindow.heightPixels);
    }

    public void HideFrontWindow()
    {
        frontInvWindow.Hide();
    }

    public void HideFrontArea()
    {
        Instance.HideFrontWindow();
    }

    public void ShowFrontArea()
    {
        Instance.ShowFrontWindow();
    }

    /// <summary>
    /// Iterates a ToList copy, so items can be destroyed inside the loop. Each nuclear_waste item
    /// adds 1 to nuclearWasteLeftOnCounter before it is destroyed.
    /// </summary>
    public void ClearFrontInv()
    {
        foreach (var item in frontInvinvElement.childItems.ToList())
        {
            if (item.identifier.Equals("nuclear_waste")) { PlayerStore.GetStoreClientData().nuclearWasteLeftOnCounter++; }
            item.Destroy();

        }
    }
    /// <summary>
    /// Same as ClearFrontInv, but owned items stay on the counter.
    /// </summary>
    public void ClearFrontInvNonOwned()
    {
        foreach (var item in frontInvinvElement.childItems.ToList())
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                if (item.identifier.Equals("nuclear_waste")) { PlayerStore.GetStoreClientData().nuclearWasteLeftOnCounter++; }
                item.Destroy();
            }
        }
    }

    /// <summary>
    /// Back-counter version: destroys only items that are not owned, counting nuclear_waste the
    /// same way.
    /// </summary>
    public void ClearBackInvNonOwned()
    {
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                if (item.identifier.Equals("nuclear_waste")) { PlayerStore.GetStoreClientData().nuclearWasteLeftOnCounter++; }
                item.Destroy();
            }
        }
    }
    /// <summary>
    /// With all true, every back counter item has its content window closed and is then destroyed.
    /// With all false, only owned items are, and non-owned items stay. No nuclear_waste is counted
    /// here.
    /// </summary>
    public void ClearBackInv(bool all = true)
    {
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (all)
            {
                item.CloseContentWindow(true);
                item.Destroy();
            }
            else
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    item.CloseContentWindow(true);
                    item.Destroy();
                }
            }

        }
    }

    /// <summary>
    /// Returns backInvinvElement.childItems itself rather than a ToList copy, so callers that move
    /// or destroy items while looping should copy it first.
    /// </summary>
    public List<GameItem> GetBackInvItems()
    {
        return backInvinvElement.childItems;
    }

    public List<GameItem> GetInvItems()
    {
        return invElement.childItems;
    }

    /// <summary>
    /// Builds a new list with the front counter items first, then the back counter items.
    /// </summary>
    public List<GameItem> GetCountersItems()
    {
        return frontInvinvElement.childItems.Concat(backInvinvElement.childItems).ToList();
    }


    public void TransferOwnershipFrontInv()
    {
        foreach (var item in frontInvinvElement.childItems)
        {
            GeneralHelper.SetItemOwned(item, true);
        }
    }

    public void TransferOwnershipBackInv()
    {
        foreach (var item in backInvinvElement.childItems)
        {
            GeneralHelper.SetItemOwned(item, true);
        }
    }

    /// <summary>
    /// Moves each front counter item into the back counter with TryAcceptAll, iterating a copy
    /// because items leave the front grid; the return value is not used.
    /// </summary>
    public void SwapInv()
    {
        foreach (GameItem item in frontInvinvElement.childItems.ToList())
        {
            GraphUtils.TryAcceptAll(backInvinvElement, item);
        }
    }

    /// <summary>
    /// NewGameData.HandleInitialItem supplies the starting items. In devMode, a newspaper is also
    /// added to the player inventory.
    /// </summary>
    public void AddStartingItem()
    {
        NewGameData.HandleInitialItem();
        if (PlayerStore.Instance.devMode)
        {
            GraphUtils.TryAcceptAll(invElement, DirectoryMaster.Item("newspaper", true));
        }
    }

    /// <summary>
    /// Places one fixture in each fixture slot inventory. Dossier, trashcan and cassette player get
    /// the fixed negative uniqueId constants at the end of the class, so they carry the same id in
    /// every run. Drain and faucet keep the id DirectoryMaster gives them.
    /// </summary>
    public void AddAlwayItems()
    {
        dossier = DirectoryMaster.Item("dossier", true);
        dossier.uniqueId = FIXTURE_UID_DOSSIER;
        GraphUtils.TryAcceptAll(docInvElement, dossier);
        trashcan = DirectoryMaster.Item("trashcan", true);
        trashcan.uniqueId = FIXTURE_UID_TRASHCAN;
        GraphUtils.TryAcceptAll(trashInvElement, trashcan);
        drain = DirectoryMaster.Item("drain", true);
        GraphUtils.TryAcceptAll(drainInvElement, drain);
        faucet = DirectoryMaster.Item("faucet", true);
        GraphUtils.TryAcceptAll(faucetElement, faucet);
        cassettePlayer = DirectoryMaster.Item("cassette_player", true);
        cassettePlayer.uniqueId = FIXTURE_UID_CASSETTE;
        GraphUtils.TryAcceptAll(cassettePlayerElement, cassettePlayer);
    }

    // do have certain item?
    public bool HaveItem(string identifier, bool ownedOnly = true)
    {
        // With ownedOnly, a matching item that is not owned is passed over and the search
        // continues, and the first qualifying match returns true. Only the inventories GetAllItems
        // covers are searched.
        foreach (var item in GetAllItems())
        {
            if (item.identifier.Equals(identifier))
            {
                if (ownedOnly)
                {
                    if (GeneralHelper.IsItemOwned(item))
                    {
                        return true;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool IsBackInvContainItem(string identifier)
    {
        foreach (var item in backInvinvElement.childItems)
        {
            if (item.identifier.Equals(identifier))
            {
                return true;
            }
        }
        return false;
    }
    public bool IsBackInvContainItemTag(string tag)
    {
        foreach (var item in backInvinvElement.childItems)
        {
            if (item.IsTag(tag))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns true as soon as the count-th tagged item is seen. Example: count 2 with three tagged
    /// items returns true at the second one. A count of 0 or less never matches, since counter is
    /// already 1 at the first comparison, so the result is false.
    /// </summary>
    public bool IsBackInvContainItemTag(string tag, int count)
    {
        int counter = 0;
        foreach (var item in backInvinvElement.childItems)
        {
            if (item.IsTag(tag))
            {
                counter++;
                if (counter == count)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Lists non-owned items lying directly on the back counter first, then those on the front
    /// counter; items nested inside containers are not included.
    /// </summary>
    public List<GameItem> GetAllNonOwnedItem()
    {
        List<GameItem> nonOwnedItems = new List<GameItem>();
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                nonOwnedItems.Add(item);
            }
        }
        foreach (var item in frontInvinvElement.childItems.ToList())
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                nonOwnedItems.Add(item);
            }
        }
        return nonOwnedItems;
    }

    public List<GameItem> GetNonOwnedItemsBack()
    {
        List<GameItem> nonOwnedItemsBack = new List<GameItem>();
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                nonOwnedItemsBack.Add(item);
            }
        }
        return nonOwnedItemsBack;
    }

    public List<GameItem> GetOwnedItemsBack()
    {
        List<GameItem> ownedItemsBack = new List<GameItem>();
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItemsBack.Add(item);
            }
        }
        return ownedItemsBack;
    }

    /// <summary>
    /// Deep search through nested inventories. Burglary leaves out the hidden compartment, and
    /// includeAfterhour false leaves out the afterhour window. broken false leaves out broken
    /// machines, and contraband false leaves out contraband.
    /// </summary>
    public List<GameItem> GetAllOwnedItems(bool isBurglary = false, bool includeAfterhour = true, bool broken = true, bool contraband = true)
    {
        // Unlike GetAllItems, this also reads backInvinvElementCounter. Like GetAllItems, it
        // leaves out the faucet, drain and cassette player inventories. The broken and contraband
        // filters run only after every item has been collected.
        List<GameItem> ownedItems = new List<GameItem>();
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.invElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.backInvinvElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.backInvinvElementCounter))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.frontInvinvElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.docInvElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.showcaseElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.trashInvElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.vendingFountainElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.vendingMachineElement))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }

        if (includeAfterhour)
        {
            foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourWindow))
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }

        if (!isBurglary)
        {
            foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.hiddenElement))
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }
        if (!broken) ownedItems.RemoveAll(item => item.IsTag(MachineBrokenHelper.BROKEN_MACHINE_TAG));
        if (!contraband) ownedItems.RemoveAll(item => ContrabandHelper.IsContraband(item));
        return ownedItems;
    }

    /// <summary>
    /// Uses the defaults, so the hidden compartment, the afterhour window, broken machines and
    /// contraband are all included.
    /// </summary>
    public List<GameItem> GetAllOwnedItemsByTag(string tag)
    {
        return GetAllOwnedItems().Where(item => item.IsTag(tag)).ToList();
    }

    /// <summary>
    /// Lists direct children only, so items inside containers are not included. The vending
    /// inventories and the afterhour window are left out, unlike in the deep version.
    /// </summary>
    public List<GameItem> GetAllOwnedItemsShallow(bool isBurglary = false)
    {
        List<GameItem> ownedItems = new List<GameItem>();
        foreach (var item in this.invElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.backInvinvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.backInvinvElementCounter.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.frontInvinvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.docInvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.showcaseElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        foreach (var item in this.trashInvElement.childItems)
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }
        if (!isBurglary)
        {
            foreach (var item in this.hiddenElement.childItems)
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }
        return ownedItems;
    }

    /// <summary>
    /// Deep search of every item, owned or not, across the player inventory, both counters,
    /// dossier, display case, trash, hidden compartment, afterhour window and both vending slots.
    /// Faucet, drain, cassette player, backInvinvElementCounter and soldElement are not searched,
    /// so the one-second tick, HaveItem and FindItemByUniqueID do not see their items.
    /// </summary>
    public List<GameItem> GetAllItems()
    {
        List<GameItem> items = new List<GameItem>();
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.invElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.backInvinvElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.frontInvinvElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.docInvElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.showcaseElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.trashInvElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.hiddenElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourWindow))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.vendingFountainElement))
        {
            items.Add(item);
        }
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.vendingMachineElement))
        {
            items.Add(item);
        }
        return items;
    }

    public int GetAllNonOwendItemCount()
    {
        return GetAllNonOwnedItem().Count;
    }

    /// <summary>
    /// Moves owned back counter items into the player inventory, and non-owned ones stay; the
    /// ToList copy lets items leave the grid during the loop.
    /// </summary>
    public void TransferOwnedItemBackToInv()
    {
        foreach (var item in backInvinvElement.childItems.ToList())
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                GraphUtils.TryAcceptAll(invElement, item);
            }
        }
    }

    public void TransferOwnedItemFrontToInv()
    {
        foreach (var item in frontInvinvElement.childItems.ToList())
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                GraphUtils.TryAcceptAll(invElement, item);
            }
        }
    }

    /// <summary>
    /// Acts only between clients, when currentClientInstance is null. Drags and selections of
    /// non-owned items are cancelled first. Then each non-owned counter item goes through
    /// GunHelper.ReturnPlayerParts before it is destroyed.
    /// </summary>
    public void RemoveNonOwnedItem()
    {
        if (PlayerStore.Instance.currentClientInstance == null)
        {
            Instance.DeselectDragItem(true);
            Debug.Log("Cleaned up non owned items");
            foreach (var item in frontInvinvElement.childItems.ToList())
            {
                if (!GeneralHelper.IsItemOwned(item))
                {
                    GunHelper.ReturnPlayerParts(item);
                    item.Destroy();
                }
            }
            foreach (var item in backInvinvElement.childItems.ToList())
            {
                if (!GeneralHelper.IsItemOwned(item))
                {
                    GunHelper.ReturnPlayerParts(item);
                    item.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// Only owned items pass. This is the add check used by the player inventory, display case and
    /// hidden compartment.
    /// </summary>
    public bool CanInsertIntoPlayerInventories(GameItem item)
    {
        if (GeneralHelper.IsItemOwned(item))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public float targetAspect = 16.0f / 9.0f; // Target for 16:9

    public void SetAspectRatio()
    {
        // Letterboxing is handled by LetterboxManager.
        LetterboxManager.Refresh();
    }

    /// <summary>
    /// Destroys the singleton component; the static Instance reference is not reassigned here.
    /// </summary>
    public static void ResetData()
    {
        Destroy(EmporiumEntry.Instance);
    }

    /// <summary>
    /// Grows the display case to 8x6, then validates the grid and its window. UpgradeDisplayCaseII
    /// instead changes displayCaseX and displayCaseY and forces a full relayout through
    /// Validate(true).
    /// </summary>
    public void UpgradeDisplayCaseI()
    {
        showcaseElement.SetShape(8, 6);
        showcaseElement.Validate();
        showcaseWindow.Validate();
        StoreUIManager.Instance.OnDisplayCaseUpgradeI();
    }

    public void UpgradeDisplayCaseII()
    {
        showcaseElement.SetShape(9, 7);
        showcaseElement.Validate();
        displayCaseX = 5.63f;
        displayCaseY = 24f;

        Validate(true);
        StoreUIManager.Instance.OnDisplayCaseUpgradeII();
    }


    public bool IsFrontCounterEmpty()
    {
        if (frontInvinvElement.childItems.Count() == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the front counter is empty or holds only owned items.
    /// </summary>
    public bool IsFrontCounterEmptyNonOwned()
    {
        if (frontInvinvElement.childItems.Count() == 0)
        {
            return true;
        }
        foreach (var item in frontInvinvElement.childItems)
        {
            if (!GeneralHelper.IsItemOwned(item))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tries the back counter, then the player inventory, then the display case, and stops at the
    /// first TryAccept that does not return -1. If the display case refuses too, that result is not
    /// acted on.
    /// </summary>
    public void TryAddToPlayerInv(GameItem gameItem)
    {
        if (GraphUtils.TryAccept(backInvinvElement, gameItem) == -1)
        {
            if (GraphUtils.TryAccept(invElement, gameItem) == -1)
            {
                GraphUtils.TryAccept(showcaseElement, gameItem);
            }
        }
    }

    public void TryAddToAfterhourInv(GameItem gameItem)
    {
        GraphUtils.TryAccept(afterhourInventory, gameItem);
    }

    /// <summary>
    /// Returns the first item whose uniqueId equals id, or null. The dossier and trashcan can be
    /// found by their fixed ids; the cassette player cannot, because GetAllItems does not search
    /// its inventory.
    /// </summary>
    public GameItem FindItemByUniqueID(int id)
    {
        foreach (GameItem item in GetAllItems())
        {
            if (item.uniqueId.Equals(id))
            {
                return item;
            }
        }
        return null;
    }

    // Used before entering negotiation/phone
    public void DeselectDragItem(bool nonOwnedOnly = false)
    {
        // nonOwnedOnly is passed on to each handler. The multi-select handler is cancelled only
        // when one exists.
        ItemSelectHandler.current.EndSelect(nonOwnedOnly);
        ItemMouseDragHandler.current.CustomCancel(nonOwnedOnly);
        ItemContextHandler.current.Stop(nonOwnedOnly);
        // Also cancel any multi-selection
        if (ItemMultiSelectHandler.current != null)
        {
            ItemMultiSelectHandler.current.CustomCancel(nonOwnedOnly);
        }
    }

    // Remove temporary client features and temp selling when leaving character screen
    public void RemoveTemporaryClientFeatureFromItems()
    {
        foreach (var item in GetAllItems())
        {
            item.RemoveTemporaryClientFeature();
            item.RemoveFeatureTemporarySelling();
        }
    }

    /// <summary>
    /// The locale change runs as a coroutine and completes after this method returns. The Hint and
    /// UI string tables are requested right away, without waiting for it.
    /// </summary>
    public void HandleLocale()
    {
        // Apply the startup locale
        string localeCode = LocHelper.ResolveStartupLocale();
        Debug.Log("Setting locale to: " + localeCode);
        ChangeLanguage(localeCode);

        // Preload Localization Table
        PreLoadLocalizationTable();
        return;
    }

    public void PreLoadLocalizationTable()
    {
        // GetTableAsync starts loading each table; the returned operations are not awaited.
        LocalizationSettings.StringDatabase.GetTableAsync("Hint");
        LocalizationSettings.StringDatabase.GetTableAsync("UI");
    }

    /// <summary>
    /// The player inventory is 28 wide when big, 24 at start, and 20 or 16 when small; the row
    /// count stays at FIXTURE_UPGRADE_Y.
    /// </summary>
    public void SetBigInv()
    {
        invElement.SetShape(28, FIXTURE_UPGRADE_Y);
        invElement.Validate();
        invWindow.Validate();
    }

    public void SetSmallInv()
    {
        // The Ascetic starting perk gets 16 columns instead of 20.
        int invWidth = StartingPerk.IsAscetic() ? 16 : 20;
        invElement.SetShape(invWidth, FIXTURE_UPGRADE_Y);
        invElement.Validate();
        invWindow.Validate();
    }

    /// <summary>
    /// Counts every item with this identifier across the inventories GetAllItems walks, owned or
    /// not.
    /// </summary>
    public int GetItemCountById(string id)
    {
        int counter = 0;
        foreach (GameItem item in GetAllItems())
        {
            if (item.identifier.Equals(id))
            {
                counter++;
                continue;
            }
        }
        return counter;
    }

    /// <summary>
    /// When the current map location supplies a front counter position, that position is used and
    /// is also written straight onto frontInvWindow. Otherwise the front window goes just above the
    /// back counter, which is why Validate positions the back counter first.
    /// </summary>
    public Vector2 GetFrontInvPosition(int newCanvasWidth, int newCanvasHeight)
    {
        var current = MapUIManager.Instance != null ? MapUIManager.Instance.Current : null;
        Vector2? afterhourSlot = current?.GetFrontCounterPosition(newCanvasWidth, newCanvasHeight);

        if (afterhourSlot.HasValue)
        {
            return frontInvWindow.rectTransform.anchoredPosition = afterhourSlot.Value;
        }
        return new Vector2(backInvWindow.rectTransform.anchoredPosition.x, backInvWindow.rectTransform.anchoredPosition.y + frontInvWindow.heightPixels);
    }

    /// <summary>
    /// Falls back to a horizontally centred position at 52.2% of the truncated canvas height. For
    /// example, a 540-high canvas gives y = -(5 * 52.2) = -261.
    /// </summary>
    public Vector2 GetBackInvPosition(int newCanvasWidth, int newCanvasHeight)
    {
        var current = MapUIManager.Instance != null ? MapUIManager.Instance.Current : null;
        Vector2? afterhourSlot = current?.GetBackCounterPosition(newCanvasWidth, newCanvasHeight);

        return afterhourSlot ?? new Vector2(newCanvasWidth / 2 - backInvWindow.widthPixels / 2, -(newCanvasHeight / 100 * 52.2f));
    }

    /// <summary>
    /// Checks only the direct children of soldElement. A miss logs a warning and returns null.
    /// </summary>
    public GameItem GetItemFromSoldElement(int itemUniqueId)
    {
        foreach(var item in soldElement.childItems)
        {
            if(item.uniqueId == itemUniqueId)
            {
                return item;
            }
        }
        Debug.LogWarning($"Cannot find item in soldElement with uniqueId: {itemUniqueId}");
        return null;
    }

    /// <summary>
    /// Sets the back counter and display case grids to 0.75 transparency and their windows to 0.99;
    /// HideFrontCounters sets all four back to 1.
    /// </summary>
    public void ShowFrontCounters()
    {
        backInvinvElement.SetTransparency(0.75f);
        backInvWindow.SetTransparency(0.99f);
        showcaseElement.SetTransparency(0.75f);
        showcaseWindow.SetTransparency(0.99f);
    }

    public void HideFrontCounters()
    {
        backInvinvElement.SetTransparency(1f);
        backInvWindow.SetTransparency(1f);
        showcaseElement.SetTransparency(1f);
        showcaseWindow.SetTransparency(1f);
    }



    /// <summary>
    /// Builds the two 24x12 choice windows, the non-closable one first. Activating a choice runs
    /// the action found in choices, and targeting a choice onto another item calls ActivateSlotItem
    /// on the choice. Both windows are moved last among their siblings.
    /// </summary>
    public void InitResponseWindow()
    {
        responseWindow = new PixelWindow(false, "Choices", WindowStyle.Classic);
        responseInventory = new GameGridInventory(24, 12);
        responseWindow.Attach(responseInventory);
        responseInventory.onActivateSlotItemFunc = delegate (GameItem item, GameInventory inv, SlotMarker _)
        {
            FindChoiceAction(item)?.Invoke();
        };

        responseInventory.onSlotItemTargetItemFunc = delegate (GameItem item, GameInventory inv, SlotMarker _, GameItem oitem)
        {
            item?.ActivateSlotItem();
        };

        responseWindow.handler.transform.SetAsLastSibling();


        responseWindowClosable = new PixelWindow(true, "Choices", WindowStyle.Classic);
        responseInventoryClosable = new GameGridInventory(24, 12);
        responseWindowClosable.Attach(responseInventoryClosable);
        responseInventoryClosable.onActivateSlotItemFunc = delegate (GameItem item, GameInventory inv, SlotMarker _)
        {
            FindChoiceAction(item)?.Invoke();
        };

        responseInventoryClosable.onSlotItemTargetItemFunc = delegate (GameItem item, GameInventory inv, SlotMarker _, GameItem oitem)
        {
            item?.ActivateSlotItem();
        };

        responseWindowClosable.handler.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Matches by reference against Item1 and returns the first matching pair's action. When no
    /// pair matches it returns null, and the callers' ?. then does nothing.
    /// </summary>
    public Action FindChoiceAction(GameItem choiceItem)
    {
        foreach (var item in choices)
        {
            if (item.Item1 == choiceItem)
            {
                return item.Item2;
            }
        }
        return null;

    }


    /// <summary>
    /// Fills the chosen window with the choice items. The add check accepts anything while choices
    /// are inserted, then refuses every item, so the player cannot drop items into the window.
    /// Items left from an earlier call are not removed here; HideResponseWindow destroys them.
    /// </summary>
    public void SetResponseWindow(bool closable, List<(GameItem, Action)> choices, string title = "Choices")
    {
        this.choices = choices;
        GameInventory currentInv;
        if (closable)
        {
            currentInv = responseInventoryClosable;
        }
        else
        {
            currentInv = responseInventory;
        }

        PixelWindow currentWindow;
        if (closable)
        {
            currentWindow = responseWindowClosable;
        }
        else
        {
            currentWindow = responseWindow;
        }



        // Only the closable window gets a close callback, and it runs the same cleanup as
        // HideResponseWindow.
        if (closable)
        {
            // Closing the window hides it and clears the choices
            currentWindow.closeCallback = () =>
            {
                HideResponseWindow();
            };
        }

        // Modify inventory to add choices provided
        currentInv.mayInventoryAddItemFunc = (item, inv) =>
        {
            return true;
        };
        currentWindow.SetTitle(title);
        choices.ForEach(t =>
        {
            GameItem item = t.Item1;
            Dialogue dialogueController = null;
            if (dialogueController != null && dialogueController.IsHidden())
            {
                return;
            }
            // A positive return from TryAcceptAll is treated as a failed insert and only logged;
            // the item's background is still set below.
            if (GraphUtils.TryAcceptAll(currentInv, item) > 0)
            {
                Debug.LogWarning("Warning, failed to add a choice '" + item.GetDisplayName() + "' into dialogue choices inventory.");
            }

            // Special visual management for GameItemElement with opacity to differentiate visual for disabled choices
            if (item is GameItemElement itemElement)
            {
                if (dialogueController != null && dialogueController.IsDisabled())
                {
                    itemElement.ToggleBackground(true, 0.5f, 0.5f);
                    itemElement.forceDisableUse = true;
                    itemElement.forceDisableActivate = true;
                }
                else
                {
                    itemElement.ToggleBackground(true, 1.0f, 1.0f);
                    itemElement.forceDisableUse = false;
                    itemElement.forceDisableActivate = false;
                }
            }
        });
        // Disable non window inventory operations currenly as we populated the choices
        currentInv.mayInventoryAddItemFunc = (item, inv) =>
        {
            return false;
        };
    }
    public void ShowTestResponseWindow()
    {
        StoreResponse testResponse = ResponseList.CreateTestResponse();
        ShowResponseWindow(testResponse);
    }

    /// <summary>
    /// Pauses interactables and tooltips while the window is open; HideResponseWindow is what
    /// unpauses them.
    /// </summary>
    public void ShowResponseWindow(StoreResponse response)
    {
        SetResponseWindow(response.closable, response.choices, response.title);

        PixelWindow window;
        if (response.closable)
        {
            window = responseWindowClosable;
        }
        else
        {
            window = responseWindow;
        }
        window.Show();
        window.Validate();

        Interactable.isPaused = true;
        TooltipContainer.isPaused = true;
    }

    /// <summary>
    /// Destroys items from a ToList copy, so the inventory's own list is not enumerated while items
    /// go away.
    /// </summary>
    static void DestroyChoiceItems(GameInventory inventory)
    {
        foreach (GameItem item in inventory.childItems.ToList())
        {
            item.Destroy();
        }
    }

    /// <summary>
    /// Hides and empties both windows, whichever one was shown. It clears the shared choices list,
    /// which is the caller's own list, and unpauses interactables and tooltips.
    /// </summary>
    public void HideResponseWindow()
    {
        responseWindow.Hide();
        DestroyChoiceItems(responseInventory);

        responseWindowClosable.Hide();
        DestroyChoiceItems(responseInventoryClosable);

        if (choices != null)
        {
            choices.Clear();
        }
        Interactable.isPaused = false;
        TooltipContainer.isPaused = false;
    }

    // Convenience method to generate choice pairs for use with above methods
    public static (GameItem, Action) PrepChoice(GameItem choiceItem, String name, bool isRealItem = false, string description = "", Func<bool> choiceEnabled = null, Func<bool> choiceShow = null, Action choiceAction = null, bool isBlackout = false, bool canActivate = true)
    {
        // Turns any item into a choice: renames it, sets its description, clears its flavor text,
        // applies the choice overlay, and marks it owned so it passes owned-only checks. Unless
        // isRealItem is set, all of its item types are removed. isBlackout draws the sprite tinted
        // with hex colour 000000, and canActivate false clears both activation funcs.
        choiceItem.name = name;
        choiceItem.shortDescription = description;
        choiceItem.flavorText = "";
        OverlayHelper.TransformItemChoice(choiceItem, isRealItem);

        GeneralHelper.SetItemOwned(choiceItem, true);

        if (!isRealItem)
        {
            choiceItem.RemoveAllGameItemType();
        }

        if (isBlackout)
        {
            choiceItem.getItemSpriteModifierForItemFunc = delegate (GameItem machine)
            {
                var modifiers = new List<ItemSpriteModifier>();
                modifiers.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas(choiceItem.spriteAtlasPath, choiceItem.spritePath), new Vector2(0f, 0f), 0, false, 0, false, MetaHelper.HexToColor("000000")));
                return modifiers;
            };
        }
        if (!canActivate)
        {
            choiceItem.canActivateSlotItemFunc = null;
            choiceItem.mayActivateSlotItemFunc = null;
        }
        return new(choiceItem, choiceAction);
    }

    public void ShowAfterhourInv()
    {
        afterhourWindow.Show();
    }

    public void HideAfterhourInv()
    {
        afterhourWindow.Hide();
    }

    /// <summary>
    /// Pocket items go to the player inventory through TryAddToPlayerInv, in backpack, right, left
    /// order; then every ground item is expelled. With countsDumpedWaste, each expelled
    /// nuclear_waste adds 1 to nuclearWasteDumped.
    /// </summary>
    public void TransferAfterhourToInv(bool countsDumpedWaste = false)
    {
        if (afterhourPocketSlotInvBackpack.childItem != null)
        {
            TryAddToPlayerInv(afterhourPocketSlotInvBackpack.childItem);
        }

        if (afterhourPocketSlotInvRight.childItem != null)
        {
            TryAddToPlayerInv(afterhourPocketSlotInvRight.childItem);
        }

        if (afterhourPocketSlotInvLeft.childItem != null)
        {
            TryAddToPlayerInv(afterhourPocketSlotInvLeft.childItem);
        }

        foreach (var item in afterhourInventory.childItems.ToList())
        {
            if (countsDumpedWaste && item.identifier.Equals("nuclear_waste"))
            {
                PlayerStore.GetStoreClientData().nuclearWasteDumped++;
            }

            afterhourInventory.Expel(item);
        }
    }

    /// <summary>
    /// The backpack moves only if it currently sits in some inventory; selectedBackpack is cleared
    /// either way.
    /// </summary>
    public void TransferBackpackToInv()
    {
        if (selectedBackpack != null && selectedBackpack.parentInventory != null)
        {
            GraphUtils.TryAcceptAll(afterhourPocketSlotInvBackpack, selectedBackpack);
        }
        selectedBackpack = null;
    }

    /// <summary>
    /// Deep owned search of the ground grid, then of each pocket that holds an item, in backpack,
    /// right, left order.
    /// </summary>
    public List<GameItem> GetAllAfterhourOwnedItems()
    {
        List<GameItem> ownedItems = new List<GameItem>();
        foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourInventory))
        {
            if (GeneralHelper.IsItemOwned(item))
            {
                ownedItems.Add(item);
            }
        }

        if (afterhourPocketSlotInvBackpack.childItem != null)
        {
            foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourPocketSlotInvBackpack))
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }

        if (afterhourPocketSlotInvRight.childItem != null)
        {
            foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourPocketSlotInvRight))
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }

        if (afterhourPocketSlotInvLeft.childItem != null)
        {
            foreach (var item in GraphUtils.FindAllChildrenType<GameItem>(this.afterhourPocketSlotInvLeft))
            {
                if (GeneralHelper.IsItemOwned(item))
                {
                    ownedItems.Add(item);
                }
            }
        }

        return ownedItems;
    }

    public bool IsAfterhourHaveOwnedItems(string identifier)
    {
        foreach (var item in GetAllAfterhourOwnedItems())
        {
            if (item.identifier.Equals(identifier))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first owned match across the ground grid and the pockets, or null.
    /// </summary>
    public GameItem GetAfterhourItemById(string identifier)
    {
        foreach (var item in GetAllAfterhourOwnedItems())
        {
            if (item.identifier.Equals(identifier))
            {
                return item;
            }
        }

        return null;
    }


    /// <summary>
    /// The window takes its title from a localized UI string and uses the Machinery style. It holds
    /// four panels in one row: the ground grid, the left pocket, the backpack slot and the right
    /// pocket.
    /// </summary>
    public void SetupAfterhourInv()
    {
        afterhourWindow = new PixelWindow(false, LocHelper.GetLocalizedUI("ui_afterhour_ground_title"), WindowStyle.Machinery);

        afterhourInventory = new GameGridInventory(12, 9);
        
        // Left box: normal small slot
        afterhourPocketSlotInvLeft = new GameSlotInventory();
        afterhourPocketSlotInvLeft.SetTooltipName("[" + LocHelper.GetLocalizedItem("item_expedition_box_label_pocket1") + "]");
        afterhourPocketSlotInvLeft.SetBackgroundFadeSprite("Items/items_container", "pouch", 0.5f, 0.5f);
        
        // Middle box: 3x3 backpack slot
        afterhourPocketSlotInvBackpack = new GameSlotInventory(3, 3, true, false);
        afterhourPocketSlotInvBackpack.SetBackgroundFadeSprite("Items/items_backpack2", "simple_backpack_medium", 0.5f, 0.5f);
        
        // Right box: normal small slot
        afterhourPocketSlotInvRight = new GameSlotInventory();
        afterhourPocketSlotInvRight.SetTooltipName("[" + LocHelper.GetLocalizedItem("item_expedition_box_label_pocket2") + "]");
        afterhourPocketSlotInvRight.SetBackgroundFadeSprite("Items/items_container", "pouch", 0.5f, 0.5f);

        // The ground grid and both pockets get ContainerHelper's owned-only rule; the ground
        // grid's add check is then assigned again below.
        ContainerHelper.AllowOnlyOwnedItems(afterhourInventory);
        ContainerHelper.AllowOnlyOwnedItems(afterhourPocketSlotInvLeft);
        // backpack slot only accepts items tagged BACKPACK_TAG
        ContainerHelper.AllowOnlyTaggedItem(afterhourPocketSlotInvBackpack, "BACKPACK_TAG", true, false);
        ContainerHelper.AllowOnlyOwnedItems(afterhourPocketSlotInvRight);

        afterhourWindow.Attach(new MachineryPanelRow(new MachineryPanel[] {
            MachineHelper.Panel(null, afterhourInventory, "ground"),
            MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_pocket1"), afterhourPocketSlotInvLeft, "pocket1"),
            MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_backpack"), afterhourPocketSlotInvBackpack, "backpack"),
            MachineHelper.Panel(LocHelper.GetLocalizedItem("item_expedition_box_label_pocket2"), afterhourPocketSlotInvRight, "pocket2")
        }));

        // Ground add check: hazardous waste is refused unless the current map location allows it,
        // and having no location counts as not allowed. After that, non-owned items are refused.
        afterhourInventory.mayInventoryAddItemFunc = (item, inv) =>
        {
            if (GeneralHelper.IsHazardousWaste(item))
            {
                if (MapUIManager.Instance.Current == null || !MapUIManager.Instance.Current.AllowsHazardousWaste)
                {
                    return false;
                }
            }

            if (!GeneralHelper.IsItemOwned(item))
            {
                return false;
            }

            return true;
        };

        afterhourWindow.Validate(); // if not validate, it wont have proper width yet
        afterhourInventory.slotPriorityFunc = (_, _, _) => 4;
    }

    public void CloseItemWindowUIWindow()
    {
        WindowsHandler.HideAllMovable();
    }

    // Stable unique IDs for the store fixtures.
    private const int FIXTURE_UID_DOSSIER = -101;
    private const int FIXTURE_UID_TRASHCAN = -102;
    private const int FIXTURE_UID_CASSETTE = -103;
}
