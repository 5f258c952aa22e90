/*
 * Draws one row of a ranking scroll list from a RankingItemInfo. In Raid mode the row shows the
 * face texture, the damage as its score, the clear time in the power label, the level and the
 * nickname. In any other mode it shows a PVP grade icon from pvpleague_info, grade stars, the
 * score and the team power. Both branches share the rank display. Ranks 1 to 3 show a top-rank
 * sprite with its own label, and every other rank shows the plain label. The rank number is
 * followed by the localized ui_1095 text.
 */
using System;
using talnorio.Global.Util;
using UnityEngine;
using UniRx;
using talnorio.PVP.Logic;
using talnorio.LocalDataSheet;
using arpeggio;
using talnorio.GameData.StageMode;
using talnorio.Unconquered.Logic;

namespace talnorio.Mainlobby
{
	public class RankingItemManager : ScrollItemManager
	{
		[SerializeField]
		private
		UISprite sprPVPGrade;

		[SerializeField]
		private
		UITexture texMental2D;
		
		[SerializeField]
		private
		UILabel labelScore;

		[SerializeField]
		private
		UILabel labelPower;

		[SerializeField]
		private
		UILabel labelLevel;
		
		[SerializeField]
		private
		UILabel labelName;

		[SerializeField]
		private
		UISprite sprTopRanking;

		[SerializeField]
		private
		UILabel labelTopRanking;

		[SerializeField]
		UILabel labelNormalRanking;

		[SerializeField]
		GameObject objStar1;
		[SerializeField]
		GameObject objStar2;
		[SerializeField]
		GameObject objStar3;
		
		/// <summary>
		/// Needs an exact match: "VETERAN 2" lights only objStar2. Any other string, null included,
		/// goes to default and turns all three stars off.
		/// </summary>
		void SetGradeStar(string _Grade)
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

		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			// The as cast gives null for any other info type, and the fmMode read that follows
			// then throws NullReferenceException.
			RankingItemInfo tempItemInfo = _ItemInfo as RankingItemInfo;

			if(tempItemInfo.fmMode == FormationModifyMode.Raid)
			{
				
				// An empty path skips loading, so texMental2D keeps whatever texture it had
				// before.
				if(tempItemInfo.pathMental2D != string.Empty)
				{
					texMental2D.mainTexture = Singleton<ResMgr>.Instance.Refrence(tempItemInfo.pathMental2D, typeof(Texture)) as Texture;
				}

					// Uses thousands separators from the current culture, so 1234567 shows as
					// "1,234,567" in an English culture.
					labelScore.text = string.Format("{0}", tempItemInfo.damage.ToString("#,##0"));
					// In Raid mode the power label shows the clear time string instead of a power
					// figure.
					labelPower.text = tempItemInfo.clearTime;
					labelLevel.text = "Lv." + tempItemInfo.level.ToString();
					labelName.text = tempItemInfo.nickName.ToString();

				// Ranks 1, 2 and 3 map to Icon_Ranking00, 01 and 02; rank 4 and above fall through
				// to default.
				switch(tempItemInfo.ranking)
				{
					case 1:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking00";
						// Rank 2 shows "2" followed by the localized ui_1095 text.
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					case 2:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking01";
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					case 3:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking02";
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					default:
						labelNormalRanking.gameObject.SetActive(true);
						sprTopRanking.gameObject.SetActive(false);
						labelNormalRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

				}
			}
			else
			{

				// A null grade becomes an empty string, and each single quote is doubled so the
				// grade stays one SQL literal.
				sprPVPGrade.spriteName = SQLMainLobbyQuery.GetSQLData_One_ToString("select icon from pvpleague_info where pvp_group='" + (tempItemInfo.grade ?? string.Empty).Replace("'", "''") + "'");
				// This receives the raw grade, so a null grade clears all stars.
				SetGradeStar(tempItemInfo.grade);

				if(tempItemInfo.pathMental2D != string.Empty)
				{
					texMental2D.mainTexture = Singleton<ResMgr>.Instance.Refrence(tempItemInfo.pathMental2D, typeof(Texture)) as Texture;
				}

				// The PVP branch shows score and teampower here, where Raid mode showed damage and
				// clear time.
				labelScore.text = string.Format("{0}", tempItemInfo.score.ToString("#,##0"));
				labelPower.text = string.Format("{0}", tempItemInfo.teampower.ToString("#,##0"));
				labelLevel.text = "Lv." + tempItemInfo.level.ToString();
				labelName.text = tempItemInfo.nickName.ToString();

				switch(tempItemInfo.ranking)
				{
					case 1:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking00";
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					case 2:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking01";
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					case 3:
						labelNormalRanking.gameObject.SetActive(false);
						sprTopRanking.gameObject.SetActive(true);
						sprTopRanking.spriteName = "Icon_Ranking02";
						labelTopRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

					default:
						labelNormalRanking.gameObject.SetActive(true);
						sprTopRanking.gameObject.SetActive(false);
						labelNormalRanking.text = tempItemInfo.ranking + Localization.Get("ui_1095");
						break;

				}
			}


		}
	}
}
