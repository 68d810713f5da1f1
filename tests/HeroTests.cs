/*
 * Starts real runs with each hero and drives them through Play.Do to check movement, melee and
 * thrown attacks, special powers, pickups, levelling up and death. The checks compare against
 * numbers the game derives from a hero's attributes. Start enters the first world with spawning
 * stopped, Enemy places a held copy of the world's first enemy with chosen stats, Drop spawns a
 * pickup over the hero, and Hit measures the next health loss. The Knight's base attributes of 5
 * Damage and 5 Health give the worked numbers below, such as 350 health and 350 melee damage.
 */
using UnityEngine;
using Xunit;

public class HeroTests
{
    /// <summary>A new game in the first world with the hero; the enemies are held back.</summary>
    static PlayerController Start(PlayableCharacter character)
    {
        var hero = Play.ToLevel(character);
        // Spawning is stopped so that only enemies the test places can reach the hero.
        GameManager.Instance.StopAllSpawnings();
        return hero;
    }

    /// <summary>Walks left, away from the light stone, so that the hero faces left.</summary>
    static void WalkLeft()
    {
        Play.Do("axis -1", "wait 0.5", "axis 0", "wait 0.2");
    }

    /// <summary>The world's first kind of enemy, standing on the floor at x, held in place.</summary>
    static EnemyControllerBase Enemy(float x, float damage = 0f, float health = 1000f, float soul = 60f)
    {
        var prefab = EnemySpawnManager.Instance.worldInfos[0].enemyInfos[0].enemy;
        var enemy = Object.Instantiate(prefab, new Vector3(x, 2f), Quaternion.identity).GetComponent<EnemyControllerBase>();
        // Disabling the platform controller keeps the enemy where it is put. With the default 0
        // damage and 1000 health, the enemy can be hit repeatedly without dying and without
        // hurting the hero.
        enemy.GetComponent<EnemyPlatformController>().enabled = false;
        enemy.enemyProperties.Health = health;
        enemy.enemyProperties.Damage = damage;
        enemy.enemyProperties.Soul = soul;
        return enemy;
    }

    /// <summary>Drops the pickup of that tag on the hero.</summary>
    static GameObject Drop(PlayerController hero, string tag)
    {
        // The health pot comes from GameManager's own prefab and every other tag from
        // GameBuilder.Pickup. The pickup appears one unit above the hero and gets 0.1 s to be
        // touched; a taken pickup is destroyed, so callers assert that the returned object is
        // false.
        var prefab = tag == GameManager.HEALTH_POT_TAG ? GameManager.Instance.healthPotPrefab : GameBuilder.Pickup(tag);
        var pickup = Object.Instantiate(prefab, hero.transform.position + Vector3.up, Quaternion.identity);
        Play.Do("wait 0.1");
        return pickup;
    }

    /// <summary>Runs until the enemy is hit and gives what the hit took.</summary>
    static float Hit(EnemyControllerBase enemy)
    {
        float health = enemy.enemyProperties.Health;
        // Waits up to 1 s for the health to drop. For example, an enemy at 1000 hit for 350 falls
        // to 650, and the method returns 350.
        Play.Until(() => enemy.enemyProperties.Health < health, 1f);
        return health - enemy.enemyProperties.Health;
    }

    static int Thrown()
    {
        // Counts only active throwables, so a weapon that has already hit drops out of the count.
        return Object.FindObjectsOfType<ThrowableController>().Length;
    }

