/*
 * Turns the camera it sits on around a fixed pivot from the device gyroscope's rotation rate,
 * giving a small parallax sway. Each frame, Update reads the unbiased rate about the device's y
 * axis for horizontal turns and about its x axis for vertical turns. It ignores readings under a
 * dead zone, clamps them and scales them before applying them with RotateAround. Horizontal travel
 * is kept in the running total rx within ±maxRotateX. When that limit is hit, reviceMode takes
 * over and drives the camera back to the center at a steady speed. Vertical travel accumulates in
 * ry and is capped at ±maxRotateY without any return. ConsoleChangeVal lets the tuning fields be
 * changed while running.
 */
using UnityEngine;

public class GyroCameraRotate : Singleton<GyroCameraRotate>
{
    [SerializeField]
    float maxRotateX;
    [SerializeField]
    float maxRotateY;
    [SerializeField]
    float maxGyroX;
    [SerializeField]
    float maxGryoY;
    [SerializeField]
    float minGyroX;
    [SerializeField]
    float minGyroY;
    [SerializeField]
    float multiGyroX;
    [SerializeField]
    float multiGyroY;
    [SerializeField]
    float reviceSpeed;

    [SerializeField]
    Transform CenterTransform;

    Vector3 TargetPos;
    /// <summary>
    /// None means gyro input drives the horizontal turn; Left and Right mean a return toward zero
    /// is in progress, and gyro input is ignored meanwhile.
    /// </summary>
    enum ReviceMode //!< 보정 모드.
    {
        None,
        Left,
        Right,
    }

    
    ReviceMode reviceMode;

    /// <summary>
    /// Running total of degrees already turned around the pivot, horizontal (rx) and vertical (ry),
    /// measured from the pose set in Awake.
    /// </summary>
    float rx;
    float ry;

    void Awake()
    {
        // The gyroscope must be switched on before rotationRateUnbiased returns live values.
        Input.gyro.enabled = true;
        reviceMode = ReviceMode.None;

        // Zeroing the angles makes rx and ry, which start at 0, describe the real orientation.
        transform.eulerAngles = Vector3.zero;

        // The pivot is sampled once, so moving CenterTransform later does not move the orbit
        // center.
        TargetPos = CenterTransform.position;
    }

    public void ConsoleChangeVal(string variable, string value)
    {
        // float.Parse throws on text that is not a number, so a bad value leaves every field
        // unchanged; keys are lowercased first, so matching ignores case, and an unknown key does
        // nothing.
        float newVal = float.Parse(value);
        variable = variable.ToLower();
        switch (variable)
        {
            case "marx":
                maxRotateX = newVal;
                break;
            case "mary":
                maxRotateY = newVal;
                break;
            case "magx":
                maxGyroX = newVal;
                break;
            case "magy":
                maxGryoY = newVal;
                break;
            case "migx":
                minGyroX = newVal;
                break;
            case "migy":
                minGyroY = newVal;
                break;
            case "mugx":
                multiGyroX = newVal;
                break;
            case "mugy":
                multiGyroY = newVal;
                break;
            case "rsp":
                reviceSpeed = newVal;
                break;
        }
    }

    void Update()
    {
        float rx_ = 0;
        float tmp_ = Input.gyro.rotationRateUnbiased.y;
        // Gyro input counts only outside a correction and only when the rate's magnitude exceeds
        // minGyroX; during Left or Right the step is instead a fixed reviceSpeed degrees per
        // second in the return direction.
        if (reviceMode == ReviceMode.None && Mathf.Abs(tmp_) > minGyroX)
        {
            rx_ = Mathf.Clamp(tmp_, -maxGyroX, maxGyroX);
        }
        else
        {
            if (reviceMode == ReviceMode.Left) rx_ = -reviceSpeed * Time.deltaTime;
            else if (reviceMode == ReviceMode.Right) rx_ = reviceSpeed * Time.deltaTime;
        }
        // A zero multiplier is treated as no scaling, not as muting; the factor also scales the
        // correction step.
        if(multiGyroX != 0)
        {
            rx_ = rx_ * multiGyroX;
        }

        if (rx_ != 0.0f)
        {
            float tmp2_ = rx + rx_;

            // Example with maxRotateX 10: rx 8 and step 5 give 13, so the camera turns only the 2
            // degrees left to the limit, rx becomes 10 and Left mode starts pulling it back.
            if (reviceMode == ReviceMode.None)
            {
                if (tmp2_ > -maxRotateX &&
                    tmp2_ < maxRotateX)
                {
                    rx += rx_;

                }
                else if (tmp2_ > maxRotateX)
                {
                    reviceMode = ReviceMode.Left;
                    rx_ = maxRotateX - rx;
                    rx = maxRotateX;
                }
                else if (tmp2_ < -maxRotateX)
                {
                    reviceMode = ReviceMode.Right;
                    rx_ = (-maxRotateX) - rx;
                    rx = -maxRotateX;
                }
            }
            else if (reviceMode == ReviceMode.Left)
            {
                // The return ends when the next step would cross zero: the step is shortened to
                // exactly -rx so the camera lands on center, and gyro control resumes.
                if (tmp2_ < 0)
                {
                    reviceMode = ReviceMode.None;
                    rx_ = -rx;
                    rx = 0;
                }
                else
                {
                    rx += rx_;
                }
            }
            else if (reviceMode == ReviceMode.Right)
            {
                if (tmp2_ > 0)
                {
                    reviceMode = ReviceMode.None;
                    rx_ = -rx;
                    rx = 0;

                }
                else
                {
                    rx += rx_;
                }
            }
            transform.RotateAround(TargetPos, Vector3.up, rx_);

        }

        float ry_ = 0f;

        float tmp3_ = Input.gyro.rotationRateUnbiased.x;
        // Vertical input uses the same dead zone, clamp and scale, but a step that would push ry
        // to or beyond ±maxRotateY is dropped for that frame rather than cut to the limit.
        if (Mathf.Abs(tmp3_) > minGyroY)
        {
            ry_ = Mathf.Clamp(tmp3_, -maxGryoY, maxGryoY);
        }
        if(multiGyroY != 0)
        {
            ry_ = ry_ * multiGyroY;
        }
        float tmp4_ = ry + ry_;
        if (tmp4_ > -maxRotateY &&
            tmp4_ < maxRotateY)
        {
            ry += ry_;
            transform.RotateAround(TargetPos, Vector3.right, ry_);
        }

        // Two turns about different axes can add roll, so z is cleared each frame to keep the
        // horizon level.
        Vector3 ea = transform.eulerAngles;
        ea.z = 0f;
        transform.eulerAngles = ea;

    }
}
