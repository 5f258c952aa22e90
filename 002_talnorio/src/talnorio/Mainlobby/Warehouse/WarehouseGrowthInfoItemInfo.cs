/*
 * Abstract base for the growth info panel showing one selected character and a list of material
 * items. Init wires the left and right arrows to step to the previous or next character through
 * the controlling view. Subclasses supply Refresh, AddItem and Calculate, and removal here calls
 * Calculate after each change. GetSelectedItemUids turns the current character and the materials
 * into one comma-separated string.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace talnorio.Mainlobby.Warehouse
{
    public abstract class WarehouseGrowthInfoItemInfo : MonoBehaviour
    {
        [SerializeField]
        protected GameObject leftBtn;

        [SerializeField]
        protected GameObject rightBtn;

        [SerializeField]
        protected UITexture charImg;

        [SerializeField]
        protected UILabel expLabel;

        [SerializeField]
        protected GameObject yellowProg;

        [SerializeField]
        protected GameObject blueProg;

        [SerializeField]
        protected UISprite progressbarBackImg;

        [SerializeField]
        protected GameObject progressbarImg;

        /// <summary>
        /// The character being shown; null after ResetType, which makes GetSelectedItemUids return
        /// an empty string.
        /// </summary>
        protected GameObject curItem;
        protected GrowthTabType type;

        protected WarehouseGrowthInfoViewItem ctrl;

        /// <summary>
        /// Material objects chosen for the current character; matched by Uid, not by object
        /// reference.
        /// </summary>
        protected List<GameObject> materialList = new List<GameObject>();

        protected Dictionary<string, float> expValList = new Dictionary<string, float>();

        /// <summary>
        /// プロパティは継承先クラスでアノテーションが仕様できないっぽいので、
        /// 継承して演算処理したい場合は、メソッドでオーバーライドさせましょう。
        /// </summary>
        public abstract void Refresh(GrowthTabType _type, GameObject _item);
        public abstract bool AddItem(GameObject _item);
        protected abstract void Calculate();

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_ctrl">WarehouseGrowthInfoViewItem</param>
        /// <param name="_type">Item Type</param>
        public virtual void Init(WarehouseGrowthInfoViewItem _ctrl, GrowthTabType _type) {
            // Clicks are dropped while the UIButton is disabled, and ThrottleFirst ignores further
            // clicks within half a second of one that passed. The handler reads curItem and ctrl
            // when the click happens, so ctrl being assigned after the subscription is fine once
            // Init has returned.
            leftBtn.OnClickAsObservable()
            .Where(_ => leftBtn.GetComponent<UIButton>().enabled)
            .ThrottleFirst(TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => {
                var item = curItem.GetComponent<WarehouseCharItem>();
                var preItem = item.GetPreItem();
                // At the first or last character no neighbour is returned and the click does
                // nothing.
                if (preItem != null) {
                    ctrl.OnChangeItem(preItem);
                }
            });

            rightBtn.OnClickAsObservable()
            .Where(_ => rightBtn.GetComponent<UIButton>().enabled)
            .ThrottleFirst(TimeSpan.FromSeconds(0.5))
            .Subscribe(_ => {
                var item = curItem.GetComponent<WarehouseCharItem>();
                var nextItem = item.GetNextItem();
                if (nextItem != null) {
                    ctrl.OnChangeItem(nextItem);
                }
            });

            ctrl = _ctrl;
        }

        public virtual void ResetType() {
            type = GrowthTabType.None;
            curItem = null;
        }

        /// <summary>
        /// Example: a current character with uid "100", one character material with Uid 7 and one
        /// item with Idx 3 gives "100,s:7,i:3".
        /// </summary>
        public virtual string GetSelectedItemUids() {
            if (curItem != null) {
                var uids = curItem.GetComponent<WarehouseItemBase>();
                var uid = uids.JData.Value<string>("uid");

                foreach (GameObject obj in materialList) {
                    var info = obj.GetComponent<WarehouseItemBase>();
                    // Unity's object-to-bool conversion makes this true only when the component is
                    // a WarehouseCharItem.
                    if (info as WarehouseCharItem) {
                        uid += ",s:" + info.Uid;
                    }
                    else {
                        uid += ",i:" + info.Idx;
                    }
                }
                return uid;
            }
            return string.Empty;
        }

        public bool RemoveItem(GameObject _item) {
            var info = _item.GetComponent<WarehouseItemBase>();
            // The stored object with the same Uid is looked up, and that stored object is the one
            // unchecked, even if _item is a different instance.
            var item = SearchItem(info.Uid);

            // If no match was found, item is null and Remove returns false, so nothing is
            // unchecked or recalculated.
            bool success = materialList.Remove(item);
            if (success) {
                info = item.GetComponent<WarehouseItemBase>();
                info.SetCheck(false);
                Calculate();
                return true;
            }
            return false;
        }

        public void RemoveAllItem() {
            materialList.Clear();
            Calculate();
        }

        protected GameObject SearchItem(long _shipUid) {
            foreach (GameObject item in materialList) {
                var info = item.GetComponent<WarehouseItemBase>();
                if (info.Uid == _shipUid) {
                    return item;
                }
            }
            return null;
        }
    }
}
