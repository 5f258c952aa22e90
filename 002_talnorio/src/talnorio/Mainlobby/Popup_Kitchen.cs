/*
 * Runs the kitchen popup: it lists stored food, shows how full the meal store is against the
 * level's capacity, and offers the kitchen level-up or shows its running countdown. Several broker
 * messages replace the cached kitchen and rebuild the view through UIInit. Adding food raises a
 * local fill counter, asks first when the amount would overflow, and sends the list of inserted
 * food indexes to the server, whose reply arrives as another kitchen update. During a tutorial
 * every button starts disabled and is unlocked one at a time by tutorial messages. Closing sends
 * any pending inserts before hiding.
 */
using UnityEngine; 
using UnityEngine.UI; 
using System.Collections.Generic; 
using UnityEngine.SceneManagement; 
using System.Linq; 
using System; 
using Unity.Linq;
using Battlehub.RTSaveLoad2;
using UniRx; 
using UniRx.Triggers; 
using UniRx.Operators; 
using UniRx.InternalUtil; 
using UniRx.Async; 
using UniRx.Async.Triggers; 
using talnorio.Global; 
using talnorio.Global.Audio; 
using talnorio.Mainlobby; 
using talnorio.Global.UI; 
using talnorio.Global.Debuger; 
using talnorio.Global.Util; 
using static talnorio.Global.ControllerDialog; 
using talnorio.Global.Tutorial;
using talnorio.Global.delegateExtension; 
using talnorio.Mainlobby.Build; 
using talnorio.Mainlobby.Popup; 
using static talnorio.Mainlobby.Dormitory; 
namespace talnorio.Mainlobby 
{ 
    public class Popup_Kitchen : MonoBehaviour 
    { 
        #region getUi 
    
        /// <summary>
        /// Enum members name child objects; InitUIObj appends children in hierarchy order, so that
        /// order must match each enum for the casts used as list indexes.
        /// </summary>
        enum eUIBtn
        {
            btn_p_levelup = 0,
            btn_p_levelup_processing,
            btn_p_cancel,
        }
        List<UIButton> listBtn = new List<UIButton>(); 
        enum eUILabel
        {
            label_p_food_insertmax = 0,
            label_p_food_insert,
            label_p_levelup_untiltime,
        }
        List<UILabel> listLabel = new List<UILabel>(); 
        enum eUIObj
        {
            obj_p_view = 0,
            obj_p_foodlist,
            obj_p_maxlevel,
        }
        List<GameObject> listObj = new List<GameObject>(); 
        enum eUISprite
        {
        }
        List<UITexture> listTexture = new List<UITexture>(); 
        enum eUITexture
        {
        }
        List<UISprite> listSprite = new List<UISprite>(); 
        enum eUIProgress
        {
            pgs_p_food_gauge = 0,
        }
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>(); 
        
        #endregion getUi 
        #region Variable 
        /// <summary>
        /// Food indexes inserted since the last rebuild; each insert request sends the whole list,
        /// and UIInit clears it when the server's kitchen update arrives.
        /// </summary>
        List<long> listInsertFoodIdx = new List<long>();
        /// <summary>
        /// Local fill counter, seeded from the meal amount and raised before the server confirms;
        /// foodMax is the capacity for the current level.
        /// </summary>
        int foodInsert; 
        int foodMax; 
        Kitchen kitchen = new Kitchen(); 
        TimeSpan timeSpan;
        /// <summary>
        /// Time.time before which an expired-extension refresh is not requested again; it starts at
        /// 0, so the first expiry asks at once.
        /// </summary>
        float nextRefreshMinTime;

        /// <summary>
        /// Tutorial button messages are applied only when they name this page.
        /// </summary>
        TutorialPage tutorialPage = TutorialPage.Base;
        #endregion Variable 

        #region funcPacket 
         
        #endregion funcPacket 
    
