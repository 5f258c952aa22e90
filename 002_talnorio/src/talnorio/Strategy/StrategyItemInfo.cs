/*
 * Shows a popup describing a currency or an item, filled by Refresh from the local SQLite tables
 * in the current localization language. Type 1 reads currency_info and uses fixed frame sprites.
 * Type 2 reads item_info, then looks up the frame sprites for the item's grade in item_grade_info.
 * Any other type leaves the popup contents unchanged. The OK and close buttons both just hide the
 * popup.
 */
using System;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
	public class StrategyItemInfo : MonoBehaviour
	{
		[SerializeField]
		private UILabel title;
		[SerializeField]
		private GameObject closeBtn;
		[SerializeField]
		private GameObject okBtn;
		[SerializeField]
		private UILabel itemTitle;
		[SerializeField]
		private UISprite itemImg;
		[SerializeField]
		private UISprite titleImg;
		[SerializeField]
		private UISprite backImg;
		[SerializeField]
		private UILabel des;

		public void Awake()
		{
			// Both buttons ignore clicks while their UIButton is disabled and accept at most one
			// click per 0.5 seconds.
			okBtn.OnClickAsObservable().Where(_ => okBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				gameObject.SetActive(false);
			});

			closeBtn.OnClickAsObservable().Where(_ => closeBtn.GetComponent<UIButton>().enabled).ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_ => {
				gameObject.SetActive(false);
			});

			// The item title is clamped to one line with an ellipsis, so long names are cut off
			// instead of growing the label.
			itemTitle.overflowMethod = UILabel.Overflow.ClampContent;
			itemTitle.overflowEllipsis = true;
			itemTitle.maxLineCount = 1;
		}

		/// <summary>
		/// type selects the source table, 1 for currency and 2 for item, and _idx is the row idx in
		/// that table.
		/// </summary>
		public void Refresh(int type, long _idx)
		{
			switch(type)
			{
				case 1:
					const string queryCurrencyImageProperty = "img";
					const string queryCurrencyNameProperty = "name";
					const string queryCurrencyDescriptionProperty = "des";
					
					var language = Localization.language;
					// The name and the description are separate text codes, each resolved through
					// its own join on currency_text; the language code picks the column.
					var queryCurrencyText = "SELECT i." + queryCurrencyImageProperty +
					                        ", t1." + language + " AS " + queryCurrencyNameProperty +
					                        ", t2." + language + " AS " + queryCurrencyDescriptionProperty +
					                        " FROM currency_info AS i" +
					                        " LEFT JOIN currency_text AS t1 ON i.name = t1.code" +
					                        " LEFT JOIN currency_text AS t2 ON i.content = t2.code" +
					                        " WHERE i.idx = " + _idx;
					var queryCurrencyOutput = Singleton<SqliteDBMgr>.Instance.Execute(queryCurrencyText);
					
					itemTitle.text = queryCurrencyOutput[0][queryCurrencyNameProperty].ToString();
					des.text = queryCurrencyOutput[0][queryCurrencyDescriptionProperty].ToString();
					itemImg.spriteName = queryCurrencyOutput[0][queryCurrencyImageProperty].ToString();
					// The popup title and the item title show the same name.
					title.text = queryCurrencyOutput[0][queryCurrencyNameProperty].ToString();

					titleImg.spriteName = "Item_LineFrame04";
					backImg.spriteName = "Item_Frame04";
					
					break;
				case 2:
					const string queryItemImageProperty = "img";
					const string queryItemGradeProperty = "grade";
					const string queryItemNameProperty = "name";
					const string queryItemDescriptionProperty = "des";
					
					// language was declared in case 1, but the switch body is one scope, so case 2
					// assigns it again because case 1's assignment never ran.
					language = Localization.language;
					var queryItemText = "SELECT i." + queryItemImageProperty +
					                    ", i." + queryItemGradeProperty +
					                    ", t1." + language + " AS " + queryItemNameProperty +
					                    ", t2." + language + " AS " + queryItemDescriptionProperty +
					                    " FROM item_info AS i" +
					                    " LEFT JOIN item_text AS t1 ON i.name = t1.code" +
					                    " LEFT JOIN item_text AS t2 ON i.content = t2.code" +
					                    " WHERE i.idx = " + _idx;
					var queryItemOutput = Singleton<SqliteDBMgr>.Instance.Execute(queryItemText);
					
					itemTitle.text = queryItemOutput[0][queryItemNameProperty].ToString();
					des.text = queryItemOutput[0][queryItemDescriptionProperty].ToString();
					itemImg.spriteName = queryItemOutput[0][queryItemImageProperty].ToString();
					title.text = queryItemOutput[0][queryItemNameProperty].ToString();

					const string queryItemGradeInfoGradeNameFrameProperty = "grade_nameFrame";
					const string queryItemGradeInfoGradeIconFrameProperty = "grade_iconFrame";
					
					// The grade from the first query picks the row of item_grade_info; for
					// example, an item with grade 3 gets the name frame and icon frame stored for
					// grade_num 3.
					var queryItemGradeInfoText = "SELECT " + queryItemGradeInfoGradeNameFrameProperty +
					                             ", " + queryItemGradeInfoGradeIconFrameProperty +
					                             " FROM item_grade_info" +
					                             " WHERE grade_num = " + queryItemOutput[0][queryItemGradeProperty].ToString();
					var queryItemGradeInfoOutput = Singleton<SqliteDBMgr>.Instance.Execute(queryItemGradeInfoText);
					
					titleImg.spriteName = queryItemGradeInfoOutput[0][queryItemGradeInfoGradeNameFrameProperty].ToString();
					backImg.spriteName = queryItemGradeInfoOutput[0][queryItemGradeInfoGradeIconFrameProperty].ToString();
					
					break;
			}
		}
	}
}
