// The start: small helpers that make the plain uGUI objects a scene holds (canvas, rect, image, text, button...).
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Ui
{
    /// <summary>A screen-space overlay canvas scaled to 1920x1080 that receives clicks.</summary>
    public static Canvas Canvas(string name, int sortingOrder, Transform parent = null)
    {
        // The RectTransform is requested at creation so the canvas root is a UI object from the
        // start; with no parent it stays at the scene root.
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        var canvas = go.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder = sortingOrder;
        var scaler = go.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920f, 1080f);
        // A match of 0 makes the scale follow screen width alone: a 3840-wide screen scales every
        // layout by 2, whatever the screen's height.
        scaler.matchWidthOrHeight = 0f;
        // Without this raycaster, no Graphic on the canvas receives clicks, even with an
        // EventSystem in the scene.
        go.AddComponent<GraphicRaycaster>();
        return canvas;
    }

    public static EventSystem EventSystem()
    {
        return new GameObject("EventSystem").AddComponent<EventSystem>();
    }

    /// <summary>A rect at (x, y) from the parent's top-left corner, y downwards.</summary>
    public static RectTransform Rect(Transform parent, string name, float x, float y, float w, float h)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        if (parent != null) rt.SetParent(parent, false);
        rt.anchorMin = new Vector2(0f, 1f);
        rt.anchorMax = new Vector2(0f, 1f);
        rt.pivot = new Vector2(0f, 1f);
        // With anchors and pivot at the top-left, y is negated because UI y grows upwards: y = 40
        // puts the rect's top edge 40 units below the parent's top.
        rt.anchoredPosition = new Vector2(x, -y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary>A rect that fills its parent.</summary>
    public static RectTransform Fill(Transform parent, string name)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.pivot = new Vector2(0.5f, 0.5f);
        // Zero offsets with anchors at 0 and 1 keep the rect exactly the parent's size as the
        // parent resizes.
        rt.offsetMin = Vector2.zero;
        rt.offsetMax = Vector2.zero;
        return rt;
    }

    /// <summary>A rect of the given size centred in its parent.</summary>
    public static RectTransform Centered(Transform parent, string name, float w, float h)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.SetParent(parent, false);
        // With anchors at the centre, the rect keeps its own size rather than following the
        // parent's.
        rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    public static Image Image(Transform parent, string name, float x, float y, float w, float h, Color color, bool raycast = false)
    {
        var img = Rect(parent, name, x, y, w, h).gameObject.AddComponent<Image>();
        img.color = color;
        // Images default to not catching raycasts, so a backdrop never swallows clicks meant for
        // controls beneath or beside it.
        img.raycastTarget = raycast;
        return img;
    }

    public static TextMeshProUGUI Text(Transform parent, string name, float x, float y, float w, float h, string text, float size = 20f)
    {
        var t = Rect(parent, name, x, y, w, h).gameObject.AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.fontSize = size;
        // Labels never catch raycasts, so a click on a button's text still reaches the button's
        // Image.
        t.raycastTarget = false;
        return t;
    }

    public static TextMeshProUGUI FillText(Transform parent, string name, string text, float size = 20f)
    {
        var t = Fill(parent, name).gameObject.AddComponent<TextMeshProUGUI>();
        t.text = text;
        t.fontSize = size;
        t.alignment = TextAlignmentOptions.Center;
        t.raycastTarget = false;
        return t;
    }

    /// <summary>Adds a raycast background, a Button and a TMP label child named "Label" to an existing rect.</summary>
    public static Button MakeButton(RectTransform rt, string label, Action onClick = null)
    {
        // An Image already on the object is reused rather than doubled, but its colour is
        // overwritten with the button grey.
        var bg = rt.gameObject.GetComponent<Image>() ?? rt.gameObject.AddComponent<Image>();
        bg.color = new Color(0.2f, 0.2f, 0.25f, 1f);
        bg.raycastTarget = true;
        var button = rt.gameObject.AddComponent<Button>();
        button.targetGraphic = bg;
        FillText(rt, "Label", label ?? "");
        // The Action is wrapped in a lambda because onClick takes a UnityAction; with no handler
        // the button is built unwired.
        if (onClick != null) button.onClick.AddListener(() => onClick());
        return button;
    }

    /// <summary>Makes an object with a graphic a Button (its Image takes the clicks).</summary>
    public static Button MakeButtonOn(GameObject go)
    {
        // Unlike MakeButton, the existing graphic keeps its colour and no label is added, so the
        // object's own look becomes the clickable surface.
        var bg = go.GetComponent<Image>() ?? go.AddComponent<Image>();
        bg.raycastTarget = true;
        var button = go.AddComponent<Button>();
        button.targetGraphic = bg;
        return button;
    }

    public static Button Button(Transform parent, string name, float x, float y, float w, float h, string label, Action onClick = null)
    {
        return MakeButton(Rect(parent, name, x, y, w, h), label, onClick);
    }

    public static Toggle MakeToggle(RectTransform rt, string label)
    {
        var bg = rt.gameObject.AddComponent<Image>();
        bg.color = new Color(0.2f, 0.2f, 0.25f, 1f);
        bg.raycastTarget = true;
        var toggle = rt.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = bg;
        // The checkmark is the toggle's graphic, the part shown when it is on, 16 square and inset
        // 4 from the top-left.
        var mark = Image(rt, "Checkmark", 4f, 4f, 16f, 16f, Color.white);
        toggle.graphic = mark;
        // The label starts 26 in, past the checkmark; a toggle 20 wide would give -6, so Math.Max
        // raises the width to 10.
        Text(rt, "Label", 26f, 0f, Math.Max(10f, rt.sizeDelta.x - 26f), rt.sizeDelta.y, label ?? "");
        return toggle;
    }

    public static TMP_Dropdown MakeDropdown(RectTransform rt)
    {
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        var dd = rt.gameObject.AddComponent<TMP_Dropdown>();
        dd.targetGraphic = bg;
        dd.captionText = FillText(rt, "Label", "");
        // The list TMP opens is a copy of this hidden template under the dropdown: one item Toggle, its TMP label
        // stretched inside it (one row per option, the item's height apart).
        float w = rt.sizeDelta.x > 0f ? rt.sizeDelta.x : 200f, h = Math.Max(rt.sizeDelta.y, 32f);
        // A dropdown sized by a layout can have zero width, so the template falls back to 200 wide
        // and is at least 32 high.
        RectTransform template = Rect(rt, "Template", 0f, 0f, w, h);
        // Moving the anchors to the dropdown's bottom-left while the pivot stays top-left hangs
        // the template's top edge at the dropdown's bottom, so the list opens below it.
        template.anchorMin = template.anchorMax = Vector2.zero;
        template.anchoredPosition = Vector2.zero;
        template.gameObject.AddComponent<Image>().color = new Color(0.15f, 0.15f, 0.18f, 1f);
        RectTransform item = Rect(template, "Item", 0f, 0f, w, h);
        var itemBg = item.gameObject.AddComponent<Image>();
        itemBg.color = new Color(0.2f, 0.2f, 0.25f, 1f);
        var toggle = item.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = itemBg;
        FillText(item, "Item Label", "");
        // The template stays inactive; only the copies made from it are shown.
        template.gameObject.SetActive(false);
        dd.template = template;
        return dd;
    }

    public static TMP_InputField MakeInput(RectTransform rt)
    {
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        var input = rt.gameObject.AddComponent<TMP_InputField>();
        input.targetGraphic = bg;
        // The caret and text are laid out inside this Text Area, which fills the field; the text
        // and placeholder share it.
        var area = Fill(rt, "Text Area");
        input.textViewport = area;
        input.textComponent = FillText(area, "Text", "");
        input.placeholder = FillText(area, "Placeholder", ""); // the hint the code gives shows while the field is empty
        return input;
    }

    public static Slider MakeSlider(RectTransform rt)
    {
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        var slider = rt.gameObject.AddComponent<Slider>();
        // The fill starts over the whole slider; the Slider resizes it from the value.
        var fill = Fill(rt, "Fill");
        // The fill ignores raycasts so drags land on the background, which is the slider's target
        // graphic.
        fill.gameObject.AddComponent<Image>().raycastTarget = false;
        slider.fillRect = fill;
        slider.targetGraphic = bg;
        return slider;
    }

    public static ScrollRect MakeScroll(RectTransform rt)
    {
        var scroll = rt.gameObject.AddComponent<ScrollRect>();
        var viewport = Fill(rt, "Viewport");
        var mask = viewport.gameObject.AddComponent<Image>();
        mask.raycastTarget = true;
        // The fully transparent Image gives the viewport a surface that catches scroll drags,
        // while the RectMask2D clips content to the viewport.
        mask.color = new Color(0f, 0f, 0f, 0f);
        viewport.gameObject.AddComponent<RectMask2D>();
        var content = Rect(viewport, "Content", 0f, 0f, rt.sizeDelta.x, 0f);
        // The content is anchored along the viewport's top and stretches to its width (a size
        // delta of 0 width), starting 0 high until something sizes it.
        content.anchorMin = new Vector2(0f, 1f);
        content.anchorMax = new Vector2(1f, 1f);
        content.sizeDelta = new Vector2(0f, 0f);
        scroll.viewport = viewport;
        scroll.content = content;
        scroll.horizontal = false;
        scroll.vertical = true;
        return scroll;
    }

    public static Scrollbar MakeScrollbar(RectTransform rt)
    {
        var bg = rt.gameObject.AddComponent<Image>();
        bg.raycastTarget = true;
        var bar = rt.gameObject.AddComponent<Scrollbar>();
        var handle = Fill(rt, "Handle");
        handle.gameObject.AddComponent<Image>();
        bar.handleRect = handle;
        bar.targetGraphic = bg;
        return bar;
    }

    static Texture2D blankTexture;

    /// <summary>A blank 4x4 sprite named after what it stands for.</summary>
    public static Sprite BlankSprite(string name)
    {
        // One 4x4 texture is made lazily and shared by every blank sprite, so they differ only in
        // name.
        if (blankTexture == null) blankTexture = new Texture2D(4, 4);
        // The sprite covers the whole 4x4 texture, with its pivot at the centre.
        var s = Sprite.Create(blankTexture, new UnityEngine.Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }
}
