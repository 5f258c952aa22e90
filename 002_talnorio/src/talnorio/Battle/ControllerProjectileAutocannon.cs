/*
 * Flies an autocannon round in a straight line from the muzzle to the target ship's aim point.
 * Position comes from linear interpolation, and the facing comes from a two-point MotionPath.
 * Flight stops early if either ship leaves the LIVE state, and the round is then placed on the end
 * point. Any hit explodes the round and returns it to NodeAutocannon's pool. Awake creates three
 * static effect pools if they are missing, and they are shared by all rounds. OnDestroy of any
 * round disposes and clears them.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using talnorio.Battle.Pool;
using talnorio.Util;
using System;

namespace talnorio.Battle
{
    /// <summary>
    /// 오토캐논의 탄 컨트롤러
    /// </summary>
    public class ControllerProjectileAutocannon : ControllerProjectileBase
    {
        #region 멤버변수(Static Members Declare)
        static talnorio.Battle.Pool.PoolFX poolShootFX = null;
        static talnorio.Battle.Pool.PoolFX poolMissFireFX = null;
        static talnorio.Battle.Pool.PoolFX poolBombFX = null;

        #endregion

        #region 멤버변수(Structure Members Declare)
        private NodeAutocannon turret;
        private Transform view;
        private Rigidbody rbody;
        private MotionPath mp;
        #endregion
        
        #region 메시지 함수
        protected override void Awake()
        {
            base.Awake();

            // Uses the object's existing MotionPath or adds one, which is needed for facing during
            // flight.
            this.mp = this.gameObject.GetComponent<MotionPath>();

            if (this.mp == null)
                this.mp = this.gameObject.AddComponent<MotionPath>();

            this.rbody = this.GetComponent<Rigidbody>();

            // Pools are created only once and reused by later rounds.
            if (poolShootFX == null)
                poolShootFX = new PoolFX("shoot_autocannon", scene_battle.Instance.node_fx, this.prefab_ShootFX.GetComponent<ParticleAutoDestroy>());

            if (poolMissFireFX == null)
                poolMissFireFX = new PoolFX("missfire_autocannon", scene_battle.Instance.node_fx, this.prefab_MissfireFX.GetComponent<ParticleAutoDestroy>());

            if (poolBombFX == null)
                poolBombFX = new PoolFX("bomb_autocannon", scene_battle.Instance.node_fx, this.prefab_bombFX.GetComponent<ParticleAutoDestroy>());
        }
        
        void Start()
        {
            

        }

        #region IEnumerator를 이용하는 방식
        protected override IEnumerator MoveProjectile()
        {
            this.turret = (NodeAutocannon)this.turretInfo;
            this.view = this.transform.Find("View");

            Vector3[] path = new Vector3[2];

            ControllerShip targetShip = parentShip.TargetShip;

            if (targetShip != null)
            {
                Transform targetTr = targetShip.GetTargetTrans();
                // The random offset spreads impacts around the target's aim point.
                Vector3 randPos = targetShip.GetTargetTransOffset();
                this.accumTime = 0.0f;

                path[0] = this.transform.position;
                path[1] = targetTr.position + randPos;

                float distance = Vector3.Distance(path[0], path[1]);

                mp.controlPoints = path;
                mp.Rebuild();
                Vector3 dir = path[1] - path[0];
                dir.Normalize();

                // Normalizing by distance makes accumTime run 0..1 in distance/SPEED seconds; 800
                // units at SPEED 400 takes 2 s.
                float speed = this.turret.SPEED * (1.0f / distance);

                // Flight stops once the parameter passes 1 or when either ship is no longer LIVE.
                while (this.accumTime <= 1.0f
                    && this.parentShip != null
                    && this.parentShip.eState == ControllerShip.eSTATE.LIVE
                    && targetShip != null
                    && targetShip.eState == ControllerShip.eSTATE.LIVE)
                {
                    rbody.MovePosition(Vector3.Lerp(path[0], path[1], accumTime));

                    // Facing follows the MotionPath normal at the same parameter as the position.
                    rbody.MoveRotation(Quaternion.LookRotation(mp.NormalOnNormalizedPath(accumTime), Vector3.up));

                    this.accumTime += speed * Time.deltaTime;
                    yield return new WaitForFixedUpdate();
                }

                
                // The round is put on the end point whether the flight finished or was cut short.
                transform.position = path[1];
            }

            yield return null;
        }
        #endregion

        #endregion

        #region 멤버함수(Overrided Methods)

        

        protected override void MakeBombFX()
        {
            var newObj = poolBombFX.Rent();
            newObj.transform.position = this.transform.position;
            newObj.transform.rotation = Quaternion.identity;
            newObj.Play(_x => {
                // The null-conditional handles a pool disposed and cleared by OnDestroy before the
                // effect finished.
                poolBombFX?.Return(_x);
            });
        }

        protected override void MakeShootFX()
        {
            this.PlayFXFlyAudio();
            var newObj = poolShootFX.Rent();
            newObj.transform.position = this.transform.position;
            newObj.transform.rotation = Quaternion.identity;
            newObj.Play(_x => {
                poolShootFX?.Return(_x);
            });
        }

        protected override void MakeMissFireFX()
        {
            var newObj = poolMissFireFX.Rent();
            newObj.transform.position = this.transform.position;
            newObj.transform.rotation = Quaternion.identity;
            newObj.Play(_x => {
                poolMissFireFX?.Return(_x);
            });
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Returns this round to the shared NodeAutocannon pool.
            NodeAutocannon.poolAutoCannon.Return(this);
        }

        protected override void OnMissfired()
        {
            this.MakeMissFireFX();
            OnDispose();
            PlayFXAudio();
        }

        /// <summary>
        /// Every collider counts as a hit, whatever its tag: the round explodes and is returned to
        /// the pool.
        /// </summary>
        protected override bool OnHit(HitInfo hitInfo) {
            this.MakeBombFX();
            OnDispose();
            PlayFXAudio();
            return true;
        }
        #endregion

        #region 오버라이딩(Overrided Methods)

        /// <summary>
        /// Disposes the shared static pools. Another round's Awake rebuilds them when they are
        /// null.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (poolMissFireFX != null)
            {
                poolMissFireFX.Dispose();
                poolMissFireFX = null;
            }
            if (poolBombFX != null)
            {
                poolBombFX.Dispose();
                poolBombFX = null;
            }

            if (poolShootFX != null)
            {
                poolShootFX.Dispose();
                poolShootFX = null;
            }
        }
        #endregion

    }
}
