/*
 * Editor-time gizmo tool for checking segment-versus-triangle tests. OnDrawGizmos works in one of
 * two modes. With exactly three points and two targets, it tests the segment between the targets
 * against the triangle of points. Otherwise it outlines the points and targets, draws triangles
 * loaded from a mesh, and tests the segment from firstPoint to secondPoint against each one. All
 * stored coordinates are offsets added to transform.position without rotation or scale.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class PointDrawer : MonoBehaviour {

    [System.Serializable]
    public class Triangle
    {
        public Vector3[] points = new Vector3[3];

        public void Draw(Color color, Vector3 position)
        {
            Gizmos.color = color;
            for (int i = 0; i < points.Length; ++i)
            {
                // The next index wraps to 0 after the last vertex so the outline closes, giving
                // edges 0-1, 1-2 and 2-0.
                Gizmos.DrawLine(position + points[i], position + points[(i + 1 >= points.Length) ? 0 : i + 1]);
            }
        }
    }

    [System.Serializable]
    public class TriangleLink
    {
        public List<PointDrawer.Triangle> points = new List<Triangle>();

        public void Draw(Color color, Vector3 position)
        {
        }
    }

    public Vector3 target = new Vector3();
    public Mesh loadFrom;
    public List<Triangle> triangles = new List<Triangle>();
    public List<Vector3> points = new List<Vector3>();
    public List<Vector3> targets = new List<Vector3>();
    public Color color = Color.white;
    public GameObject firstPoint;
    public GameObject secondPoint;
    public Intersection.Triangle debugTriangle = new Intersection.Triangle();
    public float volume = 0;

    void OnDrawGizmos()
    {
        if (points.Count == 3 && targets.Count == 2)
        {
            Intersection.LineSegment3D line = new Intersection.LineSegment3D(targets[0], targets[1]);

            Intersection.Triangle tris = new Intersection.Triangle();
            tris.myPoints = points.ToArray();

            Vector3 intersectionPoint;
            // On a hit the segment is split at the intersection, and the part beyond it is drawn
            // green; on a miss the whole segment uses the current gizmo colour.
            if (Intersection.LineVsTriangle(line, tris, out intersectionPoint))
            {
                Gizmos.DrawLine(transform.position + targets[0], transform.position + intersectionPoint);
                Gizmos.color = Color.green;
                Gizmos.DrawLine(transform.position + intersectionPoint, transform.position + targets[1]);
            }
            else
            {
                Gizmos.DrawLine(transform.position + targets[0], transform.position + targets[1]);
            }

            Gizmos.color = Color.white;

            for (int i = 0; i < points.Count; ++i)
            {
                Gizmos.DrawLine(transform.position + points[i], transform.position + points[(i + 1 >= points.Count) ? 0 : i + 1]);
            }
        }
        else
        {
            Gizmos.color = color;

            for (int i = 0; i < points.Count; ++i)
            {
                Gizmos.DrawLine(transform.position + points[i], transform.position + points[(i + 1 >= points.Count) ? 0 : i + 1]);
                // When targets are set, spoke i goes to targets[i], so targets needs at least as
                // many entries as points; otherwise every spoke goes to the single target.
                if (targets.Count == 0)
                    Gizmos.DrawLine(transform.position + points[i], transform.position + target);
                else
                    Gizmos.DrawLine(transform.position + points[i], transform.position + targets[i]);
            }

            for (int i = 0; i < targets.Count; ++i)
            {
                Gizmos.DrawLine(transform.position + targets[i], transform.position + targets[(i + 1 >= targets.Count) ? 0 : i + 1]);
            }

            bool hit = false;

            for (int i = 0; i < triangles.Count; ++i)
            {
                if (firstPoint != null && secondPoint != null)
                {
                    // The endpoints are moved into the same transform-relative space as the
                    // triangle points before testing.
                    Intersection.LineSegment3D line = new Intersection.LineSegment3D(firstPoint.transform.position - transform.position,
                    secondPoint.transform.position - transform.position);

                    Vector3 intersectionPoint;
                    Intersection.Triangle tris = new Intersection.Triangle();
                    tris.myPoints = triangles[i].points;
                    if (Intersection.LineVsTriangle(line, tris, out intersectionPoint))
                    {
                        triangles[i].Draw(Color.red, transform.position);
                        Debug.Log("Triangle " + i + " crossed at " + (transform.position + intersectionPoint));
                        // hit is never set to true, so each crossing triangle overwrites
                        // debugTriangle, and the last one in list order remains.
                        if (!hit)
                            debugTriangle = tris;
                    }
                    else
                    {
                        triangles[i].Draw(Color.white, transform.position);
                    }
                }
                else
                    triangles[i].Draw(Color.white, transform.position);
            }

            if (firstPoint != null && secondPoint != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawLine(firstPoint.transform.position, secondPoint.transform.position);

                Intersection.LineSegment3D line = new Intersection.LineSegment3D(firstPoint.transform.position - transform.position,
                    secondPoint.transform.position - transform.position);

                Vector3 intersectionPoint;
                // debugTriangle is tested again so the marker sphere turns red on a hit and green
                // on a miss. On a miss, the sphere is drawn at whatever point LineVsTriangle left
                // in intersectionPoint.
                if (Intersection.LineVsTriangle(line, debugTriangle, out intersectionPoint))
                {
                    Gizmos.color = Color.red;
                }
                else
                {
                    Gizmos.color = Color.green;
                }
                Gizmos.DrawSphere(intersectionPoint + transform.position, 1.02f);

                for (int i = 0; i < debugTriangle.myPoints.Length; ++i)
                {
                    Gizmos.DrawLine(transform.position + debugTriangle.myPoints[i], transform.position + debugTriangle.myPoints[(i + 1 >= debugTriangle.myPoints.Length) ? 0 : i + 1]);
                }
            }
        }
    }

    [ContextMenu("Load Triangles")]
    public void LoadTriangles()
    {
        DateTime oldDate = DateTime.Now;
        // New triangles are appended after any already in the list, one for every three entries of
        // the mesh index array; for example, 12 indices add 4 triangles. The elapsed milliseconds
        // are logged at the end.
        int index = triangles.Count;
        for (int i = 0; i < loadFrom.triangles.Length; i+=3)
        {
            triangles.Add(new Triangle());
            triangles[index].points[0] = loadFrom.vertices[loadFrom.triangles[i]];
            triangles[index].points[1] = loadFrom.vertices[loadFrom.triangles[i + 1]];
            triangles[index].points[2] = loadFrom.vertices[loadFrom.triangles[i + 2]];
            ++index;
        }
        Debug.LogError("Time:" + (DateTime.Now - oldDate).TotalMilliseconds.ToString());
    }

    [ContextMenu("Sort points")]
    public void Sort()
    {
        List<UnityEngine.Vector3> sortedPoints = new List<UnityEngine.Vector3>();

        // Each point in turn takes the nearest remaining target by squared distance and removes it
        // from the pool. This reorders targets so targets[i] pairs with points[i], and targets
        // left over once the points run out are dropped.
        for (int i = 0; i < points.Count; ++i)
        {
            int closestPointIndex = -1;
            float closestPointDistance = 100000000;
            for (int j = 0; j < targets.Count; ++j)
            {
                float sqrDistance = (targets[j] - points[i]).sqrMagnitude;
                if (sqrDistance < closestPointDistance)
                {
                    closestPointDistance = sqrDistance;
                    closestPointIndex = j;
                }
            }

            if (closestPointIndex != -1)
            {
                sortedPoints.Add(targets[closestPointIndex]);
                targets.RemoveAt(closestPointIndex);
            }
        }

        targets = sortedPoints;

        // Each area is edge 0-1 times the distance from that edge's midpoint to vertex 2, halved;
        // for (0,0,0), (2,0,0), (1,3,0) that is 2 × 3 × 0.5 = 3. Both lists need at least three
        // entries here.
        float targetArea = (Vector3.Lerp(targets[0], targets[1], 0.5f) - targets[2]).magnitude * (targets[0] - targets[1]).magnitude * 0.5f;
        float pointArea = (Vector3.Lerp(points[0], points[1], 0.5f) - points[2]).magnitude * (points[0] - points[1]).magnitude * 0.5f;

        // volume is the mean of the two areas times the distance between one reference point per
        // triangle, taken halfway between vertex 2 and the midpoint of edge 0-1. Two triangles of
        // area 3 whose reference points are 4 apart give 12.
        volume = Mathf.Lerp(targetArea, pointArea, 0.5f) * (Vector3.Lerp(points[2], Vector3.Lerp(points[0], points[1], 0.5f), 0.5f) - Vector3.Lerp(targets[2], Vector3.Lerp(targets[0], targets[1], 0.5f), 0.5f)).magnitude;
    }

    [ContextMenu("Fill")]
    public void Fill()
    {
    }

    [ContextMenu("Claim triangles")]
    public void ClaimTriangles()
    {
    }
}
