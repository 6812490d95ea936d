using UnityEngine;

/// <summary>
/// This drama quality event is for events that could happen randomly or could be set off depending on the story. Things that can spice up the game and is less random then an unique event. 
/// </summary>
public class EventListSpecial
{
    /// <summary>
    /// The winning number is read from PlayerStore.Instance when the event is built, so that
    /// instance must exist then, and the text keeps the number from that moment.
    /// </summary>
    public static StoreEvent LotteryDraw()
    {
        StoreEvent newEvent = new StoreEvent();

        newEvent.identifier = "lottery_draw";
        newEvent.newsName = LocHelper.GetLocalizedMechanic("event_lottery_draw_news");
        newEvent.displayName = LocHelper.GetLocalizedMechanic("event_lottery_draw_display");

        newEvent.newsDescription = LocHelper.GetLocalizedMechanic("event_lottery_draw_desc", PlayerStore.Instance.currentWinningLotteryNumber);

        newEvent.duration = 1;

        newEvent.importance = 7;
        newEvent.eventType = StoreEvent.EventType.NORMALE;
        newEvent.eventArea = StoreEvent.EventArea.LOWER;

        return newEvent;
    }
}
