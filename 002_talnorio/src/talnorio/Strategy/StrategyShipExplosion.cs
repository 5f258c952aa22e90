/*
 * Explosion effect on a losing ship. Regist must run before Play: it stores both ships, the type
 * and a callback, places the effect and flags the ship as fighting. Play starts particles and
 * audio, then passes the stored data to the callback once the particles stop.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace talnorio.Strategy
{
    public class StrategyShipExplosion : StrategyEffectParticle
    {
        protected GameObject win;
        protected GameObject lose;
        protected ShipType type;

        protected System.Action<GameObject, GameObject, ShipType> endDel;


        #region Monobehavoir Methods
        protected override void Awake()
        {
            base.Awake();
        }
        /// <summary>
        /// Empty override replaces the base self-destroy check, so this object survives the end of
        /// playback.
        /// </summary>
        protected override void Update()
        {
        }
        #endregion



        #region Public method

        /// <summary>
        /// エフェクトの再生
        /// </summary>
        public void Play()
        {
            // エフェクトの再生
            particle.Play();
            
            // オーデイオの再生
            GetComponent<AudioSource>().Play();

            // エフェクトの再生終了でコールバックを呼ぶ
            gameObject.UpdateAsObservable().Where(_ => !particle.isPlaying).First().Subscribe(_ => 
            {
                // Clearing endDel after the call makes the callback run at most once per
                // registration, even if Play is called again.
                if (endDel != null)
                {
                    endDel(win, lose, type);
                    endDel = null;
                }
            }); 

        }




        /// <summary>
        /// データの登録
        /// </summary>
        /// <param name="_win"></param>
        /// <param name="_lose"></param>
        /// <param name="_type"></param>
        /// <param name="_del"></param>
        public void Regist(GameObject _win, GameObject _lose, ShipType _type, System.Action<GameObject, GameObject, ShipType> _del)
        {
            win = _win;
            lose = _lose;
            type = _type;
            endDel = _del;

            Vector3 carrierPos = Camera.main.transform.parent.transform.position;
            Vector3 shipWayDirection = (Camera.main.transform.position - lose.transform.position).normalized;

            // Horizontal plane two units above the camera's parent. The ray through the losing
            // ship's screen point meets it, so the effect appears where that ship is seen, at that
            // height.
            Plane virtPla = new Plane(Vector3.up, new Vector3(carrierPos.x, carrierPos.y + 2, carrierPos.z));
            Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(lose.transform.position));

            float dis;
            Vector3 pos = Vector3.zero;
            // If the ray misses the plane, pos stays Vector3.zero.
            if (virtPla.Raycast(ray, out dis))
            {
                pos = ray.GetPoint(dis);
            }

            transform.parent = lose.transform;
            transform.position = pos;

            // 艦が行動を非アクティブにする
            lose.GetComponent<StrategyShip>().IsFighting = true;
        }
        #endregion
    }
}
