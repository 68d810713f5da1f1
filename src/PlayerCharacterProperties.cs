/// <summary>
/// Holds a player's current health, soul and damage, with the base constants that the stat formulas
/// in PlayerController add to.
/// </summary>
public class PlayerCharacterProperties
{
    public const float HEALTH_BASE = 100f;
    public const float SOUL_BASE = 100f;
    public const float DAMAGE_BASE = 100f;
    public const float SPEED_BASE = 10f;

    public float Health { get; set; }
    public float HealthMax { get; set; }
    public float HealthMaxTemp { get; set; }
    public float Soul { get; set; }
    public float SoulMax { get; set; }
    public float SoulMaxTemp { get; set; }
    public float Damage { get; set; }
}
