using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The configuration store of a mod. A mod obtains it via <see cref="For"/> and declares its
/// settings with the Define methods; every definition also returns a typed
/// <see cref="ConfigEntry{T}"/>, so reads stay type-safe:
/// <code>
/// ModConfig cfg = ModConfig.For(ModId);
/// ConfigEntry&lt;float&gt; speed = cfg.Define("gameSpeed", 1f, "Pacing", () => "Game Speed", 0.5f, 3f);
/// float current = speed.Value;
/// speed.OnChanged += v => ApplySpeed(v);   // fires whenever the value changes
/// </code>
/// Values live in <c>persistentDataPath/ModConfigs/{ModId}.json</c>. Entries stay registered
/// for the rest of the session once defined.
/// </summary>
public class ModConfig
{
    /// <summary>Root folder of all config files ("{persistentDataPath}/ModConfigs").</summary>
    public static string RootFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "ModConfigs"); }
    }

    /// <summary>The config store of a mod, loaded on first use. Different mods never share a file.</summary>
    public static ModConfig For(string modId)
    {
        // The id becomes part of the file name, so it is checked before any store or path is
        // built. An invalid id throws instead of returning null.
        if (string.IsNullOrEmpty(modId)) throw new ArgumentException("modId is required", "modId");
        if (!ModLoader.IsValidModId(modId))
        {
            throw new ArgumentException("'" + modId + "' is not a valid mod id (letters, digits, '_', '-' and '.', not starting with '.')", "modId");
        }
        ModConfig config;
        // There is one store per id for the session. The file is read only on the first For call,
        // and later calls return the cached store without reloading.
        if (!configs.TryGetValue(modId, out config))
        {
            config = new ModConfig(modId);
            config.Load();
            configs[modId] = config;
        }
        return config;
    }

    /// <summary>The config store of a mod, or null when nothing was defined or loaded for it.</summary>
    public static ModConfig Find(string modId)
    {
        ModConfig config;
        // Unlike For, this never creates or loads a store, and a null id yields null instead of
        // throwing.
        return modId != null && configs.TryGetValue(modId, out config) ? config : null;
    }

    /// <summary>True when this mod defined at least one setting this session.</summary>
    public static bool HasSettings(string modId)
    {
        ModConfig config = Find(modId);
        return config != null && config.HasEntries;
    }

    public string ModId { get; }

    /// <summary>"{RootFolder}/{ModId}.json"</summary>
    public string FilePath
    {
        get { return Path.Combine(RootFolder, ModId + ".json"); }
    }



    /// <summary>
    /// Entries are kept in definition order. Keys are unique because Register replaces a re-defined
    /// key in place.
    /// </summary>
    private readonly List<ConfigEntry> entries = new List<ConfigEntry>();
    /// <summary>
    /// Stored values that no definition claimed YET - mods call Define in no fixed order, and some
    /// define different entries on different boots (a key's current value lands here at load and
    /// is claimed once its entry is defined; values that stay unclaimed are rewritten into the
    /// file as they are, so nothing is lost).
    /// </summary>
    private readonly Dictionary<string, string> rawValues = new Dictionary<string, string>();

    private ModConfig(string modId)
    {
        ModId = modId;
    }

    /// <summary>Everything defined so far, in definition order.</summary>
    public IReadOnlyList<ConfigEntry> Entries { get { return entries; } }

    /// <summary>True when at least one setting was defined.</summary>
    public bool HasEntries { get { return entries.Count > 0; } }

    /// <summary>The sections of this config, in definition order.</summary>
    public IEnumerable<string> Sections { get { return entries.Select(e => e.Section).Distinct(); } }

    /// <summary>The entry with this key, or null.</summary>
    public ConfigEntry Get(string key)
    {
        return entries.Find(e => e.Key == key);
    }



    /// <summary>Define a boolean setting; rendered as a toggle.</summary>
    public ConfigEntry<bool> Define(string key, bool defaultValue, string section, Func<string> label, Func<string> tooltip = null, bool requiresRestart = false)
    {
        return Register(new ConfigEntry<bool>(defaultValue), key, section, label, tooltip, requiresRestart);
    }

    /// <summary>
    /// Define an integer setting. A range (min and max given) renders as a slider with that
    /// many steps; without one, as an input field.
    /// </summary>
    public ConfigEntry<int> Define(string key, int defaultValue, string section, Func<string> label,
        int? min = null, int? max = null, Func<string> tooltip = null, bool requiresRestart = false)
    {
        ConfigEntry<int> entry = new ConfigEntry<int>(defaultValue);
        // A range needs both bounds. A single bound is ignored and the entry stays an input field.
        if (min != null && max != null) entry.SetRange(min.Value, max.Value);
        return Register(entry, key, section, label, tooltip, requiresRestart);
    }

    /// <summary>
    /// Define a float setting. A range (min and max given) renders as a slider; without one,
    /// as an input field.
    /// </summary>
    public ConfigEntry<float> Define(string key, float defaultValue, string section, Func<string> label,
        float? min = null, float? max = null, Func<string> tooltip = null, bool requiresRestart = false)
    {
        ConfigEntry<float> entry = new ConfigEntry<float>(defaultValue);
        if (min != null && max != null) entry.SetRange(min.Value, max.Value);
        return Register(entry, key, section, label, tooltip, requiresRestart);
    }

    /// <summary>
    /// Define a text setting. With choices the single set renders as a dropdown, otherwise as
    /// an input field.
    /// </summary>
    public ConfigEntry<string> Define(string key, string defaultValue, string section, Func<string> label,
        string[] choices = null, Func<string> tooltip = null, bool requiresRestart = false)
    {
        // A null default becomes an empty string, so the default never makes Value null.
        ConfigEntry<string> entry = new ConfigEntry<string>(defaultValue ?? "");
        // An empty choices array counts as none and renders an input field.
        if (choices != null && choices.Length > 0) entry.Choices = choices;
        return Register(entry, key, section, label, tooltip, requiresRestart);
    }

    /// <summary>Define an enum setting; rendered as a dropdown over the enum's names.</summary>
    public ConfigEntry<TEnum> DefineEnum<TEnum>(string key, TEnum defaultValue, string section, Func<string> label,
        Func<string> tooltip = null, bool requiresRestart = false) where TEnum : struct, Enum
    {
        ConfigEntry<TEnum> entry = new ConfigEntry<TEnum>(defaultValue);
        // The window maps the selected name back with Enum.Parse. A value whose ToString is not
        // among the names selects the first option.
        entry.Choices = Enum.GetNames(typeof(TEnum));
        return Register(entry, key, section, label, tooltip, requiresRestart);
    }

    private T Register<T>(T entry, string key, string section, Func<string> label, Func<string> tooltip, bool requiresRestart) where T : ConfigEntry
    {
        // An entry without a key is returned but not registered. It has no Config, so Set changes
        // it in memory and never saves.
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogError("[ModConfig] " + ModId + ": entry without a key ignored");
            return entry;
        }
        entry.Key = key;
        entry.Section = string.IsNullOrEmpty(section) ? "General" : section;
        // Without a label callback, the key is shown.
        entry.Label = label ?? (() => key);
        entry.Tooltip = tooltip;
        entry.RequiresRestart = requiresRestart;
        entry.Config = this;
        // Re-defining a key replaces the previous entry (handles code that defines at every call).
        int duplicate = entries.FindIndex(e => e.Key == key);
        if (duplicate >= 0)
        {
            Debug.LogWarning("[ModConfig] " + ModId + ": entry '" + key + "' defined twice, the later definition wins");
            // Replacing at the same index keeps the first definition's position in Entries and
            // Sections.
            entries[duplicate] = entry;
        }
        else
        {
            entries.Add(entry);
        }
        // Claim a matching stored value.
        string stored;
        // Claiming sets the value directly, so OnChanged does not fire for a stored value, and
        // unparsable text leaves the default. The text stays in rawValues until Save overwrites it
        // with Serialize.
        if (rawValues.TryGetValue(key, out stored) && !entry.TryDeserialize(stored))
        {
            Debug.LogWarning("[ModConfig] " + ModId + ": value '" + stored + "' of '" + key + "' is not a " + entry.ValueType.Name + ", using the default");
        }
        return entry;
    }

    private void Load()
    {
        // Clearing first means keys from an earlier read never survive a reload.
        rawValues.Clear();
        try
        {
            if (!File.Exists(FilePath)) return; // nothing stored yet, defaults stand
            ConfigFile file = JsonUtility.FromJson<ConfigFile>(File.ReadAllText(FilePath));
            // An empty or malformed JSON object yields null or no list, and the defaults stand.
            if (file == null || file.entries == null) return;
            foreach (ConfigFileEntry stored in file.entries)
            {
                if (string.IsNullOrEmpty(stored.key)) continue;
                // A key listed twice keeps the later value. A null value is stored as empty text,
                // which fails to parse for bool, int, float and enum entries, so those keep their
                // default.
                rawValues[stored.key] = stored.value ?? "";
            }
        }
        catch (Exception e)
        {
            // Read errors are logged, never thrown, so For still returns a usable store holding
            // defaults.
            Debug.LogWarning("[ModConfig] " + ModId + ": could not read " + FilePath + ": " + e.Message);
        }
    }

    /// <summary>Write all known values to the file. Called automatically after every change.</summary>
    public void Save()
    {
        try
        {
            // Serialize current values into the raw store, then write everything (values of
            // entries not defined this session are rewritten as they were loaded).
            foreach (ConfigEntry entry in entries) rawValues[entry.Key] = entry.Serialize();
            ConfigFile file = new ConfigFile();
            // Defined entries are written first, in definition order. Unclaimed keys follow in
            // dictionary order.
            foreach (ConfigEntry entry in entries)
            {
                file.entries.Add(new ConfigFileEntry { key = entry.Key, value = rawValues[entry.Key] });
            }
            foreach (KeyValuePair<string, string> stale in rawValues)
            {
                if (Get(stale.Key) != null) continue; // already written above
                file.entries.Add(new ConfigFileEntry { key = stale.Key, value = stale.Value });
            }
            // Creating an existing folder does nothing, so this can run on every save.
            Directory.CreateDirectory(RootFolder);
            // JsonUtility loses dictionaries, hence the list form with pretty print (readable and
            // hand-editable).
            File.WriteAllText(FilePath, JsonUtility.ToJson(file, true));
        }
        catch (Exception e)
        {
            // Write errors are logged, never thrown. The in-memory values keep their new state.
            Debug.LogError("[ModConfig] " + ModId + ": could not write " + FilePath + ": " + e.Message);
        }
    }

    /// <summary>Restore every defined entry to its default and save.</summary>
    public void ResetToDefaults()
    {
        // ApplyBoxed fires OnChanged only for entries that actually change. The file is written
        // even when none did.
        foreach (ConfigEntry entry in entries) entry.ApplyBoxed(entry.BoxedDefault);
        Save();
    }

    private static readonly Dictionary<string, ModConfig> configs = new Dictionary<string, ModConfig>();

    [Serializable]
    private class ConfigFile
    {
        public List<ConfigFileEntry> entries = new List<ConfigFileEntry>();
    }

    [Serializable]
    private class ConfigFileEntry
    {
        public string key;
        public string value;
    }
}


