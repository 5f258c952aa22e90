/*
 * Forwards result-screen playback calls to the ControllerResultWin found on the parent transform,
 * and skips the two experience-bar calls in the BattleInfinite and BattlePVP game modes. The
 * parent component is cached in Start, so the public methods rely on Start having run before they
 * are called.
 */
using UnityEngine;
using talnorio.databox;

namespace talnorio.Battle.UI
{
    public class ControllerResultWinAniEvent:MonoBehaviour
    {
        
        ControllerResultWin crw;
        void Start()
        {
            crw = this.transform.parent.GetComponent<ControllerResultWin>();
        }

        /// <summary>
        /// Experience bars are shown in every game mode except BattleInfinite and BattlePVP.
        /// </summary>
        bool isExpShow()
        {
            return scene_battle.Instance.CurrGameMode != talnorio.Mainlobby.EChapterSpecies.BattleInfinite 
                && scene_battle.Instance.CurrGameMode != talnorio.Mainlobby.EChapterSpecies.BattlPVP;
        }


        /// <summary>유저 레벨업 경험치바</summary>
        public void PlayUserExpBar()
        {
            if(isExpShow())
                crw.PlayUserExpBar();
        }
        /// <summary>전부 레벨업 경험치바</summary>
        public void PlayExpBar()
        {
            if(isExpShow())
                crw.PlayExpBar();
        }
        /// <summary>별 애니메이션</summary>
        public void PlayStar()
        {
            crw.PlayStar();
        }
        public void InitAllExpBar()
        {
            crw.InitAllExpBar();
        }
    }
}
