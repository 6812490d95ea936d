using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The warning shown before entering the mod manager: a backdrop-dimmed modal with the message,
/// a "don't show again" toggle and a single confirm button. The acknowledgement is persisted under
/// <see cref="ES3_KEY"/>.
/// </summary>
public static class ModWarningUI
{
    /// <summary>
    /// Revision of the warning text. Bumping it makes every existing player see the new wording
    /// once more (their stored accepted version no longer matches).
    /// </summary>
    public const int TEXT_VERSION = 2;

    public const string ES3_KEY = "modUiWarningAcceptedVersion";

    /// <summary>Panel width in UI units (pixels at scale 1).</summary>
    private const float PANEL_WIDTH = 760f;

    /// <summary>Width of the confirm button.</summary>
    private const float BUTTON_WIDTH = 260f;

    private static readonly Color BACKDROP_COLOR = new Color(0f, 0f, 0f, 0.7f);

    private static GameObject backdrop;
    private static bool dontShowAgain;
    private static bool previewing;

    public static bool IsAccepted
    {
        // Accepted only when the stored version is at least TEXT_VERSION. A missing key or an
        // older number shows the warning again: stored 1 against TEXT_VERSION 2 is not accepted.
        get { return ES3.KeyExists(ES3_KEY) && ES3.Load<int>(ES3_KEY) >= TEXT_VERSION; }
    }

    public static bool IsOpen
    {
        get { return backdrop != null; }
    }

    /// <summary>Show the warning unless already acknowledged; called when the manager opens.</summary>
    public static void ShowIfNeeded(Transform canvasRoot)
    {
        // backdrop is the only handle to the dialog, so a second Show while one is open would
        // leave the first unreachable.
        if (IsOpen) return;
        if (IsAccepted) return;
        Show(canvasRoot, false);
    }

    /// <summary>
    /// Force-show the warning. Always previews - confirming only closes it, it never re-saves
    /// the acknowledgement.
    /// </summary>
    public static bool ShowPreview(Transform canvasRoot)
    {
        // Closing first replaces any open dialog instead of losing track of its backdrop.
        Close();
        return Show(canvasRoot, true);
    }

    private static bool Show(Transform canvasRoot, bool preview)
    {
        CustomUIBuilder builder;
        // Assigned before the null check, so a failed build leaves backdrop null and IsOpen false.
        backdrop = CreateDialog(canvasRoot, "mod_warning", PANEL_WIDTH, out builder);
        if (backdrop == null) return false;
        // Reset on every show so an earlier dialog's toggle never carries over; it matches the
        // toggle's unchecked start.
        dontShowAgain = false;
        previewing = preview;
        builder.BeginPanel(PANEL_WIDTH, -1f, TextAnchor.UpperLeft, 24f, 12f, "frame");
        builder.AddHeader(LocHelper.GetLocalizedUIOrDefault("ui_mods_warning_title", "WARNING"), "title");
        builder.AddWarning(LocHelper.GetLocalizedUI("ui_mods_dll_warning"), "body");
        builder.AddSpace(8f);
        builder.AddToggle(LocHelper.GetLocalizedUIOrDefault("ui_mods_warning_dont_show", "Don't show this again"),
            false, value => dontShowAgain = value, "dont_show");
        builder.BeginRow(0f, TextAnchor.MiddleCenter);
        builder.AddFlexibleSpace();
        builder.AddButton(LocHelper.GetLocalizedUIOrDefault("ui_mods_warning_confirm", "I understand"), Confirm, "confirm");
        builder.Last.SetFixedWidth(BUTTON_WIDTH);
        builder.AddFlexibleSpace();
        builder.End();
        builder.End();
        return true;
    }

    /// <summary>
    /// Build a modal dialog under the canvas: a full-screen backdrop image with a centered content
    /// panel the width of the dialog. Returns the backdrop root and the row-builder for the
    /// panel's content.
    /// </summary>
    internal static GameObject CreateDialog(Transform canvasRoot, string id, float width, out CustomUIBuilder builder)
    {
        builder = null;
        CustomUIManager manager = CustomUIManager.Instance;
        if (manager == null || canvasRoot == null)
        {
            Debug.LogWarning("[ModWarningUI] Cannot show the " + id + " dialog: no CustomUIManager or canvas");
            return null;
        }
        GameObject backdropGo = new GameObject(id + "_backdrop",
            typeof(RectTransform), typeof(Image));
        RectTransform backdropRT = (RectTransform)backdropGo.transform;
        backdropRT.SetParent(canvasRoot, false);
        backdropRT.anchorMin = Vector2.zero;
        backdropRT.anchorMax = Vector2.one;
        backdropRT.offsetMin = Vector2.zero;
        backdropRT.offsetMax = Vector2.zero;
        // Last sibling makes the backdrop draw above everything already under the canvas and
        // receive clicks first.
        backdropRT.SetAsLastSibling();
        Image dim = backdropGo.GetComponent<Image>();
        dim.color = BACKDROP_COLOR;
        // The raycast target makes the dim layer swallow clicks meant for the UI behind it, which
        // is what makes the dialog modal.
        dim.raycastTarget = true;
        GameObject contentGo = new GameObject("content", typeof(RectTransform));
        RectTransform contentRT = (RectTransform)contentGo.transform;
        contentRT.SetParent(backdropRT, false);
        contentRT.anchorMin = new Vector2(0.5f, 0.5f);
        contentRT.anchorMax = new Vector2(0.5f, 0.5f);
        contentRT.pivot = new Vector2(0.5f, 0.5f);
        contentRT.anchoredPosition = Vector2.zero;
        // Height 0 is only a start value; the fitter below sets it from the content's preferred
        // height.
        contentRT.sizeDelta = new Vector2(width, 0f);
        ContentSizeFitter fitter = contentGo.AddComponent<ContentSizeFitter>();
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        builder = manager.BuildInto(contentRT, true, id);
        return backdropGo;
    }

    private static void Confirm()
    {
        // Saves only when the toggle is checked and this is not a preview; otherwise the warning
        // shows again next time.
        if (dontShowAgain && !previewing)
            ES3.Save<int>(ES3_KEY, TEXT_VERSION);
        Close();
    }

    public static void Close()
    {
        if (backdrop != null) UnityEngine.Object.Destroy(backdrop);
        // Destroy takes effect later in the frame, so the field is cleared now to make IsOpen
        // false at once.
        backdrop = null;
    }
}
