/*
 * Each time it is enabled, it waits one second, then calls Destroy on its GameObjectInfo, or
 * destroys its game object if none was assigned.
 */
using UnityEngine;
using System.Collections;

public class TestSpawnedObject : MonoBehaviour, IPooledObject
{
    public GameObjectInfo GameObjectInfo
    { get; set; }

    private void OnEnable()
    {
        StartCoroutine(Destroy());
    }

    private IEnumerator Destroy()
    {
        yield return new WaitForSeconds(1.0f);
        if (GameObjectInfo != null)
            GameObjectInfo.Destroy();
        else
            Destroy(gameObject);
    }
}
