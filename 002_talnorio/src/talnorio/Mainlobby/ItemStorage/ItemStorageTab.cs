/*
 * Tab bar in which clicking a button highlights that tab and forwards it to ItemStorageTop. Awake
 * subscribes to clicks, ignoring disabled buttons and clicks within 0.5 s of the last accepted one
 * on the same button. Init, which must run before the first click, highlights Material. A
 * selection mode change resets the highlight to Material and, in multi mode, hides every tab
 * except Material and Reinforce.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {
    public class ItemStorageTab : MonoBehaviour {
        [SerializeField] private List<GameObject> btnList;

        private ItemStorageTop ctrl;

        public void Awake() {
            btnList.ForEach(btn => {
                btn.OnClickAsObservable()
                    .Where(_ => btn.GetComponent<UIButton>().enabled)
                    .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                    .Subscribe(_ => {
                        // This is the highlight from ItemStorageTabBtn.SetActive, which swaps the
                        // on/off graphics. GameObject.SetActive, used below, shows or hides the
                        // whole button.
                        btnList.ForEach(obj => obj.GetComponent<ItemStorageTabBtn>().SetActive(false));
                        btn.GetComponent<ItemStorageTabBtn>().SetActive(true);
                        OnClick(btn);
                    });
            });
        }

        public void Init(ItemStorageTop _ctrl) {
            ctrl = _ctrl;
            foreach(var btn in btnList) {
                var script = btn.GetComponent<ItemStorageTabBtn>();
                if(script.Type == TabType.Material) {
                    script.SetActive(true);
                } else {
                    script.SetActive(false);
                }
            }
        }

        private void OnClick(GameObject _obj) {
            ctrl.OnSelectTab(_obj);
        }

        public void OnChangeSelectType(SelectType _type) {
            btnList.ForEach(btn => {
                // Every button is shown again first, so going back to single mode restores tabs
                // that multi mode hid.
                btn.SetActive(true);
                var script = btn.GetComponent<ItemStorageTabBtn>();
                if(script.Type == TabType.Material) {
                    script.SetActive(true);
                } else {
                    script.SetActive(false);
                }
            });

            // 複数選択ではタブを絞る
            if(_type == SelectType.Multi) {
                btnList.ForEach(btn => {
                    var script = btn.GetComponent<ItemStorageTabBtn>();
                    if(script.Type == TabType.Material || script.Type == TabType.Reinforce) {
                        btn.SetActive(true);
                    } else {
                        btn.SetActive(false);
                    }
                });
            }

        }
    }
}
