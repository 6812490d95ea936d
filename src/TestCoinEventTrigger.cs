/*
 * Test event that offers coins once the ship holds any coin item, then chains a second event after
 * the choice is made. The world tag incremented on start limits how often Trigger can fire. The
 * event runs for three turns, shows a countdown message each turn and grants a reward in its end
 * action.
 */
using System.Linq;
using static RenderHandler;

public class TestCoinEventTrigger : EventTrigger
{
    /// <summary>
    /// Blocks only once the tag exceeds 1, which is after two starts. Otherwise it returns true if
    /// any coin is found among the ship's child items, and null if none is.
    /// </summary>
    public override bool? Trigger()
    {
        if (GameMaster.current.worldTags.GetTag("TEST_COIN_EVENT_STARTED").GetInt() > 1)
            return false;

        if (GameMaster.current.shipManager.ship.FindAllChildItems().FindAll(i => i.identifier == "coin").Any())
        {
            return true;
        }

        return default;
    }

    public override EventData GenerateEvent()
    {
        var event1 = new EventData().SetText("Test Event", "Hello, this is a test event!");

        event1.startAction = e =>
        {
            var tag = GameMaster.current.worldTags.GetTag("TEST_COIN_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1); //To make sure we pass this check
        };

        // With endTurn at 3, the countdown shows endTurn minus turns; for example, turns at 1
        // gives "2 turns left".
        event1.endTurn = 3;

        event1.turnAction = e =>
        {
            // Skips the countdown on the turn where turns equals startTurn.
            if (e.startTurn != e.turns)
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Event is almost ended! " + (e.endTurn - e.turns) + " turns left!", ColorPalette.LightRed));
            }
        };

        event1.endAction = e =>
        {
            GameMaster.current.shipManager.ship?.TryAcceptAll(DirectoryMaster.Item("green_injector").SetAmount(1));
            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("A green injector has appeared in the ship's cargo!"));
        };

        event1.AddChoice(DirectoryMaster.Item("coin"), "Give me some money!", "", null, null,
        delegate {

            GameMaster.current.shipManager.ship?.TryAcceptAll(DirectoryMaster.Item("coin").SetAmount(5));

            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Some coins has appeared in the ship's cargo!"));

            // Ends this event before the chained one is created and set on the ship manager.
            event1.ForceEnd();

            EventData event2 = new EventData().SetText("Chained event", "This is the event that runs after spawning some money!");
            GameMaster.current.shipManager.SetEvent(event2);
        }
        );

        return event1;
    }
}
