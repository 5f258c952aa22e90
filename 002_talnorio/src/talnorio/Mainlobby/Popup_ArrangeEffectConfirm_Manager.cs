using System.Collections.Generic;
using UnityEngine;
using System;
using Unity.Linq;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using talnorio.Global.Util;


namespace talnorio.Mainlobby
{
  /// <summary>
  /// アレンジエフェクト確認ポップアップを開くメッセージです
  /// </summary>
  public class Msg_OpenPopup_ArrangeEffectConfirm
  {
    public ArrangeEffectItemInfo AEInfo = new ArrangeEffectItemInfo();
  }

  /// <summary>
  /// セレクトページにあるアレンジエフェクト選択もしくは
  /// メインロビーにあるアレンジエフェクト選択でアレンジエフェクトアイコン
  /// をクリックしたときにだすアレンジエフェクトの確認メッセージクラスです
  /// </summary>
  public class Popup_ArrangeEffectConfirm_Manager : MonoBehaviour
  {
    private enum eUIBtn
    {
      btn_p_ok = 0,
      btn_p_cancel
    }

    private enum eUILabel
    {
      label_p_buff_flavor = 0,
      label_p_buff_content,
      label_p_buff_name
    }

    private enum eUIObj
    {
      obj_p_view = 0,
      obj_p_flexible,
      obj_p_fixed,
      obj_p_cantlocate
    }

    private enum eUISprite
    {
      spr_p_buff_icon = 0
    }

    private enum eUITexture
    {
      tex_p_flexible_match_left = 0,
      tex_p_flexible_match_leader,
      tex_p_flexible_match_right,
      tex_p_fixed_match_left,
      tex_p_fixed_match_leader,
      tex_p_fixed_match_right
    }

    private List<UIButton> listBtn = new List<UIButton>();
    private List<UILabel> listLabel = new List<UILabel>();
    private List<GameObject> listObj = new List<GameObject>();
    private List<UISprite> listSprite = new List<UISprite>();
    private List<UITexture> listTexture = new List<UITexture>();

    private ArrangeEffectItemInfo AEInfo = new ArrangeEffectItemInfo();

    private void InitUIObj()
    {
      // "btn_p_", "label_p_", "spr_p_", "obj_p_", "tex_p_" の接頭子を持つオブジェクト配下のみ対象となります
      var descendants = gameObject.Descendants()
        .Where(x => x.name.StartsWith("btn_p_")
            || x.name.StartsWith("label_p_")
            || x.name.StartsWith("obj_p_")
            || x.name.StartsWith("spr_p_")
            || x.name.StartsWith("tex_p_"));

      listBtn.Clear();
      listLabel.Clear();
      listObj.Clear();
      listSprite.Clear();
      listTexture.Clear();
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
        else if (obj.name.StartsWith("tex_p_"))
        {
#if UNITY_EDITOR
          if (obj.name != ((eUITexture)listTexture.Count).ToString()) Debug.LogError("UIオブジェクトの追加があります");
#endif
          UITexture texture = obj.GetComponent<UITexture>();
          listTexture.Add(texture);
        }
      }
    }

    private void Awake()
    {
      InitUIObj();
      TreatBtnClick();

      MessageBroker.Default
        .Receive<Msg_OpenPopup_ArrangeEffectConfirm>()
        .TakeUntilDestroy(this)
        .Subscribe(_x =>
        {
          AEInfo = _x.AEInfo;
          listLabel[(int)eUILabel.label_p_buff_name].text = _x.AEInfo.name;
          listSprite[(int)eUISprite.spr_p_buff_icon].spriteName = _x.AEInfo.sprIconName;
          if (_x.AEInfo.isFlexible)
          {
            listObj[(int)eUIObj.obj_p_flexible].SetActive(true);
            listObj[(int)eUIObj.obj_p_fixed].SetActive(false);
            listTexture[(int)eUITexture.tex_p_flexible_match_leader].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[0], typeof(Texture));
            listTexture[(int)eUITexture.tex_p_flexible_match_left].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[1], typeof(Texture));
            listTexture[(int)eUITexture.tex_p_flexible_match_right].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[2], typeof(Texture));
          }
          else
          {
            listObj[(int)eUIObj.obj_p_fixed].SetActive(true);
            listObj[(int)eUIObj.obj_p_flexible].SetActive(false);
            listTexture[(int)eUITexture.tex_p_fixed_match_leader].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[0], typeof(Texture));
            listTexture[(int)eUITexture.tex_p_fixed_match_left].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[1], typeof(Texture));
            listTexture[(int)eUITexture.tex_p_fixed_match_right].mainTexture = (Texture)ResMgr.Instance.Refrence(_x.AEInfo.arrayTexMatch[2], typeof(Texture));
          }
          listLabel[(int)eUILabel.label_p_buff_content].text = _x.AEInfo.content;
          listLabel[(int)eUILabel.label_p_buff_flavor].text = _x.AEInfo.flavor;

          BlockScreen.Block("Popup_ArrangeEffectConfirm_Manager.CheckCanLocateByBuffIdx");
          scene_mainlobby.Instance.arrangeEffectChecker.CheckCanLocateByBuffIdx(_x.AEInfo.buffIndex, ref _x.AEInfo);
          BlockScreen.UnBlock("Popup_ArrangeEffectConfirm_Manager.CheckCanLocateByBuffIdx");
          var isLocate = _x.AEInfo.canLocate;
          listObj[(int)eUIObj.obj_p_cantlocate].SetActive(!isLocate);
          listBtn[(int)eUIBtn.btn_p_ok].gameObject.SetActive(isLocate);

          listObj[(int)eUIObj.obj_p_view].SetActive(true);
        });
    }

    private void TreatBtnClick()
    {
      listBtn[(int)eUIBtn.btn_p_ok].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
        {
          // ポップアップを閉じる
          // アイコンをフリートに配置する
          MessageBroker.Default.Publish(new Msg_LocateArrangeEffect { AEInfo = this.AEInfo });
          listObj[(int)eUIObj.obj_p_view].SetActive(false);
        });

      listBtn[(int)eUIBtn.btn_p_cancel].OnClickAsObservable()
        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
        .Subscribe(_x =>
        {
          listObj[(int)eUIObj.obj_p_view].SetActive(false);
        });
    }
  }
}
