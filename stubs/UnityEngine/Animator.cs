// Stand-in for the Unity engine's Animator and its controller: no pose is animated; the played state, its time and the parameters are kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float normalized, stateLength;
        internal bool looping;
        /// <summary>
        /// All three hashes here are the one hash of the played name, whereas in Unity fullPathHash
        /// is the hash of the layer and state path and differs from shortNameHash.
        /// </summary>
        public int fullPathHash { get { return hash; } }
        public int nameHash { get { return hash; } }
        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return normalized; } }
        public float length { get { return stateLength; } }
        public bool loop { get { return looping; } }
        /// <summary>
        /// Always 1 here; Unity reports the speed of the playing state.
        /// </summary>
        public float speed { get { return 1f; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    /// <summary>Plays no animation: a state played by name runs for the length of the controller's clip of that name (none: it is over at once).</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly Dictionary<int, int> layerState = new Dictionary<int, int>();
        readonly Dictionary<int, float> layerStart = new Dictionary<int, float>();
        readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        /// <summary>
        /// Counts only the layers a state has been played on, at least 1; Unity takes the count
        /// from the controller's layers.
        /// </summary>
        public int layerCount { get { return Math.Max(1, layerState.Count); } }
        public bool isInitialized { get { return true; } }

        public static int StringToHash(string name)
        {
            // A stable hash of the name (Unity's is a CRC32 of it).
            uint crc = 0xffffffff;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        float ClipLength(int hash)
        {
            string name;
            if (runtimeAnimatorController == null || !hashNames.TryGetValue(hash, out name)) return 0f;
            var clip = runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == name);
            return clip != null ? clip.length : 0f;
        }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { hashNames[StringToHash(stateName)] = stateName; Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // A layer of -1 always means layer 0 here, while Unity looks for the first layer that
            // has a state of this name.
            int l = Math.Max(0, layer);
            layerState[l] = stateNameHash;
            float len = ClipLength(stateNameHash);
            float start = Time.time - (float.IsNaN(normalizedTime) || float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * len / Math.Max(Math.Abs(speed), 1e-5f));
            layerStart[l] = start;
            ScheduleEvents(stateNameHash, l, start);
        }

        // The clip's events are sent to this object at their times while the state still plays, as Unity sends them.
        void ScheduleEvents(int hash, int layer, float start)
        {
            string name;
            if (runtimeAnimatorController == null || !hashNames.TryGetValue(hash, out name) || speed <= 0f) return;
            var clip = runtimeAnimatorController.animationClips.FirstOrDefault(c => c != null && c.name == name);
            if (clip == null) return;
            foreach (var e in clip.events)
            {
                float at = start + e.time / speed - Time.time;
                if (at < 0f) continue;
                var ev = e;
                EngineLoop.After(at, () =>
                {
                    int now; float since;
                    if (!this || !layerState.TryGetValue(layer, out now) || now != hash || !layerStart.TryGetValue(layer, out since) || since != start) return;
                    ev.SendTo(gameObject);
                });
            }
        }
        public void PlayInFixedTime(string stateName) { Play(stateName); }
        /// <summary>
        /// The state switches at once with no blend, so IsInTransition is always false and the
        /// transition time is ignored.
        /// </summary>
        public void CrossFade(string stateName, float transition) { Play(stateName); }
        public void CrossFade(string stateName, float transition, int layer) { Play(stateName, layer); }
        public void CrossFadeInFixedTime(string stateName, float transition) { Play(stateName); }
        public void Rebind() { layerState.Clear(); layerStart.Clear(); }
        /// <summary>
        /// Does nothing here; Unity advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            // With nothing played yet, this gives an empty state at normalized time 1, while Unity
            // reports the controller's default state.
            if (!layerState.TryGetValue(layerIndex, out hash)) return new AnimatorStateInfo { normalized = 1f };
            float len = ClipLength(hash);
            float elapsed = (Time.time - layerStart[layerIndex]) * speed;
            return new AnimatorStateInfo { hash = hash, stateLength = len, normalized = len > 0 ? elapsed / len : 1f };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        object Param(int id) { object v; return parameters.TryGetValue(id, out v) ? v : null; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { parameters[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { var v = Param(id); return v is bool && (bool)v; }
        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { parameters[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { var v = Param(id); return v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { parameters[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { var v = Param(id); return v is int ? (int)v : 0; }
        /// <summary>
        /// A trigger stays set until ResetTrigger; Unity clears it when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { parameters[id] = true; }
        public void ResetTrigger(string name) { parameters.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { parameters.Remove(id); }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public float time { get; set; }

        internal void SendTo(GameObject go)
        {
            // Only one argument is ever sent, chosen as object, then string, then float, so
            // intParameter is never passed; Unity picks the argument from the receiving method's
            // signature.
            object arg = objectReferenceParameter != null ? objectReferenceParameter : stringParameter != null ? (object)stringParameter : floatParameter;
            go.SendMessage(functionName, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
