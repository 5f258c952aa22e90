/*
 * Fills a result card for one mental, showing its name, grade stars, portrait and level, and
 * drives a separate exp bar through UniRx MessageBroker messages. Awake indexes child UI objects
 * by name prefix into typed lists. SetDormitoryMentalInfo then fills the card and publishes
 * MsgInit, and RunLevelUp publishes MsgRun to start the bar animating. Level changes come back
 * through the MsgLevelUp and MsgAdjustLevelInResultMentalCard subscriptions. BlankMentalInfo shows
 * the empty state instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using Unity.Linq;
using static talnorio.Mainlobby.DormitoryLevelUp;

namespace talnorio.Mainlobby
{
	public class Result_MentalCard : MonoBehaviour 
	{
		#region Const Variable
		/// <summary>
		/// Each enum value is used as an index into the list InitUIObj fills for that prefix, so
		/// its position must match the order Descendants finds the children in; for example,
		/// label_u_name must be the first label_u_ child found.
		/// </summary>
		private enum eUILabel
		{
			label_u_name,
			label_u_level
		};
		private enum eUIObj
		{
			obj_u_empty,
			obj_u_exist,
			obj_u_expmanager
		}
		private enum eUISprite
		{
			spr_u_condition,
		}
		public enum eUITexture
		{
			tex_u_char,
		}
		#endregion

		#region Local Variable
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		/// <summary>
		/// SetDormitoryMentalInfo touches slots 0 to 4, so all five must be assigned in the
		/// inspector.
		/// </summary>
		[SerializeField] private GameObject[] arrayStar = new UnityEngine.GameObject[5];

		DormitoryLevelUp.Mental mental = new DormitoryLevelUp.Mental ();
		/// <summary>
		/// Holds the level the bar is heading to. RunLevelUp sets it, and both subscriptions use
		/// it; it stays 0 until RunLevelUp has run.
		/// </summary>
		int nowLevel = 0;
		#endregion

		/// <summary>
		/// AWake
		/// </summary>
		private void Awake()
		{
			InitUIObj();
			TreatBtnClick();

			//Enforce용
			MessageBroker.Default.Receive<MsgAdjustLevelInResultMentalCard> ().TakeUntilDestroy (this).Subscribe (_x => {
				// Sets the level label back to the target level whenever this message arrives,
				// whatever the bar currently shows.
				listLabel [(int)eUILabel.label_u_level].text = nowLevel.ToString ();
			});

			//Open LevelUp용
			MessageBroker.Default.Receive<talnorio.Battle.UI.ControllerExpBarBase.MsgLevelUp> ().TakeUntilDestroy (this)
				.Where (_x => listObj[(int)eUIObj.obj_u_expmanager].gameObject == _x.obj)
				.Subscribe (_x => {
					// Only messages from this card's own exp bar object get here. The shown level
					// is capped at nowLevel, so a currLevel of 7 with nowLevel 5 shows 5.
					int tmp = _x.currLevel > nowLevel ? nowLevel : _x.currLevel;
					listLabel [(int)eUILabel.label_u_level].text = tmp.ToString ();
				});
		}

		/// <summary>
		/// 각 오브젝트 세팅
		/// </summary>
		private void InitUIObj()
		{
			// Selects descendants whose names start with one of the handled prefixes; their order
			// here decides every list index.
			IEnumerable<GameObject> findObjList
				= from x in gameObject.Descendants()
					where x.name.StartsWith("btn_u_") ||
				  x.name.StartsWith("label_u_") ||
				  x.name.StartsWith("obj_u_") ||
				  x.name.StartsWith("spr_u_") ||
				  x.name.StartsWith("tex_u") ||
				  x.name.StartsWith("pgs_u_")
				  select x;

			// Clearing first means a repeat call rebuilds the lists instead of appending to them.
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			foreach (GameObject obj in findObjList)
			{
				if (obj.name.StartsWith("btn_u_"))
				{
					// A child that lacks the component still adds a null entry, which keeps the
					// later indexes aligned.
					UIButton tempBtn = obj.GetComponent<UIButton>();
					listBtn.Add(tempBtn);
				}
				else if (obj.name.StartsWith("label_u_"))
				{
					UILabel tempLbl = obj.GetComponent<UILabel>();
					listLabel.Add(tempLbl);
				}
				else if (obj.name.StartsWith("obj_u_"))
				{
					listObj.Add(obj);
				}
				else if (obj.name.StartsWith("spr_u_"))
				{
					UISprite tempSprite = obj.GetComponent<UISprite>();
					listSprite.Add(tempSprite);
				}
				else if (obj.name.StartsWith("tex_u_"))
				{
					UITexture tempTex = obj.GetComponent<UITexture>();
					listTexture.Add(tempTex);
				}
				else if (obj.name.StartsWith("pgs_u_"))
				{
					UIProgressBar tempBar = obj.GetComponent<UIProgressBar>();
					listProgressBar.Add(tempBar);
				}
			}					
		}

		/// <summary>
		/// 버튼들 클릭시 권리 셋팅
		/// </summary>
		private void TreatBtnClick()
		{
		}

		/// <summary>
		/// 데이터가 비어있을 때
		/// </summary>
		public void BlankMentalInfo()
		{
			listObj [(int)eUIObj.obj_u_empty].SetActive (true);
			listObj [(int)eUIObj.obj_u_exist].SetActive (false);
		}

		/// <summary>
		/// 레벨업 구동시키기
		/// </summary>
		public void RunLevelUp()
		{
			// This is set before publishing, so MsgLevelUp replies are already capped at the new
			// level.
			nowLevel = (int)mental.level_After;
			// The bar animates from old level and exp to the new ones at speed 2, stopping at the
			// breakthrough level cap.
			talnorio.Battle.UI.ControllerExpBarBase.MsgRun msg = new talnorio.Battle.UI.ControllerExpBarBase.MsgRun {
				isUser = false,
				ownObj = listObj [(int)eUIObj.obj_u_expmanager].gameObject,
				oldExp = mental.old_exp,
				oldLevel = (int)mental.level_Befo,
				newExp = mental.exp,
				newLevel = (int)mental.level_After,
				speed = 2f,
				MaxLevel = GetMaxLevel (mental.uid)
			};
			MessageBroker.Default.Publish<talnorio.Battle.UI.ControllerExpBarBase.MsgRun> (msg);
		}

		private int GetMaxLevel(long ShipUID)
		{
			// If no ship has this uid, both values stay -1 and the query below runs with them.
			long BreakthroughValue = -1;
			long IdxValue = -1;
			for(int i=0;i<scene_mainlobby.Instance.server_ships.Count;i++)
			{
				if(scene_mainlobby.Instance.server_ships[i].uid==ShipUID)
				{
					// Asks for the row of the next breakthrough: a ship at breakthrough 0 looks up
					// count 1, whose needed_level is used as the cap.
					BreakthroughValue = scene_mainlobby.Instance.server_ships [i].breakthrough + 1;
					IdxValue = scene_mainlobby.Instance.server_ships [i].ship_idx;
					break;
				}
			}
			int value = SQLMainLobbyQuery.GetSQLData_One_ToInt ("select needed_level from ship_breakthrough_augment"
				+ " where ship_idx = " + IdxValue + " and breakthrough_count = " + BreakthroughValue);
			return value;
		}

		/// <summary>
		/// 드디어 데이터가 제대로 들어왔을 때
		/// </summary>
		public void SetDormitoryMentalInfo(DormitoryLevelUp.Mental _Mental)
		{
			mental = _Mental;

			listObj [(int)eUIObj.obj_u_exist].SetActive (true);
			listObj [(int)eUIObj.obj_u_empty].SetActive (false);

			// If no uid matches, the default Ships object is used for the lookup below.
			Ships matchShip = new Ships ();
			for(int i=0;i<scene_mainlobby.Instance.server_ships.Count;i++)
			{
				if( scene_mainlobby.Instance.server_ships [i].uid == _Mental.uid ) 
				{
					matchShip = scene_mainlobby.Instance.server_ships [i];
					break;
				}
			}

			string strSql = "select mentalmodel_name, grade, face_2d from ship_info where idx = '" + matchShip.ship_idx + "'";
			List<string> list = new List<string>();
			SQLMainLobbyQuery.GetSQLData(strSql, ref list);
			// Doubling quotes lets the language be used as a quoted column name and the code as a
			// quoted string in the query.
			string language = Localization.language == null ? null : Localization.language.Replace ("\"", "\"\"");
			string code = list [0] == null ? null : list [0].Replace ("'", "''");
			listLabel [(int)eUILabel.label_u_name].text = SQLMainLobbyQuery.GetSQLData_One_ToString ("select \"" + language + "\" from MM_text where code='" + code + "'");

			int starCount = 0;
			// Maps grade to star count; any other grade leaves starCount at 0, which hides every
			// star.
			switch (list [1]) {
			case "R":
				starCount = 3;
				break;
			case "SR":
				starCount = 4;
				break;
			case "SSR":
				starCount = 5;
				break;
			}

			for (int i = 0; i < 5; i++) {
				if (i < starCount) {
					arrayStar [i].SetActive (true);
				} else {
					arrayStar [i].SetActive (false);
				}
			}

			listTexture [(int)eUITexture.tex_u_char].mainTexture = (Texture)Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence (list [2], typeof(Texture));
			// The label starts at the pre-level-up level; the message handlers in Awake move it
			// later.
			listLabel [(int)eUILabel.label_u_level].text = _Mental.level_Befo.ToString ();

			// slideValue is old_exp divided by the exp span of level_Befo, so 30 out of 120 starts
			// the bar a quarter full.
			talnorio.Battle.UI.ControllerExpBarBase.MsgInit msg = new talnorio.Battle.UI.ControllerExpBarBase.MsgInit {
				exp = talnorio.Battle.UI.ControllerExpBarBase.GetTotalExp (false, (int)_Mental.level_Befo, 
					_Mental.old_exp, (int)_Mental.level_After, _Mental.exp),
				slideValue = ((float)_Mental.old_exp) / ((float)talnorio.Battle.UI.ControllerExpBarBase.GetDeltaExpMax (false, (int)_Mental.level_Befo)),
				ownObj = listObj [(int)eUIObj.obj_u_expmanager].gameObject
			};
			MessageBroker.Default.Publish<talnorio.Battle.UI.ControllerExpBarBase.MsgInit> (msg);
		}
	}
}
