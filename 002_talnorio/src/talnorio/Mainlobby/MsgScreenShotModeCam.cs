/*
 * Message carrying one flag for whether screenshot mode is active.
 */
using UnityEngine;
namespace talnorio.Mainlobby
{
	public class MsgScreenShotModeCam
	{
		public bool isScreenShotMode;
	}
}
