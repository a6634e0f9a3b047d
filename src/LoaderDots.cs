/*
 * Shows a localized connecting message whose trailing dots cycle from one to three every half
 * second. While the connection has failed, it shows a reconnecting message with a one-decimal
 * countdown instead.
 */
using TMPro;
using FenleLio.TextLocalization;
using UnityEngine;

public class LoaderDots : MonoBehaviour {
    private TextMeshProUGUI connectingText;
    private float updateTextIn;
    private int updateTextId;

    void Awake() {
        var text = Localizer.GetString("Splash_Connecting", TextType.SwipeFighters);
        this.connectingText = this.GetComponent<TextMeshProUGUI>();
        connectingText.text = "<b>" + text + "...</b>";
    }

    void Update() {
        if (PlayFabHandler.didFailToConnect) {
            connectingText.text = "<b>" + Localizer.GetString("Splash_Reconnecting", TextType.SwipeFighters, PlayFabHandler.reconnectTime.ToString("0.0")) + " </b>";
            return;   
        }

        // The timer starts at zero, so the first frame refreshes the text at once. Unused dots are
        // drawn fully transparent, so the text keeps the width of three dots and does not shift.
        this.updateTextIn -= Time.deltaTime;
        if (this.updateTextIn < 0) {
            var text = Localizer.GetString("Splash_Connecting", TextType.SwipeFighters);
            if (this.updateTextId == 0) {
                this.connectingText.text = "<b>" + text + ".</b>" + "..".AddColor(new Color(0, 0, 0, 0)).ToBoldString();//text + 2 dots..
            }
            if (this.updateTextId == 1) {
                this.connectingText.text = "<b>" + text + "..</b>" + ".".AddColor(new Color(0, 0, 0, 0)).ToBoldString(); //text + 1 dots.
            }
            if (this.updateTextId == 2) {
                this.connectingText.text = "<b>" + text + "...</b>";
                this.updateTextId = -1;//text + 3 dots...
            }
            this.updateTextId++;
            this.updateTextIn = 0.5f;
        }
    }
}
