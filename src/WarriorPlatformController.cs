/*
 * Adapts the shared platform movement to the warrior. It runs the base update loops and drives the
 * warrior animator's falling flag and jump trigger from the jump, fall and ground events.
 */
using UnityEngine;

public class WarriorPlatformController : PlatformBehaviour
{
	[Space]
	public WarriorController mainController;

	private void Awake()
	{
		Body = GetComponent<Rigidbody2D>();
		// Bounds is copied once here, so later collider changes are not reflected.
		ColliderBounds = GetComponent<BoxCollider2D>().bounds;
	}

	private void Update()
	{
		BaseUpdate();
	}

	private void FixedUpdate()
	{
		BaseFixedUpdate();
	}

	protected override void OnJump()
	{
		SoundFxManager.Instance.PlayPlayerJump(0.2f);
		// Clears falling before the jump trigger so the animator does not stay in its falling
		// state.
		mainController.WarriorAnimator.IsFalling = false;
		mainController.WarriorAnimator.Jump();
	}

	protected override void OnFall()
	{
		mainController.WarriorAnimator.IsFalling = true;
	}

	protected override void OnGrounded()
	{
		mainController.WarriorAnimator.IsFalling = false;
		if (GroundedAction != null)
		{
			GroundedAction();
		}
	}
}
