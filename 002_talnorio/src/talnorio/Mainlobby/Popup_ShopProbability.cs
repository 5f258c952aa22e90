/*
 * Shows a random box's drop rates in a popup. Awake collects the prefixed child widgets into lists
 * by type, wires the two close buttons and listens for Msg_PopupOpen_RandomBox_Probability. Each
 * message loads the box's reward rows from the local SQL tables, groups them by grade in
 * dictProbability, writes up to four grade rows into the labels and then activates the view. Every
 * list is read through an enum position, so the enum order must match the order in which the
 * matching children are found. Either button only hides the view.
 */
namespace talnorio.Mainlobby
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
#pragma warning disable 0649

    using Unity.Linq;

    public class Popup_ShopProbability : MonoBehaviour
	{
        /// <summary>
        /// Running total for one grade: speciesNum counts the reward rows of that grade, and
        /// probability sums their raw reward_rate values, which the display later divides by 100.
        /// </summary>
        public class ClassProbability
        {
            public int speciesNum;
            public float probability;
        }



        /// <summary>
        /// Filled by InitUIObj in scan order and read only by enum position, so the Nth matching
        /// child of a kind must be the one that the Nth enum member names.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        /// <summary>
        /// Keyed by grade text: crew_grade for crews, grade_text for items. It is cleared and
        /// rebuilt each time the popup opens.
        /// </summary>
        Dictionary<string, ClassProbability> dictProbability = new Dictionary<string, ClassProbability>();


        private enum eUIBtn { btn_p_ok, btn_p_cancel }
        /// <summary>
        /// Twelve labels, three per grade row (name, count, percent). Both Show methods rely on
        /// this layout, and GetInfoNShowProbability blanks every label by iterating this enum.
        /// </summary>
        private enum eUILabel { label_p_grade1_name, label_p_grade1_num, label_p_grade1_percent, label_p_grade2_name, label_p_grade2_num, label_p_grade2_percent, label_p_grade3_name, label_p_grade3_num, label_p_grade3_percent, label_p_grade4_name, label_p_grade4_num, label_p_grade4_percent }
        private enum eUIObj { obj_p_view }



		void Awake()
		{
            // InitUIObj must run first, because TreatBtnClick and the message handler both index
            // the lists it fills, and indexing an empty list throws.
            InitUIObj();

            TreatBtnClick();


            // TakeUntilDestroy ends this subscription when the component is destroyed. The labels
            // are filled before obj_p_view is activated, so the popup appears already holding the
            // new box's data.
            MessageBroker.Default.Receive<Msg_PopupOpen_RandomBox_Probability>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                GetInfoNShowProbability(_x.randomBoxIdx);

                listObj[(int)eUIObj.obj_p_view].SetActive(true);
            });
        }

        void GetInfoNShowProbability(int _RandomIdx)        // 확률 받기.
        {
            List<SQLMultiString> list = new List<SQLMultiString>();
            // Columns come back by position: 0 is reward_type_idx, 2 crew_grade, 3 item_grade and
            // 4 reward_rate. The index reads below depend on this select order.
            SQLMainLobbyQuery.GetSQLDataMulti("select reward_type_idx, reward_idx, crew_grade, item_grade, reward_rate from randombox_group_info where randombox_group_idx=" + _RandomIdx, ref list);
            // Only the first row's reward type is read, and it chooses the path for every row. An
            // empty result makes list[0] throw.
            int rewardType = SQLMainLobbyQuery.StringToInt(list[0].listReturn[0]);
            // The title returned here picks the path; any value other than "crew" or "item" leaves
            // the labels blank.
            string str = SQLMainLobbyQuery.GetSQLData_One_ToString("select title from reward_info where idx = " + rewardType);

            // Clearing the totals and every label first stops a box shown earlier from leaking
            // into this one, including rows for grades the new box does not have.
            dictProbability.Clear();
            foreach (eUILabel lbl in Enum.GetValues(typeof(eUILabel)))
                listLabel[(int)lbl].text = string.Empty;

            if (str == "crew")
            {
                // Rows of the same grade merge. For example, two SSR rows with rates 150 and 250
                // give speciesNum 2 and probability 400, which is shown as 4.00.
                for (int i = 0; i < list.Count; i++)
                {
                    string grade = list[i].listReturn[2];
                    int rate = SQLMainLobbyQuery.StringToInt(list[i].listReturn[4]);
                    if (dictProbability.ContainsKey(grade) == true)
                    {
                        dictProbability[grade].probability += rate;
                        dictProbability[grade].speciesNum += 1;
                    }
                    else
                    {
                        ClassProbability cp = new ClassProbability();
                        cp.probability = rate;
                        cp.speciesNum += 1;
                        dictProbability.Add(grade, cp);
                    }
                    
                    // Called once per row, and each call rewrites the labels from the totals so
                    // far. The call after the last row leaves the final totals on screen.
                    ShowProbability_Crew();
                }
            }
            else if (str == "item")
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Single quotes in the grade number are doubled so the value stays inside the
                    // quoted SQL literal of the next query.
                    string gradeNum = list[i].listReturn[3] == null ? null : list[i].listReturn[3].Replace("'", "''");
                    // Item rows carry a grade number, so each row costs one extra query to turn it
                    // into the grade text that ShowProbability_Item matches on.
                    string grade = SQLMainLobbyQuery.GetSQLData_One_ToString("select grade_text from item_grade_info where grade_num ='" + gradeNum + "'");
                    int rate = SQLMainLobbyQuery.StringToInt(list[i].listReturn[4]);
                    if (dictProbability.ContainsKey(grade) == true)
                    {
                        dictProbability[grade].probability += rate;
                        dictProbability[grade].speciesNum += 1;
                    }
                    else
                    {
                        ClassProbability cp = new ClassProbability();
                        cp.probability = rate;
                        cp.speciesNum += 1;
                        dictProbability.Add(grade, cp);
                    }
                    ShowProbability_Item();
                }
            }
        }

        /// <summary>
        /// Maps crew grades to fixed label rows, SSR first and N fourth. A grade outside these four
        /// is counted but never shown, and a row with no matching grade is left blank.
        /// </summary>
        void ShowProbability_Crew()           // 크루 뽑기 확률 보여주기.
        {
            foreach(KeyValuePair<string, ClassProbability> item in dictProbability)
            {
                switch (item.Key)
                {
                    case "SSR":
                        listLabel[(int)eUILabel.label_p_grade1_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade1_num].text = item.Value.speciesNum.ToString();
                        // The percent is the summed rate divided by 100 with two decimals, so a
                        // total of 1234 reads 12.34.
                        listLabel[(int)eUILabel.label_p_grade1_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "SR":
                        listLabel[(int)eUILabel.label_p_grade2_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade2_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade2_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "R":
                        listLabel[(int)eUILabel.label_p_grade3_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade3_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade3_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "N":
                        listLabel[(int)eUILabel.label_p_grade4_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade4_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade4_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;
                }
            }
        }

        /// <summary>
        /// Same row layout as the crew version, using item grade texts: unique fills the first row
        /// and common the fourth. Any other grade text is counted but not shown.
        /// </summary>
        void ShowProbability_Item()           // 아이템 뽑기 확률 보여주기.
        {
            foreach (KeyValuePair<string, ClassProbability> item in dictProbability)
            {
                switch (item.Key)
                {
                    case "unique":
                        listLabel[(int)eUILabel.label_p_grade1_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade1_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade1_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "rare":
                        listLabel[(int)eUILabel.label_p_grade2_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade2_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade2_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "uncommon":
                        listLabel[(int)eUILabel.label_p_grade3_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade3_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade3_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;

                    case "common":
                        listLabel[(int)eUILabel.label_p_grade4_name].text = item.Key;
                        listLabel[(int)eUILabel.label_p_grade4_num].text = item.Value.speciesNum.ToString();
                        listLabel[(int)eUILabel.label_p_grade4_percent].text = (item.Value.probability / 100f).ToString("0.00");
                        break;
                }
            }
        }

        void InitUIObj()
        {
            // Only children with one of these prefixes are kept. The if-chain below sorts each
            // into its list in the order Descendants yields them, and that order fixes the enum
            // indexes.
            IEnumerable<GameObject> childrens = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_") || x.name.StartsWith("label_p_") || x.name.StartsWith("obj_p_") || x.name.StartsWith("spr_p_") || x.name.StartsWith("tex_p") || x.name.StartsWith("pgs_p_"));
            // Clearing first lets a repeated call rebuild the lists instead of appending a second
            // set of entries.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();
            foreach (var _child in childrens)
            {
                if (_child.name.StartsWith("btn_p_") == true)
                {
                    // If the child lacks the component, GetComponent gives null, and that null
                    // still takes its slot, so later indexes stay aligned.
                    UIButton btn = _child.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (_child.name.StartsWith("label_p_") == true)
                {
                    UILabel label = _child.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (_child.name.StartsWith("obj_p_") == true)
                {
                    listObj.Add(_child);
                }
                else if (_child.name.StartsWith("spr_p_") == true)
                {
                    UISprite spr = _child.GetComponent<UISprite>();
                    listSprite.Add(spr);
                }
                else if (_child.name.StartsWith("tex_p") == true)
                {
                    UITexture tex = _child.GetComponent<UITexture>();
                    listTexture.Add(tex);
                }
                else if (_child.name.StartsWith("pgs_p_") == true)
                {
                    UIProgressBar pgs = _child.GetComponent<UIProgressBar>();
                    listProgressBar.Add(pgs);
                }
            }
        }

        void TreatBtnClick()
        {
            // ThrottleFirst passes the first click and drops any further clicks for 0.5 s. Cancel
            // and OK both just hide the view and change no data.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
            
            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
        }
    }
}
