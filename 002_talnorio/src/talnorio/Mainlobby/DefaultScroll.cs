/*
 * Declares a component holding four static cut-mode integers, 0 to 3, for left, right, top and
 * bottom.
 */
using UnityEngine;
using talnorio.Global.Util;

namespace talnorio.Mainlobby
{
    public class DefaultScroll : MonoBehaviour
    {
        public static int CUT_MODE_LEFT_HOME = 0;
        public static int CUT_MODE_RIGHT_HOME = 1;
        public static int CUT_MODE_TOP_HOME = 2;
        public static int CUT_MODE_BOTTOM_HOME = 3;
    }
} // end namespace talnorio.Mainlobby