    [Theory]
    [InlineData(PlayableCharacter.Knight)]
    [InlineData(PlayableCharacter.Ranger)]
    [InlineData(PlayableCharacter.Wizard)]
    [InlineData(PlayableCharacter.Necromancer)]
    [InlineData(PlayableCharacter.Warrior)]
    public void MovesAtItsSpeedTurnsJumpsOnlyFromTheGroundFallsAndLands(PlayableCharacter character)
    {
        var hero = Start(character);
        var platform = hero.PlatformBehaviour;
        var body = hero.GetComponent<Rigidbody2D>();
        float x = hero.transform.position.x;
        Play.Do("axis 1", "wait 1");
        // Move speed is 10 + 0.5 × Speed: the Knight's Speed 2 gives 11, and a Speed 4 save gives
        // 12. One second of walking must cover about that distance, within 0.3.
        Assert.Equal(10f + 0.5f * hero.CharacterAttributes.Speed, platform.MoveSpeed);
        Assert.Equal(platform.MoveSpeed, hero.transform.position.x - x, 0.3);
        // The visuals' x scale shows the facing: 1 to the right, and −1 after turning left.
        Assert.Equal(1f, platform.visuals.transform.localScale.x);
        Assert.True(hero.GetComponent<Animator>().GetBool("IsWalking"));
        x = hero.transform.position.x;
        Play.Do("axis -1", "wait 0.1", "axis 0");
        Assert.Equal(-1f, platform.visuals.transform.localScale.x);
        Assert.True(hero.transform.position.x < x);
        Assert.False(hero.GetComponent<Animator>().GetBool("IsWalking"));

        float floor = hero.transform.position.y;
        var sfx = SoundFxManager.Instance;
        Play.Do("hold Jump", "release Jump");
        // A jump plays the jump clip once at volume 0.2.
        Assert.Equal((sfx.audioClips.playerJump, 0.2f), (sfx.audioSource.LastOneShot, sfx.audioSource.LastOneShotVolume));
        Play.Do("wait 0.1");
        Assert.False(platform.IsGrounded);
        Assert.True(hero.transform.position.y > floor + 1f);
        float rising = body.velocity.y;
        // A second press in the air does not lift the hero again, because the upward speed is now
        // lower than before.
        Play.Do("hold Jump", "release Jump");
        Assert.True(body.velocity.y < rising);

        Play.Until(() => body.velocity.y < 0f, 1f);
        Play.Do("wait 0.05");
        // Every hero except the Knight sets the falling flag on the way down, and landing clears
        // it.
        Assert.Equal(character != PlayableCharacter.Knight, hero.AnimatorBase.IsFalling);
        Play.Until(() => platform.IsGrounded, 2f);
        Assert.False(hero.AnimatorBase.IsFalling);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(PlayableCharacter.Knight, 2f)]
    [InlineData(PlayableCharacter.Ranger, 1.5f)]
    [InlineData(PlayableCharacter.Wizard, 1f)]
    [InlineData(PlayableCharacter.Necromancer, 1.2f)]
    [InlineData(PlayableCharacter.Warrior, 1.5f)]
    public void MeleeHitDamagesByTheHerosDamageHarderDuringThePowerAndNotUnderAPeacePot(PlayableCharacter character, float powerFactor)
    {
        var hero = Start(character);
        WalkLeft();
        var enemy = Enemy(hero.transform.position.x - 1f);
        // Melee damage is 100 + 50 × Damage, so the Knight's 5 gives 350.
        float damage = 100f + 50f * hero.CharacterAttributes.Damage;
        Play.Do("press Attack");
        Assert.Equal(damage, Hit(enemy));

        // Under the peace pot an attack does no damage, so the enemy keeps 1000 minus the first
        // hit. The pot's effect has ended 9.5 s after the drop.
        Drop(hero, GameManager.PEACE_POT_TAG);
        Assert.True(hero.peaceParticleEffect.isPlaying);
        Play.Do("wait 0.5", "press Attack", "wait 0.5");
        Assert.Equal(1000f - damage, enemy.enemyProperties.Health);
        Play.Do("wait 9");
        Assert.False(hero.peaceParticleEffect.isPlaying);

        // With enough souls for the power, a hit is multiplied by the hero's factor, with 1 of
        // slack: the Knight's factor of 2 gives 700.
        hero.TransferSouls(1000f);
        Play.Do("wait 2", "press SpecialPower", "press Attack");
        Assert.InRange(Hit(enemy), damage * powerFactor, damage * powerFactor + 1f);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(PlayableCharacter.Knight)]
    [InlineData(PlayableCharacter.Ranger)]
    [InlineData(PlayableCharacter.Wizard)]
    [InlineData(PlayableCharacter.Necromancer)]
    [InlineData(PlayableCharacter.Warrior)]
    public void ThrowsTheSelectedWeaponFromThePoolWithACooldownUntilNoneIsLeft(PlayableCharacter character)
    {
        // The bombs go into the second inventory slot at the main menu, before NewGame, so the run
        // starts with them. Copy keeps the table entry unchanged when the quantity is set.
        Play.ToMainMenu();
        var bombs = InventoryManager.Instance.weaponList.Find(w => w.weaponType == WeaponItemType.FireBomb).Copy();
        bombs.quantity = 2;
        InventoryManager.Instance.InventorySlots[1].InventoryItem = bombs;
        var hero = Play.NewGame(character);
        GameManager.Instance.StopAllSpawnings();
        WalkLeft();
        var enemy = Enemy(hero.transform.position.x - 3f);

        // QuickSlot2 picks that slot, and one throw leaves one bomb.
        Play.Do("tap QuickSlot2", "press Throw");
        Assert.Equal(1, Thrown());
        Assert.Equal(SoundFxManager.Instance.audioClips.throwableWeaponSalto, SoundFxManager.Instance.audioSource.LastOneShot);
        Assert.Equal(1, hero.currentThrowableWeapon.Quantity);
        // Throw damage is 100 × (1 + 0.1 × Damage), so the Knight's 5 gives 150.
        float damage = 100f * (1f + 0.1f * hero.CharacterAttributes.Damage);
        Assert.InRange(Hit(enemy), damage, damage + 1f);
        Assert.True(enemy.fireEffect.isPlaying);
        Assert.Equal(0, Thrown());

        // A throw right after the hit is refused by the cooldown and spends nothing. After 0.3 s
        // the last bomb goes and the emptied slot is cleared; Throw then throws nothing.
        Play.Do("press Throw");
        Assert.Equal(1, hero.currentThrowableWeapon.Quantity);
        Play.Do("wait 0.3", "press Throw", "wait 0.5");
        Assert.Equal(0, hero.currentThrowableWeapon.Quantity);
        Assert.Null(InventoryManager.Instance.InventorySlots[1].InventoryItem);
        Play.Do("press Throw");
        Assert.Equal(0, Thrown());
        Assert.Empty(Engine.Exceptions);
    }

