using System.Collections;
using UnityEngine;

/// <summary>
/// A pooled coin dropped by enemies. It goes back to its pool when picked up, or after its lifetime
/// so coins nobody picks up do not pile up.
/// </summary>
public class CoinController : CustomMonoBehaviour, IPooledObject
{
    public const int COIN_POOL_SMALL_SIZE = 50;
    public const int COIN_POOL_MEDIUM_SIZE = 30;
    public const int COIN_POOL_LARGE_SIZE = 20;

    public const int COIN_SMALL_VALUE = 1;
    public const int COIN_MEDIUM_VALUE = 5;
    public const int COIN_LARGE_VALUE = 10;

    [Space]
    public int value = COIN_SMALL_VALUE;
    public float lifeTime = 10f;

    public GameObjectInfo GameObjectInfo { get; set; }

    private void OnEnable()
    {
        StartCoroutine(DestroyCoroutine());
    }

    /// <summary>
    /// Returns the coin's value and gives the coin back to its pool.
    /// </summary>
    public int PickUp()
    {
        GameObjectInfo.Destroy();

        return value;
    }

    private IEnumerator DestroyCoroutine()
    {
        yield return WaitForSecondsCoroutine(lifeTime);
        GameObjectInfo.Destroy();
    }
}
