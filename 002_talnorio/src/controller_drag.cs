using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Spins a target around its Y axis. Drag input turns it on mobile touch moves, or in the Windows
/// editor while the left button is held. An idle spin runs on each frame the left button is up.
/// </summary>
public class controller_drag : MonoBehaviour {
    public Transform target;
    public float rotateSpeed = 50.0f;

    void Start() {
        doSet_rotate();
        doSet_test();

    }
    void doSet_test() {
        this.UpdateAsObservable()
          .Where(_ => !Input.GetMouseButton(0))
          .Timeout(TimeSpan.FromSeconds(3))
          .Subscribe(_ => {
              // Until the Timeout fires, this adds a second idle spin on top of the one in
              // doSet_rotate. UniRx Timeout ends the stream with an error once three seconds pass
              // with the button held.
              target.Rotate(0, rotateSpeed * Time.deltaTime, 0);
          });

        var downStream = this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonDown(0));

        var upStream = this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonUp(0));

        Observable.Return(Unit.Default)
            .SkipUntil(downStream)
            .TakeUntil(upStream)
            .RepeatUntilDestroy(this)
            .Subscribe(_ => { });

        Observable.EveryUpdate().ThrottleFirst(TimeSpan.FromSeconds(1)).Subscribe(_ => {
        });
    }
    void Update() {

    }

    private void doSet_rotate() {
        // 回転
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                //モバイルの場合
                this.UpdateAsObservable()
                    .Where(_ => {
                        // A frame counts as a drag only when the first touch is moving. The amount
                        // is then read from the Mouse X axis and negated, so a rightward drag
                        // gives a negative Y turn.
                        if (Input.touchCount > 0) {
                            Touch t = Input.GetTouch(0);
                            if (t.phase == TouchPhase.Moved) {
                                return true;
                            }
                        }
                        return false;
                    })
                    .Select(_ => -Input.GetAxis("Mouse X") * rotateSpeed)
                    .Subscribe(delta => target.Rotate(0, delta * Time.deltaTime, 0));
                break;
            // In the editor the step is ten times larger: with rotateSpeed 50 and Mouse X 0.2,
            // delta is -100 degrees per second before deltaTime. Other platforms get no drag
            // rotation.
            case RuntimePlatform.WindowsEditor:
                //エディタの場合
                this.UpdateAsObservable()
                    .Where(_ => Input.GetMouseButton(0))
                    .Select(_ => -Input.GetAxis("Mouse X") * 10 * rotateSpeed)
                    .Subscribe(delta => target.Rotate(0, delta * Time.deltaTime, 0));
                break;
        }

        Observable.EveryUpdate()
            .Where(condition => !Input.GetMouseButton(0))
            .Subscribe(_ => {
                target.Rotate(0, rotateSpeed * Time.deltaTime, 0);
            }).AddTo(this);
    }
}
