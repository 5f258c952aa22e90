/*
 * Turns touch and mouse input into camera panning, pinch zoom, wheel zoom and release inertia.
 * Update runs only while dragging is enabled, which is fixed at construction by the tutorial's
 * free-play flag. It then branches on the touch count: one finger pans, two fingers zoom along the
 * camera's forward axis, and anything else handles the wheel or lets the last pan velocity in
 * camera.ScrollVal decay. The pan path reads the IsLimitX/IsLimitZ flags on StrategyCameraLimit,
 * and the no-touch path clears them. Every finished or idle gesture reports through the shared end
 * callback.
 */
using System;
using UnityEngine;
using talnorio.Global.Tutorial;

namespace talnorio.Strategy
{
    public class StrategyCameraControlState : StrategyCameraState
    {
        /// <summary>
        /// Finger spacing in screen units from the previous pinch frame. Zero means there is no
        /// baseline yet.
        /// </summary>
        private float touchDistance;
        /// <summary>
        /// Zoom keeps the camera's world height between downMin and upMax.
        /// </summary>
        private float upMax = 60f;
        private float downMin = 20f;
        /// <summary>
        /// This is the per-frame pan delta cap per axis for a 1280-pixel-wide screen. The
        /// constructor rescales it.
        /// </summary>
        private float moveMax = 30f;
        private Vector3 oldPos = Vector3.zero;
        private bool isDrag = true;

        public StrategyCameraControlState(
            StrategyCamera _camera,
            Action<StrategyCameraState> _moveEnd) : base(CameraMoveType.Control, _camera, _moveEnd)
        {
            // The cap is scaled to screen width: a 1920-pixel screen gives 45, so one frame pans
            // at most 45 × 0.05 = 2.25 units per axis.
            moveMax *= Screen.width / 1280f;

            var isFreePlay = Singleton<TutorialPlayer>.Instance.IsFreePlay();
            isDrag = isFreePlay;
        }

        ~StrategyCameraControlState()
        {

        }