/// <summary>
/// A single setting. Created through the Define methods of <see cref="ModConfig"/>, which set
/// the metadata. In the settings window bool renders as a toggle, an integer or float with a
/// range as a slider, with choices as a dropdown and otherwise as an input field, in any case
/// next to the label created from <see cref="Label"/>.
/// </summary>
public abstract class ConfigEntry
{
    public string Key { get; internal set; }
    public string Section { get; internal set; }
    /// <summary>The name shown in the list; resolved when the window opens, so it can use localization.</summary>
    public Func<string> Label { get; internal set; }
    /// <summary>Optional hint; shown as an info icon next to the label.</summary>
    public Func<string> Tooltip { get; internal set; }
    /// <summary>When the value only takes effect after a game restart, the settings window says so.</summary>
    public bool RequiresRestart { get; internal set; }
    /// <summary>The config store this entry belongs to.</summary>
    public ModConfig Config { get; internal set; }

    /// <summary>A range turns ints and floats into sliders.</summary>
    public bool HasRange { get; private set; }
    public float Min { get; private set; }
    public float Max { get; private set; }
    /// <summary>Selectable values; rendered as a dropdown. On an enum entry they are its names.</summary>
    public string[] Choices { get; internal set; }

    internal void SetRange(float min, float max)
    {
        HasRange = true;
        // Reversed bounds are swapped: SetRange(5, 1) stores Min 1 and Max 5. Int bounds are held
        // as floats, which are exact up to 16777216.
        Min = Mathf.Min(min, max);
        Max = Mathf.Max(min, max);
    }

