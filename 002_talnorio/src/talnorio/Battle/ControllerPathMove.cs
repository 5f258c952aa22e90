/*
 * Moves this object along a MotionPath whose control points are loaded from the database for the
 * current game mode and stage. co_PlayMove waits for the battle scene, loaded data and a path.
 * When not already looping, it first runs a two-point intro leg and waits for LinearMove to flag
 * completion. It then rebuilds the path without its first point and switches to looping.
 * LinearMove advances the normalized position uv each LateUpdate, but only while isOn is true, and
 * isOn changes only through MsgToggle messages. isCompleted is the handshake between LinearMove,
 * the coroutine and StartPathToLoop.
 */
using System.Collections;
using System.Collections.Generic;
using talnorio.databox;
using UnityEngine;
using UniRx;

namespace talnorio.Battle
{
    /// <summary>
    /// 경로따라 움직이는 컨트롤러
    /// 경로는 모션패스 이용
    /// </summary>
    public class ControllerPathMove : MonoBehaviour
    {
        public MotionPath motionPath;
        public bool loop;
        public float uv;
        public float SPEED = 1.0f;
        float RotateDamp = 1.0f / 8f;
        private Coroutine co_Handle;
        private bool isCompleted = false;


        public bool isOn { get; set; }


        //모션패스에 경로를 만드는 함수
        private void MakePathFromDB()
        {
            if (motionPath == null)
                return;

			// Each game mode finds the tactics map index in its own table; a mode not listed here
			// leaves the index at 0.
			int stage_idx = Singleton<StrToTacData>.Instance.rootData.Value<int>("stage_idx");
            int tacticsMapIdx = 0;
            switch( scene_battle.Instance.CurrGameMode )
            {
            case talnorio.Mainlobby.EChapterSpecies.BattleSimulation:
                tacticsMapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "simulationstage_info", " idx=" + stage_idx );
                break;
            case talnorio.Mainlobby.EChapterSpecies.BattleInfinite:
                tacticsMapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "infinitestage_info", " idx=" + stage_idx );
                break;
            case talnorio.Mainlobby.EChapterSpecies.BattleDaily:
            case talnorio.Mainlobby.EChapterSpecies.BattlPVP:
            case talnorio.Mainlobby.EChapterSpecies.BattleTutorial:
                tacticsMapIdx = Singleton<StrToTacData>.Instance.rootData["str_to_tac"].Value<int>("tacticsmap_idx");
                break;
            case talnorio.Mainlobby.EChapterSpecies.Story:
                int pos_idx = Singleton<StrToTacData>.Instance.rootData["str_to_tac"].Value<int>("pos_idx");
                tacticsMapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "strategymap_position", " idx=" + pos_idx );
                break;

