/*
 * Shows or hides the child named "view" through static calls on the most recently awakened
 * instance. Show and Hide need some instance to have run Awake first.
 */
using UnityEngine;

public class KeyboardBackScreen : MonoBehaviour
{
    private static KeyboardBackScreen instance;

    private void Awake()
    {
        instance = this;
    }

    private Transform view
    {
        get { return this.transform.FindIgnoreActive("view", false); }
    }

    public static void Show()
    {
        instance.view.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        instance.view.gameObject.SetActive(false);
    }
}
