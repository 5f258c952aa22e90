/*
 * Confirmation popup for buying a probability item from the shop. It listens to
 * Msg_PopupOpen_ShopBuying and keeps only messages with isProbability set. Before showing the
 * view, ShowPopupInfo stores the message and fills in the price, the question text and the
 * currency icon. OK hides the view and hands the stored message to the shop page manager, through
 * ProcessBuyingCash for cash purchases and ProcessBuying otherwise. No and cancel only hide the
 * view.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Async;
using UniRx.Triggers;
using Unity.Linq;
using WizardInventory = DataStructs.Consts.Wizard.Inventory;

namespace talnorio.Mainlobby
{
    public class Popup_ProbabilityBuying : MonoBehaviour
    {
        /// <summary>
        /// 버튼 이름
        /// </summary>
        private enum eUIBtn
        {
            /// <summary>
            /// Enum values index listBtn, so the buttons must appear in this order in the
            /// hierarchy.
            /// </summary>
            btn_p_ok,
            btn_p_no,
            btn_p_cancel
        }

        /// <summary>
        /// 텍스트 컴포넌트
        /// </summary>
        private enum eUILabel
        {
            /// <summary>
            /// label_p_ask must be the first label_p_ child found and label_p_price the second.
            /// </summary>
            label_p_ask,
            label_p_price
        }

        /// <summary>
        /// Obj 컴포넌트
        /// </summary>
        private enum eUIObj
        {
            /// <summary>
            /// obj_p_view must be the first obj_p_ child found and obj_p_finance_dmm the second.
            /// </summary>
            obj_p_view,
            obj_p_finance_dmm
        }

        /// <summary>
        /// 스프라이트 컴포넌트
        /// </summary>
        private enum eUISprite
        {
            /// <summary>
            /// spr_p_finance_nocash must be found before spr_p_finance_cash in the hierarchy.
            /// </summary>
            spr_p_finance_nocash,
            spr_p_finance_cash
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

        private Page_Shop_Manager shopManager;
        /// <summary>
        /// Resolved on first use through the scene's Shop page manager. Because of the as cast, a
        /// manager of another type yields null, and the lookup is tried again on the next access.
        /// </summary>
        private Page_Shop_Manager ShopManager
        {
            get
            {
                if (shopManager == null)
                {
                    shopManager = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;
                }
                return shopManager;
            }
        }

        private List<ShopPackageInItem> listPackageItem = new List<ShopPackageInItem>();

        /// <summary>
        /// Replaced by each open message; the OK handler uses the most recent one.
        /// </summary>
        private Msg_PopupOpen_ShopBuying shopBuyingInfo;

        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();

            MessageBroker.Default.Receive<Msg_PopupOpen_ShopBuying>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.isProbability == true)
                .Subscribe(_x =>
                {
                    // Filled before the view is shown, so the popup appears with the new item's
                    // values.
                    ShowPopupInfo(_x);

                    listObj[(int)eUIObj.obj_p_view].SetActive(true);
                });
        }

        /// <summary>
        /// 획득, 구매하려는 상품 정보 등록을 한다
        /// </summary>
        private void ShowPopupInfo(Msg_PopupOpen_ShopBuying Info)
        {
            shopBuyingInfo = Info;

            // After this branch exactly one currency display is visible: the dmm object, the cash
            // sprite or the non-cash sprite.
            if (shopBuyingInfo.isCash)
            {
                // The name dmm selects the obj_p_finance_dmm object instead of a sprite; any other
                // name is used as the cash sprite's spriteName.
                if (Info.financeImgName == "dmm")
                {
                    listSprite[(int)eUISprite.spr_p_finance_cash].gameObject.SetActive(false);
                    listObj[(int)eUIObj.obj_p_finance_dmm].SetActive(true);
                }
                else
                {
                    listObj[(int)eUIObj.obj_p_finance_dmm].SetActive(false);
                    listSprite[(int)eUISprite.spr_p_finance_cash].gameObject.SetActive(true);
                    listSprite[(int)eUISprite.spr_p_finance_cash].spriteName = Info.financeImgName;
                }

                listSprite[(int)eUISprite.spr_p_finance_nocash].gameObject.SetActive(false);
            }
            else
            {
                // For non-cash purchases, financeImgName becomes the sprite name of the non-cash
                // icon, and both cash displays are hidden.
                listSprite[(int)eUISprite.spr_p_finance_nocash].gameObject.SetActive(true);
                listSprite[(int)eUISprite.spr_p_finance_nocash].spriteName = Info.financeImgName;

                listObj[(int)eUIObj.obj_p_finance_dmm].SetActive(false);
                listSprite[(int)eUISprite.spr_p_finance_cash].gameObject.SetActive(false);
            }

            // The price is shown with plain ToString, without grouping or currency formatting.
            listLabel[(int)eUILabel.label_p_price].text = Info.price.ToString();

            // Fills the ui_1257 text with the item name as its replacement argument.
            listLabel[(int)eUILabel.label_p_ask].text = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1257", "ui_text", Info.itemName);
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
            // ThrottleFirst ignores repeat clicks for 0.5 seconds. Cancel and no only close the
            // popup and leave shopBuyingInfo unchanged.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_view].SetActive(false);
                });

            listBtn[(int)eUIBtn.btn_p_no].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_view].SetActive(false);
                });

            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_x =>
                {
                    // The view is hidden before the buy call, so the popup is closed whatever the
                    // shop manager does next.
                    listObj[(int)eUIObj.obj_p_view].SetActive(false);

                    // isCash picks the cash path, the same flag ShowPopupInfo used to choose the
                    // currency icon.
                    if (shopBuyingInfo.isCash)
                    {
                        ShopManager.ProcessBuyingCash(shopBuyingInfo);
                    }
                    else
                    {
                        ShopManager.ProcessBuying(shopBuyingInfo);
                    }
                });
        }
    }
}
