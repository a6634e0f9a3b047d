// Stand-in for UnityEngine animation: legacy Animation/AnimationState/AnimationClip/AnimationEvent and Animator/AnimatorStateInfo.
// No poses are computed; a playing state's time advances with the frames (Engine.OnFrame, scaled deltaTime), so code
// that waits on time/normalizedTime/IsPlaying moves on, and animation events are sent by name as the time passes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    /// <summary>Calls a function by name on the object's live MonoBehaviours with the event's parameter, as Unity does.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public int intParameter;
        public float floatParameter;
        public string stringParameter = "";
        public Object objectReferenceParameter;

        internal void Send(GameObject go)
        {
            if (string.IsNullOrEmpty(functionName) || go == null) return;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                if (!b.isActiveAndEnabled) continue;
                MethodInfo m = null;
                for (Type t = b.GetType(); t != null && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (mi.Name == functionName && mi.GetParameters().Length <= 1) { m = mi; break; }
                    }
                }
                // A behaviour without the method is skipped; when no behaviour has it, this stub
                // sends nothing and reports nothing, while Unity logs an error that the
                // AnimationEvent has no receiver.
                if (m == null) continue;
                ParameterInfo[] ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (pt == typeof(int) || pt.IsEnum) arg = pt.IsEnum ? Enum.ToObject(pt, intParameter) : (object)intParameter;
                    else if (pt == typeof(float)) arg = floatParameter;
                    else if (pt == typeof(string)) arg = stringParameter;
                    else if (pt == typeof(AnimationEvent)) arg = this;
                    else arg = objectReferenceParameter;
                }
                Engine.Call(b, functionName, ps.Length == 1 ? new[] { arg } : new object[0], false);
            }
        }
    }

    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length = 1f;
        [SerializeField] private float m_FrameRate = 30f;
        [SerializeField] private WrapMode m_WrapMode = WrapMode.Default;
        [SerializeField] private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Seconds (a stand-in clip holds its length as data).</summary>
        public float length { get { return m_Length; } set { m_Length = value; } }
        public float frameRate { get { return m_FrameRate; } set { m_FrameRate = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool isLooping { get { return m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; } }

        /// <summary>A copy sorted by time, as in Unity.</summary>
        public AnimationEvent[] events
        {
            get
            {
                var list = new List<AnimationEvent>(m_Events ?? new List<AnimationEvent>());
                list.Sort((a, b) => a.time.CompareTo(b.time));
                return list.ToArray();
            }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        }
    }

    public class AnimationState
    {
        internal readonly Animation owner;
        private float m_Time;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public float length { get { return clip.length; } }

        public float time { get { return m_Time; } set { m_Time = value; } }

        public float normalizedTime
        {
            get { return clip.length > 0f ? m_Time / clip.length : 0f; }
            set { m_Time = value * clip.length; }
        }
    }

    /// <summary>The legacy Animation component. Serialized: m_Animation (default clip), m_Animations, m_WrapMode, m_PlayAutomatically.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private AnimationClip m_Animation;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];
        [SerializeField] private WrapMode m_WrapMode = WrapMode.Default;
        [SerializeField] private bool m_PlayAutomatically = true;

        [NonSerialized] private List<AnimationState> m_States;

        private static readonly List<Animation> s_Live = new List<Animation>();

        private List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    foreach (AnimationClip c in m_Animations ?? new AnimationClip[0])
                    {
                        if (c != null) AddState(c, c.name);
                    }
                    if (m_Animation != null && Find(m_Animation.name) == null) AddState(m_Animation, m_Animation.name);
                }
                return m_States;
            }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        private AnimationState AddState(AnimationClip c, string name)
        {
            var s = new AnimationState(this, c, name);
            if (s.wrapMode == WrapMode.Default) s.wrapMode = m_WrapMode;
            m_States.Add(s);
            return s;
        }

        public AnimationState this[string name]
        {
            get { List<AnimationState> states = States; return Find(name); }
        }

        public IEnumerator GetEnumerator() { return new List<AnimationState>(States).GetEnumerator(); }
        public int GetClipCount() { return States.Count; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            List<AnimationState> states = States;
            AnimationState old = Find(newName);
            if (old != null) states.Remove(old);
            AddState(clip, newName);
        }

        public bool isPlaying
        {
            get { foreach (AnimationState s in States) if (s.enabled) return true; return false; }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return m_Animation != null && Play(m_Animation.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>Stops the others (same layer, or all) and plays the state; one already playing is not rewound.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) StopState(s);
            }
            target.enabled = true;
            target.weight = 1f;
            Track();
            return true;
        }

        /// <summary>Headless: the fade is immediate.</summary>
        public void CrossFade(string animation) { Play(animation); }

        public void Stop()
        {
            foreach (AnimationState s in States) StopState(s);
        }

        private static void StopState(AnimationState s)
        {
            s.enabled = false;
            s.time = 0f;
        }

        /// <summary>Applies the current poses: headless, nothing to apply.</summary>
        public void Sample() { }

        private void OnEnable()
        {
            Track();
            if (m_PlayAutomatically && m_Animation != null) Play();
        }

        private void OnDisable()
        {
            s_Live.Remove(this);
            // Unity stops and rewinds legacy animations when the component is disabled.
            if (m_States != null) Stop();
        }

        private void Track() => Engine.Track(s_Live, this, Tick);

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Animation a in s_Live.ToArray())
            {
                if (a == null) { s_Live.Remove(a); continue; }
                if (a.isActiveAndEnabled) a.Advance(dt);
            }
        }

        /// <summary>Moves every playing state by dt × speed, sends the events passed, and ends Once clips.</summary>
        internal void Advance(float dt)
        {
            if (m_States == null) return;
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled || dt == 0f || s.speed == 0f) continue;
                float len = s.clip.length;
                float from = s.time, to = from + dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? WrapMode.Once : s.wrapMode;
                if (len <= 0f) { if (mode == WrapMode.Once) StopState(s); continue; }
                AnimationEvent[] events = s.clip.events;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    // Events in (from, to], counted across the cycles passed.
                    if (events.Length > 0 && s.speed > 0f)
                    {
                        for (float cycle = Mathf.Floor(from / len) * len; cycle < to; cycle += len)
                        {
                            foreach (AnimationEvent e in events)
                            {
                                float at = cycle + e.time;
                                if (at > from && at <= to) e.Send(gameObject);
                            }
                        }
                    }
                    s.time = to;
                }
                else
                {
                    if (s.speed > 0f)
                    {
                        foreach (AnimationEvent e in events)
                        {
                            if (e.time > from && e.time <= Mathf.Min(to, len)) e.Send(gameObject);
                        }
                    }
                    if (mode == WrapMode.ClampForever) s.time = Mathf.Min(to, len);
                    else if (to >= len || to < 0f) StopState(s);
                    else s.time = to;
                }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];
        public AnimationClip[] animationClips { get { return (AnimationClip[])(m_AnimationClips ?? new AnimationClip[0]).Clone(); } }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal bool looping;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    /// <summary>
    /// Animator without a state machine: the current state is the one last Played (on enable: m_DefaultState, or the
    /// controller's first clip). Its length is the clip of the same name in the controller (1 second if none); its time
    /// grows with the frames, so normalizedTime passes 1 when a non-looping state has played through.
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private string m_DefaultState = "";
        [SerializeField] private float m_Speed = 1f;

        [NonSerialized] private string m_State;
        [NonSerialized] private float m_Time;

        private static readonly List<Animator> s_Live = new List<Animator>();

        private AnimationClip Clip(string state)
        {
            if (m_Controller == null || state == null) return null;
            foreach (AnimationClip c in m_Controller.animationClips) if (c != null && c.name == state) return c;
            return null;
        }

        private string DefaultState()
        {
            if (!string.IsNullOrEmpty(m_DefaultState)) return m_DefaultState;
            AnimationClip[] clips = m_Controller == null ? new AnimationClip[0] : m_Controller.animationClips;
            return clips.Length > 0 && clips[0] != null ? clips[0].name : "";
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }

        /// <summary>
        /// The state switch takes effect at once in this stub, so GetCurrentAnimatorStateInfo
        /// reports the new state straight away; in Unity it still reports the previous state until
        /// the Animator next updates.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_State = stateName;
            AnimationClip c = Clip(stateName);
            m_Time = (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime) * (c != null ? c.length : 1f);
            Track();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_State == null) m_State = DefaultState();
            AnimationClip c = Clip(m_State);
            float len = c != null ? c.length : 1f;
            return new AnimatorStateInfo
            {
                name = m_State,
                looping = c != null && c.isLooping,
                length = len,
                normalizedTime = len > 0f ? m_Time / len : 0f,
            };
        }

        private void OnEnable()
        {
            // Unity restarts the default state when the object becomes active.
            m_State = DefaultState();
            m_Time = 0f;
            Track();
        }

        private void OnDisable()
        {
            s_Live.Remove(this);
        }

        private void Track() => Engine.Track(s_Live, this, Tick);

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Animator a in s_Live.ToArray())
            {
                if (a == null) { s_Live.Remove(a); continue; }
                if (a.isActiveAndEnabled) a.m_Time += dt * a.m_Speed;
            }
        }
    }
}
