/*
 * Runs a player character in a 2D Unity scene, turning stat points from CharacterAttributes into
 * health, soul, damage and move speed. It also reacts to pickups, damage, light stones, level-ups
 * and death. Awake caches the components, and Initialize builds the experience tracker, the input
 * player, the properties and the gauges; CharacterAttributes has to be assigned before Initialize
 * runs, because UpdateCharacterProperties reads it. Each frame, Update adds queued souls and heals
 * a touched light stone, paying with soul first and then health, and it refreshes the touch
 * buttons. A level-up pauses time and input until the gauge controller returns the chosen upgrade.
 */
using System;
using System.Collections;
using UnityEngine;
using Rewired;
using Rewired.ComponentControls;

public abstract class PlayerController : CustomMonoBehaviour
{
    /// <summary>
    /// This level is passed to PlayerExpInfo in Initialize, and the inspector limits it to the
    /// range 1 to 99.
    /// </summary>
    [Range(1, 99)]
    [Header("Debug only:")]
    public int characterStartingLevel = 1;

    /// <summary>
    /// It starts as an empty item with quantity 0. The throw button therefore stays off until a
    /// weapon slot is chosen or the special power is active.
    /// </summary>
    [NonSerialized]
    public WeaponInventoryItem currentThrowableWeapon = new WeaponInventoryItem { quantity = 0 };

    /// <summary>
    /// SpecialPowerCoolDownCoroutine and HandleDeath set this back to true. It is one of the three
    /// conditions checked by IsSpecialPowerActivationPossible.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public bool isSpecialPowerCooledDown = true;

    /// <summary>
    /// Cleared during a level-up and for one second after a hit. While it is false, ApplyDamage
    /// does nothing.
    /// </summary>
    protected bool isDamageEnabled = true;
    /// <summary>
    /// ThrowRegular clears this flag. EnableThrowCoroutine restores it after throwableCooldown
    /// (0.25 s), and it is also restored when a special power ends.
    /// </summary>
    protected bool canThrow = true;
    protected float throwableCooldown = 0.25f;
    [Space]
    public PlayableCharacter playableCharacter;
    [Space]
    public SpecialPowerProperties specialPowerProperties;
    [Space]
    public GameObject damageObject;
    [Space]
    public Transform throwableSpawnPoint;
    public GameObject healthParticleEffectPrefab;
    public GameObject soulParticleEffectPrefab;
    public SpriteRenderer spriteRenderer;
    public GameObject meleeWeapon;
    [Space]
    public LightShaftController lightShaftController;
    [Header("Common References:")]
    public PlayerInvulnerabilityController invulnerabilityController;
    public ParticleSystem peaceParticleEffect;
    public ParticleSystem deathEffect;

    /// <summary>
    /// Input is switched off and on with a CallReason (LevelUp or Death), so different reasons can
    /// hold the lock.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public LockableBool IsInputEnabled;

    [NonSerialized]
    [HideInInspector]
    public TransferParticleEffectController healthTransferEffectController;

    [NonSerialized]
    [HideInInspector]
    public TransferParticleEffectController soulTransferEffectController;

    /// <summary>
    /// Assigned only when a weapon slot is selected. ThrowRegular pulls its projectiles from this
    /// pool.
    /// </summary>
    protected ObjectPooler throwablePooler;

    protected Animator animator;
    protected Rigidbody2D body;
    protected BoxCollider2D bodyCollider;
    protected Coroutine specialPowerCoroutine;
    protected Coroutine speedBoostDisablerCoroutine;

    /// <summary>
    /// TransferSouls queues souls here, and AddSoulOverTime feeds them into Soul gradually.
    /// </summary>
    protected float remainingSoulsToAdd;
    /// <summary>
    /// Equal to 1 + Damage × 0.1, so Damage 5 gives a factor of 1.5 for thrown weapons.
    /// </summary>
    protected float throwableDamageFactor;

    protected bool isPeaceEffectActive;
    /// <summary>
    /// Both flags are set while the player is inside a light stone trigger and cleared on exit.
    /// Healing runs only while both are true and HealLightStone is on.
    /// </summary>
    protected bool isTouchingLightStone;
    protected bool isEnteredLightStone;

    protected Vector2 lastNetworkPosition;

    private bool isSpeedBoostActive = false;
    /// <summary>
    /// The position of the entered stone in the container's list, found with IndexOf when the stone
    /// is entered.
    /// </summary>
    private int lightStoneControllerIndex;

