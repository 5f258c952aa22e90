/*
 * Drives the lobby's 3D camera when the UI page changes. Camera poses are authored as reference
 * cameras listed per page. Set3DCam picks the pose for the target page and either copies it onto
 * cam3D at once (CopyCam_YC, CopyCam_UJ) or plays a PlayableDirector timeline to fly there. It
 * also switches the GyroCameraRotate on the same object so the gyro sway is live only on the main
 * page. The Cinemachine brain is kept off except while PlayTimeline is stepping a timeline.
 * Finishing a timeline can restore the 2D UI or clear the goingBattle flag through callbacks.
 * Message-bus subscriptions turn off post effects and run the screenshot-mode camera moves.
 */
using talnorio;
using talnorio.Mainlobby;
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;

public class Manage3DCam : MonoBehaviour
{
    [System.Serializable]
    public class Page3DCam
    {
        public Camera camera;
        public PageName pageName = PageName.None;
    }

    [SerializeField]
    Camera cam3D;
    [SerializeField]
    Camera shipCam3D;
    [SerializeField]
    List<Page3DCam> listPage3DCam = new List<Page3DCam>();

    [SerializeField]
    Page3DCam mainPageBannerCam = new Page3DCam();

    [SerializeField]
    PlayableDirector Go_Main_Challenge_Timeline;
    [SerializeField]
    PlayableDirector Go_Challenge_Main_Timeline;
    [SerializeField]
    PlayableDirector Go_Notice_Challenge_Timeline;
    [SerializeField]
    PlayableDirector Go_Challenge_Notice_Timeline;
    [SerializeField]
    PlayableDirector Go_Main_Notice_Timeline;
    [SerializeField]
    PlayableDirector Go_Notice_Main_Timeline;

    PageName pageName = PageName.None;

    /// <summary>
    /// Height of the last pose copied by CopyCam_YC, and the baseline ChangeCamera returns this
    /// object to; it is 0 until that copy has happened.
    /// </summary>
    float orgY;
    /// <summary>
    /// Chooses the main view: while true, the event banner pose and the Notice timelines are used
    /// in place of the plain main pose and timelines.
    /// </summary>
    bool isEventBannerShow;

    public bool goingBattle;
    public bool GoingBattle => goingBattle;

