using System;
using System.Collections.Generic;
using UnityEngine;

public static class HydroponicHelper {
	public const string SEED_ITEM_TAG = "SEED_ITEM_TAG";
	public const string PLANT_ID_STRING = "PLANT_ID_STRING";
	public const string REQUIRED_PROGRESS_INT = "REQUIRED_PROGRESS";
	public const string HARVEST_QUANTITY_INT = "HARVEST_QUANTITY";
	public const string HARVEST_ITEM_ID = "HARVEST_ITEM_ID";

	public const string REQUIRED_NUTRIMENT_LEVEL_TAG = "REQUIRED_NUTRIMENT_LEVEL_TAG";
	public const string REQUIRED_NUTRIMENT_RANGE_TAG = "REQUIRED_NUTRIMENT_RANGE_TAG";

	public const string NUTRIMENT_USE_RATE = "NUTRIMENT_USE_RATE";
	public const string WATER_USE_RATE = "WATER_USE_RATE";
	public const string CONTAMINANT_EFFECT_MULT = "CONTAMINANT_EFFECT_MULT";

	public const string GROWING_TAG = "GROWING_TAG";
	public const string GROWING_PROGRESS_INT = "GROWING_PROGRESS";
	public const string ASSOCIATED_HYDROPONIC_ID = "ASSOCIATED_HYDROPONIC_ID";
	public const string PLANT_HEALTH_INT = "PLANT_HEALTH_INT";

	// Perennial plant support: after the first harvest the plant stays in the
	// machine and regrows a fruiting cycle in place. See StartNextFruitingCycle.
	public const string PERENNIAL_TAG = "PERENNIAL_TAG";
	public const string PERENNIAL_ESTABLISHED_INT = "PERENNIAL_ESTABLISHED_INT";

	// All health stats are stored as integer percent * HEALTH_SCALE, so e.g. 12500 = 125%.
	public const int HEALTH_SCALE = 100;

	// Fallback refruit cost when a plant did not define refruitProgress explicitly.
	public const int REFRUIT_FALLBACK_PERCENT = 50;


	// Builds a single hydroponic seed item type from a plant definition: stamps the
	// plant id and the plant/harvest/nutrient/water/contaminant stats onto it.
	public static void InitSeedItem(this GameItem item, string plantId) {
		// Unknown plant ids are logged, and the item is left unchanged.
		PlantDefinition plant = PlantRegistry.Get(plantId);

		if (plant == null) {
			Debug.LogError("HydroponicHelper.InitSeedItem: unknown plant '" + plantId + "'");

			return;
		}

		item.EnableTag(SEED_ITEM_TAG, false);

		item.SetType(SEED_ITEM_TAG);

		// The stored plant id lets every accessor resolve stats through PlantRegistry first.
		item.ModifyTag(PLANT_ID_STRING, state => state.Enable().SetString(plantId));

		StampBaseStats(item, plant.requiredProgress, plant.harvestQuantity, plant.harvestItemId,
			plant.nutrimentLevel, plant.nutrimentRange, plant.mineralUseRate,
			plant.contaminantEffect, plant.waterUseRate);

		PlantGeneticsHelper.InitInnateTraits(item, plant);

		MachineProgressHelper.InitProgressSourceItem(item, plant.requiredProgress, false);
	}


	// Fallback stamping path for seeds that have no PlantDefinition entry.
	public static void InitSeedItem(
		GameItem item,
		int requredProgress,
		int harvestQuantity,
		string harvestId,
		int nutrimentLevel = 50,
		int nutrimentRange = 50,
		int mineralUseRate = 50,
		double contaminantEffect = 1.0,
		int waterUseRate = 100
	) {
		item.EnableTag(SEED_ITEM_TAG, false);
		item.SetType(SEED_ITEM_TAG);

		StampBaseStats(item, requredProgress, harvestQuantity, harvestId,
			nutrimentLevel, nutrimentRange, mineralUseRate, contaminantEffect, waterUseRate);

		MachineProgressHelper.InitProgressSourceItem(item, requredProgress, false);
	}


