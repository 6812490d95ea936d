/*
 * Wraps at most one content element in a sliced plate with a fixed 4px border. It centers the
 * content and fills the spare space above and below it with horizontal vent slits. Changing the
 * content or the requested size ends in Validate, which measures the content and sizes the frame
 * to fit it or the requested size, whichever is larger. Validate then places the plate, the inner
 * node and the vents. Storage queries pass straight through to the content, and attaching or
 * detaching asks the owner, if any, to relink its storage. Vent bars are pooled: they are created
 * on demand under ventHost and hidden, not destroyed, when fewer are needed.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Intake frame with air vents, wrapping a single storage container.
/// </summary>
public class MachineryIntake : PixelElement, MachineryContainer
{
    /// <summary>
    /// When true, SetContent applies the inventory style to each new content element before
    /// reparenting it.
    /// </summary>
    private readonly bool styleInventories;

    /// <summary>
    /// Read only in LayoutVents, so a change takes effect on the next Validate.
    /// </summary>
    public bool vents = true;

    private readonly TreeNodeRender plate;
    private readonly TreeNodeRender ventHost;
    private readonly List<TreeNodeRender> ventBars = new List<TreeNodeRender>();
    /// <summary>
    /// Minimum size set through ResizePixels; Validate never goes below content plus border, so
    /// these can only enlarge the frame.
    /// </summary>
    private int requestedWidth;
    private int requestedHeight;
    /// <summary>
    /// Set while Validate runs so that a nested call made during the pass returns at once instead
    /// of recursing.
    /// </summary>
    private bool validateLock;

    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; }
    public UnityEngine.RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; }

    public MachineryStorageOwner owner { get; set; }
    public PixelElement content { get; private set; }

    /// <summary>
    /// The plate is the only visible image; the vent host and inner nodes are layout holders with
    /// their images disabled.
    /// </summary>
    public MachineryIntake(PixelElement content = null, bool vents = true, bool styleInventories = true) {
        this.vents = vents;
        this.styleInventories = styleInventories;

        handler = TreeNodeRender.Instantiate(this, "MachineryIntake");
        plate = TreeNodeRender.Instantiate().SetParent(handler);
        ventHost = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(plate, MachineryStyle.Intake);
        plate.image.raycastTarget = false;
        ventHost.image.enabled = false;
        inner.image.enabled = false;

        // With no content the frame still validates, to its minimum of 8x8 (two cheeks on each
        // axis).
        if (content != null) SetContent(content);
        Validate();
    }

    /// <summary>
    /// Any current content is detached first, which relinks and revalidates, so passing null simply
    /// empties the frame.
    /// </summary>
    public MachineryIntake SetContent(PixelElement element) {
        if (content != null) Detach(content);
        if (element == null) return this;

        content = element;
        if (styleInventories) MachineryStyle.ApplyInventoryStyle(element);
        element.SetRenderingParent(this);
        element.handler.rectTransform.anchoredPosition = UnityEngine.Vector2.zero;
        // The content gets this frame's owner before the owner relinks, so its storage is included
        // in the new link set.
        MachineryContainerUtils.SetOwner(element, owner);
        owner?.RelinkStorage();
        Validate();
        return this;
    }

    // -- MachineryContainer ---------------------------------------------------

    public bool Attach(PixelElement element) {
        // Success means the element really became the content; Attach(null) empties the frame and
        // returns true because content then equals null.
        SetContent(element);
        return content == element;
    }

    public bool Detach(PixelElement element) {
        // Only the current content can be detached; any other element, or null, returns false and
        // changes nothing.
        if (element == null || element != content) return false;
        content = null;
        element.RemoveRenderingParent(this);
        owner?.RelinkStorage();
        Validate();
        return true;
    }

    // -- Storage --------------------------------------------------------------

    public void CollectStorage(List<GraphNodeStorage> list) {
        // Appends the content's storage nodes to the caller's list rather than returning a new
        // one.
        MachineryContainerUtils.Collect(content, list);
    }

    // -- Layout ---------------------------------------------------------------

    public void Validate() {
        if (validateLock) return;
        validateLock = true;

        // Border thickness on each side, in pixels.
        int cheek = 4;

        // Refreshes the content so the widths and heights read below are current.
        MachineryContainerUtils.Refresh(content);

        int contentWidth = content?.widthPixels ?? 0;
        int contentHeight = content?.heightPixels ?? 0;

        // Example: content 40x20 with no request gives a 48x28 frame; a requested width of 60
        // gives 60, and the content then sits at x = (60-40)/2 = 10.
        widthPixels = UnityEngine.Mathf.Max(contentWidth + 2 * cheek, requestedWidth);
        heightPixels = UnityEngine.Mathf.Max(contentHeight + 2 * cheek, requestedHeight);

        MachineryStyle.Place(plate, 0, 0, widthPixels, heightPixels);

        // content sits at the center on both axes
        int contentX = (widthPixels - contentWidth) / 2;
        // The spare space is never negative here, and an odd remainder floors, so a spare of 5
        // puts 2px before the content and 3px after it.
        int contentY = (heightPixels - contentHeight) / 2;

        MachineryStyle.Place(inner, contentX, contentY, contentWidth, contentHeight);

        LayoutVents(contentX, contentY, contentWidth, contentHeight);
        validateLock = false;
    }

    /// <summary>
    /// Vents span the content's width at its x, only when vents is on, content exists and has
    /// width; count is how many pooled bars this pass used.
    /// </summary>
    private void LayoutVents(int childX, int childY, int childW, int childH) {
        int count = 0;
        if (vents && content != null && childW > 0) {
            // Space left between the 5px gap next to the content and the 7px outer margin; the
            // loops need it positive.
            int roomAbove = childY - 7 - 5;
            int roomBelow = heightPixels - (childY + childH) - 7 - 5;
            // 3px slits every 4px above and below the content, kept 7px away from the outer edge
            if (childY >= 16) {
                for (int y = childY - 5 - 3; y >= 7 && roomAbove > 0; y -= 4) PlaceVent(count++, childX, y, childW);
            }
            if (heightPixels - (childY + childH) >= 16) {
                // Same 60px example below: content ends at 40, slits go at 45 and 49, and 53 stops
                // because 56 exceeds 60-7.
                for (int y = childY + childH + 5; y + 3 <= heightPixels - 7 && roomBelow > 0; y += 4) PlaceVent(count++, childX, y, childW);
            }
        }
        // Hides bars left over from an earlier pass that needed more slits.
        for (int i = count; i < ventBars.Count; i++) ventBars[i].image.enabled = false;
    }

    private void PlaceVent(int index, int x, int y, int width) {
        // Indices arrive in order from 0, so this grows the pool one non-raycast 3px simple sprite
        // at a time.
        while (index >= ventBars.Count) {
            TreeNodeRender node = TreeNodeRender.Instantiate().SetParent(ventHost);
            node.image.sprite = MachineryStyle.Vent;
            node.image.type = UnityEngine.UI.Image.Type.Simple;
            node.image.raycastTarget = false;
            ventBars.Add(node);
        }
        ventBars[index].image.enabled = true;
        MachineryStyle.Place(ventBars[index], x, y, width, 3);
    }

    // -- Interaction --------------------------------------------------------------

    public void ResizePixels(int width, int height) {
        requestedWidth = width;
        requestedHeight = height;
        Validate();
    }

    /// <summary>
    /// The clamps ignore their arguments and return the current size and zero offsets, so the frame
    /// cannot be resized or moved through them.
    /// </summary>
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
