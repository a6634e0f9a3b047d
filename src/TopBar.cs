/*
 * Keeps a static reference to the most recently enabled instance and plays its show or hide
 * animation.
 */
using UnityEngine;

public class TopBar : MonoBehaviour {
    public static TopBar ourInstance;
    public AnimationManager anim;
    void OnEnable() {
        TopBar.ourInstance = this;
    }

    public void Show() {
        anim.PlayAnim("show");
    }

    public void Hide() {
        anim.PlayAnim("hide");
    }
}
