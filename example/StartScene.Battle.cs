// What scene_battle held that the battle needs, put in as the scene file would: the 3D nodes (team
// formations with their path movers and paths, the map node with its path list, the effects node),
// the following camera, the UI root with its layers and the battle UI pieces (the buttons a player
// uses wired to their handlers as the prefab wired them), and the ship prefab
// shape (ship controller, cameras, controller/effect nodes, turrets and their weapons) on the blank ship models and
// the raid bosses' models, and the ships' special skill cutscenes.
using System.Linq;
using talnorio.Battle;
using talnorio.Battle.UI;
using UnityEngine;

public static partial class StartScene
{
    static readonly bool battleSceneHeld = HoldBattleScene();

    static bool HoldBattleScene()
    {
        UnityEngine.SceneManagement.SceneManager.sceneBuilt += (scene, root) => { if (scene.name == "scene_battle") BattleBeforeWake(root); };
        return true;
    }

    static partial void OnBattleLoaded(GameObject root)
    {
    }

    // The scene's objects, in before anything in it wakes (scene_battle's Awake finds its nodes).
    static void BattleBeforeWake(GameObject root)
    {
        var battle = root.GetComponent<scene_battle>();
        var world = Child(root, "node_root_3d");
        // Each ship node moves on its path of the shared path list, a path a team's position (a ship node's first child
        // is its ship model, replaced on load); the path's name picks its route_info points.
        var pathList = Child(world, "node_env/common/PathList");
        foreach (var team in new[] { "blue", "red" })
            for (int form = 1; form <= 3; form++)
                for (int i = 0; i < 3; i++)
                {
                    var node = Child(world, "node_ships/node_" + team + "team/node_form" + form + "/node_" + i);
                    var shared = Child(pathList, "path_" + team + "_" + i);
                    var path = shared.GetComponent<MotionPath>() ?? shared.AddComponent<MotionPath>();
                    node.AddComponent<ControllerPathMove>().motionPath = path;
                }
        Child(world, "node_fx");
        // The hit flash on a ship's Klein field is a particle prefab (an asset, as the pool that
        // copies it outlives the scene).
        battle.prefab_kleinfield = Resources.Load<GameObject>("prefab_kleinfield");
        if (battle.prefab_kleinfield.GetComponent<ControllerChangeGlowColor>() == null)
        {
            battle.prefab_kleinfield.AddComponent<ParticleSystem>();
            battle.prefab_kleinfield.AddComponent<ParticleAutoDestroy>();
            battle.prefab_kleinfield.AddComponent<ControllerChangeGlowColor>();
        }
        var cam = Child(world, "CameraFollowShip");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Cinemachine.CinemachineBrain>();
        cam.AddComponent<CameraSmoothFollow>();
        Child(cam, "postfxProfile").AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();

        // The floating damage number: a label per kind (and the critical hit's particles).
        var dmg = Resources.Load<GameObject>("prefab_ui_dmg");
        battle.prefab_ui_dmg = dmg.GetComponent<ControllerDamageText>();
        if (battle.prefab_ui_dmg == null)
        {
            battle.prefab_ui_dmg = dmg.AddComponent<ControllerDamageText>();
            foreach (var kind in new[] { "normal", "healing", "def", "critical" })
            {
                var label = Child(dmg, kind);
                Child(label, "singleLabel").AddComponent<UILabel>();
                typeof(ControllerDamageText).GetField(kind, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(battle.prefab_ui_dmg, label);
            }
            Child(dmg, "critical/ef_critical_00/hit_00").AddComponent<ParticleSystem>();
        }

        var ui = battle.uiRoot;
        ui.AddComponent<UIPanel>();
        Child(ui, "Camera").AddComponent<UICamera>();
        Child(ui, "Layer_Depth_1").AddComponent<UIPanel>();
        Child(ui, "Layer_Depth_2").AddComponent<UIPanel>();
        var pause = Child(ui, "Layer_Depth_1/Top/right/btn_pause");
        pause.AddComponent<TweenScale>();
        Child(ui, "Layer_Depth_1/Middle/DamageText");
        var auto = Child(ui, "Layer_Depth_1/Bottom/AutoMode");
        var toggle = auto.AddComponent<UIToggle>();
        EventDelegate.Add(toggle.onChange, new EventDelegate(Put<ControllerToggleAutoMode>(auto, "toggleBtnType", System.Enum.Parse(Field(typeof(ControllerToggleAutoMode), "toggleBtnType").FieldType, "Battle_Auto")), "OnToggleChangeAutoMode"));
        // A skill button a ship position and skill column: its cool-down label and gauge, the
        // ready mark, the out-of-angle mark, the stop mark and the bullet gauge.
        foreach (BattleData.Position position in new[] { BattleData.Position.BASE, BattleData.Position.LEFT, BattleData.Position.RIGHT })
            foreach (var sct in new[] { ControllerShip.SkillColType.skill01_idx, ControllerShip.SkillColType.skill02_idx, ControllerShip.SkillColType.special_skill_idx })
            {
                var skill = Child(ui, "Layer_Depth_1/Bottom/SkillBtn/" + position + "/" + sct);
                skill.AddComponent<BoxCollider>();
                skill.AddComponent<UISprite>();
                skill.AddComponent<UIButton>();
                Child(skill, "SpriteStop").AddComponent<UISprite>();
                Child(skill, "bullet_gage/Progress_bullet").AddComponent<UIProgressBar>();
                Child(skill, "btn_CharSkill00_on");
                var cooltime = Child(skill, "label_cooltime");
                Put<ControllerSkillBtn>(skill, "position", position, "sct", sct);
                Put<ViewCooltimer>(skill, "UILabelElapsedTime", cooltime.AddComponent<UILabel>(), "Gauge", Child(skill, "Spr_gauge").AddComponent<UISprite>(),
                    "coolIconTimeObj", Child(skill, "obj_cooltime"), "angleIconObj", Child(skill, "obj_angle"));
            }
        Child(ui, "Layer_Depth_1/Top/TacticsTimer/View/Label_Time00").AddComponent<UILabel>();
        Put<ControllerTacticsTimer>(Child(ui, "Layer_Depth_1/Top/TacticsTimer"));
        var stageInfo = Child(ui, "Layer_Depth_1/Top/StageInfo");
        Child(stageInfo, "View/Label_info").AddComponent<UILabel>();
        foreach (var label in new[] { "Label_Level", "Label_Name" }) Child(stageInfo, "View/PvP_Match/MatchInfo/" + label).AddComponent<UILabel>();
        Put<ControllerStageInfo>(stageInfo);
        var win = Child(ui, "Layer_Depth_2/ResultWin");
        var view = Child(win, "View");
        view.AddComponent<Animation>();
        foreach (var label in new[] { "STAGE/Label_STAGE", "avatar/label_Level", "avatar/label_Nickname", "avatar/Label_EXP/Label_EXP001", "TeamInfo/Spr_team00/Label_team00" })
            Child(view, label).AddComponent<UILabel>();
        Child(view, "avatar/spr_exp_bg").AddComponent<UISlider>();
        Child(view, "TeamInfo/Label_reward/rewarditemlist00/rewarditemlist01");
        foreach (var button in new[] { "btn_Learnmore", "btn_Learnmore_Cancel" }) Child(view, button).AddComponent<UIButton>();
        foreach (var label in new[] { "STAGE/Battle_victory01/Battle_Victory00", "STAGE/Battle_victory01/Battle_Victory01", "STAGE/TextMesh_victory/Label_Victory00", "STAGE/TextMesh_victory/Label_Victory01" })
            Child(view, label).AddComponent<UILabel>().transform.parent.gameObject.AddComponent<UILabel>();
        Child(view, "Tex_Char00/Tex_Char01").AddComponent<UITexture>().transform.parent.gameObject.AddComponent<UITexture>();
        // The PvP result's part: win/lose marks, the league's icon and name, the points and the points added or lost.
        foreach (var mark in new[] { "PvPInfo/Spr_PvPWin", "PvPInfo/Spr_PvPLose", "VictoryEffect" }) Child(view, mark);
        Child(view, "PvPInfo/Spr_PvPClass").AddComponent<UISprite>();
        foreach (var label in new[] { "Label_PvPClassName", "Label_PvPClassName/Label_PvPClass_score", "Spr_PvPClass_Up/Label_PvPClass_Up", "Spr_PvPClass_Down/Label_PvPClass_Down" })
            Child(view, "PvPInfo/Spr_PvPClass/" + label).AddComponent<UILabel>();
        for (int i = 0; i < 4; i++)
        {
            var item = Child(view, "TeamInfo/Label_reward/rewarditemlist00/rewarditemlist01/rewarditem0" + i);
            item.AddComponent<UISprite>();
            item.AddComponent<UIButton>();
            Child(item, "Spr_rewarditemBG").AddComponent<UISprite>();
            Child(item, "Label_rewarditem").AddComponent<UILabel>();
        }
        // A fleet slot per ship: its character card, level, stars and exp bar.
        for (int i = 0; i < 3; i++)
        {
            var slot = Child(view, "TeamInfo/Spr_team00/Char0" + i);
            var card = Child(slot, "Tex_Char0" + i + "/charItem");
            foreach (var label in new[] { "Panel/Label_name", "info/Label_Level", "info/Label_reinforce" }) Child(card, label).AddComponent<UILabel>();
            for (int star = 0; star < 6; star++) Child(card, "info/Spr_star/Spr_star0" + star).SetActive(false);
            Child(card, "Tex_Char").AddComponent<UITexture>();
            Put<talnorio.Mainlobby.Warehouse.WarehouseCharItem>(card);
            Child(slot, "EXP").AddComponent<UISlider>();
            foreach (var label in new[] { "EXP/Label_EXP/Label_EXP001", "EXP/Label_EXP/Label_mvpEXP001" }) Child(slot, label).AddComponent<UILabel>();
            Child(slot, "Spr_MVP0" + i);
        }
        Put<ControllerResultWin>(win);
        var lose = Child(ui, "Layer_Depth_2/ResultLose");
        Child(lose, "View/Label_reward01").AddComponent<UILocalize>();
        Put<ControllerResultLose>(lose);
        Child(lose, "View").SetActive(false); // shown by the lose message only
        // The buttons a player uses, each calling the battle's handler as the prefab wired it: the
        // pause, the pause popup's give up and play on (the pause's own toggle), each result's OK.
        foreach (var button in new[] { "Layer_Depth_1/Top/right/btn_pause:OnClickPause", "Layer_Depth_2/PausePopup/View/btn_giveup:OnClickGiveup",
            "Layer_Depth_2/PausePopup/View/btn_continue:OnClickPause", "Layer_Depth_2/ResultWin/View/btn_ok:OnClick_resultOk", "Layer_Depth_2/ResultLose/View/btn_ok:OnClick_resultOk" })
        {
            var go = Child(ui, button.Split(':')[0]);
            go.AddComponent<BoxCollider>();
            EventDelegate.Add(go.AddComponent<UIButton>().onClick, new EventDelegate(battle, button.Split(':')[1]));
        }
        Put<ControllerPausePopup>(Child(ui, "Layer_Depth_2/PausePopup"));
        // The infinite battle's wave name shown at each wave, the wave's reward counted up (its
        // nano icon flying along the path to the run's total) and the run's total.
        // (Their views start hidden: a view shown at the start would run the close callback kept
        // from the last infinite battle.)
        Child(ui, "Layer_Depth_2/WaveInfo/View/Label_wave").AddComponent<UILabel>().transform.parent.gameObject.SetActive(false);
        Put<ControllerWaveInfoPopup>(Child(ui, "Layer_Depth_2/WaveInfo"));
        var waveReward = Child(ui, "Layer_Depth_2/WaveReward");
        Child(waveReward, "View/WaveReward_Item/Label_nanocount").AddComponent<UILabel>();
        Child(waveReward, "View").SetActive(false);
        var flyPath = Child(waveReward, "path_flyicon").AddComponent<iTweenPath>();
        flyPath.pathName = "path_flyicon";
        flyPath.nodes.AddRange(new[] { Vector3.zero, Vector3.up });
        var flyNano = Resources.Load<GameObject>("prefab_flynano");
        if (flyNano.GetComponent<UIWidget>() == null) flyNano.AddComponent<UISprite>();
        Put<ControllerWaveRewardPopup>(waveReward, "prefab_flynano", flyNano);
        var waveTotal = Child(ui, "Layer_Depth_1/Top/WaveTotalReward");
        Child(waveTotal, "view/Spr_Reward00/Label_Reward01").AddComponent<UILabel>();
        Put<ControllerWaveTotalRewardInfo>(waveTotal);
        BattleHud(battle, ui);

        foreach (var hp in new[] { battle.prefab_MyTeam_HPUI, battle.prefab_EnemyTeam_HPUI })
        {
            foreach (var name in new[] { "Img_Left", "Img_Right", "Img_Middle", "TargetMark" }) Child(hp, name);
            var portrait = Child(hp, "TexPotrait");
            portrait.AddComponent<UITexture>();
            Put<ControllerPotrait>(portrait);
        }

        foreach (var idx in SelectQR.QR<object>("idx", "ship_info", "1=1"))
        {
            string model = SelectQR.QRFirst_string("ship_model_3d", "ship_info", "idx=" + idx);
            ShipPrefab(model);
            SkillTurrets(Resources.Load<GameObject>(model));
            SkillCutscene(SelectQR.QRFirst_string("model_skill", "ship_info", "idx=" + idx), SelectQR.QRFirst_int("special_skill_idx", "ship_info", "idx=" + idx));
        }
        // The raid boss's model carries the boss's own ship controller.
        foreach (var model in SelectQR.QR<string>("boss_model", "raid_boss_info", "1=1").Distinct())
            ShipPrefab(model, true);
        PassiveSkillNodes();
    }

    /// <summary>The shape of a ship prefab on the blank model that Resources.Load gives for its path.</summary>
    static void ShipPrefab(string path, bool raidBoss = false)
    {
        var ship = Resources.Load<GameObject>(path);
        if (ship.GetComponent<ControllerShip>() != null) return;
        ship.AddComponent<BoxCollider>().size = new Vector3(4, 5, 10);
        var cams = Child(ship, "Node_Cameras");
        foreach (var name in new[] { "Normal", "ZoomIn", "ZoomOut", "Raid" }) Child(cams, name).AddComponent<Camera>();
        cams.AddComponent<CameraOrbit>();
        Child(ship, "Node_Controllers");
        Child(ship, "Node_FX");
        Child(ship, "Node_ModelData/model");
        ship.tag = "TacticsShip";
        Child(ship, "Node_Turrets/cannon").AddComponent<NodeCannon>().prefabFlyFX = Projectile<ControllerProjectileCannon>("prefab_cannon_fly");
        Child(ship, "Node_Turrets/autocannon").AddComponent<NodeAutocannon>().prefabFlyFX = Projectile<ControllerProjectileAutocannon>("prefab_autocannon_fly");
        var laser = Projectile<ControllerProjectileLaser>("prefab_laser");
        if (laser.GetComponentInChildren<LineRenderer>(true) == null) Child(laser, "beam").AddComponent<LineRenderer>();
        Child(ship, "Node_Turrets/laser").AddComponent<NodeLaser>().prefabLaser = laser;
        var controller = raidBoss ? ship.AddComponent<ControllerShipRaidBoss>() : ship.AddComponent<ControllerShip>();
        controller.prefab_destroyEff = Resources.Load<GameObject>("prefab_destroyEff");
        // A boss's sinking plays its timeline (its "main" director's length) before its fleet goes down.
        controller.prefab_bossDieEff = Resources.Load<GameObject>("prefab_bossDieEff");
        if (controller.prefab_bossDieEff.transform.Find("main") == null) Child(controller.prefab_bossDieEff, "main").AddComponent<UnityEngine.Playables.PlayableDirector>().duration = 3;
        Weapons(ship);
    }

    /// <summary>Each turret node's weapon beside it, as the prefab held it: its turret, and the mount's
    /// core (a child the weapon turns toward the target) while the node keeps the ship's heading,
    /// against which the firing angle is reckoned. Covers every node under Node_Turrets lacking one.</summary>
    static void Weapons(GameObject ship)
    {
        foreach (Transform node in Child(ship, "Node_Turrets").transform)
        {
            var turret = node.GetComponent<NodeTurretBase>();
            if (turret == null || node.GetComponent<ControllerWeapon>() != null) continue;
            Put<ControllerWeapon>(node.gameObject, "coreNode", Child(node.gameObject, "core"), "nodeTurretBase", new[] { turret });
        }
    }

    /// <summary>A special skill's cutscene (ship_info model_skill, played away from the battle): its timeline, whose length the
    /// battle waits out, and the skill's hit, dealt on the targets once the cutscene is taken away; a skill striking over time
    /// (mentalmodel_skill dot_count) holds the raiden's, whose timeline is its CM_Cmera camera's.</summary>
    static void SkillCutscene(string path, int special)
    {
        var skill = Resources.Load<GameObject>(path);
        if (skill.GetComponent<ControllerSpecialSkillTimeline>() != null) return;
        bool overTime = SelectQR.QRFirst_int("dot_count", "mentalmodel_skill", "idx=" + special) > 0;
        Child(skill, overTime ? "CM_Cmera" : "timeline").AddComponent<UnityEngine.Playables.PlayableDirector>().duration = 3;
        skill.AddComponent<ControllerSpecialSkillTimeline>();
        if (overTime) skill.AddComponent<ControllerSpecialSkillRaiden>();
        else skill.AddComponent<ControllerSpecialSkillDefaultDmg>();
    }

    /// <summary>A projectile prefab: the shell (a trigger sphere on a kinematic body, its View)
    /// and its shoot, hit and miss effects, each a one-shot particle prefab.</summary>
    static GameObject Projectile<T>(string path) where T : ControllerProjectileBase
    {
        var fly = Resources.Load<GameObject>(path);
        if (fly.GetComponent<T>() != null) return fly;
        Child(fly, "View");
        var collider = fly.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = 2f;
        fly.AddComponent<Rigidbody>().isKinematic = true;
        var shell = fly.AddComponent<T>();
        foreach (var fx in new[] { "prefab_ShootFX", "prefab_bombFX", "prefab_MissfireFX" })
        {
            typeof(ControllerProjectileBase).GetField(fx, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(shell, Effect(path + "_" + fx, true));
        }
        Placeholders.Fill(shell);
        return fly;
    }
}
