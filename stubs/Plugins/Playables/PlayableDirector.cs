// Stand-in for Unity's Playables/Timeline PlayableDirector: play state and time advance on the frame loop; no timeline asset is here, so the length is 0 unless set.
using System;
using UnityEngine;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing, Delayed }
    public enum DirectorWrapMode { Hold, Loop, None }
    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime, Manual }

    /// <summary>A timeline or other playable asset (none are in this build).</summary>
    public class PlayableAsset : ScriptableObject { }

    public class PlayableDirector : Behaviour
    {
        [NonSerialized] PlayState mState = PlayState.Paused;
        [NonSerialized] double mTime;

        public bool playOnAwake = true;
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.None;
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;
        public double initialTime;

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        /// <summary>The timeline played: null, as the timeline assets are not in this build.</summary>
        public PlayableAsset playableAsset { get; set; }

        /// <summary>Length of the timeline in seconds (0: the timeline assets are not in this build).</summary>
        public double duration { get; set; }
        public PlayState state { get { return mState; } }
        public double time { get { return mTime; } set { mTime = value; } }
        public DirectorWrapMode extrapolation { get { return extrapolationMode; } set { extrapolationMode = value; } }

        public PlayableDirector() { EngineLoop.BeforeUpdate += Tick; }

        public void Play()
        {
            mState = PlayState.Playing;
            if (played != null) played(this);
        }
        public void Pause()
        {
            if (mState != PlayState.Playing) return;
            mState = PlayState.Paused;
            if (paused != null) paused(this);
        }
        public void Resume()
        {
            if (mState == PlayState.Playing) return;
            mState = PlayState.Playing;
        }
        public void Stop()
        {
            mState = PlayState.Paused;
            mTime = initialTime;
            if (stopped != null) stopped(this);
        }
        public void Evaluate() { }
        public void RebuildGraph() { }

        void Tick()
        {
            if (destroyedOrGone()) { EngineLoop.BeforeUpdate -= Tick; return; }
            if (mState != PlayState.Playing || !isActiveAndEnabled) return;
            float dt = timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : Time.deltaTime;
            if (timeUpdateMode == DirectorUpdateMode.Manual) return;
            mTime += dt;
            if (mTime < duration) return;
            switch (extrapolationMode)
            {
                case DirectorWrapMode.Loop: mTime = duration > 0 ? mTime % duration : 0; break;
                case DirectorWrapMode.Hold: mTime = duration; break;
                default: Stop(); break;
            }
        }

        bool destroyedOrGone() { return this == null; }
    }
}
