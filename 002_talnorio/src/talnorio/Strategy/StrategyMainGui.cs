/*
 * Base NGUI controller for the strategy map: it holds the HUD panel objects and offers protected
 * helpers that drive their components. Awake wires the back, retreat and pause buttons through
 * UniRx, each filtered by its UIButton.enabled flag and throttled, so SetEnable decides whether
 * clicks get through. StrategyData's rootBattleData is the shared state: the back button saves it,
 * turn and reward values are read from and written to its "strategy" object, and ShowResult builds
 * the reward request from it. StrategyEnd may insert a story prefab before ShowResult, which then
 * hands the server's reply to the StrategyResult component.
 */
namespace talnorio.Strategy
{
	using UnityEngine;
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using UniRx;
	using UniRx.Triggers;
	using arpeggio.net.protocol;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using static talnorio.Global.ControllerDialog;

	public class StrategyMainGui : MonoBehaviour {

		[SerializeField] protected GameObject uiRootObj;
		[SerializeField] protected UILabel stageName;
		[SerializeField] protected GameObject backBtn;
		[SerializeField] protected GameObject retreatBtn;
		[SerializeField] protected GameObject pauseBtn;
		[SerializeField] protected GameObject turnAni;
		[SerializeField] protected GameObject turnInfo;
		[SerializeField] protected GameObject myShipInfo;
		[SerializeField] protected GameObject enemyShipInfo;
		[SerializeField] protected GameObject shipInfoForm;
		[SerializeField] protected GameObject rewardForm;
		[SerializeField] protected List<GameObject> rewardObjList;
		[SerializeField] protected List<UILabel> rewardTextList;
		[SerializeField] protected GameObject pauseInfo;
		[SerializeField] protected GameObject fleetPlacement;
		[SerializeField] protected GameObject result;
		[SerializeField] protected GameObject itemInfo;
		[SerializeField] protected GameObject sceneFadeInOut;

		[SerializeField] protected AudioClip selectMyShipSound;

		/// <summary>
		/// It starts as true; the two-argument SetEnable stores its flag here, and OnPauseBtn
		/// toggles from it.
		/// </summary>
		protected bool isEnable = true;

