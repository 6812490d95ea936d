using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the game in a 16:9 area centred on the screen, with bars on the other sides: the game
/// area is the largest 16:9 rectangle that fits (in screen pixels, y from the bottom), every
/// camera drawing to the screen gets it as its viewport, and while there are bars a full-screen
/// dock canvas (<see cref="DockCanvas"/>/<see cref="DockRoot"/>) lets panels, windows and tooltips
/// go over them. <see cref="LayoutChanged"/> fires after each <see cref="Refresh"/>; a change of the
/// screen size refreshes on its own. <see cref="RunNextUpdate"/> defers work to the next frame.
/// </summary>
public class LetterboxManager : MonoBehaviour
{
    public const float TARGET_ASPECT = 16f / 9f;

    /// <summary>Fired after the game area or the dock canvas changed.</summary>
    public static event Action LayoutChanged;

    public static int GameAreaX { get { EnsureLayout(); return gameAreaX; } }
    public static int GameAreaY { get { EnsureLayout(); return gameAreaY; } }
    public static int GameAreaWidth { get { EnsureLayout(); return gameAreaWidth; } }
    public static int GameAreaHeight { get { EnsureLayout(); return gameAreaHeight; } }

    /// <summary>The full-screen overlay canvas above the bars; null while there are no bars.</summary>
    public static Canvas DockCanvas { get { EnsureLayout(); return dockCanvas; } }
    /// <summary>The stretched root under <see cref="DockCanvas"/> (top-left pivot); null with it.</summary>
    public static RectTransform DockRoot { get { EnsureLayout(); return dockRoot; } }

    private const int DOCK_SORTING_ORDER = 30000;

    private static LetterboxManager runner;
    private static bool laidOut;
    private static int gameAreaX, gameAreaY, gameAreaWidth, gameAreaHeight;
    private static int screenWidth, screenHeight;
    private static Canvas dockCanvas;
    private static RectTransform dockRoot;
    private static List<Action> nextUpdate = new List<Action>();
    private static readonly Dictionary<Camera, float> intendedSizes = new Dictionary<Camera, float>();

    /// <summary>Runs the action at the start of the next Update (a frame later), once.</summary>
    public static void RunNextUpdate(Action action)
    {
        if (action == null) return;
        EnsureRunner();
        nextUpdate.Add(action);
    }

    /// <summary>Recomputes the game area from the screen size, applies it and fires <see cref="LayoutChanged"/>.</summary>
    public static void Refresh()
    {
        EnsureRunner();
        laidOut = true;
        screenWidth = Mathf.Max(1, Screen.width);
        screenHeight = Mathf.Max(1, Screen.height);
        if ((float)screenWidth / screenHeight > TARGET_ASPECT)
        {
            // Wider than 16:9: bars left and right.
            gameAreaHeight = screenHeight;
            gameAreaWidth = Mathf.Min(screenWidth, Mathf.RoundToInt(screenHeight * TARGET_ASPECT));
        }
        else
        {
            // Taller than (or exactly) 16:9: bars above and below.
            gameAreaWidth = screenWidth;
            gameAreaHeight = Mathf.Min(screenHeight, Mathf.RoundToInt(screenWidth / TARGET_ASPECT));
        }
        gameAreaX = (screenWidth - gameAreaWidth) / 2;
        gameAreaY = (screenHeight - gameAreaHeight) / 2;

        Rect viewport = new Rect((float)gameAreaX / screenWidth, (float)gameAreaY / screenHeight,
            (float)gameAreaWidth / screenWidth, (float)gameAreaHeight / screenHeight);
        foreach (Camera camera in Camera.allCameras)
        {
            if (camera.targetTexture != null) continue;
            camera.rect = viewport;
            if (camera.orthographic) camera.orthographicSize = GetIntendedOrthographicSize(camera);
        }

        bool bars = gameAreaWidth < screenWidth || gameAreaHeight < screenHeight;
        if (bars) EnsureDock();
        else DestroyDock();
        LayoutChanged?.Invoke();
    }

    /// <summary>The orthographic size the game asked for this camera (its current size until one is set).</summary>
    public static float GetIntendedOrthographicSize(Camera camera)
    {
        if (camera == null) return 0f;
        return intendedSizes.TryGetValue(camera, out float size) ? size : camera.orthographicSize;
    }

    /// <summary>Sets the camera's orthographic size and keeps it as the size to restore after a layout change.</summary>
    public static void SetIntendedOrthographicSize(Camera camera, float size)
    {
        if (camera == null) return;
        intendedSizes[camera] = size;
        camera.orthographicSize = size;
    }

    private static void EnsureLayout()
    {
        if (!laidOut) Refresh();
    }

    private static void EnsureRunner()
    {
        if (runner != null) return;
        GameObject host = new GameObject("LetterboxManager");
        DontDestroyOnLoad(host);
        runner = host.AddComponent<LetterboxManager>();
    }

    private static void EnsureDock()
    {
        if (dockCanvas != null) return;
        GameObject canvasObject = new GameObject("LetterboxDock", typeof(RectTransform));
        DontDestroyOnLoad(canvasObject);
        dockCanvas = canvasObject.AddComponent<Canvas>();
        dockCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        dockCanvas.sortingOrder = DOCK_SORTING_ORDER;
        dockCanvas.scaleFactor = 1f;
        canvasObject.AddComponent<GraphicRaycaster>();

        GameObject rootObject = new GameObject("DockRoot", typeof(RectTransform));
        dockRoot = rootObject.GetComponent<RectTransform>();
        dockRoot.SetParent(canvasObject.transform, false);
        dockRoot.anchorMin = Vector2.zero;
        dockRoot.anchorMax = Vector2.one;
        dockRoot.pivot = new Vector2(0f, 1f);
        dockRoot.offsetMin = Vector2.zero;
        dockRoot.offsetMax = Vector2.zero;
    }

    private static void DestroyDock()
    {
        if (dockCanvas != null) Destroy(dockCanvas.gameObject);
        dockCanvas = null;
        dockRoot = null;
    }

    private void Awake()
    {
        if (runner == null) runner = this;
    }

    private void Update()
    {
        if (runner != this) return;
        if (laidOut && (Screen.width != screenWidth || Screen.height != screenHeight)) Refresh();
        if (nextUpdate.Count == 0) return;
        // Actions queued while these run wait for the following update.
        List<Action> due = nextUpdate;
        nextUpdate = new List<Action>();
        foreach (Action action in due)
        {
            try { action(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    private void OnDestroy()
    {
        if (runner == this) runner = null;
    }
}
