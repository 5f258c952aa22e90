/*
 * Decoy-skill projectile: MoveProjectile picks a ship to cover, either the firing ship for
 * PAS_DECOY or, for ACT_DECOY, a live ally chosen by GetActDecoyTarget's chain of order_1 to
 * order_6 rules. It then builds a copy of that ship's path mover set a little ahead on the same
 * route, and flies along a cubic Bezier curve to that point. On arrival it reads the skill row
 * from the database to compute the decoy's HP and spawns the decoy effect under the copied path
 * node. Finally it disposes itself, returning to the pool given through SetParentPool when one was
 * set.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using talnorio.Battle.Skill;
using talnorio.Battle.Pool.Projectile;

namespace talnorio.Battle
{
    public class ControllerProjectileDecoy : ControllerProjectileBase
    {
        /// <summary>
        /// Assigned by SetParentPool; OnDispose hands the projectile back to this pool only when it
        /// is not null.
        /// </summary>
        PoolDecoy refParentPool = null;
        /// <summary>
        /// Distance of the second Bezier control point straight ahead of the projectile, so the
        /// flight leaves forward before curving toward the decoy spot.
        /// </summary>
        float distanceFirstPoint = 30.0f;

        void OnDrawGizmosSelected()
        {
            if (parentShip == null)
            {
                return;
            }
            if (parentShip.TargetShip == null)
            {
                return;
            }
        }
        /// <summary>
        /// Reads the first child particle system and recolours it only when the turret and its
        /// parent ship are both present; otherwise the prefab colour stays.
        /// </summary>
        void changeFireColor()
        {
            var particle = GetComponentInChildren<ParticleSystem>();
            var main = particle.main;
            if(turretInfo != null && turretInfo.ParentShip != null)
            {
                main.startColor = turretInfo.ParentShip.glowColor;
            }
        }

        protected override void MakeShootFX()
        {
        }

        /// <summary>
        /// The effect goes under node_fx at the projectile's x and z with y flattened to 0, set in
        /// node_fx's local space, with no rotation.
        /// </summary>
        protected override void MakeMissFireFX()
        {
            var missFireSFX = Instantiate(prefab_MissfireFX) as GameObject;
            missFireSFX.transform.parent = scene_battle.Instance.node_fx;
            var tmpV = this.transform.position;
            tmpV.y = 0.0f;
            missFireSFX.transform.localPosition = tmpV;
            missFireSFX.transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Decides at once only when exactly one ship is in the sequence, returning its UID; any
        /// other count returns an empty string, which tells the caller to try the later rules. The
        /// sequence itself is not changed.
        /// </summary>
        string order_1(ref IEnumerable<ControllerShip> arrys)
        {
            string topUid = string.Empty;
            int length = arrys.Count();
            if (length == 1)
            {
                topUid = arrys.FirstOrDefault().UID;
            }
            return topUid;
        }

        /// <summary>
        /// A ship without a decoy gets a factor of 100, and the weight is factor × 500 × HP ratio.
        /// Example: a full-HP ship without a decoy scores 100 × 500 × 1 = 50000, while a half-HP
        /// ship with one scores 1 × 500 × 0.5 = 250. The HP values are cast to float so the ratio
        /// is not truncated to 0.
        /// </summary>
        float GetWeight(ControllerShip ship)
        {
            float weight = 1.0f;
            if (ship.goDecoy == null)
            {
                weight = 100.0f;
            }
            weight *= (500.0f * ((float)ship.HP / (float)ship.MAXHP));
            return weight;
        }
        /// <summary>
        /// Applies only when some live ally lacks a decoy and fewer than two lack one, which means
        /// exactly one. With no live allies, both counts are 0 and it returns false.
        /// </summary>
        bool order_2(ref IEnumerable<ControllerShip> ships)
        {
            bool isOrder = false;
            var self = ships.Where(ship => ship.myTeam == parentShip.myTeam && ship.eState == ControllerShip.eSTATE.LIVE);
			var decoys = self.Where(ship => ship.goDecoy != null);
			var cnt_decoy = decoys.Count();
			var cnt_self = self.Count();
			if(cnt_decoy == cnt_self)
			{
				return false;
			}
			var noDecoys = self.Where(ship => ship.goDecoy == null);
            var cnt_noDecoy = noDecoys.Count();

            if (cnt_noDecoy >= 2)
            {
                return false;
            }
            // Reassigned through ref so the caller's FirstOrDefault reads the highest-weight ship.
            // ToList fixes the order, so it is not recomputed on each enumeration.
            ships = self.OrderByDescending(_x => GetWeight(_x)).ToList();
            isOrder = true;
            return isOrder;
        }
        /// <summary>
        /// Applies when every live ally already has a decoy. It orders them by ascending HP ratio
        /// and gives up, returning false, when the two lowest ratios are equal. Example: ratios 0.4
        /// and 0.7 return true with the 0.4 ship first; ratios 0.5 and 0.5 return false.
        /// </summary>
        bool order_3(ref IEnumerable<ControllerShip> ships)
        {
            var self = ships.Where(ship => ship.myTeam == parentShip.myTeam && ship.eState == ControllerShip.eSTATE.LIVE);
            var decoys = self.Where(ship => ship.goDecoy != null);

            var cnt_decoy = decoys.Count();
            var cnt_self = self.Count();
            if (cnt_decoy == cnt_self)
            {
                // This ordering is lazy, so each Count and ElementAt below re-runs the filter and
                // sort. On a false return the caller keeps this reordered sequence of the same
                // ships.
                ships = decoys.OrderBy(_x => (float)_x.HP / (float)_x.MAXHP);
                if (ships.Count() > 1)
                {
                    var first = ships.ElementAt(0);
                    var second = ships.ElementAt(1);
                    float dh1 = (float)first.HP / (float)first.MAXHP;
                    float dh2 = (float)second.HP / (float)second.MAXHP;
                    if (dh1 == dh2)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Orders the ships without a decoy by ascending HP ratio, but only when at least two
        /// exist. Unlike the other rules, it does not check for a tie at the top.
        /// </summary>
        bool order_4(ref IEnumerable<ControllerShip> ships)
        {
            var noDecoy = ships.Where(_x => _x.goDecoy == null);
            if (noDecoy.Count() >= 2)
            {
                ships = noDecoy.OrderBy(_x => (float)_x.HP / (float)_x.MAXHP);
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Orders by raw HP, not ratio, and returns false when the two lowest HP values are equal.
        /// The reordered sequence still reaches order_6, which sorts it again.
        /// </summary>
        bool order_5(ref IEnumerable<ControllerShip> ships)
        {
            ships = ships.OrderBy(_x => _x.HP);
            if (ships.Count() >= 2)
            {
                if(ships.ElementAt(0).HP == ships.ElementAt(1).HP)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Last resort, which always succeeds: the first ship by Position wins.
        /// </summary>
        bool order_6(ref IEnumerable<ControllerShip> ships)
        {
            ships = ships.OrderBy(_x => _x.Position);
            return true;
        }
        /// <summary>
        /// Filters the table to live ships on the firing ship's team, then tries each rule in turn
        /// until one returns true; the winner is the first ship of the sequence that rule left. A
        /// rule returning false may have reordered the sequence but never changes which ships it
        /// holds. Example: three live allies, one without a decoy. order_1 fails because the count
        /// is 3, and order_2 applies and sorts the three by GetWeight.
        /// </summary>
        string GetActDecoyTarget(IEnumerable<ControllerShip> tables)
        {
            var arrys = tables.Where(_x => _x.myTeam == parentShip.myTeam && _x.eState == ControllerShip.eSTATE.LIVE);
            string finaluid = order_1(ref arrys);
            if (string.IsNullOrEmpty(finaluid))
            {
                if (order_2(ref arrys))
                {
                    finaluid = arrys.FirstOrDefault().UID;
                }
                else if (order_3(ref arrys))
                {
                    finaluid = arrys.FirstOrDefault().UID;
                }
                else if (order_4(ref arrys))
                {
                    finaluid = arrys.FirstOrDefault().UID;
                }
                else if (order_5(ref arrys))
                {
                    finaluid = arrys.FirstOrDefault().UID;
                }
                else if(order_6(ref arrys))
                {
                    finaluid = arrys.FirstOrDefault().UID;
                }
            }
            return finaluid;
        }

        /// <summary>
        /// Only PAS_DECOY and ACT_DECOY set a target; for any other SkillType the target stays null
        /// and the coroutine ends after one frame without moving.
        /// </summary>
        protected override IEnumerator MoveProjectile()
        {
			changeFireColor ();
            var path = new Vector3[4];
            ControllerShip target = null;

            if (SkillType == SkillBase.SkillType.PAS_DECOY)
            {
                // Any decoy already on the ship is destroyed first, so a new one replaces it.
                if (parentShip.goDecoy != null)
				{
					parentShip.goDecoy.DestoryDecoy();
				}
                target = parentShip;
            }
            else if (SkillType == SkillBase.SkillType.ACT_DECOY)
            {
				var decoyTargetId = GetActDecoyTarget(ControllerShip.table.Values);

                // ControllerShip.table is keyed by UID. When no key matches the chosen UID, the
                // coroutine stops before any object is created.
                var cnt = ControllerShip.table.Where(_x => _x.Key == decoyTargetId).Count();
                if (cnt == 0)
                {
                    yield break;
                }
                target = ControllerShip.table.FirstOrDefault(_x => _x.Key == decoyTargetId).Value;
                if (target == null)
                {
                    // A null entry under that UID falls back to the first live ally in the table.
                    target = ControllerShip.table.FirstOrDefault(_x => _x.Value.myTeam == parentShip.myTeam && _x.Value.eState == ControllerShip.eSTATE.LIVE).Value;
                }

                if (target.goDecoy != null)
                {
                    target.goDecoy.DestoryDecoy();
                }
            }

            if (target != null)
            {
                // The new node takes the target's parent transform. It gets its own
                // ControllerPathMove with the same speed, loop and on settings, plus a fresh
                // MotionPath whose control points are a cloned array, so moving the decoy does not
                // alter the original route.
                var nodeObj = new GameObject(target.transform.parent.gameObject.name + "_decoy");
                nodeObj.transform.position = target.transform.parent.gameObject.transform.position;
                nodeObj.transform.rotation = target.transform.parent.gameObject.transform.rotation;
                nodeObj.transform.localScale = target.transform.parent.gameObject.transform.localScale;
                var copyPath = nodeObj.AddComponent<ControllerPathMove>();

                var orgPath = target.transform.parent.gameObject.GetComponent<ControllerPathMove>();
                copyPath.SPEED = orgPath.SPEED;
                copyPath.loop = orgPath.loop;
                copyPath.isOn = orgPath.isOn;

                var newMpObj = new GameObject(orgPath.motionPath.gameObject.name);

                var tr = scene_battle.Instance.node_env.FindIgnoreActivePath("common/PathList");
                // The control points come from the path of the same name under common/PathList in
                // node_env, not from the original mover's own MotionPath component.
                var orgMotionPath = tr.FindIgnoreActive(orgPath.motionPath.gameObject.name).GetComponent<MotionPath>();

                var copyMotionPath = newMpObj.AddComponent<MotionPath>();

                copyMotionPath.controlPoints = orgMotionPath.controlPoints.Clone() as Vector3[];

                newMpObj.transform.parent = copyPath.transform;
                copyPath.motionPath = copyMotionPath;
                copyPath.motionPath.Rebuild();

                // A zero or negative path length is replaced by 1 to avoid dividing by zero. The
                // offset is twice the target's collider depth as a fraction of the path. Example:
                // a collider depth of 20 on a 1000-unit path gives 0.04, added to the original
                // mover's uv.
                var tmpLen = copyPath.motionPath.length <= 0f ? 1.0f : copyPath.motionPath.length;
                var plusUv = (target.GetComponent<BoxCollider>().size.z / tmpLen) * 2.0f;
                copyPath.uv = plusUv + orgPath.uv;
                // The uv wraps past the end of the path. A looping path simply subtracts 1.
                // Otherwise the overshoot is turned into a distance before StartPathToLoop and
                // back into a fraction of the length after it. Example: length 1000 and uv 1.03
                // give 30 units, which becomes 30 / new length.
                if (copyPath.uv >= 1)
                {
                    if (!copyPath.loop)
                    {
                        var renderUv = (copyPath.motionPath.length) * (copyPath.uv - 1);
                        copyPath.StartPathToLoop();
                        copyPath.uv = renderUv / copyPath.motionPath.length;
                    }
                    else
                    {
                        copyPath.uv -= 1;
                    }
                }
                copyMotionPath.Init();


                // The decoy's landing spot is the point at that uv on the copied path, and it
                // becomes the Bezier end point.
                var decoyPos = copyMotionPath.PointOnNormalizedPath(copyPath.uv);
                path[0] = this.transform.position;
                var targetPos = target.transform.position;
                targetPos.y = 0.0f;
                targetPos = decoyPos;
                var dirToTarget = targetPos - this.transform.position;
                var distance = dirToTarget.magnitude;
                dirToTarget.Normalize();

                // The third control point lies halfway along the blend of the current forward and
                // the target direction, so the curve bends smoothly from straight ahead toward the
                // spot.
                var norm = Vector3.Lerp(this.transform.forward, dirToTarget, 0.5f);
                norm.Normalize();


                path[1] = (this.transform.position + this.transform.forward * distanceFirstPoint);
                path[2] = (this.transform.position + norm * distance * 0.5f);
                path[3] = targetPos;

                var rateDistance = iTween.PathLength(path);
                // Turns turret speed into a fraction of the curve per second. Example: SPEED 200
                // on an 800-unit curve gives 0.25 per second, so the flight takes about 4 seconds.
                var tmpSpeed = turretInfo.SPEED * (1.0f / rateDistance);

                var currPer = 0f;
                while (currPer <= 1f)
                {
                    currPer += tmpSpeed * Time.deltaTime;
                    var pos = Util.Bezier.BezierCurve(currPer, path[0], path[1], path[2], path[3]);
                    // A point 0.01 further along the curve gives the facing for LookAt. The loop
                    // ends on the step where currPer exceeds 1.
                    var next = Util.Bezier.BezierCurve(currPer + 0.01f, path[0], path[1], path[2], path[3]);

                    transform.position = (Vector3)pos;
                    transform.LookAt((Vector3)next);

                    yield return new WaitForFixedUpdate();
                }

                var sct = this.parentShip.FindSkillColType(this.SkillType);
                var skillIdx = this.parentShip.GetSkillIDX(sct);

                // If no skill row is found, the coroutine ends here without spawning a decoy or
                // calling OnDispose, and the copied path node stays where it is.
                var data = Singleton<SqliteDBMgr>.Instance.Execute("SELECT type_ability, type_ability_target, value_reference, value_type  FROM mentalmodel_skill WHERE idx = " + skillIdx);
                if (data.Rows.Count == 0)
                {
                    yield break;
                }


                // The node is reparented to the target's grandparent, next to the original path
                // node.
                nodeObj.transform.parent = target.transform.parent.parent;
                var eFX = Instantiate(prefab_bombFX) as GameObject;
                var decoyScript = eFX.GetComponent<ControllerDecoy>();
                decoyScript.ParentShip = target;
				
				// A research value of -1 means there is no override, so the skill's own value
				// column is read instead.
				int value = NodeTurretBase.ResearchValue(parentShip.UID, sct, "value");
                if(value == -1) { value = SelectQR.QRFirst_int("value", "mentalmodel_skill", "idx=" + skillIdx); }
                string value_reference = data[0]["value_reference"].ToString();

                var jShip = parentShip.GetShipInfo();
                int breakthrough_cnt = jShip.Value<int>("breakthrough");

                var ret = (int)NodeTurretProjectile.GetBaseValue(parentShip.idx, value_reference, parentShip.GetShipLevel(), breakthrough_cnt);
                int value_type = ((int)data[0]["value_type"]);

                var finalHP = 0;
                // value_type 0 adds value to the base as a flat amount; any other type treats
                // value as a percentage. Example: base 1000 and value 30 give 1030 for type 0 and
                // 300 otherwise.
                if (value_type == 0)
                {/** 단순값*/
                    finalHP = (int)ret + value;
                }
                else
                {/** 퍼센트 */
                    finalHP = (int)((float)ret * ((float)value / 100.0f));
                }
                // The decoy copies the firing ship's data with the computed HP and firing team,
                // and is placed at the landing spot before the projectile disposes itself.
                decoyScript.CopyData(parentShip.GetComponent<ControllerShip>(), finalHP, parentShip.myTeam);
                eFX.transform.parent = nodeObj.transform;
                eFX.transform.localScale = Vector3.one;
                eFX.transform.localRotation = Quaternion.identity;
                eFX.transform.position = targetPos;
                OnDispose();
            }

            yield return null;
        }
        /// <summary>
        /// Reports a hit without any effect; the decoy is spawned only by MoveProjectile.
        /// </summary>
        protected override bool OnHit(HitInfo other)
        {
            return true;
        }

        protected override void OnMissfired()
        {
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            if (refParentPool != null)
            {
                refParentPool.Return(this);
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        private void Start()
        {

        }

        public void SetParentPool(PoolDecoy parentPool)
        {
            refParentPool = parentPool;
        }
    }
}
