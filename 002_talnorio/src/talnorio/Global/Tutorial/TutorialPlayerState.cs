using arpeggio.net;
using UnityEngine;

namespace talnorio.Global.Tutorial
{
    /// <summary>
    /// Keeps where the player stands in the tutorial. The state comes from the account data that
    /// the title stores in databox after login.
    /// </summary>
    public class TutorialPlayer : Singleton<TutorialPlayer>
    {
        /// <summary>A game event that may move the tutorial on, named by keyword.</summary>
        public class Msg
        {
            public string keyword;
        }

        /// <summary>Asks the tutorial to start from its current step.</summary>
        public class MsgPlay
        {
        }

        public enum STATE
        {
            NONE,
            PLAYING,
            END,
        }

        public STATE state { get; private set; }
        public bool iscomplete { get; private set; }
        public int nowTutorialStep { get; private set; }
        public bool isDialogStart;

        /// <summary>
        /// Reads tutorial_step and tutorial_complete (1 = done) from the stored account data.
        /// </summary>
        public void ReadFromDB()
        {
            JsonObject account = new JsonObject();
            if (talnorio.databox.Core.data.ContainsKey("account"))
            {
                account = JsonObject.parse(talnorio.databox.Core.data["account"].Value);
            }
            nowTutorialStep = account.get<int>("tutorial_step");
            iscomplete = account.get<int>("tutorial_complete") == 1;
            state = iscomplete ? STATE.END : STATE.NONE;
        }

        public void EndTutorial()
        {
            iscomplete = true;
            state = STATE.END;
        }

        /// <summary>When the tutorial log was last shown; 0 while it has not been.</summary>
        public float time_TutorialLog;

        /// <summary>
        /// True while no tutorial step holds the player, so every screen works freely (false: in the
        /// tutorial).
        /// </summary>
        public bool IsFreePlay()
        {
            return state != STATE.PLAYING;
        }

        /// <summary>
        /// The first argument of the running tutorial command (a dialog prefab path or a page
        /// name); empty while no command runs.
        /// </summary>
        public string GetFirstArgument()
        {
            return string.Empty;
        }

        /// <summary>
        /// The strategy node the running tutorial dialog asks the player to click; 0 when it names
        /// none.
        /// </summary>
        public int GetDialog_StrategyClickIndex()
        {
            return 0;
        }
    }
}
