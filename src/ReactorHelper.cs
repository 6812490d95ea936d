/*
 * Runs the reactor item, whose integrity, max integrity, upgrade count and waste progress live in
 * enabled integer tags set up by CreateReactor. Each OnNight call decays every reactor in the
 * emporium, turns lost integrity into nuclear_waste items and raises a static explosion flag that
 * ConsumeExplosion reads and clears. While its integrity stays above POWER_THRESHOLD, a reactor
 * powers the store and uses its cycle-end callback to charge adjacent batteries and machines.
 * Repairs and upgrades change the same tags; upgrades lower decay and raise the nightly charge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ReactorHelper
{
	public const string REACTOR_ID = "makeshift_reactor";

	public const string REACTOR_TAG = "MAKESHIFT_REACTOR_TAG";
	public const string INTEGRITY_INT = "REACTOR_INTEGRITY_INT";
	public const string MAX_INTEGRITY_INT = "REACTOR_MAX_INTEGRITY_INT";
	public const string UPGRADES_INT = "REACTOR_UPGRADES_INT";
	public const string WASTE_PROGRESS_INT = "REACTOR_WASTE_PROGRESS_INT";

	public const int START_INTEGRITY = 100;
	public const int BASE_DECAY = 18;
	public const int POWER_THRESHOLD = 25;
	public const int WARNING_INTEGRITY = 50;
	public const int SCRAP_REPAIR = 60;
	public const int JUNK_REPAIR = 30;
	public const int JUNK_MAX_LOSS = 5;
	public const int MAX_UPGRADES = 18;
	public const int BASE_CHARGE = 1;
	public const int MAX_CHARGE = 4;
	public const int UPGRADES_PER_CHARGE_STEP = 5;
	public const int DAMAGE_PER_WASTE = 160;

	public const int STOCK_REACTOR_VALUE = 150;

	const string SPRITE_ATLAS = "Items/items_ship";
	const string SPRITE = "makeshift_reactor";

	/// <summary>
	/// Shared by all reactors and set only by OnNight; it stays true until ConsumeExplosion clears
	/// it, even across several nights.
	/// </summary>
	static bool explodedTonight;

	// construction

	public static GameItem CreateReactor()
	{
		GameItem item = ItemDirectory.CreateEmptyItem().SetSpriteAndShape(SPRITE_ATLAS, SPRITE);
		item.name = LocHelper.GetLocalizedItem("item_makeshift_reactor_name");
		item.shortDescription = LocHelper.GetLocalizedItem("item_makeshift_reactor_desc", POWER_THRESHOLD, SCRAP_REPAIR, JUNK_REPAIR, JUNK_MAX_LOSS);
		item.unitValue = 0;
		item.EnableTag(REACTOR_TAG);
		item.EnableTag("IMPORTANT_TAG");
		item.SetGameItemType("MACHINE");
		// Adds a handler so that the MACHINE type is applied again whenever the item is loaded,
		// not only here at creation.
		item.onLoaded = item.onLoaded + (loaded => loaded.SetGameItemType("MACHINE"));
		item.ModifyTag(INTEGRITY_INT, state => state.Enable().SetInt(START_INTEGRITY));
		item.ModifyTag(MAX_INTEGRITY_INT, state => state.Enable().SetInt(START_INTEGRITY));
		item.ModifyTag(UPGRADES_INT, state => state.Enable().SetInt(0));
		item.ModifyTag(WASTE_PROGRESS_INT, state => state.Enable().SetInt(0));
		AudioHelper.InitMetalMachine(item);
		// The cycle-end callback is what charges neighbours; its two other arguments are ignored.
		item.onCycleEndEarlySlotItemFunc = (self, _, _) => ChargeAdjacent(self);
		return item;
	}

	public static bool IsReactor(GameItem item)
	{
		return item != null && item.IsTag(REACTOR_TAG);
	}

	// stats

	public static int GetIntegrity(GameItem reactor)
	{
		return reactor.GetTagReadonly(INTEGRITY_INT).GetInt();
	}

	public static int GetMaxIntegrity(GameItem reactor)
	{
		return reactor.GetTagReadonly(MAX_INTEGRITY_INT).GetInt();
	}

	public static int GetUpgrades(GameItem reactor)
	{
		return reactor.GetTagReadonly(UPGRADES_INT).GetInt();
	}

	public static int GetDecay(GameItem reactor)
	{
		// Each upgrade removes one point of decay: 10 upgrades give 8, and the full 18 give 0, so
		// a fully upgraded reactor loses no integrity at night.
		return Mathf.Max(0, BASE_DECAY - GetUpgrades(reactor));
	}

	public static int GetChargePerNight(GameItem reactor)
	{
		// Integer division adds one charge per 5 upgrades: 12 upgrades give 1 + 2 = 3, and 15 or
		// more upgrades reach the cap of 4.
		return Mathf.Min(MAX_CHARGE, BASE_CHARGE + GetUpgrades(reactor) / UPGRADES_PER_CHARGE_STEP);
	}

	public static bool ProvidesPower(GameItem reactor)
	{
		// Power requires integrity strictly above the threshold, so a reactor at exactly 25 gives
		// no power.
		return GetIntegrity(reactor) > POWER_THRESHOLD;
	}

	static void SetIntegrity(GameItem reactor, int value)
	{
		reactor.ModifyTag(INTEGRITY_INT, state => state.Enable().SetInt(value));
	}

	// power

	static List<GameItem> FindReactors()
	{
		return EmporiumEntry.Instance.GetAllItems().Where(IsReactor).ToList();
	}

	public static bool IsStorePowered()
	{
		return FindReactors().Any(ProvidesPower);
	}

	// store stocking

	public static void TryOfferStockReactor(List<GameItem> playerItems)
	{
		// Offers a reactor for sale only under the makeshift reactor perk, and only when the
		// player owns none.
		if (!StartingPerk.IsMakeshiftReactor() || playerItems.Any(IsReactor))
		{
			return;
		}

		GameItem item = DirectoryMaster.Item(REACTOR_ID);
		item.unitValue = STOCK_REACTOR_VALUE;
		PlayerStore.Instance.AddDirectSellingItemToTable(item);
	}

	// nightly decay & waste

	public static void OnNight()
	{
		foreach (GameItem reactor in FindReactors())
		{
			int decay = GetDecay(reactor);
			int integrity = GetIntegrity(reactor);
			int integrityAfter = Mathf.Max(0, integrity - decay);
			SetIntegrity(reactor, integrityAfter);

			// Waste grows by the integrity actually lost, not by the decay value: integrity 10
			// with decay 18 adds 10.
			int wasteProgress = reactor.GetTagReadonly(WASTE_PROGRESS_INT).GetInt() + (integrity - integrityAfter);
			// Every 160 points of accumulated loss yield one nuclear_waste item, placed in the
			// reactor's parent inventory or, when it has none, in the emporium inventory; the
			// remainder carries over to the next night.
			while (wasteProgress >= DAMAGE_PER_WASTE)
			{
				wasteProgress -= DAMAGE_PER_WASTE;
				GraphUtils.EmporiumTryAdd(reactor.parentInventory ?? EmporiumEntry.Instance.invElement, DirectoryMaster.Item("nuclear_waste"));
			}

			reactor.ModifyTag(WASTE_PROGRESS_INT, state => state.Enable().SetInt(wasteProgress));

			// A destroyed reactor only raises the flag; the low-power and critical night logs are
			// written only for reactors that survived.
			if (integrityAfter <= 0)
			{
				explodedTonight = true;
			}
			else
			{
				if (integrityAfter <= POWER_THRESHOLD)
				{
					PlayerStore.Instance.AddNightLog(NoPowerText(), "cc7755");
				}
				if (WillExplodeNextNight(reactor))
				{
					PlayerStore.Instance.AddNightLog(CriticalText(), "9c3738");
				}
			}
		}
	}

	public static bool WillExplodeNextNight(GameItem reactor)
	{
		int decay = GetDecay(reactor);
		// Requiring some decay keeps a fully upgraded reactor at zero integrity from being
		// reported as about to explode; integrity 15 with decay 18 counts as critical.
		return decay > 0 && GetIntegrity(reactor) - decay <= 0;
	}

	static string NoPowerText()
	{
		return LocHelper.GetLocalizedMechanic("mech_nightlog_reactor_no_power");
	}

	static string CriticalText()
	{
		return LocHelper.GetLocalizedMechanic("mech_nightlog_reactor_critical");
	}

	// cyclic power support

	public static bool ConsumeExplosion()
	{
		// Reads and then clears the flag, so each explosion is reported to only one caller.
		bool wasExploded = explodedTonight;
		explodedTonight = false;
		return wasExploded;
	}

	static void ChargeAdjacent(GameItem reactor)
	{
		int chargePerNight = GetChargePerNight(reactor);
		// An unpowered reactor charges nothing; with the current constants, the charge is never
		// below 1.
		if (chargePerNight <= 0 || !ProvidesPower(reactor))
		{
			return;
		}

		foreach (GameItem neighbour in reactor.FindAdjacentType<GameItem>())
		{
			// An item tagged as a power source is charged as a battery even if it is also
			// rechargeable.
			if (neighbour.IsTag("power_source_item"))
			{
				PowerHelper.ChargeBattery(neighbour, chargePerNight);
			}
			else if (neighbour.IsTag("MACHINE_RECHARGABLE_TAG"))
			{
				MachineHelper.RechargeMachineBattery(neighbour, chargePerNight);
			}
		}
	}

	// reactor repair & upgrade

	public static bool CanRepair(GameItem target)
	{
		return IsReactor(target) && GetIntegrity(target) < GetMaxIntegrity(target);
	}

	public static void RepairWithScrap(GameItem reactor, GameItem scrap)
	{
		if (!CanRepair(reactor))
		{
			return;
		}
		// Scrap restores 60 points up to the max, so 70 of 100 becomes 100.
		SetIntegrity(reactor, Mathf.Min(GetMaxIntegrity(reactor), GetIntegrity(reactor) + SCRAP_REPAIR));
		scrap.Destroy();
		OnRepaired();
	}

	public static void RepairWithJunk(GameItem reactor, GameItem junk)
	{
		if (!CanRepair(reactor))
		{
			return;
		}
		// Junk lowers the max by 5 first and then caps the repair at the new max, so 80 of 100
		// becomes 95 of 95.
		int newMax = Mathf.Max(0, GetMaxIntegrity(reactor) - JUNK_MAX_LOSS);
		reactor.ModifyTag(MAX_INTEGRITY_INT, state => state.Enable().SetInt(newMax));
		SetIntegrity(reactor, Mathf.Min(newMax, GetIntegrity(reactor) + JUNK_REPAIR));
		junk.Destroy();
		OnRepaired();
	}

	public static bool CanUpgrade(GameItem target)
	{
		return IsReactor(target) && GetUpgrades(target) < MAX_UPGRADES;
	}

	public static void Upgrade(GameItem reactor, GameItem electronic)
	{
		if (!CanUpgrade(reactor))
		{
			return;
		}
		int upgrades = GetUpgrades(reactor) + 1;
		reactor.ModifyTag(UPGRADES_INT, state => state.Enable().SetInt(upgrades));
		StartingPerkContent.ConsumeUpgradeMaterial(electronic);
		EmporiumAudioPlayer.Instance.ratchet.Play();
	}

	static void OnRepaired()
	{
		EmporiumAudioPlayer.Instance.ratchet.Play();
		// The ratchet sound plays on every repair, but store power is only recomputed and reloaded
		// under the makeshift reactor perk.
		if (!StartingPerk.IsMakeshiftReactor())
		{
			return;
		}
		PlayerStore.Instance.UpdatePowerState();
		PlayerStore.Instance.LoadPower();
	}

	// tooltip

	public static void CreateTooltip(RichTextBuilder builder, GameItem item)
	{
		if (!IsReactor(item))
		{
			return;
		}
		int integrity = GetIntegrity(item);
		// Integrity of 25 or less is red, 26 to 50 is yellow, and above 50 is green, matching the
		// power and warning thresholds.
		RenderHandler.ColorPalette integrityColor = integrity <= POWER_THRESHOLD ? RenderHandler.ColorPalette.LightRed : integrity <= WARNING_INTEGRITY ? RenderHandler.ColorPalette.LightYellow : RenderHandler.ColorPalette.LightGreen;
		builder.AddLine(" ");
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_reactor_tooltip_integrity", integrity, GetMaxIntegrity(item)), true, integrityColor);
		if (!ProvidesPower(item))
		{
			builder.AddLine(NoPowerText(), true, RenderHandler.ColorPalette.LightRed);
		}
		if (WillExplodeNextNight(item))
		{
			builder.AddLine(CriticalText(), true, RenderHandler.ColorPalette.Red);
		}
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_reactor_tooltip_decay", GetDecay(item)), true, RenderHandler.ColorPalette.LightCyan);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_reactor_tooltip_upgrades", GetUpgrades(item), MAX_UPGRADES), true, RenderHandler.ColorPalette.LightCyan);
		int charge = GetChargePerNight(item);
		if (charge > 0)
		{
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_reactor_tooltip_charge", charge), true, RenderHandler.ColorPalette.LightCyan);
		}
	}
}
