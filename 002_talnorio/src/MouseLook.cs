/*
 * Rotates this object's transform from mouse movement each frame: yaw only, pitch only, or both,
 * depending on axes. Yaw is added to the current angle. Pitch is summed in rotationY and clamped
 * before it is written back.
 */
using System;
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour
{
    /// <summary>
    /// Defaults: 15 degrees per unit of mouse axis input, with pitch limited to plus or minus 60
    /// degrees.
    /// </summary>
    public MouseLook()
    {
        this.sensitivityX = 15f;
        this.sensitivityY = 15f;
        this.minimumX = -360f;
        this.maximumX = 360f;
        this.minimumY = -60f;
        this.maximumY = 60f;
    }

    private void Start()
    {
        // Freezing rigidbody rotation stops physics from turning the object, so only this script's
        // rotation applies.
        if (base.GetComponent<Rigidbody>())
        {
            base.GetComponent<Rigidbody>().freezeRotation = true;
        }
    }

    private void Update()
    {
        if (this.axes == RotationAxes.MouseXAndY)
        {
            float y = base.transform.localEulerAngles.y + (Input.GetAxis("Mouse X") * this.sensitivityX);

            this.rotationY += Input.GetAxis("Mouse Y") * this.sensitivityY;

            // Example: rotationY of 55 plus an input of 1 times 15 gives 70, which is clamped to
            // 60.
            this.rotationY = Mathf.Clamp(this.rotationY, this.minimumY, this.maximumY);

            // Pitch is negated so that a positive Mouse Y tilts the object upward, and roll is
            // reset to zero.
            base.transform.localEulerAngles = new Vector3(-this.rotationY, y, 0f);
        }
        else if (this.axes == RotationAxes.MouseX)
        {
            base.transform.Rotate(0f, Input.GetAxis("Mouse X") * this.sensitivityX, 0f);
        }
        else
        {
            this.rotationY += Input.GetAxis("Mouse Y") * this.sensitivityY;
            this.rotationY = Mathf.Clamp(this.rotationY, this.minimumY, this.maximumY);
            base.transform.localEulerAngles = new Vector3(-this.rotationY, base.transform.localEulerAngles.y, 0f);
        }
    }

    // Fields
    public RotationAxes axes;
    /// <summary>
    /// Pitch is kept apart from the transform so the clamp works on a continuous value rather than
    /// the 0 to 360 range that localEulerAngles returns.
    /// </summary>
    private float rotationY ;
    public float sensitivityX ;
    public float sensitivityY ;
    public float minimumX ;
    public float maximumX ;
    public float minimumY ;
    public float maximumY ;

    /// <summary>
    /// Values 0 and 1 pick the first two branches of Update, and any other value falls to the
    /// pitch-only branch.
    /// </summary>
    [Serializable]
    public enum RotationAxes
    {
        MouseXAndY = 0,
        MouseX = 1,
        MouseY = 2
    }
}
