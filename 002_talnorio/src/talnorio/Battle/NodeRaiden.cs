/*
 * Fires a lightning projectile along a cubic Bezier curve to the ship's current target, then
 * applies damage over time to the targets TargetLogic selects. OnShoot starts CoLaunch, which
 * moves the flying effect, spawns a strike effect, reads the damage from mentalmodel_skill and
 * publishes one MsgUseDotDmg per target. The subscription made in Awake receives those messages
 * for its own ship and copies the damage data and target UID into fields. AttachDotDmg then uses
 * those fields to put a ControllerDotDamage object on the target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using talnorio.Util;
using talnorio.Battle.Skill;

namespace talnorio.Battle
{
    public class NodeRaiden : NodeTurretBase
    {
        /// <summary>
        /// Carries damage-over-time data on a skill message, so dmg, count and interval reach the
        /// receiving node together.
        /// </summary>
        public class MsgUseDotDmg : MsgUseSkill
        {
            public ControllerDotDamage.DotDmgData dotdmginfo;
        }

        /// <summary>
        /// Set by the message handler just before AttachDotDmg reads it.
        /// </summary>
        private ControllerDotDamage.DotDmgData dotdmginfo;
        public GameObject prefab_dotdmg;
        public GameObject prefab_lightning_flyfx;
        public GameObject prefab_lightning_strokefx;

        private float speed = -1f;
        public float SPEED
        {
            get
            {
                // Read from the database on first use and cached. A result of -1 or less is not
                // kept and is queried again on the next read.
                if(speed <= -1f)
                {
                    speed = SQLQuery.GetProjectileSpeed(ParentShip.idx, SkillType);
                }
                return speed;
            }
        }

        [SerializeField]
        float distanceFirstPoint = 300f;

        protected override void Awake()
        {
            // Set before base.Awake and before the filter below, which tests for RAIDEN.
            SkillType = SkillBase.SkillType.RAIDEN;
            base.Awake();
            // Handles only messages sent from this node's own ship while the turret is toggled ON.
            // The data and target UID are stored first because AttachDotDmg reads them from the
            // fields.
            MessageBroker.Default.Receive<MsgUseDotDmg>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.FromShipUID == ParentShip.UID && SkillType == SkillBase.SkillType.RAIDEN && isToggleOn == Switch.ON)
                .Subscribe(_x =>
                {
                    dotdmginfo = _x.dotdmginfo;
                    targetUID = _x.ToShipUID;
                    AttachDotDmg();
                });
        }
        IEnumerator StopEFF(GameObject obj)
        {
            if (obj == null) yield break;
            var pss = obj.GetComponent<ParticleSystem>();
            if (pss == null) yield break;
            // Waits the particle system's set duration, then each frame until neither it nor its
            // children have live particles, before destroying it.
            yield return new WaitForSeconds(pss.main.duration);
            while (pss.IsAlive(true)) yield return null;

            Destroy(obj);
        }
        protected override void OnShoot()
        {
            StartCoroutine(CoLaunch());
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();
        }
        IEnumerator MoveProjectile(Transform trFlyObj)
        {
            // Control points: 0 is the start, 1 and 2 shape the arc, 3 is the target.
            Vector3[] path = new Vector3[4];

            ControllerShip target = null;
            if (ParentShip != null && ParentShip.TargetShip != null)
                target = ParentShip.TargetShip;

            // With no target the coroutine ends at once and the projectile is not moved.
            if (target != null)
            {
                path[0] = this.transform.position;

                #region 設定拋物線後方走向
                Vector3 dirToTarget = target.transform.position - this.transform.position;
                float distance = dirToTarget.magnitude;
                dirToTarget.Normalize();
                // Example: distanceFirstPoint 300 places point 1 300 units straight ahead, so the
                // shot first leaves along the turret's facing.
                path[1] = this.transform.position + this.transform.forward * distanceFirstPoint;
                // Point 2 lies half the target distance out, along the direction halfway between
                // the turret's facing and the target, which bends the curve toward the target.
                Vector3 norm = Vector3.Lerp(this.transform.forward, dirToTarget, .5f);
                norm.Normalize();
                path[2] = (this.transform.position + (norm * distance * .5f));
                #endregion

                // 因為船的中心位置 = 船的一半高 +position.y
                float heightMultiply = 2f;
                Vector3 adjustTargetPos = target.transform.position;

                var bc = target.gameObject.GetComponent<BoxCollider>();
                // The end point's y is replaced by twice the collider height instead of being
                // offset from the target's own y.
                adjustTargetPos.y = bc.size.y * heightMultiply;
                path[3] = adjustTargetPos;

                float accumTime = 0f;
                float currPer = 0f;
                WaitForFixedUpdate w = new WaitForFixedUpdate();
                while (currPer <= 1)
                {
                    // Stops early when the target is destroyed. Points 0 to 2 stay fixed while
                    // point 3 follows the moving target each step.
                    if (target == null) break;
                    adjustTargetPos = target.transform.position;
                    adjustTargetPos.y = bc.size.y * heightMultiply;
                    path[3] = adjustTargetPos;

                    float rateDistance = Vector3.Distance(path[0], path[3]);
                    // Progress per second is SPEED divided by the start-to-target distance, so the
                    // flight lasts about distance / SPEED seconds. Example: SPEED 600 over 1200
                    // units adds 0.5 per second, about 2 s, and the loop ends once currPer passes
                    // 1.
                    float finalSpeed = SPEED * (1f / rateDistance);
                    currPer += finalSpeed * Time.deltaTime;
                    Vector3 pos = Bezier.BezierCurve(currPer, path[0], path[1], path[2], path[3]);

                    // 算出下一步的點, 用來設定投射物旋轉
                    // 移动一个稍微超前一点的目标点
                    Vector3 next = Bezier.BezierCurve(currPer + 0.01f, path[0], path[1], path[2], path[3]);
                    // 设定位置和角度
                    trFlyObj.position = pos;
                    // Facing the point 0.01 further along the curve aligns the projectile with its
                    // direction of travel.
                    trFlyObj.LookAt(next);

                    yield return w;
                }
            }
        }
        private IEnumerator CoLaunch()
        {
            // No flying prefab means no shot at all, and no damage either.
            if (prefab_lightning_flyfx == null) yield break;
            var objFlyFx = GameObject.Instantiate(prefab_lightning_flyfx) as GameObject;
            objFlyFx.transform.parent = scene_battle.Instance.node_fx;
            objFlyFx.transform.position = this.transform.position;
            objFlyFx.transform.rotation = this.transform.rotation;

            yield return MoveProjectile(objFlyFx.transform);

            Destroy(objFlyFx);
            // If the strike prefab is missing the coroutine ends here, so no damage messages are
            // published.
            if (prefab_lightning_strokefx == null) yield break;
            // Uses the ship's target at arrival time, which can differ from the one the projectile
            // flew toward.
            if (ParentShip.TargetShip != null)
            {
                var objStrokeFX = GameObject.Instantiate(prefab_lightning_strokefx) as GameObject;
                objStrokeFX.name = "StrokeFX";
                objStrokeFX.transform.parent = scene_battle.Instance.node_fx;
                objStrokeFX.transform.position = ParentShip.TargetShip.transform.position;
            }
            ControllerShip.SkillColType sct = ParentShip.FindSkillColType(SkillBase.SkillType.RAIDEN);
            string skillidx = ParentShip.GetSkillIDX(sct);
            // Damage comes from the value column of mentalmodel_skill, for the skill index in the
            // RAIDEN column.
            int dmg = SelectQR.QRFirst_int("value", "mentalmodel_skill", "idx=" + skillidx);

            #region 可命中目標, 不要偷改targetShip;
            // Each target gets its own message with the same dmg, dot_count and dot_interval. The
            // Awake subscription picks these up by matching the sending ship's UID.
            TargetLogic.Do(ParentShip, sct, _ship =>
            {
                ControllerDotDamage.DotDmgData _d;
                _d.dmg = dmg;
                _d.count = dot_count;
                _d.interval = dot_interval;
                MessageBroker.Default.Publish(new MsgUseDotDmg { FromShipUID = ParentShip.UID, ToShipUID = _ship.UID, SkillType = SkillBase.SkillType.RAIDEN, dotdmginfo = _d });
            });
            #endregion
            yield return null;
        }
        /// <summary>
        /// 將dotdmg附著在船艦上
        /// </summary>
        void AttachDotDmg()
        {
            // A target UID no longer in ControllerShip.table is ignored.
            if (!ControllerShip.table.ContainsKey(targetUID)) return;

            var targetShip = ControllerShip.table[targetUID];

            var dd = GameObject.Instantiate(prefab_dotdmg) as GameObject;
            // Parented to the target's Node_FX with zeroed local position and doubled scale, so it
            // moves with that ship.
            dd.transform.parent = targetShip.Node_FX;
            dd.transform.localRotation = Quaternion.identity;
            dd.transform.localPosition = Vector3.zero;
            dd.transform.localScale = Vector3.one * 2f;
            ControllerDotDamage con = dd.GetComponent<ControllerDotDamage>();
            // Gives ControllerDotDamage the attacking ship, the target ship and the dmg, count and
            // interval copied from the last message.
            con.parentShip = ParentShip;
            con.targetShip = targetShip;
            con.dotData = dotdmginfo;
        }
    }
}
