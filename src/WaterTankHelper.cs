/*
 * Identifies, creates and enlarges water tank items, where a tank is any item carrying
 * WATER_TANK_TAG. Create sets up a liquid container starting at START_ML. Upgrade raises the
 * LIQUID_CONTAINER_CAPACITY tag by an amount chosen from the material, capped at MAX_ML, once
 * CanUpgrade confirms the tank is owned and not yet full. The tag stores capacity in thousandths
 * of a millilitre; GetCapacityMl and Upgrade convert in each direction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Liquid container item whose capacity grows when upgraded: scrap metal adds a little; metal ingots add more by smithing tier.
/// </summary>
public static class WaterTankHelper
{
	public const string IDENTIFIER = "water_tank";
	public const string WATER_TANK_TAG = "WATER_TANK_TAG";

	/// <summary>
	/// These are millilitre amounts, and the tag holds them multiplied by 1000. MAX_ML is therefore
	/// stored as 50,000,000, which is well inside int range.
	/// </summary>
	public const int START_ML = 20000;
	public const int MAX_ML = 50000;
	public const int SCRAP_ML = 2000;

	/// <summary>
	/// Millilitres gained per metal ingot by smithing purity <c>PurityLevel</c> (same tier keys as <see cref="IngotPurityHelper.ingotPurities"/>).
	/// </summary>
	private static readonly Dictionary<int, int> INGOT_ML_BY_LEVEL = new Dictionary<int, int>
	{
		{ 6, 4000 },
		{ 7, 6000 },
		{ 8, 8000 },
		{ 9, 10000 },
		{ 10, 14000 },
	};

	/// <summary>
	/// Used for ingots with no recognised purity or with a tier outside 6–10; it equals the tier-7
	/// amount.
	/// </summary>
	public const int INGOT_ML_DEFAULT = 6000;
	public const int VALUE = 350;

	public static bool IsTank(GameItem item)
	{
		return item != null && item.IsTag(WATER_TANK_TAG);
	}

	public static int GetCapacityMl(GameItem tank)
	{
		// Integer division truncates, so a stored 20,500,999 reads back as 20500 ml. A null tank
		// throws here; CanUpgrade avoids that because && short-circuits after IsTank fails.
		return tank.GetTagReadonly("LIQUID_CONTAINER_CAPACITY").GetInt() / 1000;
	}

	public static bool CanUpgrade(GameItem tank)
	{
		return IsTank(tank) && GeneralHelper.IsItemOwned(tank) && GetCapacityMl(tank) < MAX_ML;
	}

	public static int GetIngotMl(GameItem ingot)
	{
		string purity = IngotPurityHelper.GetPurity(ingot);
		// Both lookups must succeed. An empty purity, a purity not in ingotPurities, or a level
		// missing from INGOT_ML_BY_LEVEL all fall through to the default.
		if (!string.IsNullOrEmpty(purity) && IngotPurityHelper.ingotPurities.TryGetValue(purity, out IngotPurityHelper.IngotPurity level)
			&& INGOT_ML_BY_LEVEL.TryGetValue(level.PurityLevel, out int ml))
		{
			return ml;
		}
		return INGOT_ML_DEFAULT;
	}

	public static void Upgrade(GameItem tank, GameItem material)
	{
		// Nothing is changed or consumed if the tank is full or unowned, or if the material is
		// null or unowned.
		if (!CanUpgrade(tank) || material == null || !GeneralHelper.IsItemOwned(material))
		{
			return;
		}

		int addMl = material.IsID("scrap_metal") ? SCRAP_ML : GetIngotMl(material);
		// Excess is clipped rather than refused: a 46000 ml tank given a tier-9 ingot (+10000)
		// ends at 50000.
		int capacity = Mathf.Min(MAX_ML, GetCapacityMl(tank) + addMl);
		tank.ModifyTag("LIQUID_CONTAINER_CAPACITY", state =>
		{
			state.Enable().SetInt(capacity * 1000);
		});
		// The tank gains the material's full unit value, however much capacity was actually added,
		// and the whole material is consumed.
		tank.unitValue += material.unitValue;
		// Capacity and value are written before the material is consumed, and Validate runs after
		// every change.
		StartingPerkContent.ConsumeUpgradeMaterial(material);
		EmporiumAudioPlayer.Instance.ratchet.Play();
		tank.Validate();
	}

	public static GameItem Create()
	{
		GameItem gameItem = ItemDirectory.CreateEmptyItem(null)
			.SetSpriteAndShape("Items/items_tool2", IDENTIFIER);
		gameItem.name = LocHelper.GetLocalizedOrDefault("Item", "item_water_tank_name", "Water Tank");
		gameItem.shortDescription = LocHelper.GetLocalizedOrDefault("Item", "item_water_tank_desc", "A large liquid container. Use scrap metal or a metal ingot on it to enlarge it.");
		gameItem.identifier = IDENTIFIER;
		gameItem.EnableTag(WATER_TANK_TAG, false);
		gameItem.SetGameItemType("HOUSEHOLD_GOOD");
		// The tank tag is enabled before this container setup, which is passed START_ML and VALUE.
		WaterHelper.InitLiquidContainerItem(gameItem, START_ML, VALUE, false, true);
		AudioHelper.InitSolidMetal(gameItem);
		return gameItem;
	}
}
