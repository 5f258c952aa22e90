using UnityEngine;
using UnityEngine.Assertions;
using UniRx;
using talnorio.Global.Tutorial;
using static talnorio.Global.SceneManager;
using static arpeggio.net.Connector;
using talnorio.Global;
using talnorio.Global.UI;

namespace talnorio.Global.UI
{
    /// <summary>
    /// 세션이 초기화 된 경우
    /// 타이틀로 돌아갑니다.
    /// </summary>
    public class PopupSessionFail : PopupBase<PopupSessionFail>
    {
        //====================================================
        //====================================================
	    public PopupSessionFail()
        {
	    }
        
	    //====================================================
        //====================================================
	    protected override void Awake()
        {
            base.Awake();
        }

//============================================================
// Native FUNC
//============================================================
        //==========================================================
        //==========================================================
        void Start()
        {
        }

        //==========================================================
        //==========================================================
        void Update()
        {
        }

//============================================================
// Callback Event
//============================================================
        //==========================================================
        /// <summary>
        /// 타이틀로 이동합니다.
        /// 세션이 테이블에만 존재하기 때문에,
        /// 세션 정보 삭제 등의 처리는 불필요,
        /// 타이틀로 단순 이동하면 됨.
        /// </summary>
        //==========================================================
        public void OnClickOk()
        {
            // Closing first keeps a second tap from starting the transition twice.
            Close();   // 우선 팝업을 닫아서, 입력 및 터치를 막는다.

            // Already on the title scene, reloading it is skipped; a title click message is
            // published so the title screen handles the reset itself.
            if ( Singleton<SceneManager>.Instance.CurrScene == SceneManager.eSCENENAMES.scene_title )
            {
                // 이미 타이틀 화면 상황이라면, 타이틀에서 초기화 되었다는 메세지를 재생성합니다.
                MessageBroker.Default.Publish(new scene_title.MsgClick());
                return;
            }
            // An unfinished tutorial is ended before leaving, so its state does not carry over
            // into the title scene.
            if ( !Singleton<TutorialPlayer>.Instance.iscomplete )
                Singleton<TutorialPlayer>.Instance.EndTutorial();
            // The scene loads with fade on and loading screen off. LoadScene ignores the call
            // while another load is running, so the popup may already be closed with no transition
            // happening.
            Singleton<SceneManager>.Instance.LoadScene(SceneManager.eSCENENAMES.scene_title, true, false, new OnComplete 
            {
                onComplete = delegate { }, eCallType = OnComplete.eCALLTYPE.POSTFADE });
        }
    }
}
