using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Orders the two families of store UI, the floating game windows (movable PixelWindows) and the
/// paper panels: the family the player touched last draws on top. A shown movable window is moved
/// from its home under the window canvas onto the raised canvas, a root canvas laid out like the
/// window root; bringing the windows to the front sorts that canvas just above the paper canvas,
/// bringing the panels to the front sorts it just below. A hidden or destroyed window goes back home.
/// Windows docked on the letterbox dock are left where they are.
/// </summary>
public static class UIFamilyLayer
{
    private static Canvas raisedCanvas;
    private static RectTransform raisedRoot;
    private static bool raisedActive = true;
    private static bool windowsInFront = true;
    private static readonly Dictionary<PixelWindow, Transform> homes = new Dictionary<PixelWindow, Transform>();

    /// <summary>The canvas holding the raised floating windows; null until a window was raised in this scene.</summary>
    public static Canvas RaisedCanvas => raisedCanvas;

    /// <summary>Raises the window onto the raised canvas, on top of the other windows, and puts the windows above the panels.</summary>
    public static void BringWindowsToFront(PixelWindow window)
    {
        windowsInFront = true;
        if (window != null && window.handler != null && EnsureRaisedCanvas())
        {
            RectTransform rect = window.handler.rectTransform;
            Transform parent = rect.parent;
            bool docked = LetterboxManager.DockRoot != null && parent == LetterboxManager.DockRoot;
            if (!docked && parent != raisedRoot)
            {
                homes[window] = parent;
                rect.SetParent(raisedRoot, false);
            }
            if (rect.parent == raisedRoot) rect.SetAsLastSibling();
        }
        ApplyOrder();
    }

    /// <summary>Puts the paper panels above the floating windows.</summary>
    public static void BringPanelsToFront()
    {
        windowsInFront = false;
        ApplyOrder();
    }

    /// <summary>Returns a raised window to the parent it was raised from.</summary>
    public static void ReleaseWindow(PixelWindow window)
    {
        if (window == null || !homes.TryGetValue(window, out Transform home)) return;
        homes.Remove(window);
        if (window.handler == null) return;
        RectTransform rect = window.handler.rectTransform;
        if (rect.parent == raisedRoot && home != null) rect.SetParent(home, false);
    }

    /// <summary>Shows or hides the raised windows together (off while shooting or magnifying).</summary>
    public static void SetRaisedCanvasActive(bool active)
    {
        raisedActive = active;
        if (raisedCanvas != null) raisedCanvas.gameObject.SetActive(active);
    }

    /// <summary>Gives the raised canvas the window canvas's scale, after the UI scale changed.</summary>
    public static void SyncScale()
    {
        Canvas windowCanvas = WindowCanvas();
        if (raisedCanvas != null && windowCanvas != null) raisedCanvas.scaleFactor = windowCanvas.scaleFactor;
    }

    private static Canvas WindowCanvas() => RenderHandler.current != null ? RenderHandler.current.windowUICanvas : null;

    private static Canvas PaperCanvas()
    {
        GameObject paper = StoreUIManager.Instance != null ? StoreUIManager.Instance.paperUICanvasObject : null;
        Canvas canvas = paper != null ? paper.GetComponentInParent<Canvas>(true) : null;
        return canvas != null ? canvas.rootCanvas : null;
    }

    private static bool EnsureRaisedCanvas()
    {
        if (raisedCanvas != null) return true;
        // The canvas of a scene that was unloaded is gone, and so are the windows it held.
        homes.Clear();
        Canvas windowCanvas = WindowCanvas();
        if (windowCanvas == null || RenderHandler.current.windowRoot == null) return false;

        GameObject canvasObject = new GameObject("RaisedWindowCanvas", typeof(RectTransform));
        raisedCanvas = canvasObject.AddComponent<Canvas>();
        raisedCanvas.renderMode = windowCanvas.renderMode;
        raisedCanvas.worldCamera = windowCanvas.worldCamera;
        raisedCanvas.planeDistance = windowCanvas.planeDistance;
        raisedCanvas.scaleFactor = windowCanvas.scaleFactor;
        canvasObject.AddComponent<GraphicRaycaster>();

        // Laid out like the window root, so a window keeps its anchored position when it moves over.
        RectTransform home = RenderHandler.current.windowRoot.rectTransform;
        GameObject rootObject = new GameObject("RaisedWindows", typeof(RectTransform));
        raisedRoot = rootObject.GetComponent<RectTransform>();
        raisedRoot.SetParent(canvasObject.transform, false);
        raisedRoot.anchorMin = home.anchorMin;
        raisedRoot.anchorMax = home.anchorMax;
        raisedRoot.pivot = home.pivot;
        raisedRoot.sizeDelta = home.sizeDelta;
        raisedRoot.anchoredPosition = home.anchoredPosition;
        canvasObject.SetActive(raisedActive);
        return true;
    }

    private static void ApplyOrder()
    {
        if (raisedCanvas == null) return;
        Canvas windowCanvas = WindowCanvas();
        Canvas paperCanvas = PaperCanvas();
        int baseOrder = windowCanvas != null ? windowCanvas.sortingOrder : 0;
        if (paperCanvas == null) { raisedCanvas.sortingOrder = baseOrder + 1; return; }
        raisedCanvas.sortingOrder = windowsInFront
            ? Mathf.Max(baseOrder, paperCanvas.sortingOrder) + 1
            : Mathf.Max(baseOrder, paperCanvas.sortingOrder - 1);
    }
}
