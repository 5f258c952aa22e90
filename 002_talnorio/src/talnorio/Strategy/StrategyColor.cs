/*
 * Opaque colours shared by the strategy code, given as 8-bit RGBA bytes. The implicit
 * Color32-to-Color conversion divides each channel by 255, so 255 becomes 1.0.
 */
using UnityEngine;

namespace talnorio.Strategy {
	
	///////////////////////////////////////////////////
	public static class StrategyColor
	{
		public static readonly Color start = new Color32( 187, 39, 87 ,255 );
		public static readonly Color normal = new Color32( 61, 136, 175 ,255 );
		public static readonly Color moveable = new Color32( 60, 168, 151 ,255 );
		public static readonly Color myturn = new Color32( 193, 193, 255 ,255 );
		public static readonly Color enemyturn = new Color32( 255, 173, 174 ,255 );
	}

}
