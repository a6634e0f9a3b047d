using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of the legacy Animation beside it by index (the Animation's clip order) or by name. Animation
/// events calling InvokeDynamic reach OnAnimationInvokeDynamic with their int parameter, and the end of a clip that
/// does not loop raises OnAnimComplete.
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationManager : MonoBehaviour
{
    public Action<int> OnAnimationInvokeDynamic;
    public Action OnAnimComplete;

    private AnimationState current;

    private Animation target { get { return GetComponent<Animation>(); } }

    private List<AnimationState> States()
    {
        List<AnimationState> states = new List<AnimationState>();
        foreach (AnimationState state in target)
        {
            states.Add(state);
        }
        return states;
    }

    /// <summary>
    /// Index of the first clip whose name matches (the flags as in the string Compare extension); -1 if none.
    /// </summary>
    public int GetAnimId(string name, bool caseSensetive, bool matchFull)
    {
        return States().FindIndex((AnimationState state) => state.name.Compare(name, caseSensetive, matchFull));
    }

    public int GetMaxId()
    {
        return target.GetClipCount();
    }

    /// <summary>
    /// Plays the clip from the normalized start time at the given speed and returns the seconds until it ends.
    /// </summary>
    public float PlayAnim(int id, float speed = 1f, float start = 0f, bool loop = false)
    {
        List<AnimationState> states = States();
        if (id < 0 || id >= states.Count)
        {
            Debug.LogWarning("No animation " + id + " on " + name);
            return 0f;
        }
        current = states[id];
        target.Stop();
        target.Play(current.name);
        current.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
        current.speed = speed;
        current.normalizedTime = start;
        return (current.length - current.time) / speed;
    }

    public float PlayAnim(string name, float speed = 1f, float start = 0f)
    {
        return PlayAnim(GetAnimId(name, true, true), speed, start);
    }

    public float Play(string name, float speed = 1f, float start = 0f)
    {
        return PlayAnim(name, speed, start);
    }

    public float PlayLoop(string name)
    {
        return PlayAnim(GetAnimId(name, true, true), 1f, 0f, true);
    }

    public float PlayAnimLoop(string name)
    {
        return PlayLoop(name);
    }

    public bool IsPlaying()
    {
        return target.isPlaying;
    }

    public bool IsPlaying(string name)
    {
        return target.IsPlaying(name);
    }

    public void Stop()
    {
        current = null;
        target.Stop();
    }

    /// <summary>
    /// Shows the clip's pose at the given frame without playing it.
    /// </summary>
    public void SetAnimationFrame(int id, int frame)
    {
        Stop();
        AnimationState state = States()[id];
        state.time = frame / state.clip.frameRate;
        state.enabled = true;
        target.Sample();
        state.enabled = false;
    }

    public void SetAnimationFrame(string name, int frame)
    {
        SetAnimationFrame(GetAnimId(name, true, true), frame);
    }

    /// <summary>
    /// Called by the clips' animation events.
    /// </summary>
    public void InvokeDynamic(int id)
    {
        if (OnAnimationInvokeDynamic != null)
        {
            OnAnimationInvokeDynamic(id);
        }
    }

    void Update()
    {
        if (current != null && !current.enabled)
        {
            current = null;
            if (OnAnimComplete != null)
            {
                OnAnimComplete();
            }
        }
    }
}
