/*
 * Enums for the fog-of-war view routine: a corner peek switch, eight octant cases, and an opaque
 * apply switch.
 */
using DG.Tweening;
using talnorio.Strategy;
using talnorio.Strategy.Fow;

namespace talnorio.Strategy.Fow{
	public enum fov_corner_peek_type  
	{
		FOV_CORNER_NOPEEK,
		FOV_CORNER_PEEK
	}
	
	/// <summary>
	/// Eight members, numbered 0 to 7 in the order listed.
	/// </summary>
	public enum fov_octants_part  
	{
		FOV_OCTANT_PPN,
		FOV_OCTANT_PPY,
		FOV_OCTANT_PMN,
		FOV_OCTANT_PMY,
		FOV_OCTANT_MPN,
		FOV_OCTANT_MPY,
		FOV_OCTANT_MMN,
		FOV_OCTANT_MMY,
	};
	
	public enum fov_opaque_apply_type  
	{
		FOV_OPAQUE_APPLY,
		FOV_OPAQUE_NOAPPLY
	}
}
