/*
 * Produces pre-filled water containers. Each factory fetches the item named by the size id from
 * DirectoryMaster and fills it through one WaterHelper routine. The disguised variants also stamp
 * a random value through WaterFeatureHelper.UpdateWaterFeatureFake, so the feature they carry
 * differs from their real fill. GetRandomWater picks one of five of these factories by weight. The
 * class also holds five contaminant distribution tables keyed by liquid part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WaterPremadeHelper
{
	/// <summary>
	/// Each table maps a part, resolved from its id by Liquid.GetCurrentPartFromId when the class
	/// is first used, to a share. Every table's shares add up to 1, here 0.25 + 0.3 + 0.1 + 0.15 +
	/// 0.05 + 0.15. The six ids must resolve to distinct keys, because the collection initializer
	/// calls Add, which throws on a duplicate key and fails the static initialization.
	/// </summary>
	public static readonly Dictionary<string, float> ghostwaterContaminantDistribution = new Dictionary<string, float>
	{
		{ Liquid.GetCurrentPartFromId("organic_waste"), 0.25f },
		{ Liquid.GetCurrentPartFromId("microbe"), 0.3f },
		{ Liquid.GetCurrentPartFromId("physical_contaminant"), 0.1f },
		{ Liquid.GetCurrentPartFromId("chemical_contaminant"), 0.15f },
		{ Liquid.GetCurrentPartFromId("mineral"), 0.05f },
		{ Liquid.GetCurrentPartFromId("heavy_metal"), 0.15f },
	};

	public static readonly Dictionary<string, float> waterContaminantDistribution = new Dictionary<string, float>
	{
		{ Liquid.GetCurrentPartFromId("organic_waste"), 0.2f },
		{ Liquid.GetCurrentPartFromId("microbe"), 0.15f },
		{ Liquid.GetCurrentPartFromId("physical_contaminant"), 0.1f },
		{ Liquid.GetCurrentPartFromId("chemical_contaminant"), 0.3f },
		{ Liquid.GetCurrentPartFromId("mineral"), 0.15f },
		{ Liquid.GetCurrentPartFromId("heavy_metal"), 0.1f },
	};

	public static readonly Dictionary<string, float> rustWaterContaminantDistribution = new Dictionary<string, float>
	{
		{ Liquid.GetCurrentPartFromId("organic_waste"), 0.22f },
		{ Liquid.GetCurrentPartFromId("microbe"), 0.15f },
		{ Liquid.GetCurrentPartFromId("physical_contaminant"), 0.1f },
		{ Liquid.GetCurrentPartFromId("chemical_contaminant"), 0.3f },
		{ Liquid.GetCurrentPartFromId("mineral"), 0.15f },
		{ Liquid.GetCurrentPartFromId("heavy_metal"), 0.08f },
	};

	public static readonly Dictionary<string, float> gutterflowContaminantDistribution = new Dictionary<string, float>
	{
		{ Liquid.GetCurrentPartFromId("organic_waste"), 0.299f },
		{ Liquid.GetCurrentPartFromId("microbe"), 0.15f },
		{ Liquid.GetCurrentPartFromId("physical_contaminant"), 0.1f },
		{ Liquid.GetCurrentPartFromId("chemical_contaminant"), 0.3f },
		{ Liquid.GetCurrentPartFromId("mineral"), 0.15f },
		{ Liquid.GetCurrentPartFromId("heavy_metal"), 0.001f },
	};

	public static readonly Dictionary<string, float> baseWaterContaminantDistribution = new Dictionary<string, float>
	{
		{ Liquid.GetCurrentPartFromId("organic_waste"), 0.2f },
		{ Liquid.GetCurrentPartFromId("microbe"), 0.1f },
		{ Liquid.GetCurrentPartFromId("physical_contaminant"), 0.1f },
		{ Liquid.GetCurrentPartFromId("chemical_contaminant"), 0.3f },
		{ Liquid.GetCurrentPartFromId("mineral"), 0.15f },
		{ Liquid.GetCurrentPartFromId("heavy_metal"), 0.15f },
	};

	/// <summary>
	/// The Accurate factories return the item just as its fill routine leaves it, with no faked
	/// feature. Rust water here uses the low-end fill.
	/// </summary>
	public static GameItem AccurateHighQualityWater(string size = "bottled_water")
	{
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithHighQualityWater(gameItem);
		return gameItem;
	}

	public static GameItem AccurateBaseWater(string size = "bottled_water")
	{
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithBaseWater(gameItem);
		return gameItem;
	}

	public static GameItem AccurateGhostWater(string size = "bottled_water")
	{
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithGhostwater(gameItem);
		return gameItem;
	}

	public static GameItem AccurateRustWater(string size = "bottled_water")
	{
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithRustWaterLowEnd(gameItem);
		return gameItem;
	}

	/// <summary>
	/// Disguised factories draw the fake value before creating the item and apply it after filling.
	/// Every AsBaseWater variant draws from 9800–9899. This one uses the high-end ghostwater fill,
	/// while GhostWaterAsPureWater uses the plain one.
	/// </summary>
	public static GameItem GhostWaterAsBaseWater(string size = "bottled_water")
	{
		int contaminantFeature = RNG.GetRandomInt(9800, 9899);
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithGhostwaterHighEnd(gameItem);
		WaterFeatureHelper.UpdateWaterFeatureFake(gameItem, contaminantFeature);
		return gameItem;
	}

	public static GameItem GhostWaterAsPureWater(string size = "bottled_water")
	{
		// The pure disguise draws from its own band, 9990–9999, which lies above the HQ band.
		int contaminantFeature = RNG.GetRandomInt(9990, 9999);
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithGhostwater(gameItem);
		WaterFeatureHelper.UpdateWaterFeatureFake(gameItem, contaminantFeature);
		return gameItem;
	}

	public static GameItem BaseWaterAsHQWater(string size = "bottled_water")
	{
		// The HQ disguise band, 9900–9989, sits between the base and pure bands, so the three
		// bands never overlap.
		int contaminantFeature = RNG.GetRandomInt(9900, 9989);
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithBaseWater(gameItem);
		WaterFeatureHelper.UpdateWaterFeatureFake(gameItem, contaminantFeature);
		return gameItem;
	}

	public static GameItem RustWaterAsBaseWater(string size = "bottled_water")
	{
		int contaminantFeature = RNG.GetRandomInt(9800, 9899);
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithRustWater(gameItem);
		WaterFeatureHelper.UpdateWaterFeatureFake(gameItem, contaminantFeature);
		return gameItem;
	}

	public static GameItem GutterflowAsBaseWater(string size = "bottled_water")
	{
		int contaminantFeature = RNG.GetRandomInt(9800, 9899);
		GameItem gameItem = DirectoryMaster.Item(size, true);
		WaterHelper.FillWithGutterflow(gameItem);
		WaterFeatureHelper.UpdateWaterFeatureFake(gameItem, contaminantFeature);
		return gameItem;
	}

	/// <summary>
	/// These weights pair by index with waterActions, so both arrays must keep the same length and
	/// order. They total 80: base water gets 30, and each of the two disguised entries gets 10.
	/// </summary>
	public static int[] waterOdds = new int[]
	{
		30,
		20,
		10,
		10,
		10
	};

	public static Func<string, GameItem>[] waterActions = new Func<string, GameItem>[]
	{
		size => AccurateBaseWater(size),
		size => AccurateGhostWater(size),
		size => AccurateRustWater(size),
		size => GhostWaterAsBaseWater(size),
		size => BaseWaterAsHQWater(size)
	};

	/// <summary>
	/// The index from RNG.GetOdd is applied directly to waterActions. GhostWaterAsPureWater,
	/// RustWaterAsBaseWater, GutterflowAsBaseWater and AccurateHighQualityWater are not in the
	/// pool, so this method never returns them.
	/// </summary>
	public static GameItem GetRandomWater(string size = "bottled_water")
	{
		int odd = RNG.GetOdd(waterOdds);
		return waterActions[odd](size);
	}
}
