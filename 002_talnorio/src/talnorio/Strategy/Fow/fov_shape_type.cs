/*
 * Field-of-view shapes, with the precalculated circle as value 0.
 */
using UnityEngine;

namespace talnorio.Strategy.Fow{
	public enum fov_shape_type  
	{
		FOV_SHAPE_CIRCLE_PRECALCULATE,
		FOV_SHAPE_SQUARE,
		FOV_SHAPE_CIRCLE,
		FOV_SHAPE_OCTAGON
	};
}
