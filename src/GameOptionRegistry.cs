/*
 * Holds a static, ordered list of option sections, each holding entries that pair a localized
 * label with getter and setter delegates for a toggle, slider, dropdown or key bind. Sections are
 * created on demand by id, and entries are added, looked up and removed by option id across all
 * sections. Mods can remove everything they tagged with a source string. EnsureVanilla fills the
 * game's own sections once, binding each entry to a field of EmporiumOption.Instance. The display
 * section also gets delegates that read the pending fullscreen choice and the monitor shape to
 * lock or replace the resolution dropdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameOptionRegistry
{
    // Placement sections for vanilla options.
    public const string SECTION_GAMEPLAY = "gameplay";
    public const string SECTION_AUDIO = "audio";
    public const string SECTION_DISPLAY = "display";
    public const string SECTION_DIALOGUE = "dialogue";
    public const string SECTION_KEYBIND = "keybind";

    // Option ids referenced from code outside the tab builder.
    public const string OPTION_RESOLUTION = "resolution";
    public const string OPTION_FULLSCREEN = "fullscreen";

    public enum Kind { Toggle, Slider, Dropdown, KeyBind }

    /// <summary>
    /// Kept in insertion order, and both FindSection and Find return the first match in that order;
    /// it is shared, mutable state with no locking.
    /// </summary>
    public static readonly List<Section> Sections = new List<Section>();

    /// <summary>
    /// Only the delegates for the entry's kind are filled by the builders below; the others stay
    /// null.
    /// </summary>
    public class Entry
    {
        public string id;
        /// <summary>
        /// Compared by RemoveBySource; entries added through Add or the builders keep whatever the
        /// caller set, and the game's own entries leave it null.
        /// </summary>
        public string source;
        public Kind kind;
        /// <summary>
        /// Labels and tooltips are functions rather than strings, so the text is produced each time
        /// it is asked for, not fixed at registration.
        /// </summary>
        public Func<string> label;
        public Func<string> tooltip;
        // Toggle
        public Func<bool> getBool;
        public Action<bool> setBool;
        // Slider
        public Func<float> getFloat;
        public Action<float> setFloat;
        public float min;
        /// <summary>
        /// Defaults give a 0 to 1 range when a slider is built without bounds.
        /// </summary>
        public float max = 1f;
        public bool wholeNumbers;
        public Func<float, string> valueText;
        // Dropdown
        public Func<int> getIndex;
        public Action<int> setIndex;
        public Func<IList<string>> options;
        // KeyBind
        public Func<KeyCode> getKey;
        public Action<KeyCode> setKey;
        // Evaluated against the pending values
        public Func<IPendingValues, bool> interactable;
        public Func<IPendingValues, DropdownOverride> overrideOptions;
    }

    // A dropdown drawn from values that are not stored settings. index and
    // apply are left out when the dropdown stays read only.
    public class DropdownOverride
    {
        /// <summary>
        /// Stands in for the entry's own option list when an override is returned.
        /// </summary>
        public IList<string> options;
        public int index;
        public Action<int> apply;
    }

    public class Section
    {
        public string id;
        public string source;
        public Func<string> label;
        /// <summary>
        /// Shown only when noteVisible, given the pending values, returns true.
        /// </summary>
        public Func<string> note;
        public Func<IPendingValues, bool> noteVisible;
        public readonly List<Entry> entries = new List<Entry>();
    }

    // The tab shows bound values that apply after confirming, not the live
    // ones.
    public interface IPendingValues
    {
        bool GetBool(string optionId);
        float GetFloat(string optionId);
        int GetIndex(string optionId);
        KeyCode GetKey(string optionId);
    }

    public static bool IsVanillaSection(string sectionId)
    {
        // Exact string comparison against the five constants above; null or any other id gives
        // false.
        return sectionId == SECTION_GAMEPLAY || sectionId == SECTION_AUDIO
            || sectionId == SECTION_DISPLAY || sectionId == SECTION_DIALOGUE
            || sectionId == SECTION_KEYBIND;
    }

    public static Section FindSection(string sectionId)
    {
        // Returns null when no section has this id.
        return Sections.Find(s => s.id == sectionId);
    }

    // Returns the section with this id, creating it on first use. The label
    // function is only applied when one is given.
    public static Section GetOrAddSection(string sectionId, Func<string> label = null, string source = null)
    {
        Section section = FindSection(sectionId);
        if (section == null)
        {
            // Without a label the section shows its own id; the source is only recorded on
            // creation, so later calls cannot change it.
            section = new Section { id = sectionId, source = source, label = label ?? (() => sectionId) };
            Sections.Add(section);
        }
        else if (label != null)
        {
            section.label = label;
        }
        return section;
    }

    public static Entry Find(string optionId)
    {
        foreach (Section section in Sections)
        {
            // Only the first entry with this id is returned, searching sections in list order.
            Entry entry = section.entries.Find(e => e.id == optionId);
            if (entry != null)
            {
                return entry;
            }
        }
        return null;
    }

    public static Entry Add(string sectionId, Entry entry)
    {
        // A null entry or one with a null or empty id is logged and dropped, and the caller gets
        // null back.
        if (entry == null || string.IsNullOrEmpty(entry.id))
        {
            Debug.LogError("[GameOption] Entry without an id ignored");
            return null;
        }
        // Removing first keeps option ids unique: re-adding an id replaces the old entry, even
        // when it sat in another section, and moves it to the end of the target section.
        Remove(entry.id);
        // The section is created with its id as label and no source if it does not exist yet.
        GetOrAddSection(sectionId).entries.Add(entry);
        return entry;
    }

    public static bool Remove(string optionId)
    {
        foreach (Section section in Sections)
        {
            // Stops at the first match, which is enough while Add keeps ids unique.
            int index = section.entries.FindIndex(e => e.id == optionId);
            if (index >= 0)
            {
                section.entries.RemoveAt(index);
                return true;
            }
        }
        return false;
    }

    // Removes every option a mod registered and drops sections left empty.
    public static int RemoveBySource(string source)
    {
        int removed = 0;
        foreach (Section section in Sections)
        {
            // Counts every entry with this source in every section, including sections owned by
            // someone else.
            removed += section.entries.RemoveAll(e => e.source == source);
        }
        // Only sections that carry the same source and are now empty are dropped; a section keeps
        // living if other sources still have entries in it.
        Sections.RemoveAll(s => s.source == source && s.entries.Count == 0);
        return removed;
    }

    // Builders for the entry kinds.
    public static Entry Toggle(string id, Func<string> label, Func<bool> get, Action<bool> set, Func<string> tooltip = null)
    {
        return new Entry { id = id, kind = Kind.Toggle, label = label, getBool = get, setBool = set, tooltip = tooltip };
    }

    public static Entry Slider(string id, Func<string> label, Func<float> get, Action<float> set,
        float min = 0f, float max = 1f, bool wholeNumbers = false, Func<string> tooltip = null, Func<float, string> valueText = null)
    {
        // The source field is left unset; callers that want RemoveBySource to find the entry must
        // set it themselves.
        return new Entry
        {
            id = id, kind = Kind.Slider, label = label, getFloat = get, setFloat = set,
            min = min, max = max, wholeNumbers = wholeNumbers, tooltip = tooltip, valueText = valueText
        };
    }

    // Keeps the signature used before the value text option was added.
    public static Entry Slider(string id, Func<string> label, Func<float> get, Action<float> set,
        float min, float max, bool wholeNumbers, Func<string> tooltip)
    {
        // A call with exactly these eight arguments binds to this overload, since C# prefers a
        // candidate that needs no omitted optional parameters; it forwards with no value text.
        return Slider(id, label, get, set, min, max, wholeNumbers, tooltip, null);
    }

    public static Entry Dropdown(string id, Func<string> label, Func<IList<string>> options, Func<int> get, Action<int> set, Func<string> tooltip = null)
    {
        return new Entry { id = id, kind = Kind.Dropdown, label = label, options = options, getIndex = get, setIndex = set, tooltip = tooltip };
    }

    public static Entry KeyBind(string id, Func<string> label, Func<KeyCode> get, Action<KeyCode> set, Func<string> tooltip = null)
    {
        return new Entry { id = id, kind = Kind.KeyBind, label = label, getKey = get, setKey = set, tooltip = tooltip };
    }

    // Whether the monitor is 16 by 9, so the resolution presets fit.
    private static bool monitorIs16by9 = true;

    public static void RefreshMonitorInfo()
    {
        // Must be called again whenever the monitor may have changed; the delegates below only
        // read the cached flag.
        monitorIs16by9 = EmporiumOption.IsMonitor16by9(0.05f);
    }

    private static bool FullscreenLetterboxed(IPendingValues pending)
    {
        // Index 2 is the third entry of FullscreenOptions, windowed, so the display note shows for
        // fullscreen or borderless on a monitor that is not 16 by 9.
        return pending.GetIndex(OPTION_FULLSCREEN) != 2 && !monitorIs16by9;
    }

    // On a 16 by 9 monitor the resolution dropdown is the real preset list.
    // On any other monitor it is locked while fullscreen is selected, and
    // while borderless has only one divisor.
    private static bool ResolutionIgnored(IPendingValues pending)
    {
        if (monitorIs16by9)
        {
            return false;
        }
        // Mode indices follow FullscreenOptions: 0 fullscreen, 1 borderless, 2 windowed; windowed
        // always falls through to false.
        int mode = pending.GetIndex(OPTION_FULLSCREEN);
        if (mode == 0)
        {
            return true;
        }
        // With a single borderless divisor there is nothing to choose, so the dropdown is locked
        // even though ResolutionOverride still fills it.
        return mode == 1 && EmporiumOption.GetBorderlessDivisors().Count == 1;
    }

    private static DropdownOverride ResolutionOverride(IPendingValues pending)
    {
        // Null means the entry's own preset list and stored index are used unchanged.
        if (monitorIs16by9)
        {
            return null;
        }
        int mode = pending.GetIndex(OPTION_FULLSCREEN);
        int width = Display.main.systemWidth;
        int height = Display.main.systemHeight;
        if (mode == 0)
        {
            // No index or apply is set, so this single native size is shown as a read only choice.
            return new DropdownOverride
            {
                options = new List<string> { width + " x " + height }
            };
        }
        if (mode == 1)
        {
            List<int> divisors = EmporiumOption.GetBorderlessDivisors();
            List<string> labels = new List<string>(divisors.Count);
            foreach (int divisor in divisors)
            {
                // Integer division; for example a 2560 x 1080 screen with divisor 2 lists "1280 x
                // 540", and any remainder is dropped.
                labels.Add((width / divisor) + " x " + (height / divisor));
            }
            return new DropdownOverride
            {
                options = labels,
                index = Mathf.Max(0, divisors.IndexOf(Opt.borderlessDivisor)),
                apply = i => Opt.borderlessDivisor = divisors[Mathf.Clamp(i, 0, divisors.Count - 1)]
            };
        }
        // Windowed mode falls back to the stored preset list.
        return null;
    }

    private static IList<string> ResolutionOptions()
    {
        // The stored resolution is an index into this list, so reordering it would change what
        // every saved value means.
        String[] labels = { "1920 x 1080", "960 x 540", "3840 x 2160", "1280 x 720", "1366 x 768", "1600 x 900", "2560 x 1440" };
        String recommended = LocHelper.GetLocalizedUI("option_graphic_recommended");
        List<string> options = new List<string>(labels.Length);
        for (int i = 0; i < labels.Length; i++)
        {
            // The first three presets, indices 0 to 2, get the localized recommended suffix; the
            // suffix is fetched once per call.
            options.Add(i <= 2 ? labels[i] + " (" + recommended + ")" : labels[i]);
        }
        return options;
    }

    private static IList<string> FullscreenOptions()
    {
        // The order fixes the meaning of the stored fullscreen index that ResolutionIgnored,
        // ResolutionOverride and FullscreenLetterboxed test.
        return new List<string>
        {
            LocHelper.GetLocalizedUI("option_graphic_fullscreen"),
            LocHelper.GetLocalizedUI("option_graphic_borderless"),
            LocHelper.GetLocalizedUI("option_graphic_windowed")
        };
    }

    // The game's own options, registered once.
    private static bool vanillaRegistered = false;

    public static void EnsureVanilla()
    {
        if (vanillaRegistered)
        {
            return;
        }
        // The flag is set before registering, so a call made during registration, or after it
        // threw, returns at once instead of adding duplicates.
        vanillaRegistered = true;
        RegisterVanilla();
    }

    private static EmporiumOption Opt
    {
        // Read on every access, so the registered lambdas use whichever instance exists when they
        // run rather than one captured at registration.
        get { return EmporiumOption.Instance; }
    }

    private static Func<string> MainMenu(string key)
    {
        // Returns a function so the text is localized at the time it is shown.
        return () => LocHelper.GetLocalizedMainMenu(key);
    }

    private static Func<string> UI(string key)
    {
        return () => LocHelper.GetLocalizedUI(key);
    }

    private static void RegisterVanilla()
    {
        // The game's entries are added straight to the section lists, skipping Add, so no
        // duplicate removal or id check runs and their source stays null.
        Section gameplay = GetOrAddSection(SECTION_GAMEPLAY, MainMenu("option_game_setting"));
        gameplay.entries.Add(Toggle("auto_call_next", MainMenu("option_auto_call_customer"),
            () => Opt.autoCallNext, v => Opt.autoCallNext = v));
        gameplay.entries.Add(Toggle("data_consent", MainMenu("option_data_consent"),
            () => Opt.consentAnalytics, v => Opt.consentAnalytics = v));
        gameplay.entries.Add(Toggle("fps_cap_background", MainMenu("option_fps_cap_background"),
            () => Opt.fpsCapWhileMinimized, v => Opt.fpsCapWhileMinimized = v));
        gameplay.entries.Add(Toggle("instant_dismiss", MainMenu("option_instant_customer"),
            () => Opt.instantDismissCustomer, v => Opt.instantDismissCustomer = v));
        gameplay.entries.Add(Toggle("instant_security", MainMenu("option_instant_security"),
            () => Opt.instantCallSecurity, v => Opt.instantCallSecurity = v));
        gameplay.entries.Add(Toggle("instant_call_next", MainMenu("option_instant_next_customer"),
            () => Opt.instantCallNextCustomer, v => Opt.instantCallNextCustomer = v));
        gameplay.entries.Add(Toggle("disable_sort_menu", MainMenu("option_disable_sort_menu"),
            () => Opt.disableSortMenu, v => Opt.disableSortMenu = v));
        gameplay.entries.Add(Toggle("sort_auto_rotate", MainMenu("option_sort_auto_rotate"),
            () => Opt.sortAutoRotate, v => Opt.sortAutoRotate = v));
        gameplay.entries.Add(Toggle("single_click_interact", MainMenu("option_single_click_interact"),
            () => Opt.singleClickInteract, v => Opt.singleClickInteract = v,
            UI("ui_tooltip_single_click_interact_info")));
        gameplay.entries.Add(Toggle("single_click_activate", MainMenu("option_single_click_activate"),
            () => Opt.singleClickActivate, v => Opt.singleClickActivate = v,
            UI("ui_tooltip_single_click_activate_info")));
        gameplay.entries.Add(Toggle("single_click_choice", () => LocHelper.GetLocalizedMainMenu("option_single_click_choice"),
            () => Opt.singleClickChoice, v => Opt.singleClickChoice = v,
            () => LocHelper.GetLocalizedUI("ui_tooltip_single_click_choice_info")));
        gameplay.entries.Add(Toggle("auto_open_negotiation", () => LocHelper.GetLocalizedMainMenu("option_auto_open_negotiation"),
            () => Opt.autoOpenNegotiationUI, v => Opt.autoOpenNegotiationUI = v,
            () => LocHelper.GetLocalizedUI("ui_tooltip_auto_open_negotiation_info")));
        // The OrDefault lookups supply the given English text, used when the key has no
        // translation.
        gameplay.entries.Add(Toggle("move_bought_to_inventory",
            () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_move_bought_to_inventory", "Move Bought Items to Inventory"),
            () => Opt.moveBoughtItemsToInventory, v => Opt.moveBoughtItemsToInventory = v,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_move_bought_to_inventory_info", "Items you buy or get in a barter go straight into your inventory. When off, they stay on the counter. Items that do not fit always stay on the counter.")));
        gameplay.entries.Add(Toggle("newspaper_to_trash",
            () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_newspaper_to_trash", "Send Newspaper to Trash Can"),
            () => Opt.newspaperToTrash, v => Opt.newspaperToTrash = v,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_newspaper_to_trash_info", "The morning newspaper is put in the trash can instead of on the counter. You can still take it out to read it.")));
        gameplay.entries.Add(Toggle("disable_pop_culture_clients",
            () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_disable_pop_culture_clients", "Disable Pop Culture Characters"),
            () => Opt.disablePopCultureClients, v => Opt.disablePopCultureClients = v,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_disable_pop_culture_clients_info", "Characters inspired by pop culture, such as the Case Enjoyer and the Foodie Tourist, no longer visit the store.")));
        // The slider moves in whole steps from 1 to 10, and the setter rounds the float before
        // storing it as a whole number.
        gameplay.entries.Add(Slider("save_history_days", () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_save_history_days", "Saved days per run"),
            () => Opt.saveHistoryDays, v => Opt.saveHistoryDays = Mathf.RoundToInt(v), 1f, 10f, true,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_save_history_days_info", "How many of the last days each run keeps on disk, the latest included. The earlier days can be loaded from the Load Game screen; the oldest is deleted when a new day is saved.")));
        gameplay.entries.Add(Toggle("show_mod_source_tooltip", () => LocHelper.GetLocalizedMainMenu("option_show_mod_source_tooltip"),
            () => Opt.showModSourceInTooltip, v => Opt.showModSourceInTooltip = v,
            () => LocHelper.GetLocalizedUI("ui_tooltip_show_mod_source_tooltip_info")));
        gameplay.entries.Add(Toggle("show_mod_source_recorder", () => LocHelper.GetLocalizedMainMenu("option_show_mod_source_recorder"),
            () => Opt.showModSourceInRecorder, v => Opt.showModSourceInRecorder = v,
            () => LocHelper.GetLocalizedUI("ui_tooltip_show_mod_source_recorder_info")));

        Section audio = GetOrAddSection(SECTION_AUDIO, MainMenu("option_sounds"));
        // These sliders use the default 0 to 1 range, with values passed through unchanged.
        audio.entries.Add(Slider("master_volume", MainMenu("option_master_volume"), () => Opt.masterVolume, v => Opt.masterVolume = v));
        audio.entries.Add(Slider("music_volume", MainMenu("music_volume"), () => Opt.musicVolume, v => Opt.musicVolume = v));
        audio.entries.Add(Slider("background_volume", () => LocHelper.GetLocalizedMainMenu("option_background_volume"), () => Opt.backgroundVolume, v => Opt.backgroundVolume = v));
        audio.entries.Add(Slider("dialogue_volume", MainMenu("option_dialogue_volume"), () => Opt.dialogVolume, v => Opt.dialogVolume = v));

        Section display = GetOrAddSection(SECTION_DISPLAY, MainMenu("option_graphic"));
        // Whether the note shows is decided by FullscreenLetterboxed against the pending
        // fullscreen choice.
        display.note = MainMenu("option_note");
        display.noteVisible = FullscreenLetterboxed;
        Entry resolution = Dropdown(OPTION_RESOLUTION, MainMenu("option_resolution"), ResolutionOptions,
            () => Opt.resolution, v => Opt.resolution = v);
        // Locked only in the cases ResolutionIgnored lists; otherwise the player can still pick.
        resolution.interactable = pending => !ResolutionIgnored(pending);
        resolution.overrideOptions = ResolutionOverride;
        display.entries.Add(resolution);
        display.entries.Add(Dropdown(OPTION_FULLSCREEN, MainMenu("option_fullscreen"), FullscreenOptions,
            () => Opt.fullscreenMode, v => Opt.fullscreenMode = v));
        display.entries.Add(Toggle("enable_fps_cap",
            () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_vsync", "VSync"),
            () => Opt.enableFpsCap, v => Opt.enableFpsCap = v,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_vsync_info", "Draws one frame per refresh of your monitor, so the picture never stutters or tears. Uses less power and keeps your graphics card cooler and quieter. When off, the game draws as many frames as it can.")));
        display.entries.Add(Toggle("restore_display_after_focus",
            () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_restore_display_after_focus", "Restore Display After Alt-Tab"),
            () => Opt.restoreDisplayAfterFocus, v => Opt.restoreDisplayAfterFocus = v,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_restore_display_after_focus_info", "When the game comes back from Alt-Tab as a small window instead of fullscreen, it switches back to the fullscreen mode you chose. Turn this off if the screen stays black after Alt-Tab, for example on Linux.")));

        Section dialogue = GetOrAddSection(SECTION_DIALOGUE, MainMenu("option_dialogue"));
        dialogue.entries.Add(Slider("dialogue_speed", MainMenu("option_dialogue_speed"), () => Opt.dialogSpeed, v => Opt.dialogSpeed = v));
        dialogue.entries.Add(Toggle("typewriter_effect", MainMenu("option_dialogue_typewriter"), () => Opt.enableTypewriterEffect, v => Opt.enableTypewriterEffect = v,
            UI("ui_tooltip_typewriter_effect_info")));
        dialogue.entries.Add(Toggle("auto_advance_dialogue", MainMenu("option_dialogue_auto_advance"), () => Opt.autoNextDialog, v => Opt.autoNextDialog = v,
            UI("ui_tooltip_typewriter_auto_info")));
        // The slider works in tenths: a stored scale of 1.0 reads as 10, the range is 5 to 15, and
        // moving to 12 stores 1.2.
        dialogue.entries.Add(Slider("dialogue_bubble_scale", () => LocHelper.GetLocalizedOrDefault("MainMenu", "option_dialogue_bubble_scale", "Dialogue bubble size"),
            () => Mathf.Round(Opt.dialogBubbleScale / 0.1f), v => Opt.dialogBubbleScale = Mathf.Round(v) * 0.1f, Mathf.Round(0.5f / 0.1f), Mathf.Round(1.5f / 0.1f), true,
            () => LocHelper.GetLocalizedUIOrDefault("ui_tooltip_dialogue_bubble_scale_info", "Size of the speech bubbles, name tags and reply choices in the store and on the phone. 100% is the normal size."),
            v => (Mathf.RoundToInt(Mathf.Round(v) * 0.1f * 100f)) + "%"));

        Section keyBind = GetOrAddSection(SECTION_KEYBIND, MainMenu("option_keybind"));
        // The note text and its visibility both come from the UI manager's status string, so the
        // note appears only while that string is non-empty.
        keyBind.note = () => GameOptionUIManager.KeyBindStatus;
        keyBind.noteVisible = pending => !string.IsNullOrEmpty(GameOptionUIManager.KeyBindStatus);
        foreach (KeyBindHelper.Binding binding in KeyBindHelper.Bindings)
        {
            // Copied to a local so each getter and setter closure keeps this binding's own id.
            string bindingId = binding.id;
            // Each key bind option id is the binding id with the prefix added by KeyBindOptionId,
            // so code elsewhere can map between the two.
            keyBind.entries.Add(KeyBind(KeyBindOptionId(bindingId), binding.label,
                () => KeyBindHelper.Get(bindingId), v => KeyBindHelper.Set(bindingId, v)));
        }
    }

    public static string KeyBindOptionId(string bindingId)
    {
        // For example a binding id "x" gives the option id "key_x".
        return "key_" + bindingId;
    }
}
