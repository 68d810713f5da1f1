/// <summary>
/// Declares small enums shared across gameplay and menus. Direction and LerpOperationType use the
/// values 1 and -1, so casting a member to int gives a sign factor directly.
/// </summary>
public enum Direction
{
	Right = 1, Left = -1
}

public enum Element
{
	None,
	Fire,
	Ice,
}

public enum Level
{
	Intro, MainMenu, LevelTemplate
}

public enum DialogType
{
    Question, Information
}

public enum LerpOperationType
{
    Incremental = 1, Decremental = -1
}

public enum ExplosionType
{
    Fire, Ice
}

public enum GaugesStatus
{
    None,
    MainMenu,
    WorldMap,
    HeroChooserMenu,
    Options,
    InGameMenu,
    InGame,
    ScorePanel,
    Market
}

public enum PlayableCharacter
{
    /// <summary>
    /// With None at -1, Knight gets 0 and the rest count up, which is the number SaveManager puts
    /// into character tags.
    /// </summary>
    None = -1,
    Knight,
    Ranger,
    Wizard,
    Necromancer,
    Warrior
}

public enum CallReason
{
    None,
    Menu,
    Salute,
    LevelUp,
    GiantDemon,
    SpecialPower,
    Death,
    NetworkStart
}

public enum FlyingState
{
    MoveTarget, MoveHorizontal, MoveVertical, NoAction
}
