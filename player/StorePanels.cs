// The start: store panels whose parts the generic fill (Wiring) leaves blank or places where they can't work: each is
// built here in its plainest working form, with the objects its code looks up, one button per handler the code names
// (wired to it; a panel's close and other corner buttons are Scenes.PanelButtonTable's) and blank placeholders of the
// counts the code reads. Each method is called once by Scenes.BuildStore, after the fill.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class StorePanels
{
    static readonly Color Box = new Color(0.12f, 0.12f, 0.15f, 0.95f);

    /// <summary>Puts an object the fill made at (x, y) from its new parent's top-left, at the given size.</summary>
    static RectTransform Place(GameObject go, Transform parent, float x, float y, float w, float h)
    {
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0f, 1f);
        rt.anchoredPosition = new Vector2(x, -y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>A box with a background (an object the fill made, placed and given its graphic).</summary>
    static RectTransform Panel(GameObject go, Transform parent, float x, float y, float w, float h)
    {
        RectTransform rt = Place(go, parent, x, y, w, h);
        Image bg = go.GetComponent<Image>() ?? go.AddComponent<Image>();
        bg.color = Box;
        bg.raycastTarget = true;
        return rt;
    }

    /// <summary>A button in the bottom-right corner of a panel (the k-th from the right).</summary>
    public static Button CornerButton(Transform panel, string name, string label, Action onClick, int k = 0)
    {
        Button b = Ui.Button(panel, name, 0f, 0f, 200f, 56f, label, onClick);
        var rt = (RectTransform)b.transform;
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(1f, 0f);
        rt.anchoredPosition = new Vector2(-16f - k * 216f, 16f);
        return b;
    }

    // ------------------------------------------------------------------ J9, J10 inspection and appraisal

    /// <summary>
    /// The inspection panel's controls: the confront box (its title and five flaw toggles, Confront), a Talk button in
    /// the cigarette's and the stamp's large views; the appraisal box holds the price field (selecting it starts
    /// editing, ending the edit stores the price) and the Estimate button that sends it.
    /// </summary>
    public static void Inspection(SceneContext ctx)
    {
        InspectionUIManager ins = ctx.Get<InspectionUIManager>();
        Transform panel = ins.panel.transform;
        Transform confront = Panel(ins.confrontPanel, panel, 1300f, 160f, 560f, 440f);
        Place(ins.confrontTitleTMP.gameObject, confront, 20f, 16f, 520f, 40f);
        Toggle[] toggles = { ins.toggle1, ins.toggle2, ins.toggle3, ins.toggle4, ins.toggle5 };
        for (int i = 0; i < toggles.Length; i++) Place(toggles[i].gameObject, confront, 20f, 70f + 52f * i, 520f, 40f);
        Ui.Button(confront, "confrontButton", 20f, 360f, 240f, 56f, "Confront", ins.OnConfront);
        Ui.Button(ins.cigaretteUILarge.transform, "cigaretteTalkButton", 0f, 40f, 160f, 48f, "Talk", ins.OnCigaretteTalk);
        Ui.Button(ins.stampUILarge.transform, "stampTalkButton", 0f, 40f, 160f, 48f, "Talk", ins.OnStampTalk);

        Transform appraisal = Panel(ins.appraisalPanel, panel, 1300f, 640f, 560f, 96f);
        TMP_InputField field = ins.apprisalServiceInputField;
        Place(field.gameObject, appraisal, 20f, 20f, 300f, 56f);
        field.onSelect.AddListener(_ => ins.StartEditingAppraisalField());
        field.onEndEdit.AddListener(_ => ins.FinishEditingAppraisalField());
        Ui.Button(appraisal, "estimateButton", 340f, 20f, 200f, 56f, "Estimate", ins.OnAppraisalServiceEstimated);
    }

    /// <summary>
    /// The scale, a store prop among the others: clicking it reveals the weight of the one item on the back counter
    /// (OnClick) and shows the counter's total weight on its display (UpdateScaleDisplay), under its label.
    /// </summary>
    public static void Scale(SceneContext ctx)
    {
        StoreScale scale = ctx.Get<StoreScale>();
        Place(scale.weightTMP.gameObject, scale.transform, 8f, 44f, 129f, 32f);
        scale.weightTMP.text = "0.00 kg";
        scale.weightTMP.fontSize = 16f;
        Ui.MakeButtonOn(scale.gameObject).onClick.AddListener(scale.UpdateScaleDisplay);
    }

    // ------------------------------------------------------------------ J12 requests

    /// <summary>
    /// The PC's request list: a grid of cards over the panel, above its close button. Each card (the StoreRequestElement
    /// template) shows its texts in rows, its faction colour beside the faction, and its Accept button at the bottom.
    /// </summary>
    public static void Requests(SceneContext ctx)
    {
        PCUIManager pc = ctx.Get<PCUIManager>();
        Place(pc.gridLayout.gameObject, pc.panel.transform, 16f, 16f, 1888f, 970f);
        pc.gridLayout.cellSize = new Vector2(460f, 310f);
        pc.gridLayout.spacing = new Vector2(16f, 16f);
        StoreRequestElement card = pc.prefab.GetComponent<StoreRequestElement>();
        Transform t = card.transform;
        Place(card.title.gameObject, t, 8f, 8f, 444f, 32f);
        Place(card.requester.gameObject, t, 8f, 40f, 444f, 32f);
        Place(card.image.gameObject, t, 8f, 76f, 24f, 24f);
        Place(card.faction.gameObject, t, 40f, 72f, 412f, 32f);
        Place(card.requestedItem.gameObject, t, 8f, 104f, 444f, 32f);
        Place(card.description.gameObject, t, 8f, 136f, 444f, 64f);
        Place(card.duration.gameObject, t, 8f, 200f, 444f, 32f);
        Place(card.reward.gameObject, t, 8f, 232f, 444f, 32f);
        Place(card.acceptButton.gameObject, t, 8f, 266f, 200f, 36f);
        card.acceptButton.GetComponentInChildren<TMP_Text>(true).text = "Accept";
    }

    // ------------------------------------------------------------------ J15 reputation

    /// <summary>
    /// The reputation panel's factions side by side in its layout row. Each faction (the ReputationElement template) is
    /// a column: its texts at the top, the bar from a baseline (green grows up, red down, BAR_HEIGHT in all) and its perk
    /// markers (the PerkElement template, its image the icon) placed by the code beside the bar at their threshold.
    /// </summary>
    public static void Reputation(SceneContext ctx)
    {
        ReputationUIManager rep = ctx.Get<ReputationUIManager>();
        Place(rep.layout, rep.uiPanel.transform, 40f, 80f, 1840f, 500f);
        var row = rep.layout.AddComponent<HorizontalLayoutGroup>();
        row.spacing = 10f;
        row.childControlWidth = row.childControlHeight = row.childForceExpandWidth = row.childForceExpandHeight = false;
        rep.layout.SetActive(true);

        var baseline = new Vector2(0.5f, 0.35f);
        ((RectTransform)rep.reputationPrefab.transform).sizeDelta = new Vector2(200f, 480f);
        ReputationElement faction = rep.reputationPrefab.GetComponent<ReputationElement>();
        foreach (var (bar, pivot) in new[] { (faction.greenImage, new Vector2(0.5f, 0f)), (faction.redImage, new Vector2(0.5f, 1f)) })
        {
            RectTransform rt = bar.rectTransform;
            rt.anchorMin = rt.anchorMax = baseline;
            rt.pivot = pivot;
            rt.anchoredPosition = Vector2.zero;
        }
        var perk = (RectTransform)rep.reputationPerkPrefab.transform;
        perk.anchorMin = perk.anchorMax = baseline;
        perk.pivot = new Vector2(0.5f, 0.5f);
        perk.sizeDelta = new Vector2(24f, 24f);
        rep.reputationPerkPrefab.AddComponent<PerkElement>().image = rep.reputationPerkPrefab.GetComponent<Image>();
    }

    // ------------------------------------------------------------------ J19 calendar

    /// <summary>
    /// The calendar's two weeks (the 14 days its code puts in the grid) in its calendar section, a row of seven days
    /// each, right of the panel's column: each day (the CalendarDayElement template) shows its background, its label
    /// and under it its five event rows (the CalendarEventElement template, 40 high, the day's width), each row its
    /// bar (the code sizes it) with the event's name over it.
    /// </summary>
    public static void Calendar(SceneContext ctx)
    {
        AdvCalendarUIManager calendar = ctx.Get<AdvCalendarUIManager>();
        Transform section = Place(calendar.calendarSection, calendar.UIPanel.transform, 208f, 8f, 984f, 784f);
        GridLayoutGroup grid = calendar.gridLayoutGroup;
        Place(grid.gameObject, section, 0f, 40f, 980f, 484f);
        grid.cellSize = new Vector2(136f, 240f);
        grid.spacing = new Vector2(4f, 4f);
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 7;
        CalendarDayElement day = calendar.dayElementPrefab.GetComponent<CalendarDayElement>();
        Place(day.backgroundImage.gameObject, day.transform, 0f, 0f, 136f, 240f).SetAsFirstSibling();
        Place(day.dayTMP.gameObject, day.transform, 4f, 4f, 128f, 28f);
        Place(day.layoutGroup.gameObject, day.transform, 0f, 36f, 136f, 200f);
        day.layoutGroup.childControlHeight = day.layoutGroup.childForceExpandHeight = false;
        CalendarEventElement row = day.eventElementPrefab.GetComponent<CalendarEventElement>();
        Place(row.backgroundImage.gameObject, row.transform, 0f, 0f, 152f, 38f);
        Place(row.topImage.gameObject, row.transform, 0f, 0f, 152f, 38f);
        Place(row.eventTMP.gameObject, row.transform, 4f, 4f, 128f, 32f).SetAsLastSibling();
    }

    // ------------------------------------------------------------------ J19 newspaper

    /// <summary>The paper's four layouts (for 1, 2, 3 and 4 or more events), each with that many articles side by side.</summary>
    public static void News(SceneContext ctx)
    {
        NewsUIManager news = ctx.Get<NewsUIManager>();
        GameObject[] layouts = { news.layout1, news.layout2, news.layout3, news.layout4 };
        List<NewsUIElement>[] articles = { news.layout1Elements, news.layout2Elements, news.layout3Elements, news.layout4Elements };
        for (int n = 1; n <= layouts.Length; n++)
        {
            Transform layout = Place(layouts[n - 1], news.uiGameObject.transform, 0f, 0f, 1200f, 710f);
            float w = 1160f / n;
            for (int i = 0; i < n; i++)
            {
                RectTransform rt = Ui.Rect(layout, "article" + (i + 1), 20f + w * i, 20f, w - 20f, 670f);
                rt.gameObject.SetActive(false);
                NewsUIElement article = rt.gameObject.AddComponent<NewsUIElement>();
                article.title = Ui.Text(rt, "title", 0f, 0f, w - 20f, 60f, "", 28f);
                article.textContent = Ui.Text(rt, "textContent", 0f, 70f, w - 20f, 600f, "", 20f);
                articles[n - 1].Add(article);
                news.allElements.Add(article);
            }
        }
    }

    // ------------------------------------------------------------------ J21 phone book

    /// <summary>The phone book's contact list, a column right of the phone; each row (ContactElement) dials its number when clicked.</summary>
    public static void PhoneBook(SceneContext ctx)
    {
        PhoneBookUIManager book = ctx.Get<PhoneBookUIManager>();
        Place(book.layoutGroup, book.transform, 1570f, 40f, 330f, 800f);
        var column = book.layoutGroup.AddComponent<VerticalLayoutGroup>();
        column.spacing = 8f;
        column.childControlWidth = column.childControlHeight = column.childForceExpandWidth = column.childForceExpandHeight = false;
        book.layoutGroup.SetActive(true);
        ((RectTransform)book.contactElementPrefab.transform).sizeDelta = new Vector2(320f, 80f);
        ContactElement contact = book.contactElementPrefab.GetComponent<ContactElement>();
        Place(contact.titleTMP.gameObject, contact.transform, 8f, 6f, 304f, 32f);
        Place(contact.statusTMP.gameObject, contact.transform, 8f, 42f, 304f, 32f);
        ClickCall.Add(book.contactElementPrefab, contact);
    }

    // ------------------------------------------------------------------ J25 commissary

    /// <summary>The items the commissary's rows sell (CommissaryData's stock), one CommissaryElement each.</summary>
    static readonly string[] CommissaryItems = { "processed_meat", "nutrifruit", "galaxy_blend", "processed_juice", "processed_milk", "water_ration", "bandage_item" };

    /// <summary>
    /// The commissary: the redeemed credit, one row per item (its name, price and stock, and a Buy button: OnBuyClick),
    /// The rows register themselves when first shown.
    /// </summary>
    public static void Commissary(SceneContext ctx)
    {
        CommissaryUIManager shop = ctx.Get<CommissaryUIManager>();
        Transform panel = shop.panel.transform;
        Place(shop.redeemedCredit.gameObject, panel, 40f, 30f, 560f, 40f);
        Transform rows = Place(shop.elementParent, panel, 40f, 90f, 580f, 60f * CommissaryItems.Length);
        shop.elementParent.SetActive(true);
        for (int i = 0; i < CommissaryItems.Length; i++)
        {
            string id = CommissaryItems[i];
            Image row = Ui.Image(rows, "commissary_" + id, 0f, 60f * i, 580f, 52f, Box);
            CommissaryElement element = row.gameObject.AddComponent<CommissaryElement>();
            element.id = id;
            element.productName = Ui.Text(row.transform, "productName", 8f, 8f, 180f, 36f, id);
            element.price = Ui.Text(row.transform, "price", 190f, 8f, 120f, 36f, "");
            element.stock = Ui.Text(row.transform, "stock", 310f, 8f, 130f, 36f, "");
            element.buyButton = Ui.Button(row.transform, "buy_" + id, 450f, 4f, 120f, 44f, "Buy", element.OnBuyClick);
        }
    }

    // ------------------------------------------------------------------ J8 exchange

    /// <summary>The exchange directive's promotional section: one ExchangeElement per promotional offer (the panel shows
    /// the night's active ones).</summary>
    public static void Exchange(SceneContext ctx)
    {
        ExchangeUIManager exchange = ctx.Get<ExchangeUIManager>();
        List<ExchangeBarter> offers = new ExchangeManager().promotionalBarter;
        Transform section = Place(exchange.promotionalSection, exchange.panel.transform, 40f, 80f, 700f, 50f * offers.Count);
        exchange.promotionalSection.SetActive(true);
        for (int i = 0; i < offers.Count; i++)
        {
            Image row = Ui.Image(section, offers[i].identifier, 0f, 50f * i, 700f, 44f, Box);
            Ui.FillText(row.transform, "Label", offers[i].identifier);
            row.gameObject.AddComponent<ExchangeElement>().identifier = offers[i].identifier;
        }
    }

    // ------------------------------------------------------------------ J38 scratcher

    /// <summary>
    /// The scratch ticket: its three scratch inputs side by side, each a ticket image (with a blank material) under the
    /// brush (a blank material), one blank texture per symbol (SYMBOL_COUNT) and its back.
    /// </summary>
    public static void Scratcher(SceneContext ctx)
    {
        ScratcherUIManager scratcher = ctx.Get<ScratcherUIManager>();
        Transform ui = scratcher.ui.transform;
        for (int i = 1; i <= ScratcherHelper.SYMBOL_COUNT; i++) scratcher.symbolTextures.Add(new Texture2D(4, 4) { name = "symbol" + i });
        var brush = new Material(Shader.Find("scratchBrush"));
        for (int i = 0; i < scratcher.scratchInputs.Count; i++)
        {
            ScratchInput input = scratcher.scratchInputs[i];
            Place(input.gameObject, ui, 560f + 280f * i, 360f, 240f, 240f);
            input.slot = i + 1;
            input.brushMaterialTemplate = brush;
            RawImage ticket = input.GetComponentInChildren<RawImage>(true);
            Place(ticket.gameObject, input.transform, 0f, 0f, 240f, 240f);
            ticket.material = new Material(Shader.Find("scratchTicket"));
            ticket.raycastTarget = true;
        }
        Panel(scratcher.back, ui, 560f, 360f, 800f, 240f);
    }

    // ------------------------------------------------------------------ J41 tutorial

    /// <summary>Each tutorial hint and the control hint overlay shows its name, so the stage on screen can be seen.</summary>
    public static void Tutorial(SceneContext ctx)
    {
        TutorialUIManager tutorial = ctx.Get<TutorialUIManager>();
        StoreUIManager store = ctx.Get<StoreUIManager>();
        foreach (FieldInfo f in typeof(TutorialUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(GameObject)))
            Hint((GameObject)f.GetValue(tutorial), f.Name);
        Hint(store.controlHintOverlay, nameof(StoreUIManager.controlHintOverlay));
    }

    static void Hint(GameObject hint, string name)
    {
        ((RectTransform)hint.transform).sizeDelta = new Vector2(360f, 36f);
        Image bg = hint.AddComponent<Image>();
        bg.color = new Color(0.85f, 0.8f, 0.55f, 0.9f);
        bg.raycastTarget = false;
        Ui.FillText(hint.transform, "Label", name, 18f).color = Color.black;
    }

    // ------------------------------------------------------------------ J43 legacy debug panel

    /// <summary>
    /// The legacy debug panel (StoreUIManager.debugPanel, shown by the debug panel's "Legacy Panel"), drawn above the
    /// store (below the custom windows): DebugPanel on it, one button per public static action of DebugPanel, the groups
    /// its own code fills from its button template (a row of columns along the bottom), and its event and price panels
    /// (hidden: no control opens them).
    /// </summary>
    public static void LegacyDebugPanel(SceneContext ctx)
    {
        StoreUIManager store = ctx.Get<StoreUIManager>();
        Transform panel = Panel(store.debugPanel, store.debugPanel.transform.parent, 10f, 10f, 1900f, 1060f);
        Canvas above = store.debugPanel.AddComponent<Canvas>();
        above.overrideSorting = true;
        above.sortingOrder = 800;
        store.debugPanel.AddComponent<GraphicRaycaster>();
        DebugPanel debug = store.debugPanel.AddComponent<DebugPanel>();
        debug.debugButtonPrefab = Ui.Button(ctx.prefabHolder, "debugButtonPrefab", 0f, 0f, 180f, 34f, "").gameObject;
        RectTransform groups = Ui.Rect(panel, "groups", 10f, 580f, 1880f, 470f);
        var row = groups.gameObject.AddComponent<HorizontalLayoutGroup>();
        row.spacing = 16f;
        row.childControlWidth = row.childControlHeight = row.childForceExpandWidth = row.childForceExpandHeight = false;
        Transform Group(string name)
        {
            RectTransform rt = Ui.Rect(groups, name, 0f, 0f, 0f, 470f);
            var grid = rt.gameObject.AddComponent<GridLayoutGroup>();
            grid.cellSize = new Vector2(180f, 34f);
            grid.spacing = new Vector2(4f, 4f);
            grid.startAxis = GridLayoutGroup.Axis.Vertical;
            grid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            grid.constraintCount = 12;
            rt.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            return rt;
        }
        debug.spawnGroup = Group("spawnGroup");
        debug.kitGroup = Group("kitGroup");
        debug.uiGroup = Group("uiGroup");
        debug.cmdGroup = Group("cmdGroup");
        debug.marketingGroup = Group("marketingGroup");
        debug.debugEventPanel = Ui.Rect(panel, "debugEventPanel", 0f, 0f, 0f, 0f).gameObject;
        debug.debugEventPanel.SetActive(false);
        debug.debugPricePanel = Ui.Rect(panel, "debugPricePanel", 0f, 0f, 0f, 0f).gameObject;
        debug.debugPricePanel.SetActive(false);

        int n = 0;
        foreach (MethodInfo m in typeof(DebugPanel).GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
        {
            if (m.IsSpecialName || m.ReturnType != typeof(void) || m.GetParameters().Length > 0 || m.Name == nameof(DebugPanel.AddProceduralDebugFunction)) continue;
            var action = (Action)Delegate.CreateDelegate(typeof(Action), m);
            Ui.Button(panel, m.Name, 10f + 265f * (n % 7), 10f + 48f * (n / 7), 255f, 42f, m.Name, action);
            n++;
        }
    }

    // ------------------------------------------------------------------ J29 chem scanner

    /// <summary>
    /// The chem scanner's readout is a paper panel (Open bumps it among the paper panels, Escape closes the newest of
    /// them, and its StoreUI "chem_scanner" closes it through Close when it is hidden): a box on the paper layer beside
    /// the counter, with the scanned item's name, the tested and labelled grades side by side, its liquids and their
    /// total, the four effect rows and the Confront and Match buttons along the bottom, left of its Close.
    /// </summary>
    public static void ChemScanner(SceneContext ctx)
    {
        ChemScannerUIManager scanner = ctx.Get<ChemScannerUIManager>();
        Transform panel = ScannerPanel(ctx, scanner.panel, 560f, "chem_scanner");
        Place(scanner.productNameTMP.gameObject, panel, 20f, 20f, 600f, 40f);
        Place(scanner.testedTMP.gameObject, panel, 20f, 70f, 290f, 110f);
        Place(scanner.labelTMP.gameObject, panel, 330f, 70f, 290f, 110f);
        Place(scanner.contaminantTMP.gameObject, panel, 20f, 190f, 600f, 150f);
        Place(scanner.totalVolumeTMP.gameObject, panel, 20f, 350f, 600f, 32f);
        ChemScannerEffect[] effects = { scanner.euphoriaEffect, scanner.toxicityEffect, scanner.synaprestEffect, scanner.birthControlEffect };
        for (int i = 0; i < effects.Length; i++)
        {
            Place(effects[i].gameObject, panel, 20f + 310f * (i % 2), 392f + 36f * (i / 2), 290f, 32f);
            Place(effects[i].effectTMP.gameObject, effects[i].transform, 0f, 0f, 290f, 32f);
        }
        Place(scanner.confrontButton.gameObject, panel, 20f, 488f, 190f, 56f);
        Place(scanner.matchButton.gameObject, panel, 220f, 488f, 190f, 56f);
    }

    // ------------------------------------------------------------------ J9 water scanner and test strip

    /// <summary>
    /// The water scanner's readout and the test strip's are paper panels like the chem scanner's (Open bumps them among
    /// the paper panels, Escape closes the newest of them): boxes on the paper layer beside the counter, with the tested
    /// and labelled grades side by side, the scanner's liquids or the strip's purity and colour, and the Confront and
    /// Match buttons along the bottom, left of its Close. The scanner's StoreUI "aquascan" closes it through Close when
    /// it is hidden; the strip's has no identifier (CloseUI passes it over), it marks the panel as store UI.
    /// </summary>
    public static void WaterPanels(SceneContext ctx)
    {
        WaterScannerUIManager scanner = ctx.Get<WaterScannerUIManager>();
        Transform panel = ScannerPanel(ctx, scanner.panel, 440f, "aquascan");
        Place(scanner.testedTMP.gameObject, panel, 20f, 20f, 290f, 110f);
        Place(scanner.labelTMP.gameObject, panel, 330f, 20f, 290f, 110f);
        Place(scanner.contaminantTMP.gameObject, panel, 20f, 140f, 600f, 210f);
        Place(scanner.confrontButton.gameObject, panel, 20f, 368f, 190f, 56f);
        Place(scanner.matchButton.gameObject, panel, 220f, 368f, 190f, 56f);

        WaterStripUIManager strip = ctx.Get<WaterStripUIManager>();
        panel = ScannerPanel(ctx, strip.panel, 320f, null);
        Place(strip.testedTMP.gameObject, panel, 20f, 20f, 290f, 110f);
        Place(strip.labelTMP.gameObject, panel, 330f, 20f, 290f, 110f);
        Place(strip.qualityStrip.gameObject, panel, 20f, 140f, 40f, 90f);
        Place(strip.purityTMP.gameObject, panel, 80f, 140f, 230f, 40f);
        Place(strip.confrontButton.gameObject, panel, 20f, 248f, 190f, 56f);
        Place(strip.matchButton.gameObject, panel, 220f, 248f, 190f, 56f);
    }

    /// <summary>A scanner's readout box on the paper layer beside the counter, marked as a paper StoreUI with the identifier given.</summary>
    static Transform ScannerPanel(SceneContext ctx, GameObject panel, float height, string identifier)
    {
        Transform box = Panel(panel, ctx.Get<StoreUIManager>().paperUICanvasObject.transform, 1260f, 160f, 640f, height);
        StoreUI paper = panel.AddComponent<StoreUI>();
        paper.isPaperUI = true;
        paper.identifier = identifier;
        return box;
    }

    // ------------------------------------------------------------------ J37 papers

    /// <summary>
    /// The paper group (CloseAllPaperUI closes what is in it) holds the guide, contract and card papers, each a page
    /// showing its name with a Close button wired to its own close handler; the security slip shows its item's title
    /// and body (SecuritySlip).
    /// </summary>
    public static void Papers(SceneContext ctx)
    {
        PaperUIManager paper = ctx.Get<PaperUIManager>();
        Transform group = Place(paper.paperUIGroup, paper.transform, 0f, 0f, 1920f, 1080f);
        paper.paperUIGroup.SetActive(true);
        foreach (var (page, name, close) in new (GameObject, string, Action)[] {
                     (paper.contractPanel, nameof(paper.contractPanel), paper.CloseContract),
                     (paper.deedPanel, nameof(paper.deedPanel), paper.CloseDeed),
                     (paper.cigaretteGuidePanel, nameof(paper.cigaretteGuidePanel), paper.CloseCigaretteGuide),
                     (paper.foodStampGuidePanel, nameof(paper.foodStampGuidePanel), paper.CloseStampGuide),
                     (paper.injectorGuidePanel, nameof(paper.injectorGuidePanel), paper.CloseInjectorGuide),
                     (paper.wantedPanel, nameof(paper.wantedPanel), paper.CloseWantedPaper),
                     (paper.secCardPanel, nameof(paper.secCardPanel), paper.CloseSecCard),
                     (paper.cigaretteColorPanel, nameof(paper.cigaretteColorPanel), paper.CloseCigaretteColor),
                     (paper.codeBookPanel, nameof(paper.codeBookPanel), paper.CloseCodeBook),
                     (paper.cardBrewer, nameof(paper.cardBrewer), paper.CloseBrewerCard),
                     (paper.cardMining, nameof(paper.cardMining), paper.CloseMiningCard),
                     (paper.cardChem, nameof(paper.cardChem), paper.CloseChemCard),
                     (paper.cardPharma, nameof(paper.cardPharma), paper.ClosePharmaCard),
                     (paper.cardRev, nameof(paper.cardRev), () => paper.CloseCard("card_rev")),
                     (paper.secSlip, nameof(paper.secSlip), () => paper.CloseCard("sec_slip")),
                     (paper.lotteryInfo, nameof(paper.lotteryInfo), paper.CloseLotteryInfo),
                     (paper.augIdGuide, nameof(paper.augIdGuide), paper.CloseAugIdGuide),
                     (paper.JoeWildBusinessCard, nameof(paper.JoeWildBusinessCard), paper.ToggleJoeCard) })
        {
            Transform rt = Panel(page, group, 560f, 80f, 800f, 900f);
            Ui.Text(rt, "title", 30f, 20f, 740f, 50f, name, 30f);
            CornerButton(rt, name + "CloseButton", "Close", close);
        }
        SecuritySlip slip = paper.secSlip.AddComponent<SecuritySlip>();
        slip.title = Ui.Text(paper.secSlip.transform, "slipTitle", 30f, 90f, 740f, 50f, "", 26f);
        slip.body = Ui.Text(paper.secSlip.transform, "slipBody", 30f, 150f, 740f, 650f, "");
    }
}
