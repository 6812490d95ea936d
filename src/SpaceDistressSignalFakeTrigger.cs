/// <summary>
/// Shows a pirate-extortion event when the ship stops at the "distree_signal_fake" space. Trigger
/// decides when the event fires, and GenerateEvent builds the EventData. Its startAction blocks
/// travel, counts the start in a world tag and flags the space so Trigger stops matching it. The
/// player can pay 400 energy credits, take a 10-point hit while escaping, or wait. The pay and
/// escape choices both end the event through the captured EventData.
/// </summary>
public class SpaceDistressSignalFakeTrigger : EventTrigger
{
    /// <summary>
    /// Returns true only when the next POI is this space, the ship is not in transit and the space
    /// has no triggered event; every other case yields null, never false.
    /// </summary>
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DISTRESS_SIGNAL_FAKE_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("distree_signal_fake")
            && !GameMaster.current.shipManager.isTransit
            && !space.isEventTriggered
        )
        {
            return true;
        }
        return null;
    }

    public override EventData GenerateEvent()
    {
        EventData d = new EventData().SetText(
            "Ship Distress Signal",
            "You have arrived to the source of the distress signal, an heavily armed pirate ship. "
        );
        d.SetImage("raider");
        d.text.AddLine("\r\nIt's trap.", true, RenderHandler.ColorPalette.LightRed, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        d.text.AddLine("\r\nThe ship's captain has contacted you and is demanding that you pay 400 Energy Credit or they will open fire on your ship.", true, RenderHandler.ColorPalette.LightOrange, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_DISTRESS_SIGNAL_FAKE_EVENT_STARTED");
            // Travel is blocked as soon as the event starts; only the pay and escape choices below
            // call ForceEnd on this event.
            e.BlockTravel();
            tag.SetInt(tag.GetInt() + 1);
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                // Flagging the space here is what makes Trigger return null for it afterwards.
                overSpace.isEventTriggered = true;
            }
        };
        float credit = GameMaster.current.shipManager.GetTotalAvailableEnergyCredit();
        d.AddChoice(DirectoryMaster.Item("ok"), "(400 Energy Credit) Pay the bandit", "",
        () =>
        {
            // The balance is re-read each time this predicate runs, so a player holding 399
            // credits fails the check and one holding 400 passes.
            return GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 400;
        },
        null,
        () =>
        {
            // The credits are removed before the message is pushed and the event is ended.
            GameMaster.current.shipManager.RemoveEnergyCredit(400);
            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("The bandit is satisfied and informs you that you may leave peacefully.", RenderHandler.ColorPalette.LightGreen));
            d.ForceEnd();
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Refuse to pay and attempt to escape.", "",
        null,
        null,
        () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("You attempt to escape away with your ship and the pirate has open fire on your ship!", RenderHandler.ColorPalette.LightRed));
            // The escape choice applies 10 through SpaceBattleHelper.TakingHit before ending the
            // event.
            SpaceBattleHelper.TakingHit(10);
            d.ForceEnd();
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null,
        null,
        () =>
        {
            // The wait choice's action returns at once and does not end the event.
            return;
        });

        return d;
    }
}
