using System.Collections.Generic;
using UnityEngine;
using System;
using Unity.Linq;
using System.Linq;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Mainlobby
{
  /// <summary>
  /// アレンジエフェクト選択ポップアップを開くメッセージです
  /// </summary>
  public class Msg_OpenPopup_ArrangeEffect
  {
    public FormationModifyMode fmMode;
    public long selectedBuffIndex;
  }

  /// <summary>
  /// アレンジエフェクト管理クラスです。
  /// アレンジエフェクト選択で使用されるクラスです
  /// </summary>
  public partial class Popup_ArrangeEffect_Manager : MonoBehaviour
  {
    private enum FilterState
    {
      Filter_All = 0,
      Fliter_CanUse,
      Fliter_CantUse,
      Filter_Lock,
      Filter_Unlock
    }

    private enum OrderState
    {
      Order_UnlockFirst = 0,
      order_LockFirst,
    }

    private enum eUIBtn
    {
      btn_p_filter = 0,
      btn_p_all,
      btn_p_canuse,
      btn_p_cantuse,
      btn_p_lock,
      btn_p_unlock,
      btn_p_order,
      btn_p_unlockfirst,
      btn_p_lockfirst,
      btn_p_popupedge
    }

    private enum eUILabel
    {
      label_p_filter = 0,
      label_p_order
    }

    private enum eUIObj
    {
      obj_p_view = 0,
      obj_p_filterlist_show,
      obj_p_filterlist_hide,
      obj_p_filterlist,
      obj_p_all,
      obj_p_canuse,
      obj_p_cantuse,
      obj_p_lock,
      obj_p_unlock,
      obj_p_orderlist_show,
      obj_p_orderlist_hide,
      obj_p_orderlist,
      obj_p_unlockfirst,
      obj_p_lockfirst,
      obj_p_list,
    }

    private bool showFilterList;
    private bool showOrderList;
    private FilterState filterState;
    private OrderState orderState;

    private ScrollItemListManager scrollManager;
    private List<UIButton> listBtn = new List<UIButton>();
    private List<UILabel> listLabel = new List<UILabel>();
    private List<GameObject> listObj = new List<GameObject>();
    private List<UISprite> listSprite = new List<UISprite>();

    private List<ArrangeEffectItemInfo> listAEItemInfo = new List<ArrangeEffectItemInfo>();
    private List<ArrangeEffectItemInfo> ListAEItemInfo2 = new List<ArrangeEffectItemInfo>();
    private FormationModifyMode fmMode = 0;

    private long selectedBuffIndex = 0;

    private void Awake()
    {
      InitUIObj();
      TreatBtnClick();

      SetFilterList(FilterState.Filter_All);
      SetOrderList(OrderState.Order_UnlockFirst);

      scrollManager = listObj[(int)eUIObj.obj_p_list].GetComponent<ScrollItemListManager>();

      MessageBroker.Default         
        .Receive<Msg_OpenPopup_ArrangeEffect>()
        .TakeUntilDestroy(this)
        .Subscribe(_x =>
        {
          //アレンジエフェクトを取得する際はベースとなるフリートを選択する必要がある
          //そのため、渡したベースフリートを保持する
          fmMode = _x.fmMode;
          selectedBuffIndex = _x.selectedBuffIndex;

          showFilterList = false;
          showOrderList = false;
          ShowFilterList();
          ShowOrderlist();
          SetFilterList(filterState);
          SetOrderList(orderState);
          CreateScroll();
          listObj[(int)eUIObj.obj_p_view].SetActive(true);
        });

      MessageBroker.Default
        .Receive<Msg_LocateArrangeEffect>()
        .TakeUntilDestroy(this)
        .Subscribe(_x =>
        {
          listObj[(int)eUIObj.obj_p_view].SetActive(false);
        });
    }

    void CreateScroll()
    {
      List<ArrangeEffectCheck.ShipUidNIdx> shipInfos = new List<ArrangeEffectCheck.ShipUidNIdx>();
      for(int i = 0;i < scene_mainlobby.Instance.server_ships.Count;++i)
      {
        ArrangeEffectCheck.ShipUidNIdx item = new ArrangeEffectCheck.ShipUidNIdx();
        item.UID = scene_mainlobby.Instance.server_ships[i].uid;
        item.IDX = scene_mainlobby.Instance.server_ships[i].ship_idx;
        shipInfos.Add(item);
      }
      // ArrangeEffectアイテムの生成
      listAEItemInfo.Clear();
      scene_mainlobby.Instance.arrangeEffectChecker.GetArangeEffectList(ref listAEItemInfo,shipInfos, fmMode, selectedBuffIndex);
      ArrangeScroll();
    }

    private void ArrangeScroll()
    {
      scrollManager.InitScroll();
      ListAEItemInfo2.Clear();

      // ソート順に複製
      if (orderState == OrderState.Order_UnlockFirst)
      {
        for (int i = 0; i < listAEItemInfo.Count; ++i)
        {
          if (!listAEItemInfo[i].isLock)
            ListAEItemInfo2.Add(listAEItemInfo[i]);
        }
        for (int i = 0; i < listAEItemInfo.Count; ++i)
        {
          if (listAEItemInfo[i].isLock)
            ListAEItemInfo2.Add(listAEItemInfo[i]);
        }
      }
      else if (orderState == OrderState.order_LockFirst)
      {
        for (int i = 0; i < listAEItemInfo.Count; ++i)
        {
          if (listAEItemInfo[i].isLock)
            ListAEItemInfo2.Add(listAEItemInfo[i]);
        }
        for (int i = 0; i < listAEItemInfo.Count; ++i)
        {
          if (!listAEItemInfo[i].isLock)
            ListAEItemInfo2.Add(listAEItemInfo[i]);
        }
      }

      // Only the effects that the filter picks are listed: usable ones are open and can be formed
      // from the player's ships.
      ListAEItemInfo2.RemoveAll(x => (filterState == FilterState.Fliter_CanUse && (x.isLock || !x.canLocate))
        || (filterState == FilterState.Fliter_CantUse && !x.isLock && x.canLocate)
        || (filterState == FilterState.Filter_Lock && !x.isLock)
        || (filterState == FilterState.Filter_Unlock && x.isLock));

      // スクロールリストの生成
      for (int i = 0; i < ListAEItemInfo2.Count; ++i)
      {
        scrollManager.CreatePosNItem(ListAEItemInfo2[i], i);
      }
    }

    private void InitUIObj()
    {
      // "btn_p_", "label_p_", "spr_p_", "obj_p_" の接頭子を持つオブジェクト配下のみ対象となります
      var descendants = gameObject.Descendants()
        .Where(x => x.name.StartsWith("btn_p_")
            || x.name.StartsWith("label_p_")
            || x.name.StartsWith("obj_p_")
            || x.name.StartsWith("spr_p_"));

      listBtn.Clear();
      listLabel.Clear();
      listObj.Clear();
      listSprite.Clear();
      foreach (var obj in descendants)
      {
        if (obj.name.StartsWith("btn_p_"))
        {
#if UNITY_EDITOR
          if (obj.name != ((eUIBtn)listBtn.Count).ToString()) Debug.LogError("UIオブジェクトの追加があります");
#endif
          UIButton btn = obj.GetComponent<UIButton>();
          listBtn.Add(btn);
        }
        else if (obj.name.StartsWith("label_p_"))
        {
#if UNITY_EDITOR
          if (obj.name != ((eUILabel)listLabel.Count).ToString()) Debug.LogError("UIオブジェクトの追加があります");
#endif
          UILabel label = obj.GetComponent<UILabel>();
          listLabel.Add(label);
        }
        else if (obj.name.StartsWith("obj_p_"))
        {
#if UNITY_EDITOR
          if (obj.name != ((eUIObj)listObj.Count).ToString()) Debug.LogError("UIオブジェクトの追加があります");
#endif
          listObj.Add(obj);
        }
        else if (obj.name.StartsWith("spr_p_"))
        {
#if UNITY_EDITOR
          if (obj.name != ((eUISprite)listSprite.Count).ToString()) Debug.LogError("UIオブジェクトの追加があります");
#endif
          UISprite sprite = obj.GetComponent<UISprite>();
          listSprite.Add(sprite);
        }
      }
    }

    private void ShowFilterList()
    {
      listObj[(int)eUIObj.obj_p_filterlist].SetActive(showFilterList);
      listObj[(int)eUIObj.obj_p_filterlist_hide].SetActive(showFilterList);
      listObj[(int)eUIObj.obj_p_filterlist_show].SetActive(!showFilterList);
    }

    private void ShowOrderlist()
    {
      listObj[(int)eUIObj.obj_p_orderlist].SetActive(showOrderList);
      listObj[(int)eUIObj.obj_p_orderlist_hide].SetActive(showOrderList);
      listObj[(int)eUIObj.obj_p_orderlist_show].SetActive(!showOrderList);
    }

    /// <summary>
    /// セットとしても必要ですが、ボタンをクリックした場合に選択ボタンに
    /// 指定した表示名を設定する役目も担っています
    /// </summary>
    /// <param name="_FilterState"></param>
    private void SetFilterList(FilterState _FilterState)
    {
      filterState = _FilterState;
      listObj[(int)eUIObj.obj_p_all].SetActive(false);
      listObj[(int)eUIObj.obj_p_canuse].SetActive(false);
      listObj[(int)eUIObj.obj_p_cantuse].SetActive(false);
      listObj[(int)eUIObj.obj_p_lock].SetActive(false);
      listObj[(int)eUIObj.obj_p_unlock].SetActive(false);

      string label = string.Empty;
      switch (filterState)
      {
        case FilterState.Filter_All:
          listObj[(int)eUIObj.obj_p_all].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_all]);
          break;

        case FilterState.Fliter_CanUse:
          listObj[(int)eUIObj.obj_p_canuse].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_canuse]);
          break;

        case FilterState.Fliter_CantUse:
          listObj[(int)eUIObj.obj_p_cantuse].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_cantuse]);
          break;

        case FilterState.Filter_Lock:
          listObj[(int)eUIObj.obj_p_lock].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_lock]);
          break;

        case FilterState.Filter_Unlock:
          listObj[(int)eUIObj.obj_p_unlock].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_unlock]);
          break;
      }
      listLabel[(int)eUILabel.label_p_filter].text = label;
    }

    /// <summary>
    /// セットとしても必要ですが、ボタンをクリックした場合に
    /// 指定した表示名を設定する役目も担っています
    /// </summary>
    /// <param name="_OrderState"></param>
    private void SetOrderList(OrderState _OrderState)
    {
      orderState = _OrderState;
      listObj[(int)eUIObj.obj_p_lockfirst].SetActive(false);
      listObj[(int)eUIObj.obj_p_unlockfirst].SetActive(false);

      string label = string.Empty;
      switch (orderState)
      {
        case OrderState.Order_UnlockFirst:
          listObj[(int)eUIObj.obj_p_unlockfirst].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_unlockfirst]);
          break;

        case OrderState.order_LockFirst:
          listObj[(int)eUIObj.obj_p_lockfirst].SetActive(true);
          label = GetFilterMenuName_ByLocalize(listObj[(int)eUIObj.obj_p_lockfirst]);
          break;
      }
      listLabel[(int)eUILabel.label_p_order].text = label;

      showOrderList = false;
      ShowOrderlist();
    }

    /// <summary>
    /// 指定したメニューからメニューの名前を取得する
    /// </summary>
    /// <param name="target">メニュー</param>
    private string GetFilterMenuName_ByLocalize(GameObject target)
    {
      if (target == null)
      {
        return string.Empty;
      }

      string name = string.Empty;
      UILocalize localize = target.GetComponent<UILocalize>();
      if (localize != null && string.IsNullOrEmpty(localize.key) == false)
      {
        name = Localization.Get(localize.key);
      }
      return name;
    }

    private void TreatBtnClick()
    {
      listBtn[(int)eUIBtn.btn_p_filter].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        showFilterList = !showFilterList;
        ShowFilterList();
      });

      listBtn[(int)eUIBtn.btn_p_all].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetFilterList(FilterState.Filter_All);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_canuse].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetFilterList(FilterState.Fliter_CanUse);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_cantuse].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetFilterList(FilterState.Fliter_CantUse);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_lock].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetFilterList(FilterState.Filter_Lock);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_unlock].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetFilterList(FilterState.Filter_Unlock);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_order].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        showOrderList = !showOrderList;
        ShowOrderlist();
      });

      listBtn[(int)eUIBtn.btn_p_unlockfirst].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetOrderList(OrderState.Order_UnlockFirst);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_lockfirst].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        SetOrderList(OrderState.order_LockFirst);
        ArrangeScroll();
      });

      listBtn[(int)eUIBtn.btn_p_popupedge].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
      {
        // ポップアップを閉じる
        listObj[(int)eUIObj.obj_p_view].SetActive(false);
      });
    }
  }
}
