/*
 * Names each screen a tutorial step can belong to; None comes first, so it is the value zero that
 * an unset TutorialPage field holds.
 */
namespace talnorio.Global.Tutorial
{
    /// <summary>The screen a tutorial step belongs to.</summary>
    public enum TutorialPage
    {
        None,
        Base,
        Common,
        Main,
        MainGlobal,
        MainChallenge,
        MissionSelect,
        StageSelect,
        StageSelectHard,
        StageDetail,
        SetFormation,
        Battle,
        BattlePVP,
        BattleRaid,
        Warehouse,
        ItemStorage,
        SkillLab,
        Mail,
        Shop,
        ShipBuilding,
        UserPage,
        MiniGame1,
        MiniGame2,
    }
}
