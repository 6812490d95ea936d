using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The perk step of the new-game flow, between the specialization and the difficulty steps. It is
/// built on the NewGamePerksFrame prefab: every starting perk sits in the paged available grid
/// (12 x 3), the picked ones also in the selected row (10 per page). The picks live in
/// NewGameData.startingPerks. The budget is that of PerkUIController: 3 perk points, and 4 slots
/// plus each picked perk's maxSlot; picking is never refused for the budget, the counters turn red
/// and Continue stays off instead. A perk that a picked perk lists as incompatible cannot be picked.
/// On the first run nothing can be picked. Continue goes on to the difficulty step; closing the
/// window any other way (Back, Escape) returns to the specialization step.
/// </summary>
public static class NewGamePerksUI
{
    public const string WINDOW_ID = "new_game_perks";

    public const int MAX_PERK_POINTS = 3;
    public const int BASE_PERK_SLOTS = 4;

    private static CustomUIWindow window;
    private static NewGamePerksFrame frame;
    private static List<StartingPerk> perks = new List<StartingPerk>();
    private static int page;
    private static int selectedPage;
    private static bool continuing;
    private static bool continueHovered;
    private static bool isFirstRun;

    public static bool IsOpen => window != null && window.IsAlive && window.IsVisible;

    public static int PointsUsed => Picked().Sum(p => p.cost);
    public static int SlotsUsed => Picked().Count;
    public static int SlotsMax => BASE_PERK_SLOTS + Picked().Sum(p => p.maxSlot);

    /// <summary>Both limits are inclusive: 4/4 slots and 3/3 points can start.</summary>
    public static bool CanContinue => SlotsUsed <= SlotsMax && PointsUsed <= MAX_PERK_POINTS;

    public static void Open()
    {
        // A live window keeps its perks and pages; only the slots and counters are redrawn.
        if (window != null && window.IsAlive)
        {
            window.Show();
            Rebuild();
            return;
        }

        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[NewGamePerksUI] No CustomUIManager in the scene, cannot open the perks screen");
            return;
        }

        if (CustomUIManager.Instance.newGamePerksPrefab == null)
        {
            Debug.LogError("[NewGamePerksUI] CustomUIManager.newGamePerksPrefab is not assigned. Run Build > Generate New Game Perks UI Prefab in the menu scene.");
            return;
        }

        window = CustomUIManager.Instance.CreateWindow(WINDOW_ID, null, "menu", CustomUIManager.Instance.newGamePerksPrefab, CustomUIManager.Style.Auto)
            .SetCloseOnEscape(true)
            .OnClose(OnWindowClosed)
            .GetWindow();

        frame = window.root != null ? window.root.GetComponent<NewGamePerksFrame>() : null;
        if (frame == null)
        {
            Debug.LogError("[NewGamePerksUI] newGamePerksPrefab has no NewGamePerksFrame on its root; regenerate it");
            window.Close();
            return;
        }

        continuing = false;
        continueHovered = false;
        isFirstRun = SaveFiles.IndexLoad<int>("totalRunCount", 0) == 0;

        frame.headerTitle.text = LocHelper.GetLocalizedMainMenu("main_starting_perk");
        frame.continueLabel.text = LocHelper.GetLocalizedMainMenu("new_continue");
        frame.instruction.text = isFirstRun
            ? LocHelper.GetLocalizedOrDefault("MainMenu", "new_perks_first_run", "Starting perks become available after your first run.")
            : LocHelper.GetLocalizedOrDefault("MainMenu", "new_perks_instruction", "Pick starting perks. Positive perks cost points, negative perks give points back.");
        frame.availableLabel.text = LocHelper.GetLocalizedOrDefault("MainMenu", "new_perks_available", "Available");
        frame.selectedLabel.text = LocHelper.GetLocalizedOrDefault("MainMenu", "new_perks_selected", "Selected");

        frame.backButton.onClick.AddListener(NewGameUIElements.PlayClick);
        // Listeners are removed first so these buttons never end up with the same handler twice.
        frame.prevButton.onClick.RemoveAllListeners();
        frame.prevButton.onClick.AddListener(() => TurnPage(-1));
        frame.nextButton.onClick.RemoveAllListeners();
        frame.nextButton.onClick.AddListener(() => TurnPage(1));
        frame.selectedPrevButton.onClick.RemoveAllListeners();
        frame.selectedPrevButton.onClick.AddListener(() => TurnSelectedPage(-1));
        frame.selectedNextButton.onClick.RemoveAllListeners();
        frame.selectedNextButton.onClick.AddListener(() => TurnSelectedPage(1));
        frame.continueButton.onClick.RemoveAllListeners();
        frame.continueButton.onClick.AddListener(OnContinueClicked);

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

