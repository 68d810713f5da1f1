/*
 * Wraps the necromancer's Animator, mapping special-power, falling and element state onto animator
 * parameters through cached hashes.
 */
using UnityEngine;

public class NecromancerAnimator : AnimatorBase {
    public NecromancerAnimator(Animator animator) {
        this.animator = animator;
    }

    public override bool IsSpecialPowerActive {
        get => animator.GetBool(StateIsSpecialPowerActive);
        // Each assignment stores the bool and also fires the matching activate or deactivate
        // trigger. This happens even when the value does not change.
        set {
            animator.SetBool(StateIsSpecialPowerActive, value);
            if (value) {
                animator.SetTrigger(StateActivateSpecialPower);
            }
            else {
                animator.SetTrigger(StateDeactivateSpecialPower);
            }
        }
    }

    public override bool IsFalling {
        get => animator.GetBool(StateIsFalling);
        set => animator.SetBool(StateIsFalling, value);
    }

    /// <summary>
    /// Integer animator parameter that NecromancerController resets to 0 when the power ends.
    /// </summary>
    public int Element {
        get => animator.GetInteger(StateElement);
        set => animator.SetInteger(StateElement, value);
    }

    /// <summary>
    /// Parameter names are hashed once in static fields, so the property calls use hashes rather
    /// than strings.
    /// </summary>
    private static int StateElement = Animator.StringToHash("Element");
    private static int StateActivateSpecialPower = Animator.StringToHash("ActivateSpecialPower");
    private static int StateDeactivateSpecialPower = Animator.StringToHash("DeactivateSpecialPower");
}
