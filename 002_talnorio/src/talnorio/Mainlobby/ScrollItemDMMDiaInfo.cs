/*
 * Fills one row of the purchased-diamond list with a count and a date and time, and alternates a
 * blue background by index.
 */
using System;
using UnityEngine;

namespace talnorio.Mainlobby
{
	/// <summary>
	/// Scroll item dm m dia info.
	/// </summary>
	public class ScrollItemDMMDiaInfo : MonoBehaviour 
	{
		[SerializeField]
		private GameObject objBackBlue;
		[SerializeField]
		private UILabel labRemainTime;
		[SerializeField]
		private UILabel labDiaCount;

		public int Index;


		public void SetDiaInfo(int index, Finance.PurchasedDiamondInfo info)
		{
			// A null entry blanks both labels but keeps the old Index and background.
			if (info == null)
			{
				labDiaCount.text = string.Empty;
				labRemainTime.text = string.Empty;

				return;
			}

			Index = index;
			labDiaCount.text = info.count.ToString();

			DateTime dt = Convert.ToDateTime(info.dissolution_time);

			string sDate = string.Format("{0}\n{1}"
									, dt.ToString("yyyy/MM/dd")
									, dt.ToString("HH:mm"));

			labRemainTime.text = sDate;

			// The C# remainder keeps the sign, so index 2 or -2 hides the blue back, while -1 or 3
			// shows it.
			bool isColorNull = index % 2 == 0;
			objBackBlue.gameObject.SetActive(!isColorNull);
		}
	}
}
