using UnityEngine;

/// <summary>
/// Geometry tests: a segment against a triangle, a point in a box, and a point near a swept circle.
/// </summary>
public static class Intersection
{
    [System.Serializable]
    public class Triangle
    {
        public Vector3[] myPoints = new Vector3[3];
    }

    public class LineSegment3D
    {
        public Vector3 start;
        public Vector3 end;

        public LineSegment3D(Vector3 start, Vector3 end)
        {
            this.start = start;
            this.end = end;
        }
    }

    public class Box
    {
        public Vector2 min;
        public Vector2 size;

        public Box(Vector2 min, Vector2 size)
        {
            this.min = min;
            this.size = size;
        }
    }

    /// <summary>
    /// Möller–Trumbore: true when the segment crosses the triangle, with the crossing point in hit.
    /// </summary>
    public static bool LineVsTriangle(LineSegment3D line, Triangle triangle, out Vector3 hit)
    {
        hit = Vector3.zero;
        Vector3 direction = line.end - line.start;
        Vector3 edge1 = triangle.myPoints[1] - triangle.myPoints[0];
        Vector3 edge2 = triangle.myPoints[2] - triangle.myPoints[0];
        Vector3 p = Vector3.Cross(direction, edge2);
        float determinant = Vector3.Dot(edge1, p);
        if (Mathf.Abs(determinant) < 1e-8f)
        {
            return false;
        }
        Vector3 s = line.start - triangle.myPoints[0];
        float u = Vector3.Dot(s, p) / determinant;
        Vector3 q = Vector3.Cross(s, edge1);
        float v = Vector3.Dot(direction, q) / determinant;
        float t = Vector3.Dot(edge2, q) / determinant;
        if (u < 0f || v < 0f || u + v > 1f || t < 0f || t > 1f)
        {
            return false;
        }
        hit = line.start + direction * t;
        return true;
    }

    public static bool PointInsideBox(Box box, Vector2 point)
    {
        return point.x >= box.min.x && point.y >= box.min.y && point.x <= box.min.x + box.size.x && point.y <= box.min.y + box.size.y;
    }

    /// <summary>
    /// True when the point is within radius of the segment start-end; distSq gets the squared distance.
    /// </summary>
    public static bool PointInsideSwepthSphere2D(Vector2 start, Vector2 end, Vector2 point, float radius, ref float distSq)
    {
        Vector2 segment = end - start;
        float lengthSq = Vector2.Dot(segment, segment);
        float t = lengthSq > 0f ? Mathf.Clamp01(Vector2.Dot(point - start, segment) / lengthSq) : 0f;
        Vector2 offset = point - (start + segment * t);
        distSq = Vector2.Dot(offset, offset);
        return distSq <= radius * radius;
    }
}
