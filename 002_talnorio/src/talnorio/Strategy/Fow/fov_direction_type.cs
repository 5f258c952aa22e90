/*
 * Eight compass directions, east as 0, turning counterclockwise through north.
 */
using UnityEngine;

namespace talnorio.Strategy.Fow{
	public enum fov_direction_type  
	{
		FOV_EAST,
		FOV_NORTHEAST,
		FOV_NORTH,
		FOV_NORTHWEST,
		FOV_WEST,
		FOV_SOUTHWEST,
		FOV_SOUTH,
		FOV_SOUTHEAST
	}
}
