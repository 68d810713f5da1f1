using UnityEngine;

/// <summary>
/// A barrel rolling across the level from its entrance (child 0 of the barrel object). It keeps
/// rolling in its direction, explodes on the hero and is removed once it has rolled off the screen.
/// </summary>
public class BarrelRollingController : CustomMonoBehaviour
{
    public Direction direction = Direction.Right;
    [Range(1f, 20f)]
    public float minRollSpeed = 5f;
    public float damage = 50f;

    private Rigidbody2D body;

    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
    }

    private void FixedUpdate()
    {
        // The spawn impulse starts it fast; afterwards it never slows below minRollSpeed.
        if (body.velocity.x * (int)direction < minRollSpeed)
        {
            body.velocity = new Vector2((int)direction * minRollSpeed, body.velocity.y);
        }

        // Out through an exit: the screen is 480 / 16 = 30 cells wide.
        float x = transform.position.x;
        if (x < -1f || x > GameManager.SCREEN_WIDTH / GameManager.CELL_SIZE + 1f)
        {
            Destroy(transform.parent.gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            other.GetComponentInParent<PlayerController>().ApplyDamage(new DamageInfo
            {
                amount = damage,
                damageSource = gameObject
            });

            Explode();
        }
    }

    /// <summary>
    /// Removes the whole barrel object with a sound and an explosion effect in its place.
    /// </summary>
    public void Explode()
    {
        SoundFxManager.Instance.PlayBarrelExplode();
        GameManager.Instance.ExplosionPool.Pull().GameObject.transform.position = transform.position;

        Destroy(transform.parent.gameObject);
    }
}
