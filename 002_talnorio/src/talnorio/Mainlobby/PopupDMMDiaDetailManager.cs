/*
 * Shows a popup with diamond totals taken from the lobby's server finance data, plus a wrapped
 * scroll list of purchased-diamond entries. Awake collects labels and buttons by name prefix,
 * subscribes to MsgShowDMMDiaDetail and hooks the wrap content's item callback. Each message
 * toggles the view, then refreshes the labels and the list bounds. UIWrapContent then calls
 * OnInitiallizeItem for each slot, and that method reads from the listPurchaseDia cached by
 * SetPopupInfo.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using System.Linq;
using System;
using System.Collections.Generic;

namespace talnorio.Mainlobby
{
	public class MsgShowDMMDiaDetail
	{
		public bool isShow;
	}
	/// <summary>
	/// Popup f DMM dia detal manager.
	/// </summary>
	public class PopupDMMDiaDetalManager : MonoBehaviour
	{
		private List<UILabel> listLabel = new List<UILabel>();
		private List<UIButton> listBtn = new List<UIButton>();
		private GameObject objView;
		/// <summary>
		/// Number of slots visible without scrolling; with this many entries or fewer, wrapping and
		/// scrolling stay off.
		/// </summary>
		private readonly int COUNT_MAX_SLOT = 3;
		private enum eUIButton
		{
			btn_p_close = 0,
			btn_p_ok
		}
		private enum eUILabel
		{
			label_p_dia_total = 0,
			label_p_dia_free,
			label_p_dia_purchase,
		}
		[SerializeField]
		private UIWrapContent wrapContents;
		[SerializeField]
		private UIScrollView scrollView;
		[SerializeField]
		private List<ScrollItemDMMDiaInfo> listSlot = new List<ScrollItemDMMDiaInfo>();
		private List<Finance.PurchasedDiamondInfo> listPurchaseDia;

		private void Awake()
		{
			InitUIObj();
			TreatMessage();
			TreatBtnClick();

			wrapContents.onInitializeItem = new UIWrapContent.OnInitializeItem(OnInitiallizeItem);
		}

		/// <summary>
		/// Inis the user interfce object.
		/// </summary>
		private void InitUIObj()
		{
			objView = gameObject.Child("obj_p_view");
			// List positions follow descendant order, so the eUIButton and eUILabel values only
			// line up if the children appear in that order.
			var listObj = objView.Descendants()
							.Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_"))
							;

			listLabel.Clear();
			listBtn.Clear();

			foreach (var item in listObj)
			{
				if (item.name.StartsWith("btn_p_"))
				{
					var uiButton = item.GetComponent<UIButton>();
					listBtn.Add(uiButton);
				}
				else if (item.name.StartsWith("label_p_"))
				{
					var label = item.GetComponent<UILabel>();
					listLabel.Add(label);
				}
			}
		}

		/// <summary>
		/// Treats the message.
		/// </summary>
		private void TreatMessage()
		{
			MessageBroker.Default.Receive<MsgShowDMMDiaDetail>()
					.TakeUntilDestroy(this)
					.Subscribe(_x =>
			{
				ShowPopup(_x.isShow);
				// SetPopupInfo runs for hide messages too, so the data refreshes whether or not
				// the view opens.
				SetPopupInfo(_x);
			});
		}

		/// <summary>
		/// Treats the button click.
		/// </summary>
		private void TreatBtnClick()
		{
			// By enum order these are the close and ok buttons, and both only hide the view;
			// ThrottleFirst drops clicks that come within 0.5 s of the last accepted one.
			listBtn[0].OnClickAsObservable()
					.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
					.Subscribe(_x =>
			{
				ShowPopup(false);
			});
			listBtn[1].OnClickAsObservable()
						.ThrottleFirst(TimeSpan.FromSeconds(0.5f))
						.Subscribe(_x =>
			{
				ShowPopup(false);
			});
		}

		/// <summary>
		/// Shows the popup.
		/// </summary>
		/// <param name="isShow">If set to <c>true</c> is show.</param>
		private void ShowPopup(bool isShow)
		{
			objView.SetActive(isShow);
		}

		/// <summary>
		/// Sets the popup info.
		/// </summary>
		private void SetPopupInfo(MsgShowDMMDiaDetail info)
		{
			// With no finance data, the labels and slots keep whatever they showed before.
			if (scene_mainlobby.Instance.server_finance == null) return;

			long diaTotal = scene_mainlobby.Instance.server_finance.diamond;
			long nDiaFree = scene_mainlobby.Instance.server_finance.gained_diamond;
			long nDiaPurchase = scene_mainlobby.Instance.server_finance.purchased_diamond;
			listPurchaseDia = scene_mainlobby.Instance.server_finance.purchased_diamond_infos;

			listLabel[(int)eUILabel.label_p_dia_total].text = diaTotal.ToString();
			listLabel[(int)eUILabel.label_p_dia_free].text = nDiaFree.ToString();
			listLabel[(int)eUILabel.label_p_dia_purchase].text = nDiaPurchase.ToString();

			wrapContents.SortBasedOnScrollMovement();
			scrollView.ResetPosition();


			// A null list hides every slot and leaves the wrap bounds from the previous call.
			if (listPurchaseDia == null)
			{
				for (int i = 0; i < listSlot.Count; i++)
				{
					var slot = listSlot[i];
					if (slot == null) continue;

					slot.gameObject.SetActive(false);
				}

				return;
			}

			int nDiaCount = listPurchaseDia.Count;
			// Indices run from -count to 0, and GetDiaInfo takes the absolute value; with 5
			// entries, realIndex -4 reads entry 4, while -5 is past the end and yields null.
			wrapContents.minIndex = -nDiaCount;
			wrapContents.maxIndex = 0;
			wrapContents.enabled = COUNT_MAX_SLOT < nDiaCount ? true : false;
			scrollView.enabled = COUNT_MAX_SLOT < nDiaCount ? true : false;


		}

		private Finance.PurchasedDiamondInfo GetDiaInfo(int index)
		{
			// The sign is dropped because the wrap range set in SetPopupInfo is negative.
			index = Mathf.Abs(index);
			if (listPurchaseDia == null || listPurchaseDia.Count <= 0 || listPurchaseDia.Count <= index)
				return null;

			return listPurchaseDia[index];
		}

		public void OnInitiallizeItem(GameObject go, int wrapIndex, int realIndex)
		{
			ScrollItemDMMDiaInfo slot = go.GetComponent<ScrollItemDMMDiaInfo>();
			if (slot == null) return;

			slot.SetDiaInfo(realIndex, GetDiaInfo(realIndex));
		}

	}
}
