/*
 * Shows a popup when a kitchen shortage open message arrives: it stores the kitchen that message
 * carries and makes its view visible. Awake first collects prefixed child objects into typed
 * lists, then wires the buttons by indexing those lists with the enums. Confirming publishes a
 * kitchen popup open message with the stored kitchen and hides the view. Declining or cancelling
 * only hides it, as does a close-all message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using talnorio.Global.DataManager;
using static talnorio.Mainlobby.Dormitory;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using talnorio.MainLobby;

namespace talnorio.Mainlobby
{
    public class Popup_KitchenShortage : MonoBehaviour
    {
        /// <summary>
        /// Kitchen taken from the latest open message and passed on when ok is pressed; until an
        /// open message arrives it is a fresh default instance.
        /// </summary>
        private Kitchen kitchen = new Kitchen();

        #region Define
        /// <summary>
        /// Values are indices into listBtn, so each must match that button's position among the
        /// btn_p_ objects in traversal order: ok first, no second, cancel third.
        /// </summary>
        private enum eUIBtn
        {
            btn_p_ok = 0,
            btn_p_no = 1,
            btn_p_cancel = 2,
        }

        private enum eUIObj
        {
            obj_p_view = 0,
        }

        /// <summary>
        /// InitUIObj fills these lists in the order the matching descendants are found, and the
        /// enums index into them.
        /// </summary>
        private List<UIButton> listBtn = new List<UIButton>();
        private List<UILabel> listLabel = new List<UILabel>();
        private List<GameObject> listObj = new List<GameObject>();
        private List<UITexture> listTexture = new List<UITexture>();
        private List<UISprite> listSprite = new List<UISprite>();
        private List<UIProgressBar> listProgressBar = new List<UIProgressBar>();
        #endregion

        #region Unity Methods
        void Awake()
        {
            // Must run before TreatBtnClick, which indexes listBtn and listObj and would fail on
            // empty lists.
            InitUIObj();
            TreatBtnClick();
            // TakeUntilDestroy ends the subscription when this component is destroyed, so a later
            // message never reaches a destroyed view.
            MessageBroker.Default.Receive<Msg_PopupOpen_KitchenShortage>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                kitchen = _x.kitchen;
                listObj[(int)eUIObj.obj_p_view].SetActive(true);
            });
            
            MessageBroker.Default.Receive<Msg_CloseAllBasePopup>().TakeUntilDestroy(this).Subscribe(_x => {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
        }
        #endregion



        private void InitUIObj()
        {
            // Collects every descendant at any depth whose name starts with one of the six
            // prefixes. The lists are cleared first so that a repeated call rebuilds them without
            // duplicates.
            var all_object = this.gameObject.Descendants().Where(x => (x.name.StartsWith("btn_p_")) || (x.name.StartsWith("label_p_")) || (x.name.StartsWith("obj_p_")) ||
                 (x.name.StartsWith("spr_p_")) || (x.name.StartsWith("tex_p")) || (x.name.StartsWith("pgs_p_")));

            //reset
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            //get,set
            foreach (var item in all_object)
            {
                // The prefix checks form an else-if chain, so each object goes into one list only.
                // Buttons, labels, sprites, textures and progress bars store the component from
                // GetComponent, while obj_p_ items store the GameObject itself.
                if (item.name.StartsWith("btn_p_"))
                {
                    var obj = item.GetComponent<UIButton>();
                    listBtn.Add(obj);
                }
                else if (item.name.StartsWith("label_p_"))
                {
                    var obj = item.GetComponent<UILabel>();
                    listLabel.Add(obj);
                }
                else if (item.name.StartsWith("obj_p_"))
                {
                    listObj.Add(item);
                }
                else if (item.name.StartsWith("spr_p_"))
                {
                    var obj = item.GetComponent<UISprite>();
                    listSprite.Add(obj);
                }
                else if (item.name.StartsWith("tex_p"))
                {
                    var obj = item.GetComponent<UITexture>();
                    listTexture.Add(obj);
                }
                else if (item.name.StartsWith("pgs_p_"))
                {
                    var obj = item.GetComponent<UIProgressBar>();
                    listProgressBar.Add(obj);
                }
            }
        }

        void TreatBtnClick()
        { 
            // ThrottleFirst passes the first click and drops further clicks for the next half
            // second, so a double tap acts only once.
            listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
            
            listBtn[(int)eUIBtn.btn_p_no].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
            // Hands the stored kitchen, with show set to true, to whatever listens for the kitchen
            // popup open message, then hides this popup.
            listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5f)).Subscribe(_x =>
            {
                MessageBroker.Default.Publish(new Msg_PopupOpen_Kitchen{kitchen = kitchen, show = true});
                listObj[(int)eUIObj.obj_p_view].SetActive(false);
            });
        }
    }
}
