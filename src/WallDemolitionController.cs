using UnityEngine;

/// <summary>
/// Holds the level's wall points: child 0 the wall-enemy points, child 1 the barrel entrances and
/// child 2 the barrel exits. The walls are the children of each point, drawn with the world's wall
/// part sprite, and are blown open when enemies or barrels first come through.
/// </summary>
public class WallDemolitionController : CustomMonoBehaviour
{
    public Transform[] EnemySpawnPoints { get; private set; }
    public Transform[] BarrelEnterancePoints { get; private set; }
    public Transform[] BarrelExitPoints { get; private set; }

    /// <summary>
    /// Runs after LevelManager has moved the points to the level template's places, so each wall
    /// point can tell which side of the screen its wall is on.
    /// </summary>
    public void Initialize()
    {
        EnemySpawnPoints = transform.GetChild(0).GetChildren();
        BarrelEnterancePoints = transform.GetChild(1).GetChildren();
        BarrelExitPoints = transform.GetChild(2).GetChildren();

        foreach (SpriteRenderer wallPart in GetComponentsInChildren<SpriteRenderer>())
        {
            wallPart.sprite = LevelManager.Instance.CurrentWorld.wallPartSprite;
        }

        // The screen is 480 / 16 = 30 cells wide, so the middle is at x = 15.
        float middleX = GameManager.SCREEN_WIDTH / 2f / GameManager.CELL_SIZE;
        foreach (Transform enemySpawnPoint in EnemySpawnPoints)
        {
            enemySpawnPoint.GetComponent<WallSpawnPoint>().direction = enemySpawnPoint.position.x <= middleX ? Direction.Left : Direction.Right;
        }
    }

    /// <summary>
    /// Opens the exits quietly at the start, so barrels can roll out of the level.
    /// </summary>
    public void RemoveBarrelExitWalls()
    {
        foreach (Transform barrelExitPoint in BarrelExitPoints)
        {
            barrelExitPoint.gameObject.DestroyAllChildren();
        }
    }

    public void DemolishWalls(Transform[] wallPoints)
    {
        SoundFxManager.Instance.PlayWallExplosion();

        foreach (Transform wallPoint in wallPoints)
        {
            GameManager.Instance.ExplosionPool.Pull().GameObject.transform.position = wallPoint.position;
            wallPoint.gameObject.DestroyAllChildren();
        }
    }
}
