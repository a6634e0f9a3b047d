// Stand-in for the Unity engine: the player loop (one frame per Step), lifecycle messages, coroutines, invokes, scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does between the game's scripts: Step(dt) runs one frame (next-frame actions, Time, pending
    /// Starts, Update, coroutines, Invoke, LateUpdate, end-of-frame destroys, scene loads). The host and tests call it.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<int, string[]> scenes = new Dictionary<int, string[]>();
        static readonly List<(int index, AsyncOperation op)> sceneLoads = new List<(int, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Called each frame after the Time update, before Starts and Update (the stand-ins' own per-frame work).</summary>
        public static event Action OnFrame;
        /// <summary>Every Debug.Log/LogWarning/LogError line goes through here.</summary>
        public static Action<string> Log = Console.WriteLine;
        /// <summary>The phone's Android id (AndroidJavaObject answers it).</summary>
        public static string DeviceId = "device-1";
        /// <summary>The folder where the backend stand-in keeps its store.</summary>
        public static string BackendFolder = "backend";
        public static bool QuitRequested;
        public static int ActiveSceneIndex { get; internal set; } = -1;

        public static void RegisterScene(int buildIndex, params string[] rootPrefabPaths) => scenes[buildIndex] = rootPrefabPaths;

        /// <summary>Clears every object, scene, timer and cached asset (for tests).</summary>
        public static void Reset()
        {
            foreach (GameObject g in roots.ToList()) DestroyNow(g);
            roots.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); nextFrame.Clear();
            scenes.Clear(); sceneLoads.Clear(); OnFrame = null; ActiveSceneIndex = -1; QuitRequested = false;
            Time.Reset();
            Input.Clear();
            Resources.ClearCache();
            SceneManager.ClearHandlers();
        }

        public static void NextFrame(Action a) => nextFrame.Add(a);

        /// <summary>Keeps item in a stand-in's live list and its tick on OnFrame once; Reset clears OnFrame, so stand-ins call this whenever they get work.</summary>
        internal static void Track<T>(List<T> list, T item, Action tick)
        {
            if (!list.Contains(item)) list.Add(item);
            OnFrame -= tick;
            OnFrame += tick;
        }

        public static void Step(float dt = 1f / 30f)
        {
            List<Action> actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action a in actions) Guard(a);
            Time.Advance(dt);
            Guard(OnFrame);
            foreach (MonoBehaviour b in LiveBehaviours().Where(b => !b.started))
                if (b.live && !b.started) { b.started = true; Call(b, "Start", new object[0], false); }
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.live && b.started) Call(b, "Update", new object[0], false);
            RunCoroutines();
            RunInvokes();
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.live && b.started) Call(b, "LateUpdate", new object[0], false);
            FlushDestroys();
            RunSceneLoads();
        }

        /// <summary>Runs an engine callback; like Unity, an exception in it is logged and the frame goes on.</summary>
        internal static void Guard(Action a)
        {
            if (a == null) return;
            foreach (Action one in a.GetInvocationList().Cast<Action>())
                try { one(); }
                catch (Exception e) { Debug.LogException(e is TargetInvocationException t ? t.InnerException : e); }
        }

        // ---- scene graph ----
        internal static IEnumerable<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject r in roots.ToList()) Walk(r, list);
            return list;
        }
        static void Walk(GameObject g, List<GameObject> list)
        {
            if (!Object.Alive(g)) return;
            list.Add(g);
            foreach (Transform c in g.transform.children.ToList()) if (Object.Alive(c)) Walk(c.gameObject, list);
        }
        static List<MonoBehaviour> LiveBehaviours() =>
            SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();

        /// <summary>Live MonoBehaviours of type T in the scene, active or not.</summary>
        public static List<T> Behaviours<T>() => SceneObjects().SelectMany(g => g.components.OfType<T>()).Where(c => Object.Alive(c as Object)).ToList();

        internal static void AddToScene(GameObject g)
        {
            SetInScene(g, true);
            if (g.transform.parent == null && !roots.Contains(g)) roots.Add(g);
        }
        static void SetInScene(GameObject g, bool v)
        {
            g.inScene = v;
            foreach (Transform c in g.transform.children) SetInScene(c.gameObject, v);
        }
        internal static int RootIndex(Transform t) => roots.IndexOf(t.gameObject);
        internal static void Reparented(GameObject g, bool wasRoot)
        {
            Transform p = g.transform.parent;
            if (p == null) { if (g.inScene && !roots.Contains(g)) roots.Add(g); }
            else
            {
                roots.Remove(g);
                if (p.gameObject.inScene && !g.inScene) SetInScene(g, true);
            }
        }

        internal static bool IsUiType(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t == typeof(Canvas) || t == typeof(CanvasGroup) || t == typeof(CanvasRenderer) || t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace.StartsWith("TMPro") || t.Namespace.StartsWith("UnityEngine.EventSystems"))) return true;
            return false;
        }

        /// <summary>Brings each behaviour below g to the state its object's activity asks for: Awake once, then OnEnable/OnDisable.</summary>
        internal static void Refresh(GameObject g) => Activate(g);
        internal static void Activate(GameObject g)
        {
            if (!Object.Alive(g)) return;
            bool active = g.inScene && g.activeInHierarchy;
            foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
            {
                if (!Object.Alive(b)) continue;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake", new object[0], false);
                    if (!Object.Alive(g)) return;
                }
                bool shouldLive = active && b.enabledValue && g.inScene && g.activeInHierarchy && Object.Alive(b);
                if (shouldLive && !b.live) { b.live = true; Call(b, "OnEnable", new object[0], false); }
                else if (!shouldLive && b.live) { b.live = false; Call(b, "OnDisable", new object[0], false); }
            }
            if (!g.activeInHierarchy) coroutines.RemoveAll(c => c.owner != null && c.owner.gameObject == g);
            foreach (Transform c in g.transform.children.ToList()) if (Object.Alive(c)) Activate(c.gameObject);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                List<Object> q = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (Object o in q) DestroyNow(o);
            }
        }
        /// <summary>
        /// Destroying a Transform in this stub destroys its whole GameObject, while Unity refuses
        /// with an error and keeps both.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToList()) KillComponent(c);
                g.transform.parentValue?.children.Remove(g.transform);
                roots.Remove(g);
                g.destroyed = true;
                g.transform.destroyed = true;
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component comp) { KillComponent(comp); comp.gameObject.components.Remove(comp); }
            else o.destroyed = true;
        }
        static void KillComponent(Component c)
        {
            if (c is Behaviour b && b.live) { b.live = false; Call(b, "OnDisable", new object[0], false); }
            if (c is MonoBehaviour mb)
            {
                if (b_awoken(mb)) Call(mb, "OnDestroy", new object[0], false);
                coroutines.RemoveAll(x => x.owner == mb);
                invokes.RemoveAll(x => x.owner == mb);
            }
            c.destroyed = true;
        }
        static bool b_awoken(Behaviour b) => b.awoken;

        // ---- messages ----
        static MethodInfo Find(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            return methods[(t, name)] = m;
        }

        /// <summary>Calls a method by name (public or not), with the args, or with none when it takes none.</summary>
        public static object Call(object target, string name, object[] args, bool required = true)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                if (required) throw new MissingMethodException(target.GetType().Name, name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] a = ps.Length == 0 ? new object[0]
                : ps.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
            try { return m.Invoke(target, a); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>Calls a method by name on every live, active MonoBehaviour (Photon's callbacks, OnApplicationPause...).</summary>
        public static void Broadcast(string method, params object[] args)
        {
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.live) Call(b, method, args, false);
        }
        public static void SendMessage(GameObject g, string method, params object[] args)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) if (b.live) Call(b, method, args, false);
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, methodName = name };
            if (routine == null) { c.done = true; return c; }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }
        static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && coroutines.Contains(c) && c.yieldedFrame < Time.frameCount && Ready(c)) Advance(c);
        }
        static bool Ready(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                default: return true;
            }
        }
        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; c.stack.Clear(); break; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingOn = y;
                c.yieldedFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        // ---- invoke ----
        class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        static void RunInvokes()
        {
            foreach (Invocation i in invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (Object.Alive(i.owner) && i.owner.gameObject.activeInHierarchy) Call(i.owner, i.method, new object[0]);
            }
        }

        // ---- scenes ----
        internal static AsyncOperation QueueSceneLoad(int index, int frames)
        {
            if (!scenes.ContainsKey(index)) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded: it is not registered.");
            var op = new AsyncOperation { framesLeft = frames };
            sceneLoads.Add((index, op));
            return op;
        }
        static void RunSceneLoads()
        {
            if (sceneLoads.Count == 0) return;
            var (index, op) = sceneLoads[0];
            if (op.framesLeft-- > 0) { op.progress = 0.9f; return; }
            sceneLoads.RemoveAt(0);
            LoadNow(index);
            op.progress = 1; op.isDone = true;
            if (sceneLoads.Count > 0 && sceneLoads[0].op.framesLeft <= 0) RunSceneLoads();
        }

        /// <summary>Replaces the scene at once: roots not kept by DontDestroyOnLoad go, the registered roots come, sceneLoaded fires.</summary>
        public static void LoadNow(int index)
        {
            foreach (GameObject g in roots.ToList()) if (!g.keepOnLoad) DestroyNow(g);
            ActiveSceneIndex = index;
            foreach (string path in scenes[index])
            {
                var prefab = Resources.Load(path) as GameObject;
                if (prefab == null) { Debug.LogError("Scene " + index + ": no prefab at Resources/" + path); continue; }
                GameObject g = Object.Instantiate(prefab);
                g.name = prefab.name;
            }
            SceneManager.RaiseLoaded(new Scene(index));
        }
    }
}
