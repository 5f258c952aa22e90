/*
 * Registers a grayscale effect with the post-processing stack after its built-in effects. The
 * settings hold a 0–1 blend. The renderer copies that blend into the hidden shader and draws one
 * full-screen pass from source to destination.
 */
using System;
using UnityEngine.Rendering.PostProcessing;

[Serializable]
[PostProcess(typeof(GrayScaleRenderer), PostProcessEvent.AfterStack, "Hidden/talnorio/PostFX/GrayScale")]
public sealed class GrayScale : PostProcessEffectSettings {
    [UnityEngine.Range(0f,1f),UnityEngine.Tooltip("Grayscale effect intensity.")]
    public FloatParameter blend = new FloatParameter { value = 0f };

    public override bool IsEnabledAndSupported(PostProcessRenderContext context) {
        // With blend at 0 the effect is skipped, so no blit happens at all.
        return enabled.value && blend.value > 0f;
    }
}

public sealed class GrayScaleRenderer : PostProcessEffectRenderer<GrayScale>
{
    public override void Render( PostProcessRenderContext context ) {
        var sheet = context.propertySheets.Get( UnityEngine.Shader.Find( "Hidden/talnorio/PostFX/GrayScale" ) );
        // The FloatParameter converts to its float value when passed here.
        sheet.properties.SetFloat( "_Blend", settings.blend );
        context.command.BlitFullscreenTriangle( context.source, context.destination, sheet, 0 );
    }
}
