/*
 * Builds a horizontal strip of small reward icons for one mail, and scrolls it as a two-copy loop
 * when the strip is too wide for the panel. Units come from a pool of "SmallReward" objects, or
 * from the prefab when the pool is empty. Each unit is placed at the summed widths of the units
 * before it. When the total width reaches the panel width, a Start message goes to scroll list 0,
 * and a second copy is built under sRewardParentObj2. Each Arrive from one copy is answered with a
 * Start for the other, so the two copies take turns crossing the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Linq;
using UniRx;
using UnityEngine;



namespace talnorio.Mainlobby
{
    public class SmallRewardListManager : MonoBehaviour
    {
        [SerializeField] private GameObject prefabSmallReward;
        [SerializeField] private GameObject sRewardPoolObj;
        [SerializeField] private GameObject sRewardParentObj;
        [SerializeField] private GameObject sRewardParentObj2;
        /// <summary>
        /// The loops below address exactly two scroll managers, matched by the listIndex values 0
        /// and 1 in the messages.
        /// </summary>
        [SerializeField] private SmallRewardListScrollManager[] arraySmallRewardListScrollManager = new SmallRewardListScrollManager[2];
        private List<GameObject> listSRewardPoolUnit = new List<GameObject>();
        private List<Mailbox.Mail.Item> listReward;
        /// <summary>
        /// Total strip width from the last CreateSmallReward; it is passed in Start messages so the
        /// scrollers know when the strip has passed.
        /// </summary>
        private float listWidth = 0;

        private long mailUID;

        private float panelWidth;

        void Awake()
        {
            // The panel width is read once here and handed to both scroll managers.
            panelWidth = GetComponent<UIPanel>().width;

            CreateSRewardPool();

            Transform _tran = sRewardParentObj.transform;
            _tran.localPosition = Vector3.zero;

            listWidth = 0;

            // Filtering on the current mailUID drops Arrive messages that belong to a strip shown
            // earlier.
            MessageBroker.Default.Receive<MsgMailScroll>().TakeUntilDestroy(this)
                .Where(_x=>_x.mailUID == mailUID && _x.msgType == MsgTypeMailScroll.Arrive)
                .Subscribe(_x=>
                {
                    // An Arrive from list 0 starts list 1 and the other way round, which keeps the
                    // two copies following each other.
                    if (_x.listIndex == 0)
                    {
                        MessageBroker.Default.Publish(new MsgMailScroll() { mailUID = mailUID, listIndex = 1, listWidth = listWidth, msgType = MsgTypeMailScroll.Start});  
                    }
                    else
                    {
                        MessageBroker.Default.Publish(new MsgMailScroll() { mailUID = mailUID, listIndex = 0, listWidth = listWidth, msgType = MsgTypeMailScroll.Start});  
                    }
                });

        }

        public void BlankSRewardListTotal()
        {
            for (int i = 0; i < 2; ++i)
            {
                // A UID of -1 makes the scrollers ignore Start messages sent for the previous
                // mail.
                arraySmallRewardListScrollManager[i].SetMailUID(-1,panelWidth);
            }

            BlankSRewardList(sRewardParentObj);
            BlankSRewardList(sRewardParentObj2);
        }

        public void CreateSmallReward(List<Mailbox.Mail.Item> _listReward, long _mailUID)
        {
            listReward = _listReward;
            mailUID = _mailUID;

            for (int i = 0; i < 2; ++i)
            {
                // The UID is set before any Start is published, because the scrollers only accept
                // Start messages whose UID matches.
                arraySmallRewardListScrollManager[i].SetMailUID(_mailUID,panelWidth);    
            }


            int _X = 0;
            for (int i = 0; i < _listReward.Count; i++)
            {
                // Each unit starts where the previous one ended; unit widths 60 and 80 put units
                // at x = 0 and x = 60, for a total of 140.
                int _xLen = CreateSmallRewardUnit(_X, _listReward[i], sRewardParentObj);
                _X += _xLen;
            }

            listWidth = _X;

            // A strip narrower than the panel stays still at x = 0.
            if (listWidth >= panelWidth)
            {
                MessageBroker.Default.Publish(new MsgMailScroll() { mailUID = mailUID, listIndex = 0, listWidth = listWidth, msgType = MsgTypeMailScroll.Start});

                // The second copy uses the same offsets under its own parent, and waits off-screen
                // until list 0 sends Arrive.
                CreateSecondSmallReward(listReward);
            }
        }

        public void CreateSecondSmallReward(List<Mailbox.Mail.Item> _listReward)
        {
            int _X = 0;
            for (int i = 0; i < _listReward.Count; i++)
            {
                int _xLen = CreateSmallRewardUnit(_X, _listReward[i], sRewardParentObj2);
                _X += _xLen;
            }
        }

        void CreateSRewardPool()
        {
            listSRewardPoolUnit.Clear();

            var listObj =
                sRewardPoolObj.Descendants().Where(x => x.name.Equals("SmallReward"));

            foreach (var _Child in listObj)
            {
                listSRewardPoolUnit.Add(_Child);
            }
        }

        void BlankSRewardList(GameObject _ParentObj)
        {
            var listObj =
                _ParentObj.Descendants().Where(x => x.name.Equals("SmallReward"));

            // Copies the matches into a list first, because Descendants is enumerated lazily and
            // reparenting during that walk would change the hierarchy being walked.
            List<GameObject> _TempList = new List<GameObject>();
            foreach (var _Child in listObj)
            {
                _TempList.Add(_Child);
            }

            for (int i = 0; i < _TempList.Count; i++)
            {
                Transform _t = _TempList[i].transform;
                _t.parent = sRewardPoolObj.transform;
                _t.localPosition = Vector3.zero;
                _t.localScale = Vector3.one;

                listSRewardPoolUnit.Add(_TempList[i]);
            }
        }

        int CreateSmallRewardUnit(int _X, Mailbox.Mail.Item _Reward, GameObject _ParentObj)
        {
            int _Len = 0;

            SmallRewardManager _SmallReward = null;

            if (listSRewardPoolUnit.Count > 0)
            {
                Transform _t = listSRewardPoolUnit[0].transform;

                _t.parent = _ParentObj.transform;

                var _Vec3 = Vector3.zero;
                _Vec3.x = _X;

                _t.localPosition = _Vec3;
                _t.localScale = Vector3.one;

                _SmallReward = listSRewardPoolUnit[0].GetComponent<SmallRewardManager>();

                listSRewardPoolUnit.RemoveAt(0);
            }
            else
            {
                var _SRewardObj = Instantiate(prefabSmallReward);
                Transform _t = _SRewardObj.transform;
                _SRewardObj.name = "SmallReward";

                _t.parent = _ParentObj.transform;

                var _Vec3 = Vector3.zero;
                _Vec3.x = _X;

                _t.localPosition = _Vec3;
                _t.localScale = Vector3.one;

                _SmallReward = _SRewardObj.GetComponent<SmallRewardManager>();
            }

            string _ImgIcon = string.Empty;

            // Icon name depends on the reward type: types 0 and 2 read item_info, 1 reads
            // currency_info, and 3 and 9 use fixed sprites. Other types leave the name empty.
            switch (_Reward.type)
            {
                case 0:
                case 2:
                {
                    string _SQL = "select img_mailbox from item_info where idx = '" + _Reward.idx.ToString() + "'";
                    _ImgIcon = SQLMainLobbyQuery.GetSQLData_One_ToString(_SQL);
                }
                    break;
                case 1:
                {
                    string _SQL = "select img_mailbox from currency_info where idx = '" + _Reward.idx + "'";
                    _ImgIcon = SQLMainLobbyQuery.GetSQLData_One_ToString(_SQL);
                    break;
                }
                case 3:
                {
                    _ImgIcon = "Icon_Mailreward_Char";
                }
                    break;
                case 9:
                {
                    _ImgIcon = "Icon_Mailreward_box";
                }
                    break;
            }

            // The returned width becomes the x offset of the next unit.
            _Len = _SmallReward.SetRewradInfo(_ImgIcon, _Reward.count);

            return _Len;
        }
    }
}
