/*
 * Holds ship state for three fixed positions (base, left and right), with HP and MP kept between
 * zero and their maxima.
 */
using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Battle
{
	public class BattleData
	{
		public enum Position
		{
			NONE = -1,
			BASE = 0,
			LEFT = 1,
			RIGHT = 2,
		}

		public class ShipInfo
		{
			public enum eSTATE
			{
				DEATH = 0,
				LIVE = 1,
			}

			public string keyIndex;
			public eSTATE eState;
			private int _HP;
			private int _MP;
			public int MAXHP;
			public int MAXMP;

			public int HP {
				get { return _HP; }
				// Example: with MAXHP 100, a value of 130 stores 100 and -5 stores 0.
				set { _HP = Mathf.Clamp (value, 0, MAXHP); }
			}
			public int MP {
				get { return _MP; }
				set { _MP = Mathf.Clamp (value, 0, MAXMP); }
			}

			public ShipInfo(string _keyIndex, eSTATE _eState, int _MAXHP, int _MAXMP, int _HP, int _MP) {
				keyIndex = _keyIndex;
				eState = _eState;
				MAXHP = _MAXHP;
				MAXMP = _MAXMP;
				// HP and MP are set after the maxima so the clamp uses the new limits; set
				// earlier, they would clamp against the default maximum of 0.
				HP = _HP;
				MP = _MP;
			}
		}

		/// <summary>
		/// Every position starts dead with zero values; Position.NONE has no entry, so the indexer
		/// throws for it.
		/// </summary>
		public Dictionary<Position, ShipInfo> table = new Dictionary<Position, ShipInfo>() {
			{ Position.BASE, new ShipInfo ("0", ShipInfo.eSTATE.DEATH, 0, 0, 0, 0) },
			{ Position.LEFT, new ShipInfo ("0", ShipInfo.eSTATE.DEATH, 0, 0, 0, 0) },
			{ Position.RIGHT, new ShipInfo ("0", ShipInfo.eSTATE.DEATH, 0, 0, 0, 0) }
		};
	}
}
