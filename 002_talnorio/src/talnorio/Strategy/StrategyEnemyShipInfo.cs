/*
 * Panel for a selected enemy fleet on the strategy map. Refresh fills it from the local tables and
 * battle JSON with name, images, level, time limit, rewards and nanomaterial cost, and decides
 * whether an attack is allowed. On click, an allowed attack sends the own ship toward the node and
 * switches StrategyMain to MoveMyShip. Otherwise the panel warns when nanomaterial is short,
 * clears the selection and returns to SelectMyShip. Init must run first, because it stores the
 * StrategyMain and subscribes the click and animation watchers. Refresh sets isNewInfo, and the
 * watcher then calls OnEndEnemyShipInfoAni once the Animation stops.
 */
using System;
using UnityEngine;
using talnorio.Global.UI;
using talnorio.Global.Model;
using talnorio.Global.Net;
using talnorio.Mainlobby;
using talnorio.Naming;
using static talnorio.Battle.scene_battle;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using talnorio.Global.Util;

using UniRx;
using UniRx.Triggers;
using arpeggio.net;

using System.Linq;
using talnorio.databox;
using talnorio.Global;

namespace talnorio.Strategy
{
	public class StrategyEnemyShipInfo : MonoBehaviour
	{
		[SerializeField] UILabel timeLimitLabel;
		[SerializeField] UILabel mNameLabel;
		[SerializeField] UILabel sNameLabel;		
		[SerializeField] UILabel mTypeLabel;
		[SerializeField] UILabel levelLabel;
		[SerializeField] UITexture shipImg;
		[SerializeField] UITexture charImg;
		[SerializeField] GameObject charImgObj;
		[SerializeField] GameObject startBattle;
		[SerializeField] UILabel startBattleOn;
		[SerializeField] UILabel startBattleOff;
		[SerializeField] UILabel pointLabel;
		[SerializeField] UISprite pointImg;
		[SerializeField] GameObject scrollObj;
		[SerializeField] GameObject gridObj;

		StrategyMain ctrl;
		/// <summary>
		/// Set by Refresh; selects which branch the start button takes.
		/// </summary>
		bool isAbleAtk = false;
		/// <summary>
		/// Kept from the last Refresh for the click handler, so Refresh must run before a click is
		/// handled.
		/// </summary>
		GameObject posObj;
		GameObject myShipObj;
		GameObject enemyShipObj;
		/// <summary>
		/// Raised by Refresh and cleared by the Init watcher after it reports the animation end.
		/// </summary>
		bool isNewInfo = false;
		
	 	public void Update()
		{
		}

		public void Init(StrategyMain _ctrl)
		{
			ctrl = _ctrl;

			// Clicks pass only while the UIButton is enabled (see SetEnable). ThrottleFirst drops
			// further clicks for 0.5 seconds after one is accepted.
			startBattle.OnClickAsObservable()
					   .Where(_ => startBattle.GetComponent<UIButton>().enabled == true)
					   .ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
			{
				// 전투
				if (isAbleAtk == true)
				{
					// The current node marker, arrow and moveable markers are hidden before the
					// new destination is set.
					StrategyMyShip myShip = myShipObj.GetComponent<StrategyMyShip>();
					myShip.HideCurNode();
					myShip.HideArrow();
					myShip.CurPosObj.GetComponent<StrategyShipPos>().HideMoveable();

					myShip.SetMovePositon(posObj);

                    ctrl.ChangeState(MainStateType.MoveMyShip);
					gameObject.SetActive(false);
				}
				// 전투 불가
				else
				{
					// Checked against the cost Refresh wrote into pointLabel. The voice line and
					// popup appear only when nanomaterial is short; other blocked cases, such as
					// an out-of-range node, go straight to the reset below.
					JObject finance = JObject.Parse( databox.Core.data["finance"].ToString() );					
					// 재료 없음
					if (finance.Value<int>("nanomaterial") < int.Parse(pointLabel.text))
					{
						var battleData = JToken.Parse(databox.Core.data["battle"].Value);
						// The voice line is chosen by the first ship of the first own fleet in the
						// battle data.
						var myShipIdx = (int)battleData["strategy"]["my_fleet"][0]["ship_info"][0]["idx"];

						long myStrategyShipIdx = myShipIdx;

						string query = "select lack_nanomaterial from voice_info where idx = '" + myStrategyShipIdx + "'";
						MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql(){query = query, randomResult = false});

						PopupOk.Instance.TITLE = Localization.Get("ui_101");
						PopupOk.Instance.TEXT = Localization.Get("ui_655");
						PopupOk.Instance.OnOk = () =>
						{
						};
						PopupOk.Instance.Open();
					}
										
                    ctrl.OnSelectPosNode(null);
					ctrl.ChangeState(MainStateType.SelectMyShip);
				}
				
				// Sent on both branches, identifying the button by its hierarchy path.
				MessageBroker.Default.Publish(new ControllerDialog.MsgResume() { btnFullPath = startBattle.GetHierarchy("/") });
			});

