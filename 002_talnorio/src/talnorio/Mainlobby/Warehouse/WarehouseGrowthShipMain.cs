/*
 * Drives the ship panel of the growth screen by coordinating a WarehouseGrowthShipInfoMain (the
 * target and the chosen materials) with a WarehouseGrowthShipListMain (the candidate list).
 * Checking list items adds or removes materials in the info panel. Reinforce and breakthrough
 * requests go to the server through Connector. The callback writes the returned finance, ships and
 * item_storage into the databox, rebuilds the ship data and reloads both panels around the same
 * ship uid. If the level or breakthrough went up, it then publishes a result dialog message.
 */
namespace talnorio.Mainlobby.Warehouse
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using arpeggio.net;
	using arpeggio.net.protocol;
	using UniRx;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	public class WarehouseGrowthShipMain : talnorio.Mainlobby.Warehouse.WarehouseGrowthMain
	{

		public WarehouseGrowthShipMain()
		{
		}

		public override void Init(talnorio.Mainlobby.Warehouse.WarehouseGrowth _ctrl)
		{
			this.ctrl = _ctrl;
			// Reinforce is the starting tab, and both child panels get the same value.
			this.tabType = GrowthTabType.Reinforce;
			infoMain.GetComponent<WarehouseGrowthShipInfoMain>().Init(this, this.tabType);
			listMain.GetComponent<WarehouseGrowthShipListMain>().Init(this, this.tabType);
		}

		public override void OnSelectItem(GameObject _item)
		{
			if (_item != null) {
				WarehouseItemBase itembase = _item.GetComponent<WarehouseItemBase>();
				// A checked item is offered to the info panel. If AddItem refuses it, the item is
				// unchecked again so the list and the info panel stay in step. An unchecked item
				// is removed. The coin display is updated in both cases.
				if (itembase.IsCheck) {
					if (infoMain.GetComponent<WarehouseGrowthShipInfoMain>().AddItem(_item)) {
						switch (tabType) {
							case GrowthTabType.Reinforce:
								PlayEffectOnce("ef_ui_reinforce_00");
								break;
							case GrowthTabType.Breakthrough:
								PlayEffectOnce("ef_ui_breakthrough_00");
								break;
						}
					} else {
						itembase.SetCheck(false);
					}
				} else {
					infoMain.GetComponent<WarehouseGrowthShipInfoMain>().RemoveItem(_item);
				}
				infoMain.GetComponent<WarehouseGrowthShipInfoMain>().UpdateCoin();
			}
		}

		public override void OnClickTabItem(GrowthTabType _type)
		{
			tabType = _type;
			// Only the list is rebuilt here. Reload also calls ChangeItem on the info panel before
			// it calls this method.
			listMain.GetComponent<WarehouseGrowthShipListMain>().ChangeItem(tabType);
		}

		public override void OnChangeItem(GameObject _item)
		{
			targetItem = _item;
			infoMain.GetComponent<WarehouseGrowthShipInfoMain>().Refresh(targetItem);
			listMain.GetComponent<WarehouseGrowthShipListMain>().Refresh(targetItem);
			// The target is stored and both panels are refreshed with it before the list is
			// rebuilt for the current tab.
			listMain.GetComponent<WarehouseGrowthShipListMain>().ChangeItem(tabType);
		}

		public override void OnCancelItem(GameObject _item)
		{
			infoMain.GetComponent<WarehouseGrowthShipInfoMain>().RemoveItem(_item);
		}

		public override void Reload(GrowthTabType _type, long _targetItemUid)
		{
			var listItem = listMain.GetComponent<WarehouseGrowthShipListMain>();
			// The list has to be reloaded before SetTargetItem, so that the uid is looked up among
			// the fresh items. targetItem is replaced by what that call returns.
			listItem.Reload();
			targetItem = listItem.SetTargetItem(_targetItemUid);
			var infoItem = infoMain.GetComponent<WarehouseGrowthShipInfoMain>();
			infoItem.ChangeItem(_type);
			infoItem.Refresh(targetItem);
			OnClickTabItem(_type);
		}

		public override void ReleaseAllListItem()
		{
			listMain.GetComponent<WarehouseGrowthShipListMain>().ReleaseAllListItem();
		}

		public override void OnReinforce(string selectedIds)
		{
			WarehouseCharItem wItem = targetItem.GetComponent<WarehouseCharItem>();
			// A ship already at max_level gets a popup and no request is sent.
			if (wItem.JData.Value<int>("level") >= wItem.JData.Value<int>("max_level")) {
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_713");
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_711");
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
				{
				};
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
				return;
			}

			// selectedIds holds comma-separated entries: first the target ship uid, then "s:<uid>"
			// for each source ship and "i:<id>" for each fragment item. A target with no material
			// gives fewer than two entries, and the method returns before anything is blocked.
			string[] param = selectedIds.Split(',');
			if (param.Count() < 2) {
				return;
			}

			PlayEffectOnce("ef_ui_touch_reinforce_00");
			// The block is lifted in the success callback or when this throws; on a server error
			// the page changes instead, and the 60 second timeout is the fallback.
			BlockScreen.Block("WarehouseGrowth.OnReinforce", 60.0f);
			long target_ship_uid = Convert.ToInt64(param[0]);
			long[] source_ship_uids = param.Where(x => x.Contains("s:")).Select(x => Convert.ToInt64(x.Split(':')[1])).ToArray();
			long[] source_item_ids = param.Where(x => x.Contains("i:")).Select(x => Convert.ToInt64(x.Split(':')[1])).ToArray();
			// Repeated item ids are merged into pairs of id and count. For example,
			// "10,i:7,i:7,s:3" gives target 10, source ships [3] and items [(7, 2)].
			List<(long idx, int count)> items = source_item_ids.GroupBy(oid => oid).Select(group => new ValueTuple<long, int>(group.Key, source_item_ids.Count(id => id == group.Key))).ToList();

			// These values are read before the request because the callback overwrites the ship
			// data, and the result dialog compares old against new.
			long shipUid = wItem.Uid;
			int shipIdx = wItem.JData.Value<int>("ship_idx");
			int shipOldExp = wItem.JData.Value<int>("exp");
			int shipOldLevel = wItem.JData.Value<int>("level");
			int shipBreakthroughCount = wItem.JData.Value<int>("breakthrough_count");

			try {
				if(Connector.instance != null) {
					JObject json = new JObject();
					JObject qs   = new JObject();
					json["enhance"] = qs;
					qs["target_ship_uid"] = (long)target_ship_uid;
					JArray jsonShips = new JArray(source_ship_uids);
					qs["source_ship_uids"] = (JArray)jsonShips;
					JArray jsonItems = new JArray();
					foreach(var item in items) {
						JObject jo = new JObject();
						jo.Add("idx",item.idx);
						jo.Add("count",item.count);
						jsonItems.Add(jo);
					}
					qs["ship_fragment_items"] = (JArray)jsonItems;

					string str = json.ToString();
					// Besides the enhance command, the query asks for the finance, ships and
					// item_storage sections. The callback reads all three from resJson.
					Connector.instance.queryGameData("{ \"character_development\":" + str + ", \"finance\": { \"cmd\": 2 }, \"ships\": { \"cmd\": 2 }, \"item_storage\": { \"cmd\": 2 }}", Connector.QueryCmd.Update).Subscribe(_x =>
																																  {
						// Ability and required nano are read before the databox is overwritten, so
						// they still show the state before the upgrade.
						var oldAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(shipUid);
						var oldRequireNono = SQLMainLobbyQuery.GetRequireNano(shipIdx,shipUid);
						talnorio.databox.Core.data["finance"].Value = _x.resJson["finance"].ToString();
						talnorio.databox.Core.data["ships"].Value = _x.resJson["ships"].ToString();
						talnorio.databox.Core.data["item_storage"].Value = _x.resJson["item_storage"].ToString();

						// The ships are rebuilt from the new data, and then Reload is called with
						// the same uid so that targetItem points at the refreshed list item.
						scene_mainlobby.Instance.InitShip_AfterData(talnorio.databox.Core.data["ships"].Value,true);
						Reload(tabType,shipUid);
						ctrl.OnGrowthResultEnd(shipUid,InfoListTabType.Ship);

						JObject data = JObject.Parse(_x.resJson["character_development"].ToString());
						// The result dialog opens only when the level went up. It shows SUCCESS
						// when great_success is 1 and NORMAL otherwise, and the panel effect waits
						// one frame.
						if(shipOldLevel < data.Value<int>("level")) {
							Observable.NextFrame().Subscribe(_ => {
								PlayEffectOnce("ef_ui_panel_reinforce_00");
							});
							MessageBroker.Default.Publish(new ControllerGrowthResult.MsgOpen{
								uid = data["ship_uid"].Value<long>(),
								ship_idx         = shipIdx,
								oldExp           = shipOldExp,
								newExp           = data.Value<int>("exp"),
								oldLevel         = shipOldLevel,
								newLevel         = data.Value<int>("level"),
								breakthrough_count = shipBreakthroughCount,
								Mode             = data.Value<int>("great_success") == 1  ? ControllerGrowthResult.MODE.SUCCESS : ControllerGrowthResult.MODE.NORMAL,
								oldRequireNono   = oldRequireNono,
								oldShipability   = oldAbility,
								onCloseEvent     = () => {
								}
							});
						}
						// shipIdx is an int, so the query gets a number in quotes.
						string q = "select enhancement_success from voice_info where idx = '" +  shipIdx + "'";
						MessageBroker.Default.Publish(new VoiceSoundManager.MsgVoiceSoundBySql
													  {
							query = q,
							randomResult = false,
						});
						// On success the block is lifted only after all of the steps above.
						BlockScreen.UnBlock("WarehouseGrowth.OnReinforce");
					}, (System.Exception _ex) => {
						MsgMainLobbyChangePage msg = new MsgMainLobbyChangePage();
						msg.ChangeToPage = PageName.Main;
						MessageBroker.Default.Publish(msg);
					});
				}
			} catch(NullReferenceException) {
				BlockScreen.UnBlock("WarehouseGrowth.OnReinforce");
			} catch(Exception) {
				BlockScreen.UnBlock("WarehouseGrowth.OnReinforce");
			}
		}

		public override void OnReinforceAuto(int _cnt)
		{
			listMain.GetComponent<WarehouseGrowthShipListMain>().AutoSelected(_cnt);
		}

		public override void OnReinforceCancel()
		{

		}

		public override void OnBreakthrough(string selectedIds)
		{
			WarehouseCharItem wItem = targetItem.GetComponent<WarehouseCharItem>();
			// A breakthrough value of 5 or more gets a popup and no request is sent.
			if(wItem.JData.Value<int>("breakthrough") >= 5 ) {
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TITLE = Localization.Get("ui_712");
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.TEXT = Localization.Get("ui_710");
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.OnOk = () =>
				{
				};
				talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupOk>.Instance.Open();
				return;
			}

			try {
				string[] param = selectedIds.Split(',');
				// This return comes before Block, so nothing needs to be unblocked.
				if(param.Count() < 2) {
					return;
				}

				PlayEffectOnce("ef_ui_touch_reinforce_00");
				BlockScreen.Block("WarehouseGrowth.OnBreakthrough", 60.0f);
				long target_ship_uid = Convert.ToInt64(param[0]);
				// Skip(1) leaves the target entry out of the source ship search.
				long[] source_ship_uids = param.Skip(1).Where(x => x.Contains("s:")).Select(x => Convert.ToInt64(x.Split(':')[1])).ToArray();
				long[] source_item_ids = param.Where(x => x.Contains("i:")).Select(x => Convert.ToInt64(x.Split(':')[1])).ToArray();
				List<(long idx, int count)> items = source_item_ids.GroupBy(oid => oid).Select(group => new ValueTuple<long, int>(group.Key, source_item_ids.Count(id => id == group.Key))).ToList();

				long shipUid = wItem.Uid;
				int shipIdx = wItem.JData.Value<int>("ship_idx");
				int oldBreakThrough = wItem.JData.Value<int>("breakthrough");
				// The crew count and level go into the breakthrough result dialog. Any exception
				// thrown after Block is caught below, and the screen is unblocked.
				int shipCrewCnt = (wItem.JData["crew_list"] as JArray).Count;
				int shipLevel = wItem.JData.Value<int>("level");

				if(Connector.instance != null) {
					JObject json = new JObject();
					JObject qs   = new JObject();
					json["breakthrough"] = qs;
					qs["target_ship_uid"] = (long)target_ship_uid;
					JArray jsonShips = new JArray(source_ship_uids);
					qs["source_ship_uids"] = (JArray)jsonShips;
					JArray jsonItems = new JArray();
					foreach(var item in items){
						JObject jo = new JObject();
						jo.Add("idx",item.idx);
						jo.Add("count",item.count);
						jsonItems.Add(jo);
					}
					// The grouped items are sent as hyuga_items, where reinforce uses
					// ship_fragment_items.
					qs["hyuga_items"] = (JArray)jsonItems;

					string str = json.ToString();
					Connector.instance.queryGameData("{ \"character_development\":" + str + ", \"finance\": { \"cmd\": 2 },  \"ships\": { \"cmd\": 2 }, \"item_storage\": { \"cmd\": 2 }}", Connector.QueryCmd.Update).Subscribe(_x =>
																																  {
						// Here the block is lifted before the response is applied, not at the end
						// as in OnReinforce.
						BlockScreen.UnBlock("WarehouseGrowth.OnBreakthrough");


						// As in OnReinforce, these are read before the databox is replaced, so
						// they describe the ship before the breakthrough.
						var oldAbility = scene_mainlobby.Instance.lobbyAblityManager.GetShipTotalAbility(shipUid);
						var oldRequireNono = SQLMainLobbyQuery.GetRequireNano(shipIdx,shipUid);
						talnorio.databox.Core.data["finance"].Value = _x.resJson["finance"].ToString();
						talnorio.databox.Core.data["ships"].Value = _x.resJson["ships"].ToString();
						talnorio.databox.Core.data["item_storage"].Value = _x.resJson["item_storage"].ToString();

						scene_mainlobby.Instance.InitShip_AfterData(talnorio.databox.Core.data["ships"].Value,true);
						Reload(tabType,shipUid);
						ctrl.OnGrowthResultEnd(shipUid,InfoListTabType.Ship);

						JObject data = JObject.Parse(_x.resJson["character_development"].ToString());
						int newBreakThrough = data.Value<int>("breakthrough");
						// The dialog opens only when breakthrough went up and is now at least 1.
						// Otherwise only the basic breakthrough effect plays.
						if(newBreakThrough >= 1 && oldBreakThrough < newBreakThrough) {

							// Wait 1frame
							Observable.NextFrame().Subscribe(_ =>
															 {
								PlayEffectOnce("ef_ui_panel_breakthrough_00");
							});
							MessageBroker.Default.Publish(new ControllerBreakThroughResult.MsgOpen{
								uid              = data["ship_uid"].Value<long>(),
								ship_idx         = shipIdx,
								oldBreakThrough  = oldBreakThrough,
								newBreakThrough  = newBreakThrough,
								crewCnt          = shipCrewCnt,
								level            = shipLevel,
								oldRequireNono   = oldRequireNono,
								oldShipability   = oldAbility,
								onCloseEvent     = () => {
								}
							});
						} else {
							PlayEffectOnce("ef_ui_breakthrough_00");
						}
					}, (System.Exception _ex) => {
						MsgMainLobbyChangePage msg = new MsgMainLobbyChangePage();
						msg.ChangeToPage = PageName.Main;
						MessageBroker.Default.Publish(msg);
					});
				}
			}catch(NullReferenceException) {
				BlockScreen.UnBlock("WarehouseGrowth.OnBreakthrough");
			} catch(Exception) {
				BlockScreen.UnBlock("WarehouseGrowth.OnBreakthrough");
			}
		}

		public override void OnBreakthroughAuto(int _cnt)
		{
			// Auto selection is handed to the list panel, just as in OnReinforceAuto.
			listMain.GetComponent<WarehouseGrowthShipListMain>().AutoSelected(_cnt);
		}
	}
}
