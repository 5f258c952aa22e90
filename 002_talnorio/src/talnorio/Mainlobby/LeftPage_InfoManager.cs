/*
 * Builds the static PVP rules page: five fixed sections, each a title and body read from info_text
 * in the current language, with a row height derived from the body's line count. Awake places the
 * page and finds a UITable. Init must run before any list build, because it is where the
 * ScrollItemListManager on this object is fetched.
 */
using UnityEngine;
using talnorio.Global.Util;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerPopup;
using talnorio.Global.SocketController;
using talnorio.Global.DataTable;
using UniRx;

namespace talnorio.Mainlobby
{
    public class LeftPage_InfoManager : MonoBehaviour
    {
		private ScrollItemListManager scrollManager;
		private UITable uiTable;
		
		void Awake()
		{
			Transform t = GetComponent<Transform>();
			// The page is pinned to this local position on wake, overriding its place in the
			// scene.
			t.localPosition = new Vector3(0f, 187f, 0f);

			// Passing true lets the search also find an inactive UITable.
			uiTable = GetComponentInChildren<UITable>(true);
		}

		public void MoveLeft()
		{
		}

		public void MoveRight()
		{
		}

		public void Init()
		{
			scrollManager = this.GetComponent<ScrollItemListManager>();
			SetInfoList();
		}

		void SetInfoList()
		{
			scrollManager.InitScroll();

			InfoItemInfo itemInfo1 = GetInfoItem("pvpinfo_fleet", "pvpinfo_fleetinfo");
			scrollManager.CreatePosNItem(itemInfo1, 0);
			InfoItemInfo itemInfo2 = GetInfoItem("pvpinfo_battle", "pvpinfo_battleinfo");
			scrollManager.CreatePosNItem(itemInfo2, 1);
			InfoItemInfo itemInfo3 = GetInfoItem("pvpinfo_reward", "pvpinfo_rewardinfo");
			scrollManager.CreatePosNItem(itemInfo3, 2);
			InfoItemInfo itemInfo4 = GetInfoItem("pvpinfo_shop", "pvpinfo_shopinfo");
			scrollManager.CreatePosNItem(itemInfo4, 3);	
			InfoItemInfo itemInfo5 = GetInfoItem("pvpinfo_etc", "pvpinfo_etcinfo");
			scrollManager.CreatePosNItem(itemInfo5, 4);	

			// The table lays its rows out again after they are created, so the heights set per row
			// take effect.
			if(uiTable != null)
			{
				uiTable.Reposition();
			}

		}

		InfoItemInfo GetInfoItem(string _Title, string _Content)
		{		
			string strSql = "select "+Localization.language+" from info_text where code = '"+_Title+"'";
			string title = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);

			strSql = "select "+Localization.language+" from info_text where code = '"+_Content+"'";
			string content = SQLMainLobbyQuery.GetSQLData_One_ToString(strSql);
			// The line count is the number of '\n' separators plus one, and the height is 30 per
			// line plus 50, e.g. a three-line body gives 3*30+50 = 140 and an empty body gives 80.
			int line = content.Split('\n').Length;

			InfoItemInfo itemInfo = new InfoItemInfo(title, content, line*30+50);
			return itemInfo;
		}
	}
}
