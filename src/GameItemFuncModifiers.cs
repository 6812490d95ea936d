using System;
using UnityEngine;
using UnityEngine.UI;

//
// MODIFIERS
//

/// <summary>
/// Modifies an existing GridShape to the given specifications.
/// </summary>
public class ItemShapeModifier : GridShapeBuilder
{
    public readonly Func<Byte, Byte, Byte> operation;

    /// <summary>
    /// Higher priority modifiers get applied after lower priority. Ties will begin with latest index in the list regardless of sorting function.
    /// </summary>
    public readonly int priority;

    /// <summary>
    /// A null operation falls back to DefaultOperation, so the stored operation is never null.
    /// </summary>
    public ItemShapeModifier(Func<Byte, Byte, Byte> operation = null, int priority = 0)
    {
        if (operation == null)
        {
            operation = DefaultOperation;
        }

        this.operation = operation;
        this.priority = priority;
    }

    /// <summary>
    /// Any nonzero target cell overrides the source, and a zero target cell keeps the source. For
    /// example, source 3 with target 0 gives 3, and source 3 with target 5 gives 5.
    /// </summary>
    private Byte DefaultOperation(Byte sourceData, Byte targetData)
    {
        if (targetData > 0)
        {
            return targetData;
        }

        return sourceData;
    }
}

/// <summary>
/// Stores a sprite to potentially display over the image of an item at a location.
/// Applied after shape and priority sorted.
/// </summary>
public struct ItemSpriteModifier
{
    public readonly Sprite sprite;

    /// <summary>
    /// The position of the image on the item.
    /// </summary>
    public readonly Vector2 position;

    /// <summary>
    /// The orientation of the sprite counter clockwise.
    /// </summary>
    public readonly int orientation;

    public readonly bool isFlipped;

    /// <summary>
    /// Higher priority modifiers get applied after lower priority. Ties will begin with latest index in the list regardless of sorting function.
    /// </summary>
    public readonly int priority;

    public readonly bool haveMask;
    public readonly Color color;

    public ItemSpriteModifier(Sprite sprite, Vector2 position, int orientation = 0, bool isFlipped = false,
        int priority = 0, bool haveMask = false, Color color = default)
    {
        this.sprite = sprite;
        this.position = position;
        this.orientation = orientation;
        this.isFlipped = isFlipped;
        this.priority = priority;
        this.haveMask = haveMask;
        // Color's default is transparent black (0,0,0,0), and it is replaced with white. An
        // explicitly passed transparent black is therefore also turned into white.
        this.color = color == default ? Color.white : color;
    }
}

/// <summary>
/// Applies a modifier to the state machine of the Item. All modifiers stack simultaneously and are sorted priority.
/// </summary>
public class ItemStateModifier : TagState
{
    /// <summary>
    /// The type of changes that are made.
    /// </summary>
    public enum Operation
    {
        Set,
        Clear,
        Add,
        Mult,
        Enable,
        Disable,
        Toggle,
        SetEnabled,
        Destroy
    }

    /// <summary>
    /// All modifiers are setup at the same time. They will only trigger before the end of the frame.
    /// </summary>
    public enum Condition
    {
        Any, // Always true
        IfEnabled,
        IfDisabled,
        IfExist,
        IfNotExist,
    }

    /// <summary>
    /// The type of changes that are made.
    /// </summary>
    public readonly Operation operation;

    /// <summary>
    /// The type of condition to be met before the condition applies.
    /// </summary>
    public readonly Condition condition;

    /// <summary>
    /// Higher priority modifiers get applied after lower priority. Ties will begin with latest index in the list regardless of sorting function.
    /// </summary>
    public readonly int priority;

    public ItemStateModifier SetString(string val)
    {
        valueString = val;
        return this;
    }

    public ItemStateModifier SetInt(int val)
    {
        valueInt = val;
        return this;
    }

    public ItemStateModifier SetFloat(float val)
    {
        valueFloat = val;
        return this;
    }

    public ItemStateModifier SetLong(long val)
    {
        valueLong = val;
        return this;
    }

    public ItemStateModifier SetDouble(double val)
    {
        valueDouble = val;
        return this;
    }

    public ItemStateModifier SetBool(bool val)
    {
        valueBool = val;
        return this;
    }

    public ItemStateModifier SetEnabled(bool val)
    {
        valueEnabled = val;
        return this;
    }

    public static ItemStateModifier Create(string key, Operation operation = Operation.Enable,
        Condition condition = Condition.Any, int priority = 0)
    {
        // A string key doubles as its own display key here, with no type prefix added.
        return new ItemStateModifier(key, key, operation, condition, priority);
    }

    public static ItemStateModifier Create(long keyValue, Operation operation = Operation.Enable,
        Condition condition = Condition.Any, int priority = 0)
    {
        // The key and display key are both the "TYPE-NUMBER_" form, matching how TagSystem names
        // long tags.
        string key = TagSystem.LongToString(keyValue);
        return new ItemStateModifier(key, key, operation, condition, priority);
    }

