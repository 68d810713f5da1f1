using UnityEngine;

/// <summary>
/// A pooled object's entry in its ObjectPooler; Destroy gives the object back to that pool.
/// </summary>
public class GameObjectInfo
{
    private readonly Transform poolContainer;

    public GameObjectInfo(GameObject gameObject, Transform poolContainer)
    {
        GameObject = gameObject;
        this.poolContainer = poolContainer;
    }

    public GameObject GameObject { get; private set; }

    /// <summary>
    /// Deactivates the object and puts it back under its pool, so the next Pull can hand it out.
    /// </summary>
    public void Destroy()
    {
        GameObject.SetActive(false);
        GameObject.transform.SetParent(poolContainer);
    }
}
