/*
 * Drives a full-screen image's material so it leaves out a target UI rect, and lets clicks through
 * inside that rect. Each frame UpdateMaterial writes the target's screen rect, divided by screen
 * size, into the material, as a box under _IgnoreUV or, when useBlock is false, as a circle under
 * _IgnoreUVCircle with the screen aspect ratio. Tutorial aims it through SetTarget and places its
 * hand using GetScreenPos.
 */
using UnityEngine;
using UnityEngine.UI;
using FenleLio.Utilities;
using FenleLio.UI;

public class TutorialRectToShaderSetter : MonoBehaviour, ICanvasRaycastFilter {
    public RectTransform target;
    public Image image;
    private Material tempMaterial;
    public bool useBlock = true;

    // Use this for initialization
    void Start () {
        this.UpdateMaterial();
    }
	
	// Update is called once per frame
	void Update () {
        this.UpdateMaterial();
    }

    [ContextMenu("Update Material")]
    public void UpdateMaterial() {
        if (this.image != null && this.image.material != null) {
            // In play mode the material is copied once so the shared asset stays unchanged; in the
            // editor, via the context menu, the material is used as it is.
            if (this.tempMaterial == null) {
                if (Application.isPlaying) {
                    this.tempMaterial = Instantiate(this.image.material);
                }
                else {
                    this.tempMaterial = this.image.material;
                }
            }
            if (this.target != null) {
                Vector4 dimensions = this.target.GetScreenPos(true);

                if (this.useBlock) {
                    this.tempMaterial.SetVector("_IgnoreUV", dimensions);
                }
                else {
                    Vector2 center = dimensions.GetVector2Center();
                    // The radius is the distance from the centre to the min corner. Example: box
                    // (0.2, 0.2, 0.4, 0.6) has centre (0.3, 0.4) and radius about 0.224; w is set
                    // to -1.
                    Vector4 circleDimensions = new Vector4(center.x, center.y, (dimensions.GetVector2Center() - dimensions.GetVector2XY()).magnitude, -1);
                    this.tempMaterial.SetVector("_IgnoreUVCircle", circleDimensions);
                    this.tempMaterial.SetFloat("aspectRatio", (float)Screen.height / Screen.width);
                }

                Image i = this.target.GetComponent<Image>();
                if (i == null) {
                    UI_Button b = this.target.GetComponent<UI_Button>();
                    if (b != null) {
                        i = b.targetGraphic as Image;
                    }
                }
            }
            else {
                // With no target the main texture is cleared.
                this.tempMaterial.SetTexture("_MainTex", null);
            }
            this.image.material = this.tempMaterial;
        }
    }
    private void OnDrawGizmos() {
        if (this.target == null) {
            return;
        }
        Vector3[] worldCorners = new Vector3[4];
        this.target.GetWorldCorners(worldCorners);
        for (int i = 0; i < worldCorners.Length; i++) {
            // Index 3 wraps to 0, so the four lines close the rectangle.
            Gizmos.DrawLine(worldCorners[i], worldCorners[i + 1 >= worldCorners.Length ? 0 : i + 1]);
        }
    }

    /// <summary>
    /// When the component is added in the editor, it picks up the Image on the same object.
    /// </summary>
    private void Reset() {
        this.image = this.GetComponent<Image>();
    }

    public void SetTarget(RectTransform newTarget) {
        this.target = newTarget;
        this.UpdateMaterial();
    }

    /// <summary>
    /// Both helpers return zero when there is no target.
    /// </summary>
    public Vector2 GetCenter() {
        return this.target != null ? this.target.GetScreenPos().GetVector2Center() : Vector2.zero;
    }

    public Vector4 GetScreenPos(bool devideByScreen = false) {
        return this.target != null ? this.target.GetScreenPos(devideByScreen) : Vector4.zero;
    }

    /// <summary>
    /// Raycasts are blocked everywhere without a target; otherwise only outside the box. The click
    /// is divided by the canvas pixel size to match the 0-1 box: on a 1000x500 canvas, (300, 200)
    /// becomes (0.3, 0.4), inside box (0.2, 0.2, 0.4, 0.6), so it passes through.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) {
        if (this.target == null) {
            return true;
        }
        Canvas canvas = this.target.GetComponentInParent<Canvas>();
        Vector4 dimensions = this.target.GetScreenPos(true);
        return !Intersection.PointInsideBox(new Intersection.Box(new Vector2(dimensions.x, dimensions.y), new Vector2(dimensions.z - dimensions.x, dimensions.w - dimensions.y)), screenPoint.Div(new Vector2(canvas.pixelRect.width, canvas.pixelRect.height)));
    }
}
