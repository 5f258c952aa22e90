// Stand-in for Unity's post-processing stack v2 (UnityEngine.Rendering.PostProcessing): effect settings keep their values; volumes and layers keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PostProcessing
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent { BeforeTransparent = 0, BeforeStack = 1, AfterStack = 2 }

    /// <summary>Binds an effect's settings to its renderer and shader (kept; no effect runs here).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;
        public readonly bool allowInSceneView;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer; this.eventType = eventType; this.menuItem = menuItem; this.allowInSceneView = allowInSceneView;
        }
    }

    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    /// <summary>A setting's value; reads as the value itself.</summary>
    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default(T), false) { }
        public ParameterOverride(T value) : this(value, false) { }
        public ParameterOverride(T value, bool overrideState) { this.value = value; this.overrideState = overrideState; }

        public static implicit operator T(ParameterOverride<T> prop) { return prop.value; }
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

    /// <summary>An effect's settings: enabled (true by default) and its own parameters.</summary>
    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = true, overrideState = true };

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context) { return enabled.value; }
    }

    /// <summary>Values handed to a shader (kept by name).</summary>
    public sealed class PostProcessPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public Vector4 GetVector(string name) { object v; return values.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : new Vector4(0, 0, 0, 0); }
    }

    public sealed class PropertySheet
    {
        internal PropertySheet(Shader shader) { this.shader = shader; properties = new PostProcessPropertyBlock(); }
        public readonly Shader shader;
        public PostProcessPropertyBlock properties { get; private set; }
    }

    public sealed class PropertySheetFactory
    {
        readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();
        public PropertySheet Get(Shader shader)
        {
            PropertySheet s;
            if (!sheets.TryGetValue(shader, out s)) sheets[shader] = s = new PropertySheet(shader);
            return s;
        }
    }

    /// <summary>A render target named by the context (nothing is rendered here).</summary>
    public struct PostProcessTarget { public int id; }

    /// <summary>The command list of a frame: blits are accepted and draw nothing.</summary>
    public sealed class PostProcessCommandList
    {
        public void BlitFullscreenTriangle(PostProcessTarget source, PostProcessTarget destination, PropertySheet propertySheet, int pass) { }
    }

    public sealed class PostProcessRenderContext
    {
        public PostProcessCommandList command = new PostProcessCommandList();
        public PostProcessTarget source;
        public PostProcessTarget destination;
        public PropertySheetFactory propertySheets = new PropertySheetFactory();
    }

    public abstract class PostProcessEffectRenderer
    {
        public virtual void Init() { }
        public virtual void Release() { }
        public abstract void Render(PostProcessRenderContext context);
    }

    public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }
    }

    /// <summary>A volume: its blend weight is kept.</summary>
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }

    /// <summary>The camera's post-processing layer: enabled state only.</summary>
    public sealed class PostProcessLayer : MonoBehaviour { }
}
