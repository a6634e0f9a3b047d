using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animation component behind Player._animation. It sits beside the hero rig's legacy Animation, makes sure
/// every clip the fight plays is on it, and cross-fades between them. The rig's "Root_jnt" is below this
/// transform.
/// </summary>
public class FighterAnimation : MonoBehaviour
{
    public Animation anim;

    /// <summary>
    /// Clips the rig does not carry yet are added from the given list under their own names, so that a move always
    /// has a state (InGameManager reads anim["Special02_Combo"].time during the tutorial).
    /// </summary>
    public void Setup(Animation aAnimation, List<AnimationClip> aClips)
    {
        anim = aAnimation;
        for (int i = 0; i < aClips.Count; i++)
        {
            if (aClips[i] != null && anim[aClips[i].name] == null)
            {
                anim.AddClip(aClips[i], aClips[i].name);
            }
        }
    }

    /// <summary>
    /// A move without a clip is skipped, so a missing clip never stops the fight.
    /// </summary>
    public void CrossFade(string aClip)
    {
        if (anim != null && anim[aClip] != null)
        {
            anim.CrossFade(aClip);
        }
    }
}
