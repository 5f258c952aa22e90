/*
 * Shows a localized string with a constant value inserted or appended, on the UILabel or UISprite
 * attached to the same object. Start and later OnEnable calls run OnLocalize, which looks up the
 * text for key, merges in addConstant and hands the result to the value setter. The setter routes
 * the text to an input's default text, a label, or a sprite name.
 */
using UnityEngine;

/// <summary>
/// ローカライズ文字列に定数を付け加えて表示する
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/LocalizeAddConstant")]
public class UILocalizeAddConstant : MonoBehaviour
{
    /// <summary>
    /// Localization key; if left empty, OnLocalize fills it from the label's current text.
    /// </summary>
    public string key;

    /// <summary>
    /// Replaces a full-width or ASCII %v0% marker in the localized text, or is appended when
    /// neither marker is present.
    /// </summary>
    public string addConstant;

    /// <summary>
    /// Set in Start so OnEnable skips localizing before Start has run, leaving the first pass to
    /// Start.
    /// </summary>
    private bool mStarted;

    /// <summary>
    /// 表示する文字列の設定
    /// </summary>
    public string value {
        set {
            // Empty or null text is ignored, so the widget keeps whatever it showed before.
            if (!string.IsNullOrEmpty(value)) {
                UIWidget widget = GetComponent<UIWidget>();
                UILabel label = widget as UILabel;
                UISprite sprite = widget as UISprite;

                if (label != null) {
                    UIInput input = NGUITools.FindInParents<UIInput>(label.gameObject);
                    // A label that is the text of a parent UIInput gets the input's default text
                    // instead, so typed input is not overwritten.
                    if (input != null && input.label == label) {
                        input.defaultText = value;
                    } else {
                        label.text = value;
                    }
                } else if (sprite != null) {
                    UIButton button = NGUITools.FindInParents<UIButton>(sprite.gameObject);
                    // The button's normal sprite is updated only when the button tweens this exact
                    // sprite, so its idle state keeps the new image.
                    if (button != null && button.tweenTarget == sprite.gameObject) {
                        button.normalSprite = value;
                    }
                    sprite.spriteName = value;
                    sprite.MakePixelPerfect();
                }
            }
        }
    }

    private void OnEnable() {
        if (mStarted) {
            OnLocalize();
        }
    }

    private void Start() {
        mStarted = true;
        OnLocalize();
    }

    /// <summary>
    /// ローカライズ
    /// </summary>
    private void OnLocalize() {
        if (string.IsNullOrEmpty(key)) {
            UILabel label = GetComponent<UILabel>();
            if (label != null) {
                key = label.text;
            }
        }

        string text = Localization.Get(key, true);
        // The full-width marker is checked first; for example "Lv.%v0%" with addConstant "5" gives
        // "Lv.5", while "Gold" gives "Gold5".
        if (text.Contains("％v0％")) {
            text = text.Replace("％v0％", addConstant);
        } else if (text.Contains("%v0%")) {
            text = text.Replace("%v0%", addConstant);
        } else {
            text += addConstant;
        }

        // With no key and no label to take one from, nothing is shown.
        if (!string.IsNullOrEmpty(key)) {
            value = text;
        }
    }
}
