/*
 * Ranger movement component that runs the shared PlatformBehaviour loops, plays a jump sound and
 * keeps the animator's IsFalling flag in step with jump, fall and landing.
 */
using UnityEngine;

public class RangerPlatformController : PlatformBehaviour {
    [Space] public RangerController mainController;

    private void Awake() {
        Body = GetComponent<Rigidbody2D>();
        ColliderBounds = GetComponent<BoxCollider2D>().bounds;
    }

    private void Update() {
        BaseUpdate();
    }

    private void FixedUpdate() {
        BaseFixedUpdate();
    }

    protected override void OnJump() {
        SoundFxManager.Instance.PlayPlayerJump(0.2f);
        // The flag is cleared before the jump trigger, so a jump that starts while falling does
        // not keep the fall state.
        mainController.RangerAnimator.IsFalling = false;
        mainController.RangerAnimator.Jump();
    }

    protected override void OnFall() {
        mainController.RangerAnimator.IsFalling = true;
    }

    protected override void OnGrounded() {
        // Landing clears falling before any GroundedAction subscriber runs.
        mainController.RangerAnimator.IsFalling = false;
        GroundedAction?.Invoke();
    }
}
