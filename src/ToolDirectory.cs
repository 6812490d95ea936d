/*
 * Builds the catalogue of tools, storage items, signs and turbo boosters, mapping each string id
 * to a factory that assembles a fresh GameItem. Each factory starts from an empty item, sets its
 * sprite, localized text, type and unit value, then wires behaviour through delegates: may/can
 * checks that decide whether the tool applies to a target, an on-target action, and for powered
 * items a cycle-end handler. Shared helpers such as MachineBrokenHelper, ShowcaseHelper and
 * MachineTurboBoosterAdv do the item-specific work. State such as booster charge lives in tags on
 * the item itself, while the battery slot is captured by the closures of the one item it was
 * created for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class ToolDirectory : ItemDirectory
{
	public const string SURGERY_TOOL_TAG = "SURGERY_TOOL_TAG";

	public const string MAGNIFYING_GLASS = "MAGNIFYING_GLASS";

	public const string LABELER = "LABELER";

	public const string LABELER_BLUE = "LABELER_BLUE";

	/// <summary>
	/// Registers a factory lambda per id rather than a built item, so the item is only made when
	/// the lambda runs. Each run calls its Create method again, giving a new item whose delegates
	/// capture their own locals, for example a booster's own battery slot.
	/// </summary>
	protected override void InitDirectory()
	{
		Add("screwdriver", () => CreateScrewdriver());
		Add("welder", () => CreateWelder());
		Add("wire_cutter", () => CreateWireCutter());
		Add("toolbox", () => CreateToolbox());
		Add("labeler", () => CreateLabeler());
		Add("labeler_blue", () => CreateLabelerBlue());
		Add("intake_hopper", () => HopperHelper.CreateIntake());
		Add("outlet_hopper", () => HopperHelper.CreateOutlet());
		Add("magnifier", () => CreateMagnifier());
		Add("turbo_booster", () => CreateTurboBooster());
		Add("turbo_booster_adv", () => CreateTurboBoosterAdv());
		Add("turbo_booster_hypertech", () => CreateTurboBoosterHypertech());
		Add("mind_reprogrammer", () => CreateMindReprogrammer());
		Add("sign_water", () => CreateWaterSign());
		Add("sign_food", () => CreateFoodSign());
		Add("sign_medical", () => CreateMedicalSign());
		Add("sign_household", () => CreateHouseholdSign());
		Add("sign_material", () => CreateMaterialSign());
		Add("sign_ruined_machine", () => CreateRuinedMachineSign());
		Add("sign_firearm", () => CreateFirearmSign());
		Add("sign_firearm_heavy", () => CreateHeavyFirearmSign());
		Add("sign_berry", () => CreateBerrySign());
		Add("xray_scanner", () => CreateXRayScanner());
		Add("sign_expedition", () => CreateExpeditionSign());
	}

	/// <summary>
	/// A hand tool with three target kinds that all require the target to be owned. The may and can
	/// checks use the identical predicate, so anything that passes one passes the other.
	/// </summary>
	private GameItem CreateScrewdriver()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "screwdriver_s");
		gameItem.name = LocHelper.GetLocalizedItem("item_screwdriver_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_screwdriver_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_screwdriver_desc");
		gameItem.SetGameItemType("TOOL");
		gameItem.unitValue = 25L;
		// Slot selection is assigned with = and always returns true, replacing any earlier
		// handler, while the target checks below are appended with +=.
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => (target.IsTag("BROKEN_MACHINE_TAG") || target.IsID("system_module_ruined") || target.IsTag("ADV_GUN_TAG")) && GeneralHelper.IsItemOwned(target);
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => (target.IsTag("BROKEN_MACHINE_TAG") || target.IsID("system_module_ruined") || target.IsTag("ADV_GUN_TAG")) && GeneralHelper.IsItemOwned(target);
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			// The branches are tested in this order, so an owned item tagged both ADV_GUN_TAG and
			// BROKEN_MACHINE_TAG is disassembled as a gun and never reaches the broken-machine
			// repair.
			if (target.IsTag("ADV_GUN_TAG"))
			{
				GunHelper.DisassembleWeapon(target);
			}
			else if (target.IsID("system_module_ruined"))
			{
				// The parts go where the module sat, read before the module is destroyed. Each add
				// is a try, so a part that does not fit is not guaranteed to land.
				GameInventory gameInventory = target.parentInventory;
				target.Destroy();
				GraphUtils.EmporiumTryAdd(gameInventory, DirectoryMaster.Item("common_electronic", true));
				GraphUtils.EmporiumTryAdd(gameInventory, DirectoryMaster.Item("printer_plastic", true));
				GraphUtils.EmporiumTryAdd(gameInventory, DirectoryMaster.Item("junk", true));
			}
			else if (target.IsTag("BROKEN_MACHINE_TAG"))
			{
				MachineBrokenHelper.OnScrewdriverUsed(target, source);
			}
		};
		return gameItem;
	}

	/// <summary>
	/// The window, slots and labels come from one call and must be handed back together to
	/// InitToolbox once the item exists, so the helper can tie the same window and slots to this
	/// toolbox.
	/// </summary>
	private GameItem CreateToolbox()
	{
		(PixelWindow, List<GameSlotInventory>, List<MachineryLabel>) tuple = ToolboxHelper.CreateToolboxWindow();
		PixelWindow window = tuple.Item1;
		List<GameSlotInventory> slots = tuple.Item2;
		List<MachineryLabel> labels = tuple.Item3;
		GameItem gameItem = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "toolbox_old");
		gameItem.name = LocHelper.GetLocalizedItem("item_toolbox_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_toolbox_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_toolbox_desc");
		gameItem.EnableTag("IMPORTANT_TAG", value: false);
		gameItem.SetGameItemType("STORAGE");
		gameItem.unitValue = 150L;
		ToolboxHelper.InitToolbox(gameItem, window, slots, labels);
		AudioHelper.InitSmallMachine(gameItem);
		return gameItem;
	}

	/// <summary>
	/// Works only on owned items tagged BROKEN_MACHINE_TAG. The repair itself is in
	/// MachineBrokenHelper.OnWelderUsed, which receives both the machine and the welder.
	/// </summary>
	private GameItem CreateWelder()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "welder_s");
		gameItem.name = LocHelper.GetLocalizedItem("item_welder_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_welder_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_welder_desc");
		gameItem.SetGameItemType("TOOL");
		gameItem.unitValue = 80L;
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => target.IsTag("BROKEN_MACHINE_TAG") && GeneralHelper.IsItemOwned(target);
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => target.IsTag("BROKEN_MACHINE_TAG") && GeneralHelper.IsItemOwned(target);
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			MachineBrokenHelper.OnWelderUsed(target, source);
		};
		// Also registers the welder as a clearing tool, the same setup the wire cutter gets.
		DebrisHelper.InitClearingTool(gameItem);
		return gameItem;
	}

	/// <summary>
	/// Both the may and can checks go through the public static CanWireCutterTargetItem, and the
	/// action through OnWireCutterTargetItem, so code outside this factory can reuse the same
	/// rules.
	/// </summary>
	private GameItem CreateWireCutter()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "wirecutter");
		gameItem.name = LocHelper.GetLocalizedItem("item_wire_cutter_name");
		gameItem.flavorText = LocHelper.GetLocalizedItem("item_wire_cutter_flavor");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_wire_cutter_desc");
		gameItem.SetGameItemType("TOOL");
		gameItem.unitValue = 40L;
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => CanWireCutterTargetItem(source, target);
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => CanWireCutterTargetItem(source, target);
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			OnWireCutterTargetItem(source, target);
		};
		DebrisHelper.InitClearingTool(gameItem);
		return gameItem;
	}

	/// <summary>
	/// Accepts an owned broken machine, or an owned animal that is neither dead nor already
	/// neutered. For example, an owned living animal without ANIMAL_NEUTERED_TAG returns true, and
	/// the same animal returns false after the first cut.
	/// </summary>
	public static bool CanWireCutterTargetItem(GameItem source, GameItem target)
	{
		if (target.IsTag("BROKEN_MACHINE_TAG") && GeneralHelper.IsItemOwned(target))
		{
			return true;
		}
		if (target.IsTag("ANIMAL_ITEM_TAG") && GeneralHelper.IsItemOwned(target) && !target.IsTag("ANIMAL_IS_DEAD_TAG") && !target.IsTag("ANIMAL_NEUTERED_TAG"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does not re-check ownership; it relies on the can-check having passed. A broken machine wins
	/// over the animal branch if an item carries both tags, and a target matching neither branch is
	/// left unchanged.
	/// </summary>
	public static void OnWireCutterTargetItem(GameItem source, GameItem target)
	{
		if (target.IsTag("BROKEN_MACHINE_TAG"))
		{
			MachineBrokenHelper.OnWireCutterUsed(target, source);
		}
		else if (target.IsTag("ANIMAL_ITEM_TAG") && !target.IsTag("ANIMAL_IS_DEAD_TAG") && !target.IsTag("ANIMAL_NEUTERED_TAG"))
		{
			// Setting the neutered tag is what makes CanWireCutterTargetItem reject this animal
			// from then on, so the cut can happen only once.
			target.EnableTag("ANIMAL_NEUTERED_TAG");
			// The null-conditional covers a species lookup that returns null, in which case no
			// sound plays.
			string killSound = HusbandryHelper.GetSpecies(target)?.killSoundEffect;
			if (killSound != null)
			{
				AudioManager.Instance.Play2(killSound);
			}
		}
	}

	/// <summary>
	/// CAN_USE_ON_NON_OWNED_TAG lets the scanner be used on items the player does not own, and its
	/// predicate checks no ownership. It targets only SUPPLY_CRATE items whose LOCK_STATUS tag
	/// reads true.
	/// </summary>
	private GameItem CreateXRayScanner()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "spectral_analyser");
		gameItem.name = LocHelper.GetLocalizedItem("item_xray_scanner_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_xray_scanner_desc");
		gameItem.SetGameItemType("TOOL");
		gameItem.unitValue = 400L;
		gameItem.EnableTag("CAN_USE_ON_NON_OWNED_TAG");
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => target.GetTagReadonly("LOCK_STATUS").GetBool() && target.IsGameItemType("SUPPLY_CRATE");
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => target.GetTagReadonly("LOCK_STATUS").GetBool() && target.IsGameItemType("SUPPLY_CRATE");
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			// The current emporium response window is hidden first, so the supply crate response
			// is shown in its place instead of stacking on it.
			EmporiumEntry.Instance.HideResponseWindow();
			StoreResponse.ShowSupplyCrateResponse(target);
		};
		return gameItem;
	}

	/// <summary>
	/// Targets any owned item that still has at least one editable label. An item with a count of
	/// zero is rejected by both checks, so OnTargetItem is never reached for it.
	/// </summary>
	private GameItem CreateLabeler()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "labeler");
		gameItem.name = LocHelper.GetLocalizedItem("item_labeler_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_labeler_desc");
		gameItem.unitValue = 50L;
		// The labeler carries its own LABELER tag.
		gameItem.EnableTag(LABELER);
		LabelerHelper.InitLabelerItem(gameItem);
		gameItem.EnableTag("IMPORTANT_TAG", value: false);
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => GeneralHelper.IsItemOwned(target) && LabelerHelper.GetEditableLabelCount(target) > 0;
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => GeneralHelper.IsItemOwned(target) && LabelerHelper.GetEditableLabelCount(target) > 0;
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			LabelerHelper.OnTargetItem(target);
		};
		return gameItem;
	}

	/// <summary>
	/// Uses the two-argument IsItemOwned(source, target) overload for both checks instead of the
	/// single-target form the other tools use.
	/// </summary>
	private GameItem CreateLabelerBlue()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "labeler_blue");
		gameItem.name = LocHelper.GetLocalizedItem("item_labeler_blue_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_labeler_blue_desc");
		gameItem.unitValue = 50L;
		gameItem.EnableTag(LABELER_BLUE);
		gameItem.EnableTag("IMPORTANT_TAG", value: false);
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => GeneralHelper.IsItemOwned(source, target);
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => GeneralHelper.IsItemOwned(source, target);
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			// An item with identifier exactly "dossier" passes the checks but opens no UI; the
			// comparison is ordinal and case-sensitive.
			if (!target.identifier.Equals("dossier"))
			{
				LabelerBlueUIManager.Instance.OpenUI(target);
			}
		};
		return gameItem;
	}

	/// <summary>
	/// Needs only INSPECTABLE_TAG on the target and, with CAN_USE_ON_NON_OWNED_TAG, checks no
	/// ownership, so it can inspect items the player does not own.
	/// </summary>
	private GameItem CreateMagnifier()
	{
		GameItem gameItem = Empty().SetSpriteAndShape("Items/items_tool", "magnifier");
		gameItem.name = LocHelper.GetLocalizedItem("item_magnifier_name");
		gameItem.shortDescription = LocHelper.GetLocalizedItem("item_magnifier_desc");
		gameItem.unitValue = 50L;
		gameItem.EnableTag("IMPORTANT_TAG", value: false);
		gameItem.EnableTag(MAGNIFYING_GLASS);
		gameItem.EnableTag("CAN_USE_ON_NON_OWNED_TAG");
		gameItem.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		gameItem.canSelectSlotItemFunc = (GameItem item, GameInventory inventory, SlotMarker slot) => true;
		gameItem.mayThisTargetItemFunc += (GameItem source, GameItem target) => target.IsTag("INSPECTABLE_TAG");
		gameItem.canThisTargetItemFunc += (GameItem source, GameItem target) => target.IsTag("INSPECTABLE_TAG");
		gameItem.onThisTargetItemFunc += delegate (GameItem source, GameItem target)
		{
			InspectionUIManager.Instance.OnInspectItem(target);
		};
		return gameItem;
	}

	/// <summary>
	/// Like the other signs, its behaviour comes from ShowcaseHelper.InitShowcaseSpecialItem with
	/// the category string passed in, here "MACHINE".
	/// </summary>
	private GameItem CreateRuinedMachineSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "material_sign");
		sign.name = "Scrap Machine Sign";
		sign.shortDescription = "Put it in the display case to attract scrappers that sell Ruined Machines.";
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "MACHINE");
		return sign;
	}

	private GameItem CreateExpeditionSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "hiring_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_expedition_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_expedition_desc");
		sign.unitValue = 50L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		return sign;
	}

	/// <summary>
	/// The name falls back to the given English text when no localized entry exists. The
	/// description formats the shared generic sign text with the FIREARM type's display name.
	/// </summary>
	private GameItem CreateFirearmSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "gun_sign");
		sign.name = LocHelper.GetLocalizedOrDefault("Item", "item_sign_firearm_name", "Firearm Neon Sign");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("FIREARM"));
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "FIREARM");
		return sign;
	}

	/// <summary>
	/// Shares the FIREARM showcase category and the same description with the firearm sign; only
	/// the sprite, name and unit value (200 against 100) differ.
	/// </summary>
	private GameItem CreateHeavyFirearmSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "gun_sign2");
		sign.name = LocHelper.GetLocalizedOrDefault("Item", "item_sign_firearm_heavy_name", "Heavy Firearm Neon Sign");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("FIREARM"));
		sign.unitValue = 200L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "FIREARM");
		return sign;
	}

	/// <summary>
	/// Each category sign follows the same pattern: the generic description filled with the type's
	/// display name, and a showcase registration using that same type key.
	/// </summary>
	private GameItem CreateWaterSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "water_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_water_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("WATER"));
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "WATER");
		return sign;
	}

	private GameItem CreateFoodSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "food_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_food_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("FOOD"));
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "FOOD");
		return sign;
	}

	private GameItem CreateMedicalSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "medical_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_medical_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("MEDICAL"));
		sign.unitValue = 200L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "MEDICAL");
		return sign;
	}

	private GameItem CreateHouseholdSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "household_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_household_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("HOUSEHOLD_GOOD"));
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "HOUSEHOLD_GOOD");
		return sign;
	}

	private GameItem CreateLuxurySign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "luxury_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_luxury_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("LUXURY_ITEM"));
		sign.unitValue = 300L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "LUXURY_ITEM");
		return sign;
	}

	private GameItem CreateMaterialSign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "material_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_material_name");
		sign.shortDescription = LocHelper.GetLocalizedItem("item_sign_generic_desc", TypeHelper.GetTypeDisplayName("MATERIAL"));
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		ShowcaseHelper.InitShowcaseSpecialItem(sign, "MATERIAL");
		return sign;
	}

	private GameItem CreateBerrySign()
	{
		GameItem sign = Empty().SetSpriteAndShape("Items/items_sign", "berry_sign");
		sign.name = LocHelper.GetLocalizedItem("item_sign_berry_name");
		sign.unitValue = 100L;
		sign.EnableTag("IMPORTANT_TAG", value: false);
		return sign;
	}

	/// <summary>
	/// A single-use booster: the may-check asks whether the target is eligible at all, while the
	/// can-check asks CanBoostNow, so a target can pass the first and still fail the second. Both
	/// the booster and the target must be owned.
	/// </summary>
	private GameItem CreateTurboBooster()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_tool", "turbo_booster");
		item.name = LocHelper.GetLocalizedItem("item_turbo_booster_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_turbo_booster_desc");
		item.SetGameItemType("TOOL");
		item.unitValue = 35L;
		item.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		item.canSelectSlotItemFunc = (GameItem d, GameInventory inventory, SlotMarker slot) => true;
		item.mayThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && MachineTurboBoosterAdv.IsTurboBoostEligible(t);
		item.canThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && MachineTurboBoosterAdv.CanBoostNow(t);
		item.onThisTargetItemFunc += delegate (GameItem s, GameItem t)
		{
			// Runs the target's early cycle-end handler and then its regular cycle-end handler,
			// both with the target's parent inventory and its incomplete slot. The
			// null-conditional skips any handler the target lacks.
			GameItem gameItem = t;
			gameItem.onCycleEndEarlySlotItemFunc?.Invoke(gameItem, gameItem.parentInventory, gameItem.GetIncompleteSlotInInventory());
			gameItem.onCycleEndSlotItemFunc?.Invoke(gameItem, gameItem.parentInventory, gameItem.GetIncompleteSlotInInventory());
			AudioManager.Instance.Play2("turbo");
			// Destroys the booster captured as item, not the target, so each basic booster is used
			// up after one boost.
			item.Destroy();
		};
		AudioHelper.InitPlasticMachinery(item);
		return item;
	}

	/// <summary>
	/// A rechargeable booster. Charge is held in CURRENT_CHARGE_TAG on the item and rises by 5 per
	/// cycle from its battery slot up to a threshold of 15. Each boost spends the full charge,
	/// while an upgrade consumes the booster.
	/// </summary>
	private GameItem CreateTurboBoosterAdv()
	{
		(PixelWindow, GameSlotInventory) tuple = MachineTurboBoosterAdv.CreateTurboBoosterWindow(15, 15, true, true, 15);
		PixelWindow window = tuple.Item1;
		GameSlotInventory batterySlot = tuple.Item2;
		GameItem booster = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_tool", "turbo_booster_adv");
		booster.name = LocHelper.GetLocalizedItem("item_turbo_booster_adv_name");
		booster.shortDescription = LocHelper.GetLocalizedItem("item_turbo_booster_adv_desc");
		booster.SetGameItemType("TOOL");
		booster.unitValue = 300L;
		booster.EnableTag("TURBO_BOOST_ADV");
		// Both power tags are set to 5, the same amount the cycle-end handler draws from the
		// battery per charge step.
		booster.ModifyTag("machinery_drawn_power", delegate(TagState state)
		{
			state.Enable().SetInt(5);
		});
		booster.ModifyTag("MACHINERY_DRAWN_POWER_BASE", delegate(TagState state)
		{
			state.Enable().SetInt(5);
		});
		MachineHelper.SetupBatterySlot(batterySlot, booster);
		booster.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		booster.canSelectSlotItemFunc = (GameItem g, GameInventory inventory, SlotMarker slot) => true;
		// A target passes if the booster is ready and the target is eligible, or, regardless of
		// readiness, if the target can take the hypertech upgrade. The can-check below repeats
		// this with CanBoostNow in place of eligibility.
		booster.mayThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && (MachineTurboBoosterAdv.IsTurboReady(s) && MachineTurboBoosterAdv.IsTurboBoostEligible(t) || MachineTurboBoosterAdv.CanUpgradeHypertech(t));
		booster.canThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && (MachineTurboBoosterAdv.IsTurboReady(s) && MachineTurboBoosterAdv.CanBoostNow(t) || MachineTurboBoosterAdv.CanUpgradeHypertech(t));
		booster.onThisTargetItemFunc += delegate (GameItem s, GameItem t)
		{
			// The upgrade check comes first, so a target that can be upgraded is upgraded instead
			// of boosted, and the booster is destroyed even if it was charged.
			if (MachineTurboBoosterAdv.CanUpgradeHypertech(t))
			{
				MachineTurboBoosterAdv.UpgradeHypertech(t);
				AudioManager.Instance.Play2("turbo");
				booster.Destroy();
			}
			else
			{
				MachineTurboBoosterAdv.BoostMachine(t);
				// After a boost the ready tag is cleared and charge is reset to 0, so three more
				// successful cycle-end draws are needed before the next boost.
				booster.DisableTag("TURBO_READY_TAG");
				booster.ModifyTag("CURRENT_CHARGE_TAG", delegate(TagState state)
				{
					state.Enable().SetInt(0);
				});
				MachineTurboBoosterAdv.UpdateSprite(booster, batterySlot);
				AudioManager.Instance.Play2("turbo");
			}
		};
		// Charging trace from 0 with a battery that can pay 5 each time: 5, then 10, then 15, and
		// at 15 TURBO_READY_TAG is set. Once charge is at 15 or more, no more power is drawn and
		// the ready tag is set again.
		booster.onCycleEndSlotItemFunc = delegate (GameItem h, GameInventory parentInventory, SlotMarker slot)
		{
			int currentCharge = h.GetTagReadonly("CURRENT_CHARGE_TAG").GetInt();
			if (currentCharge >= 15)
			{
				h.EnableTag("TURBO_READY_TAG");
			}
			else if (batterySlot.childItem != null && PowerHelper.DrawPowerSource(batterySlot.childItem, 5))
			{
				currentCharge += 5;
				h.ModifyTag("CURRENT_CHARGE_TAG", delegate(TagState state)
				{
					state.Enable().SetInt(currentCharge);
				});
				if (currentCharge >= 15)
				{
					h.EnableTag("TURBO_READY_TAG");
				}
			}
			MachineTurboBoosterAdv.UpdateSprite(h, batterySlot);
		};
		// Adding or removing the battery refreshes the sprite immediately instead of waiting for
		// the next cycle end.
		batterySlot.onSlotAddItemEndFunc += delegate
		{
			MachineTurboBoosterAdv.UpdateSprite(booster, batterySlot);
		};
		batterySlot.onSlotRemoveItemEndFunc += delegate
		{
			MachineTurboBoosterAdv.UpdateSprite(booster, batterySlot);
		};
		AudioHelper.InitPlasticMachinery(booster);
		ContainerHelper.AddContainerTooltipTag(booster);
		return booster;
	}

	/// <summary>
	/// Like the advanced booster, but charge is not reset to 0 by a boost, the per-cycle amount
	/// comes from GetHypertechChargeRate, and readiness is recomputed by RefreshHypertechReady
	/// rather than set here. It offers no upgrade branch.
	/// </summary>
	private GameItem CreateTurboBoosterHypertech()
	{
		(PixelWindow, GameSlotInventory) tuple = MachineTurboBoosterAdv.CreateTurboBoosterWindow(15, 15, true, true, 15);
		PixelWindow window = tuple.Item1;
		GameSlotInventory batterySlot = tuple.Item2;
		GameItem booster = Empty().SetContentWindow(window).SetSpriteAndShape("Items/items_tool2", "turbo_booster_hypertech");
		booster.name = LocHelper.GetLocalizedItem("item_turbo_booster_hypertech_name");
		booster.shortDescription = LocHelper.GetLocalizedItem("item_turbo_booster_hypertech_desc");
		booster.SetGameItemType("TOOL");
		booster.unitValue = 15000L;
		booster.EnableTag("TURBO_BOOST_HYPERTECH");
		// Charge starts at 0 and the charge-rate tag at 5. Both are set before
		// SetHypertechPowerTags, which runs on this same item.
		booster.ModifyTag("CURRENT_CHARGE_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(0);
		});
		booster.ModifyTag("HYPERTECH_CHARGE_RATE_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(5);
		});
		MachineTurboBoosterAdv.SetHypertechPowerTags(booster);
		MachineHelper.SetupBatterySlot(batterySlot, booster);
		booster.maySelectSlotItemFunc = (GameItem slotData, GameInventory inventory, SlotMarker slot) => true;
		booster.canSelectSlotItemFunc = (GameItem g, GameInventory inventory, SlotMarker slot) => true;
		booster.mayThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && MachineTurboBoosterAdv.IsTurboReady(s) && MachineTurboBoosterAdv.IsTurboBoostEligible(t);
		booster.canThisTargetItemFunc += (GameItem s, GameItem t) => GeneralHelper.IsItemOwned(t) && GeneralHelper.IsItemOwned(s) && MachineTurboBoosterAdv.IsTurboReady(s) && MachineTurboBoosterAdv.CanBoostNow(t);
		booster.onThisTargetItemFunc += delegate (GameItem s, GameItem t)
		{
			MachineTurboBoosterAdv.BoostMachine(t);
			int currentCharge = booster.GetTagReadonly("CURRENT_CHARGE_TAG").GetInt();
			// Each boost spends 15 and keeps the rest, floored at 0: a charge of 40 becomes 25,
			// and a charge of 10 becomes 0.
			int remaining = Mathf.Max(0, currentCharge - 15);
			booster.ModifyTag("CURRENT_CHARGE_TAG", delegate(TagState state)
			{
				state.Enable().SetInt(remaining);
			});
			MachineTurboBoosterAdv.RefreshHypertechReady(booster);
			AudioManager.Instance.Play2("turbo");
		};
		// Power is drawn at the current charge rate, and the charge grows by that rate only when
		// the draw succeeds. The shown code sets no upper bound on charge. RefreshHypertechReady
		// runs every cycle either way, so readiness follows the stored charge.
		booster.onCycleEndSlotItemFunc = delegate (GameItem h, GameInventory parentInventory, SlotMarker slot)
		{
			int hypertechChargeRate = MachineTurboBoosterAdv.GetHypertechChargeRate(h);
			if (batterySlot.childItem != null && PowerHelper.DrawPowerSource(batterySlot.childItem, hypertechChargeRate))
			{
				int newCharge = h.GetTagReadonly("CURRENT_CHARGE_TAG").GetInt() + hypertechChargeRate;
				h.ModifyTag("CURRENT_CHARGE_TAG", delegate(TagState state)
				{
					state.Enable().SetInt(newCharge);
				});
			}
			MachineTurboBoosterAdv.RefreshHypertechReady(h);
		};
		AudioHelper.InitPlasticMachinery(booster);
		ContainerHelper.AddContainerTooltipTag(booster);
		return booster;
	}

	/// <summary>
	/// Apart from sprite, text, type and value, all of the reprogrammer's behaviour is set up by
	/// MindReprogrammerHelper.InitMindReprogrammer.
	/// </summary>
	private GameItem CreateMindReprogrammer()
	{
		GameItem item = Empty().SetSpriteAndShape("Items/items_tool", "mind_reprogrammer");
		item.name = LocHelper.GetLocalizedItem("item_mind_reprogrammer_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_mind_reprogrammer_desc");
		item.SetGameItemType("TOOL");
		item.unitValue = 5000L;
		MindReprogrammerHelper.InitMindReprogrammer(item);
		AudioHelper.InitPlasticMachinery(item);
		ContainerHelper.AddContainerTooltipTag(item);
		return item;
	}
}
