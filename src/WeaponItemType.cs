/// <summary>
/// Weapon kinds saved as bytes; Sickle = 4 skips 3, so Shuriken is 5, Sledgehammer 6 and FireBomb
/// 7.
/// </summary>
public enum WeaponItemType
{
	Sword, Axe, Spear, Sickle = 4, Shuriken, Sledgehammer, FireBomb
}
