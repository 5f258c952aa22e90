/*
 * Drives a tutorial dialog's Timeline. A broadcast Msg opens it, showing View and playing the
 * PlayableDirector, or closes it; reaching the end or skipping runs the caller's onComplete once
 * and destroys the object. The timeline pauses itself through Pause_btn, Pause_3DPicking or
 * Pause_StrategyClilck, each setting currResumeKey, and the awaited action arrives later as
 * MsgResume or MsgStrategyClick, which adds its key to keyList. Two observers resume when keyList
 * holds the current key, then drop it. Other public methods drive battle cooldowns, turret and
 * move toggles and music.
 */
using BattleMessage;
using CSCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Global;
using UnityEngine;
using talnorio.Battle;
using UniRx;
using UniRx.Triggers;
using Tantawowa.TimelineEvents;
using Tantawowa;
using UnityEngine.Playables;
using Unity.Linq;
using Global.Title;
using talnorio.Global.Tutorial;

namespace talnorio.Global {
	public class ControllerDialog : MonoBehaviour
	{
		public class Msg
		{
			public string prefabName;
			public bool isShow;
			public Action onComplete;
		}
		public class MsgStrategyClick
		{
			public int PosIndex;
		}
		/// <summary>
		/// Set by Pause_StrategyClilck and read through StrategyPosIndex.
		/// </summary>
		private int strategyPosIndex;


		public class MsgResume
		{
			public string btnFullPath;
		}

		string prefabName = string.Empty;

		Action onComplete;
		UIToggle btn_auto;
		UIButton btn_skip;
		UISprite btn_next;


		public enum STATE
		{
			NONE,
			PLAYING,
			COMPLETE
		}

		UnityEngine.Playables.PlayableDirector mainPd;
		public STATE State;
		/// <summary>
		/// Looked up on each access, including inactive objects, so it is found while hidden.
		/// </summary>
		Transform View {
			get {
				return transform.FindIgnoreActive("View");
			}
		}
		/// <summary>
		/// Set when a show Msg opens this dialog; cleared on close, completion and skip.
		/// </summary>
		public static ControllerDialog Static_ControllerDialog {
			get;
			private set;
		}

		Transform trBgCollider;

		public int StrategyPosIndex
		{
			get
			{
			return strategyPosIndex;
			}
		}
		#region BtnManager

		/// <summary>
		/// The key the paused timeline waits for: a button path, a picking layer name or a strategy
		/// index as text; empty means nothing is awaited.
		/// </summary>
		string currResumeKey = string.Empty;	//현재 재개(resume) 되어야할 녀석 

		/// <summary>
		/// Keys of actions that have happened; a match with currResumeKey resumes and is removed.
		/// </summary>
		List<string> keyList = new List<string>();
		public string CurrPickingLayer {
			get;
			set;
		}

		#endregion

		/// <summary>
		/// ThrottleFirst of half a second keeps a double tap from skipping or resuming twice; a
		/// missing button leaves its field null, so HideNextBtn and ShowNextBtn do nothing.
		/// </summary>
		void SettingBtn()
		{
			if (View.FindIgnoreActive("btn_skip") != null)
			{
				btn_skip = View.FindIgnoreActive("btn_skip").GetComponent<UIButton>();
				btn_skip.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5))
					.Subscribe(_x => {
						OnClickSkip();
					});
			}