            case talnorio.Mainlobby.EChapterSpecies.BattleRaid:
                stage_idx = Singleton<StrToTacData>.Instance.rootData.Value<int>("stage_idx");
                tacticsMapIdx = SelectQR.QRFirst_int("tacticsmap_idx", "raid_boss_info", "idx="+stage_idx);
                break;
            }
            // The map's route type picks which stored route LoadBattleShipPath returns for this
            // path's name.
            int routeType = SelectQR.QRFirst_int("route_type_index", "tacticsmap_info", " idx= " + tacticsMapIdx );

            Vector3[] paths = SQLQuery.LoadBattleShipPath(scene_battle.BattleForm, motionPath.name, routeType);
            motionPath.controlPoints = paths;
        }





        //시작지점으로 나가는 함수
        private void BuildPathToIntro()
        {
            MakePathFromDB();

            //시작 -> 목표지점 경로만 만들어서 적용
            //실제 출항시 사용
            Vector3[] points = new Vector3[2];
            // Assumes the loaded route has at least two control points: the start and the first
            // target point.
            points[0] = motionPath.controlPoints[0];
            points[1] = motionPath.controlPoints[1];
            motionPath.controlPoints = points;

            // A path of near-zero length is not animated; the object is just placed on the first
            // point.
            if (motionPath.length > 0.001f)
            {
                motionPath.Rebuild();
                LinearMove();
                // Turns to face the intro leg's target point.
                this.transform.LookAt(motionPath.controlPoints[1]);
            }
            else
            {
                this.transform.position = motionPath.controlPoints[0];
            }
        }



        private void BuildPathToLoop()
        {
            MakePathFromDB();

            //시작 -> 목표지점 경로제거 적용
            ArrayList ls = new ArrayList(motionPath.controlPoints);
            // Drops the start point so the loop begins at the intro's target point; for example
            // points A,B,C,D become B,C,D.
            ls.RemoveRange(0, 1);
            motionPath.controlPoints = (Vector3[])ls.ToArray(typeof(Vector3));

            if (motionPath.length > 0.001f)
            {
                motionPath.Rebuild();
                LinearMove();
            }
            else
            {
                this.transform.position = motionPath.controlPoints[0];
            }
        }



        /// <summary>
        /// Switches straight to the loop route when the intro is being skipped.
        /// </summary>
        public void StartPathToLoop()
        {
            //강제로 루프 상태로 바꿈
            //이미 진입된 상태라서 i=0 i==lenth-1 경로가 실행안됨
            isCompleted = true;
            // With loop already true, the coroutine's own switch to the loop route is skipped, so
            // the route is built only here.
            loop = true;
            BuildPathToLoop();
        }


        private void OnEnable()
        {
            // Restarts the movement sequence each time the component is enabled, stopping any
            // earlier run first.
            if (co_Handle != null)
                StopCoroutine(co_Handle);

            co_Handle = StartCoroutine(co_PlayMove());
        }



        private void Awake()
        {
            MessageBroker.Default.Receive<MsgToggle>()
                .TakeUntilDestroy(this)
                .Subscribe(_x => {
                    // A null receiver means the toggle is broadcast to every listener; otherwise
                    // only the named GameObject reacts.
                    if (_x.receiver == null) {
                        isOn = _x.isOn;
                    }
                    else if (gameObject == _x.receiver){
                        isOn = _x.isOn;
                    }
                })
                ;
        }


        IEnumerator co_PlayMove()
        {
            WaitForFixedUpdate wait = new WaitForFixedUpdate();
            while (scene_battle.Instance == null){
                yield return wait;
            }
            //DB 로드될때까지..
            while (Core.data.Count == 0)
                yield return null;

            uv = 0f;
            // Movement stays off until a MsgToggle turns it on.
            isOn = false;    //별도의 이벤트가 인바이우돼기전에는 비활성.

            while (motionPath == null)
                yield return wait;


            // An empty path only waits two seconds; the loop route is still built below.
            if (motionPath.length <= 0.001f)
            {
                yield return new WaitForSeconds(2f);
            }
            else
            {
                if(!loop)
                {
                    BuildPathToIntro();
                    isCompleted = false;
                    while (!isCompleted)
                        yield return null;
                }
            }

            if (!loop)
            {
                loop = true;
                BuildPathToLoop();
            }

            yield return null;
        }




        #region 함수를 이용하는 방식
        /////////////////////////////////////////////////////////////
        //함수만 부르는 방식. LateUpdate에서 처리됨
        private void LinearMove()
        {
            if (motionPath.length <= 0.001f)
                return;

            // Advances uv by SPEED/length per second; with SPEED 1 and length 50, one lap takes 50
            // seconds. A negative SPEED runs the path backwards.
            uv += (SPEED / motionPath.length) * Time.deltaTime;

            if (loop)
            {
                if (uv < 0f || uv > 1f)
                    isCompleted = true;

                // Wraps uv into 0..1: -0.1 becomes 0.9 and 1.2 becomes 0.2.
                uv = ((uv < 0f ? 1.0f + uv : uv) % 1f);
            }
            else
            {
                // Outside loop mode uv is not clamped, so values past 1 reach the path query.
                if (uv > 1f)
                    isCompleted = true;
            }

            Vector3 position = motionPath.PointOnNormalizedPath(uv);
            this.transform.position = position;

            Vector3 rotation = motionPath.NormalOnNormalizedPath(uv);
            Vector3 prevVelocity = Vector3.zero;
            // Eases the facing toward the path normal over about RotateDamp (0.125 s), reversed
            // when SPEED is negative.
            this.transform.forward = Vector3.SmoothDamp(
                this.transform.forward, SPEED > 0 ? rotation : -rotation, ref prevVelocity, RotateDamp);
        }
        #endregion


        #region LateUpdate 함수를 이용하는 방식
        void Start()
        {
        }

        void LateUpdate()
        {
            if (isOn && motionPath != null){
                LinearMove();
            }
        }
        #endregion


        #region 메시지
        /// <summary>
        /// Message published through the UniRx MessageBroker to switch path movement on or off.
        /// </summary>
        public class MsgToggle
        {
            public Object receiver;
            public bool isOn;
        }
        #endregion
    }
}
