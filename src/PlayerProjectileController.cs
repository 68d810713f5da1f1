using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the heroes' pooled special-power projectiles. Subclasses cache body and damageCollider
/// in Awake and return themselves to the pool through GameObjectInfo.
/// </summary>
public abstract class PlayerProjectileController : CustomMonoBehaviour, IPooledObject, IProjectile {
    /// <summary>
    /// Seconds a projectile flies before its timeout runs.
    /// </summary>
    protected const float LIFETIME = 2f;

    protected Rigidbody2D body;
    protected Collider2D damageCollider;

    public GameObject Owner { get; set; }

    public GameObjectInfo GameObjectInfo { get; set; }

    /// <summary>
    /// Flies along world right at 25 units per second, mirrored for Direction.Left.
    /// </summary>
    public virtual void Throw(Direction direction) {
        int directionAsInt = (int)direction;
        transform.localScale = new Vector3(directionAsInt, transform.localScale.y, transform.localScale.z);
        body.velocity = directionAsInt * 25 * Vector2.right;
        damageCollider.enabled = true;
    }

    /// <summary>
    /// Stops the projectile so it cannot hit again.
    /// </summary>
    protected virtual void OnHit() {
        body.velocity = Vector2.zero;
        damageCollider.enabled = false;
    }

    /// <summary>
    /// Waits out the lifetime, then runs onTimeout, which ends the effect whose end releases the
    /// object to its pool.
    /// </summary>
    protected IEnumerator Destroy(Action onTimeout) {
        yield return WaitForSecondsCoroutine(LIFETIME);
        onTimeout();
    }
}
