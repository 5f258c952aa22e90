/*
 * Drives the warehouse info screen. As list items are picked, it switches the lower-left ship and
 * crew cards, the detail panel, the item list and the 2D/3D model view, and it carries a pending
 * formation slot through to a formation change. Init must run first: it stores the controller,
 * wires the back buttons and initialises the child panels with this object. A slot is recorded
 * with SetFormation, ChangeMode opens the list for it, OnSelectItem keeps the picked item in
 * lastItem, and OnItemDepoly checks that item and asks the lobby formation manager for the change.
 * After lobby or ship server data changes, OnChangeDataLoadEnd either leaves the crew change or
 * refreshes the formation page and returns to the previous page.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.UI;
using talnorio.Mainlobby;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace talnorio.Mainlobby.Warehouse
{
	public class WarehouseInfo : MonoBehaviour
	{
		/// <summary>
		/// Only one back button is meant to be visible at a time: backBtn in the normal view,
		/// shipBackBtn in the ship model view and crewBackBtn during a crew change.
		/// </summary>
		[SerializeField]
		GameObject backBtn = null;
		[SerializeField]
		GameObject shipBackBtn = null;
		[SerializeField]
		GameObject crewBackBtn = null;

		//左下カード
		[SerializeField]
		GameObject model2d;
		[SerializeField]
		GameObject mmodelSimpleInfo;
		[SerializeField]
		GameObject crewSimpleInfo;
		//Detail情報
		[SerializeField]
		GameObject detailInfoMain;

		[SerializeField]
		GameObject infoListMain;

		[SerializeField]
		Manage3DCam camera3d;
		[SerializeField]
		WarehouseRTP rtp;


		/// <summary>
		/// Owning controller set by Init; page changes and reinforce actions go through it, so Init
		/// must run before those calls.
		/// </summary>
		WarehouseMain ctrl;
		ModelType showModelType;
		InfoListTabType tabType;
		/// <summary>
		/// Last non-null item picked in the list. OnSelectItem(null) leaves it unchanged, and
		/// OnShowShip and OnChangeCrew read it without a null check.
		/// </summary>
		GameObject lastItem;
		ListMainModeType lastSelectmode;
		long lastSelectUid;
		/// <summary>
		/// Set once a formation change has been requested; OnChangeDataLoadEnd acts on it after the
		/// next lobby or ship data update and then clears it.
		/// </summary>
		bool isDepoly;

		/// <summary>
		/// Uid of the item that started a crew change in OnChangeCrew; non-zero means the
		/// crew-change view is open, zero means it is not.
		/// </summary>
		long dirCharUid;

		/// <summary>
		/// curFormat is the slot being edited; oldFormat keeps one earlier slot so OnBackChangeCrew
		/// can restore it after a nested crew change.
		/// </summary>
		SetformationItemInfo oldFormat = new SetformationItemInfo();
		SetformationItemInfo curFormat = new SetformationItemInfo();

		/// <summary>
		/// Target of a formation change: fleet, position in it, current crew and ship uids, and
		/// slot type; a type of None marks it as unset.
		/// </summary>
		private class SetformationItemInfo
		{
			public int fleet;
			public int shiporder;
			public long crewuid;
			public long shipuid;
			public EFormationType type = EFormationType.None;

			public SetformationItemInfo()
			{ }

			public void Reset()
			{
				this.fleet = 0;
				this.shiporder = 0;
				this.shipuid = 0L;
				this.crewuid = 0L;
				this.type = EFormationType.None;
			}
		}

		public void Init(WarehouseMain _ctrl)
		{
			ctrl = _ctrl;

			showModelType = ModelType.Char3D;

			// Every lobby or ship data update reruns OnChangeDataLoadEnd; AddTo ties this
			// subscription to the GameObject's lifetime.
			MessageBroker.Default.Receive<MsgServerDataChange>()
				.Where(key => key.key == EServerDataKey.main_lobby || key.key == EServerDataKey.ships)
				.Subscribe(_x => {
					this.OnChangeDataLoadEnd();
				}
				).AddTo(this);
			// ThrottleFirst drops further clicks for one second after each accepted one. Leaving
			// the ship view restores the list, detail panel and ship card and shows the character
			// again in the last model type.
			shipBackBtn.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(1.0d)).Subscribe(_ =>
			{
				//MentalModel
				backBtn.SetActive(true);
				shipBackBtn.SetActive(false);
				crewBackBtn.SetActive(false);

				mmodelSimpleInfo.SetActive(true);
				crewSimpleInfo.SetActive(false);
				detailInfoMain.SetActive(true);
				infoListMain.SetActive(true);

				this.ShowChar(showModelType);
				camera3d.ChangeCamera("char");
			});
			// Clicks are ignored while backBtn's UIButton component is disabled.
			crewBackBtn.OnClickAsObservable().Where(_ => backBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(1.0d)).Subscribe(_ =>
			{
				this.OnBackChangeCrew();
			});


			//左下簡易情報
			mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().Init(this);
			crewSimpleInfo.GetComponent<WarehouseCrewSimpleInfo>().Init(this);

			//Detail情報
			detailInfoMain.GetComponent<WarehouseDetailInfoMain>().Init(this, DetailTabType.Ship);

			//リスト
			infoListMain.GetComponent<WarehouseInfoListMain>().Init(this, InfoListTabType.Ship);
		}

		public void ReleaseFormation()
		{
			curFormat.Reset();
			oldFormat.Reset();
		}
		/// <summary>
		/// Only one level of history is kept. Example: with curFormat on fleet 1 slot 2, a call for
		/// fleet 3 slot 0 first copies fleet 1 slot 2 into oldFormat. If curFormat is still None,
		/// oldFormat keeps whatever it already had.
		/// </summary>
		public void SetFormation(int _fleet, int _shiporder, long _crewuid, long _shipuid, EFormationType _formationType)
		{
			if(curFormat.type != EFormationType.None)
			{
				oldFormat.fleet = curFormat.fleet;
				oldFormat.shiporder = curFormat.shiporder;
				oldFormat.shipuid = curFormat.shipuid;
				oldFormat.type = curFormat.type;
				oldFormat.crewuid = curFormat.crewuid;
			}
			curFormat.fleet = _fleet;
			curFormat.shiporder = _shiporder;
			curFormat.shipuid = _shipuid;
			curFormat.type = _formationType;
			curFormat.crewuid = _crewuid;
			// A Mental slot shows the ship card with the slot position marked; any other type
			// shows the crew card and clears the mark.
			if(_formationType == EFormationType.Mental)
			{
				mmodelSimpleInfo.SetActive(true);
				crewSimpleInfo.SetActive(false);
				mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().ShowLocation(_shiporder);
			}
			else
			{
				crewSimpleInfo.SetActive(true);
				mmodelSimpleInfo.SetActive(false);
				mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().HideLocation();
			}
		}

		/// <summary>
		/// Card visibility follows the last tab; with the tab set to None, both cards keep their
		/// current state.
		/// </summary>
		public void Show()
		{
			this.rtp.ShowItem();
			model2d.SetActive(true);
			gameObject.SetActive(true);
			switch (tabType)
			{
				case InfoListTabType.Ship:
					mmodelSimpleInfo.SetActive(true);
					crewSimpleInfo.SetActive(false);
					break;
				case InfoListTabType.Crew:
					mmodelSimpleInfo.SetActive(false);
					crewSimpleInfo.SetActive(true);
					break;
				default: break;
			}
		}
		public void Hide()
		{
			this.rtp.HideItem();
			model2d.SetActive(false);
			mmodelSimpleInfo.SetActive(false);
			crewSimpleInfo.SetActive(false);
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Does the same as Hide but leaves this GameObject active.
		/// </summary>
		public void HideLeftInfo()
		{
			this.rtp.HideItem();
			model2d.SetActive(false);
			mmodelSimpleInfo.SetActive(false);
			crewSimpleInfo.SetActive(false);
		}

		/// <summary>
		/// The tab is stored after the list is built. The cards are refreshed with lastItem as it
		/// stands, which may still be an item picked under the other tab.
		/// </summary>
		public void CreateItems(InfoListTabType _type)
		{
			infoListMain.GetComponent<WarehouseInfoListMain>().CreateItems(_type);
			tabType = _type;
			switch (tabType)
			{
				case InfoListTabType.Ship:
					mmodelSimpleInfo.SetActive(true);
					crewSimpleInfo.SetActive(false);
					mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().Refresh(lastItem);
					detailInfoMain.GetComponent<WarehouseDetailInfoMain>().Refresh(lastItem);
					break;
				case InfoListTabType.Crew:
					mmodelSimpleInfo.SetActive(false);
					crewSimpleInfo.SetActive(true);
					crewSimpleInfo.GetComponent<WarehouseCrewSimpleInfo>().Refresh(lastItem);
					break;
				default: break;
			}
		}
		public void SelectItem(long uid)
		{
			lastSelectUid = uid;
			infoListMain.GetComponent<WarehouseInfoListMain>().SelectItem(uid);
		}

		/// <summary>
		/// All mode opens the list with uid 0 passed and the slot mark set to -1. Crew mode lists
		/// crew for the current slot, sorted by the MMFilter1 value at the formation type's integer
		/// plus 11, and preselects the slot's crew. Ship mode preselects the slot's ship but,
		/// unlike the other two, does not call rtp.ShowItem.
		/// </summary>
		public void ChangeMode(ListMainModeType _mode)
		{
			lastSelectmode = _mode;
			this.rtp.Init(WarehouseRTP.ViewType.Warehouse);
			detailInfoMain.GetComponent<WarehouseDetailInfoMain>().HideImmediately();
			switch (lastSelectmode)
			{
				case ListMainModeType.All:
					this.rtp.ShowItem();
					crewSimpleInfo.SetActive(false);
					mmodelSimpleInfo.SetActive(true);
					mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().Show3dBtn();
					mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().ShowLocation(-1);
					infoListMain.GetComponent<WarehouseInfoListMain>().ChangeMode(_mode, 0);
					detailInfoMain.GetComponent<WarehouseDetailInfoMain>().ChangeItem(DetailTabType.Ship);
					ShowChar(ModelType.Char3D);
					break;
				case ListMainModeType.Crew:
					this.rtp.ShowItem();
					crewSimpleInfo.SetActive(true);
					mmodelSimpleInfo.SetActive(false);
					infoListMain.GetComponent<WarehouseInfoListMain>().ChangeMode(_mode, curFormat.crewuid);
					infoListMain.GetComponent<WarehouseInfoListMain>().ChangeSort((MMFilter1)((int)curFormat.type + 11), MMFilter2.All);
					infoListMain.GetComponent<WarehouseInfoListMain>().SelectItem(curFormat.crewuid);
					ShowChar(ModelType.Char2D);
					break;
				case ListMainModeType.Ship:
					crewSimpleInfo.SetActive(false);
					mmodelSimpleInfo.SetActive(true);
					mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().Show3dBtn();
					infoListMain.GetComponent<WarehouseInfoListMain>().ChangeMode(_mode, curFormat.shipuid);
					detailInfoMain.GetComponent<WarehouseDetailInfoMain>().ChangeItem(DetailTabType.Ship);
					ShowChar(ModelType.Char3D);
					break;
				default: break;
			}
		}

		public void ShowDetailInfo()
		{
			detailInfoMain.GetComponent<WarehouseDetailInfoMain>().Show();
		}

		public void HideDetailInfo()
		{
			detailInfoMain.GetComponent<WarehouseDetailInfoMain>().Hide();
		}

		/// <summary>
		/// Records the pick and switches panels by the item's tab. Ships show the detail panel and
		/// ship card in the current model type, crew show the crew card with the 2D picture, and
		/// any other tab hides everything. A null item only clears the tab and hides the detail
		/// panel.
		/// </summary>
		public void OnSelectItem(GameObject _item)
		{
			if (_item != null)
			{
				lastItem = _item;
				WarehouseItemBase item = lastItem.GetComponent<WarehouseItemBase>();
				lastSelectUid = item.Uid;
				tabType = item.TabType;
				switch (tabType)
				{
					case InfoListTabType.Ship:
						this.rtp.ShowItem();
						detailInfoMain.SetActive(true);
						crewSimpleInfo.SetActive(false);
						mmodelSimpleInfo.SetActive(true);
						model2d.SetActive(true);
						mmodelSimpleInfo.GetComponent<WarehouseShipSimpleInfo>().Refresh(lastItem);
						detailInfoMain.GetComponent<WarehouseDetailInfoMain>().Refresh(lastItem);
						ShowChar(showModelType);
						break;
					case InfoListTabType.Crew:
						this.rtp.ShowItem();
						detailInfoMain.SetActive(false);
						crewSimpleInfo.SetActive(true);
						mmodelSimpleInfo.SetActive(false);
						model2d.SetActive(true);

						crewSimpleInfo.GetComponent<WarehouseCrewSimpleInfo>().Refresh(lastItem);
						model2d.GetComponent<Warehouse2DModel>().Show(InfoListTabType.Crew, item.Idx);
						this.rtp.ResetItem();
						break;
					default:
						this.rtp.HideItem();
						detailInfoMain.SetActive(false);
						crewSimpleInfo.SetActive(false);
						mmodelSimpleInfo.SetActive(false);
						model2d.SetActive(false);
						this.rtp.ResetItem();
						break;
				}
			}
			else
			{
				tabType = InfoListTabType.None;
				detailInfoMain.SetActive(false);
			}
		}

		/// <summary>
		/// A picked item with uid 0 means emptying the slot, any other uid means placing that item,
		/// and no pick cancels.
		/// </summary>
		public void OnItemDepoly()
		{
			if (lastItem != null)
			{
				WarehouseItemBase item = lastItem.GetComponent<WarehouseItemBase>();
				if (item.Uid == 0)
				{
					this.ProcEmpty();
				}
				else
				{				
					this.ProcSelect();
				}
			}
			else
			{
				OnCancelDepoly();
			}
		}

		/// <summary>
		/// Both cases send the same request with 0 as the new uid; they differ only in whether the
		/// crew or the ship uid is compared. If the slot already holds uid 0, nothing is sent and
		/// the data-load handler runs directly, and because isDepoly is already true it finishes
		/// the deployment.
		/// </summary>
		private void ProcEmpty()
		{
			this.isDepoly = true;
			switch (curFormat.type)
			{
				case EFormationType.Crew_0:
				case EFormationType.Crew_1:
				case EFormationType.Crew_2:
				case EFormationType.Crew_3:
				case EFormationType.Crew_4:
					if (lastItem.GetComponent<WarehouseItemBase>().Uid != curFormat.crewuid)
					{
						scene_mainlobby.Instance.formationManager.ChangeFormation_Crew(curFormat.fleet, curFormat.shiporder, curFormat.type, curFormat.shipuid, curFormat.crewuid, lastItem.GetComponent<WarehouseItemBase>().Uid);
					}
					else
					{
						this.OnChangeDataLoadEnd();
					}
					break;
				default:
					if (lastItem.GetComponent<WarehouseItemBase>().Uid != curFormat.shipuid)
					{
						scene_mainlobby.Instance.formationManager.ChangeFormation_Crew(curFormat.fleet, curFormat.shiporder, curFormat.type, curFormat.shipuid, curFormat.crewuid, lastItem.GetComponent<WarehouseItemBase>().Uid);
					}
					else
					{
						this.OnChangeDataLoadEnd();
					}
					break;
			}		
		}

		private void ProcSelect()
		{
			this.ProcSelectMentalModel();
		}

		/// <summary>
		/// Checks whether the picked item may go into the current slot, then either requests the
		/// change or shows a popup.
		/// </summary>
		void ProcSelectMentalModel()
		{
			var item = lastItem.GetComponent<WarehouseItemBase>();

			bool isOk = true;

			//空だったら
			if (item.Idx == 0)
			{

			}
			else
			{
				// An Idx of zero skips every check and leaves isOk true. For crew slots, the
				// item's specialty must equal the formation type's integer value plus one, and its
				// crew_idx must not already be on the slot's ship.
				switch(curFormat.type)
				{
					case EFormationType.Crew_0:
					case EFormationType.Crew_1:
					case EFormationType.Crew_2:
					case EFormationType.Crew_3:
					case EFormationType.Crew_4:
						//対象の着任者が居る場所の特化を得る
						if (Int32.Parse(item.LData["specialty"].ToString()) == (int)curFormat.type + 1)
						{
							// Scans the ship's crew_list; any crew record with the same crew_idx
							// as the picked item blocks the change.
							var shipdata = WarehouseDef.GetShipsData((long)curFormat.shipuid);
							var crewList = shipdata["crew_list"] as JArray;
							foreach(long crewobj in crewList)
							{					
								var crewData = WarehouseDef.GetCrewsData(crewobj);
								if(crewData != null && item.Idx == crewData.Value<long>("crew_idx"))
								{
									isOk = false;
									break;
								}
							}	
						}
						else//置き換える対象の特化が着任者と異なっていたら
						{
							isOk = false;
							break;
						}
						break;
					default:
						// For ship slots, each other ship in the fleet is compared with the pick
						// through the same_character column of ship_info, and the slot's own ship
						// is skipped. Reaching the picked item's own uid in the fleet stops the
						// scan with isOk unchanged.
						var fleetList = WarehouseDef.GetFleetData(curFormat.fleet);
						foreach (long uid in fleetList)
						{
							if (uid != curFormat.shipuid)
							{
								if(uid == item.Uid)
								{
									break;
								}

								JObject shipData = WarehouseDef.GetShipsData(uid);
								if (shipData != null)
								{
									DataTable table;
									table = Singleton<SqliteDBMgr>.Instance.Execute(
										"SELECT same_character from ship_info WHERE idx IN ("
										+ shipData.Value<long>("ship_idx") + ", " + item.Idx + ")");
									// Getting fewer than two rows back counts as a clash, the same
									// as IsSameCharItem returning true.
									if(table.Rows.Count < 2 || WarehouseDef.IsSameCharItem(table[0], table[1]))
									{
										//キャラが被ったらだめ
										isOk = false;
										break;
									}
								}
							}
						}						
						break;
				}
			}	
			
			// On success curFormat is cleared at once, and isDepoly makes the next data update
			// close the page.
			if(isOk)
			{
				scene_mainlobby.Instance.formationManager.ChangeFormation_Crew(curFormat.fleet, curFormat.shiporder, curFormat.type, curFormat.shipuid, curFormat.crewuid, item.Uid);
				isDepoly = true;
				curFormat.Reset();
			}
			else
			{
				// Without a popup instance the refusal ends here with nothing shown.
				if (PopupOk.Instance == null)
				{
					return;
				}
				PopupOk.Instance.TITLE = Localization.Get("ui_519", true);
				PopupOk.Instance.TEXT = Localization.Get("ui_111", true);
				PopupOk.Instance.OnOk = () =>
				{
					
				};
				PopupOk.Instance.Open();
			}
		}

		/// <summary>
		/// Inside a crew change this returns to the earlier view; otherwise the controller goes
		/// back to the previous page.
		/// </summary>
		public void OnCancelDepoly()
		{
			if(dirCharUid != 0)
			{
				this.OnBackChangeCrew();
				this.SelectItem(dirCharUid);
			}
			else
			{
				ctrl.ChangeToOldPage();
			}
		}

		/// <summary>
		/// Does nothing without a picked item, and in that case showModelType is not updated
		/// either. 2D shows the picture and resets rtp; 3D shows the model for Idx in rtp and hides
		/// the 2D view.
		/// </summary>
		public void ShowChar(ModelType _type)
		{
			if (lastItem != null)
			{
				showModelType = _type;
				switch (showModelType)
				{
					case ModelType.Char2D:
						WarehouseItemBase item2d = lastItem.GetComponent<WarehouseItemBase>();
						model2d.GetComponent<Warehouse2DModel>().Show(item2d.TabType, item2d.Idx);
						this.rtp.ShowItem();
						this.rtp.ResetItem();
						camera3d.ChangeCamera("char");
						break;
					case ModelType.Char3D:
						this.rtp.ShowItem();
						WarehouseItemBase item3d = lastItem.GetComponent<WarehouseItemBase>();
						this.rtp.ShowMentalModel(item3d.Idx);
						model2d.GetComponent<Warehouse2DModel>().Hide();
						camera3d.ChangeCamera("char");
						break;
					default: break;
				}
			}
		}

		/// <summary>
		/// The flip is stored even when ShowChar then does nothing because no item is picked.
		/// </summary>
		public void OnChage2d3d()
		{
			showModelType = showModelType == ModelType.Char2D ? ModelType.Char3D : ModelType.Char2D;
			ShowChar(showModelType);
		}

		/// <summary>
		/// Replaces the whole screen with the ship model; the ship back button undoes this.
		/// </summary>
		public void OnShowShip()
		{
			backBtn.SetActive(false);
			shipBackBtn.SetActive(true);
			//ShipModel
			mmodelSimpleInfo.SetActive(false);
			crewSimpleInfo.SetActive(false);
			detailInfoMain.SetActive(false);
			infoListMain.SetActive(false);

			this.rtp.ShowItem();
			WarehouseItemBase item3d = lastItem.GetComponent<WarehouseItemBase>();
			this.rtp.ShowShipModel(item3d.Idx);
			model2d.GetComponent<Warehouse2DModel>().Hide();

			camera3d.ChangeCamera("ship");
		}

		public void OnShipReinforce()
		{
			ctrl.OnShipReinforce(lastItem);
		}
		public void OnShipBreakthrough()
		{
			ctrl.OnShipBreakthrough(lastItem);
		}
		public void OnCrewReinforce()
		{
			ctrl.OnCrewReinforce(lastItem);
		}

		/// <summary>
		/// Remembers the item's uid so the view can return to it, then opens the crew list for the
		/// current slot.
		/// </summary>
		public void OnChangeCrew()
		{
			dirCharUid = lastItem.GetComponent<WarehouseCharItem>().Uid;
			backBtn.SetActive(false);
			shipBackBtn.SetActive(false);
			crewBackBtn.SetActive(true);
			ChangeMode(ListMainModeType.Crew);
		}

		/// <summary>
		/// Both tabs take the same path: rebuild the list, reapply the last sort and reselect the
		/// item. The panel is then hidden whatever the tab.
		/// </summary>
		public void OnGrowthResultEnd(long _selectedItem, InfoListTabType _type)
		{
			WarehouseInfoListMain main = infoListMain.GetComponent<WarehouseInfoListMain>();
			switch (_type)
			{
				case InfoListTabType.Ship:
					main.RefreshItem(_type, false);
					main.ChangeLastSort();
					main.SelectItem(_selectedItem);
					break;
				case InfoListTabType.Crew:
					main.RefreshItem(_type, false);
					main.ChangeLastSort();
					main.SelectItem(_selectedItem);
					break;
				default:
					break;
			}		
			Hide();
		}

		/// <summary>
		/// Selects dirCharUid before zeroing it. curFormat is cleared, and if SetFormation saved an
		/// earlier slot, that slot becomes current again and oldFormat is emptied.
		/// </summary>
		void OnBackChangeCrew()
		{
			ctrl.OnBackChangeCrew();

			detailInfoMain.GetComponent<WarehouseDetailInfoMain>().ShowImmediately();
			backBtn.SetActive(true);
			shipBackBtn.SetActive(false);
			crewBackBtn.SetActive(false);
			this.SelectItem(dirCharUid);
			dirCharUid = 0;

			curFormat.Reset();
			if (oldFormat.type != EFormationType.None)
			{
				curFormat.fleet = oldFormat.fleet;
				curFormat.shiporder = oldFormat.shiporder;
				curFormat.shipuid = oldFormat.shipuid;
				curFormat.type = oldFormat.type;
				curFormat.crewuid = oldFormat.crewuid;
				oldFormat.Reset();
			}
		}

		/// <summary>
		/// A pending crew change takes priority and only returns to the earlier view. Otherwise, a
		/// pending deploy refreshes the formation page found by name, returns to the previous page
		/// and clears both slots. With neither flag set, the update is ignored.
		/// </summary>
		void OnChangeDataLoadEnd()
		{
			if(dirCharUid != 0)
			{
				this.OnBackChangeCrew();
				isDepoly = false;
			}
			else if (isDepoly)
			{
				GameObject setFormation = GameObject.Find("UIPage_SetFormation");
				setFormation.GetComponent<Page_SetFormation_Manager>().SettingSetFormation();

				ctrl.ChangeToOldPage();
				isDepoly = false;

				this.ReleaseFormation();
			}
		}
	}

	/// <summary>
	/// Pairs a detail tab type with an item object.
	/// </summary>
	public class ReinforceReset
	{
		public DetailTabType type;
		public GameObject item;
	}
}
