using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Handles the start-of-day UI where the player wakes up
/// and sees a recap of the night's events (logs).
/// </summary>
public class StartOfDayUIManager : MonoBehaviour
{
    public static StartOfDayUIManager Instance { get; private set; }

    public GameObject UIPanel;
    public GameObject contentGroupObject;
    public GameObject startOfDayTMPPrefab;
    public GameObject displayCaseReminder;
    public GameObject rentReminder;
    public TextMeshProUGUI rentReminderTMP;
    public TextMeshProUGUI estimatedNetWorth;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Destroy(this) removes only the duplicate component, not its GameObject; the first
            // instance stays in Instance.
            Destroy(this);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Opens the start-of-day UI and fires all achievements
    /// that depend on day-cycle state.
    /// </summary>
    public void OpenUI()
    {
        // The early mod hook fires before the report is built and logs are consumed; the late hook
        // fires only after every achievement check.
        ModHook.FireOnWakingUpEarly();
        ShowMorningReport();
        AchievementTracker.Instance.CheckSettled();
        AchievementTracker.Instance.CheckRich();
        AchievementTracker.Instance.CheckIndustrious();
        AchievementTracker.Instance.CheckShiny();
        ModHook.FireOnWakingUpLate();
    }

    /// <summary>
    /// Shows the morning report: calendar, logs, reminders, and play audio.
    /// </summary>
    public void ShowMorningReport()
    {
        AdvCalendarUIManager.Instance.OpenUIFromNightlyReport();

        InitPanel();

        EmporiumAudioPlayer.Instance.audioButton1.Play();

        // Safety check: re-trigger store opening if it somehow didn't happen during the night
        if (PlayerStore.Instance.storeState == PlayerStore.StoreState.CLOSED)
        {
            // Runs only when the store is still CLOSE at this point; it moves it to MORNING and
            // resets the shutter lock flag to 0.
            Debug.Log("***Extra check in case of bug, Triggered***");
            PlayerStore.Instance.storeState = PlayerStore.StoreState.MORNING;
            PlayerStore.Instance.lockShutterButtonFlag = 0;
        }
    }

    /// <summary>
    /// Dismisses the start-of-day UI.
    /// </summary>
    public void HideUI()
    {
        UIPanel.gameObject.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton2.Play();
    }

    /// <summary>
    /// Minimum font size for night log lines. Uniformizes downward
    /// from the smallest auto-sized line so all lines are consistent
    /// but never tiny.
    /// </summary>
    private const float LOG_LINE_MIN_FONT_SIZE = 11f;

