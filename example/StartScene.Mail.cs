// What scene_mainlobby's mail page held for reading and receiving mail: the mail popup (MailPopupManager) under the
// page's view, its view holding the one-mail part (title, text and its rewards) and the all-mail part (every mail's
// rewards), OK and cancel; each reward grid with its slot and reward pools and the slot and reward templates.
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class StartScene
{
    static readonly bool mailHeld = HoldMail();

    static bool HoldMail()
    {
        SceneManager.sceneBuilt += (scene, root) =>
        {
            if (scene.name != "scene_mainlobby") return;
            var popup = Child(root, "UI Root/UIPage_Mail/view/Layer_Depth_2/Popup_Mail");
            var templates = Child(popup, "templates");
            templates.SetActive(false);
            var reward = Child(templates, "PopupReward");
            reward.AddComponent<BoxCollider>();
            reward.AddComponent<UIButton>();
            Put<RewardManager>(reward);
            var slot = Child(templates, "Pos");
            var view = Child(popup, "view");
            Named(view, "btn_p_ok", "btn_p_cancel", "label_p_ok");
            var single = Child(view, "SingleGet");
            var all = Child(view, "FullGet");
            view.SetActive(false);
            Put<MailPopupManager>(popup, "objView", view, "objSingleGet", single, "objFullGet", all,
                "btnOK", view.transform.Find("btn_p_ok").GetComponent<UIButton>(), "btnCancel", view.transform.Find("btn_p_cancel").GetComponent<UIButton>(),
                "labelOK", view.transform.Find("label_p_ok").GetComponent<UILabel>(),
                "singleTitle", Child(single, "label_p_title").AddComponent<UILabel>(), "singleContents", Child(single, "label_p_contents").AddComponent<UILabel>(),
                "SingleGetListManager", MailRewards(single, slot, reward), "FullGetListManager", MailRewards(all, slot, reward));
        };
        return true;
    }

    // A reward grid of the popup: the scroll view, its pools and the grid the slots go under.
    static RewardPopupListManager MailRewards(GameObject part, GameObject slot, GameObject reward)
    {
        var list = Child(part, "RewardList");
        list.AddComponent<UIPanel>();
        list.AddComponent<UIScrollView>();
        return Put<RewardPopupListManager>(list, "prefabPos", slot, "prefabReward", reward,
            "posPoolObj", Child(list, "PosPool"), "rewardPoolObj", Child(list, "RewardPool"), "GridObj", Child(list, "Grid"));
    }
}
