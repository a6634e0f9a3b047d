/*
 * Wraps one value stored directly in Unity PlayerPrefs under a fixed key, with a default returned
 * when nothing is stored. The value property picks a storage scheme by comparing T with known
 * types at run time. Strings, floats and ints use the matching PlayerPrefs call and bools use 0/1
 * ints. Vectors, quaternions and Pos2D get one entry per component under key plus ".x", ".y" and
 * so on, and any other type is stored as a JSON string. Unlike BPlayerPrefs, nothing is cached or
 * delayed; every get and set goes straight to PlayerPrefs.
 */
using UnityEngine;

namespace FenleLio.Data
{
    public class PersistentData<T>
    {
        public string key;

        /// <summary>
        /// Kept for Reset and returned whenever the key is absent; reading never writes it to
        /// PlayerPrefs.
        /// </summary>
        private T defaultValue = default(T);

        public PersistentData(string key, T defaultValue)
        {
            this.key = key;
            this.defaultValue = defaultValue;
        }

        public T value
        {
            get
            {
                // The (T)(object) double cast moves between the generic T and the concrete type
                // through boxing, because C# does not allow a direct cast between them.
                if (typeof(T) == typeof(string)) { return (T)(object)PlayerPrefs.GetString(key, (string)(object)defaultValue); }
                if (typeof(T) == typeof(float)) { return (T)(object)PlayerPrefs.GetFloat(key, (float)(object)defaultValue); }
                if (typeof(T) == typeof(int)) { return (T)(object)PlayerPrefs.GetInt(key, System.Convert.ToInt32(defaultValue)); }
                // Any stored int other than 1 reads as false.
                if (typeof(T) == typeof(bool)) { bool objBool = (bool)(object)defaultValue; return (T)(object)(PlayerPrefs.GetInt(key, objBool == true ? 1 : 0) == 1); }
                if (typeof(T) == typeof(Vector2)) { Vector2 objVector2 = (Vector2)(object)defaultValue; return (T)(object)new Vector2(PlayerPrefs.GetFloat(key + ".x", objVector2.x), PlayerPrefs.GetFloat(key + ".y", objVector2.y)); }
                if (typeof(T) == typeof(Vector3)) { Vector3 objVector3 = (Vector3)(object)defaultValue; return (T)(object)new Vector3(PlayerPrefs.GetFloat(key + ".x", objVector3.x), PlayerPrefs.GetFloat(key + ".y", objVector3.y), PlayerPrefs.GetFloat(key + ".z", objVector3.z)); }
                if (typeof(T) == typeof(Quaternion)) { Quaternion objQuaternion = (Quaternion)(object)defaultValue; return (T)(object)new Quaternion(PlayerPrefs.GetFloat(key + ".x", objQuaternion.x), PlayerPrefs.GetFloat(key + ".y", objQuaternion.y), PlayerPrefs.GetFloat(key + ".z", objQuaternion.z), PlayerPrefs.GetFloat(key + ".w", objQuaternion.w)); }
                if (typeof(T) == typeof(Pos2D)) { Pos2D objPos2D = (Pos2D)(object)defaultValue; return (T)(object)new Pos2D(PlayerPrefs.GetInt(key + ".x", objPos2D.x), PlayerPrefs.GetInt(key + ".y", objPos2D.y)); }
                // Fallback for every other type; the default is turned into JSON only to serve as
                // the string default when the key is missing.
                return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key, JsonUtility.ToJson(defaultValue)));
            }
            set
            {
                // The setter mirrors the getter branch for branch. A new type must be added to
                // both, or it is written one way and read another.
                if (typeof(T) == typeof(string)) { PlayerPrefs.SetString(key, (string)(object)value); }
                else if (typeof(T) == typeof(float)) { PlayerPrefs.SetFloat(key, (float)(object)value); }
                else if (typeof(T) == typeof(int)) { PlayerPrefs.SetInt(key, System.Convert.ToInt32(value)); }
                else if (typeof(T) == typeof(bool)) { PlayerPrefs.SetInt(key, ((bool)(object)value) == true ? 1 : 0); }
                else if (typeof(T) == typeof(Vector2)) { Vector2 objVector2 = (Vector2)(object)value; PlayerPrefs.SetFloat(key + ".x", objVector2.x); PlayerPrefs.SetFloat(key + ".y", objVector2.y); }
                else if (typeof(T) == typeof(Vector3)) { Vector3 objVector3 = (Vector3)(object)value; PlayerPrefs.SetFloat(key + ".x", objVector3.x); PlayerPrefs.SetFloat(key + ".y", objVector3.y); PlayerPrefs.SetFloat(key + ".z", objVector3.z); }
                else if (typeof(T) == typeof(Quaternion)) { Quaternion objQuaternion = (Quaternion)(object)value; PlayerPrefs.SetFloat(key + ".x", objQuaternion.x); PlayerPrefs.SetFloat(key + ".y", objQuaternion.y); PlayerPrefs.SetFloat(key + ".z", objQuaternion.z); PlayerPrefs.SetFloat(key + ".w", objQuaternion.w); }
                else if (typeof(T) == typeof(Pos2D)) { Pos2D objPos2D = (Pos2D)(object)value; PlayerPrefs.SetInt(key + ".x", objPos2D.x); PlayerPrefs.SetInt(key + ".y", objPos2D.y); }
                else { PlayerPrefs.SetString(key, JsonUtility.ToJson(value)); }
            }
        }

        /// <summary>
        /// Writes the default back rather than deleting the key, so afterwards the key exists and
        /// holds the default value.
        /// </summary>
        public void Reset()
        {
            this.value = defaultValue;
        }
    }
}
