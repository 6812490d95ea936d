/*
 * Builds a single modal prompt that asks the player to confirm activating a mod. It lists the
 * mod's declared capabilities sorted by risk and, when available, its Workshop upload age and
 * rating count, each colored by risk. Show stores every input in static fields, so only one prompt
 * exists at a time. Build reads those fields and runs again from OnDetailsUpdated when Workshop
 * details arrive. Close unsubscribes from that event, destroys the dialog and drops the callback.
 * Activate copies the callback before Close clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The confirmation shown before a user-made mod is activated for real, naming the mod and what it can do.

public static class ModEnablePromptUI
{
    public const float PANEL_WIDTH = 950f;
    public const float PADDING = 30f;
    public const float SPACING = 15f;
    public const float BUTTON_WIDTH = 275f;

    /// <summary>
    /// Root object of the dialog; a non-null value is what IsOpen reports as open.
    /// </summary>
    private static GameObject backdrop;
    private static Transform root;
    private static string label;
    private static List<string> capabilities;
    private static ulong workshopId;
    private static ModWorkshop.ItemStats? previewStats;
    private static Action onActivate;
    /// <summary>
    /// Mirrors whether OnDetailsUpdated is currently subscribed, so WaitForDetails can make each
    /// change only once.
    /// </summary>
    private static bool waitingForDetails;

    public static bool IsOpen => backdrop != null;

    public static bool Show(Transform canvasRoot, string modLabel,
        IEnumerable<string> declared, ulong publishedFileId, Action activate,
        ModWorkshop.ItemStats? preview = null)
    {
        // Closing first releases any earlier prompt's dialog and event subscription before its
        // fields are overwritten.
        Close();
        root = canvasRoot;
        label = modLabel;
        // A null list becomes empty, so Build's Any check and FormatCapabilities simply run over
        // zero items.
        capabilities = (declared ?? Enumerable.Empty<string>()).ToList();
        workshopId = publishedFileId;
        previewStats = preview;
        onActivate = activate;
        // Details are requested in the background so the prompt never blocks on the Workshop; the prompt is built without a rating count meanwhile.
        if (workshopId != 0 && !previewStats.HasValue && !ModWorkshop.TryGetStats(workshopId, out _))
        {
            ModWorkshop.RequestDetails(new[] { workshopId });
            // Subscribes so the dialog rebuilds itself once the request finishes; Close and
            // OnDetailsUpdated undo this.
            WaitForDetails(true);
        }
        // When no dialog can be created, Close also removes the subscription made just above, and
        // the caller gets false.
        if (!Build())
        {
            Close();
            return false;
        }
        return true;
    }

    private static bool Build()
    {
        // Build runs again from OnDetailsUpdated, so the old dialog is destroyed first to avoid
        // stacking two of them.
        if (backdrop != null)
        {
            UnityEngine.Object.Destroy(backdrop);
        }
        backdrop = ModWarningUI.CreateDialog(root, "mod_enable_prompt", PANEL_WIDTH, out CustomUIBuilder b);
        if (backdrop == null)
        {
            return false;
        }

        b.BeginPanel(PANEL_WIDTH, -1f, TextAnchor.UpperLeft, PADDING, SPACING, id: "frame");
        b.AddHeader(label, "title");
        AddWorkshopLines(b);
        b.AddLabel(LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_header", "{0} asks for these capabilities:", label), "body");
        b.AddLabel(FormatCapabilities(capabilities), "capabilities");
        // A single Severe capability is enough to pick the stronger warning text.
        bool severe = capabilities.Any(c => ModCapability.RiskOf(c) == ModCapability.Risk.Severe);
        b.AddLabel(severe
            ? LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_warning_severe", "A mod with these capabilities can do anything on this computer that you can. Only activate mods from authors you trust.")
            : LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_warning", "Only activate mods from authors you trust."),
            "warning");
        b.AddSpace(10f);

        b.BeginRow(SPACING, TextAnchor.MiddleCenter);
        b.AddFlexibleSpace();
        b.AddButton(LocHelper.GetLocalizedOrDefault("MainMenu", "load_cancel", "Cancel"), Close, id: "cancel");
        b.Last.SetFixedWidth(BUTTON_WIDTH);
        b.AddButton(LocHelper.GetLocalizedUI("ui_mods_activate"), Activate, id: "activate");
        b.Last.SetFixedWidth(BUTTON_WIDTH);
        b.AddFlexibleSpace();
        // The first End closes the row and the second closes the panel, in reverse order of the
        // Begin calls.
        b.End();
        b.End();
        return true;
    }

    // Upload date and vote count help vet the requested capabilities: newer or less-rated mods need a closer look.
    private static void AddWorkshopLines(CustomUIBuilder b)
    {
        // The local-mod line appears only when there is neither a Workshop id nor preview stats;
        // preview stats with id 0 still show dates and ratings.
        if (workshopId == 0 && !previewStats.HasValue)
        {
            b.AddLabel(LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_local", "Not installed from the Steam Workshop: its upload date and ratings cannot be verified."), "workshop");
            return;
        }
        ModWorkshop.ItemStats stats;
        // Preview stats take precedence over the cached Workshop data.
        if (previewStats.HasValue)
        {
            stats = previewStats.Value;
        }
        else if (!ModWorkshop.TryGetStats(workshopId, out stats))
        {
            // While the request is still pending a neutral line is shown; once it has ended
            // without stats, a bold line in the severe color is shown instead.
            if (ModWorkshop.IsDetailsPending(workshopId))
            {
                b.AddLabel(LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_checking", "Checking the Workshop for the upload date and ratings..."), "workshop");
                return;
            }
            b.AddLabel(Emphasis(ModCapability.Risk.Severe, LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_unknown",
                "The Workshop did not answer: the upload date and ratings are unknown.")), "workshop");
            b.Last.SetTextColor(ColorOf(ModCapability.Risk.Severe));
            return;
        }
        ModCapability.Risk age = Age(stats.createdUtc, out string ago);
        b.AddLabel(Emphasis(age, LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_uploaded", "First uploaded to the Workshop on {0} ({1})",
            ModUIManager.FormatDate(stats.createdUtc), ago)), "uploaded");
        b.Last.SetTextColor(ColorOf(age));
        ModCapability.Risk ratingRisk = RatingRisk(stats.Ratings);
        b.AddLabel(Emphasis(ratingRisk, LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ratings", "Number of users who rated it: {0}", stats.Ratings)), "ratings");
        b.Last.SetTextColor(ColorOf(ratingRisk));
    }

    /// <summary>
    /// Only Severe text is wrapped in rich-text bold tags.
    /// </summary>
    private static string Emphasis(ModCapability.Risk risk, string text) =>
        risk == ModCapability.Risk.Severe ? "<b>" + text + "</b>" : text;

    /// <summary>
    /// Elapsed time is clamped to zero for future dates. Months counts whole calendar months by
    /// stepping AddMonths: created Jan 31 and now Mar 30 gives 1, because Feb 28 is reached but Mar
    /// 31 is not.
    /// </summary>
    private static ModCapability.Risk Age(DateTime createdUtc, out string ago)
    {
        DateTime now = DateTime.UtcNow;
        TimeSpan elapsed = now > createdUtc ? now - createdUtc : TimeSpan.Zero;
        int months = 0;
        while (createdUtc.AddMonths(months + 1) <= now)
        {
            ++months;
        }
        ago = AgoText(elapsed, months);
        // Under 3 days is Severe and under 14 days is High. Past that, fewer than 3 whole months
        // is Medium: a mod 20 days old is Medium.
        if (elapsed.TotalDays < 3d) { return ModCapability.Risk.Severe; }
        if (elapsed.TotalDays < 14d) { return ModCapability.Risk.High; }
        if (months < 3) { return ModCapability.Risk.Medium; }
        return ModCapability.Risk.Low;
    }

    private static string AgoText(TimeSpan elapsed, int months)
    {
        if (elapsed.TotalHours < 1d)
        {
            return LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_now", "less than an hour ago");
        }
        if (elapsed.TotalDays < 1d)
        {
            int hours = (int)elapsed.TotalHours;
            return hours == 1
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_hour", "1 hour ago")
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_hours", "{0} hours ago", hours);
        }
        if (elapsed.TotalDays < 14d)
        {
            int days = (int)elapsed.TotalDays;
            return days == 1
                ? LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_day", "1 day ago")
                : LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_days", "{0} days ago", days);
        }
        // Weeks cover the span from 14 days up to 2 whole months, so 45 days reads as 6 weeks.
        if (months < 2)
        {
            int weeks = (int)(elapsed.TotalDays / 7d);
            return LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_weeks", "{0} weeks ago", weeks);
        }
        if (months < 12)
        {
            return LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_months", "{0} months ago", months);
        }
        // Integer division rounds down, so 23 months reads as 1 year.
        int years = months / 12;
        return years == 1
            ? LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_year", "1 year ago")
            : LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_ago_years", "{0} years ago", years);
    }

    /// <summary>
    /// The thresholds are exclusive upper bounds: 14 ratings is Severe, 15 is High, 99 is Medium
    /// and 100 is Low.
    /// </summary>
    private static ModCapability.Risk RatingRisk(uint ratings)
    {
        if (ratings < 15) { return ModCapability.Risk.Severe; }
        if (ratings < 50) { return ModCapability.Risk.High; }
        if (ratings < 100) { return ModCapability.Risk.Medium; }
        return ModCapability.Risk.Low;
    }

    public static Color ColorOf(ModCapability.Risk risk)
    {
        switch (risk)
        {
            case ModCapability.Risk.Severe: return NewGameStyle.TAG_DANGER;
            case ModCapability.Risk.High: return NewGameStyle.WARNING;
            case ModCapability.Risk.Medium: return NewGameStyle.BUTTON_HOVER;
            // Low and any other value fall through to the positive color.
            default: return NewGameStyle.TAG_POSITIVE;
        }
    }

    public static string FormatCapabilities(IEnumerable<string> declared)
    {
        StringBuilder sb = new StringBuilder();
        // Sorts by RiskOf descending, keeping ModCapability.Order's sequence among equal risks
        // because LINQ ordering is stable.
        foreach (string capability in ModCapability.Order(declared).OrderByDescending(ModCapability.RiskOf))
        {
            // Newlines go only between entries, so empty input yields an empty string.
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            ModCapability.Risk risk = ModCapability.RiskOf(capability);
            string name = ModCapability.DisplayName(capability);
            if (risk == ModCapability.Risk.Severe)
            {
                name = LocHelper.GetLocalizedUIOrDefault("ui_mods_prompt_dangerous", "POTENTIALLY DANGEROUS: {0}", name);
            }
            // Wraps each entry in a Unity rich-text color tag built from the hex RGB of its risk
            // color. Severe entries also get bold tags inside it.
            sb.Append("<color=#").Append(ColorUtility.ToHtmlStringRGB(ColorOf(risk))).Append('>')
              .Append(Emphasis(risk, "- " + name)).Append("</color>");
        }
        return sb.ToString();
    }

    // Waits for the detail request so the upload date and rating count appear without reopening the dialog.
    private static void WaitForDetails(bool wait)
    {
        // The early return keeps the handler subscribed at most once and never removes a handler
        // that was not added.
        if (wait == waitingForDetails)
        {
            return;
        }
        waitingForDetails = wait;
        if (wait)
        {
            ModWorkshop.OnDetailsUpdated += OnDetailsUpdated;
        }
        else
        {
            ModWorkshop.OnDetailsUpdated -= OnDetailsUpdated;
        }
    }

    private static void OnDetailsUpdated()
    {
        // The event can fire for other items, so it is ignored while this item is still pending or
        // after the prompt has closed.
        if (!IsOpen || ModWorkshop.IsDetailsPending(workshopId))
        {
            return;
        }
        WaitForDetails(false);
        // Rebuilding from the stored fields replaces the checking line with the fetched date and
        // ratings.
        Build();
    }

    private static void Activate()
    {
        // The callback is copied before Close nulls onActivate, so it runs once, after the dialog
        // has been removed.
        Action action = onActivate;
        Close();
        action?.Invoke();
    }

    public static void Close()
    {
        WaitForDetails(false);
        if (backdrop != null)
        {
            UnityEngine.Object.Destroy(backdrop);
        }
        // Nulling the field right away makes IsOpen false immediately, whatever the timing of the
        // destroy call.
        backdrop = null;
        onActivate = null;
    }
}
