namespace talnorio.Mainlobby.Warehouse
{
    using UnityEngine;

    /// <summary>
    /// Header label of the info list that shows the current tab's localized title.
    /// </summary>
    public class WarehouseInfoListTitle : MonoBehaviour
    {
        // UI sp
        // UIsp
        [SerializeField]
        private UILabel title;

        // Define
        // 定義
        private InfoListTabType type;
        private WarehouseInfoListMain ctrl;


        /// <summary>
        /// Initialize
        /// 初始化
        /// </summary>
        /// <param name="_ctrl">WarehouseInfoListMain</param>
        /// <param name="_type">InfoListTabType</param>
        public void Init(WarehouseInfoListMain _ctrl, InfoListTabType _type)
        {
            this.ctrl = _ctrl;
            this.ChangeTitle(_type);
        }

        /// <summary>
        /// Change the label text of the letterhead
        /// 更換抬頭的label文字
        /// </summary>
        /// <param name="_type">頁籤類型</param>
        public void ChangeTitle(InfoListTabType _type)
        {
            this.type = _type;

            // Tab types other than Ship and Crew leave the previous title text unchanged.
            switch (type)
            {
                case InfoListTabType.Ship:
                    this.title.GetComponent<UILabel>().text = Localization.Get("ui_565", true);
                    break;
                case InfoListTabType.Crew:
                    this.title.GetComponent<UILabel>().text = Localization.Get("ui_1031", true);
                    break;
            }
        }
    }
}
