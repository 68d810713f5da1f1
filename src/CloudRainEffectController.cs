/*
 * Spawns pooled splash objects wherever this object's rain particles hit a collider. Awake caches
 * the particle system and builds the pool from the prefab and size. OnParticleCollision pulls one
 * object per collision event, and OnDestroy releases the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudRainEffectController : CustomMonoBehaviour
{
    [Space]
    public GameObject rainSplashEffectPrefab;
    [Range(1, 500)]
    public int maxPoolSizeForRainSplashEffect = 100;

    private ParticleSystem rainEffect;
    private ObjectPooler rainSplashEffectPooler;
    /// <summary>
    /// Kept as a field and refilled by GetCollisionEvents on each callback.
    /// </summary>
    private List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();

    private void Awake()
    {
        rainEffect = GetComponent<ParticleSystem>();
        rainSplashEffectPooler = new ObjectPooler(rainSplashEffectPrefab, maxPoolSizeForRainSplashEffect);
    }

    private void OnDestroy()
    {
        rainSplashEffectPooler.Destroy();
    }

    public void OnParticleCollision(GameObject other)
    {
        rainEffect.GetCollisionEvents(other, collisionEvents);

        collisionEvents.ForEach(collisionEvent =>
        {
            var rainSplashEffect = rainSplashEffectPooler.Pull().GameObject;
            // Drops each splash 0.4 units below the hit point.
            rainSplashEffect.transform.position = collisionEvent.intersection + Vector3.down * 0.4f;
            // Every splash takes the prefab's own rotation.
            rainSplashEffect.transform.rotation = rainSplashEffectPrefab.transform.rotation;
        });
    }
}
