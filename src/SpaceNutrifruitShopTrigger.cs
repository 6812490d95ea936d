/*
 * Builds the pastel drone shop encounter, using the Trigger test shared by the other space events
 * with the identifier "nutrifruit_drone". GenerateEvent sets up a merchant that accepts only
 * power_source_item payment. The keycard choice empties that merchant's barter stock into a loot
 * container. The keycard, loot and barter choices share the merchant, the container and cardUsed
 * through their closures.
 */
using QFSW.QC;
using UnityEngine;

public class SpaceNutrifruitShopTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_NUTRIFRUIT_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("nutrifruit_drone") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Pastel Drone Ship", "You have arrived at a lone autonomous merchant drone ship with pastel inc.'s logo. The onboard ship AI have contacted you and offer to browse their wares while pitching about the quality of pastel's products.");
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_NUTRIFRUIT_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "pastel Drone Shop (Credit Only)";
		gameCharacterItem.BarterEnable(TradeSheet.GetGenericPastelShop());
		// No vendor discount is configured for this shop, only the accepted payment tag.
		BarterHelper.SetOnlyAcceptTaggedItemAsPayment(new System.Collections.Generic.List<string>
		{
			"power_source_item"
		}, gameCharacterItem);
		eventData.AddChoice(DirectoryMaster.Item("trade"), "Browse wares", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		eventData.AddChoice(DirectoryMaster.Item("open_fire"), "Open fire on the drone ship.", "", null, null, delegate
		{
		});
		GameItem container = DirectoryMaster.Item("lootbox_medium");
		// container and cardUsed are captured so that Check Loot reopens the same container the
		// keycard filled.
		bool cardUsed = false;
		// The predicate checks only that a pastel_keycard is on the ship; cardUsed is not part of
		// it.
		eventData.AddChoice(DirectoryMaster.Item("keycard"), "[pastel Keycard] Use Keycard.", "", () => GameMaster.current.shipManager.IsShipHaveItem("pastel_keycard"), null, delegate
		{
			GameMaster.current.shipManager.RemoveItemFromShip("pastel_keycard");
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\n'pastel Droneship: Level X access detected, unlocking access...", RenderHandler.ColorPalette.LightGray));
			// Each item in the merchant's barter inventory is handed to the container. The keycard
			// therefore yields the shop's own stock rather than newly created items.
			foreach (GameItem childItem in gameCharacterItem.barterInventory.childItems)
			{
				// TAG_NOT_PURCHASED is disabled on each item before it is offered to the
				// container.
				childItem.DisableTag(GameCharacterItem.TAG_NOT_PURCHASED, false);
				GraphUtils.TryAcceptAll(container, childItem);
			}
			OverlayHandler.current.ShowInventory(container);
			cardUsed = true;
		});
		// The second predicate returns cardUsed, so this choice depends on the keycard action
		// having run.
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
