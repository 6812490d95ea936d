using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Spreads client faces out: tracks the game day each sprite was last shown on and a history of recently
/// shown sprites, both kept on the PlayerStore's StoreClientManager. The "today" set comes from the
/// station's dayCounter.
/// </summary>
public static class ClientSpriteVariety
{
    /// <summary>
    /// A face last shown on day d becomes eligible again in PickFresh from day d + 4. For example,
    /// a face shown on day 10 is eligible again on day 14.
    /// </summary>
    public const int RECENT_DAYS = 4;
    /// <summary>
    /// The shown history is capped at 80 names, and the oldest are dropped first. Their entries in
    /// spriteLastShownDay remain, so the day checks still see them.
    /// </summary>
    public const int HISTORY_LENGTH = 80;

    private static StoreClientManager Manager
    {
        get { return PlayerStore.Instance == null ? null : PlayerStore.Instance.storeClientManager; }
    }

    private static int Today
    {
        get { return StoreStation.Instance == null ? 0 : StoreStation.Instance.dayCounter; }
    }

    public static void OnClientShown(string spriteName)
    {
        StoreClientManager manager = Manager;
        // "default" is the placeholder Pick returns when both pools are empty. It is never
        // recorded, so it never competes for freshness.
        if (manager == null || string.IsNullOrEmpty(spriteName) || spriteName == "default") return;
        EnsureState(manager);

        manager.spriteLastShownDay[spriteName] = Today;
        // Removing before adding moves the face to the end. The history then holds each face once,
        // ordered from oldest shown to newest, and PickLeastRecent relies on that order.
        manager.spriteShownHistory.Remove(spriteName);
        manager.spriteShownHistory.Add(spriteName);
        while (manager.spriteShownHistory.Count > HISTORY_LENGTH)
        {
            manager.spriteShownHistory.RemoveAt(0);
        }
    }

    // Creates the sprite tracking collections on the manager when they are missing
    public static void EnsureState(StoreClientManager manager)
    {
        if (manager.spriteLastShownDay == null) manager.spriteLastShownDay = new Dictionary<string, int>();
        if (manager.spriteShownHistory == null) manager.spriteShownHistory = new List<string>();
    }

    // A coin flip decides which pool is preferred so both contribute equally no matter how unevenly
    // they're sized; the other pool is the fallback when the preferred one has nothing left.
    // For callers that want a plain draw use Pick(pool) directly.
    public static string PickGendered(List<string> poolA, List<string> poolB)
    {
        bool first = RNG.Roll(50);
        return Pick(first ? poolA : poolB, first ? poolB : poolA);
    }

    public static string Pick(List<string> pool)
    {
        return Pick(pool, null);
    }

    // Preferred faces first, fallback if needed; "default" when both are empty. Ties between
    // candidates stay a fair random draw.
    public static string Pick(List<string> preferred, List<string> fallback)
    {
        if (preferred == null || preferred.Count == 0)
        {
            if (fallback == null || fallback.Count == 0) return "default";
        }
        // At this point at least one list has faces. After the swap, preferred is always
        // non-empty, so the indexing below is in range.
        if (preferred == null || preferred.Count == 0)
        {
            // Preferred is empty but fallback holds faces
            preferred = fallback;
            fallback = null;
        }

        StoreClientManager manager = Manager;
        if (manager == null)
        {
            // With no store loaded, nothing is tracked. This is a plain uniform draw from
            // preferred, and fallback is ignored.
            return preferred[RNG.GetRandomIntExculsive(0, preferred.Count)];
        }
        EnsureState(manager);

        HashSet<string> today = CollectToday(manager);
        string pick = PickFresh(preferred, today, manager);
        if (pick != null) return pick;

        if (fallback != null && fallback.Count > 0)
        {
            pick = PickFresh(fallback, today, manager);
            if (pick != null) return pick;
        }

        // This is reached only when every face in both pools was shown today or is queued. The
        // least recent face across both pools is then reused.
        List<string> pool = new List<string>(preferred);
        if (fallback != null) pool.AddRange(fallback);
        return PickLeastRecent(pool, manager, QueuedFaces(manager));
    }

    // Clients already generated but not yet shown; their faces count as taken so the queue
    // doesn't repeat a face before it has been cycled through.
    private static List<string> QueuedFaces(StoreClientManager manager)
    {
        List<string> faces = new List<string>();
        if (manager.clientStack == null) return faces;
        foreach (StoreClient client in manager.clientStack)
        {
            if (client == null || string.IsNullOrEmpty(client.spriteName)) continue;
            faces.Add(client.spriteName);
        }
        return faces;
    }

