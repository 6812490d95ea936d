/*
 * Keeps the catalogue of New Game starting scenarios: a base-game list built on first use and
 * cached, plus a static list of registered mod entries. Text fields are provider delegates
 * resolved on each call through Resolve, so a null or throwing provider yields an empty string.
 * Lookup by id checks mod entries, then base ones; lookup by start type checks base ones only.
 * GetCurrent takes the id from PlayerStore when it yields one and falls back to NewGameData.
 * Register rejects entries with no id, entries not marked MODDED and entries reusing a base id,
 * and it replaces an earlier mod entry with the same id.
 */
using System.Collections.Generic;
using UnityEngine;

/// Describes a 'New Game' starting scenario (what the selection UI lists and what a
/// run begins with).
///
/// A mod scenario uses StartType.MODDED, fills its `id` and `source` and registers
/// through [Register].
public class StartingScenario
{
    /// <summary>
    /// Key for Get and Register; unique among mod entries because Register removes any earlier
    /// entry with the same id before adding.
    /// </summary>
    public string id;
    /// <summary>
    /// Mod id matched by RemoveMod; the base entries built in Vanilla leave it null.
    /// </summary>
    public string source;
    public string iconKey;
    /// <summary>
    /// Providers run again on every GetTitle, GetDescription and GetTag call, so they can return
    /// text for the current language.
    /// </summary>
    public System.Func<string> titleProvider;
    public System.Func<string> descriptionProvider;
    public System.Func<string> tagProvider;
    /// <summary>
    /// Makes CanStart return false while the scenario can still be listed.
    /// </summary>
    public bool comingSoon;
    public bool skipIntro;
    /// <summary>
    /// Filtered out by GetVisible but still returned by GetAll, Get and GetByStartType.
    /// </summary>
    public bool hidden;
    public System.Action onStart;

    /// Whether this scenario comes from a mod rather than the base game.
    public bool IsMod
    {
        // Create and CreatePending always set a base start type, so only scenarios left at the
        // MODDED default count as mods.
        get { return startType == NewGameData.StartType.MODDED; }
    }

    public enum TagTone { Positive, Warning, Danger }

    /// <summary>
    /// MODDED is the default so a scenario built directly by a mod passes the Register check
    /// without setting it.
    /// </summary>
    public NewGameData.StartType startType = NewGameData.StartType.MODDED;

    /// <summary>
    /// readonly fixes only the list reference; providers are still appended to it, as Create and
    /// CreatePending do.
    /// </summary>
    public readonly List<System.Func<string>> startWithProviders = new List<System.Func<string>>();

    public TagTone tagTone = TagTone.Warning;

    public string GetTitle()
    {
        return Resolve(titleProvider);
    }

    public string GetDescription()
    {
        return Resolve(descriptionProvider);
    }

    public string GetTag()
    {
        return Resolve(tagProvider);
    }

    /// The "Starts with:" lines in display order - the resolved form of
    /// `startWithProviders`, with empty lines left out.
    public List<string> GetStartWith()
    {
        var lines = new List<string>();
        foreach (var provider in startWithProviders)
        {
            string line = Resolve(provider);

            // A provider that returns null or empty, or throws (which Resolve turns into empty),
            // drops its line instead of leaving a blank one.
            if (!string.IsNullOrEmpty(line))
                lines.Add(line);
        }
        return lines;
    }

    public bool IsAvailableInBuild()
    {
        // Returns true unconditionally, so the build check in CanStart never blocks a scenario.
        return true;
    }

    public bool CanStart()
    {
        if (comingSoon || !IsAvailableInBuild())
            return false;

        // In a showcase run only the APPRENTICE start type may begin; with no NewGameData instance
        // this check is skipped.
        if (NewGameData.Instance != null && NewGameData.Instance.isShowcase &&
            startType != NewGameData.StartType.APPRENTICE)
            return false;

        return true;
    }

