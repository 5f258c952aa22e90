/*
 * Laser beam projectile. MoveProjectile grows a LineRenderer from the barrel, or from the turret
 * when there is no barrel, toward the target or a fixed miss point, while the projectile's own
 * position follows the beam tip. OnHit and OnMissfired both start co_fadeWidth, which spawns the
 * hit or miss effect. That coroutine keeps the beam tracking both ends for one stretch, then
 * narrows it to zero width over a second stretch, then calls OnDispose, which destroys the object.
 * The accumTime field is reset and reused by each of these phases in turn.
 */
using UnityEngine;
using System.Collections;
using talnorio.Battle.Skill;

namespace talnorio.Battle
{
    public class ControllerProjectileLaser : ControllerProjectileBase
    {
        /// <summary>
        /// Found in children in Awake; position 0 is the beam start and position 1 its end.
        /// </summary>
        LineRenderer lineRenderer = null;
        NodeLaser turret = null;
        Transform targetTr = null;
        /// <summary>
        /// Computed once in MoveProjectile when the shot misses, and reused by the fade so the beam
        /// stays on the same miss point.
        /// </summary>
        Vector3 missFirePos = Vector3.zero;
        bool isAdvance = false;

		[SerializeField]
        float Width = 3.0f;

        [SerializeField]
        public float fadeWidthDuration = 1.0f;

        /// <summary>
        /// The target's offset, taken once per shot and added to the target transform's position
        /// for the beam end.
        /// </summary>
        Vector3 randPos = Vector3.zero;

        /// <summary>
        /// Forces SkillType to LASER whatever the prefab holds.
        /// </summary>
        protected virtual void Awake()
        {
            base.Awake();
            lineRenderer = GetComponentInChildren<LineRenderer>();
            SkillType = SkillBase.SkillType.LASER;
        }

		protected override void initColor()
		{
			base.initColor ();
		}

		/// <summary>
		/// Each phase lasts twice fadeWidthDuration; with 1.0 that is 2 s of tracking and 2 s of
		/// narrowing. Both loops stop early if the turret info or target becomes null.
		/// </summary>
		IEnumerator co_fadeWidth(bool isHit)
        {
            var turret = (NodeLaser)turretInfo;
            var target = parentShip.TargetShip;

            if (isHit)
            {
                var dir = this.transform.position - target.transform.position;
                var dist = dir.magnitude;
                dir.Normalize();

                var fx = Instantiate(prefab_bombFX) as GameObject;

                // A ControllerSyncDecalColor on this object takes the beam colour.
                var ctrlSyncColor = GetComponent<ControllerSyncDecalColor>();
                if (ctrlSyncColor != null)
                {
                    ctrlSyncColor.clr = turret.beamColor;
                }
                fx.transform.parent = scene_battle.Instance.node_fx;
                fx.transform.position = this.transform.position;
                // The hit effect lives as long as its first particle system's main duration.
                Destroy(fx, fx.GetComponentInChildren<ParticleSystem>().main.duration);
            }
            else
            {
                MakeWaveFX();
            }
            var tmpLineDecreaseDuration = fadeWidthDuration * 2.0f;
            accumTime = 0;
            var startPos = lineRenderer.GetPosition(0);
            var endPos = lineRenderer.GetPosition(1);

            if (target != null && turret != null)
            {
                var w = new WaitForFixedUpdate();
                while (accumTime < tmpLineDecreaseDuration && turretInfo != null && target != null)
                {
                    if (tranBarrel == null)
                    {
                        startPos = turretInfo.transform.position;
                    }
                    else
                    {
                        startPos = tranBarrel.position;
                    }

                    if (isMissFire)
					{
						endPos = missFirePos;
					}
					else
					{
                        if (targetTr == null)
                        {
                            targetTr = parentShip.TargetShip.GetTargetTrans();
                        }
						endPos = targetTr.position + randPos;
						// When the vertical gap is under 20 units, the end is pinned to the start
						// height so the beam stays level. Example: start y 5 and target y 15 give
						// end y 5, but target y 40 keeps 40 plus the offset.
						if (Mathf.Abs (startPos.y - targetTr.position.y) < 20.0f)
						{
							endPos.y = startPos.y;
						}
					}
                    lineRenderer.SetPosition(0, startPos);
                    lineRenderer.SetPosition(1, endPos);

                    accumTime += Time.deltaTime;

                    yield return w;
                }

                accumTime = 0;
                while (accumTime < tmpLineDecreaseDuration && turretInfo != null && target != null)
                {
                    // Example: with Width 3 and a duration of 2, width is 1.5 at accumTime 1.
                    var per = Mathf.Lerp(Width, 0.0f, (accumTime / tmpLineDecreaseDuration));
                    lineRenderer.startWidth = per;
                    lineRenderer.endWidth = per;

                    if (tranBarrel == null)
                    {
                        startPos = turretInfo.transform.position;
                    }
                    else
                    {
                        startPos = tranBarrel.position;
                    }

                    if (isMissFire)
					{
						endPos = missFirePos;
					}
					else
					{
                        if (targetTr == null)
                        {
                            targetTr = parentShip.TargetShip.GetTargetTrans();
                        }
						endPos = targetTr.position + randPos;
						if (Mathf.Abs (startPos.y - targetTr.position.y) < 20.0f)
						{
							endPos.y = startPos.y;
						}
					}
                    lineRenderer.SetPosition(0, startPos);
                    lineRenderer.SetPosition(1, endPos);
                    accumTime += Time.deltaTime;
                    yield return w;
                }
            }

            // Disposed only once the fade has run: the object's destruction ends this coroutine.
            OnDispose();
            yield return null;
        }

