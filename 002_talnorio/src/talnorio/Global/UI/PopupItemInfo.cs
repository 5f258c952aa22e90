/*
 * Item detail popup filled from MsgInfo messages. The type selects a reward_info row that names
 * the source table, the image kind and the image column, and idx picks the row in that table.
 * Refresh sets the icon texture or sprite, the grade-based frame sprites, and the localized name
 * and description. The OK button closes the popup and then runs OnOk once.
 */
using System;
using arpeggio.OrgNGUI;
using Prime31.ZestKit;
using talnorio.Battle;
using TALNORIO.SQLQuery;
using talnorio.Global.Util;
using UnityEngine;
using UniRx;

namespace talnorio.Global.UI
{
	public class PopupItemInfo : PopupBase<PopupItemInfo>
	{
		protected override void Awake()
		{
			// Subscribed before base.Awake and kept until this object is destroyed, so messages
			// refresh the content whether or not the popup is shown.
			MessageBroker.Default.Receive<MsgInfo>()
				.TakeUntilDestroy(this)
				.Subscribe(_x=>
				{
					Refresh(_x);
				});

			base.Awake();
			// The small name label is clamped to one line with an ellipsis.
			uiNammSmall.overflowMethod = UILabel.Overflow.ClampContent;
			uiNammSmall.overflowEllipsis = true;
			uiNammSmall.maxLineCount = 1;
		}


		public class MsgInfo
		{
			public int idx;
			public int type;
		}
		
		public UITexture uiTexItem;
		public UISprite uiSprItem;

		public UISprite uiSprItemBG;
		public UISprite uiSprItemNameBG;

		public UILabel uiNameBig;
		public UILabel uiNammSmall;

		private void RefreshIcon(MsgInfo _x)
		{
			string name_table  = SelectQR.QRFirst_string("table_name",
				"reward_info",
				"idx=" + _x.type);

			// A "none" result from any of these lookups stops the icon refresh and leaves the
			// previous icon in place.
			if (name_table == "none") return;
			
			string img_type = SelectQR.QRFirst_string("img_type",
				"reward_info",
				"idx=" + _x.type);

			if (img_type == "none") return;
			
			string img = SelectQR.QRFirst_string("img",
				"reward_info",
				"idx=" + _x.type);

			if (img == "none") return;

			// Both the column and the table come from reward_info data, so the image name for idx
			// is read from whichever table the type points to.
			string name_img = SelectQR.QRFirst_string(img,
				name_table,
				"idx=" + _x.idx);
			// Image types other than texture or sprite leave both widgets unchanged.
			if (img_type == "texture")
			{
				uiSprItem.gameObject.SetActive(false);
				uiTexItem.gameObject.SetActive(true);
				uiTexItem.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture2D>(name_img);
			}
			else if (img_type == "sprite")
			{
				uiTexItem.gameObject.SetActive(false);
				uiSprItem.gameObject.SetActive(true);
				uiSprItem.spriteName = name_img;
			}
		}

		private void RefreshIconBG(MsgInfo _x)
		{
			string name_img = string.Empty;
			uiSprItemBG.alpha = 1f;

			switch (_x.type)
			{
				// Type 3 makes the background almost invisible (alpha 0.01) and skips the frame
				// sprites.
				case 3:
					{
						uiSprItemBG.alpha = 0.01f;
						return;
					}
			}

			string iconFrame = string.Empty;
			string nameFrame = string.Empty;
			GetFrameName(_x, ref iconFrame, ref nameFrame);

			uiSprItemBG.spriteName = iconFrame;
			uiSprItemNameBG.spriteName = nameFrame;
		}

		public static void GetFrameName(MsgInfo _x, ref string iconFrame, ref string nameFrame)
		{
			// Types 1 and 3 use a fixed grade of 5; other types read the grade from item_info by
			// idx.
			int grade = 0;
			switch (_x.type)
			{
				case 1:
				case 3:
					grade = 5;
					break;
				default:
					grade = SelectQR.QRFirst_int("grade",
					"item_info",
					"idx=" + _x.idx);
					break;
			}
			

			string query = "select grade_iconFrame,grade_nameFrame from item_grade_info where grade_num=" + grade;
			SQLiteQuery_fast.QR(Singleton<SqliteDBMgr>.Instance.dbHandle, query);
			// If no row matches, iconFrame and nameFrame keep the values the caller passed in.
			// Release runs either way.
			if (SQLiteQuery_fast.Step())
			{
				iconFrame = SQLiteQuery_fast.GetString("grade_iconFrame");
				nameFrame = SQLiteQuery_fast.GetString("grade_nameFrame");
			}
			SQLiteQuery_fast.Release();
		}

		private static string EscapeSql(string value)
		{
			// Doubles single quotes so the name fits inside a SQL string literal; null passes
			// through unchanged.
			return value == null ? value : value.Replace("'", "''");
		}

		private void RefreshText(MsgInfo _x)
		{
			var names = new System.Collections.Generic.Dictionary<int, string>()
			{
				{1,"currency" },
				{2,"item" },
				{3,"crew" },
				{4,"package" },
				{5,"randombox" },
			};

			string code = string.Empty;

			// The type maps to a table prefix, so type 2 reads item_info and item_text. Unmapped
			// types leave both name labels and TEXT unchanged.
			if(names.ContainsKey(_x.type))
			{
				string name = names[_x.type];
				string nameCode = SelectQR.QRFirst_string("name",
					name + "_info",
					"idx=" + _x.idx);

				// The column is the current Localization.language, so each _text table needs a
				// column for that language.
				string name_str = SelectQR.QRFirst_string(Localization.language,
					name + "_text",
					"code='" + EscapeSql(nameCode) + "'");
				uiNameBig.text = name_str;
				uiNammSmall.text = name_str;

				code = SelectQR.QRFirst_string("content",
					name + "_info",
					"idx=" + _x.idx);

				// The TEXT setter also writes the message label.
				TEXT = SelectQR.QRFirst_string(Localization.language,
					name + "_text",
					"code='" + EscapeSql(code)  + "'");
			}
		}

		public void Refresh(MsgInfo _x)
		{
			RefreshIcon(_x);
			RefreshIconBG(_x);
			RefreshText(_x);
		}

		public Action OnOk;

		public void OnClickOk()
		{
			// OnOk runs after the close tween and is then cleared, so each assignment fires at
			// most once.
			Close(_x =>
			{
				if (OnOk != null)
				{
					OnOk();
					OnOk = null;
				}
			});
		}

		void Start()
		{
		}

		void Update()
		{
		}
	}
}