    public static ItemStateModifier Create<T>(T keyValue, Operation operation = Operation.Enable,
        Condition condition = Condition.Any, int priority = 0)
        where T : Enum
    {
        // The lookup key uses the enum's numeric value and the display key uses its member name,
        // so the two differ for enum tags.
        return new ItemStateModifier(TagSystem.EnumToString(keyValue), TagSystem.EnumToDisplayString(keyValue),
            operation, condition, priority);
    }

    private ItemStateModifier(string key, string displayKey, Operation operation, Condition condition, int priority)
        : base(key, displayKey)
    {
        this.operation = operation;
        this.condition = condition;
        this.priority = priority;
    }

    /// <summary>
    /// The enabled flag is not copied; only the six values are overwritten.
    /// </summary>
    private void ApplySet(TagState state)
    {
        // Set
        state.valueString = valueString;
        state.valueInt = valueInt;
        state.valueFloat = valueFloat;
        state.valueLong = valueLong;
        state.valueDouble = valueDouble;
        state.valueBool = valueBool;
    }

    private void ApplyAdd(TagState state)
    {
        // Add
        state.valueString += valueString;
        state.valueInt += valueInt;
        state.valueFloat += valueFloat;
        state.valueLong += valueLong;
        state.valueDouble += valueDouble;
        // For a bool, Add is a logical or: the target becomes true if either side is true.
        state.valueBool |= valueBool;
    }

    private void ApplyMult(TagState state)
    {
        // Mult
        state.valueString += valueString;
        // Integer products wrap in C#'s default unchecked context instead of throwing. A Mult
        // modifier whose value was never set multiplies by 0 and zeroes every number.
        state.valueInt *= valueInt;
        state.valueFloat *= valueFloat;
        state.valueLong *= valueLong;
        state.valueDouble *= valueDouble;
        // For a bool, Mult is a logical and: the target stays true only if both sides are true.
        state.valueBool &= valueBool;
    }

    /// <summary>
    /// Returns true only when an operation was carried out. Returns false when the identifier or
    /// system is null, when the condition fails, or when an operation finds nothing to do.
    /// </summary>
    public bool Apply(TagSystem system)
    {
        if (identifier == null)
        {
            return false;
        }

        if (system == null)
        {
            return false;
        }

        // IsTag is false for a missing tag as well as a disabled one. IfEnabled therefore also
        // fails on a missing tag, and IfDisabled passes on it.
        if (condition == Condition.IfEnabled && !system.IsTag(identifier))
        {
            return false;
        }

        if (condition == Condition.IfDisabled && system.IsTag(identifier))
        {
            return false;
        }

        // Existence means an entry is present in the dictionary, enabled or not. Any GetTag call,
        // including a read, creates that entry.
        if (condition == Condition.IfExist && !system.dict.ContainsKey(identifier))
        {
            return false;
        }

        if (condition == Condition.IfNotExist && system.dict.ContainsKey(identifier))
        {
            return false;
        }


        switch (operation)
        {
            case Operation.Set:
            {
                // GetTag creates the tag if it is absent, so Set, Add, Mult and SetEnabled also
                // work on tags that did not exist yet.
                TagState state = system.GetTag(identifier);
                ApplySet(state);
            }
                break;
            case Operation.Clear:
            {
                // only clear the state if it exists
                if (!system.dict.ContainsKey(identifier))
                {
                    return false;
                }

                TagState state = system.GetTag(identifier);
                // Reset clears the values but leaves the enabled flag as it was.
                state.Reset();
            }
                break;
            case Operation.Add:
            {
                TagState state = system.GetTag(identifier);
                ApplyAdd(state);
            }
                break;
            case Operation.Mult:
            {
                TagState state = system.GetTag(identifier);
                ApplyMult(state);
            }
                break;
            case Operation.Enable:
                // Returns false when the tag is already enabled, so true here means the state
                // actually changed.
                if (system.IsTag(identifier))
                {
                    return false;
                }

                system.EnableTag(identifier);
                break;
            case Operation.Disable:
                // Disable only reports false for a missing tag; disabling a tag that exists but is
                // already disabled still returns true.
                if (!system.dict.ContainsKey(identifier))
                {
                    return false;
                }

                system.DisableTag(identifier);
                break;
            case Operation.Toggle:
                // A missing tag is created disabled and then flipped, so toggling an absent tag
                // enables it.
                system.ToggleTag(identifier);
                break;
            case Operation.SetEnabled:
            {
                TagState state = system.GetTag(identifier);
                state.SetEnabled(valueEnabled);
            }
                break;
            case Operation.Destroy:
                if (!system.dict.ContainsKey(identifier))
                {
                    return false;
                }

                TagState stateToDestroy = system.GetTag(identifier);
                // Destroy resets the values and disables the tag but keeps the entry, so IfExist
                // still passes afterwards.
                stateToDestroy.Destroy();
                break;

            default:
                return false;
        }

        return true;
    }
}
