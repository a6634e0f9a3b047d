using UnityEngine;

public class PropTemplate : ScriptableObject
{
    public short PropId = -1;
    public GameObject prefab;
    public Vector3 minSize;
    public Vector3 maxSize;

    /// <summary>
    /// Instantiates the prefab and returns its Prop component, or null when the prefab root has
    /// none.
    /// </summary>
    public Prop CreateInstance()
    {
        return GameObject.Instantiate(prefab).GetComponent<Prop>();
    }
}
