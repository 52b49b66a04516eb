// Stand-in for BruTile: TileInfo, a tile's index together with its extent in schema units.
namespace BruTile
{
    public class TileInfo
    {
        public TileIndex Index { get; set; }
        public Extent Extent { get; set; }
    }
}
