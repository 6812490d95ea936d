// Stand-in for UnityEngine.Transform, RectTransform and RectTransformUtility: a real parent/child tree with local
// position/rotation/scale; a RectTransform's anchors, pivot, anchoredPosition and sizeDelta give its rect, and the root
// canvas is the screen (Screen.width x Screen.height, divided by the canvas's scaleFactor), so world positions are screen pixels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal Transform() { }

        internal virtual void CopyFrom(Transform o) { localPos = o.localPos; localRot = o.localRot; localScl = o.localScl; }

        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
        public int childCount => children.Count;

        public virtual Vector3 localPosition { get => localPos; set { localPos = value; Changed(); } }
        public Quaternion localRotation { get => localRot; set { localRot = value; Changed(); } }
        public Vector3 localScale { get => localScl; set { localScl = value; Changed(); } }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set { localRot = Quaternion.Euler(value); Changed(); } }
        internal virtual void Changed() { }

        public Vector3 position
        {
            get => parentTr == null ? localPosition : parentTr.TransformPoint(localPosition);
            set => localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTr == null ? localRot : parentTr.rotation * localRot;
            set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; Changed(); }
        }
        public Vector3 lossyScale => parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl);
        public Vector3 forward { get => rotation * Vector3.forward; }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRot * Vector3.Scale(localScl, p) + localPosition;
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (parentTr == null ? p : parentTr.InverseTransformPoint(p)) - localPosition;
            v = Quaternion.Inverse(localRot) * v;
            return new Vector3(localScl.x == 0 ? 0 : v.x / localScl.x, localScl.y == 0 ? 0 : v.y / localScl.y, localScl.z == 0 ? 0 : v.z / localScl.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.World ? t : TransformDirection(t); }
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(Vector3 euler, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) localRotation = localRot * q; else rotation = q * rotation;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this))) { Debug.LogError("Cannot make a transform a child of itself or of its children."); return; }
            if (p is null == false && p.destroyed) p = null;
            if (p == parentTr) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool wasActive = go.activeInHierarchy;
            Messages.SendToBehaviours(go, "OnBeforeTransformParentChanged");
            parentTr?.children.Remove(this);
            Transform old = parentTr;
            parentTr = p;
            Runtime.RootsChanged(this, p == null);
            if (p != null) { p.children.Add(this); go.MoveToScene(p.go.sceneRef); }
            else if (old != null) go.MoveToScene(old.go.sceneRef);
            if (worldPositionStays)
            {
                rotation = wr;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
                position = wp;
            }
            Changed();
            if (wasActive != go.activeInHierarchy) Runtime.RefreshTree(go);
            Messages.SendToBehaviours(go, "OnTransformParentChanged");
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public int GetSiblingIndex() => parentTr == null ? Runtime.RootIndex(this) : parentTr.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parentTr == null) { Runtime.SetRootIndex(this, index); return; }
            List<Transform> l = parentTr.children;
            l.Remove(this);
            l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentTr) if (t == p) return true; return false; }

        /// <summary>Finds a child by name, or by a path like "a/b".</summary>
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                cur = cur.children.FirstOrDefault(c => !c.destroyed && c.go.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        /// <summary>
        /// The enumerator walks a copy of the child list taken at the start, so it visits every
        /// original child even if children are detached inside the loop. Unity's enumerator reads
        /// the live list by index and can skip children removed during iteration.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 m_AnchorMin = new Vector2(.5f, .5f), m_AnchorMax = new Vector2(.5f, .5f), m_Pivot = new Vector2(.5f, .5f);
        Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100, 100);
        float m_PosZ;
        Vector2 lastSize;

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot;
                m_AnchoredPosition = r.m_AnchoredPosition; m_SizeDelta = r.m_SizeDelta; m_PosZ = r.m_PosZ;
            }
            else { m_PosZ = o.localPos.z; }
        }

        public Vector2 anchorMin { get => m_AnchorMin; set { m_AnchorMin = value; Changed(); } }
        public Vector2 anchorMax { get => m_AnchorMax; set { m_AnchorMax = value; Changed(); } }
        public Vector2 pivot { get => m_Pivot; set { m_Pivot = value; Changed(); } }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set { m_AnchoredPosition = value; Changed(); } }
        public Vector2 sizeDelta { get => IsRootCanvas ? Size : m_SizeDelta; set { m_SizeDelta = value; Changed(); } }
        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 off = value - offsetMin;
                m_SizeDelta -= off; m_AnchoredPosition += Vector2.Scale(off, Vector2.one - m_Pivot); Changed();
            }
        }
        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 off = value - offsetMax;
                m_SizeDelta += off; m_AnchoredPosition += Vector2.Scale(off, m_Pivot); Changed();
            }
        }

        /// <summary>A screen-space canvas that is not inside another RectTransform: it covers the screen.</summary>
        bool IsRootCanvas
        {
            get
            {
                if (parentTr is RectTransform) return false;
                Canvas c = go.GetComponent<Canvas>();
                return c != null && c.renderMode != RenderMode.WorldSpace;
            }
        }

        /// <summary>The parent's rect in the parent's local space: the screen for a root.</summary>
        Rect ParentRect
        {
            get
            {
                if (parentTr is RectTransform p) return p.rect;
                if (parentTr == null) return new Rect(0, 0, Screen.width, Screen.height);
                return new Rect(0, 0, 0, 0);
            }
        }

        Vector2 Size
        {
            get
            {
                if (IsRootCanvas) { Vector3 s = localScl; return new Vector2(Screen.width / (s.x == 0 ? 1 : s.x), Screen.height / (s.y == 0 ? 1 : s.y)); }
                Rect pr = ParentRect;
                return new Vector2((m_AnchorMax.x - m_AnchorMin.x) * pr.width + m_SizeDelta.x, (m_AnchorMax.y - m_AnchorMin.y) * pr.height + m_SizeDelta.y);
            }
        }

        public Rect rect { get { Vector2 s = Size; return new Rect(-m_Pivot.x * s.x, -m_Pivot.y * s.y, s.x, s.y); } }

        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 amin = new Vector2(pr.x + m_AnchorMin.x * pr.width, pr.y + m_AnchorMin.y * pr.height);
                Vector2 amax = new Vector2(pr.x + m_AnchorMax.x * pr.width, pr.y + m_AnchorMax.y * pr.height);
                return new Vector2(Mathf.LerpUnclamped(amin.x, amax.x, m_Pivot.x), Mathf.LerpUnclamped(amin.y, amax.y, m_Pivot.y));
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                if (IsRootCanvas)
                {
                    var wp = new Vector3(m_Pivot.x * Screen.width, m_Pivot.y * Screen.height, m_PosZ);
                    return parentTr == null ? wp : parentTr.InverseTransformPoint(wp);
                }
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_PosZ);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference; m_PosZ = value.z; Changed();
            }
        }

        internal override void Changed()
        {
            base.Changed();
            NotifyDimensions();
        }

        internal void NotifyDimensions()
        {
            if (go == null) return;
            Vector2 s = Size;
            if (s == lastSize) return;
            lastSize = s;
            Messages.SendToBehaviours(go, "OnRectTransformDimensionsChange");
            foreach (Transform c in children) if (c is RectTransform rc) rc.NotifyDimensions();
        }

        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
            corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            Rect pr = ParentRect;
            float ps = i == 0 ? pr.width : pr.height;
            sd[i] = size - ps * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }
    }

    public static class RectTransformUtility
    {
        static Vector2 ToScreen(Camera cam, Vector3 world) => cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => ToScreen(cam, worldPoint);
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        /// <summary>
        /// Unlike Unity, this stub does not intersect the camera ray with the rect's plane and
        /// never returns false when that ray misses the plane. It converts the screen point
        /// directly, sets z to the rect's z, and always returns true.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
            worldPoint.z = rect.position.z;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local);
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
