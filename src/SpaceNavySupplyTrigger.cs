/*
 * Builds the navy supply ship encounter. It uses the same Trigger test as the other space events,
 * against the identifier "navy_supply_ship". The start action counts
 * SPACE_NAVY_SUPPLY_EVENT_STARTED and flags the space as triggered. The keycard and loot choices
 * share a container and a cardUsed flag through their closures. Spending a keycard fills the
 * container and flips the flag that the loot choice reads.
 */
using QFSW.QC;
using UnityEngine;

public class SpaceNavySupplyTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_NAVY_SUPPLY_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("navy_supply_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Republic Navy Supply Ship", "You have arrived at a lone autonomous supply ship with the Republic marking.");
		eventData.text.AddLine("\r\nThis type of supply ship are known to carry military grade supplies and equipments. They are fully autonomous and carry no crew.", true, RenderHandler.ColorPalette.LightGreen);
		eventData.text.AddLine("\r\nTheir onboard ship AI contacts you and warn you that they are part of the Republic Navy any hostile action will trigger retaliation from the Republic Navy.", true, RenderHandler.ColorPalette.LightOrange);
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_NAVY_SUPPLY_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		// The open-fire choice has an empty action.
		eventData.AddChoice(DirectoryMaster.Item("open_fire"), "Open fire on the drone ship.", "", null, null, delegate
		{
		});
		GameItem container = DirectoryMaster.Item("lootbox_medium");
		// container and cardUsed are captured by the delegates below. They therefore live as long
		// as the event, and the loot choice can reopen the same filled container later.
		bool cardUsed = false;
		// The first predicate requires a republic_keycard on the ship and cardUsed still false.
		// The keycard can therefore be spent at most once per event.
		eventData.AddChoice(DirectoryMaster.Item("keycard"), "[Republic Keycard] Use Keycard.", "", () => GameMaster.current.shipManager.IsShipHaveItem("republic_keycard") && !cardUsed, null, delegate
		{
			GameMaster.current.shipManager.RemoveItemFromShip("republic_keycard");
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\n'Republic Supply Ship Ai: Level X access detected, unlocking access...", RenderHandler.ColorPalette.LightGray));
			// This loop runs exactly once and adds a single energy_credit.
			for (int i = 0; i < 1; i++)
			{
				GameItem obj = DirectoryMaster.Item("energy_credit");
				GraphUtils.TryAcceptAll(container, obj);
			}
			GameItem obj2 = DirectoryMaster.Item("armor_titan10");
			GraphUtils.TryAcceptAll(container, obj2);
			// RNG.Roll(5) decides whether a fresh republic_keycard is also placed in the
			// container.
			if (RNG.Roll(5))
			{
				GraphUtils.TryAcceptAll(container, DirectoryMaster.Item("republic_keycard"));
			}
			OverlayHandler.current.ShowInventory(container);
			// cardUsed is set only after the container is shown, and it is what unlocks the Check
			// Loot choice.
			cardUsed = true;
		});
		// This choice passes its predicate in the second slot, and that predicate returns
		// cardUsed, so it depends on the keycard action having run.
		eventData.AddChoice(DirectoryMaster.Item("loot"), "Check Loot.", "", null, () => cardUsed, delegate
		{
			OverlayHandler.current.ShowInventory(container);
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate
		{
		});
		return eventData;
	}
}