    public abstract Type ValueType { get; }
    public abstract object BoxedValue { get; }
    public abstract object BoxedDefault { get; }
    /// <summary>
    /// Set from a stored text; keeps the current value when the text does not fit (a typo in
    /// the file or an enum value that no longer exists).
    /// </summary>
    internal abstract bool TryDeserialize(string text);
    /// <summary>Apply a value of the entry's type (e.g. read back from a settings widget); never saves.</summary>
    internal abstract bool ApplyBoxed(object value);

    /// <summary>The current value as stored in the file. Culture-invariant.</summary>
    public string Serialize()
    {
        return Format(BoxedValue);
    }

    /// <summary>
    /// Human readable, culture-invariant representation of a value (for the settings widgets
    /// and the config file): bools lower case, floats round-trip, the rest via ToString.
    /// </summary>
    public static string Format(object value)
    {
        if (value == null) return "";
        // Lower case matches the file format, and bool.TryParse reads it back in any case.
        if (value is bool) return (bool)value ? "true" : "false";
        if (value is int) return ((int)value).ToString(CultureInfo.InvariantCulture);
        // "R" round-trips, so a float written and read back compares equal; 0.1f gives "0.1". The
        // invariant culture keeps '.' as the decimal point on every locale.
        if (value is float) return ((float)value).ToString("R", CultureInfo.InvariantCulture);
        Enum enumValue = value as Enum;
        // Enum names are written, which TryDeserialize and the dropdown read back.
        if (enumValue != null) return enumValue.ToString();
        return value.ToString();
    }
}

