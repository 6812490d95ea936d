using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// A paper book, parsed from a paper.json file. Positions are measured in a
/// design space (designWidth x designHeight units).
///
/// Only present fields deserialize; every absent field keeps its
/// initializer default. Unknown members survive a load/save round trip via
/// [JsonExtensionData].
/// </summary>
[System.Serializable]
public class PaperBookData
{
    public string id = "";
    public string title = "";
    public string background = "";
    public float width;
    public float height;

    /// <summary>Whether the open book can be dragged.</summary>
    [DefaultValue(true)]
    public bool draggable = true;

    /// <summary>Whether the open book can be zoomed.</summary>
    [DefaultValue(true)]
    public bool zoomable = true;

    /// <summary>The design space every position is measured in.</summary>
    public float designWidth;
    public float designHeight;

    /// <summary>Nine-slice border (four values) applied to the background
    /// sprite.</summary>
    public float[] border;

    /// <summary>Default panel position.</summary>
    public float posX;
    public float posY;

    /// <summary>
    /// Each [DefaultValue] must equal its field's initializer. Saving omits a value equal to the
    /// attribute, and loading then leaves the initializer, so a mismatch would turn a saved value
    /// into a different one.
    /// </summary>
    [DefaultValue(true)]
    public bool sounds = true;

    /// <summary>The item behind the book.</summary>
    public PaperItemData item;

    public List<PaperElementData> chrome = new List<PaperElementData>(); // shared by every page
    public List<PaperTemplateData> templates = new List<PaperTemplateData>();
    public List<PaperPageData> pages = new List<PaperPageData>();

    public List<string> locales = new List<string>();

    /// <summary>
    /// Members with no matching field land here and are written back on save.
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> Extra;

    public PaperBookData Clone()
    {
        // Deep copy through a JSON round trip. JsonIgnore properties are not copied but are
        // computed anyway, and Extra comes along.
        return PaperJson.Clone(this);
    }

    public PaperPageData GetPage(int index)
    {
        // Out of range, negatives included, gives null.
        return index >= 0 && index < pages.Count ? pages[index] : null;
    }

    public PaperTemplateData GetTemplate(string templateId)
    {
        if (string.IsNullOrEmpty(templateId)) return null;
        foreach (PaperTemplateData t in templates)
        {
            // A book's own template shadows a built-in one with the same id.
            if (t.id == templateId) return t;
        }
        return PaperStarters.GetBuiltInTemplate(templateId);
    }

    /// <summary>Every element the book renders, chrome included, for tools
    /// that have to visit them all.</summary>
    public IEnumerable<PaperElementData> AllElements()
    {
        // Chrome first, then templates, then pages. Expects the lists that Normalize fills in.
        foreach (PaperElementData e in chrome) yield return e;
        foreach (PaperTemplateData t in templates)
        {
            foreach (PaperElementData e in t.elements) yield return e;
        }
        foreach (PaperPageData p in pages)
        {
            foreach (PaperElementData e in p.elements) yield return e;
        }
    }
}

/// <summary>A page of the book: an optional template id, slot values and
/// its own elements.</summary>
[System.Serializable]
public class PaperPageData
{
    public string template;
    public string name = "";
    public Dictionary<string, string> slots = new Dictionary<string, string>();
    public List<PaperElementData> elements = new List<PaperElementData>();

    [JsonExtensionData]
    public IDictionary<string, JToken> Extra;
}

/// <summary>A reusable frame of elements.</summary>
[System.Serializable]
public class PaperTemplateData
{
    public string id = "";
    public List<PaperElementData> elements = new List<PaperElementData>();

    [JsonExtensionData]
    public IDictionary<string, JToken> Extra;
}

public static class PaperElementType
{
    public const string TEXT = "text";
    public const string IMAGE = "image";
    public const string BUTTON = "button";

    /// <summary>Container that stacks its children with spacing.</summary>
    public const string FLOW = "flow";

    /// <summary>Straight connector from (x,y) to (x2,y2) in the page's
    /// design space, with optional arrowheads.</summary>
    public const string LINE = "line";

    public static readonly string[] All = { TEXT, IMAGE, BUTTON, FLOW, LINE };
}

/// <summary>Arrowhead modes for line elements ("arrow" field).</summary>
public static class PaperLineArrow
{
    public const string NONE = "none";
    /// <summary>Head at the (x2,y2) endpoint.</summary>
    public const string END = "end";
    /// <summary>Head at the (x,y) endpoint.</summary>
    public const string START = "start";
    public const string BOTH = "both";

    public static readonly string[] All = { NONE, END, START, BOTH };
}

/// <summary>Built-in actions a button can carry as its "action" field.</summary>
public static class PaperAction
{
    public const string CLOSE = "close";
    public const string ZOOM = "zoom";
    public const string FLIP_LEFT = "flip_left";
    public const string FLIP_RIGHT = "flip_right";
    public const string PAGE_INDICATOR = "page_indicator";

    /// <summary>Actions PaperUI implements itself.</summary>
    public static readonly string[] Chrome =
    {
        CLOSE, ZOOM,
        FLIP_LEFT, FLIP_RIGHT, PAGE_INDICATOR,
    };

    public static bool IsChrome(string action)
    {
        return System.Array.IndexOf(Chrome, action) >= 0;
    }
}

public static class PaperImageFit
{
    public const string STRETCH = "stretch"; // ignore aspect ratio
    public const string FIT = "fit";         // preserve aspect, contain in box
    public const string NATIVE = "native";   // sprite's pixel size, box ignored

