/*
 * Ground enemy that walks through EnemyPlatformController and drives the base class each frame. It
 * syncs speeds with the animator and turns at obstacles every environmentCheckInternal frames. It
 * also ticks burn damage and finishes the death once the death particles stop.
 */
using UnityEngine;

public class GroundedEnemyController : EnemyControllerBase {
    private CircleCollider2D circleCollider;

    private void Awake() {
        enemyAnimator = new EnemyAnimator(GetComponent<Animator>());

        circleCollider = GetComponent<CircleCollider2D>();
        PlatformCollider = circleCollider;

        enemyPlatformController = GetComponent<EnemyPlatformController>();
    }

    private void Start() {
        spriteRenderers = transform.GetAllComponents<SpriteRenderer>().ToArray();

        enemyProperties.Name = transform.name;

        SetMoveSpeed(.5f * currentWalkSpeed); 
        SetWalkSpeed(currentWalkSpeed);
    }

    private void Update() {
        // The platform reads the animator's walk speed before this frame's value is written, so
        // speed changes reach movement one frame late.
        enemyPlatformController.MoveSpeed = enemyAnimator.WalkSpeed;
        enemyAnimator.WalkSpeed = walkSpeed;

        if (Time.frameCount % environmentCheckInternal == 0) {
            // The probe radius is the collider radius less 0.2.
            if (enemyPlatformController.FrontCheck(obstacleMask, circleCollider.radius + -.2f)) {
                enemyPlatformController.HorizontalInput = -enemyPlatformController.HorizontalInput;
            }

            // Once the enemy has landed, each check flips its direction at random with even odds.
            if (enemyPlatformController.firstTimeGround) {
                enemyPlatformController.HorizontalInput *= Random.Range(0, 2) == 0 ? -1 : 1;
                enemyPlatformController.secondFalls = false;
            }
        }

        if (isFireDamageOverTimeEnabled) {
            ApplyFireDamage();
        }

        // After death this check runs every frame until the particles stop; OnDeathAnimationFinish
        // then destroys the enemy.
        if (enemyAnimator.IsDead && !deathEffect.isPlaying) {
            OnDeathAnimationFinish();
        }
    }

    private void OnTriggerEnter2D(Collider2D other) {
        HandleLightStone(other);
    }

    protected override void SetMoveSpeed(float speed) {
        enemyAnimator.MoveSpeed = speed;
    }

    /// <summary>
    /// A speed of zero also clears IsWalking, and any other value sets it.
    /// </summary>
    protected override void SetWalkSpeed(float speed) {
        walkSpeed = speed;

        if (walkSpeed == 0f) {
            enemyAnimator.IsWalking = false;
            walkSpeed = 0f;
        }
        else {
            enemyAnimator.IsWalking = true;
            walkSpeed = speed;
        }
    }
}
