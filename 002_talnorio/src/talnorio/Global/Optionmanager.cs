/*
 * Keeps the player's alarm toggles, quality flags and four volume levels, and stores them as one
 * JSON string in PlayerPrefs. Awake first replaces the default volumes and the effect-reduction
 * factor with common_info rows from SQL. Start waits until databox.Core.data has entries. It then
 * runs LoadData, which discards saved options when the stored version differs from curOptionVer,
 * reads each saved value over its default, applies every value through the setters and saves. The
 * volume setters push levels to AudioListener and NGUITools and publish UniRx messages that other
 * components subscribe to.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using arpeggio.Common;
using arpeggio.net;
using arpeggio.OrgNGUI;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using talnorio.Global.LocalData;

namespace talnorio.Global
{
    public class OptionManager : Singleton<OptionManager>
    {
        /// <summary>
        /// SetAlram handles only All through Event; None changes no flag.
        /// </summary>
        public enum AlramType
        {
            None = -1,
            All = 0,
            Miner,
            Reward,
            Event,
        }

        /// <summary>
        /// None falls through SetVolume's switch and changes nothing.
        /// </summary>
        public enum VolumeType
        {
            None = -1,
            All = 0,
            Bgm,
            Efx,
            Voice,
        }

        /// <summary>
        /// 체크 하려는 옵션 버전 세팅
        /// </summary>
        public int curOptionVer = 2;

        /// <summary>
        /// These initial values last only until LoadData runs, because it assigns every flag from
        /// its own defaults or from saved data.
        /// </summary>
        private bool isAlram_All = true;
        private bool isAlram_Miner = true;
        private bool isAlram_Reward = true;
        private bool isAlram_Event = true;
        private bool isLowQualityMode;
        private bool isPlaySceneBattleStart;

        /// <summary>
        /// These are the last applied levels. SetVolume stores them unclamped, while
        /// AudioListener.volume expects 0 to 1.
        /// </summary>
        private float volume_All = 1f;
        private float volume_Bgm = 0.5f;
        private float volume_Efx = 0.5f;
        private float volume_Voice = 0.5f;

        private float volume_Efx_origin = 0.5f; //보이스 재생시 변수로 활용해야함.
        /// <summary>
        /// Effect level used while a voice plays, equal to the effect level times
        /// UNIT_REDUCE_EFX_VOLUME. For example, 0.5 * 0.8 = 0.4.
        /// </summary>
        private float volume_Efx_PlayingVoice = 0.5f;

        /// <summary>
        /// LoadData falls back to these values when nothing is saved. SetData_FromSql may overwrite
        /// them from common_info before that.
        /// </summary>
        private float DEFAULT_VOLUME_ALL = 1.0f;
        private float DEFAULT_VOLUME_BGM = 0.5f;
        private float DEFAULT_VOLUME_VOICE = 1.0f;
        private float DEFAULT_VOLUME_EFFECT = 0.7f;

        /// <summary>
        /// Multiplier for the effect volume during voice playback. The common_info row
        /// effect_bg_volume can replace it.
        /// </summary>
        private float UNIT_REDUCE_EFX_VOLUME = 0.8f;

        /// <summary>
        /// PlayerPrefs key for the whole options JSON string.
        /// </summary>
        readonly string DATA_KEY_OPTION_INFO = "option_info";
        /// <summary>
        /// PlayerPrefs int key for the stored options version, compared with curOptionVer.
        /// </summary>
        readonly string OPTION_VER_CHECK_KEY = "optionVer";

        readonly string DATA_KEY_OPTION = "option";
        /// <summary>
        /// All saved options sit under this nested object, and the DATA_KEY_* names below are the
        /// fields inside it.
        /// </summary>
        readonly string DATA_KEY_SYSTEM = "system";
        readonly string DATA_KEY_ALRAM_ALL = "toggle_push_all";
        readonly string DATA_KEY_ALRAM_MINER = "toggle_push_miner";
        readonly string DATA_KEY_ALRAM_REWARD = "toggle_push_reward";
        readonly string DATA_KEY_ALRAM_EVENT = "toggle_push_event";
        readonly string DATA_KEY_LOWQUALITY_MODE = "toggle_low_quality_mode";
        readonly string DATA_KEY_PLAYSCEME_BATTLESTART = "toggle_playscene_battlestart";
        readonly string DATA_KEY_VOLUME_ALL = "volume_all";
        readonly string DATA_KEY_VOLUME_BGM = "volume_bgm";
        readonly string DATA_KEY_VOLUME_EFX = "volume_efx";
        readonly string DATA_KEY_VOLUME_VOICE = "volume_voice";

        /// <summary>
        /// Set only when LoadData finds saved options. optionSystemData is the system child that
        /// the Set*ValueFromData helpers read.
        /// </summary>
        private JObject optionData;
        private JToken optionSystemData;

        /// <summary>
        /// Payloads published through MessageBroker.Default when a volume changes, so subscribers
        /// can apply the new level.
        /// </summary>
        public class MsgBgmVolume
        {
            public float volume = 0f;
        }

        public class MsgVoiceVolume
        {
            public float volume = 0f;
        }

        public class MsgFxVolume
        {
            public float volume = 0f;
        }

        public bool IsAlram_All { get { return isAlram_All; } }
        public bool IsAlram_Miner { get { return isAlram_Miner; } }
        public bool IsAlram_Reward { get { return isAlram_Reward; } }
        public bool IsAlram_Event { get { return isAlram_Event; } }

        public bool IsLowQualityMode { get { return isLowQualityMode; } }
        public bool IsPlaySceneBattleStart { get { return isPlaySceneBattleStart; } }

        public float Volume_All { get { return volume_All; } }
        public float Volume_Bgm { get { return volume_Bgm; } }
        public float Volume_Efx { get { return volume_Efx; } }
        public float Volume_Voice { get { return volume_Voice; } }
        public float Volume_Efx_PlayingVoice { get { return volume_Efx_PlayingVoice; } }

        void Awake()
        {
            // Runs before the Start coroutine, so the SQL-provided defaults are in place before
            // LoadData reads them.
            SetData_FromSql();
        }

        /// <summary>
        /// 설정 옵션을 sql{common_info}에서 받아온다.
        /// </summary>
        private void SetData_FromSql()
        {
            // Each call keeps the field's built-in value when the row is missing or its value2 is
            // not a number.
            SetOrDefaultData_FromSql("setting_all_sound_volume", ref DEFAULT_VOLUME_ALL);
            SetOrDefaultData_FromSql("setting_bgm_volume", ref DEFAULT_VOLUME_BGM);
            SetOrDefaultData_FromSql("setting_voice_volume", ref DEFAULT_VOLUME_VOICE);
            SetOrDefaultData_FromSql("setting_effect_volume", ref DEFAULT_VOLUME_EFFECT);
            SetOrDefaultData_FromSql("effect_bg_volume", ref UNIT_REDUCE_EFX_VOLUME);
        }
        
        /// <summary>
        /// key값과 매치되는 sql쿼리 결과값을 ref로 전달한 변수에 넣는다.
        /// 값을 못받아오면 넣지 않고 함수를 종료한다.
        /// </summary>
        private void SetOrDefaultData_FromSql(string _key, ref float _defaultValue)
        {
            string _resultValue = string.Empty;
            try
            {
                // Single quotes in the key are doubled so the key stays one string literal inside
                // the query.
                _resultValue = SQLMainLobbyQuery.GetSQLData_One_ToString("select value2 from common_info where title = '" + _key.Replace("'", "''") + "'");
                // InvariantCulture parses "0.5" with a dot whatever the device locale. Any
                // exception from the query or the parse is swallowed before the assignment, so the
                // ref value stays unchanged.
                _defaultValue = float.Parse(_resultValue, CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
            }
            
        }

        /// <summary>
        /// Polls once per frame until databox.Core.data holds entries, then loads options exactly
        /// once.
        /// </summary>
        IEnumerator Start()
        {
            while (databox.Core.data.Count == 0)
            {
                yield return null;
            }
            LoadData();

            yield return null;
        }

        /// <summary>
        /// When the key is absent, the caller's value is left untouched, so saved JSON without that
        /// key keeps the default. This expects optionSystemData to be non-null.
        /// </summary>
        void SetBoolValueFromData(string key, ref bool value)
        {
            if (optionSystemData[key] == null)
            {
                return;
            }

            value = optionSystemData[key].Value<bool>();
        }

        void SetFloatValueFromData(string key, ref float value)
        {
            if (optionSystemData[key] == null)
            {
                return;
            }

            value = optionSystemData[key].Value<float>();
        }

        public void LoadData()
        {
            // On first run or after a version change, the saved JSON is removed, so every option
            // below falls back to its default.
            if (CheckDeleteOptionData())
            {
                if (PlayerPrefs.HasKey(DATA_KEY_OPTION_INFO))
                {
                    PlayerPrefs.DeleteKey(DATA_KEY_OPTION_INFO);

                    // Stamps the current version after deleting, so the next launch keeps the data
                    // written by SaveData.
                    PlayerPrefs.SetInt(OPTION_VER_CHECK_KEY, curOptionVer);
                    PlayerPrefs.Save();
                }
            }
            
            // These locals shadow the fields of the same name, so each call starts from these
            // defaults and not from the current state.
            bool isAlram_All = true;
            bool isAlram_Miner = true;
            bool isAlram_Reward = true;
            bool isAlram_Event = true;
            bool isLowQualityMode = false;
            bool toggle_playscene_battlestart = true;

            // Volume defaults come from the DEFAULT_* fields, which Awake may have updated from
            // SQL.
            float volume_All = DEFAULT_VOLUME_ALL;
            float volume_Bgm = DEFAULT_VOLUME_BGM;
            float volume_Efx = DEFAULT_VOLUME_EFFECT;
            float volume_Voice = DEFAULT_VOLUME_VOICE;

            if (PlayerPrefs.HasKey(DATA_KEY_OPTION_INFO))
            {
                var strOptionInfo = PlayerPrefs.GetString(DATA_KEY_OPTION_INFO);
                // Expects the saved string to be a JSON object with a system child. Only keys
                // present there override the defaults above.
                optionData = JObject.Parse(strOptionInfo);
                optionSystemData = optionData[DATA_KEY_SYSTEM];

                SetBoolValueFromData(DATA_KEY_ALRAM_ALL, ref isAlram_All);
                SetBoolValueFromData(DATA_KEY_ALRAM_MINER, ref isAlram_Miner);
                SetBoolValueFromData(DATA_KEY_ALRAM_REWARD, ref isAlram_Reward);
                SetBoolValueFromData(DATA_KEY_ALRAM_EVENT, ref isAlram_Event);
                SetBoolValueFromData(DATA_KEY_LOWQUALITY_MODE, ref isLowQualityMode);
                SetBoolValueFromData(DATA_KEY_PLAYSCEME_BATTLESTART, ref toggle_playscene_battlestart);

                SetFloatValueFromData(DATA_KEY_VOLUME_ALL, ref volume_All);
                SetFloatValueFromData(DATA_KEY_VOLUME_BGM, ref volume_Bgm);
                SetFloatValueFromData(DATA_KEY_VOLUME_EFX, ref volume_Efx);
                SetFloatValueFromData(DATA_KEY_VOLUME_VOICE, ref volume_Voice);
            }
            
            // Going through the setters instead of assigning fields also pushes the volumes to
            // audio and to subscribers.
            SetAlram(AlramType.All, isAlram_All);
            SetAlram(AlramType.Miner, isAlram_Miner);
            SetAlram(AlramType.Reward, isAlram_Reward);
            SetAlram(AlramType.Event, isAlram_Event);
            SetLowQualityMode(isLowQualityMode);
            SetPlaySceneBattleStart(toggle_playscene_battlestart);

            SetVolume(VolumeType.All, volume_All);
            SetVolume(VolumeType.Bgm, volume_Bgm);
            SetVolume(VolumeType.Efx, volume_Efx);
            SetVolume(VolumeType.Voice, volume_Voice);

            // Saves straight away, so the defaults and any keys missing from old data are written
            // to PlayerPrefs.
            SaveData();
        }

        /// <summary>
        /// Returns true when no version is stored, and stamps the current one in that case. It also
        /// returns true when the stored version differs, for example stored 1 against curOptionVer
        /// 2.
        /// </summary>
        private bool CheckDeleteOptionData()
        {
            if (!PlayerPrefs.HasKey(OPTION_VER_CHECK_KEY))
            {
                PlayerPrefs.SetInt(OPTION_VER_CHECK_KEY, curOptionVer);

                PlayerPrefs.Save();

                return true;
            }

            int oPTION_VER_CHECK_KEY_Value = PlayerPrefs.GetInt(OPTION_VER_CHECK_KEY);
            if (oPTION_VER_CHECK_KEY_Value != curOptionVer)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes every current field under the system object and overwrites the PlayerPrefs
        /// string. The keys match those LoadData reads back.
        /// </summary>
        public void SaveData()
        {
            var jsonobject = new JsonObject
            {
                {
                    DATA_KEY_SYSTEM,
                    new JsonObject
                    {
                        { DATA_KEY_ALRAM_ALL, isAlram_All},
                        { DATA_KEY_ALRAM_MINER, isAlram_Miner},
                        { DATA_KEY_ALRAM_REWARD, isAlram_Reward},
                        { DATA_KEY_ALRAM_EVENT, isAlram_Event},
                        { DATA_KEY_LOWQUALITY_MODE, isLowQualityMode},
                        { DATA_KEY_PLAYSCEME_BATTLESTART, isPlaySceneBattleStart},
                        { DATA_KEY_VOLUME_ALL, volume_All},
                        { DATA_KEY_VOLUME_BGM, volume_Bgm},
                        { DATA_KEY_VOLUME_EFX, volume_Efx},
                        { DATA_KEY_VOLUME_VOICE, volume_Voice},
                    }
                },
            };

            var option = Newtonsoft.Json.JsonConvert.SerializeObject(jsonobject);

            PlayerPrefs.SetString(DATA_KEY_OPTION_INFO, option);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Like the other setters, this changes only memory, and SaveData must run afterwards for
        /// the value to persist.
        /// </summary>
        public void SetLowQualityMode(bool _value)
        {
            isLowQualityMode = _value;
        }

        public void SetPlaySceneBattleStart(bool value)
        {
            isPlaySceneBattleStart = value;
        }

        /// <summary>
        /// A type outside All through Event leaves every flag unchanged. Persisting the change
        /// needs a later SaveData.
        /// </summary>
        public void SetAlram(AlramType _type, bool _value)
        {
            switch (_type)
            {
                case AlramType.All:
                    {
                        isAlram_All = _value;
                    }
                    break;

                case AlramType.Miner:
                    {
                        isAlram_Miner = _value;
                    }
                    break;

                case AlramType.Reward:
                    {
                        isAlram_Reward = _value;
                    }
                    break;

                case AlramType.Event:
                    {
                        isAlram_Event = _value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the level and hands it to its consumer. Nothing is saved until SaveData runs.
        /// </summary>
        public void SetVolume(VolumeType _type, float _value)
        {
            switch (_type)
            {
                case VolumeType.All:
                    {
                        volume_All = _value;

                        // The master level drives Unity's global listener volume directly.
                        AudioListener.volume = _value;
                    }
                    break;

                case VolumeType.Bgm:
                    {
                        volume_Bgm = _value;

                        // Background music has no direct sink here; subscribers to MsgBgmVolume
                        // apply it.
                        MessageBroker.Default.Publish(new MsgBgmVolume() { volume = _value });
                    }
                    break;

                case VolumeType.Efx:
                    {
                        volume_Efx = _value;
                        // Setting the effect level refreshes both the original and the reduced
                        // level. For example, 0.7 with a factor of 0.8 gives 0.7 and 0.56.
                        volume_Efx_origin = _value;
                        volume_Efx_PlayingVoice = _value * this.UNIT_REDUCE_EFX_VOLUME;

                        NGUITools.soundVolume = _value; //nguitools에 있는 모든 sound는 이 값의 영향을 받음.

                        MessageBroker.Default.Publish(new MsgFxVolume() { volume = _value });
                    }
                    break;

                case VolumeType.Voice:
                    {
                        volume_Voice = _value;

                        MessageBroker.Default.Publish(new MsgVoiceVolume() { volume = _value });
                    }
                    break;
            }
        }

        /// <summary>
        /// Publishes either the reduced or the original effect level, and volume_Efx follows it. A
        /// SaveData call while a voice plays therefore stores the reduced level.
        /// NGUITools.soundVolume is not touched here.
        /// </summary>
        public void SetVolumeEfx_PlayingVoice(bool isPlayingVoice)
        {
            MessageBroker.Default.Publish(new MsgFxVolume() { volume = isPlayingVoice ? this.volume_Efx_PlayingVoice : this.volume_Efx_origin });
            volume_Efx = isPlayingVoice ? this.volume_Efx_PlayingVoice : this.volume_Efx_origin;
        }
    }
}
