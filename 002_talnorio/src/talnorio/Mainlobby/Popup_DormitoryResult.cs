/*
 * Shows the dormitory result popup: each resting mental card plays its level-up, and then a
 * summary of time, food and experience appears. Awake collects the named child widgets, wires the
 * confirm button, builds five card instances and loads the header texture. An open message stores
 * the level-up data and slot count and starts a coroutine that lays out the cards, waits until
 * they are live, fills them and starts their level-ups. Level-up end messages are counted, and
 * when the count reaches the number of mentals the summary is written and the cards are told to
 * adjust their levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using talnorio.Battle.UI;
using talnorio.Common;
using talnorio.Global.Util;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class Popup_DormitoryResult : MonoBehaviour
	{
		[SerializeField]
		private GameObject prefabMentalCard;
		/// <summary>
		/// Widget lists are indexed by casting the matching private enum, so InitUIObj must fill
		/// them in the same order as the enum members.
		/// </summary>
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();

		private List<GameObject> listObj = new List<GameObject>();

		private List<UITexture> listTexture = new List<UITexture>();

		private readonly string PATH_IMAGE_HYUGA = "Graphics/ui/images/Dialog/smalldlg_hyuga_00";
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
		[SerializeField]
		private GameObject[] arrayMentalPos = new GameObject[5];
		/// <summary>
		/// Number of card slots to show, read from the open message.
		/// </summary>
		private int openSlotNum;
		/// <summary>
		/// Five cards are created once in CreateMental, one per entry of arrayMentalPos, and reused
		/// on every open.
		/// </summary>
		private List<Result_MentalCard> listMentalCard = new List<Result_MentalCard>();
		private DormitoryLevelUp dormitoryLevelUp = new DormitoryLevelUp();
		/// <summary>
		/// Level-up end events expected, one per mental, and the number received so far; the
		/// summary is written when the two become equal.
		/// </summary>
		private int TotMentalLevelupEvent;
		private int CheckMentalLevelupEvent;
		/// <summary>
		/// Set by the coroutine once every card that holds a mental is active in the hierarchy.
		/// </summary>
		private bool isMentalInit;

		private void Awake()
		{
			// InitUIObj runs first because TreatBtnClick and the message handlers index listBtn,
			// listObj and listLabel.
			InitUIObj();
			TreatBtnClick();
			CreateMental();
			LoadImageTexture();

			MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy(this).Subscribe(_x =>
			{
				listObj[(int)eUIObj.obj_p_view].SetActive(false);
			});

			MessageBroker.Default.Receive<Msg_PopupOpen_DormitoryResult>().TakeUntilDestroy(this).Subscribe(_x =>
			{
				
				this.dormitoryLevelUp = _x.dormitoryLevelUp;
				this.openSlotNum = _x.openSlotNum;

				// The coroutine is started by its method name, so renaming SetDormitoryResult
				// means changing this string too.
				StartCoroutine("SetDormitoryResult");
			});

			// Ends are counted only while the view is shown, so ends that arrive after the popup
			// closes do not advance the counter.
			MessageBroker.Default.Receive<ControllerExpBarBase.MsgLevelUpEnd>().TakeUntilDestroy(this).Where(_x => listObj[(int)eUIObj.obj_p_view].activeSelf == true).Subscribe(_x =>
			{
				CheckMentalLevelupEvent++;

				// Example: with three mentals the summary is written on the third event; with zero
				// mentals no event is expected and the label stays empty.
				if(CheckMentalLevelupEvent == TotMentalLevelupEvent)
				{
					string eatTime = Singleton<MainLobbyUtilManager>.Instance.GetGapTimeToTimeString(dormitoryLevelUp.exp_refreshed_time, dormitoryLevelUp.last_exp_refreshed_time);
					// Food eaten is the before amount minus the after amount, e.g. 120 before and
					// 80 after gives 40.
					long useFood = dormitoryLevelUp.food_Befo - dormitoryLevelUp.food_After;

					// Fills the localized ui_1214 text with the elapsed time between the two
					// refresh times, the food used and the total experience earned.
					listLabel[(int)eUILabel.label_p_levelup_content].text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1214", "ui_text",	eatTime, useFood.ToString(), dormitoryLevelUp.totEarnedExp.ToString());

					MessageBroker.Default.Publish<MsgAdjustLevelInResultMentalCard>(new MsgAdjustLevelInResultMentalCard());
				}
			});
		}

		private void LoadImageTexture()
		{
			// If the resource cannot be loaded, the texture keeps whatever the prefab already had.
			Texture texture = (Texture)Singleton<ResMgr>.Instance.Refrence(PATH_IMAGE_HYUGA, typeof(Texture));
			if(texture == null){
				return;
			}
			
			listTexture[(int)eUITexture.tex_p_hyuga].mainTexture = texture;
		}

		private IEnumerator SetDormitoryResult()
		{
			bool TempInit = false;
			// Reset so that a reopen waits for the cards again instead of reusing the previous
			// open's result.
			isMentalInit = false;

			listBtn[(int)eUIBtn.btn_p_yes].gameObject.SetActive(true);

			// Cleared so the previous summary is not visible while the new level-ups play.
			listLabel[(int)eUILabel.label_p_levelup_content].text = string.Empty;

			InitLevelUpInfo();

			listObj[(int)eUIObj.obj_p_view].SetActive(true);
			

			// Checked once per frame and done only when every card from 0 up to the mental count
			// is activeInHierarchy, which needs obj_p_view activated just above; with no mentals
			// the loop ends after one frame.
			while(isMentalInit == false){
				
				yield return null;

				TempInit = true;
				for(int i = 0; i < dormitoryLevelUp.listMental.Count; i++){
					if(listMentalCard[i].gameObject.activeInHierarchy == false){
						TempInit = false;
						break;
					}
				}
				isMentalInit = TempInit;
			}

			// One more end-of-frame wait before mental data is pushed into the freshly shown
			// cards.
			yield return new WaitForEndOfFrame();
			
			for(int i = 0; i < dormitoryLevelUp.listMental.Count; i++)
			{
				listMentalCard[i].SetDormitoryMentalInfo(dormitoryLevelUp.listMental[i]);
			}

			// RunLevelUp sets the counters before any card starts, so end events are counted from
			// zero.
			RunLevelUp();
		}

		private void InitLevelUpInfo()
		{
			// Lays out the five cards: e.g. 2 mentals and 4 open slots give cards 0–1 shown with
			// mentals, 2–3 shown blank and 4 hidden.
			for(int i = 0; i < dormitoryLevelUp.listMental.Count; i++)
			{
				listMentalCard[i].gameObject.SetActive(true);
			}

			for(int i = dormitoryLevelUp.listMental.Count; i < openSlotNum; i++)
			{
				listMentalCard[i].gameObject.SetActive(true);

				listMentalCard[i].BlankMentalInfo();
			}

			for(int i = openSlotNum; i < 5; i++)
			{
				listMentalCard[i].gameObject.SetActive(false);
			}
		}

		private void RunLevelUp()
		{
			TotMentalLevelupEvent = dormitoryLevelUp.listMental.Count;
			CheckMentalLevelupEvent = 0;
			
			for (int i = 0; i < dormitoryLevelUp.listMental.Count; i++)
			{
				listMentalCard[i].RunLevelUp();
			}
		}

		private void CreateMental()
		{
			// Guard so that a second call does not add cards beyond the five.
			if(listMentalCard.Count > 0){
				return;
			}
			
			for(int i = 0; i < 5; i++)
			{
				// Each clone is parented under its anchor and reset to zero offset and unit scale,
				// so it sits exactly on the anchor.
				GameObject clone = Instantiate(prefabMentalCard);
				clone.name = "result_mentalcard" + i;
				clone.transform.parent = arrayMentalPos[i].transform;
				clone.transform.localPosition = Vector3.zero;
				clone.transform.localScale = Vector3.one;
				listMentalCard.Add(clone.GetComponent<Result_MentalCard>());
			}
		}

		private void InitUIObj()
		{
			// Collects descendants by name prefix; the texture prefix has no trailing underscore,
			// so any name starting with "tex_p" matches.
			IEnumerable<GameObject> results = this.gameObject.Descendants()
				.Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));

			listBtn.Clear(); listLabel.Clear(); listObj.Clear(); listSprite.Clear(); listProgressBar.Clear(); listTexture.Clear();

			// Widgets are appended in hierarchy traversal order, and that order decides which enum
			// index each one gets.
			foreach (var result in results)
			{
				if (result.name.StartsWith("btn_p_"))
				{
					if (result.name != ((eUIBtn)listBtn.Count).ToString())
					{
					}
					UIButton btn = result.GetComponent<UIButton>();
					listBtn.Add(btn);
				}
				else if (result.name.StartsWith("label_p_"))
				{
					if (result.name != ((eUILabel)listLabel.Count).ToString())
					{
					}
					UILabel label = result.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if (result.name.StartsWith("obj_p_"))
				{
					if (result.name != ((eUIObj)listObj.Count).ToString())
					{
					}
					listObj.Add(result);
				}
				else if (result.name.StartsWith("spr_p_"))
				{
					if (result.name != ((eUISprite)listSprite.Count).ToString())
					{
					}
					UISprite sprite = result.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
				else if (result.name.StartsWith("tex_p"))
				{
					if (result.name != ((eUITexture)listTexture.Count).ToString())
					{
					}
					UITexture texture = result.GetComponent<UITexture>();
					listTexture.Add(texture);
				}
				else if (result.name.StartsWith("pgs_p_"))
				{
					if (result.name != ((eUIProgress)listProgressBar.Count).ToString())
					{
					}
					UIProgressBar progressbar = result.GetComponent<UIProgressBar>();
					listProgressBar.Add(progressbar);
				}
			}
		}

		private void TreatBtnClick()
		{
			// ThrottleFirst drops further clicks for half a second after one is handled, so a
			// double tap publishes only once.
			listBtn[(int)eUIBtn.btn_p_yes].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
			{
				MessageBroker.Default.Publish<Msg_CheckFoodShortage>(new Msg_CheckFoodShortage());

				listObj[(int)eUIObj.obj_p_view].SetActive(false);
			});
		}

		/// <summary>
		/// Members name child objects, and their order must match the order in which those children
		/// appear in the hierarchy.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_yes
		}

		private enum eUILabel
		{
			label_p_levelup_content

		}

		private enum eUIObj
		{
			obj_p_view
			
		}

		private enum eUISprite
		{
			
		}

		private enum eUIProgress
		{
			pgs_p_food_remaintime

		}

		public enum eUITexture
		{
			tex_p_hyuga
		}
	}
}
