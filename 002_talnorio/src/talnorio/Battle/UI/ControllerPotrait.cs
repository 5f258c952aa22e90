/*
 * Shows a ship's face texture, picked by size. Setting UID looks up the ship's idx in
 * ControllerShip.table. When the idx is found, it is stored and the texture refreshes at once. A
 * per-frame observer started in Awake refreshes again whenever the stored idx changes to a
 * non-empty value.
 */
using UnityEngine;
using System.Collections;
using talnorio.Global.Util;
using UniRx;

namespace talnorio.Battle.UI
{
    public class ControllerPotrait : MonoBehaviour
    {
		private string uid = string.Empty;
		private string shipKeyindex = string.Empty;
        protected UITexture uiPotrait;

        public string UID
        {
            get { return uid; }
            set
            {
                uid = value;

                // An unknown UID leaves the previous idx and texture in place.
                if (ControllerShip.table.ContainsKey(uid))
                {
                    ShipKeyIndex = ControllerShip.table[uid].idx;
                }
            }
        }

        private string ShipKeyIndex
        {
            get { return shipKeyindex; }
            set { 
				shipKeyindex = value;
				Refresh();
			}
        }

		
        
        public enum SIZETYPE
        {
            NONE,
            MINI,
            BIG,
        }
        
        

        public SIZETYPE SizeType;

        void Awake()
        {
			uiPotrait = GetComponent<UITexture>();
		
			this.ObserveEveryValueChanged(x => shipKeyindex)
				.Where(x => !string.IsNullOrEmpty(shipKeyindex))
				.Subscribe( x => {
						Refresh();
					});
				
        }

		
		
		
        IEnumerator Start()
        {
			float timeStamp = Time.time;
			// Waits up to five seconds for an idx to arrive, then ends without further action.
			while(string.IsNullOrEmpty(ShipKeyIndex) && Time.time - timeStamp < 5f )
			{
				yield return null;
			}

			yield return null;
        }

        void OnEnable()
        {
           
        }

        void Refresh()
        {
			if( string.IsNullOrEmpty(ShipKeyIndex) ) return ;
			
            
			string query = string.Empty;
            string type = string.Empty;

            // BIG and MINI select different ship_info columns, and with NONE the column name stays
            // empty.
            if (SizeType == SIZETYPE.BIG)
            {
                type = "face_battle_2d";
            }
            else if (SizeType == SIZETYPE.MINI)
            {
                type = "face_circle_mini_2d";
            }


            query = SelectQR.QRFirst_string(type, "ship_info", string.Format("idx='{0}'", ShipKeyIndex.Replace("'", "''")));

			// The looked-up value is passed to ResMgr to fetch the Texture2D.
			uiPotrait.mainTexture = Singleton<ResMgr>.Instance.Refrence<Texture2D>(query);
			

        }

        void Update()
        {
        }
    }
}
