using UnityEngine;

/// <summary>
/// Used for holding information of enemies that are going to be spawned in Level_Template.
/// </summary>
internal struct EnemySpawnPointInfo
{
    public Vector3 position;
    public Direction direction;
}

/// <summary>
/// Hold necessary information of an item that held in Inventory.
/// </summary>
[System.Serializable]
public struct CollectibleWeaponInfo
{
    public WeaponItemType throwableWeapon;
    public GameObject weaponPrefab;
    public bool selfDamage;
    public Element element;
    /// <summary>
    /// A float, unlike the integer Quantity used for inventory items.
    /// </summary>
    public float count;
    public float positionAngle;

    public string description;
}

/// <summary>
/// Hold the necessary variables that might change depends on in game chosen difficulty.
/// </summary>
internal struct CurrentLevelDifficulty
{
	public float healthFactor;
	public float soulFactor;
	public float damageFactor;
	public float coinFactor;
	public float walkSpeedFactor;
}

/// <summary>
/// The attribute is placed before the doc comment, so the summary may not attach to the struct.
/// </summary>
[System.Serializable]
/// <summary>
/// Encapsulate damage related information together.
/// </summary>
public struct DamageInfo
{
	public float amount;
	public Element element;
	public GameObject damageSource;

	public string tag;
}
