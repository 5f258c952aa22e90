/*
 * Keeps the camera's view of the ground inside a rectangle. Init builds four checks, one per
 * viewport corner, each tied to an x bound and a z bound. CheckLimit runs them in list order. Each
 * check casts a ray through its corner onto the given plane, measures how far the hit point lies
 * past its bounds, and shifts the camera back by that amount. It also zeroes the matching scroll
 * component and sets IsLimitX or IsLimitZ. A set flag stops later checks from correcting that axis
 * again until something outside this class clears it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace talnorio.Strategy
{
    /// <summary>
    /// 相机边界限制
    /// </summary>
    public class StrategyCameraLimit : MonoBehaviour
    {
        /// <summary>
        /// 是否超过边界 - 横轴
        /// </summary>
        public bool IsLimitX { get; set; }

        /// <summary>
        /// 是否超过边界 - 纵轴
        /// </summary>
        public bool IsLimitZ { get; set; }

#region 矩形边界检查实现

        /// <summary>
        /// Base for one corner check: rayPos is the corner in viewport coordinates, and x and z are
        /// the world bounds that corner's ground point must respect.
        /// </summary>
        private abstract class MoveLimitCheck
        {
            protected Vector3 rayPos = Vector3.zero;
            protected float x;
            protected float z;
            protected StrategyCameraLimit parent;

            protected MoveLimitCheck(float _x, float _z, Vector3 _rayPos, StrategyCameraLimit _parent)
            {
                this.x = _x;
                this.z = _z;
                this.rayPos = _rayPos;
                parent = _parent;
            }

            ~MoveLimitCheck()
            {
            }

            public abstract void Update(Camera cam, ref Plane rayPlane, ref Vector3 scrollVal);
        }

        /// <summary>
        /// Bottom-left corner check. It corrects when the ground point's x or z is greater than its
        /// bounds.
        /// </summary>
        private class LimitMinXZ : MoveLimitCheck
        {
            public LimitMinXZ(float _x, float _z, Vector3 _rayPos, StrategyCameraLimit _parent) :
                base(_x, _z, _rayPos, _parent)
            {
            }

            public override void Update(Camera _cam, ref Plane _rayPlane, ref Vector3 _scrollVal)
            {
                float rayDistance = 0f;
                var tempRay = _cam.ViewportPointToRay(rayPos);
                // No correction happens if the ray misses the plane, for example when it runs
                // parallel to the plane.
                if (_rayPlane.Raycast(tempRay, out rayDistance))
                {
                    var addX = 0f;
                    var addZ = 0f;
                    var point = tempRay.GetPoint(rayDistance);
                    if (!parent.IsLimitX && point.x > x)
                    {
                        // The camera is pulled back by the excess, so the corner lands on the
                        // bound. A hit at x = 105 against x = 100 gives addX = 5, and the camera
                        // moves 5 units toward negative x.
                        addX = point.x - x;
                        _scrollVal.x = 0f;
                        parent.IsLimitX = true;
                    }

                    if (!parent.IsLimitZ && point.z > z)
                    {
                        addZ = point.z - z;
                        _scrollVal.z = 0f;
                        parent.IsLimitZ = true;
                    }

                    // Only x and z change, so camera height and orientation are preserved.
                    _cam.transform.position -= new Vector3(addX, 0f, addZ);
                }
            }
        }

        /// <summary>
        /// Top-left corner check. It corrects x above its bound and z below its bound.
        /// </summary>
        private class LimitMinXMaxZ : MoveLimitCheck
        {
            public LimitMinXMaxZ(float _x, float _z, Vector3 _rayPos, StrategyCameraLimit _parent) :
                base(_x, _z, _rayPos, _parent)
            {
            }

            public override void Update(Camera _cam, ref Plane _rayPlane, ref Vector3 _scrollVal)
            {
                float rayDistance = 0f;
                var tempRay = _cam.ViewportPointToRay(rayPos);
                if (_rayPlane.Raycast(tempRay, out rayDistance))
                {
                    var addX = 0f;
                    var addZ = 0f;
                    var point = tempRay.GetPoint(rayDistance);
                    if (!parent.IsLimitX && point.x > x)
                    {
                        addX = point.x - x;
                        _scrollVal.x = 0f;
                        parent.IsLimitX = true;
                    }

                    if (!parent.IsLimitZ && point.z < z)
                    {
                        // Here point.z is below z, so addZ is negative, and subtracting it moves
                        // the camera toward positive z.
                        addZ = point.z - z;
                        _scrollVal.z = 0f;
                        parent.IsLimitZ = true;
                    }

                    _cam.transform.position -= new Vector3(addX, 0f, addZ);
                }
            }
        }

        /// <summary>
        /// Bottom-right corner check. It corrects x below its bound and z above its bound.
        /// </summary>
        private class LimitMaxXMinZ : MoveLimitCheck
        {
            public LimitMaxXMinZ(float _x, float _z, Vector3 _rayPos, StrategyCameraLimit _parent) :
                base(_x, _z, _rayPos, _parent)
            {
            }

            public override void Update(Camera _cam, ref Plane _rayPlane, ref Vector3 _scrollVal)
            {
                float rayDistance = 0f;
                var tempRay = _cam.ViewportPointToRay(rayPos);
                if (_rayPlane.Raycast(tempRay, out rayDistance))
                {
                    var addX = 0f;
                    var addZ = 0f;
                    var point = tempRay.GetPoint(rayDistance);
                    if (!parent.IsLimitX && point.x < x)
                    {
                        addX = point.x - x;
                        _scrollVal.x = 0f;
                        parent.IsLimitX = true;
                    }

                    if (!parent.IsLimitZ && point.z > z)
                    {
                        addZ = point.z - z;
                        _scrollVal.z = 0f;
                        parent.IsLimitZ = true;
                    }

                    _cam.transform.position -= new Vector3(addX, 0f, addZ);
                }
            }
        }

        /// <summary>
        /// Top-right corner check. It corrects when both x and z fall below their bounds.
        /// </summary>
        private class LimitMaxXZ : MoveLimitCheck
        {
            public LimitMaxXZ(float _x, float _z, Vector3 _rayPos, StrategyCameraLimit _parent) :
                base(_x, _z, _rayPos, _parent)
            {
            }

            public override void Update(Camera _cam, ref Plane _rayPlane, ref Vector3 _scrollVal)
            {
                float rayDistance = 0f;
                var tempRay = _cam.ViewportPointToRay(rayPos);
                if (_rayPlane.Raycast(tempRay, out rayDistance))
                {
                    var addX = 0f;
                    var addZ = 0f;
                    var point = tempRay.GetPoint(rayDistance);
                    if (!parent.IsLimitX && point.x < x)
                    {
                        addX = point.x - x;
                        _scrollVal.x = 0f;
                        parent.IsLimitX = true;
                    }

                    if (!parent.IsLimitZ && point.z < z)
                    {
                        addZ = point.z - z;
                        _scrollVal.z = 0f;
                        parent.IsLimitZ = true;
                    }

                    _cam.transform.position -= new Vector3(addX, 0f, addZ);
                }
            }
        }

#endregion

        /// <summary>
        /// Empty until Init, so CheckLimit does nothing before then. Each Init call appends four
        /// more checks.
        /// </summary>
        List<MoveLimitCheck> limitList = new List<MoveLimitCheck>();

        /// <summary>
        /// Expects at least four values. Index 0 is the x bound for the right corners, 1 for the
        /// left, 2 the z bound for the top corners, and 3 for the bottom. Only the z bounds are
        /// shifted by the parent's world z, and a parent transform must exist.
        /// </summary>
        public void Init(float[] _limitArray)
        {
            // 修正地图校正后 边界限制的影响
            limitList.Add(new LimitMinXZ(
                            _limitArray[1],
                            _limitArray[3] + transform.parent.transform.position.z,
                            new Vector3(0, 0, 0), this));

            limitList.Add(new LimitMinXMaxZ(
                             _limitArray[1],
                             _limitArray[2] + transform.parent.transform.position.z,
                             new Vector3(0f, 1f, 0f), this));

            limitList.Add(new LimitMaxXMinZ(
                                _limitArray[0],
                                _limitArray[3] + transform.parent.transform.position.z,
                                new Vector3(1f, 0f, 0f), this));

            limitList.Add(new LimitMaxXZ(
                          _limitArray[0],
                          _limitArray[2] + transform.parent.transform.position.z,
                          new Vector3(1, 1, 0f), this));
        }

        /// <summary>
        /// The Camera is fetched from this object on every call. The plane is passed by ref, but
        /// the checks only read it.
        /// </summary>
        public void CheckLimit(ref Plane _rayPlane, ref Vector3 _scrollVal)
        {
            var cam = GetComponent<Camera>();

            foreach (var item in limitList)
            {
                item.Update(cam, ref _rayPlane, ref _scrollVal);
            }
        }
    }
}
