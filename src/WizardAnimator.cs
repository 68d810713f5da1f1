/*
 * Animator wrapper for the wizard. It exposes the falling flag and an integer Element parameter by
 * hashed name.
 */
using UnityEngine;

public class WizardAnimator : AnimatorBase
{
	private static int StateElement = Animator.StringToHash("Element");

	public WizardAnimator(Animator animator)
	{
		this.animator = animator;
	}

	public override bool IsFalling
	{
		get { return animator.GetBool(StateIsFalling); }
		set { animator.SetBool(StateIsFalling, value); }
	}

	public int Element
	{
		get { return animator.GetInteger(StateElement); }
		set { animator.SetInteger(StateElement, value); }
	}
}
