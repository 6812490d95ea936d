/*
 * Draws the editor's guides over a PaperUI's content in design space, sized in device pixels.
 * Attach builds a root stretched over ui.Content with two layers: boxLayer holds the element
 * outlines and rulers, and topLayer holds the selection, handles, marquee, guides and readout.
 * Refresh matches the box set to ui.VisibleBindings, rebuilds the rulers and calls UpdateLive,
 * which repositions everything and is cheap enough to run every frame. Every public method does
 * nothing until Attach has succeeded. Raycasts are disabled throughout, so handle picking is done
 * by geometry in HitHandle instead.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The editor's guides drawn over the edited layout: an outline around every visible element, coloured by kind
/// (chrome orange, template violet, flow green, locked grey, overflowing text red, hidden ones dimmed), the selection
/// outline with its resize handles, the marquee, alignment guides, a coordinate readout and optional rulers along
/// the top/left edges. Everything is sized in device pixels, whatever the display scale and zoom.
/// </summary>
public class PaperEditorOverlay
{
    /// <summary>
    /// One element's outline: four edge quads and a name label, all under one GameObject, so
    /// destroying go removes the whole box.
    /// </summary>
    private class Box
    {
        public PaperUI.Binding binding;
        public GameObject go;
        public TextMeshProUGUI label;
        public RectTransform labelRect;
        /// <summary>
        /// Indexed as Outline fills them: 0 along yMin, which is the top edge in this space, 1
        /// along yMax, 2 on the left and 3 on the right.
        /// </summary>
        public RectTransform[] edges = new RectTransform[4];
        public Image[] edgeImages = new Image[4];
    }

    private readonly PaperEditor editor;
    /// <summary>
    /// Keyed by element data, so a box and its GameObjects are reused across Refresh calls for as
    /// long as the element stays visible with a rect.
    /// </summary>
    private readonly Dictionary<PaperElementData, Box> boxes = new Dictionary<PaperElementData, Box>();
    private readonly RectTransform[] selectionEdges = new RectTransform[4];
    private readonly RectTransform[] handles = new RectTransform[8];
    /// <summary>
    /// Ruler quads and labels sit directly in boxLayer with no parent of their own, so they are
    /// tracked here to be destroyed individually.
    /// </summary>
    private readonly List<GameObject> rulerObjects = new List<GameObject>();

    private PaperUI ui;
    private GameObject root;
    private RectTransform rootRect;
    private RectTransform boxLayer;
    private RectTransform topLayer;
    private RectTransform marquee;
    private RectTransform guideX;
    private RectTransform guideY;
    private TextMeshProUGUI readout;
    private RectTransform readoutRect;
    private TMP_FontAsset font;

    public PaperEditorOverlay(PaperEditor editor) { this.editor = editor; }

    /// <summary>
    /// Has no effect before Attach, and the value is not remembered for a later Attach.
    /// </summary>
    public bool Visible { set { if (root != null) root.SetActive(value); } }
    /// <summary>One device pixel, in design space: every box and guide is sized in it.</summary>
    private float Px { get { return 1f / Mathf.Max(0.01f, (ui != null ? ui.DisplayScale : 1f) * editor.editorZoom); } }

    /// <summary>
    /// ColorFor picks one of the first six colours per element; alpha is at least 0.6 on every base
    /// colour, which UpdateLive relies on to detect dimmed elements.
    /// </summary>
    private static readonly Color BOX_PAGE = new Color(0.2f, 0.75f, 1f, 0.75f);
    private static readonly Color BOX_CHROME = new Color(1f, 0.6f, 0.15f, 0.8f);
    private static readonly Color BOX_TEMPLATE = new Color(0.75f, 0.45f, 1f, 0.8f);
    private static readonly Color BOX_LOCKED = new Color(0.6f, 0.6f, 0.6f, 0.7f);
    private static readonly Color BOX_FLOW = new Color(0.3f, 1f, 0.6f, 0.6f);
    private static readonly Color BOX_OVERFLOW = new Color(1f, 0.2f, 0.2f, 0.95f);
    private static readonly Color SELECTION = new Color(1f, 0.9f, 0.2f, 1f);
    private static readonly Color HANDLE_FILL = new Color(1f, 0.95f, 0.6f, 1f);
    private static readonly Color MARQUEE = new Color(0.4f, 0.7f, 1f, 0.2f);
    private static readonly Color GUIDE = new Color(1f, 0.3f, 0.9f, 0.9f);
    private static readonly Color RULER = new Color(0f, 0f, 0f, 0.55f);
    private static readonly Color LABEL = new Color(1f, 1f, 1f, 0.95f);
    private static readonly Color LABEL_PLATE = new Color(0f, 0f, 0f, 0.6f);

    public void Attach(PaperUI target)
    {
        // Tears down any earlier overlay first, so attaching twice leaves no duplicate layers.
        Destroy();
        ui = target;
        // ui is assigned before this check, but root stays null on failure, so later updates still
        // return early.
        if (ui == null || ui.Content == null) return;

        root = new GameObject("editor_overlay", typeof(RectTransform));
        rootRect = (RectTransform)root.transform;
        Stretch(rootRect, ui.Content);
        // A CanvasGroup that blocks no raycasts lets clicks reach the edited elements beneath;
        // each quad also turns off raycastTarget.
        CanvasGroup cg = root.AddComponent<CanvasGroup>();
        cg.blocksRaycasts = false;
        cg.interactable = false;

        // boxLayer is created first, so topLayer is the later sibling and draws above the outlines
        // and rulers.
        boxLayer = NewLayer("boxes");
        topLayer = NewLayer("top");

        // NewLabel reads this field, so the font has to be fetched before any label is built, the
        // readout included.
        font = PaperTextStyle.Get("label").Font();

        /// Selection outline: four edges, toggled as a group.
        for (int i = 0; i < 4; i++) selectionEdges[i] = NewQuad(topLayer, "sel_edge", SELECTION);
        /// Resize handles, a square per anchor.
        for (int i = 0; i < 8; i++) handles[i] = NewQuad(topLayer, "handle", HANDLE_FILL);
        // The marquee and guides start hidden, and only ShowMarquee and ShowGuides turn them on.
        marquee = NewQuad(topLayer, "marquee", MARQUEE);
        guideX = NewQuad(topLayer, "guide_x", GUIDE);
        guideY = NewQuad(topLayer, "guide_y", GUIDE);
        marquee.gameObject.SetActive(false);
        guideX.gameObject.SetActive(false);
        guideY.gameObject.SetActive(false);

        // The readout starts with no text, so PositionReadout keeps it hidden until SetReadout
        // supplies some.
        readout = NewLabel(topLayer, "readout", out readoutRect);
        Refresh();
    }

    public void Destroy()
    {
        // Destroying the root takes every child with it, so the box and ruler collections only
        // need clearing, not per-object destruction.
        if (root != null) UnityEngine.Object.Destroy(root);
        root = null;
        boxes.Clear();
        rulerObjects.Clear();
    }

    private RectTransform NewLayer(string name)
    {
        // Parented to rootRect, which Attach assigns before creating any layer.
        RectTransform layer = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        Stretch(layer, rootRect);
        return layer;
    }

    private static void Stretch(RectTransform rect, RectTransform parent)
    {
        // Reparents without keeping world position; full anchors and zero offsets make the child
        // cover its parent exactly.
        rect.SetParent(parent, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.pivot = new Vector2(.5f, .5f);
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
    }

    private static RectTransform NewQuad(RectTransform parent, string name, Color color)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        Image img = go.AddComponent<Image>();
        img.color = color;
        img.raycastTarget = false;
        RectTransform rt = (RectTransform)go.transform;
        // A 1x1 placeholder at the origin; every caller overwrites it with a real x, y, width and
        // height.
        PaperUI.SetRect(rt, 0f, 0f, 1f, 1f);
        return rt;
    }

    /// <summary>
    /// Builds a dark plate with the text stretched inside it, inset by one unit on each side. The
    /// plate is returned through rect so callers size it and the text follows. The 40x8 size and
    /// the font size of 5 are defaults that callers replace.
    /// </summary>
    private TextMeshProUGUI NewLabel(RectTransform parent, string name, out RectTransform rect)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        Image plate = go.AddComponent<Image>();
        plate.color = LABEL_PLATE;
        plate.raycastTarget = false;
        rect = (RectTransform)go.transform;
        PaperUI.SetRect(rect, 0f, 0f, 40f, 8f);

        GameObject textGo = new GameObject("text", typeof(RectTransform));
        textGo.transform.SetParent(go.transform, false);
        RectTransform textRect = (RectTransform)textGo.transform;
        Stretch(textRect, rect);
        textRect.offsetMin = new Vector2(1f, 0f);
        textRect.offsetMax = new Vector2(-1f, 0f);
        TextMeshProUGUI text = textGo.AddComponent<TextMeshProUGUI>();
        if (font != null) text.font = font;
        text.fontSize = 5f;
        text.color = LABEL;
        text.enableWordWrapping = false;
        // With no wrapping, a long name spills past the plate instead of breaking, and UpdateLive
        // caps the plate width at the element's width.
        text.overflowMode = TextOverflowModes.Overflow;
        text.alignment = TextAlignmentOptions.MidlineLeft;
        text.raycastTarget = false;
        return text;
    }

    /// One box per visible binding that has a rect; boxes of elements no longer visible are destroyed. The rulers
    /// are rebuilt and the live part laid out afterwards.
    public void Refresh()
    {
        if (root == null || ui == null) return;
        HashSet<PaperElementData> seen = new HashSet<PaperElementData>();
        foreach (PaperUI.Binding binding in ui.VisibleBindings())
        {
            // A binding with no rect gets no box, and because it is left out of seen, any box it
            // already had is destroyed below.
            if (binding.rect == null) continue;
            seen.Add(binding.data);
            Box box;
            if (!boxes.TryGetValue(binding.data, out box)) { box = MakeBox(binding); boxes[binding.data] = box; }
            box.binding = binding;
        }

        // Removals are collected first because removing from a dictionary while enumerating it
        // throws.
        List<PaperElementData> gone = new List<PaperElementData>();
        foreach (KeyValuePair<PaperElementData, Box> entry in boxes)
            if (!seen.Contains(entry.Key)) gone.Add(entry.Key);
        foreach (PaperElementData id in gone)
        {
            if (boxes[id].go != null) UnityEngine.Object.Destroy(boxes[id].go);
            boxes.Remove(id);
        }

        // The rulers are rebuilt before the per-frame layout, so they use the current Px and
        // canvas size.
        RefreshRulers();
        UpdateLive();
    }

    private Box MakeBox(PaperUI.Binding binding)
    {
        Box box = new Box();
        box.binding = binding;
        box.go = new GameObject("box", typeof(RectTransform));
        box.go.transform.SetParent(boxLayer, false);
        Stretch((RectTransform)box.go.transform, boxLayer);
        for (int i = 0; i < 4; i++)
        {
            // Every edge starts in the page colour; UpdateLive recolours it from ColorFor each
            // frame.
            box.edges[i] = NewQuad((RectTransform)box.go.transform, "edge", BOX_PAGE);
            box.edgeImages[i] = box.edges[i].GetComponent<Image>();
        }
        box.label = NewLabel((RectTransform)box.go.transform, "id", out box.labelRect);
        return box;
    }

    /// <summary>
    /// Per-frame part: outlines follow each element's bounds, labels show display names while ids are shown, the
    /// selection outline and handles follow the selection bounds, and the readout is repositioned. Laid out in design
    /// space, so every extent is in device pixels and stays one whatever the scale.
    /// </summary>
    public void UpdateLive()
    {
        if (root == null || ui == null) return;
        float px = Px;

        foreach (KeyValuePair<PaperElementData, Box> entry in boxes)
        {
            PaperElementData element = entry.Key;
            Box box = entry.Value;
            // The rect can disappear between Refresh calls, and the box is skipped until the next
            // Refresh removes it.
            if (box.binding.rect == null) continue;

            Rect r = editor.BoundsOf(element);
            Color color = ColorFor(element);
            float t = px;
            Outline(box.edges, r, t);
            foreach (Image img in box.edgeImages) img.color = color;

            bool labeled = editor.showIds && !string.IsNullOrEmpty(element.DisplayName);
            // The label's parent is its plate, so hiding the parent hides both the plate and the
            // text.
            box.label.transform.parent.gameObject.SetActive(labeled);
            if (labeled)
            {
                box.label.text = element.DisplayName;
                // Scaling by px keeps the on-screen size constant. At display scale 1 and zoom 2,
                // px is 0.5, so the font is 5 design units, which shows as 10 device pixels, the
                // same as at scale 2 and zoom 0.5.
                box.label.fontSize = 5f * px * 2f;
                // The text width plus 3 px of padding, capped at the element's width, with a floor
                // of 10 px applied last. An element 4 units wide still gets a 10 px plate.
                float width = Mathf.Min(r.width, box.label.GetPreferredValues(box.label.text).x + 3f * px);
                width = Mathf.Max(width, 10f * px);
                // The plate is 14 px tall and sits just above the element's top edge.
                PaperUI.SetRect(box.labelRect, r.x, r.y - 7f * px * 2f, width, 7f * px * 2f);
                // Only hidden elements fall below 0.5 alpha: 0.4 times any base colour's alpha is
                // at most 0.38. Those elements get a dimmed label.
                box.label.color = color.a > 0.5f ? LABEL : new Color(1f, 1f, 1f, 0.6f);
            }
        }

        bool hasSelection = editor.Selection.Count > 0;
        Rect bounds = hasSelection ? editor.SelectionBounds() : Rect.zero;
        // Visibility is set before layout, so the edges and handles also hide when the selection
        // is empty.
        foreach (RectTransform edge in selectionEdges) edge.gameObject.SetActive(hasSelection);
        bool canResize = hasSelection && editor.CanResizeSelection();
        foreach (RectTransform handle in handles) handle.gameObject.SetActive(canResize);
        if (hasSelection)
        {
            // At 1.5 px, the selection outline is thicker than the 1 px element outline beneath
            // it.
            Outline(selectionEdges, bounds, px * 1.5f);
            if (canResize)
            {
                // Each handle is an 8 px square centred on its anchor. HitHandle uses the same 8
                // px as a half-width, so the grab zone is 16 px across, twice the drawn size.
                float size = 5f * px * 1.6f;
                for (int i = 0; i < 8; i++)
                {
                    Vector2 c = HandleCenter(bounds, (Handle)i);
                    PaperUI.SetRect(handles[i], c.x - size * 0.5f, c.y - size * 0.5f, size, size);
                }
            }
        }

        PositionReadout();
    }

    private Color ColorFor(PaperElementData element)
    {
        Color color;
        if (editor.IsChrome(element)) color = BOX_CHROME;
        else if (editor.IsTemplateElementOnPage(element)) color = BOX_TEMPLATE;
        else color = element.IsFlow ? BOX_FLOW : BOX_PAGE;
        if (element.locked) color = BOX_LOCKED;
        if (element.IsText && ui.IsOverflowing(element)) color = BOX_OVERFLOW;
        if (!element.visible) color.a *= 0.4f;
        return color;
    }

    /// <summary>
    /// Ordered clockwise from the top-left; the values double as indices 0 to 7 into handles, and
    /// both loops cast an index to Handle.
    /// </summary>
    public enum Handle { TopLeft, Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left }

    public static Vector2 HandleCenter(Rect r, Handle handle)
    {
        switch (handle)
        {
            case Handle.TopLeft: return new Vector2(r.xMin, r.yMin);
            case Handle.Top: return new Vector2(r.center.x, r.yMin);
            case Handle.TopRight: return new Vector2(r.xMax, r.yMin);
            case Handle.Right: return new Vector2(r.xMax, r.center.y);
            case Handle.BottomRight: return new Vector2(r.xMax, r.yMax);
            case Handle.Bottom: return new Vector2(r.center.x, r.yMax);
            case Handle.BottomLeft: return new Vector2(r.xMin, r.yMax);
            // Left is the only value left for the default branch.
            default: return new Vector2(r.xMin, r.center.y);
        }
    }

    /// <summary>The resize handle under a design-space point, if any.</summary>
    public bool HitHandle(Vector2 point, out Handle handle)
    {
        handle = Handle.TopLeft;
        // Checks the same conditions under which UpdateLive shows the handles, so only visible
        // handles can be hit.
        if (editor.Selection.Count == 0 || !editor.CanResizeSelection()) return false;
        Rect r = editor.SelectionBounds();
        float grab = 5f * Px * 1.6f;
        // When grab zones overlap on a small selection, the first handle in enum order wins.
        for (int i = 0; i < 8; i++)
        {
            Vector2 c = HandleCenter(r, (Handle)i);
            if (Mathf.Abs(point.x - c.x) <= grab && Mathf.Abs(point.y - c.y) <= grab)
            {
                handle = (Handle)i;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Draws the rect's outline outside its area, t thick: the top and bottom bars extend by t at
    /// each end to cover the corners. For r = (10, 20, 100, 50) and t = 1: top (9, 19, 102, 1),
    /// bottom (9, 70, 102, 1), left (9, 20, 1, 50), right (110, 20, 1, 50).
    /// </summary>
    private static void Outline(RectTransform[] edges, Rect r, float thickness)
    {
        PaperUI.SetRect(edges[0], r.xMin - thickness, r.yMin - thickness, r.width + 2f * thickness, thickness);
        PaperUI.SetRect(edges[1], r.xMin - thickness, r.yMax, r.width + 2f * thickness, thickness);
        PaperUI.SetRect(edges[2], r.xMin - thickness, r.yMin, thickness, r.height);
        PaperUI.SetRect(edges[3], r.xMax, r.yMin, thickness, r.height);
    }

    /// <summary>The rubber band while dragging empty canvas, in design space.</summary>
    public void ShowMarquee(Rect r)
    {
        if (marquee == null) return;
        marquee.gameObject.SetActive(true);
        // The 0.5 unit floor is in design units, not device pixels; it keeps a zero-width drag
        // visible as a thin line.
        PaperUI.SetRect(marquee, r.xMin, r.yMin, Mathf.Max(0.5f, r.width), Mathf.Max(0.5f, r.height));
    }
    public void HideMarquee() { if (marquee != null) marquee.gameObject.SetActive(false); }

    /// <summary>Alignment guides: magenta, full canvas height/width, one device pixel thick.</summary>
    public void ShowGuides(float? x, float? y)
    {
        if (guideX == null || ui == null) return;
        // A null coordinate hides that guide, so HideGuides hides both.
        guideX.gameObject.SetActive(x != null);
        guideY.gameObject.SetActive(y != null);
        float px = Px;
        // Centred on the coordinate and spanning the full canvas in the other direction.
        if (x != null) PaperUI.SetRect(guideX, x.Value - px * 0.5f, 0f, px, ui.DesignSize.y);
        if (y != null) PaperUI.SetRect(guideY, 0f, y.Value - px * 0.5f, ui.DesignSize.x, px);
    }
    public void HideGuides() { ShowGuides(null, null); }

    public void SetReadout(string text)
    {
        if (readout == null) return;
        readout.text = text;
        PositionReadout();
    }

    /// <summary>The coordinate tooltip just below the canvas, hidden while it has no text.</summary>
    private void PositionReadout()
    {
        if (readout == null || ui == null) return;
        float px = Px;
        // The font is 10 px and the plate 16 px tall, sitting 2 px below the canvas's bottom edge
        // at x 0.
        readout.fontSize = 5f * px * 2f;
        bool has = !string.IsNullOrEmpty(readout.text);
        readoutRect.gameObject.SetActive(has);
        if (!has) return;
        float width = readout.GetPreferredValues(readout.text).x + 4f * px;
        float height = 8f * px * 2f;
        PaperUI.SetRect(readoutRect, 0f, ui.DesignSize.y + 2f * px, width, height);
    }

    /// <summary>
    /// The two rulers along the top and left edges, with a tick and a number at every step, the step chosen from the
    /// canvas width. Rebuilt on Refresh only, not per frame; nothing is drawn while rulers are switched off.
    /// </summary>
    private void RefreshRulers()
    {
        // Old ruler objects are destroyed even when rulers are off, so switching them off clears
        // them on the next Refresh.
        foreach (GameObject go in rulerObjects) if (go != null) UnityEngine.Object.Destroy(go);
        rulerObjects.Clear();
        if (!editor.showRulers || ui == null) return;

        float px = Px;
        // The step comes from the width alone and is used for both axes.
        float step = PickRulerStep(ui.DesignSize.x);

        RectTransform topBar = NewQuad(boxLayer, "ruler_top", RULER);
        // Both bars are 4 px thick and sit outside the canvas, above the top edge and left of the
        // left edge.
        PaperUI.SetRect(topBar, 0f, -4f * px, ui.DesignSize.x, 4f * px);
        rulerObjects.Add(topBar.gameObject);
        RectTransform leftBar = NewQuad(boxLayer, "ruler_left", RULER);
        PaperUI.SetRect(leftBar, -4f * px, 0f, 4f * px, ui.DesignSize.y);
        rulerObjects.Add(leftBar.gameObject);

        // The 0.01 slack keeps the far-edge tick when the size is a multiple of the step: a 300
        // unit width with step 25 gives 13 ticks, from 0 to 300.
        for (float x = 0f; x <= ui.DesignSize.x + 0.01f; x += step)
        {
            RectTransform tick = NewQuad(boxLayer, "tick", new Color(1f, 1f, 1f, 0.9f));
            PaperUI.SetRect(tick, x - px * 0.5f, -4f * px, px, 4f * px);
            rulerObjects.Add(tick.gameObject);

            RectTransform labelRect;
            TextMeshProUGUI label = NewLabel(boxLayer, "ruler_label", out labelRect);
            label.text = Mathf.RoundToInt(x).ToString();
            label.fontSize = 4f * px * 2f;
            // Ruler labels reuse NewLabel but clear its plate, so only the numbers show.
            labelRect.GetComponent<Image>().color = Color.clear;
            PaperUI.SetRect(labelRect, x + px, -11f * px, 20f * px, 7f * px);
            rulerObjects.Add(labelRect.gameObject);
        }
        for (float y = 0f; y <= ui.DesignSize.y + 0.01f; y += step)
        {
            RectTransform tick = NewQuad(boxLayer, "tick", new Color(1f, 1f, 1f, 0.9f));
            PaperUI.SetRect(tick, -4f * px, y - px * 0.5f, 4f * px, px);
            rulerObjects.Add(tick.gameObject);

            RectTransform labelRect;
            TextMeshProUGUI label = NewLabel(boxLayer, "ruler_label", out labelRect);
            label.text = Mathf.RoundToInt(y).ToString();
            label.fontSize = 4f * px * 2f;
            // The plate spans -26 px to -6 px, so right-aligned numbers end just left of the 4 px
            // bar.
            label.alignment = TextAlignmentOptions.MidlineRight;
            labelRect.GetComponent<Image>().color = Color.clear;
            PaperUI.SetRect(labelRect, -26f * px, y + px, 20f * px, 7f * px);
            rulerObjects.Add(labelRect.gameObject);
        }
    }

    private static float PickRulerStep(float size)
    {
        // For example, a 320 unit canvas gets steps of 25, and 1920 units gets steps of 100.
        if (size <= 150f) return 10f;
        if (size <= 400f) return 25f;
        if (size <= 900f) return 50f;
        return 100f;
    }
}
