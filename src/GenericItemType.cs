/// <summary>
/// Generic item kinds; SaveManager stores a member as a byte, so reordering members changes what
/// existing saves load as.
/// </summary>
public enum GenericItemType
{
	HealthPotion, InvulnerabilityOrb, SpeedBoost
}
