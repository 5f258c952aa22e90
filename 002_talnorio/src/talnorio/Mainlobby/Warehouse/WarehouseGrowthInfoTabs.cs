/*
 * Tab buttons and tab view for the experience and evolution tabs. Init binds the first two buttons
 * to Reinforce and Breakthrough and shows the requested tab.
 */
using UnityEngine;
using talnorio.Mainlobby.uc;

namespace talnorio.Mainlobby.Warehouse
{
    /// <summary>
    /// 経験値・進化タブのボタンとタブ
    /// </summary>
    public class WarehouseGrowthInfoTabBtn : UCTabBtn<GrowthTabType> {
    }

    public class WarehouseGrowthInfoTabView : UCTabView<GrowthTabType> {

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="_ctrl">UCTabViewMain</param>
        /// <param name="_type">TabType</param>
        public override void Init(UCTabViewMain<GrowthTabType> _ctrl, GrowthTabType _type) {
            base.Init(_ctrl, _type);
			// Needs at least two entries in tabBtnList; their order fixes which tab each button
			// opens.
			tabBtnList[0].GetComponent<WarehouseGrowthInfoTabBtn>().Init(this, GrowthTabType.Reinforce);
			tabBtnList[1].GetComponent<WarehouseGrowthInfoTabBtn>().Init(this, GrowthTabType.Breakthrough);
			ChangeItem(_type);
        }

        /// <summary>
        /// クリック
        /// </summary>
        /// <param name="_type">TabType</param>
        public override void OnClick(GrowthTabType _type) {
			// The stored type and shown tab are updated before the controller is notified, so it
			// sees the new state.
			type = _type;
			ChangeItem(type);
			ctrl.OnClickTabItem(type);
        }
    }
}
