using UniRx;
using UnityEngine;

/// <summary>
/// Explosion effect that plays its child particles at a given position and despawns itself after
/// two seconds.
/// </summary>
public class MiniGame2_ExplosionFX : MonoBehaviour
{

    /// <summary>
    /// 이펙트 활성화 하면서 터질 위치 전달 받음.
    /// </summary>
    /// <param name="_targetPos"></param>
    public void SetTargetPos(Vector3 _targetPos)
    {
        gameObject.SetActive(true);
        transform.localPosition = _targetPos;

        PlayTween();

        MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound() { fileName = "ExplosionEffect" });
    }

    /// <summary>
    /// 떨어지는 총알이 도착하고 이펙트가 돌고 있다가 끝나면 비활성화 
    /// </summary>
    private void PlayTween()
    {
        ParticleSystem[] listTween = GetComponentsInChildren<ParticleSystem>();
        for(int i=0; i<listTween.Length; i++)
        {
            // Simulate(0) rewinds each particle system, so a reused effect starts from the
            // beginning.
            listTween[i].Simulate(0.0f);
            listTween[i].Play();
        }

        // Restarting the timer means a replay gets a full two seconds before the despawn.
        if(IsInvoking("DespawnTargetAim") == true)
        {
            CancelInvoke("DespawnTargetAim");
        }
        Invoke("DespawnTargetAim", 2.0f);
    }

    /// <summary>
    /// 사용을 완료하면 오려놨던 폴링매니저에 다시 넣어준다.
    /// </summary>
    private void DespawnTargetAim()
    {
        MessageBroker.Default.Publish(new MiniGame2_PoollingManager.Msg_DespawnToPool()
        {
            own = gameObject,
            type = MiniGame2_PoollingManager.ObjType.ExplosionFX
        });
    }
}