    public static readonly string[] All = { STRETCH, FIT, NATIVE };
}

/// <summary>
/// One layout element (text, image, button, flow or line), positioned in the
/// page's design space.
/// </summary>
[System.Serializable]
public class PaperElementData
{
    // Shared by every element.
    public string id;

    // Layout, in design-space coordinates.
    [DefaultValue("text")]
    public string type = "text";
    public float x;
    public float y;
    [DefaultValue(100f)]
    public float w = 100f;
    [DefaultValue(30f)]
    public float h = 30f;

    [DefaultValue(true)]
    public bool visible = true;

    // Text and buttons.
    public string text;
    public string loc; // localization key

    /// <summary>Language code -> text for this element alone.</summary>
    public Dictionary<string, string> translations;
    [DefaultValue("body")]
    public string style = "body";

    public float fontSize;
    [DefaultValue("left")]
    public string align = "left";
    [DefaultValue("top")]
    public string valign = "top";
    [DefaultValue(true)]
    public bool wrap = true;
    public string color;
    public bool autoHeight;
    public string preview;

    // Images.
    public string sprite;
    public bool silhouette;
    [DefaultValue("stretch")]
    public string fit = "stretch";
    [DefaultValue(1f)]
    public float scale = 1f;

    // Buttons: click action and hover art.
    public string action;
    public string hoverSprite;
    public string slot;

    // Connectors: edge from (x,y) to (x2,y2), stroke thickness and arrowheads.
    public float x2;
    public float y2;
    [DefaultValue(2f)]
    public float thickness = 2f;
    [DefaultValue("none")]
    public string arrow = "none";
    [DefaultValue(8f)]
    public float arrowSize = 8f;

    // Flows.
    public string flow;
    [DefaultValue(6f)]
    public float spacing = 6f;

    public bool locked;
    public bool raycast;

    public string fill;

    [JsonExtensionData]
    public IDictionary<string, JToken> Extra;

    public PaperElementData Clone()
    {
        return PaperJson.Clone(this);
    }

    [JsonIgnore]
    public UnityEngine.Rect Bounds
    {
        // Lines ignore w and h. Their box comes from both endpoints.
        get { return IsLine ? LineBounds() : new UnityEngine.Rect(x, y, w, h); }
    }

    [JsonIgnore]
    public bool IsText
    {
        get { return type == PaperElementType.TEXT; }
    }

    [JsonIgnore]
    public bool IsImage
    {
        get { return type == PaperElementType.IMAGE; }
    }

    [JsonIgnore]
    public bool IsButton
    {
        get { return type == PaperElementType.BUTTON; }
    }

    [JsonIgnore]
    public bool IsFlow
    {
        get { return type == PaperElementType.FLOW; }
    }

    [JsonIgnore]
    public bool IsLine
    {
        get { return type == PaperElementType.LINE; }
    }

    [JsonIgnore]
    public bool HasArrow
    {
        // Any value other than empty or "none" counts, so an unknown mode still pads the bounds.
        get { return IsLine && !string.IsNullOrEmpty(arrow) && arrow != PaperLineArrow.NONE; }
    }

    /// <summary>Design-space rect covering a line from (x,y) to (x2,y2):
    /// the stroke's half-width plus arrowhead overhang around the endpoint
    /// box, so selection outlines and hit-testing enclose the whole glyph.</summary>
    public UnityEngine.Rect LineBounds()
    {
        // Example: (0,0) to (100,0), thickness 2, arrowSize 8 with an arrow gives pad 1 + 8 = 9,
        // so the rect is 118 x 18 from (-9,-9). Thickness below 1 still pads 0.5, and a negative
        // arrowSize adds nothing.
        float pad = UnityEngine.Mathf.Max(1f, thickness) * 0.5f
            + (HasArrow ? UnityEngine.Mathf.Max(0f, arrowSize) : 0f);
        float minX = UnityEngine.Mathf.Min(x, x2) - pad;
        float minY = UnityEngine.Mathf.Min(y, y2) - pad;
        float maxX = UnityEngine.Mathf.Max(x, x2) + pad;
        float maxY = UnityEngine.Mathf.Max(y, y2) + pad;
        return UnityEngine.Rect.MinMaxRect(minX, minY, maxX, maxY);
    }

    /// <summary>Moves the element in design space; a line's endpoint moves
    /// with its corner so the connector keeps its shape when translated.</summary>
    public void Translate(float dx, float dy)
    {
        x += dx;
        y += dy;
        // Other types leave x2 and y2 untouched.
        if (IsLine)
        {
            x2 += dx;
            y2 += dy;
        }
    }

    [JsonIgnore]
    public bool IsChromeAction
    {
        // A null or custom action is not chrome.
        get { return PaperAction.IsChrome(action); }
    }

    [JsonIgnore]
    public bool IsIconButton
    {
        // A button with a sprite counts as an icon button whatever its text.
        get { return IsButton && !string.IsNullOrEmpty(sprite); }
    }

    /// <summary>Label for selection outlines and the element list.</summary>
    [JsonIgnore]
    public string DisplayName
    {
        get
        {
            if (!string.IsNullOrEmpty(id)) return id;
            if (!string.IsNullOrEmpty(action)) return action;
            if (IsText && !string.IsNullOrEmpty(text))
                return text.Length <= 18 ? text : text.Substring(0, 18) + "...";
            if (!string.IsNullOrEmpty(sprite)) return sprite;
            return type;
        }
    }
}
