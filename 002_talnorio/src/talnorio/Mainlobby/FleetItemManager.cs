/*
 * Drives one fleet button in a scroll list. SetItemInfo keeps the given FleetItemInfo by
 * reference, loads up to three model textures, applies the start state and writes the numbered
 * fleet name. A click publishes msgFleetSelect. Every non-disabled fleet item listening on
 * MessageBroker compares the published index with its own. The matching item shows the selected
 * look, and the others show the able look.
 */
using UnityEngine;
using System;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
  /// <summary>
  /// Fleetを選択する
  /// </summary>
  public class FleetItemManager : ScrollItemManager
  {
    //利用可能時の子クラス
    [SerializeField] private GameObject objAble;
    //利用不可時の子クラス
    [SerializeField] private GameObject objDisable;
    //選択時の子クラス
    [SerializeField] private GameObject objSelected;
    //外見モデル3機分
    [SerializeField] private UITexture[] arrayTexMentalModel = new UITexture[3];
    //Fleetの名前
    [SerializeField] private UILabel[] arrayLabelFleetName;
    //fleetの状態
    private FleetBtnState btnState;

    private FleetItemInfo fleetItemInfo = new FleetItemInfo();
    // Use this for initialization
    void Awake()
    {
      // Disabled buttons publish nothing. ThrottleFirst lets one click through per 0.5 seconds.
      gameObject.GetComponent<UIButton>()
        .OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Where(_x => btnState != FleetBtnState.Disable)
        .Subscribe(_x =>
        {
          MessageBroker.Default.Publish(new msgFleetSelect
          {
            FleetIndex_ZeroBase = fleetItemInfo.fleetIndex_ZeroBase,
            fmMode = fleetItemInfo.fmMode
          });
        });

      // Each enabled item receives every fleet's click, including its own. The selected look is
      // therefore settled here rather than in the click handler.
      MessageBroker.Default
        .Receive<msgFleetSelect>()
        .TakeUntilDestroy(this)
        .Where(_x => btnState != FleetBtnState.Disable)
        .Subscribe(_x =>
        {
          if (_x.FleetIndex_ZeroBase == fleetItemInfo.fleetIndex_ZeroBase)
          {
            btnState = FleetBtnState.Selected;
            objSelected.SetActive(true);
            objAble.SetActive(false);
          }
          else
          {
            objSelected.SetActive(false);
            objAble.SetActive(true);
          }
        });
    }
    //fleetItemInfoを参照で管理
    public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
    {
      FleetItemInfo FleetItemInfo = _ItemInfo as FleetItemInfo;
      // Stored by reference, so the click message later reads the caller's own FleetItemInfo.
      this.fleetItemInfo = FleetItemInfo;
      
      for (int index = 0; index < 3; ++index)
      {
        if (fleetItemInfo.arrayTexMentalModelPath[index] == null)
        {
          arrayTexMentalModel[index].gameObject.SetActive(false);
        }
        else
        {
          arrayTexMentalModel[index].gameObject.SetActive(true);
          arrayTexMentalModel[index].mainTexture =(Texture) Singleton<ResMgr>.Instance
          .Refrence(fleetItemInfo.arrayTexMentalModelPath[index], typeof(Texture));
        }
      }

      // Only Disable, Selected and Able change the child objects. Any other state, such as the
      // default AlreadyUnlocked, leaves them as they were.
      btnState = fleetItemInfo.btnInitState;
      if(btnState== FleetBtnState.Disable)
      {
        objSelected.SetActive(false);
        objAble.SetActive(false);
        objDisable.SetActive(true);
      }
      else if(fleetItemInfo.btnInitState==FleetBtnState.Selected)
      {
        objSelected.SetActive(true);
        objAble.SetActive(false);
        objDisable.SetActive(false);
      }
      else if(fleetItemInfo.btnInitState==FleetBtnState.Able)
      {
        objSelected.SetActive(false);
        objAble.SetActive(true);
        objDisable.SetActive(false);
      }
      //fleetの名前をローカライズ
      string FleetName = Localization.Get("ui_1020");
      // ReplaceString fills placeholder 0 of the localized text with the one-based number, so
      // fleetIndex_ZeroBase 0 is shown as fleet 1.
      MainLobbyUtilManager.Instance.ReplaceString(0, ref FleetName,
        (fleetItemInfo.fleetIndex_ZeroBase + 1).ToString());
      // Every label in the array gets the same text.
      for (int i = 0; i < arrayLabelFleetName.Length;++i)
      {
        arrayLabelFleetName[i].text = FleetName;
      }
    }


  }
}
