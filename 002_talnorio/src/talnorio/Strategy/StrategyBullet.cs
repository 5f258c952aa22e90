/*
 * Moves a projectile each physics step along its forward direction at speed times baseSpeed per
 * second. Once it is within 0.5 units of the target set by Fire, it snaps onto the target, stops,
 * and passes itself to the callback given to Fire.
 */
using System;
using UnityEngine;

namespace talnorio.Strategy
{
	public class StrategyBullet : MonoBehaviour
	{
		[SerializeField]
		protected float baseSpeed = 1.0f;

		protected float speed = 1.0f;
		protected bool isStop;
		protected Rigidbody rd;
		protected GameObject target;

		protected Action<GameObject> del;

		public float Speed {
			get { return speed; }
			set { speed = value; }
		}

		protected void Awake()
		{
			rd = gameObject.GetComponent<Rigidbody>();
		}

		protected void FixedUpdate()
		{
			if (!isStop) {
				// Fire must be called before this runs with isStop false, because target and del
				// are read here without checks.
				if (Vector3.Distance(target.transform.position, transform.position) < 0.5f) {
					isStop = true;
					rd.transform.position = target.transform.position;
					del(gameObject);
				}
				else {
					rd.transform.position += transform.forward * speed * Time.deltaTime * baseSpeed;
				}
			}
		}

		public void Fire(GameObject _target, Action<GameObject> _del)
		{
			isStop = false;
			del = _del;
			target = _target;
			// The heading is set only here, so a target that moves later is not followed; only the
			// distance check uses its live position.
			transform.forward = (target.transform.position - transform.position).normalized;
		}

		public void Resume()
		{
			isStop = false;
		}

		public void Stop()
		{
			isStop = true;
		}
	}
}
