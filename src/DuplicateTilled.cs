/*
 * Editor context-menu action that clones a GameObject into a grid of copies under this object's
 * parent, offsetting each copy by step times its index on each axis; counts of zero or less
 * produce no copies.
 */
using UnityEngine;

public class DuplicateTilled : MonoBehaviour
{
    public GameObject duplicateThis;

    public float stepX;
    public float stepY;
    public float stepZ;

    public int duplicateX = 1;
    public int duplicateY = 1;
    public int duplicateZ = 1;

    [ContextMenu("Duplicate")]
    public void Duplicate()
    {
        if (duplicateThis == null)
        {
            duplicateThis = gameObject;
        }
        // The first copy (all indices 0) has zero offset; with duplicateX 3 and stepX 2, copies
        // shift by 0, 2 and 4.
        for (int i = 0; i < duplicateX; i++)
        {
            for (int j = 0; j < duplicateY; j++)
            {
                for (int k = 0; k < duplicateZ; k++)
                {
                    GameObject temp = Instantiate(duplicateThis);
                    // Passing false keeps the clone's local values unchanged instead of preserving
                    // its world placement.
                    temp.transform.SetParent(transform.parent, false);
                    temp.transform.localPosition += new Vector3(stepX * i, stepY * j, stepZ * k);
                    Debug.Log(temp.name + " at " + temp.transform.localPosition);

                    DuplicateTilled tempDupl = temp.GetComponent<DuplicateTilled>();
                    if (tempDupl != null)
                    {
                        // Removes the duplicator from each copy so the copies cannot spawn grids
                        // themselves.
                        DestroyImmediate(tempDupl);
                    }
                }
            }
        }
    }
}
