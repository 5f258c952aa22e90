/*
 * Builds and shows the raid league reward popup. Awake first collects the prefixed child UI
 * objects into typed lists, which the enums index, and then wires the cancel button. It also
 * subscribes to MsgOpenRaidRewardInfoPopup, which rebuilds the scroll list from the local SQL
 * tables and then shows the view. Each league row becomes a RaidRewardItemInfo holding up to three
 * rewards, which ScrollItemListManager hands to the item views.
 */
using arpeggio.net;
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Unity.Linq;
using System.Linq;

#region MainLobby
namespace talnorio.Mainlobby
{
    /// <summary>
    /// Popup_RaidRewardInfoManager Class
    /// </summary>
    public class Popup_RaidRewardInfoManager : MonoBehaviour
    {
        /// <summary>
        /// Enum values are used as positions in listBtn, so their order must match the order in
        /// which btn_p_ children are found by InitUIObj.
        /// </summary>
        enum eUIBtn
        {
            btn_p_cancel
        }
        /// <summary>
        /// obj_p_view and obj_p_list must be found in this order among the obj_p_ children for the
        /// indices to hit the right objects.
        /// </summary>
        enum eUIObj
        {
            obj_p_view,
            obj_p_list
        }

        ScrollItemListManager scrollManager;

        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UISprite> listSprite = new List<UISprite>();

        void Awake()
        {
            InitUIObj();
            TreatBtnClick();

            // This needs listObj to be filled already, which is why InitUIObj runs first.
            scrollManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();

            MessageBroker.Default.Receive<MsgOpenRaidRewardInfoPopup>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                CreateRewardList();
                listObj[(int)eUIObj.obj_p_view].SetActive(true);
            });
        }

        void CreateRewardList()
        {
            // Clears the previous rows so that opening the popup again does not stack old entries.
            scrollManager.InitScroll();

            string query = "select icon, name, league_reward_idx from raid_league_info";
            List<SQLMultiString> listSQLRes = new List<SQLMultiString>();
            SQLMainLobbyQuery.GetSQLDataMulti(query, ref listSQLRes);

            for (int i = 0; i < listSQLRes.Count; ++i)
            {
                RaidRewardItemInfo info = new RaidRewardItemInfo();
                var res = listSQLRes[i];

                // Columns come back in query order: 0 is the icon, 1 is the name text code and 2
                // is the league reward index.
                info.gradeImgName = res.listReturn[0];
                // The current Localization.language is used as the column name, so the text comes
                // from the column for that language.
                info.rankingSection = SQLMainLobbyQuery.GetSQLData_One_ToString("select " + Localization.language +
                    " from raid_boss_text where code = '" + EscapeSQLValue(res.listReturn[1]) + "'");

                // The nine columns come back as three triples of type, index and value, one triple
                // for each product slot.
                query = "select product_1_type, product_1_idx, product_1_value, product_2_type, product_2_idx, product_2_value, product_3_type, product_3_idx, product_3_value" +
                    " from package_info as pi inner join item_info as ii on pi.idx=ii.package_idx where ii.idx='" + EscapeSQLValue(res.listReturn[2]) + "'";
                List<long> listReward = new List<long>();
                SQLMainLobbyQuery.GetSQLData(query, ref listReward);

                // The indexing assumes the query filled all nine values.
                for (int j = 0; j < 3; ++j)
                {
                    // j + j * 2 equals 3j, so slot 0 reads 0..2, slot 1 reads 3..5 and slot 2
                    // reads 6..8; a type of 0 marks an empty slot, and that slot is skipped.
                    if (listReward[j + j * 2] != 0)
                    {
                        RaidRewardItemInfo.Reward reward = new RaidRewardItemInfo.Reward();
                        SQLMainLobbyQuery.GetRewardImg(listReward[j + j * 2], listReward[j + j * 2 + 1], ref reward.rewardImgName, ref reward.rewardImgBGName, ref reward.rewardImgType);
                        // The value column is the count, narrowed from long to int.
                        reward.rewardCount = (int)listReward[j + j * 2 + 2];

                        info.listReward.Add(reward);
                    }
                }

                scrollManager.CreatePosNItem(info, i);
            }
        }

        /// <summary>
        /// SQL 문자열 값 이스케이프
        /// </summary>
        static string EscapeSQLValue(string value)
        {
            // Doubles each single quote so the value stays inside the quoted SQL literal, for
            // example it's becomes it''s; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// InitUIObj
        /// </summary>
        void InitUIObj()
        {
            // Only children whose names carry one of the four prefixes are kept, in the order
            // Descendants yields them, and that order sets each list's indices.
            var objs = gameObject.Descendants().Where(x => x.name.StartsWith("btn_p_")
                || x.name.StartsWith("label_p_")
                || x.name.StartsWith("obj_p_")
                || x.name.StartsWith("spr_p_"));

            // The lists are cleared first so that a second call does not append duplicates.
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();

            foreach (var obj in objs)
            {
                if (obj.name.StartsWith("btn_p_"))
                {
                    var val = obj.GetComponent<UIButton>();
                    listBtn.Add(val);
                }
                else if (obj.name.StartsWith("label_p_"))
                {
                    var val = obj.GetComponent<UILabel>();
                    listLabel.Add(val);
                }
                else if (obj.name.StartsWith("obj_p_"))
                {
                    var val = obj;
                    listObj.Add(val);
                }
                else if (obj.name.StartsWith("spr_p_"))
                {
                    var val = obj.GetComponent<UISprite>();
                    listSprite.Add(val);
                }
            }
        }

        /// <summary>
        /// 이벤트 처리
        /// </summary>
        void TreatBtnClick()
        {
            // Clicks within 0.5 s of the last one that passed are dropped; the popup is only
            // hidden, not destroyed.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
        }
    }
}
#endregion
