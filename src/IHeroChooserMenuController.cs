/// <summary>
/// Contract for a menu that is told which hero the player selected.
/// </summary>
public interface IHeroChooserMenuController
{
    void OnHeroSelected(PlayableCharacter playableCharacter);
}
