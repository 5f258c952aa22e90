/*
 * Shows one 2D image for the chosen warehouse entry. Show takes the image path from the local
 * SQLite table for the given tab type and index, and loads the texture through ResMgr. It then
 * turns on only the view that matches the type. Hide turns off all three objects.
 */
using UnityEngine;
using talnorio.Global.Util;

namespace talnorio.Mainlobby.Warehouse {
    public class Warehouse2DModel: MonoBehaviour
    {
        #region SerializeField
        [SerializeField]
        private GameObject model2dView;

        [SerializeField]
        private GameObject char2dView;

        [SerializeField]
        private GameObject selectEffect;
        #endregion 
        
        #region Variable
        /// <summary>
        /// The tab type given to the latest Show call, stored even when it matches neither case.
        /// </summary>
        private InfoListTabType type;
        private WarehouseInfo ctrl;
        #endregion 

        public void Init( WarehouseInfo _ctrl ) {
            ctrl = _ctrl;
        }
        
        public void Show(InfoListTabType _type, long idx ) {
            type = _type;
            switch(type) {
                case InfoListTabType.Crew:
                // Only the Img column of row 0 is read, so the index should match exactly one
                // crew_info row.
                DataTable crewInfo = SqliteDBMgr.Instance.Execute("SELECT top_2d AS Img FROM crew_info WHERE idx = " + idx);

                // Crew entries use the character view together with the selection effect. The ship
                // case below turns the effect off and uses the model view instead.
                model2dView.SetActive(false);
                char2dView.SetActive(true);
                selectEffect.SetActive(true);

                UITexture texture1 = char2dView.GetComponent<UITexture>();
                texture1.mainTexture = ResMgr.Instance.Refrence<Texture>( crewInfo[0]["Img"].ToString() );
                break;

                case InfoListTabType.Ship:
                DataTable shipInfo = SqliteDBMgr.Instance.Execute("SELECT MM_model_2d AS Img FROM ship_info WHERE idx = " + idx);
	
                char2dView.SetActive(false);
                selectEffect.SetActive(false);
                model2dView.SetActive(true);

                UITexture texture2 = model2dView.GetComponent<UITexture>();
                texture2.mainTexture = ResMgr.Instance.Refrence<Texture>( shipInfo[0]["Img"].ToString() );
                break;

                // Other tab types, such as All, change no view. The previous image stays on
                // screen.
                default:
                break;
            }
        }

        /// <summary>
        /// Turns off both views and the effect whatever type was shown last.
        /// </summary>
        public void Hide() {

            model2dView.SetActive(false);
            char2dView.SetActive(false);
            selectEffect.SetActive(false);
        }
    }

}
