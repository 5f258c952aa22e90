/*
 * Registers an underwater effect with the post-processing stack after its built-in effects. Two
 * speed settings, each 0–10, are copied into the shader's _XSpeed and _YSpeed each frame. One
 * full-screen pass of the hidden UnderSea shader is then drawn from source to destination.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(UnderSeaRenderer), PostProcessEvent.AfterStack, "Hidden/talnorio/PostFX/UnderSea")]
public sealed class UnderSea : PostProcessEffectSettings {
    [Range(0f, 10f), UnityEngine.Tooltip("Unser Sea X Speed")]
    public FloatParameter XSpeed = new FloatParameter { value = 0f };
    [Range(0f, 10f), UnityEngine.Tooltip("Unser Sea Y Speed")]
    public FloatParameter YSpeed = new FloatParameter { value = 0f };

    public override bool IsEnabledAndSupported(PostProcessRenderContext context) {
        // There is no intensity gate, so the pass runs whenever the effect is enabled, even with
        // both speeds at zero.
        return enabled.value;
    }
}

public sealed class UnderSeaRenderer : PostProcessEffectRenderer<UnderSea> {
    public override void Render(PostProcessRenderContext context) {
        var sheet = context.propertySheets.Get(UnityEngine.Shader.Find("Hidden/talnorio/PostFX/UnderSea"));

        sheet.properties.SetFloat("_XSpeed", settings.XSpeed);
        sheet.properties.SetFloat("_YSpeed", settings.YSpeed);

        // Only shader pass 0 is used.
        context.command.BlitFullscreenTriangle(context.source, context.destination, sheet, 0);
    }
}
