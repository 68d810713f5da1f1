/*
 * Melee hit trigger: when a collider with the configured tag enters, it sets the damage amount
 * from the owning player's Damage stat and passes the shared DamageInfo to the hit object's parent
 * CustomMonoBehaviour. The owning PlayerController is found once in Awake by searching up the
 * hierarchy. Without one, no hit is processed. While the player's special power is active, the
 * amount is scaled per character.
 */
using TMPro;
using UnityEngine;

public class GenericDamageScript : CustomMonoBehaviour {
    [Space] public string targetTag;

    [Space] public DamageInfo damageInfo;

    private PlayerController playerController;

    private void Awake() {
        playerController = transform.GetComponentInParent<PlayerController>();
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag(targetTag) && playerController) {
            if (!playerController.AnimatorBase.IsSpecialPowerActive) {
                // The same damageInfo field is reused on every hit and only its amount is
                // rewritten, so other values set on it, such as the element NecromancerController
                // clears, carry over.
                damageInfo.amount = playerController.CharacterProperties.Damage;
            }
            else {
                // With Damage 10 and the power active: Knight gets 20, Ranger and Warrior 15,
                // Necromancer 12 and Wizard 10. A character not listed keeps whatever amount was
                // set last.
                switch (playerController.playableCharacter) {
                    case PlayableCharacter.Knight:
                        damageInfo.amount = playerController.CharacterProperties.Damage * 2;
                        break;
                    case PlayableCharacter.Ranger:
                        damageInfo.amount = playerController.CharacterProperties.Damage * 1.5f;
                        break;
                    case PlayableCharacter.Wizard:
                        damageInfo.amount = playerController.CharacterProperties.Damage;
                        break;
                    case PlayableCharacter.Necromancer:
                        damageInfo.amount = playerController.CharacterProperties.Damage * 1.2f;
                        break;
                    case PlayableCharacter.Warrior:
                        damageInfo.amount = playerController.CharacterProperties.Damage * 1.5f;
                        break;
                }
            }

            // The receiver is looked up on the parent of the tagged collider, so that collider
            // must sit on a child object. A parent without a CustomMonoBehaviour is skipped.
            CustomMonoBehaviour customMonoBehaviour = other.transform.parent.GetComponent<CustomMonoBehaviour>();
            if (customMonoBehaviour) {
                customMonoBehaviour.ApplyDamage(damageInfo);
            }
        }
    }
}
