/*
 * Runs the necromancer's special-power preview. OnEnable takes the burning-skull pooler from the
 * SpecialPowerInfoPanelController on its grandparent. OnSecondaryAttack pulls a skull, places it
 * at the offset, sorts it into the UI layer and throws it to the right, with this object as owner.
 */
using UnityEngine;

public class NecromancerSpecialInfoPanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject burningSkullPrefab;
    public Transform offset;

    private ObjectPooler burningSkullPooler;

    private void OnEnable()
    {
        burningSkullPooler = transform.parent.parent.GetComponent<SpecialPowerInfoPanelController>().BurningSkullPooler;
    }

    void OnSecondaryAttack()
    {
        var burningSkullObj = burningSkullPooler.Pull().GameObject;
        burningSkullObj.transform.position = offset.position;
        var burningSkullController = burningSkullObj.GetComponent<NecromancerBurningSkullController>();
        var burningSkullSpriteRenderer = burningSkullObj.GetComponent<SpriteRenderer>();
        // Uses the first ParticleSystemRenderer found from the skull controller's object downward.
        var burningSkullEffectRenderer = burningSkullController.GetComponentInChildren<ParticleSystemRenderer>();
        burningSkullSpriteRenderer.sortingLayerName = "UI";
        burningSkullSpriteRenderer.sortingOrder = 2;
        burningSkullEffectRenderer.sortingLayerName = burningSkullSpriteRenderer.sortingLayerName;
        // The effect sits one order above the sprite (3 against 2), so it draws over the skull.
        burningSkullEffectRenderer.sortingOrder = burningSkullSpriteRenderer.sortingOrder + 1;
        burningSkullController.Owner = gameObject;
        burningSkullController.Throw(Direction.Right);
    }
}
