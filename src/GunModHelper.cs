/*
 * Turns game items into gun modifications and wires the slots of a gun's modding window. Category
 * initializers enable one mod-type tag, set up sound and call InitGunMod, which writes the six
 * GUN_* stat tags that the tooltip code later reads back. Each Enable*Slot method installs
 * callbacks on one slot. The add predicate requires a mod of the matching type that is owned, a
 * gun that may be modded, and no conflict from HasConflictingMod. Conflicts depend on the static
 * registry that RegisterExclusiveGroup fills, so groups should be registered before slots are
 * used.
 */
using UnityEngine;
using System.Collections.Generic;
using Febucci.UI;
using UnityEngine.SceneManagement;

public class GunModHelper
{
	public const string MOD_STOCK_TAG = "MOD_STOCK_TAG";
	public const string MOD_RAIL_TAG = "MOD_RAIL_TAG";
	public const string MOD_UNDER_RAIL_TAG = "MOD_UNDER_RAIL_TAG";
	public const string MOD_BARREL_TAG = "MOD_BARREL_TAG";
	public const string MOD_MAGAZINE_TAG = "MOD_MAGAZINE_TAG";
	public const string MOD_SPECIAL_TAG = "MOD_SPECIAL_TAG";
	public const string WEAPON_MOD_TAG = "WEAPON_MOD_TAG";
	public const string MOD_SUPPRESSOR_TAG = "MOD_SUPPRESSOR_TAG";
	public const string MOD_BASE_FIREPOWER_TAG = "MOD_BASE_FIREPOWER_TAG";
	public const string MOD_BASE_STYLE_TAG = "MOD_BASE_STYLE_TAG";
	public const string MOD_BASE_RELIABILITY_TAG = "MOD_BASE_RELIABILITY_TAG";
	public const string MOD_BASE_RECOIL_TAG = "MOD_BASE_RECOIL_TAG";
	public const string MOD_BASE_ERGONOMICS_TAG = "MOD_BASE_ERGONOMICS_TAG";
	public const string MOD_BASE_ACCURACY_TAG = "MOD_BASE_ACCURACY_TAG";

    /// <summary>
    /// Static, so it is shared by every gun and slot. It maps a mod identifier to its exclusive
    /// group name. An identifier belongs to at most one group, because a later registration
    /// overwrites an earlier one.
    /// </summary>
    private static readonly Dictionary<string, string> exclusiveGroupByModId = 
        new Dictionary<string, string>();

	/// <summary>
	/// Like the other category initializers, it calls InitGunMod with no stats, which sets all six
	/// GUN_* tags to 0. Apply real stats with InitGunMod after this call, or they are overwritten.
	/// </summary>
	public static void InitGunModRail(GameItem item)
	{
		item.EnableTag(GunModHelper.MOD_RAIL_TAG);

		AudioHelper.InitGunMod(item);

		InitGunMod(item);
	}

	public static void InitGunModUnderRail(GameItem item)
	{
		item.EnableTag(GunModHelper.MOD_UNDER_RAIL_TAG);

		AudioHelper.InitGunMod(item);

		InitGunMod(item);
	}

	/// <summary>
	/// A suppressor keeps the barrel tag as well, so it still fits the barrel slot and gains the
	/// extra suppressor tag on top.
	/// </summary>
	public static void InitGunModBarrel(GameItem item, bool isSuppressor = false)
	{
		if (isSuppressor)
		{
			item.EnableTag(GunModHelper.MOD_SUPPRESSOR_TAG);
		}
		item.EnableTag(GunModHelper.MOD_BARREL_TAG);

		AudioHelper.InitGunMod(item);

		InitGunMod(item);
	}

	/// <summary>
	/// Unlike rail, under-rail and barrel mods, magazines and stocks get no AudioHelper setup here.
	/// </summary>
	public static void InitGunModMagazine(GameItem item)
	{
		item.EnableTag(GunModHelper.MOD_MAGAZINE_TAG);

		InitGunMod(item);
	}

