/*
 * Pooled sword wave fired by the knight's special attack. It flies in the thrown direction and
 * damages every enemy trigger it enters, because it never stops on a hit. Each time the wave is
 * enabled it starts a lifetime coroutine. After LIFETIME, that coroutine hides the wave, stops its
 * effect and disables damage, then calls GameObjectInfo.Destroy once the particles have died out.
 */
using System.Collections;
using UnityEngine;

public class SwordWaveProjectileController : PlayerProjectileController {
    [Header("References:")] public ParticleSystem effect;

    private SpriteRenderer spriteRenderer;

    private void Awake() {
        body = GetComponent<Rigidbody2D>();
        damageCollider = GetComponent<BoxCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public override void Throw(Direction direction) {
        int directionAsInt = (int)direction;
        transform.localScale = new Vector3(directionAsInt, transform.localScale.y, transform.localScale.z);
        body.velocity = directionAsInt * 25 * Vector2.right;
        damageCollider.enabled = true;
        effect.Play();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Enemy")) {
            CustomMonoBehaviour customMonoBehaviour = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            PlayerController playerController = Owner.GetComponent<PlayerController>();
            // OnHit is not called, so the wave keeps moving and can hit several enemies. Damage is
            // the owner's Magic times 50.
            customMonoBehaviour.ApplyDamage(new DamageInfo {
                amount = playerController.CharacterAttributes.Magic * 50,
                damageSource = Owner
            });
        }
    }

    private void OnEnable() {
        spriteRenderer.enabled = true;
        effect.Play();
        StartCoroutine(Destroy());
    }

    private IEnumerator Destroy() {
        yield return WaitForSecondsCoroutine(LIFETIME);
        spriteRenderer.enabled = false;
        effect.Stop();
        damageCollider.enabled = false;
        // Waiting on the particles lets the effect fade before GameObjectInfo.Destroy is called.
        yield return new WaitWhile(() => effect.IsAlive());
        GameObjectInfo?.Destroy();
    }
}
