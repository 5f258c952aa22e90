/*
 * Keeps the UILabel on the same GameObject showing the battle ship name for the ship whose uid is
 * stored in UID. Assigning UID refreshes the label at once. Start also checks UID every frame and
 * refreshes when the value changes, until the object is destroyed.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace talnorio.Battle.UI
{
    public class ControllerShipName:MonoBehaviour
    {
        string uid = string.Empty;
        public string UID
        {
            get{return uid;}
            set {uid = value;Refresh();}
        }

        UILabel uiName{get{return GetComponent<UILabel>();}}
        void Start()
        {
            
            Observable.EveryUpdate()
                .ObserveEveryValueChanged(_x=> UID)
                .TakeUntilDestroy(this)
                .Subscribe(_x => 
                {
                     Refresh();
                });

        }
        /// <summary>
        /// A null or empty UID leaves the label text as it was; otherwise the name comes from the
        /// ship idx stored in ControllerShip.table for that uid.
        /// </summary>
        void Refresh()
        {
            if(string.IsNullOrEmpty(UID))
                return;

            
            this.uiName.text = scene_battle.Instance.GetShipName(ControllerShip.table[UID].idx);
        }

        void Update()
        {
        }
    }

}
