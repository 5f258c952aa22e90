/*
 * Shows a guide arrow that tweens from a tapped bullet's spot toward a goal and stretches as it
 * goes. On each tween update its sprite widens by the distance covered so far. A laser sound plays
 * at launch, and the finished tween despawns the arrow through the pooling manager.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class MiniGame2_GuideArrow : MiniGame2_BaseObject
{
    [SerializeField]
    private UISprite sprArrow;

    private Vector3 goalTarget;
    private int unitWidth;
    private int maxDistance;

    private void Awake()
    {
        // The sprite's width from the prefab is kept as the base width that is added to every
        // stretch.
        unitWidth = sprArrow.width;
    }

    public override void SetGoalPosTarget(float _duration, Vector3 _startTarget, Vector3 _goalTarget)
    {
        base.SetGoalPosTarget(_duration, _startTarget, _goalTarget);

        goalTarget = _goalTarget;
        // The distance is measured once at launch and truncated to whole units.
        maxDistance = (int)Vector3.Distance(transform.localPosition, goalTarget);

        Hashtable ht = new Hashtable();

        ht.Add("position", _goalTarget);
        ht.Add("time", _duration);
        ht.Add("delay", 0);
        ht.Add("onupdate", "myUpdateFunction");
        ht.Add("looptype", iTween.LoopType.none);
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("islocal", true);
        ht.Add("oncomplete", "ReturnToPoolManager");
        ht.Add("movetopath", true);

        iTween.MoveTo(gameObject, ht);

        MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound() { fileName = "LaserEffect" });
    }

    private void myUpdateFunction()
    {
        // Width is the distance travelled plus the base width. Starting 300 from the goal with a
        // base of 40, at 100 from the goal the width is (300 - 100) + 40 = 240, and it reaches 340
        // on arrival.
        sprArrow.width = (maxDistance- (int)Vector3.Distance(transform.localPosition, goalTarget))+ unitWidth;
    }

    protected override void ReturnToPoolManager()
    {
        base.ReturnToPoolManager();

        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_DespawnToPool()
        {
            own = gameObject,
            type = MiniGame2_PoollingManager.ObjType.GuideArrow
        });
    }
}
