/*
 * Moves the game between its named scenes one at a time. LoadScene stops the background music and
 * starts co_loadscene. That coroutine can show a mask animation and a loading gauge, loads the
 * target scene additively and unloads the previous one. It then runs the caller's completion
 * callbacks on either side of the closing mask animation and starts the new scene's music.
 * isAleadySceneLoading stays true for the whole coroutine, so overlapping requests are dropped.
 * While a mask animation plays, the loader resets maskAniComplete and polls it every frame, so
 * whatever drives the animation must set it back to true or the load stalls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

namespace talnorio.Global
{
    public class SceneManager : Singleton<SceneManager>
    {
        //====================================================
        //====================================================
        public enum eSCENENAMES
        {
            /// <summary>
            /// NONE is the starting value of CurrScene, and co_loadscene skips the unload step when
            /// the previous scene is NONE. The other members' names are turned into Unity scene
            /// names through ToString(), so renaming a member changes which scene gets loaded.
            /// </summary>
            NONE = 0,
            scene_title,
            scene_strategy,
            scene_mainlobby,
            scene_battle,
        }
		
		//====================================================
		//====================================================
        public eSCENENAMES CurrScene { get; private set; }// 현재 씬이름 프로퍼티
        /// <summary>
        /// Set true on the first step of co_loadscene and false only on its last step; LoadScene
        /// returns early while it is true.
        /// </summary>
        public bool isAleadySceneLoading { get; private set; }//동일한 씬 중복처리 방지 프로퍼티

        GameObject loadingObj;//로딩화면 오브젝트


        //==========================================================
        //==========================================================
        void Awake()
        {
            init();
        }
        /// <summary>
        /// Looks the overlay objects up by absolute hierarchy path; GameObject.Find returns null if
        /// the path is missing or the object is inactive when Awake runs.
        /// </summary>
        private void init()
        {
            fadeInOut = GameObject.Find("UI Root/Layer_depth5/fadeinout");
            loadingObj = GameObject.Find("UI Root/Layer_depth5/Load_circle");
        }
        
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

        #region Scene Load 기능
        //씬 로드 코루틴
        //@param : scene = 씬이름
        //@param : isFade = 페이드 여부

        [HideInInspector] public bool maskAniComplete = false;


        /// <summary>
        /// Null until the first load starts, then the most recent load operation, so callers can
        /// read its progress while the gauge runs.
        /// </summary>
        public AsyncOperation SceneLoadAsync { get { return ao1; } }

		GameObject fadeInOut;
        [SerializeField]
        float fadeDuration = 0f;

        AsyncOperation ao1;

        /// <summary>
        /// Completion hooks for LoadScene. eCallType chooses when onComplete fires: PREFADE right
        /// after the loading gauge closes, POSTFADE after the closing mask animation. With BOTH,
        /// onCompleteParam runs twice, first with true and then with false. onComplete_preFade and
        /// onComplete_postFade fire at those two points whatever eCallType is.
        /// </summary>
        public class OnComplete
        {
            public enum eCALLTYPE { PREFADE, POSTFADE, BOTH }
            public System.Action onComplete_preFade;
            public System.Action onComplete_postFade;
            public System.Action onComplete;
            public System.Action<bool > onCompleteParam;
            public eCALLTYPE eCallType;
        }
        IEnumerator co_loadscene(eSCENENAMES scene, bool isFade, OnComplete onCompleteArg, bool bShowLoading)
		{
            isAleadySceneLoading = true;

            if ( bShowLoading )
            {
                maskAniComplete = false;
                StartCoroutine(LoadingMask.Instance.OpenMaskAni(false));
                while (maskAniComplete == false)
                {
                    yield return null;
                }

                LoadingBase<LoadingSlider>.Instance.Open();
                // Waits one rendered frame so the loading slider is drawn before the mask covering
                // it is closed.
                yield return new WaitForEndOfFrame();
                
                LoadingMask.Instance.Close();
            }

            if ( bShowLoading )
            {
                LoadingBase<LoadingSlider>.Instance.ShowMinGauge();
                yield return new WaitForSeconds (0.05f); //로딩화면 최소100% 노출
            }

            // Additive mode keeps the current scene loaded until the new one is active; it is
            // unloaded further down.
            ao1 = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene.ToString(), LoadSceneMode.Additive);
            // With activation held back, Unity stops the reported progress at 0.9. The loop below
            // releases activation once that value is reached so isDone can become true.
            ao1.allowSceneActivation = false;

            if ( bShowLoading )
            {
                StartCoroutine(LoadingBase<LoadingSlider>.Instance.co_LoadingGauge());
            }

            while (!ao1.isDone)
            {
                if (ao1.progress >= 0.9f)
                {
                    ao1.allowSceneActivation = true;
                }
                yield return null;
            }
            
            // CurrScene switches to the new scene before the old one finishes unloading, so code
            // that reads it during the unload already sees the new scene.
            eSCENENAMES oldScene = CurrScene; CurrScene = scene;
            if ( oldScene != eSCENENAMES.NONE )
            {
                AsyncOperation ao2 = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(oldScene.ToString());
                while ( !ao2.isDone )
                {
                    if (ao2.progress >= 0.9f)
                    {
                        ao2.allowSceneActivation = true;
                    }
                    yield return null;
                }
            }
            
            if ( bShowLoading ) LoadingBase<LoadingSlider>.Instance.Close();

            // Example: with eCallType PREFADE, onComplete runs here; with BOTH,
            // onCompleteParam(true) runs here and onCompleteParam(false) runs after the mask
            // animation.
            if ( onCompleteArg != null && onCompleteArg.onComplete != null && onCompleteArg.eCallType == OnComplete.eCALLTYPE.PREFADE ) onCompleteArg.onComplete();
            if ( onCompleteArg != null && onCompleteArg.onCompleteParam != null && onCompleteArg.eCallType == OnComplete.eCALLTYPE.BOTH ) onCompleteArg.onCompleteParam(true);
            if ( onCompleteArg != null && onCompleteArg.onComplete_preFade != null ) onCompleteArg.onComplete_preFade();

            if ( bShowLoading )
            {
                maskAniComplete = false;
                StartCoroutine(LoadingMask.Instance.OpenMaskAni(true));
                while (maskAniComplete == false)
                {
                    yield return null;
                }

                LoadingMask.Instance.Close();
            }

            if ( onCompleteArg != null && onCompleteArg.onComplete != null && onCompleteArg.eCallType == OnComplete.eCALLTYPE.POSTFADE ) onCompleteArg.onComplete();
            if ( onCompleteArg != null && onCompleteArg.onCompleteParam != null && onCompleteArg.eCallType == OnComplete.eCALLTYPE.BOTH ) onCompleteArg.onCompleteParam(false);
            if ( onCompleteArg != null && onCompleteArg.onComplete_postFade != null ) onCompleteArg.onComplete_postFade();
            

            // scene_battle, and any value not listed, starts no music; because LoadScene stopped
            // the BGM, those scenes stay silent.
            switch (scene)
            {
                case eSCENENAMES.scene_battle:
                    break;
                case eSCENENAMES.scene_mainlobby:
                    BgmManager.Instance.PlayBGM("lobby");
                    break;
                case eSCENENAMES.scene_strategy:
                    BgmManager.Instance.PlayBGM("strategy");
                    break;
                case eSCENENAMES.scene_title:
                    BgmManager.Instance.PlayBGM("title");
                    break;
            }

            // Cleared only after every callback has run, so a LoadScene call made from inside a
            // completion callback is ignored.
            isAleadySceneLoading = false;
            yield return null;
        }
		
		//====================================================
		//====================================================
        public void LoadScene(eSCENENAMES sceneName, bool isFadeinout, bool bShowLoading = true, OnComplete onCompleteArg = null)
        {
            // A request made during a load is dropped, not queued.
            if (isAleadySceneLoading) return;//현재 씬로딩 중이면 처리안함.

            BgmManager.Instance.StopBGM();
            StartCoroutine(co_loadscene(sceneName, isFadeinout, onCompleteArg, bShowLoading));
        }
		#endregion
    }
}
