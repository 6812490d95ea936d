using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class ModHelper
{
    public const string MOD_ID_TAG = "MOD_ID_TAG";
    public const string MOD_NAME_TAG = "MOD_NAME_TAG";

    public const string DEBUG_CATEGORY_STORE = "Store";
    public const string DEBUG_CATEGORY_COMMAND = "Command";
    public const string DEBUG_CATEGORY_SPAWN = "Spawn";
    public const string DEBUG_CATEGORY_SPECIAL = "Special";
    public const string DEBUG_CATEGORY_MODDING = "Modding";
    public const string DEBUG_CATEGORY_MARKETING = "Marketing";
    public const string OPTION_SECTION_GAMEPLAY = "gameplay";
    public const string OPTION_SECTION_AUDIO = "audio";
    public const string OPTION_SECTION_DISPLAY = "display";
    public const string OPTION_SECTION_DIALOGUE = "dialogue";
    public const string OPTION_SECTION_KEYBIND = "keybind";

    public static void AddCredit(int amount, bool playSound = true)
    {
        PlayerStore.Instance.ModCash(amount, playSound);
    }

    /// <summary>
    /// Spawns a game item now. Move it with one of the MoveItemTo methods.
    /// </summary>
    public static GameItem SpawnItem(string id)
    {
        return ItemSpawner.Spawn(id);
    }

    /// <summary>
    /// Marks an item as owned by the player (true) or not (false).
    /// </summary>
    public static GameItem SetItemOwnerShip(GameItem item, bool isOwn)
    {
        GeneralHelper.SetItemOwned(item, isOwn);
        return item;
    }

    /// <summary>The item goes onto the front counter.</summary>
    public static void MoveItemToFrontCounter(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.frontInvinvElement, item, -1);
    }

    /// <summary>The item goes onto the back room counter.</summary>
    public static void MoveItemToBackCounter(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.backInvinvElement, item, -1);
    }

    /// <summary>The item goes into the player's inventory.</summary>
    public static void MoveItemToInventory(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.invElement, item, -1);
    }

    /// <summary>The item goes to the trash bin.</summary>
    public static void MoveItemToTrash(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.trashInvElement, item, -1);
    }

    /// <summary>The item goes onto the showcase display.</summary>
    public static void MoveItemToDisplayCase(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.showcaseElement, item, -1);
    }

    /// <summary>The item goes into the afterhours inventory.</summary>
    public static void MoveItemToAfterhours(GameItem item)
    {
        GraphUtils.TryAcceptAll(EmporiumEntry.Instance.afterhourInventory, item, -1);
    }

    /// <summary>The game's current locale.</summary>
    public static Locale GetCurrentLocale()
    {
        return LocalizationSettings.SelectedLocale;
    }


    /// <summary>
    /// Reads a string your mod declared in its localization block. The entry is picked by the
    /// game's current locale, falling back to English, and missing keys
    /// are returned as the key itself so a missing translation is always visible.
    /// </summary>
    public static string GetLocalized(string modId, string key, params object[] args)
    {
        LoadedMod mod = ModLoader.Mods.Find((LoadedMod m) => m.Manifest.ID == modId);

        string value = null;

        if (mod != null)
        {
            Locale culture = LocalizationSettings.SelectedLocale;
            // Without a selected locale, "en" is used, the same code as the fallback table.
            string current = culture != null ? culture.Identifier.Code : "en";

            // Lookup order: the current locale code first, then "en". A key in neither leaves
            // value null.
            if (mod.Localization.TryGetValue(current, out Dictionary<string, string> locale)
                && locale.TryGetValue(key, out string translated))
            {
                value = translated;
            }
            else if (mod.Localization.TryGetValue("en", out Dictionary<string, string> fallback)
                     && fallback.TryGetValue(key, out string english))
            {
                value = english;
            }
        }

        if (value == null)
        {
            // The warning is logged once per "modId:key", so a missing key in a UI refreshed every
            // frame does not spam the log.
            if (warnedLocalizationKeys.Add(modId + ":" + key))
            {
                Debug.LogWarning("[ModHelper] Localization key '" + key + "' not found for mod '" + modId + "' (current locale or en). Returning the key itself.");
            }

            return key;
        }

        // Without args, string.Format is not called, so literal braces in the text come out as
        // written.
        if (args == null || args.Length == 0)
        {
            return value;
        }

        try
        {
            // Example: "Sold {0} items" with args 3 gives "Sold 3 items".
            return string.Format(value, args);
        }
        catch (System.FormatException)
        {
            // A ":format" suffix keeps this warning separate from the missing-key one. The
            // unformatted text is returned.
            if (warnedLocalizationKeys.Add(modId + ":" + key + ":format"))
            {
                Debug.LogWarning("[ModHelper] Localization entry '" + key + "' in mod '" + modId + "' is not a valid format string.");
            }

            return value;
        }
    }

    public static string GetSoundIdentifier(string modId, string soundKey)
    {
        return modId + ":" + soundKey;
    }

    /// <summary>
    /// Plays one of the sounds your mod declared.
    /// </summary>
    public static bool PlaySound(string modId, string soundKey)
    {
        return AudioManager.Instance.Play(GetSoundIdentifier(modId, soundKey));
    }

    public static bool PlaySound2(string modId, string soundKey)
    {
        return AudioManager.Instance.Play2(GetSoundIdentifier(modId, soundKey));
    }

    public static bool PlaySound3(string modId, string soundKey)
    {
        return AudioManager.Instance.Play3(GetSoundIdentifier(modId, soundKey));
    }

    /// <summary>
    /// Tags an item with the mod that created it.
    /// </summary>
    public static void SetSource(GameItem item, string modId, string modName)
    {
        item.ModifyTag(MOD_ID_TAG, (TagState state) => state.SetEnabled(true).SetString(modId), false);
        item.ModifyTag(MOD_NAME_TAG, (TagState state) => state.SetEnabled(true).SetString(modName), false);
    }

    /// <summary>
    /// Marks a customer as spawned by your mod.
    /// </summary>
    public static void SetClientSource(StoreClient client, string modId)
    {
        // A null client is ignored.
        if (client == null) return;
        // A null id is stored as "".
        client.sourceModId = modId ?? "";
    }

    /// <summary>
    /// Adds a button to the debug menu, listed under its mod and its category.
    /// </summary>
    public static void AddDebugFunction(string modId, string category, string name, System.Action action, bool tall = false)
    {
        CustomUIDebugPanel.Add(category, name, action, tall, modId, null);
    }

    /// <summary>
    /// Removes every debug button a mod added.
    /// </summary>
    public static int RemoveDebugFunctions(string modId)
    {
        return CustomUIDebugPanel.Remove(modId);
    }

    /// <summary>
    /// The mod's configuration.
    /// </summary>
    public static ModConfig GetConfig(string modId)
    {
        return ModConfig.For(modId);
    }


    public static string GameOptionId(string modId, string optionId)
    {
        // Option ids carry the mod prefix, so RemoveGameOption can only reach the calling id's own
        // options.
        return modId + ":" + optionId;
    }

    /// <summary>
    /// Custom sections are namespaced like option ids (a mod cannot touch another mod's
    /// section) while the game's own sections keep their bare ids.
    /// </summary>
    static string GameOptionSectionId(string modId, string sectionId)
    {
        // Example: "gameplay" stays "gameplay", while "extras" from mod "mymod" becomes
        // "mymod:extras".
        return GameOptionRegistry.IsVanillaSection(sectionId) ? sectionId : modId + ":" + sectionId;
    }

    /// <summary>
    /// Adds an options section for a mod. label is a callback, so its text can follow the locale.
    /// </summary>
    public static void AddGameOptionSection(string modId, string sectionId, System.Func<string> label)
    {
        GameOptionRegistry.GetOrAddSection(GameOptionSectionId(modId, sectionId), label, modId);
    }
    public static void AddGameOptionToggle(string modId, string sectionId, string optionId,
                                           System.Func<string> label, System.Func<bool> get,
                                           System.Action<bool> set, System.Func<string> tooltip = null)
    {
        GameOptionRegistry.Entry entry = GameOptionRegistry.Toggle(GameOptionId(modId, optionId), label, get, set, tooltip);
        entry.source = modId;
        GameOptionRegistry.Add(GameOptionSectionId(modId, sectionId), entry);
    }

    /// <summary>
    /// The 10-argument version stays for mods built against it.
    /// </summary>
    public static void AddGameOptionSlider(string modId, string sectionId, string optionId,
                                           System.Func<string> label, System.Func<float> get,
                                           System.Action<float> set, float min, float max,
                                           bool wholeNumbers, System.Func<string> tooltip)
    {
        // Forwards with valueText null, so the slider shows its default value text.
        AddGameOptionSlider(modId, sectionId, optionId, label, get, set, min, max, wholeNumbers, tooltip, null);
    }

    public static void AddGameOptionSlider(string modId, string sectionId, string optionId,
                                           System.Func<string> label, System.Func<float> get,
                                           System.Action<float> set, float min = 0f, float max = 1f,
                                           bool wholeNumbers = false, System.Func<string> tooltip = null,
                                           System.Func<float, string> valueText = null)
    {
        GameOptionRegistry.Entry entry = GameOptionRegistry.Slider(GameOptionId(modId, optionId), label, get, set, min, max, wholeNumbers, tooltip, valueText);
        entry.source = modId;
        GameOptionRegistry.Add(GameOptionSectionId(modId, sectionId), entry);
    }

    /// <summary>
    /// The options callback returns displayed strings, get/set work in indices.
    /// </summary>
    public static void AddGameOptionDropdown(string modId, string sectionId, string optionId,
                                             System.Func<string> label, System.Func<System.Collections.Generic.IList<string>> options,
                                             System.Func<int> get, System.Action<int> set,
                                             System.Func<string> tooltip = null)
    {
        GameOptionRegistry.Entry entry = GameOptionRegistry.Dropdown(GameOptionId(modId, optionId), label, options, get, set, tooltip);
        entry.source = modId;
        GameOptionRegistry.Add(GameOptionSectionId(modId, sectionId), entry);
    }

    /// <summary>
    /// A keyboard key rebind in an options section. get/set move between KeyCode.None
    /// (unbound) and a keyboard key.
    /// </summary>
    public static void AddGameOptionKeyBind(string modId, string sectionId, string optionId,
                                            System.Func<string> label, System.Func<KeyCode> get,
                                            System.Action<KeyCode> set, System.Func<string> tooltip = null)
    {
        GameOptionRegistry.Entry entry = GameOptionRegistry.KeyBind(GameOptionId(modId, optionId), label, get, set, tooltip);
        entry.source = modId;
        GameOptionRegistry.Add(GameOptionSectionId(modId, sectionId), entry);
    }

    public static bool RemoveGameOption(string modId, string optionId)
    {
        return GameOptionRegistry.Remove(GameOptionId(modId, optionId));
    }

    /// <summary>
    /// Removes every game option the mod registered.
    /// </summary>
    public static int RemoveGameOptions(string modId)
    {
        return GameOptionRegistry.RemoveBySource(modId);
    }
    public static void RegisterLootTable(string modId, string tableId, params (string itemId, float weight)[] entries)
    {
        LootRegistry.RegisterTable(modId, tableId, entries);
    }

    public static void AddNetworkUpgrade(string modId, string id, int cost, string subtitle,
                                         System.Func<string> title, System.Func<string> description,
                                         System.Action onUnlock, string tab = null, string iconKey = null,
                                         string[] prerequisites = null, int cooldownDays = 0,
                                         System.Func<string> subtitleLabel = null,
                                         System.Func<string> alreadyBought = null,
                                         bool recommended = false)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddNetworkUpgrade needs a mod id and an upgrade id");
            return;
        }

        NetworkUpgrade upgrade = new NetworkUpgrade(id)
        {
            cost = cost,
            subtitle = subtitle ?? "",
            tab = tab ?? "",
            iconKey = iconKey,
            source = modId,
            recommended = recommended,
            state = 1,
            titleProvider = title,
            descriptionProvider = description,
            subtitleProvider = subtitleLabel,
            alreadyBoughtProvider = alreadyBought,
            isRepeatable = cooldownDays > 0,
            cooldownDuration = cooldownDays > 0 ? cooldownDays : 0
        };

        if (prerequisites != null)
        {
            // Prerequisite ids are appended as given, with no check that they exist.
            upgrade.prerequisite.AddRange(prerequisites);
        }

        NetworkUpgrade.RegisterModUpgrade(upgrade, onUnlock);
    }

    /// <summary>Gives a tab of upgrades a label.</summary>
    public static void SetNetworkTabLabel(string tab, System.Func<string> label)
    {
        NetworkUpgrade.RegisterTabLabel(tab, label);
    }

    /// <summary>Takes back every upgrade the mod registered.</summary>
    public static int RemoveNetworkUpgrades(string modId)
    {
        return NetworkUpgrade.RemoveModUpgrades(modId);
    }

    public static bool IsNetworkUpgradeUnlocked(string id)
    {
        // False without a run loaded, whatever the id.
        return PlayerStore.Instance != null && PlayerStore.Instance.networkUpgrade != null && NetworkUpgrade.IsUnlocked(id);
    }

    /// <summary>An upgrade of the player, by id. Null if it does not exist.</summary>
    public static NetworkUpgrade GetNetworkUpgrade(string id)
    {
        // Null without a run or for an empty id.
        if (PlayerStore.Instance == null || PlayerStore.Instance.networkUpgrade == null || string.IsNullOrEmpty(id)) return null;
        return PlayerStore.Instance.networkUpgrade.TryGetValue(id, out NetworkUpgrade u) ? u : null;
    }

    public static void OpenWildNetwork()
    {
        WildNetworkUI.Open(false);
    }

    public static void CloseWildNetwork()
    {
        WildNetworkUI.Close();
    }

    /// <summary>
    /// A starting scenario the player can pick for a new game.
    /// </summary>
    public static void AddStartingScenario(string modId, string id, System.Func<string> title,
                                           System.Func<string> description, System.Func<string>[] startWith,
                                           System.Action onStart, string iconKey = null,
                                           System.Func<string> tag = null,
                                           StartingScenario.TagTone tagTone = StartingScenario.TagTone.Warning,
                                           bool skipIntro = false, bool comingSoon = false)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddStartingScenario needs a mod id and a scenario id");
            return;
        }

        StartingScenario scenario = new StartingScenario
        {
            id = id,
            startType = NewGameData.StartType.MODDED,
            source = modId,
            iconKey = iconKey,
            titleProvider = title,
            descriptionProvider = description,
            tagProvider = tag,
            tagTone = tagTone,
            skipIntro = skipIntro,
            comingSoon = comingSoon,
            onStart = onStart
        };

        if (startWith != null)
        {
            scenario.startWithProviders.AddRange(startWith);
        }

        StartingScenario.Register(scenario);
    }

    /// <summary>Takes back every starting scenario the mod registered.</summary>
    public static int RemoveStartingScenarios(string modId)
    {
        return StartingScenario.RemoveMod(modId);
    }

    /// <summary>The id of the scenario of the current save, or "" without a run.</summary>
    public static string GetStartingScenarioId()
    {
        // Without a run loaded this is "".
        return PlayerStore.Instance == null ? "" : StartingScenario.ResolveId(PlayerStore.Instance.startType, PlayerStore.Instance.startScenarioId);
    }

    public static bool IsStartingScenario(string id)
    {
        // An empty id never matches, so IsStartingScenario("") is false even without a run.
        return !string.IsNullOrEmpty(id) && GetStartingScenarioId() == id;
    }

    /// <summary>Opens the game's New Game specialization page.</summary>
    public static void OpenNewGameSpecialization()
    {
        NewGameSpecializationUI.Open();
    }

    public static void CloseNewGameSpecialization()
    {
        NewGameSpecializationUI.Close();
    }

    /// <summary>
    /// A perk the player may pick for a new game. extraPerkSlots becomes the perk's maxSlot;
    /// incompatiblePerks lists the perk ids it may not be combined with.
    /// </summary>
    public static void AddStartingPerk(string modId, string id, int cost, StartingPerk.StartingPerkType type,
                                       System.Func<string> name, System.Func<string> description,
                                       string iconKey = null, string[] incompatiblePerks = null,
                                       int extraPerkSlots = 0, bool mindEditable = false)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddStartingPerk needs a mod id and a perk id");
            return;
        }

        StartingPerk perk = new StartingPerk()
        {
            id = id,
            cost = cost,
            type = type,
            maxSlot = extraPerkSlots,
            mindEditable = mindEditable,
            source = modId,
            iconKey = iconKey,
            nameProvider = name,
            descriptionProvider = description,
        };

        if (incompatiblePerks != null)
        {
            perk.incompatiblePerks.AddRange(incompatiblePerks);
        }

        StartingPerkList.RegisterModPerk(perk);
    }

    /// <summary>Takes back every starting perk the mod registered.</summary>
    public static int RemoveStartingPerks(string modId)
    {
        return StartingPerkList.RemoveModPerks(modId);
    }

    /// <summary>
    /// False without a run or for an empty id.
    /// </summary>
    public static bool IsStartingPerkActive(string id) { return PlayerStore.Instance != null && PlayerStore.Instance.startingPerks != null && !string.IsNullOrEmpty(id) && StartingPerk.IsPerkActive(id); }
    /// <summary>
    /// Empty list without a run.
    /// </summary>
    public static List<string> GetStartingPerkIds() { var ids = new List<string>(); if (PlayerStore.Instance == null || PlayerStore.Instance.startingPerks == null) return ids; foreach (var p in PlayerStore.Instance.startingPerks) ids.Add(p.id); return ids; }
    public static void OpenNewGamePerks() { NewGamePerksUI.Open(); }

    public static void CloseNewGamePerks() { NewGamePerksUI.Close(); }
    /// <summary>
    /// A difficulty level. configure runs on a clone of the rules of the preset named by
    /// basedOn, so a mod tunes one knob without copying all of them.
    /// </summary>
    public static void AddDifficulty(string modId, string id, int order, System.Func<string> title,
                                     System.Func<string> subtitle, System.Action<DifficultyRules> configure = null,
                                     string basedOn = "normal", System.Func<string>[] notes = null,
                                     string iconKey = null)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddDifficulty needs a mod id and a difficulty id");
            return;
        }

        // An unknown basedOn falls back to Normal rather than failing.
        Difficulty preset = Difficulty.Get(basedOn) ?? Difficulty.Normal;
        Difficulty difficulty = new Difficulty
        {
            id = id,
            order = order,
            source = modId,
            titleProvider = title,
            subtitleProvider = subtitle,
            iconKey = iconKey,
            rules = preset.rules.Clone()
        };

        if (notes != null)
        {
            difficulty.notes.AddRange(notes);
        }

        try
        {
            configure?.Invoke(difficulty.rules);
        }
        catch (System.Exception e)
        {
            // A throwing configure is logged, and the difficulty is still registered with whatever
            // changes were made before the throw.
            Debug.LogError("[ModHelper] AddDifficulty configure of '" + id + "' threw: " + e);
        }

        Difficulty.Register(difficulty);
    }

    /// <summary>
    /// Tunes any difficulty, not only the mod's own. modify receives the difficulty itself.
    /// </summary>
    public static void ModifyDifficulty(string id, System.Action<Difficulty> modify)
    {
        Difficulty difficulty = Difficulty.Get(id);

        if (difficulty == null)
        {
            Debug.LogError("[ModHelper] ModifyDifficulty: no difficulty '" + id + "'");
            return;
        }

        try
        {
            // This runs on the registered difficulty itself, so the change affects every run that
            // uses it.
            modify?.Invoke(difficulty);
        }
        catch (System.Exception e)
        {
            Debug.LogError("[ModHelper] ModifyDifficulty of '" + id + "' threw: " + e);
        }
    }

    /// <summary>
    /// Takes back every difficulty the mod registered.
    /// </summary>
    public static int RemoveDifficulties(string modId)
    {
        return Difficulty.RemoveMod(modId);
    }

    /// <summary>The id of the difficulty the current run is running on.</summary>
    public static string GetDifficultyId()
    {
        return Difficulty.Current.id;
    }

    /// <summary>The rules of the current run's difficulty.</summary>
    public static DifficultyRules GetDifficultyRules()
    {
        return Difficulty.Rules;
    }

    public static bool IsDifficultyAtLeast(string id)
    {
        return Difficulty.Current.IsAtLeast(id);
    }

    /// <summary>
    /// An item the appraiser can put an estimate on. createRandom makes one; getCorrectValue
    /// is the real value the estimate is checked against; isType tells whether an item is of
    /// this kind.
    /// </summary>
    public static void AddAppraisalItem(string modId, string id, string itemId, int unlockRank,
                                        System.Func<GameItem> createRandom, System.Func<GameItem, int> getCorrectValue,
                                        System.Func<GameItem, bool> isType = null, string guideItemId = null,
                                        System.Func<string> displayName = null)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddAppraisalItem needs a mod id and an appraisal item id");
            return;
        }

        AppraisalItemRegistry.Register(new AppraisalItemType
        {
            id = id,
            itemId = itemId,
            unlockRank = unlockRank,
            createRandom = createRandom,
            getCorrectValue = getCorrectValue,
            isType = isType,
            guideItemId = guideItemId,
            displayName = displayName,
            source = modId
        });
    }

    /// <summary>Takes back every appraisal item the mod registered.</summary>
    public static int RemoveAppraisalItems(string modId)
    {
        return AppraisalItemRegistry.RemoveAll(modId);
    }

    /// <summary>The appraiser's current rank, 0 without a run loaded.</summary>
    public static int GetAppraiserRank()
    {
        // Without a run loaded the rank is 0, and AppraisalRankHelper is not consulted.
        return PlayerStore.Instance == null ? 0 : AppraisalRankHelper.GetRank();
    }

    /// <summary>
    /// A location for afterhour trips. onArrive and onLeave run when the player arrives
    /// and leaves; buildPanel builds the location's own panel.
    /// </summary>
    public static DelegateAfterhourLocation AddAfterhourLocation(string modId, string id, System.Func<string> title,
                                                                 System.Action onArrive = null, System.Action onLeave = null,
                                                                 System.Action<CustomUIBuilder> buildPanel = null,
                                                                 string imageKey = null, string backgroundKey = null,
                                                                 string ambienceId = null,
                                                                 System.Func<bool> isDiscovered = null,
                                                                 System.Func<bool> isAvailable = null)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id))
        {
            Debug.LogError("[ModHelper] AddAfterhourLocation needs a mod id and a location id");
            return null;
        }

        DelegateAfterhourLocation location = new DelegateAfterhourLocation
        {
            id = id,
            source = modId,
            title = title,
            imageKey = imageKey,
            backgroundKey = backgroundKey
        };

        location.ambienceId = ambienceId ?? "";
        location.isDiscovered = isDiscovered;
        location.isAvailable = isAvailable;

        location.onArrive = onArrive;
        location.onLeave = onLeave;
        location.buildPanel = buildPanel;

        AfterhourLocation.Register(location);

        return location;
    }

    /// <summary>For when inheriting from the base location class is simpler than lambdas.</summary>
    public static void AddAfterhourLocation(AfterhourLocation location)
    {
        AfterhourLocation.Register(location);
    }

    /// <summary>
    /// Opens one of your mod's paper books.
    /// </summary>
    public static PaperUI OpenPaper(string modId, string bookId)
    {
        return PaperBookRegistry.Open(PaperBookRegistry.FullId(modId, bookId));
    }

    /// <summary>Opens a book by its full id.</summary>
    public static PaperUI OpenPaper(string fullId)
    {
        return PaperBookRegistry.Open(fullId);
    }

    /// <summary>Closes one of your mod's paper books.</summary>
    public static void ClosePaper(string modId, string bookId)
    {
        PaperBookRegistry.Close(PaperBookRegistry.FullId(modId, bookId));
    }

    /// <summary>True if the player has this book open right now.</summary>
    public static bool IsPaperOpen(string modId, string bookId)
    {
        return PaperBookRegistry.IsOpen(PaperBookRegistry.FullId(modId, bookId));
    }

    /// <summary>The open paper of this book, or null.</summary>
    public static PaperUI GetOpenPaper(string modId, string bookId)
    {
        return PaperBookRegistry.GetOpen(PaperBookRegistry.FullId(modId, bookId));
    }

    /// <summary>
    /// A callback for when one of your books opens.
    /// </summary>
    public static void OnPaperOpened(string modId, string bookId, System.Action<PaperUI> callback)
    {
        PaperBookRegistry.OnOpened(PaperBookRegistry.FullId(modId, bookId), callback);
    }

    /// <summary>
    /// A paper book registered from a PaperBookData object.
    /// </summary>
    public static void RegisterPaperBook(string modId, PaperBookData data)
    {
        PaperBookRegistry.Register(modId, data, null);
    }

    /// <summary>
    /// Parses a paper book JSON into the object RegisterPaperBook takes.
    /// </summary>
    public static PaperBookData ParsePaperBook(string json)
    {
        return PaperJson.ParseBook(json, "ModHelper.ParsePaperBook");
    }

    /// <summary>Takes back every paper book the mod registered.</summary>
    public static int RemovePaperBooks(string modId)
    {
        return PaperBookRegistry.RemoveMod(modId);
    }

    /// <summary>The ids of every paper book a mod registered.</summary>
    public static List<string> GetPaperBookIds(string modId)
    {
        List<string> ids = new List<string>();

        foreach (PaperBookRegistry.Entry entry in PaperBookRegistry.OfMod(modId))
        {
            // Entries without data are left out.
            if (entry.data != null)
            {
                ids.Add(entry.bookId);
            }
        }

        return ids;
    }

    /// <summary>
    /// Creates a paper for one of your books with the given background and size.
    /// </summary>
    public static PaperUI CreatePaper(string modId, string bookId, string background, float width = 0f, float height = 0f)
    {
        return PaperUI.Create(PaperBookRegistry.FullId(modId, bookId), background, width, height, modId);
    }

    /// <summary>
    /// A paper item for one of your books.
    /// </summary>
    public static GameItem SpawnPaperItem(string modId, string bookId)
    {
        return PaperBookRegistry.SpawnItem(PaperBookRegistry.FullId(modId, bookId));
    }

    /// <summary>
    /// Takes back every afterhour location the mod registered.
    /// </summary>
    public static int RemoveAfterhourLocations(string modId)
    {
        return AfterhourLocation.RemoveSource(modId);
    }

    public static AfterhourLocation GetAfterhourLocation(string id)
    {
        return AfterhourLocation.Get(id);
    }

    /// <summary>The id of the location the player is at right now, "" when none.</summary>
    public static string GetCurrentAfterhourLocationId()
    {
        // "" when the map manager or the current location is absent.
        return MapUIManager.Instance != null && MapUIManager.Instance.Current != null
            ? MapUIManager.Instance.Current.Id
            : "";
    }

    public static bool IsOutsideStore()
    {
        return MapUIManager.Instance != null && MapUIManager.Instance.IsOutside;
    }

    /// <summary>
    /// Brings the player back from an afterhour location; with askAboutGroundItems false
    /// it returns at once.
    /// </summary>
    public static void ReturnFromAfterhour(bool askAboutGroundItems = true)
    {
        // Without a map manager there is nothing to return from, so the call does nothing.
        if (MapUIManager.Instance == null)
        {
            return;
        }

        if (askAboutGroundItems)
        {
            MapUIManager.Instance.Return();
            return;
        }

        MapUIManager.Instance.ReturnNow();
    }

    /// <summary>
    /// Registers one of the mod's sounds as an afterhour ambience. Register from
    /// OnModAssetsLoaded or later, once the sound is loaded. Returns false if the sound is missing.
    /// </summary>
    public static bool RegisterAfterhourAmbience(string modId, string id, string soundKey)
    {
        LoadedMod mod = ModLoader.Mods.Find((LoadedMod m) => m.Manifest != null && m.Manifest.ID == modId);

        // A missing mod, a missing key and a null clip all give false with the same warning.
        if (mod == null || !mod.Sounds.TryGetValue(soundKey, out AudioClip clip) || clip == null)
        {
            Debug.LogWarning("[ModHelper] RegisterAfterhourAmbience: sound '" + soundKey + "' of mod '" + modId + "' is not loaded (register from OnModAssetsLoaded)");
            return false;
        }

        return RegisterAfterhourAmbience(id, clip);
    }

    /// <summary>
    /// The same, for a clip the mod loads itself.
    /// </summary>
    public static bool RegisterAfterhourAmbience(string id, AudioClip clip)
    {
        // Without the sound player nothing is registered.
        if (StoreSoundPlayer.Instance == null || clip == null)
        {
            return false;
        }

        StoreSoundPlayer.Instance.RegisterAmbient(id, clip);
        return true;
    }

    /// <summary>
    /// How many times the player has visited a location, 0 without a run loaded.
    /// </summary>
    public static int GetAfterhourVisits(string locationId)
    {
        // Without a run loaded this is 0, and the location state is not read.
        return PlayerStore.Instance == null ? 0 : PlayerStore.Instance.GetAfterhourState(locationId).visits;
    }

    public static int GetAfterhourCounter(string locationId, string key, int fallback = 0)
    {
        return PlayerStore.Instance == null ? fallback : PlayerStore.Instance.GetAfterhourState(locationId).GetCounter(key, fallback);
    }

    public static void SetAfterhourCounter(string locationId, string key, int value)
    {
        // Without a run loaded the write is silently dropped.
        if (PlayerStore.Instance != null)
        {
            PlayerStore.Instance.GetAfterhourState(locationId).SetCounter(key, value);
        }
    }

    /// <summary>
    /// An event that can run at a location. canStart, onStart and onEnd are its hooks,
    /// weekdays the days it may happen on, and closesLocation marks an event that closes
    /// the location.
    /// </summary>
    public static AfterhourEventDefinition AddAfterhourEvent(string modId, string id, string locationId,
                                                             System.Func<string> title, int durationDays,
                                                             System.Func<string> description = null,
                                                             IEnumerable<AfterhourEffect> effects = null,
                                                             float dailyChancePercent = 0f,
                                                             AfterhourEventTone? tone = null,
                                                             System.Func<bool> canStart = null,
                                                             System.Action onStart = null,
                                                             System.Action onEnd = null,
                                                             IEnumerable<AfterhourWeekday> weekdays = null,
                                                             bool closesLocation = false)
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(id) || string.IsNullOrEmpty(locationId))
        {
            Debug.LogError("[ModHelper] AddAfterhourEvent needs a mod id, an event id and a location id");
            return null;
        }

        AfterhourEventDefinition definition = new AfterhourEventDefinition
        {
            id = id,
            locationId = locationId,
            source = modId,
            title = title,
            description = description,
            toneOverride = tone,
            durationDays = durationDays,
            dailyChancePercent = dailyChancePercent,
            canStart = canStart,
            onStart = onStart,
            onEnd = onEnd
        };

        if (effects != null)
        {
            // Null effects are skipped.
            foreach (AfterhourEffect effect in effects)
            {
                if (effect != null)
                {
                    definition.effects.Add(effect);
                }
            }
        }

        if (weekdays != null)
        {
            // Each weekday is added through Every, and passing no weekdays adds none.
            foreach (AfterhourWeekday day in weekdays)
            {
                definition.Every(day);
            }
        }

        definition.closesLocation = closesLocation;

        AfterhourEvents.Register(definition);

        return definition;
    }

    /// <summary>
    /// A line of the event info panel, optionally backed by a modifier key and value.
    /// </summary>
    public static AfterhourEffect AfterhourEffect(System.Func<string> text, string modifierKey = null,
                                                  float modifierValue = 0f,
                                                  AfterhourEffectPolarity polarity = AfterhourEffectPolarity.Neutral)
    {
        return new AfterhourEffect(text, modifierKey, modifierValue, polarity);
    }

    /// <summary>Takes back every event the mod registered.</summary>
    public static int RemoveAfterhourEvents(string modId)
    {
        return AfterhourEvents.RemoveSource(modId);
    }

    /// <summary>
    /// Starts an event by id. durationDays 0 keeps the definition's own length.
    /// </summary>
    public static bool StartAfterhourEvent(string eventId, int durationDays = 0)
    {
        return AfterhourEvents.Start(eventId, durationDays);
    }

    /// <summary>Ends a running event early.</summary>
    public static bool EndAfterhourEvent(string eventId)
    {
        return AfterhourEvents.End(eventId);
    }

    public static void EndAllAfterhourEvents(string locationId)
    {
        AfterhourEvents.EndAll(locationId);
    }

    public static bool IsAfterhourEventActive(string eventId)
    {
        return AfterhourEvents.IsActive(eventId);
    }

    public static List<string> GetActiveAfterhourEventIds(string locationId)
    {
        List<string> ids = new List<string>();

        foreach (AfterhourEventDefinition definition in AfterhourEvents.GetActive(locationId))
        {
            ids.Add(definition.id);
        }

        return ids;
    }

    /// <summary>
    /// A modifier value of a location, 0 when the location is unknown.
    /// </summary>
    public static float GetAfterhourModifier(string locationId, string key)
    {
        AfterhourLocation location = AfterhourLocation.Get(locationId);
        // An unknown location reads as 0, never as an exception.
        return location == null ? 0f : location.GetModifier(key);
    }

    /// <summary>Adds one item to a table's pool.</summary>
    public static void AddLootEntry(string modId, string tableId, string itemId, float weight)
    {
        LootRegistry.AddEntry(modId, tableId, itemId, weight);
    }

    public static void RemoveLootEntry(string modId, string tableId, string itemId)
    {
        LootRegistry.RemoveEntry(modId, tableId, itemId);
    }

    /// <summary>Changes an entry's weight.</summary>
    public static void SetLootWeight(string modId, string tableId, string itemId, float weight)
    {
        LootRegistry.SetWeight(modId, tableId, itemId, weight);
    }

    /// <summary>Empties a table.</summary>
    public static void ClearLootTable(string modId, string tableId)
    {
        LootRegistry.ClearTable(modId, tableId);
    }

    /// <summary>A group whose member tables are rolled by weight.</summary>
    public static void RegisterLootGroup(string modId, string groupId, params (string tableId, float weight)[] entries)
    {
        LootRegistry.RegisterGroup(modId, groupId, entries);
    }

    public static void AddLootGroupEntry(string modId, string groupId, string tableId, float weight)
    {
        LootRegistry.AddGroupEntry(modId, groupId, tableId, weight);
    }

    public static void RemoveLootGroupEntry(string modId, string groupId, string tableId)
    {
        LootRegistry.RemoveGroupEntry(modId, groupId, tableId);
    }

    public static void SetLootGroupWeight(string modId, string groupId, string tableId, float weight)
    {
        LootRegistry.SetGroupWeight(modId, groupId, tableId, weight);
    }

    public static void ClearLootGroup(string modId, string groupId)
    {
        LootRegistry.ClearGroup(modId, groupId);
    }

    /// <summary>The entries of a table.</summary>
    public static List<LootEntry> GetLootEntries(string tableId)
    {
        return LootRegistry.GetTableEntries(tableId);
    }

    /// <summary>The member tables of a group.</summary>
    public static List<LootEntry> GetLootGroupEntries(string groupId)
    {
        return LootRegistry.GetGroupEntries(groupId);
    }

    /// <summary>An item id picked by weight.</summary>
    public static string RollLootTable(string tableId)
    {
        return LootRegistry.Roll(tableId);
    }

    /// <summary>
    /// A member table of a group picked by weight; SpawnFromLootGroup spawns an item instead.
    /// </summary>
    public static string RollLootGroup(string groupId)
    {
        return LootRegistry.RollGroup(groupId);
    }

    /// <summary>Spawns an item rolled from a table.</summary>
    public static GameItem SpawnFromLootTable(string tableId)
    {
        return ItemSpawner.SpawnFromTable(tableId);
    }

    /// <summary>Spawns an item rolled from a group.</summary>
    public static GameItem SpawnFromLootGroup(string groupId)
    {
        return ItemSpawner.SpawnFromTableGroup(groupId);
    }

    /// <summary>
    /// Requests a Steam auth ticket for serverIdentity; onTicket receives it.
    /// </summary>
    public static bool RequestSteamAuthTicket(string serverIdentity, System.Action<byte[]> onTicket)
    {
        return ModSteamAuth.Request(serverIdentity, onTicket);
    }

    public static void CancelSteamAuthTicket()
    {
        ModSteamAuth.Cancel();
    }

    /// <summary>
    /// The key of a mod's per-save value, kept in the save itself.
    /// </summary>
    private static string ModDataKey(string modId, string key)
    {
        return modId + ":" + key;
    }


    /// <summary>
    /// warn is true for writes and false for reads, so a mod polling without a run loaded does not
    /// flood the log.
    /// </summary>
    private static Dictionary<string, string> ModDataStore(bool warn)
    {
        Dictionary<string, string> store = PlayerStore.HasInstance ? PlayerStore.Instance.ModData() : null;

        if (store == null && warn)
        {
            Debug.LogWarning("[ModHelper] Mod data is only available while a run is loaded");
        }

        return store;
    }

    /// <summary>Writes a value into the current save. Does nothing without a run.</summary>
    public static void SetModData(string modId, string key, string value)
    {
        var store = ModDataStore(warn: true);

        if (store == null)
        {
            return;
        }

        // A null value is stored as "". HasModData is then true, and GetModData returns "" rather
        // than the fallback.
        store[ModDataKey(modId, key)] = value ?? "";
    }

    /// <summary>Reads a value of this mod from the current save.</summary>
    public static string GetModData(string modId, string key, string fallback = null)
    {
        var store = ModDataStore(warn: false);

        return store != null && store.TryGetValue(ModDataKey(modId, key), out string value) ? value : fallback;
    }

    /// <summary>True if the mod saved this value in the current save.</summary>
    public static bool HasModData(string modId, string key)
    {
        var store = ModDataStore(warn: false);

        return store != null && store.ContainsKey(ModDataKey(modId, key));
    }

    /// <summary>Deletes one value from the current save. True if there was one.</summary>
    public static bool RemoveModData(string modId, string key)
    {
        var store = ModDataStore(warn: true);

        return store != null && store.Remove(ModDataKey(modId, key));
    }

    /// <summary>Every key the mod maintains in the current save, without the mod prefix.</summary>
    public static List<string> GetModDataKeys(string modId)
    {
        var store = ModDataStore(warn: false);

        if (store == null)
        {
            return new List<string>();
        }

        string prefix = modId + ":";

        // The prefix is stripped, so "mymod:coins" is returned as "coins".
        return store.Keys.Where(key => key.StartsWith(prefix)).Select(key => key.Substring(prefix.Length)).ToList();
    }

    /// <summary>Deletes everything the mod wrote to the current save. Returns how many values were removed.</summary>
    public static int ClearModData(string modId)
    {
        var store = ModDataStore(warn: true);

        if (store == null)
        {
            return 0;
        }

        string prefix = modId + ":";
        // The keys are copied before removal, since removing from the dictionary while enumerating
        // its keys would throw.
        List<string> keys = store.Keys.Where(key => key.StartsWith(prefix)).ToList();

        foreach (string key in keys)
        {
            store.Remove(key);
        }

        return keys.Count;
    }

    public static void SetModDataInt(string modId, string key, int value)
    {
        // Invariant culture keeps the saved text the same whatever the player's locale.
        SetModData(modId, key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public static int GetModDataInt(string modId, string key, int fallback = 0)
    {
        string value = GetModData(modId, key);

        return value != null && int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int result) ? result : fallback;
    }

    public static void SetModDataFloat(string modId, string key, float value)
    {
        // "R" round-trips the float exactly, and invariant culture writes "1.5", never "1,5". The
        // value then parses back on any machine.
        SetModData(modId, key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
    }

    public static float GetModDataFloat(string modId, string key, float fallback = 0f)
    {
        string value = GetModData(modId, key);

        // A value that does not parse, or is missing, gives the fallback rather than throwing.
        return value != null && float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float result) ? result : fallback;
    }

    public static void SetModDataBool(string modId, string key, bool value)
    {
        // Written as "true" or "false", which bool.TryParse reads back case-insensitively.
        SetModData(modId, key, value ? "true" : "false");
    }

    public static bool GetModDataBool(string modId, string key, bool fallback = false)
    {
        string value = GetModData(modId, key);

        return value != null && bool.TryParse(value, out bool result) ? result : fallback;
    }

    /// <summary>
    /// Starts a coroutine on the mod loader for the mod. It is stopped when the mod's
    /// background work is stopped. Only the mod's own code may call it.
    /// </summary>
    public static Coroutine StartCoroutine(string modId, System.Collections.IEnumerator routine)
    {
        // Checked first, so a foreign mod learns nothing even from a null routine.
        RequireCaller(modId, "start a coroutine for");

        if (routine == null)
        {
            throw new System.ArgumentNullException(nameof(routine));
        }

        return StartCoroutineInternal(modId, routine);
    }

    public static void StopCoroutine(string modId, Coroutine coroutine)
    {
        RequireCaller(modId, "stop a coroutine for");

        // Stopping a null handle, or stopping without a loader, does nothing.
        if (coroutine == null || ModLoader.Instance == null)
        {
            return;
        }

        ModLoader.Instance.StopCoroutine(coroutine);
        Untrack(modId, coroutine);
    }

    /// <summary>Stops everything the mod started with StartCoroutine or Delay.</summary>
    public static void StopAllCoroutines(string modId)
    {
        RequireCaller(modId, "stop the coroutines of");
        StopModCoroutines(modId);
    }

    /// <summary>
    /// Runs action after seconds of real time, on the mod loader.
    /// </summary>
    public static Coroutine Delay(string modId, float seconds, System.Action action)
    {
        RequireCaller(modId, "schedule a delayed action for");

        if (action == null)
        {
            throw new System.ArgumentNullException(nameof(action));
        }

        return StartCoroutineInternal(modId, DelayRoutine(seconds, action));
    }

    /// <summary>
    /// Runs work on a worker thread. work is handed a cancellation token that fires when
    /// the mod's background work is stopped; onFinished, when given, then runs on the main
    /// thread unless the token was cancelled. Returns false when the mod is not running.
    /// </summary>
    public static bool RunInBackground(string modId, System.Action<System.Threading.CancellationToken> work, System.Action onFinished = null)
    {
        RequireCaller(modId, "start background work for");

        if (work == null)
        {
            throw new System.ArgumentNullException(nameof(work));
        }

        // A disabled or unknown mod gets false and its work is not started.
        if (!IsModRunning(modId))
        {
            return false;
        }

        // All background work of one mod shares this token, so stopping the mod cancels every task
        // it started.
        var token = CancellationFor(modId);

        // The token is also passed to Task.Run. If the mod is stopped before the task starts, the
        // work never runs.
        System.Threading.Tasks.Task.Run(() =>
        {
            try
            {
                work(token);
            }
            catch (System.OperationCanceledException)
            {
                return;
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError($"[{modId}] background work threw: {e.Message}\n{e}");
                return;
            }

            // onFinished is queued only if the token was not cancelled. DrainMainThread checks
            // again that the mod is still running before calling it.
            if (onFinished != null && !token.IsCancellationRequested)
            {
                mainThreadQueue.Enqueue((modId, onFinished));
            }
        }, token);

        return true;
    }

    /// <summary>
    /// Queues an action to run on the main thread, if the mod is still running then.
    /// </summary>
    public static void RunOnMainThread(string modId, System.Action action)
    {
        // This does not check the caller, but the callback still only runs while the mod is
        // enabled.
        if (string.IsNullOrEmpty(modId) || action == null)
        {
            throw new System.ArgumentException("modId or action is empty");
        }

        mainThreadQueue.Enqueue((modId, action));
    }

    // Callbacks queued by other threads run here, on the main thread. A callback whose
    // mod stopped in the meantime is dropped, not run.
    internal static void DrainMainThread()
    {
        // At most 256 callbacks run per call, so a flood from worker threads cannot stall one
        // frame. Whatever is left stays queued for the next call.
        int remaining = 256;

        while (remaining-- > 0 && mainThreadQueue.TryDequeue(out var item))
        {
            // The mod's running state is checked when the callback is dequeued, not when it was
            // queued. A mod disabled in between has its callback dropped.
            if (!IsModRunning(item.modId))
            {
                continue;
            }

            try
            {
                item.action();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError($"[{item.modId}] main-thread callback threw: {e.Message}\n{e}");
            }
        }
    }

    // Stops a mod's background work and coroutines.
    internal static void StopBackgroundWork(string modId)
    {
        StopModCoroutines(modId);

        lock (modCancellation)
        {
            if (modCancellation.TryGetValue(modId, out var source))
            {
                try
                {
                    // Cancel runs the token's registered callbacks, and one of them may throw. The
                    // exception is ignored so the source is still removed below.
                    source.Cancel();
                }
                catch
                {
                }

                // Removing the source means a later RunInBackground for the same mod gets a fresh,
                // uncancelled token.
                modCancellation.Remove(modId);
            }
        }
    }

    private static Coroutine StartCoroutineInternal(string modId, System.Collections.IEnumerator routine)
    {
        // Returns null instead of starting anything when the loader is missing or the mod is
        // disabled.
        if (ModLoader.Instance == null || !IsModRunning(modId))
        {
            return null;
        }

        // The handle is declared before StartCoroutine so the end callback can capture it. The
        // callback reads it when the routine ends, after the assignment.
        Coroutine handle = null;

        // Guarded so an exception inside the routine cannot escape into Unity's loop.
        handle = ModLoader.Instance.StartCoroutine(Guarded(modId, routine, () => Untrack(modId, handle)));

        lock (modCoroutines)
        {
            if (!modCoroutines.TryGetValue(modId, out var list))
            {
                modCoroutines[modId] = list = new List<Coroutine>();
            }

            list.Add(handle);
        }

        return handle;
    }

    private static void StopModCoroutines(string modId)
    {
        List<Coroutine> list;

        lock (modCoroutines)
        {
            if (!modCoroutines.TryGetValue(modId, out list))
            {
                return;
            }

            // The mod's entry is taken out under the lock, and the handles are stopped after it is
            // released.
            modCoroutines.Remove(modId);
        }

        if (ModLoader.Instance == null)
        {
            return;
        }

        foreach (Coroutine c in list)
        {
            if (c != null)
            {
                ModLoader.Instance.StopCoroutine(c);
            }
        }
    }

    private static void Untrack(string modId, Coroutine coroutine)
    {
        lock (modCoroutines)
        {
            if (modCoroutines.TryGetValue(modId, out var list))
            {
                list.Remove(coroutine);
            }
        }
    }

    private static System.Threading.CancellationToken CancellationFor(string modId)
    {
        lock (modCancellation)
        {
            if (!modCancellation.TryGetValue(modId, out var source))
            {
                modCancellation[modId] = source = new System.Threading.CancellationTokenSource();
            }

            return source.Token;
        }
    }

    private static System.Collections.IEnumerator Guarded(string modId, System.Collections.IEnumerator routine, System.Action onEnd)
    {
        // C# forbids yield return inside a try that has a catch. MoveNext is therefore wrapped
        // alone, and the yield sits outside it.
        try
        {
            while (true)
            {
                object current;

                try
                {
                    if (!routine.MoveNext())
                    {
                        break;
                    }

                    current = routine.Current;
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError($"[{modId}] coroutine threw: {e.Message}\n{e}");
                    break;
                }

                yield return current;
            }
        }
        finally
        {
            // The handle is untracked both when the routine finishes and when it throws.
            onEnd?.Invoke();
        }
    }

    private static System.Collections.IEnumerator DelayRoutine(float seconds, System.Action action)
    {
        // Negative delays count as zero. Real time keeps the delay independent of Time.timeScale.
        yield return new UnityEngine.WaitForSecondsRealtime(UnityEngine.Mathf.Max(0f, seconds));
        action();
    }

    /// <summary>
    /// Publishes a service other mods can reach under key. null takes the service away.
    /// Only the mod's own code may do it, never another mod or the console.
    /// </summary>
    public static void Expose(string modId, string key, object service)
    {
        RequireCaller(modId, "expose a service as");

        if (string.IsNullOrEmpty(key))
        {
            throw new System.ArgumentException("key is empty");
        }

        // The key is namespaced, so two mods can expose the same key without clashing.
        string full = modId + ":" + key;

        lock (exposedServices)
        {
            // A null service removes the key, and a non-null service replaces whatever was there.
            if (service == null)
            {
                exposedServices.Remove(full);
            }
            else
            {
                exposedServices[full] = service;
            }
        }
    }

    /// <summary>
    /// A mod's exposed service, or null when it is not there, has another type, or its
    /// provider declares capabilities the calling mod's manifest does not: a service carries
    /// its provider's capabilities.
    /// </summary>
    public static T Lookup<T>(string modId, string key) where T : class
    {
        if (string.IsNullOrEmpty(modId) || string.IsNullOrEmpty(key))
        {
            return null;
        }

        object service;

        lock (exposedServices)
        {
            if (!exposedServices.TryGetValue(modId + ":" + key, out service))
            {
                return null;
            }
        }

        string caller = ModLoader.CallingModId();

        // A capability check applies only to a call from another mod. Code of no mod, or of the
        // provider itself, gets the service unchecked.
        if (caller != null && caller != modId)
        {
            LoadedMod provider = ModLoader.Mods.Find(m => m.Manifest.ID == modId);
            LoadedMod consumer = ModLoader.Mods.Find(m => m.Manifest.ID == caller);

            // If either mod is not found among the loaded mods, the service is returned without a
            // check.
            if (provider != null && consumer != null)
            {
                // Example: a provider declares [files, network] and the caller declares [files].
                // The missing list is [network], so the lookup returns null.
                List<string> missing = provider.Manifest.Capabilities.Where(c => !consumer.Manifest.Capabilities.Contains(c)).ToList();

                if (missing.Count > 0)
                {
                    // The warning is logged once per caller, provider and key, not on every
                    // lookup.
                    if (lookupRefusals.Add(caller + "|" + modId + ":" + key))
                    {
                        UnityEngine.Debug.LogWarning($"[ModHelper] '{caller}' may not use the service '{key}' of '{modId}': the provider declares {string.Join(", ", missing)} and the caller does not. A service carries its provider's capabilities; declare the same ones or ask the provider for a capability-free one.");
                    }

                    return null;
                }
            }
        }

        // A service of another type returns null rather than throwing.
        return service as T;
    }

    public static bool IsModRunning(string modId)
    {
        LoadedMod mod = ModLoader.Mods.Find(m => m.Manifest.ID == modId);

        // A mod that is loaded but disabled counts as not running.
        return mod != null && mod.IsEnabled;
    }

    /// <summary>
    /// Subscribes to a channel. The handler gets the sender's id and the payload, and is
    /// called synchronously by SendMessage on the sender's thread.
    /// </summary>
    public static void OnMessage(string listenerModId, string channel, System.Action<string, object> handler)
    {
        RequireCaller(listenerModId, "subscribe for");

        if (string.IsNullOrEmpty(channel) || handler == null)
        {
            throw new System.ArgumentException("channel or handler is empty");
        }

        lock (messageHandlers)
        {
            if (!messageHandlers.TryGetValue(channel, out var list))
            {
                messageHandlers[channel] = list = new List<(string, System.Action<string, object>)>();
            }

            // Duplicates are not checked, so the same handler added twice is called twice per
            // message.
            list.Add((listenerModId, handler));
        }
    }

    /// <summary>
    /// Unsubscribes listenerModId from a channel: its handler passed in, or all of its
    /// handlers on the channel when handler is left null.
    /// </summary>
    public static void OffMessage(string listenerModId, string channel, System.Action<string, object> handler = null)
    {
        RequireCaller(listenerModId, "unsubscribe for");

        lock (messageHandlers)
        {
            if (string.IsNullOrEmpty(channel) || !messageHandlers.TryGetValue(channel, out var list))
            {
                return;
            }

            // Handlers are compared by delegate equality. A null handler removes every handler of
            // the listener on this channel.
            list.RemoveAll(entry => entry.mod == listenerModId && (handler == null || entry.handler == handler));
        }
    }

    /// <summary>
    /// Sends payload to every handler subscribed on channel in senderModId's namespace.
    /// A handler that throws is logged and does not hold up the others. Returns how many
    /// handlers were called. Only the sender's own code may send on its channels.
    /// </summary>
    public static int SendMessage(string senderModId, string channel, object payload)
    {
        RequireCaller(senderModId, "send on a channel of");

        if (string.IsNullOrEmpty(channel))
        {
            throw new System.ArgumentException("channel is empty");
        }

        List<(string mod, System.Action<string, object> handler)> snapshot;

        lock (messageHandlers)
        {
            // Handlers are looked up under "senderModId:channel", while OnMessage files them under
            // the channel string exactly as given. A listener must therefore subscribe with the
            // sender's full name, for example "shopmod:restock", to be reached by
            // SendMessage("shopmod", "restock", ...).
            if (!messageHandlers.TryGetValue(senderModId + ":" + channel, out var list))
            {
                return 0;
            }

            // The list is copied and the lock is released before any handler runs. A handler can
            // then subscribe or unsubscribe on this channel without changing the list being
            // iterated, and a slow handler does not block other threads that subscribe.
            snapshot = list.ToList();
        }

        foreach (var (mod, handler) in snapshot)
        {
            try
            {
                handler(senderModId, payload);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError($"[{mod}] message handler on '{senderModId}:{channel}' threw: {e.Message}\n{e}");
            }
        }

        // This counts every handler that was called, including those that threw.
        return snapshot.Count;
    }

    // Services and message handlers go with the mod, so a reloaded mod does not inherit
    // state that belonged to its old copy.
    internal static void ForgetModServices(string modId)
    {
        lock (exposedServices)
        {
            // The keys are listed first because removing from a dictionary while enumerating it
            // throws. The ordinal prefix means "mod:" does not match "Mod:".
            foreach (string key in exposedServices.Keys.Where(k => k.StartsWith(modId + ":", System.StringComparison.Ordinal)).ToList())
            {
                exposedServices.Remove(key);
            }
        }

        lock (messageHandlers)
        {
            foreach (var list in messageHandlers.Values)
            {
                // Only the mod's own subscriptions are removed. Channels stay, even when they end
                // up empty.
                list.RemoveAll(entry => entry.mod == modId);
            }
        }
    }

    // Whatever mod id a call names, the caller is the mod whose assembly is actually running.
    private static void RequireCaller(string modId, string action)
    {
        if (string.IsNullOrEmpty(modId))
        {
            throw new System.ArgumentException("modId is empty");
        }

        // The mod id named in the call is not trusted. The caller is taken from the assembly that
        // is actually running.
        string caller = ModLoader.CallingModId();

        // Code that belongs to no mod, such as the console, may act only for an id that matches no
        // loaded mod. For an installed mod's id it is refused.
        if (caller == null)
        {
            if (!ModLoader.Mods.Any(m => m.Manifest.ID == modId))
            {
                return;
            }

            throw new System.UnauthorizedAccessException($"Cannot {action} '{modId}' from code that belongs to no mod");
        }

        if (caller != modId)
        {
            throw new System.UnauthorizedAccessException($"Mod '{caller}' cannot {action} '{modId}'");
        }
    }

    /// <summary>The folder of a loaded mod, null when it is not there. Lets a mod find files next to its own assembly.</summary>
    public static string GetModFolder(string modId)
    {
        return ModLoader.Mods.Find(m => m.Manifest.ID == modId)?.FolderPath;
    }

    /// <summary>
    /// The folder a mod keeps its own data in, under Application.persistentDataPath,
    /// created on first use.
    /// </summary>
    public static string GetModDataFolder(string modId)
    {
        string folder = System.IO.Path.Combine(Application.persistentDataPath, "ModData", SafeFolderName(modId));
        // CreateDirectory does nothing when the folder exists, so this call is cheap on repeated
        // use.
        System.IO.Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>True if a file exists in a loaded mod's own folder, at a relative path like "data/items.txt".</summary>
    public static bool ModFileExists(string modId, string relativePath)
    {
        // Unlike the Read methods, an unknown mod or a bad path returns false here instead of
        // throwing.
        string path = ResolveInside(GetModFolder(modId), relativePath);
        return path != null && System.IO.File.Exists(path);
    }

    /// <summary>Reads a file from a loaded mod's own folder. The path must stay inside that folder.</summary>
    public static byte[] ReadModFileBytes(string modId, string relativePath)
    {
        // This throws for an unknown mod or a path outside the folder. A missing file inside it
        // returns null.
        string path = RequireInside(GetModFolder(modId), relativePath, modId);
        // A missing file gives null, not an exception.
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
    }

    /// <summary>Reads a text file from a loaded mod's own folder. The path must stay inside that folder.</summary>
    public static string ReadModFileText(string modId, string relativePath)
    {
        string path = RequireInside(GetModFolder(modId), relativePath, modId);
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
    }

    /// <summary>Loads an asset bundle from a loaded mod's own folder. null when the file is missing.</summary>
    public static AssetBundle LoadModAssetBundle(string modId, string relativePath)
    {
        string path = RequireInside(GetModFolder(modId), relativePath, modId);
        // A missing file gives null, and the bundle is not loaded.
        return System.IO.File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
    }

    /// <summary>True if a file exists in the mod's own data folder. The path must stay inside it.</summary>
    public static bool ModDataFileExists(string modId, string relativePath)
    {
        string path = ResolveInside(GetModDataFolder(modId), relativePath);
        return path != null && System.IO.File.Exists(path);
    }

    /// <summary>Reads a file from the mod's own data folder. The path must stay inside it.</summary>
    public static byte[] ReadModDataFileBytes(string modId, string relativePath)
    {
        string path = RequireInside(GetModDataFolder(modId), relativePath, modId);
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllBytes(path) : null;
    }

    /// <summary>Reads a text file from the mod's own data folder. The path must stay inside it.</summary>
    public static string ReadModDataFileText(string modId, string relativePath)
    {
        string path = RequireInside(GetModDataFolder(modId), relativePath, modId);
        return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : null;
    }

    /// <summary>
    /// Writes a file into the mod's own data folder, creating the folders the path needs.
    /// A mod may write into its own data folder, never into another mod's.
    /// </summary>
    public static void WriteModDataFileBytes(string modId, string relativePath, byte[] bytes)
    {
        // The ownership check runs before the path is resolved. A refused caller fails with
        // UnauthorizedAccessException even for a valid path.
        RequireOwnDataFolder(modId);
        string path = RequireInside(GetModDataFolder(modId), relativePath, modId);
        // The parent folders of a nested path such as "saves/slot1.txt" are created first.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        // Null bytes write an empty file, and an existing file is overwritten.
        System.IO.File.WriteAllBytes(path, bytes ?? new byte[0]);
    }

    /// <summary>
    /// Writes a text file into the mod's own data folder, creating the folders the path
    /// needs. A mod may write into its own data folder, never into another mod's.
    /// </summary>
    public static void WriteModDataFileText(string modId, string relativePath, string text)
    {
        RequireOwnDataFolder(modId);
        string path = RequireInside(GetModDataFolder(modId), relativePath, modId);
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        // Null text writes an empty file.
        System.IO.File.WriteAllText(path, text ?? "");
    }

    /// <summary>Deletes a file from the mod's own data folder. Returns false if it was not there. The path must stay inside the folder.</summary>
    public static bool DeleteModDataFile(string modId, string relativePath)
    {
        RequireOwnDataFolder(modId);
        string path = RequireInside(GetModDataFolder(modId), relativePath, modId);

        if (!System.IO.File.Exists(path))
        {
            return false;
        }

        System.IO.File.Delete(path);
        return true;
    }

    /// <summary>Every file relative to the mod's own data folder, sorted, for migrations that move files across versions.</summary>
    public static List<string> ListModDataFiles(string modId)
    {
        string root = GetModDataFolder(modId);
        // The same trailing separator as in ResolveInside is used, so Substring removes exactly
        // the root. Example: ".../ModData/mymod/saves/a.txt" becomes "saves/a.txt".
        string fullRoot = System.IO.Path.GetFullPath(root).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;

        // Ordinal sorting and forward slashes make the list the same on every platform.
        return System.IO.Directory.GetFiles(root, "*", System.IO.SearchOption.AllDirectories)
            .Select(p => System.IO.Path.GetFullPath(p).Substring(fullRoot.Length).Replace('\\', '/'))
            .OrderBy(p => p, System.StringComparer.Ordinal)
            .ToList();
    }

    /// <summary>
    /// The data folder name of a mod id: characters a file name may not carry, and dots,
    /// become underscores, so no id can reach outside its folder.
    /// </summary>
    private static string SafeFolderName(string modId)
    {
        char[] invalid = System.IO.Path.GetInvalidFileNameChars();
        char[] chars = (modId ?? "").ToCharArray();

        for (int i = 0; i < chars.Length; i++)
        {
            // Dots are replaced as well as invalid file-name characters. This means ids "." and
            // ".." cannot name the parent or the current folder.
            if (System.Array.IndexOf(invalid, chars[i]) >= 0 || chars[i] == '.')
            {
                chars[i] = '_';
            }
        }

        // The result is trimmed, so an id made only of spaces becomes empty and then "_".
        // Examples: "my.mod" becomes "my_mod", "a/b" becomes "a_b", and null or "" becomes "_".
        string folder = new string(chars).Trim();

        return folder.Length > 0 ? folder : "_";
    }

    // Writes and deletes go only to the calling mod's own data folder; an installed
    // mod's data folder is read-only to others.
    private static void RequireOwnDataFolder(string modId)
    {
        string caller = ModLoader.CallingModId();
        string folder = SafeFolderName(modId);
        bool known = ModLoader.Mods.Any(m => string.Equals(SafeFolderName(m.Manifest.ID), folder, System.StringComparison.OrdinalIgnoreCase));

        if (caller == null)
        {
            if (!known)
            {
                return;
            }

            throw new System.UnauthorizedAccessException($"Cannot write or delete in the data folder of '{modId}' from code that belongs to no mod: an installed mod's data folder is read-only to others");
        }

        // Two ways to pass: the caller names itself and owns its folder, or the caller's id maps
        // to the same folder name and the caller owns it. For example, caller "my_mod" may write
        // for "my.mod", because both map to "my_mod".
        if ((caller == modId && OwnsDataFolder(modId)) || (string.Equals(SafeFolderName(modId), SafeFolderName(caller), System.StringComparison.OrdinalIgnoreCase) && OwnsDataFolder(caller)))
        {
            return;
        }

        // An id that maps to no loaded mod's folder has no owner, so any caller may write there.
        if (!known)
        {
            return;
        }

        throw new System.UnauthorizedAccessException($"'{caller}' cannot write or delete in the data folder of '{modId}': another mod's data folder is read-only");
    }

    // When several loaded ids map to this folder, the owner is the one id that equals
    // the folder name itself.
    private static bool OwnsDataFolder(string modId)
    {
        string folder = SafeFolderName(modId);

        // Folder names are compared case-insensitively, so "My.Mod" ("My_Mod") and "my_mod" both
        // claim the folder "my_mod".
        var claimants = ModLoader.Mods.Select(m => m.Manifest.ID)
            .Where(id => string.Equals(SafeFolderName(id), folder, System.StringComparison.OrdinalIgnoreCase))
            .Distinct().ToList();

        if (claimants.Count <= 1)
        {
            return true;
        }

        // Among several claimants, only an id that is already a valid folder name counts as the
        // owner. In the example above "my_mod" owns the folder and "My.Mod" does not. With two or
        // more such ids, none of them owns it.
        var owners = claimants.Where(id => SafeFolderName(id) == id).ToList();

        return owners.Count == 1 && owners[0] == modId;
    }

    private static string RequireInside(string root, string relativePath, string modId)
    {
        // A null root means GetModFolder found no loaded mod with this id.
        if (root == null)
        {
            throw new System.ArgumentException($"Unknown mod '{modId}'");
        }

        string path = ResolveInside(root, relativePath);

        if (path == null)
        {
            throw new System.ArgumentException($"'{relativePath}' is not a relative path inside the folder of '{modId}'");
        }

        return path;
    }

    // An absolute path or one that climbs out of the folder resolves to null, so a mod
    // cannot be used to read a file outside the folders it owns.
    private static string ResolveInside(string root, string relativePath)
    {
        // Rooted paths are refused outright. Path.Combine would otherwise discard the root and
        // return the absolute path unchanged.
        if (root == null || string.IsNullOrEmpty(relativePath) || System.IO.Path.IsPathRooted(relativePath))
        {
            return null;
        }

        // A trailing separator is appended before the prefix test. Without it, root ".../ModA"
        // would accept ".../ModAB/x". The test is case-insensitive.
        string fullRoot = System.IO.Path.GetFullPath(root).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar;
        // GetFullPath collapses ".." segments, so "data/../../other/x" resolves outside the root
        // and fails the prefix test below.
        string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(fullRoot, relativePath));

        return full.StartsWith(fullRoot, System.StringComparison.OrdinalIgnoreCase) ? full : null;
    }

    // Keys already warned about, so a missing key logs a single time instead of every call.
    private static readonly HashSet<string> warnedLocalizationKeys = new HashSet<string>();

    // StartCoroutine and Delay run on ModLoader.Instance. The handles are kept per mod,
    // so StopAllCoroutines and StopBackgroundWork can stop them.
    private static readonly Dictionary<string, List<Coroutine>> modCoroutines = new Dictionary<string, List<Coroutine>>();

    // RunInBackground: one token per mod, fired when the mod stops (StopBackgroundWork).
    private static readonly Dictionary<string, System.Threading.CancellationTokenSource> modCancellation = new Dictionary<string, System.Threading.CancellationTokenSource>();

    private static readonly System.Collections.Concurrent.ConcurrentQueue<(string modId, System.Action action)> mainThreadQueue = new System.Collections.Concurrent.ConcurrentQueue<(string, System.Action)>();

    // The mod API's inter-mod layer. exposedServices keys are "modId:serviceKey";
    // messageHandlers keep the listening mod alongside each handler, so a listener's
    // handlers go when its mod is taken down.
    private static readonly Dictionary<string, object> exposedServices = new Dictionary<string, object>();

    private static readonly Dictionary<string, List<(string mod, System.Action<string, object> handler)>> messageHandlers = new Dictionary<string, List<(string, System.Action<string, object>)>>();

    // Cross-mod lookups refused because the provider's capabilities are not declared by
    // the caller, reported once per caller-provider-key.
    private static readonly HashSet<string> lookupRefusals = new HashSet<string>();
}
