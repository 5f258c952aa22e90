/*
 * Message types for the main lobby; setting the requested page also starts that page's background
 * music.
 */
using arpeggio.net;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class MsgLoginNDontPlayScenarioToFalse
	{
		public MsgLoginNDontPlayScenarioToFalse()
		{

		}
	}

	public class MsgMainLobbyPageFix
	{
		public PageName FixPage = PageName.None;

		public string oldSceneName = string.Empty;
	}
	public class MsgMainLobbyChangePage
	{
		PageName changeToPage = PageName.None;
		public PageName ChangeToPage
		{
			get { return changeToPage; }
			// Every assignment, even of the same page, calls PlayBGM; the field's initial None
			// plays nothing.
			set
			{
				changeToPage = value;

				PlayBGM(changeToPage);
			}
		}

		public PageName RememberPage = PageName.None;

		/// <summary>
		/// Only Main ("lobby") and Base ("base") have a track; any other page makes no music call.
		/// </summary>
		void PlayBGM(PageName _pageName)
		{
			string bgmName = string.Empty;
			switch (_pageName)
			{
			case PageName.Main:
				bgmName = "lobby";
				break;
			case PageName.Base:
				bgmName = "base";
				break;
			}

			if (!string.IsNullOrEmpty(bgmName))
			{
				Singleton<talnorio.Global.BgmManager>.Instance.PlayBGM(bgmName);
			}
		}
	}



	public class MsgApplicationPauseToGame
	{
		public JsonObject JsonNote = null;

	}
}
