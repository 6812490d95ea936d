/*
 * Builds the encounter at a spa ship point of interest whose event has not fired yet. The intro
 * text shows the player's current credits. GenerateEvent then registers two paid packages, two
 * hostile options and a decline option. Each paid package charges credits, applies a set of combat
 * effects to every crew member and ends the event; the hostile options are offered only when the
 * ship is armed, and each ends the event. Affordability is checked by predicates that read the
 * credit total when they are evaluated, not when the event was built.
 */
using System;
using UnityEngine;

public class SpaceSpaTrigger : EventTrigger
{
    /// <summary>
    /// Returns true only for an untriggered spa_ship POI reached outside transit; otherwise returns
    /// null.
    /// </summary>
    public override bool? Trigger()
    {
        var condition1 = GameMaster.current.worldTags.GetTag("SPACE_SPA_EVENT_STARTED");

        if (GameMaster.current.shipManager.nextPOI is OverworldSpace os
         && os.identifier.Equals("spa_ship")
         && GameMaster.current.shipManager.isTransit == false
         && os.isEventTriggered == false
        )
        {
            return true;
        }
        return default;
    }

    public override EventData GenerateEvent()
    {
        var eData = new EventData().SetText("Friendly Spa Ship", "You have arrived at a leisure ship. \r\nYou are greeted over the comms by an over-friendly attendant whom inform you that they are operating a spa ship and that their package start at 100 Energy Credit. The attendant mentions health benefits with the usage of the spa.");

        eData.SetImage("spa");

        eData.text.AddLine("\r\nYou have a total of " + GameMaster.current.shipManager.GetTotalAvailableEnergyCredit().ToString() + " Energy Credit.");

        eData.text.AddLine("\r\nScanner shows that the spa ship is unarmed");

        // Increments the world tag and marks the POI as triggered, so Trigger rejects this spa
        // ship afterward.
        eData.startAction = (a) =>
        {
            var tag = GameMaster.current.worldTags.GetTag("SPACE_SPA_EVENT_STARTED");
            tag.SetInt(tag.GetInt() + 1); //To make sure we pass this check
            if (GameMaster.current.shipManager.nextPOI is OverworldSpace o)
            {
                o.isEventTriggered = true;
            }
        };

        var credits = GameMaster.current.shipManager.GetTotalAvailableEnergyCredit();

        // The predicate calls GetTotalAvailableEnergyCredit on every check, so spending elsewhere
        // after the event opened is reflected; with 120 credits, for example, this 100 package is
        // offered but the 150 one is not.
        eData.AddChoice(DirectoryMaster.Item("$"), "(100 Credit) Pay for the standard spa package for the crew.", "",
            () => GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 100, null,
            delegate {
                GameMaster.current.shipManager.RemoveEnergyCredit(100);
                OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Your crew spent sometime in the spa and returned relaxed and ready."));
                // Effects are applied to each crew member returned by GetCrew at the moment of
                // purchase.
                foreach(var crew in GameMaster.current.shipManager.GetCrew())
                {
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_heal"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_acc"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_cc"));
                }

                eData.ForceEnd();
            }
        );

        credits = GameMaster.current.shipManager.GetTotalAvailableEnergyCredit();

        // The premium package applies spa_heal2 instead of spa_heal and adds spa_dodge and
        // spa_max_hp on top of the spa_acc and spa_cc effects.
        eData.AddChoice(DirectoryMaster.Item("$$"), "(150 Credit) Pay for the premium spa package for the crew.", "",
            () => GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 150, null,
            delegate {
                GameMaster.current.shipManager.RemoveEnergyCredit(150);
                OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("Your crew spent some quality time in the spa and returned focused and ready."));
                foreach(var crew in GameMaster.current.shipManager.GetCrew())
                {
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_heal2"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_acc"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_cc"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_dodge"));
                    crew.AppliedCombatEffect(DirectoryMaster.CombatAbilityEffect("spa_max_hp"));
                }

                eData.ForceEnd();
            }
        );

        // Requires an armed ship, checked whenever the choices are evaluated; picking it ends the
        // event.
        eData.AddChoice(DirectoryMaster.Item("rob"), "(Hostile) Rob the spa ship.", "",
        () => GameMaster.current.shipManager.IsShipArmed(), null,
        delegate {
            eData.ForceEnd();
        }
        );

        eData.AddChoice(DirectoryMaster.Item("open_fire"), "(Hostile) Open fire on the spa ship.", "",
        () => GameMaster.current.shipManager.IsShipArmed(), null,
        delegate {
            eData.ForceEnd();
        }
        );

        eData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "",
        null, null,
        delegate {
        }
        );

        return eData;
    }
}
