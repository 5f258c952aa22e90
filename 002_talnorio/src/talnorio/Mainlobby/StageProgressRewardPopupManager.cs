/*
 * Shows a chapter progress reward popup when a MsgStageProgressReward arrives for this instance's
 * page. It fills in the chapter name, reward sprite and count. The Close and OK buttons both only
 * hide it, each throttled to one click per 0.5 seconds.
 */
using System;
using Message;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{

	public class StageProgressRewardPopupManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject ViewObj;
		[SerializeField]
		private UILabel labelChapterName;
		[SerializeField]
		private UIButton btnClose;
		[SerializeField]
		private UIButton btnOK;

		[SerializeField]
		private PageName pageName;

		[SerializeField]
		private RewardObj rewardobj = new RewardObj();

		/// <summary>
		/// Every instance receives all messages, so the pageName filter makes only the popup on the
		/// matching page respond.
		/// </summary>
		void Awake()
		{
			// ステージ進行度ポップアップ表示要求受信.
			MessageBroker.Default.Receive<MsgStageProgressReward>()
			.TakeUntilDestroy(this)
			.Where(a => a.pageName == this.pageName)
			.Subscribe(_x =>
					   {
				labelChapterName.text = _x.chapterName;
				rewardobj.sprRewardImg.spriteName = _x.rewardUnit.imageName;
				rewardobj.labelCount.text = _x.rewardUnit.count.ToString();

				ViewObj.SetActive(true);
			});

			// 閉じるボタン.
			btnClose.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5))
			.Subscribe(_x => ViewObj.SetActive(false));

			// 決定ボタン.
			btnOK.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5))
			.Subscribe(_x => ViewObj.SetActive(false));
		}
	}
}
