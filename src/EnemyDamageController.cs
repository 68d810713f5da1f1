/*
 * Hurts the player while this trigger overlaps a player trigger. The damage is the enemy's Damage
 * value, read once at Start from the parent or, failing that, the grandparent.
 */
using UnityEngine;

public class EnemyDamageController : CustomMonoBehaviour
{
    private float damageAmount;
    
    private void Start() {
        if (transform.parent.GetComponent<EnemyControllerBase>() != null)
        {
            damageAmount = transform.parent.GetComponent<EnemyControllerBase>().enemyProperties.Damage;
        }
        else
        {
            damageAmount = transform.parent.parent.GetComponent<EnemyControllerBase>().enemyProperties.Damage;
        }
    }

    private void OnTriggerStay2D(Collider2D other) {
        if (other.isTrigger && other.CompareTag("Player")) {
            // Damage is applied on every physics step of the overlap, and it goes to the component
            // on the player collider's parent.
            var hittedObject = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            hittedObject.ApplyDamage(new DamageInfo {
		                amount = damageAmount,
	                });
        }
    }
}
