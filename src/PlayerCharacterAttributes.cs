/// <summary>
/// Default Starting values per Character
/// </summary>
public class PlayerCharacterAttributes
{
    /// <summary>
    /// Selects which one of the four stats UpgradeAttribute raises by one.
    /// </summary>
    public enum PlayerAttributeType
    {
        Damage,
        Health,
        Magic,
        Speed,
    }

    /// <summary>
    /// These per-class base stats are used only when no saved hero data exists. Each class's four
    /// values sum to 13: Knight 5+5+1+2, Ranger 3+3+1+6, Wizard 1+2+9+1, Necromancer 3+2+6+2,
    /// Warrior 4+3+1+5.
    /// </summary>
    private const int KNIGHT_BASE_DAMAGE   = 5;
    private const int KNIGHT_BASE_HEALTH   = 5;
    private const int KNIGHT_BASE_MAGIC    = 1;
    private const int KNIGHT_BASE_SPEED    = 2;

    private const int RANGER_BASE_DAMAGE   = 3;
    private const int RANGER_BASE_HEALTH   = 3;
    private const int RANGER_BASE_MAGIC    = 1;
    private const int RANGER_BASE_SPEED    = 6;

    private const int WIZARD_BASE_DAMAGE   = 1;
    private const int WIZARD_BASE_HEALTH   = 2;
    private const int WIZARD_BASE_MAGIC    = 9;
    private const int WIZARD_BASE_SPEED    = 1;

    private const int NECROMANCER_BASE_DAMAGE   = 3;
    private const int NECROMANCER_BASE_HEALTH   = 2;
    private const int NECROMANCER_BASE_MAGIC    = 6;
    private const int NECROMANCER_BASE_SPEED    = 2;

    private const int WARRIOR_BASE_DAMAGE   = 4;
    private const int WARRIOR_BASE_HEALTH   = 3;
    private const int WARRIOR_BASE_MAGIC    = 1;
    private const int WARRIOR_BASE_SPEED    = 5;

    public int Damage { get; private set; }
    public int Health { get; private set; }
    public int Magic { get; private set; }
    public int Speed { get; private set; }

    /// <summary>
    /// These flags tell whether the most recent UpgradeAttribute call raised Health or Magic. Every
    /// call clears them first, so they never describe an older upgrade.
    /// </summary>
    public bool IsHealthUpgraded { get; private set; }
    public bool IsMagicUpgraded { get; private set; }

    /// <summary>
    /// Saved hero data wins whenever both PlayerInfo and its HeroSaveDataInfo are non-null, and
    /// playableCharacter is then ignored. A character value that matches no case leaves all four
    /// stats at 0.
    /// </summary>
    public PlayerCharacterAttributes(PlayableCharacter playableCharacter)
    {
        if (GameManager.Instance.PlayerInfo != null && GameManager.Instance.PlayerInfo.HeroSaveDataInfo != null)
        {
            HeroSaveDataInfo heroSaveDataInfo = GameManager.Instance.PlayerInfo.HeroSaveDataInfo;
            Damage = heroSaveDataInfo.Damage;
            Health = heroSaveDataInfo.Health;
            Magic = heroSaveDataInfo.Magic;
            Speed = heroSaveDataInfo.Speed;
        }
        else
        {
            switch (playableCharacter)
            {
                case PlayableCharacter.Knight:
                    Damage = KNIGHT_BASE_DAMAGE;
                    Health = KNIGHT_BASE_HEALTH;
                    Magic = KNIGHT_BASE_MAGIC;
                    Speed = KNIGHT_BASE_SPEED;
                    break;
                case PlayableCharacter.Ranger:
                    Damage = RANGER_BASE_DAMAGE;
                    Health = RANGER_BASE_HEALTH;
                    Magic = RANGER_BASE_MAGIC;
                    Speed = RANGER_BASE_SPEED;
                    break;
                case PlayableCharacter.Wizard:
                    Damage = WIZARD_BASE_DAMAGE;
                    Health = WIZARD_BASE_HEALTH;
                    Magic = WIZARD_BASE_MAGIC;
                    Speed = WIZARD_BASE_SPEED;
                    break;

                case PlayableCharacter.Necromancer:
                    Damage = NECROMANCER_BASE_DAMAGE;
                    Health = NECROMANCER_BASE_HEALTH;
                    Magic = NECROMANCER_BASE_MAGIC;
                    Speed = NECROMANCER_BASE_SPEED;
                    break;

                case PlayableCharacter.Warrior:
                    Damage = WARRIOR_BASE_DAMAGE;
                    Health = WARRIOR_BASE_HEALTH;
                    Magic = WARRIOR_BASE_MAGIC;
                    Speed = WARRIOR_BASE_SPEED;
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the four stats directly, bypassing both saved data and the class table.
    /// </summary>
    public PlayerCharacterAttributes(
        int damageBase,
        int healthBase,
        int magicBase,
        int speedBase)
    {
        Damage = damageBase;
        Health = healthBase;
        Magic = magicBase;
        Speed = speedBase;
    }

    /// <summary>
    /// Raises exactly one stat by one. Both flags are cleared before the switch, so a Damage
    /// upgrade after a Health upgrade leaves IsHealthUpgraded false. An enum value with no case
    /// still clears both flags but changes no stat.
    /// </summary>
    public void UpgradeAttribute(PlayerAttributeType playerAttributeType)
    {
        IsHealthUpgraded = false;
        IsMagicUpgraded = false;

        switch (playerAttributeType)
        {
            case PlayerAttributeType.Damage:
                Damage++;
                break;
            case PlayerAttributeType.Health:
                IsHealthUpgraded = true;
                Health++;
                break;
            case PlayerAttributeType.Magic:
                IsMagicUpgraded = true;
                Magic++;
                break;
            case PlayerAttributeType.Speed:
                Speed++;
                break;
        }
    }

    /// <summary>
    /// Replaces all four stats but leaves both upgrade flags as they were.
    /// </summary>
    public void OverrideAttributes(int damage, int health, int magic, int speed)
    {
        Damage = damage;
        Health = health;
        Magic = magic;
        Speed = speed;
    }
}
