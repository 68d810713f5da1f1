// Stand-in for Super Tilemap Editor's Tilemap component: a GridWidth x GridHeight grid of tile
// values. Cell (x, y) covers [x, x + 1] x [y, y + 1] in the object's local space (one unit per
// cell, row 0 at the bottom), as LevelManager places its points in tile units. UpdateMesh is the
// renderer's step: it draws nothing and gives the filled cells solid BoxCollider2Ds, one for each run in a row.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        public Tileset Tileset;

        [SerializeField] private int gridWidth;
        [SerializeField] private int gridHeight;
        [SerializeField] private uint[] tiles = new uint[0];

        public int GridWidth
        {
            get { return gridWidth; }
            set { gridWidth = value; ClearGrid(); }
        }

        public int GridHeight
        {
            get { return gridHeight; }
            set { gridHeight = value; ClearGrid(); }
        }

        private void ClearGrid()
        {
            tiles = new uint[gridWidth * gridHeight];
            System.Array.Fill(tiles, TileData.Empty);
        }

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            tiles[gridX + gridY * gridWidth] = tileData;
        }

        /// <summary>
        /// The value at the cell, TileData.Empty when it holds no tile.
        /// </summary>
        public uint GetTileData(int gridX, int gridY)
        {
            return tiles[gridX + gridY * gridWidth];
        }

        public void UpdateMesh()
        {
            foreach (BoxCollider2D oldCollider in GetComponents<BoxCollider2D>())
                Destroy(oldCollider);

            // One collider for each run of filled cells in a row, as the tilemap's collider merges them.
            for (int y = 0; y < gridHeight; y++)
            {
                for (int x = 0; x < gridWidth; x++)
                {
                    if (GetTileData(x, y) == TileData.Empty)
                        continue;

                    int start = x;
                    while (x + 1 < gridWidth && GetTileData(x + 1, y) != TileData.Empty)
                        x++;
                    BoxCollider2D runCollider = gameObject.AddComponent<BoxCollider2D>();
                    runCollider.size = new Vector2(x - start + 1, 1f);
                    runCollider.offset = new Vector2((start + x + 1) * 0.5f, y + 0.5f);
                }
            }
        }
    }
}
