/*
 * Base behaviour for enemies: it takes hits, runs timed ice and fire effects, dies and hands out
 * rewards. ApplyDamage lowers health and then either starts an element effect through
 * ApplyEffectCoroutine or calls Die. A burn only sets a rate and a flag, and the subclass must
 * call ApplyFireDamage each frame while isFireDamageOverTimeEnabled is set. Die disables physics,
 * sets the animator's IsDead and shrinks the sprite, then grants exp, a possible health pot and
 * coins. The subclass then calls OnDeathAnimationFinish, which spawns the soul effect aimed at
 * lastDamageSource and destroys the enemy.
 */
using System.Collections;
using UnityEngine;

public abstract class EnemyControllerBase : CustomMonoBehaviour
{
    [Space]

    public BoxCollider2D damageCollider;
    [Space]
    public GameObject soulTransferEffectPrefab;
    
    [Space]
    public ParticleSystem fireEffect;
    [Space]
    public ParticleSystem iceEffect;

    [Space]
    public ParticleSystem deathEffect;

    [Space]
    public LayerMask obstacleMask;

    [Space]
    public Direction direction = Direction.Right;
    /// <summary>
    /// Stats used throughout: Health is lowered by hits and burns, Damage is used against light
    /// stones and by the damage collider, and Soul and Coin decide the rewards on death.
    /// </summary>
    public EnemyProperties enemyProperties = new EnemyProperties();

    [System.NonSerialized]
    [HideInInspector]
    [Range(1f, 3f)]
    public float currentWalkSpeed = 1f;

    [Range(1f, 3f)]
    public float flySpeed = 1f;

    [Range(0f, 1f)]
    public float spawnHealthPotPossibility = .1f;

    public Transform targetTransform;
    public EnemyAnimator enemyAnimator;

    [System.NonSerialized]
    [HideInInspector]
    public bool wallEnemy = false;
    [System.NonSerialized]
    [HideInInspector]
    public PlayerController targetPlayerController;
    /// <summary>
    /// When true, OnDeathAnimationFinish spawns no soul; Die sets it for a muted death.
    /// </summary>
    public bool stopSpawn;
    [System.NonSerialized]
    [HideInInspector]
    public bool spawnHealthPot;

    /// <summary>
    /// Raised with the new soul effect right after it is set up, so listeners can adjust it.
    /// </summary>
    public event System.Action<TransferDeadParticleEffectController> SoulSpawned;

    public Collider2D PlatformCollider { get; protected set; }

    /// <summary>
    /// Speed actually in use, set through the subclass's SetWalkSpeed. It differs from
    /// currentWalkSpeed while the enemy is frozen or stopped.
    /// </summary>
    protected float walkSpeed = 1f;
    /// <summary>
    /// Frame interval for environment checks in the subclass: with 10, the checks run only on
    /// frames whose count is a multiple of 10.
    /// </summary>
    protected int environmentCheckInternal = 10;

    protected abstract void SetMoveSpeed(float speed);

    protected abstract void SetWalkSpeed(float speed);

    protected Coroutine freezeCoroutine;
    protected Coroutine stunCoroutine;
    protected Coroutine burnCoroutine;
    protected Coroutine getDamageCoroutine;
    protected TransferDeadParticleEffectController soulEffectController;
    protected ParticleSystem deathEffectParticleSystem;
    protected SpriteRenderer[] spriteRenderers;

    /// <summary>
    /// Transform of the last hitter that came with a damage source; the soul effect first flies
    /// toward it.
    /// </summary>
    protected Transform lastDamageSource;

    protected EnemyPlatformController enemyPlatformController;

    /// <summary>
    /// Burn state: the rate ApplyFireDamage subtracts per second, and the flag telling the subclass
    /// to call it each frame.
    /// </summary>
    protected float damagePerSecond = 0f;
    protected float remainingFireDamageDuration = 0f;
    protected bool isFireDamageOverTimeEnabled;

