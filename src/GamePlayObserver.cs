/*
 * Keeps game-wide play statistics in one instance: running totals, world-completion flags,
 * per-character records and a tally for the current level. Start creates one PlayerStats entry per
 * playable character. The Increase and Write methods find the entry for a character and bump both
 * its own counter and the matching total. WriteDeadEnemyInfo feeds CollectCurrentLevelEnemyInfo
 * first, then records souls and per-enemy kill counts on the character. A repeat kill of one enemy
 * type can start a coroutine that watches that shared counter for further kills within a time
 * window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GamePlayObserver : CustomMonoBehaviour
{
    /// <summary>
    /// Holds the running kill-watch coroutine; non-null means one is active, so WriteDeadEnemyInfo
    /// starts no second one.
    /// </summary>
    private Coroutine checkCoroutine;
    private static GamePlayObserver instance;
    /// <summary>
    /// One entry per playable character, filled in Start; lookups made before Start find nothing.
    /// </summary>
    private List<PlayerStats> playerStatsList = new List<PlayerStats>();
    /// <summary>
    /// Per-level tally, created here so its victim list exists before the first kill.
    /// </summary>
    private CurrentLevelRankInfo currentLevelRankInfo = new CurrentLevelRankInfo();

    #region Properties

    public CurrentLevelRankInfo CurrentLevelRankInfo { get { return currentLevelRankInfo; } }
    public int TotalSoulCount { get; set; }
    public int TotalKilledEnemyCount { get; set; }
    public int TotalCollectedPeacePotCount { get; set; }
    public int TotalPlayerDeathCount { get; set; }
    public int TotalEnemyKilledUsingSpecialPowerCount { get; set; }
    public int TotalPlayerResurrectedCount { get; set; }
    public int TotalSavedLightStoneCount { get; set; }
    public int TotalSpecialPowerUsageCount { get; set; }

    public bool ReaperGotReaped { get; set; }
    public bool FirstCompleteSingleMode { get; set; }
    public bool FirstCompleteCoopMode { get; set; }
    public bool IsWorld1Complete { get; set; }
    public bool IsWorld2Complete { get; set; }
    public bool IsWorld3Complete { get; set; }
    public bool IsWorld4Complete { get; set; }
    public bool IsWorld5Complete { get; set; }

    public bool IsTutorialPlayed { get; set; }

    #endregion

    #region Singleton

    public static GamePlayObserver Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton; later ones leave it unchanged.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        playerStatsList.Add(new PlayerStats { PlayableCharacter = PlayableCharacter.Knight });
        playerStatsList.Add(new PlayerStats { PlayableCharacter = PlayableCharacter.Necromancer });
        playerStatsList.Add(new PlayerStats { PlayableCharacter = PlayableCharacter.Wizard });
        playerStatsList.Add(new PlayerStats { PlayableCharacter = PlayableCharacter.Ranger });
        playerStatsList.Add(new PlayerStats { PlayableCharacter = PlayableCharacter.Warrior });
    }

    #endregion

    #region Public Methods

    public void CheckWorldCompletionStatus()
    {
        // Only the last level of a world marks completion; WorldIndex 0 to 4 maps to worlds 1 to
        // 5, and any other index sets no flag.
        if (LevelManager.Instance.IsThisLastLevelOfTheWorld)
        {
            switch (LevelManager.Instance.WorldIndex)
            {
                case 0:
                    IsWorld1Complete = true;
                    break;
                case 1:
                    IsWorld2Complete = true;
                    break;
                case 2:
                    IsWorld3Complete = true;
                    break;
                case 3:
                    IsWorld4Complete = true;
                    break;
                case 4:
                    IsWorld5Complete = true;
                    break;
            }
        }
    }

    public void WriteCollectibleWeaponInfo(PlayerController playerController, CollectibleWeaponInfo collectibleWeapon)
    {
        var playerStats = playerStatsList.Find(playerStat => playerStat.PlayableCharacter == playerController.playableCharacter);
        // Both the weapon list and each element list start null and are created on first use.
        if (playerStats.WeaponList != null)
        {
            // Counts are keyed by weapon type, then by element, e.g. a second fire pickup of one
            // weapon type raises that element's NumberOfCollected from 1 to 2.
            var weaponInfo = playerStats.WeaponList.Find(weapon => weapon.weaponType == collectibleWeapon.throwableWeapon);
            if (weaponInfo == null)
            {
                playerStats.WeaponList.Add(new WeaponInfo { weaponType = collectibleWeapon.throwableWeapon, WeaponELementTypeList = new List<WeaponElementType> { new WeaponElementType { element = collectibleWeapon.element, NumberOfCollected = 1 } } });
            }
            else
            {
                if (weaponInfo.WeaponELementTypeList != null)
                {
                    var elementType = weaponInfo.WeaponELementTypeList.Find(weaponElementType => weaponElementType.element == collectibleWeapon.element);
                    if (elementType != null)
                        elementType.NumberOfCollected++;
                    else
                        weaponInfo.WeaponELementTypeList.Add(new WeaponElementType { element = collectibleWeapon.element, NumberOfCollected = 1 });
                }
                else
                {
                    weaponInfo.WeaponELementTypeList = new List<WeaponElementType>();
                    weaponInfo.WeaponELementTypeList.Add(new WeaponElementType { element = collectibleWeapon.element, NumberOfCollected = 1 });
                }
            }
        }
        else
        {
            WeaponInfo weaponInfo = new WeaponInfo { weaponType = collectibleWeapon.throwableWeapon };
            weaponInfo.WeaponELementTypeList = new List<WeaponElementType>();
            weaponInfo.WeaponELementTypeList.Add(new WeaponElementType { element = collectibleWeapon.element, NumberOfCollected = 1 });
            playerStats.WeaponList = new List<WeaponInfo>();
            playerStats.WeaponList.Add(weaponInfo);
        }
    }

    public void WriteDeadEnemyInfo(PlayableCharacter playableCharacter, bool isSpecialPowerActive, EnemyProperties enemyProperties)
    {
        // This bumps TotalKilledEnemyCount and the level tally before the character's record is
        // touched.
        CollectCurrentLevelEnemyInfo(isSpecialPowerActive, enemyProperties);

        PlayerStats playerStats = playerStatsList.Find(playerStat => playerStat.PlayableCharacter == playableCharacter);
        // Souls add here unrounded, while CollectCurrentLevelEnemyInfo adds the rounded value to
        // its totals.
        playerStats.CollectedSouls += enemyProperties.Soul;
        if (playerStats.VictimList != null)
        {
            var victimInfo = playerStats.VictimList.Find(victim => victim.victimName == enemyProperties.Name);
            if (victimInfo == null)
            {
                // numberOfDeaths is wrapped in RefValue so the coroutine sees later increments to
                // this same counter.
                playerStats.VictimList.Add(new VictimInfo { victimName = enemyProperties.Name, numberOfDeaths = new RefValue<int>(1) });
            }
            else
            {
                victimInfo.numberOfDeaths.Value++;
                // Only one watch runs at a time; any repeat kill while one runs starts nothing
                // new.
                if (checkCoroutine == null)
                {
                    // No completion action is passed, so the watch only waits and then clears
                    // checkCoroutine.
                    checkCoroutine = StartCoroutine(CheckChangesInDuration(victimInfo.numberOfDeaths, 3, 40f));
                }
            }
        }
        else
        {
            playerStats.VictimList = new List<VictimInfo>();
            playerStats.VictimList.Add(new VictimInfo { victimName = enemyProperties.Name, numberOfDeaths = new RefValue<int>(1) });
        }
    }

    public void CollectCurrentLevelEnemyInfo(bool isSpecialPowerActive, EnemyProperties enemyProperties)
    {
        // Soul is rounded to the nearest int for the level and global totals, e.g. 2.6 becomes 3.
        currentLevelRankInfo.CurrentLevelTotalSoul += Mathf.RoundToInt(enemyProperties.Soul);
        TotalKilledEnemyCount++;
        if (isSpecialPowerActive)
        {
            TotalEnemyKilledUsingSpecialPowerCount++;
        }

        int soulCount = Mathf.RoundToInt(enemyProperties.Soul);
        // TotalSoulCount saturates at 1,000,000, e.g. 999,990 plus 25 stores 1,000,000 instead of
        // 1,000,015.
        if (TotalSoulCount + soulCount <= 1000000)
        {
            TotalSoulCount += soulCount;
        }
        else
        {
            TotalSoulCount = 1000000;
        }

        LevelVictimsInfo levelVictimInfo = currentLevelRankInfo.VictimList.Find(victimInfo => victimInfo.victimName == enemyProperties.Name);
        if (levelVictimInfo != null)
        {
            // The sprite is overwritten on every kill of this enemy name, so the entry shows the
            // latest sprite.
            levelVictimInfo.sprite = enemyProperties.Sprite;
            levelVictimInfo.numberOfDeaths++;
        }
        else
        {
            currentLevelRankInfo.VictimList.Add(new LevelVictimsInfo { victimName = enemyProperties.Name, sprite = enemyProperties.Sprite, numberOfDeaths = 1 });
        }
    }

    PlayerStats GetPlayerStats(PlayerController playerController)
    {
        // Returns null when no entry matches, so the Increase methods below need the entries Start
        // creates.
        return playerStatsList.Where(x => x.PlayableCharacter == playerController.playableCharacter).FirstOrDefault();
    }

    public void IncreaseDeathCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).DeathCount++;
        TotalPlayerDeathCount++;
    }

    public void IncreaseKilledByMagicCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).KilledByMagicCount++;
        TotalEnemyKilledUsingSpecialPowerCount++;
    }

    public void IncreasePeacePotCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).PeacePotCount++;
        TotalCollectedPeacePotCount++;
    }

    public void IncreaseResurrectedCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).ResurrectedCount++;
        TotalPlayerResurrectedCount++;
    }

    public void IncreaseSpecialPowerUsageCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).SpecialPowerUsageCount++;
        TotalSpecialPowerUsageCount++;
    }

    public void IncreaseEnemyKillCount(PlayerController playerController)
    {
        // CollectCurrentLevelEnemyInfo also increments TotalKilledEnemyCount, so both paths feed
        // the same total.
        GetPlayerStats(playerController).EnemyKillCount++;
        TotalKilledEnemyCount++;
    }

    public void IncreaseSavedLightStoneCount(PlayerController playerController)
    {
        GetPlayerStats(playerController).SavedLightStoneCount++;
        TotalSavedLightStoneCount++;
    }

    #endregion

    #region Coroutine

    IEnumerator CheckChangesInDuration(RefValue<int> valueToObserve, int numberOfChangesExpected, float timeSpanToObserve, Action completedAction = null)
    {
        // The baseline already includes the kill that started the watch, so with
        // numberOfChangesExpected 3 a counter at 2 must reach 5.
        int initialValue = valueToObserve.Value;
        float time = 0.0f;
        int delta = 0;
        do
        {
            // Time is summed from frame deltas, so the window follows scaled game time.
            time += Time.deltaTime;
            delta = valueToObserve.Value - initialValue;
            yield return null;
        } while (time < timeSpanToObserve && delta < numberOfChangesExpected);

        // The loop ends on timeout or on reaching the count; only reaching the count runs
        // completedAction.
        if (delta >= numberOfChangesExpected)
        {
            if (completedAction != null)
            {
                completedAction();
            }
        }
        // Clearing the handle lets the next repeat kill start a new watch.
        checkCoroutine = null;
    }
    #endregion
}

/// <summary>
/// Per-character record; VictimList and WeaponList stay null until the first kill or pickup creates
/// them.
/// </summary>
public class PlayerStats
{
    public PlayableCharacter PlayableCharacter { get; set; }
    public List<VictimInfo> VictimList { get; set; }
    public List<WeaponInfo> WeaponList { get; set; }
    public float CollectedSouls { get; set; }
    public int KilledByMagicCount { get; set; }
    public int SpecialPowerUsageCount { get; set; }
    public int EnemyKillCount { get; set; }
    public int DeathCount { get; set; }
    public int ResurrectedCount { get; set; }
    public int PeacePotCount { get; set; }
    public int SavedLightStoneCount { get; set; }
}

public class CurrentLevelRankInfo
{
    public CurrentLevelRankInfo()
    {
        VictimList = new List<LevelVictimsInfo>();
    }
    public List<LevelVictimsInfo> VictimList { get; set; }
    public int CurrentLevelTotalSoul { get; set; }
}

public class LevelVictimsInfo
{
    public string victimName;
    public int numberOfDeaths;
    public Sprite sprite;
}

public class VictimInfo
{
    public string victimName;
    public RefValue<int> numberOfDeaths;
}

public class WeaponInfo
{
    public WeaponItemType weaponType;
    public List<WeaponElementType> WeaponELementTypeList { get; set; }
}

public class WeaponElementType
{
    public Element element;
    public int NumberOfCollected { get; set; }
}

/// <summary>
/// Wraps a value type in a class so several holders share one mutable value; the kill-watch
/// coroutine reads a counter this way while WriteDeadEnemyInfo keeps incrementing it.
/// </summary>
public class RefValue<T>
    where T : struct
{
    T innerValue;

    public RefValue(T value)
    {
        innerValue = value;
    }

    public T Value
    {
        get
        {
            return innerValue;
        }

        set
        {
            innerValue = value;
        }
    }
}
