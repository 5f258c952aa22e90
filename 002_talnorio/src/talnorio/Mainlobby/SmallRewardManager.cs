/*
 * Shows one reward icon with its amount, and reports the horizontal space the pair takes in the
 * strip.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class SmallRewardManager : MonoBehaviour
    {
        [SerializeField] private UISprite spriteRewardImg;
        [SerializeField] private UILabel labelAmount;

        private int AdjustLen = 10;

        public int SetRewradInfo(string _SpriteName, long _Amount)
        {
            spriteRewardImg.spriteName = _SpriteName;
            labelAmount.text = _Amount.ToString();

            // Icon width plus label width plus a gap of 10, e.g. 40 + 25 + 10 = 75.
            return spriteRewardImg.width + labelAmount.width + AdjustLen;
        }
    }
}
