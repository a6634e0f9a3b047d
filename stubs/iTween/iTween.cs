// Stand-in for iTween: ShakePosition, a shake that fades out over the given time and then puts the object back.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 origin;
    Vector3 amount;
    float duration;
    float elapsed;

    /// <summary>
    /// Unity's iTween adds a new tween component on each call, while this stub reuses one component
    /// and restarts it.
    /// </summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        iTween shake = target.GetComponent<iTween>();
        if (shake == null)
        {
            shake = target.AddComponent<iTween>();
        }
        if (!shake.enabled || shake.duration <= 0f)
        {
            shake.origin = target.transform.localPosition;
        }
        shake.amount = amount;
        shake.duration = time;
        shake.elapsed = 0f;
        shake.enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed >= duration)
        {
            transform.localPosition = origin;
            enabled = false;
            return;
        }
        float fade = 1f - elapsed / duration;
        transform.localPosition = origin + new Vector3(
            Random.Range(-amount.x, amount.x) * fade,
            Random.Range(-amount.y, amount.y) * fade,
            Random.Range(-amount.z, amount.z) * fade);
    }
}
