/*
 * Plain data for the ship-building screen. ShipBuildInfo describes one buildable entry: ids, tab
 * order, an event flag, display names, a core item, a blueprint item, four material slots and
 * three ShipBuildRate entries. ShipBuildingPopupItem carries one item's type, idx, needed and
 * maximum counts, and image names.
 */
using talnorio.Mainlobby;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SQLAsset;

namespace talnorio.Mainlobby
{
    public class ShipBuildingPopupItem
    {
        public Int64 type;
        public Int64 idx;
        public Int64 needCount;
        public Int64 needMax;
        public string imgName;
        public string imgBGName;
        public string itemName;
        public string imgType;
    }

    public class ShipBuildRate
    {
        public long rate01;
        public long rate50;
        public long rate99;
    }

    public class ShipBuildInfo
    {
        public Int64 idx;
        public Int64 tapOrder;
        public bool isEvent;

        public string shipClassName; //전역탭표시용 선종
        public string presetImgName;
        public string listType;
        public int groupNum;

        public ShipBuildingPopupItem core = new ShipBuildingPopupItem();
        public ShipBuildingPopupItem blueprint = new ShipBuildingPopupItem();
        public ShipBuildingPopupItem[] arrayNeedMaterial = new ShipBuildingPopupItem[4];
        public ShipBuildRate[] arrayBuildRate = new ShipBuildRate[3];

        public Int64 shipIdx;

        /// <summary>
        /// Fills every material and rate slot using the arrays' own lengths, so resizing either
        /// array needs no change here and leaves no slot null.
        /// </summary>
        public ShipBuildInfo()
        {
            for (int leader = 0; leader < arrayNeedMaterial.Length; ++leader)
            {
                arrayNeedMaterial[leader] = new ShipBuildingPopupItem();
            }

            for (int leader = 0; leader < arrayBuildRate.Length; ++leader)
            {
                arrayBuildRate[leader] = new ShipBuildRate();
            }
        }
    }
}
