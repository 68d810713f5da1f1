/*
 * A wizard projectile whose element picks both its particle system and its hit behaviour. A fire
 * ball stops and deals heavy damage on its first enemy. An ice ball deals light damage and keeps
 * flying with its collider on, so it can hit several enemies. Disposal happens in Update once the
 * active particles are no longer alive.
 */
using UnityEngine;

public class WizardElementalBallController : PlayerProjectileController
{
	[Space]
	public ParticleSystem fireParticles;
	public ParticleSystem iceParticles;

	private Element element = Element.Fire;
	private ParticleSystem activeParticles;

	private void Awake()
	{
		body = GetComponent<Rigidbody2D>();
		damageCollider = GetComponent<BoxCollider2D>();
		// element still holds its Fire default here, so fire particles are chosen until Throw sets
		// the real element.
		activeParticles = element == Element.Fire ? fireParticles : iceParticles;
	}

	private void Update()
	{
		// Only the active system is checked, so an unused system does not delay disposal.
		if (!activeParticles.IsAlive() && GameObjectInfo != null)
		{
			GameObjectInfo.Destroy();
		}
	}

	public void Throw(Direction direction, Element element)
	{
		int intDirection = (int) direction;
		// Flips by the direction's sign and sets a speed of 25 along transform.right. The collider
		// is re-enabled because a fire hit turns it off.
		transform.localScale = new Vector3(intDirection, transform.localScale.y, transform.localScale.z);
		body.velocity = intDirection * 25 * transform.right;
		damageCollider.enabled = true;
		this.element = element;
		activeParticles = element == Element.Fire ? fireParticles : iceParticles;
		activeParticles.Play();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Enemy"))
		{
			var enemyController = other.transform.parent.GetComponent<CustomMonoBehaviour>();
			var playerController = Owner.GetComponent<PlayerController>();
			// For example, with Magic 4 a fire ball deals 120 and stops, while an ice ball deals 4
			// to each enemy it passes.
			if (element == Element.Fire)
			{
				body.velocity = Vector2.zero;
				damageCollider.enabled = false;
				enemyController.ApplyDamage(new DamageInfo
				                            {
					                            amount = playerController.CharacterAttributes.Magic * 30,
					                            damageSource = Owner,
					                            element = Element.Fire
				                            });
			}
			else
			{
				enemyController.ApplyDamage(new DamageInfo
				                            {
					                            amount = playerController.CharacterAttributes.Magic,
					                            damageSource = Owner,
					                            element = Element.Ice
				                            });
			}

			OnHit();
		}
	}

	protected override void OnHit()
	{
		// Ice keeps its particles running, so an ice ball lives on past a hit until its particles
		// end or the Destroy coroutine stops them.
		if (element == Element.Fire)
		{
			activeParticles.Stop();
		}
	}

	private void OnEnable()
	{
		StartCoroutine(Destroy(() => activeParticles.Stop()));
	}
}
