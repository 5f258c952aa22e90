// What the strategy scene held that its flow needs, put in as a scene load would: the StrategyMain
// object with its camera, ship manager, fog and UI panels, and the prefabs the flow copies (map,
// map nodes and roads, node icons, ship models, wave, explosion and node buff effects, fleet cards).
using System;
using talnorio.Strategy;
using talnorio.Strategy.Fow;
using UnityEngine;

public static partial class StartScene
{
    static partial void OnStrategyLoaded(GameObject root)
    {
        // The prefabs come first because the main object copies them once it wakes at the end of
        // this method.
        StrategyPrefabs();
        var main = Child(root, "StrategyMain");
        main.tag = "StrategyMain";
        main.SetActive(false);
        // The object stays inactive from here until the end of this method, so StrategyMain and
        // every part added below only wake once all their fields are filled and the prefabs above
        // hold their components.
        var sm = (StrategyMain)Placeholders.Fill(main.AddComponent<StrategyMain>());

        // Takes the object the mainCam field already holds, or a child named mainCam set into that
        // field, and gives it both camera components.
        var cam = StrategyPart(sm, "mainCam", typeof(StrategyCameraLimit), typeof(StrategyCamera));
        cam.tag = "MainCamera";
        // The camera sits 60 units up and 35 back, pitched down by 60 degrees, so it looks forward
        // and down onto the map.
        cam.transform.localPosition = new Vector3(0f, 60f, -35f);
        cam.transform.localRotation = Quaternion.Euler(60f, 0f, 0f);
        // colList gets four entries, named colList0 to colList3 when the list starts empty.
        StrategyItems(cam.GetComponent<StrategyCamera>(), "colList", 4);
        StrategyPart(sm, "shipMgr", typeof(StrategyShipMgr));
        // The same helper serves each button field, so each of the three gets its object and a
        // UIButton.
        foreach (var button in new[] { "backBtn", "retreatBtn", "pauseBtn" }) StrategyPart(sm, button, typeof(UIButton));
        StrategyPart(sm, "turnAni", typeof(Animation), typeof(StrategyTurnAni));
        var turnInfo = StrategyPart(sm, "turnInfo", typeof(StrategyTurnInfo)).GetComponent<StrategyTurnInfo>();
        StrategyPart(turnInfo, "turncount", typeof(UILabel));
        StrategyPart(turnInfo, "title", typeof(UILabel));
        StrategyPart(StrategyPart(sm, "myShipInfo", typeof(StrategyShipInfo)).GetComponent<StrategyShipInfo>(), "titleText", typeof(UILabel));
        var enemyInfo = StrategyPart(sm, "enemyShipInfo", typeof(Animation), typeof(StrategyEnemyShipInfo)).GetComponent<StrategyEnemyShipInfo>();
        StrategyPart(enemyInfo, "startBattle", typeof(UISprite), typeof(UIButton));
        StrategyRewardList(enemyInfo);
        var form = StrategyPart(sm, "shipInfoForm", typeof(StrategyShipInfoForm)).GetComponent<StrategyShipInfoForm>();
        StrategyItems(form, "shipList", 3);
        StrategyItems(form, "buffList", 3);
        var reward = StrategyPart(sm, "rewardForm", typeof(TweenPosition), typeof(StrategyRewardForm)).GetComponent<StrategyRewardForm>();
        StrategyPart(reward, "btn", typeof(UISprite), typeof(UIButton));
        // The main object's reward objects and reward texts are kept as two parallel lists of
        // three.
        StrategyItems(sm, "rewardObjList", 3);
        StrategyItems(sm, "rewardTextList", 3);
        var pause = StrategyPart(sm, "pauseInfo", typeof(StrategyPause)).GetComponent<StrategyPause>();
        StrategyPart(pause, "goLobby", typeof(UIButton));
        StrategyPart(pause, "resume", typeof(UIButton));
        var placement = StrategyPart(sm, "fleetPlacement", typeof(StrategyFleetPlacement)).GetComponent<StrategyFleetPlacement>();
        StrategyPart(placement, "backBtn", typeof(UIButton));
        StrategyPart(placement, "selectBtn", typeof(UIButton));
        StrategyPart(StrategyPart(placement, "nameView", typeof(UIPanel), typeof(StrategyFleetNameView)).GetComponent<StrategyFleetNameView>(), "nameList", typeof(UIGrid), typeof(StrategyFleetNameList));
        StrategyPart(placement, "shipList", typeof(StrategyFleetShipList));
        var result = StrategyPart(sm, "result", typeof(Animation), typeof(StrategyResult)).GetComponent<StrategyResult>();
        // The result panel's three quest lists are filled to three items each, so the panel has
        // the same count in all of them.
        foreach (var list in new[] { "questObjlList", "questImgList", "questSucLabelList" }) StrategyItems(result, list, 3);
        StrategyPart(result, "retryBtn", typeof(UIButton));
        StrategyPart(result, "okBtn", typeof(UIButton));
        StrategyRewardList(result);
        StrategyPart(result, "modelViewObj", typeof(StrategyModelView));
        // The result panel is hidden until the flow shows it at a stage's end.
        result.gameObject.SetActive(false);
        StrategyPart(sm, "itemInfo", typeof(StrategyItemInfo));
        StrategyPart(sm, "sceneFadeInOut", typeof(UISprite), typeof(StrategySceneFadeInOut));
        // The turn-end button calls the main object, as its click delegate in the scene did.
        Child(main, "btn_turn").AddComponent<UIButton>().onClick.Add(new EventDelegate(sm, "OnTurnBtn"));
        // The fog over the map, reporting each sight pass to the main object.
        var fow = Child(main, "Fow");
        StrategyPart(fow, typeof(Fow));
        // The fog's sightCalculateEnd field is given the main object itself, which is where it
        // reports each finished sight pass.
        Field(typeof(Fow), "sightCalculateEnd").SetValue(fow.GetComponent<Fow>(), main);
        // Activating here runs the wake-up of StrategyMain and of each part, now that every field
        // is set.
        main.SetActive(true);
    }

