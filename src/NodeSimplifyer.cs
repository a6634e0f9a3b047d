using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns a raw stroke into evenly spaced nodes along its path, each with the direction of the stroke where it lies.
/// </summary>
public static class NodeSimplifyer
{
    const int NodeCount = 50;

    public static void SimplifyNodeSystem(List<Node> nodes)
    {
        float length = 0f;
        for (int i = 1; i < nodes.Count; i++)
        {
            length += Vector2.Distance(nodes[i - 1].Position, nodes[i].Position);
        }
        if (length <= 0f)
        {
            return;
        }

        // Walk the path and drop a node every length / (NodeCount - 1).
        List<Node> result = new List<Node>();
        float step = length / (NodeCount - 1);
        float walked = 0f;
        Vector2 direction = Vector2.zero;
        for (int i = 1; i < nodes.Count && result.Count < NodeCount; i++)
        {
            Vector2 from = nodes[i - 1].Position;
            Vector2 to = nodes[i].Position;
            float segment = Vector2.Distance(from, to);
            direction = segment > 0f ? (to - from) / segment : direction;
            while (segment > 0f && walked + segment >= step * result.Count && result.Count < NodeCount)
            {
                Node node = new Node();
                node.Position = Vector2.Lerp(from, to, (step * result.Count - walked) / segment);
                node.Direction = direction;
                result.Add(node);
            }
            walked += segment;
        }
        // Rounding can leave the end short of a node.
        while (result.Count < NodeCount)
        {
            Node node = new Node();
            node.Position = nodes[nodes.Count - 1].Position;
            node.Direction = direction;
            result.Add(node);
        }
        nodes.Clear();
        nodes.AddRange(result);
    }
}
