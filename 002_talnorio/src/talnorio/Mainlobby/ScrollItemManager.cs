/*
 * Lays out scroll list entries in an NGUI panel using pooled slot objects, each holding one pooled
 * item object. Awake collects existing slots and items from the two pool parents. Each
 * CreatePosNItem variant takes a slot from the pool or instantiates prefabPos, places it under
 * GridObj at a computed position, and fills it with an item through CreateItem. posIndex counts
 * the slots placed since the last reset and always matches the new slot's index in listPosObj.
 * InitScroll returns items and then slots to their pools, disables scrolling and restores the
 * panel's start position. Creation calls turn scrolling back on once content passes the panel's
 * edge.
 */
using UnityEngine;
using System.Linq;
using Unity.Linq;

/// <summary>
/// Empty here; the list code only passes instances through to ScrollItemManager.SetItemInfo.
/// </summary>
public class ScrollItemInfo
{

}

namespace talnorio.Mainlobby
{
    public class ScrollItemListManager : MonoBehaviour
    {
        #region enum
        /// <summary>
        /// Chooses the axis that slots advance along. Vertical grows downward with negative y, and
        /// horizontal grows rightward with positive x.
        /// </summary>
        enum eScrollDirection
        {
            eVertical,
            eHorizontal
        }

        #endregion

        #region serialize field

        [SerializeField]
        GameObject posPoolObj;
        [SerializeField]
        GameObject prefabPos;

        /// <summary>
        /// Index the next slot will get; reset to 0 by BlankPos.
        /// </summary>
        int posIndex = 0;

        [SerializeField]
        GameObject itemPoolObj;
        [SerializeField]
        GameObject prefabItem;

        /// <summary>
        /// Spacing between consecutive slots along the scroll axis. It is also compared with the
        /// panel size to decide when scrolling turns on.
        /// </summary>
        [SerializeField]
        float posLength = 155.0f;           //오브젝트의 길이값
        /// <summary>
        /// Spacing across the scroll axis, used only by CreatePosNItem_ByLine to separate the slots
        /// within a line.
        /// </summary>
        [SerializeField]
        float posAnotherLength;
        /// <summary>
        /// Slots per line in CreatePosNItem_ByLine. It must be nonzero because it is used as an
        /// integer modulus.
        /// </summary>
        [SerializeField]
        int lineNum;

        [SerializeField]
        UIPanel panel;
        /// <summary>
        /// Running offset for CreatePosNItem_AddedSize, reset to 0 by InitScroll.
        /// </summary>
        float totalLength = 0;
        [SerializeField]
        eScrollDirection scrollDirection = eScrollDirection.eVertical;

        [SerializeField]
        GameObject GridObj;

        UIGrid uiGrid;

        #endregion


        #region class field

        /// <summary>
        /// Free slots waiting for reuse, always taken from the front.
        /// </summary>
        System.Collections.Generic.List<GameObject> listPosPoolUnit = new System.Collections.Generic.List<GameObject>();
        /// <summary>
        /// Slots currently placed under GridObj in creation order, so listPosObj[i] is the slot
        /// named Pos followed by i.
        /// </summary>
        System.Collections.Generic.List<GameObject> listPosObj = new System.Collections.Generic.List<GameObject>();

        /// <summary>
        /// Free item objects, taken from the front by CreateItem.
        /// </summary>
        System.Collections.Generic.List<GameObject> listItemPoolUnit = new System.Collections.Generic.List<GameObject>();


        #endregion

        #region private method

