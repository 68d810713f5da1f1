/*
 * Plays the pooled splash particles each time the object is enabled, then calls
 * GameObjectInfo.Destroy once the particle system is no longer alive.
 */
using UnityEngine;

public class RainSplashEffectController : CustomMonoBehaviour, IPooledObject
{
    private ParticleSystem effect;

    public GameObjectInfo GameObjectInfo { get; set; }

    private void Awake() => effect = GetComponent<ParticleSystem>();

    private void OnEnable() => effect.Play();

    private void Update()
    {
        if (!effect.IsAlive() && GameObjectInfo != null)
        {
            GameObjectInfo.Destroy();
        }
    }
}
