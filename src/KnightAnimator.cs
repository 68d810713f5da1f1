/*
 * Wraps an Animator for the knight, adding nothing to AnimatorBase.
 */
using UnityEngine;

public class KnightAnimator : AnimatorBase {
    public KnightAnimator(Animator animator) {
        this.animator = animator;
    }
}
