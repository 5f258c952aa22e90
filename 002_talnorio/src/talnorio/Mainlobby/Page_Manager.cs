/*
 * Shows and hides a page's main view object and a list of extra render-target objects, and tracks
 * whether the page is open through virtual methods that subclasses can extend. While the tutorial
 * is not in free play, the page collects its UIButtons into a dictionary keyed by hierarchy path
 * and disables them each time it opens. Tutorial messages then re-enable or lock single buttons by
 * path. The dictionary is built by whichever runs first while it is empty, Start or OpenPage. A
 * free-play message re-enables every collected button.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Unity.Linq;
using talnorio.Global.Tutorial;
using UniRx;

namespace talnorio.Mainlobby
{
    public class Page_Manager : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector. This class only exposes it through CloseCommonPage and does not
        /// act on it.
        /// </summary>
        [SerializeField] protected bool closeCommonPage = false;
        public bool CloseCommonPage { get { return closeCommonPage; } }

        [SerializeField] protected GameObject viewObj;
        /// <summary>
        /// These objects are toggled together with viewObj by OpenPage and Close. When the list is
        /// null, only viewObj is toggled.
        /// </summary>
        [SerializeField] protected List<GameObject> listRenderTargetView;

        bool isOpen = false;
        public bool IsOpen { get { return isOpen; } }

        /// <summary>
        /// Child path under this object that limits which buttons are scanned when the dictionary
        /// is built. An empty string means all descendants are scanned.
        /// </summary>
        protected string findObjpath = string.Empty;

        protected List<UIButton> listBtn = new List<UIButton>();
        /// <summary>
        /// Holds the tutorial-controlled buttons, keyed by the string from GetHierarchy. When paths
        /// repeat, the first button seen is kept. An empty dictionary is what triggers
        /// SettingTutorial.
        /// </summary>
        protected Dictionary<string, UIButton> dictBtnHieracy = new Dictionary<string, UIButton>();
        protected TutorialPage tutorialPage;
        /// <summary>
        /// Hierarchy path from the latest unlock message that matched no registered button. Only
        /// one such path is remembered at a time.
        /// </summary>
        string notExistHierarchy = string.Empty;
        /// <summary>
        /// Chooses the source for SettingTutorial: true scans the descendants, false takes listBtn
        /// as given.
        /// </summary>
        protected bool createBtnList = false;

        public virtual void InitPageAfterData_CallOneTime()
        {

        }

        public virtual void OpenPage(PageName _NewPage, PageName _OldPage)
        {
            if (listRenderTargetView != null)
            {
                for (int num = 0; num < listRenderTargetView.Count; num++)
                {
                    listRenderTargetView[num].SetActive(true);
                }
            }

            //메인첼린지는 예외처리
            if (_NewPage == PageName.None)
            {
                // With no new page, the view is shown unless the previous page was MainChallenge.
                // Coming from MainChallenge, it is shown only when the tutorial's first argument
                // is "mainlobby".
                if (_OldPage != PageName.MainChallenge || Singleton<TutorialPlayer>.Instance.GetFirstArgument() == "mainlobby")
                {
                    viewObj.SetActive(true);
                }
            }
            else
            {
                viewObj.SetActive(true);
            }

            isOpen = true;


            // The Count check stops the dictionary and its message subscriptions from being
            // rebuilt if Start already filled it.
            if(Application.isPlaying && !Singleton<TutorialPlayer>.Instance.IsFreePlay() && dictBtnHieracy.Count == 0)
            {
                SettingTutorial();
            }

            // Runs on every open in tutorial mode. Buttons unlocked earlier are locked again, so
            // new tutorial messages must unlock them after the page opens.
            if (Application.isPlaying && !Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                LockAllBtn();
            }
        }

        public virtual void SetPage_DataAfter_PerPageOpen(PageName _nowPage, PageName _oldPage = PageName.None)
        {

        }

        public void OnlyViewSetActive(bool _Active)
        {
            if (viewObj != null)
            {
                viewObj.SetActive(_Active);
            }
        }

        public virtual void Close()
        {
            if (listRenderTargetView != null)
            {
                for (int num = 0; num < listRenderTargetView.Count; num++)
                {
                    listRenderTargetView[num].SetActive(false);
                }
            }

            if (viewObj != null)
            {
                viewObj.SetActive(false);
            }
            isOpen = false;
        }

        public void SetViewOnOffTest(bool _Is3D, int _Index, bool _Active)
        {
            if (_Is3D)
            {
                // An index at or past the list's Count is ignored instead of throwing.
                if (listRenderTargetView.Count <= _Index)
                    return;

                listRenderTargetView[_Index].SetActive(_Active);
            }
            else
            {
                viewObj.SetActive(_Active);

            }
        }

        //============================
        // 튜토리얼
        //============================
        public void LockAllBtn()
        {
            if (Singleton<TutorialPlayer>.Instance.IsFreePlay())
            {
                return;
            }

            // Null entries, including buttons whose objects were destroyed, are skipped. The
            // BoxCollider, when present, is disabled along with the button component.
            foreach(var _btnEntry in dictBtnHieracy)
            {
                if (_btnEntry.Value == null)
                    continue;

                _btnEntry.Value.enabled = false;
                var _collider = _btnEntry.Value.gameObject.GetComponent<BoxCollider>();
                if (_collider != null)
                    _collider.enabled = false;
            }
        }

        /// <summary>
        /// Registers a button created after the dictionary was built, and ignores a path that is
        /// already present. Otherwise the button starts disabled, unless the pending unmatched path
        /// equals this one. In that case it stays enabled and the pending path is cleared, whatever
        /// lockBtn that message carried.
        /// </summary>
        public void AddTutorialBtn(UIButton Button)
        {
            var hierarchy = Button.gameObject.GetHierarchy();

            if(dictBtnHieracy.ContainsKey(hierarchy))
            {
                return;
            }

            if (notExistHierarchy == hierarchy)
            {
                notExistHierarchy = string.Empty;
            }
            else
            {
                Button.enabled = false;
                Button.gameObject.GetComponent<BoxCollider>().enabled = false;
            }


            dictBtnHieracy.Add(hierarchy, Button);
        }

        /// <summary>
        /// Applies the same registration as the single-button overload to every UIButton under
        /// findObjpath, or under the whole page when findObjpath is empty. Registered paths are
        /// skipped, so repeated calls add only new buttons.
        /// </summary>
        public void AddTutorialBtn()
        {
            if(findObjpath == string.Empty)
            {
                var list = gameObject.Descendants().OfComponent<UIButton>();
                foreach (var btn in list)
                {
                    var hierarchy = btn.gameObject.GetHierarchy();
                    if (dictBtnHieracy.ContainsKey(hierarchy))
                    {
                        continue;
                    }

                    if (notExistHierarchy == hierarchy)
                    {
                        notExistHierarchy = string.Empty;
                    }
                    else
                    {
                        btn.enabled = false;
                        btn.gameObject.GetComponent<BoxCollider>().enabled = false;
                    }


                    dictBtnHieracy.Add(hierarchy, btn);
                }
            }
            else
            {
                var obj = gameObject.Child(findObjpath);

                var list = obj.Descendants().OfComponent<UIButton>();
                foreach (var btn in list)
                {
                    var hierarchy = btn.gameObject.GetHierarchy();
                    if (dictBtnHieracy.ContainsKey(hierarchy))
                    {
                        continue;
                    }

                    if (notExistHierarchy == hierarchy)
                    {
                        notExistHierarchy = string.Empty;
                    }
                    else
                    {
                        btn.enabled = false;
                        btn.gameObject.GetComponent<BoxCollider>().enabled = false;
                    }


                    dictBtnHieracy.Add(hierarchy, btn);
                }
            }
            
        }

        void SettingTutorial()
        {
            // Starts from an empty dictionary. Unlike AddTutorialBtn, this method adds buttons
            // without disabling them and leaves locking to LockAllBtn.
            dictBtnHieracy.Clear();

            if(createBtnList)
            {
                if(findObjpath == string.Empty)
                {
                    var list = gameObject.Descendants().OfComponent<UIButton>();
                    foreach (var btn in list)
                    {
                        var hierarchy = btn.gameObject.GetHierarchy();
                        if (dictBtnHieracy.ContainsKey(hierarchy))
                        {
                            continue;
                        }

                        dictBtnHieracy.Add(hierarchy, btn);
                    }
                }
                else
                {
                    var obj = gameObject.Child(findObjpath);
                    var list = obj.Descendants().OfComponent<UIButton>();
                    foreach (var btn in list)
                    {
                        var hierarchy = btn.gameObject.GetHierarchy();
                        if (dictBtnHieracy.ContainsKey(hierarchy))
                        {
                            continue;
                        }
                
                        dictBtnHieracy.Add(hierarchy, btn);
                    }
                }
            }
            else
            {
                for (int i = 0; i < listBtn.Count; i++)
                {
                    // Entries in listBtn need distinct hierarchy paths, because this branch adds
                    // without a ContainsKey check and Dictionary.Add throws on a duplicate key.
                    dictBtnHieracy.Add(listBtn[i].gameObject.GetHierarchy(), listBtn[i]);
                }
            }           
            

            // Adds new subscriptions each time SettingTutorial runs, and each subscription lasts
            // until this component is destroyed.
            TreatTutorialMsg();
        }

        //============================

        public virtual void Start()
        {
            //=====================
            // 튜토리얼
            //=====================
            if(!Singleton<TutorialPlayer>.Instance.IsFreePlay() && dictBtnHieracy.Count == 0)
            {
                // Builds the dictionary when Start runs before any OpenPage in tutorial mode, and
                // skips it if OpenPage already filled it.
                SettingTutorial();
            }
        }

        /// <summary>
        /// Hook run when the free-play message arrives, before all buttons are re-enabled. It is
        /// empty here.
        /// </summary>
        protected virtual void Treat_BtnByFreePlay()
        {

        }

        protected void TreatTutorialMsg()
        {
            // Handles only messages whose tutorialPage equals this page's tutorialPage field. For
            // a matching button, lockBtn false enables the button and its collider, lockBtn true
            // disables them, and in both cases the state resets to Normal.
            MessageBroker.Default.Receive<Msg_Tutorial_BtnOpen>().TakeUntilDestroy(this).Where(_x => _x.tutorialPage == this.tutorialPage).Subscribe(_x =>
            {
                var isFound = false;
                foreach (var item in dictBtnHieracy)
                {
                    // A matching key whose button is null is skipped. isFound then stays false and
                    // the path becomes pending.
                    if (item.Key == _x.hieracy)
                    {
                        if (item.Value == null)
                            continue;

                        isFound = true;
                        item.Value.enabled = !_x.lockBtn;
                        item.Value.state = UIButtonColor.State.Normal;
						if (item.Value.gameObject.GetComponent<BoxCollider>() != null) {
							item.Value.gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
						}
                        break;
                    }
                }

                if (!isFound)
                {
                    // Lets a button later registered through AddTutorialBtn with this path start
                    // enabled. A later unmatched message overwrites it.
                    notExistHierarchy = _x.hieracy;
                }

            }
            );

            // Enables every registered non-null button and its collider and resets their state to
            // Normal. The dictionary itself is kept.
            MessageBroker.Default.Receive<MsgNowIsFreePlay>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                Treat_BtnByFreePlay();
                foreach (var item in dictBtnHieracy)
                {
                    if (item.Value == null)
                        continue;

                    item.Value.enabled = true;
                    item.Value.state = UIButtonColor.State.Normal;
					if (item.Value.gameObject.GetComponent<BoxCollider>() != null) {
						item.Value.gameObject.GetComponent<BoxCollider>().enabled = true;
					}

                }
            }
            );
        }
    }
}
