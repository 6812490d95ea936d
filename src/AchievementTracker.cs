/*
 * Unlocks Steam achievements when other scripts report game milestones through the Check methods
 * of a single persistent instance. Each check reads game state from other singletons or from its
 * arguments and, if the condition holds, goes through Unlock or IncrementCountAndUnlock. Both
 * helpers do nothing until Steam is initialized and the user stats request made in Start has come
 * back successful for this app, so checks made before then are dropped rather than queued.
 * Count-based achievements keep their running totals in Steam integer stats, so progress carries
 * across sessions.
 */
using UnityEngine;
using Steamworks;

/// <summary>
/// Tracks and unlocks Steam achievements at significant game milestones.
/// Integrate by calling the named check methods from other scripts.
/// </summary>
public class AchievementTracker : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; callers reach the tracker through this rather than
    /// through a scene reference.
    /// </summary>
    public static AchievementTracker Instance { get; private set; }

    void Awake()
    {
        // A second tracker, for example one placed in a scene that is loaded again, destroys its
        // own game object so only the first instance stays registered.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        // Keeps the tracker, and with it the stats callback registration, alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);
    }

    // ----------------------------------------
    //  Achievement API Names
    // ----------------------------------------

    // Standard achievements (unlocked by condition)
    private const string ACH_TUTORIAL               = "ACH_TUTORIAL";
    private const string ACH_BUYOUT                 = "ACH_BUYOUT";
    private const string ACH_HONEST_MERCHANT        = "ACH_HONEST_MERCHANT";
    private const string ACH_AUTHORIZED             = "ACH_AUTHORIZED";
    private const string ACH_RATS                   = "ACH_RATS";
    private const string ACH_RAG_TO_RICHES          = "ACH_RAG_TO_RICHES";
    private const string ACH_NOTHING_TO_RICHES      = "ACH_NOTHING_TO_RICHES";
    private const string ACH_PERFECT_MEDIATOR       = "ACH_PERFECT_MEDIATOR";
    private const string ACH_LUCKY                  = "ACH_LUCKY";
    private const string ACH_SETTLED                = "ACH_SETTLED";
    private const string ACH_RICH                   = "ACH_RICH";
    private const string ACH_LAB_PURE               = "ACH_LAB_PURE";
    private const string ACH_HUGE_NUTRIFRUIT        = "ACH_HUGE_NUTRIFRUIT";
    private const string ACH_PRODIGIOUS             = "ACH_PRODIGIOUS";
    private const string ACH_SHINY                  = "ACH_SHINY";
    private const string ACH_OVERLOAD               = "ACH_OVERLOAD";

    // Count-based achievements (stat threshold, unlocked internally)
    private const string ACH_MODEL_CITIZEN          = "ACH_MODEL_CITIZEN";
    /// <summary>
    /// Of this group, only ACH_MODEL_CITIZEN, ACH_AUG_HUNTER and ACH_MASTER_APPRAISER go through
    /// IncrementCountAndUnlock; the other two are unlocked directly through Unlock.
    /// </summary>
    private const string ACH_AUG_HUNTER             = "ACH_AUG_HUNTER";
    private const string ACH_LOWER_LEVELS_SPECIAL   = "ACH_LOWER_LEVELS_SPECIAL";
    private const string ACH_MASTER_APPRAISER       = "ACH_MASTER_APPRAISER";
    private const string ACH_INDUSTRIOUS            = "ACH_INDUSTRIOUS";

    // Progress stats (INT, stored in Steam)
    private const string STAT_PERFECT_APPRAISALS    = "STAT_PERFECT_APPRAISALS";
    private const string STAT_CRIMINALS_REPORTED    = "STAT_CRIMINALS_REPORTED";
    private const string STAT_AUGS_SHOT             = "STAT_AUGS_SHOT";

    // Thresholds
    private const int WEALTH_SETTLED        = 10000;
    private const int WEALTH_RICH           = 100000;
    private const int ATTRACTIVENESS_SHINY  = 1000;
    private const int MACHINES_INDUSTRIOUS  = 10;
    private const int QUALITY_OVERLOAD      = 250;
    private const int REPUTATION_MAX        = 200;
    private const int PRODIGIOUS_DAY_LIMIT        = 50;
    private const int PERFECT_APPRAISALS_REQUIRED = 10;
    private const int CRIMINALS_REPORTED_REQUIRED = 10;
    private const int AUGS_SHOT_REQUIRED          = 10;

    // ----------------------------------------
    //  Lifecycle
    // ----------------------------------------

    private bool statsReady = false;
    /// <summary>
    /// Holds the Steam callback registration for the lifetime of this object; it is assigned only
    /// when Steam was initialized at Start.
    /// </summary>
    private Callback<UserStatsReceived_t> userStatsReceived;

    void Start()
    {
        Debug.Log($"[AchievementTracker] SteamManager.Initialized = {SteamManager.Initialized}");
        // Without Steam, no stats request is made and statsReady stays false, which turns every
        // later unlock into a no-op.
        if (!SteamManager.Initialized) return;

        userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    void Update()
    {
    }

    void OnUserStatsReceived(UserStatsReceived_t cb)
    {
        // Stats events for another app ID or a failed request leave statsReady false, so
        // achievements stay locked until a successful response arrives.
        if (cb.m_nGameID != (ulong)SteamUtils.GetAppID()) return;
        if (cb.m_eResult != EResult.k_EResultOK) return;
        statsReady = true;
    }

    // ----------------------------------------
    //  Helpers
    // ----------------------------------------

    /// <summary>Unlocks an achievement by API name. No-op if already unlocked.</summary>
    private void Unlock(string apiName)
    {
        if (!SteamManager.Initialized || !statsReady) return;

        bool achieved;
        SteamUserStats.GetAchievement(apiName, out achieved);
        // Skipping an already unlocked achievement avoids a redundant StoreStats upload on every
        // repeated check.
        if (achieved) return; // already unlocked

        SteamUserStats.SetAchievement(apiName);
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Increments a stat by 1, then unlocks the matching achievement when the
    /// threshold is reached.
    /// </summary>
    private void IncrementCountAndUnlock(string statName, int threshold, string achApiName)
    {
        if (!SteamManager.Initialized || !statsReady) return;

        bool alreadyUnlocked;
        SteamUserStats.GetAchievement(achApiName, out alreadyUnlocked);
        // Once the achievement is unlocked the stat stops counting, so it stays at the value that
        // triggered the unlock.
        if (alreadyUnlocked) return;

        int current;
        SteamUserStats.GetStat(statName, out current);
        current++;
        SteamUserStats.SetStat(statName, current);

        // Example: with a stored count of 9 and a threshold of 10, this call writes 10 and sets
        // the achievement; with 8 it writes 9 and only stores the stat.
        if (current >= threshold)
            SteamUserStats.SetAchievement(achApiName);

        // Runs even when no achievement was set, so the incremented count is persisted on each
        // call.
        SteamUserStats.StoreStats();
    }

    // ============================================================
    //  STANDARD ACHIEVEMENT CHECKS
    // ============================================================

    public void CheckTutorialComplete() => Unlock(ACH_TUTORIAL);

    public void CheckBuyout() => Unlock(ACH_BUYOUT);

    public void CheckHonestMerchant()
    {
        if (PlayerStore.Instance == null) return;
        // Unlocks only if the run's flag for selling stolen or contraband goods is still unset at
        // the moment this is called.
        if (!PlayerStore.Instance.soldStolenOrContrabandThisRun)
            Unlock(ACH_HONEST_MERCHANT);
    }

    public void CheckAuthorized() => Unlock(ACH_AUTHORIZED);

    public void CheckRats() => Unlock(ACH_RATS);

    public void CheckRagToRiches()
    {
        if (PlayerStore.Instance == null) return;
        if (PlayerStore.Instance.IsRockBottomStart())
            Unlock(ACH_RAG_TO_RICHES);
    }

    public void CheckNothingToRiches()
    {
        if (PlayerStore.Instance == null) return;
        // Needs both the rock-bottom start that ACH_RAG_TO_RICHES requires and a difficulty of
        // hard or above.
        if (PlayerStore.Instance.IsRockBottomStart() && Difficulty.IsHardOrAbove())
            Unlock(ACH_NOTHING_TO_RICHES);
    }

    public void CheckPerfectMediator()
    {
        if (PlayerStore.Instance == null) return;
        if (PlayerStore.Instance.storeReputations == null) return;
        // One store at 200 reputation or more is enough; the loop returns after the first match.
        foreach (StoreReputation rep in PlayerStore.Instance.storeReputations)
        {
            if (rep.GetReputation() >= REPUTATION_MAX)
            {
                Unlock(ACH_PERFECT_MEDIATOR);
                return;
            }
        }
    }

    /// <summary>Pass true when the result was a jackpot.</summary>
    public void CheckLucky(bool isJackpot)
    {
        if (isJackpot) Unlock(ACH_LUCKY);
    }

    public void CheckSettled()
    {
        if (PlayerStore.Instance == null) return;
        if (PlayerStore.Instance.GetTotalEstimatedValue() > WEALTH_SETTLED)
            Unlock(ACH_SETTLED);
    }

    public void CheckRich()
    {
        if (PlayerStore.Instance == null) return;
        if (PlayerStore.Instance.GetTotalEstimatedValue() > WEALTH_RICH)
            Unlock(ACH_RICH);
    }

    /// <summary>
    /// Pass the output GameItem directly so this check never has to search for it.
    /// </summary>
    public void CheckLabPure(GameItem outputItem)
    {
        if (outputItem == null) return;
        // Any other condition id, including null, leaves the achievement locked.
        if (ChemicalProductHelper.GetCurrentChemicalConditionId(outputItem) == "lab_pure")
            Unlock(ACH_LAB_PURE);
    }

    public void CheckHugeNutrifruit() => Unlock(ACH_HUGE_NUTRIFRUIT);

    public void CheckProdigious()
    {
        if (StoreStation.Instance == null) return;
        // Strict less-than: a counter value of 49 qualifies, 50 does not.
        if (StoreStation.Instance.dayCounter < PRODIGIOUS_DAY_LIMIT)
            Unlock(ACH_PRODIGIOUS);
    }

    public void CheckShiny()
    {
        if (PlayerStore.Instance == null) return;
        if (PlayerStore.Instance.GetCurrentStoreAttractiveness() >= ATTRACTIVENESS_SHINY)
            Unlock(ACH_SHINY);
    }

    public void CheckOverload(int qualityBonus)
    {
        if (qualityBonus >= QUALITY_OVERLOAD)
            Unlock(ACH_OVERLOAD);
    }

    // ============================================================
    //  COUNT-BASED ACHIEVEMENT CHECKS
    // ============================================================

    /// <summary>Call after a criminal is reported.</summary>
    public void CheckModelCitizen()
        => IncrementCountAndUnlock(STAT_CRIMINALS_REPORTED, CRIMINALS_REPORTED_REQUIRED, ACH_MODEL_CITIZEN);

    /// <summary>Call after an augmented client is successfully shot by the player.</summary>
    public void CheckAugHunter()
    {
        if (PlayerStore.Instance == null) return;
        StoreClientInstance client = PlayerStore.Instance.currentClientInstance;
        // The shot client is read from the store's current client, so this must be called while
        // that client is still set; a missing client or blueprint counts nothing.
        if (client == null || client.GetClientBlueprint() == null) return;
        if (client.GetClientBlueprint().isAug)
            IncrementCountAndUnlock(STAT_AUGS_SHOT, AUGS_SHOT_REQUIRED, ACH_AUG_HUNTER);
    }

    public void CheckLowerLevelsSpecial() => Unlock(ACH_LOWER_LEVELS_SPECIAL);

    /// <summary>Call after each successful appraisal. Pass true for a perfect one.</summary>
    public void CheckMasterAppraiser(bool isPerfect)
    {
        if (isPerfect)
            IncrementCountAndUnlock(STAT_PERFECT_APPRAISALS, PERFECT_APPRAISALS_REQUIRED, ACH_MASTER_APPRAISER);
    }

    // ============================================================
    //  POLLED ACHIEVEMENT CHECKS
    // ============================================================

    /// <summary>
    /// Checks whether the player owns 10+ machines.
    /// </summary>
    public void CheckIndustrious()
    {
        if (EmporiumEntry.Instance == null) return;

        int machineCount = 0;
        // Every owned item is scanned on each call; only items of type "MACHINE" are counted, and
        // 10 of them unlock the achievement.
        foreach (GameItem item in EmporiumEntry.Instance.GetAllOwnedItems(false, true))
        {
            if (item.IsGameItemType("MACHINE")) machineCount++;
        }

        if (machineCount >= MACHINES_INDUSTRIOUS)
            Unlock(ACH_INDUSTRIOUS);
    }
}
