/*
 * Holds the commissary's stock and the credit available to spend there. The constructor seeds
 * seven items and runs two type restocks. Each new day runs a type restock, whose size is set by
 * the market modifiers of active store events, and then an optional percentage restock from the
 * location modifier. BuyItem spends redeemedCredit and stock and moves the bought item into the
 * afterhour inventory. Both fields are marked for ES3 serialization, so the stock and credit are
 * saved with the game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CommissaryData
{
	public CommissaryData()
	{
		this.commissaryItemDatas = new List<CommissaryItemData>();
		CommissaryItemData item = new CommissaryItemData
		{
			identifier = "processed_meat",
			price = 25,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 12,
			mainType = "FOOD"
		};
		this.commissaryItemDatas.Add(item);
		CommissaryItemData item2 = new CommissaryItemData
		{
			identifier = "nutrifruit",
			price = 12,
			StockCount = 0,
			restockPerDay = 4,
			maxStock = 20,
			mainType = "FOOD"
		};
		this.commissaryItemDatas.Add(item2);
		CommissaryItemData item3 = new CommissaryItemData
		{
			identifier = "galaxy_blend",
			price = 25,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 10,
			mainType = "FOOD"
		};
		this.commissaryItemDatas.Add(item3);
		CommissaryItemData item4 = new CommissaryItemData
		{
			identifier = "processed_juice",
			price = 14,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 12,
			mainType = "FOOD"
		};
		this.commissaryItemDatas.Add(item4);
		CommissaryItemData item5 = new CommissaryItemData
		{
			identifier = "processed_milk",
			price = 16,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 12,
			mainType = "FOOD"
		};
		this.commissaryItemDatas.Add(item5);
		CommissaryItemData item6 = new CommissaryItemData
		{
			identifier = "water_ration",
			price = 30,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 8,
			mainType = "WATER"
		};
		this.commissaryItemDatas.Add(item6);
		CommissaryItemData item7 = new CommissaryItemData
		{
			identifier = "bandage_item",
			price = 8,
			StockCount = 0,
			restockPerDay = 2,
			maxStock = 8,
			mainType = "MEDICAL"
		};
		this.commissaryItemDatas.Add(item7);
		// Restocking twice gives each item twice its daily restock before any purchase. With no
		// active store events, processed_meat starts at 4 and nutrifruit at 8.
		this.RestockTypes();
		this.RestockTypes();
	}

	public void OnNewDay()
	{
		this.RestockTypes();
		this.HandleEventRestock();
	}

	private void RestockTypes()
	{
		this.HandleTypeRestock("FOOD");
		this.HandleTypeRestock("BREVAGE");
		this.HandleTypeRestock("WATER");
		this.HandleTypeRestock("MEDICAL");
	}

	/// <summary>
	/// Adds a percentage of each item's maximum, taken from the commissary location modifier, and
	/// stops at the maximum. A value of 25 on a maximum of 12 adds RoundToInt(3.0) = 3. A missing
	/// location or a value of zero or below does nothing.
	/// </summary>
	public void HandleEventRestock()
	{
		AfterhourLocation afterhourLocation = AfterhourLocation.Get("commissary");
		float num = (afterhourLocation != null) ? afterhourLocation.GetModifier("commissary_restock_percent_of_max") : 0f;
		if (num <= 0f)
		{
			return;
		}
		foreach (CommissaryItemData commissaryItemData in this.commissaryItemDatas)
		{
			commissaryItemData.StockCount = Mathf.Min(commissaryItemData.maxStock, commissaryItemData.StockCount + Mathf.RoundToInt(commissaryItemData.maxStock * num / 100f));
		}
	}

	/// <summary>
	/// Adds restockPerDay times the multiplier to every item of the given type, then clamps the
	/// result to the range 0 to maxStock. A negative multiplier removes stock.
	/// </summary>
	public void HandleTypeRestock(string type)
	{
		int stockMult = this.GetStockMult(type);
		if (stockMult < 0)
		{
			Debug.Log("Restocking " + type + " with a mult of " + stockMult.ToString());
		}
		foreach (CommissaryItemData commissaryItemData in this.commissaryItemDatas)
		{
			if (commissaryItemData.mainType.Equals(type))
			{
				commissaryItemData.StockCount += commissaryItemData.restockPerDay * stockMult;
				if (commissaryItemData.StockCount < 0)
				{
					commissaryItemData.StockCount = 0;
				}
				if (commissaryItemData.StockCount > commissaryItemData.maxStock)
				{
					commissaryItemData.StockCount = commissaryItemData.maxStock;
				}
			}
		}
	}

	/// <summary>
	/// Converts the summed event modifier into a restock multiplier. Zero gives 1, a positive sum
	/// gives -2, -3 or -5, and a negative sum gives 2, 3 or 4. For example, 40 gives -3, so an item
	/// restocking 2 per day loses 6 and is clamped at zero, while -50 gives 3.
	/// </summary>
	public int GetStockMult(string type)
	{
		int totalTypeMarketPriceModifier = CommissaryData.GetTotalTypeMarketPriceModifier(type);
		int result = 1;
		if (totalTypeMarketPriceModifier == 0)
		{
			return result;
		}
		if (totalTypeMarketPriceModifier > 0)
		{
			if (totalTypeMarketPriceModifier < 33)
			{
				result = -2;
			}
			else if (totalTypeMarketPriceModifier < 66)
			{
				result = -3;
			}
			else
			{
				result = -5;
			}
		}
		else if (totalTypeMarketPriceModifier > -33)
		{
			result = 2;
		}
		else if (totalTypeMarketPriceModifier > -66)
		{
			result = 3;
		}
		else
		{
			result = 4;
		}
		return result;
	}

	/// <summary>
	/// Adds the values of every negotiation entry whose itemType exactly matches the type, across
	/// all active store events.
	/// </summary>
	public static int GetTotalTypeMarketPriceModifier(string type)
	{
		int num = 0;
		foreach (StoreEvent storeEvent in StoreStation.Instance.storeEventManager.GetActiveEvents())
		{
			for (int j = 0; j < storeEvent.negociationDatas.Count; j++)
			{
				if (storeEvent.negociationDatas[j].itemType.Equals(type))
				{
					num += storeEvent.negociationDatas[j].value;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// The checks run in order: unknown id, not enough credit, then no stock. Any failure returns
	/// before credit or stock is touched.
	/// </summary>
	public void BuyItem(string id)
	{
		CommissaryItemData itemData = this.GetItemData(id);
		if (itemData == null)
		{
			return;
		}
		if (this.redeemedCredit < itemData.price)
		{
			return;
		}
		if (itemData.StockCount <= 0)
		{
			return;
		}
		this.redeemedCredit -= itemData.price;
		itemData.StockCount--;
		EmporiumEntry.Instance.TryAddToAfterhourInv(DirectoryMaster.Item(id, true));
		NegociationUIManager.Instance.audioSourceCashRegister.Play();
	}

	/// <summary>
	/// Returns 0 for an unknown id as well as for an item that is out of stock.
	/// </summary>
	public int GetStock(string id)
	{
		foreach (CommissaryItemData commissaryItemData in this.commissaryItemDatas)
		{
			if (commissaryItemData.identifier.Equals(id))
			{
				return commissaryItemData.StockCount;
			}
		}
		return 0;
	}

	public CommissaryItemData GetItemData(string id)
	{
		foreach (CommissaryItemData commissaryItemData in this.commissaryItemDatas)
		{
			if (commissaryItemData.identifier.Equals(id))
			{
				return commissaryItemData;
			}
		}
		return null;
	}

	/// <summary>
	/// Same lookup as GetItemData, but reads the list held by PlayerStore.Instance.commissaryData.
	/// </summary>
	public static CommissaryItemData GetItemDataStatic(string id)
	{
		foreach (CommissaryItemData commissaryItemData in PlayerStore.Instance.commissaryData.commissaryItemDatas)
		{
			if (commissaryItemData.identifier.Equals(id))
			{
				return commissaryItemData;
			}
		}
		return null;
	}

	/// <summary>
	/// ToList materializes the stamp items before any is activated, so activation runs over a fixed
	/// snapshot rather than re-evaluating the query during iteration.
	/// </summary>
	public static void RedeemAllStampInInventory()
	{
		(from item in EmporiumEntry.Instance.GetAllOwnedItems(false, true)
		where item.IsTag("FOOD_STAMP_TAG")
		select item).ToList<GameItem>().ForEach(delegate(GameItem item)
		{
			item.ActivateSlotItem();
		});
	}

	public const string MODIFIER_RESTOCK_PERCENT_OF_MAX = "commissary_restock_percent_of_max";

	/// <summary>
	/// Credit that BuyItem spends. Nothing in this class adds to it.
	/// </summary>
	[ES3Serializable]
	public int redeemedCredit;

	[ES3Serializable]
	public List<CommissaryItemData> commissaryItemDatas;
}
