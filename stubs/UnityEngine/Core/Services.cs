// Stand-in for the Unity engine: Time, Debug, PlayerPrefs, JsonUtility, Application, the Android bridge, scenes and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale; time += deltaTime;
            frameCount++;
        }
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = 0; timeScale = 1; frameCount = 0; }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Engine.Log?.Invoke(message?.ToString() ?? "Null");
        /// <summary>
        /// The context argument is dropped, unlike Unity, which links the console entry to that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Log?.Invoke("Warning: " + message);
        public static void LogError(object message) => Engine.Log?.Invoke("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Engine.Log?.Invoke("Exception: " + e);
    }

    /// <summary>Typed keys kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, JToken> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) : new Dictionary<string, JToken>();
                }
                return prefs;
            }
        }
        /// <summary>
        /// Every set writes the whole file at once in this stub, unlike Unity, which keeps changes
        /// in memory until Save or a normal quit.
        /// </summary>
        static void Set(string key, JToken v) { Prefs[key] = v; Save(); }
        static T Get<T>(string key, T def, JTokenType type) => Prefs.TryGetValue(key, out JToken v) && v.Type == type ? v.ToObject<T>() : def;
        public static void SetInt(string key, int value) => Set(key, new JValue(value));
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
        public static void SetFloat(string key, float value) => Set(key, new JValue((double)value));
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, defaultValue, JTokenType.Float);
        public static void SetString(string key, string value) => Set(key, new JValue(value));
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        }
    }

    /// <summary>Unity's JSON rules: public and [SerializeField] fields only, no properties, [NonSerialized] skipped, handed on to Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                Cloner.AllFields(t).Where(f => Cloner.IsSerialized(f) && !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                JsonObjectContract c = base.CreateObjectContract(t);
                if (c.DefaultCreator == null && !t.IsAbstract) c.DefaultCreator = () => Cloner.New(t);
                return c;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Culture = System.Globalization.CultureInfo.InvariantCulture
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool pretty) => obj == null ? "" : JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (!string.IsNullOrEmpty(json)) JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-save");
        public static bool isPlaying => true;
        /// <summary>
        /// isEditor and isMobilePlatform are fixed at false and true in this stub, unlike Unity,
        /// where they report the platform the game runs on.
        /// </summary>
        public static bool isEditor => false;
        public static bool isMobilePlatform => true;
        public static int targetFrameRate { get; set; } = 30;
        public static string bundleIdentifier { get; set; } = "com.game.mobile";
        /// <summary>The last URL the game asked the phone to open.</summary>
        public static string LastOpenedUrl { get; private set; }
        /// <summary>
        /// No browser or app is opened in this stub: the URL is only recorded and logged, unlike
        /// Unity, which hands it to the platform.
        /// </summary>
        public static void OpenURL(string url) { LastOpenedUrl = url; Debug.Log("OpenURL: " + url); }
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.QuitRequested = true;
        }
    }

    /// <summary>The phone's Java bridge: answers the calls that read the Android device id (from Engine.DeviceId).</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject(className + "." + field);
        public T Call<T>(string method, params object[] args) => Answer<T>(method, args);
        public T CallStatic<T>(string method, params object[] args) => Answer<T>(method, args);
        T Answer<T>(string method, object[] args)
        {
            // No Java is called in this stub: a string answer is the device id only when an
            // argument equals "android_id" and null otherwise, object answers are new bridge
            // objects named after the call, and every other type gets its default, unlike Unity,
            // which forwards every call to the JVM.
            if (typeof(T) == typeof(string))
                return (T)(object)(args.Contains("android_id") ? Engine.DeviceId : null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + method) : default;
        }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int framesLeft;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type t) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public Scene(int index) { buildIndex = index; }
        public int buildIndex { get; }
    }

    /// <summary>Scenes by build index, as the host registers them (Engine.RegisterScene); loads happen at the end of the frame.</summary>
    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s)
        {
            foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
                Engine.Guard(() => h(s, LoadSceneMode.Single));
        }
        internal static void ClearHandlers() => sceneLoaded = null;
        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneIndex);
        public static void LoadScene(int sceneBuildIndex) => Engine.QueueSceneLoad(sceneBuildIndex, 0);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.QueueSceneLoad(sceneBuildIndex, 2);
    }
}
