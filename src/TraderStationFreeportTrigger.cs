/*
 * Arrival event for a non-hostile station whose generated arrival event is FREE_PORT. It shows
 * text explaining that no item counts as contraband here, sets an image and offers only a choice
 * that does nothing. Starting it increments the free port world tag.
 */
using System;
using static RenderHandler;

public class TraderStationFreeportTrigger : EventTrigger
{
    /// <summary>
    /// Uses the same gate as the blockade trigger but matches FREE_PORT, so any one arrival string
    /// matches at most one of the two triggers.
    /// </summary>
    public override bool? Trigger()
    {
        var condition1 = GameMaster.current.worldTags.GetTag("TRADER_STATION_FREEPORT_EVENT_STARTED");

        if (GameMaster.current.shipManager.nextPOI is OverworldStation os
         && os.isHostile == false
         && GameMaster.current.shipManager.isTransit == false
         && os.generatedStation.GetArrivalEvent().Equals("FREE_PORT")
        )
        {
            return true;
        }
        return default;
    }

    public override EventData GenerateEvent()
    {

        var eData = new EventData().SetText("Free Port", " You have arrived at a space station.");

        // Builds one sentence from three segments so that only "Free Port " is shown in green.
        eData.text.Add("\r\nThis station is a ", ColorPalette.None);
        eData.text.Add("Free Port ", ColorPalette.LightGreen);
        eData.text.AddLine("so no item is considered to be contraband here. Consequently those item are valued less here. ", true, ColorPalette.None);

        eData.text.AddLine("\r\nA station trafic controller contacts you and assign your ship a docking bay.", true, ColorPalette.None);

        eData.SetImage("event_freeport");

        // Counts the starts of this event in the world tag.
        eData.startAction = (e) =>
        {
            var tag = GameMaster.current.worldTags.GetTag("TRADER_STATION_FREEPORT_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1); //To make sure we pass this check
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace o)
            {
                o.isEventTriggered = true;
            }
        };

        eData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate {
        });

        return eData;
    }
}
