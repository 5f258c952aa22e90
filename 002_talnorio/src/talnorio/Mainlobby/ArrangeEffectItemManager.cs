/*
 * Shows one arrange-effect entry in a scroll list and opens a confirmation popup when the entry is
 * tapped. ArrangeEffectItemInfo carries the entry's data. SetItemInfo stores that object by
 * reference and redraws the lock overlay, name, icon, selection mark and one of two three-texture
 * layouts from it. Awake's click handler later publishes the same stored object inside
 * Msg_OpenPopup_ArrangeEffectConfirm. A click that comes before SetItemInfo therefore sends the
 * default info built by the field initializer.
 */
using System;
using UnityEngine;
using talnorio.Global.Util;
using UniRx;
using UnityEngine.Playables;

namespace talnorio.Mainlobby
{
    //--------------------------------------------------------------------------------------------------
    // Item
    //--------------------------------------------------------------------------------------------------
    public class ArrangeEffectItemInfo : ScrollItemInfo
    {
        /// <summary>
        /// The three per-slot arrays are read by index 0 to 2 in SetItemInfo. The constructor fills
        /// every entry, so no string slot starts out null.
        /// </summary>
        public string[] arrayTexMatch = new string[3];
        public long[] arrayShipIDX = new long[3];
        public long[] arrayShipUID = new long[3];

        public long buffIndex = 0;

        /// <summary>
        /// When true, the item shows lockString over itself and its click handler ignores taps.
        /// </summary>
        public bool isLock = false;
        public bool canLocate = false;
        public string lockString = null;
        public string name = null;
        public string sprIconName = null;
        /// <summary>
        /// Chooses between the flexible and fixed texture layouts. Both layouts read their textures
        /// from arrayTexMatch.
        /// </summary>
        public bool isFlexible = false;
        public string content = null;
        public string flavor = null;

        public FormationModifyMode fmMode = FormationModifyMode.Main;

        public bool Selected = false;


        public ArrangeEffectItemInfo()
        {
            for (int i = 0; i < 3; i++)
            {
                arrayTexMatch[i] = string.Empty;
            }

            for (int i = 0; i < 3; i++)
            {
                arrayShipIDX[i] = 0;
                arrayShipUID[i] = 0;
            }
        }
    }

    public class ArrangeEffectItemManager : ScrollItemManager
    {
        [SerializeField]
        private GameObject objLock = null;
        [SerializeField]
        private UILabel labelLock = null;
        [SerializeField]
        private UILabel labelName = null;
        [SerializeField]
        private UISprite sprIcon = null;
        [SerializeField]
        private GameObject objSelected = null;

        [SerializeField]
        private GameObject objFlexible = null;
        [SerializeField]
        private GameObject objFixed = null;

        [SerializeField]
        private UITexture[] texFlexibleMatch = new UITexture[3];
        [SerializeField]
        private UITexture[] texFixedMatch = new UITexture[3];


        private ArrangeEffectItemInfo aeInfo = new ArrangeEffectItemInfo();

        private void Awake()
        {
            // ThrottleFirst passes the first click and drops any others inside the next 0.5
            // seconds. The lock check runs on each click, so a lock change made through
            // SetItemInfo takes effect at once.
            gameObject.GetComponent<UIButton>()
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Where(_x => !aeInfo.isLock)
                .Subscribe
                (
                    _x =>
                    {
                        var popupMsg = new Msg_OpenPopup_ArrangeEffectConfirm();
                        popupMsg.AEInfo = aeInfo;
                        MessageBroker.Default.Publish(popupMsg);
                    }
                )
            ;
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            // Keeps a reference rather than a copy. The popup message therefore carries the
            // caller's own object, and later changes to it are shared.
            aeInfo = _ItemInfo as ArrangeEffectItemInfo;

            if (aeInfo.isLock)
            {
                objLock.SetActive(true);
                labelLock.text = aeInfo.lockString;
            }
            else
            {
                objLock.SetActive(false);
            }

            labelName.text = aeInfo.name;
            sprIcon.spriteName = aeInfo.sprIconName;

            if (aeInfo.isFlexible)
            {
                objFlexible.SetActive(true);
                objFixed.SetActive(false);

                // Only the visible layout's textures are loaded. Each arrayTexMatch path goes
                // through ResMgr.Refrence and is cast to Texture.
                for (int i = 0; i < 3; i++)
                {
                    texFlexibleMatch[i].mainTexture = (Texture)ResMgr.Instance.Refrence(aeInfo.arrayTexMatch[i], typeof(Texture));
                }
            }
            else
            {
                objFlexible.SetActive(false);
                objFixed.SetActive(true);

                for (int i = 0; i < 3; i++)
                {
                    texFixedMatch[i].mainTexture = (Texture)ResMgr.Instance.Refrence(aeInfo.arrayTexMatch[i], typeof(Texture));
                }
            }

            objSelected.SetActive(aeInfo.Selected);
        }
    }
}
