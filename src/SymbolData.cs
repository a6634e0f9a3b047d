/*
 * Stores the symbol list in an asset loaded once from Resources under "SymbolData" and shared
 * through GetSymbolData. Both matchers take 100 evenly spaced node directions from the stroke and
 * from each symbol, and count the samples more than 20 degrees apart. They also compare against
 * the stroke read backward, keep the smaller failure count, and score 100 minus failures.
 * GetMostLikelySymbol keeps only symbols marked IsUsed whose line class matches the stroke's, and
 * the score must beat the symbol's Percentage. CheckIfSymbolExist reports the score of every
 * symbol as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
[Serializable]
public class SymbolData : ScriptableObject
{
    public List<Symbol> Symbols = new List<Symbol>();

    /// <summary>
    /// If no asset is found, this stays null and the load is retried on the next call.
    /// </summary>
    static SymbolData _instance = null;
    public static SymbolData GetSymbolData()
    {
        if (_instance == null)
        {
            _instance = Resources.Load("SymbolData") as SymbolData;
        }

        return _instance;
    }
    public string GetMostLikelySymbol(List<Node> aNodeList, out int MostLikeSymbolProcentage, out Symbol.SymbolType aSymbol)
    {
        int aScore = 0;
        string aName = string.Empty;
        string aSymbolString = string.Empty;
        // Returned when no symbol qualifies, together with an empty name and score 0.
        aSymbol = Symbol.SymbolType.Z;
        for (int i = 0; i < Symbols.Count; i++)
        {
            if (!Symbols[i].IsUsed)
            {
                continue;
            }
            int failures = 0;
            for (int j = 0; j < 100; j++)
            {
                // Sample j reads node round((Count-1)/100*j): with 21 nodes, j = 0 gives node 0
                // and j = 99 gives round(19.8) = 20, the last. Each list needs at least one node.
                Vector2 dir1 = aNodeList[Mathf.RoundToInt(((aNodeList.Count - 1) / 100f) * j)].Direction;
                Vector2 dir2 = Symbols[i].NodeList[Mathf.RoundToInt(((Symbols[i].NodeList.Count - 1) / 100f) * j)].Direction;
                float angle = Vector2.Angle(dir2, dir1);
                float dot = Vector2.Dot(dir2, dir1);
                // Vector2.Angle is unsigned, so a sample fails whenever the two directions are
                // more than 20 degrees apart.
                if (dot < 0 || angle > 20)
                {
                    failures++;
                }
            }
            int reversedFailures = 0;
            for (int j = 0; j < 100; j++)
            {
                // Reads the stroke from end to start with negated directions, so a shape drawn in
                // the opposite order can still match.
                Vector2 dir1 = -aNodeList[Mathf.RoundToInt(((aNodeList.Count - 1) / 100f) * (99 - j))].Direction;
                Vector2 dir2 = Symbols[i].NodeList[Mathf.RoundToInt(((Symbols[i].NodeList.Count - 1) / 100f) * j)].Direction;
                float angle = Vector2.Angle(dir2, dir1);
                float dot = Vector2.Dot(dir2, dir1);
                if (dot < 0 || angle > 20)
                {
                    reversedFailures++;
                }
            }

            if (reversedFailures < failures)
            {
                failures = reversedFailures;
            }
            // A stroke classed as a line is only compared with line symbols, and the same holds
            // for non-line strokes.
            if(Symbols[i].IsLine != IsLine(aNodeList))
            {
                continue;
            }
            // The score must beat the best so far and the symbol's own Percentage; on a tie the
            // earlier symbol is kept.
            if (100 - failures > aScore && 100 - failures > Symbols[i].Percentage)
            {
                aScore = 100 - failures;
                aName = Symbols[i].ShapeName;
                aSymbol = Symbols[i].ShapeSymbol;
            }
        }
        MostLikeSymbolProcentage = aScore;

        return aName;
    }
    /// <summary>
    /// Takes ten directions at node round((Count-1)/10*i), so the last sample is at 90 percent of
    /// the stroke. Any pair 60 to 120 degrees apart means the stroke is not a line: an L with a
    /// right-angle corner fails, while a V turning by 150 degrees still passes.
    /// </summary>
    public bool IsLine(List<Node> aNodeList)
    {
        List<Vector2> directions = new List<Vector2>();
        for (int i = 0; i < 10; i++)
        {
            Vector2 dir1 = aNodeList[Mathf.RoundToInt(((aNodeList.Count - 1) / 10f) * i)].Direction;
            directions.Add(dir1);
        }
        for (int i = 0; i < 10; i++)
        {

            for (int j = 0; j < 10; j++)
            {
                if (i == j) continue;
                float angle = Vector2.Angle(directions[j], directions[i]);
                if ((angle > 60 && angle < 120) || (angle < -60 && angle > -120))
                {
                    return false;
                }

            }
        }
        return true;
    }
    /// <summary>
    /// Unlike GetMostLikelySymbol, this scores every symbol with no IsUsed, line or Percentage
    /// filter.
    /// </summary>
    public string CheckIfSymbolExist(List<Node> aNodeList)
    {
        string result = string.Empty;
        for (int x = 0; x < Symbols.Count; x++)
        {
            int failures = 0;
            for (int i = 0; i < 100; i++)
            {
                int index1 = Mathf.RoundToInt(((aNodeList.Count - 1) / 100f) * i);
                // Logs diagnostic values when IsInBound rejects the sampled index; the read on the
                // next line runs either way.
                if (!index1.IsInBound(0, aNodeList.Count - 1))
                {
                    Debug.LogError("Out of bounds when checking if symbol exists " + index1 + " " + (((aNodeList.Count - 1) / 100f) * i).ToString("0.00") + " Index:" + i + " Count:" + aNodeList.Count);
                }

                Vector2 dir1 = aNodeList[index1].Direction;
                Vector2 dir2 = Symbols[x].NodeList[Mathf.RoundToInt((((Symbols[x].NodeList.Count - 1) / 100f) * i))].Direction;
                float angle = Vector2.Angle(dir2, dir1);
                float dot = Vector2.Dot(dir2, dir1);
                if (dot < 0 || angle > 20)
                {
                    failures++;
                }
            }
            int reversedFailures = 0;
            for (int i = 0; i < 100; i++)
            {
                Vector2 dir1 = -aNodeList[Mathf.RoundToInt(((aNodeList.Count - 1) / 100f) * (99 - i))].Direction;
                Vector2 dir2 = Symbols[x].NodeList[Mathf.RoundToInt(((Symbols[x].NodeList.Count - 1) / 100f) * i)].Direction;
                float angle = Vector2.Angle(dir2, dir1);
                float dot = Vector2.Dot(dir2, dir1);
                if (dot < 0 || angle > 20)
                {
                    reversedFailures++;
                }
            }

            if (reversedFailures < failures)
            {
                failures = reversedFailures;
            }
            // One line per symbol, shaped as "Tested Shape: name%score".
            result += "Tested Shape: " + Symbols[x].ShapeName + "%" + (100 - failures).ToString() + "\n";
        }


        return result;
    }

}
