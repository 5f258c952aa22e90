using System;
using System.Collections;
using talnorio.Battle.Skill;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

namespace talnorio.Battle
{
	/// <summary>
	/// Damage-over-time special skill. Its duration follows the timeline length, and when destroyed
	/// it sends dot damage to each target.
	/// </summary>
	public class ControllerSpecialSkillRaiden : MonoBehaviour
	{
		private IDisposable idis_handle;

		private IEnumerator Start()
		{
			PlayableDirector tmpPlayble = base.transform.Find("CM_Cmera").GetComponent<PlayableDirector>();
			if (tmpPlayble != null)
			{
				double duration = tmpPlayble.duration;
				// Waits 0.1 s less than the timeline's length.
				yield return new WaitForSeconds(((float)duration - 0.1f));
			}
			yield return null;
			yield break;
		}

		private void OnDestroy()
		{
			if (scene_battle.Instance == null)
			{
				return;
			}
			ControllerShip casterShip = scene_battle.Instance.SpecialSkillCasterShip;
			if (casterShip == null)
			{
				return;
			}
			int num = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "value");
			if (num == -1)
			{
				num = SelectQR.QRFirst_int("value", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			// value_type is always read from the skill table, unlike the other values, which
			// prefer research values.
			int num2 = SelectQR.QRFirst_int("value_type", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			// dot_count and dot_interval each fall back to the skill table when the research value
			// returns -1.
			int num3 = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "dot_count");
			if (num3 == -1)
			{
				num3 = SelectQR.QRFirst_int("dot_count", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			int num4 = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "dot_interval");
			if (num4 == -1)
			{
				num4 = SelectQR.QRFirst_int("dot_interval", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			float levelAugmentValue = NodeTurretBase.GetLevelAugmentValue(casterShip, ControllerShip.SkillColType.special_skill_idx, num, num2);
			int dmg = Mathf.CeilToInt(levelAugmentValue);
			this.idis_handle = Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(long _x)
			{
				// The caster is cleared before targeting. The captured casterShip is still used
				// for the messages.
				scene_battle.Instance.SpecialSkillCasterShip = null;
				TargetLogic.Do(casterShip, ControllerShip.SkillColType.special_skill_idx, delegate(ControllerShip _ship)
				{
					ControllerDotDamage.DotDmgData dotDmgData = default(ControllerDotDamage.DotDmgData);
					dotDmgData.dmg = dmg;
					dotDmgData.count = num3;
					dotDmgData.interval = num4;
					MessageBroker.Default.Publish<NodeRaiden.MsgUseDotDmg>(new NodeRaiden.MsgUseDotDmg
					{
						FromShipUID = casterShip.UID,
						ToShipUID = _ship.UID,
						SkillType = SkillBase.SkillType.RAIDEN,
						dotdmginfo = dotDmgData
					});
				});
			});
		}

		private void Update()
		{
		}
	}
}
