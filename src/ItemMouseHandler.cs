/*
 * Highlights the inventory slot of the item under the pointer and scrolls a grid inventory when
 * the wheel is used over one of its items. A press records the item under the pointer and release
 * clears it. The highlight is recomputed only when the hovered or pressed item changes: it is
 * yellow while merely hovering, and over the pressed item it turns green if the item may be
 * removed, red if not.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ItemMouseHandler : EmptyActionHandler
{
    public static ItemMouseHandler current;
    
    [SerializeField] public KeyCode key;
    private GameItem currentItem;
    /// <summary>
    /// Values from the previous update, compared to skip recomputing an unchanged highlight.
    /// </summary>
    private GameItem previousItem;
    private GameItem previousPressedItem;
    private HighlightManager highlightManager = new HighlightManager();

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    public override List<KeyCode> keyListeners => new KeyCode[] { key }.ToList();

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        GameItem newItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition, null);
        currentItem = newItem;
    }

    protected override void OnEventRelease(ISet<KeyCode> keysPressed)
    {
        currentItem = null;
    }

    protected override void OnEventMouseScroll(Vector2 scrollDelta)
    {
        // Scrolls only when the pointer is over an item inside a GameGridScrollableInventory;
        // empty space does nothing.
        GameItem item = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
        GameGridScrollableInventory gim = item?.parentInventory as GameGridScrollableInventory;
        if (gim != null)
        {
            gim.Scroll(scrollDelta);
        }
    }

    protected override bool OnEventUpdate()
    {
        GameItem newItem = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
        // Recomputed only when the hovered item or the pressed item changes.
        if (newItem != previousItem || currentItem != previousPressedItem)
        {
            highlightManager.Clear();
            SlotMarker slot = newItem?.GetIncompleteSlotInInventory();
            RenderHandler.BackgroundColor color = RenderHandler.BackgroundColor.Red;
            if (slot != null)
            {
                // Green requires the item to allow removal and to have at least one unit
                // removable.
                if (newItem.MayRemove() && newItem.MaxNumRemove() > 0)
                {
                    color = RenderHandler.BackgroundColor.Green;
                }
            }

            // The removal colour shows only when the pressed item is the one hovered; any other
            // hover gets Yellow.
            highlightManager.Try(slot, currentItem == newItem ? color : RenderHandler.BackgroundColor.Yellow);
        }

        previousItem = newItem;
        previousPressedItem = currentItem;

        return base.OnEventUpdate();
    }

    protected override void OnEventReset()
    {
        highlightManager.Clear();
        currentItem = null;
    }
}