/// <summary>
/// A typed setting. <see cref="Value"/> is the current value, <see cref="Default"/> the value
/// used until a stored value is read or after a reset. <see cref="OnChanged"/> fires whenever
/// the value changes through the settings window, a reset or <see cref="Set"/>.
/// </summary>
public partial class ConfigEntry<T> : ConfigEntry
{
    private T value;

    public T Value { get { return value; } }
    public T Default { get; }

    /// <summary>Fires whenever the value changes; receives the new value. Not on every Get.</summary>
    public event Action<T> OnChanged;

    internal ConfigEntry(T defaultValue)
    {
        Default = defaultValue;
        value = defaultValue;
    }

    public override Type ValueType { get { return typeof(T); } }
    public override object BoxedValue { get { return value; } }
    public override object BoxedDefault { get { return Default; } }

    /// <summary>Set the value; notifies subscribers and saves the mod's config.</summary>
    public void Set(T newValue)
    {
        // This saves only when the value changed after sanitizing. Setting the current value again
        // writes nothing and fires nothing.
        if (ApplyValue(newValue) && Config != null) Config.Save();
    }

    /// <summary>Restore the default value; notifies subscribers and saves the mod's config.</summary>
    public void Reset()
    {
        Set(Default);
    }

    internal override bool ApplyBoxed(object boxed)
    {
        // An exact type match skips conversion. Other types go through Convert: a double 2.6 for
        // an int entry becomes 3, and 2.5 becomes 2 because halves round to even.
        if (boxed is T) return ApplyValue((T)boxed);
        // Widget values may come as another type; convert generically.
        try
        {
            return ApplyValue((T)Convert.ChangeType(boxed, typeof(T), CultureInfo.InvariantCulture));
        }
        catch (Exception)
        {
            Debug.LogWarning(string.Format("[ModConfig] '{0}': cannot apply {1} as {2}", Key, boxed, typeof(T).Name));
            // A failed conversion keeps the current value and reports no change.
            return false;
        }
    }

