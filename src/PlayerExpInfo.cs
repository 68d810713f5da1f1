using System;
using UnityEngine;

/// <summary>
/// Experience and level of a hero. Each level needs GENERIC_EXP_FACTOR times the experience of the
/// one before: level 1 needs 100, level 2 needs 110, level 3 needs 121.
/// </summary>
public class PlayerExpInfo
{
    public const float BASE_REQUIRED_EXP = 100f;

    private readonly PlayerController owner;
    private readonly Action onLevelUp;

    /// <summary>
    /// A hero started from its save comes back at its saved level; otherwise it starts at
    /// startingLevel, with no experience toward the next level.
    /// </summary>
    public PlayerExpInfo(PlayerController owner, Action onLevelUp, int startingLevel)
    {
        this.owner = owner;
        this.onLevelUp = onLevelUp;

        PlayerInfo playerInfo = GameManager.Instance.PlayerInfo;
        Level = playerInfo != null && playerInfo.HeroSaveDataInfo != null ? playerInfo.HeroSaveDataInfo.Level : startingLevel;
        RequiredExp = BASE_REQUIRED_EXP * Mathf.Pow(GameManager.GENERIC_EXP_FACTOR, Level - 1);
    }

    public int Level { get; private set; }

    public float Exp { get; private set; }

    public float RequiredExp { get; private set; }

    /// <summary>
    /// Reaching the required amount raises the level once and keeps the excess; no second level-up
    /// starts while one is still running, the excess waits for the next gain.
    /// </summary>
    public void AddExp(float amount)
    {
        Exp += amount;

        if (Exp >= RequiredExp && !owner.IsLevelingUp)
        {
            Exp -= RequiredExp;
            Level++;
            RequiredExp *= GameManager.GENERIC_EXP_FACTOR;

            onLevelUp();
        }
        else
        {
            owner.GaugeController.UpdateExp();
        }
    }
}
