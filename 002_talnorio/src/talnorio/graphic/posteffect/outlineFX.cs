/*
 * Draws a glow outline around marked objects as a camera image effect. Before each render,
 * OnPreRender gets a new downsampled half-float texture and aims a hidden child camera at it that
 * sees only the "outLine" layer. It then switches every registered outlineFXComponent to its
 * outline material and layer, renders with a replacement shader, and restores them. OnRenderImage
 * blurs that silhouette through a chain of temporary textures and composites the result over the
 * camera image. OnDisable destroys the camera, both lazily built materials and the texture, and
 * Reset rebuilds them on enable.
 */
using UnityEngine;

namespace talnorio.graphic.posteffect
{
    [RequireComponent(typeof(Camera))]
    public class outlineFX : MonoBehaviour
    {

		// separate camera for rendering the effect into a RenderTexture
		private GameObject _outlineCamObject;
		private Camera _outlineCam;
		/// <summary>
		/// Finds or creates a child named outlineCameraObject and makes sure it has a Camera. The
		/// OUTLINECAM uses inside the object branch re-enter this getter, which now finds the
		/// object, adds the Camera and returns it. The perspective, disabled and forward settings
		/// therefore apply to the new camera, and because it is disabled it renders only when
		/// asked.
		/// </summary>
		private Camera OUTLINECAM
		{
			get
			{
				if(_outlineCam == null)
				{ 
					if(_outlineCamObject == null)
					{
						_outlineCamObject = GameObject.Find("outlineCameraObject");
						if(_outlineCamObject == null)
						{
							_outlineCamObject = new GameObject("outlineCameraObject");
						}

						_outlineCamObject.transform.parent = this.transform;
						_outlineCamObject.transform.localPosition = Vector3.zero;
						_outlineCamObject.transform.localRotation = Quaternion.identity;
						_outlineCamObject.transform.localScale = Vector3.one;

						OUTLINECAM.orthographic = false;
						OUTLINECAM.enabled = false;
						OUTLINECAM.renderingPath = RenderingPath.Forward;

					}

					_outlineCam = _outlineCamObject.GetComponent<Camera>();
					if(_outlineCam == null)
					{
						_outlineCam = _outlineCamObject.AddComponent<Camera>();
					}

				}

				return _outlineCam;
			}
		}

		
        void Awake()
        {
			// This caps the frame rate of the whole application, not only this camera.
			Application.targetFrameRate = 60;

		}

        // Use this for initialization
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
        
        }

		public Color Tint
		{
			get { return outlineTint; }
			set { this.outlineTint = value; }
		}
		
		public int Samples
		{
			get { return this.samples; }
			set { this.samples = value; }
		}
		
		public int BlurIterations
		{
			get { return this.blurIterations; }
			set { this.blurIterations = Mathf.Clamp(value,0,10); }
		}
        
		public float BlurSpread
		{
			get { return this.blurSpread; }
			set { this.blurSpread = value; }
		}

		public float Threshold
		{
			get { return this.threshold; }
			set { this.threshold = value; }
		}

        [SerializeField]
		[Tooltip("recommend: -1")]
		private LayerMask fxLayer = -1;
        [SerializeField]
        [Tooltip("The glows coloration")]
		private Color outlineTint= new Color(1.0f,1.0f, 1.0f, 0.0f);
        [SerializeField]
        [Tooltip("Width of the glow effect")]
        private float blurSpread = 0.25f;
        [SerializeField]
        [Tooltip("Number of used blurs")]
        [Range(1.0f, 11.0f)]
        private int blurIterations = 7;
        [SerializeField]
        [Tooltip("Downsampling steps of the blur")]
        [Range(1.0f, 4.0f)]
        private int samples = 3;
        [SerializeField]
		[Tooltip("Threshold for glow")]
		private float threshold = 1.0f;

		[SerializeField]
		private Shader blurShader;

		[SerializeField]
		private Shader compositeShader;

		[SerializeField]
		private Shader outlineRenderShader;

        private bool isStereo;
        private Material compositeMaterial;
        private Material blurMaterial;
        private RenderTexture outlineTexture;
        
