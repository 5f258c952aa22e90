/*
 * Looks up the bg, cloud and island child objects on wake and exposes them. It also checks the
 * island children's mesh bounds against the background's to report whether any island lies outside
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace talnorio.Strategy {
    public class StrategyMap : MonoBehaviour {
        private GameObject bg;
        private GameObject cloud;
        private GameObject island;

        public GameObject BgObj { get { return bg; } }
        public GameObject CloudObj { get { return cloud; } }
        public GameObject IslandObj { get { return island; } }

        void Awake () {
            this.bg = this.transform.Find("bg").gameObject;
            this.cloud = this.transform.Find("cloud").gameObject;
            this.island = this.transform.Find("island").gameObject;
        }

        public bool IsGetOutIsland() {
            Mesh mesh = this.bg.GetComponent<MeshFilter>().mesh;
            Bounds bound = mesh.bounds;
            // Both boxes keep their mesh-space sizes but are centred on their objects' localScale
            // rather than their positions before being compared.
            bound.center = this.bg.transform.localScale;

            for (int i = 0; i < this.island.transform.childCount; ++i) {
                GameObject obj = this.island.transform.GetChild(i).gameObject;
                Mesh objMesh = obj.GetComponent<MeshFilter>().mesh;
                if (objMesh != null) {
                    Bounds objBound = objMesh.bounds;
                    objBound.center = obj.transform.localScale;

                    // Returns on the first island child whose box misses the background box; with
                    // no children, or all overlapping, the result is false.
                    if (!bound.Intersects(objBound)) {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
