using UnityEngine;

/// <summary>
/// Wall-enemy point of the demolition container, beside a BoxCollider2D. The direction is the side
/// of the screen its wall is on, so enemies come out the other way.
/// </summary>
public class WallSpawnPoint : MonoBehaviour
{
    public Direction direction = Direction.Left;
}
