/*
 * Declares an empty message class that carries no fields or behaviour.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.GameData.Stage;
using talnorio.GameData.StageMode;
using talnorio.Raid.Logic;

namespace talnorio.Mainlobby
{
	public class MsgOpenRaidRewardInfoPopup
	{

	}
}
