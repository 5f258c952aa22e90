/*
 * Scrolls an NGUI label sideways inside its parent panel when the text is wider than the panel,
 * and otherwise pins it right-aligned. Width is rechecked on enable and whenever the text changes;
 * a wide label tweens left from a fixed start, and each finished tween restarts after a pause.
 */
namespace talnorio.Util {
  using arpeggio;
  using System.Collections;
  using UniRx;
  using UnityEngine;

  public class ScrollLabel : MonoBehaviour {
    UILabel label;
    UIPanel panel;
    TweenPosition tween;

    [SerializeField]
    float delayScrollTime;
    [SerializeField]
    float scrollDuration;
    [SerializeField]
    bool dontScrollWhenShort;

    bool isScroll;
    float posY;
    readonly float POSX_ALIGN_LEFT = -56f;
    readonly float POSX_ALIGN_RIGHT = 56f;

    void Awake() {
      InitData();
      // The text watch ends on destroy or disable; after a disable, only OnEnable rechecks the
      // width.
      label.ObserveEveryValueChanged(x => label.text).TakeUntilDestroy(this).TakeUntilDisable(this)
        .Subscribe(x => {
          if (enabled) CheckLabelWidthToScroll();
        });
    }

    void OnEnable() {
      CheckLabelWidthToScroll();
    }

    void InitData() {
      label = GetComponent<UILabel>();
      if (label != null) {
        label.pivot = UIWidget.Pivot.Left;
        // Left pivot with free resizing lets label.width follow the full text for the comparison
        // with the panel.
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
      }

      panel = gameObject.transform.parent.GetComponent<UIPanel>();
      if (panel == null) {
        // Without a parent panel the component disables itself, and the text watch skips its
        // check.
        enabled = false;
      }

      tween = transform.GetOrAddComponent<TweenPosition>();
      tween.eventReceiver = gameObject;
      tween.delay = delayScrollTime - 1;
      tween.duration = scrollDuration / 2 - 1;

      posY = gameObject.transform.localPosition.y;
    }

    void CheckLabelWidthToScroll() {
      isScroll = label.width > panel.width;
      if (isScroll) {
        StartScroll();
      } else {
        StopScroll();
      }
    }

    void StartScroll() {
      label.pivot = UIWidget.Pivot.Left;
      Vector3 from = new Vector3(POSX_ALIGN_LEFT, posY, 0);
      gameObject.transform.localPosition = from;

      // The end x moves by the overflow plus 10; a label 200 wide in a panel 112 wide gives -56 -
      // 88 - 10 = -154.
      float changeX = POSX_ALIGN_LEFT - (label.width - panel.width) - 10;
      Vector3 to = new Vector3(changeX, posY, 0);
      tween.from = from;
      tween.to = to;
      tween.SetOnFinished(() => OnFinishTween());
      tween.style = UITweener.Style.Once;
      tween.enabled = true;
      tween.PlayForward();
    }

    void StopScroll() {
      label.pivot = UIWidget.Pivot.Right;
      gameObject.transform.localPosition = new Vector3(POSX_ALIGN_RIGHT, posY, 0);
      tween.enabled = false;
    }

    void OnFinishTween() {
      tween.from = new Vector3(POSX_ALIGN_LEFT, posY, 0);
      tween.style = UITweener.Style.Once;
      tween.SetOnFinished(() => OnFinishTween());
      tween.delay = 1;
      StartCoroutine(StartPlay());
    }

    IEnumerator StartPlay() {
      yield return new WaitForSeconds(1f);
      tween.ResetToBeginning();
      tween.PlayForward();
    }
  }
}
