/*
 * Necromancer movement component that runs the shared PlatformBehaviour loops and keeps the
 * animator's IsFalling flag in step with jump, fall and landing.
 */
using UnityEngine;

public class NecromancerPlatformController : PlatformBehaviour {
    [Space] public NecromancerController mainController;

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
        // A jump can begin while IsFalling is still set, so the flag is cleared before the jump
        // trigger fires.
        mainController.NecromancerAnimator.IsFalling = false;
        mainController.NecromancerAnimator.Jump();
    }

    protected override void OnFall() {
        mainController.NecromancerAnimator.IsFalling = true;
    }

    protected override void OnGrounded() {
        // Landing clears falling before any GroundedAction subscriber runs.
        mainController.NecromancerAnimator.IsFalling = false;
        GroundedAction?.Invoke();
    }
}
