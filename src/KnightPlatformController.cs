/*
 * Connects the knight's movement component to the shared PlatformBehaviour update loops. It caches
 * the body and the collider bounds at Awake, and on a jump it plays the jump sound and the
 * knight's jump animation.
 */
using UnityEngine;

public class KnightPlatformController : PlatformBehaviour {
    [Space] public KnightController mainController;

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
        mainController.KnightAnimator.Jump();
    }

    protected override void OnGrounded() {
        GroundedAction?.Invoke();
    }
}
