/*
 * Healing skill. Each shot runs CoLaunch, which plays a charge effect on the caster, waits 2.5
 * seconds, picks one live ally, flies a second effect along a curve to it, then adds HP and plays
 * an impact effect there. The target is chosen by a chain of tie-breakers, each narrowing the list
 * for the next. The heal is either a flat value or a percentage of the caster's max HP, chosen per
 * skill from the mentalmodel_skill table. If the camera is following the caster, it is pointed at
 * caster and target during the flight and released afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace talnorio.Battle {
    public class NodeHealing : NodeTurretBase {
        [SerializeField]
        GameObject prefab_healing_0;

        [SerializeField]
        GameObject prefab_healing_1;

        [SerializeField]
        GameObject prefab_healing_2;

        /// <summary>
        /// Moves obj along a quadratic Bezier curve from the caster plus offset to 20 units above
        /// the target, with the control point at the midpoint raised a further 20. The end points
        /// are recomputed every frame, so the path follows moving ships. r grows by 1.25 per
        /// second, so the flight takes about 0.8 s.
        /// </summary>
        IEnumerator flyobj(GameObject obj, Vector3 offset, ControllerShip targetShip) {
            float r = 0;
            float speed = 1.25f;
            while (r <= 1) {

                Vector3 p0 = ParentShip.transform.position + offset;
                Vector3 p2 = targetShip.transform.position;
                p2.y += 20f;
                Vector3 p1 = Vector3.Lerp(p0,p2, 0.5f);
                p1.y += 20f;

                Vector3 ret = Util.Bezier.BezierCurve(r,p0,p1,p2);
                obj.transform.position = ret;

                r += Time.deltaTime * speed;

                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// Stops emission on the system and its children, waits until every particle has died, then
        /// destroys the object, so the effect fades out instead of vanishing.
        /// </summary>
        IEnumerator StopEFF(GameObject obj) {
            ParticleSystem pss = obj.GetComponent<ParticleSystem>();
            pss.Stop(true);
            while (pss.IsAlive(true)) {
                yield return null;
            }
            GameObject.Destroy(obj);
        }

        IEnumerator CoLaunch() {
 
            GameObject obj_4th = GameObject.Instantiate(prefab_healing_0) as GameObject;
            obj_4th.transform.parent = ParentShip.Node_FX;
            obj_4th.transform.localPosition = Vector3.zero;
            obj_4th.transform.localRotation = Quaternion.identity;

            
            yield return new WaitForSeconds(2.5f);

            
            
            // The target is chosen only after the wind-up, so HP changes during those 2.5 seconds
            // count. With no live ally, the charge effect is faded out and nothing else happens.
            targetUID = GetSortedTargetUIDForHealing(ControllerShip.table.Values);
            if ( string.IsNullOrEmpty(targetUID) ) {
                StartCoroutine(StopEFF(obj_4th));
                yield break;
            }

            // The flying effect starts at the local offset of the child named Particle System_3
            // inside the charge effect.
            Transform trshootnode = obj_4th.transform.Find("Particle System_3");
            Vector3 offset = trshootnode.localPosition;


            GameObject obj_yellow = GameObject.Instantiate(prefab_healing_1) as GameObject;
            obj_yellow.transform.parent = ParentShip.transform;
            obj_yellow.transform.localPosition = Vector3.zero;
            obj_yellow.transform.localRotation = Quaternion.identity;

        
            ControllerShip targetShip = ControllerShip.table[targetUID];
            if (targetShip.eState == ControllerShip.eSTATE.DEATH) {
                yield break;
            }

            ControllerShip ship = CameraSmoothFollow.Instance.targetBegin.GetComponentInChildren<ControllerShip>();
            if (ship.UID == ParentShip.UID) {
                CameraSmoothFollow.Instance.ChangeFocusShip(ParentShip, targetShip);
            }
            
            yield return flyobj(obj_yellow, offset, targetShip);

            StartCoroutine(StopEFF(obj_4th));
            StartCoroutine(StopEFF(obj_yellow));
            int value_type = SelectQR.QRFirst_int( "value_type", "mentalmodel_skill", "idx="+ SkillIdx);
            // value_type 0 heals value as is. Type 1 treats value as a percent of the caster's
            // MAXHP, so value 20 with MAXHP 5000 heals 1000. Any other type heals 0.
            int heal = 0;
            if (value_type == 0) heal = value;
            else if (value_type == 1) heal = (int)(ParentShip.MAXHP * (value / 100f));

            // The target is checked again on arrival, since it can die during the flight.
            if (targetShip.eState == ControllerShip.eSTATE.LIVE && targetShip.HP > 0) {

                targetShip.HP += heal;

                GameObject obj2 = GameObject.Instantiate(prefab_healing_2) as GameObject;
                obj2.transform.parent = targetShip.Node_FX;
                obj2.transform.localPosition = Vector3.zero;
                obj2.transform.localRotation = Quaternion.identity;
                

                ParticleSystem pss = obj2.GetComponent<ParticleSystem>();

                // The impact effect is left to finish on its own before it is faded and destroyed,
                // and only then is the camera released.
                while (pss.IsAlive(true)) {
                    yield return null;
                }
                yield return StopEFF(obj2);

                ship = CameraSmoothFollow.Instance.targetBegin.GetComponentInChildren<ControllerShip>();
                if (ship.UID == ParentShip.UID) {
                    CameraSmoothFollow.Instance.ChangeFocusShip(ParentShip, null);
                }
            }
            
            yield return null;
        }

        protected override void Awake()
        {
            SkillType = Skill.SkillBase.SkillType.HEAL;
            base.Awake();
        }
        protected override void OnShoot()
        {
            StartCoroutine(CoLaunch());
        }
        protected override IEnumerator Start()
        {
            yield return base.Start();
        }

        /// <summary>
        /// Picks the ally with the lowest HP ratio when no other ally is within 0.001 of it. arrys
        /// is replaced through ref with the ships tied at that ratio, so later steps only break
        /// that tie: ratios 0.4, 0.4005 and 0.9 leave two ships and no result.
        /// </summary>
        string order_1 (ref IEnumerable<ControllerShip> arrys) { // HP가 가장 적은 아군
            string uid = string.Empty;
            arrys = arrys.OrderBy(_x => ((float)_x.HP/ _x.MAXHP) ).ToList();

            var firstShip = arrys.FirstOrDefault();
            if (firstShip == null) {
                return uid;
            }

            var rate = (float)firstShip.HP / firstShip.MAXHP;

            var throttle = 0.001f;
            arrys = arrys.Where(  _x => Mathf.Abs( ( (float)_x.HP / _x.MAXHP) - rate) <= throttle ) ;
            if (arrys.Count() == 1) {
                uid = arrys.FirstOrDefault().UID;
            }
            return uid;
        }

        /// <summary>
        /// Among the remaining ships, picks the lowest absolute HP when no other ship shares it,
        /// and narrows the list to the ships with that HP.
        /// </summary>
        string order_2(ref IEnumerable<ControllerShip> arrys) {    //HP가 가장 낮은 소함
            string uid = string.Empty;
            arrys = arrys.OrderBy(_x => _x.HP).ToList();
            var firstShip = arrys.FirstOrDefault();

            arrys = arrys.Where(_x=> firstShip.HP == _x.HP );
            if (arrys.Count() == 1) {
                uid = firstShip.UID;
            }
            return uid;
        }

        /// <summary>
        /// Removes the caster itself; if exactly one ship is left, that ship is chosen.
        /// </summary>
        string order_3(ref IEnumerable<ControllerShip> arrys) { // myShip == table[n] ? 버림 :유지(중복됨) 
            string retUid = string.Empty;
            arrys = arrys.Where(x => ParentShip.UID != x.UID);
            if (arrys.Count() == 1) {
                retUid = arrys.FirstOrDefault().UID;
            }
            return retUid;
        }

        /// <summary>
        /// Takes the ship with the smallest Position from whatever is left. An empty list returns
        /// empty, and the caster then heals itself.
        /// </summary>
        string order_4(ref IEnumerable<ControllerShip> arrys) { // 전열에 배치된 순서
            string uid = string.Empty;

            arrys = arrys.OrderBy(x => x.Position);
            if (arrys.Count() > 0) {
                uid = arrys.FirstOrDefault().UID;
            } 
            return uid;
        }

        /// <summary>
        /// Keeps only live ships on the caster's team. A single survivor is chosen directly;
        /// otherwise order_1 to order_4 run in turn until one returns a UID, with the caster as the
        /// last fallback.
        /// </summary>
        string GetSortedTargetUIDForHealing(IEnumerable<ControllerShip> table) {
            string targetUid = string.Empty;
            var retTable = table.Where(_x => _x.myTeam == ParentShip.myTeam && _x.eState == ControllerShip.eSTATE.LIVE); // 적, 죽음 제외한 우리편만

            if (retTable.Count() == 0) {
                return targetUid;
            }

            int count = retTable.Count();
            if (count == 1) { // 자신만 살아남았을 경우, 자힐
                targetUid = retTable.FirstOrDefault().UID;
                return targetUid;
            }

            targetUid = order_1(ref retTable);
            if (string.IsNullOrEmpty(targetUid)) {

                targetUid = order_2(ref retTable);
                if (string.IsNullOrEmpty(targetUid)) {

                    targetUid = order_3 (ref retTable);
                    if (string.IsNullOrEmpty(targetUid)) {

                        targetUid = order_4 (ref retTable);
                        if (string.IsNullOrEmpty(targetUid)) {

                            targetUid = ParentShip.UID;
                        }
                    }
                }
            }
            return targetUid;
        }
    }
}
