/*
 * Builds the repair ship encounter, using the shared Trigger test with the identifier
 * "repair_ship". GenerateEvent reads the missing hull points once and prices two repair services
 * from that number. It also adds a merchant that accepts only power_source_item payment. The start
 * action counts SPACE_REPAIR_SHIP_EVENT_STARTED, flags the space as triggered, and appends a hull
 * status line using a freshly read value.
 */
using QFSW.QC;
using UnityEngine;

public class SpaceRepairShipTrigger : EventTrigger
{
	public override bool? Trigger()
	{
		GameMaster.current.worldTags.GetTag("SPACE_REPAIR_SHIP_EVENT_STARTED");
		OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
		if (overworldSpace != null && overworldSpace.identifier.Equals("repair_ship") && !GameMaster.current.shipManager.isTransit && !overworldSpace.isEventTriggered)
		{
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent()
	{
		EventData eventData = new EventData().SetText("Repair Ship", "You arrive at a large repair ship. Aboard this ship, they have trained personnel and specialised equipments to repair any ship back to working order.");
		eventData.SetImage("mechanic");
		eventData.text.AddLine("\r\nThe repair ship's foreman greets you and ask you what do you need.", true, RenderHandler.ColorPalette.LightGreen);
		// This value is read at generation time, and the prices below are derived from it.
		int missingHullPoint = GameMaster.current.shipManager.CheckMissingHullPoint();
		// This start action takes the EventData as e and writes its status line through it.
		eventData.startAction = delegate(EventData e)
		{
			TagState tag = GameMaster.current.worldTags.GetTag("SPACE_REPAIR_SHIP_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			OverworldSpace overworldSpace = GameMaster.current.shipManager.nextPOI as OverworldSpace;
			if (overworldSpace != null)
			{
				overworldSpace.isEventTriggered = true;
			}
			// The value is read again when the event starts, for the status line only. juryPrice
			// and replacePrice were already copied out as ints, so this read does not change them.
			missingHullPoint = GameMaster.current.shipManager.CheckMissingHullPoint();
			if (missingHullPoint == 0)
			{
				e.text.AddLine("\r\nYour ship's hull is currently in perfect condition.", true, RenderHandler.ColorPalette.LightGreen);
			}
			else
			{
				e.text.AddLine("\r\nYour ship is currently missing " + missingHullPoint + " hull point.", true, RenderHandler.ColorPalette.LightYellow);
			}
		};
		GameCharacterItem gameCharacterItem = DirectoryMaster.CharacterItem("merchant");
		gameCharacterItem.name = "Repair Ship (Credit Only)";
		gameCharacterItem.BarterEnable(TradeSheet.GetRepairShipShop());
		BarterHelper.SetOnlyAcceptTaggedItemAsPayment(new System.Collections.Generic.List<string>
		{
			"power_source_item"
		}, gameCharacterItem);
		// Worked example: 15 missing points gives juryPrice 15 and replacePrice 15 * 2 + 10 = 40.
		// With 0 missing, the prices are 0 and 10.
		int juryPrice = missingHullPoint;
		int replacePrice = missingHullPoint * 2 + 10;
		// The predicate compares total available energy credit with the fixed price. The action
		// removes that credit before calling RepairFullHull with true.
		eventData.AddChoice(DirectoryMaster.Item("ok"), "(" + juryPrice + " Credit) Pay for Jury-Rigged Repair service.", "", () => GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= juryPrice, null, delegate
		{
			GameMaster.current.shipManager.RemoveEnergyCredit(juryPrice);
			GameMaster.current.shipManager.RepairFullHull(true);
			eventData.text.AddLine("\r\nYour ship was repaired to full, but the overral maximal hull intergrety has been reduced.", true, RenderHandler.ColorPalette.LightGreen);
		});
		// This has the same shape as the jury-rigged choice, but it uses replacePrice and passes
		// juryRigged false.
		eventData.AddChoice(DirectoryMaster.Item("ok"), "(" + replacePrice + " Credit) Pay for Replace and Repair service.", "", () => GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= replacePrice, null, delegate
		{
			GameMaster.current.shipManager.RemoveEnergyCredit(replacePrice);
			GameMaster.current.shipManager.RepairFullHull(juryRigged: false);
			eventData.text.AddLine("\r\nYour ship has been repair using proper replacement parts and it is now in factory new condition.", true, RenderHandler.ColorPalette.LightGreen);
		});
		eventData.AddChoice(DirectoryMaster.Item("trade"), "Browse wares.", "", null, null, delegate
		{
			gameCharacterItem.BarterShow();
		});
		eventData.AddChoice(DirectoryMaster.Item("cancel"), "Do nothing for now.", "", null, null, delegate
		{
		});
		return eventData;
	}
}
