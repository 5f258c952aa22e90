// Stand-in for the GodTouches input helper: one touch/mouse API read from the engine stand-in's Input (touches when there are any, else the left mouse button).
using UnityEngine;

namespace GodTouches
{
    public enum GodPhase { None = -1, Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public static class GodTouch
    {
        static Vector3 prevPosition;

        static bool UseTouches { get { return Input.touchCount > 0; } }

        /// <summary>The phase of the first touch, or of the left mouse button.</summary>
        public static GodPhase GetPhase()
        {
            if (UseTouches) return (GodPhase)(int)Input.GetTouch(0).phase;
            if (Input.GetMouseButtonDown(0)) { prevPosition = Input.mousePosition; return GodPhase.Began; }
            if (Input.GetMouseButton(0)) return GodPhase.Moved;
            if (Input.GetMouseButtonUp(0)) return GodPhase.Ended;
            return GodPhase.None;
        }

        public static int GetTouchCount()
        {
            if (UseTouches) return Input.touchCount;
            return Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) ? 1 : 0;
        }

        public static Vector3 GetPosition() { return GetPosition(0); }

        /// <summary>The screen position of touch index (the mouse for index 0 without touches).</summary>
        public static Vector3 GetPosition(int index)
        {
            if (UseTouches) return index < Input.touchCount ? (Vector3)Input.GetTouch(index).position : Vector3.zero;
            return index == 0 ? Input.mousePosition : Vector3.zero;
        }

        /// <summary>How far the first touch (or the mouse) moved since the last call.</summary>
        public static Vector3 GetDeltaPosition()
        {
            if (UseTouches) return Input.GetTouch(0).deltaPosition;
            Vector3 now = Input.mousePosition;
            Vector3 delta = now - prevPosition;
            prevPosition = now;
            return delta;
        }

        public static float GetMouseScrollWheel() { return Input.mouseScrollDelta.y; }

        /// <summary>Forgets the last position, so the next delta starts from where the pointer is.</summary>
        public static void Reset() { prevPosition = Input.mousePosition; }
    }
}
