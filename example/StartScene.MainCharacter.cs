// What scene_mainlobby held for the main page's character: a Camera on 3DCamera_Env itself (a touch is cast from it),
// the character's place (ParentPos) and the pool of characters put by, wired to the main page; and the lobby prefabs
// that ship_info's MM_model_mainlobby_3d names (the art is not here: blank placeholders), each a CharTouchManager with
// an idle and a touch timeline (named as the ship's MM_idle_animation01 and MM_touch_animation01) and its body, tagged
// MainLobbyChar, with a collider and an Animator.
using talnorio.Global;
using talnorio.Mainlobby;
using UnityEngine;
using UnityEngine.Playables;

public static partial class StartScene
{
    static void AddMainCharacter(GameObject root)
    {
        var env = Child(root, "3DCamera_Env");
        env.transform.position = new Vector3(0f, 0f, -20f); // the 3D set stands apart from the UI
        env.AddComponent<Camera>();
        var place = Child(env, "ParentPos");
        place.transform.localPosition = new Vector3(0f, 0f, 10f);
        var pool = Child(env, "Pool");
        pool.SetActive(false);
        var main = root.GetComponentInChildren<Page_Main_Manager>(true);
        Field(typeof(Page_Main_Manager), "tranMentalModelParent").SetValue(main, place.transform);
        Field(typeof(Page_Main_Manager), "tranPool").SetValue(main, pool.transform);
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT MM_model_mainlobby_3d, MM_idle_animation01, MM_touch_animation01 FROM ship_info WHERE MM_model_mainlobby_3d != 'none'").Rows)
        {
            var model = Resources.Load<GameObject>(row["MM_model_mainlobby_3d"].ToString());
            if (model.GetComponent<CharTouchManager>() != null) continue;
            var body = Child(model, "Body");
            body.tag = "MainLobbyChar";
            body.AddComponent<CapsuleCollider>();
            body.AddComponent<Animator>();
            var character = model.AddComponent<CharTouchManager>();
            character.listTimeLine_Idle.Add(Child(model, row["MM_idle_animation01"].ToString()).AddComponent<PlayableDirector>());
            character.listTimeLine_Touch.Add(Child(model, row["MM_touch_animation01"].ToString()).AddComponent<PlayableDirector>());
        }
    }
}
