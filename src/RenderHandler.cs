/*
 * Loads the window UI's sprites and exposes colour helpers and UI raycast helpers for the rest of
 * the interface. Awake fills the static atlas cache and the sprite fields, and sets up the
 * overlay, temp and window tree roots. Other code reaches those through the static current
 * instance. SetGridFillBackground and SetHighlightColor read the loaded sprites, so they depend on
 * Awake having run. The static loaders share atlasCache and fall back to unknownSprite, which is
 * filled by the first load in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static UISettings;

public class RenderHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several instances exist, the one that awoke last is the one other code
    /// reaches.
    /// </summary>
    public static RenderHandler current;

    public GameObject windowUICanvasObject;
    [NonSerialized] public Canvas windowUICanvas;

    public GameObject renderNodePrefab;
    public GameObject renderNodeTextPrefab;
    public GameObject windowRootObject;
    public GameObject tempRootObject;
    public GameObject overlayRootObject;

    // Track sprite loads per atlas to avoid repeated resource lookups.
    private static readonly Dictionary<string, Dictionary<string, Sprite>> atlasCache = new();

    /// <summary>
    /// Searches upward, inactive parents included, for a Canvas, then returns its rootCanvas so a
    /// nested canvas resolves to the top-level one. It yields null when overlayRootObject is
    /// unassigned or no Canvas is found.
    /// </summary>
    public Canvas OverlayCanvas
    {
        get
        {
            if (overlayRootObject == null)
                return null;

            Canvas c = overlayRootObject.GetComponentInParent<Canvas>(true);
            return c != null ? c.rootCanvas : null;
        }
    }

    [NonSerialized] public TreeNodeRender overlayRoot;
    [NonSerialized] public TreeNodeRender tempRoot;
    [NonSerialized] public TreeNodeRender windowRoot;
    [NonSerialized] public TreeNodeRender scenesRoot; // the root for all scenes rendering

    /// <summary>
    /// Fallback that LoadFromAtlas and LoadFromFile return on a miss. It stays null until Awake's
    /// first load sets it.
    /// </summary>
    public static Sprite unknownSprite;

    [NonSerialized] public Sprite healthBarOutline;
    [NonSerialized] public Sprite healthBarBackground;
    [NonSerialized] public Sprite healthBar;
    [NonSerialized] public Sprite healthIcon;
    [NonSerialized] public Sprite healthIconLow;

    [NonSerialized] public Sprite moraleBarOutline;
    [NonSerialized] public Sprite moraleBarBackground;
    [NonSerialized] public Sprite moraleBar;
    [NonSerialized] public Sprite moraleIcon;
    [NonSerialized] public Sprite moraleIconLow;

    /// <summary>
    /// Atlas sprite that SetGridFillBackground assigns to a filled cell's background when no
    /// solidSprite is given. That background is then kept hidden.
    /// </summary>
    [NonSerialized] public Sprite fill;

    /// <summary>
    /// Grid-style highlight sprites, looked up by name in "Window/background"; each is null if its
    /// name is absent. SetHighlightColor picks them for BackgroundType.Grid.
    /// </summary>
    [NonSerialized] public Sprite redSquare;
    [NonSerialized] public Sprite greenSquare;
    [NonSerialized] public Sprite blueSquare;
    [NonSerialized] public Sprite whiteSquare;
    [NonSerialized] public Sprite blackSquare;
    [NonSerialized] public Sprite tanSquare;
    [NonSerialized] public Sprite yellowSquare;
    [NonSerialized] public Sprite softYellowSquare;

    /// <summary>
    /// Plain variants from the same resource folder, used for BackgroundType.Smooth.
    /// </summary>
    [NonSerialized] public Sprite red;
    [NonSerialized] public Sprite green;
    [NonSerialized] public Sprite blue;
    [NonSerialized] public Sprite white;
    [NonSerialized] public Sprite black;
    [NonSerialized] public Sprite tan;
    [NonSerialized] public Sprite yellow;
    [NonSerialized] public Sprite softYellow;

    /// <summary>
    /// Border variants from the same folder, used for BackgroundType.Border and for any other type
    /// value.
    /// </summary>
    [NonSerialized] public Sprite redBorder;
    [NonSerialized] public Sprite greenBorder;
    [NonSerialized] public Sprite blueBorder;
    [NonSerialized] public Sprite whiteBorder;
    [NonSerialized] public Sprite blackBorder;
    [NonSerialized] public Sprite tanBorder;
    [NonSerialized] public Sprite yellowBorder;
    [NonSerialized] public Sprite softYellowBorder;

    /// <summary>
    /// Looked up by name in "Window/border". The outside edge and corner pieces are the bevel
    /// overlays that SetGridFillBackground places around filled cells.
    /// </summary>
    [NonSerialized] public Sprite inside;
    [NonSerialized] public Sprite outside;
    [NonSerialized] public Sprite outsideCrop;
    [NonSerialized] public Sprite outsideBottomRight;
    [NonSerialized] public Sprite outsideBottomLeft;
    [NonSerialized] public Sprite outsideBottom;
    [NonSerialized] public Sprite outsideTopRight;
    [NonSerialized] public Sprite outsideTopLeft;
    [NonSerialized] public Sprite outsideTop;
    [NonSerialized] public Sprite outsideLeft;
    [NonSerialized] public Sprite outsideRight;

    /// <summary>
    /// Loaded through LoadFromAtlas, so a missing name yields unknownSprite rather than null.
    /// </summary>
    [NonSerialized] public Sprite borderOutsideTopRounded;
    [NonSerialized] public Sprite borderOutsideTopRoundedCrop;

    public RectTransform GetTempTransform()
    {
        return tempRoot.rectTransform;
    }

    /// <summary>
    /// Puts the temp root back to a zero-size rect with pivot and anchors at the parent's top-left.
    /// An anchoredPosition of (0,0) then sits on that corner, and rotation and scale are identity.
    /// </summary>
    public void ResetTempTransform()
    {
        tempRoot.rectTransform.sizeDelta = Vector2.zero;
        tempRoot.rectTransform.pivot = new Vector2(0.0f, 1.0f);
        tempRoot.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
        tempRoot.rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
        tempRoot.rectTransform.anchoredPosition = new Vector2(0.0f, 0.0f);
        tempRoot.rectTransform.localRotation = Quaternion.identity;
        tempRoot.rectTransform.localScale = new Vector3(1f, 1f, 1f);
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        // unknownSprite is loaded first so that every later LoadFromAtlas miss has a fallback. If
        // this first lookup fails, it returns the still-null unknownSprite.
        current = this;
        unknownSprite = LoadFromAtlas("Items/itematlas", "unknown");
        windowUICanvas = windowUICanvasObject.GetComponent<Canvas>();
        overlayRoot = TreeNodeRender.InstantiateAsRoot(overlayRootObject.transform);
        tempRoot = TreeNodeRender.InstantiateAsRoot(tempRootObject.transform);
        windowRoot = TreeNodeRender.InstantiateAsRoot(windowRootObject.transform);

        fill = LoadFromAtlas("Window/elements_outer", "background_fill");

        // Dictionary.Add throws on a repeated name, so two sprites with the same name in this
        // folder would abort Awake. GetValueOrDefault leaves a field null when its name is absent.
        var backgroundSprites = Resources.LoadAll<Sprite>("Window/background");
        var backgroundDict = new Dictionary<string, Sprite>();
        Array.ForEach(backgroundSprites, s => backgroundDict.Add(s.name, s));

        redSquare = backgroundDict.GetValueOrDefault("grid_red");
        greenSquare = backgroundDict.GetValueOrDefault("grid_green");
        blueSquare = backgroundDict.GetValueOrDefault("grid_blue");
        whiteSquare = backgroundDict.GetValueOrDefault("grid_white");
        blackSquare = backgroundDict.GetValueOrDefault("grid_black");
        tanSquare = backgroundDict.GetValueOrDefault("grid_tan");
        yellowSquare = backgroundDict.GetValueOrDefault("grid_yellow");
        softYellowSquare = backgroundDict.GetValueOrDefault("grid_soft_yellow");

        red = backgroundDict.GetValueOrDefault("red");
        green = backgroundDict.GetValueOrDefault("green");
        blue = backgroundDict.GetValueOrDefault("blue");
        white = backgroundDict.GetValueOrDefault("white");
        black = backgroundDict.GetValueOrDefault("black");
        tan = backgroundDict.GetValueOrDefault("tan");
        yellow = backgroundDict.GetValueOrDefault("yellow");
        softYellow = backgroundDict.GetValueOrDefault("soft_yellow");

        redBorder = backgroundDict.GetValueOrDefault("border_red");
        greenBorder = backgroundDict.GetValueOrDefault("border_green");
        blueBorder = backgroundDict.GetValueOrDefault("border_blue");
        whiteBorder = backgroundDict.GetValueOrDefault("border_white");
        blackBorder = backgroundDict.GetValueOrDefault("border_black");
        tanBorder = backgroundDict.GetValueOrDefault("border_tan");
        yellowBorder = backgroundDict.GetValueOrDefault("border_yellow");
        softYellowBorder = backgroundDict.GetValueOrDefault("border_soft_yellow");

        // Same name-keyed lookup as above, for the border pieces, with the same throw on duplicate
        // names.
        Sprite[] borderSprites = Resources.LoadAll<Sprite>("Window/border");
        Dictionary<string, Sprite> borderDict = new Dictionary<string, Sprite>();
        Array.ForEach(borderSprites, s => borderDict.Add(s.name, s));

        inside = borderDict.GetValueOrDefault("inside");

        outside = borderDict.GetValueOrDefault("outside");
        outsideCrop = borderDict.GetValueOrDefault("outside_crop");
        outsideBottomRight = borderDict.GetValueOrDefault("outside_bottom_right");
        outsideBottomLeft = borderDict.GetValueOrDefault("outside_bottom_left");
        outsideBottom = borderDict.GetValueOrDefault("outside_bottom");
        outsideTopRight = borderDict.GetValueOrDefault("outside_top_right");
        outsideTopLeft = borderDict.GetValueOrDefault("outside_top_left");
        outsideTop = borderDict.GetValueOrDefault("outside_top");
        outsideLeft = borderDict.GetValueOrDefault("outside_left");
        outsideRight = borderDict.GetValueOrDefault("outside_right");

        borderOutsideTopRounded = LoadFromAtlas("Window/elements_outer", "border_outside_top_rounded");
        borderOutsideTopRoundedCrop = LoadFromAtlas("Window/elements_outer", "border_outside_top_rounded_crop");
    }

    /// <summary>
    /// Returns null for a null path or name without touching the cache. On first use of a path it
    /// loads every sprite there and indexes them by name; a repeated name keeps the last one. An
    /// empty atlas is not cached, so each later call for that path reloads it. Lookups of a missing
    /// name within a cached atlas also return null.
    /// </summary>
    private static Sprite LoadFromAtlasRaw(String atlasPath, String name)
    {
        if (name == null || atlasPath == null)
        {
            return null;
        }

        Dictionary<string, Sprite> spriteMap;
        if (!atlasCache.TryGetValue(atlasPath, out spriteMap))
        {
            Sprite[] atlasSprites = Resources.LoadAll<Sprite>(atlasPath);
            if (atlasSprites.Length < 1)
            {
                return null;
            }

            spriteMap = new Dictionary<string, Sprite>(atlasSprites.Length);
            foreach (Sprite s in atlasSprites)
            {
                spriteMap[s.name] = s;
            }

            atlasCache[atlasPath] = spriteMap;
        }

        return spriteMap.TryGetValue(name, out Sprite value) ? value : null;
    }

    /// <summary>
    /// Same lookup as TryLoadFromAtlas, but a miss logs a warning and returns unknownSprite instead
    /// of null.
    /// </summary>
    public static Sprite LoadFromAtlas(String atlasPath, String name)
    {
        Sprite s = LoadFromAtlasRaw(atlasPath, name);
        if (s == null)
        {
            Debug.LogWarning("Sprite name '" + name + "' in atlas '" + atlasPath + "' was not found. Loading dummy sprite.");
            return unknownSprite;
        }
        return s;
    }

    /// <summary>
    /// Silent variant: callers get null on a miss and must handle it themselves.
    /// </summary>
    public static Sprite TryLoadFromAtlas(String atlasPath, String name)
    {
        return LoadFromAtlasRaw(atlasPath, name);
    }

    /// <summary>
    /// Loads a single sprite by resource path on every call, with no caching, and falls back to
    /// unknownSprite with a warning.
    /// </summary>
    public static Sprite LoadFromFile(String spritePath)
    {
        Sprite s = Resources.Load<Sprite>(spritePath);
        if (s == null)
        {
            Debug.LogWarning("Sprite path '" + spritePath + "' was not found. Loading dummy sprite.");
            return unknownSprite;
        }
        return s;
    }

    /// <summary>
    /// Draws one grid cell at (x, y) from a background image and four bevel overlays. Every node is
    /// hidden first, so only the pieces this call chooses stay visible. The overlays share the
    /// cell's position and are sized to their sprites. A cell where GetLocal is 0 counts as empty;
    /// any other value counts as filled.
    /// </summary>
    public void SetGridFillBackground(GridShape shape, int x, int y, TreeNodeRender background, TreeNodeRender r0, TreeNodeRender r1, TreeNodeRender r2, TreeNodeRender r3, Sprite freeSprite = null, Sprite solidSprite = null, bool bevel = true)
    {
        background.gameObject.SetActive(false);
        r0.gameObject.SetActive(false);
        r1.gameObject.SetActive(false);
        r2.gameObject.SetActive(false);
        r3.gameObject.SetActive(false);

        background.image.enabled = true;
        r0.image.enabled = true;
        r1.image.enabled = true;
        r2.image.enabled = true;
        r3.image.enabled = true;

        // Grid y grows downward while UI y grows upward, hence the negated y. If gridSize were 32,
        // cell (2,3) would land at (64,-96).
        background.rectTransform.anchoredPosition = new Vector2(x * UISettings.current.gridSize, -y * UISettings.current.gridSize);
        r0.rectTransform.anchoredPosition = background.rectTransform.anchoredPosition;
        r1.rectTransform.anchoredPosition = background.rectTransform.anchoredPosition;
        r2.rectTransform.anchoredPosition = background.rectTransform.anchoredPosition;
        r3.rectTransform.anchoredPosition = background.rectTransform.anchoredPosition;

        // Empty cell: only the background is shown, using freeSprite or tanSquare by default, and
        // no bevels are drawn.
        if (shape.GetLocal(x, y) == 0)
        {
            background.image.sprite = freeSprite != null ? freeSprite : tanSquare;
            background.gameObject.SetActive(true);
            background.image.SetNativeSize();
            return;
        }

        // A filled cell without solidSprite keeps its background hidden, so only the bevel edges
        // show.
        if (solidSprite != null)
        {
            background.image.sprite = solidSprite;
            background.gameObject.SetActive(true);
        }
        else
        {
            background.image.sprite = fill;
            background.gameObject.SetActive(false);
        }

        if (!bevel)
        {
            background.image.SetNativeSize();
            return;
        }

        // the last tile (4) is skipped because it is covered by the right, top, and top-right bevels
        if (shape.GetLocal(x + 1, y) == 0)
        { // right
            r0.image.sprite = outsideRight;
            r0.gameObject.SetActive(true);
        }
        else if (shape.GetLocal(x + 1, y - 1) == 0)
        { // top right
            r0.image.sprite = outsideTopRight;
            r0.gameObject.SetActive(true);
        }

        if (shape.GetLocal(x - 1, y) == 0)
        { // left
            r1.image.sprite = outsideLeft;
            r1.gameObject.SetActive(true);
        }
        else if (shape.GetLocal(x - 1, y + 1) == 0)
        { // bottom left
            r1.image.sprite = outsideBottomLeft;
            r1.gameObject.SetActive(true);
        }

        if (shape.GetLocal(x, y + 1) == 0)
        { // bottom
            r2.image.sprite = outsideBottom;
            r2.gameObject.SetActive(true);
        }
        else if (shape.GetLocal(x + 1, y + 1) == 0)
        { // bottom right
            r2.image.sprite = outsideBottomRight;
            r2.gameObject.SetActive(true);
        }

        if (shape.GetLocal(x, y - 1) == 0)
        { // top
            r3.image.sprite = outsideTop;
            r3.gameObject.SetActive(true);
        }
        else if (shape.GetLocal(x - 1, y - 1) == 0)
        { // top left
            r3.image.sprite = outsideTopLeft;
            r3.gameObject.SetActive(true);
        }

        // Sizes are set after the sprites are chosen, so each image takes its new sprite's native
        // pixel size.
        background.image.SetNativeSize();
        r0.image.SetNativeSize();
        r1.image.SetNativeSize();
        r2.image.SetNativeSize();
        r3.image.SetNativeSize();
    }

    /// <summary>
    /// Raycasts all UI at a screen point and walks the hits in the order RaycastAll sorts them,
    /// nearest first. The first hit carrying a TreeNodeRender other than ignore decides the result
    /// through its FindParentElement&lt;T&gt;. Hits without that component are skipped, and default
    /// is returned if none match.
    /// </summary>
    public static T RaycastFindParentElement<T>(Vector2 screenPosition, TreeNodeRender ignore = null)
    {
        PointerEventData pointerEventData = new(EventSystem.current);
        pointerEventData.position = screenPosition;

        List<RaycastResult> results = new();

        EventSystem.current.RaycastAll(pointerEventData, results);

        foreach (RaycastResult result in results)
        {
            TreeNodeRender nodeRender = result.gameObject.GetComponent<TreeNodeRender>();
            if (nodeRender != null && nodeRender != ignore)
            {
                return nodeRender.FindParentElement<T>();
            }
        }
        return default;
    }

    /// <summary>
    /// Uses the same hit selection as RaycastFindParentElement but the untyped FindParentElement.
    /// If that hit's element is not a T, it returns default at once rather than trying deeper hits.
    /// </summary>
    public static T RaycastElement<T>(Vector2 screenPosition, TreeNodeRender ignore = null)
    {
        PointerEventData pointerEventData = new(EventSystem.current);
        pointerEventData.position = screenPosition;

        List<RaycastResult> results = new();

        EventSystem.current.RaycastAll(pointerEventData, results);

        foreach (RaycastResult result in results)
        {
            TreeNodeRender nodeRender = result.gameObject.GetComponent<TreeNodeRender>();
            if (nodeRender != null && nodeRender != ignore)
            {
                return nodeRender.FindParentElement() is T ? (T)(object)nodeRender.FindParentElement() : default;
            }
        }
        return default;
    }

    public enum ColorPalette
    {
        /// <summary>
        /// Value -1 lets ApplyRichTextColorTag return the text untouched. It is filtered out of
        /// color32Palette.
        /// </summary>
        None = -1, // only used by functions, not a real color

        White = 0xC4C4B0,
        VeryLightGray = 0xA8BECF,
        LightGray = 0x8397BB,
        Gray = 0x88948A,
        DarkGray = 0x4F5390,
        VeryDarkGray = 0x413D78,
        Black = 0x230F47,

        LightPurple = 0xB082A5,
        Purple = 0x9D5C9D,
        DarkPurple = 0x80497B,

        VeryLightRed = 0xC3A9AE,
        LightRed = 0xC07D7D,
        Red = 0xBE514C,
        DarkRed = 0x904453,
        VeryDarkRed = 0x63375A,

        LightOrange = 0xB8855A,
        Orange = 0xAD6107,
        DarkOrange = 0x884C31,

        LightYellow = 0x93964A,
        Yellow = 0x877400,
        DarkYellow = 0x635D21,

        VeryLightGreen = 0xA0B994,
        LightGreen = 0x7A9D4A,
        Green = 0x548100,
        DarkGreen = 0x4A6421,
        VeryDarkGreen = 0x404741,

        LightTurquoise = 0x42A28B,
        Turquoise = 0x008952,
        DarkTurquoise = 0x126961,

        VeryLightCyan = 0x84BCC4,
        LightCyan = 0x42A2AA,
        Cyan = 0x008990,
        DarkCyan = 0x126980,
        VeryDarkCyan = 0x244970,

        LightBlue = 0x429CBD,
        Blue = 0x007CB7,
        DarkBlue = 0x126293,

        EGreen = 0x84BA51,
        ERed = 0x9B4A3D,

        LimeGreen = 0x8DB600,
        SoftGreen = 0x86A383,
        Teal = 0x1F7A7A,
        Rust = 0xA04A20,
        HUERed = 0xD04848,
        HUEBlueDark = 0x2A4A8A,

        Pastel = 0x606060 // OR it onto a color to lighten every channel, e.g. Green | Pastel
    }

    public enum BackgroundColor
    {
        None = -1,
        Red = 0,
        Green = 1,
        Blue = 2,
        White = 3,
        Black = 4,
        Tan = 5,
        Yellow = 6,
        SoftYellow = 7,
    }

    // Types of background themes
    public enum BackgroundType
    {
        Grid,   // Grid based background with bevel
        Smooth,
        Border,
    }

    /// <summary>
    /// Fixed text colours given as RGBA bytes.
    /// </summary>
    [NonSerialized] public Color textColorWhite = new Color32(0xa8, 0xbe, 0xcf, 0xff);
    [NonSerialized] public Color textColorRed = new Color32(0xD5, 0xD2, 0xB8, 0xff);
    [NonSerialized] public Color textColorDarkRed = new Color32(0x63, 0x37, 0x5A, 0xff);
    /// <summary>
    /// Enum.GetValues returns the members sorted by value, not in declaration order, so the list
    /// follows numeric order. It includes Pastel.
    /// </summary>
    public List<Color32> color32Palette = Enum.GetValues(typeof(ColorPalette)).Cast<ColorPalette>().Where(c => c != ColorPalette.None).Select(c => GetColorFromPalette(c)).ToList();

    /// <summary>
    /// Formats the enum value as '#' plus six lowercase hex digits, zero-padded. Blue (0x007CB7)
    /// gives "#007cb7".
    /// </summary>
    public static string GetStringFromColorPalette(ColorPalette color)
    {
        int hexCode = (int)color;
        String hexCodeString = String.Format("#{0:x6}", hexCode);
        return hexCodeString;
    }

    /// <summary>
    /// Splits the 24-bit value into bytes, with bits 16-23 for red, 8-15 for green and 0-7 for
    /// blue. Alpha is always opaque. Blue (0x007CB7) gives r=0x00, g=0x7C, b=0xB7.
    /// </summary>
    public static Color32 GetColorFromPalette(ColorPalette color)
    {
        ColorPalette col = color;
        byte r = (byte)(((int)col >> 16) & 0xff);
        byte g = (byte)(((int)col >> 8) & 0xff);
        byte b = (byte)(((int)col >> 0) & 0xff);
        return new Color32(r, g, b, 255);
    }

    // methods that convert words into differently colored words.

    private static string InsertColorTag(String text, String hexColor)
    {
        // hexColor must come without a leading '#', because the tag adds one.
        return "<color=#" + hexColor + ">" + text + "</color>";
    }

    /// <summary>
    /// Red gives "&lt;color=#be514c&gt;" + text + "&lt;/color&gt;". Formatting with x6 keeps
    /// leading zeros, so Blue becomes "007cb7".
    /// </summary>
    public static String ApplyRichTextColorTag(String text, ColorPalette color)
    {
        if (color != ColorPalette.None)
        {
            return InsertColorTag(text, ((int)color).ToString("x6"));
        }
        return text;
    }

    /// <summary>
    /// Picks the sprite for a colour from the Grid, Smooth or Border set and enables the image. Any
    /// BackgroundType other than Grid or Smooth uses the border sprite. None, or any unlisted
    /// colour value, only disables the image and leaves its previous sprite assigned.
    /// </summary>
    public void SetHighlightColor(Image image, BackgroundColor color, BackgroundType type)
    {
        switch (color)
        {
            case BackgroundColor.Red:
                image.sprite = type switch
                {
                    BackgroundType.Grid => redSquare,
                    BackgroundType.Smooth => red,
                    _ => redBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.Green:
                image.sprite = type switch
                {
                    BackgroundType.Grid => greenSquare,
                    BackgroundType.Smooth => green,
                    _ => greenBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.Blue:
                image.sprite = type switch
                {
                    BackgroundType.Grid => blueSquare,
                    BackgroundType.Smooth => blue,
                    _ => blueBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.White:
                image.sprite = type switch
                {
                    BackgroundType.Grid => whiteSquare,
                    BackgroundType.Smooth => white,
                    _ => whiteBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.Black:
                image.sprite = type switch
                {
                    BackgroundType.Grid => blackSquare,
                    BackgroundType.Smooth => black,
                    _ => blackBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.Tan:
                image.sprite = type switch
                {
                    BackgroundType.Grid => tanSquare,
                    BackgroundType.Smooth => tan,
                    _ => tanBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.Yellow:
                image.sprite = type switch
                {
                    BackgroundType.Grid => yellowSquare,
                    BackgroundType.Smooth => yellow,
                    _ => yellowBorder,
                };
                image.enabled = true;
                return;

            case BackgroundColor.SoftYellow:
                image.sprite = type switch
                {
                    BackgroundType.Grid => softYellowSquare,
                    BackgroundType.Smooth => softYellow,
                    _ => softYellowBorder,
                };
                image.enabled = true;
                return;

            default:
                image.enabled = false;
                return;
        }
    }
}
