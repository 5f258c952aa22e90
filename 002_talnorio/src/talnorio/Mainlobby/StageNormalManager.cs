/*
 * Drives one stage button on the chapter map. SetStageInfo and SetHiddenStageInfo copy a
 * StageObjInfo into the name, icon, relay play marker and trophy sprites, and SetStageInfo also
 * sets the mission item, lock and highlight state. A click publishes Msg_ClickStage with the stage
 * index and hard flag, using the last StageObjInfo set, so one of the two setters must run before
 * the button is clicked.
 */
namespace talnorio.Mainlobby {
    using Unity.Linq;
    using UnityEngine;
    using UniRx;
    using UniRx.Triggers;
    using System;
    using System.Linq;
    using talnorio.Global.Util;

    public class StageNormalManager : MonoBehaviour {
        [SerializeField]
        private UILabel labelStageName;
        [SerializeField]
        private GameObject objLock;
        [SerializeField]
        private UILabel labelLockLevel;
        public long stageIDX;
        private StageObjInfo stageObjInfo;
        [SerializeField]
        private GameObject mission_StageItem;
        /// <summary>
        /// One sprite per trophy slot; each is enabled when the matching StageObjInfo.arrayTroppy
        /// value is nonzero.
        /// </summary>
        [SerializeField]
        private UISprite[] arrayTroppy = new UISprite[3];
        /// <summary>
        /// Arrows and outlines are shown only for the current open stage of an uncleared chapter.
        /// SetStageInfo uses outlines 0 and 1 directly, so the outline array needs two entries.
        /// </summary>
        [SerializeField]
        private GameObject[] arrowObj = new GameObject[2];
        [SerializeField]
        private GameObject[] outLineObj = new GameObject[2];

        private void Awake()
        {
            // Hidden stages always report isHard as false; other stages ask
            // SQLMainLobbyQuery.IsHardStage about the stored index. Clicks are throttled to one
            // per half second.
            this.gameObject.GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst<Unit>(TimeSpan.FromSeconds(0.5)).Subscribe<Unit>(delegate (Unit _x) {
                bool flag = false;
                if (this.stageObjInfo.IsHidden) {
                    flag = false;
                } else {
                    flag = SQLMainLobbyQuery.IsHardStage(this.stageIDX);
                }
                MessageBroker.Default.Publish<Msg_ClickStage>(new Msg_ClickStage {
                    hierarchy = this.gameObject.GetHierarchy("/"),
                    stageIdx = this.stageIDX,
                    isHard = flag
                });
            });
        }

        /// <summary>
        /// Lighter setup for a hidden stage, with no mission item, lock or highlight handling. The
        /// relay play marker is only touched when the stage is relay play, and then it is shown.
        /// </summary>
        public void SetHiddenStageInfo(StageObjInfo _StageObjInfo)
        {
            GameObject sortie = null;
            this.stageObjInfo = _StageObjInfo;
            if (_StageObjInfo.isRelayPlayStage) {
                foreach (GameObject found in from x in this.gameObject.Descendants(null) where x.name.Equals("sortie") select x) {
                    sortie = found;
                }
                sortie.SetActive(_StageObjInfo.isRelayPlayStage);
            }
            this.stageIDX = _StageObjInfo.stageIdx;
            this.labelStageName.text = _StageObjInfo.stageName;
            UISprite component = base.transform.Find("Spr_Stageview").GetComponent<UISprite>();
            if (component != null) {
                component.spriteName = _StageObjInfo.stageIcon;
                // Loops over the three UI sprites, so the source trophy array needs at least that
                // many values; for example, {1, 0, 5} shows the first and third trophies.
                for (int i = 0; i < this.arrayTroppy.Length; i++) {
                    if (_StageObjInfo.arrayTroppy[i] != 0L) {
                        this.arrayTroppy[i].enabled = true;
                    } else {
                        this.arrayTroppy[i].enabled = false;
                    }
                }
            }
        }

