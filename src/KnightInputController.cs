/// <summary>
/// Knight-specific input component with no members beyond PlayerInputController.
/// </summary>
public class KnightInputController : PlayerInputController {
}
