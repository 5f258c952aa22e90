/*
 * Each frame, copies the world position and rotation of the assigned transform onto this object,
 * so it mirrors that camera; nothing happens while none is assigned.
 */
using UnityEngine;

public class GyroFollowCamera : MonoBehaviour
{
    [SerializeField]
    Transform tranFollowCam;

    Transform MyTran;

    // Update is called once per frame
    void Update()
    {


        if (tranFollowCam != null)
        {
            this.transform.position = tranFollowCam.position;
            this.transform.rotation = tranFollowCam.rotation;
        }
    }
}
