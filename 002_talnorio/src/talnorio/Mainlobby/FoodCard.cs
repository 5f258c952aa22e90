/*
 * Drives one food card in a scrolling kitchen list. SetItemInfo stores the card's slot index and
 * food data, and ShowFoodInfo shows the count, an exhausted marker, and the amount and texture
 * read from the food_info table. Clicking the card publishes an add-food request, unless no ship
 * is placed in the dormitory or the food is exhausted. A reply with a matching idx lowers the
 * count and redraws the card. The buy button opens a purchase popup through the broker, and
 * outside free play the tutorial messages lock and unlock the controls.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using talnorio.Global;
using System;
using Unity.Linq;

using UniRx;
using UniRx.Triggers;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
    public class FoodCardInfo : ScrollItemInfo
    {
        public Dormitory.Kitchen.Storage food = new Dormitory.Kitchen.Storage();
    }

    public partial class FoodCard : ScrollItemManager
    {
        enum eUIBtn
        {
            btn_u_food_buy,
        }
        /// <summary>
        /// Filled by InitUIObj and indexed by eUIBtn.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();

        enum eUILabel
        {
            label_u_foodhave,
            label_u_foodinsert,
        }
        List<UILabel> listLabel = new List<UILabel>();

        enum eUIObj
        {
            obj_u_exhausted,
        }
        List<GameObject> listObj = new List<GameObject>();

        public enum eUITexture
        {
            tex_u_food,
        }
        List<UITexture> listTexture = new List<UITexture>();

        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        /// <summary>
        /// Food amount a single add inserts, parsed from food_info in ShowFoodInfo and sent with
        /// each add request.
        /// </summary>
        int insert = 0;
        /// <summary>
        /// The list position given by SetItemInfo; the card at position 0 also publishes the
        /// tutorial dialog resume message.
        /// </summary>
        int slotIndex = 0;
        Dormitory.Kitchen.Storage food = new Dormitory.Kitchen.Storage();

        TutorialPage tutorialPage = TutorialPage.Base;

        void Awake()
        {
            // Must run before TreatBtnClick, which indexes listBtn.
            InitUIObj();
            TreatBtnClick();

            // 미니 기숙사. 음식
            this.GetComponent<UIButton>()
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                {
                    // Resume is published before the checks below, so it goes out even when the
                    // add itself is refused.
                    if(this.slotIndex == 0)
                    {
                        MessageBroker.Default.Publish(
                            new ControllerDialog.MsgResume
                            {
                                btnFullPath = this.gameObject.GetHierarchy("/")
                            });
                    }
                    // 기숙사에 배치된 함선이 없을 때.
                    if (IsEmptyDomitorySlot())
                    {
                        // No ship is placed in the dormitory: show a notice with an OK button and
                        // send nothing.
                        PopupOk.Instance.TITLE = Localization.Get("ui_101");
                        PopupOk.Instance.TEXT = Localization.Get("ui_1239");
                        PopupOk.Instance.OnOk = () =>
                        {
                            return;
                        };
                        PopupOk.Instance.Open();
                        return;
                    }

                    // 말벤자랑 버튼이 겹쳐서 false이면 얼리 리턴해준다.
                    if (this.listObj[0].activeSelf)
                    {
                        return;
                    }
                    // The request carries this card's food idx and the per-use amount.
                    var message = new Msg_KitchenAddFood();
                    message.idx = food.idx;
                    message.insert = insert;
                    MessageBroker.Default.Publish(message);
                });

            // 음식 1개 소모시
            System.IDisposable macro;
            macro = MessageBroker.Default.Receive<Msg_KitchenAddFood_Reply>()
            .TakeUntilDestroy(this)
            .Where(_x => _x.idx == food.idx)
            .Subscribe(_x =>
            {
                // Replies are matched by food idx, so only the card showing that food counts down.
                --food.count;
                this.ShowFoodInfo();
            });
            
            if( !Singleton<TutorialPlayer>.Instance.IsFreePlay() )
            {
                // Outside free play, every control on the card starts locked, collider included,
                // so clicks cannot reach it.
                for (int i = 0; i < listBtn.Count; i++)
                {
                    listBtn[i].enabled = false;
                    listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
                this.GetComponent<UIButton>().enabled = false;
                this.GetComponent<UIButton>().gameObject.GetComponent<BoxCollider>().enabled = false;

                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.tutorialPage == this.tutorialPage && gameObject.activeSelf == true) // 현재 페이지의 튜토리얼만 발동되도록
                .Subscribe(_x =>
                {
                    // The tutorial names a control by its hierarchy path. If that path is the card
                    // itself, the card follows lockBtn; otherwise the first child button with that
                    // path does.
                    if (this.gameObject.GetHierarchy("/") == _x.hieracy)
                    {
                        this.GetComponent<UIButton>().enabled = !_x.lockBtn;
                        this.GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                        this.GetComponent<UIButton>().gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                    }
                    else
                    {
                        for (int i = 0; i < listBtn.Count; i++)
                        {
                            if (listBtn[i].gameObject.GetHierarchy("/") == _x.hieracy)
                            {
                                listBtn[i].enabled = !_x.lockBtn;
                                listBtn[i].state = UIButtonColor.State.Normal;
                                listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                                break;
                            }
                        }
                    }
                });

                MessageBroker.Default.Receive<MsgNowIsFreePlay>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Once free play begins, the card and all its buttons are unlocked for good.
                    this.GetComponent<UIButton>().enabled = true;
                    this.GetComponent<UIButton>().gameObject.GetComponent<BoxCollider>().enabled = true;

                    for (int i = 0; i < listBtn.Count; i++)
                    {
                        listBtn[i].enabled = true;
                        listBtn[i].state = UIButtonColor.State.Normal;
                        listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                    }
                });
            }
        }

        void InitUIObj()
        {
            // Collects descendants by name prefix into one list per kind, in traversal order.
            // Lookups such as eUILabel.label_u_foodinsert, index 1, rely on that order matching
            // the enum declaration order.
            var descendants = this.gameObject.Descendants()
                .Where(x =>
                {
                    return x.name.StartsWith("btn_u_") || x.name.StartsWith("label_u_")
                    || x.name.StartsWith("obj_u_") || x.name.StartsWith("spr_u_")
                    || x.name.StartsWith("tex_u") || x.name.StartsWith("pgs_u_");
                });


            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (var go in descendants)
            {
                if (go.name.StartsWith("btn_u_"))
                {
                    if (go.name != ((eUIBtn)listBtn.Count).ToString())
                    {
                    }

                    var Component = go.GetComponent<UIButton>();
                    listBtn.Add(Component);
                }
                else if (go.name.StartsWith("label_u_"))
                {
                    if (go.name != ((eUILabel)listLabel.Count).ToString())
                    {
                    }

                    var Component = go.GetComponent<UILabel>();
                    listLabel.Add(Component);
                }
                else if (go.name.StartsWith("obj_u_"))
                {
                    if (go.name != ((eUIObj)listObj.Count).ToString())
                    {
                    }

                    var Component = go.gameObject;
                    listObj.Add(Component);
                }
                else if (go.name.StartsWith("spr_u_"))
                {
                    if (go.name != ((eUISprite)listSprite.Count).ToString())
                    {
                    }

                    var Component = go.GetComponent<UISprite>();
                    listSprite.Add(Component);
                }
                else if (go.name.StartsWith("tex_u_"))
                {
                    if (go.name != ((eUITexture)listTexture.Count).ToString())
                    {
                    }

                    var Component = go.GetComponent<UITexture>();
                    listTexture.Add(Component);
                }
                else if (go.name.StartsWith("pgs_u_"))
                {
                    if (go.name != ((eUIProgress)listProgressBar.Count).ToString())
                    {
                    }

                    var Component = go.GetComponent<UIProgressBar>();
                    listProgressBar.Add(Component);
                }
            }
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            var info = _ItemInfo as FoodCardInfo;
            this.slotIndex = _Index;

            food.Copy(info.food);

            ShowFoodInfo();
        }

        void ShowFoodInfo()
        {
            // Count is shown as "X" plus the number, and a count of 0 turns on the exhausted
            // marker.
            listLabel[(int)eUILabel.label_u_foodhave].text = "X" + food.count.ToString();
            if (food.count == 0)
            {
                listObj[(int)eUIObj.obj_u_exhausted].SetActive(true);
            }
            else
            {
                listObj[(int)eUIObj.obj_u_exhausted].SetActive(false);
            }

            // 음식 정보 DB들가서 레벨에 맞는거 가져오기
            string query = "select food_amount, food_image_texture from food_info where idx='" + food.idx + "'";
            List<string> dataReceiver = new List<string>();

            SQLMainLobbyQuery.GetSQLData(query, ref dataReceiver);
            listLabel[(int)eUILabel.label_u_foodinsert].text = dataReceiver[0];
            insert = SQLMainLobbyQuery.StringToInt(dataReceiver[0]);

            listTexture[(int)eUITexture.tex_u_food].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(dataReceiver[1], typeof(Texture));
        }

        void TreatBtnClick()
        {
            // Throttled to one click per half second, so double taps do not open two popups.
            listBtn[(int)eUIBtn.btn_u_food_buy].OnClickAsObservable()
               .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
               .Subscribe(_x =>
               {
                   var message = new Msg_PopupOpen_KitchenFoodBuy();
                   message.idx = food.idx;
                   // The popup gets the current count, including decrements from earlier add
                   // replies.
                   message.count = (int)food.count;
                   MessageBroker.Default.Publish(message);
               });
        }

        /// <summary>
        /// Returns true when the base page is missing or no non-null slot has a uid above 0.
        /// </summary>
        bool IsEmptyDomitorySlot()
        {
            Page_Base_Manager basePage = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
            if (basePage == null)
                return true;

            var slots = basePage.ServerDormitory.slots;

            for (int i = 0; i < slots.Count; ++i)
            {
                var item = slots[i];
                if (item == null)
                    continue;

                if (item.uid > 0)
                    return false;
            }

            return true;
        }
    }
}
