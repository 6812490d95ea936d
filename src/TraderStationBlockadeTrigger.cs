/*
 * Arrival event for a non-hostile station whose generated arrival event is BLOCKADE. Starting the
 * event blocks the station. The sneak choice clears blockStation on the event so the player can
 * dock, and the other choice does nothing.
 */
using System;
using static RenderHandler;

public class TraderStationBlockadeTrigger : EventTrigger
{
    /// <summary>
    /// True only for a non-hostile station POI reached outside transit whose arrival event is
    /// BLOCKADE; otherwise returns null.
    /// </summary>
    public override bool? Trigger()
    {
        var condition1 = GameMaster.current.worldTags.GetTag("TRADER_STATION_BLOCKADE_EVENT_STARTED");

        if (GameMaster.current.shipManager.nextPOI is OverworldStation os
         && os.isHostile == false
         && GameMaster.current.shipManager.isTransit == false
         && os.generatedStation.GetArrivalEvent().Equals("BLOCKADE")
        )
        {
            return true;
        }
        return default;
    }

    public override EventData GenerateEvent()
    {

        var eData = new EventData().SetText("Blockaded Trade Station", " You have arrived at a space station.");

        eData.text.AddLine("\r\nThis station is blockaded by a fleet of ship. Whom ever is siegeing the station is trying to starve them out!", true, ColorPalette.LightRed);

        eData.startAction = (a) =>
        {
            // Blocks the station as soon as the event starts; of the choices below, only sneaking
            // lifts the block.
            a.BlockStation();

            // Increments the blockade world tag each time this event starts.
            var tag = GameMaster.current.worldTags.GetTag("TRADER_STATION_BLOCKADE_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1); //To make sure we pass this check
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace o)
            {
                o.isEventTriggered = true;
            }
        };

        eData.AddChoice(DirectoryMaster.Item("ok"), "Attempt to sneak past the blockade.", "", null, null, delegate {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("You have sucessfully sneak past the blockade and can now dock with the station."));
            // Sneaking always succeeds, with no roll involved, and clearing blockStation is what
            // lets the player dock.
            eData.blockStation = false;
        });

        eData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate {
        });

        return eData;
    }
}
