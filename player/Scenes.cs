// The start: one builder per scene the game loads. Scenes are not here as Unity files, so each builder makes the
// GameObjects and components its scene holds (found from the code), fills their inspector fields (Wiring) and wires
// the events the scene wired in the editor (buttons, walk paths).
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string Menu = "EmporiumMenu";
    public const string Store = "InventoryScene";
    /// <summary>The legacy ship shell's title: a SceneSwitcher whose StartGame loads the next build index.</summary>
    public const string LegacyTitle = "ShipTitle";
    /// <summary>The legacy ship shell rooted in GameMaster, build index LegacyTitle + 1.</summary>
    public const string Legacy = "ShipScene";

    /// <summary>The last scene built (its components by type), for tests and the command runner.</summary>
    public static SceneContext Current { get; private set; }

    public static void RegisterAll()
    {
        UnityEngine.EngineHost.RegisterScene(Menu, 0, () => BuildMenu());
        UnityEngine.EngineHost.RegisterScene(Store, 1, () => BuildStore());
        UnityEngine.EngineHost.RegisterScene(LegacyTitle, 2, () => BuildLegacyTitle());
        UnityEngine.EngineHost.RegisterScene(Legacy, 3, () => BuildLegacy());
    }

    static SceneContext NewContext()
    {
        var ctx = new SceneContext();
        Current = ctx;
        Wiring.ResetLayout();
        return ctx;
    }

    // ------------------------------------------------------------------ EmporiumMenu

    public static SceneContext BuildMenu()
    {
        var ctx = NewContext();
        // Objects that keep themselves across scenes (they call DontDestroyOnLoad in Awake), created first so their
        // Awake runs before the menu's: MainMenuUIController.Awake needs NewGameData.Instance.
        ctx.Add<NewGameData>();
        ctx.Add<EmporiumOption>();
        CustomUIManager custom = ctx.Add<CustomUIManager>();
        ctx.prefabHolder = Prefabs.Holder(custom.transform, "CustomUIPrefabs");
        Prefabs.WireCustomUIManager(custom, ctx);
        ctx.Add<ModLoader>();
        ctx.Add<AchievementTracker>();

        Ui.EventSystem();
        var systems = new GameObject("MenuSystems", typeof(RectTransform)).transform;
        ctx.systemsRoot = systems;
        AudioChannels(ctx, systems);
        ctx.Add<FontLoader>(systems);
        Tooltip(ctx.Add<TooltipManager>(systems));
        ctx.prefabHolder = Prefabs.Holder(systems, "MenuPrefabs");

        Canvas canvas = Ui.Canvas("MenuCanvas", 0);
        Transform root = canvas.transform;
        ctx.uiRoot = root;
        Image bg = Ui.Fill(root, "Background").gameObject.AddComponent<Image>();
        bg.color = new Color(0.16f, 0.13f, 0.2f, 1f);
        bg.raycastTarget = false;

        MainMenuUIController menu = ctx.Add<MainMenuUIController>(root, "MainMenu");
        var menuRect = (RectTransform)menu.transform;
        menuRect.anchorMin = Vector2.zero; menuRect.anchorMax = Vector2.one; menuRect.offsetMin = menuRect.offsetMax = Vector2.zero;
        menu.gameObject.AddComponent<AudioSource>();
        menu.audioSource = menu.GetComponent<AudioSource>();
        menu.themeSource = new GameObject("Theme").AddComponent<AudioSource>();

        // The menu's buttons, as the scene wired them.
        Transform m = menu.transform;
        float y = 380f;
        Button Btn(string name, string label, Action click)
        {
            Button b = Ui.Button(m, name, 120f, y, 360f, 56f, label, click);
            y += 70f;
            return b;
        }
        Btn("NewGameButton", "New Game", menu.OnNewGameClick);
        Btn("LoadGameButton", "Load Game", menu.OnLoadGameClick);
        Button mods = Btn("ModsButton", "Mods", menu.OpenModPanel);
        Button credits = Btn("CreditsButton", "Credits", menu.OpenCreditPanel);
        Button discord = Btn("DiscordButton", "Discord", menu.DiscordLink);
        Button creator = Btn("CreatorButton", "Creator", menu.OnCreatorLink);
        Btn("QuitButton", "Quit", menu.OnExitClick);
        menu.moddingButton = mods.gameObject;
        menu.creditButton = credits.gameObject;
        menu.discordButton = discord.gameObject;
        menu.creatorButton = creator.gameObject;
        menu.versionTMP = Ui.Text(m, "Version", 1600f, 1030f, 300f, 40f, "", 20f);
        var locale = Ui.MakeDropdown(Ui.Rect(m, "LocaleDropdown", 1600f, 30f, 280f, 44f));
        locale.onValueChanged.AddListener(menu.OnLocaleChanged);
        menu.localeDropdown = locale;

        // The older new-game panel (tabs, texts, toggles), hidden.
        GameObject newGamePanel = Ui.Fill(m, "newGamePanel").gameObject;
        newGamePanel.SetActive(false);
        menu.newGamePanel = newGamePanel;
        int ti = 0;
        Toggle NewGameToggle(string field, Action call)
        {
            Toggle t = Ui.MakeToggle(Ui.Rect(newGamePanel.transform, field, 1200f, 700f + 40f * ti++, 300f, 32f), field);
            t.onValueChanged.AddListener(_ => call());
            return t;
        }
        menu.skipToggle = NewGameToggle("skipToggle", menu.OnSkipIntroToggled);
        menu.hardToggle = NewGameToggle("hardToggle", menu.OnHardToggled);
        menu.endlessToggle = NewGameToggle("endlessToggle", menu.OnEndlessToggled);
        menu.startGameButton = Ui.Button(newGamePanel.transform, "startGameButton", 1200f, 840f, 300f, 50f, "Start", menu.OnContinueClick);

        // Dimmers behind the new-game windows.
        menu.darknessOverlay = Overlay(m, "darknessOverlay");

        // The layer CustomUIManager parents the new-game, load and credits windows to.
        var anchorRect = Ui.Fill(root, "MenuLayer");
        CustomUICanvasAnchor anchor = ctx.AddTo<CustomUICanvasAnchor>(anchorRect.gameObject);
        anchor.layerId = "menu";

        // Welcome panel (first launch of a version): a note, the analytics consent toggle and a close button.
        GameObject welcome = Ui.Fill(root, "welcomePanel").gameObject;
        Image wbg = welcome.AddComponent<Image>();
        wbg.color = new Color(0f, 0f, 0f, 0.6f);
        wbg.raycastTarget = true;
        RectTransform box = Ui.Centered(welcome.transform, "WelcomeBox", 900f, 500f);
        box.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        Ui.Text(box, "WelcomeText", 40f, 40f, 820f, 300f, "Welcome", 26f);
        Toggle consent = Ui.MakeToggle(Ui.Rect(box, "welcomePanelDataConsentToggle", 40f, 360f, 500f, 32f), "Share anonymous data");
        Ui.Button(box, "WelcomeCloseButton", 600f, 420f, 260f, 56f, "Close", menu.CloseWelcomePanel);
        welcome.SetActive(false);
        menu.welcomePanel = welcome;
        menu.welcomePanelDataConsentToggle = consent;

        // Popups above the menu: the yes/no panel and its dimmer.
        Canvas popups = Ui.Canvas("PopupCanvas", 100);
        menu.darknessOverlay2 = Overlay(popups.transform, "darknessOverlay2");
        menu.confirmPanelUIManager = ConfirmPanel(ctx, popups.transform);

        // The fade to black before a scene load.
        Canvas fade = Ui.Canvas("FadeCanvas", 1000);
        menu.blackscreen = Overlay(fade.transform, "blackscreen");

        ctx.Add<SaveUIManager>(root);
        ModUIManager modUi = ctx.Add<ModUIManager>(root);
        // The mod manager builds its whole screen into `content`, the full area of its (hidden) panel.
        GameObject modPanel = Overlay(root, "ModPanel").gameObject;
        modUi.panel = modPanel;
        modUi.content = Ui.Fill(modPanel.transform, "content").gameObject;
        anchorRect.SetAsLastSibling(); // the windows opened from the mod panel (mod config) show above it
        ctx.Add<PerkUIController>(root);

        Wiring.FillAll(ctx);
        // What the menu code reads off the old panel lives under it.
        foreach (Transform child in Children(m))
            if (child.gameObject.name.StartsWith("tab") || new[] { "title", "body", "startingEquipment", "note", "comingsoon", "unavailableInDemo", "skipIntroLock" }.Contains(child.gameObject.name))
                child.SetParent(newGamePanel.transform, false);
        return ctx;
    }

    /// <summary>
    /// TooltipManager's tooltip (hover texts, the hopper's pick prompt) on its own canvas above the windows, panels and
    /// popups (with bars, the game docks it on its topmost canvas): a background that takes no clicks, placed by its
    /// top-left corner at the width the code gives it (240 or 400), with the text inside it and its height fitted to
    /// the text (a vertical layout with padding and a content size fitter).
    /// </summary>
    static void Tooltip(TooltipManager tooltip)
    {
        Image bg = Ui.Image(Ui.Canvas("TooltipCanvas", 110).transform, "tooltipGameobject", 0f, 0f, 240f, 40f, new Color(0.08f, 0.08f, 0.1f, 0.95f));
        var layout = bg.gameObject.AddComponent<VerticalLayoutGroup>();
        layout.padding = new RectOffset(8, 8, 6, 6);
        bg.gameObject.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        tooltip.content = Ui.Text(bg.transform, "content", 8f, 6f, 224f, 28f, "", 20f);
        bg.gameObject.SetActive(false);
        tooltip.tooltipGameobject = bg.gameObject;
    }

    /// <summary>A full-screen dimmer that blocks clicks, hidden until the game shows it.</summary>
    static Image Overlay(Transform parent, string name)
    {
        Image img = Ui.Fill(parent, name).gameObject.AddComponent<Image>();
        img.color = new Color(0f, 0f, 0f, 0.7f);
        img.raycastTarget = true;
        img.gameObject.SetActive(false);
        return img;
    }

    /// <summary>ConfirmPanelUIManager with its panel (body text, Yes and No buttons wired to OnYesClick/OnNoClick).</summary>
    static ConfirmPanelUIManager ConfirmPanel(SceneContext ctx, Transform parent)
    {
        ConfirmPanelUIManager confirm = ctx.Add<ConfirmPanelUIManager>(parent);
        GameObject panel = Ui.Fill(confirm.transform, "ConfirmPanel").gameObject;
        Image dim = panel.AddComponent<Image>();
        dim.color = new Color(0f, 0f, 0f, 0.5f);
        dim.raycastTarget = true;
        RectTransform box = Ui.Centered(panel.transform, "ConfirmBox", 800f, 360f);
        box.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        confirm.bodyTMP = Ui.Text(box, "bodyTMP", 40f, 30f, 720f, 200f, "", 24f);
        Button yes = Ui.Button(box, "yesButton", 80f, 260f, 280f, 60f, "Yes", confirm.OnYesClick);
        Button no = Ui.Button(box, "noButton", 440f, 260f, 280f, 60f, "No", confirm.OnNoClick);
        confirm.yesTMP = yes.GetComponentInChildren<TextMeshProUGUI>(true);
        confirm.noTMP = no.GetComponentInChildren<TextMeshProUGUI>(true);
        panel.SetActive(false);
        confirm.panel = panel;
        return confirm;
    }

    // ------------------------------------------------------------------ InventoryScene

    public static SceneContext BuildStore()
    {
        var ctx = NewContext();
        Ui.EventSystem();
        var systems = new GameObject("Systems", typeof(RectTransform)).transform;
        ctx.systemsRoot = systems;
        ctx.prefabHolder = Prefabs.Holder(systems, "ScenePrefabs");

        // The store's UI, back to front: the world (props), the item windows (counters, display case), the panels
        // with the rear layer (StoreUIManager.CheckRaycast lets a panel hide the counters under it from the item
        // handlers), the paper panels (UIFamilyLayer raises the touched windows just above or below them), the front
        // layer, the meta layer (map, transit), the render overlay (context menus, tooltips, drag ghosts), then popups
        // with the blackscreen. The item windows are drawn at the scale EmporiumEntry.UpdateScaleFactor gives their
        // canvas for the game area (2 at 1920x1080: a 960x540 canvas), which UIFamilyLayer copies to the raised windows
        // and UpdateScaleFactor to the overlay's canvas: these two canvases have no scaler, which would put them back to
        // the screen's scale.
        Canvas world = Ui.Canvas("WorldCanvas", -10);
        Canvas main = Ui.Canvas("StoreCanvas", 15);
        ctx.uiRoot = main.transform;
        Canvas windows = Ui.Canvas("WindowCanvas", 10);
        UnityEngine.Object.DestroyImmediate(windows.GetComponent<CanvasScaler>());
        Canvas paperCanvas = Ui.Canvas("PaperCanvas", 20);
        Canvas front = Ui.Canvas("FrontCanvas", 30);
        Canvas meta = Ui.Canvas("MetaCanvas", 40);
        Canvas popups = Ui.Canvas("PopupCanvas", 100);
        Canvas overlay = Ui.Canvas("OverlayCanvas", 99);
        UnityEngine.Object.DestroyImmediate(overlay.GetComponent<CanvasScaler>());

        AddRenderSystems(ctx, windows, systems, overlay.transform);
        // Items ask GameMaster.current.InCombat() (the legacy raid's combat) before they may target or activate: the
        // scene holds the legacy root disabled, so only its Awake runs (no ship, raid or menu) and InCombat is false.
        systems.gameObject.AddComponent<GameMaster>().enabled = false;
        AddDirectories(ctx, systems);
        LootTables.Add(systems);
        AudioChannels(ctx, systems);
        foreach (Type t in new[] { typeof(StoreSoundPlayer), typeof(EmporiumAudioPlayer), typeof(SpriteDict),
                     typeof(FontLoader), typeof(TooltipManager), typeof(AchievementTracker), typeof(EmporiumRTSController) })
            ctx.Add(t, systems);
        Tooltip(ctx.Get<TooltipManager>());

        // Layers the custom windows go to.
        var layers = new Dictionary<string, GameObject>();
        foreach (var (layer, canvas, attach, paper) in new[] { ("rear", main, true, false), ("front", front, true, false),
                     ("paper", paperCanvas, true, true), ("meta", meta, false, false) })
        {
            CustomUICanvasAnchor anchor = ctx.AddTo<CustomUICanvasAnchor>(Ui.Fill(canvas.transform, "Layer_" + layer).gameObject);
            anchor.layerId = layer;
            anchor.attachStoreUI = attach;
            anchor.isPaperUI = paper;
            layers[layer] = anchor.gameObject;
        }

        StoreUIManager store = ctx.Add<StoreUIManager>(main.transform);
        Cameras(store);
        // The canvases StoreUIManager tests for hovering, hides while shooting and stamps paper panels on.
        store.primaryCanvas = main;
        store.secondaryCanvas = paperCanvas;
        store.additionalCanvas = front;
        store.paperUICanvasObject = layers["paper"];
        store.inventoryCanvas = windows.gameObject;
        store.worldInteractCanvas = world.gameObject;
        ConfirmPanel(ctx, popups.transform);
        // The game's shared prompt (items left on the ground, a machine's storage...) shows over the windows and location panels it asks about:
        // its darkness dims the screen, its panel is a box with the message above Confirm and Cancel (PanelButtons puts them at its bottom right).
        GenericConfirmationUIManager prompt = ctx.Add<GenericConfirmationUIManager>(popups.transform);
        prompt.confirmationDarkness = Overlay(prompt.transform, "confirmationDarkness").gameObject;
        RectTransform promptBox = Ui.Centered(prompt.transform, "panel", 800f, 300f);
        promptBox.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        prompt.bodyTMP = Ui.Text(promptBox, "bodyTMP", 40f, 30f, 720f, 170f, "", 24f);
        promptBox.gameObject.SetActive(false);
        prompt.panel = promptBox.gameObject;
        store.blackscreen = Overlay(popups.transform, "blackscreen");

        // The customer and the two security guards walk DOTween paths whose events drive arrival and leaving.
        Transform clientParent = Ui.Rect(world.transform, "ClientParent", 760f, 200f, 400f, 600f);
        StoreClientMono client = Walker<StoreClientMono>(ctx, clientParent, "Client", (c, image) => c.image = image, c => c.OnArrived, c => c.OnLeft);
        client.pathRight = PathRight(client.transform, client.OnLeft);
        store.clientGameObjectParent = clientParent.gameObject;
        store.clientGameObject = client;
        GenericClientMono Guard(string name) => Walker<GenericClientMono>(ctx, clientParent, name, (c, image) => c.image = image, c => c.OnArrived, c => c.OnLeft);
        GenericClientMono sec = Guard("Security1");
        sec.id = "SEC"; // StoreUIManager.OnGenericArrived/Left act on the guard with id "SEC"
        store.secGameObject = sec;
        store.secGameObject2 = Guard("Security2");

        // Store props: world objects the player clicks (Interactable -> IClickable.OnClick) or hovers for their text
        // (TooltipInterface, shown by the TooltipContainer beside it), in a row along the top of the screen, above the
        // panels made as windows (Wiring.WindowNames) and the item windows.
        Transform interactables = Ui.Rect(world.transform, "StoreInteractables", 0f, 0f, 1920f, 1080f);
        Transform physical = Ui.Rect(world.transform, "StorePhysical", 0f, 0f, 1920f, 1080f);
        var skip = new HashSet<Type> { typeof(StoreClientMono), typeof(NegociationTarget), typeof(StoreDebugBell) };
        List<Type> props = Wiring.GameTypes().Where(t => (typeof(IClickable).IsAssignableFrom(t) || typeof(TooltipInterface).IsAssignableFrom(t))
            && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !skip.Contains(t)).OrderBy(t => t.Name, StringComparer.Ordinal).ToList();
        // The row spreads over the screen's width, so every prop (25 with the vending machines) is on screen.
        float step = 1900f / props.Count;
        int p = 0;
        foreach (Type t in props)
        {
            RectTransform rt = Ui.Rect(interactables, t.Name, 10f + p * step, 2f, step - 6f, 36f);
            p++;
            Image img = rt.gameObject.AddComponent<Image>();
            img.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            img.raycastTarget = true;
            Ui.FillText(rt, "Label", t.Name.Replace("Store", ""), 16f);
            rt.gameObject.AddComponent<EPOOutline.Outlinable>();
            ctx.AddTo<Interactable>(rt.gameObject).isControlable = false;
            Component prop = ctx.AddTo(rt.gameObject, t);
            if (prop is TooltipInterface) ctx.AddTo<TooltipContainer>(rt.gameObject);
            // The customers left, under the counter prop while the store is open.
            if (prop is StoreClientCounter counter) counter.clientCounterTMP = Ui.Text(rt, "clientCounterTMP", 0f, 36f, step - 6f, 24f, "", 16f);
            if (prop is StoreShutterButton shutter)
            {
                ShutterParts(shutter, physical, world.transform);
                store.closeShutterConfirmationPanel = CloseShutterPanel(shutter, popups.transform);
            }
        }

        EmporiumEntry entry = ctx.Add<EmporiumEntry>(systems);
        entry.storeInteractables = interactables.gameObject;
        entry.storePhysical = physical.gameObject;

        // Every other scene-authored UI manager of the store.
        foreach (Type t in Wiring.GameTypes().Where(t => t.Name.EndsWith("UIManager") && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract
                     && !t.ContainsGenericParameters).OrderBy(t => t.Name, StringComparer.Ordinal))
        {
            if (t == typeof(CustomUIManager) || t == typeof(ModUIManager) || t == typeof(SaveUIManager)) continue;
            if (ctx.Find(t) == null) ctx.Add(t, main.transform);
        }
        MapUIManager map = ctx.Get<MapUIManager>();
        LocationPanels(map, meta.transform);
        // OpenGoOutsideConfirm's panel (items left on the back counter): Yes goes out (OnGoOutsideConfirm).
        map.confirmationPanel = YesNoPanel(meta.transform, "goOutside", "Go outside?", map.OnGoOutsideConfirm);

        Wiring.FillAll(ctx);
        // The shotgun's arm and the magnifier's screen read their own input (shoot or zoom; the secondary click leaves).
        store.arm.AddComponent<Arm>();
        store.magnifyingScreen.AddComponent<StoreMagnifyingWindow>();
        DialogueParts(ctx, store);
        // The escape menu's buttons, wired by the scene to EscapeUIManager.
        EscapeUIManager escape = ctx.Get<EscapeUIManager>();
        if (escape.menuPanel != null)
        {
            // A column of four buttons in the middle of the screen, above the store and its windows.
            var menuRect = (RectTransform)escape.menuPanel.transform;
            menuRect.SetParent(Ui.Canvas("EscapeCanvas", 90).transform, false);
            menuRect.anchorMin = menuRect.anchorMax = menuRect.pivot = new Vector2(0.5f, 0.5f);
            menuRect.anchoredPosition = Vector2.zero;
            menuRect.sizeDelta = new Vector2(300f, 266f);
            foreach (var (name, label, click, y) in new (string, string, Action, float)[] { ("resumeButton", "Resume", escape.OnResume, 0f),
                         ("optionButton", "Options", escape.OnOption, 70f), ("mainMenuButton", "Main Menu", escape.OnMainMenu, 140f), ("exitButton", "Exit", escape.OnExit, 210f) })
                Ui.Button(escape.menuPanel.transform, name, 0f, y, 300f, 56f, label, click);
        }
        PanelButtons(ctx);
        StorePanels.Inspection(ctx);
        StorePanels.Scale(ctx);
        StorePanels.Requests(ctx);
        StorePanels.Reputation(ctx);
        StorePanels.Calendar(ctx);
        StorePanels.News(ctx);
        StorePanels.PhoneBook(ctx);
        StorePanels.Commissary(ctx);
        StorePanels.Exchange(ctx);
        StorePanels.Scratcher(ctx);
        StorePanels.Tutorial(ctx);
        StorePanels.LegacyDebugPanel(ctx);
        StorePanels.Papers(ctx);
        StorePanels.ChemScanner(ctx);
        StorePanels.WaterPanels(ctx);
        // Sprite tables are scene data whose art is not here: each key the code looks up gets a blank sprite. SpriteDict:
        // the first of every pool SpriteDict.GetPool walks (prefix1, ...) and the "default" of StoreClient.GetSprite.
        // DialogBubbleList: the name-bubble colours (DialogUIManager.SetClientBubbleColor's faction colours, the
        // clients' bubbleColor values, ReputationUIManager.Notify's) and their "p" speech-bubble pairs.
        string[] pools = { "Scav", "Sec", "SecCorpo", "SecOff", "Lower", "Upper", "BM", "Rev", "Farmer", "Chef", "Med", "Eng", "Merc", "Sci" };
        BlankSprites(ctx.Get<SpriteDict>(), (key, sprite) => new SpriteDict.SpriteEntry { key = key, sprite = sprite }, pools.SelectMany(p => new[] { "male" + p + "1", "female" + p + "1" })
            .Concat(new[] { "augLL", "augBM", "augUL" }.SelectMany(p => new[] { p + "Male1", p + "Female1" })).Append("default").ToArray());
        BlankSprites(ctx.Get<DialogBubbleList>(), (key, sprite) => new DialogBubbleList.SpriteEntry { key = key, sprite = sprite }, new[] { "default", "sec", "dark", "greenrev", "upper", "blue", "pink" }
            .SelectMany(c => new[] { c, c + "p" }).ToArray());
        return ctx;
    }

    /// <summary>The store's two cameras, each object with its Camera: the main one (tagged MainCamera, as Camera.main
    /// finds it) and the one the shotgun and the magnifier look through, off until one of them switches to it.</summary>
    static void Cameras(StoreUIManager store)
    {
        store.mainCamera = new GameObject("MainCamera", typeof(Camera)) { tag = "MainCamera" };
        store.shootingCamera = new GameObject("ShootingCamera", typeof(Camera));
        store.shootingCamera.SetActive(false);
    }

    /// <summary>
    /// MapUIManager's vanilla location panels (a location shows its PanelObject on the meta canvas at panelPosition),
    /// each with the buttons the scene wired: Return (the Leave* methods, which go through Return), the commissary's
    /// Trade and the dumping grounds' Scavenge with its three readouts (UpdateScavUI).
    /// </summary>
    static void LocationPanels(MapUIManager map, Transform parent)
    {
        GameObject Panel(string field, params (string label, Action click)[] buttons)
        {
            Image panel = Ui.Image(parent, field, 620f, 260f, 520f, 360f, new Color(0.12f, 0.12f, 0.15f, 0.95f), true);
            panel.gameObject.SetActive(false);
            float x = 20f;
            foreach (var (label, click) in buttons)
            {
                Ui.Button(panel.transform, field + label + "Button", x, 284f, 230f, 56f, label, click);
                x += 250f;
            }
            return panel.gameObject;
        }
        map.UICommissaryPanel = Panel("UICommissaryPanel", ("Trade", map.CommissaryTradeButton), ("Return", map.LeaveCommissary));
        map.UIUpgradeMerchantPanel = Panel("UIUpgradeMerchantPanel", ("Return", map.LeaveUpgradeMerchant));
        map.UIScavengingPanel = Panel("UIScavengingPanel", ("Scavenge", map.ScavengeButtonClick), ("Return", map.LeaveScavenging));
        Transform scavenging = map.UIScavengingPanel.transform;
        map.scavTimeRemainingTMP = Ui.Text(scavenging, "scavTimeRemainingTMP", 20f, 20f, 480f, 40f, "", 22f);
        map.minorWoundChanceTMP = Ui.Text(scavenging, "minorWoundChanceTMP", 20f, 70f, 480f, 40f, "", 22f);
        map.majorWoundChanceTMP = Ui.Text(scavenging, "majorWoundChanceTMP", 20f, 120f, 480f, 40f, "", 22f);
    }

    /// <summary>
    /// The buttons the scene put in each manager's panel, wired to the manager's own handlers: close and apply
    /// buttons along the panel's bottom right (right to left), or, where the row names the manager's own Button,
    /// that button (the calendar's section tabs).
    /// </summary>
    static readonly (Type manager, string button, string label, Action<Component> click, Func<Component, Button> own, Action<Component, GameObject> field)[] PanelButtonTable =
    {
        On<AdvCalendarUIManager>("calendarCloseButton", "Close", m => m.CloseUI()),
        On<AdvCalendarUIManager>("calendarButton", "Calendar", m => m.OnCalendarButtonClicked(), m => m.calendarButton),
        On<AdvCalendarUIManager>("nightlyReportButton", "Nightly Report", m => m.OnNightlyReportButtonClicked(), m => m.nightlyReportButton),
        On<AdvCalendarUIManager>("statusButton", "Status", m => m.OnStatusButtonClicked(), m => m.statusButton),
        On<DialogSettingUIManager>("dialogSettingCloseButton", "Close", m => m.CloseUI()),
        On<DialogSettingUIManager>("dialogSettingApplyButton", "Apply", m => m.OnApplySetting()),
        On<StartOfDayUIManager>("startDayButton", "Start Day", m => m.OnStartDayButtonClicked()),
        On<LogUIManager>("logCloseButton", "Close", m => m.CloseUI()),
        On<RecorderUIManager>("recorderCloseButton", "Close", m => m.CloseUI()),
        On<RecordUIManager>("recordCloseButton", "Close", m => m.CloseUI()),
        On<NewsUIManager>("newsCloseButton", "Close", m => m.CloseUI()),
        On<PhoneUIManager>("phoneCloseButton", "Close", m => m.CloseUI()),
        On<PlantAnalyserUIManager>("plantAnalyserCloseButton", "Close", m => m.HideUI()),
        On<ChemScannerUIManager>("chemScannerCloseButton", "Close", m => m.Close()),
        On<ChemScannerUIManager>("confrontButton", "Confront", m => m.OnConfront(), m => m.confrontButton),
        On<ChemScannerUIManager>("matchButton", "Match", m => m.OnMatch(), m => m.matchButton),
        On<WaterScannerUIManager>("waterScannerCloseButton", "Close", m => m.Close()),
        On<WaterScannerUIManager>("confrontButton", "Confront", m => m.OnConfront(), m => m.confrontButton),
        On<WaterScannerUIManager>("matchButton", "Match", m => m.OnMatch(), m => m.matchButton),
        On<WaterStripUIManager>("waterStripCloseButton", "Close", m => m.Close()),
        On<WaterStripUIManager>("confrontButton", "Confront", m => m.OnConfront(), m => m.confrontButton),
        On<WaterStripUIManager>("matchButton", "Match", m => m.OnMatch(), m => m.matchButton),
        On<PCUIManager>("pcCloseButton", "Close", m => m.HideUI()),
        On<HandnoteUIManager>("handnoteCloseButton", "Close", m => m.ClosePanel()),
        On<PaperUIManager>("paperCloseButton", "Close", m => m.CloseUI()),
        On<ClienteleUIManager>("clienteleCloseButton", "Close", m => m.CloseUI()),
        On<NotebookUIManager>("notebookCloseButton", "Close", m => m.CloseUI()),
        On<ReputationUIManager>("reputationCloseButton", "Close", m => m.CloseUI()),
        On<InspectionUIManager>("inspectionCloseButton", "Close", m => m.CloseUI()),
        On<CommissaryUIManager>("commissaryCloseButton", "Close", m => m.CloseUI()),
        On<CommissaryUIManager>("redeemStampsButton", "Redeem Stamps", m => m.OnRedeemAllButtonClick()),
        On<CommissaryUIManager>("redeemLotteryButton", "Redeem Lottery", m => m.OnRedeemAllLottery()),
        On<ExchangeUIManager>("exchangeCloseButton", "Close", m => m.ClosePanel()),
        On<ScratcherUIManager>("scratcherCloseButton", "Close", m => m.CloseUI()),
        On<ScratcherUIManager>("scratcherTurnButton", "Turn", m => m.OnTurnButtonClicked()),
        On<GameOverUIManager>("menuButton", "Main Menu", m => m.OnMenuButtonClick()),
        On<GameOverUIManager>("continuePlayButton", "Keep Playing", m => m.ContinuePlayClick(), field: (m, button) => m.continuePlayButton = button),
        On<GenericConfirmationUIManager>("confirmButton", "Confirm", m => m.ConfirmButtonPressed(), field: (m, button) => (m.confirmButton, m.confirmButtonTMP) = (button, LabelOf(button, m.confirmButtonTMP))),
        On<GenericConfirmationUIManager>("cancelButton", "Cancel", m => m.CancelButtonPressed(), field: (m, button) => (m.cancelButton, m.cancelButtonTMP) = (button, LabelOf(button, m.cancelButtonTMP))),
    };

    /// <summary>A placed button's label, the text the code writes the button's caption to (the loose one the fill made goes).</summary>
    static TextMeshProUGUI LabelOf(GameObject button, TextMeshProUGUI made)
    {
        UnityEngine.Object.Destroy(made.gameObject);
        return button.GetComponentInChildren<TextMeshProUGUI>(true);
    }

    /// <summary>A row of PanelButtonTable: the manager's handler, its own Button if it has one, or its field that is the placed button.</summary>
    static (Type, string, string, Action<Component>, Func<Component, Button>, Action<Component, GameObject>) On<T>(string button, string label,
        Action<T> click, Func<T, Button> own = null, Action<T, GameObject> field = null) where T : Component
        => (typeof(T), button, label, m => click((T)m), own == null ? null : m => own((T)m), field == null ? null : (m, go) => field((T)m, go));

    static void PanelButtons(SceneContext ctx)
    {
        var placed = new Dictionary<GameObject, int>();
        foreach (var (manager, name, label, click, ownButton, field) in PanelButtonTable)
        {
            Component m = ctx.Find(manager);
            GameObject panel = Wiring.PanelOf(m);
            if (panel == null) continue;
            Action call = () => click(m);
            if (ownButton?.Invoke(m) is Button own)
            {
                TMP_Text text = own.GetComponentInChildren<TMP_Text>(true);
                if (text != null) text.text = label;
                own.onClick.AddListener(() => call());
                continue;
            }
            placed.TryGetValue(panel, out int k);
            placed[panel] = k + 1;
            Button b = StorePanels.CornerButton(panel.transform, name, label, call, k);
            // A button the code holds as a field (GameOverUIManager.continuePlayButton, which it shows and hides, the prompt's buttons) is that field.
            field?.Invoke(m, b.gameObject);
        }
    }

    /// <summary>
    /// What the scene wired on the dialogue UI: each bubble's typewriter tells its manager when the line is fully
    /// shown (onTextShowed -> OnCurrentTextDisplayed), StoreUIManager sets the speed of the client and player
    /// typewriters, and each choice bubble is a button that reports its index to its manager (type 0 the store
    /// dialogue, 1 the phone).
    /// </summary>
    static void DialogueParts(SceneContext ctx, StoreUIManager store)
    {
        DialogUIManager dialog = ctx.Get<DialogUIManager>();
        DialogueBubbles(dialog.OnCurrentTextDisplayed, dialog.dialogChoiceBubbles, 0, dialog.clientBubble, dialog.playerBubble, dialog.secBubble);
        store.clientTypewriter = dialog.clientBubble.typewriter;
        store.playerTypewriter = dialog.playerBubble.typewriter;
        DialoguePhoneUIManager phone = ctx.Get<DialoguePhoneUIManager>();
        DialogueBubbles(phone.OnCurrentTextDisplayed, phone.dialogChoiceBubbles, 1, phone.clientBubble, phone.playerBubble);
    }

    static void DialogueBubbles(Action shown, List<DialogChoiceBubble> choices, int type, params TextBubble[] bubbles)
    {
        foreach (TextBubble bubble in bubbles)
            bubble.typewriter?.onTextShowed.AddListener(() => shown());
        for (int i = 0; i < choices.Count; i++)
        {
            DialogChoiceBubble choice = choices[i];
            choice.index = i;
            choice.type = type;
            Ui.MakeButtonOn(choice.gameObject).onClick.AddListener(choice.OnDialogChoiceClick);
        }
    }

    /// <summary>The close-shutter confirmation (ShowConfirmCloseUI shows it): Yes closes for the night (EndAndClose), No hides it.</summary>
    static GameObject CloseShutterPanel(StoreShutterButton shutter, Transform parent)
        => YesNoPanel(parent, "closeShutter", "Close the shop for the night?", shutter.EndAndClose);

    /// <summary>A confirmation the scene holds: a question, Yes runs the handler, No hides the panel.</summary>
    static GameObject YesNoPanel(Transform parent, string name, string question, Action yes)
    {
        Image panel = Overlay(parent, name + "ConfirmationPanel");
        RectTransform box = Ui.Centered(panel.transform, name + "Box", 800f, 300f);
        box.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        Ui.Text(box, name + "Text", 40f, 30f, 720f, 140f, question, 24f);
        Ui.Button(box, name + "YesButton", 80f, 200f, 280f, 60f, "Yes", yes);
        Ui.Button(box, name + "NoButton", 440f, 200f, 280f, 60f, "No", () => panel.gameObject.SetActive(false));
        return panel.gameObject;
    }

    /// <summary>
    /// The shutter (a world object that slides up) and its UI blocker: the blocker moves inside its mask, and Start
    /// puts the mask over the front counter window: it moves the mask to the window root and centres it at x 480 (its
    /// pivot), so the scene gives it the counter's size and top on the game's 960x540 window canvas (the front counter,
    /// 292x68, sits on the back counter, whose top is at 261). The blocker's 241 travel takes it out of the mask.
    /// </summary>
    static void ShutterParts(StoreShutterButton shutter, Transform physical, Transform world)
    {
        RectTransform door = Ui.Rect(physical, "shutterGameObject", 560f, 200f, 800f, 500f);
        door.gameObject.AddComponent<SpriteRenderer>();
        shutter.shutterGameObject = door.gameObject;
        Image mask = Ui.Image(world, "blockerMaskObject", 0f, 193f, 292f, 68f, new Color(0.2f, 0.2f, 0.2f, 1f), true);
        mask.rectTransform.pivot = new Vector2(0.5f, 1f);
        mask.gameObject.AddComponent<RectMask2D>();
        Image blocker = Ui.Image(mask.transform, "blockerGameObject", 0f, 0f, 292f, 68f, new Color(0.25f, 0.25f, 0.28f, 1f), true);
        shutter.blockerMaskObject = mask;
        shutter.blockerGameObject = blocker.gameObject;
    }

    /// <summary>
    /// Adds blank-sprite entries (key, sprite) to a component's serialized sprite list. SpriteDict answers a missing
    /// portrait with a random scav one (maleScav1, femaleScav1) and DialogBubbleList a missing bubble with "default".
    /// </summary>
    static void BlankSprites<T>(Component owner, Func<string, Sprite, T> entry, params string[] keys)
    {
        // spriteEntries is a private [SerializeField] list: read as the inspector does.
        Wiring.Get<List<T>>(owner, "spriteEntries")?.AddRange(keys.Select(key => entry(key, Ui.BlankSprite(key))));
    }

    /// <summary>The audio channels AudioManager.Instance finds by name when it makes itself.</summary>
    static void AudioChannels(SceneContext ctx, Transform parent)
    {
        foreach (string name in new[] { "AudioSource", "AudioSource2", "AudioSource3", "AudioSourceAmbient", "AudioSourceMusic" })
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.AddComponent<AudioSource>();
        }
        ctx.Add<AudioDirectory>(parent);
    }

    /// <summary>A walker (customer or guard): sprite, idle bob and its main path, whose end and start are its arrival and leaving.</summary>
    static T Walker<T>(SceneContext ctx, Transform parent, string name, Action<T, SpriteRenderer> image, Func<T, Action> arrived, Func<T, Action> left)
        where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var path = go.AddComponent<DG.Tweening.DOTweenPath>();
        path.autoPlay = false;
        path.duration = 1f;
        go.AddComponent<SpriteRenderer>();
        ctx.AddTo<IdleAnimator>(go);
        T walker = ctx.AddTo<T>(go);
        image(walker, go.GetComponent<SpriteRenderer>());
        path.onComplete.AddListener(() => arrived(walker)());
        path.onRewind.AddListener(() => left(walker)());
        return walker;
    }

    /// <summary>The customer's right-hand exit path: its end is the customer leaving.</summary>
    static DG.Tweening.DOTweenPath PathRight(Transform walker, Action left)
    {
        var right = new GameObject("PathRight", typeof(RectTransform));
        right.transform.SetParent(walker, false);
        var rp = right.AddComponent<DG.Tweening.DOTweenPath>();
        rp.autoPlay = false;
        rp.duration = 1f;
        rp.onComplete.AddListener(() => left());
        return rp;
    }

    /// <summary>RenderHandler (with its node templates and roots on the windows canvas), the windows and overlay
    /// handlers, the input manager and every input handler (DialogueHandler, the raid's dialogue keys, only in the legacy shell).</summary>
    static void AddRenderSystems(SceneContext ctx, Canvas windows, Transform systems, Transform overlayParent = null, bool legacy = false)
    {
        RenderHandler render = ctx.Add<RenderHandler>(systems);
        render.windowUICanvasObject = windows.gameObject;
        render.renderNodePrefab = Prefabs.RenderNode(ctx);
        render.renderNodeTextPrefab = Prefabs.RenderTextNode(ctx);
        render.windowRootObject = Ui.Fill(windows.transform, "WindowRoot").gameObject;
        // Nodes wait in the temp root until they are put in a window (and go back there when taken out): nothing
        // there is drawn or takes clicks.
        RectTransform temp = Ui.Fill(windows.transform, "TempRoot");
        var limbo = temp.gameObject.AddComponent<CanvasGroup>();
        limbo.alpha = 0f;
        limbo.blocksRaycasts = false;
        limbo.interactable = false;
        render.tempRootObject = temp.gameObject;
        render.overlayRootObject = Ui.Fill(overlayParent ?? windows.transform, "OverlayRoot").gameObject;
        foreach (Type t in new[] { typeof(WindowsHandler), typeof(OverlayHandler), typeof(InputActionManager), typeof(GraphHandler), typeof(CustomEventHandler),
                     typeof(ItemBehaviourManager), typeof(ThingConstants), typeof(MatterConstants), typeof(EventTriggerManager) })
            ctx.Add(t, systems);
        foreach (Type t in Wiring.ConcreteSubclasses(typeof(InputActionHandler)))
            if (legacy || t != typeof(DialogueHandler)) ctx.Add(t, systems);
        // The item handlers' own key is the left mouse button: pick up and drag, select, hover press, double click,
        // quick moves (on release, with their modifier keys held), recipe picks, two-step activation, the
        // context menu's buttons (its menus open on the secondary click, a KeyBindHelper binding) and the PixelWindow
        // buttons (SelectableElements: machine windows, the legacy shell's menus).
        ctx.Get<ItemMouseDragHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemSelectHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemMouseHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemMouseDoubleClickHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemQuickTransferHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemQuickTransferAltHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemQuickTransferAltHandler1>().key = KeyCode.Mouse0;
        ctx.Get<RecipeSelectHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemDefaultActivateHandler>().key = KeyCode.Mouse0;
        ctx.Get<ItemContextHandler>().key = KeyCode.Mouse0;
        ctx.Get<SelectableElementHandler>().key = KeyCode.Mouse0;
        InputValues(ctx);
    }

    /// <summary>
    /// The input handlers in the order InputActionManager feeds them (first = highest actionPriority), as their code
    /// implies: the key-only handlers first, so cancel/confirm reach the cancelables (selection, drags) while these hold
    /// the input; the context menu checks equip and drag itself and resets the handlers under it; a multi-select press
    /// on an item falls to the item's handlers, even with a quick-move modifier held; selection consumes a press before
    /// the double click sees it; the double click still sees releases with a quick-move key held; hover highlight and
    /// tooltips yield to every action that holds the input.
    /// </summary>
    static readonly Type[] InputOrder = { typeof(QuickChooseHandler), typeof(DebugHandler), typeof(DialogueHandler),
        typeof(ItemContextHandler), typeof(ItemMultiSelectHandler), typeof(ItemSelectHandler), typeof(ItemDefaultActivateHandler),
        typeof(RecipeSelectHandler), typeof(ItemMouseDoubleClickHandler), typeof(ItemMouseDragHandler), typeof(ItemQuickTransferHandler),
        typeof(ItemQuickTransferAltHandler), typeof(ItemQuickTransferAltHandler1), typeof(SelectableElementHandler),
        typeof(ItemMouseHandler), typeof(ItemTooltipHandler) };

    /// <summary>The input handlers' inspector values: priorities (InputOrder), a 0.3 s double-click window, the
    /// 10 px drag threshold and 20 snap speed ItemMultiSelectHandler has by default, and the context menu's canvas: the
    /// render overlay's own (the menu takes every graphic it hits for a render node), with the menu opened just under
    /// the pointer, since it closes once the pointer is off it.</summary>
    static void InputValues(SceneContext ctx)
    {
        for (int i = 0; i < InputOrder.Length; i++)
            if (ctx.Find(InputOrder[i]) is InputActionHandler handler) handler.actionPriority = InputOrder.Length - i;
        ctx.Get<ItemMouseDoubleClickHandler>().doubleclickTimeThresholdSeconds = 0.3f;
        ItemMouseDragHandler drag = ctx.Get<ItemMouseDragHandler>();
        drag.dragThreshold = 10f;
        drag.dragSnapAnimationSpeed = 20f;
        ItemContextHandler context = ctx.Get<ItemContextHandler>();
        GameObject overlay = ctx.Get<RenderHandler>().overlayRootObject;
        context.overlayCanvas = overlay.AddComponent<Canvas>();
        overlay.AddComponent<GraphicRaycaster>();
        context.contextTranslation = new Vector2(-4f, 4f);
    }

    /// <summary>Every item directory (all concrete Directory&lt;T&gt; components of the game).</summary>
    static void AddDirectories(SceneContext ctx, Transform systems)
    {
        foreach (Type t in Wiring.ConcreteSubclasses(typeof(Directory<>))) ctx.Add(t, systems);
    }

    // ------------------------------------------------------------------ legacy ship shell

    /// <summary>The legacy shell's title: one Start button on a SceneSwitcher, which loads the next build index.</summary>
    public static SceneContext BuildLegacyTitle()
    {
        var ctx = NewContext();
        Ui.EventSystem();
        Canvas canvas = Ui.Canvas("TitleCanvas", 0);
        ctx.uiRoot = canvas.transform;
        SceneSwitcher switcher = ctx.Add<SceneSwitcher>(canvas.transform);
        Ui.Button(canvas.transform, "StartButton", 780f, 500f, 360f, 60f, "Start", switcher.StartGame);
        Wiring.FillAll(ctx);
        return ctx;
    }

    /// <summary>The legacy shell: GameMaster over the PixelWindow systems (its menu is built in code).</summary>
    public static SceneContext BuildLegacy()
    {
        var ctx = NewContext();
        Ui.EventSystem();
        var systems = new GameObject("Systems", typeof(RectTransform)).transform;
        ctx.systemsRoot = systems;
        ctx.prefabHolder = Prefabs.Holder(systems, "ScenePrefabs");
        Canvas windows = Ui.Canvas("WindowCanvas", 10);
        // The scenes' Validate set this canvas's scaleFactor themselves (up to a 960x540 canvas): no scaler.
        UnityEngine.Object.DestroyImmediate(windows.GetComponent<CanvasScaler>());
        ctx.uiRoot = windows.transform;
        AddRenderSystems(ctx, windows, systems, legacy: true);
        AddDirectories(ctx, systems);
        AudioChannels(ctx, systems); // the buttons' click sound (AudioManager.Instance finds the channels by name)
        // The shared input handlers read StoreUIManager.Instance.hoveringStoreUI and PlayerStore.Instance (whose
        // constructor needs NewGameData). There is no store UI here: the scene holds the manager disabled, so only its
        // Awake runs and hoveringStoreUI stays false.
        ctx.Add<NewGameData>();
        systems.gameObject.AddComponent<StoreUIManager>().enabled = false;
        ctx.Add<GameMaster>(systems);
        Wiring.FillAll(ctx);
        return ctx;
    }

    static List<Transform> Children(Transform t)
    {
        var list = new List<Transform>();
        for (int i = 0; i < t.childCount; i++) list.Add(t.GetChild(i));
        return list;
    }
}
