using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Storyline day gates, respaced per save.
///
/// Each storyline gets an anchor: the day it first becomes eligible, chosen
/// once per save and kept in the save's StoreClientData. Saves that predate
/// the anchors are seeded with the nominal days. A storyline that is new to a
/// save whose nominal day has already passed is placed on the first day after
/// <see cref="GRACE_DAYS"/> that keeps <see cref="SPACING_DAYS"/> away from
/// every other anchor.
/// </summary>
public static class StorylineSchedule
{
    /// <summary>
    /// These ids key storylineAnchors in save data; changing a value orphans anchors already saved
    /// under the old one.
    /// </summary>
    public const string GEORGIO = "georgio";
    public const string LUN = "lun";
    public const string ELEANOR = "eleanor";
    public const string NELLIS = "nellis";
    public const string SERPICO = "serpico";

    /// <summary>Days after today before a catch-up anchor may land.</summary>
    public const int GRACE_DAYS = 2;

    /// <summary>Minimum distance, in days, between a catch-up anchor and any other anchor.</summary>
    public const int SPACING_DAYS = 4;

    /// <summary>The day each storyline is anchored near, on a fresh save.</summary>
    public static int Nominal(string id)
    {
        switch (id)
        {
            case GEORGIO: return 6;
            case LUN:     return 11;
            case NELLIS:  return 21;
            case ELEANOR: return 23;
            case SERPICO: return 40;
            default:      return int.MaxValue;
        }
    }

    /// <summary>
    /// Read on every call, so each method uses the current save's data.
    /// </summary>
    static StoreClientData Data { get { return PlayerStore.Instance.storeClientData; } }

    /// <summary>The anchored day, or the nominal day while one has not been chosen.</summary>
    public static int StartDay(string id)
    {
        var data = Data;
        if (data != null && data.storylineAnchors != null
                && data.storylineAnchors.TryGetValue(id, out var day))
        {
            return day;
        }
        return Nominal(id);
    }

    /// <summary>True once an anchor exists, so the day is no longer a guess.</summary>
    public static bool IsAnchored(string id)
    {
        var data = Data;
        return data != null && data.storylineAnchors != null
            && data.storylineAnchors.ContainsKey(id);
    }

    /// <summary>
    /// Picks anchors for anything still missing one and seeds the precedence
    /// flags for an existing save.
    /// </summary>
    public static void Resolve(int today)
    {
        var data = Data;
        if (data == null) return;
        // Saves without the dictionary get an empty one; everything below assumes it exists.
        data.storylineAnchors ??= new Dictionary<string, int>();

        // Runs once per save. Legacy storylines get their nominal day even if it has passed, and
        // existing anchors stay. A storyline added to Known but not LEGACY misses this step and
        // goes through catch-up.
        if (!data.storylineAnchorsSeeded)
        {
            foreach (var id in LEGACY)
            {
                if (!data.storylineAnchors.ContainsKey(id)) data.storylineAnchors[id] = Nominal(id);
            }
            data.storylineAnchorsSeeded = true;
        }

        // A storyline still missing an anchor lands on its nominal day, or on
        // the first free catch-up day if that day has already passed.
        foreach (var id in Known.OrderBy(Nominal))
        {
            // Known is walked by nominal day, so earlier storylines claim catch-up days first and
            // later ones space around them.
            if (data.storylineAnchors.ContainsKey(id)) continue;

            var nominal = Nominal(id);
            // On the nominal day itself the nominal day is kept.
            var day = today <= nominal ? nominal : CatchUpDay(today, data.storylineAnchors.Values);
            data.storylineAnchors[id] = day;
            if (day != nominal)
            {
                UnityEngine.Debug.Log($"[StorylineSchedule] {id} is new to this save (day {today}, nominal {nominal}): anchored on day {day}");
            }
        }
    }

    /// <summary>
    /// The first day at or after <paramref name="today"/> plus GRACE_DAYS with
    /// no other anchor within SPACING_DAYS.
    /// </summary>
    static int CatchUpDay(int today, IEnumerable<int> taken)
    {
        var held = taken.ToList();
        // Example: today 37 with anchors 6, 11, 21, 23, 40 starts at 39. Days 39 to 43 sit within
        // 4 of 40, so the result is 44. A gap of exactly SPACING_DAYS is allowed.
        var day = today + GRACE_DAYS;
        while (held.Any(a => UnityEngine.Mathf.Abs(day - a) < SPACING_DAYS)) day++;
        return day;
    }

    /// <summary>Debug helper: drop and re-anchor from today.</summary>
    public static int DebugReanchor(string id, int today)
    {
        var data = Data;
        data.storylineAnchors ??= new Dictionary<string, int>();
        // Removed first so its old anchor does not push the new day away.
        data.storylineAnchors.Remove(id);
        var day = CatchUpDay(today, data.storylineAnchors.Values);
        data.storylineAnchors[id] = day;
        return day;
    }

    public static string Describe()
    {
        var data = Data;
        if (data == null || data.storylineAnchors == null || data.storylineAnchors.Count == 0)
        {
            return $"no anchors yet (seeded {(data != null && data.storylineAnchorsSeeded)})";
        }
        return string.Join(", ", data.storylineAnchors
            .OrderBy(p => p.Value)
            .Select(p => $"{p.Key} {p.Value}{(p.Value == Nominal(p.Key) ? "" : $" (nominal {Nominal(p.Key)})")}"));
    }

    static readonly string[] LEGACY = { GEORGIO, LUN, ELEANOR, NELLIS, SERPICO };

    static readonly string[] Known = { GEORGIO, LUN, NELLIS, ELEANOR, SERPICO };
}
