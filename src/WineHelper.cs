/*
 * Runs winemaking on a bottle item through its tags, where WINE_CONTAINER_STATE holds 0 for empty
 * and fillable, 1 for fermenting and 2 for finished. InitWineBottle installs the ingredient
 * window, liquid-transfer delegates and a cycle-end callback. The start button calls
 * TryStartFermentation, which checks inputs before StartFermentation consumes the contents and
 * computes a score. Each cycle end lowers the remaining time by the yeast power until
 * FinishFermentation turns the score into a quality tier and drinkable wine. ResetToEmptyBottle
 * clears every wine tag and calls InitWineBottle again to return the bottle to state 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WineHelper
{
	/// <summary>
	/// Maps score to tier as follows: 6 or more gives 5, 5 gives 4, 3 or 4 gives 3, 2 gives 2, 1
	/// gives 1, and 0 or below gives 0; for example, a score of 4 yields tier 3.
	/// </summary>
	public static int GetWineQualityTier(GameItem item)
	{
		int score = item.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt();
		if (score >= 6)
		{
			return 5;
		}
		if (score == 5)
		{
			return 4;
		}
		if (score >= 3)
		{
			return 3;
		}
		if (score == 2)
		{
			return 2;
		}
		if (score != 1)
		{
			return 0;
		}
		return 1;
	}

	public static int GetWaterQualityScore(GameItem bottle)
	{
		// Clamps the purity index into the table, so an index past either end takes the nearest
		// entry of WATER_QUALITY_SCORE.
		int purityArrayIndex = WaterFeatureHelper.GetPurityArrayIndex(WaterHelper.GetWaterPurity(bottle));
		return WineHelper.WATER_QUALITY_SCORE[Mathf.Clamp(purityArrayIndex, 0, WineHelper.WATER_QUALITY_SCORE.Length - 1)];
	}

	/// <summary>
	/// Extract scales with tier; tier 5 gives 5*20/5 = 20 per mille and tier 3 gives 12.
	/// Counterfeit wine gives a fixed 8 whatever its score.
	/// </summary>
	public static int GetWineExtractPerMille(GameItem bottle)
	{
		if (bottle.IsTag(WineHelper.WINE_COUNTERFEIT_TAG))
		{
			return WineHelper.WINE_COUNTERFEIT_EXTRACT_PER_MILLE;
		}
		return WineHelper.GetWineQualityTier(bottle) * WineHelper.WINE_EXTRACT_PER_MILLE_MAX / 5;
	}

	public static int GetWineContaminantPerMille(GameItem bottle)
	{
		if (!bottle.IsTag(WineHelper.WINE_COUNTERFEIT_TAG))
		{
			return 0;
		}
		return WineHelper.WINE_COUNTERFEIT_CONTAMINANT_PER_MILLE;
	}

	/// <summary>
	/// Does nothing unless the target can take a full 750 ml. Amounts are in thousandths of a ml,
	/// so the total is 750000. For tier 5 that is 150000 alcohol, 15000 extract, 0 contaminant and
	/// 585000 water. For counterfeit wine it is 6000 extract and 6000 contaminant, leaving 588000
	/// water.
	/// </summary>
	public static void PourWineIntoContainer(GameItem bottle, GameItem container)
	{
		if (!WaterHelper.CanPourVolume(container, WineHelper.WINE_BOTTLE_CAPACITY_ML))
		{
			return;
		}
		int totalAmount = WineHelper.WINE_BOTTLE_CAPACITY_ML * 1000;
		int alcoholAmount = totalAmount * WineHelper.WINE_ALCOHOL_PERCENT / 100;
		int extractAmount = totalAmount * WineHelper.GetWineExtractPerMille(bottle) / 1000;
		int contaminantAmount = totalAmount * WineHelper.GetWineContaminantPerMille(bottle) / 1000;
		WaterHelper.AddLiquid(container, "alcohol", alcoholAmount);
		WaterHelper.AddLiquid(container, "wine_extract", extractAmount);
		WaterHelper.AddLiquid(container, "chemical_contaminant", contaminantAmount);
		WaterHelper.AddWater(container, 2, totalAmount - alcoholAmount - extractAmount - contaminantAmount, false, 0, 1, true);
	}

	public static bool CanModifyLiquid(GameItem item)
	{
		// State 0 is the only state in which the bottle behaves as an ordinary liquid container.
		return item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 0;
	}

	public static bool IsFermentingOrFinished(GameItem item)
	{
		return item.IsTag(WineHelper.WINE_CONTAINER_TAG) && item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() >= 1;
	}

	public static bool IsFinishedWine(GameItem item)
	{
		return item.IsTag(WineHelper.WINE_CONTAINER_TAG) && item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 2;
	}

	public static bool IsWaterRation(GameItem item)
	{
		return item.identifier == "water_ration" || item.identifier == "water_ration_small";
	}

	private static int RationVolumeMl(GameItem ration)
	{
		// Any identifier other than the small ration counts as 750 ml, so callers check
		// IsWaterRation first.
		if (!(ration.identifier == "water_ration_small"))
		{
			return 750;
		}
		return 375;
	}

	public static void PourRationIntoBottle(GameItem bottle, GameItem ration)
	{
		// Volume is converted to thousandths of a ml to match the capacity tag set in
		// InitWineBottle.
		WaterHelper.AddWater(bottle, 2, WineHelper.RationVolumeMl(ration) * 1000, false, 0, 1, false);
		AudioHelper.PourWater();
		ration.Destroy();
		bottle.Validate();
	}

	public static void DrainBottle(GameItem bottle)
	{
		// Sets every known liquid to zero instead of moving it anywhere, so the contents are
		// discarded.
		foreach (Liquid liquid in Liquid.Liquids)
		{
			bottle.ModifyTag(liquid.currentPart, delegate(TagState state)
			{
				state.Enable().SetInt(0);
			}, false);
		}
		bottle.Validate();
	}

	/// <summary>
	/// Decides what the bottle may pour into. In state 0 it may pour into an owned liquid
	/// container, or into a drain if it is not empty. Once fermenting or finished it may empty into
	/// a drain, and any other target is allowed only for finished wine with room for the full 750
	/// ml.
	/// </summary>
	private static bool CanBottleSourceTarget(GameItem s, GameItem t)
	{
		if (!GeneralHelper.IsItemOwned(s))
		{
			return false;
		}
		if (WineHelper.CanModifyLiquid(s))
		{
			return (t.IsTag("LIQUID_CONTAINER_TAG") && GeneralHelper.IsItemOwned(t)) || (WaterHelper.IsDrain(t) && !WaterHelper.IsEmpty(s));
		}
		return WaterHelper.IsDrain(t) ? WineHelper.IsFermentingOrFinished(s) : (WineHelper.IsFinishedWine(s) && WaterHelper.CanPourVolume(t, WineHelper.WINE_BOTTLE_CAPACITY_ML));
	}

	private static bool CanFillBottle(GameItem source, GameItem bottle)
	{
		// A ration must fit in the bottle in full, but any other liquid container only needs the
		// bottle to be not yet full.
		return WineHelper.CanModifyLiquid(bottle) && GeneralHelper.IsItemOwned(bottle) && GeneralHelper.IsItemOwned(source) && (WineHelper.IsWaterRation(source) ? WaterHelper.CanPourVolume(bottle, WineHelper.RationVolumeMl(source)) : (source.IsTag("LIQUID_CONTAINER_TAG") && !WaterHelper.IsFull(bottle)));
	}

	private static void SetupBottleLiquidTransfer(GameItem item)
	{
		// The may and can checks share one predicate, so an allowed target is also a usable one.
		item.mayThisTargetItemFunc = ((GameItem s, GameItem t) => WineHelper.CanBottleSourceTarget(s, t));
		item.canThisTargetItemFunc = ((GameItem s, GameItem t) => WineHelper.CanBottleSourceTarget(s, t));
		item.onThisTargetItemFunc = delegate(GameItem s, GameItem t)
		{
			if (WaterHelper.IsDrain(t))
			{
				if (WineHelper.CanModifyLiquid(s))
				{
					WineHelper.DrainBottle(s);
				}
				else
				{
					if (!WineHelper.IsFermentingOrFinished(s))
					{
						return;
					}
					// A fermenting or finished bottle is emptied through ResetToEmptyBottle, which
					// also clears its score, counterfeit mark and wine name, not just the liquids.
					WineHelper.ResetToEmptyBottle(s);
				}
				AudioHelper.DumpWater();
				return;
			}
			// Only an unfermented bottle moves raw liquid; the pour sound plays only when there is
			// something to pour.
			if (WineHelper.CanModifyLiquid(s) && t.IsTag("LIQUID_CONTAINER_TAG"))
			{
				if (!WaterHelper.IsEmpty(s))
				{
					AudioHelper.PourWater();
				}
				WaterHelper.TransferLiquid(s, t);
				return;
			}
			if (WineHelper.IsFinishedWine(s) && WaterHelper.CanPourVolume(t, WineHelper.WINE_BOTTLE_CAPACITY_ML))
			{
				// Pouring finished wine uses up the whole bottle and resets it to empty.
				WineHelper.PourWineIntoContainer(s, t);
				AudioHelper.PourWater();
				WineHelper.ResetToEmptyBottle(s);
			}
		};
		item.mayItemTargetThisFunc = ((GameItem source, GameItem bottle) => WineHelper.CanFillBottle(source, bottle));
		item.canItemTargetThisFunc = ((GameItem source, GameItem bottle) => WineHelper.CanFillBottle(source, bottle));
		// Only water rations are poured in by this delegate; it returns at once if the bottle is
		// past state 0.
		item.onItemTargetThisFunc = delegate(GameItem source, GameItem bottle)
		{
			if (!WineHelper.CanModifyLiquid(bottle))
			{
				return;
			}
			if (WineHelper.IsWaterRation(source))
			{
				WineHelper.PourRationIntoBottle(bottle, source);
			}
		};
	}

	/// <summary>
	/// Also serves as the rebuild step at the end of ResetToEmptyBottle, ending in state 0 with the
	/// ingredient window attached. Capacity is stored as 750 ml times 1000.
	/// </summary>
	public static void InitWineBottle(GameItem item)
	{
		item.EnableTag(WineHelper.WINE_CONTAINER_TAG, false);
		AgableHelper.InitAgable(item, 3);
		item.SetGameItemType("HOUSEHOLD_GOOD");
		item.EnableTag("LIQUID_CONTAINER_TAG", false);
		item.ModifyTag("LIQUID_CONTAINER_CAPACITY", delegate(TagState state)
		{
			state.Enable().SetInt(WineHelper.WINE_BOTTLE_CAPACITY_ML * 1000);
		}, false);
		foreach (Liquid liquid in Liquid.Liquids)
		{
			item.ModifyTag(liquid.currentPart, delegate(TagState state)
			{
				state.Enable().SetInt(0);
			}, false);
		}
		ChemicalHelper.InitContainerTemp(item);
		ContainerHelper.AddContainerTooltipTag(item);
		WineHelper.SetupBottleLiquidTransfer(item);
		// A 6 by 2 grid that accepts items tagged as wine ingredients or yeast.
		GameGridInventory gameGridInventory = new GameGridInventory(6, 2);
		ContainerHelper.AllowOnlyTaggedItemsOr(gameGridInventory, new string[]
		{
			WineHelper.WINE_INGREDIENT_TAG,
			WineHelper.WINE_YEAST_TAG
		}, true);
		MachineryButton startButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_wine_start_fermenting", Array.Empty<object>()), null, -1, -1);
		// Relabels the button only if the start attempt moved the bottle to state 1; a failed
		// attempt leaves the label unchanged.
		startButton.SetCallback(delegate
		{
			WineHelper.TryStartFermentation(item);
			if (item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 1)
			{
				startButton.SetText(LocHelper.GetLocalizedMechanic("mech_wine_fermenting_status", Array.Empty<object>()));
			}
		});
		PixelWindow machineryWindow = MachineHelper.CreateMachineryWindow(true, new MachineryPanel[]
		{
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_wine_label_ingredient", Array.Empty<object>()), gameGridInventory, "ingredients", true),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_blender_label_control", Array.Empty<object>()), startButton, "control", true)
		});
		// Per cycle, state 0 does nothing, state 2 ages the wine and state 1 subtracts the yeast
		// power from the remaining time. Starting from 4, power 1 finishes after 4 cycles, while
		// power 3 goes 4, 1, -2 and finishes after 2.
		item.onCycleEndSlotItemFunc = delegate(GameItem g, GameInventory parentInventory, SlotMarker slot)
		{
			int containerState = g.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt();
			if (containerState == 0)
			{
				return;
			}
			if (containerState != 1)
			{
				if (containerState == 2)
				{
					WineHelper.OnAgeWine(g);
				}
				return;
			}
			int yeastPower = g.GetTagReadonly(WineHelper.WINE_YEAST_POWER_INT).GetInt();
			g.ModifyTag(WineHelper.FERMENTATION_TIME_REMAINING_INT, delegate(TagState s)
			{
				s.SetInt(s.GetInt() - yeastPower);
			}, false);
			if (g.GetTagReadonly(WineHelper.FERMENTATION_TIME_REMAINING_INT).GetInt() <= 0)
			{
				WineHelper.FinishFermentation(g);
			}
		};
		item.getItemSpriteModifierForItemFunc = delegate(GameItem bottle)
		{
			List<ItemSpriteModifier> modifiers = new List<ItemSpriteModifier>();
			if (bottle.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 2)
			{
				// Counterfeit wine gets the red label; other finished wine gets the label for its
				// tier, so tier 3 gives "wine_label3".
				string labelName = bottle.IsTag(WineHelper.WINE_COUNTERFEIT_TAG) ? "wine_label_red" : ("wine_label" + WineHelper.GetWineQualityTier(bottle).ToString());
				modifiers.Add(new ItemSpriteModifier(RenderHandler.LoadFromAtlas("Items/items_winemaking", labelName), new Vector2(0f, 0f), 0, false, 0, false, Color.white));
			}
			return modifiers;
		};
		// Slot activation here only empties finished, non-counterfeit, tier-0 wine; drinkable wine
		// gets its own activation from InitDrinkableWine.
		item.mayActivateSlotItemFunc = ((GameItem bottle, GameInventory _1, SlotMarker _2) => WineHelper.CanEmptyWineBottle(bottle));
		item.canActivateSlotItemFunc = ((GameItem bottle, GameInventory _1, SlotMarker _2) => WineHelper.CanEmptyWineBottle(bottle));
		item.onActivateSlotItemFunc = delegate(GameItem bottle, GameInventory _1, SlotMarker _2)
		{
			WineHelper.EmptyWineBottle(bottle);
		};
		item.ModifyTag(WineHelper.WINE_CONTAINER_STATE, delegate(TagState state)
		{
			state.Enable().SetInt(0);
		}, false);
		// After loading, a bottle that is not empty loses its container behaviour and window
		// again. Finished wine of tier 1 or more gets its drink action back from the saved
		// ALCOHOL_VALUE, since these settings live on the item and not in its tags.
		item.onLoaded = delegate(GameItem gameItem)
		{
			if (gameItem.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 0)
			{
				return;
			}
			gameItem.DisableTag("LIQUID_CONTAINER_TAG", false);
			ContainerHelper.RemoveContainerTooltipTag(gameItem);
			gameItem.CloseContentWindow(true);
			gameItem.SetContentWindow(null);
			if (gameItem.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 2 && WineHelper.GetWineQualityTier(gameItem) > 0)
			{
				WineHelper.InitDrinkableWine(gameItem, gameItem.GetTagReadonly("ALCOHOL_VALUE").GetInt());
			}
			gameItem.Validate();
		};
		item.SetContentWindow(machineryWindow);
	}

	public static void InitDrinkableWine(GameItem item, int alcoholLevel)
	{
		ConsumableHelper.InitAlcohol(item, alcoholLevel);
		// Replaces the activation set by InitWineBottle, so drinking applies the alcohol value and
		// then resets the bottle to empty.
		item.onActivateSlotItemFunc = delegate(GameItem bottle, GameInventory _1, SlotMarker _2)
		{
			PlayerStore.Instance.healthData.ConsumeAlcohol(bottle.GetTagReadonly("ALCOHOL_VALUE").GetInt());
			WineHelper.ResetToEmptyBottle(bottle);
		};
	}

	public static bool CanEmptyWineBottle(GameItem item)
	{
		return GeneralHelper.IsItemOwned(item) && item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 2 && !item.IsTag(WineHelper.WINE_COUNTERFEIT_TAG) && WineHelper.GetWineQualityTier(item) == 0;
	}

	public static void EmptyWineBottle(GameItem item)
	{
		if (!WineHelper.CanEmptyWineBottle(item))
		{
			return;
		}
		WineHelper.ResetToEmptyBottle(item);
	}

	public static void ResetToEmptyBottle(GameItem item)
	{
		// Removes every wine-specific feature, type and tag, and stores yeast power as disabled
		// with value 1. It then restores the plain bottle's name, value and sprite before
		// InitWineBottle reinstalls the delegates and the window.
		item.RemoveFeatureByCategory("CATEGORY_WINE_QUALITY");
		ContrabandHelper.RemoveContrabandStatus(item);
		item.RemoveGameItemType("ALCOHOL");
		item.RemoveGameItemType("SUBSTANCE");
		item.RemoveGameItemType("LUXURY_ITEM");
		item.DisableTag(WineHelper.WINE_COUNTERFEIT_TAG, false);
		item.DisableTag("ENDANGERMENT_ITEM_TAG", false);
		item.ModifyTag("ALCOHOL_VALUE", delegate(TagState s)
		{
			s.Disable().SetInt(0);
		}, false);
		item.ModifyTag(WineHelper.WINE_SCORE_INT, delegate(TagState s)
		{
			s.Disable().SetInt(0);
		}, false);
		AgableHelper.ResetAge(item);
		item.ModifyTag(WineHelper.FERMENTATION_TIME_REMAINING_INT, delegate(TagState s)
		{
			s.Disable().SetInt(0);
		}, false);
		item.ModifyTag(WineHelper.WINE_YEAST_POWER_INT, delegate(TagState s)
		{
			s.Disable().SetInt(1);
		}, false);
		item.name = LocHelper.GetLocalizedItem("item_wine_bottle_name", Array.Empty<object>());
		item.shortDescription = LocHelper.GetLocalizedItem("item_wine_bottle_desc", Array.Empty<object>());
		item.unitValue = 15L;
		item.SetSpriteAndShape("Items/items_winemaking", "wine_bottle");
		WineHelper.InitWineBottle(item);
		item.Validate();
	}

	/// <summary>
	/// Needs at least one ingredient, or illegal yeast alone, plus at least 749 ml of liquid. On
	/// failure it shows a one-button dialog and returns false without changing the bottle.
	/// </summary>
	public static bool TryStartFermentation(GameItem item)
	{
		List<GameItem> children = GraphUtils.FindAllChildrenType<GameItem>(item, null, null);
		int ingredientCount = 0;
		bool hasIllegalYeast = false;
		foreach (GameItem gameItem in children)
		{
			if (gameItem.IsTag(WineHelper.WINE_INGREDIENT_TAG))
			{
				ingredientCount++;
			}
			if (gameItem.IsTag(WineHelper.WINE_YEAST_ILLEGAL_TAG))
			{
				hasIllegalYeast = true;
			}
		}
		if (ingredientCount < 1 && !hasIllegalYeast)
		{
			GenericConfirmationUIManager.Instance.OpenPanelSingleButton(LocHelper.GetLocalizedMechanic("mech_wine_no_ingredients", Array.Empty<object>()), LocHelper.GetLocalizedMainMenu("confirm", Array.Empty<object>()), delegate()
			{
				GenericConfirmationUIManager.Instance.ClosePanel();
			});
			return false;
		}
		if (WaterHelper.GetCurrentCapacityML(item) < WineHelper.FERMENTATION_MIN_ML)
		{
			GenericConfirmationUIManager.Instance.OpenPanelSingleButton(LocHelper.GetLocalizedMechanic("mech_wine_no_water", Array.Empty<object>()), LocHelper.GetLocalizedMainMenu("confirm", Array.Empty<object>()), delegate()
			{
				GenericConfirmationUIManager.Instance.ClosePanel();
			});
			return false;
		}
		WineHelper.StartFermentation(item);
		return true;
	}

	/// <summary>
	/// Only acts in state 0. The score starts from the stored score tag and adds each ingredient's
	/// berry condition, with negative conditions raised by one. It then adds 1 for two or more
	/// ingredients, 1 for any yeast, and the water score. For example, berries of 2 and 1 with
	/// yeast and purity index 0 give 3+1+1+1 = 6, which is tier 5.
	/// </summary>
	public static void StartFermentation(GameItem item)
	{
		if (item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() != 0)
		{
			return;
		}
		item.ModifyTag(WineHelper.FERMENTATION_TIME_REMAINING_INT, delegate(TagState s)
		{
			s.Enable().SetInt(4);
		}, false);
		item.ModifyTag(WineHelper.WINE_CONTAINER_STATE, delegate(TagState state)
		{
			state.SetInt(1);
		}, false);
		int scoreNow = item.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt();
		bool hasYeast = false;
		int ingredientCount = 0;
		List<GameItem> children = GraphUtils.FindAllChildrenType<GameItem>(item, null, null);
		using (List<GameItem>.Enumerator enumerator = children.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameItem gameItem = enumerator.Current;
				if (gameItem.IsTag(WineHelper.WINE_INGREDIENT_TAG))
				{
					int berryCondition = gameItem.GetTagReadonly(WineHelper.BERRY_CONDITION_INT).GetInt();
					// A berry of -2 counts as -1 and a berry of -1 counts as 0, so bad berries
					// cost less than good ones gain.
					if (berryCondition < 0)
					{
						berryCondition++;
					}
					scoreNow += berryCondition;
					ingredientCount++;
				}
				if (gameItem.IsTag(WineHelper.WINE_YEAST_TAG))
				{
					// With several yeasts, the last one enumerated sets the bottle's power.
					int yeastPower = gameItem.GetTagReadonly(WineHelper.WINE_YEAST_POWER_INT).GetInt();
					item.ModifyTag(WineHelper.WINE_YEAST_POWER_INT, delegate(TagState s)
					{
						s.Enable().SetInt(yeastPower);
					}, false);
					hasYeast = true;
					if (gameItem.IsTag(WineHelper.WINE_YEAST_ILLEGAL_TAG))
					{
						item.EnableTag(WineHelper.WINE_COUNTERFEIT_TAG, false);
					}
				}
				if (gameItem.IsTag(WineHelper.WINE_YEAST_REUSABLE_TAG))
				{
					// Reusable yeast is taken out of the bottle and handed to EmporiumTryAdd.
					// Every other child, whether or not it is an ingredient, is destroyed.
					GameInventory parentInventory = gameItem.parentInventory;
					if (parentInventory != null)
					{
						parentInventory.Expel(gameItem);
					}
					GraphUtils.EmporiumTryAdd(gameItem);
				}
				else
				{
					gameItem.Destroy();
				}
			}
		}
		if (ingredientCount >= 2)
		{
			scoreNow++;
		}
		if (hasYeast)
		{
			scoreNow++;
		}
		scoreNow += WineHelper.GetWaterQualityScore(item);
		item.ModifyTag(WineHelper.WINE_SCORE_INT, delegate(TagState s)
		{
			s.Enable().SetInt(scoreNow);
		}, false);
		// Falls back to power 1 when no yeast enabled the power tag, so the cycle-end decrement
		// still makes progress.
		if (!item.IsTag(WineHelper.WINE_YEAST_POWER_INT))
		{
			item.ModifyTag(WineHelper.WINE_YEAST_POWER_INT, delegate(TagState s)
			{
				s.Enable().SetInt(1);
			}, false);
		}
		// Draining happens only after GetWaterQualityScore has read the water, since the score
		// depends on it.
		WineHelper.DrainBottle(item);
		item.DisableTag("LIQUID_CONTAINER_TAG", false);
		ContainerHelper.RemoveContainerTooltipTag(item);
		item.RemoveGameItemType("HOUSEHOLD_GOOD");
		item.SetSpriteAndShape("Items/items_winemaking", "wine_fermenting");
		item.Validate();
		item.CloseContentWindow(true);
		item.SetContentWindow(null);
	}

	public static void FinishFermentation(GameItem item)
	{
		// State 2 is set before anything else, so the other checks see finished wine. Base value
		// is 100, and counterfeit wine overrides it to 44.
		item.ModifyTag(WineHelper.WINE_CONTAINER_STATE, delegate(TagState state)
		{
			state.SetInt(2);
		}, false);
		item.unitValue = 100L;
		if (item.IsTag(WineHelper.WINE_COUNTERFEIT_TAG))
		{
			WineHelper.FinishCounterfeitWine(item);
			return;
		}
		item.name = LocHelper.GetLocalizedItem("item_wine_bloomberry_name", Array.Empty<object>());
		item.shortDescription = LocHelper.GetLocalizedItem("item_wine_bloomberry_desc", Array.Empty<object>());
		int score = item.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt();
		item.AddItemFeature(ItemFeatureList.CreateWineQualityFeature(score));
		int wineQualityTier = WineHelper.GetWineQualityTier(item);
		// Drinkable wine gets alcohol 4 plus tier, so tier 1 gives 5 and tier 5 gives 9, and tiers
		// 4 and 5 are also luxury items. Tier 0 gets sprite bottle0 and no drink action.
		if (wineQualityTier > 0)
		{
			WineHelper.InitDrinkableWine(item, 4 + wineQualityTier);
			item.SetGameItemType("SUBSTANCE");
			item.SetGameItemType("ALCOHOL");
			if (wineQualityTier >= 4)
			{
				item.SetGameItemType("LUXURY_ITEM");
			}
		}
		item.SetSpriteAndShape("Items/items_winemaking", "bottle" + wineQualityTier.ToString());
		item.Validate();
	}

	private static void FinishCounterfeitWine(GameItem item)
	{
		item.name = LocHelper.GetLocalizedItem("item_wine_gloomberry_name", Array.Empty<object>());
		item.shortDescription = LocHelper.GetLocalizedItem("item_wine_gloomberry_desc", Array.Empty<object>());
		ContrabandHelper.InitContrabandItem(item, 2);
		item.EnableTag("ENDANGERMENT_ITEM_TAG", false);
		item.unitValue = 44L;
		item.ModifyTag(WineHelper.WINE_SCORE_INT, delegate(TagState s)
		{
			// A fixed score of 3 gives tier 3, which makes onLoaded restore the drink action and
			// keeps the bottle out of CanEmptyWineBottle.
			s.Enable().SetInt(3);
		}, false);
		WineHelper.InitDrinkableWine(item, 6);
		item.SetGameItemType("SUBSTANCE");
		item.SetGameItemType("ALCOHOL");
		item.SetSpriteAndShape("Items/items_winemaking", "bottle2");
		item.Validate();
	}

	/// <summary>
	/// Repeats the container teardown from StartFermentation without consuming ingredients or
	/// computing a score, then finishes with the given score.
	/// </summary>
	public static GameItem CreateFinishedWineForDebug(int wineScore, bool counterfeit = false)
	{
		GameItem gameItem = DirectoryMaster.Item("wine_bottle", true);
		gameItem.ModifyTag(WineHelper.WINE_CONTAINER_STATE, delegate(TagState s)
		{
			s.Enable().SetInt(1);
		}, false);
		gameItem.ModifyTag(WineHelper.WINE_SCORE_INT, delegate(TagState s)
		{
			s.Enable().SetInt(wineScore);
		}, false);
		if (counterfeit)
		{
			gameItem.EnableTag(WineHelper.WINE_COUNTERFEIT_TAG, false);
		}
		WineHelper.DrainBottle(gameItem);
		gameItem.DisableTag("LIQUID_CONTAINER_TAG", false);
		ContainerHelper.RemoveContainerTooltipTag(gameItem);
		gameItem.RemoveGameItemType("HOUSEHOLD_GOOD");
		gameItem.CloseContentWindow(true);
		gameItem.SetContentWindow(null);
		WineHelper.FinishFermentation(gameItem);
		return gameItem;
	}

	public static void OnAgeWine(GameItem item)
	{
		// Counterfeit wine never ages.
		if (item.IsTag(WineHelper.WINE_COUNTERFEIT_TAG))
		{
			return;
		}
		AgableHelper.OnAge(item);
	}

	public static void InitBerry(GameItem item)
	{
		item.EnableTag(WineHelper.BERRY_TAG, false);
		// Non-negative rolls are shifted up by one, so the stored condition is never 0.
		int randomInt = RNG.GetRandomInt(-2, 1);
		if (randomInt >= 0)
		{
			randomInt++;
		}
		item.ModifyTag(WineHelper.BERRY_CONDITION_INT, delegate(TagState state)
		{
			state.Enable().SetInt(randomInt);
		}, false);
		item.ModifyTag(WineHelper.BERRY_VISUAL_VARIANT_INT, delegate(TagState state)
		{
			state.Enable().SetInt(RNG.GetRandomInt(0, 2));
		}, false);
		item.EnableTag(WineHelper.WINE_INGREDIENT_TAG, false);
	}

	public static void SetBerryCondition(GameItem item, int condition, int visualVariant = 0)
	{
		// Sets the values as given, with none of the shift that InitBerry applies.
		item.ModifyTag(WineHelper.BERRY_CONDITION_INT, delegate(TagState state)
		{
			state.Enable().SetInt(condition);
		}, false);
		item.ModifyTag(WineHelper.BERRY_VISUAL_VARIANT_INT, delegate(TagState state)
		{
			state.Enable().SetInt(visualVariant);
		}, false);
	}

	public static void InitYeast(GameItem item, int power = 1)
	{
		item.EnableTag(WineHelper.WINE_YEAST_TAG, false);
		item.ModifyTag(WineHelper.WINE_YEAST_POWER_INT, delegate(TagState state)
		{
			state.Enable().SetInt(power);
		}, false);
	}

	public static void InitInfiniteYeast(GameItem item, int power = 1)
	{
		WineHelper.InitYeast(item, power);
		// The reusable tag makes StartFermentation return this yeast instead of destroying it.
		item.EnableTag(WineHelper.WINE_YEAST_REUSABLE_TAG, false);
	}

	public static void InitIllegalYeast(GameItem item, int power = 1)
	{
		WineHelper.InitYeast(item, power);
		// The illegal tag both lets fermentation start without ingredients and marks the result as
		// counterfeit.
		item.EnableTag(WineHelper.WINE_YEAST_ILLEGAL_TAG, false);
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		// An empty bottle shows its current volume against the 750 ml capacity.
		if (item.IsTag(WineHelper.WINE_CONTAINER_TAG) && item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 0)
		{
			int currentCapacityML = WaterHelper.GetCurrentCapacityML(item);
			builder.AddLine(string.Concat(new string[]
			{
				LocHelper.GetLocalizedMechanic("liquid_water", Array.Empty<object>()),
				": ",
				currentCapacityML.ToString(),
				" / ",
				WineHelper.WINE_BOTTLE_CAPACITY_ML.ToString(),
				" ml"
			}), true, RenderHandler.ColorPalette.LightCyan);
		}
		if (WineHelper.GetWineQualityTier(item) > 0 && !item.IsTag(WineHelper.WINE_COUNTERFEIT_TAG))
		{
			AgableHelper.AddAgingInfoTooltipLine(builder);
			if (AgableHelper.HasAged(item))
			{
				AgableHelper.AddAgeTooltipLine(builder, item, "mech_wine_age");
			}
		}
		if (item.IsTag(WineHelper.WINE_SCORE_INT))
		{
			if (item.GetTagReadonly(WineHelper.WINE_CONTAINER_STATE).GetInt() == 1)
			{
				int timeRemaining = item.GetTagReadonly(WineHelper.FERMENTATION_TIME_REMAINING_INT).GetInt();
				int yeastPower = item.GetTagReadonly(WineHelper.WINE_YEAST_POWER_INT).GetInt();
				if (yeastPower < 1)
				{
					yeastPower = 1;
				}
				// Rounds up by integer division: 4 remaining at power 3 gives (4+2)/3 = 2 cycles.
				// Power is floored at 1 to avoid dividing by zero.
				int cyclesLeft = (timeRemaining + yeastPower - 1) / yeastPower;
				builder.AddLine(LocHelper.GetLocalizedMechanic("mech_wine_fermenting_remaining", new object[]
				{
					cyclesLeft
				}), true, RenderHandler.ColorPalette.LightCyan);
			}
			if (PlayerStore.Instance.devMode)
			{
				int score = item.GetTagReadonly(WineHelper.WINE_SCORE_INT).GetInt();
				int yeastPower = item.GetTagReadonly(WineHelper.WINE_YEAST_POWER_INT).GetInt();
				builder.AddLine("Wine Score: " + score.ToString(), true, RenderHandler.ColorPalette.LightYellow);
				builder.AddLine("Yeast Power: " + yeastPower.ToString(), true, RenderHandler.ColorPalette.LightYellow);
			}
		}
		if (item.IsTag(WineHelper.BERRY_TAG) && PlayerStore.Instance.devMode)
		{
			int berryCondition = item.GetTagReadonly(WineHelper.BERRY_CONDITION_INT).GetInt();
			builder.AddLine("Berry Quality: " + berryCondition.ToString(), true, RenderHandler.ColorPalette.LightYellow);
		}
	}

	/// <summary>
	/// Indexed by the water purity array index: the first two entries add 1 and later entries fall
	/// to -3.
	/// </summary>
	private static readonly int[] WATER_QUALITY_SCORE = new int[]
	{
		1,
		1,
		0,
		-1,
		-2,
		-3
	};

	public const int WINE_AGE_VALUE_MOD_PER_DAY = 3;

	public const string BERRY_CONDITION_INT = "BERRY_CONDITION_INT";

	public const string BERRY_VISUAL_VARIANT_INT = "BERRY_VISUAL_VARIANT_INT";

	public const string BERRY_TAG = "BERRY_TAG";

	public const string WINE_CONTAINER_TAG = "WINE_CONTAINER_TAG";

	public const string WINE_CONTAINER_STATE = "WINE_CONTAINER_STATE";

	public const int BASE_FERMENTATION_PERIOD = 4;

	public const string FERMENTATION_TIME_REMAINING_INT = "FERMENTATION_TIME_REMAINING_INT";

	public const string WINE_SCORE_INT = "WINE_SCORE_INT";

	public const string WINE_INGREDIENT_TAG = "WINE_INGREDIENT_TAG";

	public const string WINE_YEAST_TAG = "WINE_YEAST_TAG";

	public const string WINE_YEAST_POWER_INT = "WINE_YEAST_POWER_INT";

	public const string WINE_YEAST_REUSABLE_TAG = "WINE_YEAST_REUSABLE_TAG";

	public const string WINE_YEAST_ILLEGAL_TAG = "WINE_YEAST_ILLEGAL_TAG";

	public const string WINE_COUNTERFEIT_TAG = "WINE_COUNTERFEIT_TAG";

	public const string WINE_SPRITE_ATLAS = "Items/items_winemaking";

	/// <summary>
	/// In millilitres; liquid tags hold this value times 1000.
	/// </summary>
	public const int WINE_BOTTLE_CAPACITY_ML = 750;

	/// <summary>
	/// One below capacity, so a nearly full bottle can still start fermenting.
	/// </summary>
	public const int FERMENTATION_MIN_ML = 749;

	public const int WINE_ALCOHOL_PERCENT = 20;

	public const int WINE_EXTRACT_PER_MILLE_MAX = 20;

	public const int WINE_COUNTERFEIT_EXTRACT_PER_MILLE = 8;

	public const int WINE_COUNTERFEIT_CONTAMINANT_PER_MILLE = 8;
}
