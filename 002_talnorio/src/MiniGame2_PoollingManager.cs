/*
 * Creates and removes the minigame's bullets, guide arrows, target aims and explosion effects by
 * type. Copy_FromPooling instantiates a fresh copy of the matching prefab under this object and
 * records it in that type's list. Objects leave by publishing Msg_DespawnToPool; Awake handles it
 * by updating the list and destroying the object, so no instance is reused. ObjType picks both the
 * prefab and the list.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class MiniGame2_PoollingManager : MonoBehaviour
{
    /// <summary>
    /// A spawn request that carries the object type and the local position to place the object at;
    /// targetPos defaults to the origin.
    /// </summary>
    public class Msg_SpawnFromPool
    {
        public ObjType type;
        public Vector3 targetPos = Vector3.zero;
    }

    /// <summary>
    /// A despawn request that names the object to remove and the type whose list it belongs to.
    /// </summary>
    public class Msg_DespawnToPool
    {
        public ObjType type;
        public GameObject own;
    }

    //오려내기 할때 종류별로 구분하기 위해
    public enum ObjType
    {
        /// <summary>
        /// None has no prefab and no list, so spawning it yields null.
        /// </summary>
        None,
        Bullet,
        GuideArrow,
        TargetAim,
        ExplosionFX
    }

    [SerializeField]
    private GameObject originBullet;
    [SerializeField]
    private GameObject originGuideArrow;
    [SerializeField]
    private GameObject originTargetAim;
    [SerializeField]
    private GameObject originExplosionFX;

    [SerializeField]
    private Transform container_Bullet;
    [SerializeField]
    private Transform container_GuideArrow;
    [SerializeField]
    private Transform container_TargetAim;
    [SerializeField]
    private Transform container_ExplosionFX;

    /// <summary>
    /// 사용되지 않은 리스트 (폴링 된 리스트)
    /// </summary>
    private List<GameObject> listPool_Bullet = new List<GameObject>();
    private List<GameObject> listPool_GuideArrow = new List<GameObject>();
    private List<GameObject> listPool_TargetAim = new List<GameObject>();
    private List<GameObject> listPool_ExplosionFX = new List<GameObject>();

    /// <summary>
    /// The subscription lasts until this manager is destroyed and handles every despawn request,
    /// from any sender.
    /// </summary>
    private void Awake()
    {
        //폴링으로 돌아갔을때 리스트에 다시 넣어주기.
        MessageBroker.Default.Receive<MiniGame2_PoollingManager.Msg_DespawnToPool>().TakeUntilDestroy(this).Subscribe(_x =>
        {
            DeleteFromPooling(_x.type, _x.own);
            // Destroy takes effect at the end of the frame, so the sender can finish its current
            // method.
            Destroy(_x.own);
        });
    }

    /// <summary>
    /// Maps each type to its prefab; None or any unknown value gives null.
    /// </summary>
    private GameObject GetOriginPrefab(ObjType _type)
    {
        switch(_type)
        {
            case ObjType.Bullet:
                return originBullet.gameObject;
            case ObjType.GuideArrow:
                return originGuideArrow.gameObject;
            case ObjType.TargetAim:
                return originTargetAim.gameObject;
            case ObjType.ExplosionFX:
                return originExplosionFX.gameObject;
            default:
                return null;
        }
    }
    
    /// <summary>
    /// 오리지널 오브젝트 복사
    /// </summary>
    /// <returns></returns>
    private GameObject CopyObject(ObjType _type)
    {
        GameObject goTemp = Instantiate(GetOriginPrefab(_type));
        if (goTemp == null)
        {
            return null;
        }

        // The copy is parented first and its local transform reset after, which places it at this
        // manager's origin with unit scale and no rotation, whatever the prefab stored.
        goTemp.transform.parent = transform;
        goTemp.transform.localPosition = Vector3.zero;
        goTemp.transform.localScale = Vector3.one;
        goTemp.transform.localEulerAngles = Vector3.zero;

        return goTemp;
    }

    /// <summary>
    /// The type must not be None, because this calls GetComponent directly on the result.
    /// </summary>
    public T Copy_FromPooling<T>(ObjType _type)
    {
        return Copy_FromPooling(_type).GetComponent<T>();
    }

    /// <summary>
    /// 사용될 오브젝트를 원본으로부터 만든 다음 리스트에 넣어두고 가져간다.
    /// 이후 다시 풀링 매니저로 들어오면 리스트를 다시 넣어준다.
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public GameObject Copy_FromPooling(ObjType _type)
    {
        // goTemp stays null for None, and then nothing is added to any list.
        GameObject goTemp = null;

        switch (_type)
        {
            case ObjType.Bullet:
                goTemp = CopyObject(ObjType.Bullet);
                listPool_Bullet.Add(goTemp);
                break;
            case ObjType.GuideArrow:
                goTemp = CopyObject(ObjType.GuideArrow);
                listPool_GuideArrow.Add(goTemp);
                break;
            case ObjType.TargetAim:
                goTemp = CopyObject(ObjType.TargetAim);
                listPool_TargetAim.Add(goTemp);
                break;
            case ObjType.ExplosionFX:
                goTemp = CopyObject(ObjType.ExplosionFX);
                listPool_ExplosionFX.Add(goTemp);
                break;
        }

        return goTemp;
    }

    /// <summary>
    /// 리스트 비우기
    /// </summary>
    public void ClearAllObject()
    {
        // Only forgets the recorded objects; the scene objects themselves are left in place.
        listPool_Bullet.Clear();
        listPool_GuideArrow.Clear();
        listPool_TargetAim.Clear();
        listPool_ExplosionFX.Clear();
    }

    private void DestroyObject_InList(Transform _container)
    {
        // Destroy is deferred to the end of the frame, so childCount does not shrink during the
        // loop and every child is reached.
        for (int i=0; i<_container.childCount; i++)
        {
            Transform tempTr = _container.GetChild(i);
            if(tempTr == null)
            {
                continue;
            }

            Destroy(tempTr.gameObject);
        }
            
    }

    /// <summary>
    /// 폴링 오브젝트에 다시 들어왔을때 리스트에 다시 넣어준다.
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="_target"></param>
    private void DeleteFromPooling(ObjType _type, GameObject _target)
    {
        // A bullet is removed from listPool_Bullet. For the other three types the object is
        // appended to its type's list.
        switch (_type)
        {
            case ObjType.Bullet:
                listPool_Bullet.Remove(_target);
                break;
            case ObjType.GuideArrow:
                listPool_GuideArrow.Add(_target);
                break;
            case ObjType.TargetAim:
                listPool_TargetAim.Add(_target);
                break;
            case ObjType.ExplosionFX:
                listPool_ExplosionFX.Add(_target);
                break;
        }
    }
}