    // Faces already shown on the current day index, plus anything queued
    private static HashSet<string> CollectToday(StoreClientManager manager)
    {
        HashSet<string> today = new HashSet<string>();
        int day = Today;
        foreach (KeyValuePair<string, int> entry in manager.spriteLastShownDay)
        {
            if (entry.Value == day) today.Add(entry.Key);
        }
        today.UnionWith(QueuedFaces(manager));
        return today;
    }

    // Eligible (not taken today, shown RECENT_DAYS or more ago, or never): random draw; otherwise a random
    // one of the faces shown longest ago (null when every face in the pool is taken today; the caller
    // falls back)
    private static string PickFresh(List<string> pool, HashSet<string> today, StoreClientManager manager)
    {
        int day = Today;
        List<string> eligible = new List<string>();
        List<string> oldest = new List<string>();
        int oldestDay = int.MaxValue;
        foreach (string sprite in pool)
        {
            // The today set also holds queued faces, so a face waiting in clientStack is never
            // drawn again here.
            if (today.Contains(sprite)) continue;
            int lastDay;
            bool known = manager.spriteLastShownDay.TryGetValue(sprite, out lastDay);
            // Faces never shown are always eligible. When there is no station, Today is 0, so any
            // recorded day of 0 counts as shown today.
            if (!known || day - lastDay >= RECENT_DAYS)
            {
                eligible.Add(sprite);
            }
            else
            {
                // Only recent faces that were not shown today are tracked here. Equal last days
                // collect into one list for a fair draw.
                if (lastDay < oldestDay)
                {
                    oldestDay = lastDay;
                    oldest.Clear();
                }
                if (lastDay == oldestDay) oldest.Add(sprite);
            }
        }
        if (eligible.Count > 0) return eligible[RNG.GetRandomIntExculsive(0, eligible.Count)];
        if (oldest.Count > 0) return oldest[RNG.GetRandomIntExculsive(0, oldest.Count)];
        return null;
    }

    // Takes the face earliest in the shown history (faces missing from it rank first). Queued faces count
    // as more recent than anything in the history, in queue order. Ties are a random draw.
    private static string PickLeastRecent(List<string> pool, StoreClientManager manager, List<string> queued)
    {
        string chosen = null;
        int bestIndex = int.MaxValue;
        List<string> tied = new List<string>();
        foreach (string sprite in pool)
        {
            int index;
            int queueIndex = queued.IndexOf(sprite);
            if (queueIndex >= 0)
            {
                // Queued faces rank after the whole history, in queue order. For example, with 80
                // faces in the history, queue position 2 ranks 82.
                index = manager.spriteShownHistory.Count + queueIndex;
            }
            else
            {
                // IndexOf gives -1 for faces absent from the history (never shown, or trimmed
                // out), so they rank before every remembered face.
                index = manager.spriteShownHistory.IndexOf(sprite);
            }
            if (index < bestIndex)
            {
                bestIndex = index;
                chosen = sprite;
                tied.Clear();
                tied.Add(sprite);
            }
            else if (index == bestIndex)
            {
                tied.Add(sprite);
            }
        }
        if (tied.Count > 1) return tied[RNG.GetRandomIntExculsive(0, tied.Count)];
        return chosen ?? pool[0];
    }

    public static string ListHistory()
    {
        StoreClientManager manager = Manager;
        if (manager == null) return "no store loaded";
        EnsureState(manager);

        StringBuilder output = new StringBuilder();
        output.AppendLine(string.Format("day {0}, {1} faces remembered (RECENT_DAYS {2})", Today,
            manager.spriteShownHistory.Count, RECENT_DAYS));
        foreach (string sprite in manager.spriteShownHistory)
        {
            int lastDay;
            // A face missing from spriteLastShownDay is listed with day 0.
            manager.spriteLastShownDay.TryGetValue(sprite, out lastDay);
            output.AppendLine(string.Format("  {0}  (day {1})", sprite, lastDay));
        }
        if (manager.clientStack != null && manager.clientStack.Count > 0)
        {
            output.AppendLine("queued: " + string.Join(", ",
                manager.clientStack.Where(delegate (StoreClient c) { return c != null; })
                    .Select(delegate (StoreClient c) { return c.spriteName; })));
        }
        return output.ToString();
    }
}
