/*
 * Dispatches input to registered InputActionHandler components in order of descending priority.
 * Awake publishes the instance through the static current field, and handlers add themselves on
 * Start. Each frame, every handler is checked first. Then each handler gets, in turn, releases,
 * presses, mouse movement, scroll and an update call. An update that returns true ends dispatch
 * for that frame. The Reset helpers call UpdateReset on part of the list, based on the order from
 * the last sort.
 */
using System.Collections.Generic;
using UnityEngine;

public class InputActionManager : MonoBehaviour
{
    public static InputActionManager current;

    public List<InputActionHandler> actionHandlers = new List<InputActionHandler>();

    private Vector3 lastMousePosition;

    /// <summary>
    /// Scratch sets that are cleared and refilled for each handler, so their contents are valid
    /// only during that handler's dispatch.
    /// </summary>
    private ISet<KeyCode> tempKeysPressed = new HashSet<KeyCode>();
    private ISet<KeyCode> tempKeysReleased = new HashSet<KeyCode>();


    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private void Awake()
    {
        current = this;
    }

    private void Start()
    {
        lastMousePosition = Vector3.zero;
    }

    public bool Add(InputActionHandler actionHandler)
    {
        if (actionHandlers.Contains(actionHandler))
        {
            return false;
        }

        actionHandlers.Add(actionHandler);

        return true;
    }

    /// <summary>
    /// Resets every handler after the given one, not the handler itself. If it is not in the list,
    /// nothing is reset.
    /// </summary>
    public void ResetAfter(InputActionHandler actionHandler)
    {
        var currentActive = false;
        for (var i = 0; i < actionHandlers.Count; i++)
        {
            if (currentActive)
            {
                actionHandlers[i].UpdateReset();
            }

            if (actionHandlers[i] == actionHandler)
            {
                currentActive = true;
            }
        }
    }

    /// <summary>
    /// Resets every handler before the given one, not the handler itself. If it is not in the list,
    /// every handler is reset.
    /// </summary>
    public void ResetBefore(InputActionHandler actionHandler)
    {
        var currentActive = true;
        for (var i = 0; i < actionHandlers.Count; i++)
        {
            if (actionHandlers[i] == actionHandler)
            {
                currentActive = false;
            }

            if (currentActive)
            {
                actionHandlers[i].UpdateReset();
            }
        }
    }

    public void ResetExcept(InputActionHandler actionHandler)
    {
        for (var i = 0; i < actionHandlers.Count; i++)
        {
            if (actionHandlers[i] != actionHandler)
            {
                actionHandlers[i].UpdateReset();
            }
        }
    }

    private void Update()
    {
        var mousePosition = Input.mousePosition;
        // lastMousePosition starts at zero, so on the first frame the delta equals the full mouse
        // position.
        var deltaMousePosition = mousePosition - lastMousePosition;

        // Highest priority first. List.Sort is not stable, so handlers with equal priority may
        // change order between frames.
        actionHandlers.Sort((a, b) => b.priority.CompareTo(a.priority));

        for (var i = 0; i < actionHandlers.Count; i++)
        {
            actionHandlers[i].Check();
        }

        for (var i = 0; i < actionHandlers.Count; i++)
        {
            // Key sets are rebuilt from each handler's own listener list, so a handler only sees
            // the keys it listens for.
            UpdateKeys(actionHandlers[i].keyListeners);
            actionHandlers[i].UpdateRelease(tempKeysReleased);
            actionHandlers[i].UpdatePress(tempKeysPressed);

            actionHandlers[i].UpdateMouseMove(mousePosition, deltaMousePosition);
            actionHandlers[i].UpdateMouseScroll(Input.mouseScrollDelta);

            var result = actionHandlers[i].UpdateUpdate();
            if (result)
            {
                break;
            }
        }

        // Updated after the loop, so an early break still records this frame's position.
        lastMousePosition = Input.mousePosition;
    }

    private void UpdateKeys(List<KeyCode> keyListeners)
    {
        tempKeysPressed.Clear();
        tempKeysReleased.Clear();
        // Keyboard presses are suppressed while typing or while hotkeys are suppressed; mouse
        // presses only while hotkeys are suppressed. Releases are always recorded, so handlers
        // still see key-ups they would otherwise miss.
        var suppressed = StoreUIManager.IsAnyTyping() || KeyBindHelper.SuppressHotkeys;
        foreach (var key in keyListeners)
        {
            if (!suppressed && Input.GetKeyDown(key))
            {
                tempKeysPressed.Add(key);
            }

            if (Input.GetKeyUp(key))
            {
                tempKeysReleased.Add(key);
            }

            // Mouse key codes are also checked through the mouse button API; the sets hold each
            // key only once, even when both checks report it.
            if (!KeyBindHelper.SuppressHotkeys && GetMouseKeyDown(key))
            {
                tempKeysPressed.Add(key);
            }

            if (GetMouseKeyUp(key))
            {
                tempKeysReleased.Add(key);
            }
        }
    }
    
    public void Reset()
    {
        tempKeysPressed.Clear();
        tempKeysReleased.Clear();
    }

    private bool GetMouseKeyDown(KeyCode code)
    {
        switch (code)
        {
            case KeyCode.Mouse0: return Input.GetMouseButtonDown(0);
            case KeyCode.Mouse1: return Input.GetMouseButtonDown(1);
            case KeyCode.Mouse2: return Input.GetMouseButtonDown(2);
            case KeyCode.Mouse3: return Input.GetMouseButtonDown(3);
            case KeyCode.Mouse4: return Input.GetMouseButtonDown(4);
            case KeyCode.Mouse5: return Input.GetMouseButtonDown(5);
            case KeyCode.Mouse6: return Input.GetMouseButtonDown(6);
            default:             return false;
        }
    }

    private bool GetMouseKeyUp(KeyCode code)
    {
        switch (code)
        {
            case KeyCode.Mouse0: return Input.GetMouseButtonUp(0);
            case KeyCode.Mouse1: return Input.GetMouseButtonUp(1);
            case KeyCode.Mouse2: return Input.GetMouseButtonUp(2);
            case KeyCode.Mouse3: return Input.GetMouseButtonUp(3);
            case KeyCode.Mouse4: return Input.GetMouseButtonUp(4);
            case KeyCode.Mouse5: return Input.GetMouseButtonUp(5);
            case KeyCode.Mouse6: return Input.GetMouseButtonUp(6);
            default:             return false;
        }
    }
}
