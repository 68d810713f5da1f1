/// <summary>
/// Action definitions for the Controller of Rewired.
/// </summary>
public static class ControllerActions
{
	/// <summary>
	/// The values are plain strings, so a spelling mismatch between one of these and the action it
	/// names only shows up at run time; the compiler cannot catch it.
	/// </summary>
	public const string MOVE_HORIZONTAL = "MoveHorizontal";
	public const string JUMP = "Jump";
	public const string ATTACK = "Attack";
	public const string THROW = "Throw";
	public const string SPECIAL_POWER = "SpecialPower";
    public const string HEAL_LIGHT_STONE = "HealLightStone";
    public const string UI_MENU = "UiMenu";
    public const string UI_OK = "UiOk";
    public const string UI_CANCEL = "UiCancel";
    public const string UI_RIGHT = "UiRight";
    public const string UI_LEFT = "UiLeft";
    public const string UI_UP = "UiUp";
    public const string UI_DOWN = "UiDown";
}
