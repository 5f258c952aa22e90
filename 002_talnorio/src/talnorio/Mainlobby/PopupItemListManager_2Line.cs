/*
 * Places item slots in one or two centered rows inside a panel, reusing pooled slot and item
 * objects. Awake collects the pooled slots whose names start with Pos and the items named after
 * the prefab. InitList returns every placed item and slot to its pool, restores the panel's start
 * position and stores the total count that GetLocalPos centers on. Each CreatePosNItem_AlignCenter
 * call then takes or instantiates one slot, positions it by its item index and fills it through
 * CreateItem. posIndex always equals the new slot's index in listPosObj.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UniRx.Triggers;
using UniRx;


namespace talnorio.Mainlobby
{
    public class PopupItemListManager_2Line : MonoBehaviour
    {
        List<GameObject> listPosPoolUnit = new List<GameObject>();
        List<GameObject> listPosObj = new List<GameObject>();
        [SerializeField]
        GameObject posPoolObj;
        [SerializeField]
        GameObject prefabPos;

        int posIndex = 0;

        [SerializeField]
        GameObject itemPoolObj;
        [SerializeField]
        GameObject prefabItem;

        [SerializeField]
        float posLengthX;
        [SerializeField]
        float posLengthY;
        [SerializeField]
        int maxXCount;
        [SerializeField]
        int maxYCount;

        /// <summary>
        /// Set by InitList. It decides whether GetLocalPos uses one row or two, so InitList must
        /// run before items are created.
        /// </summary>
        int totalUnitNum;


        [SerializeField]
        int lineNum;

        [SerializeField]
        UIPanel panel;
        float totalLength = 0;

        [SerializeField]
        GameObject GridObj;

        UIGrid uiGrid;

        List<GameObject> listItemPoolUnit = new List<GameObject>();

        private void CreateItemPool ()
        {

            listItemPoolUnit.Clear ();
            var iEnumeratorObject= itemPoolObj.Descendants ().Where (x => x.name.Equals (prefabItem.name));


            foreach (var item in iEnumeratorObject)
            {
                listItemPoolUnit.Add (item);
            }
        }
        private void CreatePosPool ()
        {

            listPosPoolUnit.Clear ();
            var iEnumeratorObject = posPoolObj.Descendants ().Where (x => x.name.StartsWith ("Pos"));

            foreach (var item in iEnumeratorObject)
            {
                listPosPoolUnit.Add (item);
            }
        }

        private void Awake ()
        {

            CreatePosPool ();
            CreateItemPool ();

            posIndex = 0;
        }


        /// <summary>
        /// Centers each row around panel.width/2. Example: width 800, posLengthX 100, maxXCount 4,
        /// total 6. Index 0 gets x 200 on the first row at y -10. Index 4 gets x 300 on the second
        /// row, which centers the remaining 2.
        /// </summary>
        void GetLocalPos (ref Vector3 _LocalPos, int _Index)
        {
            if (totalUnitNum > maxXCount)
            {
                if (_Index < maxXCount)
                {
                    _LocalPos.y = -10;
                    _LocalPos.x = panel.width / 2 - posLengthX / 2 * maxXCount + posLengthX * _Index;
                }
                else
                {
                    // Every index at or above maxXCount goes on this second row, one posLengthY
                    // below the first.
                    _LocalPos.y = -posLengthY - 10;
                    _LocalPos.x = panel.width / 2 - posLengthX / 2 * (totalUnitNum - maxXCount) + posLengthX * (_Index - maxXCount);
                }
            }
            else
            {
                // When everything fits on one row, that row sits half a row height down.
                _LocalPos.y = -posLengthY / 2;
                _LocalPos.x = panel.width / 2 - posLengthX / 2 * totalUnitNum + posLengthX * _Index;
            }
        }

        public void CreatePosNItem_AlignCenter(ScrollItemInfo _Item, int _ItemIndex, int _TotNum)
        {

            if (listPosPoolUnit.Count > 0)
            {

                Transform trTransform = listPosPoolUnit[0].transform;

                // The slot is taken from the front of the pool and renamed by posIndex, so it
                // still matches the Pos filter when pooled again.
                trTransform.parent = GridObj.transform;
                trTransform.name = "Pos" + posIndex.ToString();

                Vector3 vecPos = Vector3.zero;
                GetLocalPos (ref vecPos, _ItemIndex);

                trTransform.localPosition = vecPos;
                trTransform.localScale = Vector3.one;

                listPosPoolUnit.RemoveAt(0);
                listPosObj.Add(trTransform.gameObject);

                CreateItem(posIndex, _Item, _TotNum);
            }
            else
            {

                // The pool is empty, so a new slot is instantiated and given the same placement as
                // the pooled branch.
                GameObject obj = GameObject.Instantiate(prefabPos);
                Transform trTransform = obj.transform;

                trTransform.parent = GridObj.transform;
                obj.name = "Pos" + posIndex.ToString();

                Vector3 vecPos = Vector3.zero;
                GetLocalPos (ref vecPos, _ItemIndex);

                trTransform.localPosition = vecPos;
                trTransform.localScale = Vector3.one;

                listPosObj.Add(trTransform.gameObject);

                CreateItem(posIndex, _Item, _TotNum);

            }

            // Incremented only after CreateItem, which looks up the new slot at
            // listPosObj[posIndex].
            posIndex++;
        }

        private void CreateItem(int _Index, ScrollItemInfo _Item, int _TotNum)
        {

            if (listItemPoolUnit.Count > 0)
            {



                Transform trItem = listItemPoolUnit[0].transform;
                trItem.parent = listPosObj[_Index].transform;


                trItem.localPosition = Vector3.zero;
                trItem.localScale = Vector3.one;

                ScrollItemManager mngItem = listItemPoolUnit[0].GetComponent<ScrollItemManager>();
                // Passes the slot index, not the caller's item index, together with the total
                // count.
                mngItem.SetItemInfo(_Item, _Index, _TotNum);

                listItemPoolUnit.RemoveAt(0);


            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabItem);
                // Keeping the prefab name lets BlankItem find this object by name under its slot.
                obj.name = prefabItem.name;


                obj.transform.parent = listPosObj[_Index].transform;

                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;

                ScrollItemManager mngItem = obj.GetComponent<ScrollItemManager>();
                mngItem.SetItemInfo(_Item, _Index, _TotNum);
            }


        }

        public void InitList(int _TotalUnitNum)
        {
            startXPosInAlignX = 0;
            startXPosInAlignY = 0;

            totalLength = 0;
            // Items are returned before slots because BlankItem walks listPosObj, which BlankPos
            // empties.
            BlankItem();
            BlankPos();

            InitPos();

            totalUnitNum = _TotalUnitNum;
        }

        Transform thisTran;
        Vector3 initLocalVector;
        bool bInitLocalVector;

        float startXPosInAlignX = 0.0f;
        float startXPosInAlignY = 0.0f;
        void InitPos()
        {


            thisTran = this.gameObject.transform;
            // The first call records the resting position, and later calls restore it rather than
            // capturing a scrolled one.
            if (bInitLocalVector == false)
            {
                initLocalVector = thisTran.localPosition;
                bInitLocalVector = true;
            }

            SpringPanel sp = this.GetComponent<SpringPanel>();

            // Stops a running spring so it does not move the panel away from the restored
            // position.
            if (sp != null)
                sp.enabled = false;

            thisTran.localPosition = initLocalVector;
            // Requires a UIPanel on this object; zeroing clipOffset along with the position
            // returns the clipped view to its start.
            UIPanel up = this.GetComponent<UIPanel>();
            up.clipOffset = Vector2.zero;

        }

        private void BlankPos()
        {


            // The reverse loop keeps RemoveAt(i) from skipping entries. Slots are appended to the
            // pool in reverse creation order.
            for (int i = listPosObj.Count - 1; i >= 0; i--)
            {


                Transform trPosTemp = listPosObj[i].transform;

                trPosTemp.parent = posPoolObj.transform;
                trPosTemp.localPosition = Vector3.zero;
                trPosTemp.localScale = Vector3.one;


                listPosPoolUnit.Add(listPosObj[i]);
                listPosObj.RemoveAt(i);
            }



            posIndex = 0;
        }

        private void BlankItem()
        {

            for (int i = 0; i < listPosObj.Count; i++)
            {

                // Expects each placed slot to hold a child named after prefabItem, as CreateItem
                // guarantees.
                GameObject objItem = listPosObj[i].Child(prefabItem.name);

                Transform trPosTemp = objItem.transform;

                trPosTemp.parent = itemPoolObj.transform;
                trPosTemp.localPosition = Vector3.zero;
                trPosTemp.localScale = Vector3.one;



                listItemPoolUnit.Add(objItem);
            }
        }



    }
}
