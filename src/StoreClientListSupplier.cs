/*
 * Builds the store clients that come to sell goods: supply couriers in paid and free variants,
 * scavenger and thief sellers chosen by a category string, and a hypertech smuggler. Each builder
 * makes a new StoreClient, sets its identity, faction, intent and wholesale terms, and attaches a
 * main dialogue whose end action puts goods on the player store's direct-selling table. It then
 * calls CompleteClientCreation before returning the client. Paid couriers size their delivery from
 * the matching phone client's stockType and add each sale's cost to that phone client's
 * amountSpent. Scavenger and thief stock is rolled against chances derived from reputation, so the
 * table differs from visit to visit.
 */
using System;
using System.Collections.Generic;

public class StoreClientListSupplier
{			
	/// <summary>
	/// Used as the smuggler client's identifier, so code that looks this client up by id has to use
	/// the same string.
	/// </summary>
	public const string HYPERTECH_SMUGGLER_ID = "hypertech_smuggler";
	/// <summary>
	/// Number of picks per visit. It is lower than the pool size of six, so with the guard in the
	/// pick loop a visit places at most five items.
	/// </summary>
	public const int HYPERTECH_SMUGGLER_STOCK_COUNT = 5;
	/// <summary>
	/// Pool the smuggler draws from. It has no duplicate entries, which matters because the
	/// one-per-visit removal takes out only the first match.
	/// </summary>
	private static readonly string[] HYPERTECH_SMUGGLER_STOCK = new string[] {
		"hypertech_electronic",
		"energy_credit_hyp",
		"turbo_booster_hypertech",
		"hypertech_bay",
		"mind_reprogrammer",
		"system_uncapped_neural_core"
	};
	// Items offered at most once per visit; once picked they are removed from the candidate pool.
	private static readonly HashSet<string> HYPERTECH_SMUGGLER_ONE_PER_VISIT = new HashSet<string>() {
		"hypertech_bay", "system_uncapped_neural_core", "mind_reprogrammer"
	};
	/// <summary>
	/// Paid beer courier. Its main dialogue stocks the table but does not make the client leave;
	/// leaving is handled by the all-done dialogue's end action.
	/// </summary>
	public static StoreClient CreateCourrierBeer()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierRedImp";
		client.displayName = LocHelper.GetLocalizedClientName("name_red_imp_courrier");
		client.spriteName = SpriteDict.GetCourrierSpriteName();
		client.clientFaction = "FACTION_LOWER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		// The shareholder helper receives -20 as the fallback discount, while the free variant
		// below uses a flat -20.
		client.wholesaleDiscount = ShareholderHelper.WholesaleDiscount("BREWER_SHAREHOLDER", -20);
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_beer_1"))
			.SetEndAction(() => {
				// stockType is read from the brewer phone client when the dialogue ends, not when
				// the client is built. Type 0 places one full beer and type 1 places two. Any
				// other value places nothing.
				if (StorePhoneClient.GetBrewerPhoneClient().stockType == 0) {
					PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullBeer());
				} else if (StorePhoneClient.GetBrewerPhoneClient().stockType == 1) {
					PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullBeer());
					PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullBeer());
				}
			});
		// Adds the cost of each sale to the brewer phone client's running total, so that total
		// grows only through this paid courier; the free variant sets no onItemSold.
		client.onItemSold = (item, cost) => {
			StorePhoneClient.GetBrewerPhoneClient().amountSpent += cost;
		};
		// Shown once the client has nothing further to offer. Its end action is this courier's
		// only exit.
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_beer_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		// Called last, after all dialogue, callbacks and flags are set.
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Free beer courier. It leaves as soon as its single dialogue ends, places exactly one beer
	/// and records no spending.
	/// </summary>
	public static StoreClient CreateCourrierBeerFree()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierRedImpFree";
		client.displayName = LocHelper.GetLocalizedClientName("name_red_imp_courrier");
		client.spriteName = SpriteDict.GetCourrierSpriteName();
		client.clientFaction = "FACTION_LOWER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = -20;
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_beer_1"))
			.SetEndAction(() => {
				// The extra true argument is passed only in the free couriers' deliveries. It is
				// not used in the paid ones, which call the overload without it.
				PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullBeer(), true);
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_beer_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Paid mining courier. It uses a two-step main dialogue, and stocking happens at the end of
	/// the second step.
	/// </summary>
	public static StoreClient CreateCourrierMining()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierMining";
		client.displayName = LocHelper.GetLocalizedClientName("name_gp_mining_courrier");
		client.spriteName = SpriteDict.GetCourrierSpriteName();
		client.clientFaction = "FACTION_LOWER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = ShareholderHelper.WholesaleDiscount("MINER_SHAREHOLDER", -20);
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_1"))
			.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_2"))
			.SetEndAction(() => {
				// Type 0 adds 3 * 2 = 6 common ore and type 1 adds 6 * 2 = 12. Any other stockType
				// adds none.
				if (StorePhoneClient.GetMiningPhoneClient().stockType == 0) {
					for (int i = 0; i < 3 * 2; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
					}
				} else if (StorePhoneClient.GetMiningPhoneClient().stockType == 1) {
					for (int i = 0; i < 6 * 2; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("common_ore");
					}
				}
			});
		// Charges each sale to the mining phone client's amountSpent.
		client.onItemSold = (item, cost) => {
			StorePhoneClient.GetMiningPhoneClient().amountSpent += cost;
		};
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Free mining courier. It places a fixed 8 ore, whatever the mining phone client's stockType
	/// is, then leaves.
	/// </summary>
	public static StoreClient CreateCourrierMiningFree()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierMiningFree";
		client.displayName = LocHelper.GetLocalizedClientName("name_gp_mining_courrier");
		client.spriteName = SpriteDict.GetCourrierSpriteName();
		client.clientFaction = "FACTION_LOWER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = -20;
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_1"))
			.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_2"))
			.SetEndAction(() => {
				for (int i = 0; i < 8; i++) {
					PlayerStore.Instance.AddDirectSellingItemToTable("common_ore", true);
				}
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_mining_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Paid chemical courier. It is the only courier here that both sells and buys, so it also gets
	/// a budget and a buying tag.
	/// </summary>
	public static StoreClient CreateCourrierChem()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierChem";
		client.displayName = LocHelper.GetLocalizedClientName("name_ashish");
		client.spriteName = SpriteDict.GetAshishSpriteName();
		client.clientFaction = "FACTION_BLACK_MARKET";
		client.isBargainAvailable = false;
		// SELLNBUY lets this client take goods from the player as well as sell, within the budget
		// set below.
		client.clientIntent = StoreClient.ClientIntent.SELLNBUY;
		client.wholesaleDiscount = ShareholderHelper.WholesaleDiscount("CHEMIST_SHAREHOLDER", -20);
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		// Caps what this client can spend buying from the player.
		client.SetBudget(200);
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_chem_1"))
			.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_chem_2"))
			.SetEndAction(() => {
				// Type 0 adds 4 * 2 = 8 dream dust and type 1 adds 8 * 2 = 16.
				if (StorePhoneClient.GetChemPhoneClient().stockType == 0) {
					for (int i = 0; i < 4 * 2; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
					}
				} else if (StorePhoneClient.GetChemPhoneClient().stockType == 1) {
					for (int i = 0; i < 8 * 2; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust");
					}
				}
			});
		client.onItemSold = (item, cost) => {
			StorePhoneClient.GetChemPhoneClient().amountSpent += cost;
		};
		// Restricts what this client will buy to items carrying this tag.
		client.clientBuyingTagList.Add("CHEMICAL_SUPPLIES");
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_chem_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		// Reporting this courier stops the chem phone client from responding. The handler is
		// appended with +=, so handlers attached elsewhere still run.
		client.onReportAction += () => {
			StorePhoneClient.GetChemPhoneClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
		};
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Free chemical courier. Unlike the paid one it only sells, has a single dialogue step and
	/// places a fixed 8 dream dust, but reporting it has the same phone effect.
	/// </summary>
	public static StoreClient CreateCourrierChemFree()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierChemFree";
		client.displayName = LocHelper.GetLocalizedClientName("name_ashish");
		client.spriteName = SpriteDict.GetAshishSpriteName();
		client.clientFaction = "FACTION_BLACK_MARKET";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = -20;
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_chem_1"))
			.SetEndAction(() => {
				for (int i = 0; i < 8; i++) {
					PlayerStore.Instance.AddDirectSellingItemToTable("dream_dust", true);
				}
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_chem_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.onReportAction += () => {
			StorePhoneClient.GetChemPhoneClient().phoneState = StorePhoneClient.PhoneState.NotResponding;
		};
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Paid pharma courier. Its sprite comes from a random pick, so repeated visits can look
	/// different.
	/// </summary>
	public static StoreClient CreateCourrierPharma()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierPharma";
		client.displayName = LocHelper.GetLocalizedClientName("name_courrier");
		client.spriteName = SpriteDict.GetRandomShadySpriteName();
		client.clientFaction = "FACTION_UPPER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = ShareholderHelper.WholesaleDiscount("PHARMA_SHAREHOLDER", -20);
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_pharma_1"))
			.SetEndAction(() => {
				// Type 0 adds 5 pink injectors and type 1 adds 5 * 2 = 10.
				if (StorePhoneClient.GetPharmaPhoneClient().stockType == 0) {
					for (int i = 0; i < 5; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
					}
				} else if (StorePhoneClient.GetPharmaPhoneClient().stockType == 1) {
					for (int i = 0; i < 5 * 2; i++) {
						PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
					}
				}
			});
		client.onItemSold = (item, cost) => {
			StorePhoneClient.GetPharmaPhoneClient().amountSpent += cost;
		};
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_pharma_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.CompleteClientCreation();
		return client;
	}
	/// <summary>
	/// Free pharma courier. It places a fixed 6 pink injectors and then leaves.
	/// </summary>
	public static StoreClient CreateCourrierPharmaFree()
	{
		StoreClient client = new StoreClient();
		client.identifier = "courrierPharmaFree";
		client.displayName = LocHelper.GetLocalizedClientName("name_courrier");
		client.spriteName = SpriteDict.GetRandomShadySpriteName();
		client.clientFaction = "FACTION_UPPER_LEVEL";
		client.isBargainAvailable = false;
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.wholesaleDiscount = -20;
		client.isOfferWholesale = true;
		client.isRegularSellDisable = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_pharma_1"))
			.SetEndAction(() => {
				for (int i = 0; i < 6; i++) {
					PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", true);
				}
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.allDoneDialogue = new Dialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_courrier_pharma_done"))
			.SetEndAction(() => {
				DialogUIManager.Instance.CurrentClientLeave();
			});
		client.CompleteClientCreation();
		return client;
	}

	/// <summary>
	/// The four scavenger builders differ only in the category string and identifier. The string
	/// must match one of the literals tested in CreateScavGenericSeller's end action, or that visit
	/// places no stock.
	/// </summary>
	public static StoreClient CreateScavFoodSeller()
	{
		return CreateScavGenericSeller("FOOD", "scavGenericFoodSeller");
	}
	public static StoreClient CreateScavHouseholdSeller()
	{
		return CreateScavGenericSeller("HOUSEHOLD_GOOD", "scavGenericHouseholdSeller");
	}
	public static StoreClient CreateScavMaterialSeller()
	{
		return CreateScavGenericSeller("MATERIAL", "scavGenericMaterialSeller");
	}
	public static StoreClient CreateScavMedSeller()
	{
		return CreateScavGenericSeller("MEDICAL", "scavGenericMedSeller");
	}
	/// <summary>
	/// Rolls each line independently. Entries that repeat are separate chances for another copy,
	/// and the final nutrifruit is added on every call, so the table never stays empty.
	/// </summary>
	public static void AddScavFoodStock()
	{
		// baseChance = 25 + max(-15, rep / 2) with integer division. For example rep 40 gives 45,
		// rep -3 gives 24 because -3 / 2 truncates to -1, and rep -40 gives -20, which is raised
		// to -15 for a floor of 10. No upper clamp is applied.
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetLLReputation() / 2);
		// extraChance is the rarer tier: 10 + max(-5, rep / 5). Rep 40 gives 18, and rep -40 gives
		// -8, which is raised to -5 for a floor of 5.
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetLLReputation() / 5);
		// Each call to SpawnFromTable is made separately, so every successful roll adds its own
		// spawned item from the packed food table.
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(ItemSpawner.SpawnFromTable("packedFoodTable"));
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("zerochew");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("zerochew");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_cheese");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_cheese");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("cat_bar");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("cat_bar");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("li_eat_snackbar");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("li_eat_snackbar");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
		// The one extra-tier roll in the food stock, drawn after every base roll.
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_cheese");
		// Added on every call, without a roll.
		PlayerStore.Instance.AddDirectSellingItemToTable("nutrifruit");
	}
	/// <summary>
	/// Same chance formulas as the food stock, computed from the lower-level reputation.
	/// </summary>
	public static void AddScavHouseholdStock()
	{
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetLLReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetLLReputation() / 5);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("toothpaste");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("shampoo");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterTestStripBox());
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.FullWaterPurificationTabletBox());
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.WaterFilter());
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("water_pitcher");
		// Roll is evaluated first, so a random number is used up even when the winemaker upgrade
		// is locked and the yeast is not added.
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, true);
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast", false, true);
		// Added on every call, without a roll.
		PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper");
	}
	/// <summary>
	/// Uses fixed percentages for tools, electronics and scrap, and the reputation-based chances
	/// only for consumables.
	/// </summary>
	public static void AddScavMaterialStock()
	{
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetLLReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetLLReputation() / 5);
		// These fixed values (20, 10, 15, 80, 50) do not change with reputation.
		if (RNG.Roll(20)) PlayerStore.Instance.AddDirectSellingItemToTable("screwdriver");
		if (RNG.Roll(10)) PlayerStore.Instance.AddDirectSellingItemToTable("welder");
		if (RNG.Roll(15)) PlayerStore.Instance.AddDirectSellingItemToTable("wire_cutter");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("printer_plastic");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("flux_agent");
		if (RNG.Roll(80)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("wire");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("box_cutter");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("kotton_fabric");
		if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
		if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
		if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
		if (RNG.Roll(50)) PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
		// One scrap metal is always added, on top of the four 50-percent rolls, so a visit places
		// between one and five scrap metal.
		PlayerStore.Instance.AddDirectSellingItemToTable("scrap_metal");
	}
	/// <summary>
	/// The med stock uses extraChance more heavily than the other scavenger stocks, for the repeat
	/// pills and surgery tools.
	/// </summary>
	public static void AddScavMedStock()
	{
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetLLReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetLLReputation() / 5);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("birth_control_pill");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pure_white_injector");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("rubbing_alcohol");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("smelling_salt");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("surgery_tool");
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("surgery_tool");
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_medical");
		// The flag is checked before rolling, so while injectors are not yet introduced no random
		// number is used up here.
		if (PlayerStore.Instance.isInjectorIntroduced && RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomInjector());
		// Added on every call, without a roll.
		PlayerStore.Instance.AddDirectSellingItemToTable("hemostatic_bandage_item");
	}
	/// <summary>
	/// The type argument is captured by the end-action lambda and read only when the dialogue ends,
	/// so stock is rolled at that moment rather than when the client is built.
	/// </summary>
	public static StoreClient CreateScavGenericSeller(string type, string id)
	{
		StoreClient client = new StoreClient();
		client.identifier = id;
		client.displayName = LocHelper.GetLocalizedClientName("name_scavenger");
		client.spriteName = SpriteDict.GetRandomScavSpriteName();
		client.clientFaction = "FACTION_LOWER_LEVEL";
		// Faction-specific setup runs after the faction string is set and before the intent and
		// wholesale fields, so those later assignments win over anything the setup set for them.
		StoreClientFactionSetup.InitScav(client);
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.isOfferWholesale = true;
		// Picks a discount from 15 to 25 per client and negates it, matching the sign of the
		// couriers' -20.
		client.wholesaleDiscount = -RNG.GetRandomInt(15, 25);
		List<string> lines1 = StoreClientList.GetScavGreetingLines();
		List<string> lines2 = StoreClientList.GetScavOfferLines();
		// A greeting and an offer line are each picked at random; the index passed is between 0
		// and Count - 1 of the list.
		client.mainDialogue.SetText(client.displayName, lines1[RNG.GetRandomInt(0, lines1.Count - 1)])
			.NextDialogue().SetText(client.displayName, lines2[RNG.GetRandomInt(0, lines2.Count - 1)])
			.SetEndAction(() => {
				// FOOD is tested in its own if, separate from the chain below. The category
				// literals are all different, so at most one stock method runs for any type.
				if (type.Equals("FOOD")) {
					AddScavFoodStock();
				}
				if (type.Equals("HOUSEHOLD_GOOD")) {
					AddScavHouseholdStock();
				} else if (type.Equals("MATERIAL")) {
					AddScavMaterialStock();
				} else if (type.Equals("MEDICAL")) {
					AddScavMedStock();
				}
				// Called after stocking, at the end of the main dialogue.
				client.OnIntroduced();
			});
		// Added after the main dialogue chain is set up and before CompleteClientCreation.
		client.AddBasicDialog();
		client.CompleteClientCreation();
		return client;
	}

	/// <summary>
	/// The five thief builders pass a category string and identifier to CreateThiefGenericSeller,
	/// which stocks according to that string.
	/// </summary>
	public static StoreClient CreateThiefFoodSeller()
	{
		return CreateThiefGenericSeller("FOOD", "thiefGenericFoodSeller");
	}
	public static StoreClient CreateThiefHouseholdSeller()
	{
		return CreateThiefGenericSeller("HOUSEHOLD_GOOD", "thiefGenericHouseholdSeller");
	}
	public static StoreClient CreateThiefMaterialSeller()
	{
		return CreateThiefGenericSeller("MATERIAL", "thiefGenericMaterialSeller");
	}
	public static StoreClient CreateThiefMedSeller()
	{
		return CreateThiefGenericSeller("MEDICAL", "thiefGenericMedSeller");
	}
	public static StoreClient CreateThiefLuxurySeller()
	{
		return CreateThiefGenericSeller("LUXURY_ITEM", "thiefGenericLuxurySeller");
	}
	/// <summary>
	/// Thief stock uses the same formulas as the scavenger stock but reads black-market reputation.
	/// Most items are placed through the three-argument overload with false, true.
	/// </summary>
	public static void AddThiefFoodStock()
	{
		// Black-market reputation 20 gives 25 + 10 = 35; reputation -50 gives -25, raised to -15,
		// for 10.
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetBMReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetBMReputation() / 5);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("nudka", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("nudka", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("galaxy_blend", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("raw_meat", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("processed_cheese");
		// Added on every call, without a roll.
		PlayerStore.Instance.AddDirectSellingItemToTable("small_raw_meat", false, true);
	}
	public static void AddThiefHouseholdStock()
	{
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetBMReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetBMReputation() / 5);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("box_tampon", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pack_condom", false, true);
		if (RNG.Roll(baseChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pack_condom", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("aquascan", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("kitchen_cleaver", false, true);
		// As in the scavenger household stock, the roll runs before the winemaker check, so a
		// random number is used up either way.
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_superyeast", false, true);
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_superyeast", false, true);
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_red", false, true);
		if (RNG.Roll(baseChance) && NetworkUpgrade.IsWinemakerUnlocked()) PlayerStore.Instance.AddDirectSellingItemToTable("wine_yeast_red", false, true);
		PlayerStore.Instance.AddDirectSellingItemToTable("toilet_paper", false, true);
	}
	/// <summary>
	/// restockChance is a higher tier: 50 + max(-25, rep / 2). Rep 0 gives 50 and rep -60 gives 50
	/// - 25 = 25. Every roll here uses it.
	/// </summary>
	public static void AddThiefMaterialStock()
	{
		int restockChance = 50 + Math.Max(-25, StoreReputation.GetBMReputation() / 2);
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetBMReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetBMReputation() / 5);
		// Four electronics rolls plus the unconditional one below place between one and five
		// common electronics.
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("gun_part", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("gun_part", false, true);
		PlayerStore.Instance.AddDirectSellingItemToTable("common_electronic", false, true);
	}
	/// <summary>
	/// Mixes the restock tier for consumables with the extra tier for surgery tools and salve.
	/// </summary>
	public static void AddThiefMedStock()
	{
		int restockChance = 50 + Math.Max(-25, StoreReputation.GetBMReputation() / 2);
		int baseChance = 25 + Math.Max(-15, StoreReputation.GetBMReputation() / 2);
		int extraChance = 10 + Math.Max(-5, StoreReputation.GetBMReputation() / 5);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("blood_bag", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("rubbing_alcohol", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("rubbing_alcohol", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true);
		if (RNG.Roll(restockChance)) PlayerStore.Instance.AddDirectSellingItemToTable("common_medical", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("surgery_tool", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("surgery_tool", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("salve", false, true);
		if (RNG.Roll(extraChance)) PlayerStore.Instance.AddDirectSellingItemToTable("salve", false, true);
		// Added on every call, without a roll, in addition to the two rolled pink injectors.
		PlayerStore.Instance.AddDirectSellingItemToTable("pink_injector", false, true);
	}
	public static void AddThiefLuxuryStock()
	{
	}
	/// <summary>
	/// Thief sellers use a fixed dialogue and a shady random sprite, and get their wholesale terms
	/// through SetWholesale rather than by setting the discount field directly as the scavenger
	/// builder does.
	/// </summary>
	public static StoreClient CreateThiefGenericSeller(string type, string id)
	{
		StoreClient client = new StoreClient();
		client.identifier = id;
		client.displayName = LocHelper.GetLocalizedClientName("name_thief");
		client.clientFaction = "FACTION_BLACK_MARKET";
		client.spriteName = SpriteDict.GetRandomShadySpriteName();
		client.clientIntent = StoreClient.ClientIntent.SELL;
		// Set only for thief sellers in this class.
		client.cooldown = 2;
		client.SetWholesale(15);
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thief_1"))
			.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_thief_2"))
			.SetEndAction(() => {
				// As in the scavenger builder, FOOD is checked on its own and the other literals
				// in a chain. An unknown type string stocks nothing but still calls OnIntroduced.
				if (type.Equals("FOOD")) {
					AddThiefFoodStock();
				}
				if (type.Equals("HOUSEHOLD_GOOD")) {
					AddThiefHouseholdStock();
				} else if (type.Equals("MATERIAL")) {
					AddThiefMaterialStock();
				} else if (type.Equals("MEDICAL")) {
					AddThiefMedStock();
				} else if (type.Equals("LUXURY_ITEM")) {
					AddThiefLuxuryStock();
				}
				client.OnIntroduced();
			});
		client.AddBasicDialog();
		client.CompleteClientCreation();
		return client;
	}
	// 5 rolls per visit from a 6-item pool.
	public static StoreClient CreateHypertechSmuggler()
	{
		// Bargaining is switched off, premium hypertech buying is added, and the contraband markup
		// is enabled, on top of the black-market setup.
		StoreClient client = new StoreClient();
		client.identifier = HYPERTECH_SMUGGLER_ID;
		client.displayName = LocHelper.GetLocalizedClientName("name_hypertech_smuggler");
		// 50-percent roll between a male and a female black-market sprite.
		client.spriteName = RNG.Roll(50)
			? SpriteDict.GetRandomBMMaleSpriteName()
			: SpriteDict.GetRandomBMFemaleSpriteName();
		// Faction setup goes through the black-market helper instead of setting clientFaction
		// directly.
		StoreClientFactionSetup.InitBlackMarket(client);
		client.clientIntent = StoreClient.ClientIntent.SELL;
		client.isBargainAvailable = false;
		// Adds a buying feature tag for this client, in addition to the contraband markup flag
		// below.
		client.clientItemFeatureBuying.Add("premiumBuyHypertech");
		client.chargesContrabandMarkup = true;
		client.mainDialogue.SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hypertech_smuggler_1"))
			.NextDialogue().SetText(client.displayName, LocHelper.GetLocalizedDialogue("dialog_hypertech_smuggler_2"))
			.SetEndAction(() => {
				// One-per-visit items are pulled from the pool once picked so later rolls can't dupe them.
				List<string> candidates = new List<string>(HYPERTECH_SMUGGLER_STOCK);
				// The Count > 0 guard cannot trip with this pool: only three entries are
				// removable, so at least three candidates always remain.
				for (int i = 0; i < HYPERTECH_SMUGGLER_STOCK_COUNT && candidates.Count > 0; i++) {
					// Picks uniformly among the remaining candidates, so once one-per-visit items
					// are removed, the repeatable items become more likely. For example, after two
					// removals each of the four remaining entries has a one-in-four chance.
					string pick = candidates[RNG.GetRandomInt(0, candidates.Count - 1)];
					// Repeatable items stay in the list and can be placed more than once in the
					// same visit.
					if (HYPERTECH_SMUGGLER_ONE_PER_VISIT.Contains(pick)) {
						candidates.Remove(pick);
					}
					// The pick is added after any removal, so a one-per-visit item still appears
					// once on the turn it is drawn.
					PlayerStore.Instance.AddDirectSellingItemToTable(pick);
				}
			});
		// Reporting him shuts the service down so he doesn't reappear afterward.
		client.onReportAction += () => {
			// The null check lets the report handler do nothing when the service cannot be found.
			StoreService svc = StoreService.GetHypertechSmugglerService();
			if (svc == null) {
				return;
			}
			// All three flags are cleared together, so the service reads as locked, not introduced
			// and not in use at once.
			svc.unlocked = false;
			svc.introduced = false;
			svc.isUsing = false;
		};
		client.AddBasicDialog();
		client.CompleteClientCreation();
		return client;
	}
}
