/*
 * Wraps the ranger's Animator, adding special-power and falling parameters that are reached
 * through cached hashes.
 */
using UnityEngine;

public class RangerAnimator : AnimatorBase {
    public RangerAnimator(Animator animator) {
        this.animator = animator;
    }

    public override bool IsSpecialPowerActive {
        get => animator.GetBool(StateIsSpecialPowerActive);
        // Every assignment fires the activate or deactivate trigger, even when the value does not
        // change.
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
    /// Trigger names are hashed once in static fields.
    /// </summary>
    private static int StateActivateSpecialPower = Animator.StringToHash("ActivateSpecialPower");
    private static int StateDeactivateSpecialPower = Animator.StringToHash("DeactivateSpecialPower");
}
