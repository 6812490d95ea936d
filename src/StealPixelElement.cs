/*
 * Holds at most one other pixel element by moving its render node under this element's inner node,
 * and keeps its own size at least that element's size, centering it when asked. On attach it
 * records the held element's nearest pixel-element ancestor in the node graph and locks that
 * ancestor if it is a PixelWindow. Detach moves the element back under that ancestor, or to no
 * parent, and unlocks it. As a graph node it has at most one parent, lists the held element as its
 * only child, and forwards inventory slot queries to that element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class StealPixelElement : PixelElement, GraphNodeStorage
{
    private GraphNodeStorage parent;
    private PixelElement stolenUI;
    /// <summary>
    /// The element the held one was rendered under before attach, so that detach can put it back.
    /// </summary>
    private PixelElement stolenUIParentElement;
    public bool centered;
    /// <summary>
    /// Set while Validate runs, so a call that comes back into Validate during the held element's
    /// validation returns at once.
    /// </summary>
    private bool validateLock;
    /// <summary>
    /// Builds a new list on each read, so changing the returned list does not change the stored
    /// parent.
    /// </summary>
    public List<GraphNodeStorage> parents
    {
        get
        {
            List<GraphNodeStorage> list = new List<GraphNodeStorage>();
            if (parent != null)
            {
                list.Add(parent);
            }
            return list;
        }
    }
    public List<GraphNodeStorage> children
    {
        get
        {
            List<GraphNodeStorage> list = new List<GraphNodeStorage>();
            if (stolenUI is GraphNodeStorage item)
            {
                list.Add(item);
            }
            return list;
        }
    }
    public bool canResize => true;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner { get; private set; }

    public StealPixelElement(bool centered = true)
    {
        this.centered = centered;
        handler = TreeNodeRender.Instantiate(this, "Element");
        // The held element is placed under this inner node, and Validate sets the node's anchored
        // position to center it.
        inner = TreeNodeRender.Instantiate().SetParent(handler);
    }

    public int WidthPixelsClamp(int width)
    {
        return Math.Max(width, stolenUI?.widthPixels ?? 0);
    }

    public int HeightPixelsClamp(int height)
    {
        return Math.Max(height, stolenUI?.heightPixels ?? 0);
    }

    /// <summary>
    /// Stores the size as given; Validate then raises it to at least the held element's size.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        widthPixels = width;
        heightPixels = height;
        Validate();
    }

    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public void Validate()
    {
        if (validateLock)
        {
            return;
        }
        validateLock = true;
        int gridSize = UISettings.current.gridSize;
        widthPixels = WidthPixelsClamp(widthPixels);
        heightPixels = HeightPixelsClamp(heightPixels);
        // The size is clamped again after the held element validates, because that element's size
        // can change there.
        if (stolenUI != null)
        {
            stolenUI.Validate();
            widthPixels = WidthPixelsClamp(widthPixels);
            heightPixels = HeightPixelsClamp(heightPixels);
            int num = widthPixels - stolenUI.widthPixels;
            int num2 = heightPixels - stolenUI.heightPixels;
            // Example: width 100 with a held width of 60 gives an x offset of 20, and height 50
            // with a held height of 30 gives -10, which moves the content down. Integer halving
            // drops odd pixels, so a difference of 41 gives 20.
            if (centered)
            {
                inner.rectTransform.anchoredPosition = new Vector2(num / 2, -(num2 / 2));
            }
            else
            {
                inner.rectTransform.anchoredPosition = new Vector2(0f, 0f);
            }
        }
        validateLock = false;
    }

    /// <summary>
    /// Uses the element two child links below the item; an item without one holds nothing and
    /// returns false.
    /// </summary>
    public bool StealItem(GameItem item)
    {
        if (item?.child?.child is PixelElement element)
        {
            return Attach(element);
        }
        return false;
    }

    public bool UnStealItem()
    {
        if (stolenUI != null)
        {
            return Detach(stolenUI);
        }
        return false;
    }

    public bool UnStealItem(GameItem item)
    {
        if (item?.child?.child is PixelElement element)
        {
            return Detach(element);
        }
        return false;
    }

    /// <summary>
    /// Any held element is released first, so at most one is held and Attach(null) just clears it
    /// before returning false.
    /// </summary>
    public bool Attach(PixelElement element)
    {
        if (stolenUI != null)
        {
            Detach(stolenUI);
        }
        if (element == null)
        {
            return false;
        }
        stolenUI = element;
        // The ancestor is only searched for when the element is a graph node with at least one
        // parent. Otherwise detach has nothing to restore it to.
        stolenUIParentElement = ((element is GraphNodeStorage graphNodeStorage && graphNodeStorage.parents.Count > 0) ? GraphUtils.FindParentType<PixelElement>(graphNodeStorage, null, null) : null);
        stolenUI.SetRenderingParent(this);
        if (stolenUIParentElement is PixelWindow pixelWindow)
        {
            pixelWindow.Lock();
        }
        return true;
    }

    public bool Detach(PixelElement element)
    {
        if (stolenUI == null)
        {
            return false;
        }
        // Only the element currently held can be detached; any other returns false and changes
        // nothing.
        if (stolenUI != element)
        {
            return false;
        }
        if (stolenUIParentElement != null)
        {
            stolenUI.SetRenderingParent(stolenUIParentElement);
        }
        else
        {
            stolenUI.handler.ResetParent();
        }
        if (stolenUIParentElement is PixelWindow pixelWindow)
        {
            pixelWindow.Unlock();
        }
        stolenUI = null;
        stolenUIParentElement = null;
        return true;
    }

    public bool MayHaveValidInventorySlot(GameItem item)
    {
        GraphNodeStorage graphNodeStorage = stolenUI as GraphNodeStorage;
        if (graphNodeStorage == null)
        {
            return false;
        }
        return graphNodeStorage.MayHaveValidInventorySlot(item);
    }

    public SlotMarker TryFindOneValidInventorySlot(GameItem item)
    {
        if (!(stolenUI is GraphNodeStorage graphNodeStorage))
        {
            return null;
        }
        return graphNodeStorage.TryFindOneValidInventorySlot(item);
    }

    public bool AddParent(GraphNodeStorage node)
    {
        if (parent != null)
        {
            return false;
        }
        parent = node;
        return true;
    }

    /// <summary>
    /// Clears the parent only when it matches; with no parent set, passing null returns true.
    /// </summary>
    public bool RemoveParent(GraphNodeStorage node)
    {
        if (parent != node)
        {
            return false;
        }
        parent = null;
        return true;
    }
}
