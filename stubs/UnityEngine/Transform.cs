// Part of the Unity engine stand-in: Transform, RectTransform and RectTransformUtility.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }
        public Transform root { get { Transform t = this; while ((object)t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }
        /// <summary>
        /// An out-of-range index throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_children[index]; }
        /// <summary>
        /// Enumerates a copy of the child list taken when the loop starts, so reparenting children
        /// inside a foreach neither skips nor repeats any of them. Unity's enumerator walks the
        /// live children by index instead.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent == (object)m_parent) return;
            if ((object)parent != null && parent.IsChildOf(this)) { Debug.LogError("Cannot make '" + name + "' a child of itself or of its own child."); return; }
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = m_gameObject.activeInHierarchy;
            if ((object)m_parent != null) m_parent.m_children.Remove(this);
            else Engine.s_roots.Remove(m_gameObject);
            m_parent = parent;
            if ((object)parent != null) { parent.m_children.Add(this); m_gameObject.m_scene = parent.m_gameObject.m_scene; }
            else Engine.s_roots.Add(m_gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = (object)parent == null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = m_gameObject.activeInHierarchy;
            if (wasActive && !isActive) Engine.DeactivateTree(m_gameObject);
            else if (!wasActive && isActive) Engine.ActivateTree(m_gameObject);
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_children.ToArray()) c.SetParent(null, true);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children)
                    if (c.m_gameObject.m_name == part) { found = c; break; }
                if ((object)found == null) return null;
                t = found;
            }
            return t;
        }
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; (object)t != null; t = t.m_parent) if ((object)t == (object)parent) return true;
            return false;
        }

        List<Transform> Siblings()
        {
            if ((object)m_parent != null) return m_parent.m_children;
            List<Transform> l = new List<Transform>();
            foreach (GameObject go in Engine.s_roots) l.Add(go.m_transform);
            return l;
        }
        public void SetSiblingIndex(int index)
        {
            if ((object)m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent.m_children.Insert(Math.Max(0, Math.Min(index, m_parent.m_children.Count)), this);
            }
            else
            {
                Engine.s_roots.Remove(m_gameObject);
                Engine.s_roots.Insert(Math.Max(0, Math.Min(index, Engine.s_roots.Count)), m_gameObject);
            }
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // ---- space ----
        public virtual Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

        public Vector3 position
        {
            get { return (object)m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = (object)m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return (object)m_parent == null ? m_localRotation : Mul(m_parent.rotation, m_localRotation); }
            set { m_localRotation = (object)m_parent == null ? value : Mul(Inv(m_parent.rotation), value); }
        }
        /// <summary>
        /// Multiplies the local scales up the parent chain component by component and ignores every
        /// rotation. Under a rotated parent with non-uniform scale this differs from Unity's
        /// lossyScale, which takes the rotations into account.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_localScale;
                for (Transform t = m_parent; (object)t != null; t = t.m_parent)
                    s = new Vector3(s.x * t.m_localScale.x, s.y * t.m_localScale.y, s.z * t.m_localScale.z);
                return s;
            }
        }

        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 s = new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z);
            Vector3 r = Rotate(m_localRotation, s), lp = localPosition;
            Vector3 v = new Vector3(r.x + lp.x, r.y + lp.y, r.z + lp.z);
            return (object)m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = (object)m_parent == null ? p : m_parent.InverseTransformPoint(p), lp = localPosition;
            Vector3 r = Rotate(Inv(m_localRotation), new Vector3(q.x - lp.x, q.y - lp.y, q.z - lp.z));
            return new Vector3(Div(r.x, m_localScale.x), Div(r.y, m_localScale.y), Div(r.z, m_localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
        static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0f)), Inv(q));
            return new Vector3(r.x, r.y, r.z);
        }

        // Replaces a GameObject's Transform by a RectTransform that takes over its place.
        internal static RectTransform MakeRect(GameObject go)
        {
            Transform old = go.m_transform;
            RectTransform rt = new RectTransform();
            rt.m_gameObject = go;
            rt.m_parent = old.m_parent;
            rt.m_localPosition = old.m_localPosition; rt.m_localRotation = old.m_localRotation; rt.m_localScale = old.m_localScale;
            rt.m_children.AddRange(old.m_children);
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            if ((object)old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            go.m_components[go.m_components.IndexOf(old)] = rt;
            go.m_transform = rt;
            old.m_destroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100f, 100f), m_pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_anchoredPosition; } set { m_anchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_anchoredPosition.x - m_sizeDelta.x * m_pivot.x, m_anchoredPosition.y - m_sizeDelta.y * m_pivot.y); }
            set
            {
                Vector2 o = offsetMin;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_sizeDelta = new Vector2(m_sizeDelta.x - dx, m_sizeDelta.y - dy);
                m_anchoredPosition = new Vector2(m_anchoredPosition.x + dx * (1f - m_pivot.x), m_anchoredPosition.y + dy * (1f - m_pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get { return new Vector2(m_anchoredPosition.x + m_sizeDelta.x * (1f - m_pivot.x), m_anchoredPosition.y + m_sizeDelta.y * (1f - m_pivot.y)); }
            set
            {
                Vector2 o = offsetMax;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_sizeDelta = new Vector2(m_sizeDelta.x + dx, m_sizeDelta.y + dy);
                m_anchoredPosition = new Vector2(m_anchoredPosition.x + dx * m_pivot.x, m_anchoredPosition.y + dy * m_pivot.y);
            }
        }

        Rect ParentRect()
        {
            RectTransform p = m_parent as RectTransform;
            return (object)p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                float w = pr.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
                float h = pr.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
                return new Rect(-m_pivot.x * w, -m_pivot.y * h, w, h);
            }
        }

        // The pivot's place in the parent: the anchor reference point plus anchoredPosition.
        public override Vector3 localPosition
        {
            get
            {
                Rect pr = ParentRect();
                float ax = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
                float ay = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
                return new Vector3(pr.x + pr.width * ax + m_anchoredPosition.x, pr.y + pr.height * ay + m_anchoredPosition.y, m_localPosition.z);
            }
            set
            {
                Vector3 cur = localPosition;
                m_anchoredPosition = new Vector2(m_anchoredPosition.x + value.x - cur.x, m_anchoredPosition.y + value.y - cur.y);
                m_localPosition = new Vector3(0f, 0f, value.z);
            }
        }
    }

    public static class RectTransformUtility
    {
        // No cameras render here: a screen point is taken as a world point on the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always reports true and never reads the camera argument, while Unity returns false
            // when the ray through the screen point misses the rect's plane.
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
