/*
 * Draws a solid sphere gizmo of the chosen color and radius at this object's position in the
 * editor.
 */
using UnityEngine;

public class DrawUJGizmo : MonoBehaviour
{
    public Color _color = Color.green;
    public float _radius = 0.3f;

    void OnDrawGizmos()
    {
        Gizmos.color = _color;
        Gizmos.DrawSphere(this.transform.position, _radius);
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
