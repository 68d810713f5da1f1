using UnityEngine;

public static partial class GameBuilder
{
    /// <summary>The debug buttons on the touch controller, wired as the scene wires them.</summary>
    static void DebugButtons(GameObject touchController)
    {
        var t = touchController.GetComponent<TouchItemStateController>();
        Button("SkipLevel", touchController.transform, t.OnSkipLevel, "Skip Level");
        Button("SkipWorld", touchController.transform, t.OnSkipWorld, "Skip World");
        Button("Cheats", touchController.transform, t.OnCheatToggled, "Cheats");
        Button("AddMoney", touchController.transform, t.OnMoneyAddTapped, "+1000");
    }
}
