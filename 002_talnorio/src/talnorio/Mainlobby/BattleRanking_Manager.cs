/*
 * Controls the slide-in ranking panel of the battle page. On startup it collects its widgets by
 * name prefix, wires the close button and finds its TweenPosition. An open MsgGoRanking activates
 * the view and plays the tween forward. A close message plays the tween back and deactivates the
 * view after the tween's duration. SetInfiniteRankingInfo fills the player's own row and the
 * shared list before the panel is opened.
 */
namespace talnorio.Mainlobby
{
	using static talnorio.Global.ControllerDialog;
	using talnorio.Global.Util;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UniRx;
	using UniRx.Triggers;
	using Unity.Linq;
	using UnityEngine;

	public class BattleRanking_Manager : MonoBehaviour
	{
		private void Awake()
		{
			// SetBtnClick reads listBtn[0], so InitUIObj has to run first.
			this.InitUIObj();
			this.SetBtnClick();
			this.tween = base.GetComponent<TweenPosition>();
			MessageBroker.Default.Receive<MsgGoRanking>().TakeUntilDestroy(this).Where(delegate(MsgGoRanking _x)
			{
				return _x.rankingSpecies == RankingSpecies.infinite;
			}).Subscribe(delegate(MsgGoRanking _x)
			{
				// The species of the last message is remembered so that the close button reports
				// the same species.
				this.rankingSpecies = RankingSpecies.infinite;
				if (_x.IsOpen)
				{
					this.viewObj.SetActive(true);
					this.tween.Play();
				}
				else
				{
					this.tween.PlayReverse();
					// The view is deactivated only after the reverse tween has had its full
					// duration to play. Deactivating it at once would cut the slide-out short.
					base.Invoke("SetOff", this.tween.duration);
				}
			});
		}

		public void SetInfiniteRankingInfo(BattleInfiniteRanking _MyRank, List<BattleInfiniteRanking> _ListRank)
		{
			// All four rank markers are hidden first, so only one is visible afterwards. Ranks 1
			// to 3 get their own marker. Any other value, including 0, uses the plain marker with
			// the text rank.
			this.listObj[0].SetActive(false);
			this.listObj[1].SetActive(false);
			this.listObj[2].SetActive(false);
			this.listObj[3].SetActive(false);
			switch (_MyRank.iRanking)
			{
			case 1:
				this.listObj[0].SetActive(true);
				break;
			case 2:
				this.listObj[1].SetActive(true);
				break;
			case 3:
				this.listObj[2].SetActive(true);
				break;
			default:
				this.listObj[3].SetActive(true);
				// The rank text label is written only in the default case, so it keeps its old
				// text when the player is in the top three.
				this.listLabel[4].text = _MyRank.strRanking;
				break;
			}
			this.listLabel[2].text = _MyRank.level;
			this.listLabel[3].text = _MyRank.name;
			this.listLabel[0].text = _MyRank.wave;
			this.listLabel[1].text = _MyRank.destroyShip;
			this.listTexture[0].mainTexture = (Singleton<ResMgr>.Instance.Refrence(_MyRank.pathMental, typeof(Texture)) as Texture);
			this.rankingListManager.ShowRankingInfo(_ListRank, 3);
		}

		private void SetOff()
		{
			this.viewObj.SetActive(false);
		}

		private void InitUIObj()
		{
			GameObject battlePage = GameObject.Find("UIPage_Battle");
			GameObject parent = battlePage.Child("view/Layer_Depth_1/BattleRanking");
			// List indices follow the traversal order of the BattleRanking children, and the
			// numeric indices below depend on it.
			IEnumerable<GameObject> uiObjects = from x in parent.Descendants(null)
			where x.name.StartsWith("btn_p") || x.name.StartsWith("label_p") || x.name.StartsWith("obj_p") || x.name.StartsWith("tex_p")
			select x;
			this.listBtn.Clear();
			this.listLabel.Clear();
			this.listTexture.Clear();
			this.listObj.Clear();
			using (IEnumerator<GameObject> enumerator = uiObjects.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GameObject uiObj = enumerator.Current;
					if (uiObj.name.StartsWith("btn_p"))
					{
						UIButton button = uiObj.GetComponent<UIButton>();
						this.listBtn.Add(button);
					}
					else if (uiObj.name.StartsWith("label_p"))
					{
						UILabel label = uiObj.GetComponent<UILabel>();
						this.listLabel.Add(label);
					}
					else if (uiObj.name.StartsWith("tex_p"))
					{
						UITexture texture = uiObj.GetComponent<UITexture>();
						this.listTexture.Add(texture);
					}
					else if (uiObj.name.StartsWith("obj_p"))
					{
						this.listObj.Add(uiObj);
					}
				}
			}
		}

		private void SetBtnClick()
		{
			// The close button publishes a close message instead of hiding the panel directly. The
			// Awake handler then runs the reverse tween.
			this.listBtn[0].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(Unit _x)
			{
				MsgGoRanking msg = new MsgGoRanking();
				msg.IsOpen = false;
				msg.rankingSpecies = this.rankingSpecies;
				MessageBroker.Default.Publish<MsgGoRanking>(msg);
			});
		}

		[SerializeField]
		private GameObject viewObj;

		private TweenPosition tween;

		[SerializeField]
		private RankingListManager rankingListManager;

		private List<UIButton> listBtn = new List<UIButton>();

		private List<UILabel> listLabel = new List<UILabel>();

		private List<UITexture> listTexture = new List<UITexture>();

		private List<GameObject> listObj = new List<GameObject>();

		private RankingSpecies rankingSpecies = RankingSpecies.none;

		private enum eUIBtn
		{
			btn_p_cancel
		}

		private enum eUILabel
		{
			label_p_mywave = 0,
			label_p_mydestroyship,
			label_p_mylevel,
			label_p_myname,
			label_p_myranking
		}

		public enum eUITexture
		{
			tex_p_mymental
		}

		private enum eUIObj
		{
			obj_p_rank1 = 0,
			obj_p_rank2,
			obj_p_rank3,
			obj_p_normalrank
		}
	}
}