    private PlatformBehaviour platformBehaviour;

    /// <summary>
    /// Caches the components on this object. PlatformBehaviour must be present, because
    /// SetMoveSpeed and the level-up code write to it.
    /// </summary>
    protected virtual void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        bodyCollider = GetComponent<BoxCollider2D>();
        animator = GetComponent<Animator>();
        platformBehaviour = GetComponent<PlatformBehaviour>();
    }

    /// <summary>
    /// The order matters: CharacterProperties and GaugeController must exist before
    /// UpdateCharacterProperties writes to them and fills health to the maximum.
    /// </summary>
    protected void Initialize()
    {
        PlayerExpInfo = new PlayerExpInfo(this, OnLevelUp, characterStartingLevel);
        Player = ReInput.players.GetPlayer(PlayerName);
        CharacterProperties = new PlayerCharacterProperties();
        GaugeController = ScreenGaugesController.Instance.GetPlayerGaugesController();
        GaugeController.statsPanelController.gauge.SetActive(true);
        GaugeController.UpdateAll();
        GaugeController.InitializeInventoryGaugeSlots();

        InitializeParticleSystem();

        UpdateCharacterProperties();
        TouchItemStateController.Instance.SetIconsForCharacter(playableCharacter);
    }

    /// <summary>
    /// Spawns both transfer-effect prefabs 0.75 units above the player and parents them so they
    /// follow. It then takes the TransferParticleEffectController from each prefab's first child.
    /// </summary>
    private void InitializeParticleSystem()
    {
        GameObject healthParticleEffectGameObject = Instantiate(healthParticleEffectPrefab, transform.position + 0.75f * Vector3.up, Quaternion.identity);
        healthParticleEffectGameObject.transform.SetParent(transform);
        healthTransferEffectController = healthParticleEffectGameObject.transform.GetChild(0).GetComponent<TransferParticleEffectController>();

        GameObject soulParticleEffectGameObject = Instantiate(soulParticleEffectPrefab, transform.position + 0.75f * Vector3.up, Quaternion.identity);
        soulParticleEffectGameObject.transform.SetParent(transform);
        soulTransferEffectController = soulParticleEffectGameObject.transform.GetChild(0).GetComponent<TransferParticleEffectController>();
    }

    /// <summary>
    /// Does nothing once the player is dead. When the player is not healing a stone, any transfer
    /// effect still playing is stopped.
    /// </summary>
    private void Update()
    {
        if (AnimatorBase.IsDead)
        {
            return;
        }

        AddSoulOverTime();

        // Check for heal light stone
        if (HealLightStone && isEnteredLightStone && isTouchingLightStone)
        {
            HealTheLightStone();
        }
        else if (healthTransferEffectController.ParticleSystem.isPlaying || soulTransferEffectController.ParticleSystem.isPlaying)
        {
            StopTransferParticleEffects();
            Logger.Log("Update", Time.frameCount);
        }

        // The touch buttons are refreshed every frame. Throw stays enabled while the special power
        // is active, even when no throwables are left.
        TouchItemStateController.Instance.ActivateSpecailPowerButton(IsSpecialPowerActivationPossible());
        TouchItemStateController.Instance.ActivateThrowButton(AnimatorBase.IsSpecialPowerActive || currentThrowableWeapon.Quantity > 0);
    }

    #region Player Level Up

    /// <summary>
    /// Each point of Health or Magic adds 50 to its maximum, so a Knight's Health of 5 gives 100 +
    /// 250 = 350. Damage works the same way. Health is refilled at startup and after a Health
    /// upgrade; after other upgrades current health is kept. Soul is never refilled here.
    /// </summary>
    private void UpdateCharacterProperties(bool setHealthToMax = true)
    {
        CharacterProperties.HealthMax = PlayerCharacterProperties.HEALTH_BASE + CharacterAttributes.Health * 50;
        CharacterProperties.SoulMax = PlayerCharacterProperties.SOUL_BASE + CharacterAttributes.Magic * 50;

        if (setHealthToMax || CharacterAttributes.IsHealthUpgraded)
        {
            CharacterProperties.Health = CharacterProperties.HealthMax;
        }

        CharacterProperties.Damage = PlayerCharacterProperties.DAMAGE_BASE + CharacterAttributes.Damage * 50;
        SetMoveSpeed();

        GaugeController.UpdateHealth();
        GaugeController.UpdateSoul();

        throwableDamageFactor = 1 + CharacterAttributes.Damage * 0.1f;
    }

    /// <summary>
    /// Speed is 10 + Speed × 0.5, plus 5 while a boost runs. For example, a Ranger's Speed of 6
    /// gives 13, or 18 with a boost.
    /// </summary>
    private void SetMoveSpeed()
    {
        platformBehaviour.MoveSpeed = PlayerCharacterProperties.SPEED_BASE + CharacterAttributes.Speed * 0.5f + (isSpeedBoostActive ? 5 : 0);
    }

    /// <summary>
    /// PlayerExpInfo calls this on level-up. It locks input, damage, movement and the in-game menu.
    /// Once the light shaft has turned on, it pauses time and asks for an upgrade; RequestUpgrade
    /// undoes each of these steps.
    /// </summary>
    protected void OnLevelUp()
    {
        if (AnimatorBase.IsDead)
        {
            return;
        }

        IsLevelingUp = true;
        SoundFxManager.Instance.PlayPlayerLevelUp();

        LevelUpStartAction?.Invoke();
        GaugeController.UpdateExp();
        GaugeController.UpdateLevel();

        IsInputEnabled.SetState(false, CallReason.LevelUp);
        isDamageEnabled = false;
        platformBehaviour.enabled = false;

        ScreenGaugesController.Instance.InGameMenuLocked = true;

        lightShaftController.TurnOn(() =>
        {
            Time.timeScale = 0f;
            FadeBackgroundEffectController.Instance.SetColor(new Color(1f, 1f, 1f, 0.5f));

            RequestUpgrade();
        });
    }

    /// <summary>
    /// The callback runs once the gauge controller returns the chosen attribute. The upgrade
    /// happens before UpdateCharacterProperties(false) so that the refill check sees the new
    /// IsHealthUpgraded flag. The time scale must return to 1 here, because OnLevelUp set it to 0.
    /// </summary>
    private void RequestUpgrade()
    {
        GaugeController.RequestUpgrade(playerAttributeType =>
        {
            ScreenGaugesController.Instance.InGameMenuLocked = false;

            CharacterAttributes.UpgradeAttribute(playerAttributeType);
            UpdateCharacterProperties(false);

            IsInputEnabled.SetState(true, CallReason.LevelUp);
            isDamageEnabled = true;
            platformBehaviour.enabled = true;

            Time.timeScale = 1f;
            FadeBackgroundEffectController.Instance.SetColor(new Color(1f, 1f, 1f, 1f));

            lightShaftController.TurnOff();

            IsLevelingUp = false;
            
            LevelUpEndAction?.Invoke();
        });
    }

    #endregion Player Level Up

    #region Light Stone Controller

    /// <summary>
    /// Entry is detected during Stay rather than Enter. The index and HandleEnterLightStone run
    /// once per visit, guarded by isEnteredLightStone until OnTriggerExit2D clears it.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("LightStone"))
        {
            if (!isEnteredLightStone)
            {
                isEnteredLightStone = true;
                lightStoneControllerIndex = LightStoneContainerController.Instance.lightStoneControllerList.IndexOf(other.GetComponent<LightStoneController>());
                HandleEnterLightStone();
            }

            if (!isTouchingLightStone)
            {
                isTouchingLightStone = true;
            }
        }
    }


    #endregion Light Stone Controller

    #region Collectible Handler

    /// <summary>
    /// Tries each pickup handler in turn and stops at the first one that claims the collider, with
    /// coins checked last. Pickups are ignored once the player is dead.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (AnimatorBase.IsDead)
        {
            return;
        }

        if (HandleHealthPotPickup(other)) return;

        if (HandlePoisonPotPickup(other)) return;

        if (HandleExperiencePotPickup(other)) return;

        if (HandlePeacePotPickup(other)) return;

        if (HandleSpeedBoostPickup(other)) return;

        if (HandleInvulnerabilityOrbPickup(other)) return;

        HandleCoinPickup(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("LightStone"))
        {
            HandleExitLightStone();
        }
    }

    /// <summary>
    /// CoinController.PickUp supplies the amount added to the currency.
    /// </summary>
    protected virtual bool HandleCoinPickup(Collider2D other)
    {
        if (other.CompareTag("Coin"))
        {
            var coinController = other.GetComponentInParent<CoinController>();
            int coin = coinController.PickUp();

            SoundFxManager.Instance.PlayPlayerCoinPickup();

            CurrencyManager.Instance.AddCoin(coin);
            GaugeController.UpdateCoins();
            return true;
        }

        return false;
    }

    /// <summary>
    /// At full health the pot is left in place, but the method still returns true, so later
    /// handlers never see it. Otherwise it heals 25% of max health, capped at the max: 300 of 350
    /// gains 87.5 and is clamped to 350.
    /// </summary>
    protected virtual bool HandleHealthPotPickup(Collider2D other)
    {
        if (other.CompareTag("HealthPot"))
        {
            if (CharacterProperties.Health < CharacterProperties.HealthMax)
            {
                var consumableController = other.GetComponentInParent<ConsumableController>();
                consumableController.Destroy();

                SoundFxManager.Instance.PlayPlayerHealthPotPickup();

                CharacterProperties.Health += CharacterProperties.HealthMax * 0.25f;

                if (CharacterProperties.Health > CharacterProperties.HealthMax)
                {
                    CharacterProperties.Health = CharacterProperties.HealthMax;
                }

                GaugeController.UpdateHealth();
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Deals half of max health through ApplyDamage, so invulnerability, the damage lock or a
    /// finished level can block it.
    /// </summary>
    protected virtual bool HandlePoisonPotPickup(Collider2D other)
    {
        if (other.CompareTag("PoisonPot"))
        {
            var consumableController = other.GetComponentInParent<ConsumableController>();
            consumableController.Destroy();

            SoundFxManager.Instance.PlayPlayerBadCollectiblePickup();

            ApplyDamage(new DamageInfo { amount = CharacterProperties.HealthMax * 0.5f });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Grants a quarter of the experience currently required for the next level.
    /// </summary>
    protected virtual bool HandleExperiencePotPickup(Collider2D other)
    {
        if (other.CompareTag("ExperiencePot"))
        {
            var consumableController = other.GetComponentInParent<ConsumableController>();
            consumableController.Destroy();

            SoundFxManager.Instance.PlayPlayerHealthPotPickup();

            PlayerExpInfo.AddExp(PlayerExpInfo.RequiredExp * 0.25f);

            return true;
        }

        return false;
    }

    /// <summary>
    /// For 10 seconds isPeaceEffectActive makes AttackIfPossible return without attacking. A second
    /// pot starts another timer, and the first timer to expire ends the effect.
    /// </summary>
    protected virtual bool HandlePeacePotPickup(Collider2D other)
    {
        if (other.CompareTag("PeacePot"))
        {
            var consumableController = other.GetComponentInParent<ConsumableController>();
            consumableController.Destroy();

            SoundFxManager.Instance.PlayPlayerBadCollectiblePickup();

            GamePlayObserver.Instance.TotalCollectedPeacePotCount++;

            isPeaceEffectActive = true;
            peaceParticleEffect.Play();

            StartCoroutine(RunDelayedCoroutine(10f, () =>
            {
                isPeaceEffectActive = false;
                peaceParticleEffect.Stop();
            }));

            return true;
        }

        return false;
    }

    /// <summary>
    /// The pickup is skipped while a boost is running, so boosts never stack. In that case the
    /// collider falls through to the later handlers.
    /// </summary>
    protected virtual bool HandleSpeedBoostPickup(Collider2D other)
    {
        if (!isSpeedBoostActive && other.CompareTag("SpeedBoost"))
        {
            var consumableController = other.GetComponentInParent<ConsumableController>();
            consumableController.Destroy();

            SoundFxManager.Instance.PlayPlayerHealthPotPickup();

            isSpeedBoostActive = true;
            SetMoveSpeed();
            // The handle is kept so StopSpeedBoost can cancel the timer, as the inventory boost's.
            speedBoostDisablerCoroutine = StartCoroutine(RunDelayedCoroutine(10f, () => 
            {
                isSpeedBoostActive = false;
                SetMoveSpeed();
                speedBoostDisablerCoroutine = null;
            }));

            return true;
        }

        return false;
    }

    /// <summary>
    /// The orb is skipped while invulnerability is active, so an orb touched then falls through to
    /// the coin check.
    /// </summary>
    protected virtual bool HandleInvulnerabilityOrbPickup(Collider2D other)
    {
        if (!invulnerabilityController.IsInvulnerabilityActive && other.CompareTag("InvulnerabilityOrb"))
        {
            var consumableController = other.GetComponentInParent<ConsumableController>();
            consumableController.Destroy();

            SoundFxManager.Instance.PlayPlayerHealthPotPickup();

            invulnerabilityController.StartByOrbPickup();

            return true;
        }

        return false;
    }

    #endregion Collectible Handler

    #region Settings and Inventory Handler

    /// <summary>
    /// The pool is looked up by weapon type, so ThrowablePoolManager must hold a pool for every
    /// selectable weapon.
    /// </summary>
    public void OnWeaponSlotItemSelected(WeaponInventoryItem weaponInventoryItem)
    {
        currentThrowableWeapon = weaponInventoryItem;
        throwablePooler = GameManager.Instance.ThrowablePoolManager[currentThrowableWeapon.weaponType];
    }

    /// <summary>
    /// Returns true only when the item takes effect. It returns false at full health, during
    /// invulnerability, while a boost runs, or for item types with no case. The inventory boost
    /// lasts for the item's coolDown, not 10 seconds.
    /// </summary>
    public bool OnGenericSlotItemSelected(GenericInventoryItem genericInventoryItem)
    {
        switch (genericInventoryItem.itemType)
        {
            case GenericItemType.HealthPotion:
                {
                    if (CharacterProperties.Health < CharacterProperties.HealthMax)
                    {
                        SoundFxManager.Instance.PlayPlayerHealthPotPickup();

                        CharacterProperties.Health += CharacterProperties.HealthMax * 0.25f;

                        if (CharacterProperties.Health > CharacterProperties.HealthMax)
                        {
                            CharacterProperties.Health = CharacterProperties.HealthMax;
                        }

                        GaugeController.UpdateHealth();

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            case GenericItemType.InvulnerabilityOrb:
                {
                    if (!invulnerabilityController.IsInvulnerabilityActive)
                    {
                        SoundFxManager.Instance.PlayPlayerHealthPotPickup();

                        invulnerabilityController.StartByOrbPickup();

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

            case GenericItemType.SpeedBoost:
                {
                    if (!isSpeedBoostActive)
                    {
                        SoundFxManager.Instance.PlayPlayerHealthPotPickup();

                        isSpeedBoostActive = true;
                        SetMoveSpeed();
                        speedBoostDisablerCoroutine = StartCoroutine(RunDelayedCoroutine(
                            genericInventoryItem.coolDown, 
                            () => 
                            {
                                isSpeedBoostActive = false;
                                SetMoveSpeed();
                                speedBoostDisablerCoroutine = null;
                            }));

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
        }

        return false;
    }
    #endregion Settings and Inventory Handler

    #region Light Stone Handler

    /// <summary>
    /// Clears SoulTransferButtonReleased, so DrainSoul takes no health until that flag is set
    /// again.
    /// </summary>
    protected virtual void HandleEnterLightStone()
    {
        SoulTransferButtonReleased = false;
        isEnteredLightStone = true;

        TouchItemStateController.Instance.healLightStoneButton.interactable = true;
    }

    /// <summary>
    /// Ends a visit: clears both contact flags, stops both transfer effects and disables the heal
    /// button.
    /// </summary>
    public virtual void HandleExitLightStone()
    {
        isEnteredLightStone = false;
        isTouchingLightStone = false;
        healthTransferEffectController.SetRunningState(false);
        soulTransferEffectController.SetRunningState(false);

        TouchItemStateController.Instance.healLightStoneButton.interactable = false;
    }

    /// <summary>
    /// Heals HEAL_PER_SECOND × deltaTime, cut so the stone ends exactly at healthMax, and pays for
    /// it through DrainSoul, which may lower the amount. Experience gained is amount × 0.1 + Level
    /// × 0.01 × deltaTime.
    /// </summary>
    protected virtual void HealTheLightStone()
    {
        if (lightStoneControllerIndex < LightStoneContainerController.Instance.lightStoneControllerList.Count)
        {
            float amount = LightStoneController.HEAL_PER_SECOND * Time.deltaTime;

            LightStoneController lightStoneController = LightStoneContainerController.Instance.lightStoneControllerList[lightStoneControllerIndex];

            // Both effects aim at the stone being healed. Unity's implicit bool check on the
            // Transform catches an unset destination.
            if (!healthTransferEffectController.destinationPoint || !soulTransferEffectController.destinationPoint)
            {
                healthTransferEffectController.destinationPoint = lightStoneController.transform;
                soulTransferEffectController.destinationPoint = lightStoneController.transform;
            }

            if (lightStoneController.health < lightStoneController.healthMax && amount > 0)
            {
                if (lightStoneController.health + amount > lightStoneController.healthMax)
                {
                    amount = lightStoneController.healthMax - lightStoneController.health;
                }

                DrainSoul(ref amount);

                if (amount > 0)
                {
                    lightStoneController.Heal(amount);
                    float addedExp = amount * 0.1f + PlayerExpInfo.Level * 0.01f * Time.deltaTime;
                    PlayerExpInfo.AddExp(addedExp);
                }
            }
            else if (healthTransferEffectController.ParticleSystem.isPlaying || soulTransferEffectController.ParticleSystem.isPlaying)
            {
                StopTransferParticleEffects();
            }
        }
    }

    /// <summary>
    /// Pays amount from soul first. Any shortfall comes from health only while
    /// SoulTransferButtonReleased is set, and health never drops below half of its max. On return,
    /// amount holds what was actually paid. Example with amount 10, soul 4 and max 100: health 60
    /// drops to 54 and amount stays 10; health 52 drops to 50 and amount becomes 6.
    /// </summary>
    protected virtual void DrainSoul(ref float amount)
    {
        var remainingAmount = amount;
        var minimumHealth = CharacterProperties.HealthMax * 0.5f;

        // Harvest Player Soul
        if (CharacterProperties.Soul >= remainingAmount)
        {
            CharacterProperties.Soul -= remainingAmount;
            remainingAmount = 0;

            if (!soulTransferEffectController.ParticleSystem.isPlaying)
            {
                healthTransferEffectController.ParticleSystem.Stop();
                soulTransferEffectController.ParticleSystem.Play();
            }

            GaugeController.UpdateSoul();

            // Whenever soul alone covers the cost, the flag is cleared. Draining health after soul
            // runs out then needs the flag set again.
            SoulTransferButtonReleased = false;
        }
        else
        {
            remainingAmount -= CharacterProperties.Soul;
            CharacterProperties.Soul = 0;

            GaugeController.UpdateSoul();

            if (soulTransferEffectController.ParticleSystem.isPlaying)
            {
                soulTransferEffectController.ParticleSystem.Stop();
            }

            // Pressed button to Harvest Player Normal Health?
            if (SoulTransferButtonReleased && CharacterProperties.Health > minimumHealth)
            {
                if (!healthTransferEffectController.ParticleSystem.isPlaying)
                {
                    healthTransferEffectController.ParticleSystem.Play();
                }

                var newHealth = CharacterProperties.Health - remainingAmount;

                // Has player enough healthy?
                if (newHealth >= minimumHealth)
                {
                    CharacterProperties.Health = newHealth;
                    remainingAmount = 0;
                }
                else
                {
                    remainingAmount -= CharacterProperties.Health - minimumHealth;
                    CharacterProperties.Health = minimumHealth;
                }

                GaugeController.UpdateHealth();
            }
            else if (healthTransferEffectController.ParticleSystem.isPlaying)
            {
                healthTransferEffectController.ParticleSystem.Stop();
            }
        }

        // Subtracting the unpaid remainder leaves the caller with the amount that was covered.
        amount -= remainingAmount;
    }

    protected void StopTransferParticleEffects()
    {
        healthTransferEffectController.SetRunningState(false);
        soulTransferEffectController.SetRunningState(false);
    }

    #endregion Light Stone Handler


    /// <summary>
    /// Soul is clamped at zero, so overspending just empties it.
    /// </summary>
    public void SpendSoul(float amount)
    {
        CharacterProperties.Soul -= amount;

        if (CharacterProperties.Soul < 0)
        {
            CharacterProperties.Soul = 0;
        }

        GaugeController.UpdateSoul();
    }

    /// <summary>
    /// Souls are only queued here; AddSoulOverTime adds them over the next frames.
    /// </summary>
    public void TransferSouls(float amount)
    {
        remainingSoulsToAdd += amount;
    }

    public virtual void SetWalking(bool isWalking)
    {
        AnimatorBase.IsWalking = isWalking;
    }

    public virtual void OnJump()
    {
        AnimatorBase.IsFalling = false;
        AnimatorBase.Jump();
    }

    /// <summary>
    /// An active peace effect blocks the attack silently.
    /// </summary>
    public virtual void AttackIfPossible()
    {
        if (isPeaceEffectActive)
        {
            return;
        }

        Attack();
    }

    public virtual void Attack()
    {
        AnimatorBase.Attack();
    }

    protected void CancelAttack()
    {
        AnimatorBase.CancelAttack();
    }

    /// <summary>
    /// Pulls a projectile from throwablePooler, so a weapon must have been selected first. The
    /// projectile starts at the spawn point with this object as owner, the current damage factor
    /// and the weapon's element. Throwing is then blocked for throwableCooldown.
    /// </summary>
    protected virtual void ThrowRegular(Direction direction)
    {
        SoundFxManager.Instance.PlayPlayerThrow();
        AnimatorBase.Throw();
        var throwableObject = throwablePooler.Pull();
        var go = throwableObject.GameObject;
        go.transform.position = throwableSpawnPoint.position;
        var throwable = go.GetComponent<ThrowableController>();
        throwable.Owner = gameObject;
        throwable.Throw(direction, throwableDamageFactor, currentThrowableWeapon.weaponElement);

        canThrow = false;
        StartCoroutine(EnableThrowCoroutine());
    }

    protected virtual void ThrowSpecial()
    {
        AnimatorBase.Throw();
    }

    protected void CancelThrow()
    {
        AnimatorBase.CancelThrow();
    }

    protected virtual void OnFall()
    {
        AnimatorBase.IsFalling = true;
    }

    protected virtual void OnGrounded()
    {
        AnimatorBase.IsFalling = false;
    }

    #region Special Power

    public void ActivateSpecialPowerIfPossible()
    {
        if (IsSpecialPowerActivationPossible())
        {
            ActivateSpecialPower();
        }
    }

    /// <summary>
    /// All three conditions must hold: the power is not already active, its cooldown has ended, and
    /// soul is at least the cost.
    /// </summary>
    public bool IsSpecialPowerActivationPossible()
    {
        return !AnimatorBase.IsSpecialPowerActive && isSpecialPowerCooledDown && CharacterProperties.Soul >= specialPowerProperties.cost;
    }

    /// <summary>
    /// The base version only records the use and updates the button and sound. It neither spends
    /// soul nor starts the cooldown.
    /// </summary>
    public virtual void ActivateSpecialPower()
    {
        GamePlayObserver.Instance.TotalSpecialPowerUsageCount++;

        TouchItemStateController.Instance.ActivateSpecialPower();
        SoundFxManager.Instance.PlayPlayerActivateSpecialPower();
    }

    public virtual void DisableSpecialPower()
    {
        TouchItemStateController.Instance.DeactivateSpecialPower();
        AnimatorBase.IsSpecialPowerActive = false;
    }
    #endregion Special Power

    #region Death Handler
    /// <summary>
    /// StopAllCoroutines cancels pending timers such as the damage re-enable and the peace effect.
    /// The flags they would reset are then set here directly. A death with wasDemon set leaves
    /// input enabled. The parent object is destroyed after 2 seconds, so the player needs a parent.
    /// </summary>
    public virtual void HandleDeath(bool wasDemon = false)
    {
        GamePlayObserver.Instance.TotalPlayerDeathCount++;

        SoundFxManager.Instance.PlayPlayerDied();

        invulnerabilityController.Stop();
        StopAllCoroutines();

        if (!wasDemon)
        {
            IsInputEnabled.SetState(false, CallReason.Death);
        }

        DisableSpecialPower();
        isSpecialPowerCooledDown = true;

        AnimatorBase.IsDead = true;

        healthTransferEffectController.ParticleSystem.Stop();
        soulTransferEffectController.ParticleSystem.Stop();

        isPeaceEffectActive = false;
        peaceParticleEffect.Stop();

        Input.ResetInputAxes();

        GameManager.Instance.OnAnyPlayerDied();

        Destroy(gameObject.transform.parent.gameObject, 2f);
    }
    #endregion Death Handler
    /// <summary>
    /// Each frame moves 4 × deltaTime of the queue into soul, so the queue shrinks geometrically.
    /// At 60 fps with 100 queued, the first frame adds about 6.67. A remainder of 0.1 or less is
    /// dropped.
    /// </summary>
    protected void AddSoulOverTime()
    {
        if (remainingSoulsToAdd > 0.1f)
        {
            var amount = remainingSoulsToAdd * 4f * Time.deltaTime;
            remainingSoulsToAdd -= amount;
            AddSoul(amount);
        }
        else
        {
            remainingSoulsToAdd = 0;
        }
    }

    /// <summary>
    /// Soul is capped at SoulMax, and once it is full any souls still queued are discarded.
    /// </summary>
    protected void AddSoul(float amount)
    {
        if (CharacterProperties.Soul + amount > CharacterProperties.SoulMax)
        {
            CharacterProperties.Soul = CharacterProperties.SoulMax;
            remainingSoulsToAdd = 0;
        }
        else
        {
            CharacterProperties.Soul += amount;
        }

        GaugeController.UpdateSoul();
    }

    /// <summary>
    /// Damage is ignored when it is not positive, or the player is dead, invulnerable,
    /// damage-locked or has finished the level. A hit that does not kill locks damage for one
    /// second. A lethal hit sets health to 0 and calls HandleDeath unless cheats are enabled.
    /// </summary>
    public override void ApplyDamage(DamageInfo damageInfo)
    {
        if (damageInfo.amount > 0
            && !AnimatorBase.IsDead
            && !invulnerabilityController.IsInvulnerabilityActive
            && isDamageEnabled
            && !IsLevelFinished)
        {
            SoundFxManager.Instance.PlayPlayerGetDamage(0.3f);
            CharacterProperties.Health -= damageInfo.amount;

            if (CharacterProperties.Health <= 0)
            {
                CharacterProperties.Health = 0;
                GaugeController.UpdateHealth();

                if (!GameManager.Instance.IsCheatEnabled)
                {
                    HandleDeath();
                }
            }
            else
            {
                GaugeController.UpdateHealth();

                AnimatorBase.GetDamage();
                isDamageEnabled = false;
                StartCoroutine(EnableDamageCoroutine());
            }
        }
    }

    public void StopInvulnerability()
    {
        invulnerabilityController.Stop();
    }
    /// <summary>
    /// Clears the flag and timer and sets the move speed back.
    /// </summary>
    public void StopSpeedBoost()
    {
        if (speedBoostDisablerCoroutine != null)
        {
            // Cancelling the timer stops it from later resetting a boost that this call has
            // already ended.
            StopCoroutine(speedBoostDisablerCoroutine);
        }

        isSpeedBoostActive = false;
        SetMoveSpeed();
    }

    /// <summary>
    /// Returns the animator to idle two seconds after the salute ends.
    /// </summary>
    protected virtual void OnSaluteAnimationFinished()
    {
        StartCoroutine(RunDelayedCoroutine(2f, () => 
        {
            AnimatorBase.Idle();
        }));
    }

    /// <summary>
    /// After the power's duration, runs the caller's cleanup and allows throwing again.
    /// </summary>
    protected IEnumerator DisableSpecialPowerCoroutine(Action afterSpecialPowerFinished)
    {
        yield return WaitForSecondsCoroutine(specialPowerProperties.duration);
        afterSpecialPowerFinished?.Invoke();
        canThrow = true;
    }

    /// <summary>
    /// Makes the special power available again once its coolDown has passed.
    /// </summary>
    protected IEnumerator SpecialPowerCoolDownCoroutine()
    {
        yield return WaitForSecondsCoroutine(specialPowerProperties.coolDown);
        isSpecialPowerCooledDown = true;
    }

    protected IEnumerator EnableDamageCoroutine()
    {
        yield return WaitForSecondsCoroutine(1f);
        isDamageEnabled = true;
    }

    protected IEnumerator EnableThrowCoroutine()
    {
        yield return WaitForSecondsCoroutine(throwableCooldown);
        canThrow = true;
    }

    #region Properties
    /// <summary>
    /// This name is used in Initialize to look up the Rewired player.
    /// </summary>
    public string PlayerName
    {
        get
        {
            return "Player";
        }
    }

    public Player Player { get; protected set; }

    public AnimatorBase AnimatorBase { get; protected set; }

    public PlayerExpInfo PlayerExpInfo { get; private set; }

    public PlayerCharacterProperties CharacterProperties { get; protected set; }

    public PlayerCharacterAttributes CharacterAttributes { get; protected set; }

    public PlayerGaugesController GaugeController { get; protected set; }

    public bool IsDamageEnabled
    {
        get { return isDamageEnabled; }
        set { isDamageEnabled = value; }
    }

    public bool HealLightStone { get; set; }
    public bool SoulTransferButtonReleased { get; set; }
    public bool IsLevelingUp { get; set; }
    public bool IsLevelFinished { get; set; }

    public Action LevelUpStartAction{ get; set; }
    public Action LevelUpEndAction{ get; set; }

    public PlatformBehaviour PlatformBehaviour
    {
        get
        {
            return platformBehaviour;
        }
    }
    #endregion Properties

    /// <summary>
    /// Each subclass decides how a throw is made, for example with ThrowRegular or ThrowSpecial.
    /// </summary>
    public abstract void Throw();
}