			if (View.FindIgnoreActive("btn_next") != null)
			{
				btn_next = View.FindIgnoreActive("btn_next").GetComponent<UISprite>();
				btn_next.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5))
					.Subscribe(_x => {
						Resume();	//무조건 다음버튼은 resume
					});
			}
		}
		void Awake()
		{
			mainPd = GetComponent<UnityEngine.Playables.PlayableDirector>();

			CurrPickingLayer = string.Empty;
			SettingBtn();
			trBgCollider = transform.FindIgnoreActivePath("View/BG_Collider");

			// ThrottleFirst drops any Msg, show or hide, that arrives within three seconds after
			// one that passed.
			MessageBroker.Default.Receive<Msg>()
							.TakeUntilDestroy(this)
							.ThrottleFirst(TimeSpan.FromSeconds(3))
							.Subscribe(_x => {
								if(_x.isShow)
								{
									Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.isDialogStart = true;
									Static_ControllerDialog = this;
									prefabName = _x.prefabName;
									onComplete = _x.onComplete;
									Open();
								}
								else
								{
									Static_ControllerDialog = null;
									Close();
								}
							});


			// View stays hidden until Open.
			View.gameObject.SetActive(false);
			mainPd.state.ToString();

			// Checks each frame whether the director's time has reached its duration less gap,
			// e.g. 9.999 for a 10-second timeline, then calls OnPlayComplete; Take(1) ends the
			// watch.
			Observable.EveryUpdate()
				.Where(_x => mainPd.time >= mainPd.duration - gap)
				.Take(1)
				.Subscribe(_x => {
					OnPlayComplete();
				})
				.AddTo(this);



#region Control Timeline Pause

			//PlayState
			this.ObserveEveryValueChanged(_x =>mainPd.state)
				.Where(_x => _x == UnityEngine.Playables.PlayState.Paused)
				.Subscribe(_x => {

					if (string.IsNullOrEmpty(currResumeKey))
					{
						return;
					}

					// This observer covers a key that arrived before the pause: it checks when the
					// state turns Paused.
					var v = keyList.Where(_xx => _xx == currResumeKey).FirstOrDefault();
					if (!string.IsNullOrEmpty(v))
					{
						Resume();
						// Rebuilding the list without the key drops every copy of it, not only the
						// first.
						keyList = keyList.Where(_xx => _xx != currResumeKey).ToList();
						currResumeKey = string.Empty;
					}

					
				});


			// This observer covers a key that arrives after the pause: it checks whenever the
			// list's count changes.
			this.ObserveEveryValueChanged(_x => keyList.Count)
				.Subscribe(_x => {
					if (string.IsNullOrEmpty(currResumeKey))
					{
						return;
					}

					var v = keyList.Where(_xx => _xx == currResumeKey).FirstOrDefault();
					if (!string.IsNullOrEmpty(v))
					{
						Resume();
						keyList = keyList.Where(_xx => _xx != currResumeKey).ToList();
						currResumeKey = string.Empty;
					}
				});
			#endregion



			MessageBroker.Default.Receive<MsgStrategyClick>()
					.TakeUntilDestroy(this)
					.Subscribe(_x =>
					{
						keyList.Add(_x.PosIndex.ToString());
						keyList.Distinct();
						
					});

			MessageBroker.Default.Receive<MsgResume>()
					.TakeUntilDestroy(this)
				.Subscribe(_x => {


					//Pause를 한 이후에도 끝나지 않았으면 다시 add 되므로 처리
					if (currResumeKey == _x.btnFullPath)
					{
						// GetPageName reads the page from the second path segment; lockBtn is true
						// here, unlike in Pause_btn.
						TutorialPage page = GetPageName(currResumeKey);
						MessageBroker.Default.Publish(new Msg_Tutorial_BtnOpen() { tutorialPage = page, hieracy = currResumeKey, lockBtn = true });
					}


					keyList.Add(_x.btnFullPath);
					keyList.Distinct();
				});

			// Alpha 10 of 255 gives a nearly clear dark tint.
			ChangeAllBlockerColor(new Color32(10, 0, 0,10));
		}

		/// <summary>
		/// Tints each texture directly under any descendant named with Focus, and the background
		/// texture, which is also put at depth 2; its TweenAlpha is turned off so the alpha stays
		/// as set.
		/// </summary>
		private void ChangeAllBlockerColor(Color clr)
		{
			GameObject[] goFocus = View.gameObject.Descendants().Where(_x => _x.name.Contains("Focus")).ToArray();
			if (goFocus != null)
			{
				foreach (var item in goFocus)
				{
					foreach (var _item in item.gameObject.Children())
					{
						UITexture tex = _item.GetComponent<UITexture>();
						if(tex != null)
						{
							tex.color = clr;
						}
					}
				}
			}

			if (trBgCollider != null)
			{
				var tex = trBgCollider.GetComponent<UITexture>();
				if(tex != null)
				{
					tex.color = clr;
					tex.depth = 2;
				}

				var twAlpha = trBgCollider.GetComponent<TweenAlpha>();
				if(twAlpha != null)
				{
					twAlpha.enabled = false;
				}
			}
		}

		float bgClickTime;
		public float BGClickTime
		{
			get
			{
				return bgClickTime;
			}
			set
			{
				bgClickTime = value;
			}
		}


		/// <summary>
		/// Completion fires once time is within gap of the duration; OnPlayComplete adds gap back
		/// to the destroy delay.
		/// </summary>
		float gap = 0.001f;
		void OnPlayComplete()
		{
			// The State guard makes completion run once when both the end watch and a skip reach
			// it.
			if(State == STATE.COMPLETE)
			{
				return;
			}

			State = STATE.COMPLETE;
			Static_ControllerDialog = null;

			if (onComplete != null)
			{
				onComplete();
				onComplete = null;
			}


			// For a 10-second timeline at time 9.9995 the delay is 0.0015 seconds; after a skip
			// time equals duration, so the delay is gap.
			var restTime = mainPd.duration - mainPd.time + gap;
			Destroy(gameObject, (float)restTime);
		}

		/// <summary>
		/// A repeated show while already playing does nothing.
		/// </summary>
		void Open()
		{
			if(State == STATE.PLAYING)
			{
				return;
			}
			State = STATE.PLAYING;
			View.gameObject.SetActive(true);

			mainPd.Play();
		}

		void Close()
		{

			mainPd.Stop();
			View.gameObject.SetActive(false);
		}

		public bool isAuto
		{
			get;private set;
		}

		public void OnToggleAuto()
		{
			// UIToggle.current is the toggle raising the current NGUI event.
			isAuto = UIToggle.current.value;

			//자동을 키면 무조건 Resume
			if(isAuto == true)
			{
				Resume();
			}
		}

		public float rate
		{
			get
			{
				// Fraction of the timeline played, e.g. 2.5 of 10 seconds gives 0.25.
				return (float)( mainPd.time / mainPd.duration);
			}
		}

		public PlayState PlayState
		{
			get
			{
				if(mainPd == null)
				{
					throw new Exception("mainPd == null");
				}

				return mainPd.state;
			}
		}

		public void Resume()
		{
			if (mainPd != null)
			{
				// Resuming also ends the current timeline event clip.
				mainPd.Resume();
				TimelineEventClip.DoClipEnd();
			}
		}

		public void Pause()
		{
			mainPd.Pause();

			ControllerDialogCaption caption = View.GetComponentInChildren<ControllerDialogCaption>();
			// The background collider and its tint follow the caption: off when it is marked
			// untouchable, so taps fall through to the awaited target, and on again otherwise.
			if (caption != null && trBgCollider != null)
			{
				BoxCollider boxCollider = trBgCollider.GetComponent<BoxCollider>();
				if(boxCollider != null)
				{
					boxCollider.enabled = caption.isTouchable;
				}

				UITexture tex = trBgCollider.GetComponent<UITexture>();
				if(tex != null)
				{
					tex.enabled = caption.isTouchable;
				}
			}
		}

		/// <summary>
		/// Clears the list, then fills it with every part, empty ones included, e.g. "a//b" split
		/// on "/" gives "a", "", "b".
		/// </summary>
		private void GetStringListBySplitArray(string _Origin, string [] _ArraySplit, ref List<string> _ListReturn)
		{
			string[] _StrSplit = _Origin.Split(_ArraySplit, StringSplitOptions.None);
			_ListReturn.Clear();
			foreach (string _Split in _StrSplit)
			{
				_ListReturn.Add(_Split);
			}
		}
		/// <summary>
		/// ex.) self.tag_memo = "UIRoot/0-Root/UIPage_Main/Content/Btn_Mission/Icon"
		/// </summary>
		/// <param name="BtnFullPath"></param>
		/// <returns></returns>
		private TutorialPage GetPageName(string BtnFullPath)
		{
			// The page is the segment at index 1, between the first and second slash, e.g.
			// "UIRoot/UIPage_Main/Btn" gives Main; an unlisted name gives None.
			List<string> _List = new List<string>();

			string [] _ArraySplit = new string[] { "/" };
			GetStringListBySplitArray(BtnFullPath, _ArraySplit, ref _List);

			switch (_List[1])
			{
				case "UIPage_Main":
					return TutorialPage.Main;
				case "UIPage_Stage_Select_Hard":
					return TutorialPage.StageSelectHard;
				case "UIPage_Warehouse":
					return TutorialPage.Warehouse;
				case "UIPage_Stage_Select":
					return TutorialPage.StageSelect;
				case "UIPage_Stage_Detail":
					return TutorialPage.StageDetail;
				case "UIPage_MissionSelect":
					return TutorialPage.MissionSelect;
				case "UIPage_UserPage":
					return TutorialPage.UserPage;
				case "UIPage_Mail":
					return TutorialPage.Mail;
				case "UIPage_ItemStorage":
					return TutorialPage.ItemStorage;
				case "UIPage_SetFormation":
					return TutorialPage.SetFormation;
				case "UIPage_Battle":
					return TutorialPage.Battle;
                case "UIPage_ShipBuilding":
                    return TutorialPage.ShipBuilding;
                case "UIPage_SkillLAB":
                    return TutorialPage.SkillLab;
                case "UIPage_PVP":
                    return TutorialPage.BattlePVP;
                case "UIPage_Raid":
                    return TutorialPage.BattleRaid;
                case "UIPage_Base":
					return TutorialPage.Base;
				case "UIPage_MiniGame1":
					return TutorialPage.MiniGame1;
				case "UIPage_MiniGame2":
					return TutorialPage.MiniGame2;
				case "UIPage_MainGlobal":
					return TutorialPage.MainGlobal;
				case "3DUIPage_MainChallenge":
					return TutorialPage.MainChallenge;
				default:
					break;
			}
			return TutorialPage.None;
		}

		/// <summary>
		/// 버튼(UIButtonDescription)을 누를 때 pause하고
		/// 버튼(UIButtonDescription)마다 고유한 keystring으로 특정 버튼을 누르면 Resume하는 함수
		/// </summary>
		/// <param name="btnFullPath">
		/// 버튼에게 주어진 description path
		/// </param>
		public void Pause_btn(string btnFullPath)
		{
			// Only a path on a known page announces the button, but the resume key is set either
			// way.
			TutorialPage tutorialPage = GetPageName(btnFullPath);
			if (tutorialPage != TutorialPage.None)
			{
				MessageBroker.Default.Publish(new Msg_Tutorial_BtnOpen() { tutorialPage = tutorialPage, hieracy = btnFullPath, lockBtn = false });
			}

			currResumeKey = btnFullPath;
			Pause();
		}

		public void Pause_3DPicking(string pickingLayer)
		{
			CurrPickingLayer = pickingLayer;
			// The layer name serves both as the picking layer and as the resume key.
			currResumeKey = pickingLayer;	//layer를 key로 쓴다 
			Pause();
		}

		public void Pause_StrategyClilck(int _PosIndex)
		{
			strategyPosIndex = _PosIndex;
			// The index as text, e.g. 3 becomes "3", matching the key a MsgStrategyClick with the
			// same index adds.
			currResumeKey = _PosIndex.ToString();
			Pause();
		}
		/// <summary>
		/// 다음 버튼 숨기기
		/// </summary>
		public void HideNextBtn()
		{
			if(btn_next != null)
			{
				btn_next.gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// 다음 버튼 보이기
		/// </summary>
		public void ShowNextBtn()
		{
			if(btn_next != null)
			{
				btn_next.gameObject.SetActive(true);
			}
		}
		/// <summary>
		/// 스킵하기
		/// </summary>
		public void OnClickSkip()
		{
			// Jumping time to the duration before OnPlayComplete makes the destroy delay equal
			// gap.
			mainPd.Stop();
			mainPd.time = mainPd.duration;
			OnPlayComplete();
			Static_ControllerDialog = null;
		}

		/// <summary>
		/// 모든 쿨타임 끝내기
		/// </summary>
		public void FullAllCooltimer()
		{
			// Stops cooldowns with no target ship, then sets autocannon and the focused ship's
			// three skill slots to current and total cooldown 1.
			MessageBroker.Default.Publish(new talnorio.Battle.ControllerCooltimer.MsgStop() { ToShipUID = null});

			ControllerShip firstControllerShip = ControllerShip.table[CameraSmoothFollow.Instance.CurrFocusShipUID];
			talnorio.Battle.Skill.SkillBase.SkillType Idx1 = firstControllerShip.GetSkillType(ControllerShip.SkillColType.skill01_idx);
			talnorio.Battle.Skill.SkillBase.SkillType Idx2 = firstControllerShip.GetSkillType(ControllerShip.SkillColType.skill02_idx);
			talnorio.Battle.Skill.SkillBase.SkillType IdxSpecial = firstControllerShip.GetSkillType(ControllerShip.SkillColType.special_skill_idx);
			MessageBroker.Default.Publish(new talnorio.Battle.ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID, currCooltime = 1, totalCoolTime = 1, SkillType = talnorio.Battle.Skill.SkillBase.SkillType.AUTOCANNON });
			MessageBroker.Default.Publish(new talnorio.Battle.ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID, currCooltime = 1, totalCoolTime = 1, SkillType = Idx1 });
			MessageBroker.Default.Publish(new talnorio.Battle.ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID, currCooltime = 1, totalCoolTime = 1, SkillType = Idx2 });
			MessageBroker.Default.Publish(new talnorio.Battle.ControllerCooltimer.MsgCooltimeSubscribe() { ToShipUID = CameraSmoothFollow.Instance.CurrFocusShipUID, currCooltime = 1, totalCoolTime = 1, SkillType = IdxSpecial });
		}

		public void ToggleShipAttk(string toggle)
		{
			// "1" turns shooting on and any other value turns it off; no receiver is named.
			MessageBroker.Default.Publish(new NodeTurretBase.MsgToggleShoot() { isToggleOn = toggle == "1" ? NodeTurretBase.Switch.ON : NodeTurretBase.Switch.OFF, receiver = null});
		}

		public void ToggleShipMove(string toggle)
		{
			// "1" turns moving on and any other value turns it off.
			MessageBroker.Default.Publish(new ControllerPathMove.MsgToggle() { isOn = toggle == "1" ? true : false, receiver = null});
		}

		public void PlayBGM(string clipName)
		{
			Singleton<BgmManager>.Instance.PlayBGM(clipName);
		}
	}
}
