using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Handles user interaction with the scratch-off ticket by simulating real-time paint-like erasure using a RenderTexture.
/// This version avoids per-frame pixel manipulation and graphics buffer uploads, instead rendering a soft-edged circle
/// into a mask using the GPU for high-performance scratch visuals.
/// </summary>
public class ScratchInput : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// The ticket image gets its own material copy in Awake, so each ticket's mask stays separate.
    /// </summary>
    [SerializeField]
    private RawImage ticketImage;        // UI image showing the ticket with mask applied

    public Material brushMaterialTemplate;         // Shared material used as template for mask rendering
    public Camera uiCamera;

    private RenderTexture mask;          // Render texture representing the scratch-away region
    private Material brushMaterialInstance; // Per-ticket material instance for mask drawing

    /// <summary>
    /// Static, so it is shared by every ticket. It is cleared by a release outside the ticket, by
    /// OnDisable and by ResetScratch.
    /// </summary>
    public static bool isScratching = false;
    private bool pointerInside = false;
    private RectTransform rectTransform;

    private const float BRUSH_RADIUS = 5f;
    /// <summary>
    /// Radius is in mask pixels. For example, a multiplier of 2 gives a radius of 10 on the
    /// 56-pixel mask.
    /// </summary>
    private static float BrushRadius => BRUSH_RADIUS * LotteryHelper.scratchRadiusMultiplier;
    private const int COMPLETION_CHECK_INTERVAL = 10; // Call CheckScratchCompletionInner() every N frames

    private bool hasLastPixel = false;
    private Vector2Int lastPixel;
    private bool revealed = false;

    private float revealThreshold = 0.75f;
    private Texture2D readbackTex;
    private int frameCounter = 0; // Tracks frame count for periodic checks
    public int slot;

    public int previousX = 0;
    public int previousY = 0;

    [SerializeField]
    private ScratchFlake flakePrefab;

    [SerializeField]
    private RectTransform flakeParent;

    private Vector2 lastScratchPos;
    private bool hasLastPos = false;
    private readonly List<ScratchFlake> flakePool = new List<ScratchFlake>();

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        // Create a render texture used as a mask (alpha channel = scratch-away)
        mask = new RenderTexture(56, 56, 0, RenderTextureFormat.ARGB32);
        // Point filtering keeps the mask from blending neighbouring texels when the ticket shader
        // samples it.
        mask.filterMode = FilterMode.Point;
        mask.wrapMode = TextureWrapMode.Clamp;
        mask.Create();

        // Initialize the mask with full black (0 = hidden)
        RenderTexture.active = mask;
        // Black has red 0, which the completion check counts as still covered.
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;

        // Create a per-ticket instance of the brush material
        brushMaterialInstance = new Material(brushMaterialTemplate);

        // Assign a unique material instance to the RawImage and pass in the mask
        Material ticketMat = new Material(ticketImage.material);
        ticketMat.SetTexture("_MaskTex", mask);
        ticketImage.material = ticketMat;

        // This must match the mask's 56x56 size, because ReadPixels copies the whole mask into it
        // at the origin.
        readbackTex = new Texture2D(56, 56, TextureFormat.RGBA32, false);
    }

    void Update()
    {
        // Releasing the button ends the stroke, so the next press doesn't draw a line back to
        // where the last one ended.
        if (Input.GetMouseButtonUp(0))
        {
            hasLastPos = false;
            hasLastPixel = false;
        }

        if (Input.GetMouseButton(0) && pointerInside)
        {
            isScratching = true;
        }

        if (Input.GetMouseButtonUp(0) && !pointerInside)
        {
            isScratching = false;
        }

        if (revealed) return;
        if (!Input.GetMouseButton(0)) return;

        Camera activeCamera = uiCamera;

        Canvas canvas = ticketImage != null ? ticketImage.canvas : null;
        if (canvas != null)
        {
            Canvas rootCanvas = canvas.rootCanvas;
            // Overlay canvases need a null camera for the point conversion. Any other mode uses
            // the root canvas camera instead of uiCamera.
            activeCamera = rootCanvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : rootCanvas.worldCamera;
        }

        // Convert screen position to local UI point
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, Input.mousePosition, activeCamera, out Vector2 localPoint))
            return;

        Rect r = rectTransform.rect;

        // Ignore points outside the ticket rectangle
        if (localPoint.x < r.xMin || localPoint.x > r.xMax || localPoint.y < r.yMin || localPoint.y > r.yMax)
        {
            // Leaving the rectangle breaks the stroke, so coming back in doesn't draw a line
            // across the gap.
            hasLastPixel = false;
            return;
        }

        // Flakes need a previous point to get a direction. The first point of a press has none.
        if (hasLastPos && isScratching && !revealed)
        {
            Vector2 dir = (localPoint - lastScratchPos).normalized;
            EmitFlakes(localPoint, dir);
        }
        lastScratchPos = localPoint;
        hasLastPos = true;

        // Convert local UI point to UV coordinates [0,1]
        float u = (localPoint.x - r.xMin) / r.width;
        // V runs from the top edge: localPoint.y at yMax gives v = 0 and at yMin gives v = 1.
        float v = (r.yMax - localPoint.y) / r.height;

        // For example, u = 0.5 gives x = 28. A point exactly on xMax gives u = 1 and x = 56, one
        // past the last texel.
        float fx = u * 56;
        float fy = v * 56;

        int x = Mathf.FloorToInt(fx);
        int y = Mathf.FloorToInt(fy);

        // This runs before every stroke, but only acts while the item still has the new tag.
        OnAnyScratch();
        StrokeTo(x, y);
    }

    void StrokeTo(int x, int y)
    {
        if (hasLastPixel)
        {
            Vector2 from = lastPixel;
            Vector2 to = new Vector2(x, y);
            // Dabs are spaced half a radius apart so neighbouring circles overlap. With radius 5
            // the step is 2.5, so a 10-pixel jump draws 4 dabs.
            float step = BrushRadius * 0.5f;
            int steps = Mathf.CeilToInt(Vector2.Distance(from, to) / step);

            // Starts at 1 because the start point was drawn by the previous stroke. When from
            // equals to, steps is 0 and nothing is drawn.
            for (int i = 1; i <= steps; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
                // A completion check inside DrawPixel can reveal the ticket part way through a
                // stroke. The remaining dabs are then skipped.
                if (revealed) break;
                DrawPixel(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
            }
        }
        else
        {
            DrawPixel(x, y);
        }

        lastPixel = new Vector2Int(x, y);
        hasLastPixel = true;
    }

    /// <summary>
    /// Called from Update before each stroke is drawn.
    /// </summary>
    public void OnAnyScratch()
    {
        // Requires an active scratcher item. Removing the tag makes the block below run once per
        // ticket.
        if (ScratcherUIManager.Instance.currentActiveScratcherItem.IsTag("SCRATCHER_NEW_TAG"))
        {
            // No longer new
            ScratcherUIManager.Instance.currentActiveScratcherItem.DisableTag("SCRATCHER_NEW_TAG");

            // Once its GameItemType is removed, it costs $0
            ScratcherUIManager.Instance.currentActiveScratcherItem.unitValue = 0;

            // Remove LOTTERY GameItemType right away
            ScratcherUIManager.Instance.currentActiveScratcherItem.RemoveGameItemType("LOTTERY");

            LotteryHelper.OnScratcherStarted();
        }
    }

    /// <summary>
    /// Renders a soft circle at the given pixel coordinate into the alpha mask).
    /// This avoids CPU-side pixel manipulation and CPU-GPU texture round trips entirely.
    /// </summary>
    void DrawPixel(int x, int y)
    {
        // Set shader inputs: position in mask, brush radius, and full texture size
        brushMaterialInstance.SetVector("_Coord", new Vector4(x, y, 0, 0));
        // _Coord and _Radius are in mask pixels. _TexSize gives the shader the mask size to scale
        // them.
        brushMaterialInstance.SetFloat("_Radius", BrushRadius);
        brushMaterialInstance.SetVector("_TexSize", new Vector4(56, 56, 0, 0));

        // Set destination render target to the mask
        RenderTexture.active = mask;

        // Setup 2D orthographic GL rendering mode
        GL.PushMatrix();
        GL.LoadOrtho();

        // Apply shader and draw two triangles covering the whole mask
        brushMaterialInstance.SetPass(0);
        GL.Begin(GL.TRIANGLES);
        GL.Vertex3(0f, 0f, 0);
        GL.Vertex3(1f, 0f, 0);
        GL.Vertex3(0f, 1f, 0);
        GL.Vertex3(1f, 0f, 0);
        GL.Vertex3(1f, 1f, 0);
        GL.Vertex3(0f, 1f, 0);
        GL.End();

        GL.PopMatrix();
        RenderTexture.active = null;

        // Increment frame counter and periodically check scratch completion
        if (previousX != x || previousY != y)
        {
            frameCounter++;
        }

        previousX = x;
        previousY = y;

        if (frameCounter % COMPLETION_CHECK_INTERVAL == 0)
        {
            CheckScratchCompletionInner();
        }

        if (frameCounter % 15 == 0)
        {
            AudioManager.Instance.Play2("scratch");
        }
    }

    // Pointer enter event: user's cursor entered ticket area
    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerInside = true;
    }

    // Pointer exit event: user's cursor left ticket area
    public void OnPointerExit(PointerEventData eventData)
    {
        pointerInside = false;
    }

    void OnDisable()
    {
        isScratching = false;
    }

    // reading from the RenderTexture to compute an opaque-pixel ratio
    void CheckScratchCompletion()
    {
        // switch to your mask RT, pull its contents into the readbackTex
        RenderTexture.active = mask;
        readbackTex.ReadPixels(new Rect(0, 0, 56, 56), 0, 0);
        readbackTex.Apply();
        RenderTexture.active = null;

        // inspect the red channel
        Color32[] all = readbackTex.GetPixels32();
        int total = all.Length;
        int opaque = 0;
        for (int i = 0; i < total; ++i)
        {
            // Only texels brighter than the midpoint count. The faint outer edge of the soft brush
            // is left out.
            if (all[i].r > 128)
            {
                opaque++;
            }
        }

        float ratio = (float)opaque / total;
        if (ratio >= revealThreshold)
        {
            RevealAll();
            ScratcherUIManager.Instance.OnScratchComplete(slot);
        }
    }

    // Only look at the pixels within the texture, not the whole thing and the padding
    void CheckScratchCompletionInner()
    {
        // switch to your mask RT, pull its contents into the readbackTex
        RenderTexture.active = mask;
        readbackTex.ReadPixels(new Rect(0, 0, 56, 56), 0, 0);
        readbackTex.Apply();
        RenderTexture.active = null;

        // inspect the red channel
        Color32[] all = readbackTex.GetPixels32();
        int opaque = 0;

        int texSize = 56;
        int innerSize = 32; // Width and height of the inner area
        // (56 - 32) / 2 = 12, so rows and columns 12 to 43 are read: 1024 texels. At 0.75, at
        // least 768 must count.
        int border = (texSize - innerSize) / 2; // 12 pixels

        for (int y = border; y < border + innerSize; y++)
        {
            for (int x = border; x < border + innerSize; x++)
            {
                // The inner square is centred, so the count is the same whichever end the rows
                // start from.
                int index = y * texSize + x;
                if (all[index].r > 128)
                {
                    opaque++;
                }
            }
        }

        float ratio = opaque / (float)(innerSize * innerSize);
        if (ratio >= revealThreshold)
        {
            // RevealAll runs first, so the mask is white and revealed is set before the manager
            // reacts.
            RevealAll();
            ScratcherUIManager.Instance.OnScratchComplete(slot);
        }
    }

    // after threshold, full reveal
    public void RevealAll()
    {
        // This stops Update and any stroke loop still running. It stays set until ResetScratch.
        revealed = true;

        RenderTexture.active = mask;
        GL.Clear(true, true, Color.white);
        RenderTexture.active = null;

        UIDragHandler.isDraggingAnyUI = false;

        pointerInside = false;
    }

    // reset the mask on a new ticket
    public void ResetScratch()
    {
        revealed = false;
        hasLastPixel = false;

        // mask → fully covered
        RenderTexture.active = mask;
        GL.Clear(true, true, Color.black);
        RenderTexture.active = null;

        isScratching = false;
        pointerInside = false;
    }

    public void SetTexture(Texture2D texture)
    {
        ticketImage.texture = texture;
    }

    /// <summary>
    /// The pool grows by one whenever every pooled flake is active. Nothing here ever shrinks it.
    /// </summary>
    private ScratchFlake GetFlake()
    {
        // Find a disabled flake in the pool
        foreach (var f in flakePool)
        {
            if (!f.gameObject.activeSelf)
                return f;
        }
        // Otherwise create a new one
        var newF = Instantiate(flakePrefab, flakeParent);
        flakePool.Add(newF);
        return newF;
    }

    private void EmitFlakes(Vector2 localPos, Vector2 dir)
    {
        // emit 1–2 small particles per movement
        int count = Random.Range(1, 3);
        for (int i = 0; i < count; i++)
        {
            ScratchFlake f = GetFlake();
            f.gameObject.SetActive(true);
            f.transform.localPosition = localPos;
            f.transform.localRotation = Quaternion.identity;
            f.transform.localScale = Vector3.one * Random.Range(0.6f, 1f);

            // perturb direction slightly
            Vector2 pd = Quaternion.Euler(0, 0, Random.Range(-40f, +40f)) * dir;
            f.Init(pd);
        }
    }
}