    /// <summary>Sanitize and store a value, notify subscribers when it changed; true on change.</summary>
    internal bool ApplyValue(T newValue)
    {
        // Sanitize runs before the comparison, so a value that sanitizes to the current one counts
        // as no change.
        newValue = Sanitize(newValue);
        if (EqualityComparer<T>.Default.Equals(value, newValue)) return false;
        value = newValue;
        // A throwing subscriber is logged, not rethrown, so the new value stays and the caller
        // still saves. Subscribers after it in the event's list are not called.
        try { if (OnChanged != null) OnChanged(value); }
        catch (Exception e) { Debug.LogError(string.Format("[ModConfig] OnChanged of '{0}' threw: {1}", Key, e)); }
        return true;
    }

    /// <summary>
    /// The value as the entry may hold it: ints and floats clamped into the range (a float that is
    /// not a number falls back to the default), strings never null and, with choices, one of them.
    /// </summary>
    private T Sanitize(T candidate)
    {
        object boxed = candidate;
        if (boxed is float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f)) return Default;
            if (HasRange) return (T)(object)Mathf.Clamp(f, Min, Max);
        }
        else if (boxed is int i)
        {
            if (HasRange) return (T)(object)Mathf.Clamp(i, Mathf.CeilToInt(Min), Mathf.FloorToInt(Max));
        }
        else if (typeof(T) == typeof(string))
        {
            string s = (string)boxed ?? "";
            if (Choices != null && Choices.Length > 0 && Array.IndexOf(Choices, s) < 0) return Default;
            return (T)(object)s;
        }
        return candidate;
    }

    internal override bool TryDeserialize(string text)
    {
        Type type = typeof(T);
        object parsed;
        if (type == typeof(bool))
        {
            bool b;
            // "true" and "False" parse in any case, but "1" does not.
            if (!bool.TryParse(text, out b)) return false;
            parsed = b;
        }
        else if (type == typeof(int))
        {
            int i;
            // Text beyond the int range, such as "3000000000", fails and keeps the current value.
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return false;
            parsed = i;
        }
        else if (type == typeof(float))
        {
            float f;
            // The invariant culture is used without thousands separators: "1.5" and "1e3" parse,
            // while "1,5" fails.
            if (!float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return false;
            parsed = f;
        }
        else if (type == typeof(string))
        {
            parsed = text ?? "";
        }
        else if (type.IsEnum)
        {
            // Parsing is case-insensitive, so "fast" matches Fast. Numeric text also parses, even
            // to a number that names no member.
            try { parsed = Enum.Parse(type, text, true); }
            catch (Exception) { return false; }
        }
        else
        {
            // Any other T never takes a stored value.
            return false;
        }
        // The value is set directly rather than through ApplyValue, so loading neither fires
        // OnChanged nor saves.
        value = Sanitize((T)parsed);
        return true;
    }
}
