using UnityEngine;
using TMPro;

/// <summary>
/// Shows the player's experience. A change is shown only after delayToUpdate seconds, so it can wait for an
/// animation that brings it in.
/// </summary>
public class XPShower : MonoBehaviour
{
    public TextMeshProUGUI text;
    public float delayToUpdate = 0f;

    void Update()
    {
        if (delayToUpdate > 0f)
        {
            delayToUpdate -= Time.deltaTime;
            return;
        }
        text.text = GameData.GetInstance().playerData.exp.ToString();
    }
}
