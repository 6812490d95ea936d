/*
 * Builds the travelling merchant encounter, using the shared Trigger test with the identifier
 * "scalper_ship". It counts SPACE_SCALPER_EVENT_STARTED on start and flags the space as triggered.
 * The merchant gets a trade sheet but no discount and no payment restriction. The hostile choices
 * depend on whether the ship is armed.
 */
using UnityEngine;

public class SpaceScalperTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_SCALPER_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("scalper_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Travelling Merchant", "You arrive at a cargo ship. The captain contacts you and introduce themself as business man. They sell critially needed supplies at a premium price.");
		eventData.SetImage("event_scalper");
		// The merchant is created before startAction is assigned; nothing in between depends on
		// that order.
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "Travelling Merchant";
		gameCharacterItem.BarterEnable(TradeSheet.GetTravellingMerchantShop());
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_SCALPER_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		eventData.AddChoice(DirectoryMaster.Item("trade"), "(Trade) See what they have to offer.", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate
		{
		});
		// Both hostile choices use IsShipArmed as their predicate, and their actions are empty.
		eventData.AddChoice(DirectoryMaster.Item("rob"), "(Hostile) Rob the scalper.", "", () => GameMaster.current.shipManager.IsShipArmed(), null, delegate
		{
		});
		eventData.AddChoice(DirectoryMaster.Item("open_fire"), "(Hostile) Open fire on the scalper.", "", () => GameMaster.current.shipManager.IsShipArmed(), null, delegate
		{
		});
		return eventData;
	}
}