    protected float enemySoul;
    private GameObject particleEffectContainer;

    /// <summary>
    /// Tints every sprite renderer with effectColor for about duration seconds of frame time, then
    /// resets them to white. beforeEffect runs at once, and afterEffect runs only if the coroutine
    /// reaches its end. A coroutine stopped early therefore skips afterEffect, and the state
    /// beforeEffect set stays until a later effect restores it.
    /// </summary>
    protected IEnumerator ApplyEffectCoroutine(float duration, Color effectColor, System.Action beforeEffect = null, System.Action afterEffect = null) {
        if (beforeEffect != null) beforeEffect();

        if (spriteRenderers != null) {
            foreach (var spriteRenderer in spriteRenderers) {
                if (spriteRenderer) spriteRenderer.color = effectColor;
            }
        }

        float time = 0f;
        // The do-while waits at least one frame, even when duration is zero.
        do {
            time += Time.deltaTime;

            yield return null;
        } while (time < duration);

        foreach (var spriteRenderer in spriteRenderers) {
            if (spriteRenderer) spriteRenderer.color = Color.white;
        }

        if (afterEffect != null) afterEffect();
    }

    /// <summary>
    /// Called by the subclass once the enemy is dead and its death particles have stopped. Unless
    /// stopSpawn is set, it spawns the soul effect above the enemy, hands it the Soul value and
    /// parents it under the shared container so it outlives the enemy. The enemy itself is
    /// destroyed in either case.
    /// </summary>
    public void OnDeathAnimationFinish() {
        if (!stopSpawn) {
            //Spawn soul effect
            var soulObject = Instantiate(soulTransferEffectPrefab,
                                   transform.position + .75f * Vector3.up,
                                   Quaternion.identity);

            // The controller sits on the first child of the spawned prefab.
            soulEffectController = soulObject.transform.GetChild(0).GetComponent<TransferDeadParticleEffectController>();
            soulEffectController.soul = enemyProperties.Soul;
            AddToEffectContainer(soulObject);

            var soulEffectMain = soulEffectController.ParticleSystem.main;
            soulEffectMain.loop = false;

            soulEffectController.destinationPoint = lastDamageSource;
            soulEffectController.destinationPointOffset = new Vector2(0f, .75f);

            // Simulating 1.5 seconds up front makes the burst appear already spread out. Looping
            // is off so the burst ends, and the short duration stops emission half a second after
            // the transfer starts.
            soulEffectController.ParticleSystem.Simulate(1.5f);
            soulEffectController.duration = .5f;
            soulEffectController.ParticleSystem.Play();

            SoulSpawned?.Invoke(soulEffectController);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Dead enemies ignore hits, so this path reaches Die at most once. A hit without a damage
    /// source keeps the earlier lastDamageSource. If health drops to zero or below, the enemy dies;
    /// otherwise the element picks the reaction. An element outside the three cases only lowers
    /// health.
    /// </summary>
    public override void ApplyDamage(DamageInfo damageInfo) {
        if (enemyAnimator.IsDead) return;

        if( damageInfo.damageSource ) {
            lastDamageSource = damageInfo.damageSource.transform;
        }

        enemyProperties.Health -= damageInfo.amount;
        if (enemyProperties.Health > 0f) {
            // A new hit of an element stops that element's running effect, so the new one lasts
            // its full time.
            if (damageInfo.element == Element.Ice && freezeCoroutine != null) StopCoroutine(freezeCoroutine);
            if (damageInfo.element == Element.Fire && burnCoroutine != null) StopCoroutine(burnCoroutine);

            switch (damageInfo.element) {
                case Element.Ice: { //Freeze
                        freezeCoroutine = StartCoroutine(
                                ApplyEffectCoroutine(
                                       1f,         //Ice Duration
                                       Color.cyan, //Ice effect color
                                       beforeEffect: () =>  {
                                            enemyAnimator.OngetDamageIce();

                                            iceEffect.Emit(20);
                                            iceEffect.Play();

                                            // Slowdown is relative to the base speed: with
                                            // currentWalkSpeed 1, walk speed becomes 0.7 and move
                                            // speed 0.35, and afterEffect restores 1 and 0.5.
                                            var newWalkSpeed = currentWalkSpeed * .7f;

                                            SetWalkSpeed(newWalkSpeed);
                                            SetMoveSpeed(.5f * newWalkSpeed);
                                        },
                                         afterEffect: () => {
                                             SetWalkSpeed(currentWalkSpeed);
                                             SetMoveSpeed(.5f * currentWalkSpeed);

                                             iceEffect.Stop();
                                         }
                                   )
                        );
                    }
                    break;
                case Element.Fire: { // Burn
                        burnCoroutine = StartCoroutine(
                           ApplyEffectCoroutine(
                                  2f, // Fire effect Duration
                                  Color.red, // Fire effect color
                                  beforeEffect: () => {
                                      // For a hit of 30, the burn drains 10 health per second over
                                      // the 2 second effect, about 20 more in all. A new fire hit
                                      // stops the old coroutine before its afterEffect runs, so
                                      // the flag stays on and only the rate is replaced.
                                      damagePerSecond = damageInfo.amount / 3f; // Fire Deal 1/3 of given damage per second
                                      isFireDamageOverTimeEnabled = true;

                                      enemyAnimator.OngetDamageFire();

                                      fireEffect.Emit(20);
                                      fireEffect.Play();
                                  },
                                   afterEffect: () => {
                                       isFireDamageOverTimeEnabled = false;

                                       fireEffect.Stop();
                                   }
                             )
                   );
                    }
                    break;
                case Element.None: {
                        enemyAnimator.OnGetDamage();
                    }
                    break;
            }
        }
        else {
            Die(false);
        }
    }

    /// <summary>
    /// If the trigger is a light stone that is not fully healed, the enemy stops colliding and
    /// walking and corrupts the stone by its Damage. Over 0.3 seconds it then shrinks its first
    /// child to nothing while moving it onto the stone, and destroys itself. Returns true in that
    /// case so callers know the enemy is consumed, and false for other colliders or a healed stone.
    /// </summary>
    protected bool HandleLightStone(Collider2D other) {
        if (other.CompareTag("LightStone")) {
            var controller = other.GetComponentInParent<LightStoneController>();

            if (!controller.IsFullyHealed) {
                GetComponent<Rigidbody2D>().simulated = false;
                GetComponent<Collider2D>().enabled = false;

                controller.Corrupt(this.enemyProperties.Damage);

                SetWalkSpeed(0f);

                //Damage SpriteController
                var damageObjectTransform = transform.GetChild(0).transform;
                Vector2 vectorStartScale = damageObjectTransform.localScale;
                Vector2 vectorEndScale = Vector2.zero;

                Vector2 vectorStartPosition = damageObjectTransform.position;
                Vector2 vectorEndPosition = controller.transform.position;

                StartCoroutine(LerpCoroutine(
                                      new System.Action<float>((t) => {
                                            damageObjectTransform.localScale = Vector3.Lerp(vectorStartScale, vectorEndScale, t);
                                            damageObjectTransform.transform.position = Vector3.Lerp(vectorStartPosition, vectorEndPosition, t);
                                        }),
                                      () => {
                                          Destroy(this.gameObject);
                                      },
                                      durationInSeconds: .3f
                              )
                      );

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Per-frame burn step: subtracts the rate times the frame time, so at 10 per second and 60
    /// frames per second each call removes about 0.17. At zero it clamps health, clears the flag so
    /// no further ticks run, and dies with sound.
    /// </summary>
    protected void ApplyFireDamage() {
        enemyProperties.Health -= (damagePerSecond * Time.deltaTime);

        if (enemyProperties.Health <= 0f) {
            enemyProperties.Health = 0f;
            isFireDamageOverTimeEnabled = false;

            Die(false);
        }
    }

    /// <summary>
    /// Looks up the container by tag on every call and creates one if none exists. All spawned
    /// effects therefore share one parent that is not destroyed with the enemy.
    /// </summary>
    protected void AddToEffectContainer(GameObject effect) {
        particleEffectContainer = GameObject.FindGameObjectWithTag("ParticleEffectContainer");

        if (!particleEffectContainer) {
            particleEffectContainer = new GameObject();
            particleEffectContainer.name = "ParticleEffectContainer";
            particleEffectContainer.tag = "ParticleEffectContainer";
        }

        effect.transform.SetParent(particleEffectContainer.transform);
    }

    /// <summary>
    /// Destroys only the container this enemy last found or created in AddToEffectContainer; if
    /// none has been stored yet, nothing happens.
    /// </summary>
    public void DestroyParticleEffectContainer() {
        if (particleEffectContainer) Destroy(particleEffectContainer);
    }

    /// <summary>
    /// Rolls once per call: with a chance of 0.1, about one roll in ten succeeds, and with 0 none
    /// do. The flag is only ever set here, never cleared.
    /// </summary>
    public void SetIfHealthPotCanBeSpawned() {
        var r = Random.Range(0f, 1f);

        if (r < spawnHealthPotPossibility) {
            spawnHealthPot = true;
        }
    }

    /// <summary>
    /// Disables damage and physics, marks the animator dead, plays the death particles and shrinks
    /// the first child to zero over 0.3 seconds. A muted death plays no sound, sets stopSpawn and
    /// skips rewards. An unmuted death, if a player exists when the shrink ends, records the kill,
    /// adds Soul as exp, may drop a health pot and spawns coins.
    /// </summary>
    public virtual void Die(bool isMuted = false) {
        if (!isMuted) {
            SoundFxManager.Instance.PlayEnemyDied(1f);
        }
        else {
            stopSpawn = true;
        }

        damageCollider.enabled = false;
        transform.GetComponent<Collider2D>().enabled = false;
        transform.GetComponent<Rigidbody2D>().simulated = false;

        enemyAnimator.IsDead = true;

        if (enemyPlatformController) enemyPlatformController.enabled = false;

        if (!deathEffect.isPlaying) {
            deathEffect.Play();
        }

        //Damage SpriteController
        var damageObjectTransform = transform.GetChild(0).transform;
        Vector2 vectorStart = damageObjectTransform.localScale;
        Vector2 vectorEnd = Vector2.zero;

        StartCoroutine(LerpCoroutine(
                              new System.Action<float>((t) => {
                                  damageObjectTransform.localScale = Vector2.Lerp(vectorStart, vectorEnd, t);
                              }),
                              () => {
                                  if (GameManager.Instance.PlayerInfo.PlayerController && !isMuted) {
                                      var playerController = GameManager.Instance.PlayerInfo.PlayerController;
                                      
                                      GamePlayObserver.Instance.WriteDeadEnemyInfo(
                                          playableCharacter: playerController.playableCharacter, 
                                          isSpecialPowerActive: playerController.AnimatorBase.IsSpecialPowerActive,
                                          enemyProperties: this.enemyProperties);

                                      var playerExpInfo = playerController.PlayerExpInfo;
                                      playerExpInfo.AddExp(enemyProperties.Soul);

                                      SetIfHealthPotCanBeSpawned();

                                      if (spawnHealthPot) {
                                          Instantiate(GameManager.Instance.healthPotPrefab,
                                                       transform.position,
                                                       Quaternion.identity); ;
                                      }

                                      SpawnCoins();
                                  }
                              },
                              durationInSeconds: .3f
                      )
              );
    }

    /// <summary>
    /// Splits Coin greedily into large, medium and small pooled coins: each tier takes as many
    /// whole coins as fit and passes the remainder on. For Coin equal to two large values plus one
    /// medium value, it pulls two large coins, one medium coin and no small ones. A remainder below
    /// the small value drops no coin. The tiers are placed 2, 1.5 and 1 units above the enemy.
    /// </summary>
    protected void SpawnCoins() {
        var coin = enemyProperties.Coin;
        var largeCoinValue = 0;
        var mediumCoinValue = 0;
        var smallCoinValue = 0;

        if (coin >= CoinController.COIN_LARGE_VALUE) {
            largeCoinValue = coin / CoinController.COIN_LARGE_VALUE;
        }

        if (largeCoinValue > 0) {
            coin %= CoinController.COIN_LARGE_VALUE;
        }

        if (coin > 0) {
            mediumCoinValue = coin / CoinController.COIN_MEDIUM_VALUE;
        }

        if (mediumCoinValue > 0) {
            coin %= CoinController.COIN_MEDIUM_VALUE;
        }

        if (coin > 0) {
            smallCoinValue = coin / CoinController.COIN_SMALL_VALUE;
        }

        if (largeCoinValue > 0) {
            for (var i = 0; i < largeCoinValue; i++) {
                var coinObject = GameManager.Instance.CoinPoolLarge.Pull().GameObject;
                coinObject.transform.position = transform.position + (Vector3.up * 2f);
            }
        }

        if (mediumCoinValue > 0) {
            for (var i = 0; i < mediumCoinValue; i++) {
                var coinObject = GameManager.Instance.CoinPoolMedium.Pull().GameObject;
                coinObject.transform.position = transform.position + (Vector3.up * 1.5f);
            }
        }

        if (smallCoinValue > 0) {
            for (var i = 0; i < smallCoinValue; i++) {
                var coinObject = GameManager.Instance.CoinPoolSmall.Pull().GameObject;
                coinObject.transform.position = transform.position + Vector3.up;
            }
        }
    }
}

public class EnemyProperties {
    public string Name { get; set; }

    public float Health { get; set; }

    public float Soul { get; set; }

    public float Damage { get; set; }

    public int Coin { get; set; }

    public Sprite Sprite { get; set; }
}

/// <summary>
/// Wraps the enemy's Animator: each property or method reads or writes one parameter through its
/// precomputed hash.
/// </summary>
public class EnemyAnimator {
    /// <summary>
    /// The first four hashes come from nameof, so renaming one of these properties also changes the
    /// Animator parameter it targets.
    /// </summary>
    private static int StateIsWalking = Animator.StringToHash(nameof(IsWalking));
    private static int StateWalkSpeed = Animator.StringToHash(nameof(WalkSpeed));
    private static int StateMoveSpeed = Animator.StringToHash(nameof(MoveSpeed));
    private static int StateIsDead = Animator.StringToHash(nameof(IsDead));
    private static int StateIsAttack = Animator.StringToHash("Attack");
    private static int StateGetDamage = Animator.StringToHash("GetDamage");
    private static int StateGetDamageIce = Animator.StringToHash("GetDamageIce");
    private static int StateGetDamageFire = Animator.StringToHash("GetDamageFire");

    public EnemyAnimator(Animator animator) {
        this.animator = animator;
    }

    public bool IsWalking {
        get { return animator.GetBool(StateIsWalking); }
        set { animator.SetBool(StateIsWalking, value); }
    }

    public float WalkSpeed {
        get { return animator.GetFloat(StateWalkSpeed); }
        set { animator.SetFloat(StateWalkSpeed, value); }
    }

    public float MoveSpeed {
        get { return animator.GetFloat(StateMoveSpeed); }
        set { animator.SetFloat(StateMoveSpeed, value); }
    }

    public bool IsDead {
        get { return animator.GetBool(StateIsDead); }
        set { animator.SetBool(StateIsDead, value); }
    }

    public void IsAttack() => animator.SetTrigger(StateIsAttack);

    public void OnGetDamage() => animator.SetTrigger(StateGetDamage);

    public void OngetDamageIce() => animator.SetTrigger(StateGetDamageIce);

    public void OngetDamageFire() => animator.SetTrigger(StateGetDamageFire);

    private Animator animator;
}