        //아이템은 독립시켜났지만, 똑같은 resource 를 찾기 위한 Pool UI를 리스트로 관리한다.
        private void CreateItemPool()
        {

            // Only objects under itemPoolObj named exactly like prefabItem count as pooled items.
            listItemPoolUnit.Clear();
            //자식개체 획득
            //Child로 찾을 경우 하위까지 찾지 않기 때문에 LINQ를 활용하여 처리.

            var iEnumeratorObject = from obj in Unity.Linq.GameObjectExtensions.Descendants( itemPoolObj )
                                    where obj.name.Equals(prefabItem.name)
                                    select obj;

            foreach (var item in iEnumeratorObject)
            {
                listItemPoolUnit.Add(item);
            }
        }
        private void CreatePosPool()
        {
            // 리스트 초기화
            listPosPoolUnit.Clear();


            // Placed slots are renamed Pos plus their index, so returned slots still pass this
            // filter.
            var iEnumeratorObject = from obj in Unity.Linq.GameObjectExtensions.Descendants( posPoolObj )
                                    where obj.name.StartsWith("Pos")
                                    select  obj;


            //하위 전체 오브젝트 중 포즈라는 명칭으로 시작하는 오브젝트만 리스트에 더하기
            foreach( var item in iEnumeratorObject)
            {

                listPosPoolUnit.Add( item );
            }
        }

        #endregion

        // Use this for initialization
        void Awake()
        {
            // The pools must be filled before any CreatePosNItem call takes from them.
            CreatePosPool();
            CreateItemPool();


            //포지션 인덱스 초기화 UI가 늘어날 때 마다 ++ 해준다.
            posIndex = 0;
        }

        public void CreatePosNItem_AddedSize(ScrollItemInfo _Item, int _ItemIndex, int _AddLength = 0, bool DontScroll = false)
        {
            // The 10-unit gap is added before positioning, so the first slot already sits at
            // -(add+10). Example, vertical with _AddLength 100 then 50: the slots land at y -110
            // and -170.
            totalLength += _AddLength + 10;


            if (listPosPoolUnit.Count > 0)
            {
                // Reuses the front pooled slot. The else branch gives the same placement to a new
                // prefabPos instance.
                Transform trPos = listPosPoolUnit[0].transform;
                trPos.parent = GridObj.transform;
                trPos.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.y = -totalLength;

                    // Scrolling turns on once this slot's offset passes the panel height. Nothing
                    // here turns it off again; only InitScroll does.
                    if (Mathf.Abs(vecPos.y) > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = totalLength;
                    if (Mathf.Abs(vecPos.x) > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;

                listPosPoolUnit.RemoveAt(0);
                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);

            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabPos);
                Transform trPos = obj.transform;

                trPos.parent = GridObj.transform;
                obj.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.y = -totalLength;

                    if (Mathf.Abs(vecPos.y) > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = totalLength;
                    if (Mathf.Abs(vecPos.x) > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }


                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;


                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);
            }

            // Incremented after CreateItem so the item lands in listPosObj[posIndex], the slot
            // just added.
            posIndex++;
        }

        public void CreatePosNItem_ByLine(ScrollItemInfo _Item, int _ItemIndex, bool DontScroll = false)
        {
            if (listPosPoolUnit.Count > 0)
            {
                Transform trPos = listPosPoolUnit[0].transform;
                trPos.parent = GridObj.transform;
                trPos.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    // Fills a line of lineNum slots across x, then moves down one posLength per
                    // line. Example: lineNum 2, posLength 155, posAnotherLength 200. posIndex 3
                    // gives x 200 and y -155.
                    vecPos.x = (posIndex % lineNum) * posAnotherLength;
                    vecPos.y = -(((int)(posIndex / (float)lineNum)) * posLength);

                    // Compares the slot's far edge (offset plus posLength) with the panel height.
                    // Example: height 600 and posLength 155 turn scrolling on at line offset 465,
                    // because 620 > 600.
                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    // Horizontal is the transpose: lineNum slots go down y, and a new column
                    // starts every lineNum slots.
                    vecPos.x = ((int)(posIndex / (float)lineNum)) * posLength;
                    vecPos.y = -(posIndex % lineNum) * posAnotherLength;

                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;


                listPosPoolUnit.RemoveAt(0);
                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);

            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabPos);
                Transform trPos = obj.transform;

