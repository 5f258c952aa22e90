/*
 * Scroll item info that adds a public texture name string.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class DefaultScrollUnitInfo : ScrollItemInfo
    {
        public string TexName;
    }
}
