/*
 * A test driver: it builds a pool of 40 prefab instances on start, then pulls one each frame while
 * Space is held and places it at this object's position.
 */
using UnityEngine;

public class PoolTest : MonoBehaviour
{
    [Space]
    public GameObject prefab;

    private ObjectPooler objectPooler;

    private void Start()
    {
        int amountOfObjectsToPool = 40;
        objectPooler = new ObjectPooler(prefab, amountOfObjectsToPool, null, null);
    }

    private void Update()
    {
        if (Input.GetKey(KeyCode.Space))
        {
            GameObjectInfo spawnedObject = objectPooler.Pull();
            spawnedObject.GameObject.transform.position = transform.position;
        }
    }
}
