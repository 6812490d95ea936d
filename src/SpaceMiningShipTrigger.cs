/*
 * Builds the mining ship encounter. Trigger answers true only when the ship's next point of
 * interest is an OverworldSpace with identifier "mining_ship", the ship is not in transit, and
 * that space has not had its event triggered. GenerateEvent assembles the text, a start action, a
 * merchant and four choices. The start action bumps the SPACE_MINING_SHIP_EVENT_STARTED counter
 * and sets isEventTriggered on the space, so Trigger stops matching that same space once the event
 * has begun.
 */
using QFSW.QC;
using UnityEngine;

public class SpaceMiningShipTrigger : EventTrigger
{
	/// <summary>
	/// The result is either true or null, never false. Null is returned whenever any one of the
	/// four conditions fails.
	/// </summary>
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_MINING_SHIP_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("mining_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Mining Ship", "You arrive at a small mining ship. It is equipped with a set of mining drill and behind it a large cargo hold.");
		eventData.SetImage("event_miner");
		eventData.text.AddLine("\r\nThe ship captain contacts you and ask if you are here to take Offload.", true, RenderHandler.ColorPalette.LightGray);
		// The space is read again from nextPOI when the event starts instead of being captured
		// here. The null check skips the flag if nextPOI is not an OverworldSpace at that moment.
		eventData.startAction = delegate
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_MINING_SHIP_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
		};
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "Miner's Offload (Credit Only)";
		gameCharacterItem.BarterEnable(TradeSheet.GetMinerOffload());
		// The tag list and the amount list are parallel by index, so ORE_TAG pairs with -50.
		// Adding a tag needs an amount at the same position.
		BarterHelper.SetVendorDiscount(gameCharacterItem, new System.Collections.Generic.List<string>
		{
			"ORE_TAG"
		}, new System.Collections.Generic.List<int>
		{
			-50
		});
		// Payment is limited to items carrying either of these two tags.
		BarterHelper.SetOnlyAcceptTaggedItemAsPayment(new System.Collections.Generic.List<string>
		{
			"power_source_item", 
			"NAV_DISK_MINING_TAG"
		}, gameCharacterItem);
		// gameCharacterItem is captured by this delegate, so the barter window opens the merchant
		// configured above.
		eventData.AddChoice(DirectoryMaster.Item("trade"), "Yes", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		eventData.AddChoice(DirectoryMaster.Item("question"), "What is Offloading?", "", null, null, delegate
		{
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\nThe ship captain explain to you that Offloading is when a miner sell their ore at a discount to a cargo ship, so they can return to mining and the cargo ship will take the ore and sell it at a refinery station for a profit.\r\nIt is more profitable for them to Offload and keep mining than transporting and finding a trade station with a refinery themself.", RenderHandler.ColorPalette.LightGray));
		});
		eventData.AddChoice(DirectoryMaster.Item("ok"), "Is there anything we can sell you?", "", null, null, delegate
		{
			OverlayHandler.current.PushEventRichText(new RichTextBuilder(100).Add("\r\nThe ship captain tell you that if you have visited a asteroid suitable for mining recently, they will gladly pay for the nav disk.", RenderHandler.ColorPalette.LightGreen));
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate
		{
		});
		return eventData;
	}
}
