/*
 * Builds each day's queue of store visitors and keeps the per-client state that decides who may
 * come back. GenerateClient runs a fixed sequence of handlers. Each one checks the day counter,
 * perks, reputation, story flags or random rolls, then pushes clients through AddClient or
 * AddNextClient, which filter blocked clients and start cooldowns in clientTracker. UpdateTracker
 * ticks those cooldowns once per generation, and PickClient draws random pool clients that pass
 * IsClientValid. Mod hooks fire between handler groups, and ClientGenCheck removes duplicate
 * identifiers near the end, so clients queued after it are not de-duplicated that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fields marked ES3Serializable are stored by the ES3 save system, while the two client lists are
/// marked ES3NonSerializable and are kept out of saves. Several static helpers reach this state
/// through PlayerStore.Instance.storeClientManager rather than through an instance reference.
/// </summary>
public class StoreClientManager
{
	/// <summary>
	/// Today's visitor queue. AddClient appends, AddNextClient inserts at index 0, and
	/// ClientGenCheck keeps only the first entry for each identifier.
	/// </summary>
	[ES3NonSerializable]
	public List<StoreClient> clientStack;

	/// <summary>
	/// Staging list that HandleChemicalFeedbackClient moves into clientStack through AddClient
	/// before emptying it.
	/// </summary>
	[ES3NonSerializable]
	public List<StoreClient> chemicalFeedbackStack;

	/// <summary>
	/// Cooldown days left per client identifier. A value of 0 or a missing key means the client may
	/// come, and any other value blocks it in IsClientOnCooldown. UpdateTracker only lowers
	/// positive values, so a negative value is never changed there and keeps blocking.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, int> clientTracker;

	/// <summary>
	/// Lifetime visit counts per identifier, raised by TrackClientVisit and read by
	/// GetCustomerTotalVisitedCount; nothing in this class lowers them.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, int> permanentClientTracker;

	/// <summary>
	/// Only its "loan_shark" key is read here. Its presence suppresses the loan shark intro in
	/// HandleImportantScriptedClient and is required for the mortgage offer client in CheckRentDay.
	/// </summary>
	[ES3Serializable]
	public Dictionary<string, int> uniqueClientTracker;

	[ES3Serializable]
	public Dictionary<string, int> spriteLastShownDay;

	[ES3Serializable]
	public List<string> spriteShownHistory;

	/// <summary>
	/// Identifiers pruned from possibleRandomWantedClient before each random wanted pick.
	/// </summary>
	[ES3Serializable]
	public List<string> arrestedClients;

	/// <summary>
	/// Keys into StoreClientListWanted.wantedClientList. GetRandomValidWantedClient removes
	/// arrested entries from this saved list itself, so a removal persists into later saves.
	/// </summary>
	[ES3Serializable]
	public List<string> possibleRandomWantedClient;

	/// <summary>
	/// Set once a random wanted client is queued. It blocks further wanted picks that day and takes
	/// one random slot away in HandleNormalClient; OnNewDay clears it.
	/// </summary>
	[ES3Serializable]
	public bool isTodayWantedQueued;

	/// <summary>
	/// Days since a random wanted client was last queued. It drives GetRandomClientSpawnChance and
	/// is reset to 0 on a successful queue and throughout the intro period.
	/// </summary>
	[ES3Serializable]
	public int daySinceWantedWasQueued;

	/// <summary>
	/// Shared by the early and late HandleAugClient calls within one GenerateClient run, so at most
	/// one of them spawns a regular aug visitor; GenerateClient resets it before either call.
	/// </summary>
	[ES3Serializable]
	public bool isAugSpawnHandledToday = false;

	/// <summary>
	/// The 13-day figure equals the intro cutoff written as a literal in HandleNormalClient,
	/// HandleWantedClient and HandleInformationClient.
	/// </summary>
	public const int DAY_UNTIL_NORMALE_CLIENT_SPAWN = 13;

	public const int DAY_UNTIL_INTEL_CLIENT_SPAWN = 13;

	/// <summary>
	/// Equals the day offset HandleMinorClient subtracts when the intro is not skipped.
	/// </summary>
	public const int DAY_UNTIL_MINOR_CLIENT_SPAWN = 8;

	/// <summary>
	/// Counts days since an information client; HandleInformationClient raises it on every call,
	/// even while its day gate keeps the client from spawning.
	/// </summary>
	[ES3Serializable]
	public int daySinceInformationClient;

	[ES3Serializable]
	public int gunBuyerDaysMissedBasic;

	[ES3Serializable]
	public int gunBuyerDaysMissedMid;

	[ES3Serializable]
	public int gunBuyerDaysMissedHigh;

	public int appraisalDaysMissed;

	[ES3Serializable]
	public int secretAdmirerDaysWithoutGift;

	[ES3Serializable]
	public bool secretAdmirerInjectorGiven;

	[ES3Serializable]
	public bool secretAdmirerBlackInjectorGiven;

	/// <summary>
	/// Days left before the next regular inspection. The starting 6 is replaced by ResetInspection
	/// the first time HandleInspectionClient passes its gates, and each later call clamps it down
	/// to the current range maximum.
	/// </summary>
	[ES3Serializable]
	public int dayUntilInspection = 6;

	[ES3Serializable]
	public int daySinceInspection;

	/// <summary>
	/// Stays false until the first ResetInspection. HandleInspectionClient spends the call on which
	/// it flips on seeding rather than counting down.
	/// </summary>
	[ES3Serializable]
	public bool inspectionSeeded;

	/// <summary>
	/// Same values as the +2/+4 SEC_TRUSTED adjustment written as literals in
	/// ComputeInspectionCooldownRange.
	/// </summary>
	public const int INSPECTION_TRUSTED_BONUS_MIN = 2;

	public const int INSPECTION_TRUSTED_BONUS_MAX = 4;

	/// <summary>
	/// Trafficking crime total below which no inspection countdown runs; the same 50 appears as a
	/// literal in IsInspectionCountdownActive and HandleInspectionClient.
	/// </summary>
	public const int INSPECTION_MIN_TRAFFICKING_CRIME = 50;

	/// <summary>
	/// Matches the attractiveness floor written as a literal in HandleShowcaseClient.
	/// </summary>
	public const int MINIMUM_ATT_DISPLAY_CASE = 100;

	/// <summary>
	/// These three thresholds match the attractiveness literals in GetNormalCustomerCount, each
	/// adding one customer when reached on a store that is not vandalized.
	/// </summary>
	public const int ONE_NORMAL_ATT_THRESHOLD = 200;

	public const int TWO_NORMAL_ATT_THRESHOLD = 250;

	public const int THREE_NORMAL_ATT_THRESHOLD = 500;

	public const int EXTRA_BUDGET_10_THRESHOLD = 300;

	public const int EXTRA_BUDGET_25_THRESHOLD = 450;

	public const int EXTRA_BUDGET_50_THRESHOLD = 600;

	public const int EXTRA_BUDGET_75_THRESHOLD = 750;

	public const int EXTRA_BUDGET_100_THRESHOLD = 900;

	/// <summary>
	/// Same cut points GetAttractivenessTier uses as literals for tiers 1 and 2.
	/// </summary>
	public const int RICH_CUSTOMER_400_THRESHOLD = 400;

	public const int RICH_CUSTOMER_650_THRESHOLD = 650;

	/// <summary>
	/// Eight wealth samples give 7 steps, matching the window. IsWealthTrendingDown allows at most
	/// 2 non-falling steps, matching the tolerance, which leaves at least 5 falling steps, matching
	/// the decline days.
	/// </summary>
	public const int WILD_BAILOUT_DECLINE_DAYS = 5;

	public const int WILD_BAILOUT_TOLERANCE_DAYS = 2;

	public const int WILD_BAILOUT_WINDOW = 7;

	/// <summary>
	/// Set once the bailout client has been queued. After that HandleWildBailout returns at once
	/// and stops sampling wealth.
	/// </summary>
	[ES3Serializable]
	public bool wildBailoutGiven;

	/// <summary>
	/// Rolling window of estimated total value, with one sample added per HandleWildBailout pass
	/// and trimmed to the newest 8.
	/// </summary>
	[ES3Serializable]
	public List<int> wealthHistory;

	/// <summary>
	/// Clients that are deferred rather than dropped while the pop-culture option is on; see
	/// HoldBackPopCultureClient.
	/// </summary>
	public static readonly HashSet<string> POP_CULTURE_CLIENT_IDS = new HashSet<string> { "caseEnjoyer", "caseEnjoyerReturning", "foodieTourist", "foodieTouristReturning" };

	public const string STAMP_SELLER_CLIENT_ID = "scavStamp";

	public const string WANTED_INTRO_CLIENT_ID = "wanted_intro";

	/// <summary>
	/// The three WANTED values match the literals in GetRandomClientSpawnChance: base 4, plus 2 per
	/// day, and 100 from day 16.
	/// </summary>
	public const int WANTED_BASE_CHANCE = 4;

	public const int WANTED_CHANCE_PER_DAY = 2;

	public const int WANTED_GUARANTEED_DAYS = 16;

	/// <summary>
	/// Matches the roll in AddAugClient that first tries to disguise an existing customer.
	/// </summary>
	private const int AUG_DISGUISE_CHANCE = 80;

	/// <summary>
	/// A new manager starts with empty trackers and the full pool of random wanted keys.
	/// </summary>
	public StoreClientManager()
	{
		clientStack = new List<StoreClient>();
		clientTracker = new Dictionary<string, int>();
		permanentClientTracker = new Dictionary<string, int>();
		arrestedClients = new List<string>();
		chemicalFeedbackStack = new List<StoreClient>();
		uniqueClientTracker = new Dictionary<string, int>();
		spriteLastShownDay = new Dictionary<string, int>();
		spriteShownHistory = new List<string>();
		wealthHistory = new List<int>();
		possibleRandomWantedClient = new List<string> { "wanted1", "wanted2", "wanted3", "wanted6", "wanted7", "wanted8", "wanted9" };
	}

	/// <summary>
	/// Fills clientStack for the current day, and the handler order matters. The aug flag reset
	/// must precede both HandleAugClient calls. HandleWantedClient must run before
	/// HandleNormalClient so a queued wanted client can take a random slot. The late
	/// HandleAugClient runs after normal clients so queued event customers exist to disguise.
	/// ClientGenCheck removes duplicates before the last few scripted visitors are queued.
	/// </summary>
	public void GenerateClient()
	{
		isAugSpawnHandledToday = false;
		StorylineSchedule.Resolve(StoreStation.Instance.dayCounter);
		StoreClientData.MigrateEleanorBail(StoreStation.Instance.dayCounter);
		HandleDebugClient();
		ModHook.FireOnGenerateCustomerVeryEarly(this);
		HandleShowCaseSecurity();
		HandleImportantScriptedClient();
		HandleWildBailout();
		HandleCartelClient();
		HandleEleanorEarlyClient();
		HandleShowcaseClient();
		HandleChemicalFeedbackClient();
		HandleSkipClient();
		HandleAlwayClient();
		HandleClientFromEvent();
		HandleClientFromIntro();
		HandleInspectionClient();
		ModHook.FireOnGenerateCustomerEarly(this);
		HandleSupplierClient();
		HandleContentUnlockClient();
		HandleCharacterLine();
		HandleExpeditionClient();
		HandleInformationClient();
		HandleInventorClient();
		HandleMinorClient();
		ModHook.FireOnGenerateCustomerNormal(this);
		// Early aug attempt. It skips on a failed 50 roll, and if it spawns an aug visitor the
		// shared flag stops the late call below.
		HandleAugClient(true);
		HandleWantedClient();
		HandleNormalClient();
		HandleAugClient();
		ModHook.FireOnGenerateCustomerLate(this);
		HandlePerkClient();
		HandleMarketClient();
		HandleServiceClient();
		HandleSawyerCrewClient();
		HandleEleanorUncleClient();
		CheckRentDay();
		// De-duplicates everything queued so far; the clients added by the calls after it are not
		// checked.
		ClientGenCheck();
		HandleJohnSmithVandalVisit();
		LouBombHelper.QueueVisit(this);
		LouOperativeHelper.QueueVisits(this);
		ModHook.FireOnGenerateCustomerVeryLate(this);
	}

	/// <summary>
	/// Day-rollover step for the wanted logic: it reopens today's wanted slot and ages the counter
	/// that feeds GetRandomClientSpawnChance.
	/// </summary>
	public void OnNewDay()
	{
		isTodayWantedQueued = false;
		daySinceWantedWasQueued++;
	}

	/// <summary>
	/// Makes up to 50 draws from the faction chosen by ComputeClientType. Unless that faction is
	/// already the lower-level default, it then makes up to 50 more draws from the pool returned
	/// for an empty faction string. Any draw failing IsClientValid is discarded. The result, which
	/// may be null, goes to TrackClient so its cooldown starts at pick time; a null only logs
	/// there.
	/// </summary>
	public StoreClient PickClient()
	{
		int attemptsLeft = 50;
		StoreClient storeClient = null;
		string faction = ComputeClientType();
		while (storeClient == null && attemptsLeft > 0)
		{
			attemptsLeft--;
			storeClient = PickRandomClient(faction);
			if (!IsClientValid(storeClient))
			{
				storeClient = null;
			}
		}
		if (storeClient == null && faction != "FACTION_LOWER_LEVEL")
		{
			attemptsLeft = 50;
			while (storeClient == null && attemptsLeft > 0)
			{
				attemptsLeft--;
				storeClient = PickRandomClient("");
				if (!IsClientValid(storeClient))
				{
					storeClient = null;
				}
			}
		}
		if (storeClient == null)
		{
			Debug.Log((object)"Failed to find a cooldown client");
		}
		TrackClient(storeClient);
		return storeClient;
	}

	/// <summary>
	/// Uses the faction's pool and passes the current attractiveness tier to Pick, so richer stores
	/// draw from a different tier of the same pool.
	/// </summary>
	public StoreClient PickRandomClient(string faction = "")
	{
		return StoreClientList.GetRandomClientPool(faction).Pick(GetAttractivenessTier());
	}

	/// <summary>
	/// Maps attractiveness to tier 0, 1 or 2; for example, 399 gives 0, 500 gives 1, and 650 gives
	/// 2.
	/// </summary>
	public static int GetAttractivenessTier()
	{
		int currentStoreAttractiveness = PlayerStore.Instance.GetCurrentStoreAttractiveness();
		if (currentStoreAttractiveness >= 650)
		{
			return 2;
		}
		if (currentStoreAttractiveness >= 400)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Same 50-draw retry as the first loop of PickClient, but with the given pool, no fallback
	/// pool and no tracking. Returns null if every draw fails.
	/// </summary>
	public StoreClient PickRandomValidClient(string type = "")
	{
		StoreClient storeClient = null;
		int attemptsLeft = 50;
		while (storeClient == null && attemptsLeft > 0)
		{
			attemptsLeft--;
			storeClient = PickRandomClient(type);
			if (!IsClientValid(storeClient))
			{
				storeClient = null;
			}
		}
		return storeClient;
	}

	/// <summary>
	/// Chooses a shopper matched to the stock type held most in the main inventory. Returns null
	/// when ShowcaseHelper yields no client id for that type.
	/// </summary>
	public static StoreClient PickShopperClient()
	{
		string stockType = PlayerStore.Instance.CheckMostStockTypeMainInv();
		Debug.Log((object)("Shopper Client Type " + stockType));
		string clientId = ShowcaseHelper.CreateClientByStockType(stockType);
		if (clientId == null)
		{
			return null;
		}
		return StoreClientListDict.CreateStoreClient(clientId);
	}

	/// <summary>
	/// Weighted pick. RNG.GetOdd returns an index by the weights in sellClientListProba, and the
	/// factory at that index in sellClientList builds a new supplier, so the two lists must stay
	/// aligned.
	/// </summary>
	public static StoreClient PickSupplierClient()
	{
		int index = RNG.GetOdd(StoreClientList.sellClientListProba);
		return StoreClientList.sellClientList[index]();
	}

	/// <summary>
	/// With the banned commissary perk, only the stamp seller ("scavStamp", the same text as
	/// STAMP_SELLER_CLIENT_ID) is blocked.
	/// </summary>
	public static bool IsClientBlockedByBannedCommissary(StoreClient storeClient)
	{
		if (!StartingPerk.IsBannedCommissary())
		{
			return false;
		}
		return "scavStamp".Equals(storeClient.identifier);
	}

	/// <summary>
	/// True only when the option is on and the identifier is one of POP_CULTURE_CLIENT_IDS.
	/// </summary>
	public static bool IsClientBlockedByPopCulture(StoreClient storeClient)
	{
		if (!EmporiumOption.DisablePopCultureClients)
		{
			return false;
		}
		return POP_CULTURE_CLIENT_IDS.Contains(storeClient.identifier);
	}

	/// <summary>
	/// Defers a blocked pop-culture client into the store's future queue instead of losing it. It
	/// does nothing when the store or queue is missing, or when the same identifier is already
	/// queued with a positive day count. Otherwise it queues the client with 0 days in the MORNING
	/// state and 1 day in any other state. The loop reads futurStoreClientDayQueue at the same
	/// index, so the two queues must stay parallel.
	/// </summary>
	public static void HoldBackPopCultureClient(StoreClient storeClient)
	{
		PlayerStore instance = PlayerStore.Instance;
		if (instance == null || instance.futurStoreClientIdQueue == null)
		{
			return;
		}
		for (int i = 0; i < instance.futurStoreClientIdQueue.Count; i++)
		{
			if (instance.futurStoreClientIdQueue[i] == storeClient.identifier && instance.futurStoreClientDayQueue[i] > 0)
			{
				return;
			}
		}
		instance.QueueFuturClient(storeClient.identifier, (instance.storeState == PlayerStore.StoreState.MORNING) ? 0 : 1);
	}

	/// <summary>
	/// Applies the pop-culture option to clients already in the stack. Filtering into a ToList copy
	/// lets the loop remove items from clientStack while iterating.
	/// </summary>
	public void HoldBackQueuedPopCultureClients()
	{
		if (!EmporiumOption.DisablePopCultureClients)
		{
			return;
		}
		foreach (StoreClient item in clientStack.Where(IsClientBlockedByPopCulture).ToList())
		{
			clientStack.Remove(item);
			HoldBackPopCultureClient(item);
		}
	}

	/// <summary>
	/// Gate for randomly drawn clients: it rejects perk or option blocks and clients on cooldown.
	/// The known-snitch block is not part of it and is applied only in AddClient and AddNextClient.
	/// </summary>
	public static bool IsClientValid(StoreClient storeClient)
	{
		if (IsClientBlockedByBannedCommissary(storeClient) || IsClientBlockedByPopCulture(storeClient))
		{
			return false;
		}
		if (IsClientOnCooldown(storeClient))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reads the singleton manager's tracker, which lets static callers use it. An entry of 0 or no
	/// entry means the client is available.
	/// </summary>
	public static bool IsClientOnCooldown(StoreClient storeClient)
	{
		if (PlayerStore.Instance.storeClientManager.clientTracker.ContainsKey(storeClient.identifier))
		{
			if (PlayerStore.Instance.storeClientManager.clientTracker[storeClient.identifier] == 0)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// String overload with the same rule, used where the client is checked before it is created.
	/// </summary>
	public static bool IsClientOnCooldown(string clientId)
	{
		if (PlayerStore.Instance.storeClientManager.clientTracker.ContainsKey(clientId))
		{
			if (PlayerStore.Instance.storeClientManager.clientTracker[clientId] == 0)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// The general pass keeps the first occurrence of each identifier and removes later ones.
	/// Entries that are null or have a null identifier are left in place and are not counted.
	/// </summary>
	public void ClientGenCheck()
	{
		RemoveDuplicateClientsByIdentifier("securityInspector");
		RemoveDuplicateClientsByIdentifier("inventor");
		HashSet<string> seenIdentifiers = new HashSet<string>();
		clientStack.RemoveAll(delegate(StoreClient client)
		{
			if (client == null || client.identifier == null)
			{
				return false;
			}
			if (seenIdentifiers.Contains(client.identifier))
			{
				Debug.Log((object)("<color=yellow>Removed duplicate client: " + client.identifier + "</color>"));
				return true;
			}
			seenIdentifiers.Add(client.identifier);
			return false;
		});
	}

	/// <summary>
	/// Removes every queued client whose identifier equals the decimal text of the number; for
	/// example, 12 matches only the identifier "12".
	/// </summary>
	public void RemoveClientById(int clientId)
	{
		clientStack.RemoveAll((StoreClient client) => client != null && client.identifier.Equals(clientId.ToString()));
	}

	/// <summary>
	/// Keeps the first client with the given identifier and removes the rest. The flag is captured
	/// by the predicate and flips on the first match, and RemoveAll visits entries in list order.
	/// </summary>
	public void RemoveDuplicateClientsByIdentifier(string id)
	{
		bool firstInstanceFound = false;
		clientStack.RemoveAll(delegate(StoreClient client)
		{
			if (client == null || client.identifier == null)
			{
				return false;
			}
			if (!client.identifier.Equals(id))
			{
				return false;
			}
			if (!firstInstanceFound)
			{
				firstInstanceFound = true;
				return false;
			}
			return true;
		});
	}

	/// <summary>
	/// Swaps each loan shark variant for a random client at the same position. When PickClient
	/// finds none, the entry is removed and the index is stepped back so the element that shifted
	/// into place is not skipped.
	/// </summary>
	public void ReplaceLoanSharkWithRandomClient()
	{
		for (int i = 0; i < clientStack.Count; i++)
		{
			StoreClient storeClient = clientStack[i];
			if (storeClient != null && storeClient.identifier != null && (storeClient.identifier.Equals("loan_shark") || storeClient.identifier.Equals("loan_shark2") || storeClient.identifier.Equals("loan_shark_collect")))
			{
				StoreClient replacement = PickClient();
				if (replacement != null)
				{
					clientStack[i] = replacement;
					continue;
				}
				clientStack.RemoveAt(i);
				i--;
			}
		}
	}

	/// <summary>
	/// Main way to queue a visitor at the end of the stack. A null client is logged and dropped,
	/// known-snitch and banned-commissary blocks drop it silently, and pop-culture blocks defer it.
	/// Only accepted clients are tracked, so a blocked client never starts a cooldown. No cooldown
	/// or duplicate check happens here; TryAddClient adds those.
	/// </summary>
	public void AddClient(StoreClient storeClient)
	{
		if (storeClient == null)
		{
			Debug.Log((object)"ERROR Adding a null Client");
			return;
		}
		if (IsClientBlockedByKnownSnitch(storeClient) || IsClientBlockedByBannedCommissary(storeClient))
		{
			return;
		}
		if (IsClientBlockedByPopCulture(storeClient))
		{
			HoldBackPopCultureClient(storeClient);
			return;
		}
		clientStack.Add(storeClient);
		TrackClient(storeClient);
	}

	/// <summary>
	/// With the known-snitch perk, this blocks the wanted intro client and any wanted client whose
	/// poster id is in POSTER_IDS; every other client passes.
	/// </summary>
	public static bool IsClientBlockedByKnownSnitch(StoreClient storeClient)
	{
		if (!StartingPerk.IsKnownSnitch())
		{
			return false;
		}
		if ("wanted_intro".Equals(storeClient.identifier))
		{
			return true;
		}
		if (storeClient.isWanted)
		{
			return StoreClientListWanted.POSTER_IDS.Contains(storeClient.wantedPosterId);
		}
		return false;
	}

	/// <summary>
	/// Adds the client only if it is off cooldown and, when noDuplicate is true, no queued client
	/// has the same identifier. The duplicate scan reads identifier on every queued entry, so the
	/// stack must hold no null entries when this runs.
	/// </summary>
	public void TryAddClient(StoreClient storeClient, bool noDuplicate = true)
	{
		if (storeClient == null)
		{
			Debug.Log((object)"ERROR Adding a null Client");
		}
		else if (!IsClientOnCooldown(storeClient) && (!noDuplicate || clientStack.All((StoreClient c) => !c.identifier.Equals(storeClient.identifier))))
		{
			AddClient(storeClient);
		}
	}

	/// <summary>
	/// Same filters and tracking as AddClient, but it inserts at index 0 so this visitor comes
	/// before everyone queued so far.
	/// </summary>
	public void AddNextClient(StoreClient storeClient)
	{
		if (storeClient == null)
		{
			Debug.Log((object)"ERROR Adding a null Client");
			return;
		}
		if (IsClientBlockedByKnownSnitch(storeClient) || IsClientBlockedByBannedCommissary(storeClient))
		{
			return;
		}
		if (IsClientBlockedByPopCulture(storeClient))
		{
			HoldBackPopCultureClient(storeClient);
			return;
		}
		clientStack.Insert(0, storeClient);
		TrackClient(storeClient);
	}

	/// <summary>
	/// Runs when the rent counter reaches 0. With the property unpaid, a mortgage payer gets the
	/// loan shark collector and a renter gets the landlord. In both cases a merchant is added
	/// unless one is queued, and the loan payback client comes when cash is below the amount due
	/// and more than 5 days have passed since the loan offer. Once the property is paid, only a
	/// merchant is ensured.
	/// </summary>
	public void CheckRentDay()
	{
		if (PlayerStore.Instance.GetRentDayCounter() == 0 && !PlayerStore.Instance.IsPropertyPaid)
		{
			if (PlayerStore.Instance.isPayingMortgage)
			{
				if (PlayerStore.Instance.playerCash < PlayerStore.Instance.mortgageWeeklyPayment && PlayerStore.Instance.loanOfferedToGeorgio != 0 && StoreStation.Instance.dayCounter > PlayerStore.Instance.dayWhenLoanOfferedGeorgio + 5)
				{
					AddClient(StoreClientUniqueList.CreateGeorgioLoanPayback());
				}
				bool hasMerchant = false;
				foreach (StoreClient item in clientStack)
				{
					if (item.identifier.Equals("merchant"))
					{
						hasMerchant = true;
					}
				}
				if (!hasMerchant)
				{
					AddClient(StoreClientList.CreateMerchant());
				}
				AddClient(StoreClientList.CreateLoanSharkCollect());
			}
			else
			{
				if (PlayerStore.Instance.playerCash < PlayerStore.Instance.rentValue && PlayerStore.Instance.loanOfferedToGeorgio != 0 && StoreStation.Instance.dayCounter > PlayerStore.Instance.dayWhenLoanOfferedGeorgio + 5)
				{
					AddClient(StoreClientUniqueList.CreateGeorgioLoanPayback());
				}
				if (!IsClientQueued("merchant"))
				{
					AddClient(StoreClientList.CreateMerchant());
				}
				AddClient(StoreClientList.CreateLandlordClient());
			}
			// The mortgage offer client needs the first loan shark to have been seen, and a
			// mortgage that can be offered and was neither taken nor declined.
			if (uniqueClientTracker.ContainsKey("loan_shark") && PlayerStore.Instance.CanBeOfferedMortgage() && !PlayerStore.Instance.isPayingMortgage && !PlayerStore.Instance.IsMortgageOfferDeclined && !PlayerStore.Instance.IsPropertyPaid)
			{
				AddClient(StoreClientList.CreateLoanShark2());
			}
		}
		else if (PlayerStore.Instance.GetRentDayCounter() == 0 && PlayerStore.Instance.IsPropertyPaid && !IsClientQueued("merchant"))
		{
			AddClient(StoreClientList.CreateMerchant());
		}
	}

	private bool IsClientQueued(string identifier)
	{
		foreach (StoreClient item in clientStack)
		{
			if (item.identifier.Equals(identifier))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Replaces the intro schedule when the intro is skipped. Days 1, 2, 4 and 5 get fixed
	/// visitors, with extra ones for fence, Sawyer crew and gunsmith starts.
	/// </summary>
	public void HandleSkipClient()
	{
		if (!PlayerStore.Instance.skipIntro)
		{
			return;
		}
		if (StoreStation.Instance.dayCounter == 1)
		{
			if (PlayerStore.Instance.IsFenceStart() || StartingPerk.IsSawyerCrew())
			{
				AddClient(StoreClientListStory.CreateJanitorUndergroundExchangeIntroductionFence());
			}
			if (PlayerStore.Instance.IsGunsmithStart())
			{
				AddClient(StoreClientListGun.CreateLLGunBuyer());
			}
			AddClient(StoreClientList.CreateScavGeneral());
			AddClient(PickSupplierClient());
		}
		if (StoreStation.Instance.dayCounter == 2)
		{
			AddClient(StoreClientListWanted.CreateWanted4());
			if (PlayerStore.Instance.IsGunsmithStart())
			{
				AddClient(StoreClientListGun.CreateLLGunSeller());
			}
		}
		switch (StoreStation.Instance.dayCounter)
		{
		case 4:
			if (PlayerStore.Instance.IsGunsmithStart())
			{
				AddClient(StoreClientListGun.CreateLLGunBuyer());
			}
			break;
		case 5:
			AddClient(StoreClientListStory.CreateStoryAppraisalBoard());
			break;
		}
	}

	/// <summary>
	/// Each active service adds one client per call: a shopper matched to stock, a supplier, or,
	/// for the criminal network, a thief-buyer or mercenary chosen by a 50 roll plus a black market
	/// reputation gain of 2. The null-conditional checks treat a missing criminal network or
	/// hypertech service as inactive.
	/// </summary>
	public void HandleServiceClient()
	{
		if (StoreService.GetBuyReferalService().IsActive())
		{
			StoreClient storeClient = PickShopperClient();
			if (storeClient != null)
			{
				AddClient(storeClient);
			}
		}
		if (StoreService.GetSellReferalService().IsActive())
		{
			StoreClient supplierClient = PickSupplierClient();
			if (supplierClient != null)
			{
				AddClient(supplierClient);
			}
		}
		if (StoreService.GetCriminelNetworkService()?.IsActive() ?? false)
		{
			StoreReputation.ModBMReputation(2);
			if (RNG.Roll(50))
			{
				AddClient(StoreClientList.CreateCriminalBuyerThief());
			}
			else
			{
				AddClient(StoreClientList.CreateCriminelMerc());
			}
		}
		if (StoreService.GetHypertechSmugglerService()?.IsActive() ?? false)
		{
			AddClient(StoreClientListSupplier.CreateHypertechSmuggler());
		}
	}

	/// <summary>
	/// Inspection interval from total trafficking crimes: 750 or more gives 1–2, 600 gives 2–2, 450
	/// gives 2–3, 300 gives 3–3, 150 gives 3–4, and anything lower gives 3–5. SEC_TRUSTED adds 2 to
	/// min and 4 to max, SEC_THOROUGH_INSPECTION subtracts 1 from both, and the result is clamped
	/// to min ≥ 1 and max ≥ 2. For example, 800 crimes with the thorough perk gives 0–1, clamped to
	/// 1–2, and 100 crimes with trusted gives 5–9.
	/// </summary>
	private void ComputeInspectionCooldownRange(out int min, out int max)
	{
		int totalTraffickingCrimes = PlayerStore.Instance.secData.GetTotalTraffickingCrimes();
		if (totalTraffickingCrimes >= 750)
		{
			min = 1;
			max = 2;
		}
		else if (totalTraffickingCrimes >= 600)
		{
			min = 2;
			max = 2;
		}
		else if (totalTraffickingCrimes >= 450)
		{
			min = 2;
			max = 3;
		}
		else if (totalTraffickingCrimes >= 300)
		{
			min = 3;
			max = 3;
		}
		else if (totalTraffickingCrimes >= 150)
		{
			min = 3;
			max = 4;
		}
		else
		{
			min = 3;
			max = 5;
		}
		if (StoreReputation.IsPerkUnlocked("SEC_TRUSTED"))
		{
			min += 2;
			max += 4;
		}
		if (StoreReputation.IsPerkUnlocked("SEC_THOROUGH_INSPECTION"))
		{
			min--;
			max--;
		}
		if (min < 1)
		{
			min = 1;
		}
		if (max < 2)
		{
			max = 2;
		}
	}

	/// <summary>
	/// Draws a new countdown from the current range and marks the countdown as seeded.
	/// </summary>
	public void ResetInspection()
	{
		ComputeInspectionCooldownRange(out var min, out var max);
		dayUntilInspection = RNG.GetRandomInt(min, max);
		inspectionSeeded = true;
	}

	/// <summary>
	/// Uses the same two gates as HandleInspectionClient, so it reports the countdown as active
	/// exactly when that handler would count down.
	/// </summary>
	public bool IsInspectionCountdownActive()
	{
		if (StoreReputation.IsPerkUnlocked("SEC_VIP"))
		{
			return false;
		}
		if (PlayerStore.Instance.secData.GetTotalTraffickingCrimes() < 50)
		{
			return false;
		}
		return inspectionSeeded;
	}

	/// <summary>
	/// The first call after the gates open only seeds the countdown, so the first inspection is at
	/// least one more call away. Each later call lowers the stored count to the current range max,
	/// since the range can shrink as crimes rise or perks change. It then decrements, and at 0 or
	/// below queues an inspector and reseeds. For example, a countdown of 6 with max now 3 is
	/// clamped to 3 and becomes 2.
	/// </summary>
	public void HandleInspectionClient()
	{
		if (StoreReputation.IsPerkUnlocked("SEC_VIP"))
		{
			return;
		}
		if (PlayerStore.Instance.secData.GetTotalTraffickingCrimes() < 50)
		{
			return;
		}
		if (!inspectionSeeded)
		{
			ResetInspection();
			return;
		}
		ComputeInspectionCooldownRange(out var _, out var max);
		if (dayUntilInspection > max)
		{
			dayUntilInspection = max;
		}
		dayUntilInspection--;
		if (dayUntilInspection <= 0)
		{
			if (StoreReputation.IsPerkUnlocked("SEC_THOROUGH_INSPECTION"))
			{
				// With the thorough perk, the inspector uses personality 0 instead of the one from
				// secData.
				AddClient(StoreClientList.CreateInspectionClient(0, fromShowcase: false));
			}
			else
			{
				AddClient(StoreClientList.CreateInspectionClient(PlayerStore.Instance.secData.GetInspectorPersonality(), fromShowcase: false));
			}
			ResetInspection();
		}
	}

	/// <summary>
	/// Only for drug dealer starts before the cartel exit. Days 1–3 have fixed visitors. After
	/// that, a check-in comes when day % 7 == 4 and a weekly handler when day % 7 == 1, so the
	/// chain gives day 1 the intro rather than the weekly handler. The wounded soldier on days 9,
	/// 18 and 27 is separate from the chain; for example, day 18 (18 % 7 == 4) also gets a
	/// check-in.
	/// </summary>
	public void HandleCartelClient()
	{
		if (PlayerStore.Instance.startType == NewGameData.StartType.DRUG_DEALER && !PlayerStore.Instance.isCartelExited)
		{
			if (StoreStation.Instance.dayCounter == 1)
			{
				AddClient(StoreClientListCartel.CreateCartelIntro());
			}
			else if (StoreStation.Instance.dayCounter == 2)
			{
				AddClient(StoreClientListCartel.CreateCartelSec());
				AddClient(StoreClientListBarter.CreateAddictGeneral());
			}
			else if (StoreStation.Instance.dayCounter == 3)
			{
				AddClient(StoreClientListCartel.CreateDealer());
			}
			else if (StoreStation.Instance.dayCounter % 7 == 4)
			{
				AddClient(StoreClientListCartel.CreateCartelHandlerCheckin());
			}
			else if (StoreStation.Instance.dayCounter % 7 == 1)
			{
				AddClient(StoreClientListCartel.CreateCartelHandlerWeekly());
			}
			if (StoreStation.Instance.dayCounter == 9 || StoreStation.Instance.dayCounter == 18 || StoreStation.Instance.dayCounter == 27)
			{
				AddClient(StoreClientListCartel.CreateCartelWoundedSoldier());
			}
		}
	}

	/// <summary>
	/// Each call with serious contraband or stolen goods in the showcase queues a showcase
	/// inspection with personality 0; no countdown or cooldown gates it here.
	/// </summary>
	public void HandleShowCaseSecurity()
	{
		if (ShowcaseHelper.IsShowCaseContainSeriousContraband() || ShowcaseHelper.IsShowCaseContainSeriousStolen())
		{
			AddClient(StoreClientList.CreateInspectionClient(0, fromShowcase: true));
		}
	}

	public void HandleDebugClient()
	{
		_ = PlayerStore.Instance.devMode;
	}

	/// <summary>
	/// Day-1 intro for Sawyer crew starts when the intro is not skipped; skipped-intro runs get the
	/// same client from HandleSkipClient. It is also withheld once the exchange is unlocked or
	/// Sawyer is dead.
	/// </summary>
	public void HandleSawyerCrewClient()
	{
		if (StoreStation.Instance.dayCounter != 1 || PlayerStore.Instance.skipIntro || !StartingPerk.IsSawyerCrew() || PlayerStore.Instance.exchangeManager.isExchangeUnlocked || PlayerStore.Instance.storeClientData.isSawyerDead)
		{
			return;
		}
		AddClient(StoreClientListStory.CreateJanitorUndergroundExchangeIntroductionFence());
	}

	/// <summary>
	/// Visitors not tied to the intro flag: the rank promotion, fixed-day visits on days 12, 18, 24
	/// and 25, and storyline gates delegated to StoreClientData predicates for the day.
	/// ScheduleLouFirstVisit runs before CanLouFirstVisit, so a schedule set on this call can
	/// already match.
	/// </summary>
	public void HandleAlwayClient()
	{
		AppraisalRankHelper.HandlePromotionClient(this);
		if (StoreStation.Instance.dayCounter == 10)
		{
			NetworkUpgrade.IsMarketplaceRequestsUnlocked();
		}
		if (StoreStation.Instance.dayCounter == 18)
		{
			AddClient(StoreClientUniqueList.LandlordWholesale());
		}
		if (StoreStation.Instance.dayCounter == 25 && !PlayerStore.Instance.exchangeManager.isExchangeUnlocked && !PlayerStore.Instance.storeClientData.isSawyerDead)
		{
			AddClient(StoreClientListStory.CreateJanitorUndergroundExchangeIntroduction());
		}
		// When allowed, this recurring wanted visit comes on days where day % 8 == 1, for example
		// days 9, 17 and 25.
		if (StoreClientData.CanRecurrentJuanAppear() && StoreStation.GetDayCounter() % 8 == 1)
		{
			AddClient(StoreClientListWanted.CreateWanted7());
		}
		StoreClientData.ScheduleLouFirstVisit(false);
		if (StoreClientData.CanLouFirstVisit(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateWanted5());
		}
		if (StoreClientData.CanLouDropBox(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateLouBoxDrop());
		}
		if (StoreClientData.CanLouCollectBox(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateLouBoxCollect());
		}
		if (StoreClientData.CanLouDisguise(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateLouDisguise());
		}
		if (StoreClientData.CanLouCollectDemand(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateLouDemandCollect());
		}
		if (StoreClientData.CanBaileyReturn(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateWanted1Return());
		}
		if (StoreClientData.CanButcherFirstVisitForTest())
		{
			AddClient(StoreClientListWanted.CreateWanted2());
		}
		if (StoreClientData.CanButcherReturn(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateWanted2Return());
		}
		if (StoreClientData.CanJohnSmithWeekly(StoreStation.GetDayCounter()))
		{
			AddClient(StoreClientListWanted.CreateWanted8Weekly());
		}
		if (StoreClientData.CanSawyerOfferButcherHelp(StoreStation.GetDayCounter()) && !PlayerStore.Instance.storeClientData.isSawyerDead)
		{
			AddClient(StoreClientListWanted.CreateSawyerButcherOffer());
		}
		if (LotteryHelper.IsLotteryUnlocked() && StoreStation.GetDayCounter() % 7 == 4)
		{
			AddClient(StoreClientList.CreateLotteryRep());
		}
		if (PlayerStore.Instance.storeClientData.isJacksonIntroduced && !PlayerStore.Instance.storeClientData.isModuleIntroduced && PlayerStore.Instance.IsPlayerHaveMachine())
		{
			AddClient(StoreClientListStory.CreateInventorModuleIntro());
		}
		if (24 == StoreStation.Instance.dayCounter && !PlayerStore.Instance.hasBusinessPermit)
		{
			AddClient(StoreClientListStory.CreateMentorPermit());
		}
		if (12 == StoreStation.Instance.dayCounter && !PlayerStore.Instance.isAugIntroduced)
		{
			AddClient(StoreClientListStory.CreateMentorShotgun());
		}
		// Permit reminder every 7 days from day 38 (38 % 7 == 3, so days 38, 45, 52 and so on)
		// while no permit is held. From day 45 the bribe grows by GetBribeAmount at each visit,
		// and any total of 10 or less is raised to 10.
		if (38 <= StoreStation.Instance.dayCounter && StoreStation.Instance.dayCounter % 7 == 3 && !PlayerStore.Instance.hasBusinessPermit)
		{
			if (45 <= StoreStation.Instance.dayCounter)
			{
				PlayerStore.Instance.storeClientData.businessPermitBribeAmount += StoreClientList.GetBribeAmount();
				if (PlayerStore.Instance.storeClientData.businessPermitBribeAmount <= 10)
				{
					PlayerStore.Instance.storeClientData.businessPermitBribeAmount = 10;
				}
			}
			AddClient(StoreClientList.CreateBusinessPermit());
		}
		HandleBlackmailClient();
		HandleScalperClient();
		HandleCaseEnjoyerClient();
	}

	/// <summary>
	/// Two-step visit. On the first qualifying day from day 2 on, with at least two related items,
	/// it marks the visit, sets the return for 7 days later and queues the client. The returning
	/// variant then comes once on or after that day. With the pop-culture option on, nothing
	/// happens and this state does not advance.
	/// </summary>
	public void HandleCaseEnjoyerClient()
	{
		if (EmporiumOption.DisablePopCultureClients)
		{
			return;
		}
		StoreClientData data = PlayerStore.GetStoreClientData();
		int dayCounter = StoreStation.Instance.dayCounter;
		if (!data.caseEnjoyerVisited)
		{
			if (dayCounter > 1 && StoreClientUniqueList.CountCaseEnjoyerItems() >= 2)
			{
				data.caseEnjoyerVisited = true;
				data.caseEnjoyerReturnDay = dayCounter + 7;
				AddClient(StoreClientUniqueList.CreateCaseEnjoyer());
			}
		}
		else if (!data.caseEnjoyerReturned && data.caseEnjoyerReturnDay > 0 && dayCounter >= data.caseEnjoyerReturnDay)
		{
			data.caseEnjoyerReturned = true;
			AddClient(StoreClientUniqueList.CreateCaseEnjoyerReturning());
		}
	}

	/// <summary>
	/// Sentinel start only, on every day with day % 7 == 6.
	/// </summary>
	public void HandleScalperClient()
	{
		if (StartingPerk.IsSentinel() && StoreStation.Instance.dayCounter % 7 == 6)
		{
			AddClient(StoreClientListSpec.CreateScalper());
		}
	}

	/// <summary>
	/// Character storylines, skipped in endless mode. The payback client here covers non-rent days
	/// once more than 25 days have passed since the loan offer; rent days use CheckRentDay and its
	/// 5-day gap. Each qualifying call adds the client again.
	/// </summary>
	public void HandleCharacterLine()
	{
		if (PlayerStore.Instance.endlessMode)
		{
			return;
		}
		CheckStoryLineGeorgio();
		CheckStoryLineOfficerLun();
		CheckStoryLineEleanor();
		CheckStoryLineSerpico();
		if (PlayerStore.Instance.loanOfferedToGeorgio != 0 && PlayerStore.Instance.GetRentDayCounter() != 0 && StoreStation.Instance.dayCounter > PlayerStore.Instance.dayWhenLoanOfferedGeorgio + 25)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioLoanPayback());
		}
	}

	/// <summary>
	/// Consumes a one-shot flag and puts the vandal visit at the front of the queue. It runs after
	/// ClientGenCheck, so this visit is not de-duplicated.
	/// </summary>
	public void HandleJohnSmithVandalVisit()
	{
		StoreClientData storeClientData = PlayerStore.Instance.storeClientData;
		if (storeClientData.isJohnSmithVandalVisitPending)
		{
			storeClientData.isJohnSmithVandalVisitPending = false;
			AddNextClient(StoreClientListWanted.CreateWanted8Vandal());
		}
	}

	public void HandleImportantScriptedClient()
	{
		if (!uniqueClientTracker.ContainsKey("loan_shark") && PlayerStore.Instance.GetCash() >= PlayerStore.Instance.GetMortgageDownPayment() && !PlayerStore.Instance.IsPropertyPaid)
		{
			AddClient(StoreClientList.CreateLoanSharkIntro());
		}
		if (PermitHelper.IsGunPermitI() && StoreReputation.GetSecReputation() < 0)
		{
			AddClient(StoreClientListSecurity.CreateRevokePermitOfficer());
		}
		if (PermitHelper.IsGunPermitII() && StoreReputation.GetSecReputation() < 30)
		{
			AddClient(StoreClientListSecurity.CreateRevokePermitOfficer());
		}
		if (PermitHelper.IsGunPermitIII() && StoreReputation.GetSecReputation() < 60)
		{
			AddClient(StoreClientListSecurity.CreateRevokePermitOfficer());
		}
		StoreClientData storeClientData = PlayerStore.Instance.storeClientData;
		if (storeClientData.liNextVisitDay >= 0 && StoreStation.Instance.dayCounter >= storeClientData.liNextVisitDay)
		{
			int nextVisit = storeClientData.liNextVisit;
			storeClientData.liNextVisitDay = -1;
			// liNextVisitDay is cleared before the wanted check. If wanted6 has been captured,
			// this visit is dropped, not postponed. A visit value of 2 means the finale and any
			// other value the supply run.
			if (!(PlayerStore.Instance.wantedStatus.TryGetValue("wanted6", out var value) && value == (int)ArrestStatus.Captured))
			{
				AddClient((nextVisit == 2) ? StoreClientListWanted.CreateWanted6Finale() : StoreClientListWanted.CreateWanted6Supply());
			}
		}
		StoreClientData storeClientData2 = PlayerStore.Instance.storeClientData;
		// isJohnSmithReturnQueued makes the return one-shot, since the day test keeps passing on
		// every later day.
		if (storeClientData2.johnSmithReportedDay >= 0 && !storeClientData2.isJohnSmithReturnQueued && StoreStation.Instance.dayCounter >= storeClientData2.johnSmithReportedDay + 2)
		{
			storeClientData2.isJohnSmithReturnQueued = true;
			AddClient(StoreClientListWanted.CreateWanted8Return());
		}
	}

	/// <summary>
	/// One-time rescue offer. Wealth is sampled only while the difficulty rule is on and the start
	/// is not rock bottom. The client comes when the wild phone contact is in its Regular state and
	/// the last 8 samples trend down; wildBailoutGiven then stops all further checks.
	/// </summary>
	public void HandleWildBailout()
	{
		if (wildBailoutGiven)
		{
			return;
		}
		if (!Difficulty.Rules.wildBailout || PlayerStore.Instance.IsRockBottomStart())
		{
			return;
		}
		UpdateWealthTrend();
		StorePhoneClient wildPhoneClient = StorePhoneClient.GetWildPhoneClient();
		if (wildPhoneClient != null && wildPhoneClient.phoneState == StorePhoneClient.PhoneState.Regular && IsWealthTrendingDown())
		{
			AddClient(StoreClientListStory.CreateWildBailout());
			wildBailoutGiven = true;
		}
	}

	/// <summary>
	/// Appends today's estimated value and drops the oldest until 8 remain, so index 0 is the
	/// sample from 7 passes ago.
	/// </summary>
	private void UpdateWealthTrend()
	{
		wealthHistory.Add(PlayerStore.Instance.GetTotalEstimatedValue());
		int maxSamples = 8;
		while (wealthHistory.Count > maxSamples)
		{
			wealthHistory.RemoveAt(0);
		}
	}

	/// <summary>
	/// Needs a full window of 8 samples, the newest strictly below the oldest, and at most 2 of the
	/// 7 steps rising or flat. For example, 100, 90, 95, 80, 70, 60, 50, 40 has one non-falling
	/// step (90 to 95) and 40 &lt; 100, so it returns true; three flat or rising steps would make
	/// it return false.
	/// </summary>
	private bool IsWealthTrendingDown()
	{
		if (wealthHistory.Count < 8)
		{
			return false;
		}
		int oldestWealth = wealthHistory[0];
		int newestWealth = wealthHistory[^1];
		if (oldestWealth <= newestWealth)
		{
			return false;
		}
		int nonFallingSteps = 0;
		for (int i = 1; i < wealthHistory.Count; i++)
		{
			if (wealthHistory[i] >= wealthHistory[i - 1])
			{
				nonFallingSteps++;
			}
		}
		return nonFallingSteps <= 2;
	}

	/// <summary>
	/// Scripted tutorial schedule for days 1–14 when story clients are enabled, with day-specific
	/// conditions on days 9, 10 and 14. The security record mentor comes once, on the first call
	/// after any crime value is recorded, because its flag is set before AddClient.
	/// </summary>
	public void HandleClientFromIntro()
	{
		if (!PlayerStore.Instance.enableStoryClient)
		{
			return;
		}
		Debug.Log((object)("Handling Client From Story, Day: " + StoreStation.Instance.dayCounter));
		if (!PlayerStore.Instance.isSecurityRecordIntroduced && PlayerStore.Instance.secData.GetTotalCrimeValue() > 0)
		{
			PlayerStore.Instance.isSecurityRecordIntroduced = true;
			AddClient(StoreClientListStory.CreateMentorSecRecord());
		}
		if (StoreStation.Instance.dayCounter == 1)
		{
			AddClient(StoreClientListStory.CreateMentorClient());
			AddClient(StoreClientListStory.CreateFoodSellerStory());
			AddClient(StoreClientListStory.CreateFoodBuyerStory());
			AddClient(StoreClientListStory.CreateFoodBuyerStory2());
			AddClient(StoreClientListStory.CreateSecWantedIntroduction());
		}
		if (StoreStation.Instance.dayCounter == 2)
		{
			AddClient(StoreClientList.CreateJunkerSellOnly());
			AddClient(StoreClientListTier.CreateLowerRepairman());
			AddClient(StoreClientListStory.CreateFoodSellerStory2());
			AddClient(StoreClientListStory.CreateMentorAfterhours());
		}
		if (StoreStation.Instance.dayCounter == 3)
		{
			AddClient(StoreClientListStory.CreateMentorClientVisualInspection());
			AddClient(StoreClientListStory.CreateStoryCigaretteVendor());
			AddClient(StoreClientListTier.CreateScavFood());
			AddClient(StoreClientList.CreateScavGeneral());
			AddClient(StoreClientListWanted.CreateWanted3());
		}
		if (StoreStation.Instance.dayCounter == 4)
		{
			AddClient(StoreClientListStory.CreateStoryCigaretteVendor2());
			AddClient(StoreClientList.CreateUpperLowerVisitor());
			AddClient(StoreClientList.CreateFlexiBuyer());
			AddClient(StoreClientListStory.CreateInsuranceIntroduction());
		}
		if (StoreStation.Instance.dayCounter == 5)
		{
			AddClient(StoreClientListStory.CreateStoryScrapSeller());
			AddClient(StoreClientList.CreateFlexiBuyer());
			AddClient(StoreClientListSupplier.CreateScavFoodSeller());
			AddClient(StoreClientListStory.CreateMentorDisplayCase());
		}
		if (StoreStation.Instance.dayCounter == 6)
		{
			AddClient(StoreClientListBarter.CreateBasicFoodBarterTutorial());
			AddClient(StoreClientList.CreateFlexiBuyer());
			AddClient(StoreClientListStory.CreateInventorIntro());
		}
		if (StoreStation.Instance.dayCounter == 7)
		{
			AddClient(StoreClientListStory.CreateNetworkIntroduction());
			AddClient(StoreClientList.CreateScavGeneral());
			AddClient(StoreClientListStory.CreateMentorClientEventTip());
		}
		if (StoreStation.Instance.dayCounter == 8)
		{
			AddClient(StoreClientListStory.CreateMentorBargainIntro());
			AddClient(StoreClientListStory.CreateFoodSellerStory3());
			AddClient(StoreClientList.CreateFlexiBuyer());
			AddClient(StoreClientListStory.CreateStoryAppraisalBoard());
			AddClient(StoreClientList.CreateInventor());
		}
		if (StoreStation.Instance.dayCounter == 9)
		{
			AddClient(StoreClientListStory.CreateSecWantedIntroduction2());
			AddClient(StoreClientList.CreateLowerLevelChemist(true));
			AddClient(StoreClientListStory.CreateOffDutyOfficier());
			if (PlayerStore.Instance.isAppraisalIntroduced)
			{
				AddClient(StoreClientListAppraisal.CreateAppraisal1());
			}
		}
		if (StoreStation.Instance.dayCounter == 10)
		{
			if (!StartingPerk.IsSawyerCrew() && !PlayerStore.Instance.storeClientData.isSawyerDead)
			{
				AddClient(StoreClientListStory.CreateJanitorIntroduction());
			}
			AddClient(StoreClientListWanted.CreateWanted4());
			AddClient(StoreClientListTier.CreateMaintenanceWorker());
			AddClient(StoreClientList.CreateScavGeneral());
		}
		if (StoreStation.Instance.dayCounter == 11)
		{
			AddClient(StoreClientList.CreateStampSeller());
			AddClient(StoreClientListStory.CreateLuckyScavStory());
		}
		if (StoreStation.Instance.dayCounter == 12)
		{
			AddClient(StoreClientList.CreateStampSeller());
			AddClient(StoreClientList.CreateScavGeneral());
			AddClient(StoreClientList.CreateInventor());
		}
		if (StoreStation.Instance.dayCounter == 13)
		{
			AddClient(StoreClientList.CreateShadyPharmacist());
			AddClient(StoreClientListBarter.CreateAddict());
			AddClient(StoreClientList.CreateThief());
			AddClient(StoreClientUniqueList.CreateFoodieTourist());
		}
		if (StoreStation.Instance.dayCounter == 14)
		{
			AddClient(StoreClientListStory.CreateMentorClientOutro());
			if (StoreClientListInformation.HasAvailableInformation())
			{
				AddClient(StoreClientListInformation.CreateShadyCustomer());
			}
		}
	}

	/// <summary>
	/// Church storyline with one client on each listed day from 3 to 47, chosen by a switch on the
	/// day counter.
	/// </summary>
	public void HandleClientFromStoryLine()
	{
		switch (StoreStation.Instance.dayCounter)
		{
		case 3:
			AddClient(StoreClientListChurch.CreateUniquePreacher());
			break;
		case 5:
			AddClient(StoreClientListChurch.CreateChurchAbby1());
			break;
		case 10:
			AddClient(StoreClientListChurch.CreateUniquePreacher2());
			break;
		case 12:
			AddClient(StoreClientListChurch.CreateChurchAbby2());
			break;
		case 19:
			AddClient(StoreClientListChurch.CreateChurchAbby3());
			break;
		case 26:
			AddClient(StoreClientListChurch.CreateChurchAbby4());
			break;
		case 33:
			AddClient(StoreClientListChurch.CreateChurchAbby5());
			break;
		case 40:
			AddClient(StoreClientListChurch.CreateChurchUniqueEngineer());
			break;
		case 43:
			AddClient(StoreClientListChurch.CreateChurchAbbyEnding());
			break;
		case 47:
			AddClient(StoreClientListChurch.CreateChurchUniqueEngineer2());
			break;
		}
	}

	/// <summary>
	/// Runs the client-adding action registered under each active event's action id. An event with
	/// an empty id, an id missing from StoreEventActionDict, or an id mapped to null adds nothing.
	/// </summary>
	public void HandleClientFromEvent()
	{
		foreach (StoreEvent activeEvent in StoreStation.Instance.storeEventManager.GetActiveEvents())
		{
			if (!string.IsNullOrEmpty(activeEvent.addClientFromEventActionId) && StoreEventActionDict.actions.TryGetValue(activeEvent.addClientFromEventActionId, out var value) && value != null)
			{
				value();
			}
		}
	}

	/// <summary>
	/// Ages all cooldowns by one and stops positive values at 0. The keys are copied first so the
	/// loop does not enumerate the dictionary it is changing. It is called from HandleNormalClient,
	/// so clients queued earlier in the same GenerateClient run already lose one day.
	/// </summary>
	public void UpdateTracker()
	{
		foreach (string item in new List<string>(clientTracker.Keys))
		{
			if (clientTracker[item] > 0)
			{
				clientTracker[item]--;
			}
		}
	}

	/// <summary>
	/// Starts a client's cooldown at queue time by setting its tracker entry to the client's
	/// cooldown value, overwriting any days left. Clients with cooldownStartsOnArrival are skipped
	/// here and tracked in TrackClientVisit instead.
	/// </summary>
	public void TrackClient(StoreClient storeClient)
	{
		if (storeClient == null)
		{
			Debug.Log((object)"ERROR Tracking a null Client");
		}
		else if (!storeClient.cooldownStartsOnArrival)
		{
			if (!clientTracker.ContainsKey(storeClient.identifier))
			{
				clientTracker.Add(storeClient.identifier, storeClient.cooldown);
			}
			else
			{
				clientTracker[storeClient.identifier] = storeClient.cooldown;
			}
		}
	}

	/// <summary>
	/// Records an actual visit by raising the lifetime count and, for arrival-based clients,
	/// setting the cooldown now. The indexer assignment creates the tracker entry if it is missing.
	/// </summary>
	public void TrackClientVisit(StoreClient storeClient)
	{
		if (storeClient != null)
		{
			if (!permanentClientTracker.ContainsKey(storeClient.identifier))
			{
				permanentClientTracker.Add(storeClient.identifier, 1);
			}
			else
			{
				permanentClientTracker[storeClient.identifier]++;
			}
			if (storeClient.cooldownStartsOnArrival)
			{
				clientTracker[storeClient.identifier] = storeClient.cooldown;
			}
		}
	}

	/// <summary>
	/// Display case visitors from day 2, or from day 1 when the intro is skipped, and only at
	/// attractiveness 100 or more. Null results from ShowcaseHelper are skipped.
	/// </summary>
	public void HandleShowcaseClient()
	{
		if (!PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter == 1)
		{
			return;
		}
		if (PlayerStore.Instance.GetCurrentStoreAttractiveness() < 100)
		{
			return;
		}
		foreach (StoreClient item in ShowcaseHelper.HandleDisplayCase())
		{
			if (item != null)
			{
				Debug.Log((object)("Display Client Add: " + item.identifier));
				AddClient(item);
			}
		}
	}

	/// <summary>
	/// Perk-driven visitors, where the weekday means day % 7. The else-if never suppresses the
	/// requisition officer, since the surplus branch runs only on weekday 3 and the officer needs
	/// weekday 4. The discerning shopper and charity check cooldowns by identifier before their
	/// client is created.
	/// </summary>
	public void HandlePerkClient()
	{
		if (StoreReputation.IsPerkUnlocked("SEC_SURPLUS") && StoreStation.Instance.dayCounter % 7 == 3)
		{
			AddClient(StoreClientList.CreateSecSurplusMerchant());
		}
		else if (StoreReputation.IsPerkUnlocked("SEC_REQUISITION") && StoreStation.Instance.dayCounter % 7 == 4 && StoreStation.Instance.dayCounter > 7)
		{
			AddClient(StoreClientList.CreateSecRequisitionOfficer());
		}
		// Rare goods perk on weekdays 5 and 1. Each later roll happens only when the earlier one
		// failed, so at most one of the three merchants comes.
		if (StoreReputation.IsPerkUnlocked("LLRAREGOOD") && (StoreStation.Instance.dayCounter % 7 == 5 || StoreStation.Instance.dayCounter % 7 == 1))
		{
			if (RNG.Roll(50))
			{
				AddClient(StoreClientList.CreateLowerLevelRareMerchant());
			}
			else if (RNG.Roll(25))
			{
				AddClient(StoreClientList.CreateGunsmith());
			}
			else if (RNG.Roll(25))
			{
				AddClient(StoreClientList.CreateRareLowerLevelChemist());
			}
		}
		if (StoreReputation.IsPerkUnlocked("BM_RELIABLE") && StoreStation.Instance.dayCounter % 7 == 1)
		{
			AddClient(StoreClientList.CreateThief());
		}
		if (StoreReputation.IsPerkUnlocked("UL_HOUSEHOLD_NAME") && RNG.Roll(20))
		{
			StoreClient storeClient = PickRandomValidClient("FACTION_UPPER_LEVEL");
			if (storeClient != null)
			{
				AddClient(storeClient);
			}
		}
		int discerningShopperChance = ShowcaseHelper.GetDiscerningShopperChance();
		if (discerningShopperChance > 0 && !IsClientOnCooldown("ulDiscerningShopper") && RNG.Roll(discerningShopperChance))
		{
			AddClient(StoreClientList.CreateDiscerningShopper());
		}
		if (StoreReputation.IsPerkUnlocked("UL_CHARITY") && !IsClientOnCooldown("upperLevelCharity") && IsCharityComing())
		{
			StoreClient charityClient = StoreClientList.CreateUpperLevelCharity();
			if (charityClient != null)
			{
				AddClient(charityClient);
			}
		}
		if (StoreReputation.IsPerkUnlocked("BM_RELIABLE") && RNG.Roll(20))
		{
			AddClient(StoreClientList.CreatePettyThief());
		}
		if (StoreReputation.IsPerkUnlocked("REV_QUARTERMASTER") && StoreStation.Instance.dayCounter % 7 == 0)
		{
			AddClient(StoreClientListRev.CreateRevQuartermaster());
		}
		if (StoreReputation.IsPerkUnlocked("REV_RAID_LOOT") && StoreStation.Instance.dayCounter % 7 == 5)
		{
			AddClient(StoreClientListRev.CreateRevRaider());
		}
	}

	/// <summary>
	/// Fills the normal customer slots. It ticks cooldowns first, then rolls each display case
	/// prediction (client id, chance, attracted item) until the slot count is reached, tagging each
	/// spawn with its item. The predictions and spawned ids then go to the gun buyer and appraisal
	/// helpers. Outside the intro, the remaining slots are random picks, minus one if a wanted
	/// client is queued. For example, 3 slots with 1 display buyer and a wanted client leaves 1
	/// random pick.
	/// </summary>
	public void HandleNormalClient()
	{
		UpdateTracker();
		int normalCustomerCount = GetNormalCustomerCount();
		int displayBuyerCount = 0;
		List<(string, int, string)> displayCasePrediction = ShowcaseHelper.GetDisplayCasePrediction();
		ShowcaseHelper.ClearPendingSupplierPicks();
		HashSet<string> spawnedClientIds = new HashSet<string>();
		foreach (var (clientId, chanceOfSpawn, itemId) in displayCasePrediction)
		{
			if (displayBuyerCount >= normalCustomerCount)
			{
				break;
			}
			if (RNG.Roll(chanceOfSpawn))
			{
				StoreClient storeClient = StoreClientListDict.CreateStoreClient(clientId);
				if (storeClient != null)
				{
					storeClient.attractedItemId = itemId;
					AddClient(storeClient);
					spawnedClientIds.Add(clientId);
					displayBuyerCount++;
				}
			}
		}
		ShowcaseHelper.OnGunBuyersRolled(displayCasePrediction, spawnedClientIds);
		AppraisalRankHelper.OnCustomerRolled(displayCasePrediction, spawnedClientIds);
		// During the intro (day 13 or earlier without skip, day 1 with skip), only display case
		// buyers fill slots.
		if ((!PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter <= 13) || (PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter == 1))
		{
			return;
		}
		int randomPickCount = normalCustomerCount - displayBuyerCount;
		if (isTodayWantedQueued && randomPickCount > 0)
		{
			randomPickCount--;
		}
		for (int i = 0; i < randomPickCount; i++)
		{
			StoreClient randomClient = PickClient();
			if (randomClient != null)
			{
				AddClient(randomClient);
			}
		}
	}

	/// <summary>
	/// Adds modifiers from 0 and clamps the total to 0–6 at the end, so a negative running total
	/// partway through does not matter. Attractiveness of 200, 250 and 500 each add one unless the
	/// store is vandalized, and perks add or remove one each. For example, attractiveness 300, not
	/// vandalized, on a side street start gives 2 − 1 = 1.
	/// </summary>
	public int GetNormalCustomerCount()
	{
		int currentStoreAttractiveness = PlayerStore.Instance.GetCurrentStoreAttractiveness();
		int customerCount = 0;
		if (StoreReputation.IsPerkUnlocked("LLPOORREVIEWS") && RNG.Roll(100))
		{
			customerCount--;
		}
		if (StoreReputation.IsPerkUnlocked("LLREFERAL") && RNG.Roll(100))
		{
			customerCount++;
		}
		if (currentStoreAttractiveness >= 200 && !PlayerStore.Instance.isVandalized)
		{
			customerCount++;
		}
		if (currentStoreAttractiveness >= 250 && !PlayerStore.Instance.isVandalized)
		{
			customerCount++;
		}
		if (currentStoreAttractiveness >= 500 && !PlayerStore.Instance.isVandalized)
		{
			customerCount++;
		}
		if (StartingPerk.IsSideStreet())
		{
			customerCount--;
		}
		if (StartingPerk.IsPrimeRealEstate())
		{
			customerCount++;
		}
		if (PlayerStore.Instance.healthData.wentToAfterhoursLastNight && !StartingPerk.IsShortSleeper())
		{
			customerCount--;
		}
		customerCount = Mathf.Clamp(customerCount, 0, 6);
		return customerCount;
	}

	/// <summary>
	/// From day 14, or any day with a skipped intro, while information is available: the visit is
	/// guaranteed on the 7th day since the last one, with a 25 roll each day from the 4th. The
	/// counter keeps rising while the gate is closed, so the first open day can bring a guaranteed
	/// visit.
	/// </summary>
	public void HandleInformationClient()
	{
		daySinceInformationClient++;
		if ((PlayerStore.Instance.skipIntro || StoreStation.Instance.dayCounter > 13) && StoreClientListInformation.HasAvailableInformation())
		{
			if (daySinceInformationClient >= 7)
			{
				AddClient(StoreClientListInformation.CreateShadyCustomer());
				daySinceInformationClient = 0;
			}
			else if (daySinceInformationClient >= 4 && RNG.Roll(25))
			{
				AddClient(StoreClientListInformation.CreateShadyCustomer());
				daySinceInformationClient = 0;
			}
		}
	}

	/// <summary>
	/// Supplier intro on day 7, then a regular supplier on each later multiple of 7 (14, 21 and so
	/// on); the day-0 guard keeps day 0 out.
	/// </summary>
	public void HandleSupplierClient()
	{
		if (StoreStation.Instance.dayCounter == 7)
		{
			AddClient(StoreClientList.CreateSupplierIntro());
		}
		else if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 0)
		{
			AddClient(StoreClientList.CreateSupplier());
		}
	}

	/// <summary>
	/// Inventor visits on days 12, 19, 26 and so on (day 12 or later with day % 7 == 5); on other
	/// days the storage upgrade offer is checked instead. The LLAVOIDED perk stops both.
	/// </summary>
	public void HandleInventorClient()
	{
		if (StoreReputation.IsPerkUnlocked("LLAVOIDED"))
		{
			return;
		}
		if (StoreStation.Instance.dayCounter >= 12 && StoreStation.Instance.dayCounter % 7 == 5)
		{
			AddClient(StoreClientList.CreateInventor());
		}
		else
		{
			HandleJacksonStorage();
		}
	}

	/// <summary>
	/// Adds a supplier after day 13 whenever the emporium inventory element holds fewer than 12
	/// child items.
	/// </summary>
	public void HandleAdapativeClient()
	{
		if (StoreStation.Instance.dayCounter > 13 && EmporiumEntry.Instance.invElement.childItems.Count < 12)
		{
			StoreClient storeClient = PickSupplierClient();
			if (storeClient != null)
			{
				AddClient(storeClient);
				Debug.Log((object)("AdapativeClient: " + storeClient.displayName));
			}
		}
	}

	/// <summary>
	/// Turns strong market modifiers into clients: a value of 30 or more brings a shortage client,
	/// and −30 or less a surplus client. Values in between are removed from the list first.
	/// Additions go through TryAddClient, so a client already queued or on cooldown is skipped, and
	/// WEAPON and ARMOR share one factory per direction.
	/// </summary>
	public void HandleMarketClient()
	{
		List<KeyValuePair<string, int>> marketModifierType = PlayerStore.Instance.GetMarketModifierType(TypeHelper.MAJOR_TYPES_LIST);
		int threshold = 30;
		marketModifierType.RemoveAll((KeyValuePair<string, int> tv) => tv.Value < threshold && tv.Value > -threshold);
		foreach (KeyValuePair<string, int> item in marketModifierType)
		{
			if (item.Value >= threshold)
			{
				Debug.Log((object)("Market Client Check: " + item.Key + " Value: " + item.Value));
				if (item.Key.Equals("FOOD"))
				{
					TryAddClient(StoreClientListShortage.CreateFoodShortageClient());
				}
				if (item.Key.Equals("MEDICAL"))
				{
					TryAddClient(StoreClientListShortage.CreateMedicalShortageClient());
				}
				if (item.Key.Equals("SUBSTANCE"))
				{
					TryAddClient(StoreClientListShortage.CreateSubstanceShortageClient());
				}
				if (item.Key.Equals("MATERIAL"))
				{
					TryAddClient(StoreClientListShortage.CreateMaterialShortageClient());
				}
				if (item.Key.Equals("WEAPON") || item.Key.Equals("ARMOR"))
				{
					TryAddClient(StoreClientListShortage.CreateWeaponArmorShortageClient());
				}
			}
			else
			{
				if (item.Value > -threshold)
				{
					continue;
				}
				Debug.Log((object)("Market Client Check: " + item.Key + " Value: " + item.Value));
				if (item.Key.Equals("FOOD"))
				{
					TryAddClient(StoreClientListSurplus.CreateFoodSurplusClient());
				}
				if (item.Key.Equals("MATERIAL"))
				{
					TryAddClient(StoreClientListSurplus.CreateMaterialSurplusClient());
				}
				if (item.Key.Equals("MEDICAL"))
				{
					TryAddClient(StoreClientListSurplus.CreateMedicalSurplusClient());
				}
				if (item.Key.Equals("SUBSTANCE"))
				{
					TryAddClient(StoreClientListSurplus.CreateSubstanceSurplusClient());
				}
				if (item.Key.Equals("WEAPON") || item.Key.Equals("ARMOR"))
				{
					TryAddClient(StoreClientListSurplus.CreateWeaponArmorSurplusClient());
				}
			}
		}
	}

	/// <summary>
	/// Empties the queue; cooldowns already recorded in clientTracker stay.
	/// </summary>
	public void DismissClientStack()
	{
		clientStack.Clear();
	}

	/// <summary>
	/// Draws one unseen minor client at random and removes its id from the store's unseen list, so
	/// that id is not drawn again from the list. Returns null when the list is empty.
	/// </summary>
	public StoreClient GetRandomNewMinorClient()
	{
		if (PlayerStore.Instance.unseenMinorClient.Count == 0)
		{
			return null;
		}
		int randomIntExculsive = RNG.GetRandomIntExculsive(0, PlayerStore.Instance.unseenMinorClient.Count);
		if (PlayerStore.Instance.unseenMinorClient == null)
		{
			Debug.Log((object)"Warning: Possible Error in Minor Client Generation");
			return null;
		}
		string id = PlayerStore.Instance.unseenMinorClient[randomIntExculsive];
		PlayerStore.Instance.unseenMinorClient.RemoveAt(randomIntExculsive);
		return StoreClientListMinor.CreateClientFromId(id);
	}

	/// <summary>
	/// Minor visitors by effective day, which is the day minus 8 unless the intro is skipped. There
	/// are none at effective day 2 or less and one guaranteed for days 3–7. After that, a 50 roll
	/// applies for 8–15, a 25 roll for 16–25 and a 10 roll later. For example, day 20 without skip
	/// is effective day 12, so a 50 roll. Skipped in endless mode.
	/// </summary>
	public void HandleMinorClient()
	{
		if (PlayerStore.Instance.endlessMode)
		{
			return;
		}
		int minorClientCount = 0;
		int effectiveDay = StoreStation.Instance.dayCounter;
		if (!PlayerStore.Instance.skipIntro)
		{
			effectiveDay -= 8;
		}
		if (effectiveDay <= 0)
		{
			return;
		}
		if (effectiveDay > 2)
		{
			if (effectiveDay <= 7)
			{
				minorClientCount = 1;
			}
			else if (effectiveDay <= 15)
			{
				if (RNG.Roll(50))
				{
					minorClientCount = 1;
				}
			}
			else if (effectiveDay <= 25)
			{
				if (RNG.Roll(25))
				{
					minorClientCount = 1;
				}
			}
			else if (RNG.Roll(10))
			{
				minorClientCount = 1;
			}
		}
		while (minorClientCount > 0)
		{
			StoreClient randomNewMinorClient = GetRandomNewMinorClient();
			if (randomNewMinorClient != null)
			{
				AddClient(randomNewMinorClient);
			}
			minorClientCount--;
		}
	}

	/// <summary>
	/// Returns the live list, so changes made by the caller alter the queue.
	/// </summary>
	public List<StoreClient> GetClientStack()
	{
		return clientStack;
	}

	/// <summary>
	/// Returns none under the known-snitch perk. Arrested ids are removed from the saved pool
	/// before a random key is drawn, and that key's factory in wantedClientList builds the client.
	/// An empty pool gives null.
	/// </summary>
	public StoreClient GetRandomValidWantedClient()
	{
		if (StartingPerk.IsKnownSnitch())
		{
			return null;
		}
		possibleRandomWantedClient.RemoveAll((string client) => arrestedClients.Contains(client));
		if (possibleRandomWantedClient.Count == 0)
		{
			return null;
		}
		string key = possibleRandomWantedClient[RNG.GetRandomIntExculsive(0, possibleRandomWantedClient.Count)];
		return StoreClientListWanted.wantedClientList[key]();
	}

	/// <summary>
	/// At most one random wanted client per day. Before day 5, and through day 13 when the intro is
	/// not skipped, the counter is held at 0, so the chance only ramps after that. On success the
	/// counter resets; if no valid client exists, the counter keeps rising.
	/// </summary>
	public void HandleWantedClient()
	{
		if (isTodayWantedQueued)
		{
			return;
		}
		if ((!PlayerStore.Instance.skipIntro && StoreStation.Instance.dayCounter <= 13) || StoreStation.Instance.dayCounter < 5)
		{
			daySinceWantedWasQueued = 0;
			return;
		}
		if (!RNG.Roll(GetRandomClientSpawnChance()))
		{
			return;
		}
		StoreClient randomValidWantedClient = GetRandomValidWantedClient();
		if (randomValidWantedClient != null)
		{
			AddClient(randomValidWantedClient);
			isTodayWantedQueued = true;
			daySinceWantedWasQueued = 0;
			Debug.Log((object)"Wanted Client Queued");
		}
	}

	/// <summary>
	/// Returns 100 once 16 or more days have passed, otherwise 4 + 2 × (days − 1), never below 4.
	/// For example, 0 or 1 days gives 4, 5 days gives 12, 15 days gives 32 and 16 days gives 100.
	/// </summary>
	public int GetRandomClientSpawnChance()
	{
		if (daySinceWantedWasQueued >= 16)
		{
			return 100;
		}
		return Mathf.Min(100, 4 + 2 * Mathf.Max(0, daySinceWantedWasQueued - 1));
	}

	/// <summary>
	/// Reminder visitors need the difficulty rule and a start that is not rock bottom. The upgrade
	/// reminder comes every 6th day from day 5 after the network intro. The display case reminder
	/// is not gated by that rule and comes once after 2 counted days without both a special item
	/// and merchandise. Specialist suppliers then follow the start type or network unlocks on fixed
	/// weekdays.
	/// </summary>
	public void HandleContentUnlockClient()
	{
		bool remindersEnabled = Difficulty.Rules.wildReminders && !PlayerStore.Instance.IsRockBottomStart();
		if (remindersEnabled && PlayerStore.Instance.isNetworkIntroduced && StoreStation.Instance.dayCounter >= 5)
		{
			PlayerStore.Instance.daySinceLastBrowseUpgrade++;
			if (PlayerStore.Instance.daySinceLastBrowseUpgrade >= 6)
			{
				PlayerStore.Instance.daySinceLastBrowseUpgrade = 0;
				AddClient(StoreClientListStory.CreateUpgradeReminder());
			}
		}
		// A one-time reminder due 5 or more days after networkIntroducedDay, shown only if the
		// phone contact looked up here exists and was never dialed.
		if (remindersEnabled && PlayerStore.Instance.isNetworkIntroduced && !PlayerStore.Instance.skipIntro && !PlayerStore.Instance.networkReminderShown && StoreStation.Instance.dayCounter - PlayerStore.Instance.networkIntroducedDay >= 5)
		{
			StorePhoneClient phoneClientByNumber = StorePhoneClient.GetPhoneClientByNumber(8376L);
			if (phoneClientByNumber != null && !phoneClientByNumber.dialedBefore)
			{
				PlayerStore.Instance.networkReminderShown = true;
				AddClient(StoreClientListStory.CreateNetworkReminder());
			}
		}
		if (PlayerStore.Instance.isDisplayCaseIntroduced && !PlayerStore.Instance.skipIntro && !PlayerStore.Instance.displayCaseReminderShown)
		{
			if (ShowcaseHelper.HasShowcaseSpecialItem() && ShowcaseHelper.HasMerchandise())
			{
				PlayerStore.Instance.displayCaseSetupMissedDays = 0;
			}
			else
			{
				PlayerStore.Instance.displayCaseSetupMissedDays++;
				if (PlayerStore.Instance.displayCaseSetupMissedDays >= 2)
				{
					PlayerStore.Instance.displayCaseReminderShown = true;
					AddClient(StoreClientListStory.CreateMentorDisplayCaseReminder());
				}
			}
		}
		if (StoreStation.Instance.dayCounter == 2 && !PlayerStore.Instance.isBrokenMachineIntroduced && PlayerStore.Instance.IsJunkerStart())
		{
			PlayerStore.Instance.isBrokenMachineIntroduced = true;
			AddClient(StoreClientListStory.CreateBrokenMachineIntroduction());
		}
		if (StoreStation.Instance.dayCounter % 7 == 6)
		{
			AddClient(StoreClientList.CreateFlexiBuyer());
		}
		if (StoreStation.Instance.dayCounter >= 50 && StoreStation.Instance.dayCounter % 7 == 3)
		{
			AddClient(StoreClientList.CreateFlexiBuyer());
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 3)
		{
			if (PlayerStore.Instance.IsJunkerStart() || NetworkUpgrade.IsRuinedMachineUnlocked())
			{
				AddClient(StoreClientListSpec.CreateRetiredJunker());
			}
			if (PlayerStore.Instance.IsWaterMerchantStart() || NetworkUpgrade.IsWaterTraderUnlocked())
			{
				AddClient(StoreClientListSpec.CreateRetiredWaterMerchant());
			}
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 4 && (PlayerStore.Instance.IsGunsmithStart() || NetworkUpgrade.IsRetiredGunsmithUnlocked()))
		{
			AddClient(StoreClientListSpec.CreateRetiredGunsmith());
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 5)
		{
			if (PlayerStore.Instance.IsFarmerStart() || NetworkUpgrade.IsRetiredFarmerUnlocked())
			{
				AddClient(StoreClientListSpec.CreateRetiredFarmer());
			}
			if (NetworkUpgrade.IsWinemakerUnlocked())
			{
				AddClient(StoreClientListSpec.CreateRetiredWinemaker());
			}
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 5 && (PlayerStore.Instance.IsRancherStart() || NetworkUpgrade.IsRetiredRancherUnlocked()))
		{
			AddClient(StoreClientListSpec.CreateRetiredRancher());
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 2 && NetworkUpgrade.IsAquacultureUnlocked())
		{
			AddClient(StoreClientListSpec.CreateRetiredAquafarmer());
		}
		if (StoreStation.Instance.dayCounter % 7 == 3 || StoreStation.Instance.dayCounter % 7 == 6)
		{
			if (PlayerStore.Instance.IsChemistStart() || NetworkUpgrade.IsRetiredChemistUnlocked())
			{
				AddClient(StoreClientListCartel.CreateShadyFarmer());
			}
		}
		if (StoreStation.Instance.dayCounter > 7 && (StoreStation.Instance.dayCounter % 7 == 2 || StoreStation.Instance.dayCounter % 7 == 5) && (PlayerStore.Instance.IsChemistStart() || NetworkUpgrade.IsRetiredChemistUnlocked()))
		{
			AddClient(StoreClientListCartel.CreateDealer());
		}
		if (StoreStation.Instance.dayCounter != 0 && StoreStation.Instance.dayCounter % 7 == 2 && (PlayerStore.Instance.IsChemistStart() || NetworkUpgrade.IsRetiredChemistUnlocked()))
		{
			AddClient(StoreClientListSpec.CreateRetiredChemist());
		}
		// Landlord vending offer on days 43, 57, 71 and 85 (offsets 0–42 in steps of 14) while
		// either vending unlock is missing and the property is unpaid.
		int landlordDayOffset = StoreStation.Instance.dayCounter - 43;
		bool isLandlordDay = landlordDayOffset >= 0 && landlordDayOffset <= 42 && landlordDayOffset % 14 == 0;
		bool vendingUnlockMissing = !PlayerStore.Instance.isVendingMachineUnlocked || !PlayerStore.Instance.isVendingFountainUnlocked;
		if (isLandlordDay && vendingUnlockMissing && !PlayerStore.Instance.IsPropertyPaid)
		{
			AddClient(StoreClientList.CreateLandlordVendingMachineClient());
		}
	}

	/// <summary>
	/// Moves every staged feedback client into the queue through AddClient, so the usual blocks
	/// apply, and empties the staging list after the loop.
	/// </summary>
	public void HandleChemicalFeedbackClient()
	{
		foreach (StoreClient chemicalFeedback in chemicalFeedbackStack)
		{
			AddClient(chemicalFeedback);
		}
		chemicalFeedbackStack.Clear();
	}

	/// <summary>
	/// Visits at fixed offsets from the "georgio" start day: 0, 3, 6, 9 (not for maimed starts),
	/// 12, 16, 21, 26, 31 and 37. Separately, the nuclear waste visit comes once from day 3 after
	/// any waste is dumped, guarded by its flag.
	/// </summary>
	public void CheckStoryLineGeorgio()
	{
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio"))
		{
			AddClient(StoreClientUniqueList.CreateGeorgioIntro());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 3)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioIntro2());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 6)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioBackpack());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 9 && !StartingPerk.IsMaimed())
		{
			AddClient(StoreClientUniqueList.CreateGeorgioAssistance());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 12)
		{
			AddClient(StoreClientUniqueList.CreateGeorgio2());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 16)
		{
			AddClient(StoreClientUniqueList.CreateGeorgio3());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 21)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioLuckIntro());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 26)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioLuckSale());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 31)
		{
			AddClient(StoreClientUniqueList.CreateGeorgio4());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("georgio") + 37)
		{
			AddClient(StoreClientUniqueList.CreateGeorgioLoan());
		}
		if (StoreStation.Instance.dayCounter >= 3 && PlayerStore.GetStoreClientData().nuclearWasteDumped > 0 && !PlayerStore.GetStoreClientData().georgioNuclearWasteVisited)
		{
			PlayerStore.GetStoreClientData().georgioNuclearWasteVisited = true;
			AddClient(StoreClientUniqueList.CreateGeorgioNuclearWaste());
		}
	}

	/// <summary>
	/// Visits at offsets 0, 1, 2 and 5 from the "lun" start day. Offsets 9 and 13 need a positive
	/// addiction level, and 13 also needs the officer not arrested.
	/// </summary>
	public void CheckStoryLineOfficerLun()
	{
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun"))
		{
			AddClient(StoreClientUniqueList.CreateOfficerLunVisit());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun") + 1)
		{
			AddClient(StoreClientUniqueList.CreateOfficerLunShot());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun") + 2)
		{
			AddClient(StoreClientUniqueList.CreateLunCriminel());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun") + 5)
		{
			AddClient(StoreClientUniqueList.CreateOfficerLunBackOnDuty());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun") + 9 && PlayerStore.Instance.storeClientData.lunAddictionLevel > 0)
		{
			AddClient(StoreClientUniqueList.CreateOfficerLunSurplus());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("lun") + 13 && PlayerStore.Instance.storeClientData.lunAddictionLevel > 0 && !PlayerStore.Instance.storeClientData.officerLunArrested)
		{
			AddClient(StoreClientUniqueList.CreateOfficerLunInspection());
		}
	}

	/// <summary>
	/// A dead Eleanor runs only the leak check. Otherwise there are fixed visits at offsets 0, 2
	/// and 4 and separate bail officer and freed checks. Then comes a chain where at most one later
	/// stage visits per day, tried in the order plan, scav, drive, threat, choice and conclusion.
	/// The leak check runs on both paths.
	/// </summary>
	public void CheckStoryLineEleanor()
	{
		if (PlayerStore.Instance.storeClientData.isEleanorDead)
		{
			HandleEleanorLeak();
			return;
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("eleanor"))
		{
			AddClient(StoreClientUniqueList.EleanorIntro());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("eleanor") + 2)
		{
			AddClient(StoreClientUniqueList.Eleanor2());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("eleanor") + 4)
		{
			AddClient(StoreClientUniqueList.Eleanor3());
		}
		if (StoreClientData.CanEleanorBailOfficerVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.CreateEleanorBailOfficer());
		}
		if (StoreClientData.CanEleanorFreedVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.EleanorFreed());
		}
		if (StoreClientData.CanEleanorPlanVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.Eleanor6());
		}
		else if (StoreClientData.CanEleanorScavVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.EleanorScav());
		}
		else if (StoreClientData.CanEleanorDriveVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.Eleanor7());
		}
		else if (StoreClientData.CanEleanorThreatVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.CreateEleanorThreat());
		}
		else if (StoreClientData.CanEleanorChoiceVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.Eleanor8());
		}
		else if (StoreClientData.CanEleanorConclusionVisit(StoreStation.Instance.dayCounter))
		{
			AddClient(StoreClientUniqueList.Eleanor9());
		}
		HandleEleanorLeak();
	}

	/// <summary>
	/// After drive choice 2, calls FreeNutrifruit on every day from the one after the choice while
	/// nutrifruitSeedsFreed is false; this method does not set that flag.
	/// </summary>
	private void HandleEleanorLeak()
	{
		StoreClientData storeClientData = PlayerStore.Instance.storeClientData;
		if (storeClientData.eleanorDriveChoice == 2 && !storeClientData.nutrifruitSeedsFreed && StoreStation.Instance.dayCounter >= storeClientData.eleanorChoiceDay + 1)
		{
			PlantList.FreeNutrifruit();
		}
	}

	/// <summary>
	/// Uncle visit at offset 5 from the "eleanor" start day, queued near the end of GenerateClient.
	/// </summary>
	public void HandleEleanorUncleClient()
	{
		if (!PlayerStore.Instance.endlessMode && !PlayerStore.Instance.storeClientData.isEleanorDead && StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("eleanor") + 5)
		{
			AddClient(StoreClientUniqueList.CreateEleanorUncle());
		}
	}

	/// <summary>
	/// Eleanor visits queued before most other handlers: the warned visit, visit 4, and visit 5,
	/// which needs at least one help and no arrest.
	/// </summary>
	public void HandleEleanorEarlyClient()
	{
		if (PlayerStore.Instance.endlessMode || PlayerStore.Instance.storeClientData.isEleanorDead)
		{
			return;
		}
		int dayCounter = StoreStation.Instance.dayCounter;
		if (StoreClientData.CanEleanorWarnedVisit(dayCounter))
		{
			AddClient(StoreClientUniqueList.EleanorWarned());
		}
		if (dayCounter == StoreClientData.GetEleanorVisit4Day())
		{
			AddClient(StoreClientUniqueList.Eleanor4());
		}
		if (dayCounter == StoreClientData.GetEleanorVisit5Day() && PlayerStore.Instance.storeClientData.eleanorHelpedTimes > 0 && !PlayerStore.Instance.storeClientData.eleanorArrested)
		{
			AddClient(StoreClientUniqueList.Eleanor5());
		}
	}

	/// <summary>
	/// Visits at offsets 0, 4, 8 and 12 from the "nellis" start day.
	/// </summary>
	public void CheckStoryLineNellis()
	{
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("nellis"))
		{
			AddClient(StoreClientUniqueList.Nellis1());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("nellis") + 4)
		{
			AddClient(StoreClientUniqueList.Nellis2());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("nellis") + 8)
		{
			AddClient(StoreClientUniqueList.Nellis3());
		}
		if (StoreStation.Instance.dayCounter == StorylineSchedule.StartDay("nellis") + 12)
		{
			AddClient(StoreClientUniqueList.Nellis4());
		}
	}

	public void CheckStoryLineSerpico()
	{
		SerpicoStoryline.HandleDay(this, StoreStation.Instance.dayCounter);
	}

	/// <summary>
	/// Blackmail start: the intro on day 1, then the blackmailer on days 8, 15, 22 and so on. Day 1
	/// also satisfies day % 7 == 1, but the else-if gives it only the intro.
	/// </summary>
	public void HandleBlackmailClient()
	{
		if (StoreStation.Instance.dayCounter == 1 && StartingPerk.IsBlackmail())
		{
			AddClient(StoreClientListSpec.CreateBlackmailerIntro());
		}
		else if (StoreStation.Instance.dayCounter % 7 == 1 && StartingPerk.IsBlackmail())
		{
			AddClient(StoreClientListSpec.CreateBlackmailer());
		}
	}

	/// <summary>
	/// A storage or bay upgrade offer is due when the day and cash reach the tier for the current
	/// count. Storage bays 0, 1 and 2 need days 12, 40 and 70 with cash 850; bay extensions 0, 1
	/// and 2 need days 30, 55 and 85 with cash 1200. Every tier shares the "inventorStorage"
	/// cooldown, and at most one client is added however many tiers match. For example, no storage
	/// bay, day 12 and cash 900 make it due.
	/// </summary>
	public void HandleJacksonStorage()
	{
		int storageBayCount = EmporiumEntry.Instance.GetItemCountById("storage_bay_large");
		bool visitDue = false;
		if (storageBayCount == 0 && StoreStation.Instance.dayCounter >= 12 && PlayerStore.Instance.GetCash() >= 850 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		if (storageBayCount == 1 && StoreStation.Instance.dayCounter >= 40 && PlayerStore.Instance.GetCash() >= 850 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		if (storageBayCount == 2 && StoreStation.Instance.dayCounter >= 70 && PlayerStore.Instance.GetCash() >= 850 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		int bayExtensionCount = EmporiumEntry.Instance.GetItemCountById("machine_bay_ext");
		if (bayExtensionCount == 0 && StoreStation.Instance.dayCounter >= 30 && PlayerStore.Instance.GetCash() >= 1200 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		if (bayExtensionCount == 1 && StoreStation.Instance.dayCounter >= 55 && PlayerStore.Instance.GetCash() >= 1200 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		if (bayExtensionCount == 2 && StoreStation.Instance.dayCounter >= 85 && PlayerStore.Instance.GetCash() >= 1200 && !IsClientOnCooldown("inventorStorage"))
		{
			visitDue = true;
		}
		if (visitDue)
		{
			AddClient(StoreClientList.CreateInventorStorage());
		}
	}

	/// <summary>
	/// Rolls the faction pools in list order, and the first pool whose RollChance succeeds wins, so
	/// earlier pools get the first chance. If every roll fails, the lower-level faction is the
	/// default.
	/// </summary>
	public string ComputeClientType()
	{
		foreach (RandomClientPool factionPool in StoreClientList.factionPools)
		{
			if (factionPool.RollChance())
			{
				return factionPool.factionId;
			}
		}
		return "FACTION_LOWER_LEVEL";
	}

	/// <summary>
	/// Starts at 10. Reputation below 0 gives 4 because both penalties apply, 0–24 gives 7, 25–49
	/// gives 14, and 50 or more gives 17.
	/// </summary>
	public static int GetBlackMarketClientChance()
	{
		int chance = 10;
		if (StoreReputation.GetBMReputation() < 0)
		{
			chance -= 3;
		}
		if (StoreReputation.GetBMReputation() < 25)
		{
			chance -= 3;
		}
		if (StoreReputation.GetBMReputation() >= 25)
		{
			chance += 4;
		}
		if (StoreReputation.GetBMReputation() >= 50)
		{
			chance += 3;
		}
		return chance;
	}

	/// <summary>
	/// Starts at 8. The tourist trap perk takes 3, reputation of 25 adds 4 and 50 adds 3 more; for
	/// example, reputation 50 with the perk gives 12.
	/// </summary>
	public static int GetUpperLevelClientChance()
	{
		int chance = 8;
		if (StoreReputation.IsPerkUnlocked("UL_TOURISTTRAP"))
		{
			chance -= 3;
		}
		if (StoreReputation.GetULReputation() >= 25)
		{
			chance += 4;
		}
		if (StoreReputation.GetULReputation() >= 50)
		{
			chance += 3;
		}
		return chance;
	}

	/// <summary>
	/// Returns 0 when blacklisted; otherwise 9, 6, 3 or 2 for reputation of at least 50, at least
	/// 25, at least 0, or below 0.
	/// </summary>
	public static int GetRevolutionClientChance()
	{
		if (StoreReputation.IsPerkUnlocked("REV_BLACKLISTED"))
		{
			return 0;
		}
		int revReputation = StoreReputation.GetRevReputation();
		if (revReputation >= 50)
		{
			return 9;
		}
		if (revReputation >= 25)
		{
			return 6;
		}
		if (revReputation >= 0)
		{
			return 3;
		}
		return 2;
	}

	/// <summary>
	/// True when any of FOOD, ENERGY_CELL, WEAPON, WATER or MEDICAL has a total market price
	/// modifier of 66 or more.
	/// </summary>
	public bool IsCharityComing()
	{
		bool result = false;
		if (CommissaryData.GetTotalTypeMarketPriceModifier("FOOD") >= 66)
		{
			result = true;
		}
		if (CommissaryData.GetTotalTypeMarketPriceModifier("ENERGY_CELL") >= 66)
		{
			result = true;
		}
		if (CommissaryData.GetTotalTypeMarketPriceModifier("WEAPON") >= 66)
		{
			result = true;
		}
		if (CommissaryData.GetTotalTypeMarketPriceModifier("WATER") >= 66)
		{
			result = true;
		}
		if (CommissaryData.GetTotalTypeMarketPriceModifier("MEDICAL") >= 66)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Lifetime visits for an identifier from the singleton manager's permanent tracker, or 0 if it
	/// never visited.
	/// </summary>
	public static int GetCustomerTotalVisitedCount(string identifier)
	{
		if (PlayerStore.Instance.storeClientManager.permanentClientTracker.TryGetValue(identifier, out var value))
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Runs only when expeditions are unlocked and the expedition sign is in the showcase.
	/// Completed hirelings come back, available ones rest and visit to be hired, and injured ones
	/// rest and update their injury; other statuses are left alone.
	/// </summary>
	public void HandleExpeditionClient()
	{
		if (!PlayerStore.Instance.expeditionData.isExpeditionUnlocked || !ShowcaseHelper.IsShowcaseContainItemById("sign_expedition"))
		{
			return;
		}
		foreach (Hireling hireling in PlayerStore.Instance.expeditionData.hirelings)
		{
			if (hireling.status == Hireling.HirelingStatus.Complete)
			{
				AddClient(StoreClientListSpec.CreateHirelingClientReturn(hireling));
			}
			else if (hireling.status == Hireling.HirelingStatus.Available)
			{
				hireling.Rest();
				AddClient(StoreClientListSpec.CreateHirelingClient(hireling));
			}
			else if (hireling.status == Hireling.HirelingStatus.Injured)
			{
				hireling.Rest();
				hireling.UpdateInjuredStatus();
			}
		}
	}

	/// <summary>
	/// Runs once augs are introduced and until they end. Without the aug menace perk, fixed medical
	/// visits come 1 and 6 days after the intro day. Otherwise a due all-clear ends the arc, or a
	/// visit comes once nextAugSpawnDay is reached and the next one is set RNG.GetRandomInt(6, 8)
	/// days later. Only the two spawn branches set isAugSpawnHandledToday.
	/// </summary>
	public void HandleAugClient(bool isEarlyCall = false)
	{
		if (isEarlyCall && RNG.Roll(50))
		{
			return;
		}
		if (!PlayerStore.Instance.isAugIntroduced || isAugSpawnHandledToday || PlayerStore.Instance.isAugEnded)
		{
			return;
		}
		int augIntroducedDay = PlayerStore.GetAugIntroducedDay();
		if (!StartingPerk.IsAugMenace() && (StoreStation.Instance.dayCounter == augIntroducedDay + 1 || StoreStation.Instance.dayCounter == augIntroducedDay + 6))
		{
			isAugSpawnHandledToday = true;
			AddClient(StoreClientList.CreateAugMed(-1));
		}
		else if (PlayerStore.Instance.IsAugAllClearDue(StoreStation.Instance.dayCounter))
		{
			PlayerStore.Instance.isAugEnded = true;
			AddClient(StoreClientListSecurity.CreateAugAllClearOfficer());
		}
		else
		{
			if (PlayerStore.Instance.nextAugSpawnDay < 0)
			{
				// First schedule: the intro day plus 6 plus the same random span, so it falls
				// after the second fixed medical visit.
				PlayerStore.Instance.nextAugSpawnDay = augIntroducedDay + 6 + RNG.GetRandomInt(6, 8);
			}
			if (StoreStation.Instance.dayCounter >= PlayerStore.Instance.nextAugSpawnDay)
			{
				isAugSpawnHandledToday = true;
				AddAugClient();
				PlayerStore.Instance.nextAugSpawnDay = StoreStation.Instance.dayCounter + RNG.GetRandomInt(6, 8);
			}
		}
	}

	/// <summary>
	/// On a successful 80 roll, first turns a queued event customer into a disguised aug where it
	/// stands in the stack, so it is not added again. Failing that, a display case buyer gets a
	/// "_disguised_aug" suffix, which gives it its own cooldown and duplicate key, and is queued.
	/// If the roll fails or neither source exists, a plain medical or material aug comes.
	/// </summary>
	private void AddAugClient()
	{
		if (RNG.Roll(80))
		{
			StoreClient storeClient = FindEventCustomerAugCandidate();
			if (storeClient != null)
			{
				AugHelper.MakeDisguisedAug(storeClient, AugHelper.RollAugTier());
				Debug.Log((object)$"<color=orange>[Aug] Disguised aug queued from EVENT customer '{storeClient.identifier}' (event: {storeClient.eventSourceId}, tier {storeClient.augTier})</color>");
				return;
			}
			StoreClient displayCaseBuyer = ShowcaseHelper.CreateDisplayCaseAugBuyer();
			if (displayCaseBuyer != null)
			{
				displayCaseBuyer.identifier += "_disguised_aug";
				AugHelper.MakeDisguisedAug(displayCaseBuyer, AugHelper.RollAugTier());
				AddClient(displayCaseBuyer);
				Debug.Log((object)$"<color=orange>[Aug] Disguised aug queued from DISPLAY CASE buyer '{displayCaseBuyer.identifier}' (type: {displayCaseBuyer.attractedType}, tier {displayCaseBuyer.augTier})</color>");
				return;
			}
		}
		if (RNG.GetRandomInt(0, 1) == 0)
		{
			AddClient(StoreClientList.CreateAugMed(-1));
		}
		else
		{
			AddClient(StoreClientList.CreateAugMaterial(-1));
		}
	}

	/// <summary>
	/// Candidates are queued, non-aug, dismissable event customers outside security and revolution
	/// that are buying with a MATERIAL or MEDICAL tag. One is chosen at random, or null is returned
	/// when none qualify.
	/// </summary>
	private StoreClient FindEventCustomerAugCandidate()
	{
		List<StoreClient> candidates = clientStack.Where((StoreClient c) => c != null && !c.isAug && !string.IsNullOrEmpty(c.eventSourceId) && c.dismissable && !c.isSecurity && c.clientFaction != "FACTION_SECURITY" && c.clientFaction != "FACTION_REVOLUTION" && c.IsClientBuying() && (c.clientBuyingTagList.Contains("MATERIAL") || c.clientBuyingTagList.Contains("MEDICAL"))).ToList();
		if (candidates.Count == 0)
		{
			return null;
		}
		return candidates[RNG.GetRandomIntExculsive(0, candidates.Count)];
	}
}
