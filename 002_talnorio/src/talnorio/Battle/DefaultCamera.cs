/*
 * Hands its own pose to the battle camera and removes itself. Its Camera is disabled in Awake so
 * it never renders. Start publishes its position, rotation and field of view as MsgInitPosRot,
 * then destroys the object.
 */
using System.Collections;
using UnityEngine;
using UniRx;
using talnorio.Battle.UI;

namespace talnorio.Battle {
    public class DefaultCamera : MonoBehaviour {
        void Awake()
        {
            this.GetComponent<Camera>().enabled = false;
        }
        
        IEnumerator Start()
        {
            // CameraSmoothFollow sets Instance in the same Awake that subscribes to MsgInitPosRot,
            // so waiting for Instance guarantees the message has a listener.
            while(null == CameraSmoothFollow.Instance)
            {
                yield return null;
            }
            yield return new WaitForEndOfFrame();
            
            MessageBroker.Default.Publish(new CameraSmoothFollow.MsgInitPosRot()
            {
                pos = this.transform.position,
                rot = this.transform.rotation.eulerAngles,
                fov = this.GetComponent<Camera>().fieldOfView
            });

            Destroy(this.gameObject, 0);

            yield return null;
        }
    }
}
