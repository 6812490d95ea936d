/*
 * Models a marketplace order for a number of one item type, and decides when orders appear and how
 * they are filled. StartDay skips intro days and a locked marketplace. It may then add a
 * revolution request on certain weekdays, rolls for upper- and lower-level requests by reputation,
 * and adds scripted ones at fixed offsets from the unlock day. ActivateRequest appends to
 * PlayerStore.Instance.storeRequests and records unique IDs in seenRequest, and CanActivateRequest
 * checks both. FillRequest destroys matching owned items, running delivery checks on each, and
 * pays credits and reputation once the required count is met.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreRequest
{
	[ES3Serializable]
	public string title;

	[ES3Serializable]
	public string id;

	[ES3Serializable]
	public string description;

	[ES3Serializable]
	public string factionId;

	[ES3Serializable]
	public string requestedItem;

	[ES3Serializable]
	public bool useCustomItemName;

	[ES3Serializable]
	public string requesterName;

	[ES3Serializable]
	public int duration;

	[ES3Serializable]
	public string requiredItem;

	[ES3Serializable]
	public int requiredItemCount = 1;

	[ES3Serializable]
	public int creditReward;

	[ES3Serializable]
	public int reputationReward;

	[ES3Serializable]
	public bool isUnique;

	[ES3Serializable]
	public string sourceEventId = "";

	/// <summary>
	/// Starts these two as empty strings rather than null; the other string fields stay null until
	/// set, except sourceEventId.
	/// </summary>
	public StoreRequest()
	{
		factionId = "";
		requesterName = "";
	}

	public static void StartDay()
	{
		// Unless skipIntro is set, no request starts while the day counter is 8 or below.
		if (!PlayerStore.Instance.skipIntro && StoreStation.GetDayCounter() <= 8)
		{
			return;
		}
		if (!NetworkUpgrade.IsMarketplaceRequestsUnlocked())
		{
			return;
		}
		// The day counter mod 7 picks a weekday. On 5 a roll of 80 adds a revolution request, and
		// on 1 a revolution sympathizer gets one with no roll. Either may still add nothing if a
		// request with the same ID is active or was seen as unique.
		if (StoreReputation.IsPerkUnlocked("REV_REQUEST") && StoreStation.Instance.dayCounter % 7 == 5 && RNG.Roll(80))
		{
			ActivateRequest(GetRandomRevRequest());
		}
		if (StoreReputation.IsPerkUnlocked("REV_REQUEST") && StoreStation.Instance.dayCounter % 7 == 1 && StartingPerk.IsRevolutionSympathizer())
		{
			ActivateRequest(GetRandomRevRequest());
		}
		_ = PlayerStore.Instance.devMode;
		HandleUpperLevelRequest();
		HandleLowerLevelRequest();
		HandleMinorScriptedRequest();
	}

	public static void HandleUpperLevelRequest()
	{
		// The roll chance is 8 by default, 4 below -25 and 12 at 25 or more, so exactly -25 keeps
		// 8. A hit then picks the plain rare-item request on a roll of 75 and the charity version
		// otherwise.
		int uLReputation = StoreReputation.GetULReputation();
		int chance = 8;
		if (uLReputation < -25)
		{
			chance = 4;
		}
		if (uLReputation >= 25)
		{
			chance = 12;
		}
		if (RNG.Roll(chance))
		{
			if (RNG.Roll(75))
			{
				ActivateRequest(StoreRequestList.ULRareItemRequest());
			}
			else
			{
				ActivateRequest(StoreRequestList.ULRareItemCharityRequest());
			}
		}
	}

	/// <summary>
	/// Uses the same reputation bands as the upper-level handler but with chances 2, 4 and 6; force
	/// replaces them with 100.
	/// </summary>
	public static void HandleLowerLevelRequest(bool force = false)
	{
		int lLReputation = StoreReputation.GetLLReputation();
		int chance = 4;
		if (lLReputation < -25)
		{
			chance = 2;
		}
		if (lLReputation >= 25)
		{
			chance = 6;
		}
		if (force)
		{
			chance = 100;
		}
		if (RNG.Roll(chance))
		{
			ActivateRequest(StoreRequestList.LowerWorkerStayAwakeRequest());
		}
	}

	public static void HandleMinorScriptedRequest()
	{
		if (PlayerStore.Instance.endlessMode)
		{
			return;
		}
		// Each scripted request fires only when the day counter minus marketplaceUnlockedDay equals
		// its exact value. CanActivateRequest keeps a still-active one from being added twice.
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 4)
		{
			ActivateRequest(StoreRequestList.MotherGalaxyBlend());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 6)
		{
			ActivateRequest(StoreRequestList.ButcherCleaver());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 8)
		{
			ActivateRequest(StoreRequestList.LunSnackBar());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 10)
		{
			ActivateRequest(StoreRequestList.LandlordSpecial());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 14)
		{
			ActivateRequest(StoreRequestList.SawyerBeer());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 18)
		{
			ActivateRequest(StoreRequestList.EnergyDrinkJackson());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 22)
		{
			ActivateRequest(StoreRequestList.LandlordSpecial2());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 26)
		{
			ActivateRequest(StoreRequestList.CrowbarSawyer());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 31)
		{
			ActivateRequest(StoreRequestList.LunRetirementParty());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 36)
		{
			ActivateRequest(StoreRequestList.LandlordSpecial3());
		}
		if (StoreStation.GetDayCounter() - PlayerStore.Instance.marketplaceUnlockedDay == 42)
		{
			ActivateRequest(StoreRequestList.UpperCitizenPetMeat());
		}
	}

	public static void ActivateRequest(StoreRequest storeRequest, bool force = false)
	{
		// force skips every CanActivateRequest check, including the active-duplicate and
		// seen-unique checks, so a forced call can add a second copy.
		if (!CanActivateRequest(storeRequest) && !force)
		{
			return;
		}
		PlayerStore.Instance.storeRequests.Add(storeRequest);
		// Unique IDs are recorded when activated, not when filled, so a unique request cannot be
		// activated again even if it is never filled.
		if (storeRequest.isUnique)
		{
			PlayerStore.Instance.seenRequest.Add(storeRequest.id);
		}
		PCUIManager.Instance.storePC.SetState(STORE_PC_STATE.NOTIFICATION);
	}

	public static bool IsRequestActive(StoreRequest storeRequest)
	{
		// Matching is by id only, so any two instances with equal ids count as the same request.
		foreach (StoreRequest storeRequest2 in PlayerStore.Instance.storeRequests)
		{
			if (storeRequest2.id.Equals(storeRequest.id))
			{
				return true;
			}
		}
		return false;
	}

	public static bool CanActivateRequest(StoreRequest storeRequest)
	{
		if (!NetworkUpgrade.IsMarketplaceRequestsUnlocked())
		{
			return false;
		}
		if (storeRequest.isUnique && PlayerStore.Instance.seenRequest.Contains(storeRequest.id))
		{
			return false;
		}
		if (IsRequestActive(storeRequest))
		{
			return false;
		}
		return true;
	}

	public bool CanFillRequest()
	{
		// Counts owned items fetched with broken: false and contraband: true that pass
		// CanThisItemFillRequest; with requiredItemCount 3 and two matches, the result is false.
		List<GameItem> allOwnedItems = EmporiumEntry.Instance.GetAllOwnedItems(broken: false, contraband: true);
		int matchingCount = 0;
		foreach (GameItem item in allOwnedItems)
		{
			if (CanThisItemFillRequest(item))
			{
				matchingCount++;
			}
		}
		if (matchingCount >= requiredItemCount)
		{
			return true;
		}
		return false;
	}

	public bool CanThisItemFillRequest(GameItem item)
	{
		if (item.identifier.Equals(requiredItem))
		{
			// Items tagged as behind a lock are refused, and a locked container qualifies only
			// when its LOCK_STATUS tag's GetBool returns true.
			if (item.IsTag("ITEM_BEHIND_LOCK_TAG"))
			{
				return false;
			}
			if (item.IsTag("LOCKED_CONTAINER_TAG") && !item.GetTagReadonly("LOCK_STATUS").GetBool())
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public void FillRequest()
	{
		List<GameItem> allOwnedItems = EmporiumEntry.Instance.GetAllOwnedItems(broken: false, contraband: true);
		int deliveredCount = 0;
		// Walks backward while destroying items. The reward and removal happen only once
		// requiredItemCount items are delivered, so with too few matches the matched items are
		// still destroyed and nothing is paid; check CanFillRequest first.
		for (int i = allOwnedItems.Count - 1; i >= 0; i--)
		{
			if (CanThisItemFillRequest(allOwnedItems[i]))
			{
				CheckDeliveredItem(allOwnedItems[i]);
				allOwnedItems[i].Destroy();
				deliveredCount++;
				if (deliveredCount >= requiredItemCount)
				{
					DispenseReward();
					PlayerStore.Instance.storeRequests.Remove(this);
					break;
				}
			}
		}
	}

	private void CheckDeliveredItem(GameItem item)
	{
		// Each delivered item is valued at its share of the credit reward, while its child items
		// not behind a lock are checked at their own vending price.
		int paidValuePerItem = GetPaidValuePerItem(item);
		VendingMachineHelper.TrackMislabelledRequestItem(item, paidValuePerItem, factionId);
		SoldItem.MarkStolenOrContrabandSale(item);
		PlayerStore.Instance.secData.CheckDeliveredStolen(item, paidValuePerItem, factionId);
		foreach (GameItem childItem in item.FindAllChildItems())
		{
			if (!childItem.IsTag("ITEM_BEHIND_LOCK_TAG"))
			{
				PlayerStore.Instance.secData.CheckDeliveredStolen(childItem, VendingMachineHelper.GetVendingPrice(childItem), factionId);
			}
		}
	}

	private int GetPaidValuePerItem(GameItem item)
	{
		// Mathf.Max prevents division by zero, and integer division rounds down: 100 credits for 3
		// items gives 33 each. A share of 0 or less, such as 2 credits for 3 items, falls back to
		// the item's vending price.
		int creditPerItem = creditReward / Mathf.Max(1, requiredItemCount);
		if (creditPerItem <= 0)
		{
			return VendingMachineHelper.GetVendingPrice(item);
		}
		return creditPerItem;
	}

	public void DispenseReward()
	{
		StoreReputation.ModReputation(factionId, reputationReward, false);
		PlayerStore.Instance.ModCash(creditReward, true);
	}

	public void OnDayStart()
	{
		// Only decrements; this method does not remove the request when duration reaches zero or
		// below.
		duration--;
	}

	public string GetFactionDisplayName()
	{
		return StoreReputation.GetFactionNameByID(factionId);
	}

	public static StoreRequest GetRandomRevRequest()
	{
		// Builds four fresh requests on every call and returns one of them.
		return RNG.GetRandomElement(new List<StoreRequest>
		{
			StoreRequestList.RevOxymore(),
			StoreRequestList.RevScrapMetal(),
			StoreRequestList.RevSecCard(),
			StoreRequestList.RevPeat()
		});
	}

	public void SetCreditReward(int creditAmount, float multiplier)
	{
		// Scales by item count and truncates toward zero: 40 credits × 1.5 × 3 items gives 180.
		// Set requiredItemCount before calling, because changing it later does not update
		// creditReward.
		creditReward = (int)((float)creditAmount * multiplier * (float)requiredItemCount);
	}
}
