/*
 * Defines the customs inspection event met on arrival at a non-hostile trader station. Trigger
 * decides whether the event fires. GenerateEvent builds the text, a start action that blocks the
 * station and counts the event in a world tag, and four choices. The bribe choices run
 * OfferSmallBribe or OfferLargeBribe, which can fall back to ConductInspection, and accepting runs
 * ConductInspection directly. Refusing sets a flag captured by the choice lambdas, and that flag
 * disables the bribe and accept choices.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using Steamworks;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;

public class TraderStationInspectionTrigger : EventTrigger {
	/// <summary>
	/// Returns true only when the next POI is a non-hostile OverworldStation, the ship is not in
	/// transit and the station's arrival event is "INSPECTION"; otherwise it returns null rather
	/// than false.
	/// </summary>
	public override bool? Trigger() {
		GameMaster.current.worldTags.GetTag("TRADER_STATION_INSPECTION_STARTED");
		if (GameMaster.current.shipManager.nextPOI is OverworldStation && !((OverworldStation)GameMaster.current.shipManager.nextPOI).isHostile && !GameMaster.current.shipManager.isTransit && ((OverworldStation)GameMaster.current.shipManager.nextPOI).generatedStation.GetArrivalEvent().Equals("INSPECTION")) {
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent() {
		EventData generatedEvent = new EventData();
		generatedEvent.SetText("Trade Station Arrival", "You have arrived at a space station!");
		// A blank line separates the greeting from the station description that follows.
		generatedEvent.text.AddLine("\r\n", true);
		if (GameMaster.current.shipManager.nextPOI is OverworldStation)
			generatedEvent.text.Add(((OverworldStation)GameMaster.current.shipManager.nextPOI).generatedStation.CreateStationDescription());
		generatedEvent.text.AddLine("\r\nThe port authority greets your ship and a custom officier is demanding a inspection of the cargo hold before you can visit the station.", true, RenderHandler.ColorPalette.LightOrange);
		generatedEvent.SetImage("event_inspection");

		generatedEvent.startAction = (a) => {
			// Called first when the event starts; the outcome methods below later set blockStation
			// to false.
			a.BlockStation();
			var tag = GameMaster.current.worldTags.GetTag("TRADER_STATION_INSPECTION_STARTED");
			// Counts how many times this event has started in the
			// TRADER_STATION_INSPECTION_STARTED tag.
			tag.SetInt(tag.GetInt() + 1);
			if (GameMaster.current.shipManager.nextPOI is OverworldSpace)
				((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered = true;
		};

		// Captured by every choice lambda below, so each generated event has its own flag;
		// refusing sets it, and the other three conditions then turn false.
		bool refusedInspection = false;

		// Offered only while total energy credit is at least 100, the amount OfferSmallBribe
		// deducts without checking again.
		generatedEvent.AddChoice(DirectoryMaster.Item("$", true), "(Bribe) Offer 100 Energy Credit to avoid inspection.", "", () =>
			GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 100 && !refusedInspection,
			null,
			() => {
				OfferSmallBribe(generatedEvent);
			});

		generatedEvent.AddChoice(DirectoryMaster.Item("$$", true), "(Bribe) Offer 200 Energy Credit to avoid inspection.", "", () =>
			GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= 200 && !refusedInspection,
			null, () => {
				OfferLargeBribe(generatedEvent);
			});

		generatedEvent.AddChoice(DirectoryMaster.Item("ok", true), "Accept the inspection", "", () => !refusedInspection, null,
			() => {
				ConductInspection(generatedEvent);
			});

		// Passes no condition, unlike the other choices, so refusedInspection does not gate it.
		generatedEvent.AddChoice(DirectoryMaster.Item("cancel", true), "Refuse the inspection and leave the station.", "", null, null,
			() => {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   You refuse the inspection and leave quickly before the Station's border service can pursuit you.", RenderHandler.ColorPalette.LightYellow));
				refusedInspection = true;
			});

		return generatedEvent;
	}

	public static void ConductInspection(EventData e) {
		OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The custom officier arrived on your ship and begin the inspection... ", RenderHandler.ColorPalette.LightYellow));
		(int count, int fines) = GameMaster.current.shipManager.InspectCargoHold();

		if (count == 0) {
			OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The inspection is finished and no contraband was found, you are clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
		}
		else {
			OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The inspection is finished and " + count + " contrabands were found!", RenderHandler.ColorPalette.LightRed));
			OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The countrabands items are confiscated and you are order to be fined " + fines + " Credit for attempting to smuggle contraband!", RenderHandler.ColorPalette.LightRed));
			// The fine is taken only if it can be paid in full; otherwise nothing is deducted and
			// the crew is jailed.
			if (GameMaster.current.shipManager.GetTotalAvailableEnergyCredit() >= fines) {
				GameMaster.current.shipManager.RemoveEnergyCredit(fines);
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   You paid the fine and you are now clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
			}
			else {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   You do not have enough Credit to paid the fine. Your crew was arrested and jailed by the Station's security force.", RenderHandler.ColorPalette.LightRed));
			}
		}
		// Reached after every outcome, including the one where the crew is jailed.
		e.blockStation = false;
	}

	public static void OfferSmallBribe(EventData e) {
		// Stays false unless the next POI is a station that reports a crisis.
		bool stationHaveCrisis = false;

		if (GameMaster.current.shipManager.nextPOI is OverworldStation)
			stationHaveCrisis = ((OverworldStation)GameMaster.current.shipManager.nextPOI).generatedStation.IsStationHaveCrisis();

		// A crisis lowers the refusal roll from 20 to 5. A refusal charges no bribe and goes to
		// ConductInspection, so fines can still apply.
		if (stationHaveCrisis) {
			if (RNG.Roll(5)) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   Even considering the ongoing economic hardship on their station, the custom officier still refuse the bribe and is on route with a security team to conduct an inspection!", RenderHandler.ColorPalette.LightRed));
				ConductInspection(e);
			}
			else {
				// Not rechecked here; the choice condition already required at least 100 credit.
				GameMaster.current.shipManager.RemoveEnergyCredit(100);
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   Considering the ongoing crisis on their station, the custom officier quickly accept the bribe and you are clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
				e.blockStation = false;
			}
		}
		else {
			if (RNG.Roll(20)) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The custom officier refuse the bribe and is on route with a security team to conduct an inspection!", RenderHandler.ColorPalette.LightRed));
				ConductInspection(e);
			}
			else {
				GameMaster.current.shipManager.RemoveEnergyCredit(100);
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The custom officier accept the bribe and you are clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
				e.blockStation = false;
			}
		}
	}

	/// <summary>
	/// Same flow as OfferSmallBribe, but costs 200 credit, with refusal rolls of 1 under a crisis
	/// and 10 otherwise.
	/// </summary>
	public static void OfferLargeBribe(EventData e) {
		bool stationHaveCrisis = false;

		if (GameMaster.current.shipManager.nextPOI is OverworldStation)
			stationHaveCrisis = ((OverworldStation)GameMaster.current.shipManager.nextPOI).generatedStation.IsStationHaveCrisis();

		if (stationHaveCrisis) {
			if (RNG.Roll(1)) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   Even considering the ongoing economic hardship on their station, the custom officier still refuse the bribe and is on route with a security team to conduct an inspection!", RenderHandler.ColorPalette.LightRed));
				ConductInspection(e);
			}
			else {
				GameMaster.current.shipManager.RemoveEnergyCredit(200);
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   Considering the ongoing crisis on their station, the custom officier quickly accept the bribe and you are clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
				e.blockStation = false;
			}
		}
		else {
			if (RNG.Roll(10)) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The custom officier refuse the bribe and is on route with a security team to conduct an inspection!", RenderHandler.ColorPalette.LightRed));
				ConductInspection(e);
			}
			else {
				GameMaster.current.shipManager.RemoveEnergyCredit(200);
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().Add("   The custom officier accept the bribe and you are clear to dock with the station.", RenderHandler.ColorPalette.LightGreen));
				e.blockStation = false;
			}
		}
	}
}
