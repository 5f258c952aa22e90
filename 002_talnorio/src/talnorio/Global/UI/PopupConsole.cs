/*
 * Console popup that counts left clicks. It defines a MsgConsoleCommand type that carries one of
 * three command kinds, and OnMsg branches on that kind.
 */
using UnityEngine;
using Prime31.ZestKit;
using talnorio.Global.LocalData;
using talnorio.NetworkLib;
using UniRx;

namespace talnorio.Global.UI
{
    public class PopupConsole : PopupBase<PopupConsole>
    {
        enum eMODE
        {
            NONE,
            CLOSE,
            OPEN
        }
        
        private eMODE mode = eMODE.NONE;

        private int clickCntLeft = 0;

        /// <summary>
        /// Overrides Awake without calling the base, so this popup skips the initial close
        /// animation and keeps its scene state.
        /// </summary>
        protected override void Awake()
        {
        }

        public void OnClickLeft()
        {
            clickCntLeft++;
        }
        
        public class MsgConsoleCommand
        {
            public enum eMSGTYPE
            {
                VERSION,
                ID,
                ECHO,
            }

            /// <summary>
            /// The command kind is fixed at construction, and OnMsg switches on it.
            /// </summary>
            private readonly eMSGTYPE msg;

            public MsgConsoleCommand( eMSGTYPE m )
            {
                msg = m;
            }

            public void OnMsg()
            {
                switch (msg)
                {
                    case eMSGTYPE.VERSION:
                        break;
                    case eMSGTYPE.ID:
                        break;
                    case eMSGTYPE.ECHO:
                        break;
                        
                }
            }
        }
        
        void Update()
        {
        }
    }
}
