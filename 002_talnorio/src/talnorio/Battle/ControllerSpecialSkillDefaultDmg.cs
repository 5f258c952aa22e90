/*
 * Applies a special skill's damage when this effect object is destroyed. Start computes the damage
 * for the scene's current caster, and half a second after OnDestroy the damage goes as critical
 * damage to every target TargetLogic picks, then the scene's caster is cleared.
 */
using System;
using System.Collections;
using talnorio.Battle.UI;
using UniRx;
using UnityEngine;

namespace talnorio.Battle
{
	public class ControllerSpecialSkillDefaultDmg : MonoBehaviour
	{
		private int dmg;
		private ControllerShip casterShip;
		/// <summary>
		/// -1 marks a value not loaded yet, so a lookup that itself returns -1 is retried on the
		/// next read.
		/// </summary>
		private int _value = -1;
		private int _value_type = -1;

		/// <summary>
		/// Research value for the caster's special skill, falling back to that skill's
		/// mentalmodel_skill row when research yields -1.
		/// </summary>
		private int value
		{
			get
			{
				if (_value == -1)
				{
					_value = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "value");
					if (_value == -1)
					{
						_value = SelectQR.QRFirst_int("value", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
					}
				}
				return _value;
			}
		}
		
		private int value_type
		{
			get
			{
				if (_value_type == -1)
				{
					_value_type = NodeTurretBase.ResearchValue(casterShip.UID, ControllerShip.SkillColType.special_skill_idx, "value_type");
					if (_value_type == -1)
					{
						_value_type = SelectQR.QRFirst_int("value_type", "mentalmodel_skill", new object[] { "idx="+casterShip.GetSkillIDX(ControllerShip.SkillColType.special_skill_idx) });
					}
				}
				return _value_type;
			}
		}

		private IEnumerator Start()
		{
			if (scene_battle.Instance == null)
			{
				yield break;
			}
			// value and value_type read casterShip, so it must be set before they are first read.
			this.casterShip = scene_battle.Instance.SpecialSkillCasterShip;
			float fdmg = NodeTurretBase.GetLevelAugmentValue(this.casterShip, ControllerShip.SkillColType.special_skill_idx, this.value, this.value_type);
			// Rounds the level-augmented damage up, so 12.1 becomes 13.
			this.dmg = Mathf.CeilToInt(fdmg);
			yield return null;
			yield break;
		}

		private void OnDestroy()
		{
			ControllerShip casterShip = scene_battle.Instance.SpecialSkillCasterShip;
			if (casterShip == null)
			{
				return;
			}
			Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(delegate(long _x)
			{
				TargetLogic.Do(casterShip, ControllerShip.SkillColType.special_skill_idx, delegate(ControllerShip _ship)
				{
					MessageBroker.Default.Publish<ControllerShip.MsgDamage>(new ControllerShip.MsgDamage
					{
						dmgDelta = this.dmg,
						dmgType = ControllerDamageText.TYPE.CRITICAL,
						hitPos = _ship.transform.position,
						FromShipUID = casterShip.UID,
						ToShipUID = _ship.UID
					});
				});
				scene_battle.Instance.SpecialSkillCasterShip = null;
			});
		}

		private void Update()
		{
		}
	}
}
