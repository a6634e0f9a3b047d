/*
 * Syncs effect objects and the parent Hero's items to the playback of a legacy Animation clip,
 * measuring clip time in frames at 30 per second. OnEnable hides and resets every effect and arms
 * playback. Update then, each frame, activates each effect once its frame is reached, hides sprite
 * animations after their Animator state's length, and switches the Hero's items between two frame
 * thresholds. When the clip nears its end or stops playing, StopPlaying resets the effects,
 * deactivates this GameObject and idles the items if they were active.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class EffectItem 
{
    public EffectType effectType;
    public enum EffectType
    {
        ParticleSystem,
        SpriteAnimation
    }

    public GameObject effect;
    public bool hasPlayed;
    
    /// <summary>
    /// Frames (clip time times 30) at which the effect fires; hasPlayed is one flag per item, so
    /// only the first frame reached restarts the effect during a play.
    /// </summary>
    public List<float> startPlayingAt = new List<float>();
}

public class ComboEffect : MonoBehaviour
{
    private string _animName = string.Empty;

    public Animation CharacterAnimator;

    public AnimationClip ComboAnimation;

    public List<EffectItem> Effects = new List<EffectItem>();

    public bool hasWeapon;

    private bool weaponsAreActive;

    /// <summary>
    /// x is the frame at which items activate and y the frame at which they idle; once the clip is
    /// past y, both checks pass every frame, so ActivateItems then IdleItems are called each frame
    /// and weaponsAreActive ends false.
    /// </summary>
    public Vector2 toggleWeaponTimes;

    bool playingEffects;

    void Update()
    {
        if (playingEffects)
        {
            if (CharacterAnimator.IsPlaying(ComboAnimation.name))
            {
                if (Effects.Count > 0)
                {
                    for (int i = 0; i < Effects.Count; i++)
                    {
                        if (Effects[i].effect != null)
                        {
                            for (int t = 0; t < Effects[i].startPlayingAt.Count; t++)
                            {
                                // At 0.5 seconds the frame is 15, so an entry of 12 fires while
                                // one of 20 waits.
                                if (CharacterAnimator[ComboAnimation.name].time * 30 >= Effects[i].startPlayingAt[t])
                                {
                                    if (!Effects[i].hasPlayed)
                                    {
                                        // Turning the object off and then on restarts a particle
                                        // system or animator that is already active.
                                        Effects[i].effect.SetActive(false);
                                        Effects[i].effect.SetActive(true);
                                        Effects[i].hasPlayed = true;
                                    }

                                    if (Effects[i].effectType == EffectItem.EffectType.SpriteAnimation)
                                    {
                                        // The sprite effect is hidden once the clip passes its
                                        // start frame plus the state length in frames; with start
                                        // 10 and a 0.4 second state (12 frames), it hides after
                                        // frame 22.
                                        if (CharacterAnimator[ComboAnimation.name].time * 30 > Effects[i].startPlayingAt[t] + (Effects[i].effect.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length * 30))
                                        {
                                            Effects[i].effect.SetActive(false);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            Debug.Log(Effects[i].effect);
                        }
                    }
                }

                if (hasWeapon)
                {
                    if (toggleWeaponTimes.x <= CharacterAnimator[ComboAnimation.name].time * 30)
                    {
                        weaponsAreActive = true;
                        CharacterAnimator.GetComponentInParent<Hero>().ActivateItems();
                    }

                    if (toggleWeaponTimes.y <= CharacterAnimator[ComboAnimation.name].time * 30)
                    {
                        weaponsAreActive = false;
                        CharacterAnimator.GetComponentInParent<Hero>().IdleItems();
                    }
                }
            }
        }

        // Stopping at 98 percent ends the effects just before the clip's last frame.
        if (CharacterAnimator[ComboAnimation.name].normalizedTime >= 0.98f)
        {
            StopPlaying();
        }

        if (weaponsAreActive && !CharacterAnimator.IsPlaying(ComboAnimation.name))
        {
            StopPlaying();
        }

        if (!CharacterAnimator.IsPlaying(ComboAnimation.name))
        {
            StopPlaying();
        }
    }

    void OnEnable()
    {
        playingEffects = false;
        for (int i = 0; i < this.Effects.Count; i++)
        {
            if (Effects[i].effect != null)
            {
                Effects[i].effect.SetActive(false);
            }
            Effects[i].hasPlayed = false;
        }
        // Playback is armed only after every effect has been hidden and reset.
        playingEffects = true;
        _animName = ComboAnimation.name;

    }

    void OnDisable()
    {
        playingEffects = false;
        for (int i = 0; i < this.Effects.Count; i++)
        {
            if (Effects[i].effect != null)
            {
                Effects[i].effect.SetActive(false);
            }
            Effects[i].hasPlayed = false;
        }
    }

    void StopPlaying()
    {
        playingEffects = false;

        for (int i = 0; i < this.Effects.Count; i++)
        {
            if (Effects[i].effect != null)
            {
                Effects[i].effect.SetActive(false);
            }
            Effects[i].hasPlayed = false;
        }

        // Deactivating runs OnDisable, which repeats the reset, and stops further Update calls;
        // the item idling below still runs.
        gameObject.SetActive(false);
        if (weaponsAreActive)
        {
            weaponsAreActive = false;
            CharacterAnimator.GetComponentInParent<Hero>().IdleItems();
        }
    }
}
