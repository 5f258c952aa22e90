/*
 * Lays out ranking rows in a scroll list using two pools. "Pos" holders are stacked in a column
 * under GridObj, and a "Ranking" row sits inside each holder. ShowRankingInfo turns scrolling off,
 * returns rows and then holders to their pools, adds one holder and row per entry, and turns
 * scrolling back on when the entries exceed the visible count. Awake seeds the pools from existing
 * children of the pool objects; when a pool is empty, a prefab is instantiated. InitPos separately
 * resets the scroll position.
 */
namespace talnorio.Mainlobby
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Unity.Linq;

    public class RankingListManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject prefabPos;
        [SerializeField]
        private GameObject prefabRanking;
        /// <summary>
        /// Number of holders placed since the last BlankPos. It gives each new holder its name
        /// suffix, its Y offset and its listPosObj index.
        /// </summary>
        private int PosNum;
        [SerializeField]
        private GameObject posPoolObj;
        [SerializeField]
        private GameObject rankingPoolObj;
        [SerializeField]
        private GameObject GridObj;
        /// <summary>
        /// Cached in Awake for InitPos.
        /// </summary>
        private Transform tran;
        private List<GameObject> listPosPoolUnit = new List<GameObject>();
        private List<GameObject> listPosObj = new List<GameObject>();
        private List<GameObject> listRankingPoolUnit = new List<GameObject>();
        [SerializeField]
        private float posLengthX = 135f;
        /// <summary>
        /// Vertical step between holders: holder n sits at y = -n × posLengthY.
        /// </summary>
        [SerializeField]
        private float posLengthY = 125f;

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an entry not yet visited. Every holder goes
        /// back to the pool, and the counter restarts at 0.
        /// </summary>
        public void BlankPos()
        {
            for (int i = this.listPosObj.Count - 1; i >= 0; i--)
            {
                Transform transform = this.listPosObj[i].transform;
                transform.parent = this.posPoolObj.transform;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
                this.listPosPoolUnit.Add(this.listPosObj[i]);
                this.listPosObj.RemoveAt(i);
            }
            this.PosNum = 0;
        }

        /// <summary>
        /// Rebuilds listPosObj from GridObj's current Pos children, then returns each holder's
        /// Ranking child to the ranking pool. The holders stay in listPosObj, so BlankPos called
        /// next can pool them.
        /// </summary>
        public void BlankRanking()
        {
            this.Init_listPosObj();
            for (int i = 0; i < this.listPosObj.Count; i++)
            {
                GameObject item = this.listPosObj[i].Child("Ranking");
                Transform transform = item.transform;
                transform.parent = this.rankingPoolObj.transform;
                transform.localPosition = Vector3.zero;
                transform.localScale = Vector3.one;
                this.listRankingPoolUnit.Add(item);
            }
        }

        private void Awake()
        {
            this.CreatePosPool();
            this.CreateRankingPool();
            this.PosNum = 0;
            this.tran = base.gameObject.transform;
        }

        /// <summary>
        /// Takes the first pooled holder or instantiates the prefab, names and places it, then
        /// fills its row. Example: after a BlankPos, the third call has PosNum 2, so it creates
        /// "Pos2" at y = -250 with the default spacing and fills listPosObj[2].
        /// </summary>
        public void CreatePosNRanking(BattleInfiniteRanking _Ranking)
        {
            if (this.listPosPoolUnit.Count > 0)
            {
                Transform posTran = this.listPosPoolUnit[0].transform;
                posTran.parent = this.GridObj.transform;
                posTran.name = "Pos" + this.PosNum.ToString();
                Vector3 posVec = Vector3.zero;
                posVec.x = 0f;
                posVec.y = -(this.PosNum * this.posLengthY);
                posTran.localPosition = posVec;
                posTran.localScale = Vector3.one;
                // Removed from the pool only after reuse, so the next call takes the following
                // pooled holder.
                this.listPosPoolUnit.RemoveAt(0);
                this.listPosObj.Add(posTran.gameObject);
                // This index works because BlankPos empties listPosObj, so the new holder sits at
                // position PosNum.
                this.CreateRanking(this.PosNum, _Ranking);
            }
            else
            {
                GameObject newObj = UnityEngine.Object.Instantiate<GameObject>(this.prefabPos);
                Transform posTran = newObj.transform;
                posTran.parent = this.GridObj.transform;
                newObj.name = "Pos" + this.PosNum.ToString();
                Vector3 posVec = Vector3.zero;
                posVec.x = 0f;
                posVec.y = -(this.PosNum * this.posLengthY);
                posTran.localPosition = posVec;
                posTran.localScale = Vector3.one;
                this.listPosObj.Add(posTran.gameObject);
                this.CreateRanking(this.PosNum, _Ranking);
            }
            // Incremented after both branches, so names and offsets stay consecutive.
            this.PosNum++;
        }

        private void CreatePosPool()
        {
            this.listPosPoolUnit.Clear();
            // Existing "Pos"-prefixed descendants of the pool object become reusable holders.
            IEnumerable<GameObject> poolChildArray = from x in this.posPoolObj.Descendants(null) where x.name.StartsWith("Pos") select x;
            foreach (GameObject child in poolChildArray)
            {
                this.listPosPoolUnit.Add(child);
            }
        }

        /// <summary>
        /// Fills the holder at _Index with a pooled row or a new one, and passes the ranking data
        /// to its RankingManager.
        /// </summary>
        private void CreateRanking(int _Index, BattleInfiniteRanking _Ranking)
        {
            if (this.listRankingPoolUnit.Count > 0)
            {
                Transform RankingTran = this.listRankingPoolUnit[0].transform;
                RankingTran.parent = this.listPosObj[_Index].transform;
                RankingTran.localPosition = Vector3.zero;
                RankingTran.localScale = Vector3.one;
                RankingManager Ranking = this.listRankingPoolUnit[0].GetComponent<RankingManager>();
                Ranking.SetInfiniteRankingInfo(_Ranking);
                this.listRankingPoolUnit.RemoveAt(0);
            }
            else
            {
                GameObject newObj = UnityEngine.Object.Instantiate<GameObject>(this.prefabRanking);
                // Named "Ranking" so BlankRanking's Child lookup and CreateRankingPool's name
                // match find it later.
                newObj.name = "Ranking";
                newObj.transform.parent = this.listPosObj[_Index].transform;
                newObj.transform.localPosition = Vector3.zero;
                newObj.transform.localScale = Vector3.one;
                RankingManager manager = newObj.GetComponent<RankingManager>();
                manager.SetInfiniteRankingInfo(_Ranking);
            }
        }

        private void CreateRankingPool()
        {
            this.listRankingPoolUnit.Clear();
            IEnumerable<GameObject> poolChildArray = from x in this.rankingPoolObj.Descendants(null) where x.name.Equals("Ranking") select x;
            foreach (GameObject child in poolChildArray)
            {
                this.listRankingPoolUnit.Add(child);
            }
        }

        /// <summary>
        /// Turns off any SpringPanel so it cannot keep moving the view. Then it puts the panel back
        /// at local (0, 13, 0) with a zero clip offset.
        /// </summary>
        public void InitPos()
        {
            SpringPanel component = base.GetComponent<SpringPanel>();
            if (component != null)
            {
                component.enabled = false;
            }
            Vector3 pos = new Vector3(0f, 13f, 0f);
            this.tran.localPosition = pos;
            UIPanel panel = base.GetComponent<UIPanel>();
            panel.clipOffset = Vector2.zero;
        }

        private void Init_listPosObj()
        {
            this.listPosObj.Clear();
            // Collects "Pos"-prefixed descendants of the grid, i.e. the holders placed so far.
            IEnumerable<GameObject> posObjectArray = from x in this.GridObj.Descendants(null) where x.name.StartsWith("Pos") select x;
            foreach (GameObject posObj in posObjectArray)
            {
                this.listPosObj.Add(posObj);
            }
        }

        public void SetScrollEnable(bool _Enable)
        {
            base.GetComponent<UIScrollView>().enabled = _Enable;
        }

        /// <summary>
        /// Example: 10 entries with a scroll count of 6 re-enable scrolling. With exactly 6
        /// entries, scrolling stays off.
        /// </summary>
        public void ShowRankingInfo(List<BattleInfiniteRanking> _ListRanking, int _ScrollCount)
        {
            this.SetScrollEnable(false);
            this.BlankRanking();
            this.BlankPos();
            for (int i = 0; i < _ListRanking.Count; i++)
            {
                this.CreatePosNRanking(_ListRanking[i]);
            }
            if (_ListRanking.Count > _ScrollCount)
            {
                this.SetScrollEnable(true);
            }
        }
    }
}
