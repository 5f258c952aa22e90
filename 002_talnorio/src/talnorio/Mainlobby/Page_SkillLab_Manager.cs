/*
 * Skill lab page that hands setup and refresh requests to the SkillMiddle component on middleObj,
 * and announces each opening to the tutorial system through MessageBroker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using talnorio.Global.Tutorial;
using UniRx;
using GameDB;
using talnorio.Mainlobby;
using talnorio.Global;

namespace talnorio.Mainlobby{
    public class Page_SkillLab_Manager : Page_Manager { 

		[SerializeField] private GameObject middleObj;
        private bool isInit = false;

        // Update is called once per frame
        void Update () {
			
		}

		public override void InitPageAfterData_CallOneTime()
		{
			// The flag makes SkillMiddle.Init run only on the first call, even if this is called
			// again.
			if (isInit == false) {
				middleObj.GetComponent<talnorio.Mainlobby.SkillLab.SkillMiddle>().Init();
                isInit = true;
			}
		}

        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            // This is sent on every open, whatever _oldPage was.
            MessageBroker.Default.Publish(new TutorialPlayer.Msg() { keyword = "mainlobby_skilllab" });
        }

        public void Refresh()
		{
			middleObj.GetComponent<talnorio.Mainlobby.SkillLab.SkillMiddle> ().Refresh ();
		}
		public void ChooseItem(long _shipUid, int _skilliIdx)
		{
			// Refreshes for the chosen ship uid and skill index.
			middleObj.GetComponent<talnorio.Mainlobby.SkillLab.SkillMiddle> ().Refresh(_shipUid,_skilliIdx);
		}

		public void Awake()
		{
			// Inherited page settings are set in Awake, before this component's Update runs.
			tutorialPage = TutorialPage.SkillLab;

			createBtnList = true;
			findObjpath = "view/Layer_Depth_1";
		}
    }
}
