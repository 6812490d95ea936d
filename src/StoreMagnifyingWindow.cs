using UnityEngine;

public class StoreMagnifyingWindow : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Input is read only while magnifying mode is on.
        if (StoreUIManager.Instance.isMagnifyingMode == false) return;

        // A secondary click leaves the mode, and the left click is ignored on that frame.
        if (KeyBindHelper.GetKeyDown("secondary_click") == true)
        {
            StoreUIManager.Instance.ExitMagnifyingMode();
            return;
        }

        if (Input.GetMouseButtonDown(0) == true)
        {
            // Left clicks over the store UI, or while any panel is being dragged, do not toggle
            // the zoom.
            if (StoreUIManager.Instance.hoveringStoreUI || UIDragHandler.isDraggingAnyUI)
                return;

            StoreUIManager.Instance.ToggleMagnifyZoom();
        }
    }
}