    /// <summary>
    /// Initializes the panel: populates night logs, rent reminder,
    /// display case reminder, and executes any queued nightly actions.
    /// </summary>
    public void InitPanel()
    {
        // Clear old log entries
        for (int i = contentGroupObject.transform.childCount - 1; i >= 0; i--)
        {
            // Destroy is deferred to the end of the frame, so old lines still exist (and count as
            // children) until then.
            Destroy(contentGroupObject.transform.GetChild(i).gameObject);
        }

        // Populate new log entries, collecting them so we can
        // normalize font sizes across all lines afterward.
        List<TextMeshProUGUI> instantiatedLines = new List<TextMeshProUGUI>();
        foreach (string entry in PlayerStore.Instance.nightLogs)
        {
            GameObject logEntry = Instantiate(startOfDayTMPPrefab, contentGroupObject.transform);
            TextMeshProUGUI tmp = logEntry.GetComponent<TextMeshProUGUI>();
            // Set before the text so auto-sizing can never shrink a line below 11.
            tmp.fontSizeMin = LOG_LINE_MIN_FONT_SIZE;
            tmp.text = "-" + entry;
            instantiatedLines.Add(tmp);
        }

        if (instantiatedLines.Count > 0)
        {
            // Runs a frame later; with no lines there is nothing to normalize, so no coroutine is
            // started.
            StartCoroutine(UniformizeLogLineSizes(instantiatedLines));
        }

        // Logs are consumed here, so reopening the panel the same morning shows an empty list.
        PlayerStore.Instance.nightLogs.Clear();

        displayCaseReminder.SetActive(PlayerStore.Instance.isDisplayCaseIntroduced);

        // Rent/mortgage reminder
        if (PlayerStore.Instance.GetRentDayCounter() <= 2 && !PlayerStore.Instance.IsPropertyPaid)
        {
            string keyword = PlayerStore.Instance.isPayingMortgage
                ? LocHelper.GetLocalizedUI("ui_startofday_mortgage_keyword")
                : LocHelper.GetLocalizedUI("ui_startofday_rent_keyword");
            int amount = PlayerStore.Instance.isPayingMortgage
                ? PlayerStore.Instance.mortgageWeeklyPayment
                : PlayerStore.Instance.rentValue;
            int daysLeft = PlayerStore.Instance.GetRentDayCounter();

            if (daysLeft == 0)
            {
                rentReminderTMP.text = LocHelper.GetLocalizedUI("ui_startofday_due_today", amount, keyword);
            }
            else if (daysLeft == 1)
            {
                rentReminderTMP.text = LocHelper.GetLocalizedUI("ui_startofday_due_tomorrow", amount, keyword);
            }
            else
            {
                // For example, a counter of 2 gives the "due in days" text with amount, keyword
                // and 2.
                rentReminderTMP.text = LocHelper.GetLocalizedUI("ui_startofday_due_in_days", amount, keyword, daysLeft);
            }
            rentReminder.SetActive(true);
        }
        else
        {
            rentReminder.SetActive(false);
        }

        // Execute all queued nightly actions
        foreach (System.Action action in PlayerStore.Instance.nightlyAction)
        {
            // If an action throws, the Clear below is skipped and the whole queue stays pending.
            // Anything an action adds to nightlyAction is wiped by that Clear.
            action();
        }
        PlayerStore.Instance.nightlyAction.Clear();
    }

    /// <summary>
    /// Waits one frame for TMP to finish layout, then applies the smallest
    /// resolved auto-size font across all lines. Lines with short text that
    /// would otherwise slam into the <c>fontSizeMax</c> ceiling will now
    /// match the size used by the other (longer) lines.
    ///
    /// Auto-size is also disabled on every line once uniformized, so any
    /// subsequent layout pass (e.g. parent Vertical Layout Group width
    /// changing) cannot recompute sizes and reintroduce the mismatch.
    /// </summary>
    private System.Collections.IEnumerator UniformizeLogLineSizes(List<TextMeshProUGUI> logLines)
    {
        // Wait for TMP to finish layout/auto-size resolution.
        yield return null;

        // float.MaxValue is a sentinel meaning no auto-sized line was found.
        float smallestFont = float.MaxValue;
        foreach (TextMeshProUGUI line in logLines)
        {
            // A line can be destroyed during the one-frame wait, for example if InitPanel runs
            // again.
            if (line == null || !line.enableAutoSizing)
            {
                continue;
            }
            // Example: lines resolved at 18, 14 and 12 all end up at 12. Since fontSizeMin is 11,
            // the result is never below 11.
            smallestFont = Mathf.Min(smallestFont, line.fontSize);
        }

        if (smallestFont == float.MaxValue)
        {
            // No auto-sized lines: nothing to normalize.
            yield break;
        }

        foreach (TextMeshProUGUI line in logLines)
        {
            if (line == null)
            {
                continue;
            }
            // Auto-sizing is turned off before the size is set, so a later layout pass cannot
            // resize the line.
            line.enableAutoSizing = false;
            line.fontSize = smallestFont;
        }
    }

    /// <summary>
    /// Called when the "start day" button is clicked.
    /// Hides the UI and resumes gameplay audio.
    /// </summary>
    public void OnStartDayButtonClicked()
    {
        HideUI();
        EmporiumAudioPlayer.Instance.Play();
    }
}
