/*
 * Pooled shuriken that flies and spins in the thrown direction and, on hitting an enemy, deals
 * Magic-based damage, then stops and hides while its shadow particles fade. Update calls
 * GameObjectInfo.Destroy once the particles are no longer alive. A hit and the lifetime callback
 * set up in OnEnable therefore both end there.
 */
using UnityEngine;

public class NinjaShurikenController : PlayerProjectileController {
    private ParticleSystem shadowParticles;
    private SpriteRenderer spriteRenderer;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
        damageCollider = GetComponent<CircleCollider2D>();
        shadowParticles = GetComponent<ParticleSystem>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update() {
        if (!shadowParticles.IsAlive() && GameObjectInfo != null) {
            GameObjectInfo.Destroy();
        }
    }

    public override void Throw(Direction direction) {
        int directionAsInt = (int)direction;
        transform.localScale = new Vector3(directionAsInt, transform.localScale.y, transform.localScale.z);
        // Moves along world right, not its own facing, at a fixed speed of 25.
        body.velocity = directionAsInt * 25 * Vector2.right;
        // Spins at 1000 degrees per second against the travel direction; direction 1 gives -1000,
        // which is clockwise.
        body.angularVelocity = -1 * directionAsInt * 1000;
        damageCollider.enabled = true;
        shadowParticles.Play();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Enemy")) {
            CustomMonoBehaviour customMonoBehaviour = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            PlayerController playerController = Owner.GetComponent<PlayerController>();
            customMonoBehaviour.ApplyDamage(new DamageInfo {
                amount = playerController.CharacterAttributes.Magic * 50,
                damageSource = Owner
            });
            OnHit();
        }
    }

    protected override void OnHit() {
        body.velocity = Vector2.zero;
        damageCollider.enabled = false;
        spriteRenderer.enabled = false;
        shadowParticles.Stop();
    }

    private void OnEnable() {
        // OnHit hides the sprite, so re-enabling the object from the pool shows it again.
        spriteRenderer.enabled = true;
        StartCoroutine(Destroy(() => {
            shadowParticles.Stop();
        }));
    }
}
