/*
 * Autocannon turret that fires a burst per shot. OnShoot schedules OnShootCore several times with
 * Invoke, and each call rents a projectile from a static pool and launches it from the barrel, or
 * from this node when no barrel is linked. Burst size and spacing are read per ship in Start,
 * after the base start has finished.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeAutocannon : NodeTurretProjectile {
        public static talnorio.Battle.Pool.Projectile.AutoCannon poolAutoCannon = null;
        static talnorio.Battle.Pool.Projectile.AutoCannon _poolAutocannon = null;
        public GameObject prefabFlyFX;

        int autocannon_shotcount = 4;
        float autocannon_shotdelay = 250; // miliseconds

        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.AUTOCANNON;
            base.Awake();
        }

        void OnDestroy()
        {
            if (poolAutoCannon != null) {
                poolAutoCannon.Dispose();
                poolAutoCannon = null;
            }
        }

        /// <summary>
        /// Both values come from the ship_info row whose idx matches the parent ship. The delay is
        /// stored in milliseconds and divided by 1000 because Invoke takes seconds, so 250 becomes
        /// 0.25.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.Start();

            autocannon_shotcount = SelectQR.QRFirst_int("autocannon_shotcount", "ship_info",
                "idx="+ParentShip.idx);
            
            int shotdelay = SelectQR.QRFirst_int("autocannon_shotdelay", "ship_info", "idx="+ParentShip.idx);
            autocannon_shotdelay = (float)shotdelay / 1000;
        }

        void InitPool()
        {
            if (poolAutoCannon == null) {
                poolAutoCannon = new talnorio.Battle.Pool.Projectile.AutoCannon(scene_battle.Instance.node_fx,
                    prefabFlyFX.GetComponent<ControllerProjectileAutocannon>());
            }
        }

        /// <summary>
        /// With no barrel, the node itself faces the target ship, because OnShootCore then fires
        /// along this node's rotation.
        /// </summary>
        private void Update()
        {
            if (tranBarrel == null) {
                if (ParentShip != null && ParentShip.TargetShip != null) {
                    transform.LookAt(ParentShip.TargetShip.transform);
                }
            }
        }

        /// <summary>
        /// The barrel or node pose is read when each delayed round fires, so later rounds in a
        /// burst follow the turret's current aim.
        /// </summary>
        void OnShootCore()
        {
            Quaternion quat = Quaternion.identity;
            Vector3 pos = Vector3.zero;

            if (tranBarrel != null)
            {
                Vector3 localPos = tranBarrel.localPosition;
                quat = tranBarrel.rotation;
                pos = tranBarrel.position;

            }
            else
            {
                quat = transform.rotation;
                pos = transform.position;

            }

            InitPool();

            // 탄환 오브젝트 생성 - bullet object creation
            ControllerProjectileAutocannon obj = poolAutoCannon.Rent();
            Transform tran = obj.transform;
            tran.transform.position = pos;
            tran.transform.rotation = quat;

            obj.SetParentShip(ParentShip);
            obj.SetTurretInfo(this);
            obj.Play();
        }

        /// <summary>
        /// With 4 shots and 0.25 s spacing, rounds go out 0, 0.25, 0.5 and 0.75 seconds after this
        /// call.
        /// </summary>
        protected override void OnShoot()
        {
            for (int i = 0; i < autocannon_shotcount; i++) {
                Invoke("OnShootCore", i * autocannon_shotdelay);
            }
        }
    }
}
