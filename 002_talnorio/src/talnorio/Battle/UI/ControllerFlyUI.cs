/*
 * Moves this object along a spline that Start builds once from the way points, at a fixed path
 * speed, and destroys the object after it passes the end.
 */
using UnityEngine;

namespace talnorio.Battle.UI
{
    //Sprをにゅるっと動かす
    public class ControllerFlyUI : MonoBehaviour
    {

        UISprite spr;
        MotionPath mo;
        float SPEED = 100f;
        float lerp;

        // Initialization
        public Vector3[] way = new Vector3[3];

        // Use this for initialization
        void Start()
        {
            mo = gameObject.GetComponent<MotionPath>();
            if (mo == null)
            {
                mo = gameObject.AddComponent<MotionPath>();
            }

            mo.controlPoints = way;
            mo.Rebuild();
        }

        // Update is called once per frame
        void Update()
        {
            // Dividing by path length keeps travel at 100 units per second: a 200-long path gains
            // 0.5 per second and finishes in 2 seconds.
            lerp += SPEED / mo.length * Time.deltaTime;
            // スプラインを辿ってオブジェクトを移動させる
            transform.localPosition = mo.PointOnNormalizedPath(lerp);

            // オブジェクトが最後まで行ったら消す
            if (lerp > 1f)
            {
                Destroy(gameObject);
            }
        }
    }
}
