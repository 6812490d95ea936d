using UnityEngine;

/// <summary>
/// UI element that can be selected, focused, hovered and pressed. It is also marked disable if commonly provided action is not available (in current state). 
/// </summary>
public abstract class SelectableElement : PixelElement, TooltipListener
{
    public abstract void Validate();
    /// <summary>
    /// Hover and press exclude each other; selection is tracked separately in isSelected.
    /// </summary>
    protected enum PreStatus
    {
        None, Hover, Press
    }
    protected abstract void OnDefocus();
    protected abstract void OnHover();
    protected abstract void OnPress();
    protected abstract void OnSelect();
    protected abstract void OnDeselect();
    protected abstract void OnReset();
    protected abstract void OnDisable();
    protected abstract void OnEnable();
    protected abstract void OnHide();
    protected abstract void OnShow();
    public bool canResize => false;
    public int widthPixels { get; protected set; }
    public int heightPixels { get; protected set; }
    public TreeNodeRender handler { get; private set; }
    public RectTransform rectTransform => handler.rectTransform;
    public TreeNodeRender inner => handler;
    public float holdDuration { get; private set; } = 1.25f;

    public SelectableElement(string treeNodeName = null)
    {
        // The node is named "SelectableElement", with the given name in brackets when one is
        // passed.
        handler = TreeNodeRender.Instantiate(this, "SelectableElement" + (treeNodeName != null ? " (" + treeNodeName + ")" : ""));
    }

    public virtual void ResizePixels(int width, int height)
    {
        // No clamping here; WidthPixelsClamp and HeightPixelsClamp are not applied.
        widthPixels = width;
        heightPixels = height;
        Validate();
    }

    protected PreStatus currentPreStatus { get; private set; } = PreStatus.None;
    public bool isSelected { get; private set; } = false;
    public bool requiresHold { get; private set; } = false;

    public SelectableElement SetRequiresHold(bool value, float duration = 1.25f)
    {
        requiresHold = value;
        // Zero or a negative duration keeps the previous one.
        if (duration > 0)
        {
            holdDuration = duration;
        }
        return this;
    }

    /// <summary>
    /// Sets the status to hover if possible.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    public bool Hover()
    {
        // OnHover runs before the status changes, so it still sees the previous status; Press and
        // Defocus follow the same order. Nothing here checks isDisabled or isHidden.
        if (currentPreStatus != PreStatus.Hover)
        {
            OnHover();
            currentPreStatus = PreStatus.Hover;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the status to press if possible.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    public bool Press()
    {
        if (currentPreStatus != PreStatus.Press)
        {
            OnPress();
            currentPreStatus = PreStatus.Press;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the status to none if possible.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    public bool Defocus()
    {
        if (currentPreStatus != PreStatus.None)
        {
            OnDefocus();
            currentPreStatus = PreStatus.None;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the status to selected if possible.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    public bool Select()
    {
        // Unlike Hover, the flag is set before OnSelect runs, so the hook sees isSelected true.
        if (!isSelected)
        {
            isSelected = true;
            OnSelect();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the status to none if possible.
    /// </summary>
    /// <returns>True if successful, false otherwise</returns>
    public bool Deselect()
    {
        if (isSelected)
        {
            isSelected = false;
            OnDeselect();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets the status to none.
    /// </summary>
    public void Reset()
    {
        // Each step fires its hook only if that state was set; OnReset always runs.
        Deselect();
        Defocus();
        OnReset();
    }

    public bool isDisabled { get; private set; } = false;
    public bool isHidden { get; private set; } = false;

    /// <summary>
    /// If passed true, runs your Disable(). Else, runs your Enable().
    /// </summary>
    public void SetDisabled(bool isDisabled)
    {
        if (isDisabled)
        {
            Disable();
        }
        else
        {
            Enable();
        }
    }

    /// <summary>
    /// Disables the object, and resets it to none state (no hover, press, not selected).
    /// </summary>
    public bool Disable()
    {
        if (!isDisabled)
        {
            // The flag is set before Reset, so OnDeselect and OnDefocus already see the new state,
            // and OnDisable runs last. Enable, Hide and Show follow the same order.
            isDisabled = true;
            Reset();
            OnDisable();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Enables the object, and resets it to none state (no hover, press, not selected).
    /// </summary>
    public bool Enable()
    {
        if (isDisabled)
        {
            isDisabled = false;
            Reset();
            OnEnable();
            return true;
        }
        return false;
    }

    /// <summary>
    /// If passed true, runs your Hide(). Else, runs your Show().
    /// </summary>
    public void SetHidden(bool isHidden)
    {
        if (isHidden)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }
    /// <summary>
    /// Hides the object, and resets it to none state (no hover, press, not selected).
    /// </summary>
    public bool Hide()
    {
        if (!isHidden)
        {
            isHidden = true;
            Reset();
            OnHide();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the object, and resets it to none state (no hover, press, not selected).
    /// </summary>
    public bool Show()
    {
        if (isHidden)
        {
            isHidden = false;
            Reset();
            OnShow();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Off by default: no tooltip and null text unless overridden.
    /// </summary>
    public virtual bool HasTooltip()
    {
        return false;
    }

    public virtual RichText GetTooltip()
    {
        return null;
    }

    public virtual RichText GetTooltipAdvanced()
    {
        // Falls back to the plain tooltip unless overridden.
        return GetTooltip();
    }

    public bool Attach(PixelElement element)
    {
        return false;
    }

    public bool Detach(PixelElement element)
    {
        return false;
    }

    public int XClamp(int x)
    {
        return 0;
    }

    public int YClamp(int y)
    {
        return 0;
    }

    public int WidthPixelsClamp(int width)
    {
        return width;
    }

    public int HeightPixelsClamp(int height)
    {
        return height;
    }
}
