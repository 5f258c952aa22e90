/*
 * Shows which ships each grade can yield, split into R, SR and SSR scroll lists with a percentage
 * label per grade. Awake gathers tagged children into typed lists, wires the two close buttons,
 * lines up the scroll managers in R, SR, SSR order and listens for Msg_PopupOpen_GradeInfo. Each
 * message clears the three lists, fills them from the ship_info table by one of three filters (a
 * single ship, a ship class, or producible ships optionally narrowed to a group), writes the
 * percentages and opens the view. PrefabGrade renders one entry by loading its texture key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System;
using talnorio.Global;
using talnorio.Global.Util;
using talnorio.Mainlobby;
using static talnorio.Mainlobby.Ship_Building;

// 등급 정보
namespace talnorio.Mainlobby
{
    public class PrefabGradeInfo : ScrollItemInfo
    {
        /// <summary>
        /// Resource key of the ship face image; null until a list fills it.
        /// </summary>
        public string TexName = null;
    }

    public class PrefabGrade : ScrollItemManager
    {
        /// <summary>
        /// Expects a PrefabGradeInfo and loads its TexName through ResMgr as this UITexture's
        /// texture; the index is not used.
        /// </summary>
        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            PrefabGradeInfo info = _ItemInfo as PrefabGradeInfo;

            GetComponent<UITexture>().mainTexture = Singleton<ResMgr>.Instance.Refrence(info.TexName, typeof(Texture)) as Texture;
        }
    }

    /// <summary>
    /// Published to open the popup. A shipIdx other than 0 selects a single ship; otherwise a
    /// shipClass other than "0" selects a class; otherwise producible ships are shown, narrowed to
    /// a group unless groupNum is -1.
    /// </summary>
    public class Msg_PopupOpen_GradeInfo
    {
        public long shipIdx;
        public string shipClass;
        public float percentR;
        public float percentSR;
        public float percentSSR;

        // 부산점령전 이벤트
        public int groupNum;   // 만들 수 있는 배 중에 group에 속한 배만 보여줌
    }

    public class Popup_GradeInfo : MonoBehaviour
    {
        /// <summary>
        /// Filled by InitUIObj in hierarchy order and read through the eUI enums, so each group of
        /// tagged children must appear in the same order as its enum.
        /// </summary>
        List<ScrollItemListManager> listScrollManager = new List<ScrollItemListManager>();
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        #region UI Tag Enum

        enum eUIBtn
        {
            btn_p_cancel = 0,
            btn_p_ok,
        }

        enum eUIObj
        {
            obj_p_view = 0,
            obj_p_mentallist_ssr,
            obj_p_mentallist_sr,
            obj_p_mentallist_r,
        }

        /// <summary>
        /// Listed SSR first, so the first label_p_ child must be the SSR percentage.
        /// </summary>
        enum eUILabel
        {
            label_p_percent_ssr = 0,
            label_p_percent_sr,
            label_p_percent_r,
        }

        /// <summary>
        /// Values index listScrollManager, which Awake fills in this R, SR, SSR order.
        /// </summary>
        enum ShipGrade
        {
            R = 0,
            SR,
            SSR
        }

        #endregion

        /// <summary>
        /// InitUIObj must run before the button wiring and the scroll manager lookups, since both
        /// index the lists it fills.
        /// </summary>
        void Awake()
        {
            InitUIObj();

            TreatBtnClick();
            listScrollManager.Clear();
            // Added in R, SR, SSR order so listScrollManager indices match ShipGrade, even though
            // the eUIObj order runs the other way.
            listScrollManager.Add(listObj[(int)eUIObj.obj_p_mentallist_r].GetComponent<ScrollItemListManager>());
            listScrollManager.Add(listObj[(int)eUIObj.obj_p_mentallist_sr].GetComponent<ScrollItemListManager>());
            listScrollManager.Add(listObj[(int)eUIObj.obj_p_mentallist_ssr].GetComponent<ScrollItemListManager>());

            // 시설 확률 정보
            MessageBroker.Default.Receive<Msg_PopupOpen_GradeInfo>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Lists are filled before the view is made active.
                    ShowGradeInfo(_x);
                    listObj[(int)eUIObj.obj_p_view].SetActive(true);
                });
        }

        // 등급정보의 배 리스트
        void ShowGradeInfo(Msg_PopupOpen_GradeInfo GradeInfo)
        {
            // A nonzero shipIdx takes precedence over the other filters and shows just that ship.
            if (GradeInfo.shipIdx != 0)
            {
                // 하나의 배만 보여줌.

                List<string> listString = new List<string>();
                // listString is expected to hold grade, then face_2d; the face_2d value becomes
                // the item's texture key.
                SQLMainLobbyQuery.GetSQLData("select grade, face_2d from ship_info where idx =" + GradeInfo.shipIdx, ref listString);

                // All three lists are cleared so entries from an earlier opening do not remain.
                listScrollManager[0].InitScroll();
                listScrollManager[1].InitScroll();
                listScrollManager[2].InitScroll();

                PrefabGradeInfo _PrefabGradeItemInfo = new PrefabGradeInfo();
                _PrefabGradeItemInfo.TexName = listString[1];

                // A grade other than R, SR or SSR adds no item.
                switch(listString[0])
                {
                    case "R":
                        listScrollManager[0].CreatePosNItem(_PrefabGradeItemInfo, 0, false);
                        break;
                    case "SR":
                        listScrollManager[1].CreatePosNItem(_PrefabGradeItemInfo, 0, false);
                        break;
                    case "SSR":
                        listScrollManager[2].CreatePosNItem(_PrefabGradeItemInfo, 0, false);
                        break;
                }

                // Percent fields are divided by 100 and printed with two decimals, for example
                // percentSR 1250 gives 12.50; all three branches format them the same way.
                listLabel[(int)eUILabel.label_p_percent_r].text = (GradeInfo.percentR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_sr].text = (GradeInfo.percentSR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_ssr].text = (GradeInfo.percentSSR / 100f).ToString("0.00"); ;
            }
            else if (GradeInfo.shipClass != "0")
            {
                // 특정 카테고리의 배만 보여줌

                List<SQLMultiString> listShip = new List<SQLMultiString>();
                // Null becomes empty and each single quote is doubled so the value stays inside
                // the SQL string literal.
                string shipClass = (GradeInfo.shipClass ?? "").Replace("'", "''");
                SQLMainLobbyQuery.GetSQLDataMulti("select grade, face_2d, idx from ship_info where class = '" + shipClass + "'", ref listShip);

                listScrollManager[(int)ShipGrade.R].InitScroll();
                listScrollManager[(int)ShipGrade.SR].InitScroll();
                listScrollManager[(int)ShipGrade.SSR].InitScroll();

                // The index passed is the row's position in the whole result, not within its
                // grade, so in results R, SSR, R the second R item gets 2.
                for (int i = 0; i < listShip.Count; i++)
                {
                    PrefabGradeInfo _PrefabGradeItemInfo = new PrefabGradeInfo();
                    _PrefabGradeItemInfo.TexName = listShip[i].listReturn[1];

                    switch (listShip[i].listReturn[0])
                    {
                        case "R":
                            listScrollManager[0].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                        case "SR":
                            listScrollManager[1].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                        case "SSR":
                            listScrollManager[2].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                    }
                }

                listLabel[(int)eUILabel.label_p_percent_r].text = (GradeInfo.percentR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_sr].text = (GradeInfo.percentSR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_ssr].text = (GradeInfo.percentSSR / 100f).ToString("0.00"); ;
            }
            else
            {
                // 가차에서 제작 가능한 배만 보여줌.
                List<SQLMultiString> listShip = new List<SQLMultiString>();
                // Reached when shipIdx is 0 and shipClass is "0"; lists every ship flagged
                // is_produceable.
                SQLMainLobbyQuery.GetSQLDataMulti("select grade, face_2d, idx from ship_info where is_produceable==1", ref listShip);

                listScrollManager[(int)ShipGrade.R].InitScroll();
                listScrollManager[(int)ShipGrade.SR].InitScroll();
                listScrollManager[(int)ShipGrade.SSR].InitScroll();

                // 부산 점령전 추가
                List<int> shipGroups = new List<int>();
                List<SQLMultiInt> tempShipGroups = new List<SQLMultiInt>();

                // -1 means no group filter; any other value first collects the ship_idx values of
                // that group.
                if (GradeInfo.groupNum != -1)   
                {
                    // groupNomr가 -1이 아니면 부산전 확률 정보인것이다
                    SQLMainLobbyQuery.GetSQLDataMulti("select ship_idx from ship_building_group where group_num=" + GradeInfo.groupNum, ref tempShipGroups);

                    // 그냥, 보여줄 배를 뽑아놓는다
                    for(int j = 0; j < tempShipGroups.Count; j++)
                    {
                        shipGroups.Add(tempShipGroups[j].listReturn[0]);
                    }
                }
                
                for (int i = 0; i < listShip.Count; i++)
                {
                    // 부산 점령전 확률 확인의 경우, group에 묶인 배를 따로 골라낸다
                    if(GradeInfo.groupNum != -1)
                    {
                        // The idx column comes back as text and is converted before the lookup;
                        // rows outside the group are skipped but still advance i.
                        int shipId = SQLMainLobbyQuery.StringToInt(listShip[i].listReturn[2]);
                        if (!shipGroups.Contains(shipId))
                            continue;   // 제대로 보여지지 말아야 할 놈이다
                    }

                    PrefabGradeInfo _PrefabGradeItemInfo = new PrefabGradeInfo();
                    _PrefabGradeItemInfo.TexName = listShip[i].listReturn[1];

                    switch (listShip[i].listReturn[0])
                    {
                        case "R":
                            listScrollManager[0].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                        case "SR":
                            listScrollManager[1].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                        case "SSR":
                            listScrollManager[2].CreatePosNItem(_PrefabGradeItemInfo, i, false);
                            break;
                    }
                }

                listLabel[(int)eUILabel.label_p_percent_r].text = (GradeInfo.percentR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_sr].text = (GradeInfo.percentSR / 100f).ToString("0.00");
                listLabel[(int)eUILabel.label_p_percent_ssr].text = (GradeInfo.percentSSR / 100f).ToString("0.00"); ;
            }
        }

        // UI 태그에 의한 리스트 갱신
        void InitUIObj()
        {
            // UILabel, UITexture 갯수가 많아서 보기 어려우니까.. 통합.
            var components = this.gameObject.Descendants().Where(
                x => x.name.StartsWith("btn_p_") ||
                     x.name.StartsWith("label_p_") ||
                     x.name.StartsWith("obj_p_") ||
                     x.name.StartsWith("spr_p_") ||
                     x.name.StartsWith("tex_p") ||
                     x.name.StartsWith("pgs_p_")
                );

            // Cleared before refilling so each list holds only the children found in this pass.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            // Each child goes to the first prefix it matches in this chain.
            foreach (var component in components)
            {
                if (component.name.StartsWith("btn_p_"))
                {
                    UIButton btn = component.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (component.name.StartsWith("label_p_"))
                {
                    UILabel label = component.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (component.name.StartsWith("obj_p_"))
                {
                    listObj.Add(component);
                }
                else if (component.name.StartsWith("spr_p_"))
                {
                    UISprite sprite = component.GetComponent<UISprite>();
                    listSprite.Add(sprite);
                }
                else if (component.name.StartsWith("tex_p"))
                {
                    // This prefix has no trailing underscore, so any name starting with tex_p
                    // matches.
                    UITexture texture = component.GetComponent<UITexture>();
                    listTexture.Add(texture);
                }
                else if (component.name.StartsWith("pgs_p_"))
                {
                    UIProgressBar progress = component.GetComponent<UIProgressBar>();
                    listProgressBar.Add(progress);
                }
            }
        }

        // 버튼 눌리는 거 관리
        void TreatBtnClick()
        {
            // Both buttons only hide the view; ThrottleFirst drops further clicks within 0.5 s of
            // one that got through.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });

            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
        }
    }
}
