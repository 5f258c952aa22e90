/*
 * On start, asks the scene manager to load the title scene, then destroys this loader object in
 * the load's post-fade completion callback.
 */
using UnityEngine;
using talnorio.Global;

public class LoaderTitleScene : MonoBehaviour
{
    void Start()
    {
        Singleton<SceneManager>.Instance.LoadScene(SceneManager.eSCENENAMES.scene_title, false, false,
            new SceneManager.OnComplete()
            {
                onComplete = () => { Destroy(this.gameObject); },
                eCallType = SceneManager.OnComplete.eCALLTYPE.POSTFADE
            });
    }

    void Update()
    {

    }
}
