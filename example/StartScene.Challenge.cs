// What scene_mainlobby held for the challenge page's daily, infinite, simulation and ranking parts:
// the daily stage buttons' pictures, the infinite and simulation parts of the battle page (UIPage_Battle/view/Layer_Depth_1, widgets by
// the names of their managers' enums, listed on the battle page's own page list), the infinite
// ranking list the ranking panel fills (a row a captain), and the PvP page's ranking side panel
// its ranking button opens (a row a ranked player). The battle page itself is put in by
// StartScene.Lobby.cs, which takes the first two from here.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool challengeHeld = HoldChallenge();

    static bool HoldChallenge()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddPvpRanking(root); };
        return true;
    }

    // The battle page's infinite and simulation parts, each its own manager for its page.
    static Page_Battle_Manager.BattlePageManager[] ChallengeBattlePages(GameObject parts)
    {
        // The daily part's stage buttons show their stage's picture.
        for (int slot = 1; slot <= 3; slot++) Child(parts, "BattleDaily/btn_p_dailyon" + slot).AddComponent<UITexture>();
        var infinite = Child(parts, "BattleInfinite");
        Widgets(infinite, typeof(BattleInfinite_Manager), "eUIBtn", "eUILabel", "eUITexture", "eUIObj");
        var simulation = Child(parts, "BattleSimulation");
        Widgets(simulation, typeof(BattleSimulation_Manager), "eUIBtn", "eUILabel", "eUIObj", "eUITexture");
        return new[]
        {
            new Page_Battle_Manager.BattlePageManager { pageName = PageName.BattleInfinite, pageManager = Put<BattleInfinite_Manager>(infinite, "viewObj", infinite) },
            new Page_Battle_Manager.BattlePageManager { pageName = PageName.BattleSimulation, pageManager = Put<BattleSimulation_Manager>(simulation, "viewObj", simulation) },
        };
    }

    // The ranking panel's list: rows (a Pos holding a Ranking) laid out on its grid, the row
    // template in the battle page's templates.
    static RankingListManager InfiniteRankingList(GameObject ranking)
    {
        var row = Child(ranking.transform.parent.parent.parent.gameObject, "templates/Ranking");
        var list = Child(ranking, "RankingList");
        list.AddComponent<UIScrollView>();
        list.AddComponent<UIPanel>();
        return Put<RankingListManager>(list, "prefabRanking", Put<RankingManager>(row).gameObject);
    }

    // The PvP page's ranking side panel: its list with a row a ranked player (the page arrows and
    // labels are its own fields).
    static void AddPvpRanking(GameObject root)
    {
        AddPvp(root);
        var panel = Child(root, "UI Root/UIPage_PVP/view/Layer_Depth_1/obj_p_rankinglist");
        if (panel.GetComponent<LeftPage_RankingManager>() != null) return;
        var row = Child(root, "UI Root/UIPage_PVP/templates/RankingItem");
        row.transform.parent.gameObject.SetActive(false);
        var list = Child(panel, "RankingList");
        Scroll(list, Item<RankingItemManager>(row));
        Put<LeftPage_RankingManager>(panel, "scrollManager", list.GetComponent<ScrollItemListManager>());
    }
}
