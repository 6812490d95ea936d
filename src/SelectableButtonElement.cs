/*
 * Builds a selectable element with one text render node under the shared handler. Every state hook
 * and Validate are empty, so hover, press, selection, enabling and visibility changes only update
 * the base class flags.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// UI element that act as materials sprites button (UI).
/// </summary>
public class SelectableButtonElement : SelectableElement
{
    public TreeNodeRender buttonSprite { get; }
    public SelectableButtonElement() : base()
    {
        buttonSprite = TreeNodeRender.InstantiateText().SetParent(inner);
    }

    public override void Validate()
    {
    }

    protected override void OnHover()
    {
    }

    protected override void OnPress()
    {
    }

    protected override void OnDefocus()
    {
    }

    protected override void OnSelect()
    {
    }

    protected override void OnDeselect()
    {
    }

    protected override void OnReset()
    {
    }

    protected override void OnDisable()
    {
    }

    protected override void OnEnable()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnShow()
    {
    }
}
