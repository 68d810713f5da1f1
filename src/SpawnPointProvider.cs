using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

/// <summary>
/// Finds the places on a tile-map platform where something can stand: the top of a tile with free
/// cells above it. Cells are one unit (CELL_SIZE pixels) wide, row 0 at the bottom, as LevelManager
/// fills the map.
/// </summary>
public class SpawnPointProvider
{
    private static readonly SpawnPointProvider instance = new SpawnPointProvider();

    public static SpawnPointProvider Instance
    {
        get { return instance; }
    }

    private SpawnPointProvider()
    {
    }

    /// <summary>
    /// Returns the middle of the top edge of every tile that has freeCellsAbove empty cells over it
    /// inside the map, in world space, e.g. a tile at (3, 1) on a platform at the origin gives
    /// (3.5, 2).
    /// </summary>
    public List<Vector2> CollectSpawnPoints(GameObject platform, int freeCellsAbove)
    {
        Tilemap tilemap = platform.GetComponent<Tilemap>();
        Vector2 origin = platform.transform.position;
        var spawnPoints = new List<Vector2>();

        for (int y = 0; y < tilemap.GridHeight - freeCellsAbove; y++)
        {
            for (int x = 0; x < tilemap.GridWidth; x++)
            {
                if (IsEmpty(tilemap, x, y) || !IsFreeAbove(tilemap, x, y, freeCellsAbove))
                {
                    continue;
                }

                spawnPoints.Add(origin + new Vector2(x + 0.5f, y + 1f));
            }
        }

        return spawnPoints;
    }

    private static bool IsFreeAbove(Tilemap tilemap, int x, int y, int freeCellsAbove)
    {
        for (int i = 1; i <= freeCellsAbove; i++)
        {
            if (!IsEmpty(tilemap, x, y + i))
            {
                return false;
            }
        }

        return true;
    }

    private static bool IsEmpty(Tilemap tilemap, int x, int y)
    {
        return tilemap.GetTileData(x, y) == TileData.Empty;
    }
}
