/*
 * Plays a loading mask animation on the "view" child and tells the scene manager when it has
 * finished. OpenMaskAni is a coroutine that activates the view and restarts the chosen clip from
 * time zero at normal speed. It then waits for the clip's length before setting maskAniComplete.
 * Close only hides the view.
 */
using System.Collections;
using UnityEngine;
using talnorio.Global;

public class LoadingMask : Singleton<LoadingMask>
{
    [SerializeField]
    private Animation MaskAni;

    private Transform _view;
    public Transform view
    {
        get
        {
            if (_view == null)
            { _view = this.transform.Find("view"); }

            return _view;
        }
    }

    public IEnumerator OpenMaskAni(bool _Inverse = false)
    {
        view.gameObject.SetActive(true);

        //  逆再生ならマスクを外すアニメーション.
        string aniName = _Inverse ? "LoadingTextMaskoff" : "LoadingTextMaskPlay";

        MaskAni[aniName].speed = 1f;
        MaskAni[aniName].time = 0f;
        MaskAni.Play(aniName);
        yield return new WaitForSeconds(MaskAni[aniName].length);

        Singleton<SceneManager>.Instance.maskAniComplete = true;
    }

    public void Close()
    {
        view.gameObject.SetActive(false);
    }
}
