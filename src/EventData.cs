/*
 * Describes one game event as a fluent builder plus a small turn-driven state machine. Setup calls
 * chain on the returned instance to set text, image, choices, blocking flags and start and end
 * turns. Once the ship manager holds this instance as its current event, IncrementTurn,
 * SetStartTurn and SetEndTurn rerun ValidateState, which fires startAction, turnAction and
 * endAction in order and then clears the current event. The started and ended flags are never
 * reset, so an instance goes through its lifecycle once.
 */
using System;
using System.Collections.Generic;
using Febucci.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventData {
    public List<(GameItem choiceItem, Func<bool> choiceEnabled, Func<bool> choiceShow, Action choiceAction)> choices = new List<(GameItem choiceItem, Func<bool> choiceEnabled, Func<bool> choiceShow, Action choiceAction)>();

    public string title { get; set; }
    public RichTextBuilder text { get; set; }
    public string imagePath { get; set; }
    public int turns; // Turn increase condition if an event does not depend on ship travel/stay actions
    public int startTurn; // Event is started turn
    public int endTurn; // Event is ended turn (including lost if event has lose modality):
    public bool blockStation; // Cannot use station menu while event not finished
    public bool blockTravel; // Cannot travel while event not finished
    public bool blockTurns; // If event not dependent on travel, this blocks turn counting until event finish

    private bool isEventStarted = false; // Counter to ensure single start action
    private bool isEventEnded = false; // Counter to ensure single end action
    public Func<bool> canEndFunc; // Use for custom cases
    public Action<EventData> startAction; // Used for starting event
    public Action<EventData> turnAction; // Used for event things over time
    public Action<EventData> endAction; // Used for applying rewards/punishments

    public EventData() {
        turns = 0;
        startTurn = 0;
        // int.MaxValue means turn counting alone never ends the event; it needs SetEndTurn or
        // ForceEnd.
        endTurn = int.MaxValue;
    }

    public EventData SetText(string title, string text) {
        this.title = title;
        // Replaces any earlier text with a fresh builder, so SetText must come before AddText,
        // which appends to the existing builder.
        this.text = new RichTextBuilder().Add(text);
        return this;
    }

    public EventData SetText(string title, RichTextBuilder text) {
        this.title = title;
        this.text = new RichTextBuilder().Add(text);
        return this;
    }

    public void AddText(string text) {
        this.text = this.text.Add(text);
    }

    public void AddText(RichTextBuilder text) {
        this.text = this.text.Add(text);
    }

    public EventData SetImage(string imagePath) {
        // Callers pass only the name inside the EventCards/ folder.
        this.imagePath = "EventCards/" + imagePath;
        return this;
    }

    /// <summary>
    /// Null items are ignored; GameItemElement instances get background values 1 and 1 here and 0.5
    /// and 0.5 in OnChoiceDisable.
    /// </summary>
    public static void OnChoiceEnable(GameItem choiceItem) {
        if(choiceItem != null) {
            choiceItem.activateDefault = true;
            choiceItem.forceDisableActivate = false;

            if(choiceItem is GameItemElement choice) {
                choice.ToggleBackground(true, 1, 1);
            }
        }
    }

    public static void OnChoiceDisable(GameItem choiceItem) {
        if(choiceItem != null) {
            choiceItem.activateDefault = false;
            choiceItem.forceDisableActivate = true;

            if(choiceItem is GameItemElement choice) {
                choice.ToggleBackground(true, 0.5f, 0.5f);
            }
        }
    }

    public EventData AddCustomChoice(GameItem choiceItem, Func<bool> choiceEnabled = null, Func<bool> choiceShow = null, Action choiceAction = null) {
        if(choiceItem != null) {
            choices.Add((choiceItem, choiceEnabled, choiceShow, choiceAction));
        }

        return this;
    }

    public EventData AddChoice(GameItem choiceItem, string name, string description = "", Func<bool> choiceEnabled = null, Func<bool> choiceShow = null, Action choiceAction = null) {
        if(choiceItem != null) {
            choiceItem.name = name;
            choiceItem.shortDescription = description;

            // Unlike AddCustomChoice, this overwrites the item's name and description and passes
            // it through OverlayHelper first; both skip null items.
            OverlayHelper.TransformItemChoice(choiceItem, false);
            choices.Add((choiceItem, choiceEnabled, choiceShow, choiceAction));
        }

        return this;
    }

    /// <summary>
    /// Starts at -1 so the first ValidateState after start always fires turnAction, even at turn 0.
    /// </summary>
    private int previousValidateTurn = -1;

    public EventData SetStartTurn(int turn) {
        startTurn = turn;
        // ValidateState returns at once while this is not the current event, so setting turns
        // during construction triggers nothing.
        ValidateState();
        return this;
    }

    public EventData SetEndTurn(int turn) {
        endTurn = turn;
        ValidateState();
        return this;
    }

    public EventData BlockAll() {
        blockStation = true;
        blockTravel = true;
        blockTurns = true;
        return this;
    }

    public EventData BlockStation() {
        blockStation = true;
        return this;
    }

    public EventData BlockTravel() {
        blockTravel = true;
        return this;
    }

    public EventData BlockTurns() {
        blockTurns = true;
        return this;
    }

    public EventData IncrementTurn() {
        turns += 1;
        ValidateState();
        return this;
    }

    public bool IsRunning() {
        return isEventStarted && !isEventEnded && GameMaster.current.shipManager.currentEvent == this;
    }

    /// <summary>
    /// Start, turn and end are checked in that order, so one call can run all three. With startTurn
    /// 0 and endTurn 2: at turn 0 it runs startAction and turnAction; at turn 1 turnAction; at turn
    /// 2 turnAction, then endAction, then it clears the current event. A repeat call with unchanged
    /// turns runs nothing.
    /// </summary>
    public EventData ValidateState() {
        if(GameMaster.current.shipManager.currentEvent != this) {
            return this;
        }
        // Start if not started
        if(turns >= startTurn && !isEventStarted && !isEventEnded) {
            startAction?.Invoke(this);
            isEventStarted = true;
        }

        // Turn up is turn changed
        if(turns != previousValidateTurn && isEventStarted && !isEventEnded) {
            turnAction?.Invoke(this);
        }
        previousValidateTurn = turns;

        // End if not ended
        if(turns >= endTurn && isEventStarted && !isEventEnded) {
            endAction?.Invoke(this);
            isEventEnded = true;
        }

        // Nullify event if ended
        if(isEventStarted && isEventEnded) {
            // Once cleared, every later call on this instance returns early.
            GameMaster.current.shipManager.currentEvent = null;
        }
        return this;
    }

    public EventData ForceStart() {
        if(GameMaster.current.shipManager.currentEvent != this) {
            return this;
        }
        // Starts regardless of startTurn; the ValidateState call after it may still run turnAction
        // and end the event if turns already reach endTurn.
        if(!isEventStarted && !isEventEnded) {
            startAction?.Invoke(this);
            isEventStarted = true;
        }
        ValidateState();
        return this;
    }

    public EventData ForceEnd() {
        if(GameMaster.current.shipManager.currentEvent != this) {
            return this;
        }
        // An event that never started cannot be force-ended.
        if(isEventStarted && !isEventEnded) {
            endAction?.Invoke(this);
            isEventEnded = true;
        }
        ValidateState();
        return this;
    }
}
