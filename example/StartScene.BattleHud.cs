// What scene_battle's UI held for the battle's HUD and result, put in as the scene file would: the
// own fleet's info per position (HP gauges, name, portrait, death mark, bubbles) and their align,
// the enemy list's rows, the boss warning and boss info, the bonus ships' text, marks and icons, the raid
// phase panels, the zoom and speed x2 buttons, the PvP power badge, the result's animation events and exp bars.
using talnorio.Battle;
using talnorio.Battle.UI;
using UnityEngine;

public static partial class StartScene
{
    static void BattleHud(scene_battle battle, GameObject ui)
    {
        // Own fleet: the position's info (its toggle focuses the camera on the ship) beside its skill buttons.
        var skillBtn = Child(ui, "Layer_Depth_1/Bottom/SkillBtn");
        foreach (BattleData.Position position in new[] { BattleData.Position.LEFT, BattleData.Position.BASE, BattleData.Position.RIGHT })
        {
            var slot = Child(skillBtn, position.ToString());
            slot.transform.localPosition = Vector3.right * 300 * new[] { 0, -1, 1 }[(int)position];
            var view = Child(slot, "View");
            foreach (var bar in new[] { "Spr_Hp/Progress_HP", "Spr_Hp/Progress_HP_Back" }) Child(view, bar).AddComponent<UIProgressBar>();
            foreach (var label in new[] { "Spr_Hp/Label_HP01", "label_name", "battle_bubble_message/skill_info/label_p_skillname", "battle_bubble_message/talk_bubble/label_p_desc" })
                Child(view, label).AddComponent<UILabel>();
            Child(view, "Tex_MMchar").AddComponent<UITexture>();
            Put<ControllerPotrait>(Child(view, "Tex_MMchar"));
            Child(view, "Tex_MMchar/Spr_MMcharframe").AddComponent<UISprite>();
            Child(view, "battle_bubble_message").AddComponent<UIGrid>();
            Child(view, "Spr_Chardeath").AddComponent<UISprite>();
            slot.AddComponent<BoxCollider>();
            var toggle = slot.AddComponent<UIToggle>();
            toggle.group = 11;
            EventDelegate.Add(toggle.onChange, new EventDelegate(Put<ControllerMentalmodelInfo>(slot, "ShipPosition", position, "quakeMax", 40f), "OnToggleStateValueChange"));
        }
        Put<ControllerMentalmodelAlign>(skillBtn);

        // The enemy list: a row per enemy position, its HP bar and label, name, portrait, dead mark and choice mark.
        var enemyList = Child(ui, "Layer_Depth_1/Top/EnemyList");
        Child(enemyList, "view").AddComponent<TweenPosition>();
        for (int i = 0; i < 3; i++)
        {
            var row = Child(enemyList, "view/HPEnemy0" + i);
            row.AddComponent<BoxCollider>();
            row.AddComponent<UIButton>();
            HpBar(row);
            Child(row, "Progress_HP/Label_HP").AddComponent<UILabel>();
            Child(row, "Label_Name").AddComponent<UILabel>();
            Put<ControllerShipName>(Child(row, "Label_Name"));
            Child(row, "Tex_Potrait").AddComponent<UITexture>();
            Put<ControllerPotrait>(Child(row, "Tex_Potrait"), "SizeType", ControllerPotrait.SIZETYPE.MINI);
            Child(row, "Spr_Dead").AddComponent<UISprite>();
            Put<ControllerEnemyDeadState>(Child(row, "Spr_Dead"));
            Child(row, "Spr_Choice").AddComponent<UISprite>();
        }
        Put<ControllerEnemyList>(enemyList);

        // The boss: its warning (a view shown for its clip's length) and its info panel (HP bar, name, portrait).
        var warning = Child(ui, "Layer_Depth_2/BossWarning");
        Clip(Child(warning, "View").AddComponent<Animation>(), "BattleBossWarning", 2f);
        Child(warning, "View").SetActive(false);
        Put<ControllerBossWarning>(warning);
        var bossInfo = Child(ui, "Layer_Depth_1/Top/BossInfo");
        HpBar(Child(bossInfo, "view"));
        Child(bossInfo, "view/Label_Enemy").AddComponent<UILabel>();
        Child(bossInfo, "view/Tex_Potrait").AddComponent<UITexture>();
        Put<ControllerPotrait>(Child(bossInfo, "view/Tex_Potrait"));
        Child(bossInfo, "view").SetActive(false);
        Put<ControllerBossInfo>(bossInfo);

        // Bonus ships: the bonus ship's mark, the text rising over each ship given its bonus, the recovery's effect on
        // each healed ship; the attack and defence bonus icons (each its view, shown while its bonus lasts: the first
        // shown takes the UP slot, a second DOWN) with their flash.
        battle.prefab_ship_BonusFX = Effect("prefab_ship_BonusFX", false);
        battle.prefab_Battle_buff_durability_FX = Effect("prefab_Battle_buff_durability_FX", true);
        battle.prefab_ui_BonusText = Resources.Load<GameObject>("prefab_ui_BonusText");
        if (battle.prefab_ui_BonusText.GetComponent<ControllerBonusText>() == null)
        {
            Child(battle.prefab_ui_BonusText, "View/Label").AddComponent<UILabel>();
            battle.prefab_ui_BonusText.AddComponent<ControllerBonusText>();
        }
        var bonus = Child(ui, "Layer_Depth_1/Top/BonusIcon");
        Child(bonus, "Refnode/DOWN").transform.localPosition = Vector3.down * 60;
        Child(bonus, "Refnode/UP");
        foreach (var mode in new[] { ControllerBonusIcon.eMODE.ATTK, ControllerBonusIcon.eMODE.DEF })
        {
            var icon = Child(bonus, mode.ToString());
            Child(icon, "View").AddComponent<UISprite>().gameObject.SetActive(false);
            Put<ControllerBonusIcon>(icon, "eMode", mode, "prefab_FX", Effect("prefab_BonusIcon_FX", true));
        }

        // The raid's phase panels, each the boss's HP bar; phase 3's the damage dealt.
        var phase1 = Child(ui, "Layer_Depth_1/Top/PhaseInfo1");
        var phase2 = Child(ui, "Layer_Depth_1/Top/PhaseInfo2");
        var phase3 = Child(ui, "Layer_Depth_1/Top/PhaseInfo3");
        foreach (var phase in new[] { phase1, phase2, phase3 }) HpBar(Child(phase, "view"));
        Put<ControllerPhaseInfo1>(phase1);
        Put<ControllerPhaseInfo2>(phase2);
        Put<ControllerPhaseInfo3>(phase3, "uiLabelAccumDmg", Child(phase3, "view/Label_Damage").AddComponent<UILabel>());

        // Zoom: the button of the camera's zoom level shows; each moves to the next level.
        var zoom = Child(ui, "Layer_Depth_1/Top/right/ZoomBtn");
        zoom.AddComponent<UISprite>();
        var zoomBtn = Put<ControllerZoomBtn>(zoom);
        foreach (var name in new[] { "btn_normal", "btn_zoomin", "btn_zoomout" })
        {
            var go = Child(zoom, name);
            go.AddComponent<BoxCollider>();
            EventDelegate.Add(go.AddComponent<UIButton>().onClick, new EventDelegate(zoomBtn, "nextMode"));
            go.SetActive(name == "btn_normal");
        }
        // Speed x2: a toggle, dimmed by a button (telling it is locked) until the tutorial unlocks it.
        var speed = Child(ui, "Layer_Depth_1/Top/right/SpeedX2");
        speed.AddComponent<BoxCollider>();
        var speedToggle = speed.AddComponent<UIToggle>();
        Child(speed, "btn_dim").AddComponent<BoxCollider>();
        Child(speed, "btn_dim").AddComponent<UIButton>();
        EventDelegate.Add(speedToggle.onChange, new EventDelegate(Put<ControllerToggleSpeedX2>(speed), "OnValueChange"));

        // PvP: the badge of the turrets' power multiple.
        var power = Child(ui, "Layer_Depth_1/Top/MultiplePower");
        Child(power, "View/Label_SpeedInfo00/Label_SpeedInfo01").AddComponent<UILabel>();
        Child(power, "View").AddComponent<UIWidget>();
        Put<ControllerMultiplePower>(power);

        // The won result: its opening clip's events fill the exp bars (the user's and each ship's)
        // and light the stars; the PvP result's opening clip moves on to its next by a touch.
        var result = Child(ui, "Layer_Depth_2/ResultWin/View");
        var anim = result.GetComponent<Animation>();
        var open = Clip(anim, "Battle_ResultWin00", 2f);
        foreach (var e in new[] { "InitAllExpBar:0.1", "PlayStar:0.5", "PlayUserExpBar:1", "PlayExpBar:1.2" })
            open.AddEvent(new AnimationEvent { functionName = e.Split(':')[0], time = float.Parse(e.Split(':')[1], System.Globalization.CultureInfo.InvariantCulture) });
        Clip(anim, "Battle_PvPResult00", 2f);
        Clip(anim, "Battle_PvPResult01", 2f);
        Put<ControllerResultWinAniEvent>(result);
        Put<ControllerPvPResult_touch>(Child(result, "PvPInfo"), "anim", anim);
        Effect("prefab_levelup_fx", false);
        Put<ControllerExpBar>(Child(result, "avatar/spr_exp_bg"), "levelUpFXPath", "prefab_levelup_fx", "expDelta", Child(result, "avatar/Label_EXP/Label_EXP001").GetComponent<UILabel>());
        for (int i = 0; i < 3; i++)
            Put<ControllerExpBar>(Child(result, "TeamInfo/Spr_team00/Char0" + i + "/EXP"), "levelUpFXPath", "prefab_levelup_fx",
                "expDelta", Child(result, "TeamInfo/Spr_team00/Char0" + i + "/EXP/Label_EXP/Label_EXP001").GetComponent<UILabel>());
    }

    /// <summary>An HP bar (a progress bar following its ship's HP) under the parent.</summary>
    static void HpBar(GameObject parent)
    {
        var bar = Child(parent, "Progress_HP");
        bar.AddComponent<UIProgressBar>();
        Put<ControllerHPBar>(bar, "easeDuration", 0.5f);
    }

    /// <summary>An effect prefab (an asset): its particles, a one-shot one destroying itself once they end.</summary>
    static GameObject Effect(string path, bool oneShot)
    {
        var fx = Resources.Load<GameObject>(path);
        if (fx.GetComponent<ParticleSystem>() != null) return fx;
        fx.AddComponent<ParticleSystem>();
        if (oneShot) fx.AddComponent<ParticleAutoDestroy>();
        return fx;
    }

    /// <summary>An animation clip of the given length, added to the animation under its name.</summary>
    static AnimationClip Clip(Animation anim, string name, float length)
    {
        var clip = new AnimationClip { name = name, length = length };
        anim.AddClip(clip, name);
        return clip;
    }
}
