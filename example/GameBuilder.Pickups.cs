using UnityEngine;

public static partial class GameBuilder
{
    /// <summary>
    /// A pickup of the level's (a pot, the speed boost, the invulnerability orb): the scene's prefab
    /// of that tag, which the hero takes by touching it.
    /// </summary>
    public static GameObject Pickup(string tag)
    {
        return PickupPrefab(tag, tag);
    }

    /// <summary>An icon of its own, so that a button's switch of icons shows.</summary>
    static Sprite Icon(string name)
    {
        var icon = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f));
        icon.name = name;
        return icon;
    }
}
