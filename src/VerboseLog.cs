/// <summary>
/// Whether the game's own Debug.Log output is shown (see Debug.cs). Off every session by default;
/// the debug panel's "Toggle Verbose Log" command switches it.
/// </summary>
public static class VerboseLog
{
    public static bool IsVerbose { get; private set; }

    public static void Toggle()
    {
        IsVerbose = !IsVerbose;
        UnityEngine.Debug.Log("[VerboseLog] " + (IsVerbose ? "on" : "off"));
    }
}
