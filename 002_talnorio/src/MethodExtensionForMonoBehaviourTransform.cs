using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MethodExtensionForMonoBehaviourTransform {

  /// <summary>
  /// 비활성화된 오브젝트까지 포함한 Tranform.Find
  /// </summary>
  /// <param name="transform">시작 Transform</param>
  /// <param name="name">검색하고자하는 자식명</param>

  static public Transform FindIgnoreActive(this Transform transform, string name, bool isOnlyActive = false)
  {
    Transform ret = null;

    if (isOnlyActive) {
      ret = transform.Find(name);
    }
    else {
      // Only direct children are checked, inactive ones included; the first exact name match wins.
      foreach (Transform tr in transform) {
        if (tr.name.Equals(name)) {
          ret = tr;
          break;
        }
      }
    }

    return ret;
  }

  /// <summary>
  /// 오브젝트의 Hierarchy 정보를 리턴한다.
  /// </summary>

  static public string GetHierarchy(this GameObject obj, string splitChar = "/") {
    if (obj == null) return string.Empty;

    string hierarchy = obj.name;
    // Ancestors are prepended while walking up, so the result reads root/.../obj.
    while(obj.transform.parent != null) {
      obj = obj.transform.parent.gameObject;
      hierarchy = obj.name + splitChar + hierarchy;
    }

    return hierarchy;
  }

  /// <summary>
  /// `/` 구분자로 중첩 자식들을 탐색 가능하다. 비활성화된 오브젝트까지 포함한 Tranform.Find
  /// </summary>
  /// <param name="transform">검색시작 Transform</param>
  /// <param name="name">검색하고자하는 자식명 e.g. Panel/Image</param>
  /// <param name="isOnlyActive">다른 컴포넌트에의해 비활성화되어 있는 오브젝트는 찾지 않도록 함. true일 경우 Transform.find로 진행</param>
  static public Transform FindIgnoreActivePath(this Transform transform, string name, bool isOnlyActive = false) {

    char[] chrParser = { '/' };
    // Each segment goes one level deeper. A doubled or trailing slash gives an empty segment,
    // which only matches a child with an empty name.
    string[] path = name.Split(chrParser);

    for(int n=0; n<path.Length; n++) {
      transform = FindIgnoreActive(transform, path[n], isOnlyActive);
      if (transform == null) return null;
    }

    return transform;
  }

  /// <summary>
  /// Returns the component of Type type. If one doesn't already exist on the game object it will be added.
  /// </summary>
  static public T GetOrAddComponent<T>(this Component child) where T: Component {
    T result = child.GetComponent<T>();
    if (result == null) {
      result = child.gameObject.AddComponent<T>();
    }
    return result;
  }

  // 자식 오브젝트들 중, tag에 해당하는 첫번째 오브젝트 리턴
  // 없을 경우 null을 반환
  static public Transform FindFirstChildByTag(this Transform transform, string tag) {
    Transform result = null;

    foreach (Transform tr in transform) {
      
      if (tr.CompareTag(tag)) {
        result = tr;
        break;
      }

      // Depth-first: a child's whole subtree is searched before its next sibling.
      result = FindFirstChildByTag(tr, tag);
      if (result != null) {
        break;
      }
    }

    return result;
  }


  static public Transform[] FindChildrenByTag(this Transform transform, string tag) {

    System.Collections.ArrayList list = new System.Collections.ArrayList();

    // Only direct children, unlike FindFirstChildByTag; returns an empty array when none match.
    foreach (Transform tr in transform) {
      if (tr.CompareTag(tag)) {
        list.Add(tr);
      }
    }

    Transform[] ret = (Transform[])list.ToArray(typeof(Transform));

    return ret;
  }

  //자식 오브젝트들 안에있는 component찾아 주기
  static public void GetComponentsAllChildren<T>(this Transform transform, Transform tr, ref List<T> arr) {

    // Matches are appended to arr depth-first. tr itself is not checked, and the first transform
    // argument is only passed along.
    foreach (Transform trChild in tr) {
      T com = trChild.GetComponent<T>();

      if (com != null) {
        arr.Add(com);
      }

      GetComponentsAllChildren(transform, trChild, ref arr);
    }

  }

  public class WaitForAnimation : CustomYieldInstruction {
    public WaitForAnimation(Animator animator, int layerNo) {
      Init(animator, layerNo, animator.GetCurrentAnimatorStateInfo(layerNo).nameHash);
    }

    void Init(Animator animator, int layerNo, int hash) {
      m_layerNo = layerNo;
      m_animator = animator;
      m_lastStateHash = hash;
    }

    Animator m_animator;
    int m_lastStateHash;
    int m_layerNo;

    public override bool keepWaiting {
      get {

        // A destroyed animator ends the wait instead of throwing.
        if (m_animator == null) {
          return false;
        }

        var info = m_animator.GetCurrentAnimatorStateInfo(m_layerNo);
        return info.fullPathHash == m_lastStateHash && info.normalizedTime < 1f;
      }
    }
  }

  // 펑
  public static IEnumerator StopEFF(GameObject obj) {
    var pss = obj.GetComponent<ParticleSystem>();
    pss.Stop(true);
    // Stop(true) includes child systems. The object is destroyed only once none of them is alive,
    // so emitted particles play out first.
    while (pss.IsAlive(true)) {
      yield return null;
    }
    GameObject.Destroy(obj);
  }
}
