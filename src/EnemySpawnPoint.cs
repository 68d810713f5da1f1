using UnityEngine;

/// <summary>
/// Enemy spawn point of a level template. LevelManager places the point before adding this, so it
/// turns its enemies toward the middle of the screen: points left of the middle face right.
/// </summary>
public class EnemySpawnPoint : MonoBehaviour
{
    public Direction direction = Direction.Left;

    private void Awake()
    {
        // The screen is 480 / 16 = 30 cells wide, so the middle is at x = 15.
        float middleX = GameManager.SCREEN_WIDTH / 2f / GameManager.CELL_SIZE;
        direction = transform.position.x <= middleX ? Direction.Right : Direction.Left;
    }
}
