/*
 * Data for one opponent row in the PVP matching list, including the opponent's three-slot defense
 * fleet and a flag that disables battle.
 */
using UnityEngine;

namespace talnorio.Mainlobby
{
    public class MatchingItemInfo : ScrollItemInfo
    {
		public string grade;
		public string pathMental2D;

		public long score;
		public long teampower;
		public long level;
		public long ranking;
		public string nickName;
		public string userName;
		public int OpponentListIndex;
		public bool disabled;
		public Challenge.ServerVerssel[] enemy_defense_fleet = new Challenge.ServerVerssel[3];
		public long buff_idx;
	}
}
