/*
 * Routes voice playback messages from the MessageBroker. Ordinary voice lines go through a
 * BaseSoundManager on the same object, set to the Voice sound type. Special-skill voices use a
 * separate AudioSource and their own coroutine, which loads the clip from the speech folder, plays
 * it at the voice volume and unloads it when it ends. Voice file names can also come from an SQL
 * query, either a single value or a random pick among several. Voice-volume changes are forwarded
 * to the BaseSoundManager.
 */
using System.Collections;
using System.Collections.Generic;
using talnorio.Global;
using talnorio.Global.Util;
using UniRx;
using UnityEngine;

public class VoiceSoundManager : Singleton<VoiceSoundManager>
{
    //일반 음성 컨트롤
    BaseSoundManager soundController;
    //특수기 발동 사운드용
    AudioSource audioSourceSpecialSkill;
    Coroutine coSpecialSkill;

    bool isInit;

    public class MsgVoiceSound : MsgSound { }
    public class MsgVoiceSound_SpecialSkill : MsgSound { }

    public class MsgVoiceSoundBySql
    {
        public bool randomResult;
        public string query = string.Empty;
    }

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        // Init is public and also runs from Awake. The flag keeps the components and the four
        // subscriptions from being set up twice.
        if (isInit) return;

        audioSourceSpecialSkill = this.transform.GetOrAddComponent<AudioSource>();
        audioSourceSpecialSkill.playOnAwake = false;

        soundController = this.transform.GetOrAddComponent<BaseSoundManager>();
        soundController.CurManagerType = SoundType.Voice;
        soundController.InitObj();

        MessageBroker.Default.Receive<MsgVoiceSound>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            _x.soundType = SoundType.Voice;
            PlaySound(_x);
        });

        //특수기 발동 보이스는..
        MessageBroker.Default.Receive<MsgVoiceSound_SpecialSkill>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            _x.soundType = SoundType.Voice;
            // Before a special-skill voice starts, ClearAllManagerSound is called and any
            // special-skill coroutine still running is stopped, so only the newest one plays on
            // the dedicated source.
            BaseSoundManager.ClearAllManagerSound();
            if (coSpecialSkill != null)
            {
                StopCoroutine(coSpecialSkill);
                coSpecialSkill = null;
            }
            coSpecialSkill = StartCoroutine(PlayVoiceSpecialSkill(_x));
        });

        MessageBroker.Default.Receive<MsgVoiceSoundBySql>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            PlaySoundBySql(_x);
        });

        MessageBroker.Default.Receive<OptionManager.MsgVoiceVolume>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            ControllSoundVolume(_x.volume);
        });


        isInit = true;
    }

    public void PlaySound(MsgSound _x)
    {
        // Tells OptionManager that a voice is playing before handing the message to the
        // BaseSoundManager.
        Singleton<OptionManager>.Instance.SetVolumeEfx_PlayingVoice(true);
        soundController.PlaySound(_x);
    }

    IEnumerator PlayVoiceSpecialSkill(MsgVoiceSound_SpecialSkill _x)
    {
        // Exits without playing when there is no OptionManager, the file name is empty, or the
        // clip cannot be loaded.
        if (Singleton<OptionManager>.Instance == null) yield break;

        string filePath = string.Empty;
        if (string.IsNullOrEmpty(_x.fileName)) yield break;
        filePath = "Sound/Speech/ja_jp/" + _x.fileName;

        audioSourceSpecialSkill.clip = (AudioClip)ResMgr.Instance.Copy(filePath, typeof(AudioClip));
        if (audioSourceSpecialSkill.clip == null) yield break;

        audioSourceSpecialSkill.volume = Singleton<OptionManager>.Instance.Volume_Voice;
        audioSourceSpecialSkill.Play();

        // Polls every 0.1 seconds. The end-of-frame wait comes before the clip is stopped and its
        // resource unloaded.
        WaitForSeconds wfs = new WaitForSeconds(0.1f);
        while (audioSourceSpecialSkill.isPlaying)
        {
            yield return wfs;
        }
        yield return new WaitForEndOfFrame();

        if (audioSourceSpecialSkill.clip != null)
        {
            audioSourceSpecialSkill.Stop();
        }

        if (!string.IsNullOrEmpty(filePath))
        {
            ResMgr.Instance.Unload(filePath);
        }

        audioSourceSpecialSkill.clip = null;
    }

    void ControllSoundVolume(float _x)
    {
        soundController.ControllSoundVolume(_x);
    }

    public bool IsPlayingVoiceNow()
    {
        // Returns true as soon as any non-null tracer in the BaseSoundManager list is playing.
        // Null entries are skipped.
        var targetList = soundController.ListTracer;
        for (int i = 0; i < targetList.Count; i++)
        {
            SoundTracer _oTarget = targetList[i];
            if (_oTarget == null) continue;
            if (_oTarget.IsPlaying)
            {
                return true;
            }
        }

        return false;
    }

    void PlaySoundBySql(MsgVoiceSoundBySql _msg)
    {
        string fileName = string.Empty;

        if (_msg.randomResult)
        {
            List<string> listResult = new List<string>();
            SQLMainLobbyQuery.GetSQLData(_msg.query, ref listResult);

            // Null, empty and "0" results are dropped before the pick. For example, results a, 0,
            // empty and b leave a and b, and Random.Range(0, 2) then returns 0 or 1 because its
            // integer upper bound is exclusive.
            List<string> newListResult = new List<string>();
            for (int i = 0; i < listResult.Count; ++i)
            {
                string result = listResult[i];
                if (string.IsNullOrEmpty(result) || result.Equals("0"))
                    continue;

                newListResult.Add(result);
            }

            // When no usable result remains, nothing is played.
            if (newListResult.Count <= 0) return;

            int rand = UnityEngine.Random.Range(0, newListResult.Count);
            fileName = newListResult[rand];
        }
        else
        {
            // The single query value is passed on as it is.
            fileName = SQLMainLobbyQuery.GetSQLData_One_ToString(_msg.query);
        }

        PlaySound(new MsgVoiceSound() { fileName = fileName});
    }
}
