using UnityEngine;

namespace talnorio.Mainlobby
{
    /// <summary>
    /// Item info adding no fields beyond those of ScrollItemInfo.
    /// </summary>
    public class DefaultUnitInfo : ScrollItemInfo
    {
    }

} // end namespace talnorio.Mainlobby
