/*
 * Defines the data and the click message for shop category tabs, and the tab widget that acts as
 * one button of a single-choice group. Each tab publishes its shop type when clicked, and every
 * tab listens for that message: a tab turns its on state on when the type matches its own and off
 * otherwise. SetItemInfo fills the label and icon and marks the tab at index 0 as selected at
 * start.
 */
using System;
using Newtonsoft.Json.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby
{
    #region struct & class
    public class StoreTabInfo : ScrollItemInfo
    {
        public string shop_Type;
        public string name_Text;
        public string shop_Icon;
        public int list_Type;
        public int shop_Order;
        public int auto_Open;
    }
    #endregion class & class


    public class MsgClick_ShopTab
    {
        public string shop_Type;
    }

    public class StoreTab : ScrollItemManager
    {
        [SerializeField] GameObject objOn;
        [SerializeField] GameObject objOff;

        [SerializeField] UILabel labelOn;
        [SerializeField] UILabel labelOff;

        [SerializeField] UISprite spriteOn;
        [SerializeField] UISprite spriteOff;

        StoreTabInfo storeTabInfo = new StoreTabInfo();
        //==================================================================================
        // Unity Event
        //==================================================================================

        
        private void Awake()
        {
            // A click only announces this tab's shop type; the highlight change comes back through
            // the subscription below, as it does for every other tab.
            gameObject.GetComponent<UIButton>() //중첩되니까 버튼에만
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(.5))
                .Subscribe(_x =>
                {
                    MessageBroker.Default.Publish<MsgClick_ShopTab>(
                        new MsgClick_ShopTab
                        {
                            shop_Type = storeTabInfo.shop_Type
                        });
                });
               

            MessageBroker.Default.Receive<MsgClick_ShopTab>().TakeUntilDestroy(this)
                .Subscribe(_x =>
                {
                    // Tabs are matched by shop type string, so any tab whose type equals the
                    // clicked one shows as selected.
                    if(_x.shop_Type.Equals(storeTabInfo.shop_Type))
                    {
                        objOff.SetActive(false);
                        objOn.SetActive(true);                      
                    }
                    else
                    {
                        objOff.SetActive(true);
                        objOn.SetActive(false);
                    }
                });
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            storeTabInfo = _ItemInfo as StoreTabInfo;

            // Reads the localized name from the column named by the current language and matches
            // the code with single quotes doubled for SQL; a null name_Text queries for an empty
            // code.
            labelOn.text = SQLMainLobbyQuery.GetSQLData_One_ToString("select "+ Localization.language + " from shop_name_text where code='" + (storeTabInfo.name_Text ?? string.Empty).Replace("'", "''") + "'");
            labelOff.text = labelOn.text;
            spriteOn.spriteName = storeTabInfo.shop_Icon;
            spriteOff.spriteName = storeTabInfo.shop_Icon;
               
            //첫번째건 활성화시킴
            if(_Index==0)
            {
                // Index 0 starts selected until a click message changes it.
                objOff.SetActive(false);
                objOn.SetActive(true);
            }
            else
            {
                objOff.SetActive(true);
                objOn.SetActive(false);
            }
        }
    }
}
