/*
 * Moves its object one local unit left on every frame while enabled, so the scroll speed depends
 * on frame rate.
 */
using UnityEngine;

public class NoticeMove : MonoBehaviour
{

    public int NoticeIndex = 0;

    private float Posx;

    void Start()
    {
        
    }

    void Update()
    {
        Vector3 vv = this.transform.localPosition;
        Posx = vv.x;
        Posx -= 1; 
        vv.x = Posx;
        this.transform.localPosition = vv;
    }
}
