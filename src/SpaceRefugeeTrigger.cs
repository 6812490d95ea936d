/*
 * Builds the refugee ship encounter, using the shared Trigger test with the identifier
 * "refugee_ship". GenerateEvent picks its greeting from the player's own ship type. It configures
 * a barter merchant whose discounts and accepted payment use the same three tags. It then adds
 * choices whose actions call ForceEnd. The start action counts SPACE_REFUGEE_EVENT_STARTED and
 * flags the space as triggered.
 */
using UnityEngine;

public class SpaceRefugeeTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_REFUGEE_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("refugee_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Friendly Refugee Ship", "You have arrived to a makeshift ship. They are a group of a spacers banding together trying to survive in the Subspace.");
		eventData.SetImage("event_refugee");
		// This compares the player's own ship, not the visited space. A ship identified as
		// refugee_ship gets the two-line fellow-spacer greeting; any other ship gets the single
		// combined line.
		if (GameMaster.current.shipManager.ship.identifier.Equals("refugee_ship"))
		{
			eventData.text.AddLine("Their ship looks much like your own. The captain of the ship contacts you via the comms and greet you as an fellow spacer.", true, RenderHandler.ColorPalette.LightGreen);
			eventData.text.AddLine("The crew is transporting paying passengers between trader station and will be glad to barter for a fresh Nav Disk to a station or food and drink.", true, RenderHandler.ColorPalette.LightGreen);
		}
		else
		{
			eventData.text.AddLine("The captain of the ship contacts you via the comms. The crew is transporting paying passengers between trader station and will be glad to barter for a fresh Nav Disk to a station or food and drink.", true, RenderHandler.ColorPalette.LightGreen);
		}
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_REFUGEE_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "Makeshift Ship Barter";
		gameCharacterItem.BarterEnable(TradeSheet.GetRefugeeShipShop());
		// The lists are parallel by index: FOOD pairs with 20, LIQUID_CONTAINER_TAG with 20, and
		// NAV_DISK_TRADER_STATION_TAG with 50. A new tag needs an amount at the same position.
		BarterHelper.SetVendorDiscount(gameCharacterItem, new System.Collections.Generic.List<string>
		{
			"FOOD", 
			"LIQUID_CONTAINER_TAG", 
			"NAV_DISK_TRADER_STATION_TAG"
		}, new System.Collections.Generic.List<int>
		{
			20, 
			20, 
			50
		});
		// The accepted payment tags repeat the three discount tags, so anything offered in payment
		// is also an item the discount applies to.
		BarterHelper.SetOnlyAcceptTaggedItemAsPayment(new System.Collections.Generic.List<string>
		{
			"FOOD", 
			"LIQUID_CONTAINER_TAG", 
			"NAV_DISK_TRADER_STATION_TAG"
		}, gameCharacterItem);
		eventData.AddChoice(DirectoryMaster.Item("trade"), "Barter", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		// Both hostile choices and the do-nothing choice only call ForceEnd on the captured
		// eventData. No combat or loot is run here.
		eventData.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Open fire on the makeshift ship.", "", null, null, delegate
		{
			eventData.ForceEnd();
		});
		eventData.AddChoice(DirectoryMaster.Item("ok"), "(Hostile) Rob the makeshift ship.", "", null, null, delegate
		{
			eventData.ForceEnd();
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing.", "", null, null, delegate
		{
			eventData.ForceEnd();
		});
		return eventData;
	}
}
