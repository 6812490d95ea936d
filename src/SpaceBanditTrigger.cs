/// <summary>
/// Runs the bandit toll encounter at an OverworldSpace identified as "bandit_ship". It uses the
/// same gate as the other space triggers: the ship is stopped, not in transit, and the POI's
/// isEventTriggered flag is still false. The start action blocks travel, counts the event in the
/// SPACE_BANDIT_EVENT_STARTED tag and marks the POI. Paying, bluffing as a warship and fleeing each
/// call ForceEnd; asking for more time leaves the event open with travel still blocked.
/// </summary>
public class SpaceBanditTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_BANDIT_EVENT_STARTED");
        // The is test comes first in the && chain, so the casts run only when nextPOI really is an
        // OverworldSpace.
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("bandit_ship") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // Null, the default of bool?, for every non-matching case.
        return default;
    }

    public override EventData GenerateEvent()
    {
        var ed = new EventData().SetText("Bandit Ship", "You have arrived near a unmarked military transport ship.");
        ed.SetImage("raider");
        ed.text.AddLine($"\r\nThe ship's captain has contacted you and is demanding that you pay 400 Energy Credit for 'protection fee'.", true, color: RenderHandler.ColorPalette.LightOrange);
        ed.text.AddLine($"\r\nScanner shows that the ship is armed", true, color: RenderHandler.ColorPalette.LightOrange);

        ed.startAction = (e) =>
        {
            // BlockTravel keeps the ship from leaving until a choice calls ForceEnd on this event.
            var state = GameMaster.current.worldTags.GetTag("SPACE_BANDIT_EVENT_STARTED"); e.BlockTravel(); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;


        };





        // Only adds text and has no ForceEnd, so the event stays open and travel stays blocked;
        // the player can choose again later.
        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now and request more time.", "", null, null, () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("The bandit accepts and informs you that they cannot garantee your protection for much longer without paying the fee.", color: RenderHandler.ColorPalette.LightGreen));
        });
        int energy = GameMaster.current.shipManager.GetTotalAvailableEnergyCredit();

        // The condition lambda re-queries the credit total each time it is evaluated, so the
        // choice tracks the current balance. The 400 matches the amount removed below.
        ed.AddChoice(DirectoryMaster.Item("ok"), "(400 Energy Credit) Pay the bandit", "", () => GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 400, null, () =>
        {
            GameMaster.current.shipManager.RemoveEnergyCredit(400);
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("The bandit is satisfied and informs you that you may leave peacefully.", color: RenderHandler.ColorPalette.LightGreen));
            ed.ForceEnd();
        });


        ed.AddChoice(DirectoryMaster.Item("cancel"), "Open fire on the bandit ship.", "", () => GameMaster.current.shipManager.IsShipArmed(), null, () =>
        {
        });

        // Offered under the same IsShipArmed condition as opening fire.
        ed.AddChoice(DirectoryMaster.Item("ok"), "[Military Ship] Identify yourself as warship and demand that the bandit transfer you 400 Credit instead or otherwise you might not garantee their safety.", "", () => GameMaster.current.shipManager.IsShipArmed(), null, () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("After realizing that they were trying to rob a warship, the bandit leader quickly transfer the credit before their ship jumps away.", color: RenderHandler.ColorPalette.LightGreen));


            // A fresh medium backpack receives four energy_credit items through TryAcceptAll and
            // is then shown as the player's reward inventory.
            GameItem item = DirectoryMaster.Item("backpack_medium");
            GraphUtils.TryAcceptAll(item, DirectoryMaster.Item("energy_credit"));
            GraphUtils.TryAcceptAll(item, DirectoryMaster.Item("energy_credit"));
            GraphUtils.TryAcceptAll(item, DirectoryMaster.Item("energy_credit"));
            GraphUtils.TryAcceptAll(item, DirectoryMaster.Item("energy_credit"));

            OverlayHandler.current.ShowInventory(item);
            ed.ForceEnd();
        });


        ed.AddChoice(DirectoryMaster.Item("cancel"), "Refuse to pay and attempt to escape.", "", null, null, () =>
        {
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("You attempt to escape away with your ship and the pirate has open fire on your ship!", color: RenderHandler.ColorPalette.LightRed));

            // Fleeing always costs a fixed 10-damage hit before the event ends.
            SpaceBattleHelper.TakingHit(10);

            ed.ForceEnd();

        });
        return ed;



    }
}
