/*
 * Keeps the shared selection lists and turns mouse buttons into selection changes and orders. Each
 * frame, a left press clears the selection unless the pointer is over a non-controllable
 * Interactable or a UI element. A right press counts the selected IControlable objects into
 * orderGiven, then passes the world point under the cursor to each of them. Static helpers cast
 * the mouse position onto the ground plane or onto colliders using Camera.main.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class RTSController : MonoBehaviour
{
    /// <summary>
    /// Horizontal plane through the origin with an upward normal, that is, the ground at y = 0.
    /// </summary>
    private static Plane plane = new Plane(Vector3.up, 0);

    public static List<UnityEngine.GameObject> teamPawnBuffer = new List<UnityEngine.GameObject>();
    public static List<UnityEngine.GameObject> selectedObjects = new List<UnityEngine.GameObject>();
    public static List<UnityEngine.GameObject> previousSelectedObjects = new List<UnityEngine.GameObject>();
    public static int orderGiven = 0;
    public Vector3 worldPosition;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && IsDeselectOnClick())
        {
            Interactable.DeselectCurrents();
        }

        if (Input.GetMouseButtonDown(1))
        {
            if (selectedObjects != null && selectedObjects.Count > 0)
            {
                UpdatePawnReceivedOrderCount();
                // Runs over a copy so that handlers that change selectedObjects do not break the
                // enumeration.
                List<GameObject> selectedObjectsCopy = selectedObjects.ToList();
                foreach (GameObject currentObject in selectedObjectsCopy)
                {
                    if (currentObject.TryGetComponent(out IControlable controlable))
                    {
                        controlable.OnRightClick(GetMousePositionCollider());
                    }
                }
            }
        }
    }

    /// <summary>
    /// If the ray misses the plane, for example when it points away from it or runs parallel, the
    /// result is Vector3.zero. A miss therefore cannot be told apart from a click at the origin.
    /// </summary>
    public static Vector3 GetMousePositionGroundLevel()
    {
        Vector3 result;
        float distance;
        //Create a Ray on the tapped / clicked position
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        //If the ray hits the plane...
        if (plane.Raycast(ray, out distance))
        {
            //Get the point that is clicked
            result = ray.GetPoint(distance);
        }
        else
        {
            result = new Vector3();
        }
        return result;
    }

    public static Vector3 GetMousePositionCollider()
    {
        Vector3 result;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        // Hits beyond 1000 units count as a miss and return Vector3.zero.
        if (Physics.Raycast(ray, out hit, 1000f))
        {
            result = hit.point;
        }
        else
        {
            result = new Vector3();
        }
        return result;
    }

    public static void RemoveObjectFromSelections(GameObject gameObject)
    {
        selectedObjects.Remove(gameObject);
    }

    public static void SelectCurrentParty()
    {
    }

    /// <summary>
    /// Example: with 3 selected objects of which 2 have an IControlable, orderGiven becomes 2.
    /// </summary>
    public static void UpdatePawnReceivedOrderCount()
    {
        orderGiven = 0;
        List<GameObject> selectedObjectsCopy = selectedObjects.ToList();
        foreach (GameObject currentObject in selectedObjectsCopy)
        {
            if (currentObject.TryGetComponent(out IControlable controlable))
            {
                orderGiven++;
            }
        }
    }

    public static void CancelSelectedPawnOrder()
    {
    }

    public static void IssueSearchOrderToSelected()
    {
    }
    
    /// <summary>
    /// Interactable hover is checked before UI hover. Over a controllable object the selection is
    /// cleared, over a non-controllable one it is kept, over UI it is kept, and over empty space it
    /// is cleared.
    /// </summary>
    public static bool IsDeselectOnClick()
    {
        if (Interactable.isHoveringInteractable && Interactable.currentHoveringInteractable.isControlable)
        {
            return true;
        }
        if (Interactable.isHoveringInteractable && !Interactable.currentHoveringInteractable.isControlable)
        {
            return false;
        }
        if (InteractableUI.isHoveringInteractable)
        {
            return false;
        }
        return true;
    }
}
