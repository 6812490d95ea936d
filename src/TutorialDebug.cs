using System;
using UnityEngine;

/// <summary>
/// Debug helper that shows or hides a tutorial tablet hint bubble by name.
/// </summary>
public static class TutorialDebug
{
    public static string Show(string bubble, string state = "on")
    {
        if (TutorialUIManager.Instance == null)
        {
            return "No TutorialUIManager in this scene.";
        }
        // Any state other than "off" in any case opens the bubble, including null.
        bool open = !string.Equals(state, "off", StringComparison.OrdinalIgnoreCase);
        string error = TutorialUIManager.Instance.ShowTabletHintForDebug(bubble, open);
        // A null result from the manager is reported as an unknown bubble name.
        return error ?? "Unknown bubble '" + bubble + "'. Use nightly, bargain or bargain2.";
    }
}