        /// <summary>
        /// Pans from the finger's frame delta. Screen x maps to world x and screen y to world z.
        /// The result is stored in ScrollVal so it can keep gliding after release.
        /// </summary>
        void TouchOneUpdate(GodTouches.GodPhase phase)
        {
            switch (phase)
            {
                case GodTouches.GodPhase.Began:
                    break;
                case GodTouches.GodPhase.Moved:
                    {
                        var pos = GodTouches.GodTouch.GetDeltaPosition();
                        // Each axis is clamped separately to ±moveMax, so a fast flick cannot jump
                        // the camera.
                        pos.x = Mathf.Abs(pos.x) > moveMax ?
                            (pos.x > 0 ? moveMax : -moveMax) : pos.x;
                        pos.y = Mathf.Abs(pos.y) > moveMax ?
                            (pos.y > 0 ? moveMax : -moveMax) : pos.y;
                        camera.ScrollVal =
                            new Vector3(pos.x, 0f, pos.y) * 0.05f;

                        StrategyCameraLimit limit =
                            camera.GetComponent<StrategyCameraLimit>();

                        // An axis flagged by the boundary check loses its pan component. With both
                        // flags set, ScrollVal becomes zero and the camera stays put.
                        if (limit.IsLimitX)
                        {
                            camera.ScrollVal =
                                new Vector3(0f, 0f, camera.ScrollVal.z);
                        }

                        if (limit.IsLimitZ)
                        {
                            camera.ScrollVal =
                                new Vector3(camera.ScrollVal.x, 0f, 0f);
                        }

                        camera.transform.position += camera.ScrollVal;
                    }
                    break;
                case GodTouches.GodPhase.Ended:
                    moveEnd(this);
                    break;
                default:
                    {
                        moveEnd(this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Pinch zoom: the change in finger spacing moves the camera along its forward vector, and
        /// spreading the fingers by 20 units moves it 1 unit forward.
        /// </summary>
        void TouchMultiUpdate(GodTouches.GodPhase phase)
        {
            switch (phase)
            {
                case GodTouches.GodPhase.Began:
                    {
                        var a = GodTouches.GodTouch.GetPosition(0);
                        var b = GodTouches.GodTouch.GetPosition(1);
                        touchDistance = Vector3.Distance(a, b);
                    }
                    break;
                case GodTouches.GodPhase.Moved:
                    {
                        var a = GodTouches.GodTouch.GetPosition(0);
                        var b = GodTouches.GodTouch.GetPosition(1);
                        var tempdis = Vector3.Distance(a, b);
                        // Without a baseline, the first Moved frame only records the spacing,
                        // which avoids a jump from a zero starting distance.
                        if (touchDistance == 0f)
                        {
                            touchDistance = tempdis;
                            return;
                        }

                        var vec = camera.transform.forward *
                            ((tempdis - touchDistance) * 0.05f);

                        var pos = camera.transform.position + vec;

                        // An overshoot past a height bound is trimmed to land exactly on it. From
                        // y = 55 with vec.y = 10, pos.y is 65, i = 0.5, and the camera moves half
                        // of vec to y = 60. A camera already at or past the bound does not move.
                        if (pos.y > upMax)
                        {
                            if (camera.transform.position.y < upMax)
                            {
                                float i = (pos.y - upMax) / vec.y;
                                camera.transform.position += (vec - vec * i);
                            }
                        }
                        else if (pos.y < downMin)
                        {
                            if (camera.transform.position.y > downMin)
                            {
                                float i = (pos.y - downMin) / vec.y;
                                camera.transform.position += (vec - vec * i);
                            }
                        }
                        else
                        {
                            camera.transform.position = pos;
                        }

                        // The baseline moves forward every frame, so zoom follows the per-frame
                        // change in spacing, not the total since the pinch began.
                        touchDistance = tempdis;
                    }
                    break;
                case GodTouches.GodPhase.Ended:
                    // The baseline is cleared so the next pinch starts fresh.
                    touchDistance = 0f;
                    moveEnd(this);
                    break;
                default:
                    {
                        moveEnd(this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Wheel zoom: each wheel unit moves 10 units along forward. A step past a height bound is
        /// scaled by i so the camera lands exactly on that bound. The end callback fires after
        /// every wheel step.
        /// </summary>
        void MouseWheelUpdate(float value)
        {
            var vec = camera.transform.forward * (value * 10f);
            var pos = camera.transform.position + vec;

            if (pos.y > upMax)
            {
                float i = (upMax - camera.transform.position.y) / vec.y;
                camera.transform.position += vec * i;
            }
            else if (pos.y < downMin)
            {
                float i = (downMin - camera.transform.position.y) / vec.y;
                camera.transform.position += vec * i;
            }
            else
            {
                camera.transform.position = pos;
            }
            moveEnd(this);
        }

        public override void Update()
        {
            // While dragging is disabled, no input moves the camera and the end callback is never
            // raised from here.
            if (isDrag)
            {
                oldPos = camera.transform.position;
                var phase = GodTouches.GodTouch.GetPhase();
                var count = GodTouches.GodTouch.GetTouchCount();
                switch (GodTouches.GodTouch.GetTouchCount())
                {
                    case 1:
                        // A single touch clears any leftover glide and pinch baseline, so panning
                        // starts from rest.
                        camera.ScrollVal = Vector3.zero;
                        touchDistance = 0f;
                        TouchOneUpdate(GodTouches.GodTouch.GetPhase());
                        break;
                    case 2:
                        TouchMultiUpdate(GodTouches.GodTouch.GetPhase());
                        break;
                    default:
                        var val = GodTouches.GodTouch.GetMouseScrollWheel();
                        if (val != 0)
                        {
                            touchDistance = 0f;
                            camera.ScrollVal = Vector3.zero;
                            MouseWheelUpdate(val);
                        }
                        else
                        {
                            touchDistance = 0f;
                            // With no input, the last pan velocity decays by 10% per frame and
                            // keeps moving the camera. The end callback fires only once it is
                            // exactly zero.
                            if (camera.ScrollVal != Vector3.zero)
                            {
                                camera.ScrollVal *= 0.9f;
                                camera.transform.position += camera.ScrollVal;
                            }
                            else
                            {
                                moveEnd(this);
                            }

                            var limit = camera.GetComponent<StrategyCameraLimit>();
                            // Boundary flags are cleared only here, so an axis stays blocked for
                            // panning until every finger lifts and the wheel is still.
                            limit.IsLimitX = false;
                            limit.IsLimitZ = false;
                        }
                        break;
                }
            }
        }

    }
}
