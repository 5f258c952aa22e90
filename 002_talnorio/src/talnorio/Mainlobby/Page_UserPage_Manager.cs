/*
 * Two page managers set the user-page tutorial on Awake and drive a UserInfoPageMain on viewObj.
 * Page_UserPageManager switches it to the Info view and refreshes it on every open.
 * Page_UserPage_Manager calls its Init once and then only refreshes it on each open.
 */
using talnorio.Mainlobby.UserInfoPage;

namespace talnorio.Mainlobby
{
    using talnorio.Global.Tutorial;
    using UnityEngine;
    using UnityEngine.UI;
    public class Page_UserPageManager : Page_Manager
    {
        private void Awake()
        {
            tutorialPage = TutorialPage.UserPage;
        }

        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            viewObj.GetComponent<UserInfoPageMain>().ChangeView(UserInfoPageMiddle.RType.Info);
            viewObj.GetComponent<UserInfoPageMain>().Refresh();
        }
    }
}

namespace talnorio.Mainlobby
{
    using talnorio.Global.Tutorial;
    using UnityEngine;
    using UnityEngine.UI;
    public class Page_UserPage_Manager : Page_Manager
    {
        /// <summary>
        /// Keeps Init to a single call even if InitPageAfterData_CallOneTime runs again.
        /// </summary>
        private bool isInit = false;

        private void Awake()
        {
            tutorialPage = TutorialPage.UserPage;
        }

        public override void InitPageAfterData_CallOneTime()
        {
            if (isInit == false)
            {
                viewObj.GetComponent<UserInfoPageMain>().Init();
                isInit = true;
            }
        }
        public override void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {
            viewObj.GetComponent<UserInfoPageMain>().Refresh();
        }
    }
}
