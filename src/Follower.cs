using UnityEngine;

/// <summary>
/// This class allows an object to follow another taking rotation, scale and the location into account
/// </summary>
public class Follower : MonoBehaviour
{
    public Transform target;

    public bool isUI = false;

    /// <summary>
    /// Use this in update like this base.lateupdate();
    /// for inheriting purposes
    /// </summary>
    public void LateUpdate()
    {
        if (target != null)
        {
            if (isUI == true)
            {
				// With isUI set, both this object and the target must have a RectTransform.
				// Otherwise the cast gives null and the next line throws.
				RectTransform rectT = transform as RectTransform;
				RectTransform targetT = target as RectTransform;

				rectT.anchoredPosition = targetT.anchoredPosition + offset.GetVector2Z();
                if (duplicateRotation == true)
                {
					rectT.rotation = targetT.rotation;
                }
                if (duplicateScale == true)
                {
					rectT.localScale = targetT.lossyScale.Div(rectT.lossyScale.Div(rectT.localScale));
                }
            }
            else
            {
                transform.position = target.position + offset.Mul(transform.lossyScale);
                if (duplicateRotation == true)
                {
                    transform.rotation = target.rotation;
                }
                if (duplicateScale == true)
                {
                    // Local scale is the target's world scale divided by the parent's scale. With
                    // a target scale of 4 and a parent scale of 2, the local scale becomes 2.
                    transform.localScale = target.lossyScale.Div(transform.lossyScale.Div(transform.localScale));
                }
            }
        }
    }

    public Vector3 offset;
    public bool duplicateRotation = true;
    public bool duplicateScale = true;
}
