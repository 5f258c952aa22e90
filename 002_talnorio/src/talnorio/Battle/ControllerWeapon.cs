/*
 * Aims and gates a ship's weapon mount. On wake it finds the owning ControllerShip, links each
 * turret node back to this controller and pairs barrel nodes with turrets by index. Each frame it
 * turns the core node toward the ship's current target on the horizontal plane, except for missile
 * and torpedo mounts, which are not rotated here. IsCanShootDegree lets turrets ask whether the
 * target lies inside the firing arc the ship reports for the first turret's skill type.
 */
using UnityEngine;

namespace talnorio.Battle {
    public class ControllerWeapon : MonoBehaviour {
        [Tooltip("무기중점 노드 : 이걸로 무기회전")]
        public GameObject coreNode = null;

        [Tooltip("무기포신 노드 : 여기서 발사")]
        public GameObject[] barrelNode = null;

        [Tooltip("발사 클래스 오브젝트")]
        public NodeTurretBase[] nodeTurretBase = null;

        /// <summary>
        /// Cached transforms of the turret nodes, filled in Awake in the same order as
        /// nodeTurretBase.
        /// </summary>
        Transform[] tranNodeTurretBase = null;

        ControllerShip controllerShip = null;
        Transform coreTran = null;

        /// <summary>
        /// Firing arc in degrees, fetched from the ship on the first IsCanShootDegree call that
        /// gets past the missile and torpedo check; -1 means not fetched yet.
        /// </summary>
        int weaponTargetAngle = -1;
        Quaternion tmp = Quaternion.identity;
        Vector3 ForwardVector = Vector3.forward;

        void Awake()
        {
            controllerShip = GetComponentInParent<ControllerShip>();

            if (coreNode != null) {
                coreTran = coreNode.transform;
            }
            else {
                coreTran = null;
            }

            // With no turrets set in the inspector, the turret component on this same object
            // becomes the single entry, so later code can index [0].
            if (nodeTurretBase == null || nodeTurretBase.Length == 0) {
                nodeTurretBase = new NodeTurretBase[1];
                nodeTurretBase[0] = gameObject.GetComponent<NodeTurretBase>();
            }
            if (nodeTurretBase.Length > 0) {
                tranNodeTurretBase = new Transform[nodeTurretBase.Length];
                for (int i = 0; i < nodeTurretBase.Length; i++) {
                    nodeTurretBase[i].CurrControllerWeapon = this;
                    tranNodeTurretBase[i] = nodeTurretBase[i].gameObject.transform;
                }
            }

            // Barrels are paired with turrets by index, so they are assigned only when both arrays
            // have the same length; otherwise no barrel is set from here.
            if (barrelNode == null || barrelNode.Length == 0 || barrelNode.Length != nodeTurretBase.Length) {
                return;
            }

            for (int i = 0; i < barrelNode.Length; i++) {
                nodeTurretBase[i].TranBarrel = barrelNode[i].transform;
            }
        }

        Vector3 GetForwardVector()
        {
            return transform.forward;
        }

        /// <summary>
        /// Unit direction from this mount to the target ship; with no ship or no target it falls
        /// back to this mount's forward direction.
        /// </summary>
        Vector3 GetTargetVector()
        {
            Vector3 vTarget = Vector3.zero;

            if (controllerShip != null && controllerShip.TargetShip != null) {
                vTarget = (controllerShip.TargetShip.transform.position - transform.position);
            }
            else {
                vTarget = transform.forward * 100;
            }

            return vTarget.normalized;
        }

        Vector3 GetForwardVector_legacy()
        {
            if (tranNodeTurretBase == null || tranNodeTurretBase.Length == 0) {
                return Vector3.zero;
            }
            if (tranNodeTurretBase.Length == 2) {
                Vector3 vPos1 = tranNodeTurretBase[0].position + (tranNodeTurretBase[1].position - tranNodeTurretBase[0].position) / 2.0f;
                Vector3 vPos2 = Vector3.zero;
                vPos2 = coreNode.transform.position;
                return (vPos1 - vPos2).normalized;
            }

            return tranNodeTurretBase[0].transform.forward.normalized;
        }

        Vector3 GetTargetVector_legacy()
        {
            Vector3 target = Vector3.zero;
            target = controllerShip.GetTargetPos();

            return (target-tranNodeTurretBase[0].transform.position).normalized;
        }

        /// <summary>
        /// Missile and torpedo turrets always pass. For the rest the arc comes from the ship, and 0
        /// or 180 also always pass. Otherwise the angle between forward and the target direction is
        /// compared with the arc: with an arc of 45, a target 60 degrees off gives 60 &gt; 45 and
        /// 60 &lt; 315, so false, while a target 30 degrees off passes.
        /// </summary>
        public bool IsCanShootDegree()
        {
            if (nodeTurretBase.Length == 0) {
                return false;
            }

            if (nodeTurretBase[0].SkillType == Skill.SkillBase.SkillType.MISSILE 
                || nodeTurretBase[0].SkillType == Skill.SkillBase.SkillType.TORPEDO) {
                
                return true;
            }

            

            if (weaponTargetAngle == -1) {
                weaponTargetAngle = controllerShip.GetWeaponTargetAngle(nodeTurretBase[0].SkillType);
            }

            if (weaponTargetAngle == 0 || weaponTargetAngle == 180) {
                return true;
            }

            Vector3 forward = GetForwardVector();
            Vector3 target = GetTargetVector();

            // Vector3.Angle 값 체크
            // angle 값 0~180 : target 위치에 따라서 증가, 진행방향에서 target 이동해도 증가
            // n의 박스형 범위
            float angle = Vector3.Angle(transform.forward, target);
            if (angle > weaponTargetAngle && angle < 360 - weaponTargetAngle) {
                return false;
            }

            return true;
        }

        // From = my ship , mTo = target ship
        public float GetAngleTo360(Vector3 vFrom, Vector3 vTo)
        {
            float dx = vTo.x - vFrom.x;
            float dz = vTo.z - vFrom.z;

            float angleDegree = Mathf.Atan2(dz, dx);
            float angleAtan2 = angleDegree * 180 / Mathf.PI;

            return Mathf.Abs(angleAtan2) * 2;
        }

        /// <summary>
        /// A target position of Vector3.zero is taken as no target, and the core node keeps its
        /// last rotation.
        /// </summary>
        void Update()
        {
            if (nodeTurretBase[0].SkillType ==  Skill.SkillBase.SkillType.MISSILE 
                || nodeTurretBase[0].SkillType == Skill.SkillBase.SkillType.TORPEDO) {
                
                return;
            }

            if (coreTran == null) {
                return;
            }

            Vector3 targetPos = controllerShip.GetTargetPos();
            if (targetPos == Vector3.zero) {
                return;
            } 

            LookTarget();
        }

        void LookTarget()
        {
            Vector3 targetPos = controllerShip.GetTargetPos();
            // The target's height is set to the core's own height, so LookAt only yaws the node
            // and never tilts it.
            targetPos.y = coreTran.position.y;
            coreTran.LookAt(targetPos);
        }
    }
}
