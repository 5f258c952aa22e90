/*
 * Keeps 3D models of the player's PvP defence fleet under three position anchors. When account or
 * PvP challenge data changes while the PvP or challenge page is open, UpdateDefenseFleet3D moves
 * anchor children into a pool object. It then places one model per formation slot, reusing a
 * pooled model with the same name or copying a new one from resources. Models are named after
 * their file name, so later updates can find them in the pool. A MsgShowDefenseFleet3D message
 * turns the view root on or off.
 */
namespace talnorio.Mainlobby
{
    using talnorio.Global;
    using talnorio.Global.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using Unity.Linq;

    public class DefenseFleet3DManager : MonoBehaviour
    {
        /// <summary>
        /// Holds obj_p_ descendants in hierarchy order; index 0 is the view root and index 1 is the
        /// pool, as eUIObj lists them.
        /// </summary>
        private List<GameObject> listObj = new List<GameObject>();
        /// <summary>
        /// Formation slot j of the defence fleet is placed under anchor j.
        /// </summary>
        [SerializeField]
        private GameObject[] arrayDefenseFleetPos = new GameObject[3];

        private void Awake()
        {
            this.InitUIObj();
            MessageBroker.Default.Receive<MsgServerDataChange>().TakeUntilDestroy<MsgServerDataChange>(this).Where<MsgServerDataChange>(delegate (MsgServerDataChange _x) {
                // Reacts to account changes (the defence fleet picked) or PvP challenge changes, and
                // only while a PvP or challenge page is open.
                return ((_x.key == EServerDataKey.account) || ((_x.key == EServerDataKey.challenge) && (_x.challengekey == EServerDataChallengeKey.pvp)));
            }).Subscribe<MsgServerDataChange>(delegate (MsgServerDataChange _x) {
                if ((scene_mainlobby.Instance.NowPage == PageName.BattlePVP) || (scene_mainlobby.Instance.NowPage == PageName.MainChallenge))
                {
                    this.UpdateDefenseFleet3D();
                }
            });
            MessageBroker.Default.Receive<MsgShowDefenseFleet3D>().TakeUntilDestroy<MsgShowDefenseFleet3D>(this).Subscribe<MsgShowDefenseFleet3D>(delegate (MsgShowDefenseFleet3D _x) {
                if (_x.show)
                {
                    this.listObj[0].SetActive(true);
                }
                else
                {
                    this.listObj[0].SetActive(false);
                }
            });
        }

        private void InitUIObj()
        {
            IEnumerable<GameObject> parentObj = from x in base.gameObject.Descendants(null) where x.name.StartsWith("obj_p_") select x;
            this.listObj.Clear();
            foreach (GameObject obj2 in parentObj)
            {
                if (obj2.name.StartsWith("obj_p_"))
                {
                    this.listObj.Add(obj2);
                }
            }
        }

        private void UpdateDefenseFleet3D()
        {
            // Without lobby or account data, nothing is moved.
            if ((scene_mainlobby.Instance.server_main_lobby == null) || (scene_mainlobby.Instance.server_account == null))
            {
                return;
            }
            else
            {
                // The defence fleet index picks a row of the formation's navy table; each row is
                // read at columns 0 to 2.
                int defenseFleetIdx = (int) scene_mainlobby.Instance.server_account.last_challenge_play.pvp.defense_fleet_idx;
                for (int i = 0; i < 3; i++)
                {
                    for (int k = 0; k < this.arrayDefenseFleetPos[i].transform.childCount; k++)
                    {
                        Transform tran = this.arrayDefenseFleetPos[i].transform.GetChild(k);
                        if (tran != null)
                        {
                            // Setting parent keeps the world position, so the saved local position
                            // is reapplied to keep the same local offset under the new parent.
                            Vector3 posLocal = tran.localPosition;
                            tran.parent = this.listObj[1].transform;
                            tran.localPosition = posLocal;
                            tran.localScale = Vector3.one;
                            tran.localRotation = Quaternion.identity;
                        }
                    }
                }
                for (int j = 0; j < 3; j++)
                {
                    // The value is a ship uid; 0 means the slot is empty.
                    long fleetInfo = scene_mainlobby.Instance.server_main_lobby.setFormation.navy[defenseFleetIdx][j];
                    if (fleetInfo != 0L)
                    {
                        long idxByUid = SQLMainLobbyQuery.GetShipIdxByUid(fleetInfo);
                        if (idxByUid == 0L)
                        {
                            // An unknown ship or a missing model path skips only this slot.
                            continue;
                        }
                        string sql = "select MM_model_mainlobby_3d from ship_info where idx = '" + idxByUid.ToString() + "'";
                        string path = SQLMainLobbyQuery.GetSQLData_One_ToString(sql);
                        if (path.Equals(string.Empty) || path.Equals("none"))
                        {
                            continue;
                        }
                        // The file name becomes the object name, so the pool search below can
                        // match the model later.
                        string name = Singleton<MainLobbyUtilManager>.Instance.GetFileNameFromPath(path);
                        bool moveOnly = false;
                        // The first pooled child with the same name is moved to anchor j. Once
                        // moved, it is no longer in the pool, so a second slot with the same model
                        // gets a new copy.
                        for (int m = 0; m < this.listObj[1].transform.childCount; m++)
                        {
                            Transform child = this.listObj[1].transform.GetChild(m);
                            if (child.name == name)
                            {
                                moveOnly = true;
                                Vector3 posLocal = child.localPosition;
                                child.parent = this.arrayDefenseFleetPos[j].transform;
                                child.localPosition = posLocal;
                                child.localScale = Vector3.one;
                                child.localRotation = Quaternion.identity;
                                break;
                            }
                        }
                        if (!moveOnly)
                        {
                            // A new copy is raised by its CharTouchManager's AddedYLocalposInPVP.
                            // Later moves keep the local position, so the raise carries over.
                            GameObject Prefab = (GameObject) Singleton<ResMgr>.Instance.Copy(path, typeof(GameObject));
                            Prefab.name = name;
                            Transform tran = Prefab.transform;
                            CharTouchManager charTouch = Prefab.GetComponent<CharTouchManager>();
                            Vector3 posLocal = tran.localPosition;
                            posLocal.y += charTouch.AddedYLocalposInPVP;
                            tran.parent = this.arrayDefenseFleetPos[j].transform;
                            tran.localScale = Vector3.one;
                            tran.localRotation = Quaternion.identity;
                            tran.localPosition = posLocal;
                        }
                    }
                }
                // After placement, it asks for the idle timeline to play and lifts the ShowPVP3D
                // screen block.
                MessageBroker.Default.Publish<MsgPlayIdleTimeLine>(new MsgPlayIdleTimeLine());
                BlockScreen.UnBlock("ShowPVP3D");
            }
        }

        /// <summary>
        /// The order matches listObj indexes: view 0, pool 1, then the three position objects.
        /// </summary>
        private enum eUIObj
        {
            obj_p_view,
            obj_p_pool,
            obj_p_posl,
            obj_p_posc,
            obj_p_posr
        }
    }
}
