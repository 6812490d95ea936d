/*
 * Turns a container of loose ammunition into a sealed, priced ammo box, and checks that box when a
 * store client inspects or buys it. Package picks the most common child item and records its
 * identifier, caliber and unit value in tags. ClientCanExposeAmmoBox, CheckSoldAmmoBox and
 * IsPackageAccurate later compare the actual children against those tags. When a client exposes a
 * box, HandleAmmoBoxCheck unpackages it, starts a confrontation dialogue built from the recorded
 * reason, and may lower reputation. Unpackage reverses Package, unlocking the box and limiting
 * what may be put back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class AmmoBoxHelper {
	// used in the game code
	public const string AMMO_BOX_PACKAGED_TAG 				= "AMMO_BOX_PACKAGED_TAG";
	public const string AMMO_BOX_TAG 						= "AMMO_BOX_TAG";
	public const string AMMO_BOX_CONTENT_TAG 				= "AMMO_BOX_CONTENT_TAG";
	public const string AMMO_BOX_CONTENT_CALIBER_TAG 		= "AMMO_BOX_CONTENT_CALIBER_TAG";
	public const string AMMO_BOX_CONTENT_UNIT_VALUE_TAG 	= "AMMO_BOX_CONTENT_UNIT_VALUE_TAG";
	public const string AMMO_BOX_EXPOSE_REASON_TAG 			= "AMMO_BOX_EXPOSE_REASON_TAG";
	public const int BASE_PRICE_22_NL 						= 14;
	public const int BASE_PRICE_22 							= 20;
	public const int BASE_PRICE_22_AP 						= 26;
	public const int BASE_PRICE_10MM_NL 					= 24;
	public const int BASE_PRICE_10MM 						= 30;
	public const int BASE_PRICE_10MM_AP 					= 36;
	public const int AMMO_BOX_SIZE 							= 6;
	public const string AMMO_TYPE_TAG 						= "AMMO_TYPE_TAG";
	public const string NORMAL_AMMO 						= "NORMAL_AMMO";
	public const string ARMOR_PIERCING_AMMO 				= "ARMOR_PIERCING_AMMO";
	public const string NON_LETHAL_AMMO 					= "NON_LETHAL_AMMO";

	/// <summary>
	/// Each confrontation dialogue opens with one of these lines, picked at random; its second line
	/// depends on the expose reason.
	/// </summary>
	private static string[] line1Options = new string[]
    {
        "Are you trying to scam me?",
        "Hey, what's this? This ammo box isn't right.",
        "Is this some kind of joke? What's with this ammo?",
		"Something's off with this ammo.",
		"You think I wouldn't notice this mess?",
		"I'm not stupid. What did you pack in here?"
    };

	/// <summary>
	/// Needs at least one child item, because the most numerous child supplies the sprite variant,
	/// name, price and content tags.
	/// </summary>
	public static void Package(GameItem item)
	{
		item.EnableTag(AMMO_BOX_PACKAGED_TAG, false);
		item.SetSpriteAndShape("Items/items_sec", "ammo_box_packed");

		// set the content of the ammo box
		IEnumerable<GameItem> children = GraphUtils.FindAllChildrenType<GameItem>(item);
		GameItem itemFound = FindMostNumerousItem(children);
		string ammoType = itemFound.GetTagReadonly(AMMO_TYPE_TAG).GetString();
		// Only the three known ammo types change the sprite; any other type string keeps the
		// packed sprite set above.
		if(ammoType == NORMAL_AMMO){
			// nothing to do, this is the default sprite
		} else if(ammoType == ARMOR_PIERCING_AMMO){
			item.SetSpriteAndShape("Items/items_sec", "ap_ammo_box_packed");
		} else if(ammoType == NON_LETHAL_AMMO){
			item.SetSpriteAndShape("Items/items_sec", "nl_ammo_box_packed");
		}
		item.EnableTag("LOCKED_CONTAINER_TAG", false);
		item.ModifyTag("LOCK_ID", state => state.Enable().SetString("AMMO_BOX_LOCK"), false);
		item.ModifyTag("LOCK_STATUS", state => state.Enable().SetBool(true), false);

		item.name = "Ammo Box (x" + AMMO_BOX_SIZE + " " + itemFound.GetDisplayName(false) + ")";
		// The price is six units of the chosen item regardless of what else the box holds; for
		// example, a child worth 20 gives a box worth 120.
		item.unitValue = itemFound.unitValue * AMMO_BOX_SIZE;
		item.shortDescription = "The label says its packaged full with " + itemFound.GetDisplayName(false) + ".";
		item.flavorText = "";

		// These three tags are the reference that the later checks compare the box contents
		// against.
		item.ModifyTag(AMMO_BOX_CONTENT_TAG, state => state.Enable().SetString(itemFound.identifier), false);
		Debug.Log("Caliber: " + itemFound.GetTagReadonly("GUN_CALIBER_TAG").GetInt());
		item.ModifyTag(AMMO_BOX_CONTENT_CALIBER_TAG, state => state.Enable().SetInt(itemFound.GetTagReadonly("GUN_CALIBER_TAG").GetInt()), false);
		item.ModifyTag(AMMO_BOX_CONTENT_UNIT_VALUE_TAG, state => state.Enable().SetInt((int)itemFound.unitValue), false );
		item.TransferGameItemTypeFrom(itemFound, true);
		LockHelper.LockUpContainer(item);
	}

	/// <summary>
	/// Reverses Package: the box drops to a value of 1, loses its content tags and copied item
	/// types, and is unlocked so it can be refilled.
	/// </summary>
	public static void Unpackage(GameItem item){
		item.DisableTag(AMMO_BOX_PACKAGED_TAG, false);
		item.name = "Ammo Box (Unpackaged)";
		item.flavorText = "A paper box used to store ammunition. This one is unpackaged";
		item.shortDescription = "Fill this box with ammunition and package it.";
		item.SetSpriteAndShape("Items/items_sec", "ammo_box");
		item.unitValue = 1;
		item.ModifyTag("LOCK_STATUS", state => state.Enable().SetBool(false), false);
		item.RemoveAllGameItemType();
		item.ModifyTag(AMMO_BOX_CONTENT_TAG, state => state.Disable().SetString(""), false);
		item.ModifyTag(AMMO_BOX_CONTENT_CALIBER_TAG, state => state.Disable().SetInt(0), false);
		item.ModifyTag(AMMO_BOX_CONTENT_UNIT_VALUE_TAG, state => state.Disable().SetInt(0), false);
		LockHelper.DisableChildBehindLock(item);
		item.contentWindow.isLocked = false;
		((GameInventory)item.contentWindow.child).mayInventoryAddItemFunc = (addedItem, parentInventory) => {
			if (addedItem.IsGameItemType("AMMUNITION") && GeneralHelper.IsItemOwned(addedItem)) {
				return true;
			}
			return false;
		};
	}

	/// <summary>
	/// Counts children per identifier and returns a representative of the largest group. The leader
	/// changes only on a strictly greater count, so a tie goes to whichever identifier reached that
	/// count first: for A, B, B, A the result is B. An empty sequence returns null.
	/// </summary>
	public static GameItem FindMostNumerousItem(IEnumerable<GameItem> items) {
		Dictionary<string, (int, GameItem)> counts = new Dictionary<string, (int, GameItem)>();
		GameItem mostNumerousItem = null;
		int maxCount = 0;

		foreach (var item in items) {
			if (!counts.ContainsKey(item.identifier)) {
				counts[item.identifier] = (1, item);
			} else {
				counts[item.identifier] = (counts[item.identifier].Item1 + 1, counts[item.identifier].Item2);
			}

			// Check if the current item has a higher count than the previous ones
			int itemCount = counts[item.identifier].Item1;
			if (itemCount > maxCount) {
				maxCount = itemCount;
				mostNumerousItem = counts[item.identifier].Item2;
			}
		}

		return mostNumerousItem;
	}

	/// <summary>
	/// On a failed check the box is opened in front of the client, and reputation drops by 5 unless
	/// the client's isAug is set.
	/// </summary>
	public static void HandleAmmoBoxCheck(GameItem item, StoreClient storeClient){
		// the check is skipped if its not packaged
		if(!item.IsTag(AMMO_BOX_PACKAGED_TAG)){
			return;
		}
		if(!IsBoxAccepted(item, storeClient)){
			Unpackage(item);
			// Unpackage leaves AMMO_BOX_EXPOSE_REASON_TAG untouched, so the reason written during
			// IsBoxAccepted is still readable here.
			int exposeReason = item.GetTagReadonly(AMMO_BOX_EXPOSE_REASON_TAG).GetInt();
			DialogUIManager.Instance.StartDialogue(storeClient.AttachConfrontResume(CreateConfrontDialog(exposeReason)), true);
			if(!storeClient.isAug){
				StoreReputation.ModCurrentClientReputation(-5, true);
			}
		}
	}

	/// <summary>
	/// Picks the three thresholds for ClientCanExposeAmmoBox from the client's tags, with the first
	/// match winning. Higher numbers are stricter for a six-round box: SECURITY and REV (6, 6, 5)
	/// notice a single missing round, while UPPER_LEVEL_CITIZEN and TOURIST (4, 3, 2) tolerate two.
	/// </summary>
	public static bool IsBoxAccepted(GameItem item, StoreClient storeClient){
		if(!item.IsTag(AMMO_BOX_PACKAGED_TAG) || !item.IsTag(AMMO_BOX_TAG)){
			return true;
		}
		if(storeClient.IsTag("SCAV")){
			return !ClientCanExposeAmmoBox(item, 5, 4, 3);
		} else if(storeClient.IsTag("LOWER_LEVEL_CITIZEN")){
			return !ClientCanExposeAmmoBox(item, 5, 4, 3);
		} else if(storeClient.IsTag("UPPER_LEVEL_CITIZEN") || storeClient.IsTag("TOURIST")){
			return !ClientCanExposeAmmoBox(item, 4, 3, 2);
		} else if(storeClient.IsTag("SECURITY") || storeClient.IsTag("REV")){
			return !ClientCanExposeAmmoBox(item, 6, 6, 5);
		} else if(storeClient.IsTag("BLACK_MARKET")){
			return !ClientCanExposeAmmoBox(item, 6, 5, 4);
		} else {
			// other clients use the default thresholds
			return !ClientCanExposeAmmoBox(item, 5, 4, 3);
		}
	}

	public static bool IsAmmoBox(GameItem item){
		if(item.IsTag(AMMO_BOX_PACKAGED_TAG) && item.IsTag(AMMO_BOX_TAG)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs three checks in order and stops at the first failure, writing its number into
	/// AMMO_BOX_EXPOSE_REASON_TAG: 1 for too few items, 2 for too few of the packaged caliber, 3
	/// for too few of the exact packaged item. With thresholds 5, 4, 3, a box of 5 rounds with 4 of
	/// the right caliber and 3 exact passes. A box of 4 rounds fails with reason 1.
	/// </summary>
	public static bool ClientCanExposeAmmoBox(GameItem item, int minItemCount, int minCorrectCaliberCount, int minExactCount){
		if(!item.IsTag(AMMO_BOX_PACKAGED_TAG) || !item.IsTag(AMMO_BOX_TAG)){
			// nothing happens here
			Debug.Log("AmmoBox: not correct item");
			return false;
		}
		string correctIdentifier = item.GetTagReadonly(AMMO_BOX_CONTENT_TAG).GetString();

		// check the quantity of items
		int count = 0;
		// Counts every child GameItem, whatever its type.
		foreach(GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item)){
			count++;
		}
		if(count < minItemCount){
			// not enough items
			Debug.Log("AmmoBox: not enough item");
			item.ModifyTag(AMMO_BOX_EXPOSE_REASON_TAG, state => state.Enable().SetInt(1), false);
			return true;
		}

		// check the caliber
		int correctCaliber = item.GetTagReadonly(AMMO_BOX_CONTENT_CALIBER_TAG).GetInt();
		int caliberCount = 0;
		foreach(GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item)){
			if(child.GetTagReadonly("GUN_CALIBER_TAG").GetInt() == correctCaliber){
				caliberCount++;
			}
		}
		if(caliberCount < minCorrectCaliberCount){
			// not enough correct caliber
			Debug.Log("AmmoBox: not enough correct caliber");
			item.ModifyTag(AMMO_BOX_EXPOSE_REASON_TAG, state => state.Enable().SetInt(2), false);
			return true;
		}
		// now the correctCount must be at least the expectedCount
		caliberCount = 0;
		foreach(GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item)){
			if(child.identifier.Equals(correctIdentifier)){
				caliberCount++;
			}
		}
		if(caliberCount < minExactCount){
			// not enough exact item
			Debug.Log("AmmoBox: not enough exact item " + caliberCount + " < " + minExactCount);
			item.ModifyTag(AMMO_BOX_EXPOSE_REASON_TAG, state => state.Enable().SetInt(3), false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Charges the player for each round in a sold box that differs from the packaged item; a null
	/// client is treated as the lower-level faction, and tourists are never charged.
	/// </summary>
	public static void CheckSoldAmmoBox(GameItem item, StoreClient storeClient){
		string faction = storeClient != null ? storeClient.clientFaction : "FACTION_LOWER_LEVEL";
		if(!item.IsTag(AMMO_BOX_PACKAGED_TAG) || !item.IsTag(AMMO_BOX_TAG)){
			return;
		}
		if(faction.Equals("FACTION_TOURIST")){
			// nothing happens here
			return;
		}
		if(!IsPackageAccurate(item)){
			string correctIdentifier = item.GetTagReadonly(AMMO_BOX_CONTENT_TAG).GetString();
			int unitValue = item.GetTagReadonly(AMMO_BOX_CONTENT_UNIT_VALUE_TAG).GetInt();
			// Counts children whose identifier differs from the packaged one.
			int caliberCount = 0;
			foreach(GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item)){
				if(!child.identifier.Equals(correctIdentifier)){
					caliberCount++;
				}
			}
			// For example, two mismatched rounds with a stored unit value of 20 give 40.
			int moneyTaken = caliberCount * unitValue;
			// take the money from the player
			PlayerStore.Instance.secData.SellBadAmmo(moneyTaken, ContrabandHelper.IsContraband(item));
		}
	}

	/// <summary>
	/// Returns true when every child has the packaged identifier; an empty box counts as accurate.
	/// </summary>
	public static bool IsPackageAccurate(GameItem item){
		// skip some checks because it should be done before
		string correctIdentifier = item.GetTagReadonly(AMMO_BOX_CONTENT_TAG).GetString();
		foreach(GameItem child in GraphUtils.FindAllChildrenType<GameItem>(item)){
			if(!child.identifier.Equals(correctIdentifier)){
				return false;
			}
		}
		return true;
	}

	// make the dialog for when the player is packaging something wrong
	public static Dialogue CreateConfrontDialog(int reason){
		// Builds a two-step dialogue spoken as CLIENT: a random opener followed by the reason
		// line.
		Dialogue dialogue = new Dialogue();
		dialogue.priority = (int)DialoguePriority.Relevant;
		string line0 = "CLIENT";
		dialogue.priority = (int)DialoguePriority.High;
		// now lets make the lines
		string line1 = RNG.GetRandomElement(line1Options);
		string line2;
		// Reasons 1 and 2 have their own lines; 3 and any other value fall through to the
		// wrong-type line.
		if(reason == 1){
			line2 = "This is not a full ammo box!";
		} else if(reason == 2){
			line2 = "You packed this with the wrong caliber!";
		} else {
			line2 = "You packed this with the wrong type of ammo!";
		}
		dialogue
		.SetText(line0, line1)
		.NextDialogue()
		.SetText(line0, line2)
		.SetEndAction(()=>{});
		return dialogue;
	}
}
