using System;
using System.Collections.Generic;

/// <summary>
/// Breadcrumbs for stall reports: the game drops a short crumb at each notable step (a day begins,
/// a window opens, a save runs...), and the last ones are kept so a report of a hang or crash can
/// say what the game was doing just before.
/// </summary>
public static class StallWatchdog
{
    /// <summary>How many crumbs are kept; older ones are dropped.</summary>
    public const int CAPACITY = 64;

    private static readonly Queue<string> crumbs = new Queue<string>();
    private static readonly object gate = new object();

    /// <summary>Records a step, stamped with the wall-clock time.</summary>
    public static void Crumb(string what)
    {
        string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + (what ?? "");
        lock (gate)
        {
            if (crumbs.Count >= CAPACITY) crumbs.Dequeue();
            crumbs.Enqueue(line);
        }
    }

    /// <summary>The kept crumbs, oldest first.</summary>
    public static List<string> Recent()
    {
        lock (gate) { return new List<string>(crumbs); }
    }

    /// <summary>A text cut to at most <paramref name="max"/> characters, on one line, for a crumb.</summary>
    public static string Short(string text, int max)
    {
        if (string.IsNullOrEmpty(text)) return "";
        string line = text.Replace('\n', ' ').Replace('\r', ' ');
        return line.Length <= max ? line : line.Substring(0, Math.Max(0, max - 3)) + "...";
    }
}
