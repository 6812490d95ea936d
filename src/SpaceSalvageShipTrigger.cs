/*
 * Builds the salvage ship encounter, using the shared Trigger test with the identifier
 * "salvage_ship". It mirrors the mining ship event with its own tag counter
 * SPACE_SALVAGE_SHIP_EVENT_STARTED, image, merchant name and trade sheet. The start action
 * increments that counter and flags the space as triggered. The merchant applies discounts to
 * three material tags and accepts power_source_item or NAV_DISK_SALVAGE_TAG as payment. The two
 * question choices only push explanatory text.
 */
using QFSW.QC;
using UnityEngine;

public class SpaceSalvageShipTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_SALVAGE_SHIP_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("salvage_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Salvage Ship", "You arrive at a small mining ship. It is equipped with cranes and robotic cutters and behind it a large cargo hold.");
		eventData.SetImage("event_scav");
		eventData.text.AddLine("\r\nThe ship captain contacts you and ask if you are here to take Offload.", true, RenderHandler.ColorPalette.LightGray);
		// The space is re-read from nextPOI when the event starts, and the flag is set only if it
		// is still an OverworldSpace.
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_SALVAGE_SHIP_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "Scav's Offload (Credit Only)";
		gameCharacterItem.BarterEnable(TradeSheet.GetSalvageOffload());
		// The lists are parallel by index, so each of SCRAP_METAL, MATERIAL_TAG and
		// CONSTRUCTION_MATERIAL_TAG pairs with -50. Both lists must keep the same length and
		// order.
		BarterHelper.SetVendorDiscount(gameCharacterItem, new System.Collections.Generic.List<string>
		{
			"SCRAP_METAL", 
			"MATERIAL_TAG", 
			"CONSTRUCTION_MATERIAL_TAG"
		}, new System.Collections.Generic.List<int>
		{
			-50, 
			-50, 
			-50
		});
		// Payment is limited to items carrying one of these two tags.
		BarterHelper.SetOnlyAcceptTaggedItemAsPayment(new System.Collections.Generic.List<string>
		{
			"power_source_item", 
			"NAV_DISK_SALVAGE_TAG"
		}, gameCharacterItem);
		// gameCharacterItem is captured, so the barter window opens the merchant configured above.
		eventData.AddChoice(DirectoryMaster.Item("trade"), "Yes", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		eventData.AddChoice(DirectoryMaster.Item("question"), "What is Offloading?", "", null, null, delegate
		{
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\nThe ship captain explain to you that Offloading is when a scavenger sell their finding at a discount to a cargo ship, so they can return to salvaging and the cargo ship will take the finding and sell it at a trade station for a profit.\r\nIt is more profitable for them to Offload and keep salvaging than transporting, finding a trade station and sell the goods themself.", RenderHandler.ColorPalette.LightGreen));
		});
		eventData.AddChoice(DirectoryMaster.Item("ok"), "Is there anything we can sell you?", "", null, null, delegate
		{
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\nThe ship captain tell you that if you have visited a fresh shipwreck recently, they are interested to buy the nav disk to that location.", RenderHandler.ColorPalette.LightGreen));
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate
		{
		});
		return eventData;
	}
}
