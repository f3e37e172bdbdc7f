// Stand-in for Unity's engine: the scene's bookkeeping, the message calls, Instantiate's cloning and the main-thread context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    static class World
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float due)> delayedDestroys = new List<(Object, float)>();
        internal static MainThreadContext context;
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        // calls a MonoBehaviour's message (private too, searched up the class hierarchy); an exception is logged
        internal static void Send(MonoBehaviour mb, string message)
        {
            var type = mb.GetType();
            if (!s_Messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                // The return value is discarded, so a message written as an iterator, such as
                // IEnumerator Start, runs none of its body here. Unity starts such a message as a
                // coroutine.
                method.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // the object and its descendants, parents first
        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (var child in list[i].transform.m_Children) list.Add(child.gameObject);
            return list;
        }

        // go has just become active in the hierarchy
        internal static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.Enliven();
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        // go has just become inactive in the hierarchy
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) mb.Disable();
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        internal static void DestroyAll()
        {
            foreach (var root in roots.ToArray()) root.DestroyNow();
            roots.Clear();
            behaviours.Clear();
            delayedDestroys.Clear();
        }

        internal static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            var snapshot = behaviours.ToArray();
            foreach (var mb in snapshot)
                if (!mb.m_Destroyed && mb.m_Live && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            // Only Start and Update are sent each frame. Unity also sends FixedUpdate, LateUpdate
            // and other per-frame messages.
            foreach (var mb in snapshot)
                if (!mb.m_Destroyed && mb.m_Live && mb.m_Started) Send(mb, "Update");
            foreach (var due in delayedDestroys.Where(d => d.due <= Time.time).ToArray())
            {
                delayedDestroys.Remove(due);
                Object.Destroy(due.obj);
            }
            behaviours.RemoveAll(mb => mb.m_Destroyed);
            context.Drain();
        }
    }

    // the main thread's SynchronizationContext: what is posted runs at the end of a frame (the next drain), on the main thread
    sealed class MainThreadContext : SynchronizationContext
    {
        readonly List<(SendOrPostCallback callback, object state)> m_Queue = new List<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (m_Queue) m_Queue.Add((d, state));
        }

        internal void Drain()
        {
            (SendOrPostCallback callback, object state)[] work;
            lock (m_Queue)
            {
                work = m_Queue.ToArray();
                m_Queue.Clear();
            }
            foreach (var (callback, state) in work)
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        // a clone of the whole hierarchy of a GameObject or of a component's GameObject; returns the original's counterpart
        internal static Object Instantiate(Object original, Transform parent)
        {
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var root = CopyHierarchy(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, from.GetType(), map);
            root.m_Name = source.m_Name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            else
            {
                World.roots.Add(root);
                t.m_LocalPosition = source.transform.position;
            }
            foreach (var go in World.Subtree(root))
                World.behaviours.AddRange(go.m_Components.OfType<MonoBehaviour>());
            if (root.activeInHierarchy) World.Activate(root);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_Name, source.transform.GetType());
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.m_Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            if (parent != null)
            {
                go.transform.m_Parent = parent;
                parent.m_Children.Add(go.transform);
            }
            foreach (var child in source.transform.m_Children) CopyHierarchy(child.gameObject, go.transform, map);
            return go;
        }

        // the fields Unity serializes, base class first: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fields)) return fields;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return s_Fields[type] = chain
                .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly
                    && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializable(f.FieldType))
                .ToArray();
        }

        static Type ElementType(Type type) => type.IsArray ? type.GetElementType()
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;

        // also arrays and lists of these, but not of arrays or lists
        static bool IsSerializable(Type type)
        {
            type = ElementType(type) ?? type;
            return ElementType(type) == null && (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                    && !type.IsAbstract && (type.Namespace == null || !type.Namespace.StartsWith("System"))));
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(type)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case string _:
                    return value;
                case Array array:
                    var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(CopyValue(item, map));
                    return newList;
            }
            var type = value.GetType();
            if (type.IsValueType) return value;
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, type, map);
            return instance;
        }
    }
}
