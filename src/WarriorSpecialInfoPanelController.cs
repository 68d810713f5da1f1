/*
 * Runs the warrior's special-power preview. OnEnable takes the monster-projectile pooler from the
 * grandparent SpecialPowerInfoPanelController. OnSecondaryAttack pulls a projectile, places it at
 * the offset, sorts it into the UI layer and throws it to the right.
 */
using UnityEngine;

public class WarriorSpecialInfoPanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject monsterProjectilePrefab;
    public Transform offset;

    private ObjectPooler monsterProjectilePooler;

    void OnEnable()
    {
        monsterProjectilePooler = transform.parent.parent.GetComponent<SpecialPowerInfoPanelController>().MonsterProjectilePooler;
    }

    void OnSecondaryAttack()
    {
        var monsterProjectileObj = monsterProjectilePooler.Pull().GameObject;
        monsterProjectileObj.transform.position = offset.position;
        var monsterProjectileController = monsterProjectileObj.GetComponent<WarriorMonsterProjectileController>();
        var monsterProjectileSpriteRenderer = monsterProjectileObj.GetComponent<SpriteRenderer>();
        // Uses the first ParticleSystemRenderer found from the projectile controller's object
        // downward.
        var monsterProjectileEffectRenderer = monsterProjectileController.GetComponentInChildren<ParticleSystemRenderer>();
        monsterProjectileSpriteRenderer.sortingLayerName = "UI";
        monsterProjectileSpriteRenderer.sortingOrder = 2;
        monsterProjectileEffectRenderer.sortingLayerName = monsterProjectileSpriteRenderer.sortingLayerName;
        // Order 3 for the effect against 2 for the sprite keeps the effect drawn over the
        // projectile.
        monsterProjectileEffectRenderer.sortingOrder = monsterProjectileSpriteRenderer.sortingOrder + 1;
        monsterProjectileController.Owner = gameObject;
        monsterProjectileController.Throw(Direction.Right);
    }
}
