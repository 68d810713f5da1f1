/*
 * Sends damage of 99999 to the player's parent CustomMonoBehaviour on every physics step that a
 * player trigger collider stays inside.
 */
using UnityEngine;

public class BigReaperDamageController : MonoBehaviour
{

    float attackDamageAmount = 99999;
    void OnTriggerStay2D(Collider2D other)
    {
        if ( other.isTrigger && other.CompareTag("Player"))
        {
            CustomMonoBehaviour customMonoBehaviour = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            customMonoBehaviour.ApplyDamage(new DamageInfo() { amount =  attackDamageAmount});
        }
    }
}
