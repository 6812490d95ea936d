/*
 * Finds the game UI under the mouse each frame and turns it into something the editor can copy.
 * Update raycasts at the cursor and takes the topmost hit that is not part of the book's own UI
 * root. It stops without a result if the editor window or a custom window frame comes first.
 * Describe reads that object's sprite, text, button flag and on-screen size into an Info, with
 * sizes in design units. A left click pins the current hover, and AddLikeThis builds a new text,
 * image or button element from the pinned Info, or the hovered one when nothing is pinned.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Hover inspection and "add an element like this one": a raycast under the
/// cursor finds the game UI there, skipping the book's own elements.
/// </summary>
public static class PaperEditorInspect
{
    /// <summary>
    /// A reading of one object under the cursor. Font size and size are divided by the UI's
    /// DisplayScale, so they are in design units rather than screen pixels.
    /// </summary>
    public class Info
    {
        public GameObject target;
        public string path;
        public Sprite sprite;
        public string spriteKey;
        public TextMeshProUGUI text;
        public string style;
        public float designFontSize;
        public Color color;
        public Vector2 designSize;
        public bool isButton;

        public string Summary
        {
            get
            {
                // The path always comes first; sprite, text and button lines are added only when
                // present, and size comes last.
                List<string> lines = new List<string> { path };
                if (sprite != null)
                    lines.Add("sprite: " + sprite.name + (spriteKey != null ? "  (catalog key " + spriteKey + ")" : "  (not in the catalog: run Build > Collect Paper UI Assets)"));
                if (text != null)
                    lines.Add(string.Format("text: {0}\nfont: {1} {2:0.#} px  ->  style {3}, size {4:0.#}\ncolour {5}",
                        Trim(text.text), text.font != null ? text.font.name : "?", text.fontSize, style, designFontSize, PaperTextStyle.ToHex(text.color)));
                if (isButton) lines.Add("button");
                lines.Add(string.Format("size: {0:0.#} x {1:0.#} design units", designSize.x, designSize.y));
                return string.Join("\n", lines.ToArray());
            }
        }

        /// <summary>
        /// Newlines become spaces so the value fits on one summary line, and anything over 60
        /// characters is cut to its first 60 plus "...".
        /// </summary>
        private static string Trim(string value)
        {
            if (string.IsNullOrEmpty(value)) return "";
            value = value.Replace("\n", " ");
            return value.Length <= 60 ? value : value.Substring(0, 60) + "...";
        }
    }

    public static Info Hovered { get; private set; }
    public static Info Pinned { get; private set; }

    public static void Clear()
    {
        Hovered = null;
        Pinned = null;
    }

    /// <summary>
    /// One list reused by every Update call and cleared before each raycast, so the per-frame
    /// raycast does not allocate a new list.
    /// </summary>
    private static readonly List<RaycastResult> results = new List<RaycastResult>();

    public static void Update(PaperEditor editor)
    {
        if (EventSystem.current == null || editor.Ui == null || editor.Ui.Root == null) return;
        PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        results.Clear();
        EventSystem.current.RaycastAll(data, results);
        Info hovered = null;
        // RaycastAll returns hits sorted front to back. Book elements are skipped so inspection
        // looks through them, while the editor window or a window frame ends the search with
        // nothing hovered.
        foreach (RaycastResult hit in results)
        {
            GameObject go = hit.gameObject;
            if (go.transform.IsChildOf(editor.Ui.Root.transform)) continue;
            if (PaperEditorWindow.Contains(go)) break;
            if (go.GetComponentInParent<CustomUIWindowFrame>() != null) break;
            hovered = Describe(go, editor);
            break;
        }
        // Targets are compared instead of Info objects, because Describe builds a new Info every
        // frame even when the object under the cursor has not changed.
        bool changed = (hovered != null ? hovered.target : null) != (Hovered != null ? Hovered.target : null);
        Hovered = hovered;
        if (changed && Pinned == null) editor.RaiseChanged();
        // The pin stays until the next click on game UI or until Clear; moving the mouse only
        // changes Hovered.
        if (Input.GetMouseButtonDown(0) && hovered != null)
        {
            Pinned = hovered;
            editor.SetStatus("Pinned: " + hovered.path);
        }
    }

    private static Info Describe(GameObject go, PaperEditor editor)
    {
        Info info = new Info { target = go, path = Path(go.transform) };
        Image image = go.GetComponent<Image>();
        if (image != null && image.sprite != null)
        {
            info.sprite = image.sprite;
            info.spriteKey = PaperAssets.KeyOf(image.sprite);
        }
        TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
        // The fallback to children lets a button report its label's text.
        if (text == null) text = go.GetComponentInChildren<TextMeshProUGUI>();
        if (text != null)
        {
            info.text = text;
            info.style = PaperTextStyle.GuessFromFont(text.font, text.fontSize);
            // The 0.01 floor prevents division by zero. For example, fontSize 36 at DisplayScale
            // 1.5 gives 24.
            info.designFontSize = text.fontSize / Mathf.Max(0.01f, editor.Ui.DisplayScale);
            info.color = text.color;
        }
        // This is true when the object or any ancestor has a Button, so a label inside a button
        // counts as a button.
        info.isButton = go.GetComponent<Button>() != null || go.GetComponentInParent<Button>() != null;
        RectTransform rt = go.transform as RectTransform;
        if (rt != null)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            Canvas canvas = go.GetComponentInParent<Canvas>();
            float scale = canvas != null ? canvas.scaleFactor : 1f;
            // Corners 0 and 2 are opposite corners. The screen span is divided by the canvas
            // scaleFactor, then by DisplayScale. For example, 300 px with scaleFactor 2 and
            // DisplayScale 1.5 gives 100.
            Vector2 pixels = new Vector2(Mathf.Abs(corners[2].x - corners[0].x), Mathf.Abs(corners[2].y - corners[0].y)) / scale;
            info.designSize = pixels / Mathf.Max(0.01f, editor.Ui.DisplayScale);
        }
        return info;
    }

    private static string Path(Transform t)
    {
        List<string> parts = new List<string>();
        // Only the object and up to three ancestors are kept, outermost first, so a/b/c/d/e reads
        // b/c/d/e.
        for (int depth = 0; t != null && depth < 4; t = t.parent, depth++) parts.Insert(0, t.name);
        return string.Join("/", parts.ToArray());
    }

    /// <summary>
    /// Build an element like the pinned/hovered one: its text kept as inspected,
    /// or its sprite as an Image or Button (Button when it clicks).
    /// </summary>
    public static void AddLikeThis(PaperEditor editor)
    {
        // A pinned element takes priority over whatever is under the cursor now.
        Info info = Pinned ?? Hovered;
        if (info == null || !editor.IsEditing) return;
        PaperElementData data;
        // A bare text under a button is the button's label; the guard keeps
        // that case off the text branch.
        if (info.text != null && (info.sprite == null || !info.isButton))
        {
            // The font size is rounded to one decimal, so 23.46 becomes 23.5. The width and height
            // are rounded and kept at no less than 10 by 6.
            data = new PaperElementData
            {
                type = "text",
                text = info.text.text,
                style = info.style,
                fontSize = Mathf.Round(info.designFontSize * 10f) / 10f,
                color = PaperTextStyle.ToHex(info.text.color),
                align = info.text.horizontalAlignment == HorizontalAlignmentOptions.Center ? "center" : info.text.horizontalAlignment == HorizontalAlignmentOptions.Right ? "right" : "left",
                wrap = info.text.enableWordWrapping,
                w = Mathf.Max(10f, Mathf.Round(info.designSize.x)),
                h = Mathf.Max(6f, Mathf.Round(info.designSize.y))
            };
        }
        else if (info.sprite != null)
        {
            // An element refers to sprites by catalog key, so a sprite without one cannot be
            // copied and nothing is added.
            if (info.spriteKey == null)
            {
                editor.SetStatus("'" + info.sprite.name + "' is not in the paper asset catalog; run Build > Collect Paper UI Assets in the Unity editor and try again.");
                return;
            }
            // Images and buttons are kept at least 2 by 2 design units.
            data = new PaperElementData
            {
                type = info.isButton ? "button" : "image",
                sprite = info.spriteKey,
                action = info.isButton ? "button" : null,
                w = Mathf.Max(2f, Mathf.Round(info.designSize.x)),
                h = Mathf.Max(2f, Mathf.Round(info.designSize.y))
            };
        }
        else
        {
            editor.SetStatus("Nothing to copy from that element (no sprite, no text).");
            return;
        }
        editor.AddElement(data, false, true);
        editor.SetStatus("Added an element like " + info.path);
    }
}
