/*
 * Fills a reward popup's grid with one slot per mailbox reward item. Slots named "Pos…" and reward
 * views named "PopupReward" are reused from two pool parents, and prefabs are instantiated only
 * when a pool runs dry. FullGetGo gathers items from every mail whose state is 0. SingleGetGo
 * takes the items of one mail by list index. Both return the old entries to the pools first, then
 * look up each item's display data through SQLMainLobbyQuery and lay it out with CreatePosNReward.
 * Scrolling turns on only when there are more than five entries, which is more than one row.
 */
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class RewardPopupListManager : MonoBehaviour
    {
        [SerializeField] private GameObject prefabPos;
        [SerializeField] private GameObject prefabReward;

        [SerializeField] private GameObject posPoolObj;

        private List<GameObject> listPosPoolUnit = new List<GameObject>();
        private List<GameObject> listPosObj = new List<GameObject>();

        /// <summary>
        /// Index of the next slot to place; it fixes the slot's grid cell and stays equal to
        /// listPosObj.Count.
        /// </summary>
        private int PosNum;

        [SerializeField] private GameObject rewardPoolObj;
        private List<GameObject> listRewardPoolUnit = new List<GameObject>();

        [SerializeField] private GameObject GridObj;

        [SerializeField] private float posLengthX = 135;
        [SerializeField] private float posLengthY = 125;

        private Transform tran;


        /// <summary>
        /// Items gathered by FullGetGo before layout.
        /// </summary>
        private List<Mailbox.Mail.Item> listMailReward = new List<Mailbox.Mail.Item>();

        /// <summary>
        /// Every item is appended as its own entry, whether or not an earlier one shares its idx.
        /// </summary>
        private void AddList(Mailbox.Mail.Item _Item)
        {
            for (int i = 0; i < listMailReward.Count; ++i)
            {
                if (listMailReward[i].idx == _Item.idx)
                {
                    listMailReward.Add(_Item);
                    return;
                }
            }

            listMailReward.Add(_Item);
        }

        public void FullGetGo()
        {
            listMailReward.Clear();

            for (int i = 0; i < scene_mainlobby.Instance.server_mailbox.list.Count; ++i)
            {
                // Only mails whose state is 0 contribute items.
                if (scene_mainlobby.Instance.server_mailbox.list[i].state != 0) continue;

                for (int j = 0; j < scene_mainlobby.Instance.server_mailbox.list[i].items.Count; ++j)
                {
                    AddList(scene_mainlobby.Instance.server_mailbox.list[i].items[j]);
                }
            }

            SetScrollEnable(false);

            BlankReward();
            BlankPos();

            string _Idx = string.Empty;
            string _ImgMailBox = string.Empty;
            string _SpriteBGName = string.Empty;
            string _Type = string.Empty;

            foreach (var temp in listMailReward)
            {
                // Type 0 is rewritten to 2 on the mail item itself before lookup, so the stored
                // item keeps type 2 afterwards.
                if (temp.type == 0) temp.type = 2;

                // The ref strings are overwritten on each call, so every item gets its own sprite
                // names and type text.
                SQLMainLobbyQuery.GetRewardImgNText(temp.type, temp.idx, ref _Idx, ref _ImgMailBox, ref _SpriteBGName,
                    ref _Type);

                CreatePosNReward(_SpriteBGName, _ImgMailBox, _Type, temp.count);
            }

            // Five slots fit per row, so scrolling is needed only once a sixth item starts a
            // second row.
            if (listMailReward.Count > 5) SetScrollEnable(true);
        }

        public void SingleGetGo(long _MailIndex)
        {
            // An index beyond the mail list leaves the popup unchanged.
            if (scene_mainlobby.Instance.server_mailbox.list.Count <= _MailIndex) return;
            SetScrollEnable(false);

            BlankReward();
            BlankPos();

            Mailbox.Mail _mail = scene_mainlobby.Instance.server_mailbox.list[(int) _MailIndex];

            string _Idx = string.Empty;
            string _ImgMailBox = string.Empty;
            string _SpriteBGName = string.Empty;
            string _Type = string.Empty;

            foreach (var temp in _mail.items)
            {
                if (temp.type == 0) temp.type = 2;

                SQLMainLobbyQuery.GetRewardImgNText(temp.type, temp.idx, ref _Idx, ref _ImgMailBox, ref _SpriteBGName,
                    ref _Type);

                CreatePosNReward(_SpriteBGName, _ImgMailBox, _Type, temp.count);
            }

            if (_mail.items.Count > 5) SetScrollEnable(true);
        }

        void CreateRewardPool()
        {
            listRewardPoolUnit.Clear();

            // Collects the reward views already placed under the pool parent in the scene.
            var listObj =
                rewardPoolObj.Descendants().Where(x => x.name.Equals("PopupReward"));

            foreach (var _Child in listObj)
            {
                listRewardPoolUnit.Add(_Child);
            }
        }

        void CreatePosPool()
        {
            listPosPoolUnit.Clear();

            var listObj =
                posPoolObj.Descendants().Where(x => x.name.StartsWith("Pos"));

            foreach (var _Child in listObj)
            {
                listPosPoolUnit.Add(_Child);
            }
        }

        /// <summary>
        /// Builds both pools before any Get call can draw from them.
        /// </summary>
        private void Awake()
        {
            CreatePosPool();
            CreateRewardPool();

            PosNum = 0;
            tran = gameObject.transform;
        }

        /// <summary>
        /// Places a slot in a five-column grid, with column PosNum % 5 and row PosNum / 5 (integer
        /// division). For example, PosNum 7 with default spacing gives x = 2 * 135 = 270 and y =
        /// -(1 * 125) = -125.
        /// </summary>
        public void CreatePosNReward(string _SpriteBGName, string _SpriteName, string _ImgType, long _Count)
        {
            if (listPosPoolUnit.Count > 0)
            {
                Transform _t = listPosPoolUnit[0].transform;
                _t.parent = GridObj.transform;
                // The "Pos" prefix lets Init_listPosObj and CreatePosPool find the slot later.
                _t.name = "Pos" + PosNum.ToString();

                var _Vec3 = Vector3.zero;
                _Vec3.x = PosNum % 5 * posLengthX;
                _Vec3.y = -(PosNum / 5 * posLengthY);

                _t.localPosition = _Vec3;
                _t.localScale = Vector3.one;

                // Pool slot 0 has now been used, so it is taken out of the pool.
                listPosPoolUnit.RemoveAt(0);

                listPosObj.Add(_t.gameObject);
                // CreateReward reads listPosObj[PosNum], which is the slot just added as long as
                // PosNum equals the list count before the add.
                CreateReward(PosNum, _SpriteBGName, _SpriteName, _ImgType, _Count);
            }
            else
            {
                GameObject _NewPos = Instantiate(prefabPos);
                Transform _t = _NewPos.transform;

                _t.parent = GridObj.transform;
                _NewPos.name = "Pos" + PosNum.ToString();

                var _Vec3 = Vector3.zero;
                _Vec3.x = PosNum % 5 * posLengthX;
                _Vec3.y = -(PosNum / 5 * posLengthY);

                _t.localPosition = _Vec3;
                _t.localScale = Vector3.one;

                listPosObj.Add(_t.gameObject);

                CreateReward(PosNum, _SpriteBGName, _SpriteName, _ImgType, _Count);
            }

            ++PosNum;
        }

        /// <summary>
        /// Puts a reward view at the centre of slot _Index, taking it from the pool when one is
        /// free, and fills in its sprites, type text and count.
        /// </summary>
        private void CreateReward(int _Index, string _SpriteBGName, string _SpriteName, string _ImgType, long _Count)
        {
            if (listRewardPoolUnit.Count > 0)
            {
                var _t = listRewardPoolUnit[0].transform;
                _t.parent = listPosObj[_Index].transform;

                _t.localPosition = Vector3.zero;
                _t.localScale = Vector3.one;

                RewardManager _Reward = listRewardPoolUnit[0].GetComponent<RewardManager>();
                _Reward.SetRewardInfo(_SpriteBGName, _SpriteName, _ImgType, _Count, false, false, true);

                listRewardPoolUnit.RemoveAt(0);
            }
            else
            {
                var _RewardObj = Instantiate(prefabReward);
                // The name must be "PopupReward" so that BlankReward's Child lookup and the pool
                // filter find this view again.
                _RewardObj.name = "PopupReward";

                _RewardObj.transform.parent = listPosObj[_Index].transform;
                _RewardObj.transform.localPosition = Vector3.zero;
                _RewardObj.transform.localScale = Vector3.one;

                RewardManager _Reward = _RewardObj.GetComponent<RewardManager>();
                _Reward.SetRewardInfo(_SpriteBGName, _SpriteName, _ImgType, _Count, false, false, true);
            }
        }

        public void SetScrollEnable(bool _Enable)
        {
            GetComponent<UIScrollView>().enabled = _Enable;
        }

        /// <summary>
        /// Stops any spring motion and resets the panel position and clip offset, so the grid shows
        /// again from the top.
        /// </summary>
        public void InitPos()
        {
            SpringPanel _sp = GetComponent<SpringPanel>();
            if (_sp != null)
            {
                _sp.enabled = false;
            }

            Vector3 _Vec3 = new Vector3(0, 13, 0);
            tran.localPosition = _Vec3;

            UIPanel _Panel = GetComponent<UIPanel>();
            _Panel.clipOffset = Vector2.zero;
        }

        public void BlankPos()
        {
            // Walking backwards keeps RemoveAt from shifting entries that have not been visited
            // yet.
            for (int i = listPosObj.Count - 1; i >= 0; --i)
            {
                var _t = listPosObj[i].transform;
                _t.parent = posPoolObj.transform;
                _t.localPosition = Vector3.zero;
                _t.localScale = Vector3.one;

                listPosPoolUnit.Add(listPosObj[i]);
                listPosObj.RemoveAt(i);
            }

            // Resets the layout so the next slot lands in cell 0.
            PosNum = 0;
        }

        public void BlankReward()
        {
            // Rebuilds listPosObj from the slots under the grid so each one's reward can be found.
            // This must run before BlankPos, which empties that list and moves the slots away.
            Init_listPosObj();
            for (int i = 0; i < listPosObj.Count; ++i)
            {
                // Finds the slot's direct child named "PopupReward".
                GameObject _Obj = listPosObj[i].Child("PopupReward");

                var _t = _Obj.transform;
                _t.parent = rewardPoolObj.transform;
                _t.localPosition = Vector3.zero;
                _t.localScale = Vector3.one;

                listRewardPoolUnit.Add(_Obj);
            }
        }

        private void Init_listPosObj()
        {
            listPosObj.Clear();

            var listObj =
                GridObj.Descendants().Where(x => x.name.StartsWith("Pos"));

            foreach (var _Child in listObj)
            {
                listPosObj.Add(_Child);
            }
        }
    }
}
