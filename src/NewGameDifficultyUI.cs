/*
 * Static controller for the new-game difficulty screen. It opens a window from a prefab, shows
 * difficulties as clickable plates three to a page, and keeps the skip-intro and endless
 * checkboxes in step with NewGameData. Open either reshows a living window or builds a new one: it
 * wires the buttons, reads the current choices from NewGameData, and lays out the plates and
 * options. Plate and checkbox clicks write straight into NewGameData, and Start writes the
 * selection again before closing. Closing clears the cached window, frame and plate views, and
 * reopens the perks screen unless startingGame was set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class NewGameDifficultyUI
{
    public const string WINDOW_ID = "new_game_difficulty";

    /// <summary>
    /// Plates are 288 wide and placed at slot * 306, which leaves an 18-unit gap. Three plates on a
    /// page span 900 units.
    /// </summary>
    private const int PLATES_PER_PAGE = 3;
    private const float PLATE_WIDTH = 288f;
    private const float PLATE_HEIGHT = 643f;
    /// <summary>
    /// Bullets start at x 18 in a 288-wide plate, leaving 22 units free on the right.
    /// </summary>
    private const float BULLETS_WIDTH = 248f;

    private static CustomUIWindow window;
    private static NewGameDifficultyFrame frame;
    /// <summary>
    /// Reloaded from Difficulty.GetAll on each fresh Open; selected and page both index into this
    /// list.
    /// </summary>
    private static List<Difficulty> difficulties = new();
    /// <summary>
    /// Holds views only for the plates on the current page. The list is rebuilt on each page turn
    /// and cleared when the window closes.
    /// </summary>
    private static readonly List<PlateView> plates = new();
    private static int selected;
    private static int page;

    /// <summary>
    /// Set while a run is being started, so the closing window does not go back to Perks.
    /// </summary>
    private static bool startingGame;

    /// <summary>
    /// continueHovered tracks the pointer over Start for RefreshContinueLook. skipIntroForced is
    /// set when the starting scenario requires skipping the intro, which locks that checkbox on.
    /// </summary>
    private static bool continueHovered;
    private static bool skipIntroForced;

    /// <summary>
    /// Selected is null when there is no window or selected is out of range. For example, an empty
    /// difficulty list leaves selected at 0 with Count 0.
    /// </summary>
    public static bool IsOpen => window is { IsAlive: true, IsVisible: true };
    public static Difficulty Selected => window == null || selected < 0 || selected >= difficulties.Count ? null : difficulties[selected];

    public static void Open()
    {
        // A living window is only reshown with refreshed checkboxes, keeping its plates, listeners
        // and selection. The first-run confirm callbacks rely on this to return after Hide.
        if (window is { IsAlive: true })
        {
            window.Show();
            RefreshOptions();
            return;
        }

        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[NewGameDifficultyUI] No CustomUIManager in the scene, cannot open the difficulty screen");
            return;
        }

        if (CustomUIManager.Instance.newGameDifficultyPrefab == null)
        {
            Debug.LogError(
                "[NewGameDifficultyUI] CustomUIManager.newGameDifficultyPrefab is not assigned. " +
                "Run Build > Generate New Game Difficulty UI Prefab in the menu scene.");
            return;
        }

        // The OnClose callback clears the static references and decides whether to go back to
        // Perks.
        window = CustomUIManager.Instance
            .CreateWindow(WINDOW_ID, null, "menu", CustomUIManager.Instance.newGameDifficultyPrefab)
            .SetCloseOnEscape()
            .OnClose(OnWindowClosed)
            .GetWindow();
        frame = window.root != null ? window.root.GetComponent<NewGameDifficultyFrame>() : null;
        if (frame == null)
        {
            Debug.LogError("[NewGameDifficultyUI] newGameDifficultyPrefab has no NewGameDifficultyFrame on its root; regenerate it");
            // The window is closed again at once, so no half-wired screen stays up.
            window.Close();
            return;
        }

        // CloseWithoutReturning on a dead window sets startingGame with no close callback to clear
        // it, so the flag is reset here.
        startingGame = false;
        continueHovered = false;
        frame.headerTitle.text = LocHelper.GetLocalizedMainMenu("new_difficulty");
        frame.continueLabel.text = LocHelper.GetLocalizedMainMenu("new_start_game");
        frame.skipIntro.label.text = LocHelper.GetLocalizedMainMenu("new_skip_intro");
        frame.endless.label.text = LocHelper.GetLocalizedMainMenu("new_endless_mode");
        // Unlike the other buttons, back's listeners are not removed first, so only a click sound
        // is added to it.
        frame.backButton.onClick.AddListener(NewGameUIElements.PlayClick);
        // Clearing first keeps each of these buttons at exactly one handler from this class.
        frame.prevButton.onClick.RemoveAllListeners();
        frame.prevButton.onClick.AddListener(() => TurnPage(-1));
        frame.nextButton.onClick.RemoveAllListeners();
        frame.nextButton.onClick.AddListener(() => TurnPage(1));
        frame.continueButton.onClick.RemoveAllListeners();
        frame.continueButton.onClick.AddListener(OnStartClicked);
        // An existing slot on Start is reused, or one is added, so hovering it can drive
        // RefreshContinueLook.
        var continueSlot = frame.continueButton.GetComponent<WildNetworkSlot>();
        if (continueSlot == null) continueSlot = frame.continueButton.gameObject.AddComponent<WildNetworkSlot>();
        continueSlot.id = "start";
        continueSlot.onHover = (_, entering) => { continueHovered = entering; NewGameUIElements.RefreshContinueLook(frame, continueHovered); };
        WireCheckbox(frame.skipIntro, OnSkipIntroClicked, LocHelper.GetLocalizedMainMenu("main_skip_intro_tooltip"));
        WireCheckbox(frame.endless, OnEndlessClicked, LocHelper.GetLocalizedMainMenu("main_endless_mode_tooltip"));

        // The starting scenario is resolved from the start type and scenario id and may force the
        // intro skip. When it does, skipIntro is set true here, and RefreshOptions later makes the
        // checkbox non-interactable.
        var starting = StartingScenario.Get(
            StartingScenario.ResolveId(NewGameData.Instance.startType, NewGameData.Instance.startScenarioId));
        skipIntroForced = starting != null && starting.skipIntro;
        if (skipIntroForced)
            NewGameData.Instance.skipIntro = true;

        difficulties = Difficulty.GetAll();
        // Finds the stored difficulty through ResolveId from its id and hard-mode flag. If that
        // fails it falls back to "normal", and to index 0 if "normal" is missing too.
        selected = difficulties.FindIndex(d => d.id == Difficulty.ResolveId(NewGameData.Instance.difficultyId, NewGameData.Instance.hardMode));
        if (selected < 0)
            selected = Mathf.Max(0, difficulties.FindIndex(d => d.id == "normal"));
        // Opens on the page that holds the selection: selected 4 gives page 1, which shows indices
        // 3 to 5.
        page = difficulties.Count > 0 ? selected / PLATES_PER_PAGE : 0;

        BuildPlates();
        // LayoutOptions must run after the label texts are set above, because it measures their
        // preferred widths.
        LayoutOptions();
        RefreshOptions();
        frame.continueButton.interactable = Selected != null;
        NewGameUIElements.RefreshContinueLook(frame, continueHovered);
        window.Show();
    }

    public static void Hide()
    {
        if (window is { IsAlive: true }) window.Hide();
    }

    /// <summary>
    /// Closing a live window leaves cleanup to OnWindowClosed. If the window is already gone, the
    /// static references are cleared here directly.
    /// </summary>
    public static void Close()
    {
        if (window is { IsAlive: true }) window.Close();
        else
        {
            window = null;
            frame = null;
            plates.Clear();
        }
    }

    /// <summary>
    /// Marks the run as starting so that closing does not fall back to the perks screen.
    /// </summary>
    public static void CloseWithoutReturning()
    {
        startingGame = true;
        Close();
    }

    private static void OnWindowClosed()
    {
        window = null;
        frame = null;
        plates.Clear();
        if (!startingGame)
            NewGamePerksUI.Open(); // Back: the menu behind is now Perks'.
        // Cleared after use, so the next close acts as a plain back again.
        startingGame = false;
    }

    /// <summary>
    /// Ceiling division: 7 difficulties give (7 + 2) / 3 = 3 pages, and 0 difficulties give 0
    /// pages.
    /// </summary>
    private static int PageCount() => (difficulties.Count + PLATES_PER_PAGE - 1) / PLATES_PER_PAGE;

    private static void TurnPage(int direction)
    {
        // Clamps to the valid pages, with the upper bound held at 0 when there are none. At either
        // end the turn does nothing and plays no click.
        var next = Mathf.Clamp(page + direction, 0, Mathf.Max(0, PageCount() - 1));
        if (next == page) return;
        page = next;
        NewGameUIElements.PlayClick();
        BuildPlates();
    }

    private static void BuildPlates()
    {
        // The host is emptied and the views dropped before rebuilding, so plates exist only for
        // the current page.
        NewGameUIElements.ClearChildren(frame.platesHost);
        plates.Clear();
        var firstOnPage = page * PLATES_PER_PAGE;
        for (var slot = 0; slot < PLATES_PER_PAGE; slot++)
        {
            // The last page may be short: with 7 difficulties, page 2 builds one plate and stops.
            var index = firstOnPage + slot;
            if (index >= difficulties.Count)
                break;
            BuildPlate(difficulties[index], index, slot * 306f);
        }

        RefreshPlates();
    }

    private static void BuildPlate(Difficulty difficulty, int index, float x)
    {
        var plate = NewGameUIElements.NewRect(
            frame.platesHost, "plate_" + difficulty.id, x, 0f, PLATE_WIDTH, PLATE_HEIGHT);
        var border = plate.gameObject.AddComponent<Image>();
        WildNetworkUI.ApplySprite(border, frame.frame2Square, NewGameStyle.DIFF_PLATE_BORDER_COLOR);
        border.raycastTarget = true;

        // An icon is used only when the key is set and the manager exists and returns a sprite.
        // Otherwise the plate uses the compact layout.
        var icon = !string.IsNullOrEmpty(difficulty.iconKey) && CustomUIManager.Instance != null
            ? CustomUIManager.Instance.GetSprite(difficulty.iconKey)
            : null;
        var iconless = icon == null;
        // Without art the text starts at the top of the plate: the title moves from 201 to 16 and
        // the bullets from 271 to 104, so the list gets more height.
        var titleY = iconless ? 16f : 201f;
        var subtitleY = iconless ? 52f : 237f;
        var ruleTop = iconless ? 90f : 175f;
        var bulletsTop = iconless ? 104f : 271f;
        if (!iconless)
        {
            var art = NewGameUIElements.NewImage(plate, "image",
                60f, 10f, 164f, 164f, icon, Color.white);
            art.preserveAspect = true;
        }

        NewGameUIElements.NewImage(plate, "rule", 16f, ruleTop, 256f, 2f, null, NewGameStyle.SEPARATOR);

        var title = NewGameUIElements.NewText(frame, plate, "title", 16f, titleY,
            256f, 38f,
            FontLoader.FontRole.Noto_Sans_Normal, 28f, NewGameStyle.DIFF_TITLE,
            TextAlignmentOptions.Center);
        title.fontStyle = FontStyles.UpperCase;
        title.text = difficulty.GetTitle();
        WildNetworkUI.AutoSize(title, 12f);

        var subtitle = NewGameUIElements.NewText(frame, plate, "subtitle", 16f, subtitleY,
            256f, 22f,
            FontLoader.FontRole.Noto_Sans, 16f, NewGameStyle.DIFF_SUBTITLE,
            TextAlignmentOptions.Center);
        subtitle.text = difficulty.GetSubtitle();
        WildNetworkUI.AutoSize(subtitle, 12f);

        // The bullet viewport runs to 16 units above the plate's bottom: 643 - 271 - 16 = 356 high
        // with an icon, and 523 without.
        var bulletsHeight = PLATE_HEIGHT - bulletsTop - 16f;
        var bullets = NewGameUIElements.NewRect(plate, "bullets", 18f, bulletsTop,
            BULLETS_WIDTH, bulletsHeight);
        var bulletsFrame = bullets.gameObject.AddComponent<Image>();
        bulletsFrame.color = Color.clear;
        // The clear image lets the viewport receive pointer events across its whole area,
        // including the gaps between rows.
        bulletsFrame.raycastTarget = true;
        bullets.gameObject.AddComponent<RectMask2D>();
        var list = NewGameUIElements.NewRect(bullets, "content", 0f, 0f, BULLETS_WIDTH, bulletsHeight);
        // Content is anchored to the viewport's top edge and pivoted top-left, so it grows
        // downward as the fitter sets its height to the rows' preferred total.
        list.anchorMin = new Vector2(0f, 1f);
        list.anchorMax = new Vector2(1f, 1f);
        list.pivot = new Vector2(0f, 1f);
        list.anchoredPosition = Vector2.zero;
        list.sizeDelta = new Vector2(0f, bulletsHeight);
        var vertical = list.gameObject.AddComponent<VerticalLayoutGroup>();
        vertical.spacing = 2f;
        vertical.childAlignment = TextAnchor.UpperLeft;
        vertical.childControlWidth = true;
        vertical.childControlHeight = true;
        vertical.childForceExpandWidth = true;
        vertical.childForceExpandHeight = false;
        var fitter = list.gameObject.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        foreach (var line in Difficulty.GetEffectLines(difficulty))
            BuildBulletRow(list, line);
        // Scrolling is vertical and clamped, so a short list stays put and a long one stops at its
        // ends.
        var scroll = bullets.gameObject.AddComponent<ScrollRect>();
        scroll.content = list;
        scroll.viewport = bullets;
        scroll.horizontal = false;
        scroll.vertical = true;
        scroll.movementType = ScrollRect.MovementType.Clamped;
        scroll.scrollSensitivity = 30f;

        // The view keeps the difficulty's index in the full list, not its slot on the page, so it
        // compares directly with selected.
        var view = new PlateView { index = index, border = border };
        plates.Add(view);
        var slotItem = plate.gameObject.AddComponent<WildNetworkSlot>();
        // The slot id carries that same index as text, and OnPlateClicked parses it back.
        slotItem.id = index.ToString();
        slotItem.onClick = OnPlateClicked;
        slotItem.onHover = (_, entering) => { view.hovered = entering; RefreshPlateBorder(view); };
    }

    private static void BuildBulletRow(RectTransform list, string line)
    {
        var text = NewGameUIElements.NewText(frame, list, "row", 0f, 0f, BULLETS_WIDTH,
            35f, FontLoader.FontRole.Noto_Sans_Normal, 16f, NewGameStyle.BULLET_TEXT,
            TextAlignmentOptions.TopLeft, true);
        // The 16-unit left margin leaves room for the 4x4 bullet drawn at x 0 inside the row.
        text.margin = new Vector4(16f, 6f, 0f, 6f);
        text.text = line;
        // The bullet square is placed at y 14.4 (16.4 - 2) within the row.
        var bulletY = 16.4f;
        NewGameUIElements.NewImage(text.rectTransform, "bullet", 0f,
            bulletY - 2f,
            4f, 4f, null, NewGameStyle.BULLET);
    }

    private static void RefreshPlates()
    {
        foreach (var view in plates)
            RefreshPlateBorder(view);
        // An arrow is enabled only when a page exists in its direction: with 3 pages, prev is off
        // on page 0 and next is off on page 2.
        NewGameUIElements.SetArrow(frame.prevButton, frame.prevImage, page > 0);
        NewGameUIElements.SetArrow(frame.nextButton, frame.nextImage, page + 1 < PageCount());
    }

    private static void RefreshPlateBorder(PlateView view)
    {
        if (view.border == null) return;
        // Hover and selection share one highlight colour, so a hovered plate looks selected until
        // the pointer leaves.
        view.border.color = view.index == selected || view.hovered
            ? NewGameStyle.DIFF_PLATE_BORDER_SELECTED
            : NewGameStyle.DIFF_PLATE_BORDER_COLOR;
    }

    private static void OnPlateClicked(string id)
    {
        // Ignores ids that do not parse or that fall outside the list.
        if (!int.TryParse(id, out var index) || index < 0 || index >= difficulties.Count)
            return;
        NewGameUIElements.PlayClick();
        selected = index;
        // The choice is written to NewGameData at once, with hardMode true for any difficulty that
        // counts as at least hard.
        NewGameData.Instance.difficultyId = difficulties[index].id;
        NewGameData.Instance.hardMode = difficulties[index].IsAtLeast("hard");
        // No rebuild is needed here; only the borders and arrows are recoloured.
        RefreshPlates();
    }

    private static void WireCheckbox(NewGameCheckbox checkbox, UnityEngine.Events.UnityAction onClick, string tooltip)
    {
        checkbox.button.onClick.RemoveAllListeners();
        checkbox.button.onClick.AddListener(onClick);
        var hover = checkbox.root.GetComponent<CustomUITooltipTrigger>();
        if (hover == null) hover = checkbox.root.gameObject.AddComponent<CustomUITooltipTrigger>();
        hover.tooltipText = tooltip;
        var slot = checkbox.root.GetComponent<WildNetworkSlot>();
        if (slot == null) slot = checkbox.root.gameObject.AddComponent<WildNetworkSlot>();
        // Hover recolours the border only while the checkbox is interactable, so a forced
        // skip-intro box keeps its plain border.
        slot.onHover = (_, entering) =>
        {
            if (checkbox.button == null || checkbox.border == null) return;
            if (checkbox.button.interactable)
                checkbox.border.color = entering ? NewGameStyle.DIFF_CHECKBOX_BORDER_HOVER : NewGameStyle.DIFF_CHECKBOX_BORDER;
        };
    }

    private static void LayoutOptions()
    {
        var skipWidth = RowWidth(frame.skipIntro);
        var endlessWidth = RowWidth(frame.endless);
        var total = skipWidth + 64f + endlessWidth;
        // Centres both rows, 64 units apart, in a 1110-wide area. Rows of 200 and 180 total 444,
        // so x = round(333) = 333 and endless starts at 597.
        var x = Mathf.Round((1110f - total) * 0.5f);
        PlaceRow(frame.skipIntro, x, skipWidth);
        PlaceRow(frame.endless, x + skipWidth + 64f, endlessWidth);
    }

    private static float RowWidth(NewGameCheckbox checkbox)
    {
        // The mesh is updated first so preferredWidth reflects the newly set text. The width is
        // 44, for the 32-unit box and a 12-unit gap, plus the text width rounded up.
        checkbox.label.ForceMeshUpdate(false, false);
        return 44f +
               Mathf.Ceil(checkbox.label.preferredWidth);
    }

    private static void PlaceRow(NewGameCheckbox checkbox, float x, float width)
    {
        WildNetworkUI.SetRect(checkbox.root, x, 0f, width, 32f);
        // The label starts at 44, right after the box and gap, and takes the rest of the row.
        var textWidth = width - 32f - 12f;
        WildNetworkUI.SetRect(checkbox.label.rectTransform, 44f,
            0f, textWidth, 32f);
    }

    private static void RefreshOptions()
    {
        // Skip intro is locked while forced; endless is always interactable.
        SetCheckbox(frame.skipIntro, NewGameData.Instance.skipIntro, !skipIntroForced);
        SetCheckbox(frame.endless, NewGameData.Instance.endlessMode, true);
    }

    private static void SetCheckbox(NewGameCheckbox checkbox, bool on, bool interactable)
    {
        checkbox.mark.gameObject.SetActive(on);
        checkbox.button.interactable = interactable;
        // The border is reset to plain on every refresh, dropping any hover colour.
        checkbox.border.color = NewGameStyle.DIFF_CHECKBOX_BORDER;
        if (checkbox.group != null)
            checkbox.group.alpha = interactable ? 1f : 0.3f;
    }

    private static void OnSkipIntroClicked()
    {
        if (skipIntroForced)
            return;
        NewGameUIElements.PlayClick();
        var skipping = !NewGameData.Instance.skipIntro;
        NewGameData.Instance.skipIntro = skipping;
        RefreshOptions();

        var menu = MainMenuUIController.Instance;
        // On the first run (stored run count 0), turning skip on hides this window and asks for
        // confirmation behind a darkness overlay. Confirming keeps the skip and cancelling sets it
        // back to false. Either way Open reshows the hidden window and refreshes the checkboxes.
        if (skipping && menu != null && menu.confirmPanelUIManager != null &&
            SaveFiles.IndexLoad("totalRunCount", 0) == 0)
        {
            Hide();
            menu.darknessOverlay2.gameObject.SetActive(true);
            menu.confirmPanelUIManager.OpenPanel(LocHelper.GetLocalizedMainMenu("skip_intro_first_run_confirm"),
                () =>
                {
                    menu.darknessOverlay2.gameObject.SetActive(false);
                    Open();
                },
                () =>
                {
                    NewGameData.Instance.skipIntro = false;
                    menu.darknessOverlay2.gameObject.SetActive(false);
                    Open();
                },
                false);
        }
    }

    private static void OnEndlessClicked()
    {
        NewGameUIElements.PlayClick();
        NewGameData.Instance.endlessMode = !NewGameData.Instance.endlessMode;
        RefreshOptions();
    }

    private static void OnStartClicked()
    {
        var difficulty = Selected;
        var menu = MainMenuUIController.Instance;
        // Start does nothing without a selection or a main menu controller.
        if (difficulty == null || menu == null)
            return;
        // Writing the selection here also records a default picked by Open that was never clicked.
        NewGameData.Instance.difficultyId = difficulty.id;
        NewGameData.Instance.hardMode = difficulty.IsAtLeast("hard");
        // Set before Close so that OnWindowClosed skips reopening Perks.
        startingGame = true;
        Close();
        menu.OnPerkFinishedClick();
    }

    /// <summary>
    /// Per-plate state read by RefreshPlateBorder; index is the position in the full difficulty
    /// list.
    /// </summary>
    private class PlateView
    {
        public int index;
        public Image border;
        public bool hovered;
    }
}
