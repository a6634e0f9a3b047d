// Stand-in for the point-cloud gesture recognizer: a gesture template asset (a named list of stroke points).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PointCloudGestureTemplate : ScriptableObject
{
    public List<Vector2> points = new List<Vector2>();
}
