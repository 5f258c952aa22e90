/*
 * Age-limit purchase popup. Awake collects prefixed child widgets into typed lists, wires the
 * buttons, then listens for MsgPopupOpenBuyLimit. Each open message stores the item uid, fills two
 * labels with limit values read from common_info, and shows the view. Choosing an age bracket
 * sends Shop_Request_AgeLimit with 15, 19 or 20. Only when that request's callback runs is
 * MsgDecideBuyLimitOpenBuyPopup published with the stored uid and the view hidden. Cancel just
 * hides the view.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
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
    public class Popup_BuyLimit : MonoBehaviour
    {
        /// <summary>
        /// 버튼 이름
        /// </summary>
        private enum eUIBtn
        {
            /// <summary>
            /// The enum values are used as list indexes, so their order must match the order in
            /// which InitUIObj finds the btn_p_ children: btn_p_limit15 must be the first button
            /// found and btn_p_cancel the fourth.
            /// </summary>
            btn_p_limit15,
            btn_p_limit19,
            btn_p_limit20over,

            btn_p_cancel
        }

        /// <summary>
        /// 텍스트 컴포넌트
        /// </summary>
        private enum eUILabel
        {
            /// <summary>
            /// Indexes into listLabel, so these two labels must be the first and second label_p_
            /// children in hierarchy order.
            /// </summary>
            label_p_limit15content,
            label_p_limit19content
        }

        /// <summary>
        /// Obj 컴포넌트
        /// </summary>
        private enum eUIObj
        {
            /// <summary>
            /// Index 0 of listObj; showing or hiding this object opens or closes the whole popup.
            /// </summary>
            obj_p_view,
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

        /// <summary>
        /// Set by each open message and read later by the bracket button callbacks; until the first
        /// message arrives it is 0.
        /// </summary>
        private long uid;

        private void Awake()
        {
            // InitUIObj must run before TreatBtnClick and before any message is handled, since
            // both index into the lists it fills.
            InitUIObj();
            TreatBtnClick();

            // TakeUntilDestroy ends the subscription when this component is destroyed, so a
            // destroyed popup stops reacting to open messages.
            MessageBroker.Default.Receive<MsgPopupOpenBuyLimit>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    uid = _x.uid;

                    // Reads the single value of the common_info row titled purchase_limit_15 and
                    // passes it as the replacement argument for the ui_900 text.
                    var charge = SQLMainLobbyQuery.GetSQLData_One_ToString("select value from common_info where title='purchase_limit_15'");
                    listLabel[(int)eUILabel.label_p_limit15content].text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_900", "ui_text", charge);

                    // charge is reused for the purchase_limit_19 row and the ui_901 text.
                    charge = SQLMainLobbyQuery.GetSQLData_One_ToString("select value from common_info where title='purchase_limit_19'");
                    listLabel[(int)eUILabel.label_p_limit19content].text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_901", "ui_text", charge);

                    listObj[(int)eUIObj.obj_p_view].SetActive(true);
                });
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
            // Descendants walks the whole subtree below this object in hierarchy order, so each
            // list is ordered as the children appear, and that order is what the eUI enums index
            // into. The prefix tex_p has no trailing underscore, so any name starting with those
            // five characters counts as a texture.
            var decendTrans = this.gameObject.Descendants().Where(x =>
                x.name.StartsWith("btn_p_") ||
                x.name.StartsWith("label_p_") ||
                x.name.StartsWith("obj_p_") ||
                x.name.StartsWith("spr_p_") ||
                x.name.StartsWith("tex_p") ||
                x.name.StartsWith("pgs_p_")
            );

            // Clearing first makes a repeated call rebuild the lists instead of appending a second
            // copy of every widget.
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
                    // GetComponent gives null when the component is absent; the null is still
                    // added, so later indexes stay aligned with the hierarchy.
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
            // ThrottleFirst passes the first click and drops further clicks for 0.5 seconds, so a
            // quick double tap produces one action.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_view].SetActive(false);
                });

            listBtn[(int)eUIBtn.btn_p_limit15].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    // The popup stays visible until the request's callback runs; the buy popup
                    // message and the hide both happen inside that callback.
                    scene_mainlobby.Instance.packetManager.Shop_Request_AgeLimit(15, () =>
                    {
                        MessageBroker.Default.Publish(new MsgDecideBuyLimitOpenBuyPopup()
                        {
                            uid = this.uid
                        });

                        listObj[(int)eUIObj.obj_p_view].SetActive(false);
                    });
                });

            // Same flow as the 15 bracket, sending 19 to the server.
            listBtn[(int)eUIBtn.btn_p_limit19].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    scene_mainlobby.Instance.packetManager.Shop_Request_AgeLimit(19, () =>
                    {
                        MessageBroker.Default.Publish(new MsgDecideBuyLimitOpenBuyPopup()
                        {
                            uid = this.uid
                        });

                        listObj[(int)eUIObj.obj_p_view].SetActive(false);
                    });
                });

            // The highest bracket sends 20.
            listBtn[(int)eUIBtn.btn_p_limit20over].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    scene_mainlobby.Instance.packetManager.Shop_Request_AgeLimit(20, () =>
                    {
                        MessageBroker.Default.Publish(new MsgDecideBuyLimitOpenBuyPopup()
                        {
                            uid = this.uid
                        });

                        listObj[(int)eUIObj.obj_p_view].SetActive(false);
                    });
                });
        }
    }
}
