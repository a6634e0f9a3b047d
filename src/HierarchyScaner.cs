/*
 * Compares this object's child hierarchy with compareTo's by child index and name, and collects
 * the children where they part ways. Compare clears both result lists, walks the two trees with
 * Check and logs the names it found.
 */
using UnityEngine;
using System.Collections.Generic;


public class HierarchyScaner : MonoBehaviour
{
    public GameObject compareTo;
    public List<GameObject> diffThis = new List<GameObject>();
    public List<GameObject> diffOther = new List<GameObject>();

    [ContextMenu("Compare")]
    public void Compare()
    {
        diffThis.Clear();
        diffOther.Clear();
        Check(transform, compareTo.transform);
        Debug.Log("Differs here: " + string.Join(", ", diffThis.ConvertAll(g => g.name)) + "; there: " + string.Join(", ", diffOther.ConvertAll(g => g.name)));
    }

    /// <summary>
    /// For example, with children A, B here and A, C, D there, A matches and is searched further, B
    /// and C are both recorded without going deeper, and D is recorded as present only there.
    /// </summary>
    void Check(Transform thisBranch, Transform otherBranch)
    {
        int length = Mathf.Max(thisBranch.childCount, otherBranch.childCount);
        for (int i = 0; i < length; i++)
        {
            // An index past this branch's last child means only the other side has an entry there.
            if (i >= thisBranch.childCount)
                diffOther.Add(otherBranch.GetChild(i).gameObject);
            else
            if (i >= otherBranch.childCount)
                diffThis.Add(thisBranch.GetChild(i).gameObject);
            else
            if (otherBranch.GetChild(i).name != thisBranch.GetChild(i).name)
            {
                // On a name mismatch both children are recorded and their subtrees are not
                // compared.
                diffOther.Add(otherBranch.GetChild(i).gameObject);
                diffThis.Add(thisBranch.GetChild(i).gameObject);
            }
            else
                Check(thisBranch.GetChild(i), otherBranch.GetChild(i));
        }
    }

}
