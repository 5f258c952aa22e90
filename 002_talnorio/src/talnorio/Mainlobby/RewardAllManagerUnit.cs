/*
 * Fills one reward row in the scroll list. The row's type and idx are looked up through
 * SQLMainLobbyQuery to get the label text, image name, background name and image kind. The image
 * kind then chooses between a texture loaded through ResMgr and a sprite.
 */
using talnorio.Global.Callback;
using talnorio.Global.Util;
using UnityEngine;

namespace talnorio.Mainlobby
{
	public class RewardAllManagerUnit : ScrollItemManager
	{
		public UISprite	sprRewardImg;
		public UISprite	sprRewardBGImg;
        public UITexture texRewardImg;
		public UILabel labelRewardType;
		public UILabel labelRewardCount;

		public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
		{
			// The item must be a RewardUnitInfo. Any other type gives null here, and the next
			// field access throws.
			RewardUnitInfo rewardInfo = _ItemInfo as RewardUnitInfo;

			string rewardType = string.Empty;

			string imageName = string.Empty;
			string imgBGName = string.Empty;
			string image_uiType = string.Empty;
			SQLMainLobbyQuery.GetRewardImgNText(rewardInfo.type,rewardInfo.idx
			                                    ,out rewardType, out imageName, out imgBGName, out image_uiType);

			// Any image kind other than "texture", including an empty one, is shown as a sprite.
			if(image_uiType == "texture")
			{
                texRewardImg.gameObject.SetActive(true);
                sprRewardImg.gameObject.SetActive(false);
                texRewardImg.mainTexture = (Texture)ResMgr.Instance.Refrence(imageName, typeof(Texture));
			}
			else
			{
                texRewardImg.gameObject.SetActive(false);
                sprRewardImg.gameObject.SetActive(true);
                sprRewardImg.spriteName = imageName;
            }
			
			// An empty background name leaves the sprite that the row already had.
			if( imgBGName != string.Empty )
			{
				sprRewardBGImg.spriteName = imgBGName;
			}
			
            labelRewardType.text = rewardType;

            labelRewardCount.text = rewardInfo.count.ToString();
		}
	}
}
