/*
 * On a key press, passes the item under the mouse to callback. Nothing happens when callback is
 * unset or no item is hit.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class RecipeSelectHandler : EmptyActionHandler
{
    public static RecipeSelectHandler current;
    [SerializeField] public KeyCode key;
    /// <summary>
    /// Not serialized; other code assigns it at runtime, and it stays in place across presses until
    /// replaced.
    /// </summary>
    [NonSerialized] public Action<GameItem> callback;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    void Awake()
    {
        current = this;
    }

    public override List<KeyCode> keyListeners => new List<KeyCode> { key };

    protected override void OnEventPress(ISet<KeyCode> keysPressed)
    {
        if (keysPressed.Contains(key) && callback != null)
        {
            GameItem item = RenderHandler.RaycastElement<GameItem>(Input.mousePosition);
            if (item != null)
            {
                callback.Invoke(item);
            }
        }
    }
}
