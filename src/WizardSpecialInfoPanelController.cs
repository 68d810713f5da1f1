/*
 * Runs the wizard's special-power preview. OnEnable takes the elemental-ball pooler from the
 * grandparent SpecialPowerInfoPanelController and starts a coroutine that spins both effect
 * transforms. OnAttack throws a ball to the right from the primary offset for fire and from the
 * secondary offset for any other element.
 */
using System.Collections;
using UnityEngine;

public class WizardSpecialInfoPanelController : CustomMonoBehaviour
{
    [Space]
    public GameObject elementalBallPrefab;
    public Transform offsetPrimary;
    public Transform offsetSecondary;
    public Transform specialPowerEffectPrimary;
    public Transform specialPowerEffectSecondary;

    private ObjectPooler elementalBallPooler;

    private void OnEnable()
    {
        elementalBallPooler = transform.parent.parent.GetComponent<SpecialPowerInfoPanelController>().ElementalBallPooler;
        // Each enable starts another spin coroutine.
        StartCoroutine(WizardSpecialPowerEffectCoroutine());
    }

    private void OnAttack(Element element)
    {
        var elementalBallObj = elementalBallPooler.Pull().GameObject;
        elementalBallObj.transform.position = (element == Element.Fire ? offsetPrimary : offsetSecondary).position;
        var elementalBallController = elementalBallObj.GetComponent<WizardElementalBallController>();
        // Needs at least two particle renderers under the ball. Both go into the UI layer at order
        // 3, and any further renderers are left as they are.
        var elementalBallEffectRenderers = elementalBallController.GetComponentsInChildren<ParticleSystemRenderer>();
        elementalBallEffectRenderers[0].sortingLayerName = "UI";
        elementalBallEffectRenderers[0].sortingOrder = 3;
        elementalBallEffectRenderers[1].sortingLayerName = elementalBallEffectRenderers[0].sortingLayerName;
        elementalBallEffectRenderers[1].sortingOrder = elementalBallEffectRenderers[0].sortingOrder;
        elementalBallController.Owner = gameObject;
        elementalBallController.Throw(Direction.Right, element);
    }

    IEnumerator WizardSpecialPowerEffectCoroutine()
    {
        // Loops with no exit and yields once per frame.
        while (true)
        {
            // Scaled by frame time, so each effect turns 180 degrees per second about z in the
            // negative direction; for example, a 1/60 s frame gives -3 degrees.
            float rotationAmount = -180 * Time.deltaTime;
            specialPowerEffectPrimary.transform.Rotate(0, 0, rotationAmount);
            specialPowerEffectSecondary.transform.Rotate(0, 0, rotationAmount);
            yield return null;
        }
    }
}
