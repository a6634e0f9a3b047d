/*
 * Static extension helpers for Unity code: binary writing to a FileStream or byte list and reading
 * back from byte arrays, vector and float math, list editing and lookup, hierarchy and component
 * search, string slicing and matching, time formatting, PlayerPrefs storage, struct and JSON byte
 * conversion, and camera corner projection. The Read overloads share one contract: they advance a
 * ref position past what they read and return false when the bytes run short, so callers chain
 * reads on one cursor. The string Compare feeds the list Compare, HasBold and GetNiceTimeText, and
 * Div and Mul feed SetLossyScale and GetScreenPos. GetSemiRandom keeps the only shared static
 * state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FenleLio.TextLocalization;

using Points = System.Collections.Generic.List<UnityEngine.Vector3>;
using UnityEngine;
using EventSystems = UnityEngine.EventSystems;

using Runtime = System.Runtime;
using Serialization = System.Runtime.Serialization;
using Formatters = System.Runtime.Serialization.Formatters;
using InteropServices = System.Runtime.InteropServices;
public static class EldaniaExtensions
{
    #region BYTES
    /// <summary>
    /// Each component goes through the float overload, which widens it to a double, so a vector
    /// takes 24 bytes, the same layout that Read(out Vector3) and GetByte(Vector3) use.
    /// </summary>
    public static void Write(this FileStream blockFile, Vector3 value)
    {
        blockFile.Write(value.x);
        blockFile.Write(value.y);
        blockFile.Write(value.z);
    }
    /// <summary>
    /// BitConverter uses the machine's byte order, and the readers below decode with BitConverter
    /// too, so data round-trips between machines of the same endianness.
    /// </summary>
    public static void Write(this FileStream blockFile, double value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        blockFile.Write(bytes, 0, bytes.Length);
    }
    public static void Write(this FileStream blockFile, int value)
    {
        byte[] bytes = BitConverter.GetBytes(value);
        blockFile.Write(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// A bool is stored as a full 4-byte int, 1 for true and 0 for false.
    /// </summary>
    public static void Write(this FileStream blockFile, bool value)
    {
        blockFile.Write(Convert.ToInt32(value));
    }
    /// <summary>
    /// The float is widened to an 8-byte double so that Read(out float), which reads a double and
    /// narrows it, finds the width it expects.
    /// </summary>
    public static void Write(this FileStream blockFile, float value)
    {
        byte[] bytes = BitConverter.GetBytes((double)value);
        blockFile.Write(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// The layout is a 4-byte length holding the UTF-8 byte count, not the character count,
    /// followed by those bytes. GetBytes emits no byte order mark, so the prefix matches the
    /// payload. Example: "hé" writes 3 and then three bytes.
    /// </summary>
    public static void Write(this FileStream blockFile, string text)
    {
        byte[] textASBytes = new UTF8Encoding(true).GetBytes(text);
        blockFile.Write(textASBytes.Length);
        blockFile.Write(textASBytes, 0, textASBytes.Length);
    }
    /// <summary>
    /// Reads the length prefix, then that many UTF-8 bytes. If the prefix reads but the payload
    /// does not fit, the method returns false with startPos already moved 4 bytes past the prefix,
    /// so a retry from the same variable starts in the wrong place. Example: prefix 3 followed by
    /// "abc" at position 0 gives "abc" and leaves startPos at 7.
    /// </summary>
    public static bool Read(this byte[] blockFile, out string value, ref int startPos)
    {
        value = string.Empty;
        int count;
        if (!Read(blockFile, out count, ref startPos)) return false;

        // Succeeds only when the whole string lies inside the array.
        if (startPos + count > blockFile.Length) return false;

        value = System.Text.Encoding.UTF8.GetString(blockFile, startPos, count);
        startPos += count;
        return true;
    }
    /// <summary>
    /// On failure value is 0 and startPos does not move. On success startPos grows by exactly 4.
    /// </summary>
    public static bool Read(this byte[] blockFile, out int value, ref int startPos)
    {
        value = 0;

        // Succeeds only when the 4 bytes lie inside the array. The 64-bit readers below keep the
        // same rule with 8 bytes.
        if (startPos + 4 > blockFile.Length) return false;

        value = BitConverter.ToInt32(blockFile, startPos);
        startPos += 4;

        return true;
    }

    public static bool Read(this byte[] blockFile, out long value, ref int startPos)
    {
        value = 0;

        if (startPos + 8 > blockFile.Length) return false;

        value = BitConverter.ToInt64(blockFile, startPos);
        startPos += 8;
        return true;
    }
    public static bool Read(this byte[] blockFile, out ulong value, ref int startPos)
    {
        value = 0;

        if (startPos + 8 > blockFile.Length) return false;

        value = BitConverter.ToUInt64(blockFile, startPos);
        startPos += 8;
        return true;
    }

    /// <summary>
    /// The float and Vector3 readers are built on this reader and narrow its result to float.
    /// </summary>
    public static bool Read(this byte[] blockFile, out double value, ref int startPos)
    {
        value = 0;

        if (startPos + 8 > blockFile.Length) return false;

        value = BitConverter.ToDouble(blockFile, startPos);
        startPos += 8;

        return true;
    }
    /// <summary>
    /// Consumes exactly one byte. Only the value 1 reads as true; any other byte reads as false.
    /// </summary>
    public static bool Read(this byte[] blockFile, out bool value, ref int startPos)
    {
        value = false;
        if (startPos >= blockFile.Length) return false;

        value = blockFile[startPos++] == 1;

        return true;
    }
    /// <summary>
    /// Reads 8 bytes as a double and narrows the result to float, so any precision beyond float is
    /// dropped. On failure value stays 0.
    /// </summary>
    public static bool Read(this byte[] blockFile, out float value, ref int startPos)
    {
        value = 0;

        double valueLarge = 0;
        if (!Read(blockFile, out valueLarge, ref startPos)) return false;

        value = (float)valueLarge;

        return true;
    }
    /// <summary>
    /// Reads x, y and z as three doubles in that order. If a later component is missing, value
    /// stays zero, but startPos has already moved past the components that did read.
    /// </summary>
    public static bool Read(this byte[] blockFile, out Vector3 value, ref int startPos)
    {
        value = Vector3.zero;

        double xVal;
        if (!Read(blockFile, out xVal, ref startPos)) return false;

        double yVal;
        if (!Read(blockFile, out yVal, ref startPos)) return false;

        double zVal;
        if (!Read(blockFile, out zVal, ref startPos)) return false;

        value.x = (float)xVal;
        value.y = (float)yVal;
        value.z = (float)zVal;

        return true;
    }
    /// <summary>
    /// The prefix is the UTF-8 byte count of text and the payload its UTF-8 bytes, as
    /// Read(out string) reads them.
    /// </summary>
    public static void GetByte(this string text, ref List<byte> info)
    {
        // GetByteCount and GetBytes agree on the length because neither adds a byte order mark.
        Encoding.UTF8.GetByteCount(text).GetByte(ref info);
        info.AddRange(new UTF8Encoding(true).GetBytes(text));
    }
    /// <summary>
    /// Appends the 4 raw BitConverter bytes. The list only grows, so clearing it between records is
    /// up to the caller.
    /// </summary>
    public static void GetByte(this int thisVal, ref List<byte> info)
    {
        info.AddRange(BitConverter.GetBytes(thisVal));
    }
    /// <summary>
    /// Appends the 4-byte single-precision form, not a widened double.
    /// </summary>
    public static void GetByte(this float thisVal, ref List<byte> info)
    {
        info.AddRange(BitConverter.GetBytes(thisVal));
    }
    public static void GetByte(this long thisVal, ref List<byte> info)
    {
        info.AddRange(BitConverter.GetBytes(thisVal));
    }
    /// <summary>
    /// A bool appends a single byte, 1 or 0.
    /// </summary>
    public static void GetByte(this bool thisVal, ref List<byte> info)
    {
        info.AddRange(BitConverter.GetBytes(thisVal));
    }
    /// <summary>
    /// The blob layout is a 4-byte element count followed by the raw bytes.
    /// </summary>
    public static void GetByte(this byte[] thisVal, ref List<byte> info)
    {
        thisVal.Length.GetByte(ref info);
        info.AddRange(thisVal);
    }
    /// <summary>
    /// Widening each axis to double gives the 24-byte layout of Write(Vector3), which Read(out
    /// Vector3) can read back.
    /// </summary>
    public static void GetByte(this Vector3 thisVal, ref List<byte> info)
    {
        info.AddRange(BitConverter.GetBytes((double)thisVal.x));
        info.AddRange(BitConverter.GetBytes((double)thisVal.y));
        info.AddRange(BitConverter.GetBytes((double)thisVal.z));
    }
    /// <summary>
    /// Returns raw UTF-8 bytes with no length prefix, so the caller must track the length when
    /// reading them back.
    /// </summary>
    public static byte[] ReturnByte(this string text)
    {
        return new UTF8Encoding(true).GetBytes(text);
    }
    #endregion
    #region VECTOR
    #region VECTOR3

    /// <summary>
    /// Keeps the direction and limits the length to [min, max]. Example: (3,4,0) with min 1 and max
    /// 2 has length 5, so it becomes (0.6,0.8,0)*2 = (1.2,1.6,0). A zero vector stays zero because
    /// normalizing it gives zero.
    /// </summary>
    public static Vector3 ClampDist(this Vector3 thisVal, float min, float max)
    {
        float mag = thisVal.magnitude;
        if (mag < min || mag > max)
        {
            Vector3 norm = thisVal.normalized;

            return norm * Mathf.Clamp(Mathf.Abs(mag), min, max);
        }
        else
        {
            return thisVal;
        }
    }

    /// <summary>
    /// Clamps each axis separately against the same bounds, so the direction can change. ClampDist,
    /// by contrast, keeps the direction.
    /// </summary>
    public static Vector3 Clamp(this Vector3 thisVal, float min, float max)
    {
        return new Vector3(Mathf.Clamp(thisVal.x, min, max), Mathf.Clamp(thisVal.y, min, max), Mathf.Clamp(thisVal.z, min, max));
    }
    /// <summary>
    /// The letter in the name is the axis that receives the gap. Here the 2D x and y become the 3D
    /// y and z, and x is set to 0. GetVector3Y instead lays the 2D vector on the x-z plane.
    /// </summary>
    public static Vector3 GetVector3X(this Vector2 thisVal)
    {
        return new Vector3(0, thisVal.x, thisVal.y);
    }
    public static Vector3 GetVector3Y(this Vector2 thisVal)
    {
        return new Vector3(thisVal.x, 0, thisVal.y);
    }
    /// <summary>
    /// Places the 2D vector in the x-y plane, with an optional z.
    /// </summary>
    public static Vector3 GetVector3Z(this Vector2 thisVal, float zVal = 0)
    {
        return new Vector3(thisVal.x, thisVal.y, zVal);
    }
    /// <summary>
    /// Flattens the vector onto the x-z plane by zeroing y.
    /// </summary>
    public static Vector3 GetVector3Y(this Vector3 thisVal)
    {
        return new Vector3(thisVal.x, 0, thisVal.z);
    }
    /// <summary>
    /// Each axis is drawn separately from [-Random, Random], so results fill a cube, not a sphere.
    /// </summary>
    public static Vector3 Random(float Random)
    {
        return new Vector3(UnityEngine.Random.Range(-Random, Random), UnityEngine.Random.Range(-Random, Random), UnityEngine.Random.Range(-Random, Random));
    }
    public static Vector3 Random(float xRandom, float yRandom, float zRandom)
    {
        return new Vector3(UnityEngine.Random.Range(-xRandom, xRandom), UnityEngine.Random.Range(-yRandom, yRandom), UnityEngine.Random.Range(-zRandom, zRandom));
    }

    /// <summary>
    /// Component-wise product. The * operator on Vector3 only scales by a scalar.
    /// </summary>
    public static Vector3 Mul(this Vector3 thisPoint, Vector3 mulVal)
    {
        return new Vector3(thisPoint.x * mulVal.x, thisPoint.y * mulVal.y, thisPoint.z * mulVal.z);
    }

    /// <summary>
    /// Subtracts the same scalar from every axis. Plus below adds it the same way.
    /// </summary>
    public static Vector3 Minus(this Vector3 thisPoint, float val)
    {
        return new Vector3(thisPoint.x - val, thisPoint.y - val, thisPoint.z - val);
    }

    public static Vector3 Plus(this Vector3 thisPoint, float val)
    {
        return new Vector3(thisPoint.x + val, thisPoint.y + val, thisPoint.z + val);
    }



    /// <summary>
    /// Rotates in the x-z plane by rotationVal radians and leaves y unchanged. Example: (1,5,0)
    /// rotated by π/2 gives about (0,5,1). The struct parameter is a copy, so the caller's vector
    /// is not changed.
    /// </summary>
    public static Vector3 RotateY(this Vector3 thisPoint, float rotationVal)
    {
        float tx = thisPoint.x * Mathf.Cos(rotationVal) - thisPoint.z * Mathf.Sin(rotationVal);
        float tz = thisPoint.x * Mathf.Sin(rotationVal) + thisPoint.z * Mathf.Cos(rotationVal);
        thisPoint.x = tx;
        thisPoint.z = tz;
        return thisPoint;
    }

    /// <summary>
    /// Moves the point into pivot-relative space, rotates it by Euler angles in degrees, then moves
    /// it back, so the pivot is the fixed point of the rotation.
    /// </summary>
    public static Vector3 RotateAroundPivot(this Vector3 point, Vector3 pivot, Vector3 angles)
    {
        Vector3 dir = point - pivot;
        dir = Quaternion.Euler(angles) * dir;
        point = dir + pivot;
        return point;
    }
    /// <summary>
    /// The same rotation, about the origin.
    /// </summary>
    public static Vector3 Rotate(this Vector3 point, Vector3 angles)
    {
        return Quaternion.Euler(angles) * point;
    }

    /// <summary>
    /// Arithmetic mean of the three axes.
    /// </summary>
    public static float GetMedium(this Vector3 point)
    {
        return (point.x + point.y + point.z) / 3;
    }

    /// <summary>
    /// Midpoint. Example: (0,0,0) and (4,2,6) give (2,1,3).
    /// </summary>
    public static Vector3 GetCenter(this Vector3 minPoint, Vector3 endPoint)
    {
        return ((endPoint - minPoint) / 2) + minPoint;
    }

    /// <summary>
    /// Each axis gets its own random fraction, so the result can be anywhere in the box the two
    /// corners span, not only on the line between them.
    /// </summary>
    public static Vector3 GetRandomCenter(this Vector3 minPoint, Vector3 endPoint)
    {
        return new Vector3(Mathf.Lerp(minPoint.x, endPoint.x, UnityEngine.Random.Range(0, 1f)), Mathf.Lerp(minPoint.y, endPoint.y, UnityEngine.Random.Range(0, 1f)), Mathf.Lerp(minPoint.z, endPoint.z, UnityEngine.Random.Range(0, 1f)));
    }

    /// <summary>
    /// Per-axis minimum. Together with GetMax it turns two arbitrary corners into an ordered box.
    /// </summary>
    public static Vector3 GetMin(this Vector3 minPoint, Vector3 endPoint)
    {
        return new Vector3(Mathf.Min(minPoint.x, endPoint.x), Mathf.Min(minPoint.y, endPoint.y), Mathf.Min(minPoint.z, endPoint.z));
    }
    public static Vector3 GetMax(this Vector3 minPoint, Vector3 endPoint)
    {
        return new Vector3(Mathf.Max(minPoint.x, endPoint.x), Mathf.Max(minPoint.y, endPoint.y), Mathf.Max(minPoint.z, endPoint.z));
    }

    /// <summary>
    /// Jitters around thisVal by up to x, y and z per axis. The overload below takes the three
    /// extents from other.
    /// </summary>
    public static Vector3 Random(this Vector3 thisVal, float x, float y, float z)
    {
        return new Vector3(
                    UnityEngine.Random.Range(thisVal.x - x, thisVal.x + x),
                    UnityEngine.Random.Range(thisVal.y - y, thisVal.y + y),
                    UnityEngine.Random.Range(thisVal.z - z, thisVal.z + z));
    }
    public static Vector3 Random(this Vector3 thisVal, Vector3 other)
    {
        return new Vector3(
                    UnityEngine.Random.Range(thisVal.x - other.x, thisVal.x + other.x),
                    UnityEngine.Random.Range(thisVal.y - other.y, thisVal.y + other.y),
                    UnityEngine.Random.Range(thisVal.z - other.z, thisVal.z + other.z));
    }

    /// <summary>
    /// Compares squared lengths to avoid a square root. Both bounds are strict: with minMax (1,3),
    /// a distance of exactly 3 is out of range.
    /// </summary>
    public static bool InRange(this Vector3 firstPoint, Vector3 secondPoint, Vector2 minMax)
    {
        float sqrMag = (firstPoint - secondPoint).sqrMagnitude;
        return (sqrMag > (minMax.x * minMax.x) && sqrMag < (minMax.y * minMax.y));
    }

    public static bool InRange(this Vector2 firstPoint, Vector2 secondPoint, Vector2 minMax)
    {
        float sqrMag = (firstPoint - secondPoint).sqrMagnitude;
        return (sqrMag > (minMax.x * minMax.x) && sqrMag < (minMax.y * minMax.y));
    }


    /// <summary>
    /// Tests each axis on its own, so the region is a box, not a sphere. Each axis must differ from
    /// target by strictly less than limit, so a limit of 0 never matches.
    /// </summary>
    public static bool Similar(this Vector3 value, Vector3 target, float limit)
    {
        return (
            value.x < target.x + limit && value.x > target.x - limit &&
            value.y < target.y + limit && value.y > target.y - limit &&
            value.z < target.z + limit && value.z > target.z - limit);
    }



    /// <summary>
    /// Uses Mathf.LerpAngle on each axis, so each Euler component takes the shorter way round 360
    /// degrees. For example, 350 to 10 passes through 0.
    /// </summary>
    public static Vector3 LerpAngle(this Vector3 firstPoint, Vector3 secondPoint, float lerpVal)
    {
        return new Vector3(Mathf.LerpAngle(firstPoint.x, secondPoint.x, lerpVal), Mathf.LerpAngle(firstPoint.y, secondPoint.y, lerpVal), Mathf.LerpAngle(firstPoint.z, secondPoint.z, lerpVal));
    }

    public static Vector3 Abs(this Vector3 firstPoint)
    {
        return new Vector3(Mathf.Abs(firstPoint.x), Mathf.Abs(firstPoint.y), Mathf.Abs(firstPoint.z));
    }

    /// <summary>
    /// Takes the magnitudes from thisVal and the signs from compare, and a zero in compare counts
    /// as positive. Example: (-2,3,-4) with compare (1,-1,0) gives (2,-3,4).
    /// </summary>
    public static Vector3 FlipDir(this Vector3 thisVal, Vector3 compare)
    {
        return new Vector3(compare.x < 0 ? -Mathf.Abs(thisVal.x) : Mathf.Abs(thisVal.x),
                            compare.y < 0 ? -Mathf.Abs(thisVal.y) : Mathf.Abs(thisVal.y),
                            compare.z < 0 ? -Mathf.Abs(thisVal.z) : Mathf.Abs(thisVal.z));
    }

    /// <summary>
    /// Splits on commas and parses each part with float.TryParse under the current culture. A part
    /// that fails to parse sets its axis to 0, and axes with no part keep thisVal's values.
    /// Example: "1,2" on (5,5,5) gives (1,2,5). Split always yields at least one part, so x is
    /// always assigned.
    /// </summary>
    public static Vector3 FromString(this Vector3 thisVal, string value)
    {
        string[] vector3String = value.Split(',');
        if (vector3String.Length >= 1)
        {
            float.TryParse(vector3String[0], out thisVal.x);
        }
        if (vector3String.Length >= 2)
        {
            float.TryParse(vector3String[1], out thisVal.y);
        }
        if (vector3String.Length >= 3)
        {
            float.TryParse(vector3String[2], out thisVal.z);
        }
        return thisVal;
    }
    #endregion
    #region VECTOR2
    /// <summary>
    /// Rotates counter-clockwise by rad radians in the usual x-y sense. Example: (1,0) by π/2 gives
    /// about (0,1).
    /// </summary>
    public static Vector2 Rotate(this Vector2 thisValue, float rad)
    {
        float tx = thisValue.x * Mathf.Cos(rad) - thisValue.y * Mathf.Sin(rad);
        float tz = thisValue.x * Mathf.Sin(rad) + thisValue.y * Mathf.Cos(rad);

        return new Vector2(tx, tz);
    }
    /// <summary>
    /// Drops y and keeps x and z. GetVector3Y(Vector2) rebuilds the vector with y set to 0.
    /// </summary>
    public static Vector2 GetVector2Y(this Vector3 thisVal)
    {
        return new Vector2(thisVal.x, thisVal.z);
    }
    /// <summary>
    /// Drops z and keeps x and y.
    /// </summary>
    public static Vector2 GetVector2Z(this Vector3 thisVal)
    {
        return new Vector2(thisVal.x, thisVal.y);
    }
    /// <summary>
    /// Uses the same formula as Rotate. The parameter is a copy, so the caller's vector is not
    /// changed; use the returned value.
    /// </summary>
    public static Vector2 RotateThis(this Vector2 thisVal, float aAngle)
    {
        float tx = thisVal.x * Mathf.Cos(aAngle) - thisVal.y * Mathf.Sin(aAngle);
        float tz = thisVal.x * Mathf.Sin(aAngle) + thisVal.y * Mathf.Cos(aAngle);
        thisVal.x = tx;
        thisVal.y = tz;

        return thisVal;
    }


    public static Vector2 Mul(this Vector2 thisPoint, Vector2 mulVal)
    {
        return new Vector2(thisPoint.x * mulVal.x, thisPoint.y * mulVal.y);
    }
    /// <summary>
    /// Component-wise division. A zero component in devVal follows float rules and gives infinity
    /// or NaN on that axis.
    /// </summary>
    public static Vector3 Div(this Vector3 thisPoint, Vector3 devVal)
    {
        return new Vector3(thisPoint.x / devVal.x, thisPoint.y / devVal.y, thisPoint.z / devVal.z);
    }
    public static Vector2 Div(this Vector2 thisPoint, Vector2 devVal)
    {
        return new Vector2(thisPoint.x / devVal.x, thisPoint.y / devVal.y);
    }
    public static Vector2 Add(this Vector2 thisPoint, float value)
    {
        return new Vector2(thisPoint.x + value, thisPoint.y + value);
    }
    public static Vector2 Clamp(this Vector2 thisVal, float min, float max)
    {
        return new Vector2(Mathf.Clamp(thisVal.x, min, max), Mathf.Clamp(thisVal.y, min, max));
    }
    /// <summary>
    /// Follows the same rule as the Vector3 ClampDist, in two dimensions.
    /// </summary>
    public static Vector2 ClampDist(this Vector2 thisVal, float min, float max)
    {
        float mag = thisVal.magnitude;
        if (mag < min || mag > max)
        {
            Vector2 norm = thisVal.normalized;

            return norm * Mathf.Clamp(Mathf.Abs(mag), min, max);
        }
        else
        {
            return thisVal;
        }
    }

    /// <summary>
    /// Builds a Vector3 with z at 0, which the return statement converts implicitly back to a
    /// Vector2.
    /// </summary>
    public static Vector2 GetRandomCenter(this Vector2 minPoint, Vector2 endPoint)
    {
        return new Vector3(Mathf.Lerp(minPoint.x, endPoint.x, UnityEngine.Random.Range(0, 1f)), Mathf.Lerp(minPoint.y, endPoint.y, UnityEngine.Random.Range(0, 1f)));
    }

    public static Vector2 Abs(this Vector2 minPoint)
    {
        return new Vector2(Mathf.Abs(minPoint.x), Mathf.Abs(minPoint.y));
    }

    /// <summary>
    /// Treats x as the lower bound and y as the upper bound. The float Random.Range includes both
    /// ends.
    /// </summary>
    public static float GetRandom(this Vector2 thisValue)
    {
        return UnityEngine.Random.Range(thisValue.x, thisValue.y);
    }

    /// <summary>
    /// Angle in radians from the positive x axis, in the range -π to π, as Atan2 returns it.
    /// </summary>
    public static float GetAngle(this Vector2 thisVal)
    {
        return Mathf.Atan2(thisVal.y, thisVal.x);
    }

    /// <summary>
    /// Measures the direction from second toward thisVal.
    /// </summary>
    public static float GetAngle(this Vector2 thisVal, Vector2 second)
    {
        Vector2 dif = (thisVal - second).normalized;
        return Mathf.Atan2(dif.y, dif.x);
    }

    /// <summary>
    /// Gives the angle between the direction from thisVal to second and targetAngel, in radians
    /// from 0 to π. The raw difference of two atan2 angles can reach 2π, so it is wrapped once.
    /// Example: 170° and -170° differ by 340°, which wraps to -20°, and 20° is returned in radians.
    /// </summary>
    public static float AngleDif(this Vector2 thisVal, Vector2 second, Vector2 targetAngel)
    {
        Vector2 dif = second - thisVal;
        Vector2 Tester = dif.normalized;
        Vector2 TargetAngelTest = targetAngel.normalized;

        float a = GetAngle(Tester);
        float b = GetAngle(TargetAngelTest);
        float c = a - b;
        if (c > Mathf.PI || c < -Mathf.PI)
        {
            if (c > 0)
            {
                c -= 2 * Mathf.PI;
            }
            else
            {
                c += 2 * Mathf.PI;
            }
        }
        return Mathf.Abs(c);
    }

    /// <summary>
    /// Treats x and y as the ends of a range. Mathf.Lerp clamps percentage to 0..1.
    /// </summary>
    public static float Lerp(this Vector2 thisVal, float percentage)
    {
        return Mathf.Lerp(thisVal.x, thisVal.y, percentage);
    }

    public static float Random(this Vector2 thisVal)
    {
        return UnityEngine.Random.Range(thisVal.x, thisVal.y);
    }

    /// <summary>
    /// Projects pos onto the segment from aPosition to aSecondPosition. t is the projection's
    /// fraction along the segment, and clamping keeps the point on the segment. Example: segment
    /// (0,0)-(4,0) and pos (1,3) give uu 16, uv 4, t 0.25, result (1,0). Pos (6,1) gives t 1.5,
    /// which is clamped to 1, so the result is (4,0).
    /// </summary>
    public static Vector2 GetClosest(this Vector2 pos, Vector2 aPosition, Vector2 aSecondPosition)
    {
        bool clamp = true;
        // get vector from position on line to target
        Vector2 V = pos - aPosition;

        // get vector of direction of line
        Vector2 U = aSecondPosition - aPosition;

        float uu = (U.x * U.x) + (U.y * U.y);
        float uv = (U.x * V.x) + (U.y * V.y);

        float t = uv / uu;

        if (clamp)
        {
            if (t < 0) { t = 0.0f; }
            else if (t > 1) { t = 1.0f; }
        }

        return (aPosition + (U * t));
    }
    #endregion
    public static Vector4 Div(this Vector4 thisPoint, Vector4 devVal)
    {
        return new Vector4(thisPoint.x / devVal.x, thisPoint.y / devVal.y, thisPoint.z / devVal.z, thisPoint.w / devVal.w);
    }
    /// <summary>
    /// Reads the Vector4 as a rectangle with min corner (x,y) and max corner (z,w), the layout
    /// GetScreenPos returns, and gives its center.
    /// </summary>
    public static Vector2 GetVector2Center(this Vector4 thisPoint)
    {
        return new Vector2(thisPoint.x + ((thisPoint.z - thisPoint.x) / 2), thisPoint.y + ((thisPoint.w - thisPoint.y) / 2));
    }
    public static Vector2 GetVector2XY(this Vector4 thisPoint)
    {
        return new Vector2(thisPoint.x, thisPoint.y);
    }
    #endregion
    #region LIST
    /// <summary>
    /// Removes the first element that Equals removeVal and returns the index it held, or -1 when
    /// nothing matches.
    /// </summary>
    public static int RemoveReturnId<TypeVal>(this List<TypeVal> clips, TypeVal removeVal)
    {
        for (int i = 0; i < clips.Count; i++)
        {
            if (removeVal.Equals(clips[i]))
            {
                clips.RemoveAt(i);
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Destroys the GameObject of each transform; Unity carries this out at the end of the frame.
    /// The list keeps its entries, so clearing it is up to the caller.
    /// </summary>
    public static void DestroyAll<TypeVal>(this List<TypeVal> lists) where TypeVal : Transform
    {
        for (int i = 0; i < lists.Count; i++)
        {
            GameObject.Destroy(lists[i].gameObject);
        }
    }

    /// <summary>
    /// Matches by reference identity, not Equals, unlike Find and GetId. Returns the first matching
    /// index or -1.
    /// </summary>
    public static int FindAt<TypeOne>(this List<TypeOne> thisValue, TypeOne findValue)
    {
        for (int i = 0; i < thisValue.Count; i++)
        {
            if (object.ReferenceEquals(thisValue[i], findValue))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Shifts each later item down one slot, then drops the last slot, so order is kept. Example:
    /// [a,b,c,d] with atId 1 becomes [a,c,d].
    /// </summary>
    public static void RemoveOrdered<TypeOne>(this List<TypeOne> thisValue, int atId)
    {
        for (int i = atId; i < thisValue.Count - 1; i++)
        {
            thisValue[i] = thisValue[i + 1];
        }
        thisValue.RemoveAt(thisValue.Count - 1);
    }
    /// <summary>
    /// Overwrites the slot with the last item and removes the end. This avoids shifting but changes
    /// the order. Example: [a,b,c,d] with atId 1 becomes [a,d,c]. A one-item list is cleared
    /// whatever atId is.
    /// </summary>
    public static void RemoveFastAt<TypeOne>(this List<TypeOne> thisValue, int atId)
    {
        if (thisValue.Count == 1)
        {
            thisValue.Clear();
        }
        else
        {
            thisValue[atId] = thisValue[thisValue.Count - 1];
            thisValue.RemoveAt(thisValue.Count - 1);
        }
    }
    /// <summary>
    /// With the class constraint, == compares references. Only the first match is removed, through
    /// the order-breaking RemoveFastAt.
    /// </summary>
    public static void RemoveFast<TypeOne>(this List<TypeOne> thisValue, TypeOne obj) where TypeOne : class
    {
        for (int i = 0; i < thisValue.Count; i++)
        {
            if (thisValue[i] == obj)
            {
                thisValue.RemoveFastAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// The list must not be empty, or the index -1 throws.
    /// </summary>
    public static TypeOne GetLast<TypeOne>(this List<TypeOne> thisValue)
    {
        return thisValue[thisValue.Count - 1];
    }


    /// <summary>
    /// The integer Random.Range excludes its upper bound, so every index can be picked. An empty
    /// list makes index 0 throw.
    /// </summary>
    public static TypeOne GetRandom<TypeOne>(this List<TypeOne> thisValue)
    {
        if (thisValue.Count == 1) return thisValue[0];
        return thisValue[UnityEngine.Random.Range(0, thisValue.Count)];
    }
    /// <summary>
    /// avoidID holds the previous pick and is replaced by this one. If the draw repeats it, the
    /// pick moves one slot up or down, reflecting at the ends. Example: 3 items, avoidID 2, draw 2,
    /// step up to 3, which is out of range, so 1 is used. With two or more items the result never
    /// equals the avoidID passed in. A one-item list returns its item and leaves avoidID unchanged.
    /// </summary>
    public static TypeOne GetRandom<TypeOne>(this List<TypeOne> thisValue, ref int avoidID)
    {
        if (thisValue.Count == 1) return thisValue[0];
        int id = UnityEngine.Random.Range(0, thisValue.Count);
        if (id == avoidID)
        {
            int rnd = UnityEngine.Random.Range(0, 100);
            if (rnd > 50)
            {
                id += 1;
            }
            else
            {
                id -= 1;
            }

            if (id >= thisValue.Count)
            {
                id = avoidID - 1;
            }
            else if (id < 0)
            {
                id = avoidID + 1;
            }
        }

        avoidID = id;

        return thisValue[id];
    }
    /// <summary>
    /// A static field of a non-generic class has a single copy, so it is shared by every list and
    /// every element type. A call on one list affects which index the next call on another list may
    /// return.
    /// </summary>
    private static int LastRandomIndex = -1;
    /// <summary>
    /// With two or more items, keeps drawing until the index differs from the stored one. An empty
    /// list returns default, and a one-item list returns its item without touching the stored
    /// index.
    /// </summary>
    public static TypeOne GetSemiRandom<TypeOne>(this List<TypeOne> thisValue)
    {
        if (thisValue.Count == 0) return default(TypeOne);
        if (thisValue.Count == 1) return thisValue[0];
        int index = UnityEngine.Random.Range(0, thisValue.Count);
        for (; index == LastRandomIndex; index = UnityEngine.Random.Range(0, thisValue.Count)) ;
        LastRandomIndex = index;
        return thisValue[index];
    }
    /// <summary>
    /// Removes one occurrence per entry of otherValue, using List.Remove. A value that appears more
    /// often in thisValue than in otherValue survives.
    /// </summary>
    public static void RemoveRange<TypeOne>(this List<TypeOne> thisValue, List<TypeOne> otherValue)
    {
        for (int i = 0; i < otherValue.Count; i++)
        {
            thisValue.Remove(otherValue[i]);
        }
    }

    /// <summary>
    /// True only when both indices address an existing cell. Each row's own length is checked,
    /// since rows of the jagged list can differ.
    /// </summary>
    public static bool IsInBound<TypeOne>(this List<List<TypeOne>> thisValue, int xOffset, int yOffset)
    {
        if (xOffset >= 0 && xOffset < thisValue.Count)
        {
            if (yOffset >= 0 && yOffset < thisValue[xOffset].Count)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first index whose element Equals findObj, or -1.
    /// </summary>
    public static int Find<TypeOne>(this List<TypeOne> thisValue, TypeOne findObj)
    {
        for (int i = 0; i < thisValue.Count; i++)
        {
            if (thisValue[i].Equals(findObj))
            {
                return i;
            }
        }
        return -1;
    }



    /// <summary>
    /// Returns true only when it added the value. A null addVal is refused unless allowNull is set,
    /// and even then it is added only if the list holds no null yet. Other values are compared with
    /// Equals.
    /// </summary>
    public static bool AddAbsent<TypeVal>(this List<TypeVal> clips, TypeVal addVal, bool allowNull = false)
    {
        if (addVal == null && !allowNull)
        {
            return false;
        }

        for (int i = 0; i < clips.Count; i++)
        {
            if (addVal == null)
            {
                if (clips[i] == null)
                {
                    return false;
                }
            }
            else if (addVal.Equals(clips[i]))
            {
                return false;
            }
        }
        clips.Add(addVal);
        return true;
    }
    /// <summary>
    /// clips grows while the loop runs, so duplicates inside addVal are collapsed too. Example:
    /// adding [x,x] to an empty list adds one x.
    /// </summary>
    public static void AddRangeAbsent<TypeVal>(this List<TypeVal> clips, TypeVal[] addVal)
    {
        for (int i = 0; i < addVal.Length; i++)
        {
            bool add = false;
            for (int j = 0; j < clips.Count; j++)
            {
                if (addVal[i].Equals(clips[j]))
                {
                    add = true;
                }
            }
            if (!add)
            {
                clips.Add(addVal[i]);
            }
        }
    }
    /// <summary>
    /// == null catches real null references. Equals(null) also catches objects that report
    /// themselves equal to null, such as destroyed Unity objects.
    /// </summary>
    public static void AddRangeNullExclude<TypeVal>(this List<TypeVal> clips, TypeVal[] addVal)
    {
        for (int i = 0; i < addVal.Length; i++)
        {
            if (addVal[i] == null || addVal[i].Equals(null))
            {
                continue;
            }
            clips.Add(addVal[i]);
        }
    }
    public static void AddRangeNullExclude<TypeVal>(this List<TypeVal> clips, List<TypeVal> addVal)
    {
        for (int i = 0; i < addVal.Count; i++)
        {
            if (addVal[i] == null || addVal[i].Equals(null))
            {
                continue;
            }
            clips.Add(addVal[i]);
        }
    }

    /// <summary>
    /// Works like the array version, but stops scanning clips at the first match.
    /// </summary>
    public static void AddRangeAbsent<TypeVal>(this List<TypeVal> clips, List<TypeVal> addVal)
    {
        for (int i = 0; i < addVal.Count; i++)
        {
            bool add = false;

            for (int j = 0; j < clips.Count; j++)
            {
                if (addVal[i].Equals(clips[j]))
                {
                    add = true;
                    break;
                }
            }
            if (!add)
            {
                clips.Add(addVal[i]);
            }
        }
    }
    public static int GetId<TypeVal>(this List<TypeVal> clips, TypeVal addVal)
    {
        for (int i = 0; i < clips.Count; i++)
        {
            if (addVal.Equals(clips[i]))
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Does nothing on an empty list.
    /// </summary>
    public static void RemoveLast<TypeVal>(this List<TypeVal> clips)
    {
        if (clips.Count > 0)
            clips.RemoveAt(clips.Count - 1);
    }
    /// <summary>
    /// Tests for a subset and ignores counts: [a] contains [a,a], and an empty other is always
    /// contained.
    /// </summary>
    public static bool Contains<TypeVal>(this List<TypeVal> clips, List<TypeVal> other)
    {
        for (int i = 0; i < other.Count; i++)
        {
            if (!clips.Contains(other[i]))
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Matches regardless of order, and each item of other must pair with a different element of
    /// this list, as judged by the single-item Compare below. For strings this means
    /// case-insensitive containment, so ["Fireball","Water"] and ["water","fire"] compare equal.
    /// Lists of different length never compare equal.
    /// </summary>
    public static bool Compare<TypeVal>(this List<TypeVal> clips, List<TypeVal> other)
    {
        if (clips.Count != other.Count)
        {
            return false;
        }
        List<TypeVal> clone = new List<TypeVal>(clips);
        for (int i = 0; i < other.Count; i++)
        {
            if (!clone.Compare(other[i]))
            {
                return false;
            }
            else
            {
                clone.RemoveAt(clone.FindIndex(c => new List<TypeVal> { c }.Compare(other[i])));
            }
        }
        return clone.Count == 0;
    }
    /// <summary>
    /// For string lists an element matches when it contains other, ignoring case. Other types use
    /// object.Equals, which also treats two nulls as equal. An empty list returns false.
    /// </summary>
    public static bool Compare<TypeVal>(this List<TypeVal> clips, TypeVal other)
    {
        if (clips.Count == 0) return false;

        if (typeof(TypeVal) == typeof(string))
        {
            for (int i = 0; i < clips.Count; i++)
            {
                string clip = clips[i] as string;
                if (clip.Compare(other as string, false, false))
                {
                    return true;
                }
            }
        }
        else
        {
            for (int i = 0; i < clips.Count; i++)
            {
                if (object.Equals(clips[i], other))
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Reverses in place by swapping pairs from the two ends. With an odd count the middle item
    /// stays where it is.
    /// </summary>
    public static void Flip<TypeVal>(this List<TypeVal> thisVal)
    {
        for (int i = 0; i < thisVal.Count / 2; i++)
        {
            TypeVal one = thisVal[i];
            thisVal[i] = thisVal[thisVal.Count - 1 - i];
            thisVal[thisVal.Count - 1 - i] = one;
        }
    }
    /// <summary>
    /// Clamps the index into range: -3 gives the first item and a too-large index gives the last.
    /// An empty list throws.
    /// </summary>
    public static TypeVal GetClosestToId<TypeVal>(this List<TypeVal> thisVal, int tryGetId)
    {
        if (tryGetId < 0) return thisVal[0];
        if (tryGetId > thisVal.Count - 1) return thisVal[thisVal.Count - 1];
        return thisVal[tryGetId];
    }


    /// <summary>
    /// Returns the first index whose element Equals contains, or -1.
    /// </summary>
    public static int GetId<TypeOne>(this TypeOne[] array, TypeOne contains)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].Equals(contains))
            {
                return i;
            }
        }
        return -1;
    }
    #endregion
    #region TRANSFORMS
    /// <summary>
    /// Squared distance, which is cheaper when distances are only compared.
    /// </summary>
    public static float Distance2(this GameObject thisVal, GameObject other)
    {
        return (thisVal.transform.position - other.transform.position).sqrMagnitude;
    }
    public static float Distance(this GameObject thisVal, GameObject other)
    {
        return (thisVal.transform.position - other.transform.position).magnitude;
    }
    /// <summary>
    /// Sets the layer on this object and, recursively, on every descendant.
    /// </summary>
    public static void SetLayer(this GameObject thisVal, int layer)
    {
        thisVal.layer = layer;
        for (int i = 0; i < thisVal.transform.childCount; i++)
        {
            thisVal.transform.GetChild(i).gameObject.SetLayer(layer);
        }
    }

    public static Type GetComponentInNeighbors<Type>(this MonoBehaviour thisVal, bool searchInactive = false) where Type : Component
    {
        return thisVal.gameObject.GetComponentInNeighbors<Type>(searchInactive);
    }
    public static Type GetComponentInNeighbors<Type>(this Transform thisVal, bool searchInactive = false) where Type : Component
    {
        return thisVal.gameObject.GetComponentInNeighbors<Type>(searchInactive);
    }
    /// <summary>
    /// Searches only the siblings under the same parent, skipping this object, in child order, and
    /// returns the first hit. An object with no parent gets null. Inactive siblings, judged by
    /// activeInHierarchy, are skipped unless searchInactive is set.
    /// </summary>
    public static Type GetComponentInNeighbors<Type>(this GameObject thisVal, bool searchInactive = false) where Type : Component
    {
        if (thisVal.transform.parent == null) return null;
        for (int i = 0; i < thisVal.transform.parent.childCount; i++)
        {
            Transform trans = thisVal.transform.parent.GetChild(i);
            if (trans.gameObject == thisVal) continue;
            if (!searchInactive && !trans.gameObject.activeInHierarchy) continue;
            Type hit = trans.GetComponent<Type>();
            if (hit != null) return hit;
        }
        return null;
    }
    public static Type[] GetComponentsInNeighbors<Type>(this MonoBehaviour thisVal, bool searchInactive = false) where Type : Component
    {
        return thisVal.gameObject.GetComponentsInNeighbors<Type>(searchInactive);
    }
    public static Type[] GetComponentsInNeighbors<Type>(this Transform thisVal, bool searchInactive = false) where Type : Component
    {
        return thisVal.gameObject.GetComponentsInNeighbors<Type>(searchInactive);
    }
    /// <summary>
    /// Follows the same rules, but collects the first component of the type from every sibling.
    /// Returns null, not an empty array, when there is no parent.
    /// </summary>
    public static Type[] GetComponentsInNeighbors<Type>(this GameObject thisVal, bool searchInactive = false) where Type : Component
    {
        if (thisVal.transform.parent == null) return null;
        List<Type> hits = new List<Type>();
        for (int i = 0; i < thisVal.transform.parent.childCount; i++)
        {
            Transform trans = thisVal.transform.parent.GetChild(i);
            if (trans.gameObject == thisVal) continue;
            if (!searchInactive && !trans.gameObject.activeInHierarchy) continue;
            Type hit = trans.GetComponent<Type>();
            if (hit != null) hits.Add(hit);
        }
        return hits.ToArray();
    }
    /// <summary>
    /// GetComponentsInChildren with true also returns this object's own components and those on
    /// inactive descendants. Only the components are destroyed, not their GameObjects.
    /// </summary>
    public static void DestroyKids<TypeOne>(this GameObject thisVal) where TypeOne : Component
    {
        TypeOne[] hits = thisVal.GetComponentsInChildren<TypeOne>(true);
        for (int i = 0; i < hits.Length; i++)
        {
            GameObject.Destroy(hits[i]);
        }
    }
    /// <summary>
    /// Builds a stripped copy of the hierarchy that holds only each object's Renderer and
    /// MeshFilter, sharing materials and meshes instead of copying them. Only the root uses world
    /// placement, and only when asked; children always copy local values because they sit under the
    /// new copy. With world placement, the source's lossy scale becomes the local scale.
    /// </summary>
    public static GameObject InstantiateRenderers(this GameObject thisVal, Transform parent, bool wolrdPosition)
    {
        GameObject liteGo = new GameObject(thisVal.name + "(LiteClone)");
        liteGo.transform.parent = parent;
        if (wolrdPosition)
        {
            liteGo.transform.position = thisVal.transform.position;
            liteGo.transform.rotation = thisVal.transform.rotation;
            liteGo.transform.localScale = thisVal.transform.lossyScale;
        }
        else
        {
            liteGo.transform.localPosition = thisVal.transform.localPosition;
            liteGo.transform.localRotation = thisVal.transform.localRotation;
            liteGo.transform.localScale = thisVal.transform.localScale;
        }

        // GetComponent returns only the first Renderer. AddComponent with its runtime type keeps
        // the concrete renderer kind, such as a mesh or skinned renderer.
        Renderer rend = thisVal.GetComponent<Renderer>();
        if (rend != null)
        {
            Renderer instRend = liteGo.AddComponent(rend.GetType()) as Renderer;
            instRend.sharedMaterials = rend.sharedMaterials;
        }


        MeshFilter mesh = thisVal.GetComponent<MeshFilter>();
        if (mesh != null)
        {
            MeshFilter instMesh = liteGo.AddComponent(mesh.GetType()) as MeshFilter;
            instMesh.sharedMesh = mesh.sharedMesh;
        }


        for (int i = 0; i < thisVal.transform.childCount; i++)
        {
            thisVal.transform.GetChild(i).gameObject.InstantiateRenderers(liteGo.transform, false);
        }

        return liteGo;
    }
    /// <summary>
    /// Moves at most speed*time toward target on each call and snaps to it when the remaining
    /// distance is strictly less than one step, returning true only then. Example: 10 units away at
    /// speed 5 and time 1, the first call moves 5 and the second moves the last 5, since a distance
    /// of 5 is not less than 5. The third call snaps with 0 left and returns true.
    /// </summary>
    public static bool MoveTowards(this Transform thisValue, Vector3 target, float time, float speed)
    {
        Vector3 dif = target - thisValue.position;
        float step = speed * time;
        if (dif.sqrMagnitude < step * step)
        {
            thisValue.position = target;
            return true;
        }
        thisValue.position += dif.normalized * step;
        return false;
    }

    /// <summary>
    /// Makes the same test as MoveTowards without moving anything.
    /// </summary>
    public static bool WithinDistance(this Transform thisValue, Vector3 target, float time, float speed)
    {
        Vector3 dif = target - thisValue.position;
        float step = speed * time;
        if (dif.sqrMagnitude < step * step)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Gives the index among the parent's children. A root transform, or one not found, reports 0.
    /// </summary>
    public static int GetChildId(this Transform thisValue)
    {
        if (thisValue.parent == null) return 0;
        int kids = thisValue.parent.childCount;
        for (int i = 0; i < kids; i++)
        {
            if (thisValue.parent.GetChild(i) == thisValue)
            {
                return i;
            }
        }
        return 0;
    }
    /// <summary>
    /// Copies world position and rotation. The source's lossy scale is written as this transform's
    /// local scale, so the world scales match only when this transform's parents are unscaled.
    /// </summary>
    public static void SetSame(this Transform thisValue, Transform coppyFrom)
    {
        thisValue.position = coppyFrom.position;
        thisValue.rotation = coppyFrom.rotation;
        thisValue.localScale = coppyFrom.lossyScale;
    }
    /// <summary>
    /// Example: a local scale of 2 under a parent of scale 2 gives a lossy scale of 4, so asking
    /// for 8 sets the local scale to 2/4*8 = 4.
    /// </summary>
    public static void SetLossyScale(this Transform thisValue, Vector3 lossyScale)
    {
        // local/lossy divides out the parent's scale, so each axis of lossyScale must be non-zero.
        thisValue.localScale = thisValue.localScale.Div(thisValue.lossyScale).Mul(lossyScale);
    }
    public static void ResetVal(this Transform thisVal)
    {
        thisVal.localPosition = Vector3.zero;
        thisVal.localScale = Vector3.one;
        thisVal.localRotation = Quaternion.identity;
    }

    #region Audio

    /// <summary>
    /// Copies the clip and starts playback before the other settings. Time is copied last, so a
    /// playing target jumps to the source's current playback position. If the source is stopped,
    /// the target's play state is left as it was.
    /// </summary>
    public static void CopySoundFrom(this AudioSource toThis, AudioSource fromThis)
    {
        toThis.clip = fromThis.clip;
        if (fromThis.isPlaying)
        {
            toThis.Play();
        }
        toThis.volume = fromThis.volume;
        toThis.loop = fromThis.loop;
        toThis.maxDistance = fromThis.maxDistance;
        toThis.bypassEffects = fromThis.bypassEffects;
        toThis.bypassListenerEffects = fromThis.bypassListenerEffects;
        toThis.bypassReverbZones = fromThis.bypassReverbZones;
        toThis.dopplerLevel = fromThis.dopplerLevel;
        toThis.ignoreListenerPause = fromThis.ignoreListenerPause;
        toThis.ignoreListenerVolume = fromThis.ignoreListenerVolume;
        toThis.minDistance = fromThis.minDistance;
        toThis.mute = fromThis.mute;
        toThis.outputAudioMixerGroup = fromThis.outputAudioMixerGroup;
        toThis.panStereo = fromThis.panStereo;
        toThis.pitch = fromThis.pitch;
        toThis.priority = fromThis.priority;
        toThis.reverbZoneMix = fromThis.reverbZoneMix;
        toThis.rolloffMode = fromThis.rolloffMode;
        toThis.spatialBlend = fromThis.spatialBlend;
        toThis.spatialize = fromThis.spatialize;
        toThis.spread = fromThis.spread;
        toThis.time = fromThis.time;
        toThis.velocityUpdateMode = fromThis.velocityUpdateMode;
        toThis.volume = fromThis.volume;
    }

    #endregion
    /// <summary>
    /// Searches depth first: each child is checked, then its whole subtree, before the next
    /// sibling, so the first match in that order wins. thisVal itself is not checked.
    /// </summary>
    public static Transform FindChildTrans(this Transform thisVal, string childName)
    {
        for (int i = 0; i < thisVal.childCount; i++)
        {
            Transform tempChild = thisVal.GetChild(i);
            if (tempChild.name == childName)
            {
                return tempChild;
            }
            Transform find = FindChildTrans(tempChild, childName);
            if (find != null)
            {
                return find;
            }
        }
        return null;
    }
    #endregion
    #region STRINGS
    /// <summary>
    /// A failed parse gives 0, so a result of 0 cannot tell a bad string from "0". The numeric
    /// parsers below use the same fallback and follow the current culture.
    /// </summary>
    public static int ToInt(this string text)
    {
        int val = 0;
        if (!int.TryParse(text, out val))
        {
            val = 0;
        }
        return val;
    }

    public static float ToFloat(this string text)
    {
        float val = 0;
        if (!float.TryParse(text, out val))
        {
            val = 0;
        }
        return val;
    }

    public static double ToDouble(this string text)
    {
        double val = 0;
        if (!double.TryParse(text, out val))
        {
            val = 0;
        }
        return val;
    }

    public static long ToLong(this string text)
    {
        long val = 0;
        if (!long.TryParse(text, out val))
        {
            val = 0;
        }
        return val;
    }

    /// <summary>
    /// Cuts off everything after the first findCharacter, keeping the character itself unless
    /// removeTarget is set. Example: "a.b.c" with '.' gives "a.", or "a" with removeTarget. With no
    /// match, text is returned unchanged.
    /// </summary>
    public static string RemoveAfterFirst(this string text, char findCharacter, bool removeTarget = false)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == findCharacter)
            {
                return text.Remove(i + (removeTarget ? 0 : 1));
            }
        }

        return text;
    }

    /// <summary>
    /// Makes the same cut at the last occurrence. The scan starts at the second-to-last character,
    /// so a match in the final position is ignored. Example: "a.b.c" gives "a.b.", and "abc." is
    /// returned unchanged.
    /// </summary>
    public static string RemoveAfterLast(this string text, char findCharacter, bool removeTarget = false)
    {

        for (int i = text.Length - 2; i >= 0; i--)             //text.Length - 2 == Den sista checken till och med den första bokstaven i text.
        {
            if (text[i] == findCharacter)
            {
                return text.Remove(i + (removeTarget ? 0 : 1));
            }
        }

        return text;
    }

    /// <summary>
    /// Drops everything before the first findCharacter, and the character too when removeTarget is
    /// set. Example: "a.b.c" gives ".b.c", or "b.c".
    /// </summary>
    public static string RemoveBeforeFirst(this string text, char findCharacter, bool removeTarget = false)
    {
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == findCharacter)
            {
                return text.Remove(0, i + (removeTarget ? 1 : 0));
            }
        }

        return text;
    }

    /// <summary>
    /// Drops everything before the last occurrence, with the same skip of the final character.
    /// Example: "a.b.c" gives ".c", or "c".
    /// </summary>
    public static string RemoveBeforeLast(this string text, char findCharacter, bool removeTarget = false)
    {
        for (int i = text.Length - 2; i >= 0; i--)             //text.Length - 2 == Den sista checken till och med den första bokstaven i text.
        {
            if (text[i] == findCharacter)
            {
                return text.Remove(0, i + (removeTarget ? 1 : 0));
            }
        }

        return text;
    }
    /// <summary>
    /// Kollar om du hittar delsträngen, men splittar efter bokstävrena ovan.
    /// </summary>
    public static bool Compare(this string value, string compareTo, bool caseSensetive, bool matchFull, bool splitCaptials)
    {
        // With splitCaptials, compareTo is cut into pieces. Each start (index 0 or an upper-case
        // letter) pairs with every later upper-case letter, and with the final index, as an
        // exclusive end. value must match every piece under the given case and full-match rules,
        // and the first failing piece returns false. An empty compareTo returns false because
        // found stays false.
        bool found = false;
        if (splitCaptials)
        {
            for (int i = 0; i < compareTo.Length; i++)
            {
                if (char.IsUpper(compareTo[i]) || i == 0)
                {
                    if (i + 1 == compareTo.Length)
                    {
                        found = true;
                        if (!Compare(value, compareTo.GetString(i, i + 1), caseSensetive, matchFull))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        for (int j = i + 1; j < compareTo.Length; j++)
                        {
                            if (char.IsUpper(compareTo[j]) || j + 1 == compareTo.Length)
                            {
                                found = true;
                                if (!Compare(value, compareTo.GetString(i, j), caseSensetive, matchFull))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            return Compare(value, compareTo, caseSensetive, matchFull);
        }

        return found;
    }
    /// <summary>
    /// Kollar om du hittar delsträngen.
    /// </summary>
    public static bool Compare(this string value, string compareTo, bool caseSensetive, bool matchFull)
    {
        // The two flags choose one of four tests: exact equality, equality after ToLower,
        // substring, or substring after ToLower. Example: "FireBall" with "ball" matches only when
        // both flags are false.
        if (matchFull && caseSensetive)
        {
            if (value == compareTo)
            {
                return true;
            }
        }
        else if (matchFull && !caseSensetive)
        {
            if (value.ToLower() == compareTo.ToLower())
            {
                return true;
            }
        }
        else if (caseSensetive && !matchFull)
        {
            if (value.Contains(compareTo))
            {
                return true;
            }
        }
        else
        {
            if (value.ToLower().Contains(compareTo.ToLower()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any element passes Compare under the same flags.
    /// </summary>
    public static bool Contains(this List<string> value, string compareTo, bool caseSensetive, bool matchFull)
    {
        for (int i = 0; i < value.Count; i++)
        {
            if (Compare(value[i], compareTo, caseSensetive, matchFull)) return true;
        }

        return false;
    }

    /// <summary>
    /// användning exampel [9].GetString(2,5) ==> 234
    /// </summary>
    public static string GetString(this string thisVal, int minInclusive, int maxExclusive)
    {
        // Builds the result one character at a time, so indexes past the end throw. If
        // minInclusive is not below maxExclusive, the result is an empty string.
        string returnString = string.Empty;
        for (int i = minInclusive; i < maxExclusive; i++)
        {
            returnString += thisVal[i];
        }
        return returnString;
    }

    /// <summary>
    /// A plain search that returns the first index where removeSection starts, or -1. The outer
    /// bound stops where the rest of baseString is shorter than removeSection, which keeps
    /// baseString[i + j] in range. Null or empty inputs give -1. Example: "abcabc" and "CA" with
    /// checkCase false give 2.
    /// </summary>
    public static int Find(this string baseString, string removeSection, bool checkCase = true)
    {
        if (checkCase)
        {
            if (!string.IsNullOrEmpty(baseString) && !string.IsNullOrEmpty(removeSection))
            {
                for (int i = 0; i < baseString.Length - (removeSection.Length - 1); i++)
                {
                    if (baseString[i] == removeSection[0])
                    {
                        bool failed = false;
                        for (int j = 1; j < removeSection.Length; j++)
                        {
                            if (baseString[i + j] != removeSection[j])
                            {
                                failed = true;
                                break;
                            }
                        }
                        if (!failed)
                        {
                            return i;
                        }
                    }
                }
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(baseString) && !string.IsNullOrEmpty(removeSection))
            {
                for (int i = 0; i < baseString.Length - (removeSection.Length - 1); i++)
                {
                    if (char.ToLower(baseString[i]) == char.ToLower(removeSection[0]))
                    {
                        bool failed = false;
                        for (int j = 1; j < removeSection.Length; j++)
                        {
                            if (char.ToLower(baseString[i + j]) != char.ToLower(removeSection[j]))
                            {
                                failed = true;
                                break;
                            }
                        }
                        if (!failed)
                        {
                            return i;
                        }
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Removes only the first, case-sensitive occurrence. The call with two ints is string's own
    /// Remove, since instance methods take precedence over extensions.
    /// </summary>
    public static string Remove(this string baseString, string removeSection)
    {
        if (!string.IsNullOrEmpty(baseString) && !string.IsNullOrEmpty(removeSection))
        {
            int index = baseString.Find(removeSection);
            if (index != -1)
            {
                baseString = baseString.Remove(index, removeSection.Length);
            }
        }

        return baseString;
    }

    /// <summary>
    /// Orders strings by char code. The first differing character decides, and a proper prefix
    /// counts as lesser. Examples: "abc" is lesser than "abd", "ab" is lesser than "abc", "B" is
    /// lesser than "a", and equal strings are not lesser.
    /// </summary>
    public static bool IsLesser(this string baseString, string compareTo)
    {
        if (baseString == compareTo) return false;
        for (int i = 0; i < baseString.Length; i++)
        {
            if (compareTo.Length <= i) return false;
            if (baseString[i] == compareTo[i]) continue;
            return baseString[i] < compareTo[i];
        }
        return baseString.Length < compareTo.Length;
    }
    /// <summary>
    /// Shortens text for display. Bold tags are stripped first and the whole result is wrapped
    /// again afterwards. Text of up to maxSize+3 characters is returned whole. Otherwise it is cut
    /// before the first space or underscore found between 70% of maxSize and maxSize, with no
    /// ellipsis. If there is none, the first maxSize+1 characters are kept and "..." is added.
    /// Example: maxSize 10 and "Hello brave new world" give "Hello brave...".
    /// </summary>
    public static string GetFit(this string thisVal, int maxSize)
    {
        bool boldUsed = thisVal.HasBold();
        if (boldUsed) thisVal = thisVal.RemoveBold();
        if (thisVal.Length <= maxSize + 3)
        {
            return (boldUsed ? thisVal.ToBoldString() : thisVal);
        }
        int breakSearchStart = (int)(maxSize * 0.7f);
        for (int i = breakSearchStart; i <= maxSize; i++)
        {
            if (i >= thisVal.Length)
            {
                continue;
            }

            if (thisVal[i] == ' ' || thisVal[i] == '_')
            {
                string newVal = string.Empty;
                for (int j = 0; j < i; j++)
                {
                    newVal += thisVal[j];
                }
                return boldUsed ? newVal.ToBoldString() : newVal;
            }
        }
        string truncated = string.Empty;
        for (int i = 0; i <= maxSize; i++)
        {
            truncated += thisVal[i];
        }
        truncated += "...";
        return boldUsed ? truncated.ToBoldString() : truncated;
    }

    /// <summary>
    /// Both tags must appear somewhere, ignoring case. Their order is not checked.
    /// </summary>
    public static bool HasBold(this string thisVal)
    {
        return thisVal.Compare("<b>", false, false) && thisVal.Compare("</b>", false, false);
    }
    /// <summary>
    /// Remove(string) drops only the first, case-sensitive occurrence of each tag.
    /// </summary>
    public static string RemoveBold(this string thisVal)
    {
        return thisVal.Remove("<b>").Remove("</b>");
    }

    /// <summary>
    /// Builds a Unity rich-text tag with an RGBA hex color. Example: Color.red gives
    /// "&lt;color=#FF0000FF&gt;text&lt;/color&gt;".
    /// </summary>
    public static string AddColor(this string thisVal, Color color)
    {
        string strVal = ColorUtility.ToHtmlStringRGBA(color);
        return "<color=#" + strVal + ">" + thisVal + "</color>";
    }
    #endregion
    #region INT
    /// <summary>
    /// Both ends are inclusive.
    /// </summary>
    public static bool IsInBound(this int value, int minInclusive, int maxInclusive)
    {
        return (value >= minInclusive && value <= maxInclusive);
    }

    /// <summary>
    /// Returns how far value + addVal goes past maxVal, or 0 when it does not. Example: 8 + 5 with
    /// a max of 10 gives 3.
    /// </summary>
    public static int GetExcess(this int value, int addVal, int maxVal)
    {
        if (value + addVal > maxVal)
        {
            return (value + addVal) - maxVal;
        }
        return 0;
    }

    /// <summary>
    /// Reads the first run of decimal digits in baseString into change. Example: "lvl12x3" gives 12
    /// and true. With no digits it gives false and change 0.
    /// </summary>
    public static bool Find(this int value, string baseString, out int change)
    {
        bool found = false;
        change = 0;

        for (int i = 0; i < baseString.Length; i++)
        {
            int intVal = baseString[i];
            if (intVal >= '0' && intVal <= '9')
            {
                found = true;

                change *= 10;
                change += intVal - '0';
            }
            else if (found)
            {
                break;
            }
        }

        return found;
    }
    /// <summary>
    /// Folds the pairwise GCD from the last element backward. Any negative element before the last
    /// two is replaced in the caller's list by its absolute value, and a warning is logged; the
    /// pairwise GCD handles the sign of the last two itself. An empty list returns 1, and a single
    /// element is returned as it is. Example: [12,18,8] gives GCD(8,18) = 2, then GCD(2,12) = 2.
    /// </summary>
    public static int GCD(this List<int> x)
    {
        if (x.Count < 2) return x.Count > 0 ? x[0] : 1;
        // Get the gcd of the last two
        int gcd = GCD(x[x.Count - 1], x[x.Count - 2]);
        // loop through the following elements
        for (int i = x.Count - 3; i >= 0; --i)
        {
            // Avoid negative values
            if (x[i] < 0)
            {
                x[i] = Mathf.Abs(x[i]);
                Debug.LogWarning("Cannot compute the least common multiple of several numbers where one, at least, is negative.");
            }
            // compute the gcd of the current array element with the previously computed result
            gcd = GCD(gcd, x[i]);
        }
        return gcd;
    }
    /// <summary>
    /// Works like the list version; negative entries are overwritten in the caller's array.
    /// </summary>
    public static int GCD(this int[] x)
    {
        if (x.Length < 2) return x.Length > 0 ? x[0] : 1;
        // Get the gcd of the last two
        int gcd = GCD(x[x.Length - 1], x[x.Length - 2]);
        // loop through the following elements
        for (int i = x.Length - 3; i >= 0; --i)
        {
            // Avoid negative values
            if (x[i] < 0)
            {
                x[i] = Mathf.Abs(x[i]);
                Debug.LogWarning("Cannot compute the least common multiple of several numbers where one, at least, is negative.");
            }
            // compute the gcd of the current array element with the previously computed result
            gcd = GCD(gcd, x[i]);
        }
        return gcd;
    }
    /// <summary>
    /// Runs Euclid's algorithm on the absolute values, with the larger value first. If either value
    /// is 0 it returns 0, so in the list and array versions a single zero makes the whole result 0.
    /// Example: 12 and 18 give 18 % 12 = 6, then 12 % 6 = 0, so the result is 6.
    /// </summary>
    public static int GCD(int x1, int x2)
    {
        if (x1 < 0 || x2 < 0)
        {
            Debug.LogWarning("Cannot compute the GCD if one integer is negative.");
            x1 = Mathf.Abs(x1);
            x2 = Mathf.Abs(x2);
        }

        int gcdM, gcdN;
        if (x1 > x2)
        {
            gcdM = x1;
            gcdN = x2;
        }
        else
        {
            gcdM = x2;
            gcdN = x1;
        }
        if (gcdN == 0) return 0;

        int gcdNTemp;
        for (; gcdN != 0; gcdN = gcdNTemp)
        {
            gcdNTemp = gcdM % gcdN;
            gcdM = gcdN;
        }
        return gcdM;
    }
    #endregion
    #region FLOAT

    /// <summary>
    /// x is the lower bound and y the upper bound.
    /// </summary>
    public static float Clamp(this float value, Vector2 clampWith)
    {
        return Mathf.Clamp(value, clampWith.x, clampWith.y);
    }
    /// <summary>
    /// Inverse of Lerp, without clamping. Example: 5 in (0,10) gives 0.5, and 15 gives 1.5. Equal
    /// ends give infinity or NaN.
    /// </summary>
    public static float GetPercentage(this float value, Vector2 clampWith)
    {
        return (value - clampWith.x) / (clampWith.y - clampWith.x);
    }
    public static float abs(this float value)
    {
        return Mathf.Abs(value);
    }

    /// <summary>
    /// Open interval, so a limit of 0 never matches.
    /// </summary>
    public static bool Similar(this float value, float target, float limit)
    {
        return (value < target + limit && value > target - limit);
    }

    /// <summary>
    /// Adds a uniform offset drawn from [-random, random].
    /// </summary>
    public static float Random(this float value, float random)
    {
        return value + UnityEngine.Random.Range(-random, random);
    }

    /// <summary>
    /// All three values are mapped into -180..180 first, so a bound such as 350 acts as -10.
    /// Example: ClampAngle(350, -20, 20) sees -10 and returns it.
    /// </summary>
    public static float ClampAngle(this float angle, float min, float max)
    {
        angle = NormalizeAngle(angle);
        min = NormalizeAngle(min);
        max = NormalizeAngle(max);
        return Mathf.Clamp(angle, min, max);
    }
    /// <summary>
    /// Maps the angle into (-180, 180]. Examples: 450 gives 90, 270 gives -90, 360 gives 0, and 180
    /// stays 180. The loops run once per full turn, so huge values take many iterations.
    /// </summary>
    public static float NormalizeAngle(this float angle)
    {
        while (angle > 360)
            angle -= 360;
        while (angle < 0)
            angle += 360;
        if (angle > 180)
            angle -= 360;
        else if (angle < -180)
            angle += 360;
        return angle;
    }
    public static float Dif(this float current, float other)
    {
        if (current > other)
        {
            return Mathf.Abs(current - other);
        }
        return Mathf.Abs(other - current);
    }
    /// <summary>
    /// Wraps into [-180, 180] using %, which keeps the sign of the input. Examples: 270 gives -90,
    /// -270 gives 90, and 540 gives 180.
    /// </summary>
    public static float GetAngle(this float thisValue)
    {
        float retVal = thisValue % 360;
        if (retVal > 180)
        {
            return -180 - (180 - retVal);
        }
        else if (retVal < -180)
        {
            return 180 + (180 + retVal);
        }
        else
        {
            return retVal;
        }
    }
    /// <summary>
    /// Moves toward target by step and snaps to it when closer than step. Example: 0 toward 10 with
    /// step 3 gives 3, and 9 gives 10.
    /// </summary>
    public static float MoveTo(this float thisVal, float target, float step)
    {
        float dif = target - thisVal;
        if (Mathf.Abs(dif) < step)
        {
            thisVal = target;
            return thisVal;
        }
        thisVal += dif.normalized() * step;
        return thisVal;
    }
    /// <summary>
    /// Returns the sign of the value: -1, 0 or 1.
    /// </summary>
    public static float normalized(this float thisVal)
    {
        return thisVal < 0 ? -1 : (thisVal > 0 ? +1 : 0);
    }
    public static bool IsInBound(this float value, float minInclusive, float maxInclusive)
    {
        return (value >= minInclusive && value <= maxInclusive);
    }
    public static bool IsInBound(this float value, Vector2 minMaxInclusive)
    {
        return (value >= minMaxInclusive.x && value <= minMaxInclusive.y);
    }
    /// <summary>
    /// Inside the range it gives 0 at valueOne and 1 at valueTwo, even when the range is reversed.
    /// Values below the smaller end return 0 and values above the larger end return 1, whichever
    /// order the ends come in. Equal ends return 0. Example: 2 with valueOne 10 and valueTwo 0
    /// gives 1 - 0.2 = 0.8.
    /// </summary>
    public static float ReverseLerp(this float thisVal, float valueOne, float valueTwo)
    {
        if (valueOne == valueTwo) return 0;
        float min = Mathf.Min(valueOne, valueTwo);
        float max = Mathf.Max(valueOne, valueTwo);
        if (thisVal < min)
        {
            return 0;
        }
        else if (thisVal > max)
        {
            return 1;
        }
        else
        {
            if (valueOne > valueTwo)
            {
                return 1 - ((thisVal - min) / (max - min));
            }
            else
            {
                return ((thisVal - min) / (max - min));
            }

        }
    }
    #endregion
    #region COLOR
    /// <summary>
    /// Paints a stroke from startPos to endPos into a row-major width*height pixel array (index x +
    /// y*width), in place, and returns the same array. Only pixels in the box around both ends,
    /// widened by outerRadius and clipped to the image, are visited. Pixels that pass the
    /// swept-circle test are blended by returnVal on the squared-radius scale: full color at or
    /// below innerRadius², the old pixel kept at outerRadius².
    /// </summary>
    public static Color[] Paint(this Color[] colors, int width, int height, Vector2 startPos, Vector2 endPos, float innerRadius, float outerRadius, Color color)
    {
        float innerRadSqrt = innerRadius * innerRadius;
        float outerRadSqrt = outerRadius * outerRadius;

        // The max bounds stop at width and height and the min bounds at 0, so the loops stay
        // inside an array of width*height pixels.
        int xMax = Mathf.Min(Mathf.Max((int)(startPos.x + outerRadius), (int)(endPos.x + outerRadius)), width);
        int yMax = Mathf.Min(Mathf.Max((int)(startPos.y + outerRadius), (int)(endPos.y + outerRadius)), height);

        int yMin = Mathf.Max(Mathf.Min((int)(startPos.y - outerRadius), (int)(endPos.y - outerRadius)), 0);
        for (int y = yMin; y < yMax; y++)
        {
            int xMin = Mathf.Max(Mathf.Min((int)(startPos.x - outerRadius), (int)(endPos.x - outerRadius)), 0);
            for (int x = xMin; x < xMax; x++)
            {
                float returnVal = 0.0f;
                if (Intersection.PointInsideSwepthSphere2D(startPos, endPos, new Vector2(x, y), outerRadius, ref returnVal))
                {
                    colors[x + y * width] = Color.Lerp(color, colors[x + y * width], Mathf.Clamp01((returnVal - innerRadSqrt) / (outerRadSqrt - innerRadSqrt)));
                }
            }
        }
        return colors;
    }
    /// <summary>
    /// Tests each channel, alpha included, with an open interval.
    /// </summary>
    public static bool Similar(this Color thisValue, Color other, float limit)
    {
        return (Similar(thisValue.r, other.r, limit) &&
            Similar(thisValue.g, other.g, limit) &&
            Similar(thisValue.b, other.b, limit) &&
            Similar(thisValue.a, other.a, limit));
    }
    #endregion
    #region RECTTRANSFROM




    /// <summary>
    /// Builds a quad from -1 to 1 in x and y at z 0. The UVs map each corner to the matching
    /// texture corner, and the two triangles share the edge between vertices 1 and 2. Normals and
    /// bounds are recalculated so the mesh is lit and culled correctly.
    /// </summary>
    public static Mesh CreateQuad()
    {
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[4]
        {
                new Vector3(-1,-1,0),
                new Vector3(1,-1,0),
                new Vector3(-1,1,0),
                new Vector3(1,1,0)
        };

        mesh.uv = new Vector2[4]
        {
                new Vector2(0, 0),
                new Vector2(1, 0),
                new Vector2(0, 1),
                new Vector2(1, 1)
        };

        mesh.triangles = new int[6]
        {
            0,1,2,
            2,1,3
        };

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    public static void SetDefaultScale(this RectTransform trans)
    {
        trans.localScale = new Vector3(1, 1, 1);
    }
    /// <summary>
    /// Setting both anchors and the pivot to one point collapses the anchor box onto that point.
    /// </summary>
    public static void SetPivotAndAnchors(this RectTransform trans, Vector2 aVec)
    {
        trans.pivot = aVec;
        trans.anchorMin = aVec;
        trans.anchorMax = aVec;
    }

    public static Vector2 GetPivot(this RectTransform trans)
    {
        return trans.pivot;
    }
    public static Vector2 GetSize(this RectTransform trans)
    {
        return trans.rect.size;
    }
    public static float GetWidth(this RectTransform trans)
    {
        return trans.rect.width;
    }
    public static float GetHeight(this RectTransform trans)
    {
        return trans.rect.height;
    }

    /// <summary>
    /// localPosition is where the pivot sits in the parent, so this places the pivot; z is kept.
    /// </summary>
    public static void SetPositionOfPivot(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x, newPos.y, trans.localPosition.z);
    }

    /// <summary>
    /// Offsets the pivot from the requested bottom-left corner by the pivot fraction times the rect
    /// size. Example: width 100, pivot x 0.5 and newPos x 20 give localPosition x 70. Local scale
    /// and rotation are not taken into account.
    /// </summary>
    public static void SetLeftBottomPosition(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x + (trans.pivot.x * trans.rect.width), newPos.y + (trans.pivot.y * trans.rect.height), trans.localPosition.z);
    }
    /// <summary>
    /// This and the two setters below use 1 - pivot for the top or right side instead.
    /// </summary>
    public static void SetLeftTopPosition(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x + (trans.pivot.x * trans.rect.width), newPos.y - ((1f - trans.pivot.y) * trans.rect.height), trans.localPosition.z);
    }
    public static void SetRightBottomPosition(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x - ((1f - trans.pivot.x) * trans.rect.width), newPos.y + (trans.pivot.y * trans.rect.height), trans.localPosition.z);
    }
    public static void SetRightTopPosition(this RectTransform trans, Vector2 newPos)
    {
        trans.localPosition = new Vector3(newPos.x - ((1f - trans.pivot.x) * trans.rect.width), newPos.y - ((1f - trans.pivot.y) * trans.rect.height), trans.localPosition.z);
    }

    /// <summary>
    /// Changes the size by moving the offsets around the pivot, so the pivot stays put and the
    /// anchors are untouched. Example: with pivot (0.5,0.5), going from width 100 to 120 lowers
    /// offsetMin.x by 10 and raises offsetMax.x by 10. With pivot x 0, all 20 go to offsetMax.
    /// </summary>
    public static void SetSize(this RectTransform trans, Vector2 newSize)
    {
        Vector2 oldSize = trans.rect.size;
        Vector2 deltaSize = newSize - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }
    public static void SetWidth(this RectTransform trans, float newSize)
    {
        SetSize(trans, new Vector2(newSize, trans.rect.size.y));
    }
    public static void SetHeight(this RectTransform trans, float newSize)
    {
        SetSize(trans, new Vector2(trans.rect.size.x, newSize));
    }

    /// <summary>
    /// Returns the screen-space box of the rect's four world corners as (minX, minY, maxX, maxY).
    /// By default it is divided by the canvas pixel size, so the values are fractions of it. A
    /// Canvas must be on this object or a parent. The large start values make the first corner set
    /// every bound.
    /// </summary>
    public static Vector4 GetScreenPos(this RectTransform trans, bool devideByScreen = true)
    {
        CanvasRenderer canRend = trans.GetComponentInParent<CanvasRenderer>();
        Canvas can = trans.GetComponentInParent<Canvas>();

        Vector3[] worldCorners = new Vector3[4];
        trans.GetWorldCorners(worldCorners);

        Vector4 retVector = new Vector4(9999999f, 999999f, -9999999f, -9999999f);
        for (int i = 0; i < worldCorners.Length; i++)
        {
            // The canvas's worldCamera projects the corners. When it has none,
            // RectTransformUtility treats the corners as already in screen space.
            Vector3 screenPos = RectTransformUtility.WorldToScreenPoint(can.worldCamera, worldCorners[i]);
            retVector.x = Mathf.Min(retVector.x, screenPos.x);
            retVector.y = Mathf.Min(retVector.y, screenPos.y);
            retVector.z = Mathf.Max(retVector.z, screenPos.x);
            retVector.w = Mathf.Max(retVector.w, screenPos.y);
        }
        if (devideByScreen)
        {
            return retVector.Div(new Vector4(can.pixelRect.width, can.pixelRect.height, can.pixelRect.width, can.pixelRect.height));
        }
        else
        {
            return retVector;
        }
    }
    #endregion
    /// <summary>
    /// Adds the positions and sizes field by field; this is not a union of the two rects. Example:
    /// (1,2,10,20) with (3,4,5,6) gives (4,6,15,26).
    /// </summary>
    public static Rect Combine(this Rect thisVal, Rect other)
    {
        return new Rect(new Vector2(thisVal.x + other.x, thisVal.y + other.y), new Vector2(thisVal.width + other.width, thisVal.height + other.height));
    }

    #region PLAYER_PREFS
    /// <summary>
    /// Stores the bytes Base64-encoded under key. An odd length gets a trailing 0 byte first, so
    /// loading returns one byte more than was saved. Null or empty input stores nothing and returns
    /// false.
    /// </summary>
    public static bool PlayerPrefsSave(this byte[] info, string key)
    {
        if (info != null && info.Length > 0)
        {
            List<byte> temp = new List<byte>(info);
            if (info.Length % 2 == 1)
                temp.Add(0);
            PlayerPrefs.SetString(key, Convert.ToBase64String(temp.ToArray()));
            return true;
        }
        return false;
    }
    /// <summary>
    /// A missing key reads as an empty string, which decodes to an empty list. The result is always
    /// a new list.
    /// </summary>
    public static List<byte> PlayerPrefsLoad(this List<byte> info, string key)
    {
        return new List<byte>(Convert.FromBase64String(PlayerPrefs.GetString(key, string.Empty)));
    }
    #endregion
    #region TIME_SPAN
    /// <summary>
    /// Builds the hours, minutes and seconds parts from the span's components, so whole days are
    /// not shown. Seconds appear only when no hours part was written. Examples: 5 min 30 s gives
    /// "5Min 30Sec", 1 h 5 min 30 s gives "1H 5Min ", and 44.2 s gives "45Sec", because the
    /// seconds-only case rounds up.
    /// </summary>
    public static string GetNiceTimeText(this TimeSpan span)
    {
        string timeText = string.Empty;
        if (span.Hours > 0 || span.Minutes == 59)
        {
            timeText += (span.Hours + (span.Minutes == 60 ? 1 : 0)) + "H ";
        }
        if (span.Minutes > 0 && span.Minutes < 60)
        {
            timeText += (span.TotalMinutes < 60 ? (int)span.TotalMinutes : span.Minutes) + "Min ";
        }
        if (timeText == string.Empty || !timeText.Compare("H", false, false))
        {
            if (timeText == string.Empty)
            {
                timeText += (int)(span.TotalSeconds + 0.999f) + "Sec";
            }
            else if (span.Seconds < 60 && span.Seconds > 0)
            {
                timeText += span.Seconds + "Sec";
            }
        }
        return timeText;
    }
    /// <summary>
    /// Hours include whole days. Under an hour, only minutes are shown. For whole hours the minutes
    /// are dropped unless forceAddMinutes is set. Seconds are always dropped, so 45 s shows 0
    /// minutes. The text comes from localized format strings, with hours and minutes passed in as
    /// plain strings.
    /// </summary>
    public static string GetXhXminText(this TimeSpan span, bool forceAddMinutes = false)
    {
        string timeText = string.Empty;

        int hours = (span.Hours + (span.Days * 24));
        int minutes = span.Minutes;

        if (hours <= 0)
        {
            timeText = Localizer.GetString("Game_Time_Format_Min", TextType.SwipeFighters, ("" + minutes));
        }
        else if (minutes > 0 || forceAddMinutes)
        {
            timeText = Localizer.GetString("Game_Time_Format", TextType.SwipeFighters, ("" + hours), ("" + minutes));
        }
        else
        {
            timeText = Localizer.GetString("Game_Time_Format_Hour", TextType.SwipeFighters, ("" + hours));
        }

        return timeText;
    }
    /// <summary>
    /// Gives two-digit hours, minutes and seconds from the span's components, so days are dropped.
    /// Example: 1 day 2 h 3 min 4 s gives "02:03:04".
    /// </summary>
    public static string GetNiceDigitalTimeText(this TimeSpan span)
    {
        string timeText = string.Empty;
        timeText += (span.Hours).ToString("00") + ":";
        timeText += (span.Minutes).ToString("00") + ":";
        timeText += (span.Seconds).ToString("00");

        return timeText;
    }
    #endregion
    /// <summary>
    /// Wraps any value's ToString in bold rich-text tags; HasBold detects the tags and RemoveBold
    /// strips them.
    /// </summary>
    public static string ToBoldString<TypeVal>(this TypeVal thisVal)
    {
        return "<b>" + thisVal.ToString() + "</b>";
    }

    #region InputTouches
    /// <summary>
    /// Returns the first gameobject under the pointer using the current active event system ray.
    /// If id is under 0, it will get the mouse clicks, otherwise it will check the touch id.
    /// </summary>
    public static GameObject GetGameObjectUnderPointer(this EventSystems.EventSystem thisVal, int id = -1)
    {
        // Builds pointer data for EventSystem.current and raycasts through every raycaster there.
        // A negative id uses the mouse position; otherwise id indexes Input.touches and must be
        // below the current touch count. Returns the first raycast result, or null when there is
        // none.
        EventSystems.PointerEventData data = new EventSystems.PointerEventData(EventSystems.EventSystem.current);
        if (id < 0)
        {
            data.position = Input.mousePosition;
        }
        else
        {
            data.position = Input.touches[id].position;
        }
        List<EventSystems.RaycastResult> results = new List<EventSystems.RaycastResult>();
        EventSystems.EventSystem.current.RaycastAll(data, results);
        GameObject returnObject = null;
        if (results.Count > 0)
        {
            foreach (EventSystems.RaycastResult element in results)
            {
                returnObject = element.gameObject;
                break;
            }
        }
        return returnObject;
    }
    #endregion
    /// <summary>
    /// Writes the translation column. Matrix4x4 is a struct passed by value, so only the returned
    /// copy changes.
    /// </summary>
    public static Matrix4x4 SetPosition(this Matrix4x4 thisVal, Vector3 pos)
    {
        thisVal.m03 = pos.x;
        thisVal.m13 = pos.y;
        thisVal.m23 = pos.z;

        return thisVal;
    }

    #region Serialize Structs

    /// <summary>
    /// Marshals the struct into unmanaged memory and copies it out, so the byte layout follows
    /// marshaling rules, which may differ from the managed layout. The buffer is freed in finally
    /// even if marshaling throws.
    /// </summary>
    public static byte[] ToByteArray<T>(this T data) where T : struct
    {
        int size = InteropServices.Marshal.SizeOf(typeof(T));
        byte[] bytes = new byte[size];
        IntPtr ptr = InteropServices.Marshal.AllocHGlobal(size);
        try
        {
            InteropServices.Marshal.StructureToPtr(data, ptr, false);
            InteropServices.Marshal.Copy(ptr, bytes, 0, size);
        }
        finally
        {
            InteropServices.Marshal.FreeHGlobal(ptr);
        }
        return bytes;
    }
    /// <summary>
    /// JsonUtility serializes the object's serializable fields, and the UTF-8 text carries no byte
    /// order mark.
    /// </summary>
    public static byte[] ClassToByteArray<T>(this T data) where T : class
    {
        return new UTF8Encoding(false).GetBytes(JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Reads SizeOf(T) bytes starting at at. at is left unchanged, so a caller reading several
    /// structs must advance it by the size itself.
    /// </summary>
    public static T FromByteArray<T>(this byte[] array, ref int at) where T : struct
    {
        int size = InteropServices.Marshal.SizeOf(typeof(T));
        IntPtr ptr = InteropServices.Marshal.AllocHGlobal(size);
        try
        {
            InteropServices.Marshal.Copy(array, at, ptr, size);
            return (T)InteropServices.Marshal.PtrToStructure(ptr, typeof(T));
        }
        finally
        {
            InteropServices.Marshal.FreeHGlobal(ptr);
        }
    }
    /// <summary>
    /// Treats everything from at to the end of the array as one JSON text; at is not moved.
    /// </summary>
    public static T ClassFromByteArray<T>(this byte[] array, ref int at) where T : class
    {
        int size = array.Length - at;
        return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(array, at, size));
    }
    /// <summary>
    /// Reads exactly sizeOf bytes from at as JSON.
    /// </summary>
    public static T ClassFromByteArray<T>(this byte[] array, ref int at, int sizeOf) where T : class
    {
        return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(array, at, sizeOf));
    }
    #endregion
    /// <param name="depth">allt utanför denna depth släpper vi inte igenom (clipping lösning för Girl in weird place)</param>
    public static bool GetWorldCorners(this Camera cam, ref Vector3[] mSides, float depth)
    {
        // Passing no relativeTo keeps the corners in world space.
        return GetWorldCorners(cam, ref mSides, depth, null);
    }
    /// <param name="depth">allt utanför denna depth släpper vi inte igenom (clipping lösning för Girl in weird place)</param>
    public static bool GetWorldCorners(this Camera cam, ref Vector3[] mSides, float depth, Transform relativeTo)
    {
        // Fills mSides with the camera's frame corners at distance depth, in the order
        // bottom-left, top-left, top-right, bottom-right. Returns false and leaves the array
        // untouched when it has fewer than 4 slots.
        if (mSides.Length < 4) return false;

        if (cam.orthographic)
        {
            // For an orthographic camera, the half height is orthographicSize and the half width
            // is that times aspect. The corners are then rotated and offset by the camera
            // transform.
            float size = cam.orthographicSize;
            float left = -size, right = size, bottom = -size, top = size;

            Rect adjustedRect = cam.rect;
            Vector2 windowSize = new Vector2(Screen.width * 2, Screen.height);
            float aspect = cam.aspect;
            left *= aspect;
            right *= aspect;

            Transform mTrans = cam.transform;
            Quaternion mRot = mTrans.rotation;
            Vector3 mPos = mTrans.position;

            mSides[0] = mRot * new Vector3(left, bottom, depth) + mPos;
            mSides[1] = mRot * new Vector3(left, top, depth) + mPos;
            mSides[2] = mRot * new Vector3(right, top, depth) + mPos;
            mSides[3] = mRot * new Vector3(right, bottom, depth) + mPos;
        }
        else
        {
            // For a perspective camera, the viewport corners are unprojected with z as the
            // distance from the camera.
            mSides[0] = cam.ViewportToWorldPoint(new Vector3(0, 0, depth));
            mSides[1] = cam.ViewportToWorldPoint(new Vector3(0, 1, depth));
            mSides[2] = cam.ViewportToWorldPoint(new Vector3(1, 1, depth));
            mSides[3] = cam.ViewportToWorldPoint(new Vector3(1, 0, depth));
        }

        // When relativeTo is given, the corners are converted into its local space.
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; ++i)
            {
                mSides[i] = relativeTo.InverseTransformPoint(mSides[i]);
            }
        }

        return true;
    }
}
