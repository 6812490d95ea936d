using System;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds the settings window of a mod from its <see cref="ModConfig"/>. The manager's custom
/// UI system creates the window; this scope fills it with one widget per entry:
/// <code>
///   bool → toggle
///   real range → slider   (int range → slider with one step per value)
///   choices → dropdown    (enum entries get their names)
///   otherwise → input field
/// </code>
/// Widgets are addressed by the entry key and values are read back typed, so no index offsets
/// leak into the logic. Apply writes the values back into the config (saving and, when a value
/// changed, notifying OnModConfigApplied hooks); Reset restores the defaults.
/// </summary>
public static class ModConfigWindow
{
    public const string WINDOW_ID_PREFIX = "mod_config:";

    private const float SLIDER_WIDTH = 224f;
    private const float FIELD_WIDTH = 245f; // dropdowns and input fields
    private const float BUTTON_WIDTH = 220f;
    private const float SECTION_GAP = 12f;
    private const int SEPARATOR_PADDING = 2;
    private const string TOOLTIP_LINK_PREFIX = "modcfg:";

    /// <summary>
    /// Opens the settings window of a mod; null when the mod defines no settings or no
    /// CustomUIManager exists in the scene.
    /// </summary>
    public static CustomUIWindow Open(LoadedMod mod)
    {
        if (mod == null) return null;
        ModConfig config = ModConfig.Find(mod.Manifest.ID);
        if (config == null || !config.HasEntries)
        {
            Debug.Log("[ModConfig] '" + mod.Manifest.ID + "' has no configuration entries");
            return null;
        }
        CustomUIManager manager = CustomUIManager.Instance;
        if (manager == null)
        {
            Debug.LogError("[ModConfig] No CustomUIManager in the scene, cannot open the configuration panel");
            return null;
        }
        bool inMeta = StoreUIManager.Instance != null;
        string scope = inMeta ? "meta" : "menu";
        CustomUIWindow window = null;
        CustomUIBuilder builder = manager.CreateWindow(WINDOW_ID_PREFIX + mod.Manifest.ID, mod.Manifest.Name, scope, manager.optionUIPrefab, CustomUIManager.Style.Auto).SetCloseOnEscape(!inMeta); // the meta screen owns Escape
        // Everything up to the End after the section loop scrolls. The buttons and the note below
        // stay fixed.
        builder.BeginScrollFlexible(0f);
        foreach (string section in config.Sections)
        {
            builder.BeginRow(4f, TextAnchor.MiddleLeft);
                builder.AddHeader(section, "section_" + section);
            builder.End();
            builder.AddSeparator(null, SEPARATOR_PADDING);
            // Filtering the whole list per section keeps definition order within each section.
            foreach (ConfigEntry entry in config.Entries)
            {
                if (entry.Section != section) continue;
                BuildEntry(builder, config, entry);
            }
            builder.AddSpace(SECTION_GAP);
        }
        builder.End();
        builder.AddSeparator(null, SEPARATOR_PADDING);
        builder.BeginRow(SECTION_GAP, TextAnchor.MiddleCenter);
            builder.AddFlexibleSpace();
            // window is assigned by Show below. The lambdas read it at click time, and Apply and
            // ResetWidgets return early while it is null.
            builder.AddButton(LocHelper.GetLocalizedUI("ui_modcfg_reset"), () => ResetWidgets(window, config), "reset");
                builder.Last.SetFixedWidth(BUTTON_WIDTH);
            builder.AddButton(LocHelper.GetLocalizedMainMenu("option_apply"), () => Apply(window, config), "apply");   // shared with the rest of the UI
                builder.Last.SetFixedWidth(BUTTON_WIDTH);
            builder.AddFlexibleSpace();
        builder.End();
        builder.BeginRow(0f, TextAnchor.MiddleCenter);
            builder.AddFlexibleSpace();
            // Hidden once the window is shown; only made visible when a restart-required
            // value was applied.
            builder.AddWarning(LocHelper.GetLocalizedUI("ui_mods_restart_note"), "restart_note");
            builder.AddFlexibleSpace();
        builder.End();
        window = builder.Show();
        // New windows start visible (custom UI default); the note only opens on demand.
        window.Get("restart_note")?.SetVisible(false);
        return window;
    }

