/*
 * Base component for one battle sub-panel. Awake fills the UI references and then wires the
 * buttons through virtual hooks, and GetPageInfo stores the page manager for subclasses. OpenPage
 * and ClosePage toggle the serialized view object.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class BattleDefault_Manager : MonoBehaviour
    {
        protected Page_Battle_Manager pageManager;
        [SerializeField] GameObject viewObj;

        [HideInInspector]
        public bool showRemainTime;

        /// <summary>
        /// Subclasses rely on this order: UI references are found before any button subscriptions
        /// are made.
        /// </summary>
        protected virtual void Awake()
        {
            InitUIObj();
            SetBtnClick();
        }

        protected virtual void InitUIObj() { }
        protected virtual void SetBtnClick() { }

        public virtual void ShowPage() { }

        public virtual void GetPageInfo(Page_Battle_Manager _PageManager)
        {
            pageManager = _PageManager;
        }

        public virtual void OpenPage(PageName _NewPage)
        {
            viewObj.SetActive(true);
        }

        public virtual void ClosePage()
        {
            viewObj.SetActive(false);
        }

        public virtual void ShowRemainTime(string _RemainTime) { }
    }
}
