using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runs the game as the player does: a fresh data folder, the player's scene builders and its commands.</summary>
public static class GameRun
{
    /// <summary>Starts the game in a new (or the given) data folder at the given scene; returns the folder.</summary>
    public static string Start(string firstScene = Scenes.Menu, string data = null)
    {
        if (PlayerStore.IsInstanceExist())
        {
            // What the game itself does on its way back to the menu (EscapeUIManager).
            PlayerStore.Instance.Reset();
            EmporiumEntry.ResetData();
            PlayerStore.ResetData();
            StoreStation.ResetData();
            // Destroy is deferred to the end of the frame: run one so OnDestroy unhooks the old scene's static events.
            EngineHost.Frame();
        }
        EngineHost.Reset();
        // The save list's cache and repair notices describe the last data folder (a new process starts without them).
        SaveUIManager.InvalidateCache();
        SaveFiles.TakeRecentRepairs();
        EngineHost.PrintLog = false;
        data = data ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Program.Start(data, firstScene);
        return data;
    }

    /// <summary>Runs player commands, one a line; returns what they printed.</summary>
    public static string Run(string script)
    {
        var output = new StringWriter();
        Commands.RunScript(script, output);
        return output.ToString();
    }

    /// <summary>Where an item is drawn, as a command's x,y point: the centre of its sprite, where a player points at it.</summary>
    public static string At(GameItem item) => At(((GameItemElement)item).background.rectTransform);

    /// <summary>Where a control is drawn, as a command's x,y point: its centre.</summary>
    public static string At(Transform control)
    {
        Vector2 c = Commands.Centre((RectTransform)control);
        return Mathf.RoundToInt(c.x) + "," + Mathf.RoundToInt(c.y);
    }

    /// <summary>Where a control is drawn: its rect in screen pixels (origin bottom-left).</summary>
    public static Rect Drawn(Transform control)
    {
        var c = new Vector3[4];
        ((RectTransform)control).GetWorldCorners(c);
        return Rect.MinMaxRect(c[0].x, c[0].y, c[2].x, c[2].y);
    }

    /// <summary>Whether a drawn rect lies wholly on the screen.</summary>
    public static bool OnScreen(Rect drawn) => drawn.xMin >= 0f && drawn.yMin >= 0f && drawn.xMax <= Screen.width && drawn.yMax <= Screen.height;

    /// <summary>Where a label's info mark (the link in its text) is drawn, as a command's x,y point; null if none is drawn.</summary>
    public static string InfoMark(string label)
    {
        var text = Commands.Find(label).GetComponent<TMPro.TMP_Text>();
        Rect r = Drawn(text.transform);
        for (float y = r.yMax - 1f; y > r.yMin; y -= 4f)
            for (float x = r.xMax - 1f; x > r.xMin; x -= 2f)
                if (TMPro.TMP_TextUtilities.FindIntersectingLink(text, new Vector3(x, y), null) >= 0)
                    return Mathf.RoundToInt(x) + "," + Mathf.RoundToInt(y);
        return null;
    }

    /// <summary>The text of the shared tooltip (TooltipManager) where it is shown on the screen; null while it is hidden.</summary>
    public static string Tooltip()
    {
        TooltipManager tooltip = TooltipManager._instance;
        if (!tooltip.tooltipGameobject.activeInHierarchy) return null;
        Assert.True(OnScreen(Drawn(tooltip.tooltipGameobject.transform)), "the tooltip is off the screen");
        return tooltip.content.text;
    }

    /// <summary>Two clicks on the item, as quick as a player's double click.</summary>
    public static string DoubleClick(GameItem item) => Run("click " + At(item) + "\nclick " + At(item));

    /// <summary>Errors and exceptions the game logged since the start.</summary>
    public static List<string> Errors()
        => EngineHost.Log.Where(e => e.Type == LogType.Error || e.Type == LogType.Exception)
                         .Select(e => e.Message + "\n" + e.StackTrace).ToList();
}
