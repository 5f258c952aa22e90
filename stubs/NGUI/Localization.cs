// Stand-in for NGUI's Localization and UILocalize: the selected language and key lookup; with no localisation file a key gives itself back.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Localization
{
    static string mLanguage;
    static readonly Dictionary<string, Dictionary<string, string>> mDictionaries = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>Raised when the language changes.</summary>
    public static Action onLocalize;

    /// <summary>The selected language (kept in PlayerPrefs "Language" as NGUI does; "English" at first).</summary>
    public static string language
    {
        get
        {
            if (string.IsNullOrEmpty(mLanguage)) mLanguage = PlayerPrefs.GetString("Language", "English");
            return mLanguage;
        }
        set
        {
            if (mLanguage == value) return;
            mLanguage = value;
            PlayerPrefs.SetString("Language", value);
            if (onLocalize != null) onLocalize();
        }
    }

    public static string[] knownLanguages { get { var l = new List<string>(mDictionaries.Keys); return l.ToArray(); } }

    /// <summary>Gives a language its key/text table (what a localisation file would have held).</summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary)
    {
        mDictionaries[languageName] = dictionary ?? new Dictionary<string, string>();
        if (languageName == language && onLocalize != null) onLocalize();
    }

    public static bool Exists(string key)
    {
        Dictionary<string, string> d;
        return key != null && mDictionaries.TryGetValue(language, out d) && d.ContainsKey(key);
    }

    /// <summary>The text for the key in the selected language, or the key itself when there is none.</summary>
    public static string Get(string key, bool warnIfMissing = true)
    {
        if (string.IsNullOrEmpty(key)) return null;
        Dictionary<string, string> d;
        string val;
        if (mDictionaries.TryGetValue(language, out d) && d.TryGetValue(key, out val)) return val;
        return key;
    }
}

/// <summary>Shows the localized text of its key on the label (or sprite name on the sprite) of its object, again whenever the language changes.</summary>
public class UILocalize : MonoBehaviour
{
    public string key;

    [NonSerialized] bool mStarted;

    /// <summary>Puts the text on the object's label, or the sprite name on its sprite.</summary>
    public string value
    {
        set
        {
            if (string.IsNullOrEmpty(value)) return;
            var w = GetComponent<UIWidget>();
            var label = w as UILabel;
            var sprite = w as UISprite;
            if (label != null)
            {
                var input = NGUITools.FindInParents<UIInput>(label.gameObject);
                if (input != null && input.label == label) input.defaultText = value;
                else label.text = value;
            }
            else if (sprite != null)
            {
                var button = NGUITools.FindInParents<UIButton>(sprite.gameObject);
                if (button != null && button.tweenTarget == sprite.gameObject) button.normalSprite = value;
                sprite.spriteName = value;
                sprite.MakePixelPerfect();
            }
        }
    }

    void OnEnable()
    {
        Localization.onLocalize += OnLocalize;
        if (mStarted) OnLocalize();
    }

    void OnDisable() { Localization.onLocalize -= OnLocalize; }

    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    void OnLocalize()
    {
        if (string.IsNullOrEmpty(key))
        {
            var label = GetComponent<UILabel>();
            if (label != null) key = label.text;
        }
        if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
    }
}
