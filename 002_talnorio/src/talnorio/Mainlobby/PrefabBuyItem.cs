/*
 * Drives one cell of a scrolling item list. PrefabBuyItemInfo carries what the cell shows.
 * SetItemInfo picks a sprite or a texture for the icon, sets the background and count, and toggles
 * the obj_u_new marker; its three-argument form also manages a glow effect on the cell whose index
 * equals the total. Awake collects the u-prefixed child widgets into lists indexed by the enums,
 * then makes a click on the cell open the shared PopupItemInfo for this item's idx and type.
 * InitUIObj must have run before SetItemInfo, since every widget is reached through those lists.
 */
namespace talnorio.Mainlobby
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
#pragma warning disable 0649

    using Unity.Linq;

    /// <summary>
    /// Per-cell data passed to SetItemInfo. useHave picks whether the count label shows haveCount
    /// or getCount, and isCrew with that count at 0 turns on obj_u_new. A null effPath means no
    /// effect, and an empty one means a default effect path.
    /// </summary>
    public class PrefabBuyItemInfo : ScrollItemInfo
    {
        public bool useHave;
        public long haveCount;
        public long getCount;
        public string imgName;
        /// <summary>
        /// Only the exact value "sprite" selects the sprite widget. Any other value, null included,
        /// loads imgName as a Texture.
        /// </summary>
        public string imgType;  //texture , sprite
        public string imgBGName;
        public bool isCrew;

        public string effPath;
        public long idx;
        public long type;
    }

    public class PrefabBuyItem : ScrollItemManager
    {
        List<UIButton> listBtn = new List<UIButton>();
        List<UILabel> listLabel = new List<UILabel>();
        List<GameObject> listObj = new List<GameObject>();
        List<UITexture> listTexture = new List<UITexture>();
        List<UISprite> listSprite = new List<UISprite>();
        List<UIProgressBar> listProgressBar = new List<UIProgressBar>();

        /// <summary>
        /// Replaced by the object passed to SetItemInfo. The click handler reads idx and type from
        /// whichever object was set last.
        /// </summary>
        PrefabBuyItemInfo buyItemInfo = new PrefabBuyItemInfo();

        /// <summary>
        /// Effect instance created the first time it is needed and then kept. Later SetItemInfo
        /// calls show or hide it rather than create it again.
        /// </summary>
        GameObject effObj;

        public enum eUITexture { tex_u_item }

        private enum eUILabel { label_u_itemcount }
        private enum eUIObj { obj_u_new, obj_u_effpos }
        private enum eUISprite { spr_u_item, spr_u_itembg }

        void Awake()
        {
            InitUIObj();

            TreatBtnClick();

            // The click comes from the cell's own UIButton, not one from listBtn, and clicks
            // within 0.5 s of an accepted one are dropped. Refresh loads the item before Open
            // shows it. OnOk is replaced with an empty action so that no handler left by an
            // earlier opener runs.
            gameObject.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>       //구매
            {
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupItemInfo>.Instance.Refresh(new talnorio.Global.UI.PopupItemInfo.MsgInfo()
                {
                    idx = (int)buyItemInfo.idx,
                    type = (int)buyItemInfo.type,
                });
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupItemInfo>.Instance.OnOk = () =>
                        {

                        };
                talnorio.Global.UI.PopupBase<talnorio.Global.UI.PopupItemInfo>.Instance.Open();                        
            });
        }

        void InitUIObj()
        {
            // List order follows the order in which Descendants yields matches, and the enums
            // index into it. So spr_u_item must be found before spr_u_itembg, and obj_u_new before
            // obj_u_effpos.
            IEnumerable<GameObject> childrens = this.gameObject.Descendants().Where(x => x.name.StartsWith("btn_u_") || x.name.StartsWith("label_u_") || x.name.StartsWith("obj_u_") || x.name.StartsWith("spr_u_") || x.name.StartsWith("tex_u") || x.name.StartsWith("pgs_u_"));
            listBtn.Clear();
            listLabel.Clear();
            listObj.Clear();
            listSprite.Clear();
            listProgressBar.Clear();
            listTexture.Clear();
            foreach (var _child in childrens)
            {
                if (_child.name.StartsWith("btn_u_") == true)
                {
                    UIButton btn = _child.GetComponent<UIButton>();
                    listBtn.Add(btn);
                }
                else if (_child.name.StartsWith("label_u_") == true)
                {
                    UILabel label = _child.GetComponent<UILabel>();
                    listLabel.Add(label);
                }
                else if (_child.name.StartsWith("obj_u_") == true)
                {
                    listObj.Add(_child);
                }
                else if (_child.name.StartsWith("spr_u_") == true)
                {
                    UISprite spr = _child.GetComponent<UISprite>();
                    listSprite.Add(spr);
                }
                else if (_child.name.StartsWith("tex_u_") == true)
                {
                    UITexture tex = _child.GetComponent<UITexture>();
                    listTexture.Add(tex);
                }
                else if (_child.name.StartsWith("pgs_u_") == true)
                {
                    UIProgressBar pgs = _child.GetComponent<UIProgressBar>();
                    listProgressBar.Add(pgs);
                }
            }
        }

        void TreatBtnClick()
        {
            
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // The as cast gives null for any other ScrollItemInfo type, and the next line then
            // throws. The stored reference is the caller's own object, not a copy.
            buyItemInfo = _ItemInfo as PrefabBuyItemInfo;

            // Exactly one of the two icon widgets is active afterwards, so a cell that is set
            // again never keeps the icon of its previous item.
            if (buyItemInfo.imgType == "sprite")
            {
                listTexture[(int)eUITexture.tex_u_item].gameObject.SetActive(false);
                listSprite[(int)eUISprite.spr_u_item].gameObject.SetActive(true);
                listSprite[(int)eUISprite.spr_u_item].spriteName = buyItemInfo.imgName;
            }
            else
            {
                listSprite[(int)eUISprite.spr_u_item].gameObject.SetActive(false);
                listTexture[(int)eUITexture.tex_u_item].gameObject.SetActive(true);
                listTexture[(int)eUITexture.tex_u_item].mainTexture = (Texture)Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence(buyItemInfo.imgName, typeof(Texture));
            }
            listSprite[(int)eUISprite.spr_u_itembg].spriteName = buyItemInfo.imgBGName;     // 이미지 배경 이름으로 로드하여 띄우기.

            // Crew entries with a count of 0 show obj_u_new, and non-crew entries always hide it.
            // For example, useHave true, isCrew true and haveCount 0 shows the count 0 with the
            // marker on.
            if (buyItemInfo.useHave == true)
            {
                listLabel[(int)eUILabel.label_u_itemcount].text = buyItemInfo.haveCount.ToString();
                if (buyItemInfo.isCrew == true)
                {
                    if(buyItemInfo.haveCount == 0)
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(true);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(false);
                    }
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_new].SetActive(false);
                }
            }
            else
            {
                listLabel[(int)eUILabel.label_u_itemcount].text = buyItemInfo.getCount.ToString();
                if (buyItemInfo.isCrew == true)
                {
                    if (buyItemInfo.getCount == 0)
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(true);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(false);
                    }
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_new].SetActive(false);
                }
            }

            // This overload only fills in the default effect path and creates no effect. The path
            // is written into the caller's info object, so a later call given the same object
            // finds it already set.
            if (buyItemInfo.effPath == null)
                return;

            if (buyItemInfo.effPath == string.Empty)
                buyItemInfo.effPath = @"FX\scene_gacha\FX\ui_reward_glow_white_00";
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index, int _TotNum)
        {
            buyItemInfo = _ItemInfo as PrefabBuyItemInfo;

            if (buyItemInfo.imgType == "sprite")
            {
                listTexture[(int)eUITexture.tex_u_item].gameObject.SetActive(false);
                listSprite[(int)eUISprite.spr_u_item].gameObject.SetActive(true);
                listSprite[(int)eUISprite.spr_u_item].spriteName = buyItemInfo.imgName;
            }
            else
            {
                listSprite[(int)eUISprite.spr_u_item].gameObject.SetActive(false);
                listTexture[(int)eUITexture.tex_u_item].gameObject.SetActive(true);
                listTexture[(int)eUITexture.tex_u_item].mainTexture = (Texture)Singleton<talnorio.Global.Util.ResMgr>.Instance.Refrence(buyItemInfo.imgName, typeof(Texture));
            }
            listSprite[(int)eUISprite.spr_u_itembg].spriteName = buyItemInfo.imgBGName;     // 이미지 배경 이름으로 로드하여 띄우기.


            if (buyItemInfo.useHave == true)
            {
                listLabel[(int)eUILabel.label_u_itemcount].text = buyItemInfo.haveCount.ToString();
                if (buyItemInfo.isCrew == true)
                {
                    if (buyItemInfo.haveCount == 0)
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(true);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(false);
                    }
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_new].SetActive(false);
                }
            }
            else
            {
                listLabel[(int)eUILabel.label_u_itemcount].text = buyItemInfo.getCount.ToString();
                if (buyItemInfo.isCrew == true)
                {
                    if (buyItemInfo.getCount == 0)
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(true);
                    }
                    else
                    {
                        listObj[(int)eUIObj.obj_u_new].SetActive(false);
                    }
                }
                else
                {
                    listObj[(int)eUIObj.obj_u_new].SetActive(false);
                }
            }

            // With no effect path, any effect kept from an earlier call is hidden before
            // returning.
            if (buyItemInfo.effPath == null)
            {
                if (effObj != null)
                    effObj.SetActive(false);
                return;
            }

            if (buyItemInfo.effPath == string.Empty)
                buyItemInfo.effPath = @"FX\scene_gacha\FX\ui_reward_glow_white_00";

            // Only the cell whose index equals _TotNum gets the effect. For example, with _TotNum
            // 5 the call with _Index 5 shows it, while calls with other indexes hide any effect
            // this cell kept.
            if (_Index == _TotNum)
            {
                if (effObj == null)
                {
                    // On first use, ResMgr.Copy makes the instance, which is parented under
                    // obj_u_effpos with unit scale and zero local offset so that it sits on that
                    // anchor.
                    effObj = Singleton<talnorio.Global.Util.ResMgr>.Instance.Copy(buyItemInfo.effPath, typeof(GameObject)) as GameObject;
                    effObj.name = "effObj";
                    effObj.transform.parent = listObj[(int)eUIObj.obj_u_effpos].transform;
                    effObj.transform.localScale = Vector3.one;
                    effObj.transform.localPosition = Vector3.zero;
                }
                else
                {
                    // On reuse, the kept instance is shown even if effPath now names another
                    // effect. Simulate(0) followed by Play on each particle system restarts the
                    // effect from its beginning instead of resuming where it stopped.
                    effObj.SetActive(true);
                    var him = effObj.GetComponentsInChildren<ParticleSystem>();
                    foreach (ParticleSystem _t in him)
                    {
                        _t.Simulate(0);
                        _t.Play();
                    }
                }
            }
            else
            {
                if (effObj != null)
                    effObj.SetActive(false);
            }
        }
    }
}
