/*
 * Adds a blur effect to the post-processing stack. Init computes eight normalized Gaussian weights
 * once. Render packs them into two Vector4 shader properties with the blend value, then draws the
 * chosen mode's passes. Render reads the weight array, so it relies on Init having run first.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace talnorio.graphic {

    [Serializable]
    public sealed class ModeParameter : ParameterOverride<GaussianMode> {}

    [Serializable]
    [PostProcess(typeof(GaussianBlurRenderer), PostProcessEvent.AfterStack, "Hidden/talnorio/PostFX/GaussianBlur")]
    public sealed class GaussianBlur : PostProcessEffectSettings{
        [Tooltip("Use the \"cheap\" is 1pass expensive is 3pass.")]
        public ModeParameter mode = new ModeParameter { value = GaussianMode.cheap };
        [Range(0f,1f),Tooltip("GaussianBlur effect intensity.")]
        public FloatParameter blend = new FloatParameter { value = 0f };
        public override bool IsEnabledAndSupported(PostProcessRenderContext context) {
            // An effect with blend at 0 is skipped entirely.
            return enabled.value && blend > 0f;
        }
    }

    public sealed class GaussianBlurRenderer : PostProcessEffectRenderer<GaussianBlur>
    {
        /// <summary>
        /// This is the Gaussian sigma, measured in sample steps.
        /// </summary>
        const float DISPERSION = 5f;
        /// <summary>
        /// Render reads indices 0–7 into two Vector4s, so this count must stay 8.
        /// </summary>
        const int SAMPLING_NUM = 8;

        float[] m_gaussWeight;

        public override void Init() {
            m_gaussWeight = new float[SAMPLING_NUM];

            float sum = 0f;
            for (int i = 0; i < SAMPLING_NUM; i++) {
                // Each weight is exp(-i²/(2σ²)). With σ=5, i=0 gives 1 and i=5 gives
                // exp(-0.5)≈0.607.
                m_gaussWeight[i] = Mathf.Exp(-0.5f * (float)(i * i) / (DISPERSION * DISPERSION));
                // Each weight is counted twice, as for taps on both sides. After the division the
                // eight weights sum to 0.5, and doubled they sum to 1.
                sum += 2f * m_gaussWeight[i];
            }

            for (int j = 0; j < SAMPLING_NUM; j++) {
                m_gaussWeight[j] /= sum;
            }
        }

        public override void Render( PostProcessRenderContext context ) {
            var sheet = context.propertySheets.Get( Shader.Find( "Hidden/talnorio/PostFX/GaussianBlur" ) );
            sheet.properties.SetFloat( "_Blend", settings.blend );

            Vector4 v1 = new Vector4(
                m_gaussWeight[0], m_gaussWeight[1],
                m_gaussWeight[2], m_gaussWeight[3]);

            Vector4 v2 = new Vector4(
                m_gaussWeight[4], m_gaussWeight[5],
                m_gaussWeight[6], m_gaussWeight[7]);

            sheet.properties.SetVector( "_GaussParam0", v1 );
            sheet.properties.SetVector( "_GaussParam1", v2 );

            // Mode values other than these two fall through the switch and draw nothing.
            switch ( settings.mode.value ) {
                case GaussianMode.cheap:
                    context.command.BlitFullscreenTriangle( context.source, context.destination, sheet, 0 );
                    break;
                case GaussianMode.expensive:
                    // Shader passes 0, 1 and 2 are drawn in order. Each one reads context.source
                    // and writes context.destination.
                    context.command.BlitFullscreenTriangle( context.source, context.destination, sheet, 0 );
                    context.command.BlitFullscreenTriangle( context.source, context.destination, sheet, 1 );
                    context.command.BlitFullscreenTriangle( context.source, context.destination, sheet, 2 );
                    break;
            }
        }
    }
}
