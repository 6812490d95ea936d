/*
 * Drives a static screen for picking a starting scenario in a new game. Open builds a window from
 * the CustomUIManager prefab, wires its buttons, loads the visible scenarios, selects the one
 * matching NewGameData, builds a strip page of up to ten slots and fills the detail panel. Slot
 * clicks change the shared selected index and then call RefreshStrip and ShowScenario, arrow
 * clicks rebuild the strip for a new page, and Continue passes the selection to
 * MainMenuUIController. OnWindowClosed clears window, frame and slots, but scenarios, selected and
 * page remain until the next fresh Open.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class NewGameSpecializationUI
{
    public const string WINDOW_ID = "new_game_specialization";

    private static CustomUIWindow window;
    private static NewGameSpecializationFrame frame;
    /// <summary>
    /// Replaced on each fresh Open; slot ids and SlotView.index are positions in this list, not
    /// scenario ids.
    /// </summary>
    private static List<StartingScenario> scenarios = new List<StartingScenario>();
    /// <summary>
    /// Index into scenarios. It is set to 0 even when the list is empty, and Selected then returns
    /// null because the index is out of range.
    /// </summary>
    private static int selected;
    /// <summary>
    /// Zero-based page of ten slots each.
    /// </summary>
    private static int page;
    /// <summary>
    /// Kept so that RefreshContinueLook gets the hover state both on hover events and when
    /// ShowScenario changes the button's interactable state.
    /// </summary>
    private static bool continueHovered;

    private static readonly List<SlotView> slots = new List<SlotView>();

    /// <summary>
    /// Pairs a scenario index with its slot frame image, so RefreshStrip can swap sprites without
    /// rebuilding the strip.
    /// </summary>
    private class SlotView
    {
        public int index;
        public Image frameImage;
    }

    public static bool IsOpen => window != null && window.IsAlive && window.IsVisible;

    public static StartingScenario Selected
    {
        get
        {
            if (window == null || selected < 0 || selected >= scenarios.Count)
            {
                return null;
            }
            return scenarios[selected];
        }
    }

    public static void Open()
    {
        // Reopening a live window does not reload scenarios or rebuild the strip. It only
        // re-highlights the slots and redraws the details.
        if (window != null && window.IsAlive)
        {
            window.Show();
            RefreshStrip();
            ShowScenario();
            return;
        }

        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[NewGameSpecializationUI] No CustomUIManager in the scene, cannot open the new game screen");
            return;
        }

        if (CustomUIManager.Instance.newGameSpecializationPrefab == null)
        {
            Debug.LogError("[NewGameSpecializationUI] CustomUIManager.newGameSpecializationPrefab is not assigned. Run Build > Generate New Game Specialization UI Prefab in the menu scene.");
            return;
        }

        // The OnClose handler resets the static references whenever the window is closed.
        window = CustomUIManager.Instance.CreateWindow(WINDOW_ID, null, "menu", CustomUIManager.Instance.newGameSpecializationPrefab, CustomUIManager.Style.Auto)
            .SetCloseOnEscape(true)
            .OnClose(OnWindowClosed)
            .GetWindow();

        // Every later step reads frame, so without it the fresh window is closed again.
        frame = window.root != null ? window.root.GetComponent<NewGameSpecializationFrame>() : null;
        if (frame == null)
        {
            Debug.LogError("[NewGameSpecializationUI] newGameSpecializationPrefab has no NewGameSpecializationFrame on its root; regenerate it");
            window.Close();
            return;
        }

        frame.headerTitle.text = LocHelper.GetLocalizedMainMenu("new_specialization");
        frame.startWithLabel.text = LocHelper.GetLocalizedMainMenu("new_start_with");
        frame.continueLabel.text = LocHelper.GetLocalizedMainMenu("new_continue");

        frame.backButton.onClick.AddListener(NewGameUIElements.PlayClick);
        // The prev, next and continue listeners are cleared before adding, so each click runs one
        // handler. The back button only gains the click sound here.
        frame.prevButton.onClick.RemoveAllListeners();
        frame.prevButton.onClick.AddListener(() => TurnPage(-1));
        frame.nextButton.onClick.RemoveAllListeners();
        frame.nextButton.onClick.AddListener(() => TurnPage(1));
        frame.continueButton.onClick.RemoveAllListeners();
        frame.continueButton.onClick.AddListener(OnContinueClicked);

        // Hover on Continue comes through a WildNetworkSlot, which is added if the prefab lacks
        // one.
        WildNetworkSlot continueSlot = frame.continueButton.GetComponent<WildNetworkSlot>();
        if (continueSlot == null)
        {
            continueSlot = frame.continueButton.gameObject.AddComponent<WildNetworkSlot>();
        }
        continueSlot.id = "continue";
        continueSlot.onHover = (_, entering) =>
        {
            continueHovered = entering;
            NewGameUIElements.RefreshContinueLook(frame, continueHovered);
        };

        scenarios = StartingScenario.GetVisible();
        // If no current selection is found (-1), the first scenario is used.
        selected = IndexOfCurrentSelection();
        if (selected < 0)
        {
            selected = 0;
        }
        // The opening page holds the selection. For example, selected 23 gives page 2, which shows
        // indices 20 to 29.
        page = scenarios.Count > 0 ? selected / 10 : 0;
        continueHovered = false;

        BuildStrip();
        ShowScenario();
        window.Show();
    }

    public static void Hide()
    {
        if (window != null && window.IsAlive)
        {
            window.Hide();
        }
    }

    /// <summary>
    /// For a live window the reset is left to OnWindowClosed. Otherwise the references are cleared
    /// here directly.
    /// </summary>
    public static void Close()
    {
        if (window != null && window.IsAlive)
        {
            window.Close();
            return;
        }

        window = null;
        frame = null;
        slots.Clear();
    }

    private static void OnWindowClosed()
    {
        window = null;
        frame = null;
        slots.Clear();
    }

    /// <summary>
    /// Resolves NewGameData's start type and scenario id to one id, then finds it among the visible
    /// scenarios. Returns -1 when there is no data, the id is empty, or the id is not in the list.
    /// </summary>
    private static int IndexOfCurrentSelection()
    {
        if (NewGameData.Instance == null)
        {
            return -1;
        }
        string id = StartingScenario.ResolveId(NewGameData.Instance.startType, NewGameData.Instance.startScenarioId);
        if (string.IsNullOrEmpty(id))
        {
            return -1;
        }
        return scenarios.FindIndex(s => s.id == id);
    }

    private static void TurnPage(int direction)
    {
        int pages = PageCount();
        // With zero scenarios PageCount is 0, so the upper bound is 0. At either edge the method
        // returns with no sound and no rebuild.
        int newPage = Mathf.Clamp(page + direction, 0, Mathf.Max(0, pages - 1));
        if (newPage == page)
        {
            return;
        }
        page = newPage;
        NewGameUIElements.PlayClick();
        BuildStrip();
    }

    private static int PageCount()
    {
        // Ceiling division: 23 scenarios give (23 + 9) / 10 = 3 pages, and 0 scenarios give 0
        // pages.
        return (scenarios.Count + 10 - 1) / 10;
    }

    private static void BuildStrip()
    {
        NewGameUIElements.ClearChildren(frame.stripSlots);
        slots.Clear();

        int first = page * 10;
        for (int i = 0; i < 10; i++)
        {
            int idx = first + i;
            if (idx >= scenarios.Count)
            {
                break;
            }

            StartingScenario scenario = scenarios[idx];
            // Slots are 64 px wide and 76 px apart, leaving a 12 px gap; slot i = 3 sits at x 228.
            RectTransform slot = NewGameUIElements.NewRect(frame.stripSlots, "slot_" + scenario.id, i * 76f, 0f, 64f, 64f);
            Image frameImage = slot.gameObject.AddComponent<Image>();
            WildNetworkUI.ApplySprite(frameImage, frame.slotNormal, Color.white);
            frameImage.raycastTarget = true;

            Image icon = NewGameUIElements.NewImage(slot, "icon", 13f, 13f, 38f, 38f, ResolveIcon(scenario), Color.white, false);
            NewGameUIElements.FitPixelArt(icon, 0f, 0f, 64f, 38f);

            WildNetworkSlot slotComponent = slot.gameObject.AddComponent<WildNetworkSlot>();
            // The id holds the absolute list index as text, which OnSlotClicked parses back.
            slotComponent.id = idx.ToString();
            slotComponent.onClick = OnSlotClicked;

            slots.Add(new SlotView { index = idx, frameImage = frameImage });
        }

        // Slots start with the normal sprite; this call marks the selected one and sets both
        // arrows.
        RefreshStrip();
    }

    private static void RefreshStrip()
    {
        foreach (SlotView slot in slots)
        {
            if (slot.frameImage != null)
            {
                // Only the current page has SlotViews, so a selection on another page shows no
                // highlight.
                slot.frameImage.sprite = slot.index == selected ? frame.slotSelected : frame.slotNormal;
            }
        }

        NewGameUIElements.SetArrow(frame.prevButton, frame.prevImage, page > 0);
        // For example, with 3 pages the next arrow is off on page 2, because 3 < 3 is false.
        NewGameUIElements.SetArrow(frame.nextButton, frame.nextImage, page + 1 < PageCount());
    }

    private static void OnSlotClicked(string id)
    {
        // Ignores unparsable ids and indices no longer inside the list.
        if (!int.TryParse(id, out int idx) || idx < 0 || idx >= scenarios.Count)
        {
            return;
        }
        NewGameUIElements.PlayClick();
        selected = idx;
        RefreshStrip();
        ShowScenario();
    }

    private static Sprite ResolveIcon(StartingScenario scenario)
    {
        // Tries in order: the IconProvider by scenario id, then iconKey in the frame and then in
        // CustomUIManager, then "icons_" plus the id, then the apprentice icon. The result can
        // still be null if every lookup fails.
        Sprite sprite = IconProvider.Instance != null ? IconProvider.Instance.GetIcon(scenario.id) : null;
        if (sprite == null && !string.IsNullOrEmpty(scenario.iconKey))
        {
            sprite = frame.FindIcon(scenario.iconKey);
            if (sprite == null && CustomUIManager.Instance != null)
            {
                sprite = CustomUIManager.Instance.GetSprite(scenario.iconKey);
            }
        }
        if (sprite == null)
        {
            sprite = frame.FindIcon("icons_" + scenario.id);
        }
        if (sprite == null)
        {
            sprite = frame.FindIcon("icons_apprentice");
        }
        return sprite;
    }

    private static void ShowScenario()
    {
        StartingScenario scenario = Selected;
        // Bullets are cleared before either branch, so an empty selection shows no rows.
        NewGameUIElements.ClearChildren(frame.bulletsHost);

        if (scenario == null)
        {
            frame.title.text = "";
            frame.tag.text = "";
            frame.description.text = "";
            frame.warning.text = "";
            frame.continueButton.interactable = false;
            NewGameUIElements.RefreshContinueLook(frame, continueHovered);
            return;
        }

        frame.title.text = scenario.GetTitle();
        frame.tag.text = scenario.GetTag();
        frame.tag.color = NewGameStyle.TagColor(scenario.tagTone);
        frame.description.text = scenario.GetDescription();

        // Rows are 35 px tall and 39 px apart, so the third line sits at y 78.
        float bulletY = 0f;
        foreach (string line in scenario.GetStartWith())
        {
            BuildBulletRow(line, bulletY);
            bulletY += 39f;
        }

        // One warning at a time, the most on point one wins.
        string warning = "";
        // Only scenarios unavailable in this build use the danger color; the other warnings keep
        // the default.
        Color warningColor = NewGameStyle.WARNING;
        if (!scenario.IsAvailableInBuild())
        {
            warning = LocHelper.GetLocalizedMainMenu("main_demo_notice");
            warningColor = NewGameStyle.WARNING_DANGER;
        }
        else if (NewGameData.Instance != null && NewGameData.Instance.isShowcase && scenario.startType != NewGameData.StartType.APPRENTICE)
        {
            warning = LocHelper.GetLocalizedNewGame("wip");
        }
        else if (scenario.skipIntro)
        {
            warning = LocHelper.GetLocalizedMainMenu("new_intro_unavailable");
        }
        frame.warning.text = warning;
        frame.warning.color = warningColor;

        // OnContinueClicked checks CanStart again, so the button state alone does not start a
        // scenario.
        frame.continueButton.interactable = scenario.CanStart();
        NewGameUIElements.RefreshContinueLook(frame, continueHovered);
    }

    private static void BuildBulletRow(string line, float y)
    {
        // The 4 px bullet at y 15 is centred in the 35 px row, and the text runs from x 16 for 886
        // px to end at the 902 px row edge.
        RectTransform row = NewGameUIElements.NewRect(frame.bulletsHost, "row", 0f, y, 902f, 35f);
        NewGameUIElements.NewImage(row, "bullet", 0f, 15f, 4f, 4f, null, NewGameStyle.BULLET, false);
        TextMeshProUGUI text = NewGameUIElements.NewText(frame, row, "text", 16f, 0f, 886f, 35f, FontLoader.FontRole.Noto_Sans_Normal, 24f, NewGameStyle.BULLET_TEXT, TextAlignmentOptions.Left, false);
        text.text = line;
        // Called after the text is assigned, so sizing works on the final line.
        WildNetworkUI.AutoSize(text, 14f);
    }

    private static void OnContinueClicked()
    {
        StartingScenario scenario = Selected;
        if (scenario == null || !scenario.CanStart())
        {
            return;
        }
        // Without a main menu controller the click does nothing.
        if (MainMenuUIController.Instance == null)
        {
            return;
        }
        MainMenuUIController.Instance.OnScenarioContinue(scenario);
    }
}
