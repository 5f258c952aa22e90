/*
 * Sort control for the skill lab character list. Init attaches a SkillSortListBox to the first
 * sort list. ChangeItem reloads that box for a tab type and selects its last item. Each selection
 * goes to the owning SkillCharSelectView as a sort request.
 */
namespace talnorio.Mainlobby.SkillLab {
    using talnorio.databox;
    using talnorio.Global.Util;
    using talnorio.Mainlobby.uc;
    using talnorio.Mainlobby.Warehouse;
    using Newtonsoft.Json.Linq;
    using UnityEngine;

    public class SkillListSort : UCSortListBoxCtrl<InfoListTabType> {
        [SerializeField]
        private UILabel cntLabel;

        public override void ChangeItem(InfoListTabType _sortType)
        {
            if (this.cntLabel != null) {
                this.sortType = _sortType;
                JToken account = JToken.Parse(Core.data["account"].Value);
                if (this.sortType == InfoListTabType.Ship) {
                    this.cntLabel.text = WarehouseDef.GetShipsCount() + "/" + account.Value<string>("max_ships");
                }
                SkillSortListBox component = this.sortList[0].GetComponent<SkillSortListBox>();
                component.Reload();
                this.OnSelectItem(component.LastItem);
            }
        }

        public override void Init(UCInfoListView<InfoListTabType> _ctrl, InfoListTabType _sortType)
        {
            this.ctrl = _ctrl;
            this.sortList[0].AddComponent<SkillSortListBox>().Init(this, _sortType);
        }

        public override void OnSelectItem(GameObject item)
        {
            (this.ctrl as SkillCharSelectView).OnSort(SortItemType.Sort1_1, item.GetComponent<WarehouseSortItemText>().SortItemType);
        }
    }
}
