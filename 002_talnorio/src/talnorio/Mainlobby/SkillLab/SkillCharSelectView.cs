/*
 * Drives the ship list panel of the skill lab. It wires the select button, forwards list actions
 * to the SkillListShip and SkillListSort components, and reports selections to the SkillMiddle
 * controller. Visibility comes from a TweenPosition, either animated or snapped to its end points.
 */
using UnityEngine;
using talnorio.Mainlobby.uc;
using talnorio.Mainlobby.Warehouse;
using UniRx;
using UniRx.Triggers;
using System;
using static talnorio.Global.ControllerDialog;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillCharSelectView : UCInfoListView<InfoListTabType>
    {
        [SerializeField]
        private GameObject frameObj;
        [SerializeField]
        private GameObject sortView;
        [SerializeField]
        private GameObject selectBtn;

        private SkillMiddle sCtrl;

        public void Init(SkillMiddle _ctrl)
        {
            // Clicks pass only while the UIButton is enabled and at most once per 0.5 s; each Init
            // call adds another subscription.
            selectBtn.OnClickAsObservable().Where(_ => selectBtn.GetComponent<UIButton>().enabled == true).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new MsgResume { btnFullPath = selectBtn.GetHierarchy("/") });
                sCtrl.OnSkillStateInfo();
            });    

            // This is assigned after subscribing, but still before any click can arrive, so the
            // handler sees a set controller.
            sCtrl = _ctrl;
            type = InfoListTabType.Ship;
            sortView.GetComponent<SkillListSort>().Init(this, InfoListTabType.Ship);
            // Only viewList[0] is used, and it must carry a SkillListShip.
            viewList[0].GetComponent<SkillListShip>().Init(this, InfoListTabType.Ship);
        }

        public void SetActiveOkBtn(bool isVisible)
        {
            selectBtn.SetActive(isVisible);
        }

        public void Create()
        {
            viewList[0].GetComponent<SkillListShip>().Create();
        }

        public void SelectItem(long _uid)
        {
            viewList[0].GetComponent<SkillListShip>().SelectItem(_uid);
        }

        public void Refresh()
        {
            viewList[0].GetComponent<SkillListShip>().Refresh();
        }

        /// <summary>
        /// Order matters: rebuild the items, then reset the sort view, then select the first
        /// rebuilt item.
        /// </summary>
        public void Reload()
        {
            Create();
            sortView.GetComponent<SkillListSort>().ChangeItem(InfoListTabType.Ship);
            viewList[0].GetComponent<SkillListShip>().SelectFirstItem();
        }

        public override void OnSelectItem(GameObject _item)
        {
            sCtrl.OnSelectItem(_item);
        }

        public void OnSort(SortItemType _type1, SortItemType _type2)
        {
            viewList[0].GetComponent<SkillListShip>().Sort(_type1, _type2);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            GetComponent<TweenPosition>().PlayForward();
        }

        /// <summary>
        /// Plays the slide back but leaves the object active, unlike HideImmediately.
        /// </summary>
        public void Hide()
        {
            GetComponent<TweenPosition>().PlayReverse();
        }

        public void ShowImmediately()
        {
            gameObject.SetActive(true);
            gameObject.transform.localPosition = GetComponent<TweenPosition>().to;
        }

        public void HideImmediately()
        {
            gameObject.SetActive(false);
            gameObject.transform.localPosition = GetComponent<TweenPosition>().from;
        }
    }
}
