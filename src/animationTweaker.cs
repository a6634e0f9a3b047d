/*
 * Runs in edit mode as well as play mode, adding the chosen clip to the Animation if needed and
 * posing the object each frame at the normalized point AnimFrame, then reports the matching frame
 * number.
 */
using UnityEngine;

[ExecuteInEditMode]
public class animationTweaker : MonoBehaviour {

    public Animation _Animation;
    public AnimationClip _AnimationClip;

    public int FrameNumber;

    public bool AutomaticallyAddClip = true;

    [Range(0,1)]
    public float AnimFrame = 1;

    void Update () {
	
        if( _Animation == null )
        {
            _Animation = GetComponent<Animation>();
        }

        if( _AnimationClip != null && _Animation != null && _Animation[_AnimationClip.name] == null && AutomaticallyAddClip )
        {
            _Animation.AddClip(_AnimationClip, _AnimationClip.name);
        }

        if( _Animation != null && _AnimationClip != null && _Animation[_AnimationClip.name] != null )
        {
            _Animation[_AnimationClip.name].normalizedTime = AnimFrame;
            _Animation[_AnimationClip.name].enabled = true;
            _Animation[_AnimationClip.name].weight = 1f;
	
            _Animation.Sample();
	
            // Disabled again right after sampling so the clip holds the pose and does not play on
            // by itself.
            _Animation[_AnimationClip.name].enabled = false;

            // Seconds times frame rate, rounded; for example, 0.5 seconds at 30 fps gives frame
            // 15.
            FrameNumber = (int)Mathf.Round(_Animation[_AnimationClip.name].time * _Animation[_AnimationClip.name].clip.frameRate);
        }

    }

}
