/*
 * Runs the ranger's special-power preview. OnEnable takes the shuriken pooler from the grandparent
 * SpecialPowerInfoPanelController. OnSecondaryAttack pulls a shuriken, places it at the offset,
 * puts it in the UI layer and throws it to the right.
 */
using UnityEngine;

public class RangerSpecialInfoPanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject shurikenPrefab;
    public Transform offset;

    private ObjectPooler shurikenPooler;

    private void OnEnable()
    {
        shurikenPooler = transform.parent.parent.GetComponent<SpecialPowerInfoPanelController>().ShurikenPooler;
    }

    void OnSecondaryAttack()
    {
        var shurikenObj = shurikenPooler.Pull().GameObject;
        shurikenObj.transform.position = offset.position;
        var shurikenController = shurikenObj.GetComponent<NinjaShurikenController>();
        var shurikenSpriteRenderer = shurikenObj.GetComponent<SpriteRenderer>();
        var shurikenEffectRenderer = shurikenController.GetComponentInChildren<ParticleSystemRenderer>();
        shurikenSpriteRenderer.sortingLayerName = "UI";
        shurikenSpriteRenderer.sortingOrder = 2;
        shurikenEffectRenderer.sortingLayerName = shurikenSpriteRenderer.sortingLayerName;
        // The effect goes at order 3, one above the sprite's 2, so it draws over the shuriken.
        shurikenEffectRenderer.sortingOrder = shurikenSpriteRenderer.sortingOrder + 1;
        shurikenController.Owner = gameObject;
        shurikenController.Throw(Direction.Right);
    }
}
