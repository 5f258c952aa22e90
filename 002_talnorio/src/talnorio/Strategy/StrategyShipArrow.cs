/*
 * Drives a ship's arrow marker: it tints the arrow's plane and shows a coloured label in one of
 * two outlined text slots, never both at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace talnorio.Strategy {
    public class StrategyShipArrow : MonoBehaviour {
        public GameObject plane;
        public GameObject text1;
        public GameObject text2;

        private Material material_;

        void Awake () {
            // Renderer.material gives this renderer its own material instance, so later colour
            // changes affect only this arrow.
            this.material_ = this.plane.GetComponent<MeshRenderer>().material;

            // Gives both labels the same black outline once, so the set methods only need to
            // change text and colour.
            this.text1.GetComponent<TextMeshPro>().outlineColor = Color.black;
            this.text2.GetComponent<TextMeshPro>().outlineColor = Color.black;
            this.text1.GetComponent<TextMeshPro>().outlineWidth = 0.3f;
            this.text2.GetComponent<TextMeshPro>().outlineWidth = 0.3f;
        }

        void Update () {
        }

        public void HideText() {
            this.text2.SetActive(false);
            this.text1.SetActive(false);
        }

        /// <summary>
        /// Hides the other slot first, so only one label is visible at a time; SetText2 mirrors
        /// this.
        /// </summary>
        public void SetText1(string _str, Color _color) {
            this.text2.SetActive(false);
            this.text1.SetActive(true);
            this.text1.GetComponent<TextMeshPro>().text = _str;
            this.text1.GetComponent<TextMeshPro>().color = _color;
        }

        public void SetText2(string _str, Color _color) { 
            this.text1.SetActive(false);
            this.text2.SetActive(true);
            this.text2.GetComponent<TextMeshPro>().text = _str;
            this.text2.GetComponent<TextMeshPro>().color = _color;
        }

        public void ChangeColor(Color _color) {
            this.material_.color = _color;
            // 3000 is Unity's Transparent render queue, so the plane is drawn with the transparent
            // geometry after opaque objects.
            this.material_.renderQueue = 3000;
        }
    }
}
