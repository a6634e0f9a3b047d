/*
 * Spatial hash over the XZ plane. Init splits the area into xSize by ySize cells stored row by row
 * in one flat list at index x + y * xSize. A position is mapped to a cell by scaling its offset
 * from min against max and clamping to the grid, so out-of-range positions fall into border cells.
 * The Get overloads return one cell or gather every object in a block of cells around a radius or
 * ring. Add, Remove and ReAdd keep each object in the cell for the position the caller passes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectGrid2D<Type> {

    Vector3 min;
    Vector3 max;
    int xSize = 1;
    int ySize = 1;
    List<List<Type>> objectList = new List<List<Type>>();

    public void Init(int x, int y, Vector3 minPos, Vector3 maxPos)
    {
        objectList.Clear();
        xSize = x;
        ySize = y;
        min = minPos;
        max = maxPos;

        for (int i = 0; i < xSize * ySize; i++)
            objectList.Add(new List<Type>(1000));
    }

    public List<Type> Get(Vector3 position)
    {
        // Example: xSize 10, min.x 0, max.x 100 and x = 35 give 10 * 0.35 = 3.5, truncated to
        // column 3; values past either edge clamp to 0 or 9.
        int tempX = Mathf.Clamp((int)(xSize * ((position.x - min.x) / max.x)), 0, xSize - 1);
        int tempY = Mathf.Clamp((int)(ySize * (position.z - min.z) / max.z), 0, ySize - 1);
        if (tempX >= 0 && tempX < xSize && tempY >= 0 && tempY < ySize)
            return objectList[tempX + tempY * xSize];
        return null;
    }

    public void Get(ref List<Type> returnVal, Vector3 position, float radius)
    {
        // The resulting Vector2's y is matched against min.z and max.z below, so it stands for
        // world z.
        Get(ref returnVal, position.GetVector2Y(), radius);
    }

    /// <summary>
    /// Objects are appended to returnVal, which is not cleared first.
    /// </summary>
    public void Get(ref List<Type> returnVal, Vector2 position, float radius)
    {
        int tempX = Mathf.Clamp((int)(xSize * ((position.x - min.x) / max.x)), 0, xSize - 1);
        int tempY = Mathf.Clamp((int)(ySize * (position.y - min.z) / max.z), 0, ySize - 1);

        // The search reaches radius over the cell width (max.x / xSize) cells plus one extra on each
        // side. Example: radius 25, xSize 10 and max.x 100 give 3 cells each way.
        int minIndexX = Mathf.Max(0, tempX - (int)(radius * xSize / max.x) - 1);
        int maxIndexX = Mathf.Min(xSize - 1, tempX + (int)(radius * xSize / max.x) + 1);

        int minIndexY = Mathf.Max(0, tempY - (int)(radius * ySize / max.z) - 1);
        int maxIndexY = Mathf.Min(ySize - 1, tempY + (int)(radius * ySize / max.z) + 1);

        // An empty grid adds nothing.
        if(!(maxIndexX + maxIndexY * xSize).IsInBound(0, objectList.Count - 1) || objectList.Count == 0)
            return;

        for (int i = minIndexX; i <= maxIndexX; i++)
            for (int j = minIndexY; j <= maxIndexY; j++)
                returnVal.AddRange(objectList[i + (j * xSize)]);
    }

    /// <summary>
    /// Ring query: collects the cells of the maxRadius block that lie outside the minRadius block.
    /// Example: centre column 5 with spans of 3 and 1 gives outer columns 2 to 8 and inner columns
    /// 4 to 6.
    /// </summary>
    public void Get(ref List<Type> returnVal, Vector2 position, float minRadius, float maxRadius)
    {
        int tempX = Mathf.Clamp((int)(xSize * ((position.x - min.x) / max.x)), 0, xSize - 1);
        int tempY = Mathf.Clamp((int)(ySize * (position.y - min.z) / max.z), 0, ySize - 1);

        int minIndexX = Mathf.Max(0, tempX - (int)(maxRadius * xSize / max.x) - 1);
        int maxIndexX = Mathf.Min(xSize - 1, tempX + (int)(maxRadius * xSize / max.x) + 1);

        int minIndexY = Mathf.Max(0, tempY - (int)(maxRadius * ySize / max.z) - 1);
        int maxIndexY = Mathf.Min(ySize - 1, tempY + (int)(maxRadius * ySize / max.z) + 1);

        int minIndexX2 = Mathf.Max(0, tempX - (int)(minRadius * xSize / max.x) - 1);
        int maxIndexX2 = Mathf.Min(xSize - 1, tempX + (int)(minRadius * xSize / max.x) + 1);

        int minIndexY2 = Mathf.Max(0, tempY - (int)(minRadius * ySize / max.z) - 1);
        int maxIndexY2 = Mathf.Min(ySize - 1, tempY + (int)(minRadius * ySize / max.z) + 1);

        if (!(maxIndexX + maxIndexY * xSize).IsInBound(0, objectList.Count - 1) || objectList.Count == 0)
            return;

        for (int i = minIndexX; i <= maxIndexX; i++)
            for (int j = minIndexY; j <= maxIndexY; j++)
                if(!i.IsInBound(minIndexX2, maxIndexX2) || !j.IsInBound(minIndexY2, maxIndexY2))
                returnVal.AddRange(objectList[i + (j * xSize)]);
    }

    public void Add(Type obj, Vector3 position)
    {
        if (obj != null)
        {
            List<Type> temp = Get(position);
            // Nulls are ignored, and an object already in the cell is not added twice.
            if (temp != null && !temp.Contains(obj))
            {
                temp.Add(obj);
            }
        }
    }

    public void AddNoCheck(Type obj, Vector3 position)
    {
        // Same cell mapping as Get, but with no null or duplicate check before appending.
        int tempX = Mathf.Clamp((int)(xSize * ((position.x - min.x) / max.x)), 0, xSize - 1);
        int tempY = Mathf.Clamp((int)(ySize * (position.z - min.z) / max.z), 0, ySize - 1);
        if (tempX >= 0 && tempX < xSize && tempY >= 0 && tempY < ySize)
            objectList[tempX + tempY * xSize].Add(obj);
    }

    public void Remove(Type obj, Vector3 position)
    {
        if (obj != null)
        {
            // Only the cell for the given position is searched, so the caller must pass the
            // position the object was added with.
            List<Type> temp = Get(position);
            if (temp != null)
                temp.Remove(obj);
        }
    }

    public void ReAdd(Type obj, Vector3 oldPos, Vector3 newPos)
    {
        List<Type> newCell = Get(newPos);
        List<Type> oldCell = Get(oldPos);

        if (oldCell == null)
        {
            newCell.Add(obj);
            return;
        }
        if (newCell == null)
        {
            oldCell.Remove(obj);
            return;
        }

        // The same list reference means the same cell, so nothing needs to move.
        if (newCell.Equals(oldCell))
            return;

        oldCell.Remove(obj);
        newCell.Add(obj);
    }
}
