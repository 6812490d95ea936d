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
        ctx.Add("NewGameData");
        ctx.Add("EmporiumOption");
        Component custom = ctx.Add("CustomUIManager");
        if (custom != null)
        {
            ctx.prefabHolder = Prefabs.Holder(custom.transform, "CustomUIPrefabs");
            Prefabs.WireCustomUIManager(custom, ctx);
        }
        ctx.Add("ModLoader");
        ctx.Add("AchievementTracker");

        Ui.EventSystem();
        var systems = new GameObject("MenuSystems", typeof(RectTransform)).transform;
        ctx.systemsRoot = systems;
        AudioChannels(ctx, systems);
        ctx.Add("FontLoader", systems);
        ctx.Add("TooltipManager", systems);
        ctx.prefabHolder = Prefabs.Holder(systems, "MenuPrefabs");

        Canvas canvas = Ui.Canvas("MenuCanvas", 0);
        Transform root = canvas.transform;
        ctx.uiRoot = root;
        Image bg = Ui.Fill(root, "Background").gameObject.AddComponent<Image>();
        bg.color = new Color(0.16f, 0.13f, 0.2f, 1f);
        bg.raycastTarget = false;

        Component menu = ctx.Add("MainMenuUIController", root, "MainMenu");
        var menuRect = (RectTransform)menu.transform;
        menuRect.anchorMin = Vector2.zero; menuRect.anchorMax = Vector2.one; menuRect.offsetMin = menuRect.offsetMax = Vector2.zero;
        menu.gameObject.AddComponent<AudioSource>();
        Wiring.Set(menu, "audioSource", menu.GetComponent<AudioSource>());
        Wiring.Set(menu, "themeSource", new GameObject("Theme").AddComponent<AudioSource>());

        // The menu's buttons, as the scene wired them.
        Transform m = menu.transform;
        float y = 380f;
        Button Btn(string name, string label, string method)
        {
            Button b = Ui.Button(m, name, 120f, y, 360f, 56f, label, Wiring.Call(menu, method));
            y += 70f;
            return b;
        }
        Btn("NewGameButton", "New Game", "OnNewGameClick");
        Btn("LoadGameButton", "Load Game", "OnLoadGameClick");
        Button mods = Btn("ModsButton", "Mods", "OpenModPanel");
        Button credits = Btn("CreditsButton", "Credits", "OpenCreditPanel");
        Button discord = Btn("DiscordButton", "Discord", "DiscordLink");
        Button creator = Btn("CreatorButton", "Creator", "OnCreatorLink");
        Btn("QuitButton", "Quit", "OnExitClick");
        Wiring.Set(menu, "moddingButton", mods.gameObject);
        Wiring.Set(menu, "creditButton", credits.gameObject);
        Wiring.Set(menu, "discordButton", discord.gameObject);
        Wiring.Set(menu, "creatorButton", creator.gameObject);
        Wiring.Set(menu, "versionTMP", Ui.Text(m, "Version", 1600f, 1030f, 300f, 40f, "", 20f));
        var locale = Ui.MakeDropdown(Ui.Rect(m, "LocaleDropdown", 1600f, 30f, 280f, 44f));
        var onLocale = menu.GetType().GetMethod("OnLocaleChanged");
        if (onLocale != null) locale.onValueChanged.AddListener(i => onLocale.Invoke(menu, new object[] { i }));
        Wiring.Set(menu, "localeDropdown", locale);

        // The older new-game panel (tabs, texts, toggles), hidden.
        GameObject newGamePanel = Ui.Fill(m, "newGamePanel").gameObject;
        newGamePanel.SetActive(false);
        Wiring.Set(menu, "newGamePanel", newGamePanel);
        var toggles = new[] { ("skipToggle", "OnSkipIntroToggled"), ("hardToggle", "OnHardToggled"), ("endlessToggle", "OnEndlessToggled") };
        int ti = 0;
        foreach (var (field, method) in toggles)
        {
            Toggle t = Ui.MakeToggle(Ui.Rect(newGamePanel.transform, field, 1200f, 700f + 40f * ti++, 300f, 32f), field);
            Action call = Wiring.Call(menu, method);
            t.onValueChanged.AddListener(_ => call());
            Wiring.Set(menu, field, t);
        }
        Wiring.Set(menu, "startGameButton", Ui.Button(newGamePanel.transform, "startGameButton", 1200f, 840f, 300f, 50f, "Start", Wiring.Call(menu, "OnContinueClick")));

        // Dimmers behind the new-game windows.
        Wiring.Set(menu, "darknessOverlay", Overlay(m, "darknessOverlay"));

        // The layer CustomUIManager parents the new-game, load and credits windows to.
        var anchorRect = Ui.Fill(root, "MenuLayer");
        Component anchor = ctx.AddTo(anchorRect.gameObject, "CustomUICanvasAnchor");
        Wiring.Set(anchor, "layerId", "menu");

        // Welcome panel (first launch of a version): a note, the analytics consent toggle and a close button.
        GameObject welcome = Ui.Fill(root, "welcomePanel").gameObject;
        Image wbg = welcome.AddComponent<Image>();
        wbg.color = new Color(0f, 0f, 0f, 0.6f);
        wbg.raycastTarget = true;
        RectTransform box = Ui.Centered(welcome.transform, "WelcomeBox", 900f, 500f);
        box.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        Ui.Text(box, "WelcomeText", 40f, 40f, 820f, 300f, "Welcome", 26f);
        Toggle consent = Ui.MakeToggle(Ui.Rect(box, "welcomePanelDataConsentToggle", 40f, 360f, 500f, 32f), "Share anonymous data");
        Ui.Button(box, "WelcomeCloseButton", 600f, 420f, 260f, 56f, "Close", Wiring.Call(menu, "CloseWelcomePanel"));
        welcome.SetActive(false);
        Wiring.Set(menu, "welcomePanel", welcome);
        Wiring.Set(menu, "welcomePanelDataConsentToggle", consent);

        // Popups above the menu: the yes/no panel and its dimmer.
        Canvas popups = Ui.Canvas("PopupCanvas", 100);
        Wiring.Set(menu, "darknessOverlay2", Overlay(popups.transform, "darknessOverlay2"));
        Component confirm = ConfirmPanel(ctx, popups.transform);
        Wiring.Set(menu, "confirmPanelUIManager", confirm);

        // The fade to black before a scene load.
        Canvas fade = Ui.Canvas("FadeCanvas", 1000);
        Wiring.Set(menu, "blackscreen", Overlay(fade.transform, "blackscreen"));

        ctx.Add("SaveUIManager", root);
        Component modUi = ctx.Add("ModUIManager", root);
        // The mod manager builds its whole screen into `content`, the full area of its (hidden) panel.
        GameObject modPanel = Overlay(root, "ModPanel").gameObject;
        Wiring.Set(modUi, "panel", modPanel);
        Wiring.Set(modUi, "content", Ui.Fill(modPanel.transform, "content").gameObject);
        ctx.Add("PerkUIController", root);

        Wiring.FillAll(ctx);
        // What the menu code reads off the old panel lives under it.
        foreach (Transform child in Children(m))
            if (child.gameObject.name.StartsWith("tab") || new[] { "title", "body", "startingEquipment", "note", "comingsoon", "unavailableInDemo", "skipIntroLock" }.Contains(child.gameObject.name))
                child.SetParent(newGamePanel.transform, false);
        return ctx;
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
    static Component ConfirmPanel(SceneContext ctx, Transform parent)
    {
        Component confirm = ctx.Add("ConfirmPanelUIManager", parent);
        if (confirm == null) return null;
        GameObject panel = Ui.Fill(confirm.transform, "ConfirmPanel").gameObject;
        Image dim = panel.AddComponent<Image>();
        dim.color = new Color(0f, 0f, 0f, 0.5f);
        dim.raycastTarget = true;
        RectTransform box = Ui.Centered(panel.transform, "ConfirmBox", 800f, 360f);
        box.gameObject.AddComponent<Image>().color = new Color(0.12f, 0.12f, 0.15f, 1f);
        Wiring.Set(confirm, "bodyTMP", Ui.Text(box, "bodyTMP", 40f, 30f, 720f, 200f, "", 24f));
        Button yes = Ui.Button(box, "yesButton", 80f, 260f, 280f, 60f, "Yes", Wiring.Call(confirm, "OnYesClick"));
        Button no = Ui.Button(box, "noButton", 440f, 260f, 280f, 60f, "No", Wiring.Call(confirm, "OnNoClick"));
        Wiring.Set(confirm, "yesTMP", yes.GetComponentInChildren<TextMeshProUGUI>(true));
        Wiring.Set(confirm, "noTMP", no.GetComponentInChildren<TextMeshProUGUI>(true));
        panel.SetActive(false);
        Wiring.Set(confirm, "panel", panel);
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

        // The store's UI, back to front: the world (props), the panels with the rear layer, the item windows, the
        // paper panels (UIFamilyLayer raises the touched windows just above or below them), the front layer, the meta
        // layer (map, transit), then popups with the render overlay (context menus, drag ghosts) and the blackscreen.
        Canvas world = Ui.Canvas("WorldCanvas", -10);
        Canvas main = Ui.Canvas("StoreCanvas", 0);
        ctx.uiRoot = main.transform;
        Canvas windows = Ui.Canvas("WindowCanvas", 10);
        Canvas paperCanvas = Ui.Canvas("PaperCanvas", 20);
        Canvas front = Ui.Canvas("FrontCanvas", 30);
        Canvas meta = Ui.Canvas("MetaCanvas", 40);
        Canvas popups = Ui.Canvas("PopupCanvas", 100);

        AddRenderSystems(ctx, windows, systems, popups.transform);
        // Items ask GameMaster.current.InCombat() (the legacy raid's combat) before they may target or activate: the
        // scene holds the legacy root disabled, so only its Awake runs (no ship, raid or menu) and InCombat is false.
        ((Behaviour)systems.gameObject.AddComponent(Wiring.GameType("GameMaster"))).enabled = false;
        AddDirectories(ctx, systems);
        AudioChannels(ctx, systems);
        foreach (string name in new[] { "StoreSoundPlayer", "EmporiumAudioPlayer", "SpriteDict", "TooltipContainer",
                     "FontLoader", "TooltipManager", "AchievementTracker", "EmporiumRTSController" })
            ctx.Add(name, systems);


        // Layers the custom windows go to.
        var layers = new Dictionary<string, GameObject>();
        foreach (var (layer, canvas, attach, paper) in new[] { ("rear", main, true, false), ("front", front, true, false),
                     ("paper", paperCanvas, true, true), ("meta", meta, false, false) })
        {
            Component anchor = ctx.AddTo(Ui.Fill(canvas.transform, "Layer_" + layer).gameObject, "CustomUICanvasAnchor");
            Wiring.Set(anchor, "layerId", layer);
            Wiring.Set(anchor, "attachStoreUI", attach);
            Wiring.Set(anchor, "isPaperUI", paper);
            layers[layer] = anchor.gameObject;
        }

        Component store = ctx.Add("StoreUIManager", main.transform);
        // The canvases StoreUIManager tests for hovering, hides while shooting and stamps paper panels on.
        Wiring.Set(store, "primaryCanvas", main);
        Wiring.Set(store, "secondaryCanvas", paperCanvas);
        Wiring.Set(store, "additionalCanvas", front);
        Wiring.Set(store, "paperUICanvasObject", layers["paper"]);
        Wiring.Set(store, "inventoryCanvas", windows.gameObject);
        Wiring.Set(store, "worldInteractCanvas", world.gameObject);
        ConfirmPanel(ctx, popups.transform);
        Wiring.Set(store, "blackscreen", Overlay(popups.transform, "blackscreen"));

        // The customer and the two security guards walk DOTween paths whose events drive arrival and leaving.
        Transform clientParent = Ui.Rect(world.transform, "ClientParent", 760f, 200f, 400f, 600f);
        Component client = Walker(ctx, clientParent, "StoreClientMono", "Client");
        Wiring.Set(store, "clientGameObjectParent", clientParent.gameObject);
        Wiring.Set(store, "clientGameObject", client);
        Component sec = Walker(ctx, clientParent, "GenericClientMono", "Security1");
        Wiring.Set(sec, "id", "SEC"); // StoreUIManager.OnGenericArrived/Left act on the guard with id "SEC"
        Wiring.Set(store, "secGameObject", sec);
        Wiring.Set(store, "secGameObject2", Walker(ctx, clientParent, "GenericClientMono", "Security2"));

        // Store props: world objects the player clicks (Interactable -> IClickable.OnClick).
        Transform interactables = Ui.Rect(world.transform, "StoreInteractables", 0f, 0f, 1920f, 1080f);
        Transform physical = Ui.Rect(world.transform, "StorePhysical", 0f, 0f, 1920f, 1080f);
        Type clickable = Wiring.GameType("IClickable");
        var skip = new HashSet<string> { "StoreClientMono", "NegociationTarget", "StoreScale", "StoreDebugBell" };
        int p = 0;
        Type outlinable = Wiring.PluginType("EPOOutline.Outlinable");
        foreach (Type t in Wiring.GameTypes().Where(t => clickable != null && clickable.IsAssignableFrom(t) && typeof(MonoBehaviour).IsAssignableFrom(t)
                     && !t.IsAbstract && !skip.Contains(t.Name)).OrderBy(t => t.Name, StringComparer.Ordinal))
        {
            RectTransform rt = Ui.Rect(interactables, t.Name, 20f + (p % 12) * 155f, 880f + (p / 12) * 90f, 145f, 80f);
            p++;
            Image img = rt.gameObject.AddComponent<Image>();
            img.color = new Color(0.3f, 0.3f, 0.3f, 1f);
            img.raycastTarget = true;
            Ui.FillText(rt, "Label", t.Name.Replace("Store", ""), 16f);
            if (outlinable != null) rt.gameObject.AddComponent(outlinable);
            Component inter = ctx.AddTo(rt.gameObject, "Interactable");
            Wiring.Set(inter, "isControlable", false);
            Component prop = ctx.AddTo(rt.gameObject, t);
            if (t.Name == "StoreShutterButton")
            {
                ShutterParts(prop, physical, world.transform);
                Wiring.Set(store, "closeShutterConfirmationPanel", CloseShutterPanel(prop, popups.transform));
            }
        }

        Component entry = ctx.Add("EmporiumEntry", systems);
        Wiring.Set(entry, "storeInteractables", interactables.gameObject);
        Wiring.Set(entry, "storePhysical", physical.gameObject);

        // Every other scene-authored UI manager of the store.
        foreach (Type t in Wiring.GameTypes().Where(t => t.Name.EndsWith("UIManager") && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract
                     && !t.ContainsGenericParameters).OrderBy(t => t.Name, StringComparer.Ordinal))
        {
            if (t.Name == "CustomUIManager" || t.Name == "ModUIManager" || t.Name == "SaveUIManager") continue;
            if (ctx.Find(t) == null) ctx.Add(t, main.transform);
        }
        LocationPanels(ctx.Get("MapUIManager"), meta.transform);
        // OpenGoOutsideConfirm's panel (items left on the back counter): Yes goes out (OnGoOutsideConfirm).
        Component map = ctx.Get("MapUIManager");
        if (map != null) Wiring.Set(map, "confirmationPanel", YesNoPanel(meta.transform, "goOutside", "Go outside?", Wiring.Call(map, "OnGoOutsideConfirm")));

        Wiring.FillAll(ctx);
        DialogueParts(ctx, store);
        // The escape menu's buttons, wired by the scene to EscapeUIManager.
        Component escape = ctx.Get("EscapeUIManager");
        GameObject escapeMenu = Wiring.Get<GameObject>(escape, "menuPanel");
        if (escapeMenu != null)
            foreach (var (name, label, method, y) in new[] { ("resumeButton", "Resume", "OnResume", 0f), ("optionButton", "Options", "OnOption", -70f),
                         ("mainMenuButton", "Main Menu", "OnMainMenu", -140f), ("exitButton", "Exit", "OnExit", -210f) })
                Ui.Button(escapeMenu.transform, name, 0f, y, 300f, 56f, label, Wiring.Call(escape, method));
        PanelButtons(ctx);
        // Sprite tables are scene data whose art is not here: each key the code looks up gets a blank sprite. SpriteDict:
        // the first of every pool SpriteDict.GetPool walks (prefix1, ...) and the "default" of StoreClient.GetSprite.
        // DialogBubbleList: the name-bubble colours (DialogUIManager.SetClientBubbleColor's faction colours, the
        // clients' bubbleColor values, ReputationUIManager.Notify's) and their "p" speech-bubble pairs.
        string[] pools = { "Scav", "Sec", "SecCorpo", "SecOff", "Lower", "Upper", "BM", "Rev", "Farmer", "Chef", "Med", "Eng", "Merc", "Sci" };
        BlankSprites(ctx.Get("SpriteDict"), "spriteEntries", pools.SelectMany(p => new[] { "male" + p + "1", "female" + p + "1" })
            .Concat(new[] { "augLL", "augBM", "augUL" }.SelectMany(p => new[] { p + "Male1", p + "Female1" })).Append("default").ToArray());
        BlankSprites(ctx.Get("DialogBubbleList"), "spriteEntries", new[] { "default", "sec", "dark", "greenrev", "upper", "blue", "pink" }
            .SelectMany(c => new[] { c, c + "p" }).ToArray());
        return ctx;
    }

    /// <summary>
    /// MapUIManager's vanilla location panels (a location shows its PanelObject on the meta canvas at panelPosition),
    /// each with the buttons the scene wired: Return (the Leave* methods, which go through Return), the commissary's
    /// Trade and the dumping grounds' Scavenge with its three readouts (UpdateScavUI).
    /// </summary>
    static void LocationPanels(Component map, Transform parent)
    {
        if (map == null) return;
        foreach (var (field, buttons) in new[] {
                     ("UICommissaryPanel", new[] { ("Trade", "CommissaryTradeButton"), ("Return", "LeaveCommissary") }),
                     ("UIUpgradeMerchantPanel", new[] { ("Return", "LeaveUpgradeMerchant") }),
                     ("UIScavengingPanel", new[] { ("Scavenge", "ScavengeButtonClick"), ("Return", "LeaveScavenging") }) })
        {
            Image panel = Ui.Image(parent, field, 620f, 260f, 520f, 360f, new Color(0.12f, 0.12f, 0.15f, 0.95f), true);
            panel.gameObject.SetActive(false);
            Wiring.Set(map, field, panel.gameObject);
            float x = 20f;
            foreach (var (label, method) in buttons)
            {
                Ui.Button(panel.transform, field + label + "Button", x, 284f, 230f, 56f, label, Wiring.Call(map, method));
                x += 250f;
            }
            if (field != "UIScavengingPanel") continue;
            float y = 20f;
            foreach (string tmp in new[] { "scavTimeRemainingTMP", "minorWoundChanceTMP", "majorWoundChanceTMP" })
            {
                Wiring.Set(map, tmp, Ui.Text(panel.transform, tmp, 20f, y, 480f, 40f, "", 22f));
                y += 50f;
            }
        }
    }

    /// <summary>
    /// The buttons the scene put in each manager's panel, wired to the manager's own handlers: close and apply
    /// buttons along the panel's bottom right (right to left), or, where the manager has a Button field of that
    /// name, that button (the calendar's section tabs).
    /// </summary>
    static readonly (string manager, string button, string label, string method)[] PanelButtonTable =
    {
        ("AdvCalendarUIManager", "calendarCloseButton", "Close", "CloseUI"),
        ("AdvCalendarUIManager", "calendarButton", "Calendar", "OnCalendarButtonClicked"),
        ("AdvCalendarUIManager", "nightlyReportButton", "Nightly Report", "OnNightlyReportButtonClicked"),
        ("AdvCalendarUIManager", "statusButton", "Status", "OnStatusButtonClicked"),
        ("DialogSettingUIManager", "dialogSettingCloseButton", "Close", "CloseUI"),
        ("DialogSettingUIManager", "dialogSettingApplyButton", "Apply", "OnApplySetting"),
        ("StartOfDayUIManager", "startDayButton", "Start Day", "OnStartDayButtonClicked"),
        ("LogUIManager", "logCloseButton", "Close", "CloseUI"),
        ("RecorderUIManager", "recorderCloseButton", "Close", "CloseUI"),
        ("RecordUIManager", "recordCloseButton", "Close", "CloseUI"),
        ("NewsUIManager", "newsCloseButton", "Close", "CloseUI"),
        ("PhoneUIManager", "phoneCloseButton", "Close", "CloseUI"),
        ("PlantAnalyserUIManager", "plantAnalyserCloseButton", "Close", "HideUI"),
        ("PCUIManager", "pcCloseButton", "Close", "HideUI"),
        ("HandnoteUIManager", "handnoteCloseButton", "Close", "ClosePanel"),
        ("PaperUIManager", "paperCloseButton", "Close", "CloseUI"),
        ("GameOverUIManager", "menuButton", "Main Menu", "OnMenuButtonClick"),
        ("GameOverUIManager", "continuePlayButton", "Keep Playing", "ContinuePlayClick"),
    };

    static void PanelButtons(SceneContext ctx)
    {
        var placed = new Dictionary<GameObject, int>();
        foreach (var (manager, name, label, method) in PanelButtonTable)
        {
            Component m = ctx.Get(manager);
            GameObject panel = Wiring.PanelOf(m);
            if (panel == null) continue;
            Action call = Wiring.Call(m, method);
            if (Wiring.Get<Button>(m, name) is Button own)
            {
                TMP_Text text = own.GetComponentInChildren<TMP_Text>(true);
                if (text != null) text.text = label;
                own.onClick.AddListener(() => call());
                continue;
            }
            placed.TryGetValue(panel, out int k);
            placed[panel] = k + 1;
            Button b = Ui.Button(panel.transform, name, 0f, 0f, 200f, 56f, label, call);
            var rt = (RectTransform)b.transform;
            rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(1f, 0f);
            rt.anchoredPosition = new Vector2(-16f - k * 216f, 16f);
            // A button the code shows and hides itself (GameOverUIManager.continuePlayButton) is that field.
            if (Wiring.Get<GameObject>(m, name) != null) { Wiring.Set(m, name, b.gameObject); b.gameObject.SetActive(false); }
        }
    }

    /// <summary>
    /// What the scene wired on the dialogue UI: each bubble's typewriter tells its manager when the line is fully
    /// shown (onTextShowed -> OnCurrentTextDisplayed), StoreUIManager sets the speed of the client and player
    /// typewriters, and each choice bubble is a button that reports its index to its manager (type 0 the store
    /// dialogue, 1 the phone).
    /// </summary>
    static void DialogueParts(SceneContext ctx, Component store)
    {
        foreach (var (manager, type) in new[] { ("DialogUIManager", 0), ("DialoguePhoneUIManager", 1) })
        {
            Component m = ctx.Get(manager);
            if (m == null) continue;
            Action shown = Wiring.Call(m, "OnCurrentTextDisplayed");
            foreach (string bubble in new[] { "clientBubble", "playerBubble", "secBubble" })
                Wiring.Get<Febucci.UI.TypewriterByCharacter>(Wiring.Get<Component>(m, bubble), "typewriter")?.onTextShowed.AddListener(() => shown());
            var choices = Wiring.Get<System.Collections.IList>(m, "dialogChoiceBubbles");
            for (int i = 0; choices != null && i < choices.Count; i++)
            {
                var choice = (Component)choices[i];
                Wiring.Set(choice, "index", i);
                Wiring.Set(choice, "type", type);
                Button b = Ui.MakeButtonOn(choice.gameObject);
                Action click = Wiring.Call(choice, "OnDialogChoiceClick");
                b.onClick.AddListener(() => click());
            }
            if (type == 0)
            {
                Wiring.Set(store, "clientTypewriter", Wiring.Get<Component>(Wiring.Get<Component>(m, "clientBubble"), "typewriter"));
                Wiring.Set(store, "playerTypewriter", Wiring.Get<Component>(Wiring.Get<Component>(m, "playerBubble"), "typewriter"));
            }
        }
    }

    /// <summary>The close-shutter confirmation (ShowConfirmCloseUI shows it): Yes closes for the night (EndAndClose), No hides it.</summary>
    static GameObject CloseShutterPanel(Component shutter, Transform parent)
        => YesNoPanel(parent, "closeShutter", "Close the shop for the night?", Wiring.Call(shutter, "EndAndClose"));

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
    /// puts the mask over the front counter window.
    /// </summary>
    static void ShutterParts(Component shutter, Transform physical, Transform world)
    {
        RectTransform door = Ui.Rect(physical, "shutterGameObject", 560f, 200f, 800f, 500f);
        door.gameObject.AddComponent<SpriteRenderer>();
        Wiring.Set(shutter, "shutterGameObject", door.gameObject);
        Image mask = Ui.Image(world, "blockerMaskObject", 0f, 0f, 640f, 241f, new Color(0.2f, 0.2f, 0.2f, 1f), true);
        mask.gameObject.AddComponent<RectMask2D>();
        Image blocker = Ui.Image(mask.transform, "blockerGameObject", 0f, 0f, 640f, 241f, new Color(0.25f, 0.25f, 0.28f, 1f), true);
        Wiring.Set(shutter, "blockerMaskObject", mask);
        Wiring.Set(shutter, "blockerGameObject", blocker.gameObject);
    }

    /// <summary>
    /// Adds blank-sprite entries (key, sprite) to a component's serialized sprite list. SpriteDict answers a missing
    /// portrait with a random scav one (maleScav1, femaleScav1) and DialogBubbleList a missing bubble with "default".
    /// </summary>
    static void BlankSprites(Component owner, string list, params string[] keys)
    {
        var entries = Wiring.Get<System.Collections.IList>(owner, list);
        Type entry = entries?.GetType().GetGenericArguments().FirstOrDefault();
        if (entry == null) return;
        foreach (string key in keys)
        {
            object e = Activator.CreateInstance(entry);
            Wiring.Set(e, "key", key);
            Wiring.Set(e, "sprite", Ui.BlankSprite(key));
            entries.Add(e);
        }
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
        ctx.Add("AudioDirectory", parent);
    }

    /// <summary>A walker (customer or guard): sprite, idle bob, its main path and a right-hand exit path.</summary>
    static Component Walker(SceneContext ctx, Transform parent, string typeName, string name)
    {
        Type t = Wiring.GameType(typeName);
        if (t == null) return null;
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var path = go.AddComponent<DG.Tweening.DOTweenPath>();
        path.autoPlay = false;
        path.duration = 1f;
        go.AddComponent<SpriteRenderer>();
        ctx.AddTo(go, "IdleAnimator");
        Component walker = ctx.AddTo(go, t);
        Wiring.Set(walker, "image", go.GetComponent<SpriteRenderer>());
        path.onComplete.AddListener(() => Wiring.Call(walker, "OnArrived")());
        path.onRewind.AddListener(() => Wiring.Call(walker, "OnLeft")());
        if (t.GetField("pathRight") != null)
        {
            var right = new GameObject("PathRight", typeof(RectTransform));
            right.transform.SetParent(go.transform, false);
            var rp = right.AddComponent<DG.Tweening.DOTweenPath>();
            rp.autoPlay = false;
            rp.duration = 1f;
            rp.onComplete.AddListener(() => Wiring.Call(walker, "OnLeft")());
            Wiring.Set(walker, "pathRight", rp);
        }
        return walker;
    }

    /// <summary>RenderHandler (with its node templates and roots on the windows canvas), the windows and overlay
    /// handlers, the input manager and every input handler (DialogueHandler, the raid's dialogue keys, only in the legacy shell).</summary>
    static void AddRenderSystems(SceneContext ctx, Canvas windows, Transform systems, Transform overlayParent = null, bool legacy = false)
    {
        Component render = ctx.Add("RenderHandler", systems);
        if (render != null)
        {
            Wiring.Set(render, "windowUICanvasObject", windows.gameObject);
            Wiring.Set(render, "renderNodePrefab", Prefabs.RenderNode(ctx));
            Wiring.Set(render, "renderNodeTextPrefab", Prefabs.RenderTextNode(ctx));
            Wiring.Set(render, "windowRootObject", Ui.Fill(windows.transform, "WindowRoot").gameObject);
            // Nodes wait in the temp root until they are put in a window (and go back there when taken out): nothing
            // there is drawn or takes clicks.
            RectTransform temp = Ui.Fill(windows.transform, "TempRoot");
            var limbo = temp.gameObject.AddComponent<CanvasGroup>();
            limbo.alpha = 0f;
            limbo.blocksRaycasts = false;
            limbo.interactable = false;
            Wiring.Set(render, "tempRootObject", temp.gameObject);
            Wiring.Set(render, "overlayRootObject", Ui.Fill(overlayParent ?? windows.transform, "OverlayRoot").gameObject);
        }
        foreach (string name in new[] { "WindowsHandler", "OverlayHandler", "InputActionManager", "GraphHandler", "CustomEventHandler",
                     "ItemBehaviourManager", "ThingConstants", "MatterConstants", "EventTriggerManager" })
            ctx.Add(name, systems);
        Type handler = Wiring.GameType("InputActionHandler");
        if (handler != null)
            foreach (Type t in Wiring.ConcreteSubclasses(handler))
                if (legacy || t.Name != "DialogueHandler") ctx.Add(t, systems);
        // The item handlers' own key is the left mouse button: pick up and drag, select, hover press, double click,
        // quick moves (on release, with their modifier keys held), recipe picks, two-step activation and the
        // context menu's buttons (its menus open on the secondary click, a KeyBindHelper binding).
        foreach (string name in new[] { "ItemMouseDragHandler", "ItemSelectHandler", "ItemMouseHandler", "ItemMouseDoubleClickHandler",
                     "ItemQuickTransferHandler", "ItemQuickTransferAltHandler", "ItemQuickTransferStorageHandler", "RecipeSelectHandler",
                     "ItemDefaultActivateHandler", "ItemContextHandler" })
            Wiring.Set(ctx.Get(name), "key", KeyCode.Mouse0);
    }

    /// <summary>Every item directory (all concrete Directory&lt;T&gt; components of the game).</summary>
    static void AddDirectories(SceneContext ctx, Transform systems)
    {
        Type dir = Wiring.GameType("Directory`1");
        if (dir == null) { Debug.LogWarning("[player] no Directory<T> in the game"); return; }
        foreach (Type t in Wiring.ConcreteSubclasses(dir)) ctx.Add(t, systems);
    }

    // ------------------------------------------------------------------ legacy ship shell

    /// <summary>The legacy shell's title: one Start button on a SceneSwitcher, which loads the next build index.</summary>
    public static SceneContext BuildLegacyTitle()
    {
        var ctx = NewContext();
        Ui.EventSystem();
        Canvas canvas = Ui.Canvas("TitleCanvas", 0);
        ctx.uiRoot = canvas.transform;
        Component switcher = ctx.Add("SceneSwitcher", canvas.transform);
        Ui.Button(canvas.transform, "StartButton", 780f, 500f, 360f, 60f, "Start", Wiring.Call(switcher, "StartGame"));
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
        // The menu's PixelWindow buttons are SelectableElements: pressed and released with the left mouse button.
        Wiring.Set(ctx.Get("SelectableElementHandler"), "key", KeyCode.Mouse0);
        AddDirectories(ctx, systems);
        AudioChannels(ctx, systems); // the buttons' click sound (AudioManager.Instance finds the channels by name)
        // The shared input handlers read StoreUIManager.Instance.hoveringStoreUI and PlayerStore.Instance (whose
        // constructor needs NewGameData). There is no store UI here: the scene holds the manager disabled, so only its
        // Awake runs and hoveringStoreUI stays false.
        ctx.Add("NewGameData");
        ((Behaviour)systems.gameObject.AddComponent(Wiring.GameType("StoreUIManager"))).enabled = false;
        ctx.Add("GameMaster", systems);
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
