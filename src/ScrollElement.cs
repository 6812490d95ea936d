/*
 * Holds at most one child element inside a masked inner area with scroll bar art, and links itself
 * into the element graph with one parent and one child. Attach and Detach update both ends of that
 * link, set or clear the child's rendering parent and end with Validate. Validate sizes the inner
 * area and then re-validates the nearest enclosing storage node. Inventory-slot queries are passed
 * on to the child when it is a storage node.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollElement : PixelElement, GraphNodeStorage
{
    /// <summary>
    /// Builds a new list on every read, holding the parent if one is set, so changing the returned
    /// list does not change the link.
    /// </summary>
    public List<GraphNodeStorage> parents
    {
        get
        {
            var list = new List<GraphNodeStorage>();
            var setParent = parent;
            if (setParent != null)
            {
                list.Add(setParent);
            }
            return list;
        }
    }
    public List<GraphNodeStorage> children
    {
        get
        {
            var list = new List<GraphNodeStorage>();
            var setChild = childElement as GraphNodeStorage;
            if (setChild != null)
            {
                list.Add(setChild);
            }
            return list;
        }
    }
    public bool canResize => childElement != null && childElement.canResize;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }
    readonly TreeNodeRender scrollBar;
    readonly TreeNodeRender scrollButton;
    public PixelElement childElement { get; private set; }
    public GraphNodeStorage parent { get; set; }

    public ScrollElement()
    {
        handler = TreeNodeRender.Instantiate(this);
        inner = TreeNodeRender.Instantiate().SetParent(handler);
        scrollBar = TreeNodeRender.Instantiate().SetParent(handler);
        scrollButton = TreeNodeRender.Instantiate().SetParent(handler);

        scrollBar.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar");
        scrollBar.image.SetNativeSize();

        scrollButton.image.sprite = RenderHandler.LoadFromAtlas("Window/elements_outer", "border_right_scrollbar_button");
        scrollButton.image.SetNativeSize();

        scrollBar.image.enabled = true;
        scrollButton.image.enabled = true;
        inner.mask.enabled = true;

        Validate();
    }

    /// <summary>
    /// Re-entry guard: while set, nested Validate calls return at once, so an upward validation
    /// that loops back here cannot recurse.
    /// </summary>
    bool validateLock;
    public void Validate()
    {
        if (validateLock)
        {
            return;
        }
        validateLock = true;
        if (childElement != null)
        {
            // Leaves a 20-pixel strip for the scroll bar, so a 120 by 80 element gets a 100 by 80
            // inner area. With no child the inner size stays as last set.
            inner.rectTransform.sizeDelta = new Vector2(widthPixels - 20, heightPixels);
        }
        // Walks up to the nearest ancestor render node that belongs to a storage element and
        // validates it. At the root nothing further happens.
        var setParent = handler.parent?.FindParentElement<GraphNodeStorage>();
        setParent?.Validate();
        validateLock = false;
    }

    public int WidthPixelsClamp(int width)
    {
        return width;
    }

    public int HeightPixelsClamp(int height)
    {
        return height;
    }

    /// <summary>
    /// Stores the size without calling Validate, so the inner area only follows it on the next
    /// Validate, such as the one run by Attach or Detach.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        widthPixels = WidthPixelsClamp(width);
        heightPixels = HeightPixelsClamp(height);
    }

    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    /// <summary>
    /// Detaches any current child first, which clears its parent link and rendering parent. Passing
    /// null just empties the element. The size is copied from the new child, or set to 0 by 0
    /// without one.
    /// </summary>
    public bool Attach(PixelElement element)
    {
        if (childElement != null)
        {
            Detach(childElement);
        }
        var isElement = element as GraphNodeStorage;
        isElement?.AddParent(this);

        childElement = element;
        if (element != null)
        {
            element.SetRenderingParent(this);
        }

        widthPixels = childElement?.widthPixels ?? 0;
        heightPixels = childElement?.heightPixels ?? 0;

        Validate();
        return true;
    }

    /// <summary>
    /// Only the current child can be detached. Any other element leaves the state untouched and
    /// returns false.
    /// </summary>
    public bool Detach(PixelElement element)
    {
        if (childElement != element)
        {
            return false;
        }
        var isElement = element as GraphNodeStorage;
        isElement?.RemoveParent(this);

        childElement = null;
        if (element != null)
        {
            element.RemoveRenderingParent(this);
        }
        Validate();
        return true;
    }

    /// <summary>
    /// Only the first parent is accepted. A second call, even with the same node, returns false
    /// until RemoveParent clears it.
    /// </summary>
    public bool AddParent(GraphNodeStorage node)
    {
        if (parent != null)
        {
            return false;
        }
        parent = node;
        return true;
    }

    public bool RemoveParent(GraphNodeStorage node)
    {
        if (parent != node)
        {
            return false;
        }
        parent = null;
        return true;
    }

    /// <summary>
    /// Without a child that is a storage node there are no slots, so this returns false and the
    /// next method returns null.
    /// </summary>
    public bool MayHaveValidInventorySlot(GameItem item)
    {
        var isStorage = childElement as GraphNodeStorage;
        return isStorage != null && isStorage.MayHaveValidInventorySlot(item);
    }

    public SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        var isStorage = childElement as GraphNodeStorage;
        if (isStorage != null)
        {
            return isStorage.TryFindOneValidInventorySlot(item);
        }
        return null;
    }
}
