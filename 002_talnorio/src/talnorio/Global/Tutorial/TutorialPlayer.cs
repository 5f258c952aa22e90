using Global;
using UnityEngine;
using LitJson;
using UniRx;
using Tantawowa;
using talnorio.Battle;
using UnityEngine.UI;
using ULib.AssetBundle;
using GooglePlayGames.BasicApi;
using talnorio.Global.Title;
using DarkTonic.MasterAudio;

namespace talnorio.Global.Tutorial
{
	/// <summary>
	/// Asks a tutorial page to open the button at hieracy; lockBtn selects the locked form.
	/// </summary>
	public class Msg_Tutorial_BtnOpen
	{
		public TutorialPage tutorialPage;
		public string hieracy;
		public bool lockBtn;
	}
	/// <summary>
	/// Request to show or hide the tutorial log.
	/// </summary>
	public class Msg_TutorialLog
	{
		public bool show;
	}
	public class MsgNowIsFreePlay
    {

    }
	public class MsgAleadyFreePlay
    {

    }
}
