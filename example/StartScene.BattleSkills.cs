// What the battle's skill prefabs held: on every ship's prefab (ship_info.ship_model_3d), its other turret nodes (missile, torpedo,
// healing, Klein field, negate, raiden, passive and active decoy) with their weapons and the shells and effects they
// load; the passive skills' node prefabs (mentalmodel_skill.node_prefab of the passive rows 14 to 21, a
// passive node each, its effects animated).
using System.Linq;
using talnorio.Battle;
using UnityEngine;

public static partial class StartScene
{
    static void PassiveSkillNodes()
    {
        var passives = new[] { typeof(NodePassiveSkillDataCollection), typeof(NodePassiveSkillStrongDefense), typeof(NodePassiveSkillRapidReload), typeof(NodePassiveSkillGlobalAggro),
            typeof(NodePassiveSkillActSonar), typeof(NodePassiveSkillPasSonar), typeof(NodePassiveSkillRapidBattle), typeof(NodePassiveSkillRoarOfBattle) };
        for (int i = 0; i < passives.Length; i++) PassiveNode(SelectQR.QRFirst_string("node_prefab", "mentalmodel_skill", "idx=" + (14 + i)), passives[i]);
    }

    /// <summary>The turret nodes under Node_Turrets that fire the skills other than the cannon and laser, each with its weapon.</summary>
    static void SkillTurrets(GameObject ship)
    {
        if (ship.GetComponentInChildren<NodeMissile>(true) != null) return;
        foreach (var mode in new[] { NodeMissile.eMODE.MISSILE, NodeMissile.eMODE.TORPEDO })
        {
            var fly = Projectile<ControllerProjectile>("prefab_" + mode.ToString().ToLower() + "_fly");
            foreach (var smoke in new[] { "View/fire", "View/torpedo_light" }) Child(fly, smoke).AddComponent<ParticleSystem>();
            Asset<NodeMissile>(Child(ship, "Node_Turrets/" + mode.ToString().ToLower()), "eMode", mode, "prefabMisile", fly);
        }
        var cast = Effect("prefab_healing_0", false);
        Child(cast, "Particle System_3");
        Asset<NodeHealing>(Child(ship, "Node_Turrets/healing"), "prefab_healing_0", cast, "prefab_healing_1", Effect("prefab_healing_1", false), "prefab_healing_2", Effect("prefab_healing_2", false));
        Asset<NodeKleinField>(Child(ship, "Node_Turrets/kleinfield"), "prefab_kleinField", Shield("prefab_kleinfield_shield", "TacticsColliderKleinfield"));
        Asset<NodeNegate>(Child(ship, "Node_Turrets/negate"), "prefab_circle", Shield("prefab_negate_circle", "TacticsColliderNegate"));
        var dot = Resources.Load<GameObject>("prefab_dotdmg");
        if (dot.GetComponent<ControllerDotDamage>() == null) Asset<ControllerDotDamage>(dot, "prefab_thunderFX", Effect("prefab_thunderFX", false));
        Asset<NodeRaiden>(Child(ship, "Node_Turrets/raiden"), "prefab_dotdmg", dot, "prefab_lightning_flyfx", Effect("prefab_lightning_flyfx", false), "prefab_lightning_strokefx", Effect("prefab_lightning_strokefx", false));
        var decoy = Projectile<ControllerProjectileDecoy>("prefab_decoy_fly");
        if (decoy.GetComponentInChildren<ParticleSystem>(true) == null) Child(decoy, "View/fire").AddComponent<ParticleSystem>();
        Field(typeof(ControllerProjectileBase), "prefab_bombFX").SetValue(decoy.GetComponent<ControllerProjectileDecoy>(), Decoy());
        Asset<NodePassiveDecoy>(Child(ship, "Node_Turrets/passivedecoy"), "prefabMisile", decoy);
        Asset<NodeActiveDecoy>(Child(ship, "Node_Turrets/activedecoy"), "prefabMisile", decoy);
        Weapons(ship);
    }

    /// <summary>The decoy a decoy shell leaves on its ship's route: a ship's collider that shells hit, its model copy and effect.</summary>
    static GameObject Decoy()
    {
        var decoy = Resources.Load<GameObject>("prefab_decoy");
        if (decoy.GetComponent<ControllerDecoy>() != null) return decoy;
        decoy.tag = "TacticsShip";
        decoy.AddComponent<BoxCollider>().size = new Vector3(4, 5, 10);
        var model = Child(decoy, "model");
        Child(model, "ModelRoot");
        Child(decoy, "effect").AddComponent<ParticleSystem>();
        Asset<ControllerDecoy>(decoy, "effect", decoy.transform.Find("effect").gameObject, "orgShip", model, "prefab_destroyEff", Resources.Load<GameObject>("prefab_destroyEff"));
        return decoy;
    }

    /// <summary>A component on a prefab (an asset, not woken), its fields as the inspector set them.</summary>
    static T Asset<T>(GameObject go, params object[] fields) where T : Component
    {
        var c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Field(typeof(T), (string)fields[i]).SetValue(c, fields[i + 1]);
        return c;
    }

    /// <summary>A passive skill's node prefab: its node, each effect it puts on a ship a particle with an animator.</summary>
    static void PassiveNode(string path, System.Type type)
    {
        var node = Resources.Load<GameObject>(path);
        if (node.GetComponent(type) != null) return;
        var passive = node.AddComponent(type);
        foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.FieldType == typeof(GameObject) && f.Name.StartsWith("prefab_")))
        {
            var fx = Effect(path + "_" + f.Name, false);
            if (fx.GetComponent<Animator>() == null) fx.AddComponent<Animator>();
            f.SetValue(passive, fx);
        }
    }

    /// <summary>A shield put on a ship: its effect with an animator, and a trigger collider of the tag shells stop at.</summary>
    static GameObject Shield(string path, string tag)
    {
        var shield = Effect(path, false);
        if (shield.GetComponent<Animator>() != null) return shield;
        shield.AddComponent<Animator>();
        shield.tag = tag;
        var collider = shield.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = 30f;
        return shield;
    }
}
