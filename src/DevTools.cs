using System.IO;
using UnityEngine;

/// <summary>
/// Gatekeeper for developer tools (F9 debug panel, F8 console).
/// Enabled in the editor or when a marker file exists next to the game executable
/// (one level above the data folder). The 1dev.txt marker enables the full
/// developer mode, which also implies the regular one.
/// </summary>
public static class DevTools
{
    public const string MARKER_FILE = "dev.txt";
    public const string MARKER_FILE_FULL = "1dev.txt";

    public static readonly string[] MARKER_FILES = { MARKER_FILE, MARKER_FILE_FULL };

    /// <summary>
    /// Null until first read; each result is then cached, so a marker file added or removed while
    /// the game runs takes effect only after a restart.
    /// </summary>
    static bool? enabled;
    static bool? fullEnabled;

    public static string MarkerPath(string markerFile)
    {
        // Going one level up from the data folder reaches the folder holding the executable.
        return Path.GetFullPath(Path.Combine(Application.dataPath, "..", markerFile));
    }

    public static bool IsEnabled
    {
        get
        {
            if (enabled == null)
            {
                // Checking full mode first makes it imply the regular mode.
                enabled = IsFullEnabled || Application.isEditor || File.Exists(MarkerPath(MARKER_FILE));

                if (enabled.Value)
                {
                    Debug.Log("[DevTools] Developer tools enabled" + (IsFullEnabled ? " (full)" : "") + ": F9 debug panel and F8 console.");
                }
                else
                {
                    Debug.Log("[DevTools] Developer tools disabled: no " + MARKER_FILE + " next to the executable (" + MarkerPath(MARKER_FILE) + ").");
                }
            }

            return enabled.Value;
        }
    }

    public static bool IsFullEnabled
    {
        get
        {
            if (fullEnabled == null)
            {
                fullEnabled = Application.isEditor || File.Exists(MarkerPath(MARKER_FILE_FULL));
            }

            return fullEnabled.Value;
        }
    }
}
