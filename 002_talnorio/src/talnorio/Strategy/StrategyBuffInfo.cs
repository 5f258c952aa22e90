/*
 * Keeps an NGUI label pinned over a world object. Init stores the target and clears the text, and
 * each LateUpdate re-projects the target from the main camera into the UI camera, so the label
 * follows objects moved during Update.
 */
using UnityEngine;

namespace talnorio.Strategy
{
	public class StrategyBuffInfo : MonoBehaviour
	{
		[SerializeField]
		protected UILabel textLabel;
		protected GameObject targetObj;

		private void LateUpdate ()
		{
			PositionUpdate();
		}

		public void Init(GameObject _target)
		{
			targetObj = _target;
			textLabel.text = string.Empty;

			PositionUpdate();
		}
		
		public void SetText(string _text)
		{
			textLabel.text = _text;
			textLabel.MakePixelPerfect();
		}

        public void SetColor(Color _color)
        {
            textLabel.color = _color;
        }
		
		private void PositionUpdate()
		{
			if (targetObj)
			{
			    Camera mCachedCamera = NGUITools.FindCameraForLayer(gameObject.layer);

				Vector3 viewPos = Camera.main.WorldToViewportPoint(targetObj.transform.position);
				Vector3 uiViewPos = mCachedCamera.ViewportToWorldPoint(viewPos);

				// Scaled by the main camera's normalized rect to match a viewport smaller than the
				// screen; z is zeroed to keep the label on the UI plane.
				uiViewPos.x *= Camera.main.rect.width;
				uiViewPos.y *= Camera.main.rect.height;
				uiViewPos.z = 0;
				transform.position = uiViewPos;
			}
		}
	}
}
