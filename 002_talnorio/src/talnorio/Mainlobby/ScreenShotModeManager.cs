/*
 * Two buttons ask for screenshot mode on and off by publishing MsgSetScreenShotMode, at most once
 * per second each. Which button is visible changes only when MsgStartScreenShotMode or
 * MsgExitScreenShotMode arrives, so the display follows those messages rather than the click.
 * Outside tutorial free play, both buttons are also registered with the main page manager.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
	public class MsgStartScreenShotMode{}

	public class MsgExitScreenShotMode{}

	public class ScreenShotModeManager : MonoBehaviour 
	{
		[SerializeField]
		private UIButton btnStartScreenShotMode;
		[SerializeField]
		private UIButton btnExitScreenShotMode;

		void Awake()
		{
			// All four subscriptions end with TakeUntilDestroy, so none of them outlives this
			// component.
			btnStartScreenShotMode.OnClickAsObservable()
									.ThrottleFirst(TimeSpan.FromSeconds(1f))
									.TakeUntilDestroy(this)
									.Subscribe
									(
										_x => 
										{
											MessageBroker.Default.Publish<MsgSetScreenShotMode>(new MsgSetScreenShotMode{isScreenShotMode = true});
										}
									);

			btnExitScreenShotMode.OnClickAsObservable()
									.ThrottleFirst(TimeSpan.FromSeconds(1f))
									.TakeUntilDestroy(this)
									.Subscribe
									(
										_x => 
										{
											MessageBroker.Default.Publish<MsgSetScreenShotMode>(new MsgSetScreenShotMode{isScreenShotMode = false});
										}
									);
									
			MessageBroker.Default.Receive<MsgStartScreenShotMode>()
									.TakeUntilDestroy(this)
									.Subscribe
									(
										_x => 
										{
											RefreshBtnState(true);
										}
									);

			MessageBroker.Default.Receive<MsgExitScreenShotMode>()
									.TakeUntilDestroy(this)
									.Subscribe
									(
										_x => 
										{
											RefreshBtnState(false);
										}
									);

			#region TutorialBtnLock
			// The check runs once, in Awake, so the tutorial state at that moment decides whether
			// the buttons are registered.
			if(!Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay())
			{
				Page_Main_Manager page = (scene_mainlobby.Instance.GetPageManager(PageName.Main)) as Page_Main_Manager;
				page.AddTutorialBtn(btnStartScreenShotMode);
				page.AddTutorialBtn(btnExitScreenShotMode);
			}
			#endregion
		}

		private void RefreshBtnState(bool _isScreenShotMode)
		{
			// Unity's null check also covers destroyed buttons, so a message that arrives after
			// teardown does nothing.
			if(btnStartScreenShotMode == null || btnExitScreenShotMode == null)
			{
				return;
			}

			// After each refresh, exactly one of the two buttons is visible.
			btnStartScreenShotMode.gameObject.SetActive(!_isScreenShotMode);
			btnExitScreenShotMode.gameObject.SetActive(_isScreenShotMode);
		}
	}
}
