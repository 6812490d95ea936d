/*
 * Builds the shipwreck encounter shown when the ship stops at a shipwreck point of interest whose
 * event has not fired yet. Trigger decides whether the encounter applies. GenerateEvent rolls the
 * wreck's size and state, writes the intro text and registers three choices. Locals declared in
 * GenerateEvent (the loot container, debris level, damage and loot flag) are captured by the
 * choice delegates, so they carry over between repeated salvage attempts within one event.
 */
using System;
using System.Linq;
using UnityEngine;
using static RenderHandler;

public class NewBehaviourScript : EventTrigger
{
    /// <summary>
    /// Returns true only for a shipwreck POI reached outside transit whose event has not fired yet;
    /// otherwise returns null, the default of bool?, rather than false.
    /// </summary>
    public override bool? Trigger()
    {
        var condition1 = GameMaster.current.worldTags.GetTag("SPACE_WRECK_EVENT_STARTED");
        if (GameMaster.current.shipManager.nextPOI is OverworldSpace os
         && os.identifier.Equals("shipwreck")
         && GameMaster.current.shipManager.isTransit == false
         && os.isEventTriggered == false)
        {
            return true;
        }
        return default;
    }

    public override EventData GenerateEvent()
    {
        //Create ship wreck
        int wreckState = RNG.GetRandomInt(0, 2);
        // Only sizes 0 and 2 set a size word; for any other roll shipSizeText stays empty.
        int shipSize = RNG.GetRandomInt(0, 2);

        string shipSizeText = "";

        if (shipSize == 0)
        {
            shipSizeText = "small";
        }
        else if (shipSize == 2)
        {
            shipSizeText = "large";
        }

        string shipStatusText = "";

        if (wreckState == 0)
        {
            shipStatusText = "shattered";
        }
        else if (wreckState == 1)
        {
            shipStatusText = "ruptured";
        }
        else if (wreckState == 2)
        {
            shipStatusText = "disabled";
        }

        var eData = new EventData().SetText("Shipwreck", "You have arrived to an " + shipSizeText + " derelict ship. The delirect ship is " + shipStatusText + ", you can salvage something from it. ");

        eData.text.AddLine("\r\nYour ship has a total salvage power of " + GameMaster.current.shipManager.GetShipSalvageCapacity().ToString());

        bool showLootOption = false;

        // On start, counts the event in the world tag and flags the POI as triggered, which makes
        // Trigger reject this POI on later checks.
        eData.startAction = (e) =>
        {
            var tag = GameMaster.current.worldTags.GetTag("SPACE_WRECK_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1);
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace o)
            {
                o.isEventTriggered = true;
            }
            NavDiskHelper.HandleNavDiskOnArrivalToPoi();
        };

        //Make ship container for loot

        var container = DirectoryMaster.Item("lootbox_medium");

        // Captured by the salvage delegate and written back after each salvage, so each attempt
        // starts from the debris level the previous one left, beginning at 0.
        int debrisLevel = 0;
        int damageTaken = 0;

        eData.AddChoice(DirectoryMaster.Item("recycle"), "Salvage the derelict ship.",
        "", null, null,
        delegate {

            //Panel fade in
            OverlayHandler.current.FadeBlock(0.2f, 0.6f, () => GameMaster.current.turnManager.NextTurn(), null, () => AudioManager.Instance.Play("WELD"));

            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Your crew has salvage part of the wreck."));

            // Salvage capacity is read again on each click instead of reusing the value printed in
            // the intro, so changes to the ship between clicks are counted.
            int salvagePower = GameMaster.current.shipManager.GetShipSalvageCapacity();

            (damageTaken, debrisLevel) = SalvageSystemHelper.SalvageWreck(container, debrisLevel, salvagePower, wreckState, shipSize);

            // A nonzero damage result counts as a collision, and that damage is applied to the
            // ship through SpaceBattleHelper.
            if (damageTaken != 0)
            {
                OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("A collision has occured with the debris!", ColorPalette.LightRed));

                SpaceBattleHelper.TakingHit(damageTaken);
            }

            OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Current debris level: " + debrisLevel + "%", ColorPalette.LightYellow));

            // Unlocks the "Check Salvaged Items" choice, whose visibility predicate reads this
            // captured flag.
            showLootOption = true;

            OverlayHandler.current.ShowInventory(container);
        }
        );

        // Hidden until at least one salvage has run, and it opens the same captured container, so
        // items from earlier salvages are still there.
        eData.AddChoice(DirectoryMaster.Item("loot"), "Check Salvaged Items.",
        "", () => showLootOption, null,
        delegate {
            OverlayHandler.current.ShowInventory(container);
        }
        );

        eData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.",
        "", null, null,
        delegate {
        }
        );

        return eData;
    }
}
