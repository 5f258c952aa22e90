/*
 * Gathers the popup's UI parts on Awake by scanning its descendant objects and sorting each into a
 * typed list of buttons, labels, plain objects, sprites, textures or progress bars by name prefix.
 * Awake runs this scan first, then the click setup.
 */
using Unity.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace talnorio.Mainlobby
{
    public partial class Popup_Default : MonoBehaviour
    {

        const string PREF_TAG = "obj_p_";
        const string PREF_BTN = "btn_p_";
        const string PREF_LABEL = "label_p_";
        const string PREF_PROGRESS = "pgs_p_";
        const string PREF_SPRITE = "spr_p_";
        /// <summary>
        /// Unlike the others this prefix has no trailing underscore, so any name beginning "tex_p"
        /// counts as a texture.
        /// </summary>
        const string PREF_TEXTURE = "tex_p";

        /// <summary>
        /// InitUIObj refills each list in the order the descendants are walked.
        /// </summary>
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        private void Awake()
        {
            InitUIObj();
            TreatBtnClick();
        }

        void InitUIObj()
        {
            // The query is lazy, so it runs only in the foreach below, after the lists are
            // cleared; the popup object itself is not included.
            var objs = from obj in gameObject.Descendants() where obj.name.StartsWith(PREF_BTN) || obj.name.StartsWith(PREF_LABEL) || obj.name.StartsWith(PREF_TAG) || obj.name.StartsWith(PREF_SPRITE) || obj.name.StartsWith(PREF_TEXTURE) || obj.name.StartsWith(PREF_PROGRESS) select obj;
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();

            // No prefix is the start of another, so each object lands in exactly one list and the
            // branch order does not matter.
            foreach (var obj in objs)
            {
                if (obj.name.StartsWith(PREF_BTN))
                {
                    // GetComponent gives null when the object lacks the component, so a misnamed
                    // object adds a null entry instead of being skipped.
                    UIButton componentPlease = obj.GetComponent<UIButton>();
                    listBtn.Add(componentPlease);
                }
                else if (obj.name.StartsWith(PREF_LABEL))
                {
                    UILabel componentPlease = obj.GetComponent<UILabel>();
                    listLabel.Add(componentPlease);
                }
                else if (obj.name.StartsWith(PREF_TAG))
                {
                    listObj.Add(obj);
                }//SPRITE
                else if (obj.name.StartsWith(PREF_SPRITE))
                {
                    UISprite componentPlease = obj.GetComponent<UISprite>();
                    listSprite.Add(componentPlease);
                }//TEXTURE
                else if (obj.name.StartsWith(PREF_TEXTURE))
                {
                    UITexture componentPlease = obj.GetComponent<UITexture>();
                    listTexture.Add(componentPlease);
                }//PROGRESS
                else if (obj.name.StartsWith(PREF_PROGRESS))
                {
                    UIProgressBar componentPlease = obj.GetComponent<UIProgressBar>();
                    listProgressBar.Add(componentPlease);
                }
            }

        }

        void TreatBtnClick()
        {
        }


    }
}
