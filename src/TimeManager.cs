/*
 * Keeps a game clock and one-shot delayed callbacks on a single instance, which GetInstance
 * creates on first call and keeps across scene loads. Each frame the clock advances by unscaled
 * delta time times timeSpeed, capped at spikeCap. Reading timeSinceLevelStarted first runs that
 * frame's update if Unity has not run it yet, so the value is never a frame behind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager : MonoBehaviour {
    private static TimeManager ourInstance;
    public static float timeSpeed = 1;
    private static float _timeSinceLevelStarted;
    public static int lastFrameUpdate;
    private static float _deltaTime;

    /// <summary>
    /// Caps one frame's clock step: at timeSpeed 1, a 2-second hitch adds only 0.5 to the clock.
    /// </summary>
    public static float spikeCap = .5f;

    [Serializable]
    public class Timer {
        public float delay;
        public Action callback;
        public UnityEngine.Object owner;
    }

    private List<Timer> timers = new List<Timer>();

    public static TimeManager GetInstance() {
        if (ourInstance == null) {
            GameObject newObj = new GameObject("TimeManager");
            DontDestroyOnLoad(newObj);
            ourInstance = newObj.AddComponent<TimeManager>();
        }
        return ourInstance;
    }

    public static float timeSinceLevelStarted {
        get {
            if(lastFrameUpdate != Time.frameCount) {
                GetInstance().Update();
            }
            return _timeSinceLevelStarted;
        }
    }

    public static float deltaTime {
        get {
            return _deltaTime;
        }
    }

    private void Update() {
        // The frame guard stops the clock and the timers advancing twice when both the getter and
        // Unity call Update in one frame.
        if(lastFrameUpdate != Time.frameCount) {
            lastFrameUpdate = Time.frameCount;
            // Example: unscaledDeltaTime 0.02 at timeSpeed 2 gives 0.04; at timeSpeed 50 it would
            // be 1.0, cut to spikeCap.
            _deltaTime = Mathf.Min(Time.unscaledDeltaTime * timeSpeed, spikeCap);
            _timeSinceLevelStarted += deltaTime;
        } else return;

        // Each timer fires once, when its delay reaches zero while its owner is still non-null,
        // and is then removed; i-- keeps the timer that shifts into slot i from being skipped.
        for(int i = 0; i < timers.Count; i++) {
            this.timers[i].delay -= Time.deltaTime;
            if (this.timers[i].delay <= 0 && this.timers[i].owner != null) {
                this.timers[i].callback();
                this.timers.RemoveAt(i--);
                continue;
            }
        }
    }

    /// <summary>
    /// Registers a one-shot callback; delay counts down by Time.deltaTime, so it runs in scaled
    /// seconds, not on the capped clock.
    /// </summary>
    public void CreateTimer(float duration, Action callback, UnityEngine.Object owner) {
        Timer timer = new Timer();
        timer.callback = callback;
        timer.owner = owner;

        timer.delay = duration;

        timers.Add(timer);
    }
}
