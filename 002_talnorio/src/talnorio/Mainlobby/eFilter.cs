namespace talnorio.Mainlobby
{
	/// <summary>
	/// Options of the PvP ship filter popup. The popup casts these to and from its own button
	/// enum, so the numbering follows its buttons: sort keys 0 to 6, ship types 7 to 10, rarities
	/// 11 to 14.
	/// </summary>
	public enum eFilter
	{
		eFilter_Rare,
		eFilter_Level,
		eFilter_Power,
		eFilter_Torpedo,
		eFilter_Cannon,
		eFilter_Missile,
		eFilter_Laser,
		eSpecies_all,
		eSpecies_ca,
		eSpecies_bc,
		eSpecies_ss,
		eRare_all,
		eRare_r,
		eRare_sr,
		eRare_ssr,
	}
}
