/*
 * Flies missiles and torpedoes along a cubic Bezier curve from the launcher to the parent ship's
 * current target. MoveProjectile builds four control points and steps along the curve once per
 * fixed update. While the shot is not a miss fire, the end point keeps following the target. OnHit
 * chooses the outcome from the collider tag and skill type, then returns the projectile to
 * NodeMissile's pool. Shoot, bomb and miss-fire effects come from static PoolFX pools, one set per
 * skill type and shared by all instances. InitPool creates those pools lazily, and OnDestroy
 * disposes them.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using talnorio.Battle.Pool;
using talnorio.Util;
using System;
using talnorio.Battle.Skill;
using talnorio.databox;
using talnorio.Mainlobby;

namespace talnorio.Battle{
    public class ControllerProjectile : ControllerProjectileBase
    {
        #region Static Members Declare

        // shoot
        static talnorio.Battle.Pool.PoolFX poolShootFXMissile = null;

        // missfire
        static talnorio.Battle.Pool.PoolFX poolMissFireFXMissile = null;
        /// <summary>
        /// Static pools are created by the first instance of each type and reused by every later
        /// one.
        /// </summary>
        static talnorio.Battle.Pool.PoolFX poolBombFXMissile = null;
        
        static talnorio.Battle.Pool.PoolFX poolShootFXTorpedo = null;
        static talnorio.Battle.Pool.PoolFX poolMissFireFXTorpedo = null;

	    	    
        static talnorio.Battle.Pool.PoolFX poolBombFXTorpedo = null;
        #endregion

        #region Structure Members Declare
        private Rigidbody rbody;
        private Transform cacheTrSmoke;
        private ParticleSystem psSmoke;

        //첫번째 지점까지 이동 거리
        float distanceFirstPoint = 300f;
        #endregion

        #region Debugging Codes

        private void OnDrawGizmosSelected()
        {
            if (this.parentShip == null)
                return;

            if (this.parentShip.TargetShip == null)
                return;
        }
        void changeFireColor ()
        {                      
            // Tints every particle system tagged applyglowcolor under View with the parent ship's
            // glow color. ParticleSystem.MainModule writes through to its system even when held as
            // a local copy.
            foreach (Transform glowTr in this.transform.Find("View").FindChildrenByTag("applyglowcolor"))
            {
                ParticleSystem ps = glowTr.GetComponent<ParticleSystem>();
                if( ps != null )
                {
                    ParticleSystem.MainModule tmp_ps = ps.main;
                    if (turretInfo != null && turretInfo.ParentShip != null)
                            tmp_ps.startColor = turretInfo.ParentShip.glowColor;
                }
            }
        }

        #endregion

        #region Overrided Methods

        protected override IEnumerator MoveProjectile()
        {
            changeFireColor();
            this.FXPlay();

            //Bezier Interpolation
            Vector3[] path = new Vector3[4];

            ControllerShip target = null;
            Vector3 randPos = Vector3.zero;

            // With no parent ship or target, no path is built and the coroutine ends without
            // moving.
            if (this.parentShip != null && this.parentShip.TargetShip != null)
                target = this.parentShip.TargetShip;

            // These read the target only when one was found above.
            Transform targetTr = target != null ? target.GetTargetTrans() : null;
            randPos = target != null ? target.GetTargetTransOffset() : Vector3.zero;

            if (target != null)
            {
                path[0] = this.transform.position;

                // 미사일일 때
                if (this.SkillType == talnorio.Battle.Skill.SkillBase.SkillType.MISSILE)
                {
                    // 첫번째 타겟 지점
                    Vector3 dir = targetTr.position - this.transform.position;
                    float distance = dir.magnitude;
                    dir.Normalize();

                    // For a target 1000 units dead ahead, the control points fall 0, 300, 500 and
                    // 1000 units forward: launch, straight-out point, half-distance point along
                    // the averaged heading, target.
                    path[1] = this.transform.position + this.transform.forward * distanceFirstPoint;

                    // 두번째 타겟 지점
                    Vector3 halfDir = Vector3.Lerp(this.transform.forward, dir, 0.5f);
                    halfDir.Normalize();

                    path[2] = this.transform.position + halfDir * distance * 0.5f;

                    if (isMissFire)
                    {
                        // A miss fire aims at a point derived from the target by GetMissFirePos,
                        // without the hit offset.
                        path[3] = GetMissFirePos(targetTr);
                    }
                    else
                    {
                        path[3] = targetTr.position + randPos;
                    }
                }
                // 어뢰일 때
                else if (this.SkillType == talnorio.Battle.Skill.SkillBase.SkillType.TORPEDO)
                {
                    Vector3 targetPos = targetTr.position;

                    if (isMissFire)
                    {
                        targetPos = GetMissFirePos(targetTr);
                        // A torpedo's miss-fire point is pinned to the water plane at y = 0.
                        targetPos.y = 0f;
                    }
                        

                    // 첫번째 타겟 지점
                    Vector3 dir = targetPos - this.transform.position;
                    float distance = dir.magnitude;
                    dir.Normalize();

                    path[1] = this.transform.position + this.transform.forward * distanceFirstPoint;


                    // 두번째 타겟 지점
                    Vector3 halfDir = Vector3.Lerp(this.transform.forward, dir, 0.5f);
                    halfDir.Normalize();

                    path[2] = this.transform.position + halfDir * distance * 0.5f;


                    // Unlike the missile branch, the target offset is also added when the torpedo
                    // misses.
                    path[3] = targetPos + randPos;

                    // Holding the last two control points at y = 0 brings the torpedo down to the
                    // surface.
                    path[2].y = 0.0f;
                    path[3].y = 0.0f;
                }

                // Speed is normalized by iTween's path length so the curve parameter runs 0..1 in
                // about length/SPEED seconds; length 1000 at SPEED 200 takes about 5 s.
                float rateDistance = iTween.PathLength(path);
                float speed = this.turretInfo.SPEED * (1.0f / rateDistance);

                WaitForFixedUpdate w = new WaitForFixedUpdate();
                float currPer = 0;
                while (currPer <= 1.0f)
                {
                    currPer += speed * Time.deltaTime;

                    // On a hit course, the end point follows the moving target every step, so the
                    // curve bends toward it.
                    if( isMissFire == false && targetTr != null )
                        path[3] = targetTr.position + randPos;

                    Vector3 pos = Util.Bezier.BezierCurve(currPer, path[0], path[1], path[2], path[3]);
                    // A second sample 0.01 further along gives the heading used for rotation.
                    Vector3 next = Util.Bezier.BezierCurve(currPer + 0.01f, path[0], path[1], path[2], path[3]);

                    // Moves through the Rigidbody so collisions are detected along the flight.
                    rbody.MovePosition(pos);

                    Vector3 dir = (next - pos);
                    dir.Normalize();

                    rbody.MoveRotation(Quaternion.LookRotation(dir, Vector3.up));

                    yield return w;
                }
            }

            yield return null;
        }

        /// <summary>
        /// Looks up the trail effect once and caches it: View/fire for missiles, View/torpedo_light
        /// otherwise.
        /// </summary>
        private Transform trSmoke {
            get {
                if (null == cacheTrSmoke) {
                    if (this.SkillType == SkillBase.SkillType.MISSILE) {
                        cacheTrSmoke = transform.Find("View/fire");
                    } else {
                        cacheTrSmoke = transform.Find("View/torpedo_light");
                    }
                }
                return cacheTrSmoke;
            }
        }

        /// <summary>
        /// Restarts the trail particles from time zero, including child systems.
        /// </summary>
        private void FXPlay() {
            if (null == psSmoke) {
                psSmoke = trSmoke.GetComponent<ParticleSystem>();
            }
            psSmoke.time = 0f;
            psSmoke.Play(true);
        }

        /// <summary>
        /// 적에게 가거나(빗맞은 것) 아군 함선이 아닌 충돌 대상에게 충돌하였을 경우.
        /// </summary>
        protected override void OnPreHit(HitInfo other)
        {

        }

        /// <summary>
        /// 적 함선에 도달 하였을 때.
        /// </summary>
        protected override bool OnHit(HitInfo hitInfo)
        {
            // A ship hit always detonates; other tags depend on the skill type.
            if (hitInfo.collider.CompareTag("TacticsShip"))
            {
                this.OnHitDefault();
                MakeBombFX();
                OnDispose();

                PlayFXAudio();
                return true;
            }
            else if(this.SkillType == SkillBase.SkillType.TORPEDO )
            {
                // Torpedoes detonate on TacticsColliderNegate and report TacticsColliderKleinfield
                // as handled with no effect or disposal.
                if (hitInfo.collider.CompareTag("TacticsColliderNegate"))
                {
                    MakeBombFX();
                    OnDispose();

                    PlayFXAudio();

                    return true;
                }
                else if (hitInfo.collider.CompareTag("TacticsColliderKleinfield"))
                {
                    return true;
                }
            }
            else 
            {
                // Missiles do the reverse: they detonate on TacticsColliderKleinfield and pass
                // through TacticsColliderNegate as handled.
                if( hitInfo.collider.CompareTag("TacticsColliderKleinfield") )
                {
                    MakeBombFX();
                    OnDispose();

                    PlayFXAudio();
                    return true;
                }
                else if (hitInfo.collider.CompareTag("TacticsColliderNegate"))
                {
                    return true;
                }
            }

            // Any other collider is reported as not handled.
            return false;
        }


        protected override void OnMissfired()
        {
            this.MakeMissFireFX();
            OnDispose();
            PlayFXAudio();
        }

        talnorio.Battle.Pool.PoolFX GetPoolShootFX() {
            InitPool();
            // Each getter ensures the pools exist first, then picks the missile or torpedo pool by
            // skill type.
            return SkillType == SkillBase.SkillType.MISSILE ? poolShootFXMissile : poolShootFXTorpedo;
        }
        talnorio.Battle.Pool.PoolFX GetPoolBombFX() {
            InitPool();
            return SkillType == SkillBase.SkillType.MISSILE ? poolBombFXMissile : poolBombFXTorpedo;
        }
        talnorio.Battle.Pool.PoolFX GetPoolMissfireFX() {
            InitPool();
            return SkillType == SkillBase.SkillType.MISSILE ? poolMissFireFXMissile : poolMissFireFXTorpedo;
        }

        protected override void MakeShootFX()
        {
            this.PlayFXFlyAudio();
            var newObj = GetPoolShootFX().Rent();
            newObj.transform.position = this.transform.position;
            newObj.transform.rotation = Quaternion.identity;
            // The callback given to Play returns the effect object to the pool it came from.
            newObj.Play(_x => {
                GetPoolShootFX().Return(_x);
            });
        }

        protected override void MakeBombFX()
        {
            var newObj = GetPoolBombFX().Rent();
            Vector3 pos = this.transform.position;
            // Torpedo explosions appear on the water plane at y = 0.
            if (SkillType == SkillBase.SkillType.TORPEDO)
                pos.y = 0f;

            newObj.transform.position = pos;
            newObj.transform.rotation = Quaternion.identity;
            newObj.Play(_x => {
                GetPoolBombFX().Return(_x);
            });
        }

        protected override void MakeMissFireFX()
        {
            var newObj = GetPoolMissfireFX().Rent();
            Vector3 pos = this.transform.position;
            if (this.SkillType == SkillBase.SkillType.TORPEDO)
                pos.y = 0f;

            newObj.transform.position = pos;
            newObj.transform.rotation = Quaternion.identity;
            newObj.Play(_x => {
                GetPoolMissfireFX().Return(_x);
            });
        }

        /// <summary>
        /// Returns this projectile to the NodeMissile pool that matches its skill type and stops
        /// the trail particles.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            if (SkillType == SkillBase.SkillType.MISSILE)
                NodeMissile.poolMissle.Return(this);
            else
                NodeMissile.poolTorpedo.Return(this);
            
            if (psSmoke != null) {
                psSmoke.Stop(true);
            }
        }

        /// <summary>
        /// Each pool is built from the prefabs of the first instance that needs it and parented
        /// under the battle scene's FX node.
        /// </summary>
        private void InitPool() {
            if (this.SkillType == SkillBase.SkillType.MISSILE)
            {
                if (poolShootFXMissile == null)
                    poolShootFXMissile = new PoolFX("missile_shoot_", scene_battle.Instance.node_fx, this.prefab_ShootFX.GetComponent<ParticleAutoDestroy>());

                if (poolMissFireFXMissile == null)
                    poolMissFireFXMissile = new PoolFX("missile_missfire_", scene_battle.Instance.node_fx, this.prefab_MissfireFX.GetComponent<ParticleAutoDestroy>());

                if (poolBombFXMissile == null)
                    poolBombFXMissile = new PoolFX("missile_bomb_", scene_battle.Instance.node_fx, this.prefab_bombFX.GetComponent<ParticleAutoDestroy>());
            }
            else
            {
                if (poolShootFXTorpedo == null)
                    poolShootFXTorpedo = new PoolFX("torpedo_shoot_", scene_battle.Instance.node_fx, this.prefab_ShootFX.GetComponent<ParticleAutoDestroy>());

                if (poolMissFireFXTorpedo == null)
                    poolMissFireFXTorpedo = new PoolFX("torpedo_missfire_", scene_battle.Instance.node_fx, this.prefab_MissfireFX.GetComponent<ParticleAutoDestroy>());

                if (poolBombFXTorpedo == null)
                    poolBombFXTorpedo = new PoolFX("torpedo_bomb_", scene_battle.Instance.node_fx, this.prefab_bombFX.GetComponent<ParticleAutoDestroy>());
            }
        }
        #endregion

        #region Unity Methods


        protected override void Awake()
        {
            base.Awake();
            this.rbody = this.GetComponent<Rigidbody>();
        }

        

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Destroying any one instance disposes and clears the shared pools for its skill type.
            // The next InitPool call then builds new ones.
            if (this.SkillType == SkillBase.SkillType.MISSILE)
            {
                if (poolShootFXMissile != null)
                {
                    poolShootFXMissile.Dispose();
                    poolShootFXMissile = null;
                }

                if (poolMissFireFXMissile != null)
                {
                    poolMissFireFXMissile.Dispose();
                    poolMissFireFXMissile = null;
                }

                if (poolBombFXMissile != null)
                {
                    poolBombFXMissile.Dispose();
                    poolBombFXMissile = null;
                }
            }
            else
            {
                if (poolShootFXTorpedo != null)
                {
                    poolShootFXTorpedo.Dispose();
                    poolShootFXTorpedo = null;
                }

                if (poolMissFireFXTorpedo != null)
                {
                    poolMissFireFXTorpedo.Dispose();
                    poolMissFireFXTorpedo = null;
                }

                if (poolBombFXTorpedo != null)
                {
                    poolBombFXTorpedo.Dispose();
                    poolBombFXTorpedo = null;
                }
            }
        }
        #endregion

        

    }
}
