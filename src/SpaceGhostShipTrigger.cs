/// <summary>
/// Shows a silent drifting ship at the "ghost_ship" space. Trigger and startAction follow the
/// shared pattern: match on arrival outside transit, then count the start in a world tag and flag
/// the space. A local boarded flag, captured by the choice lambdas, switches the board choice off
/// and the salvage choice on once boarding has happened. Boarding hands the player a medium
/// backpack of fuel and credits, and opening fire ends the event.
/// </summary>
public class SpaceGhostShipTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        TagState tag = GameMaster.current.worldTags.GetTag("SPACE_GHOST_SPACE_EVENT_STARTED");

        if (
            GameMaster.current.shipManager.nextPOI is OverworldSpace space
            && space.identifier.Equals("ghost_ship")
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
            "Drifting Ship",
            "You have arrived at a small transport ship drifting aimlessly into the space. \r\n        The ship is not responding to your communication attempt. "
        );
        d.SetImage("event_ghost_ship");
        d.text.AddLine("\r\n        Scanner shows that the ship is operational", 
        true, RenderHandler.ColorPalette.LightGreen, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);

        d.startAction = (EventData e) =>
        {
            TagState tag = GameMaster.current.worldTags.GetTag("SPACE_GHOST_SPACE_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);

            if (GameMaster.current.shipManager.nextPOI is OverworldSpace overSpace)
            {
                overSpace.isEventTriggered = true;
            }
        };

        // The flag lives only for this GenerateEvent call, so each newly generated event starts
        // unboarded.
        bool boarded = false;

        d.AddChoice(DirectoryMaster.Item("search"), "Board and investigate the ship.", "",
        null,
        ()=> 
        {
            // Board is gated on !boarded while Salvage below is gated on boarded, so at most one
            // of the two predicates holds at any time.
            return !boarded;
        }, 
        () =>
        {
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("After boarding the ship, your crew has not found anyone dead or alive on it. " +
                "Some opened food are still fresh, cleary people were living on the ship recently. " +
                "Stranger yet, all ship's systems are intact, there still credits and fuel on the ship.", RenderHandler.ColorPalette.None)
            );
            OverlayHandler.current.PushEventRichText(
                new RichTextBuilder().Add("Your crew came back with the fuel and the credits they found from the preliminary search.", RenderHandler.ColorPalette.LightGreen)
            );
            GameItem backpack = DirectoryMaster.Item("backpack_medium");
            // The fuel is created with a unit count of 20, while the credit item keeps whatever
            // count the directory gives it.
            GameItem fuel = DirectoryMaster.Item("exotic_fuel").SetUnitCount(20);
            GameItem credit = DirectoryMaster.Item("energy_credit");

            GraphUtils.TryAcceptAll(backpack, fuel, -1);
            GraphUtils.TryAcceptAll(backpack, credit, -1);

            
            OverlayHandler.current.ShowEvent();
            OverlayHandler.current.ShowInventory(backpack);
            // The flag is set only after the loot is shown, so it flips only once this action has
            // run to the end.
            boarded = true;
        });
        d.AddChoice(DirectoryMaster.Item("ok"), "Salvage the ship.", "",
        null,
        ()=> 
        {
            return boarded;
        }, 
        () =>
        {
            return;
        });
        d.AddChoice(DirectoryMaster.Item("open_fire"), "(Hostile) Open fire on the ship.", "",
        null,
        null,
        () =>
        {
            // Opening fire ends the event without any other effect.
            d.ForceEnd();
        });
        d.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null,
        null,
        () =>
        {
            return;
        });

        return d;
    }
}
