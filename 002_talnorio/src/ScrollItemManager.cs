/*
 * Unity component with two empty virtual SetItemInfo overloads; on this base class, either call
 * does nothing.
 */
using UnityEngine;
public class ScrollItemManager : MonoBehaviour
{
	public virtual void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index)
	{
	}

	public virtual void SetItemInfo(ScrollItemInfo _ItemInfo, int _Index, int _TotNum)
	{
	}

}
