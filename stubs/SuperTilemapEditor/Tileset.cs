// Stand-in for Super Tilemap Editor's Tileset asset: the tile images a tilemap draws with.
// Nothing is drawn here, so a world only holds and hands over the reference.
namespace CreativeSpore.SuperTilemapEditor
{
    public class Tileset
    {
    }
}
