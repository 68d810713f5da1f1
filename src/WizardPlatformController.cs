/*
 * Adapts shared platform movement to the wizard. It forwards the update loops to the base and maps
 * jump, fall and ground events onto the wizard animator's falling flag and jump trigger.
 */
using UnityEngine;

public class WizardPlatformController : PlatformBehaviour
{
	[Space]
	public WizardController mainController;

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
		mainController.WizardAnimator.IsFalling = false;
		mainController.WizardAnimator.Jump();
	}

	protected override void OnFall()
	{
		mainController.WizardAnimator.IsFalling = true;
	}

	protected override void OnGrounded()
	{
		mainController.WizardAnimator.IsFalling = false;
		// The grounded callback is optional and runs only when one has been assigned.
		if (GroundedAction != null)
		{
			GroundedAction();
		}
	}
}
