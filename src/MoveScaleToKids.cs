/*
 * Rewrites a hierarchy so that each node with children sits at the world origin with identity
 * rotation and unit scale, while leaf nodes keep their world pose. It records the tree
 * depth-first, detaches the nodes, resets the parent nodes, reattaches everything keeping world
 * transforms and logs each node's result.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveScaleToKids : MonoBehaviour
{
    public class ParentInfo
    {
        public Transform parent;
        public Transform current;
        public Vector3 position = Vector3.zero;
        public Vector3 scale = Vector3.one;
        public Vector3 rotation = Vector3.zero;
        public bool hasChild;
    }

    public List<ParentInfo> parentInfo = new List<ParentInfo>();
    /// <summary>
    /// ContextMenu lets MoveScale be run from the component's menu in the inspector.
    /// </summary>
    [ContextMenu("Move Scale")]
    public void MoveScale()
    {
        ExtractChildInfo(transform);

        // Reverse order detaches the deepest recorded entries first.
        for (int i = parentInfo.Count - 1; i >= 0; i--)
            if (parentInfo[i].parent != null)
                parentInfo[i].current.SetParent(null);

        for (int i = parentInfo.Count - 1; i >= 0; i--)
        {
            if (parentInfo[i].hasChild)
            {
                // Every node has already been detached, so resetting a parent here does not move
                // its children.
                parentInfo[i].current.position = Vector3.zero;
                parentInfo[i].current.localScale = Vector3.one;
                parentInfo[i].current.rotation = Quaternion.identity;

            }
        }

        for (int i = 0; i < parentInfo.Count; i++)
            parentInfo[i].current.SetParent(parentInfo[i].parent, true);
        Debug.Log(string.Join("; ", parentInfo.ConvertAll(p => p.current.name + " at " + p.current.position + " scale " + p.current.lossyScale)));
    }

    void ExtractChildInfo(Transform root)
    {
        // Pre-order recording puts each parent before its children in parentInfo.
        ParentInfo temp = new ParentInfo();
        temp.current = root;
        temp.parent = root.parent;
        temp.hasChild = root.childCount > 0;
        if (temp.parent != null && !temp.hasChild)
        {
            temp.position = root.position;
            temp.rotation = root.rotation.eulerAngles;
            temp.scale = root.lossyScale;
        }
        parentInfo.Add(temp);

        for (int i = 0; i < root.childCount; i++)
            ExtractChildInfo(root.GetChild(i));
    }
}
