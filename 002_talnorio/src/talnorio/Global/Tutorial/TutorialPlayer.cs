using System;
using System.Linq;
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

	/// <summary>
	/// Plays the tutorial: its steps are the tutorial_info rows in idx order, from the account's
	/// tutorial_step on. A step whose func is "dialog" plays the dialog prefab named by arg0 to its
	/// end; any other step waits for the keyword in arg0 (a page's Msg), or passes at once when arg0
	/// is "none" (func then only marks the step the pages read, e.g. unlock_shipbuilding). While a
	/// step of a block_freeplay block waits, the player plays freely. A finished step saves the next
	/// one as tutorial_step; after the last, tutorial_complete is 1.
	/// </summary>
	public class TutorialPlayer : Singleton<TutorialPlayer>
	{
		/// <summary>A game event that may move the tutorial on, named by keyword.</summary>
		public class Msg
		{
			public string keyword;
		}

		/// <summary>Asks the tutorial to start from its current step.</summary>
		public class MsgPlay
		{
		}

		public enum STATE
		{
			NONE,
			PLAYING,
			END,
		}

		public STATE state { get; private set; }
		public bool iscomplete { get; private set; }
		public int nowTutorialStep { get; private set; }
		public bool isDialogStart;

		/// <summary>When the tutorial log was last shown; 0 while it has not been.</summary>
		public float time_TutorialLog;

		/// <summary>The running step's row (idx, arg0, func, tutorial_block_func); null while none runs.</summary>
		DataRow step;

		void Awake()
		{
			MessageBroker.Default.Receive<MsgPlay>().Subscribe(_x => {
				state = STATE.PLAYING;
				PlayStep();
			});

			MessageBroker.Default.Receive<Msg>()
				.Where(_x => state == STATE.PLAYING && step != null && (string)step["func"] != "dialog" && (string)step["arg0"] == _x.keyword)
				.Subscribe(_x => EndStep());
		}

		/// <summary>
		/// Reads tutorial_step and tutorial_complete (1 = done) from the stored account data.
		/// </summary>
		public void ReadFromDB()
		{
			arpeggio.net.JsonObject account = new arpeggio.net.JsonObject();
			if (talnorio.databox.Core.data.ContainsKey("account"))
			{
				account = arpeggio.net.JsonObject.parse(talnorio.databox.Core.data["account"].Value);
			}
			nowTutorialStep = account.get<int>("tutorial_step");
			iscomplete = account.get<int>("tutorial_complete") == 1;
			state = iscomplete ? STATE.END : STATE.NONE;
			step = null;
		}

		/// <summary>Starts the first step at or after nowTutorialStep; with none left the tutorial is complete.</summary>
		void PlayStep()
		{
			step = SqliteDBMgr.Instance.Execute("select idx, arg0, func, tutorial_block_func from tutorial_info order by idx").Rows
				.FirstOrDefault(_x => Convert.ToInt32(_x["idx"]) >= nowTutorialStep);
			if (step == null)
			{
				Save("{ \"account\": { \"tutorial_complete\": 1 } }");
				EndTutorial();
				MessageBroker.Default.Publish(new MsgNowIsFreePlay());
				return;
			}
			nowTutorialStep = Convert.ToInt32(step["idx"]);

			if (IsFreePlay())
			{
				MessageBroker.Default.Publish(new MsgNowIsFreePlay());
			}

			string arg0 = (string)step["arg0"];
			if ((string)step["func"] == "dialog")
			{
				Instantiate(Resources.Load<GameObject>(arg0));
				MessageBroker.Default.Publish(new ControllerDialog.Msg() { prefabName = arg0, isShow = true, onComplete = EndStep });
			}
			else if (arg0 == "none")
			{
				EndStep();
			}
		}

		/// <summary>Saves the step after the finished one as tutorial_step and plays it.</summary>
		void EndStep()
		{
			nowTutorialStep++;
			Save("{ \"account\": { \"tutorial_step\": " + nowTutorialStep + " } }");
			PlayStep();
		}

		/// <summary>Updates the account on the server; its answer becomes the account the lobby reads.</summary>
		void Save(string query)
		{
			arpeggio.net.Connector.instance.queryGameData(query, arpeggio.net.Connector.QueryCmd.Update).Subscribe(_ret => {
				talnorio.databox.Core.data["account"].Value = _ret.resJson["account"].ToString();
			});
		}

		public void EndTutorial()
		{
			iscomplete = true;
			state = STATE.END;
			step = null;
		}

		/// <summary>
		/// True while no tutorial step holds the player, so every screen works freely (false: in the
		/// tutorial). A step of a block_freeplay block holds no one.
		/// </summary>
		public bool IsFreePlay()
		{
			return state != STATE.PLAYING || (step != null && step["tutorial_block_func"].ToString().StartsWith("block_freeplay"));
		}

		/// <summary>
		/// The first argument of the running tutorial step (a dialog prefab path, a keyword or a page
		/// name); empty while no step runs.
		/// </summary>
		public string GetFirstArgument()
		{
			return state == STATE.PLAYING && step != null ? (string)step["arg0"] : string.Empty;
		}

		/// <summary>
		/// The strategy node the running tutorial dialog asks the player to click; 0 when it names
		/// none.
		/// </summary>
		public int GetDialog_StrategyClickIndex()
		{
			return ControllerDialog.Static_ControllerDialog != null ? ControllerDialog.Static_ControllerDialog.StrategyPosIndex : 0;
		}
	}
}
