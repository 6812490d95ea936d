/*
 * Defines reputation perks as saveable records holding an ID, a threshold, a sign type, an icon
 * name and unlock flags, plus static factories that each build one perk. The localization getters
 * build "rep_perk_<id>_name", "_desc" or "_flavor" keys from perkId. The description getter also
 * passes format arguments from GetDescriptionArguments. Those arguments come from shared fixed
 * arrays for most perks, or are built on each call for the discerning-taste perk, whose value
 * follows current UL reputation. Tuning numbers sit in constants beside the ID strings that the
 * switch, the factories and other classes compare against.
 */
using UnityEngine;

public class StoreReputationPerk
{
	/// <summary>
	/// Marked for Easy Save 3 serialization, like every instance field here, so renaming or
	/// retyping it changes how existing saves load.
	/// </summary>
	[ES3Serializable]
	public string perkId;

	[ES3Serializable]
	public int perkThreshold;

	[ES3Serializable]
	public int perkType;

	[ES3Serializable]
	public bool isUnlocked;

	[ES3Serializable]
	public string iconName;

	[ES3Serializable]
	public bool firstTimeUnlockActionDone;
	
	[ES3Serializable]
	public bool isAlwaysActive;

	/// <summary>
	/// Shared empty argument array returned for perks whose description takes no values, so no
	/// array is allocated on those calls.
	/// </summary>
	private static readonly object[] NoArgs = System.Array.Empty<object>();
	/// <summary>
	/// These arrays are shared by all perks and returned as they are by GetDescriptionArguments, so
	/// no caller may write into them. Their literals repeat the constants below (ArgsLLReferral
	/// holds LL_REFERRAL_CHANCE and LL_REFERRAL_CUSTOMER_COUNT), so a tuning change must be made in
	/// both places for the descriptions to stay correct.
	/// </summary>
	private static readonly object[] ArgsLLReferral = new object[2] { 100, 1 };
	private static readonly object[] ArgsLLTightLips = new object[1] { 0.5f };
	private static readonly object[] ArgsLLPillar = new object[1] { 15 };
	private static readonly object[] ArgsLLPoorReviews = new object[2] { 100, 1 };
	private static readonly object[] ArgsLLTarget = new object[1] { 2 };
	private static readonly object[] ArgsSecWatchlist = new object[1] { 1.2f };
	private static readonly object[] ArgsSecPriority = new object[1] { 1.5f };
	private static readonly object[] ArgsSecReliableVendor = new object[1] { 50 };
	private static readonly object[] ArgsBMHonor = new object[1] { 1.5f };
	private static readonly object[] ArgsULTips = new object[1] { 15 };
	private static readonly object[] ArgsULHouseholdName = new object[2] { 20, 1 };
	private static readonly object[] ArgsULTopReview = new object[1] { 25 };
	/// <summary>
	/// Holds the petition reputation-loss value 2f first and the investigation value 1.5f second,
	/// the same order as the two UL_PETITION constants.
	/// </summary>
	private static readonly object[] ArgsULPetition = new object[2] { 2f, 1.5f };
	private static readonly object[] ArgsCartelReliableChemist = new object[1] { 50 };
	/// <summary>
	/// Tuning values mirrored by the Args arrays above; the public ones can also be read by other
	/// classes.
	/// </summary>
	public const int LL_REFERRAL_CHANCE = 100;
	public const int LL_REFERRAL_CUSTOMER_COUNT = 1;
	private const float LL_TIGHTLIPS_EVIDENCE_MULTIPLIER = 0.5f;
	private const int LL_PILLAR_DISCOUNT = 15;
	public const int LL_POOR_REVIEWS_CHANCE = 100;
	private const int LL_POOR_REVIEWS_CUSTOMER_COUNT = 1;
	public const int LL_TARGET_INSURANCE_MULTIPLIER = 2;
	private const float SEC_WATCHLIST_INVESTIGATION_MULTIPLIER = 1.2f;
	private const float SEC_PRIORITY_INVESTIGATION_MULTIPLIER = 1.5f;
	private const int SEC_RELIABLE_VENDOR_BUDGET_INCREASE = 50;
	private const float BM_HONOR_REPUTATION_LOSS_MULTIPLIER = 1.5f;
	private const int UL_TIPS_BONUS = 15;
	private const int UL_HOUSEHOLD_NAME_CHANCE = 20;
	private const int UL_HOUSEHOLD_NAME_CUSTOMER_COUNT = 1;
	private const int UL_TOP_REVIEW_BUDGET_INCREASE = 25;
	private const float UL_PETITION_REPUTATION_LOSS_MULTIPLIER = 2f;
	private const float UL_PETITION_INVESTIGATION_MULTIPLIER = 1.5f;
	/// <summary>
	/// GetDiscerningTasteChance writes 1 and 5 as literals, and the description passes 5 for the
	/// cooldown, so these three constants and that code must be changed together.
	/// </summary>
	private const int UL_DISCERNING_TASTE_BASE_CHANCE = 1;
	private const int UL_DISCERNING_TASTE_REP_DIVISOR = 5;
	public const int UL_DISCERNING_TASTE_COOLDOWN = 5;
	private const int CARTEL_RELIABLE_CHEMIST_COST_REDUCTION = 50;
	/// <summary>
	/// Perk ID strings. GetDescriptionArguments switches on literal text rather than on these
	/// constants, so changing a value here also needs its case label changed. Some names differ
	/// from their values (SECALARM_IGNORED holds "SEC_ALARM_IGNORED", BM_Distrusted holds
	/// "BM_DISTRUSTED"), so match on the value.
	/// </summary>
	public const string LLREFERAL = "LLREFERAL";
	public const string LLTIPS = "LLTIPS";
	public const string LLRAREGOOD = "LLRAREGOOD";
	public const string LLTIGHTLIPS = "LLTIGHTLIPS";
	public const string LLPILLAR = "LLPILLAR";
	public const string LLPOORREVIEWS = "LLPOORREVIEWS";
	public const string LLDISTRUSTED = "LLDISTRUSTED";
	public const string LLTARGET = "LLTARGET";
	public const string LLLYNCH = "LLLYNCH";
	public const string LLAVOIDED = "LLAVOIDED";
	public const string SECALARM_IGNORED = "SEC_ALARM_IGNORED";
	public const string SEC_WATCHLIST = "SEC_WATCHLIST";
	public const string SEC_PRIORITY = "SEC_PRIORITY";
	public const string SEC_THOROUGH_INSPECTION = "SEC_THOROUGH_INSPECTION";
	public const string SEC_CONTRABAND_TOLERANCE = "SEC_CONTRABAND_TOLERANCE";
	public const string SEC_IMMEDIATE_ARREST = "SEC_IMMEDIATE_ARREST";
	public const string SEC_PROTECTION = "SEC_PROTECTION";
	public const string SEC_SURPLUS = "SEC_SURPLUS";
	public const string SEC_VIP = "SEC_VIP";
	public const string SEC_TRUSTED = "SEC_TRUSTED";
	public const string SEC_REQUISITION = "SEC_REQUISITION";
	public const string SEC_RELIABLE_VENDOR = "SEC_RELIABLE_VENDOR";
	public const string BM_Distrusted = "BM_DISTRUSTED";
	public const string BM_UNINSURABLE = "BM_UNINSURABLE";
	public const string BM_SMALL_TIME_BROKER = "BM_SMALL_TIME_BROKER";
	public const string BM_RELIABLE = "BM_RELIABLE";
	public const string BM_NETWORK = "BM_NETWORK";
	public const string BM_HONOR = "BM_HONOR";
	public const string UL_GOSSIP = "UL_GOSSIP";
	public const string UL_TIPS = "UL_TIPS";
	public const string UL_HOUSEHOLD_NAME = "UL_HOUSEHOLD_NAME";
	public const string UL_TOP_REVIEW = "UL_TOP_REVIEW";
	public const string UL_CHARITY = "UL_CHARITY";
	public const string UL_DISCERNING_TASTE = "UL_DISCERNING_TASTE";
	public const string UL_TOURISTTRAP = "UL_TOURISTTRAP";
	public const string UL_HITMAN = "UL_HITMAN";
	public const string UL_PETITION = "UL_PETITION";
	public const string REV_HIT = "REV_HIT";
	public const string REV_BLACKLISTED = "REV_BLACKLISTED";
	public const string REV_REQUEST = "REV_REQUEST";
	public const string REV_RAID_LOOT = "REV_RAID_LOOT";
	public const string REV_QUARTERMASTER = "REV_QUARTERMASTER";
	public const string REV_FRIEND = "REV_FRIEND";
	public const string CARTEL_RETIRED = "CARTEL_RETIRED";
	public const string CARTEL_INCREASED_STIPEND = "CARTEL_INCREASED_STIPEND";
	public const string CARTEL_RELIABLE_CHEMIST = "CARTEL_RELIABLE_CHEMIST";
	public const string CARTEL_AUTHORIZED_EXIT = "CARTEL_AUTHORIZED_EXIT";

