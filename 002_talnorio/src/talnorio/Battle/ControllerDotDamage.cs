/*
 * Deals damage over time from parentShip to targetShip. After one frame it repeatedly publishes a
 * damage message and spawns a hit effect, waiting dotData.interval milliseconds between hits. It
 * stops when the target is gone, not LIVE, or out of hit count, and then destroys its own
 * GameObject. A MsgToggle with toggle false pauses every instance, and ticking also holds while
 * any ship is casting a special skill.
 */
using UnityEngine;
using System.Collections;
using UniRx;

namespace talnorio.Battle
{
	public class ControllerDotDamage : MonoBehaviour
    {
        #region msg
        public class MsgToggle
        {
            public bool toggle;
        }
        #endregion
        

	    public DotDmgData dotData;
        [SerializeField] private GameObject prefab_thunderFX;
	    public ControllerShip parentShip;
        public ControllerShip targetShip;

        private bool isPause = false;

	    void Awake()
        {
             MessageBroker.Default.Receive<MsgToggle>().TakeUntilDestroy(gameObject).
                Subscribe(_x => {
                    isPause = !_x.toggle;
                });
        }

        IEnumerator Start () {

            yield return null;
            // isEndCondition runs last and decrements count on each check, so count N gives
            // exactly N hits. With 3 the checks leave 2, 1 and 0 and hit each time, then -1 ends;
            // with 0 there are no hits.
            while (targetShip != null && targetShip.eState == ControllerShip.eSTATE.LIVE && !isEndCondition())
            {
                // Pausing holds only before a hit; the interval wait after a hit is not paused.
                while (isPause || scene_battle.Instance.SpecialSkillCasterShip != null)
                {
                    yield return null;
                }
                DotEvent();
                // The interval is in milliseconds, so 500 waits 0.5 s.
                yield return new WaitForSeconds(dotData.interval / 1000f);
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Subclasses may replace the end rule; the base version uses up one count per call on this
        /// component's own struct copy.
        /// </summary>
        protected virtual bool isEndCondition()
        {
            dotData.count--;
            return (dotData.count < 0);
        }

	    protected virtual void DotEvent()
	    {
            if (targetShip == null || parentShip == null)
            {
                return;
            }
            // Damage goes as a message to the target's UID rather than being applied directly.
            MessageBroker.Default.Publish(new ControllerShip.MsgDamage { hitPos = transform.position, dmgDelta = dotData.dmg, FromShipUID = parentShip.UID, ToShipUID = targetShip.UID });
            MakeFX();
        }

	    private void MakeFX()
	    {
            // The effect is placed at this object's origin as its child, so it is removed when
            // this object is destroyed.
            var fx = Instantiate(prefab_thunderFX);
	        fx.transform.parent = this.transform;
            fx.transform.localPosition = Vector3.zero;
            fx.transform.localRotation = Quaternion.identity;
            fx.transform.localScale = Vector3.one;
	    }

	    void Update () {
	    }

        public struct DotDmgData
        {
            public int dmg;
            public int interval;
            public int count;
        }
	}

}