    /// <summary>Creates the label row and the widget of one entry.</summary>
    private static void BuildEntry(CustomUIBuilder b, ModConfig config, ConfigEntry entry)
    {
        // A missing or throwing label callback falls back to the key.
        string label = Safe(entry.Label, entry.Key);
        // The info icon is a text link; its hint text is registered under the link id.
        if (entry.Tooltip != null)
        {
            // The link id carries the mod id and key because CustomLinks is one static map for all
            // windows, so equal keys of two mods don't overwrite each other. The callback is
            // stored, not its text.
            string tooltipLink = TOOLTIP_LINK_PREFIX + config.ModId + ":" + entry.Key;
            TMPIconHover.CustomLinks[tooltipLink] = entry.Tooltip;
            label += " <link=\"" + tooltipLink + "\"><sprite name=\"info\" tint=1></link>";
        }
        b.BeginRow(4f, TextAnchor.MiddleLeft);
            b.AddLabel(label, "label_" + entry.Key);
            b.AddFlexibleSpace();
        Type type = entry.ValueType;
        object value = entry.BoxedValue;
        // This branch order must match ReadWidget and WriteWidget. A ranged number that also has
        // choices is a slider in all three; otherwise a widget would be read with the wrong
        // getter.
        if (type == typeof(bool))
        {
            b.AddToggle("", (bool)value, null, entry.Key);
        }
        else if (IsNumber(type) && entry.HasRange)
        {
            // Int entries get whole-number steps, so a range of 1..5 gives five positions.
            b.AddSlider(entry.Min, entry.Max, Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture), null, type == typeof(int), entry.Key);
            b.Last.SetFixedWidth(SLIDER_WIDTH);
        }
        else if (entry.Choices != null && entry.Choices.Length > 0)
        {
            // IndexOf gives -1 for a value not among the choices, which shows the first option.
            int selected = Mathf.Max(0, Array.IndexOf(entry.Choices, ConfigEntry.Format(value)));
            b.AddDropdown(entry.Choices, selected, null, entry.Key);
            b.Last.SetFixedWidth(FIELD_WIDTH);
        }
        else
        {
            b.AddInput("", ConfigEntry.Format(value), null, entry.Key, null);
            b.Last.SetFixedWidth(FIELD_WIDTH);
        }
        b.End();
    }

    private static bool IsNumber(Type type)
    {
        return type == typeof(int) || type == typeof(float);
    }

    // ------------------------------------------------------------------
    // Widget <-> value
    // ------------------------------------------------------------------

    /// <summary>
    /// The value a widget currently holds, typed for the entry; null when the widget shows
    /// something that does not parse (a mistyped input field, an out-of-range index).
    /// </summary>
    private static object ReadWidget(ConfigEntry entry, CustomUIElement element)
    {
        Type type = entry.ValueType;
        if (type == typeof(bool)) return element.GetBool();
        if (IsNumber(type) && entry.HasRange)
        {
            float floatValue = element.GetFloat();
            // Mathf.RoundToInt rounds halves to even: 2.5 gives 2 and 3.5 gives 4.
            return type == typeof(int) ? (object)Mathf.RoundToInt(floatValue) : floatValue;
        }
        if (entry.Choices != null && entry.Choices.Length > 0)
        {
            int index = element.GetIndex();
            // An index outside the choices counts as unparsable and leaves the current value.
            if (index < 0 || index >= entry.Choices.Length) return null;
            // Dropdown options are the choices (enum entries: names = ToString of the values).
            return type.IsEnum ? Enum.Parse(type, entry.Choices[index]) : entry.Choices[index];
        }
        // Input field.
        string text = element.GetString();
        if (type == typeof(int))
        {
            int intValue;
            // The invariant culture matches the config file, so "1.5" reads the same on every
            // locale. Mistyped text returns null.
            return int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue) ? intValue : null;
        }
        if (type == typeof(float))
        {
            float floatValue;
            return float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out floatValue) ? floatValue : null;
        }
        // String entries accept any text, including empty.
        return text; // string
    }

    /// <summary>
    /// Writes a (invariant-formatted) value into the widget; dropdowns select the matching
    /// option by value, the first one when none matches.
    /// </summary>
    private static void WriteWidget(ConfigEntry entry, CustomUIElement element, object value)
    {
        Type type = entry.ValueType;
        // value must already be of the entry's type, or the unboxing cast throws.
        if (type == typeof(bool)) element.SetBool((bool)value, false);
        else if (IsNumber(type) && entry.HasRange) element.SetFloat(Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture), false);
        else if (entry.Choices != null && entry.Choices.Length > 0) element.SetIndex(Mathf.Max(0, Array.IndexOf(entry.Choices, ConfigEntry.Format(value))), false);
        else element.SetString(ConfigEntry.Format(value), false);
    }

    /// <summary>
    /// Write the widget values into the config (entries whose value changed notify their
    /// OnChanged, restart-required ones open the window's note) and save.
    /// </summary>
    private static void Apply(CustomUIWindow window, ModConfig config)
    {
        // The window may have closed by now.
        if (window == null || !window.IsAlive) return;
        bool changed = false;
        bool restart = false;
        foreach (ConfigEntry entry in config.Entries)
        {
            CustomUIElement element = window.Get(entry.Key);
            // Entries without a live widget keep their value.
            if (element == null || !element.IsAlive) continue;
            object newValue = ReadWidget(entry, element);
            if (newValue == null) { WriteWidget(entry, element, entry.BoxedValue); continue; } // unparsable: show the current value again
            // ApplyBoxed only applies the value; saving happens once below for all changes.
            if (entry.ApplyBoxed(newValue))
            {
                changed = true;
                if (entry.RequiresRestart) restart = true;
                WriteWidget(entry, element, entry.BoxedValue); // clamped or normalized by the entry
            }
        }
        // There is one save and one hook call per Apply, and only when some value changed.
        if (changed)
        {
            config.Save();
            ModHook.FireOnModConfigApplied(config.ModId);
        }
        if (restart)
        {
            CustomUIElement note = window.Get("restart_note");
            note?.SetVisible(true);
        }
    }

    /// <summary>Show the default values in the widgets; only Apply writes them back into the config.</summary>
    private static void ResetWidgets(CustomUIWindow window, ModConfig config)
    {
        if (window == null || !window.IsAlive) return;
        foreach (ConfigEntry entry in config.Entries)
        {
            CustomUIElement element = window.Get(entry.Key);
            if (element == null || !element.IsAlive) continue;
            // Defaults reach the config only when Apply runs; closing without Apply discards them.
            WriteWidget(entry, element, entry.BoxedDefault);
        }
    }

    /// <summary>A throwing label or tooltip callback must not break the window.</summary>
    private static T Safe<T>(Func<T> getter, T fallback)
    {
        if (getter == null) return fallback;
        try { return getter(); }
        catch (Exception e) { Debug.LogError(string.Format("[ModConfig] Label or tooltip callback threw: {0}", e)); return fallback; }
    }
}
