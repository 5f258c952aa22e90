/*
 * Shows a purchase confirmation popup for plain shop items, those that are neither package nor
 * probability purchases, and passes a confirmed purchase to the shop page manager. Awake binds UI
 * elements by name, wires the buttons and subscribes to Msg_PopupOpen_ShopBuying. Each matching
 * message opens the view and starts ShowPopupInfo. That coroutine waits until the shop has
 * finished arranging its items, then stores the message for the OK handler. It fills the scroll
 * list from the item's package contents, if any, and sets the payment icon, price and question
 * text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;
namespace talnorio.Mainlobby
{
	/// <summary>
	/// One product slot of a package: the type, idx and value read from one column triple of
	/// package_info.
	/// </summary>
	public class ShopPackageInItem
	{
		public long type, idx, count;
	}
	public partial class Popup_Buying : MonoBehaviour
	{
		/// <summary>
		/// Taken from the obj_p_scroll object in Awake; it builds the item rows shown in the popup.
		/// </summary>
		private ScrollItemListManager scrollManager;

		// 상점 페이지에 대한 접근.
		private Page_Shop_Manager shopManager;
		/// <summary>
		/// Looks up the shop page manager on first use and caches it; if the lookup or the cast
		/// gives null, the next access tries again.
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

		/// <summary>
		/// Set by ShowPopupInfo once the shop is ready; the OK handler reads it to choose the
		/// purchase path.
		/// </summary>
		private Msg_PopupOpen_ShopBuying shopBuyingInfo;
		private List<ShopPackageInItem> listPackageItem = new List<ShopPackageInItem>();

		/// <summary>
		/// Filled by InitUIObj; each list is indexed by the matching eUI enum, so an element's
		/// position must equal its enum value.
		/// </summary>
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

		/// <summary>
		/// Values are list indexes, so they must follow the order in which InitUIObj meets the
		/// btn_p_ objects.
		/// </summary>
		private enum eUIBtn
		{
			btn_p_ok = 0,
			btn_p_no = 1,
			btn_p_cancel = 2,
		}
		private enum eUILabel
		{
			label_p_ask = 0,
			label_p_price = 1,
		}
		private enum eUIObj
		{
			obj_p_view = 0,
			obj_p_finance_dmm = 1,
			obj_p_scroll = 2,
		}
		private enum eUISprite
		{
			spr_p_finance_nocash = 0,
			spr_p_finance_cash = 1,
		}

		/// <summary>
		/// InitUIObj has to run first, because TreatBtnClick and the scrollManager lookup index
		/// into the lists it fills.
		/// </summary>
		private void Awake()
		{
			InitUIObj();
			TreatBtnClick();
			scrollManager = listObj[((int)eUIObj.obj_p_scroll)].GetComponent<ScrollItemListManager>();

			MessageBroker.Default.Receive<Msg_PopupOpen_ShopBuying>()
			.TakeUntilDestroy(this)
			.Where(_x => _x.isProbability == false && _x.isPackage == false)
			.Subscribe(_x =>
			{
				StartCoroutine(ShowPopupInfo(_x));

				// The view turns on at once, before the coroutine fills it, since the coroutine
				// may still be waiting for the shop.
				listObj[((int)(eUIObj.obj_p_view))].SetActive(true);
			});
		}

		private IEnumerator ShowPopupInfo(Msg_PopupOpen_ShopBuying Info)
		{
			// One WaitForSeconds is reused, so the shop flag is polled every 0.1 seconds without a
			// new allocation each time.
			WaitForSeconds w = new WaitForSeconds(0.1f);
			while (ShopManager.isCompleteRefreshItemArrange == false)
			{
				yield return w;
			}

			shopBuyingInfo = Info;

			// A zero package_idx means there are no contents to list, and the whole scroll part is
			// skipped.
			int PackageIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + Info.idx);
			if (PackageIdx != 0)
			{
				string qury = "select product_1_type, product_1_idx, product_1_value, product_2_type, product_2_idx, product_2_value, product_3_type, product_3_idx, product_3_value, product_4_type, product_4_idx, product_4_value, product_5_type, product_5_idx, product_5_value, product_6_type, product_6_idx, product_6_value, product_7_type, product_7_idx, product_7_value, product_8_type, product_8_idx, product_8_value, product_9_type, product_9_idx, product_9_value, product_10_type, product_10_idx, product_10_value from package_info where idx =" + PackageIdx;
				List<long> listReturn = new List<long>();
				// The query returns 30 values, three per slot; listReturn must hold at least 30
				// entries for the loop below.
				SQLMainLobbyQuery.GetSQLData(qury, ref listReturn);

				listPackageItem.Clear();
				for (int i = 0; i < 10; i++)
				{
					// A zero type marks an empty slot. Example: slot i = 2 reads type, idx and
					// count from listReturn[6], [7] and [8].
					if (listReturn[i * 3] == 0) { continue; }
					ShopPackageInItem item = new ShopPackageInItem();
					item.type = listReturn[i * 3];
					item.idx = listReturn[i * 3 + 1];
					item.count = listReturn[i * 3 + 2];

					listPackageItem.Add(item);
				}

				// 스크롤 위치 초기화
				scrollManager.InitScroll();

				// 위치 정해질 때까지 기다림
				yield return new WaitForEndOfFrame();

				// Items whose type equals this reward_info idx are flagged as crew for the row
				// prefab.
				int CrewIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from reward_info where title='crew'");

				// 구입제한 해제과 같이 필요없는 정보가 들어가있다면 제거
				for (int i = listPackageItem.Count - 1; i >= 0; i--)
				{
					// Scanning from the end and breaking after the first hit removes at most one
					// entry, the last one whose idx is 100.
					if (listPackageItem[i].idx == 100)
					{
						listPackageItem.RemoveAt(i);
						break;
					}
				}

				// 아이템 종류 개수만큼 생성.
				for (int i = 0; i < listPackageItem.Count; i++)
				{
					PrefabBuyItemInfo itemInfo = new PrefabBuyItemInfo();
					// This popup shows how many of each item the player already holds, so useHave
					// is set and haveCount comes from storage.
					itemInfo.haveCount = ShopManager.GetItemStorageCount(listPackageItem[i].type, listPackageItem[i].idx);
					itemInfo.isCrew = listPackageItem[i].type == CrewIdx ? true : false;
					itemInfo.useHave = true;
					itemInfo.idx = listPackageItem[i].idx;
					itemInfo.type = listPackageItem[i].type;

					String name = string.Empty;
					SQLMainLobbyQuery.GetRewardImgNText(listPackageItem[i].type, listPackageItem[i].idx, out name, out itemInfo.imgName, out itemInfo.imgBGName, out itemInfo.imgType);

					// The index and total count let the scroll manager centre the row; with 3
					// items the rows get indexes 0, 1 and 2 of 3.
					scrollManager.CreatePosNItem_AlignCenter(itemInfo, i, listPackageItem.Count);
				}
			}

			// 결제 아이콘
			if (Info.isCash)
			{
				// dmm
				if (Info.financeImgName == "dmm")
				{
					// In the dmm case a dedicated object replaces both sprites, so both sprite
					// icons are hidden.
					listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(true);
					listSprite[((int)eUISprite.spr_p_finance_cash)].gameObject.SetActive(false);
					listSprite[((int)eUISprite.spr_p_finance_nocash)].gameObject.SetActive(false);
				}
				else
				{
					listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(false);
					listSprite[((int)eUISprite.spr_p_finance_cash)].gameObject.SetActive(true);
					// Any other cash method shows the cash sprite with the message's image name.
					listSprite[((int)eUISprite.spr_p_finance_cash)].spriteName = Info.financeImgName;
					listSprite[((int)eUISprite.spr_p_finance_nocash)].gameObject.SetActive(false);
				}
			}
			else
			{
				listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(false);
				// Non-cash payments show the nocash sprite with the message's image name.
				listSprite[((int)eUISprite.spr_p_finance_nocash)].gameObject.SetActive(true);
				listSprite[((int)eUISprite.spr_p_finance_nocash)].spriteName = Info.financeImgName;
				listSprite[((int)eUISprite.spr_p_finance_cash)].gameObject.SetActive(false);
			}

			// 금액
			listLabel[((int)eUILabel.label_p_price)].text = Info.price.ToString();

			// 구매 확인
			listLabel[((int)eUILabel.label_p_ask)].text = MainLobbyUtilManager.Instance.
			GetReplaceString("ui_1257", "ui_text", new string[] { Info.itemName });
		}

		private void InitUIObj()
		{
			// Collects every descendant whose name starts with one of the prefixes; the order in
			// which they are yielded sets each element's list index.
			var searchObj = gameObject.Descendants()
							.Where(
				x => x.name.StartsWith("btn_p_") ||
				x.name.StartsWith("label_p_") ||
				x.name.StartsWith("obj_p_") ||
				x.name.StartsWith("spr_p_") ||
				x.name.StartsWith("tex_p") ||
				x.name.StartsWith("pgs_p_"));

			// Clearing first keeps the indexes starting at zero if this runs again.
			listBtn.Clear();
			listLabel.Clear();
			listObj.Clear();
			listSprite.Clear();
			listProgressBar.Clear();
			listTexture.Clear();

			foreach (var _search in searchObj)
			{
				if (_search.name.StartsWith("btn_p_"))
				{
					if (_search.name != ((eUIBtn)listBtn.Count).ToString())
					{
					}
					// The GetComponent result is added as returned, so an object without a
					// UIButton still takes up its index slot.
					UIButton component = _search.GetComponent<UIButton>();
					listBtn.Add(component);
				}
				else if (_search.name.StartsWith("label_p_"))
				{
					if (_search.name != ((eUILabel)listLabel.Count).ToString())
					{
					}
					UILabel component = _search.GetComponent<UILabel>();
					listLabel.Add(component);
				}
				else if (_search.name.StartsWith("obj_p_"))
				{
					if (_search.name != ((eUIObj)listObj.Count).ToString())
					{
					}
					GameObject component = _search;
					listObj.Add(component);
				}
				else if (_search.name.StartsWith("spr_p_"))
				{
					if (_search.name != ((eUISprite)listSprite.Count).ToString())
					{
					}
					UISprite component = _search.GetComponent<UISprite>();
					listSprite.Add(component);
				}
				else if (_search.name.StartsWith("tex_p"))
				{
					if (_search.name != ((eUITexture)listTexture.Count).ToString())
					{
					}
					UITexture component = _search.GetComponent<UITexture>();
					listTexture.Add(component);
				}
				else if (_search.name.StartsWith("pgs_p_"))
				{
					if (_search.name != ((eUIProgress)listProgressBar.Count).ToString())
					{
					}
					UIProgressBar component = _search.GetComponent<UIProgressBar>();
					listProgressBar.Add(component);
				}
			}

		}

		private void TreatBtnClick()
		{
			// ThrottleFirst passes the first click and drops further clicks for 0.5 seconds, so a
			// double tap triggers one action.
			listBtn[((int)(eUIBtn.btn_p_cancel))].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				listObj[((int)(eUIObj.obj_p_view))].SetActive(false);
			});

			// Cancel and No both only hide the view; no purchase is made.
			listBtn[((int)eUIBtn.btn_p_no)].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				listObj[((int)(eUIObj.obj_p_view))].SetActive(false);
			});

			listBtn[((int)eUIBtn.btn_p_ok)].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				// The view is hidden before the purchase call; shopBuyingInfo.isCash picks
				// ProcessBuyingCash or ProcessBuying.
				listObj[((int)(eUIObj.obj_p_view))].SetActive(false);
				if (shopBuyingInfo.isCash)
				{
					ShopManager.ProcessBuyingCash(shopBuyingInfo);
				}
				else
				{
					ShopManager.ProcessBuying(shopBuyingInfo);
				}
			});
		}

	}
}
