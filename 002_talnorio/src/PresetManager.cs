/*
 * Shows one preset entry in a scroll list and keeps its highlight in step with the other entries
 * through the UniRx MessageBroker. SetItemInfo stores the entry's buildIdx and image and starts it
 * unhighlighted. A click publishes MsgClick_ShipBuildingPreset, and each enabled entry compares
 * the broadcast buildIdx with its own to choose texOn or texOff.
 */
using UnityEngine;
using System;
using static talnorio.Global.ControllerDialog;
using talnorio.Global.Util;
using UniRx.Triggers;
using UniRx;

public class PresetManager : ScrollItemManager
{
    [SerializeField]
    private UITexture                            texOn;
    [SerializeField]
    private UITexture                            texOff;
    /// <summary>
    /// Key compared against every MsgClick_ShipBuildingPreset; entries that share a value light up
    /// together.
    /// </summary>
    private long                                    buildIdx;
    private int                                    btnIndex;

    public override void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index )
    {
        // as yields null for any other ScrollItemInfo subtype, so the next line throws
        // NullReferenceException.
        PresetInfo m_Info = _ItemInfo as PresetInfo;

        btnIndex = _Index;
        buildIdx = m_Info.buildIdx;
        texOn.mainTexture = (Texture)ResMgr.Instance.Refrence(m_Info.presetImgName, typeof(Texture));
        texOff.mainTexture = (Texture)ResMgr.Instance.Refrence(m_Info.presetImgName, typeof(Texture));
        texOn.gameObject.SetActive(false);
        texOff.gameObject.SetActive(true);
    }

    private void OnEnable()
    {
        // TakeUntilDisable ends this subscription on disable, and each OnEnable makes a new one,
        // so a disabled entry misses clicks and keeps its old highlight.
        MessageBroker.Default.Receive<MsgClick_ShipBuildingPreset>().TakeUntilDisable(this).Subscribe(_x =>
        {
            if (_x.buildIdx != buildIdx)
            {
                texOn.gameObject.SetActive(false);
                texOff.gameObject.SetActive(true);
            }
            else
            {
                texOn.gameObject.SetActive(true);
                texOff.gameObject.SetActive(false);
            }
        });
    }

    private void Awake()
    {
        GetComponent<UIButton>().OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.5)).Subscribe(_x =>
        {
            MessageBroker.Default.Publish(new MsgResume { btnFullPath = gameObject.GetHierarchy("/") });
            texOn.gameObject.SetActive(true);
            texOff.gameObject.SetActive(false);
            MessageBroker.Default.Publish(new MsgClick_ShipBuildingPreset { buildIdx = buildIdx });
        });
    }
}