    private string Resolve(System.Func<string> provider)
    {
        if (provider == null)
            return "";

        try
        {
            // The ?? turns a null result into an empty string, so callers never receive null.
            return provider() ?? "";
        }
        catch (System.Exception e)
        {
            // The exception is logged with the scenario id and swallowed, so it does not propagate
            // to the caller of GetTitle, GetStartWith and the rest.
            Debug.LogError(string.Format("[StartingScenario] Text provider of '{0}' threw: {1}", id, e));
            return "";
        }
    }

    /// <summary>
    /// Static, so entries last for the process; they leave only through RemoveMod or a Register
    /// that replaces the same id.
    /// </summary>
    private static readonly List<StartingScenario> modded = new List<StartingScenario>();

    /// <summary>
    /// Null until the first Vanilla call; after that the same list instance is returned.
    /// </summary>
    private static List<StartingScenario> vanilla;

    public static List<StartingScenario> GetAll()
    {
        // A new list is returned, so callers can change it without touching the cache or modded.
        // Order: base entries first, then mod entries in registration order.
        var all = new List<StartingScenario>(Vanilla());
        all.AddRange(modded);
        return all;
    }

    public static List<StartingScenario> GetVisible()
    {
        // hidden entries are filtered out here; comingSoon entries stay listed.
        return GetAll().FindAll(s => !s.hidden);
    }

    public static StartingScenario Get(string id)
    {
        // A null or empty id returns null without searching.
        if (string.IsNullOrEmpty(id))
            return null;

        // Mod entries are searched before base ones; Register refuses base ids, so the two lists
        // never share an id.
        foreach (var scenario in modded)
        {
            if (scenario.id == id)
                return scenario;
        }

        foreach (var scenario in Vanilla())
        {
            if (scenario.id == id)
                return scenario;
        }

        return null;
    }

    public static StartingScenario GetByStartType(NewGameData.StartType startType)
    {
        // Each base entry has its own start type, so at most one matches; MODDED matches none and
        // returns null.
        foreach (var scenario in Vanilla())
        {
            if (scenario.startType == startType)
                return scenario;
        }
        return null;
    }

    public static string ResolveId(NewGameData.StartType startType, string startScenarioId)
    {
        // An explicit scenario id wins; otherwise the start type maps to a base id. Example: FENCE
        // with an empty id gives "fence", while MODDED with an empty id gives "" because no base
        // entry uses MODDED.
        if (!string.IsNullOrEmpty(startScenarioId))
            return startScenarioId;

        var scenario = GetByStartType(startType);
        return scenario == null ? "" : scenario.id;
    }

    public static StartingScenario GetCurrent()
    {
        // PlayerStore is used only when it resolves to a non-empty id; otherwise control falls
        // through to NewGameData, so a store holding MODDED with no id defers to it.
        if (PlayerStore.Instance != null)
        {
            string id = ResolveId(PlayerStore.Instance.startType, PlayerStore.Instance.startScenarioId);
            if (!string.IsNullOrEmpty(id))
                return Get(id);
        }

        if (NewGameData.Instance != null)
            return Get(ResolveId(NewGameData.Instance.startType, NewGameData.Instance.startScenarioId));

        return null;
    }

    public static void Register(StartingScenario scenario)
    {
        if (scenario == null || string.IsNullOrEmpty(scenario.id))
        {
            Debug.LogError("[StartingScenario] A scenario needs an id");
            return;
        }

        // Mod entries must keep the MODDED type so GetByStartType, which searches base entries
        // only, never confuses them with a base start.
        if (scenario.startType != NewGameData.StartType.MODDED)
        {
            Debug.LogError("[StartingScenario] Mod scenario '" + scenario.id + "' must use StartType.MODDED");
            return;
        }

        foreach (var existing in Vanilla())
        {
            if (existing.id == scenario.id)
            {
                Debug.LogError("[StartingScenario] '" + scenario.id + "' is a vanilla scenario id; pick another (prefix it with the mod id)");
                return;
            }
        }

        // Removing first means registering the same id again replaces the old entry; the new one
        // lands at the end of the mod list.
        modded.RemoveAll(s => s.id == scenario.id);
        modded.Add(scenario);
    }

