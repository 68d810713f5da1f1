/*
 * Owns the projectile poolers for the per-hero special-power previews. Each enable creates five
 * poolers, one per prefab, parented to this transform, and each disable destroys them. The preview
 * children two levels down read their pooler from the matching property.
 */
using UnityEngine;

public class SpecialPowerInfoPanelController : CustomMonoBehaviour
{
    [Header("Projectile prefabs:")]
    public GameObject swordWavePrefab;
    public GameObject shurikenPrefab;
    public GameObject burningSkullPrefab;
    public GameObject elementalBallPrefab;
    public GameObject monsterProjectilePrefab;

    public ObjectPooler SwordWavePooler { get; private set; }
    public ObjectPooler ShurikenPooler { get; private set; }
    public ObjectPooler BurningSkullPooler { get; private set; }
    public ObjectPooler ElementalBallPooler { get; private set; }
    public ObjectPooler MonsterProjectilePooler { get; private set; }

    void OnEnable()
    {
        // New poolers replace the properties on every enable. A child keeps whichever instance was
        // in the property when its own OnEnable read it.
        SwordWavePooler = new ObjectPooler(swordWavePrefab, 5, parent: transform, poolName: "UiSwordWavePool");
        ShurikenPooler = new ObjectPooler(shurikenPrefab, 5, parent: transform, poolName: "UiNinjaShurikenPool");
        BurningSkullPooler = new ObjectPooler(burningSkullPrefab, 5, parent: transform, poolName: "UiNecromancerBurningSkullPool");
        ElementalBallPooler = new ObjectPooler(elementalBallPrefab, 5, parent: transform, poolName: "UiWizardElementalBallPool");
        MonsterProjectilePooler = new ObjectPooler(monsterProjectilePrefab, 5, parent: transform, poolName: "UiWarriorMonsterProjectilePool");
    }

    void OnDisable()
    {
        // Each pooler's Destroy is called. The properties keep those instances until the next
        // enable replaces them.
        SwordWavePooler.Destroy();
        ShurikenPooler.Destroy();
        BurningSkullPooler.Destroy();
        ElementalBallPooler.Destroy();
        MonsterProjectilePooler.Destroy();
    }
}