        // Fresh perk instances every time; the picks kept in NewGameData are matched by id.
        StartingPerkList.InitStartingPerk();
        perks = new List<StartingPerk>(StartingPerkList.Perks);
        List<StartingPerk> picked = Picked();
        List<StartingPerk> kept = new List<StartingPerk>();
        foreach (StartingPerk old in picked)
        {
            StartingPerk fresh = perks.Find(p => p.id == old.id);
            if (fresh != null && !kept.Contains(fresh)) kept.Add(fresh);
        }
        picked.Clear();
        // On the first run no perk can be picked, so none is carried over either.
        if (!isFirstRun) picked.AddRange(kept);
        page = 0;
        selectedPage = 0;

        Rebuild();
        window.Show();
    }

    public static void Hide()
    {
        if (window != null && window.IsAlive)
        {
            window.Hide();
        }
    }

    public static void Close()
    {
        if (window != null && window.IsAlive)
        {
            // Closing runs OnWindowClosed, which clears the state.
            window.Close();
            return;
        }
        window = null;
        frame = null;
    }

    private static void OnWindowClosed()
    {
        window = null;
        frame = null;
        // Back: the step behind Perks is the specialization picker.
        if (!continuing)
        {
            NewGameSpecializationUI.Open();
        }
        continuing = false;
    }

    private static List<StartingPerk> Picked()
    {
        if (NewGameData.Instance == null) return new List<StartingPerk>();
        if (NewGameData.Instance.startingPerks == null) NewGameData.Instance.startingPerks = new List<StartingPerk>();
        return NewGameData.Instance.startingPerks;
    }

    private static bool IsPicked(StartingPerk perk) => Picked().Contains(perk);

    /// <summary>The picked perk that rules this one out, or null when it can be picked.</summary>
    private static StartingPerk LockedBy(StartingPerk perk)
    {
        foreach (StartingPerk other in Picked())
        {
            if (other != perk && other.incompatiblePerks != null && other.incompatiblePerks.Contains(perk.id)) return other;
        }
        return null;
    }

    private static int PageCount() => (perks.Count + NewGameStyle.PERKS_PAGE_SIZE - 1) / NewGameStyle.PERKS_PAGE_SIZE;

    private static int SelectedPageCount() => (Picked().Count + NewGameStyle.PERKS_SELECTED_PAGE_SIZE - 1) / NewGameStyle.PERKS_SELECTED_PAGE_SIZE;

    private static void TurnPage(int direction)
    {
        int newPage = Mathf.Clamp(page + direction, 0, Mathf.Max(0, PageCount() - 1));
        if (newPage == page) return;
        page = newPage;
        NewGameUIElements.PlayClick();
        Rebuild();
    }

    private static void TurnSelectedPage(int direction)
    {
        int newPage = Mathf.Clamp(selectedPage + direction, 0, Mathf.Max(0, SelectedPageCount() - 1));
        if (newPage == selectedPage) return;
        selectedPage = newPage;
        NewGameUIElements.PlayClick();
        Rebuild();
    }

    private static void Rebuild()
    {
        if (frame == null) return;
        page = Mathf.Clamp(page, 0, Mathf.Max(0, PageCount() - 1));
        selectedPage = Mathf.Clamp(selectedPage, 0, Mathf.Max(0, SelectedPageCount() - 1));

        NewGameUIElements.ClearChildren(frame.availableSlots);
        int first = page * NewGameStyle.PERKS_PAGE_SIZE;
        for (int i = 0; i < NewGameStyle.PERKS_PAGE_SIZE && first + i < perks.Count; i++)
        {
            int column = i % NewGameStyle.PERKS_COLUMNS;
            int row = i / NewGameStyle.PERKS_COLUMNS;
            BuildSlot(frame.availableSlots, perks[first + i], column * NewGameStyle.PERK_STEP_X, row * NewGameStyle.PERK_STEP_Y, true);
        }

        NewGameUIElements.ClearChildren(frame.selectedSlots);
        List<StartingPerk> picked = Picked();
        int firstSelected = selectedPage * NewGameStyle.PERKS_SELECTED_PAGE_SIZE;
        for (int i = 0; i < NewGameStyle.PERKS_SELECTED_PAGE_SIZE && firstSelected + i < picked.Count; i++)
        {
            BuildSlot(frame.selectedSlots, picked[firstSelected + i], i * NewGameStyle.PERK_STEP_X, 0f, false);
        }

        NewGameUIElements.SetArrow(frame.prevButton, frame.prevImage, page > 0);
        NewGameUIElements.SetArrow(frame.nextButton, frame.nextImage, page + 1 < PageCount());
        // The selected row's arrows show only when more than one row's worth is picked.
        bool selectedPaged = picked.Count > NewGameStyle.PERKS_SELECTED_PAGE_SIZE;
        frame.selectedPrevButton.gameObject.SetActive(selectedPaged);
        frame.selectedNextButton.gameObject.SetActive(selectedPaged);
        NewGameUIElements.SetArrow(frame.selectedPrevButton, frame.selectedPrevImage, selectedPage > 0);
        NewGameUIElements.SetArrow(frame.selectedNextButton, frame.selectedNextImage, selectedPage + 1 < SelectedPageCount());

        RefreshCounters();
    }

    private static void BuildSlot(RectTransform host, StartingPerk perk, float x, float y, bool available)
    {
        RectTransform slot = NewGameUIElements.NewRect(host, "perk_" + perk.id, x, y, NewGameStyle.PERK_SLOT_SIZE, NewGameStyle.PERK_SLOT_H);
        Image background = slot.gameObject.AddComponent<Image>();
        WildNetworkUI.ApplySprite(background, frame.perkSlotNormal, Color.white);
        background.raycastTarget = true;

        StartingPerk lockedBy = LockedBy(perk);
        bool picked = IsPicked(perk);
        // In the available grid a picked perk is dimmed, and a locked one greyed with a lock.
        Color tint = lockedBy != null ? NewGameStyle.PERK_LOCKED : NewGameStyle.PerkColor(perk.type);
        if (available && picked) tint = NewGameStyle.WithAlpha(tint, NewGameStyle.PERK_TAKEN_ALPHA);
        Image icon = NewGameUIElements.NewImage(slot, "icon", 0f, 0f, NewGameStyle.PERK_ICON_SIZE, NewGameStyle.PERK_ICON_SIZE, StartingPerkIconLoader.GetIcon(perk), tint, false);
        NewGameUIElements.FitPixelArt(icon, 0f, 0f, NewGameStyle.PERK_SLOT_SIZE, NewGameStyle.PERK_ICON_SIZE);
        if (lockedBy != null && !picked)
        {
            NewGameUIElements.NewImage(slot, "lock", NewGameStyle.PERK_LOCK_X, NewGameStyle.PERK_LOCK_Y, NewGameStyle.PERK_LOCK_W, NewGameStyle.PERK_LOCK_H, frame.perkSlotLock, Color.white, false);
        }

        NewGameUIElements.SetTooltip(slot.gameObject, TooltipText(perk, lockedBy));

        WildNetworkSlot slotComponent = slot.gameObject.AddComponent<WildNetworkSlot>();
        slotComponent.id = perk.id;
        slotComponent.onClick = OnSlotClicked;
        // The slot's OnDisable sends a last hover after Close has let go of the frame.
        NewGamePerksFrame owner = frame;
        slotComponent.onHover = (_, entering) =>
        {
            if (background != null) WildNetworkUI.ApplySprite(background, entering && owner.perkSlotHover != null ? owner.perkSlotHover : owner.perkSlotNormal, Color.white);
        };
    }

    private static string TooltipText(StartingPerk perk, StartingPerk lockedBy)
    {
        string text = "<b>" + perk.GetLocalizedDisplayName() + "</b>  " + perk.cost + " " + LocHelper.GetLocalizedPerkTable("perk_points")
            + "\n" + perk.GetLocalizedDescription();
        if (lockedBy != null)
        {
            text += "\n" + LocHelper.GetLocalizedOrDefault("MainMenu", "new_perks_locked_by", "Locked by perk: {0}", lockedBy.GetLocalizedDisplayName());
        }
        return text;
    }

    private static void OnSlotClicked(string id)
    {
        if (frame == null || isFirstRun) return;
        StartingPerk perk = perks.Find(p => p.id == id);
        if (perk == null) return;
        List<StartingPerk> picked = Picked();
        // Unpicking is always allowed; picking needs compatibility with what is already picked.
        if (picked.Contains(perk))
        {
            picked.Remove(perk);
        }
        else if (LockedBy(perk) == null)
        {
            picked.Add(perk);
            // Shows the row holding the new pick.
            selectedPage = (picked.Count - 1) / NewGameStyle.PERKS_SELECTED_PAGE_SIZE;
        }
        else
        {
            return;
        }
        NewGameUIElements.PlayClick();
        Rebuild();
    }

    private static void RefreshCounters()
    {
        int points = PointsUsed;
        int slots = SlotsUsed;
        int slotsMax = SlotsMax;
        frame.pointsCounter.text = LocHelper.GetLocalizedMainMenu("main_perk_points_used", new object[] { points, MAX_PERK_POINTS });
        frame.perksCounter.text = LocHelper.GetLocalizedMainMenu("main_perk_count", new object[] { slots, slotsMax });
        // Reaching a limit exactly is allowed; only going over is shown red.
        frame.pointsCounter.color = points > MAX_PERK_POINTS ? NewGameStyle.PERKS_COUNTER_OVER : NewGameStyle.PERKS_COUNTER_VALUE;
        frame.perksCounter.color = slots > slotsMax ? NewGameStyle.PERKS_COUNTER_OVER : NewGameStyle.PERKS_COUNTER_VALUE;
        frame.continueButton.interactable = CanContinue;
        NewGameUIElements.RefreshContinueLook(frame, continueHovered);
    }

    private static void OnContinueClicked()
    {
        // The click checks the budget again rather than trusting the button state.
        if (!CanContinue || MainMenuUIController.Instance == null) return;
        // Set before Close so OnWindowClosed does not go back to the specialization step.
        continuing = true;
        Close();
        MainMenuUIController.Instance.OnPerksContinue();
    }
}
