/*
 * Gives each MonoBehaviour type T one instance, found in the scene or created on first use, and
 * keeps it in a static field.
 */
using UnityEngine;

public class Singleton <T> : MonoBehaviour where T : MonoBehaviour {
  /// <summary>
  /// Once any instance is destroyed, Instance returns null for every later call.
  /// </summary>
  public void OnDestroy() {
    applicationIsQuitting = true;
  }

  private static object _lock = new object();
  private static bool applicationIsQuitting = false;

  private static T _instance;
  public static T Instance {
    get {
      if (applicationIsQuitting) {
        return null;
      }

      lock (_lock) {
        if (_instance == null) {
          _instance = (T)FindObjectOfType(typeof(T));

          if (FindObjectsOfType(typeof(T)).Length > 1) {
            return _instance;
          }

          // Only when none exists is a new object created, named after T and kept across scene
          // loads.
          if (_instance == null) {
            GameObject singleton = new GameObject();
            _instance = singleton.AddComponent<T>();
            singleton.name = "(singleton) " + typeof(T);
            DontDestroyOnLoad(singleton);
          }
        }
        return _instance;
      }
    }
  }
}
