/*
 * Resizes a canvas so that it covers its world camera's view at the canvas's distance from that
 * camera. FitUI runs once on Start and from the context menu.
 */
using UnityEngine;

public class FitUIToCamera : MonoBehaviour
{

    public Canvas uiToFit;

    // Use this for initialization  
    void Start()
    {
        FitUI();
    }

    // Update is called once per frame  
    void Update()
    {

    }

    [ContextMenu("Fit UI")]
    public void FitUI()
    {
        if (uiToFit == null)
            return;
        RectTransform t = uiToFit.transform as RectTransform;
        if (uiToFit.worldCamera == null)
            return;
        Vector3[] vecs = new Vector3[4];
        // The canvas is moved under the camera on x and z while keeping its height, and that move
        // comes before the distance used for the corners is measured.
        uiToFit.transform.position = new Vector3(uiToFit.worldCamera.transform.position.x, uiToFit.transform.position.y, uiToFit.worldCamera.transform.position.z);
        uiToFit.worldCamera.GetWorldCorners(ref vecs, (uiToFit.transform.position - uiToFit.worldCamera.transform.position).magnitude);
        // Corners 0 and 2 are opposite, so their difference gives the view's extent, which is then
        // turned by the camera's yaw.
        Vector2 sise = (vecs[0] - vecs[2]).GetVector2Y().Abs();
        sise = sise.Rotate(uiToFit.worldCamera.transform.rotation.eulerAngles.y * Mathf.Deg2Rad);
        t.SetSize(sise.Abs());

        // Forcing the update applies the new size straight away instead of waiting for the next
        // canvas rebuild.
        Canvas.ForceUpdateCanvases();

    }

}
