/*
 * Runs a survival minigame whose flow is a state machine driven by Msg_MiniGame2 messages on
 * MessageBroker. Awake gathers UI widgets by name prefix, wires the buttons, finds spawn points
 * and loads per-phase tuning rows and the field durability from SQL. Opening the page publishes
 * Init, which resets data and chains to a countdown that publishes GamePlaying. A one-second tick
 * then counts survival time, picks the tuning phase and reschedules bullet fire on each phase
 * change. Hits drain the field's HP until zero publishes GameEnd, freezes time and requests the
 * reward result; result buttons return to the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UniRx;
using System;
using talnorio.Global;
using talnorio.Global.UI;
using talnorio.Global.Util;
using talnorio.Global.Tutorial;

namespace talnorio.Mainlobby
{
	public class Page_MiniGame2_Manager : Page_Manager {

		/// <summary>
		/// Only set to GamePlaying or GameEnd here; RefreshMiniGameState does nothing unless it is
		/// GamePlaying, and Pause leaves it unchanged.
		/// </summary>
		public GameStep CurGameStep;
		/// <summary>
		/// Static, so shared by every instance; overwritten from the missile_duration column each
		/// tick and passed as the speed argument to each new bullet.
		/// </summary>
		public static float Speed_bullet = 5;
		/// <summary>
		/// Speed argument passed to each guide arrow.
		/// </summary>
		public const float SPEED_GUIDE_ARROW = 0.2f;

		//=> Obj pooling 매니저
		[SerializeField] MiniGame2_PoollingManager poolManager;

		//=> 오브젝트 정리용 컨테이너
		[SerializeField] Transform container;

		//=> 공통UI
		List<UISprite> listSprite = new List<UISprite>();
		/// <summary>
		/// Each UI list is indexed by the matching eUI* enum, so InitUIObj must find the widgets in
		/// the same order as the enum members.
		/// </summary>
		List<UILabel> listLabel = new List<UILabel>();
		List<GameObject> listObj = new List<GameObject>();
		List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		/// <summary>
		/// Spawn point transforms found by SetSpawnerData; each bullet starts near a random one.
		/// </summary>
		private List<Transform> listSpawnPosTr = new List<Transform>();

		private readonly int COUNT_MAX_SPAWNER = 18;
		private readonly string NAME_SPAWNNER_FORMAT = "spawner_{0}";

		private enum eUIBtn
		{
			btn_p_pause = 0,																			
			btn_p_replay, 																			
			btn_p_giveup ,																				
			btn_p_resultcancel,																		
			btn_p_resultok
		}

		private enum eUILabel
		{
			label_p_remain_time = 0,																	
			label_p_enemy_count ,																		
			label_p_clein_field_rate,																	
			label_p_precount1 ,																		
			label_p_precount2 ,																		
			label_p_precount3 ,																		
			label_p_highscore ,																		
			label_p_reward ,																			
			label_p_score
		}

		private enum eUISprite
		{
			spr_p_rewardicon = 0
		}

		private enum eUIObj
		{
			obj_p_precount = 0,																		
			obj_p_pause ,																				
			obj_p_result
		}

		private enum eUIProgress
		{
			pgs_p_remain_clein_field = 0
		}

		/// <summary>
		/// Column positions in each row of listSQLData, following the column order of the select in
		/// Awake.
		/// </summary>
		private enum SQL_Index
		{
			idx = 0,
			time,
			missile_duration,
			missile_count,
			missile_damage
		}

		/// <summary>
		/// Init resets and moves to Count, Count runs the countdown that leads to GamePlaying, and
		/// GameEnd or Pause set Time.timeScale to 0.
		/// </summary>
		public enum GameStep
		{
			Init =0,
			Count,
			GamePlaying,
			GameEnd,
			Pause
		}

		public class Msg_MiniGame2
		{
			public GameStep gameStep;
		}

		/// <summary>
		/// Carries no data; each message received counts one caught missile.
		/// </summary>
		public class Msg_CatchObjectToScore
		{
		}

		/// <summary>
		/// Carries no data; each message received takes missaileDamage off the field's HP.
		/// </summary>
		public class Msg_CrashMyCleinField
		{
		}

		//=> 코루틴 중복 실행 방지용 코루틴 객체 생성
		Coroutine coStartTimer;

		//=> 생존 시간
		int passedTime;
		
		//=>미사일 떨구는 주기
		float missile_firePerSecond = 1;

		//=> 잡은 미사일 숫자
		int countCatchMissale = 0;

		//=> 클라인의 필드 남은 체력
		int cleinfield_HP_Cur;

		//=> 이전 주기 및 현재 주기
		int prevTimePhase;
		/// <summary>
		/// Phase idx from the row chosen by SetTimePhase_FromPassedTime; when it differs from
		/// prevTimePhase the fire schedule is rebuilt.
		/// </summary>
		int curTimePhase;

		/// <summary>
		/// One row per phase from minigame2time_info, kept in the order the query returns them.
		/// </summary>
		List<SQLMultiInt> listSQLData = new List<SQLMultiInt>();

		/// <summary>
		/// Stays 0 after a reset until the first phase row is applied, so a crash message before
		/// then only redraws the HP display.
		/// </summary>
		int missaileDamage = 0;

		/// <summary>
		/// Durability read once in Awake from common_info; a value of zero or less keeps progress
		/// at 0, which ends the round on the first HP refresh.
		/// </summary>
		int cleinfield_HP_Max;

		/// <summary>
		/// Subscriptions use TakeUntilDestroy, so they end with this object; InitUIObj has to run
		/// before TreatBtnClick indexes listBtn.
		/// </summary>
		private void Awake()
		{
			tutorialPage = TutorialPage.MiniGame2;

			InitUIObj();
			TreatBtnClick();
			SetSpawnerData();
			SQLMainLobbyQuery.GetSQLDataMulti(
				"select idx, time, missile_duration, missile_count, missile_damage from minigame2time_info"
				,
				ref listSQLData
				);
			cleinfield_HP_Max = SQLMainLobbyQuery.GetSQLData_One_ToInt(
				"select value from common_info where title = 'minigame2_durability'"
				);
			
			MessageBroker
				.Default
				.Receive<MiniGame2_PoollingManager.Msg_SpawnFromPool>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
				{
					// Spawn requests are routed by object type; a Bullet request ignores targetPos
					// and fires from a random spawner.
					if (_x.type == MiniGame2_PoollingManager.ObjType.Bullet )
					{
						SetFireBullet();
					}
					else if (_x.type == MiniGame2_PoollingManager.ObjType.GuideArrow)
					{
						SetGuideArrow(_x.targetPos);
					}
					else if (_x.type == MiniGame2_PoollingManager.ObjType.TargetAim)
					{ 
						SetTargetAim(_x.targetPos);
					}
					else if (_x.type == MiniGame2_PoollingManager.ObjType.ExplosionFX)
					{
						SetTargetExplosionFX(_x.targetPos);
					}
				});

			MessageBroker
				.Default
				.Receive<Msg_CatchObjectToScore>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
				{
					countCatchMissale++;
					UpdateCatchMissileCount();
				});
			MessageBroker
				.Default
				.Receive<Msg_CrashMyCleinField>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
				{
					UpdateCleinFieldHP();
				});
			MessageBroker
				.Default
				.Receive<Msg_MiniGame2>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
				{
					// Init and the countdown publish the next step themselves, so a single Init
					// message leads on to GamePlaying.
					switch (_x.gameStep)
					{
						case GameStep.Init:
							{
								// Time scale is restored in Init, Count and GamePlaying because
								// GameEnd and Pause set it to 0, and the countdown's
								// WaitForSeconds runs on scaled time.
								Time.timeScale = 1f;
								InitData();
								MessageBroker
									.Default
									.Publish(
										new Msg_MiniGame2
										{
											gameStep = GameStep.Count
										}
										);
								break;
							}
						case GameStep.Count:
							{
								Time.timeScale = 1f;
								//=> 타이머 코루틴 목적 달성시 코루틴 호출 객체 초기화
								if (coStartTimer != null)
								{
									// Stopping an earlier countdown keeps two coroutines from both
									// publishing GamePlaying.
									StopCoroutine(coStartTimer);
									coStartTimer = null;
								}
								//=> 타이머 관련 코루틴 호출
								coStartTimer = StartCoroutine(StartPreTimer(3));
								break;
							}
						case GameStep.GamePlaying:
							{
								Time.timeScale = 1f;
								// A resume with HP already at zero or below goes straight to
								// GameEnd instead of restarting the tick.
								if (cleinfield_HP_Cur <= 0)
								{
									MessageBroker
										.Default
										.Publish(
											new Msg_MiniGame2
											{
												gameStep = GameStep.GameEnd
											});
								}
								else
								{
									CurGameStep = GameStep.GamePlaying;
									listObj[(int)eUIObj.obj_p_pause].SetActive(false);
									ClearInvoke_RefreshMiniGameState();
									// With -1 the first tick always sees a phase change, so the
									// bullet schedule cancelled just above starts again even if
									// the phase is unchanged; this relies on no phase idx being
									// -1.
									prevTimePhase = -1;
									// Calls RefreshMiniGameState at once and then every second.
									InvokeRepeating(
										"RefreshMiniGameState",
										0,
										1
										);
								}
								break;
							}
						case GameStep.GameEnd:
							{
								// Time is frozen, the repeating invokes are cancelled and all
								// spawned objects removed; the result panel stays open until a
								// button leaves the page.
								Time.timeScale = 0;
								listObj[(int)eUIObj.obj_p_result].SetActive(true);
								ClearInvoke_RefreshMiniGameState();
								ClearObject_List();
								break;
							}
						case GameStep.Pause:
							{
								// Pause only freezes time and shows the overlay; CurGameStep keeps
								// its value and the invokes are not cancelled.
								Time.timeScale = 0;
								listObj[(int)eUIObj.obj_p_pause].SetActive(true);
								break;
							}
					}
				});
		}

		//=> 초기화 함수
		void InitData()
		{
			cleinfield_HP_Cur = cleinfield_HP_Max ;
			passedTime = 0;
			countCatchMissale = 0;
			prevTimePhase = 0;
			curTimePhase = 0;
			missaileDamage = 0;
			UpdatePassedTime();
			// missaileDamage was zeroed above, so this call deals no damage and only redraws the
			// bar at full.
			UpdateCleinFieldHP();
			UpdateCatchMissileCount();
			ClearInvoke_RefreshMiniGameState();
			ClearObject_List();
		}

		//=>겹치는 반복호출 제거
		void ClearInvoke_RefreshMiniGameState()
		{
			// Cancels both repeating invokes so a later InvokeRepeating does not stack a second
			// schedule.
			if(IsInvoking("RefreshMiniGameState"))
			CancelInvoke("RefreshMiniGameState");
			
			if(IsInvoking("SetFireBullet"))
			CancelInvoke("SetFireBullet");
		}

		void ClearObject_List()
		{
			poolManager.ClearAllObject();
			// Each child is deactivated before Destroy because Destroy takes effect later in the
			// frame; for the same reason childCount does not shrink during the loop, so indexing
			// by i reaches every child.
			for (int i = 0; i < container.childCount; i++)
			{
				Transform tr = container.GetChild(i);
				if (tr == null) continue;
				tr.gameObject.SetActive(false);
				Destroy(tr.gameObject);
			}
		}

		/// <summary>
		/// Each page open starts a fresh round through OpenMinigame2.
		/// </summary>
		public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
		{
			OpenMinigame2();
		}

#region Treat Methods

		/// <summary>
		/// UI오브젝트 검출
		/// </summary>
		void InitUIObj()
		{
			GameObject viewGO = gameObject.Child("view");
			// Names starting with tex_p pass this filter but match no branch below, so they are
			// not stored.
			var UIObj = from x in viewGO.Descendants()
						where x.name.StartsWith("btn_p_") ||
						x.name.StartsWith("label_p_") ||
						x.name.StartsWith("obj_p_") ||
						x.name.StartsWith("spr_p_") ||
						x.name.StartsWith("tex_p") ||
						x.name.StartsWith("pgs_p_")
						select x;

			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listProgressBar.Clear();

			// Lists are filled in the order Descendants yields the objects, which is what the enum
			// indices rely on.
			foreach (var item in UIObj)
			{
				if (item.name.StartsWith("btn_p_"))
				{
					UIButton btn = item.GetComponent<UIButton>();
					listBtn.Add(btn);
				}

				else if (item.name.StartsWith("spr_p"))
				{
					UISprite spr = item.GetComponent<UISprite>();
					listSprite.Add(spr);
				}

				else if (item.name.StartsWith("label_p_"))
				{
					UILabel lbl = item.GetComponent<UILabel>();
					listLabel.Add(lbl);
				}

				else if (item.name.StartsWith("obj_p_"))
				{
					listObj.Add(item);
				}

				else if (item.name.StartsWith("pgs_p_") )
				{
					UIProgressBar pgs = item.GetComponent<UIProgressBar>();
					listProgressBar.Add(pgs);
				}
			}
		}

		/// <summary>
		/// 버튼 이벤트 처리
		/// </summary>
		void TreatBtnClick()
		{
			//=> 포즈 버튼
			listBtn[(int)eUIBtn.btn_p_pause]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// ThrottleFirst drops further clicks for half a second after one is taken;
					// every button here is throttled the same way.
					MessageBroker
						.Default
						.Publish(new Msg_MiniGame2
						{
							gameStep = GameStep.Pause
						});
				});

			//=> 리플레이 버튼
			listBtn[(int)eUIBtn.btn_p_replay]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// Replay resumes from the pause overlay without resetting score, time or HP.
					MessageBroker
						.Default
						.Publish(new Msg_MiniGame2
						{
							gameStep = GameStep.GamePlaying
						});
				});

			//=>stop 버튼
			listBtn[(int)eUIBtn.btn_p_giveup]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// Give-up first ends the round, freezing time and clearing objects, then asks
					// for confirmation in a yes/no popup.
					MessageBroker
						.Default
						.Publish(new Msg_MiniGame2
						{
							gameStep = GameStep.GameEnd
						});

					PopupBase<PopupYesNo>
						.Instance.TITLE = Localization.Get("ui_1221", true);
					PopupBase<PopupYesNo>
						.Instance.TEXT = Localization.Get("ui_1220", true);
					PopupBase<PopupYesNo>
						.Instance.OnYes = new Action(() =>
						{
							// Yes leaves the page for the lobby.
							listObj[(int)eUIObj.obj_p_pause].SetActive(false);
							TreatGameResult();
						});
					PopupBase<PopupYesNo>
						.Instance.OnNo = new Action(() =>
						{
							// No hides both overlays and resumes; GamePlaying restarts the tick
							// and bullet fire, but objects cleared by GameEnd are not restored.
							listObj[(int)eUIObj.obj_p_pause].SetActive(false);
							listObj[(int)eUIObj.obj_p_result].SetActive(false);
							MessageBroker
								.Default
								.Publish(new Msg_MiniGame2
								{
									gameStep = GameStep.GamePlaying
								});
						});
					string Title = Localization.Get("ui_1218", true);
					string content = Localization.Get("ui_1219", true);
					PopupBase<PopupYesNo>
					  .Instance
					  .Open(content, Title);
				});

			//=> 게임 종료 화면 확인 버튼
			listBtn[(int)eUIBtn.btn_p_resultok]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					// Both result buttons leave the page the same way.
					TreatGameResult();
				});

			//=> 게임 종료 화면 취소(X) 버튼
			listBtn[(int)eUIBtn.btn_p_resultcancel]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					TreatGameResult();
				});
		}

		void SetSpawnerData()
		{
			// Looks up spawner_00 through spawner_17 under group_spawn_position; D2 pads the index
			// to two digits, e.g. 7 becomes spawner_07, and missing names are skipped.
			GameObject spawnerGroup = gameObject.Child("view/group_spawn_position");
			for (int i = 0; i < COUNT_MAX_SPAWNER; i++)
			{
				GameObject item = spawnerGroup.Child(string.Format(NAME_SPAWNNER_FORMAT, i.ToString("D2")));
				if (item == null) continue;
				listSpawnPosTr.Add(item.transform);
			}
		}

#endregion

#region GamePlayingControllers

		/// <summary>
		/// 인게임 미니게임 2 오픈시 초기화 처리
		/// </summary>
		void OpenMinigame2()
		{
			// HP is filled before Init is published; InitData sets it again.
			cleinfield_HP_Cur = cleinfield_HP_Max;
			MessageBroker
			.Default
			.Publish(
				new Msg_MiniGame2
				{
					gameStep = GameStep.Init
				}
				);
		}

		/// <summary>
		/// 게임 시작 전 카운트다운 코루틴
		/// </summary>
		/// <param name="_StartTime"></param>
		/// <returns></returns>
		IEnumerator StartPreTimer(int _StartTime)
		{
			// With _StartTime 3 the labels show 3, 2, 1, then Start at 0, one second apart; after
			// the wait following Start the value hits -1, the overlay hides and GamePlaying is
			// published, so play begins about four seconds in.
			listObj[(int)eUIObj.obj_p_precount].SetActive(true);
			WaitForSeconds wfs = new WaitForSeconds(1);
			while (_StartTime > -1)
			{
				SetTimerLabel(_StartTime);
				PlayTimerSound(_StartTime);
				yield return wfs;
				_StartTime--;
				if (_StartTime == -1)
				{
					listObj[(int)eUIObj.obj_p_precount].SetActive(false);
					MessageBroker
						.Default
						.Publish(
							new Msg_MiniGame2
							{
								gameStep = GameStep.GamePlaying
							}
							);
				}
			}
		}

		/// <summary>
		/// 타이머 라벨 갱신
		/// </summary>
		/// <param name="_Time"></param>
		void SetTimerLabel(int _Time)
		{
			string strTime = string.Empty;
			// Zero shows Start instead of a number.
			if (_Time > 0)
			{
				strTime = _Time.ToString();
			}
			else
			{
				strTime = "Start";
			}
			listLabel[(int)eUILabel.label_p_precount1].text = strTime;
			listLabel[(int)eUILabel.label_p_precount2].text = strTime;
			listLabel[(int)eUILabel.label_p_precount3].text = strTime;
		}

		//=> 타이머 사운드 재생 메서드
		void PlayTimerSound(int time)
		{
			string strSfxName = "";
			// Matches SetTimerLabel: positive counts play the count sound, zero plays the start
			// sound.
			if (time > 0)
			{
				strSfxName = "minigame_count";
			}
			else
			{
				strSfxName = "minigame_start";
			}
			MessageBroker
				.Default
				.Publish(
					new EffectSoundManager.MsgEffectSound
					{
						//=> 재생하고자 하는 사운드 파일 이름 전달
						fileName = strSfxName
					});
		}

		/// <summary>
		/// 로비로 돌아가는 처리
		/// </summary>
		void TreatGameResult()
		{
			//=>Lobby로 돌아가는 메세지큐 실행
			MessageBroker
				.Default
				.Publish(new MsgMainLobbyChangePage()
				{
					ChangeToPage = PageName.Base
				});
			// Hiding the overlays and restoring time happen in DeActiveObj, after the lounge data
			// reply when a lobby scene exists.
			DeActiveObj();
		}

		/// <summary>
		/// 게임 끝난 후 보여지는 화면
		/// </summary>
		void ShowGameResult()
		{
			// Without a lobby scene instance the result is shown from local data only, with no
			// reward request.
			if (scene_mainlobby.Instance == null)
			{
				listLabel[(int)eUILabel.label_p_highscore].text = "Local Play";
				listLabel[(int)eUILabel.label_p_score].text = countCatchMissale.ToString();
				listLabel[(int)eUILabel.label_p_reward].text = "Local Play";
				listObj[(int)eUIObj.obj_p_result].SetActive(true);
				return;
			}
			
			// Sends the catch count; the callback gets the reward type, idx, count and best score,
			// fills the result labels and shows the panel.
			scene_mainlobby.Instance.packetManager.Base_Request_GetMiniGame2Reward(
				countCatchMissale,
				(Type,Idx,Count,BestScore) =>
				{
					string icon_key = string.Empty;
					string icon_atlasname = string.Empty;
					string icon_type = string.Empty;
					SQLMainLobbyQuery.GetRewardImg(Type, Idx, ref icon_key, ref icon_atlasname, ref icon_type);
					if (icon_type == "texture")
					{
						GameObject rewardicon_go = listSprite[(int)eUISprite.spr_p_rewardicon].gameObject;
						int _width = listSprite[(int)eUISprite.spr_p_rewardicon].width;
						int _height = listSprite[(int)eUISprite.spr_p_rewardicon].height;
						// The sprite is hidden behind a UITexture of the same size when the reward
						// icon is a texture; the texture is reused by later results.
						listSprite[(int)eUISprite.spr_p_rewardicon].enabled = false;
						UITexture tex_rewardicon = rewardicon_go.GetComponent<UITexture>();
						if (tex_rewardicon == null)
						{
							tex_rewardicon = rewardicon_go.gameObject.AddComponent<UITexture>();
							tex_rewardicon.width = _width;
							tex_rewardicon.height = _height;
						}
						tex_rewardicon.enabled = true;
						tex_rewardicon.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture2D>(icon_key);
					}
					else
					{
						// For a non-texture reward any texture left from an earlier result is
						// hidden and the sprite is shown by name.
						UITexture tex_old = listSprite[(int)eUISprite.spr_p_rewardicon].GetComponent<UITexture>();
						if (tex_old != null) tex_old.enabled = false;
						listSprite[(int)eUISprite.spr_p_rewardicon].enabled = true;
						listSprite[(int)eUISprite.spr_p_rewardicon].spriteName = icon_key;
					}
					listLabel[(int)eUILabel.label_p_highscore].text = BestScore.ToString();
					listLabel[(int)eUILabel.label_p_score].text = countCatchMissale.ToString();
					// Count is shown with an X prefix, e.g. 3 becomes X3.
					listLabel[(int)eUILabel.label_p_reward].text = "X" + Count.ToString();
					listObj[(int)eUIObj.obj_p_result].SetActive(true);

				});

		}

		/// <summary>
		/// 라운지 데이터 요청 후 결과 및 일시정지 화면 비활성화
		/// </summary>
		void DeActiveObj()
		{
			// Without a lobby scene the overlays hide and time resumes at once; otherwise this
			// waits for the lounge data reply, then also opens the lounge popup.
			if (scene_mainlobby.Instance == null)
			{
				listObj[(int)eUIObj.obj_p_result].SetActive(false);
				listObj[(int)eUIObj.obj_p_pause].SetActive(false);
				Time.timeScale = 1f;
				return;
			}
			scene_mainlobby
				.Instance
				.packetManager
				.Base_Request_LoungeServerData(() =>
				{
					listObj[(int)eUIObj.obj_p_result].SetActive(false);
					listObj[(int)eUIObj.obj_p_pause].SetActive(false);
					MessageBroker.
					Default
					.Publish(new Msg_PopupOpen_Lounge()
					{

					});
					Time.timeScale = 1f;
				});
		}

		//=> 클라인의 필드에 미사일 데미지 입는 함수
		void UpdateCleinFieldHP()
		{
			// HP may go below zero; nothing clamps it.
			cleinfield_HP_Cur -= missaileDamage ;

			//=> 클라인의 필드 남은 체력 계산식
			float progress = 0;
			// Progress is the remaining fraction, e.g. 250 of 1000 gives 0.25 and the label 25; it
			// stays 0 once HP is at or below zero or the max is not positive.
			if (cleinfield_HP_Cur > 0 && cleinfield_HP_Max > 0)
			{
				progress = (float)cleinfield_HP_Cur / (float)cleinfield_HP_Max;
			}

			// Truncates, so 0.999 shows 99.
			int value = (int)(progress * 100);
			listLabel[(int)eUILabel.label_p_clein_field_rate].text = value.ToString();
			listProgressBar[(int)eUIProgress.pgs_p_remain_clein_field].value = progress;
			
			//=> 클라인의 필드 체력이 다 사라지면 게임 종료
			if (progress <= 0)
			{
				// At zero the round ends: GameEnd freezes time and clears objects, then the reward
				// result is requested.
				MessageBroker
					.Default
					.Publish(
						new Msg_MiniGame2
						{
							gameStep = GameStep.GameEnd
						}
						);
				// Set here because the GameEnd handler does not set CurGameStep.
				CurGameStep = GameStep.GameEnd;
				ShowGameResult();
			}
		}

		/// <summary>
		/// 게임 중일 때 반복 호출되는 게임의 상태 갱신 메서드
		/// </summary>
		void RefreshMiniGameState()
		{
			// Ticks arriving when CurGameStep is not GamePlaying are ignored.
			if (CurGameStep != GameStep.GamePlaying)
				return;

			// One call per second, so passedTime counts survival seconds.
			passedTime++;
			UpdatePassedTime();
			SetTimePhase_FromPassedTime();
			SetGameData_FromTimePhase();
		}

		/// <summary>
		/// 생존시간 라벨 갱신
		/// </summary>
		void UpdatePassedTime()
		{
			listLabel[(int)eUILabel.label_p_remain_time].text = passedTime.ToString();
		}

		/// <summary>
		/// 획득 미사일 라벨 갱신
		/// </summary>
		void UpdateCatchMissileCount()
		{
			listLabel[(int)eUILabel.label_p_enemy_count].text = countCatchMissale.ToString();
		}

		/// <summary>
		/// 생존 시간으로부터 생존 페이즈 주기 전환
		/// </summary>
		void SetTimePhase_FromPassedTime()
		{
			// Takes the first row whose time is at least passedTime, e.g. with times 10, 30 and 60
			// a passedTime of 12 picks the 30 row; past the last time no row matches and the
			// previous settings stay.
			for (int i=0; i<listSQLData.Count ; i++)
			{
				// Null or empty rows are skipped.
				if (listSQLData[i] == null || listSQLData[i].listReturn == null || listSQLData[i].listReturn.Count <= 0) continue;
				if ( passedTime <= listSQLData[i].listReturn[(int)SQL_Index.time] )
				{
					curTimePhase = listSQLData[i].listReturn[(int)SQL_Index.idx];
					Speed_bullet = listSQLData[i].listReturn[(int)SQL_Index.missile_duration];
					missile_firePerSecond = listSQLData[i].listReturn[(int)SQL_Index.missile_count];
					missaileDamage = listSQLData[i].listReturn[(int)SQL_Index.missile_damage];
					break;
				}
			}
		}

		/// <summary>
		/// 생존 페이즈 주기로부터 나타나는 게임 데이터 변환
		/// </summary>
		void SetGameData_FromTimePhase()
		{
			// Bullet firing is rescheduled only when the phase changes.
			if (prevTimePhase == curTimePhase) return;

			//=> 탄 발사 주기 설정
			float repeatRate = 1 / missile_firePerSecond;
			if (IsInvoking("SetFireBullet"))
			{
				CancelInvoke("SetFireBullet");
			}
			InvokeRepeating(
				"SetFireBullet",
				0,
				repeatRate
				);

			prevTimePhase = curTimePhase;
		}

		/// <summary>
		/// 지정된 리스폰 장소 중 랜덤한 장소로부터 미사일 발사
		/// </summary>
		void SetFireBullet()
		{
			// The bullet starts near a random spawner and travels to the local origin; parenting
			// it to container lets ClearObject_List remove it.
			Vector3 spawnPos = GetSuppleSpawnPos(GetRandomSpawnPos().transform.localPosition);
			MiniGame2_Bullet item = poolManager.Copy_FromPooling<MiniGame2_Bullet>(MiniGame2_PoollingManager.ObjType.Bullet);
			// Null means the pool handed out nothing, and no bullet is fired.
			if (item == null) return;
			item.transform.parent = container;
			item.SetGoalPosTarget(Speed_bullet, spawnPos, Vector3.zero);
		}

		/// <summary>
		/// 날아온 적 위치에 조준선 보여지는 함수
		/// </summary>
		/// <param name="_targetPos"></param>
		void SetGuideArrow(Vector3 _targetPos)
		{
			// The guide arrow runs the other way, from the origin to the target position.
			MiniGame2_GuideArrow item = poolManager.Copy_FromPooling<MiniGame2_GuideArrow>(MiniGame2_PoollingManager.ObjType.GuideArrow);
			if (item == null) return;
			item.transform.parent = container;
			item.SetGoalPosTarget(SPEED_GUIDE_ARROW, Vector3.zero, _targetPos);
		}
		void SetTargetAim(Vector3 _targetPos)
		{
			// Target aims and explosion effects are placed at the requested position and parented
			// to container for cleanup.
			MiniGame2_TargetAim item = poolManager.Copy_FromPooling<MiniGame2_TargetAim>(MiniGame2_PoollingManager.ObjType.TargetAim);
			if (item == null) return;
			item.transform.parent = container;
			item.SetTargetPos(_targetPos);
		}
		void SetTargetExplosionFX(Vector3 _targetPos)
		{
			MiniGame2_ExplosionFX item = poolManager.Copy_FromPooling<MiniGame2_ExplosionFX>(MiniGame2_PoollingManager.ObjType.ExplosionFX);
			if (item == null) return;
			item.transform.parent = container;
			item.SetTargetPos(_targetPos);
		}
		Transform GetRandomSpawnPos()
		{
			// Random.Range with ints excludes the max, so any listed spawner can be picked; at
			// least one spawner must have been found or the index is out of range.
			Transform returnTr = listSpawnPosTr[UnityEngine.Random.Range(0, listSpawnPosTr.Count)];
			return returnTr;
		}

		/// <summary>
		/// 랜덤 위치 보정용 
		/// </summary>
		/// <param name="_spawnPos"></param>
		/// <returns></returns>
		Vector3 GetSuppleSpawnPos(Vector3 _spawnPos)
		{
			// Adds jitter to x and y and drops z to 0, e.g. a spawner at (300, 200) yields x from
			// 200 to 399.
			var returnPos = new Vector3(
				_spawnPos.x + GetRandonValue(),
				_spawnPos.y + GetRandonValue()
				);
			return returnPos;
		}

		float GetRandonValue()
		{
			// Integer overload: returns a whole number from -100 to 99, converted to float.
			return UnityEngine.Random.Range(-100, 100);
		}

#endregion

	}
}
