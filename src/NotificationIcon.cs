/*
 * Shows a small icon with the given text, or hides it, by toggling its game object.
 */
using TMPro;
using UnityEngine;

public class NotificationIcon : MonoBehaviour
{
    public TextMeshProUGUI text;

    public void EnableIcon(string str)
    {
        this.text.SetText(str);
        this.gameObject.SetActive(true);
    }

    public void DisableIcon()
    {
        this.gameObject.SetActive(false);
    }
}
