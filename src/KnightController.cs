/*
 * Drives the knight player as a single instance kept across scene loads, with melee attacks and a
 * special power that turns the attack animation into a pooled sword-wave projectile. Awake keeps
 * the first instance and destroys the parent of any later one, and Start then builds the input
 * lock. Attack and ThrowSpecial play the same attack animation and differ only in
 * isSpecialPowerThrow. The OnSwordAttack animation event reads that flag to choose between a plain
 * swing sound and launching a wave. ActivateSpecialPower starts a timer whose callback disables
 * the power and then starts the cooldown.
 */
using UnityEngine;

public class KnightController : PlayerController {
    public KnightAnimator KnightAnimator { get; private set; }

    [Space] public KnightInputController inputController;

    public KnightPlatformController platformController;

    [Header("References:")] public GameObject swordWaveProjectilePrefab;
    public Vector2 swordWaveProjectileOffset;
    public ParticleSystem specialPowerEffect;

    private static KnightController instance;

    private ObjectPooler swordWavePooler;

    /// <summary>
    /// Written when the attack animation is started and read later by the OnSwordAttack event, so
    /// it must be set before the animation reaches that event.
    /// </summary>
    private bool isSpecialPowerThrow;

    protected override void Awake() {
        if (!instance) {
            instance = this;
            // The whole parent object is kept or destroyed, not just this component's object.
            DontDestroyOnLoad(transform.parent.gameObject);

            base.Awake();
            // The wrapper is created after base.Awake and also stored as AnimatorBase, which
            // GenericDamageScript reads to check whether the power is active.
            KnightAnimator = new KnightAnimator(animator);
            AnimatorBase = KnightAnimator;
            CharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
            InitializeSwordWavePool();
        }
        else {
            Destroy(transform.parent.gameObject);
        }
    }

    private void Start() {
        Initialize();

        // Disabling input clears movement input, the jump flag and velocity and forces the idle
        // animation, so the knight stops where it is.
        IsInputEnabled = new LockableBool(true, null, (value, callReason) => {
            inputController.enabled = value;
            if (!value) {
                platformController.HorizontalInput = 0;
                platformController.Jump = false;
                body.velocity = Vector2.zero;
                HealLightStone = false;
                KnightAnimator.Idle();
            }
        });
    }

    private void InitializeSwordWavePool() {
        swordWavePooler = new ObjectPooler(swordWaveProjectilePrefab, 25);
    }

    public override void Attack() {
        isSpecialPowerThrow = false;
        KnightAnimator.Attack();
    }

    public override void Throw() {
        if (isPeaceEffectActive) {
            return;
        }

        if (!KnightAnimator.IsSpecialPowerActive) {
            // Regular throws need canThrow and spend one unit of the current throwable. While the
            // power is active, a throw becomes a sword wave that leaves that stock untouched.
            if (currentThrowableWeapon.Quantity > 0 && canThrow) {
                isSpecialPowerThrow = false;
                ThrowRegular(platformController.direction);
                currentThrowableWeapon.Quantity--;
            }
        }
        else {
            ThrowSpecial();
        }
    }

    protected override void ThrowSpecial() {
        isSpecialPowerThrow = true;
        KnightAnimator.Attack();
    }

    public override void ActivateSpecialPower() {
        base.ActivateSpecialPower();

        SpendSoul(specialPowerProperties.cost);
        KnightAnimator.IsSpecialPowerActive = true;
        isSpecialPowerCooledDown = false;
        specialPowerEffect.Play();
        // Activating again while the power is running stops the old timer, so only one timer is
        // ever running.
        if (specialPowerCoroutine != null) {
            StopCoroutine(specialPowerCoroutine);
        }

        specialPowerCoroutine = StartCoroutine(DisableSpecialPowerCoroutine(() => {
            DisableSpecialPower();
            StartCoroutine(SpecialPowerCoolDownCoroutine());
        }));
    }

    private void DoSwordWaveAttack() {
        SoundFxManager.Instance.PlayPlayerThrow();
        Vector3 projectileOffset = new Vector3(
            swordWaveProjectileOffset.x * (int)platformController.direction, swordWaveProjectileOffset.y);
        GameObject swordWaveGameObject = swordWavePooler.Pull().GameObject;
        swordWaveGameObject.transform.position = transform.position + projectileOffset;
        SwordWaveProjectileController swordWaveController =
            swordWaveGameObject.GetComponent<SwordWaveProjectileController>();
        swordWaveController.Owner = gameObject;
        swordWaveController.Throw(platformController.direction);
    }

    public override void DisableSpecialPower() {
        base.DisableSpecialPower();

        specialPowerEffect.Stop();
    }

    private void OnDestroy() {
        // A duplicate destroyed in Awake never creates a pool, so the pooler can be null here.
        swordWavePooler?.Destroy();
    }

    // Sword Attack Animation Event
    private void OnSwordAttack() {
        // Both flags must hold, so a normal Attack during the power, which clears
        // isSpecialPowerThrow, still only swings.
        if (KnightAnimator.IsSpecialPowerActive && isSpecialPowerThrow) {
            DoSwordWaveAttack();
        }
        else {
            SoundFxManager.Instance.PlayPlayerAttack();
        }
    }

    // Death Animation Events:
    private void OnDeathAnimStarted() {
        deathEffect.Play();
    }

    private void OnDeathAnimFinished() {
        deathEffect.Stop();
    }
}
