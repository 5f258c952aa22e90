/*
 * Draws a mission progress bar with one reward marker per mission, placed along the bar in
 * proportion to that mission's TotalCount. SetProgress first calls BlankReward, which moves every
 * existing marker under PoolObj and queues it for reuse. It then takes queued markers from the
 * front before instantiating new ones. Markers are named "ProgressReward" so the next BlankReward
 * can find them among this object's descendants.
 */
using System.Linq;
using System.Collections.Generic;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class MissionProgressManager : MonoBehaviour
    {
        [SerializeField]
        private UILabel labelProgressComplete;
        [SerializeField]
        private UILabel labelProgressTotal;

        [SerializeField]
        private Transform tranStartPos;
        [SerializeField]
        private Transform tranEndPos;

        [SerializeField]
        private GameObject prefabProgressReward;

        [SerializeField]
        private UIProgressBar uiProgressBar;

        /// <summary>
        /// The parent that holds markers not currently shown on the bar.
        /// </summary>
        [SerializeField]
        private GameObject PoolObj;

        //프로그레스 바에서 돌려쓸 리스트. 
        private List<GameObject> listRewardPool = new List<GameObject>();

        private void Start()
        {
            //게임오브젝트가 생성될때마다 리스트 초기화.
            listRewardPool.Clear();
        }

        public void SetProgress(long TotNum, long CompleteNum, List<CMissionInfo> _listMissionInfo)
        {
            BlankReward();
            
            labelProgressComplete.text = CompleteNum.ToString();
            labelProgressTotal.text = TotNum.ToString();

            // CompleteNum is cast to float, so the ratio keeps its fraction: 3 of 10 gives 0.3.
            uiProgressBar.value = (float)CompleteNum / TotNum;


            // Local x distance per count unit. With start at -200, end at 200 and TotNum 10, each
            // unit is 40.
            float dis =(tranEndPos.localPosition.x - tranStartPos.localPosition.x) / TotNum;
            
            // Continuing the example, a mission with TotalCount 5 lands at -200 + 5 * 40 = 0, the
            // middle of the bar.
            for(int i=0; i < _listMissionInfo.Count; i++)
            {
                //풀에 보상들이 있지 않는한 새로 생성
                if(listRewardPool.Count >0)
                {
                    Transform tempTrans = listRewardPool[0].transform;

                    // BlankReward searches for this name, so a marker without it would never be
                    // parked again.
                    tempTrans.gameObject.name = "ProgressReward";

                    // Reparenting to this object puts the marker back into the bar's coordinate
                    // space before its local position is set.
                    tempTrans.parent = gameObject.transform;
                    tempTrans.localScale = Vector3.one;

                    Vector3 localPos = Vector3.zero;
                    localPos.x = _listMissionInfo[i].TotalCount * dis;

                    //localposition을 사용해야 제대로된 위치로 출력됨.
                    tempTrans.localPosition = tranStartPos.localPosition + localPos;
                    ProgressRewardManager rewardManager = tempTrans.gameObject.GetComponent<ProgressRewardManager>();
                    rewardManager.ShowRewardInfo(_listMissionInfo[i]);

                    // Each reused marker leaves the queue; any markers not reused stay parked
                    // under PoolObj.
                    listRewardPool.RemoveAt(0);
                }
                //프로그레스에 모든 보상 아이템 생성.
                else
                {
                    GameObject goTemp = Instantiate(prefabProgressReward);
                    goTemp.gameObject.name = "ProgressReward";

                    goTemp.transform.parent = gameObject.transform;
                    goTemp.transform.localScale = Vector3.one;

                    Vector3 localPos = Vector3.zero;
                    localPos.x = _listMissionInfo[i].TotalCount * dis;

                    //localposition을 사용해야 제대로된 위치로 출력됨.
                    goTemp.transform.localPosition = tranStartPos.localPosition + localPos;
                    ProgressRewardManager rewardManager = goTemp.gameObject.GetComponent<ProgressRewardManager>();
                    rewardManager.ShowRewardInfo(_listMissionInfo[i]);
                }
            }
        }

        private void BlankReward()
        {
            //두 프로그레스에 있는 자식오브젝트 중 보상 아이템들만 리스트로 만들기
            IEnumerable<GameObject> tempItem = gameObject.Descendants().Where(x => x.name.Equals("ProgressReward"));
            // Matches are appended to whatever the queue already holds.
            foreach(var item in tempItem)
            {
                listRewardPool.Add(item);
            }

            for (int i = 0; i < listRewardPool.Count; i++)
            {
                Transform goTemp = listRewardPool[i].transform;

                // Markers are moved under PoolObj and reset, not destroyed or hidden.
                goTemp.parent = PoolObj.transform;
                goTemp.localPosition = Vector3.zero;
                goTemp.localScale = Vector3.one;
            }
        }
    }
}
