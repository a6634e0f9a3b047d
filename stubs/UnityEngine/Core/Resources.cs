// Stand-in for the Unity engine: Resources.Load reads the game's assets as data files (Resources/<path>.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An asset file describes a prefab ({"name", "active", "rect", "components": [{"type", "fields"}], "children"}) or a
    /// ScriptableObject ({"type", "fields"}). Object-typed fields hold "#" (the prefab root), "#A/B" (an object below the
    /// root) or a resource path; engine-typed fields that the file leaves out get a blank object of that type.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ClearCache() => cache.Clear();

        public static Object Load(string path)
        {
            if (cache.TryGetValue(path, out Object o)) return o;
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file)) return null;
            JObject data = JObject.Parse(File.ReadAllText(file));
            o = Build(data, path, p => cache[path] = p);
            return o;
        }
        public static T Load<T>(string path) where T : Object => Convert(Load(path), typeof(T)) as T;
        /// <summary>
        /// Completes at once and leaves cache untouched, unlike Unity, where the operation runs
        /// over later frames and frees assets nothing refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };

        static Object Convert(Object asset, Type type)
        {
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            return null;
        }

        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            t = Type.GetType(name + ", Game") ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null) throw new InvalidDataException("Resources: unknown type " + name);
            return types[name] = t;
        }

        static Object Build(JObject data, string path, Action<Object> register)
        {
            if (data["components"] == null && data["type"] != null)
            {
                Type t = FindType((string)data["type"]);
                var asset = (Object)Activator.CreateInstance(t, true);
                asset.name = (string)data["name"] ?? Path.GetFileName(path);
                register(asset);
                SetFields(asset, data["fields"] as JObject, null);
                (asset as ScriptableObject)?.Enable();
                return asset;
            }
            var pending = new List<(Component, JObject)>();
            GameObject root = MakeObject(data, null, pending);
            register(root);
            foreach (var (c, fields) in pending) SetFields(c, fields, root);
            return root;
        }

        static GameObject MakeObject(JObject data, GameObject parent, List<(Component, JObject)> pending)
        {
            var g = new GameObject((string)data["name"] ?? "GameObject", true);
            g.activeSelfValue = (bool?)data["active"] ?? true;
            if ((bool?)data["rect"] ?? true) g.UseRectTransform();
            if (parent != null) { g.transform.parentValue = parent.transform; parent.transform.children.Add(g.transform); }
            foreach (JObject cd in (data["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Type t = FindType((string)cd["type"]);
                Component c;
                if (typeof(Transform).IsAssignableFrom(t)) c = g.transform;
                else
                {
                    c = (Component)Activator.CreateInstance(t, true);
                    c.gameObject = g;
                    g.components.Add(c);
                    if (cd["enabled"] != null) ((Behaviour)c).enabledValue = (bool)cd["enabled"];
                }
                pending.Add((c, cd["fields"] as JObject ?? new JObject()));
            }
            foreach (JObject child in (data["children"] as JArray ?? new JArray()).Cast<JObject>()) MakeObject(child, g, pending);
            return g;
        }

        static void SetFields(object target, JObject fields, GameObject root)
        {
            Type t = target.GetType();
            if (fields != null)
                foreach (var p in fields.Properties())
                {
                    FieldInfo f = Cloner.AllFields(t).FirstOrDefault(x => x.Name == p.Name);
                    if (f != null) { f.SetValue(target, Value(p.Value, f.FieldType, root)); continue; }
                    PropertyInfo prop = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (prop == null || !prop.CanWrite) throw new InvalidDataException("Resources: " + t.Name + " has no field " + p.Name);
                    prop.SetValue(target, Value(p.Value, prop.PropertyType, root));
                }
            if (t.Assembly != typeof(Object).Assembly) FillBlanks(target, fields, root, 0);
        }

        /// <summary>Serialized fields the file leaves out: engine objects get a blank one, lists an empty one, [Serializable] classes a new one.</summary>
        static void FillBlanks(object target, JObject given, GameObject root, int depth)
        {
            if (depth > 5) return;
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                if (given != null && given[f.Name] != null) continue;
                object v = f.GetValue(target);
                // A Component with no gameObject counts as missing here, so it is replaced below
                // like a null field.
                if (v is Object o && !(o is Component oc && oc.gameObject == null)) continue;
                Type ft = f.FieldType;
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (ft.Assembly != typeof(Object).Assembly || root == null && typeof(Component).IsAssignableFrom(ft)) continue;
                    // An engine-typed reference the file leaves out gets a new blank object in
                    // this stub, a Component or GameObject as a new child of the owner, unlike
                    // Unity, where a missing reference stays null.
                    f.SetValue(target, Blank(ft, f.Name, (target as Component)?.gameObject ?? root));
                }
                else if (v == null && Cloner.IsListLike(ft))
                    f.SetValue(target, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                else if (!ft.IsValueType && ft != typeof(string) && Cloner.IsSerializableType(ft) && !ft.IsAbstract)
                {
                    if (v == null) { v = Cloner.New(ft); f.SetValue(target, v); }
                    FillBlanks(v, null, root, depth + 1);
                }
            }
        }

        static Object Blank(Type t, string name, GameObject owner)
        {
            if (t.IsAbstract) return null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (owner == null) return null;
                var g = new GameObject(name, true);
                g.UseRectTransform();
                g.transform.parentValue = owner.transform;
                owner.transform.children.Add(g.transform);
                if (t == typeof(GameObject)) return g;
                if (typeof(Transform).IsAssignableFrom(t)) return g.transform;
                var c = (Component)Activator.CreateInstance(t, true);
                c.gameObject = g;
                g.components.Add(c);
                return c;
            }
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        static object Value(JToken v, Type type, GameObject root)
        {
            if (v == null || v.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return Reference(v, type, root);
            if (type.IsArray)
            {
                var items = ((JArray)v).Select(x => Value(x, type.GetElementType(), root)).ToArray();
                Array a = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken x in (JArray)v) list.Add(Value(x, type.GetGenericArguments()[0], root));
                return list;
            }
            if (v is JObject o && !type.IsPrimitive && type != typeof(string) && !type.IsEnum)
            {
                object inst = Cloner.New(type);
                foreach (var p in o.Properties())
                {
                    FieldInfo f = Cloner.AllFields(type).FirstOrDefault(x => x.Name == p.Name)
                        ?? throw new InvalidDataException("Resources: " + type.Name + " has no field " + p.Name);
                    f.SetValue(inst, Value(p.Value, f.FieldType, root));
                }
                if (!type.IsValueType) FillBlanks(inst, o, root, 1);
                return inst;
            }
            if (type.IsEnum && v.Type == JTokenType.String) return Enum.Parse(type, (string)v);
            return v.ToObject(type);
        }

        static Object Reference(JToken v, Type type, GameObject root)
        {
            if (v is JObject inline) return Convert(Build(inline, (string)inline["name"] ?? "inline", _ => { }), type);
            string s = (string)v;
            if (s.StartsWith("#"))
            {
                Transform t = s.Length == 1 ? root.transform : root.transform.Find(s.Substring(1));
                if (t == null) throw new InvalidDataException("Resources: no object " + s + " in " + root.name);
                if (type == typeof(GameObject)) return t.gameObject;
                return t.gameObject.GetComponent(type) ?? throw new InvalidDataException("Resources: " + s + " has no " + type.Name);
            }
            Object asset = Load(s) ?? throw new InvalidDataException("Resources: missing asset " + s);
            return Convert(asset, type);
        }
    }
}
