/*
 * Starts the parent reaper's attack animation while the player stays in this trigger, at most once
 * until the reaper re-arms canSchythAttack.
 */
using UnityEngine;

public class BigReaperDamageCollider : CustomMonoBehaviour
{
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {

            BigReaperController bigReaperController= this.transform.parent.GetComponent<BigReaperController>();

            if (bigReaperController.canSchythAttack)
            {
                bigReaperController.canSchythAttack = false;    
                bigReaperController.enemyAnimator.IsAttack();
            }



        }

    }
}