	public static void InitGunModStock(GameItem item)
	{
		item.EnableTag(GunModHelper.MOD_STOCK_TAG);

		InitGunMod(item);
	}

	/// <summary>
	/// Special mods use the plastic machinery audio setup instead of the gun mod one.
	/// </summary>
	public static void InitGunModSpecial(GameItem item)
	{
		item.EnableTag(GunModHelper.MOD_SPECIAL_TAG);

		AudioHelper.InitPlasticMachinery(item);

		InitGunMod(item);
	}

	/// <summary>
	/// Every stat tag is enabled even when its value is 0, so all six are always present to read.
	/// WEAPON_MOD_TAG is what CreateTooltip checks before printing any stats.
	/// </summary>
	public static void InitGunMod(
		GameItem item,
		int firepower = 0,
		int style = 0,
		int reliability = 0,
		int recoil = 0,
		int ergonomics = 0,
		int accuracy = 0
	)
	{
		item.ModifyTag("GUN_FIREPOWER_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(firepower);
		});

		item.ModifyTag("GUN_STYLE_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(style);
		});

		item.ModifyTag("GUN_RELIABILITY_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(reliability);
		});

		item.ModifyTag("GUN_RECOIL_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(recoil);
		});

		item.ModifyTag("GUN_ERGONOMICS_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(ergonomics);
		});

		item.ModifyTag("GUN_ACCURACY_TAG", delegate(TagState state)
		{
			state.Enable().SetInt(accuracy);
		});

        item.EnableTag(GunModHelper.WEAPON_MOD_TAG);
        item.SetGameItemType("GUN_MOD");
	}

	/// <summary>
	/// Base stats go into separate MOD_BASE_* tags, which the tooltip shows as plain numbers beside
	/// the percentage GUN_* values. This method does not set WEAPON_MOD_TAG, so InitGunMod is still
	/// needed for a tooltip to appear.
	/// </summary>
	public static void InitGunModBaseStats(
		GameItem item,
		int firepower = 0,
		int style = 0,
		int reliability = 0,
		int recoil = 0,
		int ergonomics = 0,
		int accuracy = 0
	)
	{
		item.ModifyTag(GunModHelper.MOD_BASE_FIREPOWER_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(firepower);
		});

		item.ModifyTag(GunModHelper.MOD_BASE_STYLE_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(style);
		});

		item.ModifyTag(GunModHelper.MOD_BASE_RELIABILITY_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(reliability);
		});

		item.ModifyTag(GunModHelper.MOD_BASE_RECOIL_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(recoil);
		});

		item.ModifyTag(GunModHelper.MOD_BASE_ERGONOMICS_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(ergonomics);
		});

		item.ModifyTag(GunModHelper.MOD_BASE_ACCURACY_TAG, delegate(TagState state)
		{
			state.Enable().SetInt(accuracy);
		});
	}

	public static (
		PixelWindow,
		GameSlotInventory,
		GameSlotInventory,
		GameSlotInventory,
		GameSlotInventory,
		GameSlotInventory,
		GameSlotInventory,
		(GameSlotInventory, GameSlotInventory)
	) 
		CreateGunModWindow(
			bool isDraggable = true,
			bool isCentered = true,
			int minWidth = 5)
	{
		GameSlotInventory railSlot = new GameSlotInventory();
		GameSlotInventory barrelSlot = new GameSlotInventory();
		GameSlotInventory magazineSlot = new GameSlotInventory();
		GameSlotInventory underbarrelSlot = new GameSlotInventory();
		GameSlotInventory stockSlot = new GameSlotInventory();
		GameSlotInventory specialSlot1 = new GameSlotInventory();
		GameSlotInventory specialSlot2 = new GameSlotInventory();
		GameSlotInventory specialSlot3 = new GameSlotInventory();

		// Every slot reports the same priority, 2, whatever arguments it receives.
		railSlot.slotPriorityFunc = (_, _, _) => 2;
        barrelSlot.slotPriorityFunc = (_, _, _) => 2;
        magazineSlot.slotPriorityFunc = (_, _, _) => 2;
        underbarrelSlot.slotPriorityFunc = (_, _, _) => 2;
        stockSlot.slotPriorityFunc = (_, _, _) => 2;
        specialSlot1.slotPriorityFunc = (_, _, _) => 2;
        specialSlot2.slotPriorityFunc = (_, _, _) => 2;
        specialSlot3.slotPriorityFunc = (_, _, _) => 2;

		// Builds a one-cell grid holding an intake bound to the slot. The same key serves as the
		// localization key for the title and as the panel's identifier.
		MachineryPanel SlotPanel(string key, GameSlotInventory slot)
        {
            GridPixelElement grid = new GridPixelElement(1, 1);
            grid.Attach(
                new MachineryIntake(slot, true, true),
                0, 0, 0, 0
            );
            return new MachineryPanel(
                LocHelper.GetLocalizedMechanic(key),
                grid,
                key
            );
        }

		// The panel order passed here is the order used in the window. The cast on the following
		// line assumes the window's child element is a MachineryPanelRow and throws
		// InvalidCastException if it is not.
		PixelWindow window = MachineHelper.CreateMachineryWindow(
			isDraggable,
            SlotPanel("mech_gun_tag_stock", stockSlot),
            SlotPanel("mech_gun_tag_rail", railSlot),
            SlotPanel("mech_gun_tag_magazine", magazineSlot),
            SlotPanel("mech_gun_tag_underbarrel", underbarrelSlot),
            SlotPanel("mech_gun_tag_barrel", barrelSlot),
			SlotPanel("mech_gun_tag_special1", specialSlot1),
			SlotPanel("mech_gun_tag_special2", specialSlot2),
			SlotPanel("mech_gun_tag_special3", specialSlot3)
		);

		((MachineryPanelRow)window.childElement).SetColumns(5);

		// The tuple's slot order matches the panel order in the window, not the order the slots
		// were created in. Callers unpack by position; the last two special slots come as a pair.
		return (window, stockSlot, railSlot, magazineSlot, underbarrelSlot, barrelSlot, specialSlot1, (specialSlot2, specialSlot3));
	}

	/// <summary>
	/// The gun is captured once, at setup, and is the one checked by MayModGun. The conflict check
	/// instead asks the inventory for its parent each time. The slot therefore needs its parent
	/// item before this is called.
	/// </summary>
	public static void EnableStockSlot(GameSlotInventory slot)
    {
		GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_STOCK_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
				!GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, false);
		};

		// Capacity for one slot. A stock-tagged mod gives 1, and any other item gives 0, so at
		// most one stock fits.
		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_STOCK_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("moddingPlastic1");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("moddingPlastic2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		// Only the stock slot installs these late hooks. They recompute the gun's stats again
		// without playing a sound.
		slot.onSlotAddItemLateFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemLateFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
    }

	/// <summary>
	/// Same pattern as the stock slot, for rail-tagged mods, with a cocking sound on add and on
	/// remove.
	/// </summary>
	public static void EnableRailSlot(GameSlotInventory slot)
	{
        GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_RAIL_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
                !GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, false);
		};

		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_RAIL_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("cocking2-1");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("cocking2-2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
    }

	/// <summary>
	/// Barrel slot. Suppressors also carry the barrel tag, so they pass this check.
	/// </summary>
	public static void EnableBarrelSlot(GameSlotInventory slot)
	{
        GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_BARREL_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
                !GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, false);
		};

		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_BARREL_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding1");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
    }

	/// <summary>
	/// The add sound comes from effectID. With the default null, PlayEffect returns without playing
	/// anything, while the remove sound stays fixed.
	/// </summary>
	public static void EnableMagazineSlot(GameSlotInventory slot, string effectID = null)
    {
        GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_MAGAZINE_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
                !GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, false);
		};

		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_MAGAZINE_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect(effectID);
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("cocking2-2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
    }

	/// <summary>
	/// Under-rail mods go into the underbarrel slot, with the same sounds as the barrel slot.
	/// </summary>
	public static void EnableUnderbarrelSlot(GameSlotInventory slot)
	{
		GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_UNDER_RAIL_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
                !GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, false);
		};

		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_UNDER_RAIL_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding1");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
	}

	/// <summary>
	/// Only this slot passes true for sameModConflicts. A mod whose identifier is already installed
	/// anywhere else on the gun is refused. For example, a mod in the first special slot blocks a
	/// copy in the second special slot. Swapping within the same slot is still allowed, because
	/// HasConflictingMod skips items in the target slot.
	/// </summary>
	public static void EnableSpecialSlot(GameSlotInventory slot)
	{
        GameItem parentItem = slot.GetParentItem();

		slot.mayInventoryAddItemFunc = delegate (GameItem mod, GameInventory inv) {
			return mod.IsTag(GunModHelper.MOD_SPECIAL_TAG) &&
				GeneralHelper.IsItemOwned(mod) &&
				GunModHelper.MayModGun(parentItem) &&
                !GunModHelper.HasConflictingMod(inv.GetParentItem(), mod, inv, true);
		};

		slot.maxSlotAddItemFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			if (mod.IsTag(GunModHelper.MOD_SPECIAL_TAG)) {
                return 1;
            } 
            return 0;
        };

		slot.onSlotAddItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding1");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };

		slot.onSlotRemoveItemEndFunc = delegate (GameItem mod, GameInventory inv, SlotMarker slot) { 
			GunModHelper.PlayEffect("modding2");
            GunHelper.UpdateCurrentGunStats(inv.GetParentItem());
        };
    }

	/// <summary>
	/// Assigns the group to each listed identifier. Calling it again for an identifier moves that
	/// identifier to the new group.
	/// </summary>
	public static void RegisterExclusiveGroup(string group, params string[] modIds)
    {
        foreach (var id in modIds)
            exclusiveGroupByModId[id] = group;
    }

    /// <summary>
    /// A null mod, a null identifier or an unregistered identifier all give null, which
    /// HasConflictingMod treats as having no group.
    /// </summary>
    public static string GetExclusiveGroup(GameItem mod)
    {
        if (mod == null || mod.identifier == null)
			return null;

        return exclusiveGroupByModId.TryGetValue(mod.identifier, out var group)
            ? group
            : null;
    }

    /// <summary>
    /// Walks every descendant GameItem of the gun. It skips the candidate itself and anything
    /// already in the target slot, so replacing that slot's contents never counts as a conflict. It
    /// returns true on the first descendant with the same identifier (only when sameModConflicts is
    /// set) or with the same non-null group. For example, if A and B share a group, A sits on the
    /// rail and B is offered to the underbarrel slot, the result is true. A null gun or mod gives
    /// false.
    /// </summary>
    public static bool HasConflictingMod(
        GameItem gun, 
        GameItem mod, 
        GameInventory targetSlot,
        bool sameModConflicts)
    {
        if (gun == null || mod == null) 
			return false;

        var group = GetExclusiveGroup(mod);

        foreach (var child in GraphUtils.FindAllChildrenType<GameItem>(gun))
        {
            if (child == mod || child.parentInventory == targetSlot) continue;

            if (sameModConflicts && child.IsID(mod.identifier))
                return true;

            if (group != null && GetExclusiveGroup(child) == group)
                return true;
        }

        return false;
    }

	/// <summary>
	/// Unlike HasConflictingMod, nothing is skipped and nothing is checked for null. If the mod is
	/// already a child of the gun, it matches itself.
	/// </summary>
	public static bool IsGunAlreadyHaveThisMod(
		GameItem gun, 
		GameItem mod)
	{
		foreach (var child in GraphUtils.FindAllChildrenType<GameItem>(gun))
        {
            if (child.IsID(mod.identifier))
                return true;
        }

        return false;
	}

	/// <summary>
	/// Prints the six stats in a fixed order: firepower, style, reliability, recoil, ergonomics and
	/// accuracy. An item without WEAPON_MOD_TAG adds nothing.
	/// </summary>
	public static void CreateTooltip(
		RichTextBuilder builder,
		GameItem item)
	{
		if (!item.IsTag(GunModHelper.WEAPON_MOD_TAG)) return;

		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_FIREPOWER_TAG", 
			GunModHelper.MOD_BASE_FIREPOWER_TAG);
		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_STYLE_TAG", 
			GunModHelper.MOD_BASE_STYLE_TAG);
		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_RELIABILITY_TAG", 
			GunModHelper.MOD_BASE_RELIABILITY_TAG);
		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_RECOIL_TAG", 
			GunModHelper.MOD_BASE_RECOIL_TAG);
		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_ERGONOMICS_TAG", 
			GunModHelper.MOD_BASE_ERGONOMICS_TAG);
		GunModHelper.CreateTooltipElement(
			item, 
			builder, 
			"GUN_ACCURACY_TAG", 
			GunModHelper.MOD_BASE_ACCURACY_TAG);
	}

	/// <summary>
	/// The base stat prints as a formatted integer and the tag value as a percentage. Both are
	/// labelled by the GUN_* tag's name. Each line appears only when its number is non-zero, so a
	/// mod with all stats at 0 adds no lines.
	/// </summary>
	public static void CreateTooltipElement(
		GameItem item, 
		RichTextBuilder builder,
		string tag,
		string baseTag)
	{
		int value = item.GetTagReadonly(tag).GetInt();

		int baseStat = item.GetTagReadonly(baseTag).GetInt();

		if (baseStat != 0)
		{
			string baseStatStr = RNG.FormatIntDisplay(baseStat) + " " + GunHelper.IDToString(tag);

            builder.Add(
                " " + baseStatStr,
                GunModHelper.GetColor(baseStat),
                ""
            );

            builder.AddLine();
		}

		if (value != 0)
		{
			string valueStr = RNG.FormatPercentage(value) + " " + GunHelper.IDToString(tag);

			builder.Add(
                " " + valueStr,
                GunModHelper.GetColor(value),
                ""
            );

            builder.AddLine();
		}
	}

	/// <summary>
	/// Positive values get light green. Zero and negative values keep the light orange default.
	/// </summary>
	public static RenderHandler.ColorPalette GetColor( int value )
    {
        RenderHandler.ColorPalette color = RenderHandler.ColorPalette.LightOrange;
        if (value > 0)
        {
            color = RenderHandler.ColorPalette.LightGreen;
        }
        return color;
    }

	/// <summary>
	/// Passes if the gun is owned or if it is a service gun.
	/// </summary>
	public static bool MayModGun(GameItem gun)
	{
		return GeneralHelper.IsItemOwned(gun) ||
			GunHelper.IsServiceGun(gun);
	}

	/// <summary>
	/// Sets the predicate on the mod item itself, which limits which guns the mod may enter. The
	/// limit applies only when the inventory's parent is a moddable gun with ADV_GUN_TAG. Such a
	/// gun that is also a container is accepted; otherwise its identifier must appear in weaponIds.
	/// Any other inventory, including one with no parent, is accepted.
	/// </summary>
	public static void AllowOnlyWeapon(string[] weaponIds, GameItem item)
	{
		item.mayInventoryAddItemFunc = delegate (GameItem _, GameInventory inv) {
			var gun = inv.GetParentItem();
            if (gun != null && GunModHelper.MayModGun(gun) && gun.IsTag("ADV_GUN_TAG"))
            {
                if (gun.IsTag("CONTAINER_TAG"))
                    return true;

                foreach (string id in weaponIds)
                {
                    if (gun.IsID(id)) return true;
                }

                return false;
            }

            return true;
		};
    }

	/// <summary>
	/// Null or empty effect IDs are ignored without error. Otherwise the sound plays only when the
	/// AudioManager reports that it can play it.
	/// </summary>
	public static void PlayEffect(string effectID)
    {
        if (effectID == null || effectID == "")
            return;
            
        if (AudioManager.Instance.CanPlay(effectID))
        {
            AudioManager.Instance.Play2(effectID);
        }
    }
}
