/*
 * Drives the ranger player as a single instance kept across scene loads, with shuriken throws and
 * a ninja special power whose dash attack sets the body's velocity directly and grants brief
 * damage immunity. The OnNinjaDashAttack animation event starts the dash.
 * DisableDashAttackCoroutine ends it after 0.2 s, then blocks attacks for 0.5 s and zeroes
 * incoming damage for 1 s. The power timer and the dash share isDashAttackActive and
 * forceDeactivateSpecialPower. ApplyDamage scales incoming damage by damageFactor only while the
 * power is active.
 */
using System.Collections;
using UnityEngine;

public class RangerController : PlayerController {
    public RangerAnimator RangerAnimator { get; private set; }

    [Space] public RangerInputController inputController;

    public RangerPlatformController platformController;

    [Space] public GenericDamageScript swordDamageCollider;

    [Space] public ParticleSystem ninjaShadowEffect;

    public GameObject shurikenPrefab;
    public Vector2 shurikenOffset;

    private static RangerController instance;

    private ObjectPooler shurikenPooler;

    /// <summary>
    /// Kept so that a new dash can stop the previous immunity timer before it starts its own.
    /// </summary>
    private Coroutine reduceDamageForAWhileAfterDashAttackCoroutine;

    /// <summary>
    /// True from dash start until 0.5 s after the dash ends. It blocks attacks and defers shutdown
    /// of the power.
    /// </summary>
    private bool isDashAttackActive;

    /// <summary>
    /// Set when the power timer expires during a dash, and consumed by DisableDashAttackCoroutine,
    /// which then ends the power.
    /// </summary>
    private bool forceDeactivateSpecialPower;

    /// <summary>
    /// Multiplier on incoming damage while the power is active: 1 normally, 0 for 1 s after a dash.
    /// </summary>
    private float damageFactor = 1;

    protected override void Awake() {
        if (!instance) {
            instance = this;
            DontDestroyOnLoad(transform.parent.gameObject);

            base.Awake();
            RangerAnimator = new RangerAnimator(animator);
            AnimatorBase = RangerAnimator;
            CharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
            InitializeShurikenlPool();
        }
        else {
            Destroy(transform.parent.gameObject);
        }
    }

    private void Start() {
        Initialize();

        IsInputEnabled = new LockableBool(true, null, (value, callReason) => {
            inputController.enabled = value;
            if (!value) {
                platformController.HorizontalInput = 0;
                platformController.Jump = false;
                body.velocity = Vector2.zero;
                HealLightStone = false;
                // Idle is skipped when the lock comes from the dash (SpecialPower) or a level-up,
                // so that animation keeps playing. The dash itself locks input this way.
                if (callReason != CallReason.SpecialPower && callReason != CallReason.LevelUp) {
                    RangerAnimator.Idle();
                }
            }
        });
    }

    private void InitializeShurikenlPool() {
        shurikenPooler = new ObjectPooler(shurikenPrefab, 25);
    }

    public override void AttackIfPossible() {
        if (isPeaceEffectActive) {
            return;
        }

        // The condition reduces to "power off, or no dash active". With the power off an attack
        // always starts; with the power on and a dash active it is blocked.
        if (!RangerAnimator.IsSpecialPowerActive || (RangerAnimator.IsSpecialPowerActive && !isDashAttackActive)) {
            Attack();
        }
    }

    public override void Throw() {
        if (isPeaceEffectActive) {
            return;
        }

        if (!RangerAnimator.IsSpecialPowerActive) {
            if (currentThrowableWeapon.Quantity > 0 && canThrow) {
                ThrowRegular(platformController.direction);
                currentThrowableWeapon.Quantity--;
            }
        }
        else {
            // ThrowSpecial is not overridden here; the shuriken launches from the OnThrowShuriken
            // animation event.
            ThrowSpecial();
        }
    }

    public override void ActivateSpecialPower() {
        base.ActivateSpecialPower();

        SpendSoul(specialPowerProperties.cost);
        RangerAnimator.IsSpecialPowerActive = true;
        isSpecialPowerCooledDown = false;
        ninjaShadowEffect.Play();
        if (specialPowerCoroutine != null) {
            StopCoroutine(specialPowerCoroutine);
        }

        // If the power ends mid-dash or in the 0.5 s after it, shutdown waits until that ends, so
        // the dash state is not torn down early.
        specialPowerCoroutine = StartCoroutine(DisableSpecialPowerCoroutine(() => {
            if (!isDashAttackActive) {
                DisableSpecialPower();
            }
            else {
                forceDeactivateSpecialPower = true;
            }

            // The cooldown starts when the timer ends, even when shutdown has been deferred to the
            // dash coroutine.
            StartCoroutine(SpecialPowerCoolDownCoroutine());
        }));
    }