	/// <summary>
	/// Example: perkId "UL_TIPS" looks up "rep_perk_UL_TIPS_name"; the description and flavor
	/// getters use the same prefix with their own suffixes.
	/// </summary>
	public string GetLocalizedPerkName()
	{
		return LocHelper.GetLocalizedRepPerkTable("rep_perk_" + perkId + "_name");
	}

	public string GetLocalizedDescription()
	{
		// Only the description passes format arguments, so the UL_DISCERNING_TASTE text shows the
		// reputation-based chance at the moment of this call.
		return LocHelper.GetLocalizedRepPerkTable("rep_perk_" + perkId + "_desc", GetDescriptionArguments());
	}

	public string GetLocalizedFlavorText()
	{
		return LocHelper.GetLocalizedRepPerkTable("rep_perk_" + perkId + "_flavor");
	}

	/// <summary>
	/// Negative reputation is clamped to 0 before integer division, which rounds down. UL
	/// reputation 37 gives 1 + 7 = 8, 4 gives 1, -30 gives 1, and 100 gives 21.
	/// </summary>
	public static int GetDiscerningTasteChance()
	{
		return 1 + Mathf.Max(0, StoreReputation.GetULReputation()) / 5;
	}

	/// <summary>
	/// Returns a shared array for fixed-value perks, a fresh array for UL_DISCERNING_TASTE and
	/// NoArgs for any other ID. A null perkId also falls through to default, because a C# switch on
	/// a null string matches no case label.
	/// </summary>
	private object[] GetDescriptionArguments()
	{
		switch (perkId)
		{
		case "LLREFERAL":
			return ArgsLLReferral;
		case "LLTIGHTLIPS":
			return ArgsLLTightLips;
		case "LLPILLAR":
			return ArgsLLPillar;
		case "LLPOORREVIEWS":
			return ArgsLLPoorReviews;
		case "LLTARGET":
			return ArgsLLTarget;
		case "SEC_WATCHLIST":
			return ArgsSecWatchlist;
		case "SEC_PRIORITY":
			return ArgsSecPriority;
		case "SEC_RELIABLE_VENDOR":
			return ArgsSecReliableVendor;
		case "BM_HONOR":
			return ArgsBMHonor;
		case "UL_TIPS":
			return ArgsULTips;
		case "UL_HOUSEHOLD_NAME":
			return ArgsULHouseholdName;
		case "UL_TOP_REVIEW":
			return ArgsULTopReview;
		case "UL_PETITION":
			return ArgsULPetition;
		case "CARTEL_RELIABLE_CHEMIST":
			return ArgsCartelReliableChemist;
		case "UL_DISCERNING_TASTE":
			// Built on every call because the chance follows current UL reputation; the 5 is the
			// cooldown value also held in UL_DISCERNING_TASTE_COOLDOWN.
			return new object[2] { GetDiscerningTasteChance(), 5 };
		default:
			return NoArgs;
		}
	}

