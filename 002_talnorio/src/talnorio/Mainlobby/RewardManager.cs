/*
 * Shows one reward slot: its background, an image drawn as either a texture or an atlas sprite, an
 * optional amount label and a first-reward badge. Tapping it opens the item info popup.
 * SetRewardInfo has two overloads that set up the same visuals, one from a Reward object and one
 * from separate values. Only the Reward overload stores the reward that the click handler reads.
 * Awake wires the button click once.
 */
using talnorio.Global.UI;
using talnorio.Global.Util;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class RewardManager : MonoBehaviour
    {
        [SerializeField]
        UISprite spriteRewardImg;
        [SerializeField]
        UITexture texRewardImg;
        [SerializeField]
        UISprite spriteBGImg;
        [SerializeField]
        UILabel labelAmount;

        [SerializeField]
        GameObject CanFirstReward;
        [SerializeField]
        GameObject AleadyFirstReceived;

        /// <summary>
        /// Filled only by the Reward overload of SetRewardInfo; the click handler reads its index
        /// and type.
        /// </summary>
        Reward reward;
        public void Awake ()
        {
            // ThrottleFirst passes the first click and drops any others in the next half second,
            // so a double tap opens the popup once.
            GetComponent<UIButton> ()
                .OnClickAsObservable ()
                .ThrottleFirst (TimeSpan.FromSeconds (0.5f))
                .Subscribe (_x => 
                {
                    // Taps do nothing while the main lobby is showing the Mail page.
                    if (scene_mainlobby.Instance.NowPage == PageName.Mail)
                    {
                        return;
                    }


                    // Index and type are narrowed to int for the popup message.
                    PopupItemInfo.MsgInfo msg = new PopupItemInfo.MsgInfo ()
                    {
                        idx = (int) reward.rewardIdx,
                        type = (int) reward.rewardType
                    };
                    PopupItemInfo.Instance.Refresh (msg);
                    // Replaces any OK handler left by an earlier opener with a no-op.
                    PopupItemInfo.Instance.OnOk = () => {; };
                    PopupItemInfo.Instance.Open ();

                }) ;
        }

        public void SetRewardInfo (Reward _Reward, bool _ShowItemCount = true)
        {
            reward = _Reward;

            // An empty background name keeps whatever sprite is already set.
            if (_Reward.rewardImageBGName != string.Empty)
                spriteBGImg.spriteName = _Reward.rewardImageBGName;

            // Only the exact string "texture" selects the texture path. Any other value, including
            // null, uses the sprite path.
            if (_Reward.rewardImgType == "texture")
            {
                texRewardImg.gameObject.SetActive(true);
                spriteRewardImg.gameObject.SetActive(false);

                // The texture is loaded by name through ResMgr and cast. The sprite widget is
                // hidden so only one image shows.
                texRewardImg.mainTexture = (Texture) ResMgr.Instance.Refrence(_Reward.rewardImageName, typeof(Texture));
            }
            else
            {
                texRewardImg.gameObject.SetActive(false);
                spriteRewardImg.gameObject.SetActive(true);
                // The button's normalSprite is set as well, so its normal state shows the same
                // sprite as the widget.
                GetComponent<UIButton>().normalSprite = _Reward.rewardImageName;
                spriteRewardImg.spriteName = _Reward.rewardImageName;

            }

            if (_ShowItemCount)
            {
                labelAmount.text = _Reward.rewardCount.ToString();
            }
            else
            {
                labelAmount.text = string.Empty;
            }


            // Both badges are hidden first so a reused slot never keeps a badge from its previous
            // reward. At most one is then shown again.
            AleadyFirstReceived.SetActive(false);
            CanFirstReward.SetActive(false);

            if (_Reward.isFirstReward)
            {
                if (_Reward.AleadyFirstReceived == true)
                    AleadyFirstReceived.SetActive(true);
                else
                    CanFirstReward.SetActive(true);
            }
        }

        public void SetRewardInfo (string _SpriteBGName, string _SpriteName, string _ImgType, long _Amount, bool _IsFirstReward = false, bool _AleadyReceived = false, bool _ShowItemCount = true)
        {

            if (_SpriteBGName != string.Empty)
                spriteBGImg.spriteName = _SpriteBGName;

            if (_ImgType == "texture")
            {
                // This overload also points the button's tween target at whichever image is
                // visible, so press and hover effects apply to it.
                GetComponent<UIButton>().tweenTarget = texRewardImg.gameObject ;
                texRewardImg.gameObject.SetActive(true);
                spriteRewardImg.gameObject.SetActive(false);

                texRewardImg.mainTexture = (Texture) ResMgr.Instance.Refrence(_SpriteName, typeof(Texture));
            }
            else
            {
                GetComponent<UIButton>().tweenTarget = spriteRewardImg.gameObject ;
                texRewardImg.gameObject.SetActive(false);
                spriteRewardImg.gameObject.SetActive(true);
                GetComponent<UIButton>().normalSprite = _SpriteName;
                spriteRewardImg.spriteName = _SpriteName;

            }

            if (_ShowItemCount)
            {
                labelAmount.text = _Amount.ToString();
            }
            else
            {
                labelAmount.text = string.Empty;
            }


            AleadyFirstReceived.SetActive(false);
            CanFirstReward.SetActive(false);

            // Same badge rule as the other overload: a first reward shows either the received
            // badge or the can-receive badge.
            if (_IsFirstReward)
            {
                if (_AleadyReceived == true)
                    AleadyFirstReceived.SetActive(true);
                else
                    CanFirstReward.SetActive(true);
            }

        }
    }
}
