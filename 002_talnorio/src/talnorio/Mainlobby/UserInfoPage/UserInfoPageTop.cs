/*
 * Fills the top bar of the user info page for one ship: its localized name, its grade icons, its
 * stars and a favorability heart with its buff. Awake wires the back button to publish a change to
 * the Main page on MessageBroker. It also wires the heart icon to show or hide the heart text.
 * Refresh(uid) reads the ship's JSON from WarehouseDef and looks up its name, grade and grade_num
 * in ship_info joined with MM_text. It then finds the favorability band in favorability_info. Each
 * Refresh hides the heart text again, and it only reads the first row of each query.
 */
using talnorio.Mainlobby.Warehouse;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.UserInfoPage
{
    public class UserInfoPageTop : MonoBehaviour
    {
        [SerializeField]
        private UILabel nameLabel;

        [SerializeField]
        private UILabel grade;

        [SerializeField]
        private List<GameObject> gradeObjList;

        [SerializeField]
        private List<GameObject> starList;

        [SerializeField]
        private GameObject backBtn;

        [SerializeField]
        private GameObject heartIcon;

        [SerializeField]
        private GameObject heartTextObj;

        [SerializeField]
        private UILabel heartLabel1;

        [SerializeField]
        private UILabel heartLabel2;

        private void Awake()
        {
            ObservableExtensions.Subscribe<Unit>(Observable.ThrottleFirst<Unit>(Observable.Where<Unit>(ObservableTriggerExtensions.OnClickAsObservable(backBtn), ((Unit _) => backBtn.GetComponent<UIButton>().enabled)), TimeSpan.FromSeconds(0.5)), delegate (Unit _x)
            {
                ((IMessagePublisher)MessageBroker.Default).Publish<MsgMainLobbyChangePage>(new MsgMainLobbyChangePage
                {
                    ChangeToPage = PageName.Main
                });
            });
            // Unlike the back button, this toggle has no throttle, so each enabled click flips the
            // text's visibility.
            ObservableExtensions.Subscribe<Unit>(Observable.Where<Unit>(ObservableTriggerExtensions.OnClickAsObservable(heartIcon), ((Unit _) => heartIcon.GetComponent<UIButton>().enabled)), delegate (Unit _x)
            {
                heartTextObj.SetActive(!heartTextObj.activeSelf);
            });
        }

        public void Refresh(long uid)
        {
            heartTextObj.SetActive(false);
            JObject shipsData = WarehouseDef.GetShipsData(uid);
            long shipIdx;
            // If ship_idx does not parse, shipIdx stays 0 and that value goes into the query.
            long.TryParse(shipsData.Value<string>("ship_idx"), out shipIdx);
            // The MM_text column is picked by the current Localization.language, so the name comes
            // back in the active language.
            DataTable dataTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT t." + Localization.language + ", i.grade, i.grade_num FROM ship_info AS i LEFT JOIN MM_text AS t ON i.mentalmodel_name = t.code WHERE i.idx = " + shipIdx);
            nameLabel.text = dataTable[0][Localization.language].ToString();
            grade.text = dataTable[0]["grade"].ToString();
            // More grade_num means fewer stars. For example, grade_num 1 gives 5 stars and
            // grade_num 4 gives 2. The first starCount entries of starList are shown and the rest
            // hidden. If starCount is larger than the list, all stars show; if it is zero or
            // below, none do.
            int starCount = 6 - int.Parse(dataTable[0]["grade_num"].ToString());
            for (int i = 0; i < starList.Count; i++)
            {
                if (i < starCount)
                {
                    starList[i].SetActive(true);
                }
                else
                {
                    starList[i].SetActive(false);
                }
            }
            // All grade icons are hidden first, so a ship with fewer grade letters leaves no icons
            // over from the previous ship.
            gradeObjList.ForEach(delegate (GameObject gradeObj)
            {
                gradeObj.SetActive(false);
            });
            // N and R use one icon, SR uses two and SSR uses three. Any other grade text leaves
            // every icon hidden.
            switch (grade.text)
            {
                case "N":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_N";
                    break;
                case "R":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                case "SR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S00";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_R00";
                    break;
                case "SSR":
                    gradeObjList[0].SetActive(true);
                    gradeObjList[0].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[1].SetActive(true);
                    gradeObjList[1].GetComponent<UISprite>().spriteName = "Icon_Class_S01";
                    gradeObjList[2].SetActive(true);
                    gradeObjList[2].GetComponent<UISprite>().spriteName = "Icon_Class_R01";
                    break;
            }
            int favorability = shipsData.Value<int>("favorability");
            // This picks the band whose inclusive range holds the value. For example, favorability
            // 50 matches a row with favorability_min <= 50 and favorability_max >= 50.
            DataTable favorabilityTable = Singleton<SqliteDBMgr>.Instance.Execute("SELECT favorability_buff, favorability_image_detail FROM favorability_info WHERE favorability_min <= " + favorability + " AND favorability_max >= " + favorability);
            heartIcon.GetComponent<UISprite>().spriteName = favorabilityTable[0]["favorability_image_detail"].ToString();
            // The UIButton's normalSprite is set too, so the button shows the same heart when it
            // returns to its normal state.
            heartIcon.GetComponent<UIButton>().normalSprite = favorabilityTable[0]["favorability_image_detail"].ToString();
            heartLabel1.text = favorability.ToString();
            heartLabel2.text = favorabilityTable[0]["favorability_buff"].ToString();
            // A positive buff is shown as "+N%"; for example, "10" becomes "+10%". A value of zero
            // or below stays as the bare number.
            if (int.Parse(heartLabel2.text) > 0)
            {
                heartLabel2.text = "+" + heartLabel2.text + "%";
            }
        }
    }
}
