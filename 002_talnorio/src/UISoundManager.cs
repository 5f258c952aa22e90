/*
 * Plays UI sound clips on a single AudioSource in response to MsgUISound messages and follows
 * effect-volume changes from OptionManager.MsgFxVolume. Both subscriptions end when this object is
 * destroyed.
 */
using System.Collections;
using talnorio.Global;
using talnorio.Global.Util;
using UniRx;
using UnityEngine;

public class UISoundManager : Singleton<UISoundManager>
{
    AudioSource audioSource;

    public class MsgUISound : MsgSound { }

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        audioSource = this.transform.GetOrAddComponent<AudioSource>();
        MessageBroker.Default.Receive<MsgUISound>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            PlaySound(_x);
        });

        MessageBroker.Default.Receive<OptionManager.MsgFxVolume>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            ControllSoundVolume(_x.volume);
        });
    }

    public void PlaySound(MsgSound _x)
    {
        // Nothing plays until an OptionManager instance exists, because the volume is read from
        // it.
        if (Singleton<OptionManager>.Instance == null) return;

        string filePath = string.Empty;
        // A message without a clip replays the clip the source already holds. If the source has no
        // clip either, the method returns.
        if (_x.audioClip != null)
        {
            audioSource.clip = _x.audioClip;
        }

        if (audioSource.clip == null) return;

        // The volume is read again from Volume_Efx on every play, so it matches the option even if
        // no MsgFxVolume message has arrived.
        audioSource.volume = Singleton<OptionManager>.Instance.Volume_Efx;
        audioSource.Play();
        if (!string.IsNullOrEmpty(filePath)) StartCoroutine(UnloadSound(filePath));
    }

    /// <summary>
    /// Polls every 0.1 seconds until the source stops, waits for the end of the frame, then unloads
    /// the given resource path and clears the clip.
    /// </summary>
    IEnumerator UnloadSound(string _filePath)
    {
        WaitForSeconds wfs = new WaitForSeconds(0.1f);
        while (audioSource.isPlaying)
        {
            yield return wfs;
        }
        yield return new WaitForEndOfFrame();

        if (!string.IsNullOrEmpty(_filePath))
        {
            ResMgr.Instance.Unload(_filePath);
        }

        audioSource.clip = null;
    }

    void ControllSoundVolume(float _volume)
    {
        audioSource.volume = _volume;
    }
}
