/*
 * Base for loading screens that toggle a child named "view": Awake hides it, Open shows it and
 * Close hides it again. Instance finds the first T in the scene on demand and caches it; the view
 * is looked up once and cached.
 */
using UnityEngine;

public class LoadingBase<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            { _instance = FindObjectOfType<T>(); }

            return _instance;
        }
    }

    private Transform _view;
    public Transform view
    {
        get
        {
            if (_view == null)
            { _view = this.transform.Find("view"); }

            return _view;
        }
    }

    protected virtual void Awake()
    {
        Close();
    }

    public virtual void Open()
    {
        ActiveSelf();
    }

    public void Close()
    {
        UnActiveSelf();
    }

    private void ActiveSelf()
    {
        view.gameObject.SetActive(true);
    }

    private void UnActiveSelf()
    {
        view.gameObject.SetActive(false);
    }
}
