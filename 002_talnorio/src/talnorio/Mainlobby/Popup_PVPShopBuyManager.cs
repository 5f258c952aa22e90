/*
 * Confirms a purchase from the PVP shop. MsgPVPBuy carries everything the popup shows, plus the
 * uid, count and price. The subscription fills the widgets and keeps those three values for the OK
 * handler. OK checks the PVP coin balance against the kept price: if it is short it shows a
 * notice, otherwise it sends the buy request, whose reply publishes MsgReplyBuyPVPShop so the shop
 * list rebuilds. Close and No only hide the view.
 */
using UnityEngine;
using talnorio.Global.UI;
using UniRx;
using System;

namespace talnorio.Mainlobby
{
	public class MsgPVPBuy
	{
		public string coinIconImgName;
		public long shopIdx;
		public string itemImgName;
		public string itemImgNameBG;
		public long price;
		public string itemName;
		public string itemNameBG;
		public long itemCount;
		
		/// <summary>
		/// Sent with itemCount in the buy request. shopIdx is used only to look up the count shown
		/// on screen.
		/// </summary>
		public long itemUID;
	}
	
	public class Popup_PVPShopBuyManager : MonoBehaviour
	{
		// GameObject
		[SerializeField] GameObject ViewObj = null;
		
		// UISprite
		[SerializeField] UISprite spr_CoinIcon = null;
		[SerializeField] UISprite spr_Item = null;
		[SerializeField] UISprite spr_ItemBG = null;
		
		// UILabel
		[SerializeField] UILabel label_Count = null;
		[SerializeField] UILabel label_ItemName = null;
		[SerializeField] UISprite spr_ItemNameBG = null;
		[SerializeField] UILabel label_Price = null;
		
		// UIButton
		[SerializeField] UIButton btnClose = null;
		[SerializeField] UIButton btnOK = null;
		[SerializeField] UIButton btnNo = null;
		
		/// <summary>
		/// Copied from the most recent MsgPVPBuy and read by the OK handler.
		/// </summary>
		private long itemUID;
		private long itemCount;
		private long price;
		
		// Use this for initialization
		private void Awake()
		{
			// A single line with an ellipsis keeps a long item name from wrapping.
			label_ItemName.overflowMethod = UILabel.Overflow.ClampContent;
			label_ItemName.overflowEllipsis = true;
			label_ItemName.maxLineCount = 1;
			
			// Popup Open Event
			MessageBroker.Default.Receive<MsgPVPBuy> ()
				.TakeUntilDestroy (this)
					.Subscribe (_x => {
						
						spr_CoinIcon.spriteName = _x.coinIconImgName;
						// The count shown can differ from the itemCount kept below: for a package
						// it is the package's first product value.
						label_Count.text = GetPackageItemCount(_x.shopIdx, _x.itemCount).ToString();
						spr_Item.spriteName = _x.itemImgName;
						spr_ItemBG.spriteName = _x.itemImgNameBG;
						label_ItemName.text = _x.itemName;
						spr_ItemNameBG.spriteName = _x.itemNameBG;
						label_Price.text = _x.price.ToString();

						itemUID = _x.itemUID;
						itemCount = _x.itemCount;
						price = _x.price;
						
						ViewObj.SetActive(true);
					});
			
			btnClose.OnClickAsObservable ().ThrottleFirst (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
				ViewObj.SetActive(false);
			});
			
			btnNo.OnClickAsObservable ().ThrottleFirst (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
				ViewObj.SetActive(false);
			});
			
			// OK
			btnOK.OnClickAsObservable ().ThrottleFirst (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
				
				// Compares the balance with the stored price before any request is sent.
				if(scene_mainlobby.Instance.server_finance.pvp_coin < price)
				{
					ViewObj.SetActive(false);
					
					PopupOk.Instance.TITLE = Localization.Get("ui_1048", true); // 알림
					PopupOk.Instance.TEXT = Localization.Get("ui_1121", true); // PVP coin이 부족합니다.
					PopupOk.Instance.OnOk = delegate() {};
					PopupOk.Instance.Open();
				}
				else
				{
					scene_mainlobby.Instance.packetManager.Pvp_Request_StoreBuy(itemUID, itemCount, 
						()=>{
							MessageBroker.Default.Publish(new MsgReplyBuyPVPShop() );
						});		
					
					// Hides the view as soon as the request is sent, without waiting for the
					// reply.
					ViewObj.SetActive(false);
				}
			});
		}
		
		private long GetPackageItemCount(long itemIdx, long itemCount)
		{
			// Looks up the shop index passed in, and treats a result of 0 as "not a package".
			// Example: package_idx 0 with itemCount 5 returns 5. Any other package_idx returns
			// that package's product_1_value, whatever itemCount is.
			int packageIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + itemIdx);
			
			// package idx가 없는 경우는 셀렉박스 아님
			if(packageIdx == 0)
				return itemCount;
			
			string query = "select product_1_value from package_info where idx =" + packageIdx;
			long resultCount = SQLMainLobbyQuery.GetSQLData_One_ToLong(query);
			
			return resultCount;
		}
	}
}
