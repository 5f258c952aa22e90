/*
 * Holds a tab button's state. SetActive stores the highlight flag and shows the matching on or off
 * graphic without changing the button's own active state. Type comes from the inspector and is
 * used to match a tab to its list.
 */
using UnityEngine;

namespace talnorio.Mainlobby.ItemStorage {
    public class ItemStorageTabBtn : MonoBehaviour {
        [SerializeField] private GameObject on;
        [SerializeField] private GameObject off;
        [SerializeField] private GameObject lockObj;
        [SerializeField] private GameObject iconOff;
        [SerializeField] private GameObject notice;

        [SerializeField] private TabType type;

        private bool isActive;

        public TabType Type {
            get { return type; }
        }

        public bool IsActive {
            get { return isActive; }
        }

        public void SetActive(bool act) {
            isActive = act;
            if(isActive) {
                on.SetActive(true);
                off.SetActive(false);
            } else {
                on.SetActive(false);
                off.SetActive(true);
            }
        }
    }
}