    static void StrategyPrefabs()
    {
        // One map prefab per strategymap_info row; rows naming the same prefab fall through to the
        // skip below after the first.
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT map_prefab FROM strategymap_info").Rows)
        {
            var map = Resources.Load<GameObject>(row["map_prefab"].ToString());
            // A map that already has its bg was filled on an earlier load, so its children are not
            // added twice.
            if (map.transform.Find("bg") != null) continue;
            // The bg mesh gets two corner points, at -50 and 50 on x and z, so its vertices span
            // 100 units in each ground direction.
            Child(map, "bg").AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-50f, 0f, -50f), new Vector3(50f, 0f, 50f) };
            Child(map, "cloud");
            Child(map, "island");
        }
        // DISTINCT with the empty-string filter loads each miniature model once and skips ships
        // without one.
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT DISTINCT model_miniature FROM ship_info WHERE model_miniature <> ''").Rows)
        {
            var ship = StrategyPrefab(row["model_miniature"].ToString(), typeof(Rigidbody), typeof(BoxCollider));
            // The collider is a trigger, so ships register overlaps without pushing against each
            // other.
            ship.GetComponent<BoxCollider>().isTrigger = true;
            ship.tag = "StrategyShip";
            ship.layer = 13;
            Child(ship, "clipper");
            Child(ship, "model");
        }
        var pos = StrategyPrefab("Prefabs/scene_strategy/node/ship_position", typeof(BoxCollider), typeof(StrategyShipPos));
        pos.tag = "StrategyPos";
        pos.layer = 12;
        // Each ship position holds three position objects, each with a MeshRenderer.
        StrategyItems(pos.GetComponent<StrategyShipPos>(), "posObjList", 3, typeof(MeshRenderer));
        StrategyPart(StrategyPrefab("Prefabs/scene_strategy/node/ShipRoad", typeof(StrategyShipRoad)).GetComponent<StrategyShipRoad>(), "plane", typeof(MeshRenderer), typeof(MeshCollider));
        var arrow = StrategyPrefab("Prefabs/scene_strategy/node/ShipWayArrow", typeof(StrategyShipArrow)).GetComponent<StrategyShipArrow>();
        StrategyPart(arrow, "plane", typeof(MeshRenderer));
        StrategyPart(arrow, "text1", typeof(TMPro.TextMeshPro));
        StrategyPart(arrow, "text2", typeof(TMPro.TextMeshPro));
        foreach (var icon in new[] { "shipPosition", "positionstart", "btn_standby" }) StrategyPrefab("Prefabs/scene_strategy/ui/" + icon, typeof(StrategyPosUIBase));
        StrategyPart(StrategyPrefab("Prefabs/scene_strategy/ui/positioninfo", typeof(StrategyPosUIInfo)).GetComponent<StrategyPosUIInfo>(), "orgPos", typeof(UIButton));
        StrategyPart(StrategyPrefab("Prefabs/scene_strategy/FX/prefab_ShipWave2", typeof(StrategyShipWave)).GetComponent<StrategyShipWave>(), "effect", typeof(ParticleSystem));
        // The explosion plays once: its end hands the battle's result on.
        var blast = StrategyPart(StrategyPrefab("Prefabs/scene_strategy/FX/Prefab_ShipExplosion2", typeof(AudioSource), typeof(StrategyShipExplosion)).GetComponent<StrategyShipExplosion>(), "effect", typeof(ParticleSystem)).GetComponent<ParticleSystem>().main;
        // ParticleSystem.main hands back a module whose setters write straight to the particle
        // system, so this stops the explosion effect from looping.
        blast.loop = false;
        // The node buffs' effects (played once where a fleet takes a node's buff).
        foreach (var buff in new[] { "durability", "attack", "defense", "bonustorepedo", "outbreak", "disturb", "bonusGold" })
            StrategyPrefab("Prefabs/scene_strategy/FX/prefab_buff_" + buff, typeof(ParticleSystem));
        StrategyPrefab("Prefabs/scene_strategy/ui/shipInfo", typeof(UIButton), typeof(StrategyShipInfoFormBtn));
        var rewardItem = StrategyPrefab("Prefabs/scene_strategy/ui/rewardItem", typeof(StrategyResultItem)).GetComponent<StrategyResultItem>();
        StrategyPart(rewardItem, "backimg", typeof(UIButton));
        StrategyPart(rewardItem, "btn", typeof(UIButton), typeof(UIDragScrollView));
        // Each ship's victory scene on the stage result: its result timeline, then its idle one.
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT DISTINCT MM_victory_animation01 FROM ship_info").Rows)
            foreach (var timeline in new[] { "TimeLineObj_Result", "TimeLineObj_Idle" })
                StrategyPart(Child(Resources.Load<GameObject>(row["MM_victory_animation01"].ToString()), timeline), typeof(UnityEngine.Playables.PlayableDirector));
        // The stages' stories: a dialog whose timeline (not in this build, so of no length) plays when its message comes and hands back.
        foreach (var row in SqliteDBMgr.Instance.Execute("SELECT story_begin AS story FROM stage_info UNION SELECT story_end FROM stage_info UNION SELECT story_begin FROM hiddenstage_info UNION SELECT story_end FROM hiddenstage_info").Rows)
        {
            // A story value of "0" names no prefab and is skipped.
            if (row["story"].ToString() == "0") continue;
            var story = StrategyPrefab(row["story"].ToString(), typeof(UnityEngine.Playables.PlayableDirector));
            Child(story, "View");
            // The dialog component sits on the story prefab next to its PlayableDirector, with a
            // View child under it.
            StrategyPart(story, typeof(talnorio.Global.ControllerDialog));
        }
        StrategyPart(StrategyPrefab("Prefabs/scene_strategy/ui/buffFrame", typeof(StrategyShipBuffInfo)).GetComponent<StrategyShipBuffInfo>(), "iconObj", typeof(UISprite));
    }

    /// <summary>A panel's scrolled grid of reward items.</summary>
    static void StrategyRewardList(Component panel)
    {
        // The scroll object gets a panel and a scroll view; the grid object under the same owner
        // gets a UIGrid.
        StrategyPart(panel, "scrollObj", typeof(UIPanel), typeof(UIScrollView));
        StrategyPart(panel, "gridObj", typeof(UIGrid));
    }

    /// <summary>A prefab the code copies, holding the components its callers ask of it.</summary>
    static GameObject StrategyPrefab(string path, params Type[] types)
    {
        // The loaded prefab is changed in place, so later copies of it carry the added components.
        var go = Resources.Load<GameObject>(path);
        StrategyPart(go, types);
        return go;
    }

    /// <summary>Adds the components (filled as a scene load fills them) unless the object has them.</summary>
    static void StrategyPart(GameObject go, params Type[] types)
    {
        // A type the object already has is left as it is, so calling this again on the same object
        // adds nothing.
        foreach (var t in types)
            if (go.GetComponent(t) == null) Placeholders.Fill(go.AddComponent(t));
    }

    /// <summary>The object a serialized field holds, given the components the code asks of it.</summary>
    static GameObject StrategyPart(Component owner, string field, params Type[] types)
    {
        // The field is looked up by name on the owner's runtime type, so the name must match the
        // serialized field exactly.
        var f = Field(owner.GetType(), field);
        var v = f.GetValue(owner);
        // A field holding a GameObject is used directly; one holding a component gives that
        // component's object; any other value counts as empty.
        var go = v as GameObject ?? (v is Component ? ((Component)v).gameObject : null);
        if (go == null)
        {
            // An empty field gets a child named after the field; for example a UILabel field named
            // title gets a child title with a UILabel, and that label is stored back in the field.
            go = Child(owner.gameObject, field);
            StrategyPart(go, f.FieldType == typeof(GameObject) ? new Type[0] : new[] { f.FieldType });
            // A GameObject field stores the object itself, and a component field stores the
            // component just added, so the field's type decides what is assigned.
            f.SetValue(owner, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
        }
        // The caller's extra components are added whether the object was found or just made.
        StrategyPart(go, types);
        return go;
    }

    /// <summary>Fills a serialized list field with count objects (or their components of the list's type).</summary>
    static void StrategyItems(Component owner, string field, int count, params Type[] types)
    {
        var f = Field(owner.GetType(), field);
        var list = (System.Collections.IList)f.GetValue(owner);
        // A null list is replaced by a new instance of the field's own list type before any items
        // are added.
        if (list == null) f.SetValue(owner, list = (System.Collections.IList)Activator.CreateInstance(f.FieldType));
        // The item type is the list's first generic argument, so the field has to be a generic
        // list.
        var item = f.FieldType.GetGenericArguments()[0];
        // Counting from the list's current length only tops it up; with two items and a count of
        // three, only the item named field2 is added.
        for (int i = list.Count; i < count; i++)
        {
            var go = Child(owner.gameObject, field + i);
            StrategyPart(go, types);
            if (item != typeof(GameObject)) StrategyPart(go, item);
            // A GameObject list gets the new object; any other list gets that object's component
            // of the item type.
            list.Add(item == typeof(GameObject) ? (object)go : go.GetComponent(item));
        }
    }
}
