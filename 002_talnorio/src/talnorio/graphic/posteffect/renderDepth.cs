/*
 * Works as an image effect: it blits the camera image through a material built from customDepth,
 * or from the Hidden/renderDepth shader when customDepth is unset. It also turns on the camera's
 * depth texture and sets a RenderType replacement shader.
 */
using UnityEngine;

namespace talnorio.graphic.posteffect
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class renderDepth : MonoBehaviour
    {
        public RenderTexture targetTexture;

        private Camera cam;
        private Camera depthCam;

        private GameObject depthCamObj;
        [SerializeField]
        private Shader customDepth;

        public Material _mat;

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void Awake()
        {

        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)

        {
            
            // The material is built on the first frame it is missing and kept after that.
            if (_mat == null)
            {
                if (customDepth == null)
                {
                    customDepth = Shader.Find("Hidden/renderDepth");
                }
                _mat = new Material(customDepth);
            }

            if (_mat != null)
            {
                Graphics.Blit(source, destination, _mat);
            }
            else
            {
                Graphics.Blit(source, destination);
            }

        }

        void OnEnable()
        {
            // doDestroy runs first, so any existing depthCamObj is gone before the camera is set
            // up again.
            doDestroy();
            Reset();
        }


        void OnDestroy()
        {

            doDestroy();
        }

        void Reset()
        {
            cam = GetComponent<Camera>();
            // The OR keeps any depth-texture flags the camera already had.
            cam.depthTextureMode = cam.depthTextureMode | DepthTextureMode.Depth;
            // This uses the serialized customDepth, because the Shader.Find fallback happens only
            // in OnRenderImage.
            cam.SetReplacementShader(customDepth, "RenderType");

        }

        void OnDisable()
        {
            doDestroy();
        }

        void doDestroy()
        {
            if (depthCamObj != null)
            {
                DestroyImmediate(depthCamObj);
                depthCamObj = null;
            }
        }
    }

}
