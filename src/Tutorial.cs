/*
 * Runs tutorial steps: each TutorialInfo, found by id, can enable objects, play a sound and an
 * animation, pause time and aim overlay images and a hand pointer at UI rects. ShowTutorial opens
 * one step at a time and hands it to OnShowPopup listeners; TutorialClosed marks it shown, undoes
 * the pause and sound, and runs the caller's completion callback. Init hides every step's objects
 * once, either shortly after Start or on first use. Each frame UpdateHand keeps the hand on a
 * corner of the current target and places the text follower and tutorial character from fixed
 * layouts picked by the game's tutorial counters.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using FenleLio.Utilities;
using FenleLio.UI;
using TMPro;
using FenleLio.Audio;

/// <summary>
/// Optional animation for a tutorial step, named by animationsId on an AnimationManager.
/// </summary>
[Serializable]
public class TutorialAnimation {
    public AnimationManager anim;
    public string animationsId;
    public bool loopAnim;

    /// <summary>
    /// Does nothing without a manager or with an empty id; otherwise plays the animation looped or
    /// once, as loopAnim says.
    /// </summary>
    public void TriggerAnimation() {
        if (this.anim == null || string.IsNullOrEmpty(this.animationsId)) {
            return;
        }

        if (this.loopAnim) {
            this.anim.PlayAnimLoop(this.animationsId);
        }
        else {
            this.anim.PlayAnim(this.animationsId);
        }
    }
}

public class Tutorial : MonoBehaviour {
    public static bool abTesting => false;
    /// <summary>
    /// Hand pointer and the text box that goes with it; UpdateHand drives both.
    /// </summary>
    public Tutorial.HandInfo hand;
    public GameObject charTutorial;
    public GameObject TutorialBox;

    [Tooltip("This should be a ui image that covers parts of the screen")]
    public Tutorial.ColorFader fadeImageLerper;

    /// <summary>
    /// One tutorial step; hasShown is set by TutorialClosed and makes later ShowTutorial calls skip
    /// the step unless allowMultiShow is passed.
    /// </summary>
    [System.Serializable]
    public class TutorialInfo {
        public string id;
        public Sprite background;
        public string header;
        public string description;
        public string gifLocation;
        public string soundId = string.Empty;
        public float volume;
        /// <summary>
        /// Overlay images that ShowTutorial turns on and aims at their target rects.
        /// </summary>
        public List<TutorialRectShaderInfo> shaderInfos = new List<TutorialRectShaderInfo>();
        public List<GameObject> enableWhenActive = new List<GameObject>();
        public bool hasShown = false;
        /// <summary>
        /// When set, opening the step sets Time.timeScale to 0 and closing it sets it back to 1.
        /// </summary>
        public bool pauseTime;
        public TutorialAnimation anim;
        public Action onClose;
    }
    [System.Serializable]
    public class TutorialRectShaderInfo {
        public TutorialRectToShaderSetter tutorialImg;
        public RectTransform target;
        public bool placeHandInMiddle;
    }
    [System.Serializable]
    public class HandInfo {
        public AnimationManager handAnim;
        public RectTransform textFollower;
        public TextMeshProUGUI textFollowerText;
        public Vector3 forwardDirection;
        public float extraOffset;
        public float extraRotation;
        /// <summary>
        /// Set at runtime by PlaceHand; UpdateHand does nothing while it is null.
        /// </summary>
        [NonSerialized]
        public TutorialRectToShaderSetter currentTarget;
    }
    [Serializable]
    public class ColorFader {
        public Gradient colors;//from, to
        public ColorLerper lerper;
    }
    /// <summary>
    /// Receives the opened TutorialInfo; ShowTutorial records a step as open only when this event
    /// is set.
    /// </summary>
    [SerializeField]
    public UnityEventOpenTutorial OnShowPopup;
    [System.Serializable]
    public class UnityEventOpenTutorial : UnityEngine.Events.UnityEvent<TutorialInfo> {}
    /// <summary>
    /// Single completion slot; it is always cleared before it is run, so a callback that starts
    /// another tutorial can store its own.
    /// </summary>
    Action callback;
    bool hasInited;

    public Vector3 FirstBoxPosition;
    public Vector3 FirstCharPosition;

    public Vector3 SecondBoxPosition;
    public Vector3 SecondCharPosition;


    public Vector3 ThirdBoxPosition;
    public Vector3 ThirdCharPosition;

    /// <summary>
    /// Init is delayed by 0.1 seconds; any ShowTutorial or SetTarget call before then runs it at
    /// once instead.
    /// </summary>
    public void Start() {
        this.Invoke("Init", 0.1f);
    }

    public List<TextMeshProUGUI> availableTextFields = new List<TextMeshProUGUI>();
    public List<TutorialInfo> infos = new List<TutorialInfo>();
    /// <summary>
    /// Empty means no tutorial is open; ShowTutorial refuses to open another while this holds an
    /// id.
    /// </summary>
    string lastOpenedTutorial = string.Empty;
    /// <summary>
    /// Index into infos of the open step; TutorialClosed does not reset it, so after a close it
    /// still names the last step.
    /// </summary>
    int lastOpenedTutorialId = -1;

    /// <summary>
    /// Puts every step into its hidden state: animation object off, each overlay off with its
    /// target cleared, and each enableWhenActive object off; hasInited makes the work run only
    /// once.
    /// </summary>
    private void Init() {
        if (this.hasInited) {
            return;
        }
        this.hasInited = true;
        for(int i = 0; i < this.infos.Count; i++) {
            if (infos[i].anim.anim != null) {
                this.infos[i].anim.anim.gameObject.SetActive(false);
            }
            for (int a = 0; a < this.infos[i].shaderInfos.Count; a++) {
                if(this.infos[i].shaderInfos[a] != null) {
                    this.infos[i].shaderInfos[a].tutorialImg.gameObject.SetActive(false);
                    this.infos[i].shaderInfos[a].tutorialImg.SetTarget(null);
                }
            }

            for (int a = 0; a < this.infos[i].enableWhenActive.Count; a++) {
                this.infos[i].enableWhenActive[a].SetActive(false);
            }
        }
    }

    public void Update() {
        this.UpdateHand();
    }

    /// <summary>
    /// Maps known tutorial ids to analytics step numbers; any other id gives -1.
    /// </summary>
    private int GetTutorialStep(string tutorialId)
    {
        switch (tutorialId)
        {
            case "lightPunch": return 1;
            case "lightKick": return 2;
            case "blockAttack": return 3;
            case "SelectChest": return 4;
            case "StartChest": return 5;
            case "ClickButton": return 6;
        }

        return -1;
    }

    /// <summary>
    /// Opens the step whose id matches; if the id is missing, or the step was shown and
    /// allowMultiShow is false, completedCallback runs at once instead.
    /// </summary>
    public void ShowTutorial(string tutorialId, Action completedCallback = null, bool allowMultiShow = false) {

        Debug.LogError("SHOW TUTORIAL " + tutorialId);
        GameAnalyticsManager.TutorialStep(GetTutorialStep(tutorialId));
        GetTutorialStep(tutorialId);
        Debug.Log("Show tutorial: " + GetTutorialStep(tutorialId));
        if (!this.hasInited) {
            this.Init();
        }

        // While a step is open the request is dropped, and completedCallback is neither stored nor
        // run.
        if(lastOpenedTutorial != string.Empty) {
            return;
        }

        this.callback = completedCallback;
        this.gameObject.SetActive(true);
        // Text fields are cleared so the new step starts without the previous step's text.
        for (int i = 0; i < this.availableTextFields.Count; i++) {
            this.availableTextFields[i].text = string.Empty;
        }

        for (int i = 0; i < this.infos.Count; i++) {
            if (this.infos[i].id == tutorialId) {
                

                // A step already shown is not opened again; like a missing step, it runs the callback
                // at once so the caller is not blocked.
                if (!this.infos[i].hasShown || allowMultiShow) {

                    for (int a = 0; a < this.infos[i].enableWhenActive.Count; a++) {
                        this.infos[i].enableWhenActive[a].SetActive(true);
                    }
                    // lastOpenedTutorial and lastOpenedTutorialId are set only here, so without a
                    // listener the step cannot later be closed by TutorialClosed.
                    if (this.OnShowPopup != null) {
                        
                            this.OnShowPopup.Invoke(this.infos[i]);
                            lastOpenedTutorial = this.infos[i].id;
                            lastOpenedTutorialId = i;
            }
                    else
                    {
                        Debug.LogError("No callback has been linked to tutorial, unable to show " + tutorialId);
                    }
                    if (!string.IsNullOrEmpty(this.infos[i].soundId)) {
                        FenleLio.Audio.SoundManager.PlaySingleFire(this.infos[i].soundId, this.infos[i].volume);
                    }

                    // Time.timeScale 0 also freezes TimeManager timers, since they count down by
                    // scaled time; TutorialClosed sets it back to 1.
                    if (this.infos[i].pauseTime) {
                        Time.timeScale = 0;
                    }

                    // Activates the step's animation object, which Init hid, before playing it
                    // looped or once.
                    if (this.infos[i].anim.anim != null) {
                        this.infos[i].anim.anim.gameObject.SetActive(true);

                        if (this.infos[i].anim.loopAnim) {
                            this.infos[i].anim.anim.PlayLoop(this.infos[i].anim.animationsId);
                        }
                        else {
                            this.infos[i].anim.anim.PlayAnim(this.infos[i].anim.animationsId);
                        }
                    }

                    // Each overlay is turned on and aimed at its rect; PlaceHand then shows or
                    // hides the hand, so with several overlays the last one decides.
                    for (int a = 0; a < this.infos[i].shaderInfos.Count; a++) {
                        if (this.infos[i].shaderInfos[a] != null) {
                            this.infos[i].shaderInfos[a].tutorialImg.gameObject.SetActive(true);
                            this.infos[i].shaderInfos[a].tutorialImg.SetTarget(this.infos[i].shaderInfos[a].target);
                            this.PlaceHand(this.infos[i].shaderInfos[a]);

                        }
                    }
                }
                else {
                    Action shownCb = callback;
                    callback = null;
                    if (shownCb != null) {
                        shownCb();
                    }
                }

                return;
            }
        }

        // Unknown id: the open-step state is reset and the callback stored above is taken out and
        // run, so the caller still continues.
        Debug.LogError("No tutorial for " + tutorialId);
        lastOpenedTutorial = string.Empty;
        lastOpenedTutorialId = -1;
        Action cb = callback;
        callback = null;
        if (cb != null) {
            cb();
        }
    }

    /// <summary>
    /// Re-aims every overlay of the step named by lastOpenedTutorialId at a new rect; if that index
    /// is outside infos, nothing happens.
    /// </summary>
    public void SetTarget(int id, RectTransform transform, RectTransform newParent = null) {
        if (!this.hasInited) {
            this.Init();
        }
        if (!lastOpenedTutorialId.IsInBound(0, this.infos.Count - 1)) {
            return;
        }

        for (int a = 0; a < this.infos[lastOpenedTutorialId].shaderInfos.Count; a++) {
            if (this.infos[lastOpenedTutorialId].shaderInfos[a] != null) {
                this.infos[lastOpenedTutorialId].shaderInfos[a].tutorialImg.gameObject.SetActive(true);
                this.infos[lastOpenedTutorialId].shaderInfos[a].tutorialImg.SetTarget(transform);

                // Moving the overlay under newParent as its last child makes it draw above that
                // parent's other children.
                if (newParent != null) {
                    this.infos[lastOpenedTutorialId].shaderInfos[a].tutorialImg.transform.SetParent(newParent);
                    this.infos[lastOpenedTutorialId].shaderInfos[a].tutorialImg.transform.SetAsLastSibling();
                }
                this.PlaceHand(this.infos[lastOpenedTutorialId].shaderInfos[a]);
            }
        }
    }

    /// <summary>
    /// A targetId of -1 writes to the hand's text follower, any other value to that index in
    /// availableTextFields; an index out of range is ignored.
    /// </summary>
    public void SetDescription(string description, int targetId = -1) {
        if (targetId == -1) {
            if (this.hand.textFollowerText != null) {
                // Literal backslash-n sequences in the text become real line breaks.
                this.hand.textFollowerText.text = description.Replace("\\n", "\n");


                // The follower is shown for non-empty text but never hidden here; empty text only
                // clears it.
                if (description.Length > 0) {
                    this.hand.textFollower.gameObject.SetActive(true);
                
            }
            }
        }
        else {
            // TutorialBox is shown for non-empty text and left as it is for empty text.
            if (targetId.IsInBound(0, this.availableTextFields.Count - 1)) {

               
                if (description.Length>0){
                TutorialBox.SetActive(true);
                }
                this.availableTextFields[targetId].text = description;
                
            }
        }
    }

    /// <summary>
    /// Fades the cover image through the colors gradient over fadeDuration and shows or hides the
    /// tutorial character and box together.
    /// </summary>
    public void ToggleFadeImage(bool isEnabled, float fadeDuration) {
        this.fadeImageLerper.lerper.LerpTo(this.fadeImageLerper.colors, fadeDuration, isEnabled);
        if (charTutorial != null)
    {
        charTutorial.SetActive(isEnabled);

    }
          if (TutorialBox != null)
        {
               TutorialBox.SetActive(isEnabled);

         }
  
    }

    /// <summary>
    /// Shows the hand only for an overlay with placeHandInMiddle; it then follows that overlay and
    /// is placed at once rather than on the next Update.
    /// </summary>
    private void PlaceHand(TutorialRectShaderInfo info) {
        if (this.hand.handAnim != null) {
            this.hand.handAnim.gameObject.SetActive(info.placeHandInMiddle);
            if (info.placeHandInMiddle) {
                this.hand.currentTarget = info.tutorialImg;
                this.UpdateHand();
            }
        }
    }

    /// <summary>
    /// Places and turns the hand for the current target and sets the text follower and character
    /// layout; it runs every frame.
    /// </summary>
    public void UpdateHand() {
        if (this.hand.currentTarget != null && this.hand.handAnim != null) {
            RectTransform handTrans = this.hand.handAnim.transform as RectTransform;
            Vector2 anchoredPos = Vector2.zero;
            Canvas canvas = handTrans.GetComponentInParent<Canvas>();
            Vector4 screenPos = this.hand.currentTarget.GetScreenPos();
            // screenPos holds the target's min corner in x,y and max corner in z,w. Example:
            // screen width 1000, x 700, z 800: 700 > 200, so xLerpVal is 0 and the hand goes to
            // the left edge at 700, the side facing the screen centre.
            float xLerpVal = screenPos.x > Screen.width - screenPos.z ? 0 : 1;
            float yLerpVal = screenPos.y > Screen.height - screenPos.w ? 0 : 1;
            Vector2 textFollowerpos = new Vector2(Mathf.Lerp(screenPos.x, screenPos.z, xLerpVal), Mathf.Lerp(screenPos.y, screenPos.w, yLerpVal));
            // The corner is turned into a point local to the hand's parent, using the canvas
            // camera, or none when there is no canvas; on failure anchoredPos stays zero.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(handTrans.transform.parent as RectTransform, textFollowerpos, canvas == null ? null : canvas.worldCamera, out anchoredPos)) {
                Debug.LogError("Something went wrong when getting the local position");
            }

            // Midpoint of the target rect, used to aim the hand outward toward the chosen corner.
            Vector2 midPos = new Vector2(Mathf.Lerp(screenPos.x, screenPos.z, 0.5f), Mathf.Lerp(screenPos.y, screenPos.w, 0.5f));
            float lookDir = (midPos).GetAngle(textFollowerpos);
            Vector3 localEuler = this.hand.handAnim.transform.localRotation.eulerAngles;
            // Both angles are in radians: the midpoint-to-corner angle plus the angle of
            // forwardDirection, converted to degrees, less a fixed 185.
            localEuler.z = (lookDir + EldaniaExtensions.GetAngle(this.hand.forwardDirection.GetVector2Z())) * Mathf.Rad2Deg - 185;
            this.hand.handAnim.transform.localRotation = Quaternion.Euler(localEuler);

            handTrans.anchoredPosition = anchoredPos.GetVector3Z();
            // At the right edge (xLerpVal 1) "clickLeft" plays, at the left edge "clickRight".
            this.hand.handAnim.PlayLoop(xLerpVal > 0.5f ? "clickLeft" : "clickRight");

            if (this.hand.textFollower != null) {
                // Whether the item glow is on decides which set of layouts is used; with no home panel
                // (as when a scene is loading) it counts as off.
                var itemGlowOn = CanvasController.GetPanel<UI_Game_Main>()?.currentBotBar.itemGlow.enabled == true;
                // With the glow on, UI_Game_Hero.tutorialId picks the layout; otherwise
                // UI_Game_Main.tutorialStep does. A value with no branch leaves the last layout in
                // place.
                if (itemGlowOn)
                {



                    Debug.Log("Turial ID:" + UI_Game_Hero.tutorialId);

                    if (UI_Game_Hero.tutorialId == 0)
                    {



                        // Each branch pairs a follower offset with a character placement: x 322
                        // mirrored (scale x -1), or x -241 unmirrored.
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-1000f, -780, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                    if (UI_Game_Hero.tutorialId == 1)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-890, -780, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(-241, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    }


                    if (UI_Game_Hero.tutorialId == 2)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-870, -700, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                    if (UI_Game_Hero.tutorialId == 3)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-890, -780, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(-241, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    }
                }
                else
                {
                    if (UI_Game_Main.tutorialStep == 0)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-1000f, -980, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                    // Steps 1 and 2 share one layout.
                    if (UI_Game_Main.tutorialStep == 1 || UI_Game_Main.tutorialStep == 2)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-890, -1070, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(-241, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    }

                    if (UI_Game_Main.tutorialStep == 3)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-1000f, -980, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }
                    if (UI_Game_Main.tutorialStep == 4)
                    {
                            this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-890, -980, 0f);
                            charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(-241, -748.5f, 0f);
                            charTutorial.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                    }

                    if (UI_Game_Main.tutorialStep == 5)
                    {
                        
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-902.2f, -701.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                    if (UI_Game_Main.tutorialStep == 6)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-1000f, -701.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                    if (UI_Game_Main.tutorialStep == 7)
                    {
                        this.hand.textFollower.GetComponent<Follower>().offset = new Vector3(-1008.1f, -506.8f, 0f);
                        charTutorial.GetComponent<RectTransform>().anchoredPosition = new Vector3(322, -748.5f, 0f);
                        charTutorial.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                    }

                }
            }
        }
    }

    public void TestRotation() {
        Vector2 dir = new Vector2(.5f, .5f);
        float flatAngle = dir.GetAngle(new Vector2(1, 0));
        float angle = 180 - flatAngle * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Does nothing unless a step is open; clears the text fields and hides the box (only if there
    /// are text fields) and the hand.
    /// </summary>
    public void TutorialClosed() {
        if (!string.IsNullOrEmpty(this.lastOpenedTutorial)) {
            for (int i = 0; i < this.availableTextFields.Count; i++) {
                this.availableTextFields[i].text = string.Empty;

                TutorialBox.SetActive(false);
            }

            if (this.hand.handAnim != null) {
                this.hand.handAnim.gameObject.SetActive(false);
            }

            // The closed step's id is saved as the player's last tutorial.
            PlayFabHandler.instance.SetDataFor(PlayFabHandler.UserDataEnum.LAST_TUTORIAL, this.lastOpenedTutorial);
            // Marking the step shown makes later ShowTutorial calls skip it unless allowMultiShow
            // is passed.
            this.infos[lastOpenedTutorialId].hasShown = true;
            if (this.infos[lastOpenedTutorialId].pauseTime) {
                Time.timeScale = 1;
            }
            if (infos[lastOpenedTutorialId].soundId != null) {
                FenleLio.Audio.SoundManager.StopSound(infos[lastOpenedTutorialId].soundId);
            }
            // The callback is taken out and lastOpenedTutorial cleared before it runs, so it can
            // open the next step; ShowTutorial activates this object again.
            Action cb = this.callback;
            this.callback = null;
            this.gameObject.SetActive(false);
            lastOpenedTutorial = string.Empty;
            if (cb != null) {
                cb();
            }
        }
    }

    //Save/Load
    public void Save() {
    }

    public void Load() {
    }
}
