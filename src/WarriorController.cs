/*
 * Runs the warrior player: a persistent singleton that builds its animator wrapper, attributes and
 * a pool of monster projectiles in Awake. Throw, attack and special-power calls go through it and
 * are routed to the animator and damage scripts. Input lock changes reset motion through the
 * LockableBool built in Start, and animation events trigger the sounds, projectile and death
 * effect.
 */
using UnityEngine;

public class WarriorController : PlayerController
{
	public WarriorAnimator WarriorAnimator { get; private set; }

	[Space]
	public WarriorInputController inputController;
	public WarriorPlatformController platformController;

	[Space]
	public GenericDamageScript axeDamageController;

	[Space]
	public GameObject monsterProjectilePrefab;
	public Vector2 monsterProjectileOffset;

	private static WarriorController instance;
	private ObjectPooler monsterProjectilePooler;

	protected override void Awake()
	{
		// The first instance keeps its parent object across scene loads. Any later copy destroys
		// its own parent and skips setup, so its pooler stays null.
		if (!instance)
		{
			instance = this;
			DontDestroyOnLoad(transform.parent.gameObject);
			base.Awake();

			WarriorAnimator = new WarriorAnimator(animator);
			AnimatorBase = WarriorAnimator;
			CharacterAttributes = new PlayerCharacterAttributes(playableCharacter);
			InitializeMonsterProjectilePool();
		}
		else
		{
			Destroy(transform.parent.gameObject);
		}
	}

	private void Start()
	{
		Initialize();

		// When input is disabled, the callback clears pending movement and jump, stops the body
		// and clears HealLightStone. It snaps the animator to idle unless the reason is a
		// level-up.
		IsInputEnabled = new LockableBool(true, null, (value, callReason) =>
		{
			inputController.enabled = value;
			if (!value)
			{
				platformController.HorizontalInput = 0;
				platformController.Jump = false;
				body.velocity = Vector2.zero;
				HealLightStone = false;
				if (callReason != CallReason.LevelUp)
				{
					WarriorAnimator.Idle();
				}
			}
		});
	}

	private void InitializeMonsterProjectilePool()
	{
		monsterProjectilePooler = new ObjectPooler(monsterProjectilePrefab, 25);
	}

	public override void Throw()
	{
		// The peace effect blocks all throws. With special power active, ThrowSpecial runs without
		// checking canThrow or using up quantity.
		if (!isPeaceEffectActive)
		{
			if (!WarriorAnimator.IsSpecialPowerActive)
			{
				if (currentThrowableWeapon.Quantity > 0 && canThrow)
				{
					ThrowRegular(platformController.direction);
					currentThrowableWeapon.Quantity--;
				}
			}
			else
			{
				ThrowSpecial();
			}
		}
	}

	public override void ActivateSpecialPower()
	{
		base.ActivateSpecialPower();
		SpendSoul(specialPowerProperties.cost);
		WarriorAnimator.IsSpecialPowerActive = true;
		isSpecialPowerCooledDown = false;

		// Stopping the earlier timer means a reactivation restarts the duration instead of running
		// two timers. When the timer ends, the power is disabled and then the cooldown starts.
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
		// Clears the element on the animator and on the axe damage so later hits are plain again.
		WarriorAnimator.Element = 0;
		axeDamageController.damageInfo.element = Element.None;
	}

	private void ThrowMonsterProjectile()
	{
		SoundFxManager.Instance.PlayPlayerThrow();
		// The x offset is mirrored by the facing direction. For example, an offset of (1.5, 0.5)
		// with a direction worth -1 spawns at 1.5 left and 0.5 up from the warrior.
		Vector3 relativePosition = new Vector3(monsterProjectileOffset.x * (int) platformController.direction,
		                                       monsterProjectileOffset.y);

		GameObject monsterProjectileObject = monsterProjectilePooler.Pull().GameObject;
		monsterProjectileObject.transform.position = transform.position + relativePosition;
		var monsterProjectileController = monsterProjectileObject.GetComponent<WarriorMonsterProjectileController>();
		// The owner is set before Throw, because the projectile reads the owner's attributes to
		// work out its damage.
		monsterProjectileController.Owner = gameObject;

		monsterProjectileController.Throw(platformController.direction);
	}

	private void OnDestroy()
	{
		// Null-conditional because a duplicate destroyed in Awake never created a pool.
		monsterProjectilePooler?.Destroy();
	}

	private void OnAxeAttack()
	{
		SoundFxManager.Instance.PlayPlayerAttack();
	}
	
	private void OnMonsterAttack()
	{
		SoundFxManager.Instance.PlayPlayerAttack();
	}
	
	private void OnMonsterSpit()
	{
		// The only path that launches a monster projectile.
		ThrowMonsterProjectile();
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
