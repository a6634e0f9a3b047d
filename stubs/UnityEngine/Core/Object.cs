// Stand-in for the Unity engine: UnityEngine.Object (null semantics, Instantiate deep copy, Destroy at frame end).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        internal int instanceId = nextId++;
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }


        internal static bool Alive(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !Alive(a), bNull = !Alive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        /// <summary>
        /// The worldPositionStays argument is ignored in this stub: the clone is always placed
        /// under parent keeping its local position, rotation and scale, unlike Unity, where true
        /// keeps the clone's world position.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Clone(original, parent);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Instantiate(original);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static Object Instantiate(Object original) => Cloner.Clone(original, null);

        public static void Destroy(Object obj) { if (Alive(obj)) Engine.QueueDestroy(obj); }
        public static void DestroyImmediate(Object obj) { if (Alive(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            if (typeof(GameObject) == type)
                return Engine.SceneObjects().Where(g => g.activeInHierarchy).ToArray();
            return Engine.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)).ToArray();
        }
    }

    /// <summary>Deep copies of objects as Unity's Instantiate makes them: a GameObject tree with its components, or an asset.</summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneTree(go, parent);
            if (original is Component c)
            {
                GameObject root = CloneTree(c.gameObject, parent, out var map);
                return (Object)map[c];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<object, object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject go, Transform parent) => CloneTree(go, parent, out _);

        static GameObject CloneTree(GameObject go, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject clone = CopyObject(go, map, pairs);
            clone.name = go.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            clone.transform.CopyLocal(go.transform);
            if (parent != null) clone.transform.SetParent(parent, false);
            Engine.AddToScene(clone);
            Engine.Activate(clone);
            return clone;
        }

        static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
            dst.activeSelfValue = src.activeSelfValue;
            map[src] = dst;
            if (src.transform is RectTransform && !(dst.transform is RectTransform)) dst.UseRectTransform();
            map[src.transform] = dst.transform;
            pairs.Add((src.transform, dst.transform));
            foreach (Component c in src.components)
            {
                if (c is Transform || !Object.Alive(c)) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = dst;
                dst.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                if (!Object.Alive(child)) continue;
                GameObject cc = CopyObject(child.gameObject, map, pairs);
                cc.transform.SetParent(dst.transform, false);
                cc.transform.CopyLocal(child);
            }
            return dst;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsListLike(t.GetElementType()) && IsSerializableType(t.GetElementType());
            if (IsListLike(t)) { Type e = ElementType(t); return !IsListLike(e) && IsSerializableType(e); }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericType && !t.IsValueType && !t.IsDefined(typeof(SerializableAttribute))) return false;
            return t.IsDefined(typeof(SerializableAttribute)) || t.Assembly == typeof(Object).Assembly && t.IsValueType;
        }

        internal static bool IsListLike(Type t) => t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];

        /// <summary>Copies the serialized fields (engine components: every own field) with object references remapped through map.</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            Type t = from.GetType();
            if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
            foreach (FieldInfo f in SerializedFields(t).Concat(EngineFields(t)))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static IEnumerable<FieldInfo> EngineFields(Type t)
        {
            for (; t != null && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                if (t.Assembly == typeof(Object).Assembly && t != typeof(MonoBehaviour) && !typeof(Transform).IsAssignableFrom(t))
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            // In this stub, a plain [Serializable] object reached twice stays one shared copy
            // through map, unlike Unity, which (without SerializeReference) writes a separate copy
            // for each field that refers to it.
            if (map.TryGetValue(v, out object done)) return done;
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object e in list) copy.Add(CopyValue(e, map));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute)) && t.Assembly != typeof(Object).Assembly) return v;
            if (typeof(Delegate).IsAssignableFrom(t)) return null;
            object c = t.IsValueType ? v : New(t);
            if (!t.IsValueType) map[v] = c;
            // Nested non-engine objects get every field copied here, private ones without
            // [SerializeField] included, unlike Unity, which copies only public and
            // [SerializeField] fields.
            foreach (FieldInfo f in AllFields(t))
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    f.SetValue(c, CopyValue(f.GetValue(v), map));
            return c;
        }

        /// <summary>A new instance as the serializer makes one: its parameterless constructor, or none when it has none.</summary>
        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
