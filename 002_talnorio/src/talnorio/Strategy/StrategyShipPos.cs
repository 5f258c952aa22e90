/*
 * Represents a node on the strategy map. Init places it from a DataRow and builds a
 * StrategyPosLink, which AddLinkInfo and AddLinkRoad fill with neighbouring nodes and roads.
 * ChangeType decides which marker in posObjList is visible. The node keeps keyed sets of spawned
 * UI icons, attached effects and buff objects. Ships register through SetIsUse, and the methods
 * that walk the neighbours read each node's owner and number to colour roads, mark reachable nodes
 * and draw arrows. Setting IsStop pauses or resumes its effects and its skill icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using talnorio.Global.Util;
using Newtonsoft.Json.Linq;
using static talnorio.Battle.scene_battle;


namespace talnorio.Strategy
{
	public class StrategyShipPos : MonoBehaviour
	{
		/// <summary>
		/// ChangeType indexes these markers: 0 is normal, 1 is the designated start, and 2 is
		/// current or reachable. AttachEffect also reads entry 0's position, so at least three
		/// entries are needed.
		/// </summary>
		[SerializeField]
		private List<GameObject> posObjList;
		private DataRow data;
		private ShipPosType type = ShipPosType.Normal;
		private StrategyPosLink posLink;
		/// <summary>
		/// This holds every map node by key and is shared from Init. OnInfoClick walks it to close
		/// every node's info panel.
		/// </summary>
		private Dictionary<int, GameObject> posList;
		private Dictionary<int, GameObject> buffObjList = new Dictionary<int, GameObject>();
		private Dictionary<ShipPosType, GameObject> effectList = new Dictionary<ShipPosType, GameObject>();
		/// <summary>
		/// ShowIcon clears this before adding to it, so it holds at most one icon at a time.
		/// </summary>
		private Dictionary<ShipPosIconType, GameObject> iconList = new Dictionary<ShipPosIconType, GameObject>();

		/// <summary>
		/// PlayIconEffect spawns this buff particle. Update destroys it once its ParticleSystem
		/// stops, which allows the next PlayIconEffect call to spawn a new one.
		/// </summary>
		private GameObject iconEffect;

		private bool isStop;
		private ShipType isUse;
		private GameObject shipObj;
		private GameObject uiParent;

		private static Action<GameObject> ghr;

		public DataRow Data { get { return data; } }
		public StrategyPosLink PosLink { get { return posLink; } }
		/// <summary>
		/// The index is parsed from the row on every read. Moves and arrows target only neighbours
		/// with a larger Idx than this node.
		/// </summary>
		public int Idx { get { return int.Parse(data["number"].ToString()); } }
		public ShipPosType Type { get { return type; } }
		public ShipType IsUse { get { return isUse; } }

		public bool IsBattleField { get; set; }
		/// <summary>
		/// The setter always runs EffectStop, even when the value does not change.
		/// </summary>
		public bool IsStop
		{
			get { return isStop; }
			set
			{
				isStop = value;
				EffectStop(isStop);
			}
		}

		public GameObject CurShip { get { return shipObj; } }

		/// <summary>
		/// This applies the default Normal type, so only marker 0 shows before Init runs.
		/// </summary>
		private void Awake()
		{
			ChangeType(type);
		}

		private void Update()
		{
			// This expects the ParticleSystem to sit on the root of the spawned effect object.
			if (iconEffect != null && iconEffect.GetComponent<ParticleSystem>().isPlaying == false) {
				Destroy(iconEffect);
				iconEffect = null;
			}
		}

		public void Init(DataRow _data, GameObject _uiParent, Dictionary<int, GameObject> _posList)
		{
			// A render queue of 3001 draws the markers after the roads, which
			// StrategyShipRoad.Init sets to 3000.
			posObjList.ForEach(obj => {
				obj.GetComponent<MeshRenderer>().material.renderQueue = 3001;
			});

			data = _data;
			uiParent = _uiParent;
			posList = _posList;

			posLink = new StrategyPosLink(int.Parse(data["number"].ToString()));
			// The map's x and y columns become local x and z. The height is the current world y
			// plus 0.5, assigned as local y.
			transform.localPosition = new Vector3(
				float.Parse(_data["position_x"].ToString()),
				transform.position.y + 0.5f,
				float.Parse(_data["position_y"].ToString())
			);

			// The skill icon shows only when buff_type is nonzero and cur_buff_cnt is 0; any
			// nonzero count suppresses it.
			if (int.Parse(data["cur_buff_cnt"].ToString()) == 0 && int.Parse(data["buff_type"].ToString()) != 0) {
				ShowIcon(ShipPosIconType.Skill);
			}

			// A start_point of 1 marks a player start node and adds its starting effect, and 2
			// marks an enemy start node. Any other value keeps the current type.
			switch (int.Parse(data["start_point"].ToString())) {
				case 1:
					ChangeType(ShipPosType.DesignationMy);
					AttachEffect(ShipPosType.DesignationMy, Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/prefab_NodeStarting"));
					break;
				case 2:
					ChangeType(ShipPosType.DesignationEnemy);
					break;
			}
		}

		/// <summary>
		/// This method and AddLinkRoad only forward to posLink and return its result.
		/// </summary>
		public bool AddLinkInfo(int _idx, GameObject _posObj)
		{
			return posLink.AddLinkInfo(_idx, _posObj);
		}

		public bool AddLinkRoad(int _idx, GameObject _roadObj)
		{
			return posLink.AddLinkRoad(_idx, _roadObj);
		}

		/// <summary>
		/// The neighbour checks below read this owner from other nodes through IsUse.
		/// </summary>
		public void SetIsUse(ShipType _type, GameObject _shipObj)
		{
			isUse = _type;
			shipObj = _shipObj;
		}

		public bool IsShowIcon(ShipPosIconType _type)
		{
			return iconList.ContainsKey(_type);
		}

		public void ShowIcon(ShipPosIconType _type)
		{
			// Every existing icon is destroyed first, so the ContainsKey check below always passes
			// and only the requested icon remains.
			HideIconAll();
			if (!iconList.ContainsKey(_type)) {
				GameObject icon = null;

				switch (_type) {
					case ShipPosIconType.Select:
						icon = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/shipPosition");
						break;
					case ShipPosIconType.Start:
						icon = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/positionstart");
						break;
					case ShipPosIconType.Skill:
						icon = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/ui/positioninfo");
						// A stopped node gets the bare prefab, with no Init, no Play and no texts.
						if (!isStop) {
							StrategyPosUIInfo iconInfo = icon.GetComponent<StrategyPosUIInfo>();
							iconInfo.Init(this);
							iconInfo.Play();

							// buff_type picks the icon and localized texts. Types 1 and 2 share
							// the recovery icon, and any unlisted type leaves the panel text
							// unset.
							switch (int.Parse(data["buff_type"].ToString())) {
								case 1:
									iconInfo.SetIcon("Icon_buff_Recovery");
									iconInfo.SetTitle(Localization.Get("ui_514", true));
									iconInfo.SetSubstring(Localization.Get("ui_515", true));
									break;
								case 2:
									iconInfo.SetIcon("Icon_buff_Recovery");
									iconInfo.SetTitle(Localization.Get("ui_516", true));
									iconInfo.SetSubstring(Localization.Get("ui_517", true));
									break;
								case 3:
									iconInfo.SetIcon("Icon_buff_Defense");
									iconInfo.SetTitle(Localization.Get("ui_626", true));
									iconInfo.SetSubstring(Localization.Get("ui_627", true));
									break;
								case 4:
									iconInfo.SetIcon("Icon_buff_Attack");
									iconInfo.SetTitle(Localization.Get("ui_624", true));
									iconInfo.SetSubstring(Localization.Get("ui_625", true));
									break;
								case 5:
									iconInfo.SetIcon("Icon_buff_Ammo");
									iconInfo.SetTitle(Localization.Get("ui_726", true));
									iconInfo.SetSubstring(Localization.Get("ui_727", true).Replace("%v0%", data["buff_value"].ToString()).ToString());
									break;
								case 6:
									iconInfo.SetIcon("Icon_buff_Cooltime");
									iconInfo.SetTitle(Localization.Get("ui_728", true));
									iconInfo.SetSubstring(Localization.Get("ui_729", true));
									break;
								case 7:
									iconInfo.SetIcon("Icon_buff_Confusion");
									iconInfo.SetTitle(Localization.Get("ui_730", true));
									// Here buff_value goes through integer division by 1000, so
									// 2500 is shown as 2.
									iconInfo.SetSubstring(Localization.Get("ui_731", true).Replace("%v0%", (int.Parse(data["buff_value"].ToString()) / 1000).ToString()));
									break;
								case 8:
									iconInfo.SetIcon("Icon_buff_Gold");
									iconInfo.SetTitle(Localization.Get("ui_732", true));
									iconInfo.SetSubstring(Localization.Get("ui_733", true).Replace("%v0%", data["buff_value"].ToString()).ToString());
									break;
							}
						}
						break;
				}

				if (icon != null) {
					// Icons are parented to the UI parent, not to this node. Each icon's
					// StrategyPosUIBase is given this node and 1.7.
					icon.transform.parent = uiParent.transform;
					icon.transform.localScale = Vector3.one;
					icon.GetComponent<StrategyPosUIBase>().Init(gameObject, 1.7f);

					iconList[_type] = icon;
				}
			}
		}

		public void HideIcon(ShipPosIconType _type)
		{
			if (iconList.ContainsKey(_type)) {
				Destroy(iconList[_type]);
				iconList.Remove(_type);
			}
		}

		public void HideIconAll()
		{
			foreach (KeyValuePair<ShipPosIconType, GameObject> rs in iconList) {
				Destroy(rs.Value);
			}

			iconList.Clear();
		}

		public void PlayIconEffect()
		{
			// Only one buff effect exists at a time. Its prefab name comes from
			// StrategyDef.buffEffect, indexed by buff_type.
			if (iconEffect == null) {
				string buffType = data["buff_type"].ToString();
				GameObject effect = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/" + StrategyDef.buffEffect[int.Parse(buffType)]);
				effect.transform.parent = transform;
				effect.transform.localScale = Vector3.one;
				effect.transform.localPosition = Vector3.zero;

				iconEffect = effect;
			}
		}

		public void ReloadArrow()
		{
			// An orange arrow is drawn on the road to each neighbour with a larger Idx that is not
			// a decoy, whoever holds that neighbour.
			for (int i = 0; i < posLink.Count; ++i) {
				StrategyPosLink.Link link = posLink[i];

				StrategyShipPos shipPos = link.PosObj.GetComponent<StrategyShipPos>();
				StrategyShipRoad shipRoad = link.RoadObj.GetComponent<StrategyShipRoad>();

				if (shipPos.IsUse != ShipType.Decoy && shipPos.Idx > Idx) {
					Vector3 dir = (link.PosObj.transform.position - transform.position).normalized;
					shipRoad.ShowArrow(dir, new Color(1, 0.4745098f, 0));
				}
			}
		}

		public void ShowArrow(StrategyShipRoad _roadScript, GameObject _my, GameObject _enemy)
		{
			// The direction from _my to _enemy is compared with _my's forward to choose the
			// formation. FRONT gets a plain blue arrow, the two side formations get red text, and
			// the two back formations get green text. Any other formation draws nothing.
			Vector3 offenseDir = (_enemy.transform.position - _my.transform.position).normalized;
			var attackPosType = Fuc.AtkAngleToFormatType(offenseDir, _my.transform.forward);

			switch (attackPosType) {
				case BattleFormation.FRONT:
					_roadScript.ShowArrow(offenseDir, Color.blue);
					break;
				case BattleFormation.SIDE_45:
					_roadScript.ShowArrow(offenseDir, Localization.Get("ui_1502",true), Color.red, Color.red);
					break;
				case BattleFormation.SIDE_90:
					_roadScript.ShowArrow(offenseDir, Localization.Get("ui_1502", true), Color.red, Color.red);
					break;
				case BattleFormation.BACK:
					_roadScript.ShowArrow(offenseDir, Localization.Get("ui_1501", true), Color.green, Color.green);
					break;
				case BattleFormation.BACKSIDE_45:
					_roadScript.ShowArrow(offenseDir, Localization.Get("ui_1501", true), Color.green, Color.green);
					break;
			}
		}

		public void HideArrow()
		{
			for(int i = 0 ; i < posLink.Count; ++i){
				StrategyPosLink.Link link = posLink[i];
				StrategyShipRoad shipRoad = link.RoadObj.GetComponent<StrategyShipRoad>();
				shipRoad.HideArrow();
			}
		}

		public void ShowBuffInfo(GameObject _ship, GameObject _parent)
		{
			int idx = 0;
		}

		public void HideBuffInfo()
		{
		}

		public void RefreshBuffInfo()
		{
			// On a node that is not a battlefield and has buff objects, this removes the objects
			// keyed by neighbours whose link reports the same side as this node. DestroyImmediate
			// removes them within the same frame. Otherwise HideBuffInfo is called.
			if (!IsBattleField && buffObjList.Count > 0) {
				for (int i = 0; i < posLink.Count; ++i) {
					if (posLink[i].IsUse() == isUse) {
						if (buffObjList.ContainsKey(posLink[i].Idx)) {
							DestroyImmediate(buffObjList[posLink[i].Idx]);
							buffObjList.Remove(posLink[i].Idx);
						}
					}
				}
			}
			else {
				HideBuffInfo();
			}
		}

		public bool IsAttachEffect(ShipPosType _type)
		{
			return effectList.ContainsKey(_type);
		}

		public void AttachEffect(ShipPosType _type, GameObject _effect)
		{
			// If the type is already attached, the passed object is neither parented nor stored.
			if (!effectList.ContainsKey(_type)) {
				_effect.transform.parent = transform;
				_effect.transform.localRotation = Quaternion.identity;
				// The effect is placed at marker 0's local offset, whichever marker is currently
				// active.
				_effect.transform.localPosition = posObjList[0].transform.localPosition;

				effectList[_type] = _effect;
			}
		}

		public void DetachEffect(ShipPosType _type)
		{
			if (effectList.ContainsKey(_type)) {
				Destroy(effectList[_type]);
				effectList.Remove(_type);
			}
		}

		public void DetachEffectAll()
		{
			foreach (KeyValuePair<ShipPosType, GameObject> rs in effectList) {
				Destroy(rs.Value);
			}

			effectList.Clear();
		}

		/// <summary>
		/// This acts only when the player holds this node. Each neighbour that the player does not
		/// hold, that is not a decoy and that has a larger Idx is marked MoveAble, along with its
		/// road.
		/// </summary>
		public void ShowMoveable()
		{
			for (int i = 0; i < posLink.Count; ++i) {
				StrategyPosLink.Link link = posLink[i];

				StrategyShipPos shipPos = link.PosObj.GetComponent<StrategyShipPos>();
				if (shipPos.IsUse != isUse) {
					if (isUse == ShipType.My) {
						StrategyShipRoad shipRoad = link.RoadObj.GetComponent<StrategyShipRoad>();

						if (shipPos.IsUse != ShipType.Decoy && shipPos.Idx > Idx) {
							shipPos.ChangeType(ShipPosType.MoveAble);
							shipRoad.ChangeType(ShipPosType.MoveAble);
						}
					}
				}
			}
		}

		public void HideMoveable()
		{
			for (int i = 0; i < posLink.Count; ++i) {
				StrategyPosLink.Link link = posLink[i];
				StrategyShipPos shipPos = link.PosObj.GetComponent<StrategyShipPos>();

				// The node the player is on keeps CurMyPos, while every road is reset either way.
				if (shipPos.Type != ShipPosType.CurMyPos) {
					shipPos.ChangeType(ShipPosType.Normal);
				}

				StrategyShipRoad shipRoad = link.RoadObj.GetComponent<StrategyShipRoad>();
				shipRoad.ChangeType(ShipPosType.Normal);
			}
		}

		public bool ShowUseableSkill()
		{
			bool isSkip = false;

			// Every empty neighbour gets the usable effect. The return value tells whether any
			// empty neighbour was found.
			for (int i = 0; i < posLink.Count; ++i) {
				StrategyPosLink.Link link = posLink[i];

				StrategyShipPos shipPos = link.PosObj.GetComponent<StrategyShipPos>();
				if (shipPos.IsUse == ShipType.None) {
					shipPos.AttachEffect(ShipPosType.UseableEffect, Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/FX/prefab_NodeStarting"));
					isSkip = true;
				}
			}

			return isSkip;
		}

		public void HideUseableSkill()
		{
			for (int i = 0; i < posLink.Count; ++i) {
				StrategyPosLink.Link link = posLink[i];

				StrategyShipPos shipPos = link.PosObj.GetComponent<StrategyShipPos>();
				shipPos.DetachEffect(ShipPosType.UseableEffect);
			}
		}

		public bool IsDesignateAble()
		{
			if (type == ShipPosType.DesignationMy) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// All markers are hidden first, then one is shown based on the type. Normal removes the
		/// start icon, and DesignationMy shows it, which through ShowIcon also drops any other
		/// icon. CurMyPos and MoveAble share marker 2.
		/// </summary>
		public void ChangeType(ShipPosType _type)
		{
			type = _type;

			foreach (GameObject item in posObjList) {
				item.SetActive(false);
			}

			switch (type) {
				case ShipPosType.Normal:
					HideIcon(ShipPosIconType.Start);
					posObjList[0].SetActive(true);
					break;
				case ShipPosType.DesignationMy:
					ShowIcon(ShipPosIconType.Start);
					posObjList[1].SetActive(true);
					break;
				case ShipPosType.CurMyPos:
					posObjList[2].SetActive(true);
					break;
				case ShipPosType.MoveAble:
					posObjList[2].SetActive(true);
					break;
				default:
					posObjList[0].SetActive(true);
					break;
			}
		}

		public void OnInfoClick(GameObject _obj)
		{
			StrategyPosUIInfo info = _obj.GetComponent<StrategyPosUIInfo>();
			// Visibility is read before every node's panel is closed. Clicking an open panel
			// leaves it closed, and clicking a closed one opens it as the only open panel.
			bool isShow = info.IsShowInfo;

			foreach (KeyValuePair<int,GameObject> rs in posList) {
				rs.Value.GetComponent<StrategyShipPos>().HideInfoView();
			}

			info.SetVisibleInfo(!isShow);
		}

		private void HideInfoView()
		{
			if (iconList.ContainsKey(ShipPosIconType.Skill)) {
				iconList[ShipPosIconType.Skill].GetComponent<StrategyPosUIInfo>().SetVisibleInfo(false);
			}
		}

		/// <summary>
		/// Effects without a StrategyEffectParticle component are skipped.
		/// </summary>
		private void EffectStop(bool _isStop)
		{
			foreach (KeyValuePair<ShipPosType, GameObject> rs in effectList) {
				StrategyEffectParticle effect = rs.Value.GetComponent<StrategyEffectParticle>();

				if (effect != null) {
					if (_isStop) {
						effect.Stop();
					}
					else {
						effect.Resume();
					}
				}
			}

			if (iconList.ContainsKey(ShipPosIconType.Skill)) {
				if (_isStop) {
					iconList[ShipPosIconType.Skill].GetComponent<StrategyPosUIInfo>().Stop();
				}
				else {
					iconList[ShipPosIconType.Skill].GetComponent<StrategyPosUIInfo>().Resume();
				}
			}
		}
	}
}
