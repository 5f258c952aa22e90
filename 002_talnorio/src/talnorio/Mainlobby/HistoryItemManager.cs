/*
 * Fills one row of the PVP battle history list from a HistoryItemInfo passed in by the scroll
 * list. The row shows a grade icon looked up in pvpleague_info, a one-to-three star marker taken
 * from the grade text, and the opponent's portrait, score, team power, level and name. A win or
 * lose badge carries the point change. The file also holds InfoItemInfo, the plain record that
 * InfoItemManager reads to size and fill its rows.
 */
using talnorio.Global.Util;
using talnorio.Global.DataTable;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.ControllerPopup;
using talnorio.Global.SocketController;
using talnorio.Mainlobby;
using UnityEngine;
using UniRx;

namespace talnorio.Mainlobby
{
    public class HistoryItemManager : ScrollItemManager
    {
		[SerializeField] private UISprite sprPVPGrade;
		[SerializeField] private UITexture texMental2D;
		[SerializeField] private UILabel labelScore;
		[SerializeField] private UILabel labelPower;
		[SerializeField] private UILabel labelLevel;
		[SerializeField] private UILabel labelName;
		
		[SerializeField] private GameObject objWin;
		[SerializeField] private GameObject objLose;
		[SerializeField] private UILabel labelWinScore;
		[SerializeField] private UILabel labelLoseScore;
	
		[SerializeField] private GameObject objStar1;
		[SerializeField] private GameObject objStar2;
		[SerializeField] private GameObject objStar3;
		
        /// <summary>
        /// Maps a grade such as "WORTHY 2" to the star objects: suffix 3 shows only the third, 2
        /// only the second, 1 only the first. Any other string, including null or a family not
        /// listed, hides all three.
        /// </summary>
        private void SetGradeStar(string _Grade)
        {
            switch (_Grade)
            {
                case "VETERAN 3":
                case "TALENTED 3":
                case "WORTHY 3":
                case "ROOKIE 3":
                    objStar1.SetActive(false);
                    objStar2.SetActive(false);
                    objStar3.SetActive(true);
                    break;
                case "VETERAN 2":
                case "TALENTED 2":
                case "WORTHY 2":
                case "ROOKIE 2":
                    objStar1.SetActive(false);
                    objStar2.SetActive(true);
                    objStar3.SetActive(false);
                    break;
                case "VETERAN 1":
                case "TALENTED 1":
                case "WORTHY 1":
                case "ROOKIE 1":
                    objStar1.SetActive(true);
                    objStar2.SetActive(false);
                    objStar3.SetActive(false);
                    break;
                default:
                    objStar1.SetActive(false);
                    objStar2.SetActive(false);
                    objStar3.SetActive(false);
                    break;
            }
        }

		/// <summary>
		/// The cast uses as, so an item that is not a HistoryItemInfo becomes null and the first
		/// member access throws.
		/// </summary>
		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			HistoryItemInfo historyItem = _ItemInfo as HistoryItemInfo;

			// Single quotes in the grade are doubled so the value stays one literal inside the
			// query. A null grade is queried as an empty string, while SetGradeStar still gets the
			// raw null and falls to its default.
			sprPVPGrade.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='"+(historyItem.grade ?? "").Replace("'", "''")+"'");
            SetGradeStar(historyItem.grade);

			// With an empty path the texture is not touched, so whatever this widget showed before
			// stays.
			if(historyItem.pathMental2D != string.Empty)
			{
				texMental2D.mainTexture = ResMgr.Instance.Refrence(historyItem.pathMental2D, typeof(Texture)) as Texture;
			}

			// "#,##0" adds thousands separators and drops decimals, e.g. 12345 shows as "12,345",
			// followed by the localized suffix.
			labelScore.text = string.Format("{0}", historyItem.score.ToString("#,##0")) + Localization.Get("ui_650");
			labelPower.text = string.Format("{0}", historyItem.teampower.ToString("#,##0"));
			labelLevel.text = "Lv."+historyItem.level.ToString();
			labelName.text = historyItem.nickName.ToString();

			if(historyItem.win)
			{
				objWin.SetActive(true);
				objLose.SetActive(false);

				// A win gets an explicit plus, e.g. added_point 15 gives "+15P". The lose branch
				// prints the value as it is, so any minus sign comes from the value itself.
				labelWinScore.text = "+"+historyItem.added_point+"P";
			}
			else
			{
				objWin.SetActive(false);
				objLose.SetActive(true);

                labelLoseScore.text = historyItem.added_point + "P";
            }

		}
    }
    /// <summary>
    /// Title, body text and row height in pixels for one info section, which InfoItemManager
    /// applies to its labels, background sprite and collider.
    /// </summary>
    public class InfoItemInfo : ScrollItemInfo
    {
        public string keyName;
		public string contentName;
		public int height;

        public InfoItemInfo(string _KeyName, string _ContentName, int _Height)
        {
            keyName = _KeyName;
			contentName = _ContentName;
			height = _Height;
        }
    }
}
