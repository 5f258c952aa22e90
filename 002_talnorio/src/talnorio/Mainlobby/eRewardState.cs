namespace talnorio.Mainlobby
{
	/// <summary>
	/// Reward state of a mission or progress reward. The server state casts straight to it:
	/// 0 in progress, 1 ready to claim, 2 claimed. ePG is the in-progress server state itself;
	/// eCantMove is set locally for event days not yet open.
	/// </summary>
	public enum eRewardState
	{
		eNone = -1,
		eCanProceed = 0,
		ePG = eCanProceed,
		eCanReward = 1,
		eReceivedReward = 2,
		eCantMove = 3,
	}
}
