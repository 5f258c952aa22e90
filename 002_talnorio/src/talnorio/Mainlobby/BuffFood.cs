/*
 * Shows one active buff food in the main lobby: its sprite, a localized description in a toggled
 * info bubble, and the time left until the buff ends. SetBuffFoodInfo must run first, because it
 * loads the data from the SQL tables and sets initTime, which gates the countdown. After that,
 * each Msg_RefreshTime message redraws the countdown while the Base page is shown, the object is
 * active and the kitchen popup is closed. Opening one bubble closes the bubbles of all other
 * instances.
 */
using System;
using System.Collections.Generic;
using talnorio.Global;
using talnorio.Global.Scene.DataBackup;
using talnorio.Global.Util;
using static talnorio.Mainlobby.Dormitory.Kitchen;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class MsgCloseBuffFoodInfo
    {
        public long clickBuffFoodIdx;
    }

    public class BuffFood : MonoBehaviour
    {
        [SerializeField] private UILabel label_Time;
        [SerializeField] private UILabel label_Info;
        [SerializeField] private UISprite spr_Food;
        [SerializeField] private GameObject obj_InfoBubble;
        [SerializeField] private UIButton btn_BuffFood;

        private bool showBubble;
        private bool initTime;
        private long buffEndTime;
        private bool showKitchen;
        private long buffFoodIdx;
        private float nextRefreshMinTime;

        private static Action dcc = null;

        private void Awake()
        {
            // ThrottleFirst ignores further clicks for 0.5 seconds after one is handled, so a
            // double tap does not toggle the bubble twice.
            btn_BuffFood.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
            {
                showBubble = !showBubble;
                obj_InfoBubble.SetActive(showBubble);
                // The message carries this food's index. The receiving subscription below ignores
                // its own index, so only the other instances close their bubbles.
                MessageBroker.Default.Publish(new MsgCloseBuffFoodInfo() {clickBuffFoodIdx = buffFoodIdx});
            });

            //라벨 output
            MessageBroker.Default.Receive<Msg_RefreshTime>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                if (scene_mainlobby.Instance.NowPage == PageName.Base && initTime && gameObject.activeInHierarchy &&
                    !showKitchen)
                {
                    ShowRemainTime();
                }
            });

            MessageBroker.Default.Receive<Msg_PopupOpen_Kitchen>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                // While the kitchen popup is open, countdown updates stop.
                showKitchen = _x.show;
            });
            
            MessageBroker.Default.Receive<MsgCloseBuffFoodInfo>().TakeUntilDestroy(this)
                .Where(_x => _x.clickBuffFoodIdx != buffFoodIdx).Subscribe(_x =>
                {
                    showBubble = false;
                    obj_InfoBubble.SetActive(showBubble);
                });
        }

        public void SetBuffFoodInfo(Storage _FoodBuff)
        {
            buffFoodIdx = _FoodBuff.idx;

            //버프 food 는 닫아주자...
            showBubble = false;
            obj_InfoBubble.SetActive(showBubble);

            // The query needs two columns in order: index 0 is the ui_text code of the description
            // and index 1 is the sprite name. With fewer results the indexing below fails.
            string query =
                "select buff_description, food_image_sprite from food_info where idx = '" + _FoodBuff.idx + "'";

            List<string> listResult = new List<string>();
            SQLMainLobbyQuery.GetSQLData(query, ref listResult);

            spr_Food.spriteName = listResult[1];

            buffEndTime = _FoodBuff.buff_end_time;

            initTime = true;

            // The description code is looked up in ui_text under the column named by the current
            // language. Single quotes are doubled so the code stays a valid SQL string literal.
            label_Info.text = SQLMainLobbyQuery.GetSQLData_One_ToString(
                "select " + Localization.language + " from ui_text where code='" +
                (listResult[0] ?? string.Empty).Replace("'", "''") + "'");
        }

        public void ShowRemainTime()
        {
            // A gap of zero or less means the buff has ended, measured against the server-adjusted
            // local time.
            if (Singleton<MainLobbyUtilManager>.Instance
                .GetGapTime(buffEndTime, scene_mainlobby.Instance.GServerLocalTime).TotalSeconds <= 0)
            {
                //1시간에 한번씩만 호출한다.
                if (Time.time > nextRefreshMinTime)
                {
                    // nextRefreshMinTime starts at 0, so the first expiry requests server data at
                    // once. Later expiries wait 3600 seconds of Time.time.
                    nextRefreshMinTime = Time.time + 60 * 60;
                    // Once the server data arrives, the Base page's kitchen data is republished as
                    // Msg_Server_KitchenUpdate.
                    scene_mainlobby.Instance.packetManager.Base_Request_ServerData(() =>
                    {
                        Page_Base_Manager _page =
                            scene_mainlobby.Instance.GetPageManager(PageName.Base) as Page_Base_Manager;
                        MessageBroker.Default.Publish(new Msg_Server_KitchenUpdate()
                            {kitchen = _page.ServerDormitory.kitchen});
                    });
                }

                // An ended buff shows a zero gap instead of a negative one.
                label_Time.text = Singleton<MainLobbyUtilManager>.Instance.GetGapTimeToTimeString_D2(0, 0);
            }
            else
            {
                label_Time.text = Singleton<MainLobbyUtilManager>.Instance.GetGapTimeToTimeString_D2(buffEndTime,
                    scene_mainlobby.Instance.GServerLocalTime);
            }
        }
    }
}
