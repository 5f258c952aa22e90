/*
 * Shows one skill icon with a base sprite and an animated overlay, and holds the data row and JSON
 * array that SkillInfo reads back. Reload fills the sprites from the row's icon column and the
 * counter from the array length. SetChoose and SetChooseImmediately swap between the base image
 * and the overlay, animated or snapped.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillCurIconInfo : MonoBehaviour
    {
        [SerializeField]
        private UISprite baseImg;
        [SerializeField]
        private GameObject actObj;
        [SerializeField]
        private UISprite actImg;
        [SerializeField]
        private UISprite actFrameImg;
        [SerializeField]
        private UILabel baeakCntLabel;

        private int idx;
        public int Idx { get { return idx; } }

        private DataRow rData;
        public DataRow RData { get { return rData; } }

        /// <summary>
        /// SkillInfo reads each entry as a 1-based position into the skill's 15 research items;
        /// Count is the number shown on the label.
        /// </summary>
        private JArray jData;
        public JArray JData { get { return jData; } }

        private bool isChoose;

        public void Reload(int _idx, DataRow _rData, JArray _jData)
        {
            idx = _idx;
            rData = _rData;
            jData = _jData;

            // rData must contain an icon column; the button's normalSprite gets the same name, so
            // the button reverts to this sprite.
            baseImg.spriteName = rData["icon"].ToString();
            actImg.spriteName = rData["icon"].ToString();
            baseImg.GetComponent<UIButton>().normalSprite = rData["icon"].ToString();
            baeakCntLabel.text = jData.Count.ToString();
            // Only slots 2 and 3 set a frame sprite; any other _idx keeps whatever frame the
            // sprite already had.
            switch (_idx)
            {
                case 2:
                    actFrameImg.spriteName = "SpecialSkill_EF00";
                    break;
                case 3:
                    actFrameImg.spriteName = "PassiveSkill_EF00";
                    break;
            }

            baseImg.MakePixelPerfect();
            actImg.MakePixelPerfect();
            actFrameImg.MakePixelPerfect();
        }

        public void SetChoose(bool _isChoose)
        {
            isChoose = _isChoose;
            if (isChoose)
            {
                baseImg.enabled = false;
                actObj.SetActive(true);
                // Calling ResetToBeginning before PlayForward restarts both tweens from their
                // start every time, even after they have already played.
                actObj.GetComponent<TweenPosition>().ResetToBeginning();
                actObj.GetComponent<TweenScale>().ResetToBeginning();
                actObj.GetComponent<TweenPosition>().PlayForward();
                actObj.GetComponent<TweenScale>().PlayForward();
            }
            else
            {
                baseImg.enabled = true;
                actObj.SetActive(false);
            }
        }

        public void SetChooseImmediately(bool _isChoose)
        {
            isChoose = _isChoose;
            if (isChoose)
            {
                baseImg.enabled = false;
                actObj.SetActive(true);
                // Position snaps to the tween's end point, while scale takes its start value.
                actObj.transform.localPosition = actObj.GetComponent<TweenPosition>().to;
                actObj.transform.localScale = actObj.GetComponent<TweenScale>().from;
            }
            else
            {
                baseImg.enabled = true;
                actObj.SetActive(false);
            }
        }
    }
}
