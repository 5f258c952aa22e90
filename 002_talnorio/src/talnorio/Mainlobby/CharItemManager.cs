/*
 * Draws one character card in a formation scroll list and ties its clicks to the selection flow
 * through MessageBroker. SetItemInfo copies the supplied CharItemInfo into the card's own
 * instance. It then fills the name, level, portrait, stars and state marks, and reads condition
 * and favorability sprites from the local database. A click publishes an IsChangeOK message
 * carrying a fresh copy of that data. The card reacts only to ChangeOK and OffSelectedObj messages
 * that match its formation mode and character UID, toggling its selected mark. Outside tutorial
 * free play, the button stays disabled until a tutorial message names this card's hierarchy path.
 */
using System;
using UnityEngine;
using talnorio.Global.Util;
using UniRx;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Message kinds exchanged through MsgClickCharItem. CharItemManager sends IsChangeOK and
    /// listens for ChangeOK and OffSelectedObj.
    /// </summary>
    public enum eClickCharMsgType
    {
        None,
        IsChangeOK,   //캐릭터 선택이 확실히 됐을 때 - focused 될 때 - 이 msg를 받은 이전 캐릭터 아이템은 무조건 선택 풀고 
                      //(최종 선택 캐릭 슬롯이랑 포메이션 모드 체크확인 후 선택된 최종 캐릭터라면 T 아니면 F) 
        ChangeOK,     //선발 2명 이상 됐을 때 - 예를 눌러서 캐릭터 선택이 확실히 됐을 때
        OffSelectedObj,    //!!!!!고용하기, 전대로 돌아가기 버튼을 누를 때. 선발 끝!!
    }

    public class MsgClickCharItem
    {
        public eClickCharMsgType msgType = eClickCharMsgType.None;
        /// <summary>
        /// Filled with Copy before publishing, so receivers get a snapshot that is independent of
        /// the sending card.
        /// </summary>
        public CharItemInfo charItemInfo = new CharItemInfo();
    }
    //--------------------------------------------------------------------------------------------------
    // Item
    //--------------------------------------------------------------------------------------------------
    public class CharItemInfo : ScrollItemInfo
    {
        public string name = default;
        public int level = default;
        public string texPath = default;
        public int starNum = default;
        public long charUID = default;
        public long charIDX = default;    //유닛테이블 idx
        public bool curSelected = default;
        public bool located = default;
        public FormationModifyMode fmMode = FormationModifyMode.Main;
        public bool used = default;   //공격대 사용 여부

        /// <summary>
        /// Copies each field one by one, so editing the copy later leaves the source untouched. A
        /// field added to the class must also be added here, or it will not travel with click
        /// messages or into the card.
        /// </summary>
        public void Copy(CharItemInfo _Info)
        {
            name = _Info.name;
            level = _Info.level;
            texPath = _Info.texPath;
            starNum = _Info.starNum;
            charUID = _Info.charUID;
            charIDX = _Info.charIDX;
            curSelected = _Info.curSelected;
            located = _Info.located;
            fmMode = _Info.fmMode;
            used = _Info.used;
        }
    }

    public class CharItemManager : ScrollItemManager
    {
        [SerializeField]
        private UILabel label_Name = null;
        [SerializeField]
        private UILabel label_Level = null;
        [SerializeField]
        private UITexture tex_Char = null;
        [SerializeField]
        private GameObject objSelected = null;
        [SerializeField]
        private GameObject objLocated = null;
        [SerializeField]
        private GameObject objUsed = null;
        [SerializeField]
        private GameObject[] arrayObjStar = new GameObject[5];
        [SerializeField]
        private UISprite sprCondition = null;
        [SerializeField]
        private UISprite sprFavorability = null;

        private int slotIndex = default;    //스크롤 안에서 자신의 위치 0~5

        /// <summary>
        /// Holds this card's own copy of the data. SetItemInfo overwrites it through Copy instead
        /// of swapping the reference.
        /// </summary>
        public CharItemInfo charItemInfo = new CharItemInfo();

        private Global.Tutorial.TutorialPage tutorialPage = Global.Tutorial.TutorialPage.MainGlobal;
        #region Init
        private void Awake()
        {
            gameObject.GetComponent<UIButton>()
                .OnClickAsObservable()
                .ThrottleFirst(System.TimeSpan.FromSeconds(0.5f))
                .Subscribe
                (
                    _x =>
                    {
                        // Only the first slot publishes MsgResume with its hierarchy path, and it
                        // does so before the selection message.
                        if (slotIndex == 0)
                        {
                            Global.ControllerDialog.MsgResume msg = new Global.ControllerDialog.MsgResume();
                            msg.btnFullPath = gameObject.GetHierarchy();
                            MessageBroker.Default.Publish<Global.ControllerDialog.MsgResume>(msg);
                        }

                        // The card does not mark itself selected here. It waits for a ChangeOK
                        // message that carries its own mode and UID.
                        var selectCharMsg = new MsgClickCharItem();
                        selectCharMsg.msgType = eClickCharMsgType.IsChangeOK;
                        selectCharMsg.charItemInfo.Copy(charItemInfo);
                        MessageBroker.Default.Publish(selectCharMsg);
                    }
                )
            ;


            // TakeUntilDestroy ends the subscription together with the card. A message must match
            // the mode, the UID and one of the two types. After InitItem resets the UID to 0, the
            // card reacts only to messages whose UID is 0.
            MessageBroker.Default.Receive<MsgClickCharItem>().TakeUntilDestroy(this)
                .Where(_x => _x.charItemInfo.fmMode == charItemInfo.fmMode && (_x.msgType == eClickCharMsgType.ChangeOK
                || _x.msgType == eClickCharMsgType.OffSelectedObj) && _x.charItemInfo.charUID == charItemInfo.charUID)
                .Subscribe
                (
                    _x =>
                    {
                        if (_x.msgType == eClickCharMsgType.ChangeOK)
                        {
                            objSelected.SetActive(true);
                        }
                        else if (_x.msgType == eClickCharMsgType.OffSelectedObj)
                        {
                            objSelected.SetActive(false);
                        }
                    }
                )
            ;


            // Every refresh message re-reads the sprites for the card's current charUID.
            MessageBroker.Default.Receive<Msg_ConditionNFavorability_Refresh>().TakeUntilDestroy(this).Subscribe(_x =>
            {
                RefreshConditionNFavorability();
            });
            

            //튜토리얼 상태 처리-원래 자기자신의 버튼만으로도 처리는 되지만
            //이런 부분은 직접 MSGBox 통해서 처리하도록 한다.
            if (Singleton<Global.Tutorial.TutorialPlayer>.Instance.IsFreePlay() == false)
            {
                // Until the tutorial opens it, the card takes no clicks, because both the button
                // and its collider are switched off.
                gameObject.GetComponent<UIButton>().enabled = false;
                gameObject.GetComponent<BoxCollider>().enabled = false;

                // Checked only while the object is active and the message is for this tutorial
                // page. The hierarchy path then picks out the one intended button, and lockBtn set
                // to true keeps it disabled.
                MessageBroker.Default.Receive<Global.Tutorial.Msg_Tutorial_BtnOpen>().TakeUntilDestroy(this)
                    .Where(_x => this.gameObject.activeSelf && _x.tutorialPage == tutorialPage).Subscribe
                    (
                        _x =>
                        {
                            string stringHierarchy = GetComponent<UIButton>().gameObject.GetHierarchy();
                            if (stringHierarchy == _x.hieracy)
                            {
                                GetComponent<UIButton>().enabled = !_x.lockBtn;
                                // Forces the NGUI colour state back to Normal whenever the button
                                // is switched on or off here.
                                GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                                gameObject.GetComponent<BoxCollider>().enabled = !_x.lockBtn;
                            }
                        }
                    )
                ;

                // Free play re-enables the card, whatever earlier tutorial messages had set.
                MessageBroker.Default.Receive<Global.Tutorial.MsgNowIsFreePlay>().TakeUntilDestroy(this).Subscribe(_x =>
                {
                    GetComponent<UIButton>().enabled = true;
                    GetComponent<UIButton>().state = UIButtonColor.State.Normal;
                    gameObject.GetComponent<BoxCollider>().enabled = true;
                });
            }
        }
        #endregion


        /// <summary>
        /// The query fills both strings by ref from the character UID. The value "0" hides that
        /// sprite; any other value is used as the sprite name.
        /// </summary>
        private void RefreshConditionNFavorability()
        {
            string condition = string.Empty;
            string favorability = string.Empty;
            SQLMainLobbyQuery.Get_ConditionNFavorability_ImgByShipUID(charItemInfo.charUID, ref condition, ref favorability);

            if (condition.Equals("0"))
            {
                sprCondition.gameObject.SetActive(false);
            }
            else
            {
                sprCondition.gameObject.SetActive(true);
                sprCondition.spriteName = condition;
            }

            if (favorability.Equals("0"))
            {
                sprFavorability.gameObject.SetActive(false);
            }
            else
            {
                sprFavorability.gameObject.SetActive(true);
                sprFavorability.spriteName = favorability;
            }
        }

        /// <summary>
        /// Clears only the two IDs. Every other field and all shown widgets keep their old values.
        /// </summary>
        public void InitItem()
        {
            charItemInfo.charUID = 0;
            charItemInfo.charIDX = 0;
        }

        public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
        {
            CharItemInfo info = _ItemInfo as CharItemInfo;
            // Stored for the click handler, where index 0 also publishes MsgResume.
            slotIndex = _Index;
            charItemInfo.Copy(info);

            label_Name.text = info.name;
            label_Level.text = info.level.ToString();
            tex_Char.mainTexture = (Texture)ResMgr.Instance.Refrence(info.texPath, typeof(Texture));

            // There are five star objects. With starNum 3, stars 0 to 2 show and stars 3 to 4
            // hide. A starNum of 5 or more shows all of them, and 0 or less shows none.
            for (int i = 0; i < 5; i++)
            {
                if (i < info.starNum)
                {
                    arrayObjStar[i].SetActive(true);
                }
                else arrayObjStar[i].SetActive(false);
            }

            objSelected.SetActive(info.curSelected);
            objLocated.SetActive(info.located);

            // The used mark appears only in Raid mode. In every other mode it is hidden, whatever
            // used holds.
            if (info.fmMode == FormationModifyMode.Raid)
            {
                if (info.used)
                    objUsed.SetActive(true);
                else
                    objUsed.SetActive(false);
            }
            else
            {
                objUsed.SetActive(false);
            }

            // Runs last so the sprites match the UID that was just copied.
            RefreshConditionNFavorability();
        }
    }
}
