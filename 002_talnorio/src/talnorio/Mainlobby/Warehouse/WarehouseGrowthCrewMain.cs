/*
 * Runs the crew side of the warehouse growth screen by keeping an info panel and a list panel in
 * step around one target item and the active tab. Checking list items adds them to the info panel
 * as materials, and unchecking removes them. Reinforce and breakthrough read a comma-separated
 * selection, send one update query through Connector while the screen is blocked, and write the
 * returned finance, crews or ships, and item_storage JSON into databox.Core.data. They then
 * rebuild both panels around the same target, notify the parent WarehouseGrowth, and show a
 * result. Init must run before any other call, and a target must be set before reinforce or
 * breakthrough.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using UniRx;
using talnorio.Global.UI;

namespace talnorio.Mainlobby.Warehouse
{
	/// <summary>
	/// 倉庫メインコンポーネントCrewリストのイベント押下時
	/// </summary>
	public class WarehouseGrowthCrewMain : WarehouseGrowthMain
	{
		/// <summary>
		/// 初期化.
		/// </summary>
		public override void Init( WarehouseGrowth _ctrl )
		{
			ctrl		= _ctrl;
			// Every Init starts on the Reinforce tab, and both panels are initialised with that
			// tab.
			tabType	= GrowthTabType.Reinforce;

			infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().Init( this, tabType );
			listMain.GetComponent<WarehouseGrowthCrewListMain>().Init( this, tabType );
		}
		
		/// <summary>
		/// リストアイテムが選択されたときのフック
		/// </summary>
		public override void OnSelectItem( GameObject _item )
		{
			// A null item is ignored completely, including the coin display update at the end.
			if( _item != null ){
				WarehouseItemBase item = _item.GetComponent<WarehouseItemBase>();

				// チェック
				if( item.IsCheck ){
					// The effect plays only when the info panel accepts the item. Only the
					// Reinforce and Breakthrough tabs have an effect; any other tab plays none.
					if( infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().AddItem( _item ) )
					{
						switch( tabType )
						{
						case GrowthTabType.Reinforce:
							PlayEffectOnce( "ef_ui_reinforce_00" );
							break;
						case GrowthTabType.Breakthrough:
							PlayEffectOnce( "ef_ui_breakthrough_00" );
							break;
						}
					}

				} else {
					if( _item != null ){
						infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().RemoveItem( _item );
					}
				}

				// 消費G表示更新
				infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().UpdateCoin();
			}
		}

		/// <summary>
		/// タブアイテムが押されたときのフック
		/// </summary>
		public override void OnClickTabItem( GrowthTabType _type )
		{
			// The tab is stored first, because later reinforce and breakthrough reloads reuse it.
			tabType	= _type;
			listMain.GetComponent<WarehouseGrowthCrewListMain>().ChangeItem( tabType );
		}

		/// <summary>
		/// ターゲットアイテムが変更されたときを変更する
		/// </summary>
		public override void OnChangeItem( GameObject _item )
		{
			targetItem	= _item;

			infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().Refresh( targetItem );
			listMain.GetComponent<WarehouseGrowthCrewListMain>().Refresh( targetItem );
			// After the refresh, the unchanged tabType is sent to the list again so it shows the
			// current tab for the new target.
			listMain.GetComponent<WarehouseGrowthCrewListMain>().ChangeItem( tabType );
		}

		/// <summary>
		/// 選択アイテムが解除されたときを変更する
		/// </summary>
		public override void OnCancelItem( GameObject _item )
		{
			// Only the info panel is updated here; the list's check state is left as it is.
			infoMain.GetComponent<WarehouseGrowthCrewInfoMain>().RemoveItem( _item );
		}

		/// <summary>
		/// リロード
		/// </summary>
		public override void Reload( GrowthTabType _type, long _targetItemUid )
		{
			WarehouseGrowthCrewListMain listCtrl = listMain.GetComponent<WarehouseGrowthCrewListMain>();
			// The list is rebuilt before the lookup so that SetTargetItem searches the new items.
			// targetItem then holds the object from the rebuilt list.
			listCtrl.Reload();
			targetItem	= listCtrl.SetTargetItem( _targetItemUid );

			WarehouseGrowthCrewInfoMain infoCtrl = infoMain.GetComponent<WarehouseGrowthCrewInfoMain>();
			infoCtrl.ChangeItem( _type );
			infoCtrl.Refresh( targetItem );
			// This sets tabType to _type and passes it to the list, after the info panel has
			// already changed tab.
			OnClickTabItem( _type );
		}

		/// <summary>
		/// 既に作成されているリストアイテムを全て破棄する
		/// </summary>
		public override void ReleaseAllListItem()
		{
			listMain.GetComponent<WarehouseGrowthCrewListMain>().ReleaseAllListItem();
		}

		/// <summary>
		/// 強化する
		/// </summary>
		public override void OnReinforce( string selectedIds )
		{
			// targetItem must already be set by OnChangeItem or Reload, and it must carry a
			// WarehouseCharItem.
			WarehouseCharItem targetItemData = targetItem.GetComponent<WarehouseCharItem>();

			// 素材クルー・素材アイテムを取得
			string[] ids = selectedIds.Split(new string[] { "," }, StringSplitOptions.None);
			// A selection with only the target, such as "12", has no materials and returns before
			// any effect or screen block.
			if( ids.Count() < 2 ) 
            {
				return;
			}

			PlayEffectOnce( "ef_ui_touch_reinforce_00" );
			// The block is keyed by name and released under the same key in the response callback
			// and in both catch blocks.
			BlockScreen.Block( "WarehouseGrowth.OnReinforce" , 60f );

			long target_crew_uid	= Convert.ToInt64(ids[0]);
			// Each entry is split at ':' and the part after it is parsed. A part that is not a
			// number throws inside the try, which releases the block.
			long[] source_crew_uids	= ids.Where( _x => _x.Contains("s:") ).Select(_x => Convert.ToInt64(_x.Split(new char[]{':'})[1])).ToArray();
			long[] source_item_ids	= ids.Where( _x => _x.Contains("i:") ).Select(_x => Convert.ToInt64(_x.Split(new char[]{':'})[1])).ToArray();

			// Listでグループ化
			var items = source_item_ids
			             .GroupBy(oid => oid )
			             .Select(group => 
			                     new {
			                         idx   = group.Key,             // グループキー
			                         count = source_item_ids.Count( id => id == group.Key ) // 個数は、一致する配列存在数
			                     })
			                     .ToList();

			// These values are read before the request, because the callback's Reload replaces
			// targetItem. shipOldLevel supplies the "before" number shown in the popup.
			long shipUid		= targetItemData.Uid;
			int  oldLevel       = targetItemData.JData.Value<int>( "crew_idx" );
			int  oldExp         = targetItemData.JData.Value<int>( "reinforcement_exp" );
			int  shipOldLevel	= targetItemData.JData.Value<int>( "reinforcement_count" );

			try
			{
				if( arpeggio.net.Connector.instance != null )
				{
					JObject json = new JObject();
					json["target_crew_uid"] = target_crew_uid;

					JArray crews	= new JArray( source_crew_uids );
					json["source_crew_uids"] = crews;
					
					// The ids are grouped into idx/count pairs. For example, items [7,7,9] become
					// {idx 7, count 2} and {idx 9, count 1}.
					JArray items2 = new JArray();
					foreach (var i in items) 
					{
						JObject item = new JObject();
						item.Add("idx", i.idx );
						item.Add("count", i.count );
						items2.Add(item);
					}
					json["source_items"] = items2;

					JArray index = new JArray();

					// The request is placed next to finance, crews and item_storage entries with
					// cmd 2, so the response carries the fresh copies of those that the callback
					// stores.
					string obj = json.ToString();

					// ゲーム進行アップデート
					arpeggio.net.Connector.instance.queryGameData(
						"{ \"crew_reinforcement\":" + obj + ", \"finance\": { \"cmd\": 2 }, \"crews\": { \"cmd\": 2 }, \"item_storage\": { \"cmd\": 2 }}"
						,arpeggio.net.Connector.QueryCmd.Update
					)
					.Subscribe( 
						(arpeggio.net.protocol.ReturnedData _x ) => {
							// 表示情報更新
							databox.Core.data["finance"].Value = _x.resJson["finance"].ToString();
							// These stored values are what the rebuilt list and info panel read
							// during the Reload that follows.
							databox.Core.data["crews"].Value = _x.resJson["crews"].ToString();
							databox.Core.data["item_storage"].Value = _x.resJson["item_storage"].ToString();

							// Reloading with shipUid selects the same target in the rebuilt list,
							// and the parent is notified after that.
							Reload( tabType, shipUid );
							ctrl.OnGrowthResultEnd( shipUid, InfoListTabType.Crew );

							// 新レベルを取得
							JObject ShipLevel = JObject.Parse( _x.resJson["crew_reinforcement"].ToString() );

							PopupOk popup = PopupBase<PopupOk>.Instance;

							// great_success equal to 1 chooses the other message. Both messages
							// show old and new reinforcement_count, for example "3->4".
							if( ShipLevel.Value<int>("great_success") == 1 ){
								popup.TITLE	= Localization.Get( "ui_1024", true );
								popup.TEXT	= Localization.Get( "ui_754", true ) + "\n" + shipOldLevel + "->" + ShipLevel.Value<string>("reinforcement_count");
							} else {
								popup.TITLE	= Localization.Get( "ui_1024", true );
								popup.TEXT	= Localization.Get( "ui_753", true ) + "\n" + shipOldLevel + "->" + ShipLevel.Value<string>("reinforcement_count");
							}

							popup.OnOk	= () => {};
							popup.Open();

							// The block is released only after the popup opens, so it covers the
							// whole update.
							BlockScreen.UnBlock( "WarehouseGrowth.OnReinforce" );
			
						}
					);
				}
			} 
			catch( NullReferenceException )
			{
				// Both handlers only release the block. They catch failures raised while parsing
				// the selection or building and sending the request.
				BlockScreen.UnBlock( "WarehouseGrowth.OnReinforce" );
			} 
			catch( Exception )
			{
				BlockScreen.UnBlock( "WarehouseGrowth.OnReinforce" );
			}
		}
		
		/// <summary>
		/// 強化自動チェック選択
		/// </summary>
		public override void OnReinforceAuto( int _cnt )
		{
			// Auto-select is handled the same way on both tabs, by delegating to the list.
			listMain.GetComponent<WarehouseGrowthCrewListMain>().AutoSelected( _cnt );
		}
		
		/// <summary>
		/// 強化解除
		/// </summary>
		public override void OnReinforceCancel()
		{}

		
		/// <summary>
		/// 限界突破
		/// </summary>
		public override void OnBreakthrough( string selectedIds )
		{
			WarehouseCharItem targetItemData = targetItem.GetComponent<WarehouseCharItem>();

			// Targets with breakthrough 0 to 4 go ahead; 5 or more get the popup in the else
			// branch instead of a request.
			if( targetItemData.JData.Value<int>("breakthrough") < 5 )
			{
				try
				{
					// 素材クルー・素材アイテムを取得
					string[] ids = selectedIds.Split(new string[] { "," }, StringSplitOptions.None);
					// This return runs before the block is taken, so nothing needs releasing.
					if( ids.Count() < 2 ) 
					{
						return;
					}
					PlayEffectOnce( "ef_ui_touch_reinforce_00" );
					BlockScreen.Block( "WarehouseGrowth.OnBreakthrough" , 60f );

					long target_crew_uid	= Convert.ToInt64(ids[0]);
					// Skip(1) keeps the target entry out of the source list, while items are still
					// taken from every entry.
					long[] source_crew_uids	= ids.Skip(1).Where( _x => _x.Contains("s:") ).Select(_x => Convert.ToInt64(_x.Split(new char[]{':'})[1])).ToArray();
					long[] source_item_ids	= ids.Where( _x => _x.Contains("i:") ).Select(_x => Convert.ToInt64(_x.Split(new char[]{':'})[1])).ToArray();

					// Listでグループ化
					var items = source_item_ids
					             .GroupBy(oid => oid )
					             .Select(group => 
					                     new {
					                         idx   = group.Key,             // グループキー
					                         count = source_item_ids.Count( id => id == group.Key ) // 個数は、一致する配列存在数
					                     })
					                     .ToList();

					long shipUid			= targetItemData.Uid;
					int shipIdx				= targetItemData.JData.Value<int>( "ship_idx" );
					int oldBreakThrough		= targetItemData.JData.Value<int>( "breakthrough" );
					// crew_list must be a JSON array; otherwise the cast gives null, Count throws,
					// and the catch releases the block taken above.
					int shipCrewCnt			= (targetItemData.JData["crew_list"] as JArray).Count;
					int shipLevel			= targetItemData.JData.Value<int>( "level" );
                    
                    if( arpeggio.net.Connector.instance != null )
					{
						// The body is nested under "breakthrough" and sent as
						// "character_development", together with finance, ships and item_storage
						// entries with cmd 2.
						JObject json = new JObject();
						JObject data = new JObject();
						json["breakthrough"] = data;
						data["target_ship_uid"] = target_crew_uid;

						JArray ships	= new JArray( source_crew_uids );
						data["source_ship_uids"] = ships;
						
						JArray items2 = new JArray();
						foreach (var i in items) 
						{
							JObject item = new JObject();
							item.Add("idx", i.idx );
							item.Add("count", i.count );
							items2.Add(item);
						}
						data["hyuga_items"] = items2;

						string obj = json.ToString();

						// ゲーム進行アップデート
						arpeggio.net.Connector.instance.queryGameData(
							"{ \"character_development\":" + obj + ", \"finance\": { \"cmd\": 2 },  \"ships\": { \"cmd\": 2 }, \"item_storage\": { \"cmd\": 2 }}"
							,arpeggio.net.Connector.QueryCmd.Update
						)
						.Subscribe( 
							(arpeggio.net.protocol.ReturnedData _x ) => {
							// Unlike reinforce, the block is released before the stored data and
							// panels are updated.
							BlockScreen.UnBlock( "WarehouseGrowth.OnBreakthrough" );

								// 表示情報更新
								databox.Core.data["finance"].Value = _x.resJson["finance"].ToString();
								// The ships table is written here instead of crews, to match the
								// query.
								databox.Core.data["ships"].Value = _x.resJson["ships"].ToString();
								databox.Core.data["item_storage"].Value = _x.resJson["item_storage"].ToString();

								Reload( tabType, shipUid );
								ctrl.OnGrowthResultEnd( shipUid, InfoListTabType.Crew );


								// 新ブレイクスルーを取得
								JObject breaktThrogh = JObject.Parse( _x.resJson["character_development"].ToString() );
								int newBreakThrough = breaktThrogh.Value<int>( "breakthrough" );
								// The result screen opens only for a real rise, such as 2->3. An
								// unchanged or lower value plays the breakthrough effect instead.
								if( 1 <= newBreakThrough && oldBreakThrough < newBreakThrough )
								{

									// リザルト画面を開く
									MessageBroker.Default.Publish<ControllerBreakThroughResult.MsgOpen>( new ControllerBreakThroughResult.MsgOpen{
										  uid				= breaktThrogh["ship_uid"].Value<long>()
										, ship_idx			= shipIdx
										, oldBreakThrough	= oldBreakThrough
										, newBreakThrough	= newBreakThrough
										, crewCnt			= shipCrewCnt
										, level				= shipLevel
										, onCloseEvent		= () => {}
									});
								}
								else
								{
									// SE 再生
									PlayEffectOnce( "ef_ui_breakthrough_00" );
								}
				
							}
						);
					}
				} 
				catch( NullReferenceException )
				{
					BlockScreen.UnBlock( "WarehouseGrowth.OnBreakthrough" );
				} 
				catch( Exception )
				{
					BlockScreen.UnBlock( "WarehouseGrowth.OnBreakthrough" );
				}
			} 
			else 
			{
                int shipIdx = targetItemData.JData.Value<int>( "ship_idx" );
				DataTable res = Singleton<SqliteDBMgr>.Instance.Execute( "SELECT MAX(breakthrough_count) AS breakthrough_count FROM ship_breakthrough_augment WHERE ship_idx = " + shipIdx );
				string breakthroughCount = res[0]["breakthrough_count"].ToString();

				// At the limit, no request is sent and no block or effect is used; only this popup
				// appears.
				PopupOk popup	= PopupBase<PopupOk>.Instance;
				popup.TITLE		= Localization.Get( "ui_712", true );
				popup.TEXT		= Localization.Get( "ui_710", true );
				popup.OnOk		= () => {};
				popup.Open();
			}
		}
		
		/// <summary>
		/// 強化自動チェック選択
		/// </summary>
		public override void OnBreakthroughAuto( int _cnt )
		{
			// This forwards the count to the same list auto-select used for reinforce.
			listMain.GetComponent<WarehouseGrowthCrewListMain>().AutoSelected( _cnt );
		}
	}
}
