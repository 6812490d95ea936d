/*
 * Builds a powered fridge machine with a battery slot and two grid zones, chill and freeze, plus
 * the helpers that apply cold features, resize the zones and recompute power draw. Fridge wires
 * the zones from CreateFridgeWindow into two callbacks. The per-cycle callback, when it can draw
 * power, stamps chilled, frozen or ice-cold features and matching "kept" tags on items. The
 * per-second callback moves liquid container temperatures toward each zone's target. Upgrade
 * counts live in tags on the item, so ApplyStorageSize and UpdateFridgePowerUsage must run again
 * after loading or after any count change. HandleColdFeatureExpiry removes a cold feature from any
 * player-store item whose kept tag was not renewed.
 */
using System;
using System.Collections.Generic;

public class MachineFridge
{
	public const string FRIDGE_TAG = "FRIDGE_TAG";

	public const string CHILLED_FEATURE_ID = "chilled";

	public const string CHILLED_KEPT_COLD_TAG = "CHILLED_KEPT_COLD_TAG";

	public const int FRIDGE_POWER_USE = 2;

	public const int CHILLED_VALUE_BONUS = 20;

	public const string FROZEN_FEATURE_ID = "frozen";

	public const string LEGACY_FROZEN_DESSERT_FEATURE_ID = "frozenDessert";

	public const string FROZEN_KEPT_FROZEN_TAG = "FROZEN_KEPT_FROZEN_TAG";

	public const int FROZEN_VALUE_BONUS = 25;

	public const string ICE_COLD_FEATURE_ID = "iceCold";

	public const string ICE_COLD_KEPT_TAG = "ICE_COLD_KEPT_TAG";

	public const int ICE_COLD_VALUE_BONUS = 25;

	public const string FRIDGE_STORAGE_UPGRADE_COUNT_TAG = "FRIDGE_STORAGE_UPGRADE_COUNT_TAG";

	public const string FRIDGE_POWER_UPGRADE_COUNT_TAG = "FRIDGE_POWER_UPGRADE_COUNT_TAG";

	public const int FRIDGE_MAX_UPGRADES = 7;

	public const int STORAGE_UPGRADE_POWER_INCREASE = 2;

	public const int POWER_UPGRADE_REDUCTION = 2;

	public const int FRIDGE_MIN_POWER_USE = 2;

	public const int CHILL_ZONE_WIDTH = 5;

	public const int CHILL_ZONE_BASE_HEIGHT = 2;

	public const int FREEZE_ZONE_WIDTH = 3;

	public const int FREEZE_ZONE_BASE_HEIGHT = 2;

	public const int CHILL_TARGET_TEMP = 3;

	public const int FREEZE_TARGET_TEMP = -18;

	public const double CHILL_DEGREES_PER_SECOND = 0.5;

	public const double FREEZE_DEGREES_PER_SECOND = 1.0;

