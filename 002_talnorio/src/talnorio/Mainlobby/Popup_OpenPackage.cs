/*
 * Shows the contents of opened packages, one package at a time. Msg_PopupOpen_OpenPackage opens
 * the view and starts CreatePackageList. For each package, the OK button is hidden and
 * CreateItemList reveals one more item every 0.5 seconds through PopupItemListManager_2Line, then
 * shows OK. The loop then waits until OK or cancel sets showNext, and after the last package the
 * view closes. showNext is the only state shared between the click handlers and the coroutine.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using WizardInventory = DataStructs.Consts.Wizard.Inventory;

namespace talnorio.Mainlobby
{
    public class Msg_PopupOpen_OpenPackage
    {
        /// <summary>
        /// Defaults to an empty list; with no packages, CreatePackageList skips its loop and closes
        /// the view right after opening it.
        /// </summary>
        public List<Store.OpenedPackage> listOpenedPackage = new List<Store.OpenedPackage>();
    }

    public class Popup_OpenPackage : MonoBehaviour
    {
        /// <summary>
        /// 버튼 이름
        /// </summary>
        private enum eUIBtn
        {
            /// <summary>
            /// Indexes into listBtn in the hierarchy order found by InitUIObj: btn_p_ok must be the
            /// first btn_p_ child and btn_p_cancel the second.
            /// </summary>
            btn_p_ok,
            btn_p_cancel
        }

        /// <summary>
        /// Obj 컴포넌트
        /// </summary>
        private enum eUIObj
        {
            /// <summary>
            /// obj_p_view is the whole popup, obj_p_viewsmall the per-package panel, and obj_p_list
            /// the object holding the list manager; their hierarchy order must match these indexes.
            /// </summary>
            obj_p_view,
            obj_p_viewsmall,
            obj_p_list
        }

        /// <summary>
        /// 버튼은 btn_p_ 로 시작
        /// 텍스트는 label_p_
        /// 게임 오브젝트는 obj_p_
        /// 스프라이트는 spr_p_
        /// 텍스쳐는 tex_p
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        private PopupItemListManager_2Line listManager;
        /// <summary>
        /// Cleared at the start of each package and set by either button; CreatePackageList polls
        /// it to move to the next package.
        /// </summary>
        private bool showNext = false;

        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();

            // Must come after InitUIObj, which fills listObj.
            listManager = listObj[(int)eUIObj.obj_p_list].GetComponent<PopupItemListManager_2Line>();

            // subscribe
            MessageBroker.Default.Receive<Msg_PopupOpen_OpenPackage>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_view].SetActive(true);
                    // Running as a coroutine lets the reveal and the wait for a click span many
                    // frames.
                    StartCoroutine(CreatePackageList(_x.listOpenedPackage));
                });
        }

        private IEnumerator CreatePackageList(List<Store.OpenedPackage> _ListOpenedPackage)
        {
            // One WaitForSeconds instance is reused for every poll instead of allocating one per
            // wait.
            WaitForSeconds w = new WaitForSeconds(0.5f);

            var CrewIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from reward_info where title='crew'");

            for (int i = 0; i < _ListOpenedPackage.Count; i++)
            {
                // Reset before the items are built; a click during the reveal sets it back to
                // true, and the wait loop below then ends without needing another click.
                showNext = false;

                // OK stays hidden until CreateItemList finishes, so it only appears once every
                // item of the package is visible.
                listBtn[(int)eUIBtn.btn_p_ok].gameObject.SetActive(false);
                // Each button click hides this panel; it is shown again here for the next package.
                listObj[(int)eUIObj.obj_p_viewsmall].SetActive(true);

                // Yielding the started coroutine waits for the whole reveal to finish before
                // polling begins.
                yield return StartCoroutine(CreateItemList(_ListOpenedPackage[i].items));

                // Polled every 0.5 seconds, so moving on can lag a click by up to half a second.
                while (!showNext)
                {
                    yield return w;
                }
            }

            // Reached after every package has been dismissed; this closes the whole popup.
            listObj[(int)eUIObj.obj_p_view].SetActive(false);
        }

        private IEnumerator CreateItemList(List<Store.OpenedPackage.OpenedPackageItem> _ListItem)
        {
            WaitForSeconds w = new WaitForSeconds(0.5f);

            var CrewIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from reward_info where title='crew'");

            var ListItemInfo = new List<PrefabBuyItemInfo>();

            for (int i = 0; i < _ListItem.Count; i++)
            {
                PrefabBuyItemInfo info = new PrefabBuyItemInfo();
                // An item counts as crew when its type equals the idx of the reward_info row
                // titled crew.
                info.isCrew = _ListItem[i].type == CrewIdx ? true : false;
                info.useHave = false;
                info.getCount = _ListItem[i].count;
                info.idx = _ListItem[i].idx;
                info.type = _ListItem[i].type;

                string text = string.Empty;
                // The reward text from this call is discarded; only the image names, image type
                // and effect path are kept in info.
                SQLMainLobbyQuery.GetRewardImgNTextNEffPath(_ListItem[i].type, _ListItem[i].idx, out text, out info.imgName, out info.imgBGName, out info.imgType, out info.effPath);

                ListItemInfo.Add(info);
            }

            // Growing reveal: for 3 items, pass 1 shows item 0, pass 2 shows items 0 to 1, and
            // pass 3 shows items 0 to 2, with 0.5 seconds after each pass, or 1.5 seconds in
            // total. An empty item list skips this loop and shows OK at once.
            for(int i = 1; i <= _ListItem.Count; i++)
            {
                // InitList gets this pass's slot count before the items are placed, and each pass
                // places every item from the first one again.
                listManager.InitList(i);
                for (int j = 0; j < i; j++)
                {
                    // Passes the item's index and this pass's last index, i - 1, for center
                    // alignment.
                    listManager.CreatePosNItem_AlignCenter(ListItemInfo[j], j, i -1);
                }
                yield return w;
            }

            // Showing OK lets the user set showNext and move on to the next package.
            listBtn[(int)eUIBtn.btn_p_ok].gameObject.SetActive(true);
        }

        private IEnumerator CreateList(List<Store.OpenedPackage> _ListOpenedPackage)
        {
            WaitForSeconds w = new WaitForSeconds(1f);

            var CrewIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from reward_info where title='crew'");

            for (int i = 0; i < _ListOpenedPackage.Count; i++)
            {
                for (int j = 1; j <= _ListOpenedPackage[i].items.Count; j++)
                {
                    listManager.InitList(j + 1);
                    for (int k = 0; k < j; k++)
                    {
                        PrefabBuyItemInfo info = new PrefabBuyItemInfo();
                        info.isCrew = _ListOpenedPackage[i].items[j].type == CrewIdx ? true : false;
                        info.getCount = _ListOpenedPackage[i].items[j].count;
                        info.useHave = false;
                        info.idx = _ListOpenedPackage[i].items[j].idx;
                        info.type = _ListOpenedPackage[i].items[j].type;

                        SQLMainLobbyQuery.GetRewardImgNText(_ListOpenedPackage[i].items[j].type, _ListOpenedPackage[i].items[j].idx, out string text, out info.imgName, out info.imgBGName, out info.imgType);

                        listManager.CreatePosNItem_AlignCenter(info, k, j - 1);
                    }
                    yield return w;
                }
            }
        }

        /// <summary>
        /// 이 Popup의 UI오브젝트들을 초기화 해줌
        /// 오브젝트 들의 이름은 enum eUI~ 들을 따른다.
        /// 텍스트는 label_p_
        /// 게임 오브젝트는 obj_p_
        /// 스프라이트는 spr_p_
        /// </summary>
        private void InitUIObj()
        {
            // Descendants returns the subtree in hierarchy order, which fixes the indexes the eUI
            // enums rely on. The prefix tex_p has no trailing underscore.
            var decendTrans = this.gameObject.Descendants().Where(x =>
                x.name.StartsWith("btn_p_") ||
                x.name.StartsWith("label_p_") ||
                x.name.StartsWith("obj_p_") ||
                x.name.StartsWith("spr_p_") ||
                x.name.StartsWith("tex_p") ||
                x.name.StartsWith("pgs_p_")
            );

            // Cleared first so a second call does not append duplicates.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (var x in decendTrans)
            {
                if (x.name.StartsWith("btn_p_"))
                {
                    var btn = x.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (x.name.StartsWith("label_p_"))
                {
                    var label = x.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (x.name.StartsWith("obj_p_"))
                {
                    listObj.Add(x);
                }
                else if (x.name.StartsWith("spr_p_"))
                {
                    var spr = x.GetComponent<UISprite>();
                    listSprite.Add(spr);
                }
                else if (x.name.StartsWith("tex_p"))
                {
                    var texture = x.GetComponent<UITexture>();
                    listTexture.Add(texture);
                }
                else if (x.name.StartsWith("pgs_p_"))
                {
                    var pgs = x.GetComponent<UIProgressBar>();
                    listProgressBar.Add(pgs);
                }
            }
        }

        /// <summary>
        /// 버튼 이벤트 초기화
        /// </summary>
        private void TreatBtnClick()
        {
            // Cancel and OK act the same way: each hides the package panel and lets
            // CreatePackageList continue. ThrottleFirst drops repeat clicks for 0.5 seconds.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_viewsmall].SetActive(false);
                    showNext = true;
                });

            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_viewsmall].SetActive(false);
                    showNext = true;
                });
        }
    }
}
