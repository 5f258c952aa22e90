/*
 * Shows the player's ships in a sliding, scrollable panel so they can be picked for a fleet
 * formation, sorted by one chosen stat and narrowed by species and rarity. Awake gathers the
 * prefixed UI children into positional lists, wires the buttons and subscribes to MessageBroker
 * messages. An OpenList MsgChangeFleetShip refreshes ship data from the server, then
 * CreateShipList runs ApplyFilter and fills the scroll manager before the panel tweens in. The
 * sort and filter fields are shared by the button handlers, the filter-popup reply and the list
 * builder. Closing goes through MsgCheckFleetEmpty and its MsgCloseShipList_FromCheckFleetEmpty
 * reply, except in BaseDormitory mode, which slides out directly.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global;
    using static talnorio.Global.ControllerDialog;
    using talnorio.Global.Tutorial;
    using talnorio.Global.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UniRx.Triggers;
    using Unity.Linq;
    using UnityEngine;

    public class Popup_ShipList : MonoBehaviour
    {
        /// <summary>
        /// Stat that ApplyFilter sorts by. Awake starts it at eFilter_Rare, and the filter popup's
        /// reply replaces it.
        /// </summary>
        private eFilter selectedFilterBtn;
        /// <summary>
        /// Species narrowing used in CreateShipList. eSpecies_all skips the check entirely.
        /// </summary>
        private eFilter selectedSpeciesBtn;
        /// <summary>
        /// Rarity narrowing used in CreateShipList. eRare_all skips the check entirely.
        /// </summary>
        private eFilter selectedRareBtn;
        /// <summary>
        /// True means descending order. The order button flips it, and it also picks which arrow
        /// object and order label are shown.
        /// </summary>
        private bool orderDown;
        /// <summary>
        /// Taken from listObj[3] in Awake. Every rebuild resets it and then adds one item per ship
        /// that passes the filters.
        /// </summary>
        private ScrollItemListManager scrollCharManager;
        /// <summary>
        /// Copied from the OpenList message and passed on in every message this panel publishes and
        /// to each list item. Raid turns on the exhausted-ship check, and BaseDormitory makes
        /// cancel and confirm close the panel without the empty-fleet check.
        /// </summary>
        private FormationModifyMode fmMode;
        /// <summary>
        /// UID whose item is built with curSelected set to true.
        /// </summary>
        private long curSelectedUID;
        /// <summary>
        /// These six lists are filled by InitUIObj in hierarchy traversal order, and the rest of
        /// the class reads them by fixed index. The eUI* enums at the end name the objects in the
        /// same order as the indexes used.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UITweener> listTween = new List<UITweener>();
        private ArrangeEffectItemInfo AEInfo = new ArrangeEffectItemInfo();
        /// <summary>
        /// Every ship's stats, fetched from lobbyAblityManager each time the list is opened.
        /// </summary>
        private List<PVP_ShipAbility> listShipAbility = new List<PVP_ShipAbility>();
        /// <summary>
        /// Sorted copy of listShipAbility that ApplyFilter rebuilds on each refresh. Species and
        /// rarity filters are applied later while the items are created.
        /// </summary>
        private List<PVP_ShipAbility> listShipOrderAbility = new List<PVP_ShipAbility>();
        /// <summary>
        /// UIDs already in the fleet. Their items get located set to true.
        /// </summary>
        private List<long> listSelectedShipUID = new List<long>();
        /// <summary>
        /// Only Msg_Tutorial_BtnOpen messages for this page can unlock buttons here.
        /// </summary>
        private TutorialPage tutorialPage = TutorialPage.MainGlobal;

        /// <summary>
        /// Walks every descendant of this object and sorts the ones with known name prefixes into
        /// typed lists, so the rest of the class can find widgets by position instead of by name.
        /// </summary>
        private void InitUIObj()
        {
            IEnumerable<GameObject> source = from x in base.gameObject.Descendants(null) where (((x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_")) || (x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_"))) || (x.name.StartsWith("tex_p_") || x.name.StartsWith("tween_p_"))) select x;
            // Clearing first means a repeated call rebuilds the lists rather than appending
            // duplicates.
            this.listBtn.Clear();
            this.listLabel.Clear();
            this.listObj.Clear();
            this.listSprite.Clear();
            this.listTexture.Clear();
            this.listTween.Clear();
            foreach (GameObject obj2 in source)
            {
                if (obj2.name.StartsWith("btn_p_"))
                {
                    // GetComponent gives null when the component is missing. That null is still
                    // added, so later entries keep their positions.
                    UIButton item = obj2.GetComponent<UIButton>();
                    this.listBtn.Add(item);
                    continue;
                }
                if (obj2.name.StartsWith("label_p_"))
                {
                    UILabel label = obj2.GetComponent<UILabel>();
                    this.listLabel.Add(label);
                    continue;
                }
                if (obj2.name.StartsWith("obj_p_"))
                {
                    this.listObj.Add(obj2);
                    continue;
                }
                if (obj2.name.StartsWith("spr_p_"))
                {
                    UISprite component = obj2.GetComponent<UISprite>();
                    this.listSprite.Add(component);
                    continue;
                }
                if (obj2.name.StartsWith("tex_p_"))
                {
                    UITexture texture = obj2.GetComponent<UITexture>();
                    this.listTexture.Add(texture);
                    continue;
                }
                if (obj2.name.StartsWith("tween_p_"))
                {
                    UITweener tweener = obj2.GetComponent<UITweener>();
                    this.listTween.Add(tweener);
                }
            }
        }

        /// <summary>
        /// Keeps the direction indicator in step with orderDown: one arrow object is active for
        /// descending and the other for ascending, and label 0 gets the matching localized text.
        /// </summary>
        private void SetOrderDownUpBtn()
        {
            this.listObj[1].SetActive(this.orderDown);
            this.listObj[2].SetActive(!this.orderDown);
            if (this.orderDown)
            {
                this.listLabel[0].text = Localization.Get("ui_1270", true);
            }
            else
            {
                this.listLabel[0].text = Localization.Get("ui_845", true);
            }
        }

        /// <summary>
        /// Order matters here: InitUIObj must fill the lists before anything indexes them, and the
        /// scroll manager has to be fetched before any message can trigger CreateShipList.
        /// </summary>
        private void Awake()
        {
            this.InitUIObj();
            this.TreatBtnClick();
            this.selectedFilterBtn = eFilter.eFilter_Rare;
            this.selectedSpeciesBtn = eFilter.eSpecies_all;
            this.selectedRareBtn = eFilter.eRare_all;
            // Label 1 shows the name of the active sort stat.
            this.listLabel[1].text = SQLMainLobbyQuery.GetPVPFilterName(this.selectedFilterBtn);
            this.scrollCharManager = this.listObj[3].GetComponent<ScrollItemListManager>();
            this.orderDown = true;
            this.SetOrderDownUpBtn();
            // Reply from the filter popup. Only eCloseOffenseFleet messages are taken, the new
            // selection is stored and the list is rebuilt. TakeUntilDestroy ends each of these
            // subscriptions when this component is destroyed.
            MessageBroker.Default.Receive<MsgOpenFilterPopup>().Where<MsgOpenFilterPopup>(_x => _x.msgType == eFilterPopup.eCloseOffenseFleet).TakeUntilDestroy<MsgOpenFilterPopup>(this).Subscribe<MsgOpenFilterPopup>(delegate (MsgOpenFilterPopup _x) {
                this.selectedFilterBtn = _x.selectedFilterBtn;
                this.selectedSpeciesBtn = _x.selectedSpeciesBtn;
                this.selectedRareBtn = _x.selectedRareBtn;
                this.CreateShipList();
                this.listLabel[1].text = SQLMainLobbyQuery.GetPVPFilterName(this.selectedFilterBtn);
            });
            // OpenList loads fresh data and shows the panel. Decide_MentalList asks for an
            // empty-fleet check.
            MessageBroker.Default.Receive<MsgChangeFleetShip>().TakeUntilDestroy<MsgChangeFleetShip>(this).Subscribe<MsgChangeFleetShip>(delegate (MsgChangeFleetShip _x) {
                if (_x.msgType == MsgChangeFleetShip.MsgType.OpenList)
                {
                    // Everything that reads scene_mainlobby happens inside the callback given to
                    // Ship_Request_Serverdata, so the counts, ship stats and list are taken from
                    // the data that call leaves behind.
                    scene_mainlobby.Instance.packetManager.Ship_Request_Serverdata(true, delegate {
                        // Labels 2 and 3 show the owned ship count and the account's ship limit.
                        this.listLabel[2].text = scene_mainlobby.Instance.server_ships.Count.ToString();
                        this.listLabel[3].text = scene_mainlobby.Instance.server_account.max_ships.ToString();
                        this.fmMode = _x.fmMode;
                        this.listShipAbility = scene_mainlobby.Instance.lobbyAblityManager.Get_PVPShipAbilityList();
                        this.listSelectedShipUID.Clear();
                        this.listSelectedShipUID = _x.listShipUID.ToList<long>();
                        this.curSelectedUID = _x.selectedShipUID;
                        this.CreateShipList();
                        // The view object is activated first and then tween 0 plays forward to
                        // slide the panel in.
                        this.listObj[0].SetActive(true);
                        this.listTween[0].PlayForward();
                    });
                }
                else if (_x.msgType == MsgChangeFleetShip.MsgType.Decide_MentalList)
                {
                    // This runs for any Decide_MentalList on the broker, including the one the
                    // confirm button publishes, and asks for the fleet check for the current mode.
                    MessageBroker.Default.Publish<MsgCheckFleetEmpty>(new MsgCheckFleetEmpty { FmMode = this.fmMode });
                }
            });
            // The answer to MsgCheckFleetEmpty decides whether to warn the player or slide the
            // panel out.
            MessageBroker.Default.Receive<MsgCloseShipList_FromCheckFleetEmpty>().TakeUntilDestroy<MsgCloseShipList_FromCheckFleetEmpty>(this).Subscribe<MsgCloseShipList_FromCheckFleetEmpty>(delegate (MsgCloseShipList_FromCheckFleetEmpty _x) {
                this.CloseShipList(_x.IsFleetEmpty);
            });
            // Outside free play every button starts locked, with both its UIButton and its
            // BoxCollider disabled. This assumes each prefixed button has a BoxCollider.
            if (!Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                for (int i = 0; i < this.listBtn.Count; i++)
                {
                    this.listBtn[i].enabled = false;
                    this.listBtn[i].gameObject.GetComponent<BoxCollider>().enabled = false;
                }
                // The tutorial unlocks buttons one at a time. A message is handled only while this
                // object is active and for the matching page, and it touches only the button whose
                // full hierarchy path equals the message's path. lockBtn set to true locks it
                // again.
                MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>().TakeUntilDestroy<Msg_Tutorial_BtnOpen>(this).Where<Msg_Tutorial_BtnOpen>(_x => (this.gameObject.activeSelf && (_x.tutorialPage == this.tutorialPage))).Subscribe<Msg_Tutorial_BtnOpen>(delegate (Msg_Tutorial_BtnOpen _x) {
                    for (int j = 0; j < this.listBtn.Count; j++)
                    {
                        if (this.listBtn[j].gameObject.GetHierarchy("/") == _x.hieracy)
                        {
                            this.listBtn[j].enabled = !_x.lockBtn;
                            // Resetting state to Normal clears any pressed or disabled look left
                            // from the locked period.
                            this.listBtn[j].state = UIButtonColor.State.Normal;
                            this.listBtn[j].gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                            break;
                        }
                    }
                });
                // Once free play starts, all buttons are unlocked together.
                MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy<MsgNowIsFreePlay>(this).Subscribe<MsgNowIsFreePlay>(delegate (MsgNowIsFreePlay _x) {
                    for (int j = 0; j < this.listBtn.Count; j++)
                    {
                        this.listBtn[j].enabled = true;
                        this.listBtn[j].state = UIButtonColor.State.Normal;
                        this.listBtn[j].gameObject.GetComponent<BoxCollider>().enabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// Slides the panel out and then deactivates the view. listTween[0] must be a TweenPosition
        /// for the cast to work. With _Immediate set, the panel snaps to the tween's start position
        /// with no wait. Otherwise it plays in reverse and waits the tween's duration, for example
        /// 0.3 seconds, before hiding.
        /// </summary>
        private IEnumerator PlayTweenBack(bool _Immediate = false)
        {
            TweenPosition tween2 = this.listTween[0] as TweenPosition;
            if (_Immediate)
            {
                tween2.gameObject.transform.localPosition = tween2.from;
            }
            else
            {
                tween2.PlayReverse();
                yield return new WaitForSeconds(tween2.duration);
            }
            this.listObj[0].SetActive(false);
        }

        /// <summary>
        /// An empty fleet keeps the panel open and shows an OK popup with a no-op OnOk handler. A
        /// non-empty fleet slides the panel out.
        /// </summary>
        private void CloseShipList(bool _isFleetEmpty)
        {
            if (_isFleetEmpty)
            {
                PopupBase<PopupOk>.Instance.TITLE = Localization.Get("ui_519", true);
                PopupBase<PopupOk>.Instance.TEXT = Localization.Get("ui_1176", true);
                PopupBase<PopupOk>.Instance.OnOk = new Action(delegate {
                });
                PopupBase<PopupOk>.Instance.Open();
            }
            else
            {
                base.StartCoroutine(this.PlayTweenBack(false));
            }
        }

        /// <summary>
        /// Each button's clicks pass through ThrottleFirst with a 0.5-second window. The first
        /// click acts and later clicks inside the window are dropped. For example, clicks at 0, 0.2
        /// and 0.6 seconds act only at 0 and 0.6.
        /// </summary>
        private void TreatBtnClick()
        {
            // Cancel tells listeners the choice was dropped. Then BaseDormitory closes at once,
            // and the other modes wait for the empty-fleet check to decide.
            this.listBtn[0].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                MessageBroker.Default.Publish<MsgChangeFleetShip>(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Cancel_MentalList, fmMode = this.fmMode });
                if (this.fmMode == FormationModifyMode.BaseDormitory)
                {
                    base.StartCoroutine(this.PlayTweenBack(false));
                }
                else
                {
                    MessageBroker.Default.Publish<MsgCheckFleetEmpty>(new MsgCheckFleetEmpty { FmMode = this.fmMode });
                }
            });
            // Publishes a Blank request for the current mode. This panel itself does nothing else
            // on that click.
            this.listBtn[3].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                MessageBroker.Default.Publish<MsgChangeFleetShip>(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Blank_MentalList, fmMode = this.fmMode });
            });
            // Confirm first publishes MsgResume with its own hierarchy path, then
            // Decide_MentalList, and then closes the same way cancel does.
            this.listBtn[4].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                MessageBroker.Default.Publish<MsgResume>(new MsgResume { btnFullPath = this.listBtn[4].gameObject.GetHierarchy("/") });
                MessageBroker.Default.Publish<MsgChangeFleetShip>(new MsgChangeFleetShip { msgType = MsgChangeFleetShip.MsgType.Decide_MentalList, fmMode = this.fmMode });
                if (this.fmMode == FormationModifyMode.BaseDormitory)
                {
                    base.StartCoroutine(this.PlayTweenBack(false));
                }
                else
                {
                    MessageBroker.Default.Publish<MsgCheckFleetEmpty>(new MsgCheckFleetEmpty { FmMode = this.fmMode });
                }
            });
            // Sends the current selection to the filter popup so it can show it. The new choice
            // comes back through the eCloseOffenseFleet message handled in Awake.
            this.listBtn[2].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                MessageBroker.Default.Publish<MsgOpenFilterPopup>(new MsgOpenFilterPopup { msgType = eFilterPopup.eOpenOffenseFleet, selectedFilterBtn = this.selectedFilterBtn, selectedSpeciesBtn = this.selectedSpeciesBtn, selectedRareBtn = this.selectedRareBtn });
            });
            // Flips the direction, updates the arrows and label, and rebuilds the list.
            this.listBtn[1].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                this.orderDown = !this.orderDown;
                this.SetOrderDownUpBtn();
                this.CreateShipList();
            });
        }

        /// <summary>
        /// Rebuilds listShipOrderAbility from listShipAbility. Each case sorts by shipIDX first and
        /// then by the chosen stat. OrderBy is stable, so ships with equal stats stay in ascending
        /// shipIDX order. For example, given (idx 5, rare 3), (idx 2, rare 3) and (idx 7, rare 1),
        /// descending gives 2, 5, 7 and ascending gives 7, 2, 5. A filter value with no case leaves
        /// the list empty.
        /// </summary>
        private void ApplyFilter()
        {
            this.listShipOrderAbility.Clear();
            switch (this.selectedFilterBtn)
            {
                case eFilter.eFilter_Rare:
                    // When ascending, the break inside the using block leaves the whole switch, so
                    // the descending block below does not add the ships a second time.
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.rare;
                        }).GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    // Descending order is the default path when orderDown is true.
                    using (IEnumerator<PVP_ShipAbility> enumerator2 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.rare;
                    }).GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator2.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on level.
                case eFilter.eFilter_Level:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator3 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.level;
                        }).GetEnumerator())
                        {
                            while (enumerator3.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator3.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator4 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.level;
                    }).GetEnumerator())
                    {
                        while (enumerator4.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator4.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on power.
                case eFilter.eFilter_Power:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator5 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.power;
                        }).GetEnumerator())
                        {
                            while (enumerator5.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator5.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator6 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.power;
                    }).GetEnumerator())
                    {
                        while (enumerator6.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator6.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on torpedo.
                case eFilter.eFilter_Torpedo:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator7 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.torpedo;
                        }).GetEnumerator())
                        {
                            while (enumerator7.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator7.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator8 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.torpedo;
                    }).GetEnumerator())
                    {
                        while (enumerator8.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator8.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on cannon.
                case eFilter.eFilter_Cannon:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator9 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.cannon;
                        }).GetEnumerator())
                        {
                            while (enumerator9.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator9.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator10 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.cannon;
                    }).GetEnumerator())
                    {
                        while (enumerator10.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator10.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on missile.
                case eFilter.eFilter_Missile:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator11 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.missile;
                        }).GetEnumerator())
                        {
                            while (enumerator11.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator11.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator12 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.missile;
                    }).GetEnumerator())
                    {
                        while (enumerator12.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator12.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;

                // Same pattern keyed on laser.
                case eFilter.eFilter_Laser:
                    if (!this.orderDown)
                    {
                        using (IEnumerator<PVP_ShipAbility> enumerator13 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.shipIDX;
                        }).OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                            return ability.laser;
                        }).GetEnumerator())
                        {
                            while (enumerator13.MoveNext())
                            {
                                PVP_ShipAbility item = enumerator13.Current;
                                this.listShipOrderAbility.Add(item);
                            }
                            break;
                        }
                    }
                    using (IEnumerator<PVP_ShipAbility> enumerator14 = this.listShipAbility.OrderBy<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.shipIDX;
                    }).OrderByDescending<PVP_ShipAbility, long>(delegate (PVP_ShipAbility ability) {
                        return ability.laser;
                    }).GetEnumerator())
                    {
                        while (enumerator14.MoveNext())
                        {
                            PVP_ShipAbility item = enumerator14.Current;
                            this.listShipOrderAbility.Add(item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sorts with ApplyFilter, resets the scroll manager and then creates one item per sorted
        /// ship that passes the species and rarity filters. The index passed for each item is its
        /// position in the sorted list, not among the shown items, so after filtering the indexes
        /// can skip numbers, such as 0, 2, 3.
        /// </summary>
        private void CreateShipList()
        {
            this.ApplyFilter();
            this.scrollCharManager.InitScroll();
            for (int i = 0; i < this.listShipOrderAbility.Count; i++)
            {
                // Species is matched by exact string against strSpecies. A mismatch continues the
                // for loop, so that ship is skipped.
                if (this.selectedSpeciesBtn != eFilter.eSpecies_all)
                {
                    switch (this.selectedSpeciesBtn)
                    {
                        case eFilter.eSpecies_ss:
                            if (this.listShipOrderAbility[i].strSpecies != "SS")
                            {
                                continue;
                            }
                            break;

                        case eFilter.eSpecies_ca:
                            if (this.listShipOrderAbility[i].strSpecies != "CA")
                            {
                                continue;
                            }
                            break;

                        case eFilter.eSpecies_bc:
                            if (this.listShipOrderAbility[i].strSpecies != "BC")
                            {
                                continue;
                            }
                            break;
                    }
                }
                // Rarity works the same way against strRare.
                if (this.selectedRareBtn != eFilter.eRare_all)
                {
                    switch (this.selectedRareBtn)
                    {
                        case eFilter.eRare_r:
                            if (this.listShipOrderAbility[i].strRare != "R")
                            {
                                continue;
                            }
                            break;

                        case eFilter.eRare_sr:
                            if (this.listShipOrderAbility[i].strRare != "SR")
                            {
                                continue;
                            }
                            break;

                        case eFilter.eRare_ssr:
                            if (this.listShipOrderAbility[i].strRare != "SSR")
                            {
                                continue;
                            }
                            break;
                    }
                }
                CharItemInfo charInfo = new CharItemInfo();
                charInfo.fmMode = this.fmMode;
                charInfo.charIDX = this.listShipOrderAbility[i].shipIDX;
                charInfo.charUID = this.listShipOrderAbility[i].shipUID;
                // Ships already placed in the fleet are marked located.
                if (this.listSelectedShipUID.Contains(charInfo.charUID))
                {
                    charInfo.located = true;
                }
                else
                {
                    charInfo.located = false;
                }
                charInfo.curSelected = this.listShipOrderAbility[i].shipUID == this.curSelectedUID;
                charInfo.level = (int)this.listShipOrderAbility[i].level;
                charInfo.starNum = (int)this.listShipOrderAbility[i].starNum;
                // Looks up the ship's name code and 2D face texture path in ship_info. The code
                // below expects both values back, because it indexes retData[0] and retData[1].
                string strQuery = "select mentalmodel_name, face_2d from ship_info where idx = '" + charInfo.charIDX + "'";
                List<string> retData = new List<string>();
                SQLMainLobbyQuery.GetSQLData(strQuery, ref retData);
                // The selected column is the current language name. Single quotes in the code are
                // doubled to keep the SQL literal intact, and a null code becomes empty.
                strQuery = "select " + Localization.language + " from MM_text where code='" + (retData[0] ?? string.Empty).Replace("'", "''") + "'";
                charInfo.name = SQLMainLobbyQuery.GetSQLData_One_ToString(strQuery);
                charInfo.texPath = retData[1];
                // Only in Raid mode is a ship marked used, when its UID appears in the raid's
                // exhausted list. All other modes mark every ship unused.
                if (this.fmMode == FormationModifyMode.Raid)
                {
                    charInfo.used = false;
                    for (int j = 0; j < scene_mainlobby.Instance.server_raid.exhausted_ship_uids.Count; j++)
                    {
                        if (charInfo.charUID == scene_mainlobby.Instance.server_raid.exhausted_ship_uids[j])
                        {
                            charInfo.used = true;
                            break;
                        }
                    }
                }
                else
                {
                    charInfo.used = false;
                }
                this.scrollCharManager.CreatePosNItem(charInfo, i, false);
            }
        }

        /// <summary>
        /// Names the single tween used as listTween[0], which slides the panel in and out.
        /// </summary>
        public enum eUITween
        {
            tween_p_crewlist
        }

        /// <summary>
        /// Names the buttons in the order of the listBtn indexes used above: 0 cancel, 1 order, 2
        /// filter, 3 empty, 4 confirm.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_cancel,
            btn_p_creworder,
            btn_p_filter,
            btn_p_empty,
            btn_p_ok
        }

        /// <summary>
        /// Names the labels in the order of listLabel: 0 order text, 1 filter name, 2 owned ships,
        /// 3 ship limit.
        /// </summary>
        private enum eUILabel
        {
            label_p_order,
            label_p_filtername,
            label_p_haveship,
            label_p_canhaveship
        }

        /// <summary>
        /// Names the objects in the order of listObj: 0 the panel view, 1 and 2 the direction
        /// arrows, 3 the holder of the scroll manager.
        /// </summary>
        private enum eUIObj
        {
            obj_p_view,
            obj_p_arrowl,
            obj_p_arrowh,
            obj_p_crewlist_manager
        }
    }
}
