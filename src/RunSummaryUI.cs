/*
 * Builds and shows a full-screen, tabbed end-of-run summary from the player's store, the current
 * run statistics and the chosen ending. Open first tears down any earlier summary, then Build
 * creates the overlay, the header, a tab row, six pages and a footer, and finally SelectPage(0)
 * shows the first page. The static fields root, pages, tabs and tabNormalSprites hold the one open
 * summary and are reset together by Close. Tabs and pages are linked only by their shared index in
 * these lists. Each page is filled through nested Begin/End calls on a CustomUIBuilder, with small
 * helpers for labels, panels, charts and segmented bars. Scenario icons also get a generated
 * backing disc, which is cached per sprite across opens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public static class RunSummaryUI
{
    /// <summary>
    /// Outer panel size; CONTENT_W is what is left inside the horizontal padding: 1280 - 2 × 40 =
    /// 1200, the width every full-width row is sized against.
    /// </summary>
    private const float PANEL_W   = 1280f;
    private const float PANEL_H   = 920f;
    private const float PAD_X     = 40f;
    private const float PAD_Y     = 32f;
    private const float CONTENT_W = PANEL_W - PAD_X * 2f;

    private const float GAP      = 14f;
    /// <summary>
    /// Four stat panels with three gaps fill one content row: (1200 - 3 × 14) / 4 = 289.5 each.
    /// </summary>
    private const float STAT_W   = (CONTENT_W - GAP * 3f) / 4f;
    private const float STAT_H   = 84f;
    private const float COLUMN_GAP = 36f;
    /// <summary>
    /// Width of one of three columns separated by two COLUMN_GAP gaps: (1200 - 72) / 3 = 376.
    /// Highlights, facts and legend entries all use it. HALF_W is (1200 - 24) / 2 = 588, which
    /// matches the 24-unit spacing of the rows that hold two boxes.
    /// </summary>
    private const float THIRD_W  = (CONTENT_W - COLUMN_GAP * 2f) / 3f;
    private const float HALF_W   = (CONTENT_W - 24f) / 2f;
    private const float CHART_H  = 110f;
    /// <summary>
    /// Chart merges days into buckets when a series is longer than this, so the bar count stays at
    /// or below it.
    /// </summary>
    private const int MAX_BARS   = 150;

    /// <summary>
    /// The scenario icon is scaled by a whole-number factor to stay at or under this size. An icon
    /// that is already larger keeps a factor of 1.
    /// </summary>
    private const float SCENARIO_ICON_SIZE = 76f;

    private static readonly Color CREAM     = NewGameStyle.Hex("d1c8a5");
    private static readonly Color GREY      = NewGameStyle.Hex("a8aea5");
    private static readonly Color TEAL      = NewGameStyle.Hex("8abfbb");
    private static readonly Color TEAL_DARK = NewGameStyle.Hex("45918b");
    private static readonly Color GOLD      = NewGameStyle.Hex("e0d09b");
    private static readonly Color WHITE     = NewGameStyle.Hex("fefefe");
    private static readonly Color SUBTITLE  = NewGameStyle.Hex("c4c4b0");
    private static readonly Color RUST      = NewGameStyle.Hex("9b4a3d");
    /// <summary>
    /// These three colours reuse the perk colours, so amounts here match the perk tints used
    /// elsewhere.
    /// </summary>
    private static readonly Color AMBER     = NewGameStyle.PERK_NEUTRAL;
    private static readonly Color GREEN     = NewGameStyle.PERK_POSITIVE;
    private static readonly Color RED       = NewGameStyle.PERK_NEGATIVE;

    /// <summary>
    /// Non-null exactly while a summary is shown, which is what IsOpen reports. pages, tabs and
    /// tabNormalSprites are parallel lists indexed by tab number. They are filled in Build and
    /// emptied in Close.
    /// </summary>
    private static GameObject root;
    private static readonly List<GameObject> pages = new List<GameObject>();
    private static readonly List<CustomUIElement> tabs = new List<CustomUIElement>();
    private static readonly List<Sprite> tabNormalSprites = new List<Sprite>();
    /// <summary>
    /// Generated disc sprites keyed by their source icon. The cache survives Close, so reopening
    /// the summary reuses earlier discs.
    /// </summary>
    private static readonly Dictionary<Sprite, Sprite> discCache = new Dictionary<Sprite, Sprite>();

    public static bool IsOpen => root != null;

    /// <summary>
    /// These are the objects Build uses without further checks: the manager, its meta panel prefab
    /// and the player store.
    /// </summary>
    public static bool CanOpen()
    {
        return CustomUIManager.Instance != null
            && CustomUIManager.Instance.metaPanelPrefab != null
            && PlayerStore.HasInstance;
    }

    /// <summary>
    /// Calls Close first, so at most one summary exists at a time. It returns false if the
    /// prerequisites are missing or if building throws. In the latter case the partially built
    /// overlay is destroyed again, so IsOpen is false afterwards.
    /// </summary>
    public static bool Open(string endingId, bool canKeepPlaying, Action onMainMenu, Action onKeepPlaying)
    {
        Close();

        if (!CanOpen()) return false;

        try
        {
            Build(endingId, canKeepPlaying, onMainMenu, onKeepPlaying);
            SelectPage(0);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("[RunSummary] Building the run summary failed: " + e);
            Close();
            return false;
        }
    }

    public static void Close()
    {
        // Unity destroys the object at the end of the frame, but root is cleared at once, so
        // IsOpen turns false immediately. Clearing the lists makes a late SelectPage call a no-op.
        if (root != null)
            UnityEngine.Object.Destroy(root);

        root = null;
        pages.Clear();
        tabs.Clear();
        tabNormalSprites.Clear();
    }

    /// <summary>
    /// Order matters. Tab buttons are created in the order of tabNames and pages in the order of
    /// the AddPage calls, and tab i selects page i. Adding, removing or reordering a tab therefore
    /// needs the matching AddPage change at the same position.
    /// </summary>
    private static void Build(string endingId, bool canKeepPlaying, Action onMainMenu, Action onKeepPlaying)
    {
        CustomUIManager manager = CustomUIManager.Instance;
        PlayerStore store = PlayerStore.Instance;
        RunStats stats = RunStats.Current;

        root = new GameObject("RunSummary", typeof(RectTransform));
        RectTransform rootRect = (RectTransform)root.transform;
        // Parented to the manager's overlay layer and stretched over it. The black image fills the
        // whole layer behind the centred panel.
        rootRect.SetParent(manager.GetLayerRoot("overlay"), false);
        Stretch(rootRect);
        root.AddComponent<Image>().color = Color.black;

        GameObject panelGo = UnityEngine.Object.Instantiate(manager.metaPanelPrefab, rootRect);
        panelGo.name = "panel";
        RectTransform panel = (RectTransform)panelGo.transform;
        panel.anchorMin = new Vector2(0.5f, 0.5f);
        panel.anchorMax = new Vector2(0.5f, 0.5f);
        panel.pivot = new Vector2(0.5f, 0.5f);
        panel.sizeDelta = new Vector2(PANEL_W, PANEL_H);
        panel.anchoredPosition = Vector2.zero;

        // The content rect is inset by the padding on every side, so its inner width is CONTENT_W.
        RectTransform content = NewRect(panel, "content");
        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.one;
        content.offsetMin = new Vector2(PAD_X, PAD_Y);
        content.offsetMax = new Vector2(-PAD_X, -PAD_Y);

        // Children take the full width but only their preferred height. The one exception is the
        // pages host, whose flexibleHeight takes up the spare height.
        VerticalLayoutGroup stackLayout = content.gameObject.AddComponent<VerticalLayoutGroup>();
        stackLayout.spacing = 16f;
        stackLayout.childControlWidth = true;
        stackLayout.childControlHeight = true;
        stackLayout.childForceExpandWidth = true;
        stackLayout.childForceExpandHeight = false;

        // The builder writes into content. Every BeginRow, BeginColumn or BeginPanel below must be
        // closed by a matching End, or later elements land in the wrong container.
        CustomUIBuilder b = manager.BuildInto(content, useMetaPrefabs: true, id: "run_summary");
        BuildHeader(b, store, endingId);
        b.AddSeparator();

        List<string> tabNames = new List<string>
        {
            T("ui_run_summary_tab_overview", "Overview"),
            LocHelper.GetLocalizedMechanic("mech_credits"),
            T("ui_run_summary_tab_expenses", "Expenses"),
            T("ui_run_summary_tab_station", "Station"),
            T("ui_run_summary_tab_nights", "Nights Out"),
            LocHelper.GetLocalizedUI("inte_security")
        };

        b.BeginRow(12f, TextAnchor.MiddleLeft);
        for (int i = 0; i < tabNames.Count; i++)
        {
            // A fresh copy per iteration, so each tab's delegate keeps its own index. Capturing
            // the loop variable i itself would give every delegate the same final value.
            int index = i;
            b.AddButton(tabNames[i], delegate { SelectPage(index); });
            CustomUIElement element = b.Last;
            tabs.Add(element);
            // The sprite is recorded before any styling, so StyleTab can restore it when the tab
            // stops being active. The entry is null when the button has no image.
            tabNormalSprites.Add(element.button != null && element.button.image != null ? element.button.image.sprite : null);
        }
        b.End();

        // An empty column is opened and closed only to obtain a container. AddPage then parents
        // the pages to it directly instead of through the builder.
        b.BeginColumn(0f, TextAnchor.UpperLeft);
        RectTransform pagesHost = b.CurrentContainer;
        b.End();
        ExpandChildrenWidth(pagesHost);

        // Flexible height lets the pages host take all remaining vertical space, which keeps the
        // footer row at the bottom of the panel.
        LayoutElement hostFlex = pagesHost.gameObject.AddComponent<LayoutElement>();
        hostFlex.flexibleHeight = 1f;
        hostFlex.flexibleWidth = 1f;

        // All six pages are built up front. SelectPage only switches which one is active.
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildOverview(pb, store, stats); });
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildMoney(pb, stats); });
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildExpenses(pb, store, stats); });
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildStation(pb, store, stats); });
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildNightsOut(pb, store, stats); });
        AddPage(manager, b, pagesHost, delegate(CustomUIBuilder pb) { BuildCrime(pb, store, stats); });

        // The flexible space pushes the buttons to the right of the play time. Both buttons call
        // Close before running their optional callback, and the keep-playing button exists only
        // when canKeepPlaying is true.
        b.BeginRow(16f, TextAnchor.MiddleLeft);
        Label(b, PlayTimeText(store), 18f, GREY, wrap: false);
        b.AddFlexibleSpace();
        if (canKeepPlaying)
            b.AddButton(LocHelper.GetLocalizedMainMenu("new_continue"), delegate { Close(); if (onKeepPlaying != null) onKeepPlaying(); });
        b.AddButton(LocHelper.GetLocalizedUI("esc_main_menu"), delegate { Close(); if (onMainMenu != null) onMainMenu(); });
        b.End();
    }

    /// <summary>
    /// The page is added to pages before fill runs. A page whose fill throws therefore still holds
    /// its index, possibly half built, and tab-to-page indices stay aligned. The error is only
    /// logged, so one bad page does not stop the others.
    /// </summary>
    private static void AddPage(CustomUIManager manager, CustomUIBuilder b, RectTransform host, Action<CustomUIBuilder> fill)
    {
        GameObject pageGo = new GameObject("page", typeof(RectTransform));
        pageGo.transform.SetParent(host, false);
        VerticalLayoutGroup pageLayout = pageGo.AddComponent<VerticalLayoutGroup>();
        pageLayout.spacing = 18f;
        pageLayout.childControlWidth = true;
        pageLayout.childControlHeight = true;
        pageLayout.childForceExpandWidth = true;
        pageLayout.childForceExpandHeight = false;
        pages.Add(pageGo);

        // Each page gets its own builder over its own rect, sharing the parent builder's Handle.
        CustomUIBuilder pageBuilder = new CustomUIBuilder(manager, b.Handle, (RectTransform)pageGo.transform);
        try
        {
            fill(pageBuilder);
        }
        catch (Exception e)
        {
            Debug.LogError("[RunSummary] A page of the run summary failed: " + e);
        }
    }

    private static void SelectPage(int index)
    {
        // Only the page at index stays active. An out-of-range index hides every page. Null
        // entries are skipped.
        for (int i = 0; i < pages.Count; i++)
        {
            if (pages[i] != null)
                pages[i].SetActive(i == index);
        }

        // tabs and tabNormalSprites are always filled together in Build, so they have the same
        // length here.
        for (int i = 0; i < tabs.Count; i++)
            StyleTab(tabs[i], tabNormalSprites[i], i == index);
    }

    // The active tab shows its button's pressed sprite instead of a color fill.
    private static void StyleTab(CustomUIElement tab, Sprite normalSprite, bool active)
    {
        // A tab without a button is left as it is.
        if (tab == null || tab.button == null)
            return;

        Image image = tab.button.image;
        Sprite pressed = tab.button.spriteState.pressedSprite;
        if (image != null)
            image.sprite = active && pressed != null ? pressed : normalSprite;

        // On the active tab the ButtonTextColor component is disabled and the text colour is set
        // below instead. Making the tab non-interactable means the selected tab cannot be clicked
        // again.
        ButtonTextColor textColor = tab.root.GetComponentInChildren<ButtonTextColor>(true);
        if (textColor != null)
            textColor.enabled = !active;

        tab.button.interactable = !active;

        if (tab.text != null)
            tab.text.color = active ? TEAL_DARK : TEAL;
    }

    /// <summary>
    /// Maps an ending id to its localized reason. Some ids share a reason: buyout and
    /// buyout_mortgage, and the three bombed variants. Any other id, null included, falls to the
    /// default "Game Over" text.
    /// </summary>
    private static string EndingTitle(string endingId)
    {
        switch (endingId)
        {
            case "rent": return LocHelper.GetLocalizedMechanic("mech_end_rent_reason");
            case "arrest": return LocHelper.GetLocalizedMechanic("mech_end_arrest_reason");
            case "execution": return LocHelper.GetLocalizedMechanic("mech_end_execution_reason");
            case "buyout": return LocHelper.GetLocalizedMechanic("mech_end_buyout_reason");
            case "buyout_mortgage": return LocHelper.GetLocalizedMechanic("mech_end_buyout_reason");
            case "repo": return LocHelper.GetLocalizedMechanic("mech_end_repo_reason");
            case "mob": return LocHelper.GetLocalizedMechanic("mech_end_mob_reason");
            case "sec": return LocHelper.GetLocalizedMechanic("mech_end_sec_reason");
            case "hitman": return LocHelper.GetLocalizedMechanic("mech_end_hitman_reason");
            case "sentinel": return LocHelper.GetLocalizedMechanic("mech_end_sentinel_reason");
            case "bombed": return LocHelper.GetLocalizedMechanic("mech_end_bombed_reason");
            case "lou_bombed": return LocHelper.GetLocalizedMechanic("mech_end_bombed_reason");
            case "lou_bombed_debt": return LocHelper.GetLocalizedMechanic("mech_end_bombed_reason");
            case "cartel_retired": return LocHelper.GetLocalizedMechanic("mech_end_cartel_retired_reason");
            case "vendor_permit": return LocHelper.GetLocalizedMechanic("mech_end_vendor_permit_reason");
            case "aug": return LocHelper.GetLocalizedMechanic("mech_end_aug_reason");
            case "reactor": return LocHelper.GetLocalizedMechanic("mech_end_reactor_reason");

            default: return T("ui_run_summary_ending_unknown", "Game Over");
        }
    }

    private static string PlayTimeText(PlayerStore store)
    {
        // Treats the run play time as seconds, floors it to whole minutes and clamps it at zero.
        // For example, 7384 gives 123 minutes, which is 2 hours and 3 minutes.
        int minutes = Mathf.Max(0, Mathf.FloorToInt(store.GetCurrentRunPlayTime() / 60f));
        int hours = minutes / 60;
        int rest = minutes % 60;
        return T("ui_run_summary_play_time", "{0} h {1} min played", hours, rest);
    }

    private static void BuildHeader(CustomUIBuilder b, PlayerStore store, string endingId)
    {
        // The scenario's own title is used when it resolves; otherwise the start type's display
        // name is shown.
        StartingScenario scenario = StartingScenario.Get(StartingScenario.ResolveId(store.startType, store.startScenarioId));
        string title = scenario != null ? scenario.GetTitle() : NewGameData.GetStartDisplayName(store.startType);

        // The header row holds the scenario icon, then a title column and, when a difficulty is
        // set, a fixed 300 × 96 difficulty panel.
        b.BeginRow(24f, TextAnchor.MiddleLeft);
        AddScenarioIcon(b.CurrentContainer, ResolveScenarioIcon(scenario));
        b.BeginColumn(8f, TextAnchor.MiddleLeft);
        // Making the title column flexible lets it absorb the spare width, which pushes the
        // difficulty panel to the right edge.
        Flexible(b.CurrentContainer);
        Label(b, title, 52f, WHITE, bold: false, role: FontLoader.FontRole.Lubrifont, wrap: false);
        Label(b, EndingTitle(endingId), 24f, CREAM, bold: true, wrap: false);
        b.End();

        Difficulty difficulty = Difficulty.Current;
        if (difficulty != null)
        {
            b.BeginPanel(300f, 96f, TextAnchor.MiddleCenter, 8f, 8f);

            // The difficulty title uses 32 (PAD_Y) as its font size. It is then upper-cased and
            // centred. The alignment is set only when the label has a text component.
            CustomUIElement diff = Label(b, difficulty.GetTitle(), PAD_Y, WHITE, bold: false, role: FontLoader.FontRole.Lubrifont, wrap: false);
            if (diff.text != null) { diff.text.fontStyle |= FontStyles.UpperCase; diff.text.alignment = TextAlignmentOptions.Center; }
            CustomUIElement sub = Label(b, difficulty.GetSubtitle(), 16f, SUBTITLE, wrap: false);
            if (sub.text != null) { sub.text.alignment = TextAlignmentOptions.Center; }
            b.End();
        }

        b.End();
    }

    private static void BuildOverview(CustomUIBuilder b, PlayerStore store, RunStats s)
    {
        // The starting-perk section appears only when the store has at least one perk.
        if (store.startingPerks != null && store.startingPerks.Count > 0)
        {
            b.BeginColumn(10f, TextAnchor.UpperLeft);
            ExpandChildrenWidth(b.CurrentContainer);
            SectionTitle(b, LocHelper.GetLocalizedMainMenu("main_starting_perk"));

            b.BeginRow(28f, TextAnchor.UpperLeft);
            // Null perks are skipped. Each remaining perk gets a 120-wide column with its slot
            // above its name.
            foreach (StartingPerk perk in store.startingPerks)
            {
                if (perk == null)
                    continue;

                b.BeginColumn(8f, TextAnchor.UpperCenter);
                FixedWidth(b.CurrentContainer, 120f);
                AddPerkSlot(b.CurrentContainer, perk);

                CustomUIElement name = Label(b, perk.GetLocalizedDisplayName(), 16f, GREY);
                // Label has just switched auto sizing off, so it is switched back on afterwards.
                // This lets long perk names shrink from 16 down to 11 instead of overflowing the
                // 120-wide column.
                if (name.text != null)
                {
                    name.text.alignment = TextAlignmentOptions.Top;
                    name.text.enableAutoSizing = true;
                    name.text.fontSizeMax = 16f;
                    name.text.fontSizeMin = 11f;
                }
                name.SetFixedWidth(120f);
                // The name is fixed at 120 wide with a preferred height of 40 (PAD_X).
                name.SetPreferredSize(120f, PAD_X);

                b.End();
            }
            b.End();
            b.End();
        }

        b.BeginRow(GAP, TextAnchor.UpperLeft);
        // The stat row always holds four panels, so it fills the width exactly.
        StatPanel(b, T("ui_run_summary_days_survived", "Days Survived"), Number(StoreStation.Instance.dayCounter), CREAM);
        // Estimated wealth comes from the last sample of the net-worth series when there is one,
        // or from the store's live estimate otherwise (see FinalNetWorth).
        StatPanel(b, LocHelper.GetLocalizedUI("calendar_estimated_wealth"), Money(FinalNetWorth(store, s)), CREAM);
        // When the property is paid off and a price was recorded, the third panel shows that price
        // in gold instead of the number of customers served.
        if (store.IsPropertyPaid && s.storePrice > 0)
            StatPanel(b, LocHelper.GetLocalizedMechanic("mech_end_buyout_reason"), Money(s.storePrice), GOLD);
        else
            StatPanel(b, T("ui_run_summary_customers_served", "Customers Served"), Number(s.customersServed), CREAM);
        StatPanel(b, T("ui_run_summary_total_sales", "Total Sales"), Money(s.totalSales), CREAM);
        b.End();

        List<Tuple<string, string>> highlights = new List<Tuple<string, string>>();
        // Each highlight is added only when its day field is 0 or more, a negative day meaning
        // nothing was recorded. Best Day also needs sales above zero.
        if (s.bestDay >= 0 && s.bestDaySales > 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_best_day", "Best Day"),
                T("ui_run_summary_hl_best_day_text", "Day {0}: {1} of goods sold", s.bestDay, Money(s.bestDaySales))));
        if (s.bestFlipDay >= 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_best_flip", "Best Flip"),
                T("ui_run_summary_hl_best_flip_text", "{0}: bought for {1}, sold for {2}", s.bestFlipItem, Money(s.bestFlipBought), Money(s.bestFlipSold))));
        if (s.biggestSaleDay >= 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_biggest_sale", "Biggest Sale"),
                T("ui_run_summary_hl_biggest_sale_text", "{0} to {1}: {2}", s.biggestSaleItem, s.biggestSaleClient, Money(s.biggestSaleValue))));
        if (s.bestFindDay >= 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_best_find", "Best Find"),
                T("ui_run_summary_hl_best_find_text", "{0}, worth {1} (Day {2})", s.bestFindItem, Money(s.bestFindValue), s.bestFindDay)));
        if (s.worstBurglaryDay >= 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_worst_night", "Worst Night"),
                T("ui_run_summary_hl_worst_night_text", "Burglary on Day {0}: {1} of stock taken", s.worstBurglaryDay, Money(s.worstBurglaryValue))));
        if (s.closestCallDay >= 0)
            highlights.Add(new Tuple<string, string>(
                T("ui_run_summary_hl_closest_call", "Closest Call"),
                T("ui_run_summary_hl_closest_call_text", "Paid on Day {0} with {1} to spare", s.closestCallDay, Money(s.closestCallCredits))));

        // With no highlights the method ends here. The perks and stats above are already built, so
        // they still show.
        if (highlights.Count == 0)
            return;

        b.BeginColumn(12f, TextAnchor.UpperLeft);
        ExpandChildrenWidth(b.CurrentContainer);
        SectionTitle(b, T("ui_run_summary_highlights", "Highlights"));
        // Highlights are split into rows of three. Five highlights, for example, give one row with
        // items 0–2 and a second row with items 3 and 4.
        for (int i = 0; i < highlights.Count; i += 3)
        {
            b.BeginRow(COLUMN_GAP, TextAnchor.UpperLeft);
            for (int j = i; j < Mathf.Min(i + 3, highlights.Count); j++)
            {
                b.BeginColumn(2f, TextAnchor.UpperLeft);
                FixedWidth(b.CurrentContainer, THIRD_W);
                ExpandChildrenWidth(b.CurrentContainer);
                Label(b, highlights[j].Item1, 16f, TEAL);
                Label(b, highlights[j].Item2, 20f, GREY);
                b.End();
            }
            b.End();
        }
        b.End();
    }

    /// <summary>
    /// Four income panels followed by two charts that share seriesStartDay. Chart skips itself when
    /// its series is null or empty, or when the start day is negative.
    /// </summary>
    private static void BuildMoney(CustomUIBuilder b, RunStats s)
    {
        b.BeginRow(GAP, TextAnchor.UpperLeft);
        StatPanel(b, T("ui_run_summary_total_sales", "Total Sales"), Money(s.totalSales), CREAM);
        StatPanel(b, T("ui_run_summary_stock_bought", "Stock Bought"), Money(s.stockSpent), CREAM);
        StatPanel(b, LocHelper.GetLocalizedItem("item_vending_machine_name"), Money(s.vendingIncome), CREAM);
        StatPanel(b, LocHelper.GetLocalizedItem("item_vending_fountain_name"), Money(s.fountainIncome), CREAM);
        b.End();

        Chart(b, LocHelper.GetLocalizedUI("calendar_estimated_wealth"), s.netWorthByDay, s.seriesStartDay, TEAL);
        Chart(b, LocHelper.GetLocalizedMechanic("mech_credits"), s.creditsByDay, s.seriesStartDay, CREAM);
    }

    /// <summary>
    /// Expense panels, then a row with the store box and the permit box, then the spending bar,
    /// then a row with two facts.
    /// </summary>
    private static void BuildExpenses(CustomUIBuilder b, PlayerStore store, RunStats s)
    {
        b.BeginRow(GAP, TextAnchor.UpperLeft);
        StatPanel(b, T("ui_run_summary_rent_paid", "Rent Paid to the Landlord"), Money(s.rentPaid), CREAM);
        StatPanel(b, LocHelper.GetLocalizedMechanic("service_power"), Money(s.powerSpent), CREAM);
        StatPanel(b, LocHelper.GetLocalizedMechanic("service_janitorial"), Money(s.janitorialSpent), CREAM);
        StatPanel(b, LocHelper.GetLocalizedMechanic("service_insurance"), Money(s.insuranceSpent), CREAM);
        b.End();

        b.BeginRow(24f, TextAnchor.UpperLeft);

        List<string> storeLines = StoreLines(store, s);
        if (storeLines.Count > 0)
        {
            // The store box is built only when StoreLines has something to say; the permit box is
            // always built.
            BeginBox(b, HALF_W);
            SectionTitle(b, LocHelper.GetLocalizedMechanic("mech_end_buyout_reason"));
            foreach (string line in storeLines)
                Label(b, line, 18f, GREY);
            b.End();
        }

        BeginBox(b, HALF_W);
        SectionTitle(b, LocHelper.GetLocalizedItem("item_business_permit_name"));
        // Without a permit the box shows the "none" text. The purchase line appears only when a
        // purchase day was recorded. The bribes row and the closing official's name are always
        // shown.
        if (!store.hasBusinessPermit)
        {
            Label(b, LocHelper.GetLocalizedMechanic("sec_data_none"), 18f, GREY);
        }
        else if (s.permitBoughtDay >= 0)
        {
            Label(b, T("ui_run_summary_permit_bought", "Bought on Day {0} for {1}", s.permitBoughtDay, Money(s.permitPrice)), 18f, GREY);
        }
        KeyValueRow(b, T("ui_run_summary_bribes", "Bribes"), s.permitBribes > 0 ? Money(s.permitBribes) : LocHelper.GetLocalizedMechanic("sec_data_none"), 18f);
        Label(b, LocHelper.GetLocalizedClientName("name_trade_board_official"), 16f, GREY);
        b.End();

        b.End();

        List<Segment> segments = new List<Segment>();
        AddSegment(segments, T("ui_run_summary_stock_bought", "Stock Bought"), s.stockSpent, TEAL, money: true);
        AddSegment(segments, LocHelper.GetLocalizedMechanic("mech_calendar_keyword_rent"), s.rentPaid, CREAM, money: true);
        // The store price counts as spending only for a cash purchase. A mortgaged purchase shows
        // up through mortgagePaid on the next line instead, so the price is not added on top of
        // the payments.
        if (s.storeBoughtDay >= 0 && !s.storeBoughtWithMortgage)
            AddSegment(segments, LocHelper.GetLocalizedMechanic("mech_end_buyout_reason"), s.storePrice, GOLD, money: true);
        AddSegment(segments, LocHelper.GetLocalizedMechanic("event_mortgage_payment"), s.mortgagePaid, GOLD, money: true);
        AddSegment(segments, LocationTitle("dr_jackson"), s.drJacksonSpent, TEAL_DARK, money: true);
        AddSegment(segments, LocHelper.GetLocalizedMechanic("service_power"), s.powerSpent, AMBER, money: true);
        AddSegment(segments, LocHelper.GetLocalizedMechanic("service_janitorial"), s.janitorialSpent, WHITE, money: true);
        AddSegment(segments, LocHelper.GetLocalizedMechanic("service_insurance"), s.insuranceSpent, RUST, money: true);
        AddSegment(segments, LocHelper.GetLocalizedUI("inte_wild_network"), s.wildNetworkSpent, GREY, money: true);
        // Permit price and permit bribes share one segment. AddSegment drops any segment whose
        // value is zero or below.
        AddSegment(segments, T("ui_run_summary_seg_permit", "Permit and Bribes"), s.permitPrice + s.permitBribes, RED, money: true);

        // Total of the kept segments. For example, stock 500 and rent 300 with nothing else give
        // 800. When the total is zero, the whole "where the money went" section is left out.
        int moneySpent = segments.Sum(delegate(Segment seg) { return seg.value; });

        if (moneySpent > 0)
        {
            b.BeginColumn(10f, TextAnchor.UpperLeft);
            ExpandChildrenWidth(b.CurrentContainer);
            b.BeginRow(8f, TextAnchor.LowerLeft);
            SectionTitle(b, T("ui_run_summary_where_money_went", "Where the Money Went"));
            b.AddFlexibleSpace();
            Label(b, LocHelper.GetLocalizedUI("ui_nego_total"), 18f, GREY, wrap: false);
            Label(b, Money(moneySpent), 18f, CREAM, wrap: false);
            b.End();
            SegmentBar(b, segments);
            b.End();
        }

        b.BeginRow(COLUMN_GAP, TextAnchor.UpperLeft);
        // Weeks due is paid plus missed. With 10 paid and 2 missed the text reads "10 of 12, 2
        // missed"; with none missed it uses the shorter wording.
        int weeksDue = s.rentWeeksPaid + s.rentWeeksMissed;
        string weeksValue = s.rentWeeksMissed == 0
            ? T("ui_run_summary_rent_weeks_value", "{0} of {1}, none missed", s.rentWeeksPaid, weeksDue)
            : T("ui_run_summary_rent_weeks_value_missed", "{0} of {1}, {2} missed", s.rentWeeksPaid, weeksDue, s.rentWeeksMissed);
        Fact(b, T("ui_run_summary_rent_weeks", "Rent Weeks Paid"), weeksValue);
        Fact(b, LocHelper.GetLocalizedUI("inte_wild_network"), Number(s.wildUpgradesBought));
        b.End();
    }

    /// <summary>
    /// Returns at most two lines, from three mutually exclusive cases: a cash purchase, a mortgage
    /// (paid off or still running, plus a payment breakdown), or still renting with the store's
    /// current price. A paid property with neither a cash purchase nor a mortgage recorded yields
    /// an empty list, and the caller then skips the box.
    /// </summary>
    private static List<string> StoreLines(PlayerStore store, RunStats s)
    {
        List<string> lines = new List<string>();

        if (s.storeBoughtDay >= 0 && !s.storeBoughtWithMortgage)
        {
            lines.Add(T("ui_run_summary_store_cash", "Bought with cash on Day {0} for {1}", s.storeBoughtDay, Money(s.storePrice)));
        }
        else if (s.mortgageTakenDay >= 0)
        {
            // In the mortgage case, storeBoughtDay is read as the day the mortgage was paid off.
            lines.Add(store.IsPropertyPaid
                ? T("ui_run_summary_store_mortgage_paid", "Mortgage taken on Day {0} for a price of {1}, paid off on Day {2}", s.mortgageTakenDay, Money(s.storePrice), s.storeBoughtDay)
                : T("ui_run_summary_store_mortgage_running", "Mortgage taken on Day {0} for a price of {1}: {2} of {3} weekly payments made", s.mortgageTakenDay, Money(s.storePrice), s.mortgageWeeksPaid, s.mortgageWeeks));
            lines.Add(T("ui_run_summary_store_mortgage_total", "Paid {0}: a {1} down payment and {2} weekly payments of {3}",
                Money(s.mortgagePaid), Money(s.mortgageDownPayment), s.mortgageWeeksPaid, Money(s.mortgageWeeklyPayment)));
        }
        else if (!store.IsPropertyPaid)
        {
            lines.Add(T("ui_run_summary_store_renting", "Still renting. The store's price on the last day: {0}", Money(store.GetStoreBuyPrice(false))));
        }

        return lines;
    }

    private static void BuildStation(CustomUIBuilder b, PlayerStore store, RunStats s)
    {
        // A row with a single stat panel: the number of customers served.
        b.BeginRow(GAP, TextAnchor.UpperLeft);
        StatPanel(b, T("ui_run_summary_customers_served", "Customers Served"), Number(s.customersServed), CREAM);
        b.End();

        string none = LocHelper.GetLocalizedMechanic("sec_data_none");
        BeginBox(b, width: -1f);
        SectionTitle(b, LocHelper.GetLocalizedClientName("name_georgio"));
        // Every cell in this box has a fixed width of 273.
        float cellW = 273f;
        b.BeginRow(24f, TextAnchor.UpperLeft);
        Cell(b, cellW, T("ui_run_summary_visits", "Visits"), Number(s.georgioVisits), CREAM);
        Cell(b, cellW, T("ui_run_summary_georgio_bought", "Bought from Him"), Money(s.georgioBoughtFrom), CREAM);
        // The "Paid Back" cell is shown only when something was lent. A repaid amount is prefixed
        // with "+" and shown in green; otherwise the cell shows "none" in grey.
        bool lent = s.georgioLent > 0;
        Cell(b, cellW, T("ui_run_summary_georgio_lent", "Lent to Him"), lent ? Money(s.georgioLent) : none, lent ? CREAM : GREY);
        if (lent)
        {
            bool repaid = s.georgioPaidBack > 0;
            Cell(b, cellW, T("ui_run_summary_georgio_paid", "Paid Back"), repaid ? "+" + Money(s.georgioPaidBack) : none, repaid ? GREEN : GREY);
        }
        b.End();
        b.End();

        b.BeginColumn(10f, TextAnchor.UpperLeft);
        ExpandChildrenWidth(b.CurrentContainer);
        SectionTitle(b, T("ui_run_summary_reputation", "Reputation"));

        // A null reputation list is treated as empty, which leaves just the section title. Each
        // reputation panel is (1200 - 28) / 3 ≈ 390.7 wide, three to a row.
        List<StoreReputation> reputations = store.storeReputations ?? new List<StoreReputation>();
        float repW = (CONTENT_W - GAP * 2f) / 3f;
        for (int i = 0; i < reputations.Count; i += 3)
        {
            b.BeginRow(GAP, TextAnchor.UpperLeft);
            for (int j = i; j < Mathf.Min(i + 3, reputations.Count); j++)
            {
                StoreReputation reputation = reputations[j];
                int value = reputation.GetReputation();
                // Colour and sign follow the value: 5 is shown as "+5" in green, -3 as "-3" in red
                // and 0 as "0" in grey. Invariant culture keeps the digits independent of the
                // locale.
                Color color = value > 0 ? GREEN : (value < 0 ? RED : GREY);
                string signed = value > 0 ? "+" + value.ToString(CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);

                b.BeginPanel(repW, -1f, TextAnchor.UpperLeft, 12f, 4f);
                ExpandChildrenWidth(b.CurrentContainer);
                SetPadding(b.CurrentContainer, 18, 12);
                Label(b, reputation.factionDisplay, 16f, GREY, wrap: false);
                b.BeginRow(8f, TextAnchor.LowerLeft);
                Label(b, StoreReputation.GetReputationStatus(value), 20f, CREAM, bold: true, wrap: false);
                b.AddFlexibleSpace();
                Label(b, signed, 24f, color, bold: true, wrap: false);
                b.End();
                b.End();
            }
            b.End();
        }
        b.End();
    }

    private static void BuildNightsOut(CustomUIBuilder b, PlayerStore store, RunStats s)
    {
        Color[] palette = { TEAL, CREAM, AMBER, TEAL_DARK, GOLD };
        List<Segment> segments = new List<Segment>();
        int nightsOut = 0;
        int paletteIndex = 0;

        // Only locations with at least one visit become segments. Colours cycle through the five
        // palette entries in the order the locations are returned.
        foreach (AfterhourLocation location in AfterhourLocation.GetAll())
        {
            int visits = Visits(store, location.Id);
            if (visits <= 0)
                continue;

            nightsOut += visits;
            AddSegment(segments, location.GetTitle(), visits, palette[paletteIndex % palette.Length], money: false);
            paletteIndex++;
        }

        // Nights are counted as the day counter minus one, raised to at least the number of nights
        // out. With day 20 and 7 nights out, that gives 19 nights, 12 of them in the store. If
        // nights out exceed the counter, no in-store segment is added.
        int daysInBusiness = Mathf.Max(Mathf.Max(0, StoreStation.Instance.dayCounter - 1), nightsOut);
        int nightsInStore = daysInBusiness - nightsOut;
        if (nightsInStore > 0)
        {
            // The in-store segment is placed first, ahead of the location segments.
            List<Segment> ordered = new List<Segment>();
            AddSegment(ordered, LocHelper.GetLocalizedNetworkUpgrade("network_subtitle_Store"), nightsInStore, GREY, money: false);
            ordered.AddRange(segments);
            segments = ordered;
        }

        if (segments.Count > 0)
        {
            b.BeginColumn(10f, TextAnchor.UpperLeft);
            ExpandChildrenWidth(b.CurrentContainer);
            b.BeginRow(8f, TextAnchor.LowerLeft);
            SectionTitle(b, T("ui_run_summary_nights_went", "Where Your Nights Went"));
            b.AddFlexibleSpace();
            // The header count is daysInBusiness, which is the sum of all segment values shown in
            // the bar.
            Label(b, T("ui_run_summary_nights_count", "{0} nights", daysInBusiness), 18f, GREY, wrap: false);
            b.End();
            SegmentBar(b, segments);
            b.End();
        }

        // Both location boxes use 273-wide cells. LocationTitle falls back to the raw id when a
        // location cannot be found.
        float cellW = 273f;

        BeginBox(b, width: -1f);
        SectionTitle(b, LocationTitle("dumping_ground"));
        b.BeginRow(24f, TextAnchor.UpperLeft);
        Cell(b, cellW, T("ui_run_summary_visits", "Visits"), Number(Visits(store, "dumping_ground")), CREAM);
        Cell(b, cellW, T("ui_run_summary_scavenge_attempts", "Scavenge Attempts"), Number(s.scavengeAttempts), CREAM);
        Cell(b, cellW, T("ui_run_summary_scavenged_value", "Value of Scavenged Items"), Money(s.scavengedValue), CREAM);
        // The injury cell shows the total, with a note underneath that splits it into minor and
        // major.
        Cell(b, cellW, T("ui_run_summary_times_injured", "Times Injured"), Number(s.injuriesMinor + s.injuriesMajor), CREAM,
            T("ui_run_summary_injuries_split", "{0} minor, {1} major", s.injuriesMinor, s.injuriesMajor));
        b.End();
        if (s.bestFindDay >= 0)
        {
            b.AddSeparator();
            Label(b, T("ui_run_summary_best_find", "Best find: {0}, worth {1} (Day {2})", s.bestFindItem, Money(s.bestFindValue), s.bestFindDay), 18f, GREY);
        }
        b.End();

        BeginBox(b, width: -1f);
        SectionTitle(b, LocationTitle("dr_jackson"));
        b.BeginRow(24f, TextAnchor.UpperLeft);
        Cell(b, cellW, T("ui_run_summary_visits", "Visits"), Number(Visits(store, "dr_jackson")), CREAM);
        Cell(b, cellW, LocHelper.GetLocalizedUI("ui_nego_total"), Money(s.drJacksonSpent), CREAM);
        Cell(b, cellW, T("ui_run_summary_jackson_machines", "Machines and Modules Bought"), Number(s.drJacksonMachinesBought), CREAM);
        b.End();
        b.End();
    }

    /// <summary>
    /// Two half-width boxes side by side: the security record on the left and security events on
    /// the right.
    /// </summary>
    private static void BuildCrime(CustomUIBuilder b, PlayerStore store, RunStats s)
    {
        b.BeginRow(24f, TextAnchor.UpperLeft);

        BeginBox(b, HALF_W);
        SectionTitle(b, LocHelper.GetLocalizedUI("inte_sec_record"));
        SecData sec = store.secData;
        int offences = 0;
        // The crime type and amount lists are walked in parallel, only as far as the shorter one.
        // Entries of zero or less are skipped, and the rest are listed and summed.
        if (sec != null && sec.crimeTypes != null && sec.crimeAmountTotal != null)
        {
            for (int i = 0; i < Mathf.Min(sec.crimeTypes.Count, sec.crimeAmountTotal.Count); i++)
            {
                int value = sec.crimeAmountTotal[i];
                if (value <= 0)
                    continue;
                offences += value;
                KeyValueRow(b, sec.GetCrimeString(sec.crimeTypes[i]), Money(value), 20f);
            }
        }
        // If no positive amount was found, "none" is shown; otherwise a separator and the bold
        // total follow.
        if (offences == 0)
        {
            Label(b, LocHelper.GetLocalizedMechanic("sec_data_none"), 20f, TEAL);
        }
        else
        {
            b.AddSeparator();
            KeyValueRow(b, LocHelper.GetLocalizedUI("ui_nego_total"), Money(offences), 24f, bold: true);
        }
        b.End();

        // Counts the wanted entries whose value is 1, and compares them with the number of poster
        // ids. A null dictionary counts as zero.
        int wanted = store.wantedStatus != null ? store.wantedStatus.Values.Count(v => v == 1) : 0;

        BeginBox(b, HALF_W);
        SectionTitle(b, LocHelper.GetLocalizedUI("inte_security"));
        KeyValueRow(b, T("ui_run_summary_inspections_passed", "Inspections Passed"), T("ui_run_summary_x_of_y", "{0} of {1}", s.inspectionsPassed, s.inspections), 20f);
        KeyValueRow(b, T("ui_run_summary_goods_seized", "Goods Seized by Inspectors"), Money(s.goodsSeized), 20f);
        KeyValueRow(b, T("ui_run_summary_inspector_bribes", "Bribes Paid to Inspectors"), Money(s.inspectorBribes), 20f);
        KeyValueRow(b, LocHelper.GetLocalizedMechanic("mech_afterhour_event_burglary_title"), Money(s.burglaryLosses), 20f);
        KeyValueRow(b, T("ui_run_summary_wanted_caught", "Wanted Criminals Caught"), T("ui_run_summary_x_of_y", "{0} of {1}", wanted, StoreClientListWanted.POSTER_IDS.Count), 20f);
        KeyValueRow(b, T("ui_run_summary_wrongful_reports", "Wrongful Reports"), Number(s.wrongfulReports), 20f);
        KeyValueRow(b, T("ui_run_summary_augs_shot", "Augs Shot"), Number(s.augsShot), 20f);
        b.End();

        b.End();
    }

    /// <summary>
    /// Adds a label, turning a null text into an empty one. When a role is given, the font role is
    /// applied before size, colour and style. Auto sizing is switched off so the given size holds,
    /// and raycasts are disabled so labels never catch clicks. The element is returned so callers
    /// can adjust it further, and a caller that wants auto sizing must turn it on after this call.
    /// </summary>
    private static CustomUIElement Label(CustomUIBuilder b, string text, float size, Color color, bool bold = false, FontLoader.FontRole? role = null, bool wrap = true)
    {
        b.AddLabel(text ?? "");

        CustomUIElement element = b.Last;
        TextMeshProUGUI t = element.text;
        if (t != null)
        {
            if (role.HasValue) SetFontRole(t, role.Value);

            t.enableAutoSizing = false;
            t.fontSize = size;
            t.color = color;
            t.fontStyle = bold ? FontStyles.Bold : FontStyles.Normal;
            t.enableWordWrapping = wrap;
            t.raycastTarget = false;
        }

        return element;
    }

    /// <summary>
    /// Every section heading uses the same bold, non-wrapping 22-size cream style.
    /// </summary>
    private static void SectionTitle(CustomUIBuilder b, string text)
    {
        Label(b, text, 22f, CREAM, bold: true, wrap: false);
    }

    /// <summary>
    /// A fixed STAT_W × STAT_H panel with a small grey caption above a large value, so four panels
    /// fill one content row.
    /// </summary>
    private static void StatPanel(CustomUIBuilder b, string label, string value, Color valueColor)
    {
        b.BeginPanel(STAT_W, STAT_H, TextAnchor.MiddleLeft, 10f, 2f);
        ExpandChildrenWidth(b.CurrentContainer);
        SetPadding(b.CurrentContainer, 18, 8);
        Label(b, label, 16f, GREY, wrap: false);
        Label(b, value, 28f, valueColor, bold: true, wrap: false);
        b.End();
    }

    /// <summary>
    /// Opens a padded panel with its children stretched to full width. The caller must close it
    /// with b.End().
    /// </summary>
    private static void BeginBox(CustomUIBuilder b, float width)
    {
        b.BeginPanel(width, -1f, TextAnchor.UpperLeft, 18f, 10f);
        ExpandChildrenWidth(b.CurrentContainer);
        SetPadding(b.CurrentContainer, 24, 18);
    }

    /// <summary>
    /// A fixed-width column with a grey caption, a large value and, only when note is not empty, a
    /// small note underneath.
    /// </summary>
    private static void Cell(CustomUIBuilder b, float width, string label, string value, Color valueColor, string note = null)
    {
        b.BeginColumn(2f, TextAnchor.UpperLeft);
        FixedWidth(b.CurrentContainer, width);
        ExpandChildrenWidth(b.CurrentContainer);
        Label(b, label, 16f, GREY);
        Label(b, value, 26f, valueColor, bold: true, wrap: false);
        if (!string.IsNullOrEmpty(note))
            Label(b, note, 16f, GREY);
        b.End();
    }

    /// <summary>
    /// A caption-and-value column with the same THIRD_W width as the highlight columns.
    /// </summary>
    private static void Fact(CustomUIBuilder b, string label, string value)
    {
        b.BeginColumn(2f, TextAnchor.UpperLeft);
        FixedWidth(b.CurrentContainer, THIRD_W);
        ExpandChildrenWidth(b.CurrentContainer);
        Label(b, label, 16f, TEAL);
        Label(b, value, 20f, GREY);
        b.End();
    }

    /// <summary>
    /// The flexible space pushes the value to the right edge of the row. The key is cream when bold
    /// and grey otherwise.
    /// </summary>
    private static void KeyValueRow(CustomUIBuilder b, string key, string value, float size, bool bold = false)
    {
        b.BeginRow(16f, TextAnchor.MiddleLeft);
        Label(b, key, size, bold ? CREAM : GREY, bold: bold, wrap: false);
        b.AddFlexibleSpace();
        Label(b, value, size, CREAM, bold: bold, wrap: false);
        b.End();
    }

    /// <summary>
    /// Draws a bar chart with one bar per day, or per bucket of days for long series, scaled to
    /// CHART_H. The highest bar is drawn in gold. Day labels for the first and last day sit under
    /// the chart.
    /// </summary>
    private static void Chart(CustomUIBuilder b, string title, List<int> series, int startDay, Color barColor)
    {
        if (series == null || series.Count == 0 || startDay < 0)
            return;

        b.BeginColumn(6f, TextAnchor.UpperLeft);
        ExpandChildrenWidth(b.CurrentContainer);
        SectionTitle(b, title);

        List<int> bars = series;
        // For long series, each bar is the maximum of a bucket of step days. For example, 400 days
        // give step = ceil(400 / 150) = 3 and 134 bars, the last covering only one day.
        if (series.Count > MAX_BARS)
        {
            int step = Mathf.CeilToInt(series.Count / (float)MAX_BARS);
            bars = new List<int>();
            for (int i = 0; i < series.Count; i += step)
                bars.Add(series.Skip(i).Take(step).Max());
        }

        int n = bars.Count;
        // Bar gaps shrink as bars multiply. For example, 134 bars use a gap of 1, and each bar is
        // floor((1200 - 133) / 134) = 7 wide, never less than 1.
        float gap = n > 90 ? 1f : (n > 45 ? 2f : 3f);
        float barW = Mathf.Max(1f, Mathf.Floor((CONTENT_W - (n - 1) * gap) / n));

        // The maximum is at least 1, so an all-zero or all-negative series still divides safely.
        // The first bar holding the maximum is the one drawn in gold.
        float max = Mathf.Max(1, bars.Max());
        int highIndex = bars.IndexOf(bars.Max());

        b.BeginRow(gap, TextAnchor.LowerLeft);
        RectTransform bars_ = b.CurrentContainer;
        FixedHeight(bars_, CHART_H);
        for (int i = 0; i < n; i++)
        {
            // Negative values are drawn like zero, and every bar is at least 2 high so empty days
            // stay visible.
            float barH = Mathf.Max(2f, Mathf.Round(Mathf.Max(0, bars[i]) / max * CHART_H));
            NewBlock(bars_, barW, barH, i == highIndex ? GOLD : barColor);
        }
        b.End();

        b.AddSeparator();

        // The last day comes from the original series length, not the bar count, so it is still
        // correct after bucketing.
        int lastDay = startDay + series.Count - 1;
        b.BeginRow(8f, TextAnchor.MiddleLeft);
        Label(b, LocHelper.GetLocalizedMechanic("mech_day_label", startDay), 16f, GREY, wrap: false);
        b.AddFlexibleSpace();
        Label(b, LocHelper.GetLocalizedMechanic("mech_day_label", lastDay), 16f, GREY, wrap: false);
        b.End();
        b.End();
    }

    /// <summary>
    /// One slice of a segmented bar. display holds the value already formatted, either as money or
    /// as a plain number.
    /// </summary>
    private struct Segment
    {
        public string name;
        public int value;
        public string display;
        public Color color;
    }

    /// <summary>
    /// Values of zero or below are dropped, so callers can pass every category without checking it
    /// first.
    /// </summary>
    private static void AddSegment(List<Segment> segments, string name, int value, Color color, bool money)
    {
        if (value <= 0)
            return;

        segments.Add(new Segment { name = name, value = value, color = color, display = money ? Money(value) : Number(value) });
    }

    // One block per category, not one per unit.
    private static void SegmentBar(CustomUIBuilder b, List<Segment> segments)
    {
        // Block widths share CONTENT_W minus the 2-unit gaps between blocks. The legend below
        // lists the same segments three per row.
        int total = segments.Sum(delegate(Segment seg) { return seg.value; });
        if (total <= 0)
            return;

        b.BeginRow(2f, TextAnchor.MiddleLeft);
        RectTransform bar = b.CurrentContainer;
        FixedHeight(bar, 28f);

        float width = CONTENT_W - (segments.Count - 1) * 2f;
        float usedWidth = 0f;
        for (int i = 0; i < segments.Count; i++)
        {
            // Each block gets its rounded share, at least 2, and the last block takes whatever
            // width is left so the bar ends flush. For example, with two segments of 2 and 1, the
            // width is 1198, the first block is round(798.7) = 799 and the last is 399.
            float w = i == segments.Count - 1 ? width - usedWidth : Mathf.Max(2f, Mathf.Round(width * segments[i].value / total));
            w = Mathf.Max(1f, w);
            usedWidth += w;
            NewBlock(bar, w, 28f, segments[i].color);
        }
        b.End();

        for (int i = 0; i < segments.Count; i += 3)
        {
            b.BeginRow(COLUMN_GAP, TextAnchor.MiddleLeft);
            for (int j = i; j < Mathf.Min(i + 3, segments.Count); j++)
            {
                b.BeginRow(10f, TextAnchor.MiddleLeft);
                FixedWidth(b.CurrentContainer, THIRD_W);
                // The legend swatch is a GAP × GAP square in the segment's colour.
                NewBlock(b.CurrentContainer, GAP, GAP, segments[j].color);
                Label(b, segments[j].name, 18f, GREY, wrap: false);
                b.AddFlexibleSpace();
                Label(b, segments[j].display, 18f, CREAM, wrap: false);
                b.End();
            }
            b.End();
        }
    }

    /// <summary>
    /// A 64 × 72 slot. It gets the perks frame's slot background when the frame is available, and
    /// the perk icon tinted by perk type, fitted into 64 × 64.
    /// </summary>
    private static void AddPerkSlot(RectTransform parent, StartingPerk perk)
    {
        RectTransform slot = NewRect(parent, "perk_slot");
        LayoutElement slotLayout = slot.gameObject.AddComponent<LayoutElement>();
        slotLayout.minWidth = slotLayout.preferredWidth = 64f;
        slotLayout.minHeight = slotLayout.preferredHeight = 72f;
        slotLayout.flexibleWidth = 0f;

        NewGamePerksFrame frame = PerksFrame();
        if (frame != null && frame.perkSlotNormal != null)
        {
            Image bg = slot.gameObject.AddComponent<Image>();
            bg.sprite = frame.perkSlotNormal;
            bg.raycastTarget = false;
        }

        Sprite icon = ResolvePerkIcon(perk);
        if (icon != null)
        {
            Image img = NewImage(slot, "icon", icon, NewGameStyle.PerkColor(perk.type));
            NewGameUIElements.FitPixelArt(img, 0f, 0f, 64f, 64f);
        }
    }

    private static Sprite ResolvePerkIcon(StartingPerk perk)
    {
        return StartingPerkIconLoader.GetIcon(perk);
    }

    private static void AddScenarioIcon(RectTransform parent, Sprite icon)
    {
        if (icon == null)
            return;

        // Scaling by a whole factor keeps every source pixel the same size on screen. For example,
        // a 24 × 20 icon gives floor(76 / 24) = 3 and is shown at 72 × 60.
        float size = Mathf.Max(icon.rect.width, icon.rect.height);
        int scale = Mathf.Max(1, Mathf.FloorToInt(SCENARIO_ICON_SIZE / size));
        float width = icon.rect.width * scale;
        float height = icon.rect.height * scale;

        RectTransform slot = NewRect(parent, "scenario_icon");
        LayoutElement slotLayout = slot.gameObject.AddComponent<LayoutElement>();
        slotLayout.minWidth = slotLayout.preferredWidth = width;
        slotLayout.minHeight = slotLayout.preferredHeight = height;
        slotLayout.flexibleWidth = 0f;

        // The disc sits behind the icon and fills the same rect. When no disc could be made, a
        // plain teal image is used instead.
        Sprite disc = GetDiscSprite(icon);
        Image bubble = NewImage(slot, "disc", disc, disc != null ? Color.white : TEAL);
        Stretch(bubble.rectTransform);

        Image img = NewImage(slot, "icon", icon, Color.white);
        Stretch(img.rectTransform);
    }

    /// <summary>
    /// Tries the icon sources in a fixed order: the icon provider by scenario id, then the
    /// scenario's iconKey in the specialization frame, then the manager's sprites, and finally
    /// "icons_" plus the id in the frame. A null scenario gives no icon.
    /// </summary>
    private static Sprite ResolveScenarioIcon(StartingScenario scenario)
    {
        if (scenario == null)
            return null;

        Sprite icon = IconProvider.Instance != null ? IconProvider.Instance.GetIcon(scenario.id) : null;
        NewGameSpecializationFrame frame = CustomUIManager.Instance.newGameSpecializationPrefab != null
            ? CustomUIManager.Instance.newGameSpecializationPrefab.GetComponent<NewGameSpecializationFrame>()
            : null;
        if (icon == null && !String.IsNullOrEmpty(scenario.iconKey))
        {
            if (frame != null) icon = frame.FindIcon(scenario.iconKey);
            if (icon == null) icon = CustomUIManager.Instance.GetSprite(scenario.iconKey, true);
        }
        if (icon == null && frame != null)
            icon = frame.FindIcon("icons_" + scenario.id);

        return icon;
    }

    private static Sprite GetDiscSprite(Sprite icon)
    {
        Sprite cached;
        // A cached null is not returned, so a sprite whose disc failed or came out empty is tried
        // again on the next call.
        if (discCache.TryGetValue(icon, out cached) && cached != null)
            return cached;

        Sprite disc = null;
        try
        {
            disc = BuildDiscSprite(icon, TEAL);
        }
        catch (Exception e)
        {
            Debug.LogWarning("[RunSummary] Could not build the scenario icon's disc, using a square: " + e.Message);
        }

        // The result is stored even when it is null. The caller then falls back to a plain teal
        // image.
        discCache[icon] = disc;
        return disc;
    }

    /// <summary>
    /// Builds a sprite the size of the icon's texture region. Transparent pixels cut off from the
    /// region's border by the art's opaque pixels are painted with fill, and everything else is
    /// left clear. Returns null for an empty region or when nothing is enclosed.
    /// </summary>
    private static Sprite BuildDiscSprite(Sprite icon, Color fill)
    {
        Rect region = icon.textureRect;
        int x = Mathf.RoundToInt(region.x);
        int y = Mathf.RoundToInt(region.y);
        int w = Mathf.RoundToInt(region.width);
        int h = Mathf.RoundToInt(region.height);
        if (w <= 0 || h <= 0)
            return null;

        // `Sprite.texture.GetPixels32` refuses unless the texture is declared
        // readable. Blitting through a temporary render target reads the pixels
        // back regardless.
        Texture2D source = icon.texture;
        // The temporary target has the full texture's size, so the sprite's textureRect
        // coordinates can be used on it unchanged. The finally block restores the previously
        // active render target and releases the temporary one even if reading fails.
        RenderTexture temp = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGB32);
        RenderTexture previous = RenderTexture.active;
        Color32[] pixels;
        try
        {
            Graphics.Blit(source, temp);
            RenderTexture.active = temp;

            // ReadPixels copies the icon's region from the active render target into the corner of
            // a region-sized texture. The copy is destroyed once its pixels have been taken.
            Texture2D copy = new Texture2D(w, h, TextureFormat.RGBA32, false);
            copy.ReadPixels(new Rect(x, y, w, h), 0, 0);
            copy.Apply();
            pixels = copy.GetPixels32();
            UnityEngine.Object.Destroy(copy);
        }
        finally
        {
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(temp);
        }

        // Marks every transparent pixel (alpha below 128) reachable from the border. seed ignores
        // opaque or already-marked pixels, so each pixel is queued at most once.
        bool[] outside = new bool[w * h];
        Queue<int> queue = new Queue<int>();
        Action<int, int> seed = delegate(int sx, int sy)
        {
            int index = sy * w + sx;
            if (outside[index] || pixels[index].a >= 128)
                return;
            outside[index] = true;
            queue.Enqueue(index);
        };
        // All four edges of the region are used as starting points.
        for (int sx = 0; sx < w; sx++) { seed(sx, 0); seed(sx, h - 1); }
        for (int sy = 0; sy < h; sy++) { seed(0, sy); seed(w - 1, sy); }

        // Spreads through the four direct neighbours only. A transparent area that touches the
        // outside only diagonally therefore still counts as enclosed.
        while (queue.Count > 0)
        {
            int index = queue.Dequeue();
            int px = index % w;
            int py = index / w;
            if (px > 0) seed(px - 1, py);
            if (px < w - 1) seed(px + 1, py);
            if (py > 0) seed(px, py - 1);
            if (py < h - 1) seed(px, py + 1);
        }

        // Only the transparent pixels enclosed by the art get the fill colour.
        Color32 filled = fill;
        Color32 cleared = new Color32(0, 0, 0, 0);
        Color32[] discPixels = new Color32[w * h];
        bool any = false;
        for (int i = 0; i < discPixels.Length; i++)
        {
            // A pixel is filled only if it is transparent and the flood from the border never
            // reached it, such as the hollow inside a ring of opaque pixels.
            bool enclosed = pixels[i].a < 128 && !outside[i];
            discPixels[i] = enclosed ? filled : cleared;
            any |= enclosed;
        }
        // An icon with no enclosed area gets no disc, and the caller falls back to a plain teal
        // image.
        if (!any)
            return null;

        Texture2D result = new Texture2D(w, h, TextureFormat.RGBA32, false);
        result.filterMode = FilterMode.Point;
        result.wrapMode = TextureWrapMode.Clamp;
        result.SetPixels32(discPixels);
        result.Apply();

        // Point filtering and clamping keep the pixel edges sharp. The pivot is centred, and the
        // sprite covers the whole generated texture.
        return Sprite.Create(result, new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 100f);
    }

    /// <summary>
    /// Looks up a UI key, falls back to the given English text, and fills in the placeholders from
    /// args.
    /// </summary>
    private static string T(string key, string english, params object[] args)
    {
        return LocHelper.GetLocalizedUIOrDefault(key, english, args);
    }

    private static string Money(long value)
    {
        // Thousands are grouped with invariant formatting, then the credit icon is appended. For
        // example, 1234567 becomes "1,234,567" followed by the icon.
        return value.ToString("N0", CultureInfo.InvariantCulture) + GeneralHelper.CreditIcon(true);
    }

    private static string Number(int value)
    {
        return value.ToString("N0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The last net-worth sample matches the end of the wealth chart. Without samples, the store's
    /// current estimate is used.
    /// </summary>
    private static int FinalNetWorth(PlayerStore store, RunStats s)
    {
        if (s.netWorthByDay != null && s.netWorthByDay.Count > 0)
            return s.netWorthByDay[s.netWorthByDay.Count - 1];

        return store.GetTotalEstimatedValue();
    }

    /// <summary>
    /// Returns 0 when there is no afterhour state, no entry for the id, or a null entry.
    /// </summary>
    private static int Visits(PlayerStore store, string locationId)
    {
        AfterhourLocationState state;
        return store.afterhourState != null
            && store.afterhourState.TryGetValue(locationId, out state)
            && state != null
            ? state.visits
            : 0;
    }

    private static string LocationTitle(string locationId)
    {
        AfterhourLocation location = AfterhourLocation.Get(locationId);
        return location != null ? location.GetTitle() : locationId;
    }

    /// <summary>
    /// Reads the component from the prefab asset itself, without instantiating it.
    /// </summary>
    private static NewGamePerksFrame PerksFrame()
    {
        GameObject prefab = CustomUIManager.Instance != null ? CustomUIManager.Instance.newGamePerksPrefab : null;
        return prefab != null ? prefab.GetComponent<NewGamePerksFrame>() : null;
    }

    /// <summary>
    /// Updates the localizer's role as well as the font, so both agree on the role. The font comes
    /// from the loader for the selected locale. For Lubrifont only, the perks frame's font is the
    /// fallback. If no font is found, the label keeps its current font.
    /// </summary>
    private static void SetFontRole(TextMeshProUGUI text, FontLoader.FontRole role)
    {
        TMPLocalizer localizer = text.GetComponent<TMPLocalizer>();
        if (localizer != null)
            localizer.fontRole = role;

        TMP_FontAsset font = null;
        if (FontLoader.Instance != null && LocalizationSettings.SelectedLocale != null)
            font = FontLoader.Instance.GetFontByRole(role, LocalizationSettings.SelectedLocale);

        if (font == null && role == FontLoader.FontRole.Lubrifont)
        {
            NewGamePerksFrame perksFrame = PerksFrame();
            if (perksFrame != null) font = perksFrame.fontLubrifont;
        }

        if (font != null)
            text.font = font;
    }

    private static RectTransform NewRect(Transform parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays is false, so the new rect takes its layout from the parent rather
        // than keeping a world position.
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    private static Image NewImage(Transform parent, string name, Sprite sprite, Color color)
    {
        Image img = NewRect(parent, name).gameObject.AddComponent<Image>();
        img.sprite = sprite;
        img.color = color;
        img.type = Image.Type.Simple;
        img.preserveAspect = false;
        img.raycastTarget = false;
        return img;
    }

    /// <summary>
    /// A plain coloured image with a fixed minimum and preferred size and no flexibility, so layout
    /// groups keep it exactly width × height. It is used for chart bars, bar segments and legend
    /// swatches.
    /// </summary>
    private static Image NewBlock(RectTransform parent, float width, float height, Color color)
    {
        Image block = NewImage(parent, "block", null, color);
        LayoutElement layout = block.gameObject.AddComponent<LayoutElement>();
        layout.minWidth = layout.preferredWidth = width;
        layout.minHeight = layout.preferredHeight = height;
        layout.flexibleWidth = 0f;
        layout.flexibleHeight = 0f;
        return block;
    }

    /// <summary>
    /// Anchors the rect to its parent's corners with zero offsets, so it fills the parent.
    /// </summary>
    private static void Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Reuses an existing LayoutElement if there is one, so sizes set earlier on it are kept.
    /// </summary>
    private static void Flexible(RectTransform rect)
    {
        LayoutElement layout = rect.GetComponent<LayoutElement>();
        if (layout == null)
            layout = rect.gameObject.AddComponent<LayoutElement>();
        layout.flexibleWidth = 1f;
    }

    /// <summary>
    /// Minimum and preferred width are both set and flexible width is zeroed, so the rect neither
    /// shrinks nor grows in a row.
    /// </summary>
    private static void FixedWidth(RectTransform rect, float width)
    {
        LayoutElement layout = rect.GetComponent<LayoutElement>();
        if (layout == null)
            layout = rect.gameObject.AddComponent<LayoutElement>();
        layout.minWidth = width;
        layout.preferredWidth = width;
        layout.flexibleWidth = 0f;
    }

    private static void FixedHeight(RectTransform rect, float height)
    {
        LayoutElement layout = rect.GetComponent<LayoutElement>();
        if (layout == null)
            layout = rect.gameObject.AddComponent<LayoutElement>();
        layout.minHeight = height;
        layout.preferredHeight = height;
        layout.flexibleHeight = 0f;
    }

    /// <summary>
    /// Does nothing when the rect has no horizontal or vertical layout group.
    /// </summary>
    private static void ExpandChildrenWidth(RectTransform rect)
    {
        HorizontalOrVerticalLayoutGroup layout = rect.GetComponent<HorizontalOrVerticalLayoutGroup>();
        if (layout != null)
            layout.childForceExpandWidth = true;
    }

    /// <summary>
    /// Applies the same padding on left and right, and on top and bottom. Does nothing when the
    /// rect has no layout group.
    /// </summary>
    private static void SetPadding(RectTransform rect, int horizontal, int vertical)
    {
        LayoutGroup layout = rect.GetComponent<LayoutGroup>();
        if (layout != null)
            layout.padding = new RectOffset(horizontal, horizontal, vertical, vertical);
    }
}