    private void Awake()
    {
        isEventBannerShow = true;
        // The brain stays off so copied poses are not overwritten; PlayTimeline turns it on only
        // while a timeline runs.
        GetComponent<CinemachineBrain>().enabled = false;
        // Both subscriptions end when this object is destroyed, so no handler outlives the camera.
        MessageBroker.Default.Receive<CheatMsg.MsgCheat_OffPostEffect>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            var pLayer = GetComponent<PostProcessLayer>();
            if (pLayer != null)
            {
                pLayer.enabled = false;
            }
        });
        MessageBroker.Default.Receive<talnorio.Mainlobby.MsgScreenShotModeCam>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            CopyCam_InScreenShotMode(_x.isScreenShotMode);
        });
    }

    public void Set3DCam(PageName _WillPage, PageName _OldPage)
    {
        switch (_WillPage)
        {
            case PageName.Lodging:
            case PageName.Warehouse:
            case PageName.Hanger:
            case PageName.UserPage:
                // Lodging, Warehouse, Hanger and UserPage share the Warehouse pose, so moving
                // between them leaves the camera alone; the early return also leaves the gyro
                // component as it was.
                if (pageName == PageName.Warehouse)
                    return;
                for (int i = 0; i < listPage3DCam.Count; ++i)
                {
                    if(listPage3DCam[i].pageName == PageName.Warehouse)
                    {
                        CopyCam_YC(listPage3DCam[i].camera);
                        pageName = PageName.Warehouse;
                        break;
                    }
                }
                // The gyro is switched off even when no Warehouse entry exists and nothing was
                // copied.
                GetComponent<GyroCameraRotate>().enabled = false;
                break;
            case PageName.SkillLab:
                for (int i = 0; i < listPage3DCam.Count; ++i)
                {
                    if (listPage3DCam[i].pageName == _WillPage)
                    {
                        CopyCam_YC(listPage3DCam[i].camera);
                        pageName = _WillPage;
                        break;
                    }
                }
                GetComponent<GyroCameraRotate>().enabled = false;
                break;
            case PageName.Main:
                for (int i = 0; i < listPage3DCam.Count; ++i)
                {
                    if (listPage3DCam[i].pageName == _WillPage)
                    {
                        // Coming back from MainChallenge flies back by timeline; from any other
                        // page the pose is copied at once.
                        bool useTimeline = _OldPage == PageName.MainChallenge ? true : false;
                        if(isEventBannerShow)
                            CopyCam_UJ(mainPageBannerCam.camera, useTimeline, true);
                        else
                            CopyCam_UJ(listPage3DCam[i].camera, useTimeline, true);
                        pageName = _WillPage;
                        break;
                    }
                }
                GetComponent<GyroCameraRotate>().enabled = true;
                break;
            case PageName.BattlePVP:
                for (int i = 0; i < listPage3DCam.Count; ++i)
                {
                    if (listPage3DCam[i].pageName == _WillPage)
                    {
                        CopyCam_UJ(listPage3DCam[i].camera, false, false);
                        pageName = _WillPage;
                        break;
                    }
                }
                GetComponent<GyroCameraRotate>().enabled = false;
                break;
            case PageName.MainChallenge:
                // With no previous page, the null camera tells CopyCam_UJ to take the timeline
                // path into the challenge view; pageName is set below either way.
                if (_OldPage == PageName.None)
                {
                    CopyCam_UJ(null, true, false);
                }
                else
                {
                    for (int i = 0; i < listPage3DCam.Count; ++i)
                    {
                        if (listPage3DCam[i].pageName == _WillPage)
                        {
                            CopyCam_UJ(listPage3DCam[i].camera, false, false);
                            pageName = _WillPage;
                            break;
                        }
                    }
                }
                GetComponent<GyroCameraRotate>().enabled = false;
                pageName = _WillPage;
                break;
        }
    }

    /// <summary>
    /// Snaps both the main and the ship camera to the reference camera's pose and lens. The local
    /// position and rotation are set after the world ones, so the source's local values win when
    /// parents differ. It then records the height and resets the view with ChangeCamera's default
    /// case.
    /// </summary>
    void CopyCam_YC(Camera _cam)
    {
        cam3D.gameObject.transform.position = _cam.gameObject.transform.position;
        cam3D.gameObject.transform.localPosition = _cam.gameObject.transform.localPosition;
        cam3D.gameObject.transform.rotation = _cam.gameObject.transform.rotation;
        cam3D.gameObject.transform.localRotation = _cam.gameObject.transform.localRotation;

        cam3D.farClipPlane = _cam.farClipPlane;
        cam3D.depth = _cam.depth;
        cam3D.GetComponent<Camera>().fieldOfView = _cam.GetComponent<Camera>().fieldOfView;

        orgY = _cam.gameObject.transform.position.y;

        shipCam3D.gameObject.transform.position = _cam.gameObject.transform.position;
        shipCam3D.gameObject.transform.localPosition = _cam.gameObject.transform.localPosition;
        shipCam3D.gameObject.transform.rotation = _cam.gameObject.transform.rotation;
        shipCam3D.gameObject.transform.localRotation = _cam.gameObject.transform.localRotation;

        shipCam3D.farClipPlane = _cam.farClipPlane;
        shipCam3D.depth = _cam.depth;
        shipCam3D.GetComponent<Camera>().fieldOfView = _cam.GetComponent<Camera>().fieldOfView;

        ChangeCamera();
    }

    void CopyCam_InMainPage()
    {
        if(isEventBannerShow)
            StartCoroutine(PlayTimeline(Go_Main_Notice_Timeline));
        else
            StartCoroutine(PlayTimeline(Go_Notice_Main_Timeline));
    }

    void CopyCam_InScreenShotMode(bool _isScreenShotMode)
    {
        
        // Entering screenshot mode flies from the banner view to the plain main view; leaving
        // flies back and, once done, shows the 2D UI and announces the exit.
        if (_isScreenShotMode == true)
        {
            StartCoroutine(PlayTimeline(Go_Notice_Main_Timeline));
        }
        else
        {
            StartCoroutine(PlayTimeline(Go_Main_Notice_Timeline, () =>
              {
                  Publish2DUIOnMsg();
                  ExitScreenShotMode();
              }));
        }
    }

    /// <summary>
    /// 스크린샷 모드에서 나가기
    /// </summary>
    void ExitScreenShotMode()
    {
        MessageBroker.Default.Publish(new MsgExitScreenShotMode());
    }

    /// <summary>
    /// Three paths: with no timeline the pose is copied now; with a timeline and NeedHide2DUI the
    /// camera flies out of the challenge view and the 2D UI returns at the end; otherwise it flies
    /// into the challenge view with goingBattle true until the timeline finishes.
    /// </summary>
    void CopyCam_UJ(Camera _cam, bool UseTimeLine, bool NeedHide2DUI)
    {
        // A null camera, used only on the timeline path, leaves cam3D enabled; otherwise cam3D
        // copies the source's enabled state.
        if (_cam == null)
            cam3D.enabled = true;
        else
            cam3D.enabled = _cam.enabled;

        if (UseTimeLine == false)
        {
            cam3D.gameObject.transform.position = _cam.gameObject.transform.position;
            cam3D.gameObject.transform.localPosition = _cam.gameObject.transform.localPosition;
            cam3D.gameObject.transform.rotation = _cam.gameObject.transform.rotation;
            cam3D.gameObject.transform.localRotation = _cam.gameObject.transform.localRotation;

            // Lens settings come only from an enabled source, so a disabled reference camera moves
            // the view without changing its lens.
            if (_cam.enabled == true)
            {
                cam3D.farClipPlane = _cam.farClipPlane;
                cam3D.depth = _cam.depth;
                cam3D.fieldOfView = _cam.fieldOfView;
            }

            // GetComponentsInChildren includes the object's own Camera first, so index 1 is the
            // first child camera; its lens is mirrored only when the source has exactly one child
            // camera.
            Camera[] camAry = _cam.gameObject.GetComponentsInChildren<Camera>();
            if (camAry.Length == 2 && camAry[1] != null)
            {
                Camera[] camAry2 = cam3D.gameObject.GetComponentsInChildren<Camera>();
                if (camAry2[1] != null)
                {
                    camAry2[1].farClipPlane = camAry[1].farClipPlane;
                    camAry2[1].depth = camAry[1].depth;
                    camAry2[1].fieldOfView = camAry[1].fieldOfView;
                }
            }
        }
        else if(NeedHide2DUI)
        {
            if(isEventBannerShow)
            {
                StartCoroutine(PlayTimeline(Go_Challenge_Notice_Timeline, () =>
                {
                    Publish2DUIOnMsg();
                }));
            }
            else
            {
                StartCoroutine(PlayTimeline(Go_Challenge_Main_Timeline, () =>
                {
                    Publish2DUIOnMsg();
                }));
            }

        }
        else
        {
            goingBattle = true;
            if(isEventBannerShow)
            {
                StartCoroutine(PlayTimeline(Go_Notice_Challenge_Timeline, () =>
                {
                    goingBattle = false;
                }));
            }
            else
            {
                StartCoroutine(PlayTimeline(Go_Main_Challenge_Timeline, () =>
                {
                    goingBattle = false;
                }));
            }
        }
    }

    /// <summary>
    /// Steps the director by hand 0.033 s every 0.033 s of real time instead of letting it play.
    /// Example: a 1.0 s timeline ends after 31 steps, when time reaches about 1.023 and exceeds the
    /// duration. The brain is then switched off again and the optional callback runs.
    /// </summary>
    IEnumerator PlayTimeline(PlayableDirector mainPd, System.Action _OnCompleted = null)
    {
        GetComponent<CinemachineBrain>().enabled = true;
        float frame = 0.033f;
        WaitForSeconds w = new WaitForSeconds(frame);
        mainPd.time = 0;

        while (true)
        {
            yield return w;
            mainPd.time += frame;
            mainPd.Evaluate();
            //내 실제 시간이 Director 시간보다 커지면 강제로 끝내기
            if (mainPd.time > mainPd.duration)
                break;
        }

        GetComponent<CinemachineBrain>().enabled = false;
        if (_OnCompleted != null)
            _OnCompleted();
    }

    void Publish2DUIOnMsg()
    {
        MessageBroker.Default.Publish(new MsgShow2DUI { isShow = true });
        // Assumes the page manager registered for Main is a Page_Main_Manager.
        var page_Main_Manager = scene_mainlobby.Instance.GetPageManager(PageName.Main) as Page_Main_Manager;
        page_Main_Manager.TreatMainPageOpen();
    }

    /// <summary>
    /// 보이는 곳 카메라 변경.
    /// </summary>
    public void ChangeCamera(string type = "")
    {
        switch (type)
        {
            case "char":
                {
                    shipCam3D.gameObject.SetActive(false);
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, orgY, gameObject.transform.position.z);
                    gameObject.GetComponent<Camera>().enabled = true;
                }
                break;
            case "ship":
                {
                    shipCam3D.gameObject.SetActive(true);
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, orgY + 9999f, gameObject.transform.position.z);
                    gameObject.GetComponent<Camera>().enabled = false;
                }
                break;
            default:
                {
                    shipCam3D.gameObject.SetActive(false);
                    gameObject.transform.position = new Vector3(gameObject.transform.position.x, orgY, gameObject.transform.position.z);
                    gameObject.GetComponent<Camera>().enabled = true;
                }
                break;

        }
    }

}
