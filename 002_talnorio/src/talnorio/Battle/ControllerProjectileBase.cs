/*
 * Drives one projectile fired by a ship's turret, from launch to impact or miss, and leaves
 * flight, effects and hit reactions to subclasses through virtual hooks. Callers set the turret
 * data and the parent ship, then call Play. Its coroutine rolls the miss chance, makes the launch
 * effect, runs the subclass's MoveProjectile and then resolves the outcome in CoEnding. During
 * flight, the trigger callbacks record the first valid hit in hitInfo, and CoEnding reads it to
 * choose between OnPreHit/OnHit and OnMissfired. A MsgDestroy broadcast disposes the projectile
 * early, either for every projectile or only for those of the sending ship.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using talnorio.Battle;
using talnorio.Battle.Pool;
using talnorio.Battle.Skill;
using talnorio.Battle.UI;
using talnorio.Global;
using UnityEngine.Rendering;

namespace talnorio.Battle
{
  public class ControllerProjectileBase : MonoBehaviour
  {
    // Prefab ----------------------
    [SerializeField]
    protected GameObject prefab_ShootFX;

    [SerializeField]
    protected GameObject prefab_bombFX;
    [SerializeField]
    protected GameObject prefab_MissfireFX;

    [SerializeField]
    protected AudioSource Eff_OnFly;

    [SerializeField]
    protected AudioSource Eff_OnDestroy;

    // -----------------------------
    protected Transform tranBarrel;
    protected Collider bc;
    protected ControllerShip parentShip;
    protected NodeTurretProjectile turretInfo;
    /// <summary>
    /// Progress along the flight path; the cannon subclass resets it to 0 and ends flight once it
    /// passes 1.
    /// </summary>
    protected float accumTime;

    protected float bombLen = 50f;
    protected float checkHitLen = 5f;
    protected Vector3 hitPos = Vector3.zero;

    public struct HitInfo
    {
      public ControllerShip ship;
      public Collider collider;
    }

    /// <summary>
    /// Holds the first recorded collision. While its collider is non-null, CoreOnTrigger ignores
    /// further contacts.
    /// </summary>
    protected HitInfo hitInfo;
    protected ControllerShip hitControllerShip;
    protected Transform targetTran;
    public class MsgDestroy { public GameObject sender; }

    public SkillBase.SkillType SkillType = SkillBase.SkillType.NONE;
    public bool isMissFire { get; private set; }

    /// <summary>
    /// Miss chance is missValue out of 10001 rolls. At accuracy 0.8, missValue is 200, so rolls
    /// 0–199 miss, about 2%. At accuracy 1, missValue is 0 and no roll misses.
    /// </summary>
    private void CheckMissfire()
    {
      int rand = UnityEngine.Random.Range(0, 10001);
      int missValue = (int)(1000f * (1f - this.parentShip.Accuracy()));

      this.isMissFire = (missValue <= rand) ? false : true;
    }

    protected virtual void Awake()
    {
      this.bc = GetComponent<Collider>();

      // A null sender disposes every live projectile, and a sender equal to the parent ship
      // disposes only that ship's projectiles; TakeUntilDestroy drops the subscription with this
      // object.
      MessageBroker.Default.Receive<MsgDestroy>()
        .TakeUntilDestroy(this.gameObject)
        .Subscribe(_x =>
        {
          if (_x.sender == null)
          {
            this.OnDispose();
          }
          else if (this.parentShip != null)
          {
            if (_x.sender == this.parentShip.gameObject)
            {
              this.OnDispose();
            }
          }
        });
    }

    public void SetTurretInfo(NodeTurretProjectile _turretInfo, Transform _tranBarrel = null)
    {
      this.turretInfo = _turretInfo;
      this.tranBarrel = _tranBarrel;
    }

    public void SetParentShip(ControllerShip ship)
    {
      this.parentShip = ship;
      // The parent ship is assigned first so the initColor hook can read it.
      this.initColor();
    }

    protected virtual void initColor()
    {
    }

    public void Play()
    {
      // A reused projectile may still have a flight running; stopping it keeps two flights from
      // moving the same object.
      if(this.coPlay != null)
      {
        StopCoroutine(this.coPlay);
        this.coPlay = null;
      }

      this.coPlay = StartCoroutine(CoPlay());
    }

    private Coroutine coPlay;

    private IEnumerator CoPlay()
    {
      // Re-enables the collider, since decoy and pooled reuse paths may have left it disabled.
      this.bc.enabled = true;

      if(Singleton<OptionManager>.Instance != null)
      {
        this.Eff_OnFly.gameObject.SetActive(true);
        MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound { audioClip = this.Eff_OnFly.clip });
      }

      // The miss roll must come before MoveProjectile, which reads isMissFire to pick its end
      // point.
      CheckMissfire();
      MakeShootFX();
      yield return MoveProjectile();
      yield return CoEnding();
    }

    private IEnumerator Start()
    {
      yield return null;
    }

    private IEnumerator CoEnding()
    {
      // With no recorded collider the shot counts as a miss. With a collider but no ship, only
      // OnHit runs. With a ship, damage is applied in OnPreHit, and a true OnHit clears the record
      // while a false one falls back to OnMissfired.
      if (this.hitInfo.collider != null)
      {
        if (this.hitInfo.ship == null)
        {
          this.OnHit(this.hitInfo);
        }
        else
        {
          this.OnPreHit(this.hitInfo);
          if (this.OnHit(this.hitInfo))
          {
            this.hitInfo.ship = null;
            this.hitInfo.collider = null;
          }
          else
          {
            this.OnMissfired();
          }
        }
      }
      else
      {
        this.OnMissfired();
      }

      yield return null;
    }

    protected virtual IEnumerator MoveProjectile()
    {
      yield return null;
    }

    protected virtual void MakeMissFireFX()
    {
    }

    protected virtual void MakeBombFX()
    {
    }

    protected virtual void MakeShootFX()
    {
    }

    protected virtual void OnDispose()
    {
      if (this.coPlay != null)
      {
        StopCoroutine(this.coPlay);
        this.coPlay = null;
      }
    }

    /// <summary>
    /// Damage amount and type come from the turret through ref parameters and are published as
    /// MsgDamage keyed by the two ships' UIDs, using the projectile's current position as the hit
    /// point.
    /// </summary>
    protected void OnHitDefault()
    {
      if (this.hitInfo.ship != null)
      {
        scene_battle.Instance.ShowKleinField(this.hitInfo.ship, this.gameObject.transform.position);

        int dmgDelta = 0;
        ControllerDamageText.TYPE dmgType = ControllerDamageText.TYPE.NORMAL;
        this.turretInfo.GetDMG(ref dmgDelta, ref dmgType);

        MessageBroker.Default.Publish(new ControllerShip.MsgDamage
        {
          dmgType = dmgType,
          dmgDelta = dmgDelta,
          FromShipUID = this.parentShip.UID,
          ToShipUID = this.hitInfo.ship.UID,
          hitPos = this.gameObject.transform.position,
        });
      }
    }

    protected virtual void OnPreHit(HitInfo other)
    {
      OnHitDefault();
    }

    protected virtual bool OnHit(HitInfo other)
    {
      return false;
    }

    protected virtual void OnMissfired()
    {
    }

    private void OnTriggerEnter_ship(Collider other)
    {
      // Components are cached by collider instance ID. On a first contact the lookup only fills
      // the cache and leaves component null, so the hit is handled on a later Enter or Stay call.
      int key = other.GetInstanceID();
      Component component = null;
      if(scene_battle.Instance.cacheComponent.ContainsKey(key))
      {
        component = scene_battle.Instance.cacheComponent[key];
      }
      else
      {
        var co = other.GetComponent<ControllerShip>();
        if (co != null)
          scene_battle.Instance.cacheComponent.Add(key, co);
        else
          scene_battle.Instance.cacheComponent.Add(key, other.GetComponent<ControllerDecoy>());
      }

      var ship = component as ControllerShip;
      if (ship != null)
      {
        // Only the parent's current target counts, and only when it is an enemy and alive; other
        // ships are passed through.
        if (ship == this.parentShip.TargetShip)
        {
          if (ship.myTeam != this.parentShip.myTeam)
          {
            if (ship.eState == ControllerShip.eSTATE.LIVE)
            {
              this.hitInfo.ship = ship;
              this.hitInfo.collider = other;
            }
          }
        }
      }
      else
      {
        ControllerDecoy decoy = component as ControllerDecoy;
        if (decoy != null)
        {
          if (decoy.myTeam != this.parentShip.myTeam)
          {
            // A decoy takes damage immediately, and the collider is switched off so no further
            // contacts arrive. hitInfo.collider is cleared afterwards, so CoEnding does not treat
            // the decoy as a pending hit.
            if (hitInfo.collider == null)
            {
              this.hitInfo.collider = other;
              this.hitInfo.ship = null;
              bc.enabled = false;

              int dmgDelta = 0;
              ControllerDamageText.TYPE dmgType = ControllerDamageText.TYPE.NORMAL;
              this.turretInfo.GetDMG(ref dmgDelta, ref dmgType);
              decoy.Damage(parentShip, dmgDelta);
              OnHit(this.hitInfo);
              this.hitInfo.collider = null;
            }
          }
        }
      }
    }

    private void OnTriggerEnter_shield(Collider other)
    {
      // Shield colliders sit under the ship, so the owning ship is searched upward from the
      // collider.
      ControllerShip ship = other.GetComponentInParent<ControllerShip>();
      if (this.parentShip.myTeam == ship.myTeam)
        return;

      this.hitInfo.collider = other;
      this.hitInfo.ship = ship;

      OnPreHit(this.hitInfo);
      if (OnHit(this.hitInfo))
      {
        this.hitInfo.collider = null;
        this.hitInfo.ship = null;
      }
    }

    private void CoreOnTrigger(Collider other)
    {
      // Once a hit is recorded, later contacts are ignored, so each flight resolves against one
      // collider.
      if (this.hitInfo.collider != null)
        return;

      if (other.gameObject == this.parentShip.gameObject)
        return;

      // Exceptions from the handlers are caught and discarded here, so a failing contact does not
      // stop the flight.
      try
      {
        switch (other.gameObject.tag)
        {
          case "TacticsShip":
            OnTriggerEnter_ship(other);
            break;

          case "TacticsColliderNegate":
          case "TacticsColliderKleinfield":
            OnTriggerEnter_shield(other);
            break;

          default:
            break;
        }
      }
      catch (Exception)
      {

      }
    }

    private void OnTriggerEnter(Collider other)
    {
      this.CoreOnTrigger(other);
    }

    /// <summary>
    /// Stay also routes here, so a target that was already overlapping, or uncached on entry, still
    /// registers.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
      this.CoreOnTrigger(other);
    }

    /// <summary>
    /// The horizontal direction and distance to the target are measured, and the shot lands 85–95%
    /// of the way along that direction from the parent. For example, a target 100 units away gives
    /// a landing point 85–95 units out, at the target's height.
    /// </summary>
    protected Vector3 GetMissFirePos(Transform targetShip)
    {
      Vector3 missFirePos = Vector3.zero;

      Vector3 startPos = this.parentShip.transform.position;
      startPos.y = 0;

      Vector3 targetPos = targetShip.position;
      targetPos.y = 0;

      Vector3 dir = targetPos - startPos;
      float distance = dir.magnitude;

      distance = distance * UnityEngine.Random.Range(0.85f, 0.95f);
      Vector3 shipPos = this.parentShip.transform.position;
      missFirePos = shipPos + (dir.normalized * distance);
      missFirePos.y = targetShip.position.y;

      if (missFirePos.y > 0)
      {
      }
      return missFirePos;
    }

    /// <summary>
    /// The child is looked up by name on every access.
    /// </summary>
    private Transform View { get { return this.transform.Find("View"); } }

    protected void SetVisible(bool isShow)
    {
      this.View.gameObject.SetActive(isShow);
    }

    protected void PlayFXFlyAudio()
    {
    }

    protected void PlayFXAudio()
    {
      if (scene_battle.Instance && scene_battle.Instance.node_fx)
      {
      }
      // Publishes the impact clip to the effect sound manager; the preceding condition does not
      // gate it.
      MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound { audioClip = this.Eff_OnDestroy.clip });
    }

    protected virtual void OnDestroy()
    {
    }

  }
} // namespace talnorio.Battle
