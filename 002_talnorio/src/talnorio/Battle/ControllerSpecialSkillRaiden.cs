/*
 * Turns a special skill's cutscene into damage over time. Start waits out the timeline on the
 * CM_Cmera child. OnDestroy reads the skill's per-tick damage, tick count and tick interval, then
 * half a second later sends a dot message to each target TargetLogic picks.
 */
using System;
using System.Collections;
using talnorio.Battle.Skill;
using UniRx;
using UnityEngine;
using UnityEngine.Playables;

namespace talnorio.Battle
{
	public class ControllerSpecialSkillRaiden : MonoBehaviour
	{
		private IDisposable idis_handle;

		private IEnumerator Start()
		{
			PlayableDirector tmpPlayble = base.transform.Find("CM_Cmera").GetComponent<PlayableDirector>();
			if (tmpPlayble != null)
			{
				double duration = tmpPlayble.duration;
				// Resumes 0.1 seconds before the timeline ends.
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
			// value, dot_count and dot_interval each prefer the caster's research value and fall
			// back to the mentalmodel_skill row when research yields -1; value_type comes from the
			// table only.
			int skillValue = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "value");
			if (skillValue == -1)
			{
				skillValue = SelectQR.QRFirst_int("value", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			int valueType = SelectQR.QRFirst_int("value_type", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			int dotCount = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "dot_count");
			if (dotCount == -1)
			{
				dotCount = SelectQR.QRFirst_int("dot_count", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			int dotInterval = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "dot_interval");
			if (dotInterval == -1)
			{
				dotInterval = SelectQR.QRFirst_int("dot_interval", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
			}
			float levelAugmentValue = NodeTurretBase.GetLevelAugmentValue(casterShip, ControllerShip.SkillColType.special_skill_idx, skillValue, valueType);
			// Per-tick damage is rounded up, so 7.2 becomes 8.
			int dmg = Mathf.CeilToInt(levelAugmentValue);
			this.idis_handle = Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(long _x)
			{
				// The caster was captured in a local before the timer, so clearing the scene's
				// caster here does not change the targeting below.
				scene_battle.Instance.SpecialSkillCasterShip = null;
				TargetLogic.Do(casterShip, ControllerShip.SkillColType.special_skill_idx, delegate(ControllerShip _ship)
				{
					// Every target gets the same damage, tick count and interval.
					ControllerDotDamage.DotDmgData dotDmgData = default(ControllerDotDamage.DotDmgData);
					dotDmgData.dmg = dmg;
					dotDmgData.count = dotCount;
					dotDmgData.interval = dotInterval;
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
