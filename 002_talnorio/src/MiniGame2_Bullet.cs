/*
 * Drives one falling bullet in the second minigame. SetGoalPosTarget tweens the bullet in a
 * straight line to its goal. The bullet leaves play in one of three ways: it is tapped, it reaches
 * the goal, or it touches an object tagged MiniGame2CleinField. Each path ends in
 * ReturnToPoolManager, which asks the pooling manager over MessageBroker to despawn the bullet
 * and, unless the game has reached GameEnd, to spawn an explosion effect where the bullet is. A
 * tap also spawns a guide arrow and a target aim and reports a score; a field hit reports a crash
 * instead.
 */
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class MiniGame2_Bullet : MiniGame2_BaseObject
{
    [SerializeField]
    private UIButton btnClick;

    private bool isTargetAimArrived = false;

    private void Awake()
    {
        // ThrottleFirst drops any further clicks within 0.5 seconds of the first one, so quick
        // repeated tapping cannot score one bullet several times.
        btnClick.OnClickAsObservable()
            .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
            .Subscribe(_x =>
            {
                ClickBullet();
            });
    }

    public override void SetGoalPosTarget(float _duration, Vector3 _startTarget, Vector3 _goalTarget)
    {
        base.SetGoalPosTarget(_duration, _startTarget, _goalTarget);

        Hashtable ht = new Hashtable();

        ht.Add("position", _goalTarget);
        ht.Add("time", _duration);
        ht.Add("delay", 0);
        ht.Add("looptype", iTween.LoopType.none);
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("islocal", true);
        // iTween calls ReturnToPoolManager by name on this object when the move ends, so a bullet
        // that runs its whole path is despawned with no other trigger.
        ht.Add("oncomplete", "ReturnToPoolManager");
        ht.Add("movetopath", true);
        
        iTween.MoveTo(gameObject, ht);
    }

    /// <summary>
    /// 게임 종료 체크
    /// </summary>
    /// <returns></returns>
    private bool CheckEndGame()
    {
        var pmMiniGame2 = (talnorio.Mainlobby.Page_MiniGame2_Manager)(talnorio.Mainlobby.scene_mainlobby.Instance.GetPageManager(talnorio.Mainlobby.PageName.MiniGame2));
        // With no MiniGame2 page manager the game counts as still running, so the explosion still
        // spawns.
        if (pmMiniGame2 == null)
        {
            return false;
        }

        return pmMiniGame2.CurGameStep == talnorio.Mainlobby.Page_MiniGame2_Manager.GameStep.GameEnd;
    }

    protected override void ReturnToPoolManager()
    {
        //게임 끝나면 이펙트 안뜨도록 체크
        if (CheckEndGame() == false)
        {
            MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_SpawnFromPool()
            {
                type = MiniGame2_PoollingManager.ObjType.ExplosionFX,
                targetPos = transform.localPosition
            });
        }
        base.ReturnToPoolManager();

        // The pooling manager answers this message by destroying the object, so nothing on this
        // bullet should be used after it.
        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_DespawnToPool()
        {
            own = gameObject,
            type = MiniGame2_PoollingManager.ObjType.Bullet
        });
    }

    private void ClickBullet()
    {
        // Stopping the tween first keeps its oncomplete callback from firing a second
        // ReturnToPoolManager.
        iTween.Stop(gameObject);

        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_SpawnFromPool()
        {
            type = MiniGame2_PoollingManager.ObjType.GuideArrow,
            targetPos = transform.localPosition
        });

        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_SpawnFromPool()
        {
            type = MiniGame2_PoollingManager.ObjType.TargetAim,
            targetPos = transform.localPosition
        });

        MessageBroker.Default.Publish(new talnorio.Mainlobby.Page_MiniGame2_Manager.Msg_CatchObjectToScore());

        ClearInvoke_ReturnToPoolManager();

        // After a tap the bullet stays frozen in place for 0.2 seconds before it is despawned. The
        // explosion then spawns at that frozen position, unless the game has ended.
        base.Invoke("ReturnToPoolManager", 0.2f);
    }

    protected override void CrashTarget()
    {
        base.CrashTarget();

        MessageBroker.Default.Publish(new talnorio.Mainlobby.Page_MiniGame2_Manager.Msg_CrashMyCleinField());

        ReturnToPoolManager();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("MiniGame2CleinField"))
        {
            // isCrashed is set only after CrashTarget returns. The Enter handler crashes without
            // checking the flag, while the Stay handler checks it, so a contact that lasts several
            // physics steps crashes just once there.
            CrashTarget();

            isCrashed = true;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("MiniGame2CleinField"))
        {
            if (isCrashed)
            {
                return;
            }

            CrashTarget();

            isCrashed = true;
        }
    }
}
