using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A floating window of every sprite available to the mod, filtered by group and name; clicking one hands its key to
/// the callback that opened the picker. Images keep their aspect inside a grid cell, so mixed atlases read as a tidy
/// catalogue instead of squashed icons.
///
/// One picker at a time: a second Open() retargets it at whoever asked. Static so field widgets can open it without
/// holding a reference.
/// </summary>
public static class PaperEditorSpritePicker
{
    public const string WINDOW_ID = "paper_sprite_picker";
    private const string ALL = "All";
    private const int COLUMNS = 3;
    private const float CELL = 150f;
    private const float LABEL_HEIGHT = 18f;

    /// <summary>
    /// Static state belongs to the latest opener. Filter and group below persist across opens.
    /// </summary>
    private static Action<string> onPick;
    private static string modId;
    private static string title;
    private static Func<string, bool> groupFilter;
    private static bool includeItemAtlases;

    /// At most this many matching sprites are built into the grid; the rest need a narrower filter.
    private const int MAX_SHOWN = 400;

    private static string filter = "";
    private static string group = ALL;

    public static void Open(string forModId, string windowTitle, Action<string> pick, Func<string, bool> groups = null,
        bool includeItems = false)
    {
        CustomUIManager mgr = CustomUIManager.Instance;
        if (mgr == null) return;
        modId = forModId;
        title = windowTitle;
        onPick = pick;
        groupFilter = groups;
        includeItemAtlases = includeItems;
        // A remembered group that the new opener's filter excludes falls back to All. Otherwise
        // the last group is kept.
        if (groupFilter != null && group != ALL && !groupFilter(group)) group = ALL;
        Build();
    }

    public static void Close()
    {
        CustomUIManager mgr = CustomUIManager.Instance;
        if (mgr != null) mgr.CloseWindow(WINDOW_ID);
    }

    private static void Build()
    {
        CustomUIWindow window = CustomUIManager.Instance.GetWindow(WINDOW_ID);
        // The position is read before rebuilding, so a rebuild on every keystroke leaves the
        // window where it was dragged.
        Vector2? position = window != null && window.IsAlive ? window.Rect.anchoredPosition : null;

        CustomUIBuilder ui = CustomUIManager.Instance.CreateWindow(WINDOW_ID, title ?? "Pick a sprite",
                "rear", null, CustomUIManager.Style.Auto)
            .SetSize(520f, 640f)
            .SetDraggable(true)
            .SetCloseOnEscape(true);

        List<(string key, Sprite sprite, string group)> items = PaperAssets.ListAvailable(modId, includeItemAtlases);
        // Filtered before the dropdown is built, so excluded groups never appear in it.
        if (groupFilter != null) items = items.Where(entry => groupFilter(entry.group)).ToList();

        List<string> groups = new List<string> { ALL };
        groups.AddRange(items.Select(entry => entry.group).Distinct());
        // A group that is no longer listed shows index 0, All, in the dropdown.
        if (!groups.Contains(group)) group = ALL;
        int groupChoice = Mathf.Max(0, groups.IndexOf(group));

        List<(string key, Sprite sprite, string group)> shown = items
            .Where(entry => (group == ALL || entry.group == group) && (string.IsNullOrEmpty(filter) ||
                entry.key.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0))
            .OrderBy(entry => entry.group).ThenBy(entry => entry.key, StringComparer.OrdinalIgnoreCase).ToList();

        ui.BeginRow(4f);
        // Every keystroke or group choice rebuilds the whole window.
        ui.AddInput("filter by name...", filter, v => { filter = v; Build(); });
        ui.AddDropdown(groups, groupChoice, i => { group = groups[i]; Build(); });
        ui.End();

        // Counted before truncation, so the label reports every match, not just those drawn.
        int matching = shown.Count;
        if (shown.Count > MAX_SHOWN) shown = shown.Take(MAX_SHOWN).ToList();
        ui.AddLabel(
            $"{matching} of {items.Count} sprites. Click one to use it." +
            (matching > MAX_SHOWN ? $" Showing the first {MAX_SHOWN}: filter by name or pick a group." : ""));
        if (items.Count == 0)
            ui.AddLabel("No catalog loaded: run Build > Collect Paper UI Assets in the Unity editor.");

        ui.BeginScroll(540f);
        ui.BeginGrid(COLUMNS, CELL, CELL + LABEL_HEIGHT, 6f);
        foreach ((string key, Sprite sprite, string group) item in shown)
        {
            // Copied to locals captured by the button's callback.
            string key = item.key;
            Sprite sprite = item.sprite;
            ui.BeginColumn(2f, TextAnchor.UpperCenter);
            ui.AddImage(sprite, CELL, CELL - 4f);
            // ui.Last is the image just added.
            FitSprite(ui.Last, sprite);
            ui.AddButton(Shorten(key), () => Pick(key));
            ui.End();
        }
        ui.End();
        ui.End();

        if (position != null) ui.SetPosition(position.Value);
        else ui.SetPosition(new Vector2(-420f, 0f));
        ui.Show();
    }

    /// <summary>Preserve-aspect inside the cell, and transparent behind it when the sprite didn't resolve.</summary>
    private static void FitSprite(CustomUIElement element, Sprite sprite)
    {
        if (element?.image == null) return;
        element.image.preserveAspect = true;
        element.image.type = Image.Type.Simple;
        element.image.color = sprite != null ? Color.white : Color.clear;
        element.SetTooltip(sprite != null ? $"{sprite.name}  {sprite.rect.width}x{sprite.rect.height}" : "");
    }

    /// Long keys are cut down to fit the button.
    private static string Shorten(string key)
    {
        // A 30-character key becomes its first 20 characters plus "..", 22 in all, the same as the
        // longest key left whole.
        return key.Length <= 22 ? key : key.Substring(0, 20) + "..";
    }

    private static void Pick(string key)
    {
        // The window closes before the key is handed on; with no callback set, nothing else
        // happens.
        Action<string> callback = onPick;
        Close();
        callback?.Invoke(key);
    }
}
