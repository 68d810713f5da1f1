/*
 * A warrior spit projectile that flies horizontally and damages the first enemy it touches. After
 * that hit it hides and disposes itself once its fire particles die out.
 */
using UnityEngine;

public class WarriorMonsterProjectileController : PlayerProjectileController
{
	private ParticleSystem fireParticles;
	private SpriteRenderer spriteRenderer;

	private void Awake()
	{
		body = GetComponent<Rigidbody2D>();
		damageCollider = GetComponent<BoxCollider2D>();
		fireParticles = GetComponent<ParticleSystem>();
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	private void Update()
	{
		// Disposal waits for the particles to finish, so a stopped projectile lingers until its
		// fire effect fades.
		if (!fireParticles.IsAlive() && GameObjectInfo != null)
		{
			GameObjectInfo.Destroy();
		}
	}

	public override void Throw(Direction direction)
	{
		int intDirection = (int) direction;
		// Flips the sprite by the direction's sign and moves at 25 units per second along
		// transform.right in that direction.
		transform.localScale = new Vector3(intDirection, transform.localScale.y, transform.localScale.z);
		body.velocity = intDirection * 25 * transform.right;
		damageCollider.enabled = true;
		fireParticles.Play();
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Enemy"))
		{
			var enemyController = other.transform.parent.GetComponent<CustomMonoBehaviour>();
			var playerController = Owner.GetComponent<PlayerController>();
			// Damage is the owner's Magic times 50; for example, Magic 3 deals 150.
			enemyController.ApplyDamage(new DamageInfo
			                            {
				                            amount = playerController.CharacterAttributes.Magic * 50,
				                            damageSource = Owner
			                            });
			OnHit();
		}
	}

	protected override void OnHit()
	{
		// Stops the projectile and turns off collider, sprite and particles. Once the particles
		// die, Update then disposes the object.
		body.velocity = Vector2.zero;
		damageCollider.enabled = false;
		spriteRenderer.enabled = false;
		fireParticles.Stop();
	}

	private void OnEnable()
	{
		// Shows the sprite again after a previous hit hid it, since the object is reused from the
		// pool.
		spriteRenderer.enabled = true;
		StartCoroutine(Destroy(() => fireParticles.Stop()));
	}
}
