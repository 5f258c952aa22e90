/*
 * Keeps its object at a fixed offset from the main camera. Awake stores the local pose; once the
 * battle reaches PLAY_CINEMATIC, Start moves the object under Camera.main and reapplies that pose
 * relative to it.
 */
using UnityEngine;
using System.Collections;

namespace talnorio.Battle
{
    public class CameraSpaceImposter : MonoBehaviour
    {
        Quaternion originRot = Quaternion.identity;
        Vector3 originPos = Vector3.zero;
        void Awake()
        {
            originPos = this.transform.localPosition;
            originRot = this.transform.localRotation;
        }
        IEnumerator Start()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            while (scene_battle.Instance.STATUS != scene_battle.Status.PLAY_CINEMATIC)
            {
                yield return wait;
            }

            // Assigning parent keeps the world position, so the stored local position and rotation
            // are written back to restore the original offset under the new parent.
            this.transform.parent = UnityEngine.Camera.main.transform;
            this.transform.localPosition = originPos;
            this.transform.localRotation = originRot;
        }

        void LateUpdate()
        {
        }
    }
}
