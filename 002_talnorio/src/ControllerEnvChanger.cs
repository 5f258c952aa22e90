/*
 * Applies one battle environment's ambient light, skybox, fog and post-processing to the global
 * render settings, and eases the skybox material's fog toward values chosen by the camera's zoom
 * level. Start runs Setting once. Setting writes RenderSettings and either hands the SleekRender
 * settings to the post-process on the CameraSmoothFollow object or, in low-quality mode, turns fog
 * off and disables that post-process. Easing is switched on only when the skybox shader name
 * contains "ultra". In that case the subscription made in Awake recomputes the skybox fog each
 * time the camera's lerp value changes. OnDestroy turns global fog off again.
 */
using UnityEngine;
using SleekRender;
using talnorio.Battle;
using UniRx;

public class ControllerEnvChanger : MonoBehaviour {


    #region msg
    public class Msg
    {
        public int EnvID;
    }
    #endregion

    [SerializeField]
    SleekRenderSettings sleekRenderSettings;

    [SerializeField]
    Color AmbientColor;
    [SerializeField]
    Material SkyBox;

    [SerializeField]
    bool Fog;
    [SerializeField]
    Color FogColor;
    [SerializeField]
    float FogStartDistance;
    [SerializeField]
    float FogEndDistance;

    /// <summary>
    /// Three sets of skybox fog start, end and intensity, one per camera zoom level.
    /// GetSkyboxTargetFogStartEnd picks the set that is the current target.
    /// </summary>
    [SerializeField]
    float SkyboxFogStart_zoomin;
    [SerializeField]
    float SkyboxFogEnd_zoomin;
    [SerializeField]
    float SkyboxFogIntens_zoomin;

    [SerializeField]
    float SkyboxFogStart_zoomout;
    [SerializeField]
    float SkyboxFogEnd_zoomout;
    [SerializeField]
    float SkyboxFogIntens_zoomout;

    [SerializeField]
    float SkyboxFogStart_normal;
    [SerializeField]
    float SkyboxFogEnd_normal;
    [SerializeField]
    float SkyboxFogIntens_normal;

    /// <summary>
    /// Values currently written to the skybox material. Each refresh moves them part of the way
    /// toward the target set, so they must persist between refreshes.
    /// </summary>
    private float SkyboxFogStart_curr ;
    private float SkyboxFogEnd_curr;
    private float SkyboxFogIntens_curr;

    /// <summary>
    /// Gates the camera-lerp subscription. Only Setting sets it true, and only for "ultra" skybox
    /// shaders.
    /// </summary>
    private bool isLerpSkyBoxFog = false;

    /// <summary>
    /// Looked up by name on every access, and null when there is no direct child named "view".
    /// </summary>
    Transform view
    {
        get
        {
            Transform t = transform.Find("view");
            return t;
        }
    }

    void Awake()
    {
        // Fires in each frame where CameraSmoothFollow's lerp differs from its last value.
        // DistinctUntilChanged drops repeats, and the Where filter drops changes while easing is
        // off.
        ObserveExtensions.ObserveEveryValueChanged(gameObject, _ => CameraSmoothFollow.Instance.lerp)
            .DistinctUntilChanged()
            .Where(_x => true == isLerpSkyBoxFog)
            .Subscribe(_x => {
                ProcSkyboxFogColor();
            }
       ); 
    }

