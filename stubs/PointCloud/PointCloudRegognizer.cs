// Stand-in for the point-cloud gesture recognizer: templates normalised as added and a $P greedy cloud matcher.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointCloudRegognizer : MonoBehaviour
{
    public class NormalizedTemplate
    {
        public PointCloudGestureTemplate Source;
        public List<Vector2> Points;
    }

    public int SamplePoints = 32;
    public List<PointCloudGestureTemplate> Templates = new List<PointCloudGestureTemplate>();
    [NonSerialized]
    public List<NormalizedTemplate> normalizedTemplates = new List<NormalizedTemplate>();

    public void AddTemplate(PointCloudGestureTemplate template)
    {
        Templates.Add(template);
        List<Vector2> cloud = Normalize(template.points, SamplePoints);
        if (cloud != null)
        {
            normalizedTemplates.Add(new NormalizedTemplate { Source = template, Points = cloud });
        }
    }

    // Best template name for the stroke (null if none), score in [0,1] from the $P distance.
    public string Recognize(IList<Vector2> points, out float score)
    {
        score = 0f;
        List<Vector2> cloud = Normalize(points, SamplePoints);
        if (cloud == null)
        {
            return null;
        }
        string best = null;
        float bestDistance = float.MaxValue;
        foreach (NormalizedTemplate t in normalizedTemplates)
        {
            float d = GreedyCloudMatch(cloud, t.Points);
            if (d < bestDistance)
            {
                bestDistance = d;
                best = t.Source.name;
            }
        }
        if (best != null)
        {
            score = Math.Max((2f - bestDistance) / 2f, 0f);
        }
        return best;
    }

    static List<Vector2> Normalize(IList<Vector2> points, int n)
    {
        if (points == null || points.Count < 2)
        {
            return null;
        }
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        foreach (Vector2 p in points)
        {
            minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x);
            minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
        }
        float size = Math.Max(maxX - minX, maxY - minY);
        if (size <= 0f)
        {
            return null;
        }
        List<Vector2> result = Resample(points, n);
        float cx = 0f, cy = 0f;
        for (int i = 0; i < result.Count; i++)
        {
            result[i] = new Vector2((result[i].x - minX) / size, (result[i].y - minY) / size);
            cx += result[i].x / result.Count;
            cy += result[i].y / result.Count;
        }
        for (int i = 0; i < result.Count; i++)
        {
            result[i] = new Vector2(result[i].x - cx, result[i].y - cy);
        }
        return result;
    }

    static List<Vector2> Resample(IList<Vector2> points, int n)
    {
        float length = 0f;
        for (int i = 1; i < points.Count; i++)
        {
            length += Distance(points[i - 1], points[i]);
        }
        float interval = length / (n - 1);
        float walked = 0f;
        Vector2 previous = points[0];
        List<Vector2> result = new List<Vector2> { previous };
        for (int i = 1; i < points.Count && result.Count < n; i++)
        {
            Vector2 current = points[i];
            float d = Distance(previous, current);
            while (d > 0f && walked + d >= interval && result.Count < n)
            {
                float t = (interval - walked) / d;
                previous = new Vector2(previous.x + t * (current.x - previous.x), previous.y + t * (current.y - previous.y));
                result.Add(previous);
                d = Distance(previous, current);
                walked = 0f;
            }
            walked += d;
            previous = current;
        }
        while (result.Count < n)
        {
            result.Add(points[points.Count - 1]);
        }
        return result;
    }

    static float GreedyCloudMatch(List<Vector2> a, List<Vector2> b)
    {
        int n = a.Count;
        int step = Math.Max(1, (int)Math.Floor(Math.Pow(n, 0.5)));
        float min = float.MaxValue;
        for (int start = 0; start < n; start += step)
        {
            min = Math.Min(min, Math.Min(CloudDistance(a, b, start), CloudDistance(b, a, start)));
        }
        return min;
    }

    static float CloudDistance(List<Vector2> a, List<Vector2> b, int start)
    {
        int n = a.Count;
        bool[] matched = new bool[b.Count];
        float sum = 0f;
        int i = start;
        do
        {
            int index = -1;
            float min = float.MaxValue;
            for (int j = 0; j < b.Count; j++)
            {
                float d = Distance(a[i], b[j]);
                if (!matched[j] && d < min)
                {
                    min = d;
                    index = j;
                }
            }
            matched[index] = true;
            float weight = 1f - ((i - start + n) % n) / (float)n;
            sum += weight * min;
            i = (i + 1) % n;
        } while (i != start);
        return sum;
    }

    static float Distance(Vector2 a, Vector2 b)
    {
        float dx = a.x - b.x, dy = a.y - b.y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }
}
