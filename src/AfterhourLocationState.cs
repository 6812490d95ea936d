/*
 * Holds the data side of afterhour events: each location's saved progress (visits, named counters,
 * running events with their end day) and the event definitions with their effect lines. A
 * definition is built fluently through AddEffect and Every, which both return the same instance.
 * Its effects feed GetTone, GetEffectTexts and GetModifier. Every text delegate goes through
 * Resolve, so a null or throwing provider yields an empty string.
 */
using DG.Tweening;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>An event running at a location until the stored day.</summary>
public class AfterhourActiveEvent
{
    public string eventId = "";
    public int endsOnDay;
}

/// <summary>
/// Progress of one afterhour location: visit count, counters and running events.
/// </summary>
public class AfterhourLocationState
{
    public int visits;
    public int lastVisitDay;
    public Dictionary<string, int> counters = new Dictionary<string, int>();
    /// <summary>
    /// The methods below cope with these collections being null: reads fall back to a default,
    /// while SetCounter and FindActive put a fresh empty collection in place.
    /// </summary>
    public List<AfterhourActiveEvent> activeEvents = new List<AfterhourActiveEvent>();

    public int GetCounter(string key, int fallback = 0)
    {
        // A null dictionary or a missing key gives the fallback, e.g. GetCounter("x", 5) on an
        // empty state returns 5.
        return counters != null && counters.TryGetValue(key, out int value) ? value : fallback;
    }

    public void SetCounter(string key, int value)
    {
        if (counters == null) counters = new Dictionary<string, int>();
        counters[key] = value;
    }

    public AfterhourActiveEvent FindActive(string eventId)
    {
        if (activeEvents == null) activeEvents = new List<AfterhourActiveEvent>();
        // Returns the first entry with a matching id, or null when that event is not running here.
        foreach (AfterhourActiveEvent active in activeEvents)
            if (active.eventId == eventId) return active;
        return null;
    }
}

/// <summary>One effect line of an event. modifierKey names the value it changes.</summary>
public class AfterhourEffect
{
    public Func<string> text;
    public string modifierKey;
    public float modifierValue;
    public AfterhourEffectPolarity polarity;

    public AfterhourEffect()
    {
    }

    public AfterhourEffect(Func<string> text, string modifierKey = null, float modifierValue = 0f, AfterhourEffectPolarity polarity = AfterhourEffectPolarity.Neutral)
    {
        this.text = text;
        this.modifierKey = modifierKey;
        this.modifierValue = modifierValue;
        this.polarity = polarity;
    }
}

/// <summary>
/// A registered afterhour event type.
/// </summary>
public class AfterhourEventDefinition
{
    public string id;
    public string locationId;
    public string source = "vanilla";
    public Func<string> title;
    public Func<string> description;
    public List<AfterhourEffect> effects = new List<AfterhourEffect>();
    public Nullable<AfterhourEventTone> toneOverride;
    public int durationDays = 1;
    public float dailyChancePercent;
    public bool closesLocation;
    /// <summary>
    /// Left empty, IsScheduledOn is false for every day.
    /// </summary>
    public List<AfterhourWeekday> weekdays = new List<AfterhourWeekday>();
    public Func<bool> canStart;
    public Action onStart;
    public Action onEnd;

    public string GetTitle() { return Resolve(title); }
    public string GetDescription() { return Resolve(description); }

    public AfterhourEventDefinition AddEffect(Func<string> text, string modifierKey = null, float modifierValue = 0f, AfterhourEffectPolarity polarity = AfterhourEffectPolarity.Neutral)
    {
        effects.Add(new AfterhourEffect(text, modifierKey, modifierValue, polarity));
        // Returning this lets calls chain, e.g. definition.AddEffect(...).Every(...).
        return this;
    }

    public AfterhourEventDefinition Every(params AfterhourWeekday[] days)
    {
        // Duplicates are skipped, so Every(d, d) adds d once.
        foreach (AfterhourWeekday day in days)
            if (!weekdays.Contains(day)) weekdays.Add(day);
        return this;
    }

    public bool IsScheduledOn(int dayCounter)
    {
        // The day counter is folded onto a seven-day cycle: day 9 gives 9 % 7 = 2, the weekday
        // whose value is 2.
        return weekdays != null && weekdays.Contains((AfterhourWeekday)(dayCounter % 7));
    }

    /// <summary>The explicit tone wins, otherwise the tone follows the effect polarities.</summary>
    public AfterhourEventTone GetTone()
    {
        if (toneOverride.HasValue) return toneOverride.Value;
        bool good = false;
        bool bad = false;
        if (effects != null)
        {
            foreach (AfterhourEffect effect in effects)
            {
                if (effect.polarity == AfterhourEffectPolarity.Good) good = true;
                else if (effect.polarity == AfterhourEffectPolarity.Bad) bad = true;
            }
        }
        // The result is Good only when some effect is Good and none is Bad. A mix of both, only
        // Neutral effects, or no effects at all gives Mixed.
        if (good && !bad) return AfterhourEventTone.Good;
        if (bad && !good) return AfterhourEventTone.Bad;
        return AfterhourEventTone.Mixed;
    }

    public List<string> GetEffectTexts()
    {
        List<string> lines = new List<string>();
        if (effects == null) return lines;
        foreach (AfterhourEffect effect in effects)
        {
            string resolved = Resolve(effect.text);
            // Empty or failed texts are dropped, so the list can be shorter than effects.
            if (!string.IsNullOrEmpty(resolved)) lines.Add(resolved);
        }
        return lines;
    }

    /// <summary>Sum of this event's modifier values for the key.</summary>
    public float GetModifier(string key)
    {
        float total = 0f;
        // Effects with other keys add nothing. Two effects on the same key with 0.1 and 0.2 sum to
        // 0.3, and AfterhourLocation.GetModifier adds these totals over every running event.
        if (effects == null || string.IsNullOrEmpty(key)) return total;
        foreach (AfterhourEffect effect in effects)
            if (effect.modifierKey == key) total += effect.modifierValue;
        return total;
    }

    private string Resolve(Func<string> provider)
    {
        if (provider == null) return "";
        try
        {
            return provider() ?? "";
        }
        catch (Exception e)
        {
            // A throwing provider is logged with the event id and read as empty, so one bad
            // delegate cannot break a text display.
            Debug.LogError($"[AfterhourEvents] event '{id}' text provider threw: {e}");
            return "";
        }
    }
}
