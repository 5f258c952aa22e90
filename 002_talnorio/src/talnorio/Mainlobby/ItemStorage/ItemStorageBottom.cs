/*
 * Drives the bottom bar of the item storage screen. It swaps between a single-select layout, which
 * shows only the select button, and a multi-select layout with sell, auto-select and back buttons.
 * It also shows a slot count for the current tab, read from the item_storage JSON in
 * databox.Core.data. Init must run before any click, because every handler and ChangeSelectType
 * call into the ItemStorageMain controller it stores. Each mode change also tells the controller
 * which UseType the current tab maps to and which select type is now active.
 */
using System;
using UnityEngine;
using UniRx.Triggers;
using UniRx;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace talnorio.Mainlobby.ItemStorage
{
	public class ItemStorageBottom : MonoBehaviour
	{
        [SerializeField] private GameObject sellBtn;
        [SerializeField] private GameObject autoSelectBtn;
        [SerializeField] private GameObject backBtn;
        [SerializeField] private GameObject selectBtn;

		[SerializeField] private UILabel cnt;

		ItemStorageMain ctrl;
		TabType tabType;
		SelectType selectType;

		public void Awake()
		{
            // Each button stream passes a click only while its UIButton is enabled. ThrottleFirst
            // lets the first click through, then drops further clicks for 0.5 seconds, so a double
            // tap sells or auto-selects once.
            sellBtn.OnClickAsObservable().Where(_ => sellBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
				ctrl.OnSellItems();
            });
            autoSelectBtn.OnClickAsObservable().Where(_ => autoSelectBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                ctrl.OnAutoSelectItems();
            });
            backBtn.OnClickAsObservable().Where(_ => backBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
				ChangeSelectType(SelectType.One);
            });
            selectBtn.OnClickAsObservable().Where(_ => selectBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
				ChangeSelectType(SelectType.Multi);
            });
		}

		public void Init(ItemStorageMain _ctrl)
		{
			ctrl = _ctrl;
            // Refresh runs first so that tabType is set before ChangeSelectType looks it up in
            // ItemStorageDef.useTypeList. ctrl is assigned above because ChangeSelectType calls
            // into it.
            Refresh(TabType.Material);
			ChangeSelectType(SelectType.One);
		}
		
		public void ChangeSelectType(SelectType _type)
		{
			selectType = _type;
			switch (selectType)
		    {
		        case SelectType.One:
			        sellBtn.SetActive(false);
			        autoSelectBtn.SetActive(false);
			        backBtn.SetActive(false);
			        selectBtn.SetActive(true);
			        break;
		        case SelectType.Multi:
			        sellBtn.SetActive(true);
			        autoSelectBtn.SetActive(true);
			        backBtn.SetActive(true);
			        selectBtn.SetActive(false);
			        break;
				default:
					break;
			}

			// The dictionary indexer throws for a tab type that is not in useTypeList, which holds
			// only Material, Reinforce and Consumption.
			ctrl.OnItemInfoType(ItemStorageDef.useTypeList[tabType]);
			ctrl.OnChangeSelectType(_type);
		}

		public void Refresh()
		{
			// Re-reads the counts for the tab last passed in, from freshly parsed storage JSON.
			Refresh(tabType);
		}
		public void Refresh(TabType _type)
		{
			tabType = _type;
			switch (tabType)
			{
				case TabType.Material:
				{
					var storageJObj = JObject.Parse(databox.Core.data["item_storage"].Value);
					var materialList = storageJObj["material"]["list"] as JArray;

					// Shows used slots over capacity, e.g. a list of 5 entries with max_slot 20
					// gives "5/20".
					cnt.text = materialList.Count() + "/" + storageJObj["material"].Value<string>("max_slot");
					break;
				}
				case TabType.Consumption:
                {
					var storageJObj = JObject.Parse(databox.Core.data["item_storage"].Value);
					var consumptionList = storageJObj["expendable"]["list"] as JArray;

					cnt.text = consumptionList.Count() + "/" + storageJObj["expendable"].Value<string>("max_slot");
                    break;
                }
				case TabType.Reinforce:
                {
					var storageJObj = JObject.Parse(databox.Core.data["item_storage"].Value);
					var hyugaList = storageJObj["hyuga"]["list"] as JArray;
					var enhancementList = storageJObj["enhancement"]["list"] as JArray;
					var reinforcementList = storageJObj["reinforcement"]["list"] as JArray;

					// This tab shows no capacity: the label is the sum of three lists, e.g. 2
					// hyuga, 3 enhancement and 1 reinforcement entries give "6".
					cnt.text = (hyugaList.Count() + enhancementList.Count() + reinforcementList.Count()).ToString();
                    break;
                }
				default :
					break;
			}
		}
	}
}
