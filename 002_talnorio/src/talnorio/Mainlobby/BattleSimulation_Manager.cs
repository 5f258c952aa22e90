/*
 * Runs the battle simulation stage panel. GetPageInfo loads the UI data for the player's current
 * maximum simulation stage. InitUIObj gathers the panel's buttons, objects, labels and textures
 * into lists by name prefix, and the code reads those lists by fixed index. ShowPage fills in the
 * enemy slots, the level label and the detail info, then starts the tutorial prompt and the entry
 * condition check. The condition check also reruns on every CheckSimulationCondition message. It
 * waits for a server answer on whether the simulation is cleared, then evaluates the stage goal to
 * decide between the start button and the can't-start object.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global;
    using talnorio.Global.Tutorial;
    using talnorio.Global.Util;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using Unity.Linq;

    public class BattleSimulation_Manager : BattleDefault_Manager
    {
        /// <summary>
        /// Stage index taken from the server's max_stage_idx in GetPageInfo; TreatGoBattle launches
        /// this stage.
        /// </summary>
        private long next_Stage_Idx;
        /// <summary>
        /// These four lists are filled by InitUIObj in hierarchy order, and every other method
        /// reads them by fixed index.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<UITexture> listTexture = new List<UITexture>();
        private BattleMainFleetInfo battleMainFleetInfo = new BattleMainFleetInfo();
        /// <summary>
        /// Filled by GetPageInfo; the enemy slots, labels and the condition check all read from it.
        /// </summary>
        private BattleSimulationUIInfo battleSimulationUIInfo = new BattleSimulationUIInfo();
        /// <summary>
        /// Completion flag for CheckSimulationEnd. It may be set inside a server callback, and the
        /// condition coroutine polls it.
        /// </summary>
        private bool checkSimulationEnd;
        private bool isSimulationClear;

        protected override void Awake()
        {
            base.Awake();
            this.showRemainTime = false;
            // Each message starts a new run of the check. The subscription ends when this object
            // is destroyed.
            MessageBroker.Default.Receive<CheckSimulationCondition>().TakeUntilDestroy<CheckSimulationCondition>(this).Subscribe<CheckSimulationCondition>(delegate (CheckSimulationCondition _x) {
                base.StartCoroutine(this.CheckConditionNShowComment());
            });
        }

        /// <summary>
        /// Resolves whether the simulation counts as cleared. If the stage has a next stage
        /// (next_idx not 0), it finishes at once as not cleared. Otherwise the server is asked, and
        /// both fields are set in the callback.
        /// </summary>
        private void CheckSimulationEnd()
        {
            // Reset first so a stage with a next index is never reported as cleared from an
            // earlier run.
            this.isSimulationClear = false;
            if (this.battleSimulationUIInfo.next_idx == 0L)
            {
                scene_mainlobby.Instance.packetManager.Scenario_Is_SimulationClear(this.battleSimulationUIInfo.idx, delegate (bool IsClear) {
                    this.isSimulationClear = IsClear;
                    this.checkSimulationEnd = true;
                });
            }
            else
            {
                this.checkSimulationEnd = true;
            }
        }

        /// <summary>
        /// Order of decisions: no comment2 stops the check. Otherwise it waits for the clear
        /// result. A cleared simulation shows the done text and hides start. A goal of 0 allows
        /// start with comment2. Any other goal is evaluated by its goal_info type, and SetStart
        /// applies the result.
        /// </summary>
        private IEnumerator CheckConditionNShowComment()
        {
            // Without a comment2 code, the button, the can't-start object and the comment are left
            // as they are.
            if (this.battleSimulationUIInfo.comment2 == null)
            {
                yield break;
            }
            // The flag must be reset before the call, because the non-server branch of
            // CheckSimulationEnd sets it to true synchronously. Resetting it afterwards would
            // leave the wait loop below running.
            this.checkSimulationEnd = false;
            this.CheckSimulationEnd();

            // There is no timeout: the loop ends only when the flag is set, checking every 0.1 s.
            while (!this.checkSimulationEnd)
            {
                yield return new WaitForSeconds(0.1f);
            }

            // Cleared: the done text replaces the comment, and the start button gives way to the
            // can't-start object.
            if (this.isSimulationClear)
            {
                this.listLabel[4].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = 'simul_comment_done'");
                this.listBtn[0].gameObject.SetActive(false);
                this.listObj[3].SetActive(true);
                yield break;
            }
            // A goal of 0 means no entry condition, so start is offered with the comment2 text.
            if (this.battleSimulationUIInfo.goal == 0L)
            {
                this.listBtn[0].gameObject.SetActive(true);
                this.listObj[3].SetActive(false);
                this.listLabel[4].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + this.battleSimulationUIInfo.comment2 + "'");
                yield break;
            }
            // The goal type comes from goal_info. A type not listed in the switch leaves the UI
            // unchanged.
            string GoalType = SQLMainLobbyQuery.GetSQLData_One_ToString("select type from goal_info where idx='" + this.battleSimulationUIInfo.goal + "'");
            bool CanStart = false;
            long CondValue = 0L;
            switch (GoalType)
            {
                // goal_value is parsed as a stage index. The server answers in the callback, which
                // calls SetStart, so the UI updates after this coroutine has already ended.
                case "stage_clear":
                    CondValue = SQLMainLobbyQuery.StringToLong(this.battleSimulationUIInfo.goal_value);
                    scene_mainlobby.Instance.packetManager.Scenario_Is_StageClear(CondValue, delegate (bool IsClear) {
                        if (IsClear)
                        {
                            CanStart = true;
                        }
                        this.SetStart(CanStart);
                    });
                    yield break;

                // Passes when the account level reaches the value, e.g. goal 10 and level 10 allow
                // start, level 9 does not.
                case "level":
                    CondValue = SQLMainLobbyQuery.StringToLong(this.battleSimulationUIInfo.goal_value);
                    if (scene_mainlobby.Instance.server_account.level >= CondValue)
                    {
                        CanStart = true;
                    }
                    this.SetStart(CanStart);
                    yield break;

                // Any one of the three fleet slots is enough. Empty slots (IDX 0) are skipped. A
                // value below 12000 is compared with GetShipSpecies of the slot's ship; a value of
                // 12000 or more is compared with the ship idx itself.
                case "mental_model":
                    CondValue = SQLMainLobbyQuery.StringToLong(this.battleSimulationUIInfo.goal_value);
                    for (int i = 0; i < 3; i++)
                    {
                        long tempShipIdx = base.pageManager.CommonManager.FleetManager.Fleet[i].IDX;
                        if (tempShipIdx != 0L)
                        {
                            if (CondValue < 12000L)
                            {
                                tempShipIdx = SQLMainLobbyQuery.GetShipSpecies(tempShipIdx);
                            }
                            if (CondValue == tempShipIdx)
                            {
                                CanStart = true;
                                break;
                            }
                        }
                    }
                    this.SetStart(CanStart);
                    yield break;

                // Starts as true and needs all three slots, empty ones included, to have a
                // ship_info class equal to goal_value. The first mismatch stops the loop with
                // false.
                case "class":
                    CanStart = true;
                    for (int j = 0; j < 3; j++)
                    {
                        string TempClass = SQLMainLobbyQuery.GetSQLData_One_ToString("select class from ship_info where idx = '" + base.pageManager.CommonManager.FleetManager.Fleet[j].IDX + "'");
                        if (!this.battleSimulationUIInfo.goal_value.Equals(TempClass))
                        {
                            CanStart = false;
                            break;
                        }
                    }
                    this.SetStart(CanStart);
                    yield break;
            }
        }

        /// <summary>
        /// Finds the BattleSimulation node under UIPage_Battle and sorts its prefixed descendants
        /// into the four lists, keeping hierarchy order. The lists are cleared first, so calling
        /// this again does not duplicate entries.
        /// </summary>
        protected override void InitUIObj()
        {
            GameObject Go = GameObject.Find("UIPage_Battle");
            GameObject parentObj = Go.Child("view/Layer_Depth_1/BattleSimulation");
            List<GameObject> tempList = (from x in parentObj.Descendants(null) where x.name.StartsWith("btn_p") || x.name.StartsWith("obj_p") || x.name.StartsWith("label_p") || x.name.StartsWith("tex_p") select x).ToList<GameObject>();
            this.listBtn.Clear();
            this.listObj.Clear();
            this.listLabel.Clear();
            this.listTexture.Clear();
            foreach (GameObject obj3 in tempList)
            {
                if (obj3.name.StartsWith("btn_p"))
                {
                    this.listBtn.Add(obj3.GetComponent<UIButton>());
                }
                else if (obj3.name.StartsWith("obj_p"))
                {
                    this.listObj.Add(obj3);
                }
                else if (obj3.name.StartsWith("label_p"))
                {
                    this.listLabel.Add(obj3.GetComponent<UILabel>());
                }
                else if (obj3.name.StartsWith("tex_p"))
                {
                    this.listTexture.Add(obj3.GetComponent<UITexture>());
                }
            }
        }

        /// <summary>
        /// Waits for the account to exist, then takes the sorted tutorial_info indexes tied to
        /// simulationstage_start. It picks the first one at or above the player's tutorial step and
        /// republishes the tutorial message every second until the step passes it. Example: indexes
        /// 5 and 12 with step 7 give 12. If no index is at or above the step, CheckNum stays 0.
        /// </summary>
        private IEnumerator SendTutorialMsg()
        {
            while ((scene_mainlobby.Instance == null) || (scene_mainlobby.Instance.server_account == null))
            {
                yield return null;
            }
            List<SQLMultiLong> listTutorialIndex = new List<SQLMultiLong>();
            SQLMainLobbyQuery.GetSQLDataMulti("select idx from tutorial_info where arg0 = 'simulationstage_start'", ref listTutorialIndex);
            IEnumerable<long> sortList = from val in listTutorialIndex orderby val.listReturn[0] select val.listReturn[0];
            long CheckNum = 0L;
            foreach (long val in sortList)
            {
                if (scene_mainlobby.Instance.server_account.tutorial_step <= val)
                {
                    CheckNum = val;
                    break;
                }
            }
            // tutorial_step is reread on every pass, so the loop ends once the account's step
            // moves beyond CheckNum.
            while (scene_mainlobby.Instance.server_account.tutorial_step <= CheckNum)
            {
                yield return new WaitForSeconds(1f);
                MessageBroker.Default.Publish<TutorialPlayer.Msg>(new TutorialPlayer.Msg { keyword = "simulationstage_start" });
            }
        }

        protected override void SetBtnClick()
        {
            // ThrottleFirst ignores further clicks within 0.5 s of an accepted one, so a double
            // tap starts the battle once.
            this.listBtn[0].OnClickAsObservable().ThrottleFirst<UniRx.Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<UniRx.Unit>(delegate (UniRx.Unit _x) {
                this.TreatGoBattle();
            });
        }

        /// <summary>
        /// The base call runs first. Then the stage index and its UI info are loaded, which
        /// ShowPage and the condition check later read.
        /// </summary>
        public override void GetPageInfo(Page_Battle_Manager _PageManager)
        {
            base.GetPageInfo(_PageManager);
            this.next_Stage_Idx = scene_mainlobby.Instance.server_challenge_simulation.max_stage_idx;
            SQLMainLobbyQuery.GetBattleSimulationUIInfo(ref this.battleSimulationUIInfo, this.next_Stage_Idx);
        }

        /// <summary>
        /// True shows the comment2 text with the start button. False shows the comment1 text with
        /// the can't-start object in its place.
        /// </summary>
        private void SetStart(bool _CanStart)
        {
            if (_CanStart)
            {
                this.listLabel[4].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + this.battleSimulationUIInfo.comment2 + "'");
                this.listBtn[0].gameObject.SetActive(true);
                this.listObj[3].SetActive(false);
            }
            else
            {
                this.listLabel[4].text = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from stage_text where code = '" + this.battleSimulationUIInfo.comment1 + "'");
                this.listBtn[0].gameObject.SetActive(false);
                this.listObj[3].SetActive(true);
            }
        }

        /// <summary>
        /// The enemy slots and labels come from the data loaded in GetPageInfo. The condition check
        /// then settles the button and comment.
        /// </summary>
        public override void ShowPage()
        {
            this.ShowEnemyInfo();
            this.listLabel[3].text = this.battleSimulationUIInfo.simulationLevel;
            base.pageManager.ShowDetailInfo(this.battleSimulationUIInfo.recommendPower, this.battleSimulationUIInfo.listReward);
            base.StopCoroutine(this.SendTutorialMsg());
            base.StartCoroutine(this.SendTutorialMsg());
            base.StartCoroutine(this.CheckConditionNShowComment());
        }

        /// <summary>
        /// Enemy slot n uses label n, the mental image in texture 2n and the ship image in texture
        /// 2n+1. A slot whose shipName is null has its object turned off.
        /// </summary>
        private void ShowEnemyInfo()
        {
            if (this.battleSimulationUIInfo.enemyFleet[0].shipName == null)
            {
                this.listObj[0].SetActive(false);
            }
            else
            {
                this.listTexture[1].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[0].shipImgPath, typeof(Texture));
                this.listTexture[0].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[0].mentalImgPath, typeof(Texture));
                this.listLabel[0].text = this.battleSimulationUIInfo.enemyFleet[0].shipName;
            }
            if (this.battleSimulationUIInfo.enemyFleet[1].shipName == null)
            {
                this.listObj[1].SetActive(false);
            }
            else
            {
                this.listTexture[3].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[1].shipImgPath, typeof(Texture));
                this.listTexture[2].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[1].mentalImgPath, typeof(Texture));
                this.listLabel[1].text = this.battleSimulationUIInfo.enemyFleet[1].shipName;
            }
            if (this.battleSimulationUIInfo.enemyFleet[2].shipName == null)
            {
                this.listObj[2].SetActive(false);
            }
            else
            {
                this.listTexture[5].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[2].shipImgPath, typeof(Texture));
                this.listTexture[4].mainTexture = (Texture)Singleton<ResMgr>.Instance.Refrence(this.battleSimulationUIInfo.enemyFleet[2].mentalImgPath, typeof(Texture));
                this.listLabel[2].text = this.battleSimulationUIInfo.enemyFleet[2].shipName;
            }
        }

        /// <summary>
        /// Publishes a resume message carrying the start button's hierarchy path. It then marks the
        /// page so the account is not refreshed, and starts the simulation with the stored stage
        /// index and the current fleet manager.
        /// </summary>
        private void TreatGoBattle()
        {
            MessageBroker.Default.Publish<ControllerDialog.MsgResume>(new ControllerDialog.MsgResume { btnFullPath = this.listBtn[0].gameObject.GetHierarchy("/") });
            base.pageManager.startBattleDontRefreshAccount = true;
            base.StartCoroutine(scene_mainlobby.Instance.goBattleManager.MainLobby_GoSimulation(this.next_Stage_Idx, base.pageManager.CommonManager.FleetManager));
        }

        private enum eUIBtn
        {
            btn_p_start
        }

        /// <summary>
        /// The declaration order matches the listLabel indexes used above, e.g. label_p_comment is
        /// 4.
        /// </summary>
        private enum eUILabel
        {
            label_p_enemyname1,
            label_p_enemyname2,
            label_p_enemyname3,
            label_p_level,
            label_p_comment
        }

        /// <summary>
        /// The order matches the listObj indexes: the three enemy slots are 0 to 2 and
        /// obj_p_cantstart is 3.
        /// </summary>
        private enum eUIObj
        {
            obj_p_enemy1,
            obj_p_enemy2,
            obj_p_enemy3,
            obj_p_cantstart
        }

        /// <summary>
        /// Icons take even indexes and ships odd ones, matching ShowEnemyInfo, where mentalImgPath
        /// goes to the even slot.
        /// </summary>
        public enum eUITexture
        {
            tex_p_enemyicon1,
            tex_p_enemyship1,
            tex_p_enemyicon2,
            tex_p_enemyship2,
            tex_p_enemyicon3,
            tex_p_enemyship3
        }
    }
}
