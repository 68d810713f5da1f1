/// <summary>
/// Crystal count with underlying values 0, 1 and 2 for One to Three.
/// </summary>
public enum LevelCrystalCount
{
    One, Two, Three
}
