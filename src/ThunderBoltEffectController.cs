/*
 * Lightning bolt that strikes the ground beneath the player for 0.4 seconds, shown as a random
 * sprite with two glows and smoke. The first instance becomes the shared Instance.
 * ThunderBoltEffectCoroutine places the bolt, shows it and enables its collider, and
 * OnTriggerEnter2D damages a player who enters the collider while it is on.
 */
using System.Collections;
using UnityEngine;

public class ThunderBoltEffectController : CustomMonoBehaviour {
    [Space]
    public Sprite[] thunderBoltSprites;
    [Space]
    public LayerMask groundLayer;

    [Header("References:")]
    public SpriteRenderer glowInner;
    public SpriteRenderer glowOuter;

    public static ThunderBoltEffectController Instance {
        get { return instance; }
    }

    private static ThunderBoltEffectController instance;
    private SpriteRenderer spriteRenderer;
    private ParticleSystem smokeEffect;

    private CircleCollider2D circleCollider;

    /// <summary>
    /// Only the first instance caches its components. Any later instance still hides the first
    /// instance's bolt, not its own.
    /// </summary>
    private void Awake() {
        if (!instance) {
            instance = this;

            spriteRenderer = GetComponent<SpriteRenderer>();
            smokeEffect = GetComponent<ParticleSystem>();

            circleCollider = GetComponent<CircleCollider2D>();
        }
        instance.SetThunderVisible(false);
    }

    public void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player")) {
            var hittedObject = other.GetComponentInParent<CustomMonoBehaviour>();

            if (hittedObject) {
                var hittedPlayerController = other.GetComponentInParent<PlayerController>();
                // Each entry deals a quarter of the player's maximum health, for example 25 of
                // 100.
                var damageAmount = hittedPlayerController.CharacterProperties.HealthMax * 0.25f;
                hittedObject.ApplyDamage(new DamageInfo {
		                            amount = damageAmount, // Thunderbolt deals direct damage on touch
	                            });
            }
        }
    }

    private void SetRamdomThunderBoltSprite() {
        // The int overload of Random.Range excludes its upper bound, so any array element can be
        // picked.
        spriteRenderer.sprite = thunderBoltSprites[Random.Range(0, thunderBoltSprites.Length)];
    }

    /// <summary>
    /// Casts straight down with no length limit against groundLayer. The result keeps the player's
    /// x, takes the hit's y and sets z to zero.
    /// </summary>
    private Vector3 CalculateGroundedPosition(Vector3 playerPosition) {
        var res = Physics2D.Raycast(playerPosition, Vector2.down, float.MaxValue, groundLayer);

        //Returns the player position, if there is no ground
        if (!res) return playerPosition;

        return new Vector3(playerPosition.x, res.point.y, 0f);
    }

    private void SetThunderVisible(bool state) {     
        spriteRenderer.enabled = state;
        glowInner.enabled = state;
        glowOuter.enabled = state;
        circleCollider.enabled = state;
    }

    public IEnumerator ThunderBoltEffectCoroutine() {
        transform.position = CalculateGroundedPosition( GameManager.Instance.PlayerInfo != null
                                                          ? GameManager.Instance.PlayerInfo.PlayerController.transform.position
                                                          : Vector3.zero );

        //Returns when player position is Vector3.zero, because if the spell is casted from the skill tree, the player is null
        if (transform.position == Vector3.zero) yield break;

        SetRamdomThunderBoltSprite();

        SetThunderVisible(true);
        smokeEffect.Play();

        // The bolt stays visible and harmful for 0.4 seconds, and the smoke is not stopped here.
        yield return new WaitForSeconds(.4f);


        SetThunderVisible(false);

    }

}
