/*
 * Detects mouse double clicks on the topmost TreeNodeRender under the pointer and reads digit
 * keys. Each frame, Update runs the double-click check and then clears the raycast cache, so
 * GetRayCast casts a ray at most once per frame and only when a click needs it. A first press
 * records the button and the node it hit and restarts a timer. A matching second press within the
 * threshold calls that node's OnPointerDoubleClick. ClearDoubleClickTarget only sets a static
 * flag, which the next check applies before it looks at any clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CustomEventHandler : MonoBehaviour
{
    public float doubleClickTimeThreshold = 0.5f;
    public static bool clearDoubleClickOnNextFrame;

    /// <summary>
    /// 100000 acts as "no first click pending", since it is far above any sensible threshold.
    /// </summary>
    private float timeDeltaSeconds = 100000f;

    private TreeNodeRender rayCastResult;
    private PointerEventData rayCastEventData;
    private bool hasRayCast;
    private PointerEventData.InputButton lastButtonDown;
    private TreeNodeRender lastHandlerClicked;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private void Awake()
    {
        clearDoubleClickOnNextFrame = false;
    }

    private void Start()
    {
    }

    private void Update()
    {
        HandleDoubleClickEvent();
        hasRayCast = false;
    }

    /// <summary>
    /// Right is checked before middle, and anything else, including no press at all, is reported as
    /// left.
    /// </summary>
    private PointerEventData.InputButton GetButtonDown()
    {
        if (Input.GetMouseButtonDown(1))
        {
            return PointerEventData.InputButton.Right;
        }

        if (Input.GetMouseButtonDown(2))
        {
            return PointerEventData.InputButton.Middle;
        }

        return PointerEventData.InputButton.Left;
    }

    private void UpdateRayCast()
    {
        var eventData = new PointerEventData(EventSystem.current)
        {
            position = Input.mousePosition,
            scrollDelta = Input.mouseScrollDelta,
            button = GetButtonDown()
        };
        var finalResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, finalResults);

        var highestDepth = -1;
        TreeNodeRender finalTarget = null;

        // Keeps the hit with the greatest depth; ties keep the earlier result, so depths 3, 5, 5
        // select the first node at depth 5. Hits with no TreeNodeRender are skipped.
        foreach (var result in finalResults)
        {
            var comp = result.gameObject.GetComponent<TreeNodeRender>();
            if (comp is null)
            {
                continue;
            }

            if (result.depth <= highestDepth)
            {
                continue;
            }

            highestDepth = result.depth;
            finalTarget = comp;
        }

        hasRayCast = true;
        rayCastResult = finalTarget;
        // The event data is cached with the result so the double-click handler receives the same
        // pointer data that found the target.
        rayCastEventData = eventData;
    }

    private TreeNodeRender GetRayCast()
    {
        if (!hasRayCast)
        {
            UpdateRayCast();
        }

        return rayCastResult;
    }

    private void HandleDoubleClickEvent()
    {
        if (clearDoubleClickOnNextFrame)
        {
            timeDeltaSeconds = 100000f;
            lastHandlerClicked = null;
            clearDoubleClickOnNextFrame = false;
        }

        if (Input.GetMouseButtonDown(0) ||
            Input.GetMouseButtonDown(1) ||
            Input.GetMouseButtonDown(2))
        {
            // A second click counts only with the same button on the same node (possibly none)
            // within the threshold in seconds.
            if (timeDeltaSeconds <= doubleClickTimeThreshold &&
                GetButtonDown() == lastButtonDown &&
                GetRayCast() == lastHandlerClicked)
            {
                if (!(GetRayCast() is null))
                {
                    GetRayCast().OnPointerDoubleClick(rayCastEventData);
                }

                // Resetting after a double click makes a third quick click start a new pair
                // instead of firing again.
                timeDeltaSeconds = 100000f;
                lastHandlerClicked = null;
            }
            else
            {
                lastButtonDown = GetButtonDown();
                lastHandlerClicked = GetRayCast();
                // The timer restarts at zero, and this frame's delta is added below, so the
                // interval is measured from the first click's frame.
                timeDeltaSeconds = 0f;
            }
        }

        timeDeltaSeconds += Time.deltaTime;
    }

    public static void ClearDoubleClickTarget()
    {
        clearDoubleClickOnNextFrame = true;
    }

    /// <summary>
    /// Returns the digit for a number key pressed this frame, with the top row checked before the
    /// keypad and lower digits first. It returns -1 when no digit was pressed.
    /// </summary>
    public static int GetNumberInput()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            return 0;
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            return 1;
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            return 2;
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            return 3;
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            return 4;
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            return 5;
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            return 6;
        }

        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            return 7;
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            return 8;
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            return 9;
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            return 0;
        }

        if (Input.GetKeyDown(KeyCode.Keypad1))
        {
            return 1;
        }

        if (Input.GetKeyDown(KeyCode.Keypad2))
        {
            return 2;
        }

        if (Input.GetKeyDown(KeyCode.Keypad3))
        {
            return 3;
        }

        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            return 4;
        }

        if (Input.GetKeyDown(KeyCode.Keypad5))
        {
            return 5;
        }

        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            return 6;
        }

        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            return 7;
        }

        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            return 8;
        }

        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            return 9;
        }

        return -1;
    }
}