	public static GameItem Fridge()
	{
		(PixelWindow, GameSlotInventory, GameGridInventory, GameGridInventory) obj = CreateFridgeWindow();
		// Tuple order is window, battery slot, chill zone, freeze zone, matching what
		// CreateFridgeWindow returns.
		PixelWindow pixelWindow = obj.Item1;
		GameSlotInventory batterySlot = obj.Item2;
		GameGridInventory chillZone = obj.Item3;
		GameGridInventory freezeZone = obj.Item4;
		GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(pixelWindow).SetSpriteAndShape("Items/items_ship", "fridge");
		machine.name = LocHelper.GetLocalizedItem("item_fridge_name");
		machine.shortDescription = LocHelper.GetLocalizedItem("item_fridge_desc");
		machine.unitValue = 100L;
		machine.SetGameItemType("MACHINE");
		machine.EnableTag("FRIDGE_TAG");
		machine.EnableTag("CONTAINER_TAG");
		machine.EnableTag("TURBO_BOOST_ELIGIBLE_TAG");
		// Both counters must exist from creation because the upgrade, sizing, power and tooltip
		// code read them with GetTagReadonly.
		machine.ModifyTag("FRIDGE_STORAGE_UPGRADE_COUNT_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(0);
		});
		machine.ModifyTag("FRIDGE_POWER_UPGRADE_COUNT_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(0);
		});
		AudioHelper.InitMetalMachine(machine);
		MachineHelper.SetupBatterySlot(batterySlot, machine);
		// This base draw of 2 is replaced once UpdateFridgePowerUsage writes machinery_drawn_power
		// from the upgrade counts.
		MachineryHelper.InitMachinery(machine, FRIDGE_POWER_USE);
		// Both zones share one acceptance rule, so an item's effect depends on the zone it sits
		// in, not on which zone accepted it.
		chillZone.mayInventoryAddItemFunc = (GameItem fi, GameInventory _) => MayZoneAcceptItem(fi);
		freezeZone.mayInventoryAddItemFunc = (GameItem fi, GameInventory _) => MayZoneAcceptItem(fi);
		machine.onCycleEndSlotItemFunc = delegate
		{
			// Power is drawn only when at least one item sits in either zone, and a failed draw
			// skips the whole cycle, leaving kept tags unrenewed.
			List<GameItem> list = new List<GameItem>();
			list.AddRange(chillZone.childItems);
			list.AddRange(freezeZone.childItems);
			if (list.Count > 0 && MachineHelper.TryDrawCyclePower(machine, batterySlot))
			{
				// Chillable items are chilled in both zones. In the freeze zone, a freezable is
				// frozen and a spirit is made ice-cold instead. For example, "nudka" in the chill
				// zone ends up chilled, and in the freeze zone ends up ice-cold, because
				// IceColdItem strips the chilled feature.
				foreach (GameItem item in list)
				{
					if (IsChillable(item))
					{
						ChillItem(item);
					}
				}
				foreach (GameItem childItem in chillZone.childItems)
				{
					if (IsSpirit(childItem))
					{
						ChillItem(childItem);
					}
				}
				foreach (GameItem freezeZoneItem in freezeZone.childItems)
				{
					if (IsFreezable(freezeZoneItem))
					{
						FreezeItem(freezeZoneItem);
					}
					else if (IsSpirit(freezeZoneItem))
					{
						IceColdItem(freezeZoneItem);
					}
				}
			}
		};
		machine.onOneSecondItemFunc = delegate
		{
			// Cooling runs only while the battery can supply 1 unit.
			if (PowerHelper.CanDrawPowerSource(batterySlot.childItem, 1))
			{
				// The chill zone moves containers toward 3 degrees at 0.5 per second, and the
				// freeze zone toward -18 at 1 per second. A container at 20 in the freeze zone
				// reaches -18 after 38 powered seconds.
				CoolZoneContainers(chillZone, CHILL_TARGET_TEMP, CHILL_DEGREES_PER_SECOND);
				CoolZoneContainers(freezeZone, FREEZE_TARGET_TEMP, FREEZE_DEGREES_PER_SECOND);
			}
		};
		machine.onLoaded = delegate(GameItem item)
		{
			// Zone shapes and power draw are not stored directly, so they are rebuilt from the
			// persisted upgrade-count tags whenever the item loads.
			ApplyStorageSize(item);
			UpdateFridgePowerUsage(item);
		};
		return machine;
	}

	public static GameGridInventory GetChillZone(GameItem fridge)
	{
		// Body storage indices 1 and 2 follow the panel order given in CreateFridgeWindow, after
		// the power panel. The cast yields null if that storage is not a grid.
		return MachineHelper.GetBodyStorage(fridge, 1) as GameGridInventory;
	}

	public static GameGridInventory GetFreezeZone(GameItem fridge)
	{
		return MachineHelper.GetBodyStorage(fridge, 2) as GameGridInventory;
	}

	public static bool CanUpgradeStorage(GameItem fridge)
	{
		if (fridge == null || !fridge.IsTag("FRIDGE_TAG"))
		{
			return false;
		}
		// The count can rise from 0 up to the cap of 7, so upgrades are allowed while the count is
		// 0 through 6.
		return fridge.GetTagReadonly(FRIDGE_STORAGE_UPGRADE_COUNT_TAG).GetInt() < FRIDGE_MAX_UPGRADES;
	}

	public static bool CanUpgradePowerEfficiency(GameItem fridge)
	{
		if (fridge == null || !fridge.IsTag("FRIDGE_TAG"))
		{
			return false;
		}
		return fridge.GetTagReadonly(FRIDGE_POWER_UPGRADE_COUNT_TAG).GetInt() < FRIDGE_MAX_UPGRADES;
	}

	public static void UpgradeStorage(GameItem fridge, GameItem upgradeItem)
	{
		if (CanUpgradeStorage(fridge))
		{
			// The count is written before ApplyStorageSize and UpdateFridgePowerUsage run, because
			// both read it back from the tag. After 3 upgrades the chill zone is 5x5 and the
			// freeze zone 3x5.
			int currentCount = fridge.GetTagReadonly("FRIDGE_STORAGE_UPGRADE_COUNT_TAG").GetInt();
			fridge.ModifyTag("FRIDGE_STORAGE_UPGRADE_COUNT_TAG", delegate(TagState state)
			{
				state.SetInt(currentCount + 1);
			});
			ApplyStorageSize(fridge);
			UpdateFridgePowerUsage(fridge);
			// The fridge's value grows by the consumed material's value before that material is
			// consumed.
			fridge.unitValue += upgradeItem.unitValue;
			StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
			EmporiumAudioPlayer.Instance.ratchet.Play();
		}
	}

	public static void UpgradePowerEfficiency(GameItem fridge, GameItem upgradeItem)
	{
		if (!(fridge == null) && fridge.IsTag("FRIDGE_TAG") && CanUpgradePowerEfficiency(fridge))
		{
			// Only power draw is recomputed here; the zone sizes do not depend on this counter.
			int currentCount = fridge.GetTagReadonly("FRIDGE_POWER_UPGRADE_COUNT_TAG").GetInt();
			fridge.ModifyTag("FRIDGE_POWER_UPGRADE_COUNT_TAG", delegate(TagState state)
			{
				state.SetInt(currentCount + 1);
			});
			UpdateFridgePowerUsage(fridge);
			fridge.unitValue += upgradeItem.unitValue;
			StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);
			EmporiumAudioPlayer.Instance.ratchet.Play();
		}
	}

	public static void ApplyStorageSize(GameItem fridge)
	{
		int storageUpgradeCount = fridge.GetTagReadonly("FRIDGE_STORAGE_UPGRADE_COUNT_TAG").GetInt();
		GameGridInventory chillGridInventory = GetChillZone(fridge);
		GameGridInventory freezeGridInventory = GetFreezeZone(fridge);
		// Width stays fixed and each storage upgrade adds one row to both zones. Validation runs
		// from the inner grids outward to the window and the item.
		chillGridInventory.SetShape(CHILL_ZONE_WIDTH, CHILL_ZONE_BASE_HEIGHT + storageUpgradeCount);
		freezeGridInventory.SetShape(FREEZE_ZONE_WIDTH, FREEZE_ZONE_BASE_HEIGHT + storageUpgradeCount);
		chillGridInventory.Validate();
		freezeGridInventory.Validate();
		fridge.contentWindow.Validate();
		fridge.Validate();
	}

	public static void UpdateFridgePowerUsage(GameItem fridge)
	{
		int storageUpgradeCount = fridge.GetTagReadonly("FRIDGE_STORAGE_UPGRADE_COUNT_TAG").GetInt();
		int powerUpgradeCount = fridge.GetTagReadonly("FRIDGE_POWER_UPGRADE_COUNT_TAG").GetInt();
		// Each storage upgrade adds 2 and each power upgrade removes 2. With 3 storage and 1 power
		// upgrade: 2 + 6 - 2 = 6. With 0 storage and 5 power upgrades: 2 - 10 = -8, clamped to 2,
		// so power upgrades can only offset storage costs.
		int newPowerUse = FRIDGE_POWER_USE + storageUpgradeCount * STORAGE_UPGRADE_POWER_INCREASE - powerUpgradeCount * POWER_UPGRADE_REDUCTION;
		if (newPowerUse < FRIDGE_MIN_POWER_USE)
		{
			newPowerUse = FRIDGE_MIN_POWER_USE;
		}
		fridge.ModifyTag("machinery_drawn_power", delegate(TagState state)
		{
			state.Enable().SetInt(newPowerUse);
		});
	}

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		// Non-fridge items get no lines. The tooltip shows each counter against the cap of 7,
		// naming scrap metal and common electronics as the materials.
		if (item.IsTag("FRIDGE_TAG"))
		{
			int storageUpgradeCount = item.GetTagReadonly("FRIDGE_STORAGE_UPGRADE_COUNT_TAG").GetInt();
			int powerUpgradeCount = item.GetTagReadonly("FRIDGE_POWER_UPGRADE_COUNT_TAG").GetInt();
			builder.AddLine(" ", true);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_header"), true, RenderHandler.ColorPalette.LightCyan);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_storage", LocHelper.GetLocalizedItem("item_scrap_metal_name"), storageUpgradeCount, FRIDGE_MAX_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_efficiency", LocHelper.GetLocalizedItem("item_common_electronic_name"), powerUpgradeCount, FRIDGE_MAX_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
		}
	}

	private static void CoolZoneContainers(GameGridInventory zone, double targetTemp, double degreesPerSecond)
	{
		foreach (GameItem childItem in zone.childItems)
		{
			// Only non-empty liquid containers are affected, and every other item in the zone is
			// skipped.
			if (!childItem.IsTag("LIQUID_CONTAINER_TAG") || WaterHelper.IsEmpty(childItem))
			{
				continue;
			}
			double currentTemp = childItem.GetTagReadonly("CONTAINER_TEMP_TAG").GetDouble();
			// The temperature moves toward the target from either side without overshooting, so a
			// container colder than the target warms up. At 1.8 in the chill zone: min(2.3, 3) =
			// 2.3. At -17.5 in the freeze zone: max(-18.5, -18) = -18.
			double newTemp = ((!(currentTemp > targetTemp)) ? Math.Min(currentTemp + degreesPerSecond, targetTemp) : Math.Max(currentTemp - degreesPerSecond, targetTemp));
			if (newTemp != currentTemp)
			{
				childItem.ModifyTag("CONTAINER_TEMP_TAG", delegate(TagState state)
				{
					state.Enable().SetDouble(newTemp);
				}, true);
			}
			// HEATING_TAG is set every powered second, even when the temperature is already at the
			// target.
			childItem.EnableTag("HEATING_TAG", true);
		}
	}

	public static bool MayZoneAcceptItem(GameItem item)
	{
		// The checks run in order, so the exclusions win. For instance, "wine_bottle" is rejected
		// even if it carries LIQUID_CONTAINER_TAG.
		if (!GeneralHelper.IsItemOwned(item))
		{
			return false;
		}
		if (item.IsGameItemType("MACHINE"))
		{
			return false;
		}
		if (item.IsGameItemType("STORAGE"))
		{
			return false;
		}
		if (item.identifier.Equals("wine_bottle"))
		{
			return false;
		}
		if (item.IsTag("LIQUID_CONTAINER_TAG"))
		{
			return true;
		}
		if (IsChillable(item))
		{
			return true;
		}
		if (IsFreezable(item))
		{
			return true;
		}
		if (IsSpirit(item))
		{
			return true;
		}
		return false;
	}

	public static bool IsChillable(GameItem item)
	{
		// Items count as chillable by beverage or water-ration type, plus one premium water
		// identifier.
		return item.IsGameItemType("BREVAGE") || item.IsGameItemType("WATER_RATION") || item.identifier.Equals("bottled_water_premium");
	}

	public static bool IsSpirit(GameItem item)
	{
		return item.identifier.Equals("nudka");
	}

	public static void ChillItem(GameItem item)
	{
		// Chilled and ice-cold exclude each other: chilling first clears the ice-cold tag and
		// feature.
		item.DisableTag("ICE_COLD_KEPT_TAG", true);
		item.RemoveItemFeatureByID("iceCold");
		item.EnableTag("CHILLED_KEPT_COLD_TAG");
		item.AddItemFeature(CreateChilledFeature());
		// Chillable descendants, such as contents of a container, receive the chilled tag and
		// feature too, but are not cleared of ice-cold.
		foreach (GameItem childItem in GraphUtils.FindAllChildrenType<GameItem>(item))
		{
			if (IsChillable(childItem))
			{
				childItem.EnableTag("CHILLED_KEPT_COLD_TAG");
				childItem.AddItemFeature(CreateChilledFeature());
			}
		}
	}

	public static ItemFeature CreateChilledFeature()
	{
		string displayText = LocHelper.GetLocalizedMechanic("item_feature_chilled");
		ItemFeature itemFeature = new ItemFeature(ItemFeature.FeatureType.Normale)
		{
			identifier = "chilled",
			category = "chilled",
			valueStage = ItemFeature.ValueStage.Innate
		};
		itemFeature.SetPublicDisplay(displayText);
		itemFeature.SetActualDisplay(displayText);
		itemFeature.isFeatureMatch = true;
		// The feature adds a pre-exposed value bonus of 20, is marked innate and cannot be
		// exposed. The frozen and ice-cold features follow the same pattern with 25.
		itemFeature.SetPreExposedValueMod(CHILLED_VALUE_BONUS, true);
		itemFeature.isExposable = false;
		return itemFeature;
	}

	public static bool IsFreezable(GameItem item)
	{
		return item.identifier.Equals("beis_icecream");
	}

	public static void FreezeItem(GameItem item)
	{
		// Freezing leaves any chilled or ice-cold state in place, and also reaches freezable
		// descendants.
		item.EnableTag("FROZEN_KEPT_FROZEN_TAG");
		item.AddItemFeature(CreateFrozenFeature());
		foreach (GameItem childItem in GraphUtils.FindAllChildrenType<GameItem>(item))
		{
			if (IsFreezable(childItem))
			{
				childItem.EnableTag("FROZEN_KEPT_FROZEN_TAG");
				childItem.AddItemFeature(CreateFrozenFeature());
			}
		}
	}

	public static ItemFeature CreateFrozenFeature()
	{
		string displayText = LocHelper.GetLocalizedMechanic("item_feature_frozen");
		ItemFeature itemFeature = new ItemFeature(ItemFeature.FeatureType.Normale)
		{
			identifier = "frozen",
			category = "frozen",
			valueStage = ItemFeature.ValueStage.Innate
		};
		itemFeature.SetPublicDisplay(displayText);
		itemFeature.SetActualDisplay(displayText);
		itemFeature.isFeatureMatch = true;
		itemFeature.SetPreExposedValueMod(FROZEN_VALUE_BONUS, true);
		itemFeature.isExposable = false;
		return itemFeature;
	}

	public static void IceColdItem(GameItem item)
	{
		// This is the spirit counterpart of ChillItem: it swaps chilled for ice-cold on the item
		// itself only, with no descendant pass.
		item.DisableTag("CHILLED_KEPT_COLD_TAG", true);
		item.RemoveItemFeatureByID("chilled");
		item.EnableTag("ICE_COLD_KEPT_TAG");
		item.AddItemFeature(CreateIceColdFeature());
	}

	public static ItemFeature CreateIceColdFeature()
	{
		string displayText = LocHelper.GetLocalizedMechanic("item_feature_ice_cold");
		ItemFeature itemFeature = new ItemFeature(ItemFeature.FeatureType.Normale)
		{
			identifier = "iceCold",
			category = "iceCold",
			valueStage = ItemFeature.ValueStage.Innate
		};
		itemFeature.SetPublicDisplay(displayText);
		itemFeature.SetActualDisplay(displayText);
		itemFeature.isFeatureMatch = true;
		itemFeature.SetPreExposedValueMod(ICE_COLD_VALUE_BONUS, true);
		itemFeature.isExposable = false;
		return itemFeature;
	}

	public static void ClearColdMarkers()
	{
		// Only the kept tags are cleared and the features stay. A later HandleColdFeatureExpiry
		// pass then removes any feature not re-marked by a fridge cycle in between.
		List<GameItem> items = PlayerStore.Instance.FindAllItem(true);
		foreach (GameItem item in items)
		{
			item.DisableTag("CHILLED_KEPT_COLD_TAG", true);
			item.DisableTag("FROZEN_KEPT_FROZEN_TAG", true);
			item.DisableTag("ICE_COLD_KEPT_TAG", true);
		}
	}

	/// <summary>
	/// Expiry works in two phases per feature. A set kept tag is consumed and the feature survives.
	/// Without the tag, the feature is removed. An item chilled once keeps its feature through one
	/// expiry call and loses it on the next unless a cycle re-marks it.
	/// </summary>
	public static void HandleColdFeatureExpiry()
	{
		List<GameItem> items = PlayerStore.Instance.FindAllItem(true);
		foreach (GameItem item in items)
		{
			if (item.IsTag("CHILLED_KEPT_COLD_TAG"))
			{
				item.DisableTag("CHILLED_KEPT_COLD_TAG");
			}
			else if (item.FindItemFeatureByID("chilled") != null)
			{
				item.RemoveItemFeatureByID("chilled");
			}
			if (item.IsTag("FROZEN_KEPT_FROZEN_TAG"))
			{
				item.DisableTag("FROZEN_KEPT_FROZEN_TAG");
			}
			else if (item.FindItemFeatureByID("frozen") != null)
			{
				item.RemoveItemFeatureByID("frozen");
			}
			if (item.IsTag("ICE_COLD_KEPT_TAG"))
			{
				item.DisableTag("ICE_COLD_KEPT_TAG");
			}
			else if (item.FindItemFeatureByID("iceCold") != null)
			{
				item.RemoveItemFeatureByID("iceCold");
			}
			// The legacy frozen-dessert feature is removed on every call, regardless of tags.
			if (item.FindItemFeatureByID("frozenDessert") != null)
			{
				item.RemoveItemFeatureByID("frozenDessert");
			}
		}
	}

	public static (PixelWindow, GameSlotInventory, GameGridInventory, GameGridInventory) CreateFridgeWindow(bool isDraggable = true, bool isCentered = true)
	{
		// Zones start at base size, and ApplyStorageSize later grows them. The battery slot is
		// given a higher slotPriorityFunc value (3) than both zones (2).
		GameSlotInventory itemInventoryBattery = new GameSlotInventory();
		GameGridInventory itemInventoryChill = new GameGridInventory(CHILL_ZONE_WIDTH, CHILL_ZONE_BASE_HEIGHT);
		GameGridInventory itemInventoryFreeze = new GameGridInventory(FREEZE_ZONE_WIDTH, FREEZE_ZONE_BASE_HEIGHT);
		PixelWindow pixelWindow = MachineHelper.CreateMachineryWindow(isDraggable, MachineHelper.PowerPanel(itemInventoryBattery), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fridge_label_chill"), itemInventoryChill, "chill", styleInventories: true), MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_fridge_label_freeze"), itemInventoryFreeze, "freeze", styleInventories: true));
		itemInventoryBattery.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 3;
		itemInventoryChill.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
		itemInventoryFreeze.slotPriorityFunc = (GameItem _, GameInventory _, SlotMarker _) => 2;
		return (pixelWindow, itemInventoryBattery, itemInventoryChill, itemInventoryFreeze);
	}
}
