// The start: the player's input, one command a line (click, rclick, hold, mouse, drag, key, type, wait, screen, load, quit), turned
// into engine input over frames; and `screen`, which prints the visible UI in draw order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Frames run after each command so coroutines and fades progress.</summary>
    public static int SettleFrames = 5;

    /// <summary>Runs one command line. Returns false for `quit` (or once the game asked to quit).</summary>
    public static bool Run(string line, TextWriter output)
    {
        line = (line ?? "").Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        int sp = line.IndexOf(' ');
        string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        switch (cmd)
        {
            case "quit":
            case "exit":
                return false;
            case "screen":
                output.Write(Screen());
                return true;
            case "wait":
                EngineHost.Frames(Math.Max(1, ParseInt(arg, 1)));
                break;
            case "mouse":
            {
                string[] xy = arg.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (xy.Length < 2) { output.WriteLine("[player] mouse needs x y"); return true; }
                EngineHost.MousePosition = new Vector2(ParseFloat(xy[0]), ParseFloat(xy[1]));
                EngineHost.Frames(2);
                break;
            }
            case "click":
            case "rclick":
            case "hold":
            {
                // click/rclick <name, text or x,y>, hold <name, text or x,y> <frames>; each may start with held keys (LeftShift+...).
                List<KeyCode> held = HeldKeys(ref arg);
                int frames = 2, last = arg.LastIndexOf(' ');
                if (cmd == "hold" && (last < 0 || !int.TryParse(arg.Substring(last + 1), out frames) || frames < 1))
                { output.WriteLine("[player] hold needs a target and a number of frames: '" + arg + "'"); return true; }
                if (cmd == "hold") arg = arg.Substring(0, last).Trim();
                Vector2? at = At(arg);
                if (at == null) { output.WriteLine("[player] nothing visible named or reading '" + arg + "'"); return true; }
                RectTransform target = Find(arg);
                string hit = HitAt(at.Value);
                output.WriteLine("[player] " + cmd + " " + (target == null ? hit ?? "nothing" : Path(target)) + " at " + Fmt(at.Value)
                    + (hit == null || target == null || hit == Path(target) ? "" : " (on top there: " + hit + ")"));
                WithKeys(held, () => Click(at.Value, cmd == "rclick" ? 1 : 0, frames));
                break;
            }
            case "drag":
            {
                string[] parts = SplitTwo(arg);
                Vector2? from = parts == null ? null : At(parts[0]);
                Vector2? to = parts == null ? null : At(parts[1]);
                if (from == null || to == null) { output.WriteLine("[player] drag needs two visible elements or x,y points: '" + arg + "'"); return true; }
                output.WriteLine("[player] drag " + (HitAt(from.Value) ?? Fmt(from.Value)) + " to " + (HitAt(to.Value) ?? Fmt(to.Value)));
                Drag(from.Value, to.Value);
                break;
            }
            case "key":
            {
                List<KeyCode> held = HeldKeys(ref arg);
                if (!Enum.TryParse(arg, true, out KeyCode key)) { output.WriteLine("[player] no KeyCode " + arg); return true; }
                WithKeys(held, () =>
                {
                    EngineHost.SetKey(key, true);
                    EngineHost.Frames(2);
                    EngineHost.SetKey(key, false);
                    EngineHost.Frames(1);
                });
                break;
            }
            case "type":
                EngineHost.TypeText(arg);
                EngineHost.Frames(2);
                break;
            case "load":
                SceneManager.LoadScene(arg);
                EngineHost.Frames(2);
                break;
            default:
                output.WriteLine("[player] unknown command: " + cmd + " (click, rclick, hold, mouse, drag, key, type, wait, screen, load, quit)");
                return true;
        }
        EngineHost.Frames(SettleFrames);
        return !EngineHost.QuitRequested;
    }

    /// <summary>Runs every line of a script until `quit` or its end.</summary>
    public static void RunScript(string script, TextWriter output)
    {
        foreach (string line in (script ?? "").Split('\n'))
            if (!Run(line, output)) return;
    }

    // ---- input over frames ----

    /// <summary>Moves the mouse there, presses the button (0 primary, 1 secondary) for the given frames and releases it.</summary>
    public static void Click(Vector2 at, int button = 0, int frames = 2)
    {
        EngineHost.MousePosition = at;
        EngineHost.Frames(2);
        EngineHost.SetMouseButton(button, true);
        EngineHost.Frames(frames);
        EngineHost.SetMouseButton(button, false);
        EngineHost.Frames(2);
    }

    /// <summary>Holds the keys down (one frame ahead, as a player presses a modifier first) while the action runs.</summary>
    static void WithKeys(List<KeyCode> keys, Action action)
    {
        foreach (KeyCode k in keys) EngineHost.SetKey(k, true);
        if (keys.Count > 0) EngineHost.Frame();
        action();
        foreach (KeyCode k in keys) EngineHost.SetKey(k, false);
        if (keys.Count > 0) EngineHost.Frame();
    }

    /// <summary>Takes the leading "KeyCode+" parts off arg (e.g. "LeftShift+F9" leaves "F9") and returns their keys.</summary>
    static List<KeyCode> HeldKeys(ref string arg)
    {
        var keys = new List<KeyCode>();
        for (int plus = arg.IndexOf('+'); plus > 0 && char.IsLetter(arg[0]) && Enum.TryParse(arg.Substring(0, plus), true, out KeyCode k); plus = arg.IndexOf('+'))
        {
            keys.Add(k);
            arg = arg.Substring(plus + 1).Trim();
        }
        return keys;
    }

    public static void Drag(Vector2 from, Vector2 to)
    {
        EngineHost.MousePosition = from;
        EngineHost.Frames(2);
        EngineHost.SetMouseButton(0, true);
        EngineHost.Frames(2);
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.MousePosition = Vector2.Lerp(from, to, i / (float)steps);
            EngineHost.Frame();
        }
        EngineHost.Frames(2);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Frames(2);
    }

    // ---- finding what to click ----

    /// <summary>
    /// The visible element named name (a GameObject name, "(Clone)" ignored) or showing it as text (the text's
    /// clickable parent), front-most first. Case-insensitive; an exact name wins over a text.
    /// </summary>
    public static RectTransform Find(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        List<RectTransform> drawn = DrawOrder().Select(e => e.rect).ToList();
        RectTransform best = null;
        int bestRank = int.MaxValue;
        for (int i = drawn.Count - 1; i >= 0; i--)
        {
            RectTransform rt = drawn[i];
            int rank = Rank(rt, name);
            if (rank < bestRank) { bestRank = rank; best = rt; }
        }
        if (best == null)
        {
            // Not drawn (an empty rect): any active object of that name.
            foreach (RectTransform rt in UnityEngine.Object.FindObjectsOfType<RectTransform>())
                if (Rank(rt, name) < 2) return rt;
            return null;
        }
        if (bestRank >= 2)
        {
            // A text: click what holds it (the button or other pointer target above it).
            for (Transform t = best; t != null; t = t.parent)
                if (t.GetComponent<Selectable>() != null || t.GetComponents<MonoBehaviour>().Any(m => m is IPointerClickHandler || m is IPointerDownHandler))
                    return (RectTransform)t;
        }
        return best;
    }

    static int Rank(RectTransform rt, string name)
    {
        string n = rt.gameObject.name.Replace("(Clone)", "").Trim();
        if (n == name) return 0;
        if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return 1;
        TMP_Text text = rt.GetComponent<TMP_Text>();
        if (text != null && text.text != null)
        {
            string shown = text.text.Trim();
            if (shown == name) return 2;
            if (string.Equals(shown, name, StringComparison.OrdinalIgnoreCase)) return 3;
            if (name.Length >= 3 && shown.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0) return 4;
        }
        return int.MaxValue;
    }

    /// <summary>The front-most object the event system would send a press at this point to.</summary>
    public static string HitAt(Vector2 at)
    {
        if (EventSystem.current == null) return null;
        var data = new PointerEventData(EventSystem.current) { position = at };
        var hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, hits);
        return hits.Count == 0 ? null : Path(hits[0].gameObject.transform);
    }

    /// <summary>A point given as "x,y" (screen pixels), or the centre of the visible element of that name or text.</summary>
    static Vector2? At(string s)
    {
        string[] xy = s.Split(',');
        if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
            && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) return new Vector2(x, y);
        RectTransform rt = Find(s);
        return rt == null ? null : Centre(rt);
    }

    public static Vector2 Centre(RectTransform rt)
    {
        var c = new Vector3[4];
        rt.GetWorldCorners(c);
        return new Vector2((c[0].x + c[2].x) / 2f, (c[0].y + c[2].y) / 2f);
    }

    // ---- the screen ----

    public struct Drawn { public RectTransform rect; public string kind; public string text; }

    /// <summary>Visible UI elements in draw order: canvases by sorting order, then hierarchy order (parents first).</summary>
    public static List<Drawn> DrawOrder()
    {
        var list = new List<Drawn>();
        Canvas[] canvases = UnityEngine.Object.FindObjectsOfType<Canvas>();
        IEnumerable<Canvas> roots = canvases.Where(c => c.isActiveAndEnabled && (c.transform.parent == null || c.transform.parent.GetComponentInParent<Canvas>() == null))
            .Select((c, i) => (c, i)).OrderBy(p => p.c.sortingOrder).ThenBy(p => p.i).Select(p => p.c);
        foreach (Canvas c in roots) Walk(c.transform, list);
        return list;
    }

    static void Walk(Transform t, List<Drawn> list)
    {
        if (!t.gameObject.activeInHierarchy) return;
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha <= 0f) return;
        if (t is RectTransform rt)
        {
            Graphic g = t.GetComponent<Graphic>();
            Selectable s = t.GetComponent<Selectable>();
            // Drawn at its colour's alpha times its canvas renderer's, where fades (a toggle's checkmark) go.
            if (g != null && g.enabled && g.color.a * g.canvasRenderer.GetColor().a > 0f)
            {
                string text = g is TMP_Text tmp ? tmp.text : null;
                if (!(g is TMP_Text) || !string.IsNullOrEmpty(text))
                    list.Add(new Drawn { rect = rt, kind = s != null ? s.GetType().Name : g.GetType().Name, text = text });
            }
            else if (s != null) list.Add(new Drawn { rect = rt, kind = s.GetType().Name });
        }
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), list);
    }

    /// <summary>One line per visible element: name, [x,y w x h] in screen pixels (origin bottom-left), kind and text.</summary>
    public static string Screen()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine("--- screen (" + SceneManager.GetActiveScene().name + ", frame " + Time.frameCount + ")");
        foreach (Drawn d in DrawOrder())
        {
            var c = new Vector3[4];
            d.rect.GetWorldCorners(c);
            float w = c[2].x - c[0].x, h = c[2].y - c[0].y;
            if (w <= 0f && h <= 0f && string.IsNullOrEmpty(d.text)) continue;
            sb.Append(d.rect.gameObject.name).Append(" [").Append(R(c[0].x)).Append(',').Append(R(c[0].y)).Append(' ')
              .Append(R(w)).Append('x').Append(R(h)).Append("] ").Append(d.kind);
            if (!string.IsNullOrEmpty(d.text)) sb.Append(" \"").Append(d.text.Replace("\n", "\\n")).Append('"');
            Selectable s = d.rect.GetComponent<Selectable>();
            if (s != null && !s.interactable) sb.Append(" (disabled)");
            sb.AppendLine();
        }
        sb.AppendLine("---");
        return sb.ToString();
    }

    // ---- small helpers ----

    static string Path(Transform t)
    {
        string p = t.name;
        if (t.parent != null) p = t.parent.name + "/" + p;
        return p;
    }

    static string R(float v) => Mathf.RoundToInt(v).ToString(CultureInfo.InvariantCulture);
    static string Fmt(Vector2 v) => R(v.x) + "," + R(v.y);
    static int ParseInt(string s, int fallback) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : fallback;
    static float ParseFloat(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0f;

    /// <summary>Splits "a b" or "a | b" / "a -> b" into the two element names.</summary>
    static string[] SplitTwo(string arg)
    {
        foreach (string sep in new[] { "|", "->", " to " })
        {
            int i = arg.IndexOf(sep, StringComparison.Ordinal);
            if (i > 0) return new[] { arg.Substring(0, i).Trim(), arg.Substring(i + sep.Length).Trim() };
        }
        string[] parts = arg.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 2 ? parts : null;
    }
}
