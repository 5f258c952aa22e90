/*
 * A single ship on the strategy map: it keeps its game data as a JObject, tracks which position
 * node it occupies and which it came from, and drives its movement through a state machine. Init
 * wires in a pathfinder, a wave animation and the states. Movement requests free the old node,
 * claim the new one and enter a state; FixedUpdate advances the state unless the ship is stopped.
 * When a state finishes it calls back OnMoveEnd, which chains Rotate into Advance and reports the
 * result to listeners registered with SetDelegate. The data keys used include ship_type, atk_type,
 * cur_act, max_act, pos_idx and ship_info.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Newtonsoft.Json.Linq;
using talnorio.Global.Util;


namespace talnorio.Strategy
{
    public class StrategyShip : MonoBehaviour
    {
        #region 속도 관련
        /// <summary>
        /// Movement tuning. The same instance is handed to every FSM state, so changing speed here
        /// (through the Speed property) takes effect in whatever state is running.
        /// </summary>
        [System.Serializable]
        public class Move
        {
            public float shipVelocity   = 3.0f;
            public float rotSpeed       = 3.0f;

            /// <summary>
            /// Multiplier applied on top of shipVelocity and rotSpeed by the states; the show and
            /// hide callbacks set it to 1 and 3.
            /// </summary>
            [HideInInspector]
            public float speed          = 1f;
            
            public Move(){}
            ~Move(){}

            public float ShipVelocity
            {
                get{ return shipVelocity; }
            }

            public float RotSpeed
            {
                get{ return rotSpeed; }
            }
        };
        #endregion

        #region 변수
        public enum EventType
        {
            None,
            MoveEnd,
            ShowEnd,
            HideEnd,
            BulletStart,
            BulletEnd,
            DecoyEnd,
            Battle,
            ApperAniEnd,
            DisApperAniEnd
        }
        protected GameObject        orgObj;
        protected GameObject        clipper;
        protected GameObject        waveEffect;
        protected GameObject        uiParent;

        /// <summary>
        /// oldPosObj is the node the ship left on its last move; the guard planner reads it to
        /// avoid stepping straight back.
        /// </summary>
        protected GameObject        oldPosObj;
        protected GameObject        curPosObj;

        protected GameObject        atkTarget;
        protected GameObject        atkChaser;

        protected JObject           data;
        protected StrategyPathfinder      pathfinder;
        protected StrategyShipWaveAni     waveAni;
        
        protected Move              moveVal                  = new Move() ;

        protected bool              isStop                  = false;
        protected bool              isFighting              = false;

        /// <summary>
        /// OnClipperStateExit maps entry 0 to the appear event and entry 1 to the disappear event.
        /// </summary>
        protected List<string>      clipperAniNameList       = new List<string>();
        
        // 상태 머신
        protected StrategyShipFSM                         fsm     = new StrategyShipFSM();
        // 딜리게이트 리스트
        protected Dictionary<EventType, Action<GameObject>>      delList = new Dictionary<EventType, Action<GameObject>>();
        /// <summary>
        /// Bullets currently in flight. SetFire only launches while this is empty, so at most one
        /// bullet is in flight at a time.
        /// </summary>
        protected List<GameObject>                        bulletList = new List<GameObject>();
        #endregion

        #region 프로퍼티
        public JObject Data
        {
            get { return data; }
            set { data = value; }
        }

        public float Speed
        {
            get { return moveVal.speed; }
            set { moveVal.speed = value; }
        }

        public GameObject CurPosObj
        {
            get { return curPosObj; }
        }

        public GameObject OldPosObj
        {
            get { return oldPosObj; }
        }

        public GameObject OrgShipObj
        {
            get { return orgObj; }
        }

        public GameObject TargetObj
        {
            get{ return atkTarget; }
            set{ atkTarget = value;}
        }

        public GameObject ChaserObj
        {
            get { return atkChaser; }
            set { atkChaser = value; }
        }

        public bool IsFighting
        {
            get { return isFighting; }
            set { isFighting = value; }
        }

        /// <summary>
        /// Pausing or resuming touches waveEffect, so SetWaveEffct must have run before this setter
        /// is used.
        /// </summary>
        public bool IsStop
        {
            get { return isStop; }
            set
            {
                isStop = value;
                if (isStop)
                {
                    waveEffect.GetComponent<StrategyShipWave>().Stop();
                    foreach (GameObject bullet in bulletList)
                    {
                        bullet.GetComponent<StrategyBullet>().Stop();
                    }
                    StopWave();
                }
                else
                {
                    waveEffect.GetComponent<StrategyShipWave>().Resume();
                    foreach (GameObject bullet in bulletList)
                    {
                        bullet.GetComponent<StrategyBullet>().Resume();
                    }
                    PlayWave();
                }
            }
        }
        #endregion

        #region MonoBehaviour members
        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
        }

        /// <summary>
        /// The state machine only advances while the ship is not stopped, so IsStop freezes
        /// movement mid-state without leaving the state.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if(!isStop)
            {
                fsm.FixedUpdate();
            }
        }
        #endregion

        #region 기본 함수
        /// <summary>
        /// Reads decal_rgb and glow_rgb for the ship's ship_idx as "r;g;b" strings of 0–255 values
        /// and scales each to 0–1. For example, "255;128;0" becomes (1, 0.502, 0).
        /// </summary>
        private void ChangeDecal()
        {
            string query = "SELECT decal_rgb, glow_rgb FROM ship_info WHERE idx= "+Data.Value<int>("ship_idx");
            DataTable result = Singleton<SqliteDBMgr>.Instance.Execute(query);

            string decal = result[0]["decal_rgb"].ToString();
            string[] vals = decal.Split(';');

            Color damage_color = new Color(System.Convert.ToInt32(vals[0])/255.0f, System.Convert.ToInt32(vals[1])/255.0f, System.Convert.ToInt32(vals[2])/255.0f);

            string glow = result[0]["glow_rgb"].ToString();
            vals = glow.Split(';');

            Color glow_color = new Color(System.Convert.ToInt32(vals[0])/255.0f, System.Convert.ToInt32(vals[1])/255.0f, System.Convert.ToInt32(vals[2])/255.0f);

            // Renderer.material gives each renderer its own material instance, so the colours
            // affect only this ship.
            Renderer[] meshList =  this.GetComponentsInChildren<Renderer>();

            foreach(Renderer mesh in meshList)
            {
                Material mat = mesh.material;
                mat.SetColor("_DecalColor",damage_color);
                mat.SetColor("_GlowColor",glow_color);
                mesh.material = mat;
            }
        }
        public virtual void Save()
        {
        }

        public virtual void Init(JObject _data)
        {
            data = _data;
            ChangeDecal();
        }

        /// <summary>
        /// Full setup: places the ship on _posObj, marks that node as occupied by its ship_type,
        /// and builds its components. The first child must be the clipper and the second the
        /// visible model. Calling it again adds another pathfinder and wave component.
        /// </summary>
        public virtual void Init(JObject _data, GameObject _uiParent, GameObject _posObj)
        {
            data        = _data;
            uiParent    = _uiParent;
            
            curPosObj   = _posObj;
            // Old and current node start out the same, so the first guard plan treats the starting
            // node as the previous one.
            oldPosObj   = _posObj;
            
            data["pos_idx"]  = _posObj.GetComponent<StrategyShipPos>().Idx;
            StrategyShipPos curpos = curPosObj.GetComponent<StrategyShipPos>();
            curpos.SetIsUse((ShipType)data.Value<int>("ship_type"), this.gameObject);

            moveVal.shipVelocity    = 3f;
            moveVal.rotSpeed        = 3f;

            clipper     = this.gameObject.transform.GetChild(0).gameObject;
            orgObj      = this.gameObject.transform.GetChild(1).gameObject;

            Renderer[] meshList = this.GetComponentsInChildren<Renderer>();
            foreach(Renderer mesh in meshList)
            {
                mesh.material.SetFloat("_Is_PlaneClipping",0);
            }

            pathfinder          = this.gameObject.AddComponent<StrategyPathfinder>();
            waveAni             = this.gameObject.AddComponent<StrategyShipWaveAni>();
            waveAni.Init(orgObj);

            // Every state gets this ship, the shared Move values and OnMoveEnd as its completion
            // callback.
            fsm.Init(this.gameObject, moveVal, OnMoveEnd);
            clipper.SetActive(false);
            ChangeDecal();
        }

        /// <summary>
        /// Only one handler per event type; a later call replaces the earlier one.
        /// </summary>
        public void SetDelegate(EventType _type, Action<GameObject> _del)
        {
            delList[_type] = _del;
        }

        /// <summary>
        /// Heals each living entry in ship_info by a fraction of its maxHp, capped at maxHp. For
        /// example, hp 50, maxHp 200 and per 0.1 give 70; hp 190 would be capped at 200. A per of
        /// zero or less does nothing.
        /// </summary>
        public void PlusHp(float per)
        {
            if (per <= 0.0f)
                return;

            var vals = data["ship_info"] as JArray;
            for(int i=0; i<vals.Count; i++)
            {
                var ship_info = vals[i];
                if (ship_info.Value<int>("is_live") > 0)
                {
                    int registerHp = ship_info.Value<int>("hp") + (int)((float)ship_info.Value<int>("maxHp") * per);
                    ship_info["hp"] = registerHp > ship_info.Value<int>("maxHp") ? ship_info.Value<int>("maxHp") : registerHp;                                
                }
            }
        }

        /// <summary>
        /// Same rule as PlusHp, applied to mp and maxMp.
        /// </summary>
        public void PlusMp(float per)
        {
            if (per <= 0.0f)
                return;

            var vals = data["ship_info"] as JArray;
            for(int i=0; i<vals.Count; i++)
            {
                var ship_info = vals[i];
                if (ship_info.Value<int>("is_live") > 0)
                {
                    int registerMp = ship_info.Value<int>("mp") + (int)((float)ship_info.Value<int>("maxMp") * per);
                    ship_info["mp"] = registerMp > ship_info.Value<int>("maxMp") ? ship_info.Value<int>("maxMp") : registerMp;                                
                }
            }
        }

        /// <summary>
        /// Only the first call takes effect. It uses orgObj for placement, so it must come after
        /// Init.
        /// </summary>
        public void SetWaveEffct(GameObject _obj)
        {
            if (waveEffect == null)
            {
                waveEffect = _obj;

                waveEffect.SetActive(false);
                waveEffect.transform.parent         = this.transform;
                waveEffect.transform.localRotation  = Quaternion.identity;

                waveEffect.transform.position   = orgObj.transform.position;
            }
        }

        /// <summary>
        /// Snaps the ship onto its current node without animation.
        /// </summary>
        public void RegularPostion()
        {
            transform.position = curPosObj.transform.position;
        }

        public virtual void SetVisible(bool _isVisible)
        {
        }

        public virtual void Show()
        {
            orgObj.SetActive(true);
        }

        public virtual void Hide()
        {
            orgObj.SetActive(false);
        }

        /// <summary>
        /// Highlighting and arrows are skipped while fighting, but the hide methods run regardless.
        /// </summary>
        public virtual void ShowCurNode()
        {
            if (curPosObj != null && !IsFighting)
            {
                curPosObj.GetComponent<StrategyShipPos>().ChangeType(ShipPosType.CurMyPos);
            }
        }

        public virtual void HideCurNode()
        {
            if (curPosObj != null)
            {
                curPosObj.GetComponent<StrategyShipPos>().ChangeType(ShipPosType.Normal);
            }
        }

        public virtual void ShowArrow()
        {
            if (curPosObj != null && !IsFighting)
            {
                curPosObj.GetComponent<StrategyShipPos>().ReloadArrow();
            }
        }

        public virtual void HideArrow()
        {
            if (curPosObj != null)
            {
                curPosObj.GetComponent<StrategyShipPos>().HideArrow();
            }
        }

        public virtual void PlayWave()
        {
            waveAni.enabled = true;
        }

        public virtual void StopWave()
        {
            waveAni.enabled = false;
        }

        /// <summary>
        /// Returns -1 when the ship has not been placed on a node.
        /// </summary>
        public int CurPosIdx()
        {
            if (curPosObj != null)
            {
                StrategyShipPos pos = curPosObj.GetComponent<StrategyShipPos>();
                return pos.Idx;
            }
            return -1;
        }

        /// <summary>
        /// An atk_type of 5 always counts as finished; otherwise the turn is over once cur_act
        /// reaches 0.
        /// </summary>
        public bool IsActionEnd()
        {
            if(Data.Value<int>("atk_type") == 5)
            {
                return true;
            }
            return Data.Value<int>("cur_act") == 0;
        }

        /// <summary>
        /// Spends all remaining action points, then runs the current state's end handling.
        /// </summary>
        public void ActionComplete()
        {
            data["cur_act"] = 0;
            ActionSkip();
        }

        /// <summary>
        /// Feeds the current state to OnMoveEnd as if it had just finished. This triggers its
        /// follow-up transition and delegate; with no current state nothing happens.
        /// </summary>
        public void ActionSkip()
        {
            OnMoveEnd(fsm.CurState());
        }

        /// <summary>
        /// Refills the action points for a new turn.
        /// </summary>
        public void NextTurn()
        {
            data["cur_act"] = data["max_act"];
        }

        /// <summary>
        /// Allows only a target whose index is higher than the current node's and which the current
        /// node's links report as usable for this ship type.
        /// </summary>
        public bool IsMoveAble(int _idx)
        {
            if (curPosObj != null)
            {
                var pos = curPosObj.GetComponent<StrategyShipPos>();
                if (pos.Idx < _idx && pos.PosLink.IsUseAble(_idx, (ShipType)Data.Value<int>("ship_type")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shrinks the ship to zero scale so the ShowDecoy state can grow it back to full size;
        /// DecoyEnd fires when it is done.
        /// </summary>
        public virtual bool SetShowDecoy()
        {
            if(!isStop)
            {
                transform.localScale = Vector3.zero;
                ChangeMoveState(ShipMoveType.ShowDecoy, curPosObj);

                return true;
            }
            return false;
        }

        public virtual bool SetRotate(GameObject _posObj)
        {
            if(!isStop)
            {
                ChangeMoveState(ShipMoveType.OnlyRotate, _posObj);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves the ship to an arbitrary node: it frees the old node, claims the new one and
        /// starts a Rotate, which OnMoveEnd chains into Advance and then MoveEnd. Returns false
        /// without changes while stopped.
        /// </summary>
        public virtual bool SetMovePositon(GameObject _posObj)
        {
            if(!isStop)
            {
                // [021217] water crossing sound added
                MessageBroker.Default.Publish (new EffectSoundManager.MsgEffectSound () { audioClip = Singleton<ResMgr>.Instance.Copy<AudioClip>("Sound/Effect/WaterCrossingSoundStrategy") });

                data["pos_idx"] = _posObj.GetComponent<StrategyShipPos>().Idx;
                StrategyShipPos curpos = curPosObj.GetComponent<StrategyShipPos>();

                curpos.SetIsUse(ShipType.None, null);
                curpos.HideBuffInfo();
                curpos = _posObj.GetComponent<StrategyShipPos>();
                // Entering a node that is already occupied marks it as a battle field before this
                // ship claims it.
                if (curpos.IsUse != ShipType.None)
                {
                    curpos.IsBattleField = true;
                    curpos.HideBuffInfo();
                }
                curpos.SetIsUse((ShipType)data.Value<int>("ship_type"), this.gameObject);

                // Old and current nodes are swapped before entering Rotate, because Rotate and
                // Advance aim at curPosObj.
                oldPosObj = curPosObj;
                curPosObj = _posObj;
                data["pos_idx"] = curpos.Idx;
                                
                ChangeMoveState(ShipMoveType.Rotate, curPosObj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Spends one action point and steps to the next node of the planned path, taken from the
        /// current node's links.
        /// </summary>
        public virtual bool SetMoveAuto()
        {
            if(!isStop)
            {
                int tmpActPoint = Data.Value<int>("cur_act") - 1;
                data["cur_act"] = tmpActPoint;
                StrategyShipPos curpos = curPosObj.GetComponent<StrategyShipPos>();
                curpos.SetIsUse(ShipType.None, null);
                curpos.HideArrow();

                // The index is the number of points spent this turn. For example, with max_act 3
                // and cur_act going from 3 to 2 it is 1, the first step after the starting node.
                int idx = pathfinder.GetPathIdx(Data.Value<int>("max_act") - Data.Value<int>("cur_act"));
                oldPosObj = curPosObj;
                curPosObj = curpos.PosLink.Search(idx).PosObj;

                curpos = curPosObj.GetComponent<StrategyShipPos>();
                if (curpos.IsUse != ShipType.None)
                {
                    curpos.IsBattleField = true;
                }
                curpos.SetIsUse((ShipType)Data.Value<int>("ship_type"), this.gameObject);
                data["pos_idx"] = curpos.Idx;
                
                ChangeMoveState(ShipMoveType.Rotate, curPosObj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ignored while stopped or while a bullet is already flying; the bullet is reparented next
        /// to the ship and reports back through OnEndBulletMove.
        /// </summary>
        public virtual void SetFire(GameObject _target, GameObject _bullet)
        {
            if(!isStop)
            {
                if(bulletList.Count == 0)
                {
                    _bullet.transform.parent = this.transform.parent;
                    _bullet.transform.position = this.transform.position;
                    _bullet.GetComponent<StrategyBullet>().Fire(_target, OnEndBulletMove);
                    bulletList.Add(_bullet);
                }
            }
        }

        public int CreatePath(GameObject _target)
        {
            return pathfinder.CreatePath(_target);
        }

        /// <summary>
        /// Does nothing if the state type is unchanged, so a running state is not restarted. The
        /// wave effect is shown only for turning or advancing, and only while the model is visible.
        /// </summary>
        protected void ChangeMoveState(ShipMoveType _type, GameObject _targetPos=null)
        {
            if(fsm.CurStateType() != _type)
            {
                fsm.OnEnter(_type, _targetPos);

                if(orgObj.activeSelf)
                {
                    switch(_type)
                    {
                        case ShipMoveType.OnlyRotate:
                        case ShipMoveType.Rotate:
                        case ShipMoveType.Advance:
                            waveEffect.SetActive(true);
                            break;

                        default:
                            waveEffect.SetActive(false);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Chains states and notifies listeners. The BulletStart, MoveEnd and DecoyEnd handlers are
        /// looked up without a key check, so they must be registered with SetDelegate before those
        /// states can end.
        /// </summary>
        protected virtual void OnMoveEnd(StrategyShipState _state)
        {
            if(_state != null)
            {
                switch(_state.Type)
                {
                    case ShipMoveType.OnlyRotate:
                        ChangeMoveState(ShipMoveType.None);
                        delList[EventType.BulletStart](this.gameObject);
                        break;

                    case ShipMoveType.Rotate:
                        ChangeMoveState(ShipMoveType.Advance, curPosObj);
                        break;

                    case ShipMoveType.Advance:
                        ChangeMoveState(ShipMoveType.None);
                        delList[EventType.MoveEnd](this.gameObject);
                        break;

                    case ShipMoveType.ShowDecoy:
                        ChangeMoveState(ShipMoveType.None);
                        delList[EventType.DecoyEnd](this.gameObject);
                        break;

                    default:
                        ChangeMoveState(ShipMoveType.None);
                        break;
                }
            }
        }

        protected void OnEndShow()
        {
            Speed = 1f;
        }
        
        protected void OnEndHide()
        {
            Speed = 3f;
            orgObj.SetActive(false);
        }

        /// <summary>
        /// Removes the finished bullet from the in-flight list, which lets SetFire accept the next
        /// one.
        /// </summary>
        protected void OnEndBulletMove(GameObject _obj)
        {
            bulletList.Remove(_obj);
            Destroy(_obj);
            delList[EventType.BulletEnd](this.gameObject);
        }

        /// <summary>
        /// Unlike OnMoveEnd, these two handlers are optional.
        /// </summary>
        protected void OnClipperStateExit(string stateName)
        {
            switch(clipperAniNameList.IndexOf(stateName))
            {
                case 0:
                    if(delList.ContainsKey(EventType.ApperAniEnd)){
                        delList[EventType.ApperAniEnd](this.gameObject);
                    }
                    break;
                case 1:
                    if(delList.ContainsKey(EventType.DisApperAniEnd)){
                        delList[EventType.DisApperAniEnd](this.gameObject);
                    }
                    break;
                default:
                    break;
            }
        }

        private void DrawForward()
        {
            Vector3 p =  this.transform.position + this.transform.forward * 2.0f;
        }
        #endregion
    }
}
