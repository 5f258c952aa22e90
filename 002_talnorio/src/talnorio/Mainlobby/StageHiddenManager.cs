/*
 * Shows a chapter's hidden stage in one of two ways: as a locked slot with a tip popup, or as an
 * open stage driven by StageNormalManager. Button wiring and the tip label lookup run lazily on
 * the first SetHiddenStage call.
 */
namespace talnorio.Mainlobby {
    using Unity.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using System;
    using System.Linq;

    public class StageHiddenManager : MonoBehaviour {
        [SerializeField]
        private GameObject objLock;
        [SerializeField]
        private GameObject objStage;
        [SerializeField]
        private GameObject objTip;
        private UIButton btnCloseTip;
        private UILabel labelTipTitle;
        private UILabel labelTipText;

        private void Init()
        {
            // Clicking the lock opens the tip, and the cancel button inside the tip closes it;
            // both are throttled to one click per half second.
            this.objLock.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.objTip.SetActive(true);
            });
            this.objStage.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
            });
            GameObject cancelObj = this.objTip.Child("Btn_Cancel");
            this.btnCloseTip = cancelObj.GetComponent<UIButton>();
            this.btnCloseTip.OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                this.objTip.SetActive(false);
            });
            // The tip labels are found by child path under the tip object. labelTipText also
            // serves as the marker that Init has run.
            GameObject titleObj = this.objTip.Child("Spr_infoFrame/TipTitle");
            this.labelTipTitle = titleObj.GetComponent<UILabel>();
            GameObject textObj = this.objTip.Child("Spr_infoFrame/TipText");
            this.labelTipText = textObj.GetComponent<UILabel>();
        }

        public void SetHiddenStage(ChapterInfo _ChapterInfo, StageObjInfo _HiddenStageObj)
        {
            if (this.labelTipText == null) {
                this.Init();
            }
            if (_ChapterInfo.HiddenOpen) {
                GameObject sortie = null;
                this.objLock.SetActive(false);
                this.objStage.SetActive(true);
                this.objStage.GetComponent<StageNormalManager>().SetHiddenStageInfo(_HiddenStageObj);
                // Scans all descendants of this object and keeps the last one named sortie, which
                // is shown only for relay play stages.
                foreach (GameObject found in from x in this.gameObject.Descendants(null) where x.name.Equals("sortie") select x) {
                    sortie = found;
                }
                sortie.SetActive(_HiddenStageObj.isRelayPlayStage);
            } else {
                // While the stage is locked, the tip texts are filled in advance, but the tip
                // stays hidden until the lock is clicked.
                this.objLock.SetActive(true);
                this.objStage.SetActive(false);
                this.labelTipText.text = _HiddenStageObj.HiddenTipText;
                this.labelTipTitle.text = _HiddenStageObj.HiddenTipTitle;
            }
        }
    }
}
