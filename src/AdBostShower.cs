/*
 * Each frame, clears the player's ad boost once its end time has passed. It then shows a localized
 * boost label when no boost is active, or the time left until the boost ends.
 */
using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;

public class AdBostShower : MonoBehaviour {

    public TextMeshProUGUI text;
    
    void Start() {
        
    }

    void Reset() {
        this.text = this.GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update() {
        // Expiry is checked first, so a boost that ends this frame shows the label instead of a
        // countdown past its end time.
        if (GameData.GetInstance().playerData.currentAdBoost > 0 && GameData.GetInstance().playerData.currentAdBoostTime < System.DateTime.Now) {
            GameData.GetInstance().playerData.currentAdBoost = 0;
        }

        if (GameData.GetInstance().playerData.currentAdBoost == 0) {
            this.text.text = Localizer.GetString("Game_Main_Boost", FenleLio.TextLocalization.TextType.SwipeFighters);
        } else {
            this.text.text = GameData.GetInstance().playerData.currentAdBoostTime.Subtract(System.DateTime.Now).GetXhXminText(false);
        }
    }
}
