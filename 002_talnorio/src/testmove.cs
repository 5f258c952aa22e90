/*
 * Moves this object around a named iTween path at a roughly constant world speed, looping from end
 * to start and facing the direction of travel.
 */
using UnityEngine;

public class testmove : MonoBehaviour {
    public string pathname;
    private Vector3[] paths;
    private float currentPathPercent;

    private float pathVelocity;
    private float pathLength;

    public float percentsPerSecond = 0.2f;


    void Start() {
        paths = iTweenPath.GetPath(pathname);
        pathLength = iTween.PathLength(paths);
        // World units per second at the nominal rate: a 10-unit path at 0.2 gives 2.
        pathVelocity = pathLength * percentsPerSecond;
    }

    /// <summary>
    /// Each frame probes one step ahead, measures that step's real speed and scales the step toward
    /// pathVelocity. A probe speed of 3 against 2 gives a ratio near 0.67.
    /// </summary>
    void Update() {
        //まずは前フレームから動かす予定の量を計算
        float percentsPerFrame = percentsPerSecond * Time.deltaTime;

        //事前に動かす量がどのくらいなのかを調べる
        Vector3 checkMovePos = iTween.PointOnPath(paths, currentPathPercent + percentsPerFrame);
        //座標を比較して移動量を計算
        float checkFrameMoveSpeed = Vector3.Magnitude(checkMovePos - transform.position);
        //時間で割って秒間移動量
        float checkMoveSpeed = checkFrameMoveSpeed / Time.deltaTime;

        //算出している秒間移動量で割る
        float adjustRatio = pathVelocity / checkMoveSpeed;

        //本来の移動量を調整する
        currentPathPercent += percentsPerFrame * adjustRatio;

        if (currentPathPercent > 1) {
            currentPathPercent -= 1;
        } else if (currentPathPercent < 0) {
            currentPathPercent += 1;
        }

        transform.LookAt(checkMovePos);

        iTween.PutOnPath(gameObject, paths, currentPathPercent);
    }
}