    public static int RemoveMod(string modId)
    {
        if (string.IsNullOrEmpty(modId))
            return 0;

        // Returns how many entries were removed. Entries registered with no source never match a
        // non-empty modId.
        return modded.RemoveAll(s => s.source == modId);
    }

    private static List<StartingScenario> Vanilla()
    {
        // Built once on first call; later calls reuse the cached list, so its order is the order
        // of GetAll's base section.
        if (vanilla != null)
            return vanilla;

        var list = new List<StartingScenario>();
        // Base entries use fixed ids, which Register refuses for mods. The APPRENTICE start type
        // here is the only one CanStart allows in a showcase run.
        list.Add(Create("apprentice", NewGameData.StartType.APPRENTICE, "generalist", "generalist_body",
            new[] { "generalist_gear", "generalist_gear2", "generalist_gear3" },
            "new_player_hint", TagTone.Positive));
        list.Add(Create("water_merchant", NewGameData.StartType.WATER_MERCHANT, "water_merchant", "water_merchant_body",
            new[] { "water_merchant_gear", "water_merchant_gear1", "water_merchant_gear2" }));
        list.Add(Create("fence", NewGameData.StartType.FENCE, "fence", "fence_body",
            new[] { "fence_gear", "fence_gear2", "fence_gear3", "fence_gear4", "fence_gear5", "fence_gear6" },
            skipIntro: true));
        list.Add(Create("rock_bottom", NewGameData.StartType.ROCK_BOTTOM, "rock_bottom", "rock_bottom_body",
            new[] { "rock_bottom_gear" },
            "extreme_challenge_start_note", TagTone.Danger, skipIntro: true));
        list.Add(Create("hydroponic_farmer", NewGameData.StartType.FARMER, "hydroponic_farmer", "hydroponic_farmer_body",
            new[] { "hydroponic_farmer_gear", "hydroponic_farmer_gear2", "hydroponic_farmer_gear3", "hydroponic_farmer_gear4" },
            "advanced_start"));
        list.Add(Create("gunsmith", NewGameData.StartType.GUNSMITH, "gunsmith", "gunsmith_body",
            new[] { "gunsmith_gear", "gunsmith_gear2", "gunsmith_gear3" },
            "advanced_start", skipIntro: true));
        list.Add(Create("chemist", NewGameData.StartType.DRUG_DEALER, "chemist", "chemist_body",
            new[] { "chemist_gear", "chemist_gear2" },
            "advanced_start", skipIntro: true));
        list.Add(Create("rancher", NewGameData.StartType.RANCHER, "rancher", "rancher_body",
            new[] { "rancher_gear1", "rancher_gear2", "rancher_gear3" },
            "advanced_start"));
        // The only base entry made with CreatePending: each text key carries an English fallback,
        // and it sets an icon key, which Create never does.
        list.Add(CreatePending("aquafarmer", NewGameData.StartType.AQUAFARMER,
            "aquafarmer", "Aquafarmer",
            "aquafarmer_body", "During your training with The Mentor, you learned to raise fish in tanks for meat. You start with a small recirculating system and a stock of starter fish.",
            new[]
            {
                ("aquafarmer_gear", "Recirculating Aquaculture Systems"),
                ("aquafarmer_gear2", "Start with a stock of Tilapia and Fish Food"),
                ("aquafarmer_gear3", "Increased starting rent")
            },
            "icons_aquaculture", "advanced_start"));
        // comingSoon entries are listed but CanStart refuses them.
        list.Add(Create("junker", NewGameData.StartType.SCAV, "junker", "junker_body",
            new[] { "junker_gear", "junker_gear2", "junker_gear3" },
            "wip", comingSoon: true));
        list.Add(Create("organ_trader", NewGameData.StartType.ORGAN_TRADER, "organ_dealer", "organ_trader_body",
            new[] { "organ_trader_gear", "organ_trader_gear2", "organ_trader_gear3" },
            "wip", comingSoon: true));
        list.Add(Create("street_food_vendor", NewGameData.StartType.STREET_FOOD_VENDOR, "street_food_vendor", "street_food_vendor_body",
            new[] { "street_food_vendor_gear", "street_food_vendor_gear2", "street_food_vendor_gear3" },
            "wip", comingSoon: true));
        // These two are both comingSoon and hidden, so GetVisible leaves them out and CanStart
        // refuses them.
        list.Add(Create("moonshiner", NewGameData.StartType.MOONSHINER, "moonshiner", "moonshiner_body",
            new[] { "moonshiner_gear", "moonshiner_gear2" },
            "wip", comingSoon: true, hidden: true));
        list.Add(Create("pharmacist", NewGameData.StartType.PHARMACIST, "pharmacist", "pharmacist_body",
            new[] { "pharmacist_gear", "pharmacist_gear2", "pharmacist_gear3" },
            "wip", comingSoon: true, hidden: true));

        // Assigned only after the list is complete, so the cache holds every base entry.
        vanilla = list;
        return vanilla;
    }

