using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one of the hero's faces.
/// </summary>
public class FaceController : MonoBehaviour
{
    // One face object per FacialExpression.FacialExpress value.
    public List<GameObject> faces = new List<GameObject>();

    public void SetFacialExpression(FacialExpression.FacialExpress expression)
    {
        for (int i = 0; i < faces.Count; i++)
        {
            faces[i].SetActive(i == (int)expression);
        }
    }
}
