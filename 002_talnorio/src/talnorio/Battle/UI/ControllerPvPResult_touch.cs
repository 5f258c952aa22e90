using UnityEngine;

namespace talnorio.Battle.UI {
    /// <summary>
    /// Tap-to-continue for the PvP result; removes itself outside PvP and after the first accepted
    /// tap.
    /// </summary>
    public class ControllerPvPResult_touch : MonoBehaviour {

		public Animation anim;
        
		// Use this for initialization
		void Start () {
			if(scene_battle.Instance.CurrGameMode != talnorio.Mainlobby.EChapterSpecies.BattlPVP)
				Destroy(this);
		}
		
		// Update is called once per frame
		void Update () {
			//현재 아무 입력이 있을 시 배틀 pvp 결과 phase1로 넘어간다
			if (! anim.IsPlaying("Battle_PvPResult00") && Input.anyKeyDown) {
				anim.Play("Battle_PvPResult01");
				Destroy(this);
			}
		}

    }
}
