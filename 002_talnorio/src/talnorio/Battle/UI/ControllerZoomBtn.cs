/*
 * Zoom button that cycles the battle camera and mirrors its zoom level. Awake finds three child
 * buttons, one per level. RefreshState shows only the one that matches CameraSmoothFollow's
 * current level, and nextMode asks the camera for the next step. A MsgRefreshState triggers a
 * refresh, and a MsgToggle enables or disables all three buttons and fades the sprite.
 */
using UnityEngine;


using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerZoomBtn : MonoBehaviour
    {
        public class MsgToggle
        {
            public bool isToggleOn;
        }

        /// <summary>
        /// The message carries no payload; its arrival alone triggers RefreshState.
        /// </summary>
        public class MsgRefreshState
        {

        }

        private Transform btn_normal;
        private Transform btn_zoomin;
        private Transform btn_zoomout;


        public ControllerZoomBtn()
        {
        }


        // Awake is called when the script instance is being loaded.
        void Awake()
        {
            // Each child is looked up by its exact name. RefreshState and the toggle handler use
            // all three, so each child must exist.
            btn_zoomin = this.transform.Find("btn_zoomin");
            btn_zoomout = this.transform.Find("btn_zoomout");
            btn_normal = this.transform.Find("btn_normal");
        }

        /// <summary>
        /// A level other than these three leaves the buttons as they were.
        /// </summary>
        public void RefreshState()
        {
            switch (CameraSmoothFollow.Instance.CURRZOOMLEVEL)
            {
                case CameraSmoothFollow.ZoomLevel.NORMAL:
                    btn_normal.gameObject.SetActive(true);
                    btn_zoomin.gameObject.SetActive(false);
                    btn_zoomout.gameObject.SetActive(false);
                    break;
                case CameraSmoothFollow.ZoomLevel.NEAR:
                    btn_normal.gameObject.SetActive(false);
                    btn_zoomin.gameObject.SetActive(true);
                    btn_zoomout.gameObject.SetActive(false);
                    break;
                case CameraSmoothFollow.ZoomLevel.FAR:
                    btn_normal.gameObject.SetActive(false);
                    btn_zoomin.gameObject.SetActive(false);
                    btn_zoomout.gameObject.SetActive(true);
                    break;
            }
        }

        // 모드 변경 버튼 클릭시 실행되는 함수
        public void nextMode()
        {
            // NORMAL zooms in, NEAR zooms out twice, and FAR returns to normal. The buttons are
            // not updated here; RefreshState does that.
            switch (CameraSmoothFollow.Instance.CURRZOOMLEVEL)
            {
                case CameraSmoothFollow.ZoomLevel.NORMAL:
                    CameraSmoothFollow.Instance.Camera_ZoomIn();
                    break;
                case CameraSmoothFollow.ZoomLevel.NEAR:
                    CameraSmoothFollow.Instance.Camera_ZoomOut();
                    CameraSmoothFollow.Instance.Camera_ZoomOut();
                    break;
                case CameraSmoothFollow.ZoomLevel.FAR:
                    CameraSmoothFollow.Instance.Camera_Normal();
                    break;
            }
        }

        // Use this for initialization
        void Start()
        {
            MessageBroker.Default.Receive<MsgRefreshState>()
               .TakeUntilDestroy(this)
               .Subscribe(_x =>
               {
                   RefreshState();
               });
            MessageBroker.Default.Receive<MsgToggle>()
                .TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // The three buttons always share one enabled state, whichever of them is
                    // visible.
                    btn_normal.GetComponent<UIButton>().isEnabled = _x.isToggleOn;
                    btn_zoomin.GetComponent<UIButton>().isEnabled = _x.isToggleOn;
                    btn_zoomout.GetComponent<UIButton>().isEnabled = _x.isToggleOn;

                    // While toggled off the sprite drops to alpha 0.01 rather than 0, and it
                    // returns to full opacity when toggled on.
                    this.GetComponent<UISprite>().alpha = _x.isToggleOn == true ? 1.0f : 0.01f;
                });
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
