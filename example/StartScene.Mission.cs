// What scene_mainlobby held for the missions page's rewards: the progress bar's reward marker prefab (a progress
// mission's first reward, claimed by a tap) and the reward popup a claim opens (a row a reward paid, its close and OK).
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static void MissionRewards(GameObject ui, GameObject missions, GameObject progress)
    {
        var marker = Child(missions, "templates/ProgressReward");
        marker.AddComponent<BoxCollider>();
        marker.AddComponent<UIButton>();
        Put<MissionProgressManager>(progress, "prefabProgressReward", Put<ProgressRewardManager>(marker).gameObject);

        var popup = Child(ui, "Popup_RewardAll");
        Child(popup, "templates").SetActive(false);
        var view = Child(popup, "view");
        Named(view, "btn_p_close", "btn_p_ok");
        var list = Child(view, "RewardList");
        Scroll(list, Put<RewardAllManagerUnit>(Child(popup, "templates/RewardAllManagerUnit")).gameObject);
        Put<RewardAllManager>(popup, "ViewObj", view, "btnClose", view.transform.Find("btn_p_close").GetComponent<UIButton>(),
            "btnOK", view.transform.Find("btn_p_ok").GetComponent<UIButton>(), "scrollManager", list.GetComponent<ScrollItemListManager>());
        view.SetActive(false);
    }
}
