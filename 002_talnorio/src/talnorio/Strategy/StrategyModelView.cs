/*
 * Shows the character model for a ship and plays its victory timeline. Show clears charObjRoot and
 * loads the prefab named by the ship's MM_victory_animation01 column. It then plays the
 * TimeLineObj_Result director. Once that director stops playing, it is paused, the
 * TimeLineObj_Idle director starts, and a voice request is published on the MessageBroker.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Playables;
using talnorio.Global.Util;

namespace talnorio.Strategy
{
	/// <summary>
	/// 스테이지에서 확보시 보이는 캐릭터의 TIMELINE을 관리함
	/// </summary>
	public class StrategyModelView : MonoBehaviour
	{
		[SerializeField]
		private GameObject charObjRoot;
		[SerializeField]
		private Vector3 initPos = Vector3.zero;
		[SerializeField]
		private Vector3 initRot = Vector3.zero;

		// 캐릭터 회전 방향
		private Vector3 charRot = Vector3.zero;

		// 캐릭터 애니메이션
		public void Show(long _mIdx)
		{
			// Resetting the root first makes each Show start from initPos and initRot.
			charObjRoot.transform.localPosition = initPos;
			charObjRoot.transform.localRotation = Quaternion.Euler(initRot);
			
			NGUITools.DestroyChildren(charObjRoot.transform);

			// The join maps same_character to a voice row by its hundreds digit: for an integer
			// 12345, 12345 % 1000 is 345, and integer division by 100 gives 3.
			var query = "SELECT si.MM_victory_animation01, si.bg_2D_ship, vi.strategy_victory FROM ship_info AS si LEFT JOIN voice_info AS vi ON si.same_character % 1000 / 100 = vi.idx WHERE si.idx = " + _mIdx;
			var data = Singleton<SqliteDBMgr>.Instance.Execute(query);
			var res = data[0]["MM_victory_animation01"].ToString();

			var cloneObj = Singleton<ResMgr>.Instance.Copy<GameObject>(res);
			cloneObj.transform.parent = charObjRoot.transform;
			cloneObj.transform.localPosition = Vector3.zero;
			cloneObj.transform.localRotation = Quaternion.identity;
			cloneObj.transform.localScale = Vector3.one;
			cloneObj.SetActive(true);
			
			var result = cloneObj.transform.Find("TimeLineObj_Result").gameObject;
			var idle = cloneObj.transform.Find("TimeLineObj_Idle").gameObject;

			//초기에 재생
			result.GetComponent<PlayableDirector>().Play();

			//승리 이펙트 타임라인
			//승리 타임라인이 끝나면 다시 타임라인을 반복해서 재생시켜줌
			gameObject.UpdateAsObservable().Where(_ => result.GetComponent<PlayableDirector>().state != PlayState.Playing).First().Subscribe(_ => {
				// Runs once, because First completes after the first frame in which the result
				// director is no longer playing.
				result.GetComponent<PlayableDirector>().Pause();
				idle.GetComponent<PlayableDirector>().Play();

				var _query = "select strategy_victory from voice_info where idx=" + _mIdx;
				MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql { query = _query, randomResult = false });
			});
		}
	}
}
