using UniRx;
using UnityEngine;

/// <summary>
/// Aim marker that plays its child UITweeners at a given position and despawns after 0.4 seconds.
/// </summary>
public class MiniGame2_TargetAim : MonoBehaviour
{
    private UITweener[] listTween;

    private void Awake()
    {
        //트윈 위치와 인덱스 순으로 넣어주기.
        listTween = GetComponentsInChildren<UITweener>();
    }

    /// <summary>
    /// 타겟 위치 세팅
    /// </summary>
    /// <param name="_targetPos"></param>
    public void SetTargetPos(Vector3 _targetPos)
    {
        gameObject.SetActive(true);
        transform.localPosition = _targetPos;
        
        PlayTween();
    }

    /// <summary>
    /// 유아이 트윈 위치 값이 높은 것이 위로 표시되게 세팅되어있음
    /// </summary>
    private void PlayTween()
    {
        float endTime = .0f;
        for(int i=0; i<listTween.Length; i++)
        {
            UITweener tempTween = listTween[i];
            if(tempTween == null)
            {
                continue;
            }

            tempTween.ResetToBeginning();
            tempTween.PlayForward();

            // endTime collects the longest duration plus delay of the tweens, but the despawn
            // below uses the fixed 0.4 seconds instead.
            float tempTimer = tempTween.duration + tempTween.delay;
            if (endTime < tempTimer) endTime = tempTimer;
        }

        // Restarting the timer gives a reused marker its full 0.4 seconds.
        if(IsInvoking("DespawnTargetAim") ==true)
        {
            CancelInvoke("DespawnTargetAim");
        }
        Invoke("DespawnTargetAim",0.4f);
    }

    /// <summary>
    /// 사용을 완료하면 오려놨던 폴링매니저에 다시 넣어준다.
    /// </summary>
    private void DespawnTargetAim()
    {
        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_DespawnToPool()
        {
            own = gameObject,
            type = MiniGame2_PoollingManager.ObjType.TargetAim
        });
    }
}