        #region InitFunc 
        void ShowFoodList()
        {
            ScrollItemListManager script = listObj[(int) eUIObj.obj_p_foodlist].GetComponent<ScrollItemListManager>();
            // The scroll list is reset, then refilled with one card per storage entry, positioned
            // by its index.
            script.InitScroll();
            for(int i=0; i<kitchen.storage.Count; ++i)
            {
                FoodCardInfo info = new FoodCardInfo();
                info.food = kitchen.storage[i];
                script.CreatePosNItem(info, i, false);
            }
        }
        void UIInit()
        {
            listInsertFoodIdx.Clear();
            // Overwrites any optimistic count with the amount from the kitchen just received.
            foodInsert = (int)kitchen.meal.current_amount;
            foodMax = SQLMainLobbyQuery.GetSQLData_One_ToInt("select food_max from foodstorage_info where storage_level = "+kitchen.level);

            ShowKitchenInsertInfo();
            ShowFoodList();

            // The max level is taken as idx%100 of the row with the largest food_max, e.g. idx 105
            // gives level 5.
            int levelMaxId = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx%100 from foodstorage_info order by food_max desc limit 1");
            // All three level states start hidden, and exactly one is shown below.
            listObj[(int)eUIObj.obj_p_maxlevel].SetActive(false);
            listBtn[(int)eUIBtn.btn_p_levelup_processing].gameObject.SetActive(false);
            listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(false);
            // Order of checks: at max level only the max marker shows; with a running extension,
            // level up shows if its end has passed and processing if not; with no extension, level
            // up shows.
            if(kitchen.level == levelMaxId)
            {
                listObj[(int)eUIObj.obj_p_maxlevel].SetActive(true);
            }
            else if(kitchen.extension_end_time != 0)
            {
                timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(kitchen.extension_end_time, scene_mainlobby.Instance.GServerLocalTime);
                if (timeSpan.TotalSeconds <= 0)
                {
                    listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(true);
                }
                else
                {
                    listBtn[(int)eUIBtn.btn_p_levelup_processing].gameObject.SetActive(true);
                }
            }
            else
            {
                listBtn[(int)eUIBtn.btn_p_levelup].gameObject.SetActive(true);
            }

            ShowExtensionTimer();
        }
        private void Awake()
        { 
            InitUIObj(); 
            TreatBtnClick();

            // Tutorial lock: every button and its collider are disabled until tutorial messages
            // open them; these two subscriptions exist only when Awake runs outside free play.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                for (int i = 0; i < listBtn.Count; ++i)
                {
                    listBtn[i].enabled = false;
                    listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
                    

                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>()
                    .TakeUntilDestroy(this)
                    .Where(_x => _x.tutorialPage == tutorialPage)
                    .Where(_x => gameObject.activeSelf)
                    .Subscribe(_x => 
                    {
                        for(int i=0; i<listBtn.Count; ++i)
                        {
                            // Finds the target button by its full hierarchy path, then locks or
                            // unlocks it and resets its visual state.
                            if (listBtn[i].gameObject.GetHierarchy() == _x.hieracy)
                            {
                                listBtn[i].enabled = !_x.lockBtn;
                                listBtn[i].state = UIButtonColor.State.Normal;
                                listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                                break;
                            }
                        }
                    }
                    ); 


                MessageBroker.Default.Receive<MsgNowIsFreePlay>()
                    .TakeUntilDestroy(this)
                    .Subscribe(_x =>
                    {
                        for(int i=0; i<listBtn.Count; ++i)
                        {
                            listBtn[i].enabled = true;
                            listBtn[i].state = UIButtonColor.State.Normal;
                            listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                        }
                    }
                    ); 
            }

            // Server kitchen updates, including replies to food inserts, replace the cached
            // kitchen and rebuild the whole view.
            MessageBroker.Default.Receive<Msg_Server_KitchenUpdate>()
                .TakeUntilDestroy(this)
                .Subscribe(_x => 
                {
                    kitchen = _x.kitchen;
                    UIInit();
                }
                ); 

            MessageBroker.Default.Receive<Msg_PopupOpen_Kitchen>()
                .TakeUntilDestroy(this)
                .Subscribe(_x => 
                {
                    // A hide message from the cancel button carries only a new default Kitchen, so
                    // the cached kitchen and the view content are kept.
                    if (_x.show)
                    {
                        kitchen = _x.kitchen;
                        UIInit();
                    }
                    listObj[(int)eUIObj.obj_p_view].SetActive(_x.show);
                }
                ); 

            MessageBroker.Default.Receive<Msg_Server_FoodBuy>()
                .TakeUntilDestroy(this)
                .Subscribe(_x => 
                {
                    kitchen = _x.kitchen;
                    UIInit();
                }
                ); 

            MessageBroker.Default.Receive<Msg_KitchenAddFood>()
                .TakeUntilDestroy(this)
                .Subscribe(_x => 
                {
                    // Three cases, e.g. with capacity 100: at 100 any add shows a full notice; at
                    // 80, adding 30 would exceed 100 and asks first; adding 20 goes straight to
                    // 100.
                    if(foodInsert >= foodMax)
                    {
                        PopupOk.Instance.TITLE = Localization.Get("ui_1165");
                        PopupOk.Instance.TEXT = Localization.Get("ui_1197");
                        PopupOk.Instance.OnOk = () =>
                        {
                        };
                        PopupOk.Instance.Open();
                    }
                    else if(foodInsert + _x.insert > foodMax)
                    {
                        PopupYesNo.Instance.TITLE = Localization.Get("ui_1165");
                        // The confirmation text gets the current amount, the capacity and the
                        // amount offered.
                        PopupYesNo.Instance.TEXT = Singleton<MainLobbyUtilManager>.Instance.GetReplaceString("ui_1198", "ui_text", new string[] { foodInsert.ToString(), foodMax.ToString(), _x.insert.ToString() });
                        PopupYesNo.Instance.OnYes = () =>
                        {
                            // Accepting caps the counter at capacity, and the excess is not kept
                            // locally.
                            foodInsert = foodMax;
                            ShowKitchenInsertInfo();
                            // The server receives the whole pending list, not only this index, and
                            // its reply rebuilds the view through Msg_Server_KitchenUpdate.
                            listInsertFoodIdx.Add(_x.idx);
                            scene_mainlobby.Instance.packetManager.Base_Request_KitchenFoodInsert(listInsertFoodIdx, (Kitchen _Kitchen) =>
                            {
                                MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate() { kitchen = _Kitchen });
                            }); 
                        };
                        PopupYesNo.Instance.OnNo = () =>
                        {
                        };
                        PopupYesNo.Instance.Open();
                    }
                    else
                    {
                        foodInsert += _x.insert;
                        ShowKitchenInsertInfo();
                        listInsertFoodIdx.Add(_x.idx);
                        scene_mainlobby.Instance.packetManager.Base_Request_KitchenFoodInsert(listInsertFoodIdx, (Kitchen _Kitchen) =>
                        {
                            MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate() { kitchen = _Kitchen });
                        }); 
                    }
                }
                );

