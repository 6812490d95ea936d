/*
 * Turns a game item into a current converter: a toggleable tool that, while on, pays for a host
 * machine's power. By day it charges credits for each draw, and at night it relies on an active
 * store service. Its state lives in item tags (the on flag, the stored rate and the upgrade
 * count). The effective rate is the stored rate reduced by a network discount tier, and efficiency
 * upgrades lower the stored rate. Hosts are found through the converter's parent inventory,
 * CanHostDraw and Supply gate and charge their draw, and UpdateServiceCost totals the nightly
 * service price over converters that are on and attached.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CurrentConverterHelper
{
	public const string CURRENT_CONVERTER_TAG = "CURRENT_CONVERTER_TAG";
	public const string CURRENT_CONVERTER_ON_BOOL = "CURRENT_CONVERTER_ON_BOOL";
	public const string CURRENT_CONVERTER_RATE_FLOAT = "CURRENT_CONVERTER_RATE_FLOAT";	// credits per energy (overrides the default rate)
	/// <summary>
	/// Used at init and as the fallback whenever the stored rate tag reads zero or below.
	/// </summary>
	public const float DEFAULT_RATE = 1.5f;

	public const string SPRITE_SHEET = "Items/items_tool2";

	public const string SPRITE_ON = "current_converter";
	public const string SPRITE_OFF = "current_converter_off";

	/// <summary>
	/// Shared by all converters. When true, supply depends on the store service instead of direct
	/// payment, and Supply charges nothing.
	/// </summary>
	public static bool isNightCycle = false;
	public const string IDENTIFIER = "current_converter";

	/// <summary>
	/// Starts at 1 and adds one for each unlocked Jackson upgrade, so it returns 1 to 3.
	/// </summary>
	public static int GetJacksonStockCount()
	{
		int n = 1;
		if (NetworkUpgrade.IsJackson1Unlocked()) n++;
		if (NetworkUpgrade.IsJackson2Unlocked()) n++;
		return n;
	}

	/// <summary>
	/// Builds on a power source item but retypes it from ENERGY_CELL to TOOL, then writes the three
	/// state tags: on, the given rate and zero upgrades. The closing sprite refresh reads the on
	/// tag, so that tag must be written first.
	/// </summary>
	public static void InitCurrentConverter(GameItem item, float rate = DEFAULT_RATE)
	{
		PowerHelper.InitPowerSourceItem(item);
		item.RemoveGameItemType("ENERGY_CELL");
		item.SetGameItemType("TOOL");
		item.soundDragStart = "small_machine_drag";
		item.soundDragEnd = "small_machine_drop";

		item.EnableTag(CURRENT_CONVERTER_TAG);
		item.ModifyTag(CURRENT_CONVERTER_ON_BOOL, delegate(TagState state)
		{
			state.Enable().SetBool(true);
		}, false);
		item.ModifyTag(CURRENT_CONVERTER_RATE_FLOAT, delegate(TagState state)
		{
			state.Enable().SetFloat(rate);
		}, false);
		item.ModifyTag(CURRENT_CONVERTER_UPGRADE_COUNT_INT, delegate(TagState state)
		{
			state.Enable().SetInt(0);
		}, false);


		// Placement rule: allowed when there is no parent item, refused inside a recharger or
		// inside items tagged as equipment or complex equipment, and allowed everywhere else.
		item.mayInventoryAddItemFunc = (self, inv) => {
			var p = inv?.GetParentItem();
			if (p == null) return true;

			if (p.IsID("recharger")) return false;
			if (p.IsTag(EquipmentHelper.EQUIPMENT_TAG)) return false;
			if (p.IsTag("COMPLEXE_EQUIPMENT_TAG")) return false;

			return true;
		};

		item.mayToggleSlotItemFunc = (_,_,_) => true;
		item.canToggleSlotItemFunc = (_,_,_) => true;
		// Toggling flips the on tag, which also swaps the sprite, then calls Validate on the host
		// machine if there is one.
		item.onToggleSlotItemFunc = (self,_,_) => {
			SetOn(self, !IsOn(self));
			GetHostMachine(self)?.Validate();
			AudioManager.Instance.Play3("click_vintage");
		};

		RefreshSprite(item);
	}

	public static bool IsCurrentConverter(GameItem? item)
	{
		return item != null && item.IsTag(CURRENT_CONVERTER_TAG);
	}
	public static bool IsOn(GameItem converter)
	{
		return converter.GetTagReadonly(CURRENT_CONVERTER_ON_BOOL).GetBool();
	}
	public static void SetOn(GameItem converter, bool on)
	{
		converter.ModifyTag(CURRENT_CONVERTER_ON_BOOL, delegate(TagState state)
		{
			state.Enable().SetBool(on);
		}, false);
		RefreshSprite(converter);
	}
	public static void RefreshSprite(GameItem converter)
	{
		converter.SetSpriteQuick(SPRITE_SHEET, IsOn(converter) ? SPRITE_ON : SPRITE_OFF);
	}
	/// <summary>
	/// For loaded converters, reapplies the TOOL type and the sprite that matches the saved on tag;
	/// other items are ignored.
	/// </summary>
	public static void OnLoad(GameItem item)
	{
		if (IsCurrentConverter(item))
		{
			item.RemoveGameItemType("ENERGY_CELL");
			item.SetGameItemType("TOOL");
			RefreshSprite(item);
		}
	}

	/// <summary>
	/// Effective rate is the stored rate times the share left after the discount. For example, 1.5
	/// at tier 2 (25 percent) gives 1.5 * 0.75 = 1.125 credits per energy unit.
	/// </summary>
	public static float GetRate(GameItem converter)
	{
		float storedRate = GetStoredRate(converter);
		float discount_pct = GetNetworkDiscountPercent();
		return storedRate * (1f - discount_pct / 100f);
	}

	private static float GetStoredRate(GameItem converter)
	{
		float rate = converter.GetTagReadonly(CURRENT_CONVERTER_RATE_FLOAT).GetFloat();
		return rate > 0f ? rate : DEFAULT_RATE;
	}

	public static int GetNetworkDiscountPercent()
	{
		// Tiers outside 1 to 3 fall to the default arm and give no discount.
		int tier = NetworkUpgrade.GetPowerHijackTier();
		return tier switch
		{
			3 => 50,
			2 => 25,
			1 => 15,
			_ => 0
		};
    }

    public const string CURRENT_CONVERTER_UPGRADE_COUNT_INT = "CURRENT_CONVERTER_UPGRADE_COUNT_INT";
    public const int MAX_UPGRADES = 5;
    public const float UPGRADE_RATE_REDUCTION = 0.1f;

    public static int GetUpgradeCount(GameItem converter)
    {
        return converter.GetTagReadonly(CURRENT_CONVERTER_UPGRADE_COUNT_INT).GetInt();
    }

    public static bool CanUpgradeEfficiency(GameItem converter)
    {
        return IsCurrentConverter(converter) && GetUpgradeCount(converter) < MAX_UPGRADES;
    }

    /// <summary>
    /// Each upgrade raises the count and lowers the stored rate by 0.1, floored at zero, so 1.5
    /// becomes 1.0 after the five allowed upgrades. A stored 0 would read back as DEFAULT_RATE. The
    /// upgrade item's unitValue is added to the converter before the material is consumed.
    /// </summary>
    public static void UpgradeEfficiency(GameItem converter, GameItem upgradeItem)
    {
        if (!CanUpgradeEfficiency(converter)) return;

        int count = GetUpgradeCount(converter);
        converter.ModifyTag(CURRENT_CONVERTER_UPGRADE_COUNT_INT, delegate(TagState state)
        {
            state.Enable().SetInt(count + 1);
        }, false);

        // Reads the stored rate rather than GetRate, so the network discount is never written into
        // the tag.
        float current = GetStoredRate(converter);
        float newRate = Mathf.Max(0f, current - UPGRADE_RATE_REDUCTION);
        converter.ModifyTag(CURRENT_CONVERTER_RATE_FLOAT, delegate(TagState state)
        {
            state.Enable().SetFloat(newRate);
        }, false);

		converter.unitValue += upgradeItem.unitValue;

		StartingPerkContent.ConsumeUpgradeMaterial(upgradeItem);

        EmporiumAudioPlayer.Instance.ratchet.Play();
    }

    /// <summary>
    /// Rounds up, so any fractional charge costs a full credit: 10 energy at 1.125 is 11.25,
    /// charged as 12.
    /// </summary>
    public static int ToCredits(int energy, float rate)
	{
		return Mathf.CeilToInt(energy * rate);
	}

	/// <summary>
	/// The host is the item that owns the converter's inventory, and only if it carries the
	/// machinery_drawn_power tag; GetHostUsage reads that tag's integer as the draw amount.
	/// </summary>
	public static GameItem? GetHostMachine(GameItem converter)
	{
		var parent = converter?.parentInventory?.GetParentItem();
		if (parent == null) return null;

		if (!parent.IsTag("machinery_drawn_power")) return null;

		return parent;
	}

	public static int GetHostUsage(GameItem host)
	{
		return host.GetTagReadonly("machinery_drawn_power").GetInt();
	}

	/// <summary>
	/// Returns the first converter among the machine's child items, or null when there is none or
	/// the machine is null.
	/// </summary>
	public static GameItem? FindConverter(GameItem machine)
    {
        if (machine == null) return null;
        var children = machine.FindAllChildItems();
        foreach (var child in children)
        {
            if (IsCurrentConverter(child)) return child;
        }
        return null;
    }

	public static bool IsBlackedOut()
	{
		var store = StoreStation.Instance?.storeEventManager;
		return store != null && store.IsBlackoutEventActive() && store.IsPlayerAffectedByBlackout();
	}
    public static bool IsServiceActive()
	{
		StoreService? service = StoreService.GetCurrentConverterService();
		return service != null && service.IsActive();
	}

	/// <summary>
	/// Refuses when the converter is off or when a blackout affects the player. At night it only
	/// needs the service to be active, and by day the player must be able to pay the rounded-up
	/// credit cost.
	/// </summary>
	public static bool CanSupply(GameItem converter, int amount)
	{
		if (!IsOn(converter)) return false;
		if (IsBlackedOut()) return false;

		if (isNightCycle)
		{
			return IsServiceActive();
		} else
		{
			return PlayerStore.Instance.CanPay(ToCredits(amount, GetRate(converter)));
		}
	}
	/// <summary>
	/// Checks and charges in one step. Credits are deducted only by day, because the night cost is
	/// priced through the service in UpdateServiceCost.
	/// </summary>
	public static bool Supply(GameItem converter, int amount)
	{
		if (!CanSupply(converter, amount)) return false;

		if (!isNightCycle)
		{
			PlayerStore.Instance.playerCash -= ToCredits(amount, GetRate(converter));
		}
		return true;
	}
	/// <summary>
	/// A machine with no converter draws freely. Otherwise its converter must be able to supply the
	/// host's current usage; this only checks and charges nothing.
	/// </summary>
	public static bool CanHostDraw(GameItem machine)
	{
		var converter = FindConverter(machine);
		if (converter == null) return true; // no converter attached -> pass through

		int amount = GetHostUsage(machine);
		return CanSupply(converter, amount);
	}



	/// <summary>
	/// Scans every store item for converters not tagged ITEM_BEHIND_LOCK_TAG. Owning any one
	/// introduces the service once and turns it on, and unlocked then mirrors introduced. The cost
	/// sums amount times rate over converters that are on and attached and rounds once at the end:
	/// two hosts of 10 at 1.125 give 22.5, billed as 23, while each tooltip shows 12. A blackout
	/// sets the cost to 0.
	/// </summary>
	public static void UpdateServiceCost(StoreService service)
	{
		bool owned = false;
		float dailyCost = 0f;
		foreach (var item in PlayerStore.Instance.FindAllItem(true))
		{
			if (IsCurrentConverter(item) && !item.IsTag("ITEM_BEHIND_LOCK_TAG"))
			{
				if (GeneralHelper.IsItemOwned(item)) owned = true;
				if (IsOn(item))
				{
					var host = GetHostMachine(item);
					if (host != null)
					{
						int amount = GetHostUsage(host);
						dailyCost += amount * GetRate(item);
					}
				}	
			}
		}

		if (owned && !service.introduced) {
			service.introduced = true;
			service.isUsing = true;
		}

		service.unlocked = service.introduced;
		service.cost = IsBlackedOut() ?
			0 :
			Mathf.CeilToInt(dailyCost);
	}


	/// <summary>
	/// Writes lines only for converters: the status in green or red, the effective rate to two
	/// decimals, then the host name, usage and nightly credit cost when attached, a blank line, and
	/// the upgrade count out of MAX_UPGRADES.
	/// </summary>
	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{

		if (!IsCurrentConverter(item)) return;

		bool on = IsOn(item);
		builder.AddLine(
			on ? LocHelper.GetLocalizedMechanic("mech_current_converter_status_on") : LocHelper.GetLocalizedMechanic("mech_current_converter_status_off"),
			true,
			on ? (RenderHandler.ColorPalette.Green | RenderHandler.ColorPalette.Pastel) : (RenderHandler.ColorPalette.Red | RenderHandler.ColorPalette.Pastel)
		);
		builder.AddLine(
			LocHelper.GetLocalizedMechanic("mech_current_converter_rate", new object[] { GetRate(item).ToString("0.00") }),
			true,
			RenderHandler.ColorPalette.LightOrange
		);

		GameItem host = GetHostMachine(item);
		if (host != null)
		{
			int amount = GetHostUsage(host);
			builder.AddLine(
				LocHelper.GetLocalizedMechanic("mech_current_converter_connected", new object[] { host.name, amount }),
				true,
				RenderHandler.ColorPalette.LightCyan
			);

			builder.AddLine(
				LocHelper.GetLocalizedMechanic("mech_current_converter_nightly_cost", new object[] { ToCredits(amount, GetRate(item)) }),
				true,
				RenderHandler.ColorPalette.LightCyan
			);
		}
		builder.AddLine(" ");

        int upgrades = GetUpgradeCount(item);
        builder.AddLine(
            LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_header"),
            true,
            RenderHandler.ColorPalette.LightCyan
        );
        builder.AddLine(
            LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_efficiency", new object[] { LocHelper.GetLocalizedItem("item_common_electronic_name"), upgrades, MAX_UPGRADES }),
            true,
            RenderHandler.ColorPalette.LightCyan
        );
    }
}
