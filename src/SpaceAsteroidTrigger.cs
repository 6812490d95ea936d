/// <summary>
/// Runs the mining asteroid encounter. Trigger fires when the ship is stopped at an OverworldSpace
/// identified as "mining_asteroid" whose isEventTriggered flag is unset. The start action
/// increments SPACE_ASTEROID_EVENT_STARTED and sets that flag, so the same POI cannot trigger
/// again. GenerateEvent rolls a mineral level and keeps a mine counter and one container in
/// closures. Each mining pass feeds a rising count into MiningHelper and adds ore to that same
/// container.
/// </summary>
public class SpaceAsteroidTrigger : EventTrigger
{
    public override bool? Trigger()
    {
        var triggered = GameMaster.current.worldTags.GetTag("SPACE_ASTEROID_EVENT_STARTED");
        // The is test leads the && chain, so the casts run only when nextPOI is an OverworldSpace.
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("mining_asteroid") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered)
        {
            return true;
        }

        // The default of bool? is null, so every non-matching case returns null rather than false.
        return default;
    }

    public override EventData GenerateEvent()
    {
        // Rolled once per event; it picks the density word below and is reused by every mining
        // pass.
        int mineralLevel = RNG.GetRandomInt(0, 2);



        var ed = new EventData().SetText("Mineral Rich Asteroid", "You have arrived to an large asteroid.");
        ed.SetImage("event_asteroid");

        string density = "";

        if (mineralLevel == 0) { density = "adequat"; }
        if (mineralLevel == 1) { density = "rich"; }
        if (mineralLevel == 2) { density = "very rich"; }

        // Lives in the choice closures, so it counts mining passes within this event only and
        // starts at 0 for each newly generated event.
        int timeMined = 0;

        ed.text.AddLine($"\r\nScanner indicates that it is {density} in mineral content.", true, color: RenderHandler.ColorPalette.LightGreen);
        ed.text.AddLine("\r\nYour ship has a total mining power of " + GameMaster.current.shipManager.GetShipMiningCapacity(), true, color: RenderHandler.ColorPalette.LightGreen);


        ed.startAction = (e) =>
        {
            var state = GameMaster.current.worldTags.GetTag("SPACE_ASTEROID_EVENT_STARTED"); state.SetInt(state.GetInt() + 1);

            // Ensure event is not triggered again if the player manage to get ss data after landing.
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace space) space.isEventTriggered = true;

            NavDiskHelper.HandleNavDiskOnArrivalToPoi();

        };

        GameItem container = DirectoryMaster.Item("lootbox_medium");


        bool canCheckLootbag = false;
        ed.AddChoice(DirectoryMaster.Item("mine"), "(End Turn) Mine the asteroid", "", null, null, () =>
        {
            OverlayHandler.current.PushEventRichText( new RichTextBuilder(maxCharWidth:100).Add("Your crew has spent some time mining the asteroid."));
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, fadeMiddleAction: () =>
            {
                GameMaster.current.turnManager.NextTurn();
            },offset:1f, fadeBeginAction: () =>
            {
                AudioManager.Instance.Play("MINING_DRILL");
            });

            // Reads the count before the increment below: the first pass sends 0, the second sends
            // 1. Mining capacity is re-read on every pass.
            var results = MiningHelper.MineAsteroid(timeMined, mineralLevel, GameMaster.current.shipManager.GetShipMiningCapacity());
            int damage = results.dmg;
            int quantity = results.quantity;
            int purity = results.purity;

            if (damage > 0)
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("An accident has occurs during mining!", color: RenderHandler.ColorPalette.LightRed));
                SpaceBattleHelper.TakingHit(damage);
            }

            // Every pass adds to the container created above, so the inventory shown afterwards
            // holds the running total.
            MiningHelper.AddMinedOre(container, quantity, purity);

            timeMined++;
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("We have mined the asteroid " + timeMined + " time", RenderHandler.ColorPalette.LightYellow));
            // Uses the incremented count, so the first pass reports the danger level for 1.
            OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("With the debris floating around from the mining operation there is a " + MiningHelper.GetDangerLevel(timeMined), RenderHandler.ColorPalette.LightYellow));

            OverlayHandler.current.ShowInventory(container);
            OverlayHandler.current.ShowEvent();
            canCheckLootbag = true;
        });

        // Gated by the flag that the mine choice sets after its first pass.
        ed.AddChoice(DirectoryMaster.Item("loot"), "Check Mined ore.", "", () => canCheckLootbag, null, () =>
        {
            OverlayHandler.current.ShowInventory(container);
        });


        ed.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing For now.", "", null, null, () =>
        {
        });

        return ed;



    }
}
