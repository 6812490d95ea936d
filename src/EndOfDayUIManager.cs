/*
 * Runs the end-of-day service screen. `Start` builds a hidden window from the tablet prefab. Each
 * open rebuilds one checkbox row per unlocked service and recomputes the cost total against the
 * player's cash. That comparison turns the total red and disables End Day when the player can't
 * pay. End Day runs a blackscreen sequence whose first delegate ends the night, begins the next
 * day, checks game-over conditions and saves. The second delegate opens the start-of-day screen
 * unless the game-over panel is up. `frame`, `rows` and the footer fields are shared state that
 * `InitUI` rebuilds and `RefreshUI` reads.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CustomUIManager;

// End-of-day service/cost screen, hosted in a custom UI window on the "paper" region and
// built from the EndOfDayTablet prefab. The chrome lives in the prefab; this script only
// fills it with data.
public sealed class EndOfDayUIManager : MonoBehaviour
{
    public static EndOfDayUIManager Instance { get; private set; }

    public const string WINDOW_ID = "end_of_day_tablet";

    [Tooltip("UI3/Prefab/EndOfDayTablet.prefab, from Build > Generate Tablet UI Prefabs.")]
    public GameObject tabletPrefab;

    public GameObject UI;

    private CustomUIWindow window;
    private EndOfDayTabletFrame frame;
    private TabletButton endDayButton;
    /// <summary>
    /// Recreated by every `InitUI`; `RefreshUI` checks each row's value text for null before
    /// writing to it.
    /// </summary>
    private TabletUI.FooterRow fundsRow, totalRow;
    /// <summary>
    /// Pairs each listed service with its checkbox; `InitUI` clears and refills it, and
    /// `HasToggleableService` reads it.
    /// </summary>
    private readonly List<(StoreService service, TabletCheckbox check)> rows
        = new List<(StoreService, TabletCheckbox)>();

    private void Awake()
    {
        // A duplicate removes only this component and keeps the existing `Instance`.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        // Building the window here means `OpenUI` can show it later; if creation fails, `UI` stays
        // null and `OpenUI` returns without doing anything.
        CreateWindow();
    }

    // Creates the custom window from the prefab and keeps it hidden until opened.
    private void CreateWindow()
    {
        if (CustomUIManager.Instance == null)
        {
            Debug.LogError("[EndOfDayUIManager] No CustomUIManager in the scene, the end-of-day tablet cannot be created");
            return;
        }
        if (tabletPrefab == null)
        {
            Debug.LogError("[EndOfDayUIManager] tabletPrefab is not assigned. Run " +
                           "Build > Generate Tablet UI Prefabs in the store scene.");
            return;
        }

        window = CustomUIManager.Instance.CreateWindow(
            WINDOW_ID, null, "paper", tabletPrefab, Style.Auto).GetWindow();
        frame = window.root != null ? window.root.GetComponent<EndOfDayTabletFrame>() : null;
        // Closing the window and clearing the reference leaves `frame` and `UI` null, so `InitUI`,
        // `RefreshUI` and `OpenUI` all return early afterwards.
        if (frame == null)
        {
            Debug.LogError("[EndOfDayUIManager] tabletPrefab has no EndOfDayTabletFrame on its root; regenerate it");
            window.Close();
            window = null;
            return;
        }

        UI = window.root;
        UI.name = "EndOfDayTablet";

        // The close button plays a sound and closes with the paper UI restored, unlike the End Day
        // path.
        frame.closeButton.onClick.AddListener(OnCloseButtonClick);
        TabletUI.NoKeyboardFocus(frame.closeButton);
        frame.arrowsWatermark.gameObject.SetActive(false);

        UI.SetActive(false);
    }

    // Whether the end-of-day tablet is currently shown.
    public bool IsOpen => UI != null && UI.activeSelf;

    // Whether at least one listed service is neither mandatory nor on cooldown, i.e. the
    // player can toggle something. Only meaningful after InitUI(), which populates the rows.
    public bool HasToggleableService
    {
        get
        {
            foreach ((StoreService service, TabletCheckbox _) in rows)
            {
                if (!service.isMandatory && !service.IsOnCooldown())
                {
                    return true;
                }
            }
            return false;
        }
    }


    /// <summary>
    /// Sums the cost of every unlocked service in use across all of `PlayerStore`'s services,
    /// including any not shown as a row.
    /// </summary>
    public void RefreshUI()
    {
        if (frame == null)
        {
            return;
        }

        int cost = 0;
        foreach (StoreService storeService in PlayerStore.Instance.storeService)
        {
            if (storeService.unlocked && storeService.isUsing)
            {
                cost += storeService.cost;
            }
        }

        int playerCash = PlayerStore.Instance.playerCash;
        // Example: cost 120 and cash 100 give true, so the total turns red and End Day is
        // disabled. A total of 0 is never out of cash, even when cash is below zero.
        bool outOfCash = cost > 0 && cost > playerCash;

        if (fundsRow.value != null)
        {
            fundsRow.value.text = TabletUI.Credits(playerCash);
        }
        if (totalRow.value != null)
        {
            totalRow.value.text = TabletUI.Credits(cost);
            totalRow.SetColor(outOfCash ? TabletStyle.RED : TabletStyle.INK);
        }
        if (endDayButton != null)
        {
            endDayButton.SetInteractable(!outOfCash);
        }
    }


    /// <summary>
    /// Shows the panel and brings it to the front, then rebuilds its content. After that it raises
    /// the backing block and tells the tutorial the screen opened.
    /// </summary>
    public void OpenUI()
    {
        if (UI == null)
        {
            return;
        }

        UI.SetActive(true);
        PaperPanelFocusStamp.BumpPanel(UI);
        InitUI();

        StoreUIManager.Instance.EnableBackingBlock();
        TutorialUIManager.Instance.OnEndOfDayOpen();
    }


    /// <summary>
    /// The End Day path passes false here and restores the paper UI later, with true, in its
    /// completion delegate.
    /// </summary>
    public void CloseUI(bool restorePaperUI = true)
    {
        TutorialUIManager.Instance.DisableNightlyServiceTutorial();

        if (UI != null)
        {
            UI.SetActive(false);
        }

        StoreUIManager.Instance.DisableBackingBlock();
        if (restorePaperUI && PaperUIManager.Instance != null)
        {
            PaperUIManager.Instance.RestorePaperUIClosedForSleep(false);
        }
    }


    public void OnCloseButtonClick()
    {
        EmporiumAudioPlayer.Instance.audioButton2.Play();
        CloseUI(true);
    }


    public void InitUI()
    {
        if (frame == null)
        {
            return;
        }

        frame.sectionHeader.text = LocHelper.GetLocalizedUI("ui_end_of_day") + " " + StoreStation.Instance.dayCounter;
        frame.infoLine.text = LocHelper.GetLocalizedUI("ui_endofday_info");

        // Rebuilt on every open so services unlocked during the day are included.
        TabletUI.ClearChildren(frame.content);
        TabletUI.ClearChildren(frame.footer);
        TabletUI.ClearChildren(frame.buttonHost);
        rows.Clear();

        // Costs are recalculated before any row reads `storeService.cost`, so the rows and the
        // total agree.
        StoreService.GetDebrisRemovalService()?.UpdateCost();
        StoreService.GetCurrentConverterService()?.UpdateCost();

        foreach (StoreService storeService in PlayerStore.Instance.storeService)
        {
            // Once power hijack is unlocked, the power service gets no row, but its current
            // `isUsing` still counts in `RefreshUI`'s total.
            bool isSkip = storeService.id.Equals("POWER_SERVICE") &&
                          NetworkUpgrade.IsPowerHijackUnlocked();
            if (storeService.unlocked && !isSkip)
            {
                BuildServiceRow(storeService);
            }
        }

        // Footer: Your Funds / Total, then the End Day button.
        fundsRow = TabletUI.FooterLine(frame, frame.footer, 0f,
            LocHelper.GetLocalizedUI("ui_nego_your_funds"));
        totalRow = TabletUI.FooterLine(frame, frame.footer, 35f,
            LocHelper.GetLocalizedUI("ui_nego_total"));
        endDayButton = TabletUI.BigButton(frame, frame.buttonHost, 153f, 0f,
            LocHelper.GetLocalizedUI("ui_end_day"), OnEndDayButtonClick);

        // Layout runs after all rows and the footer exist. `RefreshUI` then fills funds, total and
        // button state on the new footer objects, and the scroll resets to the top.
        TabletUI.LayoutSection(frame, TabletStyle.END_INFO_H, true, TabletStyle.END_BODY_BOTTOM);
        RefreshUI();
        TabletUI.ScrollToTop(frame.scroll);
    }

    // One service row: checkbox | name | cost and a 2px row separator. Mandatory services
    // and services on cooldown refuse the click; rows on cooldown are dimmed at 0.3.
    private void BuildServiceRow(StoreService storeService)
    {
        // Mandatory forces use on and cooldown forces it off; the cooldown step runs second, so a
        // mandatory service on cooldown ends up off.
        bool isOnCooldown = storeService.IsOnCooldown();
        if (storeService.isMandatory)
        {
            storeService.isUsing = true;
        }
        if (isOnCooldown)
        {
            storeService.isUsing = false;
        }

        RectTransform root = TabletUI.RowRoot(frame.content, "Service", 30f);
        RectTransform visuals = TabletUI.NewRect(root, "Visuals", 0f, 0f, 502f, 30f);

        if (isOnCooldown)
        {
            visuals.gameObject.AddComponent<CanvasGroup>().alpha = 0.3f;
        }

        TabletCheckbox check = TabletUI.Checkbox(frame, visuals, 4f, 4f,
            storeService.isUsing, on => OnToggled(storeService, on));
        check.SetInteractable(!storeService.isMandatory && !isOnCooldown);

        string label = isOnCooldown
            ? LocHelper.GetLocalizedMechanic("mech_service_cooldown", storeService.displayName, storeService.currentCooldown)
            : storeService.displayName;
        TextMeshProUGUI nameText = TabletUI.NewText(frame, visuals, "Name", 32f, 0f,
            360f, 28f, FontLoader.FontRole.Noto_Sans, 18f, TabletStyle.INK,
            alignment: TextAlignmentOptions.Left);
        nameText.text = label;

        // The info icon sits right after the name text.
        if (!string.IsNullOrEmpty(storeService.tooltip))
        {
            // The icon follows the measured name width, capped at the 360 text box. Example: a
            // width of 100 gives 32 + 100 + 4 = 136, and any long name gives at most 396.
            float centerX = 32f + Mathf.Min(TabletUI.MeasureWidth(nameText, label), 360f) + 4f;
            string tooltipKey = storeService.tooltip;
            TabletUI.InfoIcon(visuals, centerX, 7f, frame.infoDark,
                () => LocHelper.GetLocalizedUI(tooltipKey));
        }
        TabletUI.AutoSize(nameText);

        TextMeshProUGUI costText = TabletUI.NewText(frame, visuals, "Cost", 368f, 0f,
            130f, 28f, FontLoader.FontRole.Noto_Sans, 20f, TabletStyle.INK,
            alignment: TextAlignmentOptions.Right);
        costText.text = TabletUI.Credits(storeService.cost);
        TabletUI.AutoSize(costText);

        TabletUI.NewFlat(visuals, "Separator", 0f, 28f, 502f, 2f, TabletStyle.ROW_SEPARATOR, raycast: false);
        // The row is recorded even when its checkbox cannot be clicked; `HasToggleableService`
        // filters those out.
        rows.Add((storeService, check));
    }


    /// <summary>
    /// Writes the new choice straight onto the service and recomputes the total, so End Day can
    /// toggle between enabled and disabled as boxes change.
    /// </summary>
    private void OnToggled(StoreService storeService, bool on)
    {
        TutorialUIManager.Instance.DisableNightlyServiceTutorial();
        EmporiumAudioPlayer.Instance.audioButton1.Play();
        storeService.isUsing = on;
        RefreshUI();
    }


    /// <summary>
    /// The stopwatch spans the click through the completion delegate, so the logged time includes
    /// the whole blackscreen sequence.
    /// </summary>
    public void OnEndDayButtonClick()
    {
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        EmporiumAnalytics.TrackOnSleep();

        if (endDayButton != null)
        {
            // Hiding the button stops a second click from starting another sequence.
            endDayButton.gameObject.SetActive(false);
        }

        EmporiumAudioPlayer.Instance.audioButton2.Play();
        StoreUIManager.Instance.savingTMP.gameObject.SetActive(true);

        // The first delegate performs the day transition; the second handles which screen opens
        // next.
        StoreUIManager.Instance.StartBlackscreenSequence(true, () =>
        {
            StoreShutterButton.Instance.ForceImmediateClose();

            PlayerStore.Instance.storeState = PlayerStore.StoreState.MORNING;
            PlayerStore.Instance.lockShutterButtonFlag = 0;
            StoreUIManager.Instance.CloseAllUI();

            EmporiumAudioPlayer.Instance.Play();
            // Passing false defers the paper UI restore to the completion delegate, which runs it
            // only when no game over is shown.
            CloseUI(false);
            PlayerStore.Instance.EndNight();
            StoreStation.Instance.storeEventManager.OnDayEnd();

            // Store state and the shutter lock are set again after `EndNight` and `OnDayEnd`,
            // overriding any value those calls left.
            PlayerStore.Instance.storeState = PlayerStore.StoreState.MORNING;
            PlayerStore.Instance.lockShutterButtonFlag = 0;
            StoreUIManager.Instance.savingTMP.gameObject.SetActive(false);

            RecorderUIManager.Instance.ClearAllElement();
            PlayerStore.Instance.BeginDay();
            TutorialUIManager.Instance.OnDayBegin();

            // Game over returns before `SaveGame`, so the new day is not saved in that case.
            if (ReactorHelper.ConsumeExplosion())
            {
                PlayerStore.Instance.ExecuteGameOver("reactor");
                return;
            }

            // Full presence is 100 or more, and it ends the game only under the difficulty rule or
            // the menace perk.
            if (PlayerStore.Instance.augPresence >= 100 &&
                (Difficulty.Rules.augGameOverAtFullPresence || StartingPerk.IsAugMenace()))
            {
                PlayerStore.Instance.ExecuteGameOver("aug");
                return;
            }

            PlayerStore.Instance.SaveGame();
        }, () =>
        {
            // When game over has shown its panel, neither the paper UI nor the start-of-day screen
            // is opened.
            if (!GameOverUIManager.Instance.uiPanel.activeSelf)
            {
                if (PaperUIManager.Instance != null)
                {
                    PaperUIManager.Instance.RestorePaperUIClosedForSleep(true);
                }
                StartOfDayUIManager.Instance.OpenUI();
            }

            stopwatch.Stop();
            Debug.Log($"OnEndDayButtonClick took {stopwatch.ElapsedMilliseconds} ms");
        }, 0.5f, 0.5f);
    }
}
