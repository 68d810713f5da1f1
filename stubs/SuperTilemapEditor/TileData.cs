// Stand-in for Super Tilemap Editor's TileData: one tile of a tilemap, packed into a uint as
// the tilemap stores it (tile id in the low 16 bits, the flags in the top three).
namespace CreativeSpore.SuperTilemapEditor
{
    public class TileData
    {
        /// <summary>
        /// The value of a cell that holds no tile.
        /// </summary>
        public const uint Empty = 0xFFFFFFFF;

        private const uint FlipVerticalBit = 1u << 31;
        private const uint FlipHorizontalBit = 1u << 30;
        private const uint Rot90Bit = 1u << 29;
        private const uint TileIdMask = 0xFFFF;

        public int tileId;
        public bool flipHorizontal;
        public bool flipVertical;
        public bool rot90;

        public TileData()
        {
        }

        public TileData(uint value)
        {
            tileId = (int)(value & TileIdMask);
            flipVertical = (value & FlipVerticalBit) != 0;
            flipHorizontal = (value & FlipHorizontalBit) != 0;
            rot90 = (value & Rot90Bit) != 0;
        }

        public uint Value
        {
            get
            {
                return ((uint)tileId & TileIdMask)
                    | (flipVertical ? FlipVerticalBit : 0)
                    | (flipHorizontal ? FlipHorizontalBit : 0)
                    | (rot90 ? Rot90Bit : 0);
            }
        }
    }
}
