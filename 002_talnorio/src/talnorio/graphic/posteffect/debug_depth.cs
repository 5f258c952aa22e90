using UnityEngine;
using System;
using System.IO;

namespace talnorio.graphic.posteffect
{
	/// <summary>
	/// Post effect material build
	/// Debug depth
	/// </summary>
	[ RequireComponent( typeof( Camera ) )]
	[ ExecuteInEditMode]
	public class debug_depth : MonoBehaviour
	{
		#region Public values
		/// <summary>
		/// Depth level scale
		/// </summary>
		[ Range ( 0, 3)]
		public float depthLevel = 0.5f;
		#endregion

		#region Private|protected values
		// shader
		private Shader _visible_depth_shader;

		// material
		private Material _material;

		// rendering target texture
		[SerializeField]
		private RenderTexture targetTexture;
		#endregion

		#region Properties
		/// <summary>
		/// Visible depth shader
		/// </summary>
		private Shader visible_depth_shader{
			get {
				if ( _visible_depth_shader == null) {
					// Find returns null when the shader is not in the build. Start checks for
					// that.
					_visible_depth_shader = Shader.Find("Hidden/bravomex/debug/visible_depth");
				}
				return _visible_depth_shader;
			}
		}
		/// <summary>
		/// Material
		/// </summary>
		/// <value>The material.</value>
		private Material material
		{
			get
			{
				if ( _material == null)
				{
					_material = new Material( visible_depth_shader);
					// HideAndDontSave keeps the material out of the hierarchy and out of saved
					// scenes, so only doDestroy frees it.
					_material.hideFlags = HideFlags.HideAndDontSave;
				}
				return _material;
			}
		}
		#endregion

		#region MonoBehaviour
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
		}
		/// <summary>
		/// Raises the enable event.
		/// </summary>
		private void OnEnable()
		{
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{
			doDestroy();
		}
		/// <summary>
		/// Raises the disable event 
		/// </summary>
		private void OnDisable()
		{
			doDestroy();
		}
		/// <summary>
		/// Destroys the created material
		/// </summary>
		private void doDestroy()
		{
			if ( _material != null)
			{
				// DestroyImmediate is needed because this also runs in edit mode. Afterwards
				// Unity's null check treats _material as null, so the getter builds a new material
				// the next time it is used.
				DestroyImmediate( _material);
			}
		}
		/// <summary>
		/// Raises the start event
		/// </summary>
		private void Start()
		{
			// Disable if we don't support image effects
			if ( !SystemInfo.supportsImageEffects){
				print("System doesn't support image effects");
				enabled = false;
				return;
			}
			// Disable the image effect if the shader can't run
			if ( visible_depth_shader == null  ||  !visible_depth_shader.isSupported){
				enabled = false;
				print("Shader " + ( visible_depth_shader != null ? visible_depth_shader.name : "Hidden/bravomex/debug/visible_depth") + " is not supported");
				return;
			}
			// The effect displays scene depth, so the camera is asked to generate its
			// depth-normals texture.
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
		}

		/// <summary>
		/// Raises the update event 
		/// </summary>
		private void Update()
		{
			// toggled the shot screen
			if ( Input.GetKeyDown(KeyCode.Space))
			{
				// Render() inside screenShot2File passes through OnRenderImage, so the saved PNG
				// shows the depth view.
				screenShot2File();
			}
		}
		/// <summary>
		/// Raises the render image event
		/// </summary>
		/// <param name="src">Source.</param>
		/// <param name="dest">Destination.</param>
		private void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			// render the image
			if (visible_depth_shader != null)
			{
				material.SetFloat("_DepthLevel", depthLevel);
				Graphics.Blit(src, dest, material);
			}
			else
			{
				// Without the shader, the image passes through unchanged.
				Graphics.Blit(src, dest);
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// Save screen shot to machine
		/// </summary>
		private void screenShot2File()
		{
			//出力された画像が縦横逆になることがあったので、明示的に指定します
			int _width = Screen.width;
			int _height = Screen.height;

			//RenderTextureを生成する
			RenderTexture _rt = RenderTexture.GetTemporary(_width, _height, 0);

			//対象のCameraを格納する変数
			Camera _camera = this.GetComponent<Camera>();
			//対象のカメラのターゲットを上記で作成したRenderTextureに変更する
			_camera.targetTexture = _rt;
			//ターゲットを変更したカメラをレンダリングする
			_camera.Render();
			//アクティブなRenderTextureを上記で作成したRenderTextureに変更する
			RenderTexture.active = _rt;

			//スクリーンサイズでTexture2Dを作成
			Texture2D _image = new Texture2D(_width,_height,TextureFormat.ARGB32,false);
			//Camera.targetTextureで映し出されているものを            
			//Texture2D(_image)に上書きする。
			_image.ReadPixels (new Rect(0,0,_width,_height), 0, 0);
			//Textureを適用
			_image.Apply ();

			//pngに変換
			byte[] bytes = _image.EncodeToPNG ();

			// Every shot uses the same file name, so each press overwrites the previous picture.
			string dir_path      = Application.persistentDataPath + "/screenshot/";
			if ( !Directory.Exists ( dir_path ) ){
				Directory.CreateDirectory ( dir_path );
			}
			//pngファイルを保存
			File.WriteAllBytes (Path.Combine ( dir_path, "depth_img.png"), bytes);

			//カメラのターゲットを元に戻す
			RenderTexture.active = null;
			// The camera goes back to the screen before the temporary texture is released, so it
			// never points at a freed target.
			_camera.targetTexture = null;

			//取得したRenderTextureを解放
			RenderTexture.ReleaseTemporary(_rt);
		}
		#endregion
	}
}
