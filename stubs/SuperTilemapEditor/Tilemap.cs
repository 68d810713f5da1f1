// Stand-in for Super Tilemap Editor's Tilemap component: a GridWidth x GridHeight grid of tile
// values. Cell (x, y) covers [x, x + 1] x [y, y + 1] in the object's local space (one unit per
// cell, row 0 at the bottom), as LevelManager places its points in tile units. UpdateMesh is the
// renderer's step: it draws nothing and gives every filled cell a solid BoxCollider2D.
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

            for (int y = 0; y < gridHeight; y++)
            {
                for (int x = 0; x < gridWidth; x++)
                {
                    if (GetTileData(x, y) == TileData.Empty)
                        continue;

                    BoxCollider2D cellCollider = gameObject.AddComponent<BoxCollider2D>();
                    cellCollider.size = new Vector2(1f, 1f);
                    cellCollider.offset = new Vector2(x + 0.5f, y + 0.5f);
                }
            }
        }
    }
}