                trPos.parent = GridObj.transform;
                obj.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.x = (posIndex % lineNum) * posAnotherLength;
                    vecPos.y = -(((int)(posIndex / (float)lineNum)) * posLength);

                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = ((int)(posIndex / (float)lineNum)) * posLength;
                    vecPos.y = -(posIndex % lineNum) * posAnotherLength;

                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;


                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);
            }

            posIndex++;
        }

        public void CreatePosNItem(ScrollItemInfo _Item, int _ItemIndex, bool DontScroll = false)
        {

            if (listPosPoolUnit.Count > 0)
            {
                Transform trPos = listPosPoolUnit[0].transform;
                trPos.parent = GridObj.transform;
                trPos.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    // Single-line layout: slot n sits n*posLength along the axis.
                    vecPos.y = -posIndex * posLength;

                    // Example: posLength 155, panel height 600. posIndex 3 gives 465+155 = 620 >
                    // 600, so scrolling is enabled from the fourth slot.
                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = posIndex * posLength;
                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;


                listPosPoolUnit.RemoveAt(0);
                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);
            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabPos);
                Transform trPos = obj.transform;

                trPos.parent = GridObj.transform;
                obj.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.y = -posIndex * posLength;
                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = posIndex * posLength;
                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;

                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);
            }

            posIndex++;
        }

        float startXPosInAlignX = 0.0f;
        /// <summary>
        /// Left edge that centers _TotalunitNum slots in the panel, clamped to [0, panel.width].
        /// Example: width 800, posLength 155. Three slots give 400-232.5 = 167.5. Six slots give a
        /// negative result, which clamps to 0 and left-aligns the row.
        /// </summary>
        private void Calcul_startXPosInAlignX(int _TotalunitNum)
        {
            startXPosInAlignX = Mathf.Clamp(panel.width / 2 - (posLength / 2) * _TotalunitNum, 0, panel.width);
        }

        
        public void CreatePosNItem_AlignCenter(ScrollItemInfo _Item, int _ItemIndex, int _TotalUnitNum, bool DontScroll = false)
        {
            // A value of 0 doubles as "not computed". The start is therefore computed on the first
            // call after InitScroll, and again on every call whenever it clamps to 0.
            if (startXPosInAlignX == 0.0f)
                Calcul_startXPosInAlignX(_TotalUnitNum);
            

            if (listPosPoolUnit.Count > 0)
            {

                Transform trPos = listPosPoolUnit[0].transform;
                trPos.parent = GridObj.transform;
                trPos.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.y = -posIndex * posLength;

                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    // Only the horizontal direction uses the centered start; vertical placement
                    // matches CreatePosNItem.
                    vecPos.x = startXPosInAlignX + (posIndex * posLength);
                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;

                listPosPoolUnit.RemoveAt(0);
                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);

            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabPos);
                Transform trPos = obj.transform;

                trPos.parent = GridObj.transform;
                obj.name = "Pos" + posIndex.ToString();
                Vector3 vecPos = Vector3.zero;

                if (scrollDirection == eScrollDirection.eVertical)
                {
                    vecPos.y = -posIndex * posLength;
                    if (Mathf.Abs(vecPos.y) + posLength > panel.height && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }
                else
                {
                    vecPos.x = startXPosInAlignX + (posIndex * posLength);
                    if (Mathf.Abs(vecPos.x) + posLength > panel.width && !DontScroll)
                    {
                        SetScrollEnable(true);
                    }
                }

                trPos.localPosition = vecPos;
                trPos.localScale = Vector3.one;


                listPosObj.Add(trPos.gameObject);

                CreateItem(posIndex, _Item, _ItemIndex);
            }

            posIndex++;
        }

        /// <summary>
        /// Parents an item under the slot at _Index, reusing a pooled item when one is available,
        /// and hands it _Item and _ItemIndex. _Index must already exist in listPosObj.
        /// </summary>
        private void CreateItem(int _Index, ScrollItemInfo _Item, int _ItemIndex)
        {

            if (listItemPoolUnit.Count > 0)
            {

                Transform trItem = listItemPoolUnit[0].transform;
                trItem.parent = listPosObj[_Index].transform;


                trItem.localPosition = Vector3.zero;
                trItem.localScale = Vector3.one;

                ScrollItemManager mngItem = listItemPoolUnit[0].GetComponent<ScrollItemManager>();
                mngItem.SetItemInfo(_Item, _ItemIndex);

                listItemPoolUnit.RemoveAt(0);


            }
            else
            {

                GameObject obj = GameObject.Instantiate(prefabItem);
                // Keeping the prefab name lets BlankItem find this item under its slot when
                // returning it to the pool.
                obj.name = prefabItem.name;


                obj.transform.parent = listPosObj[_Index].transform;

                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;

                ScrollItemManager mngItem = obj.GetComponent<ScrollItemManager>();
                mngItem.SetItemInfo(_Item, _ItemIndex);
            }


        }

        /// <summary>
        /// Needs a UIScrollView on this object. Creation calls only ever pass true, and InitScroll
        /// passes false.
        /// </summary>
        public void SetScrollEnable(bool _Enable)
        {
            GetComponent<UIScrollView>().enabled = _Enable;
        }

        public void InitScroll()
        {
            // Zeroed so the next CreatePosNItem_AlignCenter recomputes the centered start for the
            // new list.
            startXPosInAlignX = 0;
            //스크롤 업을 비활성화 함.
            SetScrollEnable(false);
            totalLength = 0;
            // BlankItem must run before BlankPos because it walks listPosObj to find each slot's
            // item, and BlankPos empties that list. Call InitScroll before refilling, since it
            // also resets totalLength and posIndex.
            BlankItem();
            BlankPos();
            InitPos();
        }

        Transform thisTran;
        Vector3 initLocalVector;
        /// <summary>
        /// Lets the first InitPos record the panel's resting position, so later calls restore it
        /// instead of capturing a scrolled one.
        /// </summary>
        bool bInitLocalVector = false;
        void InitPos()
        {


            thisTran = this.gameObject.transform;
            if (bInitLocalVector == false)
            {
                initLocalVector = thisTran.localPosition;
                bInitLocalVector = true;
            }

            // A running SpringPanel would keep moving the panel after the reset, so it is stopped
            // first.
            SpringPanel sp = this.GetComponent<SpringPanel>();
            if (sp != null)
                sp.enabled = false;

            // Both directions reset the same way: the restored localPosition plus a zero
            // clipOffset puts the clipped view back at its start. A UIPanel must be on this
            // object.
            if (scrollDirection == eScrollDirection.eVertical)
            {
                thisTran.localPosition = initLocalVector;
                UIPanel up = this.GetComponent<UIPanel>();
                up.clipOffset = Vector2.zero;
            }
            else
            {
                thisTran.localPosition = initLocalVector;
                UIPanel up = this.GetComponent<UIPanel>();
                up.clipOffset = Vector2.zero;

            }

        }

        private void BlankPos()
        {

            //liPosObj를 pool에 다시 넣는다.
            //역순으로 넣어 처리.

            for (int i = listPosObj.Count - 1; i >= 0; i--)
            {


                // The loop runs backwards so RemoveAt(i) does not shift entries not yet visited.
                // Returned slots go to the end of the pool in reverse creation order.
                Transform trPosTemp = listPosObj[i].transform;

                trPosTemp.parent = posPoolObj.transform;
                trPosTemp.localPosition = Vector3.zero;
                trPosTemp.localScale = Vector3.one;

                listPosPoolUnit.Add(listPosObj[i]);
                listPosObj.RemoveAt(i);
            }

            //pos의 인덱스 0으로 초기화.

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
