/*
 * Handles the skill lab's back button. An accepted click, at most once per second, publishes
 * MsgResume with the button's hierarchy path. When the previous page was Warehouse or Hanger, it
 * also publishes a reload message for the warehouse skill item, and then returns the main lobby to
 * that page. The scene_mainlobby object is looked up once in Init, so it must exist by then.
 */
using static talnorio.Global.ControllerDialog;
using talnorio.Global.GameData;
using talnorio.Mainlobby.Warehouse;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillTop : MonoBehaviour
    {
        [SerializeField]
        GameObject backBtn;
        [SerializeField]
        UILabel title;

        SkillMiddle ctrl;

        void Awake()
        {

        }

        public void Init(SkillMiddle _ctrl)
        {
            var mainlobbyobj = GameObject.Find("scene_mainlobby");
            backBtn.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1.0d)).Subscribe(_ =>
            {
                MessageBroker.Default.Publish(new MsgResume() { btnFullPath = backBtn.gameObject.GetHierarchy("/") });

                var scene_mainlobby = mainlobbyobj.GetComponent<talnorio.Mainlobby.scene_mainlobby>();
                if (scene_mainlobby.OldPage == PageName.Warehouse || scene_mainlobby.OldPage == PageName.Hanger)
                {
                    MessageBroker.Default.Publish(new WarehouseDetailInfoSkillItem.Reload());
                }

                (mainlobbyobj.GetComponent<talnorio.Mainlobby.scene_mainlobby>()).ChangeToOldPage();
            });
        }
    }
}
