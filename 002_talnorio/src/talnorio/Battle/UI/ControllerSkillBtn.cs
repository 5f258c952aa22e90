/*
 * Drives one skill button for the own-fleet ship at a serialized fleet position and a skill column
 * (sct). Start waits until that ship appears in ControllerShip.table. It then subscribes to
 * MessageBroker messages for refresh, toggle, bullet write-back and remote clicks, and to the
 * button's own click, and ends with a Refresh. Using a skill fires it on the ship, takes one
 * bullet from that column, redraws the bullet gauge and publishes global cooldown messages to live
 * BLUE ships. The ship is resolved from the my_ship JSON in StrToTacData by fleet_pos and is_live.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using talnorio.Battle.Skill;
using talnorio.Global;
using talnorio.Mainlobby;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Battle.UI
{
    [RequireComponent(typeof(UIButton))]
    public class ControllerSkillBtn:MonoBehaviour
    {
        /// <summary>버튼에 필수로 달려있어야됨</summary>
        protected UIButton uiBtn;

        /// <summary>스킬 버튼의 부모에 달린 ControllerShip</summary>
        protected ControllerShip _parentShip = null;

        /// <summary>
        /// The "label_cooltime" child. Refresh shows it only when the ship_info row has a nonzero
        /// skill idx for this column.
        /// </summary>
        protected GameObject goCooltime;

        /// <summary>스킬 버튼의 종류</summary>
        public ControllerShip.SkillColType sct;

        /// <summary>
        /// Fleet slot of this button. It is matched against fleet_pos in the my_ship data and
        /// against the position field of incoming messages.
        /// </summary>
        [SerializeField]
        protected BattleData.Position position = BattleData.Position.NONE;

        /// <summary>
        /// Taken in Start. The MsgClick path fires only while IsCharged is true.
        /// </summary>
        ViewCooltimer vct;

        UIProgressBar uiProgress_bullet;
        Transform sprStop;

        /// <summary>
        /// FindIgnoreActive finds these children even when they are inactive. RefreshBullet uses
        /// both of them.
        /// </summary>
        void Awake()
        {
            this.sprStop = this.transform.FindIgnoreActive("SpriteStop");
            this.uiProgress_bullet = this.transform
                .FindIgnoreActivePath("bullet_gage/Progress_bullet")
                .GetComponent<UIProgressBar>();
        }
        /// <summary>
        /// Leaves at once when no live my_ship entry exists for this position. Otherwise it polls
        /// every 0.1 seconds until the ship's uid is in ControllerShip.table, so every subscription
        /// below is made only after the ship exists.
        /// </summary>
        IEnumerator Start()
        {
            if(string.IsNullOrEmpty(UID))
                yield break;
            var wait = new WaitForSeconds(0.1f);
            while(!ControllerShip.table.ContainsKey(UID))
                yield return wait;

            /// <summary>
            /// 총알수 재 로드
            /// </summary>
            MessageBroker.Default.Receive<MsgOverwriteLocalData>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Writes this column's current bullet count back into the ship info JSON.
                    OverWriteToLocalData();
				})
                .AddTo(this);


            
            /// <summary>
            /// 스킬 버튼 새로고침
            /// </summary>
            MessageBroker.Default.Receive<MsgRefresh>()
                .TakeUntilDestroy(this)
                .Where(_x => position == _x.position)
                .Subscribe(_x =>
                {
                    // Only buttons whose position equals the message position are refreshed.
                    Refresh();
				})
                .AddTo(this);
                
            /// <summary>
            /// 스킬 버튼 토글
            /// </summary>
            MessageBroker.Default.Receive<MsgToggle>()
                .TakeUntilDestroy(this)
                .Where(_x => (position == _x.position || _x.position == BattleData.Position.NONE) && (_x.sct == ControllerShip.SkillColType.ALL || _x.sct == sct))
                 .Subscribe(_x =>
                {
                    uiBtn.isEnabled = _x.isToggle;
				})
                .AddTo(this);
            ///<summary>
            ///배틀이 끝나면 스킬 버튼들 비활성화 
            /// </summary>
            gameObject.ObserveEveryValueChanged(_x=> ParentShip.eState)
                .Where(_x=> _x == ControllerShip.eSTATE.DEATH)
                .Subscribe(_x =>
                {
                    DisableBtn();
				});
                
            vct = GetComponent<ViewCooltimer>();
            
            /// <summary>
            /// 딜게이지 처럼 특정 키를 눌렀을 때 sendMessage동작이 필요할 때
            /// </summary>
            MessageBroker.Default.Receive<MsgClick>()
                .TakeUntilDestroy(this)
                .Where(_x =>scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE )
                .Where(_x =>ParentShip != null && _x.position == this.Position && scene_battle.Instance.SpecialSkillCasterShip == null && this.sct == _x.sct)
                .Subscribe(_xx=>{
                    if(ParentShip.GetCurrBulletCount(this.sct) == 0)
                        return;
                    if(!vct.IsCharged)
                        return;
                    ParentShip.OnClickSkill(ParentShip.GetSkillType(this.sct));
                    SendToGlobalCoolTimeExcludeMe();
                    ParentShip.SetCurrBulletCount(sct, ParentShip.GetCurrBulletCount(sct) - 1);
                    RefreshBullet();
                    SendMsgBattleDialog();
                }).AddTo(this);
            goCooltime = this.transform.Find("label_cooltime").gameObject;
            goCooltime.SetActive(false);
            uiBtn = GetComponent<UIButton>();

            (uiBtn.OnClickAsObservable())
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Where(_x => scene_battle.Instance.STATUS == scene_battle.Status.PLAYBATTLE )
                .Where(_x => scene_battle.Instance.SpecialSkillCasterShip == null && ParentShip.GetCurrBulletCount(this.sct)>0)
                .Subscribe(_x=>{
                    // In MANUAL launcher mode, pressing skill01 or skill02 on an own-team ship
                    // that the camera is not following moves the camera focus to that ship.
                    if(ControllerToggleAutoMode.Instance.CurrLauncherMode == ControllerToggleAutoMode.LauncherMode.MANUAL)
                        if(ParentShip.myTeam == scene_battle.MyTeam && CameraSmoothFollow.Instance.CurrFocusShipUID != ParentShip.UID)
                            if(sct == ControllerShip.SkillColType.skill01_idx || sct == ControllerShip.SkillColType.skill02_idx)
                                CameraSmoothFollow.Instance.ChangeFocusShip(ParentShip);
					// On a direct click only the special skill raises the battle dialog. The
					// random skill-voice roll in SendMsgBattleDialog is reached only through
					// MsgClick.
					if(sct == ControllerShip.SkillColType.special_skill_idx)
                        SendMsgBattleDialog();

                    SkillBase.SkillType type = ParentShip.GetSkillType(this.sct);
                    ParentShip.OnClickSkill(type);
                    ParentShip.SetCurrBulletCount(sct, ParentShip.GetCurrBulletCount(sct) - 1);
                    RefreshBullet();
                    SendToGlobalCoolTimeExcludeMe();
                    ///<summary>
                    ///돌발 V2 다이얼로그
                    /// </summary>
                    MessageBroker.Default.Publish(new talnorio.Global.ControllerDialog.MsgResume{btnFullPath = this.gameObject.GetHierarchy("/")});
                }).AddTo(this);
            
            // Waits one yield before the first Refresh, after all subscriptions exist.
            yield return new WaitForSeconds(0);
            Refresh();
        }

        /// <summary>
        /// The special skill always publishes a SPECIAL_SKILL dialog. Other columns roll the
        /// integer Random.Range(1,100), which gives 1 to 99, and publish SKILL_BUTTON when the rate
        /// is at least the roll. For example, a rate of 30 succeeds on rolls 1 to 30, so 30 times
        /// in 99. A rate of 99 or more always succeeds, and 0 never does.
        /// </summary>
        void SendMsgBattleDialog()
        {
            if(sct == ControllerShip.SkillColType.special_skill_idx)
            {
                MessageBroker.Default.Publish(new ControllerMentalmodelInfo.MsgBattleDialog{eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.SPECIAL_SKILL,shipIdx = ParentShip.idx});
                return;
            }
            var rand = UnityEngine.Random.Range(1,100);
            // The rate is read from common_info on first use and cached per button; -1 means not
            // loaded yet.
            if(cache_voice_battle_skill_rate == -1)
            {   
                cache_voice_battle_skill_rate = SelectQR.QRFirst_int("value","common_info","title='voice_battle_skill_rate'");
            }
            
            if(cache_voice_battle_skill_rate >= rand)
                MessageBroker.Default.Publish(new ControllerMentalmodelInfo.MsgBattleDialog{eventType = ControllerMentalmodelInfo.MsgBattleDialog.EVENTTYPE.SKILL_BUTTON,shipIdx = ParentShip.idx});
        }
        int cache_voice_battle_skill_rate = -1;
        /// <summary>
        /// 총알 수를 딜게이지 버튼을 눌렀을 때 다른 스킬 버튼에 적용시키기 위하여...
        /// </summary>
        void OverWriteToLocalData()
        {
            
            // Copies the current bullet count of this column into the ship info JSON, under
            // currBulletCnt. skill01 maps to cur_skill01, skill02 to cur_skill02 and special to
            // cur_special_skill.
            JToken dataCurrBullet = ParentShip.GetShipInfo()["currBulletCnt"];
            string key = string.Empty;
            switch(sct)
            {
                case ControllerShip.SkillColType.skill01_idx:
                    key = "cur_skill01";
                    break;
                case ControllerShip.SkillColType.skill02_idx:
                    key = "cur_skill02";
                    break;
                case ControllerShip.SkillColType.special_skill_idx:
                    key = "cur_special_skill";
                    break;
            }
            dataCurrBullet[key] = currBullet;
            ParentShip.GetShipInfo()["currBulletCnt"] = dataCurrBullet;
        }

        /// <summary>
        /// 스킬 버튼을 누르면 잠시 다른 아군들의 스킬 btn 재사용 대기시간을 잡는다.
        /// </summary>
        void SendToGlobalCoolTimeExcludeMe()
        {
            // Only live BLUE ships receive cooldown messages. For this button's own ship, skill01
            // puts a global cooldown on skill02 and skill02 puts one on skill01, while a special
            // press sends nothing to itself. Every other live BLUE ship gets a cooldown on its
            // special skill when the special is pressed, and on both skill01 and skill02
            // otherwise.
            var team = ControllerShip.table.Where(_x=> _x.Value.myTeam == scene_battle.Team.BLUE && _x.Value.eState == ControllerShip.eSTATE.LIVE).Select(_x=>_x.Value);
            foreach(ControllerShip _x in team)
                {
                    SkillBase.SkillType sendType;
                    //자신 제외 보낸다.
                    if(_x.UID == UID)
                    {
                        //자신 스킬1을 누르면 스킬2에 쿨타임을 준다.
                        if(sct == ControllerShip.SkillColType.skill01_idx)
                        {
                            sendType = _x.GetSkillType(ControllerShip.SkillColType.skill02_idx);
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay{
                                ToShipUID = _x.UID, 
                                SkillType = sendType,
                                isGlobalCooltime = true,
                            }) ;
                        }
                        //자신 스킬2을 누르면 스킬1에 쿨타임을 준다.
                        else if(sct == ControllerShip.SkillColType.skill02_idx)
                        {
                            sendType = _x.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay{
                                ToShipUID = _x.UID, 
                                SkillType = sendType,
                                isGlobalCooltime = true,
                            }) ;
                        }
                    }
                    //자신 외에는 스킬1 쿨타임과 스킬 2에 쿨타임을 리셋시킨다.
                    else 
                    {
                        //어빌리티 쿨타임은 초기화하지 않는다.
                        if(sct == ControllerShip.SkillColType.special_skill_idx)
                        {
                            sendType = _x.GetSkillType(ControllerShip.SkillColType.special_skill_idx);
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay{
                                ToShipUID = _x.UID, 
                                SkillType = sendType,
                                isGlobalCooltime = true,
                            }) ;
                        }
                        else 
                        {
                            sendType = _x.GetSkillType(ControllerShip.SkillColType.skill01_idx);
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay{
                                ToShipUID = _x.UID, 
                                SkillType = sendType,
                                isGlobalCooltime = true,
                            }) ;
                            sendType = _x.GetSkillType(ControllerShip.SkillColType.skill02_idx);
                            MessageBroker.Default.Publish(new ControllerCooltimer.MsgPlay{
                                ToShipUID = _x.UID, 
                                SkillType = sendType,
                                isGlobalCooltime = true,
                            }) ;
                        }
                    }
                    
                }
        }
        /// <summary>
        /// Carries no data. Each publish makes every subscribed button write its bullet count into
        /// the ship info.
        /// </summary>
        public class MsgOverwriteLocalData
        {
            
        }
        /// <summary>스킬 버튼을 클릭했을 때 MS버튼 같이 svn send message필요할 때</summary>
        public class MsgClick
        {
            /// <summary>
            /// Both fields must equal this button's Position and sct for the click to be accepted.
            /// </summary>
            public BattleData.Position position;
            public ControllerShip.SkillColType sct;
        }
        /// <summary>스킬 버튼 새로고침</summary>
        public class MsgRefresh
        {
            public BattleData.Position position;
        }
        /// <summary>스킬 버튼 토글</summary>
        public class MsgToggle
        {
            public BattleData.Position position;
            public bool isToggle;
            /// <summary>
            /// Defaults to ALL, so a toggle that sets no column reaches every column at the matched
            /// positions.
            /// </summary>
            public ControllerShip.SkillColType sct = ControllerShip.SkillColType.ALL;
        }
        /// <summary>
        /// Read again from StrToTacData on every access. Returns empty when shipData, my_ship or a
        /// live entry at this fleet_pos is missing; the first matching entry wins.
        /// </summary>
        string UID
        {
            get
            {
                
                if(Singleton<StrToTacData>.Instance.shipData == null)
                    return string.Empty;
                JToken vmyship = Singleton<StrToTacData>.Instance.shipData["my_ship"];
                if(vmyship == null)
                    return string.Empty;
                JToken data = vmyship.FirstOrDefault<JToken>(_x => _x.Value<int>("is_live") == 1 && _x.Value<int>("fleet_pos") == (int)this.Position);
                if(data == null)
                    return string.Empty;
                string uid = data.Value<string>("uid");
                return uid;
            }
        }
        #region getter
        public ControllerShip ParentShip
        {
            get
            {
                // Only a found ship is cached. A null result is not stored, so later reads try
                // again. Once cached, the ship stays even if its is_live value changes later.
                if(_parentShip == null)
                {
                    if(Singleton<StrToTacData>.Instance.shipData == null)
                        return null;
                    if(Singleton<StrToTacData>.Instance.shipData["my_ship"] == null)
                        return null;
                    /// <summary>
                    /// string의 shipInfo로 부터 uid값 가져옴
                    /// Instance Key 사용
                    /// </summary>
                    JToken jtoken = Singleton<StrToTacData>.Instance.shipData["my_ship"].FirstOrDefault<JToken>
                        (data=> data.Value<int>("is_live") == 1 && data.Value<int>("fleet_pos") == (int)this.Position);
                    if(jtoken == null)
                        return null;
                    string uid = jtoken.Value<string>("uid");
                    if(!ControllerShip.table.ContainsKey(uid))
                        return null;
                    _parentShip =  ControllerShip.table[uid];
                }
                return _parentShip;
            }
        }
        public BattleData.Position Position
        {
            get{return position;}
        }
        #endregion
        #region private
        
        void EnableBtn()
        {
            uiBtn.isEnabled = true;
        }
        /// <summary>
        /// Besides disabling the button, this resets its sprite to the empty ship frame.
        /// </summary>
        void DisableBtn()
        {
            uiBtn.isEnabled = false;
            uiBtn.normalSprite = "Icon_Tactics_ShipFrame";
        }
        
        /// <summary>
        /// Both getters read through ParentShip, so they need it to be resolved.
        /// </summary>
        public int currBullet
        {
            get{return ParentShip.GetCurrBulletCount(sct);}
        }
        public int maxBullet
        {
            get{return ParentShip.GetMaxBulletCount(sct);}
        }
        /// <summary>
        /// Starts by disabling the button and showing the frame sprite, so a null ParentShip leaves
        /// it that way. sct.ToString() is used as the ship_info column name. A nonzero skill idx
        /// enables the button and sets its icon from mentalmodel_skill. RefreshBullet runs in both
        /// cases and then sets isEnabled from the bullet count, so it decides the final enabled
        /// state.
        /// </summary>
        void Refresh()
        {
            uiBtn.isEnabled = false;
            uiBtn.normalSprite = "Icon_Tactics_ShipFrame";
            if(ParentShip == null)
                return;
            string skillInfo = ParentShip.idx;
            if(!string.IsNullOrEmpty(skillInfo))
            {
                int idx = SelectQR.QRFirst_int(sct.ToString(), "ship_info",
                                string.Format(" idx ='{0}'", skillInfo));
                if(idx != 0)
                {
                     goCooltime.SetActive(true);
                    uiBtn.isEnabled = true;
                    uiBtn.normalSprite = SelectQR.QRFirst_string("icon", "mentalmodel_skill", 
                        string.Format(" idx ={0}", idx));
                }
                else 
                {
                    goCooltime.SetActive(false);
                }
               
                RefreshBullet();
                    
            }
        }
        /// <summary>
        /// The gauge shows current bullets divided by max bullets, and 0 when max is 0; for
        /// example, 2 of 5 gives 0.4. With no bullets left the button is disabled and SpriteStop is
        /// shown at full alpha; otherwise SpriteStop is hidden and the button is enabled.
        /// </summary>
        void RefreshBullet()
        {
            var bulletCountPer = 0f;
            if(ParentShip.GetMaxBulletCount(sct) != 0)
                bulletCountPer = (float)currBullet / (float)maxBullet;
            if(uiProgress_bullet != null)
                uiProgress_bullet.value = bulletCountPer;
            /// <summary>총알 0개일 때 비활성화</summary>
            if(ParentShip.GetCurrBulletCount(sct) == 0)
            {
                uiBtn.isEnabled = false;
                sprStop.gameObject.SetActive(true);
                sprStop.GetComponent<UISprite>().alpha = 1;
            }
            else 
            {
                sprStop.gameObject.SetActive(false);
                uiBtn.isEnabled = true;
                
            }
        }
        void OnDestroy()
        {
        }
        #endregion
    }
    
}
