/*
 * On Start, chooses a ship by scene type: the camera-focused ship for boss death, or the
 * special-skill caster's target or a live ship at a set position. It loads that ship's HQ model
 * copy and puts its first child under Node_ModelData in place of the current model. It copies the
 * ship's decal and glow colors and raises isReplaceComplte only when a model was found.
 */
using talnorio.Battle;
using UnityEngine;
using System.Collections;
using talnorio.Global.Util;
using System.Linq;

public class ControllerReplaceShipForSkill : MonoBehaviour
{
	public enum SceneType
	{
		NONE,
		SPECIALSKILL,
		BOSSDEATH
	}
	
	public SceneType sct = SceneType.NONE;
	public talnorio.Battle.BattleData.Position position = talnorio.Battle.BattleData.Position.NONE;

	/// <summary>
	/// Looked up by name on each access, so it is null when no such child exists.
	/// </summary>
	Transform Node_ModelData => transform.Find("Node_ModelData");
	private void Awake()
	{
		// Red stays as the fallback when Start finds no ship.
		decal = Color.red;
		glow = Color.red;
	}

	public Color decal { get; private set; }
	public Color glow { get; private set; }

	void ReplaceShip(GameObject obj)
	{
		Destroy(Node_ModelData.GetChild(0).gameObject);

		GameObject goClone = Instantiate(obj);
		goClone.SetActive(true);

		Transform t = goClone.transform;
		t.parent = Node_ModelData;
		t.transform.localPosition = Vector3.zero;
		t.transform.localScale = Vector3.one;
		t.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// 替換是否完成 讓assetbundle資料夾增加時不會發生 loading時間錯亂 使得replaceship 沒辦法拿到資料
	/// </summary>
	public bool isReplaceComplte { get; private set; }

	IEnumerator Start()
	{
		isReplaceComplte = false;
		GameObject tmp = null;
		string keyindex = string.Empty;
		if (sct == SceneType.BOSSDEATH)
		{
			// Both cases read the same table entry, keyed by the camera's focused ship UID.
			keyindex = ControllerShip.table[CameraSmoothFollow.Instance.CurrFocusShipUID].idx;
			
			ControllerShip hq = ControllerShip.table[CameraSmoothFollow.Instance.CurrFocusShipUID];
			tmp = GetHQShipPrefab(hq);
			decal = hq.decalColor;
			glow = hq.glowColor;
		}
		else if (sct == SceneType.SPECIALSKILL)
		{
			// Ends without a replacement, so isReplaceComplte stays false.
			if (scene_battle.Instance == null)
				yield break;

			ControllerShip casterShip = scene_battle.Instance.SpecialSkillCasterShip;
			scene_battle.Team team = casterShip.myTeam;
			ControllerShip targetShip = null;
			switch (position)
			{
				case talnorio.Battle.BattleData.Position.NONE:	targetShip = casterShip.TargetShip;	break;
				case talnorio.Battle.BattleData.Position.BASE:
				case talnorio.Battle.BattleData.Position.LEFT:
				// Takes the first live ship at this position whose enemyTeam equals the caster's
				// team; null if none matches.
				case talnorio.Battle.BattleData.Position.RIGHT:	targetShip = ControllerShip.table.Where(_x => _x.Value.eState == ControllerShip.eSTATE.LIVE && _x.Value.Position == position && _x.Value.enemyTeam == team).Select(_x => _x.Value).FirstOrDefault();	break;
			}
			if (targetShip != null)
			{
				keyindex = targetShip.idx;
				tmp = GetHQShipPrefab(targetShip);
				decal = targetShip.decalColor;
				glow = targetShip.glowColor;
			}
		}

		if (Node_ModelData != null && Node_ModelData.GetChild(0) != null)
			Destroy(Node_ModelData.GetChild(0).gameObject);
		
		if (tmp != null)
		{
			
			// The loaded copy is only a container; its first child becomes the model, and the
			// container is then destroyed.
			ReplaceShip(tmp.transform.GetChild(0).gameObject);
			Destroy(tmp);
			isReplaceComplte = true;
		}

		yield return null;
	}

	GameObject GetHQShipPrefab(ControllerShip ship)
	{
		GameObject tmp = null;
		//由 idx 去sql 撈該艦的prefab 路徑
		string path1 = talnorio.Battle.SelectQR.QRFirst_string("ship_model_3d", "ship_info", "idx=" + ship.idx);
		// Every "ships" becomes "HQships", and "_HQ" is appended, e.g. "a/ships/b" gives
		// "a/HQships/b_HQ".
		path1 = path1.Replace("ships", "HQships");
		path1 += "_HQ";
		tmp = ResMgr.Instance.Copy<GameObject>(path1);
		return tmp;
	}

	void Update()
	{
	}
}
