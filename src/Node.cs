using UnityEngine;

/// <summary>
/// One point of a drawn stroke, with the stroke's direction there.
/// </summary>
[System.Serializable]
public class Node
{
    public Vector2 Position;
    public Vector2 Direction;

    public Node()
    {
    }

    public Node(Node copy)
    {
        Position = copy.Position;
        Direction = copy.Direction;
    }
}
