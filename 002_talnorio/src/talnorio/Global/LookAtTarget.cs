/*
 * Each frame, turns this object toward the target's position, then adds the local rotation in
 * reverseVector.
 */
using UnityEngine;

namespace talnorio.Global
{
    public class LookAtTarget : MonoBehaviour {
        public GameObject target;

        [SerializeField]
        Vector3 reverseVector = new Vector3(-90f, 0, 0);

        void Start () {
		}
		
		// Update is called once per frame
		void Update () {
            if (target != null)
            {
                var tar = target.transform.position;
                // Aims at height zero rather than the target's height, so the pitch depends on
                // this object's own height.
                tar.y = 0;
                transform.LookAt(tar);
                transform.localRotation *= Quaternion.Euler( reverseVector);
            }
		}
	}
}
