/*
 * Flies a cannon shell along a curved three-point path toward the parent ship's target, or toward
 * a short landing spot on a missfire, and plays pooled particle effects for launch, impact and
 * miss. Static pools for the three effects are created by the first instance's Awake. They are
 * disposed and nulled when any instance is destroyed, and the next Awake recreates them. Hits and
 * misses end the same way: play the effect, stop the coroutine, return the shell to NodeCannon's
 * pool, then play the impact sound.
 */
using UnityEngine;
using System.Collections;
using talnorio.Battle.Pool;
using UniRx;

namespace talnorio.Battle
{
  public class ControllerProjectileCannon : ControllerProjectileBase
  {
    private NodeCannon turret;
      private Rigidbody rbody;
      private MotionPath mp;

      /// <summary>
      /// Shared by all cannon shells; effect return callbacks use ?. because these may be nulled by
      /// OnDestroy while effects still play.
      /// </summary>
      private static PoolFX poolShootFX = null;
      private static PoolFX poolMissFireFX = null;
      private static PoolFX poolBombFX = null;

      protected override void Awake()
    {
      base.Awake();
            this.mp = this.gameObject.AddComponent<MotionPath>();
            this.rbody = GetComponent<Rigidbody>();
      if (poolShootFX == null)
      {
        poolShootFX = new PoolFX("shoot_cannon", scene_battle.Instance.node_fx, this.prefab_ShootFX.GetComponent<ParticleAutoDestroy>());
      }

      if (poolMissFireFX == null)
      {
        poolMissFireFX = new PoolFX("missfire_cannon", scene_battle.Instance.node_fx, this.prefab_MissfireFX.GetComponent<ParticleAutoDestroy>());
      }

      if (poolBombFX == null)
      {
        poolBombFX = new PoolFX("bomb_cannon", scene_battle.Instance.node_fx, this.prefab_bombFX.GetComponent<ParticleAutoDestroy>());
      }
    }

    protected override IEnumerator MoveProjectile()
    {
      this.turret = (NodeCannon)this.turretInfo;
      // The target is dereferenced only after the null check below.

      Vector3[] path = new Vector3[3];

      // With no target, no path is built and the shell stays put; CoEnding then resolves it,
      // normally as a miss.
      var targetShip = this.parentShip.TargetShip;
      if (targetShip != null)
      {
        var targetTr = targetShip.GetTargetTrans();
        var randPos = targetShip.GetTargetTransOffset();
        Vector3 dirToTarget = (targetTr.position + randPos) - this.transform.position;

        float distance = dirToTarget.magnitude;
        dirToTarget.Normalize();

        accumTime = 0;
        path[0] = this.transform.position;

        if (this.isMissFire)
        {
          // 미스파이어
          var pos = GetMissFirePos(targetTr);
          var dir = pos - this.transform.position;
          distance = dir.magnitude;
          dir.Normalize();

          // The middle control point lies 75% along the straight line to the end point, which
          // shapes the MotionPath curve.
          path[1] = this.transform.position + (dir * distance * 0.75f);
          path[2] = pos;
        }
        else
        {
          // 정상 발송

          path[1] = this.transform.position + (dirToTarget * distance * 0.75f);

          if (targetTr == null)
          {
            targetTr = this.parentShip.TargetShip.GetTargetTrans();
          }
          path[2] = targetTr.position + randPos;
        }

        this.mp.controlPoints = path;
        this.mp.Rebuild();

        var rateDistance = Vector3.Distance(path[0], path[2]);
        // Dividing by the path length lets accumTime reach 1 after distance/SPEED seconds. For
        // example, SPEED 200 over 100 units gives 2 per second, so the flight lasts about 0.5 s.
        var speed = this.turret.SPEED * (1.0f / rateDistance);

        // Flight stops early when either ship is no longer live, and CoEnding then resolves
        // whatever hit was recorded.
        while (accumTime <=1.0f
                    && this.parentShip != null && this.parentShip.eState == ControllerShip.eSTATE.LIVE
                    && targetShip != null && targetShip.eState == ControllerShip.eSTATE.LIVE)
        {
          this.transform.localPosition = this.mp.PointOnNormalizedPath(accumTime);
          this.transform.forward = this.mp.NormalOnNormalizedPath(accumTime);
          accumTime += speed * Time.deltaTime;
          yield return new WaitForFixedUpdate();
        }
      }

      yield return null;
    }

    protected override void MakeShootFX()
    {
      this.PlayFXFlyAudio();

      var fx = poolShootFX.Rent();
      fx.transform.position = this.transform.position;
      fx.transform.rotation = Quaternion.identity;
      fx.Play((_x) =>
      {
        poolShootFX?.Return(_x);
      });
    }

    protected override void MakeBombFX()
    {
      var fx = poolBombFX.Rent();
      fx.transform.position = this.transform.position;
      fx.transform.rotation = Quaternion.identity;
      fx.Play((_x) =>
      {
        poolBombFX?.Return(_x);
      });
    }

    protected override void MakeMissFireFX()
    {
      var fx = poolMissFireFX.Rent();
      fx.transform.position = this.transform.position;
      fx.transform.rotation = Quaternion.identity;
      fx.Play((_x) =>
      {
        poolMissFireFX?.Return(_x);
      });
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      // Hands the shell back to the cannon pool for reuse instead of destroying it.
      NodeCannon.poolCannon.Return(this);
    }

    protected override bool OnHit(HitInfo hitInfo)
    {
      MakeBombFX();
      OnDispose();
      PlayFXAudio();
      // Returning true tells the base to clear hitInfo instead of also running the missfire path.
      return true;
    }

    protected override void OnMissfired()
    {
      MakeMissFireFX();
      OnDispose();
      PlayFXAudio();
    }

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
  }
}
