/// <summary>
/// Handles the cargo convoy encounter at an OverworldSpace identified as "cargo_caravan_convoy".
/// Trigger uses the same gate as the other space triggers. The start action counts
/// SPACE_CARGO_CONVOY_EVENT_STARTED and marks the POI, so the event does not fire there again.
/// Travel is not blocked, and no choice calls ForceEnd.
/// </summary>
public class SpaceCargoConvoyTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_CARGO_CONVOY_EVENT_STARTED");
        // The is check leads the && chain, so the casts never see another POI type.
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("cargo_caravan_convoy") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // Otherwise returns null, the bool? default.
        return default;
    }

    public override EventData GenerateEvent()
    {

        var ed = new EventData().SetText("Cargo Caravan Convoy", "You arrive near a fleet of cargo ship. You can see ship of all kind and size. Some are armed and armored, other looks barely space worthy.");
        ed.SetImage("event_cargo_fleet_captain");
        ed.text.AddLine($"\r\nOne of the ship captain greet you. They are a group of independant traders and freighters travelling together for safety from one station to another. ", true, color: RenderHandler.ColorPalette.LightGray);


        ed.startAction = (e) =>
        {
            var state = GameMaster.current.worldTags.GetTag("SPACE_CARGO_CONVOY_EVENT_STARTED"); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;
        };



        ed.AddChoice(DirectoryMaster.Item("question"), "Ask for the direction of the nearest trade station.", "", null, null, () =>
        {

        });

        // Leaves the event open without any other effect.
        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, () =>
        {
        });

        return ed;



    }
}
