/*
 * Warrior input type; all its behaviour comes from PlayerInputController.
 */
using Rewired;

public class WarriorInputController : PlayerInputController
{
}
