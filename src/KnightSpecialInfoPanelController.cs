/*
 * Runs the knight's special-power preview. OnEnable takes the sword-wave pooler from the
 * SpecialPowerInfoPanelController two levels up. OnSecondaryAttack pulls a projectile, places it
 * at the offset, moves it into the UI sorting layer and throws it to the right.
 */
using UnityEngine;

public class KnightSpecialInfoPanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject swordWaveProjectilePrefab;
    public Transform offset;

    private ObjectPooler swordWavePooler;

    private void OnEnable()
    {
        swordWavePooler = transform.parent.parent.GetComponent<SpecialPowerInfoPanelController>().SwordWavePooler;
    }

    void OnSecondaryAttack()
    {
        var swordWaveProjectileObj = swordWavePooler.Pull().GameObject;
        swordWaveProjectileObj.transform.position = offset.position;
        var swordWaveProjectileController = swordWaveProjectileObj.GetComponent<SwordWaveProjectileController>();
        var swordWaveProjectileSpriteRenderer = swordWaveProjectileObj.GetComponent<SpriteRenderer>();
        var swordWaveProjectileEffectParticleSystemRenderer = swordWaveProjectileController.effect.GetComponent<ParticleSystemRenderer>();
        // The sprite goes at order 2 and its particle effect at order 3 in the UI layer, so the
        // effect draws above the sprite.
        swordWaveProjectileSpriteRenderer.sortingLayerName = "UI";
        swordWaveProjectileSpriteRenderer.sortingOrder = 2;
        swordWaveProjectileEffectParticleSystemRenderer.sortingLayerName = swordWaveProjectileSpriteRenderer.sortingLayerName;
        swordWaveProjectileEffectParticleSystemRenderer.sortingOrder = swordWaveProjectileSpriteRenderer.sortingOrder + 1;
        // The owner is this preview object rather than a hero.
        swordWaveProjectileController.Owner = gameObject;
        swordWaveProjectileController.Throw(Direction.Right);
    }
}
