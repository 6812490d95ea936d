/*
 * Draws a beveled plate holding at most one content element, optionally topped by a MachineryLabel
 * centered in an 18px flap. Validate sizes the plate to the larger of two values: what the label
 * and content need plus a 4px pad, and what was requested or set as a minimum. It then hands the
 * remaining inner area back to the content and centers the content there. The panel forwards its
 * owner to the content and asks that owner to relink storage when the content changes. Hiding
 * deactivates the GameObject and revalidates the owner. role is the key MachineryPanelRow.GetPanel
 * searches by.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A framed metal plate holding one storage element, with an optional label on its top edge.
/// </summary>
public class MachineryPanel : PixelElement, MachineryContainer
{
    /// <summary>
    /// Backing field so the owner setter can pass each new owner on to the content.
    /// </summary>
    private MachineryStorageOwner _owner;
    /// <summary>Key by which a MachineryPanelRow looks this panel up.</summary>
    public string role;

    private readonly TreeNodeRender plate;
    /// <summary>
    /// The label's handler is reparented under this node, which Validate places in the top flap.
    /// </summary>
    private readonly TreeNodeRender labelHost;

    private int requestedWidth;
    private int requestedHeight;
    /// <summary>
    /// Lower bound on the width from SetMinWidth; it only takes part in width, never height.
    /// </summary>
    private int minWidth;
    /// <summary>
    /// Set while Validate runs so that a nested call made during the pass returns immediately.
    /// </summary>
    private bool validateLock;

    public bool canResize => false;

    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }

    public TreeNodeRender handler { get; }
    public UnityEngine.RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; }

    /// <summary>The owner of this panel; setting it passes the owner on to the content.</summary>
    public MachineryStorageOwner owner {
        get => _owner;
        set {
            _owner = value;
            // Setting the owner does not relink storage itself; MachineryPanelRow.Attach calls
            // RelinkStorage right after assigning it.
            MachineryContainerUtils.SetOwner(content, value);
        }
    }
    public MachineryLabel label { get; private set; }
    public PixelElement content { get; private set; }
    /// <summary>
    /// MachineryPanelRow.Validate leaves panels with this set out of the layout entirely.
    /// </summary>
    public bool isHidden { get; private set; }

    public MachineryPanel(string labelText = null, PixelElement content = null, string role = null) {
        this.role = role;
        // A role, if given, is appended to the node name, for example "MachineryPanel (fuel)".
        handler = TreeNodeRender.Instantiate(this, "MachineryPanel" + (role != null ? " (" + role + ")" : ""));
        plate = TreeNodeRender.Instantiate().SetParent(handler);
        labelHost = TreeNodeRender.Instantiate().SetParent(handler);
        inner = TreeNodeRender.Instantiate().SetParent(handler);

        MachineryStyle.SetSliced(plate, MachineryStyle.BevelFrame);
        plate.image.raycastTarget = false;
        labelHost.image.enabled = false;
        inner.image.enabled = false;

        if (labelText != null) SetLabel(labelText);
        if (content != null) SetContent(content);
        Validate();
    }

    /// <summary>
    /// Chains with null text so no text label is made, then attaches an icon label.
    /// </summary>
    public MachineryPanel(Sprite icon, PixelElement content = null, string role = null) : this((string) null, content, role) {
        SetLabel(MachineryLabel.Icon(icon));
    }

    // -- Configuration --------------------------------------------------------

    public MachineryPanel SetLabel(string text) {
        // Null text removes the label altogether.
        if (text == null) return SetLabel((MachineryLabel) null);
        // An existing label is reused and only its text changes, so its colors and fixed width
        // stay.
        if (label != null) label.SetText(text);
        else SetLabel(new MachineryLabel(text));
        Validate();
        return this;
    }

    public MachineryPanel SetLabelIcon(Sprite icon) {
        if (label != null) label.SetIcon(icon);
        else SetLabel(MachineryLabel.Icon(icon));
        Validate();
        return this;
    }

    public MachineryPanel SetLabel(MachineryLabel element) {
        // The old label is only unparented from labelHost; the object itself is left as is.
        if (label != null) label.handler.ResetParent();
        label = element;
        if (label != null) {
            label.handler.SetParent(labelHost);
            label.handler.rectTransform.anchoredPosition = UnityEngine.Vector2.zero;
        }
        Validate();
        return this;
    }

    public MachineryPanel SetContent(PixelElement element) {
        // Detaching the old content relinks and revalidates before the new element is attached;
        // null stops after that.
        if (content != null) Detach(content);
        if (element == null) return this;

        content = element;
        element.SetRenderingParent(this);
        element.handler.rectTransform.anchoredPosition = UnityEngine.Vector2.zero;
        MachineryContainerUtils.SetOwner(element, owner);
        owner?.RelinkStorage();
        Validate();
        return this;
    }

    public MachineryPanel SetRole(string role) {
        this.role = role;
        return this;
    }

    public MachineryPanel SetMinWidth(int width) {
        minWidth = width;
        Validate();
        return this;
    }

    public MachineryPanel SetHidden(bool hidden) {
        isHidden = hidden;
        // The owner, if it is a PixelElement, is revalidated so its layout can drop or restore
        // this panel.
        handler.gameObject.SetActive(!hidden);
        (owner as PixelElement)?.Validate();
        return this;
    }

    // -- MachineryContainer ---------------------------------------------------

    public bool Attach(PixelElement element) {
        SetContent(element);
        return content == element;
    }

    public bool Detach(PixelElement element) {
        // Only the current content can be detached; anything else returns false unchanged.
        if (element == null || element != content) return false;
        content = null;
        element.RemoveRenderingParent(this);
        owner?.RelinkStorage();
        Validate();
        return true;
    }

    // -- Storage --------------------------------------------------------------

    public void CollectStorage(List<GraphNodeStorage> list) {
        MachineryContainerUtils.Collect(content, list);
    }

    // -- Layout ---------------------------------------------------------------

    public void Validate() {
        // Guards against re-entry, for example when the content being resized below calls back
        // into this panel.
        if (validateLock) return;
        validateLock = true;

        int pad = 4;
        label?.Validate();
        // The content is measured without the inner size it was given in the last pass, so it can
        // shrink.
        MachineryContainerUtils.TryResize(content, 0, 0);

        // With a label the flap is 18px, with the 10px label at y = 4 inside it; without one, the
        // top gets the plain 4px pad.
        int flapHeight = label != null ? 18 : pad;
        int labelWidth = label?.widthPixels ?? 0;
        int contentWidth = content?.widthPixels ?? 0;
        int contentHeight = content?.heightPixels ?? 0;

        // Example: label 32 wide and content 50x30 give 58 wide (max(32,50)+8) and 52 high
        // (18+30+4).
        int measuredWidth = Math.Max(labelWidth, contentWidth) + 2 * pad;
        int measuredHeight = flapHeight + contentHeight + pad;

        // Requested and minimum sizes can only enlarge the measured size, never shrink it.
        widthPixels = Math.Max(measuredWidth, Math.Max(requestedWidth, minWidth));
        heightPixels = Math.Max(measuredHeight, requestedHeight);

        MachineryStyle.Place(plate, 0, 0, widthPixels, heightPixels);

        // Centered horizontally: in the 58px example the label sits at x = (58-32)/2 = 13.
        if (label != null) MachineryStyle.Place(labelHost, (widthPixels - labelWidth) / 2, 4, labelWidth, 10);

        // The inner area is what remains after the pads and flap, 50x30 in the example, larger
        // when a request enlarged the panel.
        int innerWidth = widthPixels - 2 * pad;
        int innerHeight = heightPixels - flapHeight - pad;

        if (content != null) {
            // The content is offered the whole inner area, then re-measured and centered, with y
            // negated so the offset moves it down.
            MachineryContainerUtils.TryResize(content, innerWidth, innerHeight);
            contentWidth = content.widthPixels;
            contentHeight = content.heightPixels;
            content.handler.rectTransform.anchoredPosition = new UnityEngine.Vector2((innerWidth - contentWidth) / 2, -((innerHeight - contentHeight) / 2));
        }
        MachineryStyle.Place(inner, pad, flapHeight, innerWidth, innerHeight);
        validateLock = false;
    }

    /// <summary>
    /// MachineryPanelRow calls this first with 0,0 to measure and then with the cell size.
    /// </summary>
    public void ResizePixels(int width, int height) {
        requestedWidth = width;
        requestedHeight = height;
        Validate();
    }

    /// <summary>
    /// The clamps ignore their arguments and return the current size and zero offsets.
    /// </summary>
    public int WidthPixelsClamp(int width) => widthPixels;
    public int HeightPixelsClamp(int height) => heightPixels;
    public int XClamp(int x) => 0;
    public int YClamp(int y) => 0;
}
