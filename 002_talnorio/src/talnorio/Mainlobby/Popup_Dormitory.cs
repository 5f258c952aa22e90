/*
 * Drives the dormitory popup in the base lobby: five mental cards show the dormitory slots, and a
 * kitchen panel shows stored food, active buff foods and a countdown of how long the food lasts.
 * Slot edits are made on listTempDormitoryMental, a working copy of the server slots. Opening the
 * ship list, choosing a ship, and then deciding, cancelling or blanking all arrive as
 * MessageBroker messages. Only the decide step sends the change to the server, and the copy is
 * rebuilt from server data afterwards. Awake wires every subscription and, outside free play,
 * locks the buttons until tutorial messages unlock them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using arpeggio.Common.DataInfo;
using talnorio.Chat;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.Tutorial;
using talnorio.Global.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace talnorio.Mainlobby
{
    public partial class Popup_Dormitory : MonoBehaviour
    {
        /// <summary>
        /// Backing field for PageBaseManager; stays null until the property first reads it.
        /// </summary>
        private Page_Base_Manager pageBaseManager;

        /// <summary>
        /// Lazily fetches the Base page manager from scene_mainlobby and caches it, so later reads
        /// skip the lookup.
        /// </summary>
        private Page_Base_Manager PageBaseManager
        {
            get
            {
                if (pageBaseManager == null)
                {
                    pageBaseManager = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);
                }

                return pageBaseManager;
            }
        }
    
        /// <summary>
        /// Slot states are stored as long values in Dormitory.Slot.state, so comparisons cast these
        /// members to long or int.
        /// </summary>
        public enum SlotState
        {
            Close = 0,
            Blank = 1,
            Exist = 2,
        }

        /// <summary>
        /// These lists are filled by InitUIObj in the order of the matching eUI* enums, and are
        /// then indexed by casting an enum member to int.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        [SerializeField] private GameObject prefabMentalCard;
        /// <summary>
        /// Anchors for the five mental cards; CreateMental parents card i under entry i, so card
        /// index equals slot index.
        /// </summary>
        [SerializeField] private GameObject[] arrayMentalPos = new GameObject[5];
        /// <summary>
        /// At most this many active buff foods are shown; ShowBuffFoodInfo stops filling once all
        /// entries are used.
        /// </summary>
        [SerializeField] private BuffFood[] arrayBuffFood = new BuffFood[3];
        private List<MentalCard> listMentalCard = new List<MentalCard>();

        /// <summary>
        /// True while the ship list is open for a slot; Show_SelectedImage_InDormitory uses it to
        /// mark or unmark the selected card.
        /// </summary>
        private bool cantClickChangeBtn = false;

        /// <summary>
        /// Slot being edited; -1 until a Msg_OpenPopup_ShipListInDormitory message sets it.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Tags outgoing messages and filters incoming ones, so list and character messages meant
        /// for other formation screens are ignored.
        /// </summary>
        private FormationModifyMode fmMode = FormationModifyMode.BaseDormitory;
        /// <summary>
        /// Snapshot of the edited slot taken when the list opens; Cancel copies it back, and Blank
        /// deselects its ship.
        /// </summary>
        Dormitory.Slot selectedOld = new Dormitory.Slot();
        /// <summary>
        /// Tracks the slot's current occupant during editing, so a newly chosen ship can deselect
        /// the one it replaces.
        /// </summary>
        Dormitory.Slot clickedSlotInfo = new Dormitory.Slot();
        /// <summary>
        /// Editable working copy of the server slots; the cards render from it, not from the server
        /// list.
        /// </summary>
        public List<Dormitory.Slot> listTempDormitoryMental = new List<Dormitory.Slot>();

        /// <summary>
        /// Diamond cost per slot, read once from dormitoryslot_info ordered by idx and cached for
        /// the popup's lifetime.
        /// </summary>
        List<int> listOpenDia = new List<int>();

        DormitoryLevelupManager levelupManager = new DormitoryLevelupManager();

        private TutorialPage tutorialPage = TutorialPage.Base;
        
        /// <summary>
        /// True if any slot has a nonzero uid and state Exist; CheckFoodShortage uses it to warn
        /// only when someone is actually in the dormitory.
        /// </summary>
        private bool IsExistMentalInSlot()
        {
            bool exist = false;
            for (int i = 0; i < PageBaseManager.ServerDormitory.slots.Count; i++)
            {
                if (PageBaseManager.ServerDormitory.slots[i].uid !=
                    0 && PageBaseManager.ServerDormitory.slots[i].state == (long)Popup_Dormitory.SlotState.Exist)
                {
                    exist = true;
                }
            }

            return exist;
        }

        /// <summary>
        /// Returns the owned ship with this uid, or null when the player owns none with it.
        /// </summary>
        Ships GetShipIdxInMyShipList(long UID)
        {
            return scene_mainlobby.Instance.server_ships.Find(_x => _x.uid == UID);
        }

        /// <summary>
        /// Builds new Slot objects and copies each server slot into them, so edits to the working
        /// list land on separate objects from the server data.
        /// </summary>
        private List<Dormitory.Slot> CopyServerSlots()
        {
            return PageBaseManager.ServerDormitory.slots.Select(_s =>
            {
                Dormitory.Slot slot = new Dormitory.Slot();
                slot.Copy(_s);
                return slot;
            }).ToList();
        }

        /// <summary>
        /// Validates placing the ship with this uid into the selected slot. Picking the slot's
        /// current occupant is rejected without a popup. A ship with the same ship_idx as one in
        /// another occupied slot is rejected, and so is a uid already in any slot.
        /// </summary>
        bool ISOkInsert(long _MentalUID)
        {
            // Re-choosing the same occupant changes nothing, so it returns false without showing a
            // popup.
            if (listTempDormitoryMental[selectedIndex].uid == _MentalUID)
            {
                return false;
            }

            Ships SelectedShip = GetShipIdxInMyShipList(_MentalUID);

            if (SelectedShip != null)
            {
                // Scans the other occupied slots; the selected slot is skipped because its
                // occupant is about to be replaced.
                for (int i = 0; i < listTempDormitoryMental.Count; i++)
                {
                    if (listTempDormitoryMental[i].uid == 0 || selectedIndex == i)
                    {
                        continue;
                    }

                    Ships slotShip = GetShipIdxInMyShipList(listTempDormitoryMental[i].uid);
                    // A slot uid with no matching owned ship cannot be compared, so it is skipped
                    // instead of blocking the insert.
                    if (slotShip == null)
                    {
                        continue;
                    }

                    int species = SQLMainLobbyQuery.GetShipSpecies(slotShip.ship_idx);
                    // Two different uids with the same ship_idx are the same kind of ship, and
                    // only one of a kind may be placed.
                    if (slotShip.ship_idx == SelectedShip.ship_idx)
                    {
                        // The warning popup is shown only while a network connector instance
                        // exists; the insert is refused either way.
                        if (arpeggio.net.Connector.instance != null)
                        {
                            PopupOk.Instance.TITLE = Localization.Get("ui_1010");
                            PopupOk.Instance.TEXT = Localization.Get("ui_1302");
                            PopupOk.Instance.OnOk = () => { };
                            PopupOk.Instance.Open();
                        }

                        return false;
                    }
                }
            }

            // Duplicate-uid check across every slot, the selected one included; the selected
            // slot's own uid was already handled above.
            for (int i = 0; i < listTempDormitoryMental.Count; i++)
            {
                if (listTempDormitoryMental[i].uid ==
                    _MentalUID)
                {
                    if (arpeggio.net.Connector.instance != null)
                    {
                        PopupOk.Instance.TITLE = Localization.Get("ui_1010");
                        PopupOk.Instance.TEXT =
                            Localization.Get(
                                "ui_1213");
                        PopupOk.Instance.OnOk = () => { };
                        PopupOk.Instance.Open();
                    }

                    return false;
                }
            }

            return true;
        }

        enum eUIBtn
        {
            btn_p_back,
            btn_p_info,
            btn_p_kitchen,
        };

        enum eUILabel
        {
            label_p_food_keeptime,
            label_p_food_maxinsert,
            label_p_food_insert,
        };

        enum eUIObj
        {
            obj_p_view,
            obj_p_foodexist,
            obj_p_foodadd,
        };

        enum eUIProgress
        {
            pgs_p_food_remaintime,
        };

        /// <summary>
        /// Order matters here: InitUIObj must fill listBtn and listObj before TreatBtnClick and the
        /// subscriptions index into them. Every subscription uses TakeUntilDestroy, so all of them
        /// end when this object is destroyed.
        /// </summary>
        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();
            CreateMental();
            cantClickChangeBtn = false;
            initTime = false;
            showKitchen = false;

            MessageBroker.Default.Receive<Msg_CheckFoodShortage>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        CheckFoodShortage();
                    }
                );

            // Unlocks a slot: marks it Blank on the server data, then writes the whole dormitory
            // back into the cached "base" JSON so other readers of that cache see the new state.
            // It then rebuilds the working copy and redraws the cards.
            MessageBroker.Default.Receive<Msg_AddDomitorySlot>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        // slotIndex indexes the server slot list directly, so it must be a valid
                        // slot position.
                        PageBaseManager.ServerDormitory.slots[_x.slotIndex].state = (long)SlotState.Blank;
                        JObject jsonObject = JObject.Parse(talnorio.databox.Core.data["base"].ToString());
                        jsonObject["dormitory"] =
                            JObject.Parse(JsonConvert.SerializeObject(PageBaseManager.ServerDormitory));
                        talnorio.databox.Core.data["base"].Value = JsonConvert.SerializeObject(jsonObject);
                        listTempDormitoryMental.Clear();
                        // The working copy is rebuilt rather than patched, so any pending unsaved
                        // edit is discarded.
                        listTempDormitoryMental = CopyServerSlots();
                        ShowDormitoryInfo();
                    }
                );

            // Popup open: resets the working copy from server data, refreshes all panels, shows
            // the view, and then checks the level-up result or food shortage.
            MessageBroker.Default.Receive<Msg_PopupOpen_Dormitory>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        listTempDormitoryMental.Clear();
                        listTempDormitoryMental = CopyServerSlots();
                        ShowDormitoryInfo();
                        ShowBuffFoodInfo();
                        ShowFoodInsertInfo();
                        listObj[(int)eUIObj.obj_p_view].SetActive(true);
                        TreatLevelUpNFoodShortage();
                    }
                );

            MessageBroker.Default.Receive<Msg_Server_KitchenUpdate>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        ShowBuffFoodInfo();
                        ShowFoodInsertInfo();
                        ShowDormitoryInfo();
                    }
                );

            MessageBroker.Default.Receive<Msg_PopupOpen_Kitchen>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        showKitchen = _x.show;
                    }
                );

            // Opening the ship list for a slot: it locks the selection, snapshots the slot into
            // both clickedSlotInfo and selectedOld, and sends the uids of every occupied slot to
            // the list. The list can then mark those uids, with the current occupant as the
            // selected one.
            MessageBroker.Default.Receive<Msg_OpenPopup_ShipListInDormitory>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        cantClickChangeBtn = true;
                        clickedSlotInfo.Copy(PageBaseManager.ServerDormitory.slots[_x.selectedDormitoryIndex]);
                        selectedOld.Copy(PageBaseManager.ServerDormitory.slots[_x.selectedDormitoryIndex]);
                        selectedIndex = _x.selectedDormitoryIndex;

                        MsgChangeFleetShip item = new MsgChangeFleetShip();
                        for (int i = 0; i < PageBaseManager.ServerDormitory.slots.Count; i++)
                        {
                            if (PageBaseManager.ServerDormitory.slots[i].uid != 0)
                            {
                                item.listShipUID.Add(PageBaseManager.ServerDormitory.slots[i].uid);
                            }
                        }

                        item.selectedShipUID = selectedOld.uid;
                        item.msgType = MsgChangeFleetShip.MsgType.Open_MentalList;

                        Show_SelectedImage_InDormitory(cantClickChangeBtn);
                        item.fmMode = fmMode;
                        
                        MessageBroker.Default.Publish(item);
                    }
                );

            // Only IsChangeOK requests for this fmMode reach here; the reply is ChangeOK, and it
            // is sent only when ISOkInsert accepts the ship.
            MessageBroker.Default.Receive<MsgClickCharItem>().Where(_x =>
                {
                    return _x.charItemInfo.fmMode == fmMode && _x.msgType == eClickCharMsgType.IsChangeOK;
                }).TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        if (ISOkInsert(_x.charItemInfo.charUID) == true)
                        {
                            MsgClickCharItem clickCharitem = new MsgClickCharItem();
                            clickCharitem.msgType = eClickCharMsgType.ChangeOK;
                            clickCharitem.charItemInfo.Copy(_x.charItemInfo);
                            MessageBroker.Default.Publish(clickCharitem);

                            // If the slot already had an occupant, that ship is deselected in the
                            // list before the new one takes its place.
                            if (clickedSlotInfo.uid != 0)
                            {
                                MsgClickCharItem OffSelectItem = new MsgClickCharItem();
                                OffSelectItem.msgType = eClickCharMsgType.OffSelectedObj;
                                OffSelectItem.charItemInfo.charUID = clickedSlotInfo.uid;
                                OffSelectItem.charItemInfo.fmMode = fmMode;
                                MessageBroker.Default.Publish(OffSelectItem);
                            }

                            listTempDormitoryMental[selectedIndex].state = (long)Popup_Dormitory.SlotState.Exist;
                            listTempDormitoryMental[selectedIndex].uid = _x.charItemInfo.charUID;
                            listTempDormitoryMental[selectedIndex].level = _x.charItemInfo.level;
                            // clickedSlotInfo now holds the new occupant, so picking yet another
                            // ship deselects this one rather than the original.
                            clickedSlotInfo.Copy(listTempDormitoryMental[selectedIndex]);
                            ShowDormitoryInfo();
                        }
                    }
                );

            MessageBroker.Default.Receive<MsgChangeFleetShip>().Where(_x =>
                {
                    return _x.fmMode == fmMode;
                }).TakeUntilDestroy(this)
                .Subscribe(_x =>
                    {
                        // Decide is the only branch that sends anything to the server. Once the
                        // request finishes, the working copy is rebuilt from the server slots,
                        // which keeps the display in step with what was saved.
                        if (_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList)
                        {
                            cantClickChangeBtn = false;
                            Show_SelectedImage_InDormitory(cantClickChangeBtn);

                            scene_mainlobby.Instance.packetManager.Base_Request_DormitorySlotChange(selectedIndex,
                                listTempDormitoryMental[selectedIndex].uid,
                                () =>
                                {
                                    listTempDormitoryMental.Clear();
                                    listTempDormitoryMental = CopyServerSlots();
                                }
                            );
                        }
                        else if (_x.msgType == MsgChangeFleetShip.MsgType.Cancel_MentalList)
                        {
                            // Cancel restores the slot from the snapshot taken when the list
                            // opened, undoing any picks made since.
                            cantClickChangeBtn = false;
                            Show_SelectedImage_InDormitory(cantClickChangeBtn);
                            listTempDormitoryMental[selectedIndex].Copy(selectedOld);
                            ShowDormitoryInfo();
                        }
                        else if (_x.msgType == MsgChangeFleetShip.MsgType.Blank_MentalList)
                        {
                            // Blank deselects the original occupant and empties the slot locally
                            // (uid 0, level 0); the server learns of it only on a later Decide.
                            MsgClickCharItem clickCharitem = new MsgClickCharItem();
                            clickCharitem.msgType = eClickCharMsgType.OffSelectedObj;
                            clickCharitem.charItemInfo.charUID = selectedOld.uid;
                            clickCharitem.charItemInfo.fmMode = fmMode;
                            MessageBroker.Default.Publish(clickCharitem);

                            listTempDormitoryMental[selectedIndex].uid = 0;
                            listTempDormitoryMental[selectedIndex].state = (long)Popup_Dormitory.SlotState.Blank;
                            listTempDormitoryMental[selectedIndex].level = 0;
                            ShowDormitoryInfo();
                        }
                    }
                );

            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy(this)
                .Subscribe(_x => { listObj[(int)eUIObj.obj_p_view].SetActive(false); });

            // The food timer is refreshed only while the Base page is current, ShowFoodInsertInfo
            // has run at least once, the view is visible and the kitchen popup is not shown.
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    if (scene_mainlobby.Instance.NowPage == PageName.Base && initTime &&
                        listObj[(int)eUIObj.obj_p_view].activeSelf && showKitchen == false)
                    {
                        ShowFoodKeepTimer();
                    }
                }
            );
        

            // 튜토리얼 제어
            if (!TutorialPlayer.Instance.IsFreePlay())
            {
                // Outside free play, every button and its collider start disabled, so nothing is
                // clickable until a tutorial message unlocks it.
                foreach (var btn in listBtn)
                {
                    btn.enabled = false;
                    btn.gameObject.GetComponent<BoxCollider>().enabled = false;
                }

                // Unlocks, or keeps locked, only the button whose hierarchy path matches the
                // message, and only when the tutorial page matches and this object is active.
                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>()
                    .Where(_x => _x.tutorialPage == tutorialPage && gameObject.activeSelf)
                    .TakeUntilDestroy(this)
                    .Subscribe(_x =>
                        {
                            foreach (var btn in listBtn)
                            {
                                if (btn.gameObject.GetHierarchy() == _x.hieracy)
                                {
                                    btn.enabled = _x.lockBtn == false;
                                    btn.state = UIButtonColor.State.Normal;
                                    btn.gameObject.GetComponent<BoxCollider>().enabled = _x.lockBtn == false;
                                    break;
                                }
                            }
                        }
                    );

                // Leaving tutorial mode re-enables every button and collider and resets their
                // visual state to Normal.
                MessageBroker.Default.Receive<MsgNowIsFreePlay>()
                    .TakeUntilDestroy(this)
                    .Subscribe(_x =>
                    {
                        foreach (var btn in listBtn)
                        {
                            btn.enabled = true;
                            btn.state = UIButtonColor.State.Normal;
                            btn.gameObject.GetComponent<BoxCollider>().enabled = true;
                        }
                    });
            }
        }

        /// <summary>
        /// Indexes the card by selectedIndex, so it is called only after a ship-list open has set
        /// that index.
        /// </summary>
        private void Show_SelectedImage_InDormitory(bool _Active)
        {
            listMentalCard[selectedIndex].SetSelected(_Active);
        }

        /// <summary>
        /// Runs only while no cards exist, so calling it again creates no duplicates. It creates
        /// exactly five cards, one per anchor in arrayMentalPos.
        /// </summary>
        private void CreateMental()
        {
            if (listMentalCard.Count > 0)
            {
                return;
            }

            for (int i = 0; i < 5; i++)
            {
                GameObject inst;
                inst = GameObject.Instantiate(prefabMentalCard);
                inst.name = "domitory_card" + i;
                // The local position and scale are reset after re-parenting, so the card sits
                // exactly on its anchor at unit scale.
                inst.transform.parent = arrayMentalPos[i].transform;
                inst.transform.localPosition = Vector3.zero;
                inst.transform.localScale = Vector3.one;
                listMentalCard.Add(inst.GetComponent<MentalCard>());
            }
        }

        void InitUIObj()
        {
            // Collects descendants whose names start with the UI prefixes. Each kind is sorted
            // into its list in the order it is found, so the hierarchy order must match the order
            // of the enum members.
            IEnumerable<GameObject> descendants = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") ||
                                                                                      x.name.StartsWith("label_p_") ||
                                                                                      x.name.StartsWith("obj_p_") ||
                                                                                      x.name.StartsWith("spr_p_") ||
                                                                                      x.name.StartsWith("tex_p") ||
                                                                                      x.name.StartsWith("pgs_p_"));

            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            foreach (GameObject obj in descendants)
            {
                if (obj.name.StartsWith("btn_p_"))
                {
                    // Checks that the n-th button found is named after enum member n; for example,
                    // the second button must be named btn_p_info, or the assertion reports the
                    // mismatch.
                    if (obj.name != ((eUIBtn)listBtn.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUIBtn)listBtn.Count).ToString());
                    }

                    UIButton btn = obj.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (obj.name.StartsWith("label_p_"))
                {
                    if (obj.name != ((eUILabel)listLabel.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUILabel)listLabel.Count).ToString());
                    }

                    UILabel label = obj.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (obj.name.StartsWith("obj_p_"))
                {
                    if (obj.name != ((eUIObj)listObj.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUIObj)listObj.Count).ToString());
                    }

                    listObj.Add(obj);
                }
                else if (obj.name.StartsWith("spr_p_"))
                {
                    if (obj.name != ((eUISprite)listSprite.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUISprite)listSprite.Count).ToString());
                    }

                    UISprite sprite = obj.GetComponent<UISprite>();
                    listSprite.Add(sprite);
                }
                else if (obj.name.StartsWith("tex_p"))
                {
                    if (obj.name != ((eUITexture)listTexture.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUITexture)listTexture.Count).ToString());
                    }

                    UITexture texture = obj.GetComponent<UITexture>();
                    listTexture.Add(texture);
                }
                else if (obj.name.StartsWith("pgs_p_"))
                {
                    if (obj.name != ((eUIProgress)listProgressBar.Count).ToString())
                    {
                        Assert.AreEqual(obj.name, ((eUIProgress)listProgressBar.Count).ToString());
                    }

                    UIProgressBar pgs = obj.GetComponent<UIProgressBar>();
                    listProgressBar.Add(pgs);
                }
            }
        }

        /// <summary>
        /// Both handlers use ThrottleFirst(0.5s): the first click acts, and further clicks within
        /// half a second are dropped.
        /// </summary>
        void TreatBtnClick()
        {
            listBtn[(int)eUIBtn.btn_p_back].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x => { listObj[(int)eUIObj.obj_p_view].SetActive(false); });

            // 식량 창고
            listBtn[(int)eUIBtn.btn_p_kitchen].OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_x =>
                    {
                        // Reports the kitchen button's hierarchy path first, then fetches fresh
                        // server data, and opens the kitchen popup with the updated kitchen only
                        // when that request completes.
                        MessageBroker.Default.Publish(
                            new MsgResume() { btnFullPath = listBtn[(int)eUIBtn.btn_p_kitchen].gameObject.GetHierarchy() });

                        scene_mainlobby.Instance.packetManager.Base_Request_ServerData(
                            () =>
                            {
                                MessageBroker.Default.Publish(new Msg_PopupOpen_Kitchen()
                                    { kitchen = PageBaseManager.ServerDormitory.kitchen, show = true }
                                );
                            }
                        );
                    }
                );
        }

        /// <summary>
        /// Redraws the five cards from the working copy. Each card receives its slot index, its
        /// slot, that slot's cached diamond cost and the dormitory's hourly exp.
        /// </summary>
        private void ShowDormitoryInfo()
        {
            // Does nothing before the working copy has been filled, for example when a kitchen
            // update arrives before the popup has opened.
            if (listTempDormitoryMental.Count == 0)
            {
                return;
            }

            // The cost table is queried only once, on first use, and the list is reused
            // afterwards.
            if (listOpenDia.Count == 0)
            {
                string sqlString = "select dia from dormitoryslot_info order by idx";
                List<SQLMultiInt> listSQLData = new List<SQLMultiInt>();

                SQLMainLobbyQuery.GetSQLDataMulti(sqlString, ref listSQLData);
                for (int i = 0; i < listSQLData.Count; i++)
                {
                    listOpenDia.Add(listSQLData[i].listReturn[0]);
                }
            }

            // Indexes five entries, so the working copy and listOpenDia must each hold at least
            // five.
            for (int i = 0; i < 5; i++)
            {
                listMentalCard[i].SetMentalInfoInDormitory(i, listTempDormitoryMental[i],
                    listOpenDia[i], PageBaseManager.ServerDormitory.exp_per_hour);
            }
        }

        /// <summary>
        /// Hides every buff slot, then shows storage items in storage order whose buff has started
        /// and has not yet expired. For example, with four such items and three display slots, the
        /// first three are shown and the fourth is dropped.
        /// </summary>
        private void ShowBuffFoodInfo()
        {
            for (int i = 0; i < 3; i++)
            {
                arrayBuffFood[i].gameObject.SetActive(false);
            }

            int buffCount = 0;
            for (int i = 0; i < PageBaseManager.ServerDormitory.kitchen.storage.Count; i++)
            {
                // A start time of 0 marks an item whose buff was never started.
                if (PageBaseManager.ServerDormitory.kitchen.storage[i].buff_start_time == 0)
                {
                    continue;
                }

                // A gap of zero or less means the buff end time has already passed on the server
                // clock.
                if (MainLobbyUtilManager.Instance.GetGapTime(PageBaseManager.ServerDormitory.kitchen.storage[i].buff_end_time,
                    scene_mainlobby.Instance.GServerLocalTime).TotalSeconds <= 0)
                {
                    continue;
                }

                if (buffCount >= arrayBuffFood.Length)
                {
                    break;
                }

                arrayBuffFood[buffCount].gameObject.SetActive(true);
                arrayBuffFood[buffCount].SetBuffFoodInfo(PageBaseManager.ServerDormitory.kitchen.storage[i]);

                buffCount++;
            }
        }

        private TimeSpan timeSpan_FoodKeepTime;
        int kitchenMax;
        float kitchenProgressValue;

        /// <summary>
        /// Reads the storage capacity for the kitchen level and shows current and maximum food. The
        /// bar is set to current/max; for example, 250 stored of 1000 gives 0.25. It then marks the
        /// timer as ready and draws it.
        /// </summary>
        private void ShowFoodInsertInfo()
        {
            string sqlString = "select food_max from foodstorage_info where storage_level = " +
                               PageBaseManager.ServerDormitory.kitchen.level;
            List<int> listSQLData = new List<int>();

            SQLMainLobbyQuery.GetSQLData(sqlString, ref listSQLData);

            listLabel[(int)eUILabel.label_p_food_insert].text =
                SQLMainLobbyQuery.LongToCommaString(PageBaseManager.ServerDormitory.kitchen.meal.current_amount);
            // Uses the first row of the result, so a row must exist for the current kitchen level.
            kitchenMax = listSQLData[0];
            listLabel[(int)eUILabel.label_p_food_maxinsert].text = SQLMainLobbyQuery.IntToCommaString(kitchenMax);

            kitchenProgressValue =
                (float)PageBaseManager.ServerDormitory.kitchen.meal.current_amount / listSQLData[0];

            // An empty store shows the add-food object instead of the food-present one.
            if (kitchenProgressValue == 0)
            {
                listObj[(int)eUIObj.obj_p_foodadd].SetActive(true);
                listObj[(int)eUIObj.obj_p_foodexist].SetActive(false);
            }
            else
            {
                listObj[(int)eUIObj.obj_p_foodadd].SetActive(false);
                listObj[(int)eUIObj.obj_p_foodexist].SetActive(true);
            }

            listProgressBar[(int)eUIProgress.pgs_p_food_remaintime].value = kitchenProgressValue;
            // Setting initTime lets Msg_RefreshTime drive ShowFoodKeepTimer from now on.
            initTime = true;
            ShowFoodKeepTimer();
        }

        /// <summary>
        /// True if any slot that is not Close has a nonzero uid; unlike IsExistMentalInSlot, this
        /// does not require the state to be Exist.
        /// </summary>
        bool IsMentalExist()
        {
            for (int i = 0; i < pageBaseManager.ServerDormitory.slots.Count; i++)
            {
                if (pageBaseManager.ServerDormitory.slots[i].state != (int)SlotState.Close &&
                    pageBaseManager.ServerDormitory.slots[i].uid != 0)
                {
                    return true;
                }
            }

            return false;
        }

        private bool initTime = false;
        private bool showKitchen = false;

        /// <summary>
        /// Shows how long the food lasts, taken as the gap from server local time to the consuming
        /// end time. It shows zero when there is no end time, no one is in the dormitory, or the
        /// time has run out.
        /// </summary>
        private void ShowFoodKeepTimer()
        {
            if (PageBaseManager.ServerDormitory.kitchen.meal.consuming_end_time == 0 || IsMentalExist() == false)
            {
                listLabel[(int)Popup_Dormitory.eUILabel.label_p_food_keeptime].text =
                    MainLobbyUtilManager.Instance.GetMillisecondToTimeString_D2(0);
            }
            else
            {
                TimeSpan gapTime = MainLobbyUtilManager.Instance.GetGapTime(
                    PageBaseManager.ServerDormitory.kitchen.meal.consuming_end_time,
                    scene_mainlobby.Instance.GServerLocalTime);

                if (gapTime.TotalSeconds <= 0)
                {
                    listLabel[(int)eUILabel.label_p_food_keeptime].text =
                        MainLobbyUtilManager.Instance.GetMillisecondToTimeString_D2(0);

                    // Once food has run out, server data is re-requested at most once per 3600
                    // seconds of Time.time. nextRefreshMinTime starts at 0, so the first expired
                    // tick requests at once, and ShowFoodInsertInfo redraws when the request
                    // completes.
                    if (Time.time > nextRefreshMinTime)
                    {
                        nextRefreshMinTime = Time.time + 3600;
                        scene_mainlobby.Instance.packetManager.Base_Request_ServerData(
                            () =>
                            {
                                ShowFoodInsertInfo();
                            }
                        );
                    }
                }
                else
                {
                    listLabel[(int)eUILabel.label_p_food_keeptime].text =
                        MainLobbyUtilManager.Instance.GetTimeSpanToTimeString_D2(gapTime);
                }
            }
        }

        /// <summary>
        /// Earliest Time.time at which the expired-food refresh may run again.
        /// </summary>
        private float nextRefreshMinTime;

        /// <summary>
        /// Decides whether to show the dormitory result popup. That happens only when exp was
        /// earned, more than a minute passed between the two exp refresh times, food went down, and
        /// at least one mental's accrued exp rose. In every other case it falls back to the
        /// food-shortage check.
        /// </summary>
        private void TreatLevelUpNFoodShortage()
        {
            //식량 부족 레벨 업 여부 
            var dormitoryLevelupInfo = levelupManager.GetDormitoryLevelupInfo();

            bool isFoodShortageLevelUp = false;

            var gapTime = MainLobbyUtilManager.Instance.GetGapTime(dormitoryLevelupInfo.exp_refreshed_time,
                dormitoryLevelupInfo.last_exp_refreshed_time);

            if (dormitoryLevelupInfo.totEarnedExp > 0 && gapTime.TotalMinutes > 1)
            {
                // food_Befo minus food_After being positive means food was consumed over the
                // period.
                if ((dormitoryLevelupInfo.food_Befo - dormitoryLevelupInfo.food_After) > 0)
                {
                    for (int i = 0; i < dormitoryLevelupInfo.listMental.Count; i++)
                    {
                        if (dormitoryLevelupInfo.listMental[i].accrued_exp -
                            dormitoryLevelupInfo.listMental[i].old_accrued_exp > 0)
                        {
                            isFoodShortageLevelUp = true;
                            break;
                        }
                    }
                }
            }

            if (isFoodShortageLevelUp)
            {
                // Counts slots not in Close state; for example, five slots with two closed give an
                // openSlotNum of 3.
                int slotExistNum = PageBaseManager.ServerDormitory.slots.Count;
                for (int i = 0; i < PageBaseManager.ServerDormitory.slots.Count; i++)
                {
                    if (PageBaseManager.ServerDormitory.slots[i].state == (int)SlotState.Close)
                    {
                        slotExistNum -= 1;
                    }
                }

                MessageBroker.Default.Publish(new Msg_PopupOpen_DormitoryResult()
                {
                    dormitoryLevelUp = dormitoryLevelupInfo,
                    openSlotNum = slotExistNum
                });
            }
            else
            {
                CheckFoodShortage();
            }
        }

        /// <summary>
        /// Warns only when an occupied slot exists and stored food is exactly zero, and sends the
        /// kitchen along to the shortage popup.
        /// </summary>
        private void CheckFoodShortage()
        {
            // 튜토리얼 중 상용모드로 바뀌고 식량 부족 이미 정산된 경우 튜토리얼 사용자 계정 입니다.
            if (!TutorialPlayer.Instance.IsFreePlay())
            {
                return;
            }

            if (IsExistMentalInSlot() &&
                PageBaseManager.ServerDormitory.kitchen.meal.current_amount == 0)
            {
                MessageBroker.Default.Publish(new Msg_PopupOpen_KitchenShortage()
                    { kitchen = PageBaseManager.ServerDormitory.kitchen }
                );
            }
        }
    }

    /// <summary>
    /// Message payload for the dormitory result popup: the level-up data plus the number of slots
    /// not in Close state.
    /// </summary>
    public class Msg_PopupOpen_DormitoryResult
    {
        public DormitoryLevelUp dormitoryLevelUp;
        public int openSlotNum;
    }
}
