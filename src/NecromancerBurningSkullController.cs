/*
 * Pooled skull projectile that flies in the thrown direction and, on hitting an enemy, deals
 * Magic-based damage, then stops and hides while its fire particles die out. Update calls
 * GameObjectInfo.Destroy once the particles are no longer alive. A hit and the lifetime callback
 * set up in OnEnable therefore both end there, because each stops the particles.
 */
using UnityEngine;

public class NecromancerBurningSkullController : PlayerProjectileController {
    private ParticleSystem fireParticles;
    private SpriteRenderer spriteRenderer;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
        damageCollider = GetComponent<BoxCollider2D>();
        fireParticles = GetComponent<ParticleSystem>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update() {
        if (!fireParticles.IsAlive() && GameObjectInfo != null) {
            GameObjectInfo.Destroy();
        }
    }

    public override void Throw(Direction direction) {
        int directionAsInt = (int)direction;
        transform.localScale = new Vector3(directionAsInt, transform.localScale.y, transform.localScale.z);
        // Speed is fixed at 25 along the skull's own transform.right, so its rotation affects the
        // path.
        body.velocity = directionAsInt * 25 * transform.right;
        damageCollider.enabled = true;
        fireParticles.Play();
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
        fireParticles.Stop();
    }

    private void OnEnable() {
        spriteRenderer.enabled = true;
        // The inherited Destroy routine's callback stops the particles, and Update then finishes
        // the cleanup.
        StartCoroutine(Destroy(() => {
            fireParticles.Stop();
        }));
    }
}
