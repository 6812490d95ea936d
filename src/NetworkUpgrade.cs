/*
 * Defines one network upgrade and keeps the catalog of all of them. Built-in definitions come from
 * NetworkUpgradeList factory methods, and mod definitions are registered at runtime.
 * InitUpgradeDict merges both into a lazily cached dictionary, and InvalidateDefinitions clears
 * that cache. A run keeps its own copies in PlayerStore.Instance.networkUpgrade, saved through the
 * serializable fields; AddMissingAfterLoad adds any the save lacks. Instances track a purchase
 * state (1 ready, 2 unlocked) and a day-based cooldown that Unlock starts and OnDayStart counts
 * down, while text is taken from the definition's providers first and from the localization tables
 * otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;

//network upgrade dont automatically appear on save file if the game adds more, make sure to handle this
public class NetworkUpgrade
{
    /// <summary>
    /// GetLocalizedSubtitle prefers the catalog definition's subtitle over this saved value, so a
    /// saved value only shows when the id has no definition or the definition's subtitle is null.
    /// </summary>
    [ES3Serializable]
    public String subtitle;      // Localization Key for the button subtitle
    /// <summary>
    /// Base price before the multipliers in GetCost. For PLANT_DNA, AddMissingAfterLoad overwrites
    /// the saved value while that upgrade is still not unlocked.
    /// </summary>
    [ES3Serializable]
    public int cost;
    /// <summary>
    /// Also the key in both the catalog and the run dictionary. It is the middle part of the
    /// network_&lt;id&gt;_title, _desc and _already_bought localization keys.
    /// </summary>
    [ES3Serializable]
    public String id;            // Mainly to avoid index missmatch when dealing with indices but also to use as the localization key for the card title and description
    [ES3Serializable]
    public bool isRepeatable;
    /// <summary>
    /// Days left before the upgrade can be bought again. IsReady is false while this and
    /// cooldownDuration are both nonzero, and OnDayStart lowers it by one per day down to 0.
    /// </summary>
    [ES3Serializable]
    public int cooldownCurrent;
    /// <summary>
    /// When nonzero, Unlock resets cooldownCurrent to this value, and MarkUnlockedSilently refuses
    /// to touch the upgrade.
    /// </summary>
    [ES3Serializable]
    public int cooldownDuration; // A cooldown here can also be used to make a recurring fee when you buy the first level
    /// <summary>
    /// IsReady needs every listed id to be unlocked in the run. An id the run doesn't contain
    /// counts as locked.
    /// </summary>
    [ES3Serializable]
    public List<string> prerequisite; // List of id's of the prerequisites required to unlock this upgrade
    /// <summary>
    /// IsLockedInDemo reads this from freshly built definitions, so the value stored in a save has
    /// no effect there.
    /// </summary>
    [ES3Serializable]
    public bool lockInDemo;
    /// <summary>
    /// Purchase state. IsReady wants 1, IsUnlocked wants 2, and any other value, including the
    /// constructor's default 0, is neither.
    /// </summary>
    [ES3Serializable]
    public int state;

    // ---- Runtime metadata (never saved; rebuilt from definitions on load) ----
    // Which tab the card is displayed in.
    [ES3NonSerializable]
    public string tab = DEFAULT_TAB;

    // Optional icon key for the card.
    [ES3NonSerializable]
    public string iconKey;

    // Which mod registered the upgrade; RemoveModUpgrades removes it again by this value
    [ES3NonSerializable]
    public string source;

    // Marks the upgrade as recommended
    [ES3NonSerializable]
    public bool recommended;

    [ES3NonSerializable]
    public bool hidden;

    // An upgrade with a cooldown stays unlocked after purchase instead of going back to ready
    [ES3NonSerializable]
    public bool heldUntilUsed;

    // Optional text overrides; without them the localization tables are used
    [ES3NonSerializable]
    public Func<string> titleProvider;
    /// <summary>
    /// Only the providers on the catalog definition are consulted by the GetLocalized methods,
    /// never those on a run copy. They always run through SafeText, so a throwing provider cannot
    /// break the menu.
    /// </summary>
    [ES3NonSerializable]
    public Func<string> subtitleProvider;
    [ES3NonSerializable]
    public Func<string> descriptionProvider;
    [ES3NonSerializable]
    public Func<string> alreadyBoughtProvider;

    // Cached definitions, rebuilt on demand after InvalidateDefinitions.
    private static Dictionary<string, NetworkUpgrade> definitions;

    /// <summary>
    /// Same objects as in definitions, listed in the dictionary's enumeration order at build time.
    /// It is cleared together with definitions.
    /// </summary>
    private static List<NetworkUpgrade> definitionOrder;

    // Ids of the upgrades locked in the demo, derived from the definitions
    private static HashSet<string> demoLockedIds;

    // Id of the basic tab
    public const string DEFAULT_TAB = "";
    // Upgrade ids
    public const string BREWER = "BREWER";
    public const string CHEMIST = "CHEMIST";
    public const string PHARMA = "PHARMA";
    public const string MINER = "MINER";
    // Shareholder roles
    public const string BREWER_SHAREHOLDER = "BREWER_SHAREHOLDER";
    public const string MINER_SHAREHOLDER = "MINER_SHAREHOLDER";
    public const string CHEMIST_SHAREHOLDER = "CHEMIST_SHAREHOLDER";
    public const string PHARMA_SHAREHOLDER = "PHARMA_SHAREHOLDER";

    public const string LANDLORD_GRACE = "LANDLORD_GRACE";
    public const string SEC_GRACE = "SEC_GRACE";
    public const string INSPECTION_INFORMANT = "INSPECTION_INFORMANT";
    public const string BUY_REFERAL = "BUY_REFERAL";
    public const string SELL_REFERAL = "SELL_REFERAL";
    public const string CRIMINEL_NETWORK = "CRIMINEL_NETWORK";
    public const string POWER_HIJACK = "POWER_HIJACK";
    public const string POWER_HIJACK2 = "POWER_HIJACK2";
    public const string POWER_HIJACK3 = "POWER_HIJACK3";
    public const string COMMERCIAL_POWER = "COMMERCIAL_POWER";
    public const string SHOWCASE_I = "SHOWCASE_I";
    public const string SHOWCASE_II = "SHOWCASE_II";
    public const string WILD_FIXER = "WILD_FIXER";
    public const string WILD_FIXER2 = "WILD_FIXER2";
    public const string WILD_FIXER3 = "WILD_FIXER3";
    public const string EVIDENCE_REMOVAL = "EVIDENCE_REMOVAL";
    public const string GUTTERFLOW_TAP = "GUTTERFLOW_TAP";
    public const string RUSTWATER_TAP = "RUSTWATER_TAP";
    public const string RUINED_MACHINE_UNLOCK = "RUINED_MACHINE_UNLOCK";
    public const string RETIRED_FARMER = "RETIRED_FARMER";
    public const string RETIRED_GUNSMITH = "RETIRED_GUNSMITH";
    public const string RETIRED_CHEMIST = "RETIRED_CHEMIST";
    public const string RETIRED_RANCHER = "RETIRED_RANCHER";
    public const string WATER_TRADER = "WATER_TRADER";
    //gun tree
    public const string GUN_PERMIT_I = "GUN_PERMIT_I";
    public const string GUN_PERMIT_II = "GUN_PERMIT_II";
    public const string GUN_PERMIT_III = "GUN_PERMIT_III";

    public const string MARKETPLACE_REQUESTS = "MARKETPLACE_REQUESTS";
    public const string JACKSON1 = "JACKSON1";
    public const string JACKSON2 = "JACKSON2";
    public const string JACKSON_SPECIAL_STOCK = "JACKSON_SPECIAL_STOCK";
    public const string RENOVATION1 = "RENOVATION1";
    public const string RENOVATION2 = "RENOVATION2";
    public const string RENOVATION3 = "RENOVATION3";
    public const string VENDING_MACHINE = "VENDING_MACHINE";
    public const string VENDING_FOUNTAIN = "VENDING_FOUNTAIN";
    public const string WINEMAKER = "WINEMAKER";
    public const string AQUACULTURE = "AQUACULTURE";
    public const string AQUACULTURE_II = "AQUACULTURE_II";
    public const string PLANT_DNA = "PLANT_DNA";
    public const string DOSSIER_UPGRADE = "DOSSIER_UPGRADE";
    public const string TRASHCAN_UPGRADE = "TRASHCAN_UPGRADE";
    public const string HYPERTECH_SMUGGLER = "HYPERTECH_SMUGGLER";
    public const string ENDORSEMENT1 = "ENDORSEMENT1";
    public const string ENDORSEMENT2 = "ENDORSEMENT2";
    public const string ENDORSEMENT3 = "ENDORSEMENT3";

    // ------------------------------------------------------------------
    // Mod-defined upgrades
    // ------------------------------------------------------------------

    // Mod registrations survive catalog rebuilds; their runtime copies are
    // rebuilt with the built-in definitions on demand.
    private static readonly List<NetworkUpgrade> modDefinitions = new List<NetworkUpgrade>();
    /// <summary>
    /// Labels keyed by tab id, used by GetTabLabel only when the UI table has no
    /// network_ui_tab_&lt;id&gt; key. Registering a null label removes the entry.
    /// </summary>
    private static readonly Dictionary<string, Func<string>> tabLabels = new Dictionary<string, Func<string>>();

    // Subtitles whose text lives in another menu's table
    private static readonly Dictionary<string, Func<string>> subtitleFromOtherTable = new Dictionary<string, Func<string>>
    {
        { "Gunsmith", () => LocHelper.GetLocalizedNewGame("gunsmith") },
        { "Water", () => LocHelper.GetLocalizedNewGame("water_merchant") },
        { "Hydroponic", () => LocHelper.GetLocalizedNewGame("hydroponic_farmer") },
        { "Aquaculture", () => LocHelper.GetLocalizedNetworkUpgrade("network_AQUACULTURE_title") }
    };

    // Format arguments of the description texts
    private static readonly object[] NoArgs = new object[0];
    /// <summary>
    /// Format arguments shared by every call of GetDescriptionArguments. The same array instances
    /// are handed out each time, so they must not be modified.
    /// </summary>
    private static readonly object[] ArgsEvidenceRemoval = { 14 };
    private static readonly object[] ArgsCriminelNetwork = { 3 };
    private static readonly object[] ArgsCommercialPower = { 100 };
    private static readonly object[] ArgsShowcase = { 1 };
    private static readonly object[] ArgsGunPermitI = { 20 };
    private static readonly object[] ArgsGunPermitII = { 50 };
    private static readonly object[] ArgsGunPermitIII = { 80 };
    private static readonly object[] ArgsRenovation = { 150 };
    private static readonly object[] ArgsBrewerShareholder = { 15, 1 };
    private static readonly object[] ArgsMinerShareholder = { 15, 6 };
    private static readonly object[] ArgsChemistShareholder = { 15, 8 };
    private static readonly object[] ArgsPharmaShareholder = { 15, 5 };

    /// <summary>
    /// The prerequisite list always starts empty and non-null, which IsHavePrerequisite and
    /// GetMissingPrerequisite rely on. State starts at 0, which is neither ready nor unlocked.
    /// </summary>
    public NetworkUpgrade(string id)
    {
        this.id = id;
        prerequisite = new List<string>();
    }

    // Deep copy of a definition for the runtime catalog
    public NetworkUpgrade CopyForRuntime()
    {
        // Copies every field, saved or runtime, so a run entry starts with the definition's
        // values. The provider delegates are shared rather than copied.
        NetworkUpgrade copy = new NetworkUpgrade(id)
        {
            subtitle = subtitle,
            cost = cost,
            isRepeatable = isRepeatable,
            cooldownCurrent = cooldownCurrent,
            cooldownDuration = cooldownDuration,
            lockInDemo = lockInDemo,
            state = state,
            tab = tab,
            iconKey = iconKey,
            source = source,
            recommended = recommended,
            hidden = hidden,
            heldUntilUsed = heldUntilUsed,
            titleProvider = titleProvider,
            subtitleProvider = subtitleProvider,
            descriptionProvider = descriptionProvider,
            alreadyBoughtProvider = alreadyBoughtProvider
        };
        // The new list keeps later edits to the copy's prerequisites from reaching the definition.
        if (prerequisite != null)
        {
            copy.prerequisite.AddRange(prerequisite);
        }
        return copy;
    }

    // Registers a mod upgrade (replacing one with the same id) and its optional unlock action.
    public static void RegisterModUpgrade(NetworkUpgrade definition, System.Action onUnlock)
    {
        // A missing id would leave no dictionary key to register under, so the call only logs an
        // error and returns.
        if (definition == null || string.IsNullOrEmpty(definition.id))
        {
            Debug.LogError("[NetworkUpgrade] RegisterModUpgrade needs a definition with an id");
            return;
        }

        // Removing by id first makes a repeated registration replace the earlier one instead of
        // adding a second entry.
        modDefinitions.RemoveAll(d => d.id == definition.id);
        modDefinitions.Add(definition);

        // A null action also clears any action left from an earlier registration of the same id,
        // so re-registering without one drops it.
        if (onUnlock != null)
        {
            NetworkUpgradeList.UnlockActions[definition.id] = onUnlock;
        }
        else
        {
            NetworkUpgradeList.UnlockActions.Remove(definition.id);
        }

        // The next GetDefinition or GetDefinitionsInOrder call rebuilds the catalog with this mod
        // entry in it.
        InvalidateDefinitions();

        // Add it to an already loaded run
        if (PlayerStore.HasInstance && PlayerStore.Instance.networkUpgrade != null
            && !PlayerStore.Instance.networkUpgrade.ContainsKey(definition.id))
        {
            // Runs only when a run is loaded and doesn't yet have the id. An entry that already
            // exists, for example from a save, keeps its state and cost.
            PlayerStore.Instance.networkUpgrade.Add(definition.id, definition.CopyForRuntime());
        }
    }

    // Removes the registrations of one mod (already bought ones stay, their
    // unlock actions are gone)
    public static int RemoveModUpgrades(string source)
    {
        int removed = 0;
        // Walking backwards keeps RemoveAt from shifting entries that haven't been checked yet.
        for (int i = modDefinitions.Count - 1; i >= 0; i--)
        {
            // Plain string comparison, so passing null removes entries registered with a null
            // source.
            if (modDefinitions[i].source != source) continue;
            NetworkUpgradeList.UnlockActions.Remove(modDefinitions[i].id);
            modDefinitions.RemoveAt(i);
            removed++;
        }
        // The cache is cleared only when something was removed, so a call for an unknown source
        // leaves it intact.
        if (removed > 0) InvalidateDefinitions();
        return removed;
    }

    // Registered tab labels; the localization tables win over them
    public static void RegisterTabLabel(string tab, Func<string> label)
    {
        // The empty id is the basic tab, whose header comes from a fixed UI key in GetTabLabel, so
        // it cannot get a registered label.
        if (string.IsNullOrEmpty(tab)) return;
        if (label == null)
        {
            tabLabels.Remove(tab);
            return;
        }
        tabLabels[tab] = label;
    }

    /// <summary>
    /// Must be called after any change to the mod registrations. Otherwise GetDefinition, the
    /// ordered list and IsLockedInDemo keep answering from the previous build.
    /// </summary>
    public static void InvalidateDefinitions()
    {
        definitions = null;
        definitionOrder = null;
        // The demo-locked set is derived from the definitions too
        demoLockedIds = null;
    }

    /// <summary>
    /// Lazy build on first use after a start or an invalidation. Later calls reuse the same
    /// objects.
    /// </summary>
    private static void EnsureDefinitions()
    {
        if (definitions != null)
        {
            return;
        }

        definitions = InitUpgradeDict();
        definitionOrder = new List<NetworkUpgrade>(definitions.Values);
    }

    /// <summary>
    /// Returns the shared catalog object, not a copy. Changing it affects every reader until the
    /// next invalidation. Null or empty ids return null without building the catalog.
    /// </summary>
    public static NetworkUpgrade GetDefinition(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        EnsureDefinitions();
        return definitions.TryGetValue(id, out NetworkUpgrade definition) ? definition : null;
    }

    public static List<NetworkUpgrade> GetDefinitionsInOrder()
    {
        EnsureDefinitions();
        // A new list on each call, so callers can reorder or trim it without touching the cache.
        // The upgrade objects themselves are still the cached ones.
        return new List<NetworkUpgrade>(definitionOrder);
    }

    // Tab folder header title: tab ids map to network_ui_tab_*, an empty tab id
    // is the basic tab (mods add tab ids of their own choosing for other categories)
    public static string GetTabLabel(string tab)
    {
        // Lookup order is fixed UI key, then translation key, then registered label, then raw id.
        // For example, tab "Advanced" first tries network_ui_tab_Advanced, then a registered
        // label, and finally shows "Advanced".
        if (string.IsNullOrEmpty(tab))
        {
            return LocHelper.GetLocalizedUI("network_ui_tab_basic");
        }

        string key = "network_ui_tab_" + tab;

        // A translation's own category header wins over the registered label
        if (LocHelper.HasLocalizedUI(key))
        {
            return LocHelper.GetLocalizedUI(key);
        }

        if (tabLabels.TryGetValue(tab, out Func<string> label))
        {
            // If the label provider throws or returns null, the tab id itself is shown.
            return SafeText(label, tab);
        }

        // No translated header: the id itself
        return tab;
    }

    // A provider that throws or returns null falls back to the given text
    private static string SafeText(Func<string> provider, string fallback)
    {
        // Both failure cases return the fallback: null through the ?? operator, and exceptions
        // through the catch, which also logs them.
        try
        {
            return provider() ?? fallback;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError($"[NetworkUpgrade] Text provider threw: {e}");
            return fallback;
        }
    }

    public static Dictionary<string, NetworkUpgrade> InitUpgradeDict()
    {
        // Every call runs the factory methods again and returns new objects. A collection
        // initializer adds through Add, so listing the same id twice would throw.
        Dictionary<string, NetworkUpgrade> upgradeDictionary = new Dictionary<string, NetworkUpgrade>{
			{ BREWER, NetworkUpgradeList.CreateBrewer() },
			{ CHEMIST, NetworkUpgradeList.CreateChemist() },
			{ PHARMA, NetworkUpgradeList.CreatePharma() },
			{ MINER, NetworkUpgradeList.CreateMiner() },
			// Shareholder roles
			{ BREWER_SHAREHOLDER, NetworkUpgradeList.CreateBrewerShareholder() },
			{ MINER_SHAREHOLDER, NetworkUpgradeList.CreateMinerShareholder() },
			{ CHEMIST_SHAREHOLDER, NetworkUpgradeList.CreateChemistShareholder() },
			{ PHARMA_SHAREHOLDER, NetworkUpgradeList.CreatePharmaShareholder() },
			{ LANDLORD_GRACE, NetworkUpgradeList.CreateLandlordGrace() },
			{ SEC_GRACE, NetworkUpgradeList.CreatePrisonGrace() },
			{ INSPECTION_INFORMANT, NetworkUpgradeList.CreateInspectionInformation() },
			{ WILD_FIXER, NetworkUpgradeList.CreateFixer() },
            { WILD_FIXER2, NetworkUpgradeList.CreateFixer2() },
            { WILD_FIXER3, NetworkUpgradeList.CreateFixer3() },
            { EVIDENCE_REMOVAL, NetworkUpgradeList.CreateEvidenceRemoval() },
			{ BUY_REFERAL, NetworkUpgradeList.CreateBuyReferal() },
			{ SELL_REFERAL, NetworkUpgradeList.CreateSellReferal() },
			{ CRIMINEL_NETWORK, NetworkUpgradeList.CreateCriminelNetwork() },
			{ POWER_HIJACK, NetworkUpgradeList.CreatePowerHijack() },
            { POWER_HIJACK2, NetworkUpgradeList.CreatePowerHijack2() },
            { POWER_HIJACK3, NetworkUpgradeList.CreatePowerHijack3() },
            { COMMERCIAL_POWER, NetworkUpgradeList.CreateCommercialPower() },
			{ SHOWCASE_I, NetworkUpgradeList.CreateShowcaseI() },
			{ SHOWCASE_II, NetworkUpgradeList.CreateShowcaseII() },
            { GUTTERFLOW_TAP, NetworkUpgradeList.CreateGutterflowTap() },
            { RUSTWATER_TAP, NetworkUpgradeList.CreateRustwaterTap() },
			{ RUINED_MACHINE_UNLOCK, NetworkUpgradeList.CreateRuinedMachineUnlock() },
			{ RETIRED_FARMER, NetworkUpgradeList.CreateRetiredFarmerUnlock() },
            { RETIRED_GUNSMITH, NetworkUpgradeList.CreateRetiredGunsmithUnlock() },
			{ GUN_PERMIT_I, NetworkUpgradeList.CreateGunPermitI() },
            { GUN_PERMIT_II, NetworkUpgradeList.CreateGunPermitII() },
            { GUN_PERMIT_III, NetworkUpgradeList.CreateGunPermitIII() },
            { RETIRED_CHEMIST, NetworkUpgradeList.CreateRetiredChemistUnlock() },
			{ RETIRED_RANCHER, NetworkUpgradeList.CreateRetiredRancherUnlock() },
			{ WATER_TRADER, NetworkUpgradeList.CreateWaterTraderUnlock() },
        	{ WINEMAKER, NetworkUpgradeList.CreateWinemakerUnlock() },
			{ AQUACULTURE, NetworkUpgradeList.CreateAquacultureUnlock() },
            { AQUACULTURE_II, NetworkUpgradeList.CreateAquacultureIIUnlock() },
			{ PLANT_DNA, NetworkUpgradeList.CreatePlantDnaUnlock() },
			{ DOSSIER_UPGRADE, NetworkUpgradeList.CreateDossierUpgrade() },
			{ TRASHCAN_UPGRADE, NetworkUpgradeList.CreateTrashcanUpgrade() },
			{ VENDING_MACHINE, NetworkUpgradeList.CreateVendingMachineUpgrade() },
            { VENDING_FOUNTAIN, NetworkUpgradeList.CreateVendingFountainUpgrade() },
			{ MARKETPLACE_REQUESTS, NetworkUpgradeList.CreateMarketplaceRequestsUnlock() },
            { JACKSON1, NetworkUpgradeList.CreateJacksonInvestment1() },
            { JACKSON2, NetworkUpgradeList.CreateJacksonInvestment2() },
            { JACKSON_SPECIAL_STOCK, NetworkUpgradeList.CreateJacksonSpecialStock() },
            { RENOVATION1, NetworkUpgradeList.CreateRenovation1() },
			{ RENOVATION2, NetworkUpgradeList.CreateRenovation2() },
            { RENOVATION3, NetworkUpgradeList.CreateRenovation3() },
			{ HYPERTECH_SMUGGLER, NetworkUpgradeList.CreateHypertechSmugglerReferral() },
			{ ENDORSEMENT1, NetworkUpgradeList.CreateEndorsement1() },
            { ENDORSEMENT2, NetworkUpgradeList.CreateEndorsement2() },
            { ENDORSEMENT3, NetworkUpgradeList.CreateEndorsement3() }
        };

        // Built-in ids win: a mod definition that reuses one is skipped with a warning, and the
        // built-in stays in the catalog.
        foreach (NetworkUpgrade definition in modDefinitions)
        {
            if (upgradeDictionary.ContainsKey(definition.id))
            {
                Debug.LogWarning($"[NetworkUpgrade] Mod '{definition.source}' registered upgrade '{definition.id}', which already exists; ignored");
                continue;
            }

            // The registered definition is copied, so runtime changes to catalog entries never
            // reach modDefinitions.
            upgradeDictionary.Add(definition.id, definition.CopyForRuntime());
        }

        return upgradeDictionary;
    }

    // Adds upgrades that a loaded save doesn't know yet and migrates old states
    public static void AddMissingAfterLoad()
    {
        // Expects PlayerStore.Instance to exist. Only the dictionary itself is created when a save
        // has none.
        if (PlayerStore.Instance.networkUpgrade == null)
        {
            PlayerStore.Instance.networkUpgrade = new Dictionary<string, NetworkUpgrade>();
        }

        // A fresh InitUpgradeDict supplies new objects, so entries added here are not shared with
        // the cached catalog. Ids the save already has keep their saved state.
        foreach (KeyValuePair<string, NetworkUpgrade> entry in InitUpgradeDict())
        {
            if (!PlayerStore.Instance.networkUpgrade.ContainsKey(entry.Key))
            {
                PlayerStore.Instance.networkUpgrade.Add(entry.Key, entry.Value);
            }
        }

        // Carries older unlock flags on PlayerStore into the upgrade states without running unlock
        // actions. Both of these ids are skipped if they have a cooldown.
        if (PlayerStore.Instance.isVendingMachineUnlocked)
        {
            MarkUnlockedSilently(VENDING_MACHINE);
        }
        if (PlayerStore.Instance.isVendingFountainUnlocked)
        {
            MarkUnlockedSilently(VENDING_FOUNTAIN);
        }

        // Sets the price of a not yet unlocked PLANT_DNA to 1250 on every load. An unlocked one
        // keeps whatever cost the save has.
        if (PlayerStore.Instance.networkUpgrade.TryGetValue(PLANT_DNA, out NetworkUpgrade plantDna) && !plantDna.IsUnlocked())
        {
            plantDna.cost = 1250;
        }
    }

    public static bool IsLockedInDemo(string id)
    {
        // The set is built once from a fresh InitUpgradeDict, mod entries included, and is reset
        // by InvalidateDefinitions. Unknown ids are not locked.
        if (demoLockedIds == null)
        {
            demoLockedIds = new HashSet<string>();
            foreach (KeyValuePair<string, NetworkUpgrade> entry in InitUpgradeDict())
            {
                if (entry.Value.lockInDemo)
                {
                    demoLockedIds.Add(entry.Key);
                }
            }
        }
        return demoLockedIds.Contains(id);
    }

    public static bool IsHiddenForRun(string id)
    {
        // The starting perk check hides the three power hijack tiers and commercial power for the
        // whole run.
        if (StartingPerk.IsMakeshiftReactor())
        {
            if (id == POWER_HIJACK || id == POWER_HIJACK2 || id == POWER_HIJACK3 || id == COMMERCIAL_POWER)
            {
                return true;
            }
        }
        // Any upgrade whose definition sits in the "Advanced" tab stays hidden until the property
        // is paid. Ids without a definition skip this check.
        if (GetDefinition(id)?.tab == "Advanced" && !PlayerStore.Instance.IsPropertyPaid)
        {
            return true;
        }
        return false;
    }

    // Localized text: a provider of the definition wins over the tables
    public string GetLocalizedTitle()
    {
        // Falls back to the id when the provider fails. Without a provider, BREWER, for example,
        // reads the key network_BREWER_title.
        NetworkUpgrade definition = GetDefinition(id);
        if (definition?.titleProvider != null)
        {
            return SafeText(definition.titleProvider, id);
        }

        return LocHelper.GetLocalizedNetworkUpgrade("network_" + id + "_title");
    }

    public string GetLocalizedSubtitle()
    {
        NetworkUpgrade definition = GetDefinition(id);
        // The definition's subtitle wins, and the saved one is used only when there is no
        // definition or its subtitle is null.
        string subtitle = definition?.subtitle ?? this.subtitle;
        return GetLocalizedSubtitle(subtitle, definition?.subtitleProvider);
    }

    // Subtitle display rule: an explicit provider renders as-is, a non-empty plain string
    // resolves through another menu's table or "network_subtitle_X", an empty
    // string renders nothing
    public static string GetLocalizedSubtitle(string subtitle, Func<string> provider = null)
    {
        // For example, "Water" reads water_merchant from the new game table. "Foo" reads
        // network_subtitle_Foo if it exists, else shows "Foo". A provider that fails falls back to
        // the plain subtitle, or to "" when that is null.
        if (provider != null)
        {
            return SafeText(provider, subtitle ?? "");
        }

        if (string.IsNullOrEmpty(subtitle))
        {
            return "";
        }

        // Text that lives in another menu's table shows through it
        if (subtitleFromOtherTable.TryGetValue(subtitle, out Func<string> fromOtherTable))
        {
            return SafeText(fromOtherTable, subtitle);
        }

        // A translation's own "network_subtitle_X" wins, the plain text is the fallback
        string subtitleKey = "network_subtitle_" + subtitle;
        return LocHelper.HasLocalizedNetworkUpgrade(subtitleKey)
            ? LocHelper.GetLocalizedNetworkUpgrade(subtitleKey)
            : subtitle;
    }

    public string GetLocalizedDescription()
    {
        NetworkUpgrade definition = GetDefinition(id);
        if (definition?.descriptionProvider != null)
        {
            // A failing description provider shows an empty description rather than the id.
            return SafeText(definition.descriptionProvider, "");
        }

        // The arguments fill the format items of the network_<id>_desc text. Ids without a case
        // get an empty array.
        return LocHelper.GetLocalizedNetworkUpgrade("network_" + id + "_desc", GetDescriptionArguments());
    }

    // Format arguments of the description text
    private object[] GetDescriptionArguments()
    {
		// Both showcase tiers share one array, as do the three renovation tiers. The shareholder
		// cases pass two values, such as 15 and 1 for BREWER_SHAREHOLDER, as the first and second
		// format items.
		switch (id)
        {
			case EVIDENCE_REMOVAL:
				return ArgsEvidenceRemoval;
			case CRIMINEL_NETWORK:
				return ArgsCriminelNetwork;
			case COMMERCIAL_POWER:
				return ArgsCommercialPower;
			case SHOWCASE_I:
			case SHOWCASE_II:
				return ArgsShowcase;
			case GUN_PERMIT_I:
				return ArgsGunPermitI;
			case GUN_PERMIT_II:
				return ArgsGunPermitII;
			case GUN_PERMIT_III:
				return ArgsGunPermitIII;
			case RENOVATION1:
			case RENOVATION2:
			case RENOVATION3:
				return ArgsRenovation;
			case BREWER_SHAREHOLDER:
				return ArgsBrewerShareholder;
			case MINER_SHAREHOLDER:
				return ArgsMinerShareholder;
			case CHEMIST_SHAREHOLDER:
				return ArgsChemistShareholder;
			case PHARMA_SHAREHOLDER:
				return ArgsPharmaShareholder;
			default:
				return NoArgs;
		}
    }

    public string GetLocalizedAlreadyBought()
    {
        NetworkUpgrade definition = GetDefinition(id);
        if (definition?.alreadyBoughtProvider != null)
        {
            return SafeText(definition.alreadyBoughtProvider, "");
        }

        // Same rule as the description: a provider wins and falls back to "", otherwise the table
        // key network_<id>_already_bought is used.
        return LocHelper.GetLocalizedNetworkUpgrade("network_" + id + "_already_bought");
    }

    public bool IsReady()
    {
        // Checks run in order: prerequisites first, then a running cooldown, then state. For
        // example, a state 1 upgrade with cooldownDuration 3 and cooldownCurrent 2 is not ready.
        if (!IsHavePrerequisite())
        {
            return false;
        }
        else
        {
            // With cooldownDuration 0, a leftover cooldownCurrent never blocks.
            if (cooldownDuration != 0 && cooldownCurrent != 0)
            {
                return false;
            }
            else
            {
                if (state == 1)
                {
                    return true;
                }

                return false;
            }
        }
    }

	/// <summary>
	/// Example: duration 3 sets cooldownCurrent to 3 at Unlock, and after three day starts it
	/// reaches 0 and stays there. Upgrades without a cooldown never change.
	/// </summary>
	public void OnDayStart()
	{
		if (cooldownDuration != 0)
		{
			cooldownCurrent -= 1;
			if (cooldownCurrent < 0)
			{
				cooldownCurrent = 0;
			}
		}
	}

    /// <summary>
    /// Only state 2 counts. A cooldown upgrade that Unlock sets back to 1 therefore reads as not
    /// unlocked, both here and in prerequisite checks.
    /// </summary>
    public bool IsUnlocked()
    {
        if (state == 2)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

	// On unlock, so the level state flips to unlocked
    public void Unlock()
    {
        // The state is set before the unlock action runs, so the action sees the upgrade as
        // unlocked.
        state = 2;

        // Registered unlock action
        if (!string.IsNullOrEmpty(id)
            && NetworkUpgradeList.UnlockActions.TryGetValue(id, out System.Action unlockAction)
            && unlockAction != null)
        {
            unlockAction();
        }

        // Without a cooldown, the upgrade simply stays at state 2.
        if (cooldownDuration != 0)
        {
            // The definition's flag decides whether the upgrade goes back to ready
            NetworkUpgrade definition = GetDefinition(id) ?? this;
            // The run copy's heldUntilUsed is never saved, so the catalog definition's flag is
            // used. The copy's own flag only counts for ids without a definition.
            if (!definition.heldUntilUsed)
            {
                state = 1;
            }
            cooldownCurrent = cooldownDuration;
        }

        // Fired last, after the state and cooldown are final. This does not happen on
        // MarkUnlockedSilently.
        ModHook.FireOnNetworkUpgradeUnlocked(id);
    }

	public bool IsHavePrerequisite()
	{
		// No prerequisites means the upgrade is always available on this check.
		if (prerequisite.Count == 0)
		{
			return true;
		}
		foreach (string i in this.prerequisite)
		{
			// A single missing or locked id is enough to fail. Unknown ids are logged once by
			// TryGetRuntime.
			if (!TryGetRuntime(i, out NetworkUpgrade prerequisiteUpgrade)
                || !prerequisiteUpgrade.IsUnlocked())
			{
				return false;
			}
		}
		return true;
	}

    // Titles of the missing prerequisites, comma separated
    public string GetMissingPrerequisite()
    {
        // Example: prerequisites [BREWER, OLD], with BREWER locked and OLD not in the run, give
        // "<BREWER title>, OLD." Nothing missing gives "".
        List<string> missing = new List<string>();
        for (int i = 0; i < prerequisite.Count; i++)
        {
            // Unknown ids are listed as they are
            if (!TryGetRuntime(prerequisite[i], out NetworkUpgrade miss))
            {
                missing.Add(prerequisite[i]);
            }
            else if (!miss.IsUnlocked())
            {
                missing.Add(miss.GetLocalizedTitle());
            }
        }

        return missing.Count > 0 ? string.Join(", ", missing) + "." : "";
    }

    public int GetCost()
	{
		// The multipliers compound. Starting from 1, LLPILLAR and the Wild favorite perk give 0.85
		// × 0.9 = 0.765, so a cost of 1000 becomes roughly 765 after MultiplyAndRound.
		float rules = Difficulty.Rules.upgradePriceMultiplier;
		// Store perk LLPILLAR: 15% off upgrade prices.
		if (StoreReputation.IsPerkUnlocked("LLPILLAR"))
		{
			rules *= 0.85f;
		}
		// Starting perk "Wild" (Favorite): -10%. Bad side: +10%.
		if (StartingPerk.IsWildFavorite())
		{
			rules *= 0.9f;
		}
		if (StartingPerk.IsWildBadSide())
		{
			rules *= 1.1f;
		}
		// No rounding when no multiplier applies
		if (Mathf.Approximately(rules, 1f))
		{
			return cost;
		}
		// Favorite and bad side together give 0.9 × 1.1 = 0.99. That is not approximately 1, so
		// even that case goes through MultiplyAndRound.
		return RNG.MultiplyAndRound(cost, rules);
	}

    /// <summary>
    /// Unknown ids return false instead of throwing. The run dictionary must not be null.
    /// </summary>
    public static bool IsUnlocked(string id)
    {
        if (!PlayerStore.Instance.networkUpgrade.ContainsKey(id))
            return false;
        return PlayerStore.Instance.networkUpgrade[id].IsUnlocked();
    }

    // An unknown prerequisite id (old save, renamed upgrade, missing mod) reads as not
    // unlocked instead of throwing
    private static readonly HashSet<string> unknownPrerequisiteWarned = new HashSet<string>();
    /// <summary>
    /// Each unknown id is logged once per session, because HashSet.Add returns false for ids
    /// already warned about. A missing store or dictionary returns false without a warning.
    /// </summary>
    private static bool TryGetRuntime(string id, out NetworkUpgrade upgrade)
    {
        upgrade = null;
        if (string.IsNullOrEmpty(id) || PlayerStore.Instance == null || PlayerStore.Instance.networkUpgrade == null)
        {
            return false;
        }
        if (PlayerStore.Instance.networkUpgrade.TryGetValue(id, out upgrade))
        {
            return true;
        }
        if (unknownPrerequisiteWarned.Add(id))
        {
            Debug.LogWarning($"[NetworkUpgrade] Prerequisite '{id}' is not an upgrade of this run; treated as not unlocked");
        }
        return false;
    }

    // Extra methods to check for unlock status and get upgrades without magic strings
    public static bool IsBrewerUnlocked()
    {
        // These helpers index the run dictionary directly, so they throw KeyNotFoundException when
        // the id is missing. The ones that go through IsUnlocked(string) return false instead.
        return PlayerStore.Instance.networkUpgrade[BREWER].IsUnlocked();
    }
    public static bool IsChemistUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[CHEMIST].IsUnlocked();
    }

    public static bool IsCommercialPowerUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[COMMERCIAL_POWER].IsUnlocked();
    }



    public static bool IsPharmaUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[PHARMA].IsUnlocked();
    }
    public static bool IsMinerUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[MINER].IsUnlocked();
    }
    public static bool IsLandlordGraceUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[LANDLORD_GRACE].IsUnlocked();
    }
    public static bool IsSecGraceUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[SEC_GRACE].IsUnlocked();
    }

    public static bool IsInspectionInformantUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[INSPECTION_INFORMANT].IsUnlocked();
    }
    public static bool IsBuyReferalUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[BUY_REFERAL].IsUnlocked();
    }
    public static bool IsSellReferalUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[SELL_REFERAL].IsUnlocked();
    }

    public static bool IsShowcaseIUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[SHOWCASE_I].IsUnlocked();
    }
    public static bool IsShowcaseIIUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[SHOWCASE_II].IsUnlocked();
    }
    public static bool IsRetiredFarmerUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[RETIRED_FARMER].IsUnlocked();
    }

	public static bool IsWinemakerUnlocked()
	{
		return PlayerStore.Instance.networkUpgrade[WINEMAKER].IsUnlocked();
	}
    public static bool IsRetiredRancherUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[RETIRED_RANCHER].IsUnlocked();
    }

    public static bool IsAquacultureUnlocked()
    {
        // Goes through IsUnlocked(string), so a run without this id reads as locked.
        return IsUnlocked(AQUACULTURE);
    }

    public static bool IsAquacultureIIUnlocked()
    {
        return IsUnlocked(AQUACULTURE_II);
    }

    public static bool IsPlantDnaUnlocked()
    {
        return IsUnlocked(PLANT_DNA);
    }

    public static bool IsDossierUpgradeUnlocked()
    {
        return IsUnlocked(DOSSIER_UPGRADE);
    }
    public static bool IsVendingMachineUpgradeUnlocked()
    {
        return IsUnlocked(VENDING_MACHINE);
    }
    public static bool IsVendingFountainUpgradeUnlocked()
    {
        return IsUnlocked(VENDING_FOUNTAIN);
    }
    // Marks an upgrade unlocked without running its unlock action, for purchases
    // made outside the network menu; upgrades with a cooldown are left alone.
    public static void MarkUnlockedSilently(string id)
    {
        // Sets state 2 only. No unlock action runs, no mod hook fires, and no cooldown starts,
        // which is why cooldown upgrades are left alone.
        if (PlayerStore.Instance == null || PlayerStore.Instance.networkUpgrade == null)
        {
            return;
        }
        if (PlayerStore.Instance.networkUpgrade.TryGetValue(id, out NetworkUpgrade upgrade) && upgrade.cooldownDuration == 0)
        {
            upgrade.state = 2;
        }
    }

    public static bool IsTrashcanUpgradeUnlocked()
    {
        return IsUnlocked(TRASHCAN_UPGRADE);
    }
    public static bool IsRetiredChemistUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[RETIRED_CHEMIST].IsUnlocked();
    }

    public static NetworkUpgrade GetUpgradeById(string id)
    {
        // Throws KeyNotFoundException for ids the run doesn't contain. TryGetRuntime is the
        // non-throwing path used for prerequisites.
        return PlayerStore.Instance.networkUpgrade[id];
    }

    public static bool IsRetiredGunsmithUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[RETIRED_GUNSMITH].IsUnlocked();
    }

    public static bool IsGunPermitIUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[GUN_PERMIT_I].IsUnlocked();
    }
    public static bool IsGunPermitIIUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[GUN_PERMIT_II].IsUnlocked();
    }
    public static bool IsGunPermitIIIUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[GUN_PERMIT_III].IsUnlocked();
    }

    public static bool IsPowerHijackUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[POWER_HIJACK].IsUnlocked();
    }

    public static bool IsMarketplaceRequestsUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[MARKETPLACE_REQUESTS].IsUnlocked();
    }
    public static bool IsJackson1Unlocked()
    {
        return PlayerStore.Instance.networkUpgrade[JACKSON1].IsUnlocked();
    }
    public static bool IsJackson2Unlocked()
    {
        return PlayerStore.Instance.networkUpgrade[JACKSON2].IsUnlocked();
    }
    public static bool IsWaterTraderUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[WATER_TRADER].IsUnlocked();
    }

    public static bool IsRuinedMachineUnlocked()
    {
        return PlayerStore.Instance.networkUpgrade[RUINED_MACHINE_UNLOCK].IsUnlocked();
    }

    // 1 = Wild Fixer (base), 2 = Wild Fixer Pro, 3 = Wild Fixer Elite
    public static int GetWildFixerTier()
    {
        // The base tier needs no upgrade, so this returns 1 with nothing unlocked or no run
        // loaded.
        Dictionary<string, NetworkUpgrade> upgrades = PlayerStore.Instance?.networkUpgrade;
        if (upgrades == null)
        {
            return 1;
        }
        // Highest tier is checked first. An unlocked WILD_FIXER3 gives 3 even if WILD_FIXER2 is
        // still locked.
        if (upgrades.TryGetValue(WILD_FIXER3, out NetworkUpgrade third) && third.IsUnlocked())
        {
            return 3;
        }
        if (upgrades.TryGetValue(WILD_FIXER2, out NetworkUpgrade second) && second.IsUnlocked())
        {
            return 2;
        }
        return 1;
    }

    // 0 = locked, 1 = Power Hijack, 2 = Power Hijack Pro, 3 = Power Hijack Elite
    public static int GetPowerHijackTier()
    {
        // Same highest-first order as the fixer tier, but 0 means none of the three is unlocked,
        // or no run is loaded.
        Dictionary<string, NetworkUpgrade> upgrades = PlayerStore.Instance?.networkUpgrade;
        if (upgrades == null)
        {
            return 0;
        }
        if (upgrades.TryGetValue(POWER_HIJACK3, out NetworkUpgrade third) && third.IsUnlocked())
        {
            return 3;
        }
        if (upgrades.TryGetValue(POWER_HIJACK2, out NetworkUpgrade second) && second.IsUnlocked())
        {
            return 2;
        }
        if (upgrades.TryGetValue(POWER_HIJACK, out NetworkUpgrade first) && first.IsUnlocked())
        {
            return 1;
        }
        return 0;
    }

    // Number of unlocked endorsement upgrades (0-3)
    public static int GetEndorsementTier()
    {
        Dictionary<string, NetworkUpgrade> upgrades = PlayerStore.Instance?.networkUpgrade;
        if (upgrades == null)
        {
            return 0;
        }
        int count = 0;
        // This counts tiers rather than taking the highest one, so unlocking only ENDORSEMENT3
        // gives 1.
        string[] ids = { ENDORSEMENT1, ENDORSEMENT2, ENDORSEMENT3 };
        for (int i = 0; i < ids.Length; i++)
        {
            if (upgrades.TryGetValue(ids[i], out NetworkUpgrade upgrade) && upgrade.IsUnlocked())
            {
                count++;
            }
        }
        return count;
    }
}
