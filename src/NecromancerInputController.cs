/// <summary>
/// Necromancer-specific input component with no members beyond PlayerInputController.
/// </summary>
public class NecromancerInputController : PlayerInputController {
}