        public void SetStageInfo(StageObjInfo _StageObjInfo)
        {
            GameObject sortie = null;
            this.stageObjInfo = _StageObjInfo;
            foreach (GameObject found in from x in this.gameObject.Descendants(null) where x.name.Equals("sortie") select x) {
                sortie = found;
            }
            sortie.SetActive(_StageObjInfo.isRelayPlayStage);
            this.stageIDX = _StageObjInfo.stageIdx;
            this.labelStageName.text = _StageObjInfo.stageName;
            // The mission item frame is toggled only for normal stages that have the object
            // assigned; hard stages leave it as it was.
            if (!_StageObjInfo.IsHard && (this.mission_StageItem != null)) {
                this.mission_StageItem.SetActive(_StageObjInfo.onMissionItem);
            }
            if (_StageObjInfo.onMissionItem) {
                // Takes the last Spr_M_Item under Spr_M_Frame00 and shows the reward picked by
                // onMissionItemRewardIndex. When the reward image type is texture, a texture
                // component is added to that object; otherwise the image is set as the object's
                // sprite.
                GameObject targetObject = this.gameObject.Child("Spr_M_Frame00");
                GameObject missionItemObj = null;
                foreach (GameObject found in from x in targetObject.Descendants(null) where x.name.Equals("Spr_M_Item") select x) {
                    missionItemObj = found;
                }
                UISprite component = missionItemObj.GetComponent<UISprite>();
                Reward reward = _StageObjInfo.listReward[_StageObjInfo.onMissionItemRewardIndex];
                string rewardImageName = string.Empty;
                string rewardImageBGName = string.Empty;
                string rewardImgType = string.Empty;
                SQLMainLobbyQuery.GetRewardImg(reward.rewardType, reward.rewardIdx, out rewardImageName, out rewardImageBGName, out rewardImgType);
                if (rewardImgType == "texture") {
                    UITexture texture = missionItemObj.AddComponent<UITexture>();
                    texture.mainTexture = Singleton<ResMgr>.Instance.Refrence(rewardImageName, typeof(Texture)) as Texture;
                    component.enabled = false;
                } else {
                    component.enabled = true;
                    component.spriteName = rewardImageName;
                }
            }
            UISprite stageView = base.transform.Find("Spr_Stageview").GetComponent<UISprite>();
            // Without a stage view sprite, the lock, highlight and trophy state is left unchanged.
            if (stageView == null) {
                return;
            }
            stageView.spriteName = _StageObjInfo.stageIcon;
            // The scene-wide dontlockStage flag overrides the stage's locked state. A locked stage
            // hides every arrow and outline.
            if (_StageObjInfo.locked && !scene_mainlobby.Instance.dontlockStage) {
                this.objLock.SetActive(true);
                for (int i = 0; i < this.arrowObj.Length; i++) {
                    this.arrowObj[i].SetActive(false);
                }
                for (int j = 0; j < this.outLineObj.Length; j++) {
                    this.outLineObj[j].SetActive(false);
                }
            } else {
                this.objLock.SetActive(false);
                for (int k = 0; k < this.outLineObj.Length; k++) {
                    this.outLineObj[k].SetActive(false);
                }
                // Everything is hidden first, so an unlocked stage that is not the current target
                // shows no highlight.
                for (int m = 0; m < this.arrowObj.Length; m++) {
                    this.arrowObj[m].SetActive(false);
                }
                if (_StageObjInfo.isCurrentOpenStage && !_StageObjInfo.isCurrentChapterClear) {
                    for (int n = 0; n < this.arrowObj.Length; n++) {
                        this.arrowObj[n].SetActive(true);
                    }
                    // Outline 0 fades in from 0 to 1 and outline 1 from 0.5 to 1, for each outline
                    // that has a TweenAlpha.
                    this.outLineObj[0].SetActive(true);
                    TweenAlpha alpha = this.outLineObj[0].GetComponent<TweenAlpha>();
                    if (alpha != null) {
                        alpha.from = 0f;
                        alpha.to = 1f;
                    }
                    this.outLineObj[1].SetActive(true);
                    alpha = this.outLineObj[1].GetComponent<TweenAlpha>();
                    if (alpha != null) {
                        alpha.from = 0.5f;
                        alpha.to = 1f;
                    }
                }
            }
            for (int i2 = 0; i2 < this.arrayTroppy.Length; i2++) {
                if (_StageObjInfo.arrayTroppy[i2] != 0L) {
                    this.arrayTroppy[i2].enabled = true;
                } else {
                    this.arrayTroppy[i2].enabled = false;
                }
            }
        }
    }
}
