/*
 * Shows the combined reward popup. Each MsgMissionReward rebuilds a list in which entries with the
 * same type and idx are merged by summing their counts. That list fills the scroll view, the view
 * is shown, and a tutorial keyword is published. Close and OK both hide the view, and OK also
 * publishes a resume message carrying the OK button's hierarchy path. The message subscription
 * ends when this object is destroyed.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class RewardAllManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject ViewObj;

		[SerializeField]
		private UIButton btnClose;

		[SerializeField]
		private UIButton btnOK;

		[SerializeField]
		private ScrollItemListManager scrollManager;

		private List<RewardUnitInfo> listArrangeReward = new List<RewardUnitInfo>();

		
		private void Awake()
		{			
			var msgDisposable =
				MessageBroker.Default.Receive<MsgMissionReward>()
					.TakeUntilDestroy(this)
					.Subscribe(_x =>
					{
						// The list is cleared on every message so rewards from an earlier popup do
						// not build up.
						listArrangeReward.Clear();
						for (int i = 0; i < _x.msglistReward.Count; i++)
						{

							bool isSameFlag = false;
							for (int j = 0; j < listArrangeReward.Count; j++)
							{
								// For example, (type 1, idx 5, count 10) followed by (1, 5, 3)
								// leaves one entry with count 13. The list holds the message's own
								// objects, so the summed count is also seen through the message's
								// list.
								if (listArrangeReward[j].type == _x.msglistReward[i].type &&
									listArrangeReward[j].idx == _x.msglistReward[i].idx)
								{
									//같은 타입, 같은 인덱스를 가진 데이터 끼리 카운트 합산
									listArrangeReward[j].count += _x.msglistReward[i].count;
									isSameFlag = true;
									break;
								}
							}

							if (isSameFlag == true)
								continue;


							listArrangeReward.Add(_x.msglistReward[i]);
						}

						CreateRewardList();
						ViewObj.SetActive(true);
						
						// send to Tutorial
						MessageBroker.Default.Publish(new talnorio.Global.Tutorial.TutorialPlayer.Msg() { keyword =  "popup_open_complete"});
					});

			btnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
			{
				ViewObj.SetActive(false);
			});
			
			btnOK.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
			{
				ViewObj.SetActive(false);
				// send to Tutorial
				MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume() {btnFullPath =  btnOK.gameObject.GetHierarchy()});

			});
		}

		public void CreateRewardList()
		{
			// The scroll is reset before items are created, and each item takes its position from
			// its index in the merged order.
			scrollManager.InitScroll();
			
			for (int i = 0; i < listArrangeReward.Count; i++)
			{
				scrollManager.CreatePosNItem(listArrangeReward[i], i, false);
			}
		}
	}

	public class RewardUnitInfo : ScrollItemInfo
	{
		public long type;
		public long idx;
		public long count;
		public string imageName = null;
	}
}
