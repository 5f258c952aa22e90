using System.Collections.Generic;
using UnityEngine;

namespace talnorio.Strategy.Fow{
	/// <summary>
	/// Fog of war over the map's ground plane (x, z), kept as a grid of cells. Begin runs a new
	/// sight pass: every cell within sightRadius cells of one of the player's ships, by the chosen
	/// shape, counts as seen until the next pass. IsSeen tells whether a world position lies in a
	/// seen cell. Each frame it runs a pass and tells the scene object it reports to
	/// (OnFowSightCalculateEnd).
	/// </summary>
	public class Fow : MonoBehaviour
	{
		[SerializeField]
		private float cellSize = 1.0f;
		[SerializeField]
		private int sightRadius = 10;
		[SerializeField]
		private fov_shape_type shape = fov_shape_type.FOV_SHAPE_CIRCLE_PRECALCULATE;

		[SerializeField]
		private GameObject sightCalculateEnd;

		private readonly HashSet<long> seenCells = new HashSet<long>();

		private void LateUpdate()
		{
			Begin();
			if (sightCalculateEnd != null)
			{
				sightCalculateEnd.SendMessage("OnFowSightCalculateEnd", SendMessageOptions.DontRequireReceiver);
			}
		}

		public void Begin()
		{
			seenCells.Clear();
			foreach (StrategyMyShip ship in FindObjectsOfType<StrategyMyShip>())
			{
				int cx = CellX(ship.transform.position);
				int cz = CellZ(ship.transform.position);
				for (int dx = -sightRadius; dx <= sightRadius; dx++)
				{
					for (int dz = -sightRadius; dz <= sightRadius; dz++)
					{
						if (InShape(Mathf.Abs(dx), Mathf.Abs(dz)))
						{
							seenCells.Add(Key(cx + dx, cz + dz));
						}
					}
				}
			}
		}

		public bool IsSeen(Vector3 _pos)
		{
			return seenCells.Contains(Key(CellX(_pos), CellZ(_pos)));
		}

		private bool InShape(int _dx, int _dz)
		{
			switch (shape)
			{
				case fov_shape_type.FOV_SHAPE_SQUARE:
					return true;
				case fov_shape_type.FOV_SHAPE_OCTAGON:
					return Mathf.Max(_dx, _dz) + Mathf.Min(_dx, _dz) / 2 <= sightRadius;
				default:
					return _dx * _dx + _dz * _dz <= sightRadius * sightRadius + sightRadius;
			}
		}

		private int CellX(Vector3 _pos)
		{
			return Mathf.FloorToInt((_pos.x - transform.position.x) / cellSize);
		}

		private int CellZ(Vector3 _pos)
		{
			return Mathf.FloorToInt((_pos.z - transform.position.z) / cellSize);
		}

		private static long Key(int _x, int _z)
		{
			return ((long)_x << 32) ^ (uint)_z;
		}
	}
}