    [Theory]
    [InlineData(PlayableCharacter.Knight, "SwordWaveProjectileController", "Throw", 50f)]
    [InlineData(PlayableCharacter.Ranger, "NinjaShurikenController", "Throw", 50f)]
    [InlineData(PlayableCharacter.Wizard, "WizardElementalBallController", "Attack", 30f)]
    [InlineData(PlayableCharacter.Necromancer, "NecromancerBurningSkullController", "Throw", 50f)]
    [InlineData(PlayableCharacter.Warrior, "WarriorMonsterProjectileController", "Throw", 50f)]
    public void SpecialPowerSpendsSoulFiresTheHerosProjectileLastsThenCoolsDown(PlayableCharacter character, string projectile, string action, float damagePerMagic)
    {
        var hero = Start(character);
        // A second copy, as a scene that holds the hero brings, goes at once; the first keeps its pool.
        hero.StartCoroutine(hero.RunDelayedCoroutine(0f, () => Object.Instantiate(hero.transform.parent.gameObject)));
        var touch = TouchItemStateController.Instance;
        var attackIcon = touch.attackButton.image.sprite;
        // Without souls the power does not start.
        Play.Do("press SpecialPower");
        Assert.False(hero.AnimatorBase.IsSpecialPowerActive);

        hero.TransferSouls(1000f);
        Play.Do("wait 2");
        float soul = hero.CharacterProperties.Soul, start = Time.time;
        Play.Do("press SpecialPower");
        Assert.True(hero.AnimatorBase.IsSpecialPowerActive);
        // Starting the power takes its cost from the soul, swaps the attack button's icon and
        // disables the special-power button.
        Assert.Equal(soul - hero.specialPowerProperties.cost, hero.CharacterProperties.Soul);
        Assert.NotSame(attackIcon, touch.attackButton.image.sprite);
        Assert.False(touch.specialPowerButton.interactable);

        if (character == PlayableCharacter.Ranger)
        {
            // During the power the Ranger's attack is a dash. Input is off at 0.25 s and back by
            // 0.5 s, the hero moves 7 to 9 units, and a poison pot dropped right after leaves
            // health unchanged.
            float x = hero.transform.position.x;
            Play.Do("press Attack", "wait 0.25");
            Assert.False(hero.GetComponent<PlayerInputController>().enabled);
            Play.Do("wait 0.25");
            Assert.True(hero.GetComponent<PlayerInputController>().enabled);
            Assert.InRange(hero.transform.position.x - x, 7f, 9f);
            float health = hero.CharacterProperties.Health;
            Drop(hero, GameManager.POISON_POT_TAG);
            Assert.Equal(health, hero.CharacterProperties.Health);
        }
        // The enemy stands 4 units to the right. The power's projectile must deal damagePerMagic ×
        // Magic with 2 of slack, which is 50 for the Knight's Magic 1. The Wizard fires it with
        // Attack and the others with Throw.
        var enemy = Enemy(hero.transform.position.x + 4f);
        Play.Do("press " + action);
        Play.Until(() => Object.FindObjectOfType<PlayerProjectileController>(), 0.5f);
        Assert.Equal(projectile, Object.FindObjectOfType<PlayerProjectileController>().GetType().Name);
        Assert.InRange(Hit(enemy), damagePerMagic * hero.CharacterAttributes.Magic, damagePerMagic * hero.CharacterAttributes.Magic + 2f);
        if (character == PlayableCharacter.Wizard)
        {
            // For the Wizard, a throw during the power also freezes the enemy.
            Play.Do("press Throw", "wait 0.5");
            Assert.True(enemy.iceEffect.isPlaying);
        }

        // The power lasts its duration, within 0.1 s of its start, and then restores the attack
        // icon. An immediate second press is refused until coolDown has passed.
        Play.Until(() => !hero.AnimatorBase.IsSpecialPowerActive, 10f);
        Assert.Equal(hero.specialPowerProperties.duration, Time.time - start, 0.1);
        Assert.Same(attackIcon, touch.attackButton.image.sprite);
        Play.Do("press SpecialPower");
        Assert.False(hero.AnimatorBase.IsSpecialPowerActive);
        Play.Do("wait " + hero.specialPowerProperties.coolDown, "press SpecialPower");
        Assert.True(hero.AnimatorBase.IsSpecialPowerActive);
        if (character == PlayableCharacter.Ranger)
        {
            // The power runs out in the 0.5 s after a dash, while attacks are still held; it ends then.
            Play.Do("wait " + (hero.specialPowerProperties.duration - 0.7f), "press Attack", "wait 1");
            Assert.False(hero.AnimatorBase.IsSpecialPowerActive);
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PickupsAreTakenByTouch()
    {
        var hero = Start(PlayableCharacter.Knight);
        var properties = hero.CharacterProperties;
        int coins = CurrencyManager.Instance.Coins;
        // A large coin pulled from its pool and placed over the hero is taken on touch. It adds
        // COIN_LARGE_VALUE to the coins and to the screen's coin line.
        GameManager.Instance.CoinPoolLarge.Pull().GameObject.transform.position = hero.transform.position + Vector3.up;
        Play.Do("wait 0.1");
        Assert.Equal(coins + CoinController.COIN_LARGE_VALUE, CurrencyManager.Instance.Coins);
        Assert.Contains("Coins: " + CurrencyManager.Instance.Coins, Program.Screen());

        // From full health, the poison pot halves health. The health pot then adds a quarter of
        // the maximum, taking health from 0.5 to 0.75 of it, and the experience pot gives a
        // quarter of the exp needed.
        Assert.False(Drop(hero, GameManager.POISON_POT_TAG));
        Assert.Equal(properties.HealthMax * 0.5f, properties.Health);
        Play.Do("wait 1");
        Assert.False(Drop(hero, GameManager.HEALTH_POT_TAG));
        Assert.Equal(properties.HealthMax * 0.75f, properties.Health);
        Assert.False(Drop(hero, GameManager.EXPERIENCE_POT_TAG));
        Assert.Equal(hero.PlayerExpInfo.RequiredExp * 0.25f, hero.PlayerExpInfo.Exp);

        float speed = hero.PlatformBehaviour.MoveSpeed;
        // The speed boost adds 5, and the invulnerability orb makes a poison pot harmless. Both
        // have worn off after 10 s.
        Drop(hero, GameManager.SPEED_BOOST_TAG);
        Assert.Equal(speed + 5f, hero.PlatformBehaviour.MoveSpeed);
        Drop(hero, GameManager.INVULNERABILITY_ORB_TAG);
        Assert.True(hero.invulnerabilityController.IsInvulnerabilityActive);
        Drop(hero, GameManager.POISON_POT_TAG);
        Assert.Equal(properties.HealthMax * 0.75f, properties.Health);
        Play.Do("wait 10");
        Assert.Equal(speed, hero.PlatformBehaviour.MoveSpeed);
        Assert.False(hero.invulnerabilityController.IsInvulnerabilityActive);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void LevelUpLocksTheHeroShowsTheShaftThenThePickedAttributeRaisesItsStats()
    {
        var hero = Start(PlayableCharacter.Knight);
        WalkLeft();
        Enemy(hero.transform.position.x - 1f, health: 1f);
        // An enemy with 1 health dies to one hit and gives its 60 soul as experience. Two pots
        // each add 25, a quarter of the 100 needed at level 1. That makes 60 + 25 + 25 = 110, so
        // the hero reaches level 2 with 10 left over, and the next level needs 100 ×
        // GENERIC_EXP_FACTOR.
        Play.Do("press Attack", "wait 1");
        Assert.Equal(60f, hero.PlayerExpInfo.Exp);
        Drop(hero, GameManager.EXPERIENCE_POT_TAG);
        Drop(hero, GameManager.EXPERIENCE_POT_TAG);
        Assert.Equal(2, hero.PlayerExpInfo.Level);
        Assert.Equal(10f, hero.PlayerExpInfo.Exp, 3);
        Assert.Equal(100f * GameManager.GENERIC_EXP_FACTOR, hero.PlayerExpInfo.RequiredExp, 3);
        // While the level-up is pending, the in-game menu is locked and the hero neither moves nor
        // takes poison damage.
        Assert.True(ScreenGaugesController.Instance.InGameMenuLocked);
        float x = hero.transform.position.x, health = hero.CharacterProperties.Health;
        Play.Do("axis 1", "wait 0.5", "axis 0");
        Drop(hero, GameManager.POISON_POT_TAG);
        Assert.Equal((x, health), (hero.transform.position.x, hero.CharacterProperties.Health));

        // Half a second later the game pauses on the stats panel, whose second attribute shows the
        // Knight's Health 5.
        Play.Do("wait 0.5");
        var stats = hero.GaugeController.statsPanelController;
        Assert.Equal(0f, Time.timeScale);
        Assert.True(stats.gameObject.activeSelf);
        Assert.Equal("2", stats.levelNumberText.text);
        Assert.Equal("5", stats.attributeControllerList[1].attributeText.text);
        // Picking Health raises it to 6 and refills the hero. Max health follows 100 + 50 ×
        // Health, so 350 becomes 400; play then resumes and the hero can move again.
        Play.Do("tap Health", "wait 1.5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(stats.gameObject.activeSelf);
        Assert.Equal(6, hero.CharacterAttributes.Health);
        Assert.Equal((400f, 400f), (hero.CharacterProperties.HealthMax, hero.CharacterProperties.Health));
        Assert.False(ScreenGaugesController.Instance.InGameMenuLocked);
        Play.Do("axis 1", "wait 0.5");
        Assert.True(hero.transform.position.x > x);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHeroFromItsSaveComesBackAtItsLevelAndAnotherPickKeepsItsHealth()
    {
        Play.ToMainMenu();
        GamePlayObserver.Instance.IsTutorialPlayed = true;
        SaveManager.SaveCharacter(new HeroSaveDataInfo(PlayableCharacter.Knight) { IsLocked = false, Level = 3, Damage = 7, Health = 6, Magic = 2, Speed = 4 });
        // Start, World1, then OK in the chooser starts the Knight from its save. The Until waits
        // up to 5 s for the hero to exist and land.
        Play.Do("press UiOk", "tap World1", "wait 0.2", "press UiOk");
        Play.Until(() => GameManager.Instance.PlayerInfo.PlayerController && GameManager.Instance.PlayerInfo.PlayerController.PlatformBehaviour.IsGrounded, 5f);
        var hero = GameManager.Instance.PlayerInfo.PlayerController;
        GameManager.Instance.StopAllSpawnings();
        // Level 3 needs 121 exp. Health 6 gives 400 max health, Damage 7 gives 450 damage, and
        // Speed 4 gives a move speed of 12.
        Assert.Equal((3, 121f), (hero.PlayerExpInfo.Level, hero.PlayerExpInfo.RequiredExp));
        Assert.Equal((400f, 450f, 12f), (hero.CharacterProperties.HealthMax, hero.CharacterProperties.Damage, hero.PlatformBehaviour.MoveSpeed));

        WalkLeft();
        // The poison halves health to 200. The kill's 150 soul passes the 121 needed, giving level
        // 4 with 29 left over. Picking Damage raises damage from 450 to 500 but leaves health at
        // 200.
        Drop(hero, GameManager.POISON_POT_TAG);
        Enemy(hero.transform.position.x - 1f, health: 1f, soul: 150f);
        Play.Do("press Attack", "wait 2", "tap Damage", "wait 1.5");
        Assert.Equal((4, 29f), (hero.PlayerExpInfo.Level, hero.PlayerExpInfo.Exp));
        Assert.Equal((500f, 200f), (hero.CharacterProperties.Damage, hero.CharacterProperties.Health));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AHitGivesASecondOfImmunityAndAtZeroHealthTheHeroDiesUnlessCheatsAreOn()
    {
        var hero = Start(PlayableCharacter.Knight);
        WalkLeft();
        // The enemy stands on the hero and deals 100 per hit. Health drops from 350 to 250 at
        // once, holds there for the next 0.8 s, and falls to 150 once the second has passed.
        var enemy = Enemy(hero.transform.position.x, damage: 100f);
        Play.Do("wait 0.1");
        Assert.Equal(250f, hero.CharacterProperties.Health);
        Play.Do("wait 0.8");
        Assert.Equal(250f, hero.CharacterProperties.Health);
        Play.Do("wait 0.3");
        Assert.Equal(150f, hero.CharacterProperties.Health);

        // With cheats on, 2.5 s of hits empty the health without killing the hero. Turning cheats
        // off lets the death happen within the next 0.1 s.
        Play.Do("tap Cheats", "wait 2.5");
        Assert.Equal(0f, hero.CharacterProperties.Health);
        Assert.False(hero.AnimatorBase.IsDead);

        int deaths = GamePlayObserver.Instance.TotalPlayerDeathCount;
        Play.Do("tap Cheats", "wait 0.1");
        // The death is counted once, plays its effect and takes away input and the touch controls.
        // The hero object is destroyed within 2 s.
        Assert.True(hero.AnimatorBase.IsDead);
        Assert.Equal(deaths + 1, GamePlayObserver.Instance.TotalPlayerDeathCount);
        Assert.True(hero.deathEffect.isPlaying);
        Assert.False(hero.GetComponent<PlayerInputController>().enabled);
        Assert.False(TouchItemStateController.Instance.gameObject.activeSelf);
        Play.Do("wait 2");
        Assert.False(hero);
        Assert.Empty(Engine.Exceptions);
    }
}
