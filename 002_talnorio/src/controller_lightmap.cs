/*
 * Swaps the scene's lightmaps between two Inspector-set sets, main lobby and gacha, and spawns or
 * removes a gacha prefab along with the switch. Each serialized LightMapData pair of color and
 * direction textures becomes a Unity LightmapData, and the whole array replaces
 * LightmapSettings.lightmaps. The A and Z keys, context-menu entries or the public methods trigger
 * a switch. A name-based comparer for LightMapData is also defined.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// LightmapScene에서 메인로비 Lightmap과 가챠 Lightmap을 변경해주는 용도입니다.
// LightMapData : 저장된 데이터를 표현하는 클래스입니다.

public class LightMapCompare<T> : IComparer<LightMapSwitcher.LightMapData> {
    /// <summary>
    /// Nulls sort after every non-null entry. Otherwise the order follows string.CompareTo on name,
    /// which is culture-sensitive.
    /// </summary>
    int IComparer<LightMapSwitcher.LightMapData>.Compare(LightMapSwitcher.LightMapData x, LightMapSwitcher.LightMapData y) {
        if (x == null) {
            if (y == null) return 0;
            else return 1;
        } else {
            if (y == null) return -1;
            else {
                int retval = x.name.CompareTo(y.name);
                if (retval != 0) return retval;
                else return 0;
            }
        }
    }
    /// <summary>
    /// Same ordering as the explicit interface method, but callable directly on the class.
    /// </summary>
    public int Compare(LightMapSwitcher.LightMapData x, LightMapSwitcher.LightMapData y) {
        if (x == null) {
            if (y == null) return 0;
            else return 1;
        } else {
            if (y == null) return -1;
            else {
                int retval = x.name.CompareTo(y.name);
                if (retval != 0) return retval;
                else return 0;
            }
        }
    }
}

public class LightMapSwitcher : MonoBehaviour {

    [System.Serializable]
    public class LightMapData {
        public string name;
        [SerializeField]
        public Texture2D dir;
        [SerializeField]
        public Texture2D light;

        public LightmapData convert() {
            return new LightmapData() {
                lightmapColor = light,
                lightmapDir = dir
            };
        }
    }

    // -- Variable
    public LightMapData[] mainlobbyLightMapdatas;
    public LightMapData[] gachaLightMapdatas;

    public GameObject prefab_gacha;
    private GameObject inst_gacha;

    // -- Function
    void Start() { }
    void Update() {
        if (Input.GetKeyDown(KeyCode.A)) {
            SetToGacha();
        }

        if (Input.GetKeyDown(KeyCode.Z)) {
            SetToMainLobby();
        }
    }

    public LightmapData[] Convert(LightMapData[] data) {
        // Order is kept, so array index i becomes the lightmap index i that renderers refer to. An
        // empty array leaves the scene with no lightmaps.
        var list_ = new List<LightmapData>(data.Select(_x => _x.convert()));
        return list_.ToArray();
    }

    public void SetToMainLobby() {
        if (inst_gacha != null) {
            Destroy(inst_gacha);
        }

        LightmapSettings.lightmaps = Convert(mainlobbyLightMapdatas);
    }
    public void SetToGacha() {
        LightmapSettings.lightmaps = Convert(gachaLightMapdatas);

        // Destroying any earlier instance first keeps at most one gacha object from this
        // component.
        if (inst_gacha != null) {
            Destroy(inst_gacha);
        }

        if (prefab_gacha != null) {
            inst_gacha = Instantiate(prefab_gacha);
        }
    }

    // Debug
    [ContextMenu("Set to gacha")]
    void Debug00() {
        SetToGacha();
    }
    [ContextMenu("Set to mainlobby")]
    void Debug01() {
        SetToMainLobby();
    }
}
