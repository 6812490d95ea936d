using UnityEngine;

public class StoreUI : MonoBehaviour
{
    public bool isPaperUI;
    public string identifier;

    [Header("Zoom (per-save)")]
    public bool zoomable;
    /// <summary>
    /// Transform to scale for zoom; if null, uses this GameObject's transform.
    /// If a UIDragHandler exists on this GameObject, the zoom scale is applied
    /// as its home scale and multiplied by its DockScaleRatio.
    /// </summary>
    public Transform zoomRoot;
    const int ZoomLevelCount = 3;
    private int currentZoomLevel = 1;
    public float zoomScaleNormal = 1.0f;
    public float zoomScaleAlt = 0.5f;
    public float zoomScaleAlt2 = 0.75f;

    public void OnEnable()
    {
        if (isPaperUI)
        {
            // A paper window opens on top of its siblings and, on disable, drops to the back.
            transform.SetAsLastSibling();
        }

        if (zoomable)
            ApplyZoom(GetSavedZoom());
    }

    // Saved zoom level for this identifier. Missing/unknown falls back to 1.
    int GetSavedZoom()
    {
        // Without an identifier or a PlayerStore the zoom is not persisted, and the in-memory
        // level is used so toggling still cycles.
        if (string.IsNullOrEmpty(identifier) || PlayerStore.Instance == null) return currentZoomLevel;
        var levels = PlayerStore.Instance.storeUIZoomLevels;
        // An identifier with no saved entry starts at level 1.
        return levels != null && levels.TryGetValue(identifier, out int z) ? z : 1;
    }

    public void ToggleZoom()
    {
        // Cycles 1 → 2 → 3 → 1.
        int newLevel = (GetSavedZoom() % ZoomLevelCount) + 1;
        if (!string.IsNullOrEmpty(identifier) && PlayerStore.Instance != null)
            PlayerStore.Instance.storeUIZoomLevels[identifier] = newLevel;
        ApplyZoom(newLevel);
    }

    void ApplyZoom(int level)
    {
        currentZoomLevel = level;

        Transform target = (zoomRoot != null) ? zoomRoot : transform;
        // Level 2 uses zoomScaleAlt, 3 uses zoomScaleAlt2, and 1 or any other value uses the
        // normal scale.
        float targetScale = level == 3 ? zoomScaleAlt2 : (level == 2 ? zoomScaleAlt : zoomScaleNormal);

        // When zooming this object itself, tell the drag handler the new home
        // scale and account for the dock scale while docked.
        var handler = GetComponent<UIDragHandler>();
        if (target == transform && handler != null)
        {
            // The home scale is set first so a docked panel returns home at this zoom; example:
            // ratio 2 and scale 0.5 give a local scale of 1.
            handler.SetHomeScale(targetScale);
            targetScale *= handler.DockScaleRatio;
        }

        Vector3 s = target.localScale;
        // Only x and y are zoomed; z is kept.
        target.localScale = new Vector3(targetScale, targetScale, s.z);
    }

    public void OnDisable()
    {
        if (isPaperUI)
        {
            transform.SetAsFirstSibling();
        }
        if (StoreUIManager.Instance != null)
        {
            StoreUIManager.Instance.CloseUI(identifier);
        }
    }
}