        private controller_layer tmpController_layer;
        /// <summary>
        /// Holds one weight per blur pass index; the 11 entries cover indices 0 to 10, so up to 11
        /// iterations stay in range.
        /// </summary>
        static float[] gaussFilter =  new float[] {0.402f, 0.623f, 0.877f, 1.120f, 1.297f, 1.362f, 1.297f, 1.120f, 0.877f, 0.623f, 0.402f};
        
		private Material BlurMaterial
		{
			get
			{
				// Unity's bool test treats a destroyed material as missing, so after OnDisable
				// destroys it, a new one is built on the next access.
				if(!this.blurMaterial)
				{
					this.blurMaterial = new Material(blurShader);
					this.blurMaterial.hideFlags = HideFlags.HideAndDontSave;
				}
				return this.blurMaterial;
			}
		}

        private Material CompositeMaterial
		{
			get
			{
                if (!this.compositeMaterial)
                {
                    this.compositeMaterial = new Material(this.compositeShader);
                    this.compositeMaterial.hideFlags = HideFlags.HideAndDontSave;
                }
                return this.compositeMaterial;
            }
		}

        
        /// <summary>
        /// Turns the component off when any of the three shaders is unassigned, or when the device
        /// lacks half-float render textures or image effects.
        /// </summary>
        void Main()
		{

			if( outlineRenderShader == null )
			{
				enabled = false;
				return;
			}

			if( compositeShader == null )
			{
				enabled = false;
				return;
			}
                
            if( blurShader == null )
            {
                enabled = false;
                return;
            }

			if (!SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf) || !SystemInfo.supportsImageEffects) {
				enabled = false;
				return;
			}



		}

        void Reset()
        {
			// The texture has to exist before SetupCamera runs, because SetupCamera returns
			// without configuring anything when outlineTexture is null.
			destroyRT ();
			createRT ();
			// In stereo mode, PerformBlur halves the vertical blur shift.
			isStereo = GetComponent<Camera>().stereoEnabled;
            fxLayer = -1;
            SetupShaders();
            SetupCamera();
        }

        void OnEnable()
        {
            Reset();
        }


        
        private void SetupShaders()
        {
            
        } 

        void OnDisable()
        {

			if(compositeMaterial)
            {
                DestroyImmediate(this.compositeMaterial);
            }

            if(blurMaterial)
            {
                DestroyImmediate(blurMaterial);
            }

            if (_outlineCam)
            {
                DestroyImmediate(_outlineCam);
				_outlineCam = null;
            }
			if( _outlineCamObject )
			{
				DestroyImmediate( _outlineCamObject );
				_outlineCamObject = null;
			}
			destroyRT();
        }

        
        void SetupCamera()
        {



			if (outlineTexture == null) {
				return;
			}
			Camera mainCam = GetComponent<Camera>();
			// Copying the main camera brings over its position, projection and field of view. The
			// settings that follow make the copy render first (one depth lower), clear to
			// transparent black, draw only the outLine layer and write into outlineTexture.
			OUTLINECAM.CopyFrom(mainCam);
			OUTLINECAM.depth = mainCam.depth-1;
			OUTLINECAM.clearFlags = CameraClearFlags.SolidColor;
			OUTLINECAM.rect = new Rect(0,0,1,1);
			OUTLINECAM.backgroundColor = new Color(0,0,0,0);
			OUTLINECAM.cullingMask = 1<<LayerMask.NameToLayer("outLine");
			OUTLINECAM.targetTexture = outlineTexture;


			if( OUTLINECAM.actualRenderingPath != RenderingPath.Forward )
			{
				OUTLINECAM.renderingPath = RenderingPath.Forward;
			}

        }

		void createRT() {
			// The size is the camera's pixel size divided by samples using integer division: 1920
			// by 1080 at samples 3 gives 640 by 360.
			this.outlineTexture = RenderTexture.GetTemporary(GetComponent<Camera>().pixelWidth / samples, GetComponent<Camera>().pixelHeight / samples, 0, RenderTextureFormat.ARGBHalf);
		
		}

        void destroyRT()
		{
			if (outlineTexture != null) {

				RenderTexture.ReleaseTemporary (outlineTexture);
				outlineTexture = null;
			}


		}

	void OnPreRender()
	{
			if (gameObject.activeSelf == false || enabled == false)
			{
				return;
		    }



			// The texture is released and taken again every frame, so it follows changes to the
			// camera size and to samples.
			destroyRT ();
			createRT ();
			bool enableblend = RenderTexture.SupportsStencil(outlineTexture);
            
            SetupCamera();



            {

				// Every registered component wears the outline material and layer only for this
				// RenderWithShader call, and gets its own materials and layer back before the main
				// camera renders.
				tmpController_layer = new controller_layer();
				tmpController_layer.convert_outline();
				OUTLINECAM.RenderWithShader(this.outlineRenderShader, "RenderType");
				tmpController_layer.convert_restore();
				tmpController_layer = null;

			}
			


			BlurMaterial.color = new Color(outlineTint.r, outlineTint.g, outlineTint.b, outlineTint.a);
			


		}

        protected virtual void OnRenderImage(RenderTexture source, RenderTexture dest)
        {

			if (gameObject.activeSelf == false || enabled == false)
			{
				return;
			}

            PerformSelectiveOutline(source, dest);

        }


        private void PerformBlur(RenderTexture src, RenderTexture dest)
        {
	
			// On the first pass the shift is the plain BlurSpread; in stereo only the Y shift is
			// halved.
			float spread= this.BlurSpread;

			BlurMaterial.SetTexture("_MainTex", src);
		    BlurMaterial.SetFloat("_ShiftX", spread);
			if (isStereo)
				spread = spread*0.5f;

			BlurMaterial.SetFloat("_ShiftY", spread);

		    Graphics.Blit(src, dest, BlurMaterial);

        }

		private void PerformBlur(RenderTexture src, RenderTexture dest,int iteration)
        {

			// The shift grows with the pass index and its gaussFilter weight: with spread 0.25,
			// pass 3 gives 3 × 0.25 × 1.120 = 0.84, and pass 0 gives 0.
			float blurs= (float)iteration*this.BlurSpread;
			
			blurs*= gaussFilter[iteration];
			
			BlurMaterial.SetTexture ("_MainTex", src);
			BlurMaterial.SetFloat ("_ShiftX", blurs);
			if(isStereo)
				blurs*=0.5f;
			BlurMaterial.SetFloat("_ShiftY", blurs);
			Graphics.Blit (src, dest, BlurMaterial);
           
        }

        private void PerformComposite(RenderTexture finalRT, RenderTexture src, RenderTexture dest)
        {

			// The composite shader receives the sharp silhouette, the blurred silhouette and the
			// camera image in src.
			CompositeMaterial.SetTexture("_OriginObjectTex", outlineTexture);

			CompositeMaterial.SetTexture("_OutlineTex", finalRT);

			Graphics.Blit(src, dest, CompositeMaterial);

        }


        protected void PerformSelectiveOutline(RenderTexture source, RenderTexture dest)
        {

            Vector2 blurResolution;

            // Blur buffers use the source size divided by Samples. Each pass reads the previous
            // buffer, writes a new temporary one and releases the old one, so only the final
            // buffer is still live at composite time.
            blurResolution.x = (source.width / Samples);
            blurResolution.y = (source.height / Samples);

            var buffer = RenderTexture.GetTemporary((int)blurResolution.x, (int)blurResolution.y, 0, RenderTextureFormat.ARGBHalf);
            bool enableblend = RenderTexture.SupportsStencil(buffer);

            PerformBlur(outlineTexture, buffer);
            // With BlurIterations at 7, this runs one plain pass plus passes 0 to 6, eight blits
            // in all.
            for (int i = 0; i < BlurIterations; i++)
           { 
                var buffer2 = RenderTexture.GetTemporary((int)blurResolution.x, (int)blurResolution.y, 0, RenderTextureFormat.ARGBHalf);
                enableblend = RenderTexture.SupportsStencil(buffer2);
                PerformBlur(buffer, buffer2,i);
                RenderTexture.ReleaseTemporary(buffer);
                buffer = buffer2;
		    }
			
			PerformComposite(buffer, source, dest);
            RenderTexture.ReleaseTemporary(buffer);
         
        }


    }
	
}
