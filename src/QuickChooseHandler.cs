/*
 * Turns the cancel and confirm keys into one request that is handled on the next update. Cancel
 * takes priority over confirm in the same frame. A cancel goes to the store UI when it exists and
 * otherwise to each registered Cancelable in turn; a confirm goes to the Confirmables. Dispatch
 * stops at the first listener that returns true. Listeners are registered in OnEventInit, and that
 * order sets their priority.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuickChooseHandler : EmptyActionHandler
{
    public static QuickChooseHandler current;
    [SerializeField] public KeyCode cancelKey;
    [SerializeField] public KeyCode confirmKey;

    /// <summary>
    /// Kept in registration order, which is the order in which they are asked.
    /// </summary>
    private List<Cancelable> cancelables = new();
    private List<Confirmable> confirmables = new();

    private bool doCancel = false;
    private bool doConfirm = false;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    public override List<KeyCode> keyListeners => new List<KeyCode> { cancelKey, confirmKey };

    /// <summary>
    /// An object implementing both interfaces is added to both lists; anything else, including
    /// null, fails the type patterns and is ignored. Returns this so calls can be chained.
    /// </summary>
    public QuickChooseHandler Listen(object c)
    {
        if (c is Cancelable cancel)
            cancelables.Add(cancel);
        if (c is Confirmable confirm)
            confirmables.Add(confirm);
        return this;
    }

    protected override bool OnEventInit()
    {
        // Registration order here is overlay, item selection, windows, then drag, so an open
        // overlay takes a cancel before item equip mode does.
        Listen(OverlayHandler.current);
        Listen(ItemSelectHandler.current);
        Listen(WindowsHandler.current);
        Listen(ItemMouseDragHandler.current);
        return base.OnEventInit();
    }

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        // Flags only record the press; the work happens in OnEventUpdate.
        if (keysPressed.Contains(cancelKey))
            doCancel = true;
        if (keysPressed.Contains(confirmKey))
            doConfirm = true;
    }

    protected override void OnEventReset()
    {
        // Only the cancel flag is cleared here, so a pending confirm survives a reset.
        doCancel = false;
    }

    protected override bool OnEventUpdate()
    {
        if (doCancel)
        {
            bool result = false;

            // When the store UI exists, it resolves the escape itself
            // and the other Cancelables are not asked.
            if (StoreUIManager.Instance != null)
            {
                result = StoreUIManager.Instance.ResolveEscape();
            }
            else
            {
                foreach (Cancelable cancel in cancelables)
                {
                    if (cancel.Cancel())
                    {
                        result = true;
                        break;
                    }
                }
            }

            // Both flags are cleared, so a confirm pressed together with cancel is dropped.
            doCancel = false;
            doConfirm = false;
            return result;
        }
        else if (doConfirm)
        {
            bool result = false;
            foreach (Confirmable confirm in confirmables)
            {
                if (confirm.Confirm())
                {
                    result = true;
                    break;
                }
            }

            doCancel = false;
            doConfirm = false;
            return result;
        }

        return false;
    }

    public List<Cancelable> GetCancelables()
    {
        // Returns the live list, so changes made by a caller affect later dispatch.
        return cancelables;
    }
}
