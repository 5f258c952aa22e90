/*
 * Single-button popup: clicking OK closes it through PopupBase and then runs the optional OnOk
 * action.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace talnorio.Global.UI
{
    public class PopupOk_Preload : PopupBase<PopupOk_Preload>
    {
        /// <summary>
        /// Not cleared after it runs, so the same action fires again on every later OK click until
        /// the caller replaces or nulls it.
        /// </summary>
        public System.Action OnOk;
        
        //====================================================
        //====================================================
        public PopupOk_Preload()
        {
        }
        
        //====================================================
        //====================================================
        protected override void Awake()
        {
            base.Awake();
        }
        
        //====================================================
        //====================================================
        public void OnClickOk()
        {
            Close();
            if ( OnOk != null ) OnOk();
        }
        
        //====================================================
        //====================================================
        void Start()
        {
        }
       
        //====================================================
        //====================================================
        void Update()
        {
        }
    }
}
