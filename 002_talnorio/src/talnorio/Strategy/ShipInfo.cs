/*
 * Drives the strategy-map ship UI: a marker that follows the selected ship on screen, a form of
 * ship status buttons and buff rows, a turn banner animation and a turn counter.
 * StrategyShipInfoForm.Init clones a prefab under each anchor in shipList and buffList. Its Reload
 * then reads the first ship's JSON data to fill the buff rows and the ship buttons, ordered by
 * fleet position. Each button passes clicks to the delegate handed down through Init, and Stop and
 * Resume switch the buttons' UIButton, which the click stream checks. StrategyTurnAni plays named
 * legacy Animation clips, polls them each frame to fade its labels, and fires an end callback,
 * which lets the typed Play chain an on clip into an off clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;

namespace talnorio.Strategy
{
    /// <summary>
    /// One buff row in the ship form; StrategyShipInfoForm.Reload calls SetData with the buff
    /// entry's "type" and "value".
    /// </summary>
    public class StrategyShipBuffInfo : MonoBehaviour
    {
        [SerializeField]
        private GameObject iconObj;
        [SerializeField]
        private UILabel cntLable;
        [SerializeField]
        private UILabel nameLable;
        [SerializeField]
        private UILabel goldLable;
        [SerializeField]
        private UISprite arrowImg;
        [SerializeField]
        private UISprite glowdecoImg;

        /// <summary>
        /// Hides the icon, gold and count widgets first so that only the ones the chosen type needs
        /// become visible. An unmatched type leaves them all hidden, and the name text and colors
        /// keep what the previous call set. Example: SetData(Gold, 300) shows the icon and
        /// goldLable "300", with cntLable hidden.
        /// </summary>
        public void SetData(int _type, int _cnt)
        {
            iconObj.SetActive(false);
            goldLable.gameObject.SetActive(false);
            cntLable.gameObject.SetActive(false);

            switch (_type)
            {
                // Attack and defence buffs show _cnt in cntLable and never show the icon.
                case (int)BuffType.AtkUp:// 공격력 상승
                    cntLable.gameObject.SetActive(true);
                    nameLable.text = Localization.Get("ui_532");
                    nameLable.effectColor = Color.blue;
                    cntLable.text = _cnt.ToString();
                    cntLable.color = new Color(0,0.15294118f, 0.7137255f, 1);
                    arrowImg.color = Color.blue;
                    glowdecoImg.color = Color.blue;
                    break;
                case (int)BuffType.DefUp:// 방어력 상승
                    cntLable.gameObject.SetActive(true);
                    nameLable.text = Localization.Get("ui_531");
                    nameLable.effectColor = Color.red;
                    cntLable.text = _cnt.ToString();
                    cntLable.color = new Color(0.7137255f, 0, 0.03529412f, 1);
                    arrowImg.color = Color.red;
                    glowdecoImg.color = Color.red;
                    break;
                // Cooltime and Confusion show only the icon and name; _cnt is not displayed for
                // them.
                case (int)BuffType.Cooltime:// 사전 준비 시간
                    iconObj.SetActive(true);
                    iconObj.GetComponent<UISprite>().spriteName = "Icon_buff_Info_Cooltime";
                    nameLable.text = Localization.Get("ui_728");
                    nameLable.effectColor = Color.black;
                    arrowImg.color = new Color(0, 1, 0.047058824f, 1);
                    glowdecoImg.color = new Color(0.09411765f, 0.32941177f, 0.1254902f, 1);
                    break;
                case (int)BuffType.Confusion:// 혼돈
                    iconObj.SetActive(true);
                    iconObj.GetComponent<UISprite>().spriteName = "Icon_buff_Info_Confusion";
                    nameLable.text = Localization.Get("ui_730");
                    nameLable.effectColor = Color.black;
                    arrowImg.color = new Color(1, 0.5568628f, 0, 1);
                    glowdecoImg.color = new Color(0.32941177f, 0.18431373f, 0.09411765f, 1);
                    break;
                // Gold shows the amount in goldLable instead of cntLable, together with the icon.
                case (int)BuffType.Gold:// 골드
                    goldLable.gameObject.SetActive(true);
                    iconObj.SetActive(true);
                    iconObj.GetComponent<UISprite>().spriteName = "Icon_buff_Info_Gold";
                    nameLable.text = Localization.Get("ui_732");
                    nameLable.effectColor = Color.black;
                    goldLable.text = _cnt.ToString();
                    arrowImg.color = new Color(1, 0.92941177f, 0, 1);
                    glowdecoImg.color = new Color(0.31764707f, 0.32941177f, 0.09411765f, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Marker that stays over the selected ship on screen and shows that ship's movable positions
    /// through its current position node.
    /// </summary>
    public class StrategyShipInfo : MonoBehaviour
    {
        /// <summary>
        /// curShip is the selected ship; shipObj is its OrgShipObj, whose transform is the point
        /// the marker tracks.
        /// </summary>
        private GameObject curShip;
        private GameObject shipObj;

        private Action<GameObject> skillBtnDel;
        [SerializeField]
        private List<GameObject> circleObj;
        [SerializeField]
        private GameObject titleText;

        void Awake()
        {
        }

        /// <summary>
        /// Runs after every Update, so ship movement made during the frame is already applied when
        /// the marker is placed.
        /// </summary>
        void LateUpdate()
        {
            PositionUpdate();
        }

        public void Init(Action<GameObject> _skillBtnDel)
        {
            skillBtnDel = _skillBtnDel;
        }

        /// <summary>
        /// HideMoveable and HideSkillBtn run before curShip is replaced, because they act on
        /// curShip; swapping the order would leave the old ship's markers shown. Passing null
        /// clears the selection after hiding.
        /// </summary>
        public void SetCurShip(GameObject _ship)
        {
            HideMoveable();
            HideSkillBtn();

            if (_ship != null)
            {
                curShip = _ship;
                var curShipScript = curShip.GetComponent<StrategyShip>();
                shipObj = curShipScript.OrgShipObj;

                PositionUpdate();
                Reload();

                if (!curShipScript.IsActionEnd())
                {
                    ShowMoveable();
                }
            }
            else
            {
                curShip = null;
            }
        }

        /// <summary>
        /// Does nothing without a selected ship. The title comes from rootBattleData "cur_myfleet":
        /// -1 uses key ui_745; otherwise ui_1007 is followed by the 1-based fleet number, so
        /// fleet_pos 2 gives that text plus "3".
        /// </summary>
        public void Reload()
        {
            if (curShip)
            {
                var curShipScript = curShip.GetComponent<StrategyShip>();
                var uiLable = titleText.GetComponent<UILabel>();

                int fleet_pos = Singleton<StrategyData>.Instance.rootBattleData.Value<int>("cur_myfleet");
                if (fleet_pos == -1)
                {
                    uiLable.text = Localization.Get("ui_745");
                }
                else
                {
                    uiLable.text = Localization.Get("ui_1007") + (fleet_pos + 1);
                }

                if (!curShipScript.IsActionEnd())
                {
                    ShowMoveable();
                }
            }
        }

        /// <summary>
        /// Stop and Resume pause or restart the TweenAlpha on each circle object; every object in
        /// circleObj needs that component.
        /// </summary>
        public void Stop()
        {
            circleObj.ForEach(obj =>
            {
                obj.GetComponent<TweenAlpha>().enabled = false;
            });
        }

        public void Resume()
        {
            circleObj.ForEach(obj =>
            {
                obj.GetComponent<TweenAlpha>().enabled = true;
            });
        }

        /// <summary>
        /// Movable positions are not shown while the ship is fighting. The work is done by the
        /// StrategyShipPos on the ship's current position node.
        /// </summary>
        public void ShowMoveable()
        {
            if (curShip && !curShip.GetComponent<StrategyShip>().IsFighting)
            {
                var curPosObj = curShip.GetComponent<StrategyShip>().CurPosObj;
                curPosObj.GetComponent<StrategyShipPos>().ShowMoveable();
            }
        }

        public void HideMoveable()
        {
            if (curShip)
            {
                var curPosObj = curShip.GetComponent<StrategyShip>().CurPosObj;
                curPosObj.GetComponent<StrategyShipPos>().HideMoveable();
            }
        }

        public void ShowSkillBtn(int _idx, string _title, string _subString)
        {
        }

        public void HideSkillBtn()
        {
        }

        /// <summary>
        /// Maps the ship's world position to a viewport point with the main camera, then to a world
        /// point with the NGUI camera that renders this object's layer.
        /// </summary>
        private void PositionUpdate()
        {
            if (curShip)
            {
                var shipCam = NGUITools.FindCameraForLayer(gameObject.layer); // NGUI Camera
                var uiPosition = shipCam.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(shipObj.transform.position));
                // Scales by the main camera's viewport rect. With a full-screen rect of 1 this
                // changes nothing; a width of 0.5 halves x.
                uiPosition.x = uiPosition.x * Camera.main.rect.width;
                uiPosition.y = uiPosition.y * Camera.main.rect.height;
                // z is zeroed to keep the marker on the UI plane.
                uiPosition.z = 0;

                transform.position = uiPosition;
            }
        }
    }

    /// <summary>
    /// Button that only sets its title and subtitle labels.
    /// </summary>
    public class StrategyShipInfoBtn : MonoBehaviour
    {
        [SerializeField]
        private UILabel titleLable;
        [SerializeField]
        private UILabel substringLable;

        void Awake()
        {
        }

        public void SetTitle(string _text)
        {
            titleLable.text = _text;
        }

        public void SetSubstring(string _text)
        {
            substringLable.text = _text;
        }
    }

    /// <summary>
    /// Form listing the ship buttons and buff rows for the first ship passed to Reload.
    /// </summary>
    public class StrategyShipInfoForm : MonoBehaviour
    {
        /// <summary>
        /// Anchors set in the inspector; Init puts one cloned prefab under each of them.
        /// </summary>
        public List<GameObject> shipList;
        public List<GameObject> buffList;

        /// <summary>
        /// Clones in the same order as their anchors, so index i here belongs to anchor i.
        /// </summary>
        private List<GameObject> shipInfoList = new List<GameObject>();
        private List<GameObject> buffInfoList = new List<GameObject>();

        void Awake()
        {
        }

        void Start()
        {
        }

        /// <summary>
        /// Each clone is parented with an identity local transform so it sits exactly on its
        /// anchor, and it stays hidden until Reload. Init must run before Reload, Stop or Resume,
        /// because those only walk these lists.
        /// </summary>
        public void Init(Action<GameObject> _del)
        {
            shipList.ForEach(obj =>
            {
                var formBtn = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/shipInfo");

                formBtn.transform.parent = obj.transform;
                formBtn.transform.localPosition = Vector3.zero;
                formBtn.transform.localRotation = Quaternion.identity;
                formBtn.transform.localScale = Vector3.one;

                shipInfoList.Add(formBtn);
                formBtn.SetActive(false);
            });

            buffList.ForEach(obj =>
            {
                var formBtn = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/buffFrame");

                formBtn.transform.parent = obj.transform;
                formBtn.transform.localPosition = Vector3.zero;
                formBtn.transform.localRotation = Quaternion.identity;
                formBtn.transform.localScale = Vector3.one;

                buffInfoList.Add(formBtn);
                formBtn.SetActive(false);
            });

            // Runs after all clones exist, so every ship button gets the same click delegate.
            shipInfoList.ForEach(obj => {
                obj.GetComponent<StrategyShipInfoFormBtn>().Init(_del);
            });
        }

        /// <summary>
        /// Disables each button's UIButton; the click stream in StrategyShipInfoFormBtn filters on
        /// that flag, so clicks are dropped until Resume.
        /// </summary>
        public void Stop()
        {
            shipInfoList.ForEach(btn =>
            {
                btn.GetComponent<StrategyShipInfoFormBtn>().SetBtnEnable(false);
            });
        }

        public void Resume()
        {

            shipInfoList.ForEach(btn =>
            {
                btn.GetComponent<StrategyShipInfoFormBtn>().SetBtnEnable(true);
            });
        }

        public void OnEndAni()
        {
        }

        /// <summary>
        /// Only the first element of _shipList is used, and an empty list changes nothing.
        /// </summary>
        public void Reload(List<GameObject> _shipList)
        {
            if (_shipList.Count > 0)
            {
                var curMyShip = _shipList[0];
                var curMyShipScript = curMyShip.GetComponent<StrategyShip>();
                var buffList = curMyShipScript.Data["node_buff_info"] as JArray;
                // Buff entry i fills buff frame i, so the number of entries must not exceed the
                // number of frames. Unknown types hide their frame.
                for (int i = 0; i < buffList.Count; i++)
                {
                    switch (buffList[i].Value<int>("type"))
                    {
                        case (int)BuffType.AtkUp:// 공격력 상승
                        case (int)BuffType.DefUp:
                        case (int)BuffType.Cooltime:
                        case (int)BuffType.Confusion:
                        case (int)BuffType.Gold:
                            buffInfoList[i].SetActive(true);
                            buffInfoList[i].GetComponent<StrategyShipBuffInfo>().SetData(buffList[i].Value<int>("type"), buffList[i].Value<int>("value"));
                            break;
                        default:
                            buffInfoList[i].SetActive(false);
                            break;
                    }
                }

                // Every button gets the current ship and is hidden; only the buttons filled below
                // are shown again.
                shipInfoList.ForEach(btn =>
                {
                    var shipFormBtn = btn.GetComponent<StrategyShipInfoFormBtn>();
                    shipFormBtn.SetCurShip(curMyShip);
                    btn.SetActive(false);
                });

                var curMyShipData = curMyShip.GetComponent<StrategyShip>();
                // The ship counts as destroyed when is_destroy is non-zero, and as in use only
                // when is_use is exactly 1.
                var isDestroy = curMyShipData.Data.Value<int>("is_destroy") == 0 ? false : true;
                var isExit = curMyShipData.Data.Value<int>("is_use") == 1 ? true : false;
                if (isDestroy == false && isExit == true)
                {
                    var shipInfoData = curMyShipScript.Data["ship_info"] as JArray;

                    // Entries other than fleet_pos 1 are sorted ascending and the fleet_pos 1
                    // entry is then put first, so positions 0, 1, 2 display as 1, 0, 2.
                    // SingleOrDefault throws if more than one entry has fleet_pos 1.
                    var orderedPosItem = shipInfoData
                        .Where(data => { return data.Value<int>("fleet_pos") != 1; })
                        .OrderBy(data => data.Value<int>("fleet_pos"))
                        .ToList();

                    var firstPosItem = shipInfoData.SingleOrDefault(data => data.Value<int>("fleet_pos") == 1);
                    if (firstPosItem != null)
                    {
                        orderedPosItem.Insert(0, firstPosItem);
                    }

                    // Ordered entry i fills button i, so there must be no more entries than
                    // buttons.
                    for (int i = 0; i < orderedPosItem.Count; i++)
                    {
                        var shipFormBtn = shipInfoList[i].GetComponent<StrategyShipInfoFormBtn>();
                        shipFormBtn.Reload(orderedPosItem[i]);
                        shipInfoList[i].SetActive(true);
                    }
                }
                else
                {
                    // A destroyed or unused ship is deactivated itself; its buttons are already
                    // hidden above.
                    curMyShip.SetActive(false);
                }
            }
        }

        private int BtnEnableCount()
        {
            int count = 0;

            foreach (var shipInfo in shipInfoList)
            {
                if (shipInfo.activeSelf)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// One ship button in the form: it shows a fleet entry's images, level, HP and bullet counts
    /// and reports clicks with its GameObject.
    /// </summary>
    public class StrategyShipInfoFormBtn : MonoBehaviour
    {
        [SerializeField]
        private UITexture shipIcon;
        [SerializeField]
        private UITexture charIcon;
        [SerializeField]
        private UILabel nameText;
        [SerializeField]
        private UILabel posText;
        [SerializeField]
        private UILabel lvText;
        [SerializeField]
        private UILabel hpText;
        [SerializeField]
        private GameObject deathIcon1;
        [SerializeField]
        private GameObject deathIcon2;
        [SerializeField]
        private UIScrollBar hpbar;
        [SerializeField]
        private UIProgressBar bulletbar1;
        [SerializeField]
        private UIProgressBar bulletbar2;
        [SerializeField]
        private UIProgressBar bulletbar3;

        /// <summary>
        /// idx holds the fleet_pos of the entry last passed to Reload, exposed through Idx.
        /// </summary>
        private int idx;
        private GameObject curShip;
        private Action<GameObject> clickDel;

        public GameObject CurShip
        {
            get { return curShip; }
        }

        public int Idx
        {
            get { return idx; }
        }

        /// <summary>
        /// Clicks pass only while the UIButton is enabled, which Stop and Resume control.
        /// ThrottleFirst then lets one click through and drops further clicks for the next second.
        /// The handler gets this GameObject so it can read CurShip and Idx. Init must have set
        /// clickDel before the first click.
        /// </summary>
        void Awake()
        {
            gameObject.OnClickAsObservable()
                .Where(_ => GetComponent<UIButton>().enabled)
                .ThrottleFirst(TimeSpan.FromSeconds(1.0f))
                .Subscribe(_ =>
                {
                    clickDel(this.gameObject);
                });
        }

        public void Init(Action<GameObject> _del)
        {
            clickDel = _del;
        }

        public void SetCurShip(GameObject _ship)
        {
            if (_ship != null)
            {
                curShip = _ship.transform.gameObject;
            }
            else
            {
                curShip = null;
            }
        }

        /// <summary>
        /// Does nothing unless a ship has been set and shipData is non-null.
        /// </summary>
        public void Reload(JToken shipData)
        {
            if (curShip != null && shipData != null)
            {
                idx = shipData.Value<int>("fleet_pos");

                // 함선 이미지 등
                var rank = Singleton<SqliteDBMgr>.Instance.Execute("" +
                    "SELECT t." + Localization.language + " AS name, " +
                    "i.model_2D_strategy AS shipImg, " +
                    "i.face_battle_2d AS charImg, " +
                    "i.grade " +
                    "FROM ship_info AS i " +
                    "LEFT JOIN MM_text AS t ON i.mentalmodel_name = t.code " +
                    "WHERE i.idx = " + shipData.Value<int>("idx") + "");

                shipIcon.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(rank[0]["shipImg"].ToString());
                charIcon.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture>(rank[0]["charImg"].ToString());
                nameText.text = rank[0]["name"].ToString();

                // The key is "ui_62" joined with idx+1, so fleet_pos 0 reads key ui_621.
                posText.text = Localization.Get("ui_62" + (idx + 1)); // 포지션 인덱스

                lvText.text = shipData.Value<string>("level");
                hpText.text = shipData.Value<string>("hp") + "/" + shipData.Value<string>("maxHp");
                // HP fraction for the bar; hp 30 of maxHp 120 gives 0.25.
                hpbar.barSize = shipData.Value<float>("hp") / shipData.Value<float>("maxHp");
                // is_live 0 marks the ship dead and shows both death icons.
                var deathFlag = shipData.Value<int>("is_live") == 0 ? true : false;
                deathIcon1.SetActive(deathFlag);
                deathIcon2.SetActive(deathFlag);

                // Bullet counts come from the nested currBulletCnt object; each bar shows current
                // over max, so 2 of 4 gives 0.5.
                var skill01MaxCnt = shipData["currBulletCnt"].Value<float>("max_skill01");
                var skill01CurCnt = shipData["currBulletCnt"].Value<float>("cur_skill01");
                var skill02MaxCnt = shipData["currBulletCnt"].Value<float>("max_skill02");
                var skill02CurCnt = shipData["currBulletCnt"].Value<float>("cur_skill02");
                var specialSkillMaxCnt = shipData["currBulletCnt"].Value<float>("max_special_skill");
                var specialSkillCurCnt = shipData["currBulletCnt"].Value<float>("cur_special_skill");

                bulletbar1.value = skill01CurCnt / skill01MaxCnt;
                bulletbar2.value = skill02CurCnt / skill02MaxCnt;
                bulletbar3.value = specialSkillCurCnt / specialSkillMaxCnt;
            }
        }

        public void SetBtnEnable(bool _enable)
        {
            var uibtn = GetComponent<UIButton>();
            uibtn.enabled = _enable;
        }
    }

    /// <summary>
    /// Turn banner that plays legacy Animation clips by name and fades its labels in step with
    /// them.
    /// </summary>
    public class StrategyTurnAni : MonoBehaviour
    {
        public enum Type
        {
            None,
            BattleStart,
            MyTurn,
            EnemyTurnStart,
            EnemyTurnEnd,
        }

        /// <summary>
        /// isPlay gates the per-frame poll; aniEnd is the callback for the current clip and is
        /// replaced on every Play.
        /// </summary>
        private bool isPlay = false;
        private Action aniEnd;
        private Type type;

        public UILabel titleLabel;
        public UILabel textLabel;

        /// <summary>
        /// Clip name to AnimationState, filled in Awake from every state on the Animation. A
        /// repeated name would make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, AnimationState> stateList = new Dictionary<string, AnimationState>();
        /// <summary>
        /// Picks which clip the per-frame poll follows; other names are not polled, so isPlay would
        /// stay true.
        /// </summary>
        public string lastAniName = string.Empty;

        void Awake()
        {
            var ani = GetComponent<Animation>();
            foreach (AnimationState state in ani)
            {
                stateList.Add(state.name, state);
            }

            // Each frame while playing, label alpha follows the clip's normalizedTime: at 0.4 the
            // on clip gives alpha 0.4 and the off clip gives 0.6.
            this.UpdateAsObservable()
                .Where(_ => isPlay == true)
                .Subscribe(_ =>
                {
                    switch (lastAniName)
                    {
                        case "ship_turninfo_on":
                            if (ani.IsPlaying("ship_turninfo_on"))
                            {
                                float aniTime = stateList["ship_turninfo_on"].normalizedTime;
                                titleLabel.alpha = aniTime;
                                textLabel.alpha = aniTime;
                            }
                            else// stop
                            {
                                // Once the clip stops, alpha snaps to its end value, since the
                                // last polled normalizedTime may be below 1.
                                titleLabel.alpha = 1f;
                                textLabel.alpha = 1f;
                                OnFinishAnimationTrigger("ship_turninfo_on");
                            }
                            break;

                        case "ship_turninfo_off":
                            if (ani.IsPlaying("ship_turninfo_off"))
                            {
                                float aniTime = stateList["ship_turninfo_off"].normalizedTime;
                                titleLabel.alpha = 1f - aniTime;
                                textLabel.alpha = 1f - aniTime;
                            }
                            else// stop
                            {
                                titleLabel.alpha = 0f;
                                textLabel.alpha = 0f;
                                OnFinishAnimationTrigger("ship_turninfo_off");
                            }
                            break;
                    }
                });
        }

        public bool IsPlay()
        {
            return isPlay;
        }

        public void SetTitle(string _text)
        {
            titleLabel.text = _text;
        }

        public void SetSubstring(string _text)
        {
            textLabel.text = _text;
        }

        /// <summary>
        /// isPlay and lastAniName are set before the clip starts so the next frame's poll tracks
        /// it. The object is activated because the end of an off clip deactivates it. The callback
        /// fires only from the poll, so storing it after Play is enough.
        /// </summary>
        public void Play(string _aniName, Action _del)
        {
            isPlay = true;

            lastAniName = _aniName;
            gameObject.SetActive(true);

            var ani = GetComponent<Animation>();
            ani.Play(_aniName);

            aniEnd = _del;
        }

        /// <summary>
        /// BattleStart and MyTurn chain on into off, and the inner Play swaps aniEnd to _del, so
        /// _del runs after the off clip. EnemyTurnStart leaves the banner up after on, and
        /// EnemyTurnEnd plays only off. Any other type clears the labels, plays nothing and never
        /// calls _del.
        /// </summary>
        public void Play(Type _type, Action _del)
        {
            switch (_type)
            {
                case Type.BattleStart:
                    titleLabel.text = Localization.Get("ui_510");
                    textLabel.text = Localization.Get("ui_511");
                    Play("ship_turninfo_on", delegate () { Play("ship_turninfo_off", _del); });
                    break;

                case Type.MyTurn:
                    titleLabel.text = Localization.Get("ui_503");
                    textLabel.text = Localization.Get("ui_504");
                    Play("ship_turninfo_on", delegate () { Play("ship_turninfo_off", _del); });
                    break;

                case Type.EnemyTurnStart:
                    titleLabel.text = Localization.Get("ui_593");
                    textLabel.text = Localization.Get("ui_594");
                    Play("ship_turninfo_on", _del);
                    break;

                case Type.EnemyTurnEnd:
                    titleLabel.text = Localization.Get("ui_593");
                    textLabel.text = Localization.Get("ui_594");
                    Play("ship_turninfo_off", _del);
                    break;

                default:
                    titleLabel.text = string.Empty;
                    textLabel.text = string.Empty;
                    break;
            };
        }

        /// <summary>
        /// Called from the poll with the name of the clip that stopped.
        /// </summary>
        void OnFinishAnimationTrigger(string name)
        {
            switch (name)
            {
                case "ship_turninfo_on":// On이 종료되면 On의 딜리게이트 호출
                    OnTurnOnEndAnimation();
                    break;
                case "ship_turninfo_off":// Off가 종료되면 Off의 딜리게이트 호출
                    OnTurnOffEndAnimation();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// End of an on clip keeps the banner visible.
        /// </summary>
        private void OnTurnOnEndAnimation()
        {
            // isPlay is cleared before the callback so a chained Play can set it true again; in
            // the other order the chained clip would never be polled.
            isPlay = false;

            if (aniEnd != null)// TweenPlay 종료 후 딜리게이트호출
            {
                aniEnd();
            }
        }

        private void OnTurnOffEndAnimation()
        {
            // Deactivation also comes before the callback, so a Play started from the callback
            // reactivates the object rather than being hidden by this call.
            isPlay = false;
            this.gameObject.SetActive(false);

            if (aniEnd != null)// TweenPlay 종료 후 딜리게이트호출
            {
                aniEnd();
            }
        }
    }

    /// <summary>
    /// Shows the turn number and whose turn it is.
    /// </summary>
    public class StrategyTurnInfo : MonoBehaviour
    {
        public GameObject turncount;
        public GameObject myBG;
        public GameObject enemyBG;
        public GameObject title;

        /// <summary>
        /// The count text is always set. My and Enemy switch the matching background, count color
        /// and title; any other type hides the whole object.
        /// </summary>
        public void SetTurnCount(int _cnt, ShipType _type)
        {
            var uiLabel = turncount.GetComponent<UILabel>();
            uiLabel.text = _cnt.ToString();
            switch (_type)
            {
                case ShipType.My:
                    myBG.SetActive(true);
                    enemyBG.SetActive(false);
                    uiLabel.color = StrategyColor.myturn;

					var myTitle = title.GetComponent<UILabel>();
					myTitle.text = "My Ship";
                    break;
                case ShipType.Enemy:
                    myBG.SetActive(false);
                    enemyBG.SetActive(true);
                    uiLabel.color = StrategyColor.enemyturn;

					var enemyTitle = title.GetComponent<UILabel>();
					enemyTitle.text = "Enemy Ship";
                    break;
                default:
                    gameObject.SetActive(false);
                    break;
            }
        }
    }
}
