/*
 * Drives the necromancer player as a single instance kept across scene loads, with a pooled
 * burning-skull throw and a timed special power whose visuals are driven through the animator.
 * Awake keeps only the first instance, and Start builds the input lock. A throw either spends
 * regular throwable stock or, while the power is active, goes to ThrowSpecial. The skull itself is
 * fired only from the OnThrowBurningSkull animation event. When the power ends,
 * DisableSpecialPower clears the animator element and the element on the staff's shared
 * DamageInfo, which links this class to GenericDamageScript.
 */
using UnityEngine;

public class NecromancerController : PlayerController {
    public NecromancerAnimator NecromancerAnimator { get; private set; }

    [Space] public NecromancerInputController inputController;

    public NecromancerPlatformController platformController;

    [Space] public GenericDamageScript staffDamageController;

    [Space] public GameObject burningSkullPrefab;
    public Vector2 burningSkullOffset;

    private static NecromancerController instance;

    private ObjectPooler burningSkullPooler;

    protected override void Awake() {
        if (!instance) {
            instance = this;
            // A later instance destroys its whole parent and skips all setup, including the pool.
            DontDestroyOnLoad(transform.parent.gameObject);

            base.Awake();
            NecromancerAnimator = new NecromancerAnimator(animator);
            AnimatorBase = NecromancerAnimator;
            // These attributes supply the Magic value the skull reads for its damage.
            CharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
            InitializeBurningSkullPool();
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
                // The idle animation is skipped when the lock comes from a level-up, which leaves
                // the current animation playing. Movement and velocity are still cleared.
                if(callReason != CallReason.LevelUp) {
                    NecromancerAnimator.Idle();
                }
            }
        });
    }

    private void InitializeBurningSkullPool() {
        burningSkullPooler = new ObjectPooler(burningSkullPrefab, 25);
    }

    public override void Throw() {
        if (isPeaceEffectActive) {
            return;
        }

        if (!NecromancerAnimator.IsSpecialPowerActive) {
            if (currentThrowableWeapon.Quantity > 0 && canThrow) {
                ThrowRegular(platformController.direction);
                currentThrowableWeapon.Quantity--;
            }
        }
        else {
            // ThrowSpecial is not overridden here; the skull launches only when the animation
            // calls OnThrowBurningSkull.
            ThrowSpecial();
        }
    }

    public override void ActivateSpecialPower() {
        base.ActivateSpecialPower();

        SpendSoul(specialPowerProperties.cost);
        NecromancerAnimator.IsSpecialPowerActive = true;
        isSpecialPowerCooledDown = false;
        if (specialPowerCoroutine != null) {
            StopCoroutine(specialPowerCoroutine);
        }

        // When the timer finishes, the callback ends the power first and then starts the cooldown.
        specialPowerCoroutine = StartCoroutine(DisableSpecialPowerCoroutine(() => {
            DisableSpecialPower();
            StartCoroutine(SpecialPowerCoolDownCoroutine());
        }));
    }

    public override void DisableSpecialPower() {
        base.DisableSpecialPower();

        NecromancerAnimator.Element = 0;
        // Clears the element on the staff's shared DamageInfo, so later staff hits carry no
        // element.
        staffDamageController.damageInfo.element = Element.None;
    }

    private void ThrowBurningSkull() {
        SoundFxManager.Instance.PlayPlayerThrow();
        // The x offset is mirrored by the direction cast to int, as for the knight's sword wave.
        Vector3 projectileOffset = new Vector3(
            burningSkullOffset.x * (int)platformController.direction, burningSkullOffset.y);
        GameObject burningSkull = burningSkullPooler.Pull().GameObject;
        burningSkull.transform.position = transform.position + projectileOffset;
        NecromancerBurningSkullController burningSkullController =
            burningSkull.GetComponent<NecromancerBurningSkullController>();
        burningSkullController.Owner = gameObject;
        burningSkullController.Throw(platformController.direction);
    }

    private void OnDestroy() {
        // A duplicate destroyed in Awake never creates a pool, so the pooler can be null.
        burningSkullPooler?.Destroy();
    }

    // Staff Attack Animation Event
    private void OnStaffAttack() {
        SoundFxManager.Instance.PlayPlayerAttack();
    }

    // Undead Attack Animation Event
    private void OnUndeadAttack() {
        SoundFxManager.Instance.PlayPlayerAttack();
    }

    // Throw Burning Skull Animation Event
    private void OnThrowBurningSkull() {
        ThrowBurningSkull();
    }

    // Death Animation Events:
    private void OnDeathAnimStarted() {
        deathEffect.Play();
    }

    private void OnDeathAnimFinished() {
        deathEffect.Stop();
    }
}
