using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Directory Entry object representing the value of a state. Also stores metadata about its own existence.
/// </summary>
[Serializable]
public class TagState : DirectoryEntry
{
    /// <summary>
    /// The enabled state. If false, this state can rarely do anything.
    /// </summary>
    public bool valueEnabled = false;

    /// <summary>
    /// A text value of the state.
    /// </summary>
    [SerializeField] private String internalValueString;
    /// <summary>
    /// An integer based value.
    /// </summary>
    public int valueInt = 0;
    /// <summary>
    /// A floating point value.
    /// </summary>
    public float valueFloat = 0;
    /// <summary>
    /// An extended integer value.
    /// </summary>
    public long valueLong = 0;
    /// <summary>
    /// An extended floating point value.
    /// </summary>
    public double valueDouble = 0;
    /// <summary>
    /// A boolean value.
    /// </summary>
    public bool valueBool = false;

    /// <summary>
    /// The key may have more information about its value via prepended metadata, but is usually the unique saved identifier consisting of a type followed by value and concatenated by '_'.
    /// </summary>
    [field: SerializeField]
    public string identifier { get; set; }

    /// <summary>
    /// A short readable name of the state, used for display.
    /// </summary>
    [field: SerializeField]
    public string identifierName { get; set; }

    /// <summary>
    /// A string can be null, so this property turns it into empty string.
    /// </summary>
    public string valueString
    {
        get => internalValueString;
        set
        {
            internalValueString = value;
            if (internalValueString == null)
            {
                // Null is stored as an empty string, so Add and Mult concatenation and GetString
                // never see null.
                internalValueString = "";
            }
        }
    }

    /// <summary>
    /// Can initialize a state with the given name.
    /// </summary>
    public TagState(string identifier, string identifierName)
    {
        this.identifier = identifier;
        this.identifierName = identifierName;
        valueString = "";
    }


    /// <summary>
    /// Returns a copy of the state.
    /// </summary>
    public TagState Clone()
    {
        TagState clone = new TagState(identifier, identifierName);
        // Set copies only the values, so the enabled flag has to be copied separately.
        clone.SetEnabled(valueEnabled);
        clone.Set(this);
        return clone;
    }

    /// <summary>
    /// Can initialize a state with the given name. Identifier name gets generated from identifier.
    /// </summary>
    public TagState(string key) : this(key, TagSystem.StringToDisplayString(key))
    {
    }

    /// <summary>
    /// Returns the enabled state of the state.
    /// </summary>
    public bool IsEnabled()
    {
        return valueEnabled;
    }

    /// <summary>
    /// Sets the enabled state of the state.
    /// </summary>
    public TagState SetEnabled(bool enabled)
    {
        valueEnabled = enabled;
        return this;
    }

    /// <summary>
    /// Enables the state.
    /// </summary>
    public TagState Enable()
    {
        valueEnabled = true;
        return this;
    }

    /// <summary>
    /// Disables the state.
    /// </summary>
    public TagState Disable()
    {
        valueEnabled = false;
        return this;
    }

    /// <summary>
    /// Swaps the enabled state.
    /// </summary>
    public TagState ToggleEnabled()
    {
        valueEnabled = !valueEnabled;
        return this;
    }

    /// <summary>
    /// Disables the state and sets all values to default.
    /// </summary>
    public TagState Destroy()
    {
        // Unlike Reset, this also clears the enabled flag.
        Reset();
        valueEnabled = false;
        return this;
    }

    /// <summary>
    /// Returns the value as text.
    /// </summary>
    public string GetString()
    {
        return valueString;
    }

    /// <summary>
    /// Returns the value as an integer.
    /// </summary>
    public int GetInt()
    {
        return valueInt;
    }

    /// <summary>
    /// Returns the value as a floating point.
    /// </summary>
    public float GetFloat()
    {
        return valueFloat;
    }

    /// <summary>
    /// Returns the value as an extended integer.
    /// </summary>
    public long GetLong()
    {
        return valueLong;
    }

    /// <summary>
    /// Returns the value as an extended floating point.
    /// </summary>
    public double GetDouble()
    {
        return valueDouble;
    }

    /// <summary>
    /// Returns the value as a boolean.
    /// </summary>
    public bool GetBool()
    {
        return valueBool;
    }

