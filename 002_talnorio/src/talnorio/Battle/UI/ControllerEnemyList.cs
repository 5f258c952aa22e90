/*
 * Builds and maintains the battle's enemy list panel. Awake records the panel's shown and hidden
 * positions and fills up to three slots from the enemy ships in ControllerShip.table. A MsgRefresh
 * broadcast clears and rebuilds the slots. Each filled slot binds its HP bars, label, name,
 * portrait and dead-state widgets to one ship UID, stores that ship's selection sprite in
 * dicTable, and turns clicks into a retarget message. Once the battle is playing, the camera's
 * target decides which single selection sprite stays visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using System.Collections;

namespace talnorio.Battle.UI
{
    // 敵リスト
    public class ControllerEnemyList : MonoBehaviour
    {
        private bool isShow = true;

        public class MsgRefresh // リフレッシュ
        {
        }
        private UIButton toggleShow;
        private Transform view;
        private Vector3 showPos;
        private Vector3 hidePos;
        private TweenPosition tw;

        /// <summary>
        /// Maps each listed ship UID to its slot's Spr_Choice child; filled by Matching and emptied
        /// by ClearTable, so a UID can be added only once per build.
        /// </summary>
        private Dictionary<string, Transform> dicTable = new Dictionary<string, Transform>();

        /// <summary>
        /// Holds only the current table's HP-label and button subscriptions; cleared on each
        /// rebuild so old slots stop reacting.
        /// </summary>
        private CompositeDisposable tableDisposables = new CompositeDisposable();

        private void Awake()
        {
            view = transform.Find("view").transform;
            tw = view.GetComponent<TweenPosition>();

            // Both positions start at the view's current local position; only the hidden one then
            // has x set to -240.
            hidePos = showPos = view.transform.localPosition;
            hidePos.x = -240;
            isShow = true;

            MakeTable();

            MessageBroker.Default.Receive<MsgRefresh>()
            .Subscribe(_ =>
            {
                OnReset();
            })
            .AddTo(this);
        }

        private void OnReset()
        {
            // Clearing first is required: Dictionary.Add in Matching throws if a UID from the
            // previous build is still present.
            ClearTable();
            MakeTable();
        }

        private IEnumerator Start()
        {
            // Polls once per frame, so the camera-target watch below starts only after the battle
            // is playing.
            while(scene_battle.Instance.STATUS != scene_battle.Status.PLAYBATTLE)
            {
                yield return null;
            }

            //更新イベント
            this.ObserveEveryValueChanged(_x => CameraSmoothFollow.Instance.targetEnd)
                .TakeUntilDestroy(gameObject)
                .Where(_x => _x != null)
                .Select(_x => CameraSmoothFollow.Instance.targetEnd.GetComponentInChildren<ControllerShip>())
                .Subscribe(_x =>
                {
                    var ship = _x as ControllerShip;
                    // A target not in the list changes nothing; otherwise every selection sprite
                    // is hidden and only the target's is shown.
                    if (dicTable.ContainsKey(ship.UID))
                    {
                        //全削除
                        foreach (var item in dicTable)
                        {
                            item.Value.gameObject.SetActive(false);
                        }
                        //表示
                        dicTable[ship.UID].gameObject.SetActive(true);
                    }
                });
        }

        private void Matching(ControllerShip ship, string uiRootName)
        {
            // A null ship just hides the slot and adds nothing to dicTable; otherwise the slot is
            // shown and each widget under it receives the ship UID.
            Transform uiRoot = view.FindIgnoreActive(uiRootName);

            if (ship == null)
            {
                uiRoot.gameObject.SetActive(false);
                return;
            }

            if (uiRoot != null)
            {
                uiRoot.gameObject.SetActive(true);
                ControllerHPBar[] bar = uiRoot.GetComponentsInChildren<ControllerHPBar>();
                foreach (var item in bar)
                {
                    item.ShipUID = ship.UID;
                    item.Refresh();
                }

                #region HP表示
                var value = uiRoot.FindIgnoreActivePath("Progress_HP/Label_HP");
                if (value != null)
                {
                    UILabel label_hp = value.GetComponent<UILabel>();

                    if (label_hp != null)
                    {
                        //HP
                        label_hp.gameObject.ObserveEveryValueChanged(_x => ship.HP)
                            .TakeUntilDestroy(label_hp.gameObject)
                            .Subscribe(_x =>
                            {
                                label_hp.text = string.Format("{0}/{1}", ship.HP, ship.MAXHP);
                            }).AddTo(tableDisposables);
                    }
                }
                #endregion

                ControllerShipName omi = uiRoot.GetComponentInChildren<ControllerShipName>();
                omi.UID = ship.UID;

                ControllerPotrait op = uiRoot.GetComponentInChildren<ControllerPotrait>();
                op.UID = ship.UID;

                ControllerEnemyDeadState oed = uiRoot.GetComponentInChildren<ControllerEnemyDeadState>();
                oed.UID = ship.UID;


            }
            dicTable.Add(ship.UID, uiRoot.Find("Spr_Choice"));
            UIButton button = uiRoot.GetComponentInChildren<UIButton>();

            if (button != null)
            {
                //選択された時
                button.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
                {

                    try
                    {
                        // First throws when the ship has left the table or is not LIVE; the empty
                        // catch swallows that, so nothing is published.
                        var target = ControllerShip.table.Where(_xx => _xx.Key == ship.UID && _xx.Value.eState == ControllerShip.eSTATE.LIVE).First();
                        MessageBroker.Default.Publish(new ControllerShip.MsgFindNewTarget { NewTargetShipUID = target.Value.UID });
                    }
                    catch (Exception) { }
                }).AddTo(tableDisposables);
            }
        }

        private void ClearTable()
        {
            tableDisposables.Clear();
            dicTable.Clear();
        }

        private void MakeTable()
        {
            // Enemies are ships whose team differs from the player's; only the first ship found
            // per position is used.
            IEnumerable<ControllerShip> EnemyShips = ControllerShip.table.Select(_x => _x.Value).Where(_x => _x.myTeam != scene_battle.MyTeam);

            ControllerShip LEFT_Ship = EnemyShips.Where(_x => _x.Position == BattleData.Position.LEFT).FirstOrDefault();
            ControllerShip BASE_Ship = EnemyShips.Where(_x => _x.Position == BattleData.Position.BASE).FirstOrDefault();
            ControllerShip RIGHT_Ship = EnemyShips.Where(_x => _x.Position == BattleData.Position.RIGHT).FirstOrDefault();

            // Slot names are fixed by position: BASE to HPEnemy00, LEFT to HPEnemy01, RIGHT to
            // HPEnemy02.
            Matching(BASE_Ship, "HPEnemy00");
            Matching(LEFT_Ship, "HPEnemy01");
            Matching(RIGHT_Ship, "HPEnemy02");
        }

        #region  スライドショー
        private void ShowSlide()
        {
            tw.enabled = true;
            // Tweening from the current position lets a slide started midway continue without
            // jumping.
            tw.from = view.localPosition;
            tw.to = showPos;
            tw.ResetToBeginning();
            tw.PlayForward();
        }

        private void HideSlide()
        {
            tw.enabled = true;
            tw.from = view.localPosition;
            tw.to = hidePos;
            tw.ResetToBeginning();
            tw.PlayForward();
        }
        #endregion

        // Update is called once per frame
        void Update()
        {

        }

    }
}
