/*
 * Polls every registered event trigger, installs each acceptable event it produces on the ship
 * manager, and shows it. EventTrigger hooks return nullable bools where null means no opinion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class EventTrigger : PriorityTrigger {
    public virtual bool? Filter() {
        return null;
    }

    public virtual bool? Trigger() {
        return null;
    }

    public virtual bool? OverrideExistingEvent(EventData currentEvent) {
        return null;
    }

    public virtual EventData GenerateEvent() {
        return null;
    }
}

public class EventTriggerManager : MonoBehaviour {
    public static EventTriggerManager current { get; private set; }
    public List<EventTrigger> eventTriggerList { get; } = new List<EventTrigger>();

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)] void Awake() {
        current = this;

        PriorityTrigger.InitBehaviours(eventTriggerList);
    }

    public void CheckEventTriggers() {
        // Triggers run highest priority first, as sorted by InitBehaviours; an exception in one is
        // swallowed and the loop moves on.
        foreach(var triggerBehaviour in eventTriggerList) {
            try {
                var filter = triggerBehaviour.Filter();
                if(filter.HasValue && filter.Value == false) continue;

                var trigger = triggerBehaviour.Trigger();
                // Filter blocks only on an explicit false, but Trigger and OverrideExistingEvent
                // must return true; null counts as no.
                if(!(trigger ?? false)) continue;

                // If there is event override choice, check for it and skip trigger if needed
                var currentEvent = GameMaster.current.shipManager.currentEvent;
                if(currentEvent != null) {
                    var overridePass = triggerBehaviour.OverrideExistingEvent(currentEvent);
                    if (!(overridePass ?? false)) continue;
                }

                var eventData = triggerBehaviour.GenerateEvent();
                if (eventData == null) continue;

                // The loop continues, so later triggers see this event as current and must
                // override it to replace it.
                GameMaster.current.shipManager.SetEvent(eventData);
                OverlayHandler.current.ShowEvent();
            } catch(Exception) {}
        }
    }
}
