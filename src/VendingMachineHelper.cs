/*
 * Builds the vending machine item, runs its nightly sales and settles the penalties for
 * mislabelled goods. VendingMachine assembles the item from the panels made by
 * CreateMachineInventoryWindow and hooks its callbacks. At each cycle end a powered, stocked
 * machine calls HandleNight, which thins duplicates with CheckEligibleItem, rolls sales with
 * CheckSoldItem, destroys the sold items and adds their value to the machine's cash tag.
 * Mislabelled sales from vending, fountain and request paths pile up on PlayerStore until
 * SettleMislabelledSales turns them into crimes and capped faction reputation losses, then zeroes
 * them. Capacity and attractiveness live on item tags and change through core upgrades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class VendingMachineHelper {
	public const string VENDING_MACHINE_TAG = "VENDING_MACHINE_TAG";
	/// <summary>
	/// Per-machine tag keys for attractiveness, body rows and banked cash; onLoaded reads
	/// VENDING_CAPACITY back to rebuild the grid height.
	/// </summary>
	public const string VENDING_ATTRACTIVENESS = "VENDING_ATTRACTIVENESS";
	public const string VENDING_CAPACITY = "VENDING_CAPACITY";

	/// <summary>
	/// The body grid is always MAX_WIDTH columns wide, and its row count is the capacity tag;
	/// STARTING_HEIGHT is the 2 base rows that GetCapacityUpgradeCount subtracts.
	/// </summary>
	public const int MAX_WIDTH = 8;
	public const int STARTING_WIDTH = 8;
	public const int STARTING_HEIGHT = 2;

	public const int MAX_CAPACITY = 12; // 2 base + 10 upgrades
	public const int STARTING_ATTRACTIVENESS = 15;
	public const int MAX_ATTRACTIVENESS = 100;

	/// <summary>
	/// Nightly draw is 2 plus 1 per capacity upgrade, so 10 upgrades draw 12.
	/// </summary>
	public const int POWER_USE = 2;
	public const int CAPACITY_UPGRADE_POWER_INCREASE = 1;
	public const int ATTRACTIVENESS_PER_UPGRADE = 5;

	public const int MAX_CAPACITY_UPGRADES = 10;
	/// <summary>
	/// 15 starting plus 17 upgrades of 5 reaches exactly MAX_ATTRACTIVENESS of 100.
	/// </summary>
	public const int MAX_ATTRACTIVENESS_UPGRADES = 17;

	public const string VENDING_BLACKLISTED_TAG = "VENDING_BLACKLISTED_TAG";
	public const string VENDING_CASH = "VENDING_CASH";

	public const int MISLABEL_REP_VALUE_DIVISOR = 100; // a SOLD mislabelled item costs 1 rep per 100 value
	public const int MISLABEL_REP_LOSS_CAP = 20; // hard ceiling on any one faction's rep loss per night

	public const int GUARANTEED_SALE_MAX_VALUE = 50; // baseline floor: at least one affordable item sells per night, even with 0 attractiveness
	public const float LUXURY_EXTRA_MULT = 0.5f;

	/// <summary>
	/// Price at which the value curve halves sale chance: 200 / (200 + 200) = 0.5.
	/// </summary>
	public const int VALUE_CURVE_PIVOT = 200;

	#region Functions

	/// <summary>
	/// A positive charge also places an energy credit in the machine; zero or negative adds none.
	/// The machine's removal check is set to true around the placement calls and back to false
	/// after, matching the locked state VendingMachine gives it.
	/// </summary>
	public static void UnlockVendingMachine(int charge = 0) {
		EmporiumEntry.Instance.vendingMachineWindow.Validate();
		PlayerStore.Instance.isVendingMachineUnlocked = true;
		NetworkUpgrade.MarkUnlockedSilently("VENDING_MACHINE");
		StoreVendingMachine.Instance.gameObject.SetActive(true);
		GameItem machine = ItemSpawner.Spawn("vending_machine");
		GameItem machineCore = ItemSpawner.Spawn("vending_machine_core");
		GeneralHelper.SetParentItem(machineCore, machine);
		machine.mayInventoryRemoveItemFunc = (_, _) => true;
		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.vendingMachineElement, machine, -1);
		GraphUtils.TryAcceptAll(machine, machineCore, -1);
		if (charge > 0) {
			GameItem energyCredit = PreBuiltItemHelper.EnergyCredit(charge);
			GraphUtils.TryAcceptAll(machine, energyCredit, -1);
		}
		machine.mayInventoryRemoveItemFunc = (_, _) => false;
		EmporiumEntry.Instance.Validate(true);
	}

	/// <summary>
	/// Upgrade methods locate the machine as this core's parent item.
	/// </summary>
	public static GameItem VendingMachineCore() {
		GameItem newCore = ItemDirectory.CreateEmptyItem().SetSpriteAndShape("Items/items_module", "core");
		newCore.name = LocHelper.GetLocalizedItem("item_vending_machine_core_name");
		return newCore;
	}

	/// <summary>
	/// Cash starts at 0, attractiveness at 15 and capacity at 2 rows, matching the grid
	/// CreateMachineInventoryWindow builds.
	/// </summary>
	public static GameItem VendingMachine() {
		var (window, powerInv, body, cashLabel, transferBtn, core) = CreateMachineInventoryWindow();

		GameItem machine = ItemDirectory.CreateEmptyItem().SetContentWindow(window).SetSpriteAndShape("Items/items_vending", "vending0");
		machine.name = LocHelper.GetLocalizedItem("item_vending_machine_name");
		machine.flavorText = LocHelper.GetLocalizedItem("item_vending_machine_flavor");
		machine.shortDescription = LocHelper.GetLocalizedItem("item_vending_machine_desc");

		MachineryHelper.InitMachinery(machine, 2, false);

		machine.EnableTag("IMPORTANT_TAG");

		machine.ModifyTag(VENDING_CASH, (state) => {
			state.Enable().SetInt(0);
		});

		machine.ModifyTag(VENDING_ATTRACTIVENESS, (state) => {
			state.SetInt(STARTING_ATTRACTIVENESS);
		});

		machine.ModifyTag(VENDING_CAPACITY, (state) => {
			state.SetInt(STARTING_HEIGHT);
		});

		machine.mayInventoryRemoveItemFunc = (_, _) => false;

		// Core, power and body get priorities 3, 2 and 1, ranking these three inventories against
		// one another.
		core.slotPriorityFunc = (_, _, _) => 3;
		core.mayInventoryRemoveItemFunc = (_, _) => false;

		// The first matching rule rejects: blacklisted, unowned, contraband, containers or
		// machines, and liquid containers unless they are wine containers.
		body.mayInventoryAddItemFunc = (item, _) => {
			if (item.IsTag(VENDING_BLACKLISTED_TAG)) {
				return false;
			}
			if (!GeneralHelper.IsItemOwned(item)) {
				return false;
			}
			if (ContrabandHelper.IsContraband(item)) {
				return false;
			}
			if (item.IsTag("CONTAINER_TAG") || item.IsGameItemType("MACHINE")) {
				return false;
			}
			if (item.IsTag("LIQUID_CONTAINER_TAG") && !item.IsTag("WINE_CONTAINER_TAG")) {
				return false;
			}
			return true;
		};

		// Any add or remove redraws the fill sprite.
		body.onSlotAddItemEndFunc = (_, _, _) => UpdateSprite(machine, "vending");
		body.onSlotRemoveItemEndFunc = (_, _, _) => UpdateSprite(machine, "vending");

		// Cash changes at night while the window may be closed, so the label is refreshed on every
		// open.
		window.openCallback = () => {
			cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label", machine.GetTagReadonly(VENDING_CASH).GetInt()));
		};

		transferBtn.SetCallback(() => {
			TransferCashToPlayer(machine);
			cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label", machine.GetTagReadonly(VENDING_CASH).GetInt()));
		});

		// The body is created at STARTING_HEIGHT, so on load the grid is reshaped from the saved
		// capacity tag and power use is recomputed from it.
		machine.onLoaded = item => {
			int capacity = item.GetTagReadonly(VENDING_CAPACITY).GetInt();
			GameGridInventory storage = GetVendingInventory(item);
			storage.SetShape(MAX_WIDTH, capacity);
			storage.Validate();
			machine.contentWindow.Validate();
			machine.Validate();
			UpdateSprite(machine, "vending");
			UpdatePowerUsage(machine);
		};

		MachineHelper.SetupBatterySlot(powerInv, machine);

		// Nothing happens without a battery that can cover the current draw or with an empty body;
		// power is drawn only after HandleNight has run.
		machine.onCycleEndSlotItemFunc = (_, _, _) => {
			if (powerInv.childItem == null || !PowerHelper.CanDrawPowerSource(powerInv.childItem, MachineryHelper.GetMachinePowerUsage(machine))) {
				return;
			}
			if (body.childItems.Count == 0) {
				return;
			}
			HandleNight(machine, body);
			PowerHelper.DrawPowerSource(powerInv.childItem, MachineryHelper.GetMachinePowerUsage(machine));
			cashLabel.SetText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label", machine.GetTagReadonly(VENDING_CASH).GetInt()));
		};

		return machine;
	}

	/// <summary>
	/// Snapshot of the sold list is iterated while each item is destroyed. Price, mislabel tracking
	/// and sold checks all run before Destroy since they need the live item. The price is read
	/// after the bonus feature is attached. Cash is re-read per item so sales add up: 10 banked
	/// plus sales of 30 and 20 gives 60.
	/// </summary>
	public static void HandleNight(GameItem vendingMachine, GameInventory vendingInventory) {
		List<GameItem> eligibleItems = CheckEligibleItem(vendingMachine, vendingInventory.childItems);
		List<GameItem> soldItems = CheckSoldItem(vendingMachine, eligibleItems);
		foreach (GameItem item in soldItems.ToList()) {
			item.AddItemFeature(ItemFeatureList.VendingMachineBonus());
			int itemPrice = (int)item.GetCurrentValue(true, true, false, true, 0L);
			TrackMislabelledSale(item, itemPrice);
			SoldItem.MarkStolenOrContrabandSale(item);
			PlayerStore.Instance.PerformOnSoldCheck(item, null);
			item.Destroy();
			int currentCash = vendingMachine.GetTagReadonly(VENDING_CASH).GetInt();
			vendingMachine.ModifyTag(VENDING_CASH, (state) => {
				state.SetInt(currentCash + itemPrice);
			});
			RunStats.OnVendingSale(itemPrice);
		}
		UpdateSprite(vendingMachine, "vending");
	}

	/// <summary>
	/// Value goes to either endangerment or fraud, and reputation loss grows by value / 100 kept as
	/// a double, so a 250 sale adds 2.5.
	/// </summary>
	public static void TrackMislabelledSale(GameItem item, int soldValue) {
		if (!IsMislabelled(item)) {
			return;
		}
		PlayerStore store = PlayerStore.Instance;
		store.vendingMislabelCount++;
		if (IsDangerousMislabel(item)) {
			store.vendingMislabelEndangermentValue += soldValue;
		} else {
			store.vendingMislabelFraudValue += soldValue;
		}
		store.vendingMislabelRepLoss += (double)soldValue / MISLABEL_REP_VALUE_DIVISOR;
	}

	// Fountain drinks sold quietly: the loss is split between Upper and Lower Level by the label's purity.
	public static void TrackMislabelledFountainSale(int labelPurity, double weightedValue) {
		PlayerStore store = PlayerStore.Instance;
		store.vendingMislabelCount++;
		double totalLoss = weightedValue / MISLABEL_REP_VALUE_DIVISOR;
		// Purity 0 puts all loss on Upper Level, 1 splits it in half, any other value puts it all
		// on Lower Level; weightedValue 300 at purity 1 gives 1.5 to each.
		double upperLevelPortion = labelPurity switch {
			0 => 1d,
			1 => 0.5d,
			_ => 0d,
		};
		store.fountainMislabelRepLossUL += totalLoss * upperLevelPortion;
		store.fountainMislabelRepLossLL += totalLoss * (1d - upperLevelPortion);
	}

	/// <summary>
	/// The count always rises for a mislabelled item, crime value accrues only for reporting
	/// factions, yet reputation loss is recorded for any non-empty faction, including the two
	/// silent ones.
	/// </summary>
	public static void TrackMislabelledRequestItem(GameItem item, int value, string factionId) {
		if (!IsMislabelled(item)) {
			return;
		}
		PlayerStore store = PlayerStore.Instance;
		store.requestMislabelCount++;
		if (IsReportingRequester(factionId)) {
			if (IsDangerousMislabel(item)) {
				store.requestMislabelEndangermentValue += value;
			} else {
				store.requestMislabelFraudValue += value;
			}
		}
		if (string.IsNullOrEmpty(factionId)) {
			return;
		}
		store.requestMislabelRepLoss.TryGetValue(factionId, out double loss);
		store.requestMislabelRepLoss[factionId] = loss + (double)value / MISLABEL_REP_VALUE_DIVISOR;
	}

	// Buyer-report path: black market/revolutionaries can read the label, see the value, and move on silently.
	private static bool IsReportingRequester(string factionId) {
		return factionId != "FACTION_BLACK_MARKET" && factionId != "FACTION_REVOLUTION";
	}

	/// <summary>
	/// Checks the item and every descendant. Disabled, exposed and matching features are skipped.
	/// The first conditioned feature whose real version is cheaper, or unconditioned exposable
	/// feature whose real version is not cheaper, counts as mislabelled.
	/// </summary>
	public static bool IsMislabelled(GameItem item) {
		List<GameItem> itemList = item.FindAllChildItems();
		itemList.Add(item);
		foreach (GameItem itemContent in itemList) {
			if (itemContent.itemFeatures == null) {
				continue;
			}
			foreach (ItemFeature itemFeature in itemContent.itemFeatures) {
				if (itemFeature.isDisabled) {
					continue;
				}
				if (itemFeature.IsExposed()) {
					continue;
				}
				if (itemFeature.IsFeatureMatch()) {
					continue;
				}
				if (itemFeature.useCondition && itemFeature.IsRealFeatureCheaper()) {
					return true;
				}
				if (!itemFeature.useCondition && itemFeature.isExposable && !itemFeature.IsRealFeatureCheaper()) {
					return true;
				}
			}
		}
		return false;
	}

	// Genuine-injector swap and toxic/lethal chemical load count as endangerment rather than fraud.
	private static bool IsDangerousMislabel(GameItem item) {
		// An injector counts as swapped when it uses a condition whose real condition is not
		// genuineInjector and the feature does not match.
		ItemFeature injectorFeature = item.FindItemFeatureByCategory("CATEGORY_GENUINE_INJECTOR");
		if (injectorFeature != null && injectorFeature.useCondition && injectorFeature.realCondition != null && !injectorFeature.realCondition.identifier.Equals("genuineInjector") && !injectorFeature.IsFeatureMatch()) {
			return true;
		}
		return ChemicalFeedbackHelper.IsToxic(item) || ChemicalFeedbackHelper.IsLethal(item);
	}

	/// <summary>
	/// Both paths merge into one dictionary before capping, so a faction hit by vending and request
	/// losses together still loses at most MISLABEL_REP_LOSS_CAP per night.
	/// </summary>
	public static void SettleMislabelledSales() {
		Dictionary<string, int> settledRepLoss = new();

		SettleVendingMislabels(settledRepLoss);
		SettleRequestMislabels(settledRepLoss);

		foreach (KeyValuePair<string, int> entry in settledRepLoss) {
			SettleMislabelRep(entry.Key, entry.Value);
		}
	}

	/// <summary>
	/// Zero or negative shares are dropped so they add no entry.
	/// </summary>
	private static void AddRepLoss(Dictionary<string, int> repLoss, string factionId, int loss) {
		if (loss <= 0) {
			return;
		}
		repLoss.TryGetValue(factionId, out int currentLoss);
		repLoss[factionId] = currentLoss + loss;
	}

	/// <summary>
	/// Each faction's fractional loss is rounded with a floor of 1, so 0.3 becomes 1 and 2.4
	/// becomes 2. All request counters and the per-faction map are cleared afterwards.
	/// </summary>
	private static void SettleRequestMislabels(Dictionary<string, int> repLoss) {
		PlayerStore store = PlayerStore.Instance;
		int totalCount = store.requestMislabelCount;
		if (totalCount <= 0) {
			return;
		}
		if (store.requestMislabelFraudValue > 0) {
			store.secData.CommitCrime("FRAUD", store.requestMislabelFraudValue);
		}
		if (store.requestMislabelEndangermentValue > 0) {
			store.secData.CommitCrime("ENDANGERMENT", store.requestMislabelEndangermentValue);
		}
		store.AddNightLog(LocHelper.GetLocalizedMechanicOrDefault("mech_nightlog_request_mislabel", "Customers found {0} mislabelled item(s) in what you delivered for their marketplace requests.", totalCount), "9c3738");
		foreach (KeyValuePair<string, double> repEntry in store.requestMislabelRepLoss) {
			AddRepLoss(repLoss, repEntry.Key, Mathf.Max(1, Mathf.RoundToInt((float)repEntry.Value)));
		}
		store.requestMislabelCount = 0;
		store.requestMislabelFraudValue = 0;
		store.requestMislabelEndangermentValue = 0;
		store.requestMislabelRepLoss.Clear();
	}

	/// <summary>
	/// Vending loss is split by the share of positive reputation: negative reputations count as 0,
	/// and both 0 gives a half split. Fountain losses add straight to their levels. Example: LL 30,
	/// UL 10 gives ulShare 0.25; a vending loss of 4 becomes 3 LL and 1 UL, total 4, towardUl 1,
	/// towardLl 3. Subtracting towardUl keeps the two parts summing to the rounded total.
	/// </summary>
	private static void SettleVendingMislabels(Dictionary<string, int> repLoss) {
		PlayerStore store = PlayerStore.Instance;
		int totalCount = store.vendingMislabelCount;
		if (totalCount <= 0) {
			return;
		}
		if (store.vendingMislabelFraudValue > 0) {
			store.secData.CommitCrime("FRAUD", store.vendingMislabelFraudValue);
		}
		if (store.vendingMislabelEndangermentValue > 0) {
			store.secData.CommitCrime("ENDANGERMENT", store.vendingMislabelEndangermentValue);
		}
		store.AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_vending_mislabel", totalCount), "9c3738");
		int ll = Mathf.Max(0, StoreReputation.GetLLReputation());
		int ul = Mathf.Max(0, StoreReputation.GetULReputation());
		double ulShare = ll + ul > 0 ? (double)ul / (ll + ul) : 0.5d;
		double llLoss = store.vendingMislabelRepLoss * (1d - ulShare) + store.fountainMislabelRepLossLL;
		double ulLoss = store.vendingMislabelRepLoss * ulShare + store.fountainMislabelRepLossUL;
		int totalLoss = Mathf.Max(1, Mathf.RoundToInt((float)(llLoss + ulLoss)));
		double ulWeight = llLoss + ulLoss > 0 ? ulLoss / (llLoss + ulLoss) : ulShare;
		int towardUl = Mathf.RoundToInt((float)(totalLoss * ulWeight));
		int towardLl = totalLoss - towardUl;
		AddRepLoss(repLoss, "FACTION_LOWER_LEVEL", towardLl);
		AddRepLoss(repLoss, "FACTION_UPPER_LEVEL", towardUl);
		store.vendingMislabelCount = 0;
		store.vendingMislabelFraudValue = 0;
		store.vendingMislabelEndangermentValue = 0;
		store.vendingMislabelRepLoss = 0;
		store.fountainMislabelRepLossLL = 0;
		store.fountainMislabelRepLossUL = 0;
	}

	/// <summary>
	/// Caps each faction at 20 and logs the amount actually removed.
	/// </summary>
	private static void SettleMislabelRep(string factionId, int loss) {
		loss = Mathf.Min(loss, MISLABEL_REP_LOSS_CAP);
		if (loss <= 0) {
			return;
		}
		StoreReputation.ModReputation(factionId, -loss, false);
		PlayerStore.Instance.AddNightLog(LocHelper.GetLocalizedUI("ui_rep_lost", StoreReputation.GetFactionNameByID(factionId)) + " (-" + loss + ")", "9c3738");
	}

	#endregion

	#region Shop Functions

	/// <summary>
	/// Items with no positive price and hoppers are dropped. The first copy of each identifier is
	/// always eligible, and the nth copy passes with chance 0.5^(n-1): 50% for the second, 25% for
	/// the third. The counter counts rejected copies too.
	/// </summary>
	public static List<GameItem> CheckEligibleItem(GameItem vendingMachine, List<GameItem> contentItems) {
		List<GameItem> eligibleItems = new();
		Dictionary<string, int> identifierCounter = new();
		foreach (GameItem gameItem in contentItems) {
			if (GetVendingPrice(gameItem) <= 0) {
				continue; // free items cannot be sold
			}
			if (HopperHelper.IsHopper(gameItem)) {
				continue;
			}
			string identifier = gameItem.identifier;
			if (!identifierCounter.ContainsKey(identifier)) {
				identifierCounter[identifier] = 1;
				eligibleItems.Add(gameItem);
				continue;
			}
			identifierCounter[identifier] += 1;
			int currentCount = identifierCounter[identifier];
			float allowedChance = (float)Mathf.Pow(0.5f, (float)currentCount - 1);
			float itemRandom = UnityEngine.Random.value;
			if (itemRandom <= allowedChance) {
				eligibleItems.Add(gameItem);
			}
		}
		return eligibleItems;
	}

	public static int GetVendingPrice(GameItem item) {
		return (int)item.GetCurrentValue(true, true, false, true, 0L);
	}

	/// <summary>
	/// Returns a percentage that CheckSoldItem compares with Random.value * 100. The first matching
	/// type sets the multiplier, and price bands apply only to items outside those types. The curve
	/// 200 / (200 + price) keeps the denominator at least 200. Example: attractiveness 15, food at
	/// 20 gives 15 * 1.5 * 200 / 220, about 20%; an untyped item at 300 gives 15 * 0.25 * 200 / 500
	/// = 1.5%.
	/// </summary>
	public static float GetSaleChance(int attractiveness, GameItem item, int price) {
		float itemTypeMultiplier = 1f;
		if (item.IsGameItemType("MODULE") || item.IsGameItemType("NODE") || item.IsGameItemType("GUN_MOD") || item.IsGameItemType("CHEMICAL_SUPPLIES")) {
			itemTypeMultiplier = 0.15f;
		} else if (item.IsGameItemType("LUXURY_ITEM")) {
			itemTypeMultiplier = 0.165f;
		} else if (item.IsGameItemType("MATERIAL")) {
			itemTypeMultiplier = 0.33f;
		} else if (item.IsGameItemType("ENERGY_CELL") || item.IsGameItemType("TOOL")) {
			itemTypeMultiplier = 0.5f;
		} else if (IsVendingConsumable(item)) {
			itemTypeMultiplier = 1.5f;
		} else if (price >= 100 && price <= VALUE_CURVE_PIVOT) {
			itemTypeMultiplier = 0.5f;
		} else if (price > VALUE_CURVE_PIVOT) {
			itemTypeMultiplier = 0.25f;
		}
		float denomSafe = VALUE_CURVE_PIVOT + Mathf.Max(0, price);
		float valueCurveMultiplier = VALUE_CURVE_PIVOT / denomSafe;
		return attractiveness * itemTypeMultiplier * valueCurveMultiplier;
	}

	/// <summary>
	/// 50 or more gives 3 guaranteed sales, 25 to 49 gives 2, anything lower gives 1, so the
	/// starting 15 gives 1.
	/// </summary>
	public static int GetGuaranteedSaleCount(int attractiveness) {
		if (attractiveness >= GUARANTEED_SALE_MAX_VALUE) {
			return 3;
		}
		if (attractiveness >= 25) {
			return 2;
		}
		return 1;
	}

	private static bool IsVendingConsumable(GameItem item) {
		return item.IsGameItemType("FOOD")
			|| item.IsGameItemType("WATER_RATION")
			|| item.IsGameItemType("BREVAGE")
			|| item.IsGameItemType("PROCESSED_FOOD")
			|| item.IsGameItemType("TREAT");
	}

	/// <summary>
	/// Prices are cached so the fallback filter reuses them. Random sales have no upper limit. If
	/// they fall short of the floor, unsold non-luxury items priced at 50 or less are added,
	/// consumables first (true sorts before false and the stable sort keeps eligible order), until
	/// the floor is met or candidates run out.
	/// </summary>
	public static List<GameItem> CheckSoldItem(GameItem vendingMachine, List<GameItem> eligibleItems) {
		int attractiveness = vendingMachine.GetTagReadonly(VENDING_ATTRACTIVENESS).GetInt();
		List<GameItem> soldItems = new();
		Dictionary<GameItem, int> prices = new();
		foreach (GameItem gameItem in eligibleItems) {
			int price = GetVendingPrice(gameItem);
			prices[gameItem] = price;
			if (UnityEngine.Random.value * 100 < GetSaleChance(attractiveness, gameItem, price)) {
				soldItems.Add(gameItem);
			}
		}
		int guaranteedSales = GetGuaranteedSaleCount(attractiveness);
		if (soldItems.Count < guaranteedSales) {
			IEnumerable<GameItem> fallback = eligibleItems
				.Where(item => !soldItems.Contains(item) && !item.IsGameItemType("LUXURY_ITEM") && prices[item] <= GUARANTEED_SALE_MAX_VALUE) // luxury items never count toward the floor — they only ever sell by the normal, attractiveness-scaled chance
				.OrderByDescending(IsVendingConsumable); // consumables preferred to fill the floor
			foreach (GameItem gameItem in fallback.ToList()) {
				if (soldItems.Count >= guaranteedSales) {
					break;
				}
				soldItems.Add(gameItem);
			}
		}
		return soldItems;
	}

	/// <summary>
	/// Moves the whole positive balance to the player and zeroes the tag; a zero or negative
	/// balance is left untouched.
	/// </summary>
	public static void TransferCashToPlayer(GameItem vendingMachine) {
		int storedCash = vendingMachine.GetTagReadonly(VENDING_CASH).GetInt();
		if (storedCash <= 0) {
			return;
		}
		PlayerStore.Instance.ModCash(storedCash, true);
		vendingMachine.ModifyTag(VENDING_CASH, (state) => {
			state.SetInt(0);
		});
	}

	#endregion

	#region Upgrade Functions

	/// <summary>
	/// VendingMachine unpacks this tuple in this order. Panels are laid out as power, inventory,
	/// control, core, and the body grid starts at 8 by 2.
	/// </summary>
	public static (PixelWindow, GameSlotInventory, GameInventory, MachineryText, MachineryButton, GameSlotInventory) CreateMachineInventoryWindow(bool isDraggable = true, bool isCentered = true, int minWidth = 5) {
		GameSlotInventory powerInventory = new GameSlotInventory();
		GameGridInventory body = new GameGridInventory(MAX_WIDTH, STARTING_HEIGHT);
		GameSlotInventory core = new GameSlotInventory();
		MachineryText cashLabel = new MachineryText(LocHelper.GetLocalizedMechanic("mech_vending_cash_label", 0), size: 6, alignment: HorizontalAlignmentOptions.Center);
		MachineryButton transferButton = new MachineryButton(LocHelper.GetLocalizedMechanic("mech_vending_btn_transfer"));

		GridPixelElement controlGrid = new GridPixelElement(sizeX: 1, sizeY: 2, isHorCentered: true);
		controlGrid.SetSpacing(0, 4);
		controlGrid.Attach(cashLabel, 0, 0, minimumWidth: 60, minimumHeight: 10);
		controlGrid.Attach(transferButton, 0, 1, minimumWidth: 60, minimumHeight: 5);

		powerInventory.slotPriorityFunc = (_, _, _) => 2;
		body.slotPriorityFunc = (_, _, _) => 1;

		PixelWindow window = MachineHelper.CreateMachineryWindow(isDraggable,
			MachineHelper.PowerPanel(powerInventory),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_vending_label_inventory"), body, "inventory"),
			new MachineryPanel(LocHelper.GetLocalizedMechanic("mech_vending_label_control"), controlGrid, "control"),
			MachineHelper.Panel(LocHelper.GetLocalizedMechanic("mech_vending_label_core"), core, "core")
		);
		return (window, powerInventory, body, cashLabel, transferButton, core);
	}

	/// <summary>
	/// A null machine returns false, so upgrades on a core with no parent stop here.
	/// </summary>
	public static bool CanUpgradedCapacity(GameItem vendingMachine) {
		if (vendingMachine == null) {
			return false;
		}
		return vendingMachine.GetTagReadonly(VENDING_CAPACITY).GetInt() < MAX_CAPACITY;
	}

	public static bool CanUpgradedAttractiveness(GameItem vendingMachine) {
		if (vendingMachine == null) {
			return false;
		}
		return vendingMachine.GetTagReadonly(VENDING_ATTRACTIVENESS).GetInt() < MAX_ATTRACTIVENESS;
	}

	/// <summary>
	/// The null check in CanUpgradedCapacity runs first, so identifier is never read on null, and
	/// only the vending_machine parent is accepted. Material is consumed only after the tag
	/// changes, then power and grid height follow the new row count.
	/// </summary>
	public static void UpgradeCapacity(GameItem core, GameItem item) {
		GameItem vendingMachine = GeneralHelper.GetParentItem(core);
		if (!CanUpgradedCapacity(vendingMachine) || !vendingMachine.identifier.Equals("vending_machine")) {
			return;
		}
		int capacity = vendingMachine.GetTagReadonly(VENDING_CAPACITY).GetInt();
		int newCapacity = Mathf.Min(capacity + 1, MAX_CAPACITY);
		vendingMachine.ModifyTag(VENDING_CAPACITY, (state) => {
			state.SetInt(newCapacity);
		});
		StartingPerkContent.ConsumeUpgradeMaterial(item);

		UpdatePowerUsage(vendingMachine);

		GameGridInventory storage = GetVendingInventory(vendingMachine);
		storage.SetShape(MAX_WIDTH, newCapacity);

		EmporiumAudioPlayer.Instance.ratchet.Play();
		vendingMachine.contentWindow.Validate();
		UpdateSprite(vendingMachine, "vending");
	}

	/// <summary>
	/// Accepts both core kinds and adds 5 capped at 100; only the fountain recomputes power here,
	/// since the vending machine's draw depends on capacity alone.
	/// </summary>
	public static void UpgradeAttractiveness(GameItem core, GameItem item) {
		if (!core.identifier.Equals("vending_machine_core") && !core.identifier.Equals("vending_fountain_core")) {
			return;
		}

		GameItem vendingMachine = GeneralHelper.GetParentItem(core);
		if (!CanUpgradedAttractiveness(vendingMachine)) {
			return;
		}
		int attractiveness = vendingMachine.GetTagReadonly(VENDING_ATTRACTIVENESS).GetInt();
		int newAttractiveness = Mathf.Min(attractiveness + ATTRACTIVENESS_PER_UPGRADE, MAX_ATTRACTIVENESS);
		vendingMachine.ModifyTag(VENDING_ATTRACTIVENESS, (state) => {
			state.SetInt(newAttractiveness);
		});
		StartingPerkContent.ConsumeUpgradeMaterial(item);

		if (core.identifier.Equals("vending_fountain_core")) {
			VendingFountainHelper.UpdatePowerUsage(vendingMachine);
		}

		EmporiumAudioPlayer.Instance.ratchet.Play();
	}

	/// <summary>
	/// Capacity 2 gives 0 upgrades and 12 gives 10.
	/// </summary>
	public static int GetCapacityUpgradeCount(GameItem vendingMachine) {
		int capacity = vendingMachine.GetTagReadonly(VENDING_CAPACITY).GetInt();
		return Mathf.Clamp(capacity - 2, 0, MAX_CAPACITY_UPGRADES);
	}

	/// <summary>
	/// Ceiling division by 5: attractiveness 20 gives 1, 100 gives (85 + 4) / 5 = 17, and values
	/// below the start clamp to 0.
	/// </summary>
	public static int GetAttractivenessUpgradeCount(GameItem vendingMachine) {
		int attractiveness = vendingMachine.GetTagReadonly(VENDING_ATTRACTIVENESS).GetInt();
		int delta = attractiveness - STARTING_ATTRACTIVENESS;
		return Mathf.Clamp((delta + ATTRACTIVENESS_PER_UPGRADE - 1) / ATTRACTIVENESS_PER_UPGRADE, 0, MAX_ATTRACTIVENESS_UPGRADES);
	}

	/// <summary>
	/// Drawn power is 2 plus one per capacity upgrade, so 4 upgrades give 6, while the base tag
	/// stays at 2.
	/// </summary>
	public static void UpdatePowerUsage(GameItem vendingMachine) {
		int capacity = GetCapacityUpgradeCount(vendingMachine);
		int powerUsage = POWER_USE + capacity * CAPACITY_UPGRADE_POWER_INCREASE;
		vendingMachine.ModifyTag("machinery_drawn_power", (state) => {
			state.Enable().SetInt(powerUsage);
		});
		vendingMachine.ModifyTag("MACHINERY_DRAWN_POWER_BASE", (state) => {
			state.Enable().SetInt(POWER_USE);
		});
	}

	/// <summary>
	/// Writes a blank spacer line before the header.
	/// </summary>
	public static void AddUpgradeHeader(RichTextBuilder builder) {
		builder.AddLine(" ", true, RenderHandler.ColorPalette.None, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
		builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_header"), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
	}

	public static void AddAttractivenessUpgradeLine(RichTextBuilder builder, GameItem vendingMachine) {
		string line = LocHelper.GetLocalizedMechanicOrDefault("mech_vending_tooltip_upgrade_attractiveness_count", "Attractiveness ({0}): {1}/{2}", LocHelper.GetLocalizedItem("item_common_electronic_name"), GetAttractivenessUpgradeCount(vendingMachine), MAX_ATTRACTIVENESS_UPGRADES);
		builder.AddLine(line, true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
	}

	public static GameGridInventory GetVendingInventory(GameItem vendingMachine) {
		return MachineHelper.GetBodyStorage(vendingMachine, 1) as GameGridInventory;
	}

	/// <summary>
	/// Adds lines only for vending_machine_core items with a parent machine; any other item gets
	/// nothing.
	/// </summary>
	public static void CreateTooltip(RichTextBuilder builder, GameItem item) {
		if (item.identifier.Equals("vending_machine_core")) {
			GameItem vendingMachine = GeneralHelper.GetParentItem(item);
			if (vendingMachine == null) {
				return;
			}
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vending_tooltip_markup"), true, RenderHandler.ColorPalette.LightTurquoise, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vending_tooltip_popular"), true, RenderHandler.ColorPalette.LightTurquoise, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_vending_tooltip_attractiveness", vendingMachine.GetTagReadonly(VENDING_ATTRACTIVENESS).GetInt()), true, RenderHandler.ColorPalette.LightTurquoise, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
			string steelIngot = LocHelper.GetLocalizedItem("item_metal_ingot_name");
			AddUpgradeHeader(builder);
			builder.AddLine(LocHelper.GetLocalizedMechanic("mech_fridge_tooltip_upgrade_storage", steelIngot, GetCapacityUpgradeCount(vendingMachine), MAX_CAPACITY_UPGRADES), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
			AddAttractivenessUpgradeLine(builder, vendingMachine);
			builder.AddLine(LocHelper.GetLocalizedMechanicOrDefault("mech_vending_tooltip_upgrade_power", "Each {0} upgrade raises the nightly energy use by {1}.", steelIngot, CAPACITY_UPGRADE_POWER_INCREASE), true, RenderHandler.ColorPalette.LightCyan, false, false, false, false, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None, RenderHandler.ColorPalette.None);
			MachineryHelper.CreateMachineryTooltip(builder, vendingMachine);
			return;
		}
	}

	/// <summary>
	/// Also refreshes the store's vending machine display.
	/// </summary>
	public static void UpdateSprite(GameItem gameItem, string prefix) {
		int currentCapacity = SpriteHelper.GetInventoryCapacity(GetVendingInventory(gameItem));
		SetSpriteFromCapacity(gameItem, prefix, currentCapacity);
		StoreVendingMachine.Instance.UpdateSprite();
	}

	/// <summary>
	/// Thresholds map the fill value to a sprite step: 0 gives "vending0", 40 gives "vending50",
	/// anything above 97 gives "vending100".
	/// </summary>
	public static string GetSpriteNameFromCapacity(string prefix, int currentCapacity) {
		if (currentCapacity == 0) { // empty
			return prefix + "0";
		} else if (currentCapacity <= 14) { // include 1
			return prefix + "10";
		} else if (currentCapacity <= 35) {
			return prefix + "25";
		} else if (currentCapacity <= 65) {
			return prefix + "50";
		} else if (currentCapacity <= 80) {
			return prefix + "75";
		} else if (currentCapacity <= 97) {
			return prefix + "90";
		}
		return prefix + "100";
	}

	/// <summary>
	/// Loads the chosen sprite from the vending atlas.
	/// </summary>
	public static void SetSpriteFromCapacity(GameItem gameItem, string prefix, int currentCapacity) {
		gameItem.SetSpriteAndShape("Items/items_vending", GetSpriteNameFromCapacity(prefix, currentCapacity));
	}

	#endregion
}
