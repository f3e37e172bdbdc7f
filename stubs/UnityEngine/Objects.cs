// Stand-in for Unity's engine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject and the attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal string m_Name = "";
        readonly int m_InstanceId = ++s_NextId;
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;
        public int GetInstanceID() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceId;

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            // With no delay the object is destroyed at once here, so it compares equal to null
            // right after the call. Unity defers the destruction until after the current Update
            // loop, within the same frame.
            if (t > 0f) World.delayedDestroys.Add((obj, Time.time + t));
            else obj.DestroyNow();
        }
        internal virtual void DestroyNow() => m_Destroyed = true;

        // the first active one in the scene
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var root in World.roots.ToArray())
                foreach (var go in World.Subtree(root))
                    if (go.activeInHierarchy && go.TryGetComponent(out T found)) return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal bool m_ActiveSelf = true;
        internal readonly List<Component> m_Components = new List<Component>();
        bool m_BeingDestroyed;

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            World.roots.Add(this);
            foreach (var type in components) AddComponent(type);
        }
        // for cloning: a bare object with a Transform of the given type, outside the scene
        internal GameObject(string name, Type transformType)
        {
            m_Name = name;
            var t = (Transform)Activator.CreateInstance(transformType, true);
            t.m_GameObject = this;
            m_Components.Add(t);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_Destroyed && m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) World.Activate(this);
            else World.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transform)) return transform;
                return ReplaceTransform(type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                World.behaviours.Add(mb);
                if (activeInHierarchy) mb.Enliven();
            }
            return c;
        }

        Transform ReplaceTransform(Type type)
        {
            var old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.m_GameObject = this;
            t.m_Parent = old.m_Parent;
            t.m_Children.AddRange(old.m_Children);
            foreach (var child in t.m_Children) child.m_Parent = t;
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalEulerAngles = old.m_LocalEulerAngles;
            t.m_LocalScale = old.m_LocalScale;
            if (t.m_Parent != null) t.m_Parent.m_Children[t.m_Parent.m_Children.IndexOf(old)] = t;
            m_Components[0] = t;
            old.m_Destroyed = true;
            return t;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => m_Components.FirstOrDefault(type.IsInstanceOfType);
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        internal override void DestroyNow()
        {
            if (m_Destroyed || m_BeingDestroyed) return;
            m_BeingDestroyed = true;
            var subtree = World.Subtree(this);
            foreach (var go in subtree)
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    mb.Disable();
            foreach (var go in subtree)
                foreach (var mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_Awoken && !mb.m_Destroyed) World.Send(mb, "OnDestroy");
            foreach (var go in subtree)
            {
                go.m_Destroyed = true;
                foreach (var c in go.m_Components) c.m_Destroyed = true;
            }
            var parent = transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(transform);
            else World.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        internal override string GetName() => m_GameObject.m_Name;
        internal override void SetName(string value) => m_GameObject.m_Name = value;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here. Unity also keeps the Transform, but
            // it logs an error.
            if (m_Destroyed || this is Transform) return;
            if (this is MonoBehaviour mb)
            {
                mb.Disable();
                if (mb.m_Awoken) World.Send(mb, "OnDestroy");
            }
            m_Destroyed = true;
            m_GameObject.m_Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy)
                {
                    if (value) mb.Enliven();
                    else mb.Disable();
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Live, m_Started;

        // Awake (once) and OnEnable, when the object is active in the hierarchy
        internal void Enliven()
        {
            if (m_Destroyed || !gameObject.activeInHierarchy) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                World.Send(this, "Awake");
            }
            if (enabled && !m_Live && !m_Destroyed && gameObject.activeInHierarchy)
            {
                m_Live = true;
                World.Send(this, "OnEnable");
            }
        }

        internal void Disable()
        {
            if (!m_Live) return;
            m_Live = false;
            World.Send(this, "OnDisable");
        }
    }

    /// <summary>
    /// No message such as Awake, OnEnable or OnDestroy is sent to a ScriptableObject here, because
    /// World.Send takes only a MonoBehaviour. Unity sends these messages to ScriptableObjects too.
    /// </summary>
    public class ScriptableObject : Object { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class PropertyAttribute : Attribute { }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) => m_Type2 = requiredComponent3;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Internal
{
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class DefaultValueAttribute : Attribute
    {
        public DefaultValueAttribute(string value) => Value = value;
        public object Value { get; }
    }
}
