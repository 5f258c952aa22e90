/*
 * Drives the single rendering camera of the battle. Each LateUpdate it blends toward targetCam,
 * which is one of the disabled reference cameras handed out by the focused ship's CameraOrbit. The
 * zoom methods step CURRZOOMLEVEL between FAR, NORMAL and NEAR and pick the matching reference
 * camera. ChangeFocusShip sets which ship is watched (targetBegin) and which ship it faces
 * (targetEnd). During free play, touch swipes feed proc_nextcam for horizontal moves and proc_zoom
 * for vertical ones. Other code reaches it through the static Instance and the MessageBroker.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using talnorio.Battle.UI;
using TacticalData;
using talnorio.Global.Tutorial;

namespace talnorio.Battle
{
    public class CameraSmoothFollow : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; CameraOrbit and DefaultCamera wait on or read it, and the last
        /// instance to wake wins.
        /// </summary>
        public static CameraSmoothFollow Instance = null;
        public class MsgNewTarget
        {
            public string ShipUID;
        }
        public class MsgInitPosRot
        {
            public Vector3 pos;
            public Vector3 rot;
            public float fov;
        }
        public class MsgZoomLevel
        {
        }

        public enum ZoomLevel : int
        {
            NONE = 0,
            NEAR,
            NORMAL,
            FAR,
            RAID
        }
        ZoomLevel currZoomLevel;
        public ZoomLevel CURRZOOMLEVEL
        {
            get { return currZoomLevel; }
            // Every assignment publishes MsgRefreshState, even when the level does not change, so
            // the zoom buttons can re-read the level.
            private set
            {
                currZoomLevel = value;

                MessageBroker.Default.Publish(new ControllerZoomBtn.MsgRefreshState());
            }
        }

        public GameObject targetBegin;
        /// <summary>
        /// The parent object of the ship being faced; CameraOrbit aims its rig at the
        /// ControllerShip found under it.
        /// </summary>
        public GameObject targetEnd { get; private set; }
        public string CurrFocusShipUID { get; private set; }
        private Camera cam;
        Vector3 velocity = Vector3.zero;
        public Camera targetCam;
        float duration = 0.5f;
        private bool isLerp = false;
        private float _accum = 0;

        private float accum { get { return _accum; } set { _accum = value; } }
        /// <summary>
        /// Progress of the current blend, from 0 to 1. For example, 0.25 s into the 0.5 s duration
        /// gives 0.5.
        /// </summary>
        public float lerp { get { return accum / duration; } }

        private Vector2 TouchPos_Began;
        private Vector2 TouchPos_Ended;

        void Awake()
        {
            cam = this.GetComponent<Camera>();
            
            isLerp = false;
            Instance = this;

            // Places the camera at once from the pose DefaultCamera publishes. The subscription
            // exists as soon as Instance is set, so a publisher that waits for Instance cannot
            // miss it.
            MessageBroker.Default.Receive<MsgInitPosRot>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                this.transform.position = _x.pos;
                this.transform.rotation = Quaternion.Euler(_x.rot);
                this.GetComponent<Camera>().fieldOfView = _x.fov;

                return;
            });
        }

        /// <summary>
        /// isLerp turns on at the first frame, so only frames before Start copy targetCam directly.
        /// The loop then only holds this coroutine until the scene reaches AFTER_CINEMATIC.
        /// </summary>
        IEnumerator Start()
        {
            isLerp = true;
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (scene_battle.Instance.STATUS != scene_battle.Status.AFTER_CINEMATIC)
            {
                yield return wait;
            }

            yield return null;
        }
        public void MoveTo(Vector3 pos, float time)
        {
            iTween.MoveTo(this.gameObject, iTween.Hash(
                "time", time,
                "position", pos));
        }
        public void RotateTo(Quaternion rot, float time)
        {
            iTween.RotateTo(this.gameObject, iTween.Hash(
                "time", time,
                "rotation", rot.eulerAngles));
        }

        void onupdate_fov(float f)
        {           
            cam.fov = f;
        }
        void oncomplete_fov(float f)
        {
            cam.fov = f;
        }
        /// <summary>
        /// ValueTo calls onupdate_fov every tween step, and oncomplete_fov receives the exact
        /// target value so the field of view ends precisely on it.
        /// </summary>
        public void FovTo(float fov, float time)
        {
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", cam.fov,
                "to", fov,
                "time", time,
                "onupdate", "onupdate_fov",
                "oncomplete", "oncomplete_fov",
                "oncompleteparams", fov));
        }
        /// <summary>
        /// Each frame moves a fraction lerpRatio of the remaining gap from the current pose toward
        /// targetCam, while lerpRatio grows with accum. At 60 fps the first frame gives about 0.017
        /// / 0.5 ≈ 0.033, so 3.3% of the gap is covered. At accum = 0.5 the ratio is 1 and the
        /// camera lands exactly. Because each step starts from the current pose, the motion eases
        /// out.
        /// </summary>
        private void Lerp()
        {
            if (null == targetCam) { return; }

            if (isLerp)
            {
                accum += Time.deltaTime;
                // The clamp keeps the ratio at 1 after the blend ends, so the camera stays locked
                // onto targetCam while the reference camera moves with its ship.
                if (accum >= duration)
                {
                    accum = duration;
                }
                float lerpRatio = (accum) / duration;

                Vector3 newTargetCamPos = Vector3.zero;

                transform.position = Vector3.Lerp(this.transform.position, targetCam.transform.position, lerpRatio);
                transform.rotation = Quaternion.Slerp(this.transform.rotation, targetCam.transform.rotation, lerpRatio);
                cam.fov = Mathf.Lerp(cam.fov, targetCam.fov, lerpRatio);
            }
            else
            {
                this.transform.position = targetCam.transform.position;
                this.transform.rotation = targetCam.transform.rotation;
                cam.fov = targetCam.fov;
            }
        }
        void LateUpdate()
        {
            Lerp();
        }

        /// <summary>
        /// Steps one level inward: NONE and FAR go to NORMAL, and NORMAL goes to NEAR. NEAR and
        /// RAID stay as they are, although accum is still reset. Nothing happens unless targetBegin
        /// has a CameraOrbit beneath it.
        /// </summary>
        public void Camera_ZoomIn()
        {
            if (targetBegin == null) { return; }
            if (null == targetBegin.GetComponentInChildren<CameraOrbit>()) { return; }
            CameraOrbit beginCamOrbit = targetBegin.GetComponentInChildren<CameraOrbit>();
            // Resetting accum restarts the blend from wherever the camera is now.
            accum = 0;

            switch (CURRZOOMLEVEL)
            {
                case ZoomLevel.NONE:
                    CURRZOOMLEVEL = ZoomLevel.NORMAL;
                    targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.NORMAL);
                    MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ =  true});
                    break;
                case ZoomLevel.NORMAL:
                    CURRZOOMLEVEL = ZoomLevel.NEAR;
                    targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.ZOOMIN);
                    MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = true });
                    break;
                case ZoomLevel.FAR:
                    CURRZOOMLEVEL = ZoomLevel.NORMAL;
                    targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.NORMAL);
                    MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = true });
                    break;
            }
        }
        /// <summary>
        /// Steps one level outward: NEAR goes to NORMAL, and NORMAL goes to FAR. FAR is the only
        /// move that sends MsgHQLQ with isHQ false. FAR, NONE and RAID stay unchanged.
        /// </summary>
        public void Camera_ZoomOut()
        {
            if (targetBegin == null) { return; }
            if (null == targetBegin.GetComponentInChildren<CameraOrbit>()) { return; }
            CameraOrbit beginCamOrbit = targetBegin.GetComponentInChildren<CameraOrbit>();
            accum = 0;

            switch (CURRZOOMLEVEL)
            {
                case ZoomLevel.NEAR:
                    CURRZOOMLEVEL = ZoomLevel.NORMAL;
                    targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.NORMAL);
                    MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = true });
                    break;
                case ZoomLevel.NORMAL:
                    CURRZOOMLEVEL = ZoomLevel.FAR;
                    targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.ZOOMOUT);
                    MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = false });
                    break;
            }
        }
        /// <summary>
        /// The level and accum change before the scene check, so the level becomes NORMAL even when
        /// no battle scene exists; the camera only changes when targetBegin is set.
        /// </summary>
        public void Camera_Normal()
        {
            accum = 0;
            CURRZOOMLEVEL = ZoomLevel.NORMAL;
            if (null == scene_battle.Instance)
            {
                return;
            }
            if (targetBegin != null)
            {
                CameraOrbit beginCamOrbit = targetBegin.GetComponentInChildren<CameraOrbit>();
                targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.NORMAL);
                MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = true });
            }
        }
        /// <summary>
        /// Works like Camera_Normal but targets the Raid camera. If the rig has none, GetCam gives
        /// null and Lerp then leaves the camera where it is.
        /// </summary>
        public void Camera_Raid()
        {
            accum = 0;
            CURRZOOMLEVEL = ZoomLevel.RAID;
            if (null == scene_battle.Instance)
            {
                return;
            }
            if (targetBegin != null)
            {
                CameraOrbit beginCamOrbit = targetBegin.GetComponentInChildren<CameraOrbit>();
                targetCam = beginCamOrbit.GetCam(CameraOrbit.eSTATE.RAID);
                MessageBroker.Default.Publish(new ControllerShip.MsgHQLQ() { isHQ = true });
            }
        }
        void OnEnable()
        {
        }

        /// <summary>
        /// Swipes are ignored unless the tutorial player reports free play.
        /// </summary>
        void proc_input()
        {
            if (!Singleton<talnorio.Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay() ) {
                return;
            }
            proc_input_touch();
        }

        /// <summary>
        /// Only the first touch is tracked: Began stores the start and Ended measures the swipe.
        /// </summary>
        void proc_input_touch()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];

                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        this.TouchPos_Began = touch.position;
                        this.TouchPos_Ended = this.TouchPos_Began;
                        break;
                    case TouchPhase.Ended:
                        this.TouchPos_Ended = touch.position;
                        Vector2 touchDirection = this.TouchPos_Ended - this.TouchPos_Began;
                        float toushSpan = touchDirection.magnitude;

                        // A swipe counts when its length reaches 10% of the screen width
                        // (horizontal) or height (vertical). On 1920×1080, (300, 50) has length ≈
                        // 304 ≥ 192, so it changes ship. (20, −150) has length ≈ 151 ≥ 108, so it
                        // zooms out. A swipe with |x| equal to |y| does nothing.
                        var spanRatio = 0.1f;
                        float criteriaX = Screen.width * spanRatio;
                        float criteriaY = Screen.height * spanRatio;
                        if (Mathf.Abs(touchDirection.x) > Mathf.Abs(touchDirection.y) && toushSpan >= criteriaX)
                        {
                            proc_nextcam((int)touchDirection.x);
                        }
                        else if (Mathf.Abs(touchDirection.x) < Mathf.Abs(touchDirection.y) && toushSpan >= criteriaY)
                        {
                            proc_zoom((int)touchDirection.y);
                        }
                        break;
                    case TouchPhase.Moved:
                        break;
                    case TouchPhase.Stationary:
                        break;
                }
            }
        }

        delegate bool delNextCam();
        /// <summary>
        /// Tries each candidate in order and stops at the first one that actually changes focus,
        /// for example skipping a node whose ship is dead or hidden.
        /// </summary>
        void nextFindCam(delNextCam[] nextCamFuncs)
        {
            foreach (delNextCam func in nextCamFuncs)
            {
                bool isChanged = func();
                if (isChanged)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// The order of candidates depends on the current formation node and the swipe direction.
        /// From node_0, a positive swipe tries the right ship (node_2), then the left (node_1),
        /// then the base. The base is always a last fallback from a side node.
        /// </summary>
        void proc_nextcam(int sign)
        {
            delNextCam[] nextCamFunc = null;
            switch (targetBegin.name)
            {
                case "node_0":
                    if (sign > 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetRight,
                            ChangeTargetLeft,
                            ChangeTargetBase
                        };
                    }
                    else if (sign < 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetLeft,
                            ChangeTargetRight,
                            ChangeTargetBase
                        };
                    }

                    break;
                case "node_1":
                    if (sign > 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetBase,
                            ChangeTargetRight,
                            ChangeTargetLeft
                        };
                    }
                    else if (sign < 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetRight,
                            ChangeTargetBase,
                            ChangeTargetLeft
                        };
                    }
                    break;
                case "node_2":
                    if (sign > 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetLeft,
                            ChangeTargetBase,
                            ChangeTargetRight
                        };
                    }
                    else if (sign < 0)
                    {
                        nextCamFunc = new delNextCam[]
                        {
                            ChangeTargetBase,
                            ChangeTargetLeft,
                            ChangeTargetRight
                        };
                    }
                    break;
                default:
                    break;
            }
            nextFindCam(nextCamFunc);
        }

        /// <summary>
        /// Unity's touch y grows upward, so an upward swipe (positive sign) zooms in and a downward
        /// one zooms out. NEAR only accepts zoom out and FAR only zoom in.
        /// </summary>
        public void proc_zoom(int sign)
        {
            switch (CURRZOOMLEVEL)
            {
                case ZoomLevel.NONE:
                    break;
                case ZoomLevel.NEAR:
                    if (sign < 0)
                    {
                        Camera_ZoomOut();
                    }
                    break;
                case ZoomLevel.NORMAL:
                    if (sign < 0)
                    {
                        Camera_ZoomOut();
                    }
                    else if (sign > 0)
                    {
                        Camera_ZoomIn();
                    }
                    break;
                case ZoomLevel.FAR:
                    if (sign > 0)
                    {
                        Camera_ZoomIn();
                    }
                    break;
                default:
                    break;
            }
        }
        void proc_input_keyboard()
        {
        }

        void Update()
        {
            proc_input();
        }


        /// <summary>
        /// Returns false, leaving the focus unchanged, for a null, dead or hidden ship, or when no
        /// end ship is given and the ship has no TargetShip.
        /// </summary>
        public bool ChangeFocusShip(ControllerShip beginShip, ControllerShip endShip = null)
        {
            if (null == beginShip)
            {
                Debug.Assert(false);
                return false;
            }

            if (ControllerShip.eSTATE.DEATH == beginShip.eState || ControllerShip.eSTATE.HIDE == beginShip.eState)
            {
                return false;
            }

            if (null == endShip)
            {
                endShip = beginShip.TargetShip;
            }

            if (null == endShip)
            {
                return false;
            }

            if (null == beginShip.TargetShip.gameObject.transform.parent)
            {
                return false;
            }

            // targetBegin is the ship's parent: the formation node whose name proc_nextcam reads,
            // and under which the zoom methods look for CameraOrbit.
            this.targetBegin = beginShip.transform.parent.gameObject;

            ControllerShip tmpEnd = endShip;
            this.targetEnd = tmpEnd.gameObject.transform.parent.gameObject;
            
            CurrFocusShipUID = beginShip.UID;

            CameraOrbit camOrbit = beginShip.Node_Cameras.GetComponent<CameraOrbit>();
            Camera focusCam = null;

            // Keeps the current zoom level on the new ship. With NONE, Camera_Normal also moves
            // the level to NORMAL. With NEAR or FAR, the following ZoomIn or ZoomOut call finds no
            // matching step, so only accum is reset and MsgHQLQ is not sent.
            switch (CURRZOOMLEVEL)
            {
                case ZoomLevel.NONE:
                case ZoomLevel.NORMAL:
                    focusCam = camOrbit.GetCam(CameraOrbit.eSTATE.NORMAL);
                    SetTargetCam(focusCam);
                    Camera_Normal();

                    break;
                case ZoomLevel.NEAR:
                    focusCam = camOrbit.GetCam(CameraOrbit.eSTATE.ZOOMIN);
                    SetTargetCam(focusCam);
                    Camera_ZoomIn();

                    break;
                case ZoomLevel.FAR:
                    focusCam = camOrbit.GetCam(CameraOrbit.eSTATE.ZOOMOUT);
                    SetTargetCam(focusCam);
                    Camera_ZoomOut();

                    break;
                case ZoomLevel.RAID:
                    focusCam = camOrbit.GetCam(CameraOrbit.eSTATE.RAID);
                    SetTargetCam(focusCam);
                    break;
                default:
                    break;
            }


            // Announces the change: first a hit-effect message with an empty ShipUID and Toggle
            // false, then MsgNewTarget carrying the new ship's UID.
            ControllerUIHitEFF.Msg tmpMsg = new ControllerUIHitEFF.Msg();
            tmpMsg.ShipUID = string.Empty;
            tmpMsg.Toggle = false;
            MessageBroker.Default.Publish(tmpMsg);


            MessageBroker.Default.Publish(new MsgNewTarget() { ShipUID = beginShip.UID });

            return true;
        }

        /// <summary>
        /// Picks node_form1 to node_form3 under the blue team to match the player's ship count; any
        /// other count gives null.
        /// </summary>
        Transform NODE_FORM
        {
            get
            {
                Transform ret = null;
                switch (Singleton<StrToTacData>.Instance.MyShipCount())
                {
                    case 3:
                        ret = scene_battle.Instance.node_blueteam.Find("node_form3");
                        break;
                    case 2:
                        ret = scene_battle.Instance.node_blueteam.Find("node_form2");
                        break;
                    case 1:
                        ret = scene_battle.Instance.node_blueteam.Find("node_form1");
                        break;
                    default:
                        break;
                }
                return ret;
            }
        }

        /// <summary>
        /// node_0, node_1 and node_2 hold the base, left and right ships. Each of these methods
        /// returns false when its node is missing or when ChangeFocusShip refuses, including when
        /// no ship is found under the node.
        /// </summary>
        public bool ChangeTargetBase()
        {
            Transform nodeBase = NODE_FORM.Find("node_0");
            if (null == nodeBase)
            {
                return false;
            }
            ControllerShip shipBase = nodeBase.GetComponentInChildren<ControllerShip>();

            return ChangeFocusShip(shipBase);
        }
        public bool ChangeTargetLeft()
        {
            Transform nodeLeft = NODE_FORM.Find("node_1");
            if (null == nodeLeft)
            {
                return false;
            }
            ControllerShip shipLeft = nodeLeft.GetComponentInChildren<ControllerShip>();

            return ChangeFocusShip(shipLeft);
        }
        public bool ChangeTargetRight()
        {
            Transform nodeRight = NODE_FORM.Find("node_2");
            if (null == nodeRight)
            {
                return false;
            }
            ControllerShip shipRight = nodeRight.GetComponentInChildren<ControllerShip>();

            return ChangeFocusShip(shipRight);
        }
        public Camera GetCurrTargetCam()
        {
            return targetCam;
        }

        /// <summary>
        /// Resetting accum makes the camera blend to the new target from its current pose over
        /// duration.
        /// </summary>
        public void SetTargetCam(Camera cam, bool isImmediatly = false)
        {
            this.targetCam = cam;
            accum = 0.0f;
        }

        /// <summary>
        /// Toggles the Camera component on this object, turning rendering of the battle view on or
        /// off.
        /// </summary>
        public bool GetRenderingToggle()
        {
            return this.GetComponent<Camera>().enabled;
        }

        public void SetRenderingToggle(bool isRendering)
        {
            this.GetComponent<Camera>().enabled = isRendering;
        }
    }
}
