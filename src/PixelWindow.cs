/*
 * Builds and manages a draggable, closable pixel-art window that hosts one child element. It is
 * drawn either with classic bevel chrome or with Machinery nine-slice chrome, chosen once at
 * construction. Size is negotiated in Validate: the window offers the child its own size minus
 * padding, then adopts the size the child actually took plus padding, and places its chrome around
 * that. Show, Hide, ToFront and Destroy keep the window registered with WindowsHandler,
 * UIFamilyLayer and the graph root list, and stamp a focus counter shared by all windows. Movable
 * windows are reparented under the letterbox dock while it exists, and static state tracks them so
 * they can be re-clamped or sent back to their old parent when the layout changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QFSW.QC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Febucci.UI;

/// <summary>
/// Acts as a graph storage node whose parents are GameItem owners and whose children are whatever
/// storage is collected from its child element.
/// </summary>
public class PixelWindow : PixelElement, GraphNodeWindow, GraphNodeStorage, MachineryStorageOwner
{
    /// <summary>
    /// Fixed at construction; gates dragging, the close button, background raycasts, docking, front
    /// and back ordering, and resizing.
    /// </summary>
    public readonly bool canMove;
    // Machinery renders its chrome into nine-slices; Classic renders the pixel bevel chrome.
    public readonly WindowStyle style;
    // Machinery chrome: header, rule, plate and intake.
    private readonly TreeNodeRender machineryHeader;
    private readonly TreeNodeRender machineryRule;
    private readonly TreeNodeRender machineryRuleBacking;
    private readonly TreeNodeRender machineryPlate;
    private readonly TreeNodeRender machineryIntake;
    /// <summary>
    /// Extra header buttons, laid out right to left beside the close button; only the Machinery
    /// layout positions them.
    /// </summary>
    private readonly List<MachineryButton> headerButtons = new List<MachineryButton> { };
    /// <summary>
    /// Drag surface: its event handlers move the window, and in Machinery style it stays as an
    /// invisible raycast target.
    /// </summary>
    private readonly TreeNodeRender background;
    /// <summary>
    /// Its sizeDelta serves as the window's on-screen footprint for FixBounds, BoundsMax, Center
    /// and FixTooltipBounds, so it is sized in both layouts even when hidden.
    /// </summary>
    private readonly TreeNodeRender outsideBorder;
    private readonly TreeNodeRender topDragBorder;
    private readonly TreeNodeRender topCloseButton;
    private readonly TreeNodeRender topTitleBackground;
    private readonly TreeNodeRender bottomResizeButton;
    private readonly TreeNodeRender titleText;
    /// <summary>
    /// Lets a non-movable background catch pointer events; it is read on each Validate, so a change
    /// takes effect at the next Validate.
    /// </summary>
    public bool forceRaycast = false;
    /// <summary>
    /// Set by HideBorder; Validate applies it last so a relayout does not bring the border back.
    /// </summary>
    bool hideBorder = false;
    /// <summary>
    /// Parent the window had before docking, restored when the dock canvas goes away.
    /// </summary>
    Transform preDockParent;
    /// <summary>
    /// Shared by all windows, so the letterbox layout handler is subscribed only once, by the first
    /// movable window that tries to dock.
    /// </summary>
    static bool dockLayoutHooked = false;
    /// <summary>
    /// Every window currently reparented under the dock root; destroyed windows are pruned from it
    /// before each use.
    /// </summary>
    static readonly List<PixelWindow> dockedFloating = new List<PixelWindow>();

    /// <summary>
    /// Storage linked by the last RelinkStorage call, kept so the next relink can compare old
    /// against new.
    /// </summary>
    List<GraphNodeStorage> linkedContainerStorage = new List<GraphNodeStorage> { };

    /// <summary>
    /// Returns a fresh copy each time, so callers cannot change parentItems through it.
    /// </summary>
    public List<GraphNodeStorage> parents => new List<GraphNodeStorage>(parentItems);
    /// <summary>
    /// Rebuilt from the child element on each access, as is child below, which is just the first
    /// entry or null.
    /// </summary>
    public List<GraphNodeStorage> children => ChildStorage();
    public List<GameItem> parentItems { get; private set; }
    public GraphNodeStorage child
    {
        get
        {
            var list = ChildStorage();
            return list.Count > 0 ? list[0] : null;
        }
    }
    /// <summary>
    /// Only Classic windows that can move and whose child allows resizing show the resize grip.
    /// </summary>
    public bool canResize => childElement == null
        ? false
        : childElement.canResize && canMove && style == WindowStyle.Classic;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }
    public PixelElement childElement { get; private set; }
    public int titleHeight { get; private set; }
    public int xPadding { get; set; }
    public int yPadding { get; set; }
    public bool hasTitle => titleString != null && titleString.Count() > 0;
    public string titleString { get; private set; }
    /// <summary>
    /// 0 draws opaque chrome; exactly 1 hides border, background and drag strip; values in between
    /// set their alpha to 1 - transparency.
    /// </summary>
    public float transparency { get; private set; }
    /// <summary>
    /// While set, both Show overloads return without showing anything.
    /// </summary>
    public bool isLocked = false;
    public bool isImportant { get; set; }
    /// <summary>
    /// A non-null closeCallback is enough to make the close button visible on a fixed window.
    /// </summary>
    public Action closeCallback { get; set; }
    public Action openCallback { get; set; }

    /// <summary>
    /// Defaults chain down: 100 by 100 pixels, then 2 pixels of padding on each axis.
    /// </summary>
    public PixelWindow(bool canMove = false, string title = null, WindowStyle style = WindowStyle.Classic) : this(100, 100, canMove, title, style)
    {
    }
    public PixelWindow(int width, int height, bool canMove, string title = null, WindowStyle style = WindowStyle.Classic) : this(width, height, canMove, 2, 2, title, style)
    {
    }

    /// <summary>
    /// Builds every chrome piece for both styles up front, and the style decides which pieces are
    /// shown. titleHeight must be known and InitMachineryChrome must zero the padding before
    /// ResizePixels runs the first layout. The window ends hidden.
    /// </summary>
    public PixelWindow(int width, int height, bool canMove, int xPadding, int yPadding, string title = null, WindowStyle style = WindowStyle.Classic)
    {
        this.style = style;
        // Starts as a graph root; AddParent removes it once a GameItem owns it.
        GraphHandler.windowGraphNodeRoots.Add(this);
        this.xPadding = xPadding;
        this.yPadding = yPadding;
        transparency = 0f;
        this.canMove = canMove;
        parentItems = new List<GameItem>();

        handler = TreeNodeRender.Instantiate(this, title == null ? null : "Window (" + title + ")");
        background = TreeNodeRender.Instantiate().SetParent(handler);
        machineryPlate = TreeNodeRender.Instantiate().SetParent(handler);
        machineryIntake = TreeNodeRender.Instantiate().SetParent(handler);
        machineryHeader = TreeNodeRender.Instantiate().SetParent(handler);
        machineryRuleBacking = TreeNodeRender.Instantiate().SetParent(handler);
        machineryRule = TreeNodeRender.Instantiate().SetParent(handler);
        // Machinery pieces stay off unless InitMachineryChrome and MachineryValidate turn them on.
        machineryPlate.image.enabled = false;
        machineryIntake.image.enabled = false;
        machineryHeader.image.enabled = false;
        machineryRuleBacking.image.enabled = false;
        machineryRule.image.enabled = false;
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        topTitleBackground = TreeNodeRender.Instantiate().SetParent(handler);
        titleText = TreeNodeRender.InstantiateText().SetParent(handler);
        outsideBorder = TreeNodeRender.Instantiate().SetParent(handler);
        topDragBorder = TreeNodeRender.Instantiate().SetParent(handler);
        bottomResizeButton = TreeNodeRender.Instantiate().SetParent(handler);
        topCloseButton = TreeNodeRender.Instantiate().SetParent(handler);
        // Only these three pieces receive pointer handlers.
        bottomResizeButton.InitEventHandler();
        topCloseButton.InitEventHandler();
        background.InitEventHandler();


        titleString = title;
        titleText.text.text = titleString ?? "";
        titleText.text.color = RenderHandler.current.textColorRed;
        titleText.text.fontStyle = FontStyles.Bold;
        titleText.text.SetNativeSize();
        titleText.text.enabled = hasTitle;

        topTitleBackground.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "text_background");
        topTitleBackground.image.SetNativeSize();

        outsideBorder.image.sprite = RenderHandler.current.outside;
        outsideBorder.image.SetNativeSize();
        // Only the frame is drawn, so the child inside shows through.
        outsideBorder.image.fillCenter = false;
        topDragBorder.image.sprite = RenderHandler.current.borderOutsideTopRounded;
        topDragBorder.image.SetNativeSize();

        background.image.sprite = RenderHandler.current.fill;
        background.image.SetNativeSize();
        // forceRaycast is still false here, so this equals canMove until a later Validate.
        background.image.raycastTarget = canMove || forceRaycast;

        // Fixed windows go behind their siblings; movable ones are raised on show and on click.
        if (!canMove)
        {
            ToBack(false);
        }

        // Shared by the drag closures: the window position and the pointer at drag start, both in
        // parent space.
        Vector2 savedOrigin = default, savedPointer = default;
        background.eventHandler.mouseBeginDragFunc.Add(r =>
        {
            savedOrigin = rectTransform.anchoredPosition;
            savedPointer = rectTransform.parent.InverseTransformPoint(r.position);
            ToFront(false);
            return true;
        });
        background.eventHandler.mouseDragFunc.Add(r =>
        {
            var mousePosition = (Vector2)rectTransform.parent.InverseTransformPoint(r.position);
            // Moves by the pointer's travel since drag start, e.g. origin (40,-30) with the
            // pointer going from (100,-50) to (130,-45) gives (70,-25), before FixBounds clamps
            // it.
            rectTransform.anchoredPosition = savedOrigin + (mousePosition - savedPointer);
            FixBounds();
            // Mousedown can fire before the localPosition is fixed, so this will often need to be redone, on drag.
            ToFront(false);
            // Rounds the world position to whole units so the pixel art stays on the grid.
            rectTransform.position = new Vector3(Mathf.RoundToInt(rectTransform.position.x), Mathf.RoundToInt(rectTransform.position.y), rectTransform.position.z);
            return true;
        });
        background.eventHandler.mouseEndDragFunc.Add(r => { ToFront(false); return true; });
        background.eventHandler.mouseDownFunc.Add(r => { ToFront(false); return true; });



        var xButtonSprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_top_button_x");
        var xButtonFlatSprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_top_button_x_select");
        var xButtonInvertedSprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_top_button_x_inverted");
        // The title strip height comes from the close button sprite; Validate and TopPadding add
        // it to the classic top padding.
        titleHeight = (int)xButtonSprite.rect.height;

        // Pressed state shared by the close button handlers, so re-entering while the button is
        // held shows the inverted sprite.
        var isButtonPressed = false;
        topCloseButton.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_top_button_x");
        topCloseButton.image.SetNativeSize();
        topCloseButton.eventHandler.mouseDownFunc.Add(r => { topCloseButton.image.sprite = xButtonInvertedSprite; isButtonPressed = true; ToFront(false); return true; });
        topCloseButton.eventHandler.mouseEnterFunc.Add(r => { topCloseButton.image.sprite = isButtonPressed ? xButtonInvertedSprite : xButtonFlatSprite; return true; });
        topCloseButton.eventHandler.mouseExitFunc.Add(r => { topCloseButton.image.sprite = xButtonSprite; return true; });
        topCloseButton.eventHandler.mouseUpFunc.Add(r => { topCloseButton.image.sprite = xButtonSprite; isButtonPressed = false; return true; });
        topCloseButton.eventHandler.mouseClickFunc.Add(r =>
        {
            // Runs closeCallback before hiding, then plays the first owner item's close sound if
            // the window has an owner.
            closeCallback?.Invoke();
            Hide();

            if (parentItems.Any())
            {
                AudioManager.Instance.TryPlayOne(parentItems.First().soundContainerClose, parentItems.First().soundContainerOpen);
            }

            return true;
        });


        var resizeButtonSprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_bottom_resizable_button");
        var resizeButtonDownSprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_bottom_resizable_button_down");
        bottomResizeButton.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_bottom_resizable_button");
        bottomResizeButton.image.SetNativeSize();
        bottomResizeButton.eventHandler.mouseEnterFunc.Add(r => { bottomResizeButton.image.sprite = resizeButtonDownSprite; return true; });
        bottomResizeButton.eventHandler.mouseExitFunc.Add(r => { bottomResizeButton.image.sprite = resizeButtonSprite; return true; });
        // The resize follows the pointer, clamped to the canvas pixel rect, converted into the
        // window's local space and corrected by the grip's rect centre; y is negated because
        // height grows downward from the top edge.
        bottomResizeButton.eventHandler.mouseDragFunc.Add(r =>
        {
            bottomResizeButton.image.sprite = resizeButtonDownSprite;

            var mousePosition = r.position;
            var screenMax = RenderHandler.current.windowUICanvas.pixelRect.max;

            var offset = bottomResizeButton.rectTransform.rect.center;
            var childPosition = rectTransform.parent.TransformPoint(offset);
            mousePosition.x = Mathf.Clamp(mousePosition.x, 0, screenMax.x - childPosition.x);
            mousePosition.y = Mathf.Clamp(mousePosition.y, screenMax.y - childPosition.y, screenMax.y);

            var fixedPosition = (Vector2)rectTransform.InverseTransformPoint(mousePosition);

            ResizePixels((int)(fixedPosition.x + offset.x), (int)(-fixedPosition.y - offset.y));
            ToFront(false);
            return true;
        });
        bottomResizeButton.eventHandler.mouseEndDragFunc.Add(r => { bottomResizeButton.image.sprite = resizeButtonSprite; return true; });

        topDragBorder.image.enabled = true;
        outsideBorder.image.enabled = true;
        background.image.enabled = true;
        topCloseButton.image.enabled = true;
        bottomResizeButton.image.enabled = true;
        topTitleBackground.image.enabled = true;

        // Machinery chrome paints into nine-slices; the classic chrome above stays untouched.
        if (style == WindowStyle.Machinery)
        {
            // Must run before ResizePixels because it zeroes the padding the first layout reads.
            InitMachineryChrome();
        }

        // First layout; Validate may replace this width and height with the child's size plus
        // padding.
        ResizePixels(width, height);
        Validate();

        // Windows start hidden; Show makes them visible.
        Hide();
    }

    public PixelWindow SetTitle(string title)
    {
        // Machinery windows draw their full title verbatim: no truncation, no close-button gap.
        if (style == WindowStyle.Machinery)
        {
            titleString = title;
            titleText.text.text = title ?? "";
            Validate();
            return this;
        }

        // Lays out first so widthPixels is current, then fits the title, in whole font-width
        // characters, into the strip left of the close button.
        Validate();
        // e.g. widthPixels 100, xPadding 2, a 12-wide close button and fontWidth 6 give (100 - 2 -
        // 12 - 4) / 6 = 13 characters.
        var width = (int)((this.widthPixels - xPadding - topCloseButton.rectTransform.sizeDelta.x - xPadding - xPadding - 0f) / UISettings.current.fontWidth);
        // With room for fewer than 4 characters the title is dropped entirely.
        if (width < 4)
        {
            title = "";
            width = 4;
        }
        // A 20-character title with room for 13 becomes its first 10 characters plus "...".
        if (title != null && title.Length > width) title = title.Substring(0, width - 3) + "...";
        titleString = title;
        if (title != null)
        {
            // Gives the text box a provisional width, which Validate falls back to when the
            // preferred width is 1 or less.
            titleText.rectTransform.sizeDelta = new Vector2(UISettings.current.fontWidth * title.Length, titleText.rectTransform.sizeDelta.y);
        }

        // This Validate writes titleString into the text and sizes the title background, when the
        // drag strip is shown.
        Validate();

        return this;
    }
    public PixelWindow SetTransparency(float transparency)
    {
        // Any value above 0 swaps in the cropped border sprites; 0 or below restores the full
        // ones.
        this.transparency = transparency;
        if (transparency > 0f)
        {
            outsideBorder.image.sprite = RenderHandler.current.outsideCrop;
            topDragBorder.image.sprite = RenderHandler.current.borderOutsideTopRoundedCrop;
        }
        else
        {
            outsideBorder.image.sprite = RenderHandler.current.outside;
            topDragBorder.image.sprite = RenderHandler.current.borderOutsideTopRounded;
        }
        Validate();
        return this;
    }
    // Recomputes content size and chrome geometry.
    public void Validate()
    {
        if (style == WindowStyle.Machinery)
        {
            MachineryValidate();
            return;
        }

        // Classic padding: each side gets xPadding, and the top adds a title strip (titleHeight +
        // yPadding) when the window moves or has a title, e.g. yPadding 2 and titleHeight 10 give
        // 14 on top and 16 in total.
        var xPaddingTotal = xPadding + xPadding;
        var yPaddingTop = yPadding + (canMove || hasTitle ? titleHeight + yPadding : 0);
        var yPaddingTotal = yPaddingTop + yPadding;

        // The child is offered the inner size but may settle on its own, and the window then wraps
        // what it took, e.g. width 100 offers 96, and a child settling on 90 makes the window 94.
        childElement?.ResizePixels(widthPixels - xPaddingTotal, heightPixels - yPaddingTotal);
        childElement?.Validate();
        widthPixels = xPaddingTotal + (childElement?.widthPixels ?? 0);
        heightPixels = yPaddingTotal + (childElement?.heightPixels ?? 0);



        // A close callback alone shows the close button and the drag strip on a fixed window.
        var hasCloseButton = closeCallback != null;
        topCloseButton.image.enabled = canMove || hasCloseButton;
        background.image.raycastTarget = canMove || forceRaycast;
        topDragBorder.image.enabled = canMove || hasTitle || hasCloseButton;

        bottomResizeButton.image.enabled = canResize;

        // Only exactly 1 hides the chrome; in the other branch the drag strip keeps the enabled
        // state set above and only gets the alpha.
        if (transparency == 1f)
        {
            outsideBorder.image.enabled = false;
            background.image.enabled = false;
            topDragBorder.image.enabled = false;
        }
        else
        {
            outsideBorder.image.enabled = true;
            background.image.enabled = true;
            outsideBorder.image.color = new Color(1f, 1f, 1f, 1f - transparency);
            background.image.color = new Color(1f, 1f, 1f, 1f - transparency);
            topDragBorder.image.color = new Color(1f, 1f, 1f, 1f - transparency);
        }

        topTitleBackground.image.enabled = hasTitle;
        titleText.text.enabled = hasTitle;

        if (topDragBorder.image.enabled)
        {
            // The body starts 2px lower so it meets the drag strip above it.
            outsideBorder.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels - 2);
            outsideBorder.rectTransform.anchoredPosition = new Vector2(0, -2);
            background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels - 2);
            background.rectTransform.anchoredPosition = new Vector2(0, -2);
            // Extends the hit area 2 pixels upward again, over the strip, so clicks there still
            // start a drag.
            background.image.raycastPadding = new Vector4(0, 0, 0, -2);

            titleText.text.text = titleString;
            // At a canvas scale of exactly 1 the title uses normal weight; at any other scale it
            // is bold.
            var visual = RenderHandler.current.windowUICanvas.scaleFactor == 1f;
            if (visual)
            {
                titleText.text.fontStyle = FontStyles.Normal;
            }
            else
            {
                titleText.text.fontStyle = FontStyles.Bold;
            }
            titleText.text.verticalAlignment = VerticalAlignmentOptions.Middle;
            titleText.text.enableWordWrapping = false;
            var titleWidth = LayoutUtility.GetPreferredWidth(titleText.text.rectTransform);
            // Falls back to the width SetTitle set when the preferred width is 1 or less.
            if (titleWidth <= 1) titleWidth = titleText.rectTransform.sizeDelta.x;
            titleText.rectTransform.sizeDelta = new Vector2(titleWidth, 20);

            // An indent of xPadding + 4 puts the text inside the title background.
            titleText.rectTransform.anchoredPosition = new Vector2(xPadding + 2 + 2, 0);
        }
        else
        {
            outsideBorder.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
            outsideBorder.rectTransform.anchoredPosition = new Vector2(0, 0);
            background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
            background.rectTransform.anchoredPosition = new Vector2(0, 0);
            background.image.raycastPadding = new Vector4(0, 0, 0, 0);
        }

        topDragBorder.rectTransform.sizeDelta = new Vector2(widthPixels, topDragBorder.rectTransform.sizeDelta.y);

        // The close button sits at the top right inside the padding; negative y runs downward from
        // the top edge.
        topCloseButton.rectTransform.anchoredPosition = new Vector2(widthPixels - topCloseButton.rectTransform.sizeDelta.x - xPadding, -yPadding);

        topTitleBackground.rectTransform.anchoredPosition = new Vector2(xPadding - 1, -yPadding + 1);
        // The title background wraps the text plus 11 pixels and is 2 pixels taller than the title
        // strip.
        topTitleBackground.rectTransform.sizeDelta = new Vector2(titleText.rectTransform.sizeDelta.x + 7 + 4, titleHeight + 2);

        // Places the grip in the bottom-right corner, offset by its own size.
        bottomResizeButton.rectTransform.anchoredPosition = new Vector2(widthPixels - bottomResizeButton.rectTransform.sizeDelta.x, -heightPixels + bottomResizeButton.rectTransform.sizeDelta.y);

        // Child content starts below the top padding.
        inner.rectTransform.anchoredPosition = new Vector2(xPadding, -yPaddingTop);

        // Applied last so no branch above can show the border again.
        if (hideBorder)
        {
            outsideBorder.image.enabled = false;
            background.image.enabled = false;
        }
    }
    public void ResizePixels(int width, int height)
    {
        // Negative sizes become 0; the size is only a proposal, as Validate recomputes both from
        // the child.
        if (width <= 0) width = 0;
        if (height <= 0) height = 0;
        widthPixels = width;
        heightPixels = height;

        Validate();
    }
    // Bounds come from the root canvas the window lives in, or the window UI canvas otherwise.
    Canvas GetBoundsCanvas()
    {
        // Includes inactive parents, so a hidden window still finds its canvas.
        var host = handler != null
            ? handler.GetComponentInParent<Canvas>(true)
            : null;
        if (host != null)
        {
            return host.rootCanvas;
        }
        return RenderHandler.current.windowUICanvas;
    }

    // Floating windows are parented under the letterbox dock canvas, mirroring the window UI
    // canvas's scale factor before the reparent.
    void EnsureFloatingDock()
    {
        // Only movable windows dock; fixed ones stay where they were created.
        if (!canMove) return;
        if (!dockLayoutHooked)
        {
            dockLayoutHooked = true;
            LetterboxManager.LayoutChanged += OnLetterboxLayoutChanged;
        }
        var dock = LetterboxManager.DockCanvas;
        var root = LetterboxManager.DockRoot;
        // With no dock canvas or root there is nothing to do. Already-docked windows return early,
        // so preDockParent keeps the first parent and the list gets no duplicates.
        if (dock == null || root == null || handler == null) return;
        if (rectTransform.parent == root) return;
        dock.scaleFactor = RenderHandler.current.windowUICanvas.scaleFactor;
        preDockParent = rectTransform.parent;
        // With worldPositionStays false the window keeps its local position and size under the
        // dock root.
        rectTransform.SetParent(root, false);
        dockedFloating.Add(this);
    }

    /// <summary>
    /// Returns zero unless docked; otherwise converts the game area's left edge and the gap between
    /// its far edge and the screen height into dock units, e.g. scale 2, GameAreaX 160,
    /// Screen.height 1080, GameAreaY 40 and GameAreaHeight 1000 give (80, -20).
    /// </summary>
    Vector2 DockAnchorOffset()
    {
        var dock = LetterboxManager.DockCanvas;
        var root = LetterboxManager.DockRoot;
        if (dock == null || root == null || handler == null || rectTransform.parent != root) return Vector2.zero;
        // A scale of 0 or below is treated as 1 so it is never divided by.
        var scale = dock.scaleFactor > 0f ? dock.scaleFactor : 1f;
        float bottomPad = Screen.height - (LetterboxManager.GameAreaY + LetterboxManager.GameAreaHeight);
        return new Vector2(LetterboxManager.GameAreaX / scale, -(bottomPad / scale));
    }

    /// <summary>
    /// Drops destroyed windows, resyncs the dock scale with the window UI canvas, and clamps each
    /// docked window into its bounds again.
    /// </summary>
    public static void ReclampDockedWindows()
    {
        dockedFloating.RemoveAll(w => w == null || w.handler == null);
        var dock = LetterboxManager.DockCanvas;
        if (dock == null) return;
        dock.scaleFactor = RenderHandler.current.windowUICanvas.scaleFactor;
        foreach (var window in dockedFloating) window.FixBounds();
    }

    static void OnLetterboxLayoutChanged()
    {
        dockedFloating.RemoveAll(w => w == null || w.handler == null);
        // While a dock canvas still exists, docked windows stay where they are.
        if (LetterboxManager.DockCanvas != null) return;
        // Un-dock: floating windows return to their previous parent.
        foreach (var window in dockedFloating)
        {
            // Windows with no recorded parent are skipped but still leave the list when it is
            // cleared.
            if (window.preDockParent == null) continue;
            window.rectTransform.SetParent(window.preDockParent, false);
            window.FixBounds();
        }
        dockedFloating.Clear();
    }

    /// <summary>
    /// Uses the host canvas's bottom-right corner, in parent space with y negated, as the available
    /// width and height. It caps the stored size to that without a relayout, then clamps the
    /// position so the outside border stays inside.
    /// </summary>
    public void FixBounds()
    {
        var host = GetBoundsCanvas();
        Vector2 max = host.pixelRect.max;
        max.y = host.pixelRect.min.y;
        var screenMax = (Vector2)rectTransform.parent.InverseTransformPoint(max);
        screenMax.y = -screenMax.y;
        var divisions = outsideBorder.rectTransform.sizeDelta;

        if (heightPixels > screenMax.y) heightPixels = (int)screenMax.y;
        if (widthPixels > screenMax.x) widthPixels = (int)screenMax.x;

        var position = rectTransform.anchoredPosition;
        // e.g. bounds (640, 360) and a border of (200, 100) allow x from 0 to 440 and y from -260
        // to 0.
        position.x = Mathf.Clamp(position.x, 0, screenMax.x - divisions.x);
        position.y = -Mathf.Clamp(-position.y, 0, screenMax.y - divisions.y);
        rectTransform.anchoredPosition = position;
    }

    // Clamps a position to the same bounds as FixBounds, keeping the border on the host canvas.
    public int XClamp(int x)
    {
        return (int)Mathf.Clamp(x, 0, BoundsMax().x);
    }

    public int YClamp(int y)
    {
        return -(int)Mathf.Clamp(-y, 0, BoundsMax().y);
    }

    /// <summary>
    /// The largest position that keeps the border on the canvas, computed as in FixBounds.
    /// </summary>
    Vector2 BoundsMax()
    {
        var host = GetBoundsCanvas();
        Vector2 max = host.pixelRect.max;
        max.y = host.pixelRect.min.y;
        var screenMax = (Vector2)rectTransform.parent.InverseTransformPoint(max);
        screenMax.y = -screenMax.y;
        return screenMax - outsideBorder.rectTransform.sizeDelta;
    }

    // The window takes the size its child takes plus the padding Validate puts around it.
    public int WidthPixelsClamp(int width)
    {
        int padding = 2 * LeftPadding();
        // With no child, only the padding is returned.
        return padding + (childElement?.WidthPixelsClamp(width - padding) ?? 0);
    }

    public int HeightPixelsClamp(int height)
    {
        int padding = TopPadding() + BottomPadding();
        return padding + (childElement?.HeightPixelsClamp(height - padding) ?? 0);
    }

    /// <summary>
    /// Instead of clamping, flips the window to the other side of its anchor point when it would
    /// leave the canvas.
    /// </summary>
    private void FixTooltipBounds(Vector2 worldTranslation)
    {
        var host = GetBoundsCanvas();
        Vector2 max = host.pixelRect.max;
        max.y = host.pixelRect.min.y;
        var screenMax = (Vector2)rectTransform.parent.InverseTransformPoint(max);
        screenMax.y = -screenMax.y;
        var divisions = outsideBorder.rectTransform.sizeDelta;

        if (heightPixels > screenMax.y) heightPixels = (int)screenMax.y;
        if (widthPixels > screenMax.x) widthPixels = (int)screenMax.x;

        var position = rectTransform.anchoredPosition;
        // e.g. anchor x 600, translation x 10, width 100 and bounds 640: 610 + 100 > 640, so x
        // becomes 610 - 120 = 490 and the right edge lands 10 left of the anchor.
        if (position.x + divisions.x > screenMax.x) position.x -= (divisions.x + (worldTranslation.x * 2)); //Prevent off right of screen
        if (-position.y + divisions.y > screenMax.y)
        {
            position.y += (divisions.y + (worldTranslation.y * 2)); //Prevent off bottom of screen
            if (position.y > 0) position.y = 0; //Prevent off top of screen
        }
        rectTransform.anchoredPosition = position;
    }

    // Focus recency: every front-bump stamps this counter.
    public static long NextFocusStamp() => ++focusStampCounter;
    /// <summary>
    /// Shared by all windows and pre-incremented, so the first stamp is 1 and stamps compare across
    /// windows.
    /// </summary>
    static long focusStampCounter = 0;
    public long focusStamp { get; private set; }

    void RestoreOwnersContentTabs()
    {
        // Each owner item restores its content tabs if they belong to this window.
        foreach (var item in parentItems) item.RestoreContentTabsIfMine(this);
    }

    public PixelWindow Show()
    {
        // Leaves a crumb even when locked, then does nothing for a locked window.
        StallWatchdog.Crumb("window " + CrumbName());
        if (isLocked) return this;
        handler.gameObject.SetActive(true);
        RestoreOwnersContentTabs();
        focusStamp = NextFocusStamp();
        if (canMove) UIFamilyLayer.BringWindowsToFront(this);
        EnsureFloatingDock();
        // A plain Show resets the position each time, to the dock offset when docked and to zero
        // otherwise.
        rectTransform.anchoredPosition = DockAnchorOffset();
        WindowsHandler.TryAddWindow(this);

        // Clears highlights in every inventory found under the child.
        GraphUtils.FindAllChildrenType<GameInventory>(child).ForEach(inv => inv.ClearHighlight());
        openCallback?.Invoke();
        return this;
    }

    public PixelWindow Show(Vector2 mousePosition, bool fixTooltipBounds = false)
    {
        Show(mousePosition, Vector2.zero, fixTooltipBounds);
        return this;
    }

    /// <summary>
    /// Opens at a screen point: the point is moved into parent space and shifted by
    /// worldTranslation, then either flipped as a tooltip or clamped, raised and snapped to whole
    /// pixels.
    /// </summary>
    public PixelWindow Show(Vector2 mousePosition, Vector2 worldTranslation, bool fixTooltipBounds = false)
    {
        if (isLocked) return this;
        StallWatchdog.Crumb("window " + CrumbName());
        handler.gameObject.SetActive(true);
        RestoreOwnersContentTabs();
        focusStamp = NextFocusStamp();
        if (canMove) UIFamilyLayer.BringWindowsToFront(this);
        EnsureFloatingDock();
        rectTransform.anchoredPosition = (Vector2)rectTransform.parent.InverseTransformPoint(mousePosition) + worldTranslation;

        if (fixTooltipBounds)
        {
            FixTooltipBounds(worldTranslation);
        }
        else
        {
            FixBounds();
        }
        // Mousedown can fire before the localPosition is fixed, so this will often need to be redone, on drag.
        ToFront(false);
        rectTransform.position = new Vector3(Mathf.RoundToInt(rectTransform.position.x), Mathf.RoundToInt(rectTransform.position.y), rectTransform.position.z);
        WindowsHandler.TryAddWindow(this);
        openCallback?.Invoke();
        return this;
    }
    /// <summary>
    /// Centres the border's footprint in the host canvas bounds, e.g. bounds (640, 360) and a
    /// border of (200, 100) give (220, -130); it does not show the window.
    /// </summary>
    public PixelWindow Center()
    {
        var host = GetBoundsCanvas();
        Vector2 max = host.pixelRect.max;
        max.y = host.pixelRect.min.y;
        var screenMax = (Vector2)rectTransform.parent.InverseTransformPoint(max);

        screenMax.y = -screenMax.y;

        var divisions = outsideBorder.rectTransform.sizeDelta;

        var x = (int)((screenMax.x - divisions.x) / 2);
        var y = (int)((screenMax.y - divisions.y) / 2);

        rectTransform.anchoredPosition = new Vector2(x, -y);
        return this;
    }
    public PixelWindow Hide()
    {
        // Owners record the position before the object is deactivated.
        foreach (var item in parentItems) item.RememberContentWindowPositionIfMine(this);
        handler.gameObject.SetActive(false);
        UIFamilyLayer.ReleaseWindow(this);
        WindowsHandler.TryRemoveWindow(this);
        return this;
    }

    /// <summary>
    /// Tears down in order: hide, release the layer, drop from the dock list and graph roots, clear
    /// owners, then destroy the GameObject.
    /// </summary>
    public void Destroy()
    {
        if (handler == null) return; // already destroyed
        Hide();
        UIFamilyLayer.ReleaseWindow(this);
        dockedFloating.Remove(this);
        GraphHandler.windowGraphNodeRoots.Remove(this);
        parentItems.Clear();
        UnityEngine.GameObject.Destroy(handler.gameObject);
    }

    string CrumbName()
    {
        // The crumb label prefers the first owner's identifier, then the title.
        if (parentItems.Count > 0 && parentItems[0] != null) return parentItems[0].identifier;
        if (!string.IsNullOrEmpty(titleString)) return titleString;
        return "untitled";
    }

    /// <summary>
    /// Hides before locking, so the window is already hidden when the lock takes effect; Unlock
    /// only relays out and does not show it.
    /// </summary>
    public PixelWindow Lock()
    {
        Hide();
        isLocked = true;
        return this;
    }
    public PixelWindow Unlock()
    {
        isLocked = false;
        Validate();
        return this;
    }
    public bool IsVisible()
    {
        return handler.gameObject.activeSelf;
    }
    public (int width, int height) Size()
    {
        return (widthPixels, heightPixels);
    }

    //Element managements
    public bool Attach(PixelElement element)
    {
        if (element == null)
        {
            return Detach();
        }
        if (childElement != null)
        {
            Detach(childElement);
        }
        childElement = element;
        if (element is GraphNodeStorage storage)
        {
            storage.AddParent(this);
        }
        if (element is MachineryContainer container)
        {
            container.owner = this;
            RelinkStorage();
        }
        element.SetRenderingParent(this);
        element.handler.rectTransform.anchoredPosition = Vector2.zero;
        // Seeds the size from the child's size plus padding, so Validate offers the child its own
        // size back.
        widthPixels = 2 * LeftPadding() + childElement?.widthPixels ?? 0;
        heightPixels = TopPadding() + BottomPadding() + childElement?.heightPixels ?? 0;
        Validate();
        return true;
    }

    public bool Detach()
    {
        return childElement != null && Detach(childElement);
    }
    public bool Detach(PixelElement element)
    {
        // Only the current child can be detached; any other element returns false.
        if (childElement != element) return false;
        if (element is GraphNodeStorage storage) storage.RemoveParent(this);

        childElement = null;
        if (element is MachineryContainer container)
        {
            // childElement is already null, so RelinkStorage passes Relink an empty current list
            // against the previously linked storage, and the owner is cleared only afterwards.
            RelinkStorage();
            container.owner = null;
        }
        element?.RemoveRenderingParent(this);

        Validate();
        return true;
    }
    //RenderHandler stuff

    public void ToFront(bool force = false)
    {
        // Refreshes the focus stamp every time; only movable or forced windows change sibling
        // order.
        focusStamp = NextFocusStamp();
        if (canMove) UIFamilyLayer.BringWindowsToFront(this);
        if (canMove || force) handler.rectTransform.SetAsLastSibling();
        // A registered window is removed and added again to WindowsHandler.
        if (WindowsHandler.ContainsWindow(this))
        {
            WindowsHandler.TryRemoveWindow(this);
            WindowsHandler.TryAddWindow(this);
        }
    }

    public void ToBack(bool force = false)
    {
        // Mirrors ToFront: fixed windows go first among siblings, movable ones only when forced.
        if (!canMove || force) handler.rectTransform.SetAsFirstSibling();
    }
    public bool AddParent(GraphNodeStorage node)
    {
        // Only GameItem parents are accepted, each only once; having any owner takes the window
        // out of the graph roots.
        if (node is GameItem == false) return false;
        if (parentItems.Contains(node)) return false;
        parentItems.Add(node as GameItem);

        GraphHandler.windowGraphNodeRoots.Remove(this);

        return true;
    }
    public bool RemoveParent(GraphNodeStorage node)
    {
        if (node is GameItem == false) return false;
        var removed = parentItems.Remove(node as GameItem);

        // Becomes a root again once the last owner is gone, without being added twice.
        if (parentItems.Count == 0 && !GraphHandler.windowGraphNodeRoots.Contains(this))
        {
            GraphHandler.windowGraphNodeRoots.Add(this);
        }

        return removed;
    }
    /// <summary>
    /// Both defer to the first child storage and report nothing when there is none.
    /// </summary>
    public bool MayHaveValidInventorySlot(GameItem item) => child?.MayHaveValidInventorySlot(item) ?? false;
    public SlotMarker TryFindOneValidInventorySlot(GameItem item) => child?.TryFindOneValidInventorySlot(item) ?? null;
    public Action stateChangeActionFunc { get; private set; } = null;
    public PixelWindow AddInventoryStateChangeAction(Action action)
    {
        // Null actions are ignored; others are chained into one multicast delegate.
        if (action == null) return this;
        if (stateChangeActionFunc == null) stateChangeActionFunc = action;
        else
        {
            stateChangeActionFunc += action;
        }
        return this;
    }

    // Any child other than a panel row gets the machinery plate, intake and padding.
    bool IsBareMachineryChild() => childElement != null && !(childElement is MachineryPanelRow);

    //Machinery chrome -----------------------------------------------------------------------
    int LeftPadding()
    {
        // Machinery pads a bare child by 8 on each side, and a panel row or no child by 0; Classic
        // uses xPadding.
        if (style == WindowStyle.Machinery)
        {
            if (!IsBareMachineryChild()) return 0;
            return 8;
        }
        return xPadding;
    }
    /// <summary>
    /// The Machinery top is the 20-pixel header plus the 1-pixel rule, plus 8 for a bare child; the
    /// Classic branch matches yPaddingTop in Validate.
    /// </summary>
    int TopPadding() => style == WindowStyle.Machinery
        ? 21 + (IsBareMachineryChild() ? 8 : 0)
        : yPadding + (canMove || hasTitle ? titleHeight + yPadding : 0);
    int BottomPadding()
    {
        if (style == WindowStyle.Machinery)
        {
            if (!IsBareMachineryChild()) return 0;
            return 8;
        }
        return yPadding;
    }

    List<GraphNodeStorage> ChildStorage()
    {
        // Builds a new list on each call from whatever MachineryContainerUtils collects from the
        // child.
        var list = new List<GraphNodeStorage>();
        MachineryContainerUtils.Collect(childElement, list);
        return list;
    }

    public void RelinkStorage()
    {
        // A non-container child links no storage; the list just linked becomes the baseline for
        // the next call.
        var current = childElement is MachineryContainer ? ChildStorage() : new List<GraphNodeStorage>();
        MachineryContainerUtils.Relink(this, linkedContainerStorage, current);
        linkedContainerStorage = current;
    }
    void InitMachineryChrome()
    {
        xPadding = 0;
        yPadding = 0;
        MachineryStyle.SetSliced(machineryHeader, MachineryStyle.BevelFrame);
        // Chrome images ignore raycasts so they do not block the background drag surface.
        machineryHeader.image.raycastTarget = false;
        MachineryStyle.SetFlat(machineryRuleBacking, MachineryStyle.PANEL);
        machineryRuleBacking.image.raycastTarget = false;
        MachineryStyle.SetFlat(machineryRule, MachineryStyle.RULE);
        machineryRule.image.raycastTarget = false;
        MachineryStyle.SetSliced(machineryPlate, MachineryStyle.BevelFrame);
        machineryPlate.image.raycastTarget = false;
        MachineryStyle.SetSliced(machineryIntake, MachineryStyle.Intake);
        machineryIntake.image.raycastTarget = false;
        MachineryStyle.InitText(titleText, 10, MachineryStyle.TITLE_TEXT, HorizontalAlignmentOptions.Center, true);
        // The title is centred and overflows with an ellipsis.
        titleText.text.overflowMode = TextOverflowModes.Ellipsis;
        titleText.text.text = titleString ?? "";
    }

    void MachineryValidate()
    {
        // Same size negotiation as the classic layout but with Machinery padding, then lays out
        // the header, the rule and, for a bare child, the plate and intake.
        bool bare = IsBareMachineryChild();
        int left = LeftPadding(), top = TopPadding(), bottom = BottomPadding();
        childElement?.ResizePixels(widthPixels - 2 * left, heightPixels - top - bottom);
        childElement?.Validate();
        widthPixels = 2 * left + (childElement?.widthPixels ?? 0);
        heightPixels = top + (childElement?.heightPixels ?? 0) + bottom;

        outsideBorder.image.enabled = false;
        topDragBorder.image.enabled = false;
        topTitleBackground.image.enabled = false;
        bottomResizeButton.image.enabled = false;
        // The hidden outside border is still sized because bounds and centring read its sizeDelta.
        outsideBorder.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        outsideBorder.rectTransform.anchoredPosition = Vector2.zero;
        background.image.sprite = null;
        // The background becomes a fully transparent, sprite-less hit area, so the window can
        // still be dragged.
        background.image.color = new Color(1f, 1f, 1f, 0f);
        background.image.enabled = true;
        background.image.raycastTarget = canMove || forceRaycast;
        background.image.raycastPadding = Vector4.zero;
        background.rectTransform.sizeDelta = new Vector2(widthPixels, heightPixels);
        background.rectTransform.anchoredPosition = Vector2.zero;

        MachineryStyle.Place(machineryHeader, 0, 0, widthPixels, 20);
        MachineryStyle.Place(machineryRuleBacking, 0, 20, widthPixels, 1);
        // The rule is inset 4 on each side; Mathf.Max keeps its width from going negative on
        // narrow windows.
        MachineryStyle.Place(machineryRule, 4, 20, Mathf.Max(0, widthPixels - 8), 1);
        machineryPlate.image.enabled = bare;
        machineryIntake.image.enabled = bare;
        if (bare)
        {
            // The plate fills everything under the 21-pixel header and rule; the intake is inset 4
            // inside it.
            int plate = 21;
            MachineryStyle.Place(machineryPlate, 0, plate, widthPixels, heightPixels - plate);
            MachineryStyle.Place(machineryIntake, 4, plate + 4, widthPixels - 8, heightPixels - plate - 8);
        }

        bool hasCloseButton = canMove || closeCallback != null;
        topCloseButton.image.enabled = hasCloseButton;
        // Header controls are placed right to left, starting 2 pixels in, each followed by a
        // 2-pixel gap.
        int right = widthPixels - 2;
        if (hasCloseButton)
        {
            right -= 16;
            topCloseButton.rectTransform.anchoredPosition = new Vector2(right, -2f);
            right -= 2;
        }
        foreach (var button in headerButtons)
        {
            if (button.isHidden) continue;
            right -= button.widthPixels;
            // Buttons are centred vertically in the 16-pixel band that starts 2 pixels down.
            button.handler.rectTransform.anchoredPosition = new Vector2(right, -(2 + (16 - button.heightPixels) / 2));
            right -= 2;
        }

        // separatorX is the width the controls take from the right edge, reserved on both sides so
        // a centred title stays symmetric, e.g. width 200 with the close button and one 12-wide
        // button: close at 182, button at 168, right ends at 166, separatorX is 34 and the budget
        // is 132.
        int separatorX = widthPixels - right;
        titleText.text.enabled = hasTitle;
        titleText.text.text = titleString ?? "";
        int budget = Mathf.Max(0, widthPixels - 2 * separatorX);
        // A title that fits the budget is centred between the reserved margins; otherwise it is
        // left-aligned from 4 and may run up to the controls.
        bool centered = (hasTitle ? MachineryStyle.TextWidth(titleText) : 0) <= budget;
        if (centered)
        {
            titleText.text.horizontalAlignment = HorizontalAlignmentOptions.Center;
            titleText.rectTransform.anchoredPosition = new Vector2(separatorX, 0f);
            titleText.rectTransform.sizeDelta = new Vector2(budget, 20f);
        }
        else
        {
            titleText.text.horizontalAlignment = HorizontalAlignmentOptions.Left;
            titleText.rectTransform.anchoredPosition = new Vector2(4f, 0f);
            titleText.rectTransform.sizeDelta = new Vector2(Mathf.Max(0, widthPixels - 4 - separatorX), 20f);
        }

        inner.rectTransform.anchoredPosition = new Vector2(left, -top);
    }

    public PixelWindow AddHeaderButton(MachineryButton button)
    {
        // Ignores null and duplicates; parents the button under the window and relays out.
        if (button == null || headerButtons.Contains(button)) return this;
        headerButtons.Add(button);
        button.handler.SetParent(handler);
        Validate();
        return this;
    }

    public PixelWindow RemoveHeaderButton(MachineryButton button)
    {
        // Buttons that were never added are ignored; the button is detached from the window before
        // the relayout.
        if (button == null || !headerButtons.Remove(button)) return this;
        button.handler.ResetParent();
        Validate();
        return this;
    }

    public void HideBorder()
    {
        // Hides border and background immediately; the flag makes every later Validate do the
        // same.
        background.image.enabled = false;
        outsideBorder.image.enabled = false;
        hideBorder = true;
    }
    public void ShowBorder()
    {
        // Clears the flag, so the next Validate applies its own transparency rules again.
        background.image.enabled = true;
        outsideBorder.image.enabled = true;
        hideBorder = false;
    }
}