		protected virtual void Awake()
		{
			// ThrottleFirst passes the first click and drops further ones for 0.5 seconds, so a
			// double tap sends the save only once.
			backBtn
					.OnClickAsObservable()
					.Where(_ => backBtn.GetComponent<UIButton>().enabled)
					.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_=>{
						// is_save is set before SendData so that the flag goes out with this
						// upload.
						Singleton<StrategyData>.Instance.rootBattleData["is_save"] = 1;
						Singleton<StrategyData>.Instance.SendData();
						Fuc.GoLobby();
					});
			retreatBtn
					.OnClickAsObservable()
					.Where(_ => retreatBtn.GetComponent<UIButton>().enabled)
					.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_=>{
						Fuc.GoLobbyPopup();
					});
			pauseBtn
					.OnClickAsObservable()
					.Where(_ => pauseBtn.GetComponent<UIButton>().enabled)
					.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_=>{
						OnPauseBtn();
					});

			// flg only mirrors IsFreePlay: outside free play, the back and retreat buttons start
			// hidden.
			bool flg = true;
			if(Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay())
			{
				flg = true;
			}
			else
			{
				flg = false;
			}
			backBtn.SetActive(flg);
			retreatBtn.SetActive(flg);

			
			// When the tutorial reports free play, both buttons are shown; TakeUntilDestroy ends
			// the subscription together with this component.
			MessageBroker.Default.Receive<talnorio.Global.Tutorial.MsgNowIsFreePlay>().TakeUntilDestroy(this).Subscribe(_x=>{
				backBtn.SetActive(true);
				retreatBtn.SetActive(true);
			});
		}
		private void OnBackBtn()
		{
			Fuc.GoLobby();
		}
		protected virtual void OnStartBtn()
		{

		}
		protected virtual void OnPauseBtn()
		{
			pauseInfo.SetActive( true );
			// The one-argument SetEnable is empty in this class, so the toggle only takes effect
			// through an override; the pause panel is shown either way.
			SetEnable( !isEnable );
		}
		protected virtual void OnTurnBtn()
		{

		}
		protected virtual void OnSkillBtn( GameObject _obj )
		{

		}
		protected virtual void OnShipInfoFormBtn( GameObject _obj )
		{
			// turn_cnt from the shared battle data refreshes the turn display for the player's
			// side before the ship panel opens.
			var count = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("turn_cnt");
			var ti = turnInfo.GetComponent<StrategyTurnInfo>();
			ti.SetTurnCount( count, ShipType.My );

			ShowShipInfo( _obj.GetComponent<StrategyShipInfoFormBtn>().CurShip );
		}
		/// <summary>
		/// Disabling always stops the ship info panel; the ship list and reward forms are stopped
		/// too, then resumed again unless the state is DepolyShip. Enabling resumes the panel and
		/// the reward form, and the ship list outside DepolyShip.
		/// </summary>
		protected void SetEnable( bool _enable ,MainStateType _state)
		{
			isEnable = _enable;
			if(isEnable)
			{
				myShipInfo.GetComponent<StrategyShipInfo>().Resume();
				rewardForm.GetComponent<StrategyRewardForm>().Resume();
				// The ship list stays stopped during DepolyShip, as Init left it.
				if(_state != MainStateType.DepolyShip)
				{
					shipInfoForm.GetComponent<StrategyShipInfoForm>().Resume();
				}
			}
			else
			{
				shipInfoForm.GetComponent<StrategyShipInfoForm>().Stop();
				rewardForm.GetComponent<StrategyRewardForm>().Stop();
				myShipInfo.GetComponent<StrategyShipInfo>().Stop();
				if(_state != MainStateType.DepolyShip)
				{
					shipInfoForm.GetComponent<StrategyShipInfoForm>().Resume();
					rewardForm.GetComponent<StrategyRewardForm>().Resume();
				}
			}
			// These flags feed the Where filters set up in Awake, so a disabled state also blocks
			// back, retreat and pause clicks.
			pauseBtn.GetComponent<UIButton>().enabled = isEnable;
			backBtn.GetComponent<UIButton>().enabled = isEnable;
			retreatBtn.GetComponent<UIButton>().enabled = isEnable;
			enemyShipInfo.GetComponent<StrategyEnemyShipInfo>().SetEnable( _enable );
		}
		protected void HideShipInfo()
		{
			myShipInfo.SetActive(false);
			var si = myShipInfo.GetComponent<StrategyShipInfo>();
			// The panel's current ship is cleared as well as the panel being hidden.
			si.SetCurShip( null );
		}
		protected void ShowShipInfo( GameObject _obj )
		{
			// The panel is activated before SetCurShip, so the ship is set on an active object.
			myShipInfo.SetActive( true );
			var si = myShipInfo.GetComponent<StrategyShipInfo>();
			si.SetCurShip( _obj );
		}
		protected bool ShowShipSkillInfo( GameObject _obj )
		{
			return false;
		}

		protected void StrategyEnd( bool _isWin )
		{
			if( _isWin )
			{
				// Only a win in a stage whose is_playstory is 1 can show an ending story; every
				// other path goes straight to ShowResult.
				if(Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_playstory") == 1)
				{
					DataTable rows = null;
					long stageIdx;
					// A stage_idx that does not parse leaves stageIdx at 0.
					long.TryParse(Singleton<StrategyData>.Instance.rootBattleData.Value<string>("stage_idx"), out stageIdx);
					// is_hidden picks the table: 0 reads stage_info, and any other value reads
					// hiddenstage_info.
					if(Singleton<StrategyData>.Instance.rootBattleData.Value<int>("is_hidden") == 0)
					{
						rows = Singleton<SqliteDBMgr>.Instance.Execute(@"SELECT story_end FROM stage_info WHERE idx = " + stageIdx);
					}
					else
					{
						rows = Singleton<SqliteDBMgr>.Instance.Execute(@"SELECT story_end FROM hiddenstage_info WHERE idx = " + stageIdx);
					}
					// Row 0 is read without a count check, so the stage must have a row; a
					// story_end of "0" means there is no story prefab.
					if(rows[0]["story_end"].ToString() == "0")
					{
						ShowResult();
					}
					else
					{
						// Otherwise story_end is a resource name; the copy is placed at unit scale
						// under Layer_depth6 of the first UIRoot whose parent is named
						// scene_global.
						GameObject storyPrefab = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy<GameObject>(rows[0]["story_end"].ToString());
	                    UIRoot[] rootlist = UIRoot.list.Where(_x=>_x.transform.parent!=null && _x.transform.parent.name=="scene_global").ToArray();
    	                UIRoot rootlast = rootlist.FirstOrDefault();
        	            Transform depth6 = rootlast.transform.Find("Layer_depth6");
            	        storyPrefab.transform.parent = depth6;
            	        storyPrefab.transform.localScale = Vector3.one;

						// The Msg carries ShowResult as its onComplete, so the result screen
						// follows the story instead of opening at once.
						MessageBroker.Default.Publish (new Msg { 
                    		isShow = true,
                    		onComplete = () =>{ ShowResult(); }
                		});
					}
				}
				else
				{
					ShowResult();
				}
			}
			else
			{
				ShowResult();
			}
		}
		protected void ShowResult()
		{
	        // The chapter index comes from the databox "chapter" entry, which is stored as JSON
	        // text and parsed here.
	        var chapter = JToken.Parse(databox.Core.data["chapter"].Value);

            // The request body is built by string concatenation. With type 1, stage_idx 5 and
            // chapter_idx 3 it reads
            // {"battle":{"type":1,"stage_idx":5,"strategy":{"result":1}},"chapter":{"chapter_idx":3,"cmd":2}},
            // and the result sent is always 1.
            string arg = @"{ ""battle"": { ""type"": " + Singleton<StrategyData>.Instance.rootBattleData["type"] + @", ""stage_idx"": " 
            				+ Singleton<StrategyData>.Instance.rootBattleData["stage_idx"] + 
            				@", ""strategy"": { ""result"": 1 } }, ""chapter"":{ ""chapter_idx"":" + chapter.Value<string>("chapter_idx") + @", ""cmd"": 2 } }";
			// A failed REWARD query offers a retry, which asks for the reward again, as a failed
			// battle upload does.
			arpeggio.net.Connector.instance.queryGameData( arg 
                                                                       , arpeggio.net.Connector.QueryCmd.REWARD )
                                           .Subscribe( data => {
                                               // On success, the reply's resJson is parsed again
                                               // and passed, together with this controller, to the
                                               // result component.
                                               StrategyResult sr = result.GetComponent<StrategyResult>();
                                                var dataread = JToken.Parse(data.resJson.ToString());
                                                sr.SetData(this, dataread);
                                           }
                                                       , ex => {
                                           var popup = talnorio.Global.UI.PopupYesNo.Instance;
                                           popup.TITLE = "Error";
                                           popup.TEXT = "Retry Request to Server?";
                                           popup.OnYes = () => { ShowResult(); };
                                           popup.OnNo = () => { };
                                           popup.Open();
                                       });
		}
		protected void ShowFadeInOut( StrategySceneFadeInOut.FadeType _type )
		{
			// The fade object is activated for every type, but only In and Out start an animation.
			sceneFadeInOut.SetActive(true);
			switch(_type)
			{
				case StrategySceneFadeInOut.FadeType.In:
					sceneFadeInOut.GetComponent<StrategySceneFadeInOut>().StartScene();
				break;
				case StrategySceneFadeInOut.FadeType.Out:
					sceneFadeInOut.GetComponent<StrategySceneFadeInOut>().EndScene();
				break;
			}
		}
		protected void MyShipMoveEnd( List<GameObject> shipList )
		{
			// Once my ships finish moving, the list is rebuilt from shipList and then the open
			// ship panel reloads.
			ReloadShipInfoForm( shipList );
			myShipInfo.GetComponent<StrategyShipInfo>().Reload();
		}
		protected void ReloadTurnCount( ShipType _type ,int count )
		{
			var ti = turnInfo.GetComponent<StrategyTurnInfo>();
			ti.SetTurnCount( count, _type );
		}
		protected void ReloadReward()
		{
			// Each call adds a fixed 500 gold and 1 gem: stored totals of 1200 and 3 become 1700
			// and 4.
			var goldInc = 500;
			var gemInc = 1;
			var gold = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("reward_gold") + goldInc;
			var gem = Singleton<StrategyData>.Instance.rootBattleData["strategy"].Value<int>("reward_gem") + gemInc;
			// The new totals are written back into the strategy object, so the next call adds on
			// top of them.
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["reward_gold"] = gold;
			Singleton<StrategyData>.Instance.rootBattleData["strategy"]["reward_gem"] = gem;
			var sr = rewardForm.GetComponent<StrategyRewardForm>();
			sr.SetGemText( gem.ToString() );
			sr.SetGoldText( gold.ToString() );
		}
		protected void ReloadShipInfoForm( List<GameObject> shipList )
		{
			shipInfoForm.GetComponent<StrategyShipInfoForm>().Reload( shipList );
		}
		protected void PlayTrunAni( StrategyTurnAni.Type _type ,Action _del )
		{
			var pa = turnAni.GetComponent<StrategyTurnAni>();
			pa.Play( _type ,_del );
		}

		/**
		 * 外部関数
		 * */
		public virtual void SetEnable( bool _enable )
		{

		}
		public virtual void OnSelectFleetStart(GameObject _posObj)
		{
			fleetPlacement.SetActive(true);
			
			// OnSelectFleetEnd is passed as the callback; because it is virtual, an override
			// receives the chosen position and fleet index.
			fleetPlacement.GetComponent<StrategyFleetPlacement>().SetData( _posObj ,OnSelectFleetEnd);
		}
		public virtual void OnSelectFleetEnd( GameObject _posObj , int fleetIdx )
		{
			// The base version only hides the placement panel.
			fleetPlacement.SetActive(false);
		}


		/**
		 * アイテム情報表示
		 * 
		 * @para : _type -> 種別
		 * @para : _idx -> 対象データidx
		 * */
		public void ShowItemInfo( int _type, long _idx ) {
			// The panel is activated before Refresh loads the item given by _type and _idx.
			itemInfo.SetActive(true);
			itemInfo.GetComponent<StrategyItemInfo>().Refresh( _type, _idx);
		}
	}
}
