/*
 * Keeps a 2D UI element over a point in the 3D scene. Init stores the x and z of curPos with the
 * given height, and each LateUpdate maps that point onto the UI camera. The point is copied at
 * Init, so later movement of curPos is not followed.
 */
using UnityEngine;

namespace talnorio.Strategy
{
	/// <summary>
	/// STRATEGY 3D 오브젝트 위에 2D UI가 배치되도록 하는 UI
	/// </summary>
	public class StrategyPosUIBase : MonoBehaviour
	{
		protected GameObject curPos;
		protected Vector3 pos3d = Vector3.zero;

		protected virtual void Awake()
		{
		}

		protected virtual void LateUpdate()
		{
			PositionUpdate();
		}
		
		// 3D 오브젝트와 2D UI의 위치 동기화
		protected virtual void PositionUpdate()
		{
			if (curPos && UnityEngine.Camera.main != null)
			{
				var cameraComponent = NGUITools.FindCameraForLayer(gameObject.layer);

				// The point goes into main camera viewport space (0 to 1 across its rect), then
				// back to world space through the UI camera for this layer. Scaling by the main
				// camera rect then shrinks it; for example, a rect width of 0.5 halves x.
				var position = cameraComponent.ViewportToWorldPoint(UnityEngine.Camera.main.WorldToViewportPoint(pos3d));
				
				position.x *= UnityEngine.Camera.main.rect.width;
				position.y *= UnityEngine.Camera.main.rect.height;
				position.z = 0f;

				transform.position = position;
			}
		}
		
		public void Init(GameObject _curPos, float _height)
		{
			curPos = _curPos;
			pos3d = new Vector3(curPos.transform.position.x, _height, curPos.transform.position.z);
			
			PositionUpdate();
		}
	}
}
