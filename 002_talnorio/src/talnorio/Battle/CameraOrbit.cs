/*
 * Holds a ship's reference cameras and keeps them aimed at the current target. The cameras are the
 * children named "Normal", "ZoomIn", "ZoomOut" and an optional "Raid". Awake disables all of them,
 * so none renders; CameraSmoothFollow only reads the pose and field of view of whichever one
 * GetCam returns for a state. Each LateUpdate this object turns to face the ControllerShip under
 * CameraSmoothFollow.Instance.targetEnd, carrying the child cameras with it.
 */
using UnityEngine;
using System.Collections;

namespace talnorio.Battle
{
    public class CameraOrbit : MonoBehaviour
    {
        CameraQuake compQuake = null;
        public float VerticalDistanceFromShip = 500.0f;
        public float HorizonDistanceFromShip = 500.0f;
        private ControllerShip parentShip = null;
        private Vector3 originPosition = Vector3.zero;
        private Quaternion originRotation = Quaternion.identity;
        private bool isLerp = false;
        private Vector3 velocity = Vector3.zero;
        private Vector3 targetPos = Vector3.zero;
        private Camera camZoomin = null;
        private Camera camZoomout = null;
        private Camera camNormal = null;
        private Camera camRaid = null;

        public bool isDynamicDistance = false;
        private float accumTime = 0.0f;

        public eSTATE eState { get; private set; }
        /// <summary>
        /// Maps the parent ship's yaw onto a blend between VerticalDistanceFromShip (u = 0) and
        /// HorizonDistanceFromShip (u = 1). Yaw 135 folds to 45, giving u = 0.5 and the midpoint.
        /// Yaw 270 folds to 90, giving u = 1. Yaw 200 folds to 160; u would be 1.78, which Clamp01
        /// caps at 1.
        /// </summary>
        private float dynamicDistanceFromShip
        {
            get
            {
                float eulY = parentShip.transform.rotation.eulerAngles.y;
                if (eulY > 90.0f && eulY <= 180.0f)
                {
                    eulY = 180.0f - eulY;
                }
                if (eulY > 180.0f && eulY <= 360.0f)
                {
                    eulY = 360.0f - eulY;
                }


                float u = eulY / 90.0f;
                u = Mathf.Clamp01(u);

                float ret = Mathf.Lerp(VerticalDistanceFromShip, HorizonDistanceFromShip, u);
                return ret;
            }
        }
        public enum eSTATE : int
        {
            NONE,
            NORMAL,
            ZOOMOUT,
            ZOOMIN,
            RAID
        }

        void Awake()
        {
            eState = eSTATE.NONE;

            // The parent transform must carry a ControllerShip; Start and the zoom code in
            // CameraSmoothFollow rely on this object sitting directly under the ship.
            if (null == parentShip)
            {
                parentShip = this.transform.parent.GetComponent<ControllerShip>();
            }
            this.compQuake = this.GetComponent<CameraQuake>();

            // Find returns null for a missing child and GetComponent then throws, so the Normal,
            // ZoomIn and ZoomOut children are required. Each is disabled so it serves only as a
            // pose and field-of-view reference.
            camNormal = this.transform.Find("Normal").GetComponent<Camera>();
            camNormal.enabled = false;
            camZoomin = this.transform.Find("ZoomIn").GetComponent<Camera>();
            camZoomin.enabled = false;
            camZoomout = this.transform.Find("ZoomOut").GetComponent<Camera>();
            camZoomout.enabled = false;

            // Raid is optional; without it camRaid stays null and GetCam(RAID) returns null.
            if (null != this.transform.Find("Raid"))
            {
                camRaid = this.transform.Find("Raid").GetComponent<Camera>();
                camRaid.enabled = false;
            }
        }

        IEnumerator Start()
        {            
            originPosition = this.transform.localPosition;
            originRotation = this.transform.localRotation;
            isLerp = true;
            yield return null;
        }

        private void LateUpdate_legacy()
        {
        }

        /// <summary>
        /// Returns the reference camera for a state. NONE, and RAID when there is no Raid child,
        /// both give null, which CameraSmoothFollow.Lerp treats as "stay where you are".
        /// </summary>
        public Camera GetCam(eSTATE tmpState)
        {
            Camera retCam = null;
            switch (tmpState)
            {
                case eSTATE.ZOOMIN:
                    retCam = camZoomin;
                    break;
                case eSTATE.NORMAL:
                    retCam = camNormal;
                    break;
                case eSTATE.ZOOMOUT:
                    retCam = camZoomout;
                    break;
                case eSTATE.RAID:
                    retCam = camRaid;
                    break;
            }
            return retCam;
        }

        /// <summary>
        /// Runs after Update so the aim uses the target ship's final position for the frame. It
        /// does nothing until CameraSmoothFollow exists and has a target, and it leaves the
        /// rotation unchanged when no ControllerShip is found under targetEnd.
        /// </summary>
        void LateUpdate()
        {
            if (null == CameraSmoothFollow.Instance || null == CameraSmoothFollow.Instance.targetEnd) { return; }

            ControllerShip ship = CameraSmoothFollow.Instance.targetEnd.GetComponentInChildren<ControllerShip>();
            if (ship != null)
            {
                Vector3 pos = ship.transform.position;
                this.transform.LookAt(pos);
            }
        }
    }
}