            MessageBroker.Default.Receive<Msg_RefreshTime>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // The countdown refreshes only on the base page while a level-up is pending
                    // and this popup is shown.
                    if (scene_mainlobby.Instance.NowPage == PageName.Base && kitchen != null && kitchen.extension_end_time != 0 && listObj[(int)eUIObj.obj_p_view].activeSelf)
                    {
                        ShowExtensionTimer();
                    }
                });

            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    listObj[(int)eUIObj.obj_p_view].SetActive(false);
                }
                ); 
            
        }

        void ShowExtensionTimer()
        {
            timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(kitchen.extension_end_time, scene_mainlobby.Instance.GServerLocalTime);
            // When the extension end has passed, the label shows zero and server data is
            // refetched; otherwise the label shows the remaining time.
            if (timeSpan.TotalSeconds <= 0)
            {
                if (Time.time > nextRefreshMinTime)
                {
                    // The next allowed request is pushed 3600 seconds ahead on Time.time, so
                    // repeated ticks after expiry do not send a request each time.
                    nextRefreshMinTime = Time.time + 3600.0f;
                    scene_mainlobby.Instance.packetManager.Base_Request_ServerData(() =>
                    {
                        Page_Base_Manager pageBase = scene_mainlobby.Instance.GetPageManager(PageName.Base) as Page_Base_Manager;
                        // The fresh kitchen is taken from the base page's dormitory data and
                        // republished so that this popup rebuilds.
                        MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate() { kitchen = pageBase.ServerDormitory.kitchen });
                    });
                }
                listLabel[(int)eUILabel.label_p_levelup_untiltime].text = Singleton<MainLobbyUtilManager>.Instance.GetGapTimeToTimeString_D2(0, 0);
            }
            else
            {
                listLabel[(int)eUILabel.label_p_levelup_untiltime].text = Singleton<MainLobbyUtilManager>.Instance.GetTimeSpanToTimeString_D2(timeSpan);
            }
        }

        void ShowKitchenInsertInfo()
        {
            listLabel[(int)eUILabel.label_p_food_insert].text = SQLMainLobbyQuery.IntToCommaString(foodInsert);
            listLabel[(int)eUILabel.label_p_food_insertmax].text = SQLMainLobbyQuery.IntToCommaString(foodMax);
            // Gauge fill is the ratio, e.g. 40 of 160 gives 0.25.
            listProgressBar[(int)eUIProgress.pgs_p_food_gauge].value = (float)foodInsert / (float)foodMax;
        }


        void InitUIObj()
        {
            // Name-prefix scan; "tex_p" has no underscore, so any name starting with it counts as
            // a texture.
            var objAll = from x in gameObject.Descendants()
                         where ((UnityEngine.Object)x).name.StartsWith("btn_p_") ||
                            ((UnityEngine.Object)x).name.StartsWith("label_p_") ||
                            ((UnityEngine.Object)x).name.StartsWith("obj_p_") ||
                            ((UnityEngine.Object)x).name.StartsWith("spr_p_") ||
                            ((UnityEngine.Object)x).name.StartsWith("tex_p") ||
                            ((UnityEngine.Object)x).name.StartsWith("pgs_p_") select x;

            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();
            // Each match goes into the first list whose prefix fits, and continue skips the
            // remaining checks.
            foreach (var o in objAll)
            {
                if (((UnityEngine.Object)o).name.StartsWith("btn_p_"))
                {
                    UIButton typedValue = o.GetComponent<UIButton>();
                    listBtn.Add(typedValue);
                    continue;
                }
                if (((UnityEngine.Object)o).name.StartsWith("label_p_"))
                {
                    UILabel typedValue = o.GetComponent<UILabel>();
                    listLabel.Add(typedValue);
                    continue;
                }
                if (((UnityEngine.Object)o).name.StartsWith("obj_p_"))
                {
                    GameObject typedValue = o;
                    listObj.Add(typedValue);
                    continue;
                }
                if (((UnityEngine.Object)o).name.StartsWith("spr_p_"))
                {
                    UISprite typedValue = o.GetComponent<UISprite>();
                    listSprite.Add(typedValue);
                    continue;
                }
                if (((UnityEngine.Object)o).name.StartsWith("tex_p"))
                {
                    UITexture typedValue = o.GetComponent<UITexture>();
                    listTexture.Add(typedValue);
                    continue;
                }
                if (((UnityEngine.Object)o).name.StartsWith("pgs_p_"))
                {
                    UIProgressBar typedValue = o.GetComponent<UIProgressBar>();
                    listProgressBar.Add(typedValue);
                    continue;
                }
            }
        }

        #endregion InitFunc 
        #region Notice Func 
        
        #endregion Notice Func 
        #region Util Func 
        /// <summary>
        /// Returns true and shows a notice when the kitchen level equals the max level found as in
        /// UIInit; otherwise returns false with no popup.
        /// </summary>
        bool IsKitchenMaxLevel()
        {
            int levelMaxId = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx%100 from foodstorage_info order by food_max desc limit 1");
            if (levelMaxId == kitchen.level)
            {
                PopupOk.Instance.TITLE = Localization.Get("ui_1010");
                PopupOk.Instance.TEXT = Localization.Get("ui_1303");
                PopupOk.Instance.OnOk = () =>
                {
                };
                PopupOk.Instance.Open();
                return true;
            }
            return false;
        }

        #endregion Util Func 
        #region Click | Input | KeyBoard Func 
        private void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)) 
                .Subscribe(_x => 
                {
                    // Publishes the cancel button's hierarchy path in a MsgResume before closing.
                    MessageBroker.Default.Publish(new MsgResume() 
                    {
                        btnFullPath = listBtn[(int)eUIBtn.btn_p_cancel].gameObject.GetHierarchy() 
                    });
                    // Pending inserts are sent once more and the popup hides only after the reply;
                    // with none pending it hides immediately.
                    if (listInsertFoodIdx.Count > 0)
                    {
                        scene_mainlobby.Instance.packetManager.Base_Request_KitchenFoodInsert(listInsertFoodIdx, (Kitchen _Kitchen) =>
                        {
                            MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate() { kitchen = _Kitchen });
                            MessageBroker.Default.Publish(new Msg_PopupOpen_Kitchen() { show = false });
                        });
                    }
                    else
                    {
                        MessageBroker.Default.Publish(new Msg_PopupOpen_Kitchen() { show = false });
                    }
                }
                ); 


            listBtn[(int)eUIBtn.btn_p_levelup].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)) 
                .Subscribe(_x => 
                {
                    // Opens the level-up popup with base level, kitchen level and extension end
                    // time, unless the kitchen is already at max level.
                    if (!IsKitchenMaxLevel())
                    {
                        Page_Base_Manager pageBase = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                        MessageBroker.Default.Publish(new Msg_PopupOpen_KitchenLevelup() { baseLevel = pageBase.BaseLevel, kitchenLevel = kitchen.level, levelupEndTime = kitchen.extension_end_time });
                    }
                }
                ); 
            listBtn[(int)eUIBtn.btn_p_levelup_processing].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)) 
                .Subscribe(_x => 
                {
                    // The processing button opens the same level-up popup without the max-level
                    // check.
                    Page_Base_Manager pageBase = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                    MessageBroker.Default.Publish(new Msg_PopupOpen_KitchenLevelup() { baseLevel = pageBase.BaseLevel, kitchenLevel = kitchen.level, levelupEndTime = kitchen.extension_end_time });
                }
                ); 
        }

        #endregion Click | Input | KeyBoard Func 
    } 

    /// <summary>
    /// Payload naming a food by idx together with a count.
    /// </summary>
    public class Msg_PopupOpen_KitchenFoodBuy
    {
        public long idx;
        public int count;
    } 
} 