	/// <summary>
	/// Each factory returns a new object, so changing one result never affects another; isUnlocked
	/// and the other flags keep their false defaults unless a factory sets them.
	/// </summary>
	public static StoreReputationPerk LLReferral()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLREFERAL";
		obj.perkThreshold = 20;
		obj.perkType = 1;
		// Every factory in this class sets iconName to "Referal", so the icon does not tell perks
		// apart.
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLTips()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLTIPS";
		obj.perkThreshold = 60;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLRareGood()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLRAREGOOD";
		obj.perkThreshold = 40;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLTightLips()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLTIGHTLIPS";
		obj.perkThreshold = 80;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLPillar()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLPILLAR";
		obj.perkThreshold = 100;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	/// <summary>
	/// The LL negative perks step down by 20 from -20 to -100, mirroring the positive LL ladder
	/// from 20 to 100.
	/// </summary>
	public static StoreReputationPerk LLPoorReviews()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLPOORREVIEWS";
		obj.perkThreshold = -20;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLDistrusted()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLDISTRUSTED";
		obj.perkThreshold = -40;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLTarget()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLTARGET";
		obj.perkThreshold = -60;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLAvoided()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLAVOIDED";
		obj.perkThreshold = -80;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk LLLynch()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "LLLYNCH";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	/// <summary>
	/// SEC_REQUISITION sits at threshold 0 with type 1, below the 20-step SEC positives that run up
	/// to SecVIP at 100.
	/// </summary>
	public static StoreReputationPerk SecRequisition()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_REQUISITION";
		obj.perkThreshold = 0;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecAlarmIgnored()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_ALARM_IGNORED";
		obj.perkThreshold = -40;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecWatchlist()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_WATCHLIST";
		obj.perkThreshold = -20;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecPriority()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_PRIORITY";
		obj.perkThreshold = -60;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecThoroughInspection()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_THOROUGH_INSPECTION";
		obj.perkThreshold = -80;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecContrabandTolerance()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_CONTRABAND_TOLERANCE";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	/// <summary>
	/// Shares -100 with SecContrabandTolerance, so two SEC perks are tied to the same level.
	/// </summary>
	public static StoreReputationPerk SecImmediateArrest()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_IMMEDIATE_ARREST";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecProtection()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_PROTECTION";
		obj.perkThreshold = 40;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecSurplus()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_SURPLUS";
		obj.perkThreshold = 20;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecReliableVendor()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_RELIABLE_VENDOR";
		obj.perkThreshold = 80;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecVIP()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_VIP";
		obj.perkThreshold = 100;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk SecTrusted()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "SEC_TRUSTED";
		obj.perkThreshold = 60;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMNetwork()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_NETWORK";
		obj.perkThreshold = 60;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMDistrusted()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_DISTRUSTED";
		obj.perkThreshold = -40;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMUninsurable()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_UNINSURABLE";
		obj.perkThreshold = -60;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMBroker()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_SMALL_TIME_BROKER";
		obj.perkThreshold = 20;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMHonor()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_HONOR";
		obj.perkThreshold = 0;
		obj.perkType = 1;
		// BMHonor is the only factory that sets isAlwaysActive, and its threshold is 0.
		obj.isAlwaysActive = true;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk BMReliable()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "BM_RELIABLE";
		obj.perkThreshold = 40;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	/// <summary>
	/// Its description arguments come from GetDiscerningTasteChance instead of a fixed array.
	/// </summary>
	public static StoreReputationPerk ULDiscerningTaste()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_DISCERNING_TASTE";
		obj.perkThreshold = 0;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULGossip()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_GOSSIP";
		obj.perkThreshold = 60;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULTips()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_TIPS";
		obj.perkThreshold = 20;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULCharity()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_CHARITY";
		obj.perkThreshold = 40;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULHouseholdName()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_HOUSEHOLD_NAME";
		obj.perkThreshold = 80;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULTopReview()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_TOP_REVIEW";
		obj.perkThreshold = 100;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULTouristTrap()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_TOURISTTRAP";
		obj.perkThreshold = -40;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULPetition()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_PETITION";
		obj.perkThreshold = -60;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk ULHitman()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "UL_HITMAN";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevFriend()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_FRIEND";
		obj.perkThreshold = 60;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevHit()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_HIT";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevBlacklisted()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_BLACKLISTED";
		obj.perkThreshold = -40;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevRequest()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_REQUEST";
		obj.perkThreshold = 20;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevRaidLoot()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_RAID_LOOT";
		obj.perkThreshold = 80;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk RevQuartermaster()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "REV_QUARTERMASTER";
		obj.perkThreshold = 40;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	/// <summary>
	/// Cartel perks use 25, 50 and 100 for the positives and -100 for their single negative, not
	/// the 20-step ladder of the other groups.
	/// </summary>
	public static StoreReputationPerk CartelRetired()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "CARTEL_RETIRED";
		obj.perkThreshold = -100;
		obj.perkType = -1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk CartelIncreasedStipend()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "CARTEL_INCREASED_STIPEND";
		obj.perkThreshold = 25;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk CartelReliableChemist()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "CARTEL_RELIABLE_CHEMIST";
		obj.perkThreshold = 50;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}

	public static StoreReputationPerk CartelAuthorizedExit()
	{
		StoreReputationPerk obj = new StoreReputationPerk();
		obj.perkId = "CARTEL_AUTHORIZED_EXIT";
		obj.perkThreshold = 100;
		obj.perkType = 1;
		obj.iconName = "Referal";
		return obj;
	}
}
