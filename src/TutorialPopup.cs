/*
 * Holds a popup's background, header, description and explanation image; OnClose runs the onClose
 * action of the stored tutorial info when both the info and the action are set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour {

    public Image background;
    public Text header;
    public Text description;
    public Image explenationImg;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnClose() {
        if (this.currentInfo != null) {
            if (this.currentInfo.onClose != null) {
                this.currentInfo.onClose();
            }
        }
    }
    private Tutorial.TutorialInfo currentInfo;
    public void ShowTutorial(Tutorial.TutorialInfo info) {
    }
}
