using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales the arena images by their distance from the middle of this scroll view, so the arena in the centre is
/// the largest.
/// </summary>
public class ArenaScroller : MonoBehaviour
{
    public float minScale = 0.7f;
    private List<Image> scalables = new List<Image>();

    public void AddScalableObject(Image image)
    {
        scalables.Add(image);
    }

    void LateUpdate()
    {
        RectTransform view = transform as RectTransform;
        float width = view != null ? Mathf.Max(view.rect.width, 1f) : 1f;
        for (int i = 0; i < scalables.Count; i++)
        {
            float distance = Mathf.Abs(scalables[i].transform.position.x - transform.position.x);
            float scale = Mathf.Lerp(1f, minScale, distance / width);
            scalables[i].transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
