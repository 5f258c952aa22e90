/*
 * UniRx object pool for autocannon projectiles, cloning the prefab under an optional parent with a
 * reset local transform.
 */
using talnorio.Battle.Pool.Projectile;
using UniRx.Toolkit;
using UnityEngine;


namespace talnorio.Battle.Pool.Projectile
{ 
public class AutoCannon : ObjectPool<ControllerProjectileAutocannon>
{
    private readonly Transform trParent;
    private readonly ControllerProjectileAutocannon prefab;
    public AutoCannon(Transform _trParent, ControllerProjectileAutocannon _prefab)
    {
        this.trParent = _trParent;
        this.prefab = _prefab;
    }

    protected override ControllerProjectileAutocannon CreateInstance()
    {
        var get = GameObject.Instantiate<ControllerProjectileAutocannon>(prefab);
        get.name = "PoolAutoCannon_" + Time.time.ToString();
        // A null parent leaves the clone at the scene root with the prefab's own transform.
        if (trParent != null)
        {
            var tr = get.transform; tr.parent = trParent;
            tr.localPosition = Vector3.zero;
            tr.localRotation = Quaternion.identity;
            tr.localScale = Vector3.one;
        }
        return get;
    }
}
}
