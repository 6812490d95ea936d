/*
 * Shows a dialog for a refused mod activation and lets the player copy a text report to the
 * clipboard. BuildLog builds that report from a ModEnableCheck and hides the profile path. Show
 * receives the finished text and keeps it in a static field next to the dialog object, and the
 * Copy button reads that field. Only one dialog exists at a time: Show closes any earlier one
 * first, and Close clears both the dialog and the report.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Shown when an enable was refused. Unlike the warning screen there is no way to continue:
/// the only action is to copy a report.
/// </summary>
public static class ModRefusalUI
{
    private static GameObject backdrop;
    /// <summary>
    /// Null while no dialog is open; Copy then puts an empty string on the clipboard.
    /// </summary>
    private static string report;

    public static bool IsOpen => backdrop != null;

    public static bool Show(Transform canvasRoot, string modLabel, string reason, string log)
    {
        // Closing first makes both static fields describe the new dialog rather than a leftover
        // one.
        Close();
        backdrop = ModWarningUI.CreateDialog(canvasRoot, "mod_refusal", 950f, out CustomUIBuilder b);
        // When creation fails, the report is never stored, because Close has already cleared it,
        // and the caller gets false.
        if (backdrop == null) return false;
        report = log;
        Debug.Log("[ModUI] Activation refused, report:\n" + log);

        b.BeginPanel(950f, -1f, TextAnchor.UpperLeft, 30f, 15f, "frame");
        b.AddHeader(modLabel, "title");
        b.AddLabel("<b>" + LocHelper.GetLocalizedUIOrDefault("ui_mods_refused_heading", "This mod cannot be activated.") + "</b>", "heading");
        b.Last.SetTextColor(ModEnablePromptUI.ColorOf(ModCapability.Risk.Severe));
        b.AddLabel(reason, "reason");
        b.AddLabel(LocHelper.GetLocalizedUIOrDefault("ui_mods_refused_hint",
            "Copy the log and send it to the mod's author, or attach it to a bug report."), "hint");
        b.AddSpace(10f);
        b.BeginRow(15f, TextAnchor.MiddleCenter);
        b.AddFlexibleSpace();
        // Declared before AddButton so the click lambda captures this variable. It is assigned
        // from b.Last just after, so on a click Copy relabels this button.
        CustomUIElement copyButton = null;
        b.AddButton(LocHelper.GetLocalizedUIOrDefault("ui_mods_refused_copy_log", "Copy log"),
            () => Copy(copyButton), "copy_log");
        copyButton = b.Last;
        copyButton.SetFixedWidth(275);
        b.AddButton(LocHelper.GetLocalizedOrDefault("MainMenu", "close", "Close"), Close, "close");
        b.Last.SetFixedWidth(275);
        b.AddFlexibleSpace();
        // The first End closes the button row and the second closes the panel, matching BeginRow
        // and BeginPanel above.
        b.End();
        b.End();
        return true;
    }

    private static void Copy(CustomUIElement button)
    {
        GUIUtility.systemCopyBuffer = report ?? "";
        button?.SetText(LocHelper.GetLocalizedUIOrDefault("ui_mods_refused_copied", "Copied"));
    }

    /// <summary>The full report: the scanner's output plus what the enabler knew at the time.</summary>
    public static string BuildLog(ModEnableCheck check)
    {
        StringBuilder b = new StringBuilder();
        b.AppendLine("Probably Stolen: mod activation refused");
        b.AppendLine("Game: VERSION 100-Rev13");
        b.AppendLine($"Date (UTC): {DateTime.UtcNow:yyyy-MM-dd HH:mm}");
        LoadedMod m = check.Mod;
        if (m != null)
        {
            b.AppendLine("Mod: " + m.Manifest.Name + " (" + m.Manifest.ID + "), version " + m.Manifest.ModVersion);
            b.AppendLine(m.Source == ModSource.Workshop
                ? $"Source: Steam Workshop item {m.WorkshopId}"
                : "Source: local folder " + System.IO.Path.GetFileName(m.FolderPath));
        }
        if (check.Fingerprint != null) b.AppendLine("Version hash: " + check.Fingerprint.Combined);
        if (check.Verdict != ModListVerdict.None)
            b.AppendLine($"Trust list: {check.Verdict}");
        b.AppendLine("Scanner version: 4");

        b.AppendLine();
        b.AppendLine("Reason:");
        b.AppendLine(check.Refusal ?? "-");

        ModScanResult scan = check.Scan;
        if (scan != null)
        {
            b.AppendLine();
            if (scan.Error != null) b.AppendLine("Scan error: " + scan.Error);
            if (check.Undeclared.Count > 0)b.AppendLine("Undeclared capabilities: " + string.Join(", ", check.Undeclared));
            // Hard flags come before other findings, and the list is cut off after 200 entries
            // with a trailing "...".
            string found = scan.FormatFindings(200);
            b.AppendLine("Scanner findings:");
            b.AppendLine(string.IsNullOrEmpty(found) ? "none" : found);
        }
        // Scrubbing runs on the whole text, so a profile path anywhere in the report is replaced.
        return ScrubUserProfile(b.ToString());
    }

    /// <summary>
    /// Replaces the user's profile folder with %USERPROFILE%, so the report can be shared
    /// without giving away the login name.
    /// </summary>
    private static string ScrubUserProfile(string text)
    {
        string profile = null;
        try { profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); }
        catch { }
        if (string.IsNullOrEmpty(profile)) return text;

        // Trimming lets the folder match inside longer paths: a profile of C:\Users\a\ becomes
        // C:\Users\a, so C:\Users\a\mods turns into %USERPROFILE%\mods.
        profile = profile.TrimEnd('\\', '/');
        // Paths may appear with either separator.
        string unixForm = profile.Replace('\\', '/');
        foreach (string form in new[] { profile, unixForm })
        {
            int hit;
            // The search restarts from the beginning after each replacement and ignores case, so
            // every occurrence is replaced.
            while ((hit = text.IndexOf(form, StringComparison.OrdinalIgnoreCase)) >= 0)
                text = text.Substring(0, hit) + "%USERPROFILE%" + text.Substring(hit + form.Length);
        }
        return text;
    }

    public static void Close()
    {
        if (backdrop != null) UnityEngine.Object.Destroy(backdrop);
        backdrop = null;
        report = null;
    }
}