			// 필요 포인트 이미지 삽입.
			DataTable result = Singleton<SqliteDBMgr>.Instance.Execute("SELECT img FROM currency_info WHERE idx = 102");

			// The cost icon sprite comes from a fixed currency_info row, read once in Init.
			pointImg.spriteName = result[0]["img"].ToString();
			
			this.UpdateAsObservable().Where(_ => isNewInfo == true).Subscribe(_ =>
			{
				// Polled each frame only while isNewInfo is set; the end callback fires once, on
				// the first frame the animation is no longer playing.
				if (GetComponent<Animation>().isPlaying == false)
				{
					isNewInfo = false;
					ctrl.OnEndEnemyShipInfoAni();
				}
			});
		}

		public void SetEnable(bool _isEnable)
		{
			startBattle.GetComponent<UIButton>().enabled = _isEnable;
		}

		public void Refresh(StrategyMainGui _mainCtrl, GameObject _posObj, GameObject _myShipObj, GameObject _enemyShipObj)
		{
			isNewInfo = true;

			posObj = _posObj;
			myShipObj = _myShipObj;
			enemyShipObj = _enemyShipObj;

			var posCtrl = posObj.GetComponent<StrategyShipPos>();
			var myShipCtrl = myShipObj.GetComponent<StrategyMyShip>();
			var enemyShipCtrl = enemyShipObj.GetComponent<StrategyEnemyShip>();
			
			// Destroy is deferred to the end of the frame. DetachChildren removes the old reward
			// items from the grid at once, so the reposition below sees only the new ones.
			foreach (Transform child in gridObj.transform) 
			{
			   GameObject.Destroy(child.gameObject);
			}
			gridObj.transform.DetachChildren();

			{
				// 이름
				DataTable result = Singleton<SqliteDBMgr>.Instance.Execute("SELECT t." + Localization.language + " AS m_name, st." + Localization.language + " AS s_name, ut." + Localization.language + " AS s_t_name, i.class, i.MM_model_2d, i.model_2D_strategy FROM ship_info AS i LEFT JOIN MM_text AS t ON i.mentalmodel_name = t.code LEFT JOIN ship_text AS st ON i.ship_name = st.code LEFT JOIN ui_text AS ut ON i.class_name = ut.code WHERE i.idx = " + enemyShipCtrl.Data.Value<long>("ship_idx"));
				
				// A portrait path of "none" hides the character image instead of loading it.
				if (result[0]["MM_model_2d"].ToString() == "none")
				{
					charImgObj.SetActive(false);
				}
				else
				{
					charImgObj.SetActive(true);
				
					charImg.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(result[0]["MM_model_2d"].ToString());
				}
								
				shipImg.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(result[0]["model_2D_strategy"].ToString());

				sNameLabel.text = result[0]["s_name"].ToString();
				mNameLabel.text = result[0]["m_name"].ToString();
				mTypeLabel.text = result[0]["class"].ToString();

				// The level comes from the ship at fleet_pos 0; Single throws unless exactly one
				// ship has that position.
				var shipData = (enemyShipCtrl.Data["ship_info"] as JArray).Single(data => data.Value<int>("fleet_pos") == 0);
				levelLabel.text = shipData.Value<string>("level");
			}

			{
				// 보상, Time Limit
				DataTable result = Singleton<SqliteDBMgr>.Instance.Execute("SELECT reward1_type, reward1_idx, reward1_count, reward2_type, reward2_idx, reward2_count, reward3_type, reward3_idx, reward3_count, reward4_type, reward4_idx, reward4_count, reward5_type, reward5_idx, reward5_count, reward6_type, reward6_idx, reward6_count, reward7_type, reward7_idx, reward7_count, reward8_type, reward8_idx, reward8_count, reward9_type, reward9_idx, reward9_count, reward10_type, reward10_idx, reward10_count, reward11_type, reward11_idx, reward11_count, reward12_type, reward12_idx, reward12_count, limit_time FROM fleet_info WHERE idx = " + enemyShipCtrl.Data.Value<long>("fleet_idx"));

				// limit_time is shown divided by 60 with integer division, so 150 displays 2.
				timeLimitLabel.text = ((int.Parse(result[0]["limit_time"].ToString()) / 60)).ToString();
			
				// Up to 12 reward slots. Type 0 is skipped, types 1 to 3 each add the same reward
				// item, and other types add nothing.
				for (int i = 0; i < 12; i++)
				{
					string prefix = "reward" + (i + 1);

					int type = int.Parse(result[0][prefix + "_type"].ToString());

					switch (type)
					{
						case 0:
							continue;

						case 1:
						{
							// 보상 아이콘 리로드.
							var newReward = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/rewardItem");
							newReward.transform.parent = gridObj.transform;
							newReward.transform.localScale = Vector3.one;
							newReward.transform.localPosition = Vector3.zero;

							// Hooked to the list's scroll view so dragging a reward item scrolls
							// the list.
							newReward.GetComponentInChildren<UIDragScrollView>().scrollView = scrollObj.GetComponent<UIScrollView>();

							var rewardCtrl = newReward.GetComponent<StrategyResultItem>();
							rewardCtrl.Reflesh(_mainCtrl, int.Parse(result[0][prefix + "_type"].ToString()), long.Parse(result[0][prefix + "_idx"].ToString()), int.Parse(result[0][prefix + "_count"].ToString()), StrategyResultItem.BadgeType.None);
							rewardCtrl.SetVisibleCnt(false);
						}
						break;

						case 2:
						{
							// 보상 아이콘 리로드.
							var newReward = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/rewardItem");
							newReward.transform.parent = gridObj.transform;
							newReward.transform.localScale = Vector3.one;
							newReward.transform.localPosition = Vector3.zero;

							newReward.GetComponentInChildren<UIDragScrollView>().scrollView = scrollObj.GetComponent<UIScrollView>();

							var rewardCtrl = newReward.GetComponent<StrategyResultItem>();
							rewardCtrl.Reflesh(_mainCtrl, int.Parse(result[0][prefix + "_type"].ToString()), long.Parse(result[0][prefix + "_idx"].ToString()), int.Parse(result[0][prefix + "_count"].ToString()), StrategyResultItem.BadgeType.None);
							rewardCtrl.SetVisibleCnt(false);
						}
						break;

						case 3:
						{
							// 보상 아이콘 리로드.
							var newReward = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/rewardItem");
							newReward.transform.parent = gridObj.transform;
							newReward.transform.localScale = Vector3.one;
							newReward.transform.localPosition = Vector3.zero;

							newReward.GetComponentInChildren<UIDragScrollView>().scrollView = scrollObj.GetComponent<UIScrollView>();

							var rewardCtrl = newReward.GetComponent<StrategyResultItem>();
							rewardCtrl.Reflesh(_mainCtrl, int.Parse(result[0][prefix + "_type"].ToString()), long.Parse(result[0][prefix + "_idx"].ToString()), int.Parse(result[0][prefix + "_count"].ToString()), StrategyResultItem.BadgeType.None);
							rewardCtrl.SetVisibleCnt(false);
						}
						break;
					}
				}

				// The cost is summed over the own fleet's live ships. Both the check below and the
				// click handler parse it back from pointLabel.
				int needNanomaterial = Fuc.GoBattleRequireNanomaterial(myShipCtrl.Data["ship_info"] as JArray);
				pointLabel.text = needNanomaterial.ToString();
			}
			
			if (enemyShipObj != null)
			{
				gridObj.GetComponent<UIGrid>().Reposition();
				scrollObj.GetComponent<UIScrollView>().ResetPosition();
				scrollObj.GetComponent<UIPanel>().Refresh();
			}		

			// 함선에 이동 범위가 설정되있는지 확인.
			JObject finance = JObject.Parse( databox.Core.data["finance"].ToString() );			
			// An attack is allowed only when the node is in the ship's move range and nanomaterial
			// covers the cost. With a cost of 30 and 25 in stock, the button shows its off look
			// and isAbleAtk is false, but it stays clickable so the shortage popup can appear.
			if (myShipCtrl.IsMoveAble(posCtrl.Idx) == true && finance.Value<int>("nanomaterial") >= int.Parse(pointLabel.text))
			{
				startBattleOn.enabled = true;
				startBattleOff.enabled = false;

				startBattle.GetComponent<UISprite>().spriteName = "Button_Basic_00";
				// normalSprite is swapped along with spriteName so hover and press states return
				// to the matching look.
				startBattle.GetComponent<UIButton>().normalSprite = "Button_Basic_00";
				isAbleAtk = true;
			}
			else
			{
				startBattleOn.enabled = false;
				startBattleOff.enabled = true;

				startBattle.GetComponent<UISprite>().spriteName = "Button_Basic_01";
				startBattle.GetComponent<UIButton>().normalSprite = "Button_Basic_01";
				isAbleAtk = false;
			}
		}
	}
}
