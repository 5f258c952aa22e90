// Stand-in for the Unity engine's ParticleSystem: no particle is drawn; play, stop, pause and the main module's values are kept, and a system counts as alive while it emits or its last particles would live.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { this.color = color; colorMin = color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) { color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        /// <summary>A view on the system's main settings, as Unity's module struct is: setting a value sets it on the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool playOnAwake { get { return ps.awakePlay; } set { ps.awakePlay = value; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
            public MinMaxCurve startDelay { get { return ps.startDelay; } set { ps.startDelay = value; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
        }

        float duration = 5f;
        bool loop = true;
        bool awakePlay = true;
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        MinMaxCurve startLifetime = new MinMaxCurve(5f);
        MinMaxCurve startSpeed = new MinMaxCurve(5f);
        MinMaxCurve startSize = new MinMaxCurve(1f);
        MinMaxCurve startDelay = new MinMaxCurve(0f);
        float simulationSpeed = 1f;
        int maxParticles = 1000;

        // Emission runs from playStart; after a stop, particles live on until stopAt + lifetime.
        float playStart = float.NaN, stopAt = float.NaN, pausedAt = float.NaN, pausedFor;
        bool autoPlayChecked;

        public MainModule main { get { return new MainModule(this); } }
        [Obsolete("use main.playOnAwake")] public bool playOnAwake { get { return main.playOnAwake; } set { var m = main; m.playOnAwake = value; } }

        void AutoPlay()
        {
            // Counts as started when it is first looked at while active (no frame hook reaches a plain component).
            if (autoPlayChecked || gameObject == null || !gameObject.activeInHierarchy) return;
            autoPlayChecked = true;
            if (awakePlay && float.IsNaN(playStart)) playStart = Time.time;
        }

        internal override void CopyFrom(Component source, System.Collections.Generic.Dictionary<Object, Object> map)
        {
            base.CopyFrom(source, map);
            playStart = stopAt = pausedAt = float.NaN;
            pausedFor = 0f;
            autoPlayChecked = false;
        }

        float Elapsed { get { return ((float.IsNaN(pausedAt) ? Time.time : pausedAt) - playStart - pausedFor) * simulationSpeed; } }
        bool Emitting { get { AutoPlay(); return !float.IsNaN(playStart) && float.IsNaN(stopAt) && (loop || Elapsed < startDelay.constant + duration); } }
        bool AliveSelf
        {
            get
            {
                AutoPlay();
                if (float.IsNaN(playStart)) return false;
                if (!float.IsNaN(stopAt)) return (Time.time - stopAt) * simulationSpeed < startLifetime.constantMax;
                return loop || Elapsed < startDelay.constant + duration + startLifetime.constantMax;
            }
        }

        public float time { get { return float.IsNaN(playStart) ? 0f : (loop ? Mathf.Repeat(Elapsed, duration) : Mathf.Min(Elapsed, duration)); } set { playStart = Time.time - value / Mathf.Max(simulationSpeed, 1e-5f); } }
        public bool isPlaying { get { return Emitting && float.IsNaN(pausedAt); } }
        public bool isPaused { get { AutoPlay(); return !float.IsNaN(pausedAt); } }
        public bool isStopped { get { return !AliveSelf; } }
        public bool isEmitting { get { return Emitting; } }
        /// <summary>
        /// This is always 0 here, since no particle exists; Unity gives the number of live
        /// particles.
        /// </summary>
        public int particleCount { get { return 0; } }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var p in Family(withChildren))
            {
                p.autoPlayChecked = true;
                if (!float.IsNaN(p.pausedAt)) { p.pausedFor += Time.time - p.pausedAt; p.pausedAt = float.NaN; continue; }
                if (p.Emitting) continue;
                p.playStart = Time.time; p.stopAt = float.NaN; p.pausedFor = 0f;
            }
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
        {
            foreach (var p in Family(withChildren))
            {
                p.autoPlayChecked = true;
                if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) { p.playStart = float.NaN; p.stopAt = float.NaN; }
                else if (!float.IsNaN(p.playStart) && float.IsNaN(p.stopAt)) p.stopAt = Time.time;
                p.pausedAt = float.NaN;
            }
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) { p.AutoPlay(); if (!float.IsNaN(p.playStart) && float.IsNaN(p.pausedAt)) p.pausedAt = Time.time; } }
        public void Clear() { Clear(true); }
        /// <summary>
        /// This does nothing in the stub, since no particles are kept. Emission state is left as it
        /// is, as in Unity.
        /// </summary>
        public void Clear(bool withChildren) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Family(withChildren).Any(p => p.AliveSelf); }
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var p in Family(withChildren))
            {
                p.autoPlayChecked = true;
                if (restart || float.IsNaN(p.playStart)) { p.playStart = Time.time; p.stopAt = float.NaN; p.pausedFor = 0f; }
                p.playStart -= t / Mathf.Max(p.simulationSpeed, 1e-5f);
                p.pausedAt = Time.time;
            }
        }
        /// <summary>
        /// This does nothing: no particles are made and no state changes. In Unity, count particles
        /// are emitted at once.
        /// </summary>
        public void Emit(int count) { }
    }

    public class ParticleSystemRenderer : Renderer { }
}
