/*
 * Builds the store's network upgrades and defines what buying each one does. Each public Create
 * method returns a new NetworkUpgrade with its id, subtitle group, price, state and flags. Many
 * entries point to an earlier tier through the prerequisite list, forming chains such as
 * WATER_TRADER to GUTTERFLOW_TAP to RUSTWATER_TAP and JACKSON1 to JACKSON2 to
 * JACKSON_SPECIAL_STOCK. Prices and effect sizes sit in constants so the factories, the
 * description text and the purchase actions can read the same value. UnlockActions maps an upgrade
 * id to a delegate that applies the purchase through singletons such as PlayerStore.Instance and
 * EmporiumEntry.Instance, and through StoreService lookups, so those must exist before any action
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static catalogue of network upgrades. The factory methods build each entry, and UnlockActions
/// holds what buying each id does.
/// </summary>
public class NetworkUpgradeList
{
	/// <summary>
	/// Starting prices. Each factory call copies the value into the new entry's cost field, so an
	/// entry built earlier keeps its own price, including the raised prices that some actions write
	/// back.
	/// </summary>
	public const int BREWER_COST = 200;

	public const int CHEMIST_COST = 250;

	public const int PHARMA_COST = 300;

	public const int MINER_COST = 250;

	/// <summary>
	/// Shareholder prices are passed to CreateShareholder. Each shareholder entry requires its
	/// matching introduction, for example BREWER before BREWER_SHAREHOLDER.
	/// </summary>
	public const int BREWER_SHAREHOLDER_COST = 1450;

	public const int MINER_SHAREHOLDER_COST = 900;

	public const int CHEMIST_SHAREHOLDER_COST = 1440;

	public const int PHARMA_SHAREHOLDER_COST = 2500;

	public const int LANDLORD_GRACE_COST = 100;

	public const int SEC_GRACE_COST = 250;

	public const int INSPECTION_INFORMANT_COST = 300;

	public const int WILD_FIXER_COST = 350;

	public const int WILD_FIXER2_COST = 450;

	public const int WILD_FIXER3_COST = 550;

	/// <summary>
	/// The fee, percent and flat tables each hold three entries, read by index 0 to 2. An index of
	/// 3 or more throws IndexOutOfRangeException.
	/// </summary>
	public static readonly int[] WILD_FIXER_FEE = new int[3] { 25, 45, 70 };

	public static readonly int[] WILD_FIXER_PERCENT = new int[3] { 15, 20, 25 };

	public static readonly int[] WILD_FIXER_FLAT = new int[3] { 50, 150, 400 };

	public const int EVIDENCE_REMOVAL_COST = 500;

	public const int BUY_REFERAL_COST = 200;

	public const int SELL_REFERAL_COST = 200;

	public const int CRIMINEL_NETWORK_COST = 350;

	public const int POWER_HIJACK_COST = 300;

	public const int POWER_HIJACK2_COST = 600;

	public const int POWER_HIJACK3_COST = 1000;

	/// <summary>
	/// The tier II and III descriptions insert these percentages into {0}. The tier III default
	/// text calls 50 the total, not an amount added to the earlier tiers.
	/// </summary>
	public const int POWER_HIJACK1_CONVERTER_DISCOUNT = 15;

	public const int POWER_HIJACK2_CONVERTER_DISCOUNT = 25;

	public const int POWER_HIJACK3_CONVERTER_DISCOUNT = 50;

	public const int COMMERCIAL_POWER_COST = 350;

	public const int SHOWCASE_I_COST = 200;

	public const int SHOWCASE_II_COST = 500;

	public const int GUTTERFLOW_TAP_COST = 250;

	public const int RUSTWATER_TAP_COST = 350;

	public const int RUINED_MACHINE_UNLOCK_COST = 300;

	public const int RETIRED_FARMER_COST = 350;

	public const int RETIRED_GUNSMITH_COST = 650;

	public const int GUN_PERMIT_I_COST = 300;

	public const int GUN_PERMIT_II_COST = 600;

	public const int GUN_PERMIT_III_COST = 900;

	public const int RETIRED_CHEMIST_COST = 1000;

	public const int RETIRED_RANCHER_COST = 750;

	public const int WINEMAKER_COST = 200;

	public const int AQUACULTURE_COST = 400;

	public const int AQUACULTURE_II_COST = 1200;

	private const bool AQUACULTURE_IN_BUILD = true;

	public const int WATER_TRADER_COST = 300;

	public const int MARKETPLACE_REQUESTS_COST = 250;

	public const int JACKSON1_COST = 400;

	public const int JACKSON2_COST = 650;

	public const int JACKSON_SPECIAL_STOCK_COST = 1250;

	public const int PLANT_DNA_COST = 1250;

	private const bool PLANT_DNA_IN_BUILD = true;

	public const int PLANT_DNA_DISK_COUNT = 4;

	public const int DOSSIER_UPGRADE_COST = 300;

	public const int VENDING_MACHINE_COST = 1200;

	public const int VENDING_FOUNTAIN_COST = 1200;

	private const bool VENDING_IN_BUILD = true;

	public const int TRASHCAN_UPGRADE_COST = 300;

	public const int RENOVATION1_COST = 500;

	public const int RENOVATION2_COST = 750;

	public const int RENOVATION3_COST = 1000;

	public const int HYPERTECH_SMUGGLER_COST = 2500;

	/// <summary>
	/// Holds the same text that CreateHypertechSmugglerReferral and CreateEndorsement assign to tab
	/// as a literal, so changing it alone does not move those entries.
	/// </summary>
	public const string ADVANCED_TAB = "Advanced";

	public const int ENDORSEMENT1_COST = 2500;

	public const int ENDORSEMENT2_COST = 5000;

	public const int ENDORSEMENT3_COST = 10000;

	/// <summary>
	/// Passed as the format argument to all three endorsement descriptions. It is not added
	/// anywhere in this class.
	/// </summary>
	public const int ENDORSEMENT_BUDGET_BONUS = 25;

	/// <summary>
	/// Landlord grace grows by multiplication and prison grace by addition, so after three
	/// purchases they cost 800 and 550.
	/// </summary>
	public const int GRACE_COST_INCREMENT = 100;

	public const int LANDLORD_GRACE_COST_MULTIPLIER = 2;

	/// <summary>
	/// Used as the cooldownDuration of the evidence removal entry. Landlord grace sets its cooldown
	/// with a literal instead.
	/// </summary>
	public const int EVIDENCE_REMOVAL_COOLDOWN = 14;

	public const int CRIMINAL_NETWORK_COOLDOWN = 3;

	public const int COMMERCIAL_POWER_CHARGE_INCREASE = 100;

	public const int SHOWCASE_CUSTOMER_INCREASE = 1;

	/// <summary>
	/// Added to storeClientData.jacksonInvestment by the JACKSON1 and JACKSON2 actions, so buying
	/// both raises it by 30 in total.
	/// </summary>
	public const int JACKSON_INVESTMENT1_VALUE = 10;

	public const int JACKSON_INVESTMENT2_VALUE = 20;

	/// <summary>
	/// Added once by each of the three renovation actions, so all tiers together raise
	/// baseStoreAttractiveness by 450.
	/// </summary>
	public const int RENOVATION_ATTRACTIVENESS = 150;

	public const int GUN_PERMIT_I_REP = 20;

	public const int GUN_PERMIT_II_REP = 50;

	public const int GUN_PERMIT_III_REP = 80;

	/// <summary>
	/// One of four introduction entries, along with chemist, pharma and miner. Each of their
	/// actions adds a card item to the weighted table and moves a phone client to Introduction.
	/// Every call returns a new object, so changing the returned cost affects only that entry.
	/// </summary>
	public static NetworkUpgrade CreateBrewer()
	{
		return new NetworkUpgrade("BREWER")
		{
			subtitle = "Introduction",
			cost = BREWER_COST,
			state = 1,
			recommended = true
		};
	}

	/// <summary>
	/// Chemist and pharma set lockInDemo. Brewer and miner leave it unset.
	/// </summary>
	public static NetworkUpgrade CreateChemist()
	{
		return new NetworkUpgrade("CHEMIST")
		{
			subtitle = "Introduction",
			cost = CHEMIST_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreatePharma()
	{
		return new NetworkUpgrade("PHARMA")
		{
			subtitle = "Introduction",
			cost = PHARMA_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateMiner()
	{
		return new NetworkUpgrade("MINER")
		{
			subtitle = "Introduction",
			cost = MINER_COST,
			state = 1
		};
	}

	/// <summary>
	/// The nested initializer prerequisite = { introductionId } calls Add on the list the
	/// NetworkUpgrade already holds rather than assigning a new list, so that list must be non-null
	/// after construction. iconKey reuses the introduction id, so BREWER_SHAREHOLDER shows the
	/// BREWER icon and needs BREWER bought first.
	/// </summary>
	private static NetworkUpgrade CreateShareholder(string id, string introductionId, int cost, bool lockInDemo)
	{
		return new NetworkUpgrade(id)
		{
			subtitle = "Introduction",
			cost = cost,
			state = 1,
			lockInDemo = lockInDemo,
			prerequisite = { introductionId },
			iconKey = introductionId
		};
	}

	/// <summary>
	/// The brewer and miner shareholders pass lockInDemo false. The chemist and pharma shareholders
	/// pass true, matching their introductions.
	/// </summary>
	public static NetworkUpgrade CreateBrewerShareholder()
	{
		return CreateShareholder("BREWER_SHAREHOLDER", "BREWER", BREWER_SHAREHOLDER_COST, lockInDemo: false);
	}

	public static NetworkUpgrade CreateMinerShareholder()
	{
		return CreateShareholder("MINER_SHAREHOLDER", "MINER", MINER_SHAREHOLDER_COST, lockInDemo: false);
	}

	public static NetworkUpgrade CreateChemistShareholder()
	{
		return CreateShareholder("CHEMIST_SHAREHOLDER", "CHEMIST", CHEMIST_SHAREHOLDER_COST, lockInDemo: true);
	}

	public static NetworkUpgrade CreatePharmaShareholder()
	{
		return CreateShareholder("PHARMA_SHAREHOLDER", "PHARMA", PHARMA_SHAREHOLDER_COST, lockInDemo: true);
	}

	/// <summary>
	/// The only entry here with state 2 and heldUntilUsed. Its cooldown is the literal 15.
	/// isRepeatable lets it be bought again, and its action then doubles the stored price.
	/// </summary>
	public static NetworkUpgrade CreateLandlordGrace()
	{
		return new NetworkUpgrade("LANDLORD_GRACE")
		{
			subtitle = "Favor",
			cost = LANDLORD_GRACE_COST,
			isRepeatable = true,
			state = 2,
			cooldownDuration = 15,
			heldUntilUsed = true
		};
	}

	/// <summary>
	/// Repeatable like landlord grace, but it sets no cooldown and no hold flag. The method name
	/// differs from its id, SEC_GRACE, which is the id that UnlockActions and the stored entry use.
	/// </summary>
	public static NetworkUpgrade CreatePrisonGrace()
	{
		return new NetworkUpgrade("SEC_GRACE")
		{
			subtitle = "Favor",
			cost = SEC_GRACE_COST,
			isRepeatable = true,
			state = 1
		};
	}

	/// <summary>
	/// The upgrade id is INSPECTION_INFORMANT, but its action unlocks the service with the id
	/// SEC_INFORMANT, so renaming one does not rename the other.
	/// </summary>
	public static NetworkUpgrade CreateInspectionInformation()
	{
		return new NetworkUpgrade("INSPECTION_INFORMANT")
		{
			subtitle = "Informant",
			cost = INSPECTION_INFORMANT_COST,
			state = 1
		};
	}

	/// <summary>
	/// Base fixer tier. Its action unlocks the WILD_FIXER service. Tiers 2 and 3 link to it through
	/// prerequisite and supply their own localized text.
	/// </summary>
	public static NetworkUpgrade CreateFixer()
	{
		return new NetworkUpgrade("WILD_FIXER")
		{
			subtitle = "Informant",
			cost = WILD_FIXER_COST,
			state = 1
		};
	}

	/// <summary>
	/// The title and description providers are lambdas, so LocHelper runs each time the text is
	/// requested, not when the entry is built.
	/// </summary>
	public static NetworkUpgrade CreateFixer2()
	{
		return new NetworkUpgrade("WILD_FIXER2")
		{
			subtitle = "Informant",
			cost = WILD_FIXER2_COST,
			state = 1,
			prerequisite = { "WILD_FIXER" },
			titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER2_title"),
			descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER2_desc")
		};
	}

	public static NetworkUpgrade CreateFixer3()
	{
		return new NetworkUpgrade("WILD_FIXER3")
		{
			subtitle = "Informant",
			cost = WILD_FIXER3_COST,
			state = 1,
			prerequisite = { "WILD_FIXER2" },
			titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER3_title"),
			descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_WILD_FIXER3_desc")
		};
	}

	/// <summary>
	/// The cooldown comes from EVIDENCE_REMOVAL_COOLDOWN. Its action raises the stored price by 100
	/// on each purchase: 500, then 600, then 700.
	/// </summary>
	public static NetworkUpgrade CreateEvidenceRemoval()
	{
		return new NetworkUpgrade("EVIDENCE_REMOVAL")
		{
			subtitle = "Informant",
			cost = EVIDENCE_REMOVAL_COST,
			cooldownDuration = EVIDENCE_REMOVAL_COOLDOWN,
			state = 1
		};
	}

	/// <summary>
	/// Buy and sell referrals each unlock the store service that has the same id as the upgrade.
	/// </summary>
	public static NetworkUpgrade CreateBuyReferal()
	{
		return new NetworkUpgrade("BUY_REFERAL")
		{
			subtitle = "Referral",
			recommended = true,
			cost = BUY_REFERAL_COST,
			state = 1
		};
	}

	public static NetworkUpgrade CreateSellReferal()
	{
		return new NetworkUpgrade("SELL_REFERAL")
		{
			subtitle = "Referral",
			cost = SELL_REFERAL_COST,
			state = 1
		};
	}

	/// <summary>
	/// The id is spelled CRIMINEL_NETWORK here, in its cost constant, in its action and in the
	/// service lookup. Any new lookup must use that exact spelling.
	/// </summary>
	public static NetworkUpgrade CreateCriminelNetwork()
	{
		return new NetworkUpgrade("CRIMINEL_NETWORK")
		{
			subtitle = "Referral",
			cost = CRIMINEL_NETWORK_COST,
			state = 1,
			lockInDemo = true
		};
	}

	/// <summary>
	/// Base tier. Its action sets the power service cost to zero. Tiers 2 and 3 add the converter
	/// discount text through their providers.
	/// </summary>
	public static NetworkUpgrade CreatePowerHijack()
	{
		return new NetworkUpgrade("POWER_HIJACK")
		{
			subtitle = "Service",
			cost = POWER_HIJACK_COST,
			state = 1
		};
	}

	/// <summary>
	/// Passes a default title and description along with POWER_HIJACK2_CONVERTER_DISCOUNT, so {0}
	/// becomes 25 and the text reads "cost 25% less to run".
	/// </summary>
	public static NetworkUpgrade CreatePowerHijack2()
	{
		return new NetworkUpgrade("POWER_HIJACK2")
		{
			subtitle = "Service",
			cost = POWER_HIJACK2_COST,
			state = 1,
			prerequisite = { "POWER_HIJACK" },
			titleProvider = () => LocHelper.GetLocalizedOrDefault("NetworkUpgrade", "network_POWER_HIJACK2_title", "Power Line Hijack II"),
			descriptionProvider = () => LocHelper.GetLocalizedOrDefault("NetworkUpgrade", "network_POWER_HIJACK2_desc", "Wild's crew splices a bigger solar array into your line. It now carries part of your Current Converters' load: they cost {0}% less to run.", POWER_HIJACK2_CONVERTER_DISCOUNT)
		};
	}

	/// <summary>
	/// Same pattern as tier II, with POWER_HIJACK3_CONVERTER_DISCOUNT, so {0} becomes 50.
	/// </summary>
	public static NetworkUpgrade CreatePowerHijack3()
	{
		return new NetworkUpgrade("POWER_HIJACK3")
		{
			subtitle = "Service",
			cost = POWER_HIJACK3_COST,
			state = 1,
			prerequisite = { "POWER_HIJACK2" },
			titleProvider = () => LocHelper.GetLocalizedOrDefault("NetworkUpgrade", "network_POWER_HIJACK3_title", "Power Line Hijack III"),
			descriptionProvider = () => LocHelper.GetLocalizedOrDefault("NetworkUpgrade", "network_POWER_HIJACK3_desc", "Wild's crew taps a whole rooftop of panels for you. Your Current Converters now cost {0}% less to run in total.", POWER_HIJACK3_CONVERTER_DISCOUNT)
		};
	}

	/// <summary>
	/// Its entry in UnlockActions has an empty body, so buying it changes nothing through this
	/// class.
	/// </summary>
	public static NetworkUpgrade CreateCommercialPower()
	{
		return new NetworkUpgrade("COMMERCIAL_POWER")
		{
			subtitle = "Service",
			cost = COMMERCIAL_POWER_COST,
			state = 1
		};
	}

	public static NetworkUpgrade CreateShowcaseI()
	{
		return new NetworkUpgrade("SHOWCASE_I")
		{
			subtitle = "Store",
			cost = SHOWCASE_I_COST,
			state = 1,
			recommended = true
		};
	}

	public static NetworkUpgrade CreateShowcaseII()
	{
		return new NetworkUpgrade("SHOWCASE_II")
		{
			subtitle = "Store",
			cost = SHOWCASE_II_COST,
			state = 1,
			prerequisite = { "SHOWCASE_I" },
			lockInDemo = true
		};
	}

	/// <summary>
	/// Requires WATER_TRADER, and RUSTWATER_TAP requires this entry. Both actions write to the same
	/// faucet, so the later purchase replaces the earlier short description.
	/// </summary>
	public static NetworkUpgrade CreateGutterflowTap()
	{
		return new NetworkUpgrade("GUTTERFLOW_TAP")
		{
			subtitle = "Water",
			cost = GUTTERFLOW_TAP_COST,
			state = 1,
			prerequisite = { "WATER_TRADER" },
			lockInDemo = false
		};
	}

	public static NetworkUpgrade CreateRustwaterTap()
	{
		return new NetworkUpgrade("RUSTWATER_TAP")
		{
			subtitle = "Water",
			cost = RUSTWATER_TAP_COST,
			state = 1,
			prerequisite = { "GUTTERFLOW_TAP" },
			lockInDemo = false
		};
	}

	/// <summary>
	/// The only entry here marked hidden. Its action queues two clients instead of granting items.
	/// </summary>
	public static NetworkUpgrade CreateRuinedMachineUnlock()
	{
		return new NetworkUpgrade("RUINED_MACHINE_UNLOCK")
		{
			subtitle = "Referral",
			cost = RUINED_MACHINE_UNLOCK_COST,
			state = 1,
			lockInDemo = true,
			hidden = true
		};
	}

	/// <summary>
	/// Roots the hydroponic chain: PLANT_DNA lists RETIRED_FARMER as its prerequisite.
	/// </summary>
	public static NetworkUpgrade CreateRetiredFarmerUnlock()
	{
		return new NetworkUpgrade("RETIRED_FARMER")
		{
			subtitle = "Hydroponic",
			cost = RETIRED_FARMER_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateRetiredGunsmithUnlock()
	{
		return new NetworkUpgrade("RETIRED_GUNSMITH")
		{
			subtitle = "Gunsmith",
			cost = RETIRED_GUNSMITH_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateGunPermitI()
	{
		return new NetworkUpgrade("GUN_PERMIT_I")
		{
			subtitle = "Gunsmith",
			cost = GUN_PERMIT_I_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateGunPermitII()
	{
		return new NetworkUpgrade("GUN_PERMIT_II")
		{
			subtitle = "Gunsmith",
			cost = GUN_PERMIT_II_COST,
			state = 1,
			prerequisite = { "GUN_PERMIT_I" },
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateGunPermitIII()
	{
		return new NetworkUpgrade("GUN_PERMIT_III")
		{
			subtitle = "Gunsmith",
			cost = GUN_PERMIT_III_COST,
			state = 1,
			prerequisite = { "GUN_PERMIT_II" },
			lockInDemo = true
		};
	}

	/// <summary>
	/// The retired chemist is locked in demo. The retired rancher, defined next under the same
	/// subtitle, is not.
	/// </summary>
	public static NetworkUpgrade CreateRetiredChemistUnlock()
	{
		return new NetworkUpgrade("RETIRED_CHEMIST")
		{
			subtitle = "Referral",
			cost = RETIRED_CHEMIST_COST,
			state = 1,
			lockInDemo = true
		};
	}

	public static NetworkUpgrade CreateRetiredRancherUnlock()
	{
		return new NetworkUpgrade("RETIRED_RANCHER")
		{
			subtitle = "Referral",
			cost = RETIRED_RANCHER_COST,
			state = 1,
			lockInDemo = false
		};
	}

	/// <summary>
	/// Has no prerequisite and is itself the prerequisite of both GUTTERFLOW_TAP and AQUACULTURE,
	/// so it starts two chains.
	/// </summary>
	public static NetworkUpgrade CreateWaterTraderUnlock()
	{
		return new NetworkUpgrade("WATER_TRADER")
		{
			subtitle = "Water",
			cost = WATER_TRADER_COST,
			state = 1,
			lockInDemo = false,
			recommended = true
		};
	}

	/// <summary>
	/// Requires RETIRED_FARMER. Its action grants a DNA manipulator, four plant DNA disks and a
	/// gene scanner.
	/// </summary>
	public static NetworkUpgrade CreatePlantDnaUnlock()
	{
		return new NetworkUpgrade("PLANT_DNA")
		{
			prerequisite = { "RETIRED_FARMER" },
			subtitle = "Hydroponic",
			cost = PLANT_DNA_COST,
			state = 1,
			lockInDemo = false
		};
	}

	/// <summary>
	/// The dossier and trashcan actions each forward to a single EmporiumEntry upgrade method.
	/// </summary>
	public static NetworkUpgrade CreateDossierUpgrade()
	{
		return new NetworkUpgrade("DOSSIER_UPGRADE")
		{
			subtitle = "Store",
			cost = DOSSIER_UPGRADE_COST,
			state = 1
		};
	}

	public static NetworkUpgrade CreateTrashcanUpgrade()
	{
		return new NetworkUpgrade("TRASHCAN_UPGRADE")
		{
			subtitle = "Store",
			cost = TRASHCAN_UPGRADE_COST,
			state = 1
		};
	}

	/// <summary>
	/// The vending machine and fountain actions check a PlayerStore flag first, so their helpers
	/// are called only while the matching flag is false.
	/// </summary>
	public static NetworkUpgrade CreateVendingMachineUpgrade()
	{
		return new NetworkUpgrade("VENDING_MACHINE")
		{
			subtitle = "Store",
			cost = VENDING_MACHINE_COST,
			state = 1,
			lockInDemo = false
		};
	}

	public static NetworkUpgrade CreateVendingFountainUpgrade()
	{
		return new NetworkUpgrade("VENDING_FOUNTAIN")
		{
			subtitle = "Store",
			cost = VENDING_FOUNTAIN_COST,
			state = 1,
			lockInDemo = false
		};
	}

	/// <summary>
	/// Defined before AQUACULTURE, but the prerequisite is matched by id string, so the order in
	/// which the factories appear does not matter.
	/// </summary>
	public static NetworkUpgrade CreateAquacultureIIUnlock()
	{
		return new NetworkUpgrade("AQUACULTURE_II")
		{
			prerequisite = { "AQUACULTURE" },
			subtitle = "Aquaculture",
			cost = AQUACULTURE_II_COST,
			state = 1,
			lockInDemo = false
		};
	}

	public static NetworkUpgrade CreateAquacultureUnlock()
	{
		return new NetworkUpgrade("AQUACULTURE")
		{
			prerequisite = { "WATER_TRADER" },
			subtitle = "Aquaculture",
			cost = AQUACULTURE_COST,
			state = 1,
			lockInDemo = false,
			recommended = true
		};
	}

	/// <summary>
	/// Has no prerequisite and is recommended. Its action only grants a starter kit of wine items.
	/// </summary>
	public static NetworkUpgrade CreateWinemakerUnlock()
	{
		return new NetworkUpgrade("WINEMAKER")
		{
			subtitle = "Referral",
			cost = WINEMAKER_COST,
			state = 1,
			recommended = true
		};
	}

	/// <summary>
	/// Locked in demo. Its action switches on the PC screen and starts the request system.
	/// </summary>
	public static NetworkUpgrade CreateMarketplaceRequestsUnlock()
	{
		return new NetworkUpgrade("MARKETPLACE_REQUESTS")
		{
			subtitle = "Service",
			cost = MARKETPLACE_REQUESTS_COST,
			state = 1,
			lockInDemo = true
		};
	}

	/// <summary>
	/// First step of the chain JACKSON1 to JACKSON2 to JACKSON_SPECIAL_STOCK. Each of the first two
	/// adds to the same investment counter.
	/// </summary>
	public static NetworkUpgrade CreateJacksonInvestment1()
	{
		return new NetworkUpgrade("JACKSON1")
		{
			subtitle = "Supplier",
			cost = JACKSON1_COST,
			state = 1
		};
	}

	/// <summary>
	/// Borrows the JACKSON2 icon through iconKey and requires JACKSON2. Its action raises an
	/// afterhours event instead of changing the investment.
	/// </summary>
	public static NetworkUpgrade CreateJacksonSpecialStock()
	{
		return new NetworkUpgrade("JACKSON_SPECIAL_STOCK")
		{
			subtitle = "Supplier",
			cost = JACKSON_SPECIAL_STOCK_COST,
			state = 1,
			prerequisite = { "JACKSON2" },
			lockInDemo = true,
			iconKey = "JACKSON2"
		};
	}

	public static NetworkUpgrade CreateJacksonInvestment2()
	{
		return new NetworkUpgrade("JACKSON2")
		{
			subtitle = "Supplier",
			cost = JACKSON2_COST,
			state = 1,
			prerequisite = { "JACKSON1" },
			lockInDemo = true
		};
	}

	/// <summary>
	/// Three renovation tiers chained by prerequisite. Only tier III is locked in demo. Each tier's
	/// action adds RENOVATION_ATTRACTIVENESS.
	/// </summary>
	public static NetworkUpgrade CreateRenovation1()
	{
		return new NetworkUpgrade("RENOVATION1")
		{
			subtitle = "Store",
			cost = RENOVATION1_COST,
			state = 1
		};
	}

	public static NetworkUpgrade CreateRenovation2()
	{
		return new NetworkUpgrade("RENOVATION2")
		{
			subtitle = "Store",
			cost = RENOVATION2_COST,
			state = 1,
			prerequisite = { "RENOVATION1" }
		};
	}

	public static NetworkUpgrade CreateRenovation3()
	{
		return new NetworkUpgrade("RENOVATION3")
		{
			subtitle = "Store",
			cost = RENOVATION3_COST,
			state = 1,
			prerequisite = { "RENOVATION2" },
			lockInDemo = true
		};
	}

	/// <summary>
	/// Placed on the Advanced tab with localized providers. Its action checks for a null service
	/// before setting the service's fields.
	/// </summary>
	public static NetworkUpgrade CreateHypertechSmugglerReferral()
	{
		return new NetworkUpgrade("HYPERTECH_SMUGGLER")
		{
			subtitle = "Referral",
			cost = HYPERTECH_SMUGGLER_COST,
			state = 1,
			lockInDemo = true,
			tab = "Advanced",
			recommended = true,
			titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_HYPERTECH_SMUGGLER_title"),
			descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_HYPERTECH_SMUGGLER_desc")
		};
	}

	/// <summary>
	/// Built by CreateEndorsement with a null prerequisite, so it has none. The providers are set
	/// after construction, and each description receives ENDORSEMENT_BUDGET_BONUS, 25, as its
	/// format argument.
	/// </summary>
	public static NetworkUpgrade CreateEndorsement1()
	{
		NetworkUpgrade networkUpgrade = CreateEndorsement("ENDORSEMENT1", ENDORSEMENT1_COST, null);
		networkUpgrade.titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT1_title");
		networkUpgrade.descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT1_desc", ENDORSEMENT_BUDGET_BONUS);
		return networkUpgrade;
	}

	/// <summary>
	/// Requires ENDORSEMENT1, and ENDORSEMENT3 in turn requires ENDORSEMENT2.
	/// </summary>
	public static NetworkUpgrade CreateEndorsement2()
	{
		NetworkUpgrade networkUpgrade = CreateEndorsement("ENDORSEMENT2", ENDORSEMENT2_COST, "ENDORSEMENT1");
		networkUpgrade.titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT2_title");
		networkUpgrade.descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT2_desc", ENDORSEMENT_BUDGET_BONUS);
		return networkUpgrade;
	}

	public static NetworkUpgrade CreateEndorsement3()
	{
		NetworkUpgrade networkUpgrade = CreateEndorsement("ENDORSEMENT3", ENDORSEMENT3_COST, "ENDORSEMENT2");
		networkUpgrade.titleProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT3_title");
		networkUpgrade.descriptionProvider = () => LocHelper.GetLocalizedNetworkUpgrade("network_ENDORSEMENT3_desc", ENDORSEMENT_BUDGET_BONUS);
		return networkUpgrade;
	}

	/// <summary>
	/// Shared endorsement builder that sets each field in turn. A null prerequisite is skipped, so
	/// the first tier keeps an empty prerequisite list, while a non-null id is added as its only
	/// prerequisite.
	/// </summary>
	private static NetworkUpgrade CreateEndorsement(string id, int cost, string prerequisite)
	{
		NetworkUpgrade networkUpgrade = new NetworkUpgrade(id);
		networkUpgrade.subtitle = "Endorsement";
		networkUpgrade.cost = cost;
		networkUpgrade.state = 1;
		networkUpgrade.tab = "Advanced";
		if (prerequisite != null)
		{
			networkUpgrade.prerequisite.Add(prerequisite);
		}
		return networkUpgrade;
	}

	/// <summary>
	/// Actions keyed by upgrade id. Ids without an entry, such as the shareholders, WILD_FIXER2,
	/// POWER_HIJACK2, GUN_PERMIT_II and the endorsements, make the indexer throw
	/// KeyNotFoundException, while TryGetValue returns false for them. Each entry uses
	/// Dictionary.Add, so a duplicate key throws while the class is first initialized.
	/// </summary>
	public static Dictionary<string, System.Action> UnlockActions = new Dictionary<string, System.Action>
	{
		{
			"BREWER",
			delegate
			{
				// Adds the card item to the weighted table, then moves the brewer phone client to
				// Introduction. Chemist, pharma and miner repeat this with their own card ids and
				// phone clients.
				PlayerStore.Instance.AddDirectToWeightedTable(DirectoryMaster.Item("card_brewer"));
				StorePhoneClient.GetBrewerPhoneClient().phoneState = StorePhoneClient.PhoneState.Introduction;
			}
		},
		{
			"CHEMIST",
			delegate
			{
				PlayerStore.Instance.AddDirectToWeightedTable(DirectoryMaster.Item("card_chem"));
				StorePhoneClient.GetChemPhoneClient().phoneState = StorePhoneClient.PhoneState.Introduction;
			}
		},
		{
			"PHARMA",
			delegate
			{
				PlayerStore.Instance.AddDirectToWeightedTable(DirectoryMaster.Item("card_pharma"));
				StorePhoneClient.GetPharmaPhoneClient().phoneState = StorePhoneClient.PhoneState.Introduction;
			}
		},
		{
			"MINER",
			delegate
			{
				PlayerStore.Instance.AddDirectToWeightedTable(DirectoryMaster.Item("card_mining"));
				StorePhoneClient.GetMiningPhoneClient().phoneState = StorePhoneClient.PhoneState.Introduction;
			}
		},
		{
			"LANDLORD_GRACE",
			delegate
			{
				// Each purchase doubles the price stored in the player's store entry, not the
				// factory value: 100, then 200, then 400.
				PlayerStore.Instance.networkUpgrade["LANDLORD_GRACE"].cost *= LANDLORD_GRACE_COST_MULTIPLIER;
			}
		},
		{
			"SEC_GRACE",
			delegate
			{
				// Each purchase adds GRACE_COST_INCREMENT to the stored price: 250, then 350, then 450.
				PlayerStore.Instance.networkUpgrade["SEC_GRACE"].cost += GRACE_COST_INCREMENT;
			}
		},
		{
			"INSPECTION_INFORMANT",
			delegate
			{
				// Writes unlocked on the service found for SEC_INFORMANT, not on a service named
				// after the upgrade id. The lookup's result is used without a null check.
				StoreService.FindServiceByID("SEC_INFORMANT").unlocked = true;
			}
		},
		{
			"WILD_FIXER",
			delegate
			{
				StoreService.FindServiceByID("WILD_FIXER").unlocked = true;
			}
		},
		{
			"EVIDENCE_REMOVAL",
			delegate
			{
				// Sets the evidence level to zero and the flag state to Clean, then raises the
				// stored price by 100, which the next purchase pays.
				PlayerStore.Instance.secData.evidenceLevel = 0;
				PlayerStore.Instance.secData.state = (int)SecData.FlagState.Clean;
				PlayerStore.Instance.networkUpgrade["EVIDENCE_REMOVAL"].cost += 100;
			}
		},
		{
			"BUY_REFERAL",
			delegate
			{
				StoreService.FindServiceByID("BUY_REFERAL").unlocked = true;
			}
		},
		{
			"SELL_REFERAL",
			delegate
			{
				StoreService.FindServiceByID("SELL_REFERAL").unlocked = true;
			}
		},
		{
			"CRIMINEL_NETWORK",
			delegate
			{
				StoreService.FindServiceByID("CRIMINEL_NETWORK").unlocked = true;
			}
		},
		{
			"POWER_HIJACK",
			delegate
			{
				// The power service cost is set to zero before UpdatePowerState and LoadPower run,
				// so both work from the new price.
				StoreService.FindServiceByID("POWER_SERVICE").cost = 0;
				PlayerStore.Instance.UpdatePowerState();
				PlayerStore.Instance.LoadPower();
			}
		},
		{
			"COMMERCIAL_POWER",
			delegate
			{
			}
		},
		{
			"SHOWCASE_I",
			delegate
			{
				// Forwards to EmporiumEntry, which holds the display case state.
				EmporiumEntry.Instance.UpgradeDisplayCaseI();
			}
		},
		{
			"SHOWCASE_II",
			delegate
			{
				EmporiumEntry.Instance.UpgradeDisplayCaseII();
			}
		},
		{
			"GUTTERFLOW_TAP",
			delegate
			{
				// Sets the faucet's short description, removes the tag that disables its tooltip,
				// then applies the faucet state with true. RUSTWATER_TAP repeats these steps on
				// the same faucet with its own text.
				EmporiumEntry.Instance.faucet.shortDescription = LocHelper.GetLocalizedMechanic("mech_gutterflow_tap");
				EmporiumEntry.Instance.faucet.DisableTag("IS_TOOLTIP_DISABLED_TAG");
				EmporiumEntry.Instance.ApplyFaucetState(true);
			}
		},
		{
			"RUSTWATER_TAP",
			delegate
			{
				EmporiumEntry.Instance.faucet.shortDescription = LocHelper.GetLocalizedMechanic("mech_rustwater_tap");
				EmporiumEntry.Instance.faucet.DisableTag("IS_TOOLTIP_DISABLED_TAG");
				EmporiumEntry.Instance.ApplyFaucetState(true);
			}
		},
		{
			"RUINED_MACHINE_UNLOCK",
			delegate
			{
				// Queues two future clients with the count 1 each. No items are granted.
				PlayerStore.Instance.QueueFuturClient("retired_junker_intro", 1);
				PlayerStore.Instance.QueueFuturClient("machine_scrapper", 1);
			}
		},
		{
			"RETIRED_FARMER",
			delegate
			{
				// Queues the farmer client, then fills the back inventory with a starter kit: an
				// old hydroponic unit, a guide, two fillerweed seeds, three nutrifruit seeds, two
				// nutrient tablets and two small water rations. Each DirectoryMaster.Item call
				// builds a separate item, and the result of each EmporiumTryAdd is not checked.
				PlayerStore.Instance.QueueFuturClient("retired_farmer", 1);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateOldHydroponic1());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("hydroponic_guide"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("fillerweed_seed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("fillerweed_seed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("nutrifruit_seed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("nutrifruit_seed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("nutrifruit_seed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("nutrient_tablet"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("nutrient_tablet"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_ration_small"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_ration_small"));
			}
		},
		{
			"RETIRED_RANCHER",
			delegate
			{
				PlayerStore.Instance.QueueFuturClient("retired_rancher", 1);
				// Grants a cage with a dispenser, six rats as three male and female pairs built
				// with the arguments 5, 3 and 1, three tools, six small nutrifruit and three
				// processed meat.
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, AnimalCage.SpawnCageWithDispenser());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("MALE", 5, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("FEMALE", 5, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("MALE", 3, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("FEMALE", 3, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("MALE", 1, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateRat("FEMALE", 1, defaultStats: true));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("kitchen_cleaver"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("labeler_blue"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("marking_pen"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateNutrifruitSmall());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("processed_meat"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("processed_meat"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("processed_meat"));
			}
		},
		{
			"GUN_PERMIT_I",
			delegate
			{
				// Adds a firearm sign and calls Shotgun.ReturnIfLost. Tier III adds a heavy
				// firearm sign, and tier II has no action here.
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("sign_firearm"));
				Shotgun.ReturnIfLost();
			}
		},
		{
			"GUN_PERMIT_III",
			delegate
			{
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("sign_firearm_heavy"));
			}
		},
		{
			"RETIRED_GUNSMITH",
			delegate
			{
				// Queues the gunsmith client, then grants gun parts, accessories, a screwdriver, a
				// loaded printer, a shabby pistol chip and two printer plastics.
				PlayerStore.Instance.QueueFuturClient("retired_gunsmith", 1);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("silencer"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("rds"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("mag_22"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("mag_22"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("mag_22_high"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("laser_toy"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("silencer_makeshift"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("laser"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("internal_springs_improved"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("gun_part"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("screwdriver"));
				// The printer is marked shabby, and an energy credit of 100 is placed inside it
				// with TryAcceptAll before it is added, so it arrives already holding the credit.
				GameItem gameItem = ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreatePrinter());
				GraphUtils.TryAcceptAll(gameItem, PreBuiltItemHelper.EnergyCredit(100));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, gameItem);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("printer_chip_pistol")));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("printer_plastic"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("printer_plastic"));
			}
		},
		{
			"RETIRED_CHEMIST",
			delegate
			{
				// Queues the chemist client, then grants a guide, six pieces of equipment marked
				// shabby (the evaporator built with 40), measuring tools and basic supplies.
				PlayerStore.Instance.QueueFuturClient("retired_chemist", 1);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("chemistry_guide"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("chem_scanner")));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("blender")));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("heating_plate")));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(PreBuiltItemHelper.CreateEvaporator(40)));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemFeatureHelper.SetShabby(DirectoryMaster.Item("chem_finisher")));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("1ml_dropper"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("5ml_dropper"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("25ml_cylinder"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("100ml_cylinder"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("bottled_water"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("bottled_water"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("common_chemical"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("coffee_bean"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_pitcher"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("kotton_fabric"));
			}
		},
		{
			"WATER_TRADER",
			delegate
			{
				// Queues two story clients, then grants a water kit with a guide, full test strip
				// and tablet boxes, a pitcher, a filter and a sign.
				PlayerStore.Instance.QueueFuturClient("storyWaterVendor", 1);
				PlayerStore.Instance.QueueFuturClient("story_water_buyer", 1);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_guide"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.FullWaterTestStripBox());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.FullWaterPurificationTabletBox());
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_pitcher"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_filter"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("sign_water"));
				GameItem item = DirectoryMaster.Item("portable_water_purifier");
				// The purifier's durability is set to 75 before it is added, so it starts partly
				// worn.
				DurabilityHelper.SetCurrentDurability(item, 75);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, item);
			}
		},
		{
			"MARKETPLACE_REQUESTS",
			delegate
			{
				// The unlock day comes from the station's day counter at purchase time.
				// GeorgioToiletPaper is activated before the upper and lower request levels are
				// handled.
				StoreUIManager.Instance.pcScreenObject.SetActive(value: true);
				PlayerStore.Instance.marketplaceUnlockedDay = StoreStation.Instance.dayCounter;
				StoreRequest.ActivateRequest(StoreRequestList.GeorgioToiletPaper());
				StoreRequest.HandleUpperLevelRequest();
				StoreRequest.HandleLowerLevelRequest();
				StorePoster.LoadStorePoster();
			}
		},
		{
			"JACKSON1",
			delegate
			{
				// Adds 10. JACKSON2 adds 20 more, so the counter rises by 30 once both are bought.
				PlayerStore.Instance.storeClientData.jacksonInvestment += JACKSON_INVESTMENT1_VALUE;
			}
		},
		{
			"JACKSON2",
			delegate
			{
				PlayerStore.Instance.storeClientData.jacksonInvestment += JACKSON_INVESTMENT2_VALUE;
			}
		},
		{
			"JACKSON_SPECIAL_STOCK",
			delegate
			{
				// This action raises the afterhours event and nothing else.
				VanillaAfterhourEvents.OnSpecialStockUnlocked();
			}
		},
		{
			"RENOVATION1",
			delegate
			{
				// All three renovation actions add the same 150, taking base attractiveness up by
				// 150, then 300, then 450.
				PlayerStore.Instance.baseStoreAttractiveness += RENOVATION_ATTRACTIVENESS;
			}
		},
		{
			"RENOVATION2",
			delegate
			{
				PlayerStore.Instance.baseStoreAttractiveness += RENOVATION_ATTRACTIVENESS;
			}
		},
		{
			"RENOVATION3",
			delegate
			{
				PlayerStore.Instance.baseStoreAttractiveness += RENOVATION_ATTRACTIVENESS;
			}
		},
		{
			"AQUACULTURE_II",
			delegate
			{
				// Spawns one eel for each of MALE and FEMALE with the argument 0. A null spawn is
				// skipped, so only fish that were created get unitValue 100 and go to the back
				// inventory. If both spawns fail, the purchase grants nothing.
				string[] array = new string[2] { "MALE", "FEMALE" };
				foreach (string wearVariantDescriptor in array)
				{
					GameItem gameItem3 = AquacultureItems.SpawnFish(FishSpecies.Eel, wearVariantDescriptor, 0);
					if (gameItem3 != null)
					{
						gameItem3.unitValue = 100L;
						GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, gameItem3);
					}
				}
			}
		},
		{
			"AQUACULTURE",
			delegate
			{
				// Queues the aquafarmer client. The ras unit gets its water tank through
				// TryAcceptAll before it is added, and tilapia roe, a 50 energy credit, rust
				// water, two fish feeds, a knife and a pen follow.
				PlayerStore.Instance.QueueFuturClient("retired_aquafarmer", 1);
				GameItem gameItem = ItemSpawner.Spawn("ras");
				GraphUtils.TryAcceptAll(gameItem, ItemSpawner.Spawn("ras_water_tank"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, gameItem);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, AquacultureItems.SpawnFertilizedRoe(FishSpecies.Tilapia));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.EnergyCredit(50));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, WaterPremadeHelper.AccurateRustWater("water_jug"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("industrial_fish_feed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("industrial_fish_feed"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("kitchen_knife"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, ItemSpawner.Spawn("marking_pen"));
			}
		},
		{
			"WINEMAKER",
			delegate
			{
				// Grants three yeasts, three bottles, two wine berries given different conditions
				// through SetBerryCondition with (1, 0) and (-1, 2), a water ration, a magnifier
				// and a book.
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_yeast"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_yeast"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_yeast"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_bottle"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_bottle"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_bottle"));
				GameItem gameItem2 = DirectoryMaster.Item("wine_berry");
				WineHelper.SetBerryCondition(gameItem2, 1, 0);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, gameItem2);
				GameItem gameItem3 = DirectoryMaster.Item("wine_berry");
				WineHelper.SetBerryCondition(gameItem3, -1, 2);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, gameItem3);
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("water_ration"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("magnifier"));
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("wine_book"));
			}
		},
		{
			"DOSSIER_UPGRADE",
			delegate
			{
				EmporiumEntry.Instance.UpgradeDossier();
			}
		},
		{
			"TRASHCAN_UPGRADE",
			delegate
			{
				EmporiumEntry.Instance.UpgradeTrashcan();
			}
		},
		{
			"VENDING_MACHINE",
			delegate
			{
				// The flag check means the helper is called only while the machine is still
				// locked. The fountain action below uses the same guard with its own flag.
				if (!PlayerStore.Instance.isVendingMachineUnlocked)
				{
					VendingMachineHelper.UnlockVendingMachine();
				}
			}
		},
		{
			"VENDING_FOUNTAIN",
			delegate
			{
				if (!PlayerStore.Instance.isVendingFountainUnlocked)
				{
					VendingFountainHelper.UnlockVendingFountain();
				}
			}
		},
		{
			"PLANT_DNA",
			delegate
			{
				// Adds one DNA manipulator, four plant DNA disks through the loop and one gene
				// scanner.
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, PreBuiltItemHelper.CreateDnaManipulator());
				for (int i = 0; i < 4; i++)
				{
					GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("plant_dna_disk"));
				}
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.backInvinvElement, DirectoryMaster.Item("gene_scanner"));
			}
		},
		{
			"HYPERTECH_SMUGGLER",
			delegate
			{
				// When the service exists, it is marked introduced and unlocked, and
				// currentCooldown is set one above totalCooldown, for example 6 when the total is
				// 5. The client is queued even when the service lookup returns null.
				StoreService hypertechSmugglerService = StoreService.GetHypertechSmugglerService();
				if (hypertechSmugglerService != null)
				{
					hypertechSmugglerService.introduced = true;
					hypertechSmugglerService.unlocked = true;
					hypertechSmugglerService.currentCooldown = hypertechSmugglerService.totalCooldown + 1;
				}
				PlayerStore.Instance.QueueFuturClient("hypertech_smuggler", 1);
			}
		}
	};
}
