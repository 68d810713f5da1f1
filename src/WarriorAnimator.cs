/*
 * Wraps a Unity Animator for the warrior and maps typed properties onto animator parameters
 * through hashed names. It adds an integer Element parameter, and special-power activation and
 * deactivation triggers.
 */
using UnityEngine;

public class WarriorAnimator : AnimatorBase
{
	/// <summary>
	/// Hashes are computed once per type so setters avoid per-call string lookups.
	/// </summary>
	private static int StateElement = Animator.StringToHash("Element");
	private static int StateActivateSpecialPower = Animator.StringToHash("ActivateSpecialPower");
	private static int StateDeactivateSpecialPower = Animator.StringToHash("DeactivateSpecialPower");

	public WarriorAnimator(Animator animator)
	{
		this.animator = animator;
	}

	public override bool IsSpecialPowerActive
	{
		get { return animator.GetBool(StateIsSpecialPowerActive); }
		// Every assignment fires one of the two triggers, even when the value is unchanged.
		set
		{
			animator.SetBool(StateIsSpecialPowerActive, value);
			
			if (value)
			{
				animator.SetTrigger(StateActivateSpecialPower);
			}
			else
			{
				animator.SetTrigger(StateDeactivateSpecialPower);
			}
		}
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
