/*
 * Turns string-argument calls into voice or effect sound messages on the UniRx MessageBroker. The
 * partial variants parse start and end seconds from text and mark the message for partial play.
 */
using UnityEngine;
using UniRx;

public class TimelineSoundPlayer : MonoBehaviour
{
    public void PlaySound_Voice(string _FileName)
    {
		MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound() { fileName = _FileName, isPartialPlay = false });
    }

    public void PlaySoundPartial_Voice(string _FileName, string _startTime, string _endTime)
    {
        float startTime, endTime;
        startTime = endTime = 0;

        // float.TryParse writes 0 to the out value when parsing fails, so an unparsable start or
        // end time is sent as 0.
        float.TryParse(_startTime, out startTime);
        float.TryParse(_endTime, out endTime);

        MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSound() { fileName = _FileName, isPartialPlay = true, atStartTime = startTime, atEndTime = endTime });
    }

    public void PlaySound_Effect(string _FileName)
    {
		MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound() { fileName = _FileName, isPartialPlay = false });
    }

    public void PlaySoundPartial_Effect(string _FileName, string _startTime, string _endTime)
    {
        float startTime, endTime;
        startTime = endTime = -1f;

        // As in the voice variant, a failed parse overwrites the -1 default with 0.
        float.TryParse(_startTime, out startTime);
        float.TryParse(_endTime, out endTime);

		MessageBroker.Default.Publish(new EffectSoundManager.MsgEffectSound() { fileName = _FileName, isPartialPlay = true, atStartTime = startTime, atEndTime = endTime });
    }
}
