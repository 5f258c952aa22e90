using UnityEngine;
using UniRx;
using UniRx.Triggers;

using talnorio.Global.Util;
using talnorio.Global;
using static talnorio.Mainlobby.Ship_Building;

/// <summary>
/// buildIdx is the build identifier the preset image stands for.
/// </summary>
public class PresetInfo : ScrollItemInfo {
    public string presetImgName;
    public long buildIdx;
}

// 제작법 이미지 클릭 시 날라가는 메시지. 특정 idx의 제작법이 선탴되었다.
public class MsgClick_ShipBuildingPreset
{
    public long buildIdx;
}
