/*
 * Drives a progress bar with one ship's HP. The value comes either from a MsgHPBar whose ShipUID
 * matches this bar's, or from Refresh reading ControllerShip.table. Both go through HpSetting,
 * which tweens from the last target to the new one with iTween and writes each step and the final
 * value as a fraction of MAXHP.
 */
using UnityEngine;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerHPBar : MonoBehaviour
    {
        UIProgressBar uiHPBar;

        public class MsgHPBar // HPバーを減らす
        {
            public string ShipUID;
            public long HP;
            public long MAXHP;
        }

        public string ShipUID;

        long MAXHP;
        long HP;

        [SerializeField]
        //遅延時間
        private float Delay = 0;

        [SerializeField]
        private float easeDuration = 0.5f;

        [SerializeField]
        private bool isLinear = true;

        // 逆再生(減るとき)
        [SerializeField]
        private bool isReverse = false;


        // Use this for initialization
        void Start()
        {
            uiHPBar = this.GetComponent<UIProgressBar>();

            // MsgHPBar受け取り
            MessageBroker.Default.Receive<MsgHPBar>()
                .TakeUntilDestroy(this)
                .Where(_x => _x.ShipUID == ShipUID)
                .Subscribe(_x =>
                {
                    MAXHP = _x.MAXHP;
                    // In reverse mode the bar shows HP lost rather than HP left: MAXHP 1000 with
                    // HP 250 gives a target of 750, a fill of 0.75.
                    if (isReverse)
                    {
                        HpSetting(_x.MAXHP - _x.HP);
                    }
                    else
                    {
                        HpSetting(_x.HP);
                    }
                });
        }

        void OnUpdateHP(float tmpHP)
        {
            uiHPBar.value = tmpHP / (MAXHP * 1.0f);
        }

        void OnCompleteHP()
        {
            uiHPBar.value = HP / (MAXHP * 1.0f);
        }

        public void Refresh()
        {
            if (ControllerShip.table.ContainsKey(ShipUID))
            {
                //  HPBar.Player_HPBar も　Enemy_HPBar　ここにセットする
                MAXHP = ControllerShip.table[ShipUID].MAXHP;
                HpSetting(isReverse ? MAXHP - ControllerShip.table[ShipUID].HP : ControllerShip.table[ShipUID].HP);
            }
        }

        private void HpSetting(long _hp)
        {
            // The tween starts from the previous target, not the value on screen; Stop cancels any
            // tween still running on this GameObject so two never write the bar at once.
            long beforeHP = HP;
            HP = _hp;
            iTween.Stop(this.gameObject);
            float duration = isLinear ? 0.5f : 0.5f;

            // Callbacks are found by name on this GameObject: OnUpdateHP receives each
            // interpolated HP, then OnCompleteHP snaps to the stored HP. Delay and easeDuration
            // set the timing, and isLinear picks linear or elastic easing.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                                                              "name", "enemyhp"
                                                              , "delay", Delay
                                                              , "time", easeDuration
                                                              , "from", (float)beforeHP
                                                              , "to", (float)_hp
                                                              , "easeType", isLinear ? iTween.EaseType.linear : iTween.EaseType.easeOutElastic
                                                              , "onupdatetarget", this.gameObject
                                                              , "oncomplete", "OnCompleteHP"
                                                              , "onupdate", "OnUpdateHP"
                                                          )
                                                      );

        }

    }
}
