// Stand-in for Unity's built-in components: Camera, Canvas, CanvasGroup, CanvasRenderer, Renderer/SpriteRenderer,
// colliders and Physics (no physics world: raycasts hit nothing). They keep their values; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public static event Action preWillRenderCanvases;
        public static event Action willRenderCanvases;
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100;
        float scale = 1f;
        /// <summary>A root screen-space canvas is scaled by this factor, so its rect is the screen divided by it.</summary>
        public float scaleFactor
        {
            get => scale;
            set { scale = value; if (isRootCanvas && renderMode != RenderMode.WorldSpace) transform.localScale = new Vector3(value, value, 1f); }
        }
        public bool overrideSorting { get; set; }
        int order;
        public int sortingOrder { get => order; set => order = value; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public static void ForceUpdateCanvases() { preWillRenderCanvases?.Invoke(); willRenderCanvases?.Invoke(); }
        internal static void ResetEvents() { preWillRenderCanvases = null; willRenderCanvases = null; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        public void SetColor(Color c) => color = c;
        public Color GetColor() => color;
        public void SetAlpha(float a) => color.a = a;
    }

    public class Renderer : Component
    {
        MaterialPropertyBlock block;
        public int sortingOrder { get; set; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = block ?? new MaterialPropertyBlock(); properties?.CopyTo(block); if (properties == null) block = null; }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (block != null) block.CopyTo(dest); else dest.Clear(); }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    /// <summary>An orthographic camera looking down -z; with no camera the screen maps 1:1 to world units.</summary>
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                Camera[] all = Object.FindObjectsOfType<Camera>();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ;
            }
        }
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>
        /// The setter ignores its value, so aspect always follows the pixel size; in Unity, setting
        /// it overrides the aspect until ResetAspect is called.
        /// </summary>
        public float aspect { get => (float)pixelWidth / pixelHeight; set { } }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        float UnitsPerPixel => orthographicSize * 2f / pixelHeight;

        /// <summary>
        /// This is always an orthographic mapping from the camera position that ignores
        /// orthographic, rect and rotation, while Unity projects in perspective when orthographic
        /// is false.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 c = transform.position;
            return new Vector3((s.x - pixelWidth / 2f) * UnitsPerPixel + c.x, (s.y - pixelHeight / 2f) * UnitsPerPixel + c.y, s.z + c.z);
        }
        public Ray ScreenPointToRay(Vector3 s) { Vector3 w = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)); return new Ray(w, transform.forward); }
    }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
    }

    /// <summary>There are no 3D colliders in the headless world: every ray misses.</summary>
    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }
}
