// Stand-in for the Unity engine's Transform and RectTransform: hierarchy, sibling order, plain
// positions (a child's world position is its parent's plus its own), and rect from sizeDelta.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            // Only positions add up the parent chain; parent rotation and scale are not applied as
            // in Unity, so with a parent at (10,0,0) and local (1,2,0) the world position is
            // (11,2,0).
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>
        /// Rotation and lossyScale are just the local values here, where Unity combines the whole
        /// parent chain.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
        public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
        public Vector3 lossyScale { get { return localScale; } }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return m_children.Count; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent) return;
            Vector3 world = position;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else FrameLoop.RemoveRoot(gameObject);
            m_parent = newParent;
            if (newParent != null) newParent.m_children.Add(this);
            else if (!gameObject.m_asset) FrameLoop.AddRoot(gameObject);
            if (worldPositionStays) position = world;
            FrameLoop.PropagateActive(gameObject);
        }

        public Transform GetChild(int index) { return m_children[index]; }

        public int GetSiblingIndex()
        {
            return m_parent == null ? FrameLoop.RootIndex(gameObject) : m_parent.m_children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, where Unity reorders roots within the scene.
            if (m_parent == null) return;
            m_parent.m_children.Remove(this);
            m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.m_parent) if (t == other) return true;
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in m_children.ToArray()) child.SetParent(null);
        }

        internal Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_children)
                    if (child.name == part && !child.m_destroyed) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>The child at the path; in a placeholder tree a missing one is created, as the
        /// real prefab would have held it.</summary>
        public Transform Find(string name)
        {
            Transform found = FindExisting(name);
            if (found != null || !gameObject.m_placeholder || gameObject.m_destroyed) return found;
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = t.FindExisting(part);
                if (next == null)
                {
                    var go = new GameObject(part, true, t.gameObject.m_asset, true);
                    go.transform.SetParent(t, false);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        public void Translate(Vector3 translation) { localPosition += translation; }
        public void Rotate(Vector3 eulers) { localEulerAngles += eulers; }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        internal virtual void CopyLocal(Transform src)
        {
            localPosition = src.localPosition;
            localScale = src.localScale;
            localRotation = src.localRotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        /// <summary>
        /// Built from pivot and sizeDelta alone, ignoring anchor stretch: pivot (0.5,0.5) and size
        /// (100,40) give x -50, y -20, width 100, height 40.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }

        public enum Axis { Horizontal, Vertical }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }

        internal override void CopyLocal(Transform src)
        {
            base.CopyLocal(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot;
                offsetMin = r.offsetMin; offsetMax = r.offsetMax;
            }
        }
    }
}
