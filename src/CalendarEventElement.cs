/*
 * Draws one row of an event bar inside a calendar day cell and shows the event's details when
 * clicked. SetEvent picks color, sprites, width and whether to show the label from
 * StoreEventManager.GetEventDayType, so dayNumber must be assigned before it is called.
 * SetInvisibleElement turns the row into a transparent spacer with no event, and such rows ignore
 * clicks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CalendarEventElement : MonoBehaviour, IPointerClickHandler
{
    public TextMeshProUGUI eventTMP;
    public Image backgroundImage;
    public Image topImage;

    public StoreEvent storeEvent;
    public int dayNumber;

    public bool isInvisible = false;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Fills the detail fields of AdvCalendarUIManager; the description is the price effect only
    /// when negociationDatas is non-empty, otherwise it is emptied so a previous event's text does
    /// not stay.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isInvisible)
            return;
        AdvCalendarUIManager.Instance.detailNameTMP.text = storeEvent.GetDisplayName();

        if(storeEvent.negociationDatas.Count != 0)
        {
            AdvCalendarUIManager.Instance.detailDescriptionTMP.text = storeEvent.GetEventPriceEffect();
        }
        else
        {
            AdvCalendarUIManager.Instance.detailDescriptionTMP.text = "";
        }

        
    }

    public void SetEvent(StoreEvent storeEvent, bool isTodayFirstDayOnCalendar)
    {
        isInvisible = false;
        eventTMP.text = storeEvent.GetDisplayName();
        this.storeEvent = storeEvent;

        // Sets a default top color and restores opaque white on the background, which
        // SetInvisibleElement may have made transparent; HandleColor then overrides the top color
        // for special event kinds.
        topImage.color = MetaHelper.HexToColor("cc7755");
        backgroundImage.color = new(1, 1, 1, 1);
        HandleColor(storeEvent, topImage);

        StoreEventManager.EventDayType eventDayType = StoreEventManager.GetEventDayType(storeEvent, dayNumber);
        backgroundImage.sprite = GetBackgroundSprite(storeEvent, eventDayType);
        topImage.sprite = GetTopSprite(storeEvent, eventDayType);


        // The single-day bar is 152 wide, every other kind 164. Labels appear only on an event's
        // first or single day, except in a cell marked first on the calendar, where every day
        // keeps its label.
        if (eventDayType == StoreEventManager.EventDayType.StartAndFinish)
        {
            backgroundImage.rectTransform.sizeDelta = new(152, 38f);
        }
        else if (eventDayType == StoreEventManager.EventDayType.FirstDay)
        {
            backgroundImage.rectTransform.sizeDelta = new(164, 38f);
        }
        else if (eventDayType == StoreEventManager.EventDayType.LastDay)
        {
            if (!isTodayFirstDayOnCalendar)
                eventTMP.text = "";
            backgroundImage.rectTransform.sizeDelta = new(164, 38f);
        }
        else
        {
            if (!isTodayFirstDayOnCalendar)
                eventTMP.text = "";
            backgroundImage.rectTransform.sizeDelta = new(164, 38f);
        }
    }


    /// <summary>
    /// The checks are not exclusive and run in order, so a later match wins: innate over shortage
    /// over surplus; with no match the color set before the call stays.
    /// </summary>
    public static void HandleColor(StoreEvent storeEvent, Image topImage)
    {
        if (storeEvent.IsSurplus())
        {
            topImage.color = MetaHelper.HexToColor("9c3738");
        }
        if (storeEvent.IsShortage())
        {
            topImage.color = MetaHelper.HexToColor("5c6f46");
        }
        if (storeEvent.eventType == StoreEvent.EventType.INNATE)
        {
            topImage.color = MetaHelper.HexToColor("44464c");
        }
    }


    /// <summary>
    /// Each day type maps to its own sprite on AdvCalendarUIManager; any type other than the three
    /// named ones falls to the middle piece.
    /// </summary>
    public static Sprite GetBackgroundSprite(StoreEvent storeEvent, StoreEventManager.EventDayType eventDayType)
    {
        if (eventDayType == StoreEventManager.EventDayType.StartAndFinish)
        {
            return AdvCalendarUIManager.Instance.startAndFinish;
        }
        else if (eventDayType == StoreEventManager.EventDayType.FirstDay)
        {
            return AdvCalendarUIManager.Instance.startOnly;
        }
        else if (eventDayType == StoreEventManager.EventDayType.LastDay)
        {
            return AdvCalendarUIManager.Instance.finishOnly;
        }
        else
        {
            return AdvCalendarUIManager.Instance.middle;
        }
    }

    public static Sprite GetTopSprite(StoreEvent storeEvent, StoreEventManager.EventDayType eventDayType)
    {
        if (eventDayType == StoreEventManager.EventDayType.StartAndFinish)
        {
            return AdvCalendarUIManager.Instance.startAndFinishTop;
        }
        else if (eventDayType == StoreEventManager.EventDayType.FirstDay)
        {
            return AdvCalendarUIManager.Instance.startOnlyTop;
        }
        else if (eventDayType == StoreEventManager.EventDayType.LastDay)
        {
            return AdvCalendarUIManager.Instance.finishOnlyTop;
        }
        else
        {
            return AdvCalendarUIManager.Instance.middleTop;
        }
    }


    public void SetInvisibleElement()
    {
        isInvisible = true;
        eventTMP.text = "";
        backgroundImage.color = new(0, 0, 0, 0);
        topImage.color = new(0, 0, 0, 0);
        storeEvent = null;
    }

    /// <summary>
    /// Only drops the event; text, colors and sprites stay until the next SetEvent or
    /// SetInvisibleElement.
    /// </summary>
    public void Reset()
    {
        storeEvent = null;
    }
}
