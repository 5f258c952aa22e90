/*
 * Shows one shop entry in a scrolling store list and starts its purchase flow. Awake gathers named
 * child widgets into typed lists, and the private enums index positions in those lists; Awake also
 * wires the click handlers. SetItemInfo then fills the widgets from a StoreItemInfo and the local
 * database, and it records the price, the currency kind and the two can't-buy flags. A click
 * checks those flags and may first open an age-limit popup whose answer comes back as a
 * uid-matched message. TreatBuying then checks crew capacity and, for cash items, sends a server
 * age-limit request before TreatBuying2 publishes the buy popup message with the values
 * SetItemInfo stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
using talnorio.Global.Util;
using talnorio.Global.UI;
using talnorio.Global;

namespace talnorio.Mainlobby
{
	public class StoreItemSmall : ScrollItemManager
	{
		#region Member Variable
		/// <summary>
		/// Each enum value is the position of a widget in its list after InitUIObj, so the matching
		/// children must appear in the hierarchy in this order; adding a widget means adding it in
		/// both places.
		/// </summary>
		private enum eUIBtn
		{
			btn_u_info = 0,
		}

		private enum eUILabel
		{
			label_u_itemcount = 0,
			label_u_name_nocash = 1,
			label_u_price_nocash = 2,
			label_u_originprice_nocash = 3,
			label_u_name_cash = 4,
			label_u_price_cash = 5,
			label_u_originprice_cash = 6,
			label_u_limited1 = 7,
			label_u_limited2 = 8,
			label_u_limited_cycle = 9,
		}

		private enum eUIObj
		{
			obj_u_event = 0,
			obj_u_limited = 1,
			obj_u_hot = 2,
			obj_u_new = 3,
			obj_u_nocashframe = 4,
			obj_u_cashframe = 5,
			obj_u_soldout = 6,
			obj_u_first = 7,
			obj_u_iaplock = 8,
		}

		private enum eUISprite
		{
			spr_u_item = 0,
			spr_u_itemframe = 1,
			spr_u_finance_nocash = 2,
			spr_u_finance_cash = 3,
		}

		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

		/// <summary>
		/// SetItemInfo writes these and the click handlers read them; while limitedCantBuy or
		/// iapCantBuy is true, a click on the whole item does nothing.
		/// </summary>
		private int price = 0;
		private bool isCash = false;
		private bool limitedCantBuy = false;
		private bool iapCantBuy = false;

		Page_Shop_Manager shopManager;
		/// <summary>
		/// Starts as an empty info so the uid filter in Awake has an object to compare before
		/// SetItemInfo replaces it with the list's own item.
		/// </summary>
		StoreItemInfo shopItem = new StoreItemInfo();
		string itemName = string.Empty;
		string itemImgName = string.Empty;
		string itemImgBGName = string.Empty;
		string itemImgType = string.Empty;
		string financeImgName = string.Empty;
		#endregion

		/// <summary>
		/// Looked up from the lobby scene on first use and cached; a null result is looked up again
		/// on the next access.
		/// </summary>
		private Page_Shop_Manager ShopManager
		{
			get
			{
				if (shopManager == null)
				{
					shopManager = scene_mainlobby.Instance.GetPageManager(PageName.Shop) as Page_Shop_Manager;
				}
				return shopManager;
			}
		}

		private void Awake()
		{
			InitUIObj();
			TreatBtnClick();

			// Only the item whose uid matches the message resumes buying, so every item in the
			// list can listen without all of them opening a popup; the subscription ends when this
			// object is destroyed.
			MessageBroker.Default.Receive<MsgDecideBuyLimitOpenBuyPopup>()
				.TakeUntilDestroy(this).Where(_x => _x.uid == shopItem.uid)
				.Subscribe(_x =>
				{
					TreatBuying();
				});
		}

		private void InitUIObj()
		{
			// Descendants come in hierarchy order, which fixes each widget's index in its list; a
			// child matching no prefix is skipped.
			System.Collections.Generic.IEnumerable<GameObject> enumGameObj = from x in this.gameObject.Descendants()
																			 where x.name.StartsWith("btn_u_") || x.name.StartsWith("label_u_") || x.name.StartsWith("obj_u_") || x.name.StartsWith("spr_u_") || x.name.StartsWith("tex_u") || x.name.StartsWith("pgs_u_")
																			 select x;

			// Clearing first makes a repeated call rebuild the lists instead of appending a second
			// copy.
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			foreach (var o in enumGameObj)
			{
				if (o.name.StartsWith("btn_u_"))
				{
					// A missing component still adds a null entry, which keeps the later indexes
					// aligned with the enum.
					UIButton btn = o.GetComponent<UIButton>();
					listBtn.Add(btn);
				}
				else if (o.name.StartsWith("label_u_"))
				{
					UILabel label = o.GetComponent<UILabel>();
					listLabel.Add(label);
				}
				else if (o.name.StartsWith("obj_u_"))
				{
					GameObject gobj = o;
					listObj.Add(gobj);
				}
				else if (o.name.StartsWith("spr_u_"))
				{
					UISprite sprite = o.GetComponent<UISprite>();
					listSprite.Add(sprite);
				}
				else if (o.name.StartsWith("tex_u_"))
				{
					UITexture texture = o.GetComponent<UITexture>();
					listTexture.Add(texture);
				}
				else if (o.name.StartsWith("pgs_u_"))
				{
					UIProgressBar progressBar = o.GetComponent<UIProgressBar>();
					listProgressBar.Add(progressBar);
				}
			}
		}

		private void TreatBuying()
		{
			//cash - cannot buy if only 1 crew can be made, if there is only 1 crew left and there is no other crews.
			if (shopItem.include_crews == 1 && scene_mainlobby.Instance.server_account.max_crews <= scene_mainlobby.Instance.server_crews.Count)
			{
				// Reached when the item grants a crew and the account is already at its crew cap,
				// e.g. max_crews 5 with 5 crews; the notice closes with no action and buying stops
				// here.
				PopupOk.Instance.TITLE = Localization.Get("ui_937");//"알림"
				PopupOk.Instance.TEXT = Localization.Get("ui_938");//"선장을 고용할 수 없습니다."
				PopupOk.Instance.OnOk = delegate
				{
				};
				PopupOk.Instance.Open();
				return;
			}

			// 유료 상품이면 연령별 구매 한도를 확인한 후 구매 요청
			if (isCash)
			{
				// For cash items, the server checks the age-based purchase limit first;
				// TreatBuying2 runs from the callback passed here rather than right away.
				scene_mainlobby.Instance.packetManager.Shop_Request_CanBuyLimitAge(ShopManager.GetServerShopType(shopItem.shop_type),
					shopItem.uid, shopItem.item_count, shopItem.productID,
					() =>
					{
						TreatBuying2();
					}
				);
			}
			else
			{
				// Items paid in a non-cash currency skip the age check.
				TreatBuying2();
			}
		}

		private void TreatBuying2()
		{
			//랜덤 셔플(아이템), 추가보상(골드) type을 여기서 체크해서 팝업 띄워줌.
			if (shopItem.is_random == 1)
			{
				// Random items open the popup in probability mode and leave isPackage unset.
				MessageBroker.Default.Publish<Msg_PopupOpen_ShopBuying>(
				  new Msg_PopupOpen_ShopBuying
				  {
					  shopType = shopItem.shop_type,
					  uid = shopItem.uid,
					  idx = shopItem.item_index,
					  count = shopItem.item_count,
					  itemName = itemName,
					  itemImgName = itemImgName,
					  itemImgBGName = itemImgBGName,
					  itemImgType = itemImgType,
					  financeImgName = financeImgName,
					  price = price,
					  isCash = isCash,
					  productID = shopItem.productID,
					  isLimited = shopItem.is_limited,
					  isFirstDouble = shopItem.is_FirstDouble,
					  isProbability = true
				  });
			}
			else
			{
				// Same fields as the random branch, except that isProbability is false and the
				// shop manager decides isPackage from the item index.
				MessageBroker.Default.Publish<Msg_PopupOpen_ShopBuying>(
				  new Msg_PopupOpen_ShopBuying
				  {
					  shopType = shopItem.shop_type,
					  uid = shopItem.uid,
					  idx = shopItem.item_index,
					  count = shopItem.item_count,
					  itemName = itemName,
					  itemImgName = itemImgName,
					  itemImgBGName = itemImgBGName,
					  itemImgType = itemImgType,
					  financeImgName = financeImgName,
					  price = price,
					  isCash = isCash,
					  productID = shopItem.productID,
					  isLimited = shopItem.is_limited,
					  isFirstDouble = shopItem.is_FirstDouble,
					  isProbability = false,
					  isPackage = ShopManager.IsPackage(shopItem.item_index),
				  });
			}
		}

		/// <summary>
		/// Both subscriptions drop further clicks for half a second after one is accepted, so a
		/// double tap opens only one popup.
		/// </summary>
		private void TreatBtnClick()
		{
			//전체 버튼 누르면... 팝업 오픈
			gameObject.GetComponent<UIButton>() //중첩되니까 버튼에만
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(.5))
				.Subscribe(_x =>
			 {
				 // Sold-out limited items, and cash items while IAP is not ready, ignore clicks.
				 if (limitedCantBuy || iapCantBuy)
					 return;

				// Old Shop Limited Age 관련 코드. Packet 요청을 보낸 후 처리
				if (isCash && scene_mainlobby.Instance.server_account.age_around == 0)
				 {
					 // For a cash item with age_around 0, only the age-limit popup opens here,
					 // keyed by uid; buying continues when a MsgDecideBuyLimitOpenBuyPopup with
					 // the same uid reaches the Awake subscription.
					 MessageBroker.Default.Publish<MsgPopupOpenBuyLimit>(
					   new MsgPopupOpenBuyLimit
					   {
						   uid = shopItem.uid,
					   });
				 }
				 else
				 {
					 TreatBuying(); // cash 가격 체크 후 팝업 띄움
				}
			 });

			//랜덤 아이콘 클릭하면 안내 팝업 오픈.
			listBtn[(int)eUIBtn.btn_u_info]
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.5))
				.Subscribe(_x =>
			 {
				 // The info button is shown only on random items; it finds the first product of
				 // the item's package through a join and opens that product's probability popup.
				 int package_idx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select product_1_idx from package_info inner join item_info on package_info.idx = item_info.package_idx where item_info.idx=" + shopItem.item_index);
				 MessageBroker.Default.Publish<Msg_PopupOpen_RandomBox_Probability>(
					 new Msg_PopupOpen_RandomBox_Probability
					 {
						 randomBoxIdx = package_idx
					 });
			 });
		}

		/// <summary>
		/// Two lookups: the item's package_idx from item_info, then that package's product_1_value,
		/// which SetItemInfo shows as the item count.
		/// </summary>
		private long GetItemCountFromPackageInfo()
		{
			string strQuery = "select package_idx from item_info where idx = '" + shopItem.item_index + "'";
			long package_idx = SQLMainLobbyQuery.GetSQLData_One_ToInt(strQuery);
			string strQuery2 = "select product_1_value from package_info where idx = '" + package_idx + "'";
			long item_count = SQLMainLobbyQuery.GetSQLData_One_ToLong(strQuery2);
			return item_count;
		}

		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			// The argument must be a StoreItemInfo; otherwise the as-cast yields null and the next
			// line dereferences it.
			shopItem = _ItemInfo as StoreItemInfo;

			if (shopItem.storeState == (int)(StoreState.first)) // 최초구매상태(뱃지)
			{
				listObj[(int)eUIObj.obj_u_first].SetActive(true);
			}
			else
			{
				listObj[(int)eUIObj.obj_u_first].SetActive(false);
			}

			if (shopItem.is_random == 1)
			{   // 셔플이면 돋보기 보여줌
				listBtn[(int)eUIBtn.btn_u_info].gameObject.SetActive(true);
			}
			else
			{
				listBtn[(int)eUIBtn.btn_u_info].gameObject.SetActive(false);
			}

			List<string> retValue_Shop = new List<string>();
			// Returns the currency's title and img: index 0 decides cash versus non-cash and index
			// 1 is the currency icon, so both values must be present.
			SQLMainLobbyQuery.GetSQLData("select title, img from currency_info where idx =" + shopItem.currency_type, ref retValue_Shop);

			SQLMainLobbyQuery.GetRewardImgNText(
				(long)DropItemType.Item
			  , (long)shopItem.item_index
			  , ref itemName, ref itemImgName, ref itemImgBGName, ref itemImgType);

			//이미지 팩에서 읽는 아이템
			if (itemImgType == "texture")
			{
				// Texture items reuse the sprite's GameObject: a UITexture is added once and given
				// the sprite's depth and size, and the sprite is hidden so only the texture draws.
				UITexture nicon = listSprite[(int)eUISprite.spr_u_item].gameObject.GetComponent<UITexture>();

				if (nicon == null)
				{
					nicon = listSprite[(int)eUISprite.spr_u_item].gameObject.AddComponent<UITexture>();
				}

				nicon.depth = listSprite[(int)eUISprite.spr_u_item].depth;
				nicon.mainTexture = ResMgr.Instance.Refrence(itemImgName, typeof(Texture)) as Texture;
				nicon.width = listSprite[(int)eUISprite.spr_u_item].width;
				nicon.height = listSprite[(int)eUISprite.spr_u_item].height;

				listSprite[(int)eUISprite.spr_u_item].enabled = false;
			}
			//ITEM_ATLAS에서 읽는 아이템
			else
			{
				// Removes any UITexture left by an earlier texture-type item on this widget, since
				// SetItemInfo can run again on it; Destroy takes effect at the end of the frame.
				if (listSprite[(int)eUISprite.spr_u_item].gameObject.GetComponent<UITexture>() != null)
				{
					UnityEngine.Object.Destroy(listSprite[(int)eUISprite.spr_u_item].gameObject.GetComponent<UITexture>());
				}

				listSprite[(int)eUISprite.spr_u_item].enabled = true;
				listSprite[(int)eUISprite.spr_u_item].spriteName = itemImgName;
			}

			listSprite[(int)eUISprite.spr_u_itemframe].spriteName = itemImgBGName; // 아이템 프레임
			listLabel[(int)eUILabel.label_u_itemcount].text = GetItemCountFromPackageInfo().ToString();


			//셔플아이템 - isCash를 체크해서 셋팅
			if (retValue_Shop[0].Equals("cash"))
			{
				// Cash items use the cash frame and cash labels, and they are locked while the
				// shop manager reports that IAP is not initialised.
				isCash = true;

				// IAP 테이블이 준비되어있지 않아 표시 못했음
				iapCantBuy = !ShopManager.IAPInit;
				if (iapCantBuy)
					listObj[(int)eUIObj.obj_u_iaplock].SetActive(true);
				else
					listObj[(int)eUIObj.obj_u_iaplock].SetActive(false);

				// UIButton - WA 콜라이더 크기에 액자 트윈을 붙이지 못함
				gameObject.GetComponent<UIButton>().tweenTarget = listObj[(int)eUIObj.obj_u_cashframe];

				listObj[(int)eUIObj.obj_u_cashframe].SetActive(true);
				listObj[(int)eUIObj.obj_u_nocashframe].SetActive(false);

				listLabel[(int)eUILabel.label_u_name_cash].text = itemName;

				//할인중이면
				if (shopItem.sale_price != 0)
				{
					// A nonzero sale_price is the price in effect: with currency_price 1000 and
					// sale_price 800, the original label shows 1000, the price label shows 800,
					// and price becomes 800 for the buy popup.
					listLabel[(int)eUILabel.label_u_originprice_cash].gameObject.SetActive(true);
					listLabel[(int)eUILabel.label_u_originprice_cash].text = shopItem.currency_price.ToString();
					listLabel[(int)eUILabel.label_u_price_cash].text = shopItem.sale_price.ToString();
					price = shopItem.sale_price;
				}
				else
				{
					listLabel[(int)eUILabel.label_u_originprice_cash].gameObject.SetActive(false);
					listLabel[(int)eUILabel.label_u_price_cash].text = shopItem.currency_price.ToString();
					price = shopItem.currency_price;
				}

				// financeImgName is passed on to the buy popup.
				financeImgName = retValue_Shop[1];
				listSprite[(int)eUISprite.spr_u_finance_cash].spriteName = retValue_Shop[1];
			}
			else
			{
				// Non-cash items reset both cash-only states, so a widget reused from a cash item
				// is not left locked.
				isCash = false;
				iapCantBuy = false;
				listObj[(int)eUIObj.obj_u_iaplock].SetActive(false);

				// UIButton - WA 콜라이더 크기에 액자 트윈을 붙이지 못함
				gameObject.GetComponent<UIButton>().tweenTarget = listObj[(int)eUIObj.obj_u_nocashframe];

				listObj[(int)eUIObj.obj_u_cashframe].SetActive(false);
				listObj[(int)eUIObj.obj_u_nocashframe].SetActive(true);

				listLabel[(int)eUILabel.label_u_name_nocash].text = itemName;

				//할인중이면
				if (shopItem.sale_price != 0)
				{
					listLabel[(int)eUILabel.label_u_originprice_nocash].gameObject.SetActive(true);
					listLabel[(int)eUILabel.label_u_originprice_nocash].text = shopItem.currency_price.ToString();
					listLabel[(int)eUILabel.label_u_price_nocash].text = shopItem.sale_price.ToString();
					price = shopItem.sale_price;
				}
				else
				{
					listLabel[(int)eUILabel.label_u_originprice_nocash].gameObject.SetActive(false);
					listLabel[(int)eUILabel.label_u_price_nocash].text = shopItem.currency_price.ToString();
					price = shopItem.currency_price;
				}

				financeImgName = retValue_Shop[1];
				listSprite[(int)eUISprite.spr_u_finance_nocash].spriteName = retValue_Shop[1];
			}

			// All badges start hidden so a reused widget drops the badges of its previous item;
			// the branches below turn on at most one.
			listObj[(int)eUIObj.obj_u_hot].SetActive(false);
			listObj[(int)eUIObj.obj_u_limited].SetActive(false);
			listObj[(int)eUIObj.obj_u_event].SetActive(false);
			listObj[(int)eUIObj.obj_u_new].SetActive(false);
			listObj[(int)eUIObj.obj_u_soldout].SetActive(false);

			// Reset on every call; only a limited item with no purchases left sets it.
			limitedCantBuy = false;
			//기간제한
			if (shopItem.is_limited == 1)
			{
				listObj[(int)eUIObj.obj_u_limited].SetActive(false); // 기간제한 리본 // 매진으로 덮어씌우기 위해

				// Shows remaining purchases against the limit, e.g. canBuyCount 2 and
				// limited_quantity 3 put 2 and 3 in the two labels.
				listLabel[(int)eUILabel.label_u_limited1].gameObject.SetActive(true);
				listLabel[(int)eUILabel.label_u_limited1].text = shopItem.canBuyCount.ToString();
				listLabel[(int)eUILabel.label_u_limited2].text = shopItem.limited_quantity.ToString();

				string strCycle = string.Empty;
				// A cycle other than day, week or month leaves the cycle label empty.
				switch (shopItem.limited_cycle)
				{
					case (int)StoreCycle.day:
						strCycle = Localization.Get("ui_1244");
						break;

					case (int)StoreCycle.week:
						strCycle = Localization.Get("ui_1245");
						break;

					case (int)StoreCycle.month:
						strCycle = Localization.Get("ui_945");
						break;
				}
				listLabel[(int)eUILabel.label_u_limited_cycle].text = strCycle;

				if (shopItem.canBuyCount == 0)
				{
					// canBuyCount 0 shows the sold-out cover and makes the click handler return
					// early.
					listObj[(int)eUIObj.obj_u_soldout].SetActive(true);
					limitedCantBuy = true;
				}
			}
			else
			{
				// Event shop items get the event badge; other unlimited items hide the limit count
				// and take a hot or new badge from label, or no badge for any other value.
				if (shopItem.shop_type == "event_shop")
				{
					listObj[(int)eUIObj.obj_u_event].SetActive(true);
				}
				else
				{
					listLabel[(int)eUILabel.label_u_limited1].gameObject.SetActive(false);

					switch (shopItem.label)
					{
						case "hot":
							listObj[(int)eUIObj.obj_u_hot].SetActive(true);
							break;

						case "new":
							listObj[(int)eUIObj.obj_u_new].SetActive(true);
							break;
					}
				}
			}
		}
	}
}
