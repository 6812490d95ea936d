/*
 * Shows one sprite at its native pixel size, loaded from an atlas entry, a file path or a Sprite,
 * in a child node under the handler. Validate copies that native size into widthPixels and
 * heightPixels. Resize requests and size clamps return that size instead of the requested one.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpritePixelElement : PixelElement
{
    public readonly TreeNodeRender background;
    public bool canResize => false;
    public int widthPixels { get; private set; }
    public int heightPixels { get; private set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;

    public SpritePixelElement(string atlasPath, string spriteName)
    {
        handler = TreeNodeRender.Instantiate(this);

        background = TreeNodeRender.Instantiate().SetParent(handler);

        SetSprite(atlasPath, spriteName);

        background.image.enabled = true;

        this.Validate();
    }

    public SpritePixelElement(string spritePath)
    {
        handler = TreeNodeRender.Instantiate(this);

        background = TreeNodeRender.Instantiate().SetParent(handler);

        SetSprite(spritePath);

        background.image.enabled = true;

        this.Validate();
    }

    /// <summary>
    /// Hide and Show toggle the whole handler game object, so everything under it appears or
    /// disappears together.
    /// </summary>
    public void Hide()
    {
        handler.gameObject.SetActive(false);
    }

    public void Show()
    {
        handler.gameObject.SetActive(true);
    }

    /// <summary>
    /// In Unity UI the last sibling draws on top and the first draws beneath the others.
    /// </summary>
    public void ToFront()
    {
        handler.rectTransform.SetAsLastSibling();
    }

    public void ToBack()
    {
        handler.rectTransform.SetAsFirstSibling();
    }

    /// <summary>
    /// The arguments are ignored and the size is re-read from the sprite.
    /// </summary>
    public void ResizePixels(int width, int height)
    {
        this.Validate();
    }

    /// <summary>
    /// Only the image changes. widthPixels and heightPixels keep the old size until Validate runs.
    /// </summary>
    public void SetSprite(string atlasPath, string spriteName)
    {
        background.image.sprite = RenderHandler.LoadFromAtlas(atlasPath, spriteName);
        background.image.SetNativeSize();
    }

    public void SetSprite(string spritePath)
    {
        background.image.sprite = RenderHandler.LoadFromFile(spritePath);
        background.image.SetNativeSize();
    }

    public void SetSprite(Sprite sprite)
    {
        // A null sprite leaves the current one in place.
        if (sprite == null)
        {
            return;
        }
        background.image.sprite = sprite;
        background.image.SetNativeSize();
    }

    public void Validate()
    {
        background.image.SetNativeSize();
        this.widthPixels = (int)background.rectTransform.sizeDelta.x;
        this.heightPixels = (int)background.rectTransform.sizeDelta.y;
    }

    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public bool Attach(PixelElement element)
    {
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }

    /// <summary>
    /// Returns the current width whatever is requested.
    /// </summary>
    public int WidthPixelsClamp(int width)
    {
        return widthPixels;
    }

    public int HeightPixelsClamp(int height)
    {
        return heightPixels;
    }
}
