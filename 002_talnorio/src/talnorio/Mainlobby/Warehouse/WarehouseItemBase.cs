/*
 * Holds the fields and selection markers shared by the warehouse list entries: the JSON and static
 * data row, static and dynamic ids, star count, kind and display name. Selection state is not
 * stored in a field. IsChoose and IsCheck read whether the chose and check objects are active, and
 * SetChoose and SetCheck toggle them.
 */
namespace talnorio.Mainlobby.Warehouse
{
    using Newtonsoft.Json.Linq;
    using UnityEngine;

    public class WarehouseItemBase : MonoBehaviour
    {
        // UI sp
        // UIsp
        [SerializeField]
        private GameObject chose;
        [SerializeField]
        protected GameObject check;
        [SerializeField]
        protected UILabel itemNameLabel;
        [SerializeField]
        protected ItemType itemType;   // Item type / 項目類型

        // Variables
        // 變數
        protected InfoListTabType tabType;

        protected JObject jData;        // The data that needs to be updated / 需要用來更新的資料
        protected DataRow lData;
        protected long idx;             // Item static ID / 項目靜態ID
        protected long uid;             // Item dynamic ID / 項目動態ID
        protected int starCount;
        protected string shipKind = string.Empty;
        /// <summary>
        /// Inside the warehouse item classes this field hides Unity's object name, so derived code
        /// that sets name changes only the display name.
        /// </summary>
        protected string name = string.Empty;

        public JObject JData { get { return jData; } }
        public DataRow LData { get { return lData; } }
        public long Idx { get { return idx; } }
        public long Uid { get { return uid; } }
        public string ItemName { get { return name; } }
        public int StarCnt { get { return starCount; } }
        public string ShipKind { get { return shipKind; } }
        public ItemType ItemType { get { return itemType; } }

        public InfoListTabType TabType
        {
            get
            {
                return tabType;
            }
            set
            {
                tabType = value;
            }
        }

        public bool IsChoose
        {
            get { return chose.activeSelf; }
        }

        public bool IsCheck
        {
            get { return check.activeSelf; }
        }

        public void SetChoose(bool _isChoose)
        {
            chose.SetActive(_isChoose);
        }

        /// <summary>
        /// Checking also sets the chose marker to the same value, so checking marks the entry
        /// chosen as well, while SetChoose leaves check untouched.
        /// </summary>
        public void SetCheck(bool _isChoose)
        {
            chose.SetActive(_isChoose);
            check.SetActive(_isChoose);
        }

    }
}
