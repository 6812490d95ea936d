/*
 * Models one node of a branching conversation as a mutable object set up through chained setters
 * that return the same instance. Each choice is a tuple of the GameItem shown to the player, an
 * optional follow-up Dialogue and an optional Action; the lookups scan this list and return the
 * first tuple whose item compares equal. Availability is layered: hidden implies disabled, and a
 * choice is offered only while its follow-up is neither and its item reports it may and can be
 * activated. Start and end actions and a lazily created next dialogue let nodes be chained into a
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Dialogue
{
    public string title;
    public RichTextBuilder text;
    public string plainText;
    public Sprite portrait;
    public int seenTimes = 0;
    /// <summary>
    /// Both predicates receive this dialogue so they can read its own fields, such as seenTimes; a
    /// null predicate counts as false in IsDisabled and IsHidden.
    /// </summary>
    public Func<Dialogue, bool> isDisabledFunc;
    public Func<Dialogue, bool> isHiddenFunc;
    public bool forceDisabled;
    public bool forceHidden;
    /// <summary>
    /// Item1 is the choice item, Item2 the dialogue it leads to, Item3 the action; Item2 and Item3
    /// may be null. Insertion order is kept, and a duplicate item shadows later entries in every
    /// Find lookup.
    /// </summary>
    public List<(GameItem, Dialogue, Action)> choices = new List<(GameItem, Dialogue, Action)>();
    public bool isDummyChoiceDialogue;
    public Action startAction;
    public Action endAction;
    public bool isEndActionExecuted;
    public float endActionDelay = 1.1f;
    /// <summary>
    /// Three priority levels ordered important 6, default 5, reaction 4; new dialogues start at the
    /// default.
    /// </summary>
    public const int IMPORTANT_PRIORITY = 6;
    public const int DEFAULT_PRIORITY = 5;
    public const int REACTION_PRIORITY = 4;
    public int priority = DEFAULT_PRIORITY;
    public bool isMainDialog;
    public Dialogue nextDialogue;

    public Dialogue AddCustomChoice(GameItem choiceItem, Dialogue choiceNextDialogue = null, Action choiceAction = null)
    {
        // A null item is dropped without error, and the chain still returns this.
        if (choiceItem != null)
        {
            choices.Add((choiceItem, choiceNextDialogue, choiceAction));
        }
        return this;
    }

    public Dialogue AddChoice(GameItem choiceItem, string name, string description = "", Dialogue choiceNextDialogue = null, Action choiceAction = null, Func<bool> choiceEnabled = null)
    {
        if (choiceItem != null)
        {
            choiceItem.name = name;
            choiceItem.shortDescription = description;
            // Clears the item's state, effects, features and targeting callbacks, so anything set
            // on it earlier besides name and description does not survive.
            OverlayHelper.TransformItemChoice(choiceItem);
            // The condition is stored on the follow-up dialogue and replaces any isDisabledFunc it
            // already had; a choice with no follow-up has nowhere to keep it.
            if (choiceEnabled != null) {
                if (choiceNextDialogue == null) {
                    Debug.LogWarning($"AddChoice: choiceEnabled ignored for '{name}' because it has no choiceNextDialogue to carry the condition.");
                } else {
                    choiceNextDialogue.isDisabledFunc = _ => !choiceEnabled();
                }
            }
            choices.Add((choiceItem, choiceNextDialogue, choiceAction));
        }
        return this;
    }

    public bool IsChoiceEnabledAt(int index) {
        // Out-of-range indexes count as disabled. Unlike IsChoiceEnabled, this ignores whether the
        // item itself may be activated; a hidden follow-up still counts as disabled through
        // IsDisabled.
        if (index < 0 || index >= choices.Count) return false;
        Dialogue nextDialogue = choices[index].Item2;
        return nextDialogue == null || !nextDialogue.IsDisabled();
    }

    public Dialogue AddChoiceTargetable(GameItem choiceItem, string name, string description = "", Dialogue choiceNextDialogue = null, Action choiceAction = null)
    {
        if (choiceItem != null)
        {
            choiceItem.name = name;
            choiceItem.shortDescription = description;
            // Unlike AddChoice, the item is not passed through TransformItemChoice, so its state
            // and activation callbacks are kept; only stacking, slot capacity and inventory rules
            // are overridden, and removal is allowed here while TransformItemChoice forbids it.
            choiceItem.mayStackItemFunc = (_, _) => { return false; };
            choiceItem.mayInventoryAddItemFunc = (_, _) => { return true; };
            choiceItem.maxSlotAddItemFunc = (_, _, _) => { return 1; };
            choiceItem.mayInventoryRemoveItemFunc = (_, _) => { return true; };
            choices.Add((choiceItem, choiceNextDialogue, choiceAction));
        }
        return this;
    }

    public bool HasChoices()
    {
        // True as soon as one choice passes IsChoiceEnabled; an empty list or all-blocked choices
        // give false.
        foreach (var tuple in choices)
        {
            GameItem choiceItem = tuple.Item1;
            if (IsChoiceEnabled(choiceItem))
            {
                return true;
            }
        }
        return false;
    }

    public bool IsChoiceEnabled(GameItem choiceItem)
    {
        if (HasChoice(choiceItem))
        {
            Dialogue nextDialogue = FindChoiceDialogue(choiceItem);
            if (nextDialogue == null || (!nextDialogue.IsDisabled() && !nextDialogue.IsHidden()))
            {
                // Beyond the follow-up dialogue, the item itself must report both that it may and
                // that it can be activated.
                if (choiceItem.MayActivateSlotItem() && choiceItem.CanActivateSlotItem())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /**
        Returns true if the dialogue has a matching GameItem
    */
    public bool HasChoice(GameItem choiceItem)
    {
        foreach (var tuple in choices)
        {
            if (tuple.Item1 == choiceItem)
            {
                return true;
            }
        }
        return false;
    }


    /**
        Returns a non null action if there is a match
    */
    public Action FindChoiceAction(GameItem choiceItem)
    {
        foreach (var tuple in choices)
        {
            if (tuple.Item1 == choiceItem)
            {
                return tuple.Item3;
            }
        }
        return null;
    }

    /**
        Returns a non null dialogue if there is a match
    */
    public Dialogue FindChoiceDialogue(GameItem choiceItem)
    {
        foreach (var tuple in choices)
        {
            if (tuple.Item1 == choiceItem)
            {
                return tuple.Item2;
            }
        }
        return null;
    }

    public Dialogue SetText(string title, string text)
    {
        this.title = title;
        // The rich text builder is created with width 100, and plainText keeps the raw string.
        this.text = new RichTextBuilder(100).Add(text);
        this.plainText = text;
        return this;
    }

    public Dialogue SetText(string title, RichTextBuilder text)
    {
        this.title = title;
        // The given builder is added into a fresh one rather than stored; plainText is not touched
        // and keeps whatever an earlier SetText left.
        this.text = new RichTextBuilder(100).Add(text);
        return this;
    }

    public Dialogue SetDummy()
    {
        isDummyChoiceDialogue = true;
        return this;
    }

    public Dialogue SetPortrait(string atlasPath, string spriteName)
    {
        portrait = RenderHandler.LoadFromAtlas(atlasPath, spriteName);
        return this;
    }

    public Dialogue SetPortrait(Sprite portrait)
    {
        this.portrait = portrait;
        return this;
    }

    public Dialogue ForceDisable()
    {
        forceDisabled = true;
        return this;
    }

    public Dialogue RemoveForceDisable()
    {
        forceDisabled = false;
        return this;
    }

    public Dialogue ForceHide()
    {
        forceHidden = true;
        return this;
    }

    public Dialogue RemoveForceHide()
    {
        forceHidden = false;
        return this;
    }

    public Dialogue SetStartAction(Action startAction)
    {
        this.startAction = startAction;
        return this;
    }

    public Dialogue SetEndAction(Action endAction)
    {
        this.endAction = endAction;
        return this;
    }

    public Dialogue NextDialogue()
    {
        // Created on first request and reused afterwards, inheriting this dialogue's priority at
        // that moment; later priority changes here do not reach it.
        if (nextDialogue == null)
        {
            nextDialogue = new Dialogue();
            nextDialogue.priority = priority;
        }
        return nextDialogue;
    }

    public Dialogue SetNextDialogue(Dialogue dialogue)
    {
        nextDialogue = dialogue;
        return this;
    }

    public void SetUnique()
    {
        // Hidden once seenTimes reaches 1, that is, after the dialogue has been seen once.
        isHiddenFunc = (d) => { return d.seenTimes >= 1; };
    }

    public bool IsDisabled()
    {
        // Hidden dialogues always count as disabled, so callers that only check IsDisabled also
        // exclude hidden ones.
        if (IsHidden()) return true;
        return (isDisabledFunc?.Invoke(this) ?? false) || forceDisabled;
    }

    public bool IsHidden()
    {
        return (isHiddenFunc?.Invoke(this) ?? false) || forceHidden;
    }

    public void SetPriority(int priority)
    {
        this.priority = priority;
    }

    public void ExecuteEndAction()
    {
        // The flag is set before invoking, so the end action runs at most once per dialogue even
        // if it calls ExecuteEndAction again; nothing here resets it.
        if (isEndActionExecuted || endAction == null) return;
        isEndActionExecuted = true;
        endAction();
    }
}
