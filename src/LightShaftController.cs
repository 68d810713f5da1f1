/*
 * Applies damageInfo to each enemy overlapping this trigger, on every physics step while they
 * overlap. TurnOn stores a callback for OnTurnedOn to run and fires the Start trigger; TurnOff
 * fires Stop.
 */
using UnityEngine;

public class LightShaftController : CustomMonoBehaviour
{
	[Space]
	public DamageInfo damageInfo;

	private Animator animator;
	private System.Action turnedOnAction;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	public void TurnOn(System.Action turnedOnAction)
	{
		this.turnedOnAction = turnedOnAction;
		animator.SetTrigger("Start");
	}

	public void TurnOff()
	{
		animator.SetTrigger("Stop");
	}

	private void OnTurnedOn()
	{
		if (turnedOnAction != null)
		{
			turnedOnAction();
		}
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.CompareTag("Enemy"))
		{
			// The enemy's tagged collider is on a child object, so the damage receiver is looked
			// up on its parent.
			var enemyController = other.transform.parent.GetComponent<CustomMonoBehaviour>();
			enemyController.ApplyDamage(damageInfo);
		}
	}
}
