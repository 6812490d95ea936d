/*
 * Draws one day cell of a calendar with five pooled event rows, and keeps an event that spans
 * several days on the same row index as in the previous day's cell. SetElement initializes the
 * cell lazily and clears it. It styles the cell as past, today or future against
 * StoreStation.Instance.dayCounter, then fills rows in three passes: events carried over from the
 * previous cell, remaining events in free rows, and invisible spacers. The previous cell must be
 * set before this one, since its active rows and their events are read.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CalendarDayElement : MonoBehaviour
{
    public VerticalLayoutGroup layoutGroup;
    public Image backgroundImage;
    public TextMeshProUGUI dayTMP;

    public GameObject eventElementPrefab;
    /// <summary>
    /// Exactly five rows once Init has run; row i here lines up with row i of the neighbouring
    /// cell.
    /// </summary>
    public List<CalendarEventElement> eventElements;

    public bool isInit = false;
    public int dayNumber;
    public List<StoreEvent> events;
    /// <summary>
    /// Passed to every SetEvent call; when true, rows for an event's later days keep their label.
    /// </summary>
    public bool isFirstOnCalendar = false;

    public GameObject todayBackground;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Runs once per cell, from SetElement; rows start hidden and are reused on every later
    /// SetElement.
    /// </summary>
    public void Init()
    {
        isInit = true;
        eventElements = new();
        for (int i = 0; i < 5; i++)
        {
            CalendarEventElement calendarEventElement = Instantiate(eventElementPrefab, layoutGroup.transform).GetComponent<CalendarEventElement>();
            eventElements.Add(calendarEventElement);
            calendarEventElement.gameObject.SetActive(false);
        }
    }

    public void SetPastDay()
    {

    }

    public void SetToday()
    {
        todayBackground.SetActive(true);
        dayTMP.color = MetaHelper.HexToColor("9c3738");
    }

    public void SetFutureDay()
    {
        
    }

    /// <summary>
    /// Example: the previous cell shows events in rows 0 to 2 with event A in row 2, and today's
    /// events are [B, A]. Pass one puts A in row 2 and pass two puts B in row 0. Pass three makes
    /// row 1 an invisible spacer, because it was active before and lies below row 2, so A stays
    /// level across both cells.
    /// </summary>
    public void SetElement(int dayNumber, List<StoreEvent> events, CalendarDayElement previousDayElement)
    {
        if(!isInit)
        {
            Init();
        }

        Reset();
        this.events = events;

        int playerDayNumber = StoreStation.Instance.dayCounter;
        dayTMP.text = LocHelper.GetLocalizedMechanic("mech_day_label", dayNumber);
        this.dayNumber = dayNumber;

        if(dayNumber < playerDayNumber)
        {
            SetPastDay();
        }
        else if(dayNumber == playerDayNumber)
        {
            SetToday();
        }
        else
        {
            SetFutureDay();
        }


        HashSet<int> alreadyUsedIndices = new();

        if(previousDayElement != null)
        {
            // Indexes both cells' rows with the same i, which relies on both having five rows.
            for (int i = 0; i < previousDayElement.eventElements.Count; i++)
            {
                CalendarEventElement prevEventElement = previousDayElement.eventElements[i];

                if (!prevEventElement.gameObject.activeSelf)
                    continue;

                if (prevEventElement.storeEvent == null)
                    continue;

                var prevEvent = prevEventElement.storeEvent;

                foreach (var e in events)
                {
                    if (e == prevEvent)
                    {
                        CalendarEventElement el = eventElements[i];
                        el.gameObject.SetActive(true);
                        el.dayNumber = dayNumber;
                        el.SetEvent(e, isFirstOnCalendar);

                        alreadyUsedIndices.Add(i);
                        break;
                    }
                }
            }
        }

        // idx only moves forward, so each free row is handed out at most once; events beyond the
        // last free row are dropped.
        int idx = 0;
        foreach (var e in events)
        {
            bool alreadyAdded = false;
            foreach (int usedIdx in alreadyUsedIndices)
            {
                if (eventElements[usedIdx].storeEvent == e)
                {
                    alreadyAdded = true;
                    break;
                }
            }
            if (alreadyAdded)
                continue;

            while (idx < eventElements.Count && alreadyUsedIndices.Contains(idx))
                idx++;

            if (idx >= eventElements.Count)
                break;

            CalendarEventElement ee = eventElements[idx];
            ee.gameObject.SetActive(true);
            ee.dayNumber = dayNumber;
            ee.SetEvent(e, isFirstOnCalendar);

            alreadyUsedIndices.Add(idx);
        }

        // Spacers fill only rows with a lower index than the highest used row, so a shorter day
        // adds no empty rows at the bottom.
        if (previousDayElement != null)
        {
            int lastUsedIndex = -1;
            foreach (int idx2 in alreadyUsedIndices)
            {
                if (idx2 > lastUsedIndex)
                    lastUsedIndex = idx2;
            }

            for (int j = 0; j < previousDayElement.eventElements.Count; j++)
            {
                if (j > lastUsedIndex)
                    continue;

                if (!previousDayElement.eventElements[j].gameObject.activeSelf)
                    continue;

                if (alreadyUsedIndices.Contains(j))
                    continue;

                if (eventElements[j].gameObject.activeSelf)
                    continue;
                CalendarEventElement invisEl = eventElements[j];
                invisEl.gameObject.SetActive(true);
                invisEl.SetInvisibleElement();
                alreadyUsedIndices.Add(j);
            }
        }
    }

    /// <summary>
    /// Restores the default day color, hides the today marker and every row, and empties the list
    /// kept from the previous SetElement call.
    /// </summary>
    public void Reset()
    {
        dayTMP.color = MetaHelper.HexToColor("44464c");
        todayBackground.SetActive(false);

        events?.Clear();

        foreach (CalendarEventElement element in eventElements)
        {
            element.gameObject.SetActive(false);
            element.Reset();
        }
    }
}