	static void StampBaseStats(
		GameItem item,
		int requiredProgress,
		int harvestQuantity,
		string harvestId,
		int nutrimentLevel,
		int nutrimentRange,
		int mineralUseRate,
		double contaminantEffect,
		int waterUseRate
	) {
		item.ModifyTag(REQUIRED_PROGRESS_INT, state => state.Enable().SetInt(requiredProgress));

		item.ModifyTag(HARVEST_QUANTITY_INT, state => state.Enable().SetInt(harvestQuantity));

		item.ModifyTag(HARVEST_ITEM_ID, state => state.Enable().SetString(harvestId));

		item.ModifyTag(REQUIRED_NUTRIMENT_LEVEL_TAG, state => state.Enable().SetInt(nutrimentLevel));

		item.ModifyTag(REQUIRED_NUTRIMENT_RANGE_TAG, state => state.Enable().SetInt(nutrimentRange));

		item.ModifyTag(NUTRIMENT_USE_RATE, state => state.Enable().SetInt(mineralUseRate));

		item.ModifyTag(WATER_USE_RATE, state => state.Enable().SetInt(waterUseRate));

		item.ModifyTag(CONTAMINANT_EFFECT_MULT, state => state.Enable().SetDouble(contaminantEffect));
	}


	// --- Base stat accessors: PlantRegistry is the single source of truth, with a tag
	// fallback for seeds that were initialized without one. ---

	public static string GetPlantId(GameItem seed) {
		if (seed == null || !seed.IsTag(PLANT_ID_STRING))
			return "";

		return seed.GetTagReadonly(PLANT_ID_STRING).GetString();
	}


	public static PlantDefinition GetPlant(GameItem seed) {
		return PlantRegistry.Get(GetPlantId(seed));
	}


	public static string GetHarvestItemId(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);

		if (plant != null)
			return plant.harvestItemId;

		if (!seed.IsTag(HARVEST_ITEM_ID))
			return "";