        protected override IEnumerator MoveProjectile()
        {
            // With no target the beam is not drawn, and the shot goes on to its ending.
            if (parentShip.TargetShip == null) yield break;
            // This local targetTr is separate from the field; the fade coroutine fetches the field
            // on first use.
            var targetTr = parentShip.TargetShip.GetTargetTrans();
            randPos = parentShip.TargetShip.GetTargetTransOffset();
            turret = (NodeLaser)turretInfo;
            lineRenderer.startColor = turret.beamColor;
            lineRenderer.endColor = turret.beamColor;
            var path = new Vector3[2];
            var target = parentShip.TargetShip;
            var dirToTarget = targetTr.position - transform.position;
            var distance = dirToTarget.magnitude;
            dirToTarget.Normalize();

            accumTime = 0f;
            isAdvance = true;

            if (isMissFire)
			{
                missFirePos = GetMissFirePos(targetTr);
			}

            var collisionPos = targetTr.position;

            // Advances only while both ships are live and the tip fraction is at most 1; if either
            // ship dies, the beam stops growing where it is.
            while (isAdvance && accumTime <= 1.0f && parentShip.eState == ControllerShip.eSTATE.LIVE && target.eState == ControllerShip.eSTATE.LIVE)
            {
                if (tranBarrel == null)
				{
                    path[0] = turretInfo.transform.position;
				}
				else
				{
					path[0] = tranBarrel.position;
				}

                if (isMissFire)
				{
					path[1] = missFirePos;
				}
				else
				{
                    if (targetTr == null)
                    {
                        targetTr = parentShip.TargetShip.GetTargetTrans();
                    }
					path[1] = targetTr.position + randPos;
					if (Mathf.Abs (path[0].y - targetTr.position.y) < 20.0f)
					{
						path[1].y = path[0].y;
					}
				}

				var rateDistance = Vector3.Distance(path[0], path[1]);
                // Dividing SPEED by the current distance makes the tip move about SPEED units per
                // second whatever the beam length. It is recomputed each step because both ends
                // move. Example: SPEED 500 over 250 units adds 2 per second, so the beam reaches
                // in about 0.5 s.
                var speed = turretInfo.SPEED * (1.0f / rateDistance);
                accumTime += speed * Time.deltaTime;

                var endPos = Vector3.Lerp(path[0], path[1], accumTime);

                lineRenderer.startWidth = Width;
                lineRenderer.endWidth = Width;

                lineRenderer.SetPosition(0, path[0]);
                lineRenderer.SetPosition(1, endPos);

                // The projectile follows the tip, so the hit and miss effects appear where the
                // beam reached.
                this.transform.position = endPos;

                yield return new WaitForFixedUpdate();
            }

            yield return null;
        }

        protected override void MakeShootFX()
        {
            PlayFXFlyAudio();
            turret = (NodeLaser)turretInfo;
            // The muzzle effect is spawned at the projectile, parented to the turret, and removed
            // after one second.
            var fx = Instantiate(prefab_ShootFX, base.transform.position, base.transform.rotation) as GameObject;
            fx.transform.parent = turret.transform;
            Destroy(fx, 1.0f);
        }

        protected void MakeWaveFX()
        {
            // The miss effect sits under node_fx at the tip's x and z with y set to 0 in local
            // space.
            var missFireSFX = Instantiate(prefab_MissfireFX) as GameObject;
            var conSfx = missFireSFX.transform;
            conSfx.parent = scene_battle.Instance.node_fx;
            var tmpV = this.transform.position;
            tmpV.y = 0.0f;
            conSfx.localPosition = tmpV;
            conSfx.rotation = Quaternion.identity;
        }

        protected override bool OnHit(HitInfo hitInfo)
        {
            PlayFXAudio();
            StartCoroutine(co_fadeWidth(true));
            return true;
        }

        protected override void OnMissfired()
        {
            PlayFXAudio();
            // Same fade as a hit but with the wave effect and no impact burst; both paths dispose
            // only after the fade.
            StartCoroutine(co_fadeWidth(false));
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Destroying the GameObject also stops any coroutine still running on it.
            Destroy(this.gameObject, 0.0f);
        }
    }

}
