/*
 * Shows stage information on the battle HUD. Each time scene_battle enters PLAYBATTLE, a 2-second
 * timer starts; when it fires, Init shows either the PvP match panel or the info label, and
 * Refresh fills in text chosen by the current game mode. The text comes from JSON parsed out of
 * databox.Core.data ("chapter" or "battle") and from SelectQR table lookups. Most modes map a
 * stage idx to a code, then map the code to localized text in the stage_text column for
 * Localization.language. The most recently awoken instance is exposed through inst.
 */
using talnorio.databox;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Battle.UI
{
    public class ControllerStageInfo : MonoBehaviour
    {
        UILabel uiLabel;

        /// <summary>
        /// Set in Awake, so when several instances exist the last one to wake is kept.
        /// </summary>
        public static ControllerStageInfo inst { get; private set; }

        /// <summary>
        /// Searched again on every access, inactive children included.
        /// </summary>
        Transform View
        {
            get
            {
                return transform.FindIgnoreActive("View"); 
            }
        }


        void Awake()
        {
            inst = this;
            uiLabel = View.Find("Label_info").GetComponent<UILabel>();
        }

        /// <summary>
        /// Parses the chapter JSON on each call. True when latest_stage_idx equals
        /// hidden_stage_idx.
        /// </summary>
        public bool isHiddenStage
        {
            get
            {
                bool bIsHiddenStage = false;
                JToken chapter_info = JToken.Parse(databox.Core.data["chapter"].Value);               
                int idx = chapter_info.Value<int>("latest_stage_idx");
                int hidden_stage_idx = chapter_info.Value<int>("hidden_stage_idx");

                if(idx == hidden_stage_idx)             
                    bIsHiddenStage = true;
                
                return bIsHiddenStage;
            }
        }

        private void Refresh()
        {
            // Tutorial and Raid clear the label. Story shows the hidden-stage name, or "Stage:"
            // plus the stage text. PvP fills the opponent level ("Lv." plus the level) and
            // nickname labels, not uiLabel. Modes not listed leave the label unchanged.
            talnorio.Mainlobby.EChapterSpecies currSpecies = scene_battle.Instance.CurrGameMode;
            switch(currSpecies)
            {
                case talnorio.Mainlobby.EChapterSpecies.BattleTutorial:
                    uiLabel.text = string.Empty;
                    break;
                case talnorio.Mainlobby.EChapterSpecies.Story:
                    if(isHiddenStage)
                    {
                        JToken chapter = JToken.Parse(databox.Core.data["chapter"].Value);
                        int idx = chapter.Value<int>("latest_stage_idx");

                        string code = SelectQR.QRFirst_string("name", "hiddenstage_info", "idx=" + idx);
                        uiLabel.text = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", code));
                    }
                    else
                    {
                        uiLabel.text = "Stage:"+SQLQuery.GetStageText();
                    }
                    break;
                case talnorio.Mainlobby.EChapterSpecies.BattleDaily:
                    uiLabel.text = GetDayilyModeText();
                    break;
                case talnorio.Mainlobby.EChapterSpecies.BattleInfinite:
                    uiLabel.text = GetWaveInfoText();
                    break;
                case talnorio.Mainlobby.EChapterSpecies.BattleSimulation:
                    uiLabel.text = GetSimulationText();
                    break;
                case talnorio.Mainlobby.EChapterSpecies.BattlPVP:
                    JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
                    int level = battle.Value<int>("pvp_opponent_level");
                    string name = battle.Value<string>("pvp_opponent_nickname");
                    View.Find("PvP_Match/MatchInfo/Label_Level").GetComponent<UILabel>().text = "Lv." + level;
                    View.Find("PvP_Match/MatchInfo/Label_Name").GetComponent<UILabel>().text = name;
                    break;
                case talnorio.Mainlobby.EChapterSpecies.BattleRaid:
                    uiLabel.text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Maps battle stage_idx through the name column of simulationstage_info to a code, then to
        /// localized stage text.
        /// </summary>
        public string GetSimulationText()
        {
            JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
            int oldIdx = battle.Value<int>("stage_idx");
            string code = SelectQR.QRFirst_string("name", "simulationstage_info", "idx=" + oldIdx);
            string ret = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", code));
            return ret;
        }

        /// <summary>
        /// Builds the code directly as "stage_" plus the index, with no table step; stage_idx 12
        /// looks up code 'stage_12'.
        /// </summary>
        public string GetDayilyModeText()
        {
            JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
            int idx = battle.Value<int>("stage_idx");
            string code = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", "stage_" + idx));

            return code;
        }
        /// <summary>
        /// Same two-step lookup as the simulation text, but through infinitestage_info.
        /// </summary>
        public string GetWaveInfoText()
        {
            JObject battle = JObject.Parse(databox.Core.data["battle"].Value);
            int idx = battle.Value<int>("stage_idx");
            string code = SelectQR.QRFirst_string("name", "infinitestage_info", "idx=" + idx);
            string ret = SelectQR.QRFirst_string(Localization.language, "stage_text", string.Format("code='{0}'", code));
            return ret;
        }

        /// <summary>
        /// PvP activates PvP_Match only if it is found. Every other mode activates Label_info.
        /// </summary>
        void Init()
        {
            talnorio.Mainlobby.EChapterSpecies currSpecies = scene_battle.Instance.CurrGameMode;
            switch(currSpecies)
            {
                case talnorio.Mainlobby.EChapterSpecies.BattlPVP:
                    Transform tfPvpMatch = View.FindIgnoreActive("PvP_Match");
                    if(tfPvpMatch != null)
                        tfPvpMatch.gameObject.SetActive(true);
                    break;
                default:
                    View.FindIgnoreActive("Label_info").gameObject.SetActive(true);
                    break;
            }

        }

        IDisposable idis_start;

        /// <summary>
        /// Waits frame by frame until scene_battle.Instance exists. Each change of STATUS to
        /// PLAYBATTLE starts a new 2-second timer and stores it in idis_start; OnDestroy disposes
        /// the timer held there.
        /// </summary>
        IEnumerator Start()
        {
            while(scene_battle.Instance == null)
                yield return null;

            //배틀 시작페이드가 사라지면 초기화한다. 배경이 바뀌니...
            gameObject.ObserveEveryValueChanged(_x=> scene_battle.Instance.STATUS)
                .TakeUntilDestroy(this)
                .Where(_x=> _x == scene_battle.Status.PLAYBATTLE)
                .Subscribe(_x=>
                {
                    // The delay lets the battle start fade finish, because the background changes
                    // at that point.
                    idis_start = Observable.Timer(TimeSpan.FromSeconds(2.0f))
                        .Subscribe(_xx=> 
                        {
                            Init();
                            Refresh();
                        });
                });
            yield return null;
        }

        void Update() { }

        void OnDestroy()
        {
            if(idis_start != null)
            {
                idis_start.Dispose();
                idis_start = null;
            }
        }
    }

}
