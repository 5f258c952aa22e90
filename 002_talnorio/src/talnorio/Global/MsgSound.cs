/*
 * Message payload that describes a sound to play by type, file name or clip, optionally over a
 * start-to-end time range.
 */
using UnityEngine;


namespace talnorio.Global
{
    public class MsgSound
    {
        public SoundType soundType;

        public string fileName = string.Empty;
        public AudioClip audioClip;

        public bool isPartialPlay = false;
        public float atStartTime = -1.0f;
        public float atEndTime = -1.0f;
    }
}
