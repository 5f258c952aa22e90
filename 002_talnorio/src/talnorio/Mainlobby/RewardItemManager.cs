/*
 * PVPRewardItemInfo holds one reward-table row: grade, ranking section, score, name and two reward
 * slots. RewardItemManager draws that row in a scroll list. It sets the grade sprite and stars,
 * adds the localized ui_1150 text after the score, and fills the section and name. For each of the
 * two slots, a zero count hides the slot. Otherwise the slot shows a texture or an atlas sprite,
 * chosen by rewardImgType, along with the count.
 */
using talnorio.Global.Util;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class PVPRewardItemInfo : ScrollItemInfo
	{
		public string gradeImgName;
		public string grade;
		public string rankingSection;
		public long score;
		public string name;

		/// <summary>
		/// There are always two slots, and the constructor fills both, so SetItemInfo can read them
		/// without null checks.
		/// </summary>
		public Reward[] arrayReward = new Reward[2];

		public PVPRewardItemInfo()
		{
			for(int i = 0; i < 2; i++)
			{
				arrayReward[i] = new Reward();
			}
		}

		public class Reward
		{
			public string rewardImgName;
			public string rewardImgBGName;
			/// <summary>
			/// The value "texture" loads rewardImgName as a Texture; any other value, null
			/// included, uses it as a sprite name.
			/// </summary>
			public string rewardImgType;
			public int rewardCount;

		}	
	}

	public class RewardItemManager : ScrollItemManager
	{
		[SerializeField]
		private
		UISprite sprPVPGrade;

		[SerializeField]
		private
		UILabel labelPVPGrade;

		[SerializeField]
		private
		UILabel labelScore;

		[SerializeField]
		private
		UILabel labelRankingSection;

		[SerializeField]
		private
		UILabel labelName;

		[SerializeField]
		GameObject objStar1;
		[SerializeField]
		GameObject objStar2;
		[SerializeField]
		GameObject objStar3;
		
		/// <summary>
		/// Uses the same grade-to-star rule as the ranking row: an exact name ending in 1, 2 or 3
		/// lights one star, and anything else lights none.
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

		/// <summary>
		/// These match arrayReward by index, so the inspector must fill both entries.
		/// </summary>
		[SerializeField]
		public RewardObj[] arrayRewardObj = new RewardObj[2];


		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			PVPRewardItemInfo tempItemInfo = _ItemInfo as PVPRewardItemInfo;

			sprPVPGrade.spriteName = tempItemInfo.gradeImgName;
			SetGradeStar(tempItemInfo.grade);

			labelScore.text = string.Format("{0}", tempItemInfo.score.ToString("#,##0")) + Localization.Get("ui_1150");
			labelRankingSection.text = tempItemInfo.rankingSection;

			labelName.text = tempItemInfo.name;

			// The loop runs twice, reading two entries from both arrays.
			for(int i = 0; i < 2; i++)
			{
				// A count of 0 marks an unused slot, so the whole slot object is hidden.
				if(tempItemInfo.arrayReward[i].rewardCount == 0)
				{
					arrayRewardObj[i].UIObj.SetActive(false);
				}
				else
				{
					arrayRewardObj[i].UIObj.SetActive(true);

					// Only one of the texture and sprite is left active, so a slot reused from
					// another row shows no leftover image.
					if(tempItemInfo.arrayReward[i].rewardImgType == "texture")
					{
						arrayRewardObj[i].texRewardImg.gameObject.SetActive(true);
						arrayRewardObj[i].sprRewardImg.gameObject.SetActive(false);

						arrayRewardObj[i].texRewardImg.mainTexture = Singleton<ResMgr>.Instance.Refrence(tempItemInfo.arrayReward[i].rewardImgName, typeof(Texture)) as Texture;
					}
					else
					{
						arrayRewardObj[i].texRewardImg.gameObject.SetActive(false);
						arrayRewardObj[i].sprRewardImg.gameObject.SetActive(true);

						arrayRewardObj[i].sprRewardImg.spriteName = tempItemInfo.arrayReward[i].rewardImgName;
					}

					// Shows the raw count, with no thousands separator.
					arrayRewardObj[i].labelCount.text = tempItemInfo.arrayReward[i].rewardCount.ToString();

				}

			}
		}
	}
}