    /// <summary>
    /// Like Create, but the title, description and each gear line go through GetLocalizedOrDefault
    /// with English fallback text, and gear comes as key and English pairs. The tag still uses
    /// GetLocalizedNewGame with no fallback.
    /// </summary>
    private static StartingScenario CreatePending(string id, NewGameData.StartType startType,
                                                 string nameKey, string nameEnglish,
                                                 string bodyKey, string bodyEnglish,
                                                 (string key, string english)[] gear,
                                                 string iconKey = null, string tagKey = null,
                                                 TagTone tone = TagTone.Warning,
                                                 bool comingSoon = false, bool skipIntro = false,
                                                 bool hidden = false)
    {
        var scenario = new StartingScenario
        {
            id = id,
            startType = startType,
            iconKey = iconKey,
            titleProvider = () => LocHelper.GetLocalizedOrDefault("NewGame", nameKey, nameEnglish),
            descriptionProvider = () => LocHelper.GetLocalizedOrDefault("NewGame", bodyKey, bodyEnglish),
            tagProvider = tagKey != null ? (() => LocHelper.GetLocalizedNewGame(tagKey)) : null,
            tagTone = tone,
            comingSoon = comingSoon,
            skipIntro = skipIntro,
            hidden = hidden
        };

        foreach (var kv in gear)
        {
            (string key, string english) = kv;
            scenario.startWithProviders.Add(() => LocHelper.GetLocalizedOrDefault("NewGame", key, english));
        }

        return scenario;
    }

    /// <summary>
    /// Builds a base entry whose title, description, tag and gear lines are all localization keys
    /// resolved through GetLocalizedNewGame when read.
    /// </summary>
    private static StartingScenario Create(string id, NewGameData.StartType startType,
                                           string nameKey, string bodyKey, string[] gearKeys,
                                           string tagKey = null, TagTone tone = TagTone.Warning,
                                           bool comingSoon = false, bool skipIntro = false,
                                           bool hidden = false)
    {
        var scenario = new StartingScenario
        {
            id = id,
            startType = startType,
            titleProvider = () => LocHelper.GetLocalizedNewGame(nameKey),
            descriptionProvider = () => LocHelper.GetLocalizedNewGame(bodyKey),
            tagProvider = tagKey != null ? (() => LocHelper.GetLocalizedNewGame(tagKey)) : null,
            tagTone = tone,
            comingSoon = comingSoon,
            skipIntro = skipIntro,
            hidden = hidden
        };

        foreach (string gearKey in gearKeys)
        {
            // Copied to a local so each lambda captures its own key.
            var key = gearKey;
            scenario.startWithProviders.Add(() => LocHelper.GetLocalizedNewGame(key));
        }

        return scenario;
    }
}
