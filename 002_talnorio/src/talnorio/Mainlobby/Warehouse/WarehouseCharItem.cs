/*
 * Shows one ship or crew entry in a warehouse list. Refresh clears the markers left from the
 * entry's previous use and looks up the entry's data in ItemDataMgr by the uid in the supplied
 * JSON. It then fills the fields and widgets and clears the neighbour links. The list view's
 * CreateLinkedList sets new links afterwards through SetLink. GetPreItem and GetNextItem walk
 * those links and skip entries flagged as attacking. ReloadJData fetches this entry's JSON again
 * from the stored ships array by uid.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class WarehouseCharItem : WarehouseItemBase
    {
        // our fetching data
        // s我們抓過來的資料
        private ItemDataMgr.ItemStatus curStatus;

        // UI sp
        // UIsp
        [SerializeField]
        protected GameObject atkLabel;
        [SerializeField]
        protected UILabel labelStatus;
        [SerializeField]
        protected UILabel levelLabel;
        [SerializeField]
        protected UILabel levelReinforce;
        [SerializeField]
        protected List<GameObject> starList;
        [SerializeField]
        protected GameObject lockObj;
        [SerializeField]
        protected GameObject location;
        [SerializeField]
        protected GameObject crewPos;
        [SerializeField]
        protected GameObject heartIcon;
        [SerializeField]
        protected GameObject conditionIcon;
        [SerializeField]
        protected UITexture texture;

        // Variables
        // 變數
        protected int level;                        // Role level / 角色等級
        protected long date;                        // The date of obtaining a character / 獲得角色的日期
        protected int breaktrough;
        protected int reinforceCost;                // The cost of enhancing already used coins == EXP / 已使用強化幣的成本 == EXP
        protected int breakthroughCost;             // The cost of using coin to break through / 已使用突破幣的成本
        protected GameObject preItem;               // Turn the list into a two way linked type / 將list轉乘兩個方向的鏈結類型
        protected GameObject nextItem;              // Turn the list into a two way linked type / 將list轉乘兩個方向的鏈結類型
        protected DefaultAbility shipAbility;       // Ship ability / 角色能力
        /// <summary>
        /// Set only by the Ship branch of Refresh; GetPreItem and GetNextItem skip entries where
        /// this is true.
        /// </summary>
        protected Boolean isAtk;                    // Does it participate in attacks / 是否參與攻擊    

        public long Date { get { return date; } }

        public DefaultAbility ShipAbility { get { return shipAbility; } }
        public int Level { get { return level; } }
        public bool IsAttack { get { return isAtk; } }
        public int ReinforceCost { get { return reinforceCost; } }
        public int BreakthroughCost { get { return breakthroughCost; } }
        public GameObject PreItem { get { return preItem; } }
        public GameObject NextItem { get { return nextItem; } }

        /// <summary>
        /// Find the previous item that is not involved in the attack
        /// 找出前一個未參與攻擊的item
        /// </summary>
        /// <returns>返回前一個未參與攻擊的item</returns>
        public GameObject GetPreItem()
        {
            // Recurses backwards through the links until it finds an entry that is not attacking.
            // For example, with A, B, C linked in order and only B attacking, C.GetPreItem()
            // checks B, recurses and returns A. Returns null at the start of the chain, including
            // when every earlier entry is attacking. Each linked object must carry a
            // WarehouseCharItem.
            if(preItem != null)
            {
                if (preItem.GetComponent<WarehouseCharItem>().IsAttack)
                {
                    return preItem.GetComponent<WarehouseCharItem>().GetPreItem();
                }
                else
                {
                    return preItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Find the next item that is not involved in the attack
        /// 找出下一個未參與攻擊的item
        /// </summary>
        /// <returns>返回下一個未參與攻擊的item</returns>
        public GameObject GetNextItem()
        {
            // Works like GetPreItem but forward: attacking entries are skipped by recursion, and
            // null comes back at the end of the chain.
            if(nextItem!= null)
            {
                if (nextItem.GetComponent<WarehouseCharItem>().IsAttack)
                {
                    return nextItem.GetComponent<WarehouseCharItem>().GetNextItem();
                }
                else
                {
                    return nextItem;
                }
            }

            return null;
        }

        public void HideAtkLabel()
        {
            atkLabel.SetActive(false);
        }

        public void HideConditionIcon()
        {
            heartIcon.SetActive(false);
            conditionIcon.SetActive(false);
        }

        /// <summary>
        /// Called by the list view's CreateLinkedList after Refresh, since Refresh clears both
        /// links; either argument is null at an end of the list.
        /// </summary>
        public void SetLink(GameObject pre, GameObject next)
        {
            preItem = pre;
            nextItem = next;
        }        

        /// <summary>
        /// Obtain and update JSON raw data
        /// </summary>
        public void ReloadJData()
        {
            // Parses the full ships array held in the data box and replaces jData with the element
            // whose uid matches the current jData. Single throws if zero or several elements
            // match. The lambda still reads the old jData because the assignment happens only
            // after Single returns.
            var shipJsonRoot = Newtonsoft.Json.Linq.JToken.Parse(databox.Core.data["ships"].Value) as Newtonsoft.Json.Linq.JArray;
            this.jData = shipJsonRoot.Single(data => jData.Value<long>("uid") == data.Value<long>("uid")) as Newtonsoft.Json.Linq.JObject;
        }

        public void Refresh(InfoListTabType _type, Newtonsoft.Json.Linq.JObject _jData)
        {
            this.tabType = _type;
            this.jData = _jData;
            // Items come from a pool and are reused, so markers, icons and the attack flag are
            // reset before any new data is shown.
            HideAtkLabel();
            HideConditionIcon();
            SetChoose(false);
            SetCheck(false);
            isAtk = false;

            switch (_type)
            {
                case InfoListTabType.Ship:
                    {
                        // The uid in the supplied JSON keys the lookup, and StatusReload runs on
                        // the data before any of its fields is copied.
                        ItemDataMgr.ShipItemData data = Singleton<ItemDataMgr>.Instance.GetShipData(jData.Value<long>("uid"));
                        data.StatusReload();

                        // Fill the data
                        this.idx = data.idx;
                        this.uid = data.uid;
                        this.level = data.level;
                        this.date = data.date;
                        this.breaktrough = data.breaktrough;

                        this.lData = data.lData;

                        isAtk = data.isAtk;

                        this.shipKind = data.shipKind;
                        this.starCount = data.starCount;
                        this.reinforceCost = data.reinforceCost;
                        this.breakthroughCost = data.breakthroughCost;

                        // Ships show their level as "Lv." plus the number, e.g. level 12 shows
                        // Lv.12.
                        this.levelLabel.text = "Lv." + this.level;

                        this.curStatus = data.curStatus;

                        this.crewPos.SetActive(false);

                        // An empty image name leaves the icon hidden from the reset above, so only
                        // entries with a condition or favorability sprite show it.
                        if (data.conditionImgName.Length > 0)
                        {
                            this.conditionIcon.SetActive(true);
                            this.conditionIcon.GetComponent<UISprite>().spriteName = data.conditionImgName;
                        }

                        if (data.favorabilityImgName.Length > 0)
                        {
                            this.heartIcon.SetActive(true);
                            this.heartIcon.GetComponent<UISprite>().spriteName = data.favorabilityImgName;
                        }

                        this.shipAbility = data.shipAbility;
                        this.name = data.itemName;

                        // The portrait is loaded through ResMgr from the face_2d column of the
                        // static data row.
                        this.texture.mainTexture = Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence<Texture>(lData["face_2d"].ToString());
                        break;
                    }
                case InfoListTabType.Crew:
                    {
                        // Crew entries keep isAtk false from the reset, so link walking never
                        // skips them, and they show the crew position sprite in place of the
                        // condition icons.
                        ItemDataMgr.CrewItemData data = Singleton<ItemDataMgr>.Instance.GetCrewData(jData.Value<long>("uid"));
                        data.StatusReload();

                        // Fill the data
                        this.idx = data.idx;
                        this.uid = data.uid;
                        this.level = data.level;
                        this.date = data.date;

                        this.lData = data.lData;
                        this.starCount = data.starCount;

                        this.curStatus = data.curStatus;
                        this.crewPos.SetActive(true);
                        this.crewPos.GetComponent<UISprite>().spriteName = data.posImgName;
                        // Crews show their level as a plus value, e.g. level 3 shows +3.
                        this.levelLabel.text = "+" + this.level;
                        this.reinforceCost = data.reinforceCost;

                        this.name = data.itemName;
                        this.texture.mainTexture = Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence<Texture>(lData["face_2d"].ToString());
                        break;
                    }
            }

            // Runs after the switch so both branches share it; curStatus is whatever the chosen
            // branch stored.
            ShowCurStatus(curStatus);
            // name is the base class string field, which hides Unity's object name, so this sets
            // only the label text and does not rename the GameObject.
            this.itemNameLabel.text = name;

            // Turns on the first starCount star objects and hides the rest. With five objects in
            // starList and starCount 3, indices 0 to 2 show and 3 and 4 hide. A starCount larger
            // than the list shows them all.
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

            // The reinforce text and lock marker are reset to hidden. The links are cleared so
            // neighbours from a previous use cannot be followed until SetLink runs again.
            this.levelReinforce.gameObject.SetActive(false);
            this.levelReinforce.text = string.Empty;
            this.lockObj.SetActive(false);
            this.preItem = null;
            this.nextItem = null;
        }

        /// <summary>
        /// Determine whether the ship is assigned to the dormitory
        /// 判斷艦船是否已被指派至宿舍
        /// </summary>
        /// <param name="UID">艦船動態ID</param>
        /// <returns></returns>
        private bool IsInDomitory(long UID)
        {
            // Looks up the base page manager; if it is not available, the ship counts as not in
            // the dormitory.
            Page_Base_Manager instance = (Page_Base_Manager)scene_mainlobby.Instance.GetPageManager(PageName.Base);

            if (instance != null)
            {
                // Any dormitory slot holding this uid counts; FindIndex gives -1 when none does.
                int index = instance.ServerDormitory.slots.FindIndex(_x => { return _x.uid == UID; });
                return (index >= 0);
            }

            return false;
        }

        /// <summary>
        /// Display ship status
        /// 顯示出船隻狀態
        /// </summary>
        /// <param name="status"></param>
        private void ShowCurStatus(ItemDataMgr.ItemStatus status)
        {
            // Without a status label assigned, nothing is shown, not even the attack label.
            if (labelStatus != null)
            {
                // The attack label appears for any status other than None, and the label text is
                // ItemDataMgr's string for that status.
                atkLabel.SetActive(status != ItemDataMgr.ItemStatus.None);
                labelStatus.text = Singleton<ItemDataMgr>.Instance.GetStatusString(status);
            }
        }

    }
}
