/*
 * Bobs a target object's local position up and down in FixedUpdate. The target eases toward goal
 * heights on alternating sides of its start, and the easing rate is scaled by the StrategyShip's
 * Speed on the same object.
 */
using UnityEngine;

namespace talnorio.Strategy
{
    public class StrategyShipWaveAni : MonoBehaviour
    {
        private GameObject target;

        [SerializeField]
        private float waveSpeed = 1f;
        private float waveHeight = 0.1f;
        private Vector3 waveOrgPos = Vector3.zero;
        private Vector3 wavePos = Vector3.zero;

        protected void Awake()
        {
        }

        protected void FixedUpdate()
        {
            if (target != null)
            {
                // Near the goal, the sign of waveHeight flips and the goal jumps twice that height
                // from the start. Example: start y 0 and height 0.1 begin at -0.1 with goal 0.1,
                // then the goals switch between -0.2 and 0.2.
                if (Vector3.Distance(wavePos, target.transform.localPosition) < System.Math.Abs(waveHeight))
                {
                    waveHeight = waveHeight * -1f;
                    wavePos.y = waveOrgPos.y + (waveHeight * 2f);
                }
                target.transform.localPosition = Vector3.Lerp(target.transform.localPosition, wavePos, Time.deltaTime * waveSpeed * GetComponent<StrategyShip>().Speed);
            }
        }

        /// <summary>
        /// Nothing moves until this sets target. It also sets the first goal and moves the target
        /// two wave heights below that goal.
        /// </summary>
        public void Init(GameObject _target)
        {
            target = _target;

            waveOrgPos = target.transform.localPosition;
            wavePos = waveOrgPos;
            wavePos.y = wavePos.y + waveHeight;

            target.transform.localPosition = new Vector3(wavePos.x, wavePos.y - (waveHeight * 2f), wavePos.z);
        }
    }
}
