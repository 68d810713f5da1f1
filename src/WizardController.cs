/*
 * Runs the wizard player, a persistent singleton shaped like the warrior controller. In special
 * power, melee swings are tagged Fire and throws become Ice-tagged staff attacks. The
 * OnStaffAttack animation event then launches a pooled elemental ball of whichever element the
 * animator holds. Activation spends soul, starts the particle effects and a duration timer, and
 * the timer's end disables the power and begins the cooldown.
 */
using UnityEngine;

public class WizardController : PlayerController
{
	public WizardAnimator WizardAnimator { get; private set; }

	[Space]
	public WizardInputController inputController;
	public WizardPlatformController platformController;

	[Space]
	public GenericDamageScript staffDamageController;

	[Space]
	public ParticleSystem fireBallEffect;
	public ParticleSystem iceBallEffect;
	public GameObject elementalBallProjectilePrefab;
	public Vector2 elementalBallOffset;

	private static WizardController instance;
	private ObjectPooler elementalBallPooler;

	protected override void Awake()
	{
		// Only the first instance persists and sets up. Duplicates destroy their parent, leaving
		// the pooler null.
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(transform.parent.gameObject);
			base.Awake();

			WizardAnimator = new WizardAnimator(animator);
			AnimatorBase = WizardAnimator;
			CharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
			InitializeElementalBallPool();
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
	}

	private void Start()
	{
		Initialize();

		// Unlike the warrior, disabling input always returns the animator to idle, whatever the
		// reason.
		IsInputEnabled = new LockableBool(true, null, (value, callReason) =>
		{
			inputController.enabled = value;
			if (!value)
			{
				platformController.HorizontalInput = 0;
				platformController.Jump = false;
				body.velocity = Vector2.zero;
				HealLightStone = false;
				WizardAnimator.Idle();
			}
		});
	}

	private void InitializeElementalBallPool()
	{
		elementalBallPooler = new ObjectPooler(elementalBallProjectilePrefab, 25);
	}

	public override void AttackIfPossible()
	{
		if (!isPeaceEffectActive)
		{
			// The element is written to the animator as well as the staff damage, because
			// OnStaffAttack later reads it back from the animator.
			if (WizardAnimator.IsSpecialPowerActive)
			{
				var element = Element.Fire;

				WizardAnimator.Element = (int) element;
				staffDamageController.damageInfo.element = element;
			}

			Attack();
		}
	}

	public override void Throw()
	{
		if (!isPeaceEffectActive)
		{
			if (WizardAnimator.IsSpecialPowerActive)
			{
				ThrowSpecial();
			}
			else
			{
				// Ordinary throws need canThrow and at least one item, and use one up.
				if (canThrow && currentThrowableWeapon.Quantity > 0)
				{
					ThrowRegular(platformController.direction);
					currentThrowableWeapon.Quantity--;
				}
			}
		}
	}

	protected override void ThrowSpecial()
	{
		// Ice throws are played as a staff attack; the ball itself is launched by the
		// OnStaffAttack event.
		var element = Element.Ice;
		WizardAnimator.Element = (int) element;
		WizardAnimator.Attack();
	}

	public override void ActivateSpecialPower()
	{
		base.ActivateSpecialPower();
		SpendSoul(specialPowerProperties.cost);
		WizardAnimator.IsSpecialPowerActive = true;
		isSpecialPowerCooledDown = false;

		fireBallEffect.Play();
		iceBallEffect.Play();

		// Reactivating restarts the duration timer rather than stacking a second one.
		if (specialPowerCoroutine != null)
		{
			StopCoroutine(specialPowerCoroutine);
		}

		specialPowerCoroutine = StartCoroutine(DisableSpecialPowerCoroutine(() =>
		{
			DisableSpecialPower();
			StartCoroutine(SpecialPowerCoolDownCoroutine());
		}));
	}

	public override void DisableSpecialPower()
	{
		base.DisableSpecialPower();
		// Resetting the animator element to 0 and the staff element to None ends elemental tagging
		// for later swings and throws.
		WizardAnimator.Element = 0;
		staffDamageController.damageInfo.element = Element.None;
		fireBallEffect.Stop();
		iceBallEffect.Stop();
	}

	private void ThrowElementalProjectile(Element element)
	{
		// The x offset is mirrored by the facing direction's int value, just as for the warrior's
		// projectile.
		Vector3 relativePosition = new Vector3(elementalBallOffset.x * (int) platformController.direction,
		                                       elementalBallOffset.y);

		GameObject elementalBallObject = elementalBallPooler.Pull().GameObject;
		elementalBallObject.transform.position = transform.position + relativePosition;
		var elementalBallController = elementalBallObject.GetComponent<WizardElementalBallController>();
		elementalBallController.Owner = gameObject;

		elementalBallController.Throw(platformController.direction, element);
	}

	private void OnDestroy()
	{
		// Null-conditional because a duplicate destroyed in Awake never built the pool.
		elementalBallPooler?.Destroy();
	}

	private void OnStaffAttack()
	{
		SoundFxManager.Instance.PlayPlayerAttack();
		if (WizardAnimator.IsSpecialPowerActive)
		{
			// Casts the animator's Element parameter back to Element. This yields Fire after
			// AttackIfPossible or Ice after ThrowSpecial.
			ThrowElementalProjectile((Element) WizardAnimator.Element);
		}
	}

	#region Animation Events
	private void OnDeathAnimStarted()
	{
		deathEffect.Play();
	}

	private void OnDeathAnimFinished()
	{
		deathEffect.Stop();
	}
	#endregion
}
