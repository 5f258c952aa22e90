/*
 * Shows one research stat row as a title and a value label. It tracks a base value, a running
 * value, and how many research picks have been applied against an expected count; that count picks
 * the value's color tag.
 */
using UnityEngine;

namespace talnorio.Mainlobby.SkillLab
{
    public class SkillAbilityInfoItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel desLabel;

        private string type = string.Empty;
        public string Type
        {
            get { return type; }
        }

        private float orgValue;
        private float addValue;
        public int ResearchCurCnt { get; set; }
        /// <summary>
        /// The setter rebuilds the label as value plus unit inside NGUI color tags from Color, so
        /// every +=, -= or *= by a caller re-renders it.
        /// </summary>
        public float Value
        {
            get { return addValue; }
            set
            {
                addValue = value;
                desLabel.text = addValue.ToString();
                desLabel.text += unit;
                desLabel.text = "[" + Color + "]" + desLabel.text + "[-]";
            }
        }
        private int researchMaxCnt;

        private string unit = string.Empty;

        public void Reload(string _type, string _title, string _val, string _unit, int _researchMaxCnt)
        {
            type = _type;
            // The literal "none" keeps the previous unit, which is empty on a fresh item.
            if (!_unit.Equals("none"))
                unit = _unit;

            titleLabel.text = _title;
            desLabel.text = _val;
            int parsed;
            // Only integer text sets the base; "12" gives 12, while "1.5" or a localized name
            // gives 0.
            if (int.TryParse(_val, out parsed))
                orgValue = int.Parse(_val);
            else
                orgValue = 0;
            addValue = orgValue;
            researchMaxCnt = _researchMaxCnt;
            ResearchCurCnt = 0;
            desLabel.text += unit;
        }

        public void ResetValue()
        {
            ResearchCurCnt = 0;
            Value = orgValue;
        }

        private string Color
        {
            get
            {
                // Compares applied picks with the expected count given to Reload; above, below and
                // equal each get their own color.
                if (ResearchCurCnt > researchMaxCnt)
                    return "5CDF60";
                else if (ResearchCurCnt < researchMaxCnt)
                    return "E23CD1";
                else
                    return "FFFFFF";
            }
        }
    }
}
