/*
 * Shows the purchase confirmation popup for package items, listing what the package contains and
 * how many of each it grants. Awake binds UI objects by name prefix, wires the buttons and listens
 * for Msg_PopupOpen_ShopBuying messages flagged as package and not probability. Each match opens
 * the view and starts ShowPopupInfo. That coroutine waits for the shop's item arrangement, stores
 * the message, builds the content list from package_info, and sets the payment icon, price and
 * prompt. Confirming reads the stored message and hands it to the shop page manager's cash or
 * regular buying path.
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

	public partial class Popup_Buying_Package : MonoBehaviour
	{
		private ScrollItemListManager scrollManager;

		// 상점 페이지에 대한 접근.
		private Page_Shop_Manager shopManager;
		/// <summary>
		/// Resolved lazily from the scene's page manager and cached; a null result is looked up
		/// again on the next access.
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
		/// Written by ShowPopupInfo after its wait; the OK handler uses it, so it holds the latest
		/// message that got past the wait.
		/// </summary>
		private Msg_PopupOpen_ShopBuying shopBuyingInfo;
		private List<ShopPackageInItem> listPackageItem = new List<ShopPackageInItem>();

		/// <summary>
		/// InitUIObj fills these lists; the eUI enums below give the index of each element.
		/// </summary>
		private List<UIButton> listBtn = new List<UIButton>();
		private List<UILabel> listLabel = new List<UILabel>();
		private List<GameObject> listObj = new List<GameObject>();
		private List<UITexture> listTexture = new List<UITexture>();
		private List<UISprite> listSprite = new List<UISprite>();
		private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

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

		private void Awake()
		{
			// Must come before TreatBtnClick and the scrollManager lookup, which both index the
			// lists this call fills.
			InitUIObj();
			TreatBtnClick();
			scrollManager = listObj[((int)eUIObj.obj_p_scroll)].GetComponent<ScrollItemListManager>();

			// 결제 확인 팝업.
			MessageBroker.Default.Receive<Msg_PopupOpen_ShopBuying>()
			.TakeUntilDestroy(this)
			.Where(_x => (_x.isProbability == false && _x.isPackage == true))
			.Subscribe(_x =>
			{
				// The coroutine fills the view later; the view itself is shown right away.
				StartCoroutine(ShowPopupInfo(_x));

				listObj[((int)(eUIObj.obj_p_view))].SetActive(true);
			});
		}

		private IEnumerator ShowPopupInfo(Msg_PopupOpen_ShopBuying Info)
		{
			WaitForSeconds w = new WaitForSeconds(0.1f);
			// Polls every 0.1 s until the shop page reports its items arranged; nothing is stored
			// or drawn before then.
			while (ShopManager.isCompleteRefreshItemArrange == false)
			{
				yield return w;
			}

			shopBuyingInfo = Info;

			int PackageIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select package_idx from item_info where idx=" + Info.idx);
			// With a package_idx of zero the content list is not rebuilt, and only the payment
			// icon, price and prompt are updated.
			if (PackageIdx != 0)
			{
				string qury = "select product_1_type, product_1_idx, product_1_value, product_2_type, product_2_idx, product_2_value, product_3_type, product_3_idx, product_3_value, product_4_type, product_4_idx, product_4_value, product_5_type, product_5_idx, product_5_value, product_6_type, product_6_idx, product_6_value, product_7_type, product_7_idx, product_7_value, product_8_type, product_8_idx, product_8_value, product_9_type, product_9_idx, product_9_value, product_10_type, product_10_idx, product_10_value from package_info where idx =" + PackageIdx;
				List<long> listReturn = new List<long>();
				// Ten slots of type, idx and value arrive as one flat list of 30 longs.
				SQLMainLobbyQuery.GetSQLData(qury, ref listReturn);

				listPackageItem.Clear();
				for (int i = 0; i < 10; i++)
				{
					// Empty slots have type 0 and are skipped, so listPackageItem keeps only
					// filled slots in slot order; with slots 1 and 3 filled it holds two entries.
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

				// Unlike Popup_Buying, no idx 100 entry is removed here, so every filled slot is
				// shown.
				int CrewIdx = SQLMainLobbyQuery.GetSQLData_One_ToInt("select idx from reward_info where title='crew'");

				// 아이템 종류 개수만큼 생성.
				for (int i = 0; i < listPackageItem.Count; i++)
				{
					PrefabBuyItemInfo itemInfo = new PrefabBuyItemInfo();
					// The amount the package grants is shown instead of the owned count, so
					// useHave is false.
					itemInfo.getCount = listPackageItem[i].count;
					itemInfo.isCrew = listPackageItem[i].type == CrewIdx ? true : false;
					itemInfo.useHave = false;
					itemInfo.idx = listPackageItem[i].idx;
					itemInfo.type = listPackageItem[i].type;

					String name = string.Empty;
					SQLMainLobbyQuery.GetRewardImgNText(listPackageItem[i].type, listPackageItem[i].idx, out name, out itemInfo.imgName, out itemInfo.imgBGName, out itemInfo.imgType);

					// Each row gets its index and the total count, so the scroll manager can
					// centre the whole set.
					scrollManager.CreatePosNItem_AlignCenter(itemInfo, i, listPackageItem.Count);
				}
			}

			// 결제 아이콘
			if (Info.isCash)
			{
				// dmm
				if (Info.financeImgName == "dmm")
				{
					// dmm uses its own object, so both finance sprites are hidden.
					listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(true);
					listSprite[((int)eUISprite.spr_p_finance_cash)].gameObject.SetActive(false);
					listSprite[((int)eUISprite.spr_p_finance_nocash)].gameObject.SetActive(false);
				}
				else
				{
					listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(false);
					listSprite[((int)eUISprite.spr_p_finance_cash)].gameObject.SetActive(true);
					listSprite[((int)eUISprite.spr_p_finance_cash)].spriteName = Info.financeImgName;
					listSprite[((int)eUISprite.spr_p_finance_nocash)].gameObject.SetActive(false);
				}
			}
			else
			{
				listObj[((int)eUIObj.obj_p_finance_dmm)].SetActive(false);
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
			// Descendants whose names begin with a known prefix; the enumeration order decides
			// each element's index.
			var searchObj = gameObject.Descendants()
							.Where(
				x => x.name.StartsWith("btn_p_") ||
				x.name.StartsWith("label_p_") ||
				x.name.StartsWith("obj_p_") ||
				x.name.StartsWith("spr_p_") ||
				x.name.StartsWith("tex_p") ||
				x.name.StartsWith("pgs_p_"));

			// The lists start empty so that indexes line up with enum values from zero.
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
					// A missing UIButton still adds an entry, which keeps later indexes aligned.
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
			// Each button uses ThrottleFirst with 0.5 s, ignoring repeat clicks within that
			// window.
			listBtn[((int)(eUIBtn.btn_p_cancel))].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				listObj[((int)(eUIObj.obj_p_view))].SetActive(false);
			});

			// No behaves like Cancel: it only hides the view.
			listBtn[((int)eUIBtn.btn_p_no)].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				listObj[((int)(eUIObj.obj_p_view))].SetActive(false);
			});

			listBtn[((int)eUIBtn.btn_p_ok)].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(
				_x =>
			{
				// Hides the view, then routes the stored message by isCash to ProcessBuyingCash or
				// ProcessBuying.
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
