/*
 * Singleton panel with three tabs: a 14-day event calendar, a nightly report with a stacked
 * store-attractiveness meter, and a status page of wealth, tokens and starting perks. OpenUI
 * builds the day cells once, clears the detail text, and makes sure rent or mortgage and
 * cartel-visit events are active today or queued for their next two occurrences. It then fills
 * every cell from the store event manager and opens the calendar tab. Each tab handler first goes
 * through OnAnySectionButtonClicked, which resets the highlights, hides every section and destroys
 * the listed perk entries.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdvCalendarUIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; other scripts reach the panel through it.
    /// </summary>
    public static AdvCalendarUIManager Instance { get; private set; }

    public GameObject UIPanel;
    public GridLayoutGroup gridLayoutGroup;

    private bool isInit = false;
    /// <summary>
    /// Holds the 14 calendar cells, created once by Init and reused on every open; it is null until
    /// then.
    /// </summary>
    private List<CalendarDayElement> dayElements;
    public GameObject dayElementPrefab;

    public TextMeshProUGUI detailNameTMP;
    public TextMeshProUGUI detailDescriptionTMP;

    public Sprite startAndFinish;
    public Sprite startOnly;
    public Sprite finishOnly;
    public Sprite middle;

    public Sprite startAndFinishTop;
    public Sprite startOnlyTop;
    public Sprite finishOnlyTop;
    public Sprite middleTop;

    public Button calendarButton;
    public Button nightlyReportButton;
    public Button statusButton;
    public GameObject calendarSection;
    public GameObject nightlyReportSection;
    public GameObject statusSection;
    public Color normalColor;
    public Color selectedColor;

    public TextMeshProUGUI totalWealthTMP;
    public TextMeshProUGUI currentCreditTMP;

    public TextMeshProUGUI redeemedTokenTMP;
    public GameObject redeemedTokenTitle;

    // STORE ATTRACTIVENESS
    private const int METER_MAX_ATTRACTIVENESS = 1000;
    public TextMeshProUGUI storeAttractivenessTMP;

    public Image baseMeter;
    public Image trashMeter;
    public Image projectorMeter;

    // ACTIVE PERKS
    public GameObject activePerksContainer;
    public GameObject perkElementPrefab;
    public Sprite highlightPerkBackground;

    // MESSAGES
    public TextMeshProUGUI landlordTMP;
    public TextMeshProUGUI mentorTMP;

    public GameObject landlordNoticeBox;
    public GameObject mentorNoticeBox;

    private void Awake()
    {
        // A second instance removes only this component, not its GameObject, and leaves the
        // existing Instance in place.
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OpenUI()
    {
        // The cells are made on the first open only, so reopening does not stack a new set of 14
        // into the grid.
        if (!isInit)
        {
            Init();
        }

        // Clears the detail texts so text from the previous session is not shown.
        Reset();

        // Handle rent and mentor innate events
        HandleInnateEvent();
        
        // Calculate the first day of the 14 day schedule
        int dayTracker = StoreStation.Instance.dayCounter;
        // Remainder 0 is treated as 7, so a day with remainder 0 closes its block rather than
        // starting one. For example, dayCounter 10 gives 3 and a first day of 8, and dayCounter 14
        // gives 7 and also 8. The first cell is therefore always a day with remainder 1, and today
        // always falls within the first seven cells.
        int tempFirstWeekDay = dayTracker % 7;
        if (tempFirstWeekDay == 0)
        {
            tempFirstWeekDay = 7;
        }
        int firstDayOfCalendar = dayTracker - (tempFirstWeekDay) + 1;

        // Initialize all the day elements
        for (int i = 0; i < dayElements.Count; i++)
        {
            // Only index 0 is flagged as the first cell, and the flag is rewritten on every open.
            if (i == 0)
            {
                dayElements[i].isFirstOnCalendar = true;
            }
            else
            {
                dayElements[i].isFirstOnCalendar = false;
            }

            CalendarDayElement temp = dayElements[i];
            int tempDayCounter = firstDayOfCalendar + i;
            CalendarDayElement previousCalendarDayElement = null;

            // The first cell has no predecessor and gets null. Every other cell is handed the cell
            // just before it.
            if (i > 0)
            {
                previousCalendarDayElement = dayElements[i - 1];
            }

            temp.SetElement(
                tempDayCounter, 
                StoreStation.Instance.storeEventManager.GetActiveEventOnDay(tempDayCounter, true, true),
                previousCalendarDayElement
                );
        }

        UIPanel.gameObject.SetActive(true);
        EmporiumAudioPlayer.Instance.audioButton1.Play();

        // Always default to the calendar section
        OnCalendarButtonClicked();
    }

    public void CloseUI()
    {
        UIPanel.gameObject.SetActive(false);
        EmporiumAudioPlayer.Instance.audioButton1.Play();

        // Hide active store perk tooltip if it's opened
        StartingPerkElement.showTooltip = false;
        PerkUIController.Instance.HideTooltip();
    }

    /// <summary>
    /// Called on every open. The IsEventActive and IsEventActiveInDay checks keep repeated opens
    /// from adding the same event twice.
    /// </summary>
    public void HandleInnateEvent()
    {
        int currentDay = StoreStation.Instance.dayCounter;

        // Handle rent day
        if (PlayerStore.Instance.IsPayingRent())
        {
            // Remainder 0 is the rent weekday. The event is only activated here if none is active
            // yet.
            if (currentDay % 7 == 0 && !StoreStation.Instance.storeEventManager.IsEventActive("rent_day")) // today is monday
            {
                // It's monday already, spawn a rent_day event
                StoreStation.Instance.storeEventManager.ActivateEvent(EventListInnate.CreateRentDayEvent(), false, false);
            }

            // Looks up the next two rent days. For example, today 10 gives 14 and 21, and today 14
            // gives 21 and 28. Each one is queued at its offset from today unless an event already
            // sits on that day.
            int futureDay = GetNextDay(currentDay, 7);
            if (futureDay != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("rent_day", futureDay - currentDay))
            {
                // The next monday is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateRentDayEvent(), 
                    futureDay - currentDay, true);
            }

            int futureDay2 = GetNextDay(currentDay, 7, 1);
            if (futureDay2 != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("rent_day", futureDay2 - currentDay))
            {
                // The next monday is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateRentDayEvent(),
                    futureDay2 - currentDay, true);
            }
        }
        else if (PlayerStore.Instance.isPayingMortgage) // USE MORTGAGE
        {
            // Remove rent_day event if it was set to be activated
            StoreStation.Instance.storeEventManager.RemoveAllEvent("rent_day");

            // Handle mortgage payment day
            if (currentDay % 7 == 0 && !StoreStation.Instance.storeEventManager.IsEventActive("mortgage_payment")) // today is monday
            {
                // It's monday already, spawn a mortgage payment event
                StoreStation.Instance.storeEventManager.ActivateEvent(EventListInnate.CreateMortgagePaymentEvent(), false, false);
            }

            int futureDay = GetNextDay(currentDay, 7);
            if (futureDay != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("mortgage_payment", futureDay - currentDay))
            {
                // The next monday is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateMortgagePaymentEvent(),
                    futureDay - currentDay, true);
            }

            int futureDay2 = GetNextDay(currentDay, 7, 1);
            if (futureDay2 != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("mortgage_payment", futureDay2 - currentDay))
            {
                // The next monday is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateMortgagePaymentEvent(),
                    futureDay2 - currentDay, true);
            }
        }
        else if (PlayerStore.Instance.IsPropertyPaid)
        {
            // Disable all monday timed innate events
            // Remove rent_day event if it was set to be activated
            StoreStation.Instance.storeEventManager.RemoveAllEvent("rent_day");

            // Removes mortgage payment
            StoreStation.Instance.storeEventManager.RemoveAllEvent("mortgage_payment");
        }

        // Handle cartel visit day
        if (PlayerStore.Instance.IsChemistStart() && !PlayerStore.Instance.isCartelExited)
        {
            // Cartel visits fall on remainder 1 and use the same pattern: activate today if due,
            // then queue the next two visit days.
            if (currentDay % 7 == 1 && !StoreStation.Instance.storeEventManager.IsEventActive("cartel_visit")) // today is tuesday
            {
                // It's tuesday already, spawn a cartel_visit event
                StoreStation.Instance.storeEventManager.ActivateEvent(EventListInnate.CreateCartelVisitEvent(), false, false);
            }

            int futureDay = GetNextDay(currentDay, 1);
            if (futureDay != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("cartel_visit", futureDay - currentDay))
            {
                // The next visit day is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateCartelVisitEvent(),
                    futureDay - currentDay, true);
            }

            int futureDay2 = GetNextDay(currentDay, 1, 1);
            if (futureDay2 != currentDay && !StoreStation.Instance.storeEventManager.IsEventActiveInDay("cartel_visit", futureDay2 - currentDay))
            {
                // The next visit day is not today, the event still hasn't spawned, schedule one
                StoreStation.Instance.storeEventManager.QueueFuturEvent(EventListInnate.CreateCartelVisitEvent(),
                    futureDay2 - currentDay, true);
            }
        }
        else if (PlayerStore.Instance.IsChemistStart())
        {
            // Remove cartel_visit event if it was set to be activated
            StoreStation.Instance.storeEventManager.RemoveAllEvent("cartel_visit");
        }
    }

    /// <summary>
    /// Never returns today. A matching weekday jumps a full week ahead, and each step of which adds
    /// another week. For example, today 10 with target 1: weekday 3, (1-3+7)%7 = 5, result 15;
    /// which = 1 gives 22.
    /// </summary>
    public static int GetNextDay(int today, int targetWeekday, int which = 0)
    {
        // Returns the next day number that falls on a certain weekday.
        // weekday uses 0=Monday ... 6=Sunday
        int currentWeekday = today % 7;
        // Adding 7 before the modulo keeps the result between 0 and 6 when the target is earlier
        // in the week than today.
        int daysAhead = (targetWeekday - currentWeekday + 7) % 7;

        if (daysAhead == 0)
        { // today is that weekday -> jump to next week
            daysAhead = 7;
        }

        return today + daysAhead + (which * 7);
    }

    public void Reset()
    {
        detailNameTMP.text = "";
        detailDescriptionTMP.text = "";
    }

    public void Init()
    {
        isInit = true;
        // Init assumes the prefab carries a CalendarDayElement, since the component is fetched
        // without a null check.
        dayElements = new List<CalendarDayElement>();

        for (int i = 0; i < 14; i++)
        {
            var temp = Instantiate(dayElementPrefab, gridLayoutGroup.transform).GetComponent<CalendarDayElement>();
            dayElements.Add(temp);
        }
    }

    public void OnCalendarButtonClicked()
    {
        // Resets the tabs before this one is highlighted and shown. Otherwise the previous tab
        // stays visible beside it.
        OnAnySectionButtonClicked();

        // Add highlight
        calendarButton.image.color = selectedColor;

        // Show section
        calendarSection.SetActive(true);

        // Manage rent notice
        if (PlayerStore.Instance.IsPropertyPaid)
        {
            landlordNoticeBox.SetActive(false);
            landlordTMP.text = "";
        }
        else if (PlayerStore.Instance.isPayingMortgage)
        {
            landlordNoticeBox.SetActive(true);
            landlordTMP.text = LocHelper.GetLocalizedMechanic("mech_rent_loan_shark",
                PlayerStore.Instance.mortgageWeeklyPayment,
                GetFormattedDayDisplay(PlayerStore.Instance.dayUntilRent));
        }
        else if (PlayerStore.Instance.temporaryRent == 0)
        {
            landlordNoticeBox.SetActive(true);
            landlordTMP.text = LocHelper.GetLocalizedMechanic("mech_rent_landlord",
                PlayerStore.Instance.rentValue,
                GetFormattedDayDisplay(PlayerStore.Instance.dayUntilRent));
        }
        else
        {
            landlordNoticeBox.SetActive(true);
            landlordTMP.text = LocHelper.GetLocalizedMechanic("mech_rent_landlord_missed",
                PlayerStore.Instance.rentValue,
                PlayerStore.Instance.temporaryRent,
                GetFormattedDayDisplay(PlayerStore.Instance.dayUntilRent));
        }

        // Manage mentor notice
        if (PlayerStore.Instance.IsPropertyPaid)
        {
            mentorNoticeBox.SetActive(false);
        }
        else
        {
            mentorNoticeBox.SetActive(true);
            mentorTMP.text = LocHelper.GetLocalizedMechanic("mech_rent_property_value",
                PlayerStore.Instance.GetStoreBuyPrice(false));
        }
    }

    public void OnNightlyReportButtonClicked()
    {
        OnAnySectionButtonClicked();
        // The meter is recomputed each time this tab opens, so it shows the current
        // attractiveness.
        UpdateAttractivenessSubsection();

        // Add highlight
        nightlyReportButton.image.color = selectedColor;

        // Show section
        nightlyReportSection.SetActive(true);
    }

    public void OnStatusButtonClicked()
    {
        OnAnySectionButtonClicked();

        // Add highlight
        statusButton.image.color = selectedColor;

        // Show section
        statusSection.SetActive(true);

        // Total estimated value and cash on hand are each followed by the localized credits word.
        totalWealthTMP.text = PlayerStore.Instance.GetTotalEstimatedValue().ToString() + " " + LocHelper.GetLocalizedMechanic("mech_credits");
        currentCreditTMP.text = PlayerStore.Instance.playerCash.ToString() + " " + LocHelper.GetLocalizedMechanic("mech_credits");

        // The token line and its title are shown only after stamps have been introduced.
        if (PlayerStore.Instance.isStampIntroduced)
        {
            redeemedTokenTMP.gameObject.SetActive(true);
            redeemedTokenTitle.SetActive(true);
            redeemedTokenTMP.text = LocHelper.GetLocalizedMechanic("mech_commissary_token", 
                PlayerStore.Instance.commissaryData.redeemedCredit);
        }
        else
        {
            redeemedTokenTMP.gameObject.SetActive(false);
            redeemedTokenTitle.SetActive(false);
        }
        

        // Entries are rebuilt on each visit. OnAnySectionButtonClicked has already scheduled the
        // old ones for destruction, so they do not pile up.
        foreach (var storePerk in PlayerStore.Instance.startingPerks)
        {
            StartingPerkElement temp = Instantiate(perkElementPrefab, activePerksContainer.transform).GetComponent<StartingPerkElement>();
            temp.perk = storePerk;
            temp.id = storePerk.id;
            temp.background.sprite = highlightPerkBackground;
        }
    }

    /// <summary>
    /// Shared reset for every tab: all buttons go to normalColor, all sections are hidden, and the
    /// perk container is emptied.
    /// </summary>
    public void OnAnySectionButtonClicked()
    {
        calendarButton.image.color = normalColor;
        nightlyReportButton.image.color = normalColor;
        statusButton.image.color = normalColor;

        calendarSection.SetActive(false);
        nightlyReportSection.SetActive(false);
        statusSection.SetActive(false);

        // Walks the children backwards by index and destroys each child's GameObject.
        for (int i = activePerksContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(activePerksContainer.transform.GetChild(i).gameObject);
        }
    }

    public void OpenUIFromNightlyReport()
    {
        // OpenUI selects the calendar tab, and the nightly report tab then replaces it.
        OpenUI();
        UpdateAttractivenessSubsection();
        OnNightlyReportButtonClicked();
    }

    public void UpdateAttractivenessSubsection()
    {
        // Trash penalty is used as a magnitude, whatever its sign.
        int attract = PlayerStore.Instance.GetCurrentStoreAttractiveness();
        int trashpenalty = Math.Abs(PlayerStore.Instance.GetTrashAttPenalty());

        // Worked example: attract 600, projector bonus 100, trash penalty 150 gives a clamp of
        // 600, projector bar 100, base bar 500 and trash bar min(150, 400) = 150. With attract
        // 1200 the clamp is 1000, so the trash bar is 0 and hidden.
        int currentAttract = Math.Clamp(attract, 0, METER_MAX_ATTRACTIVENESS);
        // The projector part is capped at the clamped total so the base bar never goes negative.
        int projectorBonus = Math.Min(PlayerStore.Instance.projectorAttractivenessBonus, currentAttract);
        int baseBar = currentAttract - projectorBonus;
        // The trash bar only fills the room left under the maximum, so the three bars together
        // never pass 1000 units.
        int trashBonus = Math.Min(trashpenalty, METER_MAX_ATTRACTIVENESS - currentAttract);

        // Zero-width bars are hidden instead of being sized to 0.
        if (trashBonus == 0)
        {
            trashMeter.gameObject.SetActive(false);
        }
        else
        {
            trashMeter.gameObject.SetActive(true);
            trashMeter.rectTransform.sizeDelta = new Vector2(trashBonus, trashMeter.rectTransform.sizeDelta.y);
        }

        if (projectorBonus == 0)
        {
            projectorMeter.gameObject.SetActive(false);
        }
        else
        {
            projectorMeter.gameObject.SetActive(true);
            projectorMeter.rectTransform.sizeDelta = new Vector2(projectorBonus, projectorMeter.rectTransform.sizeDelta.y);
        }

        // Bar widths are set directly in rect units from the values above, while each bar's height
        // is kept as it is.
        baseMeter.rectTransform.sizeDelta = new Vector2(baseBar, baseMeter.rectTransform.sizeDelta.y);
        // The label shows the raw, unclamped attractiveness, followed by a TextMeshPro link tag
        // wrapping an info sprite.
        storeAttractivenessTMP.text = LocHelper.GetLocalizedMechanic("mech_store_attractiveness") + ": " + attract.ToString() + " <link=\"ui_info_store_attractiveness\"><sprite name=\"info\" tint=1></link>";
    }

    public void ToggleUI()
    {
        // Toggles on the panel's active state, so opening goes through the full OpenUI refresh.
        if (UIPanel.activeSelf)
        {
            CloseUI();
        }
        else
        {
            OpenUI();
        }
    }

    /// <summary>
    /// A day count of 0 reads as today and 1 as tomorrow. Any other value, negative ones included,
    /// uses the text with the number.
    /// </summary>
    public static string GetFormattedDayDisplay(int day)
    {
        if (day == 0)
            return LocHelper.GetLocalizedMechanic("mech_rent_day_today");
        if (day == 1)
            return LocHelper.GetLocalizedMechanic("mech_rent_day_tomorrow");

        return LocHelper.GetLocalizedMechanic("mech_rent_day_in_days", day);
    }
}
