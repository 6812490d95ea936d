/*
 * Prices GameItems using fixed integer price constants plus a per-kilo table keyed by item
 * identifier. Items whose identifier is a key in basePriceDictionary get a unitValue derived from
 * their weight in grams, and all other items are left untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PriceHelper
{
	public const int NUTRIFRUIT_PRICE_PER_KILO = 15;
	public const int ENG_BOX_BASE_PRICE = 200;
	public const int MED_BOX_BASE_PRICE = 200;
	public const int EVIDENCE_BOX_BASE_PRICE = 200;
	public const int SERVICE_BOX_BASE_PRICE = 175;

	// Base Price
	public const int OXYMORE_BASE_PRICE = 50;
	public const int SCRAP_METAL = 10;
	public const int ELECTRONIC_PARTS = 33;
	public const int PEAT = 25;
	public const int ENERGY_DRINK = 18;
	public const int GALAXY_BLEND = 25;
	public const int MEAT_CLEAVER = 65;
	public const int TOILET_PAPER = 25;
	public const int SEC_CARD = 100;
	public const int RED_IMP_BEER = 18;
	public const int LI_EAT_SNACKBAR = 17;
	public const int PROCESSED_CHEESE = 20;
	public const int RAW_MEAT = 159;
	public const int CROWBAR = 75;
	public const int KOTTON_FABRIC = 65;
	public const int SUPPLIES_MEDICAL = 40;

	public const int PILK_PRICE = 16;
	public const int PUICE_PRICE = 14;
	public const int NUTRIFRUIT_PRICE = 12;
	public const int GALAXY_BLEND_PRICE = 25;
	public const int WATER_RATION_PRICE = 30;
	public const int BANDAGE_PRICE = 8;
	public const int BOTTLED_WATER = 5;
	public const int LARGE_BOTTLED_WATER = 9;

	/// <summary>
	/// Marked ES3NonSerializable so ES3 saving skips it; the table maps an item identifier to a
	/// price per kilo.
	/// </summary>
	[ES3NonSerializable]
	public static Dictionary<string, int> basePriceDictionary = new Dictionary<string, int>();

	public static void InitDict()
	{
	}

	public static void HandleWeightPrice(GameItem gameItem, int weight)
	{
		// Items without an entry keep their existing unitValue.
		if (basePriceDictionary.ContainsKey(gameItem.identifier))
		{
			gameItem.unitValue = GetWeightedPrice(weight, basePriceDictionary[gameItem.identifier]);
		}
	}

	public static int GetWeightedPrice(int weightGram, int pricePerKilo)
	{
		// Multiplies before dividing so the grams are not rounded to whole kilos first, but the
		// result still truncates: 1500 g at 15 per kilo gives 22500 / 1000 = 22.
		return weightGram * pricePerKilo / 1000;
	}

	public static bool IsUseWeightedPrice(GameItem gameItem)
	{
		if (PriceHelper.basePriceDictionary.ContainsKey(gameItem.identifier))
		{
			return true;
		}
		return false;
	}
}
