using UnityEngine;

/// <summary>
/// A pooled throwable weapon. Thrown, it flies spinning in the hero's direction and hits the first
/// enemy it touches with its damage, scaled by the hero's throw factor and carrying the weapon's
/// element; after a hit or its lifetime it goes back to its pool.
/// </summary>
public class ThrowableController : CustomMonoBehaviour, IPooledObject, IProjectile
{
    [Space]
    public float damage = 100f;
    public float speed = 20f;
    public float spinSpeed = 720f;
    public float lifeTime = 2f;

    private Rigidbody2D body;
    private DamageInfo damageInfo;

    public GameObject Owner { get; set; }

    public GameObjectInfo GameObjectInfo { get; set; }

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    private void OnEnable()
    {
        StartCoroutine(RunDelayedCoroutine(lifeTime, () => GameObjectInfo.Destroy()));
    }

    /// <summary>
    /// Example: damage 100 thrown by a hero with Damage 3 (factor 1.3) deals 130.
    /// </summary>
    public void Throw(Direction direction, float damageFactor, Element element)
    {
        int directionAsInt = (int)direction;
        transform.rotation = Quaternion.identity;
        transform.localScale = new Vector3(directionAsInt * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        body.velocity = directionAsInt * speed * Vector2.right;
        body.angularVelocity = -directionAsInt * spinSpeed;

        damageInfo = new DamageInfo
        {
            amount = damage * damageFactor,
            element = element,
            damageSource = Owner
        };

        SoundFxManager.Instance.PlayThrowableWeaponSalto();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy"))
        {
            // The enemy's hit collider sits on a child of the object that takes damage.
            other.transform.parent.GetComponent<CustomMonoBehaviour>().ApplyDamage(damageInfo);
            GameObjectInfo.Destroy();
        }
    }
}
