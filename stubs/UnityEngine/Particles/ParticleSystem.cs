// Stand-in for UnityEngine.ParticleSystem: a headless emitter. While playing it emits rateOverTime particles per second
// (scaled time) that live startLifetime seconds; a system that does not loop stops emitting after its duration.
// Serialized: m_Duration, m_Looping, m_StartLifetime, m_RateOverTime, m_MaxParticles, m_EmissionEnabled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Unity's Particle also carries position, velocity, size, colour and more; this one holds
        /// only the remaining lifetime.
        /// </summary>
        public struct Particle
        {
            public float remainingLifetime { get; set; }
        }

        /// <summary>Writes through to its system, as Unity's module structs do.</summary>
        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled
            {
                get { return system != null && system.m_EmissionEnabled; }
                set { if (system != null) system.m_EmissionEnabled = value; }
            }
        }

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true;
        [SerializeField] private float m_StartLifetime = 5f;
        [SerializeField] private float m_RateOverTime = 10f;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private bool m_EmissionEnabled = true;

        /// <summary>
        /// Only Play sets this, so a system never starts by itself; Unity plays a system on awake
        /// when its main module's playOnAwake is set, which is the default.
        /// </summary>
        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_Time;
        [NonSerialized] private float m_EmitDebt;
        [NonSerialized] private List<Particle> m_Particles;

        private static readonly List<ParticleSystem> s_Live = new List<ParticleSystem>();

        private List<Particle> Particles { get { return m_Particles ?? (m_Particles = new List<Particle>()); } }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public int particleCount { get { return m_Particles == null ? 0 : m_Particles.Count; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        private List<ParticleSystem> Systems(bool withChildren)
        {
            var list = new List<ParticleSystem>();
            if (withChildren) list.AddRange(GetComponentsInChildren<ParticleSystem>(true));
            else list.Add(this);
            return list;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (!p.m_Playing) { p.m_Time = 0f; p.m_EmitDebt = 0f; }
                p.m_Playing = true;
                p.m_Paused = false;
                p.Track();
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_Playing = false;
                p.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.Particles.Clear();
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.Particles.Clear(); }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.m_Playing || p.particleCount > 0) return true;
            }
            return false;
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count && Particles.Count < m_MaxParticles; i++)
            {
                Particles.Add(new Particle { remainingLifetime = m_StartLifetime });
            }
            Track();
        }

        private void Track() => Engine.Track(s_Live, this, Tick);

        private static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (ParticleSystem p in s_Live.ToArray())
            {
                if (p == null || (!p.m_Playing && p.particleCount == 0)) { s_Live.Remove(p); continue; }
                if (p.m_Paused || !p.gameObject.activeInHierarchy) continue;
                p.Simulate(dt);
            }
        }

        private void Simulate(float dt)
        {
            List<Particle> list = Particles;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Particle q = list[i];
                q.remainingLifetime -= dt;
                if (q.remainingLifetime <= 0f) list.RemoveAt(i); else list[i] = q;
            }
            if (!m_Playing) return;
            m_Time += dt;
            if (m_EmissionEnabled)
            {
                m_EmitDebt += m_RateOverTime * dt;
                int n = (int)m_EmitDebt;
                m_EmitDebt -= n;
                if (n > 0) Emit(n);
            }
            if (m_Time >= m_Duration)
            {
                if (m_Looping) m_Time %= Math.Max(m_Duration, 0.0001f);
                else m_Playing = false;
            }
        }
    }
}
