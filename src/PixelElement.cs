/*
 * Contract for pixel-sized UI elements that each own a render node (handler) and a content node
 * (inner) that other elements are placed under. The default methods position, resize and reparent
 * an element through these members, and leave clamping and layout to each implementation's clamps
 * and Validate.
 */
using UnityEngine;

public interface PixelElement
{
    bool canResize { get; }

    int widthPixels { get; }

    int heightPixels { get; }

    TreeNodeRender handler { get; }

    RectTransform rectTransform { get; }

    TreeNodeRender inner { get; }

    int XClamp(int x);

    int YClamp(int y);

    int WidthPixelsClamp(int width);

    int HeightPixelsClamp(int height);

    void ResizePixels(int width, int height);

    void Validate();

    bool Attach(PixelElement element);

    bool Detach(PixelElement element);

    /// <summary>
    /// Clamps x, keeps the current y truncated to an int, writes both to the handler's anchored
    /// position, then validates and returns the x actually used.
    /// </summary>
    public int SetXClamp(int x)
    {
        x = XClamp(x);
        int y = (int)handler.rectTransform.anchoredPosition.y;
        handler.rectTransform.anchoredPosition = new Vector2(x, y);
        Validate();
        return x;
    }

    public int SetYClamp(int y)
    {
        y = YClamp(y);
        int x = (int)handler.rectTransform.anchoredPosition.x;
        handler.rectTransform.anchoredPosition = new Vector2(x, y);
        Validate();
        return y;
    }

    /// <summary>
    /// Returns the width the implementation settled on, which can differ from the request after its
    /// clamping.
    /// </summary>
    public int SetWidthPixelsClamp(int width)
    {
        ResizePixels(width, heightPixels);
        return widthPixels;
    }

    public int SetHeightPixelsClamp(int height)
    {
        ResizePixels(widthPixels, height);
        return heightPixels;
    }

    /// <summary>
    /// The child's handler goes under the parent's inner node rather than its handler, so it takes
    /// on the parent's content offset.
    /// </summary>
    public bool SetRenderingParent(PixelElement parent)
    {
        if (parent != null && parent.inner != null)
        {
            handler.SetParent(parent.inner);
            return true;
        }
        return false;
    }

    public bool IsRenderingChildOf(PixelElement parent)
    {
        if (parent != null && parent.inner != null)
        {
            return handler.parent == parent.inner;
        }
        return false;
    }

    public bool RemoveRenderingParent(PixelElement parent)
    {
        if (!IsRenderingChildOf(parent))
        {
            return false;
        }
        handler.ResetParent();
        return true;
    }

    /// <summary>
    /// In Unity UI the last sibling draws on top of the others and the first draws beneath them.
    /// </summary>
    public void ToFront()
    {
        handler.rectTransform.SetAsLastSibling();
    }

    public void ToBack()
    {
        handler.rectTransform.SetAsFirstSibling();
    }
}
