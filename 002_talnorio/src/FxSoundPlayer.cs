/*
 * At Start, publishes one effect-sound message per non-looping AudioSource that Awake found under
 * this object, so the effect sound manager plays each clip once. Looping sources and null entries
 * are skipped.
 */
using UnityEngine;
using UniRx;

public class FxSoundPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioSource[] listAudioSource;

    private void Awake()
    {
        FindAudioSource();
    }

    private void Start()
    {
        PlaySoundOnStart();
    }

    private void FindAudioSource()
    {
        // Replaces any inspector-assigned array, so serialized entries are overwritten.
        listAudioSource = GetComponentsInChildren<AudioSource>();
    }

    private void PlaySoundOnStart()
    {
        for( int i = 0; i <listAudioSource.Length; i++ )
        {
            AudioSource tempAudioSource = listAudioSource[i];

            if (tempAudioSource == null)
            {
                continue;
            }


            //  ループ以外は１回は音を出す.
            if (tempAudioSource.loop == false)
            {
                MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound() { audioClip = tempAudioSource.clip });
            }
        }
    }

}
