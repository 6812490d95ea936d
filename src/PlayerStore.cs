/*
 * Holds all per-run state of the shop in one lazily created singleton, and drives the day cycle,
 * counter trading, reports, rent and mortgage, and saving and loading. A new run goes through
 * StartNewGame and InitialSave. A resumed run goes through LoadGame, which deserializes into the
 * existing instance, puts the inventories back from JSON strings and rebuilds unsaved state in
 * AlwayCall. SaveGame does the reverse: it encodes each inventory into a string field before ES3
 * writes this object and the StoreStation to the slot file. During play, OnShutterOpened fills
 * storeClientManager.clientStack and GetNextClient moves its head into currentClientInstance. The
 * weighted-area callbacks set currentNegociatedItem for the buy and sell checks,
 * DismissCurrentClient clears both, and EndDay and EndNight then charge services and run the
 * nightly handlers in a fixed order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity.Services.Analytics;
using UnityEngine;
using static RNG;

/// <summary>
/// Reached through the static Instance property. Its constructor calls Reset and then allocates
/// every collection and sub-manager, so the fields it sets are never null on a fresh instance.
/// </summary>
public class PlayerStore
{
	// Save Slot ID
	[ES3Serializable]
	public int saveSlotId = -1;
	// Basic Info
	[ES3Serializable]
	public string storeName;
	[ES3Serializable]
	public string playerName;
	[ES3Serializable]
	public int playerCash;
	[ES3Serializable]
	public int wildFavor;
	[ES3Serializable]
	public Dictionary<string, int> storeUIZoomLevels = new Dictionary<string, int>();
	/// <summary>
	/// Read through GetAfterhourState, which recreates this dictionary and any missing or null
	/// entry on demand. A save without this data still yields a usable state for each location.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, AfterhourLocationState> afterhourState = new Dictionary<string, AfterhourLocationState>();
	/// <summary>
	/// Read through ModData(), which replaces a null dictionary and returns the live instance.
	/// Entries that callers write into it are saved with the store.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, string> modData = new Dictionary<string, string>();
	[ES3Serializable]
	public int runNumber;
	/// <summary>
	/// StartNewGame replaces this with a fresh RunStats. IsAugAllClearDue tolerates it being null.
	/// </summary>
	[ES3Serializable]
	public RunStats runStats = new RunStats();
	[ES3Serializable]
	public int machineryBoughtCount;
	/// <summary>
	/// Grows at each SaveGame by the real time elapsed since sessionStartTime.
	/// GetCurrentRunPlayTime adds the interval not yet saved when it is read.
	/// </summary>
	[ES3Serializable]
	public float runPlayTimeSeconds;
	/// <summary>
	/// Holds Time.realtimeSinceStartup as of the last StartNewGame, LoadGame or SaveGame. Each save
	/// adds only the interval since this mark and then moves the mark, so no second is counted
	/// twice.
	/// </summary>
	float sessionStartTime;
	/// <summary>
	/// Play time across all runs. StartNewGame and LoadGame load it from the save index key
	/// "totalPlayTimeSeconds", and every SaveGame writes it back there.
	/// </summary>
	public float totalPlayTimeSeconds;
	/// <summary>
	/// InitialSave sets this to a new GUID string; it stays empty until then.
	/// </summary>
	[ES3Serializable]
	public string runID = "";

	/// <summary>
	/// StartNewGame copies this into rentValue.
	/// </summary>
	[ES3Serializable]
	public int startingRent = 200;
	/// <summary>
	/// StartNewGame assigns these starting values to loanValue and playerCash after the difficulty
	/// start hooks have run.
	/// </summary>
	public const int STARTING_LOAN = 200;
	public const int DAY_IN_WEEK = 7;
	public const int STARTING_CASH = 600;
	[ES3Serializable]
	public int retailMarkup = 15;
	[ES3Serializable]
	public int contrabandMarkupLow = 35;
	[ES3Serializable]
	public int contrabandMarkupMid = 70;
	[ES3Serializable]
	public int contrabandMarkupHigh = 100;
	/// <summary>
	/// LoadGame overwrites this with CONTRABAND_MARKUP_CRITICAL after deserializing, so a saved
	/// value never takes effect.
	/// </summary>
	[ES3Serializable]
	public int contrabandMarkupCritial = 150;
	public const int CONTRABAND_MARKUP_CRITICAL = 150;
	[ES3Serializable]
	public DateTime lastSaveTime;
	[ES3Serializable]
	public StoreClientManager storeClientManager;
	// Client Data
	[ES3Serializable]
	public int baseStoreAttractiveness = 250;
	/// <summary>
	/// Added on top of baseStoreAttractiveness in GetCurrentStoreAttractiveness. EndNight zeroes
	/// it, so it lasts for a single day.
	/// </summary>
	[ES3Serializable]
	public int projectorAttractivenessBonus = 0;

	/// <summary>
	/// UpdatePowerState recomputes this each night. On load, LoadPower redraws the darkness overlay
	/// from the saved value without recomputing it.
	/// </summary>
	[ES3Serializable]
	public bool isPowerOn = true;

	/// <summary>
	/// Per-customer deal-maker state, which DismissCurrentClient resets before the next visitor.
	/// </summary>
	[ES3Serializable]
	public int dealMakerBargainBonus = 0;
	[ES3Serializable]
	public bool dealMakerActivatedThisCustomer = false;

	/// <summary>
	/// Ranges from 0 to 10. Each night without janitorial service adds 2, capped at 10, and
	/// ClearTrash sets it back to 0.
	/// </summary>
	[ES3Serializable]
	public int garbageLevel = 0;
	/// <summary>
	/// Counts consecutive uninsured nights. HandleInsurance adds 5 to the burglary roll for each
	/// night counted here, and sets it back to 0 on an insured night.
	/// </summary>
	[ES3Serializable]
	public int dayWithoutInsurance = 0;

	[ES3Serializable]
	public int lastInspectionLossValue = 0;
	[ES3Serializable]
	public int lastInspectionLossDay = -1;
	/// <summary>
	/// StealItem sets these to the day and truncated negotiated value of the last stolen item. A
	/// day of -1 means nothing has been stolen yet.
	/// </summary>
	[ES3Serializable]
	public int lastTheftDay = -1;
	[ES3Serializable]
	public int lastTheftValue = 0;

	/// <summary>
	/// GetForeclosedItem uses this as the integer divisor 100 / foreclosePercentage. The default of
	/// 50 gives a multiplier of 2, so items worth twice the unpaid amount are taken.
	/// </summary>
	[ES3Serializable]
	public int foreclosePercentage = 50;
	/// <summary>
	/// GenerateContrabandFineFromItem uses this as 100 / contrabandFinePercentage. The default of
	/// 25 gives a divisor of 4, so the fine is a quarter of the seized value.
	/// </summary>
	[ES3Serializable]
	public int contrabandFinePercentage = 25;

	/// <summary>
	/// Runs parallel to futurStoreClientDayQueue: index i in both lists describes one pending
	/// visit. Every add and every removal must touch both lists at the same index.
	/// </summary>
	[ES3Serializable]
	public List<string> futurStoreClientIdQueue;
	[ES3Serializable]
	public List<int> futurStoreClientDayQueue;
	/// <summary>
	/// The client at the counter, or null when the counter is empty. CanDismissCurrentClient,
	/// CanBuyItemFromTable, CanSellThisItem, PlacedItemForSelling, AcceptBarter and
	/// GetWholesalePrice dereference it directly, so they must only run while a client is present.
	/// </summary>
	[ES3NonSerializable]
	public StoreClientInstance currentClientInstance;
	/// <summary>
	/// The weighted-area item under negotiation. AddedItemToWeightedArea and OnWeightedAreaChanged
	/// set it, and RemovedItemToWeightedArea moves it to the last remaining item.
	/// NegociationUIManager keeps its own field of the same name, which GetNextClient and
	/// DismissCurrentClient clear separately.
	/// </summary>
	[ES3NonSerializable]
	public GameItem currentNegociatedItem;

	/// <summary>
	/// DismissCurrentClient records the outgoing client here before it clears
	/// currentClientInstance.
	/// </summary>
	[ES3NonSerializable]
	public StoreClientInstance lastVisitedClient;

	/// <summary>
	/// The constructor creates this as a 10 by 10 grid. CheckInventoryWithTag scans its direct
	/// children, and GetStoreInventory exposes it.
	/// </summary>
	[ES3NonSerializable]
	private GameGridInventory gridInv;
	/// <summary>
	/// SellItem reads the int value of this tag as the purchase price passed to RunStats, and uses
	/// 0 when the tag is absent.
	/// </summary>
	public const string BOUGHT_PRICE_TAG = "BOUGHT_PRICE_TAG";

	/// <summary>
	/// StartNewGame writes this day number into StoreStation.dayCounter. The skip-intro burglary
	/// grace in HandleInsurance is counted from it.
	/// </summary>
	[ES3NonSerializable]
	public int startingDay = 1;
	[ES3Serializable]
	public bool tutorialEnable = true;
	[ES3Serializable]
	public bool enableStoryClient = true;
	[ES3NonSerializable]
	public bool isProduction = true;
	[ES3NonSerializable]
	public bool cinematicMode = false;
	[ES3Serializable]
	public bool skipIntro = false;
	[ES3Serializable]
	public bool endlessMode = false;
	[ES3NonSerializable]
	public bool devMode;
	[ES3NonSerializable]
	public const bool IS_LIMITED_BUILD = false;
	public const bool DEV_CONSOLE_FORCE_AVAILABLE = false;
	public const string VERSION_NUMBER = "VERSION 100-Rev13";
	public const string BUILD_TYPE_INTERNAL_PLAYTEST = "INTERNAL_PLAYTEST";
	public const string BUILD_TYPE_PUBLIC_PLAYTEST = "PUBLIC_PLAYTEST";
	public const string BUILD_TYPE = "INTERNAL_PLAYTEST";
	// Save version stamp. Written by StartNewGame() as PlayerStore.VERSION.
	[ES3Serializable]
	public string saveVersion = "";
	[ES3Serializable]
	public bool isVendingMachineUnlocked = false;
	public int vendingMislabelCount = 0;
	public int vendingMislabelFraudValue = 0;
	public int vendingMislabelEndangermentValue = 0;
	public double vendingMislabelRepLoss = 0d;
	public double fountainMislabelRepLossLL = 0d;
	public double fountainMislabelRepLossUL = 0d;
	public int requestMislabelCount = 0;
	public int requestMislabelFraudValue = 0;
	public int requestMislabelEndangermentValue = 0;
	public Dictionary<string, double> requestMislabelRepLoss = new Dictionary<string, double>();
	[ES3Serializable]
	public bool isVendingFountainUnlocked = false;
	/// <summary>
	/// The wrongful-report slip charges this fine only when the player holds at least 100 in cash.
	/// </summary>
	private const int WRONGFUL_REPORT_FINE = 50;
	[ES3Serializable]
	public int appraisalIntroducedDay;
	[ES3Serializable]
	public int appraiserLevel;
	[ES3Serializable]
	public double appraisalProgress;
	[ES3Serializable]
	public bool appraisalPromotionDeclined;
	[ES3Serializable]
	public int appraisalPromotionDay = -1;
	[ES3Serializable]
	public List<string> appraisalBlacklist = new List<string>();
	/// <summary>
	/// Daily record of a wanted visit. OnCriminalVisit fills these fields for non-stealth wanted
	/// clients, and OnCustomerReported sets correctReportFileToday when the report matches. Each
	/// night, HandleWantedPersonVistedCheck logs an unreported visit and clears all four fields.
	/// </summary>
	[ES3NonSerializable]
	public string wantedPersonVisitedName = "";
	[ES3NonSerializable]
	public string wantedPersonVisitedId = "";
	[ES3NonSerializable]
	public bool correctReportFileToday;
	[ES3NonSerializable]
	public bool wantedPersonVisitedToday;
	/// <summary>
	/// When this is set, HandleInsurance operates the alarm, but it clears the flag only on its
	/// last line. Nights that return early (skip-intro grace, cartel protection, the Alert perk)
	/// leave it set.
	/// </summary>
	[ES3Serializable]
	public bool isSecurityAlarmActive;
	[ES3Serializable]
	public List<string> unseenMinorClient;
	[ES3NonSerializable]
	public Dictionary<string, Func<StoreClient>> unseenMinorDict;
	[ES3Serializable]
	public CommissaryData commissaryData;
	[ES3Serializable]
	public int wrongfulReportCount = 0;
	/// <summary>
	/// The wrongful-report slip adds a warning when wrongfulReportCount is one or two short of this
	/// value.
	/// </summary>
	[ES3Serializable]
	public int wrongfulReportMax = 5;
	[ES3Serializable]
	public int odinBudget = 350;
	[ES3Serializable]
	public string difficultyId = "";
	[ES3Serializable]
	public bool isShootingUnlocked = false;
	[ES3Serializable]
	public int cartelRequiredCount = 10;
	[ES3Serializable]
	public int cartelRequiredPurity = 40;
	[ES3Serializable]
	public bool isGeneScannerScanning;
	/// <summary>
	/// BeginDay counts this down by one. OnRentPaid, OnRentNotPaid, PayWeeklyMortgage and Repo set
	/// it back to 7.
	/// </summary>
	[ES3Serializable]
	public int dayUntilRent;
	/// <summary>
	/// The weekly base rent, which RentIncrease scales after every paid or missed week.
	/// temporaryRent holds rent missed earlier, which is added to the amount due until OnRentPaid
	/// clears it.
	/// </summary>
	[ES3Serializable]
	public int rentValue;
	[ES3Serializable]
	public int dayUntilLoan;
	[ES3Serializable]
	public int loanValue;
	[ES3Serializable]
	public int temporaryRent;
	[ES3Serializable]
	public int lastAfterhourOutingDay = -1;
	[ES3Serializable]
	public Dictionary<int, Vector2> contentWindowPositions = new Dictionary<int, Vector2>();
	[ES3Serializable]
	public string currentWinningLotteryNumber = "";
	[ES3Serializable]
	public int currentLotteryEdition = 1405;
	/// <summary>
	/// A closure built when a report or a stolen-goods arrest starts, holding the reward or the
	/// wrongful-report penalty. Each new report overwrites it, and it is not saved.
	/// </summary>
	[ES3NonSerializable]
	public Action onSecAlarmLeftAction;
	/// <summary>
	/// Maps poster id to status, where 1 marks a closed poster. Both CloseWantedPoster overloads
	/// return early when the status is already 1.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, int> wantedStatus = new Dictionary<string, int>();
	/// <summary>
	/// Must be true for HandleAutoNegoUIDisplay to open the negotiation UI.
	/// </summary>
	[ES3NonSerializable]
	public bool isClientArrived;
	/// <summary>
	/// CanNextClient checks this, and ArrestCurrentClientForStolenGoods checks the arrest flag, so
	/// no second client can be called in or arrested while one is being removed.
	/// </summary>
	[ES3NonSerializable]
	public bool isClientBeingArrested;
	[ES3NonSerializable]
	public bool isHandlingShootout;
	[ES3Serializable]
	public bool IsPropertyPaid;
	/// <summary>
	/// TakeMortgage fixes these terms. PayWeeklyMortgage counts the weeks down, and
	/// OnMortgagePaidOff turns isPayingMortgage off and marks the property paid.
	/// </summary>
	[ES3Serializable]
	public int mortgageWeekLeft;
	[ES3Serializable]
	public bool isPayingMortgage;
	public const int LEGACY_DOWN_PAYMENT = 3000;
	public const int LEGACY_MORTGAGE_WEEK_COUNT = 14;
	public const int BASE_COST = 12000;
	[ES3Serializable]
	public int mortgageWeeklyPayment;
	[ES3Serializable]
	public int mortgageDownPaid;
	[ES3Serializable]
	public int mortgageTotalWeeks;
	/// <summary>
	/// Copied from the difficulty rules when the mortgage is taken. The weekly payment is computed
	/// once from this rate.
	/// </summary>
	[ES3Serializable]
	public int mortgageInterestRateTaken;
	[ES3Serializable]
	public bool IsMortgageOfferDeclined;
	/// <summary>
	/// The principal after the down payment, as passed to CalculateWeeklyPayment.
	/// </summary>
	[ES3Serializable]
	public int propertyBoughtAt;
	[ES3Serializable]
	public int loanOfferedToGeorgio;
	[ES3Serializable]
	public int dayWhenLoanOfferedGeorgio;
	[ES3Serializable]
	public ExchangeManager exchangeManager;
	[ES3Serializable]
	public StoreClientData storeClientData;
	[ES3Serializable]
	public bool isHardMode;
	[ES3Serializable]
	public bool soldStolenOrContrabandThisRun;
	[ES3Serializable]
	public Dictionary<string, string> itemDisplayNameCache;
	[ES3Serializable]
	public List<(string Id, int Day)> ActivePermits;
	[ES3Serializable]
	public int cartelExitStage;
	[ES3Serializable]
	public bool isCartelExited;
	[ES3Serializable]
	public int visitLeftTonight;
	public int networkIntroducedDay = -1;
	/// <summary>
	/// The last id handed out. GetUniqueID increments before returning, so a fresh store hands out
	/// 2 first.
	/// </summary>
	[ES3Serializable]
	public int currentUniqueId = 1;
	[ES3Serializable]
	public string startScenarioId = "";
	[ES3Serializable]
	public string startLocale = "";
	[ES3Serializable]
	public int marketplaceUnlockedDay = -1;
	public const int APPRAISAL_JOIN_COST = 85;
	public const int DAY_UNTIL_MODULE_TRAIT = 21;
	public int daySinceLastBrowseUpgrade = 0;
	public bool isNetworkIntroduced = false;
	public bool networkReminderShown = false;
	public int displayCaseSetupMissedDays = 0;
	public bool displayCaseReminderShown = false;
	[ES3Serializable]
	public StoreState storeState;
	/// <summary>
	/// StartNewGame and the end of EndNight set MORNING, OpenShutter sets OPEN and EndDay sets
	/// CLOSED. QueueFuturClient adds one extra day to visits queued during MORNING.
	/// </summary>
	public enum StoreState
	{
		CLOSED,
		OPEN,
		MORNING
	}
	[ES3NonSerializable]
	public bool callNextWhenPossible = false;
	/// <summary>
	/// Lock counters, all zeroed by Reset. ClientFlagUp raises lockNextBellFlag and ClientFlagDown
	/// lowers it, clamping at 0. OnShutterOpened and EndNight also zero lockShutterButtonFlag.
	/// </summary>
	[ES3NonSerializable]
	public int lockAllFlag;
	[ES3NonSerializable]
	public int lockClientClickFlag;
	[ES3NonSerializable]
	public int lockStorePhysicalFlag;
	[ES3NonSerializable]
	public int lockAllInventoryFlag;
	[ES3NonSerializable]
	public int lockNextBellFlag;
	[ES3NonSerializable]
	public int lockShutterButtonFlag;
	[ES3Serializable]
	public List<StoreRequest> storeRequests;
	[ES3Serializable]
	public SecData secData;
	[ES3Serializable]
	public HealthData healthData;
	[ES3Serializable]
	public bool isSecurityRecordIntroduced;
	[ES3Serializable]
	public bool isBrokenMachineIntroduced;
	[ES3Serializable]
	public List<string> nightLogs;
	/// <summary>
	/// Inventory snapshots as JSON strings. SaveGame fills each one just before the slot file is
	/// written, and LoadGame decodes each back into its live inventory.
	/// </summary>
	[ES3Serializable]
	public string mainInvJSON;
	[ES3Serializable]
	public string backInvJSON;
	[ES3Serializable]
	public string trashcanInvJSON;
	[ES3Serializable]
	public string docInvJSON;
	[ES3Serializable]
	public string cassettePlayerInvJSON;
	[ES3Serializable]
	public string showcaseInvJSON;
	[ES3Serializable]
	public string soldInvJSON;
	[ES3Serializable]
	public string hirelingInvJSON;
	[ES3Serializable]
	public string hiddenInvJSON;
	[ES3Serializable]
	public string vendingMachineInvJSON;
	[ES3Serializable]
	public string vendingFountainInvJSON;
	[ES3Serializable]
	public bool storePosterIsPulled = false;
	[ES3Serializable]
	public Queue<string> dialogHistory;
	[ES3Serializable]
	public List<StoreReputation> storeReputations;
	[ES3Serializable]
	public NewGameData.StartType startType;
	/// <summary>
	/// SaveGame empties this before encoding the inventories. LoadGame strips the features from
	/// every loaded item, reattaches each entry to the item whose uniqueId matches
	/// parentItemUniqueId, drops entries with no match, and then clears the list.
	/// </summary>
	[ES3Serializable]
	public List<ItemFeature> savedItemFeatureList;
	[ES3Serializable]
	public List<StartingPerk> startingPerks;
	[ES3NonSerializable]
	public List<Action> nightlyAction;
	[ES3Serializable]
	public bool bargainTutorialPlayed;
	[ES3Serializable]
	public Dictionary<string, NetworkUpgrade> networkUpgrade;
	[ES3Serializable]
	public List<StoreService> storeService;
	[ES3Serializable]
	public Dictionary<long, StorePhoneClient> PhoneClientDict;
	[ES3Serializable]
	public bool hasBusinessPermit = false;
	public const int BUSINESS_PERMIT_STARTING_DAY = 24;

	/// <summary>
	/// The permit fee comes from the active difficulty rules, not from a constant.
	/// </summary>
	public static int GetBusinessPermitPrice()
	{
		return Difficulty.Rules.vendorPermitFee;
	}

	public int augPresence;
	/// <summary>
	/// StartNewGame sets augPresence to DEFAULT_AUG_PRESENCE. IsAugAllClearDue only passes once
	/// augPresence has dropped to 0 or below.
	/// </summary>
	public const int DEFAULT_AUG_PRESENCE = 15;
	public bool isAugIntroduced = false;
	public const int AUG_INTRODUCED_DAY = 12;
	/// <summary>
	/// Returns 1 with the AugMenace perk, otherwise AUG_INTRODUCED_DAY (12). IsAugAllClearDue and
	/// HandleAugWarning both count from this day.
	/// </summary>
	public static int GetAugIntroducedDay()
	{
		return StartingPerk.IsAugMenace() ? 1 : AUG_INTRODUCED_DAY;
	}
	public bool isAugEnded = false;
	public int nextAugSpawnDay = -1;

	public const int AUG_ALL_CLEAR_DAYS = 50;
	public const int AUG_ALL_CLEAR_PERMIT_DAYS = 25;
	/// <summary>
	/// All-clear needs no AugMenace perk, a day at least 50 after the introduction day, augPresence
	/// at 0 or below, and a business permit. If runStats records a permit purchase day, 25 more
	/// days must also have passed since then. A null runStats or a negative purchase day skips that
	/// wait. For example, without the perk the earliest day is 62, and a permit bought on day 40
	/// pushes it to 65.
	/// </summary>
	public bool IsAugAllClearDue(int day)
	{
		if (StartingPerk.IsAugMenace())
			return false;
		if (day < GetAugIntroducedDay() + AUG_ALL_CLEAR_DAYS || augPresence > 0)
			return false;
		if (!hasBusinessPermit)
			return false;
		int boughtDay = runStats != null ? runStats.permitBoughtDay : -1;
		return boughtDay < 0 || day >= boughtDay + AUG_ALL_CLEAR_PERMIT_DAYS;
	}

	/// <summary>
	/// Increments before returning, so each call returns a value one higher than any earlier call
	/// on this store.
	/// </summary>
	public int GetUniqueID()
	{
		currentUniqueId++;
		return currentUniqueId;
	}

	public bool isAfterhoursIntroduced = false;

	public const int SKIP_INTRO_BURGLARY_GRACE_DAYS = 3;
	public const int PROPERTY_INCREASE_START_DAY = 50;
	public const int SKINNING_KNIFE_BUTCHER_COUNT = 100;

	[ES3Serializable]
	public bool isContrabandIntroduced;
	[ES3Serializable]
	public int animalsButcheredTotal;
	public int hopperLabelCounter;
	[ES3Serializable]
	public bool isSkinningKnifeRewardGiven;
	[ES3Serializable]
	public int scratchersStartedTotal;

	[ES3Serializable]
	public int scratchersFinishedTotal;

	[ES3Serializable]
	public int scratcherWinningsTotal;

	[ES3Serializable]
	public bool isGamblersCoinRewardGiven;
	[ES3Serializable]
	public bool isStolenItemIntroduced;
	[ES3Serializable]
	public bool isStampIntroduced;
	[ES3Serializable]
	public bool isInjectorIntroduced;
	[ES3Serializable]
	public bool isAppraisalIntroduced;
	[ES3Serializable]
	public bool isHandIntroduced;
	[ES3Serializable]
	public bool isFuelIntroduced;
	[ES3Serializable]
	public bool isRibwichIntroduced;
	[ES3Serializable]
	public bool isBargainIntroduced;
	/// <summary>
	/// Creates the store on first access while holding padlock, so concurrent first reads share one
	/// instance. The constructor runs here, so the first read also sets
	/// NewGameData.Instance.isInMainMenu to false.
	/// </summary>
	public static PlayerStore Instance
	{
		get
		{
			lock (padlock)
			{
				if (instance == null)
				{
					Debug.Log("A new PlayerStore has been created");
					instance = new PlayerStore();
				}

				return instance;
			}
		}
	}

	/// <summary>
	/// Unlike Instance, checks for an instance without creating one.
	/// </summary>
	public static bool HasInstance => instance != null;

	// v1.35.048000 afterhour地图状态+运行数据
	public AfterhourLocationState GetAfterhourState(string locationId)
	{
		// Never returns null. A null dictionary, an absent key or a null entry is replaced by a
		// new AfterhourLocationState that is stored before it is returned, so the caller's later
		// changes are kept.
		if (afterhourState == null) afterhourState = new Dictionary<string, AfterhourLocationState>();
		AfterhourLocationState s;
		if (!afterhourState.TryGetValue(locationId, out s) || s == null)
		{
			s = new AfterhourLocationState();
			afterhourState[locationId] = s;
		}
		return s;
	}

	// v1.35.048000 Mod数据池
	public Dictionary<string, string> ModData()
	{
		if (modData == null) modData = new Dictionary<string, string>();
		return modData;
	}

	// v1.35.048000 快速开局规则 — 依 startType 判定
	public static bool IsStartTypeInLimitedBuild(NewGameData.StartType startType)
	{
		// True only for the three start types in LIMITED_BUILD_START_TYPES, because IndexOf
		// returns -1 for any other value.
		return System.Array.IndexOf(LIMITED_BUILD_START_TYPES, startType) >= 0;
	}

	/// <summary>
	/// StartNewGame stamps this value into saveVersion.
	/// </summary>
	public static readonly string VERSION = "VERSION 100-Rev13";
	public static readonly NewGameData.StartType[] LIMITED_BUILD_START_TYPES = new NewGameData.StartType[] { NewGameData.StartType.APPRENTICE, NewGameData.StartType.RANCHER, NewGameData.StartType.ROCK_BOTTOM };

	public enum PlayerLocation
	{
		IN_STORE, INVENTOR
	}
	/// <summary>
	/// OnShutterOpened unlocks the newspaper on this day and on every later day.
	/// </summary>
	public const int newspaperUnlockDay = 8;
	[ES3Serializable] public bool isNewspaperUnlocked;
	[ES3Serializable] public bool isVisualInspectionIntroduced;
	[ES3Serializable] public bool isDisplayCaseIntroduced;
	[ES3Serializable] public bool displayCaseTimingTipShown;

	[ES3Serializable]
	public PlayerLocation playerLocation;
	[ES3Serializable]
	public int scavengingAttempts;
	// Dumping ground visit counters and search flags
	[ES3Serializable]
	public int dumpingGroundMajorWoundImmunitySearchesLeft;
	[ES3Serializable]
	public int dumpingGroundMinorWoundImmunitySearchesLeft;
	[ES3Serializable]
	public bool dumpingGroundSatchelFound;
	[ES3Serializable]
	public bool dumpingGroundKidsBackpackFound;

	[ES3Serializable]
	public List<SoldItem> soldItemsTracker;

	[ES3Serializable]
	public bool isVandalized = false;
	[ES3Serializable]
	public int daySinceLastVandalism = 0;

	[ES3Serializable]
	public List<string> seenRequest;

	/// <summary>
	/// Lottery numbers already taken, grouped by lottery edition number.
	/// </summary>
	[ES3Serializable]
	public Dictionary<int, List<string>> takenLotteryNumbers = new Dictionary<int, List<string>>();

	[ES3Serializable]
	public ExpeditionData expeditionData = new ExpeditionData();

	/// <summary>
	/// Reset runs before the collections are allocated. Numeric fields and flags keep their
	/// initializers here; StartNewGame or LoadGame fills in the run data afterwards.
	/// </summary>
	public PlayerStore()
	{
		NewGameData.Instance.isInMainMenu = false;
		Reset();
		commissaryData = new CommissaryData();
		nightLogs = new List<string>();
		storeClientManager = new StoreClientManager();
		futurStoreClientIdQueue = new List<string>();
		futurStoreClientDayQueue = new List<int>();
		gridInv = new GameGridInventory(10, 10);
		dialogHistory = new Queue<string>();
		nightlyAction = new List<Action>();
		networkUpgrade = new Dictionary<string, NetworkUpgrade>();
		storeService = new List<StoreService>();
		PhoneClientDict = new Dictionary<long, StorePhoneClient>();
		storeRequests = new List<StoreRequest>();
		secData = new SecData();
		healthData = new HealthData();
		wantedStatus = new Dictionary<string, int>();
		exchangeManager = new ExchangeManager();
		startingPerks = new List<StartingPerk>();
		itemDisplayNameCache = new Dictionary<string, string>();
		ActivePermits = new List<(string Id, int Day)>();
		soldItemsTracker = new List<SoldItem>();
		seenRequest = new List<string>();
		takenLotteryNumbers = new Dictionary<int, List<string>>();
		expeditionData = new ExpeditionData();
	}

	/// <summary>
	/// ResetData sets this to null, so the next Instance access builds a fresh store.
	/// </summary>
	private static PlayerStore instance = null;

	private static readonly object padlock = new object();

	/// <summary>
	/// Sets up a new run on this instance, and the order matters. Difficulty and start type are
	/// read from NewGameData first, then the static tables are built, then
	/// StoreService.ApplyDifficultyStart and the OnDifficultyApplied hook run. Only after that are
	/// rent, loan, their countdowns and the starting cash assigned, so any change those two calls
	/// make to these fields is overwritten.
	/// </summary>
	public void StartNewGame()
	{
		Reset();
		soldStolenOrContrabandThisRun = false;
		runStats = new RunStats();
		// NewGameData may be absent when the scene starts without the main menu. The difficulty
		// and start fields then keep their current values.
		if (NewGameData.Instance != null)
		{
			difficultyId = Difficulty.ResolveId(NewGameData.Instance.difficultyId, NewGameData.Instance.hardMode);
			isHardMode = Difficulty.IsHardOrAbove();
			startType = NewGameData.Instance.startType;
			startScenarioId = NewGameData.Instance.startScenarioId ?? "";
		}
		TutorialUIManager.Instance.TutorialStart();
		StoreClientListMinor.InitMinorClientList();
		// The first service day comes from startingDay, not from NewGameData.
		StoreStation.Instance.dayCounter = startingDay;
		StoreBookData.InitBookDatas();
		PhoneClientDict = StorePhoneClient.InitPhoneClientDict();

		PriceHelper.InitDict();
		StoreReputation.InitReputation();

		secData = new SecData();
		healthData = new HealthData();
		networkUpgrade = NetworkUpgrade.InitUpgradeDict();
		storeService = StoreService.InitService();
		// === BEGIN v1.21.048000 场景启动值应用 ===
		StoreService.ApplyDifficultyStart();
		ModHook.FireOnDifficultyApplied(Difficulty.Current.id);
		rentValue = startingRent;
		loanValue = STARTING_LOAN;
		dayUntilRent = 6;
		// This uses the constant AUG_INTRODUCED_DAY, not GetAugIntroducedDay, so the AugMenace
		// perk does not shorten the loan countdown.
		dayUntilLoan = AUG_INTRODUCED_DAY;
		playerCash = STARTING_CASH;

		// === END v1.21.048000 ===


		storeState = StoreState.MORNING;
		storeClientData = new StoreClientData();
		exchangeManager.ResetPromotional();
		saveVersion = VERSION;
		startLocale = LocHelper.GetCurrentLocaleCode();

		augPresence = DEFAULT_AUG_PRESENCE;

		DebugInit(); // debug only
		EmporiumEntry.Instance.frontInvWindow.Hide();

		// During Debug
		if (NewGameData.Instance == null)
		{
			Debug.Log("Started Without The Main Menu");
		}
		else
		{
			skipIntro = NewGameData.Instance.skipIntro;
			endlessMode = NewGameData.Instance.endlessMode;
			Debug.Log("Started From The Main Menu as " + NewGameData.Instance.startType.ToString() + " with skipIntro=" + skipIntro.ToString() + " endlessMode=" + endlessMode.ToString());
			if (!skipIntro)
			{
				dumpingGroundMajorWoundImmunitySearchesLeft = 20;
				dumpingGroundMinorWoundImmunitySearchesLeft = 10;
			}
			// Assigns the same List object that NewGameData holds, not a copy, so later changes to
			// either list show in both.
			startingPerks = NewGameData.Instance.startingPerks;
			// The Minimalist and Ascetic perks switch to the small inventory. LoadGame repeats
			// this check, so a resumed run gets the same layout.
			if (StartingPerk.IsMinimalist() || StartingPerk.IsAscetic())
			{
				EmporiumEntry.Instance.SetSmallInv();
			}
		}

		healthData.InitStartingAddictionWithdrawal();

		EmporiumOption.Instance.OnArriveGameScene();
		// Cross-run play time comes from the save index. The session clock starts now, so time
		// spent before this call is not counted.
		totalPlayTimeSeconds = SaveFiles.IndexLoad<float>("totalPlayTimeSeconds", 0f);
		sessionStartTime = Time.realtimeSinceStartup;
		// Both vending objects start hidden. LoadGame shows each one again only when its unlock
		// flag is set.
		StoreVendingFountain.Instance.gameObject.SetActive(false);
		StoreVendingMachine.Instance.gameObject.SetActive(false);
	}

	/// <summary>
	/// Registers a brand-new run: claims a slot, creates runID, bumps the cross-run counter and
	/// adds the slot to the active list. It then calls SaveGame, so the slot file exists before
	/// analytics reports the new game. For example, a stored totalRunCount of 4 becomes 5, and
	/// runNumber is 5.
	/// </summary>
	public void InitialSave()
	{
		int newSlotId = SaveFiles.NextFreeSlotId();
		saveSlotId = newSlotId;
		runID = Guid.NewGuid().ToString();
		int totalCount = SaveFiles.IndexLoad<int>("totalRunCount", 0) + 1;
		SaveFiles.IndexSave<int>("totalRunCount", totalCount);
		runNumber = totalCount;
		List<int> currentActiveIds = SaveFiles.IndexLoad<List<int>>("activeSaveSlotId", new List<int>());
		// The Contains check keeps a reused slot id from appearing twice in the active list.
		if (!currentActiveIds.Contains(newSlotId)) { currentActiveIds.Add(newSlotId); }
		SaveFiles.IndexSave<List<int>>("activeSaveSlotId", currentActiveIds);
		SaveGame();
		EmporiumAnalytics.TrackNewGame();
	}

	/// <summary>
	/// First turns each inventory into a string field, because ES3 only writes this object and
	/// StoreStation. Then it advances the play-time totals and writes the slot file, and it updates
	/// the index and preview last.
	/// </summary>
	public void SaveGame()
	{
		// Starts a fresh feature list for this save; LoadGame restores item features from it.
		savedItemFeatureList = new List<ItemFeature>();
		mainInvJSON = EncodeSaveItem("save_bag", EmporiumEntry.Instance.invElement, EmporiumEntry.Instance.invWindow);
		backInvJSON = EncodeSaveItem("back_inv_save_bag", EmporiumEntry.Instance.backInvinvElement, EmporiumEntry.Instance.backInvWindow);
		hiddenInvJSON = EncodeSaveItem("hidden_save_bag", EmporiumEntry.Instance.hiddenElement, EmporiumEntry.Instance.hiddenWindow);
		showcaseInvJSON = EncodeSaveItem("showcase_save_bag", EmporiumEntry.Instance.showcaseElement, EmporiumEntry.Instance.showcaseWindow);
		// The sold element has no window to return to, so after encoding it stays attached to its
		// save bag.
		soldInvJSON = EncodeSaveItem("sold_save_bag", EmporiumEntry.Instance.soldElement, null);
		// Several inventories share the "save_bag" root from GetSaveBag. This works because each
		// EncodeSaveItem moves its element back to its own window before the next call attaches
		// another one.
		hirelingInvJSON = EncodeSaveItem("save_bag", EmporiumEntry.Instance.hirelingInv, EmporiumEntry.Instance.hirelingWindow);

		vendingMachineInvJSON = EncodeSaveItem("save_bag", EmporiumEntry.Instance.vendingMachineElement, EmporiumEntry.Instance.vendingMachineWindow);
		vendingFountainInvJSON = EncodeSaveItem("save_bag", EmporiumEntry.Instance.vendingFountainElement, EmporiumEntry.Instance.vendingFountainWindow);

		// The trash can and dossier are encoded straight from their items, without a save bag.
		trashcanInvJSON = EncodeItem(EmporiumEntry.Instance.trashcan);
		docInvJSON = EncodeItem(EmporiumEntry.Instance.dossier);
		cassettePlayerInvJSON = EncodeSaveItem("save_bag", EmporiumEntry.Instance.cassettePlayerElement, EmporiumEntry.Instance.cassettePlayerWindow);

		StorePoster.Instance.SaveStorePoster();
		// For example, a session mark of 100 s and a save at 160 s add 60 s to both totals and
		// move the mark to 160 s.
		float sessionElapsed = Time.realtimeSinceStartup - sessionStartTime;
		sessionStartTime = Time.realtimeSinceStartup;
		runPlayTimeSeconds += sessionElapsed;
		totalPlayTimeSeconds += sessionElapsed;
		// Remember parent-window positions into the item save tags before the
		// content windows close, so reopening restores where a parent sits.
		if (WindowsHandler.current != null && WindowsHandler.current.visibleWindows != null)
		{
			foreach (PixelWindow window in WindowsHandler.current.visibleWindows)
			{
				if (window == null) continue;
				foreach (GameItem parent in window.parentItems)
				{
					parent.RememberContentWindowPositionIfMine(window);
				}
			}
		}
		// Rotate-then-write. The old save stays untouched until the rename
		// succeeds, so a failed write can never truncate the slot any more.
		// IO/sharing failures roll the rename back; anything else quarantines
		// the unreadable slot and retries the write once.
		string rotated = null;
		// If WithIORetry runs the lambda again, the null check stops the slot from being rotated a
		// second time, so only the write is repeated.
		try
		{
			SaveFiles.WithIORetry(() =>
			{
				if (rotated == null) { rotated = SaveFiles.RotateIntoHistory(saveSlotId); }
				WriteSlotFile();
			});
		}
		catch (IOException locked)
		{
			// On a lasting lock, RestoreFromHistory receives the rotated path. That path is still
			// null if RotateIntoHistory never completed.
			Debug.LogError("[SaveGame] Slot file " + saveSlotId
				+ " stayed locked, save skipped this cycle: " + locked.Message);
			SaveFiles.RestoreFromHistory(saveSlotId, rotated);
		}
		catch (Exception corrupt)
		{
			// Any other exception moves the slot file aside and writes once more. This second
			// write runs outside the retry wrapper.
			Debug.LogError("[SaveGame] Slot file " + saveSlotId + " unreadable ("
				+ corrupt.Message + "). Quarantining and rewriting.");
			if (SaveFiles.QuarantineFile(SaveFiles.Slot(saveSlotId)))
			{
				WriteSlotFile();
			}
			else
			{
				Debug.LogError("[SaveGame] Could not quarantine slot " + saveSlotId + ", save skipped this cycle.");
				SaveFiles.RestoreFromHistory(saveSlotId, rotated);
			}
		}
		// These index writes run whether or not the slot file was written in this cycle.
		SaveFiles.IndexSave<float>("totalPlayTimeSeconds", totalPlayTimeSeconds);
		// The preview is stored in the index under "preview_" plus the slot id, and copied into
		// the save UI cache.
		SavePreviewData previewData = SavePreviewData.GenerateData();
		SaveFiles.IndexSave<SavePreviewData>("preview_" + saveSlotId, previewData);
		SaveUIManager.UpdateCacheEntry(saveSlotId, previewData);
		Debug.Log("Game Saved in Slot: " + saveSlotId);
	}

	// Serializes this store plus the world station to the current slot file,
	// replacing its content. The write truncates by design, so this must only
	// run once the old file has been rotated away from its canonical name.
	private void WriteSlotFile()
	{
		// The keys "playerStore" and "storeStation" must match the ones that LoadGame and
		// PreLoadStore read.
		using (ES3Writer writer = ES3Writer.Create(new ES3Settings(SaveFiles.Slot(saveSlotId))))
		{
			writer.Write("playerStore", this);
			writer.Write("storeStation", StoreStation.Instance);
			writer.Save();
		}
	}

	// 保存槽根物体复用: 同一 id 复用同一个根物体, 已销毁则重建.
	private Dictionary<string, GameItem> saveBags = new Dictionary<string, GameItem>();

	/// <summary>
	/// Returns the cached bag for this id while its element still exists. Otherwise it creates a
	/// new item through DirectoryMaster and caches it under the same id.
	/// </summary>
	private GameItem GetSaveBag(string id)
	{
		GameItem item;
		if (saveBags.TryGetValue(id, out item))
		{
			GameItemElement element = item as GameItemElement;
			if (element != null && !element.IsDestroyed())
			{
				return item;
			}
		}
		item = DirectoryMaster.Item(id, true);
		saveBags[id] = item;
		return item;
	}

	/// <summary>
	/// Attaching the element to the bag's content window detaches it from its live window, so
	/// EncodeNodes sees the inventory as the bag's content. The element is then attached back to
	/// pixelWindow, or left in the bag when pixelWindow is null.
	/// </summary>
	public string EncodeSaveItem(string id, PixelElement pixelElement, PixelWindow pixelWindow)
	{
		GameItem saveBag = GetSaveBag(id);
		saveBag.contentWindow.Attach(pixelElement);
		string json = JsonUtility.ToJson(new SaveState() { saveItems = SaveManager.EncodeNodes(saveBag) });
		if (pixelWindow != null) { pixelWindow.Attach(pixelElement); }
		return json;
	}

	public string EncodeItem(GameItem gameItem)
	{
		return JsonUtility.ToJson(new SaveState() { saveItems = SaveManager.EncodeNodes(gameItem) });
	}

	/// <summary>
	/// Loads the slot named by NewGameData into this existing instance. ES3.LoadInto overwrites the
	/// fields of this object and of StoreStation.Instance rather than creating new objects, so
	/// references to Instance stay valid. Repair steps, difficulty normalisation and mod hooks run
	/// before the inventories are decoded; feature reattachment, AlwayCall and permit replay run
	/// after.
	/// </summary>
	public void LoadGame()
	{
		saveSlotId = NewGameData.Instance.saveSlot;
		string loadFile = SaveFiles.ResolveLoadFile(NewGameData.Instance);
		if (!ES3.FileExists(loadFile))
		{
			// A saved slot id with no file on disk used to leave a half-loaded Instance.
			// Clear the stale entry from the index instead.
			Debug.LogError("[LoadGame] Save file missing for slot " + saveSlotId + ". Cleaning index.");
			SaveFiles.DeleteSlot(saveSlotId);
			return;
		}
		ModHook.FireOnGameLoadedInit();
		// === BEGIN v1.21.048000 场景启动值加载 ===
		SaveFiles.WithIORetry(() => ES3.LoadInto<PlayerStore>("playerStore", loadFile, this));
		SaveFiles.WithIORetry(() => ES3.LoadInto<StoreStation>("storeStation", loadFile, StoreStation.Instance));
		contrabandMarkupCritial = CONTRABAND_MARKUP_CRITICAL; // always reset to the current constant on load.
		StoreService.HealIntroducedAfterLoad();
		StoreClientData.HealButcherArrestAfterLoad();
		NetworkUpgrade.AddMissingAfterLoad(); // 读档时补加缺失网络.
		StoreReputation.AddMissingPerksAfterLoad(); // 读档时补加缺失声誉特性.
		// Normalise the short difficulty id and refresh the hardMode mirror.
		difficultyId = Difficulty.ResolveId(difficultyId, isHardMode);
		isHardMode = Difficulty.IsHardOrAbove();
		ModHook.FireOnDifficultyApplied(difficultyId);
		// === END v1.21.048000 ===
		saveSlotId = NewGameData.Instance.saveSlot;

		ModHook.FireOnGameLoadedEarly();
		totalPlayTimeSeconds = SaveFiles.IndexLoad<float>("totalPlayTimeSeconds", 0f);
		sessionStartTime = Time.realtimeSinceStartup;
		Debug.Log("Loaded Skip " + skipIntro.ToString());
		// The small inventory is chosen before the saved inventories are decoded into it.
		if (StartingPerk.IsMinimalist() || StartingPerk.IsAscetic())
		{
			EmporiumEntry.Instance.SetSmallInv();
		}
		LoadPower();
		StorePoster.LoadStorePoster();
		Shotgun.LoadShotgun();
		if (PCUIManager.Instance != null && PCUIManager.Instance.storePC != null)
		{
			PCUIManager.Instance.storePC.RefreshState();
		}
		ModHook.FireOnGameLoadedNormal();

		/// Init
		DecodeSaveItem(mainInvJSON, EmporiumEntry.Instance.invElement);
		DecodeSaveItem(backInvJSON, EmporiumEntry.Instance.backInvinvElement);
		DecodeSaveItem(hiddenInvJSON, EmporiumEntry.Instance.hiddenElement);
		DecodeSaveItem(showcaseInvJSON, EmporiumEntry.Instance.showcaseElement);
		DecodeSaveItem(soldInvJSON, EmporiumEntry.Instance.soldElement);
		DecodeSaveItem(hirelingInvJSON, EmporiumEntry.Instance.hirelingInv);

		DecodeSaveItem(vendingMachineInvJSON, EmporiumEntry.Instance.vendingMachineElement);
		DecodeSaveItem(vendingFountainInvJSON, EmporiumEntry.Instance.vendingFountainElement);

		// The trash can and dossier targets are the inventories inside those items' content
		// windows. The cast requires each child to be a GameInventory.
		DecodeSaveItem(trashcanInvJSON, (GameInventory)EmporiumEntry.Instance.trashcan.contentWindow.child);
		DecodeSaveItem(docInvJSON, (GameInventory)EmporiumEntry.Instance.dossier.contentWindow.child);
		// v1.48.048000 boombox cassette persistence and player headset save compatibility
		if (!string.IsNullOrEmpty(cassettePlayerInvJSON))
		{
			// The current cassette player is expelled first so the saved one takes its place. The
			// field is repointed only when decoding actually produced a child item.
			EmporiumEntry.Instance.cassettePlayerElement.Expel(EmporiumEntry.Instance.cassettePlayer);
			DecodeSaveItem(cassettePlayerInvJSON, EmporiumEntry.Instance.cassettePlayerElement);
			if (EmporiumEntry.Instance.cassettePlayerElement.childItem != null)
			{
				EmporiumEntry.Instance.cassettePlayer = EmporiumEntry.Instance.cassettePlayerElement.childItem;
			}
		}
		// All features are removed first, so after loading each item carries exactly the features
		// stored in savedItemFeatureList.
		List<GameItem> allPresentedItems = EmporiumEntry.Instance.GetAllItems();
		foreach (GameItem allPresentedItem in allPresentedItems)
		{
			allPresentedItem.RemoveAllFeature();
		}
		// When two items share a uniqueId, the first one found keeps the map entry and receives
		// the saved features.
		Dictionary<int, GameItem> itemMap = new Dictionary<int, GameItem>();
		foreach (GameItem allPresentedItem in allPresentedItems)
		{
			if (!itemMap.ContainsKey(allPresentedItem.uniqueId))
			{
				itemMap.Add(allPresentedItem.uniqueId, allPresentedItem);
			}
		}

		foreach (ItemFeature itemFeature2 in savedItemFeatureList)
		{
			if (itemMap.TryGetValue(itemFeature2.parentItemUniqueId, out GameItem itemFeatureParent))
			{
				itemFeatureParent.itemFeatures.Add(itemFeature2);
			}
		}
		savedItemFeatureList.Clear();

		// LoadInto overwrote saveSlotId with the value stored in the file. This assignment, like
		// the earlier ones, sets it back to the slot actually being loaded.
		saveSlotId = NewGameData.Instance.saveSlot;
		// Rebuilds state that is not stored in the save, such as the unseen minor client
		// dictionary, the faucet text and the PC screen visibility.
		AlwayCall();
		Debug.Log("activated barter count " + exchangeManager.activeBarter.Count);
		Debug.Log("Loaded save slot: " + saveSlotId);

		// Each vending object is shown only when unlocked, matching StartNewGame, which hides
		// both.
		if (isVendingMachineUnlocked)
		{
			StoreVendingMachine.Instance.gameObject.SetActive(true);
			StoreVendingMachine.Instance.UpdateSprite();
		}
		else
		{
			StoreVendingMachine.Instance.gameObject.SetActive(false);
		}
		if (isVendingFountainUnlocked)
		{
			StoreVendingFountain.Instance.gameObject.SetActive(true);
			StoreVendingFountain.Instance.UpdateSprite();
		}
		else
		{
			StoreVendingFountain.Instance.gameObject.SetActive(false);
		}


		// The flag is cleared so this load is tracked once. Loads that do not come from the main
		// menu are not tracked here.
		if (NewGameData.Instance.isLoadFromMainMenu)
		{
			NewGameData.Instance.isLoadFromMainMenu = false;
			EmporiumAnalytics.TrackLoadGame();
		}

		// v1.17.048000: replay all owned permit services on load so the
		// player's permission stays aligned with the records they hold,
		// then return any Shotgun they lost.
		PermitHelper.ReapplyPermits();
		Shotgun.ReturnIfLostWithPermit();

		ModHook.FireOnGameLoadedLate();
	}

	/// <summary>
	/// Returns a separate deserialized PlayerStore for the selected slot without touching Instance.
	/// Returns null when NewGameData is absent or its slot is -1.
	/// </summary>
	public static PlayerStore PreLoadStore()
	{
		if (NewGameData.Instance != null && NewGameData.Instance.saveSlot != -1)
		{
			return ES3.Load<PlayerStore>("playerStore", SaveFiles.ResolveLoadFile(NewGameData.Instance));
		}
		return null;
	}

	/// <summary>
	/// Decodes the JSON into a temporary bag and runs every load fix-up on every descendant item.
	/// It then moves only the bag's direct children into gameInventory, destroying any item the
	/// target refuses, and finally destroys the bag. With a null target it returns after the
	/// fix-ups without moving anything.
	/// </summary>
	public void DecodeSaveItem(string JSON, GameInventory gameInventory)
	{
		SaveState saveState = JsonUtility.FromJson<SaveState>(JSON);
		var saveBag = SaveManager.DecodeNodes(saveState.saveItems);

		var saveBagChildren = GraphUtils.FindAllChildrenType<GameItem>(saveBag);
		foreach (GameItem gameItem in saveBagChildren)
		{
			MachineHelper.LoadUpgrade(gameItem);
			SpriteHelper.UpdateWaterContainerSprite(gameItem);
			GeneralHelper.LoadLockItem(gameItem);
			PlantTraitList.LoadEdibleProduce(gameItem);
			PlantTraitList.LoadTasteFeature(gameItem);
			GeneralHelper.LoadNonOwnedToolTag(gameItem);
			GeneralHelper.LoadImportantStoryItemTag(gameItem);

			GeneralHelper.LoadHazardousWasteTag(gameItem);
			ScavHelper.LoadScavTokenTag(gameItem);
			LockHelper.LoadLockedContainer(gameItem);
			MachineBrokenHelper.LoadBrokenMachine(gameItem);


			MachineHelper.OnLoad(gameItem);
			MachineTurboBoosterAdv.LoadTurboBoostEligibleTag(gameItem);
			CurrentConverterHelper.OnLoad(gameItem);
			if (gameItem.onLoaded != null)
			{
				gameItem.onLoaded(gameItem);
			}
		}

		if (gameInventory == null) return;
		// ToList takes a snapshot, because Expel changes the children collection being walked.
		foreach (var child in saveBag.contentWindow.child.children.ToList())
		{
			((GameInventory)saveBag.contentWindow.child).Expel((GameItem)child);
			var childItem = child as GameItem;
			gameInventory.UncheckedAccept(childItem);
			GraphUtils.DestroyIfUnplaced(childItem, "load: target inventory refused a saved item");
		}
		saveBag.Destroy();
	}

	/// <summary>
	/// Refreshes state that depends on unlocks or is not saved. LoadGame calls this after the
	/// inventories are restored.
	/// </summary>
	public void AlwayCall()
	{
		if (isCartelExited)
		{
			StoreReputation.RemoveCartelFaction();
		}
		// GUTTERFLOW_TAP is checked first, so its description wins when both taps are unlocked.
		// With neither tap unlocked, the faucet text is left as it is.
		if (NetworkUpgrade.IsUnlocked("GUTTERFLOW_TAP"))
		{
			EmporiumEntry.Instance.faucet.shortDescription = LocHelper.GetLocalizedMechanic("mech_gutterflow_tap");
		}
		else if (NetworkUpgrade.IsUnlocked("RUSTWATER_TAP"))
		{
			EmporiumEntry.Instance.faucet.shortDescription = LocHelper.GetLocalizedMechanic("mech_rustwater_tap");
		}
		// unseenMinorDict holds Func delegates and is marked ES3NonSerializable, so it is rebuilt
		// here.
		StoreClientListMinor.InitUnseenMinorDict();
		StoreStation.Instance.storeEventManager.CheckBlackOutEvent(true);
		// The PC screen object is shown or hidden to follow the marketplace requests unlock.
		if (NetworkUpgrade.IsMarketplaceRequestsUnlocked())
		{
			StoreUIManager.Instance.pcScreenObject.gameObject.SetActive(true);
		}
		else
		{
			StoreUIManager.Instance.pcScreenObject.gameObject.SetActive(false);
		}
	}

	public void DebugInit()
	{
	}

	public bool CanStartDay()
	{
		return true;
	}

	public void OpenShutter()
	{
		storeState = StoreState.OPEN;
		AchievementTracker.Instance.CheckShiny();
	}

	/// <summary>
	/// Morning perks bring in special waiting clients. Each SetupWaitingClient call replaces
	/// currentClientInstance, so when several perks apply, the last call's client is the one at the
	/// counter. The "lou" morning visit happens only if no client is present by then and
	/// CanLouMorningVisit allows the day.
	/// </summary>
	public void OnLateShutterOpen()
	{

		// The rumor event needs the LLTIPS perk and a passing RNG.Roll(4).
		if (StoreReputation.IsPerkUnlocked("LLTIPS") && RNG.Roll(4))
		{
			StoreStation.Instance.storeEventManager.PickRumorEvent();
		}
		if (StoreReputation.IsPerkUnlocked("LLLYNCH"))
		{
			SetupWaitingClient("mob");
		}

		if (StoreReputation.IsPerkUnlocked("SEC_IMMEDIATE_ARREST"))
		{
			SetupWaitingClient("sec");
		}
		if (StoreReputation.IsPerkUnlocked("UL_HITMAN"))
		{
			SetupWaitingClient("hitman");
		}
		if (StoreReputation.IsPerkUnlocked("REV_HIT"))
		{
			SetupRevBombing();
		}
		if (StoreReputation.IsPerkUnlocked("CARTEL_RETIRED"))
		{
			SetupWaitingClient("cartel");
		}
		if (currentClientInstance == null && StoreClientData.CanLouMorningVisit(StoreStation.Instance.dayCounter))
		{
			SetupWaitingClient("lou");
		}
	}

	/// <summary>
	/// Advances StoreStation's day, then the rent countdown, then the daily updates for mislabel
	/// settlement, clients, security, after-hours events and the commissary.
	/// </summary>
	public void BeginDay()
	{
		StallWatchdog.Crumb("begin day");
		StoreStation.Instance.StartDay();
		// Counts down toward the weekly payment; the payment methods set it back to 7.
		Instance.dayUntilRent--;
		VendingMachineHelper.SettleMislabelledSales();
		storeClientManager.OnNewDay();
		secData.OnNewDay();
		AfterhourEvents.OnNewDay();
		commissaryData.OnNewDay();
	}

	/// <summary>
	/// Called from EndDay. Refreshes every service's cost and takes one night off the cooldown of
	/// each unlocked service, stopping at 0. EndNight sets the cooldown of each in-use service back
	/// to totalCooldown.
	/// </summary>
	public void UpdateServiceCost()
	{
		foreach (var serv in storeService)
		{
			serv.UpdateCost();
			if (serv.unlocked && serv.currentCooldown > 0)
			{
				serv.currentCooldown--;
			}
		}
	}

	/// <summary>
	/// Puts a c4_set item on the front counter and starts the "bombed" sequence.
	/// </summary>
	public void SetupRevBombing()
	{
		var bomb = DirectoryMaster.Item("c4_set", true);
		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvinvElement, bomb);
		StoreUIManager.Instance.TriggerBombing("bombed");
	}

	/// <summary>
	/// Shows the client as already arrived (plus both sec figures for "mob" and "sec"), picks
	/// sprites for the id, builds the matching morning client and starts its dialogue. An id not
	/// handled here still shows the arrival and runs the morning dialogue, but leaves
	/// currentClientInstance unchanged.
	/// </summary>
	public void SetupWaitingClient(string id)
	{
		StoreUIManager.Instance.clientGameObject.SetImmediatlyArrive();
		if (id.Equals("mob"))
		{
			StoreUIManager.Instance.secGameObject.SetImmediatlyArrive();
			StoreUIManager.Instance.secGameObject2.SetImmediatlyArrive();
			StoreUIManager.Instance.secGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomLowerLevelSpriteName());
			StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomLowerLevelSpriteName());
			StoreUIManager.Instance.secGameObject2.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomLowerLevelSpriteName());
			currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListMorning.CreateMobLeader());
		}
		else if (id.Equals("sec"))
		{
			StoreUIManager.Instance.secGameObject.SetImmediatlyArrive();
			StoreUIManager.Instance.secGameObject2.SetImmediatlyArrive();
			StoreUIManager.Instance.secGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomSecSpriteName());
			StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomSecSpriteName());
			StoreUIManager.Instance.secGameObject2.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomSecSpriteName());
			currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListMorning.CreateSecLeader());
		}
		else if (id.Equals("hitman"))
		{
			StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomMercSpriteName());
			currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListMorning.CreateULHitman());
		}
		else if (id.Equals("cartel"))
		{
			StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite(SpriteDict.GetRandomShadySpriteName());
			currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListMorning.CreateCartelRetired());
		}
		else if (id.Equals("lou"))
		{
			StoreUIManager.Instance.clientGameObject.image.sprite = SpriteDict.Instance.ShowClientSprite("wanted5");
			currentClientInstance = StoreClientInstance.CreateClientInstance(StoreClientListWanted.CreateWanted5Morning());
		}
		StoreUIManager.Instance.RunMorningDialogue();
	}

	/// <summary>
	/// Runs when the shutter opens: settles crime trackers, resolves sold items, clears the
	/// call-next flag and shutter lock, generates the day's clients and admits due future visits.
	/// Only then are nulls purged, so nulls from either source are gone before the queue is logged
	/// and the counters refreshed.
	/// </summary>
	public void OnShutterOpened()
	{
		if (StoreStation.Instance.dayCounter >= newspaperUnlockDay)
		{
			isNewspaperUnlocked = true;
		}
		CheckCrime();
		SoldItem.HandleSoldItem();
		callNextWhenPossible = false;
		Instance.lockShutterButtonFlag = 0;
		storeClientManager.GenerateClient();
		HandleFutureClientQueue();

		// 清除 null 的 StoreClient 条目, 免得下游空引用.
		int clientsRemoved = storeClientManager.clientStack.RemoveAll(c => c == null);
		if (clientsRemoved > 0)
		{
			Debug.Log($"<color=red>Removed {clientsRemoved} null clients.</color>");
		}
		LogQueuedClient();
		RefreshCounterItem();
	}

	/// <summary>
	/// Logging only. Valid ids are joined into one line, and each client with a null id, and each
	/// null entry, gets its own log line.
	/// </summary>
	public void LogQueuedClient()
	{
		string clientsInQueue = "";
		foreach (StoreClient client in storeClientManager.clientStack)
		{
			if (client != null && client.identifier != null)
			{
				clientsInQueue = clientsInQueue + client.identifier + ", ";
			}
			else if (client != null)
			{
				Debug.Log("A StoreClient do not have a valid ID" + client.displayName);
			}
			else
			{
				Debug.Log("A StoreClient is not correctly initialized");
			}
		}

		Debug.Log(clientsInQueue);
	}

	/// <summary>
	/// Takes clients first in, first out from index 0, after HoldBackQueuedPopCultureClients has
	/// run. An empty stack leaves the current client unchanged.
	/// </summary>
	public void GetNextClient()
	{
		storeClientManager.HoldBackQueuedPopCultureClients();
		if (storeClientManager.clientStack.Count != 0)
		{
			StoreClient storeClient = storeClientManager.clientStack[0];
			StoreClientMono.Instance.image.sprite = SpriteDict.Instance.ShowClientSprite(storeClient.GetSprite());
			storeClientManager.clientStack.RemoveAt(0);
			storeClientManager.TrackClientVisit(storeClient);
			RunStats.OnCustomerArrived(storeClient);
			// Reset the per-customer negotiation target before constructing the new
			// client instance, otherwise the previous customer's deal item lingers.
			NegociationUIManager.Instance.currentNegociatedItem = null;
			StallWatchdog.Crumb("client " + storeClient.identifier);
			currentClientInstance = StoreClientInstance.CreateClientInstance(storeClient);
		}
	}

	/// <summary>
	/// Calling a client needs a non-empty queue, no shooting, shootout or arrest in progress, and
	/// an empty counter. Each failing check returns false on its own.
	/// </summary>
	public bool CanNextClient()
	{
		if (storeClientManager.clientStack.Count == 0)
		{
			return false;
		}
		// Also block while the previous client is being shot or arrested,
		// so ringing the bell cannot stack a second client.
		if (StoreUIManager.Instance.isShot || isHandlingShootout)
		{
			return false;
		}
		if (isClientBeingArrested)
		{
			return false;
		}
		if (currentClientInstance != null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The arrival animation is queued only after CanNextClient has passed and a client was taken
	/// from the queue.
	/// </summary>
	public void TryCallNextClient()
	{
		if ((PlayerStore.Instance.CanNextClient()))
		{
			PlayerStore.Instance.GetNextClient();
			StoreUIManager.Instance.QueueClientArriveAnimation();
		}
	}

	public bool IsClientPresent()
	{
		if (currentClientInstance != null)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false both when no client is present and when the present client is not dismissable.
	/// </summary>
	public bool IsClientDimissable()
	{
		if (currentClientInstance != null)
		{
			if (currentClientInstance.GetClientBlueprint().dismissable)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Stores a future visit counted in service days; HandleFutureClientQueue decrements it at each
	/// OnShutterOpened and admits it at 0. Queued with day 2 while OPEN or CLOSED, it drops to 1 at
	/// the next opening and reaches 0, and is admitted, at the one after. Queued in MORNING, it is
	/// stored as 3, drops to 2 at this morning's opening, and is admitted on that same later day.
	/// </summary>
	public void QueueFuturClient(string storeClientId, int day)
	{
		if (storeState == StoreState.CLOSED)
		{
			futurStoreClientIdQueue.Add(storeClientId);
			futurStoreClientDayQueue.Add(day);
		}
		else if (storeState == StoreState.OPEN)
		{
			futurStoreClientIdQueue.Add(storeClientId);
			futurStoreClientDayQueue.Add(day);
		}
		else if (storeState == StoreState.MORNING)
		{
			futurStoreClientIdQueue.Add(storeClientId);
			// Queued during the MORNING window: HandleFutureClientQueue runs at this
			// day's OnShutterOpened, so this visit needs one extra day or it would
			// land one service day earlier than intended.
			futurStoreClientDayQueue.Add(day + 1);
		}
	}

	/// <summary>
	/// Works in three passes: decrement every non-null entry, remove null ids together with their
	/// days, then admit every entry at 0 or below. The first pass indexes the id list by the day
	/// list's count, so both lists must have the same length.
	/// </summary>
	public void HandleFutureClientQueue()
	{
		if (futurStoreClientDayQueue.Count == 0) { return; }
		// Validate the two parallel queues before indexing/mutating them.
		for (int i = 0; i < futurStoreClientDayQueue.Count; i++)
		{
			if (futurStoreClientIdQueue[i] == null)
			{
				Debug.Log("<color=red>A future client is null</color>");
			}
			else
			{
				futurStoreClientDayQueue[i]--;
				Debug.Log("Future Client Queue: " + futurStoreClientIdQueue[i] + "/ In " + futurStoreClientDayQueue[i]);
			}
		}

		int nullIdRemoved = 0;
		for (int i = futurStoreClientIdQueue.Count - 1; i >= 0; i--)
		{
			if (futurStoreClientIdQueue[i] == null)
			{
				futurStoreClientIdQueue.RemoveAt(i);
				futurStoreClientDayQueue.RemoveAt(i);
				nullIdRemoved++;
			}
		}
		if (nullIdRemoved > 0)
		{
			Debug.Log($"<color=red>Removed {nullIdRemoved} null clients from the future queue.</color>");
		}

		// Admit every ready visit with an index walk.
		int idx = 0;
		while (idx < futurStoreClientIdQueue.Count)
		{
			if (futurStoreClientDayQueue[idx] <= 0)
			{
				storeClientManager.AddClient(StoreClientListDict.CreateStoreClient(futurStoreClientIdQueue[idx]));
				futurStoreClientIdQueue.RemoveAt(idx);
				futurStoreClientDayQueue.RemoveAt(idx);
				continue; // do not advance: the next element slides into this index.
			}
			idx++;
		}
	}

	public void PayRentCheck()
	{
		CanPayRent();
	}

	/// <summary>
	/// Scales the base rent by the difficulty multiplier and truncates the result. With a
	/// multiplier of 1.1, 200 becomes 220 and 215 becomes 236 (236.5 truncated).
	/// </summary>
	public void RentIncrease()
	{
		rentValue = (int)(rentValue * Difficulty.Rules.rentIncreaseMultiplier);
	}

	/// <summary>
	/// The amount owed includes the missed rent carried in temporaryRent. Having exactly that much
	/// cash passes.
	/// </summary>
	public bool CanPayRent()
	{
		if (playerCash >= rentValue + temporaryRent)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Charges the base plus the carried rent, then raises the base for the next week and clears
	/// the carried amount. For example, rent 200 with 50 carried and 600 in cash leaves 350.
	/// </summary>
	public void OnRentPaid()
	{
		dayUntilRent = 7;
		EmporiumAudioPlayer.Instance.PlayRegister();
		int rentAmount = rentValue + temporaryRent;
		playerCash -= rentAmount;
		RunStats.OnRentPaid(rentAmount, playerCash);
		RentIncrease();
		temporaryRent = 0;
	}

	/// <summary>
	/// A missed week adds the whole base rent to temporaryRent and still raises the base. Missing
	/// 200 therefore makes the next amount due the raised base plus 200. It also sets the
	/// LANDLORD_GRACE upgrade state to 1.
	/// </summary>
	public void OnRentNotPaid()
	{
		NetworkUpgrade.GetUpgradeById("LANDLORD_GRACE").state = 1;
		dayUntilRent = 7;
		temporaryRent += rentValue;
		RunStats.OnRentMissed();
		RentIncrease();
	}

	/// <summary>
	/// Adds the time since the last save or load to the saved run time, so the value stays current
	/// between saves.
	/// </summary>
	public float GetCurrentRunPlayTime()
	{
		return runPlayTimeSeconds + (Time.realtimeSinceStartup - sessionStartTime);
	}

	public float GetCurrentTotalPlayTime()
	{
		return totalPlayTimeSeconds + (Time.realtimeSinceStartup - sessionStartTime);
	}

	/// <summary>
	/// Derived from dayCounter alone, not from dayUntilRent. Day 10 gives (7 - 3) % 7 = 4, and any
	/// multiple of 7 gives 0.
	/// </summary>
	public int GetRentDayCounter()
	{
		int dayCounter = StoreStation.Instance.dayCounter;
		return (7 - (dayCounter % 7)) % 7;
	}

	public int GetLoanDayCounter()
	{
		return dayUntilLoan;
	}

	/// <summary>
	/// Records analytics and the final run stats before showing the UI. Each known ending picks its
	/// localized reason and description, and the two buyout endings also pass true. An unknown
	/// ending shows the rent texts.
	/// </summary>
	public void ExecuteGameOver(string ending = "rent")
	{
		EmporiumAnalytics.TrackGameOver(ending);
		RunStats.OnRunEnded(StoreStation.Instance.dayCounter, GetTotalEstimatedValue(), playerCash);
		GameOverUIManager.Instance.SetEnding(ending);
		if (ending.Equals("rent"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_rent_reason"), LocHelper.GetLocalizedMechanic("mech_end_rent_desc"));
		}
		else if (ending.Equals("arrest"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_arrest_reason"), LocHelper.GetLocalizedMechanic("mech_end_arrest_desc"));
		}
		else if (ending.Equals("execution"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_execution_reason"), LocHelper.GetLocalizedMechanic("mech_end_execution_desc"));
		}
		else if (ending.Equals("buyout"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_buyout_reason"), LocHelper.GetLocalizedMechanic("mech_end_buyout_desc"), true);
		}
		else if (ending.Equals("buyout_mortgage"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_buyout_reason"), LocHelper.GetLocalizedMechanic("mech_end_buyout_mortgage_desc"), true);
		}
		else if (ending.Equals("repo"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_repo_reason"), LocHelper.GetLocalizedMechanic("mech_end_repo_desc"));
		}
		else if (ending.Equals("mob"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_mob_reason"), LocHelper.GetLocalizedMechanic("mech_end_mob_desc"));
		}
		else if (ending.Equals("sec"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_sec_reason"), LocHelper.GetLocalizedMechanic("mech_end_sec_desc"));
		}
		else if (ending.Equals("hitman"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_hitman_reason"), LocHelper.GetLocalizedMechanic("mech_end_hitman_desc"));
		}
		else if (ending.Equals("sentinel"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_sentinel_reason"), LocHelper.GetLocalizedMechanic("mech_end_sentinel_desc"));
		}
		else if (ending.Equals("bombed"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_bombed_reason"), LocHelper.GetLocalizedMechanic("mech_end_bombed_desc"));
		}
		else if (ending.Equals("lou_bombed"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_bombed_reason"), LocHelper.GetLocalizedMechanic("mech_end_lou_bombed_desc"));
		}
		else if (ending.Equals("lou_bombed_debt"))
		{
			// Distinct line: Lou placed the bomb over OUR debt, not because we did business with him — the generic lou desc misled the player.
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_bombed_reason"), LocHelper.GetLocalizedMechanic("mech_end_lou_debt_desc"));
		}
		else if (ending.Equals("cartel_retired"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_cartel_retired_reason"), LocHelper.GetLocalizedMechanic("mech_end_cartel_retired_desc"));
		}
		else if (ending.Equals("vendor_permit"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_vendor_permit_reason"), LocHelper.GetLocalizedMechanic("mech_end_vendor_permit_desc"));
		}
		else if (ending.Equals("aug"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_aug_reason"), LocHelper.GetLocalizedMechanic("mech_end_aug_desc"));
		}
		else if (ending.Equals("reactor"))
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_reactor_reason"), LocHelper.GetLocalizedMechanic("mech_end_reactor_desc"));
		}
		else
		{
			GameOverUIManager.Instance.DisplayUI(LocHelper.GetLocalizedMechanic("mech_end_rent_reason"), LocHelper.GetLocalizedMechanic("mech_end_rent_desc"));
		}
	}

	public int GetRentValue()
	{
		return rentValue + temporaryRent;
	}

	/// <summary>
	/// Must only be called while a client is at the counter.
	/// </summary>
	public bool CanDismissCurrentClient()
	{
		return currentClientInstance.GetClientBlueprint().dismissable;
	}

	// Player-initiated refusal. Fires the client's dismiss interceptor once.
	public void TryPlayerDismissCurrentClient(bool callNextWhenPossible = true)
	{
		// The interceptor is cleared before it runs, so it fires at most once even if it returns
		// false or throws. Returning true cancels this dismissal.
		if (currentClientInstance != null)
		{
			StoreClient client = currentClientInstance.GetClientBlueprint();
			Func<bool> intercept = client.tryInterceptDismiss;
			if (intercept != null)
			{
				client.tryInterceptDismiss = null;
				if (intercept()) return;
			}
		}
		DismissCurrentClient(callNextWhenPossible);
	}

	/// <summary>
	/// Does nothing when the counter is empty. Otherwise it records the client, runs the aug hook
	/// only if the client was not shot, and runs OnDismiss. It then clears the client and
	/// deal-maker state, removes unowned items from both counters, and starts the leaving
	/// animation. Finally it sets callNextWhenPossible, which the autoCallNext option forces to
	/// true.
	/// </summary>
	public void DismissCurrentClient(bool callNextWhenPossible = true, bool right = true, bool interruptDialog = true, bool animate = true)
	{
		if (currentClientInstance != null)
		{
			Instance.lastVisitedClient = currentClientInstance;
			if (currentClientInstance.GetClientBlueprint().isAug && !StoreUIManager.Instance.isShot)
			{
				AugHelper.OnAugLeftAlive();
			}
			if (currentClientInstance.GetClientBlueprint().OnDismiss != null)
			{
				currentClientInstance.GetClientBlueprint().OnDismiss();
			}
			currentClientInstance = null;
			dealMakerBargainBonus = 0;
			dealMakerActivatedThisCustomer = false;
			RemoveNotOwnedItemFromTable();
			EmporiumEntry.Instance.RemoveTemporaryClientFeatureFromItems();
			NegociationUIManager.Instance.currentNegociatedItem = null;
			StoreUIManager.Instance.OnClientStartLeaving(right, animate);
			InspectionUIManager.Instance.CloseConfrontPanel();
			Instance.callNextWhenPossible = callNextWhenPossible;
			if (EmporiumOption.Instance.autoCallNext)
			{
				instance.callNextWhenPossible = true;
			}
			if (interruptDialog)
			{
				DialogUIManager.Instance.InterruptDialog();
				DialogUIManager.Instance.HideChoiceBubble();
			}
		}
	}

	/// <summary>
	/// Drops any dragged item, then destroys every unowned item on the front and back counters,
	/// returning the player's gun parts first. Both loops run backwards, so destroying an item
	/// cannot make the loop skip the next one.
	/// </summary>
	public void RemoveNotOwnedItemFromTable()
	{
		EmporiumEntry.Instance.DeselectDragItem(true);
		for (int i = EmporiumEntry.Instance.frontInvinvElement.childItems.Count - 1; i >= 0; i--)
		{
			if (!GeneralHelper.IsItemOwned(EmporiumEntry.Instance.frontInvinvElement.childItems[i]))
			{
				GunHelper.ReturnPlayerParts(EmporiumEntry.Instance.frontInvinvElement.childItems[i]);
				EmporiumEntry.Instance.frontInvinvElement.childItems[i].Destroy();
			}
		}
		for (int i = EmporiumEntry.Instance.backInvinvElement.childItems.Count - 1; i >= 0; i--)
		{
			if (!GeneralHelper.IsItemOwned(EmporiumEntry.Instance.backInvinvElement.childItems[i]))
			{
				GunHelper.ReturnPlayerParts(EmporiumEntry.Instance.backInvinvElement.childItems[i]);
				EmporiumEntry.Instance.backInvinvElement.childItems[i].Destroy();
			}
		}
	}

	/// <summary>
	/// Closes the store: the state becomes CLOSED, queued clients are dismissed, and service costs
	/// and cooldowns are updated.
	/// </summary>
	public void EndDay()
	{
		StallWatchdog.Crumb("end day");
		storeState = StoreState.CLOSED;
		Debug.Log("Ending Day");
		storeClientManager.DismissClientStack();
		UpdateServiceCost();
	}

	/// <summary>
	/// Runs the night in a fixed order: clear the counter, record the day's stats, settle power,
	/// run the early slot-item pass, charge in-use services, and run every nightly handler. Then
	/// come the three slot-item passes interleaved with hopper windows, and finally the switch to
	/// MORNING. Each handler sees the cash and flags the earlier ones left behind.
	/// </summary>
	public void EndNight()
	{
		// Clear any customer still standing at the counter before the day's books
		// close, so the dialogue does not keep running into the next morning.
		if (currentClientInstance != null)
		{
			StoreUIManager.Instance.HideClient();
			DismissCurrentClient(false);
		}
		StoreUIManager.Instance.ClearArrestState();
		RunStats.OnDayEnded(StoreStation.Instance.dayCounter, GetTotalEstimatedValue(), playerCash);
		ModHook.FireOnGoingSleepEarly();
		Instance.projectorAttractivenessBonus = 0;
		ReactorHelper.OnNight();
		// Refresh isPowerOn once per night after every source has settled (own upgrade,
		// power hijack, power service, reactor). HandlePower (log text) runs later.
		UpdatePowerState();
		// isNightCycle stays true across all three slot-item passes and is turned off after the
		// last one.
		CurrentConverterHelper.isNightCycle = true;
		// === BEGIN v1.12.1 夜间周期 ===
		// 器械完整槽物品的周期结算 委托统一
		FindAllItem().ForEach(i => i.onCycleEndEarlySlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory()));


		// === END v1.12.1 ===

		List<string> upkeepServiceIds = new List<string>
		{
			"INSURANCE_SERVICE",
			"BUY_REFERAL",
			"SELL_REFERAL",
			"WILD_FIXER",
			"CRIMINEL_NETWORK"
		};

		// Every unlocked service in use is charged its cost with no cash check, so cash can go
		// below 0. Upkeep services also return part of the cost as wildFavor, truncated; for
		// example, a cost of 40 with a refund rate of 0.25 gives 10.
		foreach (var service in storeService)
		{
			if (service.unlocked && service.isUsing)
			{
				if (upkeepServiceIds.Contains(service.id))
				{
					wildFavor += (int)(service.cost * Difficulty.Rules.wildServiceFavorRefund);
				}
				playerCash -= service.cost;
				RunStats.OnServicePaid(service.id, service.cost);
				service.currentCooldown = service.totalCooldown;
			}
		}

		ModHook.FireOnHandlingNightlyServicesEarly();
		HandleOtherServices();
		HandleJanitorial();
		HandlePower();
		HandleInsurance();
		HandleBuyerReferal();
		HandleSellerReferal();
		HandleCriminelNetwork();
		HandleVandalism();
		HandleButcherHunting();
		LouBombHelper.OnNight();
		LouOperativeHelper.OnNight();
		UseCountHelper.OnNight();
		HandleInspectionEarlyWarning();
		HandleWantedPersonVistedCheck();
		HandleUpgradeTip();
		HandleSecurityWarning();
		HandleAugWarning();
		HandleOperation();
		HandleAfterhourDebuff();
		StartingPerkContent.HandleAgoraphobiaReady();
		ModHook.FireOnHandlingNightlyServicesLate();
		expeditionData.OnDayEnd();
		// Promotions reset on nights when the day counter is a multiple of 7.
		if (StoreStation.GetDayCounter() % 7 == 0)
		{
			exchangeManager.ResetPromotional();
		}
		healthData.OnSleep();
		StorePhoneClient.OnEndDay();
		EmporiumEntry.Instance.ClearFrontInv();
		DebrisHelper.OnNight();
		ChemicalHelper.RunNightlyChemicalSimulation();
		MachineFridge.ClearColdMarkers();
		// Each slot-item pass calls FindAllItem again, so the next pass sees items created or
		// destroyed by an earlier pass or hopper window.
		HopperHelper.RunWindow(1);
		// 器械完整槽物品的周期结算 委托统一
		FindAllItem().ForEach(i =>
		{
			StolenHelper.UpdateStolenItem(i);
			i.onCycleEndSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory());
		});
		HopperHelper.RunWindow(2);
		// 器械完整槽物品的周期结算 委托统一
		FindAllItem().ForEach(i => i.onCycleEndLateSlotItemFunc?.Invoke(i, i.parentInventory, i.GetIncompleteSlotInInventory()));
		HopperHelper.RunWindow(3);
		CurrentConverterHelper.isNightCycle = false;
		MachineFridge.HandleColdFeatureExpiry();

		// The store enters MORNING only after every night handler has run.
		instance.storeState = StoreState.MORNING;
		Instance.lockShutterButtonFlag = 0;

		if (EmporiumEntry.Instance.vendingFountainElement.childItem != null)
		{
			EmporiumEntry.Instance.vendingFountainElement.childItem.contentWindow.Hide();
		}
		if (EmporiumEntry.Instance.vendingMachineElement.childItem != null)
		{
			EmporiumEntry.Instance.vendingMachineElement.childItem.contentWindow.Hide();
		}
		ModHook.FireOnGoingSleepLate();
	}

	/// <summary>
	/// Collects items from the store windows, keeps only those tagged IS_OWNED_TAG when isOwn is
	/// true, and removes items that appear in more than one window.
	/// </summary>
	public List<GameItem> FindAllItem(bool isOwn = true)
	{
		List<GameItem> items = new List<GameItem>();
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.frontInvWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.backInvWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.backInvinvElementCounter));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.invWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.showcaseWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.trashInvWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.docInvWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.hiddenWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.afterhourWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.vendingFountainWindow));
		items.AddRange(GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.vendingMachineWindow));
		if (isOwn)
		{
			items = items.Where(item => item.IsTag("IS_OWNED_TAG")).ToList();
		}
		return items.Distinct().ToList();
	}

	/// <summary>
	/// Checks owned items only, and compares each item's identifier, not its unique id.
	/// </summary>
	public bool IsPlayerOwnThisItem(string id)
	{
		List<GameItem> items = FindAllItem();
		foreach (GameItem item in items)
		{
			if (item.identifier.Equals(id))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The day cannot end while any queued or present client is not dismissable.
	/// </summary>
	public bool CanEndDay()
	{
		foreach (StoreClient sc in storeClientManager.clientStack)
		{
			if (!sc.dismissable)
			{
				return false;
			}
		}
		if (currentClientInstance != null)
		{
			if (!currentClientInstance.GetClientBlueprint().dismissable)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The referral and criminal-network handlers only write the night log; EndNight charges for
	/// these services earlier.
	/// </summary>
	public void HandleBuyerReferal()
	{
		if (!StoreService.GetBuyReferalService().unlocked)
		{
			return;
		}
		if (StoreService.GetBuyReferalService().isUsing)
		{
			NightLog.BuyerReferral();
		}
	}

	public void HandleSellerReferal()
	{
		if (!StoreService.GetSellReferalService().unlocked)
		{
			return;
		}
		if (StoreService.GetSellReferalService().isUsing)
		{
			NightLog.SellerReferral();
		}
	}

	public void HandleCriminelNetwork()
	{
		if (!StoreService.GetCriminelNetworkService().unlocked)
		{
			return;
		}
		if (StoreService.GetCriminelNetworkService().isUsing)
		{
			NightLog.CriminalNetwork();
		}
	}

	/// <summary>
	/// Warns only when the service is unlocked and in use, SEC_VIP is not unlocked, and a countdown
	/// is active. With 3 days left it logs the two-day warning, with 2 "tomorrow", and with 1
	/// "imminent".
	/// </summary>
	public void HandleInspectionEarlyWarning()
	{
		if (!StoreService.GetInspectionEarlyWarningService().unlocked)
		{
			return;
		}
		if (StoreReputation.IsPerkUnlocked("SEC_VIP"))
		{
			return;
		}
		if (!storeClientManager.IsInspectionCountdownActive())
		{
			return;
		}
		if (StoreService.GetInspectionEarlyWarningService().isUsing)
		{
			if (instance.storeClientManager.dayUntilInspection == 3)
			{
				NightLog.InspectionWarningIn2Days();
			}
			if (instance.storeClientManager.dayUntilInspection == 2)
			{
				NightLog.InspectionWarningTomorrow();
			}
			if (instance.storeClientManager.dayUntilInspection == 1)
			{
				NightLog.InspectionWarningImminent();
			}
		}
	}

	/// <summary>
	/// Logs and tracks an unreported wanted visit, then clears the four daily fields every night,
	/// whether or not a visit happened.
	/// </summary>
	public void HandleWantedPersonVistedCheck()
	{
		if (wantedPersonVisitedToday && !correctReportFileToday)
		{
			NightLog.WantedPersonVisited(wantedPersonVisitedName);
			EmporiumAnalytics.TrackWantedNotReported();
		}
		wantedPersonVisitedName = "";
		wantedPersonVisitedId = "";
		wantedPersonVisitedToday = false;
		correctReportFileToday = false;
	}

	/// <summary>
	/// Tips once cash reaches four times the amount now due; with 220 due, that is 880.
	/// </summary>
	public void HandleUpgradeTip()
	{
		if (playerCash >= GetRentValue() * 4)
		{
			// Have enough money to reupgrade security system
			NightLog.UpgradeTip();
		}
	}

	public void HandleSecurityWarning()
	{
		if (secData.IsStringOperation())
		{
			NightLog.StingOperationWarning();
		}
		if (secData.evidenceLevel > 90)
		{
			NightLog.SecurityInvestigationNearComplete();
		}
	}

	/// <summary>
	/// Looks at the next service day. Without AugMenace, no warning is given when tomorrow is the
	/// introduction day plus 1 or plus 6, and a due all-clear also suppresses it. Otherwise it logs
	/// every night on which tomorrow has reached nextAugSpawnDay; a spawn day of 20 warns from the
	/// night when dayCounter is 19.
	/// </summary>
	public void HandleAugWarning()
	{
		if (!Difficulty.Rules.augWarning) return; // easy: shakedown letter skipped, augs still arrive
		if (!isAugIntroduced || isAugEnded) return;
		if (nextAugSpawnDay < 0) return; // guard not yet chosen, no warning to peek at
		// Tease the next service day.
		int warningDay = StoreStation.Instance.dayCounter + 1;
		int augStartDay = GetAugIntroducedDay();
		if (!StartingPerk.IsAugMenace())
		{
			if (warningDay == augStartDay + 1 || warningDay == augStartDay + 6) return; // grace window
		}
		if (IsAugAllClearDue(warningDay)) return; // announced tomorrow, aug will not arrive
		// Fire once the next service day reaches the projected arrival day.
		if (warningDay >= nextAugSpawnDay)
		{
			NightLog.AugIncoming();
		}
	}

	public void HandleOperation()
	{
		StoreStation.Instance.storeOperationManager.OnDayStart();
	}

	public void HandleAfterhourDebuff()
	{
		if (healthData.wentToAfterhoursLastNight && !StartingPerk.IsShortSleeper())
		{
			NightLog.AfterhourDebuff();
		}
	}

	/// <summary>
	/// Every wanted client is added to arrestedClients. Only a non-stealth one is recorded for the
	/// nightly unreported-visit check, which also resets correctReportFileToday.
	/// </summary>
	public void OnCriminalVisit(StoreClient storeClient)
	{
		if (!storeClient.isWanted)
		{
			return;
		}
		storeClientManager.arrestedClients.Add(storeClient.identifier);
		if (!storeClient.isStealthWanted)
		{
			wantedPersonVisitedName = storeClient.realName;
			wantedPersonVisitedId = storeClient.identifier;
			wantedPersonVisitedToday = true;
			correctReportFileToday = false;
		}
	}

	/// <summary>
	/// Acts on the fixer service's isUsing without checking whether it is unlocked.
	/// </summary>
	public void HandleOtherServices()
	{
		if (StoreService.GetWildFixerService().isUsing)
		{
			secData.OnFixerUsed();
			NightLog.FixerUsed();
		}
	}

	/// <summary>
	/// Without janitorial service, garbage rises by 2 per night up to 10, so 9 becomes 10, not 11.
	/// With it, the exchange is reset and rerun when unlocked and BM_DISTRUSTED is not unlocked;
	/// trash is then cleared, the exchange buffer transferred and any vandalism cleaned up.
	/// </summary>
	public void HandleJanitorial()
	{
		if (!StoreService.GetJanitorialService().unlocked)
		{
			return;
		}
		if (!StoreService.GetJanitorialService().isUsing)
		{
			// Not Using Janitorial
			garbageLevel += 2;
			if (garbageLevel > 10)
			{
				garbageLevel = 10;
			}
			NightLog.StorefrontNotCleaned(NightLog.GetGarbageDescription(garbageLevel));
		}
		else
		{
			// Using Janitorial
			if (exchangeManager.isExchangeUnlocked && !StoreReputation.IsPerkUnlocked("BM_DISTRUSTED"))
			{
				exchangeManager.Reset();
				exchangeManager.HandleExchange();
			}
			ClearTrash();
			exchangeManager.TransferBuffer();
			NightLog.StorefrontClean();
			if (isVandalized)
			{
				isVandalized = false;
				daySinceLastVandalism = 0;
				NightLog.VandalismCleaned();
			}
		}
	}

	/// <summary>
	/// garbageLevel is zeroed before the early return, so an empty trash can still counts as
	/// cleaned. Hazardous waste and items kept by IsKeptInTrash survive the clearing.
	/// </summary>
	public void ClearTrash()
	{
		garbageLevel = 0;
		if (EmporiumEntry.Instance.trashcanInvElement != null)
		{
			List<GameItem> items = GraphUtils.FindAllChildrenType<GameItem>(EmporiumEntry.Instance.trashcan);
			if (items.Count == 0)
			{
				return;
			}
			for (int i = items.Count - 1; i >= 0; i--)
			{
				if (!GeneralHelper.IsHazardousWaste(items[i]) && !IsKeptInTrash(items[i]))
				{
					items[i].CloseContentWindow();
					items[i].Destroy();
				}
			}
		}
	}

	/// <summary>
	/// True for the smuggler bay module itself and for any item that has it among its ancestors.
	/// </summary>
	private static bool IsKeptInTrash(GameItem item)
	{
		if (item.IsID("smuggler_bay_mod"))
		{
			return true;
		}
		return GraphUtils.FindParentType<GameItem>(item, parent => parent.IsID("smuggler_bay_mod")) != null;
	}

	/// <summary>
	/// With the makeshift reactor perk, power follows the reactor alone. Otherwise the store needs
	/// the power service in use or the power hijack upgrade.
	/// </summary>
	public void UpdatePowerState()
	{
		if (StartingPerk.IsMakeshiftReactor())
		{
			isPowerOn = ReactorHelper.IsStorePowered();
		}
		else
		{
			isPowerOn = StoreService.GetPowerService().isUsing || NetworkUpgrade.IsPowerHijackUnlocked();
		}
	}

	/// <summary>
	/// Calls UpdatePowerState again after the services were charged, then writes the matching log
	/// and shows or hides the darkness overlay.
	/// </summary>
	public void HandlePower()
	{
		UpdatePowerState();
		if (!isPowerOn)
		{
			NightLog.PowerOff();
			StoreUIManager.Instance.darknessPanel.SetActive(true);
		}
		else
		{
			NightLog.PowerOn();
			StoreUIManager.Instance.darknessPanel.SetActive(false);
		}
	}

	// Restores the post-save power-outage overlay, which is otherwise only
	// shown on day transition.
	public void LoadPower()
	{
		if (!isPowerOn)
		{
			StoreUIManager.Instance.darknessPanel.SetActive(true);
		}
		else
		{
			StoreUIManager.Instance.darknessPanel.SetActive(false);
		}
	}

	/// <summary>
	/// Without the insurance service unlocked, nothing happens. A skip-intro start within 3 days of
	/// startingDay only logs the grace days left (startingDay 1 on day 2 gives 2). Otherwise an
	/// armed alarm is operated, and cartel protection or the Alert perk stop the method there.
	/// Uninsured nights roll a burglary; insured nights roll only for a log entry.
	/// </summary>
	public void HandleInsurance()
	{
		if (!StoreService.GetInsuranceService().unlocked)
		{
			return;
		}
		/// During Intro Game
		if (skipIntro && StoreStation.Instance.dayCounter < startingDay + 3)
		{
			NightLog.BurglaryGrace(((startingDay + 3) - StoreStation.Instance.dayCounter));
			return;
		}
		if (isSecurityAlarmActive)
		{
			MachineAlarm.Operate(MachineAlarm.FindAlarmeItem());
		}

		if (StoreService.GetCartelProtectionService().isUsing)
		{
			NightLog.CartelProtectionActive();
			return;
		}
		if (StartingPerk.IsAlert())
		{
			return;
		}
		if (!StoreService.GetInsuranceService().isUsing) // if not using
		{
			dayWithoutInsurance++;
			NightLog.InsuranceUnpaid(dayWithoutInsurance);
			// Base chance 33: LLTARGET adds 33, SEC_PROTECTION subtracts 16, and SEC_VIP sets it
			// to -100000. Each uninsured night then adds 5, so the third such night without perks
			// rolls 48.
			int burglaryBaseChance = 33;
			if (StoreReputation.IsPerkUnlocked("LLTARGET"))
			{
				burglaryBaseChance += 33;
			}
			if (StoreReputation.IsPerkUnlocked("SEC_PROTECTION"))
			{
				burglaryBaseChance -= 16;
			}
			if (StoreReputation.IsPerkUnlocked("SEC_VIP"))
			{
				burglaryBaseChance = -100000;
			}
			if (RNG.Roll(burglaryBaseChance + (dayWithoutInsurance * 5)))
			{
				// An armed alarm can stop the burglary with a roll on its stop rate plus 1.
				// Otherwise one eligible item is stolen, if there is one.
				if (isSecurityAlarmActive && RNG.Roll(MachineAlarm.GetAlarmeStopRate() + 1))
				{
					NightLog.BurglaryAlarmStopped();
				}
				else
				{
					GameItem stolenItem = GetRandomBurglaryEligibleItem();
					if (stolenItem != null)
					{
						if (isSecurityAlarmActive)
						{
							NightLog.BurglaryAlarmFailed(stolenItem.GetDisplayName());
						}
						else
						{
							NightLog.BurglaryNoAlarm(stolenItem.GetDisplayName());
						}
						StealItem(stolenItem);
					}
				}
			}
		}
		else // is using
		{
			dayWithoutInsurance = 0;
			NightLog.InsurancePaid();
			// While insured, RNG.Roll(6) picks an item for the insured-burglary log, but the item
			// stays in the store.
			if (RNG.Roll(6))
			{
				GameItem stolenItem = GetRandomBurglaryEligibleItem();
				if (stolenItem != null)
				{
					NightLog.BurglaryInsured(stolenItem.GetDisplayName());
				}
			}
		}
		isSecurityAlarmActive = false;
	}

	/// <summary>
	/// The story triggers ignore the 2-day spacing. One fires the night after a reported return.
	/// The other fires once dayCounter reaches the butcher arrest day plus ButcherDelay(7) minus 1,
	/// and also records the next day as the vandalism morning. The faction roll needs 2 days since
	/// the last incident and stops at the first success.
	/// </summary>
	public void HandleVandalism()
	{
		daySinceLastVandalism++;

		// John Smith's return report leads to vandalism the following night.
		if (storeClientData.johnSmithReturnReportedDay >= 0 && !storeClientData.isJohnSmithVandalismDone
				&& StoreStation.Instance.dayCounter >= storeClientData.johnSmithReturnReportedDay + 1)
		{
			storeClientData.isJohnSmithVandalismDone = true;
			storeClientData.isJohnSmithVandalVisitPending = true;
			daySinceLastVandalism = 0;
			isVandalized = true;
			AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_vandalized_john_smith"), "9c3738");
		}

		// The Butcher's arrest leads to vandalism some days later.
		if (storeClientData.butcherArrestedDay >= 0 && !storeClientData.isButcherVandalismDone
				&& StoreStation.Instance.dayCounter >= storeClientData.butcherArrestedDay + StoreClientData.ButcherDelay(7) - 1)
		{
			storeClientData.isButcherVandalismDone = true;
			storeClientData.butcherVandalismMorningDay = StoreStation.Instance.dayCounter + 1;
			daySinceLastVandalism = 0;
			isVandalized = true;
			AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_vandalism_butcher"), "9c3738");
		}
		// Abstract vandalism roll by hostile factions.
		if (!isVandalized && daySinceLastVandalism >= 2)
		{
			foreach (StoreReputation reputation in storeReputations)
			{
				// A faction at -20 or lower rolls |reputation| / 5 using integer division, so -45
				// rolls 9 and -20 rolls 4.
				if (reputation.GetReputation() <= -20 && !isVandalized && RNG.Roll(Math.Abs(reputation.GetReputation()) / 5))
				{
					daySinceLastVandalism = 0;
					isVandalized = true;
					NightLog.VandalizedByFaction(reputation.factionId);
				}
			}
		}
		if (isVandalized)
		{
			NightLog.StoreStillVandalized();
		}
	}

	/// <summary>
	/// Once the service is active, sets the hunt-over flag and switches the service off and locks
	/// it again in the same night.
	/// </summary>
	public void HandleButcherHunting()
	{
		StoreService hunting = StoreService.GetButcherHuntingService();
		if (hunting == null || !hunting.IsActive()) return;
		storeClientData.isButcherHuntOver = true;
		hunting.isUsing = false;
		hunting.unlocked = false;
		AddNightLog(LocHelper.GetLocalizedMechanic("mech_nightlog_butcher_hunted", LocHelper.GetLocalizedClientName("name_the_butcher")), "5c6f46");
	}

	/// <summary>
	/// Gets rid of the item and removes it from the store
	/// </summary>
	public void StealItem(GameItem gameItem)
	{
		// Records the theft day and the truncated negotiated value, passes the value to RunStats,
		// then destroys the item. A null item does nothing.
		if (gameItem != null)
		{
			lastTheftDay = StoreStation.Instance.dayCounter;
			lastTheftValue = (int)gameItem.GetNegociatedValue();
			RunStats.OnBurglary(lastTheftValue);
			gameItem.Destroy();
		}
	}

	public void StealRandomEligibleItem()
	{
		StealItem(GetRandomBurglaryEligibleItem());
	}

	/// <summary>
	/// Gets a random item, does not apply filter
	/// </summary>
	public GameItem GetRandomItem()
	{
		// Picks from all owned items except those tagged IMPORTANT_TAG, without the repo filter.
		// Returns null when there are none.
		List<GameItem> candidates = EmporiumEntry.Instance.GetAllOwnedItems(false).Where(item => !item.IsTag("IMPORTANT_TAG")).ToList();
		if (candidates.Count < 1)
		{
			return null;
		}
		int result = RNG.GetRandomInt(0, candidates.Count - 1);
		return candidates[result];
	}

	/// <summary>
	/// Returns a random eligible item
	/// </summary>
	public GameItem GetRandomBurglaryEligibleItem()
	{
		// Same pick, but filtered through IsEligibleForRepo. Returns null when nothing qualifies,
		// which burglary treats as nothing stolen.
		List<GameItem> filteredItems = EmporiumEntry.Instance.GetAllOwnedItems(true).Where(item => IsEligibleForRepo(item)).ToList();
		if (filteredItems.Count < 1)
		{
			return null;
		}
		int result = RNG.GetRandomInt(0, filteredItems.Count - 1);
		return filteredItems[result];
	}

	public List<GameItem> GetAllRepoEligibleItems()
	{
		return EmporiumEntry.Instance.GetAllOwnedItems(true).Where(item => IsEligibleForRepo(item)).ToList();
	}

	/// <summary>
	/// REPO_ELIGIBLE_OVERRIDE_TAG is checked first, so it overrides every exclusion below.
	/// Otherwise the item must have a nonzero value and must not be a document, container, machine,
	/// sealed module, smuggler-bay content, an important or locked item, something inside the toy
	/// box, or in a fully locked slot.
	/// </summary>
	public bool IsEligibleForRepo(GameItem gameItem)
	{
		// if mannually overriden
		if (gameItem.IsTag("REPO_ELIGIBLE_OVERRIDE_TAG"))
		{
			return true;
		}
		// if is a document
		if (gameItem.IsGameItemType("DOCUMENT"))
		{
			return false;
		}
		// if is a container
		if (gameItem.IsGameItemType("CONTAINER_TAG"))
		{
			return false;
		}
		// v1.30.048000 sealed modules: a module stuck to a machine cannot be repossessed.
		if (gameItem.IsTag("MODULE_STUCK_TAG"))
		{
			return false;
		}
		// A 0-value item can never satisfy a repossession slip's value target.
		if (gameItem.GetCurrentValue() == 0)
		{
			return false;
		}
		// Smuggler bay contents sit outside the repossession window.
		if (gameItem.IsRootedInSmugglerBay())
		{
			return false;
		}
		// if is imporant
		if (gameItem.IsTag("IMPORTANT_TAG"))
		{
			return false;
		}
		// Items locked inside Lou's toy box are skipped.
		if (LouToyBoxHelper.IsInsideLouBox(gameItem))
		{
			return false;
		}
		if (gameItem.IsGameItemType("MACHINE"))
		{
			return false;
		}
		if (gameItem.IsTag("LOCKED_TAG"))
		{
			return false;
		}
		if (gameItem.IsTag("ITEM_BEHIND_LOCK_TAG"))
		{
			return false;
		}
		// v1.5.002: skip client-protected fixtures and container slots.
		if (gameItem.parentInventory != null && gameItem.parentInventory.IsInsertLocked() && gameItem.parentInventory.IsRemoveLocked())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Determines if is enough for repo
	/// </summary>
	public bool IsEnoughForRepo()
	{
		// Compares the summed current value of all repo-eligible items with one weekly mortgage
		// payment.
		List<GameItem> itemList = GetAllRepoEligibleItems();
		int totalSum = 0;
		foreach (GameItem gameItem in itemList)
		{
			totalSum += (int)gameItem.GetCurrentValue();
		}
		if (totalSum >= mortgageWeeklyPayment)
		{
			return true;
		}
		Debug.Log("Repo not possible");
		return false;
	}

	/// <summary>
	/// Greedy by descending value: take each item that still fits under the target. Then, if 1.25
	/// times the sum is below the target, add the one remaining item that brings the sum closest.
	/// For values 150, 120 and 90 with target 200, only 150 fits. Since 187.5 &lt; 200, 90 (sum
	/// 240, 40 away) beats 120 (sum 270, 70 away).
	/// </summary>
	public List<GameItem> FindRepoItems(List<GameItem> items, int targetValue)
	{
		// Sort the items by value in descending order
		items = items.OrderByDescending(i => i.GetCurrentValue()).ToList();

		List<GameItem> bestFit = new List<GameItem>();
		int currentSum = 0;

		// First pass: add items while staying within the target
		foreach (var item in items)
		{
			if (currentSum + item.GetCurrentValue() <= targetValue)
			{
				bestFit.Add(item);
				currentSum += (int)item.GetCurrentValue();
			}
		}

		// Second pass: if 1.25 times the sum is still under the target, add the item that lands closest to it
		if (currentSum * 1.25 < targetValue)
		{
			var additionalItem = items.Where(i => !bestFit.Contains(i)).OrderBy(i => Math.Abs(targetValue - (currentSum + i.GetCurrentValue()))).FirstOrDefault();
			if (additionalItem != null)
			{
				bestFit.Add(additionalItem);
				currentSum += (int)additionalItem.GetCurrentValue();
			}
		}

		// show list of items to be repoed
		foreach (GameItem gameItem in bestFit)
		{
			Debug.Log(gameItem.name + " " + gameItem.GetCurrentValue());
		}

		Debug.Log(currentSum);
		return bestFit;
	}

	/// <summary>
	/// Removes items worth about one weekly mortgage payment and lists their names on an owned
	/// "Repo Slip" placed mid-counter. It also sets the rent countdown back to 7.
	/// </summary>
	public void Repo()
	{
		List<GameItem> itemsToBeRepoed = Instance.FindRepoItems(Instance.GetAllRepoEligibleItems(), Instance.mortgageWeeklyPayment);
		String listName = "";
		for (int i = itemsToBeRepoed.Count - 1; i >= 0; i--)
		{
			if (itemsToBeRepoed[i] != null)
			{
				listName += itemsToBeRepoed[i].name + "\n";
				itemsToBeRepoed[i].Destroy();
				itemsToBeRepoed.RemoveAt(i);
			}
		}
		GameItem slip = DirectoryMaster.Item("slip", true);
		slip.name = "Repo Slip";
		slip.ModifyTag("SLIP_TITLE", state => state.Enable().SetString("Repo Slip"));
		slip.ModifyTag("SLIP_BODY", state => state.Enable().SetString(listName));
		Instance.AddDirectSellingItemToTableMiddle(slip, true);
		dayUntilRent = 7;
	}

	/// <summary>
	/// Base minus the trash penalty plus the projector bonus: base 250, garbage 6 and no bonus give
	/// 250 - 75 = 175.
	/// </summary>
	public int GetCurrentStoreAttractiveness()
	{
		int attractivenessToRemove = GetTrashAttPenalty();
		return baseStoreAttractiveness - attractivenessToRemove + projectorAttractivenessBonus;
	}

	/// <summary>
	/// Garbage levels 0 to 2 cost nothing. Above that, each level costs 5% of the base, so level 10
	/// costs half of it (125 of 250).
	/// </summary>
	public int GetTrashAttPenalty()
	{
		double penalty = (garbageLevel * 5.0 / 100.0);
		if (garbageLevel <= 2)
		{
			penalty = 0;
		}
		return (int)(baseStoreAttractiveness * penalty);
	}

	/// <summary>
	/// Seized contraband is priced before it is destroyed, because the fine needs the item values.
	/// The fine is then paid in cash or covered by foreclosure.
	/// </summary>
	public List<GameItem> StartInspection()
	{
		List<GameItem> illegalItems = CheckInventoryWithTag(ContrabandHelper.CONTRABAND_ITEM_TAG);
		int sumFine = GenerateContrabandFineFromItem(illegalItems);
		RemoveItemFromStoreInventory(illegalItems);
		PaidOrForeclose(sumFine);
		return illegalItems;
	}

	/// <summary>
	/// Pays in full when cash covers the fine. Otherwise cash goes to 0 and the rest is recovered
	/// in items: a fine of 500 with 200 in cash leaves 300, which GetForeclosedItem doubles to a
	/// 600 item budget at the default percentage.
	/// </summary>
	public void PaidOrForeclose(int value)
	{
		if (CanPay(value))
		{
			PayMoney(value, true);
		}
		else
		{
			int mustPay = value - playerCash;
			playerCash = 0;
			List<GameItem> itemsToForeclose = GetForeclosedItem(mustPay);
			ForecloseItems(itemsToForeclose);
		}
	}

	public void RemoveItemFromStoreInventory(List<GameItem> gameItems)
	{
		GraphUtils.TryDestroyAll(gameItems);
	}

	public List<GameItem> GetForeclosedItem(int foreclosedValue)
	{
		int multiplier = (100 / foreclosePercentage);
		return SpendBudgetGreedy(GetAllRepoEligibleItems(), multiplier * foreclosedValue);
	}

	/// <summary>
	/// Greedy by ascending value, skipping any item larger than the budget left. A budget of 600
	/// with values 50, 200 and 400 takes 50 and 200, leaving 350, and skips 400.
	/// </summary>
	public List<GameItem> SpendBudgetGreedy(List<GameItem> items, int value)
	{
		items = items.OrderBy(item => item.GetCurrentValue()).ToList();
		List<GameItem> spentItems = new List<GameItem>();

		foreach (var item in items)
		{
			if (value >= item.GetCurrentValue())
			{
				spentItems.Add(item);
				value -= (int)item.GetCurrentValue();
			}
		}
		return spentItems;
	}

	public void ForecloseItems(List<GameItem> items)
	{
		RemoveItemFromStoreInventory(items);
	}

	public void GetLoan()
	{

	}

	public void PaidLoan()
	{

	}

	public int GetClientInQueueCount()
	{
		return storeClientManager.clientStack.Count;
	}

	public GameGridInventory GetStoreInventory() { return gridInv; }

	public List<GameItem> CheckInventoryWithTag(string tag)
	{
		List<GameItem> items = new List<GameItem>();

		foreach (GameItem item in gridInv.childItems)
		{
			if (item.IsTag(tag))
			{
				if (!items.Contains(item))
				{
					items.Add(item);
				}
			}
		}

		return items;
	}

	/// <summary>
	/// An item matching several tags is added only once.
	/// </summary>
	public List<GameItem> CheckInventoryWithTag(List<string> tags)
	{
		List<GameItem> items = new List<GameItem>();

		foreach (GameItem item in gridInv.childItems)
		{
			foreach (string tag in tags)
			{
				if (item.IsTag(tag))
				{
					if (!items.Contains(item))
					{
						items.Add(item);
					}
				}
			}
		}

		return items;
	}

	public bool CanPay(int price)
	{
		if (price <= playerCash)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sums the negotiated values into a long, then divides by the integer 100 /
	/// contrabandFinePercentage. Values 300 and 500 at 25% give 800 / 4 = 200; at 30% the divisor
	/// is 3, giving 266. The percentage must lie between 1 and 100 for the divisor to be nonzero.
	/// </summary>
	public int GenerateContrabandFineFromItem(List<GameItem> foundContraband)
	{
		// Calculate the initial sum
		long sum = 0;
		foreach (var item in foundContraband)
		{
			sum += item.GetNegociatedValue();
		}

		// Divide by 4
		int dividedValue = 100 / contrabandFinePercentage;

		// Round the result
		sum = (int)(sum / dividedValue);

		return (int)sum;
	}

	/// <summary>
	/// Deducts the specified amount of money, and plays audio
	/// </summary>
	public void PayMoney(int amount, bool playRegisterSound = false)
	{
		// No floor is applied, so cash can go negative. PaidOrForeclose calls this only after
		// CanPay passes.
		playerCash -= amount;
		if (playRegisterSound)
		{
			EmporiumAudioPlayer.Instance.PlayRegister();
		}
	}

	public int GetCash()
	{
		return playerCash;
	}

	public void AddClientSellingItemToTable()
	{
	}

	/// <summary>
	/// Adds item to the client's active selling area.
	/// identifier is a registered item identifier in this build variant - feature-gated callers should check the identifier exists.
	/// </summary>
	public void AddDirectSellingItemToTable(string identifier, bool isOwend = false, bool isStolen = false, bool ignorePerk = false, int forcedHeat = 0)
	{
		// A wrapper that drops the success result.
		TryAddDirectSellingItemToTable(identifier, isOwend, isStolen, ignorePerk, forcedHeat);
	}

	/// <summary>
	/// Returns false when the front counter cannot take the item.
	/// </summary>
	public bool TryAddDirectSellingItemToTable(string identifier, bool isOwend = false, bool isStolen = false, bool ignorePerk = false, int forcedHeat = 0)
	{
		// Checks counter capacity before spawning the item, so nothing is created when the front
		// counter is full.
		if (EmporiumEntry.Instance != null && EmporiumEntry.Instance.frontInvinvElement != null && !EmporiumEntry.Instance.frontInvinvElement.CanTakeAnything())
		{
			GraphUtils.ReportUnplaced(identifier, 1, "front counter full, offer skipped");
			return false;
		}
		return TryAddDirectSellingItemToTable(DirectoryMaster.Item(identifier, true), isOwend, isStolen, ignorePerk, forcedHeat);
	}

	/// <summary>
	/// Adds item to the client's active selling area.
	/// </summary>
	public void AddDirectSellingItemToTable(GameItem gameItem, bool isOwend = false, bool isStolen = false, bool ignorePerk = false, int forcedHeat = 0)
	{
		TryAddDirectSellingItemToTable(gameItem, isOwend, isStolen, ignorePerk, forcedHeat);
	}

	/// <summary>
	/// Returns false when the item is null, withheld, or does not fit on the front counter.
	/// </summary>
	public bool TryAddDirectSellingItemToTable(GameItem gameItem, bool isOwend = false, bool isStolen = false, bool ignorePerk = false, int forcedHeat = 0)
	{
		// The item is refused when it is null. Unless ignorePerk is set, it is also refused when
		// it is contraband and the client's faction distrusts the player; such withheld items are
		// destroyed. Ownership is set before placement, and stolen data only once stolen items are
		// introduced. The gambling hook runs only after a successful placement.
		if (gameItem == null)
		{
			Debug.LogWarning("AddDirectSellingItemToTable called with null item (identifier not registered in this build variant?)");
			return false;
		}
		if (!ignorePerk && StoreReputation.IsPerkUnlocked("LLDISTRUSTED") && currentClientInstance != null
			&& currentClientInstance.GetClientBlueprint().clientFaction == "FACTION_LOWER_LEVEL" && ContrabandHelper.IsContraband(gameItem))
		{
			GraphUtils.DestroyIfUnplaced(gameItem, "distrusted faction, contraband offer withheld");
			return false;
		}
		if (!ignorePerk && StoreReputation.IsPerkUnlocked("BM_DISTRUSTED") && currentClientInstance != null
			&& currentClientInstance.GetClientBlueprint().clientFaction == "FACTION_BLACK_MARKET" && ContrabandHelper.IsContraband(gameItem))
		{
			GraphUtils.DestroyIfUnplaced(gameItem, "distrusted faction, contraband offer withheld");
			return false;
		}
		GeneralHelper.SetItemOwned(gameItem, isOwend);
		if (isStolen && isStolenItemIntroduced)
		{
			StolenHelper.InitStolenItem(gameItem, forcedHeat);
		}
		if (!GraphUtils.TryAcceptAllOrDestroy(EmporiumEntry.Instance.frontInvinvElement, gameItem, "front counter full")) return false;
		StartingPerkContent.HandleGamblingAddictionItemAdded(gameItem);
		return true;
	}

	/// <summary>
	/// Places the item in the middle of the front counter, and destroys it if it could not be
	/// placed.
	/// </summary>
	public void AddDirectSellingItemToTableMiddle(GameItem gameItem, bool isOwend = false)
	{
		GeneralHelper.SetItemOwned(gameItem, isOwend);
		GraphUtils.TryAcceptAllMid(EmporiumEntry.Instance.frontInvinvElement, gameItem);
		GraphUtils.DestroyIfUnplaced(gameItem, "front counter full");
	}

	/// <summary>
	/// The back counter is the weighted area; an item that does not fit there is destroyed.
	/// </summary>
	public void AddDirectToWeightedTable(GameItem gameItem, bool isOwend = false)
	{
		GeneralHelper.SetItemOwned(gameItem, isOwend);
		GraphUtils.TryAcceptAllOrDestroy(EmporiumEntry.Instance.backInvinvElement, gameItem, "back counter full");
	}

	public void RemoveClientSellingItemFromTable()
	{
	}

	/// <summary>
	/// Determines if the  player has enough money to afford the negotiated item
	/// </summary>
	public bool CanBuyItemFromTable()
	{
		// Requires a present client and a non-null currentNegociatedItem. Passes when regular
		// selling is allowed, the weighted area is not empty, and cash covers the negotiated
		// price.
		if (currentClientInstance.GetClientBlueprint().isRegularSellDisable)
		{
			return false;
		}

		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return false;
		}

		// Retrieve the negotiated price
		int price = (int)currentNegociatedItem.GetNegociatedValue();

		// Check if the player can afford it
		if (playerCash >= price)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Refuses a sale while the client can still expose a feature on the item; SellItemFromTable
	/// handles that case first through TryReinspectBeforeSale. Budget is checked unless
	/// ignoreBudget is set, and a variety-seeking client refuses an item already in its variety
	/// list.
	/// </summary>
	public bool CanSellThisItem(GameItem gameItem, bool ignoreBudget = false)
	{
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return false;
		}

		StoreClient client = instance.currentClientInstance.GetClientBlueprint();
		// Check if the client is buying this item
		if (!client.IsClientBuyingThisItem(gameItem))
		{
			return false;
		}

		// Check if the client can accept this item
		if (client.CanClientExposeAnyFeatureDeep(gameItem))
		{
			Debug.Log("Can sell item");
			return false;
		}

		// Check if the client can pay for this item
		if (!ignoreBudget && client.useClientBudget && !client.HasBudgetLeftToBuy(gameItem))
		{
			return false;
		}

		if (client.isRequireVariety)
		{
			if (client.IsItemInVarietyList(gameItem))
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Vérifie si l'on a le droit de vendre l'objet actuel.
	/// </summary>
	/// <param name="ignoreBudget"></param>
	/// <returns></returns>
	public bool CanSellItemFromTable(bool ignoreBudget = false)
	{
		return CanSellThisItem(currentNegociatedItem, ignoreBudget);
	}

	public void BuyItemFromTable()
	{
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return;
		}

		if (CanBuyItemFromTable())
		{
			BuyItem(currentNegociatedItem);
		}
	}

	/// <summary>
	/// Runs OnItemBought before charging, then moves the item to inventory. If the item is still a
	/// top-level item of the back counter, its event and perfume features are cleared and it is
	/// re-added to the weighted area, as RefreshCounterItem does.
	/// </summary>
	public void BuyItem(GameItem item)
	{
		StoreClient client = instance.currentClientInstance.GetClientBlueprint();
		int price = 0;
		price += (int)item.GetNegociatedValue();

		OnItemBought(item, price);
		playerCash -= price;
		MoveDealItemToInventory(item);

		if (item.IsRootedInBackInv())
		{
			if (item.parentInventory == null || item.parentInventory.GetParentItem() == null)
			{
				item.RemoveFeatureRelatedToEvent();
				ItemFeatureList.RemovePerfumeFeatures(item);
				item.OnAddedToWeightedArea(true);
			}
		}
	}

	/// <summary>
	/// Does nothing unless the move option is on. When the player is outside the store, the item
	/// goes to the after-hours inventory instead of the main one.
	/// </summary>
	public void MoveDealItemToInventory(GameItem item)
	{
		if (!EmporiumOption.MoveBoughtItemsToInventory) { return; }
		if (MapUIManager.Instance.isOutside)
		{
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.afterhourInventory, item);
			return;
		}
		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, item);
	}

	/// <summary>
	/// Passes the same cost in both price positions of OnItemTraded, which SellItem fills with the
	/// raw and the paid price. Machines, modules and nodes raise machineryBoughtCount.
	/// </summary>
	public void OnItemBought(GameItem gameItem, int cost)
	{
		gameItem.DisableTag("ALREADY_CONFRONTED_TAG");
		StoreClient client = instance.currentClientInstance.GetClientBlueprint();
		if (client != null)
		{
			client.OnItemSold(gameItem, cost);
			StoreReputation.OnItemTraded(client.clientFaction, cost, cost, client, false, gameItem);
		}
		else
		{
			Debug.Log("ERROR: Client was null when bought item");
		}

		GeneralHelper.TrackBuyPrice(gameItem, cost);
		RunStats.OnItemBought(gameItem, cost, client);
		if (gameItem.IsGameItemType("MACHINE") || gameItem.IsGameItemType("MODULE") || gameItem.IsGameItemType("NODE"))
		{ // UA2: Count as a machine
			machineryBoughtCount++;
			EmporiumAnalytics.TrackItemOfInterestAcquisition(gameItem);
		}
		GeneralHelper.SetItemOwned(gameItem, true);
		gameItem.RemoveFeatureRelatedToEvent();
		gameItem.RemoveFeatureTemporaryBuying();
	}

	/// <summary>
	/// Gives all items inside the interaction area to the player - For Dev Purpose
	/// </summary>
	public void BuyAllItemFromTable()
	{
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return;
		}

		if (CanBuyItemFromTable())
		{
			// Item sold
			int price = 0;

			foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
			{
				// Buy the item
				GeneralHelper.SetItemOwned(gameItem, true);
				price += (int)gameItem.GetNegociatedValue();
			}
			playerCash -= price;
		}
	}


	/// <summary>
	/// A budgeted client pays at most its remaining budget. A price of 120 with a budget of 80 pays
	/// 80 and leaves the budget at 0, while reputation still receives the raw 120 next to the 80
	/// paid. The contraband and safety checks run before cash changes.
	/// </summary>
	public void SellItem(GameItem item)
	{
		StoreClient client = null;
		if (instance.currentClientInstance != null)
		{
			client = instance.currentClientInstance.GetClientBlueprint();
		}

		if (client != null && client.isRequireVariety)
		{
			client.TrackItemVariety(item);
		}


		PerformOnSoldCheck(item, client);
		int price = 0;
		price += (int)item.GetNegociatedValue();
		int rawPrice = price;
		// --
		if (client != null)
		{
			if (client.useClientBudget)
			{
				if (client.GetBudget() < price)
				{
					price = client.GetBudget();
				}
				client.ModBudget(-price);
				if (client.GetBudget() < 0)
				{
					client.OverrideBudget(0);
				}
			}
			client.OnItemBought(item, price);
		}
		// --

		playerCash += price;
		// --
		if (client != null)
			StoreReputation.OnItemTraded(client.clientFaction, rawPrice, price, client, true, item);
		// --

		int buyPrice = item.IsTag(BOUGHT_PRICE_TAG) ? item.GetTagReadonly(BOUGHT_PRICE_TAG).GetInt() : 0;
		StallWatchdog.Crumb("sold " + item.identifier + " for " + price);
		RunStats.OnItemSold(item, price, buyPrice, client);
		GeneralHelper.SetItemOwned(item, false);

		SoldItem.TrackItem(item, client, price);
	}

	/// <summary>
	/// Closes the item's window and runs the sold-item checks on the item and on each child item
	/// that is not behind a lock.
	/// </summary>
	public void PerformOnSoldCheck(GameItem item, StoreClient currentClient)
	{
		item.CloseContentWindow();
		List<GameItem> allGameItems = new List<GameItem>() { item };
		foreach (GameItem child in item.FindAllChildItems())
		{
			if (child.IsTag("ITEM_BEHIND_LOCK_TAG"))
			{
				continue;
			}
			allGameItems.Add(child);
		}
		foreach (GameItem gameItem in allGameItems)
		{
			StoreReputation.CheckSoldNaloxgone(gameItem);
			secData.CheckSoldContraband(gameItem, currentClient);
			secData.CheckSoldDirtyWater(gameItem, currentClient);
			secData.CheckSoldEndangermentItem(gameItem, currentClient);
			AmmoBoxHelper.CheckSoldAmmoBox(gameItem, currentClient);
		}
	}

	/// <summary>
	/// Vend l'objet se trouvant sur la zone d'interaction
	/// </summary>
	public void SellItemFromTable()
	{
		// A click may only trigger reinspection. A permitted sale plays the register sound and
		// sells the item; the first time, it then plays the client's accept-deal dialogue, and
		// after that OnDealAccepted runs instead. A sale blocked only by budget opens the
		// confirmation panel.
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return;
		}

		if (TryReinspectBeforeSale(currentNegociatedItem))
		{
			return;
		}
		if (CanSellItemFromTable())
		{
			NegociationUIManager.Instance.audioSourceCashRegister.Play();
			// The client is captured before the sale, which may end the visit.
			StoreClient client = Instance.currentClientInstance.GetClientBlueprint();
			SellItem(currentNegociatedItem);
			if (client.acceptDealDialogue != null)
			{
				if (!client.acceptDealDialoguePlayed)
				{
					if (DialogUIManager.Instance.StartDialogue(client.acceptDealDialogue))
					{
						client.acceptDealDialoguePlayed = true;
						return;
					}
				}
				else
				{
					client.OnDealAccepted();
					return;
				}
			}
		}
		else
		{
			if (CanSellItemFromTable(true))
			{
				NegociationUIManager.Instance.OpenConfirmPanel();
			}
		}
	}

	/// <summary>
	/// Lets the client inspect the item once more before the sale when a feature can still be exposed.
	/// </summary>
	public bool TryReinspectBeforeSale(GameItem item)
	{
		// Returns true after reinspecting when the client can still expose a feature, so the
		// caller stops the sale. Returns false when there is no client, no item, or nothing left
		// to expose.
		if (item == null || currentClientInstance == null)
		{
			return false;
		}
		StoreClient client = currentClientInstance.GetClientBlueprint();
		if (!client.CanClientExposeAnyFeatureDeep(item))
		{
			return false;
		}
		client.InspectItemDeep(item);
		NegociationUIManager.Instance.UpdateUI(item);
		return true;
	}

	/// <summary>
	/// Vend l'objet se trouvant sur la zone d'interaction
	/// </summary>
	public void SellAllItemFromTable()
	{
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
		{
			return;
		}
		if (CanSellItemFromTable())
		{
			for (int i = EmporiumEntry.Instance.backInvinvElement.childItems.Count - 1; i >= 0; i--)
			{
				GameItem gameItem = EmporiumEntry.Instance.backInvinvElement.childItems[i];
				GeneralHelper.SetItemOwned(gameItem, false);
				gameItem.Destroy();
				int price = 0;
				price += (int)gameItem.GetNegociatedValue();
				playerCash += price;
			}
		}
	}

	public void AddedItemToClientArea(GameItem gameItem)
	{
		gameItem.OnAddedToClientArea();
		gameItem.AddFeatureRelatedToEvent();
	}

	/// <summary>
	/// Clears the old negotiation highlight, runs the client's removal callback if it has one, then
	/// removes the item's event features.
	/// </summary>
	public void RemovedItemToClientArea(GameItem gameItem)
	{
		// 取走后放下时残留旧的谈判高亮.
		if (currentNegociatedItem != null)
		{
			currentNegociatedItem.parentInventory?.ClearHighlight();
		}
		if (currentClientInstance != null && currentClientInstance.GetClientBlueprint().onItemRemovedToCounters != null)
		{
			currentClientInstance.GetClientBlueprint().onItemRemovedToCounters(gameItem);
		}
		gameItem.RemoveFeatureRelatedToEvent();
	}

	/// <summary>
	/// The item just placed becomes the negotiated item before the area is re-evaluated.
	/// </summary>
	public void AddedItemToWeightedArea(GameItem gameItem)
	{
		currentNegociatedItem = gameItem;
		// Add tag for temporary feature for buying
		gameItem.OnAddedToWeightedArea();
		OnWeightedAreaChanged();
		TutorialUIManager.Instance.BuyItemDrag();
		// v1.74.048000: auto negotiation UI display
		HandleAutoNegoUIDisplay(gameItem);
	}

	public void AddedItemToDisplayCase(GameItem gameItem)
	{
		gameItem.OnAddedToShowcaseArea();
		BlackLampHelper.RefreshLampSprite(gameItem);
		ClienteleUIManager.Instance.RefreshUI();
		TutorialUIManager.Instance.OnItemAddedToDisplayCase();
		ShowDisplayCaseTimingTipOnce();
	}

	// v1.46.048000 one-time display-case timing cue - follows the first displayed item only during OPEN.
	private void ShowDisplayCaseTimingTipOnce()
	{
		// The flag is set before the panel opens. The tip also needs the difficulty option, a
		// start other than rock bottom, an existing panel manager and an OPEN store.
		if (displayCaseTimingTipShown) { return; }
		if (!Difficulty.Rules.displayCaseTip || IsRockBottomStart()) { return; }
		if (GenericConfirmationUIManager.Instance == null) { return; }
		if (storeState != PlayerStore.StoreState.OPEN) { return; }
		displayCaseTimingTipShown = true;
		GenericConfirmationUIManager.Instance.OpenPanelSingleButton(
			LocHelper.GetLocalizedMechanic("mech_display_case_timing_tip"),
			LocHelper.GetLocalizedMainMenu("confirm"),
			() => GenericConfirmationUIManager.Instance.ClosePanel());
	}

	public void RemovedItemToDisplayCase(GameItem gameItem)
	{
		BlackLampHelper.RefreshLampSprite(gameItem);
		ClienteleUIManager.Instance.RefreshUI();
	}

	/// <summary>
	/// If the removed item was under negotiation, the last item left on the back counter takes its
	/// place, or null when the counter is empty.
	/// </summary>
	public void RemovedItemToWeightedArea(GameItem gameItem)
	{
		if (gameItem == currentNegociatedItem)
		{
			currentNegociatedItem = null;
			if (EmporiumEntry.Instance.backInvinvElement.childItems.Count != 0)
			{
				currentNegociatedItem = EmporiumEntry.Instance.backInvinvElement.childItems.Last();
			}
		}
		gameItem.OnRemovedFromWeightedArea();
		OnWeightedAreaChanged();
	}

	// v1.74.048000: auto negotiation UI display
	public void HandleAutoNegoUIDisplay(GameItem gameItem)
	{
		// Opens negotiation automatically only when a client is present and has arrived. Buyers
		// need an owned item they want; sellers and appraisal clients need an unowned item;
		// SELLNBUY accepts either. Barter, information-dealer and procurement-offer clients open
		// on any item.
		if (!EmporiumOption.AutoOpenNegotiationUI)
		{
			return;
		}
		if (currentClientInstance != null && PlayerStore.Instance.isClientArrived)
		{
			if (GetCurrentClientIntent() == StoreClient.ClientIntent.BUY)
			{
				if (GeneralHelper.IsItemOwned(gameItem) && currentClientInstance.GetClientBlueprint().IsClientBuyingThisItem(gameItem))
				{
					NegociationUIManager.Instance.OpenUI();
				}
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.SELL)
			{
				if (!GeneralHelper.IsItemOwned(gameItem))
				{
					NegociationUIManager.Instance.OpenUI();
				}
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.SELLNBUY)
			{
				if (!GeneralHelper.IsItemOwned(gameItem))
				{
					NegociationUIManager.Instance.OpenUI();
				}
				// Client can buy as long as the item is owned.
				if (GeneralHelper.IsItemOwned(gameItem) && currentClientInstance.GetClientBlueprint().IsClientBuyingThisItem(gameItem))
				{
					NegociationUIManager.Instance.OpenUI();
				}
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.INFORMATION_DEALER)
			{
				NegociationUIManager.Instance.OpenUI();
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.BARTER)
			{
				NegociationUIManager.Instance.OpenUI();
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.PROCUREMENT_OFFER)
			{
				NegociationUIManager.Instance.OpenUI();
			}
			else if (GetCurrentClientIntent() == StoreClient.ClientIntent.APPRAISAL_SERVICE)
			{
				if (!GeneralHelper.IsItemOwned(gameItem))
				{
					NegociationUIManager.Instance.OpenUI();
				}
			}
		}
	}

	public void AddedItemToMainInvArea(GameItem gameItem)
	{
		if (gameItem.identifier.Equals("tutorial_page"))
		{
			TutorialUIManager.Instance.OnControlClick();
		}
		OnMainInvAreaChange();
	}

	public void RemovedItemToMainInvArea(GameItem gameItem)
	{
		OnMainInvAreaChange();
	}

	/// <summary>
	/// Returns UNDEFINED when the counter is empty.
	/// </summary>
	public StoreClient.ClientIntent GetCurrentClientIntent()
	{
		if (currentClientInstance != null)
		{
			return currentClientInstance.GetClientBlueprint().clientIntent;
		}
		return StoreClient.ClientIntent.UNDEFINED;
	}

	public void OnMainInvAreaChange()
	{
	}

	/// <summary>
	/// Handles the event when an item is placed for selling.
	/// </summary>
	/// <param name="targetItem">The item being placed for selling.</param>
	public void PlacedItemForSelling(GameItem targetItem)
	{
		// Checks in order: an item already bought from a variety-seeking client, contraband for a
		// client who refuses it, and then whether the client buys the item. For an item the client
		// buys, its children are offered for inspection before the item itself. With nothing to
		// expose, the right-item dialogue plays at priority 4.
		StoreClient currentClient = currentClientInstance.GetClientBlueprint();

		if (currentClientInstance.GetClientBlueprint().isRequireVariety && currentClientInstance.GetClientBlueprint().IsItemInVarietyList(targetItem))
		{
			NegociationUIManager.Instance.UpdateUI(targetItem);
			DialogUIManager.Instance.StartDialogue(StoreClientDialogList.CreateAlreadyBoughtDialog(currentClient.displayName));
			return;
		}

		if (currentClient.noAcceptingContraband && ContrabandHelper.IsContraband(targetItem))
		{
			NegociationUIManager.Instance.UpdateUI(targetItem);
			DialogUIManager.Instance.StartDialogue(StoreClientDialogList.CreateNoContrabandDialog(currentClient.displayName));
			return;
		}

		if (currentClientInstance.GetClientBlueprint().IsClientBuyingThisItem(targetItem))
		{
			NegociationUIManager.Instance.UpdateUI(targetItem);

			// Reveal features on contents.
			foreach (GameItem toAppraise in StoreClient.GetInspectableChildren(targetItem))
			{
				if (currentClientInstance.GetClientBlueprint().CanClientExposeAnyFeature(toAppraise))
				{
					currentClientInstance.GetClientBlueprint().OnItemPlaced(toAppraise);
				}
			}

			if (currentClientInstance.GetClientBlueprint().CanClientExposeAnyFeature(targetItem))
			{
				currentClientInstance.GetClientBlueprint().OnItemPlaced(targetItem);
			}
			else
			{
				if (currentClientInstance.GetClientBlueprint().placeRightItemWhenSellingToDialogue != null)
				{
					currentClientInstance.GetClientBlueprint().placeRightItemWhenSellingToDialogue.priority = 4;
					DialogUIManager.Instance.StartDialogue(currentClientInstance.GetClientBlueprint().placeRightItemWhenSellingToDialogue);
				}
			}
		}
		else
		{
			NegociationUIManager.Instance.UpdateUI(targetItem);

			if (currentClientInstance.GetClientBlueprint().placedWrongItemWhenSellingToDialogue != null
				&& currentClientInstance.GetClientBlueprint().clientIntent != StoreClient.ClientIntent.SELLNBUY)
			{
				currentClientInstance.GetClientBlueprint().placedWrongItemWhenSellingToDialogue.priority = 4;
				DialogUIManager.Instance.StartDialogue(currentClientInstance.GetClientBlueprint().placedWrongItemWhenSellingToDialogue);
			}
		}
	}

	public void PlacedItemForBuying(GameItem targetItem)
	{
		NegociationUIManager.Instance.UpdateUI(targetItem);
	}

	/// <summary>
	/// Responds only while the barter is open and the item is owned, and only speaks once the main
	/// dialogue has started. An empty response shows nothing.
	/// </summary>
	public void PlacedItemForBarter(GameItem targetItem)
	{
		NegociationUIManager.Instance.UpdateUI();
		if (!currentClientInstance.GetClientBlueprint().isBusinessComplete && GeneralHelper.IsItemOwned(targetItem))
		{
			string message = currentClientInstance.GetClientBlueprint().barterOffer.GetItemPlacedResponse();
			if (string.IsNullOrEmpty(message))
			{
				return;
			}
			Dialogue barterDialogue = new Dialogue();
			barterDialogue.priority = 4;
			barterDialogue.SetText(currentClientInstance.GetClientBlueprint().displayName, message);
			if (currentClientInstance.GetClientBlueprint().isMainDialogueStarted)
			{
				DialogUIManager.Instance.StartDialogue(barterDialogue);
			}
		}
	}

	/// <summary>
	/// Handles the event when the weighted area changes.
	/// </summary>
	public void OnWeightedAreaChanged()
	{
		// Chooses the target: the negotiated item if it is still on the back counter, otherwise
		// the last item there. An owned item goes to selling for BUY or SELLNBUY clients, and an
		// unowned one to buying for SELL or SELLNBUY; anything else falls through to the intent
		// branches below. An empty back counter clears the negotiation UI.
		NegociationUIManager.Instance.ClearUI();

		// Refresh haggling for all clients when item is placed
		NotebookUIManager.Instance.UpdateUI();

		if (currentClientInstance != null)
		{
			if (EmporiumEntry.Instance.backInvinvElement.childItems.Count >= 1)
			{
				// Check if there are any items in the back inventory
				GameItem targetItem = currentNegociatedItem;
				if (targetItem == null || targetItem.parentInventory != EmporiumEntry.Instance.backInvinvElement)
				{
					targetItem = EmporiumEntry.Instance.backInvinvElement.childItems.Last();
					currentNegociatedItem = targetItem;
				}
				StoreClient.ClientIntent intent = currentClientInstance.GetClientBlueprint().clientIntent;

				if (GeneralHelper.IsItemOwned(targetItem))
				{
					// If the player is placing an item for selling
					if (intent == StoreClient.ClientIntent.BUY || intent == StoreClient.ClientIntent.SELLNBUY)
					{
						PlacedItemForSelling(targetItem);
						return;
					}
				}
				if (!GeneralHelper.IsItemOwned(targetItem))
				{
					// If the player is placing an item for buying
					if (intent == StoreClient.ClientIntent.SELL || intent == StoreClient.ClientIntent.SELLNBUY)
					{
						PlacedItemForBuying(targetItem);
						return;
					}
				}

				if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.BARTER)
				{
					// If the player is placing an item for barter
					PlacedItemForBarter(targetItem);
				}
				else if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.INFORMATION_DEALER)
				{
					NegociationUIManager.Instance.UpdateUI();
				}
				else if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.PROCUREMENT_OFFER)
				{
					NegociationUIManager.Instance.UpdateUI();
				}
				else if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.PROCUREMENT_COLLECT)
				{
					NegociationUIManager.Instance.UpdateUI();
					if (!currentClientInstance.GetClientBlueprint().isBusinessComplete)
					{
						// Procurement speaks only for an accepted result, and only once the main
						// dialogue has started.
						BarterResult barterResult = currentClientInstance.GetClientBlueprint().procurementData.getBarterResult();
						if (barterResult.isAccepted)
						{
							Dialogue procurementDialogue = new Dialogue();
							procurementDialogue.priority = 4;
							procurementDialogue.SetText(currentClientInstance.GetClientBlueprint().displayName, barterResult.response);
							if (currentClientInstance.GetClientBlueprint().isMainDialogueStarted)
							{
								DialogUIManager.Instance.StartDialogue(procurementDialogue);
							}
						}
					}
				}
				else if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.WHOLESALE)
				{
					NegociationUIManager.Instance.UpdateUI();
				}
				else if (currentClientInstance.GetClientBlueprint().clientIntent == StoreClient.ClientIntent.APPRAISAL_SERVICE)
				{
					NegociationUIManager.Instance.UpdateUI(targetItem);
				}
			}
			else if (EmporiumEntry.Instance.backInvinvElement.childItems.Count == 0)
			{
				// No items left in the back inventory
				NegociationUIManager.Instance.currentNegociatedItem = null;
				NegociationUIManager.Instance.ClearUI();
			}
		}
	}

	public void ExamineWeightedItem()
	{
		if (EmporiumEntry.Instance.backInvinvElement.childItems.Count != 0)
		{
			ExamineItem(currentNegociatedItem);
		}
	}

	public void ExamineItem(GameItem item)
	{
		// Item has been examine, and required to do next task
	}

	public GameItem GetCurrentlyNegociatedItem()
	{
		return currentNegociatedItem;
	}

	/// <summary>
	/// The unowned front-counter items are captured before ownership is transferred, so the same
	/// items can be moved to inventory after the swap.
	/// </summary>
	public void AcceptBarter()
	{
		List<GameItem> allItemToBarter = EmporiumEntry.Instance.frontInvinvElement.childItems.Where(item => !GeneralHelper.IsItemOwned(item)).ToList();

		currentClientInstance.GetClientBlueprint().CompleteBusiness();
		currentClientInstance.GetClientBlueprint().barterOffer.OnBarterAccepted();
		EmporiumEntry.Instance.TransferOwnershipFrontInv();
		EmporiumEntry.Instance.TransferOwnershipBackInv();
		EmporiumEntry.Instance.SwapInv();
		foreach (GameItem item in EmporiumEntry.Instance.backInvinvElement.childItems.ToList())
		{
			item.RemoveFeatureRelatedToEvent();
			item.RemoveFeatureTemporaryBuying();
		}
		foreach (GameItem item in allItemToBarter)
		{
			MoveDealItemToInventory(item);
		}
	}

	/// <summary>
	/// Bulk version of the sold checks, using each item's negotiated value. Requires a present
	/// client.
	/// </summary>
	public void OnItemsSold(List<GameItem> gameItems)
	{
		foreach (GameItem gameItem in gameItems)
		{
			secData.CheckSoldContraband(gameItem, currentClientInstance.GetClientBlueprint());
			secData.CheckSoldDirtyWater(gameItem, currentClientInstance.GetClientBlueprint());
			SoldItem.TrackItem(gameItem, currentClientInstance.GetClientBlueprint(), (int)(gameItem.GetNegociatedValue()));
		}
	}

	/// <summary>
	/// Returns -1 when the client offers no wholesale deal. Otherwise it totals the unowned items
	/// and applies the client's discount.
	/// </summary>
	public int GetWholesalePrice()
	{
		if (!currentClientInstance.GetClientBlueprint().isOfferWholesale)
		{
			return -1;
		}
		int discountPercentage = currentClientInstance.GetClientBlueprint().wholesaleDiscount;

		List<GameItem> allNotOwenedItem = EmporiumEntry.Instance.GetAllNonOwnedItem();
		int totalAmount = 0;
		foreach (GameItem item in allNotOwenedItem)
		{
			totalAmount += (int)item.GetNegociatedValue();
		}

		return RNG.CalculatePercentageOff(totalAmount, discountPercentage);
	}

	/// <summary>
	/// Counts each item once per type it has, across the main inventory and the showcase. A tie
	/// keeps the type reached first, and an empty count returns null.
	/// </summary>
	public string CheckMostStockType()
	{
		Dictionary<string, int> itemsPerType = new();
		// Take every item in main inv, showcase and count of types of each.
		foreach (GameItem item in EmporiumEntry.Instance.invElement.childItems)
		{
			foreach (string gameItemType in item.GetGameItemType())
			{
				if (itemsPerType.ContainsKey(gameItemType))
				{
					itemsPerType[gameItemType]++;
				}
				else
				{
					itemsPerType[gameItemType] = 1;
				}
			}
		}
		foreach (GameItem item in EmporiumEntry.Instance.showcaseElement.childItems)
		{
			foreach (string gameItemType in item.GetGameItemType())
			{
				if (itemsPerType.ContainsKey(gameItemType))
				{
					itemsPerType[gameItemType]++;
				}
				else
				{
					itemsPerType[gameItemType] = 1;
				}
			}
		}

		string mostItemType = null;
		int max = 0;
		foreach (KeyValuePair<string, int> itemType in itemsPerType)
		{
			if (itemType.Value > max)
			{
				max = itemType.Value;
				mostItemType = itemType.Key;
			}
		}
		return mostItemType;
	}

	/// <summary>
	/// Counts the showcase only, and returns an empty string, not null, when it is empty.
	/// </summary>
	public string CheckMostStockTypeShowcase()
	{
		if (EmporiumEntry.Instance.showcaseElement.childItems.Count == 0)
		{
			return "";
		}

		Dictionary<string, int> itemsPerType = new();
		foreach (GameItem item in EmporiumEntry.Instance.showcaseElement.childItems)
		{
			foreach (string gameItemType in item.GetGameItemType())
			{
				if (itemsPerType.ContainsKey(gameItemType))
				{
					itemsPerType[gameItemType]++;
				}
				else
				{
					itemsPerType[gameItemType] = 1;
				}
			}
		}

		string mostItemType = "";
		int max = 0;
		foreach (KeyValuePair<string, int> itemType in itemsPerType)
		{
			if (itemType.Value > max)
			{
				max = itemType.Value;
				mostItemType = itemType.Key;
			}
		}
		return mostItemType;
	}

	//sort in descending order
	public List<KeyValuePair<string, int>> GetTypesByValue(List<GameItem> items, List<string> typesToInclude)
	{
		// Sums negotiated value per included type. WATER_RATION also adds to WATER even when WATER
		// is not included. ENERGY_CELL counts toward MATERIAL when MATERIAL is included and the
		// item is not itself a MATERIAL, so an energy cell worth 30 adds 30 to MATERIAL.
		Dictionary<string, int> itemsPerType = new();

		foreach (GameItem item in items)
		{
			int val = (int)(item.GetNegociatedValue());
			foreach (string type in item.GetGameItemType())
			{
				if (typesToInclude.Contains(type))
				{
					if (itemsPerType.ContainsKey(type))
					{
						itemsPerType[type] += val;
					}
					else
					{
						itemsPerType[type] = val;
					}
				}

				if (type.Equals("WATER_RATION"))
				{
					if (itemsPerType.ContainsKey("WATER"))
					{
						itemsPerType["WATER"] += val;
					}
					else
					{
						itemsPerType["WATER"] = val;
					}
				}
				if (type.Equals("ENERGY_CELL") && !item.IsGameItemType("MATERIAL") && typesToInclude.Contains("MATERIAL"))
				{
					if (itemsPerType.ContainsKey("MATERIAL"))
					{
						itemsPerType["MATERIAL"] += val;
					}
					else
					{
						itemsPerType["MATERIAL"] = val;
					}
				}
			}
		}

		return itemsPerType.OrderByDescending(kv => kv.Value).ToList();
	}

	/// <summary>
	/// Adds up the active events' modifier values for each included identifier and returns them
	/// highest first.
	/// </summary>
	public List<KeyValuePair<string, int>> GetMarketModifierType(List<string> typesToInclude)
	{
		Dictionary<string, int> itemsPerType = new();
		foreach (StoreEvent ev in StoreStation.Instance.storeEventManager.GetActiveEvents())
		{
			foreach (NegociationData nd in ev.negociationDatas)
			{
				if (typesToInclude.Contains(nd.identifier))
				{
					// Start the total at zero the first time an identifier is seen.
					if (!itemsPerType.ContainsKey(nd.identifier))
					{
						itemsPerType[nd.identifier] = 0;
					}
					itemsPerType[nd.identifier] += nd.value;
				}
			}
		}
		return itemsPerType.OrderByDescending(kv => kv.Value).ToList();
	}

	/// <summary>
	/// Counts the main inventory, removing DOCUMENT before the maximum is picked.
	/// </summary>
	public string CheckMostStockTypeMainInv()
	{
		if (EmporiumEntry.Instance.invElement.childItems.Count == 0)
		{
			return "";
		}

		Dictionary<string, int> itemsPerType = new();
		// Take every item in main inv and count of types of each.
		foreach (GameItem item in EmporiumEntry.Instance.invElement.childItems)
		{
			foreach (string gameItemType in item.GetGameItemType())
			{
				if (itemsPerType.ContainsKey(gameItemType))
				{
					itemsPerType[gameItemType]++;
				}
				else
				{
					itemsPerType[gameItemType] = 1;
				}
			}
		}

		string mostItemType = "";
		int max = 0;
		itemsPerType.Remove("DOCUMENT");
		foreach (KeyValuePair<string, int> itemType in itemsPerType)
		{
			if (itemType.Value > max)
			{
				max = itemType.Value;
				mostItemType = itemType.Key;
			}
		}
		return mostItemType;
	}

	/// <summary>
	/// Alters faction if the StoreClient reportImprovesFaction or reportDegradesFaction is defined.
	/// Uses StoreClient.reputationPenalty param for absolute value.
	/// </summary>
	/// <param name="storeClient"></param>
	public void ApplyReportFactionChange(StoreClient storeClient)
	{
		// reportImprovesFaction wins when both flags are set. The sign of the penalty is ignored
		// through Math.Abs.
		if (storeClient.reportImprovesFaction)
		{
			StoreReputation.ModReputation(storeClient.clientFaction, Math.Abs(storeClient.reputationPenalty), true);
		}
		else if (storeClient.reportDegradesFaction)
		{
			StoreReputation.ModReputation(storeClient.clientFaction, -Math.Abs(storeClient.reputationPenalty), true);
		}
	}

	/// <summary>
	/// Grants wanted-client capture rewards.
	/// </summary>
	public void GrantWantedCaptureReward(StoreClient storeClient, bool isShot = false)
	{
		// The Convict and then the Model Citizen perk adjustments apply to both the cash credit
		// and the base security gain of 5. The poster is marked closed (1), and an owned report
		// slip is placed on the front counter.
		int credit = storeClient.reportReward;
		credit = StartingPerkContent.HandleReportRewardConvict(credit);
		credit = StartingPerkContent.HandleReportRewardModelCitizen(credit);
		playerCash += credit;
		StoreReputation.ModSecReputation(StartingPerkContent.HandleReportRewardModelCitizen(StartingPerkContent.HandleReportRewardConvict(5)));
		GameItem slip = DirectoryMaster.Item("sec_slip", true);
		NegociationUIManager.Instance.audioSourceCashRegister.Play();
		wantedStatus[storeClient.wantedPosterId] = 1;
		if (WantedUIManager.Instance.gameObject.activeSelf)
		{
			WantedUIManager.Instance.OnArrested(storeClient.wantedPosterId);
		}
		AchievementTracker.Instance.CheckModelCitizen();
		string sliptext = isShot
			? LocHelper.GetLocalizedMechanicOrDefault("mech_report_shot_wanted_body", "{0} Credits has been added to your account. {1} was neutralized at your counter and logged as a capture.", credit, storeClient.realName)
			: LocHelper.GetLocalizedMechanic("mech_report_wanted_body", credit, storeClient.realName);
		// v1.24.048000 sec_slip reputation line appended
		sliptext = sliptext + "\n\n" + LocHelper.GetLocalizedMechanic("mech_report_rep_improved");
		slip.ModifyTag("title", state => state.Enable().SetString(LocHelper.GetLocalizedMechanic("mech_report_title")));
		slip.ModifyTag("body", state => state.Enable().SetString(sliptext));
		Instance.AddDirectSellingItemToTable(slip, isOwend: true);
	}

	/// <summary>
	/// Rewards a wanted customer who was shot at the counter: faction change,
	/// capture action and the capture reward.
	/// </summary>
	public void OnWantedClientShot(StoreClient storeClient)
	{
		// Grants the same rewards as a report, without the arrest sequence or the daily
		// correct-report flag.
		ApplyReportFactionChange(storeClient);
		if (storeClient.onCaptureAction != null)
		{
			storeClient.onCaptureAction();
		}
		GrantWantedCaptureReward(storeClient, isShot: true);
	}

	/// <summary>
	/// Marks the wanted poster of this customer as closed.
	/// </summary>
	public void CloseWantedPoster(StoreClient storeClient)
	{
		// Skips clients that are not wanted or are stealth-wanted, and posters already closed, so
		// the UI update runs once per poster.
		if (storeClient == null || !storeClient.isWanted || storeClient.isStealthWanted)
		{
			return;
		}
		if (wantedStatus.TryGetValue(storeClient.wantedPosterId, out int status) && status == 1)
		{
			return;
		}
		wantedStatus[storeClient.wantedPosterId] = 1;
		if (WantedUIManager.Instance.gameObject.activeSelf)
		{
			WantedUIManager.Instance.OnArrested(storeClient.wantedPosterId);
		}
	}

	/// <summary>
	/// Marks the wanted poster with this id as closed.
	/// </summary>
	public void CloseWantedPoster(string posterId)
	{
		if (string.IsNullOrEmpty(posterId))
		{
			return;
		}
		if (wantedStatus.TryGetValue(posterId, out int status) && status == 1)
		{
			return;
		}
		wantedStatus[posterId] = 1;
		if (WantedUIManager.Instance.gameObject.activeSelf)
		{
			WantedUIManager.Instance.OnArrested(posterId);
		}
	}

	/// <summary>
	/// The active client was reported. Identifies wanted and contraband handling.
	/// </summary>
	public void OnCustomerReported()
	{
		// Ignored with no client, a shot client, or one that cannot be reported. Dialogue is cut
		// and the client checked again, and a one-shot interceptor may take over. Then the shutter
		// closes, the alarm sounds, and the reward or penalty for when security leaves is stored
		// in onSecAlarmLeftAction.
		if (currentClientInstance == null)
		{
			return;
		}
		if (StoreUIManager.Instance.isShot)
		{
			return;
		}
		StoreClient storeClient = currentClientInstance.GetClientBlueprint();
		if (!storeClient.CanReport()) { return; }

		// v1.52.048000: drop a conversation's buffered close-beat so it cannot escape this arrest sequence.
		DialogUIManager.Instance.FlushScheduledEndActions();
		DialogUIManager.Instance.InterruptDialog();
		DialogUIManager.Instance.HideChoiceBubble();
		// Hiding could finish the active dialogue and dismiss this customer; re-check before going on.
		if (currentClientInstance == null || currentClientInstance.GetClientBlueprint() != storeClient || !storeClient.CanReport()) { return; }

		// v1.80.048000: one-shot report interceptor; a handler that takes the arrest clears the hook and returns true.
		Func<bool> intercept = storeClient.tryInterceptReport;
		if (intercept != null)
		{
			storeClient.tryInterceptReport = null;
			if (intercept()) { return; }
		}
		EmporiumAnalytics.TrackCustomerReported(storeClient);
		storeClient.reported = true;
		// Start the arrest sequence: close the shutter and sound the alarm.
		StoreUIManager.Instance.StoreGlass.ToggleShutterDoor();
		EmporiumAudioPlayer.Instance.alarm2.Play();
		if (storeClient.onReportAction != null)
		{
			storeClient.onReportAction();
		}
		// v1.51.048000: the client's own report reaction must not render as a second layer.
		DialogUIManager.Instance.InterruptDialog();
		DialogUIManager.Instance.HideChoiceBubble();

		// An aug is dismissed at once and gets its own arrest sequence with a 2.5 argument; this
		// path sets no reward closure.
		if (storeClient.isAug)
		{
			Instance.DismissCurrentClient(false);
			StoreUIManager.Instance.isReportedAug = true;
			StoreUIManager.Instance.StartArrestSequence(2.5f);
			return;
		}

		// Police line over the arrest beat.
		DialogUIManager.Instance.StartDialogue(StoreClientDialogList.ClientAlarmInitialReactionDialog());
		// Wanted clients, and clients selling neither contraband nor stolen goods, get the faction
		// change here. The other contraband or stolen-goods sellers have theirs handled in
		// CreateStolenReportReward.
		if (storeClient.isWanted || !(storeClient.IsSellingContraband() || storeClient.IsSellingStolen()))
		{
			ApplyReportFactionChange(storeClient);
		}
		string reportTitle = LocHelper.GetLocalizedMechanic("mech_report_title");

		if (storeClient.isWanted)
		{
			// Correct Report - reward is granted once security leaves.
			Debug.Log("Correct Report of Wanted Customers");
			if (storeClient.identifier == wantedPersonVisitedId)
			{
				correctReportFileToday = true;
			}
			onSecAlarmLeftAction = () => GrantWantedCaptureReward(storeClient);
			if (storeClient.onCaptureAction != null)
			{
				storeClient.onCaptureAction();
			}
		}
		else if (storeClient.IsSellingContraband() || storeClient.IsSellingStolen())
		{
			Debug.Log("Correct Report of Selling Contraband/Stolen Customers");
			onSecAlarmLeftAction = CreateStolenReportReward(storeClient, storeClient.reportDegradesFaction);
			if (storeClient.onCaptureAction != null)
			{
				storeClient.onCaptureAction();
			}
		}
		else
		{
			Debug.Log("Wrongful Report");
			// A wrongful report lowers security reputation by 8, raises the count, and fines 50
			// only when cash is at least 100. With a maximum of 5, a count of 3 adds the
			// severe-consequences line and a count of 4 the next-arrest line.
			onSecAlarmLeftAction = () =>
			{
				StoreReputation.ModSecReputation(-8);
				GameItem sliptest = DirectoryMaster.Item("sec_slip", true);
				wrongfulReportCount++;
				RunStats.OnWrongfulReport();
				var text = LocHelper.GetLocalizedMechanic("mech_report_wrongful");
				if (playerCash >= 100)
				{
					playerCash -= WRONGFUL_REPORT_FINE;
					text = text + LocHelper.GetLocalizedMechanic("mech_report_fine", WRONGFUL_REPORT_FINE);
					NegociationUIManager.Instance.audioSourceCashRegister.Play();
				}
				if (wrongfulReportCount + 1 == wrongfulReportMax)
				{
					text = text + LocHelper.GetLocalizedMechanic("mech_report_next_arrest");
				}
				else if (wrongfulReportCount + 2 == wrongfulReportMax)
				{
					text = text + LocHelper.GetLocalizedMechanic("mech_report_severe_consequences");
				}
				// v1.24.048000 sec_slip reputation line appended
				text = text + "\n\n" + LocHelper.GetLocalizedMechanic("mech_report_rep_decreased");
				sliptest.ModifyTag("title", state => state.Enable().SetString(reportTitle));
				sliptest.ModifyTag("body", state => state.Enable().SetString(text));
				Instance.AddDirectSellingItemToTable(sliptest, isOwend: true);
			};
		}

		StoreUIManager.Instance.StartArrestSequence();
	}

	/// <summary>
	/// Builds the stolen/contraband reporting reward.
	/// </summary>
	public Action CreateStolenReportReward(StoreClient storeClient, bool degradeFaction)
	{
		// The values are computed now from the unowned items on the counter and captured by the
		// closure, so they cannot change before it runs. The reward gets 50 on top, the contraband
		// level is also used as the security gain, and a level of 0 selects the thief text.
		int rewardAmount = ContrabandHelper.GetReportReward(EmporiumEntry.Instance.GetAllNonOwnedItem());
		int contrabandLevel = ContrabandHelper.GetHighestContrabandLevelInt(EmporiumEntry.Instance.GetAllNonOwnedItem());
		rewardAmount += 50;

		rewardAmount = StartingPerkContent.HandleReportRewardConvict(rewardAmount);
		rewardAmount = StartingPerkContent.HandleReportRewardModelCitizen(rewardAmount);
		contrabandLevel = StartingPerkContent.HandleReportRewardConvict(contrabandLevel);
		contrabandLevel = StartingPerkContent.HandleReportRewardModelCitizen(contrabandLevel);
		string reportTitle = LocHelper.GetLocalizedMechanic("mech_report_title");

		return () =>
		{
			playerCash += rewardAmount;
			StoreReputation.ModSecReputation(contrabandLevel);
			if (degradeFaction)
			{
				StoreReputation.ReportedClient(storeClient.clientFaction);
			}
			GameItem sliptest = DirectoryMaster.Item("sec_slip", true);
			NegociationUIManager.Instance.audioSourceCashRegister.Play();
			string messagebodykey = contrabandLevel == 0 ? "mech_report_thief_body" : "mech_report_contraband_body";
			string messagebody = LocHelper.GetLocalizedMechanic(messagebodykey, rewardAmount);
			// v1.24.048000 sec_slip reputation line appended
			messagebody = messagebody + "\n\n" + LocHelper.GetLocalizedMechanic("mech_report_rep_slightly_improved");
			if (degradeFaction && StoreReputation.IsFactionValid(storeClient.clientFaction))
			{
				messagebody = messagebody + LocHelper.GetLocalizedMechanic("mech_report_faction_degraded", StoreReputation.GetFactionNameByID(storeClient.clientFaction));
			}
			sliptest.ModifyTag("title", state => state.Enable().SetString(reportTitle));
			sliptest.ModifyTag("body", state => state.Enable().SetString(messagebody));
			Instance.AddDirectSellingItemToTable(sliptest, isOwend: true);
			AchievementTracker.Instance.CheckModelCitizen();
		};
	}

	/// <summary>
	/// Returns false without a client, when the client is shot or already being arrested, or when
	/// the client left while dialogue was cut. Otherwise the client is made unarrestable and the
	/// reward closure is built without degrading its faction.
	/// </summary>
	public bool ArrestCurrentClientForStolenGoods()
	{
		if (currentClientInstance == null || StoreUIManager.Instance.isShot || isClientBeingArrested)
		{
			return false;
		}

		StoreClient client = currentClientInstance.GetClientBlueprint();
		// v1.52.048000: same buffered close-beat flush as the report path above.
		DialogUIManager.Instance.FlushScheduledEndActions();
		DialogUIManager.Instance.InterruptDialog();
		DialogUIManager.Instance.HideChoiceBubble();
		// Hiding can dismiss a client ending their own dialogue - re-check before dereferencing.
		if (currentClientInstance == null || currentClientInstance.GetClientBlueprint() != client) { return false; }
		client.arrestable = false;
		onSecAlarmLeftAction = CreateStolenReportReward(client, false);
		StoreUIManager.Instance.StartArrestSequence();
		return true;
	}

	/// <summary>
	/// Adds the negotiated value of the owned direct children of each counter, the showcase, and
	/// the main, doc, trash and vending inventories to current cash.
	/// </summary>
	public int GetTotalEstimatedValue()
	{
		int totalEstimatedValue = 0;

		// Back Inventory
		foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}

		// Front Inventory
		foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}

		// Show Case Inventory
		foreach (GameItem gameItem in EmporiumEntry.Instance.showcaseElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}

		// Main Inventory
		foreach (GameItem gameItem in EmporiumEntry.Instance.invElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}

		// Doc Inventory
		foreach (GameItem gameItem in EmporiumEntry.Instance.docInvElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}


		// Trash Can
		foreach (GameItem gameItem in EmporiumEntry.Instance.trashcanInvElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}
		// Vending Fountain
		foreach (GameItem gameItem in EmporiumEntry.Instance.vendingFountainElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}
		// Vending Machine
		foreach (GameItem gameItem in EmporiumEntry.Instance.vendingMachineElement.childItems)
		{
			if (GeneralHelper.IsItemOwned(gameItem))
			{
				totalEstimatedValue += (int)gameItem.GetNegociatedValue();
			}
		}

		return totalEstimatedValue + playerCash;
	}

	/// <summary>
	/// Resets all data, used to restart a new game
	/// </summary>
	public static void ResetData()
	{
		// Drops the singleton without saving; the next Instance access constructs a fresh store.
		instance = null;
	}

	// Delegates to the central difficulty helper.
	public static bool IsHardMode()
	{
		return Difficulty.IsHardOrAbove();
	}

	/// <summary>
	/// Returns unless skipIntro is set. A skip-intro start marks the tutorial stages as introduced,
	/// turns off the tutorial and story clients, and unlocks janitorial and insurance. It also
	/// fills the dossier with the mentor book and guides, which depend on perks and start type, and
	/// starts cosmetic events.
	/// </summary>
	public void HandleSkipIntro()
	{
		if (NewGameData.Instance != null)
		{
			skipIntro = NewGameData.Instance.skipIntro;
		}
		if (!skipIntro)
		{
			return;
		}
		/// Game should skip intro, so we start at a different day
		Debug.Log("Skiping Intro");
		isAppraisalIntroduced = false;
		isContrabandIntroduced = true;
		isStolenItemIntroduced = true;
		isDisplayCaseIntroduced = true;
		isNewspaperUnlocked = true;
		isVisualInspectionIntroduced = true;
		isStampIntroduced = !StartingPerk.IsBannedCommissary();
		isSecurityRecordIntroduced = true;
		isAfterhoursIntroduced = true;

		isBargainIntroduced = true;

		isInjectorIntroduced = true;

		storeClientData.isJacksonIntroduced = true;
		StorePhoneClient wildUser = StorePhoneClient.GetWildPhoneClient();
		wildUser.phoneState = StorePhoneClient.PhoneState.Regular;
		wildUser.dialedBefore = true;
		isNetworkIntroduced = true;

		tutorialEnable = false;
		enableStoryClient = false;

		/// Start Services Introduced / Unlocked
		StoreService.GetJanitorialService().introduced = true;
		StoreService.GetJanitorialService().unlocked = true;
		StoreService.GetInsuranceService().introduced = true;
		StoreService.GetInsuranceService().unlocked = true;

		/// Add Notes
		GameItem mentorBook = DirectoryMaster.Item("tutorial_book", true);
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteBasicTrading());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteFood());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNote13());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNote2());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNote21());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteContraband());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteInspection());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteDisplayCase());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteVisualInspection());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteAfterhours());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteStolenItem());
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteUpgrade());
		bool isCommissaryAvailable = !StartingPerk.IsBannedCommissary();
		if (isCommissaryAvailable)
		{
			GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteCommissary());
		}
		GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateLabelerNote());
		if (isCommissaryAvailable)
		{
			GraphUtils.TryAcceptAll(mentorBook, IntelHelper.CreateMentorNoteStamp());
		}

		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, mentorBook);
		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("joe_card", true));

		// The known snitch already owns the wanted paper; doubling it cannot add intel.
		if (!StartingPerk.IsKnownSnitch())
		{
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("wanted_paper", true));
		}

		// A rock-bottom start gives up the starter tools and guides; the mentor notes above are kept.
		if (!IsRockBottomStart())
		{
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("magnifier", true));
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("labeler", true));
			GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("topical_bandage_item", true));
			// The junker start does not get a free fanny pack.
			if (!IsJunkerStart())
			{
				GraphUtils.EmporiumTryAdd(EmporiumEntry.Instance.invElement, DirectoryMaster.Item("fanny_pack", true));
			}
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("cigarette_guide", true));
			GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("cigarette_color", true));
			if (!StartingPerk.IsSentinel())
			{
				GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("injector_guide", true));
			}
			if (!StartingPerk.IsBannedCommissary())
			{
				GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("stamp_guide", true));
				GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("logo_checker", true));
			}
		}

		GraphUtils.TryAcceptAll(EmporiumEntry.Instance.dossier, DirectoryMaster.Item("intel_sec", true));

		/// Skip Events
		StoreStation.Instance.storeEventManager.HandleNewEventComestic();
		// With the call above, two cosmetic events are started, plus a third when exactly two are
		// then active.
		StoreStation.Instance.storeEventManager.HandleNewEventComestic();
		if (StoreStation.Instance.storeEventManager.GetActiveEvents().Count == 2)
		{
			StoreStation.Instance.storeEventManager.HandleNewEventComestic();
		}
	}

	/// <summary>
	/// Determine if an Instance of Playerstore exist
	/// </summary>
	public static bool IsInstanceExist()
	{
		if (instance == null)
		{
			return false;
		}
		return true;
	}

	public int GetShowcaseTypeVisitorCount()
	{
		int visitorCount = 1; // Buyer
		if (StoreService.GetBuyReferalService().isUsing)
		{
			visitorCount += 1;
		}
		if (NetworkUpgrade.IsShowcaseIUnlocked())
		{
			visitorCount += 1;
			if (instance.isVandalized)
			{
				// Does not get the effect from upgrade if store is vandalized
				visitorCount -= 1;
			}
		}
		if (NetworkUpgrade.IsShowcaseIIUnlocked())
		{
			visitorCount += 1;
			if (instance.isVandalized)
			{
				// Does not get the effect from upgrade if store is vandalized
				visitorCount -= 1;
			}
		}
		if (instance.isVandalized)
		{
			visitorCount -= 1;
		}
		if (visitorCount < 1)
		{
			visitorCount = 1;
		}
		return visitorCount;
	}

	/// <summary>
	/// Add or deduct the amount passed to player's money. The amount can either be positive or negative, hence why it is int and not uint. Play sound on by default
	/// </summary>
	public void ModCash(int value, bool playSound = true)
	{
		// The value may be positive or negative; no floor is applied.
		playerCash += value;
		if (playSound)
		{
			NegociationUIManager.Instance.audioSourceCashRegister.Play();
		}
	}

	/// <summary>
	/// Clears only the present client and the lock counters; run data is untouched, and
	/// StartNewGame sets it separately.
	/// </summary>
	public void Reset()
	{
		currentClientInstance = null;
		lockAllFlag = 0;
		lockClientClickFlag = 0;
		lockStorePhysicalFlag = 0;
		lockAllInventoryFlag = 0;
		lockNextBellFlag = 0;
		lockShutterButtonFlag = 0;
	}

	public void ClientFlagUp()
	{
		lockNextBellFlag++;
		Debug.Log("<color=orange>ClientFlagUp</color>");
	}

	/// <summary>
	/// An unbalanced call is clamped at 0 with a warning instead of going negative.
	/// </summary>
	public void ClientFlagDown()
	{
		if (lockNextBellFlag <= 0)
		{
			// Unbalanced clear must not drive the client bell lock negative.
			Debug.LogWarning("<color=green>ClientFlagDown</color> called at " + lockNextBellFlag + ", clamping to 0");
			lockNextBellFlag = 0;
			return;
		}
		lockNextBellFlag--;
		Debug.Log("<color=green>ClientFlagDown</color>");
	}

	/// <summary>
	/// Returns false with no client, or when the difficulty's retailMarkup is 0 or below. Otherwise
	/// the client's own acceptRetailMarkup decides.
	/// </summary>
	public bool IsCurrentClientAcceptMarkup()
	{
		if (currentClientInstance == null)
		{
			return false;
		}
		// A difficulty without retail markup turns markup off for every client.
		if (Difficulty.Rules.retailMarkup <= 0)
		{
			return false;
		}
		return currentClientInstance.GetClientBlueprint().acceptRetailMarkup;
	}

	/// <summary>
	/// True when the potential new game to start is of provided startType
	/// </summary>
	public bool IsStartType(NewGameData.StartType startType)
	{
		return this.startType == startType;
	}

	/// <summary>
	/// Gets the store purchase price plus any purchase fees.
	/// </summary>
	/// <param name="applyDownPayment">When true, subtract the default down payment from the displayed buy-out price.</param>
	public int GetStoreBuyPrice(bool applyDownPayment = false)
	{
		// Base price from the rules, plus a per-day increase after day 50 up to the cap;
		// wildDiscount is always 0. With applyDownPayment, the down payment is subtracted, giving
		// the mortgage principal. For example, day 60 adds 10 times the per-day increase, unless
		// that exceeds the cap.
		if (applyDownPayment)
		{
			return GetStoreBuyPrice() - GetMortgageDownPayment();
		}
		DifficultyRules rules = Difficulty.Rules;
		int basePrice = rules.propertyBasePrice;
		int priceIncrease = 0;
		if (StoreStation.Instance.dayCounter > 50)
		{
			priceIncrease = (StoreStation.Instance.dayCounter - 50) * rules.propertyPriceIncreasePerDay;
			if (priceIncrease > rules.propertyPriceIncreaseCap)
			{ // set cap
				priceIncrease = rules.propertyPriceIncreaseCap;
			}
		}
		int wildDiscount = 0; // Removed Wild Deal Referrals Price Decrease in 1.16.048000, as there is no longer the buyout Wild Deal
		int priceOfBuyout = basePrice + priceIncrease - wildDiscount;

		return priceOfBuyout;
	}

	/// <summary>
	/// The price times the share, rounded to the nearest 500, with a floor of 500. Mathf.RoundToInt
	/// rounds a .5 to the even integer, so a product of 3250 gives 6.5, rounded to 6, for 3000.
	/// </summary>
	public int GetMortgageDownPayment()
	{
		int downPayment = Mathf.RoundToInt(GetStoreBuyPrice() * Difficulty.Rules.mortgageDownPaymentShare / 500f) * 500;
		return Math.Max(500, downPayment); // never round a real deposit down to zero
	}

	// Term length for new mortgages; hard clamp so difficulty overrides cannot divide by zero.
	public static int GetMortgageWeeks()
	{
		return Math.Max(1, Difficulty.Rules.mortgageWeeks);
	}

	/// <summary>
	/// The weekly mortgage payment for the current offer.
	/// </summary>
	public int GetMortgageWeeklyPaymentPreview()
	{
		// The principal is the buy price minus the down payment, over the clamped term.
		return CalculateWeeklyPayment(GetStoreBuyPrice(applyDownPayment: true), Difficulty.Rules.mortgageInterestRate, GetMortgageWeeks());
	}

	/// <summary>
	/// Determines whether the player may be offered a mortgage: they need twice the down payment.
	/// </summary>
	public bool CanBeOfferedMortgage()
	{
		// Needs twice the down payment in cash.
		return playerCash >= (2 * GetMortgageDownPayment());
	}

	/// <summary>
	/// Calculates the fixed weekly payment for a mortgage with simple weekly interest accrual.
	/// </summary>
	/// <param name="loanAmount">Principal balance (after down payment), i.e. GetStoreBuyPrice(applyDownPayment: true).</param>
	/// <param name="annualInterestRate">Annual interest rate as a whole percent (12 = 12%/yr).</param>
	/// <param name="loanDurationInWeeks">Loan term in weeks (GetMortgageWeeks).</param>
	public static int CalculateWeeklyPayment(int loanAmount, int annualInterestRate, int loanDurationInWeeks)
	{
		// Integer math truncates at each step, and the payment is then rounded up. A loan of 9000
		// at 12 over 14 weeks gives 108000 / 100 = 1080, / 52 = 20, × 14 = 280 in interest. Then
		// 9280 / 14 = 662 with remainder 12, so 663.
		int totalInterest = (loanAmount * annualInterestRate) / 100 / 52 * loanDurationInWeeks;
		int loanWithInterest = loanAmount + totalInterest;
		// ceil so the weekly payment always covers the full loanWithInterest over the full term.
		int weeklyPayment = loanWithInterest / loanDurationInWeeks;
		if (loanWithInterest % loanDurationInWeeks != 0)
		{
			weeklyPayment += 1;
		}
		return weeklyPayment;
	}

	/// <summary>
	/// Determines whether the player has enough funds to buy the store outright.
	/// </summary>
	public bool CanBuyOutStore()
	{
		// Returns false once the property is paid, whatever the cash.
		if (instance.GetCash() >= GetStoreBuyPrice() && !IsPropertyPaid)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Determines whether the current state still requires rent payments.
	/// </summary>
	public bool IsPayingRent()
	{
		// Rent applies only when there is neither a mortgage nor full ownership.
		if (isPayingMortgage || IsPropertyPaid)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Deducts the full current price, marks the property paid and replaces the loan shark with a
	/// random client. It then runs the ownership achievements and queues the story visit.
	/// </summary>
	public void BuyOutStore()
	{
		int price = GetStoreBuyPrice();
		playerCash -= price;
		RunStats.OnStoreBoughtWithCash(price);
		IsPropertyPaid = true;
		EmporiumAudioPlayer.Instance.PlayRegister();
		storeClientManager.ReplaceLoanSharkWithRandomClient();
		OnStoreOwned();
	}

	/// <summary>
	/// Shared by the cash buyout and the mortgage payoff.
	/// </summary>
	public void OnStoreOwned()
	{
		AchievementTracker.Instance.CheckBuyout();
		AchievementTracker.Instance.CheckHonestMerchant();
		AchievementTracker.Instance.CheckRagToRiches();
		AchievementTracker.Instance.CheckNothingToRiches();
		AchievementTracker.Instance.CheckProdigious();
		QueueStoreOwnedVisits();
	}

	public void QueueStoreOwnedVisits()
	{
		storeClientManager.AddNextClient(StoreClientListStory.CreateWildDeedVisit());
	}

	/// <summary>
	/// Creates mortgage based on the player's money
	/// </summary>
	public void TakeMortgage()
	{
		// The down payment and the principal are both taken from the price before cash changes.
		// The rate is copied from the rules and the weekly payment fixed once. RunStats receives
		// the full price as the down payment plus the principal.
		EmporiumAudioPlayer.Instance.PlayRegister();
		int downPayment = GetMortgageDownPayment();
		int buyPrice = GetStoreBuyPrice(applyDownPayment: true);
		int weeks = GetMortgageWeeks(); // difficulty overridable term; clamped away from divide-by-zero
		mortgageWeekLeft = weeks;
		mortgageTotalWeeks = weeks;
		mortgageDownPaid = downPayment;
		mortgageInterestRateTaken = Difficulty.Rules.mortgageInterestRate;
		isPayingMortgage = true;
		playerCash -= downPayment;
		mortgageWeeklyPayment = CalculateWeeklyPayment(buyPrice, mortgageInterestRateTaken, weeks);
		propertyBoughtAt = buyPrice;
		RunStats.OnMortgageTaken(downPayment + buyPrice, downPayment, mortgageWeeklyPayment, weeks);
	}

	public void OnMortgagePaidOff()
	{
		isPayingMortgage = false;
		IsPropertyPaid = true;
		RunStats.OnMortgagePaidOff();
		OnStoreOwned();
	}

	/// <summary>
	/// Sets the rent countdown back to 7 and charges one installment. It only counts weeks down and
	/// does not call OnMortgagePaidOff when they reach 0.
	/// </summary>
	public void PayWeeklyMortgage()
	{
		dayUntilRent = 7;
		EmporiumAudioPlayer.Instance.PlayRegister();
		mortgageWeekLeft -= 1;
		playerCash -= mortgageWeeklyPayment;
		RunStats.OnMortgagePayment(mortgageWeeklyPayment, playerCash);
	}

	/// <summary>
	/// Runs at each shutter opening. The water and bribe trackers decay by 5 with a floor of 0, and
	/// each tracker that reaches its threshold commits a crime and keeps a remainder or reduced
	/// value.
	/// </summary>
	public void CheckCrime()
	{
		// Crime trackers decay by 5 each time the shutter opens.
		secData.dirtyWaterTracker -= 5;
		secData.mislabeledWaterTracker -= 5;
		secData.bribeTracker -= 5;
		if (secData.dirtyWaterTracker < 0)
		{
			secData.dirtyWaterTracker = 0;
		}
		if (secData.mislabeledWaterTracker < 0)
		{
			secData.mislabeledWaterTracker = 0;
		}
		if (secData.bribeTracker < 0)
		{
			secData.bribeTracker = 0;
		}


		// At 2500 or more, RNG.ModuloWithCount splits the tracker by 500. Its first result times
		// 20 is the crime amount, and its second becomes the new tracker. A threat note is also
		// placed on the counter.
		if (secData.dirtyWaterTracker >= 2500)
		{
			(int a, int mod) = RNG.ModuloWithCount(secData.dirtyWaterTracker, 500);
			secData.CommitCrime("ENDANGERMENT", a * 20);
			secData.dirtyWaterTracker = mod;
			Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomGhostwaterThreatNote(), true);
		}

		if (secData.mislabeledWaterTracker >= 2500)
		{
			(int a, int mod) = RNG.ModuloWithCount(secData.mislabeledWaterTracker, 500);
			secData.CommitCrime("FRAUD", a * 20);
			secData.mislabeledWaterTracker = mod;
			Debug.Log("Mislabeled Water Crime Committed");
		}

		if (secData.badChemTrackerFraud >= 300)
		{
			(int a, int mod) = RNG.ModuloWithCount(secData.badChemTrackerFraud, 300);
			secData.CommitCrime("FRAUD", a);
			secData.badChemTrackerFraud = mod;
		}

		if (secData.badChemTrackerEndangerment >= 300)
		{
			(int a, int mod) = RNG.ModuloWithCount(secData.badChemTrackerEndangerment, 300);
			secData.CommitCrime("ENDANGERMENT", a);
			secData.badChemTrackerEndangerment = mod;
		}

		if (secData.endangermentItemTracker >= 300)
		{
			(int a, int mod) = RNG.ModuloWithCount(secData.endangermentItemTracker, 300);
			secData.CommitCrime("ENDANGERMENT", a);
			secData.endangermentItemTracker = mod;
		}

		if (secData.badAmmoTrackerLegal >= 300)
		{
			secData.badAmmoTrackerLegal -= 300;
			secData.CommitCrime("FRAUD", 300);
		}

		// Bad ammo resets to 0 instead of keeping a remainder, and produces a threat note instead
		// of a crime.
		if (secData.badAmmoTracker >= 500)
		{
			secData.badAmmoTracker = 0;
			Instance.AddDirectSellingItemToTable(PreBuiltItemHelper.CreateRandomAmmoThreatNote(), true);
		}

		// Bribery subtracts one 250 step per opening, so a larger tracker commits its next step on
		// a later opening.
		if (secData.bribeTracker >= 250)
		{
			secData.bribeTracker -= 250;
			secData.CommitCrime("BRIBERY", 250);
		}

	}

	/// <summary>
	/// True for StartType.SCAV.
	/// </summary>
	public bool IsJunkerStart()
	{
		return startType == NewGameData.StartType.SCAV;
	}

	public bool IsFenceStart()
	{
		return startType == NewGameData.StartType.FENCE;
	}

	public bool IsWaterMerchantStart()
	{
		return startType == NewGameData.StartType.WATER_MERCHANT;
	}

	public bool IsFarmerStart()
	{
		return startType == NewGameData.StartType.FARMER;
	}

	public bool IsGunsmithStart()
	{
		return startType == NewGameData.StartType.GUNSMITH;
	}

	/// <summary>
	/// True for StartType.DRUG_DEALER.
	/// </summary>
	public bool IsChemistStart()
	{
		return startType == NewGameData.StartType.DRUG_DEALER;
	}

	public bool IsRockBottomStart()
	{
		return startType == NewGameData.StartType.ROCK_BOTTOM;
	}

	public bool IsAquafarmerStart()
	{
		return startType == NewGameData.StartType.AQUAFARMER;
	}

	public bool IsRancherStart()
	{
		return startType == NewGameData.StartType.RANCHER;
	}
	// Add night log with an hex color code, our colors.
	public void AddNightLog(string log, string hexColor)
	{
		// Callers pass bare 6-char hex without '#'; prepend it when missing.
		if (!hexColor.StartsWith("#"))
		{
			hexColor = "#" + hexColor;
		}
		// For example, "9c3738" and "#9c3738" both end up as "<color=#9c3738>" around the log
		// text.
		string bareHex = hexColor.TrimStart('#');
		nightLogs.Add("<color=#" + bareHex + ">" + log + "</color>");
	}

	// Add sight without surrounding color tag.
	public void AddNightLog(string log)
	{
		nightLogs.Add(log);
	}

	/// <summary>
	/// Returns null instead of creating a store when none exists.
	/// </summary>
	public static StoreClientData GetStoreClientData()
	{
		if (instance == null)
		{
			return null;
		}
		return instance.storeClientData;
	}

	public bool HasCredit(int amount)
	{
		if (playerCash >= amount)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// After cutting 100 raw animals, gives skinning knife.
	/// </summary>
	public void CheckSkinningKnifeReward()
	{
		// Gives the knife once, when the total reaches SKINNING_KNIFE_BUTCHER_COUNT; the flag
		// stops repeats.
		if (animalsButcheredTotal >= SKINNING_KNIFE_BUTCHER_COUNT && !isSkinningKnifeRewardGiven)
		{
			isSkinningKnifeRewardGiven = true;
			AddDirectSellingItemToTable(ItemSpawner.Spawn("skinning_knife"), true);
		}
	}

	/// <summary>
	/// Some days after the Butcher's vandalism, leaves his cleaver and a note on the counter. Once.
	/// </summary>
	public void CheckButcherCleaver()
	{
		// Waits for a recorded vandalism morning plus ButcherDelay(3) more days, then leaves the
		// cleaver and the note once and records the day.
		if (storeClientData.isButcherCleaverLeft) { return; }
		// Keyed off the morning after the store was hit.
		if (storeClientData.butcherVandalismMorningDay < 0) { return; }
		if (StoreStation.Instance.dayCounter < storeClientData.butcherVandalismMorningDay + StoreClientData.ButcherDelay(3)) { return; }
		storeClientData.isButcherCleaverLeft = true;
		storeClientData.butcherCleaverDay = StoreStation.Instance.dayCounter;
		AddDirectSellingItemToTable(ItemSpawner.Spawn("kitchen_cleaver"), true);
		AddDirectSellingItemToTable(StoreClientListWanted.CreateButcherNote(), true);
	}

	/// <summary>
	/// Checks if player has machine in inv / showcase
	/// </summary>
	public bool IsPlayerHaveMachine()
	{
		// Counts owned items tagged STANDARD_MACHINE_TAG.
		List<GameItem> standardMachines = EmporiumEntry.Instance.GetAllOwnedItemsByTag("STANDARD_MACHINE_TAG");
		Debug.Log("Player have " + standardMachines.Count + " standard machines.");
		return standardMachines.Count > 0;
	}

	/// <summary>
	/// Removes FeatureRelatedToEvent, and Perfume in Fronts Table's Items
	/// </summary>
	public void RefreshCounterItem()
	{
		// Applies the same reset as after a purchase to every item on both counters;
		// OnShutterOpened calls this.
		foreach (GameItem gameItem in EmporiumEntry.Instance.frontInvinvElement.childItems)
		{
			gameItem.RemoveFeatureRelatedToEvent();
			ItemFeatureList.RemovePerfumeFeatures(gameItem);
			gameItem.OnAddedToWeightedArea(true);
		}

		foreach (GameItem gameItem in EmporiumEntry.Instance.backInvinvElement.childItems)
		{
			gameItem.RemoveFeatureRelatedToEvent();
			ItemFeatureList.RemovePerfumeFeatures(gameItem);
			gameItem.OnAddedToWeightedArea(true);
		}
	}

	/// <summary>
	/// Appraisal join fee, scaled by the difficulty's appraisalJoinCostMultiplier.
	/// </summary>
	public int GetAppraisalJoinCost()
	{
		// The base cost of 85 times the difficulty multiplier.
		return APPRAISAL_JOIN_COST * Difficulty.Rules.appraisalJoinCostMultiplier;
	}
}