    /// <summary>
    /// Sets the value of the state as text.
    /// </summary>
    public TagState SetString(string val)
    {
        valueString = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state as an integer.
    /// </summary>
    public TagState SetInt(int val)
    {
        valueInt = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state as a floating point.
    /// </summary>
    public TagState SetFloat(float val)
    {
        valueFloat = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state as an extended integer.
    /// </summary>
    public TagState SetLong(long val)
    {
        valueLong = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state as an extended floating point.
    /// </summary>
    public TagState SetDouble(double val)
    {
        valueDouble = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state as a boolean.
    /// </summary>
    public TagState SetBool(bool val)
    {
        valueBool = val;
        return this;
    }

    /// <summary>
    /// Sets the value of the state to another state. Identifiers are untouched.
    /// </summary>
    public TagState Set(TagState state)
    {
        valueString = state.valueString;
        valueInt = state.valueInt;
        valueFloat = state.valueFloat;
        valueLong = state.valueLong;
        valueDouble = state.valueDouble;
        valueBool = state.valueBool;
        return this;
    }

    /// <summary>
    /// Sets the value of the state to default.
    /// </summary>
    public TagState Reset()
    {
        valueString = "";
        valueInt = 0;
        valueFloat = 0;
        valueLong = 0;
        valueDouble = 0;
        valueBool = false;
        return this;
    }

    public void UpdateReadableName(string keyReadableName)
    {
        if (keyReadableName == null)
        {
            // With no readable name supplied, the identifier itself becomes the display name.
            keyReadableName = identifier;
        }

        // Enum keys use the numeric value, so a renamed member keeps its stored state; only the
        // display name is updated, and a warning is logged.
        if (identifierName != keyReadableName)
        {
            Debug.LogWarning("Identifier display name has changed for '" + identifier + "'. Old name: '"
                             + identifierName + "', New name: '" + keyReadableName
                             + "'. This can be ignored if the enum was renamed intentionally.");
            identifierName = keyReadableName;
        }
    }

    public override string ToString()
    {
        // The display name is used here, not the lookup identifier.
        return "TAG_" + identifierName;
    }
}

/// <summary>
/// A std container of states.
/// </summary>
public class TagSystem
{
    /// <summary>
    /// Returns the internal dictionary of all states and values. This means if you removed any values then this does not represent the logical state of the system because the state defaults to false.
    /// </summary>
    public Dictionary<string, TagState> dict { get; private set; }

    /// <summary>
    /// Initializes a new system of states.
    /// </summary>
    public TagSystem()
    {
        dict = new Dictionary<string, TagState>();
    }

    /// <summary>
    /// Copies the state of one system to this system.
    /// </summary>
    public TagSystem(TagSystem tagSystem)
    {
        // Each state is cloned, so changes to states or keys in one system do not show in the other.
        dict = new Dictionary<string, TagState>();
        foreach (KeyValuePair<string, TagState> entry in tagSystem.dict)
        {
            dict.Add(entry.Key, entry.Value?.Clone());
        }
    }

    /// <summary>
    /// Resets the system dictionary to be empty.
    /// </summary>
    public TagSystem Clear()
    {
        dict.Clear();
        return this;
    }

    /// <summary>
    /// Returns a copy of the tag system.
    /// </summary>
    public TagSystem Clone()
    {
        return new TagSystem(this);
    }

    /// <summary>
    /// Returns a new system holding the same TagState objects: changing a state's value shows in
    /// both, while adding or removing keys does not.
    /// </summary>
    public TagSystem Share()
    {
        return new TagSystem { dict = new Dictionary<string, TagState>(dict) };
    }

    #region String

    /// <summary>
    /// Displays whether a tag is in a enabled state. Returns false if the tag does not exist.
    /// </summary>
    public bool IsTag(string tag)
    {
        // A missing tag reads as disabled without being created. A null tag throws from the
        // dictionary lookup.
        return dict.GetValueOrDefault(tag)?.IsEnabled() ?? false;
    }

    /// <summary>
    /// Returns true if the tag must be created, creating a new tag with false state; false if it already exists.
    /// </summary>
    private bool InitTagString(string tag)
    {
        if (!dict.ContainsKey(tag))
        {
            // String tags are keyed by the raw string, and the "TYPE-STRING_" form is only their
            // display name. A raw string like "TYPE-NUMBER_5" therefore names the same entry as
            // the long tag 5.
            dict.Add(tag, new TagState(tag, StringToDisplayString(tag)));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the tag with the given string. Creates the tag if it does not exist.
    /// </summary>
    public TagState GetTag(string tag)
    {
        InitTagString(tag);
        // Reading through GetTag always leaves an entry behind, which changes later IfExist and
        // IfNotExist results.
        return dict[tag];
    }

    /// <summary>
    /// Enables the tag.
    /// </summary>
    public TagSystem EnableTag(string tag)
    {
        InitTagString(tag);
        dict[tag].Enable();
        return this;
    }

    /// <summary>
    /// Disables the tag.
    /// </summary>
    public TagSystem DisableTag(string tag)
    {
        InitTagString(tag);
        dict[tag].Disable();
        return this;
    }

    /// <summary>
    /// Toggles the tag.
    /// </summary>
    public TagSystem ToggleTag(string tag)
    {
        InitTagString(tag);
        dict[tag].ToggleEnabled();
        return this;
    }


    #endregion

    #region Long

    /// <summary>
    /// Returns true if the tag must be created, creating a new tag with false state; false if it already exists.
    /// </summary>
    private bool InitTagLong(string tag)
    {
        if (!dict.ContainsKey(tag))
        {
            // For long tags, the display name equals the key.
            dict.Add(tag, new TagState(tag, tag));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Displays whether a tag is in a enabled state. Returns false if the tag does not exist.
    /// </summary>
    public bool IsTag(long targetTag)
    {
        string tag = LongToString(targetTag);

        return dict.GetValueOrDefault(tag)?.IsEnabled() ?? false;
    }

    /// <summary>
    /// Returns the tag with the given number. Creates the tag if it does not exist.
    /// </summary>
    public TagState GetTag(long targetTag)
    {
        string tag = LongToString(targetTag);

        InitTagLong(tag);

        return dict[tag];
    }

    /// <summary>
    /// Enables the tag.
    /// </summary>
    public TagSystem EnableTag(long targetTag)
    {
        string tag = LongToString(targetTag);

        InitTagLong(tag);

        dict[tag].Enable();
        return this;
    }

    /// <summary>
    /// Disables the tag.
    /// </summary>
    public TagSystem DisableTag(long targetTag)
    {
        string tag = LongToString(targetTag);

        InitTagLong(tag);

        dict[tag].Disable();
        return this;
    }

    /// <summary>
    /// Toggles the tag.
    /// </summary>
    public TagSystem ToggleTag(long targetTag)
    {
        string tag = LongToString(targetTag);

        InitTagLong(tag);

        dict[tag].ToggleEnabled();
        return this;
    }

    #endregion

    #region Enum

    /// <summary>
    /// Returns true if the tag must be created, creating a new tag with false state; otherwise updates its readable name and returns false.
    /// </summary>
    private bool InitTagEnum(string tag, string displayTag)
    {
        if (!dict.ContainsKey(tag))
        {
            dict.Add(tag, new TagState(tag, displayTag){});
            return true;
        }

        // On every access to an existing enum tag, the display name is refreshed from the current
        // member name.
        dict.GetValueOrDefault(tag)?.UpdateReadableName(displayTag);

        return false;
    }

    /// <summary>
    /// Displays whether a tag is in a enabled state. Returns false if the tag does not exist.
    /// </summary>
    public bool IsTag<T>(T targetTag) where T : Enum
    {
        string tag = EnumToString(targetTag);

        TagState tagState = dict.GetValueOrDefault(tag);
        // The display name is refreshed on a read, but a missing tag is not created.
        tagState?.UpdateReadableName(EnumToDisplayString(targetTag));

        return tagState?.IsEnabled() ?? false;
    }

    /// <summary>
    /// Returns the tag with the given enum. Creates the tag if it does not exist.
    /// </summary>
    public TagState GetTag<T>(T targetTag) where T : Enum
    {
        string tag = EnumToString(targetTag);

        InitTagEnum(tag, EnumToDisplayString(targetTag));

        return dict[tag];
    }

    /// <summary>
    /// Enables the tag.
    /// </summary>
    public TagSystem EnableTag<T>(T targetTag) where T : Enum
    {
        string tag = EnumToString(targetTag);

        InitTagEnum(tag, EnumToDisplayString(targetTag));

        dict[tag].Enable();
        return this;
    }

    /// <summary>
    /// Disables the tag.
    /// </summary>
    public TagSystem DisableTag<T>(T targetTag) where T : Enum
    {
        string tag = EnumToString(targetTag);

        InitTagEnum(tag, EnumToDisplayString(targetTag));

        dict[tag].Disable();
        return this;
    }

    /// <summary>
    /// Toggles the tag.
    /// </summary>
    public TagSystem ToggleTag<T>(T targetTag) where T : Enum
    {
        string tag = EnumToString(targetTag);

        InitTagEnum(tag, EnumToDisplayString(targetTag));

        dict[tag].ToggleEnabled();
        return this;
    }

    #endregion

    /// <summary>
    /// Converts the given enum into a string that can be used as a lookup in the tag system.
    /// </summary>
    public static String EnumToString<T>(T enumValue) where T : Enum
    {
        // Formatting with "0" gives the underlying integer, so member value 3 of enum Foo becomes
        // "TYPE-ENUM_Foo_3". Renumbering a member changes its key. Same-named enums in different
        // namespaces share keys, because Name excludes the namespace.
        return "TYPE-ENUM_" + typeof(T).Name + "_" + Convert.ToDecimal(enumValue).ToString("0");
    }

    /// <summary>
    /// Converts the given enum into a string that is visible to the developer. Do not use in production context.
    /// </summary>
    public static String EnumToDisplayString<T>(T enumValue) where T : Enum
    {
        // Enum.GetName returns null for a value with no named member, so the display string then
        // ends with the underscore.
        return "TYPE-ENUM_" + typeof(T).Name + "_" + Enum.GetName(typeof(T), enumValue);
    }

    /// <summary>
    /// Converts the long parameter into a string that can be used as a lookup in the tag system.
    /// </summary>
    public static String LongToString(long longValue)
    {
        return "TYPE-NUMBER_" + longValue.ToString();
    }

    /// <summary>
    /// Converts the given string into a string that can be used as a lookup in the tag system without possibility of collision with other types.
    /// </summary>
    public static String StringToDisplayString(string stringValue)
    {
        return "TYPE-STRING_" + stringValue;
    }
}
