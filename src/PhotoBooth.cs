/*
 * From the editor context menu, seats a copy of each hero in turn with a neutral face and captures
 * the screen under the hero's localized name. It then removes the copy before placing the next
 * one.
 */
using FenleLio.TextLocalization;
using UnityEngine;

public class PhotoBooth : MonoBehaviour {
    public Camera camera;
    public Transform seat;
    public ScreenCapture capture;

    void Start() {
        
    }

    [ContextMenu("Create Photo Set")]
    public void CreatePhotoSet() {
        var heroes = GameData.GetInstance().allHeroes;
        for (int i = 0; i < heroes.Count; i++) {
            GameObject toAdd = Instantiate(heroes[i].gameObject);
            FaceController face = toAdd.GetComponentInChildren<FaceController>();
            if (face != null) {
                face.SetFacialExpression(FacialExpression.FacialExpress.Normal);
            }

            toAdd.transform.SetParent(seat);
            toAdd.transform.ResetVal();

            capture.PrintScreen(Localizer.GetString(heroes[i].name, TextType.SwipeFighters));

            // DestroyImmediate removes the copy at once, so the next hero is photographed alone.
            DestroyImmediate(toAdd);
        }
    }
}
