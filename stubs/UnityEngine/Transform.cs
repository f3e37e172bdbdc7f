// Stand-in for Unity's engine: Transform and RectTransform (a plain hierarchy; no rotation or scale in world positions, no layout).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalEulerAngles;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var world = position;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            else World.roots.Remove(go);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else World.roots.Add(go);
            if (worldPositionStays) position = world;
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) World.Activate(go);
            else World.Deactivate(go);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public void SetAsFirstSibling()
        {
            var siblings = m_Parent == null ? null : m_Parent.m_Children;
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(0, this);
        }

        // a child by name, or a path of names "a/b"
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 position
        {
            // The world position is just the sum of the local positions up the parent chain, so a
            // parent's rotation and scale have no effect. Unity applies each parent's rotation and
            // scale as well.
            get => m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition;
            set => m_LocalPosition = m_Parent == null ? value : value - m_Parent.position;
        }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalEulerAngles; set => m_LocalEulerAngles = value; }
        public Quaternion localRotation { get => Quaternion.Euler(m_LocalEulerAngles); set => m_LocalEulerAngles = value.eulerAngles; }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition
        {
            // The anchored position is taken to be the x and y of the local position. In Unity the
            // two differ unless the anchors' reference point lies at the parent's pivot.
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        // the parent's size times the anchors' spread, plus sizeDelta
        Vector2 ParentSpread => m_Parent is RectTransform p ? Vector2.Scale(p.rect.size, m_AnchorMax - m_AnchorMin) : Vector2.zero;

        public Rect rect
        {
            get
            {
                var size = ParentSpread + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var spread = ParentSpread;
            if (axis == Axis.Horizontal) m_SizeDelta.x = size - spread.x;
            else m_SizeDelta.y = size - spread.y;
        }
    }
}
