/*
 * Pause menu with two buttons. The lobby button calls Fuc.GoLobby, and the resume button hides the
 * menu and re-enables the main strategy object through StrategyMain.SetEnable(true). Init must
 * supply that main object before resume is clicked, since mainObj starts unset.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	public class StrategyPause : MonoBehaviour
	{
		[SerializeField]
		protected GameObject goLobby;

		[SerializeField]
		protected GameObject resume;

		protected GameObject mainObj;

		private void Awake()
		{
			goLobby.OnClickAsObservable().Where(_ => goLobby.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				Fuc.GoLobby();
			});

			resume.OnClickAsObservable().Where(_ => resume.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				gameObject.SetActive(false);
				mainObj.GetComponent<StrategyMain>().SetEnable(true);
			});
		}

		public void Init(GameObject _mainObj)
		{
			mainObj = _mainObj;
		}
	}
}
