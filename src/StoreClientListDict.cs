/*
 * Maps string identifiers to parameterless factory methods that build StoreClient objects, so a
 * client can be rebuilt from nothing but its key. CreateStoreClient looks the key up, runs the
 * factory and passes both the new client and the factory delegate to
 * ModSourceHelper.MarkFromFactory; an unknown key is logged and answered with the general
 * scavenger client instead. GetClientDisplayName uses the same lookup only to read a client's
 * displayName and keeps the answer in a private static cache until ClearDisplayNameCache empties
 * it. Both dictionaries are static, so every caller shares them, and both are marked
 * ES3NonSerializable, so Easy Save leaves them out of its data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Used to set StoreClients to have instance variables saved in our save file from ES3
public class StoreClientListDict
{
	/// <summary>
	/// The table is built once, when the class is first used. The collection initializer calls Add
	/// for each pair, so a repeated key throws ArgumentException during static initialization and
	/// leaves the whole class unusable through a TypeInitializationException. Any new entry
	/// therefore needs a key that is not already present. The group comments inside the initializer
	/// only aid reading: order has no effect on lookup. Because the field is public and not
	/// readonly, entries that other code adds or replaces at runtime are seen by both lookup
	/// methods below.
	/// </summary>
	[ES3NonSerializable]
	public static Dictionary<string, Func<StoreClient>> storeClientDict = new Dictionary<string, Func<StoreClient>>
	{
		{"spacerFood", StoreClientList.CreateSpacerClientFood},
		{"upperLowerVisitor", StoreClientList.CreateUpperLowerVisitor},
		{"upperLowerVisitorLuxury", StoreClientList.CreateUpperLowerVisitorLuxury},
		{"ulDiscerningShopper", StoreClientList.CreateDiscerningShopper},
		{"scalper", StoreClientListSpec.CreateScalper},
		{"appraisalBoardPromotion", StoreClientListAppraisal.CreatePromotionOffer},
		{"poisonBuyer", StoreClientList.CreatePoisonBuyer},
		{"spacerFoodVariety", StoreClientList.CreateSpacerClientFoodVariety},
		{"spacerAmenityVariety", StoreClientList.CreateSpacerClientAmenityVariety},
		{"junker", StoreClientList.CreateJunker},
		{"junker2", StoreClientList.CreateJunkerSellOnly},
		{"farmer_standard", StoreClientList.CreateFarmerClientStandard},
		{"scavStamp", StoreClientList.CreateStampSeller},
		{"inventor", StoreClientList.CreateInventor},
		{"merchant", StoreClientList.CreateMerchant},
		{"shadyMerchant", StoreClientList.CreateShadyMerchant},
		{"shadyPharma", StoreClientList.CreateShadyPharmacist},
		{"machine_scrapper", StoreClientList.CreateScrapper},
		{"lowerLevelChemist", StoreClientList.CreateLowerLevelChemist},
		{"miner", StoreClientList.CreateMiner},
		{"scavGeneral", StoreClientList.CreateScavGeneral},
		{"scavCrate", StoreClientList.CreateScavCrate},
		{"scavInspectable", StoreClientList.CreateInsScav},
		{"thief", StoreClientList.CreateThief},
		{"pettyThief", StoreClientList.CreatePettyThief },
		{"foodThief", StoreClientList.CreateFoodThief },
		{"supplier", StoreClientList.CreateSupplier},
		{"supplierIntro", StoreClientList.CreateSupplierIntro},
		{"waterSeller", StoreClientList.CreateWaterSeller},
		{"landlord", StoreClientList.CreateLandlordClient},
		{"scavBlood", StoreClientList.CreateScavBlood},
		{"loan_shark", StoreClientList.CreateLoanSharkIntro},
		{"loan_shark2", StoreClientList.CreateLoanShark2},
		{"loan_shark_collect", StoreClientList.CreateLoanSharkCollect},
		{"mercenaryBuyer", StoreClientList.CreateMercBuyer},
		{"revolutionaryBuyer", StoreClientListRev.CreateRevolutionaryBuyer},
		{"lower_level_gunsmith", StoreClientList.CreateGunsmith},
		{"ll_gun_buyer", StoreClientListGun.CreateLLGunBuyer},
		{"merc_gun_buyer", StoreClientListGun.CreateMercGunBuyer},
		{"ul_gun_buyer", StoreClientListGun.CreateULBuyer},
		{"ll_gun_seller", StoreClientListGun.CreateLLGunSeller},
		{"merc_gun_seller", StoreClientListGun.CreateMercGunSeller},
		{"ul_gun_seller", StoreClientListGun.CreateULGunSeller},
		{"lower_level_rare_merchant", StoreClientList.CreateLowerLevelRareMerchant},
		{"rareLowerLevelChemist", StoreClientList.CreateRareLowerLevelChemist},
		{"secSurplusMerchant", StoreClientList.CreateSecSurplusMerchant},
		{"secRequisitionOfficer", StoreClientList.CreateSecRequisitionOfficer},
		{"cluelessTouristBuyer", StoreClientList.CreateCluelessTouristBuyer},
		{"brokeUpperLevel", StoreClientList.CreateBrokeUpperLevel},
		{"touristWeaponSouvenirBuyer", StoreClientList.CreateTouristWeaponSouvenirBuyer},
		{"touristJunkSouvenirBuyer", StoreClientList.CreateTouristJunkSouvenirBuyer},
		{"foodBankBuyer", StoreClientList.CreateFoodBankBuyer},
		{"criminalBuyerThief", StoreClientList.CreateCriminalBuyerThief},
		{"criminalBuyerMerc", StoreClientList.CreateCriminelMerc},
		{"upperLevelCharity", StoreClientList.CreateUpperLevelCharity},
		{"lotteryRep", StoreClientList.CreateLotteryRep},
		{"inventorStorage", StoreClientList.CreateInventorStorage},




		{"scavAppraisal", StoreClientListAppraisal.CreateAppraisal1},
		{"scavAppraisalRandom", StoreClientListAppraisal.CreateAppraisalRandom},

		//Bartering
		{"addictBarter", StoreClientListBarter.CreateAddict },
		{"addictGeneralBarter", StoreClientListBarter.CreateAddictGeneral},
		{"storyFoodBarter", StoreClientListBarter.CreateBasicFoodBarterTutorial},
		{"addictBarterBlood", StoreClientListBarter.CreateAddictBlood},
		{"scavBarter", StoreClientListBarter.CreateScavBarter},
		{"lowerLevelChemistBarter", StoreClientListBarter.CreateLowerLevelChemistBarter},
		{"normalFoodBarter", StoreClientListBarter.CreateNormalFoodBarter},

		//Event Clients
		{"iceMiner", StoreClientListEvent.CreateIceMiner},
		{"foreman", StoreClientListEvent.CreateForeman},
		{"scavengerHousehold", StoreClientListEvent.CreateScavengerHouseholdClient },
		{"panicBuyer", StoreClientListEvent.CreatePanicBuyerClient },
		{"corporateBuyer", StoreClientListEvent.CreateCorporateBuyerClient },
		{"generic_water_buyer", StoreClientListEvent.CreateGenericWaterBuyer },
		{"foodBuyer", StoreClientListEvent.CreateFoodBuyerClient },
		{"pharmacist", StoreClientListEvent.CreatePharmacistClient },
		{"farmerSeedBuyer", StoreClientListEvent.CreateFarmerSeedClient },
		{"lynching_citizen", StoreClientListEvent.CreateLynchingCitizen },
		{"clinicVolunteer", StoreClientListEvent.CreateClinicVolunteerClient },
		{"lowerLevelCitizenPowerBuying", StoreClientListEvent.CreatePowerEventLLBuyer },
		{"lowerLevelCitizenMaintenanceBuying",  StoreClientListEvent.CreatePowerMaintenanceEventLLBuyer},
		{"upperLevelCitizenPowerBuying", StoreClientListEvent.CreatePowerEventULBuyer },
		{"panickedShopkeeperWeaponBuyer", StoreClientListEvent.CreatePanickedShopkeeperBuyer},

		//Information
		{"shadyCustomerInformation", StoreClientListInformation.CreateShadyCustomer},

		//Minor
		{"stationEngineerMinor", StoreClientListMinor.CreateStationEngineer},
		{"minerMinor",StoreClientListMinor.CreateMinerMinor },
		{"nurseMinor",StoreClientListMinor.CreateNurse1 },
		{"nurseMinor2", StoreClientListMinor.CreateNurse2},
		{"scavWaterMinor", StoreClientListMinor.CreateScavWater},
		{"scavHaul", StoreClientListMinor.CreateScavHaul},
		{"patrolOfficer", StoreClientListMinor.CreatePatrolOfficer},
		{"woundedMan", StoreClientListMinor.CreateWounded},
		{"upperLevelVisitorMinor", StoreClientListMinor.CreateUpperLevelVisitor},
		{"minorMerc", StoreClientListMinor.CreateMinorMerc},
		{"annoyedEngineer", StoreClientListMinor.CreateAnnoyedEngineer},
		{"salvagePilot", StoreClientListMinor.CreateSalvagePilot},
		{"sickLowers", StoreClientListMinor.CreateSickLowers},
		{"lowerLevelElder",  StoreClientListMinor.CreateLowerLevelElder},
		{"OldScav1", StoreClientListMinor.CreateOldScav},
		{"lover", StoreClientListMinor.CreateLover},
		{"farmerMinor", StoreClientListMinor.CreateFarmerMinor},
		{"lotteryWinnerMinor", StoreClientListMinor.CreateLotteryWinner},
		{"peatMinorClient", StoreClientListMinor.CreatePeatClient},
		{"conspiracyMinor", StoreClientListMinor.CreateConspiracyClient},
		{"upperLevelServantHoboParty", StoreClientListMinor.CreateUpperLevelServant},
		{"radioactiveWasteCustomer", StoreClientListMinor.CreateRadioactiveWasteCustomer},

		//Security Clients
		{"securityOfficer", StoreClientListSecurity.CreateSecurityOfficer },
		{"securityOfficerFine", StoreClientListSecurity.CreateSecurityOfficer },
		{"securityOfficerArrest", StoreClientListSecurity.CreateSecurityOfficer },
		{"securityOfficerExecution", StoreClientListSecurity.CreateSecurityOfficer},
		{"securityOfficerRevokePermit", StoreClientListSecurity.CreateRevokePermitOfficer},

		//Specialization
		{"retired_gunsmith", StoreClientListSpec.CreateRetiredGunsmith},
		{"retired_farmer", StoreClientListSpec.CreateRetiredFarmer},
		{"retired_rancher", StoreClientListSpec.CreateRetiredRancher},
		{"retired_aquafarmer", StoreClientListSpec.CreateRetiredAquafarmer},
		{"hypertech_smuggler", StoreClientListSupplier.CreateHypertechSmuggler},
		{"retired_water_merchant", StoreClientListSpec.CreateRetiredWaterMerchant},
		{"retired_junker", StoreClientListSpec.CreateRetiredJunker},
		{"retired_winemaker", StoreClientListSpec.CreateRetiredWinemaker},
		{"retired_junker_intro", StoreClientListSpec.CreateRetiredJunkerIntro},
		{"retired_chemist", StoreClientListSpec.CreateRetiredChemist},

		//Story items
		{ "mentor", StoreClientListStory.CreateMentorClient },
		{ "mentor_event_tip", StoreClientListStory.CreateMentorClientEventTip},
		{ "mentor_visual_inspection", StoreClientListStory.CreateMentorClientVisualInspection},
		{ "mentor_outro", StoreClientListStory.CreateMentorClientOutro},
		{ "mentor_display_case", StoreClientListStory.CreateMentorDisplayCase},
		{ "mentor_display_case_reminder", StoreClientListStory.CreateMentorDisplayCaseReminder},
		{ "mentorAfterhours", StoreClientListStory.CreateMentorAfterhours},
		{ "janitorIntroduction", StoreClientListStory.CreateJanitorIntroduction},
		{ "janitorUEIntroduction", StoreClientListStory.CreateJanitorUndergroundExchangeIntroduction},
		{ "janitorUEIntroductionFence", StoreClientListStory.CreateJanitorUndergroundExchangeIntroductionFence},
		{ "insuranceIntroduction", StoreClientListStory.CreateInsuranceIntroduction},
		{ "wild2", StoreClientListStory.CreateNetworkIntroduction},
		{ "wild_upgrade_reminder", StoreClientListStory.CreateUpgradeReminder },
		{ "wild_network_reminder", StoreClientListStory.CreateNetworkReminder },
		{ "wild_bailout", StoreClientListStory.CreateWildBailout },
		{ "wildMarketplaceIntro", StoreClientListStory.CreateMarketplaceIntro},
		{ "food_scav_story", StoreClientListStory.CreateFoodSellerStory },
		{ "wantedBait", StoreClientListStory.CreateWantedBait},
		{ "wanted_intro", StoreClientListStory.CreateSecWantedIntroduction},
		{ "wanted_intro2", StoreClientListStory.CreateSecWantedIntroduction2},
		{ "food_scav_story2", StoreClientListStory.CreateFoodSellerStory2},
		{ "food_scav_story3", StoreClientListStory.CreateFoodSellerStory3},
		{ "story_scrap_seller", StoreClientListStory.CreateStoryScrapSeller},
		{ "story_cigarette_vendor", StoreClientListStory.CreateStoryCigaretteVendor},
		{ "luckyScavStory", StoreClientListStory.CreateLuckyScavStory},
		{ "appraisalBoardIntro", StoreClientListStory.CreateStoryAppraisalBoard},
		{ "appraisalBoardIntro2", StoreClientListStory.CreateStoryAppraisalBoard2},
		{ "story_cigarette_vendor2", StoreClientListStory.CreateStoryCigaretteVendor2},
		{ "storyWaterVendor", StoreClientListStory.CreateStoryWaterVendor},
		{ "story_water_buyer", StoreClientListStory.CreateStoryWaterBuyer},
		{ "story_water_buyer2", StoreClientListStory.CreateStoryWaterBuyer2},
		{ "spacerFoodStory", StoreClientListStory.CreateFoodBuyerStory},
		{ "offDutyOfficerStoryTreat", StoreClientListStory.CreateOffDutyOfficier},
		{ "spacerFoodStory2", StoreClientListStory.CreateFoodBuyerStory2},
		{ "inventorIntro", StoreClientListStory.CreateInventorIntro},
		{ "inventorModuleIntro",  StoreClientListStory.CreateInventorModuleIntro},
		{ "mentor_sec_record", StoreClientListStory.CreateMentorSecRecord},
		{ "brokenMachineIntro", StoreClientListStory.CreateBrokenMachineIntroduction},
		{ "mentor_bargain", StoreClientListStory.CreateMentorBargainIntro},

		//Supplier
		{"courrierRedImp", StoreClientListSupplier.CreateCourrierBeer},
		{"courrierMining", StoreClientListSupplier.CreateCourrierMining},
		{"courrierChem", StoreClientListSupplier.CreateCourrierChem},
		{"courrierPharma", StoreClientListSupplier.CreateCourrierPharma},
		{"courrierRedImpFree", StoreClientListSupplier.CreateCourrierBeerFree},
		{"courrierMiningFree", StoreClientListSupplier.CreateCourrierMiningFree},
		{"courrierChemFree", StoreClientListSupplier.CreateCourrierChemFree},
		{"courrierPharmaFree",StoreClientListSupplier.CreateCourrierPharmaFree },


		//Tiers
		{"waterScavenger", StoreClientListTier.CreateWaterScavenger},
		{"thirstySpacer",  StoreClientListTier.CreateThirstySpacer},
		{"scavWaterShopper",  StoreClientListTier.CreateHydrationSeeker},
		{"waterSpace2", StoreClientListTier.CreateWaterShopper},
		{"waterStockpiler",  StoreClientListTier.CreateWaterStockPiler},
		{"spacerFoodI", StoreClientListTier.CreateScavFood},
		{"hungrySpacer", StoreClientListTier.CreateHungrySpacer},
		{"spacerChef", StoreClientListTier.CreateSpacerChef},
		{"expeditionSupplier", StoreClientListTier.CreateExpeditionSupplier},
		{"privateChef", StoreClientListTier.CreateUpperPrivateChef},
		{"spacerMedical", StoreClientListTier.CreateInjuredSpacer},
		{"sickChildCaretaker", StoreClientListTier.CreateSickChildCaretaker},
		{"lowLevelDoctor", StoreClientListTier.CreateLowLevelDoctor},
		{"clinicNurse", StoreClientListTier.CreateClinicNurse},
		{"hospitalAdmin", StoreClientListTier.CreateHospitalAdmin},
		{"lowerRepairman", StoreClientListTier.CreateLowerRepairman},
		{"scrap_byer", StoreClientListTier.CreateScrapper},
		{"maintenanceWorker", StoreClientListTier.CreateMaintenanceWorker},
		{"lowerInventor", StoreClientListTier.CreateLowerInventor},
		{"stationEngineer", StoreClientListTier.CreateStationEngineer},
		{"spacerHouseholdItem", StoreClientListTier.CreateSpacerHousehold},
		{"youngSpacerHousehold", StoreClientListTier.CreateYoungSpacer},
		{"familyMother", StoreClientListTier.CreateFamilyMother},
		{"citizenHousehold", StoreClientListTier.CreateCitizen},
		{"upperMaid", StoreClientListTier.CreateUpperMaid},

		//Tier substance
		{"desperateAddict", StoreClientListTierSubstance.CreateDesperateAddict},
		{"wornOutSpacer", StoreClientListTierSubstance.CreateWornOutSpacer},
		{"upperLevelHedonist", StoreClientListTierSubstance.CreateUpperLevelHedonist},

		//Tier weapon
		{"scavenger", StoreClientListTierWeapon.CreateScavenger},
		{"selfDefenseEnthusiast", StoreClientListTierWeapon.CreateSelfDefenseEnthusiast},
		{"privateSecurityContractor", StoreClientListTierWeapon.CreatePrivateSecurityContractor},

		//Wanted
		{"wanted1", StoreClientListWanted.CreateWanted1},
		{"wanted1_return", StoreClientListWanted.CreateWanted1Return},
		{"wanted2", StoreClientListWanted.CreateWanted2},
		{"wanted2_return", StoreClientListWanted.CreateWanted2Return},
		{"sawyerButcherOffer", StoreClientListWanted.CreateSawyerButcherOffer},
		{"wanted3", StoreClientListWanted.CreateWanted3},
		{"wanted4", StoreClientListWanted.CreateWanted4},
		{"wanted4Normal", StoreClientListWanted.CreateWanted4Normal},
		{"wanted5", StoreClientListWanted.CreateWanted5},
		{"wanted5morning", StoreClientListWanted.CreateWanted5Morning},
		{"louBombVisit", StoreClientListWanted.CreateLouBombVisit},
		{"louBoxDrop", StoreClientListWanted.CreateLouBoxDrop},
		{"louBoxCollect", StoreClientListWanted.CreateLouBoxCollect},
		{"louDisguise", StoreClientListWanted.CreateLouDisguise},
		{"louDemandCollect", StoreClientListWanted.CreateLouDemandCollect },
		{"wanted6", StoreClientListWanted.CreateWanted6 },
		{"wanted6_supply", StoreClientListWanted.CreateWanted6Supply},
		{"wanted6_finale", StoreClientListWanted.CreateWanted6Finale},
		{"wanted7", StoreClientListWanted.CreateWanted7},
		{"wanted8", StoreClientListWanted.CreateWanted8},
		{"wanted8_return", StoreClientListWanted.CreateWanted8Return},
		{"wanted8_weekly", StoreClientListWanted.CreateWanted8Weekly},
		{"wanted8_vandal", StoreClientListWanted.CreateWanted8Vandal},
		{"wanted9", StoreClientListWanted.CreateWanted9},

		//Unique
		{"eleanorUncle", StoreClientUniqueList.CreateEleanorUncle},
		{"waterCompany", StoreClientListWater.CreateWaterCompany},

		{"waterSellerScav", StoreClientListWater.CreateWaterSellScav},
		{"waterHishonestSellerScav", StoreClientListWater.CreateDishonestWaterSellScav},
		{"honestBadWaterSeller", StoreClientListWater.CreateHonestWaterSeller},

		{"georgio1", StoreClientUniqueList.CreateGeorgioIntro},
		{"georgio1_1", StoreClientUniqueList.CreateGeorgioIntro2},
		{"georgio_backpack", StoreClientUniqueList.CreateGeorgioBackpack},
		{"georgio_assistance", StoreClientUniqueList.CreateGeorgioAssistance},
		{"georgio2", StoreClientUniqueList.CreateGeorgio2},
		{"georgio3", StoreClientUniqueList.CreateGeorgio3},
		{"georgio_luck_intro", StoreClientUniqueList.CreateGeorgioLuckIntro},
		{"georgio_luck_sale", StoreClientUniqueList.CreateGeorgioLuckSale},
		{"georgio4", StoreClientUniqueList.CreateGeorgio4},
		{"georgioLoan", StoreClientUniqueList.CreateGeorgioLoan},
		{"georgioLoanPayback", StoreClientUniqueList.CreateGeorgioLoanPayback},
		{"georgio_nuclear_waste", StoreClientUniqueList.CreateGeorgioNuclearWaste},

		{"foodieTourist", StoreClientUniqueList.CreateFoodieTourist},
		{"foodieTouristReturning", StoreClientUniqueList.CreateFoodieTouristReturning},
		{"caseEnjoyer", StoreClientUniqueList.CreateCaseEnjoyer},
		{"caseEnjoyerReturning", StoreClientUniqueList.CreateCaseEnjoyerReturning},
		{"evidenceSeller", StoreClientUniqueList.UniqueEvidenceSeller},

		{"landlord_wholesale", StoreClientUniqueList.LandlordWholesale},

		{"officerLunVisit", StoreClientUniqueList.CreateOfficerLunVisit},
		{"officerLunShot", StoreClientUniqueList.CreateOfficerLunShot},
		{"lunCriminel", StoreClientUniqueList.CreateLunCriminel},
		{"officerLunBackOnDuty", StoreClientUniqueList.CreateOfficerLunBackOnDuty},
		{"officerLunSurplus", StoreClientUniqueList.CreateOfficerLunSurplus},
		{"officerLunInspection", StoreClientUniqueList.CreateOfficerLunInspection},


		//Cartel
		{"cartelIntro", StoreClientListCartel.CreateCartelIntro},
		{"cartelSec", StoreClientListCartel.CreateCartelSec},
		{"cartelSecSnitched", StoreClientListCartel.CreateCartelSecSnitched},
		{"CreateCartelIntro", StoreClientListCartel.CreateCartelHandlerCheckin},
		{"cartelHandlerWeekly", StoreClientListCartel.CreateCartelHandlerWeekly},
		{"cartelWoundedSoldier", StoreClientListCartel.CreateCartelWoundedSoldier},
		{"shadyFarmer", StoreClientListCartel.CreateShadyFarmer},
		{"street_dealer", StoreClientListCartel.CreateDealer},

		//Surplus/Shortage clients
		{"food_surplus_client", StoreClientListSurplus.CreateFoodSurplusClient },
		{"material_surplus_client", StoreClientListSurplus.CreateMaterialSurplusClient},
		{"medical_surplus_client", StoreClientListSurplus.CreateMedicalSurplusClient},
		{"substance_surplus_client", StoreClientListSurplus.CreateSubstanceSurplusClient},
		{"weapon_armor_surplus_client", StoreClientListSurplus.CreateWeaponArmorSurplusClient},

		{"food_shortage_client", StoreClientListShortage.CreateFoodShortageClient },
		{"material_shortage_client", StoreClientListShortage.CreateMaterialShortageClient},
		{"medical_shortage_client", StoreClientListShortage.CreateMedicalShortageClient},
		{"substance_shortage_client", StoreClientListShortage.CreateSubstanceShortageClient},
		{"weapon_armor_shortage_client", StoreClientListShortage.CreateWeaponArmorShortageClient},

		//Supplier clients
		{"scavGenericFoodSeller",  StoreClientListSupplier.CreateScavFoodSeller},
		{"scavGenericHouseholdSeller", StoreClientListSupplier.CreateScavHouseholdSeller},
		{"scavGenericMaterialSeller", StoreClientListSupplier.CreateScavMaterialSeller},
		{"scavGenericMedSeller", StoreClientListSupplier.CreateScavMedSeller},
		{"thiefGenericFoodSeller", StoreClientListSupplier.CreateThiefFoodSeller},
		{"thiefGenericHouseholdSeller", StoreClientListSupplier.CreateThiefHouseholdSeller},
		{"thiefGenericMaterialSeller", StoreClientListSupplier.CreateThiefMaterialSeller},
		{"thiefGenericMedSeller", StoreClientListSupplier.CreateThiefMedSeller},
	};

	/// <summary>
	/// Returns a StoreClient for identifier, and this method's own code never returns null: a known
	/// key runs its factory and an unknown key falls back to a default client. A null identifier is
	/// not handled here, and Dictionary.TryGetValue throws ArgumentNullException for it. The return
	/// value does not show whether the lookup hit or fell back; only the logged errors reveal a
	/// fallback, so callers that must know should check storeClientDict.ContainsKey themselves
	/// first.
	/// </summary>
	public static StoreClient CreateStoreClient(string identifier)
	{
		// Lookup is exact and case-sensitive under the default string comparer, so "oldScav1"
		// would miss the "OldScav1" entry and take the fallback branch. Keys that share a factory
		// all succeed and reach the same method: "securityOfficerFine" and "securityOfficerArrest"
		// both call StoreClientListSecurity.CreateSecurityOfficer. The key itself is never passed
		// on, so those keys differ only in which dictionary entry matched.
		if (storeClientDict.TryGetValue(identifier, out var factory))
		{
			// The delegate takes no arguments, so everything the client starts with comes from the
			// chosen factory method. For example, "junker2" runs
			// StoreClientList.CreateJunkerSellOnly rather than the CreateJunker method behind
			// "junker".
			StoreClient createdClient = factory();
			// This passes the delegate, not the identifier, so whatever ModSourceHelper records is
			// tied to the factory method. Keys that share a method hand it delegates for the same
			// method. The call runs before the return, so every client that comes through this
			// branch is already marked when the caller receives it.
			ModSourceHelper.MarkFromFactory(createdClient, factory);
			// This class keeps no reference to the created client; only the caller holds it from
			// here on.
			return createdClient;
		}
		else
		{
			// Two log calls fire for each miss. This one uses Unity rich-text color tags so it
			// stands out in the editor console, but it omits the key; the next one carries the
			// identifier.
			Debug.Log("<color=red>StoreClient with identifier not found In ListDict</color>");
			// The identifier is shown between quotes, so stray spaces or case differences that
			// made the exact lookup miss stay visible in the log.
			Debug.LogError("StoreClient with identifier '" + identifier + "' not found.");
			// An unknown key yields what the "scavGeneral" entry would build. Because the factory
			// method is called directly here rather than through the dictionary, this client skips
			// MarkFromFactory and is not marked the way looked-up clients are.
			return StoreClientList.CreateScavGeneral();
		}
	}

	// Cache for display names to avoid repeated function calls
	[ES3NonSerializable]
	private static Dictionary<string, string> displayNameCache = new Dictionary<string, string>();

	/// <summary>
	/// Returns the displayName for identifier and builds a client only on the first request per
	/// key. Trace: the first call with "junker" misses the cache, finds the factory, runs
	/// CreateJunker, stores that client's displayName under "junker" and returns it. A second call
	/// returns at the cache check without running any factory. Unknown keys are never cached, so
	/// each call for them repeats both lookups, logs again and returns an empty string. A null
	/// identifier throws ArgumentNullException from the first TryGetValue.
	/// </summary>
	public static string GetClientDisplayName(string identifier)
	{
		// Check cache first
		if (displayNameCache.TryGetValue(identifier, out string cachedName))
		{
			// Cached values are returned as they are. If a factory can produce a different
			// displayName from call to call, or the dictionary entry is replaced later, callers
			// keep seeing the first value until ClearDisplayNameCache runs.
			return cachedName;
		}

		// Get display name and cache it
		if (storeClientDict.TryGetValue(identifier, out var factory))
		{
			// A complete client is built only to read one field and is then dropped. Any side
			// effects of the factory still happen here, and unlike in CreateStoreClient, no
			// MarkFromFactory call is made on this object.
			string displayName = factory().displayName;
			// Indexer assignment is used rather than Add, so writing a key that is already present
			// overwrites it instead of throwing.
			displayNameCache[identifier] = displayName;
			// The value returned on a miss is the same string just stored, so the first call and
			// later cached calls give the same result for that key.
			return displayName;
		}
		else
		{
			// Only the error with the identifier is logged here, not the colored console line that
			// CreateStoreClient also writes.
			Debug.LogError("StoreClient with identifier '" + identifier + "' not found.");
			// A miss is signalled by an empty string, not null. Callers can drop the result
			// straight into text, but they must compare against "" to detect an unknown key. The
			// miss is not stored, so fixing the key in storeClientDict later takes effect on the
			// next call.
			return "";
		}

	}
	/// <summary>
	/// Empties the cache, so the next GetClientDisplayName call for each key runs its factory
	/// again. For example, after clearing, a request for "junker" goes back through CreateJunker
	/// and caches whatever displayName that call produces. storeClientDict is left untouched.
	/// </summary>
	public static void ClearDisplayNameCache()
	{
		// All entries are removed at once while the same dictionary instance is kept. Because the
		// field is static, the effect is shared by every caller of GetClientDisplayName.
		displayNameCache.Clear();

	}


}
