/*
 * Runs the PVP shop popup: the item list, the coin balance and the timed store refresh.
 * MsgOpenPVPShopPopup stores the page manager, works out the next free refresh from the store's
 * start time, and builds the list from the server store items plus local table lookups.
 * MsgReplyBuyPVPShop rebuilds the list after a purchase. Msg_RefreshTime ticks update the
 * countdown until the refresh time passes; from then on a refresh is free. The refresh button
 * either refreshes at once or, while the countdown runs, asks the player to confirm a paid refresh
 * first. Both paths reset the timer and rebuild the list when the reply arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Unity.Linq;
using talnorio.Global.UI;

namespace talnorio.Mainlobby
{
	public class MsgOpenPVPShopPopup
	{
		/// <summary>
		/// Stored into PVPManager each time the popup opens.
		/// </summary>
		public Page_PVP_Manager PVP_Manager;
	}
	
	public class MsgReplyBuyPVPShop
	{
		public MsgReplyBuyPVPShop()
		{
		}
	}
	
	public class Popup_PVPShopManager : MonoBehaviour
	{
		private ScrollItemListManager scrollManager;
		
	  	/// <summary>
	  	/// As in the reward popup, the enums below index these lists by hierarchy walk order within
	  	/// each prefix. Adding or reordering prefixed children shifts that mapping.
	  	/// </summary>
	  	private List<UIButton> listBtn = new List<UIButton>();
	  	private List<UILabel> listLabel = new List<UILabel>();
	  	private List<GameObject> listObj = new List<GameObject>();
	  	private List<UISprite> listSprite = new List<UISprite>();
		
	  	private Page_PVP_Manager PVPManager;
		
		/// <summary>
		/// Stays false until the first InitRefreshTime, so ticks that arrive before the popup first
		/// opens do nothing.
		/// </summary>
		bool initTime;
		/// <summary>
		/// True once the refresh time has passed. While it is true, the refresh button skips the
		/// paid confirmation and ticks stop updating the countdown.
		/// </summary>
		bool canRefresh;
		System.DateTime refreshTime;
		/// <summary>
		/// Gap between server local time and refreshTime, recomputed on each tick; a negative value
		/// counts as the refresh time having passed.
		/// </summary>
		System.TimeSpan timeSpan;
		
		enum eUIBtn
		{
			btn_p_refresh,
			btn_p_cancel,
		};
		
		enum eUILabel
		{
			label_p_refreshtime_title,
			label_p_refreshtime_content,
			label_p_pvpcoin,      
			label_p_refresh_price,
		};
		
		enum eUIObj
		{
			obj_p_view,
			obj_p_list,
			obj_p_time,
			obj_p_refreshcoin,
		};
		
		enum eUISprite
		{
			spr_p_pvpcoin_icon,
		};
		
		void Awake()
		{
			initTime = false;
			InitUIObj();
			TreatBtnClick();
			
			scrollManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();
			
			MessageBroker.Default.Receive<MsgOpenPVPShopPopup>()
				.TakeUntilDestroy(this)
				.Subscribe(_x => {
					
					PVPManager = _x.PVP_Manager;
					InitRefreshTime();
					CreateShopList();
					
					listObj[(int)eUIObj.obj_p_view].SetActive(true);
				});
			
			MessageBroker.Default.Receive<MsgReplyBuyPVPShop>()
				.TakeUntilDestroy(this)
					.Subscribe(_x => {
						CreateShopList();
					});
			
			
			MessageBroker.Default.Receive<Msg_RefreshTime>()
				.TakeUntilDestroy(this)
				.Subscribe(_x =>
			           {
				// Ticks are ignored while another page is shown, so the countdown only moves while
				// NowPage is BattlePVP.
				if(scene_mainlobby.Instance.NowPage == PageName.BattlePVP){
					// Once canRefresh is true, ticks are skipped until InitRefreshTime recomputes
					// the time after a refresh.
					if(initTime && !canRefresh){
						timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime,scene_mainlobby.Instance.GServerLocalTime);
						
						if(timeSpan.TotalSeconds < 0)
						{
							SetCanRefresh();
						}
						else
						{
							SetRemainTime();
						}
					}
				}
			});
		}
		
		void InitRefreshTime()
		{
			// Read from the server store data; the next refresh time is derived from this start
			// time.
			long update_time = scene_mainlobby.Instance.server_pvp_store.start_time;
			refreshTime = Singleton<MainLobbyUtilManager>.Instance.Get_PvpStore_RefreshTime(update_time);
			timeSpan = Singleton<MainLobbyUtilManager>.Instance.GetGapTime(refreshTime,scene_mainlobby.Instance.GServerLocalTime);
			
			// Sets canRefresh from the new gap so that the timer and cost widgets are right before
			// the first tick.
			SetCanRefresh();
			
			initTime = true;
		}
		
		/// <summary>
		/// The tick also calls this when the gap turns negative. It only shows or hides widgets;
		/// SetRemainTime writes the countdown text.
		/// </summary>
		void SetCanRefresh()
		{
			if(timeSpan.TotalSeconds<0)
			{
				canRefresh = true;
				listObj[(int)eUIObj.obj_p_time].SetActive(false);
			}
			else
			{
				canRefresh = false;
				listObj[(int)eUIObj.obj_p_time].SetActive(true);
				
				listLabel[(int)eUILabel.label_p_refreshtime_title].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_p_refreshtime_content].gameObject.SetActive(true);
			}
			// The refresh cost widget shows only while the countdown runs, which matches the paid
			// path of the refresh button.
			listObj[(int)eUIObj.obj_p_refreshcoin].SetActive( canRefresh == false );
		}
		
		/// <summary>
		/// Hours and minutes are left out when zero; seconds always appear, each part as two
		/// digits. Example: 1h 5m 9s gives "[01"+hour word+"05"+minute word+"09"+second word+"]",
		/// and 42s alone gives "[42"+second word+"]". TimeSpan.Hours is only the hour component, so
		/// whole days are not shown.
		/// </summary>
		void SetRemainTime()
		{
			string time_text = "[";

			if(timeSpan.Hours > 0)
			{
				string time = string.Format("{0}",timeSpan.Hours.ToString("D2"));
				time_text += (time + Localization.Get("ui_1222",true));
			}
			if(timeSpan.Minutes > 0)
			{
				string time = string.Format("{0}",timeSpan.Minutes.ToString("D2"));
				time_text += (time + Localization.Get("ui_614",true));
			}

			string time1 = string.Format("{0}",timeSpan.Seconds.ToString("D2"));
			time_text += (time1 + Localization.Get("ui_615",true) + "]");

			listLabel[(int)eUILabel.label_p_refreshtime_content].text = time_text;
		}
		
		
		private void CreateShopList()
		{
			scrollManager.InitScroll();
			
			// Each pass starts from the server store item and fills in the rest from local tables.
			for(int i = 0; i < scene_mainlobby.Instance.server_pvp_store.list.Count; i++) 
			{
				BattleShopItemInfo itemInfo = new BattleShopItemInfo();
				itemInfo.fmMode = FormationModifyMode.PVP;
				
				Challenge.Store.StoreItem server_item = scene_mainlobby.Instance.server_pvp_store.list[i];
				itemInfo.uid = server_item.uid;
				itemInfo.idx = server_item.idx;
				itemInfo.count = server_item.count;
				itemInfo.state = server_item.state;
				
				// Values come back in column order: currency type, price, sale price. shop_list[0]
				// then selects the currency icon.
				string query = "select currency_type, currency_price, sale_price from shop_info where idx='" + itemInfo.uid + "'";
				List<int> shop_list = new List<int>();
				SQLMainLobbyQuery.GetSQLData(query, ref shop_list);
				
				// The column read is named by the current language code.
				itemInfo.itemName = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language + " from item_text inner join item_info on item_text.code = item_info.name where item_info.idx = '" + server_item.idx + "'");
				itemInfo.coinIconName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where idx='" + shop_list[0] + "'");
				itemInfo.price = shop_list[1];
				itemInfo.salePrice = shop_list[2];
				
				// Shop_info.label
				query = "select label from shop_info where item_index='" + server_item.idx + "'";		
				string label = SQLMainLobbyQuery.GetSQLData_One_ToString(query);	
				
				// Any label other than "hot" or "new" leaves both flags false.
				if(label.Equals("hot")) itemInfo.isHot = true;
				else if(label.Equals("new")) itemInfo.isNew = true;
				
				// Returns img, then grade, read below as iteminfo_list[0] and [1]; the grade
				// selects both frame sprites.
				query = "select img, grade from item_info where idx = '" + itemInfo.idx + "'";
				List<string> iteminfo_list = new List<string>();
				SQLMainLobbyQuery.GetSQLData(query, ref iteminfo_list);
				
				itemInfo.itemIconBG = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_iconFrame from item_grade_info where grade_num='" + iteminfo_list[1] + "'");
				itemInfo.itemNameBG = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_nameFrame from item_grade_info where grade_num='" + iteminfo_list[1] + "'");
				
				itemInfo.itemIconName = iteminfo_list[0];

				scrollManager.CreatePosNItem(itemInfo, i);
			}
			
			// After the loop come the header widgets: coin icon, reset price and current coin
			// balance. Because a purchase also rebuilds the list, the balance updates here too.
			listSprite[(int)eUISprite.spr_p_pvpcoin_icon].spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select img from currency_info where title='pvp_coin'");
			
			int resetPrice = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='pvp_reset_price'");
			listLabel[(int)eUILabel.label_p_refresh_price].text = resetPrice.ToString();
			
			listLabel[(int)eUILabel.label_p_pvpcoin].text = scene_mainlobby.Instance.server_finance.pvp_coin.ToString();
		}
		
		private void InitUIObj()
		{
			IEnumerable<GameObject> findObj = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") 
			                                                              || x.name.StartsWith("label_p_") 
			                                                              || x.name.StartsWith("obj_p_") 
			                                                              || x.name.StartsWith("spr_p_"));
			
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			
			foreach(var obj in findObj)
			{
				if(obj.name.StartsWith("btn_p_"))
				{
					UIButton btn = obj.GetComponent<UIButton>();
					listBtn.Add(btn);
				}
				else if(obj.name.StartsWith("label_p_"))
				{
					UILabel label = obj.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if(obj.name.StartsWith("obj_p_"))
				{
					listObj.Add(obj);
				}
				else if(obj.name.StartsWith("spr_p_"))
				{
					UISprite sprite = obj.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
			}
		}
		
		private void TreatBtnClick()
		{
			listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_x =>
					           {
				listObj[(int)eUIObj.obj_p_view].SetActive(false);
				MessageBroker.Default.Publish(new MsgClosePVPPopup() );
			});
			
			// The free path and the confirmed path send the same request, and on reply both reset
			// the timer and rebuild the list.
			listBtn[(int)eUIBtn.btn_p_refresh].OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_x =>
					           {
				if(canRefresh)
				{
					scene_mainlobby.Instance.packetManager.Pvp_Request_StoreRefresh(()=>{
						InitRefreshTime();
						CreateShopList();
					});
				}
				else
				{
					string text = Localization.Get("ui_1114",true);
					int resetPrice = SQLMainLobbyQuery.GetSQLData_One_ToInt("select value from common_info where title='pvp_reset_price'");
					// Puts the reset price into placeholder 0 of the localized text.
					Singleton<MainLobbyUtilManager>.Instance.ReplaceString(0,ref text,resetPrice.ToString());
					
					PopupYesNo.Instance.TITLE = Localization.Get("ui_1048",true); // 알림
					PopupYesNo.Instance.TEXT = text; // ~~pvp코인이 필요합니다. ~~개로 새로고침하시겠습니까?
					PopupYesNo.Instance.OnYes = delegate() {

							scene_mainlobby.Instance.packetManager.Pvp_Request_StoreRefresh(()=>{
								InitRefreshTime();
								CreateShopList();
							});
					};
					// No only closes the confirmation; no request is sent.
					PopupYesNo.Instance.OnNo = delegate() {};
					PopupYesNo.Instance.Open();
				}		
			});
		}
	}
}
