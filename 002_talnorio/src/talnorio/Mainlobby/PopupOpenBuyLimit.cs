/*
 * Message types, each with a uid, for opening the buy-limit popup and for its decision.
 */
using Message;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class MsgPopupOpenBuyLimit
	{
		public long uid;
	}

	public class MsgDecideBuyLimitOpenBuyPopup
	{
		public long uid;
	}
}
