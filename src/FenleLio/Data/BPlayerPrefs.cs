/*
 * Keeps string, int and float preferences in three in-memory dictionaries, loaded lazily from an
 * encrypted per-user file on first access and written back through FileSaver. Every set, and every
 * get that inserts a missing default, calls QueueSave. QueueSave restarts one delayed save
 * coroutine on the singleton instance, so a burst of changes produces a single write after five
 * quiet seconds. Quitting, losing focus, pausing and loading a scene cancel that pending coroutine
 * and save at once. Bool, vector, quaternion, Pos2D and JSON values are stored by splitting them
 * into the three primitive kinds under derived keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using FenleLio.Singletons;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FenleLio.Data
{
    /// <summary>
    /// All storage members are static; the instance is used only to run the delayed save coroutine
    /// and to receive application and scene events.
    /// </summary>
    public class BPlayerPrefs : SingletonCreate<BPlayerPrefs>
    {
        /// <summary>
        /// Serializable is required because FileSaver writes this object with BinaryFormatter,
        /// which refuses types without it.
        /// </summary>
        [System.Serializable]
        private class BPlayerPrefsData
        {
            public Dictionary<string, string> prefString;
            public Dictionary<string, int> prefInt;
            public Dictionary<string, float> prefFloat;

            /// <summary>
            /// All three maps are filled here so that a fresh object, used when no save file
            /// exists, never hands a null dictionary to the Get and Set methods.
            /// </summary>
            public BPlayerPrefsData()
            {
                prefString = new Dictionary<string, string>();
                prefInt = new Dictionary<string, int>();
                prefFloat = new Dictionary<string, float>();
            }
        }

        // Encryption

        private static byte[] key { get { return new byte[32]; } }
        /// <summary>
        /// Each access returns a new array: 32 bytes for the key and 16 for the vector, which is
        /// the AES block size.
        /// </summary>
        private static byte[] vector { get { return new byte[16]; } }

        private static SimplerAES _simplerAES;
        /// <summary>
        /// Built once on first access and then shared. Save goes through this property, but Load
        /// reads the backing field _simplerAES directly, so this property must have been read
        /// before the first load.
        /// </summary>
        private static SimplerAES simplerAES
        {
            get
            {
                if (_simplerAES == null)
                {
                    _simplerAES = new SimplerAES(key, vector);
                }
                return _simplerAES;
            }

        }
        /// <summary>
        /// Once this is true, later reads return _data without touching disk, so the file is read
        /// at most once per run.
        /// </summary>
        private static bool isInit = false;

        // Data
        private static BPlayerPrefsData _data;
        /// <summary>
        /// The {0} placeholder is filled by path with the OS user name, so each account gets its
        /// own file; a user named player gets gameData_player.dat in the persistent data folder.
        /// </summary>
        private static string _path { get { return Application.persistentDataPath + "/gameData_{0}.dat"; } }
        private static string path { get { return String.Format(_path, Environment.UserName); } }
        /// <summary>
        /// Seconds of quiet that QueueSave waits before writing; each new change restarts the
        /// count.
        /// </summary>
        private static float delayAfterChange = 5f;

        // Properties
        private static BPlayerPrefsData data
        {
            // The flag is set before Load runs, so a failing load is not retried on the next read.
            get
            {
                if (!isInit) // Lazy load
                {
                    isInit = true;
                    Load();
                }
                return _data;
            }
            set { _data = value; }
        }

        // Functions
        #region Functions

        public override void Awake()
        {
            base.Awake();
            Initialize();
        }

        /// <summary>
        /// Reading both properties forces their lazy setup, and the empty bodies just discard the
        /// results. The cipher is created first, then the file is loaded; Load decrypts through the
        /// cipher field, so this order is needed when a save file exists.
        /// </summary>
        public void Initialize()
        {
            if (simplerAES != null) { }
            if (data != null) { }
        }

        /// <summary>
        /// StopAllCoroutines cancels any save already waiting, so only the latest timer survives.
        /// It also stops every other coroutine running on this component.
        /// </summary>
        private static void QueueSave()
        {
            Instance.StopAllCoroutines();
            Instance.StartCoroutine(Instance.DelayedSaveData(delayAfterChange));
        }

        /// <summary>
        /// Save is static and reads the current data when the wait ends, so changes made during the
        /// wait are included.
        /// </summary>
        private IEnumerator DelayedSaveData(float delay)
        {
            yield return new WaitForSeconds(delay);
            Save();
        }
        #endregion

        // Auto save
        #region Unity Functions

        private void OnApplicationQuit()
        {
            // Cancelling the queued save first keeps it from writing a second time after this
            // immediate save.
            StopAllCoroutines();
            Save();
        }

        private void OnApplicationFocus(bool focusStatus)
        {
            // Saves only when focus is lost; regaining focus (true) returns at once.
            if (focusStatus == true) { return; }
            StopAllCoroutines();
            Save();
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Saves only when the app is paused; resuming (false) returns at once.
            if (pauseStatus == false) { return; }
            StopAllCoroutines();
            Save();
        }

        /// <summary>
        /// Saves on every scene load and drops any queued save, since the data is already written.
        /// </summary>
        private void OnLevelLoaded(Scene scene, LoadSceneMode mode)
        {
            StopAllCoroutines();
            Save();
        }

        private void OnEnable()
        {
            // Paired with the removal in OnDisable so a disabled or destroyed instance stops
            // receiving scene events.
            SceneManager.sceneLoaded += OnLevelLoaded;
        }

        private void OnDisable()
        {
            SceneManager.sceneLoaded -= OnLevelLoaded;
        }

        #endregion

        // API

        // GET Functions

        public static string GetString(string key, string defaultValue = "")
        {
            // A missing key is stored with the given default and queued for saving, so the first
            // default wins: GetString("name", "a") then GetString("name", "b") both return "a".
            if (!data.prefString.ContainsKey(key))
            {
                data.prefString.Add(key, defaultValue);
                QueueSave();
            }
            return data.prefString[key];
        }

        /// <summary>
        /// Adds or overwrites, then always queues a save, even when the value is unchanged.
        /// </summary>
        public static void SetString(string key, string newValue)
        {
            if (!data.prefString.ContainsKey(key))
            {
                data.prefString.Add(key, newValue);
            }
            else
            {
                data.prefString[key] = newValue;
            }
            QueueSave();
        }

        /// <summary>
        /// Same insert-on-miss rule as GetString: the first default passed for a key is the one
        /// kept.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            if (!data.prefInt.ContainsKey(key))
            {
                data.prefInt.Add(key, defaultValue);
                QueueSave();
            }
            return data.prefInt[key];
        }

        public static void SetInt(string key, int newValue)
        {
            if (!data.prefInt.ContainsKey(key))
            {
                data.prefInt.Add(key, newValue);
            }
            else
            {
                data.prefInt[key] = newValue;
            }
            QueueSave();
        }


        /// <summary>
        /// Same insert-on-miss rule as GetString, using the float map.
        /// </summary>
        public static float GetFloat(string key, float defaultValue = 0)
        {
            if (!data.prefFloat.ContainsKey(key))
            {
                data.prefFloat.Add(key, defaultValue);
                QueueSave();
            }
            return data.prefFloat[key];
        }

        public static void SetFloat(string key, float newValue)
        {
            if (!data.prefFloat.ContainsKey(key))
            {
                data.prefFloat.Add(key, newValue);
            }
            else
            {
                data.prefFloat[key] = newValue;
            }
            QueueSave();
        }

        /// <summary>
        /// Stored in the int map as 1 or 0. Any other stored int, such as 2 written through SetInt,
        /// reads as false.
        /// </summary>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            int result = GetInt(key, defaultValue == true ? 1 : 0);
            return result == 1;
        }

        public static void SetBool(string key, bool newValue)
        {
            SetInt(key, (newValue) ? 1 : 0);
        }



        /// <summary>
        /// Each component is a separate float entry under the key plus a suffix, so "pos" uses
        /// "pos.x" and "pos.y". These entries share the float map, so SetFloat("pos.x", 3) also
        /// changes this vector's x.
        /// </summary>
        public static Vector2 GetVector2(string key, Vector2 defaultValue = default(Vector2))
        {
            return new Vector2(GetFloat(key + ".x", defaultValue.x), GetFloat(key + ".y", defaultValue.y));
        }

        /// <summary>
        /// Only the x and y components of the argument are written.
        /// </summary>
        public static void SetVector2(string key, Vector3 newValue)
        {
            SetFloat(key + ".x", newValue.x);
            SetFloat(key + ".y", newValue.y);
        }

        /// <summary>
        /// Vector2 and Vector3 under the same key share the ".x" and ".y" entries. GetVector3("p")
        /// after SetVector2("p", v) returns v.x and v.y, with z taken from its own entry or the
        /// default.
        /// </summary>
        public static Vector3 GetVector3(string key, Vector3 defaultValue = default(Vector3))
        {
            return new Vector3(GetFloat(key + ".x", defaultValue.x), GetFloat(key + ".y", defaultValue.y), GetFloat(key + ".z", defaultValue.z));
        }

        public static void SetVector3(string key, Vector3 newValue)
        {
            SetFloat(key + ".x", newValue.x);
            SetFloat(key + ".y", newValue.y);
            SetFloat(key + ".z", newValue.z);
        }

        /// <summary>
        /// default(Quaternion) has all four components at zero, not the identity rotation, so
        /// callers relying on the default get (0,0,0,0).
        /// </summary>
        public static Quaternion GetQuaternion(string key, Quaternion defaultValue = default(Quaternion))
        {
            return new Quaternion(GetFloat(key + ".x", defaultValue.x), GetFloat(key + ".y", defaultValue.y), GetFloat(key + ".z", defaultValue.z), GetFloat(key + ".w", defaultValue.w));
        }

        public static void SetQuaternion(string key, Quaternion newValue)
        {
            SetFloat(key + ".x", newValue.x);
            SetFloat(key + ".y", newValue.y);
            SetFloat(key + ".z", newValue.z);
            SetFloat(key + ".w", newValue.w);
        }

        /// <summary>
        /// Stored as two int entries, key.x and key.y, in the int map.
        /// </summary>
        public static Pos2D GetPos2D(string key, Pos2D defaultValue = default(Pos2D))
        {
            return new Pos2D(GetInt(key + ".x", defaultValue.x), GetInt(key + ".y", defaultValue.y));
        }

        public static void SetPos2D(string key, Pos2D newValue)
        {
            SetInt(key + ".x", newValue.x);
            SetInt(key + ".y", newValue.y);
        }

        /// <summary>
        /// The default is turned into JSON only to act as the string default. If the key already
        /// exists, the stored JSON is parsed instead.
        /// </summary>
        public static T GetJsonObject<T>(string key, T defaultValue = default(T))
        {
            return JsonUtility.FromJson<T>(GetString(key, JsonUtility.ToJson(defaultValue)));
        }

        public static void SetJsonObject<T>(string key, T newValue)
        {
            SetString(key, JsonUtility.ToJson(newValue));
        }

        // Save and Load
        #region Save and Load
        public static void Save()
        {
            // Rewrites the whole file with every dictionary. Reading data here also triggers the
            // first load if nothing has been read yet.
            FileSaver.Encrypt(simplerAES, path, data);
        }

        private static void Load()
        {
            if(Instance != null)
            {
            }

            // Starts from empty maps so that a missing file leaves usable, empty dictionaries.
            data = new BPlayerPrefsData();
           
            if (System.IO.File.Exists(path))
            {
                // Replaces the empty set with the decrypted object when a save file exists.
                data = FileSaver.Decrypt<BPlayerPrefsData>(_simplerAES, path);
            }
        }

        #endregion
    }
}
