/*
 * Draws an editor gizmo box around a mesh's vertex bounds, with a grid of spheres inside it. On
 * the first draw it caches the Renderer, and if no mesh is assigned it takes the MeshFilter's
 * shared mesh and folds every vertex into minSize and maxSize. Later draws reuse those cached
 * bounds. The box follows the transform's rotation, and spawnCount positions are laid on a
 * near-square grid, then jittered under a fixed seed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShowRenderBox : MonoBehaviour
{

    Renderer renderer;
    public Mesh renderedMesh;

    public Vector3 minSize = new Vector3(0, 0, 0);
    public Vector3 maxSize = new Vector3(0, 0, 0);
    public List<GameObject> miniRocks = new List<GameObject>();

    public int spawnCount = 1;

    void OnDrawGizmos()
    {
        if (renderer == null)
            renderer = GetComponent<Renderer>();

        // Without a Renderer, nothing is drawn.
        if (renderer == null)
            return;

        if (renderedMesh == null)
        {
            renderedMesh = GetComponent<MeshFilter>().sharedMesh;
            // The ±1e8 start values are replaced by the vertices. Bounds are only computed while
            // renderedMesh is null, so a mesh assigned in the inspector keeps whatever minSize and
            // maxSize already hold.
            minSize = new Vector3(100000000, 100000000, 100000000);
            maxSize = new Vector3(-100000000, -100000000, -100000000);
            for (int i = 0; i < renderedMesh.vertices.Length; ++i)
            {
                minSize = renderedMesh.vertices[i].GetMin(minSize);
                maxSize = renderedMesh.vertices[i].GetMax(maxSize);
            }
        }

        Gizmos.color = new Color(1, 1, 1, 1);

        // position is the bounds midpoint plus the world position, with no rotation or scale
        // applied to that offset. size is the half-extent, passed through Mul with lossyScale.
        Vector3 position = minSize * 0.5f + maxSize * 0.5f + transform.position;
        Vector3 size = ((maxSize - minSize)).Mul(transform.lossyScale) / 2;



        // These twelve lines draw the box's twelve edges, each end being the centre plus the
        // rotated half-extent with some axes negated.
        Gizmos.DrawLine(position + transform.rotation * (size), position + transform.rotation * (new Vector3(-size.x, size.y, size.z)));
        Gizmos.DrawLine(position + transform.rotation * (size), position + transform.rotation * (new Vector3(size.x, size.y, -size.z)));
        Gizmos.DrawLine(position + transform.rotation * (size), position + transform.rotation * (new Vector3(size.x, -size.y, size.z)));
        Gizmos.DrawLine(position - transform.rotation * (size), position + transform.rotation * (new Vector3(-size.x, -size.y, size.z)));
        Gizmos.DrawLine(position - transform.rotation * (size), position + transform.rotation * (new Vector3(size.x, -size.y, -size.z)));
        Gizmos.DrawLine(position - transform.rotation * (size), position + transform.rotation * (new Vector3(-size.x, size.y, -size.z)));

        Gizmos.DrawLine(position - transform.rotation * (new Vector3(size.x, size.y, -size.z)), position + transform.rotation * (new Vector3(-size.x, size.y, size.z)));
        Gizmos.DrawLine(position - transform.rotation * (new Vector3(-size.x, size.y, size.z)), position + transform.rotation * (new Vector3(size.x, size.y, -size.z)));
        Gizmos.DrawLine(position - transform.rotation * (new Vector3(-size.x, size.y, -size.z)), position + transform.rotation * (new Vector3(size.x, -size.y, -size.z)));
        Gizmos.DrawLine(position - transform.rotation * (new Vector3(size.x, -size.y, size.z)), position + transform.rotation * (new Vector3(size.x, size.y, -size.z)));
        Gizmos.DrawLine(position - transform.rotation * (new Vector3(size.x, size.y, -size.z)), position + transform.rotation * (new Vector3(size.x, -size.y, size.z)));
        Gizmos.DrawLine(position - transform.rotation * (new Vector3(size.x, -size.y, -size.z)), position + transform.rotation * (new Vector3(-size.x, size.y, -size.z)));

        // A fixed seed makes every draw from UnityEngine.Random repeat identically on each redraw.
        Random.InitState(1);

        List<Vector3> spawnList = new List<Vector3>();

        // xSize is the rounded square root of spawnCount and serves as the column count. With
        // spawnCount 9 there are 3 columns and the divider is 2, so i = 4 falls in column 1, row
        // 1, at offset 0 on both axes: the centre.
        int xSize = (int)(Mathf.Sqrt(spawnCount) + 0.5);

        // Quartering the half-extent keeps the grid within ±a quarter of it around the centre,
        // with y left at the centre height.
        size /= 4;

        // The floor of 1 avoids dividing by zero for a single column; spawnCount 1 places its one
        // point at the (-size.x, -size.z) corner of the grid.
        float divider = Mathf.Max((float)(xSize - 1), 1f);

        for (int i = 0; i < (spawnCount); ++i)
        {
            spawnList.Add(position + new Vector3(size.x * ((i % xSize) / divider) * 2 - size.x,
                                                 0,
                                                 size.z * ((i / xSize) / divider) * 2 - size.z));
            spawnList[i] = spawnList[i].Random(new Vector3(20, 0, 20));
        }
        for (int mi = 0; mi < spawnList.Count; ++mi)
        {
            // The radius is a fixed 50 world units and does not scale with the object.
            Gizmos.DrawSphere(spawnList[mi], 50);
        }
    }
}
