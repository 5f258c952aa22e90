// What scene_mainlobby and its prefabs held for the lounge's two mini games (the lounge's buttons open
// them). Mini game 1 (cards): the page with its widgets under view, nested as the page shows them (the
// count-down labels in obj_p_precount, replay/give up in obj_p_pause, the result in obj_p_result, in the
// order of the page's enums), the eighteen card slots obj_c_pos1_1..obj_c_pos3_6, and the card prefab (a
// turning front over a back button). Mini game 2 (missiles): the page with its widgets, eighteen spawners
// on a ring round the shield (the Klein field: a 2D trigger circle tagged MiniGame2CleinField in the
// middle), the container the missiles fly in, and the pool with the missile (a tap button and a 2D
// trigger with a Rigidbody2D), guide arrow, aim and explosion prefabs. Everything else is a placeholder.
using talnorio.Mainlobby;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool miniGamesHeld = HoldMiniGames();

    static bool HoldMiniGames()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_mainlobby") AddMiniGames(root); };
        return true;
    }

    const string MiniGamePrefabs = "Prefabs/scene_mainlobby/Page_MiniGame/";

    static void AddMiniGames(GameObject root)
    {
        var ui = Child(root, "UI Root");
        if (ui.transform.Find("UIPage_MiniGame1") != null) return;
        var lobby = root.GetComponent<scene_mainlobby>();

        var cards = Page(ui, "UIPage_MiniGame1");
        var view = MiniGameWidgets(cards, "label_p_time");
        for (int row = 1; row <= 3; row++)
            for (int col = 1; col <= 6; col++) Child(view, "obj_c_pos" + row + "_" + col);
        var card = Resources.Load<GameObject>(MiniGamePrefabs + "prefab_game1card");
        if (card.GetComponent<Prefab_Game1card>() == null) // the asset outlives a scene load
        {
            var front = Child(card, "obj_u_cardfront");
            front.AddComponent<UITexture>();
            Named(front, "tex_u_mental");
            front.SetActive(false);
            var back = Child(card, "obj_u_cardback");
            back.AddComponent<BoxCollider>();
            back.AddComponent<UIButton>();
            Child(card, "obj_u_success").SetActive(false);
            var turn = card.AddComponent<TweenRotation>();
            turn.to = new Vector3(0f, 180f, 0f);
            turn.enabled = false;
            card.AddComponent<Prefab_Game1card>();
        }
        List(lobby, PageName.MiniGame1, Put<Page_MiniGame1_Manager>(cards, "viewObj", view, "prefabCard", card));

        var missiles = Page(ui, "UIPage_MiniGame2");
        view = MiniGameWidgets(missiles, "label_p_remain_time", "label_p_enemy_count", "label_p_clein_field_rate", "pgs_p_remain_clein_field");
        for (int i = 0; i < 18; i++)
            Child(view, "group_spawn_position/spawner_" + i.ToString("D2")).transform.localPosition = Quaternion.Euler(0f, 0f, i * 20f) * new Vector3(0f, 600f, 0f);
        var field = Child(view, "cleinfield");
        field.tag = "MiniGame2CleinField";
        field.AddComponent<MiniGame2_TargetField>();
        var shield = field.AddComponent<CircleCollider2D>();
        shield.radius = 150f;
        shield.isTrigger = true;
        var pool = Child(missiles, "poolmanager");
        Put<MiniGame2_PoollingManager>(pool, "originBullet", MissilePrefab(), "originGuideArrow", ArrowPrefab(),
            "originTargetAim", EffectPrefab<MiniGame2_TargetAim, TweenScale>("prefab_targetaim"), "originExplosionFX", EffectPrefab<MiniGame2_ExplosionFX, ParticleSystem>("prefab_explosion"));
        List(lobby, PageName.MiniGame2, Put<Page_MiniGame2_Manager>(missiles, "viewObj", view, "poolManager", pool.GetComponent<MiniGame2_PoollingManager>(),
            "container", Child(view, "container").transform));
    }

    // A mini game page's widgets: its own labels first, then the count-down, the pause and the result panels.
    static GameObject MiniGameWidgets(GameObject page, params string[] labels)
    {
        var view = page.transform.Find("view").gameObject;
        Named(view, "btn_p_pause");
        Named(view, labels);
        Named(Child(view, "obj_p_precount"), "label_p_precount1", "label_p_precount2", "label_p_precount3");
        Named(Child(view, "obj_p_pause"), "btn_p_replay", "btn_p_giveup");
        Named(Child(view, "obj_p_result"), "btn_p_resultcancel", "btn_p_resultok", "label_p_highscore", "label_p_reward", "label_p_score", "spr_p_rewardicon");
        return view;
    }

    static GameObject MissilePrefab()
    {
        var missile = Resources.Load<GameObject>(MiniGamePrefabs + "prefab_bullet");
        if (missile.GetComponent<MiniGame2_Bullet>() != null) return missile;
        missile.AddComponent<BoxCollider>();
        var tap = missile.AddComponent<UIButton>();
        missile.AddComponent<CircleCollider2D>().radius = 20f;
        missile.GetComponent<CircleCollider2D>().isTrigger = true;
        missile.AddComponent<Rigidbody2D>().isKinematic = true;
        Field(typeof(MiniGame2_Bullet), "btnClick").SetValue(missile.AddComponent<MiniGame2_Bullet>(), tap);
        return missile;
    }

    static GameObject ArrowPrefab()
    {
        var arrow = Resources.Load<GameObject>(MiniGamePrefabs + "prefab_guidearrow");
        if (arrow.GetComponent<MiniGame2_GuideArrow>() != null) return arrow;
        var sprite = Child(arrow, "spr_arrow").AddComponent<UISprite>();
        sprite.width = 40;
        Field(typeof(MiniGame2_GuideArrow), "sprArrow").SetValue(arrow.AddComponent<MiniGame2_GuideArrow>(), sprite);
        return arrow;
    }

    static GameObject EffectPrefab<T, TPart>(string name) where T : Component where TPart : Component
    {
        var effect = Resources.Load<GameObject>(MiniGamePrefabs + name);
        if (effect.GetComponent<T>() != null) return effect;
        Child(effect, "part").AddComponent<TPart>();
        effect.AddComponent<T>();
        return effect;
    }
}