    public void Setting()
    {
        if (view != null)
        {
            view.gameObject.SetActive(true);
        }

        RenderSettings.skybox = SkyBox;
        RenderSettings.ambientLight = AmbientColor;

        // Both quality branches use this component, so the camera object must carry a
        // SleekRenderPostProcess.
        var sleekRenderPostProcess = CameraSmoothFollow.Instance.GetComponent<SleekRenderPostProcess>();
        // In low-quality mode the configured fog and post settings are ignored. Fog goes off and
        // the post-process component is disabled rather than reconfigured.
        if (!Singleton<talnorio.Global.OptionManager>.Instance.IsLowQualityMode)
        {
            RenderSettings.fog = Fog;
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = FogColor;
            RenderSettings.fogStartDistance = FogStartDistance;
            RenderSettings.fogEndDistance = FogEndDistance;
            sleekRenderPostProcess.settings = sleekRenderSettings;
        }
        else
        {
            RenderSettings.fog = false;
            sleekRenderPostProcess.enabled = false;
        }

        // A case-insensitive substring test on the skybox shader name decides whether the skybox
        // gets per-zoom fog. Seeding the current values from the normal set and calling
        // ProcSkyboxFogColor once starts the material there, eased one step toward the current
        // zoom target.
        if(SkyBox.shader.name.ToLower().Contains("ultra"))
        {
            SkyboxFogStart_curr = SkyboxFogStart_normal;
            SkyboxFogEnd_curr = SkyboxFogEnd_normal;
            SkyboxFogIntens_curr = SkyboxFogIntens_normal;

            isLerpSkyBoxFog = true;
            ProcSkyboxFogColor();
        }
        else
        {
            isLerpSkyBoxFog = false;
        }
    }

    // Use this for initialization
    void Start () {
        Setting();
	}

    /// <summary>
    /// Writes the target set for the camera's current zoom level into the three ref arguments. For
    /// a zoom level other than FAR, NEAR or NORMAL they keep the caller's values, which
    /// ProcSkyboxFogColor initialises to zero.
    /// </summary>
    void GetSkyboxTargetFogStartEnd( ref float startHeight , ref float endHeight , ref float intens )
    {
        switch(CameraSmoothFollow.Instance.CURRZOOMLEVEL)
        {
            case CameraSmoothFollow.ZoomLevel.FAR:
                startHeight = SkyboxFogStart_zoomout;
                endHeight = SkyboxFogEnd_zoomout;
                intens = SkyboxFogIntens_zoomout;
                break;
            case CameraSmoothFollow.ZoomLevel.NEAR:
                startHeight =SkyboxFogStart_zoomin;
                endHeight = SkyboxFogEnd_zoomin;
                intens = SkyboxFogIntens_zoomin;
                break;
            case CameraSmoothFollow.ZoomLevel.NORMAL:
                startHeight =SkyboxFogStart_normal;
                endHeight = SkyboxFogEnd_normal;
                intens = SkyboxFogIntens_normal;
                break;
        }
    }

    void ProcSkyboxFogColor()
    {
        if (CameraSmoothFollow.Instance != null)
        {
            float startHeight=0;
            float endHeight=0;
            float intens=0;
            GetSkyboxTargetFogStartEnd(ref startHeight,ref endHeight,ref intens);
            // Each call moves the current value by a fraction lerp of the remaining distance. With
            // current 10, target 30 and lerp 0.25 the result is 15, and the next call from 15
            // gives 18.75. With lerp 1 it snaps to the target.
            SkyboxFogStart_curr = Mathf.Lerp(SkyboxFogStart_curr, startHeight, CameraSmoothFollow.Instance.lerp);
            SkyboxFogEnd_curr = Mathf.Lerp(SkyboxFogEnd_curr , endHeight , CameraSmoothFollow.Instance.lerp);
            SkyboxFogIntens_curr = Mathf.Lerp(SkyboxFogIntens_curr , intens , CameraSmoothFollow.Instance.lerp);

            // Writes to the SkyBox material itself, the same one assigned to
            // RenderSettings.skybox, not to a copy.
            SkyBox.SetFloat("_FogStart" , SkyboxFogStart_curr );
            SkyBox.SetFloat("_FogEnd" ,SkyboxFogEnd_curr );
            SkyBox.SetFloat("_FogIntens" , SkyboxFogIntens_curr );

        }
     }

    /// <summary>
    /// Only fog is reset here; the skybox, ambient light and post-process state set by Setting
    /// remain.
    /// </summary>
    void OnDestroy()
    {
        RenderSettings.fog = false;
    }
  
}
