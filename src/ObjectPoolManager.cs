using System.Collections.Generic;

/// <summary>
/// Looks up object pools by key, e.g. one throwable weapon pool per WeaponItemType.
/// </summary>
public class ObjectPoolManager<TKey>
{
    private readonly Dictionary<TKey, ObjectPooler> objectPools = new Dictionary<TKey, ObjectPooler>();

    public void AddObjectPool(TKey key, ObjectPooler objectPooler)
    {
        objectPools.Add(key, objectPooler);
    }

    public ObjectPooler this[TKey key]
    {
        get { return objectPools[key]; }
    }
}
