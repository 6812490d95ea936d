/// <summary>
/// Handles the space battle encounter at an OverworldSpace identified as "space_battle". It uses
/// the shared gate: the ship is not in transit and the POI's isEventTriggered flag is unset. The
/// start action blocks travel, increments SPACE_BATTLE_EVENT_STARTED and marks the POI so it cannot
/// trigger again. Only the escape choice ends the event; waiting keeps travel blocked.
/// </summary>
public class SpaceBattleTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_BATTLE_EVENT_STARTED");
        // Short-circuit order matters here, because the is check guards the casts that follow.
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("space_battle") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // Yields null when any check fails.
        return default;
    }

    public override EventData GenerateEvent()
    {
        var ed = new EventData().SetText("Space Battle", "You arrive in the middle of a massive space battle. Two fleets are attacking each other.");
        ed.SetImage("event_fleet_battle");
        ed.text.AddLine($"\r\nYou made sure your transponder is on, but in the heat of the battle there is no garantee that they won't fire on a unknown ship on sight. You must get clear of the battle before jumping again.", true, color: RenderHandler.ColorPalette.LightYellow);

        ed.startAction = (e) =>
        {
            var state = GameMaster.current.worldTags.GetTag("SPACE_BATTLE_EVENT_STARTED"); e.BlockTravel(); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;
        };





        // Both outcomes call ForceEnd. The only difference is whether the ship takes a 25-damage
        // hit, which is decided by RNG.Roll(50).
        ed.AddChoice(DirectoryMaster.Item("cancel"), "Attempt to escape the battle.", "", null, null, () =>
        {

            if (RNG.Roll(50))
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("You attempt to escape away from the battle with your ship and but during the heat of battle, your ship were fired upon.", color: RenderHandler.ColorPalette.LightRed));

                SpaceBattleHelper.TakingHit(25);
                ed.ForceEnd();
            }
            else
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("You manage to safetly escape away from the battle without being fired upon!", color: RenderHandler.ColorPalette.LightGreen));

                ed.ForceEnd();
            }


        });

        // Leaves the event open, so travel stays blocked until the player escapes.
        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, () =>
        {
        });

        return ed;



    }
}
