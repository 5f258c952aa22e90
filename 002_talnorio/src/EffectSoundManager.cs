/*
 * Plays effect sounds requested over the UniRx message broker and applies effect-volume changes.
 * Init attaches or reuses a BaseSoundManager in effect mode and subscribes to effect-sound and
 * effect-volume messages until this object is destroyed. The isInit flag makes later calls return
 * early, so Awake plus any explicit call never subscribe twice. Playback is skipped while either
 * the option manager or the voice manager singleton is missing.
 */
using UnityEngine;
using UniRx;
using talnorio.Global;

/// <summary>
///   効果音.
/// </summary>
public class EffectSoundManager : Singleton<EffectSoundManager>
{
    public class MsgEffectSound : MsgSound
    {

    }

    BaseSoundManager soundController;

    private bool isInit = false;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        if (isInit) return;

        soundController = this.transform.GetOrAddComponent<BaseSoundManager>();
        soundController.CurManagerType = SoundType.Effect;
        soundController.InitObj();
        MessageBroker.Default.Receive<MsgEffectSound>()
            .TakeUntilDestroy(this)
            .Subscribe(_x =>
            {
                // Overrides whatever type the publisher set, so every message on this channel
                // plays as an effect.
                _x.soundType = SoundType.Effect;
                PlaySound(_x);
            });
        MessageBroker.Default.Receive<OptionManager.MsgFxVolume>().TakeUntilDestroy(this).Subscribe(_x => ControllSoundVolume(_x.volume));


        isInit = true;
    }

    public void PlaySound(MsgSound _x)
    {
        if( Singleton<OptionManager>.Instance == null )
        {
            return;
        }

        if (Singleton<VoiceSoundManager>.Instance == null)
        {
            return;
        }

        //  もしボイスが再生中だった場合、SEの音量を0にする.
        Singleton<OptionManager>.Instance.SetVolumeEfx_PlayingVoice(Singleton<VoiceSoundManager>.Instance.IsPlayingVoiceNow());




        soundController.PlaySound( _x );
    }

    void ControllSoundVolume(float _x)
    {
        soundController.ControllSoundVolume(_x);
    }
}
