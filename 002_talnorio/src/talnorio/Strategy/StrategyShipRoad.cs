/*
 * Draws a road mesh between two map nodes. Init stretches and orients the plane between the given
 * endpoints, and ChangeType recolours its material for the normal or reachable state. A single
 * arrow child can be shown, with optional text, and later removed.
 */
using UnityEngine;
using talnorio.Global.Util;

namespace talnorio.Strategy
{
	public class StrategyShipRoad : MonoBehaviour
	{
		public GameObject plane;
		private Material material;
		private GameObject arrow;
		private ShipPosType type = ShipPosType.Normal;
        public bool IsShowArrow { get { return arrow != null; } }

		private void Awake()
		{
			material = plane.GetComponent<MeshRenderer>().material;
			ChangeType(ShipPosType.Normal);
		}

		private void Update()
		{
		}

		public void Init(Vector3 _startPos, Vector3 _endPos)
		{
			// 전함이 오른쪽에 또는 왼쪽에 배치되어 있다고 가정하자.
			// 초기 Sprite의 Scale은 L : X = 패스길이 : 너비
			// 전함이 90도에 가깝게 배치되어 있다면, 너비가 더 넓도록 조정되어야 한다.
			// 전함 이동이 0도일 때 길이 기울기(tilt) = 0, 90도일 때 기울기 = 1이라고 보고 계산함
			material.renderQueue = 3000;

			Vector3 dir = (_endPos - _startPos).normalized;
			// The angle to the x axis is folded into 0–90 and then scaled to 0–1. For example, a
			// road at 135° folds to 45° and gives a tilt of 0.5.
			float tilt = Vector3.Angle(Vector3.right, dir);

			if (tilt > 90.0f) {
				tilt = 90.0f - (tilt - 90.0f);
			}

			tilt /= 90;

			float distance = Vector3.Distance(_startPos, _endPos);
			// For example, a distance of 10 with a tilt of 0.5 gives 10 − (10 − 5) × 0.2 = 9, and
			// a tilt of 1 keeps the full length.
			float length = distance - (distance - distance * tilt) * 0.2f;
			MeshCollider collider = plane.GetComponent<MeshCollider>();
			float scaleZ = (length - 3.5f) / collider.bounds.size.z;

			transform.forward = dir;
			transform.localScale = new Vector3(1.5f, 1, scaleZ);
			// Because of +=, this adds to the current position, so the road ends up at the
			// midpoint only if it starts at the origin.
			transform.position += _startPos + dir * distance * 0.5f;
			material.mainTextureScale = new Vector2(1, scaleZ * 4.0f);
		}

		public void ChangeType(ShipPosType _type)
		{
			type = _type;

			switch (type) {
				case ShipPosType.Normal:
					material.color = StrategyColor.normal;
					break;
				case ShipPosType.MoveAble:
					material.color = StrategyColor.moveable;
					break;
				default:
					material.color = StrategyColor.normal;
					break;
			}
		}

		public void ShowArrow(Vector3 _dir, Color _arrowColor)
		{
			if (arrow == null) {
				arrow = Singleton<ResMgr>.Instance.Copy<GameObject>("Prefabs/scene_strategy/node/ShipWayArrow");
				arrow.transform.parent = transform;
				arrow.transform.localScale = Vector3.one;
				arrow.transform.localPosition = Vector3.zero;
				arrow.transform.forward = _dir;
				StrategyShipArrow arrowScript = arrow.GetComponent<StrategyShipArrow>();
				arrowScript.ChangeColor(_arrowColor);
				arrowScript.HideText();
			}
		}

		public void ShowArrow(Vector3 _dir, string _text, Color _arrowColor, Color _textcolor)
		{
			// Nothing happens if an arrow already exists, so text is set only on a newly created
			// arrow.
			if (arrow == null) {
				ShowArrow(_dir, _arrowColor);
				StrategyShipArrow arrowScript = arrow.GetComponent<StrategyShipArrow>();
				float angle = Fuc.ContAngle(_dir, new Vector3(0, 0, -1));

				if (0 <= angle && 180 >= angle) {
					arrowScript.SetText2(_text, _textcolor);
				}
				else {
					arrowScript.SetText1(_text, _textcolor);
				}
			}
		}

		public void HideArrow()
		{
			if (arrow != null) {
				Destroy(arrow);
				arrow = null;
			}
		}
	}
}
