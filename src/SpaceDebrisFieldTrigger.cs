public class SpaceDebrisFieldTrigger : EventTrigger
{
    /// <summary>
    /// Same gate as the other space triggers, for the "debris_field" identifier.
    /// </summary>
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_DEBRIS_EVENT_STARTED");
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("debris_field") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        return default;
    }

    public override EventData GenerateEvent()
    {
        var ed = new EventData().SetText("Debris Field", "You have arrived at a large debris field, it seems to be the remains of a massive space battle. Sadly, most of the debris seems to be to small to be scavanged");
        ed.SetImage("event_debris_field");
        ed.text.AddLine($"\r\nDue to the danger of colliding with the debris field, you won't be able to use the FTL engine before getting clear of it.", true, color: RenderHandler.ColorPalette.LightRed);

        ed.startAction = (e) =>
        {
            // BlockTravel locks the FTL until the navigate-out choice ends the event.
            var state = GameMaster.current.worldTags.GetTag("SPACE_DEBRIS_EVENT_STARTED"); e.BlockTravel(); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;
        };

        // Leaving always costs 10 hull damage through DamageHull directly, rather than through
        // TakingHit as the other events do.
        ed.AddChoice(DirectoryMaster.Item("ok"), "Try to navigate out of the debris field.", "", null, null, () =>
        {
            GameMaster.current.shipManager.DamageHull(10);

            ed.ForceEnd();
        });

        // Doing nothing leaves the event open, with travel blocked, and causes no damage.
        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, () =>
        {
        });

        return ed;



    }
}
