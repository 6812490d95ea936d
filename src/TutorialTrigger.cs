/*
 * Defines the introduction event shown at the tutorial space POI. Trigger checks the next POI.
 * GenerateEvent builds the welcome text and a start action that counts the event and marks the POI
 * as triggered. It also adds four choices that each print a tutorial topic to the event overlay,
 * and a final Begin choice that points the player to the Navigation interface. Marking the POI is
 * what stops Trigger from firing there again.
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

public class TutorialTrigger : EventTrigger {
	/// <summary>
	/// Returns true only for an OverworldSpace POI with identifier "tutorial_space" whose event has
	/// not been triggered, while the ship is not in transit; otherwise it returns null.
	/// </summary>
	public override bool? Trigger() {
		var tag = GameMaster.current.worldTags.GetTag("TUTORIAL_EVENT_STARTED");
		if (GameMaster.current.shipManager.nextPOI is OverworldSpace && ((OverworldSpace)GameMaster.current.shipManager.nextPOI).identifier.Equals("tutorial_space") && !GameMaster.current.shipManager.isTransit && !((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered) {
			return true;
		}
		return null;
	}

	public override EventData GenerateEvent() {
		// The title goes to SetText, and the body is left empty and built up below.
		EventData generatedEvent = new EventData();
		generatedEvent.SetText("Welcome To Subspace", "");
		// The body is built in fragments so that resource names can be coloured separately; each
		// fragment starts with a space so it joins the previous one.
		generatedEvent.text.Add("    Your ship and crew has been mysteriously warped into the dreaded");
		generatedEvent.text.Add(" Subspace", RenderHandler.ColorPalette.LightCyan);
		generatedEvent.text.AddLine(" during its last voyage!", true);
		generatedEvent.text.Add("    You must explore and find");
		generatedEvent.text.Add(" Energy Credit", RenderHandler.ColorPalette.LightGreen);
		generatedEvent.text.Add(" and");
		generatedEvent.text.Add(" Fuel Cell", RenderHandler.ColorPalette.LightGreen);
		generatedEvent.text.Add(" to keep your ship powered and moving.");
		generatedEvent.text.Add(" Food", RenderHandler.ColorPalette.LightGreen);
		generatedEvent.text.Add(",");
		generatedEvent.text.Add(" Water", RenderHandler.ColorPalette.LightGreen);
		generatedEvent.text.Add(" and");
		generatedEvent.text.Add(" Meds", RenderHandler.ColorPalette.LightGreen);
		generatedEvent.text.Add(" to keep your crew alive.");


		generatedEvent.SetImage("event_subspace");

		// Runs when the event starts. It increments the TUTORIAL_EVENT_STARTED counter and sets
		// isEventTriggered, which makes Trigger return null for this POI from then on.
		generatedEvent.startAction = (a) => {
			var tag = GameMaster.current.worldTags.GetTag("TUTORIAL_EVENT_STARTED");
			tag.SetInt(tag.GetInt() + 1);
			if (GameMaster.current.shipManager.nextPOI is OverworldSpace)
				((OverworldSpace)GameMaster.current.shipManager.nextPOI).isEventTriggered = true;
		};

		// Each tutorial choice passes no condition and only pushes overlay text; none of them
		// changes game state.
		generatedEvent.AddChoice(DirectoryMaster.Item("question", true), "Basic Tutorial On Navigation System", "",  null, null,
			() => {
				// The loop runs once and pushes a single blank line to separate this topic from
				// earlier overlay text.
				for (int i = 0; i < 1; i++) {
					OverlayHandler.current.PushEventRichText(new RichTextBuilder().AddLine(" "));
				}
				// First block: what the Navigation System does and how module upgrades change the
				// number of POI a scan reveals.
				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.AddLine("Tutorial on Navigation System:", true, RenderHandler.ColorPalette.LightGreen, true)
					.Add("   A Navigation System is present on every ship. When the ship is powered,", RenderHandler.ColorPalette.LightGreen)
					.Add(" the Navigation System will draw energy from the ship to charge it self. Once fully charged, you can perform a scan that will reveal", RenderHandler.ColorPalette.LightGreen)
					.Add(" Points of Interest (POI).", RenderHandler.ColorPalette.LightCyan, "", true)
					.Add(" Like most Ship System, the Navigation System can be upgraded by inserting", RenderHandler.ColorPalette.LightGreen)
					.Add(" System Module.", RenderHandler.ColorPalette.LightCyan, "", true)
					.AddLine(" The number of POI scanned depends on the upgrade that the Navigation System have.", true, RenderHandler.ColorPalette.LightGreen)
				);

				// Second block: the kinds of POI, whether stations to dock with or events in
				// space.
				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.Add("  Points of Interest (POI)", RenderHandler.ColorPalette.LightCyan, "", true)
					.Add(" can be a friendly or hostile space station that you can", RenderHandler.ColorPalette.LightGreen)
					.Add(" dock", RenderHandler.ColorPalette.LightCyan, "", true)
					.Add(" with and explore with your crew.", RenderHandler.ColorPalette.LightGreen)
					.AddLine(" POI can also be a unique or recurring event that take place in space.", true, RenderHandler.ColorPalette.LightGreen)
				);
				}
			);

		// Propulsion topic: fuel cells, then how modules change speed and fuel consumption, in two
		// blocks after a blank line.
		generatedEvent.AddChoice(DirectoryMaster.Item("question", true), "Basic Tutorial On Propulsion System", "", null, null,
		() => {
			for (int i = 0; i < 1; i++) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().AddLine(" "));
				}
				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.AddLine("Tutorial on Propulsion System:", true, RenderHandler.ColorPalette.LightGreen, true)
					.Add("  A Propulsion System is present on every ship. It's used to move the ship between Points of Interest.", RenderHandler.ColorPalette.LightGreen)
					.Add(" It only consume", RenderHandler.ColorPalette.LightGreen)
					.Add(" Exotic Fuel Cell", RenderHandler.ColorPalette.LightCyan, "", true)
					.AddLine(" placed inside the System's inventory", true, RenderHandler.ColorPalette.LightGreen)
				);

				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.Add("  Like most Ship System, the Propulsion System can be upgraded by inserting", RenderHandler.ColorPalette.LightGreen)
					.Add(" System Module.", RenderHandler.ColorPalette.LightCyan, "", true)
					.AddLine(" Propulsion Speed and Fuel Consumption depends on the System's upgrade.", true, RenderHandler.ColorPalette.LightGreen)
				);
			}
		);

		// Hull topic: integrity and armor in the first block, then repair and maintenance rate in
		// the second.
		generatedEvent.AddChoice(DirectoryMaster.Item("question", true), "Basic Tutorial On Ship Hull", "", null, null,
		() => {
			for (int i = 0; i < 1; i++) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().AddLine(" "));
				}
				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.AddLine("Tutorial on Ship Hull:", true, RenderHandler.ColorPalette.LightGreen, true)
					.Add("  The hull of your ship is the only thing protecting the crew against the vaccum of subspace!", RenderHandler.ColorPalette.LightGreen)
					.Add(" If the hull's", RenderHandler.ColorPalette.LightGreen)
					.Add(" Integrity", RenderHandler.ColorPalette.LightCyan, "", true)
					.Add(" reach 0, the ship will break and the crew will be killed!", RenderHandler.ColorPalette.LightGreen)
					.Add(" Armor", RenderHandler.ColorPalette.LightCyan, "", true)
					.AddLine(" can reduce the damage the Hull take.", true, RenderHandler.ColorPalette.LightGreen)
				);

				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.Add("  Ship Hull can be repaired at a", RenderHandler.ColorPalette.LightGreen)
					.Add(" Ship Mechanic. Maintenance Rate", RenderHandler.ColorPalette.LightCyan, "", true)
					.AddLine(" is a multiplier defining how easy a Hull can be repaired.", true, RenderHandler.ColorPalette.LightGreen)
				);
			}
		);

		// The crew survival topic covers only thirst, in a single block.
		generatedEvent.AddChoice(DirectoryMaster.Item("question", true), "Basic Tutorial On crew survival", "", null, null,
		() => {
			for (int i = 0; i < 1; i++) {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder().AddLine(" "));
				}
				OverlayHandler.current.PushEventRichText(
				new RichTextBuilder()
					.AddLine("Tutorial on Crew Survival:", true, RenderHandler.ColorPalette.LightGreen, true)
					.AddLine(" All crewmate have a", true, RenderHandler.ColorPalette.LightGreen)
					.Add(" Thirst", RenderHandler.ColorPalette.LightCyan, "", true)
					.Add(" stat. If it reaches 0, the crewmate will die.", RenderHandler.ColorPalette.LightGreen)
					.Add(" Low thirst will give a penalty to that crewmate in combat,", RenderHandler.ColorPalette.LightOrange)
					.Add(" so make sure the crew stays hydrated. Drinks can be found in POI all over the Subspace.", RenderHandler.ColorPalette.LightGreen)
				);
			}
		);


		// Begin is the only choice that points the player to an action: starting a scan in the
		// Navigation interface.
		generatedEvent.AddChoice(DirectoryMaster.Item("ok", true), "Begin.", "", null, null,
			() => {
				OverlayHandler.current.PushEventRichText(new RichTextBuilder()
						.Add("You can start exploring the Subspace by starting a Scan in the ", RenderHandler.ColorPalette.LightGreen)
						.Add("Navigation", RenderHandler.ColorPalette.LightCyan, "",true)
						.Add(" Interface", RenderHandler.ColorPalette.LightGreen)
					);
			}); 

		return generatedEvent;
	}

}
