/*
 * Before the camera renders, clears only its target texture's color to transparent black, keeps
 * depth, then restores the previous render target.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ClearRT : MonoBehaviour
{
    private Camera cam = null;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }
    void OnPreRender()
    {
        RenderTexture prev_rt = RenderTexture.active;
        // With no target texture, the screen becomes the cleared target.
        RenderTexture.active = cam.targetTexture;
        GL.Clear(false, true, Color.clear);
        RenderTexture.active = prev_rt;
    }
}
