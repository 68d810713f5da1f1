/// <summary>
/// Ranger-specific input component with no members beyond PlayerInputController.
/// </summary>
public class RangerInputController : PlayerInputController {
}
