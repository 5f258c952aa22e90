/*
 * Message data pairing a mission index with the reward units for it; the reward list starts empty,
 * never null.
 */
using System.Collections.Generic;
using UnityEngine;
using Anima2D;
using DarkTonic.MasterAudio;
using UnityEngine.Rendering;
using PostProcessing;
using UnityEngine.Rendering.PostProcessing;
using ClanHouse;
using Blocks;

namespace talnorio.Mainlobby
{
	public class MsgMissionReward
	{
		public long msgRewardMissionIdx;
		public List<RewardUnitInfo> msglistReward = new List<RewardUnitInfo>();
	}
}
