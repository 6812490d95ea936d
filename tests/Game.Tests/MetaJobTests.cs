using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

// The menu extras, options and key binds, tutorial, run stats and analytics, and the developer tools (J3, J40-J43),
// run as the player runs them.
public class MetaJobTests : IDisposable
{
    // The key binds and the developer-tools gate are cached for the life of the program: leave none behind.
    public void Dispose() => NewProcess();

    // ---- J3 main-menu extras ----

    [Fact]
    public void MenuWelcomeConsentLinksCreditsAndQuit()
    {
        Menu();
        var menu = MainMenuUIController.Instance;
        Assert.True(menu.welcomePanel.activeSelf); // first launch shows the welcome panel
        Assert.False(menu.welcomePanelDataConsentToggle.isOn);

        // The screen shows the toggle's state: its checkmark is drawn once it is ticked, not before.
        const string ticked = @"welcomePanelDataConsentToggle \[[^\]]*\] Toggle\r?\nCheckmark ";
        Assert.DoesNotMatch(ticked, GameRun.Run("screen"));
        Assert.Matches(ticked, GameRun.Run("click welcomePanelDataConsentToggle\nscreen"));
        GameRun.Run("click Close");
        Assert.False(menu.welcomePanel.activeSelf);
        Assert.True(EmporiumOption.Instance.consentAnalytics);
        Assert.True(ES3.Load<bool>("consentAnalytics"));

        GameRun.Run("click Discord");
        Assert.Contains(MainMenuUIController.DISCORD_LINK, Application.OpenedUrls);
        GameRun.Run("click Credits");
        Assert.True(CreditsUI.IsOpen);
        GameRun.Run("key Escape");
        Assert.False(CreditsUI.IsOpen);

        GameRun.Run("click Quit");
        Assert.True(EngineHost.QuitRequested);
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void WelcomePanelShowsOncePerVersionAndOpensOnTheStoredConsent()
    {
        string data = Menu();
        GameRun.Run("click welcomePanelDataConsentToggle\nclick Close");

        Menu(data); // same version again: no panel
        Assert.False(MainMenuUIController.Instance.welcomePanel.activeSelf);

        ES3.Save("welcomeVersion", "an older version");
        Menu(data); // a new version shows it again, ticked with the stored consent
        Assert.True(MainMenuUIController.Instance.welcomePanel.activeSelf);
        Assert.True(MainMenuUIController.Instance.welcomePanelDataConsentToggle.isOn);
        Assert.Equal(PlayerStore.VERSION, ES3.Load<string>("welcomeVersion"));
    }

    [Fact]
    public void EscapeMenuLeavesForTheMainMenuOnce()
    {
        Store(consent: true); // with consent the menu waits a second for analytics before it leaves
        var escape = StoreUIManager.Instance.escapeUIManager;
        GameRun.Run("key Escape");
        Assert.True(escape.menuPanel.activeSelf);
        Vector2 at = Commands.Centre(Commands.Find("Main Menu"));
        Assert.True(at.x > 0f && at.x < 1920f && at.y > 0f && at.y < 1080f, "the escape menu's button is off screen at " + at);

        int loads = 0;
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => loads++;
        GameRun.Run("click Main Menu\nclick Main Menu\nwait 90"); // a second request while leaving is ignored
        Assert.Equal(1, loads);
        Assert.Equal(Scenes.Menu, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.NotNull(MainMenuUIController.Instance);
        Assert.Empty(GameRun.Errors());
    }

    // ---- J40 options, key binds, localization ----

    [Fact]
    public void OptionsWindowAppliesAToggleAndAKeyRebindThatTheNextLaunchLoads()
    {
        string data = Store();
        Assert.False(EmporiumOption.Instance.autoCallNext);
        GameRun.Run("key K"); // open_options
        Assert.True(GameOptionUIManager.Instance.IsOpen);
        // The info mark after an option's label shows its hover text while the pointer is over the mark, not elsewhere.
        string mark = GameRun.InfoMark("label_label_single_click_interact");
        GameRun.Run("mouse " + mark);
        Assert.Equal(TMPIconHover.CustomLinks["gameopt:single_click_interact"](), GameRun.Tooltip());
        Assert.Contains("ui_tooltip_single_click_interact_info", GameRun.Tooltip());
        GameRun.Run("mouse " + GameRun.At(Commands.Find("toggle_auto_call_next")));
        Assert.Null(GameRun.Tooltip());

        GameRun.Run("click toggle_auto_call_next");
        Vector2 volume = Commands.Centre(Commands.Find("slider_master_volume"));
        GameRun.Run($"drag slider_master_volume to {volume.x + 100f},{volume.y}"); // three quarters of the way
        // The key binds are at the foot of the list: clicks on its scrollbar under the handle page them into view,
        // and a key is clicked where its label is drawn.
        Rect bar = GameRun.Drawn(Commands.Find("Scrollbar"));
        for (int i = 0; i < 10 && Commands.Centre(Commands.Find("button_key_rotate_cw")).y < 300f; i++)
            GameRun.Run(FormattableString.Invariant($"click {bar.xMin + 5f},{bar.yMin + 4f}"));
        Vector2 key = Commands.Centre((RectTransform)Commands.Find("button_key_rotate_cw").Find("Label"));
        GameRun.Run(FormattableString.Invariant($"click {key.x},{key.y}\nkey T"));
        Assert.False(EmporiumOption.Instance.autoCallNext); // nothing applies before Apply
        Assert.Equal(KeyCode.E, KeyBindHelper.Get(KeyBindHelper.ROTATE_CW));

        GameRun.Run("click button_apply");
        Assert.True(EmporiumOption.Instance.autoCallNext);
        Assert.True(ES3.Load<bool>("autoCallNext"));
        Assert.InRange(ES3.Load<float>("masterVolume"), 0.7f, 0.9f);
        Assert.Equal(KeyCode.T, KeyBindHelper.Get(KeyBindHelper.ROTATE_CW));
        Assert.Equal((int)KeyCode.T, ES3.Load<int>("keybind_" + KeyBindHelper.ROTATE_CW));
        Assert.Empty(GameRun.Errors());

        Menu(data);
        Assert.True(EmporiumOption.Instance.autoCallNext);
        Assert.Equal(KeyCode.T, KeyBindHelper.Get(KeyBindHelper.ROTATE_CW));
    }

    [Fact]
    public void KeyCaptureRefusesATakenKeyEscapeCancelsAndDefaultsAreSavedExplicitly()
    {
        Store();
        GameRun.Run("key K");
        ScrollTo("button_key_rotate_cw");
        GameRun.Run("click button_key_rotate_cw\nkey Q"); // Q is rotate_ccw's: refused, capture goes on
        Assert.True(KeyBindHelper.IsCapturing);
        GameRun.Run("key Escape"); // cancels the capture and does not also close the window
        Assert.False(KeyBindHelper.IsCapturing);
        Assert.True(GameOptionUIManager.Instance.IsOpen);
        GameRun.Run("click button_apply");
        Assert.Equal(KeyCode.E, KeyBindHelper.Get(KeyBindHelper.ROTATE_CW));

        KeyBindHelper.Set(KeyBindHelper.FLIP_ITEM, KeyCode.None);
        KeyBindHelper.ResetToDefaults();
        KeyBindHelper.Save();
        Assert.Equal((int)KeyCode.F, ES3.Load<int>("keybind_" + KeyBindHelper.FLIP_ITEM));
    }

    [Fact]
    public void LocaleDropdownSavesTheCodeAndTheNextLaunchSelectsIt()
    {
        string data = Menu();
        var dropdown = MainMenuUIController.Instance.localeDropdown;
        Assert.Equal(0, dropdown.value);

        MainMenuUIController.Instance.OnLocaleChanged(8); // outside the list: ignored
        Assert.Equal("en", ES3.Load<string>("locale")); // the first launch saved the detected one
        GameRun.Run("click Close\nclick LocaleDropdown\nclick Polish");
        Assert.Equal("pl", ES3.Load<string>("locale"));
        Assert.Equal("pl", LocalizationSettings.SelectedLocale.Identifier.Code);

        Menu(data);
        Assert.Equal(7, MainMenuUIController.Instance.localeDropdown.value);
        Assert.Equal("pl", LocalizationSettings.SelectedLocale.Identifier.Code);
    }

    // ---- J41 tutorial ----

    [Fact]
    public void TutorialAdvancesFromControlHintsToShutterToBell()
    {
        Store();
        var tutorial = TutorialUIManager.Instance;
        Assert.True(StoreUIManager.Instance.controlHintOverlay.activeSelf);
        Assert.False(tutorial.tutorialOpenShutterDoor.activeSelf);

        GameRun.Run("key O"); // control_hints closes the overlay
        Assert.True(tutorial.tutorialOpenShutterDoor.activeSelf);

        GameRun.Run("click StoreShutterButton");
        Assert.False(tutorial.tutorialOpenShutterDoor.activeSelf);
        Assert.True(tutorial.tutorial2.activeSelf);

        GameRun.Run("click StoreBell");
        Assert.False(tutorial.tutorial2.activeSelf);
    }

    // ---- J42 run stats, analytics, achievements ----

    [Fact]
    public void GameOverMenuButtonShowsTheRunSummaryThenLeavesForTheMenu()
    {
        Store();
        PlayerStore.Instance.ExecuteGameOver("arrest");
        GameRun.Run("wait 300");
        Assert.True(GameOverUIManager.Instance.uiPanel.activeSelf);

        GameRun.Run("click menuButton");
        Assert.True(RunSummaryUI.IsOpen);
        Assert.Equal(1, RunStats.Current.netWorthByDay.Count); // the run's last day was recorded
        Assert.Empty(GameRun.Errors());
    }

    [Fact]
    public void RunStatsHoldTheLastPointAcrossSkippedDaysAndKeepTheFirstBestDay()
    {
        Store();
        PlayerStore.Instance.runStats = new RunStats();
        RunStats.RecordDay(3, 100, 10);
        RunStats.RecordDay(6, 400, 40); // the comment's example: day 3 copied twice, day 6 appended
        RunStats s = RunStats.Current;
        Assert.Equal(new[] { 100, 100, 100, 400 }, s.netWorthByDay);
        Assert.Equal(new[] { 10, 10, 10, 40 }, s.creditsByDay);
        RunStats.RecordDay(6, 500, 50); // recorded again: overwritten
        RunStats.RecordDay(2, 1, 1);    // before the start: dropped
        Assert.Equal(new[] { 100, 100, 100, 500 }, s.netWorthByDay);

        s.salesToday = 300;
        RunStats.OnDayEnded(7, 0, 0);
        s.salesToday = 300; // a tie keeps the first day
        RunStats.OnDayEnded(8, 0, 0);
        Assert.Equal((7, 300, 0), (s.bestDay, s.bestDaySales, s.salesToday));
    }

    [Fact]
    public void AnalyticsStayOffEvenWithConsent()
    {
        Menu();
        GameRun.Run("click welcomePanelDataConsentToggle\nclick Close"); // consent given and applied
        Assert.True(EmporiumOption.Instance.consentAnalytics);
        Assert.False(EmporiumAnalytics.isAnalyticsInitialized); // OVERWRITE_DISABLE_ANALYTICS wins

        EmporiumAnalytics.TrackLeaveToMainMenu();
        EmporiumAnalytics.TrackGameExit();
        Assert.Empty(Unity.Services.Analytics.AnalyticsService.Buffered);
        Assert.Empty(Unity.Services.Analytics.AnalyticsService.Sent);
    }

    // ---- J43 developer tools ----

    [Fact]
    public void F9OpensTheDebugPanelOnlyWithTheDevMarker()
    {
        string data = Store(devMarker: DevTools.MARKER_FILE);
        GameRun.Run("key F9");
        Assert.NotNull(CustomUIManager.Instance.GetWindow(CustomUIDebugPanel.WINDOW_ID));
        int cash = PlayerStore.Instance.playerCash;
        GameRun.Run("click Add 10000 Credit");
        Assert.Equal(cash + 10000, PlayerStore.Instance.playerCash);
        // The debug windows are drawn over the item windows: a customer's "Queue next" over the back counter and a
        // spawner cell over the shutter's blocker take the click.
        GameRun.Run("click Open Customer Viewer");
        int queued = PlayerStore.Instance.storeClientManager.clientStack.Count;
        GameRun.Run("click " + GameRun.At(Cell("criminalBuyerMerc").GetComponentsInChildren<UnityEngine.UI.Button>()[^1].transform));
        Assert.Equal(queued + 1, PlayerStore.Instance.storeClientManager.clientStack.Count);
        GameRun.Run("click closeButton\nclick Open Debug Spawner");
        GameRun.Run("click " + GameRun.At(Cell("ammo_box").GetChild(0)));
        Assert.Contains(EmporiumEntry.Instance.invElement.childItems, i => i.identifier == "ammo_box");

        // The legacy panel needs the full marker: with dev.txt only, Shift+F9 leaves it alone; with 1dev.txt it toggles.
        GameRun.Run("key LeftShift+F9");
        Assert.False(StoreUIManager.Instance.debugPanel.activeSelf);
        File.Delete(Path.Combine(data, DevTools.MARKER_FILE));
        data = Store(devMarker: DevTools.MARKER_FILE_FULL);
        GameRun.Run("key LeftShift+F9");
        Assert.True(StoreUIManager.Instance.debugPanel.activeSelf);
        GameRun.Run("key LeftShift+F9");
        Assert.False(StoreUIManager.Instance.debugPanel.activeSelf);
        File.Delete(Path.Combine(data, DevTools.MARKER_FILE_FULL));

        Store(); // no marker: F9 does nothing
        GameRun.Run("key F9");
        Assert.Null(CustomUIManager.Instance.GetWindow(CustomUIDebugPanel.WINDOW_ID));
    }

    [Fact]
    public void ALegacyPanelActionChangesTheCash()
    {
        string data = Store(devMarker: DevTools.MARKER_FILE_FULL);
        int cash = PlayerStore.Instance.playerCash;
        GameRun.Run("key LeftShift+F9\nclick Add10000Credits\nkey LeftShift+F9");
        File.Delete(Path.Combine(data, DevTools.MARKER_FILE_FULL));
        Assert.Equal(cash + 10000, PlayerStore.Instance.playerCash);
        Assert.False(StoreUIManager.Instance.debugPanel.activeSelf);
    }

    // ---- helpers ----

    /// <summary>The grid cell (a column: picture, labels, button) whose label reads the id.</summary>
    static Transform Cell(string id) => UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(t => t.text == id).transform.parent;

    /// <summary>Boots the menu in a fresh data folder (with a developer marker next to the executable when asked),
    /// closes the welcome panel (consenting to analytics when asked) and loads the store, as a new game does.</summary>
    internal static string Store(string devMarker = null, bool consent = false)
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        if (devMarker != null) File.WriteAllText(Path.Combine(data, devMarker), "");
        NewProcess();
        GameRun.Start(Scenes.Menu, data);
        GameRun.Run((consent ? "click welcomePanelDataConsentToggle\n" : "") + "click Close\nload InventoryScene\nwait 150"); // the morning fade-in (about 130 frames)
        return data;
    }

    /// <summary>Scrolls the mouse wheel over the open window until the named element is in view, as a player does.</summary>
    static void ScrollTo(string name)
    {
        EngineHost.MousePosition = Commands.Centre(Commands.Find("custom_window_" + GameOptionUIManager.WINDOW_ID));
        for (int i = 0; i < 200 && Commands.Centre(Commands.Find(name)).y < 300f; i++)
        {
            EngineHost.Scroll = new Vector2(0f, -5f);
            EngineHost.Frame();
        }
        EngineHost.Scroll = Vector2.zero;
        EngineHost.Frames(2);
    }

    /// <summary>What a new process starts without: the caches the game keeps for the life of the program.</summary>
    internal static void NewProcess()
    {
        foreach (string f in new[] { "enabled", "fullEnabled" })
            typeof(DevTools).GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(KeyBindHelper).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        ((System.Collections.IDictionary)typeof(KeyBindHelper).GetField("bound", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        typeof(CustomUIItemSpawner).GetField("filter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ""); // the spawner's search
    }

    /// <summary>Boots the menu in a fresh (or the given) data folder, as a new launch of the program.</summary>
    static string Menu(string data = null)
    {
        NewProcess();
        return GameRun.Start(Scenes.Menu, data);
    }
}
