/*
 * Copies a clipping plane, built from this object's forward axis and position, into the materials
 * of every renderer under targetShip each frame, along with a 0 or 1 flag for IsPlaneClipping.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class PlaneClipping : MonoBehaviour
{

    Material[] mats;
    public GameObject targetShip;

    public bool IsPlaneClipping;

    void Start()
    {
        Renderer[] shipRenderers = targetShip.GetComponentsInChildren<Renderer>();
        ArrayList list = new ArrayList();

        foreach (Renderer r in shipRenderers)
        {
            // Shared materials are collected, so the plane values also reach any other object that
            // uses the same material; mats stays null until Start, and Update checks for that.
            list.Add(r.sharedMaterial);

        }
        mats = list.ToArray(typeof(Material)) as Material[];   
        list = null;
    }

    void OnDestroy()
    {
        mats = null;
    }

    void OnDrawGizmosSelected()
    {
    }

    void OnEnable()
    {

    }
    void Update()
    {
        if (mats != null)
        {
            foreach (Material m in mats)
            {
                m.SetVector("_planeNorm", transform.forward);
                m.SetVector("_planePos", transform.position);
                m.SetFloat("_Is_PlaneClipping", IsPlaneClipping ? 1f : 0f);
            }
        }
    }
}
