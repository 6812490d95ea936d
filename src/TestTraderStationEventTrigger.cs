/*
 * Test event for a first arrival at a trade station; it lasts three turns and shows a countdown
 * message each turn. Trigger returns false once the tag is above 0 and null otherwise, and never
 * returns true.
 */
using UnityEngine;
using static RenderHandler;

public class TestTraderStationEventTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        if (GameMaster.current.worldTags.GetTag("TEST_TRADER_EVENT_STARTED").GetInt() > 0)
            return false;

        return default;
    }

    public override EventData GenerateEvent()
    {
        var event1 = new EventData().SetText("Trade Station Test Event", "Hello, this is a test event telling that you have arrived for the first time at a trade station!");

        // Raising the tag above 0 makes Trigger return false on every later check.
        event1.startAction = e =>
        {
            var tag = GameMaster.current.worldTags.GetTag("TEST_TRADER_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1); //To make sure we pass this check
        };

        // The countdown below shows endTurn minus turns, so turns at 2 gives "1 turns left".
        event1.endTurn = 3;

        event1.turnAction = e =>
        {
            if (e.startTurn != e.turns)
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Event is almost ended! " + (e.endTurn - e.turns) + " turns left!", ColorPalette.LightRed));
            }
        };

        return event1;
    }
}
