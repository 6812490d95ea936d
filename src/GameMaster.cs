/*
 * Runs the game at the top level. It publishes itself as the static current instance and builds
 * the ship, raid and menu scenes, each paired with its manager. It then gives the ship and raid
 * managers to the turn manager and opens the menu. Every frame it validates all three scenes. The
 * new-game, continue and quit paths all reset every scene and clear the overlay log first, then
 * either start a ship and its transit or return to the menu.
 */
using UnityEngine.SceneManagement;
using RNGNeeds;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using DG.Tweening;
using Febucci.UI;

public class GameMaster : MonoBehaviour
{
    public static GameMaster current { get; private set; }
    public MenuScene menuScene { get; private set; }
    public MenuManager menuManager { get; private set; }
    public RaidScene raidScene { get; private set; }
    public RaidManager raidManager { get; private set; }
    public ShipScene shipScene { get; private set; }
    public ShipManager shipManager { get; private set; }
    public TurnManager turnManager { get; private set; }
    public int raidCounter;
    public bool isDebugMode;
    public TagSystem worldTags;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    void Start()
    {
        // Each manager is built around the scene created just before it. The turn manager needs
        // both the ship and raid managers, so it is created last.
        shipScene = new ShipScene();
        shipManager = new ShipManager(shipScene);
        shipScene.SetShipWindowTransparency(0.2f);

        raidScene = new RaidScene();
        raidManager = new RaidManager(raidScene);

        menuScene = new MenuScene();
        menuManager = new MenuManager(menuScene);

        turnManager = new TurnManager(shipManager, raidManager);

        menuManager.StartMenu();
    }

    // Update is called once per frame
    void Update()
    {
        raidScene.Validate(false);
        shipScene.Validate(false);
        menuScene.Validate(false);
    }

    public void CloseAllScenes()
    {
        raidScene.Reset();
        raidScene.RestoreCharacterInventory();
        shipScene.Reset();
        menuScene.Reset();

        OverlayHandler.current.ClearLog();
    }

    public void NewGame()
    {
        CloseAllScenes();
        // The starting ship comes from the scenario picked in the menu, so a scenario must be
        // selected before a new game begins.
        shipManager.StartShip(menuManager.selectedScenario.ship);
        shipManager.StartTransit(0, NavigationHelper.tutorialSpace);
        // World tags are replaced before the first turn, so a new game does not carry tags from an
        // earlier session.
        worldTags = new TagSystem();
        current.turnManager.NextTurn();
    }

    public void ContinueGame()
    {
        CloseAllScenes();
        SaveManager.Load();
        // The ship, transit ETA and next point are read from shipManager only after Load has run.
        var tempShip = shipManager.ship; // Temporaily store ship in a variable
        shipManager.StartShip(tempShip);
        shipManager.StartTransit(shipManager.transitETA, shipManager.nextPOI);
    }

    public void QuitToMenu()
    {
        CloseAllScenes();
        menuManager.StartMenu();
    }

    public void QuitToDesktop()
    {
        Application.Quit();
    }

    public bool InRaid()
    {
        return false;
    }

    public bool InCombat()
    {
        if (!InRaid()) return false;
        return raidManager.IsInCombat();
    }
}
