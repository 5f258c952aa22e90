/*
 * Passes stage data on to each normal stage manager and to the hidden stage manager.
 */
using System.Collections.Generic;
using Message;
using UniRx;
using UnityEngine;
namespace talnorio.Mainlobby
{

	public class StageRoadManager : MonoBehaviour
	{
		[SerializeField]
		private StageHiddenManager stageHiddenManager;

		public List<StageNormalManager> listStageManager = new List<StageNormalManager>();



		public void SetStageInfo(List<StageObjInfo> _listStageInfo)
		{
			if (_listStageInfo.Count != listStageManager.Count)
			{
			}

			// The loop runs over the managers, so _listStageInfo needs at least as many entries;
			// any extra entries are ignored.
			for (int i = 0; i < listStageManager.Count; i++)
			{
				listStageManager[i].SetStageInfo(_listStageInfo[i]);
			}
		}



		public void SetHiddenStage(ChapterInfo _ChapterInfo, StageObjInfo _HiddenStageObj)
		{
			// Without an assigned hidden stage manager the call does nothing.
			if (stageHiddenManager != null)
			{
				stageHiddenManager.SetHiddenStage(_ChapterInfo, _HiddenStageObj);
			}
		}

	}
}