		return seed.GetTagReadonly(HARVEST_ITEM_ID).GetString();
	}


	static int BaseInt(GameItem seed, string tag, int fallback) {
		if (seed == null || !seed.IsTag(tag))
			return fallback;

		return seed.GetTagReadonly(tag).GetInt();
	}


	// --- Effective stat accessors: the per-plant gene multiplier is folded in here. ---

	public static int GetRequiredProgress(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);
		// Seeds without a plant definition fall back to their tag, or to 10 if the tag is missing.
		int baseProgress = plant != null ? plant.requiredProgress : BaseInt(seed, REQUIRED_PROGRESS_INT, 10);

		// an established perennial regrows a fruiting cycle, not a full life cycle
		if (IsPerennialEstablished(seed)) {
			// The refruit cost replaces the base work before the gene multiplier is applied, so
			// growth speed also shortens refruit cycles.
			baseProgress = GetRefruitBaseProgress(plant, baseProgress);
		}

		float multiplier = PlantGeneticsHelper.GetStatMultiplier(seed, "GROWTH_SPEED");

		// Growth speed divides the work, so a multiplier of 2 turns 10 into 5. The floor of 1
		// stops any cycle from needing no work at all.
		return System.Math.Max(1, Mathf.RoundToInt(baseProgress / multiplier));
	}


	// refruitProgress is an explicit plant definition; fallback is percentage based.
	static int GetRefruitBaseProgress(PlantDefinition plant, int fullWork) {
		if (plant != null && plant.refruitProgress > 0)
			return plant.refruitProgress;

		// Half of the full work, rounded by Mathf.RoundToInt. 10 gives 5 and 3 gives 2 (1.5 rounds
		// to even). 1 gives 0.5, which rounds to 0 and is raised to 1.
		return System.Math.Max(1, Mathf.RoundToInt(fullWork * REFRUIT_FALLBACK_PERCENT / 100.0f));
	}


	public static int GetBaseHarvestQuantity(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);
		int baseYield = plant != null ? plant.harvestQuantity : BaseInt(seed, HARVEST_QUANTITY_INT, 1);

		// Midpoints round away from zero, so 3 * 1.5 = 4.5 gives 5.
		return (int)System.Math.Round(baseYield * PlantGeneticsHelper.GetStatMultiplier(seed, HARVEST_QUANTITY_INT), System.MidpointRounding.AwayFromZero);
	}


	public static int GetWaterUsePerCycle(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);
		// The fallback water use is HEALTH_SCALE, which is 100.
		int baseUse = plant != null ? plant.waterUseRate : BaseInt(seed, WATER_USE_RATE, HEALTH_SCALE);

		return Mathf.RoundToInt(baseUse * PlantGeneticsHelper.GetStatMultiplier(seed, "WATER_USE"));
	}


	public static int GetNutrimentLevel(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);

		if (plant == null)
			return BaseInt(seed, REQUIRED_NUTRIMENT_LEVEL_TAG, HydroponicHelper.REFRUIT_FALLBACK_PERCENT);

		return plant.nutrimentLevel;
	}


	public static int GetNutrimentRange(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);
		int baseRange = plant != null ? plant.nutrimentRange : BaseInt(seed, REQUIRED_NUTRIMENT_RANGE_TAG, HydroponicHelper.REFRUIT_FALLBACK_PERCENT);

		return Mathf.RoundToInt(baseRange * PlantGeneticsHelper.GetStatMultiplier(seed, "NUTRIMENT_RANGE"));
	}


	public static int GetMineralUseRate(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);

		if (plant == null)
			return BaseInt(seed, NUTRIMENT_USE_RATE, HydroponicHelper.REFRUIT_FALLBACK_PERCENT);

		return plant.mineralUseRate;
	}


	public static double GetContaminantEffect(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);

		if (plant == null) {
			// With no definition and no tag, contaminants act at their normal strength of 1.0.
			if (seed == null || !seed.IsTag(CONTAMINANT_EFFECT_MULT))
				return 1.0;

			return seed.GetTagReadonly(CONTAMINANT_EFFECT_MULT).GetDouble();
		}

		return plant.contaminantEffect;
	}


	public static double GetContaminantSensitivity(GameItem seed) {
		return PlantGeneticsHelper.GetStatMultiplier(seed, "CONTAMINANT_SENSITIVITY");
	}


	public static int GetStartingHealthPercent(GameItem seed) {
		PlantDefinition plant = GetPlant(seed);
		int baseHealth = plant != null ? plant.startingHealth : HEALTH_SCALE;

		// Quirk may raise health, but cannot exceed the starting scale maximum of HEALTH_SCALE percent.
		return Mathf.Clamp(Mathf.RoundToInt(baseHealth * PlantGeneticsHelper.GetStatMultiplier(seed, "PLANT_HEALTH")), 1, HEALTH_SCALE);
	}


	// Returns whole percent.
	public static int GetHealthPercent(GameItem seed) {
		// Integer division truncates, so 9950 reads as 99 percent. A missing tag reads as 0.
		return BaseInt(seed, PLANT_HEALTH_INT, 0) / HydroponicHelper.HEALTH_SCALE;
	}


	public static int GetHarvestCount(GameItem seed) {
		int baseCount = GetBaseHarvestQuantity(seed);
		GameItem hydroponic = GetAssociatedHydroponic(seed);
		if (hydroponic == null)
			return baseCount;

		int ajustedQuality = ModuleHelper.GetAjustedQuality(hydroponic);
		// The adjusted quality is a percent bonus on the base count. Base 4 at quality 25 gives 5,
		// and base 3 at quality 50 gives 4.5, which rounds to 5.
		int count = (int)System.Math.Round(baseCount + (baseCount * (ajustedQuality / 100.0)), System.MidpointRounding.AwayFromZero);
		return count;
	}


	public static void StartGrowing(GameItem seed, GameItem hydroponic) {
		seed.EnableTag(GROWING_TAG, false);

		// all health is in whole percent * 100, so i convert it here.
		seed.ModifyTag(GROWING_PROGRESS_INT, state => state.Enable().SetInt(0));

		seed.ModifyTag(PLANT_HEALTH_INT, state => state.Enable().SetInt(GetStartingHealthPercent(seed) * HEALTH_SCALE));

		seed.ModifyTag(ASSOCIATED_HYDROPONIC_ID, state => state.Enable().SetInt(hydroponic.GetUniqueID()));

		if (IsPerennial(seed)) {
			// Established 0 makes the first cycle use the full required progress. Only
			// StartNextFruitingCycle sets it to 1.
			seed.ModifyTag(PERENNIAL_ESTABLISHED_INT, state => state.Enable().SetInt(0)); // new plants habe an established == 0 state, meaning they they are in the stand/seedling stage
		}

		// Perennials run the full life cycle only once; refruiting repeats StartGrowCycle directly.
		StartGrowCycle(seed, hydroponic);

		// plant-gene hooks after the cycle is prepared
		PlantGeneticsHelper.RunStartGrowingHooks(seed);
	}


	// Resets progress to 0 and starts one growth cycle toward the plant's
	// requiredProgress. Used both for the initial growth and for every refruit
	// cycle of a perennial plant.
	static void StartGrowCycle(GameItem seed, GameItem hydroponic) {
		// Required progress already includes the genetic growth speed and is at least 1.
		int requiredProgress = GetRequiredProgress(seed);

		// Seeds without a plant definition keep their base work in REQUIRED_PROGRESS_INT.
		// ContinueGrowing, IsRipening and the tooltip read the effective per-cycle target from
		// PROGRESS_ITEM_TARGET_TAG, not the plant definition.
		if (GetPlant(seed) != null)
			seed.ModifyTag(REQUIRED_PROGRESS_INT, state => state.Enable().SetInt(requiredProgress));
		seed.ModifyTag("PROGRESS_ITEM_TARGET_TAG", state => state.Enable().SetInt(requiredProgress));
		seed.ModifyTag(HydroponicHelper.GROWING_PROGRESS_INT, state => state.Enable().SetInt(0));

		// machine needs some of that generic string stuff, so i rely on it.
		MachineProgressHelper.StartProgressTypeMachine(hydroponic, seed);
		MachineHelper.LockModuleInv(hydroponic);
	}


	public static void ContinueGrowing(GameItem growingSeed, int progress, GameItem hydroponic) {
		int currentProgress = growingSeed.GetTagReadonly(HydroponicHelper.GROWING_PROGRESS_INT).GetInt();
		int maxProgress = growingSeed.GetTagReadonly("PROGRESS_ITEM_TARGET_TAG").GetInt();

		// perform resource upkeep before the plant gains progress.
		for (int tick = 0; tick < progress; tick++) {
			HandleNutriment(growingSeed);
			HandleContaminant(growingSeed);
		}

		MachineHydroponic.HandleWaterConsumption(hydroponic);
		// Any smuggler module removes the contraband status once per call.
		HandleSmugglerModule(growingSeed);

		// seed-level growth hook
		PlantDefinition plant = GetPlant(growingSeed);
		plant?.onGrowTick?.Invoke(growingSeed, hydroponic);

		// plant-gene growth tick hook: runs once per processing tick, not per resource
		// tick, so the per-resource tick of the base code above stays untouched.
		PlantGeneticsHelper.RunGrowTickHooks(growingSeed, hydroponic);

		// Progress is capped at the required value, so it never goes past the target.
		growingSeed.ModifyTag(HydroponicHelper.GROWING_PROGRESS_INT, state => state.Enable().SetInt(System.Math.Min(currentProgress+progress, maxProgress)));

		if (MachineProgressHelper.IsProgressTypeMachineFinished(hydroponic)) {
			GameGridInventory hydroponicOutput = MachineHydroponic.GetOutputSlot(hydroponic);
			GameItem hydroponicInput = MachineHydroponic.GetInputSlot(hydroponic).childItem;

			// The output slot accepts items only while FinishGrowing runs, so harvest results can
			// be added and nothing else can.
			hydroponicOutput.mayInventoryAddItemFunc = (i, invI) => true; // need this for the onInventoryAdd method to avoid deadlock. 

			FinishGrowing(hydroponicInput);

			hydroponicOutput.mayInventoryAddItemFunc = (i, invI) => false; // disable afterwards.

			// perennials hand out their first harvest but stay in the grow chamber for the next fruit
			if (hydroponicInput != null && IsPerennial(hydroponicInput)) {
				// This branch skips FinishProgressTypeMachine. StartGrowCycle restarts the
				// machine's progress and locks the module inventory again, which FinishGrowing had
				// unlocked.
				StartNextFruitingCycle(hydroponicInput, hydroponic);
			}
			else {
				MachineProgressHelper.FinishProgressTypeMachine(hydroponic);

				// the harvested seed is removed from the input slot
				if (hydroponicInput != null) {
					// Removal is permitted first so Destroy can take the seed out of the input
					// slot.
					hydroponicInput.mayInventoryRemoveItemFunc = (i, invI) => true;
					hydroponicInput.Destroy();
				}
			}
		}
	}


	public static void FinishGrowing(GameItem growingSeed) {
		if (growingSeed == null)
			return;

		GameItem hydroponic = GetAssociatedHydroponic(growingSeed);
		if (hydroponic == null)
			return;

		PlantDefinition plant = GetPlant(growingSeed);

		if (plant != null) {
			PlantHarvestContext context = new PlantHarvestContext() {
				plant = plant,
				seed = growingSeed,
				hydroponic = hydroponic,
				output = MachineHydroponic.GetOutputSlot(hydroponic),
				modules = MachineHelper.GetModules(hydroponic),
				health = GetHealthPercent(growingSeed),
				harvestCount = GetHarvestCount(growingSeed)
			};

			// lets the scanner gene tell our own results apart from stray add attempts
			PlantHarvest.isHarvesting = true;

			// The finally block clears the harvesting flag even when an onHarvest callback throws.
			try {
				if (plant.onHarvest != null)
					plant.onHarvest(context);
				else
					PlantHarvest.DefaultHarvest(context);
			}
			finally {
				PlantHarvest.isHarvesting = false;
			}
		}
		else {
			// Seeds from the fallback InitSeedItem have no definition; they yield the harvest item
			// and quantity stamped on them, at least one as with DefaultHarvest.
			new PlantHarvestContext() { seed = growingSeed, hydroponic = hydroponic, output = MachineHydroponic.GetOutputSlot(hydroponic), modules = MachineHelper.GetModules(hydroponic) }
				.OutputById(GetHarvestItemId(growingSeed), Math.Max(1, GetHarvestCount(growingSeed)));
		}

		// The module inventory is unlocked even when no plant definition was found.
		MachineHelper.UnlockModuleInv(hydroponic);
	}


	public static GameItem GetAssociatedHydroponic(GameItem seed) {
		// Only growing seeds have an associated machine. Any other seed gets null.
		if (seed == null || !seed.IsTag(GROWING_TAG))
			return null;

		int id = seed.GetTagReadonly(ASSOCIATED_HYDROPONIC_ID).GetInt();

		return EmporiumEntry.Instance.FindItemByUniqueID(id);
	}


	static void HandleSmugglerModule(GameItem growingSeed) {
		GameItem hydroponic = GetAssociatedHydroponic(growingSeed);
		if (hydroponic == null)
			return;

		List<GameItem> modules = MachineHelper.GetModules(hydroponic);

		foreach (GameItem module in modules) {
			// Every module is checked. Each matching smuggler module repeats the contraband
			// removal.
			if (module.identifier.Equals("farm_module_smuggler")) {
				ContrabandHelper.RemoveContrabandStatus(growingSeed);
			}
		}
	}
	
	// True when the seed may regrow fruit after harvest instead of being removed.
	public static bool IsPerennial(GameItem seed) {
		// A plant counts as perennial either through its genes or through the perennial tag.
		return seed != null && (PlantGeneticsHelper.IsPerennial(seed) || seed.IsTag(PERENNIAL_TAG));
	}


	// True after the very first harvest of a perennial; all later cycles are refruits.
	public static bool IsPerennialEstablished(GameItem seed) {
		return IsPerennial(seed) && seed.IsTag(PERENNIAL_ESTABLISHED_INT) && seed.GetTagReadonly(PERENNIAL_ESTABLISHED_INT).GetInt() != 0;
	}


	// Perennial plant lifecycle: mark the plant established so every following
	// cycle is a refruit, reset its health, then restart a growth cycle at 0 progress.
	public static void StartNextFruitingCycle(GameItem seed, GameItem hydroponic) {
		// The established flag must be set before StartGrowCycle, because GetRequiredProgress
		// reads it to choose the refruit cost over the full life-cycle work.
		seed.ModifyTag(PERENNIAL_ESTABLISHED_INT, state => state.Enable().SetInt(1));
		seed.ModifyTag(PLANT_HEALTH_INT, state => state.Enable().SetInt(GetStartingHealthPercent(seed) * HEALTH_SCALE));

		StartGrowCycle(seed, hydroponic);
	}


	// True once growth has reached the last 20% of the required progress.
	public static bool IsRipening(GameItem seed) {
		int required = BaseInt(seed, "PROGRESS_ITEM_TARGET_TAG", seed.GetTagReadonly(REQUIRED_PROGRESS_INT).GetInt());
		if (required <= 0)
			return false;

		// Integer math: required 10 ripens at 8, and required 3 ripens at 12 / 5 = 2.
		return seed.GetTagReadonly(GROWING_PROGRESS_INT).GetInt() >= required * 4 / 5;
	}


	// Destroys the plant in the hydroponic's input slot and frees the grow machine.
	// Used by the plant hatchet.
	public static void RemovePlantFromHydroponic(GameItem hydroponic) {
		if (hydroponic == null)
			return;

		// Any exception while removing the plant is logged as a warning, and the removal is
		// skipped.
		try {
			GameItem hydroponicInput = MachineHydroponic.GetInputSlot(hydroponic)?.childItem;
			if (hydroponicInput == null)
				return;

			// The inventory is unlocked and the machine's progress finished before the plant is
			// destroyed, so the machine is left free for a new seed.
			MachineHelper.UnlockModuleInv(hydroponic);
			MachineProgressHelper.FinishProgressTypeMachine(hydroponic);

			hydroponicInput.mayInventoryRemoveItemFunc = (i, invI) => true;
			hydroponicInput.Destroy();
		}
		catch (Exception e) {
			Debug.LogWarning("RemovePlantFromHydroponic skipped a malformed hydroponic: " + e.Message);
		}
	}


	// A Plant Hatchet can target an owned hydroponic machine and rip out whatever
	// plant is sitting in its input slot.
	static bool CanHatchetRemovePlant(GameItem s, GameItem t) {
		if (t == null || !t.IsTag("HYDROPONIC_MACHINE_TAG"))
			return false;

		if (!GeneralHelper.IsItemOwned(s, t))
			return false;

		try {
			// Any exception while reading the input slot counts as no plant to remove.
			return MachineHydroponic.GetInputSlot(t)?.childItem != null;
		}
		catch (Exception) {
			return false;
		}
	}


	public static void InitHatchetPlantRemoval(GameItem item) {
		// The may hook also requires ownership and an occupied input slot. The can hook and the on
		// hook check only the machine tag.
		item.mayThisTargetItemFunc += (s, t) => CanHatchetRemovePlant(s, t);

		item.canThisTargetItemFunc += (s, t) => t != null && t.IsTag("HYDROPONIC_MACHINE_TAG");

		item.onThisTargetItemFunc += (s, t) => {
			if (t != null && t.IsTag("HYDROPONIC_MACHINE_TAG")) {
				RemovePlantFromHydroponic(t);
			}
		};
	}


	public static void CreateSeedItemTooltip(RichTextBuilder builder, GameItem item) {
		if (!item.IsTag(SEED_ITEM_TAG))
			return;

		PlantDefinition plant = GetPlant(item);
		bool hasScannerGene = plant != null && PlantGeneticsHelper.IsScannerOn();
		int baseRequiredWork = 0;
		if (plant != null) {
			// For an established perennial, the base shown is the refruit cost rather than the
			// full life-cycle work.
			baseRequiredWork = IsPerennialEstablished(item)
				? GetRefruitBaseProgress(plant, plant.requiredProgress)
				: plant.requiredProgress;
		}

		// Show the real plant values after innate traits and local quirks. Base values
		// are added only when the scanner is on.
		AddSeedStatLine(builder, LocHelper.GetLocalizedMechanic("mech_seed_required_work", GetRequiredProgress(item)), baseRequiredWork, hasScannerGene);
		AddSeedStatLine(builder, LocHelper.GetLocalizedMechanic("mech_seed_harvest_quantity", GetBaseHarvestQuantity(item)), plant != null ? plant.harvestQuantity : 0, hasScannerGene);
		AddSeedStatLine(builder, LocHelper.GetLocalizedMechanic("mech_seed_water_use_rate", GetWaterUsePerCycle(item)), plant != null ? plant.waterUseRate : 0, hasScannerGene);

		if (item.IsTag(GROWING_TAG)) {
			GameItem hydroponic = GetAssociatedHydroponic(item);

			if (hydroponic != null)
				builder.AddLine(LocHelper.GetLocalizedMechanic("mech_seed_status", MachineHydroponic.GetGrowStatus(hydroponic)), true, RenderHandler.ColorPalette.LightGreen);

			int progress = item.GetTagReadonly(GROWING_PROGRESS_INT).GetInt();
			int target = item.GetTagReadonly("PROGRESS_ITEM_TARGET_TAG").GetInt();

			// Using at least 1 as the target keeps the bar from dividing by zero.
			builder.AddProgressBar(progress / (float) Math.Max(1, target), 10, RenderHandler.ColorPalette.LightGreen, RenderHandler.ColorPalette.VeryDarkGreen, null, " ");
			builder.AddLine("("+progress+"/"+target+")", true, RenderHandler.ColorPalette.LightGreen);
		}
	}


	// Prints the effective value and, with the scanner on, the base value too.
	// Keeping both values visible stops plants from looking arbitrary.
	static void AddSeedStatLine(RichTextBuilder builder, string effectiveText, int baseValue, bool showBase) {
		if (!showBase) {
			builder.AddLine(effectiveText, true, RenderHandler.ColorPalette.LightCyan);
			return;
		}

		builder.Add(effectiveText, RenderHandler.ColorPalette.LightCyan, " ");
		builder.AddLine("(Base: " + baseValue + ")", true, RenderHandler.ColorPalette.Gray);
	}


	public static int ApplyBonusModuleYield(int yield, GameItem system, GameInventory invModule) {
		List<GameItem> modules = GraphUtils.FindAllChildrenType<GameItem>(invModule, item => item.IsTag("MODULE_TAG"));

		foreach (GameItem item in modules) {
			// Each nutrifruit module adds one unit of yield.
			if (item.identifier.Equals("system_nutrifruit"))
				yield++;
		}

		return yield;
	}


	// Nutriment system:
	// Each seed has a required nutriment level and a grace range.
	// Exactly on the level or inside the range, the plant loses no health.
	// Below the level - range, the plant loses 1% health because it is starved.
	// Above the level + range, the plant loses half a percent of health because it is overfed.
	// Every cycle, the plant's mineral use rate is consumed from the water.
	// Also... for some reason i need to multiply by 100 to have whole numbers.
	// save us from float errors...
	public static void HandleNutriment(GameItem growingSeed) {
		GameItem hydroponic = GetAssociatedHydroponic(growingSeed);
		if (hydroponic == null)
			return;

		GameItem waterContainer = MachineHydroponic.GetWaterSlotItem(hydroponic);

		if (waterContainer == null)
			return;

		int level = GetNutrimentLevel(growingSeed);
		int range = GetNutrimentRange(growingSeed);

		int lowerBound = level - range;
		int upperBound = level + range;

		int mineralPercent = WaterHelper.GetContaminantPercentage(waterContainer, "mineral");

		// Health drops by HEALTH_SCALE (1 percent) per tick below the band and by 50 (half a
		// percent) per tick above it. With level 50 and range 20, minerals from 30 to 70 inclusive
		// cause no loss.
		if (mineralPercent < lowerBound) {
			// too little minerals...
			growingSeed.ModifyTag(HydroponicHelper.PLANT_HEALTH_INT, state => state.Enable().SetInt(state.GetInt() - HEALTH_SCALE));
		}
		else if (mineralPercent > upperBound) {
			// too much means, soil quality is so low, that there are not enough oxygen to power reactions to process the minerals.
			growingSeed.ModifyTag(HydroponicHelper.PLANT_HEALTH_INT, state => state.Enable().SetInt(state.GetInt() - REFRUIT_FALLBACK_PERCENT));
		}

		// Minerals are consumed every tick, whether or not the plant took damage.
		WaterHelper.RemoveContaminantFromContainer(waterContainer, "mineral", GetMineralUseRate(growingSeed), 0, -1);
	}


	public static void HandleContaminant(GameItem growingSeed) {
		GameItem hydroponic = GetAssociatedHydroponic(growingSeed);
		if (hydroponic == null)
			return;

		GameItem waterContainer = MachineHydroponic.GetWaterSlotItem(hydroponic);

		if (waterContainer == null)
			return;

		double contaminantEffect = GetContaminantEffect(growingSeed);
		double sensitivity = GetContaminantSensitivity(growingSeed);

		ApplyContaminantEffect(growingSeed, waterContainer, "heavy_metal", contaminantEffect, sensitivity);
		ApplyContaminantEffect(growingSeed, waterContainer, "chemical_contaminant", contaminantEffect, sensitivity);
		ApplyContaminantEffect(growingSeed, waterContainer, "microbe", contaminantEffect, sensitivity);
		ApplyContaminantEffect(growingSeed, waterContainer, "organic_waste", contaminantEffect, sensitivity);
		ApplyContaminantEffect(growingSeed, waterContainer, "acid", contaminantEffect, sensitivity);
		ApplyContaminantEffect(growingSeed, waterContainer, "base", contaminantEffect, sensitivity);
	}


	static void ApplyContaminantEffect(GameItem growingSeed, GameItem waterContainer, string contaminantId, double contaminantEffect, double sensitivity) {
		int raw = WaterHelper.GetContaminantPercentage(waterContainer, contaminantId);

		// Apply sensitivity before selecting the threshold band. This keeps all
		// contaminant types consistent.
		int effectivePercent = (int)Math.Min(1000000, Math.Round(raw * sensitivity));
		int reducePercent;
		if(effectivePercent <= 10)
			reducePercent = 0;
		else if (effectivePercent <= 15)
			reducePercent = 15;
		else if (effectivePercent <= 20)
			reducePercent = 20;
		else if (effectivePercent <= 25)
			reducePercent = 30;
		else if (effectivePercent <= 30)
			reducePercent = 40;
		else if (effectivePercent <= 40)
			reducePercent = 60;
		else if (effectivePercent <= 60)
			reducePercent = 80;
		else if (effectivePercent <= 100)
			reducePercent = 160;
		else if (effectivePercent <= 200)
			reducePercent = 320;
		else
			// Also cover storage-added values above percent scale.
			reducePercent = 640;

		int healthReduction = reducePercent;
		// The cast truncates, so 15 * 0.5 = 7.5 becomes 7. An effect of 0 makes every band cost
		// nothing, and the method returns without touching health.
		healthReduction = (int)(healthReduction * contaminantEffect);
		if (healthReduction == 0)
			return;

		growingSeed.ModifyTag(HydroponicHelper.PLANT_HEALTH_INT, (state) => state.Enable().SetInt(state.GetInt() - healthReduction));
	}


	public static bool IsGrowingSeed(GameItem item) {
		// Both tags are required. A seed that is not yet planted is not counted as growing.
		return item.IsTag(SEED_ITEM_TAG) && item.IsTag(GROWING_TAG);
	}
}
