/*
 * Caches the child Transform named view at Awake and this object's world position at Start.
 */
namespace talnorio.Battle
{
	public class ControllerShipWaveFX : UnityEngine.MonoBehaviour
	{
		private void Awake()
		{
			this.view = base.transform.Find("view");
		}

		private void Start()
		{
			this.origin = base.transform.position;
		}

		private ControllerShip ship;
		private System.IDisposable ob;
		private UnityEngine.Transform view;
		private UnityEngine.Vector3 origin;
	}
}