    public override void DisableSpecialPower() {
        base.DisableSpecialPower();
        
        ninjaShadowEffect.Stop();
        // Resets the dash state so that the next activation starts clear. damageFactor matters
        // only while the power is active.
        isDashAttackActive = false;
        damageFactor = 1;
    }

    private void ThrowShuriken() {
        SoundFxManager.Instance.PlayPlayerThrow();
        Vector3 projectileOffset = new Vector3(
            shurikenOffset.x * (int)platformController.direction, shurikenOffset.y);
        GameObject shurikenGameObject = shurikenPooler.Pull().GameObject;
        shurikenGameObject.transform.position = transform.position + projectileOffset;
        NinjaShurikenController shurikenController =
            shurikenGameObject.GetComponent<NinjaShurikenController>();
        shurikenController.Owner = gameObject;
        shurikenController.Throw(platformController.direction);
    }
    
    public override void ApplyDamage(DamageInfo damageInfo) {
        if (RangerAnimator.IsSpecialPowerActive) {
            // A hit of 30 taken within 1 s after a dash becomes 0; at other times it is multiplied
            // by 1.
            damageInfo.amount *= damageFactor;
        }

        base.ApplyDamage(damageInfo);
    }

    private void OnDestroy() {
        shurikenPooler?.Destroy();
    }

    // Animation Events:
    private void OnSwordAttack() {
        SoundFxManager.Instance.PlayPlayerAttack();
    }

    private void OnNinjaDashAttack() {
        SoundFxManager.Instance.PlayNinjaAttack();

        isDashAttackActive = true;
        // The dash blocks damage, detaches movement and input, and turns off gravity, so the body
        // keeps a fixed speed of 40 along the facing direction.
        isDamageEnabled = false;
        platformController.enabled = false;
        IsInputEnabled.SetState(false, CallReason.SpecialPower);
        body.velocity = Vector2.zero;
        body.gravityScale = 0;

        // The input lock set in Start zeroes velocity when input is disabled, so the dash speed is
        // assigned only after SetState.
        body.velocity = 40 * (int)platformController.direction * Vector2.right;
        StartCoroutine(DisableDashAttackCoroutine());
    }

    private void OnThrowShuriken() {
        ThrowShuriken();
    }

    // Death Animation Events:
    private void OnDeathAnimStarted() {
        deathEffect.Play();
    }

    private void OnDeathAnimFinished() {
        deathEffect.Stop();
    }

    private IEnumerator DisableDashAttackCoroutine() {
        // After 0.2 s the dash ends, and damage, gravity, movement and input are restored.
        yield return WaitForSecondsCoroutine(0.2f);

        isDamageEnabled = true;
        body.velocity = Vector2.zero;
        body.gravityScale = 1;
        platformController.enabled = true;
        IsInputEnabled.SetState(true, CallReason.SpecialPower);

        // A power that expired during the dash ends here at once, which skips both the immunity
        // and the 0.5 s attack block.
        if (forceDeactivateSpecialPower) {
            forceDeactivateSpecialPower = false;
            DisableSpecialPower();
            yield break;
        }

        // A new dash restarts the 1 s immunity instead of running a second timer.
        if (reduceDamageForAWhileAfterDashAttackCoroutine != null) {
            StopCoroutine(reduceDamageForAWhileAfterDashAttackCoroutine);
        }
        reduceDamageForAWhileAfterDashAttackCoroutine = StartCoroutine(ReduceDamageForAWhileAfterDashAttackCoroutine());

        // Further attacks stay blocked for another 0.5 s after the dash; a shutdown deferred in
        // that time ends the power here.
        yield return WaitForSecondsCoroutine(0.5f);
        isDashAttackActive = false;
        if (forceDeactivateSpecialPower) {
            forceDeactivateSpecialPower = false;
            DisableSpecialPower();
        }
    }

    private IEnumerator ReduceDamageForAWhileAfterDashAttackCoroutine() {
        // Immunity lasts 1 s from the end of the dash, so it runs 0.5 s past the attack block.
        damageFactor = 0;
        yield return WaitForSecondsCoroutine(1f);
        damageFactor = 1;
    }
}
