/*
 * BattleShopItemInfo holds one shop entry, and ShopItemManager draws it as a clickable slot.
 * SetItemInfo keeps the entry in shopItem and sets the new, hot and sold-out badges, the icons,
 * the prices and the item count. When salePrice is nonzero the original price is shown beside it.
 * The throttled click handler publishes MsgPVPBuy or MsgRaidBuy according to fmMode, with the
 * total price worked out as unit price times count. A click before SetItemInfo meets a null
 * shopItem, and any other fmMode publishes nothing.
 */
using System;
using talnorio.Global.Util;
using UniRx.Triggers;
using UniRx;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class BattleShopItemInfo : ScrollItemInfo
	{
		public long uid;
		public long idx;
		public long count;
		public long state;
		public bool isNew;
		public bool isHot;

		public string coinIconName;
		public string itemIconName;
		public string itemIconBG;
		public long price;
		public long salePrice;
		public string itemName;
		public string itemNameBG;
		/// <summary>
		/// The constructor does not set this, so it starts at the enum's zero value.
		/// </summary>
		public FormationModifyMode fmMode;
		
		public BattleShopItemInfo()
		{
			uid = 0;
			idx = 0;
			count = 0;
			state = 0;
			isNew = false;
			isHot = false;
			coinIconName = string.Empty;
			itemIconName = string.Empty;
			itemIconBG = string.Empty;
			price = 0;
			salePrice = 0;
			itemName = string.Empty;
			itemNameBG = string.Empty;
		}
	}


	public class ShopItemManager : ScrollItemManager
	{
		[SerializeField]
		GameObject obj_d_new;
		[SerializeField]
		GameObject obj_d_hot;
		[SerializeField]
		GameObject obj_d_sellcomplete;
		[SerializeField]
		GameObject obj_d_select;		

		[SerializeField]
		UISprite spr_d_coinicon;
		[SerializeField]
		UISprite spr_d_item;
		[SerializeField]
		UISprite spr_d_itemBG;
		[SerializeField]
		UISprite spr_d_nameBG;

		[SerializeField]
		UILabel label_d_price;
		[SerializeField]
		UILabel label_d_originprice;
		[SerializeField]
		UILabel label_d_itemcount;
		[SerializeField]
		UILabel label_d_itemname;

		BattleShopItemInfo shopItem;

		void Awake()
		{
			// Long item names are cut to one line with an ellipsis.
			label_d_itemname.overflowMethod = UILabel.Overflow.ClampContent;
			label_d_itemname.overflowEllipsis = true;
			label_d_itemname.maxLineCount = 1;

			// Needs a UIButton on the same GameObject; GetComponent returns null otherwise.
			this.GetComponent<UIButton>().OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
				.Subscribe(_x =>
				{
					if(shopItem.fmMode == FormationModifyMode.PVP)
					{
						var msg = new MsgPVPBuy();
						msg.shopIdx = shopItem.idx;
						msg.coinIconImgName = shopItem.coinIconName;
						msg.itemCount = shopItem.count;
						msg.itemImgName = shopItem.itemIconName;
						msg.itemImgNameBG = shopItem.itemIconBG;
						msg.itemName = shopItem.itemName;
						msg.itemNameBG = shopItem.itemNameBG;
						msg.itemUID = shopItem.uid;
						
						// A salePrice of 80 with count 3 gives 240; with salePrice 0 and price 100
						// the total is 300.
						if(shopItem.salePrice != 0)
						{
							msg.price = shopItem.salePrice * shopItem.count;
						}
						else
						{
							msg.price = shopItem.price * shopItem.count;
						}

						MessageBroker.Default.Publish(msg);
					}
					else if(shopItem.fmMode == FormationModifyMode.Raid)
					{
						var msg = new MsgRaidBuy();
						msg.shopIdx = shopItem.idx;
						msg.coinIconImgName = shopItem.coinIconName;
						msg.itemCount = shopItem.count;
						msg.itemImgName = shopItem.itemIconName;
						msg.itemImgNameBG = shopItem.itemIconBG;
						msg.itemName = shopItem.itemName;
						msg.itemNameBG = shopItem.itemNameBG;
						msg.itemUID = shopItem.uid;
						
						if(shopItem.salePrice != 0)
						{
							msg.price = shopItem.salePrice * shopItem.count;
						}
						else
						{
							msg.price = shopItem.price * shopItem.count;
						}

						MessageBroker.Default.Publish(msg);
					}
				});
		}

		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			BattleShopItemInfo tempItemInfo = _ItemInfo as BattleShopItemInfo;
			// Kept for the click handler, which reads the entry set most recently.
			shopItem = tempItemInfo;

			if (tempItemInfo.isHot)
			{
				obj_d_hot.SetActive(true);
			}
			else
			{
				obj_d_hot.SetActive(false);
			}

			if (tempItemInfo.isNew)
			{
				obj_d_new.SetActive(true);
			}
			else
			{
				obj_d_new.SetActive(false);
			}

			// Only state 1 shows the sold-out cover; every other value hides it.
			if (tempItemInfo.state == 1)
			{
				obj_d_sellcomplete.SetActive(true);
			}
			else
			{
				obj_d_sellcomplete.SetActive(false);
			}

			// The select highlight is turned off every time the slot is filled.
			obj_d_select.SetActive(false);
			spr_d_coinicon.spriteName = tempItemInfo.coinIconName;
			spr_d_item.spriteName = tempItemInfo.itemIconName;
			spr_d_itemBG.spriteName = tempItemInfo.itemIconBG;
			spr_d_nameBG.spriteName = tempItemInfo.itemNameBG;

			// A nonzero salePrice shows both prices; zero hides the original-price label.
			if(tempItemInfo.salePrice != 0)
			{
				label_d_originprice.gameObject.SetActive(true);
				label_d_originprice.text = tempItemInfo.price.ToString();

				label_d_price.text = tempItemInfo.salePrice.ToString();
			}
			else
			{
				label_d_originprice.gameObject.SetActive(false);
				label_d_price.text = tempItemInfo.price.ToString();
			}

			// The label shows the package amount when there is one, not necessarily count.
			label_d_itemcount.text = GetPackageItemCount(tempItemInfo.idx, tempItemInfo.count).ToString();
			label_d_itemname.text = tempItemInfo.itemName;
		}

		/// <summary>
		/// Returns itemCount when item_info gives package_idx 0, which covers a missing row if the
		/// query helper yields 0. Otherwise, for package_idx 12 say, it returns package 12's
		/// product_1_value and ignores itemCount.
		/// </summary>
		long GetPackageItemCount(long itemIdx, long itemCount)
		{
			int itemTableIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + itemIdx);

			if(itemTableIdx == 0)
			{
				return itemCount;
			}

			string queryStr = "select product_1_value from package_info where idx =" + itemTableIdx;

			// The package's product_1_value replaces the count that was passed in.
			long returnval = SQLMainLobbyQuery.GetSQLData_One_ToLong(queryStr);

			return returnval;
		}
	}
}
