/*
 * Shows the in-game calendar: clicking toggles the calendar UI, and Update rewrites the day label
 * every frame with the day number, its weekday and, until the property is paid, a rent or payment
 * countdown.
 */
using TMPro;
using UnityEngine;

public class StoreCalendar : TooltipInterface, IClickable
{
    public TextMeshProUGUI dayTMP;

    public override string GetTooltip()
    {
        return LocHelper.GetLocalizedUI("inte_calendar_hover");
    }

    public override bool IsTooltipEnabled()
    {
        return true;
    }

    public void OnClick()
    {
        AdvCalendarUIManager.Instance.ToggleUI();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (dayTMP == null) return;

        // The keyword picked here is inserted into whichever due-date message follows, so mortgage
        // and rent share the same three messages.
        string keyword = PlayerStore.Instance.isPayingMortgage ? LocHelper.GetLocalizedMechanic("mech_calendar_keyword_payment") : LocHelper.GetLocalizedMechanic("mech_calendar_keyword_rent");
        string rentInfo = "";

        if (!PlayerStore.Instance.IsPropertyPaid)
        {
            int days = PlayerStore.Instance.GetRentDayCounter();

            // A counter of 0 reads as due today, 1 as due tomorrow, and any other value is passed
            // in as the day count; paid property leaves the second line empty.
            if (days == 0)
            {
                rentInfo = LocHelper.GetLocalizedMechanic("mech_calendar_due_today", keyword);
            }
            else if (days == 1)
            {
                rentInfo = LocHelper.GetLocalizedMechanic("mech_calendar_due_tomorrow", keyword);
            }
            else
            {
                rentInfo = LocHelper.GetLocalizedMechanic("mech_calendar_due_in_days", keyword, days);
            }
        }
        else
        {
            rentInfo = "";
        }

        string daycounter = LocHelper.GetLocalizedMechanic("mech_calendar_day", StoreStation.Instance.dayCounter, GetDayOfWeek());

        // The label always has two lines, even when the second one is empty.
        dayTMP.text = $"{daycounter}\n{rentInfo}";
    }

    public string GetDayOfWeek()
    {
        // 0 = Sunday, 1 = Monday...
        switch (StoreStation.Instance.dayCounter % 7)
        {
            case 0: return LocHelper.GetLocalizedMechanic("mech_calendar_sunday");
            case 1: return LocHelper.GetLocalizedMechanic("mech_calendar_monday");
            case 2: return LocHelper.GetLocalizedMechanic("mech_calendar_tuesday");
            case 3: return LocHelper.GetLocalizedMechanic("mech_calendar_wednesday");
            case 4: return LocHelper.GetLocalizedMechanic("mech_calendar_thursday");
            case 5: return LocHelper.GetLocalizedMechanic("mech_calendar_friday");
            case 6: return LocHelper.GetLocalizedMechanic("mech_calendar_saturday");
            default: return "Error"; // Shouldn't happen
        }
    }
}
