/*
 * Lays out child elements in one row or column. The stack's size is the sum of the children along
 * the main axis plus gaps, and the largest child across it, or a larger size requested through
 * ResizePixels. Attach parents a child, passes it the owner, asks the owner to relink storage and
 * then re-runs Validate. Detach undoes those steps. Validate refreshes the visible children and
 * measures them. It then resizes the children that fill the cross axis or take the extra space,
 * positions every visible child from the top-left, and sizes the inner node to the final bounds.
 * The fluent setters, Attach, Detach and ResizePixels all end with Validate.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MachineryStack : PixelElement, MachineryContainer {
    public readonly bool vertical;

    public int gap;

    /// <summary>
    /// The explicit element that receives any extra main-axis space. When null, StretchTarget falls
    /// back to the first visible MachineryIntake. Detach clears it if the removed element was this
    /// one.
    /// </summary>
    private PixelElement stretch;

    /// <summary>
    /// Set only by ResizePixels and used as minimums. Validate takes the larger of these and the
    /// natural size, so a request never shrinks the stack below its content.
    /// </summary>
    private int requestedWidth;

    private int requestedHeight;

    /// <summary>
    /// Set while a Validate pass runs, so a nested call to Validate returns immediately instead of
    /// laying out again partway through.
    /// </summary>
    private bool validateLock;

    public enum Align {
        Start,
        Center,
        End
    }

    /// <summary>
    /// Positions each child across the main axis. mainAlign instead shifts the whole run along the
    /// main axis, and only when there is spare space and no stretch target.
    /// </summary>
    public MachineryStack.Align align = MachineryStack.Align.Center;

    public MachineryStack.Align mainAlign = MachineryStack.Align.Center;

    private readonly List<PixelElement> children = new List<PixelElement>();

    public IReadOnlyList<PixelElement> elements {
        get {
            return children;
        }
    }

    public bool canResize {
        get {
            return false;
        }
    }

    public int widthPixels {
        get;
        private set;
    }

    public int heightPixels {
        get;
        private set;
    }

    public TreeNodeRender handler {
        get;
        private set;
    }

    public RectTransform rectTransform {
        get {
            return handler.rectTransform;
        }
    }

    public TreeNodeRender inner {
        get;
        private set;
    }

    public MachineryStorageOwner owner {
        get;
        set;
    }

    public MachineryStack(bool vertical = true, int gap = 4) {
        this.vertical = vertical;
        this.gap = gap;
        handler = TreeNodeRender.Instantiate(this, vertical ? "MachineryStack (vertical)" : "MachineryStack (horizontal)");
        // The inner node has its image disabled and is resized to the full stack bounds at the end
        // of each Validate.
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        inner.image.enabled = false;
        Validate();
    }

    public static MachineryStack Vertical(params PixelElement[] elements) {
        MachineryStack stack = new MachineryStack(true, 4);
        foreach (PixelElement element in elements) {
            stack.Add(element);
        }
        return stack;
    }

    public static MachineryStack Horizontal(params PixelElement[] elements) {
        MachineryStack stack = new MachineryStack(false, 4);
        foreach (PixelElement element in elements) {
            stack.Add(element);
        }
        return stack;
    }

    public MachineryStack SetAlign(MachineryStack.Align align) {
        this.align = align;
        Validate();
        return this;
    }

    public MachineryStack SetMainAlign(MachineryStack.Align align) {
        mainAlign = align;
        Validate();
        return this;
    }

    public MachineryStack SetStretch(PixelElement element) {
        stretch = element;
        Validate();
        return this;
    }

    public MachineryStack Add(PixelElement element) {
        Attach(element);
        return this;
    }

    /// <summary>
    /// Rejects null and duplicates by returning false. The position is reset to zero so the element
    /// has a known anchor until Validate places it.
    /// </summary>
    public bool Attach(PixelElement element) {
        if (element == null || children.Contains(element)) {
            return false;
        }
        children.Add(element);
        element.SetRenderingParent(this);
        element.handler.rectTransform.anchoredPosition = Vector2.zero;
        MachineryContainerUtils.SetOwner(element, owner);
        owner?.RelinkStorage();
        Validate();
        return true;
    }

    public bool Detach(PixelElement element) {
        if (element == null || !children.Remove(element)) {
            return false;
        }
        element.RemoveRenderingParent(this);
        // Clearing the stale reference keeps a removed element from still being chosen as the
        // stretch target.
        if (stretch == element) {
            stretch = null;
        }
        owner?.RelinkStorage();
        Validate();
        return true;
    }

    public void CollectStorage(List<GraphNodeStorage> list) {
        foreach (PixelElement element in children) {
            MachineryContainerUtils.Collect(element, list);
        }
    }

    /// <summary>
    /// An explicit stretch element is returned even if hidden. Validate only lays out visible
    /// children, so a hidden stretch target gets no space.
    /// </summary>
    private PixelElement StretchTarget() {
        if (stretch != null) {
            return stretch;
        }
        foreach (PixelElement element in children) {
            if (element is MachineryIntake && !MachineryContainerUtils.IsHidden(element)) {
                return element;
            }
        }
        return null;
    }

    public void Validate() {
        if (validateLock) {
            return;
        }
        validateLock = true;
        // Worked example: a vertical stack with gap 4 holds visible children of 50x20 and 40x30.
        // naturalMain is 20+30+4=54 and naturalCross is 50. With requestedHeight 80, mainLength is
        // 80 and extra is 26.
        List<PixelElement> visible = children.FindAll(delegate(PixelElement c)
        {
            return !MachineryContainerUtils.IsHidden(c);
        });
        foreach (PixelElement element in visible) {
            MachineryContainerUtils.Refresh(element);
        }
        int naturalMain = 0;
        int naturalCross = 0;
        foreach (PixelElement element in visible) {
            naturalMain += vertical ? element.heightPixels : element.widthPixels;
            naturalCross = Mathf.Max(naturalCross, vertical ? element.widthPixels : element.heightPixels);
        }
        if (visible.Count > 1) {
            naturalMain += gap * (visible.Count - 1);
        }
        int requestedMain = vertical ? requestedHeight : requestedWidth;
        int requestedCross = vertical ? requestedWidth : requestedHeight;
        int mainLength = Mathf.Max(naturalMain, requestedMain);
        int crossLength = Mathf.Max(naturalCross, requestedCross);
        PixelElement stretchTarget = StretchTarget();
        int extra = mainLength - naturalMain;
        foreach (PixelElement element in visible) {
            // Containers always fill the cross axis. A MachineryWidget with fillWidth fills it
            // only in a vertical stack. A child that neither fills nor is the stretch target is
            // left at its own size.
            bool fillCross = element is MachineryContainer || (element is MachineryWidget widget && widget.fillWidth && vertical);
            int mainSize = (vertical ? element.heightPixels : element.widthPixels) + (element == stretchTarget ? extra : 0);
            int crossSize = fillCross ? crossLength : (vertical ? element.widthPixels : element.heightPixels);
            if (!fillCross && element != stretchTarget) {
                continue;
            }
            if (vertical) {
                MachineryContainerUtils.TryResize(element, crossSize, mainSize);
            }
            else {
                MachineryContainerUtils.TryResize(element, mainSize, crossSize);
            }
        }
        int offset = 0;
        // Continuing the example with no stretch target, Center gives offset 26/2=13, End gives
        // 26, and Start gives 0.
        if (stretchTarget == null && extra > 0) {
            offset = mainAlign == MachineryStack.Align.Center ? extra / 2 : mainAlign == MachineryStack.Align.End ? extra : 0;
        }
        // Sizes are read again here, after TryResize, so positions use whatever size each child
        // actually accepted.
        foreach (PixelElement element in visible) {
            int mainSize = vertical ? element.heightPixels : element.widthPixels;
            int crossSize = vertical ? element.widthPixels : element.heightPixels;
            // Here align 0 is Start. For a cross length of 50, a child 40 wide is placed at 5 when
            // centered and at 10 with End.
            int cross = align == 0 ? 0 : align == MachineryStack.Align.End ? crossLength - crossSize : (crossLength - crossSize) / 2;

            // Offsets grow downward, so the y component is negated. In a horizontal stack the
            // cross offset is the one that goes into y.
            element.handler.rectTransform.anchoredPosition = vertical ? new Vector2(cross, -offset) : new Vector2(offset, -cross);
            offset += mainSize + gap;
        }
        widthPixels = vertical ? crossLength : mainLength;
        heightPixels = vertical ? mainLength : crossLength;
        MachineryStyle.Place(inner, 0, 0, widthPixels, heightPixels);
        validateLock = false;
    }

    public void ResizePixels(int width, int height) {
        this.requestedWidth = width;
        this.requestedHeight = height;
        Validate();
    }

    /// <summary>
    /// The clamp methods ignore their argument and report the current size, and the position clamps
    /// pin the stack to 0.
    /// </summary>
    public int WidthPixelsClamp(int width) {
        return widthPixels;
    }

    public int HeightPixelsClamp(int height) {
        return heightPixels;
    }

    public int XClamp(int x) {
        return 0;
    }

    public int YClamp(int y) {
        return 0;
    }
}
