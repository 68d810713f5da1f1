using Rewired;
using UnityEngine;

/// <summary>
/// Drives the hero on this object from its Rewired player's actions each frame. The hero switches
/// it off through IsInputEnabled, and while disabled it reads nothing.
/// </summary>
public class PlayerInputController : MonoBehaviour
{
    private PlayerController playerController;

    private void Awake()
    {
        playerController = GetComponent<PlayerController>();
    }

    private void Update()
    {
        Player player = playerController.Player;
        PlatformBehaviour platformBehaviour = playerController.PlatformBehaviour;

        float horizontalInput = player.GetAxis(ControllerActions.MOVE_HORIZONTAL);
        platformBehaviour.HorizontalInput = horizontalInput;
        playerController.SetWalking(horizontalInput != 0f);

        // The platform reads Jump only while grounded, so a press in the air is dropped.
        platformBehaviour.Jump = player.GetButtonDown(ControllerActions.JUMP);

        if (player.GetButtonDown(ControllerActions.ATTACK))
        {
            playerController.AttackIfPossible();
        }

        if (player.GetButtonDown(ControllerActions.THROW))
        {
            playerController.Throw();
        }

        if (player.GetButtonDown(ControllerActions.SPECIAL_POWER))
        {
            playerController.ActivateSpecialPowerIfPossible();
        }

        // Releasing the button lets the next hold pay the stone's healing from health too.
        playerController.HealLightStone = player.GetButton(ControllerActions.HEAL_LIGHT_STONE);
        if (player.GetButtonUp(ControllerActions.HEAL_LIGHT_STONE))
        {
            playerController.SoulTransferButtonReleased = true;
        }
    }
}
